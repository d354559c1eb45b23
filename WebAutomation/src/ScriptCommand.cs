/*
 * Runs the "exec" step, which evaluates a condition written as VBScript-like text whose bracketed
 * parts are other test steps. ExecuteCommand saves its arguments into fields, then
 * GetCorrectExecuteStatement runs each bracketed step through TestCommands with those fields,
 * swaps every bracket for "true" or "false", and wraps the text in a VBScript function named
 * ExecScript. That function runs in an MSScriptControl engine, and its return value, converted to
 * bool, becomes the line's pass state. Because the nested steps read the fields,
 * GetCorrectExecuteStatement relies on ExecuteCommand having stored them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Windows.Forms;

using MSScriptControl;



namespace WebAutomation
{
    public class ScriptCommand : CommandBase
    {

        /// <summary>
        /// Copies of the latest ExecuteCommand arguments, kept so that nested steps run with the
        /// same browser, locations, connection string and data set.
        /// </summary>
        private WebAutomation.Browsers.WebBrowserObject _browserObject;
        private string[] _commandParameters;
        private string _url;
        private string _testRepo;
        private string _testResultLocation;
        private string _dbConnString;
        private DataSet _dataFromDB;
        private TestLineResult _testLineResult;



        public ScriptCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            this._browserObject = browserObject;
            this._commandParameters = parameter;
            this._url = url;
            this._testRepo = testRepo;
            this._testResultLocation = testResultLocation;
            this._dbConnString = dbConnString;
            this._dataFromDB = dataFromDB;
            this._testLineResult = testLineResult;

            string commandName = parameter[0];
            



            testLineResult.LineCommand = commandName;

            testLineResult.LineParameter = parameter[1];
            
            if (this.BrowserObject == null) { this.BrowserObject = browserObject; }


            string fieldValue = parameter[1];
            bool returnValue = false;

            // An empty script fails the line as a test error, not a framework error, and nothing
            // runs.
            if (String.IsNullOrEmpty(fieldValue))
            {
                _testLineResult.LineMessage = "Error.You must specify script to execute.";
                _testLineResult.LinePassed = false;
            }
            else
            {

          
                try
                {
                    // Inside the try, so a step that cannot be read or run fails this line.
                    fieldValue = this.GetCorrectExecuteStatement(parameter[1],testDataExceptionRules);
                    // A new script engine is created for every call, so no code added for an
                    // earlier line remains.
                    MSScriptControl.ScriptControl sc = new MSScriptControl.ScriptControl();
                    sc.Language = "VBScript";
                    sc.AllowUI = true;

                    // The nested steps have already run by this point, whatever the command name
                    // is; only "exec" then executes the generated function.
                    switch (commandName.ToLower())
                    {
                        //------------------
                        case "exec":
                            {
                                sc.AddCode(fieldValue);
                                // ExecScript is declared with one argument, so one value, 0, is
                                // passed.
                                object[] runParameters = new object[] { 0 };
                                returnValue = System.Convert.ToBoolean(sc.Run("ExecScript", ref runParameters));
                                _testLineResult.LinePassed = returnValue; 
                                
                                break;

                            }
                           
                    }
                }
                catch (Exception ex)
                {
                    _testLineResult.IsFrameworkError = true;
                    testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                    _testLineResult.LinePassed = false;
                }
            }


            return _testLineResult.LinePassed;
        }


        public virtual string GetCorrectExecuteStatement(string execStatement, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            string rtnString = execStatement;
            string fieldValue = execStatement;
            Dictionary<string, string> steps = new Dictionary<string, string>();

            // Steps are found by splitting on spaces, so a bracketed step must hold no spaces;
            // e.g. in "if (Valid?btnGo|id) then return true else return false end if" the token
            // "(Valid?btnGo|id)" gives the key "Valid?btnGo|id".
            string[] items = execStatement.Split(' ');
            foreach (string item in items)
            {
              
               
                    if (item.StartsWith("("))
                    {
                        // Keys have the brackets removed, so a repeated step is added once.
                        if (!steps.ContainsKey(item.Split(')')[0].Replace("(", "")))
                        {
                            string key = item.Split(')')[0].Replace("(", "");

                            steps.Add(key, "");
                        }
                    }
                
            }


            Dictionary<string, string> stepResults = new Dictionary<string, string>();


            foreach (KeyValuePair<string, string> row in steps)
            {
                //'COMMAND ? PARAMETER'
                //GetMySQLDataCommand?Select max(OptyNo) AS NewOptyNo from optyentry ?COLUMN?NewOptyNo|Excel[22]
                //('Valid ? btnSearchSubOptyIssues : id', 'btnSearchSubOptyIssues', 'TestMode-3', 'Production-1')

                string key = row.Key;
                // The text before the first '?' is the command name, and the text after it, split
                // on '|', gives the parameters, with single quotes removed; "Valid?btnGo|id" gives
                // "Valid" and ["btnGo", "id"]. A key with no '?' throws here, and the whole line
                // becomes a framework error.
                string[] commandsAndParams = key.Split('?');

                string cmdName = commandsAndParams[0].Replace("'","");
                string cmdParas = commandsAndParams[1].Replace("'", "");
                string[] parameters = cmdParas.Split('|');

                // Each nested step records into a result of its own, so the outer line keeps its
                // command and message.
                ICommand testCommand = TestCommands.GetTestCommand(cmdName, null);
                bool stopTest = false;
                TestLineResult nestedLineResult = new TestLineResult();
                bool passed = TestCommands.DoExecuteTestCommand(testCommand, _browserObject, parameters, _url, _testRepo, _testResultLocation, _dbConnString, ref _dataFromDB, ref nestedLineResult, ref stopTest, testDataExceptionRules);

                // Results are stored as "true" or "false", ready to be dropped into the script
                // text.
                stepResults.Add(row.Key, passed.ToString().ToLower());

            }

            steps = stepResults;

            foreach (KeyValuePair<string, string> row in steps)
            {
                // A quoted key, as in ('Valid?btn|id'), is replaced with its bare result, since a
                // quote starts a VBScript comment.
                if (row.Key.StartsWith("'"))
                {
                    fieldValue = fieldValue.Replace(row.Key, row.Value);
                }
                else
                {
                    fieldValue = fieldValue.Replace(row.Key, row.Value);
                }
            }

            // String.Replace swaps every occurrence of a key, and then all brackets are removed,
            // so the example becomes "if true then return true else return false end if".
            fieldValue = fieldValue.Replace("(", "").Replace(")", "");

            // The keyword pairs are split onto lines of their own for VBScript's block form; the
            // example becomes "if true then \nreturn true\n else \nreturn false\n end if" before
            // else and end if get lines of their own.
            if (fieldValue.Contains("then true"))
                fieldValue = fieldValue.Replace("then true", "then \ntrue\n");
            if (fieldValue.Contains("then false"))
                fieldValue = fieldValue.Replace("then false", "then \nfalse\n");
            if (fieldValue.Contains("return true"))
                fieldValue = fieldValue.Replace("return true", "\nreturn true\n");
            if (fieldValue.Contains("return false"))
                fieldValue = fieldValue.Replace("return false", "\nreturn false\n");
             
            fieldValue = fieldValue.Replace("else", "\nelse\n").Replace("end if", "\nend if\n").Replace("(", "").Replace(")", "");

            rtnString = "Function ExecScript(val)";
            // Each "return" becomes an assignment to the function name, which is how a VBScript
            // function returns a value, e.g. "ExecScript= true".
            rtnString += "\n\n" + fieldValue.Replace("return", "ExecScript=");
            rtnString += "End function";

            return rtnString;
        }


     

    }
}
