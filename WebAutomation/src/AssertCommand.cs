/*
 * Evaluates one assertion step of a test script and records the outcome on the shared
 * TestLineResult. ExecuteCommand reads a sub-command from parameter[0] and its argument from
 * parameter[1]. The sub-command is one of areequal, areenotequal, pagecontains, pagenotcontains or
 * fileexists. The two comparisons first resolve each side through ParseAssertValues, which can
 * swap in TestCommands variables or query data, and the page checks read markup through
 * GetPageHTML. Exceptions raised inside the main try become a failed, framework-error result
 * instead of propagating, and the method returns LinePassed.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Principal;



using System.Data.SqlClient;
using WatiN.Core;
using WebAutoUtils;

using System.Linq;
using WebAutomation.Browsers;




namespace WebAutomation
{
    public class AssertCommand : CommandBase
    {
        public AssertCommand(WebBrowserObject browserObject)
        {
            Initialize(browserObject);
        }

        public override bool ExecuteCommand(WebBrowserObject browserObject,
            string[] parameter, string url,
            string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult,
            ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {
            // Read outside the try, so an empty parameter array throws to the caller instead of
            // being recorded on the result.
            string command = parameter[0];

            try
            {
                testLineResult.LineCommand = command;
                testLineResult.LineParameter = parameter[1];

                // Only fills BrowserObject when none is held yet, so a browser object already set
                // on this command is kept over the one passed in.
                if (BrowserObject == null)
                {
                    BrowserObject = browserObject;
                }

                // do task
                string valueOne = "", valueTwo = "";
                bool subCmdFound = false;
                testLineResult.LineSubCommand = command;

                switch (command.ToLower())
                {
                    case "areequal":

                        subCmdFound = true;

                        // Example: "Variable[total]:42" yields the variable's current value and
                        // "42", which AssertAreEqual then compares exactly, including case.
                        string[] valueOneTwoA = ParseAssertValues(parameter[1]);

                        valueOne = valueOneTwoA[0];
                        valueTwo = valueOneTwoA[1];


                        if (AssertAreEqual(valueOne, valueTwo))
                        {
                            testLineResult.LineMessage = valueOne + " is equal to " + valueTwo;
                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = valueOne + " does not equal " + valueTwo;
                            testLineResult.LinePassed = false;
                        }
                        break;
                    // Inverse of areequal: passes when the resolved values differ, and a pass
                    // writes no message.
                    case "areenotequal":

                        subCmdFound = true;

                        string[] valueOneTwoB = ParseAssertValues(parameter[1]);

                        valueOne = valueOneTwoB[0];
                        valueTwo = valueOneTwoB[1];


                        if (AssertAreEqual(valueOne, valueTwo))
                        {
                           
                            testLineResult.LineMessage = valueOne + " equals " + valueTwo;
                            testLineResult.LinePassed = false;
                        }
                        else
                        {
                            testLineResult.LinePassed = true;
                        }
                        break;
                    case "pagecontains":

                        subCmdFound = true;

                        // Both the expected text and the markup are lowercased, so the match
                        // ignores case and the failure message shows the lowercased text.
                        string pageContainsValue = parameter[1].ToLower();


                        // GetPageHTML appends every frame's markup, so text inside any frame also
                        // counts as found.
                        string pageHTMLA = GetPageHTML().ToLower();

                        if (pageHTMLA.Contains(pageContainsValue))
                        {
                            testLineResult.LinePassed = true;
                        }
                        else
                        {
                            testLineResult.LineMessage = "The page does not contain " + pageContainsValue + @".Try adding a wait command before this command, because the page might not have completely loaded.";
                            testLineResult.LinePassed = false;
                        }
                        break;

                    case "pagenotcontains":

                        subCmdFound = true;

                        string pageNotContainsValue = parameter[1].ToLower();
                        string pageHTMLB = GetPageHTML().ToLower();


                        if (pageHTMLB.Contains(pageNotContainsValue))
                        {

                            testLineResult.LineMessage = "The page contains " + pageNotContainsValue + @".Try adding a wait command before this command, because the page might not have completely loaded.";
                            testLineResult.LinePassed = false;
                        }
                        else
                        {
                            testLineResult.LinePassed = true;
                        }
                        break;
                    case "fileexists":

                        subCmdFound = true;

                        string fileLocationFull = "";

                        try
                        {
                            fileLocationFull = parameter[1].ToLower();
                        }
                        catch { }

                        if (string.IsNullOrEmpty(fileLocationFull))
                        {

                            testLineResult.LineMessage = "You must pass the full file location.";
                            testLineResult.LinePassed = false;
                        }
                        else
                        {
                            // The path checked, and the one shown in the failure message, is the
                            // lowercased text.
                            if (File.Exists(fileLocationFull))
                            {
                                testLineResult.LinePassed = true;
                            }
                            else
                            {
                                testLineResult.LineMessage = "The file(" + fileLocationFull + ") does not exist";
                                testLineResult.LinePassed = false;
                            }
                        }

                        break;
                }


                // Any sub-command the switch does not match fails here, and the name is reported
                // as typed, not lowercased.
                if (!subCmdFound)
                {
                    testLineResult.LineMessage = "The sub-command(" + command + @") does not exist.";
                    testLineResult.LinePassed = false;
                }


            }
            catch (Exception ex)
            {

                // Errors from parsing, variable or data lookup, page reading or file checks are
                // flagged as framework errors, with message and stack trace, so they can be told
                // apart from a failed assertion.
                testLineResult.IsFrameworkError = true;
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;


            }

            return testLineResult.LinePassed;

        }

        /// <summary>
        /// Splits "left:right" on ':' and resolves each side on its own. A side containing
        /// "Variable" is replaced by TestCommands.GetVariable of its text with "Variable[" and
        /// every "]" removed. A side whose raw text contains "Data" is read as
        /// Data[sql,tableIndex,row,col] and resolved through TestCommands.GetDataVariable. Text
        /// after a second ':' is ignored. Input with no ':' throws IndexOutOfRangeException, which
        /// ExecuteCommand reports as a framework error.
        /// </summary>
        public virtual string[] ParseAssertValues(string values)
        {
            string[] valueOneTwo = new string[2];

            //parse of values to check
            string valueOne = values.Split(':')[0];
            string valueTwo = values.Split(':')[1];




            if (valueOne.Contains("Variable"))
            {
                valueOne = TestCommands.GetVariable(valueOne.Replace("Variable[", "").Replace("]", ""));
            }


            // Tests the raw segment, not valueOne. If that segment also held "Variable", the Data
            // parsing below runs on the already-resolved value.
            if (values.Split(':')[0].Contains("Data"))
            {
                // Example: "Data[GetPolicy,0,3,2]" gives sqlcmd "GetPolicy", table index 0, row 3
                // and column 2. The first item ends at the first comma.
                string[] tableRowCol = valueOne.Replace("Data[", "").Replace("]", "").Split(',');
                string sqlcmd = tableRowCol[0].Replace("\r\n", "");
                int dataTableIndex = Convert.ToInt32(tableRowCol[1]);
                int row = Convert.ToInt32(tableRowCol[2]);
                // The column is optional. When a fourth item is missing or not numeric, the
                // swallowed exception leaves it at 0, so "Data[GetPolicy,0,3]" reads column 0. A
                // missing table index or row still throws.
                int col = 0;

                try
                {

                    col = Convert.ToInt32(tableRowCol[3]);

                }
                catch { }

                valueOne = TestCommands.GetDataVariable(sqlcmd, row, col, dataTableIndex);
            }

            if (valueTwo.Contains("Variable"))
            {
                valueTwo = TestCommands.GetVariable(valueTwo.Replace("Variable[", "").Replace("]", ""));

            }


            if (values.Split(':')[1].Contains("Data"))
            {
                string[] tableRowCol = valueTwo.Replace("Data[", "").Replace("]", "").Split(',');
                string sqlcmd = tableRowCol[0].Replace("\r\n", "");
                int dataTableIndex = Convert.ToInt32(tableRowCol[1]);
                int row = Convert.ToInt32(tableRowCol[2]);
                int col = 0;

                try
                {

                    col = Convert.ToInt32(tableRowCol[3]);

                }
                catch { }

                valueTwo = TestCommands.GetDataVariable(sqlcmd, row, col, dataTableIndex);

            }



            valueOneTwo[0] = valueOne;
            valueOneTwo[1] = valueTwo;

            return valueOneTwo;
        }

        /// <summary>
        /// Ordinal, case-sensitive string equality: two nulls are equal, but null and "" are not.
        /// </summary>
        public virtual bool AssertAreEqual(string value1, string value2)
        {

            return (value1 == value2);

        }


        /// <summary>
        /// When the page has frames, the top document is returned followed by each frame's HTML.
        /// An access error is thrown, so the step is a framework error rather than a check of an
        /// empty page.
        /// </summary>
        public virtual string GetPageHTML()
        {

            string pageHTML = "";

            try
            {
                // Only when at least one frame exists is the concatenating path used; otherwise
                // just the top document's Html() is returned.
                if (BrowserObject.Frames().Count > 0)
                {
                    pageHTML = _getPageIframeHTML(BrowserObject);
                }
                else
                {
                    pageHTML = BrowserObject.Html();

                }

            }
            catch (System.UnauthorizedAccessException ex)
            {
                throw new Exception("The page HTML could not be read." + ex.Message, ex);
            }

            return pageHTML;
        }

        /// <summary>
        /// The top document's HTML followed by every frame's, in frame order. Each frame is waited
        /// on for up to 5 seconds.
        /// </summary>
        private string _getPageIframeHTML(WebBrowserObject browserObject)
        {

            string pageHTML = browserObject.Html();


            if (browserObject.Frames().Count > 0)
            {

                // Frames().Count is read again on every pass, so the loop follows the frame count
                // as it stands at each step.
                for (var i = 0; i <= browserObject.Frames().Count - 1; i++)
                {
                    browserObject.WaitForCompleteIFrame(i, 5);

                    // Frame markup is appended directly after the previous document with no
                    // separator between them.
                    pageHTML += browserObject.HtmlIFrame(i);



                }
            }

            return pageHTML;


        }
    }
}
