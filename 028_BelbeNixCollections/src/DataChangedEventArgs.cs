/*
 * Carries the single item involved in a list change to handlers of change events.
 */
using System;

namespace BelbeNix.Collections
{
	public class DataChangedEventArgs : EventArgs
	{
		private object item;

		public DataChangedEventArgs(object item)
		{
			this.item = item;
		}

		public object Item
		{
			get	{return item;}
		}
	}
	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
