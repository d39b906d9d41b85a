using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using System.IO;

using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Data
{
	#region IntervalDataSet
	/// <summary>
	/// DataSet of time and price.
	/// </summary>
	[Serializable]
	public class IntervalDataSet : DataSet, ISerializable
	{

		#region Variables
		/// <summary>
		/// The symbol for the interval data.
		/// </summary>
		private Security _security;

		/// <summary>
		/// When true, rows with a close of zero or less are skipped when copied into Data; the raw
		/// interval collection still keeps them.
		/// </summary>
		private bool _discardZeroCloses = true;

		/// <summary>
		/// The period of the interval data.
		/// </summary>
		private Period _period;

		/// <summary>
		/// Whether the symbol represents an index or not.
		/// </summary>
		private bool _isIndex;

		/// <summary>
		/// The request for the data.
		/// </summary>
		[NonSerialized]
		IntervalRequest _request;

		/// <summary>
		/// The interval data.
		/// </summary>
		[NonSerialized]
		private IntervalCollection _intervals;

		/// <summary>
		/// A fast-access copy of the interval data.
		/// </summary>
		[NonSerialized]
		private IntervalCollection _intervalsCopy;

		/// <summary>
		/// The fast-access data is considered dirty and needs updating because
		/// new data has come in.
		/// </summary>
		[NonSerialized]
		private bool _copyDirty = true;

		/// <summary>
		/// The decription of the security.
		/// </summary>
		private string _description;

		/// <summary>
		/// Start time of the data.
		/// </summary>
		[NonSerialized]
		private DateTime _startTime = DateTime.MinValue;

		/// <summary>
		/// End time of the data.
		/// </summary>
		[NonSerialized]
		private DateTime _endTime = DateTime.MinValue;

		/// <summary>
		/// Whether the start/end times since last TimeRangeChanged event was fired.
		/// </summary>
		[NonSerialized]
		private bool _rangeChanged;

		/// <summary>
		/// Maps each foreign symbol seen in SymbolInterval rows to a number from 1 upward; the data
		/// set's own symbol never gets an entry.
		/// </summary>
		Hashtable symbolNums = new Hashtable();
		int symbolNum;
		#endregion

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public IntervalDataSet() : this(null)
		{
		}

		/// <summary>
		/// Constructor that specifies where to invoke events from.
		/// </summary>
		public IntervalDataSet(ISynchronizeInvoke invokeFrom)
		{
			// May be null, as with the parameterless constructor.
			InvokeFrom = invokeFrom;
			_period = Period.Day;
			Data = new SortedArray();
			_intervals = new IntervalCollection();
			string[,] allColumns = {{"Time", "Time"}, {"StartTime", "StartTime"}, {"O", "Open"}, {"H", "High"}, {"L", "Low"}, {"C", "Close"}, {"V", "Volume"}, {"S", "Value"}, {"T", "Trades"}};
			_columns = new DataColumnCollection(allColumns);
		}

		/// <summary>
		/// Sets up all the non-serializable data.
		/// </summary>
		public override void CompleteDeserialize(DeserializeInfo dsi)
		{
			InvokeFrom = dsi.InvokeFrom;
			// The interval collection is not serialized, so it starts empty until the next request
			// delivers data.
			_intervals = new IntervalCollection();
		}

		/// <summary>
		/// Handles special cleanup when class is destroyed.
		/// </summary>
		public override void Dispose()
		{
			// _request is null until a request has run, so the empty catch also absorbs that case;
			// base.Dispose still runs.
			try
			{
				_request.Cancel();
				_request.Dispose();
			}
			catch (Exception)
			{
			}
			base.Dispose();
		}

		/// <summary>
		/// Used in deserialization.
		/// </summary>
		protected IntervalDataSet(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Data = new SortedArray();

			// Set the values of the fields
			Serialization.DeSerialize(this, info, context, typeof(IntervalDataSet));

			// Backward compatibility
			if (_security == null)
			{
				try
				{
					// Older streams stored the symbol under "_symbol", either as a plain string or
					// as a Security.
					object value = info.GetValue("_symbol", typeof(object));
					if (value is string)
					{
						_security = Preferences.DataSource.CreateGenericSecurity((string) value);
					}

					if (value is Security)
						_security = (Security) value;
				}
				catch { }
			}
		}

		/// <summary>
		/// Used in serialization.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			string[] exceptColumns = null;
			// In a dirty test the description is left out, because it is filled from the server
			// and should not by itself mark the object as changed.
			if (context.Context == SerializeMode.DirtyTest)
				exceptColumns = new string[] { "_description" };
			
			Serialization.Serialize(this, info, context, typeof(IntervalDataSet), exceptColumns);
		}

		/// <summary>
		/// The latest date the data is completely up to date.
		/// </summary>
		public override DateTime FirstChoppedDate
		{
			get { return base.FirstChoppedDate; }
			set
			{
				base.FirstChoppedDate = value;
				// The fast-access copy is trimmed at this date, so it must be rebuilt on next
				// read.
				lock (this)
					_copyDirty = true;
			}
		}

		/// <summary>
		/// Whether there is a request to the server for a symbol in the midst of being processed.
		/// </summary>
		public bool SnapshotRunning { get { return _request != null && !_request.SnapshotCompleted; } }

		/// <summary>
		/// Interval used after the server centres the data around a period.
		/// </summary>
		public Period Period
		{
			get { return _period; }
			set { _period = value; }
		}

		/// <summary>
		/// The Security.
		/// </summary>
		public override Security Security
		{
			get { return _security; }
			set
			{
				_security = value;
				_description = null;
				// The value must not be null, because its Symbol is read here.
				_isIndex = Misc.IsIndex(_security.Symbol);
				lock (this)
				{
					// Renaming the collection also clears its description and forces the
					// fast-access copy to be rebuilt.
					if (_intervals !=null && _intervals.Symbol != Symbol)
					{
						_intervals.Symbol = Symbol;
						_intervals.Description = null;
						_copyDirty = true;
					}
				}

			}
		}
	
		/// <summary>
		/// Whether to discard data in the database that has close prices of zero.
		/// </summary>
		public bool DiscardZeroCloses
		{
			get { return _discardZeroCloses; }
			set { _discardZeroCloses = value; }
		}

		/// <summary>
		/// The interval data.  Use this for read-only manipulations only.  Do not update.
		/// </summary>
		public IntervalCollection IntervalCollection
		{
			get
			{
				return _intervals;
			}
		}

		/// <summary>
		/// The interval data.  Prefer this to IntervalCollection if not in a lock statement.
		/// </summary>
		public IntervalCollection SafeIntervalCollection
		{
			get
			{
				lock (this)
				{
					// The copy is rebuilt only after a change; otherwise the same instance is
					// handed out again, so callers see one snapshot until new data arrives.
					if (_copyDirty)
					{
						_intervalsCopy = new IntervalCollection(_intervals);
					}
					_copyDirty = false;
					// Rows at or after the chop date are cut from the copy only; _intervals keeps
					// them. For example, with 10 rows and the first chopped row at index 7, rows 7
					// to 9 are removed.
					if (FirstChoppedDate != DateTime.MaxValue)
					{
						int firstChoppedIndex = _intervalsCopy.IndexOrNextOf(FirstChoppedDate);
						if (firstChoppedIndex < _intervalsCopy.Count)
							_intervalsCopy.RemoveRange(firstChoppedIndex, _intervalsCopy.Count - firstChoppedIndex);
					}
				}//lock (this)
				return _intervalsCopy;
			}
		}


		/// <summary>
		/// The name of the data set.
		/// </summary>
		public override string Name
		{
			get
			{
				if (_description == null)
					return Symbol;
				else
					return _description;
			}
		}

		/// <summary>
		/// The start time of the range of data.  Times outside of this range have not yet
		/// been	 requested, or are empty.
		/// </summary>
		public override DateTime StartTime { get { return _startTime; } }

		/// <summary>
		/// The end time of the range of data.  Times outside of this range have not yet
		/// been	 requested, or are empty.
		/// </summary>
		public override DateTime EndTime { get { return _endTime; } }

		/// <summary>
		/// Whether there is material volume data in this data set.
		/// </summary>
		public bool HasVolume { get { return Period >= Period.Hour || !_isIndex;  } }

		/// <summary>
		/// Whether there is material value data in this data set.
		/// </summary>
		public bool HasValue
		{
			get { return !_isIndex; }
		}

		/// <summary>
		/// Whether there is material trades data in this data set.
		/// </summary>
		public bool HasTrades
		{
			get { return !_isIndex; }
		}

		/// <summary>
		/// Clears the data.
		/// </summary>
		private void Clear()
		{
			// Foreign symbol numbering restarts, so numbers are only consistent within one
			// request.
			symbolNums.Clear();
			symbolNum = 0;
			if( Data != null )
				Data.Clear();
			lock (this)
			{
				if (_intervals != null)
				{
					_intervals.Clear();
					_intervals.SecurityData?.Clear();
				}
				_copyDirty = true;
			}
			// Forces a TimeRangeChanged once the next snapshot completes, even if the new range
			// matches the old one.
			_rangeChanged = true;
			OnInvalidateData(EventArgs.Empty);
		}

		/// <summary>
		/// Refreshes (re-requests) the data from the server.
		/// </summary>
		public override void Refresh()
		{
			// All history is requested, from MinValue to MaxValue, and the server may split the
			// reply across several NewIntervalData events.
			IntervalRequest request = _security.CreateIntervalRequest();
			request.Period = _period;
			request.MinDate = DateTime.MinValue;
			request.MaxDate = DateTime.MaxValue;
			request.IncludeSnapshotData = true;

			// Live subscription is only requested while connected, and only if the preference for
			// this period's class is on.
			if( Preferences.ConnectedToServer )
			{
				if (PeriodInfo.IsIntraDay(_period) && Preferences.SubscribeIntraday )
					request.Subscribe = true;
				if (_period ==Period.Day && Preferences.SubscribeDaily )
					request.Subscribe = true;
				if (_period > Period.Day && Preferences.SubscribeInterday )
					request.Subscribe = true;

			}
			

			if(request is SmartIntervalRequest)
			{
				SmartIntervalRequest smart = (SmartIntervalRequest) request;
				smart.CheckServerIfNotFound = Preferences.CheckMissingSymbols && Preferences.ConnectedToServer;
				smart.UseDBForIntraday = Preferences.TradeShowMode;
			}

			RunRequestExplicit(request);
		}

		/// <summary>
		/// Runs the the given request.
		/// </summary>
		public void RunRequestExplicit(IntervalRequest request)
		{
			// The old request is unhooked before it is replaced, so a late reply from it cannot
			// add rows to the cleared data.
			if (_request != null)
			{
				_request.Cancel();
				_request.NewIntervalData -= Request_NewIntervalData;
				_request.SnapshotComplete -= Request_SnapshotComplete;
				_request.Fail -= Request_Fail;
				_request.Dispose();
			}
			// Clear runs before the new request starts, so no stale rows mix with the new reply.
			Clear();
			_request = request;
			_request.GetSecurityData = true;
			_request.InvokeFrom = InvokeFrom;
			_request.NewIntervalData += Request_NewIntervalData;
			_request.SnapshotComplete += Request_SnapshotComplete;
			_request.Fail += Request_Fail;
			_request.Start();
		}

		/// <summary>
		/// Handles a data request failing by displaying an error message.
		/// </summary>
		void Request_Fail(object sender, FailEventArgs e)
		{
			// Failures are silent for symbols containing a dot once some rows have loaded.
			if (Count > 0 && Symbol.IndexOf(".") >= 0)
				return;
			string errorMessage = "A problem occured while loading " + PeriodInfo.ToString(_request.Period).ToLower() + " data for " + Symbol;

			ExceptionFailEventArgs ex = e as ExceptionFailEventArgs;

			if (ex == null)
				errorMessage += ":\r\n" + e.Reason;
			else if (StaticInfo.TestMode || !(ex.Exception is SystemException))
				errorMessage += ":\r\n" + e.Reason;

			Logger.Log("Error Reason: " + e.Reason);
			if (ex != null)
				Logger.Log("Error Trace: " + ex.Exception.StackTrace);

			if (errorMessage.IndexOf("Dir ") > -1)
			{
				errorMessage = errorMessage.Replace("Dir ", "Directory ");
				if (errorMessage.Substring(errorMessage.Length - 1) != ".")
					errorMessage += ".";
			}

			// Listeners waiting for the snapshot are released even on failure, including when the
			// message is suppressed.
			OnSnapshotComplete(EventArgs.Empty);
			// A request started before the chart control took the data set has no InvokeFrom and
			// fails on its own thread, where a box hangs the window under Mono. The control runs
			// the request again when it takes the chart, and that failure comes on its thread.
			Request request = (Request)sender;
			if (request.InvokeFrom == null && request.RunAsync)
				return;
			if (Preferences.ErrorSuppresser != null
				&& Preferences.ErrorSuppresser.ShouldSuppressDataError())
				return;

			// messageBoxShown makes sure only one error box is open at a time; other failures
			// arriving during it show nothing.
			if (Preferences.ShowErrorSymbolMessage && !Preferences.messageBoxShown)
			{
				Preferences.messageBoxShown = true;
				MessageBox.Show(errorMessage,
					Preferences.AppName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Preferences.messageBoxShown = false;
			}
		}

		/// <summary>
		/// Handles when a request from the server has completed.
		/// </summary>
		void Request_SnapshotComplete(object sender, EventArgs e)
		{
			// The range event comes before SnapshotComplete, so listeners see the final range
			// first.
			if (_rangeChanged)
			{
				_rangeChanged = false;
				OnTimeRangeChanged(new TimeRangeChangedEventArgs(false));
			}
			OnSnapshotComplete(EventArgs.Empty);
		}

		/// <summary>
		/// Handles when a request from the server with new data has returned.
		/// </summary>
		void Request_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			// get local reference to data offered
			IntervalCollection intervals = e.IntervalCollection;

			// server doesn't have start of week
			if (intervals.Period == Period.Week)
			{
				foreach (Interval interval in intervals)
				{
					// server returns some weeks with monday, some with
					// other days
					while (interval.StartTime.DayOfWeek != DayOfWeek.Monday)
						interval.StartTime = interval.StartTime.AddDays(-1);
				}
			}

			intervals.RemoveEmptyRows(Preferences.DeleteZeroVolumeTicks && !_isIndex);

			if (intervals.Description != null && intervals.Description.Length > 0)
			{
				// A description equal to the symbol is taken only when none is set yet, so it
				// never overwrites a real description.
				if (intervals.Description != Symbol || _description == null)
				{
					_description = intervals.Description;
					lock (this)
					{
						_intervals.Description = intervals.Description;
						_copyDirty = true;
					}
				}//if (intervals.Description != Symbol || _description == null)
			}

			// no work for us to do with empty data set
			if (intervals.Count == 0)
				return;

			// keep fast-access copy of data locked while we're updating
			lock (this)
			{
				// Gaps are padded only when zero-volume ticks are kept and the security is not an
				// index.
				if( !Preferences.DeleteZeroVolumeTicks && !_isIndex )
					intervals.PadForInsertion(_request.PadInfo, _intervals);

				_intervals.AddRange(intervals);
				_intervals.Period = intervals.Period;
				if (intervals.SecurityData != null)
				{
					if (_intervals.SecurityData == null)
						_intervals.SecurityData = intervals.SecurityData;
					else
						foreach (string key in intervals.SecurityData.Keys)
							_intervals.SecurityData[key] = intervals.SecurityData[key];
				}

				_copyDirty = true;
			}

			// copy all data to the plot
			try
			{
				// Chopping is turned off while rows are inserted and turned back on in finally,
				// then SetChopDate applies it again.
				Data.ChopActive = false;
				foreach (Interval interval in intervals)
				{
					IntervalDataRow row = new IntervalDataRow(interval);
					if (interval is SymbolInterval)
					{
						SymbolInterval info = (SymbolInterval) interval;
						if (info.Symbol != Symbol)
						{
							if (!symbolNums.Contains(info.Symbol))
								symbolNums.Add(info.Symbol, ++symbolNum);
							row[IntervalCol.SymbolNum] = (int) symbolNums[info.Symbol];
						}
					}
					// Intraday and daily times are rounded down to the period start so duplicates
					// match the BinarySearch below.
					if (Period <= Period.Day)
						row.Time = PeriodInfo.RoundDown(row.Time, Period);

					if (row.Close > 0 || !_discardZeroCloses)
					{
						// Data.Count == 0 makes the first kept row set both range ends, replacing
						// the MinValue defaults.
						if (row.Time < _startTime || Data.Count == 0)
						{
							_startTime = row.Time;
							_rangeChanged = true;
						}
						if (row.EndTime > _endTime || Data.Count == 0)
						{

							_endTime = row.EndTime;
							_rangeChanged = true;
						} 

						// check to see if that data row already exists
						int pos = Data.BinarySearch(row);
						// A row with a matching key replaces the old one, so updates for the
						// latest bar do not duplicate it.
						if (pos >= 0)
							Data.RemoveAt(pos);

						// add it
						Data.InsertSorted(row);
					}
				}
			}
			finally
			{
				Data.ChopActive = true;
			}

			Data.SetChopDate(FirstChoppedDate);

			if (intervals.Count > 0)
				OnNewData(new NewDataEventArgs(intervals[0].StartTime, intervals[intervals.Count-1].EndTime, !intervals.IsNoMoreResults));
			// Range changes during loading are held back until the snapshot is complete; the event
			// fires only on the final batch.
			if (_rangeChanged && _request.SnapshotCompleted)
			{
				_rangeChanged = false;
				if( intervals.IsNoMoreResults )
					OnTimeRangeChanged( new TimeRangeChangedEventArgs(true) );
			}
		}

		/// <summary>
		/// Returns a string form of the interval data.
		/// </summary>
		public override string ToString()
		{
			return Symbol + " - " + PeriodInfo.ToString(_period);
		}
	}
	#endregion

	#region SpreadDataSet
	/// <summary>
	/// Close-price spread of two interval data sets, matched on equal bar times. A is the main set
	/// by default and supplies the time range.
	/// </summary>
	[Serializable]
	public class SpreadDataSet : DataSet, ISerializable
	{
		#region Variables
		IntervalDataSet _dataSetA;
		IntervalDataSet _dataSetB;
		IntervalDataSet _mainDataSet;
		SpreadType _spreadType;

		[NonSerialized]
		bool _isDirty = true;
		#endregion

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public SpreadDataSet(IntervalDataSet dataSetA, IntervalDataSet dataSetB, SpreadType spreadType)
		{
			_spreadType = spreadType;

			IntervalDataSetA = dataSetA;
			IntervalDataSetB = dataSetB;
			// The main data set decides the shared period when A and B differ.
			_mainDataSet = dataSetA;

			_columns = new DataColumnCollection(1);
			_columns[1].Name = "Spread";
			_columns[1].FormattedName = "Spread";
			Data = new SortedArray();
		}

		/// <summary>
		/// Handles special cleanup when class is destroyed.
		/// </summary>
		public override void Dispose()
		{
			// remove event handlers from underlying datasets
			if (_dataSetA != null)
			{
				_dataSetA.NewData -= DataSet_NewData;
				_dataSetA.InvalidateData -= DataSet_InvalidateData;
				_dataSetA.TimeRangeChanged -= DataSet_TimeRangeChanged;
			}
			if (_dataSetB != null)
			{
				_dataSetB.NewData -= DataSet_NewData;
				_dataSetB.InvalidateData -= DataSet_InvalidateData;
				_dataSetB.TimeRangeChanged -= DataSet_TimeRangeChanged;
			}
			base.Dispose();
		}

		/// <summary>
		/// Used in deserialization.
		/// </summary>
		protected SpreadDataSet(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Data = new SortedArray();
			// Set the values of the fields
			Serialization.DeSerialize(this, info, context, typeof(SpreadDataSet));
		}

		/// <summary>
		/// Used in serialization.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// Set the values of the fields
			Serialization.Serialize(this, info, context, typeof(SpreadDataSet));
		}

		/// <summary>
		/// Sets up all the non-serializable data.
		/// </summary>
		public override void CompleteDeserialize(DeserializeInfo dsi)
		{
			InvokeFrom = dsi.InvokeFrom;

			// Handlers are not serialized, so they are hooked up again here and the spread is
			// recalculated.
			_isDirty = true;

			// install event handlers on underlying datasets
			if (_dataSetA != null)
			{
				_dataSetA.NewData += DataSet_NewData;
				_dataSetA.InvalidateData += DataSet_InvalidateData;
				_dataSetA.TimeRangeChanged += DataSet_TimeRangeChanged;
			}
			if (_dataSetB != null)
			{
				_dataSetB.NewData += DataSet_NewData;
				_dataSetB.InvalidateData += DataSet_InvalidateData;
				_dataSetB.TimeRangeChanged += DataSet_TimeRangeChanged;
			}
		}

		/// <summary>
		/// The operator used in the spread.
		/// </summary>
		public string Operator
		{
			get
			{
				switch (_spreadType)
				{
					case SpreadType.Addition:
						return "+";
					case SpreadType.Subtraction:
						return "-";
					case SpreadType.Division:
						return "/";
					default:
						// An unknown spread type joins the symbols with a space, while Name throws
						// for the same type.
						return " ";
				}
			}
		}

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public override Security Security
		{
			get {return SecurityA;}
			set { _dataSetA.Security = value; }
		}

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public override string Symbol { get { return SymbolA + Operator + SymbolB; } }

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public Security SecurityA
		{
			get { return _dataSetA.Security; }
			set { _dataSetA.Security = value;}
		}

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public Security SecurityB
		{
			get { return _dataSetB.Security;}
			set { _dataSetB.Security = value;}
		}

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public string SymbolA
		{
			get { return SecurityA.Symbol;}
		}

		/// <summary>
		/// The symbol for the spread.
		/// </summary>
		public string SymbolB
		{
			get { return SecurityB.Symbol;}
		}

		/// <summary>
		/// Type of spread operation.
		/// </summary>
		public SpreadType SpreadType
		{
			get { return _spreadType; }
			set { _spreadType = value;}
		}

		/// <summary>
		/// The name of the spread.
		/// </summary>
		public override string Name
		{
			get
			{
				switch (_spreadType)
				{
					case SpreadType.Addition:
						return "Spread - Addition";
					case SpreadType.Subtraction:
						return "Spread - Subtraction";
					case SpreadType.Division:
						return "Relative Strength Comparison";
					default:
						// Only the three known spread types have a name.
						throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// The start time of the range of data.  Times outside of this range have not yet
		/// been	 requested, or are empty.
		/// </summary>
		public override DateTime StartTime { get { return _dataSetA.StartTime; } }

		/// <summary>
		/// The end time of the range of data.  Times outside of this range have not yet
		/// been	 requested, or are empty.
		/// </summary>
		public override DateTime EndTime { get { return _dataSetA.EndTime; } }

		/// <summary>
		/// The period of the data set.
		/// </summary>
		public Period Period 
		{
			get
			{
				if (_mainDataSet == null)
					return _dataSetA.Period;
				else
					return _mainDataSet.Period;
			}

			set
			{
				// Each leg is refreshed only if its period really changes, because Refresh clears
				// its data and requests it again.
				if (_dataSetA.Period != value)
				{
					_dataSetA.Period = value;
						_dataSetA.Refresh();
				}
				if (_dataSetB.Period != value)
				{
					_dataSetB.Period = value;
						_dataSetB.Refresh();
				}
			}
		}

		/// <summary>
		/// Re-requests the data from the server.
		/// </summary>
		public override void Refresh()
		{
			_dataSetA.Refresh();
			_dataSetB.Refresh();
		}

		/// <summary>
		/// Prepare to render chart.
		/// </summary>
		public override void PrepareData()
		{
			// Prepare underlying dataseta
			_dataSetA.PrepareData();
			_dataSetB.PrepareData();

			if (_isDirty)
			{
				// The other leg is made to follow the main set's period; the spread is still
				// worked out right away, on the data already loaded.
				if (_dataSetA.Period != _dataSetB.Period)
				{
					if (_dataSetA == _mainDataSet)
					{
						_dataSetB.Period = _dataSetA.Period;
						_dataSetB.Refresh();
					}
					if (_dataSetB == _mainDataSet)
					{
						_dataSetA.Period = _dataSetB.Period;
						_dataSetA.Refresh();
					}
				}
				CalculateSpreadResults();
			}
		}

		/// <summary>
		/// Handles underlying dataset advising us that the dat arange has changed.
		/// </summary>
		void DataSet_TimeRangeChanged(object sender, TimeRangeChangedEventArgs e)
		{
			OnTimeRangeChanged(e);
		}

		/// <summary>
		/// Handles underlying dataset advising us that new data is available.
		/// </summary>
		void DataSet_NewData(object sender, NewDataEventArgs e)
		{
			_isDirty = true;
			OnNewData(new NewDataEventArgs(e.MoreExpected));
		}

		/// <summary>
		/// Handles underlying dataset advising us that previously available data has changed.
		/// </summary>
		void DataSet_InvalidateData(object sender, EventArgs e)
		{
			// Clears the spread at once; it stays empty until new data marks it dirty and
			// PrepareData runs.
			Data.Clear();
			OnInvalidateData(EventArgs.Empty);
		}

		/// <summary>
		/// The interval data set for the first symbol in the spread.
		/// </summary>
		public IntervalDataSet IntervalDataSetA
		{
			get {return _dataSetA;}
			set
			{
				if (_dataSetA != null)
				{
					// remove event handlers from underlying dataset
					_dataSetA.NewData -= DataSet_NewData;
					_dataSetA.InvalidateData -= DataSet_InvalidateData;
					_dataSetA.TimeRangeChanged -= DataSet_TimeRangeChanged;

					// underlying data will no longer be tracked so make
					// this dataset dirty.
					_isDirty = true;
					Data.Clear();
					OnInvalidateData(EventArgs.Empty);
				}

				// If the main set is being replaced, the new one becomes main.
				if (_mainDataSet == _dataSetA)
					_mainDataSet = value;

				// install the new dataset
				_dataSetA = value;

				if (_dataSetA != null)
				{
					// install event handlers on underlying dataset
					_dataSetA.NewData += DataSet_NewData;
					_dataSetA.InvalidateData += DataSet_InvalidateData;
					_dataSetA.TimeRangeChanged += DataSet_TimeRangeChanged;
				}
			}
		}

		/// <summary>
		/// The interval data set for the second symbol in the spread.
		/// </summary>
		public IntervalDataSet IntervalDataSetB
		{
			get { return _dataSetB; }
			set
			{
				if (_dataSetB != null)
				{
					// remove event handlers from underlying dataset
					_dataSetB.NewData -= DataSet_NewData;
					_dataSetB.InvalidateData -= DataSet_InvalidateData;
					_dataSetB.TimeRangeChanged -= DataSet_TimeRangeChanged;

					// underlying data will no longer be tracked so make
					// this dataset dirty.
					_isDirty = true;
					Data.Clear();
					OnInvalidateData(EventArgs.Empty);
				}

				if (_mainDataSet == _dataSetB)
					_mainDataSet = value;

				// install the new dataset
				_dataSetB = value;

				if (_dataSetB != null)
				{
					// install event handlers on underlying dataset
					_dataSetB.NewData += DataSet_NewData;
					_dataSetB.InvalidateData += DataSet_InvalidateData;
					_dataSetB.TimeRangeChanged += DataSet_TimeRangeChanged;
				}
			}
		}


		/// <summary>
		/// Process the underlying data sets to produce a spread data set.
		/// </summary>
		void CalculateSpreadResults()
		{
			int closeColNum = IntervalCol.Close;

			// Precondition: Time periods and intra-day data are the same for both sets.
			// Zero value data items not skipped.

			Data.Clear();

			int i = 0, j = 0;
			// Merge walk over two time-sorted sets: the leg whose time is behind moves forward,
			// and only equal times make a row. For example, A at 1, 2, 4 and B at 2, 3, 4 gives
			// rows at 2 and 4.
			while (i < _dataSetA.Count && j < _dataSetB.Count)
			{
				// get the times
				DateTime timeA = (DateTime) _dataSetA[i, 0];
				DateTime timeB = (DateTime) _dataSetB[j, 0];

				// check if we need to advance
				if (timeA > timeB)
					++j;
				else if (timeB > timeA)
					++i;
				else
				{
					// make sure the underlying numbers are valid
					if (_dataSetA[i, closeColNum] is double && _dataSetB[j, closeColNum] is double)
					{
						// create the value for this spread data point
						double value1 = (double) _dataSetA[i, closeColNum];
						double value2 = (double) _dataSetB[j, closeColNum];

						double spreadValue = 0;
						bool goodValue = true;
						switch (_spreadType)
						{
							case SpreadType.Addition:
								spreadValue = value1 + value2;
								break;

							case SpreadType.Subtraction:
								spreadValue = value1 - value2;
								break;

							case SpreadType.Division:
								// Division by a zero close gives no row, rather than an infinity.
								if (value2 == 0)
									goodValue = false;
								else
									spreadValue = value1 / value2;
								break;
						}

						// add the data point
						if (goodValue)
						{
							DataRow row = new DataRow(2);
							row.Time = timeA;
							row[1] = spreadValue;
							Data.InsertSorted(row);
						}
					}
					++i;
					++j;
				}
			}

			Data.SetChopDate(FirstChoppedDate);
			_isDirty = false;
		}

		/// <summary>
		/// Switched the symbols around.
		/// </summary>
		public void SwapSymbols()
		{
			// Event handlers stay attached because both sets are still in use; the main set is not
			// changed.
			IntervalDataSet dataSetSwap = _dataSetA;
			_dataSetA = _dataSetB;
			_dataSetB = dataSetSwap;
			_isDirty = true;
		}


		/// <summary>
		/// True when the given set is either leg of the spread.
		/// </summary>
		public override bool DependsOn(DataSet dataSet)
		{
			return _dataSetA == dataSet || _dataSetB == dataSet;
		}
	}
	#endregion
}
