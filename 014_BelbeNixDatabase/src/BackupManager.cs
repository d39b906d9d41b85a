/*
 * Copies a SQL Server database's data and log files to a folder on a background thread, reporting
 * progress through BackupProgressEvent. The worker looks up both file paths through Tools,
 * detaches the database, copies the data file and then the log file with CopyFileEx, and
 * reattaches the database from its original paths in its finally block. CopyProgressCallback turns
 * each copy's progress into one overall figure using the two offset fields, which are reset by
 * Backup and moved between the two copies. CancelBackup and the callback share the _cancel flag.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace BelbeNix.Database
{
    public class BackupManager
    {
        /// <summary>
        /// The value is the overall percent times 100 (0 to 10000); -1 is sent on cancel or
        /// failure.
        /// </summary>
        public delegate void BackupProgress(long percentCompleted);

        public event BackupProgress BackupProgressEvent;

        /// <summary>
        /// Worker thread; Backup starts a new one only when none exists or the last one has ended.
        /// </summary>
        Thread _th = null;

        string _server;
        string _dbname;        
        string _datapath;       

        /// <summary>
        /// Set by CancelBackup and read by CopyProgressCallback on each progress report, which then
        /// stops the copy.
        /// </summary>
        bool _cancel = false;
        bool _isRunning = false;

        /// <summary>
        /// Overall range covered by the file being copied: the data file maps to 0–80 and the log
        /// file to 80–100.
        /// </summary>
        long _percentCompletedBeginOffset = 0;
        long _percentCompletedEndOffset = 80;

        public void Backup(string server, string dbname, string datapath)
        {
            if (null == _th || !_th.IsAlive)
            {
                _server = server;
                _dbname = dbname;                
                _datapath = datapath;
                _isRunning = true;
                _cancel = false;
                // Reset here because the previous run's log copy left them at 80–100.
                _percentCompletedBeginOffset = 0;
                _percentCompletedEndOffset = 80;
                _th = new Thread(new ThreadStart(BackupThread));
                // A background thread does not keep the process alive when the application exits.
                _th.IsBackground = true;
                _th.Start();
            }
            else
            {
                throw new Exception("The previous BackupThread is running.");
            }
        }

        public void CancelBackup()
        {
            _cancel = true;
            // Listeners hear -1 at once on the caller's thread, before the copy itself notices the
            // flag.
            FireBackupProgressEvent(-1);
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }
        
        private void BackupThread()
        {
            // These stay empty until the lookup fills them, and the finally block reattaches only
            // when both are non-empty.
            string dpath = string.Empty;
            string lpath = string.Empty;
            
            try
            {
                // Returns false only when the query throws; with no matching rows it returns true
                // and leaves both paths empty.
                if (!Tools.GetCurrentDBLocation(_server, _dbname, out dpath, out lpath))
                    throw new Exception(string.Format("Database {0} is not found.", _dbname));
                
                // On a failed detach the early return still runs the finally block, so an attach
                // is still attempted with the found paths.
                if (!Tools.DetachDB(_server, _dbname, false))
                {
                    FireBackupProgressEvent(-1);
                    return;
                }

                string dataFileName = string.Empty;
                string logFileName = string.Empty;
                
                int pos = -1;
                try
                {
                    pos = -1;
                    // With no backslash pos is -1 and the whole path becomes the name, e.g.
                    // "C:\DB\SHOP_DATA.MDF" gives "SHOP_DATA.MDF".
                    pos = dpath.LastIndexOf("\\");
                    dataFileName = dpath.Substring(pos + 1);

                    pos = lpath.LastIndexOf("\\");
                    logFileName = lpath.Substring(pos + 1);

                    // Ensures the folder ends in a backslash so that plain concatenation forms a
                    // valid path.
                    if (_datapath.Length > 0 && _datapath[_datapath.Length - 1] != '\\')
                        _datapath += "\\";
                }
                catch
                {
                    throw new Exception("Invalid database and log name.");
                }

                string source = dpath;
                string dest = _datapath + dataFileName;

                string lsource = lpath;
                string ldest = _datapath + logFileName;

                // Paths are compared case-insensitively because the lookup returns them
                // upper-cased.
                if (source.ToLower() == dest.ToLower() || lsource.ToLower() == ldest.ToLower())
                    throw new Exception("You cannot backup database into the current running database folder.");

                // The log file is copied only after the data file copy succeeds; a failure caused
                // by cancelling is not shown as an error.
                if (!Win32API.CopyFileEx(source, dest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero, _cancel, Win32API.COPY_FILE_RESTARTABLE))
                {
                    if (!_cancel)
                        throw new Exception(string.Format("Backup failed with error code {0}.", Win32API.GetLastError()));
                }

                else
                {
                    // Moves progress into the 80–100 part of the range for the log file copy.
                    _percentCompletedBeginOffset = 80;
                    _percentCompletedEndOffset = 100;
                    if (!Win32API.CopyFileEx(lsource, ldest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero, _cancel, Win32API.COPY_FILE_RESTARTABLE))
                    {
                        if (!_cancel)
                            throw new Exception(string.Format("Backup failed with error code {0}.", Win32API.GetLastError()));
                    }
                }             
            }
            catch(Exception ex)
            {
                MessageBox.Show("The database could not be backed up.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                FireBackupProgressEvent(-1);
            }
            finally
            {
                // Reattaches from the original locations whether the copy succeeded, failed or was
                // cancelled.
                _isRunning = false;
                if (dpath != string.Empty && lpath != string.Empty)
                    Tools.AttachDB(_server, _dbname, dpath, lpath);
            }
        }

        uint CopyProgressCallback(long fileSize, long bytesTsf, long streamSize, long streamBytesTsf, uint streamNumber, uint callReason, IntPtr sourceFile, IntPtr destFile, IntPtr data)
        {
            if (_cancel)            
                return Win32API.PROGRESS_CANCEL;            

            Console.WriteLine(string.Format("{0} {1}", fileSize, bytesTsf));
            switch (callReason)
            {
                case Win32API.CALLBACK_STREAM_SWITCH:
                    {
                        FireBackupProgressEvent(_percentCompletedBeginOffset * 100);
                        break;
                    }

                case Win32API.CALLBACK_CHUNK_FINISHED:
                    {
                        // Example: while the data file copies (0 to 80), half done gives 0 + 80 *
                        // 50 * 100 / 100 = 4000, that is 40.00%; the log file starts from 8000.
                        long curPercentCompleted = _percentCompletedBeginOffset * 100 + (_percentCompletedEndOffset - _percentCompletedBeginOffset) * bytesTsf * 100 / fileSize;
                        FireBackupProgressEvent(curPercentCompleted);
                        break;
                    }
            }
            return Win32API.PROGRESS_CONTINUE;
        }

        void FireBackupProgressEvent(
            long percentCompleted)
        {
            // With no subscriber, progress is dropped.
            if (null != BackupProgressEvent)
                BackupProgressEvent(percentCompleted);
        }
    } 
}
