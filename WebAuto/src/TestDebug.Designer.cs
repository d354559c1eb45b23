namespace WebAuto
{
	partial class TestDebug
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnStepNext = new System.Windows.Forms.Button();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.btnPause = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.chkCaptureElements = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.richerTextBox1 = new WebAuto.UserControls.RicherTextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 25);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Test commands";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(7, 465);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Test commands";
			// 
			// btnStepNext
			// 
			this.btnStepNext.Enabled = false;
			this.btnStepNext.Location = new System.Drawing.Point(492, 12);
			this.btnStepNext.Name = "btnStepNext";
			this.btnStepNext.Size = new System.Drawing.Size(75, 23);
			this.btnStepNext.TabIndex = 5;
			this.btnStepNext.Text = "Step next>>";
			this.btnStepNext.UseVisualStyleBackColor = true;
			this.btnStepNext.Click += new System.EventHandler(this.btnStepNext_Click);
			// 
			// treeView1
			// 
			this.treeView1.Location = new System.Drawing.Point(16, 483);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(842, 200);
			this.treeView1.TabIndex = 6;
			this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseDoubleClick);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(402, 12);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 7;
			this.button1.Text = "Execute";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Enabled = false;
			this.button2.Location = new System.Drawing.Point(773, 12);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(89, 23);
			this.button2.TabIndex = 8;
			this.button2.Text = "To completion";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// btnPause
			// 
			this.btnPause.Enabled = false;
			this.btnPause.Location = new System.Drawing.Point(579, 12);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(89, 23);
			this.btnPause.TabIndex = 9;
			this.btnPause.Text = "Pause";
			this.btnPause.UseVisualStyleBackColor = true;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// btnStop
			// 
			this.btnStop.Enabled = false;
			this.btnStop.Location = new System.Drawing.Point(678, 12);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(89, 23);
			this.btnStop.TabIndex = 10;
			this.btnStop.Text = "Stop";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Visible = false;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// chkCaptureElements
			// 
			this.chkCaptureElements.AutoSize = true;
			this.chkCaptureElements.Location = new System.Drawing.Point(235, 16);
			this.chkCaptureElements.Name = "chkCaptureElements";
			this.chkCaptureElements.Size = new System.Drawing.Size(161, 17);
			this.chkCaptureElements.TabIndex = 11;
			this.chkCaptureElements.Text = "Capture Web page elements";
			this.chkCaptureElements.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(12, 52);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(846, 410);
			this.panel1.TabIndex = 14;
			// 
			// richerTextBox1
			// 
			this.richerTextBox1.Location = new System.Drawing.Point(53, 263);
			this.richerTextBox1.Name = "richerTextBox1";
			this.richerTextBox1.Size = new System.Drawing.Size(805, 199);
			this.richerTextBox1.TabIndex = 12;
			this.richerTextBox1.Text = "";
			this.richerTextBox1.Visible = false;
			this.richerTextBox1.WordWrap = false;
			// 
			// TestDebug
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(870, 695);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.richerTextBox1);
			this.Controls.Add(this.chkCaptureElements);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.btnStepNext);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TestDebug";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Debug Window";
			this.Load += new System.EventHandler(this.TestDebug_Load);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TestDebug_MouseClick);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnStepNext;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.CheckBox chkCaptureElements;
		private UserControls.RicherTextBox richerTextBox1;
		private System.Windows.Forms.Panel panel1;

	}
}
