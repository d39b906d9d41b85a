/*
 * Requests the list of available all-market dates from the remote agent and blocks up to 15
 * seconds for it. ProcessResult stores the list, sets IsOK and signals the ManualResetEvent.
 * MinDate and MaxDate then read the first and last entries, so they give the real range only when
 * the agent sends the dates in order.
 */
using System;
using System.Collections;
using System.Threading;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	public class RemotingMarketRequestDateList : Request, IRemotingRequest
	{
		private IList _dateList;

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

		public IList DateList
		{
			get {return _dateList;}
		}

		public bool IsOK
		{
			get {return _ok;}
		}

		public RemotingMarketRequestDateList()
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
			// When the agent already reports the server down, nothing is sent and DateList stays
			// null.
			if (RemotingAgent.DataAgent.IsServerDown == false)
			{
				_requestId = Guid.NewGuid();

				RemotingAgent.AddRequest(this);
				RemotingAgent.DataAgent.RequestForAllMarketDateList(_requestId);

				if (_manualResetEvent.WaitOne(new TimeSpan(0, 0, 0, 15, 0), false) == false && !_serverDown && !_receivedData)
				{
					_ok = false;
				}
			}
		}		

		#region IRemotingRequest Members
		public void ProcessResult(object result)
		{			
			// The request is unregistered first, and the stored list is the same object the agent
			// returned.
			RemotingAgent.CancelRequest(this);
			_dateList = (IList)result;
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

		public DateTime MaxDate
		{
			get
			{
				// A missing or empty list, or a last entry that is not a DateTime, yields
				// DateTime.MinValue instead of throwing. For example, before any result arrives,
				// MaxDate returns DateTime.MinValue.
				if (_dateList == null ||
					_dateList.Count == 0)
					return DateTime.MinValue;
				
				try
				{
					return (DateTime)_dateList[_dateList.Count - 1];
				}
				catch
				{
					return DateTime.MinValue;
				}
			}
		}

		public DateTime MinDate
		{
			get
			{
				if (_dateList == null ||
					_dateList.Count == 0)
					return DateTime.MinValue;
				
				try
				{
					return (DateTime)_dateList[0];
				}
				catch
				{
					return DateTime.MinValue;
				}
			}
		}
	}
}
