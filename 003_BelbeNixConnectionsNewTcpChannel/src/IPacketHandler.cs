using System;

namespace BelbeNix.Connections.New.TcpChannel
{
	/// <summary>
	/// Summary description for IPacketHandler.
	/// </summary>
	public interface IPacketHandler
	{
		/// <summary>
		/// Called by the parser for each assembled packet; implementers cast it.
		/// </summary>
		void ProcessPacket(Object packet);
        void ProcessHeartbeat();
    }
}
