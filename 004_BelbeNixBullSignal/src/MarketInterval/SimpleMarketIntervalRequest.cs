/*
 * Runs a set of per-security IntervalRequests one after another and republishes each result as
 * market interval data. RunRequest copies the dates, record limit, period and security-data flag
 * into each child, subscribes to its events, starts it and blocks until the child completes, fails
 * or Cancel is called. The security attached to each NewIntervalData batch comes from the table
 * filled by AddRequest. SnapshotComplete fires only after the loop ends without cancellation.
 */
using System;
using System.Collections;
using System.Threading;
using BelbeNix.BullSignal.Interval;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	public class SimpleMarketIntervalRequest : MarketIntervalRequest
	{
		private Hashtable _intervalRequests;
		private AutoResetEvent _event = new AutoResetEvent(false);
		private bool _cancelled = false;

		public SimpleMarketIntervalRequest()
		{
			_intervalRequests = Hashtable.Synchronized(new Hashtable());
		}

		public void AddRequest(BelbeNix.BullSignal.Interval.IntervalRequest rq, ISecurity security)
		{
			CheckNotStarted("AddRequest");
			// The child is added before the Started check, so a started child stays in the table
			// when the exception is thrown.
			_intervalRequests.Add(rq, security);
			if (rq.Started)
			{
				throw new ApplicationException("oops");
			}
		}

		private IntervalRequest _currentRequest;
		protected override void RunRequest()
		{
            _currentRequest = null;
			// The loop iterates a copy of the keys. Hashtable order is not insertion order, so the
			// children run in no fixed sequence.
			foreach (IntervalRequest rq in new ArrayList(_intervalRequests.Keys))
			{
                _currentRequest = rq;
				rq.MaxDate = this.MaxDate;
				rq.MinDate = this.MinDate;
				rq.MaxRecords = this.MaxRecords;
				rq.Period = this.Period;
				rq.Subscribe = false;		
		
				rq.GetSecurityData = GetSecurityData;

				rq.Fail += new FailEventHandler(intervalRequest_Fail);
				rq.SnapshotComplete += new EventHandler(intervalRequest_SnapshotCompleted);
				rq.NewIntervalData += new NewIntervalDataEventHandler(intervalRequest_NewIntervalData);

				rq.Start();

				// SnapshotComplete or Fail from the child releases this wait, and a failed child
				// does not stop the loop.
				_event.WaitOne();
                if (_cancelled)
                    return;
			}
            if (!_cancelled)
            OnSnapshotComplete(EventArgs.Empty);		
		}

		private void intervalRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			ArrayList list = new ArrayList();
			
			if (_intervalRequests.Contains(sender))
			{
				e.IntervalCollection.Security = _intervalRequests[sender] as ISecurity;
			}

			list.Add(e.IntervalCollection);
			OnNewIntervalData(new NewMarketIntervalDataEventArgs(list));
		}

		public override void Cancel()
		{
			// The flag is set before the event is released, so RunRequest sees it and returns.
			// Errors from cancelling the running child are ignored.
			_cancelled = true;
			_event.Set();
            try
            {
                if (_currentRequest != null)
                    _currentRequest.Cancel();
            }
            catch { }
			base.Cancel();
		}

		public override int EstimateResultSize()
		{
			// The estimate is the number of child requests, which is one per added security.
			return _intervalRequests.Count;
		}

		#region Event handlers

		private void intervalRequest_SnapshotCompleted(object sender, EventArgs e)
		{
			_event.Set();
		}
		private void intervalRequest_Fail(object sender, FailEventArgs e)
		{
			_event.Set();
		}
		#endregion Event handlers
	}
}
