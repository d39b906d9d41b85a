using System;

namespace BelbeNix.Server.Base
{
	#region Enum
	/// <summary>
	/// No explicit values are given, so the numbers follow declaration order starting at 0.
	/// </summary>
	public enum CONNECTIONSTATUS 
	{							  
		CONNECTION_ESTABLISHED,	  
		CONNECTION_LOST,		  
		CONNECTION_DISCONNECTED,  
		CONNECTION_RECONNECTING,	
		CONNECTION_MISSINGHEARTBEAT
	};
	/// <summary>
	/// NONE is -1, so the members after it are numbered from 0.
	/// </summary>
	public enum DISCONNECT_REASON
	{
		NONE = -1,
		FORCE_TO_DISCONNECT,
		REMOTE_SHUTDOWN,
		FAIL_TO_CONNECT,
		SOCKET_MUST_CLOSE,
		MISSINGHEARTBEAT		
	};

	public enum CONNECTION_STATE 
	{ 
		CONNECTING, 
		CONNECTED, 
		DISCONNECTED
	};
	#endregion
}
