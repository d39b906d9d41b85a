/*
 * Runs a list of update tasks one at a time and presents them as a single IUpdateTask. StartUpdate
 * starts each task and blocks on _taskDone until that task's completion, its exception or
 * CancelUpdate releases it. Each task's weight feeds PercentComplete, and its report is added once
 * it finishes. A failure raises ExceptionThrown and ends the run without UpdateComplete.
 */
using System;
using System.Collections;
using System.Threading;

using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Runs several update tasks one after another as one task. Each task's weight is its share
	/// of the progress bar; the reports of the tasks are joined line by line.
	/// </summary>
	public class MultiTaskUpdater : IUpdateTask
	{
		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event ExceptionEventHandler ExceptionThrown;

		private ArrayList _tasks = new ArrayList();
		private ArrayList _weights = new ArrayList();
		private IUpdateTask _current;
		private int _weightDone;
		private int _weightTotal;
		private bool _cancelled;
		private string _report = "";
		private Exception _error;
		/// <summary>
		/// Set by Task_Done, Task_ExceptionThrown or CancelUpdate to release the wait in
		/// StartUpdate.
		/// </summary>
		private AutoResetEvent _taskDone = new AutoResetEvent(false);

		public MultiTaskUpdater()
		{
		}

		/// <summary>
		/// The reference tables of the store first (when asked for), then the prices of the
		/// updater (when one is given).
		/// </summary>
		public MultiTaskUpdater(DataUpdater updater, bool updateTables, bool rebuildTables)
		{
			if (updateTables)
			{
				ITable[] tables = { new Securities(), new IndustryGroups(), new SecurityTypes(), new IndexComposition(), new DataChains() };
				foreach (ITable table in tables)
					AddTask(new BullStoreTableUpdater(table, rebuildTables), 5);
			}
			// With the five tables at 5 each, the tables take 25 of a total of 100 and the prices
			// take 75. A null updater is dropped by AddTask.
			AddTask(updater, 75);
		}

		/// <summary>
		/// A null task (nothing to do) is left out.
		/// </summary>
		public void AddTask(IUpdateTask task, int weight)
		{
			if (task == null)
				return;
			_tasks.Add(task);
			_weights.Add(weight);
			_weightTotal += weight;
		}

		/// <summary>
		/// Runs every task's checks; true when any of them reports true.
		/// </summary>
		public bool PerformStartupChecks()
		{
			bool result = false;
			foreach (IUpdateTask task in _tasks)
				result |= task.PerformStartupChecks();
			return result;
		}

		public void StartUpdate()
		{
			_cancelled = false;
			_report = "";
			_weightDone = 0;
			for (int i = 0; i < _tasks.Count && !_cancelled; i++)
			{
				_current = (IUpdateTask)_tasks[i];
				_error = null;
				_current.StatusChanged += new EventHandler(Task_StatusChanged);
				_current.UpdateComplete += new EventHandler(Task_Done);
				_current.ExceptionThrown += new ExceptionEventHandler(Task_ExceptionThrown);
				// Clears a signal left by an earlier task or a cancel. A task that finishes inside
				// its own StartUpdate still sets the event before WaitOne, so the wait returns at
				// once.
				_taskDone.Reset();
				try
				{
					OnStatusChanged();
					_current.StartUpdate();
					_taskDone.WaitOne();
				}
				catch (Exception e)
				{
					_error = e;
				}
				finally
				{
					// Delegates compare by target and method, so these new delegates detach the
					// handlers added above.
					_current.StatusChanged -= new EventHandler(Task_StatusChanged);
					_current.UpdateComplete -= new EventHandler(Task_Done);
					_current.ExceptionThrown -= new ExceptionEventHandler(Task_ExceptionThrown);
				}
				if (_error != null)
				{
					if (ExceptionThrown != null)
						ExceptionThrown(this, new ExceptionEventArgs(_error));
					return;
				}
				if (!string.IsNullOrEmpty(_current.Report))
					_report += (_report.Length > 0 ? "\r\n" : "") + _current.Report;
				_weightDone += (int)_weights[i];
			}
			if (!_cancelled && UpdateComplete != null)
				UpdateComplete(this, EventArgs.Empty);
		}

		private void Task_StatusChanged(object sender, EventArgs e)
		{
			OnStatusChanged();
		}

		private void Task_Done(object sender, EventArgs e)
		{
			_taskDone.Set();
		}

		private void Task_ExceptionThrown(object sender, ExceptionEventArgs e)
		{
			_error = e.Exception;
			_taskDone.Set();
		}

		private void OnStatusChanged()
		{
			if (StatusChanged != null)
				StatusChanged(this, EventArgs.Empty);
		}

		public void CancelUpdate()
		{
			_cancelled = true;
			if (_current != null)
				_current.CancelUpdate();
			_taskDone.Set();
		}

		public bool CanBeCancelled
		{
			get { return true; }
		}

		public bool CancelButWaitTilFinish
		{
			get { return _current != null && _current.CancelButWaitTilFinish; }
		}

		public int PercentComplete
		{
			get
			{
				// With no tasks there is nothing to do, so the update reads as finished and no
				// division by zero occurs.
				if (_weightTotal == 0)
					return 100;
				int current = 0;
				int i = _tasks.IndexOf(_current);
				// After the last task, _current still points at it, so its share is not counted
				// twice. Example: with the tables done (25 of 100) and the prices at 40%, (100*25
				// + 75*40)/100 = 55.
				if (i >= 0 && _weightDone < _weightTotal)
					current = (int)_weights[i] * _current.PercentComplete;
				return (100 * _weightDone + current) / _weightTotal;
			}
		}

		public string StatusText
		{
			get { return _current == null ? "Starting..." : _current.StatusText; }
		}

		public string Report
		{
			get { return _report; }
		}
	}
}
