/*
 * Holds the fixed values the channel shares: URL scheme prefixes, the client and server signature
 * strings and their ASCII bytes, timeouts, header sizes and error texts. Each length is computed
 * from its literal when the type loads, so it always matches the string it measures.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BelbeNix.TcpChannel
{
    public class Constants
    {
        #region constants
        public const string BELBENIX_TCP_PREFIX = "belbenix_tcp://";
        public const string BELBENIX_TCP_GUID_PREFIX = "belbenix_tcpguid://";
        public const string CLIENT_SIGNATURE_STR = "BELBENIX_TCPCLIENT";
        public const string SERVER_SIGNATURE_STR = "BELBENIX_TCPSERVER";

        public const string SERVER_SIGNATURE_STR_FAKE = "BELBENIX_TCPSERVE!";

        /// <summary>
        /// 120000 ms is two minutes and 15000 ms is fifteen seconds.
        /// </summary>
        public const int MESSAGE_PASSING_TIMEOUT = 120000; // ms
        public const int CONNECTION_MUST_BE_ACTIVE_TIMEOUT = 15000; // ms

        /// <summary>
        /// These are 15 and 19; Helpers skips this many characters before it looks for the path
        /// slash.
        /// </summary>
        public static readonly int BELBENIX_TCP_PREFIX_LEN = "belbenix_tcp://".Length;
        public static readonly int BELBENIX_TCP_GUID_PREFIX_LEN = "belbenix_tcpguid://".Length;
        public static readonly int CLIENT_SIGNATURE_STR_LEN = "BELBENIX_TCPCLIENT".Length;
        public static readonly int SERVER_SIGNATURE_STR_LEN = "BELBENIX_TCPSERVER".Length;

        /// <summary>
        /// ASCII gives one byte per character, so each byte signature is 18 bytes, equal to its
        /// string length.
        /// </summary>
        public static readonly byte[] CLIENT_SIGNATURE = System.Text.Encoding.ASCII.GetBytes("BELBENIX_TCPCLIENT");
        public static readonly byte[] SERVER_SIGNATURE = System.Text.Encoding.ASCII.GetBytes("BELBENIX_TCPSERVER");

        public static readonly int CLIENT_SIGNATURE_LEN = CLIENT_SIGNATURE.Length;
        public static readonly int SERVER_SIGNATURE_LEN = SERVER_SIGNATURE.Length;

        /// <summary>
        /// A Guid's binary form is 16 bytes.
        /// </summary>
        public static readonly int GUID_LEN = Marshal.SizeOf(typeof(Guid));
        /// <summary>
        /// Two 32-bit integers, so 8 bytes.
        /// </summary>
        public static readonly int LEADIN_LEN = 2 * Marshal.SizeOf(typeof(Int32));

        public const String INVALID_CHANNELHEADERS_MSG = "Invalid BelbeNix.TcpChannel header.";
        public const String HANDSHAKING_FAILED_MSG = "Handshaking Timeout.";
        #endregion
    }
}
