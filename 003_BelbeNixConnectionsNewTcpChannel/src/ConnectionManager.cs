/*
 * Declares three event delegates: a client login with session GUID and endpoint, a status change
 * with reason and text, and a disconnect by remote GUID.
 */
using System;
using BelbeNix.Connections.New;
using BelbeNix.Connections.New.Utilities;
using BelbeNix.Server.Base;
using BelbeNix.Connections.New.Tcp;
using System.Net;

namespace BelbeNix.Connections.New.TcpChannel
{
     public delegate void ClientLoginEventHandler(Guid sessionID,IPEndPoint ipPoint);

     public delegate void ConnectionEventHandler(CONNECTIONSTATUS status, DISCONNECT_REASON reason, string desc);

     public delegate void DisConnectionEventHandler(Guid remoteID);
}
