using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeNix.Controls
{
	/// <summary>
	/// A resizable window to edit a chart's notes in the notes editor; OK keeps the edit.
	/// </summary>
	public class NotesDialog : Form
	{
		private NotesEditor notesEditor;
		private Button okButton;
		private Button cancelButton;

		public NotesDialog(string notes)
		{
			notesEditor = new NotesEditor();
			okButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			notesEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			notesEditor.Location = new Point(0, 0);
			notesEditor.Size = new Size(608, 288);
			notesEditor.NotesText = notes;
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(440, 296);
			okButton.Text = "OK";
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(525, 296);
			cancelButton.Text = "Cancel";
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(608, 326);
			Controls.Add(notesEditor);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Notes";
			ResumeLayout(false);
		}

		/// <summary>
		/// The formatted notes.
		/// </summary>
		public string Rtf
		{
			get { return notesEditor.Rtf; }
			set { notesEditor.Rtf = value; }
		}
	}
}
