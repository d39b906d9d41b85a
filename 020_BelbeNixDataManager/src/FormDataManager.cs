/*
 * Hosts a tabbed dialog for backing up and restoring the database, collecting price data over a
 * date range, clearing a cache, logging in to the data agent and listing missing dates. The
 * constructor either builds a DataUpdater or takes one, fills the date pickers and the
 * missing-date list, then removes tabs for single mode, for no-download mode or when the database
 * cannot be reached. Backup and restore each start a manager, subscribe a progress callback and
 * then wait on a GenericFormProgress dialog, which the callback closes when progress reaches 10000
 * or -1. The _backingup and _restoring flags stop collecting, backing up and restoring from
 * overlapping. After a successful run, the chosen folders are saved to the registry.
 */
namespace BelbeNix.DataManager
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Threading;
	using System.Reflection;
	using Microsoft.Win32;
	using BelbeNix.Agent;
	using BelbeNix.Controls;
	using BelbeNix.BullSignal;
	using BelbeNix.Data;
	using BelbeNix.Utils.Database;
	using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;
	using Registry = Microsoft.Win32.Registry;

	public class FormDataManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Identifies a tab. In single mode the constructor keeps only the tab named here, and
		/// AGENTPAGE is rejected.
		/// </summary>
		public enum Page
		{
			BACKUPPAGE,
			RESTOREPAGE,
			DOWNLOADPAGE,
			CACHEPAGE,
			AGENTPAGE,
			FILLDATAGAP,
			// The main window opens the gap page under this name.
			ViewDatabaseGaps = FILLDATAGAP
		}

		/// <summary>
		/// Server name passed to both BackupManager.Backup and RestoreManager.Restore.
		/// </summary>
		private readonly string _dbserver = System.Environment.OSVersion.Platform == PlatformID.Win32Windows ? "(local)" : "(local)";

		/// <summary>
		/// Set while a restore is in progress. Backup and Collect check it and refuse to start.
		/// </summary>
		private bool _restoring = false;
		/// <summary>
		/// Set while a backup is in progress. Restore and Collect refuse to start, and Close waits
		/// for the manager to stop.
		/// </summary>
		private bool _backingup = false;
		private string _dpath = string.Empty;
		private string _lpath = string.Empty;
		private System.Windows.Forms.TabPage BackupPage;
		private System.Windows.Forms.Button backupButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button backupBrowseButton;
		private System.Windows.Forms.TextBox backupDestinationFolderTextBox;
		private System.Windows.Forms.TabPage RestorePage;
		private System.Windows.Forms.Label restoreMessage;
		private System.Windows.Forms.Button restoreButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button restoreFolderBrowseButton;
		private System.Windows.Forms.TextBox restoreFolderTextBox;
		private System.Windows.Forms.Button restoreLogFileBrowserButton;
		private System.Windows.Forms.Button restoreDataFileBrowserButton;
		private System.Windows.Forms.TextBox restoreLogFileTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox restoreDataFileTextBox;
		private System.Windows.Forms.Label restoreDataFile;
		private System.Windows.Forms.TabPage DownloadPage;
		private System.Windows.Forms.Button cmdCollect;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.DateTimePicker dtMaxDate;
		private System.Windows.Forms.DateTimePicker dtMinDate;
		private System.Windows.Forms.TabPage CachePage;
		private System.Windows.Forms.Button clearIntradayCacheButton;
		/// <summary>
		/// When true, only the startup page is shown, the About button is hidden and Collect skips
		/// the agent start and login steps.
		/// </summary>
		private bool _singleMode = false;
		private bool _nodownload = false;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button _aboutButton;
		private System.Windows.Forms.Label backupMessage;
		private System.Windows.Forms.Button cmdExit;
		private System.Windows.Forms.TabPage AgentPage;
		private System.Windows.Forms.Button messageHistoryBT;
		private System.Windows.Forms.Button loginBT;
		private System.Windows.Forms.CheckBox chkAdditionalTables;
		private System.Windows.Forms.CheckBox chkRebuildTables;
		/// <summary>
		/// Page requested by the caller. It is kept, but after construction the tab layout only
		/// depends on _singleMode and _nodownload.
		/// </summary>
		private FormDataManager.Page _startupPage;
		/// <summary>
		/// Supplies the date range, the missing dates and the discrete-date flag. It is shared with
		/// every MultiTaskUpdater this form creates.
		/// </summary>
		private DataUpdater _dataUpdater;
		private System.Windows.Forms.TabPage FillDataGapPage;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ListBox lstMissDate;
		private System.Windows.Forms.Button cmdFillDataGap;
		private System.Windows.Forms.CheckBox chkRunAlert;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Created on the first backup and reused afterwards. _bcb keeps the same delegate instance
		/// so that it can be unsubscribed with -=.
		/// </summary>
		private BackupManager _bmgr;
		private BackupManager.BackupProgress _bcb;
		/// <summary>
		/// Modal progress dialog shared by backup and restore. Only the progress callbacks close
		/// it, by setting its DialogResult.
		/// </summary>
		private GenericFormProgress _formProgress;
		/// <summary>
		/// Created lazily on the first restore, like _bmgr. _rcb is the delegate that is subscribed
		/// on each run.
		/// </summary>
		private RestoreManager _rmgr;
		private RestoreManager.RestoreProgress _rcb;

		/// <summary>
		/// The stand-alone manager: every page, collecting allowed.
		/// </summary>
		public FormDataManager()
			:this(Page.BACKUPPAGE, false, false)
		{
		}

		/// <summary>
		/// Opens the dialog with a new DataUpdater set to the latest dates.
		/// </summary>
		public FormDataManager(Page startupPage, bool singleMode, bool nodownload)
			:this(startupPage,singleMode,nodownload,null)
		{
		}

		/// <summary>
		/// Passing null for updater makes the form build its own updater, set to the latest stored
		/// dates.
		/// </summary>
		public FormDataManager(Page startupPage, bool singleMode, bool nodownload, DataUpdater updater)
		{
			InitializeComponent();
			Themes.ApplyThemes(this); 
			this.Icon = Preferences.AppIcon;

			try
			{
				// A new updater is moved to the latest dates right away, so the pickers start from
				// current data.
				if (updater == null)
				{
					_dataUpdater = new DataUpdater();
					_dataUpdater.UseLatestDates();
				}
				else
				{
					_dataUpdater = updater;
				}
				
				this.dtMaxDate.Value = _dataUpdater.MaxDate;
				// Clamps the oldest date to the newest. For example, if Min is 10 May and Max is 8
				// May, both pickers show 8 May.
				this.dtMinDate.Value = (_dataUpdater.MinDate > _dataUpdater.MaxDate) ? _dataUpdater.MaxDate : _dataUpdater.MinDate;
				Populate_MissDate();

			}
			catch
			{
				// Any failure while reading dates counts as the database being unreachable.
				// Outside single mode only the Restore tab stays, so the user can still restore
				// from files.
				if (singleMode)
					MessageBox.Show(string.Format("Cannot access {0} database.\r\nEnsure that the MSDE BullStore database is running, and restart BullCharts.", BullStore.DatabaseName), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				else
				{
					MessageBox.Show(string.Format("Cannot access {0} database. Only 'Restore' page will be visible.", BullStore.DatabaseName), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					this.tabControl.TabPages.Remove(this.DownloadPage);
					this.tabControl.TabPages.Remove(this.BackupPage);
					this.tabControl.TabPages.Remove(this.CachePage);
					this.tabControl.TabPages.Remove(this.AgentPage);
                    this.tabControl.TabPages.Remove(this.FillDataGapPage);
				}
			}

			_singleMode = singleMode;
			_nodownload = nodownload;
			_startupPage =startupPage;

			// In single mode every tab except the requested one is removed. The Restore-only state
			// left by the catch above is then narrowed further to that one page.
			if (singleMode)
			{
				switch (startupPage)
				{
					case Page.BACKUPPAGE:
						tabControl.TabPages.Remove(this.RestorePage);
						this.tabControl.TabPages.Remove(this.DownloadPage);  
						tabControl.TabPages.Remove(this.CachePage);
						tabControl.TabPages.Remove(this.AgentPage);
						tabControl.TabPages.Remove(this.FillDataGapPage);
						break;
					case Page.RESTOREPAGE:
						tabControl.TabPages.Remove(this.BackupPage);
						this.tabControl.TabPages.Remove(this.DownloadPage);  
						tabControl.TabPages.Remove(this.CachePage);
						tabControl.TabPages.Remove(this.AgentPage);
						tabControl.TabPages.Remove(this.FillDataGapPage);
						break;
					case Page.DOWNLOADPAGE:
						tabControl.TabPages.Remove(this.BackupPage);
						tabControl.TabPages.Remove(this.RestorePage);
						tabControl.TabPages.Remove(this.CachePage);
						tabControl.TabPages.Remove(this.AgentPage);
						tabControl.TabPages.Remove(this.FillDataGapPage);
						break;
					case Page.CACHEPAGE:
						tabControl.TabPages.Remove(this.BackupPage);
						tabControl.TabPages.Remove(this.RestorePage);
						this.tabControl.TabPages.Remove(this.DownloadPage);  
						tabControl.TabPages.Remove(this.AgentPage);
						tabControl.TabPages.Remove(this.FillDataGapPage);
						break;
                    case Page.FILLDATAGAP:
                        tabControl.TabPages.Remove(this.BackupPage);
                        tabControl.TabPages.Remove(this.RestorePage);
                        tabControl.TabPages.Remove(this.DownloadPage);
                        tabControl.TabPages.Remove(this.AgentPage);
                        tabControl.TabPages.Remove(this.CachePage);
						break;
					default:
						// AGENTPAGE is the only value that reaches here, so asking for it in
						// single mode throws before the form is shown.
						throw new NotSupportedException("AGENTPAGE cannot be shown in sigle mode.");
				}
			}

			// Runs after the single-mode pruning, so asking for DOWNLOADPAGE with nodownload
			// leaves no download tab at all.
			if (nodownload)
				this.tabControl.TabPages.Remove(this.DownloadPage);			

			LoadSettings();
			// Makes Enter start Collect when the form opens on the download tab. Otherwise Enter
			// stays on Close, as the designer sets it.
			if (tabControl.SelectedTab == this.DownloadPage)
				this.AcceptButton = this.cmdCollect;

			if (singleMode)
				_aboutButton.Visible = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here, and only when disposing is true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDataManager));
			this.cmdExit = new System.Windows.Forms.Button();
			this.BackupPage = new System.Windows.Forms.TabPage();
			this.backupMessage = new System.Windows.Forms.Label();
			this.backupButton = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.backupBrowseButton = new System.Windows.Forms.Button();
			this.backupDestinationFolderTextBox = new System.Windows.Forms.TextBox();
			this.RestorePage = new System.Windows.Forms.TabPage();
			this.restoreMessage = new System.Windows.Forms.Label();
			this.restoreButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.restoreFolderBrowseButton = new System.Windows.Forms.Button();
			this.restoreFolderTextBox = new System.Windows.Forms.TextBox();
			this.restoreLogFileBrowserButton = new System.Windows.Forms.Button();
			this.restoreDataFileBrowserButton = new System.Windows.Forms.Button();
			this.restoreLogFileTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.restoreDataFileTextBox = new System.Windows.Forms.TextBox();
			this.restoreDataFile = new System.Windows.Forms.Label();
			this.DownloadPage = new System.Windows.Forms.TabPage();
            this.chkRunAlert = new System.Windows.Forms.CheckBox();
			this.chkRebuildTables = new System.Windows.Forms.CheckBox();
			this.chkAdditionalTables = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmdCollect = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.dtMaxDate = new System.Windows.Forms.DateTimePicker();
			this.dtMinDate = new System.Windows.Forms.DateTimePicker();
			this.CachePage = new System.Windows.Forms.TabPage();
			this.clearIntradayCacheButton = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.AgentPage = new System.Windows.Forms.TabPage();
			this.loginBT = new System.Windows.Forms.Button();
			this.messageHistoryBT = new System.Windows.Forms.Button();
			this.FillDataGapPage = new System.Windows.Forms.TabPage();
			this.lstMissDate = new System.Windows.Forms.ListBox();
			this.label7 = new System.Windows.Forms.Label();
			this.cmdFillDataGap = new System.Windows.Forms.Button();
			this._aboutButton = new System.Windows.Forms.Button();
			this.BackupPage.SuspendLayout();
			this.RestorePage.SuspendLayout();
			this.DownloadPage.SuspendLayout();
			this.CachePage.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.AgentPage.SuspendLayout();
			this.FillDataGapPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdExit
			// 
			this.cmdExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdExit.Location = new System.Drawing.Point(376, 280);
			this.cmdExit.Name = "cmdExit";
			this.cmdExit.Size = new System.Drawing.Size(96, 24);
			this.cmdExit.TabIndex = 15;
			this.cmdExit.Text = "&Close";
			this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
			// 
			// BackupPage
			// 
			this.BackupPage.Controls.Add(this.backupMessage);
			this.BackupPage.Controls.Add(this.backupButton);
			this.BackupPage.Controls.Add(this.label4);
			this.BackupPage.Controls.Add(this.backupBrowseButton);
			this.BackupPage.Controls.Add(this.backupDestinationFolderTextBox);
			this.BackupPage.Location = new System.Drawing.Point(4, 22);
			this.BackupPage.Name = "BackupPage";
			this.BackupPage.Size = new System.Drawing.Size(456, 238);
			this.BackupPage.TabIndex = 0;
			this.BackupPage.Text = "Backup";
			// 
			// backupMessage
			// 
			this.backupMessage.Location = new System.Drawing.Point(112, 64);
			this.backupMessage.Name = "backupMessage";
			this.backupMessage.Size = new System.Drawing.Size(184, 16);
			this.backupMessage.TabIndex = 11;
			// 
			// backupButton
			// 
			this.backupButton.Location = new System.Drawing.Point(304, 64);
			this.backupButton.Name = "backupButton";
			this.backupButton.Size = new System.Drawing.Size(96, 24);
			this.backupButton.TabIndex = 3;
			this.backupButton.Text = "Backup";
			this.backupButton.Click += new System.EventHandler(this.backupButton_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 2;
			this.label4.Text = "Destination Folder:";
			// 
			// backupBrowseButton
			// 
			this.backupBrowseButton.Location = new System.Drawing.Point(376, 16);
			this.backupBrowseButton.Name = "backupBrowseButton";
			this.backupBrowseButton.Size = new System.Drawing.Size(24, 24);
			this.backupBrowseButton.TabIndex = 1;
			this.backupBrowseButton.Text = "...";
			this.backupBrowseButton.Click += new System.EventHandler(this.backupBrowseButton_Click);
			// 
			// backupDestinationFolderTextBox
			// 
			this.backupDestinationFolderTextBox.Location = new System.Drawing.Point(112, 16);
			this.backupDestinationFolderTextBox.Name = "backupDestinationFolderTextBox";
			this.backupDestinationFolderTextBox.Size = new System.Drawing.Size(264, 20);
			this.backupDestinationFolderTextBox.TabIndex = 0;
			// 
			// RestorePage
			// 
			this.RestorePage.Controls.Add(this.restoreMessage);
			this.RestorePage.Controls.Add(this.restoreButton);
			this.RestorePage.Controls.Add(this.label3);
			this.RestorePage.Controls.Add(this.restoreFolderBrowseButton);
			this.RestorePage.Controls.Add(this.restoreFolderTextBox);
			this.RestorePage.Controls.Add(this.restoreLogFileBrowserButton);
			this.RestorePage.Controls.Add(this.restoreDataFileBrowserButton);
			this.RestorePage.Controls.Add(this.restoreLogFileTextBox);
			this.RestorePage.Controls.Add(this.label2);
			this.RestorePage.Controls.Add(this.restoreDataFileTextBox);
			this.RestorePage.Controls.Add(this.restoreDataFile);
			this.RestorePage.Location = new System.Drawing.Point(4, 22);
			this.RestorePage.Name = "RestorePage";
			this.RestorePage.Size = new System.Drawing.Size(456, 238);
			this.RestorePage.TabIndex = 1;
			this.RestorePage.Text = "Restore";
			// 
			// restoreMessage
			// 
			this.restoreMessage.Location = new System.Drawing.Point(112, 128);
			this.restoreMessage.Name = "restoreMessage";
			this.restoreMessage.Size = new System.Drawing.Size(184, 16);
			this.restoreMessage.TabIndex = 10;
			// 
			// restoreButton
			// 
			this.restoreButton.Location = new System.Drawing.Point(304, 128);
			this.restoreButton.Name = "restoreButton";
			this.restoreButton.Size = new System.Drawing.Size(96, 24);
			this.restoreButton.TabIndex = 9;
			this.restoreButton.Text = "Restore";
			this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "Restore Folder:";
			// 
			// restoreFolderBrowseButton
			// 
			this.restoreFolderBrowseButton.Location = new System.Drawing.Point(376, 80);
			this.restoreFolderBrowseButton.Name = "restoreFolderBrowseButton";
			this.restoreFolderBrowseButton.Size = new System.Drawing.Size(24, 24);
			this.restoreFolderBrowseButton.TabIndex = 7;
			this.restoreFolderBrowseButton.Text = "...";
			this.restoreFolderBrowseButton.Click += new System.EventHandler(this.restoreFolderBrowseButton_Click);
			// 
			// restoreFolderTextBox
			// 
			this.restoreFolderTextBox.Location = new System.Drawing.Point(112, 80);
			this.restoreFolderTextBox.Name = "restoreFolderTextBox";
			this.restoreFolderTextBox.Size = new System.Drawing.Size(264, 20);
			this.restoreFolderTextBox.TabIndex = 6;
			// 
			// restoreLogFileBrowserButton
			// 
			this.restoreLogFileBrowserButton.Location = new System.Drawing.Point(376, 48);
			this.restoreLogFileBrowserButton.Name = "restoreLogFileBrowserButton";
			this.restoreLogFileBrowserButton.Size = new System.Drawing.Size(24, 24);
			this.restoreLogFileBrowserButton.TabIndex = 5;
			this.restoreLogFileBrowserButton.Text = "...";
			this.restoreLogFileBrowserButton.Click += new System.EventHandler(this.restoreLogFileBrowserButton_Click);
			// 
			// restoreDataFileBrowserButton
			// 
			this.restoreDataFileBrowserButton.Location = new System.Drawing.Point(376, 16);
			this.restoreDataFileBrowserButton.Name = "restoreDataFileBrowserButton";
			this.restoreDataFileBrowserButton.Size = new System.Drawing.Size(24, 24);
			this.restoreDataFileBrowserButton.TabIndex = 4;
			this.restoreDataFileBrowserButton.Text = "...";
			this.restoreDataFileBrowserButton.Click += new System.EventHandler(this.restoreDataFileBrowserButton_Click);
			// 
			// restoreLogFileTextBox
			// 
			this.restoreLogFileTextBox.Location = new System.Drawing.Point(112, 48);
			this.restoreLogFileTextBox.Name = "restoreLogFileTextBox";
			this.restoreLogFileTextBox.Size = new System.Drawing.Size(264, 20);
			this.restoreLogFileTextBox.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 24);
			this.label2.TabIndex = 2;
			this.label2.Text = "Log File:";
			// 
			// restoreDataFileTextBox
			// 
			this.restoreDataFileTextBox.Location = new System.Drawing.Point(112, 16);
			this.restoreDataFileTextBox.Name = "restoreDataFileTextBox";
			this.restoreDataFileTextBox.Size = new System.Drawing.Size(264, 20);
			this.restoreDataFileTextBox.TabIndex = 1;
			// 
			// restoreDataFile
			// 
			this.restoreDataFile.Location = new System.Drawing.Point(32, 16);
			this.restoreDataFile.Name = "restoreDataFile";
			this.restoreDataFile.Size = new System.Drawing.Size(72, 24);
			this.restoreDataFile.TabIndex = 0;
			this.restoreDataFile.Text = "Data File:";
			// 
			// DownloadPage
			// 
			this.DownloadPage.Controls.Add(this.chkRunAlert);
			this.DownloadPage.Controls.Add(this.chkRebuildTables);
			this.DownloadPage.Controls.Add(this.chkAdditionalTables);
			this.DownloadPage.Controls.Add(this.label1);
			this.DownloadPage.Controls.Add(this.cmdCollect);
			this.DownloadPage.Controls.Add(this.label5);
			this.DownloadPage.Controls.Add(this.label6);
			this.DownloadPage.Controls.Add(this.dtMaxDate);
			this.DownloadPage.Controls.Add(this.dtMinDate);
			this.DownloadPage.Location = new System.Drawing.Point(4, 22);
			this.DownloadPage.Name = "DownloadPage";
			this.DownloadPage.Size = new System.Drawing.Size(456, 238);
			this.DownloadPage.TabIndex = 2;
			this.DownloadPage.Text = "Download";
			// 
			// chkRunAlert
			// 
			this.chkRunAlert.Checked = true;
			this.chkRunAlert.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRunAlert.Location = new System.Drawing.Point(160, 84);
			this.chkRunAlert.Name = "chkRunAlert";
			this.chkRunAlert.Size = new System.Drawing.Size(171, 16);
			this.chkRunAlert.TabIndex = 16;
			this.chkRunAlert.Text = "Scan alerts after download";
			// 
			// chkRebuildTables
			// 
			this.chkRebuildTables.Location = new System.Drawing.Point(176, 56);
			this.chkRebuildTables.Name = "chkRebuildTables";
			this.chkRebuildTables.Size = new System.Drawing.Size(144, 16);
			this.chkRebuildTables.TabIndex = 15;
			this.chkRebuildTables.Text = "Clear and rebuild tables";
			// 
			// chkAdditionalTables
			// 
			this.chkAdditionalTables.Checked = true;
			this.chkAdditionalTables.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAdditionalTables.Location = new System.Drawing.Point(160, 32);
			this.chkAdditionalTables.Name = "chkAdditionalTables";
			this.chkAdditionalTables.Size = new System.Drawing.Size(184, 16);
			this.chkAdditionalTables.TabIndex = 14;
			this.chkAdditionalTables.Text = "Update additional data tables";
			this.chkAdditionalTables.CheckedChanged += new System.EventHandler(this.chkAdditionalTables_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 192);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(432, 32);
			this.label1.TabIndex = 13;
			this.label1.Text = "Note: Daily updates are available approximately 7.30pm AEST once the ASX release the final volume figures.";
			// 
			// cmdCollect
			// 
			this.cmdCollect.Location = new System.Drawing.Point(16, 120);
			this.cmdCollect.Name = "cmdCollect";
			this.cmdCollect.Size = new System.Drawing.Size(104, 24);
			this.cmdCollect.TabIndex = 11;
			this.cmdCollect.Text = "Collect";
			this.cmdCollect.Click += new System.EventHandler(this.cmdCollect_Click);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(112, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "Collect To (Newest):";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 16);
			this.label6.TabIndex = 9;
			this.label6.Text = "Collect From (Oldest):";
			// 
			// dtMaxDate
			// 
			this.dtMaxDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtMaxDate.Location = new System.Drawing.Point(16, 80);
			this.dtMaxDate.Name = "dtMaxDate";
			this.dtMaxDate.Size = new System.Drawing.Size(104, 20);
			this.dtMaxDate.TabIndex = 8;
			this.dtMaxDate.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			// 
			// dtMinDate
			// 
			this.dtMinDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtMinDate.Location = new System.Drawing.Point(16, 32);
			this.dtMinDate.Name = "dtMinDate";
			this.dtMinDate.Size = new System.Drawing.Size(104, 20);
			this.dtMinDate.TabIndex = 7;
			this.dtMinDate.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			// 
			// CachePage
			// 
			this.CachePage.Controls.Add(this.clearIntradayCacheButton);
			this.CachePage.Location = new System.Drawing.Point(4, 22);
			this.CachePage.Name = "CachePage";
			this.CachePage.Size = new System.Drawing.Size(456, 238);
			this.CachePage.TabIndex = 3;
			this.CachePage.Text = "Cache";
			// 
			// clearIntradayCacheButton
			// 
			this.clearIntradayCacheButton.Location = new System.Drawing.Point(16, 16);
			this.clearIntradayCacheButton.Name = "clearIntradayCacheButton";
			this.clearIntradayCacheButton.Size = new System.Drawing.Size(160, 24);
			this.clearIntradayCacheButton.TabIndex = 0;
			this.clearIntradayCacheButton.Text = "Clear Intraday Cache...";
			this.clearIntradayCacheButton.Click += new System.EventHandler(this.clearIntradayCacheButton_Click);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.BackupPage);
			this.tabControl.Controls.Add(this.RestorePage);
			this.tabControl.Controls.Add(this.DownloadPage);
			this.tabControl.Controls.Add(this.CachePage);
			this.tabControl.Controls.Add(this.AgentPage);
			this.tabControl.Controls.Add(this.FillDataGapPage);
			this.tabControl.ItemSize = new System.Drawing.Size(49, 18);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(464, 264);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// AgentPage
			// 
			this.AgentPage.Controls.Add(this.loginBT);
			this.AgentPage.Controls.Add(this.messageHistoryBT);
			this.AgentPage.Location = new System.Drawing.Point(4, 22);
			this.AgentPage.Name = "AgentPage";
			this.AgentPage.Size = new System.Drawing.Size(456, 238);
			this.AgentPage.TabIndex = 4;
			this.AgentPage.Text = "DataAgent.NET";
			// 
			// loginBT
			// 
			this.loginBT.Location = new System.Drawing.Point(16, 16);
			this.loginBT.Name = "loginBT";
			this.loginBT.Size = new System.Drawing.Size(160, 24);
			this.loginBT.TabIndex = 2;
			this.loginBT.Text = "Login...";
			this.loginBT.Click += new System.EventHandler(this.loginBT_Click);
			// 
			// messageHistoryBT
			// 
			this.messageHistoryBT.Location = new System.Drawing.Point(16, 48);
			this.messageHistoryBT.Name = "messageHistoryBT";
			this.messageHistoryBT.Size = new System.Drawing.Size(160, 24);
			this.messageHistoryBT.TabIndex = 1;
			this.messageHistoryBT.Text = "Message History...";
			this.messageHistoryBT.Click += new System.EventHandler(this.messageHistoryBT_Click);
			// 
			// FillDataGapPage
			// 
			this.FillDataGapPage.Controls.Add(this.lstMissDate);
			this.FillDataGapPage.Controls.Add(this.label7);
			this.FillDataGapPage.Controls.Add(this.cmdFillDataGap);
			this.FillDataGapPage.Location = new System.Drawing.Point(4, 22);
			this.FillDataGapPage.Name = "FillDataGapPage";
			this.FillDataGapPage.Size = new System.Drawing.Size(456, 238);
			this.FillDataGapPage.TabIndex = 5;
			this.FillDataGapPage.Text = "Download";
			// 
			// lstMissDate
			// 
			this.lstMissDate.Location = new System.Drawing.Point(8, 40);
			this.lstMissDate.Name = "lstMissDate";
			this.lstMissDate.Size = new System.Drawing.Size(120, 147);
			this.lstMissDate.TabIndex = 22;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 16);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(432, 24);
			this.label7.TabIndex = 21;
			this.label7.Text = "Note: BullCharts detects that the following dates\' data is missing. Please downlo" +
    "ad it.";
			// 
			// cmdFillDataGap
			// 
			this.cmdFillDataGap.Location = new System.Drawing.Point(8, 198);
			this.cmdFillDataGap.Name = "cmdFillDataGap";
			this.cmdFillDataGap.Size = new System.Drawing.Size(104, 24);
			this.cmdFillDataGap.TabIndex = 20;
			this.cmdFillDataGap.Text = "Collect";
			this.cmdFillDataGap.Click += new System.EventHandler(this.cmdFillDataGap_Click);
			// 
			// _aboutButton
			// 
			this._aboutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._aboutButton.Location = new System.Drawing.Point(8, 280);
			this._aboutButton.Name = "_aboutButton";
			this._aboutButton.Size = new System.Drawing.Size(96, 24);
			this._aboutButton.TabIndex = 16;
			this._aboutButton.Text = "&About";
			this._aboutButton.Click += new System.EventHandler(this._aboutButton_Click);
			// 
			// FormDataManager
			// 
			this.AcceptButton = this.cmdExit;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdExit;
			this.ClientSize = new System.Drawing.Size(480, 311);
			this.Controls.Add(this._aboutButton);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.cmdExit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormDataManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Data Manager";
			this.BackupPage.ResumeLayout(false);
			this.BackupPage.PerformLayout();
			this.RestorePage.ResumeLayout(false);
			this.RestorePage.PerformLayout();
			this.DownloadPage.ResumeLayout(false);
			this.CachePage.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.AgentPage.ResumeLayout(false);
			this.FillDataGapPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens the settings key under the current user, creating it if it does not exist. Each
		/// read returns a new key object.
		/// </summary>
		private RegistryKey RegRoot
		{
			get{return Registry.CurrentUser.CreateSubKey(Preferences.RegistryPath);}
		}

		/// <summary>
		/// Fills the two folder boxes. Registry values are used first, and a folder derived from
		/// this assembly's location is used when a value is missing or unreadable.
		/// </summary>
		private void LoadSettings()
		{
			string backupDestination;
			string restoreDestination;

			try
			{				
				// A missing value comes back as null and becomes an empty string, so the defaults
				// below apply.
				backupDestination = (string)RegRoot.GetValue("BackupDestination");
				if (backupDestination == null)
					backupDestination = string.Empty;

				restoreDestination = (string)RegRoot.GetValue("RestoreDestination");
				if (restoreDestination == null)
					restoreDestination = string.Empty;

			}
			catch
			{
				backupDestination = string.Empty;
				restoreDestination = string.Empty;
			}

			try
			{                
				string thispath, backupFolder, appFolder;
				thispath = Assembly.GetExecutingAssembly().Location;
				// Splits at the last backslash. For an assembly at C:\App\dm.exe, lp points before
				// dm.exe, so backupFolder is C:\App\Backup and appFolder is C:\App.
				int lp=thispath.LastIndexOf("\\");
				backupFolder = thispath.Substring(0,lp+1)+"Backup";
				appFolder = thispath.Substring(0,lp);
				
				this.backupDestinationFolderTextBox.Text = (backupDestination == string.Empty) ? backupFolder : backupDestination;
				this.restoreFolderTextBox.Text = (restoreDestination==string.Empty) ? appFolder : restoreDestination;
			}
			catch 
			{
				
			}
		}

		/// <summary>
		/// Saves the trimmed folder paths. It is called only after a backup or restore has
		/// finished, and write failures are ignored.
		/// </summary>
		private void SaveSettings()
		{
			string backupDestination = backupDestinationFolderTextBox.Text.Trim();
			string restoreDestination = restoreFolderTextBox.Text.Trim();

			try
			{                
				RegRoot.SetValue("BackupDestination", backupDestination);
				RegRoot.SetValue("RestoreDestination", restoreDestination);
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Collects data for the picker range, or for the updater's discrete dates when
		/// UseDiscreteDates is set. The gap tab's button also runs this handler.
		/// </summary>
		private void cmdCollect_Click(object sender, EventArgs e)
		{
			if (_restoring || _backingup)
			{
				MessageBox.Show("Cannot download data because backup/restore process is running. Please try again later.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (!_singleMode)
			{
				// Outside single mode the database is checked and the agent is started and given
				// half a second before its login state is read. If it is not logged in, the login
				// box opens.
				if (!BullStore.DatabaseAvailable(""))
					return;

				BelbeNix.Agent.DataAgent da = RemotingAgent.DataAgent;
				da.Start();
				Thread.Sleep(500);

				if (!da.LoggedIn)
					RemotingAgent.DataAgent.PropertyBox();
			}

			// Still checked after the login box, because the user may have cancelled or the
			// connection may have failed.
			if (RemotingAgent.DataAgent.IsServerDown)
			{
				MessageBox.Show("BullCharts is not currently connected to the server. Please try again later.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			DateTime mindate = this.dtMinDate.Value.Date;
			DateTime maxdate = this.dtMaxDate.Value.Date;

			if (mindate > maxdate)
			{
				MessageBox.Show("The oldest date entered is more recent\r\nthan the newest date entered.",Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			// Picker dates go to the updater only in continuous mode. Discrete mode keeps the
			// dates the updater already holds.
			if (!_dataUpdater.UseDiscreteDates)
			{
				//max date can be set to avoid a very long sloooow download
				DateTime maxdatelimit = mindate.AddMonths(2);
				if (maxdate > maxdatelimit)
				{
					DialogResult ok = MessageBox.Show(string.Format("You may only download {0} months of data at a time.\r\nWould you like to proceed with the first {0} months only?", 2), Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
					if (ok == DialogResult.Cancel) return;
					maxdate = maxdatelimit;
					this.dtMaxDate.Value = maxdate;
				}
				_dataUpdater.MaxDate = maxdate;
				_dataUpdater.MinDate = mindate;
			}

			using (FormProgress dialog = new FormProgress())
			{
				dialog.ClosingMessage = "Update complete!";
                // Discrete-date runs always skip additional tables and rebuilding, whatever the
                // checkboxes say.
                if (_dataUpdater.UseDiscreteDates)
                    dialog.UpdateTask = new MultiTaskUpdater(_dataUpdater, false, false);
                else
                    dialog.UpdateTask = new MultiTaskUpdater(_dataUpdater, chkAdditionalTables.Checked , chkRebuildTables.Checked );
				
                // The progress dialog's result becomes this form's DialogResult, which the
                // single-mode check below reads.
                this.DialogResult = dialog.ShowDialog(this);
                if (dialog.ClosingMessage != null)
                {
                    string msg = dialog.ClosingMessage;
                    // Reports longer than 500 characters go to a scrollable box so that the text
                    // stays readable.
                    if (dialog.ClosingMessage.Length > 500)
                    {
                        ScrollableMessageBox sb = new ScrollableMessageBox();
                        sb.Show(msg, Preferences.AppName, MessageBoxButtons.OK);
                    }
                    else
                        MessageBox.Show(msg, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
			}

			// A single-mode caller only needs one successful collection, so the form closes at
			// that point.
			if (_singleMode && this.DialogResult == DialogResult.OK)
			{
				this.Close();
				return;
			}

			//in case date is discontinuous, e.g. restore data
			try
			{
				// Reloads the latest dates and the missing-date list after the download. Errors
				// are ignored so that a refresh failure does not hide a successful update.
				_dataUpdater.UseLatestDates();
                Populate_MissDate();    //populate missing dates
				this.dtMinDate.Value = _dataUpdater.MinDate;
				this.dtMaxDate.Value = _dataUpdater.MaxDate;
			}
			catch {}
		}

		/// <summary>
		/// Exposes the alert-scan checkbox, which the designer checks by default, so callers can
		/// read or preset it.
		/// </summary>
		public bool RunAlertScanAfterDownload
		{
			get{return chkRunAlert.Checked;}
			set{chkRunAlert.Checked = value;}
		}

		/// <summary>
		/// Takes a live snapshot without showing this form. It returns false only when the database
		/// or server is unavailable, and returns true whatever the update reports.
		/// </summary>
		public static bool CollectLiveSnapshot(bool snapshot_delay)
		{
			if (!BullStore.DatabaseAvailable(""))
			{
				MessageBox.Show("Database is unavailable");
                return false ;
			}

			// Starts the agent and waits half a second before checking login, the same as Collect
			// does outside single mode.
			BelbeNix.Agent.DataAgent da = RemotingAgent.DataAgent;
			da.Start();
			Thread.Sleep(500);

			if (!da.LoggedIn)
				RemotingAgent.DataAgent.PropertyBox();

			if (RemotingAgent.DataAgent.IsServerDown)
			{
				MessageBox.Show("BullCharts is not currently connected to the server. Please try again later.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}

			using (FormProgress dialog = new FormProgress())
			{
				dialog.ClosingMessage = "Update complete!";
				dialog.UpdateTask = new LiveSnapshotUpdater(snapshot_delay);
				dialog.ShowDialog();

				// The closing message is shown only when the task produced a non-empty report.
				if (dialog.ClosingMessage != null && dialog.UpdateTask.Report != "")
				{
					MessageBox.Show(dialog.ClosingMessage, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}

			return true;
		}

		/// <summary>
		/// Holds the last mutex created by IsBullChartsRunning.
		/// </summary>
		private static Mutex iMutex = null;

		/// <summary>
		/// Asks for ownership of a named system-wide mutex. If another process holds it, the
		/// zero-timeout wait fails at once and the method returns true. Otherwise the handle is
		/// closed and false is returned.
		/// </summary>
		public static bool IsBullChartsRunning()
		{
			iMutex = new Mutex(true, "BelbeNix.BullCharts.Instance");
			if (!iMutex.WaitOne(0, false))
			{
				return true;
			}
			else
			{
				iMutex.Close();     // Enables mutex sync object to be released
			}
			return false;
		}


		/// <summary>
		/// Backs up the database to the destination folder. The user must first close the main
		/// application, which is detected through the named mutex.
		/// </summary>
		private void backupButton_Click(object sender, EventArgs e)
		{
			if (_restoring)
			{
				MessageBox.Show("BullStore database is being restored. Please try again later.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (IsBullChartsRunning())
			{
				MessageBox.Show("You must close " + Preferences.AppName + " before running backup.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			MessageBox.Show("Please do not start " + Preferences.AppName + " during backup.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

			// The flag and disabled button are set before any work starts. Both the finally block
			// and the outer catch clear them again.
			_backingup = true;
			this.backupButton.Enabled = false;
			backupMessage.Text = "Backing up...";
			backupMessage.Refresh();
			string dest = this.backupDestinationFolderTextBox.Text.Trim();
			try
			{
				// An empty folder is rejected by throwing, so the outer catch reports it like any
				// other failure and resets the state.
				if (dest.Equals(string.Empty)) throw new Exception("Destination folder cannot be empty.");

				Directory.CreateDirectory(dest);

				// The manager and delegate are made once. Subscribing on each click is balanced by
				// the unsubscribe in BackupProgress when progress reaches 10000.
				if (this._bmgr == null)
				{
					this._bmgr = new BackupManager();
					_bcb = new BackupManager.BackupProgress(BackupProgress);
				}
				if (_bcb != null) this._bmgr.BackupProgressEvent += _bcb;
				this._bmgr.Backup(this._dbserver, BullStore.DatabaseName,dest);

				try
				{
					_formProgress = new GenericFormProgress("Backup Progress", "Backing up...");
					// Blocks until BackupProgress closes the dialog with OK or the user cancels
					// it. Cancel asks the manager to stop, and finally still resets the state.
					if (_formProgress.ShowDialog(this) == DialogResult.Cancel)
					{
						backupMessage.Text = "Cancelling...";
						backupMessage.Refresh();
						this._bmgr.CancelBackup();
						return;
					}

					MessageBox.Show("Backup is completed.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					backupMessage.Text = "Completing...";
					backupMessage.Refresh();
					SaveSettings();
				}
				catch	//user might close the form
				{
				}
				finally
				{
					// Keeps the status text visible for two seconds before clearing it. The
					// finally block runs on the cancel return too.
					Thread.Sleep(2000);
					backupMessage.Text = string.Empty;
					backupMessage.Refresh();
					this.backupButton.Enabled = true;
					_backingup = false;
				}
			}
			catch (Exception exc)
			{
				string message = "The database could not be backed up." + "\r\n\r\n" + "Reason:"  + exc.Message;
				MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				_backingup = false;
				this.backupButton.Enabled = true;
				backupMessage.Text = string.Empty;
				backupMessage.Refresh();
			}
		}

		/// <summary>
		/// Progress runs from 0 to 10000. For example, 5000 moves the bar to half. At 10000 the
		/// handler unsubscribes and closes the dialog as Completed, and -1 closes it as Canceled.
		/// </summary>
		private void BackupProgress(long percentCompleted)
		{         
			const int r=10000;
			if (percentCompleted >= 0 && percentCompleted <= r)
			{
				try
				{
					// Errors are swallowed because the dialog may already be closed or not yet
					// shown when a callback arrives.
					if (_formProgress.Visible) _formProgress.Step(Convert.ToInt32(percentCompleted));
				}
				catch
				{
				}
			}
			if (percentCompleted == r && this._bcb != null)
				this._bmgr.BackupProgressEvent -= this._bcb;

			if (percentCompleted == -1 || percentCompleted == r)
			{
				try
				{
					if (_formProgress.Visible)
					{
						// Setting DialogResult closes the modal dialog, which returns control to
						// backupButton_Click.
						_formProgress.DialogResult = DialogResult.OK;
						_formProgress.Message = (percentCompleted == -1)? "Canceled" : "Completed";
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// An empty path from a cancelled dialog leaves the current folder unchanged.
		/// </summary>
		private void backupBrowseButton_Click(object sender, EventArgs e)
		{
				//brosing for folder is not supported by .NET
				FolderBrowser browser = new FolderBrowser();
				string path = browser.ShowDialog() == DialogResult.OK ? browser.Path.Trim() : string.Empty;
				if (path != string.Empty) 
					this.backupDestinationFolderTextBox.Text = path;
		}

		private void restoreFolderBrowseButton_Click(object sender, EventArgs e)
		{
			//browsing for folder is not supported by .NET
			FolderBrowser browser = new FolderBrowser();
			string path = browser.ShowDialog() == DialogResult.OK ? browser.Path.Trim() : string.Empty;
			if (path != string.Empty) 
				this.restoreFolderTextBox.Text = path;
		}

		/// <summary>
		/// Limits the choice to .mdf data files. The path is only stored in the text box until
		/// Restore is clicked.
		/// </summary>
		private void restoreDataFileBrowserButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "MDF files (*.mdf)|*.mdf";

			if (ofd.ShowDialog() == DialogResult.OK)
				this.restoreDataFileTextBox.Text = ofd.FileName.Trim();
		}

		private void restoreLogFileBrowserButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "LDF files (*.ldf)|*.ldf";

			if (ofd.ShowDialog() == DialogResult.OK)
				this.restoreLogFileTextBox.Text = ofd.FileName.Trim();
		}


		/// <summary>
		/// Restores the database from the chosen data and log files into the restore folder. It
		/// follows the same flag, mutex and progress-dialog steps as backup.
		/// </summary>
		private void restoreButton_Click(object sender, EventArgs e)
		{
			if (_backingup)
			{
				MessageBox.Show("BullStore database is being backed up. Please try again later.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if (IsBullChartsRunning())
			{
				MessageBox.Show("You must close " + Preferences.AppName + " before running restore.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			MessageBox.Show("Please do not start " + Preferences.AppName + " during restoration.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

			_restoring = true;
			this.restoreButton.Enabled = false;
			restoreMessage.Text = "Restoring...";
			restoreMessage.Refresh();	
			
			try
			{	
				string restoredb = this.restoreDataFileTextBox.Text.Trim();
				string restorelog = this.restoreLogFileTextBox.Text.Trim();
				string restorefolder = this.restoreFolderTextBox.Text.Trim();

				// Each empty field throws, so the outer catch shows the reason and re-enables the
				// button.
				if (restoredb==string.Empty) throw new Exception("Data File cannot be empty.");
				if (restorelog==string.Empty) throw new Exception("Log File cannot be empty.");
				if (restorefolder == string.Empty) throw new Exception("Restore Folder cannot be empty.");
				
				if (_rmgr == null)
				{
					this._rmgr = new RestoreManager();
					_rcb = new RestoreManager.RestoreProgress(RestoreProgress);
				}
				// The subscription added here is removed in RestoreProgress when progress reaches
				// 10000.
				if (_rcb != null) _rmgr.RestoreProgressEvent += _rcb;
				this._rmgr.Restore(this._dbserver, BelbeNix.BullSignal.BullStore.DatabaseName, restoredb, restorelog, restorefolder);

				try
				{
					_formProgress = new GenericFormProgress("Restore Progress", "Restoring...");
					if (_formProgress.ShowDialog(this) == DialogResult.Cancel)
					{
						restoreMessage.Text = "Cancelling...";
						restoreMessage.Refresh();
						this._rmgr.CancelRestore();
						return;
					}

					MessageBox.Show("Restoration is completed.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

					restoreMessage.Text = "Completing...";
					restoreMessage.Refresh();
					SaveSettings();
					
					//show all tabs after first restoration
					if (!_singleMode && tabControl.TabPages.Count <= 1)
					{
						this.tabControl.TabPages.Add(this.BackupPage);
						this.tabControl.TabPages.Remove(this.RestorePage);
                        this.tabControl.TabPages.Add(this.RestorePage);
                        if (!_nodownload)
                            this.tabControl.TabPages.Add(this.DownloadPage);
						this.tabControl.TabPages.Add(this.CachePage);
						this.tabControl.TabPages.Add(this.AgentPage);
						this.tabControl.TabPages.Add(this.FillDataGapPage);
						this.tabControl.SelectedIndex = 1;
					}
				
					// Waits three seconds after the restore before reading dates, then reloads
					// them because restored data may not be continuous.
					Thread.Sleep(3000);

					//in case date is discontinuous, e.g. restore data
					try
					{
						_dataUpdater.UseLatestDates();
						this.dtMinDate.Value = _dataUpdater.MinDate;
						this.dtMaxDate.Value = _dataUpdater.MaxDate;
					}
					catch {}
				}
				catch  //user might close the form
				{
				}
				finally
				{
					_restoring = false;
					restoreMessage.Text = string.Empty;
					restoreMessage.Refresh();
					this.restoreButton.Enabled = true;
				}
			}
			catch (Exception exc)
			{
				string message = "The database could not be restored." + "\r\n\r\n" + "Reason:" + "\r\n" + exc.Message;
				MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				restoreButton.Text = "Restore";
				restoreMessage.Text = string.Empty;
				this.restoreButton.Enabled = true;	
				_restoring = false;
			}
		}

		/// <summary>
		/// Uses the same 0 to 10000 scale and the same -1 and 10000 end markers as BackupProgress,
		/// but works on the restore manager.
		/// </summary>
		private void RestoreProgress(long percentCompleted)
		{         
			const int r=10000;
			if (percentCompleted >= 0 && percentCompleted <= r)
			{
				try
				{
					if (_formProgress.Visible) _formProgress.Step(Convert.ToInt32(percentCompleted));
				}
				catch
				{
				}
			}
			if (percentCompleted == r && this._rcb != null)
				this._rmgr.RestoreProgressEvent -= this._rcb;

			if (percentCompleted == -1 || percentCompleted == r)
			{
				try
				{
					if (_formProgress.Visible)
					{
						_formProgress.DialogResult = DialogResult.OK;
						_formProgress.Message = (percentCompleted == -1)? "Canceled" : "Completed";
					}
				}
				catch
				{
				}
			}
		}

		private void clearIntradayCacheButton_Click(object sender, System.EventArgs e)
		{
			CacheManager.PromptClearCache();
		}

		/// <summary>
		/// Delegate that matches MessageBoxMethod, for calling it through a delegate.
		/// </summary>
		private delegate void MessageBoxMethodHandler(string arg);

		/// <summary>
		/// Shows a message with the application title and an exclamation icon.
		/// </summary>
		private void MessageBoxMethod(string message)
		{
			MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// While a backup is flagged, this handler polls every 100 ms until the manager stops
		/// before closing the form.
		/// </summary>
		private void cmdExit_Click(object sender, System.EventArgs e)
		{
			//avoid corrupting Manager database
			if (_backingup)
				while (_bmgr.IsRunning)	//detect cancel request
					Thread.Sleep(100);

			this.Close();
			this.DialogResult = DialogResult.Cancel;
		}

		private void _aboutButton_Click(object sender, System.EventArgs e)
		{
            FormAbout about = new FormAbout();
			about.Copyright = "Copyright (c) 2002-2003 BelbeNix Pty Ltd";
			about.ShowDialog();
		}

		private void loginBT_Click(object sender, System.EventArgs e)
		{
			RemotingAgent.DataAgent.PropertyBox();
		}

		private void messageHistoryBT_Click(object sender, System.EventArgs e)
		{
			RemotingAgent.DataAgent.MessageHistoryBox(this);
		}

        /// <summary>
        /// Clears the list and then adds each missing date from the updater in the current
        /// culture's short date format, so repeated calls do not duplicate entries.
        /// </summary>
        private void Populate_MissDate()
        {
            this.lstMissDate.Items.Clear();
            foreach(DateTime d in this._dataUpdater.MissDates)
            {
                this.lstMissDate.Items.Add(d.ToShortDateString());
            }
        }

        /// <summary>
        /// Runs the same checks and the same updater settings as the Collect button.
        /// </summary>
        private void cmdFillDataGap_Click(object sender, EventArgs e)
        {
            //start the same data collection
            this.cmdCollect_Click(sender, e);
        }

        /// <summary>
        /// Makes Enter start Collect when the download tab is selected. Selecting another tab does
        /// not restore the previous button.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(tabControl.SelectedTab == this.DownloadPage)
                this.AcceptButton = this.cmdCollect;
        }

        /// <summary>
        /// Rebuilding can only be chosen while updating additional tables is checked.
        /// </summary>
        private void chkAdditionalTables_CheckedChanged(object sender, EventArgs e)
        {
            this.chkRebuildTables.Enabled = chkAdditionalTables.Checked;
        }
	}
}
