using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Support
{
    /// <summary>
    /// Chromium refuses to run as root without --no-sandbox, which the product's ChromeBrowser
    /// does not pass. When the tests run as root, a chromedriver placed first on PATH runs
    /// Debian's /usr/bin/chromedriver (and so Chromium) as the unprivileged user webautotest,
    /// created if missing. Chromium draws on the DISPLAY in force (test.sh starts Xvfb).
    /// </summary>
    public static class Chromium
    {
        public const string User = "webautotest";

        public static void UseUnprivilegedDriver()
        {
            if (Run("id", "-u") != "0")
                return;
            if (Run("id", "-u " + User) == "")
                Run("useradd", "-m " + User);
            string folder = Path.Combine(Path.GetTempPath(), "webauto-chromedriver");
            Directory.CreateDirectory(folder);
            string driver = Path.Combine(folder, "chromedriver");
            File.WriteAllText(driver, "#!/bin/sh\nexec runuser -u " + User + " -- /usr/bin/chromedriver \"$@\"\n");
            Run("chmod", "755 " + driver);
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(folder + ":"))
                Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        }

        /// <summary>Ends whatever the test user still runs (a browser left by a failed test).</summary>
        public static void EndUserProcesses()
        {
            if (Run("id", "-u") == "0")
                Run("pkill", "-KILL -u " + User);
        }

        private static string Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return process.ExitCode == 0 ? output : "";
            }
        }
    }
}
