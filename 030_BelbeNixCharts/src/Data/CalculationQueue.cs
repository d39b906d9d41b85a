/*
 * Runs formula data set calculations on one background thread, taking queued tasks in order of how
 * long each data set last took to calculate. AddTask queues a chart and data set pair and wakes
 * the worker. The worker drains the queue, stores each measured run time back on the data set, and
 * asks the chart to repaint on its UI thread through BeginInvoke. A paint can call
 * ProcessDuringPaint to block briefly until the queue empties, and the worker skips the repaint
 * request for that waiting chart. _taskQueue, _currentTask and _waitingChart are shared between
 * caller threads and the worker.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Data
{
	public class CalculationQueue
	{
		private const int MaxCalculationPause = 250; // Maximum time in milliseconds to wait for calcs to finish
		/// <summary>
		/// Kept sorted by Task.CompareTo, so index 0 holds the data set with the shortest recorded
		/// CalcSpeed.
		/// </summary>
		private ArrayList _taskQueue;
		/// <summary>
		/// Auto-reset: each Set releases one wait of the worker, which then empties the whole queue
		/// before waiting again.
		/// </summary>
		private AutoResetEvent _tasksWaitingEvent;
		/// <summary>
		/// Manual-reset and initially signalled, meaning nothing is pending; AddTask resets it and
		/// the worker sets it once the queue drains.
		/// </summary>
		private ManualResetEvent _tasksCompleteEvent;
		/// <summary>
		/// Chart currently blocked in ProcessDuringPaint, or null; the worker reads it to decide
		/// whether to skip invalidating a chart.
		/// </summary>
		private ChartControl _waitingChart;
		/// <summary>
		/// Task taken off the queue and being calculated; the worker writes it without the lock, so
		/// readers copy it to a local first.
		/// </summary>
		private Task _currentTask;
		private bool _running = true;

		/*----------------------------------------------------------------------------*/
		public CalculationQueue()
		{
			_tasksWaitingEvent = new AutoResetEvent(false);
			_tasksCompleteEvent = new ManualResetEvent(true);
			_taskQueue = ArrayList.Synchronized(new ArrayList());

			// A background thread does not keep the process alive, and below-normal priority keeps
			// calculations from competing with the UI thread.
			Thread thread = new Thread(new ThreadStart(RunThread));
			thread.Name = "Indicators";
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.BelowNormal;
			thread.Start();
		}
		
		/*----------------------------------------------------------------------------*/
		public void AddTask(Task task)
		{
			// Both members are needed later, because Equals, CompareTo and the worker all
			// dereference them.
			if (task.ChartControl == null || task.FormulaDataSet == null)
			{
				throw new ArgumentException("Task must be set up.");
			}
			
			// Reset before adding, so a paint that checks the event after this point waits for the
			// new task.
			_tasksCompleteEvent.Reset();
			// Tasks equal by Equals (same chart and data set) are not queued twice, but the worker
			// is still signalled.
			if (!_taskQueue.Contains(task))
			{	
				lock (_taskQueue.SyncRoot)
				{
					_taskQueue.Add(task);
					// Re-sorting after each add keeps the fastest recorded calculations at the
					// front.
					_taskQueue.Sort();
				}
			}
			_tasksWaitingEvent.Set();
		}

		/*----------------------------------------------------------------------------*/
		public void ProcessDuringPaint(ChartControl chartControl)
		{
			if (ChartHasTasksInQueue(chartControl))
			{
				_waitingChart = chartControl;
				// Waits at most MaxCalculationPause milliseconds; on timeout the paint goes ahead
				// with whatever results exist.
				_tasksCompleteEvent.WaitOne(MaxCalculationPause, true);
				_waitingChart = null;
			}
		}

		/*----------------------------------------------------------------------------*/
		public bool ChartHasTasksInQueue(ChartControl chartControl)
		{
			// Checked both before and inside the lock because the worker thread moves a task from
			// the queue to _currentTask, and clears _currentTask without taking the lock.
			Task currentTask = _currentTask;
			if (currentTask != null && currentTask.ChartControl == chartControl)
				return true;

			lock (_taskQueue.SyncRoot)
			{
				foreach (Task task in _taskQueue)
				{
					if (task.ChartControl == chartControl)
						return true;
				}

				currentTask = _currentTask;
				if (currentTask != null && currentTask.ChartControl == chartControl)
					return true;
			}

			return false;
		}

		/*----------------------------------------------------------------------------*/
		public bool DataSetHasTasksInQueue(FormulaDataSet formulaDataSet)
		{
		    try
		    {
		        if (_currentTask != null && _currentTask.FormulaDataSet == formulaDataSet)
		            return true;
		    }
		    catch (Exception e)
		    {
		        e.ToString();
		    }

		    // Same search as ChartHasTasksInQueue, matching on the data set instead of the chart.
		    lock (_taskQueue.SyncRoot)
			{
				foreach (Task task in _taskQueue)
				{
					if (task.FormulaDataSet == formulaDataSet)
						return true;
				}

				Task currentTask = _currentTask;
				if (currentTask != null && currentTask.FormulaDataSet == formulaDataSet)
					return true;
			}

			return false;
		}

		/*----------------------------------------------------------------------------*/
		public void RemoveChartControl(ChartControl chartControl)
		{
			lock (_taskQueue.SyncRoot)
			{
				// Walks backwards so RemoveAt does not shift entries not yet visited; a task
				// already being calculated is not affected.
				for(int i=_taskQueue.Count-1 ; i>=0 ; i--)
				{
					if (((Task)_taskQueue[i]).ChartControl == chartControl)
						_taskQueue.RemoveAt(i);
				}
			}
		}

		/*----------------------------------------------------------------------------*/
		public void RemoveFormulaDataSet(FormulaDataSet formulaDataSet)
		{
			lock (_taskQueue.SyncRoot)
			{
				// Same backward removal as RemoveChartControl, matching on the data set.
				for(int i=_taskQueue.Count-1 ; i>=0 ; i--)
				{
					if (((Task)_taskQueue[i]).FormulaDataSet == formulaDataSet)
						_taskQueue.RemoveAt(i);
				}
			}
		}

		/*----------------------------------------------------------------------------*/
		#region Nested Classes
		public class Task : IComparable
		{
			public ChartControl ChartControl;
			public FormulaDataSet FormulaDataSet;

			public Task()
			{
			}

			#region IComparable Members

			/// <summary>
			/// Orders tasks by the data set's last measured CalcSpeed, ascending, so quicker
			/// calculations run first.
			/// </summary>
			public int CompareTo(object obj)
			{
				Task compTask = (Task)obj;
				if (compTask == null)
					return -1;
				return this.FormulaDataSet.CalcSpeed.CompareTo(compTask.FormulaDataSet.CalcSpeed);
			}

			#endregion

			/// <summary>
			/// Identity is the pair of references, which is what the Contains check in AddTask
			/// relies on.
			/// </summary>
			public override bool Equals(object obj)
			{
				Task compTask = (Task)obj;
				if (compTask == null)
					return false;
				return compTask.ChartControl == this.ChartControl && compTask.FormulaDataSet == this.FormulaDataSet;
			}

			/// <summary>
			/// Kept consistent with Equals: the XOR of both hashes, or 0 when either member is
			/// unset.
			/// </summary>
			public override int GetHashCode()
			{
				if (this.ChartControl == null || this.FormulaDataSet == null)
					return 0;
				return ChartControl.GetHashCode() ^ FormulaDataSet.GetHashCode();
			}
		}
		#endregion

		/*----------------------------------------------------------------------------*/
		private void RunThread()
		{			
			while (_running)
			{
				// Several AddTask calls made before this wakes collapse into a single pass over
				// the queue.
				_tasksWaitingEvent.WaitOne();
				while (_running && _taskQueue.Count > 0)
				{
					lock (_taskQueue.SyncRoot)
					{
						// Re-checked inside the lock because RemoveChartControl or
						// RemoveFormulaDataSet may have emptied the queue since the outer Count
						// check.
						if (_taskQueue.Count > 0)
						{
							_currentTask = (Task) _taskQueue[0];
							_taskQueue.RemoveAt(0);
						}
					}
					// Null here means the queue emptied, since the finally block clears
					// _currentTask after every task.
					if (_currentTask == null)
						break;
					try
					{
						DateTime _start = DateTime.Now;
						_currentTask.FormulaDataSet.PerformWork();
						// Storing the time lets the next sort favour faster data sets; for
						// example, a 40 ms run sorts ahead of a 300 ms run.
						_currentTask.FormulaDataSet.CalcSpeed = DateTime.Now - _start;
						if (_currentTask.ChartControl != _waitingChart)
						{
							ChartControl chartControl = _currentTask.ChartControl;
							// Cleared before BeginInvoke so ChartHasTasksInQueue no longer reports
							// this chart when its repaint runs.
							_currentTask = null;
							MethodInvoker invalidate = new MethodInvoker(chartControl.InvalidateAll);
							chartControl.BeginInvoke(invalidate);
						}
					}
					catch (Exception e)
					{
						// PerformWork exceptions are caught here, so one failing indicator does
						// not end the worker loop.
						string message = "A problem occured while calculating an indicator:\r\n" + e.Message;

						if (StaticInfo.TestMode)
						{
						    message += "\r\n" + e.StackTrace;
						}
					}
					finally
					{
						_currentTask = null;
					}
				}
				// Set only after the queue is empty, which releases any ProcessDuringPaint wait.
				_tasksCompleteEvent.Set();
			}
		}
	}
}
