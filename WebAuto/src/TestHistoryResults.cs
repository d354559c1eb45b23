using System;
using System.Linq;
using System.Windows.Forms;
using WebAuto.DataModel;
using TestData = WebAutomation.WebAuto.TestData;

namespace WebAuto
{
    /// <summary>
    /// The saved runs of one test, newest first.
    /// </summary>
    public partial class TestHistoryResults : Form
    {
        public TestHistoryResults()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TestFileName holds the test's full path. Runs are saved under the bare file name (the
        /// name the main window's grid shows), so the folder part is cut off, whichever slash it
        /// uses.
        /// </summary>
        public void Init(TestData testData)
        {
            var testName = testData.TestFileName.Split('\\', '/').Last();
            lblTestName.Text = testData.TestName + " (" + testName + ")";
            lblDescription.Text = testData.TestDescription;
            dataGridView1.DataSource = new Data().GetTestRuns(testName);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
