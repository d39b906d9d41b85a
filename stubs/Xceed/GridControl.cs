// Stands in for the Xceed GridControl: a Windows Forms control that draws its fixed header rows,
// the data rows (sorted, and grouped by the first group template) and its fixed footer rows,
// and passes mouse clicks to the cells and rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Xceed.Grid.Reporting;

namespace Xceed.Grid
{
    public class GridControl : Control, System.ComponentModel.ISupportInitialize
    {
        private Row currentRow;
        private DataRow dataRowTemplate;
        private BorderStyle borderStyle;
        private List<Row> bodyRows;
        private readonly Dictionary<object, List<Row>> groupRowCache = new Dictionary<object, List<Row>>();
        private readonly VScrollBar scrollBar = new VScrollBar();
        private Cell hoverCell;

        public GridControl()
        {
            Columns = new ColumnList(this);
            DataRows = new DataRowList(this);
            FixedHeaderRows = new RowList(this);
            FixedFooterRows = new RowList(this);
            GroupTemplates = new List<Group>();
            SortedColumns = new List<Column>();
            ReportSettings = new ReportSettings();
            RowSelectorPane = new RowSelector();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            scrollBar.Dock = DockStyle.Right;
            scrollBar.ValueChanged += delegate { Invalidate(); };
            Controls.Add(scrollBar);
        }

        public ColumnList Columns { get; private set; }
        public DataRowList DataRows { get; private set; }
        public RowList FixedHeaderRows { get; private set; }
        public RowList FixedFooterRows { get; private set; }
        public List<Group> GroupTemplates { get; private set; }
        public List<Column> SortedColumns { get; private set; }
        public ReportSettings ReportSettings { get; private set; }
        public RowSelector RowSelectorPane { get; private set; }
        public Cell CurrentCell { get; private set; }
        public bool AllowCellNavigation { get; set; }
        public DashStyle GridLineStyle { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public bool ReadOnly { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public bool ShowTreeLines { get; set; }
        public Xceed.UI.UIStyle UIStyle { get; set; }
        public bool WordWrap { get; set; }

        public event EventHandler CurrentRowChanged;

        public BorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; Invalidate(); }
        }

        public DataRow DataRowTemplate
        {
            get { return dataRowTemplate; }
            set { dataRowTemplate = value; value.Grid = this; }
        }

