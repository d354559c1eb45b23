/*
 * Shows the product name and a version line from Utils.GetVersionNumber, set after
 * InitializeComponent creates the label; OK closes.
 */
using System;
using System.Windows.Forms;
using WebAutoUtils;

namespace WebAuto
{
    public partial class About : Form
    {
        public About()
        {
            InitializeComponent();
            lblVersion.Text = "Version " + Utils.GetVersionNumber();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
