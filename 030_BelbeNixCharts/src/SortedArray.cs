using System;
using System.Collections;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
	/// <summary>
	/// BinarySearch-able, sorted array.
	/// </summary>
	public class SortedArray : ArrayList 
	{
		private	int		_chopSize = int.MaxValue;
		private bool	_chopActive = true;

		#region Properties 

		/// <summary>
		/// Size of an arbitrary "chopped" subset to be considered for searching.
		/// </summary>
		public int ChopSize
		{
			get
			{
				return _chopSize;
			}
			set
			{
				_chopSize = value;
			}
		}

		/// <summary>
		/// Is the chop candidate pool active?
		/// </summary>
		public bool ChopActive
		{
			get
			{
				return _chopActive;
			}
			set
			{
				_chopActive = value;
			}
		}

		/// <summary>
		/// The number of items in the array, ignoring the Chop
		/// </summary>
		public int RealCount
		{
			get
			{
				return base.Count;
			}
		}

		/// <summary>
		/// The number of items in the chopped array.
		/// If the Chop is not Active, return the original array Count
		/// </summary>
		public override int Count
		{
			get
			{
				// With the chop active, searches and indexing see only the first ChopSize items.
				return _chopActive ? Math.Min(_chopSize, base.Count) : base.Count;
			}
		}

		#endregion Properties 

		/// <summary>
		/// Insert the value into it's correct position in the array.
		/// </summary>
		/// <param name="value">Value to insert.</param>
		/// <returns>The position inserted at.</returns>
		public virtual int InsertSorted(IComparable value)
		{
			// most likely case first
			if ( (base.Count == 0) || 
				 ( value.CompareTo( base[base.Count-1] ) > 0) )
				return Add( value );

			// Is it bigger than the lowest key?
			if ( value.CompareTo( base[0] ) <= 0 )
			{
				Insert( 0, value );
				return 0;
			}

			int findIndex = BinarySearch( 0, base.Count, value, null );
			findIndex = findIndex >= 0 ? findIndex : ~findIndex;
			Insert( findIndex, value );
			return findIndex;
		}

		#region Non-sorted Search

		/// <summary>
		/// Returns position that the value occurs or would be inserted.
		/// </summary>
		public virtual int FindNear( IComparable val )
		{
			int i = BinarySearch( val );
			// BinarySearch gives the bitwise complement of the insert point when not found; the
			// result is clamped to the chop size.
			return Math.Min( i >= 0 ? i : ~i, _chopActive ? _chopSize : int.MaxValue );
		}

		#endregion
		#region Time Search

		/// <summary>
		/// Returns the record that represents the time that is equal to or almost equal to the time
		/// </summary>
		/// <param name="val">The time being searched for</param>
		/// <param name="findMode">Defines where to find the time.</param>
		/// <returns>The record that contains the time searched for or near it or -1 if it is not found</returns>
		public virtual int FindTimeNear( DateTime val, FindMode findMode )
		{
			TimeWrapperDataRow p = new TimeWrapperDataRow( val );
			// The list must hold rows sorted by time for this search to be valid.
			int i = BinarySearch( p );
			i = i >= 0 ? i : ~i;
			
			switch( findMode )
			{
				case FindMode.Before:
					// Before gives the previous index even on an exact hit, and -1 when nothing is
					// earlier.
					i--;
					break;
				
				case FindMode.After:
					// After skips one exact match; with repeated times it may still land on a
					// later equal row.
					if ( i < Count && p.Time == ( (DataRow) base[i] ).Time ) 
						i++;
					break;
				
				case FindMode.AtOrBefore:
					if ( i >= Count || !( p.Time == ( (DataRow) base[i] ).Time ) ) 
						i--;
					break;
				
				case FindMode.Exact:
					if ( i >= Count || ( p.Time != ( (DataRow) base[i] ).Time ) ) 
						i = -1;
					break;
			}
			// Never past Count, so an After search at the end returns Count.
			if ( i > Count ) 
				i = Count;
			
			return i;
		}

		/// <summary>
		/// Find last data point in that period.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="period"></param>
		/// <returns></returns>
		public virtual int FindLastTime( DateTime val, BelbeNix.Data.Period period )
		{
			// Looks for the last bar before val plus one period; for daily and shorter periods
			// that is the answer.
			DateTime val2 = val.AddSeconds( (int)period );
			int index1 = FindTimeNear( val2, FindMode.Before );
			// Longer periods are approximate, so the loops below walk back to a bar in the same
			// calendar week, month, quarter or year.
			if( (int) period <= 86400 || index1 < 0 ) 
				return index1;

			// Monthly, weekly data have special ending points that are different
			if ( (int) period == 7 * 86400 ) 
			{
				while ( index1 >= 0 && !SameWeek( val, ( (DataRow) this[index1] ).Time ) ) 
					index1--;
			
			}
			else if ( (int) period == 31 * 86400 ) 
			{
				while ( index1 >= 0 && !SameMonth( val, ( (DataRow) this[index1] ).Time ) ) 
					index1--;
			}
			else if ( (int) period == 31 * 3 * 86400 ) 
			{
				while ( index1 >= 0 && !SameSeason( val, ( (DataRow) this[index1] ).Time ) ) 
					index1--;
			}
			else if ( (int) period == 31 * 12 * 86400 ) 
			{
				while ( index1 >= 0 && !SameYear( val, ( (DataRow) this[index1] ).Time ) ) 
					index1--;
			}

			return index1;
		}

		#endregion Time search

		#region Implementation

		/// <summary>
		/// Perform a safe array lookup.
		/// </summary>
		public override object this[int i] 
		{
			get 
			{
				// Indexes past the chopped count throw even when the underlying list holds them.
				if ( i >= Count )
					throw new ArgumentOutOfRangeException();
				else
					return base[i];
			}
			set 
			{
				if ( i >= Count )
					throw new ArgumentOutOfRangeException();
				else
					base[i] = value;
			}
		}

		/// <summary>
		/// Chops off the arrays before the chopDate
		/// </summary>
		/// <param name="chopDate"></param>
		public void SetChopDate(DateTime chopDate)
		{
			// The chop is lifted first so the search covers the whole list, not the old chop.
			ChopSize = int.MaxValue;
			ChopSize = FindTimeNear( chopDate, FindMode.AtOrAfter );
		}

		/// <summary>
		/// Test whether 2 dates are in the same week period.
		/// </summary>
		public bool SameWeek( DateTime date1, DateTime date2 ) 
		{
			if ( date1.Date == date2.Date ) return true;
			DateTime dt1 = date1 > date2 ? date2 : date1;
			DateTime dt2 = date1 > date2 ? date1 : date2;
			// Over 6 days apart is never one week; within that, a later day number means no week
			// boundary, e.g. Monday then Friday is true but Friday then Monday is false.
			if ( dt2.Subtract(dt1).Days > 6 ) return false;
			return dt2.DayOfWeek > dt1.DayOfWeek;
		}

		/// <summary>
		/// Test whether 2 dates are in the same month period
		/// </summary>
		public bool SameMonth( DateTime date1, DateTime date2 ) 
		{
			return date1.Year == date2.Year && 
				date1.Month == date2.Month;
		}

		/// <summary>
		/// Test whether 2 dates are in the same season period
		/// </summary>
		public bool SameSeason( DateTime date1, DateTime date2 ) 
		{
			return date1.Year == date2.Year && 
				( date1.Month - 1 )/ 3 == ( date2.Month - 1 ) / 3;
		}
		
		/// <summary>
		/// Test whether 2 dates are in the same year period
		/// </summary>
		public bool SameYear( DateTime date1, DateTime date2 ) 
		{
			return date1.Year == date2.Year;
		}

		#endregion Implementation
	}
}
