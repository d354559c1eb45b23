/*
 * Drives button interactions for a test step: click, mouseup and mousedown. Each sub-command
 * locates the button with GetButton, which tries several locators on the top page and then in
 * every frame. The action is fired through BrowserObject only when the match reports Exists;
 * otherwise the step fails with a "Could not find Button" message. Exceptions during lookup or
 * action become framework errors, and LinePassed is returned.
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
    public class ButtonCommand : CommandBase
    {

        public ButtonCommand(WebBrowserObject browserObject)
        {

            Initialize(browserObject);
        }



        public override bool ExecuteCommand(WebBrowserObject browserObject,
            string[] parameter, string url,
            string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult,
            ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            WebAutomation.Browsers.WebBrowserObject.ElementProperties myButton = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();

            string command = parameter[0];

            testLineResult.LineCommand = command;
            // Read before the try, so a step with no parameter[1] throws out of ExecuteCommand
            // rather than being recorded.
            testLineResult.LineParameter = parameter[1];

            testLineResult.LineSubCommand = command;

            if (BrowserObject == null)
            {
                BrowserObject = browserObject;
            }

            // There is no default branch, so an unrecognised sub-command leaves LinePassed as the
            // caller passed it in.
            try
            {
                // do task

                switch (command.ToLower())
                {
                    case "click":

                        myButton = GetButton(parameter[1]);

                        if (myButton.Exists)
                        {
                            ButtonClick(myButton.Element);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find Button :" + parameter[1];
                            testLineResult.LinePassed = false;

                        }

                        break;

                    case "mouseup":

                        myButton = GetButton(parameter[1]);

                        if (myButton.Exists)
                        {
                            
                            ButtonMouseUp(myButton.Element);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find Button :" + parameter[1];
                            testLineResult.LinePassed = false;

                        }

                        break;

                    case "mousedown":
                        myButton = GetButton(parameter[1]);

                        if (myButton.Exists)
                        {
                           
                            ButtonMouseDown(myButton.Element);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find Button :" + parameter[1];
                            testLineResult.LinePassed = false;

                        }

                        break;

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



        /// <summary>
        /// Passes on the ElementProperties.Element handle found by GetButton; the event itself is
        /// raised by WebBrowserObject.
        /// </summary>
        public void ButtonClick(object buttonField)
        {
            BrowserObject.ButtonClick(buttonField);
        }

        public void ButtonMouseUp(object buttonField)
        {
            BrowserObject.ButtonMouseUp(buttonField);
        }

        public void ButtonMouseDown(object buttonField)
        {
            
            BrowserObject.ButtonMouseDown(buttonField);
        }


        /// <summary>
        /// On the top page the locators are tried in the order id, name, value, id, class, and the
        /// first that reports Exists wins; only then are frames searched. Example: for "btnSave",
        /// with no element of that id or name but a button whose value is "btnSave", the value step
        /// returns it. Every "\r\n" pair anywhere in the text is removed, not only at the ends.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetButton(string valueOrIdOrName)
        {

            //fix for when text is copied,since it adds /r/n to the start and end of the test- which can't be seen
            valueOrIdOrName = valueOrIdOrName.Replace("\r\n", "");

            WebAutomation.Browsers.WebBrowserObject.ElementProperties myButton = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();

            try
            {
                myButton = BrowserObject.Button(WatiN.Core.Find.ById(valueOrIdOrName));

                if (!myButton.Exists)
                {
                    myButton = BrowserObject.Button(WatiN.Core.Find.ByName(valueOrIdOrName));
                }

                if (!myButton.Exists)
                {
                    myButton = BrowserObject.Button(WatiN.Core.Find.ByValue(valueOrIdOrName));

                    if (!myButton.Exists)
                    {
                        myButton = BrowserObject.Button(WatiN.Core.Find.ById(valueOrIdOrName));
                    }
                }

                if (!myButton.Exists)
                {
                    myButton = BrowserObject.Button(WatiN.Core.Find.ByClass(valueOrIdOrName));

                }

                if (!myButton.Exists)
                {
                    myButton = _getButtonFromIFrame(BrowserObject, valueOrIdOrName);


                }



            }
            catch (System.UnauthorizedAccessException)
            {

            }

            // An UnauthorizedAccessException from any lookup above is swallowed. This check then
            // scans the frames whenever nothing has been found, which also covers an access error
            // that cut the top-page search short.
            if (!myButton.Exists)
            {
                myButton = _getButtonFromIFrame(BrowserObject, valueOrIdOrName);
            }



            return myButton;
        }

        /// <summary>
        /// Frames are scanned in index order, each after waiting up to 5 seconds, and within a
        /// frame the locators are name, id and class, with no value lookup. Returns the first frame
        /// hit, the last frame's miss when none match, or the freshly built ElementProperties when
        /// there are no frames. If an access error stops the scan, the last result obtained is
        /// returned.
        /// </summary>
        private WebAutomation.Browsers.WebBrowserObject.ElementProperties _getButtonFromIFrame(WebBrowserObject browserObject, string valueOrIdOrName)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties myButton = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();
            try
            {
                if (browserObject.Frames().Count > 0)
                {

                    for (var i = 0; i <= browserObject.Frames().Count - 1; i++)
                    {
                        browserObject.WaitForCompleteIFrame(i, 5);

                        myButton = browserObject.ButtonIFrame(i, WatiN.Core.Find.ByName(valueOrIdOrName));

                        if (!myButton.Exists)
                        {
                            myButton = browserObject.ButtonIFrame(i, WatiN.Core.Find.ById(valueOrIdOrName));
                        }

                        if (!myButton.Exists)
                        {
                            myButton = browserObject.ButtonIFrame(i, WatiN.Core.Find.ByClass(valueOrIdOrName));
                        }

                        if (myButton.Exists)
                        {
                            break;
                        }



                    }
                }
            }
            catch (System.UnauthorizedAccessException)
            {

            }

            return myButton;

        }

    }
}
