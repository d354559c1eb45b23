/*
 * Sends the queries the DB test recorder depends on straight through SqlClient. These cover the
 * database list, sysobjects by xtype and information_schema.parameters. A USE/GO/EXEC script is
 * also run through DataAdapterCommand. NewDatabase creates a randomly named database and runs the
 * given batches in it. Each test instance gets its own database through the _db initializer, and
 * Open connects to that database with the shared login.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using WebAutomation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The texts the DB test recorder sends to SQL Server (the stand-in on 127.0.0.1:1433 here), sent
    /// with SqlCommand for a database of its own holding a table and a procedure with parameters.
    /// </summary>
    public class SqlServerTests
    {
        /// <summary>
        /// Ends with a semicolon so that Open can append Database=…; to it.
        /// </summary>
        public const string Server = "Data Source=127.0.0.1;User Id=webauto;Password=webauto;";

        /// <summary>Creates a database with a unique name and runs the batches in it.</summary>
        public static string NewDatabase(params string[] batches)
        {
            // Twelve hex digits of a new GUID after the Db_ prefix give a name that starts with a
            // letter and needs no brackets in CREATE DATABASE.
            string name = "Db_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var c = new SqlConnection(Server))
            {
                c.Open();
                new SqlCommand("CREATE DATABASE " + name, c).ExecuteNonQuery();
                // Switching database first makes each batch create its objects in the new
                // database; each batch runs as its own command, since SQL Server requires CREATE
                // PROCEDURE to start its batch.
                c.ChangeDatabase(name);
                foreach (string batch in batches)
                    new SqlCommand(batch, c).ExecuteNonQuery();
            }
            return name;
        }

        /// <summary>
        /// A field initializer, so it runs each time xUnit builds an instance, once per test.
        /// </summary>
        private readonly string _db = NewDatabase(
            "CREATE TABLE Orders (Id int IDENTITY(1,1) PRIMARY KEY, Customer nvarchar(50) NOT NULL, Qty int NULL, Placed datetime NULL)",
            "CREATE PROCEDURE pr_AddOrder @Customer nvarchar(50), @Qty int, @Placed datetime = NULL\nAS\n" +
            "INSERT INTO Orders (Customer, Qty, Placed) VALUES (@Customer, @Qty, @Placed)\n" +
            "SELECT Id, Customer, Qty, Placed FROM Orders WHERE Id = SCOPE_IDENTITY()");

        private SqlConnection Open()
        {
            var c = new SqlConnection(Server + "Database=" + _db + ";");
            c.Open();
            return c;
        }

        private static List<string> Rows(SqlCommand cmd, params string[] columns)
        {
            var rows = new List<string>();
            using (SqlDataReader r = cmd.ExecuteReader())
                while (r.Read())
                    rows.Add(string.Join(",", columns.Select(col => r[col].ToString())));
            return rows;
        }

        [Fact]
        public void GetSchema_Databases_Lists_The_Databases_By_Name()
        {
            using (var c = new SqlConnection(Server))
            {
                c.Open();
                // Column 0 of the Databases schema table is the database name.
                var names = c.GetSchema("Databases").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();

                Assert.Contains(_db, names);
                Assert.Contains("master", names);
            }
        }

        [Fact]
        public void Sysobjects_Gives_Tables_And_Procedures_By_Xtype()
        {
            using (SqlConnection c = Open())
            {
                Assert.Equal(new[] { "Orders" }, Rows(new SqlCommand("SELECT name FROM sysobjects WHERE xtype = 'U' order by name", c), "name"));
                Assert.Equal(new[] { "pr_AddOrder" }, Rows(new SqlCommand("SELECT name FROM sysobjects WHERE xtype = 'p' order by name", c), "name"));
                Assert.Empty(Rows(new SqlCommand("SELECT name FROM sysobjects WHERE xtype  IN ('FN', 'IF', 'TF')  order by name", c), "name"));
            }
        }

        [Fact]
        public void Information_Schema_Parameters_Of_A_Procedure_And_Of_A_Table()
        {
            using (SqlConnection c = Open())
            {
                var cmd = new SqlCommand("select * from information_schema.parameters where specific_name=@specificName", c);
                cmd.Parameters.AddWithValue("@specificName", "pr_AddOrder");
                // Parameter names keep their @, and the length is empty for types without one.
                Assert.Equal(new[] { "@Customer,nvarchar,50,dbo", "@Qty,int,,dbo", "@Placed,datetime,,dbo" },
                    Rows(cmd, "PARAMETER_NAME", "DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH", "SPECIFIC_SCHEMA"));

                // The same command is reused with a new value; a table name matches no parameter
                // rows.
                cmd.Parameters["@specificName"].Value = "Orders";
                Assert.Empty(Rows(cmd, "PARAMETER_NAME"));
            }
        }

        [Fact]
        public void Generated_Use_Go_Exec_Script_Runs_The_Procedure()
        {
            string folder = Path.Combine(Path.GetTempPath(), "webauto-sql-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // As DBTestRecorder writes Test_<proc>.sql, run as Data?Exec runs it.
                using (StreamWriter writer = File.CreateText(Path.Combine(folder, "Test_pr_AddOrder.sql")))
                {
                    // WriteLine after an embedded \n leaves a blank line, matching the layout of
                    // the file the recorder writes.
                    writer.WriteLine("USE " + _db + "\n");
                    writer.WriteLine("GO\n");
                    writer.WriteLine("EXEC dbo.pr_AddOrder @Customer='#Customer', @Qty=#Qty, @Placed='#Placed'");
                }
                var command = new DataAdapterCommand(null);
                // Each entry is placeholder=value, so #Qty=7 turns @Qty=#Qty into @Qty=7, as the
                // Qty of the returned row confirms.
                string sql = command.GetSqlToRun(folder, "Test_pr_AddOrder.sql",
                    new[] { "#Customer=Ann", "#Qty=7", "#Placed=13 Dec 2026 17:48:19", "" });
                DataSet ds = command.ExecuteSql(Server, sql, "ds");

                // The procedure's SELECT of the row just inserted is the single table with a
                // single row.
                DataRow row = ds.Tables.Cast<DataTable>().Single().Rows.Cast<DataRow>().Single();
                Assert.Equal("Ann", row["Customer"]);
                Assert.Equal(7, row["Qty"]);
                Assert.Equal(new DateTime(2026, 12, 13, 17, 48, 19), row["Placed"]);

                // @Placed has a default but @Customer does not, so omitting it raises a
                // SqlException, which ExecuteSql lets through.
                var error = Assert.Throws<SqlException>(() => command.ExecuteSql(Server, "USE " + _db + "\r\nEXEC dbo.pr_AddOrder @Qty=1", "ds"));
                Assert.Contains("expects parameter '@Customer', which was not supplied", error.Message);
            }
            finally
            {
                // The folder is deleted recursively even when an assertion above fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
