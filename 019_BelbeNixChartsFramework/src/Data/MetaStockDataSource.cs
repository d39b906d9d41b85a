/*
 * Supplies securities and daily price-request objects from the folder in
 * Preferences.MetaStockPath, behind the IDataSource interface. Init only checks the folder and
 * sets the status icon. The symbol list is built lazily by CheckSymbolListReady on the first call
 * to AllSecurities, GetSecurity, GetSecurityName or either search, and those members then read the
 * three shared fields _allSymbols, _securities and _names. Each build also refills the shared
 * Utils.MetaStockMetaDataList with an entry for every symbol location found. After
 * clearAllSymbols, the next lookup rebuilds all three fields, and intraday intervals and trade
 * requests are not offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.BullSignal.Trades;
using BelbeNix.Charts;
using BelbeNix.Common;
using BelbeNix.Controls.Grid;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.MetaStock;
using DevComponents.DotNetBar;
using SmartIntervalRequest = BelbeNix.MetaStock.SmartIntervalRequest;

namespace BelbeNix.ChartsFramework.Data
{
    public class MetaStockDataSource : IDataSource
    {

        /// <summary>
        /// Image index passed to SetDataSourceIcon when the data folder exists;
        /// Image_MetaStockError is used when it does not.
        /// </summary>
        public const int Image_MetaStockOk = 158;
        public const int Image_MetaStockError = 159;
        
        /// <summary>
        /// Daily securities sorted by symbol; null until CheckSymbolListReady runs, and a null
        /// value is what triggers a rebuild.
        /// </summary>
        SecurityList _allSymbols;

        /// <summary>
        /// Symbol to Security lookup; when two securities share a symbol the first one added is
        /// kept here, while _allSymbols keeps both.
        /// </summary>
        Hashtable _securities;
        /// <summary>
        /// Symbol to name lookup, filled alongside _securities with the same first-wins rule.
        /// </summary>
        Hashtable _names;


        #region Implementation of IDataSource

        public void Init()
        {
          
            // Only a folder check; no symbols are read until one is first requested.
            CheckFolder();
        }

        public void ShutDown()
        {
        }

        #endregion

        /// <summary>
        /// Reports the result on the main window's status icon, and every call made while the
        /// folder is missing shows the modal warning again.
        /// </summary>
        public void CheckFolder()
        {
            // check MetaStock path
            if (Directory.Exists(Preferences.MetaStockPath))
            {
                AppRoot.Root.FormMDI.SetDataSourceIcon(Image_MetaStockOk, "Using MetaStock data");
            }
            else
            {
                AppRoot.Root.FormMDI.SetDataSourceIcon(Image_MetaStockError, "Could not find MetaStock data folder");

                MessageBox.Show("Warning: Your Metastock folder:\r\n" +
                    Preferences.MetaStockPath +
                                  "\r\ndoes not exist or could not be accessed.",
                                  Preferences.AppName,
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Clears the shared symbol index so it is read again, re-checks the folder through the
        /// active source, then tells the main window the database changed; the cast throws
        /// InvalidCastException if SourceManager holds another kind of source.
        /// </summary>
        public void OnStatusIconClicked()
        {
            // this resets the symbol index so the index is reloaded
            BelbeNix.MetaStock.SymbolIndex.ClearSharedIndex();
            ((MetaStockDataSource)SourceManager.DataSource).CheckFolder();
            AppRoot.Root.FormMDI.DatabaseUpdated();
        }


        #region Object factory methods

        public IntervalRequest CreateIntervalRequest()
        {
            // The request runs synchronously because RunAsync is switched off before it is
            // returned.
            SmartIntervalRequest result = new SmartIntervalRequest();
            result.RunAsync = false;
            return result;
        }


        public MarketIntervalRequest CreateMarketIntervalRequest()
        {
            return new MSMarketIntervalRequest();
        }

        /// <summary>
        /// Returns the same kind of request as the parameterless overload.
        /// </summary>
        public MarketIntervalRequest CreateMarketIntervalRequest(string name)
        {
            return new MSMarketIntervalRequest();
        }

        public TradeRequest CreateTradeRequest()
        {
            // Trade data is not available from this source, so callers must expect
            // UnsupportedServiceException.
            throw new UnsupportedServiceException();
        }

        public string GetAboutText()
        {
            string s = "";

            // Two tab-separated label and value lines, each ending in CRLF; the folder line shows
            // Preferences.MetaStockPath as stored.
            s = "Data source:\t" + "Metastock data" + "\r\n";
            s += "Data folder:\t" + Preferences.MetaStockPath + "\r\n";

            return s;
        }

        #endregion


        #region Data specification

        public bool SupportsIntradayIntervals
        {
            // Only daily data is served, matching the daily periodicity filter used when symbols
            // are loaded.
            get { return false; }
        }

        public void clearAllSymbols()
        {
            // The next call through CheckSymbolListReady rebuilds the list and both lookup tables.
            _allSymbols = null;
        }

        /// <summary>
        /// The range covers the minimum and maximum dates of the whole shared index rather than one
        /// symbol.
        /// </summary>
        public DateRange DailyDataRange(string symbol = "")
        {
            DateRange result;
            result.Start = SymbolIndex.SharedIndex.MinDate;
            result.End = SymbolIndex.SharedIndex.MaxDate;
            return result;
        }

        #endregion

        #region Securities
        /// <summary>
        /// Double-checked lazy load: the unlocked test lets callers skip the lock once the list is
        /// loaded, and the second test inside the lock stops a thread that waited from loading
        /// again. Because the lock is on the type object, all instances share it.
        /// </summary>
        void CheckSymbolListReady()
        {
            if (_allSymbols != null)
            {
                return;
            }

            lock (typeof(MetaStockDataSource))
            {
                // prevent another thread reaching this code during the time when 
                // we are inside our lock
                if (_allSymbols != null)
                {
                    return;
                }

                // Daily periodicity in the form the index stores it, so only daily entries become
                // securities.
                sbyte periodicity = BelbeNix.MetaStock.Helpers.PeriodToApi(Period.Daily);
                // The list is built locally and assigned to _allSymbols only once filled, so
                // another thread passing the unlocked check never sees a partly built list.
                SecurityList allSymbols = new SecurityList();
                // Both tables start empty on each rebuild, so no entry from an earlier load
                // survives.
                _securities = new Hashtable();
                _names = new Hashtable();

                try
                {

                    // Each element is either a single MSSymbolRef or an ArrayList of them; both
                    // shapes are handled below.
                    ArrayList oList = SymbolIndex.SharedIndex.GetSecurityLocations();
                    // collect all the metastock data
                    BelbeNix.Common.Utils.MetaStockMetaDataList = new List<MetaStockMetaData>();
                    bool boGetData = true;
                    foreach (object o in oList)
                    {

                        MSSymbolRef O = null;
                        // Reset for each entry and cleared only for list entries, whose references
                        // are recorded inside the branch.
                        boGetData = true;

                        if (o is ArrayList)
                        {
                            // For a group, only the first reference can become a security, but
                            // every reference in the group goes into the metadata list.
                            O = (((ArrayList)o)[0]) as MSSymbolRef;

                            ArrayList list = ((ArrayList)o);
                            for (int i = 0; i < list.Count; i++)
                            {
                                MSSymbolRef oS = list[i] as MSSymbolRef;
                                MetaStockMetaData objO;
                                objO = new MetaStockMetaData();
                                objO.Symbol = oS.Symbol;
                                objO.Path = oS.Path;
                                objO.Name = oS.Name;
                                BelbeNix.Common.Utils.MetaStockMetaDataList.Add(objO);
                            }

                            // Stops the group's first reference from being recorded a second time
                            // below.
                            boGetData = false;
                        }
                        else
                        {
                            O = (o as MSSymbolRef);
                        }

                        // Non-daily entries add no security. For example, a group of three
                        // references whose first is daily gives three metadata entries and one
                        // security.
                        if (O != null && O.SecInfo.cPeriodicity == periodicity)
                        {

                            if (boGetData)
                            {
                                MetaStockMetaData objO;
                                objO = new MetaStockMetaData();
                                objO.Symbol = O.Symbol;
                                objO.Path = O.Path;
                                objO.Name = O.Name;
                                BelbeNix.Common.Utils.MetaStockMetaDataList.Add(objO);
                            }

                            // A reference that fails to become a security is skipped and the loop
                            // goes on.
                            try
                            {
                                Security sec = new MetaStockSecurity(O);
                                allSymbols.Add(sec);
                                if (_securities.ContainsKey(sec.Symbol) == false)
                                    _securities.Add(sec.Symbol, sec);
                                if (_names.ContainsKey(sec.Symbol) == false)
                                    _names.Add(sec.Symbol, sec.Name);
                            }
                            catch
                            { ;}

                        }
                    }

                    // Ascending by symbol; no colour list is passed because the rule is symbol
                    // order.
                    allSymbols.Sort(new SecurityComparer(SortRule.Symbol, null, SortDirection.Ascending));
                }
                catch
                { ;}

                // Assigned even if reading the index stopped partway, so a partial or empty list
                // is kept until clearAllSymbols is called.
                _allSymbols = allSymbols;

            } // end lock
        }

        public SecurityList AllSecurities
        {
            get
            {
                CheckSymbolListReady();
                return _allSymbols;
            }
        }

        /// <summary>
        /// An unknown symbol gets a new GenericSecurity rather than null; lookups are
        /// case-sensitive, as Hashtable uses the default string comparison.
        /// </summary>
        public Security GetSecurity(string symbol)
        {
            CheckSymbolListReady();

            if (_securities.Contains(symbol))
                return _securities[symbol] as Security;

            // something went wrong
            return new GenericSecurity(symbol);
        }
        public Security CreateGenericSecurity(string symbol)
        {
            return (new GenericSecurity(symbol));
        }

        /// <summary>
        /// Returns null for an unknown symbol, unlike GetSecurity.
        /// </summary>
        public string GetSecurityName(string symbol)
        {
            CheckSymbolListReady();

            if (_names.Contains(symbol))
                return _names[symbol] as string;

            return null;
        }

        /// <summary>
        /// Case-insensitive prefix match on the symbol for SearchColumn.Symbol and on the name for
        /// any other column. For example, "bh" finds "BHP", and an empty term matches every
        /// security. Results come out in Hashtable order, unsorted.
        /// </summary>
        public SecurityList SearchSecurityByName(string term, SearchColumn searchColumn)
        {
            CheckSymbolListReady();
            SecurityList secs = new SecurityList();

            string termLower = term.ToLower();

            IDictionaryEnumerator enumerator = _securities.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Security sec = enumerator.Value as Security;

                if (sec != null)
                {
                    string match = searchColumn == SearchColumn.Symbol ? sec.Symbol : sec.Name;
                    if (match.ToLower().StartsWith(termLower))
                        secs.Add(sec);
                }
            }

            return secs;
        }

        /// <summary>
        /// term is a comma-separated symbol list, and wrapping it and each symbol in commas allows
        /// only whole entries to match. For example, "bhp,nab" becomes ",bhp,nab,", so "NAB"
        /// matches but "NA" does not. An entry with spaces around its commas, such as " nab", does
        /// not match.
        /// </summary>
        public SecurityList SearchSecurityBySymbolList(string term)
        {
            CheckSymbolListReady();
            SecurityList secs = new SecurityList();

            string termLower = "," + term.ToLower() + ",";  // added commas

            IDictionaryEnumerator enumerator = _securities.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Security sec = enumerator.Value as Security;

                if (sec != null)
                {
                    // look for exact match only
                    string match = sec.Symbol.ToLower();
                    if (termLower.IndexOf("," + match + ",") > -1)
                        secs.Add(sec);
                }
            }

            return secs;
        }



        #endregion

        #region IDataSource Members


        public ISecurityGroup DefaultSecurityGroup
        {
            // A new group object is returned on every read.
            get { return new AllSymbolsGroup(); }
        }

        #endregion
        /// <summary>
        /// GetSnapshotTime
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetSnapshotTime()
        {
            // Always DateTime.MinValue for this source.
            return DateTime.MinValue;
        }

        #region		--< GetDateList >--
        public StringCollection GetDateList(DateTime startDate, DateTime endDate)
        {
            // Always empty, whatever dates are passed.
            return new StringCollection();
        }
        #endregion //--< GetDateList >--




    }
}
