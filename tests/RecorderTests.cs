/*
 * Drives the DB and UI test recorder windows through their controls the way a user would. It then
 * checks the message boxes they raise, the script and test files they write, and that those tests
 * run. Each test gets its own ScriptRun folder, which serves as repo, results and test file
 * location. It also gets a MessageBoxes watcher that closes every modal box and records its text,
 * and a PATH with the stubs folder prepended. Dispose puts PATH back and tears the rest down. The
 * DB tests make their own database through SqlServerTests.NewDatabase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tests.Support;
using static Tests.Support.Forms;
using WebAuto;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Closes every message box shown while it lives (on any thread whose messages are pumped, a
    /// modal loop included) and keeps their texts in order.
    /// </summary>
    sealed class MessageBoxes : IDisposable
    {
        /// <summary>
        /// Texts in the order first seen; the tests index into this list, so the number and order
        /// of boxes each click raises matter.
        /// </summary>
        public readonly List<string> Texts = new List<string>();
        /// <summary>
        /// Boxes already recorded, so a box still open on a later tick, before its posted Close has
        /// run, is not recorded twice.
        /// </summary>
        readonly HashSet<Form> _seen = new HashSet<Form>();
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it, so boxes are only caught while that thread pumps messages, as a modal box's own loop
        /// does.
        /// </summary>
        readonly Timer _timer = new Timer { Interval = 100 };

        public MessageBoxes()
        {
            _timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot of OpenForms before any box is touched. The recorder
                // windows, shown with Show, are not modal and are passed over.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && f.IsHandleCreated).ToList())
                {
                    // Only forms with a private instance field named msgbox_text are treated as
                    // message boxes; any other modal form is left open.
                    var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text == null) continue;
                    if (_seen.Add(box)) Texts.Add((string)text.GetValue(box));
                    // Close is posted rather than called, so it runs after this tick returns and
                    // ends the box's modal loop then; a box disposed in between throws
                    // ObjectDisposedException, which is ignored.
                    try { box.BeginInvoke((Action)box.Close); } catch (ObjectDisposedException) { }
                }
            };
            _timer.Start();
        }

        /// <summary>
        /// Once the timer is disposed no more ticks come, so a box shown after this stays open.
        /// </summary>
        public void Dispose() => _timer.Dispose();
    }

    /// <summary>
    /// The DB test recorder against the SQL Server stand-in (127.0.0.1:1433) and the UI test recorder
    /// against a served page, each driven through its window's controls as a user fills them.
    /// </summary>
    public class RecorderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own folder, box watcher
        /// and PATH change.
        /// </summary>
        readonly ScriptRun _run = new ScriptRun();
        readonly MessageBoxes _boxes = new MessageBoxes();
        /// <summary>
        /// PATH as it was before the constructor changed it; Dispose restores it.
        /// </summary>
        readonly string _path = Environment.GetEnvironmentVariable("PATH");

        public RecorderTests()
        {
            // notepad.exe, which the recorders open their test with, is the stand-in in stubs/bin.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
            // Prepended, so a same-named program in the stubs folder is found before any other on
            // PATH; the folder lies four levels up from the test output folder.
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + _path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", _path);
            _boxes.Dispose();
            _run.Dispose();
        }

        /// <summary>
        /// PerformClick runs the button's Click handler on this thread; a box it shows is closed by
        /// _boxes while the box's modal loop pumps.
        /// </summary>
        static void Click(Form form, string button) => Find<Button>(form, button).PerformClick();

        /// <summary>The DB recorder filled in for SQL Auth against the stand-in, with its folders in the run's.</summary>
        DBTestRecorder DbRecorder(string user = "webauto", string password = "webauto")
        {
            // Shown without being modal, so Show returns at once and the test keeps filling
            // controls.
            var form = new DBTestRecorder();
            form.Show();
            Find<TextBox>(form, "txtTestRepoLocation").Text = _run.Folder;
            Find<TextBox>(form, "txtTestResultsLocation").Text = _run.ResultsFolder;
            Find<TextBox>(form, "txtTestFileLocation").Text = _run.Folder;
            Find<TextBox>(form, "txtSqlServer").Text = "127.0.0.1";
            // Index 1 is the login type that uses the user name and password set next; the second
            // test switches to 0 and the connection then fails.
            Find<ComboBox>(form, "ddlSqlLoginType").SelectedIndex = 1;
            Find<TextBox>(form, "txtSqlUserName").Text = user;
            Find<TextBox>(form, "txtSqlServerPassword").Text = password;
            return form;
        }

        /// <summary>
        /// Checking a radio button refills checkedListBox1 with that kind of object from the
        /// selected database, and the list is read right after.
        /// </summary>
        static List<string> Listed(Form form, string radio)
        {
            Find<RadioButton>(form, radio).Checked = true;
            return Find<CheckedListBox>(form, "checkedListBox1").Items.Cast<string>().ToList();
        }

        const string Procedures =
            "CREATE PROCEDURE pr_Types @Name varchar(3), @Note nvarchar(50), @Code char(2), @Body text, @Qty int, @Big bigint, " +
            "@Price float, @Flag tinyint, @At datetime, @Day smalldatetime, @On bit, @Cost decimal, @When date, @Tag nchar(4)\nAS\nSELECT @Qty AS Qty, @Name AS Name";

        [Fact]
        public void DbRecorder_ListsTheServersObjects_AndWritesAScriptAndATestThatRuns()
        {
            string db = SqlServerTests.NewDatabase("CREATE TABLE Orders (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(50))", Procedures);
            using (DBTestRecorder form = DbRecorder())
            {
                // button3 tests the connection; on success it shows one box and fills
                // ddlDatabases, and Single also proves no other box came first.
                Click(form, "button3");
                Assert.Equal("Test Connection was successfull", _boxes.Texts.Single());
                var databases = Find<ComboBox>(form, "ddlDatabases");
                Assert.Contains("master", databases.Items.Cast<string>());
                // Set through SelectedItem, so the name must already be among the listed
                // databases.
                databases.SelectedItem = db;
                Assert.Equal(new[] { "Orders" }, Listed(form, "rdTables"));
                Assert.Empty(Listed(form, "rdFunc"));
                Assert.Equal(new[] { "pr_Types" }, Listed(form, "rdSP"));

                // Index 0 is pr_Types, the only item in the list last filled by rdSP; button2 then
                // writes the .sql file and the test file.
                Find<CheckedListBox>(form, "checkedListBox1").SetItemChecked(0, true);
                Click(form, "button2");
                Assert.StartsWith("Test created successfully.", _boxes.Texts.Last());
            }

            // Character and date values are quoted in the EXEC, numbers go in bare.
            Assert.Equal(new[] { "USE " + db, "", "GO", "",
                "EXEC dbo.pr_Types @Name='#Name', @Note='#Note', @Code='#Code', @Body='#Body', @Qty=#Qty, @Big=#Big, @Price=#Price, @Flag=#Flag, @At='#At', @Day='#Day', " +
                "@On=#On, @Cost=#Cost, @When='#When', @Tag='#Tag'" },
                File.ReadAllLines(Path.Combine(_run.Folder, "Test_pr_Types.sql")));

            string testFile = Path.Combine(_run.Folder, "TestDB_pr_Types.txt");
            // Blank lines are dropped, leaving the header at 0, one Variable?Set line for each of
            // the 14 parameters at 1 to 14, the Exec at 15, then the assert and the end.
            var lines = File.ReadAllLines(testFile).Where(l => l != "").ToList();
            // The results path is the results folder, a backslash and the procedure name, and the
            // connection string is built from the form's server, database and login fields.
            Assert.Equal("Browser?Data|IE,TestDB_pr_Types,TestDB_pr_Types.txt,some description,about:blank," + _run.ResultsFolder + @"\pr_Types," +
                _run.Folder + ",Server=127.0.0.1;Database=" + db + ";User Id=webauto;Password=webauto;,about:blank,1,,>", lines[0]);
            // Each #placeholder in the script maps to the variable data plus the parameter name,
            // and the result set is stored as ds2.
            Assert.Equal("Data?Exec|Test_pr_Types.sql:[#Name=Variable[dataName]],[#Note=Variable[dataNote]],[#Code=Variable[dataCode]],[#Body=Variable[dataBody]]," +
                "[#Qty=Variable[dataQty]],[#Big=Variable[dataBig]],[#Price=Variable[dataPrice]],[#Flag=Variable[dataFlag]],[#At=Variable[dataAt]],[#Day=Variable[dataDay]]," +
                "[#On=Variable[dataOn]],[#Cost=Variable[dataCost]],[#When=Variable[dataWhen]],[#Tag=Variable[dataTag]]:ds2>", lines[15]);
            // Data[ds2,0,0] is the first cell of the first row of ds2.
            Assert.Equal(new[] { "Assert?AreEqual|Please enter a value to assert:Data[ds2,0,0]>", "EndTest?End|true" }, lines.Skip(16));

            // A value per parameter by its type: text of the length (capped at 10), a digit for
            // numbers, 0 or 1 for tinyint and bit, today for dates.
            var values = lines.Skip(1).Take(14).Select(l => l.Substring("Variable?Set|data".Length).TrimEnd('>').Split(new[] { ':' }, 2))
                .ToDictionary(p => p[0], p => p[1]);
            // Each line splits on its first colon only, since a datetime value holds colons:
            // Variable?Set|dataQty:7> gives the key Qty and the value 7.
            Assert.Matches("^[A-Za-z0-9]{3}$", values["Name"]);
            Assert.Matches("^[A-Za-z0-9]{10}$", values["Note"]);
            Assert.Matches("^[A-Za-z0-9]{2}$", values["Code"]);
            Assert.Matches("^[A-Za-z0-9]{10}$", values["Body"]);
            Assert.Matches("^[A-Za-z0-9]{4}$", values["Tag"]);
            Assert.All(new[] { values["Qty"], values["Big"], values["Price"], values["Cost"] }, v => Assert.Matches("^[0-9]$", v));
            Assert.All(new[] { values["Flag"], values["On"] }, v => Assert.Matches("^[01]$", v));
            // Only the date is compared, since the time part is the moment of generation.
            Assert.Equal(DateTime.Today, DateTime.ParseExact(values["At"], "dd MMM yyyy HH:mm:ss", CultureInfo.CurrentCulture).Date);
            Assert.All(new[] { values["Day"], values["When"] }, v => Assert.Equal(DateTime.Today.ToString("dd MMM yyyy"), v));

            // The test signs in as the recorder did: with a value to assert, it runs the procedure
            // with the generated values.
            File.WriteAllText(testFile, File.ReadAllText(testFile).Replace("Please enter a value to assert", values["Qty"]));
            // With the placeholder replaced by the Qty value, and Qty being the first column the
            // procedure selects, the assertion compares equal values.
            _run.RunFile(testFile);
            // An Exec line must be among the results, so a run that recorded nothing cannot pass
            // this test by itself.
            Assert.Contains(_run.Lines, l => l.LineCommand == "Exec");
            Assert.All(_run.Lines, l => Assert.True(l.LinePassed, _run.ToString()));
        }

        [Fact]
        public void DbRecorder_Refuses_A_Login_It_Cannot_Make_Nothing_Checked_And_An_Object_Without_Parameters()
        {
            // A procedure without parameters, so the recorder has nothing to build a test from.
            string db = SqlServerTests.NewDatabase("CREATE PROCEDURE pr_None\nAS\nSELECT 1 AS One");
            using (DBTestRecorder form = DbRecorder(password: ""))
            {
                // With login type 1 and an empty password, the recorder asks for credentials
                // instead of connecting.
                Click(form, "button3");
                Find<ComboBox>(form, "ddlSqlLoginType").SelectedIndex = 0;
                // With login type 0 the connection fails, and ddlDatabases stays empty.
                Click(form, "button3");
                Assert.Equal("Please enter a username and password!", _boxes.Texts[0]);
                Assert.StartsWith("Test Connection failed!", _boxes.Texts[1]);
                Assert.Empty(Find<ComboBox>(form, "ddlDatabases").Items);

                Find<ComboBox>(form, "ddlSqlLoginType").SelectedIndex = 1;
                Find<TextBox>(form, "txtSqlUserName").Text = Find<TextBox>(form, "txtSqlServerPassword").Text = "webauto";
                // Typed into Text, since the failed connection left no items to select.
                Find<ComboBox>(form, "ddlDatabases").Text = db;
                Assert.Equal(new[] { "pr_None" }, Listed(form, "rdSP"));
                // Clicked with nothing checked; the file check at the end shows that nothing was
                // written.
                Click(form, "button2");
                Find<CheckedListBox>(form, "checkedListBox1").SetItemChecked(0, true);
                Click(form, "button2");
                Assert.StartsWith("Error while getting the Functions list.", _boxes.Texts[2]);
                Assert.Equal("DB Test cannot be created because the object you selected does not have any parameters!", _boxes.Texts[3]);
                // Only files directly in the run folder are counted; the results subfolder is a
                // directory and does not count.
                Assert.Empty(Directory.GetFiles(_run.Folder));
            }
        }

        [Fact]
        public void IERecorder_Window_Lists_The_Page_And_Writes_The_Checked_Lines()
        {
            using (var pages = new PageServer().Page("/", "<html><body><form action='/echo'><input type='text' name='q' value='tea'/>" +
                "<input type='submit' id='go' value='Go'/></form><a id='more' href='/more'>More</a></body></html>"))
            using (var form = new IERecorder())
            {
                form.Show();
                Find<TextBox>(form, "txtTestRepoLocation").Text = _run.Folder;
                Find<TextBox>(form, "txtTestResultsLocation").Text = _run.ResultsFolder;
                Find<TextBox>(form, "txtTestFileLocation").Text = _run.Folder;
                Find<TextBox>(form, "txtTestName").Text = "Search";
                Find<ComboBox>(form, "ddlUrl").Text = pages.Url;
                // button3 loads the page at ddlUrl and lists its elements as script lines: a text
                // box as TextBox?Type|name:value, and a button or link as Click with its id.
                Click(form, "button3");
                var list = Find<CheckedListBox>(form, "checkedListBox1");
                Assert.Equal(new[] { "TextBox?Type|q:tea", "Button?Click|go", "Link?Click|more" }, list.Items.Cast<string>());

                // With nothing checked, button2 refuses, and Single proves this is the first box.
                Click(form, "button2");
                Assert.Equal("UI Test cannot be created because no element has been checked!", _boxes.Texts.Single());
                // Checking the typing line and the button click makes the test fill q with tea and
                // submit the form.
                list.SetItemChecked(0, true);
                list.SetItemChecked(1, true);
                Click(form, "button2");
                Assert.StartsWith("Test created successfully.", _boxes.Texts.Last());

                // The file name is TestUI_ followed by the test name typed above.
                _run.RunFile(Path.Combine(_run.Folder, "TestUI_Search.txt"));
                Assert.All(_run.Lines, l => Assert.True(l.LinePassed, _run.ToString()));
                // The form posts to /echo, so the last echoed fields prove the click submitted the
                // typed value.
                Assert.Equal("tea", pages.Echoed["q"]);
            }
        }
    }
}
