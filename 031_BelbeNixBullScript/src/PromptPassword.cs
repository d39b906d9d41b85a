/*
 * Modal password prompt: the caller sets Password before showing it, and OK compares the typed
 * text with it. On a match the form closes with DialogResult.OK; otherwise it warns and selects
 * the text for another try.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.BullScript
{
	/// <summary>
	/// Asks for a formula's password; closes with OK only when the password typed matches.
	/// </summary>
	public class PromptPassword : Form
	{
		private Label lblPrompt;
		private TextBox txtPassword;
		private Button cmdOK;
		private Button cmdCancel;

		public string Password = null;

		public PromptPassword()
		{
			InitializeComponent();
			this.Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		private void InitializeComponent()
		{
			this.lblPrompt = new Label();
			this.txtPassword = new TextBox();
			this.cmdOK = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblPrompt
			// 
			this.lblPrompt.Location = new Point(8, 8);
			this.lblPrompt.Size = new Size(256, 16);
			this.lblPrompt.Text = "This formula is protected. Enter its password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new Point(8, 28);
			this.txtPassword.Size = new Size(256, 20);
			this.txtPassword.PasswordChar = '*';
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new Point(108, 56);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(189, 56);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			// 
			// PromptPassword
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(272, 88);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Password";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// The comparison is ordinal and case-sensitive.
			if (txtPassword.Text == Password)
			{
				this.DialogResult = DialogResult.OK;
				return;
			}

			MessageBox.Show(this, "The password is not correct.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			txtPassword.SelectAll();
			txtPassword.Focus();
		}
	}
}
