using System;
using System.Runtime.Remoting.Channels;

namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// summary:
    ///     generate a system-wide unique ID - which to be used to identify a instance of
    ///     BelbeNix.exe or Web.exe
    /// </summary>
    public class GuidManager
    {
        /// <summary>
        /// summary:
        ///     system-wide unique id identified the BelbeNix or Web instance
        /// </summary>
        private static readonly Guid _localGuid = Guid.NewGuid();
        /// <summary>
        /// summary:
        ///     GetBaseGuidUrl adds the .Net protocol identifier to the Guid
        ///     Example output URL:	"belbenix_tcpguid://8D79ADF9-1F87-4f77-A9C9-D48DEB31B472"
        /// </summary>
        public static string GetBaseGuidUrl()
        {
            // The text after the prefix is what CreateSink passes back to new Guid. Example: the
            // 19-character prefix plus a 36-character GUID gives a 55-character URL.
            return string.Format("{0}{1}", Constants.BELBENIX_TCP_GUID_PREFIX, _localGuid.ToString());
        }
        public static Guid LocalGuid
        {
            get { return _localGuid; }
        }
    }

    /// <summary>
	/// summary
	///     parsing the relative URL from the input URL, an example: belbenix_tcp://10.10.200.40/Unsubscribe
	///     the url will be splitted into two parts: 
	///     baseURL = belbenix_tcp://10.10.200.40, uri = Unsubscribe
	/// </summary>
	/// <param name="url">the URL</param>
	/// <param name="uri">the uri seprated from the url</param>
	/// <returns>the baseurl of the input url</returns>
    public class Helper
    {
        public static string Parse(string url, out string uri)
        {
            uri = null;
            int n;
            if (url.StartsWith(Constants.BELBENIX_TCP_PREFIX))
            {
                n = Constants.BELBENIX_TCP_PREFIX_LEN;
            }
            else if (url.StartsWith(Constants.BELBENIX_TCP_GUID_PREFIX))
            {
                n = Constants.BELBENIX_TCP_GUID_PREFIX_LEN;
            }
            else
            {
                return null;
            }
            // The search starts after the prefix so the scheme's "//" is not matched.
            n = url.IndexOf("/", n);
            if (n == -1)
            {
                return url;
            }
            uri = url.Substring(n);
            return url.Substring(0, n);
        }


        /// <summary>
        /// summary:
        ///     It is an anologue of SplitHostPortFromURL()
        ///     split the host and port from url, the input url is full-concatenated, such as:
        ///     belbenix_tcp://localhost:9000/default/structest
        /// </summary>
        /// <param name="url">the url</param>
        /// <param name="host">the host</param>
        /// <param name="port">the port</param>
        public static void SplitHostPortFromBaseURL(string url, out string host, out int port)
        {
            try
            {
                if (url.StartsWith(Constants.BELBENIX_TCP_PREFIX))
                {
                    int nIndex = Constants.BELBENIX_TCP_PREFIX_LEN;
                    int i = url.IndexOf("/", nIndex);
                    if (i != -1)
                        url = url.Substring(nIndex, i-nIndex);
                    else
                        url = url.Substring(nIndex);
                    i = url.IndexOf(":");
                    host = url.Substring(0, i);
                    port = Int32.Parse(url.Substring(i + 1));
                }
                else
                {
                    // GUID URLs carry no host or port and also take this path.
                    throw new Exception();
                }
            }
            catch
            {
                host = String.Empty;
                port = 0;
            }    
        }
    }
}
