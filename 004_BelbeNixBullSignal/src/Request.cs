/*
 * Runs a subclass's RunRequest either asynchronously through a delegate's BeginInvoke (the
 * default) or synchronously on the caller, and turns any exception it throws into a Fail event.
 * Events go through RaiseEvent. If an InvokeFrom target is set and the request is async, the
 * handlers are posted to that target. If the caller asks for it, they run on a spawned call.
 * Otherwise they run inline. Settings guarded by CheckNotStarted must be set before Start. Cancel
 * only sets a flag, and the posted and spawned paths check it before they deliver any event that
 * is not a failure.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace BelbeNix.BullSignal {
    public abstract class Request : IDisposable {
        #region ----- Public Properties, Methods & Events -----

        protected bool _started;
        private bool _cancelled;
        private bool _snapshotCompleted;

        protected Request(){
        }

        protected abstract void RunRequest();

        public virtual void Start() {
            _started = true;
            if (_runAsync) {
                // Start returns at once and the work runs on another thread; exceptions from that
                // run are caught in RunRequestWrapper, not here.
                new MethodInvoker(RunRequestWrapper).BeginInvoke(null, new object());
                return;
            }

            try {
                RunRequest();
            }
            catch (Exception e1) {
                // Unlike the async wrapper, this path does not call Cancel before it reports the
                // failure.
                OnFail(new ExceptionFailEventArgs(e1));
            }
        }


        // set to false to run in a single thread
        public bool RunAsync {
            get { return _runAsync; }
            // Throws InvalidOperationException once Start has run, because Start has already
            // chosen between the async and the inline path.
            set { CheckNotStarted("RunAsync"); _runAsync = value; }
        }
        private bool _runAsync = true;

        private void RunRequestWrapper() {
            try {
                RunRequest();
            }
            catch (Exception e1) {
                try {
                    // The request is marked cancelled before Fail is raised. FireEvent still
                    // passes FailEventArgs through despite that flag, so the failure reaches
                    // handlers on the async paths too.
                    Cancel();
                }
                catch {
                }

                OnFail(new ExceptionFailEventArgs(e1));
            }
        }

        public bool Started {
            get { return _started; }
        }


        public bool SnapshotCompleted {
            get { return _snapshotCompleted; }
        }

        public virtual void Cancel() {
            _cancelled = true;
        }
        public bool Cancelled {
            get { return _cancelled; }
        }

        public event EventHandler SnapshotComplete;
        public event FailEventHandler Fail;

        public virtual void Dispose() {
        }

        public ISynchronizeInvoke InvokeFrom{
            get { return _invokeFrom; }
            set{ _invokeFrom = value; }
        }
        private ISynchronizeInvoke _invokeFrom = null;



        public virtual bool IsSubscriptionRunning {
            get { 
                return false;
            }
        }

        #endregion

        #region Events: On\*


        protected virtual void OnFail(FailEventArgs e) {
            RaiseEvent(Fail, e);
        }

        protected virtual void OnSnapshotComplete(EventArgs e) {
            // Later calls return here, so SnapshotComplete fires at most once per request.
            if (_snapshotCompleted) {
                return;
            }

            _snapshotCompleted = true;
            RaiseEvent(SnapshotComplete, e);
        }

        protected void RaiseEvent(Delegate eventDelegate, EventArgs eventArgs, bool fireAsync) {
            // Any exception is swallowed, including one thrown by a handler that is called inline,
            // so a failing handler never reaches the catch blocks in Start or RunRequestWrapper.
            try {
                object[] delegateArray = new object[] {
                    this,
                    eventArgs
                };
                if ((eventDelegate == null))
                    return;

                // This needs a synchronizing target such as a form and async mode. Handlers then
                // run on that target's thread without the caller waiting. When RunAsync is false,
                // InvokeFrom is ignored.
                if ((_invokeFrom != null && _runAsync)) {
                    FireEventCallback callback = new FireEventCallback(this.FireEvent);
                    object[] args = new object[] {
                        eventDelegate,
                        delegateArray
                    };

                    _invokeFrom.BeginInvoke(callback, args);
                }
                else if (fireAsync && _runAsync) // spawn new thread
                {

                    new FireEventCallback(this.FireEvent).BeginInvoke(eventDelegate, delegateArray, null, new object());
                }
                else {
                    // The inline path skips FireEvent, so the cancelled check does not apply and
                    // handlers run even after Cancel.
                    eventDelegate.DynamicInvoke(delegateArray);
                }
            }
            catch (Exception) {
            }
        }

        private delegate void FireEventCallback(Delegate eventDelegate, object[] delegateArgs);

        /// Fire an event based on the delegate, only if we haven't
        /// cancelled the subscription
        private void FireEvent(Delegate eventDelegate, object[] delegateArgs) {
            // if we've been cancelled, don't fire the event (a failure is still reported),
            // just in case a user forgot to set Subscribe to false
            if (!_cancelled || delegateArgs[1] is FailEventArgs) {
                // delegateArgs[1] is the EventArgs that RaiseEvent packed, so failures are
                // delivered even after Cancel.
                eventDelegate.DynamicInvoke(delegateArgs);
            }
        }

        protected void RaiseEvent(Delegate eventDelegate, EventArgs eventArgs) {
            RaiseEvent(eventDelegate, eventArgs, false);
        }

        #endregion

        protected void CheckNotStarted(string propName) {
            if (_started) {
                throw new InvalidOperationException("Can not change " + propName + " property after request has been started.");
            }
        }
    }
}
