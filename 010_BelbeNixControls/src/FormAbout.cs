using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace BelbeNix.Controls
{
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.PictureBox picBoxHR;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label label1;
		private System.Drawing.Icon _aboutIcon;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.LinkLabel linkLabel;
	
		private System.ComponentModel.Container components = null;

		public FormAbout()
		{
			InitializeComponent();

			System.Version thisVersion = new Version(Application.ProductVersion);
			string subVersions = "";
			// Build numbers above 500 are read as a day count from a fixed base date and shown as
			// a short date after the version; build 1000 adds 1000 days.
			if (thisVersion.Build > 500)
			{
				DateTime buildDate = new DateTime(2000,1,1);	// start
				buildDate = buildDate.AddDays(thisVersion.Build);
				subVersions = String.Format(" ({0:d})", buildDate);
			}

			this.Text = "About " + Preferences.AppName;
			lblVersion.Text = String.Format("Version {0}{1}", Application.ProductVersion, subVersions);
			lblProduct.Text = Application.CompanyName + " " + Preferences.AppName;

			// Applied after all texts are set, at the end of construction.
			Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormAbout));
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.cmdOk = new System.Windows.Forms.Button();
			this.picBoxHR = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			this.picIcon.Image = ((System.Drawing.Bitmap)(resources.GetObject("picIcon.Image")));
			this.picIcon.Location = new System.Drawing.Point(16, 16);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(32, 32);
			this.picIcon.TabIndex = 0;
			this.picIcon.TabStop = false;
			this.lblProduct.Location = new System.Drawing.Point(64, 16);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(224, 16);
			this.lblProduct.TabIndex = 1;
			this.lblProduct.Text = "Company/Product";
			this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblVersion.Location = new System.Drawing.Point(64, 32);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(224, 16);
			this.lblVersion.TabIndex = 2;
			this.lblVersion.Text = "Version";
			this.lblCopyright.Location = new System.Drawing.Point(64, 56);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(312, 16);
			this.lblCopyright.TabIndex = 3;
			this.lblCopyright.Text = "Copyright (c) 2002-2003";
			this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdOk.Location = new System.Drawing.Point(296, 16);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(80, 24);
			this.cmdOk.TabIndex = 6;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			this.picBoxHR.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.picBoxHR.BackColor = System.Drawing.SystemColors.ControlDark;
			this.picBoxHR.Location = new System.Drawing.Point(16, 120);
			this.picBoxHR.Name = "picBoxHR";
			this.picBoxHR.Size = new System.Drawing.Size(360, 8);
			this.picBoxHR.TabIndex = 7;
			this.picBoxHR.TabStop = false;
			this.label6.Location = new System.Drawing.Point(16, 136);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(168, 16);
			this.label6.TabIndex = 8;
			this.label6.Text = "Warning:";
			this.label7.Location = new System.Drawing.Point(16, 152);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(360, 16);
			this.label7.TabIndex = 9;
			this.label7.Text = "This program is protected by copyright laws and international treaties.";
			this.label8.Location = new System.Drawing.Point(16, 168);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(368, 16);
			this.label8.TabIndex = 10;
			this.label8.Text = "Unauthorised reproduction or distribution of this program, or any portion";
			this.label9.Location = new System.Drawing.Point(16, 184);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(368, 16);
			this.label9.TabIndex = 11;
			this.label9.Text = "of it, may result in severe penalties, and offenders will be prosecuted to";
			this.label10.Location = new System.Drawing.Point(16, 200);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(352, 16);
			this.label10.TabIndex = 12;
			this.label10.Text = "the maximum extent possible.";
			this.label1.Location = new System.Drawing.Point(64, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 16);
			this.label1.TabIndex = 14;
			this.label1.Text = "BelbeNix Pty Ltd";
			this.linkLabel.Location = new System.Drawing.Point(64, 96);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(312, 16);
			this.linkLabel.TabIndex = 15;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "https://www.charting.example/";
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdOk;
			this.ClientSize = new System.Drawing.Size(394, 231);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.linkLabel,
				this.label1,
				this.label10,
				this.label9,
				this.label8,
				this.label7,
				this.label6,
				this.picBoxHR,
				this.cmdOk,
				this.lblCopyright,
				this.lblVersion,
				this.lblProduct,
				this.picIcon});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAbout";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Gets or sets the copyright information
		/// </summary>
		public string Copyright
		{
			get {return lblCopyright.Text; }
			set {lblCopyright.Text = value;}
		}

		/// <summary>
		/// Gets or sets the icon logo
		/// </summary>
		public Icon AboutIcon
		{
			get {return _aboutIcon; }
			set 
			{
				_aboutIcon = value; 
				if (value != null)
					picIcon.Image = value.ToBitmap();
				// A null icon hides the picture box; its previous image stays assigned.
				picIcon.Visible = value != null;
			}
		}

		public string Url
		{
			get { return linkLabel.Text; }
			set { linkLabel.Text = value; }
		}

		/// <summary>
		/// Hides the placeholder box and draws a dark line along its top with a light line one
		/// pixel below, giving an etched rule.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			picBoxHR.Visible = false;
			e.Graphics.DrawLine(SystemPens.ControlDark, picBoxHR.Left, picBoxHR.Top, picBoxHR.Right, picBoxHR.Top );
			e.Graphics.DrawLine(SystemPens.ControlLightLight, picBoxHR.Left, picBoxHR.Top + 1, picBoxHR.Right, picBoxHR.Top + 1);
		}

		/// <summary>
		/// The same button is both AcceptButton and CancelButton, so Enter and Escape also close
		/// the form.
		/// </summary>
		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Double quotes in the link text become %22 so the argument stays one quoted
				// string.
				Process.Start("iexplore.exe", "\"" + linkLabel.Text.Replace("\"", "%22") + "\"");
			}
			catch (Exception ex)
			{
				// A start failure is reported in a message box instead of being thrown.
				MessageBox.Show("This page could not be opened.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}
}
