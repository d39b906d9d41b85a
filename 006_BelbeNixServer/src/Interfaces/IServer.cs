/*
 * IServer adds Nop, a Request that returns a Guid, and cancellation by that Guid; IServer2 adds
 * Request2.
 */
using System;

namespace BelbeNix.Server.Interfaces
{
	public interface IServer : IAuthServer
	{
		void Nop();
		Guid Request(IRequest request);
		void CancelRequest(Guid RID);
	}

    public interface IServer2 : IServer, IAuthServer
    {
        void Request2(IRequest request);
    }
}
