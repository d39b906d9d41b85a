/*
 * Keeps distinct non-null objects as the keys of a Hashtable, so membership and removal rely on
 * the keys' Equals and GetHashCode. Copying from another Set copies its table. Other sources are
 * scanned and deduplicated. Dict exposes the backing table itself, so changes made through it show
 * up in the set.
 */
using System;
using System.Collections;

namespace BelbeNix.Collections
{
    [Serializable]
    public class Set : ISet, ICloneable
    {
        private IDictionary dict;
      
        public Set()
        {
            dict = new Hashtable();
        }

        public Set(IEnumerable s)
        {
            if (s is Set)
            {
                // Another Set's keys are already unique, so its table is copied whole, along with
                // any values stored through Add(key, value).
                dict = new Hashtable(((Set)s).dict);
                return;
            }
            else if (s is ICollection)
            {
                // A known count presizes the table, so it does not have to grow while the items
                // are added.
                dict = new Hashtable(((ICollection)s).Count);
            }
            else
            {
                dict = new Hashtable();
            }

            foreach (object value in s)
            {
                // A repeated item is skipped here, because Hashtable.Add would throw on a
                // duplicate key.
                if (!dict.Contains(value))
                {
                    dict.Add(value, null);
                }
            }
        }

        public Set(int capacity)
        {
            dict = new Hashtable(capacity);
        }

        public IDictionary Dict()
        {
            return dict;
        }
      
        public virtual int Count 
        {
            get
            {
                return dict.Count;
            }
        }

        public virtual bool IsSynchronized 
        {
            get
            {
                return dict.IsSynchronized;
            }
        }

        public virtual object SyncRoot 
        {
            get
            {
                return dict.SyncRoot;
            }
        }

        public virtual void CopyTo(Array array, int index)
        {
            dict.Keys.CopyTo(array, index);
        }

        public virtual IEnumerator GetEnumerator()
        {
            return dict.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns the first key in the table's order, which is unspecified, or null when the set
        /// is empty.
        /// </summary>
        public virtual object GetAny()
        {
            IEnumerator e = dict.Keys.GetEnumerator ();
            if (e.MoveNext ())
            {
                return e.Current;
            }
            else
                return null;
        }

        public virtual void Add(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("Nulls can not be added to a set.");
            }

            // Adding an element that is already present does nothing and raises no error.
            if (!dict.Contains(value))
            {
                dict.Add(value, null);
            }
        }
       
        public virtual void Add(string key, object value )
        {
            if (value == null)
            {
                throw new ArgumentNullException("Nulls can not be added to a set.");
            }

            // The value is stored under key and is skipped if either one is already a key.
            // Enumeration and CopyTo yield the key, not the value.
            if (!dict.Contains(value) && !dict.Contains(key))
            {
                dict.Add(key, value);
            }
        }

        public virtual void AddRange(IEnumerable e)
        {
            // A null throws partway through, and the items before it stay added.
            foreach (object obj in e)
            {
                if (obj == null)
                {
                    throw new ArgumentNullException("Nulls can not be added to a set.");
                }

                if (!dict.Contains(obj))
                {
                    dict.Add(obj, null);
                }
            }
        }

        public virtual void Clear()
        {
            dict.Clear();
        }
       
        public virtual bool Contains(object value)
        {
            // Null is never an element, so it is reported absent and is not passed to the table.
            if (value == null)
            {
                return false;
            }

            return dict.Contains(value);
        }
        
        public virtual void Remove(object value)
        {
            // Removing null or an absent element does nothing.
            if (value != null)
            {
                dict.Remove(value);
            }
        }

        public virtual object Clone()
        {
            // Uses the Set constructor, so the copy gets its own table but shares the element
            // objects.
            return new Set(this);
        }
    }
}
