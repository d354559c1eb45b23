using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WebAutomation.Browsers;
using WebAutomation.Browsers.IE;
using WebAutoUtils;

namespace WebAuto
{
    /// <summary>
    /// Records a UI test: opens a page in IE, lists the fields, buttons, links, lists and boxes it
    /// holds, and writes a test with one command per checked element.
    /// </summary>
    public partial class IERecorder : Form
    {
        public IERecorder()
        {
            InitializeComponent();
        }

        private void IERecorder_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (var url in Utils.GetIEURLHistory())
                {
                    ddlUrl.Items.Add(url);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while reading the URL history." + ex.Message);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lists the command line of every element of the page that a test can drive; the list item
        /// is the line Create writes.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            checkedListBox1.Items.Clear();
            if (string.IsNullOrEmpty(ddlUrl.Text))
            {
                MessageBox.Show("Please enter the URL of the page to record!");
                return;
            }
            try
            {
                var browser = new IEBrowser();
                browser.GoTo(ddlUrl.Text);
                foreach (var element in browser.Elements().Values)
                {
                    var commandLine = _getTestCommandLine(element);
                    if (commandLine != null)
                    {
                        checkedListBox1.Items.Add(commandLine);
                    }
                }
                ((WatiN.Core.IE)browser.GetWebBrowserObject()).Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while loading the page." + ex.Message);
            }
        }

        /// <summary>
        /// Writes TestUI_&lt;name&gt;.txt in the test file folder and opens it, as the DB test
        /// recorder does.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtTestName.Text))
            {
                MessageBox.Show("Please enter a test name!");
                return;
            }
            if (checkedListBox1.CheckedItems.Count == 0)
            {
                MessageBox.Show("UI Test cannot be created because no element has been checked!");
                return;
            }
            try
            {
                var uiTestFile = txtTestFileLocation.Text + "\\TestUI_" + txtTestName.Text + ".txt";
                if (File.Exists(uiTestFile))
                {
                    File.Delete(uiTestFile); //deletes the file if it already exists!
                }
                File.WriteAllText(uiTestFile, _createTestText(txtTestName.Text, ddlUrl.Text, txtTestResultsLocation.Text, txtTestRepoLocation.Text, checkedListBox1.CheckedItems.Cast<string>()));

                MessageBox.Show("Test created successfully.Please edit the test to add the values and asserts it needs.");
                // Quoted, so the path reaches notepad whole (spaces; backslashes where arguments are parsed like a shell).
                System.Diagnostics.Process.Start(new ProcessStartInfo("notepad.exe") { Arguments = "\"" + uiTestFile + "\"" });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while creating the UI test." + ex.Message);
            }
        }

        /// <summary>
        /// The header has the DB recorder's layout (browser IE, no database, end url about:blank,
        /// one iteration), then one line per command and EndTest.
        /// </summary>
        internal static string _createTestText(string name, string url, string resultsLocation, string repoLocation, IEnumerable<string> commandLines)
        {
            string testName = "TestUI_" + name;
            string text = "Browser?Data|IE," + testName + "," + testName + ".txt,some description," + url + "," + resultsLocation + @"\" + name + "," + repoLocation + ",,about:blank,1,,>\n" + "\n" + Environment.NewLine;
            foreach (var commandLine in commandLines)
            {
                text += commandLine + ">\n" + Environment.NewLine;
            }
            text += "EndTest?End|true" + Environment.NewLine;
            return text;
        }

        /// <summary>
        /// The command for one element of Elements(), or null for an element a test cannot drive or
        /// find (no id and no name). Text boxes are found by name first, the rest by id first.
        /// </summary>
        internal static string _getTestCommandLine(WebBrowserObject.ElementProperties element)
        {
            var attributes = element.ElementAttributes;
            string tag = (element.ElementHTMLType ?? "").ToLower();
            string type = (attributes["Type"] ?? "").ToLower();
            string value = attributes["Value"] ?? "";
            string idOrName = string.IsNullOrEmpty(attributes["ID"]) ? attributes["Name"] : attributes["ID"];
            string nameOrId = string.IsNullOrEmpty(attributes["Name"]) ? attributes["ID"] : attributes["Name"];
            if (string.IsNullOrEmpty(idOrName))
            {
                return null;
            }

            switch (tag)
            {
                case "textarea":
                    return "TextBox?Type|" + nameOrId + ":" + value;
                case "select":
                    return "Element?SelectValue|" + idOrName + ":" + value;
                case "a":
                    return "Link?Click|" + idOrName;
                case "button":
                    return "Button?Click|" + idOrName;
                case "input":
                    switch (type)
                    {
                        case "checkbox":
                            // CheckBoxId finds the box by its id only.
                            return string.IsNullOrEmpty(attributes["ID"]) ? null : "Element?CheckBoxId|" + attributes["ID"] + ":true";
                        case "submit":
                        case "button":
                        case "reset":
                        case "image":
                            return "Button?Click|" + idOrName;
                        case "radio":
                        case "hidden":
                        case "file":
                            return null;
                        default:
                            return "TextBox?Type|" + nameOrId + ":" + value;
                    }
            }
            return null;
        }
    }
}
