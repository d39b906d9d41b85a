/*
 * An edit box anchored on all sides that grows with the window, with OK and Cancel buttons that
 * close the dialog through their DialogResult; after OK, the caller reads the edited text from
 * Rtf.
 */
namespace BelbeNix.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A resizable window to edit a security's notes (NotesPane); OK keeps the edited rich text.
	/// </summary>
	public class NotesDialog : Form
	{
		private RichTextBoxEx txtNotes;
		private Button cmdOk;
		private Button cmdCancel;

		public NotesDialog(string text)
		{
			InitializeComponent();
			txtNotes.Text = text;
			Icon = BelbeNix.Charts.Preferences.AppIcon;
		}

		public string Rtf
		{
			get { return txtNotes.Rtf; }
			set { txtNotes.Rtf = value; }
		}

		private void InitializeComponent()
		{
			this.txtNotes = new RichTextBoxEx();
			this.cmdOk = new Button();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			this.txtNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtNotes.Location = new Point(8, 8);
			this.txtNotes.Size = new Size(376, 220);
			this.cmdOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdOk.DialogResult = DialogResult.OK;
			this.cmdOk.Location = new Point(228, 236);
			this.cmdOk.Text = "OK";
			this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Location = new Point(309, 236);
			this.cmdCancel.Text = "Cancel";
			this.AcceptButton = this.cmdOk;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new Size(392, 268);
			this.Controls.AddRange(new Control[] { this.txtNotes, this.cmdOk, this.cmdCancel });
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Notes";
			this.ResumeLayout(false);
		}
	}
}
