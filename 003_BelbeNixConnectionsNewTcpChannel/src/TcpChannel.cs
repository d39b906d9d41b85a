using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;



using BelbeNix.Connections.New.Tcp;
using BelbeNix.Server.Base;
using BelbeNix.Connections.New.Utilities;

namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// summary:
    ///     TransportSink Provider which creates a client TransportSink connecting to the server. 
    ///     But the handling of the connection managed in ConnectionManager. for detail, see comments 
    ///     in ConnectionManager and functions below.
    /// </summary>
    public class TcpClientTransportSinkProvider : IClientChannelSinkProvider
    {
        /// <value>
        /// sets the next provider in the provider chain.
        /// </value>
        public IClientChannelSinkProvider Next
        {
            // This sink always ends the client provider chain, so there is no next provider and
            // setting one throws.
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        /// <summary>
        /// Creates the channel sink used to process messages sent on the channel. 
        /// </summary>
        /// <param name="channel">The channel for which to create sinks.</param>
        /// <param name="url">The URL of the object.</param>
        /// <param name="remoteChannelData">A IChannelDataStore containing the channel's connection information.</param>
        /// <returns>A channel sink that satisfies the requirements specifed by the parameters.</returns>
        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            string uri;
            // Only the base part matters here: for a GUID URL it is the prefix plus the GUID text,
            // with any object path removed.
            url = Helper.Parse(url, out uri);
            Guid remoteGuid = Guid.Empty;
            // A GUID URL names one peer connection; any other URL leaves Guid.Empty, which sends
            // through the single shared client connection. new Guid throws FormatException if the
            // text after the prefix is not a GUID.
            if (url.StartsWith(Constants.BELBENIX_TCP_GUID_PREFIX))
            {
                int n = Constants.BELBENIX_TCP_GUID_PREFIX_LEN;
                remoteGuid = new Guid(url.Substring(n));
            }

            return new TcpClientTransportSink(remoteGuid);
        }
    }

		/// <summary>
	/// summary:
	///     The ServerChannel implementation that is used by interprocess and remote
	///     service. It provides a transport channel for receiving messages over
	///     tcp network.
	/// 
	/// remarks:
	///     All the connection handling functions are managed in ConnectionManager. 
	///     This class simply calles the functions in ConnectionManager without any
	///     input handling. Indeed, ConnectionManager is designed server-specific.
	/// </summary>
	///
    public class TcpServerChannel : TcpChannelBase
    {
        /// <summary>
        /// summary:
        ///     Constructs a new instance of the TcpServerChannel class with the
        ///     specified port.
        /// </summary>
        /// <param name="port">The port for which to construct a TcpServerChannel</param>
        public TcpServerChannel(int port, bool heartbeat) : base(port, heartbeat) { }
    }

    #region ConnectionManager 
    /// <summary>
    /// remarks:
    ///     ConnectionManager is the core of TCP connection management. Designed and implemented for
    ///     managing connections between servers and clients (but not restricted to this functionality,
    ///     server has multiple incoming connections, and multiple outgoing connections, a client has
    ///     one incoming connection and one outgoing connection). Although the design is optimised 
    ///     for server-specific.
    ///     (1)For server-client connections:
    ///         a ConnectionManager will be created when server site creats its listener by calling
    ///         StartListening(port). During the operation of listening, all connected clients are
    ///         maintained in a Hashtable. Each client is represented by a ServerProtocolHandler instance.
    ///     (2)For client to initialise a tcp connection to server
    ///         The connection is initialised by calling ProcessRequest(remoteID==Guid.Empty) or 
    ///         ProcessAsyncRequest(remoteID==Guid.Empty). This will indicate the connection is an 
    ///         initialisation of remote call. This connetion is also maintained in ConnetioManager,
    ///         and only one instance of ClientProtocolHandler is created.
    ///         
    /// </summary>
    public class ConnectionManager
    {
        private static Thread _s_heartbeater = null;
        private static IDictionary _s_connections = null;
        private static ServerListener _s_tcpListener = null;
        private static ConnectionEventHandler _s_connEvent = null;
        private static ClientProtocolHandler _s_tcpClient = null;
        private static IServerChannelSink _s_serverChannelSink = null;
        private static bool _s_heartbeatOn = false;

        #region event delegate definitions

        static Hashtable remoteIdTOsessionId = null;
        #endregion

        public static DisConnectionEventHandler ClientDisConnectionEvent;
        public static ClientLoginEventHandler ClientLoginEvent;       

        /// <summary>
        /// Creates the shared tables once; later calls keep them. It must run before
        /// StartListening, server-side requests and the heartbeat thread, which all use
        /// _s_connections.
        /// </summary>
        public static void Initialise()
        {
            if (_s_connections == null)
            {
                _s_connections = Hashtable.Synchronized(new Hashtable());
            }

            if (remoteIdTOsessionId == null)
            {
                remoteIdTOsessionId = Hashtable.Synchronized(new Hashtable());
            }
        }
        /// <summary>
        /// summary:
        ///     set the callback delegated for handling incoming connections. 
        /// </summary>
        /// <param name="h">a ConnectionEventHandler delegate</param>
        public static void SetConnectionEventHandler(ConnectionEventHandler h)
        {
            _s_connEvent = h;            
        }
        public static void SetHeartbeat(bool val)
        {
            _s_heartbeatOn = val;
        }
        /// <summary>
        /// summary:
        ///     set the IServerChannelSink, it will be used as the sink to process the 
        ///     incoming request. Detail dispatching is done in ChannelPacketDispatcher()
        /// </summary>
        /// <param name="sink">a IServerChannelSink</param>
        public static void SetServerChannelSink(IServerChannelSink sink)
        {
            _s_serverChannelSink = sink;
        }
        #region Process Sync Request
        /// <summary>
        /// summary:
        ///     client begins a synchronous connection, and then waits until
        ///     reponse is available
        /// </summary>
        /// <param name="remoteID">the ID of a connection (server); or Guid.Empty (client)</param>
        /// <param name="msg">IMessage</param>
        /// <param name="reqHeaders">channel header of the request</param>
        /// <param name="reqStream">the data of request</param>
        /// <param name="resHeaders">returned response channel headers</param>
        /// <param name="resStream">returned respone data</param>
        public static void ProcessRequest(Guid remoteID, IMessage msg,
            ITransportHeaders reqHeaders, Stream reqStream,
            out ITransportHeaders resHeaders, out Stream resStream)
        {
            /// <summary>
            /// summary:
            ///     retrieve url from msg.Properties, the url has formated by client sink
            /// </summary>
            /// <param name="message"> __uri
            string uri, url = (string)msg.Properties["__Uri"];
            // Parse returns null for a URL without a BelbeNix prefix; then the whole URL is sent
            // as the request URI. For a URL with no path, uri stays null.
            string baseUrl = Helper.Parse(url, out uri);
            if (baseUrl == null)
            {
                uri = url;
            }
            reqHeaders["__RequestUri"] = uri;

            RequestPacket request;
            IDictionary MsgIDtoEvent, MsgIDtoPacket; // sometimes it uses _s_connections, sometimes use shared TcpClient instance
            TcpHandler tcpHandler = null;
            // Guid.Empty selects the single shared client connection, which GetTcpClient opens and
            // waits to handshake on first use.
            if (remoteID == Guid.Empty) // Guid.Empty represents uninitialised state
            {
                ClientProtocolHandler tcpClient = GetTcpClient(baseUrl);
                request = new RequestPacket(tcpClient.ClientGuid, tcpClient.ServerGuid, reqHeaders, reqStream);
                MsgIDtoEvent = tcpClient.MsgIDtoEvent;
                MsgIDtoPacket = tcpClient.MsgIDtoPacket;
                tcpHandler = tcpClient;
            }
            else  // server receives a connection and responds to it without a callback to client
            {
                ServerProtocolHandler tcpHdler = (ServerProtocolHandler)_s_connections[remoteID];
                // An unknown remote ID returns null headers and stream without sending or
                // throwing.
                if (tcpHdler == null)
                {
                    resHeaders = null;
                    resStream = null;
                    return;
                }
                // From this side the source is the server's GUID and the destination is the
                // connected client's.
                request = new RequestPacket(tcpHdler.ServerGuid, tcpHdler.ClientGuid, reqHeaders, reqStream);                
                MsgIDtoEvent = tcpHdler.MsgIDtoEvent;
                MsgIDtoPacket = tcpHdler.MsgIDtoPacket;
                tcpHandler = tcpHdler;
            }

            // create dynamical response according to each request
            ManualResetEvent respEvent = null;
            /// <summary>
            /// summary:
            ///     Connection must Active for a synchronous sending
            /// </summary>
            lock (tcpHandler)
            {
                // The Connected check and the event registration share the handler's lock, so the
                // event is in MsgIDtoEvent before Send; a reply with no registered waiter would be
                // dropped.
                if (tcpHandler.Connected())
                {
                    respEvent = new ManualResetEvent(false); // pass the responding event to other thread
                    MsgIDtoEvent[request.MessageID] = respEvent;
                }
                else
                {
                    throw new ChannelException("Connection is not active. Request cannot be sent.");
                }
            }
            request.Send(tcpHandler);
            // The wait has no timeout. It ends when ProcessPacket stores the reply and sets the
            // event, or when OnDisconnect sets every pending event; in that case no packet was
            // stored and the lookup below returns null.
            respEvent.WaitOne(); // client thread always to wait on message response

            /// <summary>
            /// summary:
            ///     retrieve response packet and return
            /// </summary>
            /// <param name="remoteID"> the request packet has been set msgid which will be returned in response packet -- to identify thread
            // can remove element here because there is only one outstanding call on this client
            ChannelPacket resPacket = (ChannelPacket)MsgIDtoPacket[request.MessageID];
            // Removing the entry keeps the table from growing by one packet per call.
            MsgIDtoPacket.Remove(request.MessageID);
            resHeaders = resPacket.Headers;
            resStream = resPacket.Body;
        }

        #endregion

        #region Process ASync Request
        /// <summary>
        /// summary:
        ///     client begins an synchronous connection, regardless the responding 
        /// </summary>
        /// <param name="remoteID">the ID of a connection (server); or Guid.Empty (client)</param>
        /// <param name="msg">IMessage</param>
        /// <param name="sinkStack">the IClientChannelSinkStack</param>
        /// <param name="reqHeaders">the channel header of the request</param>
        /// <param name="reqStream">the request data</param>
        public static void ProcessAsyncRequest(Guid remoteID, IMessage msg,
            IClientChannelSinkStack sinkStack, ITransportHeaders reqHeaders,
            Stream reqStream)
        {
                        
            /// <summary>
            /// summary:
            ///     retrieve url from msg.Properties, the url has formated by client sink
            /// </summary>
            /// <param name="message"> __uri
            string uri, url = (string)msg.Properties["__Uri"];
            string baseUrl = Helper.Parse(url, out uri);
            if (baseUrl == null)
            {
                uri = url;
            }
            reqHeaders["__RequestUri"] = uri;

            RequestPacket request;
            IDictionary MsgIDtoEvent, MsgIDtoPacket;
            TcpHandler tcpHandler = null;
            if (remoteID == Guid.Empty)
            {                
                ClientProtocolHandler tcpClient = GetTcpClient(baseUrl);
                request = new RequestPacket(tcpClient.ClientGuid, tcpClient.ServerGuid, reqHeaders, reqStream);
                MsgIDtoEvent = tcpClient.MsgIDtoEvent;
                MsgIDtoPacket = tcpClient.MsgIDtoPacket;
                tcpHandler = tcpClient;            
            }
            else  // server receives a connection and responds to it without a callback to client
            {
                ServerProtocolHandler tcpHdler = (ServerProtocolHandler)_s_connections[remoteID];
                if (tcpHdler == null)
                {
                    // An unknown remote ID returns silently; the sink stack never receives a
                    // response.
                    return;
                }
                request = new RequestPacket(tcpHdler.ServerGuid, tcpHdler.ClientGuid, reqHeaders, reqStream);                
                MsgIDtoEvent = tcpHdler.MsgIDtoEvent;
                MsgIDtoPacket = tcpHdler.MsgIDtoPacket;
                tcpHandler = tcpHdler;
            }

            /// <summary>
            /// instead of blocking to wait responding, register the 
            /// IClientChannelSinkStack in _s_connections
            /// </summary>
            lock (tcpHandler)
            {
                if (tcpHandler.Connected())
                {
                    // The sink stack shares the dictionary with sync events; ProcessPacket tells
                    // them apart by type.
                    MsgIDtoEvent[request.MessageID] = sinkStack;
                }
                else
                {
                    throw new ChannelException("Connection is not active. Request cannot be sent.");
                }
            }
            // Returns right after sending; the reply is delivered later by ProcessPacket on the
            // receiving thread.
            request.Send(tcpHandler); 
        }
        #endregion

        #region Process Packet
        /// <summary>
        /// summary:
        ///     a packet parsed from a connection: a request goes to the server sink chain on a
        ///     worker thread, a response wakes the call waiting on it
        /// </summary>
        public static void ProcessPacket(TcpHandler tcpHandler, ChannelPacket packet)
        {
            // Requests run on the thread pool so the receiving thread keeps parsing while the sink
            // chain runs, including replies the dispatched call may itself wait for.
            if (packet.IsARequestPacket())
            {
                ThreadPool.QueueUserWorkItem(delegate { DispatchRequest(tcpHandler, packet); });
                return;
            }
            IDictionary MsgIDtoEvent, MsgIDtoPacket;
            // Only client and server protocol handlers are expected; any other handler type fails
            // the cast.
            if (tcpHandler is ClientProtocolHandler)
            {
                MsgIDtoEvent = ((ClientProtocolHandler)tcpHandler).MsgIDtoEvent;
                MsgIDtoPacket = ((ClientProtocolHandler)tcpHandler).MsgIDtoPacket;
            }
            else
            {
                MsgIDtoEvent = ((ServerProtocolHandler)tcpHandler).MsgIDtoEvent;
                MsgIDtoPacket = ((ServerProtocolHandler)tcpHandler).MsgIDtoPacket;
            }
            // A reply whose ID has no registered waiter, or was already handled, finds null and is
            // dropped.
            object waiting = MsgIDtoEvent[packet.ReplyToMessageID];
            MsgIDtoEvent.Remove(packet.ReplyToMessageID);
            if (waiting is ManualResetEvent)
            {
                // The packet is stored before Set so the woken ProcessRequest finds it.
                MsgIDtoPacket[packet.ReplyToMessageID] = packet;
                ((ManualResetEvent)waiting).Set();
            }
            else if (waiting is IClientChannelSinkStack)
            {
                ((IClientChannelSinkStack)waiting).AsyncProcessResponse(packet.Headers, packet.Body);
            }
        }

        private static void DispatchRequest(TcpHandler tcpHandler, ChannelPacket request)
        {
            // The handler and request travel as state so the response goes back on the same
            // connection, tagged with the request's MessageID.
            object state = new object[] { tcpHandler, request };
            ServerChannelSinkStack sinkStack = new ServerChannelSinkStack();
            sinkStack.Push(TcpServerTransportSink.Instance, state);
            IMessage resMsg;
            ITransportHeaders resHeaders;
            Stream resStream;
            // Requires SetServerChannelSink to have been called before any request arrives.
            ServerProcessing processing = _s_serverChannelSink.ProcessMessage(sinkStack, null,
                request.Headers, request.Body, out resMsg, out resHeaders, out resStream);
            switch (processing)
            {
                case ServerProcessing.Complete:
                    // Complete: this sink's entry is popped and the response is sent at once.
                    sinkStack.Pop(TcpServerTransportSink.Instance);
                    AsyncProcessResponse(null, state, resMsg, resHeaders, resStream);
                    break;
                // OneWay: nothing is sent back.
                case ServerProcessing.OneWay:
                    sinkStack.Pop(TcpServerTransportSink.Instance);
                    break;
                case ServerProcessing.Async:
                    // Async: the state is kept and the response is sent later through
                    // TcpServerTransportSink.
                    sinkStack.StoreAndDispatch(TcpServerTransportSink.Instance, state);
                    break;
            }
        }
        #endregion

        #region Process Response
        /// <summary>
        /// summary:
        ///     after server response to client, clients uses this routine proceesses
        ///     the response and send it out onto network
        /// </summary>
        /// <param name="sinkStack">the IServerResponseChannelSinkStack</param>
        /// <param name="state">state could be retrieived from AsyncProcessRequest, in this case: the RequestPacket</param>
        /// <param name="msg">IMessage</param>
        /// <param name="headers">ITransportHeader</param>
        /// <param name="stream">responsing data</param>
        public static void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack,
            Object state, IMessage msg, ITransportHeaders headers,
            Stream stream)
        {
            /// <summary>
            /// summary:
            ///     pick up the tcp connection and messageid from 'state'
            /// </summary>
            /// <param name="state"> IServerResponseChannelSinkStack
            object[] objs = (object[])state;
            // state must be the object[] { handler, request } built in DispatchRequest.
            TcpHandler tcpHandler = (TcpHandler)objs[0];
            ChannelPacket request = (ChannelPacket)objs[1];
            /// <summary>
            /// summary:
            ///     construct a responsing packet, and flush the packet to
            ///     the connection
            /// </summary>
            /// <param name="replyToMessageID">request.MessageID - that's why the request must be saved from the AsyncProcessRequest()</param>
            /// <param name="GuidManager.LocalGuid">itself</param>
            /// <param name="request.SrcID">the client</param>
            /// <param name="headers">response channel header</param>
            /// <param name="stream">the responsing data</param>
            ResponsePacket response = new ResponsePacket(request.MessageID, GuidManager.LocalGuid,
                request.SrcID, headers, stream);
            // The reply ID equals the request's MessageID, which is what the waiting side looks
            // up; the destination is the request's source.
            response.Send(tcpHandler);
        }

        #endregion

        #region Hears Beat Processor
        /// <summary>
        /// summary:
        ///     dedicated thread to maintain the heartbeat between connections
        /// </summary>
        public static void HeartBeatProcessor()
        {
            // Eight zero bytes form a lead-in with header length 0, which ProtocolParser counts as
            // a heartbeat and skips.
            byte[] heartBeat = new byte[8];
            while (true)
            {
                IDictionary _s_connectionsClone;
                // Heartbeats are sent from a copy, so connections can be added or removed while
                // sends are in progress. Only connections in _s_connections get heartbeats.
                lock (_s_connections)
                {
                    _s_connectionsClone = new Hashtable(_s_connections);
                }
                foreach (TcpHandler p in _s_connectionsClone.Values)
                {
                    p.Send(heartBeat);
                }
                // Sent every 10 seconds; the client's monitor closes a connection after 120
                // seconds without data, about twelve missed heartbeats.
                Thread.Sleep(10000); // 10 secs
            }
        }
        #endregion

        #region Server Listening
        /// <summary>
        /// summary:
        ///     server side begins to listen on incoming connections
        /// </summary>
        /// <param name="port">the port on which to listen for incoming requests</param>
        public static void StartListening(int port)
        {
            // The heartbeat thread starts at most once, and only if SetHeartbeat(true) came first;
            // as a background thread it does not keep the process alive.
            if (_s_heartbeatOn && _s_heartbeater == null)
            {
                _s_heartbeater = new Thread(HeartBeatProcessor);
                _s_heartbeater.IsBackground = true;
                _s_heartbeater.Start();
            }
            // A port of 0 or less skips listening; once a listener exists, later calls do nothing.
            if (_s_tcpListener == null && port > 0)
            {
                // The listener receives the shared connections table, so Initialise must have run
                // first.
                _s_tcpListener = new ServerListener(_s_connections);
                _s_tcpListener.StartListening(port);        
            }
        }
        #endregion

        #region Hanle Tcp Client
        private static ClientProtocolHandler GetTcpClient(string baseUrl)
        {
            // Only one client connection exists per process: the URL of later calls is ignored and
            // all requests go to the first host.
            if (_s_tcpClient == null)
            {
                string host;
                int port;
                // A malformed URL gives an empty host and port 0 here rather than an exception.
                Helper.SplitHostPortFromBaseURL(baseUrl, out host, out port);
                _s_tcpClient = new ClientProtocolHandler(_s_connEvent, _s_heartbeatOn);                
                _s_tcpClient.Connect(host, port);
                int i = 0;
                // Polls every 100 ms; the loop ends once i exceeds 2000, after 21 sleeps, about
                // 2.1 seconds.
                while (!_s_tcpClient.HandShaked)
                {
                    Thread.Sleep(100);
                    i += 100;
                    if (i > Constants.CONNECTION_MUST_BE_ACTIVE_TIMEOUT)
                    {
                        break;
                    }
                }
                // The instance stays cached even when this throws, so later calls return it
                // without waiting again.
                if (!_s_tcpClient.HandShaked)
                {
                    throw new ChannelException("Connection is not active. Request cannot be sent.");
                }
            }
            return _s_tcpClient;
        }
        #endregion

        #region Close Tcp Client
        public static void CloseTcpClient()
        {
            if (_s_tcpClient != null)
            {
                // Clearing the field lets the next request open a fresh connection.
                _s_tcpClient.Disconnect();
                _s_tcpClient = null;
            }
        }
        #endregion

        public static void ClientDisconnect(Guid remoteID)
        {
            // Fires only for remote IDs that have a recorded session ID; needs Initialise to have
            // created the map.
            if (ClientDisConnectionEvent != null && remoteIdTOsessionId[remoteID] != null)
            {
                ClientDisConnectionEvent((Guid)remoteIdTOsessionId[remoteID]);
            }
        }
    }
    #endregion
}
