/*
 * A step-through debugger window for a test script file. PopulateDebugBox reads the file and
 * builds one row per non-empty line, a breakpoint label and a text box. Execute then runs the test
 * through WebAutomation.WebAuto, passing this window's methods as callbacks. After each command,
 * the matching row is painted yellow and a tree of browser, frame, command and variable details is
 * rebuilt. At a marked row the test is paused through TestCommands until Step next, Pause, To
 * completion or Stop is pressed, and at the end the run's results are summed up in a message box.
 * Rows are only found by the names "Line_n" and "Line_BP_n", where n counts non-empty lines. Every
 * pass that re-reads _codeFile must count the same way, and PopulateDebugBox must run before
 * Execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WebAutomation;
using WebAutomation.Browsers;
using System.Threading;
using WatiN.Core;
using System.IO;
using WebAuto.UserControls;
using WebAutoUtils;
using TestData = WebAutomation.WebAuto.TestData;

namespace WebAuto
{
    public partial class TestDebug : Form
    {
        /// <summary>
        /// Path of the script file, set by PopulateDebugBox and re-read by every method that walks
        /// the rows.
        /// </summary>
        string _codeFile;
        Thread _thread;
        /// <summary>
        /// Browser of the last finished command; _addDataToTreeview reads its HTML, frames and
        /// elements.
        /// </summary>
        WebBrowserObject _browserObject;
        /// <summary>
        /// Results per test, then per line number; _testCompletedStatus looks only at line keys
        /// above -1.
        /// </summary>
        public Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResultsOfTest = new Dictionary<TestData, Dictionary<int, List<TestLineResult>>>();

        /// <summary>
        /// When true, breakpoints are passed over and Step next stays disabled after each command.
        /// </summary>
        bool _isRunToCompletion = false;
        /// <summary>
        /// Parameters of the last finished command: index 0 is the command name and index 1 its
        /// argument.
        /// </summary>
        string[] _paramLine = null;
        /// <summary>
        /// Set for the current row from its breakpoint label; it decides both the pause and whether
        /// elements are listed.
        /// </summary>
        public bool _hasBreakPoint = false;
        int _currentYPosition = 0;
        public TestDebug()
        {
            // CheckForIllegalCrossThreadCalls is static, so turning it off lifts the cross-thread
            // check for every control in the process. The debug callbacks come from the thread
            // that runs the test and hand their work to this window's thread.
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();


        }
        /// <summary>
        /// Completion callback: stores the results, paints every row white again, and shows
        /// Success, FAILED or ERROR with a message. It then re-enables Execute and disables Step
        /// next and Stop.
        /// </summary>
        public void onTestRunCompleteDebug(Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults, Thread thread)
        {
            // Shown on the window's thread; the test thread does not wait for it, so a Stop that
            // waits for the test thread can end.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => onTestRunCompleteDebug(TestResults, thread)));
                return;
            }
            // Stored first, because _testCompletedStatus reads the field, not the argument.
            TestResultsOfTest = TestResults;
            StreamReader sr = new StreamReader(_codeFile);
            int iCount = 0;
            string strLine = "";
            // Only non-empty lines are counted, so iCount matches the n that PopulateDebugBox gave
            // each row.
            while ((strLine = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(strLine))
                {
                    string name = "Line_" + iCount;
                    var lineControls = this.Controls.Find(name, true);
                    if (lineControls != null)
                    {
                        lineControls[0].BackColor = Color.White;
                    }
                    iCount += 1;
                }
            }
            sr.Close();
            bool isFailed = false;
            bool isFrameworkErr = false;

            string failErrorMessage = "";
            string frameworkErrorMessage = "";
            _testCompletedStatus(ref isFailed, ref isFrameworkErr, ref failErrorMessage, ref frameworkErrorMessage);
            string sCompleteMessage = "Completed.Success";
            if (isFailed)
            {
                sCompleteMessage = "Completed.FAILED:\n" + failErrorMessage;
            }
            // Checked after the failure case, so when both a failed line and a framework error
            // exist, the ERROR text wins.
            if (isFrameworkErr)
            {
                sCompleteMessage = "Completed.ERROR:\n" + frameworkErrorMessage;
            }
            MessageBox.Show(sCompleteMessage, "Debug");
            button1.Enabled = true;
            btnStepNext.Enabled = false;
            btnStop.Enabled = false;
        }
        /// <summary>
        /// Two independent scans over every test's lines with keys above -1. The first stops at the
        /// first line with LinePassed false, and the second at the first with IsFrameworkError
        /// true. When TestResults is empty, the ref arguments keep the caller's values.
        /// </summary>
        void _testCompletedStatus(ref bool isFailed, ref bool isFrameworkErr, ref string failErrorMessage, ref string frameworkErrorMessage)
        {
            Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults = TestResultsOfTest;
            if (TestResults.Count() > 0)
            {

                foreach (var TestResult in TestResults)
                {
                    var LineResults = TestResult.Value;



                    foreach (var LineResult in LineResults.Where(i => i.Key > -1))
                    {
                        foreach (var line in LineResult.Value)
                        {
                            isFailed = line.LinePassed == false;
                            // The message follows every line visited. When nothing failed, it ends
                            // as the last line's message, which the caller then ignores.
                            failErrorMessage = line.LineMessage;
                            if (isFailed == true)
                            {
                                break;
                            }
                        }
                        if (isFailed == true)
                        {
                            break;
                        }
                    }
                    if (isFailed == true)
                    {
                        break;
                    }

                }

                // Runs regardless of the first scan's outcome, so a run can report both a failure
                // and a framework error.
                foreach (var TestResult in TestResults)
                {
                    var LineResults = TestResult.Value;



                    foreach (var LineResult in LineResults.Where(i => i.Key > -1))
                    {
                        foreach (var line in LineResult.Value)
                        {
                            isFrameworkErr = line.IsFrameworkError == true;
                            frameworkErrorMessage = line.LineMessage;
                            if (isFrameworkErr == true)
                            {
                                break;
                            }
                        }
                        if (isFrameworkErr == true)
                        {
                            break;
                        }
                    }
                    if (isFrameworkErr == true)
                    {
                        break;
                    }

                }

            }
        }
        /// <summary>
        /// Called after each test command. It records the thread, browser and parameters, then
        /// highlights row iLineCount, whose n is the command's index among non-empty script lines.
        /// </summary>
        public void onTestCommandEndDebug(string[] param, int iLineCount, Thread thread, WebBrowserObject browserObject)
        {
            // Run on the window's thread; the test thread waits, so a breakpoint's pause is set
            // before it runs on.
            if (InvokeRequired)
            {
                Invoke(new Action(() => onTestCommandEndDebug(param, iLineCount, thread, browserObject)));
                return;
            }
            Control.CheckForIllegalCrossThreadCalls = false;
            _thread = thread;
            _browserObject = browserObject;
            _paramLine = param;
            _highlightTestCommand(param[1], iLineCount);
        }
        /// <summary>
        /// Paints all rows white, reads the breakpoint marker of row iLineCount, and paints that
        /// row yellow. It then rebuilds the tree and, at a breakpoint while stepping, pauses the
        /// test. Pause is enabled in all cases.
        /// </summary>
        void _highlightTestCommand(string commandLine, int iLineCount)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            string name = "Line_" + iLineCount;
            var lineControls = this.Controls.Find(name, true);
            string breakPointName = "Line_BP_" + iLineCount;
            var breakPointControls = this.Controls.Find(breakPointName, true);
            if (lineControls != null)
            {

                // When no row has this name, nothing is highlighted and the tree is left
                // unchanged.
                if (lineControls.Count() > 0)
                {
                    StreamReader sr = new StreamReader(_codeFile);
                    int iCount = 0;
                    string strLine = "";
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(strLine))
                        {
                            string rowName = "Line_" + iCount;
                            var rowControls = this.Controls.Find(rowName, true);
                            if (rowControls != null)
                            {
                                rowControls[0].BackColor = Color.White;
                            }
                            iCount += 1;
                        }
                    }
                    sr.Close();
                    if (breakPointControls != null)
                    {
                        if (breakPointControls.Count() > 0)
                        {
                            // "●" is the marker lblTitle_Click sets. Any other text, such as ">",
                            // means no breakpoint.
                            if (breakPointControls[0].Text == "●")
                            {
                                _hasBreakPoint = true;
                            }
                            else
                            {
                                _hasBreakPoint = false;
                            }
                        }
                    }
                    lineControls[0].BackColor = Color.Yellow;
                    // The tree is rebuilt before pausing, so it shows the state at the line where
                    // the test stops.
                    _getTestLineDebugDetails();
                    if (_isRunToCompletion == false && _hasBreakPoint)
                    {
                        TestCommands.OnPause();
                        // Paired with btnStepNext_Click, which calls OnResume and disables the
                        // button again.
                        btnStepNext.Enabled = true;
                    }
                }
            }
            btnPause.Enabled = true;
        }
        void _getTestLineDebugDetails()
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            // Invoke on the window's own thread runs the delegate at once. So the tree is complete
            // before the pause decision that follows.
            treeView1.Invoke(new AddDataToTreeview(_addDataToTreeview));

        }
        /// <summary>
        /// Signature of the tree builder handed to Invoke.
        /// </summary>
        public delegate void AddDataToTreeview();
        /// <summary>
        /// Clears and rebuilds the tree. Top-level nodes come in this order: HTML, IFrames, SQL
        /// (for Exec only), CommandResults, Variables-DATA and Elements. Each gets a key so its
        /// children can be added by Nodes[key].
        /// </summary>
        void _addDataToTreeview()
        {
            string nodeText = "";
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("BrowserObject", "HTML");
            string url = TestCommands.Url;
            // On success the child is the URL and page HTML joined by "~". If Html() throws, the
            // URL alone is shown.
            try
            {
                url = url + "~" + _browserObject.Html();
                treeView1.Nodes["BrowserObject"].Nodes.Add(new TreeNode(url));
            }
            catch
            {
                treeView1.Nodes["BrowserObject"].Nodes.Add(new TreeNode(url));
            }

            treeView1.Nodes.Add("BrowserObject1", "IFrames");

            // One child per frame, built from name, id, src and frame HTML. Only the src read is
            // guarded, and nodeText is emptied after each frame.
            foreach (KeyValuePair<int, object> iframe in _browserObject.Frames())
            {

                nodeText = nodeText + " Name:" + _browserObject.GetIFrameAttributeValue(iframe.Key, "name");
                nodeText = nodeText + " ID:" + _browserObject.GetIFrameAttributeValue(iframe.Key, "id");
                try
                {
                    nodeText = nodeText + " Src:" + _browserObject.GetIFrameAttributeValue(iframe.Key, "src");
                }
                catch
                {
                    nodeText += " Src:";
                }

                nodeText = nodeText + " HTML:" + _browserObject.HtmlIFrame(iframe.Key);
                treeView1.Nodes["BrowserObject1"].Nodes.Add(new TreeNode(nodeText));
                nodeText = "";
            }
            // Only an Exec command adds a SQL node, and it shows the command's argument,
            // _paramLine[1].
            if (_paramLine != null)
            {
                string command = _paramLine[0];
                switch (command)
                {
                    case "Exec":
                        treeView1.Nodes.Add("BrowserObjectSQL", "SQL");
                        treeView1.Nodes["BrowserObjectSQL"].Nodes.Add(new TreeNode(_paramLine[1]));
                        break;
                }
            }
            treeView1.Nodes.Add("BrowserObjectTestLine", "CommandResults");
            // These values come from TestCommands.TestLineResult, the result of the command that
            // just ended.
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Number : " + TestCommands.TestLineResult.LineNumber.ToString()));
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Parameters : " + TestCommands.TestLineResult.LineParameter));
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Command : " + TestCommands.TestLineResult.LineCommand));
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Sub command : " + TestCommands.TestLineResult.LineSubCommand));
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Message : " + TestCommands.TestLineResult.LineMessage));
            treeView1.Nodes["BrowserObjectTestLine"].Nodes.Add(new TreeNode("Passed : " + TestCommands.TestLineResult.LinePassed.ToString()));
            treeView1.Nodes.Add("BrowserObjectDataDB", "Variables-DATA");
            string rowCount = TestCommands._dataFromDB.Tables.Count.ToString();
            string tableText = "";
            // One child per data table. Column names and values are appended without separators.
            // Example: key 0 with one row A=1, B=2 gives "Data Table Index:0A:1B:2".
            foreach (var table in TestCommands._dataVariables)
            {
                tableText = "Data Table Index:" + table.Key;

                foreach (DataRow row in table.Value.Rows)
                {
                    foreach (DataColumn col in table.Value.Columns)
                    {
                        tableText = tableText + col.ColumnName + ":" + row[col].ToString();
                    }
                }
                treeView1.Nodes["BrowserObjectDataDB"].Nodes.Add(tableText);
                tableText = "";
            }

            treeView1.Nodes.Add("BrowserObject3", "Elements");
            // Elements are listed only when the current row has a breakpoint and the capture
            // checkbox is ticked; otherwise a note says why.
            if (_hasBreakPoint == false)
            {
                treeView1.Nodes["BrowserObject3"].Nodes.Add("No break point set.");
            }
            else
            {
                #region Browser Elements
                try
                {
                    if (chkCaptureElements.Checked == false)
                    {
                        treeView1.Nodes["BrowserObject3"].Nodes.Add("Capture elements has been turned off.");
                    }
                    else
                    {
                        foreach (var element in _browserObject.Elements())
                        {
                            // Each element has its own catch, so one element that throws is left
                            // out while the rest are still listed.
                            try
                            {
                                string elementTypeName = element.Value.GetType().ToString();
                                // Elements whose runtime type name contains the generic WatiN
                                // ElementContainer`1 are skipped.
                                if (elementTypeName.Contains("WatiN.Core.ElementContainer`1") == false)
                                {
                                    nodeText += element.Value.ElementHTMLType;
                                    nodeText = nodeText + " Type:" + element.Value.ElementAttributes["Type"];
                                    nodeText = nodeText + " Name:" + element.Value.ElementAttributes["Name"];
                                    nodeText = nodeText + ", ID:" + element.Value.ElementAttributes["ID"];
                                    nodeText = nodeText + ", ClassName:" + element.Value.ElementAttributes["ClassName"];
                                    nodeText = nodeText + ", Style:" + element.Value.ElementAttributes["Style"];
                                    nodeText = nodeText + ", Value:" + element.Value.ElementAttributes["Value"];
                                    nodeText = nodeText + ", Click:" + element.Value.ElementAttributes["Click"];
                                    nodeText = nodeText + ", Change:" + element.Value.ElementAttributes["Change"];
                                    nodeText = nodeText + ", Href:" + element.Value.ElementAttributes["Href"];
                                    treeView1.Nodes["BrowserObject3"].Nodes.Add(new TreeNode(nodeText));
                                    nodeText = "";
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch
                { }
                #endregion
            }
            // Re-enables stepping once the tree is built, unless running to completion.
            if (_isRunToCompletion == false)
            {
                btnStepNext.Enabled = true;
            }
        }
        /// <summary>
        /// Returns the attribute's value, or "" when GetAttributeValue throws.
        /// </summary>
        string _getElementAttributeValue(Element element, string attributeName)
        {
            string sRetVal = "";
            try
            {
                sRetVal = element.GetAttributeValue(attributeName);
            }
            catch { }
            return sRetVal;
        }

        /// <summary>
        /// Counts lines that are not empty. A line of only spaces counts, as it does in every other
        /// file walk here.
        /// </summary>
        int _getRowCount(string codeFile)
        {
            int iRetVal = 0;
            StreamReader sr = new StreamReader(codeFile);
            string strLine = "";
            while ((strLine = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(strLine))
                {
                    iRetVal += 1;
                }
            }
            sr.Close();
            return iRetVal;
        }
        /// <summary>
        /// Replaces the panel's contents with a two-column table of the script. Column 0 is a
        /// clickable "&gt;" label named Line_BP_n, and column 1 is a text box named Line_n.
        /// Example: lines "Open", "" and "Click" give rows Line_0 "Open" and Line_1 "Click".
        /// </summary>
        public void PopulateDebugBox(string codeFile)
        {
            _codeFile = codeFile;
            Control.CheckForIllegalCrossThreadCalls = false;
            panel1.Controls.Clear();
            TableLayoutPanel table;
            table = new TableLayoutPanel();


            #region Create Table
            //set the basic properties of the table
            table.Dock = DockStyle.Fill;
            table.AutoScroll = true;
            table.AutoScrollMargin = new System.Drawing.Size(1, 1);
            table.AutoScrollMinSize = new System.Drawing.Size(1, 1);
            //one row per non-empty line of the code file
            table.RowCount = _getRowCount(codeFile);
            table.ColumnCount = 2;



            for (int i = 0; i < table.ColumnCount; i++)
                table.ColumnStyles.Add(new ColumnStyle());
            table.ColumnStyles[0].Width = 5;
            table.ColumnStyles[1].Width = 100;
            panel1.Controls.Add(table);

            #endregion
            string strLine = "";
            StreamReader sr = new StreamReader(codeFile);
            int iCount = 0;
            while ((strLine = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(strLine))
                {
                    // Each row is given a fixed height of 20 pixels.
                    table.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
                    Label lblTitle = new Label();
                    lblTitle.Name = "Line_BP_" + iCount;
                    lblTitle.Text = ">";
                    // Tab indexes 2n and 2n+1 make tabbing alternate between a row's label and its
                    // text box.
                    lblTitle.TabIndex = iCount * 2 + 0;
                    lblTitle.Margin = new Padding(0);
                    lblTitle.Dock = DockStyle.Fill;
                    lblTitle.Width = 20;
                    lblTitle.ForeColor = Color.Black;
                    lblTitle.Click += new EventHandler(lblTitle_Click);
                    table.Controls.Add(lblTitle, 0, iCount);
                    TextBox tbox = new TextBox();
                    tbox.Name = "Line_" + iCount;
                    tbox.TabIndex = iCount * 2 + 1;
                    tbox.Margin = new Padding(0);
                    tbox.Dock = DockStyle.Fill;
                    tbox.BorderStyle = BorderStyle.FixedSingle;
                    tbox.Text = strLine;
                    table.Controls.Add(tbox, 1, iCount);



                    iCount += 1;
                }
            }

            sr.Close();
        }
        private void TestDebug_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void richerTextBox1_MouseClick(object sender, MouseEventArgs e)
        {

        }


        /// <summary>
        /// One font for every highlighted line, rather than a new one on each cursor move.
        /// </summary>
        static readonly Font _boldFont = new Font("Tahoma", 8, FontStyle.Bold);

        /// <summary>
        /// Bolds and reddens one line of richerTextBox1. The index is CurrentLine minus 1, then
        /// minus 1 again when above 0. Example: CurrentLine 3 gives index 1, while both 1 and 2
        /// give index 0.
        /// </summary>
        private void rtb_CursorPositionChanged(object sender, EventArgs e)
        {
            int xLineNumber = richerTextBox1.CurrentLine - 1;
            if (xLineNumber > 0)
            {
                xLineNumber = xLineNumber - 1;
            }
            var lineText = richerTextBox1.Lines[xLineNumber];
            if (!string.IsNullOrEmpty(lineText))
            {
                int firstCharIndexInLine = richerTextBox1.GetFirstCharIndexOfCurrentLine();

                // find the line number with the desired first char index        
                int correctLineNumber = richerTextBox1.GetLineFromCharIndex(firstCharIndexInLine);
                // The selection starts at the caret line's first character and is as long as the
                // line at xLineNumber.
                richerTextBox1.Select(firstCharIndexInLine, richerTextBox1.Lines[xLineNumber].Length);
                richerTextBox1.SelectionFont = _boldFont;
                richerTextBox1.SelectionColor = System.Drawing.Color.Red;
            }

        }

        private void rtb_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts a debug run of _codeFile with this window's start, completion and command-end
        /// callbacks and the exception rules from General. Execute stays disabled until the
        /// completion callback.
        /// </summary>
        private void _runTest()
        {
            button1.Enabled = false;
            WebAutomation.WebAuto test = new WebAutomation.WebAuto(_codeFile, null);
            test.RunTest(onTestRunStart, onTestRunCompleteDebug, null, onTestCommandEndDebug, true, null, General.GetExceptionRules(), null);

        }
        private void onTestCommandStart(string[] param, int iLineCount, Thread thread, WebBrowserObject browserObject)
        {
        }
        /// <summary>
        /// Run-start callback: it only turns off the cross-thread check.
        /// </summary>
        private void onTestRunStart(Dictionary<int, string> TestLines, Thread thread)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
        }
        /// <summary>
        /// Toggles a row's breakpoint between "&gt;" in black and "●" in red. The label text is the
        /// only record of it, read when that row is reached. So a toggle during a run counts for
        /// any row not yet reached.
        /// </summary>
        void lblTitle_Click(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            if (lbl.Text == ">")
            {
                lbl.ForeColor = Color.Red;
                lbl.Text = "●";
            }
            else
            {
                lbl.ForeColor = Color.Black;
                lbl.Text = ">";
            }

        }

        /// <summary>
        /// Lets the paused test run one more command. Step next and Pause stay disabled until the
        /// next command end enables them again.
        /// </summary>
        private void btnStepNext_Click(object sender, EventArgs e)
        {
            btnStepNext.Enabled = false;
            btnPause.Enabled = false;
            TestCommands.OnResume();

        }

        /// <summary>
        /// Starts a run in stepping mode, so breakpoints pause it.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            btnStepNext.Enabled = true;
            button2.Enabled = true;
            btnPause.Enabled = true;
            btnStop.Enabled = true;
            _isRunToCompletion = false;
            _runTest();

        }

        /// <summary>
        /// Opens a TestDebugData dialog for the node's text and its parent's text. Top-level nodes
        /// have no parent, so that read throws, is caught, and passes "".
        /// </summary>
        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TestDebugData tdd = new TestDebugData();
            string xParentNodeText = "";
            try
            {
                xParentNodeText = e.Node.Parent.Text;
            }
            catch { }

            tdd.SetDebugData(e.Node.Text, xParentNodeText);
            tdd.ShowDialog();
        }

        /// <summary>
        /// Switches to run-to-completion, so later breakpoints do not pause and Step next stays
        /// off. It clears the highlight, then lets the test run on. A read error or an exception
        /// from TestCommands is shown in a message box.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                btnStepNext.Enabled = false;
                _isRunToCompletion = true;
                StreamReader sr = new StreamReader(_codeFile);
                int iCount = 0;
                string strLine = "";
                while ((strLine = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(strLine))
                    {
                        string name = "Line_" + iCount;
                        var lineControls = this.Controls.Find(name, true);
                        if (lineControls != null)
                        {
                            lineControls[0].BackColor = Color.White;
                        }
                        iCount += 1;
                    }
                }
                sr.Close();
                TestCommands.RunToCompletion();

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error when running to completion.\n" + ex.Message, "Error:Run to completion");
            }
        }

        /// <summary>
        /// Clears run-to-completion so that later breakpoints pause again. It then pauses the test
        /// and enables Step next.
        /// </summary>
        private void btnPause_Click(object sender, EventArgs e)
        {
            _isRunToCompletion = false;
            btnStepNext.Enabled = true;
            TestCommands.OnPause();
        }

        /// <summary>
        /// Asks TestCommands to stop, then shows a message.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            TestCommands.OnStop();
            MessageBox.Show("Test has stopped", "Test run");
        }

        private void TestDebug_Load(object sender, EventArgs e)
        {

        }

        private void richTextBox1_Click(object sender, EventArgs e)
        {

        }

        private void richTextBox1_MouseClick(object sender, MouseEventArgs e)
        {

        }
    }
}
