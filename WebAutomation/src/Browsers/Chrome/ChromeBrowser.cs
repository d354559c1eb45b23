/*
 * Drives a Chrome browser through Selenium's ChromeDriver behind the WebBrowserObject contract,
 * turning WatiN constraints into Selenium lookups. Every element lookup goes through
 * _getChromeWebElement, which takes the quoted value out of the constraint and tries it as name,
 * id, class and link text in turn, giving null when nothing matches. The driver's current frame is
 * state shared by all calls: top-document methods switch to the default content first, while the
 * iframe methods find a frame by its index among the top document's iframe elements, switch into
 * it and leave the driver there. Waits are fixed sleeps, and Dispose kills every chrome and
 * chromedriver process by name.
 */
using System.Collections.Generic;

namespace WebAutomation.Browsers.Chrome
{
    public partial class ChromeBrowser : WebBrowserObject
    {
        /// <summary>
        /// The one driver every method uses. The frame it is switched into persists from call to
        /// call, so each method that cares which document it searches switches explicitly before
        /// looking.
        /// </summary>
        public OpenQA.Selenium.Chrome.ChromeDriver _chrome;
        public ChromeBrowser(int processId = 0)
        {
            // With the default processId of 0, every process named chromedriver on the machine is
            // killed before the new driver starts, not only ones this class started; any nonzero
            // value skips the kill.
            if (processId == 0)
            {
                System.Diagnostics.Process[] readProcesses = System.Diagnostics.Process.GetProcessesByName("chromedriver");
                foreach (System.Diagnostics.Process process in readProcesses)
                {
                    process.Kill();
                }
            }
            // The window opens maximized. The browser and its driver start when the ChromeDriver
            // is constructed, so a failure to launch surfaces as an exception from this
            // constructor.
            OpenQA.Selenium.Chrome.ChromeOptions options = new OpenQA.Selenium.Chrome.ChromeOptions();
            options.AddArgument("--start-maximized");
            _chrome = new OpenQA.Selenium.Chrome.ChromeDriver(options);
        }

        public override object GetWebBrowserObject()
        {
            // The raw ChromeDriver shares the frame state of this wrapper, so switching frames
            // through it changes where later calls here start.
            return _chrome;
        }

