/*
 * A borderless text box that the grid places over a cell to edit it. StartEditor sizes and styles
 * it from the cell's format. It then either loads the cell's current value with all text selected,
 * or starts from typed newData with the caret at the end. LeaveEditor raises ValueAccepted (once
 * started and while visible) before hiding, while CancelEditor only hides. Both return focus to
 * the grid if the box had it. Navigation keys are forwarded to the grid's EditorKeyDown, and
 * losing focus calls the grid's LeaveEditor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// A simple implementation of a text cell editor.
	/// </summary>
	public class TextCellEditor : TextBox, ICellEditor
	{
		Grid _grid;
		bool _selectBeforeEditing;
		bool _changed;
		bool _ready;
		private const int WM_KEYDOWN = 0x0100;
		private System.Windows.Forms.ContextMenuStrip ctxEdit;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem ctxPaste;
		private System.Windows.Forms.ToolStripMenuItem ctxCopy;
		private System.Windows.Forms.ToolStripMenuItem ctxCut;
		public event EventHandler ValueAccepted;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// The box is selectable only while visible; initCtx runs on every visibility change
			// and rebuilds the context menu each time.
			SetStyle(ControlStyles.Selectable, this.Visible);
			initCtx();
		}
		private void initCtx()
		{

			this.components = new System.ComponentModel.Container();
			this.ctxEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxCut = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxEdit.SuspendLayout();
			// 
			// ctxEdit Context Menu
			// 
			this.ctxEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxCopy,
            this.ctxCut,
            this.ctxPaste});
			this.ctxEdit.Name = "contextMenuStrip1";
			this.ctxEdit.Size = new System.Drawing.Size(145, 70);
			this.ctxEdit.Opening += new System.ComponentModel.CancelEventHandler(this.CtxEdit_Opening);
			// 
			// ctxCopy Context Menu
			// 
			this.ctxCopy.Name = "ctxCopy";
			this.ctxCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control)));
			this.ctxCopy.Size = new System.Drawing.Size(152, 22);
			this.ctxCopy.Text = "&Copy";
			this.ctxCopy.Click += new System.EventHandler(this.ctxCopy_Click);
			// 
			// ctxCut Context Menu
			// 
			this.ctxCut.Name = "ctxCut";
			this.ctxCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control)));
			this.ctxCut.Size = new System.Drawing.Size(152, 22);
			this.ctxCut.Text = "Cu&t";
			this.ctxCut.Click += new System.EventHandler(this.ctxCut_Click);
			// 
			// ctxPaste Context Menu
			// 
			this.ctxPaste.Name = "ctxPaste";
			this.ctxPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control)));
			this.ctxPaste.Size = new System.Drawing.Size(152, 22);
			this.ctxPaste.Text = "&Paste";
			this.ctxPaste.Click += new System.EventHandler(this.ctxPaste_Click);

			this.ContextMenuStrip = this.ctxEdit;
			this.ctxEdit.ResumeLayout(false);
		}

		private void CtxEdit_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Checked each time the menu opens: Copy and Cut need a selection, and Paste needs
			// text on the clipboard.
			ctxCopy.Enabled = this.SelectionLength > 0;
			ctxCut.Enabled = this.SelectionLength > 0;
			ctxPaste.Enabled = Clipboard.ContainsText();

		}

		private void ctxCopy_Click(object sender, EventArgs e)
		{
			this.Copy();
		}

		private void ctxCut_Click(object sender, EventArgs e)
		{
			this.Cut();
		}

		private void ctxPaste_Click(object sender, EventArgs e)
		{
			Paste();

		}

		public TextCellEditor()
		{
			BorderStyle = BorderStyle.None;
			AcceptsReturn = true;
		}

		public bool SelectBeforeEditing
		{
			get { return _selectBeforeEditing; }
			set { _selectBeforeEditing = value; }
		}

		public void StartEditor(Grid grid, Rectangle bounds, int row, int column,string newData)
		{
			// If the box is still showing another cell, that edit is committed first through
			// LeaveEditor.
			if(Visible)
				LeaveEditor();
			_grid = grid;
			CellFormat format = grid.View.GetFormat(row,column);
			// Shrinks the box by one pixel on the left and right while keeping the cell's full
			// height.
			bounds.Inflate(-1, 0);
			ForeColor = format.Color;
			// The grid's background is used rather than the format's, matching the grid BackColor
			// that PaintCellEventArgs paints under the edited cell.
			BackColor = _grid.BackColor;
			Font = format.Font;
			Bounds = bounds;
			Enabled = true;
			if(newData == null)
			{
				object o = null;
				// Any failure reading the cell is swallowed, and the editor opens with empty text.
				try
				{
					o = grid.View.GetCell(row,column);
				}
				catch
				{
				}
				Text = o == null ? "" : o.ToString();
				// Reset after Text is assigned, because that assignment runs OnTextChanged, which
				// sets the flag.
				_changed = false;
				Show();
				Select();
				Focus();
				SelectAll();
			}
			else
			{
				Text = newData;
				_changed = true;
				Show();
				Select();
				Focus();
				SelectionLength = 0;
				SelectionStart = newData.Length;
			}
			// Set only after setup completes; until then LeaveEditor does not raise ValueAccepted.
			_ready = true;
		}

		public void LeaveEditor()
		{
			if(_ready && Visible && ValueAccepted != null)
				ValueAccepted(this,EventArgs.Empty);
			// Focus is captured before Hide because the hidden box no longer holds it.
			bool focused = Focused;
			Hide();
			if(focused)
			{
				_grid.Select();
				_grid.Focus();
			}
		}

		public void CancelEditor()
		{
			bool focused = Focused;
			Hide();
			if(focused)
			{
				_grid.Select();
				_grid.Focus();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Only marks the edit as changed; base.OnTextChanged is not called, so the TextChanged
			// event is not raised from here.
			_changed = true;
		}

		protected override bool ProcessKeyMessage(ref Message m)
		{
			return base.ProcessKeyMessage (ref m);
		}

		#region ICellEditor Members

		void ICellEditor.OnKeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				// These keys always go to the grid, and e.Handled takes the grid's answer.
				case Keys.Return:
				case Keys.Escape:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Up:
				case Keys.Down:
					e.Handled = _grid.EditorKeyDown(e);
					break;
				case Keys.Right:
					// Right leaves the box only when the caret is at the end or the whole text is
					// selected; e.g. "abc" with the caret at 3 goes to the grid, at 1 it moves
					// within the text.
					if(SelectionStart == Text.Length ||
					   SelectionLength == Text.Length)
						e.Handled = _grid.EditorKeyDown(e);
					break;
				case Keys.Left:
					if((SelectionStart == 0 && SelectionLength == 0) ||
					   SelectionLength == Text.Length)
						e.Handled = _grid.EditorKeyDown(e);
					break;
				// Home and End stay inside the text box.
				case Keys.End:
					break;
				case Keys.Home:
					break;
			}
			// The base handler still runs after any forwarding to the grid.
			base.OnKeyDown (e);
		}

		#endregion

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			// Leaving the box hands control to the grid's LeaveEditor.
			_grid.LeaveEditor();
		}
	}
}
