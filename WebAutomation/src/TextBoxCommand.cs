/*
 * Types text into a text box, or presses Enter in one, for the "type" and "keypressenter" steps.
 * "type" splits its parameter into a box name and a value, may turn the value into spreadsheet
 * data or a random number first, and retries the lookup once after three seconds. GetTextBox
 * searches the page by name and then by id before falling back to _getTextBoxFromIFrame, which
 * also tries the class inside each iframe. Typing goes through the virtual TypeText, so a subclass
 * can replace the browser call.
 */
using System;
using System.Linq;
using System.Data;

using System.Windows.Forms;
using System.Threading;

using WatiN.Core;

using WebAutomation.Browsers;


namespace WebAutomation
{
    public class TextBoxCommand : CommandBase
    {
        /// <summary>
        /// Leaves BrowserObject unset, so ExecuteCommand takes the browser it is given.
        /// </summary>
        public TextBoxCommand()
        {
        }
        public TextBoxCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties textBox = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            string commandName = parameter[0];
            testLineResult.LineCommand = commandName;

            testLineResult.LineParameter = parameter[1];

            if (this.BrowserObject == null) { this.BrowserObject = browserObject; }

            try
            {
                switch (commandName.ToLower())
                {
                    
                    //----
                    case "keypressenter":
                        {

                            //Type:txtName:myusername|Type:txtPassword:mypassword
                            // Only the part before the first colon is used; Enter is sent with
                            // empty text.
                            string nameID = parameter[1].Split(':')[0];
                            string valueToType = "";

                            textBox = this.GetTextBox(nameID);
                            // Unlike "type", there is no retry after a failed lookup.
                            this.BrowserObject.KeyPressEnter(textBox.Element, valueToType, this.BrowserObject);




                            testLineResult.LinePassed = true;
                            break;

                        }
                    case "type":
                        {
                            // The format must be name:value; the value is everything after the
                            // first colon, so it may hold colons itself.
                            if (!parameter[1].Contains(":"))
                            {
                                testLineResult.IsFrameworkError = false;
                                testLineResult.LineMessage = "Error.The command doesnot contain a id or name for the textbox.The command format must contain eg. txtName:myusername";
                                testLineResult.LinePassed = false;
                                return false;
                            }


                            string str = parameter[1];
                            string nameID = str.Split(':')[0];
                            // e.g. "txtTime:10:30" gives the name "txtTime" and the value "10:30".
                            string valueToType = str.Split(new[] { ':' }, 2)[1];

                            // The raw value is kept because the random branches below overwrite
                            // valueToType but still need the original text.
                            string searchValueToType = valueToType;

                            if (valueToType.Contains("Excel["))
                            {
                                // Removing "Excel[" and "]" leaves the column number, so
                                // "Excel[22]" reads column 22; extra text around the brackets
                                // makes the conversion throw, which is reported as a framework
                                // error.
                                int col = System.Convert.ToInt32(valueToType.Replace("Excel[", "").Replace("]", ""));
                                valueToType = TestFileReader.GetExcelColumnData(col);
                            }
                            else if (valueToType.ToLower().StartsWith("random(") && !valueToType.ToLower().StartsWith("random()"))
                            {
                                // A "Random(name)" value types a random number from 5000 to
                                // 12345677, cut to its first seven digits, e.g. 12000345 becomes
                                // "1200034"; the case of "Random(" does not matter.
                                System.Random rd = new Random();
                                valueToType = rd.Next(5000, 12345678).ToString();
                                if (valueToType.Length > 7) { valueToType = valueToType.Substring(0, 7); }

                                // The variable name is the text after "Random(" with ")" removed,
                                // and the number is stored under it through
                                // TestCommands.SetVariable. With a prefix, as in
                                // "Random(AB+orderNo)", the variable orderNo holds "AB" plus the
                                // number, while only the bare number is typed.
                                string varName = searchValueToType.Substring("Random(".Length).Replace(")", "");
                                bool varNameExists = (varName.Length > 0);
                                if (varNameExists)
                                {
                                    string val = valueToType;
                                    if (varName.Contains("+"))
                                    {
                                        string[] prefixAndVarName = varName.Split('+');
                                        varName = prefixAndVarName[1];
                                        val = prefixAndVarName[0] + valueToType;

                                    }


                                    TestCommands.SetVariable(varName, val);

                                }
                            }
                            else if (valueToType.ToLower().Contains("random()"))
                            {
                                // A value containing "Random()" gets four digits, each 0 to 4, and
                                // every "Random()" in the original text, in any case, is replaced
                                // with those same digits, e.g. "user_Random()" types "user_3014".
                                System.Random rd = new Random();
                                valueToType = "";
                                valueToType = rd.Next(5).ToString();
                                valueToType += rd.Next(5).ToString();
                                valueToType += rd.Next(5).ToString();
                                valueToType += rd.Next(5).ToString();


                                valueToType = System.Text.RegularExpressions.Regex.Replace(searchValueToType, @"Random\(\)", valueToType, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                            }






                            // The box is looked up only after the value is built, so a failing
                            // Excel read or SetVariable call stops the step before any lookup.
                            textBox = this.GetTextBox(nameID);

                            if (!textBox.Exists)
                            {
                                // One retry follows a three-second pause; a second miss fails the
                                // line as a test error that names the box.
                                Thread.Sleep(3000);
                                textBox = this.GetTextBox(nameID);
                            }


                            if (textBox.Exists)
                            {
                                this.TypeText(valueToType, textBox.Element);
                                testLineResult.LinePassed = true;

                            }
                            else
                            {
                                testLineResult.LineMessage = "Could not find textbox with id or name " + nameID;
                                testLineResult.LinePassed = false;

                            }
                            
                            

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


        public virtual void TypeText(string valueToType, object txtField)
        {
            
            // The browser object is both the target of the call and its last argument.
            this.BrowserObject.TypeText(txtField, valueToType, this.BrowserObject);
        }
      
       
       
        /// <summary>
        /// Tries name, then id, on the top page, then the iframes. The iframe scan sits both inside
        /// and after the try, so it still runs when access to the top page is denied.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetTextBox(string idOrName)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties textbox = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            try
            {
                textbox = this.BrowserObject.TextField(Find.ByName(idOrName));
                if (!textbox.Exists)
                {
                    textbox = this.BrowserObject.TextField(Find.ById(idOrName));
                }

                if (!textbox.Exists)
                {
                    textbox = _getTextBoxFromIFrame(this.BrowserObject, idOrName);
                }
            }
            catch (System.UnauthorizedAccessException ex) { }

            if (!textbox.Exists)
            {
                textbox = _getTextBoxFromIFrame(this.BrowserObject, idOrName);
            }

            return textbox;
        }
        /// <summary>
        /// For each iframe in order, waits up to five seconds for it to load, then tries name, id
        /// and class, stopping at the first frame with a match. With no frames the freshly
        /// constructed result is returned; otherwise a miss returns the last result tried, and an
        /// access-denied exception returns the result held at that moment.
        /// </summary>
        private WebAutomation.Browsers.WebBrowserObject.ElementProperties _getTextBoxFromIFrame(WebAutomation.Browsers.WebBrowserObject browserObject, string idOrName)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties textbox = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            try
            {
                if (browserObject.Frames().Count > 0)
                {
                    for (int index = 0; index <= browserObject.Frames().Count - 1; index++)
                    {
                        browserObject.WaitForCompleteIFrame(index, 5);


                        textbox = browserObject.TextFieldIFrame(index, Find.ByName(idOrName));
                        if (!textbox.Exists)
                        {
                            textbox = browserObject.TextFieldIFrame(index, Find.ById(idOrName));
                        }

                        if (!textbox.Exists)
                        {
                            textbox = browserObject.TextFieldIFrame(index, Find.ByClass(idOrName));
                        }

                        if (textbox.Exists)
                        {
                            break;
                        }
                    }
                }
            }
            catch (System.UnauthorizedAccessException ex) { }

            return textbox;

        }




    }
}
