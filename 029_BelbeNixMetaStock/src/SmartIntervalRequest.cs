/*
 * Chooses how to serve an interval request based on its period. A daily request runs a
 * SearchingIntervalRequest built from this request directly, and any other period wraps that
 * search in an InterdayIntervalRequest. Both inner requests copy this request's RunAsync setting.
 * The outer inner request's new-data, snapshot-complete and fail events are forwarded unchanged.
 * Cancel is passed on to the inner request once RunRequest has created it.
 */
using System;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Summary description for SmartIntervalRequest.
	/// </summary>
	public class SmartIntervalRequest : IntervalRequest {
		private const int DailyPeriod = (int)Period.Day1;

		private IntervalRequest	_implRequest;

		public SmartIntervalRequest() {
		}

		public SmartIntervalRequest(IntervalRequest rq) : base(rq) {
		}

		protected override void RunRequest() {
			IntervalRequest primaryRequest = new SearchingIntervalRequest(this);

			if ((int)Period == DailyPeriod) {
				_implRequest = primaryRequest;
			}
			else {
				_implRequest = new InterdayIntervalRequest(this, primaryRequest);
			}
			primaryRequest.RunAsync = RunAsync;
			_implRequest.RunAsync = RunAsync;

			_implRequest.SnapshotComplete += new EventHandler(implRequest_SnapshotComplete);
			_implRequest.Fail += new FailEventHandler(implRequest_Fail);
			_implRequest.NewIntervalData += new NewIntervalDataEventHandler(implRequest_NewIntervalData);
			_implRequest.Start();
		}

		public override void Cancel() {
			base.Cancel();
			if (_implRequest != null) {
				_implRequest.Cancel();
			}
		}

		private void implRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e) {
			OnNewIntervalData(e);
		}

		private void implRequest_SnapshotComplete(object sender, EventArgs e) {
			OnSnapshotComplete(e);
		}

		private void implRequest_Fail(object sender, FailEventArgs e) {
			OnFail(e);
		}
	}
}
