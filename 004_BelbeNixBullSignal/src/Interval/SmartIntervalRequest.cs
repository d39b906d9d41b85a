using System;

using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	/// <summary>
	/// This class provides a hybrid interval class than choose
	/// when to use interval data interfaces.
	/// </summary>
	public class SmartIntervalRequest : IntervalRequest
	{
		#region Member Variables

		private IntervalRequest _implRequest;
		private bool _checkServerIfNotFound;
		private bool _useDBForIntraday;
		#endregion

		#region Constructors
		public SmartIntervalRequest()
		{
		}

		public SmartIntervalRequest(IntervalRequest rq) : base(rq)
		{
		}

		/// <summary>
		/// Unlike the other settings, this one is not locked once the request has started.
		/// </summary>
		public bool UseDBForIntraday
		{
			get
			{
				return _useDBForIntraday;
			}
			set
			{
				_useDBForIntraday = value;
			}
		}


		#endregion
		#region Public Properties
		/// <summary>
		/// This property determines what the request should do if the
		/// data files for the symbol and period is not available. If set
		/// to true it will ask the server for the symbol, if false it
		/// will fail the request.
		/// </summary>
		public bool CheckServerIfNotFound
		{
			get
			{
				return _checkServerIfNotFound;
			}
			set
			{
				CheckNotStarted("CheckServerIfNotFound");
				_checkServerIfNotFound = value;
			}
		}
		#endregion
		#region IntervalRequest implementation

		/// <summary>
		/// Remote data behind a cache is used when the store has no database for the symbol, or for
		/// intraday periods unless UseDBForIntraday is set; otherwise the local store is read.
		/// </summary>
		protected override void RunRequest()
		{
			if (!BullStore.DatabaseAvailable(Symbol))
			{
				_implRequest = new CacheIntervalRequest(this, new RemotingIntervalRequest(this));
			}
			else if (Period < Period.OneDay && !_useDBForIntraday)
			{
				_implRequest = new CacheIntervalRequest(this, new RemotingIntervalRequest(this));
			}
			else
			{
				BullStoreIntervalRequest request = new BullStoreIntervalRequest(this);
				request.IncludeSnapshotData = _includeSnapshotData; ;
				request.CheckServerIfNotFound = _checkServerIfNotFound;
				_implRequest = request;
			}

			_implRequest.SnapshotComplete += new EventHandler(implRequest_SnapshotComplete);
			_implRequest.Fail += new FailEventHandler(implRequest_Fail);
			_implRequest.NewIntervalData += new NewIntervalDataEventHandler(implRequest_NewIntervalData);

			_implRequest.Start();
		}

		public override void Cancel()
		{
			base.Cancel();
			if (_implRequest != null)
			{
				_implRequest.Cancel();
			}
		}
		#endregion
		#region Implementation Request Handling

		private void implRequest_NewIntervalData(object sender, NewIntervalDataEventArgs e)
		{
			OnNewIntervalData(e);

			// Cancellation during the downstream handler is passed on to the implementation
			// request.
			if (Cancelled)
			{
				Cancel();
			}
		}

		private void implRequest_SnapshotComplete(object sender, EventArgs e)
		{
			OnSnapshotComplete(e);
		}

		private void implRequest_Fail(object sender, FailEventArgs e)
		{
			OnFail(e);
		}

		#endregion
	}
}
