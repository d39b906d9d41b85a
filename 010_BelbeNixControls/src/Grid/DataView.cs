using System.Collections.ObjectModel;
using System.Collections;
using System.Reflection;

namespace BelbeNix.Controls.Grid
{
	using System;
	using BelbeNix.Common;

	/// <summary>
	/// DataView allows the grid to display rows and columns from IGridData in a different
	/// order. This base version doesn't allow rows to be shifted.
	/// </summary>
	public class DataView
	{
		public event EventHandler DataChanged;
		public event EventHandler SizeChanged;
		public event EventHandler BeforeSort;
		public event EventHandler AfterSort;

		private struct Lookup : IComparable
		{
			public bool Reversed;
			public object Data;
			public int Row;
			public IComparer Comparer;

			/// <summary>
			/// Nulls sort after all values whatever the direction, since Reversed is only applied
			/// after the null checks.
			/// </summary>
			public int CompareTo(object value)
			{
				if (value == null)
				{
					return 1;
				}
				Lookup other = (Lookup)value;
				if (Data == null)
				{
					return other.Data != null ? 1 : 0;
				}

				if (other.Data == null)
				{
					return -1;
				}

				int factor = Reversed ? -1 : 1; // reverse sort if reverse mode
				if (value is Lookup)
				{
					// The comparer of this entry is used; DataRow gives every entry the same
					// _comparer, which keeps the order consistent.
					return factor * Comparer.Compare(Data, other.Data);
				}
				throw new ArgumentException("Must be Lookup");
			}
		}

		public DataView(Grid grid)
		{
			if (grid == null)
			{
				throw new ArgumentNullException("grid");
			}
			_grid = grid;
			_rowLookup = new ArrayList();
			_columnLookup = new ArrayList();

		}

		/// <summary>
		/// This contains the actual data in a sparse table structure, and should
		/// its data change, the _data_DataChanged event handler is triggered.
		/// </summary>
		public IGridData GridData
		{
			get
			{
				return _data;
			}
			// Handlers are moved off the old source so its events no longer mark this view dirty.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("GridData");
				}
				if (_data != null)
				{
					_data.DataChanged -= new EventHandler(GridData_DataChanged);
					_data.SizeChanged -= new EventHandler(GridData_SizeChanged);
				}
				_data = value;
				_data.DataChanged += new EventHandler(GridData_DataChanged);
				_data.SizeChanged += new EventHandler(GridData_SizeChanged);

				SetDirty();
				// Resets the view column order to match the new data one to one.
				ShowAllColumns();

