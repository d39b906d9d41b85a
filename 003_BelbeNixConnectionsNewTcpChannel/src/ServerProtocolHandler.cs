/*
 * Runs the server side of one TCP channel connection. Until the handshake is done, OnData gathers
 * the client's signature and GUID, rejects a wrong signature, registers this handler in the shared
 * connections dictionary under that GUID and replies with the server signature and GUID. After
 * that, all incoming bytes go to the ProtocolParser made in OnConnect, and packets handed to
 * ProcessPacket are forwarded to ConnectionManager. OnDisconnect removes the registration,
 * releases waiters and tells ConnectionManager.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Collections;
using BelbeNix.Server.Base;
using BelbeNix.Connections.New.Tcp;
using BelbeNix.Connections.New.Utilities;
using BelbeNix.Connections.New;

namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// Summary description for ServerProtocolHandler.
    /// </summary>
    public class ServerProtocolHandler : TcpHandler,IPacketHandler
    {
        private Guid _clientGuid = Guid.Empty;
        public Guid ClientGuid { get { return _clientGuid; }}
        public Guid ServerGuid { get { return GuidManager.LocalGuid; } }

 
        /// <summary>
        /// Synchronized maps keyed by message ID; on disconnect every ManualResetEvent value in
        /// MsgIDtoEvent is set and both maps are emptied.
        /// </summary>
        public IDictionary MsgIDtoEvent = Hashtable.Synchronized( new Hashtable());
        public IDictionary MsgIDtoPacket = Hashtable.Synchronized( new Hashtable());

        /// <summary>
        /// Shared GUID-to-handler dictionary from the caller; removals lock its SyncRoot.
        /// </summary>
        private IDictionary _connections = null;

        /// <summary>
        /// Handshake bytes still expected; it shrinks as short chunks arrive, while _sigOfs marks
        /// where the next chunk lands in _sigBuf.
        /// </summary>
        private int _sigLen = Constants.CLIENT_SIGNATURE_LEN + Constants.GUID_LEN;
        private int _sigOfs = 0;
        private byte[] _sigBuf = new byte[Constants.CLIENT_SIGNATURE_LEN + Constants.GUID_LEN];

        private bool _isHandshaked = false;

        private ProtocolParser _parser = null;                       
        public ServerProtocolHandler(IDictionary connections)
        {
            _connections = connections;
        }
        protected override bool OnConnect()
        {
            // A new parser per connection, so no parse state from an earlier connection is carried
            // over.
            _parser = new ProtocolParser(this);
            _parser.Reset();
            return true;
        }
        protected override void OnDisconnect(DISCONNECT_REASON reason)
        {            
            // A client that reconnects keeps its GUID: only this connection's own entry goes.
            lock (_connections.SyncRoot)
                if (_connections[ClientGuid] == this)
                    _connections.Remove(ClientGuid);
            // Setting each event releases any thread waiting on it.
            foreach (DictionaryEntry item in MsgIDtoEvent)
            {
                object obj = item.Value;
                if(obj is ManualResetEvent)
                {
                    ((ManualResetEvent)obj).Set();
                }
            }
            MsgIDtoEvent.Clear();
            MsgIDtoPacket.Clear();
            _parser = null;
            _isHandshaked = false;

            // Reported even when the entry above was kept because a newer handler had taken the
            // GUID.
            ConnectionManager.ClientDisconnect(ClientGuid);

            {//Log
                String txt = String.Format("{0}:{1}",
                                            this.remoteEndPoint.Address.ToString(),
                                            this.remoteEndPoint.Port);
                Trace.WriteLine(String.Format("{0} is disconnected.", txt), TraceLevel.Verbose);
            }
        }
        protected override void OnData(byte[] buffer, int n)
        {
            if (_isHandshaked == false)
            {
                // Example: if an earlier chunk held 10 bytes, _sigOfs is 10 and _sigLen is 10
                // below the full length; a 100-byte chunk then completes _sigBuf from its start
                // and leaves 100 - _sigLen bytes for the parser.
                if (n >= _sigLen)  //一次性收完握手包
                {
                    Array.Copy(buffer, 0, _sigBuf, _sigOfs, _sigLen);
                    n = n - _sigLen;

                    //比较签名字符串
                    String receiveSignature = Encoding.ASCII.GetString(_sigBuf, 0, Constants.CLIENT_SIGNATURE_LEN);
                    if (receiveSignature != "BELBENIX_TCPCLIENT")
                    {
                        byte[] buf = Encoding.ASCII.GetBytes("Invalid BelbeNix.TcpChannel header.");
                        this.Send(buf);

                        // Thrown after the text reply and before the GUID is read, so this handler
                        // is never registered.
                        throw new SocketMustCloseException();
                    }

                    //得到ClientGuid
                    byte[] clientGuidBuf = new byte[Constants.GUID_LEN];
                    Array.Copy(_sigBuf, Constants.CLIENT_SIGNATURE_LEN, clientGuidBuf, 0, Constants.GUID_LEN);
                    _clientGuid = new Guid(clientGuidBuf);
                    // Replaces any earlier handler under the same GUID, which is why OnDisconnect
                    // checks that the entry is itself before removing it.
                    _connections[ClientGuid] = this;

                    //把自己的ServerGuid发送给客户端
                    byte[] serverSigBuf = new byte[Constants.SERVER_SIGNATURE_LEN + Constants.GUID_LEN];
                    Array.Copy(Constants.SERVER_SIGNATURE, 0, serverSigBuf, 0, Constants.SERVER_SIGNATURE_LEN);
                    Array.Copy(ServerGuid.ToByteArray(), 0, serverSigBuf, Constants.SERVER_SIGNATURE_LEN, Constants.GUID_LEN);
                    this.Send(serverSigBuf);

                    _isHandshaked = true;

                    //Log
                    String txt = String.Format("{0}:{1}",
                                                this.remoteEndPoint.Address.ToString(),
                                                this.remoteEndPoint.Port);
                    Trace.WriteLine(String.Format("{0} is connected.", txt), TraceLevel.Verbose);

                    //继续处理剩余的数据
                    if (n > 0)
                    {
                        // Bytes after the handshake in this chunk start at offset _sigLen; copying
                        // them out lets the parser read from index 0.
                        byte[] remaining = new byte[n];
                        Array.Copy(buffer, _sigLen, remaining, 0, n);
                        _parser.Parse(remaining, n);
                    }   
                }
                else
                {
                    // Short chunk: it is stored and counted, and nothing is answered until the
                    // whole signature and GUID are in.
                    Array.Copy(buffer, 0, _sigBuf, _sigOfs, n);
                    _sigOfs = _sigOfs + n;
                    _sigLen = _sigLen - n;
                }
            }
            else//if (_isHandshaked == false)
            {
                _parser.Parse(buffer, n);//从buffer0开始，n个有效的数据
            }
        }

        #region IPacketHandler Members

        public void ProcessPacket(Object packet)
        {
            // Anything other than a ChannelPacket makes this cast throw InvalidCastException.
            ChannelPacket wr = (ChannelPacket)packet;
            ConnectionManager.ProcessPacket(this,wr);
        }

        public void ProcessHeartbeat()
        {
        }
        #endregion

    }
}
