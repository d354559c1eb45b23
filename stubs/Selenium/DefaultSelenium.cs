// Stand-in for the Selenium RC .NET client's DefaultSelenium. Each call is one command of the
// Selenium RC server's HTTP protocol: a form POST to http://host:port/selenium-server/driver/ with
// cmd, the numbered arguments 1, 2 and sessionId; the server answers "OK" or "OK,<value>", and any
// other answer is an error. Start opens the session (getNewBrowserSession answers "OK,<sessionId>").
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Selenium
{
    /// <summary>
    /// Unlike the client's DefaultSelenium, this class implements no ISelenium interface and has no
    /// Stop method, so code typed against ISelenium cannot use it.
    /// </summary>
    public class DefaultSelenium
    {
        private readonly string _driverUrl;
        private readonly string _browser;
        private readonly string _browserUrl;
        private string _sessionId;

        public DefaultSelenium(string serverHost, int serverPort, string browserString, string browserURL)
        {
            _driverUrl = "http://" + serverHost + ":" + serverPort + "/selenium-server/driver/";
            _browser = browserString;
            _browserUrl = browserURL;
        }

        public void Start()
        {
            _sessionId = DoCommand("getNewBrowserSession", _browser, _browserUrl);
        }

        public void ShutDownSeleniumServer() { DoCommand("shutDownSeleniumServer"); }

        public void Open(string url) { DoCommand("open", url); }
        public void Refresh() { DoCommand("refresh"); }
        public void WaitForPageToLoad(string timeout) { DoCommand("waitForPageToLoad", timeout); }
        public void SelectFrame(string locator) { DoCommand("selectFrame", locator); }

        public void Click(string locator) { DoCommand("click", locator); }
        public void MouseDown(string locator) { DoCommand("mouseDown", locator); }
        public void MouseUp(string locator) { DoCommand("mouseUp", locator); }
        public void Type(string locator, string value) { DoCommand("type", locator, value); }
        public void Select(string selectLocator, string optionLocator) { DoCommand("select", selectLocator, optionLocator); }
        public void Check(string locator) { DoCommand("check", locator); }
        public void Uncheck(string locator) { DoCommand("uncheck", locator); }
        public void Highlight(string locator) { DoCommand("highlight", locator); }
        public void KeyPress(string locator, string keySequence) { DoCommand("keyPress", locator, keySequence); }
        public void CaptureScreenshot(string filename) { DoCommand("captureScreenshot", filename); }

        public bool IsElementPresent(string locator) { return GetBoolean("isElementPresent", locator); }

        public string GetText(string locator) { return DoCommand("getText", locator); }
        public string GetAttribute(string attributeLocator) { return DoCommand("getAttribute", attributeLocator); }
        public string GetHtmlSource() { return DoCommand("getHtmlSource"); }
        public string GetEval(string script) { return DoCommand("getEval", script); }

        private bool GetBoolean(string command, params string[] args)
        {
            string answer = DoCommand(command, args);
            if (answer == "true") return true;
            if (answer == "false") return false;
            throw new Exception("result was neither 'true' nor 'false': " + answer);
        }

        /// <summary>Sends one command and returns the text after "OK,".</summary>
        private string DoCommand(string command, params string[] args)
        {
            var form = new NameValueCollection();
            form.Add("cmd", command);
            for (int i = 0; i < args.Length; i++)
                form.Add((i + 1).ToString(), args[i]);
            if (_sessionId != null)
                form.Add("sessionId", _sessionId);

            string answer;
            using (var client = new WebClient())
            {
                answer = Encoding.UTF8.GetString(client.UploadValues(_driverUrl, "POST", form));
            }
            // A refused command throws a plain Exception carrying the server's answer, where the
            // Selenium RC .NET client throws its SeleniumException.
            if (!answer.StartsWith("OK"))
                throw new Exception(answer);
            return answer.StartsWith("OK,") ? answer.Substring(3) : "";
        }
    }
}
