/*
 * Runs one background worker that drains a synchronized queue of byte arrays and passes each to
 * the overridable OnMessage. QueueMessage may be called from any thread. Nothing is processed
 * until StartProcessMessage runs, and it should run only once.
 */
using System;
using System.Collections;
using System.Threading;
using BelbeNix.Server.Interfaces;

namespace BelbeNix.Server.Bases
{
	public abstract class DataProcessorBase : IDataProcessor
	{
		protected Thread _processMessageThread;
		protected Queue _queue			= Queue.Synchronized(new Queue());
		protected AutoResetEvent _event	= new AutoResetEvent(false);

		public DataProcessorBase()
		{
			_processMessageThread = new Thread(_ProcessMessageThread);
		}

		public void QueueMessage(byte[] message)
		{
			_queue.Enqueue(message);
			_event.Set();
		}
	
		public void StartProcessMessage()
		{
			_processMessageThread.IsBackground = true;
			_processMessageThread.Start();
		}

		private void _ProcessMessageThread()
		{
			try
			{
				while (true)
				{
					// On an empty queue the worker waits up to 5000 ms for QueueMessage's signal
					// and then checks the queue again, even if no signal came.
					if (_queue.Count > 0)
					{
						try
						{
							OnMessage((byte[])_queue.Dequeue());
						}
						catch (Exception ex)
						{
							// An exception from OnMessage is printed, and the loop goes on to the
							// next message.
							Console.WriteLine("DataProcessorBase : Failed Reason<{0}> + <{1}>",ex.Message, ex.StackTrace);
						}
					}
					else 
						_event.WaitOne(5000, false);
				} 
			}
			catch (Exception ex)
			{
				Console.WriteLine("DataProcessorBase : Failed Reason<{0}> + <{1}>",ex.Message, ex.StackTrace);
			}
		}

		protected virtual void OnMessage(byte[] message)
		{
		}
	}
}
