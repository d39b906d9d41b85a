/*
 * Contract for an agent: responses arrive through OnData and server messages through OnMessage,
 * and the agent exposes five events.
 */
using BelbeNix.Server.Protocol;
using BelbeNix.Server.Interfaces;
using BelbeNix.Server.AgentProtocol;

namespace BelbeNix.Server.Interfaces
{
	#region Interface IAgent
	public interface IAgent
	{		
		void OnData(IResponse response);
		void OnMessage(IMessageResponse messageRes);

		event ErrorEventHandler Error;
		event NewDataEventHandler NewData;		
		event ServerUpEventHandler ServerUp;
		event ServerDownEventHandler ServerDown;
		event ServerMessageEventHandler ServerMessage;	
	}
	#endregion
}
