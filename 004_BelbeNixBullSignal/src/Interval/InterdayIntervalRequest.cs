/*
 * Turns a daily interval request into a request for a longer period. On start it forces the inner
 * request to daily, copies the symbol and date range into it, hooks its events and starts it. Each
 * daily block the inner request raises is passed straight through when this request is itself
 * daily. Otherwise the block is converted with IntervalCollection.ConvertPeriod, honouring
 * RollingPeriod, and raised as new data. Snapshot completion and failures are forwarded unchanged,
 * and cancelling cancels both requests. Static helpers estimate daily record counts and wrap a
 * daily request when a longer period is needed.
 */
using System;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// This class is used to convert daily interval data to larger intervals e.g Weekly.
	/// </summary>
	public class InterdayIntervalRequest : IntervalRequest
	{
		private IntervalRequest _innerRequest;
		private bool _done;

		#region Constructors and events
		public InterdayIntervalRequest()
		{
		}

		public InterdayIntervalRequest(IntervalRequest rq)
			: base(rq)
		{
		}

		public InterdayIntervalRequest(IntervalRequest rq, IntervalRequest innerRequest)
			: base(rq)
		{
			_innerRequest = innerRequest;
		}

		#endregion
		#region IntervalRequest step implementation

		/// <summary>
		/// The inner request that provides the daily data for conversion
		/// </summary>
		public IntervalRequest InnerRequest
		{
			get
			{
				return _innerRequest;
			}
			set
			{
				// The inner request can only be swapped before this request starts.
				CheckNotStarted("InnerRequest");
				_innerRequest = value;
			}
		}

		protected override void RunRequest()
		{
			_done = false;

			//Check if the period is valid
			if (PeriodInfo.IsIntraDay(Period))
			{
				// Intraday periods are rejected before the inner request is touched.
				throw new PeriodUnsupportedException("Intraday requests are not supported by this data source.");
			}

			if (_innerRequest == null)
			{
				throw new InvalidOperationException("InnerRequest has not been set yet.");
			}

			//Set inner data source and period

			_innerRequest.Period = Period.OneDay;
			// These settings must be copied before the inner request starts, because its setters
			// refuse changes once it has started.
			_innerRequest.Symbol = Symbol;
			_innerRequest.MinDate = MinDate;
			_innerRequest.MaxDate = MaxDate;

			//Subscribe to required handlers
			_innerRequest.SnapshotComplete += new EventHandler(InnerRequest_SnapshotComplete);
			_innerRequest.Fail += new FailEventHandler(InnerRequest_Fail);
			_innerRequest.NewIntervalData += new NewIntervalDataEventHandler(InnerRequest_NewIntervalData);

			_innerRequest.Start();
		}

		public override void Cancel()
		{
			base.Cancel();
			if (_innerRequest != null)
			{
				// The inner request is cancelled too, so it stops producing daily blocks that
				// would be converted for a cancelled request.
				_innerRequest.Cancel();
			}
		}
		#endregion

		#region Inner Request Handling
		private void InnerRequest_SnapshotComplete(object sender, EventArgs e)
		{
			OnSnapshotComplete(e);
		}

		private void InnerRequest_Fail(object sender, FailEventArgs e)
		{
			OnFail(e);
		}

		private void InnerRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			if (Period == Period.OneDay)
			{
				OnNewIntervalData(e);
			}
			else
			{
				if (_done)
				{
					OnFail(new ExceptionFailEventArgs(new BullSignalException("InterdayIntervalRequest does not support aggregating multiple result blocks.")));
				}

				try
				{
					// Conversion errors are wrapped with the original as the inner exception and
					// thrown inside the inner request's event dispatch.
					IntervalCollection newInterval = IntervalCollection.ConvertPeriod(e.IntervalCollection, Period, RollingPeriod, false);
					OnNewIntervalData(new NewIntervalDataEventArgs(newInterval));
				}
				catch (Exception x)
				{
					throw new BullSignalException("Period could not be converted", x);
				}
			}
		}
		#endregion

		#region Static Utility Functions
		public static int ConvertRecordCount(Period from, Period to, int records)
		{
			// A count of int.MaxValue is the unlimited MaxRecords default and passes through
			// unscaled, as does a count when the two periods are equal.
			if (from == to || records == int.MaxValue)
			{
				return records;
			}

			if (from > to)
			{
				throw new ArgumentException("Argument 'from' should be smaller than 'to'.");
			}
			if (from != Period.OneDay)
			{
				throw new ApplicationException("Conversions from non-daily periods not yet implemented.");
			}

			PeriodUnit toUnit = PeriodInfo.GetUnit(to);
			int toQuantity = PeriodInfo.GetQuantity(to);
			switch (toUnit)
			{
				case PeriodUnit.Day:
					// The daily count is the period quantity times a fixed multiplier for the unit
					// times the record count. For example, a Week unit with quantity 2 and 10
					// records gives 2*5*10 = 100.
					return toQuantity * records;
				case PeriodUnit.Week:
					return toQuantity * 5 * records;
				case PeriodUnit.Month:
					return toQuantity * 23 * records;
				case PeriodUnit.Year:
					return toQuantity * 262 * records;
				default:
					throw new ApplicationException("This type of period is not supported for conversion.");
			}
		}
		#endregion
		#region Static Utility Functions
		public static IntervalRequest WrapRequest(IntervalRequest innerRequest, Period innerPeriod, Period requiredPeriod)
		{
			//if one of them is interday and the other is not, then no conversion
			if (innerPeriod == requiredPeriod)
			{
				return innerRequest;
			}

			if (requiredPeriod > Period.OneDay && innerPeriod == Period.OneDay)
			{
				// The wrapper copies its settings from the inner request through the base
				// constructor, and Period is set before it starts.
				return new InterdayIntervalRequest(innerRequest, innerRequest) { Period = requiredPeriod };
			}
			else
			{
				// Any other pair of periods gives null, so callers must check the result.
				return null;
			}

		}
		#endregion
	}
}
