using System;
using System.Collections;

namespace BelbeNix.Collections
{
	/// <summary>
	/// Keeps items in comparer order on every insert. The index given to Insert or the indexer
	/// setter does not control the position.
	/// </summary>
	public class SortedArray : IList
	{
		#region Public Methods
		public SortedArray() : this(true) { }

		public SortedArray(bool allowDuplicates) : this(allowDuplicates, System.Collections.Comparer.Default) { }

		public SortedArray(IComparer comparer) : this(true, comparer) { }

		public SortedArray(bool allowDuplicates, IComparer comparer)
		{
			// Instantiate global instance variables
			_list = new ArrayList();
			_comparer = comparer;
			_allowDuplicates = allowDuplicates;
		}

		#region Properties
		public bool AllowDuplicates
		{
			get {return _allowDuplicates;}
			set
			{
				_allowDuplicates = value;
			}
		}
		
		public IComparer Comparer
		{
			get {return _comparer;}
		}
		#endregion
		#endregion

		#region IList Methods
        /// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public object this[int index] 
		{
			get {
				return _list[index];
			}
			set 
			{
				// Comparison is by reference. The replacement is re-sorted, so it may end up at a
				// different index.
				if (value != _list[index])
				{
					RemoveAt(index); // remove the old
					Add(value); // insert the new
				}
			}
		}
		
		public int Add(object value) 
		{
			// check for duplicates if we aren't allowed to add duplicate values
			if (_allowDuplicates == false && _list.Contains(value))
				throw new ArgumentException("List already contains this item");

			// insert node into its proper place
		 	if (_list.Count == 0 || _comparer.Compare(value, _list[_list.Count - 1]) >= 0)
				// insert it at the end
				return _list.Add(value);
			else
            {
				// insert it somewhere in the middle
				// Could the item possibly be at the front?
				if(_comparer.Compare(value, _list[0]) <= 0)
				{
					// inserting before first item, because it compares less
					_list.Insert(0, value);
					return 0;
				}
				else
				{
                    // BinarySearch returns the complement of the insertion point when there is no
                    // match. For example, searching 4 in [1,3,5] gives ~2 = -3, so 4 is inserted
                    // at 2.
                    int i = _list.BinarySearch (value, _comparer);
                    i = (i >= 0) ? i : ~i;
					_list.Insert(i, value);
                    return i;
				}
			} // if  
		} // Add

        public void AddRange(SortedArray data)
        {
            foreach (object obj in data)
            {
                this.Add(obj);
            }
        }
		
		public int IndexOf(object value) 
		{
			// Searches with the comparer, so among duplicates any one match may be returned.
			// Returns -1 when nothing compares equal.
			int index = _list.BinarySearch(value, _comparer);
			if(index < 0)
				return -1;
			else
				return index;
		}
		
		public void Insert(int index, object value) 
		{
			// The index is ignored; the value goes to its sorted position.
			this.Add(value);
		}
		
		public void Remove(object value) 
		{
			int index = IndexOf(value);
			if (index >= 0)
				RemoveAt(index);
		}
		
		public void Clear() 
		{
			_list.Clear();
		}
		
		public void RemoveAt(int index) 
		{
			_list.RemoveAt(index);
		}
		
		public bool IsFixedSize
		{
			get { return _list.IsFixedSize; }
		}

		public bool IsReadOnly
		{
			get { return _list.IsReadOnly; }
		}
		
		public bool Contains(object value) 
		{
			return _list.Contains(value);
		}
		
		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsSynchronized
		{
			get { return _list.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return _list.SyncRoot; }
		}

		public void CopyTo(Array array, int index)
		{
			_list.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion

		#region Instance Variables
		/// <summary>
		/// ArrayList containg the items
		/// </summary>
		private ArrayList _list;
		/// <summary>
		/// Are duplicate items allowed
		/// </summary>
		private bool _allowDuplicates;

		private IComparer _comparer;
        #endregion  
	}
}
