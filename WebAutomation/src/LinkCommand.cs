/*
 * Finds a hyperlink on the current page and clicks it, for the "click" and "clicktext" test steps.
 * ExecuteCommand works in two passes: the first switch locates the link and returns a failed line
 * with a message when it is missing, and the second switch decides how to click it. "click" looks
 * the link up by id, name, class or value through GetLink, which falls back to scanning every
 * iframe, while "clicktext" asks the browser for the link with a given text and index. Clicks and
 * scripts go through the virtual LinkClick and RunJSScript, so a subclass can replace the browser
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using WatiN.Core;
using WatiN.Core.DialogHandlers;
using WatiN.Core.Native.Windows;
using WatiN.Core.Constraints;


using WebAutomation.Browsers;

namespace WebAutomation
{
    public class LinkCommand : CommandBase
    {
        public LinkCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }

       [DllImport("user32.dll")]
       static extern bool SetForegroundWindow(IntPtr hWnd);


        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            // Declared outside both switches because the lookup pass fills it and the click pass
            // reads it.
            WebAutomation.Browsers.WebBrowserObject.ElementProperties link = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();


            string commandName = parameter[0];
            testLineResult.LineCommand = commandName;

            testLineResult.LineParameter = parameter[1];
            
            if (this.BrowserObject == null) { this.BrowserObject = browserObject; }


            try
            {
                switch (commandName.ToLower())
                {
                    
                    //----

                    case "click":
                        {
                            // Line breaks are removed and the ends trimmed before the lookup, e.g.
                            // "  btnGo\r\n" becomes "btnGo".
                            string linkText = parameter[1].Replace("\r\n", "").Trim();
                            link = this.GetLink(linkText);
                            if (!link.Exists)
                            {
                                testLineResult.LineMessage = "Could not find link :" + parameter[1];
                                testLineResult.LinePassed = false;
                                return testLineResult.LinePassed;
                            }
                            
                            break;

                        }
                    case "clicktext":
                        {
                            string linkText = parameter[1].Replace("\r\n", "").Trim();
                            // parameter[2] is the index handed to GetLinkByText; a missing or
                            // non-numeric value throws and is reported as a framework error.
                            int index = System.Convert.ToInt32(parameter[2].Replace("\r\n", "").Trim());
                            link = this.GetLinkByText(linkText, index);


                            if (!link.Exists)
                            {
                                testLineResult.LineMessage = "Could not find link with text :" + parameter[1];
                                testLineResult.LinePassed = false;
                                return testLineResult.LinePassed;
                            }

                            break;

                        }

                }


                switch (commandName.ToLower())
                {
                    case "click":
                        {
                            // The click pass reads attributes through the browser passed in, not
                            // through the stored BrowserObject.
                            string linkUrl = browserObject.GetLinkAttributeValue(link.Element, "href");
                            bool hasOnclick = !string.IsNullOrEmpty(browserObject.GetLinkAttributeValue(link.Element, "onclick"));
                            // When the href contains "javascript" and onclick is not empty, the
                            // element is clicked and then the href text is passed to RunJSScript;
                            // otherwise only the click happens.
                            if (linkUrl.Contains("javascript") && hasOnclick)
                            {

                                this.LinkClick(link.Element);
                                this.RunJSScript(linkUrl);
                            }
                            else
                            {
                                this.LinkClick(link.Element);
                            }


                            // Reaching this point counts as a pass; nothing checks what the click
                            // changed.
                            testLineResult.LinePassed = true;
                            break;

                        }
                    case "clicktext":
                        {
                            string linkUrl = browserObject.GetLinkAttributeValue(link.Element, "href");
                            bool hasOnclick = !string.IsNullOrEmpty(browserObject.GetLinkAttributeValue(link.Element, "onclick"));
                            // Unlike "click", this branch runs the href script without clicking
                            // the element.
                            if (linkUrl.Contains("javascript") && hasOnclick)
                            {
                                this.RunJSScript(linkUrl);
                            }
                            else
                            {
                                this.LinkClick(link.Element);
                            }


                            testLineResult.LinePassed = true;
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

        

      


        //--JS--
        public virtual void RunJSScript(string javaScriptToRun)
        {
            // The whole string, including any "javascript:" prefix taken from a href, is handed to
            // the browser's RunScript unchanged.
            this.BrowserObject.RunScript(javaScriptToRun);
        }


        //--LINK--
        
        public virtual void LinkClick(object link)
        {
            // Passes the element object found by the lookup straight to the browser wrapper.
            this.BrowserObject.LinkClick(link);
        }

        /// <summary>
        /// Delegates to the browser's text search; an access-denied exception leaves the freshly
        /// constructed result in place, and no iframe fallback is tried here.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetLinkByText(string text, int index)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties link = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();

            try
            {
                link = this.BrowserObject.GetLinkByText(text, index);
            }
            catch (System.UnauthorizedAccessException ex) { }

            return link;
            
        }
        /// <summary>
        /// Searches the top page first and scans iframes only when the result there does not exist;
        /// access denial on the top page still lets the iframe scan run.
        /// </summary>
        public WebAutomation.Browsers.WebBrowserObject.ElementProperties GetLink(string idOrNameOrClassOrValue)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties link = new WebAutomation.Browsers.WebBrowserObject.ElementProperties(); ;


            try
            {
                link = this.BrowserObject.Link(idOrNameOrClassOrValue); 
            }
            catch (System.UnauthorizedAccessException ex) { }

            if (!link.Exists)
            {
                link = _getLinkFromIFrame(this.BrowserObject, idOrNameOrClassOrValue);
            }
            return link;
        }
        /// <summary>
        /// Walks the iframes in order and, within each, the links FrameLinks returns, comparing the
        /// search text to id, name, class name and value in that order with exact, case-sensitive
        /// equality. The first match ends both loops, e.g. a link named "go" in frame 1 is found
        /// before a link with id "go" in frame 2. An access-denied exception ends the search with
        /// nothing found, and the result is always set from the two locals, so a miss gives a null
        /// element and Exists false.
        /// </summary>
        private WebAutomation.Browsers.WebBrowserObject.ElementProperties _getLinkFromIFrame(WebAutomation.Browsers.WebBrowserObject browserObject, string valueOrIdOrName)
        {
            WebAutomation.Browsers.WebBrowserObject.ElementProperties link = new WebAutomation.Browsers.WebBrowserObject.ElementProperties();
            object elem = null;
            bool exists = false;

            try
            {
                if (browserObject.Frames().Count > 0)
                {
                    for (int index = 0; index <= browserObject.Frames().Count - 1; index++)
                    {
                        // Waits up to 5 seconds for each frame to load before reading its links.
                        browserObject.WaitForCompleteIFrame(index, 5);

                        foreach (KeyValuePair<int, object> elm in browserObject.FrameLinks(index))
                        {
                            string id = browserObject.GetIFrameLinkAttributeValue(index, elm.Key, "id");
                            if (id == valueOrIdOrName)
                            {
                                elem = elm.Value; exists = true; break;
                            }

                            string name = browserObject.GetIFrameLinkAttributeValue(index, elm.Key, "name");
                            if (name == valueOrIdOrName)
                            {
                                elem = elm.Value; exists = true; break;
                            }

                            string className = browserObject.GetIFrameLinkClassName(index, elm.Key);
                            if (className == valueOrIdOrName)
                            {
                                elem = elm.Value; exists = true; break;
                            }

                            string value = browserObject.GetIFrameLinkAttributeValue(index, elm.Key, "value");
                            if (value == valueOrIdOrName)
                            {
                                elem = elm.Value; exists = true; break;
                            }
                        }

                        // A match in this frame ends the frame loop as well.
                        if (exists) break;

                    }
                }
            }
            catch (System.UnauthorizedAccessException ex) { }



            link.Element = elem;
            link.Exists = exists;

            return link;

        }



    }
}
