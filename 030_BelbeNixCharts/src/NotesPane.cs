/*
 * Shows a memo for the chart's security as a rich text editor laid over this pane, stored as an
 * RTF file at a path from Preferences. AddFormControls creates the editor, loads the file and adds
 * it to the chart control; RemoveFormControls saves, detaches and disposes it. While the editor is
 * absent, most members do nothing. Serializing the pane first writes unsaved edits to the file. A
 * search term in HighlightTerm is marked in yellow on load. The RTF from before highlighting is
 * kept in currentRichText and put back on the next click, so the highlight is never saved.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;


using BelbeNix.Charts.Data;
using BelbeNix.Utils;
using System.IO;
using System.Drawing.Printing;


namespace BelbeNix.Charts
{
	[Serializable()]
	public class NotesPane : Pane
	{
		[NonSerialized()]
		private BelbeNix.Controls.RichTextBoxEx notesEditor;
		/// <summary>
		/// True once the file has been read into the current editor; it stops LoadNotes from
		/// rereading the file and dropping unsaved edits.
		/// </summary>
		[NonSerialized()]
		private bool _hasLoadedForSerialization = false;
		/// <summary>
		/// One file per security, so every memo pane of the same security shares the same text.
		/// </summary>
		private string NotesFilename
		{
			get
			{
				return Preferences.GetSecurityNotesPath(this.Chart.Security);
			}
		}


        /// <summary>
        /// Set by callers before a load; it is cleared after one highlighting pass.
        /// </summary>
        public String HighlightTerm = "";
        /// <summary>
        /// Holds the editor's RTF from before highlighting; empty means nothing needs restoring.
        /// </summary>
        private String currentRichText = "";

		#region Constructor
		public NotesPane(Chart chart) : base(chart)
		{			
		}
		public BelbeNix.Controls.RichTextBoxEx getNotesEditor()
		{
			return notesEditor;
		}
		/// <summary>
		/// LoadNotes does nothing unless the editor and the chart's security are already present.
		/// </summary>
		protected NotesPane(SerializationInfo info, StreamingContext context) : base(info,context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context,typeof(NotesPane));
			LoadNotes();
		}
		#endregion

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Saving first ensures the file matches the editor when the pane is serialized; the
			// notes text itself is not part of the serialized data.
			SaveNotes();
			base.GetObjectData (info, context);
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(NotesPane));
		}
		private void LoadNotes()
		{
			if (this.notesEditor != null && this.Chart != null && this.Chart.Security != null)
			{
				// The flag is set before the file is read, so a failed read is not retried on each
				// call. Only ReLoadNotes and RemoveFormControls clear it.
				if (!_hasLoadedForSerialization)
				{
					try
					{
                        // Clearing the saved RTF stops a stale pre-highlight copy from overwriting
                        // the text just read.
                        currentRichText = "";
						_hasLoadedForSerialization = true;
						if(File.Exists(NotesFilename))
						{
							this.notesEditor.LoadFile(NotesFilename);
						}
						else
						{
							this.notesEditor.Clear();
						}
						// Loading counts as unchanged, so SaveNotes will not write the text back
						// unless the user edits it.
						notesEditor.IsDirty = false;
					}
					catch(Exception ex)
					{
						MessageHelper.ShowInformationMessage(ex.Message, "Error in read " + this.Chart.Security.Symbol + " Memo");
					}
				}
                // Restores the unhighlighted text kept by highlightTermOnRTF, then forgets it.
                if (currentRichText.Length>0) {
                    this.notesEditor.Rtf = currentRichText;
                    currentRichText = "";
                }
                if (HighlightTerm.Length > 0) {
                    highlightTermOnRTF();
                }
			}
		}

        /// <summary>
        /// Searches a lowercased copy of the text and cuts the matched prefix off after each hit;
        /// found_at_end holds how many characters have been consumed, which maps each hit back to
        /// an editor position. Example: text "abcab" with term "ab": the first hit is at 0, so 0..2
        /// is marked and found_at_end becomes 2; the rest is "cab" with a hit at 1, so 2+1=3 is
        /// marked and found_at_end becomes 5, which ends the loop.
        /// </summary>
        private void highlightTermOnRTF() {
            // The RTF is captured before any colouring, so it can be restored later.
            currentRichText = notesEditor.Rtf;
            string search_term = notesEditor.Text.ToLower();
            string term = this.HighlightTerm.ToLower();
            int found_at = 0;
            int found_at_end = 0;
            while (search_term.Length > 0)
            {
                found_at = search_term.IndexOf(term);
                if (found_at > -1)
                {                                      
                    notesEditor.SelectionStart = found_at_end + found_at;
                    notesEditor.SelectionLength = term.Length;
                    notesEditor.SelectionBackColor = System.Drawing.ColorTranslator.FromHtml("#FFFF00");
                    found_at_end = found_at_end + found_at + term.Length;

                    if (found_at_end < notesEditor.Text.Length)
                        search_term = search_term.Substring(search_term.IndexOf(term) + term.Length);
                    else
                        search_term = "";
                }
                else 
                {
                    search_term = "";
                }               
            }

            notesEditor.DeselectAll();
            // Highlighting alone should not count as an edit that triggers a save.
            notesEditor.IsDirty = false;
            this.HighlightTerm = "";
        }
        public void ReLoadNotes() { 
        
             // Clearing the flag forces the file to be read again, dropping any unsaved edits.
             _hasLoadedForSerialization = false;
            LoadNotes();
        }
		/// <summary>
		/// Writes only when the editor is dirty. A memo of only whitespace deletes the file instead
		/// of saving an empty one, and the folder is created when it does not exist. Errors are
		/// shown to the user rather than thrown.
		/// </summary>
		private void SaveNotes()
		{
            try
            {
                if (notesEditor != null)
                {
                    if (notesEditor.IsDirty)
                    {
                        if (!String.IsNullOrEmpty(notesEditor.Text.Trim()))
                        {
                            string tempPath = System.IO.Path.GetDirectoryName(NotesFilename);
                            if (!System.IO.Directory.Exists(tempPath))
                            {
                                System.IO.Directory.CreateDirectory(tempPath);
                            }
                            this.notesEditor.SaveFile(NotesFilename, RichTextBoxStreamType.RichText);
                        }
                        else
                        {
                            if (System.IO.File.Exists(NotesFilename))
                            {
                                System.IO.File.Delete(NotesFilename);
                            }
                        }
                        // Only reached when the write or delete succeeded, so a failed save stays
                        // dirty.
                        notesEditor.IsDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHelper.ShowInformationMessage(ex.Message, "Error in saving " + this.Chart.Security.Symbol + " Memo");
            }
		}
		public void ForceToSave()
		{
			SaveNotes();
		}
		public override bool DependsOn(DataSet dataSet)
		{
			return false;
		}
		public override int MinHeight
		{
			get { return 0; }
		}
		public override bool FixedHeight
		{
			get { return false; }
		}
		public override string TypeName
		{
			get { return "Memo"; }
		}
		public override bool ShowIfAnotherPaneMaximised
		{
			get { return false; }
		}
		public override bool Stackable
		{
			get { return true; }
		}
		/// <summary>
		/// Sets the background color to be used by the Pane.
		/// </summary>
		public override Color BackColor
		{
			get { return base.BackColor;}
			// The editor colour is kept in step with the pane, so the memo never shows a different
			// background.
			set
			{
				if (notesEditor != null && notesEditor.BackColor != value)
				{
					notesEditor.BackColor = value;
				}
				base.BackColor = value;
			}
		}

		public override void Paint(DrawInfo di)
		{			
            if (notesEditor == null)
			{
				return;
			}
			else 
			{
				notesEditor.Refresh();
			}
		}

		public override System.Windows.Forms.DialogResult ShowProperties(System.Windows.Forms.IWin32Window owner)
		{
            // The ManageDialogs calls surround the modal dialog as a pair; the second call runs
            // after the dialog is disposed.
            this.Chart.ManageDialogs(true);
			NotesPaneProperties dlg = new NotesPaneProperties();
			dlg.Pane = this;
			DialogResult result = dlg.ShowDialog(owner);
			dlg.Dispose();
            this.Chart.ManageDialogs(false);
			return result;
		}


		/// <summary>
		/// The editor is created fresh on each call and starts at the chart's width and the pane's
		/// height. The file is loaded before the editor is added, so it first appears with the memo
		/// text.
		/// </summary>
		public override void AddFormControls()
		{
			notesEditor = new BelbeNix.Controls.RichTextBoxEx();

			notesEditor.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			notesEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
			notesEditor.Location = new System.Drawing.Point(0, 0);
			notesEditor.Size = new System.Drawing.Size(Chart.Width,Height);
			this.notesEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;

			this.notesEditor.HideSelection = false;
			notesEditor.BackColor =  this.BackColor;
			notesEditor.TabStop = false;
			notesEditor.DoubleClick += new System.EventHandler(this.notesEditor_DoubleClick);
			notesEditor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notesEditor_MouseDown);
            notesEditor.KeyUp += new System.Windows.Forms.KeyEventHandler(this.KeyUp);
            notesEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(rtfNotes_KeyDown);
            
            LoadNotes();
			CheckControlPositions();
			this.Chart.ChartControl.Controls.Add(notesEditor);
		}		

		/// <summary>
		/// The pane is saved before disposal, and the load flag is reset so the next
		/// AddFormControls reads the file again.
		/// </summary>
		public override void RemoveFormControls()
		{          

			notesEditor.DoubleClick -= new System.EventHandler(this.notesEditor_DoubleClick);
            SaveNotes();
            _hasLoadedForSerialization = false;
            this.Chart.ChartControl.Controls.Remove(notesEditor);
            this.notesEditor.Dispose();
            this.notesEditor = null;
		}
		/// <summary>
		/// The editor sits one pixel below the pane top and is one pixel shorter, leaving the
		/// pane's top row uncovered. Each property is set only when it differs, so repeated calls
		/// do not re-layout the editor.
		/// </summary>
		public override void CheckControlPositions()
		{
			bool visible = Visible;
			if (notesEditor != null)
			{
				Point newLocation = new Point(DrawArea.Left, Top + 1);
				if (notesEditor.Location != newLocation)
				{
					notesEditor.Location = newLocation;
				}
				if (notesEditor.Width != Chart.Width)
				{
					notesEditor.Width = Chart.Width;
				}
				if (notesEditor.Height != Height - 1)
				{
					notesEditor.Height = Height - 1;
				}
				notesEditor.Visible = visible;
			}
		}

        

		public bool Focus()
		{
			return notesEditor != null && notesEditor.Focus();
		}
		public bool HasFocus()
		{
			return notesEditor != null && notesEditor.Focused;
		}
		public void SelectAll()
		{
			if (notesEditor != null)
			{
				notesEditor.SelectAll();
			}
		}
		public void DeleteSelection()
		{
			if (notesEditor != null)
			{
				notesEditor.DeleteSelection();
			}
		}
		public void Copy()
		{
			if (notesEditor != null)
			{
				notesEditor.Copy();
			}
		}
		public void Cut()
		{
			if (notesEditor != null)
			{
				notesEditor.Cut();
			}
		}
		public void Paste()
		{
			if (notesEditor != null)
			{
				notesEditor.Paste();
			}
		}

		public bool CanCopy
		{
			get { return notesEditor != null && notesEditor.SelectionLength > 0;}
		}
		public bool CanCut
		{
			get { return notesEditor != null && notesEditor.SelectionLength > 0;}
		}
		public bool CanPaste
		{
			// Paste is offered whenever the clipboard holds text, whatever the selection.
			get { return notesEditor != null && Clipboard.ContainsText( );}
		}
		public bool CanDelete
		{
			get { return notesEditor != null && notesEditor.SelectionLength > 0;}
		}

        private void rtfNotes_KeyDown(object sender, KeyEventArgs e)
        {

            // Ctrl must be the only modifier; for example Ctrl+Shift+B is not handled here.
            if (e.Modifiers == Keys.Control)
            {

                if (e.KeyCode == Keys.B)
                {
                    FontStyleButton_Click(FontStyle.Bold);
                    e.Handled = true;
                }


                if (e.KeyCode == Keys.I)
                {
                    FontStyleButton_Click(FontStyle.Italic);
                    e.Handled = true;
                }

                if (e.KeyCode == Keys.U)
                {
                    FontStyleButton_Click(FontStyle.Underline);
                    e.Handled = true;
                }

                if (e.KeyCode == Keys.A)
                {
                    notesEditor.SelectAll();
                    e.Handled = true;

                }
            }
        }
        private void FontStyleButton_Click(FontStyle style)
        {
            // The given style is toggled and the other styles are kept. SelectionFont is
            // null when the selection mixes fonts, and those selections are toggled per character
            // instead.
            if (notesEditor.SelectionFont != null)
            {
                // XOR flips just the given flag: for example, Bold|Italic with Bold gives Italic,
                // and Italic with Bold gives Bold|Italic.
                notesEditor.SelectionFont = new Font(notesEditor.SelectionFont, notesEditor.SelectionFont.Style ^ style);
            }
            else
            {
                ChangeFontStyle(style);
            }
            notesEditor.Focus();
        }
		#region Event Handlers
		private void notesEditor_DoubleClick(object sender, EventArgs e)
		{
            // Puts back the text from before highlighting, so the dialog and the editor do not
            // carry the yellow marks.
            if (currentRichText.Length > 0)
                LoadNotes();
			BelbeNix.Controls.NotesDialog dlg = new BelbeNix.Controls.NotesDialog(notesEditor.Text);
			dlg.Rtf = notesEditor.Rtf;
			Point pt = Preferences.NotesDialogPosition;
			if (pt != Point.Empty)
			{
				dlg.Location = pt;
			}
			Size sz = Preferences.NotesDialogSize;
			if (sz != Size.Empty)
			{
				dlg.Size = sz;
			}
			// On OK the dialog's RTF replaces the editor text, and the insertion font and colour
			// are reset to the system defaults.
			if (dlg.ShowDialog(ChartControl.DialogOwner) == DialogResult.OK)
			{
				notesEditor.Rtf = dlg.Rtf;
                notesEditor.SelectionFont = SystemFonts.DefaultFont;
                notesEditor.SelectionColor = SystemColors.ControlText;
			}
			// Position and size are stored whether or not the dialog was accepted; an empty value
			// means none was stored yet.
			Preferences.NotesDialogPosition = dlg.Location;
			Preferences.NotesDialogSize = dlg.Size;
			dlg.Dispose();
		}
        private void notesEditor_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking the memo makes this the chart's selected pane before any other handling.
            Chart.ChartControl.SelectedPane = this;
            
            
            if (this.currentRichText.Length > 0)
                LoadNotes();
                
            if (this.notesEditor != null && e.Button == MouseButtons.Right)
            {
                
                this.ChartControl.NotesPaneContextPopup();

            }
        }
        private void KeyUp(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;

            // Shift+Tab is passed to the chart control, so focus handling there still works while
            // the editor has focus.
            if ((key == Keys.Tab) && e.Shift)
            {
                e.Handled = false;
                Chart.ChartControl.AcceptKeyUp(e);
                return;
            }

        }
        /// <summary>
        /// Toggles the style on each selected character separately, for selections whose font
        /// varies. Only a single Bold, Italic, Strikeout or Underline flag is accepted; combined
        /// flags or Regular throw.
        /// </summary>
        public void ChangeFontStyle(System.Drawing.FontStyle style)
        {
            if (style != FontStyle.Bold && style != FontStyle.Italic && style != FontStyle.Strikeout && style != FontStyle.Underline)
                throw new InvalidProgramException("Invalid style parameter to ChangeFontStyle");
            int start = notesEditor.SelectionStart, len = notesEditor.SelectionLength, i = 0;
            using (RichTextBox thisTxt = new RichTextBox())
            {
                // The selection's RTF is edited in a scratch control, so the per-character changes
                // do not touch the visible editor one by one.
                thisTxt.Rtf = notesEditor.SelectedRtf;
                for (i = 0; i < len; i++)
                {
                    thisTxt.Select(i + 0, 1);
                    if ((thisTxt.SelectionFont.Style & style) == 0)
                        thisTxt.SelectionFont = new Font(thisTxt.SelectionFont,
                                 thisTxt.SelectionFont.Style | style);
                    else
                        thisTxt.SelectionFont = new Font(thisTxt.SelectionFont,
                                 thisTxt.SelectionFont.Style & ~style);
                }
                thisTxt.Select(0, len);
                // Writing the scratch text back replaces the selection, so the old selection is
                // set again afterwards.
                notesEditor.SelectedRtf = thisTxt.SelectedRtf;
                
                notesEditor.Select(start, len);
            }
        }		

		#endregion
	}
}