				OnDataChanged();
				_grid.Invalidate();
			}
		}

		/// <summary>
		/// This contains the formatting for the individual cells.
		/// </summary>
		/// <remarks>
		/// The default implementation of IGridFormat allows a simple alternating
		/// background colour theme.
		/// </remarks>
		public IGridFormat GridFormat
		{
			get
			{
				return _format;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("GridFormat");
				}
				_format = value;
				_grid.Invalidate();
			}
		}

		/// <summary>
		/// This indicates whether the grid is modifiable. By default, grids are read-only
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				if (_readOnly != value)
				{
					_readOnly = value;
					// Toggling ReadOnly adds or removes the trailing new-row line, so RowCount
					// changes.
					OnSizeChanged();
				}
			}
		}

		/// <summary>
		/// True only while sorting by a comparer set through SetComparer or column -1.
		/// </summary>
		public bool CustomisedSorting
		{
			get
			{
				return _sortColumn == -1;
			}
		}

		public IComparer DataComparer
		{
			get
			{
				return _comparer;
			}
		}

		/// <summary>
		/// The actual column in the grid that has focus (used for sorting the ui)
		/// </summary>
		public int RealSortColumn
		{
			get
			{
				if (_sortColumn < 0)
				{
					return -1;
				}
				// A stale sort column beyond the view falls back to view column 0 rather than
				// throwing.
				if (_sortColumn >= _columnLookup.Count)
				{
					_sortColumn = 0;
				}
				return (int)_columnLookup[_sortColumn];
			}
			// set real id, found the viewColumn
			set
			{
				for (int i = 0; i < _columnLookup.Count; ++i)
				{
					if (value == (int)_columnLookup[i])
					{
						SetSortColumn(i, _sortDir);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Which column is sorted
		/// </summary>
		/// <remarks>if sortCol == -1 , that means using comparer to sort.</remarks>
		public int ViewSortColumn
		{
			get
			{
				return _sortColumn;
			}
		}

		protected void OnDataChanged()
		{
			if (DataChanged != null)
			{
				DataChanged(this, EventArgs.Empty);
			}
		}


		protected void OnSizeChanged()
		{
			if (SizeChanged != null)
			{
				SizeChanged(this, EventArgs.Empty);
			}
		}

		private void GridData_DataChanged(object sender, EventArgs e)
		{
			if (sender != _data)
			{
				return;
			}
			SetDirty();
			OnDataChanged();
		}


		private void GridData_SizeChanged(object sender, EventArgs e)
		{
			if (sender != _data)
			{
				return;
			}
			// _sortColumn is a view index, compared here with the data column count.
			if (_sortColumn >= GridData.ColumnCount)
			{
				// sort column is no longer in the grid - reset it
				_sortDir = SortDirection.None;
				_sortColumn = -1;
			}
			SetDirty();
			OnSizeChanged();
		}


		private IGridData _data;

		public int ColumnCount
		{
			get
			{

				return _columnLookup.Count;
			}
		}


		public int RowCount
		{
			get
			{
				// An editable view adds one blank row at the end for entering a new row.
				return _data.RowCount + (ReadOnly ? 0 : 1);
			}
		}



		/// <summary>
		/// Get the cell's contents from the view. A convenient shortcut for seeing what's in a cell.
		/// Read the description of IGridData and SparseGridData for details on what can be the
		/// contents of a cell.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="column">The column.</param>
		/// <returns></returns>
		public object GetCell(int row, int column)
		{
			if (row < 0 || row >= RowCount)
			{
				throw new ArgumentOutOfRangeException("row");
			}
			if (column < 0 || column >= ColumnCount)
			{
				throw new ArgumentOutOfRangeException("viewColumn");
			}
			return _data.GetCell(DataRow(row), DataCol(column));
		}

		/// <summary>
		/// Get the heading corresponding to the numeric constant.
		/// </summary>
		/// <param name="number">The row or column</param>
		/// <param name="type">The type of heading required (row or column)</param>
		/// <returns></returns>
		public string GetHeading(int number, HeadingType type)
		{
			if (type == HeadingType.Column)
			{
				return _data.GetHeading(number, DataCol(number), type);
			}
			else if (type == HeadingType.Row)
			{
				return _data.GetHeading(number, DataRow(number), type);
			}
			else
			{
				// type == Corner
				return _data.GetHeading(0, 0, type);
			}
		}

		/// <summary>
		/// Is the column at view column viewColumn allowed to move to another position?
		/// </summary>
		/// <param name="viewColumn"></param>
		/// <returns></returns>
		public virtual bool CanMoveColumn(int viewColumn)
		{
			return true;
		}

		/// <summary>
		/// Move a column from one view column position to a new view column position.
		/// the columnLookup that handles the transformation is all that changes.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public void MoveColumn(int from, int to)
		{
			object columnToMove = _columnLookup[from];
			_columnLookup.RemoveAt(from);
			_columnLookup.Insert(to, columnToMove);
			// if we've moved the sort column, adjust our reference
			if (_sortColumn == from)
			{
				_sortColumn = to;
			}
			else if (_sortColumn >= 0)
			{
				if (from < _sortColumn && to >= _sortColumn)
				{
					_sortColumn--;
				}
				else if (from > _sortColumn && to <= _sortColumn)
				{
					_sortColumn++;
				}
			}
			// The grid's own setter would also reset the direction, so the sort is set again
			// with the direction it has.
			if (_grid.SortColumn != -1 && _grid.SortColumn != _sortColumn)
			{
				SetSortColumn(_sortColumn, _sortDir);
			}
			SetDirty();
			OnDataChanged();
		}


		/// <summary>
		/// Can we sort by a column from the grid? The default answer is yes - but you may
		/// need to override this if you've created a sparse table that doesn't meet known
		/// comparison criteria.
		/// </summary>
		/// <param name="column">View column.</param>
		/// <returns></returns>
		public bool CanSortColumn(int column)
		{
			return true;
		}


		/// <summary>
		/// Determine whether to sort descending or ascending first for this column. By default,
		/// the grid always shows ascending on the first click.
		/// </summary>
		/// <param name="column">View column.</param>
		/// <returns></returns>
		public SortDirection PreferredSortDirection(int column)
		{
			return SortDirection.Ascending;
		}

		/// <summary>
		/// This sets the primary sorting column for the grid.
		/// </summary>
		/// <param name="column">-1 means use this.DataComparer
		///						-2 not allowed</param>
		/// <param name="direction">Ascending/descending/none</param>
		/// <remarks>
		/// View columns are left-to-right starting at position 0.
		/// The underlying data may be returning, say, something in alphabetical order for
		/// view column 0. The viewColumn in SortedGrid.onGridClick handles identifying which
		/// column was clicked, so all you need to do is to override columnsInDataOrder in order
		/// to ensure that a particular grid column's data is stored in the given data column.
		///
		/// Ascending/descending works fine using the default column lookup method. If you want
		/// to set any other sort, you'll need to call the more complex version of this method
		/// which allows passing in a comparer.
		///
		/// This implementation checks to make sure that the sort is valid before sorting.
		/// This can be overridden if necessary.
		/// </remarks>
		public void SetSortColumn(int column, SortDirection direction)
		{
			if (column < -1 || column >= ColumnCount)
			{
				throw new ArgumentOutOfRangeException("column");
			}
			_sortColumn = column;
			_sortDir = direction;
			// Resets any comparer set earlier; SetComparer assigns its own after this call.
			_comparer = Comparer.Default;

			if (column == -1)
			{
				// Only the direction sent to the grid is cleared; _sortDir keeps the value passed,
				// so Reversed still follows it.
				direction = SortDirection.None;
			}

			if(_grid.SortColumn != _sortColumn)
			{
				_grid.SortColumn = _sortColumn;
			}

			if(_grid.SortDirection != direction)
			{
				_grid.SortDirection = direction;
			}

			SetDirty();
			this.OnDataChanged();
		}

		public void SetComparer(IComparer comparer,SortDirection direction)
		{
			SetSortColumn(-1, direction);

			this._comparer = comparer;
			SetDirty();
			this.OnDataChanged();
		}


		/// <summary>
		/// Get the right editor to be used to edit the data at viewRow and viewColumn.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		/// <remarks>
		/// If the cell is not editable, return null.
		/// </remarks>
		public virtual ICellEditor GetCellEditor(int row, int column)
		{
			if (this.ReadOnly)
			{
				return null;
			}
			return _data.GetCellEditor(DataRow(row), DataCol(column));
		}

		/// <summary>
		/// This returns the formatting for the cell presently displayed at (view).(row,column).
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="column">The column.</param>
		/// <returns></returns>
		public CellFormat GetFormat(int row, int column)
		{
			return _format.GetFormat(row,column, DataRow(row), DataCol(column));
		}



		/// <summary>
		/// Convert from a data column number to a view column number, or
		/// -1 if the data is not visible.
		/// </summary>
		/// <param name="dataCol"></param>
		/// <returns></returns>
		public int ViewCol(int dataCol)
		{
			for (int i = 0; i < _columnLookup.Count; ++i)
			{
				if ((int)_columnLookup[i] == dataCol)
				{
					return i;
				}
			}
			return -1;
		}


		/// <summary>
		/// Convert from a data row number to a view row number, or
		/// -1 if the data is not visible.
		/// </summary>
		/// <param name="dataRow">Data row.</param>
		/// <returns></returns>
		public int ViewRow(int dataRow)
		{
			for (int i = 0; i < _rowLookup.Count; ++i)
			{
				if ((_rowLookup[i] is int) && (int)_rowLookup[i] == dataRow)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the actual column position to be used to access data for a view column.
		/// If the viewCol was not found, -1 is returned.
		/// </summary>
		/// <param name="viewCol">View column.</param>
		/// <returns></returns>
		public int DataCol(int viewCol)
		{
			if (viewCol < 0 || viewCol >= _columnLookup.Count)
			{
				return -1;
			}
			else
			{
				return (int)_columnLookup[viewCol];
			}
		}

		/// <summary>
		/// Returns the actual row position to be used to access data for a view row.
		/// If the viewRow was not found, -1 is returned.
		/// </summary>
		/// <param name="viewRow"></param>
		/// <returns></returns>
		public int DataRow(int viewRow)
		{
			// The blank new-row line has no data row.
			if (!ReadOnly && viewRow == RowCount - 1)
			{
				// new row
				return -1;
			}
			// The row map is rebuilt lazily here, on the first lookup after SetDirty, so repeated
			// changes cost one sort.
			if (_rowMapDirty)
			{
				if (BeforeSort != null)
				{
					this.BeforeSort(this, EventArgs.Empty);
				}

				_rowLookup.Clear();
				int dataCol = DataCol(_sortColumn);

				bool hasRealRankColumn = false;
				bool hasSearchedFirstString = false;
				bool searchString = false;

				for (int i = 0; i < _data.RowCount; ++i)
				{
					Lookup bs;
					bs.Reversed = (_sortDir == SortDirection.Descending);
					// If customised sorting (sorting by another comparer implementation),
					// then use the whole array(row) to sort.

					string v = "";

					// With a comparer the whole row object is compared, otherwise the cell in the
					// sort column.
					bs.Data = CustomisedSorting ? _data.GetBaselineObject(i) : _data.GetCell(i, dataCol);
					if(bs.Data is string)
					{
						v = bs.Data.ToString();
					

						// Cells holding "RANK:" become ints, so ranks sort numerically; once one
						// is seen, later non-rank strings become RowCount + i, above any real rank
						// when ranks are below RowCount, so they sink in ascending order.
						if (v.IndexOf("RANK:") > -1)
						{
							if (!hasSearchedFirstString)
							{
								bs.Data = Utils.getInt(v.Replace("RANK:", ""));
								hasRealRankColumn = true;
								searchString = true;
							}
						}
						else if (searchString)
						{
							bs.Data = _data.RowCount + i; // 最後列置底(當大於最大實際RANK時)
						}
					}

					bs.Row = i;
					bs.Comparer = _comparer;
					_rowLookup.Add(bs);
				}

				// Strings before the first rank could not be converted and become 0, so all Data
				// values are comparable with the ints.
				if (hasRealRankColumn)
				{
					for (int i = 0; i < _rowLookup.Count; ++i)
					{
						Lookup item = (Lookup)_rowLookup[i];
						if (item.Data is string)
						{
							item.Data = 0;
							_rowLookup[i] = item;
						}
					}
				}


				// Comparers exposing SecuritySortRule set to "Colour" keep the sorted order even
				// without a sort column.
				bool securityMode = false;
				if (_sortColumn == -1)
				{
					PropertyInfo propertyInfo = _comparer.GetType().GetProperty("SecuritySortRule");
					if ( propertyInfo != null)
					{
						securityMode = (propertyInfo.GetValue(_comparer, null).ToString() == "Colour");
					}
				}

				_rowLookup.Sort(System.Collections.Comparer.Default);
				// sort column may be -1 when this is informed from outside (e.g. Cost Interpretation)
				// it doesn't fix a sort column when this is the case, and thus it doesn't reset back
				// to default when no sort is informed from outside
				if (_sortColumn == -1 && !securityMode)
				{
					// Without a sort column and outside Colour mode the sort result is discarded
					// and rows show in data order.
					for (int i = 0; i < _rowLookup.Count; ++i)
					{
						_rowLookup[i] = i;
					}
				}
				else
				{
					for (int i = 0; i < _rowLookup.Count; ++i)
					{
						// The list now holds only data row numbers, indexed by view row.
						_rowLookup[i] = ((Lookup)_rowLookup[i]).Row;
					}
				}
				_rowMapDirty = false;


				if (this.AfterSort != null)
				{
					this.AfterSort(this, EventArgs.Empty);
				}
			}
			// protects against all sorts of things, which mostly shouldn't happen, but just in case
			// data is improperly constructed, such as not defining comparer, invalid sorting column, etc.
			if (viewRow < 0 || viewRow >= _rowLookup.Count)
			{
				return -1;
			}
			return (int)_rowLookup[viewRow];
		}

		/// <summary>
		/// Returns the data row for a view row without recalculating the row map.
		/// </summary>
		/// <param name="viewRow"></param>
		/// <returns></returns>
		public int ForceToGetDataRow(int viewRow)
		{
			// Reads the map as last built; it may be stale or empty until DataRow has run after
			// SetDirty.
			if(!ReadOnly && viewRow == RowCount - 1)
			{
				// new row
				return -1;
			}
			// protects against all sorts of things, which mostly shouldn't happen, but just in case
			// data is improperly constructed, such as not defining comparer, invalid sorting column, etc.
			if (viewRow < 0 || viewRow >= _rowLookup.Count)
			{
				return -1;
			}
			return (int)_rowLookup[viewRow];
		}


		private ArrayList _rowLookup;
		private bool _rowMapDirty;

		/// <summary>
		/// Indicates that the row map has changed due to the underlying data changing
		/// and needs to be recalculated.
		/// </summary>
		public void SetDirty()
		{
			_rowMapDirty = true;
		}

		/// <summary>
		/// 快速搜尋跳頁
		/// </summary>
		/// <param name="currentRow"></param>
		/// <param name="searchColumn"></param>
		/// <param name="prex"></param>
		/// <returns></returns>
		public int GetRowByPrex(int currentRow, int searchColumn, string prex)
		{
			if (currentRow < 0 || prex == "" || searchColumn < 0 || searchColumn >= _data.ColumnCount)
			{
				return -1;
			}

			int rowCount = this.RowCount;

			// A start row past the end restarts the search from the top.
			if (currentRow > this.RowCount)
			{
				currentRow = 0;
			}

			int dataRow = -1;
			

			// Searches from below the current row to the end, then wraps to the top; the current
			// row is checked last or not at all.
			for (int i = currentRow + 1; i < rowCount; i++)
			{
				dataRow = this.DataRow(i);
				if (dataRow < 0) break;
				string s = Convert.ToString(_data.GetCell(dataRow, searchColumn));
				// Only an all-upper or all-lower form of the prefix matches; mixed-case text does
				// not.
				if(s.StartsWith(prex.ToUpper()) || s.StartsWith(prex.ToLower()))
				{
					return i;
				}
			}

			for(int j = 0; j < currentRow; j++)
			{
				dataRow = this.DataRow(j);
				if (dataRow < 0) break;
				string s = Convert.ToString(_data.GetCell(dataRow, searchColumn));
				if(s.StartsWith(prex.ToUpper())  || s.StartsWith(prex.ToLower()))
				{
					return j;
				}
			}
			return -1;
		}


		#region Customised Sorting

		public Collection<int> GetSimilarBaseObject(SelectionList selectionList)
		{
			ArrayList baseObjects = new ArrayList();
			// Each entry is a view row number as text, turned into a data row before the lookup.
			foreach (string v in selectionList)
			{
				object o = this._data.GetBaselineObject(this.DataRow(int.Parse(v)));
				if (o != null)
				{
					baseObjects.Add(o);
				}
			}

			Collection<int> similarsOriginal = this._data.GetSimulaObjects(baseObjects);
			Collection<int> rtn = new Collection<int>();
			foreach(int d in similarsOriginal)
			{
				// Similar data rows not in the view are left out.
				int viewRow = this.ViewRow(d);
				if (viewRow != -1)
				{
					rtn.Add(viewRow);
				}
			}

			return rtn;
		}

		private IComparer _comparer = Comparer.Default;


		#endregion


		private Grid _grid;

		private IGridFormat _format;

		private int _sortColumn;
		private SortDirection _sortDir;

		private ArrayList _columnLookup;
		private bool _readOnly = true;


		/// <summary>
		/// 顯示所有屬性
		/// </summary>
		public void ShowAllColumns()
		{
			_columnLookup.Clear(); // remove all current definitions
			if (_columnLookup.Capacity < _data.ColumnCount)
			{
				// make sure that we have a big enough target space to store the population.
				_columnLookup.Capacity = _data.ColumnCount;
			}
			// populate the column lookup map so that the view and data columns match.
			for (int i = 0; i < _data.ColumnCount; ++i)
			{
				_columnLookup.Add(i);
			}
		}
	}
}
