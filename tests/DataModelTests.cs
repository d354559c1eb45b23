using System;
using System.Linq;
using WebAuto.DataModel;
using Xunit;

namespace Tests
{
    // Through Data and IntTesterEntities to the SQL Server stand-in that test.sh starts with
    // WebAuto.DataModel/IntTester.sql (connection string in tests/App.config).
    public class DataModelTests
    {
        [Fact]
        public void SavedRunsAreCountedChartedAndListed()
        {
            // Unique names, so runs saved earlier in the shared database do not count.
            var id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string login = "Login_" + id, search = "Search_" + id;
            var day = new DateTime(2024, 5, 1, 10, 0, 0);
            var data = new Data();
            data.SaveTestRun(login, login + ".txt", "/repo", day, "Passed", "", "/results/run1", "Chrome");
            data.SaveTestRun(login, login + ".txt", "/repo", day.AddMinutes(5), "Failed", "Text not found", "/results/run2_Failed", "IE");
            // A null argument is stored as a database null.
            data.SaveTestRun(search, search + ".txt", "/repo", day, "Error", null, "/results/run3_Failed", "Firefox");

            var counts = data.GetTestRunStatusCount(login);
            Assert.Equal(2, counts.Count);
            Assert.Equal(1, counts.Single(c => c.RunStatus == "Passed").Count);
            Assert.Equal(1, counts.Single(c => c.RunStatus == "Failed").Count);
            Assert.Empty(data.GetTestRunStatusCount("Nothing_" + id));

            // An empty name charts every test, one row each; a name charts that test alone.
            var chart = data.GetTestRunStatusCount_Chart("").Where(r => r.TestName.EndsWith(id)).ToList();
            Assert.Equal(new[] { login, search }, chart.Select(r => r.TestName).OrderBy(n => n).ToArray());
            var loginRow = chart.Single(r => r.TestName == login);
            Assert.Equal(new int?[] { 1, 1, 0 }, new[] { loginRow.Passed, loginRow.Failed, loginRow.Error });
            var searchRow = Assert.Single(data.GetTestRunStatusCount_Chart(search));
            Assert.Equal(new int?[] { 0, 0, 1 }, new[] { searchRow.Passed, searchRow.Failed, searchRow.Error });

            // One test's runs, newest first, with folder and browser; then those of one status.
            var runs = data.GetTestRuns(login);
            Assert.Equal(new[] { "Failed", "Passed" }, runs.Select(r => r.RunStatus).ToArray());
            Assert.Equal(new[] { "/results/run2_Failed", "/results/run1" }, runs.Select(r => r.ResultsFolderLocation).ToArray());
            Assert.Equal(new[] { "IE", "Chrome" }, runs.Select(r => r.Browser).ToArray());
            Assert.Equal(day.AddMinutes(5), runs[0].RunDate);
            Assert.Equal("Text not found", runs[0].Message);
            Assert.Equal(login + ".txt", runs[0].TestFileName);
            Assert.Equal("/repo", runs[0].TestFileLocation);

            var passed = Assert.Single(data.GetTestRuns(login, "Passed"));
            Assert.Equal("/results/run1", passed.ResultsFolderLocation);
            var error = Assert.Single(data.GetTestRuns(search, "Error"));
            Assert.Equal("Firefox", error.Browser);
            Assert.Null(error.Message);
            Assert.Empty(data.GetTestRuns(search, "Passed"));
        }
    }
}
