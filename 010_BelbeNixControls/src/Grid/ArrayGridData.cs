/*
 * Supplies a fixed grid of strings through IGridData, each cell holding its own "row,column"
 * position as text, with generated headings and no editors, baseline objects or insert row.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace BelbeNix.Controls.Grid

{
	/// <summary>
	/// Grid data held in a two-dimensional string array, filled with the "row,column" text of each cell.
	/// </summary>
	public class ArrayGridData : IGridData
	{
		private string[,] _data;

		public event EventHandler DataChanged;
		
		public event EventHandler SizeChanged;

		public ArrayGridData() : this(0,0)
		{
		}
		
		public ArrayGridData(int rows, int cols)
		{
			// Cells are prefilled, e.g. a 2 by 3 grid holds "1,2" at row 1, column 2; the
			// parameterless constructor gives an empty 0 by 0 grid.
			this._data = new string[rows, cols];
			for (int i = 0; i < rows; i++)
				for (int j = 0; j < cols; j++)
					this._data[i, j] = string.Format("{0},{1}", i, j);
		}

		public int ColumnCount
		{
			get { return this._data.GetLength(1); }
		}
		
		public int RowCount
		{
			get { return this._data.GetLength(0); }
		}

		public bool InInsertingNowRow
		{
			get { return false; }
		}
		
		public object GetCell(int row, int column)
		{
			// Row -1 yields null instead of indexing the array.
			if (row == -1)
				return null;
			return this._data[row, column];
		}

		public string GetHeading(int viewNumber, int dataNumber, HeadingType type)
		{
			if (dataNumber == -1)
				return "";
			switch (type)
			{
				case HeadingType.Column:
					// Column headings repeat one letter six times, 0 giving "AAAAAA" and 2 giving
					// "CCCCCC"; row headings number the view position from 1.
					return new String((char)(dataNumber+65),6);
				case HeadingType.Row:
					return (viewNumber + 1).ToString();
				case HeadingType.Corner:
					return "";
				default:
					throw new ApplicationException("Unknown HeadingType");
			}
		}

		public object GetBaselineObject(int row)
		{
			return null;
		}
		
		public Collection<int> GetSimulaObjects(IList baselineObjects)
		{
			return null;
		}

		
		virtual public ICellEditor GetCellEditor(int row, int column)
		{
			return null;
		}
	}
}
