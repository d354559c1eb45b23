/*
 * Launches an external program from a test-data line whose first cell is a sub command, and
 * records the outcome in the line's result. ExecuteCommand copies the sub command and its
 * parameter into testLineResult, picks a case from the lowercased sub command, and splits the
 * parameter into a path and arguments. It then hands both to RunApp. Any exception thrown along
 * the way becomes a failed line instead of reaching the caller.
 */
using System;
using System.Data;
using System.Linq;
using WatiN.Core;
using WatiN.Core.Constraints;
using WatiN.Core.Interfaces;
using WatiN.Core.Native;
using WebAutomation;
using WebAutomation.Browsers;
using WebAutoUtils;

namespace WebAutomation
{
    /// <summary>
    /// Command class for application launching.
    ///    Example of test data row...
    ///    
    /// app|run|c:\app.exe|param1 param2 param3
    ///   |    |--       run the application     | second cell contains the path to the executable and any parameters
    /// </summary> 
    public class AppCommand : CommandBase
    {
        public AppCommand(WebBrowserObject browserObject)
        {
            Initialize(browserObject);
        }

        public override bool ExecuteCommand(WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {
            // parameter must hold at least two entries. These reads sit outside the try, so a
            // shorter array throws to the caller instead of being recorded as a failed line.
            string subCommand = parameter[0];
            testLineResult.LineCommand = subCommand;
            testLineResult.LineParameter = parameter[1];
            testLineResult.LineSubCommand = subCommand;
            // A browser given at construction is kept; the argument only fills the field while it
            // is still null.
            if (this.BrowserObject == null)
            {
                this.BrowserObject = browserObject;
            }
            try
            {
                // Matching is case-insensitive, so "Run" and "RUN" both launch the program.
                switch (subCommand.ToLower())
                {
                    case "run":
                        //DEV NOTE 12/11/2012:- 
                        //   The incoming parameter[1] can be one of...
                        //   a.) a full path "c:\temp\words.txt" 
                        //   b.) a full path plus command line arguments "c:\temp\words.txt#args"
                        string fullPathToApp = "";
                        string appCommandLineArguments = "";
                        if (parameter[1].Contains("#"))
                        {
                            fullPathToApp = parameter[1].Split('#')[0];
                            // Only the text between the first and second '#' becomes the
                            // arguments: "c:\a.exe#x#y" gives path "c:\a.exe" and arguments "x".
                            appCommandLineArguments = parameter[1].Split('#')[1];
                        }
                        else
                        {
                            fullPathToApp = parameter[1];
                        }

                        // The line passes as soon as the start call returns; nothing waits for the
                        // program to exit or looks at its exit code.
                        RunApp(fullPathToApp, appCommandLineArguments);
                        testLineResult.LinePassed = true;
                        break;
                    default:
                        // An unknown sub command counts as a test-data failure, not a framework
                        // error.
                        testLineResult.IsFrameworkError = false;
                        testLineResult.LineMessage = "Error.The sub command " + subCommand + " is unknown.";
                        testLineResult.LinePassed = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                testLineResult.IsFrameworkError = true;
                // The message puts "Error." in front of the exception message and its stack trace,
                // separated by a period.
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false; 
            }
            // The return value always matches LinePassed, whichever branch set it.
            return testLineResult.LinePassed;
        }

        public virtual void RunApp(string fullPathToApp, string appCommandLineArguments)
        {
            // RunApp is virtual, so a subclass can replace how the program is started. An empty
            // arguments string starts it with no arguments.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fullPathToApp);
            startInfo.Arguments = appCommandLineArguments;
            System.Diagnostics.Process.Start(startInfo);
        }
    }
}
