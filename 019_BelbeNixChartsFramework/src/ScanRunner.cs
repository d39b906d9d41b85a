/*
 * Runs a list of scans in result windows, either a single scan or a batch in sequence. Run checks
 * every scan first. It then either starts the first scan directly or starts a background thread.
 * For each scan, that thread waits on an AutoResetEvent and then posts the scan to the UI thread
 * with the MDI form's BeginInvoke. When a window finishes, its ScanComplete handler unbinds the
 * window, keeps its securities and sets the event, so scans run strictly one after another. Merge
 * mode reruns one window over the previous results, and chain mode opens a window for each scan.
 */
using BelbeNix.BullCharts.Common;
using System.Windows.Forms;
using BelbeNix.BullScan;
using BelbeNix.Controls;
using BelbeNix.Collections;
using System;
using System.Threading;

namespace BelbeNix.ChartsFramework
{
	public class ScanRunner
	{
        ScanList _scanList;
        public ScanList List
        {
            get { return _scanList; }
            set { _scanList = value; }
        }

        BatchScanType _scanType;
        public BatchScanType ScanType
        {
            get { return _scanType; }
            set { _scanType = value; }
        }

        /// <summary>
        /// Set when the user cancels a scan. The batch thread checks it after each wait and stops
        /// before posting any more scans.
        /// </summary>
        bool _scanCancelled = false;
        public bool ScanCancelled { get { return _scanCancelled; } }
        /// <summary>
        /// The window whose scan ran last. ScanComplete unbinds its handlers, and StatusChanged
        /// numbers the status text only for this window.
        /// </summary>
        FormScanResults _frmPrecedingScan = null;
        /// <summary>
        /// Securities from the last completed scan. In merge mode they become the only symbol group
        /// of the next scan.
        /// </summary>
        SecurityList _secList;
        /// <summary>
        /// Starts unset for each batch, and each Set releases exactly one waiting pass of the batch
        /// loop.
        /// </summary>
        AutoResetEvent _scanEnable = null;
        FormMDI _sourceForm = null;
        public ScanRunner(FormMDI callFrom)
        {
            _sourceForm = callFrom;
        }

