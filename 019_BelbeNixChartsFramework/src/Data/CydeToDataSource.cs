/*
 * Supplies the application's data source, backed by a local database and a remote data agent. Init
 * connects the agent, waits briefly for the server, runs startup and integrity checks and may open
 * the download manager; ShutDown trims the cache and detaches the agent, and it needs Init to have
 * run first. Symbol and name lookups load the main Securities table once into three parallel
 * caches. Names for prefixed symbols come from other market databases, loaded per prefix on
 * demand, with fixed fallbacks. Searches query the main database and the other database files with
 * parameterised SQL and return GenericSecurity lists, ignoring database errors.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Windows.Forms;



using DevComponents.DotNetBar;


using BelbeNix.Agent;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;

using BelbeNix.DataManager;

using BelbeNix.Controls.Grid;

using BelbeNix.MetaStock;

using BelbeNix.BullSignal.MarketInterval;


using BelbeNix.BullSignal.Trades;

using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Common;


using System.Collections.Generic;
using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;
using SmartIntervalRequest = BelbeNix.BullSignal.Interval.SmartIntervalRequest;


namespace BelbeNix.ChartsFramework.Data
{
    public class CydeToDataSource : IDataSource
    {
        #region Private Members

        /// <summary>
        /// Static, so it is shared by every instance and the agent's client identity is set only
        /// once per process, even if Init runs again.
        /// </summary>
        private static bool _created = false;

        private AppRoot _appRoot;
        /// <summary>
        /// Filled together by CheckSymbolListReady: the list in symbol order, _securities mapping
        /// symbol to security, and _names mapping symbol to display name.
        /// </summary>
        private BullCharts.Common.SecurityList _allSymbols;
        private Hashtable _securities;
        private Hashtable _names;
        /// <summary>
        /// Fixed display names for some US-prefixed index symbols, keyed in upper case and built on
        /// first need.
        /// </summary>
        private Hashtable _indicesNames;
        /// <summary>
        /// Maps a market prefix to a table from "prefix.symbol" to display name, read from that
        /// market's database.
        /// </summary>
        private Dictionary<string, Hashtable> _otherNames;
        
        #endregion Private Members

        #region IDataSource Members

        /// <summary>
        /// _appRoot is set before any check, so ShutDown can use it even after an early return. If
        /// the database is unreachable, the user is warned and the agent is never started. In trade
        /// show mode all agent work is skipped.
        /// </summary>
        public void Init()
        {

            _appRoot = AppRoot.Root;

            FormMDI frm = _appRoot.FormMDI;

            if (!BullStore.DatabaseAvailable(""))
            {                
                MessageBox.Show("Could not connect to the BullStore database." +
                    "\r\nPlease ensure that it is running, then restart BullCharts.",
                    Preferences.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!Preferences.TradeShowMode)
            {
                DataAgent agent = RemotingAgent.DataAgent;

                if (!_created)
                {
                    agent.ClientAgent = Application.ProductName + " " + Application.ProductVersion.ToString();
                    _created = true;
                }

                agent.RootForm = frm;

                agent.ServerUp += new BelbeNix.Server.AgentProtocol.ServerUpEventHandler(frm.Agent_OnServerUp);
                agent.ServerDown += new BelbeNix.Server.AgentProtocol.ServerDownEventHandler(frm.Agent_OnServerDown);
                agent.ServerMessage += new BelbeNix.Server.AgentProtocol.ServerMessageEventHandler(frm.Agent_OnServerMessage);

                // After Start, the loop below checks IsServerDown every 10 ms for at most 500
                // passes, about five seconds, and then carries on whether or not the server came
                // up.
                agent.Start();

                // Give the DataAgent a chance to connect to the server before
                // proceeding or we'll get a "server is down" message.

                for (int a = 0; (agent.IsServerDown) && (a < 500); a++)
                    System.Threading.Thread.Sleep(10);

                MultiTaskUpdater u = new MultiTaskUpdater(null, true, false);
                // isFirstTime later forces the download manager open even when no new data is
                // flagged.
                bool isFirstTime = u.PerformStartupChecks();

                // When the integrity check fails, the download settings dialog is opened and an
                // application exit is requested. An exception is then thrown so Init never returns
                // normally; errors from the exit request itself are ignored.
                if (DButils.DbIsTamperred())
                {
                    MessageBox.Show("BullStore Database is corrupted.\n\rPlease get Daily data from the server to restore the database.\n\rApplication is forced to terminate.",
                    "Database Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);

                    #region Settings Download
                    IpcChannelClient.openBcDownloaderSettingsDialog();
                    #endregion

                    try
                    {
                        Application.Exit();
                    }
                    catch
                    {
                    }
                    throw new ApplicationException();
                }

                // Downloads are offered only while the server is reachable. With DownloadOnStartup
                // set, new data on the server also opens the download manager.
                if (!agent.IsServerDown)
                {
                    bool autoDownload = isFirstTime;
                    if (Preferences.DownloadOnStartup && !Preferences.TradeShowMode)
                    {
                        if (DataUpdater.IsNewDataAvailable())
                        {
                            autoDownload = true;
                        }
                    }

                    if (autoDownload)
                    {
                        frm.ShowDownloadManager(false);
                    }
                }
            }
        }

        /// <summary>
        /// Cache trimming runs only when the database answers and uses the TrimCache setting, with
        /// 65 as its default. Any error there is ignored, so the agent is still disconnected
        /// afterwards.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                if (BullStore.DatabaseAvailable(""))
                {
                    BelbeNix.BullSignal.BullStore.TrimCache(Registry.GetSetting("TrimCache", 65));
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            FormMDI frm = _appRoot.FormMDI;

            DataAgent agent = RemotingAgent.DataAgent;
            agent.Disconnect();

            // Removing freshly built delegates works because delegates compare equal by target and
            // method. If Init never attached them, as in trade show mode, the removal has no
            // effect.
            agent.ServerUp -= new BelbeNix.Server.AgentProtocol.ServerUpEventHandler(frm.Agent_OnServerUp);
            agent.ServerDown -= new BelbeNix.Server.AgentProtocol.ServerDownEventHandler(frm.Agent_OnServerDown);
            agent.ServerMessage -= new BelbeNix.Server.AgentProtocol.ServerMessageEventHandler(frm.Agent_OnServerMessage);
        }

        /// <summary>
        /// The agent details are best effort: if reading one fails, the lines already added stay
        /// and the rest are skipped.
        /// </summary>
        public string GetAboutText()
        {
            string text = ""; 
            text += "Data source:\tBullStore + DataAgent.Net\r\n";

            try
            {
                DataAgent agent = RemotingAgent.DataAgent;

                text += "User ID:\t\t" + agent.UserID + "\r\n";
                text += "Server address:\t" + agent.Host + "\r\n";
                text += "Server port:\t" + agent.Port + "\r\n";
            }
            catch
            {
            }

            return text;
        }

        public void OnStatusIconClicked()
        {
            RemotingAgent.DataAgent.PropertyBox();
            IpcChannelClient.updateLoginDetails();
        }

        #region Requests

        /// <summary>
        /// Each request copies the adjustment and symbol-chaining preferences as they are when it
        /// is created.
        /// </summary>
        public IntervalRequest CreateIntervalRequest()
        {
            IntervalRequest req = new SmartIntervalRequest();
            req.AdjustData = Preferences.AdjustData;
            req.ChainSymbols = Preferences.LoadSymbolChanges;

            return req;
        }

        public MarketIntervalRequest CreateMarketIntervalRequest()
        {
            MarketIntervalRequest req = new BullStoreMarketIntervalRequest();
            req.AdjustData = Preferences.AdjustData;
            req.ChainSymbols = Preferences.LoadSymbolChanges;

            return req;
        }

        /// <summary>
        /// A symbol whose prefix from DButils.getPrefixSymbol is empty gets the default request; a
        /// prefixed symbol gets a request built for that symbol.
        /// </summary>
        public MarketIntervalRequest CreateMarketIntervalRequest(string symbol)
        {
            MarketIntervalRequest req = null;

            if (DButils.getPrefixSymbol(symbol).Length == 0)
            {
                req = new BullStoreMarketIntervalRequest();
            }
            else
            {
                req = new BullStoreMarketIntervalRequest(symbol);
            }

            req.AdjustData = Preferences.AdjustData;
            req.ChainSymbols = Preferences.LoadSymbolChanges;

            return req;
        }

        #region Trade

        /// <summary>
        /// This source offers no trade requests; every call throws UnsupportedServiceException.
        /// </summary>
        public TradeRequest CreateTradeRequest()
        {
            throw new UnsupportedServiceException();
        }

        #endregion Trade

        #endregion Requests

        #region Data Source Feature Support
        /// <summary>
        /// Shows an information message and returns false unless the configured source is the one
        /// this class serves; UpdateLiveSnapshot checks this first.
        /// </summary>
        public static bool CheckMode()
        {
            if (SourceManager.Source != Source.CydeTo)
            {
                MessageBox.Show("This feature is for use when you have your data source" +
                    "\r\nset as CydeTo. This can be changed in preferences.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }
            return true;
        }

        public bool SupportsIntradayIntervals
        {
            get { return true; }
        }

        public DateRange DailyDataRange(string symbol = "")
        {
            return BullStore.DailyDataRange(symbol);
        }

        #endregion Data Source Feature Support

        #region Security Database

        /// <summary>
        /// Loads only while _allSymbols is null. The collections exist before the query runs, so
        /// after any failure the caches keep the rows read so far and the load is not retried. For
        /// example, a repeated symbol makes Hashtable.Add throw and ends the load.
        /// </summary>
        private void CheckSymbolListReady()
        {
            if (_allSymbols == null)
            {
                _allSymbols = new BullCharts.Common.SecurityList();
                _securities = new Hashtable();
                _names = new Hashtable();

                try
                {
                    using (IDbConnection c = BullStore.CreateConnection(""))
                    {
                        using (IDbCommand command = c.CreateCommand())
                        {
                            c.Open();
                            command.CommandText = "SELECT [Symbol],[Description] FROM Securities ORDER BY [Symbol]";

                            using (IDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string symbol = reader.GetString(0).TrimEnd();
                                    string name = StringTools.NiceCase(
                                        reader.GetString(1).TrimEnd(), symbol);

                                    BullCharts.Common.Security security = new GenericSecurity(symbol);
                                    
                                    _allSymbols.Add(security);
                                    _securities.Add(symbol, security);
                                    _names.Add(symbol, name);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loads a market's table the first time its prefix is requested, opening a connection
        /// named by the prefix plus a trailing dot. The table is stored only after the read
        /// finishes, so a failure leaves the prefix absent and the next call retries. A null
        /// connection stores an empty table, which stops further attempts.
        /// </summary>
        private void CheckOtherNamesReady(string name)
        {
            bool missed_other_name = false;
            if (_otherNames == null)
            {
                missed_other_name = true;
                _otherNames = new Dictionary<string, Hashtable>();
            }
            else
            {
                missed_other_name = !_otherNames.ContainsKey(name);
            }
            if (missed_other_name)
            {
                Hashtable _node_list = new Hashtable();
                string symbol = "";
                string secName = "";

                try
                {
                    using (IDbConnection c = BullStore.CreateConnection(name + "."))
                    {
                        if (c != null)
                        {
                            using (IDbCommand command = c.CreateCommand())
                            {
                                c.Open();
                                command.CommandText = "SELECT [Symbol],[Description] FROM Securities ORDER BY [Symbol]";
                                using (IDataReader reader = command.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        symbol = ""; secName = "";
                                        symbol = reader.GetString(0).TrimEnd();
                                        secName = reader["Description"].ToString();
                                        secName = StringTools.NiceCase(secName.TrimEnd(), symbol);

                                        new GenericSecurity(symbol);

                                        // Keys carry the prefix, so prefix XX with row symbol ABC
                                        // stores "XX.ABC", the full form callers pass in.
                                        _node_list.Add(name + "." + symbol, secName);
                                    }
                                }
                            }
                        }
                    }

                    _otherNames.Add(name, _node_list);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }


            }

        }

        private void CheckOtherMarketIndicesReady()
        {
            if (_indicesNames == null)
            {
                _indicesNames = new Hashtable();
                _indicesNames["US.OUSASPC"] = "S&P Composite"; //US.OUSASPC	S&P Composite	Index
                _indicesNames["US.OJAPDA"] = "Nikkei 225"; //US.OJAPDA	Nikkei 225	Index
                _indicesNames["US.OHKGHSB"] = "Hang Seng"; //US.OHKGHSB	Hang Seng	Index
                _indicesNames["US.OFRACAC"] = "CAC 40"; //US.OFRACAC	CAC 40	Index
                _indicesNames["US.OGERDAX"] = "DAX"; //US.OGERDAX	DAX	Index
                _indicesNames["US.RUSS2000"] = "Russell 2000"; //US.RUSS2000	Russell 2000	Index
                _indicesNames["US.OUSANYC"] = "NYSE Composite"; //US.OUSANYC	NYSE Composite	Index
                _indicesNames["US.OUSANDQ"] = "NASDAQ Composite"; //US.OUSANDQ	NASDAQ Composite	Index
                _indicesNames["US.OUSADJI"] = "Dow Jones Industrials"; //US.OUSADJI	Dow Jones Industrials	Index
                _indicesNames["US.OTHABKS"] = "SET"; //US.OTHABKS	SET	Index
                _indicesNames["US.FTSE"] = "FTSE 100"; //US.FTSE	FTSE 100	Index
                _indicesNames["US.OSINST"] = "Straits Times"; //US.OSINST	Straits Times	Index
                _indicesNames["US.$INDUA"] = "Dow Jones Ind Avg"; //US.$INDUA	Dow Jones Ind Avg	Index
                _indicesNames["US.$COMPQ"] = "NASDAQ Composite"; //US.$COMPQ	NASDAQ Composite	Index
                _indicesNames["US.$NYX"] = "NASDAQ Composite"; //US.$NYX	NASDAQ Composite	Index
                _indicesNames["US.$RUT"] = "Russell 2000"; //US.$RUT	Russell 2000	Index
                _indicesNames["US.$SPX"] = "S&P 500"; //US.$SPX	S&P 500	Index
            }
        }
        #endregion Security Database

        public BullCharts.Common.SecurityList AllSecurities
        {
            get
            {
                CheckSymbolListReady();
                return _allSymbols;
            }
        }

        /// <summary>
        /// Resolves a name in this order: the prefix's own database table, then fixed fallbacks for
        /// symbols starting "$.", "US." and "LSE."; anything else yields null. Symbols of two
        /// characters or fewer return null before any lookup.
        /// </summary>
        private string GetOtherMarketStockName(string symbol)
        {
            //security name for other instruments from another MARKET
            //Example:
            //AT.TN678268Q	TRIGON TOT RET 0% 31NOV11	Mkt Stock
            //NYSE.ACW	ACCURIDE CORP NEW	Mkt Stock

            if (String.IsNullOrEmpty(symbol) || (symbol.Length <= 2))
            {
                return null;
            }

            string name = DButils.getPrefixSymbol(symbol);
            
            CheckOtherNamesReady(name);

            string ret_str = null;

            // The table lookup uses the symbol exactly as passed, so its case must match the
            // stored key; the fallbacks below compare in upper case.
            if (_otherNames.ContainsKey(name))
            {
                Hashtable other_hash = _otherNames[name];
                if (other_hash.ContainsKey(symbol))
                {
                    ret_str = (string)other_hash[symbol];
                    return ret_str;
                }
            }

            //if symbol starts with $. - means currency exchange rate
            if (symbol.StartsWith("$."))
            {
                ret_str = "Currency Exchange Rate";
            }
            else if (symbol.ToUpper().StartsWith("US."))
            {
                // Known index symbols get their fixed name and other US symbols a generic label.
                // Among "LSE." symbols only LSE.UKX gets a specific name.
                CheckOtherMarketIndicesReady();
                if (_indicesNames.Contains(symbol.ToUpper()))
                {
                    ret_str = (string)_indicesNames[symbol.ToUpper()];
                }
                else
                {
                    ret_str = "US Stock";
                }
            }
            else if (symbol.ToUpper().StartsWith("LSE."))
            {
                ret_str = symbol.ToUpper() == "LSE.UKX" ? "FTSE 100" : "UK Stock";
            }

            return ret_str;            
        }

        /// <summary>
        /// An unknown symbol gets a new GenericSecurity that is not cached, so repeated calls
        /// return separate objects that still compare equal by symbol.
        /// </summary>
        public BullCharts.Common.Security GetSecurity(string symbol)
        {
            CheckSymbolListReady();

            if (_securities.Contains(symbol))
            {
                return (BullCharts.Common.Security)_securities[symbol];
            }
            else
            {
                return new GenericSecurity(symbol);
            }
        }

        public BullCharts.Common.Security CreateGenericSecurity(string symbol)
        {
            return new GenericSecurity(symbol); 
        }

        /// <summary>
        /// Names from the main database take priority. A symbol without a dot returns null without
        /// touching any other database.
        /// </summary>
        public string GetSecurityName(string symbol)
        {
            CheckSymbolListReady();
            
            if (_names.Contains(symbol))
            {
                return (string)_names[symbol];
            }

            if (symbol.IndexOf(".") == -1)
            {
                return null;
            }

            string mktStockName = GetOtherMarketStockName(symbol);
            if (!String.IsNullOrEmpty(mktStockName))
            {
                return mktStockName;
            }

            return null;
        }

        /// <summary>
        /// For symbol searches, a term like "xx.ab" whose prefix matches a database file name
        /// without extension, ignoring case, is limited to that database and becomes "AB", since
        /// the replace runs on the upper-cased term. An unmatched prefix leaves the term whole and
        /// searches every database.
        /// </summary>
        public SecurityList SearchSecurityByName(string term, SearchColumn searchColumn)
        {
            SecurityList ret_sec_list = new SecurityList();
            List<string> sqFileList = DButils.getOtherSqlitePathList();

            string dbName = "";
            string filterDbName = "";
            if (searchColumn == SearchColumn.Symbol)
            {
                //get filter database?
                string[] token = term.Split(new char[] { '.' });

                if (token.Length > 1)
                {
                    filterDbName = token[0].ToUpper();
                }
                bool foundDb = false;
                foreach (string fndDBname in sqFileList)
                {
                    dbName = System.IO.Path.GetFileNameWithoutExtension(fndDBname);
                    if (filterDbName == dbName.ToUpper())
                    {
                        foundDb = true;
                        break;
                    }
                }
                //if gets here means nothing found - so empty filterDbName
                if (!foundDb)
                {
                    filterDbName = "";
                }
                else
                {
                    term = term.ToUpper().Replace(filterDbName + ".", "");
                }
            }

            // Without a filter, the main database is searched first and every other database is
            // merged in after it. The 10000 limit is checked only after each merge, so the result
            // can exceed it by one database's matches.
            if (filterDbName.Length == 0)
            {
                ret_sec_list = SearchSecurityByName2(term, searchColumn, "");
            }
            foreach (string t_db_name in sqFileList)
            {
                dbName = System.IO.Path.GetFileNameWithoutExtension(t_db_name);
                if ((filterDbName.Length > 0) && (dbName.ToUpper() != filterDbName))
                {
                    continue;
                }
                ret_sec_list.AddMergeList(SearchSecurityByName2(term, searchColumn, dbName));
                int lim = ret_sec_list.Count;
                if (lim > 10000)
                {
                    break;
                }
            }

            return ret_sec_list;
         }

         /// <summary>
         /// The prefix comes from the whole list string and selects the database; with prefix XX,
         /// "XX.A,XX.B" binds the parameters A and B. Quotes are added when absent and then trimmed
         /// from each item, so quoted and bare lists bind the same values. Any database error
         /// returns whatever was collected so far.
         /// </summary>
         public SecurityList SearchSecurityBySymbolList(string symList)
         {
            SecurityList ret_sec_list = new SecurityList();
            string sqPref = DButils.getPrefixSymbol(symList);
            string dbOtherPath = sqPref;

            if (symList.IndexOf("'") == -1)
            {
                symList = "'" + symList.Replace(",", "','") + "'";
            }
            try
            {
                string connName = dbOtherPath;
                // A non-empty prefix gets ".dummy" appended to form the connection name, as in
                // SearchSecurityByName2; an empty prefix opens with an empty name, like the
                // main-database calls.
                if (dbOtherPath.Length > 0)
                {
                    connName = connName + ".dummy";
                }

                using (IDbConnection c = BullStore.CreateConnection(connName))
                {
                    using (IDbCommand command = c.CreateCommand())
                    {
                        c.Open();
                        if (sqPref.Length > 0)
                        {
                            symList = symList.Replace(sqPref + ".", "");
                        }

                        string[] symbols = symList.Split(',');
                        List<string> paramNames = new List<string>();
                        for (int i = 0; i < symbols.Length; i++)
                        {
                            IDbDataParameter param = command.CreateParameter();
                            param.ParameterName = "@sym" + i;
                            param.DbType = DbType.String;
                            param.Value = symbols[i].Trim().Trim('\'');
                            command.Parameters.Add(param);
                            paramNames.Add(param.ParameterName);
                        }

                        command.CommandText =
                            "SELECT [Symbol],[Description] FROM SECURITIES WHERE [Symbol] in (" + String.Join(",", paramNames) + ")";
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string symbol = reader.GetString(0).TrimEnd();
                                string name = StringTools.NiceCase(
                                    reader.GetString(1).TrimEnd(), symbol);
                                //if not from mainDatabase - append dbName.symbol
                                if ((sqPref.Length > 0) && (sqPref.ToUpper() != "ASX"))
                                {
                                    symbol = sqPref + "." + symbol;
                                }
                                ret_sec_list.Add(new GenericSecurity(symbol));
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return ret_sec_list;
        }

        /// <summary>
        /// Wraps the term in % wildcards unless they are already there, so "AB" and "%AB" both
        /// become "%AB%". An empty db means the main database. A named db gets ".dummy" appended
        /// for the connection, and its symbols come back as db.symbol unless db is the excluded
        /// prefix. Errors leave an empty or partial list.
        /// </summary>
        public SecurityList SearchSecurityByName2(string term, SearchColumn searchColumn, string db)
        {
            if (!term.StartsWith("%"))
            {
                term = "%" + term;
            }
            if (!term.EndsWith("%"))
            {
                term = term + "%";
            }
            SecurityList ret_sec_list = new SecurityList();

            try
            {
                string dbName = db;
                if (db.Length > 0)
                {
                    dbName = dbName + ".dummy";
                }

                using (IDbConnection c = BullStore.CreateConnection(dbName))
                {
                    using (IDbCommand command = c.CreateCommand())
                    {
                        c.Open();
                        // Only the column name is spliced into the SQL, and it is one of two fixed
                        // names; the term itself is bound as a parameter.
                        command.CommandText =
                            "SELECT [Symbol],[Description] FROM SECURITIES WHERE " +
                            (searchColumn == SearchColumn.Symbol ? "[Symbol]" :
                            "[Description]") + " LIKE @term";

                        IDbDataParameter param = command.CreateParameter();
                        param.ParameterName = "@term";
                        param.DbType = DbType.String;
                        param.Value = term;

                        command.Parameters.Add(param);

                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string symbol = reader.GetString(0).TrimEnd();
                                string name = StringTools.NiceCase(
                                    reader.GetString(1).TrimEnd(), symbol);

                                if ((db.Length > 0) && (db.ToUpper() != "ASX"))
                                {
                                    symbol = db + "." + symbol;
                                }
                                ret_sec_list.Add(new GenericSecurity(symbol));
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return ret_sec_list;
        }

        /// <summary>
        /// Callers with snapshot access are rate limited: with the last snapshot at 10:00 and a
        /// 10-minute wait, requests before 10:10 are refused. An unreadable last time counts as
        /// DateTime.MinValue and never blocks. Without access the call is a trial, which first asks
        /// the server synchronously and goes on only if the reply is OK and its trimmed message
        /// reads ok in any case.
        /// </summary>
        public static bool UpdateLiveSnapshot(AppRoot appRoot)
        {
            if (CydeToDataSource.CheckMode())
            {
                bool isTrial = false;

                if ((AppRoot.Root.AccessDetail("Data.Live.MarketSnapshot", false) ? true : false) && (MinimumLiveSnapshotWait > 0))
                {
                    DateTime jt = DateTime.MinValue;
                    try
                    {
                        jt = BullStore.LiveSnapshotTime(true);
                    }
                    catch
                    {
                    }

                    if (DateTime.Now < jt.AddMinutes((double)MinimumLiveSnapshotWait))
                    {
                        MessageBox.Show("Your last snapshot was too recent (at " + jt.ToString("t") + ").\r\nYou may only download a snapshot every " + MinimumLiveSnapshotWait.ToString() + " minute" + (MinimumLiveSnapshotWait != 1 ? "s." : "."), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                }

                isTrial = !appRoot.AccessDetail("Data.Live.MarketSnapshot", false);

                if (isTrial)
                {
                    SnapshotInquiryRequest snap = new SnapshotInquiryRequest();
                    snap.RunAsync = false;
                    snap.Start();

                    if (!snap.IsOK)
                    {
                        MessageBox.Show("Your current plan does not support acccess to data snapshots. Please contact CydeTo for more details.");
                        return false;
                    }

                    if (snap.Message.Trim().ToLower() != "ok")
                    {
                        MessageBox.Show(snap.Message, Preferences.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                return FormDataManager.CollectLiveSnapshot(isTrial);
                
            }
            return false;
        }

        /// <summary>
        /// Minutes required between snapshots, taken from the access details, defaulting to 10; a
        /// value of zero or less turns off the wait check.
        /// </summary>
        public static int MinimumLiveSnapshotWait
        {
            get { return AppRoot.Root.AccessDetail("Data.Live.MarketSnapshot.MinWait", 10); }
        }

        public ISecurityGroup DefaultSecurityGroup
        {
            get { return new SecurityTypeGroup(1, "Ordinaries"); }
        }

        public StringCollection GetDateList(DateTime startDate, DateTime endDate)
        {
            return BullStore.GetDateList(startDate, endDate);
        }

        /// <summary>
        /// DateTime.MinValue signals that the snapshot time could not be read.
        /// </summary>
        public DateTime GetSnapshotTime()
        {
            try
            {
                return BullStore.LiveSnapshotTime(false);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        #endregion

    }

}
