/*
 * Drives the TestDebug window through a real script on IE against a locally served page. Open
 * writes the script, loads it into the window and shows it. Each test then presses the window's
 * buttons and polls with WaitFor until the yellow-highlighted line and the enabled buttons show
 * where the run stands. A pause is proven by pumping events for a while and checking that the next
 * line's variable was never set. Verdicts come from message boxes that MessageBoxes collects as
 * the run shows them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Tests.Support;
using static Tests.Support.Forms;
using WebAuto;
using WebAutomation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The debug window (TestDebug) running a real script on IE against a served page: breakpoints,
    /// Step, Pause and To completion through TestCommands.OnPause/OnResume, and the verdict it shows.
    /// </summary>
    public class DebugWindowTests : IDisposable
    {
        /// <summary>Message boxes the run shows (on its own thread), closed as they come.</summary>
        readonly MessageBoxes _boxes = new MessageBoxes();

        /// <summary>
        /// Stops collecting message boxes once the test ends.
        /// </summary>
        public void Dispose() => _boxes.Dispose();

        /// <summary>
        /// The window marks the current line by turning that line's "Line_N" text box yellow.
        /// </summary>
        bool Highlighted(Form form, int line) => Find<TextBox>(form, "Line_" + line).BackColor == Color.Yellow;

        /// <summary>Pumps for a while and checks the run stays paused on the line.</summary>
        void StaysPausedOn(TestDebug form, int line, string nextVariable)
        {
            // DoEvents keeps the form's message loop running for 2.5 seconds, so a run that was
            // not really paused would have time to move on.
            var until = DateTime.Now.AddSeconds(2.5);
            while (DateTime.Now < until) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.True(Highlighted(form, line));
            // The variable is set by the line after the paused one, so its absence shows that line
            // never ran.
            Assert.False(TestCommands.ListOfVariables.ContainsKey(nextVariable));
        }

        TestDebug Open(ScriptRun run, string page, params string[] commands)
        {
            var form = new TestDebug();
            // The script gets a header naming the test "Debug", and its commands are numbered from
            // 1 in the window.
            form.PopulateDebugBox(run.Write("debug.txt", run.Header("IE", page, "Debug"), commands));
            form.Show();
            return form;
        }

        [Fact]
        public void Breakpoint_Step_Pause_And_ToCompletion_Hold_And_Release_A_Real_Run()
        {
            // TestCommands.ListOfVariables is reached statically, so the variable names get a
            // random suffix that earlier runs cannot have set.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p><input type='text' name='q' id='qid'/></body></html>"))
            using (var run = new ScriptRun())
            using (TestDebug form = Open(run, pages.Url, "TextBox?Type|q:typed", "Variable?Set|a" + id + ":1",
                "Variable?Set|b" + id + ":2", "WaitUntil?Time|3000", "Variable?Set|c" + id + ":3", "Assert?PageContains|Hello"))
            {
                try
                {
                    // A breakpoint on line 2 (clicking its marker), elements captured.
                    var marker = Find<Label>(form, "Line_BP_2");
                    // The breakpoint marker's click handler is private, so reflection calls it as
                    // a click on the "Line_BP_2" label would.
                    typeof(TestDebug).GetMethod("lblTitle_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { marker, EventArgs.Empty });
                    Assert.Equal("●", marker.Text);
                    Find<CheckBox>(form, "chkCaptureElements").Checked = true;

                    // button1 starts the run (Execute).
                    Find<Button>(form, "button1").PerformClick();
                    WaitFor(() => Highlighted(form, 2) && Find<Button>(form, "btnStepNext").Enabled);
                    StaysPausedOn(form, 2, "b" + id);

                    // The tree: the page as typed into, and one node per element.
                    var tree = Find<TreeView>(form, "treeView1");
                    Assert.Contains("value=\"typed\"", tree.Nodes["BrowserObject"].Nodes[0].Text);
                    var elements = tree.Nodes["BrowserObject3"].Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                    Assert.Contains(elements, e => e.StartsWith("INPUT Type:text Name:q, ID:qid"));
                    // Each element node names one element, so " Type:" appears exactly once in its
                    // text.
                    Assert.All(elements, e => Assert.Single(Regex.Matches(e, " Type:").Cast<Match>()));
                    Assert.Contains(tree.Nodes["BrowserObjectTestLine"].Nodes.Cast<TreeNode>(), n => n.Text.StartsWith("Parameters : ") && n.Text.Contains("a" + id));
                    Assert.Contains(tree.Nodes["BrowserObjectTestLine"].Nodes.Cast<TreeNode>(), n => n.Text == "Number : 2");

                    // Step runs on; Pause, pressed while line 4 runs, holds the run after it.
                    Find<Button>(form, "btnStepNext").PerformClick();
                    WaitFor(() => Highlighted(form, 3) && Find<Button>(form, "btnPause").Enabled);
                    Find<Button>(form, "btnPause").PerformClick();
                    WaitFor(() => Highlighted(form, 4));
                    StaysPausedOn(form, 4, "c" + id);

                    // To completion runs to the end and the window gives the verdict.
                    Find<Button>(form, "button2").PerformClick();
                    WaitFor(() => _boxes.Texts.Count > 0);
                    // Exactly one box appears, and all six lines passing gives the text
                    // "Completed.Success".
                    Assert.Equal(new[] { "Completed.Success" }, _boxes.Texts);

                    // A second Execute stops at the breakpoint again.
                    WaitFor(() => Find<Button>(form, "button1").Enabled);
                    Find<Button>(form, "button1").PerformClick();
                    WaitFor(() => Highlighted(form, 2) && Find<Button>(form, "btnStepNext").Enabled);
                    Find<Button>(form, "button2").PerformClick();
                    WaitFor(() => _boxes.Texts.Count > 1);
                }
                finally
                {
                    // If an assertion fails while the run is paused, this releases it so the run's
                    // thread can finish.
                    TestCommands.OnResume();
                }
            }
        }

        /// <summary>
        /// The first command fails or is unknown, and Assert.Single shows the window reports it in
        /// one verdict box. StartsWith is used because the box text goes on past the quoted line
        /// message.
        /// </summary>
        [Theory]
        [InlineData("Completed.FAILED:\nThe page does not contain nowhere", "Assert?PageContains|Nowhere", "Assert?PageContains|Hello")]
        [InlineData("Completed.ERROR:\nCritical error:System.Exception: The Command (Bogus) is not recognized.", "Bogus?Do|it", "Assert?PageContains|Hello")]
        public void The_Verdict_Is_FAILED_Or_ERROR_With_The_Line_Message(string verdict, params string[] commands)
        {
            using (var pages = new PageServer().Page("/", "<html><body><p>Hello</p></body></html>"))
            using (var run = new ScriptRun())
            using (TestDebug form = Open(run, pages.Url, commands))
            {
                Find<Button>(form, "button1").PerformClick();
                WaitFor(() => _boxes.Texts.Count > 0);
                Assert.StartsWith(verdict, Assert.Single(_boxes.Texts));
            }
        }
    }
}
