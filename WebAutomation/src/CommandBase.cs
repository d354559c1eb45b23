using System.Data;
using WatiN.Core;
using WebAutomation;
using WebAutomation.Browsers;
using System.Linq;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Resources;

namespace WebAutomation
{
    /// <summary>
    /// Any command run from the test data file begins with an object.
    /// Example: 
    /// Web session meaning web | session 
    ///          sql db meaning sql | db
    /// etc...
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public WebBrowserObject BrowserObject;

        /// <summary>
        /// Initialize() - Sets the web session object class for use by the Command Interface
        /// </summary>
        public void Initialize(WebBrowserObject browserObject)
        {
            BrowserObject = browserObject;
        }

        /// <summary>
        /// ExecuteCommand() - Does the work, runs the Command object.
        /// </summary>
        public virtual bool ExecuteCommand(
            WebBrowserObject browserObject,
            string[] parameter,
            string url, 
            string testRepo, 
            string testResultLocation, 
            string dbConnString,
            ref DataSet dataFromDB,
            ref TestLineResult testLineResult,
            ref bool stopTest,
            WebAutoUtils.ITestDataExceptionRules testDataExceptionRules)
        {
            // A null browser argument falls back to the object set through Initialize.
            if (browserObject == null)
            {
                browserObject = this.BrowserObject;
            }
            // The work itself is the subclass's: a command that does not override this runs
            // nothing, and the step ends as a framework error.
            throw new System.NotImplementedException(GetType().Name + " does not run a command.");
        }
    }
}
