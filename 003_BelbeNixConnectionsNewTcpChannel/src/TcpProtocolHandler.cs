/*
 * Runs the client end of the TCP channel and the frame parser shared by both ends. On connect,
 * ClientProtocolHandler sends its signature and GUID. It gathers the server's signature and GUID
 * from the first received bytes, and after that handshake it feeds all data to a ProtocolParser.
 * The parser rebuilds frames of an 8-byte lead-in, binary-serialized headers and a body into
 * ChannelPackets and hands them back through IPacketHandler.ProcessPacket to ConnectionManager.
 * Every parse step refreshes the heartbeat time, and a timer closes the connection after a long
 * silence. ServerListener gives each accepted connection its own ServerProtocolHandler built over
 * the shared connection table.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Collections;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;

using BelbeNix.Server.Base;
using System.Runtime.Remoting.Channels;
using BelbeNix.Connections.New.Tcp;
using BelbeNix.Connections.New.Utilities;

namespace BelbeNix.Connections.New.TcpChannel
{
    // attributed this to each connection - therefore, each thread of the con is associated with 
    // its own instace of ServerProtocolHandler and therefore its own dictionary. Since each sink 
    // is only being used by one thread at a time (enforced at the channel/sink api level)
    // the dictionaries will only be handling one thread of execution.  This enforcement exists by
    // virtue of dynamically assigning a response event to the request and dictionaring on these.
    // If the RemotingServices object was ever to share its sinks between threads, there would be
    // a problem with this setup.

    #region ClientProtocolHandler 
    public class ClientProtocolHandler : TcpReconnectingClient, IPacketHandler
    {
        /// <summary>
        /// Write position in _sigBuf while the server handshake arrives in pieces.
        /// </summary>
        private int _sigOfs = 0;
        /// <summary>
        /// Handshake bytes still missing. It starts at 34 and shrinks with each partial read. For
        /// example, a 10-byte read leaves 24, and a later 30-byte read completes the handshake and
        /// leaves 6 bytes for the parser.
        /// </summary>
        private int _sigLen = Constants.CLIENT_SIGNATURE_LEN + Constants.GUID_LEN;
        private bool _isHandshaked = false; // Flag to record the communication precedure
        private byte[] _sigBuf = new byte[Constants.CLIENT_SIGNATURE_LEN + Constants.GUID_LEN];
        /// <summary>
        /// Filled from the server handshake; ConnectionManager uses it as the destination ID of
        /// outgoing requests.
        /// </summary>
        private Guid _serverGuid = Guid.Empty;
        /// <summary>
        /// Time of the last received data, compared by OnTimer against the 120-second limit.
        /// </summary>
        private DateTime _lastHeartbeatDT = DateTime.Now;
 
        /// <summary>
        /// Created anew in each OnConnect and dropped in OnDisconnect, so a half-read frame never
        /// carries over into a new connection.
        /// </summary>
        private ProtocolParser _parser;
        private ConnectionEventHandler _connEvent;
        /// <summary>
        /// Created disarmed; OnConnect arms it only when heartbeat checking is on, and OnTimer
        /// re-arms it while the link is healthy.
        /// </summary>
        private System.Threading.Timer _timer;
        private bool _heartbeatOn;

        public Guid ClientGuid
        {
            // The process-wide GUID, the same for every connection; it is sent in the handshake
            // and used as the source ID of requests.
            get { return GuidManager.LocalGuid; }
        }
        public Guid ServerGuid
        {
            get
            {
                // Same monitor that ConnectionManager takes on this handler around Connected() and
                // the registration of waiting calls.
                lock(this)
                {
                    return _serverGuid;
                }
            }
        }
        public bool HandShaked
        {
            get
            {
                lock (this)
                {
                    return _isHandshaked;
                }
            }
        }
        /// <summary>
        /// summary:
        ///     The dictionaries here are not associated with the TcpHandler 
        ///     itself but with this instance of ClientProtocolHanlder and therefore
        ///     this dictionary will only be utilised by the current thread call
        /// </summary>
        public IDictionary MsgIDtoEvent = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Keyed by request MessageID. ConnectionManager.ProcessPacket stores the response here
        /// before setting the waiting event, and ProcessRequest removes it after waking.
        /// </summary>
        public IDictionary MsgIDtoPacket = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// The timer starts disarmed; nothing runs until OnConnect arms it.
        /// </summary>
        public ClientProtocolHandler(ConnectionEventHandler connEvent, bool useHeartBeat)
        {
            _timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), null, Timeout.Infinite, Timeout.Infinite);
            _connEvent = connEvent;
            _heartbeatOn = useHeartBeat;
        }
        /// <summary>
        /// summary:
        ///     Heartbeat check - this can be destroyed when the connection object correctly identifies closed sockets
        /// </summary>
        /// <param name="state"></param>
        public void OnTimer(object state)
        {
            // Disarms the timer before checking, so only the healthy path below schedules another
            // check.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (this)
            {
                if (Connected())
                {
                    // Integer division gives 120, so the first check that falls more than 120
                    // seconds after the last received data closes the link.
                    if ((DateTime.Now - _lastHeartbeatDT).TotalSeconds > Constants.MESSAGE_PASSING_TIMEOUT/1000) // 120 secs
                    {
                        lastDcReason = DISCONNECT_REASON.NOHEARTBEAT;
                        Trace.WriteLine("FAKEEXCEPTION : the connection is being closed by the heartbeat mornitor.", TraceLevel.Info);
                        // lastDcReason, socket and state belong to the base class; closing here
                        // lets OnDisconnect report a missing heartbeat.
                        socket.Close();
                        state = CONNECTION_STATE.DISCONNECTED;

                        // Returning without re-arming stops the checks until the next OnConnect.
                        OnDisconnect(lastDcReason);
                        return;
                    }
                    else
                    {
                        // The next check runs in 10 seconds.
                        _timer.Change(10000, Timeout.Infinite);
                    }
                }
            }
        }
        protected override bool OnConnect()
        {
            // A fresh parser for each connection starts expecting an 8-byte lead-in.
            _parser = new ProtocolParser(this);                      
            _parser.Reset();

            // Both signatures are 18 ASCII bytes, so the buffer holds 34 bytes: CLIENT_SIGNATURE
            // at 0–17, then the client GUID at 18–33.
            byte[] buf = new byte[Constants.SERVER_SIGNATURE_LEN + Constants.GUID_LEN];
            // The client's GUID will be sent immediately after SERVER_SIGNATURE
            Array.Copy(Constants.CLIENT_SIGNATURE, 0, buf, 0, Constants.CLIENT_SIGNATURE_LEN);
            Array.Copy(ClientGuid.ToByteArray(), 0, buf, Constants.CLIENT_SIGNATURE_LEN, Constants.GUID_LEN);
            
            Send(buf);
            // Restarts the silence clock so the first timer check measures from the moment of
            // connecting.
            _lastHeartbeatDT = DateTime.Now;
            if (_heartbeatOn)
            {
                // The first check comes 4 seconds after connecting; later checks come every 10
                // seconds.
                _timer.Change(4000, Timeout.Infinite);
            }
            return true;
        }

        /// <summary>
        /// Clears the handshake flag so the next connection must handshake again. Every waiting
        /// ManualResetEvent is set so blocked synchronous callers stop waiting. No response is
        /// stored for them, and async sink stacks are left as they are.
        /// </summary>
        protected override void OnDisconnect(DISCONNECT_REASON reason)
        {
            _parser = null;
            _isHandshaked = false;
            foreach (DictionaryEntry e in MsgIDtoEvent)
            {
                if (e.Value is ManualResetEvent)
                {
                    ((ManualResetEvent)e.Value).Set();
                }
            }
            Trace.WriteLine("ERROREXCEPTION : OnDisconnect reasonEnum:" + reason, TraceLevel.Info);

            // The status depends on the reason. A missing heartbeat reports NOHEARTBEAT, a remote
            // end-of-stream reports DISCONNECTED, and any other reason reports CONNTIONLOST.
            // BeginInvoke keeps the handler off the calling thread.
            if (_connEvent != null)
            {
                if (reason == DISCONNECT_REASON.NOHEARTBEAT )
                {
                    _connEvent.BeginInvoke(CONNECTIONSTATUS.NOHEARTBEAT, reason, "Conecttion lost - Missing heartbeat packets - Attempting to reconnect...", null, null);
                
                }
               else if (reason != DISCONNECT_REASON.EOFREMOTEENDDISCONNECTED)
                {

                    _connEvent.BeginInvoke(CONNECTIONSTATUS.CONNTIONLOST, reason, "Connection lost - Attempting to reconnect...", null, null);
                }
                else
                {                    
                    _connEvent.BeginInvoke(CONNECTIONSTATUS.DISCONNECTED, reason, "Connection disconnected.", null, null);
                }
            }
            base.OnDisconnect(reason);
        }

        /// <summary>
        /// Reports the reconnect attempt with reason NODISCONNECTION.
        /// </summary>
        protected override void OnReconnecting()
        {
            if (_connEvent != null)
            {
                _connEvent.BeginInvoke(CONNECTIONSTATUS.RECONNECTING, DISCONNECT_REASON.NODISCONNECTION, "Attempting to reconnect...", null, null);
            }
        }
        
        /// <summary>
        /// pass received data to protocol parser to process the incoming data
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="n"></param>
        protected override void OnData(byte [] buffer, int n)
        {
            // After the handshake every received byte belongs to frames.
            if (_isHandshaked)
            {
                _parser.Parse(buffer, n);
            }
            else
            {
                // This read completes the handshake, and any bytes beyond it start the first
                // frame.
                if (n >= _sigLen)
                {
                    // Copies only the missing handshake bytes, placing them after those gathered
                    // earlier.
                    Array.Copy(buffer, 0, _sigBuf, _sigOfs, _sigLen);
                    n -= _sigLen;

                    // Only the first 18 bytes are the signature; the next 16 bytes are the
                    // server's GUID.
                    string strSig = Encoding.ASCII.GetString(_sigBuf, 0, Constants.SERVER_SIGNATURE_LEN);


                    if (strSig != Constants.SERVER_SIGNATURE_STR)
                    {
                        // A wrong signature aborts by throwing before any handshake state changes.
                        throw new SocketMustCloseException();
                    }
                    byte[] bytes = new byte[Constants.GUID_LEN];
                    Array.Copy(_sigBuf, Constants.SERVER_SIGNATURE_LEN, bytes, 0, Constants.GUID_LEN);
                    _serverGuid = new Guid(bytes);
                    // From here GetTcpClient's polling loop sees HandShaked as true.
                    _isHandshaked = true;
                    // notify connection established
                    if (_connEvent != null)
                    {
                        _connEvent.BeginInvoke(CONNECTIONSTATUS.CONNECTED, DISCONNECT_REASON.NODISCONNECTION, "Connection establised.", null, null);
                    }
                    
                    // Leftover bytes begin at offset _sigLen, the count just consumed. In the
                    // 10-then-30 example, the last 6 bytes of the second read go to the parser.
                    if (n > 0)
                    {
                        bytes = new byte[n];                        
                        Array.Copy(buffer, _sigLen, bytes, 0, n);
                        _parser.Parse(bytes, n);
                    }
                }
                else
                {
                    // Partial handshake: appends these bytes and waits for more.
                    Array.Copy(buffer, 0, _sigBuf, _sigOfs, n);
                    _sigOfs += n;
                    _sigLen -= n;
                }
            }
        }
        public void ProcessPacket(object packet)
        {
            // ConnectionManager runs requests on a worker thread and uses responses to wake the
            // call waiting on them.
            ConnectionManager.ProcessPacket(this, (ChannelPacket)packet);
        }
        /// <summary>
        /// summary:
        ///     process heartbeat request and celar _trySendHeartbeat flag
        /// </summary>
        public void ProcessHeartbeat()
        {
            // Called on every parse step, so any received data counts as a heartbeat.
            _lastHeartbeatDT = DateTime.Now;
        }
    }
    #endregion

    #region ProtocolParser 
    /// <summary>
    /// Reads frames in three parts: lead-in, headers, body. _size holds the bytes still needed for
    /// the current part, and _offset holds the bytes already gathered in _buffer.
    /// </summary>
    public class ProtocolParser
    {
        enum STATE
        {
            READ_LEADIN,
            READ_HEADERS,
            READ_BODY,
        };
        private IPacketHandler _packetHandler;
        private ITransportHeaders _lastHeaders;
        private byte[] _buffer;
        private STATE _state;
        private int _size;
        private int _offset;
        private int _lastBodyLen;
        private DateTime _lastHeartbeat = DateTime.MinValue;

        private sealed class HeadersBinder : SerializationBinder
        {
            /// <summary>
            /// Only these types may appear in deserialized headers; matching uses the full type
            /// name plus the simple assembly name.
            /// </summary>
            private static readonly Type[] _allowed = new Type[] { typeof(TransportHeaders), typeof(ArrayList), typeof(DictionaryEntry), typeof(string), typeof(Guid),
                typeof(Hashtable), typeof(CaseInsensitiveComparer), typeof(CaseInsensitiveHashCodeProvider), typeof(System.Globalization.CompareInfo) };
            public override Type BindToType(string assemblyName, string typeName)
            {
                // AssemblyName drops version, culture and key token, so only the simple name is
                // compared.
                string asmName = new AssemblyName(assemblyName).Name;
                foreach (Type t in _allowed)
                {
                    if (t.FullName == typeName && t.Assembly.GetName().Name == asmName)
                    {
                        return t;
                    }
                }
                // Any other type throws, which ends Parse before a packet is built.
                throw new SerializationException("Type not permitted in transport headers: " + typeName);
            }
        }

        public ProtocolParser(IPacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            Reset();
        }
        /// <summary>
        /// Each loop pass completes at most one part, moves to the next state and re-parses the
        /// leftover bytes. If the current part needs more bytes than remain, they are stored and
        /// the call returns.
        /// </summary>
        public void Parse(byte[] buffer, int n)
        {
            while (true)
            {
                _packetHandler.ProcessHeartbeat(); // Any received packet is counted as heartbeat

                // Not enough bytes to finish the current part; the code after the loop stores
                // them.
                if (_size > n)
                {
                    break;
                }
                // Copies exactly the missing bytes after those gathered by earlier calls.
                Array.Copy(buffer, 0, _buffer, _offset, _size);
                MemoryStream source = new MemoryStream(_buffer, false);
                // Bytes of the input used by this pass, which is where the leftover begins.
                int processed = _size;
                switch (_state)
                {
                    case STATE.READ_LEADIN:
                        BinaryReader reader = new BinaryReader(source);
                        int headerLen = reader.ReadInt32();
                        // A zero header length is a heartbeat frame, such as the 8 zero bytes from
                        // HeartBeatProcessor. The state stays READ_LEADIN, so the following bytes
                        // are read as a new lead-in.
                        if (headerLen == 0)
                        {
                            Trace.WriteLine("FAKEEXCEPTION : Received a heartbeat...", TraceLevel.Info);
                            break;
                        }
                        _lastBodyLen = reader.ReadInt32();
                        // For a lead-in of (300, 50), the next 300 bytes are headers and the 50
                        // after them are the body.
                        _buffer = new byte[headerLen];
                        _size = headerLen;
                        _state = STATE.READ_HEADERS;
                        break;
                    case STATE.READ_HEADERS:
                        BinaryFormatter binFormatter = new BinaryFormatter();
                        binFormatter.Binder = new HeadersBinder();
                        _lastHeaders = (ITransportHeaders)binFormatter.Deserialize(source);
                        _buffer = new byte[_lastBodyLen];
                        _size = _lastBodyLen;
                        _state = STATE.READ_BODY;
                        break;
                    case STATE.READ_BODY:
                        source.Seek(0, SeekOrigin.Begin);
                        // The packet keeps this stream over _buffer as its Body, so a new array is
                        // allocated below rather than reusing this one.
                        ChannelPacket packet = new ChannelPacket(_lastHeaders, source);
                        _packetHandler.ProcessPacket(packet);
                        _buffer = new byte[Constants.LEADIN_LEN];
                        _size = Constants.LEADIN_LEN;
                        _state = STATE.READ_LEADIN;
                        break;
                    default:
                        break;
                }
                // The copy above completed the part, so the next part fills from offset 0.
                _offset = 0;
                // For example, 20 input bytes with a lead-in needing 8 leave 12 bytes to loop over
                // as the new input.
                int len = n - processed; // re-Parese unprocessed data
                if (len <= 0)
                {
                    return;
                }
                // The array is sized to the old n, but only its first len bytes count once n is
                // set to len.
                byte[] b = new byte[n];
                Array.Copy(buffer, processed, b, 0, len);
                buffer = b;
                n = len;
            }
            // Stores a partial part. If 300 header bytes are needed and 120 arrive, _offset
            // becomes 120 and _size becomes 180.
            Array.Copy(buffer, 0, _buffer, _offset, n);
            _offset += n;
            _size -= n;
        }
        /// <summary>
        /// summary:
        ///     Reset for each TcpConnection
        /// </summary>
        public void Reset()
        {
            _lastHeaders = null;
            _buffer = new byte[Constants.LEADIN_LEN];
            _state = STATE.READ_LEADIN;
            _size = Constants.LEADIN_LEN;
            _offset = 0;
            // -1 until a lead-in supplies the body length.
            _lastBodyLen = -1;
        }
    }
    #endregion

    #region ServerListener 
    /// <summary>
    /// Accepts connections; ConnectionManager builds it over its synchronized connection table, and
    /// systemData here is that table.
    /// </summary>
    public class ServerListener : TcpListener
    {
        public ServerListener(object systemData) : base(systemData) { }
        protected override TcpHandler CreateTcpHandler()
        {
            // Each accepted connection gets its own handler, and with it its own message
            // dictionaries.
            ServerProtocolHandler tmpHndlr = new ServerProtocolHandler((IDictionary)systemData);            
            return tmpHndlr;
        }
    }
    #endregion
}
