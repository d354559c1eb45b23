/*
 * Runs one line of a script-driven browser test. The constructor captures the command name and
 * parameters, and ExecuteTestCommand does the rest: it resolves Data[...] and Variable[...]
 * references in the second parameter, picks an ICommand by name, fires the start and completion
 * callbacks around the command, and returns the command's TestLineResult. Much of the state is
 * static and shared across instances and threads: the last browser object, test name and file
 * name, the named string variables, the query results and the pause flag. Whenever the shared
 * DataSet holds tables after a step, they are registered under keys that GetDataVariable reads
 * back. The remaining helpers choose a browser executable and kill, relaunch or point browser
 * processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Data;
using LinqToExcel.Query;
using WebAutomation.Browsers;
using WebAutoUtils;
using System.Diagnostics;
using System.ComponentModel;

namespace WebAutomation
{
    public class TestCommands
    {
        /// <summary>
        /// Static, so the browser of the most recently constructed instance is what GetBrowserType
        /// and the process helpers fall back to when no browser is passed.
        /// </summary>
        private static WebBrowserObject _browserObject = null;
        private string _commandName = "";
        private string[] _commandParameters;
        /// <summary>
        /// Passed by ref into every command from ExecuteTestCommand, so a command that assigns a
        /// new DataSet replaces this field; its tables are then copied into _dataVariables.
        /// </summary>
        public static DataSet _dataFromDB = new DataSet();
        /// <summary>
        /// Query tables keyed as recordsetIndex_DataSetName+testName+fileName_TestId, e.g.
        /// "0_OrdersLoginsmoke.xlsx_7"; filled by _createInMemoryDataVariables and read by
        /// GetDataVariable.
        /// </summary>
        public static Dictionary<string, DataTable> _dataVariables = new Dictionary<string, DataTable>();
        /// <summary>
        /// Named string values written by SetVariable and read by GetVariable when a parameter
        /// holds Variable[name].
        /// </summary>
        public static Dictionary<string, string> ListOfVariables = new Dictionary<string, string>();
        public static string Url = "";
        private static ManualResetEvent evt = new ManualResetEvent(true);
        /// <summary>
        /// Set by OnPause and cleared by OnResume, RunToCompletion and OnStop; ExecuteTestCommand
        /// sleeps in 2-second steps after each callback while it is true.
        /// </summary>
        private static bool isWaiting =false;
        public static TestLineResult TestLineResult = new TestLineResult();

        /// <summary>
        /// Thread handed to the latest ExecuteTestCommand call; OnStop joins it, so OnStop needs a
        /// step to have run first and blocks until that thread ends.
        /// </summary>
        private static Thread _thread = null;

        //This class executes a single test command
        public TestCommands(WebBrowserObject browserObject, string commandName, string[] commandParameters, string testName, string testFileName)
        {
            _browserObject = browserObject;
            _commandName = commandName;
            _commandParameters = commandParameters;
            // Test name and file name go into static fields, so they become part of every data key
            // built afterwards, for this and any other instance.
            TestCommands._testName = testName;
            TestCommands._testFileName = testFileName;
        }
        public static void OnPause()
        {
            isWaiting = true;
            evt.Reset();
        }
        public static void OnResume()
        {
            isWaiting = false;
            evt.Set();
        }
        /// <summary>
        /// Has the same effect as OnResume in this class.
        /// </summary>
        public static void RunToCompletion()
        {
            isWaiting = false;
            evt.Set();
        }
        /// <summary>
        /// Clears the pause flag so a step held after a callback can go on, then blocks the caller
        /// until the step's thread exits.
        /// </summary>
        public static void OnStop()
        {
            isWaiting = false;
            _thread.Join();
        }
        /// <summary>
        /// Replaces the shared containers with new empty ones, so every variable and stored query
        /// table from earlier tests is dropped.
        /// </summary>
        public static void DisposeVariables()
        {
            TestCommands._dataFromDB = new DataSet();
            TestCommands._dataVariables = new Dictionary<string, DataTable>();
            TestCommands.ListOfVariables = new Dictionary<string, string>();
        }

        /// <summary>
        /// Maps a command keyword, in any letter case, to a new ICommand. ExecuteTestCommand passes
        /// no browser, so commands start with a null BrowserObject and take the one passed to
        /// ExecuteCommand. An unknown keyword throws, and a null name throws from ToLower.
        /// </summary>
        public static ICommand GetTestCommand(string commandName, WebBrowserObject BrowserObject = null)
        {
            ICommand testCommand = null;
            switch (commandName.ToLower())
            {
                case "browser":
                    testCommand = new BrowserCommand(BrowserObject);
                    break;
                case "textbox":
                    testCommand = new TextBoxCommand(BrowserObject);
                    break;
                case "button":
                    testCommand = new ButtonCommand(BrowserObject);
                    break;
                case "waituntil":
                    testCommand = new WaitUntilCommand(BrowserObject);
                    break;
                case "element":
                    testCommand = new ElementCommand(BrowserObject);
                    break;
                case "link":
                    testCommand = new LinkCommand(BrowserObject);
                    break;
                case "picture":
                    testCommand = new PictureCommand(BrowserObject);
                    break;
                case "data":
                    testCommand = new DataAdapterCommand(BrowserObject);
                    break;
                case "variable":
                    testCommand = new VariableCommand(BrowserObject);
                    break;
                case "endtest":
                    testCommand = new EndTestCommand(BrowserObject);
                    break;
                case "assert":
                    testCommand = new AssertCommand(BrowserObject);
                    break;
                case "script":
                    testCommand = new ScriptCommand(BrowserObject);
                    break;
                case "app":
                    testCommand = new AppCommand(BrowserObject);
                    break;
                case "test":
                    testCommand = new TestCommand(BrowserObject);
                    break;
                case "io":
                    testCommand = new IOCommand(BrowserObject);
                    break;
            }

            if (testCommand == null)
                throw new Exception("The Command (" + commandName + ") is not recognized.");

            return testCommand;
        }

        /// <summary>
        /// Runs the command, then registers whatever tables the shared DataSet holds. The check
        /// reads the static field, not the ref parameter; when called from ExecuteTestCommand they
        /// are the same variable, so a DataSet the command assigned is what gets registered. The
        /// pass flag comes from ExecuteCommand, while the details stay in testLineResult.
        /// </summary>
        public static bool DoExecuteTestCommand(ICommand iCommand, WebBrowserObject browserObject, string[] commandParameters, 
                                                string url, string testRepo, string testResultLocation, string dbConnString, 
                                                ref DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest,
                                                ITestDataExceptionRules testDataExceptionRules)
        {
            bool passed = iCommand.ExecuteCommand(browserObject, commandParameters, url, testRepo,
                                                  testResultLocation, dbConnString, ref dataFromDB,
                                                  ref testLineResult, ref stopTest, testDataExceptionRules);

            #region Create an in-memory Tables called Var1,2,3,etc for the datatables returned by the SQL
            // The DataSet is not emptied here, so its tables are registered again after every
            // later step until a command or DisposeVariables replaces it; matching keys are
            // overwritten.
            if (TestCommands._dataFromDB.Tables.Count > 0)
            {
                _createInMemoryDataVariables(TestCommands._dataFromDB);
            }
            #endregion 

            return passed;
        }

        public TestLineResult ExecuteTestCommand(string url, string testRepo, string testResultLocation, string dbConnString, 
                                                 ref bool stopTest, WebAuto.OnTestCommandStart onTestCommandStart,
                                                 WebAuto.OnTestCommandCompleted onTestCommandCompleted, Thread thread,
                                                 int lineNumber, ITestDataExceptionRules testDataExceptionRules)
        {
            _thread = thread;
#region 
            // Matches words that start with a letter and end with a letter or trailing digits.
            // Inside a word, a digit, hyphen or apostrophe is allowed only when a letter follows
            // it. Underscores and other symbols split words.
            Regex regexSQLVariable = new Regex(@"( [^\W_\d]              # starting with a letter
                                                            # followed by a run of either...
                                      ( [^\W_\d] |          #   more letters or
                                        [-'\d](?=[^\W_\d])  #   ', -, or digit followed by a letter
                                      )*
                                      [^\W_\d]\d*           # and finishing with a letter and any digits
                                    )",
                                      RegexOptions.IgnorePatternWhitespace);
            #endregion

            // Created without a browser; an unknown command name throws out of this method before
            // any callback fires.
            ICommand iCommand = GetTestCommand(_commandName);
            // A fresh result per step; it is the object the command fills and the one returned.
            TestLineResult testLineResult = new TestLineResult();

            #region Parse dynamic Data variables for Data[] parameter as to replace the [] with the variable values
            // Any exception while resolving is swallowed, and the step runs with whatever the
            // parameter holds at that point. Examples are a parameter array with fewer than two
            // items, a non-numeric row in a Data[...] reference, or a Variable word with no name
            // after it.
            try
            {
                // A parameter that mixes Data[ and Variable[ matches neither branch and is passed
                // on unresolved. Example: "Username:Data[Users,2,1]" becomes "Username:" followed
                // by the cell text.
                if (_commandParameters[1].Contains("Data[") && !_commandParameters[1].Contains("Variable["))
                {
                    string resolvedParameter = _getDataVariable(_commandParameters);
                    // GetDataVariable reports a lookup failure as text starting "Error."; that
                    // text still replaces the parameter, and the command later receives this same
                    // result object and may set LinePassed itself.
                    if (resolvedParameter.Contains("Error."))
                    {
                        testLineResult.LinePassed = false;
                        testLineResult.LineCommand = _commandParameters[0];
                        testLineResult.LineMessage = resolvedParameter; 
                    }
                    _commandParameters[1] = resolvedParameter; 
                }
                if (_commandParameters[1].Contains("Variable[") && !_commandParameters[1].Contains("Data["))
                {
                    //Need to parse for other variables that are inside of variables
                    MatchCollection varsFound = regexSQLVariable.Matches(_commandParameters[1]);
                    string[] availableVarsFound = new string[varsFound.Count];
                    int x = 0;
                    foreach (Match varMatch in varsFound)
                    {
                        availableVarsFound[x] = varMatch.Groups[1].Value;
                        x++;
                    }
                    List<string> listOfVariables = new List<string>();
                    x = 0;
                    // Each word right after a "Variable" word is taken as a name. Example:
                    // "Title:Variable[greeting]" yields the words Title, Variable and greeting, so
                    // the list holds greeting. A name with an underscore or other symbol splits
                    // into several words, and only its first piece is looked up.
                    foreach (string varFoundMatch in availableVarsFound)
                    {
                        if (varFoundMatch == "Variable")
                            listOfVariables.Add(availableVarsFound[x + 1]);
                        x++;
                    }

                    foreach (string varFoundMatch in listOfVariables)
                    {
                        string foundItem = varFoundMatch;
                        // An unknown name yields an empty string, so Variable[name] vanishes from
                        // the parameter.
                        string varValue = TestCommands.GetVariable(foundItem);
                        // Only the bracketed reference is replaced, so the same word elsewhere in
                        // the parameter stays.
                        _commandParameters[1] = _commandParameters[1].Replace("Variable[" + foundItem + "]", varValue);
                    }
                    // Strips any reference left unresolved and, with it, every ']' in the
                    // parameter, including any inside substituted values.
                    _commandParameters[1] = _commandParameters[1].Replace("Variable[", "").Replace("]", ""); 
                }
            }
            catch
            { 

            }

            #endregion 

            #region Fire the pre and post test command events

            bool doFirePreTestCommandEvent = (onTestCommandStart != null);
            bool doFirePostTestCommandEvent = (onTestCommandCompleted != null);

            TestCommands.Url = url;

            if (doFirePreTestCommandEvent)
            {
                onTestCommandStart(_commandParameters, lineNumber, thread, _browserObject);
                // A start handler that calls OnPause holds the step here, checked every 2 seconds,
                // until OnResume, RunToCompletion or OnStop clears the flag; the command does not
                // run meanwhile.
                while (TestCommands.isWaiting)
                    Thread.Sleep(2000);
            }

            #endregion 

            // The ref to the static _dataFromDB lets the command replace the shared DataSet
            // directly; the pass flag is also carried in testLineResult, which the caller gets
            // back.
            TestCommands.DoExecuteTestCommand(iCommand, _browserObject,
                                              _commandParameters, url,
                                              testRepo, testResultLocation,
                                              dbConnString, ref _dataFromDB,
                                              ref testLineResult, ref stopTest,
                                              testDataExceptionRules);

            // Prefixes the command's class name without its namespace:
            // WebAutomation.WaitUntilCommand gives "WaitUntilCommand:" followed by whatever the
            // command put in LineSubCommand.
            testLineResult.LineSubCommand = iCommand.GetType().ToString().Replace("WebAutomation.", "") + ":" + testLineResult.LineSubCommand;

            // Published in a static field so other code can read the result of the most recent
            // step, the post-command event's handler included.
            testLineResult.LineNumber = lineNumber;
            TestLineResult = testLineResult;

            #region Fire the post test command events

            if (doFirePostTestCommandEvent)
            {
                onTestCommandCompleted(_commandParameters, lineNumber, thread, _browserObject);
                // Same pause wait as before the command, so the result is already published while
                // a completion handler holds the step.
                while (TestCommands.isWaiting)
                    Thread.Sleep(2000);
            }

            #endregion

            return testLineResult;
        }

        /// <summary>
        /// Returns the text of one cell, with row and column as zero-based positions in the table
        /// stored for that recordset. Any failure, such as an unknown key or an out-of-range row or
        /// column, comes back as "Error.(key)" plus the exception message instead of throwing.
        /// Example: recordset 1, DataSet "Orders", test "Login", file "smoke.xlsx" and TestId 7
        /// read table "1_OrdersLoginsmoke.xlsx_7".
        /// </summary>
        public static string GetDataVariable(string dataSetName, int rowNumber, int colNumber, int recordSetNumber)
        {
            string cellValue = "";
            string dataKey = _getDataKeyPartName(dataSetName);

            try
            {
                DataTable dt = TestCommands._dataVariables[recordSetNumber + "_" + dataKey];
                DataRow dr = dt.Rows[rowNumber];
                cellValue = dr[colNumber].ToString();
            }
            catch (Exception ex)
            {
                string additionalErrMessage = "";
                // Matched on the framework's message text for a missing dictionary key, so the
                // hint is added only when that wording appears.
                if (ex.Message.Contains("The given key was not present"))
                {
                    additionalErrMessage = ".This usually means that the recordset number(" + recordSetNumber + ") specified in your test does not exist from the SQL that was executed." +
                                           "Check your SQL script and ensure that it is returning the correct number of recordsets."; 
                }
                cellValue = "Error.(" + recordSetNumber + "_" + dataKey + ")" + ex.Message + additionalErrMessage;
            }

            return cellValue;


        }

        private static string _previousDataSetName = "";
        private static string _testName = "";
        private static string _testFileName = "";
        /// <summary>
        /// Plain concatenation with no separator between DataSet name, test name and file name, so
        /// the same DataSet name gives different keys under a different test, file or TestId. The
        /// test name and file name are those of the most recently constructed instance.
        /// </summary>
        private static string _getDataKeyPartName(string dataSetName)
        {
            int testId = WebAuto.TestId; 
            return dataSetName + _testName + _testFileName + "_" + testId;
        }

        /// <summary>
        /// Table i of the DataSet is stored as "i_" plus the key. Entries from an earlier result
        /// that had more tables stay in the dictionary, since only positions present now are
        /// written.
        /// </summary>
        private static void _createInMemoryDataVariables(DataSet dataFromDB)
        {
            string dataKey = _getDataKeyPartName(dataFromDB.DataSetName); //This is to make sure the data varibles tables are associated to the correct recordset
            int i = 0;
            foreach (DataTable dt in dataFromDB.Tables)
            {
                string varName = i + "_" + dataKey;
                // A later query under the same DataSet name replaces the earlier result's tables.
                if (!TestCommands._dataVariables.ContainsKey(varName))
                    TestCommands._dataVariables.Add(varName, dt);
                else
                    TestCommands._dataVariables[varName] = dt;

                i++;
            }
        }

        /// <summary>
        /// Splits "key&lt;sep&gt;Data[name,row,col(,recordset)]" and returns the key, the same
        /// separator and the cell text. The separator is ':' unless ';' appears, and '|' wins over
        /// both because the checks run in that order and later ones overwrite. Pieces after the
        /// second are dropped. Example: "Username|Data[Users,2,1,1]" reads row 2, column 1 of
        /// recordset 1.
        /// </summary>
        private string _getDataVariable(string[] commandParameters)
        {
            char charSeperator = ':';
            string dataHolder = commandParameters[1];
            if (dataHolder.Contains(":"))
                charSeperator = ':';
            if (dataHolder.Contains(";"))
                charSeperator = ';';
            if (dataHolder.Contains("|"))
                charSeperator = '|';

            string[] dataParts = dataHolder.Split(charSeperator);
            string dataKey = dataParts[0];
            string dataReference = dataParts[1]; //Data[Resultset,3,1] remove "Data[", remove "]" and split by , separator
            string[] dataArguments = dataReference.Replace("Data[", "").Replace("]", "").Split(',');
            string dataSetName = dataArguments[0];
            // A non-numeric row or column throws here; ExecuteTestCommand's resolver swallows it
            // and leaves the parameter unresolved.
            int rowPosition = Convert.ToInt32(dataArguments[1]);
            int colPosition = Convert.ToInt32(dataArguments[2]);
            // A missing or non-numeric fourth argument leaves recordset 0.
            int dataIndex = 0;
            try
            {
                dataIndex = Convert.ToInt32(dataArguments[3]); //The recordset number
            }
            catch
            { 
                //user did not enter a dataIndex number
            }

            string dataValue = GetDataVariable(dataSetName, rowPosition, colPosition, dataIndex);
            string returnValue = dataKey + charSeperator + dataValue;
            return returnValue;
        }

        /// <summary>
        /// Adds or overwrites, so the last value set under a name wins; names are compared by the
        /// dictionary's default case-sensitive comparer.
        /// </summary>
        public static void SetVariable(string variableName, string variableValue)
        {
            if (!TestCommands.ListOfVariables.ContainsKey(variableName))
                TestCommands.ListOfVariables.Add(variableName, variableValue);
            else
                TestCommands.ListOfVariables[variableName] = variableValue;
        }

        /// <summary>
        /// Accepts "name", "'name'", "key:name" or "key:'name'". With a colon only the first two
        /// pieces count, and the key is put back in front of the value. Example: with greeting set
        /// to Hello, "Title:'greeting'" returns "Title:Hello"; an unknown name gives "" or
        /// "Title:".
        /// </summary>
        public static string GetVariable(string variableName)
        {
            string variableValue = "";
            bool containsColon = false;
            string keyPart = "";
            if (variableName.Contains(":"))
            {
                keyPart = variableName.Split(':')[0];
                variableName = variableName.Split(':')[1];
                containsColon = true; 
            }
            if (variableName.StartsWith("'") && variableName.EndsWith("'"))
            {
                // Removes every apostrophe, not just the outer pair, so "'o'clock'" becomes
                // "oclock".
                variableName = variableName.Replace("'", ""); 
            }
            if (TestCommands.ListOfVariables.ContainsKey(variableName))
                variableValue = TestCommands.ListOfVariables[variableName];

            if (containsColon)
            {
                variableValue = keyPart + ":" + variableValue; 
            }
            return variableValue;
        }

        /// <summary>
        /// Returns IE, with IEXPLORE and IExplore.exe written through the ref arguments, unless a
        /// match says otherwise. A browserName is compared, ignoring case, against exact names such
        /// as "chrome" or "chromebrowser"; any other name stays IE. Without a browserName, the type
        /// name of browser, or else of the static _browserObject, is searched for ChromeBrowser,
        /// FireFoxBrowser or SafariBrowser, so one of the two must be set.
        /// </summary>
        public static string GetBrowserType(ref string processName, ref string processToKill, WebBrowserObject browser=null, string browserName="")
        {
            string browserType = "IE";
            processName = "IEXPLORE";
            processToKill = "IExplore.exe";
            if (!string.IsNullOrEmpty(browserName))
            {
                if (browserName.ToLower() == "chromebrowser" || browserName.ToLower() == "chrome")
                {
                    processName = "chrome";
                    processToKill = "chrome.exe";
                    browserType = "Chrome"; 
                }
                if (browserName.ToLower() == "firefoxbrowser" || browserName.ToLower() == "firefox")
                {
                    processName = "firefox";
                    processToKill = "firefox.exe";
                    browserType = "FireFox"; 
                }
                if (browserName.ToLower() == "safaribrowser" || browserName.ToLower() == "safari")
                {
                    processName = "safari";
                    processToKill = "safari.exe";
                    browserType = "Safari"; 
                }
            }
            else
            {
                WebBrowserObject bo = _browserObject;

                if (browser != null)
                    bo = browser;

                if (bo.GetType().FullName.Contains("ChromeBrowser"))
                {
                    processName = "chrome";
                    processToKill = "chrome.exe";
                    browserType = "Chrome"; 
                }
                if (bo.GetType().FullName.Contains("FireFoxBrowser"))
                {
                    processName = "firefox";
                    processToKill = "firefox.exe";
                    browserType = "FireFox"; 
                }
                if (bo.GetType().FullName.Contains("SafariBrowser"))
                {
                    processName = "safari";
                    processToKill = "safari.exe";
                    browserType = "Safari"; 
                }
            }
            return browserType;
        }

        /// <summary>
        /// Kills every process whose name equals the chosen process name ignoring case. It tries an
        /// exact name lookup first, then a lower-case one, then a scan of all processes. With
        /// openBlankBrowser it then starts the browser executable on about:blank. Returns true if
        /// anything threw, false otherwise.
        /// </summary>
        public static bool KillBrowserProcess(bool openBlankBrowser, string browser)
        {
            string processName = "IEXPLORE";
            string processToKill = "IExplore.exe";
            GetBrowserType(ref processName, ref processToKill, null, browser);
            bool isError = false;
            try
            {
                Process[] aProcesses = Process.GetProcessesByName(processName);
                if (aProcesses.Count() == 0)
                    aProcesses = Process.GetProcessesByName(processName.ToLower());
                if (aProcesses.Count() == 0)
                    aProcesses = Process.GetProcesses(); 

                foreach (Process p in aProcesses)
                {
                    if (p.ProcessName.ToLower() == processName.ToLower())
                    {
                        p.Kill();
                    }
                }

                if (openBlankBrowser)
                {
                    ProcessStartInfo processInformation = new ProcessStartInfo(processToKill);
                    processInformation.Arguments = "about:blank";
                    Process processLaunch = Process.Start(processInformation);
                }
            }
            catch (Win32Exception ex)
            {
                //This error means that the user pressed run for the test(browser) and canceled it.  
                //It then pressed run to play it and it is in the middle of killing the process on
                //the first unfinished test(browser) - this is a known error and normal behavior
                //don't do anything, but don't mark the test as a failure either
                isError = true;
            }
            catch
            {

                isError = true; 
            }
            return isError;
        }

        /// <summary>
        /// Same steps as the string overload, with the browser chosen from the object passed, or
        /// from the static _browserObject when it is null.
        /// </summary>
        public static bool KillBrowserProcess(bool openBlankBrowser, WebBrowserObject browser)
        {
            string processName = "IEXPLORE";
            string processToKill = "IExplore.exe";
            GetBrowserType(ref processName, ref processToKill, browser, "");
            bool isError = false;
            try
            {
                Process[] aProcesses = Process.GetProcessesByName(processName);
                if (aProcesses.Count() == 0)
                    aProcesses = Process.GetProcessesByName(processName.ToLower());
                if (aProcesses.Count() == 0)
                    aProcesses = Process.GetProcesses(); 

                foreach (Process p in aProcesses)
                {
                    if (p.ProcessName.ToLower() == processName.ToLower())
                    {
                        p.Kill();
                    }
                }

                if (openBlankBrowser)
                {
                    ProcessStartInfo processInformation = new ProcessStartInfo(processToKill);
                    processInformation.Arguments = "about:blank";
                    Process processLaunch = Process.Start(processInformation);

                }
            }
            catch (Win32Exception ex)
            {
                //This error means that the user pressed run for the test(browser) and canceled it.  
                //It then pressed run to play it and it is in the middle of killing the process on
                //the first unfinished test(browser) - this is a known error and normal behavior
                //don't do anything, but don't mark the test as a failure either
                isError = true;
            }
            catch
            {

                isError = true;
            }
            return isError;
        }

        /// <summary>
        /// Kills one process by id; the browser type, used only for the relaunch, comes from the
        /// static _browserObject. A blank browser starts only if no process of that name is left.
        /// </summary>
        public static bool KillBrowserProcess(int processId, bool openBlankBrowser)
        {
            string processName = "IEXPLORER";
            string processToKill = "IExplore.exe";
            GetBrowserType(ref processName, ref processToKill, null, "");
            bool isError = false;
            try
            {
                Process p = Process.GetProcessById(processId); 
                if (p != null)
                {
                    p.Kill();
                    if (openBlankBrowser)
                    {
                        Process[] aProcesses = Process.GetProcessesByName(processName);
                        if (!aProcesses.Any())
                        {
                            ProcessStartInfo processInformation = new ProcessStartInfo(processToKill);
                            processInformation.Arguments = "about:blank";
                            Process processLaunch = Process.Start(processInformation);
                        }
                    }
                    // The flag is set to true after a kill as well as on any exception, and
                    // GetProcessById throws for an id that is not running.
                    isError = true;
                }
            }
            catch (Win32Exception ex)
            {
                //This error means that the user pressed run for the test(browser) and canceled it.  
                //It then pressed run to play it and it is in the middle of killing the process on
                //the first unfinished test(browser) - this is a known error and normal behavior
                //don't do anything, but don't mark the test as a failure either
                isError = true;
            }
            catch
            {

                isError = true;
            }
            return isError;
        }

        /// <summary>
        /// Starts a new process of the browser executable picked from the static _browserObject,
        /// with the URL as its argument. The result is true when the start returns or throws a
        /// Win32Exception, and false for any other exception.
        /// </summary>
        public static bool GoToURLInBrowser(string url)
        {
            bool isError = false; 
          
            try
            {
                string processName = "IEXPLORER";
                string processToKill = "IExplore.exe";
                GetBrowserType(ref processName, ref processToKill, null, "");
                ProcessStartInfo processInformation = new ProcessStartInfo(processToKill);
                processInformation.Arguments = url;
                Process processLaunch = Process.Start(processInformation);

                isError = true;
            }
            catch (Win32Exception ex)
            {
                //This error means that the user pressed run for the test(browser) and canceled it.  
                //It then pressed run to play it and it is in the middle of killing the process on
                //the first unfinished test(browser) - this is a known error and normal behavior
                //don't do anything, but don't mark the test as a failure either
                isError = true;
            }
            catch
            {

                isError = false;
            }

            return isError;
        }
    }
}
