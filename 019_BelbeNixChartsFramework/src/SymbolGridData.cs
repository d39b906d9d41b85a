/*
 * Adapts a SecurityList to the grid's IGridData and IGridFormat contracts, so each row is one
 * security and its columns show the symbol, the name, and the two halves of the comment split at
 * the "|wl|" token. To start an edit, the grid calls GetCellEditor, which records the row and
 * column in shared fields. When the single reused text editor accepts a value,
 * _editor_ValueAccepted uses those fields to insert, replace, delete or re-comment a security.
 * Changes raise SizeChanged and/or DataChanged so the grid redraws, and EditByUser reports an
 * action name with the symbols involved. Row -1 stands for the grid's insert line throughout.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using BelbeNix.Controls.Grid;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using System.Collections.ObjectModel;

#pragma warning disable 1591
namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Symbol edits are reported through EditByUser as "add", "update" or "delete"; an empty action
    /// means nothing structural changed.
    /// </summary>
    public class SymbolGridData : IGridData, IGridFormat
    {
        /// <summary>
        /// The grid's columns in order (see GetCell and GetColumnName).
        /// </summary>
        public enum Columns { Symbol, Name, Comment, WLName }

        /// <summary>
        /// Backing list; it is null until SymbolList is set, and while null RowCount is 0.
        /// </summary>
        private SecurityList _securities = null;
        /// <summary>
        /// One shared instance whose BackColor GetFormat overwrites on every call, so a format it
        /// returns holds only until the next GetFormat call.
        /// </summary>
        private CellFormat _formatNormal;
        /// <summary>
        /// Used for rows whose name is missing.
        /// </summary>
        private CellFormat _formatGray;
        private CellFormat _formatDefault;
        /// <summary>
        /// Created lazily by GetCellEditor and reused for every later edit, so its creation-time
        /// settings come from whichever column first asked for it.
        /// </summary>
        private TextCellEditor _editor = null;
        /// <summary>
        /// Row being edited, set by GetCellEditor; -1 means the insert line, where a symbol edit
        /// adds a security instead of replacing one.
        /// </summary>
        private int _editRow = -1;
        private SymbolManager _manager = null;
        /// <summary>
        /// Column being edited: 0 for Symbol or 2 for Comment, the only columns GetCellEditor
        /// returns an editor for.
        /// </summary>
        private int _editColumn = 0;
        /// <summary>
        /// When above 0 this overrides the default count of 2 (3 for watch lists); the WLName
        /// column at index 3 is only reachable this way.
        /// </summary>
        public int customColumnCount = 0;
        private bool _isWatchlist = false;
        public event System.EventHandler DataChanged;
        public event System.EventHandler SizeChanged;
        public event EventHandler<EditByUserEventArgs> EditByUser;

        /// <summary>
        /// Optional header text by column index; a missing entry falls back to the fixed default in
        /// GetHeading.
        /// </summary>
        public List<string> headingList = new List<string>();

        public SymbolGridData(SymbolManager manager)
        {
            // The manager may be null; OnSizeChanged only refreshes its status bar when one was
            // given.
            _manager = manager;

            _formatNormal = new CellFormat();
            _formatGray = new CellFormat();
            _formatDefault = new CellFormat();
            _formatGray.Color = System.Drawing.Color.Gray;
            // The gray format keeps the normal font's name and size but switches to italic.
            _formatGray.Font = new Font(_formatNormal.Font.Name, _formatNormal.Font.Size, FontStyle.Italic);
        }

        public bool IsWatchList
        {
            get { return _isWatchlist; }
            set { _isWatchlist = value; }
        }


        public SecurityList SymbolList
        {
            get { return _securities; }
            set
            {
                // Replacing the list changes both row count and content, so both events fire, size
                // first.
                _securities = value;
                OnSizeChanged();
                OnDataChanged();
            }
        }


        /// <summary>
        /// True while the current edit is on the insert line rather than on an existing row.
        /// </summary>
        public bool InInsertingNowRow
        {
            get { return _editRow == -1; }
        }


        protected void OnSizeChanged()
        {
            // The manager's status bar is refreshed before grid listeners are told.
            if (_manager != null)
            {
                _manager.UpdateStatusBar();
            }
            if (SizeChanged != null)
            {
                SizeChanged(this, EventArgs.Empty);
            }
        }

        protected void OnDataChanged()
        {
            if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        protected void OnEditByUser(string action, string symbol)
        {
            if (EditByUser != null)
            {
                EditByUserEventArgs e = new EditByUserEventArgs(this, action, symbol);
                EditByUser(this, e);
            }
        }

        public int ColumnCount
        {
            get
            {
                if (customColumnCount > 0)
                {
                    return customColumnCount;
                }
                if (_isWatchlist)
                {
                    return 3;
                }
                return 2;
            }
        }
        public int RowCount
        {
            get
            {
                if (_securities == null)
                {
                    return 0;
                }
                return _securities.Count;
            }
        }

        public object GetCell(int row, int column)
        {
            // Row -1 (the insert line) has no data; any other index outside 0..RowCount-1 throws.
            if (row == -1)
            {
                return null;
            }
            if (row >= RowCount || row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

			if (row >= _securities.Count)
            {
                return null;
            }

            string fieldValue = "";

            if (column == -1) { //NOTE: This is when the Symbols is row header
                column = 0;
            }

            switch (column)
            {
                case 0:
						return _securities[row].Symbol;
                case 1:
					string xtext;
					// A null name is shown as an empty string.
					if((xtext = _securities[row].Name) == null)
						return "";
					return xtext;
                case 2:

                    // Comment holds the user text, optionally followed by "|wl|" and a watch list
                    // name: for "buy soon|wl|Banks" this column shows "buy soon" and column 3
                    // shows "Banks".
                    fieldValue = _securities[row].Comment;
                    if (fieldValue.Contains("|wl|"))
                        fieldValue = fieldValue.Substring(0, (fieldValue.IndexOf("|wl|")));
                    return fieldValue;
                case 3: //WLName

                    fieldValue = _securities[row].Comment;
                    string strWLNameToken = "|wl|";
                    if (fieldValue.Contains(strWLNameToken))
                        return fieldValue.Substring(fieldValue.IndexOf(strWLNameToken) + strWLNameToken.Length);
                    return "";
                default:
                    throw new ArgumentOutOfRangeException("column");
            }

        }

        #region <<Headers>>

        public string GetHeading(int viewNumber, int dataNumber, HeadingType type)
        {
            // Row headers are blank; GetCell serves the symbol when asked for column -1.
            if (type == HeadingType.Row)
                return "";
            switch (dataNumber)
            {
                case 0:
                    if (headingList.Count > 0)
                        return headingList[0];
                    return "Symbol"; //this is the default
                case 1:

                    if (headingList.Count > 1)
                        return headingList[1];
                    return "Name"; //this is the default
                case 2:
                    if (headingList.Count > 2)
                        return headingList[2];
                    return "Comment"; //this is the default
                case 3:
                    if (headingList.Count > 3)
                        return headingList[3];
                    return "WatchList"; //this is the default
                default:
                    throw new ArgumentOutOfRangeException("number");
            }


        }



        #endregion <<Headers>>


        public virtual ICellEditor GetCellEditor(int row, int column)
        {
            // Only the Symbol and Comment columns get an editor; a null return leaves every other
            // column read-only.
            if (column == 0 || column == (int)Columns.Comment)
            {
                // Recorded so that _editor_ValueAccepted knows how to interpret the accepted text.
                _editColumn = column;
                if (_editor == null)
                {
                    _editor = new TextCellEditor();
                    _editor.SelectBeforeEditing = true;
                    _editor.ValueAccepted += new System.EventHandler(this._editor_ValueAccepted);
                    if (column == 0)
                    {
                        // Attached only when the editor is first built for column 0; it keeps
                        // commas out of symbols, since EditByUser joins symbols with commas.
                        _editor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._editor_KeyPress);
                    }

                    _editor.MaxLength = (column == 1) ? 20 : 255;

                }
                // Casing is set again on each edit: symbols are forced to upper case, while
                // comments are left as typed.
                _editor.CharacterCasing = column == (int)Columns.Symbol ? System.Windows.Forms.CharacterCasing.Upper : System.Windows.Forms.CharacterCasing.Normal;
                _editRow = row;
                return _editor;
            }
            return null;
        }

        public object GetBaselineObject(int row)
        {
			// Uses the same row rules as GetCell and returns the Security itself, which
			// GetSimulaObjects later compares by color.
			if (row == -1)
            {
                return null;
            }
            if (row >= RowCount || row < 0)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            if (row >= _securities.Count)
            {
                return null;
            }
            return _securities[row];
        }

        /// <summary>
        /// Finds every row whose DisplayColor matches the given selection, which must consist only
        /// of Securities sharing one color; a mixed or non-Security selection yields an empty
        /// collection. Example: selecting two red rows returns the indices of all red rows in the
        /// list.
        /// </summary>
        public Collection<int> GetSimulaObjects(System.Collections.IList baselineObjects)
        {
            Collection<int> list = new Collection<int>();
            
            if (baselineObjects == null || baselineObjects.Count==0)
            {
                return list;
            }

            int color = -1;
            foreach (object o in baselineObjects)
            {
                if (!(o is Security))
                {
                    return new Collection<int>();
                }
                if (color == -1)
                {
                    color = ((Security)o).DisplayColor.ToArgb();
                }
                else if (color != ((Security)o).DisplayColor.ToArgb())
                {
                    return new Collection<int>();
                }
            }

			for (int i = 0; i < _securities.Count; i++) 
			{
                if (_securities[i].DisplayColor.ToArgb() == color)
                {
                    list.Add(i);
                }
            }

            return list;
        }

		public CellFormat GetFormat(int viewRow, int viewColumn, int dataRow, int dataColumn)
        {
			// The insert line uses the default format.
			if (dataRow == -1)
            {
                return _formatDefault;
            }
            // A missing name is drawn in gray italic, whatever the row's color.
            if (dataColumn == 1 && dataRow < _securities.Count)
            {
                if ((_securities[dataRow].Name == "") || _securities[dataRow].Name == null)
                {
                    return _formatGray;
                }
            }

            // Rows without a display color take the default background; otherwise the security's
            // color fills the cell.
            if (_securities[dataRow].DisplayColor == Color.Empty)
            {
                _formatNormal.BackColor = _formatDefault.BackColor;
            }
            else
            {
                _formatNormal.BackColor = _securities[dataRow].DisplayColor;
            }
            return _formatNormal;
        }

        private void _editor_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == ',')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Must existing row has ticker contaning the passed in parameter, located in 'row' 
        /// </summary>
        private void updateList(string symbol, out string action, out string symb, bool forceInsert = false)
        {
            action = "";
            symb = "";

            // The security is resolved from the data source first, so that Contains compares
            // Security objects rather than symbol text.
            Security sec = SourceManager.DataSource.GetSecurity(symbol); 
			
            // An edit on the insert line, or forceInsert from addSymbol, adds the security; if it
            // is already listed nothing changes and action stays empty.
            if ((_editRow == -1) | forceInsert)
            {
                if (!SymbolList.Contains(sec))
                {
                    action = "add";
                    symb = symbol;
                    // A newly added security starts with no display color and an empty comment.
                    sec.ResetDisplayColor();
                    sec.Comment = "";
                    this.SymbolList.Add(sec);
                    OnSizeChanged();
                }
            }
            else if (_editRow >= 0 && _editRow < SymbolList.Count && !symbol.Equals(SymbolList[_editRow].Symbol))
            {
                // An existing row edited to a different symbol reports "update" with "OLD,NEW". If
                // the new symbol is not yet listed it replaces the row in place; if it is, the
                // edited row is removed so the list keeps no duplicate.
                action = "update";
                symb = SymbolList[_editRow].Symbol + "," + symbol;
                if (!this.SymbolList.Contains(sec))
                {
                    this.SymbolList[_editRow] = sec;
                }
                else
                {
                    this.SymbolList.RemoveAt(_editRow);
                    OnSizeChanged();
                }
            }
        }

        public void selectAllText()
        {
            _editor.SelectAll();
        }

        public void pasteText(string text)
        {
            _editor.Paste(text);
        }

        public bool EditComlumnIsCommentColumn
        {
            get { return _editColumn == (int)Columns.Comment; }
        }

        public bool EditComlumnIsSymbolColumn
        {
            get { return _editColumn == (int)Columns.Symbol; }
        }

        public void copyToClipboard()
        {
            if (_editor != null)
            {
                _editor.Copy();
            }
        }

        public int EditColumn
        {
            get { return _editColumn; }
        }

        /// <summary>
        /// Takes the insert path even while another row is being edited, then raises DataChanged
        /// and EditByUser even when the symbol was already present and action is empty.
        /// </summary>
        public void addSymbol(string symbol)
        {
            string action = "", symb = "";
            this.updateList(symbol, out action, out symb, true);
            this.OnDataChanged();
            this.OnEditByUser(action, symb);
        }

        private void _editor_ValueAccepted(object sender, System.EventArgs e)
        {
            // Emptying a symbol cell deletes the edited row, or does nothing on the insert line;
            // DeleteRow raises the events itself, which is why this returns early.
            if (_editor.Text == "" && _editColumn == 0)
            {
                if (_editRow > -1)
                {
                    DeleteRow(new ArrayList() { _editRow });
                }
                return;
            }

            string action = "", symb = "";

            if (_editColumn == 0) //Symbol
            {
                // Symbols are trimmed and upper-cased before lookup, so " bhp " and "BHP" resolve
                // alike.
                string symbol = _editor.Text.Trim().ToUpper();
                this.updateList(symbol, out action, out symb);
            }
            else if (_editColumn == 2 && _editRow > -1)
            {
                // The comment is stored as typed, and any "|wl|" suffix in the old comment is
                // kept after it.
                string oldComment = this.SymbolList[_editRow].Comment;
                string wlSuffix = (oldComment != null && oldComment.Contains("|wl|")) ? oldComment.Substring(oldComment.IndexOf("|wl|")) : "";
                this.SymbolList[_editRow].Comment = _editor.Text + wlSuffix;  //Comment
            }

            OnDataChanged();
            OnEditByUser(action, symb);
        }

        public void DeleteRow(ArrayList dataRowList)
        {
            string symbols = "";
            // Indices are sorted ascending and removed from the highest down, so each removal
            // leaves the lower indices valid. Example: rows {3,1} delete row 3 and then row 1, and
            // report "SYM3,SYM1".
            dataRowList.Sort();
			
            bool firstSeven = true;
            for (int i = dataRowList.Count - 1; i >= 0; i--)
            {
                // Indices past the end of the list are skipped.
                if (SymbolList.Count > (int)dataRowList[i])
                {
                    // Puts a comma before every reported symbol except the first.
                    if (firstSeven)
                    {
                        firstSeven = false;
                    }
                    else
                    {
                        symbols += ",";
                    }
                    symbols += SymbolList[(int)dataRowList[i]].Symbol;
	                SymbolList.RemoveAt((int)dataRowList[i]);
				}
            }

            OnSizeChanged();
            OnDataChanged();
			OnEditByUser("delete", symbols);
        }
        

    }



}
