using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace BelbeNix.Data.ASX
{
	/// <summary>
	/// Represents a collection of <see cref="IssuerDetails"/> instanes.
	/// </summary>
	[Serializable]
	public class IssuerDetailsCollection
	{
		/// <summary>
		/// Kept sorted by symbol, so the integer indexes follow symbol order, not the order added.
		/// </summary>
		private SortedList _issuers = new SortedList();

		/// <summary>
		/// Provides an indexer interface to this collection.
		/// </summary>
		public IssuerDetails this[int index]       
		{
			get 
			{
				return (IssuerDetails)_issuers.GetByIndex(index);
			}
		}   

		/// <summary>
		/// Returns a specific <see cref="IssuerDetails"/> entry from its symbol name.
		/// </summary>
		public IssuerDetails GetSymbol(string symbol)
		{
			// Returns null when the symbol is not present.
			return (IssuerDetails)_issuers[symbol];
		}

		/// <summary>
		/// Returns the entry placement in the collection.
		/// </summary>
		public int IndexOf(string symbol)
		{
			return _issuers.IndexOfKey(symbol);
		}

		/// <summary>
		/// Returns the entry placement in the collection.
		/// </summary>
		public int IndexOf(IssuerDetails value)
		{
			return _issuers.IndexOfValue(value);
		}

        #region Collection interface 

        /// <summary>
        /// Removes all elements from the Collection\List.
        /// </summary>
		public void Clear()
		{
			_issuers.Clear();
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="symbol"></param>
		public void Remove(string symbol) 
		{ 
			// An unknown symbol gives an index of -1, and RemoveAt then throws.
			_issuers.RemoveAt(IndexOf(symbol));
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="value"></param>
		public void Remove(IssuerDetails value)  
		{ 
			// Finds the entry by value with Equals, so the cost grows with the collection size.
			int index = IndexOf(value);
			if (index >= 0)
				_issuers.RemoveAt(index); 
		}

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index) 
		{ 
			_issuers.RemoveAt(index); 
		}

		/// <summary>
		/// Gets the number of elements actually contained in the Collection\List.
		/// </summary>
		public int Count
		{
			get { return _issuers.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
            get { return _issuers.IsSynchronized; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot
		{
            get { return _issuers.SyncRoot; }
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(Array array, int index)
		{
			 _issuers.CopyTo(array, index);
		}

        /// <summary>
        /// Returns an IEnumerator for the entire collection.
        /// </summary>
        public IEnumerator GetEnumerator( )
		{
			// Enumerates DictionaryEntry pairs, not IssuerDetails.
			return _issuers.GetEnumerator( );
		}

		/// <summary>
		/// Adds an object to the end of the Collection\List.
		/// </summary>
		/// <param name="value"></param>
		public void Add(IssuerDetails value) 
		{ 
			// Keyed by symbol; a null or duplicate symbol throws.
			_issuers.Add(value.Symbol, value); 
		}

        /// <summary>
        /// Adds the elements of another ICollection to the end of the Collection\List.
        /// </summary>
        /// <param name="value"></param>
		public void AddRange(ICollection value) 
		{ 
			// Grows the capacity once ahead of time to avoid repeated resizing while the items are
			// added.
			if (_issuers.Capacity < value.Count + _issuers.Count) 
				_issuers.Capacity = Math.Max(_issuers.Capacity*2, value.Count+_issuers.Count);
			// Every item must be an IssuerDetails, or the cast throws partway through and the
			// earlier items stay added.
			foreach (IssuerDetails o in value) 
				Add(o); 
		}
#endregion

		/// <summary>
		/// Returns a blank DataTable, using these issuer details as the template
		/// </summary>
		public DataTable NewDataTabel()
		{
			DataTable data_table = new DataTable("Issuers");
			FieldInfo[] fields = typeof(IssuerDetails).GetFields();

			foreach (FieldInfo field in fields) 
			{
				string name = field.Name;

				if (field.IsPublic && name.StartsWith("XX_")) 
				{
					name = name.Substring(3);
					// Columns use the field names without the XX_ prefix, matching the names
					// accepted by the indexer.
					data_table.Columns.Add(name, field.FieldType);
				}
			}

			foreach (IssuerDetails issuer in _issuers.Values) 
			{
				DataRow row = data_table.NewRow();
				foreach (FieldInfo field in fields) 
				{
					string name = field.Name;
					if (field.IsPublic && name.StartsWith("XX_")) 
					{
						name = name.Substring(3);
						// A null string field is stored as null instead of DBNull.
						row[name] = field.GetValue(issuer);
					}
				}
				data_table.Rows.Add(row);
			}

			return data_table;
		}
	}
}
