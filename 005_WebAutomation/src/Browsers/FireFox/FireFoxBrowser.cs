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
    /// <summary>
    /// Selenium RC implementation of WebBrowserObject; elements are passed around as XPath locator
    /// strings rather than native element objects.
    /// </summary>
    public class FireFoxBrowser : WebBrowserObject {
        /// <summary>
        /// Static, so every instance shares one Selenium session; the first GoTo creates it and
        /// later instances reuse it.
        /// </summary>
        protected static Selenium.DefaultSelenium _firefox = null;
        private string _javaDirectoryLocation = @"C:\Program Files (x86)\Java\jre6\bin";
        private string rcServerLocation = Directory.GetCurrentDirectory() + @"\selenium-server-standalone-2.25.0.jar";
        private int _processId= 0;
        public FireFoxBrowser() {
            // Every running Firefox process on the machine is killed, not only ones this class
            // started, so a fresh browser is launched under Selenium control.
            Process[] processes = Process.GetProcessesByName("firefox");
            foreach (var process in processes) {
                process.Kill();
            }
            if (!Directory.Exists(_javaDirectoryLocation)) {
                throw (new Exception("You must install Java jre6."));
            }
            if (!File.Exists(rcServerLocation)) {
                throw (new Exception("The Selenuim RC Server jar file could not found in (" + rcServerLocation + ")."));
            }
            string _cmdLocation = _javaDirectoryLocation + @"\java.exe";
            string _rcPathLocation = rcServerLocation;
            Process _serverProcess = new Process();
            ProcessStartInfo _processINfo = new ProcessStartInfo();
            _processINfo.Arguments = " -jar \"" + _rcPathLocation + "\"";
            _processINfo.FileName = _cmdLocation;
            // Only the java.exe process id is kept; the server listens on port 4444, which GoTo
            // expects.
            _processId = Process.Start(_processINfo).Id;
            // Gives the RC server a moment to start listening before the first GoTo connects; a
            // slow start makes the first Start call fail.
            Thread.Sleep(1000);
        }
        /// <summary>
        /// Extracts the compared value from the constraint's text form, expected as "Attribute 'x'
        /// equals 'y'". For that text the '^' split gives ["'x'", "'y'"] and "y" is returned. Text
        /// without " equals " leaves one element and arrFind[1] throws IndexOutOfRangeException.
        /// </summary>
        private string _getFindValue(Constraint find) {
            string returnValue = "";
            string[] arrFind = find.ToString().Replace("Attribute ", "").Replace(" equals ", "^").Split('^');
            string attributeToFind = arrFind[0].Replace("'", "");
            string valueToFind = arrFind[1].Replace("'", "");
            returnValue = valueToFind;
            return returnValue;
        }

        public override int ProcessID {
            get {
                return _processId;
            }
        }

        public override ElementProperties Button(Constraint find) {
            ElementProperties returnValue = new ElementProperties();
            string element = "";
            bool exists = _getElementXPath( find, ref element);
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
                // Selects the first frame; any failure is swallowed, and the returned dictionary
                // is always empty.
                _firefox.SelectFrame("Index=0");
                frameGeneratedId = _firefox.GetAttribute("id");
            } catch { }
            return returnValue;

        }

        public override void WaitForCompleteIFrame(int iframeIndex, int secondsToWait) { }

        public override void GoTo(string url) {
            // The session is created once, with the first url as its base; later calls only open
            // pages.
            if(_firefox == null) {
                _firefox = new DefaultSelenium("localhost", 4444, "*firefox", url);
                _firefox.Start();

            }
            _firefox.Open(url);
            // Times out after 5000 milliseconds; Selenium throws if the page has not loaded by
            // then.
            _firefox.WaitForPageToLoad("5000");
        }

        public override string Html() {
            return _firefox.GetHtmlSource();
        }

        public override ElementProperties Link(string attributeValue) {
            ElementProperties returnValue = new ElementProperties();
            string element = "";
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
        /// Tries anchors by id, then name, class, value and href, and stops at the first match. On
        /// no match the result is false and the locator is the href one. The value is spliced into
        /// the XPath unescaped, so a single quote in it breaks the expression.
        /// </summary>
        private bool _getElementLinkXPath(string attributeToGet, ref string xPathLocator) {
            string attrValue = attributeToGet;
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
        /// <summary>
        /// Same cascade as for links but over input elements and without href; a button or textarea
        /// tag is never matched.
        /// </summary>
        private bool _getElementXPath(Constraint find, ref string xPathLocator) {
            string attrValue = _getFindValue(find);
            bool returnValue = false;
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
            _firefox.Highlight(textField.ToString());
            // Pauses after typing, fixed at half a second.
            Thread.Sleep(500);
        }

        public override void ButtonClick(object buttonField) {
            _firefox.Click(buttonField.ToString());
            // Fixed seven-second wait in place of waiting for the resulting page; mouse down and
            // up also perform a full click.
            Thread.Sleep(7000);
        }

        public override void ButtonMouseDown(object buttonField) {
            _firefox.Click(buttonField.ToString());
            Thread.Sleep(7000);
        }

        public override void ButtonMouseUp(object buttonField) {
            _firefox.Click(buttonField.ToString());
            Thread.Sleep(7000);
        }

        public override string GetLinkAttributeValue(object link, string attributeToGet) {
            string returnValue = "";
            // Appends "/@attr" to the XPath locator, the attribute locator form GetAttribute
            // expects; any failure returns an empty string.
            string linkToFind = link.ToString() + "/@" + attributeToGet;
            try {
                returnValue = _firefox.GetAttribute(linkToFind);
            } catch{

            }
            return returnValue;
        }

        public override void LinkClick(object link) {
            _firefox.Click(link.ToString());
            Thread.Sleep(5000);
        }

        public override bool Dispose() {
            try {
                // Throws if no session was ever started, since _firefox is then null, and false is
                // returned. Afterwards every firefox and java process on the machine is killed,
                // including unrelated ones.
                _firefox.ShutDownSeleniumServer();
                Process[] processes = Process.GetProcessesByName("firefox");
                foreach (var process in processes) {
                    process.Kill();
                }
                processes = Process.GetProcessesByName("java");
                foreach (var process in processes) {
                    process.Kill();
                }
            } catch {
                return false;
            }
            return true;
        }
    }
}
