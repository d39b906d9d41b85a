// Stands in for the Xceed Grid cells: Cell, DataCell, ColumnManagerCell, SummaryCell and the
// CellList collection of a row.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
    public delegate void CellValidationErrorEventHandler(object sender, CellValidationErrorEventArgs e);

    public class CellValidationErrorEventArgs : EventArgs
    {
    }

    public class Cell
    {
        private object value;

        public string FieldName { get; private set; }
        public Row ParentRow { get; internal set; }
        public Color ForeColor { get; set; }
        private string formatSpecifier;

        /// <summary>
        /// The cell's own format, or else its column's.
        /// </summary>
        public string FormatSpecifier
        {
            get { return string.IsNullOrEmpty(formatSpecifier) && Column != null ? Column.FormatSpecifier : formatSpecifier; }
            set { formatSpecifier = value; }
        }
        public string NullText { get; set; }
        public bool ReadOnly { get; set; }
        public bool Visible { get; set; } = true;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public string AccessibleName { get; set; }

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event MouseEventHandler MouseDown;

        public void Initialize(string fieldName)
        {
            FieldName = fieldName;
        }

        public virtual object Value
        {
            get { return value; }
            set
            {
                this.value = ToColumnType(value);
                if (ParentRow != null)
                {
                    ParentRow.Changed();
                }
            }
        }

        internal Column Column
        {
            get
            {
                GridControl grid = ParentRow == null ? null : ParentRow.Grid;
                return grid == null ? null : grid.Columns[FieldName];
            }
        }

        /// <summary>
        /// Values are held in the column's data type, as a typed grid column does.
        /// </summary>
        private object ToColumnType(object v)
        {
            Column column = Column;
            if (v == null || column == null || column.DataType == null || column.DataType.IsInstanceOfType(v) || !(v is IConvertible))
            {
                return v;
            }
            try
            {
                return Convert.ChangeType(v, column.DataType);
            }
            catch (Exception)
            {
                return v;
            }
        }

        internal virtual string Text
        {
            get
            {
                object v = Value;
                if (v == null)
                {
                    return NullText ?? "";
                }
                return string.IsNullOrEmpty(FormatSpecifier) ? v.ToString() : string.Format("{0:" + FormatSpecifier + "}", v);
            }
        }

        internal Cell Clone(Row parent)
        {
            Cell cell = (Cell)MemberwiseClone();
            cell.ParentRow = parent;
            return cell;
        }

        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
        internal void RaiseDoubleClick() { DoubleClick?.Invoke(this, EventArgs.Empty); }
        internal void RaiseMouseEnter() { MouseEnter?.Invoke(this, EventArgs.Empty); }
        internal void RaiseMouseLeave() { MouseLeave?.Invoke(this, EventArgs.Empty); }
        internal void RaiseMouseDown(MouseEventArgs e) { MouseDown?.Invoke(this, e); }
    }

    public class DataCell : Cell
    {
        /// <summary>
        /// Declared but never raised in this stub; the Xceed data cell raises it when a value fails
        /// validation.
        /// </summary>
        public event CellValidationErrorEventHandler ValidationError;
    }

    /// <summary>
    /// A header cell: its value is the column's title.
    /// </summary>
    public class ColumnManagerCell : Cell
    {
        public override object Value
        {
            get
            {
                Column column = Column;
                return column == null ? FieldName : (column.Title ?? column.FieldName);
            }
            set { }
        }
    }

    /// <summary>
    /// A footer cell: its value is the statistic over the data rows its summary row covers.
    /// </summary>
    public class SummaryCell : Cell
    {
        public StatFunction StatFunction { get; set; }
        public string StatFieldName { get; set; }
        public Type ResultDataType { get; set; }

        public override object Value
        {
            get
            {
                SummaryRow row = ParentRow as SummaryRow;
                // Only Sum is computed in this stub and any other statistic gives null, whereas
                // the Xceed summary cell also computes its other statistics, such as count and
                // average.
                if (StatFunction != StatFunction.Sum || row == null || row.StatRows == null)
                {
                    return null;
                }
                string statField = string.IsNullOrEmpty(StatFieldName) ? FieldName : StatFieldName;
                decimal sum = 0;
                foreach (DataRow dataRow in row.StatRows)
                {
                    Cell cell = dataRow.Cells[statField];
                    if (cell != null && cell.Value != null)
                    {
                        sum += Convert.ToDecimal(cell.Value);
                    }
                }
                Column column = Column;
                Type type = ResultDataType ?? (column != null && column.DataType != null ? column.DataType : typeof(decimal));
                return Convert.ChangeType(sum, type);
            }
            set { }
        }
    }
}

namespace Xceed.Grid.Collections
{
    /// <summary>
    /// The cells of one row; adding a cell makes the row its parent.
    /// </summary>
    public class CellList : Collection<Cell>
    {
        private readonly Row owner;

        internal CellList(Row owner)
        {
            this.owner = owner;
        }

        public Cell this[string fieldName]
        {
            get
            {
                foreach (Cell cell in this)
                {
                    if (cell.FieldName == fieldName)
                    {
                        return cell;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Cell item)
        {
            item.ParentRow = owner;
            base.InsertItem(index, item);
        }
    }
}
