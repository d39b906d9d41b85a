using System;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{

	/// <summary>
	/// Event-argument that contains the interval-collection associated with
	/// a new interval-collection available event.
	/// </summary>
	public class NewIntervalDataEventArgs : EventArgs
	{
		private IntervalCollection _ic;

		/// <summary>
		/// Holds the collection as given; it is not copied.
		/// </summary>
		public NewIntervalDataEventArgs(IntervalCollection ic)
		{
			_ic = ic;
		}

		public IntervalCollection IntervalCollection
		{
			get { return _ic; }
		}
	}
}
