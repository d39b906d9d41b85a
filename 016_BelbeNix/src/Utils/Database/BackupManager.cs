/*
 * Copies a SQL database's data and log files into a backup folder on a background thread while the
 * database is detached. Backup stores the server, database name and target folder in fields and
 * starts BackupThread. BackupThread finds the two file paths, detaches the database, copies the
 * data file and then the log file through Win32API.CopyFileEx, and reattaches the database in its
 * finally block once the paths were found. CopyProgressCallback turns each copied chunk into a
 * BackupProgressEvent call. CancelBackup sets a flag that the callback checks. An event value of
 * -1 means the backup was cancelled or failed.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace BelbeNix.Utils.Database
{
	/// <summary>
	/// A database (file) jetpack and backup manager based on 
    /// Microsoft Base API.
	/// </summary>
	public class BackupManager
	{
		/// <summary>
		/// Progress arrives in hundredths of a percent, from 0 to 10000, or as -1 when the backup
		/// is cancelled or fails.
		/// </summary>
		public delegate void BackupProgress(long percentCompleted);
		
		public event BackupProgress/*!*/ BackupProgressEvent;

        /// <summary>
        /// This is the upper end, in whole percent, of the progress share for the file being
        /// copied. The data file spans 0 to 80 and the log file spans 80 to 100.
        /// </summary>
        private long _percentCompletedEndOffset = 80;

		private Thread/*!*/ _th;
        private bool _cancel;
        private bool _isRunning;
        private string/*!*/ _server;
        private string/*!*/ _dbname;
        private string/*!*/ _datapath;
        /// <summary>
        /// This is the lower end of the same share. With the end offset, one formula can report
        /// both copies on a single 0 to 10000 scale.
        /// </summary>
        private long _percentCompletedBeginOffset;

        public void Backup(string server, string dbname, string datapath)
        {
            // Only one backup may run per instance. A call made while the thread is still alive
            // throws instead of overwriting the fields that the thread reads.
            if(_th==null || !_th.IsAlive)
            {
                _server = server;
                _dbname = dbname;
                _datapath = datapath;

                // These are reset on every start so that a previous run's cancel flag or log-file
                // offsets do not carry into this run.
                _isRunning = true;
                _cancel = false;
                _percentCompletedBeginOffset = 0;
                _percentCompletedEndOffset = 80;
                _th = new Thread(new ThreadStart(BackupThread));
                // As a background thread, it does not keep the process alive if the application
                // exits during a copy.
                _th.IsBackground = true;
                _th.Start();
            }
            else
                throw new Exception("The previous BackupThread is running.");
        }

        public void CancelBackup()
        {
            // CopyProgressCallback reads this flag on the copy's next chunk and then tells
            // CopyFileEx to stop. The -1 event informs listeners at once.
            _cancel = true;
            FireBackupProgressEvent(-1); // This is important for sub classes
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        private void BackupThread()
        {
            // Both paths start empty. The finally block treats both being filled in as the sign
            // that the database was located and should be attached again.
            string dbFile = string.Empty, logFile = string.Empty;
            
            try
            {
                // 1. Detach DB. This will also release the corresponding log file. We want to release the DB file as well but we can't do it
                // through C#
                if (!Tools.GetCurrentDBLocation(_server, _dbname, out dbFile, out logFile))
                    throw new Exception(String.Format("Database {0} is not found.", _dbname));

                // If the detach fails, listeners receive -1 and the thread ends without copying.
                // The finally block still runs.
                if (!Tools.DetachDB(_server, _dbname, false))
                {
                    FireBackupProgressEvent(-1);
                    return;
                }

                // 2. Copy source DB(s) to the destination folder

                string dbFileRef = string.Empty, logFileRef = string.Empty;

                string dbFileDest, logFileDest;
                try
                {
                    int index = -1;
                    // Only the file name after the last backslash is kept. With no backslash,
                    // LastIndexOf returns -1 and Substring(0) keeps the whole path.
                    index = dbFile.LastIndexOf("\\");
                    dbFileRef  = dbFile.Substring(index + 1);
                    index = logFile.LastIndexOf("\\");
                    logFileRef = logFile.Substring(index + 1);

                    // The target folder is given a trailing backslash so a file name can be
                    // appended directly. For example, C:\Backup becomes C:\Backup\.
                    if (_datapath.Length > 0 && _datapath[_datapath.Length - 1] != '\\')
                        _datapath += '\\';
                }
                catch
                {
                    throw new Exception("Invalid database and log name.");
                }

                string dbFileSrc = dbFile;
                dbFileDest = _datapath + dbFileRef;
                string logFileSrc = logFile;
                logFileDest = _datapath + logFileRef;

                // The comparison ignores case, as Windows paths do. Copying a file onto itself
                // would overwrite the live database file.
                if (dbFileSrc.ToLower() == dbFileDest.ToLower() || logFileSrc.ToLower() == logFileDest.ToLower())
                	throw new Exception("You cannot backup database into the current running database folder.");

                // Use COPY_FILE_RESTARTABLE instead of 0
                // Don't set COPY_FILE_NO_BUFFERING because we have non-sector aligned storage
                if (!Win32API.CopyFileEx(dbFileSrc, dbFileDest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero,
                    _cancel, 0x00000002))
                {
                    // A false return after a cancel is expected, so it is not reported as an
                    // error.
                    if(!_cancel)
                        throw new Exception(string.Format("Backup failed with error code {0}.",Win32API.GetLastError()));
                }
                else
                {
                    // The progress share switches to 80..100 percent before the log copy, so its
                    // progress continues from where the data file stopped.
                    _percentCompletedBeginOffset = 80;
                    _percentCompletedEndOffset = 100;
                    if (!Win32API.CopyFileEx(logFileSrc, logFileDest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero,
                        _cancel, 0x00000002))
                    {
                        if(!_cancel)
                            throw new Exception(string.Format("Backup failed with error code {0}.",Win32API.GetLastError()));
                    }
                }

            }
            catch (Exception ex)
            {   
                // Every thrown failure ends here, including the not-found, bad-name and
                // same-folder checks. Each one shows a warning box captioned with
                // Preferences.AppName and then raises a -1 event.
                MessageBox.Show("The database could not be backed up.\r\n\r\nReason:\r\n"+ ex.Message, Preferences.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                FireBackupProgressEvent(-1);
            }
            finally
            {
                // The flag is cleared before reattaching, so IsRunning can already report false
                // while AttachDB is still working.
                _isRunning = false;

                if (dbFile != string.Empty && logFile != string.Empty) // check if db is detached
                    Tools.AttachDB(_server, _dbname, dbFile, logFile);
            } // end try-catch-finally

        } // end (thread) function BackupThread

        private uint CopyProgressCallback(long fileSize, long bytesTsf, long streamSize, long streamBytesTsf, uint streamNumber, uint callReason, IntPtr sourceFile, IntPtr destFile, IntPtr data)
        {
            // Cancellation is checked before the call reason, so the copy stops at its next
            // callback whatever kind it is.
            if(_cancel)
                return Win32API.PROGRESS_CANCEL;

            Console.WriteLine("{0} {1}", fileSize, bytesTsf);
            switch(callReason)
            {
                // At the start of a stream, only the lower end is reported, for example 8000 when
                // the log copy begins.
                case Win32API.CALLBACK_STREAM_SWITCH:
                    FireBackupProgressEvent(_percentCompletedBeginOffset*100);
                    break;
                case Win32API.CALLBACK_CHUNK_FINISHED:
                    // Data file example with a share of 0..80: 50 of 200 bytes gives 0 +
                    // 80*50*100/200 = 2000, which is 20.00 percent. For the log file, the same
                    // fraction gives 8000 + 20*50*100/200 = 8500.
                    long percentCompleted = _percentCompletedBeginOffset*100 + 
                        (_percentCompletedEndOffset - _percentCompletedBeginOffset)*bytesTsf*100/fileSize;
                    FireBackupProgressEvent(percentCompleted);
                    break;
                default:
                    break;
            }
            return Win32API.PROGRESS_CONTINUE;
        }

        private void FireBackupProgressEvent(long percentCompleted)
        {
            if(BackupProgressEvent!=null)
                BackupProgressEvent(percentCompleted);
        }
	}
}
