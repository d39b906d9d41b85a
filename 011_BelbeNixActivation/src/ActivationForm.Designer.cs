namespace BelbeNix.Controls.Activation
{
	public partial class ActivationForm
	{
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.activateLaterButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(464, 64);
			this.panel1.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(16, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Activation";
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(400, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(432, 48);
			this.label2.TabIndex = 1;
			this.label2.Text = "This feature needs to be activated with your product key.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(432, 48);
			this.label3.TabIndex = 2;
			this.label3.Text = "Click 'Next' to enter your product key, or 'Activate Later' to go on without it.";
			// 
			// activateLaterButton
			// 
			this.activateLaterButton.Location = new System.Drawing.Point(256, 208);
			this.activateLaterButton.Name = "activateLaterButton";
			this.activateLaterButton.Size = new System.Drawing.Size(96, 24);
			this.activateLaterButton.TabIndex = 4;
			this.activateLaterButton.Text = "Activate Later";
			this.activateLaterButton.Click += new System.EventHandler(this.activateLaterButton_Click);
			// 
			// nextButton
			// 
			this.nextButton.Location = new System.Drawing.Point(360, 208);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(88, 24);
			this.nextButton.TabIndex = 3;
			this.nextButton.Text = "Next >";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// ActivationForm
			// 
			this.AcceptButton = this.nextButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.activateLaterButton;
			this.ClientSize = new System.Drawing.Size(464, 248);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.activateLaterButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Activation";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
