/*
 * Builds a database test for a stored procedure or function. The user tests a SQL Server login,
 * picks a database and an object, and the form writes an EXEC script plus a step file that feeds
 * it random argument values. Test Connection checks the server login and fills the database list.
 * Choosing a database enables the object-type radio buttons, and each of them reloads the checked
 * list from sysobjects, which the form holds to one checked entry. Create checks the login again,
 * reads the checked object's parameters, writes Test_<name>.sql and TestDB_<name>.txt, and opens
 * the latter in Notepad.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WebAuto
{
    public partial class DBTestRecorder : Form
    {
        /// <summary>
        /// Index of the entry that the single-check handler last checked, or -1 before any. It is
        /// not reset when the list is reloaded, so it can point past the end of a shorter new list.
        /// </summary>
        private int lastCheck = -1;

        public DBTestRecorder()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Fills the database dropdown from the server-level connection, using the connection's
        /// "Databases" schema collection.
        /// </summary>
        private void _getDatabases()
        {
            // Cleared first so pressing Test Connection again replaces the list rather than
            // appending duplicates.
            ddlDatabases.Items.Clear();
            try
            {
                var connectionString = _getServerConnectionString();
                using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
                {
                    connection.Open();

                    DataTable dt = connection.GetSchema("Databases");
                    connection.Close();

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Column 0 of the Databases schema row is the database name.
                        ddlDatabases.Items.Add(dr[0].ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the list holds only this one "Error" entry, so the more-than-one
                // check in ddlDatabases_SelectedIndexChanged keeps the object-type buttons
                // disabled.
                ddlDatabases.Items.Add("Error");
                MessageBox.Show("Error while connecting to the Sql Server." + ex.Message);
            }
        }
        private void txtSqlServer_Leave(object sender, EventArgs e)
        {
        }
        private void ddlDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The buttons are enabled only when the list has at least two entries. A server that
            // reports exactly one database also leaves them disabled.
            if (ddlDatabases.Items.Count > 1)
            {
                rdTables.Enabled = true;
                rdSP.Enabled = true;
                rdFunc.Enabled = true;
            }
            else
            {
                rdTables.Enabled = false;
                rdSP.Enabled = false;
                rdFunc.Enabled = false;
            }
        }
        /// <summary>
        /// Replaces the checked list with the user tables ('U') of the chosen database. The query
        /// runs over _getDBConnectionString, so it uses whatever ddlDatabases currently shows.
        /// </summary>
        private void rdTables_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                checkedListBox1.Items.Clear();
                string connectionString = _getDBConnectionString();

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT name FROM sysobjects WHERE xtype = 'U' order by name";
                    SqlDataReader Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        checkedListBox1.Items.Add(Reader.GetString(0));
                    }
                }
            }
            catch (Exception ex)
            {
                ddlDatabases.Items.Add("Error");
                MessageBox.Show("Error while getting the table list." + ex.Message);
            }

        }

        private void rdSP_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                checkedListBox1.Items.Clear();
                string connectionString = _getDBConnectionString();

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    // 'P' selects stored procedures. The same clear, connect and read pattern as
                    // for tables is used.
                    cmd.CommandText = "SELECT name FROM sysobjects WHERE xtype = 'p' order by name";
                    SqlDataReader Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        checkedListBox1.Items.Add(Reader.GetString(0));
                    }
                }
            }
            catch (Exception ex)
            {
                ddlDatabases.Items.Add("Error");
                MessageBox.Show("Error while getting the Stored procedures list." + ex.Message);
            }
        }
        private void rdFunc_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                checkedListBox1.Items.Clear();
                string connectionString = _getDBConnectionString();

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    // FN, IF and TF are the scalar, inline table-valued and multi-statement
                    // table-valued function types.
                    cmd.CommandText = "SELECT name FROM sysobjects WHERE xtype  IN ('FN', 'IF', 'TF')  order by name";
                    SqlDataReader Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        checkedListBox1.Items.Add(Reader.GetString(0));
                    }
                }
            }
            catch (Exception ex)
            {
                ddlDatabases.Items.Add("Error");
                MessageBox.Show("Error while getting the Functions list." + ex.Message);
            }
        }

        /// <summary>
        /// Generates the test for the first checked object. Nothing is written unless the object
        /// has at least one named parameter.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks only the server login, which also rejects an empty Sql Auth user name or
                // password. It does not check the database.
                if (!_isConnPassed())
                    return;

                Dictionary<string, string> arguments = new Dictionary<string, string>();

                string connectionString = _getDBConnectionString();
                // With nothing checked this index throws, and the catch at the end of this method
                // shows the message.
                string objName = checkedListBox1.CheckedItems[0].ToString();
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    // Parameter names come back with their leading '@'. CHARACTER_MAXIMUM_LENGTH
                    // is null for non-character types, so it becomes an empty string.
                    cmd.CommandText = "select * from information_schema.parameters where specific_name=@specificName";
                    cmd.Parameters.AddWithValue("@specificName", objName);
                    
                    SqlDataReader Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        string arg = Reader["PARAMETER_NAME"].ToString();
                        string dataType = Reader["DATA_TYPE"].ToString();
                        string maxLen = Reader["CHARACTER_MAXIMUM_LENGTH"].ToString();
                        string specificSchema = Reader["SPECIFIC_SCHEMA"].ToString();
                        // Only the first row for each parameter name is kept, so a name found in
                        // several schemas is added once. A function's return value is a row with
                        // no name, and is no argument.
                        if (arg != "" && !arguments.ContainsKey(arg))
                            arguments.Add(arg, dataType + "," + maxLen + "," + specificSchema);

                    }
                }
                if (arguments.Count > 0)
                {
                    // The header step embeds the database connection string built above. Under Sql
                    // Auth, that string contains the entered user name and password.
                    string headerLine = @"Browser?Data|IE,TestDB_"+objName+",TestDB_"+objName+".txt,some description,about:blank," + txtTestResultsLocation.Text + @"\"+objName+","+txtTestRepoLocation.Text+","+connectionString+",about:blank,1,,>\n";
                    string schemaName = "" ;
                    // Each builder starts with a "~" sentinel, so the trailing separator can be
                    // stripped after the loop by replacing it together with the sentinel.
                    string parameters = "~";
                    string variables = "~";
                    string query = "~";
                    

                    foreach (KeyValuePair<string, string> parameter in arguments)
                    {
                        var argumentName = parameter.Key;
                        var dataType = parameter.Value.Split(',')[0];
                        var maxLenght = parameter.Value.Split(',')[1];
                        // Overwritten on every pass, so the EXEC line uses the schema of the last
                        // parameter in the dictionary.
                        schemaName = parameter.Value.Split(',')[2];

                        // Character and date types get their placeholder wrapped in single quotes,
                        // for example @Name='#Name'. Every other type, such as @Id, gets a bare
                        // @Id=#Id.
                        if (dataType.ToLower() == "varchar" || dataType.ToLower() == "nvarchar" || dataType.ToLower() == "char" || dataType.ToLower() == "nchar" || dataType.ToLower() == "text" || dataType.ToLower() == "ntext" || dataType.ToLower() == "datetime" || dataType.ToLower() == "datetime2" || dataType.ToLower() == "smalldatetime" || dataType.ToLower() == "date")
                        {
                            parameters = parameters + argumentName + "='#" + argumentName.Replace("@", "") + "', ";
                        }
                        else
                        {
                            parameters = parameters + argumentName + "=#" + argumentName.Replace("@", "") + ", ";
                        }

                        // Defaults to 10 when the length is empty and the conversion throws, which
                        // is the case for numeric types.
                        int maxL = 10;
                        
                        try
                        {
                            maxL = Convert.ToInt32(maxLenght);
                        }
                        catch 
                        { }
                        // Caps generated strings at 10 characters: varchar(50) gives 10 and
                        // char(5) gives 5. A (max) column reports -1, and _randomString(-1)
                        // returns an empty string.
                        if (maxL > 10)
                            maxL = 10;

                        string parameterValue = "";
                        switch (dataType.ToLower())
                        {
                            case "varchar":
                            case "nvarchar":
                            case "char":
                            case "nchar":
                            case "text":
                            case "ntext":
                                parameterValue = _randomString(maxL);
                                break;
                            case "int":
                            case "smallint":
                            case "float":
                            case "real":
                            case "decimal":
                            case "numeric":
                            case "money":
                            case "bigint":
                                // maxL is 10 for these types, so the value is a single digit from
                                // 0 to 9.
                                parameterValue = _randomNumber(maxL);
                                break;
                            case "tinyint":
                            case "bit":
                                // Next(0, 2) yields 0 or 1.
                                parameterValue = _randomNumber(2);
                                break;
                            case "datetime":
                            case "datetime2":
                                // Uses the current local time with a day, month-abbreviation and
                                // year layout, for example "05 Mar 2024 14:07:09" for the datetime
                                // types.
                                parameterValue = System.DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
                                break;
                            case "smalldatetime":
                            case "date":
                                parameterValue = System.DateTime.Now.ToString("dd MMM yyyy");
                                break;
                        }

                        // Adds one line per argument; @Id with value 7 gives
                        // "Variable?Set|dataId:7>" followed by a newline.
                        variables = variables + "Variable?Set|data" + argumentName.Replace("@", "") + ":" + parameterValue + ">" + Environment.NewLine;

                        // Maps each placeholder to its variable, for example
                        // "[#Id=Variable[dataId]],".
                        query = query + "[#"+ argumentName.Replace("@", "") + "=Variable[data"+ argumentName.Replace("@", "") + "]],";

                    }
                    if (!string.IsNullOrEmpty(parameters))
                    {
                        // "~@Id=#Id, @Name='#Name', " becomes "@Id=#Id, @Name='#Name', ~" and then
                        // "@Id=#Id, @Name='#Name'".
                        parameters = parameters.Replace("~", "") + "~";
                        parameters = parameters.Replace(", ~", "");
                    }
                    if (!string.IsNullOrEmpty(variables))
                    {
                        variables = variables.Replace("~", "") + "~";
                        variables = variables.Replace(",~", "");
                        // The variable lines end in a newline rather than a comma, so this
                        // replacement is the one that drops the trailing newline.
                        variables = variables.Replace(Environment.NewLine + "~", "");
                    }
                    if (!string.IsNullOrEmpty(query))
                    {
                        query = query.Replace("~", "") + "~";
                        // "~[#Id=Variable[dataId]],[#Name=Variable[dataName]]," ends up as
                        // "[#Id=Variable[dataId]],[#Name=Variable[dataName]]".
                        query = query.Replace(",~", "");
                    }


                    // The leading backslash joins the name to the folder path. The Data?Exec step
                    // later strips it to refer to the bare file name Test_<name>.sql.
                    string sqlFileName = "\\Test_"+objName+".sql";

                    var sqlFile = txtTestRepoLocation.Text + sqlFileName;

                    if (File.Exists(sqlFile))
                    {
                        File.Delete(sqlFile); //deletes the file if it already exists!
                    }

                    using (StreamWriter writer = File.CreateText(sqlFile))
                    {
                        writer.WriteLine("USE " + ddlDatabases.Text + "\n");
                        writer.WriteLine("GO\n");
                        // Produces, for example, "EXEC dbo.GetUser @Id=#Id, @Name='#Name'". The
                        // #-placeholders are left for the query mapping in the test file to fill.
                        writer.WriteLine("EXEC " + schemaName + "." + objName + " " + parameters);

                      }

                    string testFileName = "\\TestDB_" + objName + ".txt";

                    var dbTestFile = txtTestFileLocation.Text + testFileName;
                    if (File.Exists(dbTestFile))
                    {
                        File.Delete(dbTestFile); //deletes the file if it already exists!
                    }
                   
                    using (StreamWriter writer = File.CreateText(dbTestFile))
                    {
                        writer.WriteLine(headerLine + "\n");
                        writer.WriteLine(variables);
                        // Runs the script with the mapped values and stores the result under ds2.
                        // The next step compares cell 0,0 with a placeholder text, so the test
                        // fails until that text is edited.
                        writer.WriteLine("Data?Exec|"+sqlFileName.Replace("\\", "")+":" + query + ":ds2>\n");
                        writer.WriteLine("Assert?AreEqual|Please enter a value to assert:Data[ds2,0,0]>\n");
                        writer.WriteLine("EndTest?End|true");
                       
                    }
                    MessageBox.Show("Test created successfully.The test will initialy fail.Please edit the test to Assert for correct values.");
                    // The path is quoted so folders containing spaces reach Notepad as a single
                    // argument.
                    System.Diagnostics.Process.Start(new ProcessStartInfo("notepad.exe") { Arguments = "\"" + dbTestFile + "\"" });
  
                }
                else
                {
                    MessageBox.Show("DB Test cannot be created because the object you selected does not have any parameters!");
                }


            }
            catch (Exception ex)
            {
                ddlDatabases.Items.Add("Error");
                MessageBox.Show("Error while getting the Functions list." + ex.Message);
            }

        }

        
        /// <summary>
        /// Keeps at most one entry checked. It unchecks the previously checked index, which is
        /// skipped when a reload left it out of range, and then checks the newly selected one.
        /// </summary>
        private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lastCheck != -1 && lastCheck < checkedListBox1.Items.Count) checkedListBox1.SetItemChecked(lastCheck, false);
            lastCheck = checkedListBox1.SelectedIndex;
            if (lastCheck != -1) checkedListBox1.SetItemChecked(lastCheck, true);
        }

        /// <summary>
        /// One generator for every value, so values made in quick succession differ.
        /// </summary>
        private static readonly Random _random = new Random();

        /// <summary>
        /// Builds exactly maxLength characters from the 62-character alphabet. Next's upper bound
        /// is exclusive, so every index is valid. A length of zero or less returns an empty string.
        /// </summary>
        private string _randomString(int maxLength)
        {
            string chars = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string res = "";
            Random rnd = _random;
            for (int i = 0; i < maxLength; i++)
            {

                int rndNum = rnd.Next(0, chars.Length);
                res += chars.Substring(rndNum, 1);
            }
            return res;
        }
        /// <summary>
        /// Returns an integer from 0 up to max - 1; a max of 10 gives 0 to 9.
        /// </summary>
        private string _randomNumber(int max)
        {
            return _random.Next(0, max).ToString();
        }

        private void ddlSqlLoginType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is "Sql Auth" in the dropdown's item order. Any other index, including -1,
            // is treated as Windows Auth here and in the connection-string builders.
            if (ddlSqlLoginType.SelectedIndex == 1)
            {
                lblPassword.Enabled = true;
                lblUserName.Enabled = true;
                txtSqlServerPassword.Enabled = true;
                txtSqlUserName.Enabled = true;

            }
            else
            {
                lblPassword.Enabled = false;
                lblUserName.Enabled = false;
                txtSqlServerPassword.Enabled = false;
                txtSqlUserName.Enabled = false;
                // The credential boxes are emptied when switching back to Windows Auth.
                txtSqlServerPassword.Text = "";
                txtSqlUserName.Text = "";

            }

        }

        /// <summary>
        /// Server-only connection string with no Database key, used for the login check and for
        /// listing databases. It is rebuilt from the current text boxes on every call.
        /// </summary>
        private string _getServerConnectionString()
        {
            string connectionString = "";
            if (ddlSqlLoginType.SelectedIndex == 1)//sql login is selected
            {
                connectionString = "Server=" + txtSqlServer.Text + ";User Id=" + txtSqlUserName.Text + ";Password=" + txtSqlServerPassword.Text + ";";
            }
            else//windws Auth
            {
                connectionString = "Server=" + txtSqlServer.Text + ";Integrated Security=True;";
            }
            return connectionString;
        }
        
        /// <summary>
        /// Same as the server string, but adds the database currently shown in ddlDatabases. This
        /// string is used for the object lists and for reading parameters.
        /// </summary>
        private string _getDBConnectionString()
        {
            string connectionString = "";
            if (ddlSqlLoginType.SelectedIndex == 1)//sql login is selected
            {
               
                connectionString = "Server=" + txtSqlServer.Text + ";Database=" + ddlDatabases.Text + ";User Id=" + txtSqlUserName.Text + ";Password=" + txtSqlServerPassword.Text + ";";
            }
            else//windws Auth
            {
                connectionString = "Server=" + txtSqlServer.Text + ";Database=" + ddlDatabases.Text + ";Integrated Security=True;";
            }
            return connectionString;
        }

        private bool _isConnPassed()
        {
            if (ddlSqlLoginType.SelectedIndex == 1)//sql login is selected
            {
                // Under Sql Auth, both boxes must be non-empty before any connection is tried.
                if (txtSqlServerPassword.Text == "" || txtSqlUserName.Text == "")
                {
                    MessageBox.Show("Please enter a username and password!");
                    return false;
                }
            }
            string connectionString = _getServerConnectionString();
            bool result = false;
            try
            {
                // The connection is only opened and then disposed; success just means the login
                // reached the server.
                using (SqlConnection testConnection = new SqlConnection(connectionString))
                    testConnection.Open();
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Test Connection failed!" + ex.Message);
            }
            return result;

        }

        /// <summary>
        /// Test Connection reloads the database list only after a successful login check.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {

            if (_isConnPassed())
            {
                MessageBox.Show("Test Connection was successfull");
                _getDatabases();
            }


        }
    }
}
