/*
 * Holds the shared constants of the TCP channel: URL prefixes, handshake signatures, frame sizes
 * and timeouts.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// remarks:
    ///     Define all internal definitions and structures of TCP package 
    /// </summary>
    #region Constants
    public class Constants
    {
        /// <summary>
        /// Helper.Parse cuts a URL after this prefix or the GUID prefix; a GUID URL names a remote
        /// instance by its GUID.
        /// </summary>
        public const string BELBENIX_TCP_PREFIX = "belbenix_tcp://";
        public const string BELBENIX_TCP_GUID_PREFIX = "belbenix_tcpguid://";
        public static readonly int BELBENIX_TCP_PREFIX_LEN = BELBENIX_TCP_PREFIX.Length;
        public static readonly int BELBENIX_TCP_GUID_PREFIX_LEN = BELBENIX_TCP_GUID_PREFIX.Length;
        public const string CLIENT_SIGNATURE_STR = "BELBENIX_TCPCLIENT";
        public const string SERVER_SIGNATURE_STR = "BELBENIX_TCPSERVER";
        public const string SERVER_SIGNATURE_STR_FAKE = "BELBENIX_TCPSERVE!";
        /// <summary>
        /// OnTimer divides this by 1000, so more than 120 seconds without received data closes the
        /// client connection.
        /// </summary>
        public const int MESSAGE_PASSING_TIMEOUT = 120000; // wait till response upto this long for each remote call
        public static readonly int CLIENT_SIGNATURE_STR_LEN = CLIENT_SIGNATURE_STR.Length;
        public static readonly int SERVER_SIGNATURE_STR_LEN = SERVER_SIGNATURE_STR.Length;
        public static readonly byte[] CLIENT_SIGNATURE = System.Text.Encoding.ASCII.GetBytes(CLIENT_SIGNATURE_STR);
        public static readonly byte[] SERVER_SIGNATURE = System.Text.Encoding.ASCII.GetBytes(SERVER_SIGNATURE_STR);
        public static readonly int CLIENT_SIGNATURE_LEN = CLIENT_SIGNATURE.Length;
        public static readonly int SERVER_SIGNATURE_LEN = SERVER_SIGNATURE.Length;
        /// <summary>
        /// 16 bytes; the handshake sends an 18-byte ASCII signature followed by these GUID bytes,
        /// 34 bytes in all.
        /// </summary>
        public static readonly int GUID_LEN = Marshal.SizeOf(typeof(Guid));
        /// <summary>
        /// Two 32-bit ints open each frame, header length then body length: 8 bytes.
        /// </summary>
        public static readonly int LEADIN_LEN = 2 * Marshal.SizeOf(typeof(int));
        /// <summary>
        /// GetTcpClient polls the handshake every 100 ms and gives up once its counter passes this
        /// value, after 21 sleeps.
        /// </summary>
        public const int CONNECTION_MUST_BE_ACTIVE_TIMEOUT = 2000;

        public const string INVALID_CHANNELHEADERS_MSG = "Invalid BelbeNix.TcpChannel header.";
    }
    #endregion
}
