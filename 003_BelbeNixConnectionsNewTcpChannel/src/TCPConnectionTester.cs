/*
 * A reconnecting TCP client that adds no behaviour of its own: connect and disconnect pass
 * straight to the base class, and the reconnecting hook does nothing.
 */
using BelbeNix.Connections.New.Tcp;
using BelbeNix.Server.Base;
using BelbeNix.Connections.New.Utilities;
using BelbeNix.Connections.New;
namespace BelbeNix.Connections.New.TcpChannel
{
    /// <summary>
    /// Summary description for TCPConnectionTester.
    /// </summary>
    public class TCPConnectionTester:TcpReconnectingClient
    {
        public TCPConnectionTester()
        {            
        }                     
        protected override bool OnConnect()
        {
            return base.OnConnect();
        }
        protected override void OnDisconnect(DISCONNECT_REASON reason)
        {
            base.OnDisconnect (reason);
        }
        /// <summary>
        /// Empty body: the reconnect notification is accepted and ignored.
        /// </summary>
        protected override void OnReconnecting()
        {

        }              
    }
}
