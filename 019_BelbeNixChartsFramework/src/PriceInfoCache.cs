/*
 * Supplies price fields for securities from daily market data fetched through
 * SourceManager.DataSource and kept in a Hashtable keyed by symbol. Each public lookup first calls
 * AddSecurity or AddSecurityWithDate, which builds a MarketIntervalRequest for the symbols that
 * need data. The request's NewMarketIntervalData handler stores each returned IntervalCollection
 * under its symbol. GetInterval and GetPreviousInterval then read the last and second-to-last
 * entries of that collection. When no collection has been stored for a symbol, lookups for it
 * return null.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Caches one IntervalCollection of daily intervals per symbol. A symbol is fetched only when
    /// it is missing, and its entry stays until Clear or a by-date request, which drops it
    /// after use.
    /// </summary>
    public class PriceInfoCache : ISecurityInfoProvider
    {
        #region Public Methods

        public PriceInfoCache()
        {
            _securityInfo = new Hashtable();
        }

        /// <summary>
        /// Fetches the symbol if it is not cached, then returns the newest interval, which is the
        /// last one in the collection; it returns null if nothing was stored for the symbol.
        /// </summary>
        public Interval GetInterval(string symbol)
        {
            AddSecurity(SecurityFactory.Create(symbol));

            if (_securityInfo[symbol] is IntervalCollection)
            {
                return ((IntervalCollection) _securityInfo[symbol])[((IntervalCollection)_securityInfo[symbol]).Count-1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the (2nd to) last available price interval for this security.
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public Interval GetPreviousInterval(string symbol)
        {
            AddSecurity(SecurityFactory.Create(symbol));

            // Two intervals are required: the normal fetch asks for two daily records, so with
            // both present, index Count-2 is 0, the day before the newest.
            if (_securityInfo[symbol] is IntervalCollection &&  ((IntervalCollection)_securityInfo[symbol]).Count >= 2)
            {
                return ((IntervalCollection)_securityInfo[symbol])[((IntervalCollection) _securityInfo[symbol]).Count - 2];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps one security in a list so that single and batch requests share AddSecurities; a
        /// null security is ignored.
        /// </summary>
        public void AddSecurity(Security security)
        {
            if (security != null)
            {
                SecurityList symbolArrayList = new SecurityList();
                symbolArrayList.Add(security);
                AddSecurities(symbolArrayList);
            }
        }

        public void AddSecurityWithDate(Security security, DateTime date)
        {
            if (security != null)
            {
                SecurityList symbolArrayList = new SecurityList();
                symbolArrayList.Add(security);
                AddSecuritiesWithDate(symbolArrayList, date);
            }
        }

        public void AddSecurities(SecurityList seclist)
        {
            SecurityList newlist =new SecurityList();
            
            foreach (Security security in seclist)
            {
                // Only symbols with no cached entry go into the request, so a cached symbol is not
                // fetched again here, and no request is made when every symbol is cached.
                if (_securityInfo[security.Symbol] == null)
                {
                    newlist.Add(security);
                }
            }
            
            if (newlist.Count > 0)
            {
                PrepareLastPriceData(newlist);
            }
        }

        public void AddSecuritiesWithDate(SecurityList seclist, DateTime date)
        {
            SecurityList newlist = new SecurityList();

            foreach (Security security in seclist)
            {
                // Always refetch: a by-date request replaces any cached entry until
                // GetPriceFieldInfoByDate has read it and drops it.
                if (_securityInfo[security.Symbol] != null)
                {
                    _securityInfo.Remove(security.Symbol);
                }

                newlist.Add(security);
            }

            // Unlike AddSecurities, this makes the request even when the list is empty.
            PreparePriceDataByDate(newlist, date);
        }

        public object GetPriceFieldInfo(Security security, PriceField field)
        {
            return GetPriceFieldInfo2(security, field,true);
        }

        public object GetPriceFieldInfo2(Security security, PriceField field, bool wait)
        {
            AddSecurity(security);

            Interval intervalObject;

            if (wait)
            {
                // wait for retreieving to finish, won't wait more than 2 times
                int counter = 2;
                int count = 0;
                // The loop ends as soon as the entry appears; if it never does, GetInterval below
                // asks for the symbol again and may still return null.
                while (_securityInfo[security.Symbol] == null && counter > count)
                {
                    count++;
                    System.Threading.Thread.Sleep(200);
                }
            }

            // get interval here, because they may have changed. e.g. IntervalId = 0 changed to previous interval id
            intervalObject = GetInterval(security.Symbol);

            if (intervalObject == null)
            {
                return null;
            }
            
            switch (field)
            {
                case PriceField.Open:
                    return intervalObject.Open;
                case PriceField.High:
                    return intervalObject.High;
                case PriceField.Low:
                    return intervalObject.Low;
                // Close and Last both read the Close of the newest interval.
                case PriceField.Close:
                case PriceField.Last:
                    return intervalObject.Close;
                case PriceField.Volume:
                    return intervalObject.Volume;
                // The previous close comes from the second-to-last interval, so it is null when
                // only one daily record was returned.
                case PriceField.PreviousClose:
                    Interval previousInterval = GetPreviousInterval(security.Symbol);
                    
                    if (previousInterval == null)
                    {
                        return null;
                    }
                    else
                    {
                        return previousInterval.Close;
                    }
                case PriceField.IntervalEnd:
                    return intervalObject.EndTime;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Forces a fresh one-record fetch bounded by the date, reads it, and drops the entry at
        /// once, so later GetPriceFieldInfo calls fetch the latest data instead of this dated
        /// interval. Only Open, High, Low, Close and Volume are served; any other field, including
        /// Last and PreviousClose, gives null.
        /// </summary>
        public object GetPriceFieldInfoByDate(Security security, PriceField field, DateTime date)
        {
            AddSecurityWithDate(security, date);

            Interval intervalObject = GetInterval(security.Symbol);
            _securityInfo.Remove(security.Symbol);

            if (intervalObject == null)
            {
                return null;
            }
            
            switch (field)
            {
                case PriceField.Open:
                    return intervalObject.Open;
                case PriceField.High:
                    return intervalObject.High;
                case PriceField.Low:
                    return intervalObject.Low;
                case PriceField.Close:
                    return intervalObject.Close;
                case PriceField.Volume:
                    return intervalObject.Volume;
                default:
                    return null;
            }
        }

        public DateTime LatestDateInDB
        {
            get
            {
                // DateTime.MinValue marks a value not yet read, so the data source is asked only
                // once until Clear resets it.
                if (_latestDataDate==DateTime.MinValue)
                {
                    _latestDataDate = SourceManager.DataSource.DailyDataRange("").End;
                }
                return _latestDataDate;
            }
        }

        /// <summary>
        /// Resets both cached values, so the next lookups and the next LatestDateInDB read go back
        /// to the data source.
        /// </summary>
        public void Clear()
        {
            _latestDataDate = DateTime.MinValue;
            _securityInfo.Clear();
        }
        #endregion

        #region Private Methods
        private void PrepareLastPriceData(SecurityList seclist)
        {
            MarketIntervalRequest request = SourceManager.DataSource.CreateMarketIntervalRequest();
            
            request.LiveSnapshot = false;
            // Two daily records up to today give GetInterval the newest one and
            // GetPreviousInterval the one before it.
            request.MaxRecords = 2;
            request.Period = Period.Day;
            request.MaxDate = DateTime.Today;
            request.GetSecurityData = false;
            request.RunAsync = false;
            request.Securities = seclist;
            // The handlers are attached before Start so that returned data can fill the cache.
            request.Fail += new FailEventHandler(Request_Fail);
            request.NewMarketIntervalData += new NewMarketIntervalDataEventHandler(Request_NewMarketInterval);
            request.SnapshotComplete += new EventHandler(Request_SnapshotComplete);

            request.Start();
        }

        private void PreparePriceDataByDate(SecurityList seclist, DateTime date)
        {
            // MaxDate works out to date.Date; for example, a date three days before today, at any
            // time of day, gives diff.Days = -3 and a MaxDate of today minus three days, with
            // MaxRecords limiting the reply to one daily record.
            TimeSpan diff = date.Date - DateTime.Today;

            MarketIntervalRequest request = SourceManager.DataSource.CreateMarketIntervalRequest();

            request.LiveSnapshot = false;
            request.MaxRecords = 1;
            request.Period = Period.Day;
            request.MaxDate = DateTime.Today.AddDays(diff.Days);
            request.GetSecurityData = false;
            request.RunAsync = false;
            request.Securities = seclist;
            request.Fail += new FailEventHandler(Request_Fail);
            request.NewMarketIntervalData += new NewMarketIntervalDataEventHandler(Request_NewMarketInterval);
            request.SnapshotComplete += new EventHandler(Request_SnapshotComplete);

            request.Start();
        }
        /// <summary>
        /// Only warns the user and stores nothing in the cache.
        /// </summary>
        private void Request_Fail(object sender, FailEventArgs e)
        {
            MessageHelper.ShowWarningMessage("Error in get price information.", Preferences.AppName);
        }

        private void Request_SnapshotComplete(object sender, EventArgs e)
        {
        }

        private void Request_NewMarketInterval(object sender, NewMarketIntervalDataEventArgs e)
        {
            // Lookups find the entry only when this Symbol equals the Security.Symbol used for the
            // request.
            foreach (IntervalCollection interval in e.Intervals)
            {
                _securityInfo.Add(interval.Symbol, interval);
            }
        }

        #endregion
        #region Private Fields

        //============================================================

        DateTime _latestDataDate=DateTime.MinValue;
        /// <summary>
        /// Maps a symbol string to its IntervalCollection; a null lookup means the symbol was never
        /// fetched or its entry was dropped.
        /// </summary>
        Hashtable _securityInfo; //storing updated prices

        //============================================================

        #endregion
    }
}
