using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebAutomation;

namespace Tests.Support
{
    using WebAuto = WebAutomation.WebAuto;

    /// <summary>
    /// Writes a WebAuto script file in its own temporary folder (which also holds the results
    /// folder and serves as the test repo) and runs it the way the console program does:
    /// <c>new WebAuto(path)</c>, <c>RunTest(...)</c> with the configured exception rules, then
    /// waits for the run. Results are read from the run's TestResults and the results files.
    /// </summary>
    public sealed class ScriptRun : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "webauto-" + Guid.NewGuid().ToString("N"));
        public string ResultsFolder => Path.Combine(Folder, "results");
        public string ScriptPath { get; private set; }
        public WebAuto Engine { get; private set; }

        /// <summary>TestResults as handed to the run-complete callback.</summary>
        public Dictionary<WebAuto.TestData, Dictionary<int, List<TestLineResult>>> Results { get; private set; }

        /// <summary>The results folder exists beforehand, as a user's does.</summary>
        public ScriptRun()
        {
            Directory.CreateDirectory(ResultsFolder);
        }

        /// <summary>
        /// The header line: Browser?Data|browser,name,file,description,start url,results folder,
        /// repo folder,db connection,end-or-fail url,iterations,excel file,record video.
        /// </summary>
        public string Header(string browser, string startUrl, string name = "EngineTest", int iterations = 1,
            string excel = "", bool recordVideo = false, string db = "", string endUrl = "")
        {
            return "Browser?Data|" + string.Join(",", browser, name, name, "A test", startUrl, ResultsFolder, Folder,
                db, endUrl, iterations, excel, recordVideo.ToString().ToLower());
        }

        /// <summary>Writes a script file in Folder, one line per command, each ending with '>'.</summary>
        public string Write(string fileName, string header, params string[] commands)
        {
            string path = Path.Combine(Folder, fileName);
            File.WriteAllLines(path, new[] { header }.Concat(commands).Select(line => line + ">"));
            return path;
        }

        /// <summary>Writes test.txt and runs it.</summary>
        public ScriptRun Run(string header, params string[] commands)
        {
            return RunFile(Write("test.txt", header, commands));
        }

        /// <summary>Runs a script file (or folder, comma list or script text) and waits for it.</summary>
        public ScriptRun RunFile(string scriptPathOrText, WebAuto.TestConfiguration configuration = null)
        {
            ScriptPath = scriptPathOrText;
            Engine = new WebAuto(scriptPathOrText, configuration);
            var thread = Engine.RunTest(null, (results, t) => Results = results, null, null, false, null,
                WebAutoUtils.General.GetExceptionRules());
            if (!thread.Join(TimeSpan.FromMinutes(4)))
                throw new TimeoutException("The script run did not end in 4 minutes.");
            return this;
        }

        /// <summary>Every recorded line of every pass (pass keys above -1), in pass order.</summary>
        public List<TestLineResult> Lines =>
            Results.Values.SelectMany(passes => passes.Where(p => p.Key > -1).OrderBy(p => p.Key))
                .SelectMany(p => p.Value).ToList();

        /// <summary>The folder of each pass (results\ticks_pass, or ..._Failed), oldest first.</summary>
        public string[] PassFolders => Directory.Exists(ResultsFolder)
            ? Directory.GetDirectories(ResultsFolder).OrderBy(d => d, StringComparer.Ordinal).ToArray()
            : new string[0];

        /// <summary>All results files (*.txt) under the results folder.</summary>
        public string[] ResultFiles => Directory.Exists(ResultsFolder)
            ? Directory.GetFiles(ResultsFolder, "*.txt", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray()
            : new string[0];

        /// <summary>Text of every results file, joined.</summary>
        public string ResultText => string.Join("\n", ResultFiles.Select(File.ReadAllText));

        /// <summary>Messages of every line, for assertion failure output.</summary>
        public override string ToString() =>
            string.Join("\n", Lines.Select(l => l.LineCommand + "(" + l.LineParameter + ") " + l.LinePassed + " " + l.LineMessage));

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
