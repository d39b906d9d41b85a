using System;
using BelbeNix.Server;
using BelbeNix.Server.AgentProtocol;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Agent
{
	/// <summary>
	/// Remoting-compatible version of an agent.
	/// It is a MarshalByRefObject.
	/// </summary>
	public class RemotingAgent : MarshalByRefObject, IAgent
	{
		/// <summary>
		/// Returns null so that the object gets an infinite lease.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// A null lease means the remoting runtime never collects this object while clients
			// hold proxies to it.
			return null;
		}

		public event ErrorEventHandler Error;

		public event NewDataEventHandler NewData;

		public event ServerUpEventHandler ServerUp;

		public event ServerDownEventHandler ServerDown;
 
		public event ServerMessageEventHandler ServerMessage;

		#region IAgent Members
		
		/// <summary>
		/// Does nothing here; derived agents override it to handle responses.
		/// </summary>
		public virtual void OnData(IResponse response)
		{
		}

		public virtual void OnMessage(IMessageResponse messageRes)
		{
		}

		public virtual string Name
		{
			get 
			{ 
				return "REMOTINGAGENT"; 
			}
		}

		/// <summary>
		/// Each handler is called on its own, so one throwing subscriber, possibly a remote client
		/// that has gone away, cannot stop the rest from being notified. The other Fire methods
		/// follow the same pattern.
		/// </summary>
		protected void FireError(ErrorEventArgs e)
		{
			if (Error != null)
				foreach(ErrorEventHandler handler in Error.GetInvocationList()) 
				{
					try 
					{
						handler(this, e);
					}
					catch(Exception) 
					{
						//Ignore exceptions or errors in user-code
					}
				}
		}

		protected void FireServerMessage(ServerMessageEventArgs e)
		{
			if (ServerMessage != null)
				foreach(ServerMessageEventHandler handler in ServerMessage.GetInvocationList()) 
				{
					try 
					{
						handler(this, e);
					}
					catch(Exception) 
					{
						//Ignore exceptions or errors in user-code
					}
				}		
		}

		protected void FireServerUp(ServerUpEventArgs e)
		{
			if (ServerUp != null)
				foreach(ServerUpEventHandler handler in ServerUp.GetInvocationList()) 
				{
					try 
					{
						handler(this, e);
					}
					catch(Exception) 
					{
						//Ignore exceptions or errors in user-code
					}
				}		
		}

		protected void FireServerDown(ServerDownEventArgs e)
		{
			if (ServerDown != null)
				foreach(ServerDownEventHandler handler in ServerDown.GetInvocationList()) 
				{
					try 
					{
						handler(this, e);
					}
					catch(Exception) 
					{
						//Ignore exceptions or errors in user-code
					}
				}		
		}

		protected void FireNewData(NewDataEventArgs e)
		{
			if (NewData != null)
				foreach(NewDataEventHandler handler in NewData.GetInvocationList()) 
				{
					try 
					{
						handler(this, e);
					}
					catch(Exception) 
					{
						//Ignore exceptions or errors in user-code
					}				
				}		
		}
		#endregion
	}
}
