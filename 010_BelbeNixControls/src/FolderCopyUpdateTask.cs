/*
 * Copies a source folder's contents into a destination folder as a cancellable update task.
 * StartUpdate first lets clearDesFolder ask the user to empty a non-empty destination. It then
 * copies the top-level files with copyFile and each subfolder with Copy, which copies that
 * subfolder's own files and hands each of its subfolders to the recursive DirectoryCopy. Progress
 * goes out through SetPerc and StatusChanged, and _cancelled is checked between folders rather
 * than between files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using BelbeNix.Common;
using BelbeNix.Utils;
using Path = System.IO.Path;

namespace BelbeNix.Controls
{
    public class FolderCopyUpdateTask : IUpdateTask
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

        private string _srcFolder;
        private string _desFolder;

        private string _currentFileCopying = "";
        private string _statusText = "";
        private int _percentComplete;
        private bool _cancelled;
        private Form _parent;
        private FileStream stream;

        int doThisToAllMode = -1;
        private string _report = "";

        public FolderCopyUpdateTask(string srcFolder, string descFolder, Form parent)
        {
            _srcFolder = srcFolder;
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
                // Report is a single space while the run proceeds and is set to empty when
                // clearing the destination is refused or fails, so a listener of UpdateComplete
                // can tell the two apart.
                _report = " ";
                _percentComplete = 0;
                _cancelled = false;

                //copy subfolders in assets

                string[] subFolders = Directory.GetDirectories(_srcFolder);

                // Counts subfolders only; top-level files are not part of the "i of n" status.
                int totalfile = subFolders.Length;
                int i = 0;

                // Copying starts only on an empty destination, so the non-overwriting copies below
                // meet no old files.
                if (clearDesFolder())
                {
                    copyFile(_srcFolder, _desFolder);
                    foreach (var subFolder in subFolders)
                    {
                        if (_cancelled)
                            break;
                        i++;
                        _statusText = "Copying " + Path.GetDirectoryName(subFolder) + " (" + i + " of " + totalfile + ")";
                        // Built by concatenation, so _desFolder must end with a separator; the
                        // same holds for the targets of copyFile.
                        _currentFileCopying = _desFolder + (new DirectoryInfo(subFolder).Name);
                        Directory.CreateDirectory(_currentFileCopying);
                        Copy(subFolder, _currentFileCopying);

                    }
                }
                else
                    _report = "";
                // Raised whether the run finished, was cancelled or was refused.
                OnUpdateComplete(null);
                
            }
            catch (Exception ex)
            {
                // A missing source or destination folder, or a file already present at a target,
                // ends the run here; UpdateComplete is then not raised.
                ExceptionEventArgs ee = new ExceptionEventArgs(ex);
                if (ExceptionThrown != null)
                    ExceptionThrown(this, ee);
            }
        }
        public void copyFile(string srcFolder, string desFolder)
        {
            // Copies only the files directly in srcFolder, not its subfolders; File.Copy does not
            // overwrite, so an existing target throws IOException.
            foreach (string file in Directory.GetFiles(srcFolder))
            {
                File.Copy(file, desFolder  + Path.GetFileName(file));
            }
        }
        
        public object ShowForm(Form f)
        {
            // From a worker thread the dialog is shown on the parent's UI thread; the
            // MethodInvoker drops ShowDialog's result, so callers read the form's DialogResult.
            if (_parent.InvokeRequired)
            {
                return _parent.Invoke(new MethodInvoker(delegate {
                                                            ShowForm(f);
                                                        }));
            }
            else
                return f.ShowDialog(_parent);
        }

        private bool clearDesFolder()
        {
            string[] subFolders = Directory.GetDirectories(_desFolder);
            string[] files  = Directory.GetFiles(_desFolder);

            // An empty destination needs no confirmation and counts as cleared.
            if (files.Length > 0 || subFolders.Length > 0)
            {
                BelbeNixMessageBox wma = new BelbeNixMessageBox("There are some files/subfolders in Destination folder", "All current files/subfolders will be removed from\n" + _desFolder + "\n\nDo you want to remove them all?", MessageBoxIcon.Warning, MessageBoxButtons.YesNo, "");
                ShowForm(wma);

                if (wma.DialogResult == DialogResult.Yes)
                {
                    try
                    {
                        foreach (var file in files)
                        {
                            File.Delete(file);
                        }
                        foreach (var folder in subFolders)
                        {
                            global::BelbeNix.Common.Utils.DeleteDirectory(folder);
                        }

                    }
                    catch (Exception)
                    {
                        // A failed delete leaves the destination partly cleared and stops the run
                        // before any copying.
                        return false;
                    }
                }
                else
                    return false;
            }

            return true;
        }

        private void Copy(string SourceFilePath, string DestFilePath)
        {
            //set percentage
            string filename = Path.GetDirectoryName(SourceFilePath);
            double i = 1;
            string[] subSubFolders;

            subSubFolders = Directory.GetDirectories(SourceFilePath);
            double totalfiles = subSubFolders.Length;
            // Progress runs over this subfolder's own subfolders and restarts for each one.
            // Because i starts at 1 and is raised before use, four subfolders report 50, 75, 100
            // and 100, the last capped from 125; with none, nothing is reported.
            double perc = i * 100 / totalfiles;
            // The separator is added here because DestFilePath is built without one.
            copyFile(SourceFilePath, DestFilePath + "\\");
            foreach (var subSubFolder in subSubFolders)
            {
                // Cancelling takes effect before the next subfolder; a DirectoryCopy that is
                // already running finishes.
                if (_cancelled)
                    return;
                i++;
                perc = i * 100 / totalfiles;
                if (perc > 100)
                    perc = 100;
                SetPerc((int)perc);
                DirectoryCopy(subSubFolder, DestFilePath + "\\" + (new DirectoryInfo(subSubFolder).Name), true);
            }
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new System.IO.DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = System.IO.Path.Combine(destDirName, file.Name);
                // With overwrite false, an existing file at the target throws IOException, which
                // ends the run through the catch in StartUpdate.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                // Every caller here passes true, so the whole tree below sourceDirName is copied
                // depth first.
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = System.IO.Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
        public void CancelUpdate()
        {
            // The flag is read between folders in StartUpdate and Copy, so a copy in progress ends
            // at the next folder boundary.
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
