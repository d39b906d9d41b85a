/*
 * Keeps a static table of pending remote requests keyed by RequestID, and one lazily created
 * DataAgent whose events are routed back to those requests. AddRequest and CancelRequest change
 * the table under the class lock. NewData and Error events look up the request by its ID and hand
 * it the data or the message. ServerUp calls OnServerUp on a copy of every request. Connection
 * events and NewData failures are written to a log file that starts over once it passes about 10
 * MB.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Specialized;

using BelbeNix.BullSignal.Interval;
using BelbeNix.Agent;
using BelbeNix.Server.AgentProtocol;
using System.IO;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Summary description for RemotingManager.
	/// </summary>
	public class RemotingAgent
	{
		private static DataAgent _agent = null;
		/// <summary>
		/// Hashtable keyed by RequestID; Add throws ArgumentException if the same ID is added
		/// twice.
		/// </summary>
		private static IDictionary _requests = new Hashtable();
		
		/// <summary>
		/// Adds a request to the remoting manager.
		/// </summary>
		public static void AddRequest(IRemotingRequest request)
		{
			// Requests whose AddToRemoteAgent is false are not stored.
			if(request.AddToRemoteAgent)
			{
				lock(typeof(RemotingAgent))
				{
					if (request is RemotingIntervalRequest)
					{
						// The logged count is taken before this request is added.
						writeToLogFile("Add Request:" + ((RemotingIntervalRequest)request).Symbol + "  total requests:" + _requests.Count);
					}
					_requests.Add(request.RequestID, request);
				}
			}
		}
		
		/// <summary>
		/// Removes a request from the remoting manager.
		/// </summary>
		public static void CancelRequest(IRemotingRequest request)
		{
			lock(typeof(RemotingAgent))
			{
				_requests.Remove(request.RequestID);
				// Reading DataAgent here creates the agent if it does not exist yet, then asks it
				// to cancel the ID.
				DataAgent.CancelRequest(request.RequestID);
			}
		}

		/// <summary>
		/// Gets the data agent.
		/// </summary>
		public static DataAgent DataAgent
		{
			get
			{
				// On first access, DbDate is set to the newest daily date as yyyyMMdd. If
				// BullStore.DailyDataRange throws, the agent starts with empty metadata.
				if(_agent==null)
				{
					StringDictionary metaData = new StringDictionary();

					try
					{
                        metaData["DbDate"] = BullStore.DailyDataRange().End.ToString("yyyyMMdd");
					}
					catch
					{
						metaData.Clear();
					}
    
					// The four handlers are attached once, when the agent is built.
					_agent = new DataAgent(null,String.Empty,metaData);
					_agent.ServerUp += new ServerUpEventHandler(Agent_ServerUp);
					_agent.ServerDown += new ServerDownEventHandler(Agent_ServerDown);
					_agent.NewData += new NewDataEventHandler(Agent_NewData);
					_agent.Error += new BelbeNix.Server.AgentProtocol.ErrorEventHandler(Agent_Error);
				}
			
				return _agent;
			}
		}

		private static void Agent_NewData(object sender, NewDataEventArgs e)
		{
            // An unknown ID yields null from the Hashtable, so the call throws and the ID is
            // logged. An exception from ProcessResult is logged the same way, with the symbol when
            // the request is a RemotingIntervalRequest.
            try {
			((IRemotingRequest)_requests[e.RequestID]).ProcessResult(e.Data);
			}catch{
				// Logs the symbol when the request is a RemotingIntervalRequest, else its ID.
				RemotingIntervalRequest req = _requests[e.RequestID] as RemotingIntervalRequest; 
				if (req != null)
					writeToLogFile("Error on Agent_NewData:" + req.Symbol);
				else
					writeToLogFile("Error on Agent_NewData:" + e.RequestID);
			}
		}

		private static void Agent_Error(object sender, BelbeNix.Server.AgentProtocol.ErrorEventArgs e)
		{
            // Any failure, including an unknown ID or an exception from ProcessError, is
            // discarded.
            try 
            {
			    ((IRemotingRequest)_requests[e.RequestID]).ProcessError(e.Message);
			}catch{}
		}

		private static void Agent_ServerDown(object sender, ServerDownEventArgs e)
		{
			writeToLogFile("Server is Down");
		}

		private static void Agent_ServerUp(object sender, ServerUpEventArgs e)
		{
			
			//Reset the request object to make sure data will be retrieved again
            lock (typeof(RemotingAgent))
            {
                writeToLogFile("Server is up");
                // The loop runs over a copy, so changes made to _requests inside OnServerUp do not
                // disturb it. A failure in one request does not stop the others.
                Hashtable currentRequest = new Hashtable(_requests);
                foreach (IRemotingRequest req in currentRequest.Values)
                {
                    try
                    {
                        if (req is RemotingIntervalRequest)
                        {
                            RemotingIntervalRequest intervalRequest = (RemotingIntervalRequest)req;
                            writeToLogFile("Reset Request for:" + intervalRequest.Symbol);
                        }
                        req.OnServerUp();
                    }
                    catch { }
                }
            }
		}

        private static void writeToLogFile(string txt)
        {
            // C:\temp\ with its backslashes turned into the platform's directory separator; the
            // directory is created if it is missing.
            string fileName = @"C:\temp\".Replace('\\', Path.DirectorySeparatorChar);

            if (!Directory.Exists(fileName))
            {
                Directory.CreateDirectory(fileName);
            }
          
            // Each entry starts with the local time formatted in the current culture.
            txt = DateTime.Now.ToString() + ": " + txt + "\n";

            fileName += @"BC_ConnectionLog.log";
            
            if (!File.Exists(fileName))
            {
                File.WriteAllText(fileName, txt);
                return;
            }

            FileInfo fileInf = new FileInfo(fileName);
            // Once the file passes 10,000,000 bytes, it is overwritten with just the new entry
            // instead of appended to.
            if (fileInf.Length > 10000000)//greater than 10 MB
            {
                File.WriteAllText(fileName, txt);
                return;
            }


            using (StreamWriter writer = File.AppendText(fileName))
            {
                writer.Write(txt);
            }
        }
	}
}
