/*
 * Downloads all-market daily data through RemotingAgent one date at a time, blocking the running
 * thread on an AutoResetEvent until a callback arrives. RunRequest walks either an explicit list
 * of dates or every day from MinDate to MaxDate, then may ask for one live intraday snapshot. Each
 * RequestData call registers this object under a fresh GUID and waits up to 15 minutes.
 * ProcessResult, ProcessError, Cancel and OnServerDown release that wait by setting the event.
 * Results arrive as MarketIntervalCollection and are raised as NewMarketIntervalData events.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	/// <summary>
	/// Class provides communication with remote object
	/// </summary>
	public class RemotingMarketIntervalRequest : MarketIntervalRequest, IRemotingRequest
	{
		private AutoResetEvent _ae = new AutoResetEvent(false);
		/// <summary>
		/// Replaced before each date is requested, so RequestID returns the id of the most recent
		/// request.
		/// </summary>
		private Guid _requestId;
		private bool _serverDown;

		private bool _addToRemoteAgent = true;
		public bool AddToRemoteAgent
		{
			set { _addToRemoteAgent = value; }
			get { return _addToRemoteAgent; }
		}

		/// <summary>
		/// Set by ProcessResult and cleared after each date. A wait that ends without a signal
		/// counts as a failure only while this is still false.
		/// </summary>
		private bool _dataReceived = false;

		public RemotingMarketIntervalRequest()
		{
		}

		public bool UseDiscreteDates
		{
			get { return _useDiscreteDates; }
			set { _useDiscreteDates = value; }
		}
		private bool _snapshot_delay = false;
		public bool Snapshot_Delay
		{
			get { return _snapshot_delay; }
			set { _snapshot_delay = value; }
		}

		private bool _useDiscreteDates = false;
		/// <summary>
		/// Read only when UseDiscreteDates is true. Its last entry decides which batch
		/// ProcessResult marks as the final one.
		/// </summary>
		private IList _downloadDates;
		public IList DownLoadDates
		{
			set { _downloadDates = value; }
		}
		protected override void RunRequest()
		{
			if (MaxRecords != Int32.MaxValue) throw new BullSignalException("MaxRecords is not supported by remoting request.");
			if ((int)Period != DailyPeriod) throw new BullSignalException("Only daily period is supported by remoting request.");

			try
			{
				DateTime currentDate = MinDate;

				bool ok = true;
				if (HistoricalSnapshot)
				{
                    if (_useDiscreteDates)
                    {
                        foreach (DateTime date in _downloadDates)
                        {
                            if (Cancelled)
                                break;

                            // A false return means a timeout, which ends the loop and also skips
                            // the live snapshot below.
                            ok = RequestData(date, false);
                            if (!ok)
                                break;
                            _dataReceived = false;                            
                        }
                    }
                    else
                    {
                        // начинаем цикл по все датам и запускае запрос оставновится
                        //когда будет дана команда отмены или будут данные по
                        // запрошенному интервалу
                        //когда сервер перестанет отвечать отпустится семофор
                        while (currentDate <= MaxDate && !Cancelled)
                        {						
                            ok = RequestData(currentDate, false);
                            if (!ok)
                                break;
                            currentDate = currentDate.AddDays(1);
                            _dataReceived = false;
                        }
                    }
				}
				// The live snapshot follows the history, and its date argument is ignored. Its
				// return value is not checked.
				if (LiveSnapshot && ok)
				{					
					RequestData(DateTime.MaxValue, true);					
				}
			}
			catch
			{
				// Any exception here, including one thrown by an agent call, is reported as the
				// server being offline, and the request is then cancelled.
				OnNewIntervalData(new NewMarketIntervalDataEventArgs("Either the server is down or you are offline. All-market request has been cancelled. Please try again later."));
				this.Cancel ();
			}
		}

		/// <summary>
		/// Request single date
		/// </summary>
		/// <param name="date">trading session date</param>
		/// <param name="useLive">use live data (if true date is ignored)</param>
		/// <returns>false if request timed out</returns>
		private bool RequestData(DateTime date, bool useLive)
		{			
			_requestId = Guid.NewGuid();
			
			RemotingAgent.AddRequest(this);
			
			if (useLive)
			{
				RemotingAgent.DataAgent.RequestForIntradaySnapshot(_requestId, Snapshot_Delay);
			}
			else
			{
                                    RemotingAgent.DataAgent.RequestForCompressedAllMarket(date, _requestId);
			}

			// Each date waits up to 15 minutes. Reaching the limit counts as a timeout only if no
			// result arrived and the server was not reported down. Cancel also sets the event, so
			// a cancelled wait returns true and the caller's loop stops on Cancelled.
			TimeSpan span = new TimeSpan(0, 0, 15, 0, 0);

			// ждем семафор со временем спана
			if (_ae.WaitOne(span, false) == false && !_dataReceived && !_serverDown)
			{
				OnNewIntervalData(new NewMarketIntervalDataEventArgs("All-market request has timed out. Please try again later."));

				return false;
			}

			return true;
		}

		public override void Cancel()
		{
			base.Cancel ();

			// отпускаем вре семафоры
			_ae.Set();
		}

		#region IRemotingRequest Members
		public void OnServerUp()
		{
		}
		public void OnServerDown()
		{			
			// Setting this makes the pending wait in RequestData return without the timeout
			// message.
			_serverDown = true;			
			OnNewIntervalData(new NewMarketIntervalDataEventArgs("Either the server is down or you are offline. All market request are cancelled. Please try again later."));
            this.Cancel();
		}
		public void ProcessResult(object data)
		{
			// This flag is set before the type check, so it stays true even if the check throws.
			_dataReceived = true;
			if (!(data is MarketIntervalCollection))
				throw new ArgumentException("Result is of incorrect type");
			try
			{
				MarketIntervalCollection collection = (MarketIntervalCollection)data;

				bool lastDate;
				// Only the collection whose date equals the last discrete date, or MaxDate, is
				// marked last. For example, with MaxDate 5 March only the 5 March collection is
				// marked last.
				if (_useDiscreteDates)
					lastDate = collection.Date == (DateTime)_downloadDates[_downloadDates.Count - 1];
				else
					lastDate = collection.Date == this.MaxDate;

				OnNewIntervalData(new NewMarketIntervalDataEventArgs(collection.List, collection.Date, lastDate));

				OnSnapshotComplete(EventArgs.Empty);

				// The request is unregistered after each result, and RequestData registers it
				// again with a new id for the next date.
				RemotingAgent.CancelRequest(this);
			}
			catch {}
			finally
			{_ae.Set();}
		}
		public void ProcessError(object data)
		{
			// Errors are shown in a message box and then release the waiting thread.
			MessageBox.Show(data.ToString());
			OnSnapshotComplete(EventArgs.Empty);
			RemotingAgent.CancelRequest(this);
			_ae.Set();
		}
		public Guid RequestID
		{
			get {return _requestId;}
		}
		#endregion

        public override int EstimateResultSize()
        {
            throw new UnsupportedServiceException();
        }
    }
}
