namespace WebAutomation.Browsers.Chrome
{
    /// <summary>
    /// The element actions of the Chrome wrapper; each element is the IWebElement a lookup
    /// returned, and each action means what it means in IEBrowser.
    /// </summary>
    public partial class ChromeBrowser
    {
        public override void ButtonClick(object buttonField)
        {
            ((OpenQA.Selenium.IWebElement)buttonField).Click();
        }

        public override void ButtonMouseDown(object buttonField)
        {
            new OpenQA.Selenium.Interactions.Actions(_chrome).ClickAndHold((OpenQA.Selenium.IWebElement)buttonField).Perform();
        }

        public override void ButtonMouseUp(object buttonField)
        {
            new OpenQA.Selenium.Interactions.Actions(_chrome).Release((OpenQA.Selenium.IWebElement)buttonField).Perform();
        }

        /// <summary>
        /// Any value other than "true" or "on" (case-insensitive) unchecks the box.
        /// </summary>
        public override void CheckBoxCheck(object checkBox, string valueOrId)
        {
            OpenQA.Selenium.IWebElement check = (OpenQA.Selenium.IWebElement)checkBox;
            if (check.Selected != (valueOrId.ToLower() == "true" || valueOrId.ToLower() == "on"))
            {
                check.Click();
            }
        }

        public override void ElementClick(object element)
        {
            ((OpenQA.Selenium.IWebElement)element).Click();
        }

        /// <summary>
        /// A null element yields false, and so does one that has left the page since it was found.
        /// </summary>
        public override bool ElementExist(object element)
        {
            try
            {
                return element != null && ((OpenQA.Selenium.IWebElement)element).TagName != null;
            }
            catch (OpenQA.Selenium.StaleElementReferenceException)
            {
                return false;
            }
        }

        public override string GetLinkAttributeValue(object link, string attributeToGet)
        {
            return ((OpenQA.Selenium.IWebElement)link).GetAttribute(attributeToGet);
        }

        /// <summary>
        /// index is 1-based and counts only links whose text matches case-insensitively. The
        /// page's iframes are searched after the page, each counting afresh from 1; the driver
        /// stays in the frame of the link found.
        /// </summary>
        public override ElementProperties GetLinkByText(string text, int index)
        {
            _chrome.SwitchTo().DefaultContent();
            ElementProperties elementProperties = _getLinkByText(_chrome.FindElements(OpenQA.Selenium.By.TagName("a")), text, index);
            int frameCount = Frames().Count;
            for (int frameIndex = 0; frameIndex < frameCount && !elementProperties.Exists; frameIndex++)
            {
                _chrome.SwitchTo().DefaultContent();
                elementProperties = _getLinkByText(FrameLinks(frameIndex).Values, text, index);
            }
            if (!elementProperties.Exists)
            {
                _chrome.SwitchTo().DefaultContent();
            }
            return elementProperties;
        }

        private ElementProperties _getLinkByText(System.Collections.IEnumerable links, string text, int index)
        {
            ElementProperties elementProperties = new ElementProperties();
            int i = 1;
            foreach (OpenQA.Selenium.IWebElement link in links)
            {
                if (link.Text.ToLower() == text.ToLower())
                {
                    if (index == i)
                    {
                        elementProperties.Element = link;
                        elementProperties.Exists = true;
                        break;
                    }
                    i = i + 1;
                }
            }
            return elementProperties;
        }

        public override void KeyPressEnter(object textField, string keyName, WebBrowserObject browserObject)
        {
            ((OpenQA.Selenium.IWebElement)textField).SendKeys(OpenQA.Selenium.Keys.Enter);
        }

        public override void LinkClick(object link)
        {
            ((OpenQA.Selenium.IWebElement)link).Click();
        }

        /// <summary>
        /// The radio is always checked; valueOrId is not used.
        /// </summary>
        public override void RadioButtonCheck(object radioButton, string valueOrId)
        {
            OpenQA.Selenium.IWebElement radio = (OpenQA.Selenium.IWebElement)radioButton;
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
            OpenQA.Selenium.IWebElement select = (OpenQA.Selenium.IWebElement)element;
            if (select.TagName.ToLower() != "select")
            {
                _chrome.ExecuteScript("arguments[0].value=arguments[1];if(arguments[0].onchange){arguments[0].onchange();}", select, selectListValue);
                return true;
            }
            foreach (OpenQA.Selenium.IWebElement option in select.FindElements(OpenQA.Selenium.By.TagName("option")))
            {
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
            OpenQA.Selenium.IWebElement field = (OpenQA.Selenium.IWebElement)textField;
            if (!string.IsNullOrEmpty(field.GetAttribute("readonly")))
            {
                _chrome.ExecuteScript("arguments[0].value=arguments[1];", field, textValueToType);
            }
            else
            {
                field.Clear();
                field.SendKeys(textValueToType);
            }
        }
    }
}
