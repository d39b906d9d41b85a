using System.Threading;
using BelbeNix.Utils;
using BelbeNix.Common;
using System.Data.SQLite;
using BelbeNix.Controls;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Class for backuping up or restoring a SQLite database.
	/// </summary>
	public class SqlDBBackupRestore : IUpdateTask
	{
		#region declaration
		public static string BullStoreBackupFile = "BullStore.sqlite";
		public static string BullUserDataBackupFile = "BullUser.sqlite";
		private string _message="";
        private string _serverName;
        private string _dbName;
        private string _filename;
		private BackupRestore _option;
		private int _percent;
		private bool _cancelled = false;
		private string _report = "";
		private bool updateFinished = false;
        #endregion

        public event System.EventHandler StatusChanged;
        public event System.EventHandler UpdateComplete;
        public event ExceptionEventHandler ExceptionThrown;

		#region constructors
		/// <summary>
		/// Constructor to backup/restore a database.
		/// </summary>
		/// <param name="servername">Folder of the database file, used when restoring.</param>
		/// <param name="dbname">Database to be backed up</param>
		/// <param name="filename">Backup file</param>
		/// <param name="option">BackupRestore.Backup or BackupRestore.Restore</param>
		/// <param name="message">Message to display in Backup/Restore dialog box</param>
		public SqlDBBackupRestore(string servername, string dbname, string filename, BackupRestore option, string message)
		{
            if (option == BackupRestore.Restore)
            {
                if (!System.IO.File.Exists(filename))
                {
                    OnExceptionThrown(new System.IO.FileNotFoundException("File not found"));
                }
            }
            _serverName = servername;
            _dbName = dbname;
            _option = option;
            _filename = filename;
            _message = message;
		}
		#endregion

		#region IUpdateTask Members

		/// <summary>
		/// Used to quickly verify that PerformStartupChecks will succeed before showing
		/// user interface.
		/// Throw exception if not
		/// </summary>
		/// <returns>True if successful</returns>
		public bool PerformStartupChecks()
		{
			return true;
		}

		/// <summary>
		/// Main entrance to StartBackup or StartRestore.
		/// </summary>
		public void StartUpdate()
		{
			if (_option == BackupRestore.Backup)
				StartBackup();
			else
				StartRestore();
		}

		/// <summary>
		/// Start backing up the database.
		/// </summary>
		private void StartBackup()
		{
			if (_cancelled)
				return;

			int i = 0;
			try
			{
				// Any existing backup file is removed first so the backup writes into a freshly
				// created database file.
				if (System.IO.File.Exists(_filename))
					System.IO.File.Delete(_filename);
			}
			catch(System.Exception e)
			{
				// After a failed delete this waits 30 seconds and then tries the delete up to ten
				// more times, and reports the original exception only if every retry fails.
				System.Threading.Thread.Sleep(30000);
				bool deleted = false;
				while(i < 10 && !deleted)
				{
					i++;
					try
					{
						if (System.IO.File.Exists(_filename))
							System.IO.File.Delete(_filename);
						deleted = true;
					}
					catch(System.Exception)
					{
					}
				}
				if (!deleted)
				{
					OnExceptionThrown(e);
					return;
				}
			}

			try
			{
				// The cache size setting is stripped from the source connection string before it
				// is opened.
				SQLiteConnection attachedDb = new SQLiteConnection(DButils.DataSource(false, _dbName).Replace(DButils.DB_CacheSize(), ""));
				SQLiteConnection opened = new SQLiteConnection("data source=\"" + _filename + "\";");
				attachedDb.Open();
				// The destination is first opened without a password, which creates the empty
				// file, then reopened with the password before the copy starts.
				opened.Open();
				opened.Close();
				opened.Dispose();
				opened = new SQLiteConnection("data source=\"" + _filename + "\";" + DButils.Password(false));
				opened.Open();
				// This copies the whole "main" database in steps of 40000 pages, calling
				// SQLiteBackupCallback after each step; -1 is passed as the retry sleep interval.
				attachedDb.BackupDatabase(opened, "main", "main", 40000, SQLiteBackupCallback, -1);
				attachedDb.Close();
				opened.Close();

                OnUpdateComplete();
			}
			catch(System.Exception e)
			{
				// Open, copy and close failures all end here, so they reach the ExceptionThrown
				// handler rather than the caller, unless no handler is attached.
				OnExceptionThrown(e);
			}
		}

		/// <summary>
		/// Report backup progress
		/// </summary>
		/// <returns>True to let the backup continue</returns>
		public bool SQLiteBackupCallback(SQLiteConnection source, string sourceName, SQLiteConnection destination, string destinationName, int pages, int remainingPages, int totalPages, bool retry)
		{
			// The guard avoids a division by zero when the source reports no pages. Example: 1000
			// total pages with 250 remaining gives 75 percent.
			if (totalPages > 0)
			{
				_percent = ((totalPages - remainingPages) * 100)/ totalPages;
				OnStatusChanged();
			}
			// Returning false once the cancel flag is set stops a copy that is already running.
			return !_cancelled; // allow the backup to continue unless cancelled...
		}

		/// <summary>
		/// Start restoring an existing database from previously backed up file.
		/// </summary>
		private void StartRestore()
		{
			try
			{
				SQLiteConnection attachedDb = new SQLiteConnection(DButils.DataSource(false, _dbName).Replace(DButils.DB_CacheSize(), ""));
				// For a restore the backup file is the source and the live database file is the
				// destination.
				SQLiteConnection opened = new SQLiteConnection("data source=\"" + _filename + "\";" + DButils.Password(false));
				opened.Open();
				attachedDb.Open();
				attachedDb.Close();
				attachedDb.Dispose();
				// The destination path is built by plain concatenation, so servername must already
				// end with a path separator, e.g. "C:\\Data\\" plus "Bull" gives
				// "C:\\Data\\Bull.sqlite".
				attachedDb = new SQLiteConnection("data source=\"" + _serverName + _dbName + ".sqlite\";" + DButils.Password(false));
				attachedDb.Open();

				// This overwrites the live database with the full contents of the backup file.
				opened.BackupDatabase(attachedDb, "main", "main", 40000, SQLiteBackupCallback, -1);
				opened.Close();
				attachedDb.Close();

                OnUpdateComplete();
			}
			catch(System.Exception e)
			{
				OnExceptionThrown(e);
			}
		}

		/// <summary>
		/// Whether the backup/restore process could be cancelled.
		/// </summary>
		/// <value>True always</value>
		public bool CanBeCancelled
		{
			get{ return true;}
		}

		/// <summary>
		/// Wait till backup/restore is complete if user cancels the process
		/// </summary>
		public bool CancelButWaitTilFinish
		{
			get{ return true;}
		}

		/// <summary>
		/// Cancel the backup/restore process
		/// </summary>
		public void CancelUpdate()
		{
			_cancelled = true;
		}

		/// <summary>
		/// Percentage of work that has already done(between 0 - 100)
		/// </summary>
		public int PercentComplete
		{
			get{return _percent;}
			// The setter lets the dialog set or reset the displayed progress from outside.
			set{_percent = value;}
		}

		/// <summary>
		/// Message to display in task dialog
		/// </summary>
		public string StatusText
		{
			get{return _message;}
		}

		/// <summary>
		/// Get backup/restore result
		/// </summary>
		public string Report
		{
			get
			{
				return _report;
			}
		}

        /// <summary>
        /// Notifies when process status changed.
        /// Fire event StatusChanged
        /// </summary>
        public void OnStatusChanged()
        {
            if (StatusChanged != null)
                StatusChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Notifies when work finished.
        /// Fire event UpdateComplete
        /// </summary>
        public void OnUpdateComplete()
        {
            // When cancelled, completion sets a flag and raises UpdateComplete: no report
            // text is set.
            if (_cancelled)
            {
                updateFinished = true;
                if (UpdateComplete != null)
                    UpdateComplete(this, System.EventArgs.Empty);
                return;
            }

            if (_option == BackupRestore.Backup)
                _report = _dbName + " Database backed up.";
            else if (_option == BackupRestore.Restore)
                _report = _dbName + " Database restored.";

            if (UpdateComplete != null)
                UpdateComplete(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Fire ExceptionThrown event when process is aborting due to fatal error.
        /// </summary>
        /// <param name="e">The exception thrown.</param>
        private void OnExceptionThrown(System.Exception e)
        {
            if (_option == BackupRestore.Backup)
                _report = "Error in backing up " + _dbName + " database.";
            else if (_option == BackupRestore.Restore)
                _report = "Error in restoring up " + _dbName + " database.";

            // With no handler attached the error is wrapped and rethrown, which inside the
            // constructor means construction fails.
            if (ExceptionThrown != null)
                ExceptionThrown(this, new ExceptionEventArgs(e));
            else
                throw new System.ApplicationException("Error copying files", e);
        }

		#endregion
	}
}
