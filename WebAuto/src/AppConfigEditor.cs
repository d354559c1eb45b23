using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace WebAuto
{
    /// <summary>
    /// Edits the app settings of the program's own config file (WebAuto.exe.config): one grid row
    /// per key, written back with Save. The file is edited in place, so its other parts and its
    /// comments stay as they are.
    /// </summary>
    public partial class AppConfigEditor : Form
    {
        string _configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

        public AppConfigEditor()
        {
            InitializeComponent();
        }

        private void AppConfigEditor_Load(object sender, EventArgs e)
        {
            lblConfigFile.Text = _configFile;
            dataGridView1.Rows.Clear();
            foreach (var setting in XDocument.Load(_configFile).Root.Element("appSettings").Elements("add"))
            {
                dataGridView1.Rows.Add((string)setting.Attribute("key"), (string)setting.Attribute("value"));
            }
        }

        /// <summary>
        /// The grid is the whole list: keys are set or added, keys no longer in the grid are
        /// removed. The program reads the saved values when it next starts (and at once where the
        /// runtime refreshes the section).
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            var gridSettings = dataGridView1.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow && !string.IsNullOrEmpty(Convert.ToString(r.Cells[0].Value)))
                .ToDictionary(r => Convert.ToString(r.Cells[0].Value), r => Convert.ToString(r.Cells[1].Value));

            var doc = XDocument.Load(_configFile, LoadOptions.PreserveWhitespace);
            var appSettings = doc.Root.Element("appSettings");
            foreach (var setting in appSettings.Elements("add").ToList())
            {
                string key = (string)setting.Attribute("key");
                if (gridSettings.ContainsKey(key))
                {
                    setting.SetAttributeValue("value", gridSettings[key]);
                    gridSettings.Remove(key);
                }
                else
                {
                    setting.Remove();
                }
            }
            foreach (var setting in gridSettings)
            {
                appSettings.Add(new XElement("add", new XAttribute("key", setting.Key), new XAttribute("value", setting.Value)));
            }
            doc.Save(_configFile);
            ConfigurationManager.RefreshSection("appSettings");
            this.Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
