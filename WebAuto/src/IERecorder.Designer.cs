namespace WebAuto
{
    partial class IERecorder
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
            this.label4 = new System.Windows.Forms.Label();
            this.txtTestRepoLocation = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTestResultsLocation = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtTestFileLocation = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtTestName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ddlUrl = new System.Windows.Forms.ComboBox();
            this.button3 = new System.Windows.Forms.Button();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Test Repo Location";
            // 
            // txtTestRepoLocation
            // 
            this.txtTestRepoLocation.Location = new System.Drawing.Point(185, 12);
            this.txtTestRepoLocation.Name = "txtTestRepoLocation";
            this.txtTestRepoLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestRepoLocation.TabIndex = 1;
            this.txtTestRepoLocation.Text = "C:\\TestRepo";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Test Results Location";
            // 
            // txtTestResultsLocation
            // 
            this.txtTestResultsLocation.Location = new System.Drawing.Point(185, 38);
            this.txtTestResultsLocation.Name = "txtTestResultsLocation";
            this.txtTestResultsLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestResultsLocation.TabIndex = 3;
            this.txtTestResultsLocation.Text = "C:\\Log\\TestResults\\";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(91, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Test File Location";
            // 
            // txtTestFileLocation
            // 
            this.txtTestFileLocation.Location = new System.Drawing.Point(185, 64);
            this.txtTestFileLocation.Name = "txtTestFileLocation";
            this.txtTestFileLocation.Size = new System.Drawing.Size(304, 20);
            this.txtTestFileLocation.TabIndex = 5;
            this.txtTestFileLocation.Text = "C:\\TestRepo\\Tests";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 90);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Test Name";
            // 
            // txtTestName
            // 
            this.txtTestName.Location = new System.Drawing.Point(185, 90);
            this.txtTestName.Name = "txtTestName";
            this.txtTestName.Size = new System.Drawing.Size(304, 20);
            this.txtTestName.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 116);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "URL";
            // 
            // ddlUrl
            // 
            this.ddlUrl.Location = new System.Drawing.Point(185, 116);
            this.ddlUrl.Name = "ddlUrl";
            this.ddlUrl.Size = new System.Drawing.Size(304, 21);
            this.ddlUrl.TabIndex = 9;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(366, 143);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(123, 23);
            this.button3.TabIndex = 10;
            this.button3.Text = "Load";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(16, 176);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(486, 529);
            this.checkedListBox1.TabIndex = 11;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(12, 723);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 12;
            this.button2.Text = "Create";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(427, 723);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 13;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // IERecorder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 757);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.ddlUrl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtTestName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtTestFileLocation);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtTestResultsLocation);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtTestRepoLocation);
            this.Controls.Add(this.label4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IERecorder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UI Test Recorder";
            this.Load += new System.EventHandler(this.IERecorder_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtTestRepoLocation;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtTestResultsLocation;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtTestFileLocation;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtTestName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox ddlUrl;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
    }
}
