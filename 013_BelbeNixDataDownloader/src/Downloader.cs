/*
 * Drives a tabbed window that starts end-of-day, snapshot and metaStockTab folder downloads, shows
 * their progress, and persists options through Settings.Instance, Config and the current user's
 * Run registry key. Work started here reports back through the notification handlers and the
 * Invoke* methods, which marshal onto the form's thread before touching controls. A one-second
 * timer runs an hourly all-databases pass: downloadAll locks the UI, and firstLoading walks
 * dbDropBx one entry per call, pressing downloadBtn_Click for each. Button captions such as
 * "Collect Now" and "Downloading" double as busy state that the timer and canRunProcess read, and
 * two toggles make a second press cancel a running download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using BelbeNix.Data.Downloader.MetaLibLibrary;
using System.Windows.Forms;
using System.Timers;
using BelbeNix.Controls;

namespace BelbeNix.Data.Downloader
{
	public class Downloader : Form
	{
		/// <summary>
		/// Set by SetDirty whenever an edited control changes. SaveSettings writes nothing while it
		/// is false and clears it after a successful save. The end-of-download handlers also read
		/// it to decide whether Apply is re-enabled.
		/// </summary>
		private bool bDirty = false;
		/// <summary>
		/// True while an end-of-day download started by downloadBtn_Click is in progress, so the
		/// next call to that handler takes its cancel branch. UpdateProgress clears it on the last
		/// event, and downloadBtn_Click clears it when the engine refuses to start.
		/// </summary>
		private bool bDownloadClicked = false;
		/// <summary>
		/// Same toggle for snapshot downloads. downloadSnapshotBtn_Click flips it, and it is
		/// cleared by UpdateSnapshotProgress on the last event or when DownloadSnapshot refuses to
		/// start.
		/// </summary>
		private bool bDownloadShapshotClicked = false;
		private Controller controller = null;
		/// <summary>
		/// Descriptions of ERROR notifications received before the last event of an end-of-day
		/// download. The list is cleared when a download starts, and each entry is appended on its
		/// own line to the final message.
		/// </summary>
		private List<string> downloadSummary = new List<string>();
		/// <summary>
		/// Same collection for snapshot downloads; UpdateSnapshotProgress fills it and
		/// downloadSnapshotBtn_Click clears it.
		/// </summary>
		private List<string> downloadSnapshotSummary = new List<string>();
        /// <summary>
        /// The list is wrapped in leading and trailing pipes so populateDbDropBox can match whole
        /// names by searching for "|" + name + "|". A file named NZ.sqlite finds "|NZ|", while
        /// Z.sqlite fails because "|Z|" is absent. The match is case-sensitive, so nz.sqlite is not
        /// listed.
        /// </summary>
        private string availableExchange = "|US|LSE|NZ|TSX|TSXV|COM|AMEX|INDEX|NASDAQ|NYSE|MFUND|";
        /// <summary>
        /// Read from the downloadInterData app setting by checkInterDownloadValue. When it is
        /// false, populateDbDropBox adds nothing, dbDropBx keeps its single initial entry and the
        /// constructor disables the box.
        /// </summary>
        private bool DoesDownloadInterData = true;
        /// <summary>
        /// Text of the dbDropBx entry currently in use, set by dbDropBx_SelectedIndexChanged and
        /// firstLoading. It decides which database downloads target, and whether SaveSettings
        /// writes the global schedule options or an InterSettings entry.
        /// </summary>
        private string selectedDB = "";
        /// <summary>
        /// Lets the first SelectedIndexChanged, raised when the constructor sets index 0 before the
        /// list is fully built, record selectedDB without reloading controls or dates.
        /// </summary>
        private bool FirstRun = true;
        private List<string> logList = new List<string>();
        /// <summary>
        /// Data versions of the Other_Sec_Groups and Other_Sec_Composition tables, as last read by
        /// getOtherSecVersions. After a download of the default database, UpdateProgress keeps the
        /// old values, rereads both and notifies the controller when either has changed.
        /// </summary>
        private long otherSecVersion = 0;
        private long otherSecComVersion = 0;
        /// <summary>
        /// Sorted names from DownloadEngine.getMetastockDbs. Each name is also the Name of its
        /// checkbox on metaStockTab, which is how saveCheckedMetastockDbs finds the boxes again.
        /// </summary>
        private List<string> dbList = new List<string>();
        private bool closeMiniLoginForm = false;
        /// <summary>
        /// Set by downloadBtn_Click during an all-databases pass when the selected database already
        /// matches the server version, just before it calls firstLoading to move on.
        /// </summary>
        public bool dbUpToDate = false;
        /// <summary>
        /// True while an all-databases pass is running. firstLoading does nothing when it is false,
        /// and downloadBtn_Click uses it to skip the "download again?" prompt. It starts true and
        /// is cleared when a pass finishes.
        /// </summary>
        public bool DoingFirstLoading = true;
        /// <summary>
        /// Time of the last warning shown by ShowWarningMessage. Starting at MinValue lets the
        /// first warning through; later ones within two minutes are dropped.
        /// </summary>
        public DateTime errorDateTime = DateTime.MinValue;
        /// <summary>
        /// Elapses every second despite its name, and OnHourlyTick decides when an interval has
        /// passed. System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
        /// handler goes through Invoke for UI work.
        /// </summary>
        private System.Timers.Timer hourlyTimer = new System.Timers.Timer(1000); //every second
        /// <summary>
        /// Snapshot mode last applied to the controls. refreshLoginDetails compares it with
        /// Settings.Instance.snapshotMode and rebuilds the snapshot controls only when the two
        /// differ.
        /// </summary>
        public SnapshotMode currentSnapshotMode = SnapshotMode.NONE;
        /// <summary>
        /// Start of the current check interval in Australian Eastern time, with seconds dropped.
        /// OnHourlyTick measures elapsed minutes from it.
        /// </summary>
        private DateTime previousDownloadAll = DateTime.Now;
        /// <summary>
        /// Records when the timer first found another download busy, and how many busy checks have
        /// followed since. If the count is non-zero and that time is more than 300 minutes old,
        /// OnHourlyTick restarts the application.
        /// </summary>
        private DateTime processRunningTime = DateTime.Now;
		private int processRunningCount = 0;
		/// <summary>
		/// Created on the thread that runs runPopulateMetastockDataProcess;
		/// populateMetastockBtn_Click sets its Cancel flag when the button reads "cancel". It stays
		/// null until that thread has started.
		/// </summary>
		private MetastockPopulator metalib;
		/// <summary>
		/// The per-user Run key and the value name under it. When
		/// startDownloaderWhenStartWindowsCkb is checked, the value holds the executing assembly's
		/// path so Windows launches the program at logon.
		/// </summary>
		private const string		cRegistryStartupPath			= @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string		cRegistryStartupKey				= "bcdownloader";
        /// <summary>
        /// Within an all-databases pass, true for the first firstLoading call so the entry at index
        /// 0 is downloaded before the list is advanced. downloadAll sets it back to true.
        /// </summary>
        private bool firstTimeRunning = true;
		private DownloadEngine downloadEngine = DownloadEngine.Instance;
		private DailyRunScheduler dailyRunScheduler = DailyRunScheduler.Instance;
		private SnapshotRunScheduler snapshotRunScheduler = SnapshotRunScheduler.Instance;
        /// <summary>
        /// Filled through the out argument of DownloadEngine.GetLatestAvailableDownloadDate in
        /// getFrom_ToDates. downloadBtn_Click compares it with the local data version to decide
        /// whether the database is current.
        /// </summary>
        public long DataVersionServer = 0;
        /// <summary>
        /// Suppresses message boxes for programmatic runs started by the timer pass or by the
        /// click* entry points. The completion handlers clear it again so later manual downloads
        /// report normally.
        /// </summary>
        public bool quietMode = false;
        /// <summary>
        /// Each field holds the delegate most recently built by the matching Invoke* method; the
        /// delegate is rebuilt on every call and passed straight to Invoke.
        /// </summary>
        public delegateMetastockComplete metastockComplete;
        public delegateUpdateProgressBar updateProgressBarMetastock;
        public delegateUpdateLblProgressBar updateLblProgressBarMetastock;
        public delegateMetastockBtnText updateLblMetastockBtnTxt;
        public delegateFinishProgressBar updateFinishProgressBarMetastock;

        private IContainer components = null;
        private Button applyBtn;
        private Button cancelBtn;
        private TabPage loginTab;
        private Button okBtn;
        private TabControl tabControl;
        private TabPage connectionTab;
        private CheckBox savePwdBtwSessionsCkb;
        private TextBox pwdTb;
        private TextBox uidTb;
        private Label passwordLbl;
        private Label userIdLbl;
        private TextBox portTb;
        private TextBox serverTb;
        private Label portLbl;
        private Label serverLbl;
        private TabPage endOfDayPage;
        private TextBox noteTb;
        private CheckBox clearAndRebuildTablesCkb;
        private CheckBox updateAdditionalTablesCkb;
        private Button downloadBtn;
        private DateTimePicker toDateDtPk;
        private DateTimePicker fromDateDtPk;
        private Label collectToLbl;
        private Label collectFromLbl;
        private DateTimePicker dailyScheduledRunTimePk;
        private CheckBox enableDailyRunScheduleCkb;
        private ProgressBar downloadPgb;
        private CheckBox overrideExistingDataCkb;
        private Label runningInformationLbl;
        private Label initialisingLbl;
        private Button aboutBtn;
        private TabPage eventViewerTab;
        private LinkLabel logFileLinkLbl;
        private CheckBox startDownloaderWhenStartWindowsCkb;
        private TabPage snapshotPage;
        private Button downloadSnapshotBtn;
        private ProgressBar downloadSnapshotPgb;
        private Label runningSnapshotInformationLbl;
        private TextBox logFileLocationTb;
        private Label lastUpdateLbl;
        private CheckBox autoDownloadSnapshotChkbx;
        private Label nextTimeDownloadLbl;
        private ComboBox dbDropBx;
        private CheckBox downloadIntradayChkbx;
        private CheckBox includeIntradayChkbx;
        private TabPage metaStockTab;
        private Button populateMetastockBtn;
        private ProgressBar progressBarMetaStock;
        private Label LblProgressMetastock;
        private Label DateLastUpdateLbl;
        private Label nextDataCheckLbl;
        private Label label1;
        private Button closeBtn;

		/// <summary>
		/// Order matters in the constructor. Controls must exist before getOtherSecVersions and the
		/// checkbox layout run. Setting SelectedIndex to 0 raises the first SelectedIndexChanged,
		/// which FirstRun absorbs after storing selectedDB. The other databases are added
		/// afterwards, so the box is disabled when nothing was added. The mode from
		/// getSnapshotDetails is stored in Settings before refreshSnapshotComponents reads it.
		/// </summary>
		public Downloader(Controller controller)
		{
            // Set first so MetastockDownloader can reach this form from any later call, including
            // the progress callbacks.
            MetastockDownloader.parentForm = this;
            this.controller = controller;
			InitializeComponent();

            getOtherSecVersions();
            renderMetastockDbsChkBx();
            progressBarMetaStock.Visible = false;
            LblProgressMetastock.Visible = false;
          
            nextTimeDownloadLbl.Text = "";
            dbDropBx.SelectedIndex = 0;
            checkInterDownloadValue();
            populateDbDropBox();
            if (dbDropBx.Items.Count == 1)
            {
                dbDropBx.Enabled = false;
            }
            Logger.LogInfo("GetUserPlan from Downloader function");
            // getSnapshotDetails returns the snapshot mode as an int and fills
            // DownloadEngine.snapshotTime through its out argument. The int is cast to
            // SnapshotMode a few lines below.
            int mode = DownloadEngine.getSnapshotDetails(out DownloadEngine.snapshotTime);
            setVisibleProgressBarMetastock(false);
            populateMetastockBtn.Text = "Collect Now";
            Settings.Instance.snapshotMode = (SnapshotMode)mode;

            currentSnapshotMode = Settings.Instance.snapshotMode;
            refreshSnapshotComponents();
            Cursor = Cursors.Arrow;
            // Registers this form with DownloadEngine and Logger so those classes can call back
            // into it.
            DownloadEngine.downloaderForm = this;
            Logger.downloaderForm = this;

            // The interval is anchored to the top of the current hour in Australian Eastern time.
            // If the form is built at 14:25 there, previousDownloadAll becomes 14:00 and the first
            // all-databases pass fires on the tick at or after 15:00.
            DateTime mytime = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
            previousDownloadAll = new DateTime(mytime.Year, mytime.Month, mytime.Day, mytime.Hour,0 , 0);
            hourlyTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnHourlyTick);
            hourlyTimer.Start();
            // The countdown label is shown only when Utils.IsServer is true.
            nextDataCheckLbl.Visible = (Utils.IsServer) ? true : false;
        }
        /// <summary>
        /// Reads both table versions through DataUpdater.CheckTableAndGetDataVersion with an empty
        /// first argument. downloadBtn_Click treats an otherSecVersion below zero as a reason to
        /// download even when the dates are already covered.
        /// </summary>
        public void getOtherSecVersions()
        {
            otherSecComVersion = DataUpdater.CheckTableAndGetDataVersion("", "Other_Sec_Composition");
            otherSecVersion = DataUpdater.CheckTableAndGetDataVersion("", "Other_Sec_Groups");
        }
        /// <summary>
        /// Both versions stay zero until getOtherSecVersions next runs; downloadBtn_Click rereads
        /// them before each start.
        /// </summary>
        public void setOtherSecVersionsToZero()
        {
            otherSecComVersion = 0;
            otherSecVersion = 0;
        }
        /// <summary>
        /// Runs on a thread-pool thread every second. It first restarts the application if another
        /// download has been reported busy for more than 300 minutes. It then either starts an
        /// all-databases pass when the interval has elapsed or refreshes the countdown label.
        /// </summary>
        public void OnHourlyTick(Object src, ElapsedEventArgs e)
        {
            // processRunningCount is non-zero only after the busy loop below has found a download
            // in progress. processRunningTime marks the first such check, so 300 minutes of
            // continuous busy checks trigger the restart.
            if (processRunningCount > 0)
            {
                    if ((DateTime.Now - processRunningTime).TotalMinutes > 300)
                    {
                        this.Invoke(new MethodInvoker(delegate
                        {
                            // cmd waits about six seconds with timeout before starting the
                            // executable again, which gives controller.Close time to shut this
                            // instance down. The path is quoted so spaces in it survive.
                            string sargument = "/c \"@ECHO OFF & timeout /t 6 > nul & start \"\" \"$[APPPATH]$\" & exit\"";
                            sargument = sargument.Replace("$[APPPATH]$", Application.ExecutablePath);
                            Process.Start("cmd", sargument);
                            controller.Close();
                            return;
                        }));
                    }
            }
            DateTime mytime = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
            TimeSpan span = (mytime - previousDownloadAll);
            // The default interval is 60 minutes from previousDownloadAll. When that anchor falls
            // in the first half of hour 19, the interval runs to minute 40 of the current hour
            // instead. An anchor of 19:00 gives 40 minutes, so the pass fires at 19:40, the anchor
            // moves to 19:40, and later passes follow at 20:40 and 21:40.
            int interval = 60;
            if (previousDownloadAll.Hour == 19 && previousDownloadAll.Minute < 30)
            {
                DateTime tempDate = new DateTime(mytime.Year, mytime.Month, mytime.Day, mytime.Hour, 40, 0);
                interval = (int)(tempDate - previousDownloadAll).TotalMinutes;
            }
            if (span.TotalMinutes >= interval)
            {
                // The anchor advances before the day and hour checks, so a skipped tick still
                // waits a full interval. The minute is kept, which is how a 19:40 run shifts later
                // passes to minute 40.
                previousDownloadAll = new DateTime(mytime.Year, mytime.Month, mytime.Day, mytime.Hour, mytime.Minute, 0);
                // Passes run only from 08:00 to 21:59 Eastern time, never on Sunday, and on
                // Saturday only until 13:59. Outside the hour window the anchor snaps back to the
                // top of the hour (22:40 becomes 22:00), so checks fall on the hour until the next
                // morning.
                if (mytime.Hour >= 8 && mytime.Hour <= 21)
                {
                    if ((mytime.DayOfWeek == DayOfWeek.Sunday))
                    {
                       return;
                    }
                    if ((mytime.DayOfWeek == DayOfWeek.Saturday) && (mytime.Hour > 13))
                    {
                        return;
                    }
                    // Tries up to six times. Each attempt either starts the pass or counts another
                    // busy check, and every attempt is followed by a five-minute sleep on the
                    // timer thread, including the one that started the pass.
                    bool isProcessedDownload = true;
                    int busyTryCount = 0;
                    while (isProcessedDownload)
                    {
                        busyTryCount++;
                        // A download counts as running when downloadBtn reads "Cancel" or
                        // "Downloading", or downloadSnapshotBtn reads "Cancel". The comparisons
                        // are made on lowercased text.
                        if (downloadBtn.Text.ToLower() != "cancel" && downloadSnapshotBtn.Text.ToLower() != "cancel" && downloadBtn.Text.ToLower() != "downloading")
                        {
                            Logger.LogInfo("---All DBs Check at " +  mytime.ToString() + " with Interval:" +  interval +" mins ----------------");
                            isProcessedDownload = false;
                            processRunningCount = 0;
                            // A successful start resets the busy counter, restarts
                            // processRunningTime and then runs downloadAll on the UI thread.
                            // Invoke blocks this thread until downloadAll returns.
                            processRunningTime = DateTime.Now;
                            this.Invoke(new MethodInvoker(delegate
                            {
                                downloadAll();
                                return;
                            }));
                        }
                        else
                        {
                            // Only the first busy check of a stretch records the time, so
                            // processRunningTime marks the start of the busy stretch rather than
                            // the latest check.
                            if (processRunningCount == 0)
                            {
                                processRunningTime = DateTime.Now;
                            }
                            processRunningCount++;
                            Logger.LogInfo("---All DBs Check:There is another process running ----------------");
                        }
                        Thread.Sleep(300000); //sleep for 5 minutes;
                        if (busyTryCount > 5)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    previousDownloadAll = new DateTime(mytime.Year, mytime.Month, mytime.Day, mytime.Hour, 0, 0);
                }
            }
            else
            {
                try
                    {
                        // Counts down to previousDownloadAll plus the interval, built from days,
                        // hours, minutes and seconds with zero parts left out and plurals added.
                        // 25 minutes 3 seconds gives "Next Data Check: 25 mins 3 secs ".
                        this.Invoke(new MethodInvoker(delegate
                        {
                            TimeSpan s = (previousDownloadAll.AddMinutes(interval) - DateTime.Now);
                            string stxt = "";
                            if (s.Days > 0)
                            {
                                stxt += s.Days + " day" + (s.Days > 1 ? "s" : "") + " ";
                            }
                            if (s.Hours > 0)
                            {
                                stxt += s.Hours + " hr" + (s.Hours > 1 ? "s" : "") + " ";
                            }
                            if (s.Minutes > 0)
                            {
                                stxt += s.Minutes + " min" + (s.Minutes > 1 ? "s" : "") + " ";
                            }
                            if (s.Seconds > 0)
                            {
                                stxt += s.Seconds + " sec" + (s.Seconds > 1 ? "s" : "") + " ";
                            }
                            nextDataCheckLbl.Text = "Next Data Check: " + stxt;
                            return;
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Invoke throws when the form has no window handle or has been disposed.
                        // The exception is discarded and the countdown is skipped for that tick.
                        ex.ToString();
                    }
            }
        }
        /// <summary>
        /// Marshals downloadAll onto the UI thread for callers on other threads; Invoke waits until
        /// downloadAll has returned.
        /// </summary>
        public void invokeDownloadAll()
        {
            this.Invoke(new MethodInvoker(delegate
            {
                downloadAll();
                return;
            }));
        }
        /// <summary>
        /// Starts an all-databases pass. It disables the controls a user could change mid-pass,
        /// rewinds dbDropBx to index 0, and sets DoingFirstLoading and firstTimeRunning so
        /// firstLoading downloads the first entry before stepping through the rest.
        /// </summary>
        public void downloadAll()
        {
            Logger.LogInfo("Run downloadAll()");
            Cursor = Cursors.WaitCursor;
            tabControl.Enabled = false;
            downloadBtn.Text = "Downloading";
            downloadBtn.Enabled = false;
            fromDateDtPk.Enabled = false;
            toDateDtPk.Enabled = false;

            dbDropBx.Enabled = false;
            enableDailyRunScheduleCkb.Enabled = false;
            dailyScheduledRunTimePk.Enabled = false;
            dbDropBx.SelectedIndex = 0;
            DoingFirstLoading = true;
            firstTimeRunning = true;
            firstLoading();
        }
        /// <summary>
        /// Builds one checkbox per database from DownloadEngine.getMetastockDbs in a grid five
        /// wide, then moves the progress bar, its label and the button below the grid. Column
        /// spacing is the tab width divided by five. At width 451 the columns sit at x 20, 110,
        /// 200, 290 and 380, and rows start at y 35 with 25 pixels between them.
        /// </summary>
        public void renderMetastockDbsChkBx()
        {
            string strCheckedDbs = "";
            string[] strAlldbs = DownloadEngine.getMetastockDbs().Split('|');
            int mwidth = metaStockTab.Width;
            int rightMargin = 20;
            int topMargin = 10;
            int vSpace = 25;
            int hSpace = 10;
            int nSpace = 0;
            int perRow = 5;
            int nRow = 1;
            hSpace = mwidth / perRow;
            // Saved choices come from Config as a pipe-joined list and are wrapped in pipes so
            // whole names can be found. "LSE|US" becomes "|LSE|US|", which contains "|US|" but not
            // "|U|".
            strCheckedDbs = "|" + (Config.settings.ContainsKey("MetastockCheckedDbs") ? Config.settings["MetastockCheckedDbs"] : "") + "|";
            // Empty pieces from leading, trailing or doubled pipes are dropped before sorting.
            foreach (string strDb in strAlldbs)
            {
                if (strDb.Length > 0)
                {
                    dbList.Add(strDb);
                }
            }
            dbList.Sort();
            foreach (string sdb in dbList)
            {
                CheckBox box = new CheckBox();
                // The "US" box gets an asterisk in its caption, but its Name stays "US" so lookups
                // by name still work. The note label added at the end explains the asterisk.
                if (sdb != "US")
                {
                    box.Text = sdb;
                }
                else
                {
                    box.Text = sdb +"*";
                }
                box.Name = sdb;               
                box.AutoSize = true;
                
                box.Location = new Point(rightMargin + (hSpace * nSpace), (nRow * vSpace) + topMargin);
                box.CheckedChanged += new System.EventHandler(this.box_CheckedChanged);
                if (strCheckedDbs.IndexOf("|" + sdb + "|") > -1)
                {
                    box.Checked = true;
                }
                                  
                metaStockTab.Controls.Add(box);
                nSpace++;
                if (nSpace == perRow)
                {
                    nRow++;
                    nSpace = 0;
                }
            }
            // Layout below the grid, traced for seven databases. The grid ends on row 2, so the
            // progress bar goes to row 4 at y 110. Its label keeps the original 19-pixel gap above
            // it at y 91, and the button goes to row 5 at y 145.
            nRow = nRow + 2;
            int nHeightDif = progressBarMetaStock.Location.Y - LblProgressMetastock.Location.Y;
            progressBarMetaStock.Location = new Point(progressBarMetaStock.Location.X,(nRow * vSpace) + topMargin);
            LblProgressMetastock.Location = new Point(LblProgressMetastock.Location.X, progressBarMetaStock.Location.Y - nHeightDif);
            nRow++;
            populateMetastockBtn.Location = new Point(populateMetastockBtn.Location.X,(nRow * vSpace) + topMargin + 10);
            Label lblNote = new Label();
            lblNote.AutoSize = true;
            lblNote.Location = new Point(rightMargin, metaStockTab.Height - 20);
            lblNote.Text =  "NOTE: US = NYSE + AMEX + NASDAQ + INDEX";
            metaStockTab.Controls.Add(lblNote);
        }
        /// <summary>
        /// Every checkbox created above shares this handler, so any tick change enables Apply. The
        /// selection is written to Config only by SaveSettings.
        /// </summary>
        private void box_CheckedChanged(object sender, EventArgs e)
        {
            SetDirty();
        }
        /// <summary>
        /// Joins the names of checked boxes in dbList's sorted order with pipes and no outer
        /// separators (for example "LSE|US"), and stores the result under MetastockCheckedDbs. With
        /// nothing checked it stores an empty string, which populateMetastockBtn_Click treats as
        /// nothing to collect.
        /// </summary>
        public void saveCheckedMetastockDbs()
        {
            string strCheckedDbs = "";
            string sSep = "|";
            foreach (string strDb in dbList) 
            {
                if (metaStockTab.Controls[strDb] != null && metaStockTab.Controls[strDb] is CheckBox && ((CheckBox)metaStockTab.Controls[strDb]).Checked)
                {
                    if(strCheckedDbs.Length == 0)
                    {
                        sSep = "";
                    }
                    else
                    {
                        sSep = "|";
                    }
                    strCheckedDbs = strCheckedDbs + sSep + strDb;
                }
            }
            Config.updateSettings("MetastockCheckedDbs", strCheckedDbs);
        }
        /// <summary>
        /// Chooses the target folder and starts MetastockDownloader on a new thread. The folder
        /// picker appears when no MetaStockDataPath is configured, or when the configured or
        /// default folder did not exist; cancelling it abandons the download. Otherwise the
        /// progress bar is shown and the button stays locked until the worker reports back through
        /// the Invoke* methods.
        /// </summary>
        public void downloadMetastockData()
        {          
            //check both settings and actual folder
            string Metastockdatafolder = @"C:\BelbeNixData\".Replace('\\', Path.DirectorySeparatorChar);
            bool CanCheckFolder = true;
            bool DoDownload = true;
            if (Config.settings.ContainsKey("MetaStockDataPath"))
            {
                Metastockdatafolder = Config.getValueByKey("MetaStockDataPath");
                CanCheckFolder = false;
            }
            bool folderExisted = true;
            // folderExisted false means this call has just created the folder. The folder is
            // then offered for confirmation, and it is removed if the user picks a different one.
            if (!Directory.Exists(Metastockdatafolder))
            {
                Directory.CreateDirectory(Metastockdatafolder);
                folderExisted = false;
                CanCheckFolder = true;
            }
            if (CanCheckFolder)
            {

                FolderSelectDialog dlg = new FolderSelectDialog();
                dlg.InitialDirectory = Metastockdatafolder;
                dlg.Title = "Select a MetaStock Data folder";
                if (dlg.Show(this.Handle))
                {
                    // The stored path gets a trailing backslash, so comparing it with the default
                    // folder, which also ends in one, can match.
                    string newfolder = dlg.FileName + @"\";

                    if (Metastockdatafolder != newfolder && !folderExisted)
                    {
                        Directory.Delete(Metastockdatafolder);
                    }
                    Config.updateSettings("MetaStockDataPath", newfolder);
                }
                else
                {
                    DoDownload = false;
                }
            }
            if (DoDownload)
            {
                setVisibleProgressBarMetastock(true);
                populateMetastockBtn.Text = "Downloading";
                populateMetastockBtn.Enabled = false;
                Thread runDownloadProcessThread = new Thread(new ThreadStart(runDownloadMetastockDataFromServer));
                runDownloadProcessThread.Start();
            }
        }
        /// <summary>
        /// Thread entry point. It sets parentForm again on the worker thread before the blocking
        /// download call, so callbacks reach this form.
        /// </summary>
        public void runDownloadMetastockDataFromServer()
        {
               MetastockDownloader.parentForm = this;
               MetastockDownloader.DownloadMetastockDataFromServer();
        }
        /// <summary>
        /// Aligns the snapshot tab and the intraday checkboxes with Settings.Instance.snapshotMode.
        /// NONE removes the tab and HOURLY shows it. LIVE shows it only when the intraday sqlite
        /// file exists in the database directory; otherwise it resets and saves the intraday flags.
        /// Any other mode above NONE clears the intraday flags without saving and hides the tab.
        /// </summary>
        public void refreshSnapshotComponents()
        {
            if (Settings.Instance.snapshotMode > SnapshotMode.NONE)
            {
                generateLastSnapshotUpdateLabel();
                if (Settings.Instance.snapshotMode == SnapshotMode.LIVE)
                {
                    if (File.Exists(DataUpdater.getDbDirectory() + "BC_intraday.sqlite"))
                    {
                        // The first time the intraday database is seen, both intraday options are
                        // switched on and saved. FirstTimeDetectIntradayDB then stays false until
                        // the file disappears, so later user choices are kept.
                        if (Settings.Instance.FirstTimeDetectIntradayDB)
                        {
                            Settings.Instance.FirstTimeDetectIntradayDB = false;
                            Settings.Instance.DownloadIntradayMinuteData = true;
                            Settings.Instance.DownloadIntradayMinuteDataInSnapshot = true;
                            Settings.Instance.Save();
                        }
                        downloadIntradayChkbx.Checked = Settings.Instance.DownloadIntradayMinuteData;
                        includeIntradayChkbx.Checked = Settings.Instance.DownloadIntradayMinuteDataInSnapshot;
                        // downloadIntradayChkbx sits on the end-of-day page and is shown only for
                        // the index-0 default database. includeIntradayChkbx on the snapshot page
                        // is always shown in this branch.
                        downloadIntradayChkbx.Visible = (selectedDB == "ASX");
                        includeIntradayChkbx.Visible = true;
                        ShowSnapshotTab();
                    }
                    else
                    {
                        Settings.Instance.FirstTimeDetectIntradayDB = true;
                        Settings.Instance.DownloadIntradayMinuteData = false;
                        Settings.Instance.DownloadIntradayMinuteDataInSnapshot = false;
                        Settings.Instance.Save();
                    }
                }
                else if (Settings.Instance.snapshotMode == SnapshotMode.HOURLY)
                {
                    ShowSnapshotTab();
                }
                else
                {
                    Settings.Instance.DownloadIntradayMinuteDataInSnapshot = false;
                    Settings.Instance.DownloadIntradayMinuteData = false;
                    downloadIntradayChkbx.Visible = false;
                    includeIntradayChkbx.Visible = false;
                    hideSnapshotTab();
                }
                
            }
            else
            {
                tabControl.TabPages.Remove(snapshotPage);
            }
        }

        /// <summary>
        /// Hides both intraday checkboxes when the intraday database file is absent. It never shows
        /// them, so callers set visibility first.
        /// </summary>
        private void CheckIntradayDBAvailibility()
        {
            if (!File.Exists(DataUpdater.getDbDirectory() + "BC_intraday.sqlite"))
            {
                downloadIntradayChkbx.Visible = false;
                includeIntradayChkbx.Visible = false;
            }
        }
        /// <summary>
        /// Advances an all-databases pass by one entry per call and downloads it. With entries A,
        /// B, C and "All DB", the first call downloads A, the next calls select and download B and
        /// then C, and the call that reaches "All DB" ends the pass. With a single entry, the call
        /// after it ends the pass. Ending re-enables the controls, runs collection through
        /// populateMetastockBtn_Click, clears DoingFirstLoading and rewinds to index 0.
        /// </summary>
        public void firstLoading()
        {
            if (DoingFirstLoading) {
                if (dbDropBx.SelectedIndex > 0)
                {
                    // Pauses two seconds before every entry after the first. This runs on the UI
                    // thread, so the window does not respond during the pause.
                    Thread.Sleep(2000);
                }
                // InitFromToDates runs here for the entry that is still selected. Advancing
                // SelectedIndex below raises dbDropBx_SelectedIndexChanged, which reloads the
                // options and dates for the new entry before downloadBtn_Click reads the pickers.
                InitFromToDates();
                quietMode = true; // not to popup messagebox
                bool isFinish = false;
                if (!firstTimeRunning)
                {
                    if (dbDropBx.Items.Count - 1 > dbDropBx.SelectedIndex)
                    {
                        dbDropBx.SelectedIndex = dbDropBx.SelectedIndex + 1;
                        selectedDB = dbDropBx.Items[dbDropBx.SelectedIndex].ToString();
                        if (selectedDB.ToLower() == "all db")
                        {
                            isFinish = true;
                            fromDateDtPk.Enabled = true;
                            toDateDtPk.Enabled = true;
                            Cursor = Cursors.Arrow;
                            tabControl.Enabled = true;
                            dbDropBx.Enabled = true;
                            enableDailyRunScheduleCkb.Enabled = true;
                            dailyScheduledRunTimePk.Enabled = true;
                        }
                    }
                    else
                    {
                        isFinish = true;
                        Cursor = Cursors.Arrow;
                        tabControl.Enabled = true;
                        dbDropBx.Enabled = dbDropBx.Items.Count > 1;
                        enableDailyRunScheduleCkb.Enabled = true;
                        dailyScheduledRunTimePk.Enabled = enableDailyRunScheduleCkb.Checked;
                    }
                    if (isFinish)
                    {
                        fromDateDtPk.Enabled = true;
                        toDateDtPk.Enabled = true;
                        populateMetastockBtn_Click(populateMetastockBtn, null);
                        // dbUpToDate is cleared and the list rewound so the next pass starts from
                        // a clean state. selectedDB is also set explicitly, not only through the
                        // change event.
                        DoingFirstLoading = false;
                        dbUpToDate = false;
                        dbDropBx.SelectedIndex = 0;
                        selectedDB = dbDropBx.Items[dbDropBx.SelectedIndex].ToString();
                        Logger.LogInfo("---All Dbs Check is finished----------------");
                        return;
                    }
                }
                firstTimeRunning = false;
                Logger.LogInfo("Download button click programmatically for " + selectedDB);
                // downloadBtn_Click may call firstLoading again before returning when the entry is
                // already up to date, so a run of current databases advances through nested calls.
                downloadBtn_Click(null, null);
                if (dbUpToDate)
                {
                    dbUpToDate = false;
                }
                
            }
        }
        /// <summary>
        /// A missing downloadInterData setting leaves the default of true. Any value other than
        /// "true", compared case-insensitively, turns it off.
        /// </summary>
        private void checkInterDownloadValue()
        {
            if (ConfigurationManager.AppSettings["downloadInterData"] != null)
            {
                if (ConfigurationManager.AppSettings["downloadInterData"].ToLower() == "true")
                {
                    DoesDownloadInterData = true;
                }
                else
                {
                    DoesDownloadInterData = false;
                }
            }
        }
        /// <summary>
        /// Adds one entry per *.sqlite file in the database directory whose name appears in
        /// availableExchange, skipping files whose lowercase path contains either of the two
        /// excluded substrings. InitializeComponent already puts one entry in the list, so "All DB"
        /// is appended whenever the directory exists.
        /// </summary>
        private void populateDbDropBox()
        {
            if (!DoesDownloadInterData)
            {
                return;
            }
            string dbDirectory = DataUpdater.getDbDirectory();
            if (Directory.Exists(dbDirectory))
            {
                string[] fileArray = Directory.GetFiles(dbDirectory, "*.sqlite");
                string exchange = "";
                foreach (string f in fileArray)
                {
                    if (f.ToLower().IndexOf("bullstore") > -1 || f.ToLower().IndexOf("bulluser") > -1)
                    {
                        continue;
                    }
                    exchange = Path.GetFileNameWithoutExtension(f);
                    if (availableExchange.IndexOf("|" + exchange + "|") > -1)
                    {
                        dbDropBx.Items.Add(exchange);
                    }
                }
                if (dbDropBx.Items.Count > 0)
                {
                    dbDropBx.Items.Add("All DB");
                }
            }
            else
            {
                // When the directory is absent, an error box is shown and the list keeps only its
                // initial entry.
                MessageBox.Show("Database Directory not found", dbDirectory + " doesn't exist.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
		/// <summary>
		/// Exposes the live checkbox state, which can differ from the saved setting until
		/// SaveSettings runs.
		/// </summary>
		public bool DownloadIntradayChecked
		{
			get{ return downloadIntradayChkbx.Checked; }
		}		

		/// <summary>
		/// DataUpdater.getLastSnapshotTime returns DateTime.MinValue when there is no snapshot,
		/// which blanks the label. Otherwise the time is shown as dd-MMM-yyyy HH:mm.
		/// </summary>
		public void generateLastSnapshotUpdateLabel()
		{
			DateTime lastSnapshotTime = DataUpdater.getLastSnapshotTime();
			if (lastSnapshotTime != DateTime.MinValue)
			{
				lastUpdateLbl.Text = "Last Snapshot: " + lastSnapshotTime.ToString("dd-MMM-yyyy HH:mm");
			}
			else
			{
				lastUpdateLbl.Text = "";
			}			
		}
		/// <summary>
		/// Saves the settings and then calls Close. OnFormClosing turns Close into Hide unless
		/// Windows is shutting down, so the form is hidden rather than destroyed.
		/// </summary>
		private void okBtn_Click(object sender, EventArgs e)
		{
			SaveSettings();
			this.DialogResult = DialogResult.OK;
			DownloadEngine.resetServerName();
			Close();
		}

		private void cancelBtn_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Builds the countdown text on the calling thread and marshals only the label update.
		/// Seconds are truncated to whole seconds, so 3725.9 gives "Next Download:1 hr 2 mins 5
		/// secs "; zero or negative seconds blank the label.
		/// </summary>
		public void updateCountdownSnapshotLabel(double seconds)
		{
			string nextTimeStr = "";
			if (seconds > 0)
			{
				nextTimeStr = nextTimeStr + "Next Download:";
                TimeSpan s = new TimeSpan(0, 0, (int)seconds);
                if (s.Days > 0)
                    {
                    nextTimeStr += s.Days + " day" + (s.Days > 1 ? "s" : "") + " ";
                    }
                    if (s.Hours > 0)
                    {
                    nextTimeStr += s.Hours + " hr" + (s.Hours > 1 ? "s" : "") + " ";
                    }
                    if (s.Minutes > 0)
                    {
                    nextTimeStr += s.Minutes + " min" + (s.Minutes > 1 ? "s" : "") + " ";
                    }
                    if (s.Seconds > 0)
                    {
                    nextTimeStr += s.Seconds + " sec" + (s.Seconds > 1 ? "s" : "") + " ";
                    }

            }
			this.Invoke(new MethodInvoker(delegate
			{
				nextTimeDownloadLbl.Text = nextTimeStr;
				return;
			}));
		}

		/// <summary>
		/// Saves pending changes, then re-reads the snapshot mode so the snapshot tab and the
		/// intraday boxes match the saved state.
		/// </summary>
		private void applyBtn_Click(object sender, EventArgs e)
		{
			SaveSettings();
			refreshSnapshotComponents();
		}
		/// <summary>
		/// Rewrites timing messages into readable text. "Timing^^Loaded prices^^83500ms" splits on
		/// "^^" into three parts and becomes "Loaded prices in 1 min 23 secs ". Messages without
		/// "Timing", or with fewer than three parts, pass through unchanged.
		/// </summary>
		private string formatLogMessage(string message)
		{
			string newmessage = message;

			if (message.IndexOf("Timing")>-1)
			{
				string[] messages = message.Split(new string[] { "^^" }, StringSplitOptions.None);
				if (messages.Length>=3)
				{
					newmessage = messages[1] + " in " +  processTime(messages[2]);
				}
			}

			return newmessage;
		}
		/// <summary>
		/// Strips "ms", parses the rest as milliseconds with the current culture, and lists the
		/// non-zero hours, minutes and seconds. When all three are zero the milliseconds are shown
		/// instead, so "450ms" becomes "450 ms". Unparsable input returns an empty string.
		/// </summary>
		private string processTime(string time)
		{
			double lms = 0;
			string sNewTime = "";
			time = time.Replace("ms", "");
			if (double.TryParse(time, out lms))
			{
				TimeSpan t = TimeSpan.FromMilliseconds(lms);
				if (t.Hours > 0)
				{
					sNewTime += t.Hours + " hr" + (t.Hours > 1 ? "s " : " ");
				}
				if (t.Minutes > 0)
				{
					sNewTime += t.Minutes + " min" + (t.Minutes > 1 ? "s " : " ");
				}
				if (t.Seconds > 0)
				{
					sNewTime += t.Seconds + " sec" + (t.Seconds > 1 ? "s " : " ");
				}
				if (sNewTime.Length == 0)
				{
					sNewTime += t.Milliseconds + " ms";
				}
				return sNewTime;
			}
			else
			{
				return "";
			}
		}
		private void checkTextSizeOfLogFileLocationTb()
		{
			string[] lines = logFileLocationTb.Lines;
			int mlimit = 500;
			int remaingines = 100;
			if (lines.Length > mlimit)
			{
				int oldLines = lines.Length - remaingines;
				List<string> newLines = new List<string>();
				int i = 0;
				foreach (string s in lines)
				{
					i++;
					if (i <= oldLines)
					{
						continue;
					}
					newLines.Add(s);
				}
				logFileLocationTb.Lines = newLines.ToArray();
			}
		}
		/// <summary>
		/// Appends the message and scrolls, trims if needed, then scrolls again. Replacing Lines
		/// during a trim resets the caret, so SelectionStart is moved to the end before the final
		/// ScrollToCaret.
		/// </summary>
		private void addTextToLogFileLocationTb(string message)
		{
			logFileLocationTb.AppendText(message);
			logFileLocationTb.AppendText(Environment.NewLine);
			logFileLocationTb.ScrollToCaret();

			//check size
			checkTextSizeOfLogFileLocationTb();
			logFileLocationTb.SelectionStart = logFileLocationTb.Text.Length;
			logFileLocationTb.ScrollToCaret();		
		}
		/// <summary>
		/// Callable from any thread. It removes "REPORT " wherever it occurs, formats timing
		/// messages, prefixes the local time and appends on the text box's thread. Any exception is
		/// swallowed, so a logging failure never reaches the caller.
		/// </summary>
		public void processLogMessage(string message)
		{
			try
			{
				message = message.Replace("REPORT ", "");

				message = formatLogMessage(message);

				message = DateTime.Now + ": " + message;

				if (logFileLocationTb.InvokeRequired)
				{
					logFileLocationTb.Invoke(new MethodInvoker(delegate 
						{
							addTextToLogFileLocationTb(message);
							return;
						}));
				}
				else
				{
					addTextToLogFileLocationTb(message);
				}
			}
			catch (Exception ex) { ex.ToString(); }

		}
		/// <summary>
		/// Writes the form's state only when bDirty is set. For the default database the schedule
		/// and table options go to the global settings; any other database is folded into the
		/// InterSettings string. Credentials, server, port and the remaining options are saved in
		/// both cases. On failure the error is logged and shown, and bDirty stays true so Apply
		/// remains enabled.
		/// </summary>
		private void SaveSettings()
		{
			if (bDirty)
			{
				try
				{
					saveCheckedMetastockDbs();					

					// A null rk, when the Run key cannot be opened, skips the registry step.
					// DeleteValue with false does not throw when the value is already absent.
					using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(cRegistryStartupPath, true))
					{
						if (rk != null)
						{
							if (startDownloaderWhenStartWindowsCkb.Checked)
							{
								rk.SetValue(cRegistryStartupKey, System.Reflection.Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
							}
							else
							{
								rk.DeleteValue(cRegistryStartupKey, false);
							}
						}
					}
					Settings settings = Settings.Instance;
					if (selectedDB == "ASX")
					{
						settings.DailyRunScheduleEnabled = enableDailyRunScheduleCkb.Checked;
						settings.DailyRunScheduledTime = dailyScheduledRunTimePk.Value;
						settings.UpdateAdditionalTablesEnabled = updateAdditionalTablesCkb.Checked;
						settings.ClearAndRebuildAdditionalTablesEnabled = clearAndRebuildTablesCkb.Checked;
					}
					else
					{
						settings.InterSettings = generateInterSettingsData();
					}
					settings.UserID = uidTb.Text;
					settings.Password = pwdTb.Text;
					settings.SavePasswordBetweenSessionsEnabled = savePwdBtwSessionsCkb.Checked;
					settings.Server = serverTb.Text;
					settings.Port = portTb.Text;
					settings.OverrideExistingDataEnabled = overrideExistingDataCkb.Checked;
					settings.StartDownloaderWhenWindowsStarted = startDownloaderWhenStartWindowsCkb.Checked;
					settings.AutoUpdateSnapshot = autoDownloadSnapshotChkbx.Checked;
					// The intraday flags are copied only from visible checkboxes, so a hidden box
					// does not overwrite its saved setting.
					if (downloadIntradayChkbx.Visible)
					{
						settings.DownloadIntradayMinuteData = downloadIntradayChkbx.Checked;
					}
					if (includeIntradayChkbx.Visible)
					{
						settings.DownloadIntradayMinuteDataInSnapshot = includeIntradayChkbx.Checked;
					}
					settings.Save();

					// Both schedulers are rebuilt when the default database is selected or the
					// Login tab is showing. Otherwise only that database's schedule is updated,
					// and the space test keeps "All DB" from being passed as a name.
					if (selectedDB == "ASX" || tabControl.SelectedTab == loginTab)
					{
						dailyRunScheduler.Schedule(controller);
						snapshotRunScheduler.Schedule(controller);
					} else if (selectedDB.IndexOf(" ") == -1)
					{
						InterDailyRunScheduler.UpdateSchedule(selectedDB);
					}
					bDirty = false;
					applyBtn.Enabled = false;
				}
				catch (Exception ex)
				{
					string message = "Failed to save settings. See more info in " + Logger.cLogFile;
					Logger.LogError(message, ex);
					MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
        /// <summary>
        /// Rebuilds the pipe-separated InterSettings list. It replaces the entry that contains
        /// selectedDB + "," with the form's values, or appends one if none matches, and drops empty
        /// entries. For "LSE,193000,True,True|NZ,080000,False,True" with NZ selected, a 07:00
        /// schedule that is enabled and table updates off, the result is
        /// "LSE,193000,True,True|NZ,070000,True,False". An empty list yields just the new entry.
        /// </summary>
        private string generateInterSettingsData()
        {
            string sRes = "";
            string[] interSettings = Settings.Instance.InterSettings.Split('|');
            string joiner = "";
            string entry = "";
            bool isFound = false;
            foreach (string strVal in interSettings)
            {
                if (strVal.IndexOf(selectedDB + ",") > -1)
                {
                    entry = generateInterDataFromDownloaderForm();
                    isFound = true;
                }
                else
                {
                    entry = strVal;
                }

                if (entry.Length > 0)
                {
                    sRes += joiner + entry;
                    if (joiner.Length == 0)
                    {
                        joiner = "|";
                    }
                }
            }
            if (!isFound)
            {
                sRes += joiner + generateInterDataFromDownloaderForm();
            }
            return sRes;
        }
        /// <summary>
        /// Entry format is name, HHmmss, schedule enabled, update tables, with the time on a
        /// 24-hour clock and the booleans as "True" or "False". initDbDropBxChanged reads it back
        /// with Split(',') and Convert.ToBoolean, and getDateTimeByTime parses the six-digit time.
        /// </summary>
        private string generateInterDataFromDownloaderForm()
        {
            string joiner = ",";
            return selectedDB + joiner + dailyScheduledRunTimePk.Value.ToString("HHmmss") + joiner
                    + enableDailyRunScheduleCkb.Checked.ToString() + joiner + updateAdditionalTablesCkb.Checked.ToString();
        }
		/// <summary>
		/// Copies Settings.Instance into the controls. Assigning Checked and Text raises the change
		/// handlers, which call SetDirty, so bDirty is cleared only at the end. When
		/// start-with-Windows is on, the Run value is rewritten with the current assembly location
		/// on every load.
		/// </summary>
		internal void LoadSettings()
		{
			try
			{
				Settings settings = Settings.Instance;

				updateAdditionalTablesCkb.Checked = settings.UpdateAdditionalTablesEnabled;
				clearAndRebuildTablesCkb.Enabled = updateAdditionalTablesCkb.Checked;
				clearAndRebuildTablesCkb.Checked = settings.ClearAndRebuildAdditionalTablesEnabled;
				enableDailyRunScheduleCkb.Checked = settings.DailyRunScheduleEnabled;
				dailyScheduledRunTimePk.Enabled = enableDailyRunScheduleCkb.Checked;
				dailyScheduledRunTimePk.Value = settings.DailyRunScheduledTime;
				savePwdBtwSessionsCkb.Checked = settings.SavePasswordBetweenSessionsEnabled;
				uidTb.Text = settings.UserID;
				pwdTb.Text = settings.Password;
				serverTb.Text = settings.Server;
				portTb.Text = settings.Port;
				overrideExistingDataCkb.Checked = settings.OverrideExistingDataEnabled;
				autoDownloadSnapshotChkbx.Checked = settings.AutoUpdateSnapshot;
				startDownloaderWhenStartWindowsCkb.Checked = settings.StartDownloaderWhenWindowsStarted;							
				if (settings.StartDownloaderWhenWindowsStarted)
				{
					using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(cRegistryStartupPath, true))
					{
						if (rk != null)
						{
							rk.SetValue(cRegistryStartupKey, System.Reflection.Assembly.GetExecutingAssembly().Location, RegistryValueKind.String);
						}
					}
				}

				bDirty = false;
				applyBtn.Enabled = false;
			}
			catch (Exception ex)
			{
				string message = "Failed to load settings. See more info in " + Logger.cLogFile;
				Logger.LogError(message, ex);
				MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Small UI setters that InitFromToDates uses as Invoke targets.
		/// </summary>
		private void SetDateLastUpdatedValue(string txt)
		{
			DateLastUpdateLbl.Text = txt;
		}

		private void SetDateTimePickerValue(DateTimePicker dtPickerObj, DateTime value)
		{
			dtPickerObj.Value = value;
		}

        /// <summary>
        /// Limits warnings to one per two minutes. A warning that falls inside that window is
        /// dropped, not queued.
        /// </summary>
        private void ShowWarningMessage(string message)
        {
            if ((DateTime.Now - errorDateTime).TotalMinutes > 2)
            {
                errorDateTime = DateTime.Now;
                MessageBoxHelper.ShowWarning(this, message);
            }
        }
		/// <summary>
		/// Shows the last local date and sets both pickers for selectedDB; it does nothing for "All
		/// DB". It is called on a thread-pool thread during load and on the UI thread elsewhere, so
		/// each UI update tries Invoke and falls back to a direct call when Invoke throws.
		/// </summary>
		public void InitFromToDates()
		{
            if (selectedDB.ToLower() == "all db")
            {
                return;
            }
			string database = selectedDB;
			DateTime latestDateInLocalDB = DataUpdater.GetLatestDateInDB(database, false);
			string txt = "Date last updated: " + latestDateInLocalDB.ToString("dd/MM/yyyy");
			try
			{
				this.Invoke(new SetDateLastUpdatedValueDelegate(SetDateLastUpdatedValue), new object[] { txt });
			}
			catch
			{
				SetDateLastUpdatedValue(txt);
			}

			DateTime fromDate;
			DateTime toDate;
			getFrom_ToDates(out fromDate, out toDate);

			try
			{
				this.Invoke(new SetDateTimePickerValueDelegate(SetDateTimePickerValue), new object[] { fromDateDtPk, fromDate });
			}
			catch
			{
				SetDateTimePickerValue(fromDateDtPk, fromDate);
			}

			try
			{
				this.Invoke(new SetDateTimePickerValueDelegate(SetDateTimePickerValue), new object[] { toDateDtPk, toDate });
			}
			catch
			{
				SetDateTimePickerValue(toDateDtPk, toDate);
			}
		}

		/// <summary>
		/// Computes the range to collect: from the day after the newest local date, moved past
		/// Saturday and Sunday, up to the server's latest available date. If the newest local data
		/// is on a Friday, fromDate becomes Monday. If the server reports that same Friday, both
		/// dates become Friday; if it reports Wednesday, the range is Monday to Wednesday.
		/// </summary>
		public void getFrom_ToDates(out DateTime fromDate, out DateTime toDate)
		{
            string database = selectedDB;
            DateTime latestDateInLocalDB = DataUpdater.GetLatestDateInDB(database, true);
			DateTime toDateFromAPI = latestDateInLocalDB;
			bool bShowWarning = true;
			// The loop ends after one server call either way: success breaks, and the first
			// failure breaks after at most one warning. On failure toDateFromAPI keeps the local
			// date, so the range collapses to that date.
			while (true)
			{
				try
				{
                    toDateFromAPI = DownloadEngine.GetLatestAvailableDownloadDate(latestDateInLocalDB, database,out DataVersionServer);
					break;
				}
				catch (Exception ex)
				{
					if (bShowWarning)
					{
						try
						{
							// No warning appears while no user ID is saved.
							if (Settings.Instance.UserID.Length > 0)
							{
								this.Invoke(new Action<string>(ShowWarningMessage), string.Format("Could not contact the server to get the latest available download date for {1}!!!\r\n{0}", ex.Message, database));
							}
						}
						catch { }

						break;
					}
				}
			}

			fromDate = latestDateInLocalDB.AddDays(1);
			while (fromDate.DayOfWeek == DayOfWeek.Saturday ||
			   fromDate.DayOfWeek == DayOfWeek.Sunday)
			{
				fromDate = fromDate.AddDays(1);
			}

			toDate = fromDate;

			if (fromDate > toDateFromAPI)
			{
				fromDate = toDateFromAPI;
				toDate = toDateFromAPI;
			}
			else
			{
				toDate = toDateFromAPI;
			}

			if (fromDate > toDate)
			{
				fromDate = toDate;
			}
		}

		/// <summary>
		/// Loads settings and locks the tabs behind the initialising label. InitFromToDates, which
		/// asks DownloadEngine for the latest available date, then runs on a thread-pool thread
		/// through the delegate's BeginInvoke.
		/// </summary>
		private void Downloader_Load(object sender, EventArgs e)
		{
            string sLogPath = Assembly.GetExecutingAssembly().Location + ".log";
            logFileLocationTb.Text = "Log File Location : " + sLogPath + "\n";
			LoadSettings();
			Cursor = Cursors.WaitCursor;
			tabControl.Enabled = false;
			initialisingLbl.Visible = true;
			TopMost = true;
			generateLastSnapshotUpdateLabel();

			InvokeDelegate initialiser = InitFromToDates;

			// The delegate is passed as the state argument so the callback can call EndInvoke on
			// it. EndInvoke rethrows any exception from InitFromToDates; that exception is logged
			// and then handed to OnInitialiseCompletion on the UI thread in the finally block.
			initialiser.BeginInvoke(delegate(IAsyncResult ar){
				Exception exception = null;

				try
				{
					((InvokeDelegate)ar.AsyncState).EndInvoke(ar);
				}
				catch (Exception ex)
				{
					exception = ex;
					Logger.LogError("Downloader Initialisation Error", ex);

				}
				finally {
					this.Invoke(new Action<Exception>(OnInitialiseCompletion), exception);
				}
			},
			initialiser
			);
			Activate();
		}
        public delegate void InvokeDelegate();
        private delegate void SetDateLastUpdatedValueDelegate(string txt);

        private delegate void SetDateTimePickerValueDelegate(DateTimePicker dtPickerObj, DateTime value);

        /// <summary>
        /// Runs on the UI thread after initialisation. A non-null exception is shown in full and
        /// Application.Exit is requested, and the cursor, tabs and initialising label are then
        /// restored.
        /// </summary>
        public void OnInitialiseCompletion(Exception e)
        {
            if (e != null)
            {
                MessageBoxHelper.ShowError(this, "Initialisation Error:" + e.ToString());
                Application.Exit();
            }

            Cursor = Cursors.Arrow;
            tabControl.Enabled = true;
            initialisingLbl.Visible = false;
        }
		/// <summary>
		/// For the default database the option is written straight to Settings and also enables or
		/// disables the rebuild checkbox. For other databases it stays on the control until
		/// SaveSettings folds it into InterSettings.
		/// </summary>
		private void updateAdditionalTablesCkb_CheckedChanged(object sender, EventArgs e)
		{
			if (selectedDB == "ASX")
			{
				Settings.Instance.UpdateAdditionalTablesEnabled = updateAdditionalTablesCkb.Checked;
				clearAndRebuildTablesCkb.Enabled = updateAdditionalTablesCkb.Checked;
			}
			SetDirty();
		}

		/// <summary>
		/// The time picker is usable only while the schedule is enabled.
		/// </summary>
		private void enableDailyRunScheduleCkb_CheckedChanged(object sender, EventArgs e)
		{
			dailyScheduledRunTimePk.Enabled = enableDailyRunScheduleCkb.Checked;
			SetDirty();
		}

		/// <summary>
		/// Checks the saved credentials in Settings, not the text boxes, so text typed but not yet
		/// saved does not count. When credentials are absent it brings up the Login tab, or the
		/// mini login dialog if loginTab has been removed and SelectTab throws, and returns false.
		/// </summary>
		private bool checkUserIdAndPassword()
		{
			if (string.IsNullOrEmpty(Settings.Instance.UserID) ||
				string.IsNullOrEmpty(Settings.Instance.Password))
			{
                    try
                    {
                        tabControl.SelectTab(loginTab);
                    }
                    catch
                    {
                        popupMiniLoginDialog();
                    }
                uidTb.Select();
                return false;
            }

            return true;
		}
        /// <summary>
        /// Modal fallback for when loginTab is not in the tab control. On OK the credentials are
        /// saved at once and copied into the login controls, which marks the form dirty.
        /// firstLoading then continues a running all-databases pass and does nothing when none is
        /// running.
        /// </summary>
        private void popupMiniLoginDialog()
        {
            MiniLoginForm miniLoginForm = new MiniLoginForm();
            miniLoginForm.TopMost = true;
            if (miniLoginForm.ShowDialog() == DialogResult.OK)
            {
                Settings.Instance.UserID = miniLoginForm.UserId;
                Settings.Instance.Password = miniLoginForm.Password;
                Settings.Instance.SavePasswordBetweenSessionsEnabled = miniLoginForm.SavePasswordBetweenSessionEnabled;
                Settings.Instance.Save();
                uidTb.Text = miniLoginForm.UserId;
                pwdTb.Text = miniLoginForm.Password;
                savePwdBtwSessionsCkb.Checked = miniLoginForm.SavePasswordBetweenSessionEnabled;
                firstLoading();
            }
        }
		/// <summary>
		/// Entry point for callers on other threads. On the UI thread it selects the requested
		/// database (an empty name selects the default database), refreshes its dates and presses
		/// downloadBtn quietly. It falls back to a direct call when Invoke throws.
		/// </summary>
		public void clickEodDownloadBtn(string db)
		{
			try
            {
                this.Invoke(new MethodInvoker(delegate
                {
                change_dbDropBxByDB(db);
                InitFromToDates();
			    quietMode = true; // not to popup messagebox
					downloadBtn_Click(null, null);
                return;
                }));
            }
            catch
            {
                change_dbDropBxByDB(db);
                InitFromToDates();
                quietMode = true; // not to popup messagebox
                downloadBtn_Click(null, null);
            }
        }
		/// <summary>
		/// Starts a quiet snapshot download when the snapshot button is enabled and no end-of-day
		/// download is running. Otherwise it asks the snapshot scheduler to schedule again with
		/// firstRun set.
		/// </summary>
		public void clickSnapshotDownloadBtn()
		{
			try
            {
                this.Invoke(new MethodInvoker(delegate
                {
				if (downloadSnapshotBtn.Enabled && (downloadBtn.Text != "Downloading"))
				{
					quietMode = true; // not to popup messagebox
					downloadSnapshotBtn_Click(null, null);
				}
				else
				{
					snapshotRunScheduler.firstRun = true;
					snapshotRunScheduler.Schedule(controller);
				}
                return;
                }));
            }
            catch
            {
                if (downloadSnapshotBtn.Enabled && (downloadBtn.Text != "Cancel"))
                {
                    quietMode = true; // not to popup messagebox
                    downloadSnapshotBtn_Click(null, null);
                }
                else
                {
                    snapshotRunScheduler.firstRun = true;
                    snapshotRunScheduler.Schedule(controller);
                }
            }
        }

		/// <summary>
		/// Toggles between starting and cancelling an end-of-day download of selectedDB. "All DB"
		/// starts a pass instead, and absent credentials or no connectivity abort. Before a start,
		/// the local and server versions are compared. Starting locks the other buttons and hands
		/// DownloadNotificationEventHandler to the engine; cancelling asks the engine to stop, and
		/// UpdateProgress restores the controls on the last event.
		/// </summary>
		private void downloadBtn_Click(object sender, EventArgs e)
		{
            Logger.LogInfo("Run downloadBtn_Click() > selectedDB:" +  selectedDB);
            if (selectedDB.ToLower() == "all db")
            {
                Logger.LogInfo("downloadBtn_Click()>downloadAll()");
                downloadAll();
                return;
            }
            // Without credentials the button and populateMetastockBtn are put back to their idle
            // state before returning.
            if (!checkUserIdAndPassword())
            {
                bDownloadClicked = false;
                downloadBtn.Text = "Collect Now";
                downloadBtn.Enabled = true;
                populateMetastockBtn.Enabled = downloadBtn.Enabled;
                return;
            }
            if (!controller.CheckForInternetConnection())
            {
                if (!quietMode)
                {
                    MessageBox.Show("The Downloader can't connect to the internet at the moment!");
                }
                return;
            }
            DateTime latestDateInLocalDB;
            long dataVersion;
            // The up-to-date check runs only when this press starts a download, not when it
            // cancels one.
            if (!bDownloadClicked)
            {
                Logger.LogInfo("Run downloadBtn_Click()> !bDownloadClicked");
                latestDateInLocalDB = DataUpdater.GetLatestDateInDB(selectedDB, true);
                    dataVersion = DataUpdater.getDataVersion(selectedDB, toDateDtPk.Value.ToString("yyyyMMdd"));
                getOtherSecVersions();
                // The database counts as current when otherSecVersion is not negative, both picker
                // dates are on or before the newest local date, and the local data version for the
                // to-date equals DataVersionServer. In an all-databases pass it is then skipped by
                // setting dbUpToDate and calling firstLoading again. Interactively the user is
                // asked, and a quiet run outside a pass downloads without checking.
                if (otherSecVersion > -1 && fromDateDtPk.Value <= latestDateInLocalDB && toDateDtPk.Value <= latestDateInLocalDB)
                {
                    if (!quietMode || DoingFirstLoading)
                    {
                        if (dataVersion == DataVersionServer)
                        {
                            if (!DoingFirstLoading)
                            {
                                if (!MessageBoxHelper.ShowYesNoDecisionInfo(this, "Your database is up to date. Do you wish to download the data again?"))
                                {
                                    return;
                                }
                            }
                            else
                            {
                                dbUpToDate = true;
                                firstLoading();
                                return;
                            }
                        }
                    }
                }
            }
            // From here the flipped toggle decides the branch: true means start and false means
            // cancel.
            bDownloadClicked = !bDownloadClicked;
            
            if (bDownloadClicked)
            {
                Logger.LogInfo("Run downloadBtn_Click()> bDownloadClicked");
                // Reversed dates are swapped rather than rejected, so a from-date after the
                // to-date still downloads the same span.
                if (fromDateDtPk.Value.Date > toDateDtPk.Value.Date)
                {
                    DateTime dt = fromDateDtPk.Value;
                    fromDateDtPk.Value = toDateDtPk.Value;
                    toDateDtPk.Value = dt;
                }
                if (fromDateDtPk.Value.Date > toDateDtPk.Value.Date)
                {
                    MessageBoxHelper.ShowError(this, "[Collect From Date](" + fromDateDtPk.Value.Date.ToString("dd/MMM/yyyy") + ") cannot be before [Collect To Date](" + toDateDtPk.Value.Date.ToString("dd/MMM/yyyy") + ")");
                    bDownloadClicked = false;
                }
                else
                {
                    Logger.LogInfo("downloadBtn_Click()> Init for downloading");
                    downloadBtn.Text = "Downloading";
                    downloadBtn.Enabled = false;
                    downloadPgb.Visible = true;
                    downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = false;
                    downloadSnapshotBtn.Text = populateMetastockBtn.Text = "Please wait...";
                    var settings = Settings.Instance;

                    downloadSummary.Clear();

                    okBtn.Enabled = false;
                    cancelBtn.Enabled = false;
                    applyBtn.Enabled = false;
                    processLogMessage("*********Download process for " + selectedDB + " is started*************");
                    Logger.LogInfo("*********Download process for " + selectedDB + " is started*************");
                    // The engine calls DownloadNotificationEventHandler, which marshals progress
                    // to UpdateProgress on the UI thread.
                    DownloadNotificationEventHandler notificationEventHandler = this.DownloadNotificationEventHandler;
                    // Download returns false when another download or a scheduled one is running.
                    // The toggle, buttons and progress bar are then reset as at the end of a download.
                    if (!downloadEngine.Download(selectedDB, fromDateDtPk.Value, toDateDtPk.Value, notificationEventHandler))
                    {
                        controller.showBalloon(1000, "BullCharts Data Downloader", "Cannot start another download for " + selectedDB + " while the previous download or the scheduled download is currently running.", ToolTipIcon.Info);
                        bDownloadClicked = false;
                        downloadBtn.Text = "Collect Now";
                        downloadBtn.Enabled = true;
                        downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = true;
                        downloadSnapshotBtn.Text = populateMetastockBtn.Text = "Collect Now";
                        downloadPgb.Visible = false;
                        okBtn.Enabled = cancelBtn.Enabled = true;
                        applyBtn.Enabled = bDirty;
                    }
                }
            }
            else
            {
                // Cancelling keeps the button disabled under a wait cursor until the engine's last
                // event reaches UpdateProgress.
                Logger.LogInfo("Run downloadBtn_Click()> !bDownloadClicked2");
                Cursor = Cursors.WaitCursor;
                downloadBtn.Enabled = false;
                populateMetastockBtn.Enabled = downloadBtn.Enabled;
                Logger.LogInfo("downloadBtn_Click--> downloadEngine.Cancel)");
                downloadEngine.Cancel();
                quietMode = false;
            }
            Logger.LogInfo("End downloadBtn_Click ");
        }
		/// <summary>
		/// Removing and reinserting pages shifts their indexes. tabControl_SelectedIndexChanged
		/// compares against a fixed index, so the set of visible pages decides which page that
		/// index is.
		/// </summary>
		public void hideLoginTab()
		{
			tabControl.TabPages.Remove(loginTab);
		}
		/// <summary>
		/// Reinserts loginTab after endOfDayPage, or after endOfDayPage and snapshotPage when the
		/// snapshot page is present. Its position can therefore differ from the initial layout,
		/// where metaStockTab comes before it.
		/// </summary>
		public void ShowLoginTab()
		{
			if (!tabControl.TabPages.Contains(loginTab))
			{
				if (tabControl.TabPages.Contains(snapshotPage))
				{
					tabControl.TabPages.Insert(2, loginTab);
				}
				else
				{
					tabControl.TabPages.Insert(1, loginTab);
				}
			}
		}
		public void hideSnapshotTab()
		{
			tabControl.TabPages.Remove(snapshotPage);
		}
		/// <summary>
		/// Reinserts snapshotPage directly after endOfDayPage.
		/// </summary>
		public void ShowSnapshotTab()
		{
			if (!tabControl.TabPages.Contains(snapshotPage))
			{
				tabControl.TabPages.Insert(1, snapshotPage);
			}
		}
		/// <summary>
		/// Re-reads the credentials from Settings. The snapshot controls are rebuilt only when the
		/// mode differs from the one last applied.
		/// </summary>
		public void refreshLoginDetails()
		{
			Settings settings = Settings.Instance;
			uidTb.Text = settings.UserID;
			pwdTb.Text = settings.Password;
			if (Settings.Instance.snapshotMode != currentSnapshotMode)
			{
				currentSnapshotMode = Settings.Instance.snapshotMode;
				refreshSnapshotComponents();
			}
		}
		/// <summary>
		/// Engine callback. It forwards to UpdateProgress through Invoke and calls it directly when
		/// Invoke throws, for example before the window handle exists.
		/// </summary>
		public void DownloadNotificationEventHandler(string runningInformation, int percentCompleted, bool bLastEvent, DownloadNotificationEventStatus status, string description)
		{
            try
            {
                this.Invoke(new DownloadNotificationEventHandler(UpdateProgress), new object[] { runningInformation, percentCompleted, bLastEvent, status, description });
            }
            catch
            {
                UpdateProgress(runningInformation, percentCompleted, bLastEvent, status, description);
            }
		}

		/// <summary>
		/// Snapshot callback. Unlike the end-of-day handler it has no direct-call fallback, so an
		/// Invoke failure propagates to the caller.
		/// </summary>
		public void DownloadSnapshotNotificationEventHandler(string runningInformation, int percentCompleted, bool bLastEvent, DownloadNotificationEventStatus status, string description)
		{
       
			this.Invoke(new DownloadNotificationEventHandler(UpdateSnapshotProgress), new object[] { runningInformation, percentCompleted, bLastEvent, status, description });
		}

        /// <summary>
        /// For intermediate events it updates the snapshot progress bar, collects ERROR
        /// descriptions and shows the running text. On the last event it shows the combined message
        /// unless quiet, reschedules when auto-update is on, and restores all three buttons. It
        /// then refreshes the last-snapshot label and the snapshot controls, and sends
        /// "action=runalert,snapshot" to the controller.
        /// </summary>
        public void UpdateSnapshotProgress(string runningInformation, int percentCompleted, bool bLastEvent, DownloadNotificationEventStatus status, string description)
        {
			downloadSnapshotPgb.Value = percentCompleted;

			if (bLastEvent)
			{
                string caption = "Information";
				MessageBoxIcon icon = MessageBoxIcon.Information;

				switch (status)
				{
					case DownloadNotificationEventStatus.INFO:
						caption = "Information";
						icon = MessageBoxIcon.Information;
						break;
					case DownloadNotificationEventStatus.ERROR:
						caption = "Error";
						icon = MessageBoxIcon.Error;
						break;
					case DownloadNotificationEventStatus.WARNING:
						caption = "Warning";
						icon = MessageBoxIcon.Warning;
						break;
				}

				StringBuilder message = new StringBuilder();
				message.Append(description);
                foreach (string downloadMessage in downloadSnapshotSummary)
                {
                    message.Append("\r\n" + downloadMessage);
                }
				if (Settings.Instance.AutoUpdateSnapshot)
				{
					snapshotRunScheduler.Schedule(controller);
				}
                if (!quietMode)
                {
                    MessageBox.Show(this, message.ToString(), caption, MessageBoxButtons.OK, icon);
                }
                bool visible = this.Visible;

				Cursor = Cursors.Arrow;

				downloadSnapshotBtn.Text = "Collect Now";
				downloadBtn.Enabled = downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = true;
                downloadBtn.Text = downloadSnapshotBtn.Text = populateMetastockBtn.Text = "Collect Now";
                downloadSnapshotPgb.Visible = false;
				downloadSnapshotPgb.Value = downloadPgb.Minimum;
				bDownloadShapshotClicked = false;
				runningSnapshotInformationLbl.Text = string.Empty;

				okBtn.Enabled = true;
				cancelBtn.Enabled = true;
				generateLastSnapshotUpdateLabel();
				refreshSnapshotComponents();
				if (bDirty)
				{
					applyBtn.Enabled = true;
				}
                // quietMode is kept during an all-databases pass, so the remaining databases stay
                // silent.
                if (!DoingFirstLoading)
                {
                    quietMode = false;
                }
                controller.sendMessageToBC("action=runalert,snapshot");
			}
			else
			{
				if (status == DownloadNotificationEventStatus.ERROR)
				{
					downloadSnapshotSummary.Add(description);
				}

				runningSnapshotInformationLbl.Text = runningInformation;
			}
        }

        /// <summary>
        /// End-of-day counterpart of UpdateSnapshotProgress; the percentage is capped at 100 before
        /// it reaches the progress bar. On the last event quietMode is always cleared and the
        /// summary is shown unless quiet. For the default database the controller then gets
        /// "action=runalert,eod", plus "action=refresh_other_sec" when either Other_Sec version
        /// changed.
        /// </summary>
        public void UpdateProgress(string runningInformation, int percentConpleted, bool bLastEvent, DownloadNotificationEventStatus status, string description)
		{
            DateLastUpdateLbl.Text = "";
			if (percentConpleted > 100)
			{
				percentConpleted = 100;
			}

			downloadPgb.Value = percentConpleted;

			if (bLastEvent)
			{
                string caption = "Information";
				MessageBoxIcon icon = MessageBoxIcon.Information;

				switch (status)
				{
					case DownloadNotificationEventStatus.INFO:
						caption = "Information";
						icon = MessageBoxIcon.Information;
						break;
					case DownloadNotificationEventStatus.ERROR:
						caption = "Error";
						icon = MessageBoxIcon.Error;
						break;
					case DownloadNotificationEventStatus.WARNING:
						caption = "Warning";
						icon = MessageBoxIcon.Warning;
						break;
				}

				StringBuilder message = new StringBuilder();
				message.Append(description);
                foreach (string downloadMessage in downloadSummary)
                {
                    message.Append("\r\n" + downloadMessage);
                }
                if (Settings.Instance.AutoUpdateSnapshot)
                {
                    snapshotRunScheduler.Schedule(controller);
                }
                if (!quietMode)
                {
                    MessageBox.Show(this, message.ToString(), caption, MessageBoxButtons.OK, icon);
                }
                quietMode = false;
                bool visible = this.Visible;
                // Reads the entry shown in dbDropBx rather than selectedDB; the two match once a
                // selection change has been handled.
                if (dbDropBx.Items[dbDropBx.SelectedIndex].ToString() == "ASX")
                {
                    controller.sendMessageToBC("action=runalert,eod");
                    // Versions captured when the download started are compared with fresh reads. A
                    // change from 12 to 13 in either table sends the refresh message; equal values
                    // send nothing.
                    long topVersion = otherSecVersion;
                    long topComVersion = otherSecComVersion;
                    getOtherSecVersions();
                    if (otherSecVersion != topVersion || topComVersion != otherSecComVersion)
                    {
                        controller.sendMessageToBC("action=refresh_other_sec");
                    }
                }
                this.Cursor = Cursors.Arrow;

				downloadBtn.Text = "Collect Now";
				downloadBtn.Enabled = true;
				downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = true;
                downloadSnapshotBtn.Text = populateMetastockBtn.Text = "Collect Now";
                downloadPgb.Visible = false;
				downloadPgb.Value = downloadPgb.Minimum;
				bDownloadClicked = false;
				runningInformationLbl.Text = string.Empty;

				okBtn.Enabled = true;
				cancelBtn.Enabled = true;
				if (bDirty)
				{
					applyBtn.Enabled = true;
				}
				// Recomputes the picker range from the local database after the download.
				InitFromToDates();
				refreshSnapshotComponents();
			}
			else
			{
				if (status == DownloadNotificationEventStatus.ERROR)
				{
					downloadSummary.Add(description);
				}

				runningInformationLbl.Text = runningInformation;
			}
		}

		private void serverTb_TextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void portTb_TextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void uidTb_TextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void pwdTb_TextChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void savePwdBtwSessionsCkb_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void clearAndRebuildTablesCkb_CheckedChanged(object sender, EventArgs e)
		{
			Settings.Instance.ClearAndRebuildAdditionalTablesEnabled = clearAndRebuildTablesCkb.Checked;
			SetDirty();
		}

		private void dailyScheduledRunTimePk_ValueChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		/// <summary>
		/// Turns Close into Hide unless Windows is shutting down, so OK, Cancel and the title-bar
		/// button leave the form hidden rather than closed. closeBtn_Click ends the program through
		/// controller.Close instead.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			if (e.CloseReason == CloseReason.WindowsShutDown)
			{
				return;
			}

			e.Cancel = true;
			Hide();
		}

		/// <summary>
		/// Shared by every change handler: marks unsaved changes and enables Apply.
		/// </summary>
		private void SetDirty()
		{
			bDirty = true;
			applyBtn.Enabled = true;
		}

		private void overrideExistingDataCkb_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

		private void aboutBtn_Click(object sender, EventArgs e)
		{
			AboutDialog aboutDialog = new AboutDialog();
			aboutDialog.TopMost = true;
			aboutDialog.ShowDialog();
		}

		/// <summary>
		/// Opens the log kept beside the executing assembly (its path plus ".log") in Notepad. An
		/// absent file is thrown as FileNotFoundException, so it goes through the same message box
		/// as a failed launch.
		/// </summary>
		private void logFileLinkLbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
                string logFilePath = Assembly.GetExecutingAssembly().Location + ".log";
				if (File.Exists(logFilePath))
				{
					Process process = new Process();
					process.StartInfo.FileName ="notepad.exe";
					process.StartInfo.Arguments = logFilePath;
					process.Start();
				}
				else
				{
					throw new FileNotFoundException(logFilePath);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("The log file could not be opened.\r\n\r\nReason:\r\n" + ex.Message, "Bull Charts Downloader", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void startDownloaderWhenStartWindowsCkb_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}
        /// <summary>
        /// Reports whether downloadBtn is idle, meaning enabled and not showing "Cancel". The
        /// "Downloading" and "Please wait..." states leave the button disabled, so they also return
        /// false.
        /// </summary>
        public bool canRunProcess()
        {
            if (downloadBtn.Text.ToUpper() != "CANCEL" && downloadBtn.Enabled)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		/// <summary>
		/// Snapshot counterpart of downloadBtn_Click; unlike it, no connectivity returns silently.
		/// The toggle chooses between starting DownloadSnapshot with
		/// DownloadSnapshotNotificationEventHandler and cancelling through the shared engine. The
		/// last notification restores the controls.
		/// </summary>
		private void downloadSnapshotBtn_Click(object sender, EventArgs e)
		{
            if (!checkUserIdAndPassword())
            {
                return;
            }
            if (!controller.CheckForInternetConnection())
            {
                return;
            }
            bDownloadShapshotClicked = !bDownloadShapshotClicked;
          
            if (bDownloadShapshotClicked)
			{
				downloadSnapshotBtn.Text = "Downloading";
                downloadSnapshotBtn.Enabled = false;
				downloadSnapshotPgb.Visible = true;
				populateMetastockBtn.Enabled = downloadBtn.Enabled = false;
				populateMetastockBtn.Text = downloadBtn.Text = "Please wait...";
				var settings = Settings.Instance;
				downloadSnapshotSummary.Clear();

				okBtn.Enabled = false;
				cancelBtn.Enabled = false;
				applyBtn.Enabled = false;
				processLogMessage("*********Download Snapshot process is started*************");
				if (!downloadEngine.DownloadSnapshot(this.DownloadSnapshotNotificationEventHandler))
				{
                    controller.showBalloon(1000, "BullCharts Data Downloader", "Cannot start another download for Snapshot while the previous download or the scheduled download is currently running.", ToolTipIcon.Info);
                    // As at the end of a snapshot download, so the next press starts one again.
                    bDownloadShapshotClicked = false;
                    downloadBtn.Enabled = downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = true;
                    downloadBtn.Text = downloadSnapshotBtn.Text = populateMetastockBtn.Text = "Collect Now";
                    downloadSnapshotPgb.Visible = false;
                    okBtn.Enabled = cancelBtn.Enabled = true;
                    applyBtn.Enabled = bDirty;
                    return;
				}
            }
            else
            {
                Cursor = Cursors.WaitCursor;
                downloadSnapshotBtn.Enabled = populateMetastockBtn.Enabled = false;
                populateMetastockBtn.Text = downloadSnapshotBtn.Text = "Please wait...";
                Logger.LogInfo("downloadSnapshotBtn_Click--> downloadEngine.Cancel)");
                downloadEngine.Cancel();
            }
		}
        /// <summary>
        /// Selects the entry matching db case-insensitively; an empty name is replaced by the
        /// default database's name. With no match the selection is unchanged. A match raises
        /// SelectedIndexChanged only when the index actually changes.
        /// </summary>
        private void change_dbDropBxByDB(string db)
        {
            db = db.ToUpper();
            if (db.Length == 0)
            {
                db = "ASX";
            }
            int i = 0;
            foreach (object item in dbDropBx.Items)
            {
                if (item.ToString().ToUpper() == db)
                {
                    dbDropBx.SelectedIndex = i;
                    break;
                }
                i++;
            }
        }
		private void autoDownloadSnapshotChkbx_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

        /// <summary>
        /// Records the new selection. After the first call it also reloads the option controls and,
        /// for any entry other than "All DB", the dates.
        /// </summary>
        private void dbDropBx_SelectedIndexChanged(object sender, EventArgs e)
        {
            string currentDB = dbDropBx.Items[dbDropBx.SelectedIndex].ToString();
            selectedDB = currentDB;
            if (FirstRun)
            {
                FirstRun = false;
                return;
            }
            initDbDropBxChanged();
            DateLastUpdateLbl.Text = "";
            if (selectedDB.ToLower() != "all db")
            {
                InitFromToDates();
            }
        }
    /// <summary>
    /// Switches the end-of-day page between three layouts. The default database loads its options
    /// from the global settings, "All DB" hides the date and option controls, and any other
    /// database reads its entry from InterSettings. Assigning Checked here raises the checkbox
    /// handlers, so a switch that changes a value marks the form dirty.
    /// </summary>
    private void initDbDropBxChanged()
        {
            Settings settings = Settings.Instance;
            enableDailyRunScheduleCkb.Visible = false;
            dailyScheduledRunTimePk.Visible = false;
            collectFromLbl.Visible = true;
            collectToLbl.Visible = true;
            fromDateDtPk.Visible = true;
            toDateDtPk.Visible = true;
            if (selectedDB == "ASX")
            {
                clearAndRebuildTablesCkb.Visible = true;
                updateAdditionalTablesCkb.Checked = settings.UpdateAdditionalTablesEnabled;
                enableDailyRunScheduleCkb.Checked = settings.DailyRunScheduleEnabled;
                dailyScheduledRunTimePk.Enabled = enableDailyRunScheduleCkb.Checked;
                dailyScheduledRunTimePk.Value = settings.DailyRunScheduledTime;
                clearAndRebuildTablesCkb.Enabled = updateAdditionalTablesCkb.Checked;

                downloadIntradayChkbx.Visible = (Settings.Instance.snapshotMode == SnapshotMode.LIVE);
                updateAdditionalTablesCkb.Visible = true;
                startDownloaderWhenStartWindowsCkb.Visible = true;

                downloadIntradayChkbx.Checked = settings.DownloadIntradayMinuteData;
                CheckIntradayDBAvailibility();
            }
            else if (selectedDB.ToLower() == "all db")
            {
                downloadIntradayChkbx.Visible = false;
                downloadIntradayChkbx.Checked = false;
                updateAdditionalTablesCkb.Visible = false;
                startDownloaderWhenStartWindowsCkb.Visible = false;
                clearAndRebuildTablesCkb.Visible = false;
                enableDailyRunScheduleCkb.Visible = false;
                dailyScheduledRunTimePk.Visible = false;
                collectFromLbl.Visible = false;
                collectToLbl.Visible = false;
                fromDateDtPk.Visible = false;
                toDateDtPk.Visible = false;
                return;
            }
            else
            {
                string[] interSettings = settings.InterSettings.Split('|');
                bool isFound = false;
                downloadIntradayChkbx.Visible = false;
                downloadIntradayChkbx.Checked = false;
                updateAdditionalTablesCkb.Visible = false;
                startDownloaderWhenStartWindowsCkb.Visible = false;
                clearAndRebuildTablesCkb.Visible = false;
                foreach (string str in interSettings)
                {
                    // Finds the entry by the substring name + ",". Entries with fewer than four
                    // fields count as found but leave the controls unchanged. With no entry at
                    // all, the schedule is off, the global time is shown and table updates are on.
                    if (str.IndexOf(selectedDB + ",") > -1)
                    {
                        
                        isFound = true;
                        string[] opt = str.Split(',');
                        if (opt.Length >= 4)
                        {
                            
                            enableDailyRunScheduleCkb.Checked = (Convert.ToBoolean(opt[2]));
                            dailyScheduledRunTimePk.Enabled = Convert.ToBoolean(opt[2]);
                            dailyScheduledRunTimePk.Value = getDateTimeByTime(opt[1]);
                            updateAdditionalTablesCkb.Checked = (Convert.ToBoolean(opt[3]));
                        }
                    }
                }
                if (!isFound)
                {
                    enableDailyRunScheduleCkb.Checked = false;
                    dailyScheduledRunTimePk.Enabled = false;
                    dailyScheduledRunTimePk.Value = settings.DailyRunScheduledTime;
                    updateAdditionalTablesCkb.Checked = true;
                }
            }

        }
        /// <summary>
        /// Turns "HHmmss" into today at that time, so "193000" gives today at 19:30:00. Any string
        /// that is not exactly six characters returns DateTime.MinValue.
        /// </summary>
        public DateTime getDateTimeByTime(string timeStr)
        {
            if (timeStr.Length == 6)
            {
                return DateTime.Today.Add(new TimeSpan(Convert.ToInt32(timeStr.Substring(0, 2)), Convert.ToInt32(timeStr.Substring(2, 2)), Convert.ToInt32(timeStr.Substring(4, 2))));
            }
            return DateTime.MinValue;
        }

        private void downloadIntradayChkbx_CheckedChanged(object sender, EventArgs e)
        {
			SetDirty();
		}

		private void includeIntradayChkbx_CheckedChanged(object sender, EventArgs e)
		{
			SetDirty();
		}

        /// <summary>
        /// Index 4 is connectionTab while all six pages are present, and eventViewerTab once one
        /// earlier page, such as snapshotPage, has been removed. When it is the log box, the view
        /// jumps to the newest line.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((TabControl)sender).SelectedIndex == 4)
            {
                logFileLocationTb.SelectionStart = logFileLocationTb.Text.Length;
                logFileLocationTb.ScrollToCaret();

            }
        }
        /// <summary>
        /// Applies pending changes, then stops with all buttons reset when no databases are checked
        /// or the setting is absent. For a button press, "cancel" sets metalib.Cancel, and "collect
        /// now" locks the other buttons, makes sure a folder is set and starts
        /// MetastockDownloader.runBackgroundWorkerDownloadAll. Other captions and non-Button
        /// senders fall through to the bottom block, which starts the populator thread only when
        /// the folder had to be created and the user then picks one.
        /// </summary>
        private void populateMetastockBtn_Click(object sender, EventArgs e)
        {
            Logger.LogInfo("Checking Metastock Data");
            if (bDirty)
            {
                applyBtn_Click(null, null);
            }
            if (Config.settings.ContainsKey("MetastockCheckedDbs"))
            {
                if (Config.settings["MetastockCheckedDbs"].Length == 0)
                {
                    Logger.LogInfo("No Metastock DBs are selected");
                    downloadSnapshotBtn.Text = populateMetastockBtn.Text = 
                        downloadBtn.Text = "Collect Now";
                    downloadBtn.Enabled = 
                        downloadSnapshotBtn.Enabled = 
                        populateMetastockBtn.Enabled = true;
                    return;
                }
            }
            else
            {
                Logger.LogInfo("Config doesn't contain MetastockCheckedDbs");
                downloadSnapshotBtn.Text = populateMetastockBtn.Text =
                        downloadBtn.Text = "Collect Now";
                downloadBtn.Enabled = 
                    downloadSnapshotBtn.Enabled = 
                    populateMetastockBtn.Enabled = true;
                return;
            }

            if (sender is Button)
            {
                Button selectedBtn = (Button)sender;
                if (selectedBtn.Text.ToLower() == "cancel")
                {
                    metalib.Cancel = true;
                    return;
                }
                else if (selectedBtn.Text.ToLower() == "collect now")
                {
                    selectedBtn.Enabled = false;
                    downloadSnapshotBtn.Enabled = downloadBtn.Enabled = false;
                    downloadSnapshotBtn.Text = downloadBtn.Text = "Please wait...";
                    //check the paths..
                    string Metastockdatafolder = @"C:\BelbeNixData\".Replace('\\', Path.DirectorySeparatorChar);
                    if (Config.settings.ContainsKey("MetaStockDataPath"))
                    {
                        Metastockdatafolder = Config.getValueByKey("MetaStockDataPath");
                    }
                    bool folderExisted = true;
                    if (!Directory.Exists(Metastockdatafolder))
                    {
                        Directory.CreateDirectory(Metastockdatafolder);
                        folderExisted = false;
                    }

                    // The picker appears when the folder was just created or no path is
                    // configured. Cancelling it still continues with the folder computed above.
                    if (!folderExisted ||

                        !Config.settings.ContainsKey("MetaStockDataPath"))
                    {
                        FolderSelectDialog dlg = new FolderSelectDialog();
                        dlg.InitialDirectory = Metastockdatafolder;
                        dlg.Title = "Select a MetaStock Data folder";
                        if (dlg.Show(this.Handle))
                        {
                            string newfolder = dlg.FileName + @"\";

                            // Only a folder created by this call is deleted, and only when the
                            // user chose a different one, so an existing folder is never removed
                            // here.
                            if (Metastockdatafolder != newfolder && !folderExisted)
                            {
                                Directory.Delete(Metastockdatafolder);
                            }
                            Config.updateSettings("MetaStockDataPath", newfolder);
                        }
                    }
                    setVisibleProgressBarMetastock(true);
                    if (MetastockDownloader.parentForm == null)
                    {
                        MetastockDownloader.parentForm = this;
                    }
                    MetastockDownloader.runBackgroundWorkerDownloadAll();
                    return;
                }
                else
                {
                    Logger.LogInfo("Metastock Data update is finished!");
                }
            }

            string Metastockdatafolder2 = @"C:\BelbeNixData\".Replace('\\', Path.DirectorySeparatorChar);
            if (Config.settings.ContainsKey("MetaStockDataPath"))
			{
			    Metastockdatafolder2 = Config.getValueByKey("MetaStockDataPath");
			}
			bool folderExisted2 = true;
			if (!Directory.Exists(Metastockdatafolder2))
			{
				Directory.CreateDirectory(Metastockdatafolder2);
				folderExisted2 = false;
			}
			if (!folderExisted2)
			{
				FolderSelectDialog dlg = new FolderSelectDialog();
				dlg.InitialDirectory = Metastockdatafolder2;
				dlg.Title = "Select a MetaStock Data folder";
				if (dlg.Show(this.Handle))
                {
                    string newfolder = dlg.FileName + @"\";
                    if (Metastockdatafolder2 != newfolder && !folderExisted2)
                    {
                        Directory.Delete(Metastockdatafolder2);
					}
					Config.updateSettings("MetaStockDataPath", newfolder);

				    setVisibleProgressBarMetastock(true);
					Thread runPopulateProcessThread = new Thread(new ThreadStart(runPopulateMetastockDataProcess));
					runPopulateProcessThread.Start();
				}
			}	
        }
        /// <summary>
        /// Showing the bar also shows the button. Hiding it re-enables the button as "Collect Now"
        /// only when MetastockDownloader.MetstockDataExists("") returns true; otherwise the button
        /// keeps its current state.
        /// </summary>
        public void setVisibleProgressBarMetastock(bool visible)
        {
            progressBarMetaStock.Visible = visible;
            LblProgressMetastock.Visible = visible;
            if (visible)
            {
                populateMetastockBtn.Visible = visible;
                return;
            }
            if (MetastockDownloader.MetstockDataExists(""))
            {
                
                populateMetastockBtn.Visible = true;
                populateMetastockBtn.Text = "Collect Now";
                populateMetastockBtn.Enabled = true;
            }
        }
        /// <summary>
        /// Runs on its own thread. metalib is assigned before populateData so a cancel press during
        /// the run can reach it.
        /// </summary>
        private void runPopulateMetastockDataProcess()
        {
            metalib = new MetastockPopulator(this);

            metalib.populateData();
        }
        public delegate void delegateMetastockComplete();
        /// <summary>
        /// Each Invoke* method for worker-thread notifications wraps its UI method in a new
        /// delegate and invokes it synchronously on the form's thread. The label and button-text
        /// variants swallow exceptions, such as Invoke on a disposed form, while the progress and
        /// completion variants let them propagate.
        /// </summary>
        public void InvokeMetastockComplete()
        {
            metastockComplete = new delegateMetastockComplete(DoMetastockComplete);
            this.Invoke(metastockComplete);
        }
        public void DoMetastockComplete()
        {
            setVisibleProgressBarMetastock(false);
        }
        public delegate void delegateUpdateProgressBar(int iValue);
        public void InvokeUpdateProgressBarMetastock(int value)
        {
            updateProgressBarMetastock = new delegateUpdateProgressBar(UpdateProgressBarMetastock);
            this.Invoke(updateProgressBarMetastock, value);
        }
        /// <summary>
        /// The value must lie within the bar's Minimum and Maximum; ProgressBar rejects other
        /// values with an exception.
        /// </summary>
        public void UpdateProgressBarMetastock(int value)
        {
            progressBarMetaStock.Value = value;
        }
        public delegate void delegateUpdateLblProgressBar(string iValue);
        public void InvokeUpdateLblProgressBarMetastock(string value)
        {
            try
            {
                updateLblProgressBarMetastock = new delegateUpdateLblProgressBar(UpdateLblProgressBarMetastock);
                this.Invoke(updateLblProgressBarMetastock, value);
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
        }
        public void UpdateLblProgressBarMetastock(string value)
        {
            LblProgressMetastock.Visible = true;
            LblProgressMetastock.Text = value;
        }
        public delegate void delegateMetastockBtnText(string iValue);
        public void InvokeMetastockBtnText(string value)
        {
            try
            {
                updateLblMetastockBtnTxt = new delegateMetastockBtnText(UpdateMetastockBtnTxt);
                this.Invoke(updateLblMetastockBtnTxt, value);
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// "Collect Now" re-enables all three download buttons. Any other caption disables the
        /// end-of-day and snapshot buttons with "Please wait..." and also disables
        /// populateMetastockBtn while showing that caption on it.
        /// </summary>
        public void UpdateMetastockBtnTxt(string value)
        {
            Logger.LogInfo("Set MetastockBtn & All Buttons' text back to Collect Now");
            populateMetastockBtn.Enabled = (value == "Collect Now")? true : false;
            downloadBtn.Enabled = downloadSnapshotBtn.Enabled = (value == "Collect Now")? true : false;
            if (downloadBtn.Enabled)
            {
                downloadBtn.Text = downloadSnapshotBtn.Text = "Collect Now";
            }
            else
            {
                downloadBtn.Text = downloadSnapshotBtn.Text = "Please wait...";
            }
            populateMetastockBtn.Text = value;
        }
        public delegate void delegateFinishProgressBar(string iValue);
        public void InvokeUpdateFinishProgressBarMetastock(string value)
        {
            updateFinishProgressBarMetastock = new delegateFinishProgressBar(UpdateFinishProgressBarMetastock);
            this.Invoke(updateFinishProgressBarMetastock, value);
        }
        /// <summary>
        /// Hides the progress bar and its label. The caption is set after
        /// setVisibleProgressBarMetastock, so it replaces any "Collect Now" that method wrote.
        /// </summary>
        public void UpdateFinishProgressBarMetastock(string value)
        {
            setVisibleProgressBarMetastock(false);
            populateMetastockBtn.Text = "Populate Metastock Data";
        }

        /// <summary>
        /// After confirmation, calls controller.Close instead of Close, which OnFormClosing would
        /// turn into Hide.
        /// </summary>
        private void closeBtn_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to close BC Data Downloader?",
                   "Close BC Data Downloader", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                controller.Close();
            }
        }

        /// <summary>
        /// Disposes the components container when disposing; the controls themselves are released
        /// by the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The initial page order is endOfDayPage, snapshotPage, metaStockTab,
        /// loginTab, connectionTab and eventViewerTab at indexes 0 to 5, and later removals shift
        /// these. dbDropBx starts with one entry that populateDbDropBox extends. Enter triggers
        /// applyBtn and Escape triggers cancelBtn.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Downloader));
            this.applyBtn = new Button();
            this.cancelBtn = new Button();
            this.loginTab = new TabPage();
            this.savePwdBtwSessionsCkb = new CheckBox();
            this.pwdTb = new TextBox();
            this.uidTb = new TextBox();
            this.passwordLbl = new Label();
            this.userIdLbl = new Label();
            this.okBtn = new Button();
            this.tabControl = new TabControl();
            this.endOfDayPage = new TabPage();
            this.label1 = new Label();
            this.nextDataCheckLbl = new Label();
            this.DateLastUpdateLbl = new Label();
            this.downloadIntradayChkbx = new CheckBox();
            this.dbDropBx = new ComboBox();
            this.startDownloaderWhenStartWindowsCkb = new CheckBox();
            this.initialisingLbl = new Label();
            this.runningInformationLbl = new Label();
            this.overrideExistingDataCkb = new CheckBox();
            this.downloadPgb = new ProgressBar();
            this.dailyScheduledRunTimePk = new DateTimePicker();
            this.enableDailyRunScheduleCkb = new CheckBox();
            this.noteTb = new TextBox();
            this.clearAndRebuildTablesCkb = new CheckBox();
            this.updateAdditionalTablesCkb = new CheckBox();
            this.downloadBtn = new Button();
            this.toDateDtPk = new DateTimePicker();
            this.fromDateDtPk = new DateTimePicker();
            this.collectToLbl = new Label();
            this.collectFromLbl = new Label();
            this.snapshotPage = new TabPage();
            this.includeIntradayChkbx = new CheckBox();
            this.nextTimeDownloadLbl = new Label();
            this.autoDownloadSnapshotChkbx = new CheckBox();
            this.lastUpdateLbl = new Label();
            this.runningSnapshotInformationLbl = new Label();
            this.downloadSnapshotPgb = new ProgressBar();
            this.downloadSnapshotBtn = new Button();
            this.metaStockTab = new TabPage();
            this.LblProgressMetastock = new Label();
            this.progressBarMetaStock = new ProgressBar();
            this.populateMetastockBtn = new Button();
            this.connectionTab = new TabPage();
            this.portTb = new TextBox();
            this.serverTb = new TextBox();
            this.portLbl = new Label();
            this.serverLbl = new Label();
            this.eventViewerTab = new TabPage();
            this.logFileLocationTb = new TextBox();
            this.logFileLinkLbl = new LinkLabel();
            this.aboutBtn = new Button();
            this.closeBtn = new Button();
            this.loginTab.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.endOfDayPage.SuspendLayout();
            this.snapshotPage.SuspendLayout();
            this.metaStockTab.SuspendLayout();
            this.connectionTab.SuspendLayout();
            this.eventViewerTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // applyBtn
            // 
            this.applyBtn.Enabled = false;
            this.applyBtn.Location = new Point(396, 313);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new Size(75, 23);
            this.applyBtn.TabIndex = 8;
            this.applyBtn.Text = "Apply";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new EventHandler(this.applyBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = DialogResult.Cancel;
            this.cancelBtn.Location = new Point(315, 313);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new Size(75, 23);
            this.cancelBtn.TabIndex = 7;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new EventHandler(this.cancelBtn_Click);
            // 
            // loginTab
            // 
            this.loginTab.Controls.Add(this.savePwdBtwSessionsCkb);
            this.loginTab.Controls.Add(this.pwdTb);
            this.loginTab.Controls.Add(this.uidTb);
            this.loginTab.Controls.Add(this.passwordLbl);
            this.loginTab.Controls.Add(this.userIdLbl);
            this.loginTab.Location = new Point(4, 22);
            this.loginTab.Name = "loginTab";
            this.loginTab.Padding = new Padding(3);
            this.loginTab.Size = new Size(451, 269);
            this.loginTab.TabIndex = 0;
            this.loginTab.Text = "Login";
            this.loginTab.UseVisualStyleBackColor = true;
            // 
            // savePwdBtwSessionsCkb
            // 
            this.savePwdBtwSessionsCkb.AutoSize = true;
            this.savePwdBtwSessionsCkb.Location = new Point(33, 91);
            this.savePwdBtwSessionsCkb.Name = "savePwdBtwSessionsCkb";
            this.savePwdBtwSessionsCkb.Size = new Size(186, 17);
            this.savePwdBtwSessionsCkb.TabIndex = 4;
            this.savePwdBtwSessionsCkb.Text = "Save password between sessions";
            this.savePwdBtwSessionsCkb.UseVisualStyleBackColor = true;
            this.savePwdBtwSessionsCkb.CheckedChanged += new EventHandler(this.savePwdBtwSessionsCkb_CheckedChanged);
            // 
            // pwdTb
            // 
            this.pwdTb.Location = new Point(77, 44);
            this.pwdTb.Name = "pwdTb";
            this.pwdTb.Size = new Size(156, 20);
            this.pwdTb.TabIndex = 3;
            this.pwdTb.UseSystemPasswordChar = true;
            this.pwdTb.TextChanged += new EventHandler(this.pwdTb_TextChanged);
            // 
            // uidTb
            // 
            this.uidTb.Location = new Point(77, 18);
            this.uidTb.Name = "uidTb";
            this.uidTb.Size = new Size(156, 20);
            this.uidTb.TabIndex = 2;
            this.uidTb.TextChanged += new EventHandler(this.uidTb_TextChanged);
            // 
            // passwordLbl
            // 
            this.passwordLbl.AutoSize = true;
            this.passwordLbl.Location = new Point(15, 47);
            this.passwordLbl.Name = "passwordLbl";
            this.passwordLbl.Size = new Size(56, 13);
            this.passwordLbl.TabIndex = 1;
            this.passwordLbl.Text = "Password:";
            // 
            // userIdLbl
            // 
            this.userIdLbl.AutoSize = true;
            this.userIdLbl.Location = new Point(15, 21);
            this.userIdLbl.Name = "userIdLbl";
            this.userIdLbl.Size = new Size(46, 13);
            this.userIdLbl.TabIndex = 0;
            this.userIdLbl.Text = "User ID:";
            // 
            // okBtn
            // 
            this.okBtn.Location = new Point(234, 313);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new Size(75, 23);
            this.okBtn.TabIndex = 6;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new EventHandler(this.okBtn_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.endOfDayPage);
            this.tabControl.Controls.Add(this.snapshotPage);
            this.tabControl.Controls.Add(this.metaStockTab);
            this.tabControl.Controls.Add(this.loginTab);
            this.tabControl.Controls.Add(this.connectionTab);
            this.tabControl.Controls.Add(this.eventViewerTab);
            this.tabControl.Location = new Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(459, 295);
            this.tabControl.TabIndex = 5;
            this.tabControl.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // endOfDayPage
            // 
            this.endOfDayPage.Controls.Add(this.label1);
            this.endOfDayPage.Controls.Add(this.nextDataCheckLbl);
            this.endOfDayPage.Controls.Add(this.DateLastUpdateLbl);
            this.endOfDayPage.Controls.Add(this.downloadIntradayChkbx);
            this.endOfDayPage.Controls.Add(this.dbDropBx);
            this.endOfDayPage.Controls.Add(this.startDownloaderWhenStartWindowsCkb);
            this.endOfDayPage.Controls.Add(this.initialisingLbl);
            this.endOfDayPage.Controls.Add(this.runningInformationLbl);
            this.endOfDayPage.Controls.Add(this.overrideExistingDataCkb);
            this.endOfDayPage.Controls.Add(this.downloadPgb);
            this.endOfDayPage.Controls.Add(this.dailyScheduledRunTimePk);
            this.endOfDayPage.Controls.Add(this.enableDailyRunScheduleCkb);
            this.endOfDayPage.Controls.Add(this.noteTb);
            this.endOfDayPage.Controls.Add(this.clearAndRebuildTablesCkb);
            this.endOfDayPage.Controls.Add(this.updateAdditionalTablesCkb);
            this.endOfDayPage.Controls.Add(this.downloadBtn);
            this.endOfDayPage.Controls.Add(this.toDateDtPk);
            this.endOfDayPage.Controls.Add(this.fromDateDtPk);
            this.endOfDayPage.Controls.Add(this.collectToLbl);
            this.endOfDayPage.Controls.Add(this.collectFromLbl);
            this.endOfDayPage.Location = new Point(4, 22);
            this.endOfDayPage.Name = "endOfDayPage";
            this.endOfDayPage.Size = new Size(451, 269);
            this.endOfDayPage.TabIndex = 3;
            this.endOfDayPage.Text = "End of Day";
            this.endOfDayPage.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(18, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 13);
            this.label1.TabIndex = 29;
            this.label1.Text = "Select database:";
            // 
            // nextDataCheckLbl
            // 
            this.nextDataCheckLbl.AutoSize = true;
            this.nextDataCheckLbl.Location = new Point(12, 253);
            this.nextDataCheckLbl.Name = "nextDataCheckLbl";
            this.nextDataCheckLbl.Size = new Size(0, 13);
            this.nextDataCheckLbl.TabIndex = 28;
            // 
            // DateLastUpdateLbl
            // 
            this.DateLastUpdateLbl.AutoSize = true;
            this.DateLastUpdateLbl.Location = new Point(21, 164);
            this.DateLastUpdateLbl.Name = "DateLastUpdateLbl";
            this.DateLastUpdateLbl.Size = new Size(100, 13);
            this.DateLastUpdateLbl.TabIndex = 27;
            this.DateLastUpdateLbl.Text = "Date Last Updated:";
            // 
            // downloadIntradayChkbx
            // 
            this.downloadIntradayChkbx.AutoSize = true;
            this.downloadIntradayChkbx.Location = new Point(196, 104);
            this.downloadIntradayChkbx.Name = "downloadIntradayChkbx";
            this.downloadIntradayChkbx.Size = new Size(141, 17);
            this.downloadIntradayChkbx.TabIndex = 26;
            this.downloadIntradayChkbx.Text = "Download Intraday Data";
            this.downloadIntradayChkbx.UseVisualStyleBackColor = true;
            this.downloadIntradayChkbx.CheckedChanged += new EventHandler(this.downloadIntradayChkbx_CheckedChanged);
            // 
            // dbDropBx
            // 
            this.dbDropBx.FormattingEnabled = true;
            this.dbDropBx.Items.AddRange(new object[] { "ASX" });
            this.dbDropBx.Location = new Point(20, 29);
            this.dbDropBx.Name = "dbDropBx";
            this.dbDropBx.Size = new Size(101, 21);
            this.dbDropBx.TabIndex = 25;
            this.dbDropBx.SelectedIndexChanged += new EventHandler(this.dbDropBx_SelectedIndexChanged);
            // 
            // startDownloaderWhenStartWindowsCkb
            // 
            this.startDownloaderWhenStartWindowsCkb.AutoSize = true;
            this.startDownloaderWhenStartWindowsCkb.Location = new Point(197, 73);
            this.startDownloaderWhenStartWindowsCkb.Name = "startDownloaderWhenStartWindowsCkb";
            this.startDownloaderWhenStartWindowsCkb.Size = new Size(231, 17);
            this.startDownloaderWhenStartWindowsCkb.TabIndex = 24;
            this.startDownloaderWhenStartWindowsCkb.Text = "Start the Downloader when I start Windows";
            this.startDownloaderWhenStartWindowsCkb.UseVisualStyleBackColor = true;
            this.startDownloaderWhenStartWindowsCkb.CheckedChanged += new EventHandler(this.startDownloaderWhenStartWindowsCkb_CheckedChanged);
            // 
            // initialisingLbl
            // 
            this.initialisingLbl.AutoSize = true;
            this.initialisingLbl.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.initialisingLbl.Location = new Point(16, 174);
            this.initialisingLbl.Name = "initialisingLbl";
            this.initialisingLbl.Size = new Size(396, 29);
            this.initialisingLbl.TabIndex = 23;
            this.initialisingLbl.Text = "Initialising the program. Plase wait...";
            // 
            // runningInformationLbl
            // 
            this.runningInformationLbl.AutoSize = true;
            this.runningInformationLbl.Location = new Point(10, 192);
            this.runningInformationLbl.Name = "runningInformationLbl";
            this.runningInformationLbl.Size = new Size(0, 13);
            this.runningInformationLbl.TabIndex = 22;
            // 
            // overrideExistingDataCkb
            // 
            this.overrideExistingDataCkb.AutoSize = true;
            this.overrideExistingDataCkb.Location = new Point(241, 246);
            this.overrideExistingDataCkb.Name = "overrideExistingDataCkb";
            this.overrideExistingDataCkb.Size = new Size(198, 17);
            this.overrideExistingDataCkb.TabIndex = 21;
            this.overrideExistingDataCkb.Text = "Override the data that already exists.";
            this.overrideExistingDataCkb.UseVisualStyleBackColor = true;
            this.overrideExistingDataCkb.Visible = false;
            this.overrideExistingDataCkb.CheckedChanged += new EventHandler(this.overrideExistingDataCkb_CheckedChanged);
            // 
            // downloadPgb
            // 
            this.downloadPgb.Location = new Point(13, 174);
            this.downloadPgb.Name = "downloadPgb";
            this.downloadPgb.Size = new Size(413, 15);
            this.downloadPgb.Style = ProgressBarStyle.Continuous;
            this.downloadPgb.TabIndex = 20;
            this.downloadPgb.Visible = false;
            // 
            // dailyScheduledRunTimePk
            // 
            this.dailyScheduledRunTimePk.CustomFormat = "hh:mm tt";
            this.dailyScheduledRunTimePk.Format = DateTimePickerFormat.Custom;
            this.dailyScheduledRunTimePk.Location = new Point(216, 157);
            this.dailyScheduledRunTimePk.Name = "dailyScheduledRunTimePk";
            this.dailyScheduledRunTimePk.ShowUpDown = true;
            this.dailyScheduledRunTimePk.Size = new Size(77, 20);
            this.dailyScheduledRunTimePk.TabIndex = 19;
            this.dailyScheduledRunTimePk.Visible = false;
            this.dailyScheduledRunTimePk.ValueChanged += new EventHandler(this.dailyScheduledRunTimePk_ValueChanged);
            // 
            // enableDailyRunScheduleCkb
            // 
            this.enableDailyRunScheduleCkb.AutoSize = true;
            this.enableDailyRunScheduleCkb.Location = new Point(196, 134);
            this.enableDailyRunScheduleCkb.Name = "enableDailyRunScheduleCkb";
            this.enableDailyRunScheduleCkb.Size = new Size(162, 17);
            this.enableDailyRunScheduleCkb.TabIndex = 18;
            this.enableDailyRunScheduleCkb.Text = "Enable daily run schedule at:";
            this.enableDailyRunScheduleCkb.UseVisualStyleBackColor = true;
            this.enableDailyRunScheduleCkb.Visible = false;
            this.enableDailyRunScheduleCkb.CheckedChanged += new EventHandler(this.enableDailyRunScheduleCkb_CheckedChanged);
            // 
            // noteTb
            // 
            this.noteTb.BorderStyle = BorderStyle.None;
            this.noteTb.Location = new Point(12, 220);
            this.noteTb.Multiline = true;
            this.noteTb.Name = "noteTb";
            this.noteTb.ReadOnly = true;
            this.noteTb.Size = new Size(413, 29);
            this.noteTb.TabIndex = 17;
            this.noteTb.Text = "Note: Daily updates are available approximately 7:40pm AEST once ASX releases the final volume figures. ";
            // 
            // clearAndRebuildTablesCkb
            // 
            this.clearAndRebuildTablesCkb.AutoSize = true;
            this.clearAndRebuildTablesCkb.Location = new Point(220, 48);
            this.clearAndRebuildTablesCkb.Name = "clearAndRebuildTablesCkb";
            this.clearAndRebuildTablesCkb.Size = new Size(136, 17);
            this.clearAndRebuildTablesCkb.TabIndex = 16;
            this.clearAndRebuildTablesCkb.Text = "Clear and rebuild tables";
            this.clearAndRebuildTablesCkb.UseVisualStyleBackColor = true;
            this.clearAndRebuildTablesCkb.CheckedChanged += new EventHandler(this.clearAndRebuildTablesCkb_CheckedChanged);
            // 
            // updateAdditionalTablesCkb
            // 
            this.updateAdditionalTablesCkb.AutoSize = true;
            this.updateAdditionalTablesCkb.Location = new Point(197, 29);
            this.updateAdditionalTablesCkb.Name = "updateAdditionalTablesCkb";
            this.updateAdditionalTablesCkb.Size = new Size(140, 17);
            this.updateAdditionalTablesCkb.TabIndex = 15;
            this.updateAdditionalTablesCkb.Text = "Update additional tables";
            this.updateAdditionalTablesCkb.UseVisualStyleBackColor = true;
            this.updateAdditionalTablesCkb.CheckedChanged += new EventHandler(this.updateAdditionalTablesCkb_CheckedChanged);
            // 
            // downloadBtn
            // 
            this.downloadBtn.Location = new Point(21, 134);
            this.downloadBtn.Name = "downloadBtn";
            this.downloadBtn.Size = new Size(97, 23);
            this.downloadBtn.TabIndex = 14;
            this.downloadBtn.Text = "Collect Now";
            this.downloadBtn.UseVisualStyleBackColor = true;
            this.downloadBtn.Click += new EventHandler(this.downloadBtn_Click);
            // 
            // toDateDtPk
            // 
            this.toDateDtPk.Format = DateTimePickerFormat.Short;
            this.toDateDtPk.Location = new Point(21, 108);
            this.toDateDtPk.Name = "toDateDtPk";
            this.toDateDtPk.Size = new Size(101, 20);
            this.toDateDtPk.TabIndex = 13;
            // 
            // fromDateDtPk
            // 
            this.fromDateDtPk.Format = DateTimePickerFormat.Short;
            this.fromDateDtPk.Location = new Point(21, 69);
            this.fromDateDtPk.Name = "fromDateDtPk";
            this.fromDateDtPk.Size = new Size(101, 20);
            this.fromDateDtPk.TabIndex = 12;
            this.fromDateDtPk.Value = new DateTime(2008, 9, 26, 0, 0, 0, 0);
            // 
            // collectToLbl
            // 
            this.collectToLbl.AutoSize = true;
            this.collectToLbl.Location = new Point(18, 92);
            this.collectToLbl.Name = "collectToLbl";
            this.collectToLbl.Size = new Size(97, 13);
            this.collectToLbl.TabIndex = 11;
            this.collectToLbl.Text = "Collect to (newest):";
            // 
            // collectFromLbl
            // 
            this.collectFromLbl.AutoSize = true;
            this.collectFromLbl.Location = new Point(18, 53);
            this.collectFromLbl.Name = "collectFromLbl";
            this.collectFromLbl.Size = new Size(102, 13);
            this.collectFromLbl.TabIndex = 10;
            this.collectFromLbl.Text = "Collect from (oldest):";
            // 
            // snapshotPage
            // 
            this.snapshotPage.Controls.Add(this.includeIntradayChkbx);
            this.snapshotPage.Controls.Add(this.nextTimeDownloadLbl);
            this.snapshotPage.Controls.Add(this.autoDownloadSnapshotChkbx);
            this.snapshotPage.Controls.Add(this.lastUpdateLbl);
            this.snapshotPage.Controls.Add(this.runningSnapshotInformationLbl);
            this.snapshotPage.Controls.Add(this.downloadSnapshotPgb);
            this.snapshotPage.Controls.Add(this.downloadSnapshotBtn);
            this.snapshotPage.Location = new Point(4, 22);
            this.snapshotPage.Name = "snapshotPage";
            this.snapshotPage.RightToLeft = RightToLeft.No;
            this.snapshotPage.Size = new Size(451, 269);
            this.snapshotPage.TabIndex = 5;
            this.snapshotPage.Text = "Snapshot";
            this.snapshotPage.UseVisualStyleBackColor = true;
            // 
            // includeIntradayChkbx
            // 
            this.includeIntradayChkbx.AutoSize = true;
            this.includeIntradayChkbx.Location = new Point(20, 82);
            this.includeIntradayChkbx.Name = "includeIntradayChkbx";
            this.includeIntradayChkbx.RightToLeft = RightToLeft.No;
            this.includeIntradayChkbx.Size = new Size(128, 17);
            this.includeIntradayChkbx.TabIndex = 27;
            this.includeIntradayChkbx.Text = "Include Intraday Data";
            this.includeIntradayChkbx.TextAlign = ContentAlignment.MiddleRight;
            this.includeIntradayChkbx.UseVisualStyleBackColor = true;
            this.includeIntradayChkbx.CheckedChanged += new EventHandler(this.includeIntradayChkbx_CheckedChanged);
            // 
            // nextTimeDownloadLbl
            // 
            this.nextTimeDownloadLbl.Anchor = AnchorStyles.Right;
            this.nextTimeDownloadLbl.Location = new Point(201, 246);
            this.nextTimeDownloadLbl.Name = "nextTimeDownloadLbl";
            this.nextTimeDownloadLbl.RightToLeft = RightToLeft.No;
            this.nextTimeDownloadLbl.Size = new Size(247, 23);
            this.nextTimeDownloadLbl.TabIndex = 26;
            this.nextTimeDownloadLbl.Text = "Next Downloadtests";
            this.nextTimeDownloadLbl.TextAlign = ContentAlignment.MiddleRight;
            // 
            // autoDownloadSnapshotChkbx
            // 
            this.autoDownloadSnapshotChkbx.AutoSize = true;
            this.autoDownloadSnapshotChkbx.Location = new Point(20, 59);
            this.autoDownloadSnapshotChkbx.Name = "autoDownloadSnapshotChkbx";
            this.autoDownloadSnapshotChkbx.RightToLeft = RightToLeft.No;
            this.autoDownloadSnapshotChkbx.Size = new Size(99, 17);
            this.autoDownloadSnapshotChkbx.TabIndex = 25;
            this.autoDownloadSnapshotChkbx.Text = "Auto Download";
            this.autoDownloadSnapshotChkbx.TextAlign = ContentAlignment.MiddleRight;
            this.autoDownloadSnapshotChkbx.UseVisualStyleBackColor = true;
            this.autoDownloadSnapshotChkbx.CheckedChanged += new EventHandler(this.autoDownloadSnapshotChkbx_CheckedChanged);
            // 
            // lastUpdateLbl
            // 
            this.lastUpdateLbl.AutoSize = true;
            this.lastUpdateLbl.Location = new Point(138, 27);
            this.lastUpdateLbl.Name = "lastUpdateLbl";
            this.lastUpdateLbl.Size = new Size(68, 13);
            this.lastUpdateLbl.TabIndex = 24;
            this.lastUpdateLbl.Text = "Last Update:";
            // 
            // runningSnapshotInformationLbl
            // 
            this.runningSnapshotInformationLbl.AutoSize = true;
            this.runningSnapshotInformationLbl.Location = new Point(20, 140);
            this.runningSnapshotInformationLbl.Name = "runningSnapshotInformationLbl";
            this.runningSnapshotInformationLbl.Size = new Size(0, 13);
            this.runningSnapshotInformationLbl.TabIndex = 23;
            // 
            // downloadSnapshotPgb
            // 
            this.downloadSnapshotPgb.Location = new Point(20, 113);
            this.downloadSnapshotPgb.Name = "downloadSnapshotPgb";
            this.downloadSnapshotPgb.Size = new Size(413, 15);
            this.downloadSnapshotPgb.Style = ProgressBarStyle.Continuous;
            this.downloadSnapshotPgb.TabIndex = 21;
            this.downloadSnapshotPgb.Visible = false;
            // 
            // downloadSnapshotBtn
            // 
            this.downloadSnapshotBtn.Location = new Point(20, 17);
            this.downloadSnapshotBtn.Name = "downloadSnapshotBtn";
            this.downloadSnapshotBtn.Size = new Size(110, 30);
            this.downloadSnapshotBtn.TabIndex = 15;
            this.downloadSnapshotBtn.Text = "Collect Now";
            this.downloadSnapshotBtn.UseVisualStyleBackColor = true;
            this.downloadSnapshotBtn.Click += new EventHandler(this.downloadSnapshotBtn_Click);
            // 
            // metaStockTab
            // 
            this.metaStockTab.Controls.Add(this.LblProgressMetastock);
            this.metaStockTab.Controls.Add(this.progressBarMetaStock);
            this.metaStockTab.Controls.Add(this.populateMetastockBtn);
            this.metaStockTab.Location = new Point(4, 22);
            this.metaStockTab.Name = "metaStockTab";
            this.metaStockTab.Padding = new Padding(3);
            this.metaStockTab.Size = new Size(451, 269);
            this.metaStockTab.TabIndex = 6;
            this.metaStockTab.Text = "MetaStock";
            this.metaStockTab.UseVisualStyleBackColor = true;
            // 
            // LblProgressMetastock
            // 
            this.LblProgressMetastock.AutoSize = true;
            this.LblProgressMetastock.Location = new Point(7, 35);
            this.LblProgressMetastock.Name = "LblProgressMetastock";
            this.LblProgressMetastock.Size = new Size(67, 13);
            this.LblProgressMetastock.TabIndex = 2;
            this.LblProgressMetastock.Text = "Progress Bar";
            // 
            // progressBarMetaStock
            // 
            this.progressBarMetaStock.Location = new Point(6, 54);
            this.progressBarMetaStock.Name = "progressBarMetaStock";
            this.progressBarMetaStock.Size = new Size(439, 23);
            this.progressBarMetaStock.TabIndex = 1;
            // 
            // populateMetastockBtn
            // 
            this.populateMetastockBtn.Location = new Point(150, 107);
            this.populateMetastockBtn.Name = "populateMetastockBtn";
            this.populateMetastockBtn.Size = new Size(154, 46);
            this.populateMetastockBtn.TabIndex = 0;
            this.populateMetastockBtn.Text = "Populate Metastock Data";
            this.populateMetastockBtn.UseVisualStyleBackColor = true;
            this.populateMetastockBtn.Click += new EventHandler(this.populateMetastockBtn_Click);
            // 
            // connectionTab
            // 
            this.connectionTab.Controls.Add(this.portTb);
            this.connectionTab.Controls.Add(this.serverTb);
            this.connectionTab.Controls.Add(this.portLbl);
            this.connectionTab.Controls.Add(this.serverLbl);
            this.connectionTab.Location = new Point(4, 22);
            this.connectionTab.Name = "connectionTab";
            this.connectionTab.Padding = new Padding(3);
            this.connectionTab.Size = new Size(451, 269);
            this.connectionTab.TabIndex = 1;
            this.connectionTab.Text = "Connection";
            this.connectionTab.UseVisualStyleBackColor = true;
            // 
            // portTb
            // 
            this.portTb.Location = new Point(73, 39);
            this.portTb.Name = "portTb";
            this.portTb.Size = new Size(50, 20);
            this.portTb.TabIndex = 3;
            this.portTb.TextChanged += new EventHandler(this.portTb_TextChanged);
            // 
            // serverTb
            // 
            this.serverTb.Location = new Point(73, 16);
            this.serverTb.Name = "serverTb";
            this.serverTb.Size = new Size(160, 20);
            this.serverTb.TabIndex = 2;
            this.serverTb.TextChanged += new EventHandler(this.serverTb_TextChanged);
            // 
            // portLbl
            // 
            this.portLbl.AutoSize = true;
            this.portLbl.Location = new Point(19, 42);
            this.portLbl.Name = "portLbl";
            this.portLbl.Size = new Size(29, 13);
            this.portLbl.TabIndex = 1;
            this.portLbl.Text = "Port:";
            // 
            // serverLbl
            // 
            this.serverLbl.AutoSize = true;
            this.serverLbl.Location = new Point(18, 19);
            this.serverLbl.Name = "serverLbl";
            this.serverLbl.Size = new Size(41, 13);
            this.serverLbl.TabIndex = 0;
            this.serverLbl.Text = "Server:";
            // 
            // eventViewerTab
            // 
            this.eventViewerTab.Controls.Add(this.logFileLocationTb);
            this.eventViewerTab.Controls.Add(this.logFileLinkLbl);
            this.eventViewerTab.Location = new Point(4, 22);
            this.eventViewerTab.Name = "eventViewerTab";
            this.eventViewerTab.Size = new Size(451, 269);
            this.eventViewerTab.TabIndex = 4;
            this.eventViewerTab.Text = "Event Viewer";
            this.eventViewerTab.UseVisualStyleBackColor = true;
            // 
            // logFileLocationTb
            // 
            this.logFileLocationTb.BorderStyle = BorderStyle.None;
            this.logFileLocationTb.Location = new Point(18, 40);
            this.logFileLocationTb.Multiline = true;
            this.logFileLocationTb.Name = "logFileLocationTb";
            this.logFileLocationTb.ReadOnly = true;
            this.logFileLocationTb.ScrollBars = ScrollBars.Vertical;
            this.logFileLocationTb.Size = new Size(419, 218);
            this.logFileLocationTb.TabIndex = 1;
            // 
            // logFileLinkLbl
            // 
            this.logFileLinkLbl.AutoSize = true;
            this.logFileLinkLbl.Location = new Point(15, 14);
            this.logFileLinkLbl.Name = "logFileLinkLbl";
            this.logFileLinkLbl.Size = new Size(87, 13);
            this.logFileLinkLbl.TabIndex = 0;
            this.logFileLinkLbl.TabStop = true;
            this.logFileLinkLbl.Text = "Open the log file.";
            this.logFileLinkLbl.LinkClicked += new LinkLabelLinkClickedEventHandler(this.logFileLinkLbl_LinkClicked);
            // 
            // aboutBtn
            // 
            this.aboutBtn.Location = new Point(15, 313);
            this.aboutBtn.Name = "aboutBtn";
            this.aboutBtn.Size = new Size(75, 23);
            this.aboutBtn.TabIndex = 9;
            this.aboutBtn.Text = "About";
            this.aboutBtn.UseVisualStyleBackColor = true;
            this.aboutBtn.Click += new EventHandler(this.aboutBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Location = new Point(96, 313);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Size = new Size(75, 23);
            this.closeBtn.TabIndex = 10;
            this.closeBtn.Text = "Exit";
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new EventHandler(this.closeBtn_Click);
            // 
            // Downloader
            // 
            this.AcceptButton = this.applyBtn;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new Size(483, 344);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.aboutBtn);
            this.Controls.Add(this.applyBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Downloader";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BullCharts Data Downloader";
            this.TopMost = true;
            this.Load += new EventHandler(this.Downloader_Load);
            this.loginTab.ResumeLayout(false);
            this.loginTab.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.endOfDayPage.ResumeLayout(false);
            this.endOfDayPage.PerformLayout();
            this.snapshotPage.ResumeLayout(false);
            this.snapshotPage.PerformLayout();
            this.metaStockTab.ResumeLayout(false);
            this.metaStockTab.PerformLayout();
            this.connectionTab.ResumeLayout(false);
            this.connectionTab.PerformLayout();
            this.eventViewerTab.ResumeLayout(false);
            this.eventViewerTab.PerformLayout();
            this.ResumeLayout(false);
        }
	}

}
