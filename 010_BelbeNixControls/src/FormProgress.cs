using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.Utils;

namespace BelbeNix.Controls
{
	/// <summary>
	/// Runs an IUpdateTask on a worker thread and shows its status and percentage. When the task
	/// completes the dialog closes with OK and the task's report is added to ClosingMessage; a
	/// cancel or an error closes it with ClosingMessage set to null.
	/// </summary>
	public class FormProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button btnCancel;
		private IUpdateTask _task;
		private string _closingMessage;
		private Thread _worker;

		public FormProgress()
		{
			InitializeComponent();
		}

		public IUpdateTask UpdateTask
		{
			get{return _task;}
			set{_task = value;}
		}

		public string ClosingMessage
		{
			get{return _closingMessage;}
			set{_closingMessage = value;}
		}

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblStatus.Location = new System.Drawing.Point(12, 12);
			this.lblStatus.Size = new System.Drawing.Size(360, 32);
			this.progressBar.Location = new System.Drawing.Point(12, 50);
			this.progressBar.Size = new System.Drawing.Size(360, 20);
			this.btnCancel.Location = new System.Drawing.Point(297, 80);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.ClientSize = new System.Drawing.Size(384, 112);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Progress";
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// UpdateTask must be set before the form is shown; this is the first place it is used.
			btnCancel.Enabled = _task.CanBeCancelled;
			lblStatus.Text = _task.StatusText;
			// Handlers are added before the worker starts so no event the task raises is missed.
			_task.StatusChanged += new EventHandler(Task_StatusChanged);
			_task.UpdateComplete += new EventHandler(Task_UpdateComplete);
			_task.ExceptionThrown += new ExceptionEventHandler(Task_ExceptionThrown);
			_worker = new Thread(new ThreadStart(RunTask));
			_worker.IsBackground = true;
			_worker.Start();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Removing with new delegates works because delegates compare equal by target and
			// method.
			_task.StatusChanged -= new EventHandler(Task_StatusChanged);
			_task.UpdateComplete -= new EventHandler(Task_UpdateComplete);
			_task.ExceptionThrown -= new ExceptionEventHandler(Task_ExceptionThrown);
			base.OnFormClosed(e);
		}

		private void RunTask()
		{
			try
			{
				_task.StartUpdate();
			}
			catch(Exception ex)
			{
				// An exception escaping StartUpdate takes the same path as one the task reports
				// itself.
				Task_ExceptionThrown(_task, new ExceptionEventArgs(ex));
			}
		}

		private void Task_StatusChanged(object sender, EventArgs e)
		{
			// Task events arrive on the worker thread; BeginInvoke moves the update to the UI
			// thread without making the worker wait.
			BeginInvoke(new MethodInvoker(delegate
			{
				lblStatus.Text = _task.StatusText;
				// ProgressBar.Value throws outside 0 to 100, so the percentage is clamped: 120
				// shows 100, -5 shows 0.
				progressBar.Value = Math.Max(0, Math.Min(100, _task.PercentComplete));
			}));
		}

		private void Task_UpdateComplete(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				// The report is appended only when ClosingMessage was set beforehand; a null
				// message stays null.
				if(_closingMessage != null && !string.IsNullOrEmpty(_task.Report))
					_closingMessage += "\r\n\r\n" + _task.Report;
				// Setting DialogResult closes the modal dialog.
				this.DialogResult = DialogResult.OK;
			}));
		}

		private void Task_ExceptionThrown(object sender, ExceptionEventArgs e)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				MessageBox.Show(this, e.Exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				_closingMessage = null;
				this.DialogResult = DialogResult.Abort;
			}));
		}

		/// <summary>
		/// A task that must finish its current step is waited for before the dialog closes.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			btnCancel.Enabled = false;
			lblStatus.Text = "Cancelling...";
			_task.CancelUpdate();
			// Joining blocks the UI thread until StartUpdate returns; the worker's BeginInvoke
			// calls do not wait, so they cannot hold the join up.
			if(_task.CancelButWaitTilFinish && _worker != null)
				_worker.Join();
			_closingMessage = null;
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
