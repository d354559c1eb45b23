/*
 * Wraps one WatiN Internet Explorer instance behind the WebBrowserObject members, either launching
 * a new browser or attaching to a running one by process id. Lookup methods return
 * ElementProperties, whose Element holds the WatiN object and whose Exists flag says whether it
 * was found. Action methods such as ElementClick, TypeText or SelectListSelect take that object
 * back as a plain object and cast it to the WatiN type they need, so a caller must pass an element
 * of the matching kind. Frame members address frames by zero-based position in ie.Frames. The
 * dictionaries from Frames, FrameLinks and Elements are keyed by the same zero-based position. All
 * state lives in the single ie field set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WatiN.Core;
using WatiN.Core.Constraints;
using WatiN.Core.Native.Windows;
using System.IO;

namespace WebAutomation.Browsers.IE
{
    public class IEBrowser : WebBrowserObject
    {
        /// <summary>
        /// The browser every member delegates to; assigned once in the constructor and never
        /// replaced.
        /// </summary>
        private WatiN.Core.IE ie;

        /// <summary>
        /// A processId of zero or below, including the default, opens a new IE window; only a
        /// positive id attaches to an existing one.
        /// </summary>
        public IEBrowser(int processId = 0)
        {
            if (processId > 0)
            {
                // The IE window attached is the one whose handle is the main window of the process
                // with that id.
                nint hwnd = System.Diagnostics.Process.GetProcessById(processId).MainWindowHandle;
                // The handle is compared as a string because the "hwnd" attribute value is matched
                // as text against hwnd.ToString().
                ie = Browser.AttachTo<WatiN.Core.IE>(Find.By("hwnd", handle => handle == hwnd.ToString()));
            }
            else
            {
                ie = new WatiN.Core.IE();
            }
        }

        public override object GetWebBrowserObject()
        {
            return ie;
        }

        public override int ProcessID
        {
            get
            {
                return ie.ProcessID;
            }
        }

        public override void ButtonWaitUntilExists(Constraint find)
        {
            ie.Button(find).WaitUntilExists();
        }

        public override void DivWaitUntilAttributeValue(string divID, string attributeName, string expectedValue)
        {
            ie.Div(divID).WaitUntil(attributeName, expectedValue);
        }

        public override void WaitForComplete()
        {
            ie.WaitForComplete();
        }

        /// <summary>
        /// Returns the WatiN Div when it exists on the page, otherwise null rather than a
        /// non-existing Div.
        /// </summary>
        public override object Div(Constraint find)
        {
            object divObj = null;
            var div = ie.Div(find);
            divObj = div.Exists ? div : null;
            return divObj;
        }

        public override object DomContainer()
        {
            return ie.DomContainer;
        }

        public override void CaptureWebPageAsImage(string imageFileName, string imageQualityString, int imageQuality)
        {
            using (FileStream stream = new FileStream(imageFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // The capture reads from the page's DOM container and writes the JPEG into the
                // stream, so the file named by imageFileName is created or overwritten;
                // imageQuality is passed through to the capture call.
                WatiN.Core.UtilityClasses.CaptureWebPage capture = new WatiN.Core.UtilityClasses.CaptureWebPage(ie.DomContainer);
                capture.CaptureWebPageToFile(stream, WatiN.Core.UtilityClasses.CaptureWebPage.ImageCodecs.Jpeg, true, false, 100, imageQuality);
                stream.Close();
            }
        }

        public override ElementProperties Element(Constraint find)
        {
            // Exists is read from a second ie.Element lookup with the same constraint, not from
            // the object stored in Element.
            return new ElementProperties { Element = ie.Element(find), Exists = ie.Element(find).Exists };
        }

        public override ElementProperties Element()
        {
            Element element = null;
            ElementProperties elProps = new ElementProperties();
            elProps.Element = element;
            return new ElementProperties { };
        }

        public override Dictionary<int, object> Frames()
        {
            Dictionary<int, object> frameList = new Dictionary<int, object>();
            int i = 0;
            try
            {
                // If enumerating the frames throws, the catch below keeps whatever entries were
                // added before the failure, so the result may be partial or empty.
                foreach (Frame f in ie.Frames.ToList())
                {
                    frameList.Add(i, f);
                    i++;
                }
            }
            catch { }

            return frameList;
        }

        public override void WaitForCompleteIFrame(int iframeIndex, int secondsToWait)
        {
            // Waits on that frame's own DOM container for at most secondsToWait seconds,
            // independent of the top-level page.
            ie.Frames[iframeIndex].DomContainer.WaitForComplete(secondsToWait);
        }

        public override ElementProperties ElementIFrame(int iframeIndex, string idOrNameOrClassOrValue)
        {
            Element element = null;
            ElementProperties elProps = new ElementProperties();
            // Tries name, then id, then class, then value, stopping at the first that exists; for
            // example a button with id "save" is missed by name and found by the id lookup.
            element = ie.Frames[iframeIndex].Element(Find.ByName(idOrNameOrClassOrValue));
            if (!element.Exists) element = ie.Frames[iframeIndex].Element(Find.ById(idOrNameOrClassOrValue));
            if (!element.Exists) element = ie.Frames[iframeIndex].Element(Find.ByClass(idOrNameOrClassOrValue));
            if (!element.Exists) element = ie.Frames[iframeIndex].Element(Find.ByValue(idOrNameOrClassOrValue));
            // The last candidate, the value lookup, is stored even when nothing matched, so
            // callers must check Exists rather than Element.
            elProps.Element = element;
            if (!element.Exists)
            {
                elProps.Exists = false;
            }
            else
            {
                elProps.Exists = true;
            }
            return elProps;
        }

        public override void GoTo(string url)
        {
            ie.GoTo(url);
        }

        public override string Html()
        {
            return ie.Html;
        }

        public override string HtmlIFrame(int iframeIndex)
        {
            return ie.Frames[iframeIndex].Html;
        }

        public override ElementProperties Link(string attributeValue)
        {
            ElementProperties elProps = new ElementProperties();
            // Takes the first link in document order whose id, name, class, value attribute or
            // inner HTML equals attributeValue exactly and case-sensitively; the frames are not
            // searched.
            Link link = (ie.Links.FirstOrDefault(i =>
                i.GetAttributeValue("id") == attributeValue ||
                i.GetAttributeValue("name") == attributeValue ||
                i.ClassName == attributeValue ||
                i.GetAttributeValue("value") == attributeValue ||
                i.InnerHtml == attributeValue ));
            // When no link matches, Element stays unset and Exists stays false.
            if (link != null)
            {
                if (link.Exists)
                {
                    elProps.Element = link;
                    elProps.Exists = true;
                }
            }
            return elProps;
        }

        public override Dictionary<int, object> FrameLinks(int iframeIndex)
        {
            Dictionary<int, object> linkList = new Dictionary<int, object>();
            int i = 0;

            // Keys run 0, 1, 2 in the order WatiN lists the frame's links, matching the linkIndex
            // used by the two getters below.
            foreach (Link f in ie.Frames[iframeIndex].Links)
            {
                linkList.Add(i, f);
                i++;
            }
            return linkList;
        }

        public override string GetIFrameLinkAttributeValue(int iframeIndex, int linkIndex, string attributeName)
        {
            // Both getters re-query the frame's links by position, so an index taken from
            // FrameLinks refers to the same link only while the frame's content is unchanged.
            return ie.Frames[iframeIndex].Links[linkIndex].GetAttributeValue(attributeName);
        }

        public override string GetIFrameLinkClassName(int iframeIndex, int linkIndex)
        {
            return ie.Frames[iframeIndex].Links[linkIndex].ClassName;
        }

        public override void RunScript(string scriptToRun)
        {
            ie.RunScript(scriptToRun);
        }

        public override ElementProperties SelectList(Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            SelectList select = ie.SelectList(find);
            if (select.Exists)
            {
                elProps.Element = select;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override ElementProperties RadioButton(Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            RadioButton radioButton = ie.RadioButton(find);
            if (radioButton.Exists)
            {
                elProps.Element = radioButton;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override ElementProperties CheckBox(Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            CheckBox checkBox = ie.CheckBox(find);
            if (checkBox.Exists)
            {
                elProps.Element = checkBox;
                elProps.Exists = true;
                return elProps;
            }

            // Check-boxes are a bit fickle... so lets try another method by name or ID
            string[] findParts = find.ToString().Replace("Attribute ", "").Replace(" equals ", "^").Split('^');
            string attributeType = findParts[0].Replace("'", "");
            string value = findParts[1].Replace("'", "");

            // Compares the extracted value against each checkbox name first; if none matches,
            // checkBox keeps the non-existing first result and the Exists test below fails again.
            foreach (CheckBox c in ie.CheckBoxes)
            {
                if (c.Name == value)
                {
                    checkBox = c;
                    break;
                }
            }
            if (checkBox.Exists)
            {
                elProps.Element = checkBox;
                elProps.Exists = true;
                return elProps;
            }

            // Second fallback compares the same value against checkbox ids, so a value found as a
            // name never reaches this loop.
            foreach (CheckBox c in ie.CheckBoxes)
            {
                if (c.Id == value)
                {
                    checkBox = c;
                    break;
                }
            }
            if (checkBox.Exists)
            {
                elProps.Element = checkBox;
                elProps.Exists = true;
            }

            return elProps;
        }

        public override ElementProperties GetLinkByText(string text, int index)
        {
            ElementProperties elProps = new ElementProperties();
            Link link = null;
            // index is 1-based and counts only links whose text equals the given text ignoring
            // case.
            int i = 1;
            bool found = false;
            foreach (Link l in ie.Links)
            {
                if (l.Text.ToLower() == text.ToLower())
                {
                    if (index == i)
                    {
                        found = true;
                        link = l;
                        break;
                    }
                    i = i + 1;
                }

            }

            // The counter restarts at 1 for the frames, so the top document and the frames are
            // numbered separately; for example with index 2 and one top-level match, the search
            // falls through to the frames and returns their second match.
            if (!found)
            {
                i = 1;
                // Within the frames the counter is not reset per frame, so matches are numbered
                // across all frames in order: one match in the first frame and one in the second
                // make the second one index 2.
                foreach (Frame f in this.ie.Frames)
                {
                    foreach (Link l in f.Links)
                    {
                        if (l.Text.ToLower() == text.ToLower())
                        {
                            if (index == i)
                            {
                                found = true;
                                link = l;
                                break;
                            }
                            i = i + 1;
                        }

                    }
                    // The inner break only leaves the link loop; this check also leaves the frame
                    // loop once found.
                    if (found)
                    {
                        break;
                    }
                }
            }

            elProps.Element = link;
            elProps.Exists = found;
            return elProps;
        }

        public override void RadioButtonCheck(object radioButton, string valueOrId)
        {
            RadioButton radio = (RadioButton)radioButton;
            radio.Checked = true;
        }

        public override void CheckBoxCheck(object checkBox, string valueOrId)
        {
            CheckBox check = (CheckBox)checkBox;
            // "true" or "on" in any case checks the box; any other value, such as "yes", unchecks
            // it.
            check.Checked = (valueOrId.ToLower() == "true" || valueOrId.ToLower() == "on");
        }

        public override void ElementClick(object element)
        {
            Element el = (Element)element;
            el.Click();
        }

        public override bool SelectListSelect(object element, string selectListValue)
        {
            bool optionFound = false;
            string exceptionMessage = "";
            bool notSelectList = true;
            SelectList select;

            // The cast decides the path: a SelectList goes to the option search, while any other
            // element throws here and is handled as a plain element.
            try
            {
                select = (SelectList)element;
                notSelectList = false;
            }
            catch (Exception e)
            {
                exceptionMessage = e.Message;
            }

            if (notSelectList)
            {
                // For a non-select element the value attribute is written directly, its onchange
                // handler is fired only when one is declared, and the result is reported as true
                // without checking the value.
                Element el = (Element)element;
                el.SetAttributeValue("value", selectListValue);
                try
                {
                    if (!string.IsNullOrEmpty(el.GetAttributeValue("onchange")))
                    {
                        el.FireEvent("onchange");
                    }
                }
                catch (Exception ex) { }

                optionFound = true;
            }
            else
            {
                SelectList selList = (SelectList)element;
                int j = 0;
                foreach (Option op in selList.Options)
                {
                    // The target is lowered and trimmed but the option value is only lowered, so
                    // "Red " matches an option valued "red" while an option valued " red" does
                    // not.
                    if (op.Value.ToLower() == selectListValue.ToLower().Trim())
                    {
                        // j tracks the position of op so the option is selected and then clicked
                        // through the collection by index.
                        selList.Options[j].Select();
                        selList.Options[j].Click();
                        optionFound = true;
                        break;
                    }
                    j = j + 1;
                }
            }
            return optionFound;
        }

        public override void ShowWindow(NativeMethods.WindowShowStyle windowShowStyle)
        {
            ie.ShowWindow(windowShowStyle);
        }

        public override ElementProperties TextField(Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            TextField textField = ie.TextField(find);
            if (textField.Exists)
            {
                elProps.Element = textField;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override ElementProperties TextFieldIFrame(int iframeIndex, Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            TextField textField = ie.Frames[iframeIndex].TextField(find);
            if (textField.Exists)
            {
                elProps.Element = textField;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override void TypeText(object textField, string textValueToType, WebBrowserObject webBrowserObject)
        {
            Element txt = (Element)textField;
            // Read-only fields are filled by script that sets the value by id, so such a field
            // needs an id for the script to find it; both "True" and "true" count as read-only.
            if (txt.GetAttributeValue("readOnly") == "True" || txt.GetAttributeValue("readOnly") == "true")
            {
                string id = txt.GetAttributeValue("id");
                string command = "document.getElementById('" + EscapeScriptString(id) + "').value='" + EscapeScriptString(textValueToType) + "'";
                // The script runs through the browser object passed in, not necessarily this
                // instance.
                webBrowserObject.RunScript(command);
            }
            else
            {
                // Editable fields must really be TextField objects, because this cast is made only
                // on this path.
                TextField tField = (TextField)textField;
                tField.TypeText(textValueToType);
            }
        }

        private static string EscapeScriptString(string value)
        {
            // Turns null into an empty string and escapes characters that would end or break a
            // single-quoted script literal; backslashes go first so the backslashes added for
            // quotes are not doubled, for example a\b'c becomes a\\b\'c.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        public override ElementProperties Button(Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            Button button = ie.Button(find);
            if (button.Exists)
            {
                elProps.Element = button;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override ElementProperties ButtonIFrame(int iframeIndex, Constraint find)
        {
            ElementProperties elProps = new ElementProperties();
            Button button = ie.Frames[iframeIndex].Button(find);
            if (button.Exists)
            {
                elProps.Element = button;
                elProps.Exists = true;
            }
            return elProps;
        }

        public override void ButtonClick(object buttonField)
        {
            Button button = (Button)buttonField;
            button.Click();
        }

        public override void ButtonMouseDown(object buttonField)
        {
            Button button = (Button)buttonField;
            button.MouseDown();
        }

        public override void ButtonMouseUp(object buttonField)
        {
            Button button = (Button)buttonField;
            button.MouseUp();
        }

        public override string GetLinkAttributeValue(object link, string attributeToGet)
        {
            Link l = (Link)link;
            return l.GetAttributeValue(attributeToGet);
        }

        public override void LinkClick(object link)
        {
            Link l = (Link)link;
            l.Click();
        }

        /// <summary>
        /// Returns an empty string when reading the attribute throws; otherwise it returns exactly
        /// what GetAttributeValue gives.
        /// </summary>
        private string _getElementAttribute(Element element, string attributeName)
        {
            string attributeValue = "";
            try
            {
                attributeValue = element.GetAttributeValue(attributeName);
            }
            catch (Exception e) { }
            return attributeValue;
        }

        public override Dictionary<int, ElementProperties> Elements()
        {
            Dictionary<int, ElementProperties> elDict = new Dictionary<int, ElementProperties>();
            int i = 0;
            // Each element on the page gets one entry keyed by its zero-based position, with its
            // WatiN type name, tag name and a fixed set of attribute keys.
            foreach (Element el in ie.Elements)
            {
                ElementProperties elProps = new ElementProperties();
                elProps.Exists = true;
                elProps.Element = el;
                elProps.ElementType = el.GetType().ToString();
                elProps.ElementHTMLType = el.TagName;
                elProps.ElementAttributes = new Dictionary<string, string>();
                elProps.ElementAttributes.Add("Type", _getElementAttribute(el, "type"));
                elProps.ElementAttributes.Add("Name", _getElementAttribute(el, "name"));
                elProps.ElementAttributes.Add("ID", _getElementAttribute(el, "id"));
                // ClassName and Style are read directly rather than through _getElementAttribute,
                // so a failure reading them is not caught here.
                elProps.ElementAttributes.Add("ClassName", el.ClassName);
                elProps.ElementAttributes.Add("Style", el.Style.ToString());
                elProps.ElementAttributes.Add("Value", _getElementAttribute(el, "value"));
                // Click and Change are the onclick and onchange handlers.
                elProps.ElementAttributes.Add("Click", _getElementAttribute(el, "onclick"));
                elProps.ElementAttributes.Add("Change", _getElementAttribute(el, "onchange"));
                elProps.ElementAttributes.Add("Href", _getElementAttribute(el, "href"));
                elDict.Add(i, elProps);
                i++;
            }
            return elDict;
        }

        public override string GetIFrameAttributeValue(int iframeIndex, string attributeName)
        {
            return ie.Frames[iframeIndex].GetAttributeValue(attributeName);
        }

        /// <summary>
        /// A null element reports false instead of being dereferenced.
        /// </summary>
        public override bool ElementExist(object element)
        {
            bool exists = false;
            Element el = (Element)element;
            if (el != null)
            {
                exists = el.Exists;
            }
            return exists;
        }

        public override bool Dispose()
        {
            return true;
        }


        public override void WinFormType(int winHandle, string textBoxId, string textToType)
        {
            throw new NotSupportedException();
        }

        public override void KeyPressEnter(object textField, string keyName, WebBrowserObject browserObject)
        {
            Element txt = (Element)textField;
            // Sends a carriage return as the key press to the element.
            txt.KeyPress('\r');
        }

        public override void Refresh(string keys)
        {
            ie.Refresh();
        }
    }
}
