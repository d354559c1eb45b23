-- The run-history database behind WebAuto.DataModel (IntTesterEntities): one row per finished run.
CREATE DATABASE IntTester
GO
USE IntTester
GO
CREATE TABLE TestRun (
    Id int IDENTITY(1,1) PRIMARY KEY,
    TestName nvarchar(255) NULL,
    TestFileName nvarchar(500) NULL,
    TestFileLocation nvarchar(1000) NULL,
    RunDate datetime NULL,
    RunStatus nvarchar(50) NULL,
    Message nvarchar(max) NULL,
    ResultsFolderLocation nvarchar(1000) NULL,
    Browser nvarchar(50) NULL
)
GO
CREATE PROCEDURE pr_SaveTestRun @testName nvarchar(255), @testFileName nvarchar(500), @testFileLocation nvarchar(1000), @runDate datetime, @runStatus nvarchar(50), @message nvarchar(max), @resultsFolderLocation nvarchar(1000), @browser nvarchar(50)
AS
INSERT INTO TestRun (TestName, TestFileName, TestFileLocation, RunDate, RunStatus, Message, ResultsFolderLocation, Browser)
VALUES (@testName, @testFileName, @testFileLocation, @runDate, @runStatus, @message, @resultsFolderLocation, @browser)
GO
CREATE PROCEDURE pr_GetTestRunStatusCount @testName nvarchar(255)
AS
SELECT RunStatus, COUNT(*) AS [Count] FROM TestRun WHERE TestName = @testName GROUP BY RunStatus
GO
-- An empty name counts every test.
CREATE PROCEDURE pr_GetTestRunStatusCount_Chart @testName nvarchar(255)
AS
SELECT TestName,
    SUM(CASE WHEN RunStatus = 'Passed' THEN 1 ELSE 0 END) AS Passed,
    SUM(CASE WHEN RunStatus = 'Failed' THEN 1 ELSE 0 END) AS Failed,
    SUM(CASE WHEN RunStatus = 'Error' THEN 1 ELSE 0 END) AS Error
FROM TestRun WHERE @testName = '' OR TestName = @testName GROUP BY TestName ORDER BY TestName
GO
-- A null status gives all the test's runs; newest first.
CREATE PROCEDURE pr_GetTestRuns @testName nvarchar(255), @runStatus nvarchar(50) = NULL
AS
SELECT Id, TestName, TestFileName, TestFileLocation, RunDate, RunStatus, Message, ResultsFolderLocation, Browser
FROM TestRun WHERE TestName = @testName AND (@runStatus IS NULL OR RunStatus = @runStatus) ORDER BY RunDate DESC, Id DESC
GO
