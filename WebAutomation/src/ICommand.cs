using System.Linq;
using WebAutomation.Browsers;
using System.Data;
using WebAutoUtils;

namespace WebAutomation
{
    /// <summary>
    /// Contract for one script command, looked up by name through WebAuto.TestCommand. dataFromDB,
    /// testLineResult and stopTest are passed by reference, so the command can replace or set them
    /// for the caller.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// This is the main method that will be ran in the framework. The framework will run this method
        /// with the parameters supplied from the test file. Also give access to the instance of the browser
        /// being used.
        /// </summary>
        /// <param name="browserObject">Instance of the browser to use</param>
        /// <param name="parameter">list of variables that are to used while running the command</param>
        bool ExecuteCommand(WebBrowserObject browserObject, string[] parameter, string url, string testRepo, string testResultLocation, string dbConnString, ref DataSet dataFromDB, ref TestLineResult testLineResult, ref bool stopTest, ITestDataExceptionRules testDataExceptionRules);
    }
}
