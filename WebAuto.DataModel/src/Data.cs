using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace WebAuto.DataModel
{
    /// <summary>
    /// The run history: saves each finished run and reads the runs back, through IntTesterEntities.
    /// </summary>
    public class Data
    {
        public void SaveTestRun(string testName, string testFileName, string testFileLocation, DateTime runDate, string runStatus, string message, string resultsFolderLocation, string browser)
        {
            using (var db = new IntTesterEntities())
            {
                db.pr_SaveTestRun(testName, testFileName, testFileLocation, runDate, runStatus, message, resultsFolderLocation, browser);
            }
        }

        /// <summary>
        /// The number of runs of the test per status.
        /// </summary>
        public List<pr_GetTestRunStatusCount_Result> GetTestRunStatusCount(string testName)
        {
            return _execute<pr_GetTestRunStatusCount_Result>("pr_GetTestRunStatusCount", _parameter("testName", testName));
        }

        /// <summary>
        /// One row per test with its passed, failed and error counts; an empty name gives every test.
        /// </summary>
        public List<pr_GetTestRunStatusCount_Chart_Result> GetTestRunStatusCount_Chart(string testName)
        {
            return _execute<pr_GetTestRunStatusCount_Chart_Result>("pr_GetTestRunStatusCount_Chart", _parameter("testName", testName));
        }

        /// <summary>
        /// The runs of the test, newest first.
        /// </summary>
        public List<TestRun> GetTestRuns(string testName)
        {
            return GetTestRuns(testName, null);
        }

        /// <summary>
        /// The runs of the test with this status, newest first; a null status gives all its runs.
        /// </summary>
        public List<TestRun> GetTestRuns(string testName, string runStatus)
        {
            return _execute<TestRun>("pr_GetTestRuns", _parameter("testName", testName), _parameter("runStatus", runStatus));
        }

        private static List<T> _execute<T>(string functionName, params ObjectParameter[] parameters)
        {
            using (var db = new IntTesterEntities())
            {
                return ((IObjectContextAdapter)db).ObjectContext.ExecuteFunction<T>(functionName, parameters).ToList();
            }
        }

        // A null value still gets a typed parameter, sent as a database null.
        private static ObjectParameter _parameter(string name, string value)
        {
            return value != null ? new ObjectParameter(name, value) : new ObjectParameter(name, typeof(string));
        }
    }
}
