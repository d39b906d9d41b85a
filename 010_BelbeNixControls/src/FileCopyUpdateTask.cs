/*
 * Copies a list of files into one destination folder as a cancellable update task, reporting
 * progress and status through events. StartUpdate walks the source list and calls Copy for each
 * file. Copy asks the user how to handle a name clash, through ShowForm on the parent form's
 * thread, and then streams the file in 1 MiB blocks. CancelUpdate shares _cancelled, stream and
 * _currentFileCopying with the copy loop, so it can stop the loop and remove the partial
 * destination file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BelbeNix.Utils;
using Path = System.IO.Path;

namespace BelbeNix.Controls
{
    public class FileCopyUpdateTask : IUpdateTask
    {

        public int PercentComplete
        {
            get { return _percentComplete; }
        }
        public string StatusText
        {
            get { return _statusText; }
        }
        public string Report
        {
            get { return _report; }
        }

        public event EventHandler StatusChanged;
        public event EventHandler UpdateComplete;
        public event ExceptionEventHandler ExceptionThrown;

        private string[] _srcFiles;
        private string _desFolder;

        private string _currentFileCopying = "";
        private string _statusText = "";
        private int _percentComplete;
        private bool _cancelled;
        private Form _parent;
        private FileStream stream;

        /// <summary>
        /// -1 means ask on each clash, 1 replace all and 0 skip all; it is set only when the user
        /// ticks the checkbox, and StartUpdate does not reset it, so the choice lasts for the
        /// task's lifetime.
        /// </summary>
        int doThisToAllMode = -1;
        private string _report = "";

        public FileCopyUpdateTask(string[] srcFiles, string descFolder, Form parent)
        {
            _srcFiles = srcFiles;
            _desFolder = descFolder;
            _parent = parent;
        }

        public bool PerformStartupChecks()
        {
            return false;
        }
        public bool CanBeCancelled
        {
            get { return true; }
        }
        public bool CancelButWaitTilFinish
        {
            get { return false; }
        }
        public void StartUpdate()
        {
            try
            {
                _report = "";
                _percentComplete = 0;
                _cancelled = false;
                int totalfile = _srcFiles.Length;
                int i = 0;
                foreach(var file in _srcFiles)
                {
                    if (_cancelled)
                        break;
                    i++;
                    _statusText = "Copying " + Path.GetFileName(file) + " (" + i + " of " + totalfile + ")";
                    // The path is built by plain concatenation, so _desFolder must end with a
                    // directory separator for the files to land inside it.
                    _currentFileCopying = _desFolder + Path.GetFileName(file);
                    Copy(file, _currentFileCopying);
                }

                // UpdateComplete is raised only when the loop ran to the end; a cancelled run
                // raises neither event.
                if (!_cancelled)
                    OnUpdateComplete(null);
                
            }
            catch (Exception ex)
            {
                // Any failure ends the whole run here and is passed to ExceptionThrown instead of
                // propagating, including a locked source or an existing destination that could not
                // be deleted.
                ExceptionEventArgs ee = new ExceptionEventArgs(ex);
                if (ExceptionThrown != null)
                    ExceptionThrown(this, ee);
            }
        }
        public object ShowForm(Form f)
        {
            // From a worker thread, the call is marshalled to the parent's UI thread and the form
            // is shown modally there; the MethodInvoker drops ShowDialog's result, so callers read
            // the form's DialogResult instead.
            if (_parent.InvokeRequired)
            {
                return _parent.Invoke(new MethodInvoker(delegate {
                                                            ShowForm(f);
                                                        }));
            }
            else
                return f.ShowDialog(_parent);
        }
        
        private void Copy(string SourceFilePath, string DestFilePath)
        {
            byte[] buffer = new byte[1048576];

            // Stays false when the mode is 0, so the file is skipped without asking.
            bool result = false;
            if (System.IO.File.Exists(DestFilePath))
            {
                if (doThisToAllMode == -1)
                {

                    BelbeNixMessageBox wma = new BelbeNixMessageBox("Replace or Skip File", "The destination already has a file named\n" + Path.GetFileName(DestFilePath) + "\n\nDo you want to replace it?", MessageBoxIcon.Warning, MessageBoxButtons.YesNo, "Do this for all current items");
                    ShowForm(wma);

                    result = (wma.DialogResult == DialogResult.Yes);
                    if (wma.getCheckboxValue())
                    {
                        if (result)
                            doThisToAllMode = 1;
                        else
                            doThisToAllMode = 0;
                    }
                }
                else if (doThisToAllMode == 1)
                    result = true;
                if (result)
                {
                    try
                    {
                        // Delete failures are ignored; the CreateNew open below then throws
                        // because the file still exists.
                        System.IO.File.Delete(DestFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    _currentFileCopying = "";
                    return;
                }
            }

            using (FileStream source = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read))
            {
                long fileLength = source.Length;
                // Held in a field so CancelUpdate can close it from another thread.
                stream = new FileStream(DestFilePath, FileMode.CreateNew, FileAccess.Write);

                long totalBytes = 0;
                int currentBlockSize = 0;

                while ((currentBlockSize = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    totalBytes += currentBlockSize;
                    // For a 2.5 MiB file the blocks give 40, 80 and 100; an empty file never
                    // enters the loop, so there is no division by zero.
                    double percentage = totalBytes * 100.0 / fileLength;

                    stream.Write(buffer, 0, currentBlockSize);
                    // A CancelUpdate made at any time during this file stops it after the
                    // current block.
                    SetPerc((int)percentage);

                    if (_cancelled)
                        break;
                }
                stream.Close();
                stream.Dispose();
                _currentFileCopying = "";
            }
        }

        public void CancelUpdate()
        {
            _cancelled = true;
            if (File.Exists(_currentFileCopying))
            {
                try
                {
                    stream.Close();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                File.Delete(_currentFileCopying);
            }
        }

        protected void OnStatusChanged(EventArgs e)
        {
            if (StatusChanged != null)
                StatusChanged(this, e);
        }

        protected void OnUpdateComplete(EventArgs e)
        {
            // A single space marks a finished run, unlike the empty string set at the start.
            _report = " ";
            if (UpdateComplete != null)
                UpdateComplete(this, e);
        }

        private void SetPerc(int percentage)
        {
            _percentComplete = percentage;
            OnStatusChanged(EventArgs.Empty);
        }
    }
}
