/*
 * A fixed-size progress dialog built in code, with a message label, a bar and a Cancel button. The
 * owner changes Message and calls Step while its work runs, then closes the dialog by setting
 * DialogResult. Pressing Cancel or Escape closes a modal dialog with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// A progress dialog driven from outside: Step moves the bar (0 to 10000), the owner closes it
	/// by setting DialogResult; Cancel closes it with DialogResult.Cancel.
	/// </summary>
	public class GenericFormProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button btnCancel;

		public GenericFormProgress(string title, string message)
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblMessage.Location = new System.Drawing.Point(12, 12);
			this.lblMessage.Size = new System.Drawing.Size(360, 20);
			this.lblMessage.Text = message;
			this.progressBar.Location = new System.Drawing.Point(12, 38);
			this.progressBar.Size = new System.Drawing.Size(360, 20);
			// Because the maximum is 10000, Step takes hundredths of a percent: Step(2500) fills a
			// quarter of the bar.
			this.progressBar.Maximum = 10000;
			this.btnCancel.Location = new System.Drawing.Point(297, 68);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.ClientSize = new System.Drawing.Size(384, 100);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.btnCancel);
			// CancelButton makes Escape act like pressing Cancel.
			this.CancelButton = this.btnCancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			// This removes the title bar's close box.
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = title;
		}

		public string Message
		{
			get{return lblMessage.Text;}
			set{lblMessage.Text = value;}
		}

		public void Step(int value)
		{
			// Step does not clamp its value; ProgressBar throws ArgumentOutOfRangeException for
			// any value outside 0 to 10000.
			progressBar.Value = value;
		}
	}
}
