/*
 * Copies a database's data and log files into a target folder on a background thread, reports
 * progress through an event, and then reattaches the copies. Restore checks the inputs and stores
 * them in fields that the worker RestoreThread reads. The worker detaches the database, copies the
 * data file and then the log file with CopyFileEx, and attaches the copies. The fields _cancel and
 * the two percent offsets are shared with CopyProgressCallback, which runs during each copy. A
 * value of -1 sent through the event signals cancellation or failure.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace BelbeNix.Utils.Database
{
	public class RestoreManager
	{
		/// <summary>
		/// Progress is in hundredths of a percent, from 0 to 10000, or -1 on cancel or failure.
		/// </summary>
		public delegate void RestoreProgress (long percentCompleted);
		public event RestoreProgress RestoreProgressEvent;

		private Thread	_th;
		private bool	_cancel;
		private bool	_isRunning;
		private string _server;
		private string _dbname;
		private string _dpath;
		private string _lpath;
		private string _datapath;
		/// <summary>
		/// The current copy is mapped onto this slice of the 0–100 range: 0–80 for the data file
		/// and 80–100 for the log file.
		/// </summary>
		private long _percentCompletedBeginOffset;
		private long _percentCompletedEndOffset = 80;


		public void Restore (string server, string dbname, string dpath, string lpath, string datapath)
		{
			// Only one restore runs at a time: if the worker thread is still alive, this throws
			// instead of starting another.
			if (_th == null ||
				!_th.IsAlive)
			{
				_server = server;
				_dbname = dbname;
				_dpath = dpath;
				_lpath = lpath;

				if (!System.IO.File.Exists(_dpath))
					throw new Exception(string.Format("File {0} is not found.", _dpath));

				if (!System.IO.File.Exists(_lpath))
					throw new Exception(string.Format("File {0} is not found.", _lpath));

				_datapath = datapath;
				_isRunning = true;
				_cancel = false;
				_percentCompletedBeginOffset = 0;
				_percentCompletedEndOffset = 80;

				_th = new Thread (new ThreadStart(RestoreThread));
				_th.IsBackground = true;
				_th.Start ();
			}
			else
				throw new Exception("The previous RestoreThread is running.");
		}

		public void CancelRestore ()
		{
			_cancel = true;
			FireRestoreProgressEvent ((long)-1);
		}

		public bool IsRunning
		{
			get	{ return _isRunning; }
		}

		private void RestoreThread ()
		{
			int pos = -1;
			string dbname = string.Empty;
			string logname = string.Empty;

			// The detach runs silently and its result is ignored, so the copy goes ahead even if
			// the detach fails.
			Tools.DetachDB (_server, _dbname, true);
			try
			{
				try
				{				
					// If there is no backslash, LastIndexOf returns -1 and the whole path is taken
					// as the file name.
					pos = _dpath.LastIndexOf("\\");
					dbname = _dpath.Substring(pos + 1);

					pos = _lpath.LastIndexOf("\\");
					logname = _lpath.Substring(pos + 1);

					if (_datapath.Length > 0 &&
						_datapath[_datapath.Length - 1] != '\\')
						_datapath = _datapath + "\\";
				}
				catch { throw new Exception("Invalid database and log name."); }

				string srcmdf = _dpath;
				string desmdf = _datapath + dbname;
				string srcldf = _lpath;
				string desldf = _datapath + logname;
				// The comparison ignores case, so a target folder that would copy a file onto
				// itself is refused.
				if (srcmdf.ToLower() == desmdf.ToLower() ||
					srcldf.ToLower() == desldf.ToLower())
					throw new Exception("Your restore folder cannot be the same location as the source folder of .MDF and .LDF.");

				if (!Win32API.CopyFileEx(srcmdf, desmdf, 
						new Win32API.CopyProgressDelegate(CopyProgressCallback), 
						IntPtr.Zero,
						_cancel, Win32API.COPY_FILE_RESTARTABLE))
				{
					// A false return after cancellation is not treated as an error; the attach
					// below is skipped.
					if (!_cancel)
						throw new Exception(string.Format("Restore failed with error code {0}.", Win32API.GetLastError()));
				}
				else
				{
					_percentCompletedBeginOffset = 80;
					_percentCompletedEndOffset = 100;
					if (!Win32API.CopyFileEx(srcldf, desldf, 
						new Win32API.CopyProgressDelegate(CopyProgressCallback),
						IntPtr.Zero,
						_cancel, Win32API.COPY_FILE_RESTARTABLE))
					{
						if (!_cancel)
							throw new Exception(string.Format("Restore failed with error code {0}.", Win32API.GetLastError()));
					}
				}

				if (!_cancel)
					Tools.AttachDB (_server, _dbname, desmdf, desldf);
			}
			catch (Exception e)
			{
				// This runs on the worker thread, and listeners then get the same -1 that a cancel
				// sends.
				MessageBox.Show("The database could not be restored.\r\n\r\nReason:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);	
				FireRestoreProgressEvent(-1);
			}
			finally
			{
				// The flag is cleared whether the restore succeeds, fails or is cancelled.
				_isRunning = false;
			}
		}

		private uint CopyProgressCallback (long fileSize, long bytesTsf, long streamSize, long streamBytesTsf, uint streamNumber, 
											uint callReason, IntPtr sourceFile, IntPtr destFile, IntPtr data)
		{
			// Returning PROGRESS_CANCEL is how a CancelRestore call stops a copy that is already
			// under way.
			if (_cancel)
				return Win32API.PROGRESS_CANCEL;
			
			Console.WriteLine(string.Format("{0} {1}", fileSize, bytesTsf));

			switch (callReason)
			{
				case Win32API.CALLBACK_CHUNK_FINISHED:
					// Example: in the data-file slice 0–80, with 500 of 1000 bytes copied, the
					// result is 0 + (80·500·100)/1000 = 4000, which is 40.00%. The log slice
					// starts at 8000 and ends at 10000.
					long percentCompleted = _percentCompletedBeginOffset * 100 + ((_percentCompletedEndOffset - _percentCompletedBeginOffset) * bytesTsf * 100) / fileSize;
					FireRestoreProgressEvent(percentCompleted);
					break;
				case Win32API.CALLBACK_STREAM_SWITCH:
					FireRestoreProgressEvent(_percentCompletedBeginOffset * 100);
					break;
			}

			return Win32API.PROGRESS_CONTINUE;
		}

		private void FireRestoreProgressEvent (long percentCompleted)
		{
			if (RestoreProgressEvent != null)
				RestoreProgressEvent(percentCompleted);
		}
	}
}
