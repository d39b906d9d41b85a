/*
 * Downloads market data from an HTTP download service and hands each response to DataUpdater,
 * which writes it to the local store. DownloadSnapshot and Download start a BackgroundWorker that
 * runs RunSnapshot or Run. Those call the Flagment methods in turn, and the Flagment methods call
 * the per-request download helpers. Every request is built from the cached ServerName, is turned
 * into a credential-bearing POST by addIdPwToRequest, and mostly returns XML, often
 * gzip-compressed. Progress and results go through the caller's notification callback, which is
 * held in a field for the length of one run. Cancellation works by cooperation: Cancel sets a
 * flag, and CancellationCheck turns it into an exception at the next checkpoint.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using BelbeNix.Data.Downloader;
using System.IO.Compression;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Text;
using System.Data.SQLite;


namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// Singleton engine. Only one background download (snapshot or EOD) runs at a time, because
    /// both start methods refuse to start while backgroundThread is busy.
    /// </summary>
    public class DownloadEngine
    {
        // additional tables to update
        public static readonly string[] cBullSystemAdditionalTables = new string[] 
        {
            "Hist_Daily_AddRemove",
            "Holidays",
            "Securities",
            "Index_Composition",
            "Industry_Groups",
            "Security_Types",
            "Data_Chains",
            "Other_Sec_Groups",
            "Other_Sec_Composition" 
        };

        // the instance
        private static DownloadEngine instance;
        /// <summary>
        /// Used without a null check for logging in most download paths, so it must be assigned
        /// before any download starts. notifyFormWorkerTaskIsComplete is the only place that checks
        /// it for null.
        /// </summary>
        public static Downloader downloaderForm=null;
        /// <summary>
        /// Written by the getSnapshotDetails call inside DownloadEndOfDayDataFlagment, which passes
        /// this field as its out argument. DownloadSnapshotAndUpdateBullStore uses a local variable
        /// instead and leaves this field alone.
        /// </summary>
        public static string snapshotTime="";

        // the settings instance
        public Settings settings = Settings.Instance;

        // notification provider
        private DownloadNotificationEventHandler downloadNotificationEventCallback;

        // background task thread
        private BackgroundWorker backgroundThread;

        /// <summary>
        /// Each retry loop stops at this count, so a request is attempted at most twice before the
        /// failure is rethrown or a fallback value is returned.
        /// </summary>
        private const int cMaxRetryCount = 2;

        /// <summary>
        /// Thrown only by CancellationCheck. Run and RunSnapshot catch it by type to tell a user
        /// cancellation apart from a real failure.
        /// </summary>
        private class CancellationException : ApplicationException
        {
            public CancellationException() { }
        }
        #region Singleton Design Pattern Implementation
        //Create a private constructor to prevent other classes from creating new object of this classes outside of this class
        private DownloadEngine()
        {
        }

        //Create a instance property to access the class since its a singleton class
        public static DownloadEngine Instance
        {
            // Creates the engine lazily on first access and returns the same object after that.
            get
            {
                if (instance == null) instance = new DownloadEngine();
                return instance;
            }
        }
        #endregion

        #region public methods exposed

        #region Methods

        /// <summary>
        /// Asks the server for the newest date it can serve for a database, and also returns the
        /// server's data version (0 when the version attribute is absent). The latestDate argument
        /// does not affect the request.
        /// </summary>
        public static DateTime GetLatestAvailableDownloadDate(DateTime latestDate, string db, out long dataVersion)
        {
            // Set before anything else, because an out parameter must be assigned even on the path
            // that ends in a rethrow.
            dataVersion = 0;
            // Consider this as ASX Database
            if (db.Length == 0 || db.ToUpper() == "BULLSTORE") db = "ASX";     
            
            using (new Timing("GetLatestAvailableDownloadDate", false))
            {
                // The query builds the date from db alone; this value is not sent.
                DateTime today = latestDate.AddDays(1);
                int tries = 0;
                string url = "";

                // At most cMaxRetryCount attempts. Any exception, including a parse failure of the
                // reply, counts as a failed attempt, and the last failure is rethrown to the
                // caller.
                while (true)
                {
                    try
                    {
                        Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
                        url = ServerName + "type=LatestAvailableDate&stock=" + db.ToUpper();

                        downloaderForm.processLogMessage("GetLatestAvailableDownloadDate > url: " + url);

                        // The request becomes a POST carrying credentials, so the URL holds only
                        // the query selecting the data.
                        HttpWebRequest HttpWReq = (HttpWebRequest)WebRequest.Create(url);
                        addIdPwToRequest(HttpWReq);

                        using (Stream stream = ((HttpWebResponse)HttpWReq.GetResponse()).GetResponseStream())
                        {
                            string xmlString = new StreamReader(stream).ReadToEnd();

                            // load the XML document
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.LoadXml(xmlString);

                            // look up the latest date in all available dates
                            XmlNode latestAvailableDateNode = xmlDoc.SelectSingleNode("/latestAvailableDate");
                            // The reply's root element text must be exactly eight digits in
                            // yyyyMMdd form. Anything else throws here and uses up an attempt.
                            DateTime latestAvailableDate = DateTime.ParseExact(latestAvailableDateNode.InnerText, "yyyyMMdd", null);

                            // version
                            if (latestAvailableDateNode.Attributes["version"] != null)
                            {
                                dataVersion = Utils.getInt64(latestAvailableDateNode.Attributes["version"].Value);
                            }

                            return latestAvailableDate;
                        }
                    }
                    catch
                    {
                        tries++;
                        if (tries == cMaxRetryCount) throw;
                    }
                }
            }
        }

        /// <summary>
        /// Working date range for an EOD run, always stored as dates only.
        /// DownloadEndOfDayDataFlagment may widen it for index-type databases.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// Cancellation flag read by CancellationCheck and by the minute catch-up loop. It is reset
        /// to false whenever a new run starts.
        /// </summary>
        private bool bToBeCancelled;
        // Run DownloadSnapShot in background thread
        public bool DownloadSnapshot(DownloadNotificationEventHandler downloadNotificationEventCallback)
        {
            // Returns true only when a new worker was started. If a download is already running,
            // the call does nothing and returns false.
            bool success = false;
            if (backgroundThread == null || !backgroundThread.IsBusy)
            {
                bToBeCancelled = false;

                // Initialize background task thread
                backgroundThread = new BackgroundWorker();
                // A new worker is created for each run, so handlers from earlier runs never pile
                // up on one worker.
                backgroundThread.DoWork += delegate(object obj, DoWorkEventArgs e) { RunSnapshot(); };
                backgroundThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(notifyFormWorkerTaskIsComplete);
                fromDate = fromDate.Date;
                toDate = toDate.Date;
                // The callback is stored before RunWorkerAsync so the worker thread sees it from
                // its first notification.
                this.downloadNotificationEventCallback = downloadNotificationEventCallback;

                backgroundThread.RunWorkerAsync();
                success = true;

                // Clears the DataUpdater-side cancel flag that Cancel may have left set by a
                // previous run.
                DataUpdater.cancelProcess = false;

            }
            else
                downloadNotificationEventCallback = null;
            return success;
        }

        /// <summary>
        /// Starts an EOD update of db for the inclusive date range on a background worker. It
        /// returns false, without queueing, if a download is already running.
        /// </summary>
        public bool Download(string db, DateTime fromDate, DateTime toDate, DownloadNotificationEventHandler downloadNotificationEventCallback)
        {
            bool success = false;
            Logger.LogInfo("DownloadEngine > Download(db,from,to) > db" + db);

            // Only the date parts are compared, so a later time of day on the same date is
            // accepted.
            if (fromDate.Date > toDate.Date)
                throw new System.ArgumentException("fromDate cannot be before toDate.");

            if (backgroundThread == null || !backgroundThread.IsBusy)
            {
                Logger.LogInfo("DownloadEngine > Download(db,from,to) > runBackGroundTask");
                // Time parts are dropped so that the equality test fromDate == toDate in
                // DownloadEndOfDayDataFlagment compares whole days.
                this.fromDate = fromDate.Date;
                this.toDate = toDate.Date;

                bToBeCancelled = false;

                // Initialize background task thread
                backgroundThread = new BackgroundWorker();
                // The lambda captures db, so each run keeps the database name it was started with.
                backgroundThread.DoWork += delegate(object obj, DoWorkEventArgs e) { Run(db); };
                backgroundThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(notifyFormWorkerTaskIsComplete);
                this.downloadNotificationEventCallback = downloadNotificationEventCallback;
                backgroundThread.RunWorkerAsync();
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Runs when the worker finishes. It looks up a public method named firstLoading on the
        /// form's runtime type and calls it with no arguments; if no such method exists, nothing
        /// happens.
        /// </summary>
        public void notifyFormWorkerTaskIsComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (DownloadEngine.downloaderForm != null)
            {
                MethodInfo notifyFirstLoading = DownloadEngine.downloaderForm.GetType().GetMethod("firstLoading");
                if (notifyFirstLoading != null)
                {
                    notifyFirstLoading.Invoke(DownloadEngine.downloaderForm, null);
                }
            }
        }
        // Cancel a running download updating thread
        public bool Cancel()
        {
            // Returns true only if a running worker was flagged. The DataUpdater and
            // MetastockDownloader cancel flags are set on every call, even when nothing is
            // running.
            bool success = false;
            DataUpdater.cancelProcess = true;
            BelbeNix.Data.Downloader.MetaLibLibrary.MetastockDownloader.canceled = true;
            if (backgroundThread != null && backgroundThread.IsBusy)
            {
                // Nothing is interrupted here. The worker stops at its next CancellationCheck or
                // at the bToBeCancelled test in the minute loop.
                bToBeCancelled = true;
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Worker body for a snapshot run. It maps the outcome to one final notification: SUCCESS,
        /// WARNING on cancellation, or ERROR.
        /// </summary>
        private void RunSnapshot()
        {
            try
            {
                Logger.LogInfo("Start of Snapshot update...");
                int errorCount = 0;

                CancellationCheck();
                // The snapshot takes the whole 0–100 progress range.
                DownloadSnapshotDataFlagment(0, 100, ref errorCount);
                // Failures while sending the success notification are swallowed, so they are not
                // reported as a snapshot error by the outer catch.
                try
                {

                    Logger.LogInfo("REPORT Snapshot download has completed.");
                    DownloadEngine.downloaderForm.quietMode = true;
                    downloadNotificationEventCallback(
                        "Snapshot download has completed.", 100, true,
                        DownloadNotificationEventStatus.SUCCESS, "Snapshot Update complete!");
                }
                catch { }

            }

            catch (CancellationException)
            {
                Logger.LogInfo("REPORT  Snapshot update is cancelled.");
                downloadNotificationEventCallback(
                    "Snapshot download has been cancelled.",
                    100, true, DownloadNotificationEventStatus.WARNING, "Snapshot Update was canceled!");
            }
            catch (Exception ex)
            {
                // inform the UI the error has occurred
                string errorMessage = ex.Message;
                // DownloadSnapshotDataFlagment puts a readable message under customMessage for
                // HTTP 400 and SQL errors; that message is shown instead of the raw exception
                // text.
                if (ex.Data.Contains("customMessage")) errorMessage = ex.Data["customMessage"].ToString();

                downloadNotificationEventCallback(
                    "Snapshot download has encountered an error.", 100, true,
                    DownloadNotificationEventStatus.ERROR, "Snapshot Update error:" + errorMessage);
            }
            finally
            {
                Logger.LogInfo("End of Snapshot update.");
                // Cleared after every run, whatever the outcome, so the next run has to supply its
                // own callback.
                downloadNotificationEventCallback = null;
            }

        }

        /// <summary>
        /// The task the synchronizer needs to keep running in a separate thread
        /// </summary>
        private void Run(string db)
        {
            // Worker body for an EOD run: split data, then the additional tables if enabled, then
            // the daily data. Any errorCount above zero is reported as a partial completion.
            downloaderForm.processLogMessage("DownloadEngine > run(db) > db" + db);
            int errorCount = 0;
            try
            {
                downloaderForm.processLogMessage("------------------------------");
                downloaderForm.processLogMessage("Start of " + db + " EOD update...");

                BelbeNix.Data.Downloader.SplitDownloader sd = 
                    new BelbeNix.Data.Downloader.SplitDownloader(db);

                // Split data is fetched before anything else and runs on every EOD update.
                sd.run();


                // The tables take the 75–100 progress range even though they run before the EOD
                // dates, which report 0–75.
                if (Settings.Instance.UpdateAdditionalTablesEnabled)
                    DownloadBullSystemTablesDataFlagment(db, 75, 25, ref errorCount);
                DownloadEndOfDayDataFlagment(db, 0, 75, ref errorCount);

                // Errors that were counted and skipped (recoverable web or SQL errors) end the run
                // as a WARNING. Fatal ones arrive in the catch blocks below instead.
                if (errorCount > 0)
                {
                    downloaderForm.processLogMessage("REPORT " + db + " EOD update is partially completed!");
                    downloadNotificationEventCallback(
                        "Download has completed.", 100, true,
                        DownloadNotificationEventStatus.WARNING, db +" EOD Update partial complete!");
                }
                else
                {
                    
                    downloaderForm.processLogMessage(db +": EOD update is completed!");
                    downloaderForm.processLogMessage("------------------------------");
                    DownloadEngine.downloaderForm.quietMode = true;
                    downloadNotificationEventCallback(
                        "Download has completed.", 100, true, 
                        DownloadNotificationEventStatus.SUCCESS, db + " EOD Update complete!");
                }

            }

            catch (CancellationException)
            {
                // A cancelled EOD run only writes a log message; unlike the snapshot path, it
                // sends no callback notification.
                downloaderForm.processLogMessage("REPORT " + db + " EOD update is cancelled.");
            }
            catch (Exception ex)
            {
                Logger.LogFatal(
                    "REPORT " + db + " EOD update failed.\r\n" + ex.ToString());

                // inform the UI the error has occurred
                downloadNotificationEventCallback(
                    "Download has encountered an error.", 100, true,
                    DownloadNotificationEventStatus.ERROR, "Update error:" + ex.Message);
            }
            finally
            {
                // Clears the callback for the next run. The field is otherwise reused across runs.
                downloadNotificationEventCallback = null;
                downloaderForm.processLogMessage("End of " + db + " EOD update.");
            }
        }

        /// <summary>
        /// Clears the cached base URL here and in SplitDownloader, so the next request rebuilds it
        /// from the current settings.
        /// </summary>
        public static void resetServerName()
        {
            _serverName = "";
            SplitDownloader.resetServerName();
        }

        /// <summary>
        /// Cache behind ServerName. An empty string means the URL has not been built yet.
        /// </summary>
        private static string _serverName = "";
        private static string ServerName
        {
            get
            {
                Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
                if (_serverName.Length == 0 &&
                    settings.Server.Length > 0)
                {
                    if (settings.Port == "80")
                    {
                        _serverName = "http://" + settings.Server;
                    }
                    else if (settings.Port == "443")
                    {
                        _serverName = "https://" + settings.Server;
                    }
                    else
                    {
                        _serverName = "http://" + settings.Server + ":" + settings.Port;
                    }
                    _serverName += "/Download.aspx?";
                }

                return _serverName;
            }
        }

        /// <summary>
        /// Makes the request a form-encoded POST that carries the user ID and password as authUid
        /// and authPwd. It writes the body immediately, so it must be called after
        /// WebRequest.Create and before GetResponse.
        /// </summary>
        private static void addIdPwToRequest(HttpWebRequest request)
        {
            Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
            string postString = "authUid={0}&authPwd={1}";
            // Each value is percent-encoded so that characters such as & or = in a password cannot
            // split the form fields.
            postString = String.Format(postString, Uri.EscapeDataString(settings.UserID), Uri.EscapeDataString(settings.Password));

            // After escaping, the text holds only ASCII characters, so ASCII encoding loses
            // nothing.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(postString);
            
            // A new cookie container is created for every request, so no cookies carry over from
            // one request to the next.
            request.CookieContainer = new CookieContainer();
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be set before the request stream is opened.
            request.ContentLength = bytes.Length;

            using (Stream postStream = request.GetRequestStream())
            {
                postStream.Write(bytes, 0, bytes.Length);
            }
            
        }

        /// <summary>
        /// Returns every date listed under /newHistDate/date for the given version, in server
        /// order; the list is empty when the server lists none. There is a single attempt, so any
        /// failure propagates to the caller.
        /// </summary>
        public static List<DateTime> DownloadHistDateByVersion(string db, string version)
        {
            using (new Timing(String.Format("HistDateByVersion From:{0}", version), true))
            {
                if (db.Length == 0) db = "ASX";

                List<DateTime> availabledates = new List<DateTime>();

                HttpWebRequest HttpWReq = (HttpWebRequest)
                  WebRequest.Create(ServerName + String.Format("type=HistDateByVersion&stock=" + db + "&version={0}", version));
                addIdPwToRequest(HttpWReq);

                using (Stream stream = ((HttpWebResponse)HttpWReq.GetResponse()).GetResponseStream())
                {
                    string xmlString = new StreamReader(stream).ReadToEnd();

                    // load the XML document
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xmlString);

                    // look up the available dates
                    foreach (XmlNode xmlNode in xmlDoc.SelectNodes("/newHistDate/date"))
                    {


                        DateTime availableDate = DateTime.ParseExact(xmlNode.InnerText, "yyyyMMdd", null);
                        availabledates.Add(availableDate);
                    }

                    return availabledates;
                }
            }
        }
        
        /// <summary>
        /// Returns the dates the server has between fromDate and toDate for db, both sent as
        /// yyyyMMdd. There is no retry, and in an EOD run a failure here is outside the per-date
        /// error handling, so it ends the run through Run's catch.
        /// </summary>
        private List<DateTime> DownloadAvailableDates(string db, DateTime fromDate, DateTime toDate)
        {
            using (new Timing(String.Format("DownloadAvailableDates From:{0} To:{1}", fromDate, toDate), true))
            {
                if (db.Length == 0) db = "ASX";

                List<DateTime> availabledates = new List<DateTime>();

                HttpWebRequest HttpWReq = (HttpWebRequest)
                    WebRequest.Create(ServerName + String.Format("type=AvailableDates&stock=" + db + "&fromDate={0}&toDate={1}", fromDate.ToString("yyyyMMdd"), toDate.ToString("yyyyMMdd")));
                
                addIdPwToRequest(HttpWReq);

                using (Stream stream = ((HttpWebResponse)HttpWReq.GetResponse()).GetResponseStream())
                {
                    string xmlString = new StreamReader(stream).ReadToEnd();

                    // load the XML document
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xmlString);

                    // look up the available dates
                    foreach (XmlNode xmlNode in xmlDoc.SelectNodes("/AvailableDates/Date"))
                    {


                        DateTime availableDate = DateTime.ParseExact(xmlNode.InnerText, "yyyyMMdd", null);
                        availabledates.Add(availableDate);
                    }

                    return availabledates;
                }
            }
        }

        /// <summary>
        /// Returns the inner text of the first dbs element anywhere in the reply, or an empty
        /// string when there is none. Any failure is shown to the user in a message box and also
        /// yields an empty string.
        /// </summary>
        public static string getMetastockDbs()
        {
            Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
            try
            {

                HttpWebRequest HttpWReq = (HttpWebRequest)
                   WebRequest.Create(ServerName + "type=MetastockDbs");

                addIdPwToRequest(HttpWReq);

                using (Stream stream = ((HttpWebResponse)HttpWReq.GetResponse()).GetResponseStream())
                {
                    string xmlString = new StreamReader(stream).ReadToEnd();

                    // load the XML document
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(xmlString);

                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("dbs");
                    if (nodes.Count > 0)
                    {
                        return nodes[0].InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return "";
            }

            return "";
        }

        #endregion
        #endregion

        #region private calls
        /// <summary>
        /// Asks the server for the user's plan. It stores the snapshotMode number as
        /// Settings.Instance.snapshotMode and returns it, and returns the snapshotTime text through
        /// the out parameter. A missing snapshotMode element counts as 0.
        /// </summary>
        public static int getSnapshotDetails(out string snapshotTime)
        {
            using (new Timing("GetUserPlan", false))
            {
                snapshotTime = "";

                int iSnapshotMode = 0;

                // After cMaxRetryCount failed attempts nothing is thrown: the plan is set to
                // SnapshotMode.NONE and 0 is returned, so callers fall back to no live data.
                int tries = 0;
                while (true)
                {
                    try
                    {
                        Settings settings = BelbeNix.Data.Downloader.Settings.Instance;

                        HttpWebRequest HttpWReq = (HttpWebRequest)
                            WebRequest.Create(ServerName + "type=UserPlan&stock=ASX");

                        addIdPwToRequest(HttpWReq);

                        using (Stream stream = ((HttpWebResponse)HttpWReq.GetResponse()).GetResponseStream())
                        {
                            string xmlString = new StreamReader(stream).ReadToEnd();

                            // load the XML document
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.LoadXml(xmlString);

                            XmlNodeList nodes = xmlDoc.GetElementsByTagName("snapshotMode");
                            if (nodes.Count > 0)
                            {
                                XmlNode node = nodes[0];
                                // A non-numeric value throws here, which counts as a failed
                                // attempt and leads to a retry.
                                iSnapshotMode = Int32.Parse(node.InnerText);
                            }

                            nodes = xmlDoc.GetElementsByTagName("snapshotTime");
                            if (nodes.Count > 0)
                            {
                                XmlNode node = nodes[0];
                                snapshotTime = node.InnerText;
                            }

                            Settings.Instance.snapshotMode = (SnapshotMode)iSnapshotMode;
                            return iSnapshotMode;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogInfo("GetUserPlan ERROR:" + ex.ToString());
                        tries++;
                        if (tries >= cMaxRetryCount)
                        {
                            Settings.Instance.snapshotMode = SnapshotMode.NONE;
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the intraday snapshot document for ASX. It makes one attempt, and failures go to
        /// DownloadSnapshotDataFlagment's handlers.
        /// </summary>
        private XmlDocument DownloadSnapshot()
        {
            using (new Timing("DownloadSnapshot", true))
            {
                string url = ServerName + "type=INT&stock=ASX" ;

                return DownloadCompressedXml(url);
            }
        }

        /// <summary>
        /// Fetches the correction document for one database and date. The database name is
        /// upper-cased in the URL.
        /// </summary>
        private XmlDocument DownloadDataCorrection(string db, DateTime date)
        {
            using (new Timing("DownloadDataCollection", true))
            {
                string url = ServerName + "type=DataCorrection&stock=" + db.ToUpper() + "&date=" + date.ToString("yyyyMMdd");
                downloaderForm.processLogMessage("DataCorrection: url:" + url);

                return DownloadCompressedXml(url);
            }
        }

        // download EOD normal data
        private XmlDocument Download(string db,DateTime date)
        {
            
            downloaderForm.processLogMessage("DownloadEngine > Download() > db" + db);
            if (db.Length == 0) db = "ASX";

            using (new Timing(String.Format("Download {0}", date), true))
            {
                
                XmlDocument doc = null;
                int tries = 0;
                string url = "";

                while (true)
                {
                    try
                    {
                        Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
                        // The date format includes a literal underscore, so the date parameter
                        // carries "_" followed by eight digits.
                        url = ServerName + "date=" + date.ToString("_yyyyMMdd") + "&stock=" + db + "&type=EOD";

                        downloaderForm.processLogMessage("DownloadEngine > Download() > Request url:" + url);
                        doc = DownloadCompressedXml(url);
                        break;
                    }
                    catch (Exception e)
                    {
                        downloaderForm.processLogMessage("ERROR DownloadEngine > Download() > db" + db + "\n\r"+e.ToString());
                        tries++;
                        // The URL is logged only on the final failure, and then the exception is
                        // rethrown to the per-date handler.
                        if (tries == cMaxRetryCount)
                        {
                            downloaderForm.processLogMessage("Request Url:" + url);
                            throw;
                        }
                    }
                }
                downloaderForm.processLogMessage("DownloadEngine > Download() > Response Received");
                return doc;
            }
        }

        /// <summary>
        /// Static version of the EOD fetch for callers that have no engine instance. It uses the
        /// same URL and retry rule but goes through DownloadCompressedXmlFromServer.
        /// </summary>
        public static XmlDocument DownloadFromServer(string db, DateTime date)
        {
            Settings settings = BelbeNix.Data.Downloader.Settings.Instance;
            if (db.Length == 0) db = "ASX";

            downloaderForm.processLogMessage("Starts DownloadFromServer > " + date + "-" + db); 

                using (new Timing(String.Format("Download {0}-{1}", date, db), true))
                {

                    XmlDocument doc = null;
                    int tries = 0;
                    while (true)
                    {
                        // The URL is reset on each attempt, so the error log never shows a URL
                        // left over from an earlier attempt.
                        string url = "";
                        try
                        {
                            url = ServerName + "date=" + date.ToString("_yyyyMMdd") + "&stock=" + db + "&type=EOD";

                            downloaderForm.processLogMessage("      DownloadFromServer > URL > " + url);
                            doc = DownloadCompressedXmlFromServer(url);
                            break;
                        }
                        catch (Exception e)
                        {
                            downloaderForm.processLogMessage("Error DownloadFromServer > " + date + "-" + db + "\n\r" + e.ToString());
                            tries++;
                            if (tries == cMaxRetryCount)
                            {
                                throw;
                            }
                        }
                    }

                    return doc;
                }
           
        }

        // download minute data
        private XmlDocument DownloadMinute(string db,DateTime date)
        {
            if (db.Length == 0) db = "ASX";

            using (new Timing(String.Format("REPORT "+db+": Download Minute {0}", date.ToString("dd/MM/yyyy H:mm")), true))
            {
                XmlDocument doc = null;
                int tries = 0;
                string url = "";
                while (true)
                {
                    try
                    {
                        string time = "";
                        // A value at midnight sends no time parameter. Any other time is sent as
                        // HHmmss; for example, 10:31 gives "&time=103100".
                        if (date.ToString("HHmmss") != "000000")
                        {
                            time = "&time=" + date.ToString("HHmmss");
                        }
                        
                        url = ServerName + "date=" + date.ToString("_yyyyMMdd") + "&stock=" + db +
                            "&type=Minute" + time;

                        doc = DownloadCompressedXml(url);
                        break;
                    }
                    catch
                    {
                        tries++;
                        if (tries == cMaxRetryCount) throw;
                    }
                }
                return doc;
            }
        }

        /// <summary>
        /// Applies the snapshot first. Then, for live plans, it downloads every missing minute bar
        /// of today up to two minutes ago, one request per minute.
        /// </summary>
        private void DownloadSnapshotAndUpdateBullStore()
        {
            DataUpdater.UpdateSnapshotBullStore(
                DownloadSnapshot(), downloadNotificationEventCallback);

            // intraday minute has priority over the intraday of the EOD stuff.
            string snapshotTime;
            // The plan is fetched again at this point, and the snapshotTime it returns is kept in
            // a local, not in the static field.
            int iSnapshotMode = getSnapshotDetails(out snapshotTime);

            // Minute catch-up needs all three conditions: the setting is on, the plan is LIVE, and
            // BC_intraday.sqlite exists in the database directory.
            bool dlm = settings.DownloadIntradayMinuteDataInSnapshot & iSnapshotMode == (int)SnapshotMode.LIVE;
            if (!System.IO.File.Exists(DataUpdater.getDbDirectory()
                    + "BC_intraday.sqlite"))
            {
                dlm = false;
            }

            if (dlm)
            {
                // download all the previous data

                DateTime nextMinuteDateTime = DataUpdater.getLastMinuteDataDateTime(DateTime.Today);

                DateTime targetDateTime = DateTime.Now.AddMinutes(-2);
                // After 16:30 the target is capped at 16:00 of the same day. For example, 16:45
                // minus two minutes gives 16:43, which is 1643 and at least 1630, so the target
                // becomes 16:00.
                if (targetDateTime.Hour * 100 + targetDateTime.Minute >= 1630)
                {
                    targetDateTime = new DateTime(targetDateTime.Year, targetDateTime.Month, targetDateTime.Day, 16, 0, 0);
                }
                // This is the number of requests the loop below will make. A gap of 4.5 minutes
                // gives 4, and the loop runs for gaps of 4.5, 3.5, 2.5 and 1.5, then stops at 0.5.
                int iTotalMinutes = (int)(targetDateTime - nextMinuteDateTime).TotalMinutes;
                int iSoFar = 0;
                int iPercentStart = 0;
                int iPercentEnd;


                // The loop runs only when at least one full minute separates the two times, so
                // iTotalMinutes is at least 1 whenever it divides.
                while ((targetDateTime - nextMinuteDateTime).TotalMinutes >= 1)
                {
                    // Cancellation seen here ends the loop quietly, without the exception that
                    // CancellationCheck would raise.
                    if (bToBeCancelled) break;

                    iSoFar++;
                    // Spreads 0–100 evenly over the minutes; 4 minutes report 25, 50, 75 and 100.
                    iPercentEnd = 100 * iSoFar / iTotalMinutes;

                    XmlDocument xmlDoc = DownloadMinute("",nextMinuteDateTime);
                    CancellationCheck();

                    DataUpdater.UpdateMinute(xmlDoc, iPercentStart, iPercentEnd, downloadNotificationEventCallback);

                    iPercentStart = iPercentEnd;
                    nextMinuteDateTime = nextMinuteDateTime.AddMinutes(1);
                }
            }
        }
        #endregion

        #region private calls (data methods)

        /// <summary>
        /// Download bullsystem additional tables
        /// </summary>
        public CydeToTable DownloadBullSystemTable(string db, string tableName, long changeLogNumber)
        {
            using (new Timing(String.Format("DownloadBullSystemTable {0}", tableName), true))
            {
                CydeToTable dataTable = null;

                
                if (tableName == "DataChain")
                {
                    if (db != "ASX" || db.Length > 0) return dataTable;
                }

                long dataVersion = changeLogNumber;
                // The locally stored version is used only when this is not a clear-and-rebuild run
                // and no explicit number was given.
                if ((!Settings.Instance.ClearAndRebuildAdditionalTablesEnabled) &&
                    (changeLogNumber < 0))
                {
                    dataVersion = Utils.getDataVersion(db, tableName);
                    
                }

                // Databases other than ASX or empty always start from version 0. So does a table
                // with no stored version. For example, a stored version of 120 is kept for ASX but
                // becomes 0 for "NZ".
                if (dataVersion < 0 || (db != "ASX" && db.Length > 0))
                {
                    // not exist in database - download it from the start
                    dataVersion = 0;
                }

                // An explicit positive change-log number overrides everything above.
                if (changeLogNumber > 0)
                {
                    dataVersion = changeLogNumber;
                }

                int tries = 0;
                string url = "";
                while (true)
                {
                    try
                    {
                        url = ServerName + "&type=CydeToTable&dataTableName=" + tableName + "&dataVersion=" + dataVersion+"&stock="+db;
                        downloaderForm.processLogMessage(" Request db:" + db + " table:" + tableName + " url: " + url);

                        HttpWebRequest HttpWReq = (HttpWebRequest)
                            WebRequest.Create(url);

                        addIdPwToRequest(HttpWReq);

                        HttpWebResponse httpWRes = (HttpWebResponse)HttpWReq.GetResponse();
                        // The buffer size comes from the Content-Length header. The read loop
                        // keeps going until Read returns 0, because one Read may return only part
                        // of the body.
                        byte[] data = new byte[httpWRes.ContentLength];
                        using (Stream stream = httpWRes.GetResponseStream())
                        {
                            int bytesRead;
                            int totalBytesRead = 0;
                            while ((bytesRead = stream.Read(data, totalBytesRead, data.Length - totalBytesRead)) != 0)
                            {
                                totalBytesRead += bytesRead;
                            }
                            using (MemoryStream memoryStream = new MemoryStream(data))
                            {
                                // Open xml file
                                using (XmlReader xmlReader = new XmlTextReader(
                                                        new GZipStream(memoryStream, CompressionMode.Decompress)))
                                {

                                    // Deserialize the dataset
                                    XmlSerializer serializer = new XmlSerializer(typeof(CydeToTable));
                                    // The body is expected to be a gzip-compressed XML
                                    // serialization of CydeToTable.
                                    dataTable = (CydeToTable)serializer.Deserialize(xmlReader);
                                }
                            }
                        }
                        break;
                    }
                    catch (Exception)
                    {
                        // At most cMaxRetryCount attempts cover the whole request, read and
                        // deserialize sequence.
                        tries++;
                        if (tries == cMaxRetryCount) throw;
                    }
                }

                downloaderForm.processLogMessage("   Data: "+ dataTable.Table.Rows.Count+" records");
                return dataTable;
            }
        }

        #endregion 

        #region private calls (Xml methods)
        /// <summary>
        /// Shared fetch path: a credential POST, the full body read into a buffer of Content-Length
        /// bytes, gzip decompression, then parsing into an XmlDocument. Failures are not caught
        /// here; they go to the caller's retry loop.
        /// </summary>
        private XmlDocument DownloadCompressedXml(string url)
        {
            HttpWebRequest HttpWReq = (HttpWebRequest)
                    WebRequest.Create(url);

            addIdPwToRequest(HttpWReq);

            HttpWebResponse httpWRes = (HttpWebResponse)HttpWReq.GetResponse();
            byte[] data = new byte[httpWRes.ContentLength];
            using (Stream stream = httpWRes.GetResponseStream())
            {
                int bytesRead;
                int totalBytesRead = 0;
                while ((bytesRead = stream.Read(data, totalBytesRead, data.Length - totalBytesRead)) != 0)
                {
                    totalBytesRead += bytesRead;
                }
                // The whole body is buffered before decompression starts, so the response stream
                // is fully read before any XML is parsed.
                using (MemoryStream memoryStream = new MemoryStream(data))
                {
                    using (StreamReader streamReader = new StreamReader(
                                                               new GZipStream(memoryStream, CompressionMode.Decompress)))
                    {
                        string xmlString = streamReader.ReadToEnd();

                        // load the XML document
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xmlString);

                        return xmlDoc;
                    }
                }
            }
        }

        /// <summary>
        /// Static copy of DownloadCompressedXml, used by DownloadFromServer, which has no instance.
        /// </summary>
        public static XmlDocument DownloadCompressedXmlFromServer(string url)
        {
            HttpWebRequest HttpWReq = (HttpWebRequest)
                    WebRequest.Create(url);

            addIdPwToRequest(HttpWReq);

            HttpWebResponse httpWRes = (HttpWebResponse)HttpWReq.GetResponse();
            byte[] data = new byte[httpWRes.ContentLength];
            using (Stream stream = httpWRes.GetResponseStream())
            {
                int bytesRead;
                int totalBytesRead = 0;
                while ((bytesRead = stream.Read(data, totalBytesRead, data.Length - totalBytesRead)) != 0)
                {
                    totalBytesRead += bytesRead;
                }
                using (MemoryStream memoryStream = new MemoryStream(data))
                {
                    using (StreamReader streamReader = new StreamReader(
                                                               new GZipStream(memoryStream, CompressionMode.Decompress)))
                    {
                        string xmlString = streamReader.ReadToEnd();

                        // load the XML document
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(xmlString);

                        return xmlDoc;
                    }
                }
            }
        }


        /// <summary>
        /// Cancellation checkpoint. Called between steps, so a cancel takes effect after the
        /// current request or update finishes, not in the middle of it.
        /// </summary>
        private void CancellationCheck()
        {
            if (bToBeCancelled) throw (new CancellationException());
        }

        /// <summary>
        /// Wraps the snapshot step with start and end progress notices. It also turns web and SQL
        /// failures into exceptions with a customMessage that RunSnapshot shows to the user.
        /// </summary>
        private void DownloadSnapshotDataFlagment(int startPercentCompleted, int weight, ref int errorCount)
        {
            CancellationCheck();
            try
            {
                downloadNotificationEventCallback(
                    "ASX: Intraday snapshot is currently being updated", startPercentCompleted, false,
                                                              DownloadNotificationEventStatus.INFO, String.Empty);

                DownloadSnapshotAndUpdateBullStore();

                downloadNotificationEventCallback(
                            "ASX: Intraday snapshot has been updated", startPercentCompleted + weight, false,
                                                                      DownloadNotificationEventStatus.INFO, string.Empty);

            }
            catch (WebException webException)
            {
                string responseText = webException.Message;
                HttpWebResponse httpWebResponse = (HttpWebResponse)webException.Response;

                // Failures with no HTTP response, such as connection errors, and 401 replies are
                // rethrown without a custom message.
                if (httpWebResponse == null)
                    throw webException;

                if (HttpStatusCode.Unauthorized == httpWebResponse.StatusCode)
                    throw webException;

                // For a 400 reply, the text after the first "</h1>" in the body becomes the
                // message; for example, "…</h1>bad date" gives "bad date".
                if (HttpStatusCode.BadRequest == httpWebResponse.StatusCode)
                {
                    string errorMessage = "";
                    using (Stream strm = httpWebResponse.GetResponseStream())
                    {
                        string res = new StreamReader(strm, System.Text.Encoding.UTF8).ReadToEnd();
                        string str = "</h1>";
                        errorMessage = res.Substring(res.IndexOf(str) + str.Length);
                    }
                    webException.Data.Add("customMessage", errorMessage);
                    throw webException;
                }
                // Other HTTP statuses are counted and rethrown unchanged.
                errorCount++;
                throw;
            }
            catch (SqlException sqlException)
            {
                string errorMessage = "Database Error[Snapshot]:" + sqlException.Message;
                errorCount++;
                sqlException.Data.Add("customMessage", errorMessage);
                throw;
            }

            Logger.LogInfo("Intraday Snapshot - update ok.");

        }

        /// <summary>
        /// Downloads the correction document for the date and discards it; nothing is passed to
        /// DataUpdater here.
        /// </summary>
        private void DownloadDataCorrectionFlagment(string db, DateTime date)
        {
            DownloadDataCorrection(db, date);
        }

       /// <summary>
       /// Downloads and applies EOD data for each server-available date in the range, then the ASX
       /// corrections. It advances the stored YesterdayDate marker as it goes. Per-date web and SQL
       /// errors are counted and skipped; missing responses and 401 replies abort the run.
       /// </summary>
       private void DownloadEndOfDayDataFlagment(string db, int startPercentCompleted, int weight, ref int errorCount)
        {
            string yesterday = "";
            // YesterdayDate<DB> in Config holds the last fully processed date as yyyyMMdd and is
            // read here.
            if (Config.settings.ContainsKey("YesterdayDate" + db.ToUpper()))
            {
                yesterday = Config.settings["YesterdayDate" + db.ToUpper()];
            }
            
            CancellationCheck();

            string dbindexes = ",index,nz,com,";
            // The comma-wrapped lookup matches whole names only, so "nz" matches ",nz," and "n"
            // does not. The check is case-insensitive and applies only to single-day runs.
            if (fromDate == toDate
                && dbindexes.IndexOf("," + db.ToLower() + ",") > -1)
            {
                // discount downloading up to maybe past 2.0 years of index data...
                DateTime latestDate = DataUpdater.GetLatestDateInDB(db, true);
                // When the local store already holds a date later than the marker, the range is
                // stretched to reach that date.
                if (Utils.getInt(latestDate.ToString("yyyyMMdd")) > Utils.getInt(yesterday))
                {
                    if (latestDate > toDate)
                    {
                        toDate = latestDate;
                    }
                    else if (latestDate < fromDate)
                    {
                        fromDate = latestDate;
                    }
                }
            }


            List<DateTime> availableDates = DownloadAvailableDates(db, fromDate, toDate);

            // An empty list skips the loop, so the divisions below by totalRecords never see zero.
            int totalRecords = availableDates.Count;
            int percentComplete = 0;
            int endPercent = 0;
            int iRecordCount = 1;

            foreach (DateTime availableDate in availableDates)
            {
                CancellationCheck();

                bool bSuccess = true;
                string errorMessage = "Success";

                // The plan is checked against the server once per date. This call also refreshes
                // the static snapshotTime field.
                SnapshotMode snapshotMode = (SnapshotMode)getSnapshotDetails(out snapshotTime);
                
                bool bMinute = (settings.DownloadIntradayMinuteData
                    && snapshotMode == SnapshotMode.LIVE);
                if (!System.IO.File.Exists(DataUpdater.getDbDirectory() + "BC_intraday.sqlite"))
                {
                    bMinute = false;
                }

                // Minute data is fetched only for ASX or an empty db.
                if (db != "ASX")
                {
                    if (db.Length > 0)
                    {
                        bMinute = false;
                    }
                }

                int startPercent;
                try
                {

                    startPercent = Convert.ToInt32((iRecordCount - 1) * (weight / totalRecords));
                    // Example with weight 75 and 3 dates: weight/totalRecords is 25, so the second
                    // date has startPercent 25 and endPercent 75*2/3 = 50.
                    endPercent = (weight * iRecordCount / totalRecords);
                    // When minute data is also fetched, EOD gets the first half of this date's
                    // share. For the first of 3 dates, endPercent 25 becomes 12, and the minute
                    // phase then reports from 12 to 24.
                    if (bMinute)
                    {
                        // 2 downloads in the one call - EOD and MINUTE.
                        percentComplete /= 2;
                        endPercent /= 2;
                    }
                    downloadNotificationEventCallback(
                           "Date[" + availableDate.ToString("yyyyMMdd") + "] is currently being downloaded...", percentComplete, false,
                                                                              DownloadNotificationEventStatus.INFO, String.Empty);

                    XmlDocument xmlDoc = Download(db, availableDate);

                    CancellationCheck();

                    downloadNotificationEventCallback(
                            "Date[" + availableDate.ToString("yyyyMMdd") + "] is currently being updated...", percentComplete, false,
                                                                              DownloadNotificationEventStatus.INFO, String.Empty);
                    DataUpdater.UpdateEndOfDayBullStore(db, availableDate, xmlDoc,
                        percentComplete, endPercent, downloadNotificationEventCallback);

                    if (bMinute)
                    {
                        percentComplete = endPercent;
                        endPercent *= 2;

                        xmlDoc = DownloadMinute(db, availableDate);
                        CancellationCheck();

                        DataUpdater.UpdateMinute(xmlDoc, percentComplete, endPercent, downloadNotificationEventCallback);
                    }

                    // The next date starts one point past this date's end, giving 25 in the
                    // example above.
                    percentComplete = endPercent + 1;

                }
                catch (WebException webException)
                {
                    errorCount++;
                    bSuccess = false;
                    errorMessage = "Date[" + availableDate.ToString("yyyyMMdd") + "]:" + webException.Message;

                    HttpWebResponse httpWebResponse = (HttpWebResponse)webException.Response;

                    // These two cases abort the whole run; every other web error only marks this
                    // date as failed.
                    if (httpWebResponse == null)
                        throw webException;

                    if (HttpStatusCode.Unauthorized == httpWebResponse.StatusCode)
                        throw webException;
                }
                catch (SqlException sqlException)
                {
                    errorCount++;
                    bSuccess = false;
                    errorMessage = "Database Error[" + availableDate.ToString("dd/MM/yyyy") + "]:" + sqlException.Message;
                }

                // End-of-date progress: with weight 75 and 3 dates this gives 25, 50 and 75.
                int percent = Convert.ToInt32(iRecordCount * (weight / totalRecords));

                string dbTag = db;
                if (dbTag.Length == 0) dbTag = "ASX";
                
                
                if (bSuccess)
                {
                    Logger.LogInfo(String.Format(dbTag+" Date[{0}] - update ok.", availableDate.ToString("dd/MM/yyyy")));
                    downloadNotificationEventCallback(
                            "Date[" + availableDate.ToString("yyyyMMdd") + "] has been updated...", percent, false,
                                                                              DownloadNotificationEventStatus.SUCCESS, string.Empty);

                }
                else
                {

                    Logger.LogError(String.Format("REPORT "+dbTag+ " Date[{0}] - update error - {1}.",
                        availableDate.ToString("dd/MM/yyyy"), errorMessage));
                    downloadNotificationEventCallback(
                    "Date[" + availableDate.ToString("yyyyMMdd") + "] has encountered an error...", percent, false,
                                                              DownloadNotificationEventStatus.ERROR, errorMessage);
                }

                // Corrections are applied only when db is exactly "ASX". This happens after each
                // date, even a failed one, and outside the try, so a failure here ends the run.
                if (db == "ASX")
                {
                    DataUpdater.UpdateDataCorrection(db, DownloadDataCorrection(db, availableDate));
                }

                iRecordCount++;
                // The marker moves forward only to a later date that is not today, so today's
                // incomplete data is fetched again on the next run.
                if (Utils.getInt(availableDate.ToString("yyyyMMdd")) > Utils.getInt(yesterday))
                {
                    if (availableDate.ToString("yyyyMMdd") != DateTime.Today.ToString("yyyyMMdd"))
                    {
                        yesterday = availableDate.ToString("yyyyMMdd");
                        // save yesterday so that bc_splits gets updated for always next half hour 
                        // during intraday in the future...
                        Config.updateSettings("YesterdayDate" + db, yesterday);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads and applies each additional table for db, skipping tables that do not apply to
        /// that database. Recoverable errors are counted per table, and for the main database it
        /// may run daily history maintenance at the end.
        /// </summary>
        private void DownloadBullSystemTablesDataFlagment(string db, int startPercentCompleted, int weight, ref int errorCount)
        {
            CancellationCheck();

            int totalTables = cBullSystemAdditionalTables.Length;

            // For ASX, the form's Other_Sec version state is either zeroed (rebuild) or reloaded
            // before any table is fetched.
            if (db == "ASX")
            {
                if (Settings.Instance.ClearAndRebuildAdditionalTablesEnabled)
                {
                    // This forces everything to be downloaded at once; only
                    // used when rebuilding the EOD database from scratch.
                    DownloadEngine.downloaderForm.setOtherSecVersionsToZero();
                }
                else
                {
                    DownloadEngine.downloaderForm.getOtherSecVersions();
                }
            }
            // An empty db matches neither filter below, so all nine tables are processed.
            for (int iTable = 0; iTable < totalTables; iTable++)
            {
                CancellationCheck();

                string tableName = cBullSystemAdditionalTables[iTable];

                if (db != "ASX")
                {
                    if (tableName != "Securities") continue;
                }
                if (db == "ASX")
                {
                    if ((tableName == "Other_Sec_Groups") || (tableName == "Other_Sec_Composition")) continue;
                }

                bool bSuccess = true;
                string errorMessage = "Success";

                try
                {
                    // Progress uses the table's index in the full list, so skipped tables leave
                    // gaps. With weight 25 and 9 tables the step is 2, and index 3 reports 75 + 6
                    // = 81.
                    int percentComplete = startPercentCompleted + Convert.ToInt32(iTable * (weight / totalTables));
                    downloadNotificationEventCallback(
                        db + ": Table[" + tableName + "] is currently being downloaded...", percentComplete, false,
                                                                          DownloadNotificationEventStatus.INFO, String.Empty);

                    // -1 lets DownloadBullSystemTable pick the data version from the local store,
                    // or 0 on a rebuild.
                    CydeToTable dataTable = DownloadBullSystemTable(db, tableName, -1);
                    CancellationCheck();
                    downloadNotificationEventCallback(
                        db + ": Table[" + tableName + "] is currently being updated...", percentComplete, false,
                                                                          DownloadNotificationEventStatus.INFO, String.Empty);
                    DataUpdater.UpdateBullSystemTableBullStore(db, tableName, dataTable,
                        Settings.Instance.ClearAndRebuildAdditionalTablesEnabled, downloadNotificationEventCallback);
                }
                catch (WebException webException)
                {
                    errorCount++;
                    bSuccess = false;
                    errorMessage = webException.Message;

                    HttpWebResponse httpWebResponse = (HttpWebResponse)webException.Response;

                    // A missing response or a 401 reply aborts the whole run; other web errors
                    // only mark this table as failed.
                    if (httpWebResponse == null)
                        throw webException;

                    if (HttpStatusCode.Unauthorized == httpWebResponse.StatusCode)
                        throw webException;
                }
                catch (SqlException sqlException)
                {
                    errorCount++;
                    bSuccess = false;
                    errorMessage = "Database Error[BullSystemTable:" + tableName + "]:" + sqlException.Message;
                }

                // End-of-table progress is one step past the start; index 3 gives 75 + 8 = 83.
                int percent = startPercentCompleted + Convert.ToInt32((iTable + 1) * (weight / totalTables));
                if (bSuccess)
                {
                    downloaderForm.processLogMessage(String.Format("BullSystemTable[{0}] - update ok.", tableName));
                    
                    downloadNotificationEventCallback(
                        "BullSystemTable[" + tableName + "] has been updated..", percent, false,
                                                                          DownloadNotificationEventStatus.SUCCESS, string.Empty);

                }
                else
                {
                    downloaderForm.processLogMessage(String.Format("BullSystemTable[{0}] - update error - {1}.",
                        tableName, errorMessage));
                    downloadNotificationEventCallback(
                    "BullSystemTable[" + tableName + "] has encoutered an error..", percent, false,
                                                              DownloadNotificationEventStatus.ERROR, errorMessage);
                }
            }
            // History maintenance runs only for the main database, and only when the local clock
            // hour is 19, so an update started between 19:00 and 19:59 triggers it.
            if (db=="ASX" || db.Length == 0 || db=="BullStore")
            {
                if (DateTime.Now.Hour == 19)
                {
                    DataUpdater.MaintainHistDaily(downloadNotificationEventCallback);
                }

            }
        }
        #endregion
    }
}
