/*
 * Performs "wait until" steps. The sub-command picks a helper that blocks on the browser object
 * until a div shows, a button exists, a page completes or a fixed time passes. Each helper is
 * virtual and acts on BrowserObject using WatiN Find constraints. A helper that returns marks the
 * line passed, an exception is recorded as a framework error, and an unknown sub-command leaves
 * LinePassed unchanged.
 */
using System;
using System.Threading;
using System.Data;
using WatiN;
using WatiN.Core;
using WebAutomation.Browsers;
using WebAutoUtils;

namespace WebAutomation
{
    public class WaitUntilCommand : CommandBase
    {
        public WaitUntilCommand(WebBrowserObject browserObject)
        {
            Initialize(browserObject);
        }

        public override bool ExecuteCommand(WebBrowserObject browserObject, string[] parameter, string url, string testRepo,
                                                string testResultLocation, string dbConnString, ref DataSet dataFromDB,
                                                ref TestLineResult testLineResult, ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            string sub_command = parameter[0];

            // Read before the try, so a step with fewer than two parameters throws out of
            // ExecuteCommand instead of being recorded as an error.
            testLineResult.LineCommand = sub_command;
            testLineResult.LineParameter = parameter[1];

            if (BrowserObject == null)
                BrowserObject = browserObject;

            try
            {
                switch (sub_command.ToLower())
                {
                    case "divvisible":
                        // The div must be found first; a missing div fails the line with a message
                        // rather than a framework error, and no wait happens.
                        if (this.IsDivVisible(parameter[1]))
                        {
                            this.WaitUntilDivIsVisible(parameter[1]);
                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find Div:" + parameter[1];
                            testLineResult.LinePassed = false; 
                        }
                        break;

                    case "buttonvalueexists":
                        this.WaitUntilButtonByValueExists(parameter[1]);
                        testLineResult.LinePassed = true;
                        break;

                    case "buttonidexists":
                        this.WaitUntilButtonByIDExists(parameter[1]);
                        testLineResult.LinePassed = true;
                        break;

                    case "buttonnameexists":
                        this.WaitUntilButtonByNameExists(parameter[1]);
                        testLineResult.LinePassed = true;
                        break;

                    case "time":
                        // The "WaitUntil" text is removed before parsing, so "WaitUntil1500" and
                        // "1500" both wait 1.5 seconds; other text fails as a framework error.
                        int milliSecondsToWait = Convert.ToInt32(parameter[1].Replace("WaitUntil", ""));
                        this.WaitUntilTimeExpires(milliSecondsToWait);
                        testLineResult.LinePassed = true;
                        break;

                
                    case "pageloads":
                        this.WaitUntilPageLoads();
                        testLineResult.LinePassed = true;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                testLineResult.IsFrameworkError = true; 
                testLineResult.LineMessage = "Error." + ex.Message;
                testLineResult.LinePassed = false;
            }

            return testLineResult.LinePassed;
        }

        /// <summary>
        /// Checks only that a div is found, trying id, then name, then value and stopping at the
        /// first non-null result; visibility is left to WaitUntilDivIsVisible.
        /// </summary>
        public virtual bool IsDivVisible(string divID)
        {
            bool divExists = false;
            object foundDiv = null;
            foundDiv = BrowserObject.Div(Find.ById(divID));
            if (foundDiv == null)
            {
                foundDiv = BrowserObject.Div(Find.ByName(divID));
            }
            if (foundDiv == null)
            {
                foundDiv = BrowserObject.Div(Find.ByValue(divID));
            }
            divExists = foundDiv != null;


            return divExists; 
        }

        public virtual void WaitUntilDivIsVisible(string divID)
        {
            // Waits for the div's display value to become inline.
            BrowserObject.DivWaitUntilAttributeValue(divID, "display", "inline"); 
        }
        
        /// <summary>
        /// The three button waits differ only in the Find constraint: value, id or name.
        /// </summary>
        public virtual void WaitUntilButtonByValueExists(string buttonValue)
        {
            BrowserObject.ButtonWaitUntilExists(Find.ByValue(buttonValue));
        }

        public virtual void WaitUntilButtonByIDExists(string buttonId)
        {
            BrowserObject.ButtonWaitUntilExists(Find.ById(buttonId));
        }

        public virtual void WaitUntilButtonByNameExists(string buttonName)
        {
            BrowserObject.ButtonWaitUntilExists(Find.ByName(buttonName));
        }

        public virtual void WaitUntilTimeExpires(int milliSecondsToWait)
        {
            // Blocks the calling thread for the whole time; a pause request is not acted on until
            // the sleep ends.
            Thread.Sleep(milliSecondsToWait);
        }

        public virtual void WaitUntilPageLoads()
        {
            BrowserObject.WaitForComplete();
        }

    }
}
