/*
 * Declares a callback type that, given an IP endpoint, returns a Socket.
 */
using System.Net.Sockets;
using BelbeNix.Server.Base;
namespace BelbeNix.Connections.New.Tcp
{
    public delegate Socket SocksConnectCallback(System.Net.IPEndPoint ep);
}
