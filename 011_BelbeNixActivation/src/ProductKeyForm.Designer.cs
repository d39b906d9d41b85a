namespace BelbeNix.Controls.Activation
{
	public partial class ProductKeyForm
	{
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.keyBox1 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.activateButton = new System.Windows.Forms.Button();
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
			this.label1.Text = "Product Key";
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
			this.label2.Size = new System.Drawing.Size(432, 32);
			this.label2.TabIndex = 1;
			this.label2.Text = "Enter the product key of %ProductName%:";
			// 
			// keyBox1
			// 
			this.keyBox1.Location = new System.Drawing.Point(16, 120);
			this.keyBox1.MaxLength = 23;
			this.keyBox1.Name = "keyBox1";
			this.keyBox1.Size = new System.Drawing.Size(232, 20);
			this.keyBox1.TabIndex = 2;
			this.keyBox1.TextChanged += new System.EventHandler(this.keyBox_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 152);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(432, 40);
			this.label3.TabIndex = 3;
			this.label3.Text = "The key (XXXXX-XXXXX-XXXXX-XXXXX) is sent to the activation service to activate %ProductName% on this computer.";
			// 
			// activateButton
			// 
			this.activateButton.Location = new System.Drawing.Point(360, 208);
			this.activateButton.Name = "activateButton";
			this.activateButton.Size = new System.Drawing.Size(88, 24);
			this.activateButton.TabIndex = 4;
			this.activateButton.Text = "Activate";
			this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
			// 
			// ProductKeyForm
			// 
			this.AcceptButton = this.activateButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 248);
			this.Controls.Add(this.activateButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.keyBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProductKeyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Activation";
			this.Load += new System.EventHandler(this.ProductKeyForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