        public Row CurrentRow
        {
            get { return currentRow; }
            set
            {
                if (currentRow != value)
                {
                    currentRow = value;
                    if (value == null || CurrentCell == null || CurrentCell.ParentRow != value)
                    {
                        CurrentCell = null;
                    }
                    Invalidate();
                    CurrentRowChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (Row row in FixedHeaderRows.Concat(FixedFooterRows).Concat(GroupTemplates.SelectMany(g => g.HeaderRows.Concat(g.FooterRows))))
            {
                AddMissingCells(row);
            }
            if (dataRowTemplate != null)
            {
                AddMissingCells(dataRowTemplate);
            }
            RowsChanged();
        }

        /// <summary>
        /// A row gets a cell of its kind for every column it declares none for.
        /// </summary>
        internal void AddMissingCells(Row row)
        {
            foreach (Column column in Columns)
            {
                if (column.FieldName != null && row.Cells[column.FieldName] == null && !(row is GroupManagerRow))
                {
                    Cell cell = row is SummaryRow ? new SummaryCell() : row is ColumnManagerRow ? new ColumnManagerCell() : (Cell)new DataCell();
                    cell.Initialize(column.FieldName);
                    row.Cells.Add(cell);
                }
            }
        }

        internal void RowsChanged()
        {
            bodyRows = null;
            Invalidate();
        }

        internal void RowRemoved(DataRow row)
        {
            if (row == null || row == currentRow)
            {
                CurrentRow = null;
            }
            RowsChanged();
        }

        internal List<Column> VisibleColumns
        {
            get { return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); }
        }

        /// <summary>
        /// Orders the data rows by the sorted columns, then by every other column given a direction.
        /// </summary>
        internal void Sort()
        {
            List<Column> keys = new List<Column>(SortedColumns);
            keys.AddRange(Columns.Where(c => c.SortDirection != SortDirection.None && !keys.Contains(c)));
            if (keys.Count > 0)
            {
                List<DataRow> rows = DataRows.ToList();
                Dictionary<DataRow, int> position = new Dictionary<DataRow, int>();
                for (int i = 0; i < rows.Count; i++)
                {
                    position[rows[i]] = i;
                }
                rows.Sort(delegate (DataRow a, DataRow b)
                {
                    foreach (Column key in keys)
                    {
                        int result = CompareValues(CellValue(a, key.FieldName), CellValue(b, key.FieldName));
                        if (result != 0)
                        {
                            return key.SortDirection == SortDirection.Descending ? -result : result;
                        }
                    }
                    return position[a].CompareTo(position[b]);
                });
                DataRows.Reorder(rows);
            }
            RowsChanged();
        }

        private static object CellValue(Row row, string fieldName)
        {
            Cell cell = row.Cells[fieldName];
            return cell == null ? null : cell.Value;
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (a.GetType() == b.GetType() && a is IComparable)
            {
                return ((IComparable)a).CompareTo(b);
            }
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// The scrolling rows: the visible data rows, or with a group template, for each group
        /// value its header rows, its data rows and its footer rows.
        /// </summary>
        internal List<Row> BodyRows
        {
            get
            {
                if (bodyRows != null)
                {
                    return bodyRows;
                }
                bodyRows = new List<Row>();
                // Only the first group template takes effect in this stub, while Xceed Grid nests
                // one group level for each group template.
                Group group = GroupTemplates.Count > 0 ? GroupTemplates[0] : null;
                if (group == null)
                {
                    bodyRows.AddRange(DataRows.Where(r => r.Visible));
                    return bodyRows;
                }
                Column groupColumn = Columns[group.GroupBy];
                string title = groupColumn == null ? group.GroupBy : (groupColumn.Title ?? groupColumn.FieldName);
                foreach (var byValue in DataRows.GroupBy(r => CellValue(r, group.GroupBy) ?? DBNull.Value).OrderBy(g => g.Key is DBNull ? null : g.Key, Comparer<object>.Create(CompareValues)))
                {
                    List<DataRow> rows = byValue.ToList();
                    List<Row> groupRows;
                    if (!groupRowCache.TryGetValue(byValue.Key, out groupRows))
                    {
                        groupRows = group.HeaderRows.Concat(group.FooterRows).Select(r => r.Clone(this)).ToList();
                        groupRowCache[byValue.Key] = groupRows;
                    }
                    for (int i = 0; i < groupRows.Count; i++)
                    {
                        if (groupRows[i] is GroupManagerRow)
                        {
                            ((GroupManagerRow)groupRows[i]).Title = title + ": " + byValue.Key;
                        }
                        if (groupRows[i] is SummaryRow)
                        {
                            ((SummaryRow)groupRows[i]).StatRows = rows;
                        }
                        if (i == group.HeaderRows.Count)
                        {
                            bodyRows.AddRange(rows.Where(r => r.Visible));
                        }
                        if (groupRows[i].Visible)
                        {
                            bodyRows.Add(groupRows[i]);
                        }
                    }
                    if (groupRows.Count == group.HeaderRows.Count)
                    {
                        bodyRows.AddRange(rows.Where(r => r.Visible));
                    }
                }
                return bodyRows;
            }
        }

        private int RowHeight
        {
            get { return Font.Height + 4; }
        }

        /// <summary>
        /// Every row on screen with its top edge: fixed headers, the scrolled body, fixed footers.
        /// </summary>
        private List<KeyValuePair<Row, int>> Layout()
        {
            List<KeyValuePair<Row, int>> layout = new List<KeyValuePair<Row, int>>();
            int h = RowHeight;
            int top = 0;
            foreach (Row row in FixedHeaderRows.Where(r => r.Visible))
            {
                layout.Add(new KeyValuePair<Row, int>(row, top));
                top += h;
            }
            List<Row> footers = FixedFooterRows.Where(r => r.Visible).ToList();
            int bottom = ClientSize.Height - footers.Count * h;
            List<Row> body = BodyRows;
            int fits = Math.Max(1, (bottom - top) / h);
            scrollBar.Maximum = Math.Max(0, body.Count - 1);
            scrollBar.LargeChange = fits;
            scrollBar.Visible = body.Count > fits;
            int first = scrollBar.Visible ? Math.Min(scrollBar.Value, Math.Max(0, body.Count - fits)) : 0;
            for (int i = first; i < body.Count && top + h <= bottom; i++)
            {
                layout.Add(new KeyValuePair<Row, int>(body[i], top));
                top += h;
            }
            foreach (Row row in footers)
            {
                layout.Add(new KeyValuePair<Row, int>(row, bottom));
                bottom += h;
            }
            return layout;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            List<Column> columns = VisibleColumns;
            using (Pen linePen = new Pen(SystemColors.ControlDark) { DashStyle = GridLineStyle })
            {
                foreach (KeyValuePair<Row, int> item in Layout())
                {
                    DrawRow(g, item.Key, item.Value, columns, linePen);
                }
            }
            if (BorderStyle != BorderStyle.None)
            {
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDarkDark, ButtonBorderStyle.Solid);
            }
        }

        private void DrawRow(Graphics g, Row row, int top, List<Column> columns, Pen linePen)
        {
            int h = RowHeight;
            int width = ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0);
            Rectangle bounds = new Rectangle(0, top, width, h);
            bool selected = row == currentRow || row.IsSelected;
            Color back = selected ? SystemColors.Highlight : row is ColumnManagerRow || row is GroupManagerRow ? SystemColors.Control : row.BackColor.IsEmpty ? BackColor : row.BackColor;
            Font font = row.Font ?? Font;
            using (Brush brush = new SolidBrush(back))
            {
                g.FillRectangle(brush, bounds);
            }
            if (row is GroupManagerRow)
            {
                DrawText(g, ((GroupManagerRow)row).Title, font, selected ? SystemColors.HighlightText : ForeColor, bounds, HorizontalAlignment.Left);
                g.DrawLine(linePen, 0, top + h - 1, width, top + h - 1);
                return;
            }
            int left = 0;
            bool textDrawn = false;
            foreach (Column column in columns)
            {
                Rectangle cellBounds = new Rectangle(left, top, column.Width, h);
                Cell cell = row.Cells[column.FieldName];
                string text = cell == null ? "" : cell.Text;
                if (row is SummaryRow && !textDrawn && (cell == null || cell.Value == null))
                {
                    text = ((SummaryRow)row).TextFormat ?? "";
                }
                textDrawn = true;
                Color fore = selected ? SystemColors.HighlightText : cell != null && !cell.ForeColor.IsEmpty ? cell.ForeColor : row.ForeColor.IsEmpty ? ForeColor : row.ForeColor;
                HorizontalAlignment alignment = row is ColumnManagerRow ? column.HorizontalAlignment : cell != null && cell.HorizontalAlignment != HorizontalAlignment.Default ? cell.HorizontalAlignment : row.HorizontalAlignment;
                DrawText(g, text, font, fore, cellBounds, alignment);
                g.DrawLine(linePen, left + column.Width - 1, top, left + column.Width - 1, top + h);
                left += column.Width;
            }
            g.DrawLine(linePen, 0, top + h - 1, width, top + h - 1);
        }

