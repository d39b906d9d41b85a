/*
 * Wraps an ArrayList as an IList and raises events around each change: before and after an item is
 * added, and before and after one is removed. Replacing an element by index counts as removing the
 * old item and adding the new one. The Notify flag switches all four change events off or on, and
 * flipping it raises NotifyChanged. The handler fields are not serialized, so a deserialized list
 * starts with no subscribers.
 */
using System;
using System.Collections;

namespace BelbeNix.Collections
{
	[Serializable]
	public class NotifyingList : IList
	{
		/// <summary>
		/// Holds the items; Clear swaps in a new ArrayList when there are AfterRemove handlers.
		/// </summary>
		private IList list;

		#region Events
		/// <summary>
		/// Handlers added through the accessors below land in this marked field, which keeps them
		/// out of serialization.
		/// </summary>
		[NonSerialized]
		private DataChangedEventHandler _beforeAdd;

		public event DataChangedEventHandler BeforeAdd
		{
			add
			{
				_beforeAdd = (DataChangedEventHandler)System.Delegate.Combine(_beforeAdd, value);
			}
			remove
			{
				_beforeAdd = (DataChangedEventHandler)System.Delegate.Remove(_beforeAdd, value);
			}
		}
	
		[NonSerialized]
		private DataChangedEventHandler _afterAdd;

		public event DataChangedEventHandler AfterAdd
		{
			add
			{
				_afterAdd = (DataChangedEventHandler)System.Delegate.Combine(_afterAdd, value);
			}
			remove
			{
				_afterAdd = (DataChangedEventHandler)System.Delegate.Remove(_afterAdd, value);
			}
		}

		[NonSerialized]
		private DataChangedEventHandler _beforeRemove;

		public event DataChangedEventHandler BeforeRemove
		{
			add
			{
				_beforeRemove = (DataChangedEventHandler)System.Delegate.Combine(_beforeRemove, value);
			}
			remove
			{
				_beforeRemove = (DataChangedEventHandler)System.Delegate.Remove(_beforeRemove, value);
			}
		}
	
		[NonSerialized]
		private DataChangedEventHandler _afterRemove;
		public event DataChangedEventHandler AfterRemove
		{
			add
			{
				_afterRemove = (DataChangedEventHandler)System.Delegate.Combine(_afterRemove, value);
			}
			remove
			{
				_afterRemove = (DataChangedEventHandler)System.Delegate.Remove(_afterRemove, value);
			}
		}

		[NonSerialized]
		private EventHandler _notifyChanged;
		public event EventHandler NotifyChanged
		{
			add
			{
				_notifyChanged = (EventHandler)System.Delegate.Combine(_notifyChanged, value);
			}
			remove
			{
				_notifyChanged = (EventHandler)System.Delegate.Remove(_notifyChanged, value);
			}
		}
		#endregion

		public NotifyingList()
		{
			list = new ArrayList();
			// A new list starts with notification on.
			notify = true;
		}
		
		private bool notify;
		public bool Notify
		{
			get { return notify; }
			set 
			{
				// is it changed?
				if (notify != value)
				{
					// NotifyChanged fires only on a real change, so setting the same value again
					// raises nothing.
					notify = value;
					OnNotifyChanged(EventArgs.Empty);
				}
			}
		}
		
		#region IList Members
		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public object this[int index] 
		{
			get 
			{
				return list[index];
			}
			set 
			{
				// The comparison below is by reference, so an equal but distinct object still
				// fires all four events.
				object old = list[index];
				// if there is a change then fire events
				if (old != value)
				{
					// The order is BeforeRemove(old), BeforeAdd(new), the write, then
					// AfterRemove(old) and AfterAdd(new).
					if (notify) OnBeforeRemove(new DataChangedEventArgs(old));
					if (notify) OnBeforeAdd(new DataChangedEventArgs(value));
					list[index] = value;
					if (notify) OnAfterRemove(new DataChangedEventArgs(old));
					if (notify) OnAfterAdd(new DataChangedEventArgs(value));
				}
			}
		}

		public int Add(object value) 
		{
			if (notify) OnBeforeAdd(new DataChangedEventArgs(value));
			// ArrayList.Add returns the new item's index, which is the count before the add.
			int retVal = list.Add(value);
			if (notify) OnAfterAdd(new DataChangedEventArgs(value));
			return retVal;
		}

		public void Clear() 
		{
			// BeforeRemove fires once per item while every item is still in the list.
			if (_beforeRemove != null && notify)
				foreach (object obj in list)
					OnBeforeRemove(new DataChangedEventArgs(obj));
			// With AfterRemove handlers, the list is replaced by an empty one before the events,
			// so handlers see an empty list but still get each old item. Otherwise the list is
			// cleared in place.
			if (_afterRemove != null && notify)
			{    // save a list of the old items so that we can still send the event
				IList objList = list;
				list = new ArrayList();
				foreach (object obj in objList)
					OnAfterRemove(new DataChangedEventArgs(obj));
			}
			else
				list.Clear();
		}

		public void Insert(int index, object value) 
		{
			if (notify) OnBeforeAdd(new DataChangedEventArgs(value));
			list.Insert(index, value);
			if (notify) OnAfterAdd(new DataChangedEventArgs(value));
		}

		public void Remove(object value) 
		{
			// These events fire even when value is absent, because ArrayList.Remove then does
			// nothing.
			if (notify) OnBeforeRemove(new DataChangedEventArgs(value));
			list.Remove(value);
			if (notify) OnAfterRemove(new DataChangedEventArgs(value));
		}

		public void RemoveAt(int index) 
		{
			// Reading the item first supplies it to both events and throws for a bad index before
			// any event fires.
			object old = list[index];
			if (notify) OnBeforeRemove(new DataChangedEventArgs(old));
			list.RemoveAt(index);
			if (notify) OnAfterRemove(new DataChangedEventArgs(old));
		}

		public bool IsFixedSize
		{
			get { return list.IsFixedSize; }
		}

		public bool IsReadOnly
		{
			get { return list.IsReadOnly; }
		}
		#endregion
		
		#region ICollection Members
		public bool Contains(object value) 
		{
			return list.Contains(value);
		}

		public int IndexOf(object value) 
		{
			return list.IndexOf(value);
		}
	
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
		
		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
		#endregion
	
		#region Event Firing Wrappers
		/// <summary>
		/// Each raiser checks its field for null, so firing with no subscribers does nothing.
		/// </summary>
		protected void OnBeforeAdd(DataChangedEventArgs e)
		{
			if (_beforeAdd != null)
				_beforeAdd(this, e);
		}

		protected void OnAfterAdd(DataChangedEventArgs e)
		{
			if (_afterAdd != null)
				_afterAdd(this, e);
		}

		protected void OnBeforeRemove(DataChangedEventArgs e)
		{
			if (_beforeRemove != null)
				_beforeRemove(this, e);
		}

		protected void OnAfterRemove(DataChangedEventArgs e)
		{
			if (_afterRemove != null)
				_afterRemove(this, e);
		}
	
		protected void OnNotifyChanged(EventArgs e)
		{
			if (_notifyChanged != null)
				_notifyChanged(this, e);
		}
		#endregion
	}
}
