/*
 * Handles the "set" step, which stores a named string in TestCommands' shared variable list for
 * later Variable[name] references. The second parameter is "name:value", and the value is
 * everything after the first colon. Drive-letter paths and month-bearing values are masked so
 * their colons survive the split, and "Excel[n]" is resolved from the test file. Other
 * sub-commands do nothing and leave LinePassed as it was; any exception marks the line as a
 * framework error.
 */
using System;
using System.Linq;
using System.Data;
using WebAutomation.Browsers;
using WebAutoUtils;

namespace WebAutomation
{
    public class VariableCommand : CommandBase
    {
        public VariableCommand(WebBrowserObject browserObject)
        {
            Initialize(browserObject);
        }

        public override bool ExecuteCommand(WebBrowserObject browserObject, string[] parameter, string url, string testRepo,
                                                string testResultLocation, string dbConnString, ref DataSet dataFromDB,
                                                ref TestLineResult testLineResult, ref bool stopTest, ITestDataExceptionRules testDataExceptionRules)
        {

            string sub_command = parameter[0];

            try 
	        {	        
            testLineResult.LineCommand = sub_command;
            testLineResult.LineParameter = parameter[1];

            // GetTestCommand creates commands without a browser, so the first call adopts the one
            // passed in.
            if (BrowserObject == null)
                BrowserObject = browserObject;

            string variableName = "";
            string variableValue = "";
            switch (sub_command.ToLower())
            {
                case "set":

                    // Protects drive-letter paths: "Dir:C:\temp" becomes "Dir:C~\temp", so the
                    // name split stops at the first colon; the value is turned back into C:\temp
                    // below, and any "~\" typed by the user also becomes ":\".
                    parameter[1] = parameter[1].Replace(":\\", "~\\");
                    // Text before the first colon. With no colon the whole parameter becomes the
                    // name, and the value split below throws, failing the line.
                    variableName = parameter[1].Split(':')[0];
                    // Month detection is a substring test on the value; the name plays no part.
                    if (this._isDateTimeVariable(parameter[1].Substring(variableName.Length)))
                    {
                        //Got a date/time string.  It has : in it which will cause problems
                        //Need to separate the variableName, : and variableValue

                        // Only the leading name is taken off. Every ':' becomes '!', and the
                        // name/value separator is put back by replacing the first ":!" pair; a
                        // Data?Exec step turns the '!' back into ':'.
                        string maskedValue = parameter[1].Substring(variableName.Length).Replace(":", "!");
                        // Example: "Slot:june 9:45" masks to "!june 9!45" and comes out as
                        // "Slot:june 9!45", so the stored value is "june 9!45".
                        parameter[1] = variableName + ":" + maskedValue.Replace(":!", ":");
                        parameter[1] = parameter[1].Replace(":!", ":"); 
                    }
                    // The value is everything after the first ':', further colons included.
                    variableValue = parameter[1].Split(new[] { ':' }, 2)[1];
                    variableValue = variableValue.Replace("~\\", ":\\"); 
                    if (variableValue.Contains("Excel["))
                    {
                        // "Excel[n]" is replaced by the cell in column n of the first row that has one.
                        int excelColumnIndex = Convert.ToInt32(variableValue.Replace("Excel[", "").Replace("]", ""));
                        // A non-numeric index throws and fails the line as a framework error.
                        variableValue = TestFileReader.GetExcelColumnData(excelColumnIndex); 
                    }


                    this.SetVariable(variableName, variableValue);
                    testLineResult.LinePassed = true;

                    break;

                default:
                    break;
            }
	        }
	        catch (Exception ex)
	        {
                // Unlike a failed lookup, this marks a framework error and puts the stack trace in
                // the message.
                testLineResult.IsFrameworkError = true; 
		        testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;
	        }
            return testLineResult.LinePassed;
        }

        /// <summary>
        /// Overridable; the base version adds or overwrites the name in the list shared by every
        /// test command.
        /// </summary>
        public virtual void SetVariable(string varName, string varValue)
        {
            TestCommands.SetVariable(varName, varValue); 
        }

        private bool _isDateTimeVariable(string varValue)
        {
            // Case-insensitive, because the value is lowered before each check.
            bool isDateTimeValue = (varValue.ToLower().Contains("jan") ||
                                    varValue.ToLower().Contains("january") ||
                                    varValue.ToLower().Contains("feb") ||
                                    varValue.ToLower().Contains("february") ||
                                    varValue.ToLower().Contains("mar") ||
                                    varValue.ToLower().Contains("march") ||
                                    varValue.ToLower().Contains("apr") ||
                                    varValue.ToLower().Contains("april") ||
                                    varValue.ToLower().Contains("may") ||
                                    varValue.ToLower().Contains("jun") ||
                                    varValue.ToLower().Contains("june") ||
                                    varValue.ToLower().Contains("jul") ||
                                    varValue.ToLower().Contains("july") ||
                                    varValue.ToLower().Contains("aug") ||
                                    varValue.ToLower().Contains("august") ||
                                    varValue.ToLower().Contains("sep") ||
                                    varValue.ToLower().Contains("september") ||
                                    varValue.ToLower().Contains("oct") ||
                                    varValue.ToLower().Contains("october") ||
                                    varValue.ToLower().Contains("nov") ||
                                    varValue.ToLower().Contains("november") ||
                                    varValue.ToLower().Contains("dec") ||
                                    varValue.ToLower().Contains("december"));
            return isDateTimeValue; 
        }

    }
}