        /// <summary>
        /// Strips every "0x" and reads the rest as hex into an int of up to eight hex digits:
        /// "0x1A" gives 26, and a value with the top bit set such as "FFFFFFFF" comes out negative
        /// (-1). Longer values throw OverflowException and non-hex text FormatException.
        /// </summary>
        private static System.IntPtr ParseIntPtr(string s)
        {
            s = s.Replace("0x", "");
            return (System.IntPtr)int.Parse(s, System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        private void _highlightElement(OpenQA.Selenium.IWebElement element)
        {
            try
            {
                // Sets an inline yellow background through JavaScript; any exception from the
                // script is swallowed so highlighting does not interrupt the caller.
                _chrome.ExecuteScript("arguments[0].style.backgroundColor='yellow'", element);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Reads only the value part of the constraint text. For "Attribute 'id' equals 'save'" it
        /// returns "save", and the attribute name is thrown away. A constraint whose text has no "
        /// equals " gives its whole text.
        /// </summary>
        private string _getFindValue(WatiN.Core.Constraints.Constraint find)
        {
            string findValue = "";
            // Removes every "Attribute " and turns each " equals " into a caret, then keeps the
            // last caret-separated piece with all single quotes removed. If the value itself
            // contains " equals " or a caret, only the text after the last one survives:
            // "Attribute 'x' equals 'a equals b'" becomes "'x'^'a^b'" and gives "b".
            string[] findArray = find.ToString().Replace("Attribute ", "").Replace(" equals ", "^").Split('^');
            string equals = findArray[findArray.Length - 1].Replace("'", "");
            findValue = equals;
            return findValue;
        }
        /// <summary>
        /// Returns the first element the search value matches, or null when no strategy matches.
        /// Each lookup attempt catches its own failure and falls through to the next, so a miss
        /// never ends in an exception from the search steps; only the frame switches above them can
        /// throw.
        /// </summary>
        private OpenQA.Selenium.IWebElement _getChromeWebElement(WatiN.Core.Constraints.Constraint find, string attributeValue = "", bool checkIframe = false, OpenQA.Selenium.IWebElement iframe = null,
            bool isFrameSwitched = false)
        {
            // A lookup starts from the top document unless the caller has already switched into
            // a frame. The frame is switched only when both checkIframe and a frame are given and
            // the caller has not already switched; the switch stays in effect after return.
            if (!isFrameSwitched)
            {
                _chrome.SwitchTo().DefaultContent();
            }
            if (checkIframe)
            {
                if (iframe != null)
                {
                    if (!isFrameSwitched)
                    {
                        _chrome.SwitchTo().Frame(iframe);
                    }
                }
            }

            // A constraint, when given, overrides attributeValue: the value is taken from the
            // constraint text and attributeValue is ignored. Link and ElementIFrame pass a null
            // constraint to search by their raw string instead.
            string findValue = attributeValue;
            if (find != null)
            {
                findValue = _getFindValue(find);
            }
            OpenQA.Selenium.IWebElement chromeElement = null;
            bool found = false;
            try
            {
                // The value is tried regardless of which attribute the constraint named, in the
                // order name, id, class, then link text. For 'save', an element named save wins
                // over one whose id is save even when the constraint asked for the id. FindElement
                // throws when nothing matches, and the empty catch moves on to the next strategy.
                chromeElement = _chrome.FindElement(OpenQA.Selenium.By.Name(findValue));
                found = true;
            }
            catch { }
            if (!found)
            {
                try
                {
                    chromeElement = _chrome.FindElement(OpenQA.Selenium.By.Id(findValue));
                    found = true;
                }
                catch { }
            }
            if (!found)
            {
                try
                {
                    chromeElement = _chrome.FindElement(OpenQA.Selenium.By.ClassName(findValue));
                    found = true;
                }
                catch { }
            }
            if (!found)
            {
                try
                {
                    // Takes the first of the class-name matches; an empty list throws on [0],
                    // which is caught like the other misses.
                    chromeElement = _chrome.FindElementsByClassName(findValue)[0];
                    found = true;
                }
                catch { }
            }
            if (!found)
            {
                try
                {
                    // Link text must equal an anchor's visible text; the first match is used, and
                    // an empty list throws on [0], leaving chromeElement null.
                    chromeElement = _chrome.FindElementsByLinkText(findValue)[0];
                    found = true;
                }
                catch {  }
            }
            // Null here means every strategy missed; the callers that build ElementProperties use
            // it to leave Exists false.
            return chromeElement;
        }

        public override int ProcessID
        {
            get
            {
                int processId = 0;
                // Gives the id of the first process named chrome in the system's listing, or 0 if
                // there is none. Which chrome process comes first depends on that listing, not on
                // this driver, so the id can belong to any Chrome window on the machine.
                System.Diagnostics.Process[] chromeProcesses = System.Diagnostics.Process.GetProcessesByName("chrome");
                foreach (System.Diagnostics.Process chromeProcess in chromeProcesses)
                {
                    processId = chromeProcess.Id;
                    break;
                }
                return processId;
            }
        }

        public override ElementProperties Button(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            // Button, CheckBox, Element, SelectList, TextField and RadioButton all run this same
            // top-document lookup; none checks the tag or type, so any element matching the value
            // is returned.
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            // When nothing is found the struct keeps its defaults: Element null and Exists false.
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }

            return elementProperties;
        }

        public override void ButtonWaitUntilExists(WatiN.Core.Constraints.Constraint find)
        {
         
        }

        public override void DivWaitUntilAttributeValue(string divID, string attributeName, string expectedValue)
        {
           
        }

        public override void WaitForComplete()
        {
            // Always blocks for 20000 ms, that is 20 seconds, whatever the page's load state.
            _waitForPageToLoad(20000);
        }

        public override ElementProperties CheckBox(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override object Div(WatiN.Core.Constraints.Constraint find)
        {
            OpenQA.Selenium.IWebElement div = null;
            // Gives the IWebElement as a bare object, or null when nothing matches, rather than
            // wrapping it in ElementProperties.
            div = _getChromeWebElement(find);
            return div;
        }

        public override object DomContainer()
        {
            return null;
        }

        public override void CaptureWebPageAsImage(string imageFileName, string imageQualityString, int imageQuality)
        {
            // The screenshot shows the current window and is written in JPEG format to
            // imageFileName, whatever extension that name has.
            OpenQA.Selenium.Screenshot screenshot = ((OpenQA.Selenium.ITakesScreenshot)_chrome).GetScreenshot();
            screenshot.SaveAsFile(imageFileName, OpenQA.Selenium.ScreenshotImageFormat.Jpeg);
        }

        public override ElementProperties Element(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override ElementProperties Element()
        {
            WatiN.Core.Element element = null;
            ElementProperties elementProperties = new ElementProperties();
            elementProperties.Element = element;
            // The result is a new default struct: Element null and Exists false.
            return new ElementProperties();
        }

        public override Dictionary<int, object> Frames()
        {
            Dictionary<int, object> frames = new Dictionary<int, object>();
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> iframeElements = null;
            try
            {
                // Starts from the top document so the list is the same whatever frame an earlier
                // call left the driver in. If the switch or the search throws, the empty
                // dictionary is returned.
                _chrome.SwitchTo().DefaultContent();
                iframeElements = _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"));
            }
            catch
            {
            }
            if (iframeElements != null)
            {
                if (iframeElements.Count > 0)
                {
                    int index = 0;
                    foreach (OpenQA.Selenium.IWebElement iframe in iframeElements)
                    {
                        // Keys run 0, 1, 2 in document order, the same positions the //iframe
                        // search gives, so they are the iframeIndex values the other frame methods
                        // accept.
                        frames.Add(index, iframe);
                        index += 1;
                    }
                }
            }
            return frames;
        }

        /// <summary>
        /// The index is checked only for range, which throws ArgumentOutOfRangeException when it is
        /// too high. The wait is a sleep of secondsToWait seconds.
        /// </summary>
        public override void WaitForCompleteIFrame(int iframeIndex, int secondsToWait)
        {
            _chrome.SwitchTo().DefaultContent();
            // Index 0 is the first iframe of the top document in document order; this method does
            // not enter the frame.
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            // secondsToWait of 5 sleeps 5000 ms.
            _waitForPageToLoad(secondsToWait * 1000);
        }

        /// <summary>
        /// Switches into the frame and leaves the driver there, so the element found can be used;
        /// the next lookup starts again from the top document.
        /// </summary>
        public override ElementProperties ElementIFrame(int iframeIndex, string idOrNameOrClassOrValue)
        {
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            // Switching here and then passing isFrameSwitched true keeps the helper from going
            // back to the top document or switching a second time, so the search runs inside this
            // frame only.
            _chrome.SwitchTo().Frame(iframe);
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(null, idOrNameOrClassOrValue, true,iframe,true);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override void GoTo(string url)
        {
            _chrome.Navigate().GoToUrl(url);
        }

        public override string Html()
        {
            string html = "";
            bool frameError = false;
            try
            {
                html = _chrome.PageSource;
            }
            catch  
            {
                frameError = true;
            }
            // The first read is of whatever document the driver is in, which may be a frame left
            // by an iframe method. Only when that read throws or comes back empty does it switch
            // to the top document and read again; that second read has no catch, so its exception
            // reaches the caller.
            if (frameError || string.IsNullOrEmpty(html))
            {
                _chrome.SwitchTo().DefaultContent();
                html = _chrome.PageSource;
            }
            return html;
        }

        /// <summary>
        /// Frame indexes are counted in the top document, and the driver stays in the frame.
        /// </summary>
        public override string HtmlIFrame(int iframeIndex)
        {
            string html = "";
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            // The frame's source is returned, not the top page's.
            html = _chrome.SwitchTo().Frame(iframe).PageSource;
            return html;
        }

        public override ElementProperties Link(string attributeValue)
        {
            ElementProperties elementProperties = new ElementProperties();
            // With a null constraint, attributeValue itself is the search value, tried as name,
            // id, class and then link text, so a link can be found by its visible text.
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(null,attributeValue);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override Dictionary<int, object> FrameLinks(int iframeIndex)
        {
            Dictionary<int, object> links = new Dictionary<int, object>();
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            _chrome.SwitchTo().Frame(iframe);
            // Only anchors inside that frame are collected, keyed 0 upward in document order.
            // GetIFrameLinkAttributeValue and GetIFrameLinkClassName run the same search, so these
            // keys are their linkIndex values.
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> iframeLinks = _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//a"));
            int index = 0;
            foreach(OpenQA.Selenium.IWebElement link in iframeLinks)
            {
                links.Add(index, link);
                index += 1;
            }
            return links;
        }

        public override string GetIFrameLinkAttributeValue(int iframeIndex, int linkIndex, string attributeName)
        {
            string value = "";
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            _chrome.SwitchTo().Frame(iframe);
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> iframeLinks = _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//a"));
            // linkIndex counts //a elements inside the frame as FrameLinks does; an index past the
            // end throws ArgumentOutOfRangeException, and the driver stays in the frame either
            // way.
            value = iframeLinks[linkIndex].GetAttribute(attributeName);
            return value;
        }

        public override string GetIFrameLinkClassName(int iframeIndex, int linkIndex)
        {
            string value = "";
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            _chrome.SwitchTo().Frame(iframe);
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> iframeLinks = _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//a"));
            // For an anchor with several classes the whole space-separated class string comes
            // back.
            value = iframeLinks[linkIndex].GetAttribute("class");
            return value;
        }
        public override void RunScript(string scriptToRun)
        {
            // The script runs in whatever frame the driver is currently in, so after an iframe
            // method it runs inside that frame.
            _chrome.ExecuteScript(scriptToRun);
        }

        public override ElementProperties SelectList(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override void ShowWindow(WatiN.Core.Native.Windows.NativeMethods.WindowShowStyle windowShowStyle)
        {
        }

        public override ElementProperties TextField(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        /// <summary>
        /// The frame is found from the top document and the driver stays in it.
        /// </summary>
        public override ElementProperties TextFieldIFrame(int iframeIndex, WatiN.Core.Constraints.Constraint find)
        {
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            _chrome.SwitchTo().Frame(iframe);
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find, "", true, iframe, true);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        /// <summary>
        /// Same steps as TextFieldIFrame: the frame is entered from the top document by index, the
        /// search is kept inside it with isFrameSwitched true, and the driver stays there
        /// afterwards.
        /// </summary>
        public override ElementProperties ButtonIFrame(int iframeIndex, WatiN.Core.Constraints.Constraint find)
        {
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            _chrome.SwitchTo().Frame(iframe);
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find, "", true, iframe, true);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        private void _waitForPageToLoad(int milliseconds)
        {
            // Blocks the calling thread for the whole time; nothing in the browser is polled.
            System.Threading.Thread.Sleep(milliseconds);
        }

        private string _getElementAttribute(OpenQA.Selenium.IWebElement element, string attributeToGet)
        {
            string attributeValue = "";
            try
            {
                // Any exception from GetAttribute leaves the empty string, so one unreadable
                // attribute does not stop Elements from listing the rest.
                attributeValue = element.GetAttribute(attributeToGet);
            }
            catch { }
            return attributeValue;
        }

        public override Dictionary<int, ElementProperties> Elements()
        {
            Dictionary<int, ElementProperties> elements = new Dictionary<int, ElementProperties>();
            int index = 0;
            // Collects input, a and div elements of the top document only, in that order, each
            // with the same nine attribute entries; elements inside iframes are not listed.
            _chrome.SwitchTo().DefaultContent();
            foreach (OpenQA.Selenium.IWebElement inputElement in _chrome.FindElements(OpenQA.Selenium.By.XPath("//input")))
            {
                OpenQA.Selenium.IWebElement element = inputElement;
                ElementProperties elementProperties = new ElementProperties();
                elementProperties.Exists = true;
                elementProperties.Element = element;
                // ElementType is the .NET type name of the Selenium element object, while
                // ElementHTMLType is the HTML tag name, such as input.
                elementProperties.ElementType = element.GetType().ToString();
                elementProperties.ElementHTMLType = element.TagName;
                elementProperties.ElementAttributes = new Dictionary<string, string>();
                elementProperties.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementProperties.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementProperties.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementProperties.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementProperties.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementProperties.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                // Click and Change are the onclick and onchange handlers.
                elementProperties.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementProperties.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementProperties.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(index, elementProperties);
                index += 1;
            }
            // Link keys start two past the last input key: with three inputs keyed 0 to 2, index
            // is 3 and links start at 4, so key 3 is left out. With no inputs, links start at 1.
            int linkIndex = index + 1;
            foreach (OpenQA.Selenium.IWebElement linkElement in _chrome.FindElements(OpenQA.Selenium.By.XPath("//a")))
            {
                OpenQA.Selenium.IWebElement element = linkElement;
                ElementProperties elementProperties = new ElementProperties();
                elementProperties.Exists = true;
                elementProperties.Element = element;
                elementProperties.ElementType = element.GetType().ToString();
                elementProperties.ElementHTMLType = element.TagName;
                elementProperties.ElementAttributes = new Dictionary<string, string>();
                elementProperties.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementProperties.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementProperties.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementProperties.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementProperties.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementProperties.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                elementProperties.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementProperties.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementProperties.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(linkIndex, elementProperties);
                linkIndex += 1;
            }
            // Div keys skip one number the same way: if links took keys 4 and 5, linkIndex is 6
            // and divs start at 7.
            int divIndex = linkIndex + 1;
            foreach (OpenQA.Selenium.IWebElement divElement in _chrome.FindElements(OpenQA.Selenium.By.XPath("//div")))
            {
                OpenQA.Selenium.IWebElement element = divElement;
                ElementProperties elementProperties = new ElementProperties();
                elementProperties.Exists = true;
                elementProperties.Element = element;
                elementProperties.ElementType = element.GetType().ToString();
                elementProperties.ElementHTMLType = element.TagName;
                elementProperties.ElementAttributes = new Dictionary<string, string>();
                elementProperties.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementProperties.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementProperties.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementProperties.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementProperties.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementProperties.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                elementProperties.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementProperties.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementProperties.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(divIndex, elementProperties);
                divIndex += 1;
            }
            return elements;
        }

        /// <summary>
        /// Reads the attribute of the iframe element itself in the page, then leaves the driver
        /// switched into the frame.
        /// </summary>
        public override string GetIFrameAttributeValue(int iframeIndex, string attributeName)
        {
            string value = "";
            _chrome.SwitchTo().DefaultContent();
            OpenQA.Selenium.IWebElement iframe =
                         _chrome.FindElements(OpenQA.Selenium.By.XPath(@"//iframe"))[iframeIndex];
            try
            {
                // An exception while reading leaves the empty string, and the frame switch below
                // still happens.
                value = iframe.GetAttribute(attributeName);
            }
            catch { }
            _chrome.SwitchTo().Frame(iframe);
            return value;
        }

        public override ElementProperties RadioButton(WatiN.Core.Constraints.Constraint find)
        {
            ElementProperties elementProperties = new ElementProperties();
            OpenQA.Selenium.IWebElement chromeElement = _getChromeWebElement(find);
            if (chromeElement != null)
            {
                elementProperties.Element = chromeElement;
                elementProperties.Exists = true;
            }
            return elementProperties;
        }

        public override bool Dispose()
        {
            try
            {
                // The driver is disposed first, then every process named chrome and every one
                // named chromedriver on the machine is killed, not only this driver's. Any
                // exception, including a Kill on a process that has already exited, skips the
                // remaining steps and returns false.
                _chrome.Dispose();
                System.Diagnostics.Process[] readProcesses = System.Diagnostics.Process.GetProcessesByName("chrome");
                foreach (System.Diagnostics.Process process in readProcesses)
                {
                    process.Kill();
                }

                readProcesses = System.Diagnostics.Process.GetProcessesByName("chromedriver");
                foreach (System.Diagnostics.Process process in readProcesses)
                {
                    process.Kill();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void WinFormType(int winHandle, string textBoxId, string textToType)
        {
        }

        public override void Refresh(string keys)
        {
            _chrome.Navigate().Refresh();
        }
    }
}
