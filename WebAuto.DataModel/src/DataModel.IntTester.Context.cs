/*
 * An Entity Framework 6 context that reads its connection settings from the configuration entry
 * "IntTesterEntities" and exposes one stored-procedure call that records a test run.
 * pr_SaveTestRun wraps each of its eight arguments in a named ObjectParameter and runs the
 * procedure through the underlying ObjectContext. OnModelCreating throws, so the context cannot
 * build a model from code classes and relies on the mapping that the connection string supplies.
 */
namespace WebAuto.DataModel
{
    public class IntTesterEntities : System.Data.Entity.DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look up the configuration entry; if that entry is missing,
        /// creating the context fails.
        /// </summary>
        public IntTesterEntities()
            : base("name=IntTesterEntities")
        {
        }

        /// <summary>
        /// EF calls this only when it would build a Code First model, so reaching this throw means
        /// the connection string lacks model metadata.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            throw new System.Data.Entity.Infrastructure.UnintentionalCodeFirstException();
        }

        public virtual int pr_SaveTestRun(string testName, string testFileName, string testFileLocation, System.Nullable<System.DateTime> runDate, string runStatus, string message, string resultsFolderLocation, string browser)
        {
            // A null argument still gets a parameter, typed but without a value, so the procedure
            // always receives all eight parameters and stores a database null.
            var testNameParameter = testName != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("testName", testName) :
                new System.Data.Entity.Core.Objects.ObjectParameter("testName", typeof(string));
    
            var testFileNameParameter = testFileName != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("testFileName", testFileName) :
                new System.Data.Entity.Core.Objects.ObjectParameter("testFileName", typeof(string));
    
            var testFileLocationParameter = testFileLocation != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("testFileLocation", testFileLocation) :
                new System.Data.Entity.Core.Objects.ObjectParameter("testFileLocation", typeof(string));
    
            // The null case declares the parameter as DateTime, not as a nullable type, so the
            // procedure still receives a date-typed parameter that holds no value.
            var runDateParameter = runDate.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("runDate", runDate) :
                new System.Data.Entity.Core.Objects.ObjectParameter("runDate", typeof(System.DateTime));
    
            var runStatusParameter = runStatus != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("runStatus", runStatus) :
                new System.Data.Entity.Core.Objects.ObjectParameter("runStatus", typeof(string));
    
            var messageParameter = message != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("message", message) :
                new System.Data.Entity.Core.Objects.ObjectParameter("message", typeof(string));
    
            var resultsFolderLocationParameter = resultsFolderLocation != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("resultsFolderLocation", resultsFolderLocation) :
                new System.Data.Entity.Core.Objects.ObjectParameter("resultsFolderLocation", typeof(string));
    
            var browserParameter = browser != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("browser", browser) :
                new System.Data.Entity.Core.Objects.ObjectParameter("browser", typeof(string));
    
            // The name "pr_SaveTestRun" and every parameter name must match the model's function
            // import. The returned int is the rows-affected count that the provider reports.
            return ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.ExecuteFunction("pr_SaveTestRun", testNameParameter, testFileNameParameter, testFileLocationParameter, runDateParameter, runStatusParameter, messageParameter, resultsFolderLocationParameter, browserParameter);
        }
    }
}
