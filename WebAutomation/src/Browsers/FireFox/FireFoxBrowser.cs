/*
 * Drives Firefox through a Selenium RC server behind the WebBrowserObject interface, turning WatiN
 * Constraint lookups into XPath locator strings. The constructor closes running firefox processes
 * and launches the server jar with java. The first GoTo then opens a static session that every
 * instance shares. Finder methods return ElementProperties whose Element is an XPath string, and
 * action methods such as TypeText, ButtonClick and CheckBoxCheck take that string back through
 * ToString. Frame methods change the session's selected frame, and later calls run inside it until
 * something selects the top document again.
 */
using System;
using System.Collections.Generic;
using Selenium;
using WatiN.Core.Constraints;
using WatiN.Core.Native.Windows;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.IO;

namespace WebAutomation.Browsers.FireFox {
    public class FireFoxBrowser : WebBrowserObject {
        /// <summary>
        /// Static, so every instance shares one Selenium session; the first GoTo creates it and
        /// later instances reuse it until Dispose ends it.
        /// </summary>
        protected static Selenium.DefaultSelenium _firefox = null;
        /// <summary>
        /// The constructor checks that this directory exists and starts java.exe from inside it.
        /// </summary>
        private string _javaDirectoryLocation = @"C:\Program Files (x86)\Java\jre6\bin";
        /// <summary>
        /// The field initializer runs before the constructor body, so the jar is looked for in the
        /// working directory as it is when the instance is created.
        /// </summary>
        private string rcServerLocation = Directory.GetCurrentDirectory() + @"\selenium-server-standalone-2.25.0.jar";
        /// <summary>
        /// Holds the id of the java process that runs the RC server, not the browser's id;
        /// ProcessID reports it.
        /// </summary>
        private int _processId= 0;
        public FireFoxBrowser() {
            // Every firefox process on the machine is killed before Java and the jar are checked,
            // so a constructor that then throws has already closed them.
            Process[] processes = Process.GetProcessesByName("firefox");
            foreach (var process in processes) {
                process.Kill();
            }
            // Only the directory is tested; the constructor does not check for java.exe itself.
            if (!Directory.Exists(_javaDirectoryLocation)) {
                throw (new Exception("You must install Java jre6."));
            }
            if (!File.Exists(rcServerLocation)) {
                throw (new Exception("The Selenuim RC Server jar file could not found in (" + rcServerLocation + ")."));
            }
            string javaExeLocation = _javaDirectoryLocation + @"\java.exe";
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The jar path is quoted so that a working directory containing spaces stays a single
            // argument.
            startInfo.Arguments = " -jar \"" + rcServerLocation + "\"";
            startInfo.FileName = javaExeLocation;
            // Only the id is kept; the Process object is not stored.
            _processId = Process.Start(startInfo).Id;
            // Nothing checks that the server is listening; this fixed one-second pause is the only
            // wait before GoTo may connect to it.
            Thread.Sleep(1000);
        }
        /// <summary>
        /// Extracts the compared value from the constraint's text form, expected as "Attribute 'x'
        /// equals 'y'". For that text the '^' split gives ["'x'", "'y'"] and "y" is returned. Text
        /// without " equals " is returned whole.
        /// </summary>
        private string _getFindValue(Constraint find) {
            string returnValue = "";
            // If the compared value itself contains " equals " or '^', only the text after the
            // last split point survives, and any apostrophes inside the value are stripped along
            // with the quotes.
            string[] arrFind = find.ToString().Replace("Attribute ", "").Replace(" equals ", "^").Split('^');
            string valueToFind = arrFind[arrFind.Length - 1].Replace("'", "");
            returnValue = valueToFind;
            return returnValue;
        }

        public override int ProcessID {
            get {
                return _processId;
            }
        }

        /// <summary>
        /// Tries the input cascade (id, name, class, value) first and then the same cascade over
        /// button tags; Element receives the first matching locator.
        /// </summary>
        public override ElementProperties Button(Constraint find) {
            ElementProperties returnValue = new ElementProperties();
            string element = "";
            // When nothing matches, element still holds the last locator tried, so it is copied
            // only when exists is true.
            bool exists = _getElementXPath( find, ref element);
            // A page may use a button tag rather than an input.
            if (!exists) {
                exists = _getTagXPath("button", _getFindValue(find), ref element);
            }
            if (exists) {
                returnValue.Element = element;
                returnValue.Exists = true;
            }
            return returnValue;
        }

