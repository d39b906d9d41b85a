using System;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// An IntervalRequest that never goes to the server, 
	/// whose results are set explicitly.
	/// </summary>
	public class FauxIntervalRequest : IntervalRequest
	{
		private IntervalCollection _result;

		public FauxIntervalRequest()
		{
		}

		public IntervalCollection Result
		{
			get { return _result; }
			set
			{
				CheckNotStarted("Result");
				_result = value;
			}
		}

		/// <summary>
		/// Without a preset Result, the request fails instead of completing empty. The same
		/// collection instance is handed out on every run.
		/// </summary>
		protected override void RunRequest()
		{
			if (_result == null)
			{
				OnFail(new FailEventArgs("Result has not been set."));
				return;
			}

			OnNewIntervalData(new NewIntervalDataEventArgs(_result));
			OnSnapshotComplete(EventArgs.Empty);
		}
	}
}
