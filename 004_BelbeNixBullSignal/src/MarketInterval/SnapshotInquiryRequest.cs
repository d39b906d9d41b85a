using System;
using System.Threading;

namespace BelbeNix.BullSignal.MarketInterval {
    /// <summary>
    /// Asks the remote data service when its snapshot was taken, then waits up to 15 seconds on the
    /// calling background thread for ProcessResult.
    /// </summary>
    public class SnapshotInquiryRequest : Request, IRemotingRequest
 {
        private DateTime _localSnapshotTime = DateTime.MinValue;
        private string _message = "";
        private Guid _requestId;
        bool _addToRemoteAgent = true;
        private ManualResetEvent _manualResetEvent = new ManualResetEvent(false);

        bool _ok = false;
        bool _receivedData = false;
        bool _serverDown = false;

        public DateTime LocalSnapshotTime {
            get {
                return _localSnapshotTime;
            }
        }

        public bool IsOK {
            get {
                return _ok;
            }
        }

        public string Message {
            get {
                return _message;
            }
        }
        
        public void OnServerUp() {

        }

        public void OnServerDown() {
            _serverDown = true;
        }

        protected override void RunRequest() {
            // check that remoting agent is connected
            if (RemotingAgent.DataAgent.IsServerDown) {
                // One reconnect attempt only; if the server is still down, the request ends
                // without asking and IsOK stays false.
                RemotingAgent.DataAgent.Connect();
            }

            if (!RemotingAgent.DataAgent.IsServerDown) {
                // A new id per run so the remote agent can route the reply back to this request.
                _requestId = Guid.NewGuid();
                RemotingAgent.AddRequest(this); // to remote agent.
                _localSnapshotTime = BullStore.LiveSnapshotTime(false);
                RemotingAgent.DataAgent.RequestForSnapshotInquiry(_requestId, _localSnapshotTime);

                //We are still waiting to see what the remote agent will return for the snapshot information
                if (!_manualResetEvent.WaitOne(new TimeSpan(0, 0, 0, 15, 0), false)) {
                    //Timed out
                    if (!_serverDown && !_receivedData) {
                        _ok = false;
                    }
                }
            }
        }

        public void ProcessResult(object result) {
            // we have got a result so we are going to cancel the request and let the ipc know so it wont wait for any more information
            RemotingAgent.CancelRequest(this);

            // The result is expected to be a string; any other type throws InvalidCastException
            // here.
            this._message = (string)result;
            this._receivedData = true;
            this._ok = true;
            // Releases the waiting RunRequest thread; set only after Message and IsOK are written.
            _manualResetEvent.Set();
        }

        public void ProcessError(object data) {

        }

        public Guid RequestID {
            get {
                return this._requestId;
            }
        }

        public bool AddToRemoteAgent {
            get {
                return _addToRemoteAgent;
            }
            set {
                _addToRemoteAgent = value;
            }
        }
    }
}
