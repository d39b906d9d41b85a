/*
 * Keeps SecurityDetails entries in a SortedList keyed by each entry's Symbol, so the int indexer,
 * Count and the index-based methods see entries in key order. Removal works by key, by position or
 * by reference. NewDataTabel flattens every entry into a DataTable whose columns mirror the
 * prefixed public fields of SecurityDetails.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;

namespace BelbeNix.Data.ASX
{
	/// <summary>
	/// Collection of ASX listed company details, keyed by company code.
	/// </summary>
	[Serializable]
	public class SecurityDetailsCollection : ICollection
	{
		public SecurityDetails this[int index]
		{
			get
			{ 
				return (SecurityDetails)_securities.GetByIndex(index);
			}
		}

		public SecurityDetails GetSymbol(string symbol)
		{
			return (SecurityDetails)_securities[symbol];
		}

		public int IndexOf(string symbol)
		{
			return _securities.IndexOfKey(symbol);
		}

		public int IndexOf(SecurityDetails value)
		{
			// SecurityDetails does not override Equals, so this finds the entry by reference, not
			// by content.
			return _securities.IndexOfValue(value);
		}

		public void Clear()
		{
			_securities.Clear();
		}

		public void Remove(string symbol)
		{
			// An absent symbol makes IndexOfKey return -1, which RemoveAt rejects with an
			// exception, unlike the reference overload below.
			_securities.RemoveAt(IndexOf(symbol));
		}

		/// <summary>
		/// Removes the entry holding this SecurityDetails; removes nothing when it is absent.
		/// </summary>
		public void Remove(SecurityDetails value)
		{
			int index = IndexOf(value);
			if (index >= 0)
			{
				_securities.RemoveAt(index);
			}
		}

		public void RemoveAt(int index)
		{
			_securities.RemoveAt(index);
		}

		public int Count
		{
			get
			{
				return _securities.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return _securities.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return _securities.SyncRoot;
			}
		}

		public void CopyTo(Array array, int index)
		{
			_securities.CopyTo(array, index);
		}

		// IEnumerable
		public IEnumerator GetEnumerator()
		{
			// Enumeration yields DictionaryEntry pairs (symbol key, SecurityDetails value) in key
			// order, not SecurityDetails objects; CopyTo writes the same pairs.
			return _securities.GetEnumerator();
		}

		public void Add(SecurityDetails value)
		{
			// SortedList.Add throws on a duplicate or null symbol.
			_securities.Add(value.Symbol, value);
		}

		public void AddRange(ICollection value)
		{
			if(_securities.Capacity < value.Count +  _securities.Count)
			{
				// Grows the list once before adding: with capacity 16, count 10 and 20 new items,
				// 30 slots are needed, so capacity becomes max(32, 30) = 32.
				_securities.Capacity =  Math.Max(_securities.Capacity * 2, value.Count + _securities.Count);
			}

			// Each item is cast to SecurityDetails; a duplicate symbol throws partway, leaving the
			// items before it already added.
			foreach (SecurityDetails o in value)
			{
				Add(o);
			}        
		}

        /// <summary>
        /// Return all securities as an ADO.NET Datatable.
        /// </summary>
        public DataTable NewDataTabel()
        {
            DataTable table = new DataTable("Securities");

            FieldInfo[] fields = typeof(SecurityDetails).GetFields();
            foreach (FieldInfo field in fields)
            {
                string name = field.Name;
                if (field.IsPublic && name.StartsWith("XX_"))
                {
                    name = name.Substring(3);
                    // Column names drop the "XX_" prefix and keep the field's type, so row values
                    // are assigned without conversion.
                    table.Columns.Add(name, field.FieldType);
                }
            }

            // Rows follow the list's key order.
            foreach (SecurityDetails item in _securities.Values)
            {
                DataRow row = table.NewRow();
                foreach (FieldInfo field in fields)
                {
                    string name = field.Name;
                    if (field.IsPublic && name.StartsWith("XX_"))
                    {
                        name = name.Substring(3);
                        row[name] = field.GetValue(item);
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }

		private SortedList _securities = new SortedList();
	}
}