		public void Run()
        {
            // An empty list also throws ArgumentNullException, so callers must fill List before
            // calling Run.
            if (_scanList == null || _scanList.Count == 0)
                throw new ArgumentNullException("scan");

            string errorMessage;
            //验证每一个Scan
            foreach (Scan s in _scanList)
            {
                errorMessage = s.ValidateScan(AppRoot.Root.Parser);
                // The first scan that fails validation shows its message and ends the run, so no
                // scan starts unless every scan passes.
                if (errorMessage != null)
                {
                    MessageBox.Show(errorMessage,Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            if (_scanType == BatchScanType.None)
            {
                RunNormalScan();
            }
            else
            {
                RunBatchScan();
            }
		}
        /// <summary>
        /// Index of the running scan. It feeds the "[n/total]" status prefix and the last-scan test
        /// in ScanComplete.
        /// </summary>
        private int _currentScanID = 0;
        public event ProcessScanEventHandler _batchScan_NewScanEventHandler = null;

        private void RunNormalScan()
        {
            // Normal mode runs only the first scan in the list. Resetting the index lets the
            // last-scan test pass when the list holds a single scan.
            _currentScanID = 0;
            FormScanResults frmScanResults = GetFirstScanResultForm();
            frmScanResults.Scan = _scanList[0];
            frmScanResults.Select();

            BindEvents(frmScanResults);

            frmScanResults.RunScan();
            _frmPrecedingScan = frmScanResults;
        }

        private void RunBatchScan()
        {
            // Removing the handler before adding it keeps a single subscription across repeated
            // runs, because delegates compare equal by target and method.
            _batchScan_NewScanEventHandler -= new ProcessScanEventHandler(BatchScan_ProcessScanEventHandler);
            _batchScan_NewScanEventHandler += new ProcessScanEventHandler(BatchScan_ProcessScanEventHandler);

            if (_scanType == BatchScanType.MergeResults || _scanType == BatchScanType.ChainResults)
            {
                _frmPrecedingScan = null;
                _scanCancelled = false;

                // The event is set only after the thread starts. The thread's first WaitOne
                // therefore lets scan 0 through, and each later scan waits for ScanComplete.
                _scanEnable = new AutoResetEvent(false);
                Thread batchScan = new Thread(new ThreadStart(BatchScan));
                batchScan.Name = "BatchScanner";
                batchScan.IsBackground = true;
                batchScan.Start();

                _scanEnable.Set();
            }
        }

        void ScanForm_ScanComplete(object sender, ScanCompleteEventArgs e)
        {
            if (e.Reason == ScanCompleteReason.UserCancelled)
            {
                _scanCancelled = true;
            }

            // Merge mode binds the same window again for every scan, so without this unbind the
            // handlers would stack and fire more than once.
            UnBindEvents(_frmPrecedingScan);

            _secList = e.SecList;

            // Only the last scan's results go to SymbolManager. For example, with three scans this
            // happens when _currentScanID is 2.
            if (_currentScanID + 1 == _scanList.Count)
            {
                _sourceForm.SymbolManager.SetLastScanResults(e.SecList);    //将结果发送到SymbolManager对象，供窗体更新数据源
            }

            if (_scanEnable != null)
            {
                _scanEnable.Set();
            }
        }

        private void BatchScan()
        {
            for (int i = 0; i < _scanList.Count; i++)
            {
                // A cancelled scan still sets the event, so the loop wakes up and leaves at the
                // check below.
                _scanEnable.WaitOne();
                if (_scanCancelled)
                    break;

                _currentScanID = i;
                // BeginInvoke queues the handler on the form's UI thread and does not wait. The
                // index is set on this thread before the post.
                _sourceForm.BeginInvoke(_batchScan_NewScanEventHandler, this, new ProcessScanEventArgs(_scanList[i], true));
            }
        }

        /// <summary>
        /// 连续扫描的操作处理
        /// </summary>
        public void BatchScan_ProcessScanEventHandler(object sender, ProcessScanEventArgs e)
        {
            if (_scanType == BatchScanType.MergeResults) //如果是合并扫描结果，使用同一个扫描结果窗体
            {
                if (_frmPrecedingScan == null)  //如果是第一次扫描
                {
                    FormScanResults frmScanResults = GetFirstScanResultForm();
                    frmScanResults.Scan = e.scan;
                    frmScanResults.RunOnOpen = e.run;
                    _frmPrecedingScan = frmScanResults;             //现在前面的扫描是就本次扫描
                }
                else //不是第一次扫描
                {

                    // Later scans run on a clone whose symbol groups are replaced by one temporary
                    // group built from the preceding results. Each scan therefore narrows the
                    // securities the previous scan found.
                    _frmPrecedingScan.Scan = e.scan.Clone();        //克隆e 获得Scan       
                    _frmPrecedingScan.Scan.SymbolGroups = new SecurityGroupCollection();    //给Scan的symbolGroups成员初始化为SecurityGroupCollection即安全组集合
                    //为集合增加一个Group，为临时安全组，由之前我扫描的结果组成
                    _frmPrecedingScan.Scan.SymbolGroups.Add(new TemporaryGroup(_secList));
                }

                BindEvents(_frmPrecedingScan);
                _frmPrecedingScan.RunScan();
            }
            else
            {
                if (_scanType == BatchScanType.ChainResults)    //每个扫描使用各自的结果窗体
                {
                    FormScanResults frmScanResults;
                    if (e.scan == _scanList[0])                              //如果是第一个扫描
                    {
                        frmScanResults = GetFirstScanResultForm();
                        frmScanResults.Scan = e.scan;
                        frmScanResults.RunOnOpen = e.run;
                    }
                    else //另开一个
                    {
                        frmScanResults = new FormScanResults(AppRoot.Root);
                        _sourceForm.AddWindow(frmScanResults);
                        frmScanResults.Scan = e.scan;
                        frmScanResults.RunOnOpen = e.run;
                    }
                    _frmPrecedingScan = frmScanResults;
                    BindEvents(frmScanResults);
                    frmScanResults.RunScan();
                }
            }
        }


        void ScanForm_ScanProgressed(object sender, ProgressEventArgs e)
        {
            if (_sourceForm != null)
            {
                _sourceForm.UpdateProgress(e);
            }
        }

        void ScanForm_StatusChanged(object sender, EventArgs e)
        {
            // Numbering applies only to the active window in a batch of more than one scan. For
            // example, the second of three scans gets "Scan [2/3]" in front of its text.
            bool needSerial = _frmPrecedingScan == sender && _scanList.Count > 1
                && _scanType != BatchScanType.None;
            FormScanResults frmScanResults = (FormScanResults)sender;
            if (frmScanResults != null)
            {
                if (needSerial)  //如果是连续扫描
                {
                    frmScanResults.StatusText = string.Format("Scan [{0}/{1}]", _currentScanID + 1, _scanList.Count) + frmScanResults.StatusText;
                }
                _sourceForm.StatusTextChanged();
            }
        }

        private void BindEvents(FormScanResults scanForm)
        {
            scanForm.ScanComplete += new ScanCompleteEventHandler(ScanForm_ScanComplete);
            scanForm.ScanProgressed += new ScanProgressEventHandler(ScanForm_ScanProgressed);
            scanForm.StatusChanged += new EventHandler(ScanForm_StatusChanged);
        }

        private void UnBindEvents(FormScanResults scanForm)
        {
            scanForm.ScanComplete -= new ScanCompleteEventHandler(ScanForm_ScanComplete);
            scanForm.ScanProgressed -= new ScanProgressEventHandler(ScanForm_ScanProgressed);
            scanForm.StatusChanged -= new EventHandler(ScanForm_StatusChanged);
        }

        /// <summary>
        /// Reuses the selected scan window if there is one. Otherwise it creates a window and adds
        /// it to the MDI form.
        /// </summary>
        private FormScanResults GetFirstScanResultForm()
        {
            FormScanResults frmScanResults = AppRoot.Root.SelectedScanForm;
            if (frmScanResults == null)
            {
                frmScanResults = new FormScanResults(AppRoot.Root);
                _sourceForm.AddWindow(frmScanResults);
            }
            return frmScanResults;
        }
	}
}
