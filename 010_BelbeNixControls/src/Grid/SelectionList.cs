using System;
using System.Collections.Specialized;

namespace BelbeNix.Controls.Grid
{
	/// <summary>
	/// Row numbers are stored as decimal strings; Add(int) never stores a duplicate.
	/// </summary>
	public class SelectionList : StringCollection
	{
		public SelectionList()
		{
		}

        /// <summary>
        /// Adds a data row to the selection if it is not already selected.
        /// </summary>
		public void Add(int row)
		{
			if (!Contains(row.ToString()))
				base.Add(row.ToString());
		}

		public void Remove(int row)
		{
			base.Remove(row.ToString());
		}
		/// <summary>
		/// Determines whether a data row is selected.
		/// </summary>
		/// <param name="row">The buffer row to test.</param>
		/// <returns>True if the row is found in the selection.</returns>
		public bool Contains(int row)
		{
			return base.Contains(row.ToString());
		}

		public int this[int index]
		{
			// An out-of-range index returns -1 instead of throwing.
			get	{ return index < 0 || index >= Count ? -1 : int.Parse(base[index]); }
		}

		public object Clone()
		{
			SelectionList copy = new SelectionList();

			// The strings go through the base Add(string), so entries are copied verbatim in the
			// same order.
			foreach(string item in this)
			{
				copy.Add(item);
			}
			return copy;
		}

		/// <summary>
		/// Sorts numerically rather than as strings: 10, 9, 100 becomes 9, 10, 100. The count is
		/// captured before Clear empties the list.
		/// </summary>
		public void Sort()
		{
			int n = Count;
			int[] values = new int[n];
			for(int i = 0; i < Count; i++)
			{
				values[i] = this[i];
			}
			Array.Sort(values);
			Clear();
			for(int i = 0; i < n; i++)
			{
				Add(values[i]);
			}
		}
	}
}
