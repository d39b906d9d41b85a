/*
 * Authentication contract: Login returns an AuthInfo, Logout takes a session Guid, and SendMessage
 * takes admin credentials.
 */
using System;
using BelbeNix.Server.Protocol;

namespace BelbeNix.Server.Interfaces
{
	#region Interface IAuthentication
	public interface IAuthServer
	{
		AuthInfo Login(UserInfo uinfo, IAgent agent);
		void Logout(Guid SessionID);
		void SendMessage(MessageInfo msgInfo, UserInfo adminInfo);
	}
	#endregion
}
