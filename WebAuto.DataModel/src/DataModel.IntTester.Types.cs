namespace WebAuto.DataModel
{
    using System;

    /// <summary>
    /// One saved run, a row of the TestRun table.
    /// </summary>
    public partial class TestRun
    {
        public int Id { get; set; }
        public string TestName { get; set; }
        public string TestFileName { get; set; }
        public string TestFileLocation { get; set; }
        public Nullable<System.DateTime> RunDate { get; set; }
        public string RunStatus { get; set; }
        public string Message { get; set; }
        public string ResultsFolderLocation { get; set; }
        public string Browser { get; set; }
    }

    /// <summary>
    /// A row of pr_GetTestRunStatusCount: how many runs of the test have this status.
    /// </summary>
    public partial class pr_GetTestRunStatusCount_Result
    {
        public string RunStatus { get; set; }
        public Nullable<int> Count { get; set; }
    }

    /// <summary>
    /// A row of pr_GetTestRunStatusCount_Chart: one test's runs counted per status.
    /// </summary>
    public partial class pr_GetTestRunStatusCount_Chart_Result
    {
        public string TestName { get; set; }
        public Nullable<int> Passed { get; set; }
        public Nullable<int> Failed { get; set; }
        public Nullable<int> Error { get; set; }
    }
}