        private static void DrawText(Graphics g, string text, Font font, Color color, Rectangle bounds, HorizontalAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
            flags |= alignment == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : alignment == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            bounds.Inflate(-2, 0);
            TextRenderer.DrawText(g, text, font, bounds, color, flags);
        }

        /// <summary>
        /// The row and cell under a point of the control.
        /// </summary>
        private Row HitTest(Point point, out Cell cell)
        {
            cell = null;
            foreach (KeyValuePair<Row, int> item in Layout())
            {
                if (point.Y >= item.Value && point.Y < item.Value + RowHeight)
                {
                    int left = 0;
                    foreach (Column column in VisibleColumns)
                    {
                        if (point.X >= left && point.X < left + column.Width)
                        {
                            cell = item.Key.Cells[column.FieldName];
                            break;
                        }
                        left += column.Width;
                    }
                    return item.Key;
                }
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Cell cell;
            Row row = HitTest(e.Location, out cell);
            if (row == null)
            {
                return;
            }
            if (row.CanBeCurrent && !(row is ColumnManagerRow))
            {
                CurrentRow = row;
                CurrentCell = cell;
            }
            if (cell != null)
            {
                cell.RaiseMouseDown(e);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Cell cell;
            Row row = HitTest(e.Location, out cell);
            if (row is ColumnManagerRow && cell != null)
            {
                SortBy(Columns[cell.FieldName]);
            }
            if (cell != null)
            {
                cell.RaiseClick();
            }
            if (row != null)
            {
                row.RaiseClick();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Cell cell;
            Row row = HitTest(e.Location, out cell);
            if (cell != null)
            {
                cell.RaiseDoubleClick();
            }
            if (row != null)
            {
                row.RaiseDoubleClick();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cell cell;
            HitTest(e.Location, out cell);
            SetHoverCell(cell);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHoverCell(null);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (scrollBar.Visible)
            {
                int value = scrollBar.Value - Math.Sign(e.Delta) * 3;
                scrollBar.Value = Math.Max(0, Math.Min(value, scrollBar.Maximum - scrollBar.LargeChange + 1));
            }
        }

        private void SetHoverCell(Cell cell)
        {
            if (cell != hoverCell)
            {
                if (hoverCell != null)
                {
                    hoverCell.RaiseMouseLeave();
                }
                hoverCell = cell;
                if (cell != null)
                {
                    cell.RaiseMouseEnter();
                }
            }
        }

        /// <summary>
        /// A click on a header sorts by that column alone, ascending first, then flipping.
        /// </summary>
        private void SortBy(Column column)
        {
            if (column == null || !column.CanBeSorted)
            {
                return;
            }
            SortDirection direction = column.SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
            foreach (Column other in Columns)
            {
                other.SortDirection = SortDirection.None;
            }
            column.SortDirection = direction;
            SortedColumns.Clear();
            SortedColumns.Add(column);
            Sort();
        }
    }
}
