/*
 * Fetches interval data through RemotingAgent. Each run registers the request under a fresh id and
 * asks DataAgent for the symbol, period, dates and subscribe flag. Results come back through
 * ProcessResult, which pads intraday blocks when PadIntraday is set, raises them as new data, and
 * raises snapshot completion once.
 */
using System;

using BelbeNix.Data;


namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// Interval class that requests data from the remoted data source.
	/// </summary>
	public class RemotingIntervalRequest: IntervalRequest, IRemotingRequest
	{
		new public bool AddToRemoteAgent
		{
			get { return base.AddToRemoteAgent; }
			set { base.AddToRemoteAgent = value; }

		}

		#region Constructors
		public RemotingIntervalRequest()
		{
		}

		public RemotingIntervalRequest(IntervalRequest rq)
			: base(rq)
		{
		}
		#endregion
		#region IntervalRequest implementation

		private Guid _requestId;
		private DateTime _lastIntervalReceived;
		private DateTime _lastReceivedAt;
		private bool _snapshotDone;

		protected override void RunRequest()
		{
			_requestId=Guid.NewGuid();
			RemotingAgent.AddRequest(this);
			RemotingAgent.DataAgent.RequestForInterval(Symbol, Period, MinDate, MaxDate, Subscribe,_requestId);
		}

		public override void Cancel()
		{
			base.Cancel ();
			try
			{
				// Errors from unregistering are ignored, and the base cancel has already run by
				// then.
				RemotingAgent.CancelRequest(this);
			}
			catch
			{
			}
		}

		#endregion

		#region Implementation of IRemotingRequest

		public void OnServerUp()
		{
			// When the server comes back, the old registration is dropped and the request is rerun
			// under a new id.
			Cancel();
			RunRequest();
		}

		public void OnServerDown()
		{
		}

		public void ProcessResult(object data)
		{
			if( !(data is IntervalCollection) ) throw new ArgumentException("Result is of incorrect type");

			IntervalCollection result = (IntervalCollection)data;

			// An empty result fails the symbol only for daily or shorter periods. An empty result
			// for a weekly request is still raised as data.
			if( result.Count == 0 && Period <= Period.OneDay )
			{
				OnFail(new SymbolFailEventArgs(Symbol));
				return;
			}

			_lastReceivedAt = DateTime.Now;
			if (result.Count > 0) _lastIntervalReceived = result[result.Count-1].StartTime;
			if (PadIntraday && PeriodInfo.IsIntraDay(Period)) result.PadIntervals(PadInfo,false);
			OnNewIntervalData(new NewIntervalDataEventArgs(result));
			
			// Only the first block flagged IsNoMoreResults raises completion; later subscribed
			// blocks just deliver data.
			if(result.IsNoMoreResults && !_snapshotDone)
			{
				_snapshotDone = true;
				OnSnapshotComplete(EventArgs.Empty);
			}
		}

		public void ProcessError(object data)
		{
		}
		#endregion

		#region Implementation of IRequest

		public Guid RequestID
		{
			get
			{
				return _requestId;
			}
		}


		#endregion
	}
}
