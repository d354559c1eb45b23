using System;
using System.Windows.Forms;
using WebAuto.DataModel;

namespace WebAuto
{
    /// <summary>
    /// The saved runs of one test with one status: the runs behind a bar of the main window's chart.
    /// </summary>
    public partial class ChartData : Form
    {
        public string TestNameVar;
        public string TestStatusVar;

        public ChartData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both values are set by the caller between construction and ShowDialog.
        /// </summary>
        private void ChartData_Load(object sender, EventArgs e)
        {
            lblTestName.Text = TestNameVar + " : " + TestStatusVar;
            dataGridView1.DataSource = new Data().GetTestRuns(TestNameVar, TestStatusVar);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