        public override Dictionary<int, object> Frames() {
            Dictionary<int, object> returnValue = new Dictionary<int, object>();
            string frameGeneratedId = "";
            try {
                // Selects the first frame and leaves the session inside it; any Selenium error is
                // swallowed.
                _firefox.SelectFrame("Index=0");
                frameGeneratedId = _firefox.GetAttribute("id");
            } catch { }
            return returnValue;

        }

        public override void WaitForCompleteIFrame(int iframeIndex, int secondsToWait) { }

        /// <summary>
        /// The first call creates the shared session with this url as its base URL, and later calls
        /// reuse it whatever host they open.
        /// </summary>
        public override void GoTo(string url) {
            if(_firefox == null) {
                // Connects to the RC server on this machine that the constructor launched.
                _firefox = new DefaultSelenium("localhost", 4444, "*firefox", url);
                _firefox.Start();

            }
            _firefox.Open(url);
            // Waits at most 5000 milliseconds; a slower page makes Selenium report a timeout.
            _firefox.WaitForPageToLoad("5000");
        }

        public override string Html() {
            return _firefox.GetHtmlSource();
        }

        public override ElementProperties Link(string attributeValue) {
            ElementProperties returnValue = new ElementProperties();
            string element = "";
            // Link lookup uses the anchor cascade, which also tries href.
            bool exists = _getElementLinkXPath(attributeValue,  ref element);
            if (exists) {
                returnValue.Element = element;
                returnValue.Exists = true;
            }
            return returnValue;
        }

        public override void ShowWindow(NativeMethods.WindowShowStyle windowShowStyle) {

        }

