/*
 * For one database code, fetches split data from the configured server and upserts it into that
 * database's Data_Chains table. The run method first makes sure the table exists with a Ratio
 * column. It then reads the newest stored TimeStamp, requests the splits after that point with a
 * POST that carries the saved credentials, parses the XML rows into Split objects, and writes them
 * in batches. All progress and errors go to DownloadEngine.downloaderForm.processLogMessage, so
 * that form must be set before run is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
namespace BelbeNix.Data.Downloader
{
    public class SplitDownloader
    {
        private string _db = "";
        /// <summary>
        /// Stored TimeStamp values use this format as a long: 2020-01-31 09:30:00.123 is
        /// 20200131093000123. The same format is used to parse them back and to write the request
        /// date.
        /// </summary>
        private string _dateFormat = "yyyyMMddHHmmssfff";
        /// <summary>
        /// The leading and trailing commas make a lookup of ",CODE," match only whole entries: "AS"
        /// gives ",AS," and is not found.
        /// </summary>
        private string _noDataChainDbs = ",ASX,COM,MFUND,";
        public SplitDownloader(string db)
        {
            // The code is upper-cased so that the check against the list ignores case. A null db
            // throws here.
            _db = db.ToUpper();
        }

        public void run()
        {
            // Does nothing for listed codes or an empty code. Otherwise the steps must run in this
            // order: the table must exist before its latest TimeStamp can be read.
            if (_noDataChainDbs.IndexOf("," + _db + ",") == -1 && _db.Length > 0)
            {
                checkDataChainTable();
                DateTime dt = getLatestDate();
                getAndProcessData(dt);
            }

        }
        private void getAndProcessData(DateTime date)
        {
            List<Split> dataList = requestData(date);
            updateDataIntoDb(dataList);


        }
        private void updateDataIntoDb(List<Split> list)
        {
            // Statements are joined into one script and sent every 1000 records, with the
            // remainder sent after the loop, so 2500 splits make three calls of 1000, 1000 and
            // 500. A failed call is logged but not thrown, and later batches still run.
            StringBuilder sb = new StringBuilder();
            int recordCount = 0;
            int maxUpdate = 1000;
            string error = "";

            if (list.Count > 0)
            {
                DownloadEngine.downloaderForm.processLogMessage("   Updating Split Data into DB");

            }
            else
            {
                DownloadEngine.downloaderForm.processLogMessage("   No Split Data to update");
            }
            foreach (Split sp in list)
            {
                sb.Append(sp.Sql);
                recordCount++;
                if (recordCount >= maxUpdate)
                {
                    Utils.executeQuery(sb.ToString(), _db, out error);
                    if (error.Length > 0)
                    {
                        DownloadEngine.downloaderForm.processLogMessage("  Split Update Data ERROR: " + error);
                    }
                    sb.Clear();
                    recordCount = 0;
                }

            }
            if (sb.Length > 0)
            {
                Utils.executeQuery(sb.ToString(), _db, out error);
                if (error.Length > 0)
                {
                    DownloadEngine.downloaderForm.processLogMessage("  Split Update Data ERROR: " + error);
                }

            }
            DownloadEngine.downloaderForm.processLogMessage("   DONE!!");

        }
        /// <summary>
        /// Each failure increments retryCount and the error is rethrown when it reaches this value,
        /// so a request is tried at most twice.
        /// </summary>
        const int cMaxRetryCount = 2;
        /// <summary>
        /// Cached across all instances. resetServerName clears it so the next read rebuilds it from
        /// Settings.
        /// </summary>
        private static string _serverName = "";
        public static void resetServerName()
        {
            _serverName = "";
        }
        private static string ServerName
        {
            get
            {
                Settings settings = Settings.Instance;

                // Built only when nothing is cached and Server is set. Port 80 gives http, 443
                // gives https, and any other port gives http with ":port" added, for example
                // ":8080". Download.aspx with its query mark is then appended.
                if (_serverName.Length == 0 && settings.Server.Length > 0)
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
        private List<Split> requestData(DateTime date)
        {
            using (new Timing("GetSplitData For " + _db))
            {

                int retryCount = 0;
                string url = "";
                while (true)
                {
                    try
                    {
                        Settings settings = Settings.Instance;
                        // When there are no stored rows (MinValue), all history is requested from
                        // 18800101. Otherwise the latest stored timestamp is sent in _dateFormat.
                        url = Utils.getHttpsUrl(ServerName + "type=Splits&stock=" + _db + "&date=" + (date == DateTime.MinValue ? "18800101" : date.ToString(_dateFormat)));
                        string info = "GetSplitData > url " + url;
                        DownloadEngine.downloaderForm.processLogMessage(info);

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        // Must run before GetResponse, because it turns the request into a POST
                        // and writes the credentials into the body.
                        addIdPwToRequest(request);
                        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                        {

                            using (Stream stream = response.GetResponseStream())
                            {
                                // Expects rows at /data/row with attributes s, d (yyyyMMdd), df, r
                                // and t. A missing attribute throws a NullReferenceException,
                                // which the catch below treats like a network failure.
                                string xmlString = new StreamReader(stream).ReadToEnd();
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(xmlString);
                                XmlNodeList nl = doc.SelectNodes("/data/row");
                                List<Split> list = new List<Split>();
                                foreach (XmlNode node in nl)
                                {
                                    Split split = new Split();
                                    split.Symbol = node.Attributes["s"].Value;
                                    split.ChangeDate = Utils.getDateTime(node.Attributes["d"].Value, "yyyyMMdd");
                                    split.Dilution = Utils.getDecimal(node.Attributes["df"].Value);
                                    split.Ratio = node.Attributes["r"].Value;
                                    split.Timestamp = Utils.getInt64(node.Attributes["t"].Value);
                                    list.Add(split);
                                }
                                DownloadEngine.downloaderForm.processLogMessage("  Get Split Data: " + list.Count + " records");
                                return list;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Retries at once with no delay. Parse errors are retried too, and the
                        // second failure is rethrown to the caller.
                        DownloadEngine.downloaderForm.processLogMessage("  Split Request Error: " + ex.ToString());
                        retryCount++;
                        if (retryCount == cMaxRetryCount)
                        {
                            DownloadEngine.downloaderForm.processLogMessage("    Split Request Failed!! Throw Error!!");
                            throw;
                        }
                    }
                }

            }
        }

        private static void addIdPwToRequest(HttpWebRequest request)
        {
            Settings settings = Settings.Instance;
            string requestParameters = "authUid={0}&authPwd={1}";
            // Both values are URL-escaped, so the body is pure ASCII and the ASCII encoding loses
            // nothing. Null settings are sent as empty strings.
            requestParameters = string.Format(requestParameters, Uri.EscapeDataString(settings.UserID ?? ""), Uri.EscapeDataString(settings.Password ?? ""));
            byte[] buffer = Encoding.ASCII.GetBytes(requestParameters);

            request.CookieContainer = new CookieContainer();
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is set before the request stream is opened and the body written. A new
            // CookieContainer is attached to each request.
            request.ContentLength = buffer.Length;
            using (Stream PostData = request.GetRequestStream())
            {
                PostData.Write(buffer, 0, buffer.Length);
            }
        }

        private void checkSqliteFileVersion()
        {
            // Only logs a message when the engine version is below 3.32.2. It changes nothing
            // itself.
            string dbVer = getSqliteFileVersion();
            string correctVer = "3.32.2";
            double iDbVer = sumVersionNumber(dbVer);
            double iCorrectVer = sumVersionNumber(correctVer);
            if (iDbVer < iCorrectVer)
            {
                DownloadEngine.downloaderForm.processLogMessage("Update Sqlite DB: " + _db + " To " + correctVer);
            }
        }
        private double sumVersionNumber(string version)
        {
            string[] slist = version.Split('.');
            // Each part is weighted by a power of ten that falls by one step per part. For three
            // parts the weights are 1000, 100 and 10, so "3.32.2" gives 3000+3200+20 = 6220, and
            // "3.31.1" gives 6110, which counts as older.
            double multipler = Math.Pow(10, slist.Length);
            double num = 0;
            for (int i = 0; i < slist.Length; i++)
            {
                num += Utils.getInt(slist[i]) * multipler;
                multipler = multipler / 10;
            }
            return num;



        }
        private string getSqliteFileVersion()
        {
            string sql = "select sqlite_version() as version;";
            string error;
            // Returns the first row's version, or an empty string when no row comes back. The
            // error text is not checked.
            DataTable dt = Utils.getDataTable(sql, _db, out error);
            foreach (DataRow dr in dt.Rows)
            {
                return dr["version"].ToString();
            }
            return "";
        }

        private void checkDataChainTable()
        {
            // 1 means the table has a Ratio column and is kept. -1 means the table does not exist
            // and is created. 0 means it is dropped and recreated, which deletes its rows, so the
            // next fetch starts again from 18800101.
            int mode = checkRatioColumn();
            if (mode < 1)
            {
                createDataChainTable(mode);
            }
        }

        private void createDataChainTable(int mode)
        {
            // The primary key on Symbol and Change_Date is the conflict target that the upsert in
            // Split.Sql relies on.
            string sql = @"
CREATE TABLE `Data_Chains` (
    `Symbol` Varchar(20) NOT NULL,
    `Change_Date` DATETIME NOT NULL,
    `Data_Symbol` Varchar(20),  
    `Dilution_Factor` Decimal(9,18),
    `Ratio` Varchar(50), 
    `TimeStamp` Integer, 
    `Description` Varchar(30),
    PRIMARY KEY (`Symbol`, `Change_Date`)
);
";
            if (mode == 0)
            {
                sql = "Drop Table Data_Chains;" + sql;
            }
            sql = string.Format(sql, _dateFormat.Length);
            string recMsg = "";
            DownloadEngine.downloaderForm.processLogMessage("  Creating Data_Chains Table for " + _db);
            Utils.executeQuery(sql, _db, out recMsg);

        }

        private int checkRatioColumn()
        {
            string sql = "PRAGMA table_info(Data_Chains);";
            string error;
            DataTable dt = Utils.getDataTable(sql, _db, out error);
            if (error.Length == 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["name"].ToString().ToLower() == "ratio")
                    {
                        return 1; //has Ratio 
                    }
                }
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
            }
            return 0;

        }
        private DateTime getLatestDate()
        {
            // The highest TimeStamp is read back as a long and parsed with _dateFormat. A query
            // error or an empty table gives MinValue.
            string sql = "SELECT TimeStamp from Data_Chains order by TimeStamp desc limit 1;";
            string error;
            DataTable dt = Utils.getDataTable(sql, _db, out error);
            if (error.Length == 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    return Utils.getDateTime((long)dr["TimeStamp"], _dateFormat);
                }
            }
            return DateTime.MinValue;
        }
    }
}
