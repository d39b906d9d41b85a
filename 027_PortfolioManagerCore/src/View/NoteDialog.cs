/*
 * A fixed-size dialog that shows a note in a notes editor and closes on OK or Cancel. The
 * constructor has to build the controls before it copies the text in, because InitializeComponent
 * clears the editor. OK copies the edited text into _notesText before it closes the dialog.
 * NotesText reads the editor directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PortfolioManager.Core.View
{
	public class NoteDialog : Form
	{
		private string _notesText;
		private BelbeNix.Controls.NotesEditor notesEditor;
		private System.Windows.Forms.Button oikBt;
		private System.Windows.Forms.Button cancelBt;
		private System.ComponentModel.IContainer components;

		public NoteDialog(string notesText)
		{
			InitializeComponent();
			_notesText = notesText;
			notesEditor.NotesText = notesText;
		}

		private void oikBt_Click(object sender, EventArgs e)
		{
			_notesText = notesEditor.NotesText;
			// Setting DialogResult on a form shown with ShowDialog closes it and returns this
			// result to the caller.
			this.DialogResult = DialogResult.OK;
		}

		private void cancelBt_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		public string NotesText
		{
			get
			{
				return notesEditor.NotesText;
			}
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
			this.notesEditor = new BelbeNix.Controls.NotesEditor();
			this.oikBt = new System.Windows.Forms.Button();
			this.cancelBt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// notesEditor
			// 
			this.notesEditor.BarFormattingBackColor = System.Drawing.SystemColors.Control;
			this.notesEditor.Location = new System.Drawing.Point(12, 12);
			this.notesEditor.Name = "notesEditor";
			this.notesEditor.NotesText = "";
			this.notesEditor.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft " +
				"Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
			this.notesEditor.Size = new System.Drawing.Size(590, 246);
			this.notesEditor.TabIndex = 1;
			// 
			// oikBt
			// 
			this.oikBt.Location = new System.Drawing.Point(446, 264);
			this.oikBt.Name = "oikBt";
			this.oikBt.Size = new System.Drawing.Size(75, 23);
			this.oikBt.TabIndex = 2;
			this.oikBt.Text = "OK";
			this.oikBt.UseVisualStyleBackColor = true;
			this.oikBt.Click += new System.EventHandler(this.oikBt_Click);
			// 
			// cancelBt
			// 
			this.cancelBt.Location = new System.Drawing.Point(527, 264);
			this.cancelBt.Name = "cancelBt";
			this.cancelBt.Size = new System.Drawing.Size(75, 23);
			this.cancelBt.TabIndex = 3;
			this.cancelBt.Text = "Cancel";
			this.cancelBt.UseVisualStyleBackColor = true;
			this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
			// 
			// NoteDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(615, 293);
			this.Controls.Add(this.cancelBt);
			this.Controls.Add(this.oikBt);
			this.Controls.Add(this.notesEditor);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NoteDialog";
			this.Text = "Trade Note";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
