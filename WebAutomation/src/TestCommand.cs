/*
 * Runs a whole nested test from within a test step: for "exec" with test type "internal" it builds
 * a new WebAuto from parameter[2] and calls its non-threaded run on the same browser process. Any
 * other command name fails the line as a test error. An unknown or missing test type, or any
 * exception from the nested run, fails it as a framework error.
 */
using System;
using System.Data;

using System.Windows.Forms;


namespace WebAutomation
{
    public class TestCommand : CommandBase
    {
        public TestCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            string commandName = parameter[0];


            testLineResult.LineCommand = commandName;
            // A step with no parameters fails in the try below, as an unknown test type.
            testLineResult.LineParameter = parameter.Length > 1 ? parameter[1] : "";
            // The sub-command field gets the same name as the command.
            testLineResult.LineSubCommand = commandName;


            if (this.BrowserObject == null) { this.BrowserObject = browserObject; }

            try
            {
                switch (commandName.ToLower())
                {
                    
                    //----
                    case "exec":
                        {
                            string testMode = "";
                            bool ok = false;
                            try
                            {
                                // A missing or null parameter[1] throws here and is rethrown with
                                // the test-type message.
                                testMode = parameter[1].ToLower();
                                ok = true;
                            }
                            catch 
                            {
                                throw new System.Exception("The Test Type parameter is unknown.You must pass through the following options : Internal or NUnitTest");
                            }

                            

                            if (ok)
                            {
                                // An empty string gets past ToLower, so it is caught separately.
                                if (String.IsNullOrEmpty(parameter[1]))
                                {
                                    throw new System.Exception("The Test Type parameter is unknown.You must pass through the following options : Internal or NUnitTest");
                                }

                                switch (testMode)
                                {
                                    //-------------------
                                    case "internal":
                                        {
                                            // parameter[2] is the only value the nested WebAuto
                                            // receives from this step, and the other two
                                            // constructor arguments are null; a missing
                                            // parameter[2] throws and becomes a framework error.
                                            WebAuto webAutoProcess = new WebAuto(null, parameter[2], null);

                                            // The nested run is handed this browser's process ID.
                                            webAutoProcess.RunTestNonThreaded(testDataExceptionRules, this.BrowserObject.ProcessID);
                                            break;

                                        }
                                    default: { throw new System.Exception("The Test Type parameter is unknown.You must pass through the following options : Internal or NUnitTest"); }
                                }
                            }

                            // The line passes as soon as the nested run returns without throwing;
                            // no result from it is checked here.
                            testLineResult.LinePassed = true;
                            break;

                        }

                    default:
                        {

                            // An unknown sub command is a test error, unlike exceptions, which are
                            // framework errors.
                            testLineResult.IsFrameworkError = false;
                            testLineResult.LineMessage = "Error.The sub command " + commandName + " is unknown.";
                            testLineResult.LinePassed = false;

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                testLineResult.IsFrameworkError = true;
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;
            }

            return testLineResult.LinePassed;
        }






    }
}
