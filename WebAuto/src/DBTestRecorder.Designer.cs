namespace WebAuto
{
    partial class DBTestRecorder
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSqlServer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ddlDatabases = new System.Windows.Forms.ComboBox();
            this.rdTables = new System.Windows.Forms.RadioButton();
            this.rdSP = new System.Windows.Forms.RadioButton();
            this.rdFunc = new System.Windows.Forms.RadioButton();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTestRepoLocation = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtTestResultsLocation = new System.Windows.Forms.TextBox();
            this.txtTestFileLocation = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.ddlSqlLoginType = new System.Windows.Forms.ComboBox();
            this.txtSqlUserName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtSqlServerPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(427, 723);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 97);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Sql Server Instance";
            // 
            // txtSqlServer
            // 
            this.txtSqlServer.Location = new System.Drawing.Point(185, 97);
            this.txtSqlServer.Name = "txtSqlServer";
            this.txtSqlServer.Size = new System.Drawing.Size(304, 20);
            this.txtSqlServer.TabIndex = 2;
            this.txtSqlServer.Leave += new System.EventHandler(this.txtSqlServer_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 238);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Databases";
            // 
            // ddlDatabases
            // 
            this.ddlDatabases.FormattingEnabled = true;
            this.ddlDatabases.Location = new System.Drawing.Point(185, 238);
            this.ddlDatabases.Name = "ddlDatabases";
            this.ddlDatabases.Size = new System.Drawing.Size(304, 21);
            this.ddlDatabases.TabIndex = 4;
            this.ddlDatabases.SelectedIndexChanged += new System.EventHandler(this.ddlDatabases_SelectedIndexChanged);
            // 
            // rdTables
            // 
            this.rdTables.AutoSize = true;
            this.rdTables.Enabled = false;
            this.rdTables.Location = new System.Drawing.Point(185, 266);
            this.rdTables.Name = "rdTables";
            this.rdTables.Size = new System.Drawing.Size(57, 17);
            this.rdTables.TabIndex = 5;
            this.rdTables.Text = "Tables";
            this.rdTables.UseVisualStyleBackColor = true;
            this.rdTables.Visible = false;
            this.rdTables.CheckedChanged += new System.EventHandler(this.rdTables_CheckedChanged);
            // 
            // rdSP
            // 
            this.rdSP.AutoSize = true;
            this.rdSP.Enabled = false;
            this.rdSP.Location = new System.Drawing.Point(248, 266);
            this.rdSP.Name = "rdSP";
            this.rdSP.Size = new System.Drawing.Size(112, 17);
            this.rdSP.TabIndex = 6;
            this.rdSP.Text = "Stored procedures";
            this.rdSP.UseVisualStyleBackColor = true;
            this.rdSP.CheckedChanged += new System.EventHandler(this.rdSP_CheckedChanged);
            // 
            // rdFunc
            // 
            this.rdFunc.AutoSize = true;
            this.rdFunc.Enabled = false;
            this.rdFunc.Location = new System.Drawing.Point(366, 266);
            this.rdFunc.Name = "rdFunc";
            this.rdFunc.Size = new System.Drawing.Size(71, 17);
            this.rdFunc.TabIndex = 7;
            this.rdFunc.Text = "Functions";
            this.rdFunc.UseVisualStyleBackColor = true;
            this.rdFunc.CheckedChanged += new System.EventHandler(this.rdFunc_CheckedChanged);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(16, 296);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(486, 409);
            this.checkedListBox1.TabIndex = 8;
            this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(12, 723);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 9;
            this.button2.Text = "Create";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Test Results Location";
            // 
            // txtTestRepoLocation
            // 
            this.txtTestRepoLocation.Location = new System.Drawing.Point(185, 12);
            this.txtTestRepoLocation.Name = "txtTestRepoLocation";
            this.txtTestRepoLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestRepoLocation.TabIndex = 11;
            this.txtTestRepoLocation.Text = "C:\\TestRepo";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Test Repo Location";
            // 
            // txtTestResultsLocation
            // 
            this.txtTestResultsLocation.Location = new System.Drawing.Point(185, 38);
            this.txtTestResultsLocation.Name = "txtTestResultsLocation";
            this.txtTestResultsLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestResultsLocation.TabIndex = 13;
            this.txtTestResultsLocation.Text = "C:\\Log\\TestResults\\";
            // 
            // txtTestFileLocation
            // 
            this.txtTestFileLocation.Location = new System.Drawing.Point(185, 64);
            this.txtTestFileLocation.Name = "txtTestFileLocation";
            this.txtTestFileLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestFileLocation.TabIndex = 15;
            this.txtTestFileLocation.Text = "C:\\TestRepo\\Tests";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(91, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Test File Location";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 123);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(85, 13);
            this.label6.TabIndex = 16;
            this.label6.Text = "Sql Server Login";
            // 
            // ddlSqlLoginType
            // 
            this.ddlSqlLoginType.FormattingEnabled = true;
            this.ddlSqlLoginType.Items.AddRange(new object[] {
            "Windows Auth",
            "Sql Auth"});
            this.ddlSqlLoginType.Location = new System.Drawing.Point(185, 123);
            this.ddlSqlLoginType.Name = "ddlSqlLoginType";
            this.ddlSqlLoginType.Size = new System.Drawing.Size(115, 21);
            this.ddlSqlLoginType.TabIndex = 17;
            this.ddlSqlLoginType.Text = "Windows Auth";
            this.ddlSqlLoginType.SelectedIndexChanged += new System.EventHandler(this.ddlSqlLoginType_SelectedIndexChanged);
            // 
            // txtSqlUserName
            // 
            this.txtSqlUserName.Enabled = false;
            this.txtSqlUserName.Location = new System.Drawing.Point(288, 151);
            this.txtSqlUserName.Name = "txtSqlUserName";
            this.txtSqlUserName.Size = new System.Drawing.Size(201, 20);
            this.txtSqlUserName.TabIndex = 19;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Enabled = false;
            this.lblUserName.Location = new System.Drawing.Point(182, 152);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(105, 13);
            this.lblUserName.TabIndex = 18;
            this.lblUserName.Text = "Sql Server username";
            // 
            // txtSqlServerPassword
            // 
            this.txtSqlServerPassword.Enabled = false;
            this.txtSqlServerPassword.Location = new System.Drawing.Point(288, 177);
            this.txtSqlServerPassword.Name = "txtSqlServerPassword";
            this.txtSqlServerPassword.PasswordChar = '*';
            this.txtSqlServerPassword.Size = new System.Drawing.Size(201, 20);
            this.txtSqlServerPassword.TabIndex = 21;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Enabled = false;
            this.lblPassword.Location = new System.Drawing.Point(182, 178);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(104, 13);
            this.lblPassword.TabIndex = 20;
            this.lblPassword.Text = "Sql Server password";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(366, 203);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(123, 23);
            this.button3.TabIndex = 22;
            this.button3.Text = "Test Connection";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // DBTestRecorder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 757);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.txtSqlServerPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtSqlUserName);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.ddlSqlLoginType);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtTestFileLocation);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtTestResultsLocation);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtTestRepoLocation);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.rdFunc);
            this.Controls.Add(this.rdSP);
            this.Controls.Add(this.rdTables);
            this.Controls.Add(this.ddlDatabases);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtSqlServer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DBTestRecorder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DB Test Recorder";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSqlServer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ddlDatabases;
        private System.Windows.Forms.RadioButton rdTables;
        private System.Windows.Forms.RadioButton rdSP;
        private System.Windows.Forms.RadioButton rdFunc;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTestRepoLocation;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtTestResultsLocation;
        private System.Windows.Forms.TextBox txtTestFileLocation;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox ddlSqlLoginType;
        private System.Windows.Forms.TextBox txtSqlUserName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtSqlServerPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Button button3;
    }
}
