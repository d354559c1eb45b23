/*
 * Drives Safari through a Selenium SafariDriver behind the WebBrowserObject members the test
 * framework calls. The constructor ends running Safari processes and starts one driver that all
 * members share. Whichever frame the driver is switched into stays that way from one call to the
 * next. Element lookups go through _getSafariWebElement, which tries one value as a name, then an
 * id, then a class name; members taking a Constraint first reduce it to that value with
 * _getFindValue. Frame members switch back to the page, pick an iframe by its position among the
 * page's iframes, and leave the driver inside it, so the element they return stays usable until a
 * later call switches away.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using WatiN.Core.Interfaces;
using WatiN.Core.Constraints;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Safari;

namespace WebAutomation.Browsers.Safari
{
    /// <summary>
    /// Wrapper class for the Safari browser
    /// </summary>
    public class SafariBrowser : WebBrowserObject
    {
        /// <summary>
        /// The one driver every member uses. Its current frame context carries over between calls,
        /// which is why most lookups first switch back to the page's default content.
        /// </summary>
        private SafariDriver _safari = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public SafariBrowser()
        {
            // Every running process named Safari is killed before the driver starts, including
            // ones this program did not open.
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("Safari");
            foreach (System.Diagnostics.Process proc in procs)
            {
                proc.Kill();
            }
            SafariOptions options = new SafariOptions();
            // The driver service is told to use port 8181; a second instance built while this one
            // is alive would need that same port.
            SafariDriverService service = SafariDriverService.CreateDefaultService();
            service.Port = 8181;
            // Creating the driver starts the browser session that all later members act on.
            _safari = new SafariDriver(service, options);               
        }
                
        private void _highlightElement(IWebElement element)
        {
            // Writes yellow into the element's inline background color; the previous color is not
            // kept or restored.
            _safari.ExecuteScript("arguments[0].style.backgroundColor='yellow'", element);
        }

        /// <summary>
        /// Expects the constraint text in the form Attribute 'name' equals 'value' and returns only
        /// the value with quotes stripped. For example, Attribute 'id' equals 'btnGo' gives btnGo.
        /// A constraint text without " equals " is returned whole.
        /// </summary>
        private string _getFindValue(Constraint find)
        {
            string findValue = "";
            // " equals " is swapped for a caret so a single-character Split can separate name from
            // value. A value that itself contains '^' is also cut, and only the part after its
            // last caret survives.
            string[] splitAttributeFromValue = find.ToString().Replace("Attribute ", "").Replace(" equals ", "^").Split('^');
            // Every single quote is removed, not only the surrounding pair, so a value 'O'Neil'
            // comes back as ONeil.
            string attributeValueToFind = splitAttributeFromValue[splitAttributeFromValue.Length - 1].Replace("'", "");
            
            findValue = attributeValueToFind;
            return findValue;
        }

        private IWebElement _getSafariWebElement(Constraint find, string attributeValue = "", bool checkIframe = false, IWebElement iframe = null)
        {
            // A lookup outside a frame starts from the page. Switching into the frame happens
            // before the lookup, so the search runs inside the frame; the driver stays switched
            // there afterwards.
            if (!checkIframe)
            {
                _safari.SwitchTo().DefaultContent();
            }
            if (checkIframe)
            {
                if (iframe != null)
                {
                    _safari.SwitchTo().Frame(iframe);
                }
            }

            // A constraint, when given, takes precedence over attributeValue; with a null
            // constraint, attributeValue is searched as it is.
            string findValue = attributeValue;
            if (find != null)
            {
                findValue = this._getFindValue(find);
            }
            IWebElement element = null;
            bool found = false;
            try
            {
                // FindElement returns the first match in document order and throws when there is
                // none; the empty catch turns that into a fall-through to the next strategy. A
                // value that is one element's name and another element's id therefore yields the
                // named one.
                element = _safari.FindElement(By.Name(findValue));
                found = true;
            }
            catch { }
            if (!found)
            {
                try
                {
                    element = _safari.FindElement(By.Id(findValue));
                    found = true;
                }
                catch { }
            }
            if (!found)
            {
                try
                {
                    element = _safari.FindElement(By.ClassName(findValue));
                    found = true;
                }
                catch { }
            }
            // Null when none of name, id or class name matched; every caller tests for null before
            // filling ElementProperties.
            return element;
        }
        
        public override int ProcessID
        {
            get {
                
                    // Gives the id of the first process named Safari in the order
                    // GetProcessesByName lists them, or 0 when none is running.
                    int processId = 0;
                    Process[] procs = System.Diagnostics.Process.GetProcessesByName("Safari");
                    foreach (Process proc in procs)
                    {
                        processId = proc.Id;
                        break;
                    }

                    return processId;
                }       
            }

        public override ElementProperties Button(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            // When nothing matches, this method sets neither Element nor Exists, so both keep
            // whatever ElementProperties starts with. The same holds for CheckBox, Element,
            // SelectList, TextField, RadioButton and Link.
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override void ButtonWaitUntilExists(Constraint find)
        {
        }

        public override void DivWaitUntilAttributeValue(string divID, string attributeName, string expectedValue)
        {
        }

        public override void WaitForComplete()
        {
            // A fixed sleep of 20 seconds; the page's load state is never checked.
            this._waitForPageToLoad(20000);
        }

        public override ElementProperties CheckBox(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override object Div(Constraint find)
        {
            IWebElement div = null;
            // Unlike the other finders, this returns the bare IWebElement, or null, rather than
            // ElementProperties.
            div = _getSafariWebElement(find);

            return div;
        }

        public override object DomContainer()
        {
            return null;
        }

        public override void CaptureWebPageAsImage(string imageFileName, string imageQualityString, int imageQuality)
        {
            Screenshot screenshot = ((ITakesScreenshot)_safari).GetScreenshot();
            // The image is always written as JPEG, whatever extension imageFileName has.
            screenshot.SaveAsFile(imageFileName, ScreenshotImageFormat.Jpeg);
        }

        public override ElementProperties Element(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override ElementProperties Element()
        {
            WatiN.Core.Element element = null;
            // The result carries a null element and no other field set by this method.
            ElementProperties elementPro = new ElementProperties();
            elementPro.Element = element;
            return elementPro;
        }

        public override Dictionary<int, object> Frames()
        {
            Dictionary<int, object> frames = new Dictionary<int, object>();
            ReadOnlyCollection<IWebElement> iframeElements = null;
            try
            {
                // Searching from the page's default content lists only the iframes of the top
                // document, in document order. Their keys, 0 to n-1, are the iframeIndex values
                // the other frame members use. If the lookup throws, the dictionary comes back
                // empty.
                _safari.SwitchTo().DefaultContent();
                iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            }
            catch { }
            if (iframeElements != null)
            {
                if (iframeElements.Count > 0)
                {
                    int addCounter = 0;
                    foreach (OpenQA.Selenium.IWebElement frame in iframeElements)
                    {
                        frames.Add(addCounter, frame);
                        addCounter++;
                    }
                }
            }
            return frames;
        }

        /// <summary>
        /// The iframe is looked up but not used; the wait is only a sleep of secondsToWait
        /// seconds. An index past the last iframe throws.
        /// </summary>
        public override void WaitForCompleteIFrame(int iframeIndex, int secondsToWait)
        {
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            // secondsToWait is turned into milliseconds, so 5 sleeps 5000 ms.
            this._waitForPageToLoad(secondsToWait * 1000);
        }

        /// <summary>
        /// The driver is left inside the iframe on return, so the element found can be used; the
        /// next lookup starts again from the page.
        /// </summary>
        public override ElementProperties ElementIFrame(int iframeIndex, string idOrNameOrClassOrValue)
        {
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            // The index counts iframes of the top page in document order, starting at 0. An index
            // past the end throws from the collection's indexer.
            var iframeElement = iframeElements[iframeIndex];
            
            _safari.SwitchTo().Frame(iframeElement);
            ElementProperties elementPro = new ElementProperties();
            // The driver is already in the frame, so the helper is given no frame to switch to.
            IWebElement webElement = _getSafariWebElement(null, idOrNameOrClassOrValue, true, null);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override void GoTo(string url)
        {
            _safari.Navigate().GoToUrl(url);
        }

        public override string Html()
        {
            string html = "";
            bool readFailed = false;
            try
            {
                html = this._safari.PageSource;
            }
            catch
            {
                readFailed = true;
            }
            // A failed or empty read is retried from the page's default content. That second read
            // is outside any try, so its exception reaches the caller. When the driver sits inside
            // a frame and the first read succeeds, the frame's source is what comes back.
            if (readFailed || string.IsNullOrEmpty(html))
            {
                _safari.SwitchTo().DefaultContent();
                html = this._safari.PageSource;
            }

            return html;
        }

        public override string HtmlIFrame(int iframeIndex)
        {
            string html = "";
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            // Gives the frame document's source and leaves the driver switched into that frame.
            html = _safari.SwitchTo().Frame(iframeElement).PageSource;
            return html;
        }

        public override ElementProperties Link(string attributeValue)
        {
            ElementProperties elementPro = new ElementProperties();
            // The value is searched as a name, id or class name from the page, not as link text;
            // GetLinkByText handles text.
            IWebElement webElement = _getSafariWebElement(null, attributeValue);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        /// <summary>
        /// Keys are 0-based positions of the anchors inside the frame. The frame is found from the
        /// page and the driver stays in it afterwards.
        /// </summary>
        public override Dictionary<int, object> FrameLinks(int iframeIndex)
        {
            Dictionary<int, object> frameLinks = new Dictionary<int, object>();
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            _safari.SwitchTo().Frame(iframeElement);

            // Searched from inside the frame, so only anchors of the frame's own document are
            // found.
            var iframeLinks = _safari.FindElements(OpenQA.Selenium.By.XPath("//a"));

            int addCounter = 0;
            foreach (var link in iframeLinks)
            {
                frameLinks.Add(addCounter, link);
                addCounter++;
            }
            return frameLinks;
        }

        /// <summary>
        /// Each call finds the frame from the page and switches into it. Both indexes must be in
        /// range or the indexer throws.
        /// </summary>
        public override string GetIFrameLinkAttributeValue(int iframeIndex, int linkIndex, string attributeName)
        {
            string linkValue = "";
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            _safari.SwitchTo().Frame(iframeElement);

            var iframeLinks = _safari.FindElements(OpenQA.Selenium.By.XPath("//a"));
            var link = iframeLinks[linkIndex];
            // GetAttribute gives null when the link has no such attribute, and that null is
            // returned as it is.
            linkValue = link.GetAttribute(attributeName);

            return linkValue;
        }        

        public override string GetIFrameLinkClassName(int iframeIndex, int linkIndex)
        {
            string className = "";
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            _safari.SwitchTo().Frame(iframeElement);

            var iframeLinks = _safari.FindElements(OpenQA.Selenium.By.XPath("//a"));
            var link = iframeLinks[linkIndex];
            // Same frame and link lookup as GetIFrameLinkAttributeValue, reading the class
            // attribute; a link without one gives null.
            className = link.GetAttribute("class");

            return className;
        }

        public override void RunScript(string scriptToRun)
        {
            // The script runs in whatever frame the driver was left in by an earlier call, not
            // necessarily the top page.
            _safari.ExecuteScript(scriptToRun);
        }

        public override ElementProperties SelectList(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override void ShowWindow(WatiN.Core.Native.Windows.NativeMethods.WindowShowStyle windowShowStyle)
        {
        }

        public override ElementProperties TextField(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override ElementProperties TextFieldIFrame(int iframeIndex, Constraint find)
        {
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            _safari.SwitchTo().Frame(iframeElement);

            ElementProperties elementPro = new ElementProperties();
            // Passing checkIframe true without a frame element makes the helper search the frame
            // already switched into above.
            IWebElement webElement = _getSafariWebElement(find, "", true);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override ElementProperties ButtonIFrame(int iframeIndex, Constraint find)
        {
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            _safari.SwitchTo().Frame(iframeElement);

            ElementProperties elementPro = new ElementProperties();
            // As in TextFieldIFrame, the helper searches the frame entered just above without
            // switching again.
            IWebElement webElement = _getSafariWebElement(find, "", true);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        private void _waitForPageToLoad(int milliseconds)
        {
            // Blocks the calling thread for the full time; nothing ends it early.
            System.Threading.Thread.Sleep(milliseconds);
        }

        private string _getElementAttribute(IWebElement element, string attributeToGet)
        {
            string val = "";
            try
            {
                // A read that throws gives an empty string. An attribute the element lacks comes
                // back as GetAttribute returns it, which can be null.
                val = element.GetAttribute(attributeToGet);
            }
            catch { }
            return val;
        }

        public override Dictionary<int, ElementProperties> Elements()
        {
            Dictionary<int, ElementProperties> elements = new Dictionary<int, ElementProperties>();
            int addCounter = 0;
            _safari.SwitchTo().DefaultContent();
            // Collects the top page's input, anchor and div elements. Each one records the same
            // nine attributes, each read through _getElementAttribute, so a single failing read
            // leaves an empty value instead of stopping the scan.
            foreach (IWebElement webElement in _safari.FindElements(By.XPath("//input")))
            {
                IWebElement element = webElement;
                ElementProperties elementPro = new ElementProperties();
                elementPro.Exists = true;
                elementPro.Element = element;
                // ElementType holds the .NET type name of the driver's element object; the HTML
                // tag name goes into ElementHTMLType.
                elementPro.ElementType = element.GetType().ToString();
                elementPro.ElementHTMLType = element.TagName;
                elementPro.ElementAttributes = new Dictionary<string, string>();
                elementPro.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementPro.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementPro.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementPro.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementPro.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementPro.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                elementPro.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementPro.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementPro.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(addCounter, elementPro);
                addCounter += 1;
            }
            // Each group's keys start one past the previous group's next free key. With 3 inputs
            // (keys 0 to 2) the anchors start at 4; with 2 anchors (4 and 5) the divs start at 7.
            int anchorAddCounter = addCounter + 1;
            foreach (IWebElement webElement in _safari.FindElements(By.XPath("//a")))
            {
                IWebElement element = webElement;
                ElementProperties elementPro = new ElementProperties();
                elementPro.Exists = true;
                elementPro.Element = element;
                elementPro.ElementType = element.GetType().ToString();
                elementPro.ElementHTMLType = element.TagName;
                elementPro.ElementAttributes = new Dictionary<string, string>();
                elementPro.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementPro.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementPro.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementPro.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementPro.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementPro.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                elementPro.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementPro.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementPro.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(anchorAddCounter, elementPro);
                anchorAddCounter += 1;
            }
            int divAddCounter = anchorAddCounter + 1;
            foreach (IWebElement webElement in _safari.FindElements(By.XPath("//div")))
            {
                IWebElement element = webElement;
                ElementProperties elementPro = new ElementProperties();
                elementPro.Exists = true;
                elementPro.Element = element;
                elementPro.ElementType = element.GetType().ToString();
                elementPro.ElementHTMLType = element.TagName;
                elementPro.ElementAttributes = new Dictionary<string, string>();
                elementPro.ElementAttributes.Add("Type", _getElementAttribute(element, "type"));
                elementPro.ElementAttributes.Add("Name", _getElementAttribute(element, "name"));
                elementPro.ElementAttributes.Add("ID", _getElementAttribute(element, "id"));
                elementPro.ElementAttributes.Add("ClassName", _getElementAttribute(element, "class"));
                elementPro.ElementAttributes.Add("Style", _getElementAttribute(element, "style"));
                elementPro.ElementAttributes.Add("Value", _getElementAttribute(element, "value"));
                elementPro.ElementAttributes.Add("Click", _getElementAttribute(element, "onclick"));
                elementPro.ElementAttributes.Add("Change", _getElementAttribute(element, "onchange"));
                elementPro.ElementAttributes.Add("Href", _getElementAttribute(element, "href"));
                elements.Add(divAddCounter, elementPro);
                divAddCounter += 1;
            }

            return elements;
        }

        public override string GetIFrameAttributeValue(int iframeIndex, string attributeName)
        {
            string val = "";
            _safari.SwitchTo().DefaultContent();
            var iframeElements = _safari.FindElements(OpenQA.Selenium.By.XPath("//iframe"));
            var iframeElement = iframeElements[iframeIndex];
            try
            {
                // The attribute is read from the iframe tag in the page, before switching, and
                // stays an empty string if the read throws. The driver is left inside that frame
                // afterwards.
                val = iframeElement.GetAttribute(attributeName);
            }
            catch { }
            _safari.SwitchTo().Frame(iframeElement);
            return val;
        }

        public override ElementProperties RadioButton(Constraint find)
        {
            ElementProperties elementPro = new ElementProperties();
            IWebElement webElement = _getSafariWebElement(find);
            if (webElement != null)
            {
                elementPro.Element = webElement;
                elementPro.Exists = true;
            }
            return elementPro;
        }

        public override bool Dispose()
        {
            try
            {
                // Returns false if disposing or any later step throws, and true otherwise.
                _safari.Dispose();

                System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("chrome");
                foreach (System.Diagnostics.Process proc in procs)
                {
                    proc.Kill();
                }
                procs = System.Diagnostics.Process.GetProcessesByName("chromedriver");
                foreach (System.Diagnostics.Process proc in procs)
                {
                    proc.Kill();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override void ButtonClick(object buttonField)
        {
            ((IWebElement)buttonField).Click();
        }

        public override void ButtonMouseDown(object buttonField)
        {
            // The button stays pressed until ButtonMouseUp releases it on the same element.
            new Actions(_safari).ClickAndHold((IWebElement)buttonField).Perform();
        }

        public override void ButtonMouseUp(object buttonField)
        {
            new Actions(_safari).Release((IWebElement)buttonField).Perform();
        }

        public override void CheckBoxCheck(object checkBox, string valueOrId)
        {
            IWebElement check = (IWebElement)checkBox;
            // The wanted state is checked for "true" or "on" in any case, and unchecked for
            // anything else. A click happens only when the current state differs: a checked box
            // given "off" is clicked once, while a checked box given "on" is left alone.
            if (check.Selected != (valueOrId.ToLower() == "true" || valueOrId.ToLower() == "on"))
            {
                check.Click();
            }
        }

        public override void ElementClick(object element)
        {
            ((IWebElement)element).Click();
        }

        /// <summary>
        /// A null element yields false, and so does one that has left the page since it was found.
        /// </summary>
        public override bool ElementExist(object element)
        {
            try
            {
                // Reading TagName makes the driver contact the element, and a reference to an
                // element that has left the page throws there. A non-element argument still fails
                // the cast and throws to the caller.
                return element != null && ((IWebElement)element).TagName != null;
            }
            catch (StaleElementReferenceException)
            {
                return false;
            }
        }

        public override string GetLinkAttributeValue(object link, string attributeToGet)
        {
            return ((IWebElement)link).GetAttribute(attributeToGet);
        }

        /// <summary>
        /// index is 1-based and counts only links whose text matches case-insensitively. The
        /// page's iframes are searched after the page, each counting afresh from 1; the driver
        /// stays in the frame of the link found.
        /// </summary>
        public override ElementProperties GetLinkByText(string text, int index)
        {
            _safari.SwitchTo().DefaultContent();
            ElementProperties elementPro = _getLinkByText(_safari.FindElements(By.TagName("a")), text, index);
            // Frames switches back to the page and counts its iframes. Each iteration then
            // searches one frame until a link is found.
            int frameCount = Frames().Count;
            for (int frameIndex = 0; frameIndex < frameCount && !elementPro.Exists; frameIndex++)
            {
                _safari.SwitchTo().DefaultContent();
                // For example, the page has two links "Next" and index is 3. The page search
                // counts 1 and 2 and fails, then frame 0 counts its own matches from 1.
                elementPro = _getLinkByText(FrameLinks(frameIndex).Values, text, index);
            }
            if (!elementPro.Exists)
            {
                // On success inside a frame, the driver is left there so the returned link can be
                // clicked. On failure it goes back to the page.
                _safari.SwitchTo().DefaultContent();
            }
            return elementPro;
        }

        private ElementProperties _getLinkByText(System.Collections.IEnumerable links, string text, int index)
        {
            ElementProperties elementPro = new ElementProperties();
            // i counts only the links whose text matches, so index 1 is the first matching link.
            // An index of 0 or below never matches.
            int i = 1;
            foreach (IWebElement link in links)
            {
                // The visible link text is lowercased on both sides and not trimmed, so
                // surrounding spaces make "Go " differ from "Go".
                if (link.Text.ToLower() == text.ToLower())
                {
                    if (index == i)
                    {
                        elementPro.Element = link;
                        elementPro.Exists = true;
                        break;
                    }
                    i = i + 1;
                }
            }
            return elementPro;
        }

        public override void KeyPressEnter(object textField, string keyName, WebBrowserObject browserObject)
        {
            ((IWebElement)textField).SendKeys(Keys.Enter);
        }

        public override void LinkClick(object link)
        {
            ((IWebElement)link).Click();
        }

        public override void RadioButtonCheck(object radioButton, string valueOrId)
        {
            IWebElement radio = (IWebElement)radioButton;
            // Clicking only an unselected button means a button that is already selected is never
            // clicked again.
            if (!radio.Selected)
            {
                radio.Click();
            }
        }

        /// <summary>
        /// Option values are compared case-insensitively with the trimmed value. An element that is
        /// not a select list gets the value written directly, its onchange handler is fired, and
        /// the selection counts as found.
        /// </summary>
        public override bool SelectListSelect(object element, string selectListValue)
        {
            IWebElement select = (IWebElement)element;
            if (select.TagName.ToLower() != "select")
            {
                // The script sets value directly and calls the element's onchange property if one
                // is set.
                _safari.ExecuteScript("arguments[0].value=arguments[1];if(arguments[0].onchange){arguments[0].onchange();}", select, selectListValue);
                return true;
            }
            foreach (IWebElement option in select.FindElements(By.TagName("option")))
            {
                // A missing value attribute compares as an empty string. Only the wanted value is
                // trimmed, so "Red " matches an option whose value is "red", while an option value
                // " red" does not match.
                if ((option.GetAttribute("value") ?? "").ToLower() == selectListValue.ToLower().Trim())
                {
                    option.Click();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Read-only fields reject typed input, so their value is set by script; other fields are
        /// cleared and typed into.
        /// </summary>
        public override void TypeText(object textField, string textValueToType, WebBrowserObject webBrowserObject)
        {
            IWebElement field = (IWebElement)textField;
            if (!string.IsNullOrEmpty(field.GetAttribute("readonly")))
            {
                _safari.ExecuteScript("arguments[0].value=arguments[1];", field, textValueToType);
            }
            else
            {
                // Clearing first makes the typed text replace the old value instead of being
                // appended to it.
                field.Clear();
                field.SendKeys(textValueToType);
            }
        }

        public override void WinFormType(int winHandle, string textBoxId, string textToType)
        {
        }

        public override void Refresh(string keys)
        {
            // Reloads the current page through the driver.
            _safari.Navigate().Refresh();
        }
    }
}
