/*
 * Turns a test script into command objects and loads spreadsheet rows for data-driven runs.
 * ParseTestFile splits the script text held from the constructor on '>' and hands each piece to
 * GetTestCommandFromLine, which splits the command from its parameters on '?'. For a "browser"
 * line with "data|" parameters it writes the test settings back through ref arguments. That line
 * can also name a spreadsheet, which CreateExcelInMemoryData loads into the static ExcelDataList,
 * its row count becoming the iteration count. Callers read cells with GetExcelColumnData and drop
 * the current row with RemoveExcelData, which sets a static flag that stops later browser lines
 * from reloading the sheet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WatiN.Core;
using System.Drawing.Imaging;
using LinqToExcel;
using WebAutoUtils;
using WebAutomation;

namespace WebAutomation
{
    public class TestFileReader
    {
        /// <summary>
        /// Gets one entry per parsed segment, including empty objects for '//' comment segments;
        /// ParseTestFile only appends and nothing here clears it, so a second parse on the same
        /// instance adds to the earlier entries.
        /// </summary>
        public List<TestCommandObject> TestCommandList = new List<TestCommandObject>();
        /// <summary>
        /// Static, so shared by all instances: spreadsheet row index, then column index, then a
        /// single-entry map from that same column index to the cell text.
        /// </summary>
        public static Dictionary<int, Dictionary<int, Dictionary<int, string>>> ExcelDataList = new Dictionary<int, Dictionary<int, Dictionary<int, string>>>();
        /// <summary>
        /// Once RemoveExcelData sets this, browser data lines stop calling CreateExcelInMemoryData,
        /// so rows already consumed are not loaded again; this class never sets it back to false.
        /// </summary>
        public static bool HasRemoveExcelDataBeenCalled = false;
        private string _testLines = "";

        public TestFileReader(string testLines)
        {
            _testLines = testLines;
        }

        public void ParseTestFile(ref string testName, ref string testFileName, ref string testDescription,
                                    ref string testResultsLocation, ref string browser, ref string url,
                                    ref string testRepo, ref string dbConnString, ref string failURL,
                                    ref int iterationCount, int? breakOnCount, ref string excelDataLocation, ref bool recordScreen,
                                    ref string criticalError)
        {
            // Segments are separated by '>', not by line breaks; line-break pairs are stripped per
            // segment in GetTestCommandFromLine.
            List<string> lines = _testLines.Split('>').ToList();
            int lineIterator = 0;

            foreach (string line in lines)
            {
                TestCommandObject tco = GetTestCommandFromLine(line, ref testName, ref testFileName,
                                                                ref testDescription, ref testResultsLocation,
                                                                ref browser, ref url, ref testRepo, ref dbConnString, ref failURL, ref iterationCount,
                                                                ref excelDataLocation, ref recordScreen, ref criticalError);

                TestCommandList.Add(tco);

                // The failing segment's object is still added before the loop stops. Because
                // criticalError is ref, a non-empty value passed in also stops the loop after the
                // first segment.
                if (!string.IsNullOrEmpty(criticalError))
                {
                    break;
                }

                // breakOnCount is a zero-based segment index: with 1, segments 0 and 1 are parsed
                // and then the loop stops; null parses every segment.
                if (breakOnCount.HasValue && breakOnCount == lineIterator)
                {
                    break;
                }

                lineIterator++;
            }
        }

        /// <summary>
        /// Takes either a path to an existing file, whose lines are scanned up to the first browser
        /// data line, or the line text itself. Only name, file name, description, browser and
        /// results folder (also used as the log folder) reach the result; the other parsed values
        /// stay local. Any error, such as a browser line with fewer than nine comma fields, is
        /// swallowed and the partly filled TestData is returned.
        /// </summary>
        public static WebAuto.TestData GetTestData(string testline)
        {
            WebAuto.TestData td = new WebAuto.TestData();

            string testName = "";
            string testFileName = "";
            string testDescription = "";
            string testResultsLocation = "";
            string browser = "";
            string url = "";
            string testRepo = "";
            string dbConnString = "";
            string failURL = "";
            int iterationCount = 0;
            string excelDataLocation = "";

            try
            {

                if (System.IO.File.Exists(testline)) 
                {
                    string line = "";

                    using (System.IO.StreamReader sr = new System.IO.StreamReader(testline))
                    {
                        while ((line = sr.ReadLine()) != null)
                        {
                            string separatedItem = line.Replace("\r\n", "");

                            string[] commandAndParameters = separatedItem.Split('?');

                            // Expected form is "browser?data|" followed by comma fields read by
                            // position: browser, name, file name, description, url, results
                            // folder, repo, connection string, fail url, iteration count,
                            // spreadsheet path. Only the text between the first and second '|' is
                            // read.
                            if (commandAndParameters[0].ToLower() == "browser" && commandAndParameters[1].ToLower().Contains("data|"))
                            {
                                string paramString = commandAndParameters[1];

                                string stringAfterPipe = paramString.Split('|')[1];

                                string[] paramArray = stringAfterPipe.Split(',');

                                browser = paramArray[0];
                                testName = paramArray[1];
                                testFileName = paramArray[2];
                                testDescription = paramArray[3];
                                url = paramArray[4];
                                testResultsLocation = paramArray[5];
                                testRepo = paramArray[6];
                                dbConnString = paramArray[7];
                                failURL = paramArray[8];


                                try
                                {
                                    // A missing or non-numeric tenth field falls back to 1.
                                    iterationCount = Convert.ToInt32(paramArray[9]);
                                }
                                catch (Exception x)
                                {
                                    iterationCount = 1;
                                }
                                
                                try
                                {
                                    // The eleventh field is optional; without it excelDataLocation
                                    // stays empty.
                                    excelDataLocation = paramArray[10];
                                }
                                catch (Exception x)
                                {
                                    
                                }

                                td.TestDescription = testDescription;
                                td.TestFileName = testFileName;
                                td.TestName = testName;
                                td.TestResultsFolder = testResultsLocation;
                                td.TestLogFolderLocation = testResultsLocation;
                                td.TestBrowser = browser;
                                // Only the first browser data line in the file is used.
                                break;
                            }
                            
                        }

                        sr.Close();

                    }
                }
                else 
                {
                    // Here the argument is treated as a single script line; it is not split on '>'
                    // the way ParseTestFile splits its text.
                    string separatedItem = testline.Replace("\r\n", "");

                    string[] commandAndParameters = separatedItem.Split('?');

                    if (commandAndParameters[0].ToLower() == "browser" && commandAndParameters[1].ToLower().Contains("data|"))
                    {
                        string paramString = commandAndParameters[1];

                        string stringAfterPipe = paramString.Split('|')[1];

                        string[] paramArray = stringAfterPipe.Split(',');

                        browser = paramArray[0];
                        testName = paramArray[1];
                        testFileName = paramArray[2];
                        testDescription = paramArray[3];
                        url = paramArray[4];
                        testResultsLocation = paramArray[5];
                        testRepo = paramArray[6];
                        dbConnString = paramArray[7];
                        failURL = paramArray[8];


                        try
                        {
                            iterationCount = Convert.ToInt32(paramArray[9]);
                        }
                        catch (Exception x)
                        {
                            iterationCount = 1;
                        }

                        try
                        {
                            excelDataLocation = paramArray[10];
                        }
                        catch (Exception x)
                        {

                        }

                        td.TestDescription = testDescription;
                        td.TestFileName = testFileName;
                        td.TestName = testName;
                        td.TestResultsFolder = testResultsLocation;
                        td.TestLogFolderLocation = testResultsLocation;
                        td.TestBrowser = browser;
                    }

                }



            }
            catch (Exception ex)
            {

            }

            return td;
        }

        /// <summary>
        /// Removes the current row, the lowest key left, so the next pass reads the next row;
        /// other keys are not renumbered. With data rows 0..2, a call leaves keys 1 and 2.
        /// </summary>
        public static void RemoveExcelData()
        {
            try
            {
                if (ExcelDataList.Count > 0)
                {
                    int count = ExcelDataList.Count;

                    int keyToRemove = ExcelDataList.Keys.Min();
                    if (count > 0)
                    {
                        // Setting the flag here is what keeps GetTestCommandFromLine from
                        // reloading the spreadsheet and restoring the removed row.
                        HasRemoveExcelDataBeenCalled = true;
                        ExcelDataList.Remove(keyToRemove);
                    }
                }
            }
            catch (Exception x)
            {
                
            }
            
        }

        /// <summary>
        /// Scans rows in the dictionary's enumeration order and returns the first cell found at
        /// columnIndex, numbered from 0. Throws when no row has that column, which includes an
        /// empty list.
        /// </summary>
        public static string GetExcelColumnData(int columnIndex)
        {
            string ret = "";
            bool foundColumn = false;

            foreach (var item in ExcelDataList)
            {
                foreach (var row in item.Value)
                {

                    // row.Value is the single-entry inner map whose key equals row.Key, so this
                    // matches exactly when the column's own index equals columnIndex.
                    if (row.Value.ContainsKey(columnIndex))
                    {
                        ret = row.Value[columnIndex].ToString();
                        foundColumn = true;
                        break;
                    }
                }

                if (foundColumn == true)
                {
                    break;
                }
            }

            if (foundColumn == false)
            {
                throw new Exception("The index " + columnIndex + " could not be found in the Excel Data list.");
            }

            return ret;
        }

        /// <summary>
        /// Loads the spreadsheet at excelDataLocation into ExcelDataList and sets iterationCount to
        /// its row count. An empty location or missing file sets iterationCount to 0 and leaves
        /// ExcelDataList as it was. A read failure inside the inner try is caught and not rethrown,
        /// so the method returns with whatever was set by then; only failures outside it are
        /// rethrown with message and stack trace.
        /// </summary>
        public static void CreateExcelInMemoryData(string excelDataLocation, ref int iterationCount)
        {
            Exception excp;

            try
            {
                if (!string.IsNullOrEmpty(excelDataLocation))
                {
                    //if file doesn't exist, it's a "blank?blank" iteration count 0 parameter
                    if (File.Exists(excelDataLocation))
                    {
                        try
                        {
                            ExcelQueryFactory excel = new ExcelQueryFactory(excelDataLocation);

                            // Rows of the default worksheet as LinqToExcel returns them; each row
                            // becomes one iteration.
                            List<Row> r = excel.Worksheet().ToList();

                            int recordCount = r.Count;

                            iterationCount = recordCount;

                            // The list is replaced before filling, so rows from an earlier
                            // spreadsheet are dropped.
                            ExcelDataList = new Dictionary<int, Dictionary<int, Dictionary<int, string>>>();

                            if (recordCount > 0)
                            {
                                // Rows are keyed 0..recordCount-1: a sheet with 3 rows gives keys
                                // 0, 1 and 2 and iterationCount 3.
                                for (int row = 0; (row <= (iterationCount - 1)); row++)
                                {
                                    if (!(ExcelDataList.ContainsKey(row)))
                                    {
                                        ExcelDataList.Add(row, new Dictionary<int, Dictionary<int, string>>());
                                    }

                                    //to be consistent, _.Data(0) will be the first
                                    //cell.
                                    int col = 0;
                                    // Cells are numbered from 0 in row order, so the third cell is
                                    // stored under column 2.
                                    foreach (Cell c in r[row])
                                    {
                                        Dictionary<int, string> d = new Dictionary<int, string>();

                                        // An empty cell reads as an empty string.
                                        d.Add(col, Convert.ToString(c.Value));

                                        ExcelDataList[row].Add(col, d);

                                        col = col + 1;
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            excp = ex;
                        }
                    }
                    else //if the file doesn't exist, make iterationCount 0
                    {
                        iterationCount = 0;
                    }
                }
                else //if the excelDataLocation param is empty, make iterationCount 0
                {
                    iterationCount = 0;
                }

            }
            catch (Exception ex)
            {
                excp = ex;

                throw new Exception("Error while parsing the excelm file." + excp.Message + "." + excp.StackTrace);

            }
        }

        /// <summary>
        /// parses a single test line into a test command object
        /// </summary>
        public static TestCommandObject GetTestCommandFromLine(string item, ref string testName, ref string testFileName
                                    , ref string testDescription, ref string testResultsLocation,
                                      ref string browser, ref string url, ref string testRepo, ref string dbConnString,
                                      ref string failURL, ref int iterationCount, ref string excelDataLocation, 
                                      ref bool recordScreen, ref string criticalError)
        {
            // Returned even on error or for a '//' segment, in which case it keeps its default
            // values.
            TestCommandObject tco = new TestCommandObject();

            try
            {
                item = item.Replace("\r\n", "");

                // Segments starting with "//" are comments and yield an empty command object.
                if (!item.StartsWith("//"))
                {
                    // count is the number of '?' characters in the segment.
                    int count = item.Replace("\r\n", "").Split('?').Count() - 1;
                    string[] commandAndParameters = item.Replace("\r\n", "").Split('?');

                    // With "Eval?a?b" the split gives ["Eval","a","b"]; index 1 becomes "a?b" and
                    // index 2 is blanked, so parameters keep their '?'.
                    if (count > 1)
                    {
                        //this means there's a javascript command, that
                        //has a '?' in it.
                        commandAndParameters = item.Replace("\r\n", "").Split('?');

                        // Joins every parameter part again with '?'.
                        commandAndParameters[1] = string.Join("?", commandAndParameters.Skip(1));
                        commandAndParameters[2] = "";

                    }
                    // Any segment containing "Script" (case-sensitive) is split on "??" instead,
                    // replacing the result above; "RunScript??x?y" gives ["RunScript", "x?y"].
                    if (item.Contains("Script"))
                    {
                        commandAndParameters = item.Replace("\r\n", "").Split(new string[] { "??" }, StringSplitOptions.None);
                    }

                    //the first item is always the command.
                    if (commandAndParameters[0].ToLower() == "browser" && commandAndParameters[1].ToLower().Contains("data|"))
                    {
                        string paramString = commandAndParameters[1];

                        string stringAfterPipe = paramString.Split('|')[1];

                        string[] paramArray = stringAfterPipe.Split(',');

                        browser = paramArray[0];
                        testName = paramArray[1];
                        testFileName = paramArray[2];
                        testDescription = paramArray[3];
                        url = paramArray[4];
                        testResultsLocation = paramArray[5];
                        testRepo = paramArray[6];
                        dbConnString = paramArray[7];
                        failURL = paramArray[8];
                        try
                        {
                            iterationCount = Convert.ToInt32(paramArray[9]);
                        }
                        catch (Exception x)
                        {
                            iterationCount = 1;
                        }
                        try
                        {
                            excelDataLocation = paramArray[10];
                        }
                        catch (Exception x)
                        {

                        }

                        
                        // Spreadsheet rows override the tenth-field count only when at least one
                        // row was loaded; once RemoveExcelData has run the sheet is not reloaded
                        // and the field value stands.
                        int iterationCountTemp = 0;
                        if (!HasRemoveExcelDataBeenCalled)
                        {
                            CreateExcelInMemoryData(excelDataLocation, ref iterationCountTemp);

                            if (iterationCountTemp > 0)
                            {
                                iterationCount = iterationCountTemp;
                            }
                        }


                        tco.CommandName = commandAndParameters[0];

                        if (commandAndParameters.Count() > 1)
                        {
                            // Browser line parameters are split on '|' only, so "data|a,b,c" gives
                            // ["data", "a,b,c"].
                            tco.CommandParameters = commandAndParameters[1].Split('|');
                        }

                        

                        try
                        {
                            // A twelfth field of "true" or "false" sets recordScreen; an absent or
                            // unparseable field gives false.
                            recordScreen = Convert.ToBoolean(paramArray[11]);
                        }
                        catch (Exception x)
                        {
                            recordScreen = false;
                        }

                    }
                    else
                    {
                        tco.CommandName = commandAndParameters[0];

                        //Split a by ? and take the part in index 1 because 
                        //index 0 is the Command
                        if (commandAndParameters.Count() > 1)
                        {
                            char delim = '|';
                            // A '~' anywhere in the parameters switches the delimiter:
                            // "Type?x~y|z" gives ["x", "y|z"], while "Type?x|y" gives ["x", "y"].
                            if (commandAndParameters[1].Contains("~"))
                            {
                                delim = '~';
                            }
                            tco.CommandParameters = commandAndParameters[1].Split(delim);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors don't throw; they go into criticalError, which makes ParseTestFile stop
                // after this segment.
                criticalError = "TestFileReader error." + ex.Message + "." + ex.InnerException;
            }

            return tco;
        }

        /// <summary>
        /// Parses the text given to the constructor up to segment 1 and returns the iteration count
        /// set there by a browser data line or its spreadsheet, or 1 if neither sets it. Parsing
        /// also appends to TestCommandList and may load ExcelDataList.
        /// </summary>
        public int GetNoOfIterations(string line)
        {
            int iterationCount = 1;
            string testName = "";
            string testFileName = "";
            string testDescription = "";
            string testResultsLocation = "";
            string testBrowser = "";
            string theUrl = "";
            string theRepo = "";
            string theDbConnString = "";
            string failURL = "";

            string excelDataLocation = "";
            bool recordScreen = false;

            string criticalError = "";
            // Limits parsing to the first two segments, enough to reach a browser data line placed
            // first or second.
            int? breakOnIterationCount = 1;

            ParseTestFile(ref testName, ref testFileName, ref testDescription, ref testResultsLocation, ref testBrowser,
                          ref theUrl, ref theRepo, ref theDbConnString, ref failURL, ref iterationCount, breakOnIterationCount, 
                          ref excelDataLocation, ref recordScreen, ref criticalError);


            return iterationCount;
        }
    }
}
