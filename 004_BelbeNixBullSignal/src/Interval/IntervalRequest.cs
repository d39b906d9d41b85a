using System;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	#region Event Delegates
	public delegate void NewIntervalDataEventHandler(object sender, NewIntervalDataEventArgs e);
	#endregion

	/// <summary>
	/// This class is the abstract base class that is used to request
	/// interval data from various data sources.  It provides event
	/// handlers for data results.
	/// </summary>
	public abstract class IntervalRequest : Request
	{
		#region Private Member Variables
		private string _symbol;
		private Period _period = Period.OneDay;
		private DateTime _minDate = DateTime.MinValue;
		private DateTime _maxDate = DateTime.MaxValue;
		/// <summary>
		/// int.MaxValue means no record limit; ConvertRecordCount passes this value through
		/// unscaled.
		/// </summary>
		private int _maxRecords = int.MaxValue;
		private bool _subscribe;
		private bool _getSecData;
		private bool _adjustData = true; //dividends and cap changes by default
		private bool _chainSymbols = true;
		private bool _rollingPeriod;
		private bool _padIntraday = true;
		/// <summary>
		/// Cloned so that changing one request's padding does not alter the shared default.
		/// </summary>
		private IntervalPadInfo _padInfo = (IntervalPadInfo)IntervalPadInfo.Default.Clone();
		protected bool _includeSnapshotData;
		#endregion

		#region Events
		public event NewIntervalDataEventHandler NewIntervalData;

		private bool _addToRemoteAgent = true;

		public IntervalRequest()
		{
		}

		/// <summary>
		/// Copies every setting except PadInfo and IncludeSnapshotData, so those keep their
		/// defaults on the copy.
		/// </summary>
		protected IntervalRequest(IntervalRequest rq)
		{
			_symbol = rq.Symbol;
			_period = rq.Period;
			_minDate = rq.MinDate;
			_maxDate = rq.MaxDate;
			_maxRecords = rq.MaxRecords;
			_subscribe = rq.Subscribe;
			_adjustData = rq.AdjustData;
			_padIntraday = rq.PadIntraday;
			_getSecData = rq.GetSecurityData;
			_rollingPeriod = rq.RollingPeriod;
			_chainSymbols = rq.ChainSymbols;
			_addToRemoteAgent = rq.AddToRemoteAgent;

			RunAsync = rq.RunAsync;
			
		}

		#endregion

		#region Public Properties
		public string Symbol
		{
			get
			{
				return _symbol;
			}
			set
			{
				CheckNotStarted("Symbol");
				_symbol = value;
			}
		}

		public bool AddToRemoteAgent
		{
			get { return _addToRemoteAgent; }
			set { _addToRemoteAgent = value; }
		}

		/// <summary>
		/// Lets subclasses change the symbol after the start, bypassing the not-started check in
		/// the Symbol setter.
		/// </summary>
		protected void ChangeSymbol(string newSymbol)
		{
			_symbol = newSymbol;
		}

		public Period Period
		{
			get
			{
				return _period;
			}
			set
			{
				CheckNotStarted("Period");
				_period = value;
			}
		}

		public DateTime MinDate
		{
			get
			{
				return _minDate;
			}
			set
			{
				CheckNotStarted("MinDate");
				_minDate = value;
			}
		}

		public DateTime MaxDate
		{
			get
			{
				return _maxDate;
			}
			set
			{
				CheckNotStarted("MaxDate");
				_maxDate = value;
			}
		}

		public int MaxRecords
		{
			get
			{
				return _maxRecords;
			}
			set
			{
				CheckNotStarted("MaxRecords");
				_maxRecords = value;
			}
		}

		public bool Subscribe
		{
			get
			{
				return _subscribe;
			}
			set
			{
				CheckNotStarted("Subscribe");
				_subscribe = value;
			}
		}

		public bool GetSecurityData
		{
			get
			{
				return _getSecData;
			}
			set
			{
				CheckNotStarted("GetSecurityData");
				_getSecData = value;
			}
		}

		public bool AdjustData
		{
			get
			{
				return _adjustData;
			}
			set
			{
				CheckNotStarted("AdjustData");
				_adjustData = value;
			}
		}

		/// <summary>
		/// Indicates if futures symbols must be combined as a single symbol
		/// </summary>
		public bool ChainSymbols
		{
			get
			{
				return _chainSymbols;
			}
			set
			{
				CheckNotStarted("ChainSymbols");
				_chainSymbols = value;
			}
		}

		public bool PadIntraday
		{
			get
			{
				return _padIntraday;
			}
			set
			{
				CheckNotStarted("PadIntraday");
				_padIntraday = value;
			}
		}

		/// <summary>
		/// Indicates the padding used for intraday periods.  Not
		/// used if PadIntraday is false
		/// </summary>
		public IntervalPadInfo PadInfo
		{
			get
			{
				return _padInfo;
			}
			set
			{
				_padInfo = value;
			}
		}

		/// <summary>
		/// If true, indicates that the period is to be applied rollingly
		/// instead of fixed block of time e.g. Calendar week.
		/// </summary>
		public bool RollingPeriod
		{
			get
			{
				return _rollingPeriod;
			}
			set
			{
				CheckNotStarted("RollingPeriod");
				_rollingPeriod = value;
			}
		}


		public bool IncludeSnapshotData 
		{ 
			get
			{
				return _includeSnapshotData;
			}
			set
			{
				_includeSnapshotData = value;
			}
		}
		#endregion

		#region Virtual methods
		/// <summary>
		/// Subclasses raise results through here so that wrappers subscribed to NewIntervalData
		/// receive them.
		/// </summary>
		protected virtual void OnNewIntervalData(NewIntervalDataEventArgs e)
		{
			RaiseEvent(NewIntervalData, e);
		}
		#endregion
	}
}
