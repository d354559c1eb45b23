/*
 * Loads one or more test scripts and runs each one, pass by pass, against a browser, collecting a
 * result for each script line. The constructors call InitTest, which fills TestLines from a
 * comma-separated file list, a folder of .txt files, a single file or inline text. RunTest or
 * RunTestNonThreaded then call _runTest, which walks TestLines. For each pass, _runTest parses the
 * script with TestFileReader, fills empty settings from TestConfiguration, checks them against the
 * exception rules, picks a browser, runs the commands through TestCommands and writes a results
 * file. Static data in TestCommands and TestFileReader is reset between passes, and callbacks
 * report the run's start, each command and the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using WatiN.Core;
using System.IO;
using WebAutomation.Browsers;
using System.Data;
using System.Data.SqlClient;
using WebAutomation.Browsers.IE;
using System.Windows.Forms;
using WebAutomation.Browsers.Chrome;
using WebAutoUtils;
using BytescoutScreenCapturingLib;

namespace WebAutomation
{
    public class WebAuto
    {
        /// <summary>
        /// Set by RunTest to the worker thread and passed to every callback; it stays null unless
        /// RunTest has been called.
        /// </summary>
        public Thread oThread;
        private OnTestRunStart _onTestRunStart;
        private OnTestRunComplete _onTestRunComplete;
        private OnTestRunCompleteSimple _onTestRunCompleteSimple;

        private OnTestCommandStart _onTestCommandStart;
        private OnTestCommandCompleted _onTestCommandCompleted;

        /// <summary>
        /// The browser the current pass drives, as returned by _getBrowserObject; _webBrowserObject
        /// is the one a caller handed to RunTest, which _getBrowserObject returns unchanged when it
        /// is set.
        /// </summary>
        private WebBrowserObject _browser;
        private WebBrowserObject _webBrowserObject;

        /// <summary>
        /// The outer key is the test and the inner key is the pass. -1 holds an empty seed list, 0
        /// and up hold the pass index, and passIndex + 1 holds results recorded after an exception.
        /// </summary>
        public Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults = new Dictionary<TestData, Dictionary<int, List<TestLineResult>>>();

        /// <summary>
        /// Upper bound of the pass loop in _runTest: a value of 3 runs passes 0, 1 and 2. A config
        /// default can raise it while the loop is running.
        /// </summary>
        public int? _noOfIterations = 1;
        public int _noOfTestFiles = 1;
        /// <summary>
        /// Script text keyed by position: 0, 1 and so on for a comma list or a folder, and 1 for a
        /// single file or inline text.
        /// </summary>
        public Dictionary<int, string> TestLines = new Dictionary<int, string>();
        /// <summary>
        /// Static, so it counts runs across every WebAuto instance; _runTest adds one each time it
        /// starts.
        /// </summary>
        public static int TestId = 0;
        private ITestDataExceptionRules _testDataExceptionRules;
        private bool _isDebugMode = false;
        public string TestLinesOrtestFilePath="";
        public Browser BrowserObject = null;
        /// <summary>
        /// Holds the screen recorder between _startVideoRecording and _stopVideoRecording; it stays
        /// null until a pass records.
        /// </summary>
        BytescoutScreenCapturingLib.ICapturer _capturer=null;
        /// <summary>
        /// Defaults that _runTest uses only where the script leaves a setting empty; null means the
        /// script must supply every required setting.
        /// </summary>
        TestConfiguration _testConfiguration=null;
        /// <summary>
        /// Text of the script being loaded or run; InitTest and _runTest both overwrite it.
        /// </summary>
        string _testLines;
        /// <summary>
        /// Last exception text from _runTest, returned by GetGlobaErrorMessage. It keeps "No
        /// Errors" until a pass throws and is not reset between runs.
        /// </summary>
        string _globaErrorMessage = "No Errors";
        /// <summary>
        /// Zero unless RunTestNonThreaded sets it. A non-zero value stops _getBrowserObject from
        /// killing open browser processes and is handed to the browser constructor.
        /// </summary>
        int _browserProcessId = 0;
        
        /// <summary>
        /// Key of TestResults. As a struct it is compared field by field, and since
        /// TestResultsFolder holds the per-pass folder, each pass gets its own key. _runTest never
        /// fills TestLogFolderLocation.
        /// </summary>
        public struct TestData
        {
            public string TestName;
            public string TestFileName;
            public string TestDescription;
            public string TestResultsFolder;
            public string TestBrowser;
            public string TestLogFolderLocation;
        }

        /// <summary>
        /// Fallback settings. A string default applies only when the script left that setting
        /// empty. DefaultIterations applies only when the parsed count is 0 and the default is
        /// above 0. DefaultRecordVideo applies only when the script did not turn recording on.
        /// </summary>
        public class TestConfiguration
        {
            public string DefaultBrowser;
            public string DefaultStartURL;
            public string DefaultTestRepo;
            public string DefaultSQLConnection;
            public string DefaultEndOrFailURL;
            public int DefaultIterations;
            public string DefaultExcelFile;
            public bool DefaultRecordVideo;
            
            public TestConfiguration()
            {
            }
        }

        /// <summary>
        /// InitTest is not called here, so TestLines stays empty and a run executes no script
        /// before raising its completion callbacks.
        /// </summary>
        public WebAuto()
        {
        }

        /// <summary>
        /// With the default empty path, InitTest finds no comma, folder or file, so TestLines ends
        /// up holding one empty script under key 1.
        /// </summary>
        public WebAuto(WatiN.Core.Browser browser = null, string testLinesOrtestFilePath = "",  TestConfiguration testConfiguration = null)
        {
            _testConfiguration = testConfiguration;
            if (browser != null)
            {
                BrowserObject = browser;
            }
            TestLinesOrtestFilePath = testLinesOrtestFilePath;
            InitTest();
        }

        public WebAuto(
            string testLinesOrtestFilePath, TestConfiguration testConfiguration = null)
        {
            _testConfiguration = testConfiguration;
            TestLinesOrtestFilePath = testLinesOrtestFilePath;
            InitTest();
        }

        /// <summary>
        /// Looks the command up by name through TestCommands.GetTestCommand; no WebAuto state is
        /// involved.
        /// </summary>
        public ICommand TestCommand(string commandName)
        {
            return TestCommands.GetTestCommand(commandName);
        }


        /// <summary>
        /// Fills TestLines from TestLinesOrtestFilePath, reading each file line by line. A string
        /// with a comma but no "&gt;" is taken as a file list. Otherwise it is tried as a folder,
        /// then as a file, and if it is neither, the string itself is the script.
        /// </summary>
        public void InitTest()
        {


            // For example, "a.txt,b.txt" is split into two files, while text containing ">" is not
            // split even when it holds commas.
            if (TestLinesOrtestFilePath.Contains(",") && !TestLinesOrtestFilePath.Contains(">"))
            {
                string[] files = TestLinesOrtestFilePath.Split(',');
                // c advances even when a file fails to read, so keys keep each file's place in the
                // list: "a.txt,missing.txt,c.txt" gives keys 0 and 2.
                int c = 0;
                foreach (string file in files)
                {
                    try
                    {
                        string line;
                        // Reset for each file so that each entry holds only its own file's lines.
                        _testLines = "";

                        // Lines are joined with CR LF, the separator TestFileReader strips, on
                        // every platform.
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(file))
                        {
                            while ((line = reader.ReadLine()) != null)
                            {
                                _testLines = _testLines + line + "\r\n";
                            }
                            TestLines.Add(c, _testLines);
                            reader.Close();
                        }
                    }
                    catch
                    {

                    }
                    c = c + 1;
                }
            }
            else
            {
                if (Directory.Exists(TestLinesOrtestFilePath))
                {
                    // x counts every file in GetFiles order, so files that are not .txt leave gaps
                    // in the keys.
                    List<string> listOfFiles = Directory.GetFiles(TestLinesOrtestFilePath).ToList();
                    int x = 0;
                    foreach (string file in listOfFiles)
                    {
                        // Keys already present are skipped, so a slot that InitTest has already
                        // filled is not read again.
                        if (!TestLines.ContainsKey(x))
                        {
                            string line;
                            string fileContents = "";
                            FileInfo fileInfo = new FileInfo(file);
                            if (fileInfo.Extension == ".txt")
                            {
                                using (System.IO.StreamReader reader = new System.IO.StreamReader(fileInfo.FullName))
                                {
                                    while ((line = reader.ReadLine()) != null)
                                    {
                                        fileContents = fileContents + line + "\r\n";
                                    }

                                    reader.Close();
                                }
                                TestLines.Add(x, fileContents);
                            }
                        }
                        x = x + 1;
                    }
                }
                else
                {
                    if (File.Exists(TestLinesOrtestFilePath))
                    {
                        try
                    {
                        string line;

                        using (System.IO.StreamReader reader = new System.IO.StreamReader(TestLinesOrtestFilePath))
                        {
                            while ((line = reader.ReadLine()) != null)
                            {
                                _testLines = _testLines + line + "\r\n";
                            }

                            reader.Close();
                        }
                    }
                    catch
                    {

                    }
                        }
                    else
                    {
                        // The argument is neither a folder nor a file, so it is treated as the
                        // script text itself.
                        _testLines = TestLinesOrtestFilePath;
                    }
                    // A single script, whether from a file or inline, is stored under key 1.
                    TestLines.Add(1, _testLines);
                }

            }
        }

        /// <summary>
        /// Stores the callbacks, the optional browser and the debug flag, then starts _runTest on a
        /// new thread and returns it at once. The caller can join the thread or wait for
        /// OnTestRunComplete. A null rules object is replaced by General.GetExceptionRules().
        /// </summary>
        public Thread RunTest(OnTestRunStart onTestRunStart, OnTestRunComplete onTestRunComplete, OnTestCommandStart onTestCommandStart, OnTestCommandCompleted onTestCommandCompleted, bool isDebugMode, WebBrowserObject webBrowserObject, ITestDataExceptionRules testDataExceptionRules, OnTestRunCompleteSimple onTestRunCompleteSimple=null)
        {
            _onTestRunStart = onTestRunStart;
            _onTestRunComplete = onTestRunComplete;
            _onTestCommandStart = onTestCommandStart;
            _onTestCommandCompleted = onTestCommandCompleted;
            _onTestRunCompleteSimple = onTestRunCompleteSimple;

            _isDebugMode = isDebugMode;
            _webBrowserObject = webBrowserObject;
            if (testDataExceptionRules == null)
            {
                _testDataExceptionRules = General.GetExceptionRules();
            }
            else
            {
                _testDataExceptionRules = testDataExceptionRules;
            }

            oThread = new Thread(new ThreadStart(this._runTest));
            // The apartment state must be set before Start; the thread runs as a single-threaded
            // apartment.
            oThread.SetApartmentState(ApartmentState.STA);
            oThread.Start();
            return oThread;

        }

        /// <summary>
        /// Runs _runTest on the calling thread and returns true if it finishes without throwing.
        /// Callbacks and the browser are not set here, so those from an earlier RunTest call, if
        /// any, are used, and oThread may be null when passed to them. An exception that escapes
        /// _runTest is swallowed and yields false.
        /// </summary>
        public bool RunTestNonThreaded(ITestDataExceptionRules testDataExceptionRules, int processId=0)
        {
            bool success = false;
            try
            {
                if (testDataExceptionRules == null)
                {
                    _testDataExceptionRules = General.GetExceptionRules();
                }
                else
                {
                    _testDataExceptionRules = testDataExceptionRules;
                }
                // The value stays for later runs, since RunTest does not reset it.
                _browserProcessId = processId;
                 this._runTest();
                 success = true;
            }
            catch (Exception)
            {

            }
            return success;
        }

        /// <summary>
        /// Runs every script in TestLines. For each pass it parses the script, settles and checks
        /// its settings, and runs commands until one fails or stops the test. It then stores and
        /// writes the results and resets TestCommands' shared data. An exception inside a pass
        /// becomes a single framework-error result for that pass instead of ending the run.
        /// </summary>
        private void _runTest()
        {

            TestId++;
            string testName = "";
            string testFileName = "";
            string testDescription = "";
            string testResultsLocation = "";
            string browser = "";
            string startUrl = "";
            string sqlConnection = "";
            string repo = "";
            string endOrFailURL = "";
            string excelFile = "";
            // Taken once, so every script and pass in this run shares the same ticks prefix in its
            // results folder name.
            string testTime = DateTime.Now.Ticks.ToString();
            int iterations = 1;
            bool recordVideo = false;
            string testFileError = "";

            TestLineResult testLineResult = new TestLineResult();
            string globalError="";
            if (_onTestRunStart != null)
            {
                _onTestRunStart(this.TestLines, oThread);
            }
            foreach (KeyValuePair<int,string> kvp in TestLines)
            {
                _testLines = kvp.Value;
                var testFileReader = new TestFileReader(_testLines);
                // A count of 0 becomes 1 just below, so a script without an iteration setting
                // still runs once.
                iterations = testFileReader.GetNoOfIterations(_testLines);
                testFileReader = null;
                if (iterations == 0)
                {
                    iterations = 1;
                }

                _noOfIterations = iterations;

                // A static flag of TestFileReader, cleared before each script's passes begin.
                TestFileReader.HasRemoveExcelDataBeenCalled = false;

                // Set only when a command line fails or stops the test, which then ends this
                // script's remaining passes. A pass that throws leaves it unchanged, so later
                // passes still run.
                bool testFailed = false;
                // The bound is read again before each pass, so a DefaultIterations value applied
                // during pass 0 extends the loop.
                for (int passIndex = 0; passIndex <= _noOfIterations - 1; passIndex++)
                {
                    TestData testData = new TestData();
                    List<TestLineResult> listOfTestLineResults = new List<TestLineResult>();
                    try
                    {
                        // A new reader for each pass, so its TestCommandList comes fresh from the
                        // script text. The settings go in by ref for ParseTestFile to fill, and a
                        // non-empty testFileError is treated as a failure of the pass.
                        var testFileReader2 = new TestFileReader(_testLines);
                        testFileReader2.ParseTestFile(ref testName, ref testFileName, ref testDescription, ref testResultsLocation, ref browser, ref startUrl, ref repo, ref sqlConnection, ref endOrFailURL, ref iterations, null, ref excelFile, ref recordVideo, ref testFileError);

                        if(!String.IsNullOrEmpty(testFileError))
                        {
                            throw new Exception(testFileError);
                        }

                        // Script values win: each default is applied only to a setting that is
                        // still empty.
                        if (_testConfiguration != null)
                        {
                            //Make sure the file overrides the configuration//
                            if (String.IsNullOrEmpty(browser))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultBrowser))
                                {
                                    browser = _testConfiguration.DefaultBrowser;
                                }
                            }

                            if (String.IsNullOrEmpty(startUrl))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultStartURL))
                                {
                                    startUrl = _testConfiguration.DefaultStartURL;
                                }
                            }

                            if (String.IsNullOrEmpty(repo))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultTestRepo))
                                {
                                    repo = _testConfiguration.DefaultTestRepo;
                                }
                            }

                            if (String.IsNullOrEmpty(sqlConnection))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultSQLConnection))
                                {
                                    sqlConnection = _testConfiguration.DefaultSQLConnection;
                                }
                            }

                            if (String.IsNullOrEmpty(endOrFailURL))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultEndOrFailURL))
                                {
                                    endOrFailURL = _testConfiguration.DefaultEndOrFailURL;
                                }
                            }

                            // If the parsed count is 0 and DefaultIterations is 4, iterations and
                            // _noOfIterations both become 4, and the loop runs passes 0 to 3.
                            if (iterations == 0)
                            {
                                if (_testConfiguration.DefaultIterations > 0)
                                {
                                    iterations = _testConfiguration.DefaultIterations;
                                    _noOfIterations = iterations;
                                }
                            }

                            if (String.IsNullOrEmpty(excelFile))
                            {
                                if (!String.IsNullOrEmpty(_testConfiguration.DefaultExcelFile))
                                {
                                    excelFile = _testConfiguration.DefaultExcelFile;
                                }
                            }

                            if (!recordVideo)
                            {
                                recordVideo = _testConfiguration.DefaultRecordVideo;
                            }
                        }

                        // Browser, start URL and repo are required. Throwing here lands in the
                        // catch below and records a framework error for the pass.
                        if (String.IsNullOrEmpty(browser))
                        {
                            throw new Exception("The browser type has not been specified in either the test file or the config file.");
                        }
                        if (String.IsNullOrEmpty(startUrl))
                        {
                            throw new Exception("The start url has not been specified in either the test file or the config file.");
                        }
                        if (String.IsNullOrEmpty(repo))
                        {
                            throw new Exception("The test repo location has not been specified in either the test file or the config file.");
                        }

                        // In debug mode no folders are created and no results file is written.
                        if (!_isDebugMode)
                        {
                            if (!Directory.Exists(testResultsLocation))
                            {
                                Directory.CreateDirectory(testResultsLocation);
                            }
                        }

                        // With a results location R, pass 0 uses R\T_0 and pass 1 uses R\T_1,
                        // where T is testTime.
                        testResultsLocation = testResultsLocation + @"\" + testTime + "_" + passIndex.ToString();
                        if (!_isDebugMode)
                        {
                            if (!Directory.Exists(testResultsLocation))
                            {
                                Directory.CreateDirectory(testResultsLocation);
                            }
                        }

                        // Each source is checked against the exception rules before the browser
                        // opens and any command runs. A refusal is thrown and handled like any
                        // other framework error.
                        if (!_testDataExceptionRules.IsDataConnectionAllowed(sqlConnection))
                        {
                            throw new Exception("The Data connection (" + sqlConnection + ") is not allowed.");
                        }

                        if (!_testDataExceptionRules.IsStartURLAllowed(startUrl))
                        {
                            throw new Exception("The Start URL (" + startUrl + ") is not allowed.");
                        }

                        if (!_testDataExceptionRules.IsEndOrFailURLAllowed(endOrFailURL))
                        {
                            throw new Exception("The End or Fail URL (" + endOrFailURL + ") is not allowed.");
                        }

                        if (!_testDataExceptionRules.IsExcelFileAllowed(excelFile))
                        {
                            throw new Exception("The Excel file (" + excelFile + ") is not allowed.");
                        }

                        _browser = _getBrowserObject(browser, _webBrowserObject,_browserProcessId);

                        // Recording starts only after the browser has been obtained, and never in
                        // debug mode.
                        if (!_isDebugMode)
                        {
                            if (recordVideo)
                            {
                                _startVideoRecording();
                            }
                        }

                        testData.TestName = testName;
                        testData.TestFileName = testFileName;
                        testData.TestDescription = testDescription;
                        testData.TestResultsFolder = testResultsLocation;
                        testData.TestBrowser = browser;


                        // Seeds the pass map with an empty list under -1 the first time this key
                        // is seen.
                        if (!TestResults.ContainsKey(testData))
                        {
                            Dictionary<int, List<TestLineResult>> passResults = new Dictionary<int, List<TestLineResult>>();

                            passResults.Add(-1, new List<TestLineResult>());
                            TestResults.Add(testData, passResults);
                        }



                        // count includes entries with no command name, so LineNumber is the
                        // entry's position in TestCommandList.
                        int count = 0;
                        foreach (TestCommandObject command in testFileReader2.TestCommandList)
                        {

                            if (!String.IsNullOrEmpty(command.CommandName))
                            {
                                DateTime startTime = DateTime.Now;
                                // CR LF is stripped from the command name, and the start time is
                                // taken before the command object is built.
                                TestCommands testCommand = new TestCommands(_browser, command.CommandName.Replace("\r\n", ""), command.CommandParameters, testData.TestFileName, testData.TestName);
                                bool stopTest = false;
                                // stopTest is passed by ref so a command can end the test; the
                                // command-start and command-completed callbacks are passed on to
                                // TestCommands.
                                testLineResult = testCommand.ExecuteTestCommand(startUrl, repo, testResultsLocation, sqlConnection, ref stopTest, _onTestCommandStart, _onTestCommandCompleted, this.oThread, count , _testDataExceptionRules);
                                testLineResult.StartTime = startTime;
                                testLineResult.EndTime = DateTime.Now;
                                testLineResult.LineNumber = count;
                                testLineResult.ResultsFolderLocation = testResultsLocation;
                                if (stopTest)
                                {
                                    testLineResult.LineMessage = "Test Stopped by command." + testLineResult.LineMessage;
                                }
                                listOfTestLineResults.Add(testLineResult);
                                // The first line that fails, asks to stop or hits a framework
                                // error ends the pass. Recording stops, the browser process is
                                // killed by its ID and the remaining lines are skipped.
                                if (!testLineResult.LinePassed || stopTest|| testLineResult.IsFrameworkError)
                                {
                                    _stopVideoRecording(testResultsLocation);
                                    testFailed = true;
                                    TestCommands.KillBrowserProcess(_browser.ProcessID, true);
                                    break;
                                }

                                testFailed = false;

                            }
                            count++;
                        }
                        // A pass that ran all its lines saves its recording into its own folder
                        // before the next pass starts another.
                        _stopVideoRecording(testResultsLocation);

                        // The pass's lines are stored even when a line failed, and globalError is
                        // cleared. As a result, only an exception in the most recent pass makes
                        // OnTestRunCompleteSimple report a failure.
                        TestResults[testData].Add(passIndex, listOfTestLineResults);
                        globalError = "";
                    }
                    catch (Exception ex)
                    {
                        // A fresh result replaces whatever the last command returned, so it
                        // describes only the exception.
                        testLineResult = new TestLineResult();
                        TestFileReader.RemoveExcelData();
                        testLineResult.IsFrameworkError = true;
                        testLineResult.LinePassed = false;
                        testLineResult.LineMessage = "Critical error:" + ex.ToString();
                        try
                        {
                            // The list is replaced, so the results file written below for this
                            // pass holds only the error line, not the lines that ran before it.
                            listOfTestLineResults = new List<TestLineResult>();
                            listOfTestLineResults.Add(testLineResult);
                            // The error is filed under a key from TestFileReader.GetTestData and
                            // under pass number passIndex + 1. Dictionary.Add throws if that pass number
                            // is already present, and the empty catch below absorbs it.
                            TestData currentTest = new TestData();
                            currentTest = TestFileReader.GetTestData(_testLines);
                            if (!TestResults.ContainsKey(currentTest))
                            {
                                Dictionary<int, List<TestLineResult>> passResults = new Dictionary<int, List<TestLineResult>>();
                                passResults.Add(passIndex + 1, listOfTestLineResults);
                                TestResults.Add(currentTest, passResults);
                            }
                            else
                            {
                                TestResults[currentTest].Add(passIndex + 1, listOfTestLineResults);
                            }
                        }
                        catch
                        {

                        }


                        // After an exception the browser is sent to the end-or-fail URL when one
                        // was set and the exception rules allow it, and any recording is saved
                        // into this pass's folder.
                        if (!String.IsNullOrEmpty(endOrFailURL) && _testDataExceptionRules.IsEndOrFailURLAllowed(endOrFailURL))
                        {
                            TestCommands.GoToURLInBrowser(endOrFailURL);

                        }

                        _stopVideoRecording(testResultsLocation);
                        // An inner exception is kept as its full ToString text; otherwise only the
                        // outer message is kept.
                        if (ex.InnerException != null)
                        {
                            globalError = ex.InnerException.ToString();
                        }
                        else
                        {
                            globalError = ex.Message;
                        }
                        _globaErrorMessage = globalError;
                        
                    }
                    if (!_isDebugMode)
                    {
                        // Outside debug mode, writes this pass's report, wrapping only this pass's
                        // list under its pass index.
                        _createTestResultsFile(testName, testFileName, testDescription, testResultsLocation, new Dictionary<TestData, Dictionary<int, List<TestLineResult>>> { { testData, new Dictionary<int, List<TestLineResult>> { { passIndex, listOfTestLineResults } } } }, passIndex);
                    }
                    // Clears the database data and variables held statically in TestCommands so
                    // the next pass starts without them.
                    TestCommands._dataFromDB = new DataSet();
                    TestCommands._dataVariables = new Dictionary<string, DataTable>();
                    TestCommands.ListOfVariables = new Dictionary<string, string>();
                    if (testFailed)
                    {
                        break;
                    }
                    // A five-second pause separates passes when more than one is run; the check
                    // after the loop adds another pause after each such script.
                    if (_noOfIterations > 1)
                    {
                        Thread.Sleep(5000);
                    }
                }

                if (_noOfIterations > 1)
                {
                    Thread.Sleep(5000);
                }
            }
            // OnTestRunComplete receives the full TestResults before the field is replaced with an
            // empty dictionary, so results must be read inside the callback.
            if (_onTestRunComplete != null)
            {
                _onTestRunComplete(TestResults, oThread);
            }

            if (_onTestRunCompleteSimple != null)
            {
                // isPassed is true when globalError is empty, for example when no script ran or
                // the last pass ended without an exception.
                bool isPassed = String.IsNullOrEmpty(globalError);
                _onTestRunCompleteSimple(isPassed, globalError);
            }
            testLineResult = new TestLineResult();
            TestResults = new Dictionary<TestData, Dictionary<int, List<TestLineResult>>>();
            // Stops any recording still running, saving it under the last results location used.
            _stopVideoRecording(testResultsLocation);

        }

        /// <summary>
        /// Returns the last exception text recorded by _runTest, or "No Errors" if no exception has
        /// been recorded.
        /// </summary>
        public string GetGlobaErrorMessage()
        {
            return _globaErrorMessage;
        }

        /// <summary>
        /// Starts a silent screen recording at 1280x960. With more than one screen it captures only
        /// the region of the second entry in Screen.AllScreens; otherwise it captures the whole
        /// screen. The output file is named when _stopVideoRecording runs, not here.
        /// </summary>
        private void _startVideoRecording()
        {
            _capturer = new Capturer();
            _capturer.AudioEnabled = false;

            Screen[] screens = Screen.AllScreens;
            if (screens.Count() > 1)
            {
                _capturer.CapturingType = CaptureAreaType.catRegion;
                _capturer.CaptureRectTop = screens[1].Bounds.Top;
                _capturer.CaptureRectLeft = screens[1].Bounds.Left;
                _capturer.CaptureRectWidth = screens[1].Bounds.Width;
                _capturer.CaptureRectHeight = screens[1].Bounds.Height;
            }
            else
            {
                _capturer.CapturingType = CaptureAreaType.catScreen;
            }
            _capturer.OutputWidth = 1280;
            _capturer.OutputHeight = 960;
            _capturer.Run();
        }

        /// <summary>
        /// Names the file VideoRecording.avi inside the given folder and stops the recorder; for
        /// example, folder R\T_0 saves R\T_0\VideoRecording.avi. It does nothing if no recorder was
        /// created, and any error is ignored.
        /// </summary>
        private void _stopVideoRecording(string saveFileFullLocation)
        {
            try
            {
                if (_capturer != null)
                {
                    saveFileFullLocation += @"\VideoRecording.avi";
                    _capturer.OutputFileName = saveFileFullLocation;
                    _capturer.Stop();
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// A browser supplied by the caller is returned as is, so the same object serves every
        /// pass. Otherwise, when no process id is given, TestCommands.KillBrowserProcess is called
        /// for the browser type before a new browser is made. Names are matched case-insensitively:
        /// "Chrome" gives ChromeBrowser, "ie" or any unknown name gives IEBrowser, and Safari or
        /// Firefox throws, which _runTest records as a framework error.
        /// </summary>
        private WebBrowserObject _getBrowserObject(string browser, WebBrowserObject webBrowserObject, int browserProcessId)
        {
            if (webBrowserObject != null)
            {
                return webBrowserObject;
            }
            else if (browserProcessId == 0)
            {
                TestCommands.KillBrowserProcess(false, browser);
            }

            switch (browser.ToLower())
            {
                case ("ie"):
                    return new IEBrowser(browserProcessId);
                    
                case ("chrome"):
                    return new ChromeBrowser(browserProcessId);

                case ("safari"):
                   throw new Exception("Safari is currently not supported in this version.");
                case ("ff"):
                case ("firefox"):
                    throw new Exception("Fire fox is currently not supported in this version.");
                default:
                    return new IEBrowser(browserProcessId);
            }
        }

        /// <summary>
        /// Lists every result in testResults. The run hands it only the lines of pass
        /// countNumber, so each pass's file and verdict are its own.
        /// </summary>
        private void _createTestResultsFile(string testName, string testFileName, string testDescription, string testResultsLocation, Dictionary<TestData, Dictionary<int, List<TestLineResult>>> testResults, int countNumber)
        {

            // The header carries countNumber, the test name, the current time and the description.
            StringBuilder fileContents = new StringBuilder();
            fileContents.AppendLine("---------------START OF TEST(" + countNumber + ")-----------------");
            fileContents.AppendLine("Test Results for:"+testName);
            fileContents.AppendLine("Date run:"+DateTime.Now);
            fileContents.AppendLine("Test Description:"+testDescription);
            fileContents.AppendLine("Commands:");
            int noOfErrors = 0;
            foreach (KeyValuePair<TestData, Dictionary<int, List<TestLineResult>>> testEntry in testResults)
            {

                foreach (KeyValuePair<int, List<TestLineResult>> passEntry in testEntry.Value)
                {

                    foreach (TestLineResult testLineResult in passEntry.Value)
                    {
                        // Each line reads command, parameter, an empty field, message and True or
                        // False, separated by colons, with CR LF removed from the text parts.
                        fileContents.AppendLine(testLineResult.LineCommand.Replace("\r\n", "") + " : " + testLineResult.LineParameter.Replace("\r\n", "") +" :  : "+ testLineResult.LineMessage.Replace("\r\n","") +" : "+ testLineResult.LinePassed);
                        if (!testLineResult.LinePassed)
                        {
                            noOfErrors = noOfErrors + 1;

                        }
                    }
                }

            }
            // One failed line is enough: three lines with one failure give noOfErrors 1 and "Test
            // FAILED".
            fileContents.AppendLine(noOfErrors > 0 ? "Test FAILED" : "Test PASSED");
            fileContents.AppendLine("---------------END OF TEST-----------------");

            string folder = testResultsLocation;
            if (noOfErrors > 0)
            {
                try
                {
                    // A failed pass has its folder renamed with a "_Failed" suffix, and the report
                    // is written there. The delete after it removes the original folder only when
                    // it is empty, so a folder that could not be renamed keeps its results.
                    Directory.Move(testResultsLocation, testResultsLocation + "_Failed");
                }
                catch
                {

                }
                folder = testResultsLocation + "_Failed";
                try
                {
                    Directory.Delete(testResultsLocation,false);
                }
                catch
                {
                }

                
            }

            // The file name is the script file name plus the current ticks. The folder is made
            // when the pass ended before creating it.
            Directory.CreateDirectory(folder);
            string file = folder + @"\" + testFileName + "_" + DateTime.Now.Ticks + ".txt";
            // StreamWriter creates or overwrites the file, and WriteLine writes the builder's text
            // followed by one more line break.
            StreamWriter sw = new StreamWriter(file);
            sw.WriteLine(fileContents);
            sw.Close();
        }


        /// <summary>
        /// Raised once at the start of _runTest with the loaded scripts and the worker thread.
        /// </summary>
        public delegate void OnTestRunStart(Dictionary<int, string> TestLines, Thread thread);
        /// <summary>
        /// Raised once after every script has run, with results keyed by test and then by pass.
        /// </summary>
        public delegate void OnTestRunComplete(Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults, Thread thread);
        /// <summary>
        /// Passed to TestCommands.ExecuteTestCommand for each command line, along with that line's
        /// position.
        /// </summary>
        public delegate void OnTestCommandStart(string[] parameters, int lineNumber, Thread thread, WebBrowserObject  browserObject);
        public delegate void OnTestCommandCompleted(string[] parameters, int lineNumber, Thread thread, WebBrowserObject browserObject);
        /// <summary>
        /// Raised after OnTestRunComplete with the pass flag and the last exception text, which is
        /// empty when the flag is true.
        /// </summary>
        public delegate void OnTestRunCompleteSimple(bool isPassed, string errorMessage);


    }
}
