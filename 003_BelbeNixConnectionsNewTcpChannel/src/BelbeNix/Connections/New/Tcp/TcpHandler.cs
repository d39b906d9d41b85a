/*
 * Runs TCP connections on raw sockets, with one background thread per socket. TcpHandler owns a
 * connected socket: Attach starts a reader thread that passes each received chunk to OnData. When
 * the socket ends, the reader closes it and reports a reason through OnDisconnect, unless a close
 * was requested. TcpReconnectingClient opens its own socket with OpenSocket, directly or through
 * SOCKS5 or a SocksConnect callback, and starts a reconnect thread after each loss. TcpListener
 * accepts sockets on a thread and attaches each one to a new handler. The handler instance is the
 * lock that the reader, the connector and Disconnect share.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelbeNix.Server.Base;

namespace BelbeNix.Connections.New.Tcp
{
    /// <summary>
    /// Thrown from OnData when the peer sent something that forbids keeping the socket open.
    /// </summary>
    public class SocketMustCloseException : Exception
    {
        public SocketMustCloseException() : base("The socket must be closed.") { }
    }

    /// <summary>
    /// One socket connection: sends bytes, and a reader thread hands received bytes to OnData
    /// until the socket closes, then calls OnDisconnect once with the reason.
    /// </summary>
    public class TcpHandler
    {
        /// <summary>
        /// Set by Attach and not cleared when the connection closes, so Connected checks state as
        /// well.
        /// </summary>
        protected Socket socket = null;
        protected IPEndPoint remoteEndPoint = null;
        protected CONNECTION_STATE state = CONNECTION_STATE.DISCONNECTED;
        /// <summary>
        /// Why the connection ended. Send sets it when it fails, so the reader thread can report
        /// that cause instead of a generic one.
        /// </summary>
        protected DISCONNECT_REASON lastDcReason = DISCONNECT_REASON.NONE;
        /// <summary>
        /// True once Disconnect has run. Close then skips OnDisconnect, and the reconnect paths
        /// stop.
        /// </summary>
        protected bool closeRequested = false;

        /// <summary>
        /// Proxy settings shared by every connection in the process. OpenSocket reads them on each
        /// call, so SetSocksDetails only affects later connects.
        /// </summary>
        private static bool _s_useSocks = false;
        private static string _s_socksHost = null;
        private static int _s_socksPort = 0;
        private static string _s_socksUserID = null;
        private static string _s_socksPassword = null;

        /// <summary>
        /// When set, OpenSocket hands it the resolved endpoint and returns its socket, bypassing
        /// both the plain connect and the built-in SOCKS5 handshake.
        /// </summary>
        public static SocksConnectCallback SocksConnect = null;

        public static void SetSocksDetails(bool useSocks, string host, int port, string userID, string password)
        {
            _s_useSocks = useSocks;
            _s_socksHost = host;
            _s_socksPort = port;
            _s_socksUserID = userID;
            _s_socksPassword = password;
        }

        public bool Connected()
        {
            return state == CONNECTION_STATE.CONNECTED && socket != null;
        }

        public void Send(byte[] buffer)
        {
            // Works on a local copy in case a later Attach replaces the field. Locking on that
            // socket stops concurrent sends from interleaving their bytes.
            Socket s = socket;
            if (s == null)
                return;
            try
            {
                lock (s)
                {
                    s.Send(buffer, 0, buffer.Length, SocketFlags.None);
                }
            }
            catch (Exception)
            {
                // No OnDisconnect here: closing makes the reader's Receive fail, and ReadLoop then
                // reports this reason.
                lastDcReason = DISCONNECT_REASON.FORCE_TO_DISCONNECT;
                try { s.Close(); } catch { }
            }
        }

        /// <summary>
        /// Takes an open socket, calls OnConnect and starts the reader thread.
        /// </summary>
        public void Attach(Socket s)
        {
            socket = s;
            remoteEndPoint = (IPEndPoint)s.RemoteEndPoint;
            // State is CONNECTED before OnConnect runs, so an override may already Send. The
            // reason and closeRequested are reset so nothing from an earlier connection carries
            // over.
            state = CONNECTION_STATE.CONNECTED;
            lastDcReason = DISCONNECT_REASON.NONE;
            closeRequested = false;
            // If OnConnect refuses, the socket is closed and FORCE_TO_DISCONNECT goes to
            // OnDisconnect. No reader thread starts.
            if (!OnConnect())
            {
                Close(DISCONNECT_REASON.FORCE_TO_DISCONNECT);
                return;
            }
            Thread reader = new Thread(new ParameterizedThreadStart(ReadLoop));
            reader.IsBackground = true;
            // The reader gets this socket as its argument so it can later tell whether the field
            // has moved on to another socket.
            reader.Start(s);
        }

        private void ReadLoop(object o)
        {
            Socket s = (Socket)o;
            // One 64 KB buffer is reused for every read. OnData may rely on its first n bytes only
            // until it returns, and must copy anything it keeps.
            byte[] buffer = new byte[64 * 1024];
            DISCONNECT_REASON reason = DISCONNECT_REASON.REMOTE_SHUTDOWN;
            try
            {
                while (true)
                {
                    // A return of 0 means the peer shut the connection down, which leaves the
                    // default REMOTE_SHUTDOWN as the reason.
                    int n = s.Receive(buffer);
                    if (n <= 0)
                        break;
                    OnData(buffer, n);
                }
            }
            catch (SocketMustCloseException)
            {
                reason = DISCONNECT_REASON.SOCKET_MUST_CLOSE;
            }
            catch (Exception)
            {
                // A failure that follows a Send failure carries Send's reason; any other error
                // counts as FORCE_TO_DISCONNECT.
                reason = lastDcReason != DISCONNECT_REASON.NONE ? lastDcReason : DISCONNECT_REASON.FORCE_TO_DISCONNECT;
            }
            lock (this)
            {
                // A reader whose socket was replaced by a newer Attach, or whose connection
                // Disconnect already ended, exits without reporting anything.
                if (socket != s || state == CONNECTION_STATE.DISCONNECTED)
                    return;
                Close(reason);
            }
        }

        private void Close(DISCONNECT_REASON reason)
        {
            try { socket.Close(); } catch { }
            // State and reason are set before OnDisconnect runs, so the callback already sees the
            // handler as disconnected.
            state = CONNECTION_STATE.DISCONNECTED;
            lastDcReason = reason;
            if (!closeRequested)
                OnDisconnect(reason);
        }

        /// <summary>
        /// Opens a socket to host:port, through the SOCKS5 proxy when SetSocksDetails asked for one.
        /// </summary>
        protected static Socket OpenSocket(string host, int port)
        {
            // Only the first address that DNS returns is used, and without SocksConnect both paths
            // open an IPv4 socket.
            IPAddress[] addresses = Dns.GetHostAddresses(host);
            IPEndPoint ep = new IPEndPoint(addresses[0], port);
            if (SocksConnect != null)
                return SocksConnect(ep);
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (!_s_useSocks)
            {
                s.Connect(ep);
                return s;
            }
            s.Connect(_s_socksHost, _s_socksPort);
            bool auth = !String.IsNullOrEmpty(_s_socksUserID);
            // SOCKS5 greeting: version 5 and one method offered. The method is 2 (user name and
            // password) when a user ID is set, otherwise 0 (no authentication).
            s.Send(auth ? new byte[] { 5, 1, 2 } : new byte[] { 5, 1, 0 });
            byte[] reply = new byte[262];
            s.Receive(reply, 2, SocketFlags.None);
            // The second reply byte is the method the proxy chose. 2 leads to the credential
            // exchange, 0 goes straight on, and anything else is raised as AccessDenied.
            if (reply[1] == 2)
            {
                byte[] user = Encoding.ASCII.GetBytes(_s_socksUserID ?? "");
                byte[] pass = Encoding.ASCII.GetBytes(_s_socksPassword ?? "");
                // Credential request: version 1, then the user and the password, each prefixed by
                // its length. User "ab" with password "xyz" gives 8 bytes: 1, 2, a, b, 3, x, y, z.
                byte[] req = new byte[3 + user.Length + pass.Length];
                req[0] = 1;
                req[1] = (byte)user.Length;
                Array.Copy(user, 0, req, 2, user.Length);
                req[2 + user.Length] = (byte)pass.Length;
                Array.Copy(pass, 0, req, 3 + user.Length, pass.Length);
                s.Send(req);
                s.Receive(reply, 2, SocketFlags.None);
                if (reply[1] != 0)
                    throw new SocketException((int)SocketError.AccessDenied);
            }
            else if (reply[1] != 0)
                throw new SocketException((int)SocketError.AccessDenied);
            byte[] addr = ep.Address.GetAddressBytes();
            // CONNECT request: version 5, command 1, reserved 0, address type 1 (IPv4), four
            // address bytes, then the port high byte first. Port 8080 is sent as 31, 144.
            byte[] connect = new byte[] { 5, 1, 0, 1, addr[0], addr[1], addr[2], addr[3], (byte)(port >> 8), (byte)port };
            s.Send(connect);
            // An IPv4 reply is 10 bytes. A nonzero second byte means the proxy did not connect,
            // and it is raised as ConnectionRefused.
            s.Receive(reply, 10, SocketFlags.None);
            if (reply[1] != 0)
                throw new SocketException((int)SocketError.ConnectionRefused);
            return s;
        }

        protected virtual bool OnConnect()
        {
            return true;
        }

        protected virtual void OnDisconnect(DISCONNECT_REASON reason)
        {
        }

        protected virtual void OnData(byte[] buffer, int n)
        {
        }
    }

    /// <summary>
    /// Client side connection that connects again after it is lost, until Disconnect is called.
    /// </summary>
    public class TcpReconnectingClient : TcpHandler
    {
        private string _host;
        private int _port;
        private Thread _connector = null;
        /// <summary>
        /// Milliseconds to wait before each background attempt, including the first one after a
        /// loss.
        /// </summary>
        public int ReconnectDelay = 5000;

        public void Connect(string host, int port)
        {
            _host = host;
            _port = port;
            // Clearing closeRequested lets a client that was disconnected be connected again.
            closeRequested = false;
            state = CONNECTION_STATE.CONNECTING;
            // The first attempt runs on the caller's thread. Only a failure hands further attempts
            // to the background thread.
            if (!TryConnect())
                StartReconnecting();
        }

        public void Disconnect()
        {
            lock (this)
            {
                // The flag is set and state becomes DISCONNECTED before the socket closes. The
                // reader then returns without calling OnDisconnect, so no reconnect starts.
                closeRequested = true;
                state = CONNECTION_STATE.DISCONNECTED;
                try { if (socket != null) socket.Close(); } catch { }
            }
        }

        private bool TryConnect()
        {
            try
            {
                Socket s = OpenSocket(_host, _port);
                // Holding the lock from the open to the Attach means a Disconnect that arrived
                // meanwhile is seen here. The new socket is then closed and true is returned so
                // the reconnect loop stops.
                lock (this)
                {
                    if (closeRequested)
                    {
                        s.Close();
                        return true;
                    }
                    Attach(s);
                }
                return true;
            }
            catch (Exception)
            {
                // False makes Connect start retrying, or lets ReconnectLoop go on to its next
                // attempt.
                lastDcReason = DISCONNECT_REASON.FAIL_TO_CONNECT;
                return false;
            }
        }

        private void StartReconnecting()
        {
            lock (this)
            {
                // At most one reconnect thread runs at a time, and none starts after Disconnect.
                if (closeRequested || (_connector != null && _connector.IsAlive))
                    return;
                _connector = new Thread(new ThreadStart(ReconnectLoop));
                _connector.IsBackground = true;
                _connector.Start();
            }
        }

        private void ReconnectLoop()
        {
            while (!closeRequested && !Connected())
            {
                // The sleep comes first, and the flag is checked again after it because Disconnect
                // may be called during the wait. With the default 5000, the first retry comes five
                // seconds after the loss.
                Thread.Sleep(ReconnectDelay);
                if (closeRequested)
                    return;
                OnReconnecting();
                if (TryConnect())
                    return;
            }
        }

        protected override void OnDisconnect(DISCONNECT_REASON reason)
        {
            // When called from ReadLoop, which holds lock(this), StartReconnecting takes the same
            // lock again; a Monitor allows this on the same thread.
            state = CONNECTION_STATE.DISCONNECTED;
            if (!closeRequested)
                StartReconnecting();
        }

        /// <summary>
        /// Hook that runs just before each background attempt, not before the first attempt made in
        /// Connect.
        /// </summary>
        protected virtual void OnReconnecting()
        {
        }
    }

    /// <summary>
    /// Accepts connections on a port and gives each one to the handler CreateTcpHandler makes.
    /// </summary>
    public abstract class TcpListener
    {
        protected object systemData;
        private Socket _listener = null;

        /// <summary>
        /// Address the listeners bind to; all of the machine's addresses unless set before.
        /// </summary>
        public static IPAddress BindAddress = IPAddress.Any;

        public TcpListener(object systemData)
        {
            this.systemData = systemData;
        }

        public void StartListening(int port)
        {
            _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // ReuseAddress lets the port be bound again soon after an earlier listener closed. The
            // backlog holds up to 100 pending connections.
            _listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Bind(new IPEndPoint(BindAddress, port));
            _listener.Listen(100);
            Thread t = new Thread(new ThreadStart(AcceptLoop));
            t.IsBackground = true;
            t.Start();
        }

        public void StopListening()
        {
            try { _listener.Close(); } catch { }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    // Each accepted socket gets a fresh handler. Its OnConnect runs on this
                    // thread, so a slow one delays the next accept. StopListening closes the
                    // listener, which makes Accept throw and ends the loop silently.
                    Socket s = _listener.Accept();
                    CreateTcpHandler().Attach(s);
                }
            }
            catch (Exception)
            {
            }
        }

        protected abstract TcpHandler CreateTcpHandler();
    }
}
