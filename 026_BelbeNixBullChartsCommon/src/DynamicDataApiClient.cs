/*
 * Talks to a web service over form-encoded POSTs, keeping the login session and credentials in
 * static fields shared by the whole process. AccessWebServices calls Login only while sessionID_
 * is empty, holding lockObj. Login posts the user ID, hashed password and a network adapter
 * address and takes the XML reply's root text as the session ID. RequestDataFromApi sends that
 * session with each call and turns the reply into a dynamic object. Changed credentials and failed
 * logins set RequestReConnect, which doesReConnect consumes by clearing the session and logging in
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml.Linq;
using BelbeNix.Agent;
using BelbeNix.BullSignal;
using BelbeNix.Common;
using BelbeNix.Data;
using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;

namespace BelbeNix.BullCharts.Common
{
    public static class DynamicDataApiClient  {

        #region private members
        /// <summary>
        /// The web service's address: the registry value DynamicServer of the BullCharts key when
        /// set (e.g. a stand-in on this machine), otherwise the vendor's host.
        /// </summary>
        static String server { get { return Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\CydeTo\BullCharts", "DynamicServer", null) as String ?? "https://features.example/"; } }
        /// <summary>
        /// Set by SetDataSourceParameters; isBullStoreDataSource reads its ToString text.
        /// </summary>
        public static IDataSource _dataSource;
        public static ISecurityInfoProvider _securityInfoProvider;
        private static IUniqueIdProvider _idProvider;

        /// <summary>
        /// Empty means no session. AccessWebServices logs in only while it is empty, Login returns
        /// early when it is not, and doesReConnect clears it to force a new login.
        /// </summary>
        public static String sessionID_ = "";
        /// <summary>
        /// userID_ and pw_ hold the credentials of the last login attempt. checkIfUserChangeIdAndPw
        /// compares them with the agent's current credentials.
        /// </summary>
        public static String userID_ = "";
        public static String pw_ = "";
        /// <summary>
        /// Maps single-letter column codes to field names, e.g. "B" to "Open"; filled once by
        /// populateColDict.
        /// </summary>
        public static Dictionary<String, String> colDict = new Dictionary<string, string>();
        /// <summary>
        /// Set to 1 after AccessWebServices gets a successful login.
        /// </summary>
        public static int loginStatus = 0;
        /// <summary>
        /// Set by Login. It is true when the data source is not the store source. After a
        /// successful login it is true only when the session text contains "EOD".
        /// </summary>
        public static bool isEOD = false;
        /// <summary>
        /// Set when credentials change or a login throws; doesReConnect reads and clears it under
        /// lockObj.
        /// </summary>
        public static bool RequestReConnect = false;
        /// <summary>
        /// Guards the login and reconnect paths so only one thread at a time can start a session.
        /// </summary>
        public static Object lockObj = new Object();
        #endregion

        #region Public methods
        public static void SetDataSourceParameters(IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider) {
            // Only a different data source instance replaces all three values. Passing the same
            // source again keeps the existing providers.
            if (_dataSource == null || _dataSource != dataSource) {
                _dataSource = dataSource;
                _securityInfoProvider = securityInfoProvider;
                _idProvider = idProvider;
            }
        }

        public static bool doesReConnect()
        {
            // Monitor locks are re-entrant, so the lock taken again inside AccessWebServices on
            // this thread does not block. Clearing sessionID_ first is what makes
            // AccessWebServices log in again instead of doing nothing.
            lock (lockObj)
            {
                if (RequestReConnect)
                {
                    RequestReConnect = false;
                    sessionID_ = "";
                    DataAgent dA = RemotingAgent.DataAgent;
                    AccessWebServices(dA.UserID, dA.PassWD);
                    return true;
                }
            }
            return false;
        }

        public static bool isSnapshot()
        {
            // The access details value must be exactly "Y". Any other value, including null, gives
            // false.
            string snapshot = (String)RemotingAgent.DataAgent.AccessDetails["Scan.HasIntraday"];
            if (snapshot == "Y") return true;
            return false;
        }

        public static bool isLive()
        {
            // Same rule as isSnapshot, applied to a different access details entry.
            string live = (string)RemotingAgent.DataAgent.AccessDetails["Browser.Service.Dynamic"];
            if (live == "Y") return true;
            return false;
        }

        public static Object RequestDataFromApi(String request, String param)
        {
            Logger.Log("RequestDataFromApi: " + request);

            // A request without "asmx" in it is treated as a method name and prefixed with the
            // service path. Example: with session "S", request "GetX" and param "code=A", the body
            // "session=S&code=A" is posted to the server address plus that path and "/GetX".
            if (request.IndexOf("asmx") == -1) request = "BullChartsDynamic.asmx/" + request;
            String url = server + request;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(server + request);

            ASCIIEncoding encoding = new ASCIIEncoding();
            string postData = "session=" + sessionID_;
            // param is appended as given, so its values must already be URL-encoded. The leading
            // "&" is added only when missing, and an empty param sends just the session.
            if (param.Length > 0 && !param.StartsWith("&")) param = "&" + param;
            postData += param;
            Logger.Log("Api Url: " + url);
            Logger.Log("Api Params: " + param);
 
            // ASCII encoding turns any non-ASCII character into "?".
            byte[] data = encoding.GetBytes(postData);

            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";
            req.ContentLength = data.Length;

            // Errors while creating the request or writing the body are not caught here and reach
            // the caller. Only failures in getting or reading the response are logged, and they
            // leave str empty.
            Stream newStream = req.GetRequestStream();
            newStream.Write(data, 0, data.Length);
            newStream.Close();
            string str = "";
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.ASCII))
                    {
                        str = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                e.ToString();
                Logger.Log("RequestDataFromApi ERROR: " + e.ToString());
            }

            // Any reply containing "message", in any case, is treated as an error and yields null.
            if (str.ToLower().IndexOf("message") > -1) return null;
                return BelbeNix.Common.Utils.ConvertJsonStringToDynamic(str);

        }

        public static void checkIfUserChangeIdAndPw() { 
                    DataAgent dA = RemotingAgent.DataAgent;
                    // Flags a reconnect when the agent's credentials differ from those of the last
                    // login; doesReConnect acts on the flag later.
                    if (!dA.UserID.Equals(userID_) || !dA.PassWD.Equals(pw_)) { 
                        RequestReConnect = true;
                    }
        }

        public static void AccessWebServices(string u, string p) {
            // An empty user ID means the credentials held by the data agent are used instead.
            if (u.Length == 0)
            {
                DataAgent dA = RemotingAgent.DataAgent;
                u = dA.UserID;
                p = dA.PassWD;
            }

            lock (lockObj)
            {
                if (sessionID_.Length == 0)
                {
                    // The Count check stops populateColDict from adding the same keys a second
                    // time.
                    if (colDict.Count == 0) populateColDict();

                    userID_ = u;
                    pw_ = p;
                    if (DynamicDataApiClient.Login(u, p))
                    {
                        DynamicDataApiClient.loginStatus = 1;

                    }
                }
            }
        }

        public static bool isBullStoreDataSource() {
            Boolean isBullStore = true;
            // With no data source set, or one whose text lacks the name checked here, the store
            // source is assumed.
            if (_dataSource != null && _dataSource.ToString().ToLower().IndexOf("metastock") > -1) isBullStore = false;

            return isBullStore;

        }

        public static string getMacAddress()
        {
            // Takes the physical address of the first interface that is up, as a string of hex
            // digits without separators.
            return (from nic in NetworkInterface.GetAllNetworkInterfaces()
                    where nic.OperationalStatus == OperationalStatus.Up
                    select nic.GetPhysicalAddress().ToString()
                    ).FirstOrDefault().ToString();
        }
        #endregion

        # region Login utility methods
        private static string UrlEncode(string value) {
            return HttpUtility.UrlEncode(value);
        }

        /// <summary>
        /// The password is upper-cased before hashing and the hex digest is upper-cased again, then
        /// URL-encoded for the form body. Passwords differing only in case therefore give the same
        /// value.
        /// </summary>
        public static string PasswordEncode(string password) {
            string upperPassword = password.ToUpper();
            string md5Sum = GetMd5Sum(upperPassword);

            return UrlEncode(md5Sum.ToUpper());
        }

        /// <summary>
        /// Returns 32 upper-case hex digits, two per digest byte. Characters outside ASCII become
        /// "?" before hashing.
        /// </summary>
        public static string GetMd5Sum(string str) {
            // First we need to convert the string into bytes, which
            // means using a text encoder.
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(str);

            // Create the MD5 provider and convert bytes to string
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] data = md5.ComputeHash(buffer);
            // Convert the byte array to hexadecimal string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++) {
                sb.Append(data[i].ToString("X2")); // X2 signifies Hexadecimal of length 2
            }

                return sb.ToString();
            
        }

        // Login and populates the static instance
        public static bool Login(string userID,  string pw) {
            // For a non-store data source no request is made: isEOD is set and false is returned.
            if (!isBullStoreDataSource())//Not bull store login
            {
                isEOD = true;
                return false;
            }
            
            // Credentials are recorded before the early return, so they are updated even when a
            // session already exists.
            userID_ = userID;
            pw_ = pw;
            if (sessionID_.Length > 0) // already loggedin
                return true;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(server + "BullChartsDynamic.asmx/LoginV2");
                ASCIIEncoding encoding = new ASCIIEncoding();
                string macAddress = getMacAddress();
                // uID carries the adapter address from getMacAddress and the password goes through
                // PasswordEncode. The user ID is inserted without URL encoding.
                string postData = string.Format("userId={0}&password={1}&uID={2}&version=20210906", userID, PasswordEncode(pw),macAddress);
                byte[] data = encoding.GetBytes(postData);

                req.ContentType = "application/x-www-form-urlencoded";
                req.Method = "POST";
                req.ContentLength = data.Length;

                Stream newStream = req.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Close();
                // get the response, and dump it
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                StreamReader sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.ASCII);
                string str = sr.ReadToEnd();
                res.Close();
                sr.Close();
                var xDoc = XDocument.Parse(str);


                // The whole root text becomes the session. A reply containing "Failed" clears it.
                // Success requires the session to contain the user ID: for user "u1", root text
                // containing "u1" and "EOD" returns true with isEOD true.
                sessionID_ = xDoc.Root.Value;
                isEOD = true;

                if (sessionID_.IndexOf("Failed") > -1)
                    sessionID_ = "";
                if (sessionID_.IndexOf(userID_) > -1)
                {
                    isEOD = sessionID_.IndexOf("EOD") > -1;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                // Any network or XML error requests a reconnect on the next doesReConnect call and
                // reports failure.
                RequestReConnect = true;
                return false;
            }
        }

        /// <summary>
        /// Called only from AccessWebServices when colDict is empty, so Add never meets an existing
        /// key.
        /// </summary>
        static void populateColDict() {
            colDict.Add("B", "Open");
            colDict.Add("C", "High");
            colDict.Add("D", "Low");
            colDict.Add("E", "Last");
            colDict.Add("F", "Volume");
            colDict.Add("G", "Trades");
            colDict.Add("H", "Sales");
            colDict.Add("I", "BuyPrice");
            colDict.Add("J", "SellPrice");
            colDict.Add("K", "Buyers");
            colDict.Add("L", "Sellers");
            colDict.Add("M", "QuanBid");
            colDict.Add("N", "QuanAsk");
            colDict.Add("O", "Status");
            colDict.Add("P", "News");
            colDict.Add("Q", "SurplusVolume");
            colDict.Add("R", "IndPrice");
        }


        #endregion
    }
    
}
