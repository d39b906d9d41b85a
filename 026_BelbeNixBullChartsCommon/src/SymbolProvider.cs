/*
 * Loads price intervals for a symbol on request and waits up to 30 seconds for the data. Each load
 * builds a security through SecurityFactory, starts an interval request for it, and blocks until a
 * data, fail or snapshot-complete event sets the wait handle or the time runs out. Results are
 * cached per instance by symbol, failures included, so a later request for the same symbol returns
 * or rethrows at once without asking again.
 */
namespace BelbeNix.BullCharts.Common;
public class SymbolProvider : BelbeNix.BullScript.ISymbolProvider
{
    public bool _complete;
    public BelbeNix.BullSignal.Interval.IntervalRequest _request;
    public string _symbol;
    /// <summary>
    /// Stores either an IntervalCollection or an Exception for each symbol; the synchronized
    /// wrapper guards against callbacks that arrive on other threads.
    /// </summary>
    private System.Collections.Hashtable _cache = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
    private System.Threading.ManualResetEvent _event = new(false);
    private BelbeNix.Data.Period _period;
    private bool _rollingPeriod;
    /// <summary>
    /// Measured in milliseconds, so 30 * 1000 gives 30 seconds.
    /// </summary>
    private readonly int TimeOut = 30 * 1000;
    public SymbolProvider(BelbeNix.Data.Period period, bool rollingPeriod)
    {
        _period = period;
        _rollingPeriod = rollingPeriod;
    }
    public BelbeNix.Data.IntervalCollection LoadSymbol(string symbol)
    {
        // Locking on the type lets only one load run at a time across all instances, which keeps
        // _symbol and _request tied to a single request.
        lock (typeof(BelbeNix.BullCharts.Common.SymbolProvider))
        {
            if (!_cache.Contains(symbol))
            {
                _symbol = symbol;
                _complete = false;
                // The handle is reset before the request starts, so a signal left over from an
                // earlier load cannot end this wait early.
                _event.Reset();
                var security = BelbeNix.BullCharts.Common.SecurityFactory.Create(symbol);
                _request = security.CreateIntervalRequest();
                _request.Period = _period;
                _request.RollingPeriod = _rollingPeriod;
                _request.GetSecurityData = true;
                _request.Fail += Request_Fail;
                _request.NewIntervalData += Request_NewIntervalData;
                _request.SnapshotComplete += Request_SnapshotComplete;
                _request.AddToRemoteAgent = false;
                _request.Start();
                // The boolean result of the wait is ignored; whether data arrived is judged
                // afterwards from the cache.
                _event.WaitOne(TimeOut, false);
                // Clearing _request makes the handlers ignore any late events from this request.
                _request = null;
            }
            if (_cache.Contains(symbol))
            {
                object value = _cache[symbol];
                // A cached failure is thrown again on every call, wrapped in a new
                // ApplicationException with the original as its inner exception.
                if (value is System.Exception)
                {
                    System.Exception x = (System.Exception)value;
                    throw new System.ApplicationException(x.Message, x);
                }
                else
                {
                    return value as BelbeNix.Data.IntervalCollection;
                }
            }
            else
            {
                // This message is also thrown when the snapshot completed without any data,
                // because nothing was cached in that case.
                throw new System.ApplicationException("Timed out while loading " + symbol + ".");
            }
        }
    }
    private void Request_NewIntervalData(object sender, BelbeNix.BullSignal.Interval.NewIntervalDataEventArgs e)
    {
        // Events from a request other than the current one are ignored.
        if (sender != _request)
        {
            return;
        }
        lock (_cache.SyncRoot)
        {
            // Only the first result for a symbol is kept; later events for that symbol do not
            // replace it.
            if (!_cache.Contains(_symbol))
            {
                _cache[_symbol] = e.IntervalCollection;
            }
        }
        // The handle is set after the cache write, so LoadSymbol finds the data when it wakes.
        _event.Set();
    }
    private void Request_SnapshotComplete(object sender, System.EventArgs e)
    {
        if (sender != _request)
        {
            return;
        }
        // Ends the wait without caching anything, and LoadSymbol then reports a timeout.
        _event.Set();
    }
    private void Request_Fail(object sender, BelbeNix.BullSignal.FailEventArgs e)
    {
        if (sender != _request)
        {
            return;
        }
        lock (_cache.SyncRoot)
        {
            if (!_cache.Contains(_symbol))
            {
                // The failure reason is cached as an exception, which LoadSymbol later rethrows.
                _cache[_symbol] = new System.ApplicationException(e.Reason);
            }
        }
        _event.Set();
    }
}
