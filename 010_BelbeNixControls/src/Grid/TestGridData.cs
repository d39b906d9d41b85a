/*
 * Serves a fixed 30-column, 100-row grid whose cells hold pseudo-random numbers seeded by the
 * cell's linear index, so a cell shows the same number on every call. Text in the edited table
 * overrides that number. GetCellEditor hands out one shared TextCellEditor and records the target
 * cell. When the editor accepts a value, the text is stored under that index and DataChanged is
 * raised.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// An example of a simple data.
	/// </summary>
	public class TestGridData : IGridData
	{
		private TextCellEditor editor;
		public Hashtable edited = new Hashtable();
		private int editCell;

		#region IGridData Members

		public event EventHandler DataChanged;

		public event EventHandler SizeChanged;

		public int ColumnCount
		{
			get	{ return 30; }
		}

		public int RowCount
		{
			get { return 100; }
		}

		public bool InInsertingNowRow
		{
			get { return false; }
		}

		#endregion

		public object GetCell(int row, int column)
		{
			// Row -1 yields null instead of a value.
			if(row == -1) return null;
			// Same index formula as MakeHash, so stored edits line up with lookups; e.g. row 2,
			// column 5 gives 2*30+5 = 65.
			int cellid = row * ColumnCount + column;
			if(edited.Contains(cellid))
				return edited[cellid];
			return new Random(row * ColumnCount + column).Next(10000);
		}

		public string GetHeading(int viewNumber, int dataNumber, HeadingType type)
		{
			if(type == HeadingType.Corner) return "";
			// Headings show the 1-based data number; the corner stays empty.
			return (1+dataNumber).ToString();
		}

		public bool CanMoveColumn(int column)
		{
			return false;
		}

		public void MoveColumn(int from, int to)
		{
		}

		public bool CanSortColumn(int column)
		{
			return false;
		}

		public SortDirection PreferredSortDirection(int column)
		{
			return SortDirection.Ascending;
		}

		public void SetSortColumn(int column, SortDirection direction)
		{

		}

		public object GetBaselineObject(int row)
		{
			return null;
		}

		public Collection<int> GetSimulaObjects(System.Collections.IList baselineObjects)
		{
			return null;
		}

		public virtual ICellEditor GetCellEditor(int row, int column)
		{
			if(editor == null)
			{
				editor = new TextCellEditor();
				editor.ValueAccepted += new EventHandler(editor_ValueAccepted);
			}
			// The target cell is overwritten on each call, so an accepted value goes to the cell
			// most recently handed an editor.
			editCell = MakeHash(row, column);
			return editor;
		}

		private int MakeHash(int row, int column)
		{
			return column + row * ColumnCount;
		}

		private void editor_ValueAccepted(object sender, EventArgs e)
		{
			edited[editCell] = editor.Text;
			if(DataChanged != null)
				DataChanged(this, EventArgs.Empty);
		}
	}
}
