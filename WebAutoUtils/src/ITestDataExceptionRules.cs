/*
 * Declares the checks that decide whether test inputs may be used. Each method returns false when
 * its value matches a not-allowed entry in ListOfExceptionRules.
 */
using System.Collections.Generic;
using WebAutoUtils;

namespace WebAutoUtils
{
    public interface ITestDataExceptionRules
    {
        List<TestDataExceptionRules.DataExceptionRules> ListOfExceptionRules { get; set; }

        bool IsDataConnectionAllowed(string testDataConnectionString);
        bool IsStartURLAllowed(string testStartURL);
        bool IsEndOrFailURLAllowed(string testEndOrFailURL);
        bool IsExcelFileAllowed(string excelFile);
    }
}
