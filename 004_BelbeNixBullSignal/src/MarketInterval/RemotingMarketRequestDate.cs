/*
 * Asks the remote data agent for a single all-market date and waits up to five seconds for the
 * answer on a ManualResetEvent. ProcessResult stores the returned DateTime in Date, marks IsOK and
 * releases the wait. If the agent already reports the server down, nothing is requested and Date
 * stays DateTime.MinValue.
 */
using System;
using System.Threading;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	public class RemotingMarketRequestDate : Request, IRemotingRequest
	{
		private DateTime _date = DateTime.MinValue;
		private Guid _requestId;
		private ManualResetEvent _manualResetEvent = new ManualResetEvent(false);
		private bool _ok;
		private bool _receivedData;
		private bool _serverDown;

		private bool _addToRemoteAgent = true;
		public bool AddToRemoteAgent
		{
			set { _addToRemoteAgent = value; }
			get { return _addToRemoteAgent; }
		}

		public DateTime Date
		{
			get {return _date;}
		}

		public bool IsOK
		{
			get {return _ok;}
		}

		public RemotingMarketRequestDate()
		{
		}
		#region IRemotingRequest Members
		public void OnServerUp()
		{
		}
		public void OnServerDown()
		{			
			_serverDown = true;
		}
		#endregion
		protected override void RunRequest()
		{
			if (RemotingAgent.DataAgent.IsServerDown == false)
			{
				_requestId = Guid.NewGuid();

				RemotingAgent.AddRequest(this);
				RemotingAgent.DataAgent.RequestForAllMarketDate(_requestId);

				// After the wait, IsOK tells the caller whether a date arrived.
				if (_manualResetEvent.WaitOne(new TimeSpan(0, 0, 0, 5, 0), false) == false && !_serverDown && !_receivedData)
				{
					_ok = false;
				}
			}
		}		

		#region IRemotingRequest Members
		public void ProcessResult(object result)
		{			
			RemotingAgent.CancelRequest(this);
			// The cast expects the agent to return a DateTime for this request.
			_date = ((DateTime)result);
			_receivedData = true;
			_ok = true;
			_manualResetEvent.Set();
		}
		public void ProcessError(object data)
		{		
		}
		public Guid RequestID
		{
			get {return _requestId;}
		}
		#endregion

	}
}
