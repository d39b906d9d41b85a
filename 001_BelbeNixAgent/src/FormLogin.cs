/*
 * A login dialog whose properties read and write its controls directly: the caller sets UserID,
 * Message and IsError, calls ShowDialog, and on OK reads UserID, Password and RememberPassword
 * back. The OK and Cancel buttons close the dialog through their DialogResult, and Enter or Escape
 * press them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Agent
{
	/// <summary>
	/// Asks for the user ID and password again when the server refused a login.
	/// </summary>
	public class FormLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label userIDLB;
		private System.Windows.Forms.Label passwordLB;
		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox chkSavePassword;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;

		public FormLogin()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.userIDLB = new System.Windows.Forms.Label();
			this.passwordLB = new System.Windows.Forms.Label();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.chkSavePassword = new System.Windows.Forms.CheckBox();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblMessage.Location = new System.Drawing.Point(12, 9);
			this.lblMessage.Size = new System.Drawing.Size(300, 36);
			this.userIDLB.Location = new System.Drawing.Point(12, 54);
			this.userIDLB.Size = new System.Drawing.Size(80, 20);
			this.userIDLB.Text = "User ID:";
			this.txtUserID.Location = new System.Drawing.Point(100, 52);
			this.txtUserID.Size = new System.Drawing.Size(212, 20);
			this.passwordLB.Location = new System.Drawing.Point(12, 82);
			this.passwordLB.Size = new System.Drawing.Size(80, 20);
			this.passwordLB.Text = "Password:";
			this.txtPassword.Location = new System.Drawing.Point(100, 80);
			this.txtPassword.Size = new System.Drawing.Size(212, 20);
			this.txtPassword.PasswordChar = '*';
			this.chkSavePassword.Location = new System.Drawing.Point(100, 106);
			this.chkSavePassword.Size = new System.Drawing.Size(212, 20);
			this.chkSavePassword.Text = "Remember password";
			this.cmdOk.Location = new System.Drawing.Point(156, 136);
			this.cmdOk.Size = new System.Drawing.Size(75, 23);
			this.cmdOk.Text = "OK";
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdCancel.Location = new System.Drawing.Point(237, 136);
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.AcceptButton = this.cmdOk;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(324, 170);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblMessage, this.userIDLB, this.txtUserID, this.passwordLB,
				this.txtPassword, this.chkSavePassword, this.cmdOk, this.cmdCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Login";
			this.ResumeLayout(false);
		}

		public string UserID
		{
			get { return txtUserID.Text; }
			set { txtUserID.Text = value; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
			set { txtPassword.Text = value; }
		}

		public bool RememberPassword
		{
			get { return chkSavePassword.Checked; }
			set { chkSavePassword.Checked = value; }
		}

		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}

		/// <summary>
		/// An error message is shown in red.
		/// </summary>
		public bool IsError
		{
			// True only while the label is exactly Color.Red, which the setter gives it; false
			// restores the normal control text colour.
			get { return lblMessage.ForeColor == Color.Red; }
			set { lblMessage.ForeColor = value ? Color.Red : SystemColors.ControlText; }
		}
	}
}
