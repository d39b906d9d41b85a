/*
 * Wraps CollectionBase's untyped list in AxisTag-typed add, insert, remove, lookup and copy
 * members. The indexer casts each stored item back to AxisTag.
 */
using System;
using System.Collections;

namespace BelbeNix.Charts
{
	public class AxisTagCollection : CollectionBase
	{
		public int Add(AxisTag value)
		{
			return List.Add(value);
		}

		public void Insert(int index, AxisTag value)
		{
			List.Insert(index, value);
		}

		public void Remove(AxisTag value)
		{
			List.Remove(value);
		}

		public void CopyTo(AxisTag[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public AxisTag this[int index]
		{
			get { return ((AxisTag)List[index]); }
			set { List[index] = value; }
		}

		public bool Contains(AxisTag value)
		{
			return List.Contains(value);
		}

		public int IndexOf(AxisTag value)
		{
			return List.IndexOf(value);
		}

		public void AddRange(AxisTagCollection tags)
		{
			// A null source is ignored rather than thrown on, so merging an absent collection adds
			// nothing.
			if (tags == null)
				return;
			foreach (AxisTag tag in tags)
			{
				List.Add(tag);
			}
		}
	}
}
