namespace BelbeNix.Controls.Grid
{
	using System;
	using System.Collections;

	/// <summary>
	/// Keeps the sizes and offsets of the grid's columns.
	/// </summary>
	/// <remarks>
	/// Use an ArrayList to store the column offsets.
	/// CompareTo() is employed to search column numbers more conveniently.
	/// </remarks>
	public class ColumnMetrics
	{
		/// <summary>
		/// Holds only columns whose size was ever set or that lie before such a column; each entry
		/// keeps its size and left offset, and offsets stay ascending so BinarySearch can find a
		/// column by position.
		/// </summary>
		private ArrayList _columns;
		private int _defSize;
		private bool _allowResize;

		/// <summary>
		/// Sentinel meaning no offsets are stale; any real column index is smaller, so Math.Min
		/// with it always takes the index.
		/// </summary>
		private static int NotDirty = Int32.MaxValue;
		private int _dirtyFrom = NotDirty;

		/// <summary>
		/// Struct containing information about an individual column.
		/// </summary>
		private struct Column : IComparable
		{
			public Column(int size, int offset)
			{
				Size = size;
				Offset = offset;
			}

			public int Size, Offset;

			/// <summary>
			/// Compares by offset only, and also accepts a bare int, which lets
			/// ArrayList.BinarySearch look up a screen position directly.
			/// </summary>
			public int CompareTo(object o)
			{
				if (o is Column)
				{
					Column c = (Column)o;
					return Offset.CompareTo(c.Offset);
				}
				else if (o is int)
				{
					return Offset.CompareTo((int)o);
				}
				else // wrong thing passed in
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="defSize"></param>
		/// <param name="allowResize"></param>
		public ColumnMetrics(int defSize, bool allowResize)
		{
			_defSize = defSize;
			_allowResize = allowResize;
			_columns = new ArrayList();
		}

		/// <summary>
		/// Return the number of columns that we have defined (can be less than or equal to the actual number)
		/// </summary>
		/// <value>The number of columns we have defined in the metrics object.</value>
		public int Count
		{
			get
			{
				return _columns.Count;
			}
		}

		/// <summary>
		/// Get the position (in display units) of the given column's left edge.
		/// </summary>
		/// <param name="number">Number of the column to look up.</param>
		/// <returns>The position of the column.</returns>
		public int ColumnStart(int number)
		{
			CheckIfDirty();
			return ColumnStartRaw(number);
		}

		/// <summary>
		/// Get the size of an individual column in display units.
		/// </summary>
		/// <param name="number">Number of the column to look up.</param>
		/// <returns>The size of the column.</returns>
		public int ColumnSize(int number)
		{
			// Columns past the defined ones all have the default width.
			if (number < _columns.Count)
			{
				return GetCol(number).Size;
			}
			else
			{
				return _defSize;
			}
		}

		/// <summary>
		/// Does a binary search to find the column number containing the given position.
		/// </summary>
		/// <param name="position">position.</param>
		/// <returns>position of search.</returns>
		public int FindColumn(int position)
		{
			if (position < 0)
			{
				return -1;
			}

			// With no definitions every column has the default width, e.g. position 250 with width
			// 100 gives column 2.
			if (_columns.Count == 0)
			{
				return position / _defSize;
			}

			CheckIfDirty();
			int posInDefinedColumns = _columns.BinarySearch(position);

			if (posInDefinedColumns >= 0 && posInDefinedColumns < _columns.Count)
			{
				return posInDefinedColumns;
			}

			// The value returned by BinarySearch was not an exact match => don't use it
			// however it does suggest where the value should be, so the ~ function is
			// applied to get it's suggestion.
			posInDefinedColumns =~ posInDefinedColumns;
			if (posInDefinedColumns == 0)
			{
				return -1;
			}
			else if(posInDefinedColumns < _columns.Count)
			{
				// return 1 less than the suggested position to find the start of the known column
				return posInDefinedColumns - 1;
			}

			// use the default column size.
			int ret = position - TotalSize;
			if (ret < 0)
			{
				return _columns.Count - 1;
			}
			
			return _columns.Count + (ret / _defSize);

		}



		/// <summary>
		/// Whether the user may adjust the column definitions manually
		/// </summary>
		/// <value>Delegate to _allowResize.</value>
		public bool AllowManualResize
		{
			get
			{ 
				return _allowResize;
			}
			set
			{
				_allowResize = value;
			}
		}

		/// <summary>
		/// Insert a new column at the specified position. It will have the default width.
		/// </summary>
		/// <param name="number"></param>
		public void InsertColumn(int number)
		{
			if (number < 0)
			{
				throw new System.ArgumentOutOfRangeException("number");
			}

			// No need to create non-defined columns
			if (number >= _columns.Count)
			{
				return;
			}

			Column newCol = new Column(_defSize, 0);

			// cheat - just insert a new element with a dummy definition
			// it will be sorted out in CheckIfDirty
			_columns.Insert(number, newCol);
			_dirtyFrom = Math.Min(_dirtyFrom, number);
		}

		/// <summary>
		/// Remove the definition on a column.
		/// </summary>
		/// <param name="number"></param>
		public void DeleteColumn(int number)
		{
			if (number < 0)
			{
				throw new System.ArgumentOutOfRangeException("number");
			}

			if (number >= _columns.Count)
			{
				return;
			}

			// Removing the last entry leaves every remaining offset correct, so only removals
			// before it need a recalculation.
			if (number < _columns.Count - 1)
			{
				_dirtyFrom = Math.Min(_dirtyFrom, number);
			}
			_columns.RemoveAt(number);
		}

		/// <summary>
		/// Move the column referred to at position "from" to before the column at position "to"
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to">It is guaranteed that from and to are valid column numbers.</param>
		public void MoveColumn(int from, int to)
		{
			// The size is read before the delete because afterwards the index refers to another
			// column.
			int size = ColumnSize(from);
			DeleteColumn(from);
			InsertColumn(to);
			SetColumnSize(to, size);
		}

		/// <summary>
		/// Set the size of the column referred to by int column.
		/// </summary>
		/// <value>Any int >=0</value>
		public void SetColumnSize(int column, int size)
		{
			if (column < 0)
			{
				throw new System.ArgumentOutOfRangeException("column");
			}
			if (column < _columns.Count)
			{
				// The offset is taken as it stands; only the columns after this one shift, so only
				// they are marked dirty.
				Column c = new Column(size, ColumnStartRaw(column));
				_columns[column] = c;
				if (column < _columns.Count - 1)
				{
					_dirtyFrom = Math.Min(_dirtyFrom, column + 1);
				}
			}
				// define missing columns as necessary. Skip this step and resize if the column's already
				// the right size.
			else if (size != _defSize)
			{
				int offset = TotalSize;
				// Grows capacity in one step when the gap is large, so the filler loop does not
				// reallocate repeatedly.
				if (column > _columns.Capacity * 2)
				{
					// Avoid wasting too much space
					_columns.Capacity = (int)(column * 1.1) + 1;
				}
				// Fills the gap with default-width columns so that a column's index equals its
				// position in the list.
				while (_columns.Count < column)
				{
					_columns.Add(new Column(_defSize, offset));
					offset += _defSize;
				}
				_columns.Add(new Column(size, offset));
			}
		}

		/// <summary>
		/// Set the size of all the columns (clear the definitions)
		/// </summary>
		/// <param name="size">The new size to allocate to columns, in display units.</param>
		public void SetAllColumnSize(int size)
		{
			// Dropping all definitions makes every column default width, so no offsets can be
			// stale.
			_defSize = size;
			_columns.Clear();
			_dirtyFrom = NotDirty;
		}

		/// <summary>
		/// Returns the column at the specified position. This raises an exception if the
		/// column does not exist (ie number is out of the defined columns)
		/// </summary>
		private Column GetCol(int number)
		{
			return (Column)_columns[number];
		}

		/// <summary>
		/// return the total size of all the columns in display units
		/// </summary>
		private int TotalSize
		{
			get
			{
				if (_columns.Count == 0)
				{
					return 0;
				}
				Column end = GetCol(_columns.Count - 1);
				return end.Offset + end.Size;
			}
		}

		/// <summary>
		/// Make sure we're not processing stale data. If the user adjusted a column size or inserted
		/// a column, since we last processed the column position metrics, then recalculate them now.
		/// </summary>
		private void CheckIfDirty()
		{
			// Dirty marks at or past Count have nothing left to recalculate.
			if (_dirtyFrom < _columns.Count) // make sure that we have column metrics defined.
			{
				// Forced to 0, so the branch below never runs and every offset is rebuilt from 0.
				_dirtyFrom = 0; // start recalculating the metrics from the first column, rather than the specified one

				int pos = 0;

				if (_dirtyFrom > 0)
				{
					pos = ColumnStartRaw(_dirtyFrom - 1) + ColumnSize(_dirtyFrom);
				}

				// recalculate the column metrics from the first column (dirty from) to the last
				for (int i = _dirtyFrom; i < _columns.Count; ++i)
				{
					Column col = GetCol(i);
					col.Offset = pos;
					_columns[i] = col;
					pos += col.Size;
				}
			}
		}

		/// <summary>
		/// Called by ColumnStart and after we CheckIfDirty. See ColumnStart for a description
		/// of the public methods of this class.
		/// </summary>
		private int ColumnStartRaw(int number)
		{
			if (number < 0)
			{
				// Negative numbers extend left from 0 at the default width, e.g. -2 with width 100
				// gives -200.
				return _defSize * number;
			}
			if (number < _columns.Count)
			{
				return GetCol(number).Offset;
			}
			else
			{
				// E.g. 3 defined columns totalling 300, width 100: column 5 starts at 300 + 2*100
				// = 500.
				return TotalSize + ((number - _columns.Count) * _defSize);
			}
		}
	}
}
