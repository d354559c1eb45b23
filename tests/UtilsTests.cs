/*
 * Tests three utility areas against real inputs. Exception rules are read from the test App.config
 * or built in code, then probed with allowed and rejected values. Mail reports are sent to a
 * one-message SMTP listener on the loopback port that the config points SmtpClient at; one test
 * repeats the sends in a second app domain whose config copy turns mail off. The URL-history test
 * swaps out the history file and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WebAutoUtils;
using Xunit;

namespace Tests
{
    public class ExceptionRulesTests
    {
        [Fact]
        public void RulesFromAppSettingsAnswerEachCheck()
        {
            // tests/App.config: DbConnectionNotAllowed is a comma list, the others single values.
            ITestDataExceptionRules rules = General.GetExceptionRules();

            // The config is expected to yield exactly four rules; the start-URL rule's value is
            // checked as one whole string, not split.
            Assert.Equal(4, rules.ListOfExceptionRules.Count);
            Assert.Equal("http://www.live-shop.com", rules.ListOfExceptionRules
                .Single(r => r.RuleName == TestDataExceptionRules.ExceptionRuleName.TestStartURL).NotAllowedValue);

            // A comma list compares each entry with spaces and hyphens removed, without case.
            Assert.False(rules.IsDataConnectionAllowed("DataSource=livesql;InitialCatalog=SALES"));
            // Leading and trailing spaces and a hyphen must not let a listed connection through.
            Assert.False(rules.IsDataConnectionAllowed(" server=prod-01 "));
            Assert.True(rules.IsDataConnectionAllowed("Data Source=127.0.0.1;Initial Catalog=Sales"));

            // A single value is compared whole, trimmed and without case: hyphens count.
            Assert.False(rules.IsStartURLAllowed(" HTTP://WWW.LIVE-SHOP.COM "));
            // With the hyphen dropped the URL no longer equals the single configured value, so it
            // passes.
            Assert.True(rules.IsStartURLAllowed("http://www.liveshop.com"));
            // The end/fail check rejects a page under the site while the bare site URL passes, so
            // the two URL rules are checked against different values.
            Assert.False(rules.IsEndOrFailURLAllowed("http://www.live-shop.com/Checkout"));
            Assert.True(rules.IsEndOrFailURLAllowed("http://www.live-shop.com"));
            Assert.False(rules.IsExcelFileAllowed("LIVE.xlsx"));
            Assert.True(rules.IsExcelFileAllowed("test.xlsx"));

            // Null or empty input is always allowed.
            Assert.True(rules.IsDataConnectionAllowed(null));
            Assert.True(rules.IsStartURLAllowed(""));
            Assert.True(rules.IsEndOrFailURLAllowed(null));
            Assert.True(rules.IsExcelFileAllowed(""));
        }

        [Fact]
        public void ListFormsStripSpacesAndHyphensAndMissingRulesAllowAll()
        {
            // Rules built in code skip App.config entirely; leaving out an end-URL rule is what
            // the last assertion relies on.
            var rules = new TestDataExceptionRules
            {
                ListOfExceptionRules = new List<TestDataExceptionRules.DataExceptionRules>
                {
                    new TestDataExceptionRules.DataExceptionRules { RuleName = TestDataExceptionRules.ExceptionRuleName.TestStartURL, NotAllowedValue = "http://a.com, http://live-shop.com" },
                    new TestDataExceptionRules.DataExceptionRules { RuleName = TestDataExceptionRules.ExceptionRuleName.TestExcelFile, NotAllowedValue = "a.xlsx, B-1.XLSX" },
                    new TestDataExceptionRules.DataExceptionRules { RuleName = TestDataExceptionRules.ExceptionRuleName.DatabaseConnectionString, NotAllowedValue = "Data Source=prod,1433;Initial Catalog=Sales, Data Source=backup" },
                }
            };

            // The hyphen-free URL still hits the listed value once hyphens are stripped from both
            // sides.
            Assert.False(rules.IsStartURLAllowed("http://liveshop.com"));
            // Case is ignored, so the lower-case name matches the listed name.
            Assert.False(rules.IsExcelFileAllowed("b-1.xlsx"));
            // The Excel list keeps hyphens, unlike the URL and connection lists.
            Assert.True(rules.IsExcelFileAllowed("b1.xlsx"));
            // A listed connection may hold a comma itself (a server with its port).
            Assert.False(rules.IsDataConnectionAllowed("Data Source=prod,1433;Initial Catalog=Sales"));
            // The entry after the comma that follows the port is still read as its own connection.
            Assert.False(rules.IsDataConnectionAllowed("Data Source=backup"));
            // An unlisted source passes even though it shares no text with the listed ones.
            Assert.True(rules.IsDataConnectionAllowed("Data Source=LIVESQL"));
            // No rule for end URLs: everything passes.
            Assert.True(rules.IsEndOrFailURLAllowed("http://a.com"));
        }
    }

    public class EmailTests
    {
        /// <summary>A one-message SMTP server on 127.0.0.1:2525 (the port tests/App.config gives SmtpClient).</summary>
        sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// The fixed port means only one sink may exist at a time; starting a second listener
            /// while one is bound throws a SocketException.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 2525);
            readonly Thread _thread;
            public string Message;
            /// <summary>
            /// Set only after a full DATA block is read, so tests can wait on it with a timeout
            /// instead of polling Message.
            /// </summary>
            public readonly ManualResetEvent Received = new ManualResetEvent(false);

            /// <summary>
            /// Starting the listener here, before any send, ensures the client's connection is
            /// queued rather than refused.
            /// </summary>
            public SmtpSink()
            {
                _listener.Start();
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// Accepts one client, greets with 220 and answers every verb except DATA and QUIT with
            /// 250, so any greeting, sender and recipient commands succeed.
            /// </summary>
            void Serve()
            {
                // Any socket error, including the one raised when Dispose stops the listener
                // during AcceptTcpClient, ends the thread quietly.
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.ASCII))
                    using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // An empty line yields an empty verb, which falls through to the 250
                            // reply.
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "DATA")
                            {
                                writer.WriteLine("354 go ahead");
                                var data = new StringBuilder();
                                // Body lines are gathered up to the lone "." terminator; each line
                                // gets its CRLF back so headers and body keep their blank-line
                                // separator.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    data.Append(line).Append("\r\n");
                                Message = data.ToString();
                                writer.WriteLine("250 queued");
                                Received.Set();
                            }
                            else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("250 ok");
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Stopping the listener frees the port for the next sink and unblocks a pending
            /// accept.
            /// </summary>
            public void Dispose() { _listener.Stop(); }

            /// <summary>The message's text with its transfer encoding undone.</summary>
            public string DecodedText()
            {
                // Requires a received message containing a blank line; with no blank line IndexOf
                // returns -1 and Substring throws.
                string text = Message;
                int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                string headers = text.Substring(0, split), body = text.Substring(split + 4);
                // The whole header block is searched, so any header naming base64 selects that
                // decoding for the body.
                if (headers.IndexOf("base64", StringComparison.OrdinalIgnoreCase) >= 0)
                    body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\r\n", "")));
                else if (headers.IndexOf("quoted-printable", StringComparison.OrdinalIgnoreCase) >= 0)
                    body = System.Text.RegularExpressions.Regex.Replace(body.Replace("=\r\n", ""), "=([0-9A-F]{2})",
                        m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                // Headers are returned unchanged so assertions can also match the recipient and
                // subject.
                return headers + "\r\n\r\n" + body;
            }
        }

        /// <summary>Sends both reports from an app domain whose config has CanSendEmail off.</summary>
        public class MailOffSender : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the mail-off domain, so General reads that domain's edited config; both
            /// overloads are called to show neither sends.
            /// </summary>
            public void Send()
            {
                string error = null;
                General.SendEmail("Console", "Off", "LoginTest", "success", 1, "", "IE", ref error);
                General.SendEmail("Console", "Off", new List<DataObjects.TestDataResults>(), ref error);
            }
        }

        [Fact]
        public void SingleTestReportIsDeliveredToTheConfiguredServer()
        {
            using (var sink = new SmtpSink())
            {
                // A non-null marker lets the last assertion show that a successful send leaves the
                // ref error untouched.
                string error = "untouched";
                General.SendEmail("Console", "Test run", "LoginTest", "failed", 3, "Line 4: button not found", "IE", ref error);

                Assert.True(sink.Received.WaitOne(15000), "no mail reached the SMTP server");
                string mail = sink.DecodedText();
                // The single-test report's title carries only the machine name.
                Assert.Contains("Test run - Console (" + Environment.MachineName + ")", mail);
                Assert.Contains("testers@localhost", mail);
                // A failed status is rendered in red and capitalised, with the test name in
                // brackets.
                Assert.Contains("Execution of TEST(LoginTest) has <span style='color:red'>Failed</span>", mail);
                Assert.Contains("Iteration Number : 3", mail);
                Assert.Contains("Line 4: button not found", mail);
                Assert.Contains("<i style='color:blue'>IE</i>", mail);
                Assert.Equal("untouched", error);
            }
        }

        [Fact]
        public void ListReportHasARowPerTestAndNothingIsSentWhenMailIsOff()
        {
            var results = new List<DataObjects.TestDataResults>
            {
                new DataObjects.TestDataResults { TestName = "Search", TestBrowser = "IE" },
                new DataObjects.TestDataResults { TestName = "Checkout", TestBrowser = "Chrome", IsFailed = true, FailErrorMessage = "total differs" },
                new DataObjects.TestDataResults { TestName = "Report", TestBrowser = "IE", IsFailed = true, IsFrameworkErr = true, FrameworkErrorMessage = "no database" },
            };
            using (var sink = new SmtpSink())
            {
                string error = null;
                General.SendEmail("Main window", "Nightly", results, ref error);
                Assert.True(sink.Received.WaitOne(15000), "no mail reached the SMTP server");
                string mail = sink.DecodedText();
                // The list report's title adds the user name after the machine name, joined by a
                // hyphen.
                Assert.Contains("Nightly - Main window (" + Environment.MachineName + "-" + Environment.UserName + ")", mail);
                // A result that is not failed shows a green Success and "No errors".
                Assert.Contains("<td class='tdRow'>Search</td><td class='tdRow'><span style='color:green'>Success</span></td><td class='tdRow'>No errors</td>", mail);
                // A failed result shows orange Failed with its FailErrorMessage.
                Assert.Contains("<td class='tdRow'>Checkout</td><td class='tdRow'><span style='color:orange'>Failed</span></td><td class='tdRow'>total differs</td>", mail);
                // A framework error overrides Failed, showing Error and the FrameworkErrorMessage.
                Assert.Contains("<td class='tdRow'>Report</td><td class='tdRow'><span style='color:orange'>Error</span></td><td class='tdRow'>no database</td>", mail);
            }

            // A unique temp name keeps parallel or repeated runs from sharing the edited config.
            string config = Path.Combine(Path.GetTempPath(), "mail-off-" + Guid.NewGuid() + ".config");
            // The replace needs the exact attribute text; if the config writes it differently
            // nothing changes, mail is still sent and the test fails at the final assertion.
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("key=\"CanSendEmail\" value=\"true\"", "key=\"CanSendEmail\" value=\"false\""));
            // Config settings are read from the domain's ConfigurationFile, so a fresh domain is
            // the way to run General under the edited file.
            AppDomain domain = AppDomain.CreateDomain("mail-off", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = config
            });
            try
            {
                using (var sink = new SmtpSink())
                {
                    // The returned object is a proxy; Send executes in the other domain because
                    // the class derives from MarshalByRefObject.
                    var sender = (MailOffSender)domain.CreateInstanceAndUnwrap(typeof(MailOffSender).Assembly.FullName, typeof(MailOffSender).FullName);
                    sender.Send();
                    // Two seconds without a received message is taken as proof that nothing was
                    // sent.
                    Assert.False(sink.Received.WaitOne(2000), "mail was sent with CanSendEmail off");
                }
            }
            finally
            {
                // Unloading first releases the domain's hold on the config before the file is
                // deleted.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }
    }

    public class UrlHistoryTests
    {
        [Fact]
        public void HistoryListsTheRecordedUrls()
        {
            // Any existing history is saved so the test can clear and rewrite the file without
            // losing it.
            string path = UrlHistoryLibrary.UrlHistoryFile.Path;
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                if (File.Exists(path)) File.Delete(path);
                // With no file, the history is expected to be empty rather than an error.
                Assert.Empty(Utils.GetIEURLHistory());

                UrlHistoryLibrary.UrlHistoryFile.Append("http://127.0.0.1:8080/login");
                UrlHistoryLibrary.UrlHistoryFile.Append("http://127.0.0.1:8080/home");
                // Entries come back in the order they were appended.
                Assert.Equal(new object[] { "http://127.0.0.1:8080/login", "http://127.0.0.1:8080/home" }, Utils.GetIEURLHistory().ToArray());
            }
            finally
            {
                // Restores the saved history, or removes the test's file if none existed.
                if (saved != null) File.WriteAllText(path, saved); else File.Delete(path);
            }
        }
    }
}
