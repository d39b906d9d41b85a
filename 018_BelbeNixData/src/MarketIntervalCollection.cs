/*
 * Holds SymbolInterval items in insertion order, tagged with a single date. Its ICollection
 * members and enumeration pass straight through to one internal ArrayList.
 */
namespace BelbeNix.Data
{
	using System;
	using System.Collections;

	/// <summary>
	/// Represents a collection of <see cref="SymbolInterval"/> instances (usually pertaining to a single date).
	/// </summary>
	[Serializable]
	public class MarketIntervalCollection : ICollection
	{
		private ArrayList	list;
		private DateTime	date;

		public MarketIntervalCollection(DateTime date)
		{
			// The date is stored on its own and is never compared with the start or end times of
			// the intervals that are added.
			this.date	= date;
			list		= new ArrayList();
		}

		public DateTime Date
		{
			get { return date; }
			set { date = value; }
		}

		/// <summary>
		/// Returns the internal list itself, so changes made through it show up in the collection.
		/// </summary>
		public ArrayList List
		{
			get { return list; }
		}

		public SymbolInterval this[int index]
		{
			get { return ((SymbolInterval)list[index]); }
		}

		public void Add(SymbolInterval value)
		{
			list.Add(value);
		}

		public void Clear()
		{
			list.Clear();
		}

		#region Implemenation of ICollection

		public int Count
		{
			get { return list.Count; }
		}

		public bool IsSynchronized
		{
			get { return list.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return list.SyncRoot; }
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

        #endregion

        #region Implemenation of IEnumerable

        public IEnumerator GetEnumerator( )
		{
		   return list.GetEnumerator( );
		}

		#endregion
	}
}
