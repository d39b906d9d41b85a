/*
 * Hosts a scan-results grid (ScanResults) as an MDI child window that shows one Scan's matches or
 * rejects and drives a linked chart window. Grid events come into this form, which updates the
 * shared menu and toolbar state on the MDI parent, passes progress and completion on to its own
 * subscribers, and moves the linked FormChart and its scan-date line when the selected symbol
 * changes. A run goes through StartRunScan to a ScanRunner or the ScanManager, while RunScan
 * checks live-snapshot freshness, sets up the grid and starts it. A timer steps through rows to
 * page the linked chart, and the form also prints, saves or emails CSV results, and saves and
 * restores its scan name and linked-chart Guid through ScanInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.BullScan;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using System.Drawing.Printing;
using System.Collections.Generic;
using BelbeNix.Utils;
using DevComponents.DotNetBar;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.ChartsFramework;
using System.Runtime.Serialization;
using System.IO;
using System.Data.SQLite;
using BelbeNix.Data;
using System.Security.Principal;
using BelbeNix.BullSignal;
using System.Management.Instrumentation;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// The MDI parent queries and drives this form through IFormChild for menus, tab captions,
    /// saving, printing and window state; most of the interface members delegate to the embedded
    /// scanResults grid.
    /// </summary>
    public class FormScanResults : Form, IFormChild
    {
        #region IDE-defined forms and controls

        #region Private fields

        /// <summary>
        /// Identity of this window, exposed through the Guid property; each instance gets a new
        /// value unless the setter replaces it.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        /// <summary>
        /// Current scan. Assign it through the Scan setter so that the grid, the window title and
        /// the linked chart stay in step with it.
        /// </summary>
        private Scan _scan;
        private AppRoot _appRoot;
        /// <summary>
        /// Built from the grid's printing table each time the page count is computed and again at
        /// BeginPrint; during printing it also holds the current page number.
        /// </summary>
        private DataGridViewPrinter _gridPrinter;
        /// <summary>
        /// Created on first access to the PrintDocument property; UpdatePageCount reads its page
        /// and printer settings, so it must exist before that method runs.
        /// </summary>
        private PrintDocument _printDocument;
        private SaveFileDialog saveCsvDialog;
        /// <summary>
        /// When true, OnLoad enables startupTimer so that RunScan starts once the form has finished
        /// loading.
        /// </summary>
        private bool _runOnOpen = false;
        private string _tabName;
        private string _statusText;
        /// <summary>
        /// Symbol prefix from the last database lookup in scanResults_SymbolChanged; the date
        /// lookup runs only when a new symbol has a different prefix.
        /// </summary>
        private string previousPrefix = "";
        /// <summary>
        /// As-at time of the scan-date line, set when NewLinkedChart builds the line; symbol
        /// changes fall back to it or clamp against it.
        /// </summary>
        private DateTime _mainScanDate;
        /// <summary>
        /// Stays null until NewLinkedChart runs with Preferences.LinkedChartAsAtLine set; symbol
        /// changes move this line only when it exists.
        /// </summary>
        private BelbeNix.Charts.Widgets.VertLineWidget scanDateVertLine;
        private BelbeNix.BullScan.ScanResults scanResults;
        /// <summary>
        /// One-shot 10 ms timer that defers RunScan out of OnLoad; its tick handler disables it
        /// before running.
        /// </summary>
        private System.Windows.Forms.Timer startupTimer;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Drives row flipping: each tick selects the next grid row. It starts at 2000 ms and the
        /// Faster and Slower menu items rescale it.
        /// </summary>
        private System.Windows.Forms.Timer flipperTimer;
        #endregion

        #region Private References
        /// <summary>
        /// Chart window that follows the grid's selected security. Assign it through LinkedChart so
        /// that button states refresh when the link appears or disappears.
        /// </summary>
        private FormChart _linkedChart;
        /// <summary>
        /// Linked chart identity restored from saved ScanInfo; this form only exposes it through
        /// LinkedChartGuid and does not resolve it to a window.
        /// </summary>
        private Guid _linkedChartGuid = Guid.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Saved state of the window: the scan's name and the Guid of its linked chart. Serialize
        /// produces it and the saveData constructor consumes it, so the two must stay symmetric.
        /// </summary>
        [Serializable]
        public class ScanInfo : ISerializable
        {
            public string ScanName;
            public Guid LinkedChart = Guid.Empty;

            /// <summary>
            /// Used by Serialize, which fills the fields afterwards.
            /// </summary>
            public ScanInfo() { }

            /// <summary>
            /// Deserialization constructor; the shared Serialization helper fills the fields of the
            /// ScanInfo type from the info bag.
            /// </summary>
            protected ScanInfo(SerializationInfo info, StreamingContext context)
            {
                Serialization.DeSerialize(this, info, context, typeof(ScanInfo));
            }

            /// <summary>
            /// LinkDemand limits direct callers to code that holds the SerializationFormatter
            /// permission; the field copying is delegated to the same helper as deserialization,
            /// keyed by typeof(ScanInfo).
            /// </summary>
            [System.Security.Permissions.SecurityPermission(
                System.Security.Permissions.SecurityAction.LinkDemand,
                Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                Serialization.Serialize(this, info, context, typeof(ScanInfo));
            }
        }

        /// <summary>
        /// Restores a window from saved data, which may be a plain scan name string or a ScanInfo.
        /// Any other object, or null, leaves the form without a scan.
        /// </summary>
        public FormScanResults(AppRoot appRoot, Object saveData)
            : this(appRoot)
        {
            string scanName = null;
            if (saveData is string)
            {
                scanName = (string)saveData;
            }
            if (saveData is ScanInfo)
            {
                ScanInfo scanInfo = (ScanInfo)saveData;
                scanName = scanInfo.ScanName;
                // Only stored here; the linked chart is not reattached by this constructor.
                _linkedChartGuid = scanInfo.LinkedChart;
            }
            if (scanName != null)
            {
                // Matches by exact name and takes the first scan in ScanCollection.Scans that has
                // that name; the Scan setter then runs its full setup.
                foreach (Scan scan in ScanCollection.Scans)
                {
                    if (scan.Name == scanName)
                    {
                        Scan = scan;
                        break;
                    }
                }
                // The form still opens, without a scan, after the warning; later code that reads
                // Scan has to handle null.
                if (Scan == null)
                {
                    MessageBox.Show("Could not find the scan: " + scanName, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Base constructor that the saveData overload chains to; it builds the controls and wires
        /// the grid to the application's shared services before any scan is assigned.
        /// </summary>
        public FormScanResults(AppRoot appRoot)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // Shortcut keys are routed to scanResults_SysShortCutKeyPressed, which acts only while
            // the form floats outside the MDI parent.
            scanResults.SysShortCutKeyEventHandler+= new SystemShortCutKeyEventHandler(this.scanResults_SysShortCutKeyPressed);

            _appRoot = appRoot;

            // The grid gets the shared color list and BullScript parser here, before the Scan
            // setter passes it a scan.
            this.scanResults.colorList = _appRoot.ColorList;
            this.scanResults.Parser = _appRoot.Parser;

            // Static event: this subscription holds a reference to the form until Dispose removes
            // it, and a raised event can still reach a form that is already disposed.
            BelbeNix.BullScan.ScanExecuter.ScanRunningChanged += new EventHandler(ScanExecuter_ScanRunningChanged);

            Themes.ApplyThemes(this);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Calls base.OnLoad first so that Load handlers run, then optionally schedules the first
        /// run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Running through the timer lets the form finish showing before RunScan, which may
            // raise message boxes, begins.
            if (RunOnOpen)
            {
                startupTimer.Enabled = true;
            }
            // Resets the MDI parent's progress display when the window opens.
            _appRoot.FormMDI.UpdateProgress(new BelbeNix.BullScan.ProgressEventArgs(100, 0, 1, false));
        }

        /// <summary>
        /// Releases the designer components (both timers) and always removes the static
        /// ScanRunningChanged handler, whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A new delegate over the same target and method compares equal, so this removes the
            // subscription made in the constructor.
            ScanExecuter.ScanRunningChanged -= new EventHandler(ScanExecuter_ScanRunningChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: the grid fills the whole client area and all of its events
        /// are wired here, with MouseClick going to the handler named scanResults_MouseDown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormScanResults));
            this.saveCsvDialog = new System.Windows.Forms.SaveFileDialog();
            this.scanResults = new BelbeNix.BullScan.ScanResults();
            this.startupTimer = new System.Windows.Forms.Timer(this.components);
            this.flipperTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // saveCsvDialog
            // 
            this.saveCsvDialog.FileName = "doc1";
            this.saveCsvDialog.Filter = "CSV Report (*.csv)|*.csv|All Files (*.*)|*.*";
            // 
            // scanResults
            // 
            this.scanResults.BarsToLoad = 0;
            this.scanResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scanResults.MatchAllCriteria = false;
            this.scanResults.MaxRows = -1;
            this.scanResults.Name = "scanResults";
            this.scanResults.Size = new System.Drawing.Size(560, 437);
            this.scanResults.TabIndex = 1;
            this.scanResults.CancelFlipper += new System.EventHandler(this.scanResults_CancelFlipper);
            this.scanResults.KeyDownEx += new BelbeNix.BullScan.WCKeyDownEventHandler(this.scanResults_KeyDownEx);
            this.scanResults.ScanComplete += new BelbeNix.BullScan.ScanCompleteEventHandler(this.scanResults_ScanComplete);
            this.scanResults.LaunchLinkedWindow += new System.EventHandler(this.scanResults_LaunchLinkedWindow);
            this.scanResults.StatusChanged += new System.EventHandler(this.scanResults_StatusChanged);
            this.scanResults.ScanProgressed += new BelbeNix.BullScan.ScanProgressEventHandler(this.scanResults_ScanProgressed);
            this.scanResults.CellContextMenu += new BelbeNix.BullScan.CellContextMenuEventHandler(this.scanResults_CellContextMenu);
            this.scanResults.ShowContextMenu += new System.EventHandler(this.scanResults_ShowContextMenu);
            this.scanResults.SymbolChanged += new BelbeNix.BullScan.SymbolChangedEventHandler(this.scanResults_SymbolChanged);
            this.scanResults.SelectedTabChanged += new System.EventHandler(this.ScanResults_SelectedTabChanged);
            this.scanResults.MouseClick += new System.Windows.Forms.MouseEventHandler(this.scanResults_MouseDown);
            // 
            // startupTimer
            // 
            this.startupTimer.Interval = 10;
            this.startupTimer.Tick += new System.EventHandler(this.startupTimer_Tick);
            // 
            // flipperTimer
            // 
            this.flipperTimer.Interval = 2000;
            this.flipperTimer.Tick += new System.EventHandler(this.flipperTimer_Tick);
            // 
            // FormScanResults
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(560, 437);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.scanResults});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormScanResults";
            this.Text = "Scan Results";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handles keys that reach the form itself: Space toggles row flipping and a fixed set of
        /// letter, Delete and function keys goes to the grid. Every key still goes to
        /// base.OnKeyDown.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Space:
                    // Space toggles through the FlipperRunning setter, which may first create or
                    // lay out a linked chart.
                    this.FlipperRunning = !this.FlipperRunning;
                    break;
                case Keys.Delete:
                case Keys.C:
                case Keys.E:
                case Keys.G:
                case Keys.I:
                case Keys.N:
                case Keys.O:
                case Keys.P:
                case Keys.R:
                case Keys.S:
                case Keys.T:
                case Keys.X:
                case Keys.F1:
                case Keys.F3:
                case Keys.F4:
                case Keys.F6:
                case Keys.F7:
                case Keys.F8:
                case Keys.F9:
                case Keys.F11:
                case Keys.F12:
                    // These keys are handed to the grid's own key handling; the other keys are not
                    // forwarded.
                    if (scanResults != null)
                    {
                        scanResults.AcceptKeyDown(e);
                    }
                    break;
            }
            base.OnKeyDown(e);
        }
        #endregion

        #endregion
        
        #region IEntity

        /// <summary>
        /// Assigning a scan prepares it (BullScript info, default symbol group), pushes it to the
        /// grid and updates the title. Reassigning the current scan only rebuilds the linked chart.
        /// </summary>
        public Scan Scan
        {
            set
            {
                // Null is rejected, so once a scan is set the form never goes back to having none.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                // If we are setting the same scan then just rebuild the linked chart = used when a change to collections is applied
                if (value == _scan)
                {
                    if (_scan != null && this.LinkedChart != null)
                    {
                        if (Preferences.LinkedChartUsePeriod || Preferences.LinkedChartAddIndicators)
                        {
                            this.NewLinkedChart();
                        }
                    }
                    return;
                }
                // The scan is prepared with the application parser before the grid sees it.
                value.PopulateBullScriptInfo(_appRoot.Parser);
                // A scan without symbol groups gets a collection holding one DefaultGroup, so
                // later code can treat SymbolGroups as non-null.
                if (value.SymbolGroups == null)
                {
                    value.SymbolGroups = new SecurityGroupCollection();
                    value.SymbolGroups.Add(new DefaultGroup());
                }
                // The field is set before the grid and the title are updated, because
                // UpdateWindowTitle reads Scan.
                _scan = value;
                scanResults.Scan = value;
                UpdateWindowTitle();
                if (_scan != null && this.LinkedChart != null)
                {
                    if (Preferences.LinkedChartUsePeriod || Preferences.LinkedChartAddIndicators)
                    {
                        // Unlike reassigning the same scan, a different scan asks the user before
                        // the linked chart is replaced.
                        if (MessageBox.Show("This scan window is linked to a chart. Would you like to\r\nupdate the linked chart to reflect the new scan?", Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            this.NewLinkedChart();
                        }
                    }
                }
            }
            get
            {
                return _scan;
            }
        }
        /// <summary>
        /// Read in OnLoad only, so it must be set before the form loads to have any effect.
        /// </summary>
        public bool RunOnOpen
        {
            get
            {
                return _runOnOpen;
            }
            set
            {
                _runOnOpen = value;
            }
        }
        #endregion

        #region IScanWindow (Client methods)

        /// <summary>
        /// True while the grid shows the rejected securities instead of the matches.
        /// </summary>
        public bool ViewReject
        {
            get
            {
                return scanResults.ViewRejects;
            }
        }
        public bool GridHasResult
        {
            get
            {
                return scanResults.GridHasResult;
            }
        }
        public bool CanSelectAll
        {
            get
            {
                // Select All applies only to the matches view and only when the grid holds
                // results.
                return this.GridHasResult && !scanResults.ViewRejects;
            }
        }
        public bool SelectedRowsOnly
        {
            get
            {
                // True only when more than one row is selected: with one row selected, exports and
                // watch-list creation use every row; with three selected they use those three.
                return this.scanResults.ResultGridSelectedRowCount > 1;
            }
        }
        public bool IsScanning
        {
            get
            {
                // The null check covers calls made before InitializeComponent has created the
                // grid.
                return scanResults != null && scanResults.IsScanning;
            }
        }

        #endregion
        
        #region IFormChild
       
        /// <summary>
        /// Raised with this form as sender after the grid finishes, once the menu states have been
        /// refreshed.
        /// </summary>
        public event ScanCompleteEventHandler ScanComplete;
        /// <summary>
        /// Passed on with the grid's original sender, not this form.
        /// </summary>
        public event ScanProgressEventHandler ScanProgressed;
        public event EventHandler StatusChanged;

        /// <summary>
        /// A scan window has no single security of its own, so HasSymbol is false, Security returns
        /// null and its setter ignores the value.
        /// </summary>
        public bool HasSymbol
        {
            get
            {
                return false;
            }
        }
        public Security Security
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public string TabName
        {
            get
            {
                // Without a custom name the tab uses the "$report" token, which FormatTabName
                // expands to the scan's name.
                if (_tabName != null)
                {
                    return _tabName;
                }
                return "$report";
            }
            set
            {
                _tabName = value;
            }
        }
        /// <summary>
        /// Expands the "$report" and "$period" tokens in a tab caption. Without a scan, the name is
        /// "Scan Results" and the period is empty.
        /// </summary>
        public string FormatTabName(string tabName)
        {
            String period = "";
            String name = "Scan Results";
            if (Scan != null)
            {
                period = PeriodInfo.ToString(Scan.Period, "t");
                // Names of up to 11 characters are used as they are; longer ones keep their first
                // 10 characters plus "...", so "Breakout Volume Scan" becomes "Breakout V...".
                name = Scan.Name.Length < 12 ? Scan.Name : Scan.Name.Substring(0, 10) + "...";
            }
            return tabName.Replace("$report", name).Replace("$period", period);
        }

        public string TabNameFormatters
        {
            get
            {
                // One line per token, each written as the token, a tab and its description; the
                // two lines are joined by CRLF.
                return "$report\tScan Report Name\r\n" + "$period\tScan Period";
            }
        }
        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
            }
        }
        /// <summary>
        /// Database updates need no action in this window.
        /// </summary>
        public void DatabaseUpdated()
        {
        }
        /// <summary>
        /// Returns the state that the saveData constructor reads back, or null when there is
        /// nothing to restore: no scan, or a scan without a name and no linked chart.
        /// </summary>
        public object Serialize()
        {
            if (Scan == null || (Scan.Name == null && _linkedChart == null))
            {
                return null;
            }
            ScanInfo scanInfo = new ScanInfo();
            // The state holds the scan's name only, not the scan itself; on restore the name must
            // still match a scan in ScanCollection.Scans.
            if (Scan != null)
            {
                scanInfo.ScanName = Scan.Name;
            }
            if (this.LinkedChart != null)
            {
                scanInfo.LinkedChart = this.LinkedChart.Guid;
            }
            return scanInfo;
        }

        /// <summary>
        /// Server up and down notifications need no action in this window.
        /// </summary>
        public void ServerUp()
        {
        }
        public void ServerDown()
        {
        }
        /// <summary>
        /// Results are never flagged as unsaved and closing never prompts: PromptSaveForClose
        /// always returns OK and SuppressPromptSave has nothing to suppress.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return false;
            }
        }
        public bool CanSave
        {
            get
            {
                return true;
            }
        }
        public DialogResult PromptSaveForClose(bool ask)
        {
            return DialogResult.OK;
        }
        public void SuppressPromptSave()
        {
        }

        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Window placement kept for the MDI parent; it starts as WindowStateInfo.Empty.
        /// </summary>
        private WindowStateInfo _oldWindowStateInfo = WindowStateInfo.Empty;
        public WindowStateInfo OldWindowStateInfo
        {
            get
            {
                return _oldWindowStateInfo;
            }
            set
            {
                _oldWindowStateInfo = value;
            }
        }
        /// <summary>
        /// Chart-sync flag for the MDI parent, true by default; this form only stores it.
        /// </summary>
        private bool _allChartSync = true;

        public bool AllChartSync
        {
            get
            {
                return _allChartSync;
            }
            set
            {
                _allChartSync = value;
            }
        }

        /// <summary>
        /// The progress bar follows only this window's own scan, not ScanExecuter.ScanRunning.
        /// </summary>
        public bool ShowProgressBar
        {
            get
            {
                return scanResults.IsScanning;
            }
        }
        #endregion

        #region  Title Bar
        /// <summary>
        /// Optional callback that WndProc invokes when the caption bar is clicked; null means no
        /// action.
        /// </summary>
        private EventHandler _titleBarClicked;
        public EventHandler TitleBarClicked
        {
            get { return _titleBarClicked; }
            set { _titleBarClicked = value; }
        }
        // Allows different actions on different child windows on clicking the titlebar.
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The message is handled normally first, so caption dragging and button behaviour are
            // unchanged before the callback runs.
            base.WndProc(ref m);
            if (m.Msg == 0x0A1) // Caption Clicked
            {
                // WParam holds the hit-test code; clicks on the caption, system menu, minimize or
                // maximize areas raise the callback, while other areas, such as the close button,
                // do not.
                switch (m.WParam.ToInt32())
                {
                    case 0x0002: // HTCAPTION
                    case 0x0008: // HTMINBUTTON
                    case 0x0003: // HTSYSMENU
                    case 0x0009: // HTMAXBUTTON
                        if (_titleBarClicked != null)
                        {
                            _titleBarClicked(this, EventArgs.Empty);
                        }
                        break;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// If the MDI parent is using this window as the anchor of the linked-scan layout, the
        /// layout is cleared so that it does not arrange around a closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_appRoot.FormMDI != null && _appRoot.FormMDI.ScanLayoutWindow == this)
            {
                _appRoot.FormMDI.MdiLayout = LayoutMethod.None;
            }
            base.OnClosed(e);
        }
        #endregion

        #region Printing

        /// <summary>
        /// Created lazily with its print handlers attached. The page range is recomputed on every
        /// access because the grid's results may have changed since the last print.
        /// </summary>
        public PrintDocument PrintDocument
        {
            get
            {
                if (_printDocument == null)
                {
                    _printDocument = new PrintDocument();
                    _printDocument.BeginPrint += new PrintEventHandler(printDocument_BeginPrint);
                    _printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
                    // Gives the new document the current window title as its DocumentName.
                    this.UpdateWindowTitle();
                }
                UpdatePageCount();
                return _printDocument;
            }
        }
        /// <summary>
        /// Works out how many pages the grid needs in the printable area and clamps the printer's
        /// page range to that count. Throws when the grid has no printing table.
        /// </summary>
        private void UpdatePageCount()
        {
            DataTable reportTable = scanResults.PrintingDataTable;
            if (reportTable == null)
            {
                throw new ApplicationException("Data table is null");
            }
            _gridPrinter = new DataGridViewPrinter(reportTable, scanResults.PrintingDataGrid);
            int headerHeight = 0;
            using (Font headerFont = new Font("Arial", 12, FontStyle.Bold))
            {
                using (Font dataFont = new Font("Arial", 8))
                {
                    // With a 12 pt header font and an 8 pt data font this gives ceil(14.4 + 8) =
                    // 23, which is taken from the usable height.
                    headerHeight = (int)Math.Ceiling((headerFont.SizeInPoints * 1.2) + (dataFont.SizeInPoints));
                }
            }
            // Set up page size
            Rectangle size = _printDocument.DefaultPageSettings.Bounds;
            Margins margins = _printDocument.DefaultPageSettings.Margins;
            // Usable area: the page bounds minus the four margins, with the header allowance also
            // taken off the height.
            size = new Rectangle(size.Left + margins.Left, size.Top + margins.Top, size.Width - margins.Left - margins.Right, size.Height - margins.Top - margins.Bottom - headerHeight);
            int numPages = _gridPrinter.PageCount(size);
            PrinterSettings printerSettings = _printDocument.PrinterSettings;
            printerSettings.MinimumPage = 1;
            printerSettings.MaximumPage = numPages;
            // A user-chosen range keeps its start and only has its end cut back to the page count;
            // otherwise the whole document, 1 to numPages, is printed.
            if (printerSettings.PrintRange == PrintRange.SomePages)
            {
                printerSettings.ToPage = Math.Min(printerSettings.ToPage, numPages);
            }
            else
            {
                printerSettings.FromPage = 1;
                printerSettings.ToPage = numPages;
            }
        }

        /// <summary>
        /// Starts a fresh grid printer for each print job, so page numbering restarts; for a page
        /// range, printing begins at FromPage.
        /// </summary>
        private void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            DataTable reportTable = scanResults.PrintingDataTable;
            if (reportTable == null)
            {
                throw new ApplicationException("Data table is null");
            }
            _gridPrinter = new DataGridViewPrinter(reportTable, scanResults.PrintingDataGrid);
            if (_printDocument.PrinterSettings.PrintRange == PrintRange.SomePages)
            {
                _gridPrinter.PageNumber = _printDocument.PrinterSettings.FromPage;
            }
        }

        /// <summary>
        /// Text drawn right-aligned in the footer of every printed page.
        /// </summary>
        public static string BullScanCopyright = "© BullScan www.scanvendor.example";

        /// <summary>
        /// Draws one page: grid rows in the area between the title band and the footer line, then
        /// the title, the page counter, the scan date and the footer text. Does nothing when there
        /// is no scan.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (Scan == null)
            {
                return;
            }
            Graphics graphics = e.Graphics;
            using (Font headerFont = new Font("Arial", 12, FontStyle.Bold))
            {
                using (Font footerFont = new Font("Arial", 10))
                {
                    using (Font dataFont = new Font("Arial", 8))
                    {
                        int headerHeight = (int)Math.Ceiling(graphics.MeasureString("Z", headerFont).Height);
                        int dataHeight = (int)Math.Ceiling(graphics.MeasureString("Z", dataFont).Height);
                        // The title band is 1.2 title-line heights and the footer takes one
                        // data-line height; the grid gets the rest of the margin area.
                        Rectangle printingArea = new Rectangle(e.MarginBounds.Left, (int)(e.MarginBounds.Top + (headerHeight * 1.2)), e.MarginBounds.Width, (int)(e.MarginBounds.Height - (headerHeight * 1.2) - dataHeight));
                        // The grid printer reports whether rows remain; a page range can still end
                        // the job early below.
                        e.HasMorePages = _gridPrinter.PaintPage(e, printingArea);
                        int footerY = e.MarginBounds.Bottom - dataHeight;
                        StringFormat rightJustify = new StringFormat();
                        rightJustify.Alignment = StringAlignment.Far;
                        string rejects = "";
                        if (scanResults.ViewRejects)
                        {
                            rejects = " (Rejects)";
                        }

                        graphics.DrawString(Scan.Name + rejects, headerFont, Brushes.Black, e.MarginBounds.Location);
                        // The total is computed from the same printing area, so it agrees with the
                        // pages PaintPage produces.
                        graphics.DrawString(String.Format("Page {0} of {1}", _gridPrinter.PageNumber, _gridPrinter.PageCount(printingArea)),
                            dataFont,
                            Brushes.Black,
                            e.MarginBounds.Left,
                            footerY);
                        graphics.DrawString("Scan for " + this.scanResults.ScanDate.ToString("d"), footerFont, Brushes.Black, e.MarginBounds.Right, e.MarginBounds.Top, rightJustify);
                        graphics.DrawString(BullScanCopyright, dataFont, Brushes.Black, e.MarginBounds.Right, footerY, rightJustify);
                    }
                }
            }
            // The page number moves on after drawing, so the footer shows the number of the page
            // just drawn.
            _gridPrinter.PageNumber++;
            // With a range such as pages 2 to 3, printing stops once the counter passes 3, even if
            // more rows remain.
            if (_printDocument.PrinterSettings.PrintRange == PrintRange.SomePages
                && _gridPrinter.PageNumber > _printDocument.PrinterSettings.ToPage)
            {
                e.HasMorePages = false;
            }
        }
        #endregion

        /// <summary>
        /// Handles a menu, toolbar or context-menu command addressed to this window. Context
        /// variants are first reduced to the base name, so both run the same code.
        /// </summary>
        public void ItemClick(string itemName, Object item)
        {
            FormMDI parent = _appRoot.FormMDI;
            // If its a context menu item then remove "Context" from the name
            if (itemName.IndexOf("Context") > -1)
            {
                // Everything from "Context" onward is dropped: "GlobalCopyContext" becomes
                // "GlobalCopy".
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }
            // Watch-list and color entries are matched by prefix, because their names vary per
            // list or color, and they are handled before the fixed names in the switch.
            if (itemName.StartsWith("WatchList") && item is ButtonItem)
            {
                AddToWatchList_ItemClick((ButtonItem)item);
                return;
            }
            if (itemName.StartsWith("Color") && item is ButtonItem)
            {
                ApplyColor((ButtonItem)item);
                return;
            }
            switch (itemName)
            {
                // Format Menu
                case "GlobalSaveAsCSV":
                    PromptSaveAsCSV();
                    break;
                case "FormPrint":
                    Printing.PromptPrint(this, true);
                    break;
                case "FormPrintPreview":
                    Printing.PromptPrintPreview(this);
                    break;
                case "FormPageSetup":
                    Printing.PromptPageSetup(this);
                    break;
                case "GlobalSelectAll":
                    if (!scanResults.ViewRejects)
                    {
                        scanResults.SelectAll();
                    }
                    break;
                case "GlobalCreateAsWatchList":
                    // In the rejects view the watch list is built from the rejected securities and
                    // its name gets " (Rejects)"; in either view only the selected rows are used
                    // when more than one row is selected.
                    if (CanSelectAll || ViewReject)
                    {
                        if (ViewReject)
                        {
                            WatchListGroup.CreateAsWatchList(scanResults.GetRejectsSecurities(SelectedRowsOnly),
                                Scan.Name + " (Rejects)", _appRoot);
                        }
                        else
                        {
                            WatchListGroup.CreateAsWatchList(scanResults.GetSecurities(SelectedRowsOnly), 
                                                             Scan.Name, _appRoot);
                        }
                    }
                    break;
                case "GlobalCopy":
                    scanResults.CopyToClipBoard(true);
                    break;
                case "GlobalCopySymbols":
                    scanResults.CopySymbolsToClipboard(true);
                    break;
                // Scan Menu
                case "ScanEmailScan":
                    ScanManager.EmailScan(Scan);
                    break;
                case "ScanEmailResults":
                    EmailScanResults();
                    break;
                case "ScanStart":
                    this.StartRunScan();
                    break;
                case "ScanCancel":
                    scanResults.CancelScan();
                    this.UpdateButtonStates();
                    break;
                case "ScanProperties":
                    ShowScanProps(FormScanProps.Tab.Criteria);
                    break;
                case "ScanMatchAll":
                    // The MDI parent toggles the button and returns its new checked state, which
                    // the grid then uses.
                    bool value = _appRoot.FormMDI.ToggleButton("ScanMatchAll");
                    this.scanResults.MatchAllCriteria = value;
                    break;
                case "ScanNewLinkedChart":
                    NewLinkedChart();
                    break;
                case "ScanFlipResultsFaster":
                    // The interval shrinks by a quarter in integer steps only while it is above
                    // 300 ms: from 2000 it goes 1500, 1125, 843, 632, 474, 355, 266 and then
                    // stops.
                    if (flipperTimer.Interval > 300)
                    {
                        flipperTimer.Interval = flipperTimer.Interval * 3 / 4;
                    }
                    break;
                case "ScanFlipResultsSlower":
                    // Slower has no upper limit: 2000 becomes 2666, then 3554.
                    flipperTimer.Interval = flipperTimer.Interval * 4 / 3;
                    break;
                case "ScanFlipResults":
                    this.FlipperRunning = !this.FlipperRunning;
                    // Focus goes back to this window so that Space and the arrow keys keep
                    // reaching the flipper.
                    this._appRoot.FormMDI.ActiveControl = this;
                    break;
                case "ScanClearLinkedChart":
                    this.LinkedChart = null;
                    break;
                case "ScanSelectLinkedChart":
                    using (FormSelectLinkedChart dialog = new FormSelectLinkedChart(_appRoot, this.LinkedChart))
                    {
                        dialog.ShowDialog(_appRoot.FormMDI);
                        if (dialog.DialogResult == DialogResult.OK)
                        {
                            FormChart newLinkedChart = dialog.SelectedChart;
                            // Any other scan window that is linked to the chosen chart is unlinked
                            // first, so choosing a chart here never leaves it linked to two scan
                            // windows.
                            foreach (Form f in _appRoot.FormMDI.MdiChildrenEx)
                            {
                                if (f is FormScanResults && f != this && ((FormScanResults)f).LinkedChart == newLinkedChart)
                                {
                                    ((FormScanResults)f).LinkedChart = null;
                                }
                            }
                            this.LinkedChart = dialog.SelectedChart;
                            if (this.LinkedChart != null)
                            {
                                // The new chart jumps to the grid's current security right away
                                // instead of waiting for the next selection change.
                                Security security = this.scanResults.SelectAndGetSecurity();
                                if (security != null)
                                {
                                    this.LinkedChart.Security = security;
                                }
                            }
                        }
                    }
                    break;
                case "GlobalFloatWindow":
                    // Toggles floating: a docked window leaves the MDI parent and a floating one
                    // rejoins it.
                    MdiParent = MdiParent == null ? _appRoot.FormMDI : null;
                    break;
                case "GlobalSortByColor":
                    this.scanResults.SortBySecurity();
                    break;
                case "GlobalSortBySymbol" :
                    scanResults.SortByColumns("Symbol");
                    break ;
                case "GlobalSortByName" :
                    scanResults.SortByColumns("Name");
                    break ;
            }
        }
        /// <summary>
        /// Tells the MDI parent which menu items belong to this window: every item named with a
        /// "Scan" prefix plus the fixed list below. Everything else is hidden.
        /// </summary>
        public bool CanSeeItem(string itemName, object item)
        {
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }
            if (itemName.IndexOf("buttonItem") > -1 && item is ButtonItem)
            {
                // Generic designer names are replaced by the item's GlobalName, so the checks
                // below run against the command's real name.
                itemName = ((ButtonItem)item).GlobalName;
            }
            // This prefix test runs before the switch, so every Scan-prefixed command is visible
            // regardless of the list below.
            if (itemName.StartsWith("Scan"))
            {
                return true;
            }
            switch (itemName)
            {
                // Context of Menus that are committed
                case "FormMenuEdit":
                case "FormExport":
                    // Format Menu
                case "GlobalSaveAsCSV":
                case "FormPrint":
                case "FormPrintPreview":
                case "FormPageSetup":
                case "GlobalSelectAll":
                case "GlobalCopy":
                case "GlobalCopySymbols":
                case "GlobalCreateAsWatchList":
                    return true;
            }
            return false;
        }
        public void UpdateButtonStates()
        {
            // Note - we must make the decision about the main buttons based on
            // whether this scan is active, not the multiselect criteria, because
            // otherwise the whole Scan menu flickers maddeningly whenever the 
            // grid selection changes.  Hence, we call UpdateMultiSelectRelatedStates
            // later on.
            if (_appRoot.FormMDI.ActiveScanForm != this)
            {
                return;
            }
            bool showReject = this.scanResults.ViewRejects;
            bool hasResult = this.scanResults.GridHasResult;
            // A scan running in any window counts, so a run elsewhere disables export and the
            // Start button here too.
            bool isScanning = this.scanResults.IsScanning || ScanExecuter.ScanRunning;
            _appRoot.FormMDI.SetItemVisible("GlobalCopySymbols", true);
            _appRoot.FormMDI.SetItemVisible("GlobalCreateAsWatchList", true);
            _appRoot.FormMDI.SetItemVisible("GlobalCopySymbols", true);

            _appRoot.FormMDI.SetItemEnabled("GlobalSaveAsCSV", !isScanning);
            _appRoot.FormMDI.SetItemEnabled("FormPrintPreview", !isScanning);
            _appRoot.FormMDI.SetItemEnabled("FormPageSetup", !isScanning);
            _appRoot.FormMDI.SetItemEnabled("FormPrint", !isScanning);
            _appRoot.FormMDI.SetItemEnabled("GlobalSelectAll", true);
            _appRoot.FormMDI.SetItemEnabled("GlobalCopy", hasResult);
            _appRoot.FormMDI.SetItemEnabled("GlobalCopySymbols", !isScanning & hasResult);
            _appRoot.FormMDI.SetItemEnabled("FormExportScan", !isScanning & hasResult);
            _appRoot.FormMDI.SetItemEnabled("GlobalCreateAsWatchList", !isScanning & hasResult);
            _appRoot.FormMDI.SetItemEnabled("GlobalPopupAddToWatchList", hasResult && !showReject);

            _appRoot.FormMDI.SetItemEnabled("ScanStart", _appRoot.ScanManager.CanRunScan && !isScanning);
            _appRoot.FormMDI.SetItemEnabled("ScanSaveResults", !isScanning);
            // Cancel follows only this window's own scan, so a run started elsewhere cannot be
            // cancelled from here.
            _appRoot.FormMDI.SetItemEnabled("ScanCancel", scanResults.IsScanning);
            UpdateMultiSelectRelatedStates();
        }
        /// <summary>
        /// Recomputes the items that depend on how many rows are selected. Linked-chart actions
        /// need a single selected row, the matches view and no scan running. Only the active scan
        /// form changes them.
        /// </summary>
        public void UpdateMultiSelectRelatedStates()
        {
            if (_appRoot.FormMDI.ActiveScanForm != this)
            {
                return;
            }
            bool showReject = this.scanResults.ViewRejects;
            bool hasResult = this.scanResults.GridHasResult;
            bool isScanning = this.scanResults.IsScanning || ScanExecuter.ScanRunning;
            bool multi = this.scanResults.ResultGridSelectedRowCount > 1;
            // Creating or choosing a linked chart also requires at least one row in the grid.
            _appRoot.FormMDI.SetItemEnabled("ScanNewLinkedChart", !isScanning && !showReject && !multi && this.scanResults.RowCount > 0);
            _appRoot.FormMDI.SetItemEnabled("ScanSelectLinkedChart", !isScanning && !showReject && !multi && this.scanResults.RowCount > 0);
            _appRoot.FormMDI.SetItemEnabled("ScanClearLinkedChart", this.LinkedChart != null && !showReject && !multi);
            this.UpdateScanFlipButtonStates();
        }
        /// <summary>
        /// Row flipping is available only in the matches view with results, one row at most
        /// selected and no scan running; Faster and Slower are enabled only while the flipper is
        /// running.
        /// </summary>
        private void UpdateScanFlipButtonStates()
        {
            if (!this.scanResults.ViewRejects)
            {
                bool isScanning = this.scanResults.IsScanning || ScanExecuter.ScanRunning;
                bool hasResult = this.scanResults.GridHasResult;
                bool multi = this.scanResults.ResultGridSelectedRowCount > 1;
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResults", !isScanning & hasResult & !multi);
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResultsFaster", this.FlipperRunning);
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResultsSlower", this.FlipperRunning);
                _appRoot.FormMDI.SetItemChecked("ScanFlipResults", this.FlipperRunning);
            }
            else
            {
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResults", false);
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResultsFaster", false);
                _appRoot.FormMDI.SetItemEnabled("ScanFlipResultsSlower", false);
                _appRoot.FormMDI.SetItemChecked("ScanFlipResults", false);
            }
        }

        #region ScanResults Events
        /// <summary>
        /// Copies the grid's status into StatusText before raising StatusChanged, so handlers read
        /// the new text.
        /// </summary>
        private void scanResults_StatusChanged(object sender, EventArgs e)
        {
            _statusText = scanResults.Status;
            if (StatusChanged != null)
            {
                StatusChanged(this, e);
            }
        }
        private void scanResults_ScanProgressed(object sender, BelbeNix.BullScan.ProgressEventArgs e)
        {
            if (ScanProgressed != null)
            {
                ScanProgressed(sender, e);
            }
        }
        private void scanResults_ScanComplete(object sender, BelbeNix.BullScan.ScanCompleteEventArgs e)
        {
            // Button states refresh before listeners are told, and the automatic export runs last,
            // so an export error message appears after the completion handlers.
            this.UpdateButtonStates();
            if (ScanComplete != null)
            {
                ScanComplete(this, e);
            }
            if (Preferences.AutoExportScanResult)
            {
                AutoExportScanResult();
            }
        }

        /// <summary>
        /// Before a new export is written, the existing file name.fileType is copied to
        /// name_dt_&lt;last write time as yyyyMMddHHmmss&gt;.fileType and then deleted. The copy is
        /// skipped if that archive already exists.
        /// </summary>
        private void archiveExportFile(string folderPath, string name, string fileType)
        {
            if (File.Exists(folderPath + name + "." + fileType))
            {
                FileInfo fileInfo = new FileInfo(folderPath + name + "." + fileType);
                string dateTime = fileInfo.LastWriteTime.ToString("yyyyMMddHHmmss");
                if (!File.Exists(folderPath + name + "_dt_" + dateTime + "." + fileType))
                {
                    File.Copy(folderPath + name + "." + fileType,
                        folderPath + name + "_dt_" + dateTime + "." + fileType);
                }
                fileInfo.Delete();
            }
            // Keeps the number of archives bounded: when more than ten match, the first path
            // returned is deleted, one file per call.
            String[] arrFileNameList = Directory.GetFiles(folderPath, name + "_dt_*." + fileType);
            if (arrFileNameList.Length > 10)
                File.Delete(arrFileNameList[0]);
        }

        /// <summary>
        /// Writes the finished results to a CSV file in an export folder beside the application,
        /// named after the scan, archiving any earlier export first. Failures only show a message
        /// box.
        /// </summary>
        private void AutoExportScanResult()
        {
            string fileType = "csv";
            string name = BelbeNix.Utils.Path.MakeValidFileName(Scan.Name, false);
            // The scan name is made safe for use as a file name, and the folder is created on
            // first use.
            string folderPath = Preferences.BullChartsExePath + "\\export\\";

            try
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                this.archiveExportFile(folderPath, name, fileType);
                using (StreamWriter writer = new StreamWriter(folderPath + name + "." + fileType))
                {
                    switch (fileType)
                    {
                        case "csv":
                            // Writes the same CSV content as Save As CSV: the current view
                            // (matches or rejects), restricted to the selected rows when more than
                            // one is selected.
                            writer.Write(scanResults.GetResultString(scanResults.ViewRejects, SelectedRowsOnly, true));
                            break;
                        case "xml":
                            String contents = scanResults.GetXMLResultString(scanResults.ViewRejects, SelectedRowsOnly);
                            String headerPattern = "<BullScanResult period=\"{0}\" scanDate=\"{1}\" timeStamp=\"{2}\">";
                            headerPattern = String.Format(headerPattern, 
                                PeriodInfo.ToString(this.Scan.Period, ""), this.Scan.EffectiveScanDate, DateTime.Now);
                            contents = contents.Replace("<BullScanResult>", headerPattern);
                            writer.Write(contents);
                            break;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("A problem was encountered while trying to save your report as a CSV file:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }
        /// <summary>
        /// Makes sure a linked chart exists, creating one when there is none or when this window is
        /// maximized, then arranges the MDI windows in the linked-scan layout around this window.
        /// </summary>
        private void scanResults_LaunchLinkedWindow(object sender, EventArgs e)
        {
            if (this.LinkedChart == null || this.WindowState == FormWindowState.Maximized)
            {
                this.NewLinkedChart();
            }
            _appRoot.FormMDI.ScanLayoutWindow = this;
            _appRoot.FormMDI.MdiLayout = LayoutMethod.LinkedScan;
            _appRoot.FormMDI.LayoutWindows();
            this.Activate();
            this.UpdateButtonStates();
        }
        private void scanResults_ShowContextMenu(object sender, EventArgs e)
        {
            // This window is selected and its menu states refreshed before the popup opens, so the
            // popup's items reflect this grid.
            _appRoot.FormMDI.SelectForm(this);
            this.UpdateButtonStates();
            _appRoot.FormMDI.UpdateActionMenu();
            _appRoot.FormMDI.ShowContextMenu("PopupScan", Control.MousePosition);
        }

        private void scanResults_CellContextMenu(object sender, CellContextMenuEventArgs e)
        {
            _appRoot.FormMDI.SelectForm(this);
            this.UpdateButtonStates();
            _appRoot.FormMDI.UpdateActionMenu();
            _appRoot.FormMDI.ShowContextMenu("PopupScan", Control.MousePosition); 
        }

        /// <summary>
        /// Shows the text both in this window's StatusText and in the MDI parent's status text.
        /// </summary>
        private void debugTxt(String txt)
        {
            this._statusText = txt;
            _appRoot.FormMDI.StatusText = txt;
        }

        /// <summary>
        /// Follows the grid's selected security: updates the symbol bar and, when a chart is
        /// linked, moves the chart to the security and adjusts the scan-date line.
        /// </summary>
        private void scanResults_SymbolChanged(object sender, SymbolChangedEventArgs e)
        {
            _appRoot.FormMDI.SymbolBarSecurity = e.Security;
            if (this.LinkedChart != null)
            {
                try
                {
                    if (scanDateVertLine != null)
                    {
                        // The line is put back at index 0 when the chart's price pane no longer
                        // contains it.
                        if (!this.LinkedChart.Chart.PricePane.Widgets.Contains(scanDateVertLine))
                            this.LinkedChart.Chart.PricePane.Widgets.Insert(0, scanDateVertLine);
                        // The database date is looked up only when the prefix changes; moving
                        // between symbols with the same prefix keeps the line where it is.
                        String newPrefix = DButils.getPrefixSymbol(e.Security.Symbol);
                        // the mainSecurityDate is the date on DB, when DB data is not updated after closed.
                        if (!previousPrefix.Equals(newPrefix))
                        {
                            // the condition as below can improve the performance of the chart.
                            if (newPrefix.Length > 0)
                            {
                                // security is in DB
                                DateTime latestDate = DButils.getLatestDate(newPrefix);
                                // only the DB security date is ealier than scanner security date, show the vertical line
                                if (latestDate < _mainScanDate)
                                {
                                    // The line moves back to the database's latest date when that
                                    // is earlier than the scan date, and stays at the scan date
                                    // otherwise. A symbol with an empty prefix also uses the scan
                                    // date.
                                    scanDateVertLine.Time = latestDate;
                                }
                                else
                                {
                                    scanDateVertLine.Time = this._mainScanDate;
                                }
                            }
                            else
                            {
                                // security / index is not in DB
                                scanDateVertLine.Time = this._mainScanDate;
                            }
                            previousPrefix = newPrefix;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                // Any exception while adjusting the line is caught above, so the chart still
                // switches to the new security.
                this.LinkedChart.Security = e.Security;
            }
            UpdateMultiSelectRelatedStates();
        }

        /// <summary>
        /// Using it to see the display result change after switch tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanResults_SelectedTabChanged(object sender, EventArgs e)
        {
            UpdateMultiSelectRelatedStates();
        }

        /// <summary>
        /// Wired to the grid's MouseClick: clicking the grid makes this the active MDI child when
        /// it is docked and not yet active.
        /// </summary>
        private void scanResults_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.MdiParent != null && _appRoot.FormMDI.ActiveMdiChildEx != this)
            {
                _appRoot.FormMDI.ActiveMdiChildEx = this;
                _appRoot.FormMDI.OnActiveFormChanged();
            }
        }
        /// <summary>
        /// Acts only while the form floats outside the MDI parent. Commands are looked up by name;
        /// "formchild" commands run here through ItemClick and "formmdi" commands are handed to the
        /// parent.
        /// </summary>
        private void scanResults_SysShortCutKeyPressed(object sender, ShortCutKeyEventArgs e)
        {
            if (this.MdiParent == null)
            {
                BaseItem item = _appRoot.FormMDI.GetItem(e.Name);
                if (item != null)
                {
                    if (e.Level == "formchild")
                    {
                        ItemClick(e.Name, item);
                    }
                    else if (e.Level == "formmdi")
                    {
                        _appRoot.FormMDI.FormChild_SysShortCutKeyPressed(item);
                    }
                }
            }
        }
        #endregion
        #region Run Scans
        /// <summary>
        /// With a scan, runs just that scan through a ScanRunner as a manual run with a one-item
        /// list; without one, the ScanManager's selected scan is run instead.
        /// </summary>
        public void StartRunScan()
        {
            if (_scan != null)
            {
                // Run the scan held by this form directly
                ScanRunner scanRunner = new ScanRunner(_appRoot.FormMDI);
                // Skip the buildlist func, we have a scan in this form :)
                scanRunner.ScanType = BatchScanType.Manual_Scan;
                scanRunner.List = new ScanList();
                scanRunner.List.Add(_scan);
                scanRunner.Run();
            }
            else
            {
                _appRoot.ScanManager.RunSelectedScan();
            }
        }
        /// <summary>
        /// Starts the grid on the current scan. Live scans first pass the snapshot freshness check,
        /// and a Cancel there aborts before any state changes.
        /// </summary>
        public void RunScan()
        {
            if (_scan != null && this.LiveScanAvailable && _scan.UseLiveScan)
            {
                if (!this.CheckLiveSnapshot())
                {
                    return;
                }
            }
            // Flipping stops before a run, because the rows are about to be replaced.
            this.FlipperRunning = false;
            if (_scan == null)
            {
                return;
            }
            _appRoot.FormMDI.SetItemEnabled("ScanCancel", true);
            _appRoot.FormMDI.SetItemEnabled("ScanStart", false);
            scanResults.LiveScanAvailable = this.LiveScanAvailable;
            // The grid is given the bar count, scan date and default sort before StartScan, so
            // results arrive already configured.
            scanResults.BarsToLoad = _scan.EffectiveBarsToLoad(_appRoot.Parser);
            scanResults.ScanDate = _scan.EffectiveScanDate;
            scanResults.ApplyDefaultSort();
            scanResults.StartScan();
            UpdateButtonStates();
        }
        /// <summary>
        /// Lets the user save the results as CSV, proposing a name made of the scan name, "
        /// (Rejects)" in the rejects view and the scan date as yyyy-MM-dd. Cancel writes nothing.
        /// </summary>
        public void PromptSaveAsCSV()
        {
            if (Scan == null)
            {
                return;
            }
            string fileNameBase = BelbeNix.Utils.Path.MakeValidFileName(Scan.Name, false);
            if (scanResults.ViewRejects)
            {
                fileNameBase += " (Rejects)";
            }
            fileNameBase += scanResults.ScanDate.ToString(" yyyy-MM-dd") + ".csv";
            saveCsvDialog.FileName = fileNameBase;
            DialogResult dialogResult = saveCsvDialog.ShowDialog(this);
            if (dialogResult != DialogResult.Cancel)
            {
                string fileName = saveCsvDialog.FileName;
                // The .csv extension is forced only when the CSV filter (index 1) is chosen; with
                // All Files the name is used as typed.
                if (System.IO.Path.GetExtension(fileName.ToLower()) != ".csv" && saveCsvDialog.FilterIndex == 1)
                {
                    fileName = FileUtils.ForceFileExtension(fileName, ".csv");
                }
                try
                {
                    using (StreamWriter writer = new StreamWriter(fileName))
                    {
                        writer.Write(scanResults.GetResultString(scanResults.ViewRejects, SelectedRowsOnly, true));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A problem was encountered while trying to save your report as a CSV file:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        /// <summary>
        /// Writes the current results as CSV to a temporary file and hands that file to the email
        /// helper. Errors are reported in a message box.
        /// </summary>
        public void EmailScanResults()
        {
            if (Scan == null)
            {
                return;
            }
            String tempSaveFile = System.IO.Path.GetTempFileName()+".bc";
            string fileNameBase = BelbeNix.Utils.Path.MakeValidFileName(Scan.Name, false);
            if (scanResults.ViewRejects)
            {
                fileNameBase += " (Rejects)";
            }
            fileNameBase += scanResults.ScanDate.ToString(" yyyy-MM-dd")+".csv";
            try
            {
                using (StreamWriter writer = new StreamWriter(tempSaveFile))
                {
                    writer.Write(scanResults.GetResultString(scanResults.ViewRejects, SelectedRowsOnly, true));
                }
                BelbeNix.Common.Utils.sendEmail("BullCharts results", "BULLCHARTS TIP\r\nThis scan results file can be opened in Excel.", tempSaveFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("A problem was encountered while trying to save your report as a CSV file:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        /// <summary>
        /// Opens the properties dialog for the current scan and acts on the outcome: retitles the
        /// window, may rebuild the linked chart and may rerun. Returns the dialog's result.
        /// </summary>
        public DialogResult ShowScanProps(FormScanProps.Tab open)
        {
            // If no current scan, create a default and show the dialog
            if (_scan == null)
            {
                // Without a scan the dialog is not shown: a new default scan is created through
                // the ScanManager and Cancel is returned.
                _appRoot.ScanManager.NewScan(new BasicScan(true));
                return DialogResult.Cancel;
            }
            using (FormScanProps dialog = new FormScanProps(_appRoot))
            {
                dialog.Scan = _scan;
                dialog.OpenTab = open;
                dialog.ShowDialog(_appRoot.FormMDI);
                // Scan or security may be different now
                this.UpdateWindowTitle();
                if (dialog.LinkedChartRequiresUpdate && this.LinkedChart != null)
                {
                    if (MessageBox.Show("Changes were made to this scan. Would you like to\r\nupdate the linked chart to reflect these changes?", Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        this.NewLinkedChart();
                    }
                }
                // A running scan is cancelled first, so the rerun starts from a clean state.
                if (dialog.RunAfterClose)
                {
                    if (scanResults.IsScanning)
                    {
                        scanResults.CancelScan();
                    }
                    this.StartRunScan();
                }
                return dialog.DialogResult;
            }
        }

        /// <summary>
        /// The title is the scan name with " Scan" added unless it already ends in "scan",
        /// case-insensitively: "Breakout" becomes "Breakout Scan" while "Gap Scan" is unchanged.
        /// The print document name follows the title.
        /// </summary>
        private void UpdateWindowTitle()
        {
            if (Scan == null)
            {
                Text = "Scan Results";
            }
            else
            {
                string title = Scan.Name;
                if(title.ToLower().EndsWith("scan"))
                {
                    Text = title;
                }
                else
                {
                    Text = title + " Scan";
                }
            }
            if (_printDocument != null)
            {
                _printDocument.DocumentName = Text;
            }
        }
        #endregion

        #region Linked Chart
        /// <summary>
        /// Called only when the scan is non-null and uses live scanning. Returns false when the
        /// user cancels, after warning about stale daily data or an old snapshot. Weekends and
        /// listed holidays skip all checks.
        /// </summary>
        private bool CheckLiveSnapshot()
        {
            DateTime now = DateTime.Now;
            DateTime date = now.Date;
            // Fetches the holiday list starting a week back; dates are matched as yyyyMMdd
            // substrings.
            string holidays = DButils.getHolidays(date.AddDays(-7));
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday || holidays.IndexOf(date.ToString("yyyyMMdd")) > -1)
            {
                return true;
            }

            DateTime lastDailyDate = DateTime.MinValue;
            DateTime lastLiveShanpshotTime = DateTime.MinValue;

            bool intradaySnapshotScanAvailable = this.IntradaySnapshotScanAvailable;

            // If either lookup fails, its date stays at DateTime.MinValue, which counts as stale
            // data below.
            try
            {
                DateRange lastDailyRange = SourceManager.DataSource.DailyDataRange("");
                lastDailyDate = lastDailyRange.End.Date;
            }
            catch { }

            try
            {
                if (intradaySnapshotScanAvailable)
                {
                    lastLiveShanpshotTime = BullStore.LiveSnapshotTime(false);
                }
                else
                {
                    lastLiveShanpshotTime = BullStore.LiveSnapshotTime(true);
                }
                
            }
            catch { }

            // Daily data that already reaches today needs no further checks.
            if (lastDailyDate >= date)
            {
                return true;
            }
            // Works out the next expected trading day after the last daily bar and skips weekends:
            // last data on Friday gives Saturday, moved on to Monday, so on a Monday no warning
            // appears.
            DateTime lastUpdateDate = lastDailyDate.AddDays(1);
            if (lastUpdateDate.DayOfWeek == DayOfWeek.Saturday)
            {
                lastUpdateDate = lastUpdateDate.AddDays(2);
            }
            if (lastUpdateDate.DayOfWeek == DayOfWeek.Sunday)
            {
                lastUpdateDate = lastUpdateDate.AddDays(1);
            }
            // Data is treated as stale when the expected day is not today and is not a listed
            // holiday. Last data on Monday, checked on Wednesday, expects Tuesday and warns.
            if (lastUpdateDate != date)
            {
                if (holidays.IndexOf(lastUpdateDate.ToString("yyyyMMdd")) == -1)
                {
                    DialogResult result = MessageBox.Show("Your daily data may be out of date.\r\nSnapshot scans should only be performed when daily data is up to date.\r\nWould you like to update your data first?", Preferences.AppName, MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                    {
                        // Yes opens the download manager only when CydeToDataSource.CheckMode()
                        // returns true; then the checks continue. Cancel aborts the run.
                        if (CydeToDataSource.CheckMode())
                            _appRoot.FormMDI.ShowDownloadManager(false);
                    }
                    if (result == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            }

            String msg = "Data snapshot was last updated at " + lastLiveShanpshotTime.ToString("t") + " today.";
            if (lastLiveShanpshotTime.Date < date.Date)
            {
                msg = "Data snapshot has not been updated yet today.";
            }
            // Intraday snapshot accounts use the timetable check; the others compare the
            // snapshot's age with a preference in minutes, where -1 disables the warning.
            if (intradaySnapshotScanAvailable)
            {
                return checkIntradaySnapshotDownload(lastLiveShanpshotTime);
            }
            else
            {
                TimeSpan diff = now - lastLiveShanpshotTime;
                int liveSnapshotMinutesWarning = Preferences.LiveSnapshotMinutesWarning;
                if (liveSnapshotMinutesWarning != -1 && diff.TotalMinutes > liveSnapshotMinutesWarning)
                {
                    DialogResult result = MessageBox.Show(msg + "\r\nWould you like to download a snapshot now?", Preferences.AppName, MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                    {
                        CydeToDataSource.UpdateLiveSnapshot(_appRoot);
                    }
                    if (result == DialogResult.Cancel)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Compares the last snapshot time with the published snapshot and download timetables from
        /// the access details and offers a download for a missed slot that can already be
        /// downloaded. Returns false only on Cancel.
        /// </summary>
        private bool checkIntradaySnapshotDownload(DateTime dbTime)
        {
            DateTime now = DateTime.Now;
            string availableSnapshotTime = _appRoot.AccessDetails["Data.Live.MarketSnapshot.AvailableSnapshotTime"].ToString();
            List<int> availableSnapshotTimeList = new List<int>();
            // Lists such as "10:30, 14:00" become the integers 1030 and 1400 once spaces and
            // colons are removed.
            foreach (String available in availableSnapshotTime.Replace(" ", "").Replace(":", "").Split(new char[] { ',' }))
            {
                availableSnapshotTimeList.Add(BelbeNix.Common.Utils.getInt(available));
            }

            string availableDownloadTime = _appRoot.AccessDetails["Data.Live.MarketSnapshot.AvailableDownloadTime"].ToString();
            List<int> availableDownloadTimeList = new List<int>();
            foreach (String available in availableDownloadTime.Replace(" ", "").Replace(":", "").Split(new char[] { ',' }))
            {
                availableDownloadTimeList.Add(BelbeNix.Common.Utils.getInt(available));
            }

            // Times are compared as HHmm integers, so differences are in those units and not in
            // minutes.
            int dbTimeInt = BelbeNix.Common.Utils.getInt(dbTime.ToString("HHmm"));
            int nowTimeInt = BelbeNix.Common.Utils.getInt(now.ToString("HHmm"));

            for (int i = 0; i < availableSnapshotTimeList.Count; i++)
            {
                if (dbTimeInt < availableSnapshotTimeList[i])
                {
                    // Example: last snapshot 09:58 (958), slot 1030, download time 1045, now
                    // 11:00: 1030 - 958 = 72 > 5 and 1100 >= 1045, so the prompt appears. A slot
                    // with no download time entry is skipped.
                    if ((Math.Abs(dbTimeInt - availableSnapshotTimeList[i]) > 5) && (availableDownloadTimeList.Count > i) && (nowTimeInt >= availableDownloadTimeList[i]))
                    {
                        DialogResult result = MessageBox.Show("Data snapshot was last updated at " + dbTime.ToString("t") + " today." +
                            "\r\nWould you like to download a snapshot now?", Preferences.AppName, MessageBoxButtons.YesNoCancel);
                        if (result == DialogResult.Yes)
                        {
                            CydeToDataSource.UpdateLiveSnapshot(_appRoot);
                            // Yes downloads once and stops checking; No moves on to later slots,
                            // which may prompt again.
                            break;
                        }
                        if (result == DialogResult.Cancel)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only for the Source.CydeTo data source, for a scan period of IntDaily or longer
        /// (longer ones also need Preferences.SubscribeInterday) and when the access detail
        /// "Scan.HasIntraday" is set. Reads _scan without a null check, so a scan must be set.
        /// </summary>
        private bool LiveScanAvailable
        {
            get
            {
                if (SourceManager.Source != Source.CydeTo)
                {
                    return false;
                }
                if (! (this._scan.Period == PeriodInfo.IntDaily
                    || (this._scan.Period > PeriodInfo.IntDaily && Preferences.SubscribeInterday)))
                {
                    return false;
                }
                return _appRoot.AccessDetail("Scan.HasIntraday", false);
            }
        }
        /// <summary>
        /// Same conditions as LiveScanAvailable, but false when the access detail
        /// "Scan.HasLivePoint" is set; CheckLiveSnapshot uses it to choose the timetable check.
        /// </summary>
        private bool IntradaySnapshotScanAvailable
        {
            get
            {
                if (SourceManager.Source != Source.CydeTo)
                {
                    return false;
                }
                if (!(this._scan.Period == PeriodInfo.IntDaily
                    || (this._scan.Period > PeriodInfo.IntDaily && Preferences.SubscribeInterday)))
                {
                    return false;
                }
                if (_appRoot.AccessDetail("Scan.HasLivePoint", false))
                {
                    return false;
                }
                return _appRoot.AccessDetail("Scan.HasIntraday", false);
            }
        }
        /// <summary>
        /// Replaces any linked chart with a new chart window for the grid's selected security,
        /// falling back to the symbol bar's security. The chart can take the scan's period, a
        /// scan-date line and indicators from the scan, depending on preferences.
        /// </summary>
        private void NewLinkedChart()
        {
            if (_scan == null)
            {
                MessageBox.Show("This action could not be completed.\r\nYou need to run a scan before creating a linked chart.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            FormMDI form = _appRoot.FormMDI;
            Security security = this.scanResults.SelectAndGetSecurity();
            if (security == null)
            {
                security = form.SymbolBarSecurity;
            }
            // With no security from either source this returns without changing anything.
            if (security == null)
            {
                return;
            }
            Chart chart;
            if (Preferences.LinkedChartUseTemplate)
            {
                chart = Templates.GetDefaultTemplate();
            }
            else
            {
                chart = Chart.CreateDefault();
            }
            chart.SetChartSecurity(security);
            if (Preferences.LinkedChartUsePeriod)
            {
                chart.Period = _scan.Period;
            }
            if (Preferences.LinkedChartAsAtLine)
            {
                DateTime scanDate = _scan.EffectiveScanDate;
                // For live scans the line moves forward to the latest snapshot time when that is
                // later; if the lookup fails, the effective scan date is kept.
                if (this.Scan.UseLiveScan && LiveScanAvailable)
                {
                    // We may need to update the linked chart date with the latest live snapshot date
                    try
                    {
                        DateTime lastLiveShanpshotTime = BullStore.LiveSnapshotTime(false);
                        if (lastLiveShanpshotTime > scanDate)
                        {
                            scanDate = lastLiveShanpshotTime;

                        }
                    }
                    catch { }
                }
                scanDateVertLine = new VertLineWidget();
                // The date is rounded for the scan's period and interday mode, and the rounded
                // value is remembered as _mainScanDate for later symbol changes.
                scanDateVertLine.Time = ScanResults.RoundScanDate(scanDate, Scan.Period, Scan.InterdayMode);
                _mainScanDate = scanDateVertLine.Time;
                scanDateVertLine.Color = Preferences.LinkedChartAsAtLineColor;
                scanDateVertLine.MultiPane = true;
                scanDateVertLine.Pane = chart.PricePane;
                scanDateVertLine.ValueAxis = chart.PrimaryPricePlot.ValueAxis;
                scanDateVertLine.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                scanDateVertLine.Label = "Scan Date";
                // Placed at index 0 of the price pane's widgets, the same position
                // scanResults_SymbolChanged restores it to.
                chart.PricePane.Widgets.Insert(0, scanDateVertLine);
            }
            try
            {
                // Redrawing of the MDI parent is locked while the old chart closes and the new one
                // is laid out; the finally block unlocks it even if a step throws.
                User32.LockWindowUpdate(_appRoot.FormMDI.Handle);
                if (this.LinkedChart != null)
                {
                    // The old chart closes without a save prompt, because it is being replaced.
                    this.LinkedChart.SuppressPromptSave();
                    this.LinkedChart.Close();
                }
                FormChart newLinkedChart = new FormChart(_appRoot, chart, true);
                // Linked before AddWindow and the layout, so the window counts as linked during
                // the layout steps.
                this.LinkedChart = newLinkedChart;
                form.AddWindow(newLinkedChart);
                form.ScanLayoutWindow = this;
                form.MdiLayout = LayoutMethod.LinkedScan;
                form.LayoutWindows();
                Activate();
            }
            finally
            {
                User32.LockWindowUpdate(IntPtr.Zero);
            }
            // Indicators are added to the chart object after its window exists; both the scan's
            // linking script and its linking criteria can add them.
            if (Preferences.LinkedChartAddIndicators)
            {
                string script = _scan.LinkingScript();
                if (script != null)
                {
                    BullScript.Formula formula = _appRoot.Parser.ParseFormula(script);
                    formula.Name = _scan.Name;
                    BelbeNix.Charts.Widgets.IndicatorPlot ip = BelbeNix.Charts.Widgets.IndicatorBuilder.BuildIndicator(formula, _appRoot.Parser, chart);
                    // Attach the appropriate bullscript specific data
                    ip.FormulaDataSet.SavedScript = script;
                    chart.AddIndicator(ip);
                }

                CriteriaCollection linkingCriteria = _scan.LinkingCriteria();
                if (linkingCriteria != null)
                {
                    ScanChartLinker.AddIndicatorsFromCriteria(_appRoot.Parser, linkingCriteria, chart);
                }
            }
        }
        /// <summary>
        /// Same layout steps as the end of NewLinkedChart for an existing linked chart, also with
        /// redrawing locked until done.
        /// </summary>
        private void SetLinkedScanLayout()
        {
            try
            {
                User32.LockWindowUpdate(_appRoot.FormMDI.Handle);
                _appRoot.FormMDI.ScanLayoutWindow = this;
                _appRoot.FormMDI.MdiLayout = LayoutMethod.LinkedScan;
                _appRoot.FormMDI.LayoutWindows();
                this.Activate();
            }
            finally
            {
                User32.LockWindowUpdate(IntPtr.Zero);
            }
        }
        /// <summary>
        /// Button states refresh only when the link switches between present and absent.
        /// </summary>
        public FormChart LinkedChart
        {
            get
            {
                return _linkedChart;
            }
            set
            {
                // null to a chart, or a chart to null, gives true; one chart replaced by another
                // gives false, so no refresh happens.
                bool raiseStateEvent = (_linkedChart == null) == (value == null) ? false : true;
                _linkedChart = value;
                if (raiseStateEvent)
                {
                    this.UpdateButtonStates();
                }
            }
        }

        public Guid LinkedChartGuid
        {
            get { return _linkedChartGuid; }
        }

        #endregion
        #region Scan Flipping
        /// <summary>
        /// Each tick advances the grid one row. Flipping stops when the linked chart is gone, when
        /// any scan is running, or when there is no next row.
        /// </summary>
        private void flipperTimer_Tick(object sender, EventArgs e)
        {
            bool isScanning = this.scanResults.IsScanning || ScanExecuter.ScanRunning;
            if (this.LinkedChart == null || isScanning)
            {
                this.FlipperRunning = false;
                return;
            }
            if (!scanResults.SelectNextRow(false))
            {
                this.FlipperRunning = false;
            }
        }
        private void scanResults_CancelFlipper(object sender, EventArgs e)
        {
            this.FlipperRunning = false;
        }
        /// <summary>
        /// Reads and sets the flipper timer's state. Starting makes sure a linked chart is laid out
        /// and positions the selection before the timer begins; setting the current state does
        /// nothing.
        /// </summary>
        public bool FlipperRunning
        {
            get
            {
                return flipperTimer.Enabled;
            }
            set
            {
                if (flipperTimer.Enabled == value)
                {
                    return;
                }
                if (value)
                {
                    // Without a chart a new one is created; an existing chart is only brought back
                    // into the linked layout.
                    bool hasLinkedChart = (this.LinkedChart != null);
                    if (!hasLinkedChart)
                    {
                        this.NewLinkedChart();
                    }
                    else
                    {
                        this.SetLinkedScanLayout();
                    }
                    bool selectedFirst = false;
                    // With no selection, or with the last row selected (by MaxRows or by
                    // RowCount), flipping restarts at row 0, provided the grid has rows.
                    if (this.scanResults.SelectedIndex == -1 ||
                        this.scanResults.SelectedIndex == this.scanResults.MaxRows - 1 ||
                        this.scanResults.SelectedIndex == this.scanResults.RowCount - 1)
                    {
                        if (this.scanResults.RowCount > 0)
                        {
                            this.scanResults.SelectedIndex = 0;
                            selectedFirst = true;
                        }
                    }
                    // When an existing chart is kept and the selection was not reset, one row is
                    // advanced at once instead of waiting a full interval.
                    if (!selectedFirst && hasLinkedChart)
                    {
                        flipperTimer_Tick(flipperTimer, EventArgs.Empty);
                    }
                }
                // The timer changes state before the button refresh, so the flip items show the
                // new state.
                flipperTimer.Enabled = value;
                this.UpdateButtonStates();
            }

        }
        /// <summary>
        /// Keys from the grid: Space toggles flipping, numeric-keypad plus and minus zoom the
        /// linked chart's time axis, and Up and Down move the selection.
        /// </summary>
        public void scanResults_KeyDownEx(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Space:
                    this.FlipperRunning = !this.FlipperRunning;
                    break;
                case Keys.Add:
                    if (this.LinkedChart != null)
                    {
                        this.LinkedChart.Chart.TimeAxis.ZoomIn();
                    }
                    break;
                case Keys.Subtract:
                    if (this.LinkedChart != null)
                    {
                        this.LinkedChart.Chart.TimeAxis.ZoomOut();
                    }
                    break;
                case Keys.Up:
                    this.scanResults.SelectPrevRow(true);
                    break;
                case Keys.Down:
                    this.scanResults.SelectNextRow(true);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Any scan's running state changes here; the refresh is marshalled to this form's UI
        /// thread with BeginInvoke.
        /// </summary>
        private void ScanExecuter_ScanRunningChanged(object sender, EventArgs e)
        {
            // This might be raised on different threads (or shouldnt be allowed to be child forms) so...
            try
            {
                // BeginInvoke fails once the window handle is gone or not yet created; the catch
                // ignores that, and no refresh happens.
                this.BeginInvoke(new MethodInvoker(this.UpdateButtonStates));
            }
            catch { }
        }

        /// <summary>
        /// Disabled before RunScan, so the deferred run happens once even if RunScan shows dialogs.
        /// </summary>
        private void startupTimer_Tick(object sender, EventArgs e)
        {
            this.startupTimer.Enabled = false;
            this.RunScan();
        }

        /// <summary>
        /// Adds grid securities to the watch list held in the clicked item's Tag, skipping those
        /// already present, then sorts, saves and notifies the MDI parent of the added symbols.
        /// </summary>
        private void AddToWatchList_ItemClick(ButtonItem item)
        {
            if (!(item.Tag is WatchListGroup))
            {
                return;
            }
            WatchListGroup group = (WatchListGroup)item.Tag;
            SecurityList currentList = group.GetSecurities();
            // Passes true, the same flag that elsewhere carries SelectedRowsOnly.
            SecurityList newList = this.scanResults.GetSecurities(true);
            bool isFirst = true;
            string symbolNames = "";
            if (newList != null)
            {
                foreach (Security security in newList)
                {
                    // Duplicates are checked with SecExists against the list as it grows, so
                    // securities added earlier in this loop are not added twice.
                    if (!currentList.SecExists(security))
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            symbolNames += ",";
                        }
                        symbolNames += security.Symbol;
                        currentList.Add(security);
                    }
                }
            }
            currentList.Sort();
            group.UpdateSymbolList(currentList);
            // Symbols are sent comma-joined, for example "ABC,XYZ"; if nothing new was added the
            // string is empty.
            _appRoot.FormMDI.refreshDynamicWatchlist("add", symbolNames, group, null);
        }
        /// <summary>
        /// Colors the selected grid rows from a Color menu item. Does nothing in the rejects view
        /// or when the item carries no Int32 ARGB tag.
        /// </summary>
        private void ApplyColor(ButtonItem item)
        {
            if (!item.Name.StartsWith("Color"))
            {
                return;
            }
            if (scanResults.ViewRejects)
            {
                // If there are rejects showing dont allow color changes - maybe these results are saved and they dont
                // expect underlying changes?
                return;
            }
            Color c = Color.Empty;
            // "ColorNoColor" passes Color.Empty to clear the color; every other Color item needs
            // its ARGB value in Tag.
            if (item.Name != "ColorNoColor")
            {
                if (item.Tag == null || !(item.Tag is Int32))
                {
                    return;
                }
                c = Color.FromArgb((Int32)item.Tag);
            }
            scanResults.ApplyColor(c);
        }
        /// <summary>
        /// Refreshes the colors of every security in the grid, then repaints the grid.
        /// </summary>
        public void RefreshSecurityColor()
        {
            foreach (Security security in this.scanResults.GetSecurities(false))
            {
                if (security is IColorIndex)
                {
                    IColorIndex iSi = (IColorIndex)security;
                    if (iSi.ColorIndex != -1 && security.DisplayColor != Color.Empty)
                    {
                        // Runs the ColorIndex setter with the current value, but only for
                        // securities that have an index other than -1 and a non-empty display
                        // color.
                        iSi.ColorIndex = iSi.ColorIndex;
                    }
                }
            }
            this.scanResults.Refresh();
        }
    }
}
