/*
 * Runs one intraday snapshot update as an IUpdateTask. StartUpdate creates and starts a
 * RemotingMarketIntervalRequest for a live snapshot, using the delay flag given to the
 * constructor. The data event writes every bar to Live_Snapshot with clearFirst set, so the table
 * ends up holding only the new snapshot. Success raises StatusChanged and then UpdateComplete; an
 * error raises ExceptionThrown only.
 */
using System;

using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Asks the server for the intraday snapshot of the whole market (live or delayed) and puts
	/// it in place of the one in Live_Snapshot.
	/// </summary>
	public class LiveSnapshotUpdater : IUpdateTask
	{
		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event ExceptionEventHandler ExceptionThrown;

		/// <summary>
		/// Passed unchanged to the request's Snapshot_Delay.
		/// </summary>
		private bool _snapshotDelay;
		private RemotingMarketIntervalRequest _request;
		private int _percent;
		private string _statusText = "Requesting snapshot...";
		private string _report = "";

		public LiveSnapshotUpdater(bool snapshot_delay)
		{
			_snapshotDelay = snapshot_delay;
		}

		public bool PerformStartupChecks()
		{
			return false;
		}

		public void StartUpdate()
		{
			// Resetting the report and percentage, and building a fresh request, lets StartUpdate
			// be called again.
			_report = "";
			_percent = 0;
			_request = new RemotingMarketIntervalRequest();
			_request.HistoricalSnapshot = false;
			_request.LiveSnapshot = true;
			_request.Snapshot_Delay = _snapshotDelay;
			_request.NewMarketIntervalData += new NewMarketIntervalDataEventHandler(Request_NewMarketIntervalData);
			_request.Start();
		}

		private void Request_NewMarketIntervalData(object sender, NewMarketIntervalDataEventArgs e)
		{
			try
			{
				// An error event follows the same path as a failed write: into the catch block,
				// which raises ExceptionThrown and returns before UpdateComplete.
				if (e.Error)
					throw new ApplicationException(e.ErrorMessage);
				// The delete and the inserts commit together, so a failed write leaves the
				// previous snapshot in place.
				int count = DataUpdater.WriteIntervals(e.Intervals, "Live_Snapshot", "AsxDate", true);
				_report = string.Format("{0} snapshot record{1} updated.", count, count != 1 ? "s" : "");
				// PercentComplete goes straight from 0 to 100 with no values in between.
				_percent = 100;
				if (StatusChanged != null)
					StatusChanged(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				if (ExceptionThrown != null)
					ExceptionThrown(this, new ExceptionEventArgs(ex));
				return;
			}
			if (UpdateComplete != null)
				UpdateComplete(this, EventArgs.Empty);
		}

		public void CancelUpdate()
		{
			// Before StartUpdate, _request is null and cancelling does nothing.
			if (_request != null)
				_request.Cancel();
		}

		public bool CanBeCancelled
		{
			get { return true; }
		}

		public bool CancelButWaitTilFinish
		{
			get { return false; }
		}

		public int PercentComplete
		{
			get { return _percent; }
		}

		public string StatusText
		{
			get { return _statusText; }
		}

		public string Report
		{
			get { return _report; }
		}
	}
}
