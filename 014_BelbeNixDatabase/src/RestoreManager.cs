/*
 * Restores a database from a data file and a log file on a background thread and reports progress
 * through RestoreProgressEvent. Restore checks that both source files exist and starts the worker.
 * The worker detaches any database of that name, copies both files into the target folder with
 * CopyFileEx, and attaches the copies unless cancelled. The progress callback and the cancel flag
 * work as in the backup path: the data file covers 0–80 of the range and the log file 80–100.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;


namespace BelbeNix.Database
{
    public class RestoreManager
    {
        /// <summary>
        /// Percent times 100 (0 to 10000), or -1 on cancel or failure.
        /// </summary>
        public delegate void RestoreProgress(long percentCompleted);

        public event RestoreProgress RestoreProgressEvent;

        Thread _th = null;

        string _server;
        string _dbname;
        /// <summary>
        /// Full paths of the source data file and source log file.
        /// </summary>
        string _dpath;
        string _lpath;
        /// <summary>
        /// Target folder; the worker appends a trailing backslash when one is missing.
        /// </summary>
        string _datapath;

        bool _cancel = false;
        bool _isRunning = false;

        long _percentCompletedBeginOffset = 0;
        long _percentCompletedEndOffset = 80;

        public void Restore(string server, string dbname, string dpath, string lpath, string datapath)
        {
            // A second restore throws while the previous worker thread is alive.
            if (null == _th || !_th.IsAlive)
            {
                _server = server;
                _dbname = dbname;
                _dpath = dpath;
                _lpath = lpath;

                // These checks run on the caller's thread, so a missing file throws to the caller
                // before any thread starts.
                if(!File.Exists(_dpath))
                    throw new Exception(string.Format("File {0} is not found.", _dpath));

                if(!File.Exists(_lpath))
                    throw new Exception(string.Format("File {0} is not found.", _lpath));

                _datapath = datapath;
                _isRunning = true;
                _cancel = false;
                _percentCompletedBeginOffset = 0;
                _percentCompletedEndOffset = 80;
                _th = new Thread(new ThreadStart(RestoreThread));
                _th.IsBackground = true;
                _th.Start();
            }
            else
            {
                throw new Exception("The previous RestoreThread is running.");
            }
        }

        public void CancelRestore()
        {
            // The flag stops the running copy at its next progress report; -1 is sent right away.
            _cancel = true;
            FireRestoreProgressEvent(-1);
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        private void RestoreThread()
        {
            int pos = -1;
            string dataFileName = string.Empty;
            string logFileName = string.Empty;
            
            // Silent detach outside the try: it fails quietly when no such database is attached,
            // and its result is ignored.
            Tools.DetachDB(_server, _dbname, true);

            try
            {
                try
                {
                    pos = _dpath.LastIndexOf("\\");
                    // pos = -1 when there is no backslash, so the whole string is kept as the file
                    // name.
                    dataFileName = _dpath.Substring(pos + 1);

                    pos = _lpath.LastIndexOf("\\");
                    logFileName = _lpath.Substring(pos + 1);

                    if (_datapath.Length > 0 && _datapath[_datapath.Length - 1] != '\\')
                        _datapath += '\\';
                }
                catch
                {
                    throw new Exception("Invalid database and log name.");
                }
                // copy file
                string source = _dpath;
                string dest = _datapath + dataFileName;

                string lsource = _lpath;
                string ldest = _datapath + logFileName;

                // Copying a file onto itself is refused; the comparison ignores case.
                if (source.ToLower() == dest.ToLower() || lsource.ToLower() == ldest.ToLower())
                    throw new Exception("Your restore folder cannot be the same location as the source folder of .MDF and .LDF.");

                if (!Win32API.CopyFileEx(source, dest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero, _cancel, Win32API.COPY_FILE_RESTARTABLE))
                {
                    if (!_cancel)
                        throw new Exception(string.Format("Restore failed with error code {0}.", Win32API.GetLastError()));
                }

                else
                {
                    // The data file copy finished, so the log file copy reports within 80–100.
                    _percentCompletedBeginOffset = 80;
                    _percentCompletedEndOffset = 100;
                    if (!Win32API.CopyFileEx(lsource, ldest, new Win32API.CopyProgressDelegate(CopyProgressCallback), IntPtr.Zero, _cancel, Win32API.COPY_FILE_RESTARTABLE))
                    {
                        if (!_cancel)
                            throw new Exception(string.Format("Restore failed with error code {0}.", Win32API.GetLastError()));
                    }
                }


                // Only the copied files in the target folder are attached, and only when the
                // restore was not cancelled.
                if (!_cancel)
                    Tools.AttachDB(_server, _dbname, dest, ldest);
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box from the worker thread, and listeners get
                // -1.
                MessageBox.Show("The database could not be restored.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                FireRestoreProgressEvent(-1);
            }
            finally
            {
                // Cleared on every exit, including failures, so IsRunning turns false.
                _isRunning = false;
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
                        FireRestoreProgressEvent(_percentCompletedBeginOffset * 100);
                        break;
                    }

                case Win32API.CALLBACK_CHUNK_FINISHED:
                    {
                        // Example: with the log file halfway done, 80 * 100 + 20 * 50 * 100 / 100
                        // = 9000, that is 90.00%.
                        long curPercentCompleted = _percentCompletedBeginOffset * 100 + (_percentCompletedEndOffset - _percentCompletedBeginOffset) * bytesTsf * 100 / fileSize;
                        FireRestoreProgressEvent(curPercentCompleted);
                        break;
                    }
            }
            return Win32API.PROGRESS_CONTINUE;
        }

        void FireRestoreProgressEvent(
            long percentCompleted)
        {
            if (null != RestoreProgressEvent)
                RestoreProgressEvent(percentCompleted);
        }
    }
}
