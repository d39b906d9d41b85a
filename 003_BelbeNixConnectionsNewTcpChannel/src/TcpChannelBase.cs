/*
 * Plugs the belbenix_tcp transport into .NET Remoting. The constructor builds a client sink chain
 * (binary formatter, then the TCP transport provider) and hands a server sink chain to
 * ConnectionManager. Outgoing calls end in TcpClientTransportSink, which passes each one to
 * ConnectionManager together with its remote Guid. Replies that the server chain finishes later
 * leave through TcpServerTransportSink, which also hands them to ConnectionManager. The channel
 * advertises only the base URL from GuidManager.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;

using BelbeNix.Connections.New.Tcp;
using BelbeNix.Server.Base;

namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// The belbenix_tcp channel: sends calls to belbenix_tcp://host:port and belbenix_tcpguid://guid
    /// urls through ConnectionManager, and hands the calls arriving on its connections to the
    /// server sink chain. A port above zero listens for clients.
    /// </summary>
    public class TcpChannelBase : IChannelSender, IChannelReceiver
    {
        private int _port;
        private ChannelDataStore _channelData;
        private IClientChannelSinkProvider _clientSinkProvider;

        public TcpChannelBase(int port, bool heartbeat) : this(port, heartbeat, null) { }

        protected TcpChannelBase(int port, bool heartbeat, ConnectionEventHandler connEvent)
        {
            _port = port;
            // The channel data lists only the base URL. Remote parties receive it through
            // ChannelData, and CreateMessageSink reads such lists back.
            _channelData = new ChannelDataStore(new string[] { GuidManager.GetBaseGuidUrl() });

            // Calls are serialized by the binary formatter first, then handed on to the transport
            // provider set as its Next.
            _clientSinkProvider = new BinaryClientFormatterSinkProvider();
            _clientSinkProvider.Next = new TcpClientTransportSinkProvider();

            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Full, rather than the default Low, lets incoming calls carry any serializable type,
            // for example delegates and object references as arguments.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            // The order is: sink chain, Initialise, heartbeat, event handler, and listening last.
            // ConnectionManager therefore has its sink and settings before the listener starts.
            ConnectionManager.SetServerChannelSink(
                ChannelServices.CreateServerChannelSinkChain(serverProvider, this));

            ConnectionManager.Initialise();
            ConnectionManager.SetHeartbeat(heartbeat);
            if (connEvent != null)
                ConnectionManager.SetConnectionEventHandler(connEvent);
            // TcpClientChannel passes port 0 here.
            StartListening(null);
        }

        public string ChannelName
        {
            get { return "belbenix_tcp"; }
        }

        public int ChannelPriority
        {
            // Remoting tries channels with a higher priority first when more than one could take a
            // URL.
            get { return 1; }
        }

        public string Parse(string url, out string objectURI)
        {
            return Helper.Parse(url, out objectURI);
        }

        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            objectURI = null;
            // With no URL, the first URI in the remote channel data that Helper.Parse accepts is
            // used.
            if (url == null && remoteChannelData is IChannelDataStore)
            {
                foreach (string u in ((IChannelDataStore)remoteChannelData).ChannelUris)
                {
                    if (Helper.Parse(u, out objectURI) != null)
                    {
                        url = u;
                        break;
                    }
                }
            }
            // Returning null tells remoting this channel cannot reach the URL, so another
            // registered channel may be tried.
            if (url == null || Helper.Parse(url, out objectURI) == null)
                return null;
            return (IMessageSink)_clientSinkProvider.CreateSink(this, url, remoteChannelData);
        }

        public object ChannelData
        {
            get { return _channelData; }
        }

        public string[] GetUrlsForUri(string objectURI)
        {
            // A URI without a leading slash gets one, so "Svc.rem" becomes the base URL followed
            // by "/Svc.rem".
            if (!objectURI.StartsWith("/"))
                objectURI = "/" + objectURI;
            return new string[] { GuidManager.GetBaseGuidUrl() + objectURI };
        }

        public void StartListening(object data)
        {
            ConnectionManager.StartListening(_port);
        }

        /// <summary>
        /// Empty: the listener started through ConnectionManager is not stopped by this call.
        /// </summary>
        public void StopListening(object data)
        {
        }
    }

    /// <summary>
    /// Client end of the channel: connects to the server on the first call and reports the
    /// connection's state changes to the handler.
    /// </summary>
    public class TcpClientChannel : TcpChannelBase
    {
        public TcpClientChannel(ConnectionEventHandler connEvent, bool heartbeat) : base(0, heartbeat, connEvent) { }

        public void Disconnect()
        {
            ConnectionManager.CloseTcpClient();
        }
    }

    /// <summary>
    /// Last sink of a client chain: the call goes out on the connection to the remote ID.
    /// </summary>
    public class TcpClientTransportSink : IClientChannelSink
    {
        /// <summary>
        /// Fixed for the sink's lifetime: every call through this sink is addressed to this remote
        /// ID.
        /// </summary>
        private Guid _remoteGuid;
        private IDictionary _properties = new Hashtable();

        public TcpClientTransportSink(Guid remoteGuid)
        {
            _remoteGuid = remoteGuid;
        }

        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
            out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            // Synchronous call: ConnectionManager supplies the response headers and stream through
            // the out parameters.
            ConnectionManager.ProcessRequest(_remoteGuid, msg, requestHeaders, requestStream,
                out responseHeaders, out responseStream);
        }

        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg,
            ITransportHeaders headers, Stream stream)
        {
            // Asynchronous call: the sink stack goes along so the reply can later be pushed back
            // up it.
            ConnectionManager.ProcessAsyncRequest(_remoteGuid, msg, sinkStack, headers, stream);
        }

        /// <summary>
        /// Empty: AsyncProcessRequest never pushes this sink onto the stack, so responses are not
        /// routed here.
        /// </summary>
        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state,
            ITransportHeaders headers, Stream stream)
        {
        }

        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            // Returning null makes the formatter sink above serialize into a stream of its own.
            return null;
        }

        public IClientChannelSink NextChannelSink
        {
            get { return null; }
        }

        public IDictionary Properties
        {
            get { return _properties; }
        }
    }

    /// <summary>
    /// Bottom of the server sink stack: a reply the chain finishes later goes back on the
    /// connection the request came from.
    /// </summary>
    internal class TcpServerTransportSink : IServerChannelSink
    {
        /// <summary>
        /// One shared instance; it keeps no per-call data, which arrives through the stack and
        /// state arguments instead.
        /// </summary>
        public static readonly TcpServerTransportSink Instance = new TcpServerTransportSink();
        private IDictionary _properties = new Hashtable();

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg,
            ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg,
            out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            // Synchronous requests are not handled here; this sink only returns replies that were
            // finished later.
            throw new NotSupportedException();
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state,
            IMessage msg, ITransportHeaders headers, Stream stream)
        {
            ConnectionManager.AsyncProcessResponse(sinkStack, state, msg, headers, stream);
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state,
            IMessage msg, ITransportHeaders headers)
        {
            return null;
        }

        public IServerChannelSink NextChannelSink
        {
            get { return null; }
        }

        public IDictionary Properties
        {
            get { return _properties; }
        }
    }
}
