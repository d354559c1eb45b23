using System;
using System.Windows.Forms;

namespace WebAuto
{
    /// <summary>
    /// Shows the full text of a node of the debug window's tree, under the name of its parent node.
    /// </summary>
    public partial class TestDebugData : Form
    {
        public TestDebugData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A top-level node has no parent, so its own text is the heading.
        /// </summary>
        public void SetDebugData(string nodeText, string parentText)
        {
            lblParent.Text = string.IsNullOrEmpty(parentText) ? nodeText : parentText;
            txtData.Text = nodeText;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
