using System;

namespace BelbeNix.BullSignal.Trades
{
    /// <summary>
    /// Class representing a Request for trade Data 
    /// </summary>
    public abstract class TradeRequest : Request
    {
        #region ----- Private Member Variables -----

        private string symbol;


        public event NewTradeDataEventHandler NewTradeData;

        /// <summary>
        /// The defaults leave the date filter open at both ends.
        /// </summary>
        private DateTime minDate = DateTime.MinValue;
        private DateTime maxDate = DateTime.MaxValue;
        private bool subscribe = true;

        #endregion


        #region ----- Constructors & Destructors -----

        public TradeRequest() { }

        /// <summary>
        /// Copies the filter settings of another request so a new, unstarted request can repeat it;
        /// events and started state are not copied.
        /// </summary>
        protected TradeRequest(TradeRequest rq)
        {
            symbol = rq.Symbol;
            minDate = rq.MinDate;
            maxDate = rq.MaxDate;
            subscribe = rq.Subscribe;
        }


        #endregion

        #region ----- Public Properties, Methods & Events -----

        public string Symbol
        {
            get { return symbol; }
            // Every filter setter throws once the request has started, so a running request keeps
            // consistent settings.
            set { CheckNotStarted("Symbol"); symbol = value; }
        }

        /// <summary>
        /// Filter out records with a date less than this date
        /// </summary>
        public DateTime MinDate
        {
            get { return minDate; }
            set { CheckNotStarted("MinDate"); minDate = value; }
        }

        /// <summary>
        /// Filter out records with a date greater than this date
        /// </summary>
        public DateTime MaxDate
        {
            get { return maxDate; }
            set { CheckNotStarted("MaxDate"); maxDate = value; }
        }

        /// <summary>
        /// If Subscribe == true, the subscription will continue indefinitely after the snapshot is complete
        /// </summary>
        public bool Subscribe
        {
            get { return subscribe; }
            set { CheckNotStarted("Subscribe"); subscribe = value; }
        }

        #endregion

        #region ----- Events: On\* -----

        protected virtual void OnNewTradeData(NewTradeDataEventArgs e)
        {
            // Delivered through RaiseEvent, so the InvokeFrom and RunAsync marshalling rules of
            // Request apply.
            RaiseEvent(NewTradeData, e);
        }
        #endregion
    }
}
