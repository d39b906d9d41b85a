/*
 * Extends DataGridView so that row selection, keyboard navigation, drag start and sort display are
 * handled by the control itself. Mouse presses, mouse releases and navigation keys all go to
 * SelectRow, which stores _currentActiveRow, raises ActiveRowChanged and applies a Ctrl toggle, a
 * Shift range from the _lastClickRow anchor or a single selection. A left press records its point;
 * once the mouse moves far enough, CanDragData and GetDragData handlers decide on a copy drag and
 * fill it. A header click on an IList-bound grid saves the selected items so OnSorted can reselect
 * them. It also restores layout and sort from DataGridViewInfo and exports cells as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Collections.ObjectModel;
using BelbeNix.Common;




namespace BelbeNix.Controls
{
    /// <summary>
    /// Raised when a drag starts so a handler can fill the supplied data object.
    /// </summary>
    public delegate void GetDragDataEventHandler(object sender, GetDragDataEventArgs args);
    /// <summary>
    /// Raised before a drag starts; the flag begins false, so a handler must set CanDragData to
    /// true to allow the drag.
    /// </summary>
    public delegate void CanDragDataEventHaldler(object sender, CanDragDataEventArgs args);


    public class DataGridViewEx : DataGridView
    {
        public event MouseEventHandler MouseDownEx;
        public event EventHandler ActiveRowChanged;
        public event GetDragDataEventHandler GetDragData;
        public event CanDragDataEventHaldler CanDragData;

        /// <summary>
        /// Selection colours for the focused state. OnGotFocus and OnLostFocus swap the default
        /// cell style between this pair and the inactive pair, so an unfocused grid shows its
        /// selection in the control colour.
        /// </summary>
        static Color SelectionBackColor = Color.FromKnownColor(KnownColor.Highlight);
        static Color SelectionForeColor = Color.White;
        static Color InActiveSelectionBackColor = Color.FromKnownColor(KnownColor.Control);
        static Color InActiveSelectionForeColor = Color.FromKnownColor(KnownColor.WindowText);

        /// <summary>
        /// Row last requested through SelectRow; -1 means none. It is stored before SelectRow
        /// checks the row count and clamps, and it is the base for the arrow, page and drag logic.
        /// </summary>
        private int _currentActiveRow = -1;
        /// <summary>
        /// Anchor for Shift range selection. Every SelectRow call made without Shift updates it,
        /// and it is reset to -1 when the data source changes, so a range then starts at row 0.
        /// </summary>
        private int _lastClickRow = -1;
        /// <summary>
        /// Bound item of the current row, saved on a header press and used by OnSorted to put the
        /// current cell back.
        /// </summary>
        private object _currentCellObject;
        /// <summary>
        /// Row limit for End and PageDown. At -1 only RowCount bounds them; otherwise the target is
        /// capped at MaxRows - 1.
        /// </summary>
        private int MaxRows = -1;
        /// <summary>
        /// Bound items of the rows that were selected when a header was pressed; each is located
        /// again with IndexOf after the sort.
        /// </summary>
        ArrayList _selectedObjList = new ArrayList();
        Point _dragStart = Point.Empty;
        /// <summary>
        /// Active row at the time of the left press. The value -1 (the reset value, or no active
        /// row yet) keeps OnMouseMove from starting a drag.
        /// </summary>
        int _dragStartRow = -1;
        /// <summary>
        /// Set once the pointer passes the drag threshold during a press, whether or not a drag
        /// then happens. It stops repeated drag attempts within one press and tells OnMouseUp not
        /// to collapse the selection.
        /// </summary>
        bool _dragArmed;

        public DataGridViewEx() : base() {}

        private bool HasMultiSelection { get { return this.SelectedRows.Count > 1; } }

        

        public void RestoreGridInfo(DataGridViewInfo gridInfo)
        {
            // Without an explicit option, both column layout and sort are restored.
            RestoreOption option = RestoreOption.ColumnInfo | RestoreOption.SortInfo;
            RestoreGridInfo(gridInfo, option);
        }
        public void RestoreGridInfo(DataGridViewInfo gridInfo, RestoreOption option)
        {
            if (gridInfo == null) return;
            List<ColumnInfo> colInfo = gridInfo.ColumnInfoCollection;
            if ((option & RestoreOption.ColumnInfo) == RestoreOption.ColumnInfo && colInfo != null)
            {
                foreach (ColumnInfo col in colInfo)
                {
                    // Order becomes a DisplayIndex, so values at or past the column count are
                    // skipped, and a saved column that no longer exists is skipped when FindColumn
                    // returns null. Entries apply in list order, and each DisplayIndex assignment
                    // shifts the other columns.
                    if (col.Order < Columns.Count)
                    {
                        DataGridViewColumn c = FindColumn(col.Name);
                        if (c != null)
                        {
                            c.DisplayIndex = col.Order;
                            c.Width = col.Width;
                        }
                    }
                }
            }
            // Sort is restored only when a column name was saved and the order is not None; Sort
            // then reorders the rows and raises OnSorted.
            if ((option & RestoreOption.SortInfo) == RestoreOption.SortInfo && gridInfo.SortedColumn != "" && gridInfo.SortOrder != SortOrder.None)
            {
                DataGridViewColumn c = FindColumn(gridInfo.SortedColumn);
                if (c != null)
                {
                    ListSortDirection dir = gridInfo.SortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    Sort(c, dir);
                }
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive Name. Null or blank names return null, and so
        /// does a name that matches no column.
        /// </summary>
        public DataGridViewColumn FindColumn(string columnName)
        {
            if (columnName == null || columnName.Trim().Length == 0) return null;

            int ind = -1;
            bool found = false;
            foreach (DataGridViewColumn column in Columns)
            {
                ind++;
                if (column.Name == columnName)
                {
                    found = true;
                    break;
                }
            }

            if (ind == -1 || !found) return null;

            return Columns[ind];
        }
        /// <summary>
        /// Returns the columns in on-screen order by placing each one at its DisplayIndex slot.
        /// DisplayIndex values run from 0 to Count-1 without repeats, so every slot is filled; a
        /// column with DisplayIndex 0 comes first even if it is last in Columns.
        /// </summary>
        public List<DataGridViewColumn> GetOrderedColumnCollection()
        {
            DataGridViewColumn[] arr = new DataGridViewColumn[Columns.Count];
            foreach (DataGridViewColumn column in Columns)
            {
                arr[column.DisplayIndex] = column;
            }

            List<DataGridViewColumn> list = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn col in arr)
            {
                list.Add(col);
            }

            return list;
        }
        
        #region Mouse Operation

        /// <summary>
        /// Only left and right presses get custom selection. MouseDownEx is raised afterwards for
        /// every button, so listeners see the selection already updated.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                OnLeftMouseDown(e);
            else if (e.Button == MouseButtons.Right)
                OnRightMouseDown(e);

            if (MouseDownEx != null)
                this.MouseDownEx(this, e);
        }
      
        private void OnLeftMouseDown(MouseEventArgs e)
        {
            // Recorded for every left press, header presses included, as the origin for the drag
            // threshold.
            _dragStart = new Point(e.X, e.Y);
            
            DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);

            // Only presses outside cells reach the base handler, so headers still sort and resize,
            // while presses on cells bypass the built-in selection entirely.
            if (hti.Type != DataGridViewHitTestType.Cell)
            {
                base.OnMouseDown(e);
                return;
            }
            
            _dragArmed = false;
            // The drag is tied to the row that was active before this press, so with no active row
            // yet the first press cannot start a drag.
            _dragStartRow = _currentActiveRow;


            // A plain press on a row that is already part of a multi-selection keeps the
            // selection, so the group can be dragged; OnMouseUp collapses it to that row if no
            // drag was tried. A press with exactly Ctrl or exactly Shift always goes to SelectRow.
            if (!Rows[hti.RowIndex].Selected || !HasMultiSelection || ModifierKeys == Keys.Control || ModifierKeys == Keys.Shift) 
                SelectRow(hti.RowIndex);             
        }

        private void OnRightMouseDown(MouseEventArgs e)
        {
            DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);

            if (hti.Type != DataGridViewHitTestType.Cell)
            {
                base.OnMouseDown(e);
                return;
            }

            // A right press inside the selection leaves it intact, for example for a context menu
            // acting on all selected rows, while a press outside it selects that row.
            if (!Rows[hti.RowIndex].Selected)
                SelectRow(hti.RowIndex);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Helpers.CanStartDrag decides from the press point and the current position whether
            // the movement is large enough to start a drag.
            if (!_dragArmed && _dragStartRow != -1  &&  Helpers.CanStartDrag(_dragStart, e.X, e.Y))
            {

                // Without a CanDragData subscriber no drag is attempted, but the press is still
                // marked as armed.
                if (CanDragData != null)
                {
                    bool canDragData = false;
                    OnCanDragData(ref canDragData);
                    if (canDragData)
                    {
                        DataObject dataObj = new DataObject();
                        OnGetDragData(dataObj);
                        // DoDragDrop blocks until the drop finishes, and only Copy is offered.
                        DoDragDrop(dataObj, DragDropEffects.Copy);
                    }
                }

                _dragArmed = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Whether a drag was tried is read before the state is reset, so only a left release
            // without a drag collapses a multi-selection to the clicked row.
            bool dragTried = _dragArmed;
            _dragArmed = false;
            _dragStartRow = -1;
            _dragStart = Point.Empty;
            
            if (e.Button == MouseButtons.Left && !dragTried)
            {

                DataGridView.HitTestInfo hti = HitTest(e.X, e.Y);
                // Completes the deferred case from OnLeftMouseDown: a plain click released on a
                // row inside a multi-selection now reduces the selection to that row.
                if (hti.Type == DataGridViewHitTestType.Cell &&  
                    Rows[hti.RowIndex].Selected && HasMultiSelection && 
                    ModifierKeys != Keys.Control && ModifierKeys != Keys.Shift)
                    SelectRow(hti.RowIndex);
            }
            
            base.OnMouseUp(e);
        } 
        #endregion

        /// <summary>
        /// Override KeyDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With Ctrl held, navigation first clears the selection; SelectRow then toggles the
            // target row on, so only that row ends up selected.
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right
                || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown)
            {
                if (ModifierKeys == Keys.Control)
                    ClearSelection();
            }

            
            // Right and Left move between rows just like Down and Up, and both wrap at the ends.
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
            {
                SelectNextRow(true);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
            {
                SelectPrevRow(true);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Home)
            {
                SelectRow(0);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.End)
            {
                // On an empty grid End calls SelectRow(-1), which clears the selection.
                if (MaxRows == -1)
                    SelectRow(RowCount - 1);
                else
                    SelectRow(Math.Min(MaxRows - 1, RowCount - 1));

                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                // Moves one screen up: active row 10 with 15 fully shown rows gives max(0, -5) =
                // 0.
                SelectRow(System.Math.Max(0, _currentActiveRow - DisplayedRowCount(false)));
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                // For 20 rows, active row 10 and 15 shown rows this gives min(19, 25) = 19; with
                // MaxRows 12 the result is min(11, 19) = 11.
                if (MaxRows == -1)
                    SelectRow(Math.Min(RowCount-1, _currentActiveRow + DisplayedRowCount(false)));
                else
                    SelectRow(Math.Min(MaxRows - 1, Math.Min(RowCount - 1, _currentActiveRow + DisplayedRowCount(false))));
                e.Handled = true;
            }
            else
                 base.OnKeyDown(e);
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
        }

        /// <summary>
        /// Override CellMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {

            // RowIndex -1 marks a header press. The bound IList is indexed by row index, which
            // relies on the rows matching list order. The items themselves are saved because
            // sorting moves them to new rows.
            if (e.RowIndex == -1 && this.DataSource is IList && this.DataMember == "")
            {
                //Sorting is about to occur so save selected rows
                _selectedObjList.Clear();
                foreach (DataGridViewRow sr in this.SelectedRows)
                    _selectedObjList.Add(((IList) this.DataSource)[sr.Index]);

                if (CurrentRow != null)
                    _currentCellObject = ((IList)this.DataSource)[this.CurrentRow.Index];
            }

            base.OnCellMouseDown(e);
        }

        /// <summary>
        /// Override Sorted, to restore saved rows
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSorted(EventArgs e)
        {
            // Runs after the base sort, once the rows have their new order. Restoring happens only
            // if selected items were saved; a sort without a saved selection leaves everything to
            // the base control.
            base.OnSorted(e);
            if (this.DataSource is IList && _selectedObjList.Count > 0)
            {
                // The current cell is cleared first so it cannot keep pointing at a row that now
                // holds a different item.
                this.CurrentCell = null;
                IList ilist = this.DataSource as IList;

                if (_currentCellObject != null)
                {
                    // IndexOf uses the list's equality, and an item that is not found is skipped.
                    int currentIndex = ilist.IndexOf(_currentCellObject);
                    if (currentIndex != -1)
                    	this.CurrentCell = this.Rows[currentIndex].Cells[0];
                }
                	
                foreach (object ob in _selectedObjList)
                {
                    int i = ilist.IndexOf(ob);
                    if (i != -1)
                        this.Rows[i].Selected = true;
                }

                // Cleared so that a later sort started some other way does not reselect stale
                // items.
                _selectedObjList.Clear();
                _currentCellObject = null;
                
            }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);
            // Old row indexes mean nothing for new data, so the Shift anchor is dropped.
            _lastClickRow = -1;
        }

        private void OnGetDragData(IDataObject dataObj)
        {
            if (GetDragData != null)
            {
                GetDragData(this, new GetDragDataEventArgs(dataObj));
            }
        }
        /// <summary>
        /// ref carries the handler's decision back through the event args into the caller's flag;
        /// with no subscriber the flag stays as it was passed.
        /// </summary>
        private void OnCanDragData(ref bool canDragData)
        {
            if (CanDragData != null)
            {
                CanDragDataEventArgs args = new CanDragDataEventArgs(canDragData);
                CanDragData(this, args);
                canDragData = args.CanDragData;
            }
        }

        #region Row Selection Methods
        /// <summary>
        /// Select appropriate row
        /// </summary>
        /// <param name="row"></param>
        private void SelectRow(int row)
        {
            // The one-argument form always raises ActiveRowChanged.
            SelectRow(row, true);
        }
        /// <summary>
        /// Select appropriate row
        /// </summary>
        /// <param name="rowIndex">The row index starting at 0</param>
        private void SelectRow(int rowIndex, bool notify)
        {
            // Stored before the -1, empty-grid and range checks, so it keeps the requested value
            // even when nothing ends up selected.
            _currentActiveRow = rowIndex;
            if (rowIndex == -1)
            {
                ClearSelection();
                return;
            }

            if (RowCount == 0) return;

            // Clamped into 0..RowCount-1; for example, 25 on a 20-row grid selects row 19.
            rowIndex = Math.Max(0, Math.Min(RowCount - 1, rowIndex));

            // Errors raised while changing the selection or the current cell are swallowed, and
            // the anchor update and event below still run.
            try
            {

                if (ModifierKeys == Keys.Control)
                {
                    // Ctrl toggles only this row and leaves the others selected; the current cell
                    // does not move.
                    Rows[rowIndex].Selected = !Rows[rowIndex].Selected;
                }
                else if (ModifierKeys == Keys.Shift)
                {
                    // The current cell moves first, through the helper that keeps the selected
                    // rows, and only then is the selection replaced by the range.
                    SetCurrentCell(Rows[rowIndex].Cells[0]);
                    this.ClearSelection();
                    // The range runs between the anchor (row 0 when there is none) and the target,
                    // in either direction: with anchor 3, target 7 selects rows 3 to 7 and target
                    // 1 selects rows 1 to 3.
                    int p2 = _lastClickRow > -1 ? _lastClickRow : 0;

                    int start = Math.Min(p2, rowIndex);
                    int end = Math.Max(p2, rowIndex);

                    for (int i = start; i <= end; i++)
                        Rows[i].Selected = true;

                }
                else
                {
                    // Plain selection: only the target row stays selected, and it becomes the
                    // current row.
                    this.ClearSelection();
                    this.Rows[rowIndex].Selected = true;
                    SetCurrentCell(Rows[rowIndex].Cells[0]);
                }
            }
            catch { }

            // Shift keeps the anchor, so successive Shift presses all pivot around the same row.
            if (ModifierKeys != Keys.Shift)
                _lastClickRow = rowIndex;
            
            if (notify)
            {
                // Exceptions thrown by ActiveRowChanged handlers are swallowed as well.
                try
                {
                    OnActiveRowChanged(new EventArgs());
                }
                catch { }
            }
        }

        /// <summary>
        /// Selects and returns false if it is the last row
        /// </summary>
        /// <param name="loop">Whether to loop back to the top</param>
        /// <returns></returns>
        public bool SelectNextRow(bool loop)
        {
            // Returns whether another row follows the new one. With 3 rows, starting at row 1 it
            // selects row 2 and returns false; at row 2 with loop it selects row 0 and returns
            // true. From -1 it selects row 0, and at the last row without loop nothing moves and
            // it returns false.
            if (RowCount > 0)
            {
                if (_currentActiveRow < RowCount - 1)
                {
                    SelectRow(_currentActiveRow + 1);
                    return _currentActiveRow < RowCount - 1;
                }
                else if (loop && _currentActiveRow == RowCount - 1)
                {
                    SelectRow(0);
                    return _currentActiveRow < RowCount - 1;
                }
            }

            return false;
        }
        /// <summary>
        /// Selects and returns false if it is the first row
        /// </summary>
        /// <param name="loop">Whether to loop to the end</param>
        /// <returns></returns>
        public bool SelectPrevRow(bool loop)
        {
            // Returns true whenever it moved. At row 0 with loop it wraps to the last row, but
            // only when there are at least 2 rows; with no active row (-1) it does nothing.
            if (RowCount > 0 && _currentActiveRow > 0)
            {
                SelectRow(_currentActiveRow - 1);
                return true;
            }
            else if (loop && RowCount > 1 && _currentActiveRow == 0)
            {
                SelectRow(RowCount - 1);
                return true;
            }

            return false;
        }

        #endregion

       

        /// <summary>
        /// Set current cell, retaining selected rows
        /// </summary>
        /// <param name="cell"></param>
        private void SetCurrentCell(DataGridViewCell cell)
        {
            // Setting CurrentCell can change which rows are selected, so the selected indexes are
            // captured first and reapplied afterwards.
            Collection<int> oldSel = new Collection<int>();
            foreach (DataGridViewRow row in this.SelectedRows)
                oldSel.Add(row.Index);
            CurrentCell = cell;
            foreach (int i in oldSel)
            {
                this.Rows[i].Selected = true;
            }
        }

        protected virtual void OnActiveRowChanged(EventArgs e)
        {
            if (ActiveRowChanged != null)
                this.ActiveRowChanged(this, e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.DefaultCellStyle.SelectionBackColor = InActiveSelectionBackColor;
            this.DefaultCellStyle.SelectionForeColor = InActiveSelectionForeColor;
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.DefaultCellStyle.SelectionBackColor = SelectionBackColor;
            this.DefaultCellStyle.SelectionForeColor = SelectionForeColor;
        }

        /// <summary>
        /// Paint column header to display sort arrow
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Custom painting applies only to the header of the column the grid is sorted by; all
            // other cells paint normally.
            if (e.RowIndex == -1 && e.ColumnIndex >= 0 && SortOrder != SortOrder.None && SortedColumn == Columns[e.ColumnIndex])
            {
                e.PaintBackground(e.CellBounds, false);
                using (Brush br = new SolidBrush(GridColor))
                using (Brush br2 = new SolidBrush(ForeColor))
                using (Pen p = new Pen(br))
                {
                    // Draws the bottom and right border lines of the header in the grid colour.
                    e.Graphics.DrawLine(p, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
                    e.Graphics.DrawLine(p, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom);
                    if (e.Value != null)
                    {
                        using (StringFormat format = new StringFormat())
                        {
                            // Alignment is read from the enum name: any Left value such as
                            // MiddleLeft gives Near, any Right value gives Far, and Center values
                            // or NotSet give Center.
                            string alignment = this.Columns[e.ColumnIndex].HeaderCell.Style.Alignment.ToString().ToLower();
                            if (alignment.Contains("left")) format.Alignment = StringAlignment.Near;
                            else if (alignment.Contains("right")) format.Alignment = StringAlignment.Far;
                            else format.Alignment = StringAlignment.Center;

                            format.LineAlignment = StringAlignment.Center;
                            format.Trimming = StringTrimming.EllipsisCharacter;
                            format.FormatFlags = StringFormatFlags.NoWrap;
                            e.Graphics.DrawString((string)e.Value, e.CellStyle.Font, br2, e.CellBounds, format);
                        }
                    }
                    DrawSortArrow(e);
                    // Handled stops the base control from painting over this header.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Draw sort arrow at header cell
        /// </summary>
        /// <param name="e">cell paint event</param>
        private void DrawSortArrow(DataGridViewCellPaintingEventArgs e)
        {
            // Repeats the caller's check, so this method only ever draws on a sorted header.
            if (e.RowIndex != -1 || SortOrder == SortOrder.None)
                return;
            Graphics g = e.Graphics;
            // Size of sort arrow
            const int w = 8, h = 6;
            // Coordinate of left top corner
            int x = e.CellBounds.Right - w - 5;
            // The arrow box is 8 by 6, placed 5 pixels from the right edge and centred vertically:
            // a header from y 0 to 24 gives y = 12 - 3 = 9.
            int y = (e.CellBounds.Top + e.CellBounds.Bottom) / 2 - h / 2;

            switch (SortOrder)
            {
                case SortOrder.Ascending:
                    // Ascending draws a triangle with its apex at the top centre. The base and the
                    // right side use the light pen and the left side the dark pen, and each
                    // slanted side is drawn twice, one pixel apart, for thickness.
                    g.DrawLine(SystemPens.ControlLightLight, x + w - 1, y + h, x, y + h);
                    g.DrawLine(SystemPens.ControlLightLight, x + w / 2, y + 1, x + w - 1, y + h);
                    g.DrawLine(SystemPens.ControlLightLight, x + w / 2, y, x + w - 1, y + h - 1);

                    g.DrawLine(SystemPens.ControlDark, x + w / 2 - 1, y + 1, x, y + h);
                    g.DrawLine(SystemPens.ControlDark, x + w / 2 - 1, y, x, y + h - 1);
                    break;
                case SortOrder.Descending:
                    // Descending points down, with its apex at the bottom centre; the top edge and
                    // the left side are dark and the right side is light.
                    g.DrawLine(SystemPens.ControlLightLight, x + w / 2, y + h, x + w - 1, y + 1);
                    g.DrawLine(SystemPens.ControlLightLight, x + w / 2, y + h - 1, x + w - 1, y);

                    g.DrawLine(SystemPens.ControlDark, x + w / 2 - 1, y + h, x, y + 1);
                    g.DrawLine(SystemPens.ControlDark, x + w / 2 - 1, y + h - 1, x, y);
                    g.DrawLine(SystemPens.ControlDark, x + w - 1, y, x, y);
                    break;
            }
        }

        /// <summary>
        /// Builds a header line and then every row, or only the selected rows, in Rows order, with
        /// columns in Columns order rather than display order. Separators are commas or tabs, every
        /// value passes through StringUtils.CsvEncode either way, and each line, the last included,
        /// ends with CRLF.
        /// </summary>
        public string GetGridString(bool selectedOnly, bool useCSVFormat)
        {

            StringBuilder sb = new StringBuilder();
            
            bool first = true;
            
            foreach (DataGridViewColumn col in this.Columns)
            {
                if (first) first = false;
                else
                    if (useCSVFormat)
                        sb.Append(",");
                    else
                        sb.Append('\t');
                sb.Append(StringUtils.CsvEncode(col.HeaderText));
            }
            sb.Append("\r\n");
            
            int colCount = this.Columns.Count;
            for (int r = 0; r < this.Rows.Count; r++)
            {
                if (selectedOnly == false || this.Rows[r].Selected == true)
                {
                    first = true;
                    for (int i = 0; i < colCount; i++)
                    {
                        if (first) first = false;
                        else
                            if (useCSVFormat)
                                sb.Append(",");
                            else
                                sb.Append('\t');

                        object cell = this.Rows[r].Cells[i].Value;
			            // Doubles in text box columns are formatted with the column's
			            // DefaultCellStyle.Format, so a format such as N2 on that column shows in
			            // the output. Other values use ToString, and null becomes an empty string.
			            if (cell is double && this.Columns[i] is DataGridViewTextBoxColumn)
                            sb.Append(StringUtils.CsvEncode(((double)cell).ToString(((DataGridViewTextBoxColumn)this.Columns[i]).DefaultCellStyle.Format)));
                        else
                            sb.Append(StringUtils.CsvEncode(cell == null ? string.Empty : cell.ToString()));
                    }
                    sb.Append("\r\n");
                }
            }

            return sb.ToString();
        }


    }

    /// <summary>
    /// Carries the data object that a GetDragData handler fills before DoDragDrop.
    /// </summary>
    public class GetDragDataEventArgs : EventArgs
    {
        private IDataObject _dataObj;
        public IDataObject DataObj { get { return _dataObj; } }
        public GetDragDataEventArgs(IDataObject dataObj)
        {
            _dataObj = dataObj;
        }
    }

    /// <summary>
    /// Holds a mutable flag that a CanDragData handler sets to permit a drag; the grid reads it
    /// back after the event.
    /// </summary>
    public class CanDragDataEventArgs : EventArgs
    {
        private bool _canDragData;
        public bool CanDragData { get { return _canDragData; } set { _canDragData = value; } }
        public CanDragDataEventArgs(bool canDragData)
        {
            _canDragData = canDragData;
        }
    }


}
