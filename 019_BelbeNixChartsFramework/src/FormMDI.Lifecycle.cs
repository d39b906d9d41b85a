/*
 * Runs the main window's whole lifecycle. Main allows one running copy through a named mutex: it
 * either hands a file path to the running copy over WM_COPYDATA or kills that copy when the user
 * agrees. The constructor resolves the database folder, prepares tables, DPI scale, splash,
 * AppRoot and the control-manager events. OnLoad connects, applies access levels, loads bars,
 * alerts and managers, and arms a 300 ms timer whose first tick runs OnLoad2, which opens the
 * command-line file, the last workspace or a new chart. OnActiveFormChanged keeps selection, tabs,
 * z-order, templates and IntelliCharts in step with the active MDI child, and OnClosing and
 * OnClosed save state, exit and release the mutex.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.OleDb;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using BelbeNix.Charts;
using BelbeNix.Common;
using BelbeNix.Controls;
using System.Threading;
using System.Management;
using System.Collections.Generic;
using Microsoft.Web.WebView2.Core;
using BelbeNix.BullCharts.Common;
using System.Runtime.InteropServices;
using BellaTor;
using BelbeNix.ChartsFramework.Data;
using Newtonsoft.Json;
using Timer = System.Windows.Forms.Timer;
using System.Web;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace BelbeNix.ChartsFramework
{
    using Utils = BelbeNix.Common.Utils;
    using System.Runtime.InteropServices;
    using System.Threading;
    public partial class FormMDI : OfficeForm
    {
        /// <summary>
        /// Created with the form; the constructor subscribes TradePlannarApplyEventUpdate to its
        /// ApplyEvent, so apply notifications reach this form from then on.
        /// </summary>
        private TradePlanner.Core.View.TradeCalculator _tradeCalc = new TradePlanner.Core.View.TradeCalculator();
        #region Constructors

        /// <summary>
        /// Runs the parameterless constructor first, so all initialisation is done before the path
        /// is stored. OnLoad2 later tries _openFile before falling back to the last workspace or a
        /// new chart.
        /// </summary>
        public FormMDI(String openFile) : this()
        {
            _openFile = openFile;
        }

        /// <summary>
        /// Constructed as a field, so it exists before any constructor body runs.
        /// </summary>
        private ipcInterDownloaderMsgReceiver ipcReceiver = new ipcInterDownloaderMsgReceiver();
        #region DB Directory change
        /// <summary>
        /// Resolves the database folder in three steps: registry value, then the DButils default
        /// (which is saved back), then a prompt loop. DB_Directory is overwritten with the registry
        /// value only when one exists. The loop repeats until the chosen folder holds the user
        /// database file. A trailing backslash is appended to the dialog result because doesDbExist
        /// joins the path and file name without a separator.
        /// </summary>
        private void initDbDirectory()
        {

            string dbDir = Registry.GetSetting("DbDirectory", "");
            //setting default value for database directory if not found in registry 
            if (dbDir.Length == 0)
            {
                dbDir = BelbeNix.Common.DButils.DB_Directory;
                Registry.SaveSetting("DbDirectory", dbDir);
            }
            else
            {
                BelbeNix.Common.DButils.DB_Directory = dbDir;
            }
            // Set only when the prompt loop ran, so the registry and DButils are rewritten only
            // when the user picked a new folder.
            var changeDBdir = false;
            while(!doesDbExist(dbDir))
            {
                MessageBox.Show(dbDir + " doesn't exist. Please choose your DB directory", "BullStore DB not found!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                FolderSelectDialog fsd = new FolderSelectDialog { InitialDirectory = BelbeNix.Common.DButils.DB_Directory, Title = "Select a new Database folder" };
                fsd.Show(this.Handle);
                dbDir = fsd.FileName + "\\";
                changeDBdir = true;
            }
            if (changeDBdir)
            {
                Registry.SaveSetting("DbDirectory", dbDir);
                BelbeNix.Common.DButils.DB_Directory = dbDir;
            }
        }

        /// <summary>
        /// Existence of this one file is the sole test that a folder is a usable database
        /// directory. For example, "C:\\DB\\" becomes "C:\\DB\\BullUser.sqlite".
        /// </summary>
        private bool doesDbExist(String path)
        {
            if (File.Exists(path + "BullUser.sqlite"))
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Order matters here. The database folder must be resolved before the table checks,
        /// AppRoot must exist before chart preferences and the control-manager load, and
        /// InitializeComponent must run before loadControlManagersControl and the window bounds are
        /// applied.
        /// </summary>
        public FormMDI()
        {
            // Just to be safe, reset the PaintFrozen counter
            //
            FreezePainting = true;
            // The setter zeroes paintFrozen whatever value is assigned, so both assignments leave
            // the counter at 0.
            FreezePainting = false;

            // Thread.Name can be set only once per thread, so a second assignment throws; the
            // catch keeps start-up going.
            try
            {
                Thread.CurrentThread.Name = "Main UI";
            }
            catch {}
            try
            {
                // OnLoad locks again and releases the lock in its finally block by passing
                // IntPtr.Zero; OnLoad2 does the same.
                User32.LockWindowUpdate(this.Handle);  // This gets undone in OnLoad2()
            }
            catch {}

            Logger.MaintainLogSize();

            //
            //DB Directory Initialization
            //
            
            initDbDirectory(); 
            // Read before the table checks, but only used below to decide whether the downloader
            // process is started.
            String DataSource = Registry.GetSetting("DataSource", "");

            // Each named table is checked against the database in the folder just resolved, so
            // these calls must follow initDbDirectory.
            BelbeNix.Common.DButils.CheckIfNewTableExists("Other_Sec_Groups");
            BelbeNix.Common.DButils.CheckIfNewTableExists("Other_Sec_Composition");
            BelbeNix.Common.DButils.CheckIfNewTableExists("BC_DB");
            BelbeNix.Common.DButils.CheckIfNewTableExists("Cache_Intervals");
            // Marks the store as not in use at start-up; OnClosing writes the same false value on
            // exit.
            BelbeNix.Common.DButils.updateBullstoreInUse(false);
            // Patch for when system scaling is not 100% in Windows
            //
            float scale = CreateGraphics().DpiX / 96;
            // DpiX is divided by 96, so a 120 DPI display gives 1.25. That value reaches MathUtils
            // and this form's dpiScale, while Utils.dpiScale is pinned to 1.
            MathUtils.SetScale(scale);
            dpiScale = scale;
            Utils.dpiScale = 1;
            // Both sides are lower-cased, so the match ignores case; an empty setting never
            // matches. The bool result of LaunchDownloader is not used.
            if (DataSource.ToLower() == "CydeTo".ToLower())
            {
                LaunchDownloader();
            }
            //
            // Initialization
            //
            FormSplash.ShowSplash();
            FormSplash.splashLoadingText("Initialising");

            // Loads the form's own resource icon so other windows can share it through
            // Preferences.
            Preferences.AppIcon = ((System.Drawing.Icon)(new System.Resources.ResourceManager(typeof(BelbeNix.ChartsFramework.FormMDI)).GetObject("$this.Icon")));
            Preferences.AppName = "BullCharts";
            Utils.HouseWorkDuringStartUpProcess();
            #region BullCharts.Common

            // Installs the factory before AppRoot and any chart code are built, so later security
            // lookups go through it.
            BullCharts.Common.SecurityFactory.Factory = new BelbeNix.ChartsFramework.Data.AppSecurityFactory();
            #endregion

            #region Append Optional Functions DLL
            FormSplash.splashLoadingText("Loading built-in functions and indicators");
            #endregion          

            // AppRoot.Root is the static access point to this instance. FullScreen and the later
            // Utils.AppRoot assignment depend on it being set first.
            _appRoot = new AppRoot(this);
            AppRoot.Root = _appRoot;

            _fullScreen = new FullScreen(_appRoot);
            // Paired maps between tab items and child forms; OnActiveFormChanged uses _objToTab to
            // select the tab of the active child.
            _tabToObj = new Hashtable();
            _objToTab = new Hashtable();

            // Initialize BullChart User Controls, managers

            FormSplash.splashLoadingText("Loading interfaces");
            // The manager is created and wired before InitializeComponent, so its events are
            // hooked before any designer control can raise them.
            _controlManager = new ControlManager();
            _controlManager.ColorChanged += new EventHandler(controlManager_ColorChanged);
            _controlManager.ThicknessChanged += new EventHandler(controlManager_ThicknessChanged);
            _controlManager.PeriodChanged += new EventHandler(controlManager_PeriodChanged);
            _controlManager.PlotStyleChanged += new EventHandler(controlManager_PlotStyleChanged);
            _controlManager.SymbolChanged += new EventHandler(controlManager_SymbolChanged);
            _controlManager.SymbolKeyDown += new KeyEventHandler(controlManager_SymbolKeyDown);
            _controlManager.TrainingDateChanged += new EventHandler(controlManager_TrainingDateChanged);
            _controlManager.TrainingBarsChanged += new EventHandler(controlManager_TrainingBarsChanged);
            _controlManager.AlertHistoryChanged += new EventHandler(controlManager_AlertHistoryChanged);
            _controlManager.AlertHistoryClicked += new MouseEventHandler(controlManager_AlertHistoryMouseClicked);
            //

            // Set default template
            FormSplash.splashLoadingText("Loading chart preferences");
            // Applies the default chart template to AppRoot before the designer controls are
            // built.
            Preferences.SetChartPreferences(_appRoot);           

            InitializeComponent();           
            Utils.AppRoot = _appRoot;          
            // Needs the dock items that InitializeComponent created, since it looks them up by
            // name.
            loadControlManagersControl();

            _appRoot.DnbManager = dotNetBarManager;

            FormSplash.splashLoadingText("Launching BullCharts");
            try
            {
                // Expects "Left,Top,Width,Height" as written by OnClosing. An empty setting splits
                // into one element, so the form opens maximized. A bad number throws in
                // Int32.Parse, and the catch leaves the bounds as they were.
                string[] arrRect = Registry.GetSetting("Location",string.Empty).Split(',');
                if (arrRect.Length == 4)
                {
                    this.WindowState = FormWindowState.Normal;
                    this.Left = Int32.Parse(arrRect[0]);
                    this.Top = Int32.Parse(arrRect[1]);
                    this.Width = Int32.Parse(arrRect[2]);
                    this.Height = Int32.Parse(arrRect[3]);
                }
                else
                {
                    this.WindowState = FormWindowState.Maximized;
                }
            }
            catch {}

            //
            // Derive other class members from other objects
            //
            _linkMap = LinkMap.BuildLinkMap();
            // Built from imageListToolbar, so this must follow InitializeComponent. Dispose
            // releases these cursors.
            _widgetCursors = new WidgetCursors(imageListToolbar);
            _tradeCalc.ApplyEvent += new TradePlanner.Core.View.TradeCalculator.TradeCalculatorEventHandler(TradePlannarApplyEventUpdate);
            // The thread is only created here with ScanWatchlistForSymbol as its body; starting it
            // is left to other code.
            ThreadSearchWatchlistForSelectedStock = new Thread(ScanWatchlistForSymbol);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True while paintFrozen is above zero. Any assignment, true or false, zeroes the counter.
        /// </summary>
        private bool FreezePainting
        {
            get { return paintFrozen > 0; }
            set { paintFrozen = 0; }
        }

        public AppRoot appRoot
        {
            get { return _appRoot; }
        }

        /// <summary>
        /// Any assignment, including false, sets _shuttingDown to true, so the flag can only be
        /// raised.
        /// </summary>
        public bool ShuttingDown
        {
            get { return _shuttingDown; }
            set { _shuttingDown = true; }
        }

        /// <summary>
        /// Reads the Enabled state, not the Visible state, of the ScanFlipResults button.
        /// </summary>
        private bool flipvisible
        {
            get { return GetButton("ScanFlipResults").Enabled; }
        }

        #endregion

        #region Initialise BullChart Managers

        private void setImageOnControlManagerTabs()
        {
            setImageForTabName("panelSymbols");
            setImageForTabName("panelScans");
            setImageForTabName("panelSearch");
            setImageForTabName("panelLayer");
            setImageForTabName("panelWorkspaces");
            setImageForTabName("panelAlerts");
        }

        /// <summary>
        /// The index is read before ImageIndex is set to -1, and the bitmap is then taken from
        /// imageList16 at that index. The cast assumes the named item is a DockContainerItem.
        /// </summary>
        private void setImageForTabName(string tabName)
        {
            var item = (DockContainerItem)GetItem(tabName);
            var index = item.ImageIndex;
            item.ImageIndex = -1;
            item.Image = this.imageList16.Images[index];
        }

        /// <summary>
        /// Calls the DotNetBar container-load handler directly with a null event argument for each
        /// of the six panels, so their managers exist before OnLoad populates them.
        /// </summary>
        private void loadControlManagersControl()
        {
            //symbol + wather list
            dotNetBarManager_ContainerLoadControl(GetItem("panelSymbols"), null);
            //scan
            dotNetBarManager_ContainerLoadControl(GetItem("panelScans"), null);
            //search
            dotNetBarManager_ContainerLoadControl(GetItem("panelSearch"), null);
            //layer
            dotNetBarManager_ContainerLoadControl(GetItem("panelLayer"), null);
            //workspace
            dotNetBarManager_ContainerLoadControl(GetItem("panelWorkspaces"), null);
            //alert
            dotNetBarManager_ContainerLoadControl(GetItem("panelAlerts"), null);
        }

        #endregion

        #region downloader check
        /// <summary>
        /// Starts the downloader only when no process with that name is running. It returns true on
        /// the launch path, including when the executable is missing and the error box is shown,
        /// and false when a process already exists.
        /// </summary>
        private bool LaunchDownloader()
        {
            Logger.Log("Check if BCDataDownloader is running");
            Process[] pname = Process.GetProcessesByName("BCDataDowloader");
            if (pname.Length == 0)
            {
                Logger.Log("Launching BCDataDownloader");
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\BCDataDowloader.exe"))
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\BCDataDowloader.exe");
                }
                else
                {
                    MessageBox.Show("Please contact BullCharts Support.",
                        "BC Data Downloader not found!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                Logger.Log("BCDataDownloader has been launched successfully");
                return true;
            }
            else
            {
                Logger.Log("BCDataDownloader checked!!");
                return false;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Formats with the invariant culture, so log timestamps read the same on any regional
        /// setting.
        /// </summary>
        private static string NowText()
        {
            return DateTime.Now.ToString("G", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Designer components and the control manager are released only on an explicit dispose.
        /// Cursors and AppRoot are released on either path, and AppRoot is disposed before the base
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Logger.Log("Begin Dispose: " + NowText());
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_controlManager != null)
                {
                    _controlManager.Dispose();
                }
            }
            Logger.Log("\tBegin Dispose Cursors: " + NowText());
            if (_widgetCursors != null)
            {
                _widgetCursors.Dispose();
            }
            Logger.Log("Begin Dispose AppRoot: " + NowText());
            _appRoot.Dispose();
            base.Dispose(disposing);
            Logger.Log("End Dispose: " + NowText());
        }

        #endregion

        #region Entry point & single instance

        /// <summary>
        /// Each call replaces iMutex with a new handle to the same named mutex. Within this process
        /// WaitOne(0) succeeds because the creating thread already owns it. When another process
        /// owns it, WaitOne(0) fails at once and the method returns true. An abandoned mutex is
        /// also reported as another running instance.
        /// </summary>
        public static bool IsAnotherInstanceRunning()
        {
            try
            {
                iMutex = new Mutex(true, "BelbeNix.BullCharts.Instance");
                return !iMutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            // Registered first, so exceptions during the rest of start-up are logged too.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler);
            // The registered message identifier is stored for the whole process; the same string
            // yields the same identifier in every instance.
            NewAppMsg = User32.RegisterWindowMessage("BelbeNix.BullCharts.NewInstance");
            Preferences.SetRegistryPath("CydeTo", "BullCharts");

            if (IsAnotherInstanceRunning())
            {
                // With a file argument the new process never shows a window: it sends the path to
                // each other process of the same name and exits.
                if (args.Length != 0)
                {
                    // Hand the file over to the running instance with WM_COPYDATA
                    string fileToOpen = args[0];
                    User32.COPYDATASTRUCT copyData = new User32.COPYDATASTRUCT();
                    // The byte count covers UTF-16 characters plus the terminating null. For
                    // "a.bcw", 5 characters give (5 + 1) * 2 = 12 bytes.
                    copyData.cbData = (fileToOpen.Length + 1) * 2;
                    copyData.lpData = Marshal.StringToHGlobalUni(fileToOpen);
                    // dwData tags the payload kind for the receiving window.
                    copyData.dwData = 1;
                    IntPtr copyDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(User32.COPYDATASTRUCT)));
                    Marshal.StructureToPtr(copyData, copyDataPtr, false);
                    foreach (Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
                    {
                        if (process.Id != Process.GetCurrentProcess().Id)
                        {
                            // SendMessage waits until the target has handled the message, so
                            // freeing both buffers after the loop does not pull memory from under
                            // the receiver.
                            User32.SendMessage(process.MainWindowHandle, 0x4A, IntPtr.Zero, copyDataPtr);
                        }
                    }
                    Marshal.FreeHGlobal(copyData.lpData);
                    Marshal.FreeHGlobal(copyDataPtr);
                    return;
                }

                // Any answer other than Yes ends this process and leaves the running copy alone.
                if (MessageBox.Show(Preferences.AppName + " is already running. Only one copy\r\nof " + Preferences.AppName + " may be running at any one time.\r\n\r\nWould you like to close the existing program and start this new copy?",
                    Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    return;
                }

                // Kills every other process of the same name and repeats until the mutex check no
                // longer reports another instance. Kill failures are ignored so one protected
                // process does not stop the loop.
                do
                {
                    foreach (Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
                    {
                        try
                        {
                            if (process.Id != Process.GetCurrentProcess().Id)
                            {
                                process.Kill();
                            }
                        }
                        catch {}
                    }
                } while (IsAnotherInstanceRunning());
            }

            Application.EnableVisualStyles();
            // A null or empty argument array starts with no file to open.
            if (args == null || args.Length == 0)
            {
                Application.Run(new FormMDI());
                return;
            }
            Application.Run(new FormMDI(args[0]));
        }

        /// <summary>
        /// Writes the exception to the Windows event log under the application name, then
        /// unsubscribes itself before re-raising through Application.OnThreadException. That way
        /// the re-raise goes to whatever handling remains instead of back into this method.
        /// </summary>
        private static void Handle_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Exception exception = e.Exception;
            try
            {
                string details = exception == null ? "Exception details unavailable" : exception.ToString();
                EventLog eventLog = new EventLog("", ".", Preferences.AppName);
                eventLog.WriteEntry(Preferences.AppName + " unhandled exception:\r\n\r\n" + details, EventLogEntryType.Error);
            }
            catch {}
            Application.ThreadException -= new ThreadExceptionEventHandler(Handle_ThreadException);
            Application.OnThreadException(exception);
        }

        /// <summary>
        /// Logs to both the application log and the event log. Any failure while logging is
        /// swallowed so the handler itself cannot throw.
        /// </summary>
        private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                string details = e.ExceptionObject.ToString();
                Logger.Log("Unhandled Exception: " + details + ": " + NowText());
                EventLog eventLog = new EventLog("", ".", Preferences.AppName);
                eventLog.WriteEntry(Preferences.AppName + " unhandled exception:\r\n\r\n" + e.ExceptionObject.ToString(), EventLogEntryType.Error);
            }
            catch {}
        }

        #endregion

        #region Form events

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Window painting is locked across the setup steps, and the finally block unlocks it and
        /// hides the splash even when a step throws.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                try
                {
                    User32.LockWindowUpdate(this.Handle);
                }
                catch {}
                // Runs before base.OnLoad and ApplyAccessLevels; the cached access details are
                // invalidated after the connection so the levels are worked out fresh.
                ConnectToBullChartsServer();
                base.OnLoad(e);
                _appRoot.InvalidateCachedAccessDetails();
                ApplyAccessLevels();
                LoadDotNetBar();
                // Defaults for the control-manager toolbar: blue colour, price style list, candle
                // plot.
                _controlManager.Color = Color.Blue;
                _controlManager.PlotStyleList = PlotStyleBox.StyleList.Price;
                _controlManager.PlotStyle = PlotStyle.Candle;
            }
            finally
            {
                try
                {
                    User32.LockWindowUpdate(IntPtr.Zero);
                    this.Update();
                }
                catch {}
                try
                {
                    FormSplash.HideSplash();
                }
                catch {}
            }

            // Alerts are loaded before their triggered history is handed to the control manager;
            // the history is read right after LoadAll.
            _appRoot.AlController.LoadAll();
            this.ControlManager.AlertHistory = _appRoot.AlController.TriggeredHistory;
            if (Registry.GetSetting("CheckBullChartsVersion", true))
            {
                checkForUpdate(false);
            }
            // Loads the data source before the managers below fill in from it. Each manager is
            // refreshed only if its panel load created it.
            SourceManager.LoadInitialSource(_appRoot);

            if (_symbolManager != null)
            {
                _symbolManager.RebuildEntireTree();
            }
            if (_scanManager != null)
            {
                _scanManager.LoadScans();
            }
            if (_workSpaceManager != null)
            {
                _workSpaceManager.Populate();
            }
            if (_layerManager != null)
            {
                _layerManager.Populate();
            }
            if (_alertManager != null)
            {
                _alertManager.Populate();
            }

            // Defers the rest of start-up to OnLoad2 after a 300 ms tick, so the form is shown
            // before files or workspaces open. OnLoad2 disables and disposes the timer on its
            // first tick.
            _hackTimer = new System.Windows.Forms.Timer();
            _hackTimer.Tick += new EventHandler(OnLoad2);
            _hackTimer.Interval = 300;
            _hackTimer.Enabled = true;

            timerSlideShow.Interval = Preferences.SlideShowSpeed;

            Bar managersBar = dotNetBarManager.Bars["DockBarManagers"];
            // Widens the floating managers bar to the dock bar's width when it is narrower; the
            // height is unchanged.
            if (DockBarManagers.Bounds.Width > managersBar.Bounds.Width)
            {
                managersBar.Size = new Size(DockBarManagers.Bounds.Width, managersBar.Bounds.Height);
            }
            managersBar.VisibleChanged += new EventHandler(DockBarManagers_VisibleChanged);
            UpdateSlideShowButtons();
        }

        public void refreshScanManager()
        {
            _scanManager.ReloadingScan();
        }

        /// <summary>
        /// Runs once. The timer is cleared on the first tick, and any later call finds _hackTimer
        /// null and returns. Priority is the command-line file, then the remembered workspace if
        /// its file exists, then a new chart window. A failure at one step shows a message and
        /// falls through to the next.
        /// </summary>
        private void OnLoad2(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    User32.LockWindowUpdate(this.Handle);
                }
                catch {}

                if (_hackTimer == null)
                {
                    return;
                }
                _hackTimer.Enabled = false;
                _hackTimer.Dispose();
                _hackTimer = null;

                bool openNewChart = true;
                if (_openFile != null)
                {
                    try
                    {
                        OpenFile(_openFile, false);
                        openNewChart = false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("File could not be opened:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }

                if (openNewChart && Preferences.RememberWorkspace)
                {
                    string lastWorkspace = Preferences.LastWorkspacePath;
                    if (File.Exists(lastWorkspace))
                    {
                        try
                        {
                            // _opening stops OnActiveFormChanged from saving IntelliCharts while
                            // the workspace windows are being created.
                            _opening = true;
                            OpenFile(lastWorkspace, true);
                            openNewChart = false;
                            _opening = false;
                        }
                        catch (Exception ex)
                        {
                            // Cleared here as well, since an exception skips the reset inside the
                            // try block and would otherwise leave IntelliCharts saving switched
                            // off.
                            _opening = false;
                            MessageBox.Show("Could not open last used workspace:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }

                if (openNewChart)
                {
                    NewChartWindow();
                    UpdateButtonStates();
                }
                UpdateButtonVisibility();
                UpdateButtonStates();
            }
            finally
            {
                try
                {
                    User32.LockWindowUpdate(IntPtr.Zero);
                }
                catch {}
            }
        }

        /// <summary>
        /// Runs Window_Activated for the new child before the base handling.
        /// </summary>
        protected override void OnMdiChildActivate(EventArgs e)
        {
            if (this.ActiveMdiChild != null)
            {
                Window_Activated(this.ActiveMdiChild, e);
            }
            base.OnMdiChildActivate(e);

            // Skipped while _initing is true, the value the field starts with.
            if (!_initing)
            {
                // WM_NCACTIVATE: draw only the active child's caption as active
                foreach (Form child in this.MdiChildren)
                {
                    if (this.ActiveMdiChild != child)
                    {
                        User32.SendMessage(child.Handle, 0x86, IntPtr.Zero, IntPtr.Zero);
                    }
                }
                if (this.ActiveMdiChild != null)
                {
                    User32.SendMessage(this.ActiveMdiChild.Handle, 0x86, new IntPtr(1), IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Keeps AppRoot.SelectedForm in step with the active MDI child. The previous chart's
        /// IntelliCharts and notes are saved before the switch, unless a workspace is opening. The
        /// UI is then refreshed for the new child.
        /// </summary>
        public void OnActiveFormChanged()
        {
            if (!(ActiveMdiChildEx is FormChart))
            {
                EndInstantRepeat();
            }

            // Kept so the IntelliCharts block below can tell a real switch from re-activating the
            // same chart.
            IFormChild previousForm = _appRoot.SelectedForm;
            if (_appRoot.SelectedForm is FormChart && Preferences.IntelliCharts && !_opening)
            {
                ((FormChart)_appRoot.SelectedForm).SaveIntelliCharts();
                ((FormChart)_appRoot.SelectedForm).Chart.SaveNotes();
            }

            _appRoot.SelectedForm = (IFormChild)ActiveMdiChildEx;
            if (_appRoot.SelectedForm is FormChart)
            {
                ((FormChart)_appRoot.SelectedForm).showIndicatorReports(true);
                ((FormChart)_appRoot.SelectedForm).updateChartRangeButton();
                // Clears every check in the templates bar first, then checks the form's template
                // file name, falling back to the chart's template path. If neither is set, nothing
                // stays checked.
                setCheckOnBarItemByPath("", "barTemplates", false);
                if (_appRoot.SelectedChartForm.TemplateFileName != null && _appRoot.SelectedChartForm.TemplateFileName.Length > 0)
                {
                    setCheckOnBarItemByPath(_appRoot.SelectedChartForm.TemplateFileName, "barTemplates", true);
                }
                else if (_appRoot.SelectedChartForm.Chart.templateFilePath != null && _appRoot.SelectedChartForm.Chart.templateFilePath.Length > 0)
                {
                    setCheckOnBarItemByPath(_appRoot.SelectedChartForm.Chart.templateFilePath, "barTemplates", true);
                }
            }

            if (ActiveMdiChildEx != null)
            {
                SetProgressBarVisible(((IFormChild)ActiveMdiChildEx).ShowProgressBar);
            }
            StatusTextChanged();

            if (ActiveMdiChildEx != null && _objToTab.Contains(ActiveMdiChildEx))
            {
                tabStrip.SelectedTab = _objToTab[ActiveMdiChildEx] as TabItem;
            }
            UpdateButtonVisibility();
            UpdateButtonStates();

            Form activeForm = ActiveMdiChildEx;
            if (activeForm != null)
            {
                // Remove then Add moves the form to the end, so the last entry in _zOrder is the
                // most recently activated form.
                _zOrder.Remove(activeForm);
                _zOrder.Add(activeForm);
            }
            // Minimized states are not recorded, so _lastWindowState holds the last Normal or
            // Maximized state.
            if (activeForm != null && activeForm.WindowState != FormWindowState.Minimized)
            {
                _lastWindowState = activeForm.WindowState;
            }
            CleanZOrderList();
            UpdateFormOwner();

            Bar managersBar = dotNetBarManager.Bars["DockBarManagers"];
            // Only a floating, non-auto-hide managers bar hosted in its own form is raised to
            // topmost.
            if (managersBar != null && managersBar.DockSide == eDockSide.None && !managersBar.AutoHide && managersBar.Parent is Form)
            {
                ((Form)managersBar.Parent).TopMost = true;
            }

            if (activeForm is FormScanResults && _scanManager != null)
            {
                _scanManager.SelectScan(((FormScanResults)activeForm).Scan);
            }
            if (activeForm is FormChart)
            {
                // A chart activation triggers a watchlist lookup for its symbol; false is the
                // argument passed here.
                ManageThreadWatchlistForSymbol(false);
            }

            if (activeForm is FormChart && _layerManager != null)
            {
                FormChart formChart = (FormChart)activeForm;
                _layerManager.CurrentFormChart = formChart;
                if (Preferences.IntelliCharts)
                {
                    // On a real switch the chart's studies are cleared and rebuilt from
                    // IntelliChart info. The layer manager's reconcile is stopped during the
                    // rebuild so it does not react to each study added, and alert info is synced
                    // on every chart activation.
                    if (activeForm != previousForm)
                    {
                        formChart.Chart.ClearStudies();
                        setLayerManagerStopReconcileValue(true);
                        formChart._chartCtl_ApplyIntelliChartInfo(null, null);
                        setLayerManagerStopReconcileValue(false);
                        formChart.Chart.WidgetPropChanged(formChart.Chart, new ChartObjectChangedEventArgs(ChartObjectChangedAction.Refresh));
                        formChart.Chart.LoadNotes();
                    }
                    AlController.SyncAlertInfo(formChart.Chart);
                }
            }
            else
            {
                // When the active form is not a chart, the layer manager no longer points at any
                // chart.
                _layerManager.CurrentFormChart = null;
            }
        }

        public void setLayerManagerStopReconcileValue(bool stopReconcile)
        {
            if (this.LayerManager != null)
            {
                this.LayerManager.stopReconcile = stopReconcile;
            }
        }

        /// <summary>
        /// Saves state while the child forms still exist: the workspace, grid info, then window
        /// bounds. The data source is shut down last.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            BelbeNix.Common.DButils.updateBullstoreInUse(false);
            // The first call returns the previous mode, and the second ORs 7 into it, so flags
            // already set are kept.
            uint errorMode = User32.SetErrorMode(7u);
            User32.SetErrorMode(7u | errorMode);
            Logger.Log("\r\nBegin OnClosing: " + NowText());

            if (SaveLastUsedWorkspace && Preferences.RememberWorkspace)
            {
                try
                {
                    string lastWorkspace = Preferences.LastWorkspacePath;
                    SaveWorkspace(lastWorkspace, false);
                    Logger.Log("\tFinishing SaveWorkspace: " + NowText());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not save your auto-remembered workspace:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            if (SaveGridInfo)
            {
                AlController.SerializeGridInfo();
            }

            // Bounds are saved only for a Normal window. An empty string is saved otherwise, and
            // the constructor reads it as a single element, so the next start opens maximized.
            if (this.WindowState == FormWindowState.Normal)
            {
                string location = string.Format("{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height);
                Registry.SaveSetting("Location", location);
            }
            else
            {
                Registry.SaveSetting("Location", "");
            }
            Logger.Log("\tFinishing Save to Registry: " + NowText());

            SourceManager.DataSource.ShutDown();
            Logger.Log("End OnClosing: " + NowText());
        }

        /// <summary>
        /// Saves the toolbar layout and slide-show speed, exits the message loop and finally
        /// releases the single-instance mutex so a new copy can start.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Logger.Log("Begin OnClosed: " + NowText());
            SetProgressBarVisible(false);

            if (_saveToolBarLayout && Preferences.RememberToolbarLayout)
            {
                try
                {
                    // Full-screen mode is left first, so the layout saved is the one shown outside
                    // full screen.
                    if (_fullScreen.IsFullScreen)
                    {
                        _fullScreen.IsFullScreen = false;
                    }
                    string layoutPath = Preferences.ToolbarLayoutPath;
                    string layoutDir = Path.GetDirectoryName(layoutPath);
                    // Creates the layout folder when it is missing so SaveDefinition has somewhere
                    // to write; any failure here is ignored.
                    if (!Directory.Exists(layoutDir))
                    {
                        Directory.CreateDirectory(layoutDir);
                    }
                    dotNetBarManager.SaveDefinition(layoutPath);
                    Logger.Log("\tFinish Save dotNetBarManager: " + NowText());
                }
                catch {}
            }

            Preferences.SlideShowSpeed = timerSlideShow.Interval;
            Logger.Log("\tBefore Application.Exit: " + NowText());
            Application.Exit();
            Logger.Log("End OnClosed: " + NowText());

            if (iMutex != null)
            {
                iMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Indicator reports close when the main window is minimized and reopen only when it comes
        /// back from minimized. _prevFormMdiState carries the last state between calls.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.WindowState == FormWindowState.Minimized)
            {
                if (_appRoot.SelectedForm is FormChart)
                {
                    ((FormChart)_appRoot.SelectedForm).closeIndicatorReports();
                }
            }
            else if (_prevFormMdiState == FormWindowState.Minimized && _appRoot.SelectedForm is FormChart)
            {
                ((FormChart)_appRoot.SelectedForm).showIndicatorReports(true);
            }
            _prevFormMdiState = this.WindowState;

            // Child windows are re-arranged on each resize only while a layout method other than
            // None is active.
            if (_mdiLayout != LayoutMethod.None)
            {
                LayoutWindows();
            }
        }

        #endregion

        #region Support Methods..............
        /// <summary>
        /// Activation order of child forms, oldest first and most recent last, kept by
        /// OnActiveFormChanged.
        /// </summary>
        IList _zOrder = new ArrayList();
        /// <summary>
        /// Starts Maximized and later holds the last non-minimized state of an activated child.
        /// </summary>
        FormWindowState _lastWindowState = FormWindowState.Maximized;
        MouseMode _mouseMode = new MouseMode();
        String _iconChar = "O";
        public Color DefaultColor = Color.Blue;
        public int DefaultThickness = 1;
        int _prevIcon = -1;
        Color _statusColor = Color.Black;
        Balloon dataAgentBalloon = new Balloon();
        private bool _saveLastUsedWorkspace = true;
        private bool _saveToolBarLayout = true;
        private bool _saveGridInfo = true;

        /// <summary>
        /// Built from the application base directory plus a temp subfolder, ending in a separator
        /// so file names can be appended directly.
        /// </summary>
        private string mainPath = AppDomain.CurrentDomain.BaseDirectory + "\\temp\\";
        public float dpiScale=1;
        /// <summary>
        /// Service names listed for handling that uses WebView2.
        /// </summary>
        string[] servicesUsingWebView2 = new string[]{ "DynamicDepth2", "NewsDesk", "NewsSearch", "NewsDiary", "SecuritySummary", "NewsPDF"};

        /// <summary>
        /// Starts with an empty name and DateTime.MinValue, so the first real click is never close
        /// in time to this entry.
        /// </summary>
        LastClickedItem lastClickedItem = new LastClickedItem("", DateTime.MinValue, false);
        #endregion Support Methods

        #region Save & Load workspace
        /// <summary>
        /// Period names used together with BarPeriodPrefix when saving and loading workspace
        /// settings.
        /// </summary>
        String[] BarPeriodArray = { "Day", "Week", "Month", "Quarter", "Year" };
        String BarPeriodPrefix = "ChartBarPeriod";
        #endregion Save & Load workspace

        /// <summary>
        /// Starts true; while it stays true, OnMdiChildActivate skips redrawing the child captions.
        /// </summary>
        private bool _initing = true;
        private ArrayList _allForms = new ArrayList();
        /// <summary>
        /// Holds the watchlist entries found for the selected stock by the lookup thread.
        /// </summary>
        private List<wlStock> watchlistForSelectedStock = new List<wlStock>();
        private string WatchlistReportScanSymbol = "";
    }
}
