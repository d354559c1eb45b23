/*
 * Chooses between two modes at start-up: with a command-line argument it opens a console, runs the
 * named test through the automation engine and reports the results, otherwise it starts the
 * Windows Forms main window. In console mode the engine calls onTestRunComplete with results keyed
 * by test, then by iteration number, each iteration holding its per-line results. For each test
 * the callback asks _testStatus to work out a pass, fail or error state, save the run and hand
 * back the messages. It then prints a coloured summary, sends an e-mail and lists every line
 * result. After all tests are reported the application exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using WebAuto.DataModel;
using WebAuto.UserControls;
using System.Runtime.InteropServices;
using WatiN.Core.Native.Windows;
using WebAutomation;
using WebAutoUtils;

namespace WebAuto
{
    /// <summary>
    /// The main class - runs a test from the command line or starts the main window
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] arguments)
        {
            
            // Any argument selects console mode; only the first is read, as the test to run, and
            // any further arguments are ignored.
            if (arguments.Count() > 0)
            {
                //cmd to run tests
                NativeMethods.AllocConsole();
                // A Windows Forms process has no console of its own, so the console allocated just
                // above is what gives the Console.WriteLine calls below a window to write to.
                string cmdTestToRun = arguments[0];
                
                Console.WriteLine("******************Integration Tester v1.0.0*******************");
                Console.WriteLine("Started :" + DateTime.Now);
                Console.WriteLine("Running test :" + cmdTestToRun + "...please wait...");
                Console.WriteLine("");
                Console.WriteLine("");

                // The error-mode scope asks Windows not to show critical-error or
                // general-protection-fault dialogs while the test runs, so an unattended run is
                // not held up waiting for someone to dismiss a message box.
                using (new ErrorModeContext(ErrorModes.FailCriticalErrors | ErrorModes.NoGpFaultErrorBox))
                {
                    var webAuto = new WebAutomation.WebAuto(cmdTestToRun);
                    // Reporting and shutdown happen in onTestRunComplete, which receives the
                    // results once the run finishes, rather than after this call.
                    webAuto.RunTest(null, onTestRunComplete, null, null, false, null, General.GetExceptionRules());
                }
            }
            else
            {
                //run app
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }
        }

        /// <summary>
        /// Receives every test's results, each keyed by iteration number with a list of line
        /// results, and reports them one test at a time in dictionary order.
        /// </summary>
        static void onTestRunComplete(Dictionary<WebAutomation.WebAuto.TestData, Dictionary<int, List<WebAutomation.TestLineResult>>> TestResults, Thread thread)
        {
            //start iterating the tests
            string testResultType = "";
            string errorMessage = "";

            int currentPosition = 0;

            foreach (var kvp in TestResults)
            {
                //test status...
                bool isFailed = false;
                bool isFrameworkErr = false;
                string failErrorMessage = "";
                string frameworkErrorMessage = "";
                // The results are narrowed to entries sharing this test's file name, so the status
                // and the saved run describe only this test even when the dictionary holds
                // several.
                _testStatus(TestResults.Where(t => t.Key.TestFileName == kvp.Key.TestFileName).ToDictionary(t => t.Key, t => t.Value), ref isFailed, ref isFrameworkErr, ref failErrorMessage, ref frameworkErrorMessage, kvp.Key.TestFileName, kvp.Key.TestResultsFolder, kvp.Key.TestBrowser);

                Console.WriteLine("--------------------------------------------------------------------------------");
                string strTestPassedFailed = String.Format("{0} : Test PASSED", kvp.Key.TestName);
                testResultType = "Success";
                // Each test's e-mail carries only its own error.
                errorMessage = "";
                Console.ForegroundColor = ConsoleColor.Green;
                if (isFailed)
                {
                    testResultType = "Failed";
                    errorMessage = failErrorMessage;
                    Console.ForegroundColor = ConsoleColor.Red;
                    strTestPassedFailed = String.Format("{0} : Test FAILED.{1}", kvp.Key.TestName, failErrorMessage);
                }
                // Checked after the failure branch, so a framework error overrides a failure in
                // the colour, the status word and the e-mail message; a test with both flags set
                // is reported as "Error".
                if (isFrameworkErr)
                {
                    testResultType = "Error";
                    errorMessage = frameworkErrorMessage;
                    Console.ForegroundColor = ConsoleColor.Magenta;
                    strTestPassedFailed = String.Format("{0} : Test ERROR.{1}", kvp.Key.TestName, frameworkErrorMessage);
                }

                //send email
                string emailReportLocation = "";
                // currentPosition is this test's zero-based position in the loop, passed to the
                // e-mail along with the status, message and browser.
                General.SendEmail("BunnyChow-Integration Tester " + Utils.GetVersionNumber() + " Console process" ,"BunnyChow-Integration Tester", kvp.Key.TestName, testResultType, currentPosition, errorMessage,kvp.Key.TestBrowser, ref emailReportLocation);
                Console.WriteLine(strTestPassedFailed);
                Console.ForegroundColor = ConsoleColor.Gray;

                var dict = kvp.Value;

                // Iterations with negative keys are left out of the listing, the same filter
                // _testStatus applies when deciding the status.
                foreach (var iteration in dict.Where(i => i.Key > -1))
                {
                    foreach (var line in iteration.Value)
                    {
                        Console.WriteLine(String.Format("{0}:{1}({2}) : {3}", line.LineCommand, line.LineSubCommand, line.LineParameter, line.LinePassed));
                    }
                }

                Console.WriteLine("--------------------------------------------------------------------------------");

                Console.WriteLine("");

                currentPosition++;
            }                        

            //close this instance of the applciation
           Thread.Sleep(5000);
           Application.Exit();
        }

        /// <summary>
        /// Makes two passes over the same results. The first stops at the first line that did not
        /// pass, leaving isFailed true with that line's message. The second stops at the first
        /// framework error. Because the second pass runs later, "Error" replaces "Failed" as the
        /// status. The run is then saved through Data, stamped with the current time.
        /// </summary>
        static void _testStatus(Dictionary<WebAutomation.WebAuto.TestData, Dictionary<int, List<WebAutomation.TestLineResult>>> TestResults, ref bool isFailed, ref bool isFrameworkErr, ref string failErrorMessage, ref string frameworkErrorMessage, string testName, string CurrentTestLocationRunning, string browser)
        {
            //test status...
            string testStatus = "Passed";
            string errorMessage = "";
            
            foreach (var kvp in TestResults)
            {
                var dict = kvp.Value;
               
                foreach (var iteration in dict.Where(i => i.Key > -1))
                {
                    foreach (var line in iteration.Value)
                    {
                        // Assigned on every line, so when nothing fails the flag ends false and
                        // the message is the one from the last line visited.
                        isFailed = !line.LinePassed;
                        failErrorMessage = line.LineMessage;
                        errorMessage = failErrorMessage;
                        if (isFailed)
                        {
                            testStatus = "Failed";
                        }
                        if (isFailed)
                        {
                            break;
                        }
                    }
                    if (isFailed)
                    {
                        break;
                    }
                }
                if (isFailed)
                {
                    break;
                }
            }

            string ResultsFolderLocation = "";

            foreach (var kvp in TestResults)
            {
                var dict = kvp.Value;

                foreach (var iteration in dict.Where(i => i.Key > -1))
                {
                    foreach (var line in iteration.Value)
                    {
                        isFrameworkErr = line.IsFrameworkError;
                        frameworkErrorMessage = line.LineMessage;
                        ResultsFolderLocation = line.ResultsFolderLocation;

                        errorMessage = frameworkErrorMessage;
                        if (isFrameworkErr)
                        {
                            testStatus = "Error";
                        }
                        if (isFrameworkErr)
                        {
                            break;
                        }
                    }
                    if (isFrameworkErr)
                    {
                        break;
                    }
                }
                if (isFrameworkErr)
                {
                    break;
                }
            }

            Data data = new Data();
            var now = DateTime.Now;
            // A failed or errored run gets "_Failed" added to the results folder taken from the
            // last line the second pass visited; a folder named "Run1" is saved as "Run1_Failed".
            if (testStatus == "Failed" || testStatus == "Error")
            {
                ResultsFolderLocation = ResultsFolderLocation + "_Failed";
            }

            // testName is passed for both of the first two parameters, followed by the running
            // location, start time, status, message, folder and browser.
            data.SaveTestRun(testName, testName, CurrentTestLocationRunning, now, testStatus,errorMessage,ResultsFolderLocation,browser);
            data = null;
        }

        internal static class NativeMethods
        {
            [DllImport("kernel32.dll")]
            internal static extern bool AllocConsole();
        }
    }
}
