/*
 * Carries out element-level steps: existence checks, clicks, drop-down selection, and setting
 * check boxes and radio buttons. ExecuteCommand reads the sub-command from parameter[0] and a
 * locator, or a "locator:value" pair, from parameter[1]. It finds the element through one of the
 * Get*Element helpers and acts through BrowserObject only when the returned ElementProperties
 * reports Exists. Generic and select-list lookups fall back to searching each frame, while
 * check-box and radio lookups search the top page only. A lookup miss sets a "Could not find"
 * message, exceptions become framework errors, and LinePassed is returned.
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
    public class ElementCommand : CommandBase
    {

        public ElementCommand(WebBrowserObject browserObject)
        {

            Initialize(browserObject);
        }


        public override bool ExecuteCommand(WebBrowserObject browserObject,
            string[] parameter, string url,
           string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult,
           ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            object theObject = null;
            object selectObject = null;
            object theObjectRadioCheckBox = null;

            string command = parameter[0];
            testLineResult.LineCommand = command;
            // Read before the try, so a missing parameter[1] throws out of ExecuteCommand rather
            // than being recorded.
            testLineResult.LineParameter = parameter[1];

            string elementId = "";

            testLineResult.LineSubCommand = command;

            if (BrowserObject == null)
            {
                BrowserObject = browserObject;
            }

            try
            {
                
                switch (command.ToLower())
                {
                    // exists and exist are aliases. CRLF pairs are removed and surrounding spaces
                    // trimmed before the lookup, and a null or non-existing result fails the step
                    // rather than throwing.
                    case "exists":
                    case "exist":

                        elementId = parameter[1].Replace("\r\n", "").Trim();


                        theObject = GetElement(elementId);

                        if (theObject == null || !((WebAutomation.Browsers.WebBrowserObject.ElementProperties)theObject).Exists)
                        {
                            testLineResult.LineMessage = "Could not find element :" + parameter[1];
                            testLineResult.LinePassed = false;
                        }
                        else
                        {
                            testLineResult.LinePassed = true;
                        }

                        break;


                    // Uses the same lookup as exists and clicks the ElementProperties.Element
                    // handle of the match.
                    case "click":

                        elementId = parameter[1].Replace("\r\n", "").Trim();

                        theObject = GetElement(elementId);

                        WebAutomation.Browsers.WebBrowserObject.ElementProperties aElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)theObject;

                        if (aElement.Exists)
                        {

                            ElementClick(aElement.Element);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find element :" + parameter[1];
                            testLineResult.LinePassed = false;

                        }

                        break;

                    case "selectvalue":

                        // Form is "listId:value", for example "ddlState:Ohio". CRLF is removed
                        // from the value but not from the id, and input without ':' throws
                        // IndexOutOfRangeException, which is reported as a framework error.
                        string drpDownListID = parameter[1].Split(':')[0];
                        string elementValue = parameter[1].Split(':')[1].Replace("\r\n", "");

                        selectObject = GetSelectElement(drpDownListID);

                        WebAutomation.Browsers.WebBrowserObject.ElementProperties dropDownListElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)selectObject;


                        if (dropDownListElement.Exists)
                        {

                            // The pass flag comes straight from SelectListSelect, so a list that
                            // exists but where the selection fails gives a failed step with no
                            // message set here.
                            testLineResult.LinePassed = ElementDropDownListSelectValue(selectObject, elementValue);

                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find select List :" + drpDownListID;
                            testLineResult.LinePassed = false;

                        }


                        break;


                    // Form is "value:argument". The box is found only by the value before the
                    // colon, because the empty id skips the id fallback, and the text after the
                    // colon is passed on to CheckBoxCheck.
                    case "checkboxvalue":


                        string checkBoxValue = parameter[1].Split(':')[0];
                        string[] idValue = parameter[1].Split(':');
                        string checkBoxElementValue = parameter[1].Split(':')[1].Replace("\r\n", "");


                        theObjectRadioCheckBox = GetCheckBoxElement(idValue[0].Replace("\r\n", ""), "");
                        WebAutomation.Browsers.WebBrowserObject.ElementProperties checkBoxElement1 = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)theObjectRadioCheckBox;


                        if (checkBoxElement1.Exists)
                        {
                            CheckBoxCheck(theObjectRadioCheckBox, checkBoxElementValue);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find check Box with value :" + checkBoxValue;
                            testLineResult.LinePassed = false;

                        }



                        break;

                    // Form is "id:argument". GetCheckBoxElement first looks for a check box whose
                    // value is "" and only then falls back to the id.
                    case "checkboxid":


                        string checkBoxId = parameter[1].Split(':')[0];

                        string checkBoxElementValueIDChk = parameter[1].Split(':')[1].Replace("\r\n", "");


                        theObjectRadioCheckBox = GetCheckBoxElement("", checkBoxId);
                        WebAutomation.Browsers.WebBrowserObject.ElementProperties checkBoxElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)theObjectRadioCheckBox;



                        if (checkBoxElement.Exists)
                        {
                            CheckBoxCheck(theObjectRadioCheckBox, checkBoxElementValueIDChk);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find check Box with id :" + checkBoxId;
                            testLineResult.LinePassed = false;

                        }



                        break;

                    // Form is "x:value". The lookup uses the part after the colon, first as a
                    // radio-button value and then as a check-box id, and the same text goes to
                    // RadioButtonCheck.
                    case "radiovalue":

                        string radioButtonID = parameter[1].Split(':')[0];
                        string radioElementValue = parameter[1].Split(':')[1].Replace("\r\n", "");


                        theObjectRadioCheckBox = GetRadioElement(radioElementValue);
                        WebAutomation.Browsers.WebBrowserObject.ElementProperties radioButtonElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)theObjectRadioCheckBox;


                        if (radioButtonElement.Exists)
                        {
                            RadioButtonCheck(theObjectRadioCheckBox, radioElementValue);

                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "Could not find radio button with value :" + radioElementValue;
                            testLineResult.LinePassed = false;

                        }



                        break;

                }



            }
            catch (Exception ex)
            {

                // Any exception in lookup, casting or the browser action is flagged as a framework
                // error, with message and stack trace.
                testLineResult.IsFrameworkError = true;
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;


            }


            return testLineResult.LinePassed;


        }


        public bool ElementExist(object element)
        {

            return BrowserObject.ElementExist(element);

        }

        public void ElementClick(object element)
        {
            BrowserObject.ElementClick(element);
        }

        /// <summary>
        /// Expects the boxed ElementProperties returned by GetSelectElement; any other object type
        /// throws InvalidCastException on the cast.
        /// </summary>
        public bool ElementDropDownListSelectValue(object selectList, string selectListValue)
        {

            WebAutomation.Browsers.WebBrowserObject.ElementProperties myBrowserElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)selectList;

            return BrowserObject.SelectListSelect(myBrowserElement.Element, selectListValue);

        }

        /// <summary>
        /// valueOrId is handed unchanged to WebBrowserObject.CheckBoxCheck, which decides how it is
        /// applied.
        /// </summary>
        public void CheckBoxCheck(object checkBox, string valueOrId)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties myBrowserElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)checkBox;

            BrowserObject.CheckBoxCheck(myBrowserElement.Element, valueOrId);
        }

        public void RadioButtonCheck(object radioButton, string valueOrId)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties myBrowserElement = (WebAutomation.Browsers.WebBrowserObject.ElementProperties)radioButton;

            BrowserObject.RadioButtonCheck(myBrowserElement.Element, valueOrId);

        }

        /// <summary>
        /// Tries a radio button by value, then a check box by id with the same text, and never
        /// searches frames.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetRadioElement(string radioValue)
        {

            WebAutomation.Browsers.WebBrowserObject.ElementProperties myRadio = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();

            myRadio = BrowserObject.RadioButton(WatiN.Core.Find.ByValue(radioValue));

            if (!myRadio.Exists)
            {
                myRadio = BrowserObject.CheckBox(WatiN.Core.Find.ById(radioValue));
            }

            if (!myRadio.Exists)
            {
                myRadio.Exists=false;
            }

            return myRadio;
        }

        /// <summary>
        /// Searches by value first; the id is tried only when checkBoxId is non-empty and the value
        /// search missed. Example: GetCheckBoxElement("", "chkAgree") looks for value "" and then
        /// for id "chkAgree". No frames are searched.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetCheckBoxElement(string checkBoxValue, string checkBoxId = "")
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties checkBox = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            checkBox = BrowserObject.CheckBox(WatiN.Core.Find.ByValue(checkBoxValue));

            if (!string.IsNullOrEmpty(checkBoxId))
            {
                if (!checkBox.Exists)
                {
                    checkBox = BrowserObject.CheckBox(WatiN.Core.Find.ById(checkBoxId));
                }
            }

            if (!checkBox.Exists)
            {
                checkBox.Exists=false;
            }
            return checkBox;
        }

       

        /// <summary>
        /// Tries id, name and class on the top page, then the frames. The frame search uses the
        /// generic ElementIFrame lookup rather than a select-list one.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetSelectElement(string selectListId)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties selectElement = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            selectElement = BrowserObject.SelectList(WatiN.Core.Find.ById(selectListId));
            if (!selectElement.Exists)
            {
                selectElement = BrowserObject.SelectList(WatiN.Core.Find.ByName(selectListId));
            }
            if (!selectElement.Exists)
            {
                selectElement = BrowserObject.SelectList(WatiN.Core.Find.ByClass(selectListId));
            }
            if (!selectElement.Exists)
            {
                selectElement = _getElementFromIFrame(BrowserObject, selectListId);
            }

            if (!selectElement.Exists)
            {
                selectElement.Exists=false;
            }


            
            return selectElement;
        }

        /// <summary>
        /// On the top page the order is id, name, value and class, followed by the frame scan. The
        /// result is returned as object, and callers cast it back to ElementProperties.
        /// </summary>
        public object GetElement(string idOrNameOrClassOrValue)
        {
             WebAutomation.Browsers.WebBrowserObject.ElementProperties theObject = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();

            try
            {

                theObject = BrowserObject.Element(WatiN.Core.Find.ById(idOrNameOrClassOrValue));

                if (!theObject.Exists)
                {
                    theObject = BrowserObject.Element(WatiN.Core.Find.ByName(idOrNameOrClassOrValue));
                }


                if (!theObject.Exists)
                {
                    theObject = BrowserObject.Element(WatiN.Core.Find.ByValue(idOrNameOrClassOrValue));
                }

                if (!theObject.Exists)
                {
                    theObject = BrowserObject.Element(WatiN.Core.Find.ByClass(idOrNameOrClassOrValue));
                }


                if (!theObject.Exists)
                {
                    theObject = _getElementFromIFrame(BrowserObject, idOrNameOrClassOrValue);
                }



            }
            catch (System.UnauthorizedAccessException)
            {

            }

            // An UnauthorizedAccessException from the search above is swallowed. This check then
            // scans the frames whenever nothing was found, which also covers an access error that
            // cut the top-page search short.
            if (!theObject.Exists)
            {
                theObject = _getElementFromIFrame(BrowserObject, idOrNameOrClassOrValue);
            }



            return theObject;
        }

        /// <summary>
        /// Each frame is waited on for up to 5 seconds; returns the first frame hit or the last
        /// frame's miss.
        /// </summary>
        private WebAutomation.Browsers.WebBrowserObject.ElementProperties _getElementFromIFrame(WebBrowserObject browserObject, string idOrNameOrClassOrValue)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties theObject = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();
            try
            {
                if (browserObject.Frames().Count > 0)
                {

                    for (var i = 0; i <= browserObject.Frames().Count - 1; i++)
                    {
                        browserObject.WaitForCompleteIFrame(i, 5);

                        // Passes the raw text rather than a WatiN constraint; how it is matched
                        // inside the frame is decided by WebBrowserObject.ElementIFrame.
                        theObject = browserObject.ElementIFrame(i, idOrNameOrClassOrValue);

                        if (theObject.Exists)
                        {
                            break;
                        }



                    }
                }
            }
            catch (System.UnauthorizedAccessException)
            {

            }


            return theObject;



        }


    }
}
