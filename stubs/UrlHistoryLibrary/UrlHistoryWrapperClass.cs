// Stand-in for IE's URL history library (UrlHistoryLibrary). Internet Explorer is not on this
// machine: the WatiN stand-in's IE appends each URL it visits to one history file, and this
// wrapper reads that file back, one URL a line.
using System;
using System.Collections;
using System.IO;

namespace UrlHistoryLibrary
{
    /// <summary>The one history file both stand-ins use (WEBAUTO_URL_HISTORY overrides it).</summary>
    public static class UrlHistoryFile
    {
        public static string Path
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("WEBAUTO_URL_HISTORY");
                if (!string.IsNullOrEmpty(path)) return path;
                return System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    "WebAuto", "UrlHistory.txt");
            }
        }

        public static void Append(string url)
        {
            string path = Path;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.AppendAllText(path, url + Environment.NewLine);
        }
    }

    public class UrlHistoryWrapperClass
    {
        public STATURLEnumerator GetEnumerator()
        {
            return new STATURLEnumerator();
        }

        public class STATURLEnumerator
        {
            /// <summary>Fills the list with the recorded URLs; no file gives an empty list.</summary>
            public void GetUrlHistory(IList list)
            {
                string path = UrlHistoryFile.Path;
                if (!File.Exists(path)) return;
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.Trim().Length > 0) list.Add(line.Trim());
                }
            }
        }
    }
}
