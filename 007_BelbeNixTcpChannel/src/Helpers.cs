/*
 * Splits channel URLs into parts. Parse cuts any channel URL at the first slash after its prefix
 * into a base and an object path, and SplitHostPortFromBaseURL pulls the host and port out of a
 * plain-TCP URL. IDManager supplies one random identifier and the guid-scheme URL built from it.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace BelbeNix.TcpChannel
{
    #region 工具类
    public class Helpers
    {
        public static string Parse(string url, out string uri)
        {
            uri = null;

            int startIdx = 0;
            if (url.StartsWith(Constants.BELBENIX_TCP_PREFIX)) startIdx = Constants.BELBENIX_TCP_PREFIX_LEN;
            else if (url.StartsWith(Constants.BELBENIX_TCP_GUID_PREFIX)) startIdx = Constants.BELBENIX_TCP_GUID_PREFIX_LEN;
            else return null;

            startIdx = url.IndexOf("/", startIdx);
            if (startIdx == -1)
                return url;
            else
            {
                uri = url.Substring(startIdx);
                return url.Substring(0, startIdx);
            }
        }

        public static void SplitHostPortFromBaseURL(string url, out string host, out int port)
        {
            try
            {
                if (url.StartsWith(Constants.BELBENIX_TCP_PREFIX))
                {
                    int startIdx = Constants.BELBENIX_TCP_PREFIX_LEN; // "belbenix_tcp://".Length
                    int endIdx = url.IndexOf("/", startIdx);
                    if (endIdx != -1) url = url.Substring(startIdx, endIdx - startIdx);
                    else url = url.Substring(startIdx);

                    // A missing colon makes IndexOf return -1, so Substring throws; a bad port
                    // also throws in Int32.Parse. The catch turns these, and the guid prefix, into
                    // an empty host and port 0.
                    endIdx = url.IndexOf(":");
                    host = url.Substring(0, endIdx);
                    port = Int32.Parse(url.Substring(endIdx + 1));
                }
                else throw new Exception();
            }
            catch
            {
                host = String.Empty;
                port = 0;
            }
        }
    }
    #endregion

    public class IDManager
    {
        /// <summary>
        /// Made once when the type is first used and kept from then on.
        /// </summary>
        private static readonly Guid _localID = Guid.NewGuid();
        public static Guid LocalID { get { return _localID; } }

        public static string GetBaseGuidUrl()
        {
            return String.Format("{0}{1}", Constants.BELBENIX_TCP_GUID_PREFIX, _localID);
        }
    }
}
