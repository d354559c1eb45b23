/*
 * Runs browser navigation steps. redirect goes to the address in parameter[1], data opens the
 * run's url argument in a maximized window, and refresh reloads the current page. ExecuteCommand
 * dispatches on the lowercased sub-command, turns exceptions from the browser into framework
 * errors and returns LinePassed.
 */
using System;
using System.Data;
using System.Security.Principal;



using System.Data.SqlClient;
using WatiN.Core;
using WebAutoUtils;
using WebAutomation.Browsers;

namespace WebAutomation
{
    public class BrowserCommand : CommandBase
    {

        public BrowserCommand(WebBrowserObject browserObject)
        {

            Initialize(browserObject);
        }



        public override bool ExecuteCommand(WebBrowserObject browserObject,
            string[] parameter, string url,
           string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult,
           ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            string command = parameter[0];
            testLineResult.LineCommand = command;
            testLineResult.LineParameter = "";

            // parameter[1] is optional because refresh and data take no argument; when it is
            // absent, LineParameter stays empty.
            try
            {
                testLineResult.LineParameter = parameter[1];

            }
            catch
            {
            }



            if (BrowserObject == null)
            {
                BrowserObject = browserObject;
            }

            testLineResult.LineSubCommand = command;

            // There is no default branch, so an unrecognised sub-command leaves LinePassed as the
            // caller passed it in.
            try
            {
                // do task



                switch (command.ToLower())
                {

                    case "redirect":
                        // A redirect with no parameter[1] throws here and is caught below as a
                        // framework error.
                        string goToLocation = parameter[1];


                        RedirectToURL(goToLocation);

                        testLineResult.LinePassed = true;



                        break;

                    case "data":
                        // Uses the url argument, not parameter[1], and relabels the line as "Open
                        // browser".
                        testLineResult.LineCommand = "Open browser";
                        GoToURL(url);

                        testLineResult.LinePassed = true;


                        break;

                    case "refresh":

                        BrowserObject.Refresh("");

                        testLineResult.LinePassed = true;

                        break;

                }




            }
            catch (Exception ex)
            {

                testLineResult.IsFrameworkError = true;
                // Records the parameter only when it exists, since this catch can be reached with
                // a one-element array.
                if (parameter.Length > 1)
                {
                    testLineResult.LineParameter = parameter[1];
                }
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;


            }

            return testLineResult.LinePassed;

        }

        public virtual void RedirectToURL(string url)
        {

            BrowserObject.GoTo(url);
        }

        /// <summary>
        /// Maximizes the window before navigating, whereas RedirectToURL navigates without changing
        /// the window.
        /// </summary>
        public virtual void GoToURL(string url)
        {
            BrowserObject.ShowWindow(WatiN.Core.Native.Windows.NativeMethods.WindowShowStyle.ShowMaximized);
            BrowserObject.GoTo(url);
        }

    }
}
