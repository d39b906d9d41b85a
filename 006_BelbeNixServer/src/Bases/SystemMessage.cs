/*
 * Declares an empty ServerMessage class and AgentMessage, which holds fixed connection-status
 * texts as constants.
 */
namespace BelbeNix.Server.Bases
{
	public class ServerMessage
	{
		public ServerMessage()
		{}
	}
	
	public class AgentMessage
	{
		public const string SERVER_IS_UP			="Connected to the server.";
		public const string AGENT_IS_DISCONNECTED	="DataAgent.NET has been disconnected by the user.";
		public const string AGENT_NO_STARTUP_CONN	="DataAgent.NET has not connected to the server.";
		/// <summary>
		/// The CR LF pair splits this text over two lines when it is shown.
		/// </summary>
		public const string AGENT_DNS_ERROR			="Could not connect to the server. Please check that you are connected\r\nto the Internet and that the server name is correct.";

		public AgentMessage()
		{}
	}
}
