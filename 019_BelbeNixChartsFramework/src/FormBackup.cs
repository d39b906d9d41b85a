/*
 * Shows a modal dialog that either backs up or restores the user's files, settings and databases,
 * depending on the BackupRestore value given to the constructor. On load the list view is filled.
 * In backup mode it gets one row per known source with its live location, checked from saved
 * preferences. In restore mode the chosen folder is probed for each known backup name. The OK
 * button validates the selection (charts closed, local drive, free space, confirmation) and then
 * queues one copy, registry or database task per checked row on a MultiTaskUpdater, which a
 * FormProgress dialog runs. A row's text is the key that links populating, validation, sizing and
 * both task loops, so a label must be spelled the same in all of them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using BelbeNix.BullAlert;
using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.Common;
using BelbeNix.ChartsFramework;
using BelbeNix.Controls;
using BelbeNix.DataManager;
using BelbeNix.Utils;
using Path = System.IO.Path;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Dialog for backing up and restoring user files and databases.
	/// </summary>
	public class FormBackup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.TextBox txtDirectory;
		private System.Windows.Forms.ListView lstFiles;
		private System.Windows.Forms.Label	lbListView;
		private System.Windows.Forms.Label	lbTextbox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btSelectAll;
		private System.Windows.Forms.Button btClearAll;
		
		/// <summary>
		/// Name of the subfolder that Backup appends to the chosen path unless the path already
		/// ends with it. Restore never appends it and reads from the folder exactly as typed.
		/// </summary>
		private const string BackupDirector = "BullCharts Backup";
	
		/// <summary>
		/// One-shot timer that FormBackup_Load starts. Its first tick stops it and reports an empty
		/// list, so the check runs from the message loop after Load has filled the list.
		/// </summary>
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Backup or restore mode, set once in the constructor. It is read at load, on every path
		/// change, on OK and in the local-drive check.
		/// </summary>
		private BackupRestore _option ;

		/// <summary>
		/// Names of the folders and files inside a backup folder. Backup writes to these names and
		/// restore probes for them, so a backup written under one spelling is not found under
		/// another. Several of them also serve as row labels (IntelliChartsDir, TemplatesDir,
		/// WatchListFormatDir, LevelsDir, AlertsDir, WorkspacesDir, NotesDir) and must match the
		/// text compared elsewhere.
		/// </summary>
		private const string IntelliChartsDir = "IntelliCharts";
		private const string TemplatesDir = "Templates";
		private const string ToolbarLayoutDir = "ToolbarLayout";
		private const string CustomIndicatorsDir = "CustomIndicators";
		private const string CustomScansDir = "CustomScans";
		private const string AlertsDir = "Alerts";
		private const string WatchListsDir = "WatchLists";
		private const string WatchListFormatDir = "WatchListFormat";
		private const string ScanResultFolderDir = "Export";
		private const string LevelsDir = "Levels";
		private const string DefaultTemplateFile = "DefaultTemplate.bct";
		private const string LastWorkspaceFile = "LastWorkspace.bw";
		private const string BullChartsLogFile = "BullCharts.log";
		private const string BullChartsRegistryFile = "BullCharts.reg";
		private const string WorkspacesDir = "Workspaces";
        private const string NotesDir = "Notes";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The mode is stored after InitializeComponent. Nothing reads it until the Load event,
		/// which picks the layout and the rows.
		/// </summary>
		public FormBackup(BackupRestore option)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_option = option;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBackup));
			this.lstFiles = new System.Windows.Forms.ListView();
			this.lbListView = new System.Windows.Forms.Label();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.btBrowse = new System.Windows.Forms.Button();
			this.txtDirectory = new System.Windows.Forms.TextBox();
			this.lbTextbox = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btClearAll = new System.Windows.Forms.Button();
			this.btSelectAll = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstFiles
			// 
			this.lstFiles.CheckBoxes = true;
			this.lstFiles.FullRowSelect = true;
			this.lstFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstFiles.HideSelection = false;
			this.lstFiles.Location = new System.Drawing.Point(4, 44);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(569, 265);
			this.lstFiles.TabIndex = 0;
			this.lstFiles.UseCompatibleStateImageBehavior = false;
			this.lstFiles.View = System.Windows.Forms.View.Details;
			this.lstFiles.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstFiles_ItemChecked);
			// 
			// lbListView
			// 
			this.lbListView.Location = new System.Drawing.Point(3, 5);
			this.lbListView.Name = "lbListView";
			this.lbListView.Size = new System.Drawing.Size(237, 16);
			this.lbListView.TabIndex = 1;
			this.lbListView.Text = "Please choose which files to backup:";
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(502, 393);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(80, 24);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Cancel";
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOk.Location = new System.Drawing.Point(414, 393);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(80, 24);
			this.cmdOk.TabIndex = 4;
			this.cmdOk.Text = "Backup";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// btBrowse
			// 
			this.btBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btBrowse.Location = new System.Drawing.Point(519, 22);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(60, 23);
			this.btBrowse.TabIndex = 17;
			this.btBrowse.Text = "Browse...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			// 
			// txtDirectory
			// 
			this.txtDirectory.Location = new System.Drawing.Point(4, 24);
			this.txtDirectory.MaxLength = 300;
			this.txtDirectory.Name = "txtDirectory";
			this.txtDirectory.Size = new System.Drawing.Size(510, 20);
			this.txtDirectory.TabIndex = 16;
			this.txtDirectory.TextChanged += new System.EventHandler(this.txtDirectory_TextChanged);
			// 
			// lbTextbox
			// 
			this.lbTextbox.Location = new System.Drawing.Point(2, 6);
			this.lbTextbox.Name = "lbTextbox";
			this.lbTextbox.Size = new System.Drawing.Size(142, 13);
			this.lbTextbox.TabIndex = 15;
			this.lbTextbox.Text = "Backup Location:";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btClearAll);
			this.panel1.Controls.Add(this.btSelectAll);
			this.panel1.Controls.Add(this.lbListView);
			this.panel1.Controls.Add(this.lstFiles);
			this.panel1.Location = new System.Drawing.Point(3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(580, 334);
			this.panel1.TabIndex = 18;
			// 
			// btClearAll
			// 
			this.btClearAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClearAll.Location = new System.Drawing.Point(93, 313);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new System.Drawing.Size(60, 18);
			this.btClearAll.TabIndex = 19;
			this.btClearAll.Text = "Clear All";
			this.btClearAll.Click += new System.EventHandler(this.btClearAll_Click);
			// 
			// btSelectAll
			// 
			this.btSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btSelectAll.Location = new System.Drawing.Point(4, 313);
			this.btSelectAll.Name = "btSelectAll";
			this.btSelectAll.Size = new System.Drawing.Size(60, 18);
			this.btSelectAll.TabIndex = 18;
			this.btSelectAll.Text = "Select All";
			this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btBrowse);
			this.panel2.Controls.Add(this.lbTextbox);
			this.panel2.Controls.Add(this.txtDirectory);
			this.panel2.Location = new System.Drawing.Point(3, 340);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(580, 48);
			this.panel2.TabIndex = 19;
			// 
			// FormBackup
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(586, 420);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBackup";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Backup Manager";
			this.Load += new System.EventHandler(this.FormBackup_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Events

		/// <summary>
		/// Builds the list for the current mode, then starts the timer. In restore mode the list is
		/// not filled here directly: setting the path text raises TextChanged, which calls
		/// PopulateRestoreControl when the stored last backup path is not empty.
		/// </summary>
		private void FormBackup_Load(object sender, System.EventArgs e)
		{
			if (_option == BackupRestore.Backup)
			{
				PopulateBackupControl();
			}
			else
			{
				PopulateInitRestoreControl();
			}

			// The 100 ms delay pushes the empty-list check out of Load, after the populate calls
			// above have run.
			timer.Interval = 100;
			timer.Tick += new System.EventHandler(this.timer_Tick);
			timer.Start();
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			OpenDirectoryDialog od = new OpenDirectoryDialog();
			od.Description = "Please select directory:";
			if (od.ShowDialog() == DialogResult.OK)
			{
				// A Tag of true marks the path as chosen through the browse dialog. The
				// TextChanged raised by the next line makes PopulateRestoreControl report an empty
				// folder once and then clear the flag. In backup mode nothing reads the flag, and
				// if the chosen path equals the current text no TextChanged fires, so the flag
				// waits for the next change.
				txtDirectory.Tag = true;
				txtDirectory.Text = od.DirectoryPath;
			}
			txtDirectory.Focus();
		}

		private void btSelectAll_Click(object sender, System.EventArgs e)
		{
			// Each assignment raises ItemChecked, so SetButtonStatus runs once per row and the
			// buttons end in their all-checked state.
			foreach (ListViewItem item in lstFiles.Items)
			{
				item.Checked = true;
			}
		}

		private void btClearAll_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem item in lstFiles.Items)
			{
				item.Checked = false;
			}
		}

		/// <summary>
		/// Raised for user clicks and for programmatic changes alike, which keeps the OK, Select
		/// All and Clear All states current after every change.
		/// </summary>
		private void lstFiles_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			SetButtonStatus();
		}

		
		/// <summary>
		/// cmdOk has no DialogResult, so a failed validation simply returns and leaves the dialog
		/// open. Backup and Restore end the dialog themselves.
		/// </summary>
		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			if (! ValidateForm())
			{
				return;
			}

			if (_option == BackupRestore.Backup)
			{
				Backup();
			}
			else if (_option == BackupRestore.Restore)
			{
				Restore();
			}
		}

		/// <summary>
		/// Every edit to the path, typed or browsed, rebuilds the restore list from disk. In backup
		/// mode edits only change the path used when OK is pressed.
		/// </summary>
		private void txtDirectory_TextChanged(object sender, System.EventArgs e)
		{
			if (_option == BackupRestore.Restore)
			{
				PopulateRestoreControl();
			}
		}

        /// <summary>
        /// Stopped before checking, so the message can show at most once. In backup mode at least
        /// eighteen rows are always added, so only restore mode, with a blank path or a folder
        /// holding none of the known names, reaches the message.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            timer.Stop();
            if (lstFiles.Items.Count == 0)
            {
                MessageHelper.ShowInformationMessage("No directories found.", Preferences.AppName);
            }
        }

		#endregion

		#region private method

        /// <summary>
        /// Puts the file list above the path panel, switches captions to backup wording and adds
        /// one row per source with its current location. Each row's check state comes from the
        /// matching Backup* preference, which Backup writes back from the checkboxes, so choices
        /// carry over to the next session.
        /// </summary>
        private void PopulateBackupControl()
        {
            panel1.Location = new System.Drawing.Point(3, 3);
            // The path panel sits 2 px under the list panel: 3 + 334 + 2 = 339.
            panel2.Location = new System.Drawing.Point(3, 3 + panel1.Height + 2);

            this.Text = "Backup Manager";
            this.lbListView.Text = "Please choose which files to backup:";
            this.lbTextbox.Text = "Backup Location:";
            this.cmdOk.Text = "Backup";
            this.txtDirectory.Text = Preferences.LastBackupPath;

            lstFiles.Columns.Add("Files", 150, HorizontalAlignment.Center);
            lstFiles.Columns.Add("Location", 450, HorizontalAlignment.Left);

            // Column 0 is the text that Backup and RequiredBackupSize match on; column 1 is only
            // shown to the user. The live IntelliCharts folder uses a literal subfolder name of
            // the user data path, not IntelliChartsDir, which names the folder inside the backup.
            ListViewItem lvi = new ListViewItem(new string[] { IntelliChartsDir, Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, "BullCharts IntelliCharts") });
            lvi.Checked = Preferences.BackupIntelliCharts;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { TemplatesDir, Preferences.DefaultTemplatesFolder });
            lvi.Checked = Preferences.BackupDefaultTemplates;
            lstFiles.Items.Add(lvi);

            // The location shown here is the user data folder, while Backup copies the file at
            // Preferences.DefaultTemplatePath.
            lvi = new ListViewItem(new string[] { "Default Template", BelbeNix.Utils.Path.UserAppDataPath });
            lvi.Checked = Preferences.BackupDefaultTemplate;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Toolbar Layout", Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, ToolbarLayoutDir) });
            lvi.Checked = Preferences.BackupToolbarLayout;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Last Used Workspace", Preferences.LastWorkspacePath });
            lvi.Checked = Preferences.BackupLastUsedWorkspace;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Custom Indicators", BelbeNix.BullScript.Parser.CustomIndicatorPath });
            lvi.Checked = Preferences.BackupCustomIndicators;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Custom Scans", BelbeNix.BullScan.Preferences.CustomScanPath });
            lvi.Checked = Preferences.BackupCustomScans;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Scan Result Folder", Preferences.ScanResultFolderPath });
            lvi.Checked = Preferences.BackupScanResultFolder;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "WatchList", Preferences.WatchListPath });
            lvi.Checked = Preferences.BackupWatchList;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { WatchListFormatDir, Preferences.WatchListFormatPath });
            lvi.Checked = Preferences.BackupWatchListFormat;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { LevelsDir, Preferences.LevelPath });
            lvi.Checked = Preferences.BackupLevels;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { AlertsDir, BelbeNix.BullAlert.Preferences.BullAlertPath });
            lvi.Checked = Preferences.BackupAlerts;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Workspaces", Preferences.WorkspacePath });
            lvi.Checked = Preferences.BackupWorkspaces;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { NotesDir, Preferences.SecurityNotesPath });
            lvi.Checked = Preferences.BackupNotes;
            lstFiles.Items.Add(lvi);

            // The log path is joined with a literal backslash; Backup copies from the same
            // expression.
            lvi = new ListViewItem(new string[] { "BullCharts Log", Preferences.BullChartsExePath + "\\BullCharts.log" });
            lvi.Checked = Preferences.BackupBullChartsLog;
            lstFiles.Items.Add(lvi);

            // The registry and database rows have a single column because they have no one folder
            // to show.
            lvi = new ListViewItem(new string[] { "Registry Keys" });
            lvi.Checked = Preferences.BackupRegistryKeys;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "Stock Database" });
            lvi.Checked = Preferences.BackupBullStore;
            lstFiles.Items.Add(lvi);

            lvi = new ListViewItem(new string[] { "BullUser Database" });
            lvi.Checked = Preferences.BackupBullUserData;
            lstFiles.Items.Add(lvi);

            // The extra data row is offered only when the downloader config has settings, contains
            // the data-path key, and that directory exists. Without it Backup never sees that
            // label.
            DownloaderConfig config = new DownloaderConfig();
            if (config.settings != null && config.settings.ContainsKey("MetaStockDataPath") && System.IO.Directory.Exists(config.getMetastockDataPath()))
            {
                lvi = new ListViewItem(new string[] { "MetaStock Data" });
                lvi.Checked = Preferences.BackupMetastock;
                lstFiles.Items.Add(lvi);
            }
        }

		/// <summary>
		/// Puts the path panel on top, switches captions to restore wording and rebuilds the two
		/// columns. The rows come later from PopulateRestoreControl, driven by TextChanged.
		/// </summary>
		private void PopulateInitRestoreControl()
		{
            panel2.Location = new System.Drawing.Point(3, 3);
            // With the 48 px path panel at y = 3, the list panel starts at 48 + 2 = 50.
            panel1.Location = new System.Drawing.Point(3, panel2.Height + 2);

            this.Text = "Restore Manager";
			this.lbListView.Text = "Please choose which files to restore:";
			this.lbTextbox.Text = "Restore from:";
			this.cmdOk.Text = "Restore";
            // This assignment raises TextChanged when the stored path differs from the empty
            // designer text, and that fills the list from this folder.
            this.txtDirectory.Text = Preferences.LastBackupPath;
			
			// Clearing first keeps the list at exactly two columns if this runs on a list that
			// already has columns.
			lstFiles.Columns.Clear();
            lstFiles.Columns.Add("Files", 150, HorizontalAlignment.Center);
            lstFiles.Columns.Add("Location", 450, HorizontalAlignment.Left);
		}

		/// <summary>
		/// Rebuilds the rows by probing the typed folder for each known backup name and adding a
		/// row, with the full found path in column 1, for each one that exists. Found rows start
		/// checked. Row text must match what Restore, RequiredRestoreSize and the *Checked
		/// properties compare against.
		/// </summary>
		private void PopulateRestoreControl()
		{
			// Cleared first so that rows from a previous path never survive a probe that finds
			// nothing.
			lstFiles.Items.Clear();
			string path = txtDirectory.Text.Trim();
			
			// A blank or whitespace-only path leaves the list empty and falls through to the
			// button update.
			if (path.Length != 0)
			{
				// The trailing backslash lets each probe append a name directly. For example,
				// "D:\Bk" becomes "D:\Bk\", and the levels probe tests "D:\Bk\Levels".
				if (!path.EndsWith("\\")) path += "\\";

				if (Directory.Exists(path + IntelliChartsDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { IntelliChartsDir , path + IntelliChartsDir }));
				}

				if (Directory.Exists(path + TemplatesDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { TemplatesDir , path + TemplatesDir }));
				}

				if (File.Exists(path + DefaultTemplateFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Default Template" , path + DefaultTemplateFile}));
				}

				if (Directory.Exists(path + ToolbarLayoutDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Toolbar Layout" , path + ToolbarLayoutDir }));
				}

				if (File.Exists(path + LastWorkspaceFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Last Used Workspace" , path + LastWorkspaceFile }));
				}

				if (Directory.Exists(path + CustomIndicatorsDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Custom Indicators" , path + CustomIndicatorsDir }));
				}

				if (Directory.Exists(path + CustomScansDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Custom Scans" , path + CustomScansDir }));
				}

				if (Directory.Exists(path + ScanResultFolderDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Scan Result Folder" , path + ScanResultFolderDir }));
				}

				if (Directory.Exists(path + WatchListsDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "WatchList" , path + WatchListsDir }));
				}

	            if (Directory.Exists(path + WatchListFormatDir))
	            {
	                lstFiles.Items.Add(new ListViewItem(new string[] { WatchListFormatDir, path + WatchListFormatDir }));
	            }

				if (Directory.Exists(path + LevelsDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { LevelsDir, path + LevelsDir }));
				}

				if (Directory.Exists(path + AlertsDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { AlertsDir, path + AlertsDir }));
				}

				if (Directory.Exists(path + WorkspacesDir))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { WorkspacesDir , path + WorkspacesDir }));
				}

	            if (Directory.Exists(path + NotesDir))
	            {
	                lstFiles.Items.Add(new ListViewItem(new string[] { NotesDir, path + NotesDir }));
	            }

				if (File.Exists(path + BullChartsLogFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "BullCharts Log" , path + BullChartsLogFile }));
				}

				if (File.Exists(path + BullChartsRegistryFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Registry Keys" , path + BullChartsRegistryFile  }));
				}

				// Database rows are found by the fixed backup file names that SqlDBBackupRestore
				// exposes.
				if (File.Exists(path + SqlDBBackupRestore.BullStoreBackupFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Stock Database" , path + SqlDBBackupRestore.BullStoreBackupFile  }));
				}

				if (File.Exists(path + SqlDBBackupRestore.BullUserDataBackupFile))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "BullUser Database" , path + SqlDBBackupRestore.BullUserDataBackupFile  }));
				}

				// This literal folder name is the one Backup writes the downloader data under, so
				// the two must stay equal.
				if (Directory.Exists(path + "MetastockData"))
				{
					lstFiles.Items.Add(new ListViewItem(new string[] { "Metastock Data" , path + "MetastockData"  }));
				}

				// Each assignment raises ItemChecked, so the buttons already reflect the
				// all-checked state before the explicit update below.
				foreach (ListViewItem item in lstFiles.Items)
				{
					item.Checked = true;
				}
			}
			// Also runs for a blank path. With 0 of 0 rows checked, OK and Clear All are disabled,
			// and Select All is disabled because the checked count equals the row count.
			SetButtonStatus();

			// Only a path chosen through Browse reports an empty result. The flag is cleared here
			// so that later typing stays silent.
			if (txtDirectory.Tag is bool && (bool)txtDirectory.Tag)
			{
				txtDirectory.Tag = null;
				if (lstFiles.Items.Count == 0)
				{
					MessageHelper.ShowInformationMessage("No directories found.", Preferences.AppName);
				}
			}
		}

		/// <summary>
		/// For example, with 3 of 5 rows checked all three buttons are enabled. With 5 of 5, Select
		/// All is disabled. With 0 of 5, OK and Clear All are disabled.
		/// </summary>
		private void SetButtonStatus()
		{
			cmdOk.Enabled = (lstFiles.CheckedItems.Count > 0);
			btSelectAll.Enabled = !(lstFiles.CheckedItems.Count == lstFiles.Items.Count);
			btClearAll.Enabled = (lstFiles.CheckedItems.Count != 0);
		}

		/// <summary>
		/// Scans the checked rows for an exact, case-sensitive label match. ValidateRestore uses it
		/// to require that charts be closed before a stock database restore.
		/// </summary>
		private bool BullStoreDatabaseChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == "Stock Database")
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// True when either database row is checked. CheckLocalDriver uses it to insist on a local
		/// drive for the chosen path.
		/// </summary>
		private bool DatabaseChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == "Stock Database" || item.Text == "BullUser Database")
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Paired with BullStoreDatabaseChecked in ValidateRestore, so restoring IntelliCharts
		/// files also requires that no chart windows be open.
		/// </summary>
		private bool IntelliChartsFileChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == IntelliChartsDir)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Restore reads this after the progress dialog and clears the main window's
		/// SaveLastUsedWorkspace flag when it is true.
		/// </summary>
		private bool LastUsedWorkspaceChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == "Last Used Workspace")
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Restore reads this after the progress dialog and clears the main window's
		/// SaveToolBarLayout flag when it is true.
		/// </summary>
		private bool ToolBarLayoutChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == "Toolbar Layout")
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Restore reads this after the progress dialog and clears the main window's SaveGridInfo
		/// flag when it is true.
		/// </summary>
		private bool AlertChecked
		{
			get
			{
				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == AlertsDir)
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion

		#region private validation
		/// <summary>
		/// Any mode other than Backup is validated as a restore.
		/// </summary>
		private bool ValidateForm()
		{
            if (_option == BackupRestore.Backup)
            {
                return ValidateBackup();
            }
            else
            {
                return ValidateRestore();
            }
		}

		/// <summary>
		/// Checks run in this order: open charts, local drive, free space, then the user's
		/// confirmation. The first one that fails returns false with its own message.
		/// </summary>
		private bool ValidateRestore()
		{
            // all charts must be closed before restoring IntelliCharts files or the stock database
			if ((BullStoreDatabaseChecked || IntelliChartsFileChecked) && (AppRoot.Root.FormMDI.MdiChildrenEx.Count != 0))
			{
                MessageHelper.ShowInformationMessage("Please close all open charts.", Preferences.AppName);
				return false;
			}

			if (! CheckLocalDriver())
			{
				return false;
			}
			// Free space is measured on the drive that holds the executable path, not on each
			// item's destination. A result of zero skips the size check, so the restore goes on
			// when the free size is unknown.
			ulong freeSize = SystemSummary.GetDiskFreeSize(Directory.GetDirectoryRoot(Preferences.BullChartsExePath));
			if (freeSize != 0)
			{
				long requireSize = RequiredRestoreSize();
                if ((ulong)requireSize > freeSize)
                {
                    MessageHelper.ShowWarningMessage("Not enough space for the restore. " + requireSize + "M freespace are required.", Preferences.AppName);
                    return false;
                }
			}

			// Only a Yes answer lets the restore run; No keeps this dialog open with the list
			// unchanged.
			return MessageBox.Show("If you restore the files, BullCharts will be closed after the restore procedure. \r\n\r\nWould you like to continue?", "Confirm Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes;
		}

        /// <summary>
        /// A case-insensitive substring test on each full path, returning on the first match. A
        /// directory part containing the text counts as well. For example, {"Q.sqlite",
        /// "BullUser.sqlite"} gives true. Both database loops call it to subtract one from their "n
        /// of m" total.
        /// </summary>
        public bool checkBullUserAvail(string[] files)
        {
            // tells whether any of the files is the bulluser database
            foreach (string file in files)
            {
                if (file.ToLower().IndexOf("bulluser") > -1)
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Checks run in this order: non-empty path, local drive when a database is chosen, free
		/// space on the target's root, then creation of the target folder. Creating the folder here
		/// turns a failure into a message before any task is queued.
		/// </summary>
		private bool ValidateBackup()
		{
			if (txtDirectory.Text.Trim().Length == 0)
			{
                MessageHelper.ShowInformationMessage("Please input backup directory.", Preferences.AppName);
				return false;
			}

			if (! CheckLocalDriver())
			{
				return false;
			}

			// The root comes from the untrimmed text. As in restore, a free size of zero skips the
			// comparison.
			ulong freeSize = SystemSummary.GetDiskFreeSize(Directory.GetDirectoryRoot(txtDirectory.Text));

			if (freeSize != 0)
			{
				long requiredSize = RequiredBackupSize();
				if ((ulong)requiredSize > freeSize)
				{
                    MessageHelper.ShowWarningMessage("Not enough space for the backup. " + requiredSize  + "M freespace are required.", Preferences.AppName);
					return false;
				}
			}

			// Only the typed folder is created here; Backup then adds the backup subfolder inside
			// it.
			if (! Directory.Exists(txtDirectory.Text.Trim()))
			{
				try
				{
					Directory.CreateDirectory(txtDirectory.Text.Trim());
				}
				catch (Exception ex)
				{
                    MessageHelper.ShowWarningMessage("Can not create directory " + txtDirectory.Text + "\n" + ex.Message, Preferences.AppName);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Used by both validations. File-only selections pass on any drive. When a database row is
		/// checked, the root of the typed path must be a local disk according to
		/// SystemSummary.IsLocalDisk, and the message wording depends on the mode.
		/// </summary>
		private bool CheckLocalDriver()
		{
			string path = Directory.GetDirectoryRoot(txtDirectory.Text);

			if (DatabaseChecked && ! SystemSummary.IsLocalDisk(path))
			{
				string message;
				if (_option == BackupRestore.Restore)
				{
					message = "The database can only be restored from a local drive.\r\n" + 
						"Copy files to a local drive then restore from it.";
				}
				else
				{
					message = "The database can only be backed up to a local drive.\r\n" + 
						"Backup locally then copy to a network drive.";
				}
                MessageHelper.ShowWarningMessage(message, Preferences.AppName);
				return false;
			}
			return true;
		}
		#endregion

		#region Backup

		/// <summary>
		/// Normalises and saves the target path, then walks every row, checked or not. A checked
		/// row queues its task or tasks, and every row writes its check state into its Backup*
		/// preference. The updater runs the tasks in list order inside FormProgress; its second
		/// argument is passed per task as written.
		/// </summary>
		private void Backup()
		{
			string directory = txtDirectory.Text.Trim();
			// For example, "D:\Bk" becomes "D:\Bk\" and then "D:\Bk\" + BackupDirector + "\". A
			// path already ending in that subfolder is not given a second one.
			if (! directory.EndsWith("\\"))
			{
				directory += "\\";
			}
			if (! directory.EndsWith(BackupDirector + "\\"))
			{
				directory += (BackupDirector + "\\");
			}
			// Because the path ends in a separator, GetDirectoryName returns the backup subfolder
			// itself, so this creates that subfolder.
			if (! Directory.Exists(Path.GetDirectoryName(directory)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(directory));
			}
			// Saved including the subfolder, so the next dialog in either mode opens on the folder
			// the files were actually written to.
			Preferences.LastBackupPath = directory;
			DialogResult dlgResult = DialogResult.None;
			using (FormProgress frmProgress = new FormProgress())
			{
                frmProgress.ClosingMessage = "Backup complete!" + "                                                      " + ' '.ToString();
				MultiTaskUpdater updater = new MultiTaskUpdater();
				frmProgress.UpdateTask = updater;

				// An index loop over all rows, not CheckedItems, so the preferences of unchecked
				// rows are set to false as well.
				for (int i = 0; i < lstFiles.Items.Count; i++)
				{
					ListViewItem item = lstFiles.Items[i];
					if (item.Text == IntelliChartsDir)
					{
						if (item.Checked)
						{
							// CopyDirectory lists the matching files now, while the task is built,
							// so files that appear in the source after this point are not copied.
							updater.AddTask(
								CopyDirectory(Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, "BullCharts IntelliCharts"), directory + IntelliChartsDir, "*.bc", false, "Backing up IntelliCharts...", "IntelliCharts backed up."),
								10);
						}
						Preferences.BackupIntelliCharts = item.Checked;
					}
					else if (item.Text == TemplatesDir)
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Preferences.DefaultTemplatesFolder, directory + TemplatesDir, "*.bct", false, "Backing up Templates...", "Templates backed up."), 10);
						}
						Preferences.BackupDefaultTemplates = item.Checked;
					}
					else if (item.Text == "Default Template")
					{
						if (item.Checked)
						{
							// CopyFile treats the second argument as a folder, so the template
							// keeps its own file name inside the backup folder.
							updater.AddTask(CopyFile(Preferences.DefaultTemplatePath, directory, "Backing up Default Template...", "Default template backed up."), 5);
						}
						Preferences.BackupDefaultTemplate = item.Checked;
					}
					else if (item.Text == "Toolbar Layout")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, ToolbarLayoutDir), directory + ToolbarLayoutDir, "*.dnb", false, "Backing up Toolbar Layout...", "Toolbar Layout backed up."), 30);
						}
						Preferences.BackupToolbarLayout = item.Checked;
					}
					else if (item.Text == "Last Used Workspace")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyFile(Preferences.LastWorkspacePath, directory, "Backing up Last Used Workspace...", "Last Used Workspace backed up."), 5);
						}
						Preferences.BackupLastUsedWorkspace = item.Checked;
					}
					else if (item.Text == "Custom Indicators")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Parser.CustomIndicatorPath, directory + CustomIndicatorsDir, "*.bss", false, "Backing up Custom Indicators...", "Custom Indicators backed up."), 10);
						}
						Preferences.BackupCustomIndicators = item.Checked;
					}
					else if (item.Text == "Custom Scans")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(BullScan.Preferences.CustomScanPath, directory + CustomScansDir, "*.sc", false, "Backing up Custom Scans...", "Custom Scans backed up."), 10);
						}
						Preferences.BackupCustomScans = item.Checked;
					}
					else if (item.Text == "Scan Result Folder")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Preferences.ScanResultFolderPath, directory + ScanResultFolderDir, "*.*", true, "Backing up Scan Result Folder...", "Scan Result Folder backed up."), 10);
						}
						Preferences.BackupScanResultFolder = item.Checked;
					}
					else if (item.Text == "WatchList")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Preferences.WatchListPath, directory + WatchListsDir, "*.wl", true, "Backing up WatchList...", "WatchLists backed up."), 10);
						}
						Preferences.BackupWatchList = item.Checked;
					}
                    else if (item.Text == WatchListFormatDir)
                    {
                        if (item.Checked)
                        {
                            updater.AddTask(CopyDirectory(Preferences.WatchListFormatPath, directory + WatchListFormatDir, "*.*", true, "Backing up WatchList Format...", "WatchList Format backed up."), 10);
                        }
                        Preferences.BackupWatchListFormat = item.Checked;
                    }
					else if (item.Text == LevelsDir)
					{
						if (item.Checked)
						{
							// Three passes over the same folder, one per level-file pattern. Only
							// the last pass carries a completion report.
							updater.AddTask(CopyDirectory(Preferences.LevelPath, directory + LevelsDir, "*.fixed", false, "Backing up Levels...", ""), 5);
							updater.AddTask(CopyDirectory(Preferences.LevelPath, directory + LevelsDir, "*.levels", false, "Backing up Levels...", ""), 5);
							updater.AddTask(CopyDirectory(Preferences.LevelPath, directory + LevelsDir, "*.ratio", false, "Backing up Levels...", "Levels backed up."), 5);
						}
						Preferences.BackupLevels = item.Checked;
					}
					else if (item.Text == "Alerts")
					{
						if (item.Checked)
						{
							// Grid info is serialized before CopyDirectory lists the alert folder
							// on the next line, so the file list is taken after that write.
							AppRoot.Root.AlController.SerializeGridInfo();
							updater.AddTask(CopyDirectory(BullAlert.Preferences.BullAlertPath, directory + AlertsDir, "*.*", true, "Backing up Alerts...", "Alerts backed up."), 10);
						}
						Preferences.BackupAlerts = item.Checked;
					}
					else if (item.Text == "Workspaces")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Preferences.WorkspacePath, directory + WorkspacesDir, "*.bw", true, "Backing up Workspaces...", "Workspaces backed up."), 10);
						}
						Preferences.BackupWorkspaces = item.Checked;
					}
					else if (item.Text == "Notes")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyDirectory(Preferences.SecurityNotesPath, directory + NotesDir, "*.*", true, "Backing up Notes...", "Notes backed up."), 10);
						}
						Preferences.BackupNotes = item.Checked;
					}
					else if (item.Text == "BullCharts Log")
					{
						if (item.Checked)
						{
							updater.AddTask(CopyFile(Preferences.BullChartsExePath + "\\BullCharts.log", directory, "Backing up Log File...", "BullCharts Log file backed up."), 5);
						}
						Preferences.BackupBullChartsLog = item.Checked;
					}
					else if (item.Text == "Registry Keys")
					{
						if (item.Checked)
						{
							// No backslash before the key's closing quote: Mono splits the arguments as a shell does.
							updater.AddTask(new RegistryKeyExporter("currentuser", @"SOFTWARE\Cydeto\BullCharts", directory + BullChartsRegistryFile, "Backing up Registry...", "BullCharts Registry backed up."), 5);
						}
						Preferences.BackupRegistryKeys = item.Checked;
					}
					else if (item.Text == "Stock Database")
					{
						// Each .sqlite file in the database folder whose path lacks the
						// user-database text gets its own task, named after the file without its
						// extension and written to the backup folder under its own file name. For
						// example, with A.sqlite, B.sqlite and BullUser.sqlite present, the total
						// is 3 − 1 = 2 and the messages read (1 of 2) and (2 of 2).
						if (item.Checked)
						{
							// back up every database except BullUser
							string[] DbFiles = Directory.GetFiles(Common.DButils.DB_Directory, "*.sqlite");
                            int NumOfFilesToBkup = DbFiles.Length;
                            // the bulluser db is not backed up here
                            if (checkBullUserAvail(DbFiles))
                                NumOfFilesToBkup--;

                            int currFileCount = 0;
                            foreach (string file in DbFiles)
                            {
                                if (file.ToLower().IndexOf("bulluser") == -1)
                                {
                                    currFileCount++;
                                    updater.AddTask(new SqlDBBackupRestore(Common.DButils.DB_Directory, Path.GetFileNameWithoutExtension(file), directory + Path.GetFileName(file), BackupRestore.Backup, "Backing up " + Path.GetFileNameWithoutExtension(file) + " database (" + currFileCount + " of " + NumOfFilesToBkup + ")..."), 10);
                                }
                            }

						}
						Preferences.BackupBullStore = item.Checked;
					}
					else if (item.Text == "BullUser Database")
					{
						if (item.Checked)
						{
							// The user database is backed up separately under the fixed backup
							// file name, which restore probes for.
							updater.AddTask(new SqlDBBackupRestore(Common.DButils.DB_Directory, "BullUser", directory + SqlDBBackupRestore.BullUserDataBackupFile, BackupRestore.Backup, "Backing up BullUser database..."), 10);
						}
						Preferences.BackupBullUserData = item.Checked;
					}
					else if (item.Text.ToLower() == "metastock data")
					{
						// When the configured data folder exists, config.dat from the executable
						// folder is copied with no progress text. Then the data folder's top-level
						// files are copied, and finally each subfolder is copied recursively as
						// its own task, so each one reports its own progress.
						if (item.Checked) {
							string metaDataFile = (new DownloaderConfig()).getMetastockDataPath();
							if (metaDataFile.Length > 0 && Directory.Exists(metaDataFile)) {
								string configFile = @Preferences.BullChartsExePath + @"\config.dat";
								if (File.Exists(configFile))
								{
									updater.AddTask(CopyFile(configFile, directory, "", ""), 0);
								}

								updater.AddTask(CopyDirectory(metaDataFile, directory + @"MetastockData", "*.*", false, "Backing up Metastock MetaData File...", "Metastock MetaData File backed up."), 10);
							
								//add symbols
								String[] subDirectories = Directory.GetDirectories(metaDataFile);
								String subDirectory = "";
								foreach (String subDir in subDirectories) {
									subDirectory = (new System.IO.DirectoryInfo(subDir)).Name;
									// Each subfolder keeps its own name under the data backup
									// folder, which is the name restore looks up.
									updater.AddTask(CopyDirectory(subDir, directory + @"MetastockData//" + subDirectory, "*.*", true, "Backing up " + subDirectory + " Metastock...", subDirectory + " Metastock backed up."), 10);

								}
							}
						}
						Preferences.BackupMetastock = item.Checked;
					}
				}

				// ShowDialog runs the queued tasks and returns when the progress dialog closes.
				frmProgress.Text = "Backup progress";
				dlgResult = frmProgress.ShowDialog(this);
				// A Cancel result replaces the completion text, so the message below reports the
				// cancellation.
				if (DialogResult.Cancel == dlgResult)
				{
					frmProgress.ClosingMessage = "Backup cancelled.";
				}
				if (frmProgress.ClosingMessage != null)
				{
                    // Acknowledging the message with OK closes this form even after a cancel; the
                    // check after the block closes it for any other result.
                    if (MessageHelper.ShowInformationMessage(frmProgress.ClosingMessage, Preferences.AppName) == DialogResult.OK)
                    {
                        this.Close();
                    }
				}
			}

			// Without a cancel the form closes here even if the message above was not acknowledged
			// with OK.
			if (dlgResult != DialogResult.Cancel)
			{
				Close();
			}
		}
		#endregion
		#region Restore

		/// <summary>
		/// Walks only the checked rows and queues the reverse copy for each, from the backup folder
		/// into the live location. The registry import and the config replacement run at once while
		/// queuing, before the progress dialog appears. After the tasks, the main window's save
		/// flags are cleared for the restored items and this dialog ends with OK.
		/// </summary>
		private void Restore()
		{
			string directory = txtDirectory.Text.Trim();
			// No BackupDirector is appended; the files are read from the folder exactly as typed,
			// which is the folder that PopulateRestoreControl probed.
			if (! directory.EndsWith("\\"))
			{
				directory += "\\";
			}
			DialogResult dlgResult = DialogResult.None;
			using (FormProgress frmProgress = new FormProgress())
			{
				frmProgress.ClosingMessage = "Restore complete!" + "                                                     " + ' '.ToString();
				MultiTaskUpdater updater = new MultiTaskUpdater();
				frmProgress.UpdateTask = updater;

				foreach (ListViewItem item in lstFiles.CheckedItems)
				{
					if (item.Text == IntelliChartsDir)
					{
						updater.AddTask(CopyDirectory(directory + IntelliChartsDir, Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, "BullCharts IntelliCharts"), "*.bc", false, "Restoring IntelliCharts...", "IntelliChart files restored."), 10);
					}
					else if (item.Text == TemplatesDir)
					{
						updater.AddTask(CopyDirectory(directory + TemplatesDir, Preferences.DefaultTemplatesFolder, "*.bct", false, "Restoring Templates...", "Templates files restored."), 10);
					}
					else if (item.Text == "Default Template")
					{
						// The destination is the folder holding the current default template path,
						// and the copied file keeps the DefaultTemplateFile name.
						updater.AddTask(CopyFile(Path.Combine(directory, DefaultTemplateFile), Path.GetDirectoryName(Preferences.DefaultTemplatePath), "Restoring Default Template...", "Default template restored."), 5);
					}
					else if (item.Text == "Toolbar Layout")
					{
						updater.AddTask(CopyDirectory(directory + ToolbarLayoutDir, Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, ToolbarLayoutDir), "*.dnb", false, "Restoring Toolbar Layout...", "Toolbar Layout restored."), 30);
					}
					else if (item.Text == "Last Used Workspace")
					{
						updater.AddTask(CopyFile(Path.Combine(directory, LastWorkspaceFile), Path.GetDirectoryName(Preferences.LastWorkspacePath), "Restoring Last Used Workspace...", "Last Used Workspace restored."), 5);
					}
					else if (item.Text == "Custom Indicators")
					{
						updater.AddTask(CopyDirectory(directory + CustomIndicatorsDir, Parser.CustomIndicatorPath, "*.bss", false, "Restoring Custom Indicators...", "Custom Indicators restored."), 10);
					}
					else if (item.Text == "Custom Scans")
					{
						updater.AddTask(CopyDirectory(directory + CustomScansDir, BullScan.Preferences.CustomScanPath, "*.sc", false, "Restoring Custom Scans...", "Custom Scans restored."), 10);
					}
					else if (item.Text == "Scan Result Folder")
					{
						updater.AddTask(CopyDirectory(directory + ScanResultFolderDir, Preferences.ScanResultFolderPath, "*.*", true, "Restoring Scan Result Folder...", "Scan Result Folder restored."), 10);
					}
					else if (item.Text == "WatchList")
					{
						updater.AddTask(CopyDirectory(directory + WatchListsDir, Preferences.WatchListPath, "*.wl", true, "Restoring WatchList...", "WatchLists restored."), 10);
					}
                    else if (item.Text == WatchListFormatDir)
					{
                        updater.AddTask(CopyDirectory(directory + WatchListFormatDir, Preferences.WatchListFormatPath, "*.*", true, "Restoring WatchList Format...", "WatchList Format restored."), 10);
					}
					else if (item.Text == LevelsDir)
					{
						updater.AddTask(CopyDirectory(directory + LevelsDir, Preferences.LevelPath, "*.fixed", false, "Restoring Levels...", ""), 5);
						updater.AddTask(CopyDirectory(directory + LevelsDir, Preferences.LevelPath, "*.levels", false, "Restoring Levels...", ""), 5);
						updater.AddTask(CopyDirectory(directory + LevelsDir, Preferences.LevelPath, "*.ratio", false, "Restoring Levels...", ""), 5);
					}
					else if (item.Text == AlertsDir)
					{
						updater.AddTask(CopyDirectory(directory + AlertsDir, BullAlert.Preferences.BullAlertPath, "*.*", true, "Restoring Alerts...", "Alerts restored."), 10);
					}
					else if (item.Text == WorkspacesDir)
					{
						updater.AddTask(CopyDirectory(directory + WorkspacesDir, Preferences.WorkspacePath, "*.bw", true, "Restoring Workspaces...", "Workspaces restored."), 10);
					}
					else if (item.Text == NotesDir)
					{
						updater.AddTask(CopyDirectory(directory + NotesDir, Preferences.SecurityNotesPath, "*.*", true, "Restoring Notes...", "Notes restored."), 10);
					}
					else if (item.Text == "BullCharts Log")
					{
						updater.AddTask(CopyFile(Path.Combine(directory, BullChartsLogFile), Preferences.BullChartsExePath, "Restoring Log File...", "BullCharts Log file restored."), 5);
					}
					else if (item.Text == "Registry Keys")
					{
						// Regedit's /s switch imports the .reg file without prompting. The process
						// starts now, hidden, and is not waited on.
						string fileName = Path.Combine(directory, BullChartsRegistryFile);
						string registryArgs = "/s \"" + fileName + "\"";
						runRegedit(registryArgs);
					}
					else if (item.Text == "Stock Database")
					{
						// Restore all databases except BullUser
                        string[] DbFiles = Directory.GetFiles(@directory, "*.sqlite");
                        int NumOfFilesToRestore = DbFiles.Length;
                        if (checkBullUserAvail(DbFiles))
                            NumOfFilesToRestore--;

                        int currFileCount = 0;
                        foreach (string file in DbFiles)
                        {
                            if (file.ToLower().IndexOf("bulluser") > -1)
                            { }
                            else
                            {
                                currFileCount++;
                                updater.AddTask(new SqlDBBackupRestore(Common.DButils.DB_Directory, Path.GetFileNameWithoutExtension(file), file, BackupRestore.Restore, "Restoring " + Path.GetFileNameWithoutExtension(file) + " database (" + currFileCount + " of " + NumOfFilesToRestore + ")..."), 10);
                            }
                        }
					}
					else if (item.Text == "BullUser Database")
					{
						updater.AddTask(new SqlDBBackupRestore(Common.DButils.DB_Directory, "BullUser", directory + SqlDBBackupRestore.BullUserDataBackupFile, BackupRestore.Restore, "Restoring BullUser database..."), 10);
					}
					else if (item.Text.ToLower() == "metastock data")
					{
						// restoreMetaStock gates the MetaStock copy tasks. It turns false if config.dat cannot
						// be replaced or the old data folder cannot be deleted.
						bool restoreMetaStock = true;
						if (File.Exists(directory + @"\config.dat")) {
							try {
								if (File.Exists(@Preferences.BullChartsExePath + "\\config.dat")) {
									File.Delete(@Preferences.BullChartsExePath + "\\config.dat");
								}
								// The old copy is deleted first because File.Copy without the
								// overwrite flag throws when the target already exists.
								File.Copy(directory + @"\config.dat", @Preferences.BullChartsExePath + "\\config.dat");
							}
							catch (Exception ex) {
								frmProgress.ClosingMessage = "Restore cancelled.";
								MessageHelper.ShowWarningMessage("Can not replace " + Preferences.BullChartsExePath + "\\config.dat\n" + ex.Message, Preferences.AppName);
								restoreMetaStock = false;
							}
						}

						// Fallback target used when the downloader config has no data path. In
						// that case this folder is neither created nor cleared here.
						String destinationDir = @"C:\BelbenixData\";
						DownloaderConfig config = new DownloaderConfig();
						if (config.settings != null && config.settings.ContainsKey("MetaStockDataPath") && config.getMetastockDataPath().Length > 0) {
							destinationDir = config.getMetastockDataPath();
							if (!Directory.Exists(destinationDir)) {
								Directory.CreateDirectory(destinationDir);
							} else {
								//Previous metastock metadata file has to be deleted without conditions
								try {
									// The existing data folder is removed completely before
									// copying, so files missing from the backup do not remain
									// afterwards.
									Common.Utils.DeleteDirectory(destinationDir);
								}
								catch (Exception) {
									frmProgress.ClosingMessage = "Restore cancelled.";
									MessageHelper.ShowWarningMessage(destinationDir + " can't be removed.\nPlease manually delete the folder and try again", Preferences.AppName);
									restoreMetaStock = false;
								}

								// Recreated empty so the copy tasks below have their target
								// folder.
								if (restoreMetaStock) { Directory.CreateDirectory(destinationDir); }
							}
						}

						if (restoreMetaStock) {

							// The top-level files go straight into the target, and each backed-up
							// subfolder is copied recursively under its own name.
							updater.AddTask(CopyDirectory(directory + @"MetastockData", destinationDir, "*.*", false, "Restoreing up Metastock MetaData File...", "Metastock MetaData File restored."), 10);
							String[] subDirectories = Directory.GetDirectories(directory + @"MetastockData");
							String subDirectory = "";
							foreach (String subDir in subDirectories) {
								subDirectory = (new System.IO.DirectoryInfo(subDir)).Name;
								updater.AddTask(CopyDirectory(subDir, destinationDir + @"//" + subDirectory, "*.*", true, "Restoring up " + subDirectory + " Metastock...", subDirectory + " Metastock restored."), 10);
							}
						}
					}
				}
				// As in Backup, a Cancel result swaps in the cancellation text before the message
				// is shown.
				frmProgress.Text = "Restore progress";
				dlgResult = frmProgress.ShowDialog(this);
				if (DialogResult.Cancel == dlgResult)
				{
					frmProgress.ClosingMessage = "Restore cancelled.";
				}
				if (frmProgress.ClosingMessage != null)
				{
					MessageHelper.ShowInformationMessage(frmProgress.ClosingMessage, Preferences.AppName);
				}
			}
			// These run whatever the progress result was, including after a cancel, because they
			// depend only on which rows are checked.
			if (LastUsedWorkspaceChecked)
			{
				AppRoot.Root.FormMDI.SaveLastUsedWorkspace = false;
			}
			if (ToolBarLayoutChecked)
			{
				AppRoot.Root.FormMDI.SaveToolBarLayout = false;
			}
			if (AlertChecked)
			{
				AppRoot.Root.FormMDI.SaveGridInfo = false;
			}
			// DoEvents lets the final message and pending UI work finish before the exit begins. The
			// dialog ends with OK and the main window closes itself (after Preferences ends, when opened
			// there): under Mono an exit inside a dialog's loop leaves the main window's loop running.
			Application.DoEvents(); 
			// Reached after a cancelled restore too, since nothing here checks the progress
			// result.
			DialogResult = DialogResult.OK;
		}

		#endregion
		#region Copy methods

		/// <summary>
		/// Returns null when the source folder does not exist. Otherwise it collects every matching
		/// file now and pairs each one with a destination path that keeps its relative subfolder.
		/// The returned FileCopyer gets both lists and the progress texts.
		/// </summary>
		public IUpdateTask CopyDirectory(string source, string dest, string pattern, bool includeSubDirectory, string message, string report)
		{
			if (! Directory.Exists(source))
			{
				return null;
			}
			// Only the parent of dest is created here; dest itself and its subfolders are not
			// created by this method.
			if (! Directory.Exists(Path.GetDirectoryName(dest)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(dest));
			}
			string srcDirectory = source;
			string destDirectory = dest;

			// A null or empty pattern matches every file.
			if (pattern == null || pattern.Length == 0)
			{
				pattern = "*.*";
			}
			ArrayList sourceFiles = new ArrayList();
			ArrayList destFiles = new ArrayList();
			ArrayList directories = new ArrayList();
			directories.Add(srcDirectory);
			// Queue of folders still to visit. Subfolders are inserted at the front, so the walk
			// goes depth-first, and without subfolders it ends after the first folder.
			while (directories.Count > 0)
			{
				string directory = (string)directories[0];
				directories.RemoveAt(0);

				if (directory.StartsWith(srcDirectory))
				{
					string subPath = directory.Substring(srcDirectory.Length);
					// Leading separators are stripped because Path.Combine returns its second
					// argument alone when that argument is rooted, which would drop destDirectory.
					while (subPath.StartsWith("\\") || subPath.StartsWith(Path.DirectorySeparatorChar.ToString()))
					{
						subPath = subPath.Substring(1);
					}
					string destSubDirectory = Path.Combine(destDirectory, subPath);

					// Only files matching the pattern are listed. Subfolders are visited
					// regardless of the pattern.
					string[] files = Directory.GetFiles(directory, pattern);
					foreach (string file in files)
					{
						sourceFiles.Add(file);
						destFiles.Add(Path.Combine(destSubDirectory, Path.GetFileName(file)));
					}

					if (includeSubDirectory)
					{
						foreach (string subDirectory in Directory.GetDirectories(directory))
						{
							directories.Insert(0, subDirectory);
						}
					}
				}
			}
			return new FileCopyer(sourceFiles, destFiles, message, report);
		}

		/// <summary>
		/// The /e switch exports registryPath to a fixed .reg file name appended directly to path,
		/// so path needs a trailing separator. Regedit runs without being waited on.
		/// </summary>
		public void ExportRegistryKeys(string registryPath, string path)
		{
			string registryArgs = "/e \"" + path + "BullCharts.reg\" \"" + registryPath + "\"";
			runRegedit(registryArgs);
		}

		/// <summary>
		/// Starts cmd.exe hidden with the command and returns at once. There is no wait and no exit
		/// code.
		/// </summary>
		public void runCommandPrompt(string cmd)
		{
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo pcsinfo = new System.Diagnostics.ProcessStartInfo();

			pcsinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			pcsinfo.FileName = "cmd.exe";

			//the /C flag closes the window after the command has run
			pcsinfo.Arguments = "/C " + cmd;

			//assign the pcsinfo to pcs (processstartinfo of the current pcs
			proc.StartInfo = pcsinfo;
			proc.Start();
		}

		/// <summary>
		/// Starts regedit hidden with the given arguments and returns at once, so callers cannot
		/// tell whether the import or export succeeded.
		/// </summary>
		private void runRegedit(string arguments)
		{
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			System.Diagnostics.ProcessStartInfo pcsinfo = new System.Diagnostics.ProcessStartInfo();

			pcsinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			pcsinfo.FileName = "regedit.exe";
			pcsinfo.Arguments = arguments;

			proc.StartInfo = pcsinfo;
			proc.Start();
		}

		/// <summary>
		/// Returns null when the source file does not exist. The second argument is a folder, and
		/// the file keeps its name inside it. GetDirectoryName gives the folder itself when
		/// destDirectory ends in a separator, as Backup passes it, and the folder's parent
		/// otherwise, as Restore passes it.
		/// </summary>
		public IUpdateTask CopyFile(string filename, string destDirectory, string message, string report)
		{
			if (! File.Exists(filename))
			{
				return null;
			}

			if (! Directory.Exists(Path.GetDirectoryName(destDirectory)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(destDirectory));
			}
			ArrayList sourceFiles = new ArrayList();
			sourceFiles.Add(filename);
			ArrayList destFiles = new ArrayList();
			destFiles.Add(Path.Combine(destDirectory, Path.GetFileName(filename)));
			return new FileCopyer(sourceFiles, destFiles, message, report);
		}
		#endregion

		#region utilities
		/// <summary>
		/// Adds FileUtils.GetFileSize for each checked row that has a branch here; rows without one
		/// add nothing. The total is compared directly with the disk free size and is shown with an
		/// "M" suffix in the warning.
		/// </summary>
		private long RequiredBackupSize()
		{
			long size = 0;
			foreach (ListViewItem item in lstFiles.CheckedItems)
			{ 
				if (item.Text == IntelliChartsDir)
				{
					// Measures the live folder with the same pattern that Backup copies, so the
					// estimate tracks the files actually queued.
					size += FileUtils.GetFileSize(Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, "BullCharts IntelliCharts"), "*.bc");
				}
				else if (item.Text == TemplatesDir)
				{
					size += FileUtils.GetFileSize(Preferences.DefaultTemplatesFolder, "*.bct");
				}
				else if (item.Text == "Default Template")
				{
					size += FileUtils.GetFileSize(Preferences.DefaultTemplatePath);
				}
				else if (item.Text == "Toolbar Layout")
				{
					size += FileUtils.GetFileSize(Path.Combine(BelbeNix.Utils.Path.UserAppDataPath, ToolbarLayoutDir), "*.dnb");
				}
				else if (item.Text == "Last Used Workspace")
				{
					size += FileUtils.GetFileSize(Preferences.LastWorkspacePath);
				}
				else if (item.Text == "Custom Indicators")
				{
					size += FileUtils.GetFileSize(Parser.CustomIndicatorPath, "*.bss");
				}
				else if (item.Text == "Custom Scans")
				{
					size += FileUtils.GetFileSize(BullScan.Preferences.CustomScanPath, "*.sc");
				}
				else if (item.Text == "WatchList")
				{
					size += FileUtils.GetFileSize(Preferences.WatchListPath, "*.wl");
				}
				else if (item.Text == AlertsDir)
				{
					size += FileUtils.GetFileSize(BullAlert.Preferences.BullAlertPath, "*.*");
				}
				else if (item.Text == WorkspacesDir)
				{
					size += FileUtils.GetFileSize(Preferences.WorkspacePath, "*.bw");
				}
				else if (item.Text == NotesDir)
				{
					size += FileUtils.GetFileSize(Preferences.SecurityNotesPath, "*.*");
				}
				else if (item.Text == "BullCharts Log")
				{
					size += FileUtils.GetFileSize(BelbeNix.ChartsFramework.Logger.LogFile);
				}
			}
			return size;
		}

		/// <summary>
		/// Same summing rule, but measured in the backup folder, using the same trailing-backslash
		/// join as PopulateRestoreControl. The database rows use the SqlDBBackupRestore backup file
		/// names, and the registry and downloader data rows add nothing.
		/// </summary>
		private long RequiredRestoreSize()
		{
			long size = 0;
			string path = txtDirectory.Text.Trim();
			// The backslash is added so each branch can append a folder name directly; for
			// example, "D:\Bk" + "\" + "Notes" gives "D:\Bk\Notes".
			if (! path.EndsWith("\\"))
			{
				path += "\\";
			}

			foreach (ListViewItem item in lstFiles.CheckedItems)
			{ 
				if (item.Text == IntelliChartsDir)
				{
					size += FileUtils.GetFileSize(path + IntelliChartsDir, "*.bc");
				}
				else if (item.Text == TemplatesDir)
				{
					size += FileUtils.GetFileSize(path + TemplatesDir, "*.bct");
				}
				else if (item.Text == "Default Template")
				{
					size += FileUtils.GetFileSize(Path.Combine(path, DefaultTemplateFile));
				}
				else if (item.Text == "Toolbar Layout")
				{
					size += FileUtils.GetFileSize(path + ToolbarLayoutDir, "*.dnb");
				}
				else if (item.Text == "Last Used Workspace")
				{
					size += FileUtils.GetFileSize(Path.Combine(path, LastWorkspaceFile));
				}
				else if (item.Text == "Custom Indicators")
				{
					size += FileUtils.GetFileSize(path + CustomIndicatorsDir, "*.bss");
				}
				else if (item.Text == "Custom Scans")
				{
					size += FileUtils.GetFileSize(path + CustomScansDir, "*.sc");
				}
				else if (item.Text == "Scan Result Folder")
				{
					size += FileUtils.GetFileSize(path + ScanResultFolderDir, "*.*");
				}
				else if (item.Text == "WatchList")
				{
					size += FileUtils.GetFileSize(path + WatchListsDir, "*.wl");
				}
                else if (item.Text == WatchListFormatDir)
                {
                    size += FileUtils.GetFileSize(path + WatchListFormatDir, "*.*");
                }
				else if (item.Text == "Alerts")
				{
					size += FileUtils.GetFileSize(path + AlertsDir, "*.*");
				}
				else if (item.Text == "Workspaces")
				{
					size += FileUtils.GetFileSize(path + WorkspacesDir, "*.bw");
				}
				else if (item.Text == NotesDir)
				{
					size += FileUtils.GetFileSize(path + NotesDir, "*.*");
				}
				else if (item.Text == "BullCharts Log")
				{
					size += FileUtils.GetFileSize(Path.Combine(path, BullChartsLogFile));
				}
				else if (item.Text == "Stock Database")
				{
					size += FileUtils.GetFileSize(path + SqlDBBackupRestore.BullStoreBackupFile);
				}
				else if (item.Text == "BullUser Database")
				{
					size += FileUtils.GetFileSize(path + SqlDBBackupRestore.BullUserDataBackupFile);
				}
			}
			return size;
		}

		#endregion
	}
}
