using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Support;
using WebAutomation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each script command run through WebAuto on the IE stand-in against pages served on
    /// 127.0.0.1, its results read from TestResults and the results files.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Every control has an id, name or value that some command looks up. Submitting posts to
        /// /echo, whose fields the tests read back through Server.Echoed.
        /// </summary>
        public const string FormPage = @"<html><body><h1>Shop form</h1>
<form id='shop' action='/echo' method='post'>
<input type='text' name='q' id='qid' />
<input type='text' name='code' id='code' />
<input type='text' name='city' id='city' />
<input type='text' name='town' id='town' />
<input type='checkbox' id='news' name='news' value='yes' />
<input type='checkbox' id='terms' name='terms' value='agree' />
<input type='radio' name='size' value='small' checked='checked' />
<input type='radio' name='size' value='large' />
<select id='colour' name='colour'><option value='red'>Red</option><option value='Blue'>Blue</option></select>
<input type='submit' id='go' name='go' value='Send' />
</form>
<a id='next' href='/next.html'>Next</a> <a href='/one.html'>More</a> <a href='/two.html'>More</a>
<div id='box' class='panel' style='display:inline'>Box</div>
</body></html>";

        /// <summary>
        /// f1.html and f2.html both hold a link with id 'dup' but to different pages, so the frame
        /// test can tell which frame's link was clicked.
        /// </summary>
        protected readonly PageServer Server = new PageServer()
            .Page("form.html", FormPage)
            .Page("next.html", "<html><body>Next page</body></html>")
            .Page("one.html", "<html><body>Page one</body></html>")
            .Page("two.html", "<html><body>Page two</body></html>")
            .Page("framed.html", "<html><body><h1>Top text</h1><iframe src='/f1.html'></iframe><iframe src='/f2.html'></iframe></body></html>")
            .Page("f1.html", "<html><body>Frame one <a id='dup' href='/one.html'>Go</a></body></html>")
            .Page("f2.html", "<html><body>Frame two <a id='dup' href='/two.html'>Go</a></body></html>")
            .Page("frameform.html", "<html><body><form action='/echo' method='post'><input type='text' name='q'/><input type='submit' id='go' value='Send'/></form><iframe src='/f1.html'></iframe></body></html>");
        protected readonly ScriptRun Run = new ScriptRun();

        public void Dispose()
        {
            Server.Dispose();
            Run.Dispose();
        }

        /// <summary>
        /// Starts each script on form.html with the ie browser.
        /// </summary>
        private ScriptRun Ie(params string[] commands) => Run.Run(Run.Header("ie", Server.At("form.html")), commands);

        /// <summary>
        /// Requires the exact line count, so a run that stops early or adds lines fails too. No
        /// line may be a framework error.
        /// </summary>
        private static void AllPassed(ScriptRun run, int lines)
        {
            Assert.True(run.Lines.Count == lines && run.Lines.All(l => l.LinePassed && !l.IsFrameworkError), run.ToString());
        }

        [Fact]
        public void Browser_Data_Redirect_Refresh()
        {
            // Redirect and Refresh each request two.html, giving three requests in all after the
            // start page.
            Ie("Browser?Redirect|" + Server.At("two.html"), "Browser?Refresh", "Assert?PageContains|Page two");

            AllPassed(Run, 4);
            Assert.Equal("Open browser", Run.Lines[0].LineCommand);
            Assert.Equal(new[] { "/form.html", "/two.html", "/two.html" }, Server.Requests.ToArray());
        }

        [Fact]
        public void TextBox_Type_Value_Excel_Random_And_KeyPressEnter()
        {
            string csv = Path.Combine(Run.Folder, "data.csv");
            File.WriteAllText(csv, "name,town\nAnn,Paris\n");
            // The header's excel file supplies the row. Excel[1] is column 1 of the first data
            // row, so town gets "Paris". TextBox?KeyPressEnter on q submits the form.
            Run.Run(Run.Header("ie", Server.At("form.html"), excel: csv),
                "TextBox?Type|qid:hello", "TextBox?Type|code:Random(PRE+drawn)", "TextBox?Type|city:Variable[drawn]",
                "TextBox?Type|town:Excel[1]", "TextBox?KeyPressEnter|q");

            AllPassed(Run, 6);
            var posted = Server.Echoed;
            Assert.Equal(new[] { "hello", "Paris" }, new[] { posted["q"], posted["town"] });
            // Random(PRE+drawn) types a 4 to 7 digit number and keeps PRE plus that number in the
            // variable drawn, which city then types.
            Assert.Matches("^[0-9]{4,7}$", posted["code"]);
            Assert.Equal("PRE" + posted["code"], posted["city"]);
        }

        [Fact]
        public void Button_MouseDown_MouseUp_Click_And_Missing()
        {
            // Buttons are found by id (go) or by value (Send). After Click the page is the echo
            // page, so the last Click|go is expected to fail.
            Ie("Button?MouseDown|go", "Button?MouseUp|Send", "Button?Click|go", "Assert?PageContains|Echo", "Button?Click|go");

            Assert.True(Run.Lines.Take(5).All(l => l.LinePassed), Run.ToString());
            Assert.Equal("Send", Server.Echoed["go"]);
            Assert.False(Run.Lines[5].LinePassed);
            Assert.Equal("Could not find Button :go", Run.Lines[5].LineMessage);
        }

        [Fact]
        public void WaitUntil_Time_PageLoads_Buttons_And_DivVisible()
        {
            Ie("WaitUntil?Time|WaitUntil300", "WaitUntil?PageLoads|now", "WaitUntil?ButtonIdExists|go",
                "WaitUntil?ButtonValueExists|Send", "WaitUntil?ButtonNameExists|go", "WaitUntil?DivVisible|box",
                "WaitUntil?DivVisible|nowhere");

            Assert.True(Run.Lines.Take(7).All(l => l.LinePassed), Run.ToString());
            // Lines[1] is the first WaitUntil line, and the test expects it to take at least 300
            // ms.
            Assert.True((Run.Lines[1].EndTime - Run.Lines[1].StartTime).TotalMilliseconds >= 300);
            // Lines[7] is the DivVisible lookup of an id the page lacks.
            Assert.False(Run.Lines[7].LinePassed);
            Assert.Equal("Could not find Div:nowhere", Run.Lines[7].LineMessage);
        }

        [Fact]
        public void Element_Exists_SelectValue_CheckBoxes_Radio_Click()
        {
            // Element?Exists finds the div by its class "panel". SelectValue "blue" picks the
            // option whose value is "Blue", so the match ignores case, as the posted colour shows.
            Ie("Element?Exists|panel", "Element?SelectValue|colour:blue", "Element?CheckBoxValue|yes:true",
                "Element?CheckBoxId|terms:on", "Element?RadioValue|size:large", "Button?Click|go",
                "Browser?Redirect|" + Server.At("form.html"), "Element?Click|next", "Assert?PageContains|Next page",
                "Element?Exists|nothing");

            Assert.True(Run.Lines.Take(10).All(l => l.LinePassed), Run.ToString());
            var posted = Server.Echoed;
            Assert.Equal(new[] { "Blue", "yes", "agree", "large" }, new[] { posted["colour"], posted["news"], posted["terms"], posted["size"] });
            // Lines[10] is the last command, Element?Exists for an absent name.
            Assert.Equal("Could not find element :nothing", Run.Lines[10].LineMessage);
        }

        [Fact]
        public void Link_Click_And_ClickText()
        {
            // ClickText "more" with index 2 matches both More links regardless of case and follows
            // the second, to two.html. On page two no link says More, so the last line fails.
            Ie("Link?Click|next", "Assert?PageContains|Next page", "Browser?Redirect|" + Server.At("form.html"),
                "Link?ClickText|more|2", "Assert?PageContains|Page two", "Link?ClickText|More|1");

            Assert.True(Run.Lines.Take(6).All(l => l.LinePassed), Run.ToString());
            Assert.Equal("Could not find link with text :More", Run.Lines[6].LineMessage);
        }

        [Fact]
        public void Picture_Capture_Writes_The_Jpeg()
        {
            // The image lands in the run's only pass folder as shot.jpg. FF D8 is the JPEG
            // start-of-image marker.
            Ie("Picture?Capture|shot|80");

            AllPassed(Run, 2);
            byte[] image = File.ReadAllBytes(Path.Combine(Run.PassFolders.Single(), "shot.jpg"));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.Take(2).ToArray());
        }

        [Fact]
        public void Variable_Set_Then_Used_In_Later_Lines()
        {
            Ie("Variable?Set|town:Paris", "TextBox?Type|q:Variable[town]", "Assert?AreEqual|Variable[town]:Paris",
                "Variable?Set|site1:http://shop.example/a", "TextBox?Type|city:Variable[site1]", "TextBox?Type|town:10:45", "Button?Click|go");

            // Seven commands plus the opening line make eight.
            AllPassed(Run, 8);
            // Values keep their colons, and a name may end in digits.
            var posted = Server.Echoed;
            Assert.Equal(new[] { "Paris", "http://shop.example/a", "10:45" }, new[] { posted["q"], posted["city"], posted["town"] });
        }

        [Fact]
        public void Assert_SubCommands_And_A_Failed_Pass()
        {
            // PageContains ignores case here, since "shop FORM" matches "Shop form". The last
            // AreEqual is the only failing line.
            Ie("Assert?AreEqual|same:same", "Assert?AreeNotEqual|one:two", "Assert?PageContains|shop FORM",
                "Assert?PageNotContains|Checkout", "Assert?FileExists|" + Path.Combine(Run.Folder, "test.txt"), "Assert?AreEqual|one:two");

            Assert.True(Run.Lines.Take(6).All(l => l.LinePassed), Run.ToString());
            Assert.False(Run.Lines[6].LinePassed);
            Assert.Equal("one does not equal two", Run.Lines[6].LineMessage);
            // One failed line puts the suffix _Failed on the pass folder and "Test FAILED" in the
            // results.
            Assert.EndsWith("_Failed", Run.PassFolders.Single());
            Assert.Contains("Test FAILED", Run.ResultText);
        }

        [Fact]
        public void Script_Exec_To_True_And_To_False()
        {
            // Each Script??Exec line runs the bracketed steps inside the if and passes when the
            // script returns true.
            Ie("Script??Exec~if (Assert?PageContains|Shop) then return true else return false end if",
                "Script??Exec~if ('Assert?PageContains|Shop') then return true else return false end if",
                "Script??Exec~if (Assert?PageContains|Shop) and (Assert?PageContains|Shop) then return true else return false end if",
                "Script??Exec~if (Assert?PageContains|Absent) then return true else return false end if");

            // A quoted step and a step written twice are run like any other.
            Assert.True(Run.Lines.Skip(1).Take(3).All(l => l.LinePassed), Run.ToString());
            Assert.False(Run.Lines[4].LinePassed);
            // A condition that is false fails the line without being a framework error.
            Assert.False(Run.Lines[4].IsFrameworkError);
        }

        [Fact]
        public void App_Run_Starts_The_Program()
        {
            string made = Path.Combine(Run.Folder, "app-ran.txt");
            // '#' separates the program from its argument. touch runs on its own, so the check
            // below polls up to 5 seconds (50 × 100 ms).
            Ie("App?Run|/usr/bin/touch#" + made, "App?Run|/no/such/program");

            Assert.True(Run.Lines[1].LinePassed, Run.ToString());
            for (int i = 0; i < 50 && !File.Exists(made); i++) Thread.Sleep(100);
            Assert.True(File.Exists(made));
            // A program that does not exist is a framework error, not a failed check.
            Assert.True(Run.Lines[2].IsFrameworkError);
        }

        [Fact]
        public void Test_Exec_Internal_Runs_The_Nested_Script()
        {
            // The nested script has its own name and start page. Its results file is prefixed
            // "Inner_".
            string inner = Run.Write("inner.txt", Run.Header("ie", Server.At("one.html"), "Inner"), "Assert?PageContains|Page one");
            Ie("Test?Exec|Internal|" + inner);

            AllPassed(Run, 2);
            Assert.Contains("/one.html", Server.Requests);
            Assert.Contains(Run.ResultFiles, f => Path.GetFileName(f).StartsWith("Inner_") && File.ReadAllText(f).Contains("Test PASSED"));
        }

        [Fact]
        public void IO_FileCopy_And_FileMove()
        {
            string source = Path.Combine(Run.Folder, "a.txt"), copies = Path.Combine(Run.Folder, "copies"), moved = Path.Combine(Run.Folder, "moved");
            File.WriteAllText(source, "data");
            Directory.CreateDirectory(copies);
            Directory.CreateDirectory(moved);
            // The copy runs first, so the move still finds a.txt in the run folder.
            Ie("IO?FileCopy|" + source + "|" + copies, "IO?FileMove|" + source + "|" + moved);

            AllPassed(Run, 3);
            Assert.Equal("data", File.ReadAllText(Path.Combine(copies, "a.txt")));
            Assert.True(File.Exists(Path.Combine(moved, "a.txt")) && !File.Exists(source));
        }

        [Fact]
        public void EndTest_End_Passes_And_Is_Recorded()
        {
            Ie("EndTest?End|now");

            AllPassed(Run, 2);
            // The results line lists the command, its argument, two empty fields and the pass
            // flag.
            Assert.Contains("End : now :  :  : True", Run.ResultText);
            Assert.Contains("Test PASSED", Run.ResultText);
        }

        [Fact]
        public void Excel_Script_Runs_One_Pass_Per_Row_Each_With_Its_Results_File()
        {
            // A header row and three data rows give three passes. Excel[0] types each name and
            // posts it.
            string xlsx = Path.Combine(Run.Folder, "rows.csv");
            File.WriteAllText(xlsx, "name\nAnn\nAnna\nBob\n");
            Run.Run(Run.Header("ie", Server.At("form.html"), excel: xlsx),
                "TextBox?Type|q:Excel[0]", "Button?Click|go", "Assert?PageContains|Ann", "EndTest?End|row");

            Assert.Equal(new[] { "Ann", "Anna", "Bob" }, Server.Echoes.Select(e => e["q"]).ToArray());
            string[] folders = Run.PassFolders;
            Assert.Equal(3, folders.Length);
            // Only Bob's echo lacks "Ann", so exactly one pass fails. The checks pick the passed
            // folder ending _1 and the failed one ending _2_Failed.
            Assert.Contains("Test PASSED", File.ReadAllText(Directory.GetFiles(folders.Single(f => f.EndsWith("_1")), "*.txt").Single()));
            Assert.Contains("Test FAILED", File.ReadAllText(Directory.GetFiles(folders.Single(f => f.EndsWith("_2_Failed")), "*.txt").Single()));
        }

        [Fact]
        public void Record_Video_Leaves_VideoRecording_Avi_In_Each_Pass()
        {
            // Two iterations of one command give 4 lines (opening plus wait, twice). The 2-second
            // wait gives each recording some length.
            Run.Run(Run.Header("ie", Server.At("form.html"), iterations: 2, recordVideo: true), "WaitUntil?Time|2000");

            AllPassed(Run, 4);
            Assert.Equal(2, Run.PassFolders.Length);
            Assert.All(Run.PassFolders, folder =>
            {
                var video = new FileInfo(Path.Combine(folder, "VideoRecording.avi"));
                Assert.True(video.Exists && video.Length > 0, folder);
            });
        }

        [Fact]
        public void Configured_Iterations_Apply_When_The_Script_Sets_None()
        {
            // Iterations 0 in the header leaves the count to DefaultIterations, so 2 passes and 4
            // lines.
            Run.RunFile(Run.Write("test.txt", Run.Header("ie", Server.At("form.html"), iterations: 0), "Assert?PageContains|Box"),
                new WebAutomation.WebAuto.TestConfiguration { DefaultIterations = 2 });

            AllPassed(Run, 4);
            Assert.Equal(2, Run.PassFolders.Length);
        }

        [Fact]
        public void Frames_Are_Read_With_The_Page_And_A_Link_Click_Takes_The_First_Frames_Link()
        {
            string framed = Server.At("framed.html");
            // The page text includes frame text, and Link?Click on the duplicated id follows the
            // first frame's link only.
            Run.Run(Run.Header("ie", framed), "Assert?PageContains|Top text", "Assert?PageContains|Frame one", "Link?Click|dup");

            AllPassed(Run, 4);
            Assert.Contains("/one.html", Server.Requests);
            Assert.DoesNotContain("/two.html", Server.Requests);

            // Since frame text counts as page text, PageNotContains "Frame one" fails.
            Run.Run(Run.Header("ie", framed), "Assert?PageNotContains|Frame one");
            Assert.False(Run.Lines[1].LinePassed, Run.ToString());
        }

        [Fact]
        public void Chrome_Script_Runs_In_Chromium()
        {
            // A click that leaves the page returns before the next page loads; scripts wait.
            const string Wait = "WaitUntil?Time|500";
            // The finally block ends the browser processes even when the run throws.
            Chromium.UseUnprivilegedDriver();
            try
            {
                string form = Server.At("form.html");
                Run.Run(Run.Header("chrome", form),
                    "TextBox?Type|q:hello", "Element?CheckBoxId|terms:on", "Element?SelectValue|colour:blue",
                    "Picture?Capture|page", "Button?MouseDown|go", "Button?MouseUp|go", Wait,
                    "Assert?PageContains|hello", "Browser?Redirect|" + form, "Button?Click|go", Wait,
                    "Browser?Redirect|" + form, "TextBox?KeyPressEnter|q", Wait,
                    "Browser?Redirect|" + form, "Element?Click|next", Wait, "Assert?PageContains|Next page",
                    "Browser?Redirect|" + form, "Link?ClickText|more|2", Wait, "Assert?PageContains|Page two",
                    // A lookup after one that found its element in a frame searches the page again.
                    "Browser?Redirect|" + Server.At("frameform.html"), "Element?Exists|dup", "TextBox?Type|q:framed", "Button?Click|go", Wait,
                    "EndTest?End|now");
            }
            finally
            {
                Chromium.EndUserProcesses();
            }

            // Twenty-eight commands plus the opening line make 29.
            AllPassed(Run, 29);
            var posted = Server.Echoes.First();
            Assert.Equal(new[] { "hello", "agree", "Blue" }, new[] { posted["q"], posted["terms"], posted["colour"] });
            // The form is posted by the MouseDown/MouseUp pair, the Click, the Enter key and the
            // frame page's button, which makes four echoes. The first echo carries the typed,
            // checked and selected values.
            Assert.Equal(4, Server.Echoes.Count);
            // The last post comes from frameform.html, whose q was typed after a lookup that found
            // dup in a frame.
            Assert.Equal("framed", Server.Echoed["q"]);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(Run.PassFolders.Single(), "page.jpg")).Take(2).ToArray());
            Assert.Contains("Test PASSED", Run.ResultText);
        }

        [Theory]
        [InlineData("ie", "http://www.live-shop.com", "", "The Start URL (http://www.live-shop.com) is not allowed.")]
        [InlineData("", "{form}", "", "The browser type has not been specified in either the test file or the config file.")]
        [InlineData("ie", "{form}", "Bogus?Do|it", "The Command (Bogus) is not recognized.")]
        [InlineData("safari", "{form}", "", "Safari is currently not supported in this version.")]
        public void Refused_Runs_End_As_Framework_Errors(string browser, string startUrl, string command, string message)
        {
            // The command may be empty. Either way the run's last line carries the refusal.
            Run.Run(Run.Header(browser, startUrl.Replace("{form}", Server.At("form.html"))), command);

            var error = Run.Lines.Last();
            Assert.True(error.IsFrameworkError && !error.LinePassed, Run.ToString());
            Assert.Contains(message, error.LineMessage);
        }

        [Fact]
        public void A_Refused_Test_Files_Its_Own_Error_And_Leaves_The_Test_Before_It_Passed()
        {
            string ok = Run.Write("ok.txt", Run.Header("ie", Server.At("form.html"), "Ok"), "Assert?PageContains|Box");
            string saf = Run.Write("saf.txt", Run.Header("safari", Server.At("form.html"), "Saf"));
            string ok2 = Run.Write("ok2.txt", Run.Header("ie", Server.At("form.html"), "Ok2"), "Assert?PageContains|Box");

            // A comma-separated list runs the three test files in order.
            Run.RunFile(ok + "," + saf + "," + ok2);

            // Flattens every line result recorded under one test file name.
            List<TestLineResult> LinesOf(string test) =>
                Run.Results.Where(t => t.Key.TestFileName == test).SelectMany(t => t.Value.Values).SelectMany(l => l).ToList();
            var okLines = LinesOf("Ok");
            Assert.True(okLines.Count == 2 && okLines.All(l => l.LinePassed && !l.IsFrameworkError), Run.ToString());
            var error = LinesOf("Saf").Single();
            Assert.Contains("Safari is currently not supported", error.LineMessage);
            // The results file of the test after it lists that test's own lines and verdict.
            string ok2Results = File.ReadAllText(Run.ResultFiles.Single(f => Path.GetFileName(f).StartsWith("Ok2_")));
            Assert.Contains("Test PASSED", ok2Results);
            // The Ok2 results file holds none of the refused test's message.
            Assert.DoesNotContain("Safari", ok2Results);
        }

        [Fact]
        public void A_Refused_Run_Opens_Its_End_Url_Only_When_The_Rules_Allow_It()
        {
            // IExplore.exe, which the engine starts with the end URL, notes the address it gets.
            string bin = Path.Combine(Run.Folder, "bin"), opened = Path.Combine(Run.Folder, "opened.txt"), path = Environment.GetEnvironmentVariable("PATH");
            // A shell script named IExplore.exe appends its first argument to opened.txt. Putting
            // its folder first on PATH makes the engine start it.
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "IExplore.exe"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "IExplore.exe")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                // The start URL is refused in each of the last two; the end URL only in the first.
                string ok = Run.Write("ok.txt", Run.Header("ie", Server.At("form.html"), "Ok"), "Assert?PageContains|Box");
                string refused = Run.Write("end.txt", Run.Header("ie", "http://www.live-shop.com", "End", endUrl: "http://www.live-shop.com/Checkout"));
                string allowed = Run.Write("other.txt", Run.Header("ie", "http://www.live-shop.com", "Other", endUrl: Server.At("next.html")));
                Run.RunFile(ok + "," + refused + "," + allowed);
            }
            finally
            {
                // PATH is restored even if the run throws.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // The launched script runs separately, so the test polls for next.html. It then waits
            // 500 ms more so that a later, unexpected write would also be seen.
            for (int i = 0; i < 50 && !(File.Exists(opened) && File.ReadAllText(opened).Contains("next.html")); i++) Thread.Sleep(100);
            Thread.Sleep(500);
            // Exactly one address is logged: the allowed end URL of the third test. The refused
            // end URL of the second is never opened.
            Assert.Equal(new[] { Server.At("next.html") }, File.ReadAllLines(opened));
        }

        [Fact]
        public void LinkFinder_Lists_A_Pages_Links_To_A_Domain()
        {
            // Server.Page adds a page after construction. Two absolute links go to the domain in
            // different case and scheme, and one is relative.
            Server.Page("links.html", "<html><body><a href='http://Example.com/a' id='x'>A</a> <a href='/local'>L</a> <a href='https://example.com/b'>B</a></body></html>");

            // The domain match ignores case and accepts both http and https, while the relative
            // link is left out, as the expected "A", "B" shows.
            var links = new LinkFinderClass().FindLinksToDomainOnWebPage(Server.At("links.html"), "example.COM").ToList();

            Assert.Equal(new[] { "A", "B" }, links.Select(l => l.InnerText).ToArray());
            // Each found link keeps its attributes, here the first link's id.
            Assert.Equal("x", links[0].Attributes["id"]);
        }
    }
}