        /// <summary>
        /// Tries id, name, class, value and finally href on anchor tags, and each probe is one
        /// round trip to the server. On a miss, xPathLocator is left as the href locator.
        /// </summary>
        private bool _getElementLinkXPath(string attrValue, ref string xPathLocator) {
            bool returnValue = false;
            returnValue = _firefox.IsElementPresent("//a[@id='" + attrValue + "']");
            xPathLocator = "//a[@id='" + attrValue + "']";
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//a[@name='" + attrValue + "']");
                xPathLocator = "//a[@name='" + attrValue + "']";
            }
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//a[@class='" + attrValue + "']");
                xPathLocator = "//a[@class='" + attrValue + "']";
            }
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//a[@value='" + attrValue + "']");
                xPathLocator = "//a[@value='" + attrValue + "']";
            }
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//a[@href='" + attrValue + "']");
                xPathLocator = "//a[@href='" + attrValue + "']";
            }
            return returnValue;
        }
        private bool _getElementXPath(Constraint find, ref string xPathLocator) {
            string attrValue = _getFindValue(find);
            bool returnValue = false;
            // The attribute value is placed inside single quotes in the XPath, and the first
            // attribute that matches wins.
            returnValue = _firefox.IsElementPresent("//input[@id='" + attrValue + "']");
            xPathLocator = "//input[@id='" + attrValue + "']";
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//input[@name='" + attrValue + "']");
                xPathLocator = "//input[@name='" + attrValue + "']";
            }
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//input[@class='" + attrValue + "']");
                xPathLocator = "//input[@class='" + attrValue + "']";
            }
            if (!returnValue) {
                returnValue = _firefox.IsElementPresent("//input[@value='" + attrValue + "']");
                xPathLocator = "//input[@value='" + attrValue + "']";
            }
            return returnValue;
        }

        /// <summary>
        /// The cascade matches any input element, whatever its type attribute.
        /// </summary>
        public override ElementProperties TextField(Constraint find) {
            ElementProperties returnValue = new ElementProperties();
            string element = "";
            bool exist = _getElementXPath( find, ref element);
            if (exist) {
                returnValue.Element = element;
                returnValue.Exists = true;
            }
            return returnValue;
        }

        public override void TypeText(object textField, string textValueToType, WebBrowserObject browserObject) {
            _firefox.Type(textField.ToString(), textValueToType);
            // Highlight marks the field in the page, and the half-second pause follows it.
            _firefox.Highlight(textField.ToString());
            Thread.Sleep(500);
        }

        public override void ButtonClick(object buttonField) {
            _firefox.Click(buttonField.ToString());
            // Fixed seven-second wait in place of waiting for the resulting page; mouse down and
            // up press and release the button.
            Thread.Sleep(7000);
        }

        public override void ButtonMouseDown(object buttonField) {
            // MouseDown and MouseUp each wait the same seven seconds as a full click.
            _firefox.MouseDown(buttonField.ToString());
            Thread.Sleep(7000);
        }

        public override void ButtonMouseUp(object buttonField) {
            _firefox.MouseUp(buttonField.ToString());
            Thread.Sleep(7000);
        }

        public override string GetLinkAttributeValue(object link, string attributeToGet) {
            string returnValue = "";
            // For a link "(//a)[1]" and "href", the locator becomes "(//a)[1]/@href", Selenium's
            // attribute-locator form.
            string linkToFind = link.ToString() + "/@" + attributeToGet;
            try {
                // Any error, including a missing element or attribute, leaves the result as an
                // empty string.
                returnValue = _firefox.GetAttribute(linkToFind);
            } catch{

            }
            return returnValue;
        }

        public override void LinkClick(object link) {
            _firefox.Click(link.ToString());
            // A fixed five-second wait follows every link click.
            Thread.Sleep(5000);
        }

        public override bool Dispose() {
            try {
                // Without a session there is no server to shut down, and the processes are still
                // killed: every firefox and java process on the machine, including unrelated ones.
                // The shared session is cleared, so the next GoTo starts a new one.
                _firefox?.ShutDownSeleniumServer();
                _firefox = null;
                Process[] processes = Process.GetProcessesByName("firefox");
                foreach (var process in processes) {
                    process.Kill();
                }
                processes = Process.GetProcessesByName("java");
                foreach (var process in processes) {
                    process.Kill();
                }
            } catch {
                // Any step that throws, such as killing a process that has already exited, returns
                // false and skips the kills after it; the session may already be cleared by then.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same cascade as for inputs over any element of the tag ("*" for every tag).
        /// </summary>
        private bool _getTagXPath(string tag, string attrValue, ref string xPathLocator) {
            bool returnValue = false;
            // For tag "select" and value "country", the probes are //select[@id='country'], then
            // name, class and value; on a miss the locator stays //select[@value='country'].
            foreach (string attribute in new[] { "id", "name", "class", "value" }) {
                xPathLocator = "//" + tag + "[@" + attribute + "='" + attrValue + "']";
                returnValue = _firefox.IsElementPresent(xPathLocator);
                if (returnValue) {
                    break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Element and Exists are set only on success; otherwise the default ElementProperties is
        /// returned.
        /// </summary>
        private ElementProperties _elementProperties(bool exists, string element) {
            ElementProperties returnValue = new ElementProperties();
            if (exists) {
                returnValue.Element = element;
                returnValue.Exists = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Frames are selected from the top document by their zero-based position.
        /// </summary>
        private void _selectFrame(int iframeIndex) {
            // Going to the top first makes the index absolute; otherwise it would count inside
            // whatever frame an earlier call left selected.
            _firefox.SelectFrame("relative=top");
            _firefox.SelectFrame("index=" + iframeIndex);
        }

        /// <summary>
        /// Counts the matches of an XPath by asking for each position in turn.
        /// </summary>
        private int _getXPathCount(string xPath) {
            int returnValue = 0;
            // The parentheses make the position apply to the whole result set rather than per
            // parent. With two matches it probes [1] and [2], which succeed, then [3], which
            // fails, and returns 2. That takes count plus one round trips.
            while (_firefox.IsElementPresent("(" + xPath + ")[" + (returnValue + 1) + "]")) {
                returnValue++;
            }
            return returnValue;
        }

        private string _getAttribute(string element, string attributeName) {
            string returnValue = "";
            try {
                // A missing element and a missing attribute both come back as an empty string,
                // because every exception is swallowed.
                returnValue = _firefox.GetAttribute(element + "/@" + attributeName);
            } catch {

            }
            return returnValue;
        }

        /// <summary>
        /// Polls every half second and throws once 5000 milliseconds have passed without the
        /// button.
        /// </summary>
        public override void ButtonWaitUntilExists(Constraint find) {
            string element = "";
            // Only the input cascade is checked, not button tags. The check made after the tenth
            // sleep that still fails is the one that throws.
            for (int tries = 0; !_getElementXPath(find, ref element); tries++) {
                if (tries == 10) {
                    throw new Exception("The button (" + _getFindValue(find) + ") did not appear.");
                }
                Thread.Sleep(500);
            }
        }

        public override void DivWaitUntilAttributeValue(string divID, string attributeName, string expectedValue) {
            // A missing attribute reads as an empty string, so an expectedValue of "" is met at
            // once even when the div does not exist.
            for (int tries = 0; _getAttribute("//div[@id='" + divID + "']", attributeName) != expectedValue; tries++) {
                if (tries == 10) {
                    throw new Exception("The div (" + divID + ") did not get " + attributeName + " " + expectedValue + ".");
                }
                Thread.Sleep(500);
            }
        }

        public override void WaitForComplete() {
            // Uses the same 5000-millisecond limit as GoTo.
            _firefox.WaitForPageToLoad("5000");
        }

        public override ElementProperties CheckBox(Constraint find) {
            string element = "";
            // Uses the plain input cascade with no type filter, so any input whose id, name, class
            // or value matches counts as the checkbox.
            return _elementProperties(_getElementXPath(find, ref element), element);
        }

        public override ElementProperties RadioButton(Constraint find) {
            string element = "";
            // Uses the same input cascade as CheckBox and TextField.
            return _elementProperties(_getElementXPath(find, ref element), element);
        }

        public override ElementProperties SelectList(Constraint find) {
            string element = "";
            // Uses the tag cascade over select elements only.
            return _elementProperties(_getTagXPath("select", _getFindValue(find), ref element), element);
        }

        public override ElementProperties Element(Constraint find) {
            string element = "";
            // Uses the tag cascade over every element, so the first element of any kind that
            // matches is returned.
            return _elementProperties(_getTagXPath("*", _getFindValue(find), ref element), element);
        }

        public override ElementProperties Element() {
            return new ElementProperties();
        }

        public override object Div(Constraint find) {
            string element = "";
            // Returns the locator string itself, or null, rather than an ElementProperties.
            return _getTagXPath("div", _getFindValue(find), ref element) ? element : null;
        }

        public override object DomContainer() {
            return null;
        }

        /// <summary>
        /// The RC server writes the screenshot itself; it runs on this machine, so the path is
        /// the same. The quality arguments are not used.
        /// </summary>
        public override void CaptureWebPageAsImage(string imageFileName, string imageQualityString, int imageQuality) {
            _firefox.CaptureScreenshot(imageFileName);
        }

        /// <summary>
        /// The frame stays selected after the search, so the returned locator resolves inside it.
        /// </summary>
        public override ElementProperties ElementIFrame(int iframeIndex, string idOrNameOrClassOrValue) {
            string element = "";
            _selectFrame(iframeIndex);
            return _elementProperties(_getTagXPath("*", idOrNameOrClassOrValue, ref element), element);
        }

        public override string HtmlIFrame(int iframeIndex) {
            _selectFrame(iframeIndex);
            // Unlike the other frame methods, this one returns to the top document after reading.
            string returnValue = _firefox.GetHtmlSource();
            _firefox.SelectFrame("relative=top");
            return returnValue;
        }

        /// <summary>
        /// Selects the frame and leaves it selected, so the link locators that are returned
        /// resolve inside it.
        /// </summary>
        public override Dictionary<int, object> FrameLinks(int iframeIndex) {
            Dictionary<int, object> returnValue = new Dictionary<int, object>();
            _selectFrame(iframeIndex);
            int count = _getXPathCount("//a");
            for (int i = 0; i < count; i++) {
                // Keys are zero-based and XPath positions one-based: key 0 maps to "(//a)[1]".
                returnValue.Add(i, "(//a)[" + (i + 1) + "]");
            }
            return returnValue;
        }

        public override string GetIFrameLinkAttributeValue(int iframeIndex, int linkIndex, string attributeName) {
            _selectFrame(iframeIndex);
            // linkIndex is zero-based and is shifted by one for XPath; the frame stays selected
            // afterwards.
            return _getAttribute("(//a)[" + (linkIndex + 1) + "]", attributeName);
        }

        public override string GetIFrameLinkClassName(int iframeIndex, int linkIndex) {
            return GetIFrameLinkAttributeValue(iframeIndex, linkIndex, "class");
        }

        public override string GetIFrameAttributeValue(int iframeIndex, string attributeName) {
            _firefox.SelectFrame("relative=top");
            // Reads the attribute of the iframe element in the top document, not anything inside
            // the frame, and leaves the top selected.
            return _getAttribute("(//iframe)[" + (iframeIndex + 1) + "]", attributeName);
        }

        public override ElementProperties TextFieldIFrame(int iframeIndex, Constraint find) {
            _selectFrame(iframeIndex);
            // The frame stays selected, so the locator returned can be passed straight to
            // TypeText.
            return TextField(find);
        }

        public override ElementProperties ButtonIFrame(int iframeIndex, Constraint find) {
            _selectFrame(iframeIndex);
            // Same as TextFieldIFrame: the frame stays selected for the following click.
            return Button(find);
        }

        /// <summary>
        /// Evaluated in the page's window, not in the Selenium runner's.
        /// </summary>
        public override void RunScript(string scriptToRun) {
            // Backslashes are escaped first so that the escapes added afterwards are not doubled:
            // it's becomes it\'s and a newline becomes \n inside the quoted string. The result of
            // GetEval is discarded.
            _firefox.GetEval("selenium.browserbot.getCurrentWindow().eval('" + scriptToRun.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "')");
        }

        public override void CheckBoxCheck(object checkBox, string valueOrId) {
            // "true" or "on", in any case, checks the box; any other value unchecks it. A null
            // valueOrId throws.
            if (valueOrId.ToLower() == "true" || valueOrId.ToLower() == "on") {
                _firefox.Check(checkBox.ToString());
            } else {
                _firefox.Uncheck(checkBox.ToString());
            }
        }

        public override void RadioButtonCheck(object radioButton, string valueOrId) {
            // In the browser, checking a radio button clears the others in its group.
            _firefox.Check(radioButton.ToString());
        }

        public override void ElementClick(object element) {
            _firefox.Click(element.ToString());
        }

        /// <summary>
        /// Option values are compared case-insensitively with the trimmed value.
        /// </summary>
        public override bool SelectListSelect(object element, string selectListValue) {
            // With options "US" and "CA" and a selectListValue of " ca ", the second option
            // compares as "ca" and is selected as "value=CA", keeping the option's own casing. It
            // returns false if nothing matches.
            int count = _getXPathCount(element.ToString() + "/option");
            for (int i = 1; i <= count; i++) {
                string optionValue = _getAttribute("(" + element.ToString() + "/option)[" + i + "]", "value");
                if (optionValue.ToLower() == selectListValue.ToLower().Trim()) {
                    _firefox.Select(element.ToString(), "value=" + optionValue);
                    return true;
                }
            }
            return false;
        }

        public override Dictionary<int, ElementProperties> Elements() {
            Dictionary<int, ElementProperties> returnValue = new Dictionary<int, ElementProperties>();
            // Inputs, then links, then divs, under one run of keys in that order.
            foreach (string tag in new[] { "input", "a", "div" }) {
                int count = _getXPathCount("//" + tag);
                for (int i = 1; i <= count; i++) {
                    string element = "(//" + tag + ")[" + i + "]";
                    ElementProperties elementProperties = _elementProperties(true, element);
                    // The element here is the locator string, so this records the string type name
                    // rather than an HTML type; ElementHTMLType carries the tag.
                    elementProperties.ElementType = element.GetType().ToString();
                    elementProperties.ElementHTMLType = tag;
                    elementProperties.ElementAttributes = new Dictionary<string, string>();
                    // The two arrays pair by position: each display name takes the attribute at
                    // the same index.
                    string[] names = { "Type", "Name", "ID", "ClassName", "Style", "Value", "Click", "Change", "Href" };
                    string[] attributes = { "type", "name", "id", "class", "style", "value", "click", "change", "href" };
                    for (int n = 0; n < names.Length; n++) {
                        elementProperties.ElementAttributes.Add(names[n], _getAttribute(element, attributes[n]));
                    }
                    // Keys continue across tags: with three inputs, the first link gets key 3.
                    returnValue.Add(returnValue.Count, elementProperties);
                }
            }
            return returnValue;
        }

        public override bool ElementExist(object element) {
            // A null element returns false without a server call.
            return element != null && _firefox.IsElementPresent(element.ToString());
        }

        /// <summary>
        /// index is 1-based and counts only links whose text matches case-insensitively; frames
        /// are not searched.
        /// </summary>
        public override ElementProperties GetLinkByText(string text, int index) {
            int count = _getXPathCount("//a");
            int found = 0;
            for (int i = 1; i <= count; i++) {
                string element = "(//a)[" + i + "]";
                // The && short-circuits, so found grows only on a text match. For index 2 and
                // links "Next" then "next", the second match returns "(//a)[2]".
                if (_firefox.GetText(element).ToLower() == text.ToLower() && ++found == index) {
                    return _elementProperties(true, element);
                }
            }
            return new ElementProperties();
        }

        public override void WinFormType(int winHandle, string textBoxId, string textToType) {

        }

        public override void KeyPressEnter(object textField, string keyName, WebBrowserObject browserObject) {
            // Sends a key press to the located field.
            _firefox.KeyPress(textField.ToString(), "\\13");
        }

        public override void Refresh(string keys) {
            // Reloads and waits up to the same 5000 milliseconds as GoTo.
            _firefox.Refresh();
            _firefox.WaitForPageToLoad("5000");
        }
    }
}
