/*
 * Tests the WebAuto program end to end. The built executable runs as a child process under mono
 * against pages served locally, and the Windows Forms windows are driven by calling their private
 * handlers through reflection. ConsoleRun starts a program and returns its combined output, Get
 * and Call reach private fields and handlers, and Answerer dismisses the modal boxes those
 * handlers open on the same thread and records their text. Each test writes scripts with
 * ScriptRun, runs them, and then checks the console output, the results files and the runs saved
 * through Data. The two tests that change process-wide state (the current directory and the config
 * file) restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Tests.Support;
using static Tests.Support.Forms;
using WebAuto;
using WebAuto.DataModel;
using WebAutomation.Browsers.IE;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program (WebAuto): the console run as a real WebAuto.exe process, the main window
    /// and the windows it opens driven through their own handlers, against the SQL Server stand-in.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Four folders above the test binaries; the program, the stubs folder and
        /// TestWebAutomation are all located relative to this.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// ConsoleRun starts this path directly, so the Debug net48 build must already exist before
        /// these tests run.
        /// </summary>
        static readonly string Exe = Path.Combine(Root, "WebAuto/bin/Debug/net48/WebAuto.exe");

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, and the first 8 are kept. Test names
        /// carry this suffix so that GetTestRuns counts only the records written by this run, even
        /// when the database still holds earlier runs.
        /// </summary>
        static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Runs a program as the README does: under mono, MONO_IOMAP=all, stubs/bin on PATH.</summary>
        static string ConsoleRun(string test, string exe = null)
        {
            // Both paths are quoted so that spaces stay inside one argument. The working directory
            // is the script's folder; when a folder is passed instead of a file, GetDirectoryName
            // yields that folder's parent.
            var start = new ProcessStartInfo("mono", "\"" + (exe ?? Exe) + "\" \"" + test + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
                WorkingDirectory = Path.GetDirectoryName(test)
            };
            // With MONO_IOMAP=all, mono resolves paths regardless of case and backslash
            // separators.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The stubs folder is prepended with the Unix ':' separator, so programs in it are
            // found before any of the same name further along PATH.
            start.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs/bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            using (var process = Process.Start(start))
            {
                // Nothing is typed: a prompt for a key reads the end of input.
                process.StandardInput.Close();
                // Standard error is drained asynchronously while standard output is read to its
                // end, so a child that fills the error pipe cannot block while the test waits on
                // output.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                // A two-minute cap turns a hang into a failed test. The returned text is output
                // followed by errors, so assertions need not know which stream a message went to.
                Assert.True(process.WaitForExit(120000), "WebAuto.exe did not end");
                return output + error.Result;
            }
        }

        [Fact]
        public void ConsoleRun_PrintsEachLineAndTheVerdict_AndSavesTheRun()
        {
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p></body></html>"))
            using (var run = new ScriptRun())
            {
                string id = NewId();
                // Header builds the first line describing the browser, page and test name; each
                // later argument is one command in the form Name?Action|arguments.
                string passing = run.Write("pass.txt", run.Header("IE", pages.Url, "Pass" + id), "Assert?PageContains|Hello", "EndTest?End|true");
                run.Write("fail.txt", run.Header("IE", pages.Url, "Fail" + id), "Assert?PageContains|Goodbye", "EndTest?End|true");

                string passed = ConsoleRun(passing);
                Assert.Contains("Running test :" + passing, passed);
                Assert.Contains("Pass" + id + " : Test PASSED", passed);
                // The comparison ignores case, so this holds whatever casing the output gives the
                // argument.
                Assert.Contains("PageContains(hello) : True", passed, StringComparison.OrdinalIgnoreCase);

                // A folder run gives each test its own verdict and record.
                string both = ConsoleRun(run.Folder);
                Assert.Contains("Pass" + id + " : Test PASSED", both);
                Assert.Contains("Fail" + id + " : Test FAILED.", both);
                Assert.Contains("PageContains(goodbye) : False", both, StringComparison.OrdinalIgnoreCase);

                // Saved under the header's file name; a run that did not pass gets "_Failed" on its folder.
                var data = new Data();
                var passRuns = data.GetTestRuns("Pass" + id).ToList();
                // The passing script ran twice, once on its own and once in the folder run, so it
                // has two saved records.
                Assert.Equal(2, passRuns.Count);
                Assert.All(passRuns, passRun =>
                {
                    Assert.Equal("Passed", passRun.RunStatus);
                    Assert.Equal("IE", passRun.Browser);
                    Assert.False(passRun.ResultsFolderLocation.EndsWith("_Failed"));
                });
                // The failing script ran only in the folder run, so exactly one record exists, and
                // its message names the text that was not found.
                var failRun = Assert.Single(data.GetTestRuns("Fail" + id));
                Assert.Equal("Failed", failRun.RunStatus);
                Assert.EndsWith("_Failed", failRun.ResultsFolderLocation);
                Assert.Contains("goodbye", failRun.Message, StringComparison.OrdinalIgnoreCase);

                // A header that names no browser, with a results folder not made yet: an error, and
                // its results file in that folder's "_Failed" form.
                string later = Path.Combine(run.Folder, "later"), none = Path.Combine(run.Folder, "none.txt");
                // The header is written by hand with an empty first field. Compared with the
                // generated header checked in the recorder test, the fields run browser, test
                // name, file name, description, page URL, results folder and script folder.
                File.WriteAllText(none, "Browser?Data|,None" + id + ",None" + id + ",A test," + pages.Url + "," + later + "," + run.Folder + ",,,1,,false>\n");
                string error = ConsoleRun(none);
                Assert.Contains("None" + id + " : Test ERROR.Critical error:System.Exception: The browser type has not been specified", error);
                // The results folder did not exist beforehand, yet exactly one .txt results file
                // appears under its "_Failed" form.
                Assert.Contains("Test FAILED", File.ReadAllText(Directory.GetFiles(later + "_Failed", "*.txt").Single()));
            }
        }

        [Fact]
        public void TestWebAutomation_StartsIEsDriverOnTheStandIn_RunsTheScript_AndLeavesNoDriver()
        {
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p></body></html>"))
            using (var run = new ScriptRun())
            {
                string test = run.Write("ie.txt", run.Header("IE", pages.Url, "Driven" + NewId()), "Assert?PageContains|Hello", "EndTest?End|true");
                // The same kind of script, run through the TestWebAutomation executable instead of
                // WebAuto.exe.
                ConsoleRun(test, Path.Combine(Root, "TestWebAutomation/bin/Debug/net48/TestWebAutomation.exe"));

                // Only one passing results folder exists, and its single results file records the
                // pass.
                Assert.Contains("Test PASSED", File.ReadAllText(Directory.GetFiles(Assert.Single(run.PassFolders), "*.txt").Single()));
                // The driver stand-in ends with the program that started it.
                WaitFor(() => !Directory.GetDirectories("/proc").Any(p =>
                {
                    // Scans every /proc entry for a command line mentioning IEDriverServer. An
                    // entry whose process ends mid-scan throws IOException and counts as absent.
                    // WaitFor retries until no match remains or its limit is reached.
                    try { return File.ReadAllText(p + "/cmdline").Contains("IEDriverServer"); }
                    catch (IOException) { return false; }
                }), 10);
            }
        }

        /// <summary>
        /// Answers the modal windows a handler opens on this thread (message boxes, dialogs): notes
        /// each one's text, lets the test look at it, then clicks the given button or closes it.
        /// </summary>
        sealed class Answerer : IDisposable
        {
            /// <summary>
            /// Texts are added in the order the boxes were answered, so tests can compare the whole
            /// sequence.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            /// <summary>
            /// A Forms timer ticks through the message loop of the thread that owns it. A modal box
            /// runs its own loop on the test thread, so the tick still fires while the handler
            /// under test is blocked inside that box.
            /// </summary>
            readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };

            public Answerer(string button = null, Action<Form> look = null)
            {
                _timer.Tick += (s, e) =>
                {
                    // ToList snapshots the open modal forms first, because clicking or closing one
                    // changes Application.OpenForms during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // A form with a private msgbox_text field reports that field's text; any
                        // other dialog reports its title.
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Seen.Add(text != null ? (string)text.GetValue(form) : form.Text);
                        look?.Invoke(form);
                        // The button is matched on its exact text. With no button given nothing
                        // matches, so the form is simply closed.
                        var click = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button);
                        if (click != null) click.PerformClick(); else form.Close();
                    }
                };
                _timer.Start();
            }

            /// <summary>
            /// Disposing stops the timer; boxes opened after this are no longer answered.
            /// </summary>
            public void Dispose() => _timer.Dispose();
        }

        /// <summary>
        /// Reads a private instance field by name. An unknown name makes GetField return null,
        /// which then throws here.
        /// </summary>
        static T Get<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Invokes a private handler as the event would, with the sender defaulting to the form and
        /// the arguments to EventArgs.Empty. Exceptions from the handler arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        static void Call(object form, string handler, EventArgs e = null, object sender = null) =>
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { sender ?? form, e ?? EventArgs.Empty });

        [Fact]
        public void MainWindow_LoadsTheFolder_RunsTheCheckedTestsInTurn_ColoursAndSavesThem()
        {
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p></body></html>"))
            using (var run = new ScriptRun())
            {
                string id = NewId(), pass = "pass" + id + ".txt", fail = "fail" + id + ".txt";
                run.Write(pass, run.Header("IE", pages.Url, pass), "Assert?PageContains|Hello", "EndTest?End|true");
                run.Write(fail, run.Header("IE", pages.Url, fail), "Assert?PageContains|Goodbye", "EndTest?End|true");
                // A file without the .txt extension in the same folder; the grid later holds only
                // the two scripts.
                File.WriteAllText(Path.Combine(run.Folder, "notes.md"), "not a test");

                var form = new Form1();
                // The form is never shown, so its load handler is invoked directly to set it up.
                Call(form, "Form1_Load");
                var folder = Get<TextBox>(form, "txtFolderName");
                var grid = Get<DataGridView>(form, "dataGridView1");
                var runButton = Get<Button>(form, "btnRunTest");
                var status = Get<Label>(form, "lblTestStatus");

                using (var answers = new Answerer())
                {
                    // An empty path and a missing path each produce their own message, and the run
                    // button stays disabled after both.
                    folder.Text = "";
                    Call(form, "btnLoadTests_Click");
                    folder.Text = Path.Combine(run.Folder, "missing");
                    Call(form, "btnLoadTests_Click");
                    Assert.Equal(new[] { "Please enter a test folder path!", "The test folder path does not exist!" }, answers.Seen);
                    Assert.False(runButton.Enabled);
                }

                folder.Text = run.Folder;
                Call(form, "btnLoadTests_Click");
                Assert.True(runButton.Enabled);
                // Rows are keyed by their first cell, the file name; ToDictionary would throw if
                // two rows shared a name.
                var rows = grid.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value);
                Assert.Equal(new[] { fail, pass }, rows.Keys.OrderBy(k => k));
                Assert.All(rows.Values, r => Assert.Equal("Waiting...", r.Cells[1].Value));
                // Column 5 holds the browser read from each script's header.
                Assert.All(rows.Values, r => Assert.Equal("IE", r.Cells[5].Value));

                // A declined run leaves nothing queued for the next one.
                using (var answers = new Answerer("No"))
                {
                    Call(form, "btnRunTest_Click");
                    Assert.Equal("Are you sure you want to run more than one test?", answers.Seen.Single());
                }
                // Answering "No" must leave the queue empty; otherwise the next confirmed run
                // would repeat those tests.
                Assert.Empty(form.ListOfTestsToRun);

                using (var answers = new Answerer("Yes"))
                {
                    Call(form, "btnRunTest_Click");
                    Assert.Equal("Are you sure you want to run more than one test?", answers.Seen.Single());
                    // The handler returns while tests are still going, so the status already reads
                    // "running" and exiting is refused.
                    Assert.Contains("running", status.Text);
                    Call(form, "btnExit_Click");
                    Assert.Equal("You cannot exit because tests are running!!", answers.Seen.Last());
                    // Waits up to 120 for the queue to empty, the status to read Completed, and
                    // the window to return to its normal state.
                    WaitFor(() => form.ListOfTestsToRun.Count == 0 && status.Text.Contains("Completed") && form.WindowState == FormWindowState.Normal, 120);
                }

                Assert.Equal("Passed", rows[pass].Cells[1].Value);
                // A passed row colours its name cell, while a failed row colours its message cell,
                // which holds the failure text.
                Assert.Equal(System.Drawing.Color.GreenYellow, rows[pass].Cells[0].Style.BackColor);
                Assert.Equal("Failed", rows[fail].Cells[1].Value);
                Assert.Equal(System.Drawing.Color.Red, rows[fail].Cells[4].Style.BackColor);
                Assert.Contains("goodbye", (string)rows[fail].Cells[4].Value, StringComparison.OrdinalIgnoreCase);

                // Saved once, under the grid's file name: the chart and the row tooltip count those runs.
                var data = new Data();
                Assert.Single(data.GetTestRuns(pass));
                Assert.Single(data.GetTestRuns(fail));
                Assert.All(data.GetTestRuns(pass), r => Assert.Equal("Passed", r.RunStatus));
                Assert.All(data.GetTestRuns(fail), r => Assert.EndsWith("_Failed", r.ResultsFolderLocation));
                // Each file was saved once in this run, so both counts are 1 here.
                int passes = data.GetTestRuns(pass).Count, failures = data.GetTestRuns(fail).Count;

                // The chart is drawn from the saved counts.
                form.GetType().GetMethod("_populateChart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                // Series 0 holds the pass counts and series 1 the failure counts, with each point
                // labelled by file name.
                var chart = Get<Chart>(form, "chTestCommandTime");
                Assert.Equal(passes, chart.Series[0].Points.Single(p => p.AxisLabel == pass).YValues[0]);
                Assert.Equal(failures, chart.Series[1].Points.Single(p => p.AxisLabel == fail).YValues[0]);
                // The hit-test result is built by hand as though the pointer were over the failed
                // bar; the handler writes that bar's count into Text.
                var tip = new ToolTipEventArgs(0, 0, "", new HitTestResult { ChartElementType = ChartElementType.DataPoint, Object = chart.Series[1].Points.Single(p => p.AxisLabel == fail) });
                Call(form, "chTestCommandTime_GetToolTipText", tip, chart);
                Assert.Equal(failures.ToString(), tip.Text);

                Call(form, "dataGridView1_RowEnter", new DataGridViewCellEventArgs(0, rows[fail].Index));
                // The tooltip lists totals separated by \n. Passed and errors are 0 because the
                // failing file only ever failed.
                Assert.Equal("Total Test Runs:" + failures + "\nTotal Passed:0\nTotal Failed:" + failures + "\nTotal Errors:0\n", rows[fail].Cells[0].ToolTipText);

                // Double-clicking a row, on any of its cells, shows that test's saved runs.
                var history = new List<string>();
                // The look callback reads the history window's grid before Answerer closes it,
                // collecting the RunStatus column of each row.
                using (new Answerer(look: f => history.AddRange(Get<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["RunStatus"].Value))))
                {
                    // The current cell is a column other than the first, so the window must open
                    // from any cell of the row.
                    grid.CurrentCell = rows[pass].Cells[1];
                    Call(form, "dataGridView1_CellDoubleClick", new DataGridViewCellEventArgs(1, rows[pass].Index));
                }
                // One "Passed" entry for each saved run of the passing file.
                Assert.Equal(Enumerable.Repeat("Passed", passes), history);

                // A chart bar's window: that test's runs with that status.
                foreach (var runStatus in new[] { "Failed", "Passed" })
                    using (var bar = new ChartData { TestNameVar = fail, TestStatusVar = runStatus })
                    {
                        // The test name and status are set before load. The failing file has only
                        // "Failed" runs, so the "Passed" window is empty.
                        Call(bar, "ChartData_Load");
                        Assert.Equal(runStatus == "Failed" ? failures : 0, Get<DataGridView>(bar, "dataGridView1").Rows.Count);
                    }

                form.Dispose();
            }
        }

        [Fact]
        public void CreateExe_BuildsAProgramThatRunsTheTestWithTheLibraryCopiedBesideIt()
        {
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p></body></html>"))
            using (var run = new ScriptRun())
            {
                string test = run.Write("single.txt", run.Header("IE", pages.Url, "Single" + NewId()), "Assert?PageContains|Hello", "EndTest?End|true");
                // Saved so it can be restored in finally even if the build throws, since other
                // tests resolve relative paths from it.
                string folder = Environment.CurrentDirectory;
                // The program's files, the library among them, are copied from its own folder.
                Environment.CurrentDirectory = Path.GetDirectoryName(Exe);
                try
                {
                    using (var form = new Form1())
                    using (var answers = new Answerer())
                    {
                        // Builds a program for the script path. The program lands in a folder
                        // named after the script, beside it, and the Answerer with no button
                        // closes the result message.
                        form.GetType().GetMethod("_createTestExe", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { test });
                        // Its one compiler warning does not make the build fail.
                        Assert.EndsWith("successfully.", answers.Seen.Single());
                    }
                }
                finally
                {
                    Environment.CurrentDirectory = folder;
                }

                // The built program runs the script under the same conditions as WebAuto.exe and
                // reports no errors.
                Assert.Contains("Error Messages:No Errors", ConsoleRun(test, Path.Combine(run.Folder, "single", "single.exe")));
                Assert.Contains("Test PASSED", File.ReadAllText(Directory.GetFiles(Assert.Single(run.PassFolders), "*.txt").Single()));
            }
        }

        [Fact]
        public void AvailableCommands_ListsEveryCommandTheEngineTakes()
        {
            // The fifteen command names the engine accepts.
            var engineCommands = new[] { "Browser", "TextBox", "Button", "WaitUntil", "Element", "Link", "Picture", "Data", "Variable", "EndTest", "Assert", "Script", "App", "Test", "IO" };
            // Commands has several rows per command, so the names in each first element are made
            // distinct before comparing.
            Assert.Equal(engineCommands.OrderBy(c => c), AvailableCommands.Commands.Select(c => c[0]).Distinct().OrderBy(c => c));
            // Every listed name must resolve to a command object in the engine.
            Assert.All(AvailableCommands.Commands, c => Assert.NotNull(WebAutomation.TestCommands.GetTestCommand(c[0])));

            using (var window = new AvailableCommands())
            {
                Call(window, "AvailableCommands_Load");
                var grid = Get<DataGridView>(window, "dataGridView1");
                // One grid row per Commands entry; column 3 shows each entry's example syntax.
                Assert.Equal(AvailableCommands.Commands.Length, grid.Rows.Count);
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[3].Value == "Element?CheckBoxId|checkBoxId:true/false>");
            }
        }

        [Fact]
        public void AppConfigEditor_SavesTheEditedSettingsBackToTheConfigFile()
        {
            // The test process's own config file; the editor is expected to load from and save to
            // it.
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // The original text is kept so that finally can put the file back even when an
            // assertion fails.
            string before = File.ReadAllText(file);
            try
            {
                using (var editor = new AppConfigEditor())
                {
                    Call(editor, "AppConfigEditor_Load");
                    var grid = Get<DataGridView>(editor, "dataGridView1");
                    // Leaves out the grid's empty placeholder row for new entries.
                    var rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();
                    Assert.Equal("127.0.0.1", rows.Single(r => (string)r.Cells[0].Value == "SMTPServer").Cells[1].Value);

                    // One value changed, one row removed and one row added, so saving must handle
                    // all three kinds of edit.
                    rows.Single(r => (string)r.Cells[0].Value == "SMTPServer").Cells[1].Value = "mail.example";
                    grid.Rows.Remove(rows.Single(r => (string)r.Cells[0].Value == "TestExcelFileNotAllowed"));
                    grid.Rows.Add("ProgramTestsKey", "added");
                    Call(editor, "btnSave_Click");
                }

                // Read back as the runtime reads it; the file's other sections stay.
                var saved = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None).AppSettings.Settings;
                // OpenMappedExeConfiguration reads the file afresh rather than
                // ConfigurationManager's cached settings.
                Assert.Equal("mail.example", saved["SMTPServer"].Value);
                Assert.Equal("added", saved["ProgramTestsKey"].Value);
                Assert.Null(saved["TestExcelFileNotAllowed"]);
                // An untouched setting and the mail settings section outside appSettings must
                // survive the save.
                Assert.Equal("testers@localhost", saved["ToEmail"].Value);
                Assert.Contains("<network port=\"2525\" />", File.ReadAllText(file));
            }
            finally
            {
                // RefreshSection drops the cached appSettings, so later reads see the restored
                // file.
                File.WriteAllText(file, before);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        [Fact]
        public void IERecorder_WritesACommandPerElementKind_AndTheTestItWritesPasses()
        {
            using (var pages = new PageServer())
            using (var run = new ScriptRun())
            {
                // One element of each kind inside a form posting to /echo, plus a link with an id
                // and one without.
                pages.Page("/", "<html><body><form action='/echo' method='post'>" +
                    "<input type='text' name='user' id='u' value='ann'/><input type='password' id='pw'/>" +
                    "<textarea name='note'></textarea><select id='size' name='size'><option value='s'>S</option><option value='l' selected>L</option></select>" +
                    "<input type='checkbox' id='agree' name='agree'/><input type='radio' name='r' id='r1'/><input type='hidden' name='h' value='1'/>" +
                    "<input type='submit' id='go' value='Go'/></form><a id='more' href='/more'>More</a><a href='/x'>no id</a></body></html>");

                var browser = new IEBrowser();
                browser.GoTo(pages.Url);
                // Elements yielding no command line (here the radio, hidden input and id-less
                // link) give null and are dropped. Text boxes are named by name before id, as user
                // and pw show.
                var lines = browser.Elements().Values.Select(IERecorder._getTestCommandLine).Where(l => l != null).ToList();
                ((WatiN.Core.IE)browser.GetWebBrowserObject()).Close();
                Assert.Equal(new[]
                {
                    "TextBox?Type|user:ann", "TextBox?Type|pw:", "TextBox?Type|note:", "Element?SelectValue|size:l",
                    "Element?CheckBoxId|agree:true", "Button?Click|go", "Link?Click|more"
                }, lines);

                string text = IERecorder._createTestText("Form", pages.Url, run.ResultsFolder, run.Folder, lines.Where(l => !l.StartsWith("Link")));
                // The test name gains a TestUI_ prefix, the file name adds .txt, and the results
                // folder is joined to the name with a backslash.
                Assert.StartsWith("Browser?Data|IE,TestUI_Form,TestUI_Form.txt,some description," + pages.Url + "," + run.ResultsFolder + @"\Form," + run.Folder + ",,about:blank,1,,>", text);
                Assert.EndsWith("EndTest?End|true" + Environment.NewLine, text);

                // Saved under the file name that the header itself gives.
                string test = Path.Combine(run.Folder, "TestUI_Form.txt");
                File.WriteAllText(test, text);
                Assert.DoesNotContain("Test FAILED", ConsoleRun(test));
                // Echoed holds the posted values, so the typed text and the chosen option must
                // have reached the server through the generated test.
                Assert.Equal("ann", pages.Echoed["user"]);
                Assert.Equal("l", pages.Echoed["size"]);
            }
        }
    }
}
