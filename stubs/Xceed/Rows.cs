// Stands in for the Xceed Grid rows: Row, DataRow, ColumnManagerRow, SummaryRow, GroupManagerRow,
// the Group template and the row collections of the grid.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
    public class RowSelector
    {
        public bool Visible { get; set; } = true;
    }

    public class Row : System.ComponentModel.ISupportInitialize
    {
        private bool visible = true;
        private bool isSelected;

        public Row()
        {
            Cells = new CellList(this);
        }

        public CellList Cells { get; private set; }
        public GridControl Grid { get; internal set; }
        public RowSelector RowSelector { get; private set; } = new RowSelector();
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public bool CanBeCurrent { get; set; } = true;
        public bool CanBeSelected { get; set; } = true;
        public bool ReadOnly { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; Changed(); }
        }

        public event EventHandler Click;
        public event EventHandler DoubleClick;

        public void BeginInit() { }
        public void EndInit() { }

        internal void Changed()
        {
            if (Grid != null)
            {
                Grid.RowsChanged();
            }
        }

        internal Row Clone(GridControl grid)
        {
            Row row = (Row)MemberwiseClone();
            row.Grid = grid;
            row.isSelected = false;
            row.RowSelector = new RowSelector();
            row.Cells = new CellList(row);
            foreach (Cell cell in Cells)
            {
                row.Cells.Add(cell.Clone(row));
            }
            return row;
        }

        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
        internal void RaiseDoubleClick() { DoubleClick?.Invoke(this, EventArgs.Empty); }
    }

    public class DataRow : Row
    {
        /// <summary>
        /// Commits the row: the grid sorts it into place and redraws.
        /// </summary>
        public void EndEdit()
        {
            if (Grid != null)
            {
                Grid.Sort();
            }
        }
    }

    public class ColumnManagerRow : Row
    {
    }

    public class SummaryRow : Row
    {
        private IList<DataRow> groupRows;

        public string TextFormat { get; set; }

        /// <summary>
        /// The rows the statistics run over: a group's rows, otherwise all the grid's data rows.
        /// </summary>
        internal IList<DataRow> StatRows
        {
            get { return groupRows ?? (Grid == null ? null : Grid.DataRows); }
            set { groupRows = value; }
        }
    }

    public class GroupManagerRow : Row
    {
        public string Title { get; internal set; }
        public bool ShowTreeLine { get; set; }
    }

    /// <summary>
    /// Groups the data rows by the value of the GroupBy field, with these header and footer rows
    /// copied around each group.
    /// </summary>
    public class Group
    {
        public string GroupBy { get; set; }
        public List<Row> HeaderRows { get; private set; } = new List<Row>();
        public List<Row> FooterRows { get; private set; } = new List<Row>();
    }

    /// <summary>
    /// A row list of the grid (fixed header or footer rows).
    /// </summary>
    public class RowList : Collection<Row>
    {
        private readonly GridControl grid;

        internal RowList(GridControl grid)
        {
            this.grid = grid;
        }

        protected override void InsertItem(int index, Row item)
        {
            item.Grid = grid;
            base.InsertItem(index, item);
            grid.RowsChanged();
        }
    }

    public class DataRowList : Collection<DataRow>
    {
        private readonly GridControl grid;

        internal DataRowList(GridControl grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// Adds a row made from the grid's DataRowTemplate, its cells and their handlers copied.
        /// </summary>
        public DataRow AddNew()
        {
            DataRow row = grid.DataRowTemplate == null ? new DataRow() : (DataRow)grid.DataRowTemplate.Clone(grid);
            row.Grid = grid;
            grid.AddMissingCells(row);
            Add(row);
            return row;
        }

        internal void Reorder(List<DataRow> rows)
        {
            Items.Clear();
            foreach (DataRow row in rows)
            {
                Items.Add(row);
            }
        }

        protected override void InsertItem(int index, DataRow item)
        {
            item.Grid = grid;
            base.InsertItem(index, item);
            grid.RowsChanged();
        }

        protected override void RemoveItem(int index)
        {
            DataRow row = this[index];
            base.RemoveItem(index);
            grid.RowRemoved(row);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            grid.RowRemoved(null);
        }
    }
}
