/*
 * Keeps a static, shared list of Stock quotes for watchlist grids and fills it from a remote quote
 * service or, when that is unavailable, from local SQLite stores. Grids register their
 * comma-joined codes in gridDetailsDict, and addStocks fetches new codes through getEquitiesData
 * (which falls back to getLocalData) and starts a background thread running updateLoop. That loop
 * polls getUpdateData for incremental changes keyed by latestSumId, picks its sleep from
 * Australian Eastern trading hours, prunes stocks no grid names when asked, and raises
 * UpdateCompleted. The local path runs getBullStoreData, then getLocalPreviousClose and
 * getFundamentals, which enrich the same Stock objects. All state is static and is touched by both
 * the caller's thread and the update thread; the modifying flag only keeps pruning from running
 * while addStocks is in progress.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using BellaTor.Objects;
using System.Globalization;
using System.Xml.Linq;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Threading;
using BelbeNix;
namespace BellaTor
{
    public static class WatchlistDataRequester
    {
        /// <summary>
        /// Maps a grid ID to the comma-joined codes that grid shows. Membership checks use
        /// substring search over these strings, so a code counts as used if it appears inside any
        /// grid's string; for example "BH" is found in "BHP,CBA".
        /// </summary>
        public static Dictionary<string, string> gridDetailsDict = new Dictionary<string, string>();
        /// <summary>
        /// Sent in front of a "|" in every symbols parameter. No method in this class assigns it,
        /// so with its initial empty value the parameter reads like "|BHP,CBA".
        /// </summary>
        private static string watchlistName = "";
        /// <summary>
        /// Sequence number of the last server change applied. getUpdateData sends it so the server
        /// returns only later changes, getEquitiesData sets it from the leading number of a full
        /// reply, and RefreshGrid resets it to 0.
        /// </summary>
        private static int latestSumId = 0;
        /// <summary>
        /// Quote objects shown by the grids. Lookups compare Code with the upper-cased input code,
        /// except where a server or database code is compared exactly.
        /// </summary>
        public static List<Stock> Stocks = new List<Stock>();
        /// <summary>
        /// Unprefixed codes as the caller typed them, in the order added and without repeats. Their
        /// comma join is what refreshAll fetches and what getUpdateData sends as the poll list.
        /// </summary>
        private static List<string> StockStrList = new List<string>();
        

        /// <summary>
        /// Per-prefix code collections. checkPrefix creates an entry here and in OtherStrDict
        /// together, so both dictionaries hold the same keys.
        /// </summary>
        private static Dictionary<String, List<Stock>> OtherDict = new Dictionary<string, List<Stock>>();
        private static Dictionary<String, List<string>> OtherStrDict = new Dictionary<string, List<string>>();


        private static string server = "https://marketdata.example/";

        public static string sqliteFilePath = AppDomain.CurrentDomain.BaseDirectory + "BullStore.sqlite";
        /// <summary>
        /// Pattern that getDateTime(object) uses for any value that is not already a DateTime. Text
        /// must match it exactly, including the space and the two-digit fields.
        /// </summary>
        public static string sqliteDateFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Connection string for the unprefixed local store. getLatestDataTable,
        /// populateIndustryGroupLookup and every unprefixed query use it.
        /// </summary>
        private static string BullChartsConnStr = DButils.DataSource(false, "BullStore");
        private static DateTime startDate = DateTime.Today;

        /// <summary>
        /// Set by RequestToCheckNeededStocks and cleared by updateLoop before it prunes, so a
        /// request that arrives during a prune is picked up on the next pass.
        /// </summary>
        private static bool CheckStockNeeded = false;
        /// <summary>
        /// True while addStocks runs, so updateLoop does not prune stocks that are being added and
        /// fetched at that moment.
        /// </summary>
        private static bool modifying = false;

        /// <summary>
        /// Industry names keyed by IndustryID right-padded with "0" to eight characters.
        /// getFundamentals fills it once, on first use.
        /// </summary>
        private static Dictionary<string, IndustryGroupName> industryGroupDict = new Dictionary<string, IndustryGroupName>();
        /// <summary>
        /// -1 means no parse has been tried yet, so the first failure shows a message. A success
        /// resets it to 0; after that a message appears on the eleventh failure in a row (count
        /// 10), and the count then restarts.
        /// </summary>
        private static int jsonErrorCount = -1;

        /// <summary>
        /// Thread running updateLoop. addStocks starts a new one only when none exists or the last
        /// one has ended.
        /// </summary>
        private static Thread updateThread;
        #region Event handling
        public delegate void StockPropChgEventHandler(object sender, StockPropertyChangedEventArgs s);

        public static event EventHandler<UpdateCompletedEventArgs> UpdateCompleted;

        /// <summary>
        /// Copies the delegate before the null check so an unsubscribe between the check and the
        /// call cannot leave a null delegate to invoke. Subscribers receive null for both sender
        /// and arguments; u is not passed on.
        /// </summary>
        private static void onRaiseUpdateCompletedEvent(UpdateCompletedEventArgs u)
        {
            EventHandler<UpdateCompletedEventArgs> handler = UpdateCompleted;
            if (handler != null)
            {
                handler(null, null);
            }
        }

        public static event EventHandler<StockPropertyChangedEventArgs> StockChangedEvent;

        /// <summary>
        /// The event's sender comes from the wrapped arguments, so subscribers see the object whose
        /// property changed.
        /// </summary>
        private static void onRaiseStockPropChgEvent(StockPropertyChangedEventArgs s)
        {
            EventHandler<StockPropertyChangedEventArgs> handler = StockChangedEvent;
            if (handler != null)
            {
                handler(s.Sender, s);
            }
        }

        /// <summary>
        /// Turns a PropertyChanged notification into a StockChangedEvent and keeps the original
        /// sender.
        /// </summary>
        private static void onStockPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            onRaiseStockPropChgEvent(new StockPropertyChangedEventArgs(sender, e));
        }
        #endregion

        /// <summary>
        /// Replaces any existing entry, so a grid's code list is whatever string was passed last.
        /// Remove followed by Add has the same effect as assigning through the indexer.
        /// </summary>
        public static void addGridDetails(string gridID, string codeStr)
        {
            if (!gridDetailsDict.ContainsKey(gridID))
            {
                gridDetailsDict.Add(gridID, codeStr);
                return;
            }
            gridDetailsDict.Remove(gridID);
            gridDetailsDict.Add(gridID, codeStr);
        }

        /// <summary>
        /// Appends to an existing grid's string and ignores unknown grids. It does not check for
        /// repeats and fetches no data; addStocks does the fetching.
        /// </summary>
        public static void addStockToGrid(string gridID, string code)
        {
            if (gridDetailsDict.ContainsKey(gridID))
            {
                string codes = gridDetailsDict[gridID];
                codes = codes + "," + code;
                gridDetailsDict[gridID] = codes;
            }
        }

        /// <summary>
        /// The grid is dropped before removeUnusedCode runs so its own codes no longer count as
        /// used. Any code that no other grid still names then leaves Stocks and StockStrList.
        /// </summary>
        public static void closeGrid(string gridID)
        {
            if (gridDetailsDict.ContainsKey(gridID))
            {
                string codes = gridDetailsDict[gridID];
                gridDetailsDict.Remove(gridID);
                removeUnusedCode(codes);
            }
        }

        public static void removeDeletedCode(string gridID, string codeStr)
        {
            if (gridDetailsDict.ContainsKey(gridID))
            {
                string codes = gridDetailsDict[gridID];
                // Removes every entry that equals the code exactly. A code that is the grid's only
                // entry stays in the string.
                List<string> remaining = codes.Split(',').Where(c => c != codeStr).ToList();
                if (remaining.Count > 0)
                {
                    gridDetailsDict[gridID] = String.Join(",", remaining.ToArray());
                }
                // The check runs after the grid's string has been edited, so a code that another
                // grid still lists stays loaded.
                removeUnusedCode(codeStr);
            }
        }

        /// <summary>
        /// Checks each comma-separated code against every grid string with IndexOf and stops at the
        /// first hit. For example, with a grid holding "ANZ,NAB" the code "AN" counts as found and
        /// stays. An empty code is found whenever any grid exists, because IndexOf("") returns 0.
        /// </summary>
        public static void removeUnusedCode(string codeStr)
        {
            foreach (string code in codeStr.Split(','))
            {
                int i = 0;
                bool isFound = false;
                while (i < gridDetailsDict.Count && isFound == false)
                {
                    if (gridDetailsDict.ElementAt(i).Value.IndexOf(code) > -1)
                    {
                        isFound = true;
                    }
                    i++;
                }
                if (isFound == false)
                {
                    removeUnusedCodeReal(code);
                }
            }
        }

        /// <summary>
        /// Stocks is matched against the upper-cased code, but StockStrList is matched against the
        /// code exactly as given. List.Remove removes only the first match.
        /// </summary>
        private static void removeUnusedCodeReal(string code)
        {
            Stock stock = Stocks.FirstOrDefault(x => x.Code == code.ToUpper());
            if (stock != null)
            {
                Stocks.Remove(stock);
            }
            StockStrList.Remove(code);
        }

        /// <summary>
        /// Refetches only what StockStrList holds. Prefixed codes live in OtherStrDict and are not
        /// part of this request.
        /// </summary>
        public static void refreshAll()
        {
            getEquitiesData(String.Join(",", StockStrList.ToArray()));
        }

        /// <summary>
        /// Sorts each code by prefix. Unprefixed codes not yet in Stocks are gathered into one
        /// getEquitiesData call. Prefixed ones are grouped per prefix and loaded from the local
        /// store through getLocalData. Returns getEquitiesData's result, or true when no new
        /// unprefixed code was found.
        /// </summary>
        public static bool addStocks(string txt)
        {
            modifying = true;
            string[] codes = txt.Split(',');
            string newCodes = "";
            bool result = true;
            string prefix = "";
            Dictionary<string, string> newPrefixedCodes = new Dictionary<string, string>();

            foreach (string code in codes)
            {
                prefix = DButils.getPrefixSymbol(code);
                if (prefix.Length == 0)
                {
                    // newCodes is built with a leading comma that is stripped later; "bhp,cba",
                    // both new, gives ",bhp,cba" and then "bhp,cba".
                    if (Stocks.FirstOrDefault(x => x.Code == code.ToUpper()) == null && code.Length > 0)
                    {
                        newCodes = newCodes + "," + code;
                    }
                    // The code is recorded for polling even when it is already loaded, so later
                    // refreshes and polls include it.
                    if (StockStrList.IndexOf(code) == -1)
                    {
                        StockStrList.Add(code);
                    }
                }
                else
                {
                    // Creates both per-prefix lists first; indexing OtherDict or OtherStrDict with
                    // an unknown key would throw KeyNotFoundException.
                    checkPrefix(prefix);
                    List<Stock> otherStocks = OtherDict[prefix];
                    List<string> otherStockStrList = OtherStrDict[prefix];
                    if (otherStocks.FirstOrDefault(x => x.Code == code.ToUpper()) == null && code.Length > 0)
                    {
                        // Codes that share a prefix are joined into one string, so each prefix
                        // gets one getLocalData call.
                        if (newPrefixedCodes.ContainsKey(prefix))
                        {
                            newPrefixedCodes[prefix] = newPrefixedCodes[prefix] + "," + code;
                        }
                        else
                        {
                            newPrefixedCodes.Add(prefix, code);
                        }
                    }
                    if (otherStockStrList.IndexOf(code) == -1)
                    {
                        otherStockStrList.Add(code);
                    }
                }
            }

            if (newCodes.Length > 0)
            {
                newCodes = newCodes.Substring(1);
                result = getEquitiesData(newCodes);
            }
            if (newPrefixedCodes.Count > 0)
            {
                foreach (KeyValuePair<string, string> item in newPrefixedCodes)
                {
                    // getBullStoreData derives the prefix again from the joined string and strips
                    // it before querying that prefix's store.
                    getLocalData(item.Value);
                }
            }

            // The background flag keeps the thread from holding the process open after the UI
            // closes.
            if (updateThread == null || !updateThread.IsAlive)
            {
                updateThread = new Thread(new ThreadStart(updateLoop));
                updateThread.IsBackground = true;
                updateThread.Start();
            }
            modifying = false;
            return result;
        }

        private static void checkPrefix(string prefix)
        {
            if (!OtherDict.ContainsKey(prefix))
            {
                OtherDict.Add(prefix, new List<Stock>());
                OtherStrDict.Add(prefix, new List<string>());
            }
        }

        /// <summary>
        /// Left-pads to two digits for the yyyyMMdd text; 7 gives "07" and 12 gives "12".
        /// </summary>
        private static string twoDigit(int num)
        {
            if (num < 10)
            {
                return "0" + num;
            }
            return num.ToString();
        }

        /// <summary>
        /// Each pass: prune if requested, choose the sleep, poll or handle end-of-day, sleep, then
        /// refetch everything once if the sleep just shortened. It runs until Stocks is empty.
        /// </summary>
        private static void updateLoop()
        {
            double sleepTime = 1000;
            double previousSleepTime = sleepTime;
            while (true)
            {
                if (CheckStockNeeded && !modifying)
                {
                    CheckStockNeeded = false;
                    checkIfStocksIsStillNeeded();
                }

                // Hours 8 through 18 inclusive in the Windows "AUS Eastern Standard Time" zone
                // poll every second. Outside them the loop sleeps until 08:03:00: the same day
                // before 08:00, the next day after 18:59. At 20:30 the sleep is 11h33m (41,580,000
                // ms); at 06:00 it is 2h03m (7,380,000 ms).
                TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time");
                DateTime now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone);
                if (now.Hour >= 8 && now.Hour <= 18)
                {
                    sleepTime = 1000;
                }
                else
                {
                    DateTime nextDay = now;
                    if (now.Hour > 18)
                    {
                        nextDay = nextDay.AddDays(1);
                    }
                    DateTime openTime;
                    // Builds text such as yyyyMMdd plus " 080300" from digits. If parsing fails,
                    // sleepTime keeps the value from the previous pass.
                    if (DateTime.TryParseExact(nextDay.Year + twoDigit(nextDay.Month) + twoDigit(nextDay.Day) + " 080300", "yyyyMMdd HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out openTime))
                    {
                        sleepTime = (openTime - now).TotalMilliseconds;
                    }
                }

                if (Stocks.Count > 0)
                {
                    try
                    {
                        log("isEOD: " + DynamicDataApiClient.isEOD.ToString(), true);
                        // isEOD is set by getBullStoreData's unprefixed path. Once local
                        // end-of-day data has been loaded, the loop stops polling and only checks
                        // whether it can reconnect.
                        if (!DynamicDataApiClient.isEOD)
                        {
                            getUpdateData();
                        }
                        else
                        {
                            DynamicDataApiClient.checkIfUserChangeIdAndPw();
                            // End-of-day mode waits at least 10 seconds between reconnect checks.
                            if (sleepTime < 10000)
                            {
                                sleepTime = 10000;
                            }
                            // After a successful reconnect the whole list is fetched again, since
                            // the poll sequence starts over.
                            if (DynamicDataApiClient.doesReConnect())
                            {
                                RefreshGrid();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Raised even when the pass threw, because the catch above swallows network
                    // and parse errors so the loop keeps running.
                    onRaiseUpdateCompletedEvent(new UpdateCompletedEventArgs(null, null));
                }
                else
                {
                    // With no stocks left the thread ends itself, and the next addStocks sees it
                    // is not alive and starts a fresh one.
                    updateThread.Abort();
                    updateThread = null;
                }

                Thread.Sleep((int)sleepTime);
                // True when this sleep was shorter than the previous one, for example the first
                // one-second pass after the overnight wait, or a 1000 ms pass after 10000 ms
                // end-of-day passes. The grid is then refetched in full once.
                if (previousSleepTime > sleepTime)
                {
                    try
                    {
                        RefreshGrid();
                    }
                    catch (Exception)
                    {
                    }
                    onRaiseUpdateCompletedEvent(new UpdateCompletedEventArgs(null, null));
                }
                previousSleepTime = sleepTime;
            }
        }

        private static void RefreshGrid()
        {
            // Resetting latestSumId makes the next poll start from the sequence the full fetch
            // returns. ToArray takes a snapshot so changes to Stocks from another thread during
            // the join do not break the enumeration.
            latestSumId = 0;
            bool isFirst = true;
            string codes = "";
            foreach (Stock stock in Stocks.ToArray())
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    codes += ",";
                }
                codes += stock.Code;
            }
            getEquitiesData(codes);
        }

        private static void log(string txt, bool append = true)
        {
        }

        /// <summary>
        /// Posts the session, latestSumId and the poll list. The reply's root text is "sumId" or
        /// "sumId|row|row…", where each row is "A=code,key=value,…" and keys are translated through
        /// DynamicDataApiClient.colDict.
        /// </summary>
        private static void getUpdateData()
        {
            string url = server + "BullChartsDynamic.asmx/getUpdate";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The symbol list comes from StockStrList, so prefixed codes are not polled.
            string postData = string.Format("session={0}&latestID={1}&symbols={2}", DynamicDataApiClient.sessionID_, latestSumId, watchlistName + "|" + formatRequestingStocksToBeSentOff());
            byte[] data = encoding.GetBytes(postData);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.ContentLength = data.Length;
            log("url: " + url, true);
            log("post: " + postData, true);

            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();

            HttpWebResponse response = null;
            response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII);
            string responseText = reader.ReadToEnd();
            response.Close();
            reader.Close();

            // Root.Value is the concatenated text inside the XML root element.
            string result = XDocument.Parse(responseText).Root.Value;
            string sumIdStr = "";
            log("result: " + responseText, true);
            // With no "|" the whole reply is the sequence number and no rows follow; an empty
            // reply leaves sumIdStr empty, so nothing is applied.
            if (result.IndexOf("|") == -1)
            {
                if (result.Length > 0)
                {
                    sumIdStr = result;
                }
            }
            else
            {
                sumIdStr = result.Substring(0, result.IndexOf("|"));
            }

            // Any "invalid" in the first segment clears the session and shows a message. The
            // TryParse below then fails, so no rows are applied.
            if (sumIdStr.ToLower().IndexOf("invalid") > -1)
            {
                DynamicDataApiClient.sessionID_ = "";
                MessageBox.Show("Our system has detected that you have logged into another computer", "You have been logged out of this computer.\n\rPlease reopen a dynamic watchlist to re-login.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            int sumId = 0;
            if (int.TryParse(sumIdStr, out sumId))
            {
                // A number lower than the last one means the server sequence has started over. For
                // example, with latest 120 and reply 5, the list is reloaded in full instead of
                // applying the rows.
                if (sumId < latestSumId)
                {
                    RefreshGrid();
                    return;
                }
                latestSumId = sumId;
                // When there is no "|", IndexOf gives -1 and Substring(0) keeps the whole text.
                // That single comma-free row is then skipped by the field count check.
                result = result.Substring(result.IndexOf("|") + 1);

                string[] fields;
                foreach (string row in result.Split('|'))
                {
                    fields = row.Split(',');
                    Stock stock = new Stock();
                    // Rows with one field are skipped. stock is reset to null, so fields before
                    // "A=" are ignored, and values for a code not in Stocks are dropped.
                    if (fields.Length > 1)
                    {
                        stock = null;
                        foreach (string field in fields)
                        {
                            string[] pair = field.Split('=');
                            if (pair[0].Equals("A"))
                            {
                                // The code is compared exactly, without upper-casing.
                                stock = Stocks.FirstOrDefault(p => p.Code == pair[1]);
                            }
                            else
                            {
                                // A key absent from colDict throws here. The exception leaves this
                                // method and is caught in updateLoop, so the remaining rows of
                                // this reply are not applied.
                                string column = DynamicDataApiClient.colDict[pair[0]];
                                string value = pair[1];
                                // Column "C" is renamed to "High" before lower-casing, so setValue
                                // receives "high".
                                if (column == "C")
                                {
                                    column = "High";
                                }
                                if (stock != null)
                                {
                                    stock.setValue(column.ToLower(), value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false after a local fallback when the service is not live or replies empty.
        /// Returns true after a local fallback when loginStatus is not 1. With a parsed reply it
        /// returns true when Stocks holds anything.
        /// </summary>
        private static bool getEquitiesData(string codes)
        {
            if (!DynamicDataApiClient.isLive())
            {
                getLocalData(codes);
                return false;
            }

            string url = "";
            if (DynamicDataApiClient.loginStatus == 1)
            {
                bool result = false;
                url = server + "BullChartsDynamic.asmx/getEquities";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                byte[] data = new ASCIIEncoding().GetBytes(string.Format("session={0}&symbols={1}", DynamicDataApiClient.sessionID_, watchlistName + "|" + codes));
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.ContentLength = data.Length;

                Stream requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.ASCII);
                string responseText = reader.ReadToEnd();
                response.Close();
                reader.Close();

                string json = XDocument.Parse(responseText).Root.Value;
                // An empty reply falls back to local data for the same codes.
                if (json.Length == 0)
                {
                    getLocalData(codes);
                    return false;
                }

                // "42|[{…}]" gives latestSumId 42 and json "[{…}]". Without "|" the number
                // defaults to "0" and Substring(0) keeps the whole text as the JSON. A non-numeric
                // prefix makes TryParse set latestSumId to 0 and skip the rows.
                string sumIdStr = "0";
                if (json.IndexOf("|") > -1)
                {
                    sumIdStr = json.Substring(0, json.IndexOf("|"));
                }

                if (int.TryParse(sumIdStr, out latestSumId))
                {
                    json = json.Substring(json.IndexOf("|") + 1);
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    List<Dictionary<string, string>> rows;
                    Stock stock;
                    try
                    {
                        rows = serializer.Deserialize<List<Dictionary<string, string>>>(json);
                        jsonErrorCount = 0;
                    }
                    catch (Exception ex)
                    {
                        if (jsonErrorCount == -1 || jsonErrorCount >= 10)
                        {
                            MessageBox.Show("Url:" + url + "\r\ninvalid json Data: " + json + "\n\nError: " + ex.ToString());
                            jsonErrorCount = 0;
                        }
                        jsonErrorCount++;
                        return false;
                    }

                    string code_ = "";
                    // Every field is read by key, so a row without one of these keys throws
                    // KeyNotFoundException to the caller. Codes lose trailing spaces and are then
                    // matched exactly against Stocks.
                    foreach (Dictionary<string, string> row in rows)
                    {
                        code_ = row["code"].TrimEnd();
                        Stock existing = Stocks.FirstOrDefault(x => x.Code == code_);
                        if (existing == null)
                        {
                            stock = new Stock();
                        }
                        else
                        {
                            stock = existing;
                        }
                        // Existing objects are updated in place, so grids bound to them keep the
                        // same references.
                        stock.Code = code_;
                        stock.Name = BelbeNix.Utils.StringTools.NiceCase(row["name"], code_);
                        stock.TradedDateStr = row["tradedDate"];
                        stock.TradedTimeStr = row["tradedTime"];
                        stock.Status = row["status"];
                        // These values are strings, so the private string overloads parse them;
                        // text that does not parse becomes 0.
                        stock.Trades = getBigInt(row["trades"]);
                        stock.QuanBid = getBigInt(row["quanBid"]);
                        stock.QuanAsk = getBigInt(row["quanAsk"]);
                        stock.Buyers = getBigInt(row["buyers"]);
                        stock.Sellers = getBigInt(row["sellers"]);
                        stock.BuyPrice = getDecimal(row["buyPrice"]);
                        stock.SellPrice = getDecimal(row["sellPrice"]);
                        stock.High = getDecimal(row["high"]);
                        stock.Open = getDecimal(row["open"]);
                        stock.Low = getDecimal(row["low"]);
                        stock.Last = getDecimal(row["last"]);
                        stock.PrevClose = getDecimal(row["prev"]);
                        stock.Sales = getDecimal(row["sales"]);
                        stock.IndPrice = getDecimal(row["indPrice"]);
                        stock.SurplusVolume = getBigInt(row["surVol"]);
                        stock.Volume = getBigInt(row["vol"]);
                        stock.News = getBigInt(row["hdID"]);
                        // News and PrevNews both take the hdID value.
                        stock.PrevNews = getBigInt(row["hdID"]);
                        if (existing == null)
                        {
                            Stocks.Add(stock);
                        }
                    }

                    // Fundamentals come from the local Securities table, with no prefix, even on
                    // the live path.
                    getFundamentals("", codes);
                    if (Stocks.Count > 0)
                    {
                        return true;
                    }
                }
                return result;
            }

            getLocalData(codes);
            return true;
        }

        private static string addSymbolParameters(SQLiteCommand command, string codes)
        {
            List<string> names = new List<string>();
            foreach (string code in codes.Split(','))
            {
                string name = "@symbol" + names.Count;
                command.Parameters.AddWithValue(name, code.Trim('\''));
                names.Add(name);
            }
            return String.Join(",", names.ToArray());
        }

        /// <summary>
        /// The prefix is read from the whole codes string. Only the unprefixed path chooses between
        /// Live_Snapshot and Hist_Daily and switches the loop into end-of-day mode.
        /// </summary>
        public static void getBullStoreData(string codes)
        {
            string prefix = DButils.getPrefixSymbol(codes);
            string latestTable = "";
            string fullStop = "";
            if (prefix.Length == 0)
            {
                latestTable = getLatestDataTable();
                DynamicDataApiClient.isEOD = true;
            }

            // Selects rows at the single latest date in Hist_Daily overall, not per symbol, so a
            // symbol with no row on that date returns nothing.
            string sql = "\r\nselect * from Hist_Daily\r\nwhere Symbol in ({0})\r\nand [Date] = (Select --top 1 \r\n                [Date] From Hist_Daily Order by [Date] DESC\r\n                Limit 1);\r\n";
            // Only "snapshot" switches tables; both "EOD" and "eod" keep the Hist_Daily query.
            if (latestTable.Equals("snapshot"))
            {
                sql = "\r\nselect Symbol,AsxDate as [Date],[Open],High,Low,[Close],Volume,[Value],Trades from Live_Snapshot\r\nwhere Symbol in ({0})\r\n";
            }

            if (prefix.Length > 0)
            {
                // Symbols in a prefixed store are kept without the prefix. With prefix P,
                // "P.AAA,P.BBB" becomes "AAA,BBB"; prefix plus fullStop is put back when matching
                // and storing.
                codes = codes.Replace(prefix + ".", "");
                fullStop = ".";
            }
            // Codes are quoted here and unquoted in addSymbolParameters; a string that already
            // contains a quote is left as it is.
            if (codes.IndexOf("'") == -1)
            {
                codes = "'" + codes.Replace(",", "','") + "'";
            }

            SQLiteConnection connection;
            SQLiteCommand command;
            if (prefix.Length > 0)
            {
                string connStr = DButils.DataSource(false, prefix);
                if (connStr.Length == 0)
                {
                    // With no connection string for that prefix nothing is loaded.
                    return;
                }
                connection = new SQLiteConnection(connStr);
            }
            else
            {
                connection = new SQLiteConnection(BullChartsConnStr);
            }
            command = new SQLiteCommand(connection);
            sql = string.Format(sql, addSymbolParameters(command, codes));
            command.CommandText = sql;
            connection.Open();
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The lookup compares the stored code, prefix included, so an existing stock is
                // updated in place.
                Stock existing = Stocks.FirstOrDefault(x => x.Code == prefix + fullStop + reader["Symbol"].ToString());
                Stock stock;
                if (existing == null)
                {
                    stock = new Stock();
                }
                else
                {
                    stock = existing;
                }
                stock.Code = prefix + fullStop + reader["Symbol"].ToString();
                stock.Open = getDecimal(reader["Open"]);
                stock.High = getDecimal(reader["High"]);
                stock.Low = getDecimal(reader["Low"]);
                stock.Last = getDecimal(reader["Close"]);
                stock.Volume = getBigInt(reader["Volume"]);
                stock.Sales = getDecimal(reader["Value"]);
                stock.Trades = getBigInt(reader["Trades"]);
                // A placeholder that getLocalPreviousClose overwrites for symbols that have an
                // earlier Hist_Daily row.
                stock.PrevClose = stock.Last;

                // A Date that is neither a DateTime nor matches sqliteDateFormat gives null, and
                // .Value then throws InvalidOperationException.
                DateTime? tradedDate = getDateTime(reader["Date"]);
                stock.TradedDateStr = tradedDate.Value.ToString("yyyyMMdd");
                // Any time in hour 0, including a plain date at midnight, is shown as 18:00:00.
                if (tradedDate.Value.Hour == 0)
                {
                    stock.TradedTimeStr = "180000";
                }
                else
                {
                    stock.TradedTimeStr = tradedDate.Value.ToString("HHmmss");
                }

                if (latestTable.Equals("snapshot"))
                {
                    stock.Status = "Snapshot";
                }
                else
                {
                    stock.Status = "EOD";
                }

                if (existing == null)
                {
                    Stocks.Add(stock);
                }
            }
            connection.Close();
            connection.Dispose();

            getLocalPreviousClose(prefix, codes, latestTable.Equals("snapshot"));
            getFundamentals(prefix, codes);
        }

        /// <summary>
        /// Each result replaces the whole object in Stocks instead of updating it, so references
        /// held to the old object stop changing. Codes with no data are skipped.
        /// </summary>
        public static void getMetastockData(string codes)
        {
            Stock stock;
            foreach (string code in codes.Split(','))
            {
                startDate = DateTime.Now;
                stock = GetMSStockData(code);
                if (stock != null)
                {
                    int index = Stocks.FindIndex(x => x.Code == stock.Code);
                    if (index > -1)
                    {
                        Stocks[index] = stock;
                    }
                    else
                    {
                        Stocks.Add(stock);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when there is no data source, the symbol is unknown, or it has no close
        /// value. Each PriceField goes through ToString and Parse before it is requested.
        /// </summary>
        public static Stock GetMSStockData(string symbol)
        {
            if (DynamicDataApiClient._dataSource != null)
            {
                Security security = DynamicDataApiClient._dataSource.GetSecurity(symbol);
                if (security != null)
                {
                    Stock stock = new Stock();
                    PriceField field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Close));
                    stock.Code = symbol;
                    stock.Status = "Metastock";

                    object last = DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false);
                    if (last != null)
                    {
                        // Only the close is null-checked; the other fields are cast straight to
                        // decimal or DateTime.
                        stock.Last = (decimal)last;
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Open));
                        stock.Open = (decimal)DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false);
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.High));
                        stock.High = (decimal)DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false);
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Low));
                        stock.Low = (decimal)DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false);
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Volume));
                        stock.Volume = getLong(DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false));
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.PrevClose));
                        stock.PrevClose = (decimal)DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false);
                        field = PriceFieldUtils.Parse(PriceFieldUtils.ToString(PriceField.Date));
                        stock.TradedDateStr = ((DateTime)DynamicDataApiClient._securityInfoProvider.GetPriceFieldInfo2(security, field, false)).ToString("yyyyMMdd");
                        stock.TradedTimeStr = "000000";
                    }
                    else
                    {
                        return null;
                    }
                    return stock;
                }
            }
            return null;
        }

        /// <summary>
        /// A value whose text does not parse as a long gives 0.
        /// </summary>
        public static long getLong(object obj)
        {
            long myVal = 0;
            long.TryParse(obj.ToString(), out myVal);
            return myVal;
        }

        /// <summary>
        /// DynamicDataApiClient.isBullStoreDataSource decides between the SQLite store and
        /// GetMSStockData.
        /// </summary>
        public static void getLocalData(string codes)
        {
            if (DynamicDataApiClient.isBullStoreDataSource())
            {
                getBullStoreData(codes);
                return;
            }
            getMetastockData(codes);
        }

        /// <summary>
        /// Reads the newest Live_Snapshot time and the newest Hist_Daily date. Returns "snapshot"
        /// only when both exist and the snapshot is later; "eod" when end-of-day is the same or
        /// later; "EOD" when either is missing. For example, an EOD date at 00:00 and a snapshot at
        /// 10:15 on the same day give "snapshot".
        /// </summary>
        public static string getLatestDataTable()
        {
            string result = "EOD";
            string sql = "\r\nSelect * from \r\n    (\r\n        select --TOp 1 \r\n        ASXDate,'Snapshot' as type from Live_Snapshot\r\n        ORDER BY ASXDate desc,LocalDate desc\r\n        Limit 1\r\n    ) as t1\r\nUnion\r\nSelect * from \r\n    (\r\n        Select --Top 1\r\n        --convert(datetime,stuff(stuff(stuff(CONVERT(VARCHAR,[date],112)+'180000', 9, 0, ' '), 12, 0, ':'), 15, 0, ':')) as ASXDate,\r\n        [Date] as ASXDate,\r\n        'EOD' as type\r\n        From Hist_Daily Order by [Date] DESC\r\n        Limit 1\r\n    ) as t2\r\n";
            SQLiteConnection connection = new SQLiteConnection(BullChartsConnStr);
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            connection.Open();
            SQLiteDataReader reader = command.ExecuteReader();
            DateTime? eodDate = DateTime.MinValue;
            DateTime? snapshotDate = DateTime.MinValue;
            while (reader.Read())
            {
                // Rows are told apart by the literal type column, matched case-insensitively on
                // "eod".
                if (reader["type"].ToString().ToLower().IndexOf("eod") > -1)
                {
                    eodDate = getDateTime(reader["ASXDate"]);
                }
                else
                {
                    snapshotDate = getDateTime(reader["ASXDate"]);
                }
            }

            // A null from getDateTime compares false with MinValue, so an unreadable date counts
            // as missing.
            if (eodDate > DateTime.MinValue)
            {
                if (snapshotDate > DateTime.MinValue)
                {
                    if (eodDate >= snapshotDate)
                    {
                        result = "eod";
                    }
                    else
                    {
                        result = "snapshot";
                    }
                }
            }
            return result;
        }

        public static void getLocalPreviousClose(string prefix, string codes, bool isSnapshot)
        {
            // The default query takes the latest Hist_Daily date other than the newest one. The
            // snapshot query takes the latest Hist_Daily date below a bound built from the newest
            // Live_Snapshot AsxDate.
            string sql = "\r\nselect * from Hist_Daily\r\nwhere Symbol in ({0})\r\nand [Date] = (Select --top 1 \r\n                    [Date] from Hist_Daily WHERE [date] <>(Select --top 1 \r\n                                                            [Date] From Hist_Daily Order by [Date] DESC Limit 1) Order by [Date] DESC Limit 1)\r\n";
            if (isSnapshot)
            {
                sql = "\r\nselect * from Hist_Daily\r\nwhere Symbol in ({0})\r\nand [Date] = (Select --top 1 \r\n                    [Date] from Hist_Daily WHERE [date] <(Select --top 1 \r\n                                                            substr(AsxDate,1,11) || ' 00:00:00' From Live_Snapshot Order by [AsxDate] DESC Limit 1) Order by [Date] DESC Limit 1)\r\n";
            }

            string fullStop = "";
            SQLiteConnection connection;
            if (prefix.Length > 0)
            {
                connection = new SQLiteConnection(DButils.DataSource(false, prefix));
                fullStop = ".";
            }
            else
            {
                connection = new SQLiteConnection(BullChartsConnStr);
            }

            if (codes.IndexOf("'") == -1)
            {
                codes = "'" + codes.Replace(",", "','") + "'";
            }
            SQLiteCommand command = new SQLiteCommand(connection);
            sql = string.Format(sql, addSymbolParameters(command, codes));
            command.CommandText = sql;
            connection.Open();
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Only stocks already loaded are updated; rows for other symbols are ignored.
                Stock stock = Stocks.FirstOrDefault(x => x.Code == prefix + fullStop + reader["Symbol"].ToString());
                if (stock != null)
                {
                    stock.PrevClose = getDecimal(reader["Close"]);
                }
            }
            connection.Close();
            connection.Dispose();
        }

        /// <summary>
        /// Pads each IndustryID to eight characters, so "15" becomes "15000000". When two rows pad
        /// to the same key, the first one read is kept.
        /// </summary>
        private static void populateIndustryGroupLookup()
        {
            string sql = "select * from Industry_Groups";
            SQLiteConnection connection = new SQLiteConnection(BullChartsConnStr);
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            connection.Open();
            SQLiteDataReader reader = command.ExecuteReader();
            string industryId = "";
            while (reader.Read())
            {
                IndustryGroupName groupName = default(IndustryGroupName);
                groupName.shortName = reader["Short_Name"].ToString();
                groupName.name = reader["Name"].ToString();
                industryId = reader["IndustryID"].ToString();
                while (industryId.Length < 8)
                {
                    industryId += "0";
                }
                if (!industryGroupDict.ContainsKey(industryId))
                {
                    industryGroupDict.Add(industryId, groupName);
                }
            }
            connection.Close();
            connection.Dispose();
        }

        /// <summary>
        /// Loads the lookup lazily; if Industry_Groups has no rows, the load is tried again on
        /// every call.
        /// </summary>
        public static void getFundamentals(string prefix, string codes)
        {
            if (industryGroupDict.Count == 0)
            {
                populateIndustryGroupLookup();
            }

            string sqlTemplate = "SELECT * FROM Securities WHERE Symbol in ({0})";
            if (codes.IndexOf("'") == -1)
            {
                codes = "'" + codes.Replace(",", "','") + "'";
            }

            string fullStop = "";
            SQLiteConnection connection;
            if (prefix.Length > 0)
            {
                connection = new SQLiteConnection(DButils.DataSource(false, prefix));
                fullStop = ".";
            }
            else
            {
                connection = new SQLiteConnection(BullChartsConnStr);
            }
            SQLiteCommand command = new SQLiteCommand(connection);
            string sql = string.Format(sqlTemplate, addSymbolParameters(command, codes));
            command.CommandText = sql;
            connection.Open();
            SQLiteDataReader reader = command.ExecuteReader();
            string industryId = "";
            while (reader.Read())
            {
                Stock stock = Stocks.FirstOrDefault(x => x.Code == prefix + fullStop + reader["Symbol"].ToString());
                if (stock != null)
                {
                    stock.TotalClassIssue = getBigInt(reader["Total_Class_Issue"]);
                    stock.AssetBacking = getDecimal(reader["Asset_Backing"]);
                    stock.EPS = getDecimal(reader["Earnings_Rate_Per_Share"]);
                    stock.DPS = getDecimal(reader["Dividend_Rate_Per_Share"]);
                    stock.DivAmount = getDecimal(reader["Current_Dividend_Amount"]);
                    stock.DivType = reader["Dividend_Type"].ToString();
                    stock.DivPayableDate = getDateTime(reader["Dividend_Payable_Date"]);
                    stock.ExDate = getDateTime(reader["Ex_Date"]);
                    stock.FrankedPercent = getDecimal(reader["Franked_Percent"]);
                    stock.GrossDivAmount = getDecimal(reader["Gross_Dividend_Amount"]);
                    stock.TotalAnnualDPS = getDecimal(reader["Total_Annual_Dividend_Rate_Per_Share"]);
                    stock.Name = BelbeNix.Utils.StringTools.NiceCase(reader["Description"].ToString(), stock.Code);

                    industryId = reader["IndustryID"].ToString();
                    string sectorId = "";
                    // The sector key is the first two characters plus six zeros, so "15102010"
                    // becomes "15000000". IDs shorter than two characters get no sector.
                    if (industryId.Length >= 2)
                    {
                        sectorId = industryId.Substring(0, 2) + "000000";
                    }
                    if (industryGroupDict.ContainsKey(sectorId))
                    {
                        stock.Sector = industryGroupDict[sectorId].name;
                    }
                    else
                    {
                        stock.Sector = "";
                    }
                    // The industry group is looked up with IndustryID exactly as read, against
                    // keys padded to eight characters.
                    if (industryGroupDict.ContainsKey(industryId))
                    {
                        stock.IndGroup = industryGroupDict[industryId].name;
                    }
                    else
                    {
                        stock.IndGroup = "";
                    }
                }
            }
            connection.Close();
            connection.Dispose();
        }

        /// <summary>
        /// Values that are not DateTime, DBNull among them, are parsed with sqliteDateFormat.
        /// DBNull's empty text fails the parse and gives null.
        /// </summary>
        public static DateTime? getDateTime(object val)
        {
            if (!(val is DateTime))
            {
                return getDateTime(val, sqliteDateFormat);
            }
            DateTime? myVal = null;
            if (val != null && val.ToString().Length > 0)
            {
                myVal = (DateTime)val;
            }
            return myVal;
        }

        /// <summary>
        /// Exact match in the invariant culture; any other text gives null rather than throwing.
        /// </summary>
        public static DateTime? getDateTime(object val, string dateFormat)
        {
            DateTime? myVal = null;
            DateTime parsed;
            if (DateTime.TryParseExact(val.ToString(), dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                myVal = parsed;
            }
            return myVal;
        }

        /// <summary>
        /// A null value gives 0; DBNull gives empty text, fails TryParse and also gives 0.
        /// </summary>
        public static long getBigInt(object val)
        {
            long myVal = 0;
            if (val != null)
            {
                long.TryParse(val.ToString(), out myVal);
            }
            return myVal;
        }

        /// <summary>
        /// Parses with the current culture, so the decimal separator follows the machine's
        /// settings; null or unparsable values give 0.
        /// </summary>
        public static decimal getDecimal(object val)
        {
            decimal myVal = 0;
            if (val != null)
            {
                decimal.TryParse(val.ToString(), out myVal);
            }
            return myVal;
        }

        /// <summary>
        /// Chosen over the object overload when the argument's static type is string, as with the
        /// JSON row values.
        /// </summary>
        private static long getBigInt(string txt)
        {
            long myVal = 0;
            long.TryParse(txt, out myVal);

            return myVal;
        }
        private static decimal getDecimal(string txt)
        {
            decimal myVal = 0;
            decimal.TryParse(txt, out myVal);

            return myVal;
        }

        /// <summary>
        /// Obtains the non-loopback IP addresses of this machine.
        /// </summary>
        public static IEnumerable<IPAddress> GetIpAddress()
        {

            return Dns.GetHostEntry(Dns.GetHostName())
                       .AddressList.Where((ip) => !IPAddress.IsLoopback(ip)).ToList();
        }
        /// <summary>
        /// The bounds check reads Count again because removeUnusedCodeReal shrinks Stocks during
        /// the loop. Each Code is matched by substring against the grid strings, as in
        /// removeUnusedCode.
        /// </summary>
        public static void checkIfStocksIsStillNeeded()
        {
            int i = 0;
            bool isFound = false;

            Stock stock = null;

            for (int a = 0; a < Stocks.Count; a++)
            {
                stock = null;
                if (a < Stocks.Count)
                {
                    stock = Stocks[a];
                }

                i = 0;
                isFound = false;

                if (stock != null)
                {
                    while (i < gridDetailsDict.Count && isFound == false)
                    {
                        if (gridDetailsDict.ElementAt(i).Value.IndexOf(stock.Code) > -1)
                        {
                            isFound = true;

                        }
                        i++;
                    }
                    if (isFound == false)
                    {
                        removeUnusedCodeReal(stock.Code);
                    }
                }
            }
        }

        /// <summary>
        /// Only sets a flag. Pruning happens on the update thread, on a pass where addStocks is not
        /// running.
        /// </summary>
        public static void RequestToCheckNeededStocks()
        {
            CheckStockNeeded = true;
        }

        /// <summary>
        /// ["BHP","CBA"] gives "BHP,CBA", which getUpdateData sends after watchlistName and "|".
        /// </summary>
        private static string formatRequestingStocksToBeSentOff()
        {
            return String.Join(",", StockStrList.ToArray());
        }
    }
}
