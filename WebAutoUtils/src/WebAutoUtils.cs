/*
 * Builds HTML notification emails about test runs, sends them over SMTP to addresses read from app
 * settings, and checks test inputs against configured not-allowed values. General is the entry
 * point. Its SendEmail overloads read the CanSendEmail switch, build a body with the matching
 * CreatEmailHTMLBody and pass it to Utils.SendEmail, which queues the message asynchronously.
 * GetExceptionRules reads four not-allowed settings into DataExceptionRules entries and gives them
 * to a TestDataExceptionRules instance. That instance's Is...Allowed methods look up their rule by
 * ExceptionRuleName and compare the passed value case-insensitively. TestDataResults carries the
 * per-test outcome that the list-based email turns into table rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebAutoUtils
{
    #region Data Objects

    public class DataObjects
    {
        /// <summary>
        /// One test's outcome as passed to the list-based CreatEmailHTMLBody. IsFailed and
        /// IsFrameworkErr choose the Status cell and decide which of the two messages fills the
        /// Message cell.
        /// </summary>
        public struct TestDataResults
        {
            #region Fields

            public string TestName;
            public string TestFileName;
            public string TestDescription;
            public string TestResultsFolder;
            public string TestBrowser;
            public string TestLogFolderLocation;
            public bool IsFailed;
            public bool IsFrameworkErr;
            public string FailErrorMessage;
            public string FrameworkErrorMessage;

            #endregion
        }
    }

    #endregion

    #region General

    /// <summary>
    /// Static helpers that compose and send result emails and build the exception rule set from app
    /// settings.
    /// </summary>
    public class General
    {
        /// <summary>
        /// Sends a single-test report only when the CanSendEmail setting is "true" or "1", in any
        /// letter case. The setting must exist, because ToLower is called on it directly. The bool
        /// result of Utils.SendEmail is dropped, so errorMessage is the only sign of failure, and
        /// it is set only when building or queuing the message throws.
        /// </summary>
        public static void SendEmail(string senderProcess, string subject, string testName, string testStatus
                                     , int iterationCount, string lineMessage, string browser,
                                     ref string errorMessage)
        {
            bool canSend = ((System.Configuration.ConfigurationManager.AppSettings["CanSendEmail"].ToLower() == "true")
                            ||
                            (System.Configuration.ConfigurationManager.AppSettings["CanSendEmail"].ToLower() == "1"))
                               ? true
                               : false;

            if (canSend)
            {
                // SMTPServer, FromEmail and ToEmail are read only when sending is enabled, so they
                // may be missing while CanSendEmail is off.
                string smtpServer = System.Configuration.ConfigurationManager.AppSettings["SMTPServer"];
                string fromEmail = System.Configuration.ConfigurationManager.AppSettings["FromEmail"];
                string toEmail = System.Configuration.ConfigurationManager.AppSettings["ToEmail"];
                string bodyMessage = CreatEmailHTMLBody(testName, testStatus,
                                                           iterationCount, lineMessage, browser);

                // For subject "Run" and sender "Scheduler" on machine PC1, this gives "Run -
                // Scheduler (PC1)".
                string subj = subject + " - " + senderProcess + " (" + Environment.MachineName + ")";

                Utils.SendEmail(smtpServer, toEmail, fromEmail,
                           subj, bodyMessage, ref errorMessage);
            }
        }

        /// <summary>
        /// Builds the single-test HTML page as one string. Each of these gets its own table row: a
        /// greeting, the local time, the tool version, the browser, the iteration number, a status
        /// line and lineMessage. The empty tdHeader rows only add vertical space between them.
        /// </summary>
        public static string CreatEmailHTMLBody(string testName, string testStatus, int iterationCount, string lineMessage, string browser)
        {
            string messageBody = "<!DOCTYPE HTML PUBLIC \" -//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">";
            messageBody += "<html>";
            messageBody += "<head>";
            messageBody += "<title></title>";
            messageBody += "<style>";
            messageBody += ".tdHeader{font-family:Tahoma;font-weight:bold;font-size:9pt;}";
            messageBody += ".tdRow{font-family:Tahoma;font-size:9pt;}";
            messageBody += "</style>";
            messageBody += "</head>";
            messageBody += "<body>";
            messageBody += "<table>";
            messageBody += "<tr>";
            messageBody += "<td class='tdRow'>Dear user</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // Local time as a two-digit day, abbreviated month name, four-digit year and 24-hour
            // time. The month name follows the current culture, because no format provider is
            // passed.
            messageBody += "<td class='tdRow'>Date : " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // GetVersionNumber returns an empty string when the version can't be read, so the text
            // then ends in a bare "v".
            messageBody += "<td class='tdHeader'>A test has been executed by the BunnyChow-Integration Tester  v" + Utils.GetVersionNumber() + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'>The test was run on the  <i style='color:blue'>" + browser + "</i> browser.</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // Concat over an object array formats iterationCount with its ToString, so 3 becomes
            // "Iteration Number : 3".
            messageBody = String.Concat(new object[] { messageBody, "<td class='tdRow'>Iteration Number : ", iterationCount, "</td>" });
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // Default text for any status other than the three tested below, which shows the raw
            // status. The tests lowercase testStatus first, so "Success", "FAIL" and "Failed" all
            // pick a coloured variant. testStatus must not be null, since ToLower is called on it.
            string testStatusText = "Execution of TEST(" + testName + ") status : " + testStatus + "</span>";
            if (testStatus.ToLower() == "success")
            {
                testStatusText = "Execution of TEST(" + testName + ") was <span style='color:green'>Successful</span>";
            }

            if (testStatus.ToLower() == "fail" || testStatus.ToLower() == "failed")
            {
                testStatusText = "Execution of TEST(" + testName + ") has <span style='color:red'>Failed</span>";
            }

            if (testStatus.ToLower() == "error")
            {
                testStatusText = "Execution of TEST(" + testName + ") has an <span style='color:orange'>Error</span>";
            }

            messageBody += "<td class='tdRow'>" + testStatusText + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // lineMessage gets its own row beneath the status line, whatever the status.
            messageBody += "<td class='tdRow'>" + lineMessage + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdRow'>Thank you</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'>BunnyChow-Integration Tester Team</td>";
            messageBody += "</tr>";
            messageBody += "</table>";
            messageBody += "</body>";
            messageBody += "</html>";

            return messageBody;
        }

        /// <summary>
        /// Sends one report covering many tests, behind the same CanSendEmail gate as the
        /// single-test overload. The subject also adds the current user name after the machine
        /// name. So "Run" from "Scheduler" on PC1, run by user tester, becomes "Run - Scheduler
        /// (PC1-tester)".
        /// </summary>
        public static void SendEmail(string senderProcess, string subject, List<DataObjects.TestDataResults> listOfTestDetails,
                                     ref string errorMessage)
        {
            bool canSend = ((System.Configuration.ConfigurationManager.AppSettings["CanSendEmail"].ToLower() == "true")
                            ||
                            (System.Configuration.ConfigurationManager.AppSettings["CanSendEmail"].ToLower() == "1"))
                               ? true
                               : false;

            if (canSend)
            {
                string smtpServer = System.Configuration.ConfigurationManager.AppSettings["SMTPServer"];
                string fromEmail = System.Configuration.ConfigurationManager.AppSettings["FromEmail"];
                string toEmail = System.Configuration.ConfigurationManager.AppSettings["ToEmail"];
                string bodyMessage = CreatEmailHTMLBody(listOfTestDetails);
                string subj = subject + " - " + senderProcess + " (" + Environment.MachineName + "-" + Environment.UserName + ")";

                Utils.SendEmail(smtpServer, toEmail, fromEmail,
                           subj, bodyMessage, ref errorMessage);
            }
        }

        /// <summary>
        /// Builds the multi-test page. It has the same greeting, date and version rows as the
        /// single-test body, then a nested table with one row per entry in listOfTestDetails under
        /// Browser, Test, Status and Message headings. An empty list yields the headings with no
        /// result rows, and a null list throws in the foreach.
        /// </summary>
        public static string CreatEmailHTMLBody(List<DataObjects.TestDataResults> listOfTestDetails)
        {
            string messageBody = "<!DOCTYPE HTML PUBLIC \" -//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">";
            messageBody += "<html>";
            messageBody += "<head>";
            messageBody += "<title></title>";
            messageBody += "<style>";
            messageBody += ".tdHeader{font-family:Tahoma;font-weight:bold;font-size:9pt;}";
            messageBody += ".tdRow{font-family:Tahoma;font-size:9pt;}";
            messageBody += "</style>";
            messageBody += "</head>";
            messageBody += "<body>";
            messageBody += "<table>";
            messageBody += "<tr>";
            messageBody += "<td class='tdRow'>Dear user</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdRow'>Date : " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'>The following test(s) have been executed by the BunnyChow-Integration Tester  v" + Utils.GetVersionNumber() + "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            // A row of four empty header cells, used only as spacing above the results grid.
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            // The whole results grid is nested inside this one cell of the outer table.
            messageBody += "<td class='tdHeader'>";
            messageBody += "<table style='width:98%;'>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'><u>Browser</u></td>";
            messageBody += "<td class='tdHeader'><u>Test</u></td>";
            messageBody += "<td class='tdHeader'><u>Status</u></td>";
            messageBody += "<td class='tdHeader'><u>Message</u></td>";
            messageBody += "</tr>";
            string lineMessage;
            foreach (var testDataResult in listOfTestDetails)
            {
                // Reset for each row, so a successful test shows "No errors" and never carries
                // over the previous row's message.
                lineMessage = "No errors";
                messageBody += "<tr>";
                messageBody += "<td class='tdRow'>" + testDataResult.TestBrowser + "</td>";
                messageBody += "<td class='tdRow'>" + testDataResult.TestName + "</td>";
                // The three checks cover every flag combination, so each row has a Status cell.
                if (!testDataResult.IsFailed && !testDataResult.IsFrameworkErr)
                {
                    messageBody += "<td class='tdRow'><span style='color:green'>Success</span></td>";
                }

                // A framework error is shown whether or not IsFailed is set, and its message then
                // replaces the fail message.
                if (testDataResult.IsFrameworkErr)
                {
                    messageBody += "<td class='tdRow'><span style='color:orange'>Error</span></td>";
                    lineMessage = testDataResult.FrameworkErrorMessage;
                }
                if (testDataResult.IsFailed && !testDataResult.IsFrameworkErr)
                {
                    messageBody += "<td class='tdRow'><span style='color:orange'>Failed</span></td>";
                    lineMessage = testDataResult.FailErrorMessage;
                }

                // If the chosen message field is null, the cell is left empty, since concatenating
                // null adds nothing.
                messageBody += "<td class='tdRow'>" + lineMessage + "</td>";

                messageBody += "</tr>";
            }

            messageBody += "</table>";
            messageBody += "</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'></td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdRow'>Thank you</td>";
            messageBody += "</tr>";
            messageBody += "<tr>";
            messageBody += "<td class='tdHeader'>BunnyChow-Integration Tester Team</td>";
            messageBody += "</tr>";
            messageBody += "</table>";
            messageBody += "</body>";
            messageBody += "</html>";

            return messageBody;
        }

        /// <summary>
        /// Builds the rule set from four app settings: one rule each for the connection string,
        /// start URL, end-or-fail URL and Excel file. A missing setting leaves NotAllowedValue
        /// null, which the checks treat as no restriction. TestRepoLocation, TestResultsLocation
        /// and TestIterations get no rule here, and AllowedValue is not set.
        /// </summary>
        public static ITestDataExceptionRules GetExceptionRules()
        {
            ITestDataExceptionRules testDataExceptionRules = new TestDataExceptionRules();
            List<TestDataExceptionRules.DataExceptionRules> ListOfExceptionRules =
                 new List<TestDataExceptionRules.DataExceptionRules>();

            TestDataExceptionRules.DataExceptionRules dataExceptionRule;


            // DataExceptionRules is a struct, so each Add stores a copy. Reusing this variable and
            // overwriting its fields does not change entries already in the list.
            dataExceptionRule = default(TestDataExceptionRules.DataExceptionRules);
            dataExceptionRule.RuleName = TestDataExceptionRules.ExceptionRuleName.DatabaseConnectionString;
            // A setting may hold one value or a comma-separated list, and the checks compare the
            // two forms differently.
            dataExceptionRule.NotAllowedValue = System.Configuration.ConfigurationManager.AppSettings["DbConnectionNotAllowed"];
            ListOfExceptionRules.Add(dataExceptionRule);

            dataExceptionRule.RuleName = TestDataExceptionRules.ExceptionRuleName.TestStartURL;
            dataExceptionRule.NotAllowedValue = System.Configuration.ConfigurationManager.AppSettings["TestStartURLNotAllowed"];
            ListOfExceptionRules.Add(dataExceptionRule);

            dataExceptionRule.RuleName = TestDataExceptionRules.ExceptionRuleName.TestEndOrFailURL;
            dataExceptionRule.NotAllowedValue = System.Configuration.ConfigurationManager.AppSettings["TestEndOrFailURLNotAllowed"];
            ListOfExceptionRules.Add(dataExceptionRule);

            dataExceptionRule.RuleName = TestDataExceptionRules.ExceptionRuleName.TestExcelFile;
            dataExceptionRule.NotAllowedValue = System.Configuration.ConfigurationManager.AppSettings["TestExcelFileNotAllowed"];
            ListOfExceptionRules.Add(dataExceptionRule);

            // The setter stores this list reference itself, and the checks read it again on every
            // call.
            testDataExceptionRules.ListOfExceptionRules = ListOfExceptionRules;

            return testDataExceptionRules;
        }
    }

    #endregion

    #region TestDataExceptionRules

    /// <summary>
    /// Holds the rule list and answers the four allowed checks. Every check returns true when the
    /// value is null or empty, when the list is null, or when the list has no rule of the needed
    /// name. Otherwise it compares the value with that rule's NotAllowedValue. Any exception inside
    /// a check is rethrown as a plain Exception whose message names the method and includes the
    /// inner exception's text.
    /// </summary>
    public class TestDataExceptionRules : ITestDataExceptionRules
    {
        #region Exception Rule data structures

        /// <summary>
        /// Rule names used as lookup keys. GetExceptionRules fills in only four of the seven, and
        /// those four are the ones this class checks.
        /// </summary>
        public enum ExceptionRuleName
        {
            DatabaseConnectionString
            , TestRepoLocation
            , TestResultsLocation
            , TestStartURL
            , TestEndOrFailURL
            , TestIterations
            , TestExcelFile
        }

        /// <summary>
        /// One rule: the name it applies to and the value, or comma-separated values, that are
        /// blocked. AllowedValue is stored, but no check here reads it.
        /// </summary>
        public struct DataExceptionRules
        {
            ExceptionRuleName _RuleName;
            string _NotAllowedValue;
            string _AllowedValue;

            public ExceptionRuleName RuleName
            {
                get { return _RuleName; }
                set { _RuleName = value; }
            }

            public string NotAllowedValue
            {
                get { return _NotAllowedValue; }
                set { _NotAllowedValue = value; }
            }

            public string AllowedValue
            {
                get { return _AllowedValue; }
                set { _AllowedValue = value; }
            }

        }

        #endregion

        #region Exception Rules Implementation

        /// <summary>
        /// Set from outside, by GetExceptionRules or any caller of the setter. Null is accepted and
        /// makes every check return true.
        /// </summary>
        List<DataExceptionRules> _ListOfExceptionRules;

        public List<DataExceptionRules> ListOfExceptionRules
        {
            get { return _ListOfExceptionRules; }
            set { _ListOfExceptionRules = value; }
        }

        /// <summary>
        /// Blocks an Excel file name that matches a not-allowed entry after both sides are trimmed
        /// and lowercased. Unlike the URL and connection checks, inner spaces and hyphens still
        /// count. For the setting "a.xlsx, B.XLSX" and the input " b.xlsx ", the entry " B.XLSX"
        /// becomes "b.xlsx", so the result is false.
        /// </summary>
        public bool IsExcelFileAllowed(string excelFile)
        {
            bool allowed = true;

            try
            {
                if (!String.IsNullOrEmpty(excelFile))
                {
                    if (ListOfExceptionRules != null)
                    {
                        // If several rules share this name, only the first is used. If there is
                        // none, the default struct's null NotAllowedValue skips the check.
                        string noAllowedExelFile = ListOfExceptionRules.FirstOrDefault(i => i.RuleName == ExceptionRuleName.TestExcelFile).NotAllowedValue;
                        if (noAllowedExelFile != null)
                        {
                            // A value with no comma is compared as a whole; one with a comma is
                            // split and each piece compared. An empty piece, as left by a trailing
                            // comma, matches only an input that is all whitespace.
                            if (noAllowedExelFile.Contains(","))
                            {
                                List<String> noAllowedExelFileArray = noAllowedExelFile.Split(',').ToList();
                                foreach (var item in noAllowedExelFileArray)
                                {
                                    if (item.Trim().ToLower() == excelFile.Trim().ToLower())
                                    {
                                        allowed = false;
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                if (noAllowedExelFile.Trim().ToLower() == excelFile.Trim().ToLower())
                                {
                                    allowed = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {

                // Wrapping changes the exception type, so callers can only catch Exception. The
                // inner stack trace survives only as text in the message.
                throw new Exception("Exception rules failure in IsExcelFileAllowed." + err.ToString());
            }

            return allowed;
        }

        public bool IsEndOrFailURLAllowed(string testFailURL)
        {
            bool allowed = true;
            try
            {
                if (!String.IsNullOrEmpty(testFailURL))
                {
                    if (ListOfExceptionRules != null)
                    {
                        string noAllowedURL = ListOfExceptionRules.FirstOrDefault(i => i.RuleName == ExceptionRuleName.TestEndOrFailURL).NotAllowedValue;
                        if (noAllowedURL != null)
                        {
                            if (noAllowedURL.Contains(","))
                            {
                                List<String> noAllowedURLArray = noAllowedURL.Split(',').ToList();
                                foreach (var item in noAllowedURLArray)
                                {
                                    String noAllowedURLStripped = item.Trim().Replace(" ", "").Replace("-", "").ToLower();
                                    // The passed URL is normalised again on every pass, with the
                                    // same result each time.
                                    String passedURLStripped = testFailURL.Trim().Replace(" ", "").Replace("-", "").ToLower();

                                    if (noAllowedURLStripped == passedURLStripped)
                                    {
                                        allowed = false;
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                // Single-value comparison; spaces and hyphens inside the URL are
                                // kept.
                                if (noAllowedURL.Trim().ToLower() == testFailURL.Trim().ToLower())
                                {
                                    allowed = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {

                throw new Exception("Exception rules failure in IsEndOrFailURLAllowed." + err.ToString());
            }

            return allowed;
        }

        /// <summary>
        /// Follows the same rules as IsEndOrFailURLAllowed, applied to the TestStartURL rule. A
        /// comma list is matched ignoring spaces and hyphens; a single value is matched trimmed and
        /// case-insensitively.
        /// </summary>
        public bool IsStartURLAllowed(string testStartURL)
        {
            bool allowed = true;
            try
            {
                if (!String.IsNullOrEmpty(testStartURL))
                {
                    if (ListOfExceptionRules != null)
                    {
                        string noAllowedURL = ListOfExceptionRules.FirstOrDefault(i => i.RuleName == ExceptionRuleName.TestStartURL).NotAllowedValue;
                        if (noAllowedURL != null)
                        {
                            if (noAllowedURL.Contains(","))
                            {
                                List<String> noAllowedURLArray = noAllowedURL.Split(',').ToList();
                                foreach (var item in noAllowedURLArray)
                                {
                                    String noAllowedURLStripped = item.Trim().Replace(" ", "").Replace("-", "").ToLower();
                                    String passedURLStripped = testStartURL.Trim().Replace(" ", "").Replace("-", "").ToLower();

                                    if (noAllowedURLStripped == passedURLStripped)
                                    {
                                        allowed = false;
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                if (noAllowedURL.Trim().ToLower() == testStartURL.Trim().ToLower())
                                {
                                    allowed = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {

                throw new Exception("Exception rules failure in IsStartURLAllowed." + err.ToString());
            }

            return allowed;
        }

        /// <summary>
        /// Blocks a database connection string listed in the DbConnectionNotAllowed rule. A single
        /// value is compared trimmed and case-insensitively. A comma list gets two tests, and
        /// either one alone is enough to return false.
        /// </summary>
        public bool IsDataConnectionAllowed(string testDataConnectionString)
        {
            bool allowed = true;
            try
            {
                if (!String.IsNullOrEmpty(testDataConnectionString))
                {
                    if (ListOfExceptionRules != null)
                    {
                        string noAllowedDataConn = ListOfExceptionRules.FirstOrDefault(i => i.RuleName == ExceptionRuleName.DatabaseConnectionString).NotAllowedValue;
                        if (noAllowedDataConn != null)
                        {
                            // A configured value with a comma is a list of entries, and an entry
                            // may hold commas itself (a server with its port). The passed string
                            // is blocked when it equals one fragment or a run of fragments.
                            if (noAllowedDataConn.Contains(","))
                            {
                                List<String> noAllowedDataConnArray = noAllowedDataConn.Split(',').ToList();
                                foreach (var item in noAllowedDataConnArray)
                                {
                                    String dataConnectionStripped = item.Trim().Replace(" ", "").Replace("-", "").ToLower();
                                    String dataConnectionDataPassedStripped = testDataConnectionString.Trim().Replace(" ", "").Replace("-", "").ToLower();

                                    if (dataConnectionStripped == dataConnectionDataPassedStripped)
                                    {
                                        allowed = false;
                                        break;
                                    }
                                }
                                // Both sides are wrapped in commas, so only whole fragments match.
                                // With the setting "srv1, db-a,srv2", the loop above blocks "DBA"
                                // on its own. This test blocks "srv1,dba", because
                                // ",srv1,dba,srv2," contains ",srv1,dba,". A passed "srv1,d" is
                                // not blocked, since ",srv1,d," does not occur.
                                if (("," + noAllowedDataConn.Replace(" ", "").Replace("-", "").ToLower() + ",").Contains("," + testDataConnectionString.Trim().Replace(" ", "").Replace("-", "").ToLower() + ","))
                                {
                                    allowed = false;
                                }

                            }
                            else
                            {
                                // As in the other checks, the single-value path keeps inner spaces
                                // and hyphens.
                                if (noAllowedDataConn.Trim().ToLower() == testDataConnectionString.Trim().ToLower())
                                {
                                    allowed = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {

                throw new Exception("Exception rules failure in IsDataConnectionValid." + err.ToString());
            }

            return allowed;
        }

        #endregion
    }

    #endregion
    #region Utils

    /// <summary>
    /// Mail sending, version lookup and URL history reading.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Queues an HTML email and returns true as soon as SendAsync starts, not when delivery
        /// succeeds. Delivery errors reach only _mailDeliveryComplete. A false result means
        /// building or queuing the message threw, and errorMessage then holds the reason.
        /// toEmailAddress may hold several addresses separated by commas, since
        /// MailAddressCollection.Add accepts that form.
        /// </summary>
        public static bool SendEmail(String smtpServer,
                              String toEmailAddress,
                              String fromEmail,
                              String subject,
                              String bodyMessage, ref String errorMessage)
        {
            Boolean wasEmailSent = false;
            try
            {
                System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage();
                email.To.Add(toEmailAddress);

                email.Subject = subject;
                email.From = new System.Net.Mail.MailAddress(fromEmail);
                email.IsBodyHtml = true;
                email.Body = bodyMessage;
                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(smtpServer);
                smtpClient.SendCompleted += new System.Net.Mail.SendCompletedEventHandler(_mailDeliveryComplete);
                // The message is passed as the user token and comes back in the completion
                // arguments, where it and the client are disposed.
                smtpClient.SendAsync(email, email);
                // Reached only if SendAsync did not throw synchronously.
                wasEmailSent = true;
            }
            catch (Exception err)
            {
                // Only err.Message is kept, so inner exception details are not included.
                errorMessage = "Error while sending email:" + err.Message;
            }
            return wasEmailSent;
        }

        /// <summary>
        /// Delivery results are received here, but an error and a cancellation both end with no
        /// action. The message and the client are disposed once the send has ended.
        /// </summary>
        private static void _mailDeliveryComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((System.Net.Mail.MailMessage)e.UserState).Dispose();
            ((System.Net.Mail.SmtpClient)sender).Dispose();
            if (e.Error != null)
            {
            }
            else if (e.Cancelled)
            {
                return;
            }
        }

        /// <summary>
        /// Synchronous variant that blocks until the SMTP exchange ends. It returns "Success", or
        /// "Error while sending email:" followed by the exception message. No exception escapes, so
        /// callers must compare the returned text.
        /// </summary>
        public static string SendEmail(string smtpServer, string toEmailAddress, string fromEmail, string subject, string bodyMessage)
        {
            string errorMessage = "Success";
            try
            {
                System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage();
                email.To.Add(toEmailAddress);
                email.Subject = subject;
                email.From = new System.Net.Mail.MailAddress(fromEmail);
                email.IsBodyHtml = true;
                email.Body = bodyMessage;

                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(smtpServer);
                // The using statements dispose the message and the client even when Send throws.
                using (email) using (smtpClient) smtpClient.Send(email);
            }
            catch (Exception err)
            {
                errorMessage = "Error while sending email:" + err.Message;
            }
            return errorMessage;
        }

        /// <summary>
        /// Reads the product version from the file version resource of the assembly that contains
        /// this code, not of the calling program. Any failure, such as an empty Location, yields an
        /// empty string.
        /// </summary>
        public static String GetVersionNumber()
        {
            String versionNumber = "";
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                versionNumber = fileVersionInfo.ProductVersion;
            }
            catch
            {
            }

            return versionNumber;
        }

        /// <summary>
        /// Fills a new ArrayList through the enumerator of UrlHistoryLibrary.UrlHistoryWrapperClass
        /// and returns it. Nothing is caught here, so any error from that library reaches the
        /// caller.
        /// </summary>
        public static System.Collections.ArrayList GetIEURLHistory()
        {
            UrlHistoryLibrary.UrlHistoryWrapperClass urlHistoryWrapper = new UrlHistoryLibrary.UrlHistoryWrapperClass();
            System.Collections.ArrayList urlArray = new System.Collections.ArrayList();

            UrlHistoryLibrary.UrlHistoryWrapperClass.STATURLEnumerator enumerator = urlHistoryWrapper.GetEnumerator();
            enumerator.GetUrlHistory(urlArray);
            return urlArray;
        }
    }

    #endregion

}
