/*
 * Runs a SQL step and hands its results to the rest of the test through the ref dataFromDB data
 * set. The step text has the form sqlFileOrText:params:dataSetName, and ExecuteCommand splits it
 * and builds the parameter list. GetSqlToRun loads the SQL from a file under testRepo or takes the
 * text itself, then substitutes parameters and test variables. For the exec sub-command,
 * ExecuteSql fills a named DataSet over SqlClient. Separately, a bracketed copy of the step text
 * is written to LineParameter for the result record.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Principal;

using System.Text.RegularExpressions;


using System.Data.SqlClient;
using WatiN.Core;
using WebAutoUtils;
using WebAutomation.Browsers;

namespace WebAutomation
{
    public class DataAdapterCommand : CommandBase
    {
        public DataAdapterCommand(WebBrowserObject browserObject)
        {
            Initialize(browserObject);
        }

        public override bool ExecuteCommand(WebBrowserObject browserObject,
            string[] parameter, string url,
           string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult,
           ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            DataSet dataSetResults = new DataSet();

            string command = parameter[0];

            testLineResult.LineCommand = command;
            // Read outside any try, so a missing parameter[1] throws out of ExecuteCommand.
            testLineResult.LineParameter = parameter[1];



            // Rewrites only LineParameter, not parameter[1]. Each ',' becomes '],' unless '],'
            // already occurs. With no drive path (':\'), each ':' becomes ']:' unless ']:' already
            // occurs; with one, a closing ']' is appended instead. Example: "Check.sql:#P=1:ds1"
            // becomes "Check.sql]:#P=1]:ds1".
            if (!string.IsNullOrEmpty(testLineResult.LineParameter))
            {
                if (!testLineResult.LineParameter.Contains("],"))
                {
                    testLineResult.LineParameter = testLineResult.LineParameter.Replace(",", "],");
                }

                if (testLineResult.LineParameter.ToLower().Contains(@":\"))
                {
                    if (!testLineResult.LineParameter.EndsWith("]"))
                    {
                        testLineResult.LineParameter = testLineResult.LineParameter + "]";
                    }
                }
                else
                {
                    if (!testLineResult.LineParameter.Contains("]:"))
                    {
                        testLineResult.LineParameter = testLineResult.LineParameter.Replace(":", "]:");
                    }
                }
            }



            if (BrowserObject == null)
            {
                BrowserObject = browserObject;
            }

            // A drive-letter colon is masked as '~\' so the split on ':' does not break a path;
            // GetSqlToRun turns '~\' back into ':\' at the end.
            parameter[1] = parameter[1].Replace(@":\", "~" + @"\");
            string[] valueFromParam = parameter[1].Split(':');

            string dataSetName = "";
            string sqlCmdFileOrString = valueFromParam[0];


            string[] paramToPassToSql = null;

            // Parameters are comma-separated, and a colon inside a value is written as '!' because
            // ':' separates the fields. Without Variable references the brackets are stripped and
            // '!' turned back into ':'; with them the text is kept so the Variable[...] marker
            // survives. Example: "[#P=1,#Q=a!b]" gives "#P=1" and "#Q=a:b".
            if (valueFromParam[1].Contains(","))
            {

                if (valueFromParam[1].Contains("Variable"))
                {
                    paramToPassToSql = valueFromParam[1].Split(',');
                }
                else
                {
                    paramToPassToSql = valueFromParam[1].Replace("[", "").Replace("]", "").Replace("!", ":").Split(',');
                }
            }
            else
            {

                // Appending ',' yields an array even for a single parameter. The trailing empty
                // entry has no '=', so GetSqlToRun skips it.
                if (valueFromParam[1].Contains("Variable"))
                {
                    paramToPassToSql = (valueFromParam[1] + ",").Split(',');
                }
                else
                {
                    paramToPassToSql = (valueFromParam[1].Replace("[", "").Replace("]", "").Replace("!", ":") + ",").Split(',');
                }
                
            }

            // Runs before the data set name is checked, so the SQL file is read even for a step
            // that then fails on a missing name.
            string sqlToRun = GetSqlToRun(testRepo, sqlCmdFileOrString, paramToPassToSql);

            testLineResult.LineSubCommand = command + ":" + sqlToRun;


            try
            {
                // A missing third segment raises a new exception outside the guarded block below,
                // so it propagates out of ExecuteCommand instead of being recorded.
                dataSetName = valueFromParam[2];
            }
            catch
            {

                throw new Exception("The Dataset name was not passed in.Make sure that you specifiy the dataset name eg. Data?Exec|Check_PolicyNo.sql:[#PolicyNo='Variable[randPolicyNo]']:dsName1>");

            }

            try
            {
                // Empty SQL text fails the step without touching the database.
                if (string.IsNullOrEmpty(sqlToRun))
                {

                    testLineResult.LineMessage = "Error.Could not get the T-SQL to run.";
                    testLineResult.LinePassed = false;


                }
                else
                {

                    // Only exec runs SQL; any other sub-command leaves LinePassed as received and
                    // the result set empty.
                    switch (command.ToLower())
                    {

                        case "exec":

                            dataSetResults = ExecuteSql(dbConnString, sqlToRun, dataSetName);

                            testLineResult.LinePassed = true;
                            break;

                    }


                }

                // Replaces the caller's data set even when nothing ran, leaving an empty DataSet.
                // On an exception the caller's previous data set is kept.
                dataFromDB = dataSetResults;

            }
            catch (Exception ex)
            {

                testLineResult.IsFrameworkError = true;
                // The final SQL text is appended so the failing statement can be seen in the
                // result.
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace + ".\nSql:" + sqlToRun;
                testLineResult.LinePassed = false;


            }


            return testLineResult.LinePassed;





        }


        /// <summary>
        /// Opens its own connection and disposes it when the using block ends. SqlDataAdapter.Fill
        /// adds one DataTable per result set, named Table, Table1 and so on, to a DataSet named
        /// dataSetName.
        /// </summary>
        public virtual DataSet ExecuteSql(string dbConnectionString, string sqlToRun, string dataSetName)
        {

            DataSet myDataSet = new DataSet(dataSetName);

            using (SqlConnection conn = new SqlConnection(dbConnectionString))
            {

                conn.Open();

                SqlCommand myCommand = new SqlCommand(sqlToRun);
                myCommand.Connection = conn;


                SqlDataAdapter da = new SqlDataAdapter(myCommand);


                da.Fill(myDataSet);

            }

            return myDataSet;

        }

        /// <summary>
        /// The path testRepo + '\' + name is checked with File.Exists. When the file exists it is
        /// read line by line, with Environment.NewLine after each line; otherwise the argument
        /// itself is used as the SQL.
        /// </summary>
        public virtual string GetSqlToRun(string testRepo, string sqlCmdFileOrString, string[] sqlCmdFileOrStringParams)
        {
            string sqlToRun = "";

            bool sqlFileExistsInTestRepo = false;



            string sqlFileInTestRepo = testRepo + @"\" + sqlCmdFileOrString;

            if (File.Exists(sqlFileInTestRepo))
            {
                sqlFileExistsInTestRepo = true;
            }

            if (sqlFileExistsInTestRepo)
            {
                string line = "";
                using (StreamReader r = new StreamReader(sqlFileInTestRepo))
                {


                    while ((line = r.ReadLine()) != null)
                    {
                        sqlToRun = sqlToRun + line + Environment.NewLine;

                    }

                    r.Close();

                }
            }
            else
            {
                sqlToRun = sqlCmdFileOrString;

            }

            // Whole-word GO or go, but not Go, becomes a line break, since GO is a batch separator
            // and not a T-SQL statement SqlCommand can run.
            sqlToRun = Regex.Replace(sqlToRun, @"\b(GO|go)\b", "\r\n");

            string sqlCmdOldVariableName = "";
            string sqlCmdNewVariableName = "";

            // Each "name=value" entry replaces every plain-text occurrence of the name, with
            // brackets removed, in the SQL. Entries without '=' throw on the index and are skipped
            // by the catch.
            foreach (string s in sqlCmdFileOrStringParams)
            {

                try
                {
                    sqlCmdOldVariableName = s.Split('=')[0].Replace("[", "").Replace("]", "");

                    sqlCmdNewVariableName = s.Split('=')[1];

                    // The Variable[...] marker is replaced by the value TestCommands.GetVariable
                    // returns. The name and ']' are then stripped, so any quotes written around
                    // the marker stay around the value.
                    if (sqlCmdNewVariableName.Contains("Variable"))
                    {
                        var variableName = sqlCmdNewVariableName.Replace("Variable[", "").Replace("]", "");

                        variableName = variableName.Replace("Variable", "");
                        var variableValue = TestCommands.GetVariable(variableName);

                        sqlCmdNewVariableName = sqlCmdNewVariableName.Replace("Variable[", variableValue).Replace("]", "").Replace(variableName.Replace("'", ""), "");

                    }
                                      
                    
                    
                    sqlToRun = sqlToRun.Replace(sqlCmdOldVariableName, sqlCmdNewVariableName);
                }
                catch
                {
                }

            }

            // Restores drive-letter colons masked in ExecuteCommand.
            sqlToRun = sqlToRun.Replace("~" + @"\", @":\");

            return sqlToRun;
        }




    }


}
