/*
 * Runs UI and database test scripts from the main window. It lists the .txt test files of a chosen
 * folder in a grid, runs the checked ones through WebAutomation.WebAuto one after another, and
 * shows each outcome in the grid and stored pass, fail and error counts in a stacked column chart.
 * runTest queues the checked rows in ListOfTestsToRun, and RunSelectedTests starts the first one.
 * Its completion callback, onTestRunComplete, records the results, updates and saves that row, and
 * calls RunSelectedTests again until the queue is empty; then the grid is refreshed from every
 * collected result and one e-mail is sent. Grid columns are read by index: 0 file name, 1 status,
 * 2 date, 3 run check box, 4 message, 5 browser. The form also keeps the test folder in
 * Personal\Settings.txt, opens recorder, history, chart-detail and help windows, and can generate
 * and compile a console program for one test.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using System.Threading;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using System.Linq;



using System.Data.SqlClient;

using System.Data.Entity;
using WebAuto.DataModel;

using WebAutoUtils;
using System.Collections.Generic;
using static WebAutoUtils.DataObjects;


using WebAutomation;
using WebAutomation.Browsers;
using MessageBox = System.Windows.MessageBox;
using TestData = WebAutomation.WebAuto.TestData;
using TestConfiguration = WebAutomation.WebAuto.TestConfiguration;

namespace WebAuto
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Adds the CP_NOCLOSE_BUTTON class style to the window class, which disables the Close
        /// command of the title bar and system menu. The form is then left through btnExit, which
        /// refuses while the status label says tests are running.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle |= CP_NOCLOSE_BUTTON;
                return createParams;
            }
        }

        
        /// <summary>
        /// Value of the Win32 CS_NOCLOSE class style. It is ORed into the base class style so the
        /// other styles are kept.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        
      
        /// <summary>
        /// Debug window for a single test. Each debug-mode run creates a new one and replaces this
        /// reference.
        /// </summary>
        TestDebug testDebugForm;
        public Form1()
        {
            InitializeComponent(); 
        }
       
        /// <summary>
        /// Comma-separated full paths of the checked tests, built by runTest and button2_Click with
        /// a leading ~ marker that is stripped afterwards.
        /// </summary>
        public string _testLines = "";
        /// <summary>
        /// Results of every test finished in the current batch, one dictionary per completed run in
        /// completion order. _updateGridRowStatus and _sendEmailOfResults read it, and
        /// RunSelectedTests replaces it with an empty list once the batch ends. Each dictionary
        /// maps a TestData to its line results grouped under int keys, and every status scan in
        /// this form skips key -1.
        /// </summary>
        public  List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> TestResultsList = new List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>>();
        /// <summary>
        /// Only the results of the most recently completed test, as a one-element list.
        /// _mapTestStatusToGridRow reads its element 0.
        /// </summary>
        public  List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> TestResultsOfTest = new List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>>();
        /// <summary>
        /// Every completed result, keyed by a sequential id that starts at 1. This form only adds
        /// to it and does not reset it when a batch ends.
        /// </summary>
        public Dictionary<int, Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> FullResultsOfTests = new Dictionary<int, Dictionary<TestData, Dictionary<int, List<TestLineResult>>>>();
      
      
        /// <summary>
        /// Queue of tests still to run, keyed by the grid file name with the full path as value.
        /// runTest fills it, and RunSelectedTests removes each entry as it starts that test. An
        /// empty queue tells RunSelectedTests the batch is over.
        /// </summary>
        public Dictionary<string, string> ListOfTestsToRun = new Dictionary<string, string>();
        /// <summary>
        /// File name of the test started last. It is used to find that test's results and grid row
        /// when it completes, and it is passed to SaveTestRun.
        /// </summary>
        public string CurrentTestRunning = "";
        public string CurrentTestLocationRunning = "";
        /// <summary>
        /// Access object for stored test runs, used for saving runs, chart counts and row tooltips.
        /// Form1_Load creates it before the chart is first filled.
        /// </summary>
        Data _data;

      

        /// <summary>
        /// Chooses the folder box text in three steps, and later steps win. First comes the
        /// designer default. Next comes the working directory's Tests subfolder, unless the working
        /// directory contains \bin\debug in any letter case. Last comes a non-empty
        /// DefaultTestFolder from the personal settings file. So working directory W with a stored
        /// folder S gives S, and with no stored folder gives W\Tests.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            _data = new Data();
            var curPath=Environment.CurrentDirectory;

            if (!curPath.ToLower().Contains(@"\bin\debug"))
            {
              txtFolderName.Text = curPath + @"\Tests";
            }
            var defaultTestsLocation = "";
          
            _loadPersonalSettings(ref defaultTestsLocation);
            if (!string.IsNullOrEmpty(defaultTestsLocation))
            {
                txtFolderName.Text = defaultTestsLocation;
            }

            // _data must already exist at this point, because _populateChart reads the stored
            // counts through it.
            _populateChart();
      
                  this.Text = "Bunny Chow-Integration Tester v" + Utils.GetVersionNumber();
        }


        
        /// <summary>
        /// Reads Personal\Settings.txt under the working directory and takes the second
        /// '|'-separated field of each line that starts with DefaultTestFolder, with every ';'
        /// removed. For example, DefaultTestFolder|D:\Suite; gives D:\Suite, which is the form
        /// _savePersonalSettings writes. A missing file leaves the value unchanged. Any exception
        /// is swallowed and the value found so far is kept, for example when a matching line has no
        /// '|' and Split(...)[1] is out of range.
        /// </summary>
        private void _loadPersonalSettings(ref string defaultTestsLocation)
        {
            string path = System.Environment.CurrentDirectory + @"\Personal\Settings.txt";
            try
            {
                if (File.Exists(path))
                {
                    // Open the file to read from.
                    string readText = "";

                    using (StreamReader sr = new StreamReader(path))
                    {
                        // Reading goes on to the end of the file, so the last non-empty
                        // DefaultTestFolder line wins.
                        while ((readText = sr.ReadLine()) != null)
                        {
                            if (readText.StartsWith("DefaultTestFolder"))
                            {
                                if (!string.IsNullOrEmpty(readText.Split('|')[1]))
                                {
                                    defaultTestsLocation = readText.Split('|')[1].Replace(";", "");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
               
            }

        }


        /// <summary>
        /// CheckForIllegalCrossThreadCalls is static, so this turns off detection of control access
        /// from other threads for the whole process before runTest starts. The run callbacks set it
        /// as well.
        /// </summary>
        private void btnRunTest_Click(object sender, EventArgs e)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            runTest();
          
        }

        /// <summary>
        /// Returns the folder box path joined by a backslash to the file name of the first row
        /// whose run box is ticked, or an empty string when none is ticked. Only debug mode uses
        /// it, and only when exactly one row is ticked.
        /// </summary>
        private string _getFirstCheckedTestToRun()
        {
            string result = "";

            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {

                // The check box cell holds a bool, whose text is True or False, so the lower-cased
                // text equals true only for ticked rows.
                var isChecked = dr.Cells[3].Value.ToString().ToLower() == "true";
                if (isChecked)
                {
                    var testNameLocation = dr.Cells[0].Value.ToString();
          
                    var testNameLocationFull =  txtFolderName.Text + @"\" + testNameLocation;

                    result=testNameLocationFull;
              
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gathers the ticked rows into _testLines and ListOfTestsToRun. It then either opens the
        /// single ticked test in the debug window, or minimizes the form and starts the batch. A
        /// repeated file name is queued once but still counts towards testCount.
        /// </summary>
        private void runTest()
        {
            string browserType = "";
            // ~ marks the start, each ticked test appends ,path, and the Replace calls below strip
            // the marker. Tests A and B in folder F give ~,F\A,F\B and then F\A,F\B. With no
            // ticked test the text stays ~, which becomes an empty string.
            _testLines = "~";
            int testCount = 0;
            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {
              
                var isChecked = dr.Cells[3].Value.ToString().ToLower() == "true";
                if (isChecked)
                {

                    // The queue key is the name exactly as shown in column 0. Later lookups by
                    // CurrentTestRunning depend on this key.
                    var testName = dr.Cells[0].Value.ToString();
                    string testNameLocation = txtFolderName.Text + @"\" + testName;
                 
                    _testLines += "," + testNameLocation;
                    if (!ListOfTestsToRun.ContainsKey(testName))
                    {
                        ListOfTestsToRun.Add(testName, testNameLocation);
                    }
                    testCount++;
                }
            }
          

            // Asks for confirmation only when two or more rows are ticked; a single test starts
            // without asking.
            if (testCount > 1)
            {
                var result = MessageBox.Show("Are you sure you want to run more than one test?", "Confirm multiple test run", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    // Nothing is queued for a run the user declined.
                    ListOfTestsToRun.Clear();
                    return;
                }
            }
            _testLines = _testLines.Replace("~,", "").Replace("~", "");


            // With no ticked row both values are empty, so a message is shown and nothing starts.
            if (string.IsNullOrEmpty(_testLines) || ListOfTestsToRun.Count == 0)
            {
                MessageBox.Show("No test files have been selected to run!");
            }
            else
            {
                // Debug mode only opens the single checked test in the TestDebug window by its
                // full path. It does not start the batch, so nothing stays queued.
                if (chkDebug.Checked)
                {
                    ListOfTestsToRun.Clear();

                    if (testCount > 1)
                    {
                        MessageBox.Show("You cannot debug more than one selected test!");
                    }
                    else
                    {
                        var testNameLocationFull = _getFirstCheckedTestToRun();
                        if (string.IsNullOrEmpty(testNameLocationFull)) { MessageBox.Show("Cannot get the single checked test!"); }
                        else
                        {
                          
                        testDebugForm = new TestDebug();
                        testDebugForm.PopulateDebugBox(testNameLocationFull);
                        testDebugForm.Show();
                        }
                    }
                   

                }
                else
                {
                    // The status text contains the word running, which btnExit checks before it
                    // lets the application close.
                    lblTestStatus.Text = DateTime.Now.ToString() +
                                         "..Tests running...please wait...";
                    WindowState = FormWindowState.Minimized;

                    // Starts only the first queued test. onTestRunComplete starts each of the
                    // others in turn.
                    RunSelectedTests();
                   }
            }

        

        }

        /// <summary>
        /// Marks the first row whose file name equals testName exactly, with letter case counted,
        /// as Running.. and paints all six cells Wheat.
        /// </summary>
        private void _setRowStatus(string testName)
        {
            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {
                if (dr.Cells[0].Value.ToString() == testName)
                {
                    dr.Cells[1].Value = "Running..";
                    dr.Cells[0].Style.BackColor = Color.Wheat;
                    dr.Cells[1].Style.BackColor = Color.Wheat;
                    dr.Cells[2].Style.BackColor = Color.Wheat;
                    dr.Cells[3].Style.BackColor = Color.Wheat;
                    dr.Cells[4].Style.BackColor = Color.Wheat;
                    dr.Cells[5].Style.BackColor = Color.Wheat;

                    break;
                }
            }
        }
        /// <summary>
        /// Names are matched case-insensitively, and only the first matching row is updated and,
        /// unless saveRun is false, saved. A framework error takes precedence over a failure.
        /// Violet and Red are the same colours used for the Error and Failed chart series.
        /// </summary>
        private void _updateRowStatus(string testName, bool isFailed, bool isFrameworkErr, string errorMessage, string resultFolderLocation, string browser, bool saveRun = true)
        {
            string testResult = "";
             var msg = errorMessage;
            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {
                // The names are lower-cased on both sides. A name that differs from the grid text
                // only in letter case still finds its row.
                if (dr.Cells[0].Value.ToString().ToLower()== testName.ToLower())
                {
                    if (isFrameworkErr)
                    {
                        testResult = "Error";
                        dr.Cells[1].Value = "Error";
                        dr.Cells[0].Style.BackColor = Color.Violet;
                        dr.Cells[1].Style.BackColor = Color.Violet;
                        dr.Cells[2].Style.BackColor = Color.Violet;
                        dr.Cells[3].Style.BackColor = Color.Violet;
                        dr.Cells[4].Style.BackColor = Color.Violet;
                        dr.Cells[4].Value = errorMessage;
                        dr.Cells[5].Style.BackColor = Color.Violet;
                      
                    }
                    else
                    {
                        if (isFailed)
                        {
                            testResult = "Failed";
                            dr.Cells[1].Value = "Failed";
                            dr.Cells[0].Style.BackColor = Color.Red;
                            dr.Cells[1].Style.BackColor = Color.Red;
                            dr.Cells[2].Style.BackColor = Color.Red;
                            dr.Cells[3].Style.BackColor = Color.Red;
                            dr.Cells[4].Style.BackColor = Color.Red;
                            dr.Cells[4].Value = errorMessage;
                            dr.Cells[5].Style.BackColor = Color.Red;
                          
                        }
                        else
                        {
                            testResult = "Passed";
                            dr.Cells[1].Value = "Passed";
                            dr.Cells[0].Style.BackColor = Color.GreenYellow;
                            dr.Cells[1].Style.BackColor = Color.GreenYellow;
                            dr.Cells[2].Style.BackColor = Color.GreenYellow;
                            dr.Cells[3].Style.BackColor = Color.GreenYellow;
                            dr.Cells[4].Style.BackColor = Color.GreenYellow;
                            dr.Cells[4].Value = errorMessage;
                            dr.Cells[5].Style.BackColor = Color.GreenYellow;
                        }
                    }
                    // The date is shown as day, abbreviated month, four-digit year and 24-hour
                    // time. The same DateTime value is passed to SaveTestRun.
                    var dateRun = DateTime.Now;
                    dr.Cells[2].Value = dateRun.ToString("dd MMM yyyy HH:mm:ss");

                    //Save UI Result
                    if (testResult == "Failed" || testResult =="Error")
                    {
                        // For Failed and Error runs the stored results location gets _Failed
                        // appended, so a location X is saved as X_Failed. Passed runs keep X. The
                        // grid shows no location.
                        resultFolderLocation = resultFolderLocation + "_Failed";
                    }

                    // _mapTestStatusToGridRow calls this with the default true as each test
                    // completes, and those calls store the run.
                    if (saveRun)
                    {
                        _data.SaveTestRun(testName, CurrentTestRunning, CurrentTestLocationRunning, dateRun, testResult, msg, resultFolderLocation,browser);
                    }
                    break;
                    
                }
            }
        }

        /// <summary>
        /// Starts the next queued test or, when the queue is empty, finishes the batch.
        /// onTestRunComplete calls this again after each test, so the tests run one at a time in
        /// the order the dictionary yields them.
        /// </summary>
        public void RunSelectedTests()
        {
           
             // testDescriptions refers to the same dictionary object as ListOfTestsToRun. The
             // Remove below therefore shrinks the queue itself.
             Dictionary<string, string> testDescriptions = ListOfTestsToRun;

            if (testDescriptions.Count > 0)
            {

                foreach (var td in testDescriptions)
                {
                    var testNameOrDesc = td.Key;

                    //Test file location
                    var testLocation = td.Value;
                    _setRowStatus(testNameOrDesc);
                    CurrentTestRunning = testNameOrDesc;
                    CurrentTestLocationRunning = testLocation;



                    // A new configuration is built from the application settings for each test.
                    // The DefaultEndURL key fills DefaultEndOrFailURL. DefaultRecordVideo counts
                    // as on when it is true, yes or 1 in any letter case.
                    var testConfig = new TestConfiguration();
                    testConfig.DefaultBrowser = System.Configuration.ConfigurationManager.AppSettings["DefaultBrowser"];
                    testConfig.DefaultStartURL = System.Configuration.ConfigurationManager.AppSettings["DefaultStartURL"];
                    testConfig.DefaultEndOrFailURL = System.Configuration.ConfigurationManager.AppSettings["DefaultEndURL"];
                    testConfig.DefaultTestRepo = System.Configuration.ConfigurationManager.AppSettings["DefaultTestRepoLocation"];
                    testConfig.DefaultSQLConnection = System.Configuration.ConfigurationManager.AppSettings["DefaultDatabaseConnection"];
                    // Convert.ToInt32 gives 0 when the DefaultIterations key is missing, and
                    // throws for text that is not a whole number.
                    testConfig.DefaultIterations=Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DefaultIterations"]);
                    testConfig.DefaultRecordVideo = (System.Configuration.ConfigurationManager.AppSettings["DefaultRecordVideo"].ToLower() == "true" || System.Configuration.ConfigurationManager.AppSettings["DefaultRecordVideo"].ToLower() == "yes" || System.Configuration.ConfigurationManager.AppSettings["DefaultRecordVideo"].ToLower() == "1");

                    // WebAuto gets the test file path and the configuration. RunTest gets the
                    // start, completion and per-command callbacks of this form and the exception
                    // rules from WebAutoUtils.General.
                    var webAuto = new WebAutomation.WebAuto(testLocation, testConfig);
                    webAuto.RunTest(onTestRunStart,
                        onTestRunComplete, onTestCommandStart, null, false, null, WebAutoUtils.General.GetExceptionRules(), null);
                    // The entry is removed before the loop exits, so the enumeration never
                    // continues over the changed dictionary and the next call picks another test.
                    ListOfTestsToRun.Remove(testNameOrDesc);
                    break; //Only one of these tests, we will recall the RunSelectedTests procedure after each one has been run
                }

            }
            else
            {
                // An empty dictionary means the whole batch has finished. The grid is refreshed
                // from every collected result (each run was saved when it completed) and one
                // e-mail is sent. Then the shared state is reset so the next batch starts with an
                // empty result list and TestId 0.
                _updateGridRowStatus(TestResultsList); //Pass the tests results so that grid can be updated

                _sendEmailOfResults();
                //Reset the full results list
                TestResultsList = new List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>>();
                WebAutomation.WebAuto.TestId = 0;
                TestCommands.DisposeVariables();
                // Restores the window that runTest minimized when the batch started.
                WindowState = FormWindowState.Normal;
            }



        }

        /// <summary>
        /// Recomputes the outcome of each collected result and writes it to its grid row without
        /// saving it again. For each non-empty dictionary, the first pass takes the browser and the
        /// test file name from each TestData in turn and sets isTestFailed from each line's
        /// LinePassed, stopping at the first line that did not pass. The second pass does the same
        /// with IsFrameworkError and keeps that line's message and results folder. When no line
        /// matches, the flags and the message come from the last line scanned.
        /// </summary>
        private void _updateGridRowStatus(List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> testResults=null)
        {
            bool isTestFailed = false;
            string testBrowser = "";
        var testName = CurrentTestRunning;

         foreach (var t in testResults)
         {
             var count = t.Count();
           
            {
            
            if (count > 0)
            {
  
            foreach (var testData in t)
            {
                testName = "";
                var tRes = testData;
                testBrowser = tRes.Key.TestBrowser;
                testName = tRes.Key.TestFileName;
                var td = tRes.Value;

                // Suppose key 0 holds one passing line and key 1 holds a passing line and then a
                // failing one. Key -1 is skipped, the failing line under key 1 sets isTestFailed,
                // and the three breaks leave with that TestData's name and browser.
                foreach (var kv in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                {
                   
                    foreach (var r in kv.Value)
                    {
                        //if 1 fails,then all fails
                        var res = r;
                        isTestFailed = !res.LinePassed;
                        if (isTestFailed) { break; }
                    }

                    if (isTestFailed)
                    {
                        break;
                    }
                    
                }

                if (isTestFailed)
                {
                    break;
                }
            }

                var isFrameworkError = false;
                var frameworkErrMsg = "";
                var resultfolderLocation = "";
                // The framework pass scans again from the first TestData, so a framework error is
                // found even after the failure pass stopped early.
                foreach (var testData in t)
                {
                  
                    var tRes = testData;
                    var td = tRes.Value;
                    foreach (var kv in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                    {

                        foreach (var r in kv.Value)
                        {
                            //if 1 fails,then all fails
                            var res = r;
                            isFrameworkError = res.IsFrameworkError;
                            frameworkErrMsg = res.LineMessage;
                            resultfolderLocation = res.ResultsFolderLocation;
                            if (isFrameworkError) { break; }
                        }

                        if (isFrameworkError)
                        {
                            break;
                        }

                    }

                    if (isFrameworkError)
                    {
                        break;
                    }
                }
            

                // saveRun is false here because each of these runs was already stored when it
                // completed.
                _updateRowStatus(testName, isTestFailed, isFrameworkError, frameworkErrMsg, resultfolderLocation,testBrowser, false);

             
            }

         }
            
            }
        }
        private void onTestCommandStart(string[] param, int iLineCount, Thread thread, WebBrowserObject browserObject)
        {
        }
        private void onTestRunStart(Dictionary<int, string> TestLines, Thread thread)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
        
        }
        /// <summary>
        /// Called once for each finished test. It stores the results three ways (latest only, batch
        /// list and numbered history), updates and saves that test's grid row, and then hands
        /// control back to RunSelectedTests.
        /// </summary>
        private void onTestRunComplete(Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults, Thread thread)
        {
            // The grid, chart and status are changed on the window's thread.
            if (InvokeRequired)
            {
                Invoke(new Action(() => onTestRunComplete(TestResults, thread)));
                return;
            }
            Control.CheckForIllegalCrossThreadCalls = false;
            lblTestStatus.Text = DateTime.Now.ToString() + "..Tests Completed.";

      
            //Add the final test result
            List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> testResultsOfTest = new List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>>();
            testResultsOfTest.Add(TestResults);
            // This must be set before _mapTestStatusToGridRow below, which reads element 0 of this
            // list.
            TestResultsOfTest = testResultsOfTest;  //This is the complete test results for just the current test(not all the tests)

            // The batch list is what the end-of-batch grid refresh and the e-mail read.
            TestResultsList.Add(TestResults);  //This combines all the tests that have been run

            // Ids run 1, 2, 3 and so on: an empty history gives 1 and a history of n entries gives
            // n + 1, so after two tests the third is stored as 3. Dictionary.Add throws on an
            // existing key, so the numbering relies on this being the only place that adds.
            var testID = FullResultsOfTests.Count();
            if (testID > 0)
            {
                testID = testID + 1;
            }
            else
            {
                testID = 1;
            }

            FullResultsOfTests.Add(testID, TestResults);
            //Update Test chart
            _drawTestCommandTimeChart();

            //Update the grid
            _mapTestStatusToGridRow();
            //Update the test status text
            _setStatus();
          
             // This call must stay last. It either starts the next test, or, for an empty queue,
             // reads TestResultsList, which now includes this result, for the final refresh and
             // e-mail.
             RunSelectedTests();

          
        }

        /// <summary>
        /// Builds one TestDataResults for each collected result and sends them all in a single
        /// General.SendEmail call. The flags and messages come from _testStatus, and the names,
        /// folders and browser come from the first TestData key of that dictionary. A dictionary
        /// with no entries still adds an object with only default fields.
        /// </summary>
        private void _sendEmailOfResults()
        {
            var totalTests = 0;
            List<TestDataResults> tdResults = new List<TestDataResults>();
          
            foreach (var test in TestResultsList)
            {
                
                bool isFailed = false;
                bool isFrameworkErr = false;
                string failErrorMessage = "";
                string frameworkErrorMessage = ""; 
                TestDataResults tdResult = new TestDataResults();
                // totalTests also serves as the index into TestResultsList, so
                // TestResultsList[totalTests] is the same dictionary as test.
                _testStatus(TestResultsList[totalTests], ref isFailed, ref isFrameworkErr, ref failErrorMessage, ref frameworkErrorMessage);
                var result= TestResultsList[totalTests];
                foreach (KeyValuePair<TestData, Dictionary<int, List<TestLineResult>>> kv in result)
                {
                    tdResult.TestName  = kv.Key.TestName;
                    tdResult.TestFileName= kv.Key.TestFileName;
                    tdResult.TestDescription = kv.Key.TestDescription;
                    tdResult.TestResultsFolder = kv.Key.TestResultsFolder;
                    tdResult.TestBrowser = kv.Key.TestBrowser;
                    tdResult.TestLogFolderLocation = kv.Key.TestLogFolderLocation;
                    tdResult.IsFailed = isFailed;
                    tdResult.IsFrameworkErr = isFrameworkErr;
                    tdResult.FailErrorMessage = failErrorMessage;
                    tdResult.FrameworkErrorMessage = frameworkErrorMessage;
                    break;
                }
                tdResults.Add(tdResult);
                totalTests++;
            }
            var testReportUrl = "";
            General.SendEmail("BunnyChow-Integration Tester " + Utils.GetVersionNumber() + " Win form process", "BunnyChow Automation Results", tdResults, ref testReportUrl);
           
        }

        private void _setStatus()
        {
          var  testIndex = 0;

            
            foreach (var test in TestResultsOfTest)
            {
                bool isFailed = false;
                bool isFrameworkErr = false;
                string failErrorMessage = "";
                string frameworkErrorMessage = "";
               _testStatus(TestResultsOfTest[testIndex],ref isFailed,ref isFrameworkErr,ref failErrorMessage,ref frameworkErrorMessage);                       
               testIndex++;
            }
        }

        /// <summary>
        /// Fills the four ref values from one result dictionary in two scans that skip key -1. The
        /// first scan sets isFailed and failErrorMessage from each line in turn and stops at the
        /// first line that did not pass. The second scan does the same with IsFrameworkError and
        /// frameworkErrorMessage. When no line matches, the values come from the last line scanned,
        /// so a passing test reports its last line's message. With no lines at all, the caller's
        /// starting values stay.
        /// </summary>
        private  void _testStatus(Dictionary<TestData, Dictionary<int, List<TestLineResult>>> TestResults, ref bool isFailed, ref bool isFrameworkErr, ref string failErrorMessage, ref string frameworkErrorMessage)
        {
            foreach (KeyValuePair<TestData, Dictionary<int, List<TestLineResult>>> kv in TestResults)
            {
                var td = kv.Value;
                
                foreach (var kvStep in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                  
                {

                    foreach (var r in kvStep.Value)
                    {
                        //if 1 fails,then all fails
                        var res = r;
                        isFailed = !res.LinePassed;
                        failErrorMessage = res.LineMessage;
                        if (isFailed) { break; }
                    }

                    if (isFailed)
                    {
                        break;
                    }
                  
                }

                if (isFailed)
                {
                    break;
                }
            }

            //Framework
            foreach (KeyValuePair<TestData, Dictionary<int, List<TestLineResult>>> kv in TestResults)
            {
                var td = kv.Value;
               
                foreach (var kvStep in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                {

                    foreach (var r in kvStep.Value)
                    {
                        //if 1 fails,then all fails
                        var res = r;
                        isFrameworkErr = res.IsFrameworkError;
                        frameworkErrorMessage = res.LineMessage;
                        if (isFrameworkErr) { break; }
                    }

                    if (isFrameworkErr)
                    {
                        break;
                    }

                }

                if (isFrameworkErr)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Works out the outcome of the test that just finished, writes and saves it to its grid
        /// row, and then rebuilds the chart. With no matching TestData, neither the row nor the
        /// chart changes.
        /// </summary>
        private void _mapTestStatusToGridRow(List<Dictionary<TestData, Dictionary<int, List<TestLineResult>>>> testResults = null)
        {
            bool isFailed = false;
            string testBrowser = "";

            // Keeps the TestData entries whose TestName or TestFileName equals the queue key of
            // the running test. A testResults argument, when given, replaces this source with its
            // element 0.
            IEnumerable<KeyValuePair<TestData,Dictionary<int,List<TestLineResult>>>> testGroup = TestResultsOfTest[0].Where(i => i.Key.TestName == CurrentTestRunning || i.Key.TestFileName == CurrentTestRunning);

            if (testResults != null)
            {           

                    var tResult = testResults[0];

                    testGroup = tResult.Where(i => i.Key.TestName == CurrentTestRunning || i.Key.TestFileName == CurrentTestRunning);

            }
            var count = testGroup.Count();
           
            
                 {
            if (count > 0)
            {
               

                foreach (var testData in testGroup)
                {
                    var tRes = testData;
                    testBrowser = tRes.Key.TestBrowser;
                    var td = tRes.Value;

                    // This is the same failure scan as _testStatus, except that the browser comes
                    // from the TestData visited last.
                    foreach (var kv in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                    {

                        foreach (var r in kv.Value)
                        {
                            //if 1 fails,then all fails
                            var res = r;
                            isFailed = !res.LinePassed;
                            if (isFailed) { break; }
                        }

                        if (isFailed)
                        {
                            break;
                        }

                    }

                    if (isFailed)
                    {
                        break;
                    }
                }


                //Framework

                bool isFrameworkErr = false;
                string resultfolderLocation = "";
                var frameworkErrorMessage = "";


                // The framework scan also keeps the results folder of the line where it stops, or
                // of the last line scanned.
                foreach (var testData in testGroup)
                {
                    var tRes = testData;
                    var td = tRes.Value;
                    foreach (var kv in td.Where(i => i.Key > -1)) //-1 is the Next iteration object
                    {

                        foreach (var r in kv.Value)
                        {
                            //if 1 fails,then all fails
                            var res = r;
                            isFrameworkErr = res.IsFrameworkError;
                            frameworkErrorMessage = res.LineMessage;
                            resultfolderLocation = res.ResultsFolderLocation;
                            if (isFrameworkErr) { break; }
                        }

                        if (isFrameworkErr)
                        {
                            break;
                        }


                    }

                    if (isFrameworkErr)
                    {
                        break;
                    }
                }
                // The run is saved first, because saveRun defaults to true. Only then does
                // _populateChart read the stored counts, so the chart is rebuilt after this run is
                // stored.
                _updateRowStatus(CurrentTestRunning, isFailed, isFrameworkErr, frameworkErrorMessage, resultfolderLocation, testBrowser);
                _populateChart();
            }

                 }
               
            
           
           
            }
        

        /// <summary>
        /// Rebuilds the chart from stored run counts. Each row from GetTestRunStatusCount_Chart("")
        /// adds one stacked column per test name, with the passed, failed and error counts in
        /// Series1, Series2 and Series3. These series names must stay in step with
        /// chTestCommandTime_MouseDoubleClick, which maps them back to a status.
        /// </summary>
        private void _populateChart()
        {
            var testResultsFull = _data.GetTestRunStatusCount_Chart("").ToList(); //Get all test runs at once from DB

            ChartArea ca = new ChartArea("ChartArea1");
            chTestCommandTime.Series.Clear();
            // Clearing the chart areas also removes the Default area set up in the designer; the
            // new ChartArea1 replaces it.
            chTestCommandTime.ChartAreas.Clear();

            
            chTestCommandTime.ChartAreas.Add(ca);
            chTestCommandTime.Series.Add("Series1");
            chTestCommandTime.Series.Add("Series2");
            chTestCommandTime.Series.Add("Series3");

            // The chart type and colour are set while the points are added. Each row adds one
            // point to every series at the same X, which stacks the three counts into one column.
            foreach (var info in testResultsFull)
            {

                chTestCommandTime.Series[0].ChartType = SeriesChartType.StackedColumn;
                chTestCommandTime.Series[1].ChartType = SeriesChartType.StackedColumn;
                chTestCommandTime.Series[2].ChartType = SeriesChartType.StackedColumn;

                chTestCommandTime.Series[0].Color = Color.LawnGreen;
                chTestCommandTime.Series[1].Color = Color.Red;
                chTestCommandTime.Series[2].Color = Color.Violet;

                chTestCommandTime.Series[0].Points.AddXY(info.TestName, info.Passed);
                chTestCommandTime.Series[1].Points.AddXY(info.TestName, info.Failed);
                chTestCommandTime.Series[2].Points.AddXY(info.TestName, info.Error);

            }

            // Lets the user move cursors and select ranges on both axes of the new area.
            ca.CursorX.IsUserEnabled = true;
            ca.CursorX.IsUserSelectionEnabled = true;
            ca.CursorY.IsUserEnabled = true;
            ca.CursorY.IsUserSelectionEnabled = true;
        }

        private void _drawTestCommandTimeChart()
        {
        }

    

        private void cboListofTests_SelectedIndexChanged(object sender, EventArgs e)
        {
         
        }


        /// <summary>
        /// The Run, select-all and create-exe controls are enabled only after a folder that exists
        /// has been loaded, and an empty or missing path disables them again. A successful load
        /// also stores the folder as the personal default.
        /// </summary>
        private void btnLoadTests_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtFolderName.Text))
            {
                chkSelectAllNone.Enabled = false;
                btnRunTest.Enabled = false;
                btnCreateEXE.Enabled = false;
                MessageBox.Show("Please enter a test folder path!");

            }
            else
            {
                if (!Directory.Exists(txtFolderName.Text))
                {
                    chkSelectAllNone.Enabled = false;
                    btnRunTest.Enabled = false;
                    btnCreateEXE.Enabled = false;
                    MessageBox.Show("The test folder path does not exist!");
                }
                else
                {
                    _loadTestsInGrid();
                    btnRunTest.Enabled = true;
                    chkSelectAllNone.Enabled = true;
                    btnCreateEXE.Enabled = true;
                    _savePersonalSettings();
                }
            }

        }

        /// <summary>
        /// Rewrites Personal\Settings.txt. Every line is kept, except that lines starting with
        /// DefaultTestFolder become DefaultTestFolder|folder; which is the form
        /// _loadPersonalSettings reads. Nothing is created when the file is missing, a file with no
        /// such line gets none added, and any exception is swallowed.
        /// </summary>
        private void _savePersonalSettings()
        {
            string path = System.Environment.CurrentDirectory + @"\Personal\Settings.txt";
         try
         {
            if (File.Exists(path))
            {
                // Open the file to read from.
               string readText = "";
               string writeText = "";
               using (StreamReader sr = new StreamReader(path))
               {
                   while ((readText = sr.ReadLine()) != null)
                   {
                       if (readText.StartsWith("DefaultTestFolder"))
                       {
                           readText = "DefaultTestFolder|" + txtFolderName.Text + ";";

                       }
                       writeText += readText + Environment.NewLine;
                   }
               }

               FileInfo fi = new FileInfo(path);
             
                 // The whole file was read and the reader closed before this point, so the same
                 // file can be reopened here with Truncate and written from the start.
                 using (TextWriter tw = new StreamWriter(fi.Open(FileMode.Truncate)))
                {
                    tw.Write(writeText);
                }

               }
         }
         catch (Exception e)
         {

         }
        }

        /// <summary>
        /// Lists only the files directly in the folder; subfolders are not searched. The extension
        /// is compared with letter case counted, so a .TXT file is skipped. Each file adds one row,
        /// with its browser read through TestFileReader and its run box ticked, and every row is
        /// then reset to Waiting... on white.
        /// </summary>
        private void _loadTestsInGrid()
        {
            dataGridView1.Rows.Clear();
            dataGridView1.ReadOnly = false;
            string[] fileEntries = Directory.GetFiles(txtFolderName.Text);
            foreach (var f in fileEntries)
            {
                FileInfo fi = new FileInfo(f);
                if (fi.Extension == ".txt")
                {
                    var testBrowser = TestFileReader.GetTestData(f).TestBrowser;
                    var fileName = fi.Name;
                    // The values follow the column order: name, status, date, run box, message,
                    // browser.
                    dataGridView1.Rows.Add(fileName, "", "", true, "", testBrowser);

                }
            }

            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {
                dr.Cells[1].Value = "Waiting...";
                dr.Cells[0].Style.BackColor = Color.White;
                dr.Cells[1].Style.BackColor = Color.White;
                dr.Cells[2].Style.BackColor = Color.White;
                dr.Cells[3].Style.BackColor = Color.White;
                dr.Cells[4].Style.BackColor = Color.White;
                dr.Cells[5].Style.BackColor = Color.White;

            }


        }

        /// <summary>
        /// Opens the modal history window for the test in the row of the first selected cell.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridView1.SelectedCells.Count > 0)
            {

                var cells = dataGridView1.SelectedCells;
                // The test file name is in column 0 of the selected cell's row.
                var  cellVal = dataGridView1.Rows[cells[0].RowIndex].Cells[0].Value;
                // TestFileName is set to the full path before Init, in place of whatever the
                // reader returned.
                var testFile = txtFolderName.Text + @"\" + cellVal;
                var obj = TestFileReader.GetTestData(testFile);
                obj.TestFileName = testFile;
                var testHistoryWindow=new TestHistoryResults();
                testHistoryWindow.Init(obj);
                testHistoryWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the UI test recorder as a modal dialog.
        /// </summary>
        private void btnRecordtest_Click(object sender, EventArgs e)
        {
            IERecorder ier = new IERecorder();
            ier.ShowDialog();
        }

    

        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Blocks exit while the status label contains the text running, which runTest sets when a
        /// batch starts.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
           if (lblTestStatus.Text.Contains("running"))
           {
               System.Windows.MessageBox.Show("You cannot exit because tests are running!!");
           }
           else
           {
               System.Windows.Forms.Application.Exit();
           }
        }

        /// <summary>
        /// A path is copied into the folder box only when the dialog returns OK. Tests are not
        /// loaded until Load Tests is clicked.
        /// </summary>
        private void btnOpenFolderDialog_Click(object sender, EventArgs e)
        {
            var result = folderBrowserDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                txtFolderName.Text = folderBrowserDialog1.SelectedPath;

            }
        }

        /// <summary>
        /// Each row's run box is set to the opposite of this box. Rows load ticked, so ticking
        /// Select/Un-Select all clears every row and unticking it ticks them again.
        /// </summary>
        private void chkSelectAllNone_CheckedChanged(object sender, EventArgs e)
        {
            try
            {

               
            if (dataGridView1.Rows.Count > 0)
            {
                var result = chkSelectAllNone.Checked;
                foreach (DataGridViewRow dr in dataGridView1.Rows)
                {

                    dr.Cells[3].Value = !result;

                }
            }
        }
            catch (Exception ex)
            {
                MessageBox.Show("An error ocurred.Try closing and re-opening the application.\n" + ex.Message);
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets column 0's tooltip to stored run totals for the entered row's test. For example, 3
        /// Passed and 1 Failed give Total Test Runs:4, Total Passed:3, Total Failed:1 and Total
        /// Errors:0 on separate lines. A test with no stored runs gets the no-execution text.
        /// </summary>
        private void dataGridView1_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Mono raises RowEnter from Rows.Add before it fills the new row's cells.
            if (dataGridView1.Rows[e.RowIndex].Cells[0].Value == null) return;
            var TestName = dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString();
            var totalTestRuns = 0;
              var totalPassedTests = 0;
            var totalFailedTests = 0;
            var totalErrorTests = 0;

            // Each returned row holds a RunStatus and a Count, and the total is the sum of Count
            // over all rows.
            List<pr_GetTestRunStatusCount_Result> data = _data.GetTestRunStatusCount(TestName).ToList();
            if (null != data)
            {
                totalTestRuns = data.Sum(item => Convert.ToInt32(item.Count));
            }
            var dataTipText = "No execution of this test was done";

            if (totalTestRuns > 0)
            {
                dataTipText = "Total Test Runs:" + totalTestRuns + "\n";
                    

                // RunStatus is matched exactly, so counts under any other status are in the total
                // but in none of the three lines.
                totalPassedTests = data.Where(i => i.RunStatus == "Passed").Sum(item => Convert.ToInt32(item.Count));
                totalFailedTests = data.Where(i => i.RunStatus == "Failed").Sum(item => Convert.ToInt32(item.Count));
                totalErrorTests = data.Where(i => i.RunStatus == "Error").Sum(item => Convert.ToInt32(item.Count));

                dataTipText += "Total Passed:" + totalPassedTests + "\n";
                dataTipText += "Total Failed:" + totalFailedTests + "\n";
                dataTipText += "Total Errors:" + totalErrorTests + "\n";

            }
            dataGridView1.Rows[e.RowIndex].Cells[0].ToolTipText = dataTipText;


        }

        private void dataGridView1_RowLeave(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Opens the database test recorder as a modal dialog.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            DBTestRecorder db = new DBTestRecorder();
            db.ShowDialog();
        }

        /// <summary>
        /// Shows the count of the hovered segment, which is the Y value added in _populateChart.
        /// </summary>
        private void chTestCommandTime_GetToolTipText(object sender, ToolTipEventArgs e)
        {

            var c = (Chart)sender;

            // Check the mouse cursor hits the bar.
            if (e.HitTestResult.ChartElementType == ChartElementType.DataPoint)
            {
                var dp = (DataPoint)e.HitTestResult.Object;

                e.Text = dp.YValues[0].ToString();
            }
        }

        /// <summary>
        /// Opens a modal ChartData window for each data point under the cursor. It passes the test
        /// name from the point's axis label and the status that matches the point's series.
        /// </summary>
        private void chTestCommandTime_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Get mouse position
            var mousePoint = e.Location;

            // Fetch the hit test result
            HitTestResult[] results = chTestCommandTime.HitTest(mousePoint.X, mousePoint.Y, false,
                                        ChartElementType.DataPoint);
            foreach (var result in results)
            {
                if (result.ChartElementType == ChartElementType.DataPoint)
                {
                    var series = result.Series;
                    var point = result.Object as DataPoint;

                    var testName = point.AxisLabel;
                    string testStatus = "";
                    if (series != null)
                    {
                    // The names are compared in lower case. Any series other than the three from
                    // _populateChart leaves the status empty.
                    switch (series.Name.ToLower())
                    {
                        case "series1":
                            testStatus = "Passed";
                            break;
                        case "series2":
                            testStatus = "Failed";
                            break;
                        case "series3":
                            testStatus = "Error";
                            break;
                        default:
                            break;
                    }

                    ChartData chData = new ChartData();
                    chData.TestNameVar = testName;
                    chData.TestStatusVar = testStatus;
                    chData.ShowDialog();
                    }
                }


            }


        }



        /// <summary>
        /// Creates a console program for exactly one ticked test. The designer hides this button,
        /// and a folder load enables it.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            _testLines = "~";
            int testCount = 0;
            foreach (DataGridViewRow dr in dataGridView1.Rows)
            {

                var isChecked = dr.Cells[3].Value.ToString().ToLower() == "true";
                if (isChecked)
                {

                    var testName = dr.Cells[0].Value.ToString();
                    var testNameLocation = txtFolderName.Text + @"\" + testName;
                    _testLines += "," + testNameLocation;
                    testCount++;
                }
            }
            // This uses the same ~ marker handling as runTest, so a single ticked test leaves just
            // its full path, which is passed on as the file to build.
            _testLines = _testLines.Replace("~,", "").Replace("~", "");

            if (string.IsNullOrEmpty(_testLines))
            {
                MessageBox.Show("A test file has not been selected!");
            }
            else
            {
                if (testCount > 1)
                {
                    MessageBox.Show("You can only select one file at a time!");
                }
                else
                   _createTestExe(_testLines);

            }



        }

        void _onTestRunCompleteSimple(bool isPassed, string errorMessage)
        {
            Console.WriteLine("Complete-Error Messages:" + errorMessage);
        }

        /// <summary>
        /// Builds a folder named after the test file, minus .txt, beside that file. It then removes
        /// old .cs and .exe files from that folder, copies the working directory's files into it,
        /// writes a C# console program there and compiles it. For T\login.txt the folder is T\login
        /// and the source is T\login\login.cs.
        /// </summary>
        private void _createTestExe(string fileFullPathAndName)
        {
           
           
            //Copy source file name with additional code and create a new cs file named after the source test file name
            var testFileInfo = new FileInfo(fileFullPathAndName);

            var testFileName = testFileInfo.Name.Replace(".txt","");

                string createPath =testFileInfo.Directory.FullName + @"\" + testFileName;
                // An existing folder is reused, and only its .cs and .exe files are deleted; other
                // files stay and may be overwritten by the copy below.
                if (!Directory.Exists(createPath))
                {
                    
                    Directory.CreateDirectory(createPath);
                }
                else //delete existing cs and exe files
                {
                    var filesExisting = new DirectoryInfo(createPath).GetFiles();
                    foreach (var file in filesExisting)
                    {
                        if (file.Extension == ".cs")
                        {
                            file.Delete();   
                        }
                        if (file.Extension == ".exe")
                        {
                            file.Delete();   
                        }
                    }
                }

                //Copy WebAutomation dll, ini and any other supporting files from current directory
               var currentDir= System.Environment.CurrentDirectory;
               // Copying overwrites files of the same name. Only files directly in the working
               // directory are copied, not its subfolders.
               var filesInCurrentDir = new DirectoryInfo(currentDir).GetFiles();
               foreach(var file in filesInCurrentDir)
               {

                   System.IO.File.Copy(file.FullName,createPath+ @"\" + file.Name, true);
                   
               }

                var sourceName = createPath + @"\" +testFileInfo.Name.Replace(".txt", ".cs");

                TextWriter tw = new StreamWriter(sourceName);
                tw.WriteLine("using System;");
                tw.WriteLine("using System.Collections.Generic;");
                tw.WriteLine("using System.Runtime.InteropServices;");
                tw.WriteLine("using System.Threading;");
                tw.WriteLine("using System.IO;");
                tw.WriteLine("using System.Reflection;");
                tw.WriteLine("namespace WebAutoSingle");
                tw.WriteLine("{");
                tw.WriteLine("class Program");
                tw.WriteLine("{");
                tw.WriteLine("static void Main(string[] args)");
                tw.WriteLine("  {");
                // The generated program reads the test from this absolute path when it runs, not
                // from the new folder. It joins the lines with no separator.
                tw.WriteLine(@"      string testFile =@""" + fileFullPathAndName + @""";");
                tw.WriteLine(@"      string fileFullPathAndName =@""" + fileFullPathAndName + @""";");
                tw.WriteLine("      String testLine = \"\";");
                tw.WriteLine("      String line = \"\";");
                tw.WriteLine("      using (StreamReader sr = new StreamReader(testFile))");
                tw.WriteLine("      {");
                tw.WriteLine("        while ((line = sr.ReadLine()) != null)");
                tw.WriteLine("        {");
                tw.WriteLine("           testLine+=line;");
                tw.WriteLine("        }");
                tw.WriteLine("      }");
                tw.WriteLine("      Console.WriteLine(\"******************Bunny Chow-Integration Tester v1.0.2*******************\");");
                tw.WriteLine("      Console.WriteLine(\"Started :\" + DateTime.Now);");
                tw.WriteLine("      Console.WriteLine(\"Press any key to start...\");");
                tw.WriteLine("      Console.ReadLine();");
                tw.WriteLine("      Console.WriteLine(\"Running test...please wait...\");");
                tw.WriteLine("      Console.WriteLine(\"\");");
                // The library is loaded from beside the exe, where it was copied above.
                tw.WriteLine(@"      string webAutoDllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ""WebAutomation.dll"");");
                tw.WriteLine("      Assembly assembly = Assembly.LoadFrom(webAutoDllPath);");
                tw.WriteLine("      object obj = null;");
                // The generated code searches the types of WebAutomation.dll for the first method
                // whose name contains runtestnonthreaded in any letter case. It creates that type
                // with the test text and null as constructor arguments.
                tw.WriteLine("      var types = assembly.GetTypes();");
                tw.WriteLine("      Type typeInfo = null;");
                tw.WriteLine("      MethodInfo methodInfo = null;");
                tw.WriteLine("      MethodInfo methodInfo2 = null;");
                tw.WriteLine("      bool isFound = false;");
                tw.WriteLine("      foreach(var type in types){");
                tw.WriteLine("       var methods = type.GetMethods();");
                tw.WriteLine("       foreach(var method in methods){");
                tw.WriteLine("         var name = method.Name;");
                tw.WriteLine("         if (name.ToLower().Contains(\"runtestnonthreaded\")){");
                tw.WriteLine("           typeInfo = type;");
                tw.WriteLine("           object[] parametersInstanceArray = new object[] { testLine,null };");
                tw.WriteLine("           obj = Activator.CreateInstance(type, parametersInstanceArray);");
                tw.WriteLine("           methodInfo = method;");
                tw.WriteLine("           isFound = true;");
                tw.WriteLine("           break;");
                tw.WriteLine("         }");
                tw.WriteLine("        if(isFound){break;}");
                tw.WriteLine("       }");
                tw.WriteLine("      }");
                // The found method is invoked with null and 0. The same instance then supplies the
                // text printed as Error Messages through GetGlobaErrorMessage.
                tw.WriteLine("     object[] parametersArray = new object[] { null, 0};");
                tw.WriteLine("     methodInfo.Invoke(obj, parametersArray);");
                tw.WriteLine("     methodInfo2=typeInfo.GetMethod(\"GetGlobaErrorMessage\");");
                tw.WriteLine("     string msg=methodInfo2.Invoke(obj, null).ToString();");
                tw.WriteLine("     Console.WriteLine(\"Error Messages:\"+msg);");
                tw.WriteLine("     Console.WriteLine(\"Press any key to exit...\");");
                tw.WriteLine("     Console.ReadLine();");
                tw.WriteLine("  } ");
                tw.WriteLine("  private void _onTestRunCompleteSimple(bool isPassed,string errorMessage){");
                tw.WriteLine("   ");
                tw.WriteLine("      Console.WriteLine(\"Complete-Error Messages:\"+errorMessage);");
                tw.WriteLine("  } ");
                tw.WriteLine(" }");
                tw.WriteLine("}");
                // The writer is closed before compiling, so the whole source is on disk when the
                // compiler reads it.
                tw.Close();

                //Compile the exe
                _compileExecutable(fileFullPathAndName, sourceName);
        }

        /// <summary>
        /// Compiles the generated source to an exe on disk with the CodeDOM C# provider. It reports
        /// the outcome in message boxes, one for each compiler error, and returns true when the
        /// build had no errors.
        /// </summary>
        private static bool _compileExecutable(string testFile, string sourceName)
        {
            
            var sourceFileInfo=new FileInfo(sourceName);

           System.CodeDom.Compiler.CodeDomProvider cpd = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("CSharp");
           bool returnvalue = false;
           
          // The exe takes the source's folder and base name, so T\login\login.cs builds
          // T\login\login.exe.
          string exeFile = String.Format(@"{0}\{1}.exe", sourceFileInfo.Directory, sourceFileInfo.Name.Replace(".cs", ""));
           System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters();
           cp.GenerateExecutable = true;
           cp.OutputAssembly = exeFile;
           cp.GenerateInMemory = false;
           cp.TreatWarningsAsErrors = false;
           System.CodeDom.Compiler.CompilerResults cr = cpd.CompileAssemblyFromFile(cp, sourceName);
           // CompilerResults.Errors also holds warnings, so only HasErrors tells a failed build.
           if (cr.Errors.HasErrors)
           {
               MessageBox.Show(String.Format("Errors building {0} into {1}", sourceName, cr.PathToAssembly));
               foreach (var error in cr.Errors)
               {
                   MessageBox.Show(String.Format("  {0}", error));
               }
           }
           else
           {
               // Successful Compile
               MessageBox.Show(String.Format("Source {0} built into {1} successfully.", sourceName, cr.PathToAssembly));
            }

            if (cr.Errors.HasErrors)
           {
               returnvalue = false;
           }
           else
           {
               returnvalue = true;
           }

           return returnvalue;


        }

        /// <summary>
        /// Opens the list of available test commands as a modal dialog.
        /// </summary>
        private void viewTestCommandsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AvailableCommands frm = new AvailableCommands();
            frm.ShowDialog();
        }

        /// <summary>
        /// Opens the About window as a modal dialog.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About frm = new About();
            frm.ShowDialog();
        }

        /// <summary>
        /// Starts iexplore.exe with the FAQURL application setting as its argument.
        /// </summary>
        private void fAQToolStripMenuItem_Click(object sender, EventArgs e)
        {
           //Get the URL to show in internet explorer
            var faqURL = System.Configuration.ConfigurationManager.AppSettings["FAQURL"];

            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("iexplore.exe")
            {
                Arguments = faqURL
            };

            System.Diagnostics.Process.Start(sInfo);

        }

        /// <summary>
        /// Opens the application configuration editor as a modal dialog.
        /// </summary>
        private void configurationEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AppConfigEditor f2 = new AppConfigEditor();
            f2.ShowDialog();
        }

      

       
    }


  


}
