using System;
using System.ComponentModel;

namespace BellaTor
{
    /// <summary>
    /// Raised by WatchlistDataRequester when a round of quote updates is done.
    /// </summary>
    public class UpdateCompletedEventArgs : EventArgs
    {
        public object Sender;

        public UpdateCompletedEventArgs(object sender, EventArgs e)
        {
            Sender = sender;
        }
    }

    /// <summary>
    /// A stock's property change, passed on with the stock that changed.
    /// </summary>
    public class StockPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public object Sender;

        public StockPropertyChangedEventArgs(object sender, PropertyChangedEventArgs e)
            : base(e.PropertyName)
        {
            Sender = sender;
        }
    }
}
