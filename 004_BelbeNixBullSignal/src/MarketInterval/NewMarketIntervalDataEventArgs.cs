namespace BelbeNix.BullSignal.MarketInterval
{
	using System;
	using System.Collections;
	
	///<summary>
	///Event data carrying market interval results of an interval request.
	///</summary>
	public class NewMarketIntervalDataEventArgs : EventArgs
	{
		/// <summary>
		/// An error event has no intervals, so Intervals is null for it.
		/// </summary>
		private ICollection _intervals;
		private bool _end;
		private bool _error;
		/// <summary>
		/// Stays at MinValue unless the three-argument constructor is used.
		/// </summary>
		private DateTime _date = DateTime.MinValue;
		private string _errMsg = String.Empty;
			
		/// <summary>
		/// Creates an error event.
		/// </summary>
		public NewMarketIntervalDataEventArgs(string errMsg)
		{
			_errMsg = errMsg;
			_error = true;
		}

		/// <summary>
		/// Creates an event for the given intervals.
		/// </summary>
		public NewMarketIntervalDataEventArgs(ICollection intervals)
		{
			this._intervals = intervals;
		}
		
		/// <summary>
		/// Creates an event for the given intervals, date and end flag.
		/// </summary>
		public NewMarketIntervalDataEventArgs(ICollection intervals, DateTime date, bool end)
		{
			this._intervals = intervals;
			
			this._date = date;
			this._end = end;
		}

		/// <summary>
		/// The array of interval data for this event
		/// </summary>
		public ICollection Intervals 
		{
			get{return this._intervals;}
		}

		/// <summary>
		/// The date of the last interval
		/// </summary>
		public DateTime Date
		{
			get{ return _date; }
		}

		/// <summary>
		/// Flag indicating that the last piece of data has been returned.
		/// </summary>
		public bool End
		{
			get{ return _end; }
		}

		/// <summary>
		/// Flag indicating that this is an error event.
		/// </summary>
		public bool Error
		{
			get{ return this._error; }
		}

		/// <summary>
		/// Returns the error message, if this is an error event.
		/// </summary>
		public string ErrorMessage
		{
			get{ return this._errMsg; }
		}
	}
}
