/*
 * Copies or moves one file into a target folder for the "filecopy" and "filemove" test steps. The
 * source path comes from parameter[1] and the folder from parameter[2], and the file keeps its own
 * name. Any exception from the file system is recorded as a framework error on the shared result.
 */
using System;
using System.Data;

using System.Windows.Forms;
using System.IO;


namespace WebAutomation
{
    public class IOCommand : CommandBase
    {
        public IOCommand(WebAutomation.Browsers.WebBrowserObject browserObject)
        {
            this.Initialize(browserObject);
        }




        public override bool ExecuteCommand(WebAutomation.Browsers.WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref System.Data.DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            string commandName = parameter[0];
            testLineResult.LineCommand = commandName;

            // parameter[1] is read before the try, so the array needs at least two entries or the
            // exception reaches the caller.
            testLineResult.LineParameter = parameter[1];

            


            try
            {
                switch (commandName.ToLower())
                {
                    
                    //----

                    case "filecopy":
                        {
                            testLineResult.LineParameter = parameter[1] +  "|" + parameter[2];

                            string filePath = parameter[1];
                            // The folder and the source file name are joined with a backslash,
                            // e.g. "C:\in\a.txt" and "D:\out" give "D:\out\a.txt".
                            string targetPath = parameter[2] + "\\" + (new FileInfo(filePath)).Name;

                            // The third argument overwrites a target file that already exists.
                            File.Copy(filePath, targetPath, true);
                            testLineResult.LinePassed = true;


                            break;

                        }
                    case "filemove":
                        {
                            testLineResult.LineParameter = parameter[1] + "|" + parameter[2];

                            string filePath = parameter[1];
                            string targetPath = parameter[2] + "\\" + (new FileInfo(filePath)).Name;

                            // Unlike the copy, File.Move with two arguments throws when the target
                            // file exists, and that lands in the catch below.
                            File.Move(filePath, targetPath);
                            testLineResult.LinePassed = true;


                            break;

                        }

                }
            }
            catch (Exception ex)
            {
                testLineResult.IsFrameworkError = true;
                testLineResult.LineMessage = "Error." + ex.Message + "." + ex.StackTrace;
                testLineResult.LinePassed = false;
            }

            return testLineResult.LinePassed;
        }

        

      
        

    }
}
