/*
 * Runs Data?Exec scripts against a database built fresh for each test with three Items rows, which
 * IDENTITY(1,1) numbers 1 to 3 (Apple, Pear, Plum). Each test writes its SQL into the run folder
 * or passes it inline. It runs the script on the ie browser from a served home page, then reads
 * the outcome from the run's lines. Data[name,table,row,col] picks a cell of the named DataSet.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Data?Exec run through WebAuto on the IE stand-in against a database of its own on the SQL
    /// Server stand-in, its DataSet read back by Assert?AreEqual and Variable?Set.
    /// </summary>
    public class DataExecTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own page server, script
        /// run and database.
        /// </summary>
        private readonly PageServer _server = new PageServer().Page("home.html", "<html><body>Home</body></html>");
        private readonly ScriptRun _run = new ScriptRun();
        private readonly string _db = SqlServerTests.NewDatabase(
            "CREATE TABLE Items (Id int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(50), Price float)",
            "INSERT INTO Items (Name, Price) VALUES (N'Apple', 1.5) INSERT INTO Items (Name, Price) VALUES (N'Pear', 2.25) " +
            "INSERT INTO Items (Name, Price) VALUES (N'Plum', 3)");

        public void Dispose()
        {
            _server.Dispose();
            _run.Dispose();
        }

        /// <summary>
        /// The database name is appended as Initial Catalog to the shared server connection string,
        /// so each run's Data?Exec reaches only the database passed in.
        /// </summary>
        private ScriptRun Run(string name, string db, params string[] commands) =>
            _run.Run(_run.Header("ie", _server.At("home.html"), name, db: SqlServerTests.Server + "Initial Catalog=" + db), commands);

        [Fact]
        public void Exec_Fills_The_DataSet_That_Assert_And_Variable_Read_By_Table_Row_Col()
        {
            // #Id is filled from the command's [#Id=n] part. With #Id=2 the rows are Pear (row 0)
            // and Plum (row 1), so Data[ds1,0,1,0] is Plum and Data[ds1,0,0,1] is Pear's price
            // 2.25.
            File.WriteAllText(Path.Combine(_run.Folder, "items.sql"), "SELECT Name, Price FROM Items WHERE Id >= #Id ORDER BY Id");

            // A second query under the same DataSet name replaces the first one's rows.
            Run("DataExecCells", _db, "Data?Exec|items.sql:[#Id=2]:ds1", "Assert?AreEqual|Data[ds1,0,1,0]:Plum",
                "Assert?AreEqual|Data[ds1,0,0,1]:2.25", "Variable?Set|item:Data[ds1,1,0]", "Assert?AreEqual|Variable[item]:Plum",
                "Data?Exec|items.sql:[#Id=3]:ds1", "Assert?AreEqual|Data[ds1,0,0,0]:Plum");

            Assert.True(_run.Lines.Count == 8 && _run.Lines.All(l => l.LinePassed), _run.ToString());
            // The substituted query shows up in the Data?Exec line's sub command.
            Assert.Contains("Id >= 2", _run.Lines[1].LineSubCommand);
        }

        [Fact]
        public void Exec_With_Go_And_Two_Selects_Gives_Two_Tables()
        {
            // The UPDATE batch before GO yields no table, so table 0 is the COUNT(*) result (3
            // rows) and table 1 is Plum's price after the update (4).
            File.WriteAllText(Path.Combine(_run.Folder, "two.sql"),
                "UPDATE Items SET Price = 4 WHERE Name = '#Name'\nGO\nSELECT COUNT(*) FROM Items\nSELECT Price FROM Items WHERE Name = '#Name'\n");

            Run("DataExecTwo", _db, "Data?Exec|two.sql:[#Name=Plum]:ds2", "Assert?AreEqual|Data[ds2,0,0,0]:3", "Assert?AreEqual|Data[ds2,1,0,0]:4");

            Assert.True(_run.Lines.Count == 4 && _run.Lines.All(l => l.LinePassed), _run.ToString());
        }

        [Theory]
        [InlineData("", "SELECT Name FROM NoSuchTable", "Invalid object name 'NoSuchTable'")]
        [InlineData("NoSuchDb", "SELECT 1", "Cannot open database \"NoSuchDb\" requested by the login")]
        public void Sql_Error_Or_Failed_Connection_Is_A_Framework_Error_With_The_Server_Message(string db, string sql, string message)
        {
            // An empty db means the test's own database, so the first case fails on the query and
            // the second fails on opening the connection.
            Run("DataExecError", db == "" ? _db : db, "Data?Exec|" + sql + ":[#a=1]:ds3");

            // Lines[1] is the Data?Exec line, the first after the browser opening.
            var line = _run.Lines[1];
            Assert.True(line.IsFrameworkError && !line.LinePassed, _run.ToString());
            Assert.Contains(message, line.LineMessage);
        }
    }
}
