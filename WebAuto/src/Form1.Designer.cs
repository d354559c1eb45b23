namespace WebAuto
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.LegendCellColumn legendCellColumn1 = new System.Windows.Forms.DataVisualization.Charting.LegendCellColumn();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.txtFolderName = new System.Windows.Forms.TextBox();
            this.btnRunTest = new System.Windows.Forms.Button();
            this.lblTestStatus = new System.Windows.Forms.Label();
            this.chTestCommandTime = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.TestName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LastStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DateLast = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RunTest1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Browser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnLoadTests = new System.Windows.Forms.Button();
            this.chkDebug = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnRecordtest = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnOpenFolderDialog = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.chkSelectAllNone = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnCreateEXE = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewTestCommandsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fAQToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.chTestCommandTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Test Folder";
            // 
            // txtFolderName
            // 
            this.txtFolderName.Location = new System.Drawing.Point(107, 40);
            this.txtFolderName.Name = "txtFolderName";
            this.txtFolderName.Size = new System.Drawing.Size(363, 20);
            this.txtFolderName.TabIndex = 1;
            this.txtFolderName.Text = "C:\\TestRepo\\Tests";
            // 
            // btnRunTest
            // 
            this.btnRunTest.Enabled = false;
            this.btnRunTest.Location = new System.Drawing.Point(144, 392);
            this.btnRunTest.Name = "btnRunTest";
            this.btnRunTest.Size = new System.Drawing.Size(75, 23);
            this.btnRunTest.TabIndex = 2;
            this.btnRunTest.Text = "Run";
            this.btnRunTest.UseVisualStyleBackColor = true;
            this.btnRunTest.Click += new System.EventHandler(this.btnRunTest_Click);
            // 
            // lblTestStatus
            // 
            this.lblTestStatus.AutoSize = true;
            this.lblTestStatus.Location = new System.Drawing.Point(25, 67);
            this.lblTestStatus.Name = "lblTestStatus";
            this.lblTestStatus.Size = new System.Drawing.Size(0, 13);
            this.lblTestStatus.TabIndex = 3;
            // 
            // chTestCommandTime
            // 
            this.chTestCommandTime.BackColor = System.Drawing.Color.WhiteSmoke;
            this.chTestCommandTime.BackGradientStyle = System.Windows.Forms.DataVisualization.Charting.GradientStyle.TopBottom;
            this.chTestCommandTime.BackSecondaryColor = System.Drawing.Color.White;
            this.chTestCommandTime.BorderlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(59)))), ((int)(((byte)(105)))));
            this.chTestCommandTime.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            this.chTestCommandTime.BorderlineWidth = 2;
            this.chTestCommandTime.BorderSkin.SkinStyle = System.Windows.Forms.DataVisualization.Charting.BorderSkinStyle.Emboss;
            chartArea1.Area3DStyle.Enable3D = true;
            chartArea1.Area3DStyle.Inclination = 15;
            chartArea1.Area3DStyle.IsClustered = true;
            chartArea1.Area3DStyle.IsRightAngleAxes = false;
            chartArea1.Area3DStyle.Perspective = 10;
            chartArea1.Area3DStyle.Rotation = 10;
            chartArea1.Area3DStyle.WallWidth = 0;
            chartArea1.AxisX.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisX.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisY.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            chartArea1.AxisY.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.BackColor = System.Drawing.Color.WhiteSmoke;
            chartArea1.BackSecondaryColor = System.Drawing.Color.White;
            chartArea1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            chartArea1.Name = "Default";
            chartArea1.ShadowColor = System.Drawing.Color.Transparent;
            this.chTestCommandTime.ChartAreas.Add(chartArea1);
            legend1.BackColor = System.Drawing.Color.Transparent;
            legendCellColumn1.Name = "Column1";
            legend1.CellColumns.Add(legendCellColumn1);
            legend1.Enabled = false;
            legend1.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold);
            legend1.IsTextAutoFit = false;
            legend1.Name = "Default";
            this.chTestCommandTime.Legends.Add(legend1);
            this.chTestCommandTime.Location = new System.Drawing.Point(28, 432);
            this.chTestCommandTime.Name = "chTestCommandTime";
            this.chTestCommandTime.Size = new System.Drawing.Size(1079, 353);
            this.chTestCommandTime.TabIndex = 4;
            this.chTestCommandTime.GetToolTipText += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs>(this.chTestCommandTime_GetToolTipText);
            this.chTestCommandTime.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.chTestCommandTime_MouseDoubleClick);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TestName,
            this.LastStatus,
            this.DateLast,
            this.RunTest1,
            this.Message,
            this.Browser});
            this.dataGridView1.Location = new System.Drawing.Point(28, 104);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(1070, 282);
            this.dataGridView1.TabIndex = 7;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            this.dataGridView1.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_RowEnter);
            this.dataGridView1.RowLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_RowLeave);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // TestName
            // 
            this.TestName.HeaderText = "Test Name";
            this.TestName.Name = "TestName";
            this.TestName.ReadOnly = true;
            this.TestName.Width = 300;
            // 
            // LastStatus
            // 
            this.LastStatus.HeaderText = "Last Status";
            this.LastStatus.Name = "LastStatus";
            this.LastStatus.ReadOnly = true;
            // 
            // DateLast
            // 
            this.DateLast.HeaderText = "Date last run";
            this.DateLast.Name = "DateLast";
            this.DateLast.ReadOnly = true;
            this.DateLast.Width = 150;
            // 
            // RunTest1
            // 
            this.RunTest1.HeaderText = "Run Test";
            this.RunTest1.Name = "RunTest1";
            // 
            // Message
            // 
            this.Message.HeaderText = "Error Message";
            this.Message.Name = "Message";
            this.Message.Width = 150;
            // 
            // Browser
            // 
            this.Browser.HeaderText = "Browser";
            this.Browser.Name = "Browser";
            // 
            // btnLoadTests
            // 
            this.btnLoadTests.Location = new System.Drawing.Point(527, 40);
            this.btnLoadTests.Name = "btnLoadTests";
            this.btnLoadTests.Size = new System.Drawing.Size(75, 23);
            this.btnLoadTests.TabIndex = 8;
            this.btnLoadTests.Text = "Load Tests";
            this.btnLoadTests.UseVisualStyleBackColor = true;
            this.btnLoadTests.Click += new System.EventHandler(this.btnLoadTests_Click);
            // 
            // chkDebug
            // 
            this.chkDebug.AutoSize = true;
            this.chkDebug.Location = new System.Drawing.Point(28, 392);
            this.chkDebug.Name = "chkDebug";
            this.chkDebug.Size = new System.Drawing.Size(92, 17);
            this.chkDebug.TabIndex = 9;
            this.chkDebug.Text = "Simple Debug";
            this.chkDebug.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(177, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Double click test to view more detail";
            // 
            // btnRecordtest
            // 
            this.btnRecordtest.Location = new System.Drawing.Point(636, 40);
            this.btnRecordtest.Name = "btnRecordtest";
            this.btnRecordtest.Size = new System.Drawing.Size(143, 23);
            this.btnRecordtest.TabIndex = 11;
            this.btnRecordtest.Text = "Record a UI test";
            this.btnRecordtest.UseVisualStyleBackColor = true;
            this.btnRecordtest.Click += new System.EventHandler(this.btnRecordtest_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(1032, 794);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 12;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnOpenFolderDialog
            // 
            this.btnOpenFolderDialog.Location = new System.Drawing.Point(471, 40);
            this.btnOpenFolderDialog.Name = "btnOpenFolderDialog";
            this.btnOpenFolderDialog.Size = new System.Drawing.Size(37, 23);
            this.btnOpenFolderDialog.TabIndex = 13;
            this.btnOpenFolderDialog.Text = "...";
            this.btnOpenFolderDialog.UseVisualStyleBackColor = true;
            this.btnOpenFolderDialog.Click += new System.EventHandler(this.btnOpenFolderDialog_Click);
            // 
            // chkSelectAllNone
            // 
            this.chkSelectAllNone.AutoSize = true;
            this.chkSelectAllNone.Enabled = false;
            this.chkSelectAllNone.Location = new System.Drawing.Point(663, 84);
            this.chkSelectAllNone.Name = "chkSelectAllNone";
            this.chkSelectAllNone.Size = new System.Drawing.Size(146, 17);
            this.chkSelectAllNone.TabIndex = 14;
            this.chkSelectAllNone.Text = "Select/Un-Select all tests";
            this.chkSelectAllNone.UseVisualStyleBackColor = true;
            this.chkSelectAllNone.CheckedChanged += new System.EventHandler(this.chkSelectAllNone_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(785, 40);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(143, 23);
            this.button1.TabIndex = 15;
            this.button1.Text = "Record a DB Test";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(1032, 416);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Failed";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.LawnGreen;
            this.label4.Location = new System.Drawing.Point(990, 416);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 17;
            this.label4.Text = "Passed";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Violet;
            this.label5.Location = new System.Drawing.Point(1067, 416);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Error";
            // 
            // btnCreateEXE
            // 
            this.btnCreateEXE.Enabled = false;
            this.btnCreateEXE.Location = new System.Drawing.Point(240, 392);
            this.btnCreateEXE.Name = "btnCreateEXE";
            this.btnCreateEXE.Size = new System.Drawing.Size(140, 23);
            this.btnCreateEXE.TabIndex = 19;
            this.btnCreateEXE.Text = "Create single executable";
            this.btnCreateEXE.UseVisualStyleBackColor = true;
            this.btnCreateEXE.Visible = false;
            this.btnCreateEXE.Click += new System.EventHandler(this.button2_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1128, 24);
            this.menuStrip1.TabIndex = 20;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationEditorToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // configurationEditorToolStripMenuItem
            // 
            this.configurationEditorToolStripMenuItem.Name = "configurationEditorToolStripMenuItem";
            this.configurationEditorToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.configurationEditorToolStripMenuItem.Text = "Configuration Editor";
            this.configurationEditorToolStripMenuItem.Click += new System.EventHandler(this.configurationEditorToolStripMenuItem_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewTestCommandsToolStripMenuItem,
            this.fAQToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.fileToolStripMenuItem.Text = "&Help";
            // 
            // viewTestCommandsToolStripMenuItem
            // 
            this.viewTestCommandsToolStripMenuItem.Name = "viewTestCommandsToolStripMenuItem";
            this.viewTestCommandsToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.viewTestCommandsToolStripMenuItem.Text = "View test commands";
            this.viewTestCommandsToolStripMenuItem.Click += new System.EventHandler(this.viewTestCommandsToolStripMenuItem_Click);
            // 
            // fAQToolStripMenuItem
            // 
            this.fAQToolStripMenuItem.Name = "fAQToolStripMenuItem";
            this.fAQToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.fAQToolStripMenuItem.Text = "FAQ";
            this.fAQToolStripMenuItem.Click += new System.EventHandler(this.fAQToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1128, 829);
            this.Controls.Add(this.btnCreateEXE);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.chkSelectAllNone);
            this.Controls.Add(this.btnOpenFolderDialog);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnRecordtest);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.chkDebug);
            this.Controls.Add(this.btnLoadTests);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.chTestCommandTime);
            this.Controls.Add(this.lblTestStatus);
            this.Controls.Add(this.btnRunTest);
            this.Controls.Add(this.txtFolderName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.chTestCommandTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFolderName;
        private System.Windows.Forms.Button btnRunTest;
        private System.Windows.Forms.Label lblTestStatus;
        private System.Windows.Forms.DataVisualization.Charting.Chart chTestCommandTime;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnLoadTests;
        private System.Windows.Forms.CheckBox chkDebug;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnRecordtest;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnOpenFolderDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.DataGridViewTextBoxColumn TestName;
        private System.Windows.Forms.DataGridViewTextBoxColumn LastStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn DateLast;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RunTest1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Message;
        private System.Windows.Forms.DataGridViewTextBoxColumn Browser;
        private System.Windows.Forms.CheckBox chkSelectAllNone;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnCreateEXE;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewTestCommandsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fAQToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationEditorToolStripMenuItem;
    }
}
