/*
 * Shows, in a grid bound to a DataTable, the watchlists that hold one symbol, each with its
 * comment and colour, and writes edits of those back to the watchlist XML files. The symbol comes
 * from the name of the table's first column, which setName sets. addRows, AddRow and UpdateRow
 * fill rows from Security elements. The colour menu, Ctrl+digit keys and comment edits all go
 * through updateWatchlistFile, which rewrites the matching Security element and refreshes the
 * symbol manager. A set of bool flags carries state between the mouse, key and selection handlers,
 * so that the control's own clearing is not taken for a user's choice. The last chosen watchlist
 * path per symbol and the first column's width are kept in a JSON dictionary beside the
 * executable.
 */
using DevComponents.DotNetBar;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using BelbeNix.Common;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
    public class WatchListReportWindow : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Columns by index: 0 display name, 1 comment, 2 file path, 3 colour index into the app
        /// colour list (-1 for none, DBNull when unset), 4 full name used to find rows and to
        /// notify the main form. Handlers below use these indexes directly, so the column order
        /// must not change.
        /// </summary>
        DataTable dataTable = new DataTable("WatchLists");
        private DataGridView gridWatchlist;
		ContextMenuStrip contextMnu = new ContextMenuStrip();
        public bool ClickToUpdate = false;
        private int _row = 0;
		/// <summary>
		/// Created in InitializeComponent and read by the constructor to size rows, so
		/// InitializeComponent has to run first.
		/// </summary>
		Font cellFont;

		private int _sbWidth;
		private AppRoot _appRoot;

		string currentSortColumn = "";

        /// <summary>
        /// Set by key presses and cell mouse-downs; the next SelectionChanged consumes it to decide
        /// whether the choice is remembered in settings.
        /// </summary>
        bool manualSelect = false;
        /// <summary>
        /// Set just before the control's own ClearSelection calls so that the SelectionChanged they
        /// raise neither reselects a row nor touches settings.
        /// </summary>
        bool clearSelection = false;
        /// <summary>
        /// True between mouse down and mouse up on the grid, so only widths the user drags are
        /// saved.
        /// </summary>
        bool mouseClicking = false;
        /// <summary>
        /// Makes the next context-menu Opening cancel itself once, after a right press on empty
        /// space or on a header.
        /// </summary>
        bool donotShowContext = false;
        /// <summary>
        /// Asks the next CellEnter to clear the selection after a comment edit.
        /// </summary>
        bool clearSelectWhenEnter = false;
        /// <summary>
        /// Together with valueChangedCell, holds a comment edit still to be written; CellEnter
        /// writes it if this is set.
        /// </summary>
        bool valueChanged = false;
        DataGridViewCell valueChangedCell = null;

        /// <summary>
        /// Key of the first column's width in the same settings dictionary as the per-symbol paths;
        /// 140 applies until a positive saved value is read.
        /// </summary>
        string col0WidthName = "Col_0_Width";
        int col0_Width = 140;

        public WatchListReportWindow(AppRoot appRoot)
		{
			// Order matters: InitializeComponent creates the grid and font used by
			// populateContextMenu and the row height, and readConfigFile sets col0_Width before
			// binding, so DataBindingComplete applies the saved width.
			InitializeComponent();

			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			_appRoot = appRoot;

			populateContextMenu();

            readConfigFile();

            this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			_sbWidth = SystemInformation.VerticalScrollBarWidth;

            Themes.ApplyThemes(this);
			LoadPreferences();

            // The columns exist before the table is bound, so binding creates five grid columns
            // and DataBindingComplete then hides 2 to 4.
            dataTable.Columns.Add("WatchList Name", typeof(string));
            dataTable.Columns.Add("Comments", typeof(string));
            dataTable.Columns.Add("Path", typeof(string));
            dataTable.Columns.Add("Color", typeof(int));
            dataTable.Columns.Add("Full WatchList Name", typeof(string));

            gridWatchlist.DataSource = dataTable;

            // Rows are the cell font's height rounded up plus 4 pixels: a height of 13.2 gives 14
            // + 4 = 18.
            float height = cellFont.GetHeight();
            gridWatchlist.RowTemplate.Height = (int)Math.Ceiling(height) + 4;
        }

		void populateContextMenu()
        {
            // Builds a Select Colour submenu whose item index maps to a colour: index 0 is No
            // Colour and index i is ColorList[i - 1]. The label Ctrl+(i+1) matches KeyDown, where
            // Ctrl+1 means No Colour and Ctrl+2 the first colour.
            ToolStripMenuItem parent = new ToolStripMenuItem();
            parent.Text = "Select Colour";
            parent.DropDownItems.Add("No Colour");

            var clrList = _appRoot.ColorList;
            int i = 1;
            foreach (int clr in clrList)
            {
                parent.DropDownItems.Add("Ctrl+" + (i + 1));
                parent.DropDownItems[i].Name = "Color" + i;
                // Tag keeps the ARGB value, and the back colour shows it as a swatch.
                parent.DropDownItems[i].Tag = clr;
                parent.DropDownItems[i].ForeColor = Color.White;
                parent.DropDownItems[i].BackColor = Color.FromArgb(clr);
                parent.DropDownItems[i].BackColorChanged += WatchListReportWindow_BackColorChanged;
                parent.DropDownItems[i].Paint += WatchListReportWindow_Paint;
                i++;
            }


            contextMnu.Items.Add(parent);
            // Clicks are handled on the submenu, and Opening lets a pending suppression cancel the
            // menu.
            parent.DropDownItemClicked += Item_DropDownItemClicked;
            contextMnu.Opening += ContextMnu_Opening;
            gridWatchlist.ContextMenuStrip = contextMnu;
        }

        private void Item_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Reached from a menu click with a clicked item, or from KeyDown with the menu index
            // boxed in sender and e null. The index minus one is stored: No Colour (0) gives -1,
            // which CellFormatting treats as no colour, and index 3 gives colour 2.
            int idx = -1;
            if (e != null)
            {
                idx = ((ToolStripMenuItem)contextMnu.Items[0]).DropDownItems.IndexOf(e.ClickedItem);
            }

            if (sender is int) idx = (int)sender;

            if (idx >= 0)
            {
                // The row is found again by full name rather than by row index, so it holds
                // even when the grid order differs from the table order.
                string name = gridWatchlist.Rows[gridWatchlist.CurrentCell.RowIndex].Cells[4].Value.ToString();
                DataRow dataRow = getDataRowByName(name);
                if (dataRow != null)
                {
                    // The same colour value goes into the table row and into the file at this
                    // path, so both agree.
                    string path = dataRow[2].ToString();

                    dataRow[dataTable.Columns[3]] = idx - 1;

                    gridWatchlist.Refresh();

                    // A null comment leaves the file's comment as it is; only the colour attribute
                    // changes.
                    updateWatchlistFile(null, idx - 1, path);
                }
            }
        }

        private DataRow getDataRowByName(string name)
        {
            // Linear search on column 4; the first match wins, and null comes back when no row
            // matches.
            foreach (DataRow r in dataTable.Rows)
            {
                if (r[4].ToString() == name)
                {
                    return r;
                }
            }
            return null;
        }

        private void WatchListReportWindow_Paint(object sender, PaintEventArgs e)
        {
            // Draws an opaque 22-pixel swatch, inset 3 pixels from the left and 1 from the top, on
            // the highlighted colour item, so the item's colour shows while it is highlighted.
            if (sender is ToolStripDropDownItem)
            {
                ToolStripDropDownItem item = (ToolStripDropDownItem)sender;
				if (item.Selected)
				{
					Rectangle rect1 = e.ClipRectangle;
					Brush b = new SolidBrush(Color.FromArgb(255, item.BackColor));
					rect1.Size = new Size(22, rect1.Size.Height - 2);
					rect1.Location = new Point(rect1.Location.X + 3, rect1.Location.Y + 1);
					e.Graphics.FillRectangle(b, rect1);
				}
            }
        }

        private void WatchListReportWindow_BackColorChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripDropDownItem)
            {
                ToolStripDropDownItem item = (ToolStripDropDownItem)sender;
                int idx = ((ToolStripMenuItem)contextMnu.Items[0]).DropDownItems.IndexOf(item);
            }
        }

        private void ContextMnu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels only this one opening; clearing the flag lets the next right press on a row
            // show the menu.
            if(donotShowContext)
            {
                e.Cancel = true;
                donotShowContext = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gridWatchlist = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridWatchlist)).BeginInit();
            this.SuspendLayout();
            // 
            // gridWatchlist
            // 
            this.gridWatchlist.AllowUserToAddRows = false;
            this.gridWatchlist.AllowUserToDeleteRows = false;
            this.gridWatchlist.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            this.gridWatchlist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gridWatchlist.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridWatchlist.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridWatchlist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridWatchlist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridWatchlist.Location = new System.Drawing.Point(0, 0);
            this.gridWatchlist.MultiSelect = false;
            this.gridWatchlist.Name = "gridWatchlist";
            this.gridWatchlist.RowHeadersVisible = false;
            this.gridWatchlist.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GridWatchlist_ColumnHeaderMouseClick);
            this.gridWatchlist.Size = new System.Drawing.Size(350, 226);
            this.gridWatchlist.TabIndex = 0;
            this.gridWatchlist.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GridWatchlist_MouseClick);
            this.gridWatchlist.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GridWatchlist_MouseUp);
            this.gridWatchlist.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridWatchlist_CellClick);
            this.gridWatchlist.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GridWatchlist_CellMouseDown);
            this.gridWatchlist.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grid_CellFormatting);
            this.gridWatchlist.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridWatchlist_CellValueChanged);
            this.gridWatchlist.SelectionChanged += new System.EventHandler(this.GridWatchlist_SelectionChanged);
            this.gridWatchlist.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.grid_DataBindingComplete);
            this.gridWatchlist.CellStateChanged += new System.Windows.Forms.DataGridViewCellStateChangedEventHandler(this.GridWatchlist_CellStateChanged);
            this.gridWatchlist.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.GridWatchlist_ColumnWidthChanged);
            this.gridWatchlist.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridWatchlist_CellEnter);
            this.gridWatchlist.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GridWatchlist_KeyDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GridWatchlist_KeyDown);
            this.gridWatchlist.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.GridWatchlist_CellPainting);
            // 
            // cellFont
            // 
            cellFont = new Font("Arial", 9f, FontStyle.Regular);
            this.gridWatchlist.DefaultCellStyle.Font = cellFont;
            // 
            // WatchListReportWindow
            // 
            this.AutoSize = true;
            this.Controls.Add(this.gridWatchlist);
            this.Name = "WatchListReportWindow";
            this.Size = new System.Drawing.Size(350, 226);
            ((System.ComponentModel.ISupportInitialize)(this.gridWatchlist)).EndInit();
            this.ResumeLayout(false);
		}

        #endregion Component Designer generated code
        /// <summary>
        /// Sorts the bound view and refills dataTable from a sorted copy, so later
        /// dataTable.Rows[RowIndex] lookups follow the new order. The grid stays bound to
        /// dataTable.
        /// </summary>
        private void GridWatchlist_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Direction of the view sort: on the first click, any column but Comments sets the
            // flag, which gives a DESC sort, and Comments gives ASC. A click on a new column gives
            // ASC. A repeat click follows the grid, whose Descending gives DESC and anything else
            // ASC.
            bool isAcending = false;
            if (currentSortColumn.Length == 0)
            {
                if(gridWatchlist.SortedColumn.Name != "Comments")
                    isAcending = true;
            }
            else if (currentSortColumn != gridWatchlist.SortedColumn.Name)
            {
                isAcending = false;
            }
            else
            {
                // The grid has already sorted on this click, so Descending here means the column
                // was ascending before it.
                if (gridWatchlist.SortOrder.ToString() == "Descending")
                    isAcending = true;
                else
                    isAcending = false;
            }

            // Remembered so that the next click can tell a repeat from a new column; setName
            // renames it along with the column.
            currentSortColumn = gridWatchlist.SortedColumn.Name;

            if (isAcending)
            {
                dataTable.DefaultView.Sort = gridWatchlist.SortedColumn.Name + " DESC";
            }
            else
            {
                dataTable.DefaultView.Sort = gridWatchlist.SortedColumn.Name + " ASC";
            }

            // ToTable copies the rows in view order; Clear and Merge then put them back into
            // dataTable in that order, and with no primary key set, Merge has no rows to match and
            // simply appends.
            DataTable sorted = dataTable.DefaultView.ToTable();
            dataTable.Clear();
            dataTable.Merge(sorted);
        }

        private void GridWatchlist_MouseUp(object sender, MouseEventArgs e)
        {
            mouseClicking = false;
        }

        private void GridWatchlist_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only drags by the user are saved, because widths set by DataBindingComplete arrive
            // while mouseClicking is false. Each saved change rewrites the config file.
            if (mouseClicking)
            {
                if (e.Column.Index == 0)
                {
                    col0_Width = e.Column.Width;
                    updateSettings(col0WidthName, col0_Width.ToString());
                }
            }
        }

        private void GridWatchlist_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key marks the next selection change as the user's, so moves with the arrow keys
            // are remembered in settings.
            manualSelect = true;
            // Acts only with Ctrl held, a current cell and a selection; the press of the Ctrl key
            // itself is skipped.
            if (ModifierKeys.HasFlag(Keys.Control) && gridWatchlist.CurrentCell != null && gridWatchlist.SelectedCells.Count > 0 && e.KeyCode != Keys.ControlKey)
            {
                int idx = -1;

                switch (e.KeyCode)
                {
                    case Keys.D1:
                    case Keys.NumPad1:
                        idx = 1;
                        break;
                    case Keys.D2:
                    case Keys.NumPad2:
                        idx = 2;
                        break;
                    case Keys.D3:
                    case Keys.NumPad3:
                        idx = 3;
                        break;
                    case Keys.D4:
                    case Keys.NumPad4:
                        idx = 4;
                        break;
                    case Keys.D5:
                    case Keys.NumPad5:
                        idx = 5;
                        break;
                    case Keys.D6:
                    case Keys.NumPad6:
                        idx = 6;
                        break;
                    case Keys.D7:
                    case Keys.NumPad7:
                        idx = 7;
                        break;
                }

                // Keys map to menu indexes one lower: Ctrl+1 gives 0 (No Colour), and Ctrl+3 gives
                // 2, which is colour index 1. Other keys leave idx at -1 and do nothing.
                if (idx > 0)
                {
                    // The index travels as sender with a null e, which Item_DropDownItemClicked
                    // reads in place of a clicked item.
                    Item_DropDownItemClicked(idx - 1, null);
                }
            }
        }      

        private void GridWatchlist_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Paints the name column itself. The grid draws every part except the text, then the
            // text is drawn left-aligned, or right-aligned when it is wider than the cell less one
            // pixel at each side, so the end of a long name stays visible. Handled stops the grid
            // drawing the text a second time.
            if (e.RowIndex >= 0 && e.ColumnIndex == 0)
            {
                Rectangle r = e.CellBounds;
                r.Inflate(-1, 0);

                e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border
                        | DataGridViewPaintParts.ContentBackground
                        | DataGridViewPaintParts.ErrorIcon
                        | DataGridViewPaintParts.Focus
                        | DataGridViewPaintParts.SelectionBackground);

                string rawValue = String.Format("{0}", e.FormattedValue);
                Size size = TextRenderer.MeasureText(rawValue, e.CellStyle.Font);

                TextFormatFlags textAlign = TextFormatFlags.Default;
                // For example, a 160-pixel name in a 140-pixel cell (138 after Inflate) is
                // right-aligned and loses its start.
                if (size.Width > r.Width)
                    textAlign = TextFormatFlags.Right;
                // Draw the correctly aligned string
                TextRenderer.DrawText(e.Graphics, rawValue, e.CellStyle.Font,
                    r, e.CellStyle.ForeColor, textAlign | TextFormatFlags.VerticalCenter);

                e.Handled = true;
            }
        }

        private void GridWatchlist_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped once while clearSelection is set, which happens for changes raised by
                // the control's own ClearSelection calls. Otherwise the current row is selected as
                // a whole.
                if (!clearSelection)
                {
                    if (gridWatchlist.CurrentCell != null)
                    {
                        gridWatchlist.Rows[gridWatchlist.CurrentCell.RowIndex].Selected = true;
                        string path = gridWatchlist.Rows[gridWatchlist.CurrentCell.RowIndex].Cells[2].Value.ToString();
                        string symbol = getSymbol();
                        // Only changes made by the user touch settings. Picking the top row drops
                        // the remembered path for the symbol in memory, and the removal reaches
                        // the file with the next writeConfig. Any other row saves its path at
                        // once, which AddRow later uses to make that row current again.
                        if (manualSelect)
                        {
                            manualSelect = false;
                            if (gridWatchlist.CurrentCell.RowIndex == 0)
                            {
                                if (settings.ContainsKey(symbol))
                                {
                                    settings.Remove(symbol);
                                }
                            }
                            else
                            {
                                updateSettings(symbol, path);
                            }
                        }
                    }
                }

                // Reset on every call, so the skip lasts for one event.
                clearSelection = false;
            }
            catch(Exception ex)
            {
                // Exceptions, such as a null cell value, are swallowed here.
                ex.ToString();
            }
        }

        private void GridWatchlist_MouseClick(object sender, MouseEventArgs e)
        {
            // Handles MouseDown despite its name. Any press sets mouseClicking, so a following
            // column resize counts as the user's. A press below the rows (hit type None) ends an
            // edit and clears the selection with clearSelection set; a right press there also
            // cancels the context menu.
            mouseClicking = true;
            var hitTest = gridWatchlist.HitTest(e.X, e.Y);
            if (hitTest.Type==DataGridViewHitTestType.None)
            {
                if(e.Button == MouseButtons.Right)
                {
                    donotShowContext = true;
                }
                gridWatchlist.EndEdit();
                clearSelection = true;
                gridWatchlist.ClearSelection();
            }
        }

        private void GridWatchlist_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Marks the coming selection change as the user's.
            manualSelect = true;
            if (e.Button == MouseButtons.Right)
            {
                // A right press on a row makes that cell current and selected before the context
                // menu opens, so the colour commands act on that row, and tells the main form
                // which watchlist it is. A right press on a header (row -1) clears the selection
                // and cancels the menu.
                if (e.RowIndex > -1)
                {
                    gridWatchlist.CurrentCell = gridWatchlist[e.ColumnIndex, e.RowIndex];
                    gridWatchlist.CurrentCell.Selected = true;

                   
                    string name = gridWatchlist.Rows[e.RowIndex].Cells[4].Value.ToString();
                    watchlistChanged(name);
                    
                }
                else
                {
                    gridWatchlist.ClearSelection();
                    donotShowContext = true;
                }
            }

            this.Focus();
        }

        private void GridWatchlist_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Writes a pending comment, taking the path from the edited cell's own row, then
            // clears the selection once when asked. clearSelection is set first, so
            // SelectionChanged neither reselects a row nor saves.
            if (valueChanged)
            {
                if (valueChangedCell != null && valueChangedCell.Value != null)
                {
                    string newComment = valueChangedCell.Value.ToString();
                    string path = gridWatchlist.Rows[valueChangedCell.RowIndex].Cells[2].Value.ToString();

                    updateWatchlistFile(newComment, int.MinValue, path);
                }

                valueChangedCell = null;
                valueChanged = false;
                clearSelectWhenEnter = true;
            }

            if (clearSelectWhenEnter)
            {
                clearSelection = true;
                gridWatchlist.ClearSelection();
                clearSelectWhenEnter = false;
            }
        }

        private void GridWatchlist_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            
        }

        private void updateWatchlistFile(string newComment, int colorIndex, string path)
        {
            // Invalid XML characters are removed before parsing. Only the first Security element
            // whose symbol matches getSymbol() changes. A null newComment keeps the comment and
            // int.MinValue keeps the colour, so (null, -1, path) writes color="-1".
            string data = BelbeNix.Common.Utils.removeInvalidXmlCharacter(System.IO.File.ReadAllText(path));

            XElement xml = XElement.Parse(data);

            string symbol = getSymbol();

            bool found = false;
            IEnumerable<XElement> secs = xml.Descendants("Security");
            foreach (var s in secs)
            {
                if (s.Attribute("symbol").Value == symbol)
                {
                    if (newComment != null)
                    {
                        s.SetAttributeValue("comment", newComment);
                    }

                    if (colorIndex > int.MinValue)
                    {
                        s.SetAttributeValue("color", colorIndex.ToString());
                    }
                    found = true;
                    break;
                }
            }

            // The file is saved and the symbol manager refreshed only when a match exists, so a
            // file without the symbol is left untouched.
            if(found)
            {
                xml.Save(path);
                _appRoot.FormMDI.SymbolManager.refreshSecList();
            }
        }

        void LoadPreferences()
		{
        }

		public void PreferencesChanged()
		{
			LoadPreferences();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
		}

        private void grid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Runs after each bind, including the rebind in Clear. Column 0 becomes read-only, so
            // with columns 2 to 4 hidden only Comments can be edited, and column 0 gets the saved
            // or default width.
            gridWatchlist.Columns[0].ReadOnly = true;
            DataGridViewColumn textColumn = gridWatchlist.Columns[0];
            gridWatchlist.Columns[2].Visible = false;
            gridWatchlist.Columns[3].Visible = false;
            gridWatchlist.Columns[4].Visible = false;
            textColumn.Width = col0_Width;
        }

        /// <summary>
        /// Writes the edited comment to the file at once, using the current row's full name to find the
        /// path. It then flags the next CellEnter to clear the selection.
        /// </summary>
        private void gridWatchlist_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // valueChanged is set and cleared within this one call, so the comment is written
            // here, and CellEnter sees only clearSelectWhenEnter.
            valueChangedCell = gridWatchlist.Rows[e.RowIndex].Cells[e.ColumnIndex];
            valueChanged = true;

            if (valueChanged)
            {
                if (valueChangedCell != null && valueChangedCell.Value != null)
                {
                    string newComment = valueChangedCell.Value.ToString();
                    string name = gridWatchlist.Rows[gridWatchlist.CurrentCell.RowIndex].Cells[4].Value.ToString();
                    string path = getDataRowByName(name)[2].ToString();
                    updateWatchlistFile(newComment, int.MinValue, path);
                }

                valueChangedCell = null;
                valueChanged = false;
                clearSelectWhenEnter = true;
            }
        }

        private void gridWatchlist_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on a data row, not on the header, sends the row's full name from column 4 to
            // the main form.
            if (e.RowIndex > -1)
            {
                string value = gridWatchlist.Rows[e.RowIndex].Cells[4].Value.ToString();
                watchlistChanged(value);
            }
        }

        private void watchlistChanged(string value)
        {
            _appRoot.FormMDI.watchlistReport_WatchListSelected(value);
        }

        private void grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataRow dataRow = dataTable.Rows[e.RowIndex];

            DataGridViewRow gRow = gridWatchlist.Rows[e.RowIndex];
            // The Comments cell is coloured from the index in column 3. A value that fails the
            // cast, such as DBNull, is swallowed, and color keeps its starting value 0.
            int color = 0;
            try
            {
                color = (int)gRow.Cells[3].Value;
            }
            catch(Exception ex)
            {
                ex.ToString();
            }

            // An index in range picks ColorList[color]; for example, 2 with five colours gives the
            // third. The selection colour is set to match so that a selected cell keeps its
            // colour, and the text colour comes from ContrastColor. -1 and any out-of-range value
            // restore the grid defaults, which the cell style would otherwise keep from earlier.
            if(color>= 0 && color < AppRoot.Root.ColorList.Count)
            {
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.BackColor = Color.FromArgb((int)AppRoot.Root.ColorList[color]);
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.SelectionBackColor = gridWatchlist.Rows[e.RowIndex].Cells[1].Style.BackColor;
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.ForeColor = BelbeNix.Common.Utils.ContrastColor(gridWatchlist.Rows[e.RowIndex].Cells[1].Style.BackColor,false);
            }
            else
            {
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.BackColor = gridWatchlist.DefaultCellStyle.BackColor;
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.ForeColor = gridWatchlist.DefaultCellStyle.ForeColor;
                gridWatchlist.Rows[e.RowIndex].Cells[1].Style.SelectionBackColor = gridWatchlist.DefaultCellStyle.SelectionBackColor;
            }

            // The name text of the current row turns white while a row is selected.
            if (gridWatchlist.SelectedRows.Count>0 && gridWatchlist.CurrentCell.RowIndex == e.RowIndex)
            {
                gridWatchlist.Rows[e.RowIndex].Cells[0].Style.ForeColor = Color.White;
            }
            else
            {
                gridWatchlist.Rows[e.RowIndex].Cells[0].Style.ForeColor = gridWatchlist.DefaultCellStyle.ForeColor;
            }
        }

        public void UpdateRow(string path, string watchlistFilePath)
        {
            // Rereads one watchlist file in Encoding.Default and copies the symbol's comment and
            // colour into the table row whose path column equals watchlistFilePath; a missing
            // comment becomes empty. Nothing changes if the file lacks the symbol or if no row has
            // that path.
            string symbol = getSymbol();
            IEnumerable<XElement> watchlistFileElements = XDocument.Parse(BelbeNix.Common.Utils.removeInvalidXmlCharacter(System.IO.File.ReadAllText(watchlistFilePath, Encoding.Default))).Descendants("Security");
            XElement elm = null;
            foreach (var ele in watchlistFileElements)
            {
                if (ele.Attribute("symbol").Value == symbol)
                {
                    elm = ele;
                    break;
                }
            }

            if (elm != null)
            {
                bool found = false;
                foreach (DataRow row in dataTable.Rows)
                {
                    if (row[dataTable.Columns[2]].ToString() == watchlistFilePath)
                    {
                        row[dataTable.Columns[1]] = (string)elm.Attribute("comment") ?? "";
                        int color = BelbeNix.Common.Utils.getInt((string)elm.Attribute("color"));
                        row[dataTable.Columns[3]] = color;
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    gridWatchlist.Update();
                    gridWatchlist.Refresh();
                }
            }
        }

        string getWatchListName(string watchlistName)
        {
            // Builds the display name: ampersands are doubled and only the part after the last
            // backslash is kept, so a text of Group\A&B gives A&&B.
            string name = BelbeNix.Utils.Path.FileNameToText(watchlistName);
            name = name.Replace("&", "&&");
            if (name.IndexOf(@"\") > -1)
            {
                string[] namePath = name.Split('\\');
                name = namePath[namePath.Length - 1];
            }
            return name;
        }

        public void addRows(List<wlStock> list)
        {
            try
            {
                // Column 0 gets the short display name, and column 4 gets the full text that row
                // lookups and the main form use. Comment and colour are set only when the element
                // has those attributes; otherwise they stay DBNull. An exception stops the loop,
                // but rows already added stay.
                foreach (wlStock s in list)
                {
                    DataRow dataRow = dataTable.NewRow();
                    string name = getWatchListName(s.name);

                    dataRow[dataTable.Columns[0]] = name;
                    dataRow[dataTable.Columns[4]] = BelbeNix.Utils.Path.FileNameToText(s.name);

                    if (s.ele != null)
                    {
                        if (s.ele.Attribute("comment") != null)
                        {
                            dataRow[dataTable.Columns[1]] = s.ele.Attribute("comment").Value;
                        }
                        if (s.ele.Attribute("color") != null)
                        {
                            int color = BelbeNix.Common.Utils.getInt(s.ele.Attribute("color").Value);
                            dataRow[dataTable.Columns[3]] = color;
                        }
                    }
                    dataRow[dataTable.Columns[2]] = s.path;
                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            gridWatchlist.Refresh();
            gridWatchlist.Update();
        }

        public void AddRow(string path, string watchlistFilePath, XElement ele)
		{
			try
			{
                // Adds one row from a Security element, with an empty comment when the attribute
                // is absent.
                DataRow dataRow = dataTable.NewRow();
                dataRow[dataTable.Columns[0]] = BelbeNix.Utils.Path.FileNameToText(watchlistFilePath);
                dataRow[dataTable.Columns[1]] = (string)ele.Attribute("comment") ?? "";
                dataRow[dataTable.Columns[2]] = path;
                int color = BelbeNix.Common.Utils.getInt((string)ele.Attribute("color"));
                dataRow[dataTable.Columns[3]] = color;
                dataTable.Rows.Add(dataRow);

                gridWatchlist.Refresh();
                gridWatchlist.Update();

                string symbol = getSymbol();
                // Makes the new row current when settings remembers this path for the symbol; the
                // new row is taken to be the last grid row.
                if(settings.ContainsKey(symbol) && path.Equals(settings[symbol]))
                {
                    gridWatchlist.CurrentCell = gridWatchlist.Rows[gridWatchlist.Rows.Count - 1].Cells[1];
                }

                // Colours the comment cell at once; CellFormatting sets the colour again on each
                // paint.
                if (color >= 0 && color < AppRoot.Root.ColorList.Count)
                {
                    gridWatchlist.Rows[dataTable.Rows.Count-1].Cells[1].Style.BackColor = Color.FromArgb((int)AppRoot.Root.ColorList[color]);
                }
            }
			catch(Exception exc)
			{
                exc.ToString();
			}
        }

		public string getSymbol()
		{
            // The symbol is carried in the first column's name: "WatchList Name" is removed and
            // everything from " in " onward is cut, so a column named ABC in 3 gives ABC.
            string txt = "";
            if (dataTable.Columns.Count > 0)
            {
                txt = dataTable.Columns[0].ColumnName;
            }

            string symbol = "";
            symbol = txt.Replace("WatchList Name", "");
            if(symbol.IndexOf(" in ")>-1)
            {
                symbol = symbol.Substring(0, symbol.IndexOf(" in "));
            }
            return symbol;
        }

		public void setName(string txt)
		{
            dataTable.Columns[0].ColumnName = txt;
            // Mono's grid keeps the old name on its bound column, so that column (and the header
            // click's record of it) is renamed with the table's: its header shows the new count
            // and a click on it sorts by it.
            if (gridWatchlist.Columns.Count > 0)
            {
                if (currentSortColumn == gridWatchlist.Columns[0].Name)
                    currentSortColumn = txt;
                gridWatchlist.Columns[0].Name = txt;
                gridWatchlist.Columns[0].DataPropertyName = txt;
            }
		}

		public void Clear()
		{
			try
			{
                // Keeps the sort column index and order across the rebind. With no sorted column
                // the index falls back to column 0, and SortOrder.None sorts Ascending.
                int sortColIndex = 0;
                if(gridWatchlist.SortedColumn != null)
                {
                    sortColIndex = gridWatchlist.SortedColumn.Index;
                }
                SortOrder sortOrder = gridWatchlist.SortOrder;

                // The grid is unbound first because a bound DataGridView does not allow
                // Rows.Clear.
                gridWatchlist.DataSource = null;
                gridWatchlist.Rows.Clear();

                dataTable.Clear();
                gridWatchlist.DataSource = dataTable;
                gridWatchlist.Sort(gridWatchlist.Columns[sortColIndex], sortOrder == SortOrder.Descending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending);
            }
            catch (Exception e)
			{
                e.ToString();
            }
		}

		public void clearGridSelection()
		{
            gridWatchlist.ClearSelection();
        }

        #region ConfigFile

        string _configPath = "";
        public string ConfigFilePath
        {
            get
            {
                // Resolved once to watchlistReportWindows.dat in the application base directory,
                // then cached.
                if (_configPath.Length == 0)
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory + "watchlistReportWindows.dat";
                    _configPath = path;
                }
                return _configPath;
            }
        }
        /// <summary>
        /// Maps each symbol to the path of its last chosen watchlist, plus the Col_0_Width entry
        /// that holds the first column's width as text.
        /// </summary>
        Dictionary<string, string> settings = new Dictionary<string, string>();

        public void writeConfig()
        {
            string path = ConfigFilePath;

            // Written indented with type names enabled; the whole dictionary is rewritten on every
            // call.
            var outPut = Newtonsoft.Json.JsonConvert.SerializeObject(settings, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple });

            File.WriteAllText(path, outPut);
        }

        public void readConfigFile()
        {
            string path = ConfigFilePath;

            if (File.Exists(path))
            {
                FileInfo file = new FileInfo(path);

                string json = File.ReadAllText(path);

                settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                // A file holding null gives an empty dictionary.
                if (settings == null)
                {
                    settings = new Dictionary<string, string>();
                }

                if(settings.ContainsKey(col0WidthName))
                {
                    int tempInt = BelbeNix.Common.Utils.getInt(settings[col0WidthName]);
                    // Only a positive saved width replaces the default 140.
                    if (tempInt > 0)
                    {
                        col0_Width = tempInt;
                    }
                }
            }
        }

        public void updateSettings(string symbol, string path)
        {
            // Adds or replaces the entry, then writes the whole file at once, so every call costs
            // a file write.
            if (settings.ContainsKey(symbol))
            {
                settings[symbol] = path;
            }
            else
            {
                settings.Add(symbol, path);
            }
            writeConfig();
        }
        #endregion ConfigFile
    }
}
