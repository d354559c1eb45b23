/*
 * Fills a read-only grid from the Commands table when the form loads, one row per entry in the
 * table's order. Each row shows the entry's three strings and a fourth cell with a sample test
 * line built from them. The Close button only closes the form.
 */
using System;
using System.Windows.Forms;

namespace WebAuto
{
    /// <summary>
    /// Lists the script commands, their sub-commands and their parameters. A test line is written
    /// Command?SubCommand|parameters&gt;, and the parameters are read the way each command class
    /// splits them (':' inside one parameter, '|' between parameters).
    /// </summary>
    public partial class AvailableCommands : Form
    {
        /// <summary>
        /// Command, sub-command, parameters: one row per sub-command the command classes handle.
        /// </summary>
        internal static readonly string[][] Commands = new[]
        {
            new[] { "Browser", "Data", "browser,name,file,description,start url,results folder,repo folder,db connection,end-or-fail url,iterations,excel file,record video (the test's first line; opens the start url)" },
            new[] { "Browser", "Redirect", "url" },
            new[] { "Browser", "Refresh", "" },
            new[] { "TextBox", "Type", "nameOrId:value (the value may be Excel[column], Random(prefix+variable) or Random(variable))" },
            new[] { "TextBox", "KeyPressEnter", "nameOrId" },
            new[] { "Button", "Click", "idOrNameOrValueOrClass" },
            new[] { "Button", "MouseDown", "idOrNameOrValueOrClass" },
            new[] { "Button", "MouseUp", "idOrNameOrValueOrClass" },
            new[] { "Link", "Click", "idOrNameOrClassOrValue" },
            new[] { "Link", "ClickText", "text|index" },
            new[] { "Element", "Exists", "idOrNameOrValueOrClass" },
            new[] { "Element", "Click", "idOrNameOrValueOrClass" },
            new[] { "Element", "SelectValue", "selectListIdOrNameOrClass:value" },
            new[] { "Element", "CheckBoxValue", "checkBoxValue:true/false" },
            new[] { "Element", "CheckBoxId", "checkBoxId:true/false" },
            new[] { "Element", "RadioValue", "radioValue:true/false" },
            new[] { "WaitUntil", "DivVisible", "divId" },
            new[] { "WaitUntil", "ButtonValueExists", "value" },
            new[] { "WaitUntil", "ButtonIdExists", "id" },
            new[] { "WaitUntil", "ButtonNameExists", "name" },
            new[] { "WaitUntil", "Time", "milliseconds" },
            new[] { "WaitUntil", "PageLoads", "" },
            new[] { "Picture", "Capture", "imageName|quality (1-100, default 20)" },
            new[] { "Data", "Exec", "sqlFileOrText:[#param=value,...]:dataSetName" },
            new[] { "Variable", "Set", "name:value" },
            new[] { "Assert", "AreEqual", "value1:value2 (a value may be Data[dataSet,row,column] or Variable[name])" },
            new[] { "Assert", "AreeNotEqual", "value1:value2" },
            new[] { "Assert", "PageContains", "text" },
            new[] { "Assert", "PageNotContains", "text" },
            new[] { "Assert", "FileExists", "fileFullPath" },
            new[] { "Script", "Exec", "if ('Command?SubCommand|parameters') then true else false end if" },
            new[] { "App", "Run", "fullPathToApp#arguments" },
            new[] { "Test", "Exec", "Internal|testFile" },
            new[] { "IO", "FileCopy", "file|targetFolder" },
            new[] { "IO", "FileMove", "file|targetFolder" },
            new[] { "EndTest", "End", "true/false" }
        };

        /// <summary>
        /// Only builds the designer's controls; the grid stays empty until Load runs.
        /// </summary>
        public AvailableCommands()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows are appended without clearing the grid first, so each call adds the whole table
        /// again.
        /// </summary>
        private void AvailableCommands_Load(object sender, EventArgs e)
        {
            // Each entry needs at least three strings, because index 2 is read for both the
            // Parameters cell and the sample line.
            foreach (var command in Commands)
            {
                // The cells go in the designer's column order: Command, Sub command, Parameters,
                // Test line. The sample keeps only the parameters text before its first space,
                // which drops the notes in brackets: the Picture row gives
                // Picture?Capture|imageName|quality>, and an empty parameter string, as for
                // Browser Refresh, gives Browser?Refresh|>.
                dataGridView1.Rows.Add(command[0], command[1], command[2], command[0] + "?" + command[1] + "|" + command[2].Split(' ')[0] + ">");
            }
        }

        /// <summary>
        /// Closes the form; nothing is saved or returned to the caller.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
