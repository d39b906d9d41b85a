using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using BelbeNix.Connections.New.Tcp;

namespace BelbeNix.Connections.New.TcpChannel
{
    #region Packet
    [Serializable]
    public class ChannelPacket
    {
         /// <summary>
         /// Each packet starts with a fresh MessageID; a response is matched by its
         /// ReplyToMessageID instead.
         /// </summary>
         public Guid MessageID = Guid.NewGuid();
        /// <summary>
        /// Guid.Empty marks a request; IsARequestPacket relies on it, so a response must carry a
        /// non-empty reply ID.
        /// </summary>
        public Guid ReplyToMessageID = Guid.Empty;
        /// <summary>
        /// The packet's source and destination IDs.
        /// </summary>
        /// 
        public Guid SrcID;
        public Guid DesID;

        /// <summary>
        /// Each packet essentially contains all the HTTP headers.
        /// </summary>
        public ITransportHeaders Headers;

        /// <summary>
        /// Each packet contains a body, which is the actual application data.
        /// </summary>
        public Stream Body;

        /// <summary>
        /// Lets subclasses set the fields directly; MessageID is still initialised fresh.
        /// </summary>
        protected ChannelPacket() { }

        /// <summary>
        ///     first try getting src and dest from the channel headers. In the case of UNSUBSCRIBE, the server side
        ///     is not routing back to the client's GUID(?) but the loopback address. There may be no way to back in by the 
        ///     IP address, but well see! In this case, try the headers of the object the client has sent. This object
        ///     has not been serialized i.e. the client's GUID has not been taken form the remote request. This record (AFR)
        ///     must be serialized for this channel to work, so the ClientGuid must be added to the record.
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="body"></param>
        public ChannelPacket(ITransportHeaders headers, Stream body)
        {
            Headers = headers;
            Body = body;
            // parse the packet format to retrieve info
            MessageID = (Guid)Headers[@"MsgID"];           
            // Both IDs must be present as Guids; unboxing a missing entry throws
            // NullReferenceException.
            ReplyToMessageID = (Guid)Headers[@"ReplyToMsgID"];
            // A missing SrcID makes the cast throw, and the "From" entry is used instead; DesID
            // falls back to "To" the same way.
            try
            {
                SrcID = (Guid)Headers[@"SrcID"];
            }
            catch
            {
                SrcID = (Guid)Headers[@"From"]; // need for Unsubscribe i.e. claim GUID overwritten in ServerProtocol.ProcessPacket
            }
            try
            {
                DesID = (Guid)Headers[@"DesID"];
            }
            catch
            {
                DesID = (Guid)Headers[@"To"];
            }
        }
        public bool IsARequestPacket()
        {
            return ReplyToMessageID == Guid.Empty;
        }
        #region Get Bytes
        public byte[] GetBytes()
        {
            byte[] byteArray = null; // the output byte data

            // construct a session packet, response to the request packet
            Headers[@"MsgID"] = MessageID; // --> potential problem -- can use a mix of 'SrcID' and 'From' in headers??? but hopefully not
            // The IDs are written into the caller's header collection, so the SrcID/DesID and
            // From/To names carry the same values on the wire.
            Headers[@"ReplyToMsgID"] = ReplyToMessageID;
            Headers[@"SrcID"] = Headers[@"From"] = SrcID; // overwrites the 'From' in GetMessage()
            Headers[@"DesID"] = Headers[@"To"] = DesID;

            // design a tcp connection protocol refering to .Net: 
            // 8 bytes: header, body sizes            
            MemoryStream lenPacket = new MemoryStream();
            MemoryStream info = new MemoryStream();

            try
            {
                BinaryFormatter binFormatter = new BinaryFormatter();                
                binFormatter.Serialize(info, Headers);
                // Wire layout: Int32 header length, Int32 body length, serialized headers, body.
                // Example: 300 header bytes and a 50-byte body give 8 + 300 + 50 = 358 bytes.
                int headerLen = (int)info.Length;
                int bodyLen = (int)Body.Length;
                // a packet
                BinaryWriter writer = new BinaryWriter(lenPacket);

                writer.Write(headerLen);
                writer.Write(bodyLen);

                // GetBuffer may be longer than the data, so only headerLen bytes are written.
                writer.Write(info.GetBuffer(), 0, headerLen);
                byte[] bBuf = new byte[bodyLen];
                // Body.Length counts the whole stream, so the body is expected to sit at position
                // 0.
                Body.Read(bBuf, 0, bodyLen);
                writer.Write(bBuf, 0, bodyLen);
                // Copying Length bytes trims the spare capacity GetBuffer would include.
                byteArray = new byte[lenPacket.Length];
                Array.Copy(lenPacket.GetBuffer(), 0, byteArray, 0, byteArray.Length);                
            }
            finally
            {
                lenPacket.Close();
                info.Close();
            }
            return byteArray;
        }
        #endregion
        public void Send(TcpHandler tcpHandler)
        {
            tcpHandler.Send(GetBytes());            
        }
    }

    /// <summary>
	/// Request packet encapsulates IMessageOne that a method call is made.
	/// </summary>
    [Serializable]
    public class RequestPacket : ChannelPacket
    {
        public RequestPacket(ITransportHeaders headers, Stream body) : base(headers, body) { }
        /// <summary>
        /// ReplyToMessageID stays Guid.Empty, which marks this as a request.
        /// </summary>
        public RequestPacket(Guid src, Guid des, ITransportHeaders headers, Stream body)
        {
            SrcID = src;
            DesID = des;
            Headers = headers;
            Body = body;
        }
    }
    /// <summary>
    /// Responding packet is functionally different from the request packet
    /// </summary>
    [Serializable]
    public class ResponsePacket : ChannelPacket
    {
        public ResponsePacket(ITransportHeaders headers, Stream body) : base(headers, body) { }
        public ResponsePacket(Guid replyToID, Guid src, Guid des,
            ITransportHeaders headers, Stream body)
        {
            // The non-empty reply ID makes the receiver treat this as a response; it must equal
            // the request's MessageID.
            ReplyToMessageID = replyToID;   // MessageID and ReplyToMessageID are the same when written.
            SrcID = src;
            DesID = des;
            Headers = headers;
            Body = body;
        }
    }
    #endregion
}
