// Stands in for the Xceed Grid column and the grid's column collection.
using System;
using System.Collections.ObjectModel;

namespace Xceed.Grid
{
    public class Column
    {
        public string FieldName { get; private set; }
        public Type DataType { get; private set; }
        public string Title { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
        public int Width { get; set; } = 75;
        public SortDirection SortDirection { get; set; }
        public bool CanBeSorted { get; set; } = true;
        public string FormatSpecifier { get; set; }
        public string NullText { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public void Initialize(string fieldName, Type dataType)
        {
            FieldName = fieldName;
            DataType = dataType;
        }
    }

    public class ColumnList : Collection<Column>
    {
        private readonly GridControl grid;

        internal ColumnList(GridControl grid)
        {
            this.grid = grid;
        }

        public Column this[string fieldName]
        {
            get
            {
                foreach (Column column in this)
                {
                    if (column.FieldName == fieldName)
                    {
                        return column;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Column item)
        {
            base.InsertItem(index, item);
            grid.RowsChanged();
        }
    }
}
