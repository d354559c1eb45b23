/*
 * Handles the "end" test step by clearing loaded spreadsheet data, disposing the browser wrapper
 * and killing the browser process by its ID. ExecuteCommand records the step on the shared
 * TestLineResult, runs EndTest inside a try, and turns any exception into a framework error
 * carrying the message and stack trace.
 */
using System;
using System.Data;
using System.Runtime.ExceptionServices;

using System.Windows.Forms;
using System.Diagnostics;

using Microsoft.Win32;
using System.Security.AccessControl;


using MSScriptControl;




namespace WebAutomation
{
    public class EndTestCommand : CommandBase
    {
        public EndTestCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            string commandName = parameter[0];
            testLineResult.LineCommand = commandName;


            testLineResult.LineParameter = parameter[1];


            // A browser already set by the constructor is kept; the argument is used only when
            // none was set.
            if (this.BrowserObject == null) { this.BrowserObject = browserObject; }

            bool passed = false;

            if (!String.IsNullOrEmpty(parameter[1]))
            {
                try
                {
                    passed = parameter[1].ToLower() == "true";
                }
                catch { }
            }


            try
            {
                switch (commandName.ToLower())
                {

                    case "end":
                        {
                            // The line passes only when the browser process is reported killed;
                            // any other command name leaves LinePassed as it already was.
                            testLineResult.LinePassed = this.EndTest();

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



        public virtual bool EndTest()
        {
            // The order is spreadsheet data first, then Dispose, then the kill; ProcessID is read
            // after Dispose, so it must still be readable on the disposed wrapper.
            WebAutomation.TestFileReader.RemoveExcelData();

            this.BrowserObject.Dispose();

            return WebAutomation.TestCommands.KillBrowserProcess(this.BrowserObject.ProcessID, true);
        }

        




    }
}
