/*
 * Dialog for editing one scan's properties over four tabs: name and notes, criteria and period,
 * the securities to scan, and sorting and bar options. Assigning the Scan property copies the scan
 * into the controls and embeds the scan's own criteria editor; control events then call
 * PropertyChanged, which enables Apply. ApplyChanges writes the controls back into the scan and
 * saves it through the shared scan collection, and OK, Apply, Run and F5 all validate first. A
 * pending flag tracks changes to the date, period or criteria, which become
 * LinkedChartRequiresUpdate when applied. The constructor subscribes to a static scan-running
 * event that Dispose removes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.Editors;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using DevControls = DevComponents.DotNetBar.Controls;
using Forms = System.Windows.Forms;
using System.Data;
using System.Data.SQLite;

namespace BelbeNix.ChartsFramework
{
   using Utils = BelbeNix.Common.Utils;
   public class FormScanProps : Form
   {
      /// <summary>
      /// The Scan property reads _appRoot, so assign Scan only after construction. UpdateTitle runs
      /// here while Scan is still null, so the title starts without a scan name.
      /// </summary>
      public FormScanProps(AppRoot appRoot)
      {

         InitializeComponent();
         // Adds the intraday period items after the designer's five interday items, so the combo
         // indexes line up with the ComboPeriod mapping.
         init();
         Icon = Preferences.AppIcon;
         UpdateTitle();
         _appRoot = appRoot;

         // ScanRunningChanged is static, so this handler keeps the form reachable until Dispose
         // removes it.
         ScanExecuter.ScanRunningChanged += new System.EventHandler(ScanExecuter_ScanRunningChanged);
         UpdateRunButton();
         
         Themes.ApplyThemes(this);
         notesEditor.BarFormattingBackColor = notesEditor.Parent.BackColor;
         notesEditor.NotesPropertyChanged += new System.EventHandler(PropertyChanged);

         // These notes editor commands start disabled.
         string[] menus = {"Cut", "Copy", "Undo", "Redo"};
         foreach (string menu in menus)
         {
            notesEditor.SetEnabled(menu, false);
         }
         setDynamicDpi();
      }

      private void setDynamicDpi()
      {

         // Scales the 16-pixel icon size by the display factor, e.g. a dpiScale of 1.5 gives 24x24
         // images. The tree and list share one resized image list, so both show the same icon
         // indexes.
         int imgSize = (int)(16.0 * Utils.dpiScale);
         Size iconSize = new Size(imgSize,imgSize);
         symbolTree.ImageList = Utils.resizeImagelist(treeIcons, iconSize);
         symbolList.SmallImageList = symbolTree.ImageList;
      }

      protected void init()
      {
         // Without this preference the combo holds only the five interday items, and the
         // ComboPeriod setter then maps any intraday period to Daily.
         if (BelbeNix.Charts.Preferences.HasLivePoint)
         {
            this.cmbPeriod.Items.Add("1 Minute");
            this.cmbPeriod.Items.Add("2 Minutes");
            this.cmbPeriod.Items.Add("5 Minutes");
            this.cmbPeriod.Items.Add("10 Minutes");
            this.cmbPeriod.Items.Add("15 Minutes");
            this.cmbPeriod.Items.Add("30 Minutes");
            this.cmbPeriod.Items.Add("Hourly");
            this.cmbPeriod.Items.Add("2 Hours");
         }
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>	
      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         // Removes the static event subscription so the disposed form is no longer called back.
         // This runs whether or not disposing is true.
         ScanExecuter.ScanRunningChanged -= new System.EventHandler(ScanExecuter_ScanRunningChanged);
         base.Dispose(disposing);
      }


      #region Windows Form Designer generated code

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BelbeNix.ChartsFramework.FormScanProps));
         this.saveCsvDialog = new System.Windows.Forms.SaveFileDialog();
         this.tabControl = new System.Windows.Forms.TabControl();
         this.tabPage1 = new System.Windows.Forms.TabPage();
         this.notesEditor = new BelbeNix.Controls.NotesEditor();
         this.label11 = new System.Windows.Forms.Label();
         this.lblCategory = new System.Windows.Forms.Label();
         this.txtCategory = new System.Windows.Forms.TextBox();
         this.txtAuthor = new System.Windows.Forms.TextBox();
         this.label3 = new System.Windows.Forms.Label();
         this.txtScanName = new System.Windows.Forms.TextBox();
         this.lblScanName = new System.Windows.Forms.Label();
         this.tabCriteria = new System.Windows.Forms.TabPage();
         this.lbScanCriteria = new System.Windows.Forms.Label();
         this.panel3 = new System.Windows.Forms.Panel();
         this.txtLocalTime = new System.Windows.Forms.TextBox();
         this.txtASXTime = new System.Windows.Forms.TextBox();
         this.label8 = new System.Windows.Forms.Label();
         this.label7 = new System.Windows.Forms.Label();
         this.label4 = new System.Windows.Forms.Label();
         this.chkRollingPeriod = new System.Windows.Forms.CheckBox();
         this.chkIncludeCurrentPeriod = new System.Windows.Forms.CheckBox();
         this.cmbPeriod = new System.Windows.Forms.ComboBox();
         this.lblPeriod = new System.Windows.Forms.Label();
         this.panelDate = new System.Windows.Forms.Panel();
         this.chkLive = new System.Windows.Forms.CheckBox();
         this.radioSpecifiedDate = new System.Windows.Forms.RadioButton();
         this.radioLatestDate = new System.Windows.Forms.RadioButton();
         this.scanDate = new System.Windows.Forms.DateTimePicker();
         this.lblDate = new System.Windows.Forms.Label();
         this.tabScanData = new System.Windows.Forms.TabPage();
         this.label10 = new System.Windows.Forms.Label();
         this.linkDefaultGroupsHelp = new System.Windows.Forms.LinkLabel();
         this.lblSecuritiesCount = new System.Windows.Forms.Label();
         this.label6 = new System.Windows.Forms.Label();
         this.cmdRemoveSymbols = new System.Windows.Forms.Button();
         this.cmdAddSymbols = new System.Windows.Forms.Button();
         this.symbolList = new System.Windows.Forms.ListView();
         this.treeIcons = new System.Windows.Forms.ImageList(this.components);
         this.symbolTree = new System.Windows.Forms.TreeView();
         this.label1 = new System.Windows.Forms.Label();
         this.tabColumns = new System.Windows.Forms.TabPage();
         this.label9 = new System.Windows.Forms.Label();
         this.cmdViewScript = new System.Windows.Forms.Button();
         this.grpDefaults = new System.Windows.Forms.GroupBox();
         this.lblDefaults = new System.Windows.Forms.Label();
         this.cmdRestoreDefaults = new System.Windows.Forms.Button();
         this.grpData = new System.Windows.Forms.GroupBox();
         this.panel2 = new System.Windows.Forms.Panel();
         this.numBarsManual = new System.Windows.Forms.NumericUpDown();
         this.lblBars = new System.Windows.Forms.Label();
         this.radioBarsManual = new System.Windows.Forms.RadioButton();
         this.radioBarsAuto = new System.Windows.Forms.RadioButton();
         this.lblBarsToLoad = new System.Windows.Forms.Label();
         this.grpSorting = new System.Windows.Forms.GroupBox();
         this.label2 = new System.Windows.Forms.Label();
         this.numLimit = new System.Windows.Forms.NumericUpDown();
         this.chkLimit = new System.Windows.Forms.CheckBox();
         this.panel1 = new System.Windows.Forms.Panel();
         this.radioSortDesc = new System.Windows.Forms.RadioButton();
         this.radioSortAsc = new System.Windows.Forms.RadioButton();
         this.cmbSortColumn = new System.Windows.Forms.ComboBox();
         this.lblSort = new System.Windows.Forms.Label();
         this.barImages = new System.Windows.Forms.ImageList(this.components);
         this.cmdApply = new System.Windows.Forms.Button();
         this.cmdCancel = new System.Windows.Forms.Button();
         this.cmdOk = new System.Windows.Forms.Button();
         this.cmdRun = new System.Windows.Forms.Button();
         this.fontDialog = new System.Windows.Forms.FontDialog();
         this.comboItem1 = new DevComponents.Editors.ComboItem();
         this.comboItem2 = new DevComponents.Editors.ComboItem();
         this.comboItem3 = new DevComponents.Editors.ComboItem();
         this.comboItem4 = new DevComponents.Editors.ComboItem();
         this.tabControl.SuspendLayout();
         this.tabPage1.SuspendLayout();
         this.tabCriteria.SuspendLayout();
         this.panel3.SuspendLayout();
         this.panelDate.SuspendLayout();
         this.tabScanData.SuspendLayout();
         this.tabColumns.SuspendLayout();
         this.grpDefaults.SuspendLayout();
         this.grpData.SuspendLayout();
         this.panel2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numBarsManual)).BeginInit();
         this.grpSorting.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numLimit)).BeginInit();
         this.panel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // saveCsvDialog
         // 
         this.saveCsvDialog.FileName = "doc1";
         this.saveCsvDialog.Filter = "CSV Report (*.csv)|*.csv|All Files (*.*)|*.*";
         // 
         // tabControl
         // 
         this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tabControl.Controls.Add(this.tabPage1);
         this.tabControl.Controls.Add(this.tabCriteria);
         this.tabControl.Controls.Add(this.tabScanData);
         this.tabControl.Controls.Add(this.tabColumns);
         this.tabControl.Location = new System.Drawing.Point(8, 8);
         this.tabControl.Name = "tabControl";
         this.tabControl.SelectedIndex = 0;
         this.tabControl.Size = new System.Drawing.Size(646, 458);
         this.tabControl.TabIndex = 1;
         this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
         // 
         // tabPage1
         // 
         this.tabPage1.Controls.Add(this.notesEditor);
         this.tabPage1.Controls.Add(this.label11);
         this.tabPage1.Controls.Add(this.lblCategory);
         this.tabPage1.Controls.Add(this.txtCategory);
         this.tabPage1.Controls.Add(this.txtAuthor);
         this.tabPage1.Controls.Add(this.label3);
         this.tabPage1.Controls.Add(this.txtScanName);
         this.tabPage1.Controls.Add(this.lblScanName);
         this.tabPage1.Location = new System.Drawing.Point(4, 22);
         this.tabPage1.Name = "tabPage1";
         this.tabPage1.Size = new System.Drawing.Size(638, 432);
         this.tabPage1.TabIndex = 2;
         this.tabPage1.Text = "1. General";
         // 
         // notesEditor
         // 
         this.notesEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.notesEditor.BarFormattingBackColor = System.Drawing.SystemColors.Control;
         this.notesEditor.Location = new System.Drawing.Point(17, 133);
         this.notesEditor.Name = "notesEditor";
         this.notesEditor.NotesText = "";
         this.notesEditor.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}" +
    "\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
         this.notesEditor.Size = new System.Drawing.Size(608, 291);
         this.notesEditor.TabIndex = 13;
         // 
         // label11
         // 
         this.label11.Location = new System.Drawing.Point(16, 8);
         this.label11.Name = "label11";
         this.label11.Size = new System.Drawing.Size(560, 16);
         this.label11.TabIndex = 12;
         this.label11.Text = "STEP 1: Provide a name for your scan. You can also select a Category or leave as" +
    " the default \'My Scans\'. ";
         // 
         // lblCategory
         // 
         this.lblCategory.Location = new System.Drawing.Point(16, 72);
         this.lblCategory.Name = "lblCategory";
         this.lblCategory.Size = new System.Drawing.Size(72, 16);
         this.lblCategory.TabIndex = 9;
         this.lblCategory.Text = "Category:";
         // 
         // txtCategory
         // 
         this.txtCategory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.txtCategory.Location = new System.Drawing.Point(104, 72);
         this.txtCategory.Name = "txtCategory";
         this.txtCategory.Size = new System.Drawing.Size(414, 20);
         this.txtCategory.TabIndex = 2;
         this.txtCategory.TextChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // txtAuthor
         // 
         this.txtAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.txtAuthor.Location = new System.Drawing.Point(104, 104);
         this.txtAuthor.Name = "txtAuthor";
         this.txtAuthor.Size = new System.Drawing.Size(414, 20);
         this.txtAuthor.TabIndex = 3;
         this.txtAuthor.TextChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // label3
         // 
         this.label3.Location = new System.Drawing.Point(16, 104);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(48, 16);
         this.label3.TabIndex = 2;
         this.label3.Text = "Author:";
         // 
         // txtScanName
         // 
         this.txtScanName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.txtScanName.Location = new System.Drawing.Point(104, 40);
         this.txtScanName.Name = "txtScanName";
         this.txtScanName.Size = new System.Drawing.Size(414, 20);
         this.txtScanName.TabIndex = 1;
         this.txtScanName.TextChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // lblScanName
         // 
         this.lblScanName.Location = new System.Drawing.Point(16, 40);
         this.lblScanName.Name = "lblScanName";
         this.lblScanName.Size = new System.Drawing.Size(72, 16);
         this.lblScanName.TabIndex = 0;
         this.lblScanName.Text = "Scan Name:";
         // 
         // tabCriteria
         // 
         this.tabCriteria.Controls.Add(this.lbScanCriteria);
         this.tabCriteria.Controls.Add(this.panel3);
         this.tabCriteria.Controls.Add(this.label4);
         this.tabCriteria.Controls.Add(this.chkRollingPeriod);
         this.tabCriteria.Controls.Add(this.chkIncludeCurrentPeriod);
         this.tabCriteria.Controls.Add(this.cmbPeriod);
         this.tabCriteria.Controls.Add(this.lblPeriod);
         this.tabCriteria.Controls.Add(this.panelDate);
         this.tabCriteria.Controls.Add(this.lblDate);
         this.tabCriteria.Location = new System.Drawing.Point(4, 22);
         this.tabCriteria.Name = "tabCriteria";
         this.tabCriteria.Size = new System.Drawing.Size(638, 432);
         this.tabCriteria.TabIndex = 0;
         this.tabCriteria.Text = "2. Scan Criteria";
         this.tabCriteria.Visible = false;
         // 
         // lbScanCriteria
         // 
         this.lbScanCriteria.Location = new System.Drawing.Point(16, 8);
         this.lbScanCriteria.Name = "lbScanCriteria";
         this.lbScanCriteria.Size = new System.Drawing.Size(456, 16);
         this.lbScanCriteria.TabIndex = 25;
         this.lbScanCriteria.Text = "STEP 2: Select the filter criteria for your scan. To start, click on \'New\'. ";
         // 
         // panel3
         // 
         this.panel3.Controls.Add(this.txtLocalTime);
         this.panel3.Controls.Add(this.txtASXTime);
         this.panel3.Controls.Add(this.label8);
         this.panel3.Controls.Add(this.label7);
         this.panel3.Location = new System.Drawing.Point(243, 47);
         this.panel3.Name = "panel3";
         this.panel3.Size = new System.Drawing.Size(192, 48);
         this.panel3.TabIndex = 24;
         // 
         // txtLocalTime
         // 
         this.txtLocalTime.Location = new System.Drawing.Point(62, 24);
         this.txtLocalTime.Name = "txtLocalTime";
         this.txtLocalTime.ReadOnly = true;
         this.txtLocalTime.Size = new System.Drawing.Size(128, 20);
         this.txtLocalTime.TabIndex = 3;
         // 
         // txtASXTime
         // 
         this.txtASXTime.Location = new System.Drawing.Point(62, 0);
         this.txtASXTime.Name = "txtASXTime";
         this.txtASXTime.ReadOnly = true;
         this.txtASXTime.Size = new System.Drawing.Size(128, 20);
         this.txtASXTime.TabIndex = 2;
         // 
         // label8
         // 
         this.label8.Location = new System.Drawing.Point(0, 28);
         this.label8.Name = "label8";
         this.label8.Size = new System.Drawing.Size(64, 16);
         this.label8.TabIndex = 1;
         this.label8.Text = "Local Time:";
         // 
         // label7
         // 
         this.label7.Location = new System.Drawing.Point(0, 5);
         this.label7.Name = "label7";
         this.label7.Size = new System.Drawing.Size(60, 16);
         this.label7.TabIndex = 0;
         this.label7.Text = "ASX Time:";
         // 
         // label4
         // 
         this.label4.Location = new System.Drawing.Point(243, 31);
         this.label4.Name = "label4";
         this.label4.Size = new System.Drawing.Size(184, 16);
         this.label4.TabIndex = 23;
         this.label4.Text = "Current Snapshot TimeStamp";
         // 
         // chkRollingPeriod
         // 
         this.chkRollingPeriod.Location = new System.Drawing.Point(449, 87);
         this.chkRollingPeriod.Name = "chkRollingPeriod";
         this.chkRollingPeriod.Size = new System.Drawing.Size(144, 16);
         this.chkRollingPeriod.TabIndex = 22;
         this.chkRollingPeriod.Text = "Use rolling periods";
         this.chkRollingPeriod.CheckedChanged += new System.EventHandler(this.chkRollingPeriod_CheckedChanged);
         // 
         // chkIncludeCurrentPeriod
         // 
         this.chkIncludeCurrentPeriod.Location = new System.Drawing.Point(449, 71);
         this.chkIncludeCurrentPeriod.Name = "chkIncludeCurrentPeriod";
         this.chkIncludeCurrentPeriod.Size = new System.Drawing.Size(152, 16);
         this.chkIncludeCurrentPeriod.TabIndex = 21;
         this.chkIncludeCurrentPeriod.Text = "Include incomplete period";
         this.chkIncludeCurrentPeriod.CheckedChanged += new System.EventHandler(this.chkIncludeCurrentPeriod_CheckedChanged);
         // 
         // cmbPeriod
         // 
         this.cmbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbPeriod.Items.AddRange(new object[] {
            "Daily",
            "Weekly",
            "Monthly",
            "Quarterly",
            "Yearly"});
         this.cmbPeriod.Location = new System.Drawing.Point(449, 47);
         this.cmbPeriod.Name = "cmbPeriod";
         this.cmbPeriod.Size = new System.Drawing.Size(88, 21);
         this.cmbPeriod.TabIndex = 20;
         this.cmbPeriod.SelectedIndexChanged += new System.EventHandler(this.cmbPeriod_SelectedIndexChanged);
         // 
         // lblPeriod
         // 
         this.lblPeriod.Location = new System.Drawing.Point(449, 31);
         this.lblPeriod.Name = "lblPeriod";
         this.lblPeriod.Size = new System.Drawing.Size(96, 16);
         this.lblPeriod.TabIndex = 19;
         this.lblPeriod.Text = "Data period type:";
         // 
         // panelDate
         // 
         this.panelDate.Controls.Add(this.chkLive);
         this.panelDate.Controls.Add(this.radioSpecifiedDate);
         this.panelDate.Controls.Add(this.radioLatestDate);
         this.panelDate.Controls.Add(this.scanDate);
         this.panelDate.Location = new System.Drawing.Point(16, 47);
         this.panelDate.Name = "panelDate";
         this.panelDate.Size = new System.Drawing.Size(216, 48);
         this.panelDate.TabIndex = 17;
         // 
         // chkLive
         // 
         this.chkLive.Location = new System.Drawing.Point(125, 0);
         this.chkLive.Name = "chkLive";
         this.chkLive.Size = new System.Drawing.Size(104, 16);
         this.chkLive.TabIndex = 19;
         this.chkLive.Text = "Use Snapshot";
         this.chkLive.CheckedChanged += new System.EventHandler(this.PropertyChangedUpdateLinkedChart);
         // 
         // radioSpecifiedDate
         // 
         this.radioSpecifiedDate.Location = new System.Drawing.Point(0, 24);
         this.radioSpecifiedDate.Name = "radioSpecifiedDate";
         this.radioSpecifiedDate.Size = new System.Drawing.Size(16, 16);
         this.radioSpecifiedDate.TabIndex = 18;
         this.radioSpecifiedDate.CheckedChanged += new System.EventHandler(this.radioSpecifiedDate_CheckedChanged);
         // 
         // radioLatestDate
         // 
         this.radioLatestDate.Location = new System.Drawing.Point(0, 0);
         this.radioLatestDate.Name = "radioLatestDate";
         this.radioLatestDate.Size = new System.Drawing.Size(120, 16);
         this.radioLatestDate.TabIndex = 17;
         this.radioLatestDate.Text = "Latest data update";
         this.radioLatestDate.CheckedChanged += new System.EventHandler(this.radioLatestDate_CheckedChanged);
         // 
         // scanDate
         // 
         this.scanDate.CustomFormat = "";
         this.scanDate.Location = new System.Drawing.Point(16, 24);
         this.scanDate.Name = "scanDate";
         this.scanDate.Size = new System.Drawing.Size(195, 20);
         this.scanDate.TabIndex = 16;
         this.scanDate.ValueChanged += new System.EventHandler(this.PropertyChangedUpdateLinkedChart);
         // 
         // lblDate
         // 
         this.lblDate.Location = new System.Drawing.Point(16, 31);
         this.lblDate.Name = "lblDate";
         this.lblDate.Size = new System.Drawing.Size(72, 16);
         this.lblDate.TabIndex = 14;
         this.lblDate.Text = "Scan as at:";
         // 
         // tabScanData
         // 
         this.tabScanData.Controls.Add(this.label10);
         this.tabScanData.Controls.Add(this.linkDefaultGroupsHelp);
         this.tabScanData.Controls.Add(this.lblSecuritiesCount);
         this.tabScanData.Controls.Add(this.label6);
         this.tabScanData.Controls.Add(this.cmdRemoveSymbols);
         this.tabScanData.Controls.Add(this.cmdAddSymbols);
         this.tabScanData.Controls.Add(this.symbolList);
         this.tabScanData.Controls.Add(this.symbolTree);
         this.tabScanData.Controls.Add(this.label1);
         this.tabScanData.Location = new System.Drawing.Point(4, 22);
         this.tabScanData.Name = "tabScanData";
         this.tabScanData.Size = new System.Drawing.Size(638, 432);
         this.tabScanData.TabIndex = 4;
         this.tabScanData.Text = "3. Securities";
         // 
         // label10
         // 
         this.label10.Location = new System.Drawing.Point(16, 8);
         this.label10.Name = "label10";
         this.label10.Size = new System.Drawing.Size(568, 24);
         this.label10.TabIndex = 11;
         this.label10.Text = " STEP 3: Select which securities or watchlist you wish to scan on using the Add/" +
    "Remove arrows.";
         // 
         // linkDefaultGroupsHelp
         // 
         this.linkDefaultGroupsHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.linkDefaultGroupsHelp.Location = new System.Drawing.Point(430, 376);
         this.linkDefaultGroupsHelp.Name = "linkDefaultGroupsHelp";
         this.linkDefaultGroupsHelp.Size = new System.Drawing.Size(168, 16);
         this.linkDefaultGroupsHelp.TabIndex = 9;
         this.linkDefaultGroupsHelp.TabStop = true;
         this.linkDefaultGroupsHelp.Text = "Learn more about default groups";
         this.linkDefaultGroupsHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDefaultGroupsHelp_LinkClicked);
         // 
         // lblSecuritiesCount
         // 
         this.lblSecuritiesCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lblSecuritiesCount.Location = new System.Drawing.Point(430, 312);
         this.lblSecuritiesCount.Name = "lblSecuritiesCount";
         this.lblSecuritiesCount.Size = new System.Drawing.Size(200, 16);
         this.lblSecuritiesCount.TabIndex = 8;
         this.lblSecuritiesCount.Text = "Securities";
         // 
         // label6
         // 
         this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.label6.Location = new System.Drawing.Point(430, 33);
         this.label6.Name = "label6";
         this.label6.Size = new System.Drawing.Size(112, 16);
         this.label6.TabIndex = 5;
         this.label6.Text = "Securities to Scan:";
         // 
         // cmdRemoveSymbols
         // 
         this.cmdRemoveSymbols.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdRemoveSymbols.Enabled = false;
         this.cmdRemoveSymbols.Location = new System.Drawing.Point(326, 129);
         this.cmdRemoveSymbols.Name = "cmdRemoveSymbols";
         this.cmdRemoveSymbols.Size = new System.Drawing.Size(80, 24);
         this.cmdRemoveSymbols.TabIndex = 4;
         this.cmdRemoveSymbols.Text = "<< R&emove";
         this.cmdRemoveSymbols.Click += new System.EventHandler(this.cmdRemoveSymbols_Click);
         // 
         // cmdAddSymbols
         // 
         this.cmdAddSymbols.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdAddSymbols.Enabled = false;
         this.cmdAddSymbols.Location = new System.Drawing.Point(326, 97);
         this.cmdAddSymbols.Name = "cmdAddSymbols";
         this.cmdAddSymbols.Size = new System.Drawing.Size(80, 24);
         this.cmdAddSymbols.TabIndex = 3;
         this.cmdAddSymbols.Text = "A&dd >>";
         this.cmdAddSymbols.Click += new System.EventHandler(this.cmdAddSymbols_Click);
         // 
         // symbolList
         // 
         this.symbolList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.symbolList.HideSelection = false;
         this.symbolList.Location = new System.Drawing.Point(430, 49);
         this.symbolList.Name = "symbolList";
         this.symbolList.Size = new System.Drawing.Size(192, 255);
         this.symbolList.SmallImageList = this.treeIcons;
         this.symbolList.TabIndex = 2;
         this.symbolList.UseCompatibleStateImageBehavior = false;
         this.symbolList.View = System.Windows.Forms.View.SmallIcon;
         this.symbolList.SelectedIndexChanged += new System.EventHandler(this.symbolList_SelectedIndexChanged);
         // 
         // treeIcons
         // 
         this.treeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeIcons.ImageStream")));
         this.treeIcons.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
         this.treeIcons.Images.SetKeyName(0, "");
         this.treeIcons.Images.SetKeyName(1, "");
         this.treeIcons.Images.SetKeyName(2, "");
         this.treeIcons.Images.SetKeyName(3, "");
         this.treeIcons.Images.SetKeyName(4, "");
         this.treeIcons.Images.SetKeyName(5, "");
         this.treeIcons.Images.SetKeyName(6, "");
         this.treeIcons.Images.SetKeyName(7, "");
         this.treeIcons.Images.SetKeyName(8, "port.bmp");
         this.treeIcons.Images.SetKeyName(9, "DeletedItem.png");
         this.treeIcons.Images.SetKeyName(10, "dbIcon.png");
         this.treeIcons.Images.SetKeyName(11, "List_Icon_16X16(green).png");
         // 
         // symbolTree
         // 
         this.symbolTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.symbolTree.HideSelection = false;
         this.symbolTree.ImageIndex = 0;
         this.symbolTree.ImageList = this.treeIcons;
         this.symbolTree.Location = new System.Drawing.Point(16, 49);
         this.symbolTree.Name = "symbolTree";
         this.symbolTree.SelectedImageIndex = 0;
         this.symbolTree.Size = new System.Drawing.Size(286, 375);
         this.symbolTree.TabIndex = 1;
         this.symbolTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.symbolTree_BeforeExpand);
         this.symbolTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.symbolTree_AfterSelect);
         // 
         // label1
         // 
         this.label1.Location = new System.Drawing.Point(16, 33);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(160, 16);
         this.label1.TabIndex = 0;
         this.label1.Text = "Available Security Groups:";
         // 
         // tabColumns
         // 
         this.tabColumns.Controls.Add(this.label9);
         this.tabColumns.Controls.Add(this.cmdViewScript);
         this.tabColumns.Controls.Add(this.grpDefaults);
         this.tabColumns.Controls.Add(this.grpData);
         this.tabColumns.Controls.Add(this.grpSorting);
         this.tabColumns.Location = new System.Drawing.Point(4, 22);
         this.tabColumns.Name = "tabColumns";
         this.tabColumns.Size = new System.Drawing.Size(638, 432);
         this.tabColumns.TabIndex = 3;
         this.tabColumns.Text = "4. Advanced";
         this.tabColumns.Visible = false;
         // 
         // label9
         // 
         this.label9.Location = new System.Drawing.Point(16, 8);
         this.label9.Name = "label9";
         this.label9.Size = new System.Drawing.Size(568, 24);
         this.label9.TabIndex = 4;
         this.label9.Text = "STEP 4: These are advanced options such as sorting and how much data to include " +
    "in your scan.";
         // 
         // cmdViewScript
         // 
         this.cmdViewScript.Location = new System.Drawing.Point(16, 310);
         this.cmdViewScript.Name = "cmdViewScript";
         this.cmdViewScript.Size = new System.Drawing.Size(168, 24);
         this.cmdViewScript.TabIndex = 3;
         this.cmdViewScript.Text = "Generate Scan BullScript";
         this.cmdViewScript.Click += new System.EventHandler(this.cmdViewScript_Click);
         // 
         // grpDefaults
         // 
         this.grpDefaults.Controls.Add(this.lblDefaults);
         this.grpDefaults.Controls.Add(this.cmdRestoreDefaults);
         this.grpDefaults.Location = new System.Drawing.Point(248, 38);
         this.grpDefaults.Name = "grpDefaults";
         this.grpDefaults.Size = new System.Drawing.Size(208, 112);
         this.grpDefaults.TabIndex = 2;
         this.grpDefaults.TabStop = false;
         this.grpDefaults.Text = "Defaults";
         // 
         // lblDefaults
         // 
         this.lblDefaults.Location = new System.Drawing.Point(16, 24);
         this.lblDefaults.Name = "lblDefaults";
         this.lblDefaults.Size = new System.Drawing.Size(176, 32);
         this.lblDefaults.TabIndex = 1;
         this.lblDefaults.Text = "This scan is a built-in scan that has been modified.";
         // 
         // cmdRestoreDefaults
         // 
         this.cmdRestoreDefaults.Location = new System.Drawing.Point(24, 64);
         this.cmdRestoreDefaults.Name = "cmdRestoreDefaults";
         this.cmdRestoreDefaults.Size = new System.Drawing.Size(152, 24);
         this.cmdRestoreDefaults.TabIndex = 0;
         this.cmdRestoreDefaults.Text = "Load Original Settings";
         this.cmdRestoreDefaults.Click += new System.EventHandler(this.cmdRestoreDefaults_Click);
         // 
         // grpData
         // 
         this.grpData.Controls.Add(this.panel2);
         this.grpData.Controls.Add(this.lblBarsToLoad);
         this.grpData.Location = new System.Drawing.Point(16, 190);
         this.grpData.Name = "grpData";
         this.grpData.Size = new System.Drawing.Size(208, 104);
         this.grpData.TabIndex = 1;
         this.grpData.TabStop = false;
         this.grpData.Text = "Data";
         // 
         // panel2
         // 
         this.panel2.Controls.Add(this.numBarsManual);
         this.panel2.Controls.Add(this.lblBars);
         this.panel2.Controls.Add(this.radioBarsManual);
         this.panel2.Controls.Add(this.radioBarsAuto);
         this.panel2.Location = new System.Drawing.Point(16, 40);
         this.panel2.Name = "panel2";
         this.panel2.Size = new System.Drawing.Size(176, 56);
         this.panel2.TabIndex = 1;
         // 
         // numBarsManual
         // 
         this.numBarsManual.Location = new System.Drawing.Point(56, 32);
         this.numBarsManual.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
         this.numBarsManual.Name = "numBarsManual";
         this.numBarsManual.Size = new System.Drawing.Size(56, 20);
         this.numBarsManual.TabIndex = 8;
         this.numBarsManual.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
         this.numBarsManual.TextChanged += new System.EventHandler(this.PropertyChanged);
         this.numBarsManual.ValueChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // lblBars
         // 
         this.lblBars.Location = new System.Drawing.Point(120, 32);
         this.lblBars.Name = "lblBars";
         this.lblBars.Size = new System.Drawing.Size(40, 16);
         this.lblBars.TabIndex = 7;
         this.lblBars.Text = "bars";
         // 
         // radioBarsManual
         // 
         this.radioBarsManual.Location = new System.Drawing.Point(8, 32);
         this.radioBarsManual.Name = "radioBarsManual";
         this.radioBarsManual.Size = new System.Drawing.Size(160, 16);
         this.radioBarsManual.TabIndex = 6;
         this.radioBarsManual.Text = "Load";
         this.radioBarsManual.CheckedChanged += new System.EventHandler(this.radioBarsManual_CheckedChanged);
         // 
         // radioBarsAuto
         // 
         this.radioBarsAuto.Location = new System.Drawing.Point(8, 8);
         this.radioBarsAuto.Name = "radioBarsAuto";
         this.radioBarsAuto.Size = new System.Drawing.Size(152, 16);
         this.radioBarsAuto.TabIndex = 5;
         this.radioBarsAuto.Text = "Automatically determined";
         this.radioBarsAuto.CheckedChanged += new System.EventHandler(this.radioBarsAuto_CheckedChanged);
         // 
         // lblBarsToLoad
         // 
         this.lblBarsToLoad.Location = new System.Drawing.Point(16, 24);
         this.lblBarsToLoad.Name = "lblBarsToLoad";
         this.lblBarsToLoad.Size = new System.Drawing.Size(168, 16);
         this.lblBarsToLoad.TabIndex = 0;
         this.lblBarsToLoad.Text = "Number of bars to load:";
         // 
         // grpSorting
         // 
         this.grpSorting.Controls.Add(this.label2);
         this.grpSorting.Controls.Add(this.numLimit);
         this.grpSorting.Controls.Add(this.chkLimit);
         this.grpSorting.Controls.Add(this.panel1);
         this.grpSorting.Controls.Add(this.cmbSortColumn);
         this.grpSorting.Controls.Add(this.lblSort);
         this.grpSorting.Location = new System.Drawing.Point(16, 38);
         this.grpSorting.Name = "grpSorting";
         this.grpSorting.Size = new System.Drawing.Size(208, 136);
         this.grpSorting.TabIndex = 0;
         this.grpSorting.TabStop = false;
         this.grpSorting.Text = "Sorting";
         // 
         // label2
         // 
         this.label2.Location = new System.Drawing.Point(152, 104);
         this.label2.Name = "label2";
         this.label2.Size = new System.Drawing.Size(32, 16);
         this.label2.TabIndex = 5;
         this.label2.Text = "rows";
         // 
         // numLimit
         // 
         this.numLimit.Location = new System.Drawing.Point(88, 104);
         this.numLimit.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
         this.numLimit.Name = "numLimit";
         this.numLimit.Size = new System.Drawing.Size(64, 20);
         this.numLimit.TabIndex = 4;
         this.numLimit.TextChanged += new System.EventHandler(this.PropertyChanged);
         this.numLimit.ValueChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // chkLimit
         // 
         this.chkLimit.Location = new System.Drawing.Point(16, 104);
         this.chkLimit.Name = "chkLimit";
         this.chkLimit.Size = new System.Drawing.Size(96, 16);
         this.chkLimit.TabIndex = 3;
         this.chkLimit.Text = "Show first";
         this.chkLimit.CheckedChanged += new System.EventHandler(this.chkLimit_CheckedChanged);
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this.radioSortDesc);
         this.panel1.Controls.Add(this.radioSortAsc);
         this.panel1.Location = new System.Drawing.Point(24, 72);
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(176, 16);
         this.panel1.TabIndex = 2;
         // 
         // radioSortDesc
         // 
         this.radioSortDesc.Location = new System.Drawing.Point(88, 0);
         this.radioSortDesc.Name = "radioSortDesc";
         this.radioSortDesc.Size = new System.Drawing.Size(88, 16);
         this.radioSortDesc.TabIndex = 1;
         this.radioSortDesc.Text = "Descending";
         this.radioSortDesc.CheckedChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // radioSortAsc
         // 
         this.radioSortAsc.Location = new System.Drawing.Point(0, 0);
         this.radioSortAsc.Name = "radioSortAsc";
         this.radioSortAsc.Size = new System.Drawing.Size(88, 16);
         this.radioSortAsc.TabIndex = 0;
         this.radioSortAsc.Text = "Ascending";
         this.radioSortAsc.CheckedChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // cmbSortColumn
         // 
         this.cmbSortColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbSortColumn.Location = new System.Drawing.Point(16, 40);
         this.cmbSortColumn.Name = "cmbSortColumn";
         this.cmbSortColumn.Size = new System.Drawing.Size(176, 21);
         this.cmbSortColumn.TabIndex = 1;
         this.cmbSortColumn.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
         // 
         // lblSort
         // 
         this.lblSort.Location = new System.Drawing.Point(16, 24);
         this.lblSort.Name = "lblSort";
         this.lblSort.Size = new System.Drawing.Size(112, 16);
         this.lblSort.TabIndex = 0;
         this.lblSort.Text = "Initially sort by:";
         // 
         // barImages
         // 
         this.barImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("barImages.ImageStream")));
         this.barImages.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
         this.barImages.Images.SetKeyName(0, "BarBlack.bmp");
         this.barImages.Images.SetKeyName(1, "BarRed.bmp");
         this.barImages.Images.SetKeyName(2, "BarBlue.bmp");
         this.barImages.Images.SetKeyName(3, "BarGreen.bmp");
         this.barImages.Images.SetKeyName(4, "BarYellow.bmp");
         this.barImages.Images.SetKeyName(5, "BarPurple.bmp");
         this.barImages.Images.SetKeyName(6, "BarAqua.bmp");
         this.barImages.Images.SetKeyName(7, "BarBrown.bmp");
         this.barImages.Images.SetKeyName(8, "BarGray.bmp");
         this.barImages.Images.SetKeyName(9, "BarOrange.bmp");
         this.barImages.Images.SetKeyName(10, "BarPink.bmp");
         // 
         // cmdApply
         // 
         this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdApply.Enabled = false;
         this.cmdApply.Location = new System.Drawing.Point(582, 474);
         this.cmdApply.Name = "cmdApply";
         this.cmdApply.Size = new System.Drawing.Size(72, 24);
         this.cmdApply.TabIndex = 6;
         this.cmdApply.Text = "&Apply";
         this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
         // 
         // cmdCancel
         // 
         this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.cmdCancel.Location = new System.Drawing.Point(502, 474);
         this.cmdCancel.Name = "cmdCancel";
         this.cmdCancel.Size = new System.Drawing.Size(72, 24);
         this.cmdCancel.TabIndex = 5;
         this.cmdCancel.Text = "Cancel";
         this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
         // 
         // cmdOk
         // 
         this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdOk.Location = new System.Drawing.Point(422, 474);
         this.cmdOk.Name = "cmdOk";
         this.cmdOk.Size = new System.Drawing.Size(72, 24);
         this.cmdOk.TabIndex = 4;
         this.cmdOk.Text = "OK";
         this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
         // 
         // cmdRun
         // 
         this.cmdRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.cmdRun.Location = new System.Drawing.Point(8, 474);
         this.cmdRun.Name = "cmdRun";
         this.cmdRun.Size = new System.Drawing.Size(96, 24);
         this.cmdRun.TabIndex = 7;
         this.cmdRun.Text = "Apply and &Run";
         this.cmdRun.Click += new System.EventHandler(this.cmdRun_Click);
         // 
         // FormScanProps
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.cmdCancel;
         this.ClientSize = new System.Drawing.Size(662, 503);
         this.Controls.Add(this.cmdRun);
         this.Controls.Add(this.cmdApply);
         this.Controls.Add(this.cmdCancel);
         this.Controls.Add(this.cmdOk);
         this.Controls.Add(this.tabControl);
         this.KeyPreview = true;
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(670, 400);
         this.Name = "FormScanProps";
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.Text = "Scan Properties";
         this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormScanProps_KeyUp);
         this.tabControl.ResumeLayout(false);
         this.tabPage1.ResumeLayout(false);
         this.tabPage1.PerformLayout();
         this.tabCriteria.ResumeLayout(false);
         this.panel3.ResumeLayout(false);
         this.panel3.PerformLayout();
         this.panelDate.ResumeLayout(false);
         this.tabScanData.ResumeLayout(false);
         this.tabColumns.ResumeLayout(false);
         this.grpDefaults.ResumeLayout(false);
         this.grpData.ResumeLayout(false);
         this.panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.numBarsManual)).EndInit();
         this.grpSorting.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.numLimit)).EndInit();
         this.panel1.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      #endregion

      #region Form overrides

      /// <summary>
      /// Opens on the tab requested through OpenTab. The General case focuses the name box. Results
      /// has no case, so it leaves the first tab showing.
      /// </summary>
      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);
         switch (OpenTab)
         {
            case Tab.Criteria:
               tabControl.SelectedTab = tabCriteria;
               break;
            case Tab.General:
               txtScanName.Select();
               txtScanName.Focus();
               break;
         }
      }

      #endregion

      #region Public properties

      public string ScanName
      {
         // Trimmed, so a name made only of spaces counts as empty in ValidateScan and cannot
         // differ from the stored name by surrounding spaces alone.
         get { return txtScanName.Text.Trim(); }
         set { txtScanName.Text = value; }
      }

      public bool IsNewScan
      {
         get { return _isNewScan; }
         set { _isNewScan = value; }
      }

      /// <summary>
      /// Set only by the Apply and Run button, so the caller can start the scan after the dialog
      /// closes.
      /// </summary>
      public bool RunAfterClose
      {
         get { return _runAfterClose; }
      }

      #endregion

      /// <summary>
      /// Set by ApplyChanges when the date, period, snapshot or criteria changed since the last
      /// apply. The caller reads it to decide whether a linked chart must refresh.
      /// </summary>
      public bool LinkedChartRequiresUpdate
      {
         get { return _linkedChartRequiresUpdate; }
         set { _linkedChartRequiresUpdate = value; }
      }

      #region Public methods

      public Tab OpenTab
      {
         get { return _openTab; }
         set { _openTab = value; }
      }

      public enum Tab
      {
         General,
         Criteria,
         Results
      };

      /// <summary>
      /// The setter rejects null and prepares the scan's script information with the shared parser.
      /// It then rebuilds every control from the scan. The order matters, because the control
      /// changes fire handlers that the final lines undo.
      /// </summary>
      public Scan Scan
      {
         get { return _scan; }
         set
         {
            if (value == null) throw new ArgumentNullException();

            value.PopulateBullScriptInfo(_appRoot.Parser);

            // A scan with no groups, or one flagged as newly created, gets the default group when
            // its collection is empty. The flag is then cleared so the next assignment keeps
            // whatever groups the user chose.
            if (value.SymbolGroups == null || value.NewlyCreatedScan)
            {
               if (value.SymbolGroups == null)
               {
                  value.SymbolGroups = new SecurityGroupCollection();
               }

               if (value.SymbolGroups.Count == 0)
               {
                  value.SymbolGroups.Add(new DefaultGroup());
               }

               value.NewlyCreatedScan = false;
            }

            _scan = value;
            UpdateTitle();

            // Detaches the previous editor's event and removes it from the tab before a new editor
            // is built, so an old editor cannot keep raising ScanChanged into this form.
            if (scanEditor != null)
            {
               scanEditor.ScanChanged -= new EventHandler(scanEditor_ScanChanged);
               tabCriteria.Controls.Remove(scanEditor);
            }

            // The scan supplies its own editor type. Its tab title comes from the editor, so the
            // criteria tab label can differ per scan.
            scanEditor = _scan.CreateEditor();

            scanEditor.Anchor = (Forms.AnchorStyles.Bottom | Forms.AnchorStyles.Left |
                                Forms.AnchorStyles.Right) | Forms.AnchorStyles.Top;
            scanEditor.Location = new Point(16, 115);
            scanEditor.Parser = _appRoot.Parser;
            scanEditor.Size = new Size(610, 312);
            scanEditor.TabIndex = 0;
            scanEditor.ScanChanged += new EventHandler(scanEditor_ScanChanged);

            tabCriteria.Controls.Add(scanEditor);
            tabCriteria.Text = "2. " + scanEditor.TabName;

            // Notes marked as RTF load as rich text. If loading throws, for example on malformed
            // RTF, the raw string goes in as plain text instead.
            try
            {
               if (_scan.NotesFormat == "text/rtf")
               {
                  notesEditor.Rtf = _scan.Notes;
               }
               else
               {
                  notesEditor.NotesText = _scan.Notes;
               }
            }
            catch
            {
               notesEditor.NotesText = _scan.Notes;
            }

            ScanName = _scan.Name;
            // A non-empty description is appended to the notes. ApplyChanges later clears
            // Description, so after one apply it lives only inside the notes.
            if (_scan.Description != null && _scan.Description.Length > 0)
            {
               notesEditor.AppendText("\r\n" + _scan.Description);
            }
            txtAuthor.Text = _scan.Author;
            txtCategory.Text = _scan.Category;

            // Sets the date picker's range first, so the values assigned below fall inside its
            // MinDate and MaxDate.
            UpdateScanDate();

            // DateTime.MaxValue in the scan means "latest data update". The picker shows its
            // maximum date and stays disabled.
            if (_scan.ScanDate == DateTime.MaxValue)
            {
               scanDate.Value = scanDate.MaxDate;
               radioLatestDate.Checked = true;
               scanDate.Enabled = false;
            }
            else
            {
               scanDate.Value = _scan.ScanDate;
               radioSpecifiedDate.Checked = true;
               scanDate.Enabled = true;
            }


            // need to save and restore this flag, as some changes below temporarily enable it,
            // which means we then back out them changed after this function returns
            bool prevMayRequireUpdate = _linkedChartMayRequireUpdate;
            ComboPeriod = _scan.Period;

            chkIncludeCurrentPeriod.Checked = _scan.InterdayMode == InterdayMode.IncludeIncompleteInterval;
            // Index 0 is Daily, and the incomplete-period and rolling options apply only to longer
            // or intraday periods.
            chkIncludeCurrentPeriod.Enabled = cmbPeriod.SelectedIndex != 0;

            chkRollingPeriod.Checked = _scan.InterdayMode == InterdayMode.RollingInterval;
            chkRollingPeriod.Enabled = cmbPeriod.SelectedIndex != 0;

            _linkedChartMayRequireUpdate = prevMayRequireUpdate;

            chkLive.Checked = _scan.LiveScan;
            // Snapshot mode is offered only for the latest-date option and only when
            // LiveScanAvailable allows it.
            chkLive.Enabled = radioLatestDate.Checked && LiveScanAvailable;

            PopulateSortList(_scan, _scan.SortColumn);
            radioSortAsc.Checked = _scan.SortDirection == SortDir.Ascending;
            radioSortDesc.Checked = _scan.SortDirection == SortDir.Descending;
            // LimitRows of zero or less means no row limit. The spinner then shows 10 as a
            // starting value for when the box is ticked.
            chkLimit.Checked = _scan.LimitRows > 0;
            numLimit.Value = _scan.LimitRows > 0 ? _scan.LimitRows : 10;
            numLimit.Enabled = chkLimit.Checked;
            cmdApply.Enabled = false;

            // BarsToLoad of -1 means automatic. In that mode the spinner displays the count
            // computed by the editor's temporary scan.
            radioBarsAuto.Checked = _scan.BarsToLoad == -1;
            radioBarsManual.Checked = !radioBarsAuto.Checked;
            if (radioBarsAuto.Checked)
            {
               UpdateBarsToLoad();
            }
            else
            {
               numBarsManual.Value = _scan.BarsToLoad;
            }

            if (Scan.SymbolGroups != null)
            {
               symbolList.Items.Clear();

               foreach (SecurityGroup securityGroup in Scan.SymbolGroups)
               {
                  ListViewItem item = new ListViewItem(securityGroup.Name, securityGroup.ImageIndex);
                  item.Tag = securityGroup;
                  symbolList.Items.Add(item);
               }

               // SymbolListChanged refreshes the count label and marks the list dirty. The flag is
               // reset so an unchanged group list is not rewritten on apply.
               SymbolListChanged();
               _symbolListDirty = false; // symbolList still matches with Scan.SymbolGroups
            }

            // The Defaults box is shown for scans that are or were built in, and is enabled only
            // when the built-in scan has been modified.
            grpDefaults.Enabled = ScanCollection.Scans.IsModifiedBuiltInScan(_scan);
            lblDefaults.Text = grpDefaults.Enabled ? "This scan is a built-in scan that has been modified." : "This scan is a built-in scan.";
            grpDefaults.Visible = ScanCollection.Scans.IsOrWasBuiltInScan(_scan);
            cmdApply.Enabled = false;

         }
      }

      /// <summary>
      /// Maps combo indexes to periods: 0–4 are Daily to Yearly and 5–12 are the intraday items
      /// that init adds. Any other index, including -1, reads as Day.
      /// </summary>
      private Period ComboPeriod
      {
         get
         {
            switch (cmbPeriod.SelectedIndex)
            {
               case 0:
                  return Period.Day;
               case 1:
                  return Period.Week;
               case 2:
                  return Period.Month;
               case 3:
                  return Period.Quarter;
               case 4:
                  return Period.Year;
               case 5:
                  return Period.Minute;
               case 6:
                  return Period.Minute2;
               case 7:
                  return Period.Minute5;
               case 8:
                  return Period.Minute10;
               case 9:
                  return Period.Minute15;
               case 10:
                  return Period.Minute30;
               case 11:
                  return Period.Hour;
               case 12:
                  return Period.Hour2;
               default:
                  return Period.Day;
            }
         }
         set
         {
            switch (value)
            {
               case Period.Day:
                  cmbPeriod.SelectedIndex = 0;
                  break;
               case Period.Week:
                  cmbPeriod.SelectedIndex = 1;
                  break;
               case Period.Month:
                  cmbPeriod.SelectedIndex = 2;
                  break;
               case Period.Quarter:
                  cmbPeriod.SelectedIndex = 3;
                  break;
               case Period.Year:
                  cmbPeriod.SelectedIndex = 4;
                  break;
               // When the intraday items are missing the combo has five entries, so Minute15, for
               // example, checks Count > 9, fails and selects 0 (Daily). With 13 entries it
               // selects index 9.
               case Period.Minute:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 5 ? 5 : 0;
                  break;
               case Period.Minute2:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 6 ? 6 : 0;
                  break;
               case Period.Minute5:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 7 ? 7 : 0;
                  break;
               case Period.Minute10:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 8 ? 8 : 0;
                  break;
               case Period.Minute15:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 9 ? 9 : 0;
                  break;
               case Period.Minute30:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 10 ? 10 : 0;
                  break;
               case Period.Hour:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 11 ? 11 : 0;
                  break;
               case Period.Hour2:
                  cmbPeriod.SelectedIndex = cmbPeriod.Items.Count > 12 ? 12 : 0;
                  break;
               // Periods with no combo entry throw rather than silently selecting one.
               default:
                  throw new ArgumentOutOfRangeException("This specified period can not be displayed in the combo box.");
            }
         }
      }


      #endregion

      #region Private methods

      /// <summary>
      /// Every edit lands here. It enables Apply and marks a built-in scan as modified in the
      /// Defaults box.
      /// </summary>
      private void PropertyChanged()
      {
         cmdApply.Enabled = true;
         grpDefaults.Enabled = true;
         lblDefaults.Text = "This scan is a built-in scan that has been modified.";
      }

      private void PropertyChanged(object sender, EventArgs e)
      {
         PropertyChanged();
      }

      /// <summary>
      /// Used by edits that change which data the scan reads. It also sets the pending flag that
      /// ApplyChanges turns into LinkedChartRequiresUpdate.
      /// </summary>
      private void PropertyChangedUpdateLinkedChart(object sender, EventArgs e)
      {
         _linkedChartMayRequireUpdate = true;
         PropertyChanged();
      }

      /// <summary>
      /// Copies every control into _scan, lets the criteria editor apply its own changes, then
      /// renames and saves through the scan collection when the scan is already in it. The tree is
      /// refreshed only when the name or grouping field changed.
      /// </summary>
      private void ApplyChanges()
      {
         if (_linkedChartMayRequireUpdate)
         {
            LinkedChartRequiresUpdate = true;
            _linkedChartMayRequireUpdate = false;
         }

         bool structureChanged = false;
         string oldGroup = null;
         // Captures the grouping field before the category and other fields change, so it can be
         // compared after the save.
         if (_appRoot.ScanManager != null)
         {
            oldGroup = _appRoot.ScanManager.GetGroupField(_scan);
         }

         _scan.Description = null;
         _scan.Author = txtAuthor.Text.Trim();
         _scan.Category = txtCategory.Text.Trim();
         _scan.ScanDate = scanDate.Value;
         // An empty editor stores an empty string. Otherwise the notes are always stored as RTF,
         // whatever format they were loaded in.
         _scan.Notes = notesEditor.NotesText.Length == 0 ? "" : notesEditor.Rtf;
         _scan.NotesFormat = "text/rtf";
         _scan.BarsToLoad = (radioBarsAuto.Checked) ? -1 : (int)numBarsManual.Value;
         _scan.LimitRows = (chkLimit.Checked) ? (int)numLimit.Value : -1;
         // With no sort column selected, "Score" is stored.
         _scan.SortColumn = (cmbSortColumn.SelectedIndex == -1)
                                ? "Score"
                                : cmbSortColumn.Items[cmbSortColumn.SelectedIndex].ToString();
         _scan.SortDirection = radioSortAsc.Checked ? SortDir.Ascending : SortDir.Descending;

         scanEditor.ApplyChanges();

         // True when the collection already holds this scan object. In that case a rename goes
         // through the collection and the scan is saved below. Otherwise only the object is
         // changed.
         bool isNewScan = ScanCollection.Scans.Contains(_scan);

         if (ScanName != _scan.Name)
         {
            structureChanged = true;
            if (isNewScan)
            {
               ScanCollection.Scans.Rename(_scan, ScanName);
            }
            else
            {
               _scan.Name = ScanName;
            }
         }

         // save the list of symbol groups for this scan
         if (_symbolListDirty)
         {
            // Rebuilt from the list items' tags only when the list was edited, so an untouched
            // group collection keeps its original instances.
            _scan.SymbolGroups = new SecurityGroupCollection();

            foreach (ListViewItem item in symbolList.Items)
            {
               _scan.SymbolGroups.Add((SecurityGroup)item.Tag);
            }

            _symbolListDirty = false;
         }

         _scan.Period = ComboPeriod;

         // Include-incomplete takes priority over rolling. The two boxes also clear each other, so
         // at most one is normally ticked.
         if (chkIncludeCurrentPeriod.Checked)
         {
            _scan.InterdayMode = InterdayMode.IncludeIncompleteInterval;
         }
         else if (chkRollingPeriod.Checked)
         {
            _scan.InterdayMode = InterdayMode.RollingInterval;
         }
         else
         {
            _scan.InterdayMode = InterdayMode.CompletedIntervals;
         }

         _scan.LiveScan = radioLatestDate.Checked && chkLive.Checked;

         // Set before SaveChanges, so the saved scan holds MaxValue for "latest" rather than
         // the picker's date.
         if (radioLatestDate.Checked)
         {
            _scan.ScanDate = DateTime.MaxValue;
         }
         else
         {
            _scan.ScanDate = scanDate.Value;
         }

         if (isNewScan)
         {
            ScanCollection.Scans.SaveChanges(_scan);
         }

         cmdApply.Enabled = false;

         // Only for scans not flagged through IsNewScan. A grouping change found here counts as a
         // structure change even when the name is the same.
         if (!IsNewScan)
         {
            if (!structureChanged &&
                _appRoot.ScanManager != null &&
                oldGroup != _appRoot.ScanManager.GetGroupField(_scan))
            {
               structureChanged = true;
            }

            if (structureChanged && _appRoot.ScanManager != null)
            {
               _appRoot.ScanManager.TreeInfoChanged(_scan);
            }
         }
      }

      private void cmdOk_Click(object sender, EventArgs e)
      {
         if (!ValidateScan(false))
         {
            return;
         }

         // Applies only when there are unapplied edits, so OK without changes does not resave the
         // scan.
         if (cmdApply.Enabled)
         {
            ApplyChanges();
         }

         DialogResult = DialogResult.OK;
         Close();
      }

      private void cmdCancel_Click(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
         Close();
      }

      private void cmdApply_Click(object sender, EventArgs e)
      {
         if (ValidateScan(false))
         {
            ApplyChanges();
         }
      }

      private void cmdRun_Click(object sender, EventArgs e)
      {
         if (!ValidateScan(true))
         {
            return;
         }

         // Same as OK, but it also sets RunAfterClose. Validation is in run mode, so a criteria
         // error blocks closing instead of offering to save anyway.
         if (cmdApply.Enabled)
         {
            ApplyChanges();
         }

         DialogResult = DialogResult.OK;
         _runAfterClose = true;
         Close();
      }

      private void radioLatestDate_CheckedChanged(object sender, EventArgs e)
      {
         _linkedChartMayRequireUpdate = true;
         scanDate.Enabled = false;
         chkLive.Enabled = LiveScanAvailable;
         // Moves the picker to its maximum date, which matches the latest-data meaning of this
         // option.
         scanDate.Value = scanDate.MaxDate;
         PropertyChanged();
      }

      private void radioSpecifiedDate_CheckedChanged(object sender, EventArgs e)
      {
         _linkedChartMayRequireUpdate = true;
         scanDate.Enabled = true;
         chkLive.Enabled = false;
         PropertyChanged();
      }

      private void chkLimit_CheckedChanged(object sender, EventArgs e)
      {
         numLimit.Enabled = chkLimit.Checked;
         PropertyChanged();
      }

      /// <summary>
      /// Rebuilds the sort choices from the given scan's columns with "Symbol" first. A null select
      /// keeps the current choice. If the wanted name is gone, index 0 ("Symbol") is selected.
      /// </summary>
      private void PopulateSortList(Scan scan, string select)
      {
         if ((select == null) && (cmbSortColumn.SelectedIndex != -1))
            select = cmbSortColumn.Items[cmbSortColumn.SelectedIndex].ToString();
         cmbSortColumn.Items.Clear();

         cmbSortColumn.Items.Add("Symbol");
         foreach (string col in scan.ColumnNames())
            cmbSortColumn.Items.Add(col);

         int index = cmbSortColumn.Items.IndexOf(select);
         if (index != -1)
            cmbSortColumn.SelectedIndex = index;
         else
            cmbSortColumn.SelectedIndex = 0;
      }


      /// <summary>
      /// Criteria edits can add or remove columns and change how many bars are needed. The sort
      /// list and the automatic bar count are therefore refreshed from the editor's unapplied
      /// temporary scan.
      /// </summary>
      private void scanEditor_ScanChanged(object sender, EventArgs e)
      {
         _linkedChartMayRequireUpdate = true;
         PopulateSortList(scanEditor.GetTempScan(), null);
         PropertyChanged();
         UpdateBarsToLoad();
      }

      private void ScanExecuter_ScanRunningChanged(object sender, EventArgs e)
      {
         try
         {
            // The event may be raised off the UI thread, so the button update is posted to this
            // form's thread. Any exception from BeginInvoke, such as when no window handle exists,
            // is ignored.
            BeginInvoke(new MethodInvoker(UpdateRunButton));
         }
         catch
         {
         }
      }

      private void radioBarsAuto_CheckedChanged(object sender, EventArgs e)
      {
         numBarsManual.Enabled = false;
         PropertyChanged();
      }

      private void radioBarsManual_CheckedChanged(object sender, EventArgs e)
      {
         numBarsManual.Enabled = true;
         PropertyChanged();
      }

      private void cmbPeriod_SelectedIndexChanged(object sender, EventArgs e)
      {
         _linkedChartMayRequireUpdate = true;
         chkIncludeCurrentPeriod.Enabled = cmbPeriod.SelectedIndex != 0;
         chkRollingPeriod.Enabled = cmbPeriod.SelectedIndex != 0;
         if (radioLatestDate.Checked)
         {
            chkLive.Enabled = LiveScanAvailable;
         }
         PropertyChanged();
      }

      /// <summary>
      /// Both tabs load lazily. The symbol tree is built on the first visit, and the snapshot
      /// timestamps are loaded until both boxes hold text, so a failed read is retried on the next
      /// visit.
      /// </summary>
      private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
      {
         if (tabControl.SelectedTab == tabScanData)
         {
            if (symbolTree.Nodes.Count == 0)
            {
               RebuildSymbolTree();
            }
         }
         if (tabControl.SelectedTab == tabCriteria)
         {
            if (txtASXTime.Text.Length == 0 || txtLocalTime.Text.Length == 0)
            {
               UpdateSnapshotTimeStamp();
            }
         }
      }

      /// <summary>
      /// Asks the collection for the original built-in scan. On null, the Defaults box stays
      /// disabled and nothing else changes. Otherwise the restored scan replaces the form contents,
      /// and the scan manager reloads its list.
      /// </summary>
      private void cmdRestoreDefaults_Click(object sender, EventArgs e)
      {
         Scan defaultScan = ScanCollection.Scans.RestoreOriginal(_scan);
         grpDefaults.Enabled = false;
         if (defaultScan == null) return;

         Scan = defaultScan;
         lblDefaults.Text = "This scan is a built-in scan.";
         grpDefaults.Visible = true;

         cmdApply.Enabled = false;
         _appRoot.ScanManager.LoadScans();
         MessageBox.Show("Scan restored.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      private void linkDefaultGroupsHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         MessageBox.Show("The 'default' group acts as an alias to another group" +
                         "\r\n(shown in brackets). Most of the built-in scans use the" +
                         "\r\ndefault group." +
                         "\r\n\r\nTo change the default group, go to the security manager," +
                         "\r\nright click on a group and select 'Default Scan Group'." +
                         "\r\nThis allows you to easily control the set of securities" +
                         "\r\nused in most scans.",
                         "About Default Groups",
                         MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      private void chkIncludeCurrentPeriod_CheckedChanged(object sender, EventArgs e)
      {
         // Unticking the other box raises its handler too, but that handler only acts on a tick,
         // so the pair cannot loop.
         if (chkIncludeCurrentPeriod.Checked)
         {
            chkRollingPeriod.Checked = false;
         }
         PropertyChangedUpdateLinkedChart(sender, e);
      }

      private void chkRollingPeriod_CheckedChanged(object sender, EventArgs e)
      {
         if (chkRollingPeriod.Checked)
         {
            chkIncludeCurrentPeriod.Checked = false;
         }
         PropertyChangedUpdateLinkedChart(sender, e);
      }

      private void cmdViewScript_Click(object sender, EventArgs e)
      {
         string script = scanEditor.GetTempScan().GetBullScript();
         // Prefixes a header in braces naming the scan. Any '}' in the name becomes ')' so it
         // cannot end the header early.
         script = "{Generated BullScript for \"" + ScanName.Replace("}", ")") + "\" scan}\r\n\r\n" + script;
         BullScript.ScriptViewer.ShowScript(script, this);
      }


      private void FormScanProps_KeyUp(object sender, KeyEventArgs e)
      {
         // Handled at form level because KeyPreview is on, so F5 applies changes from any focused
         // control.
         if (e.KeyData == Keys.F5)
         {
            cmdApply_Click(cmdApply, new EventArgs());
         }
      }

      /// <summary>
      /// Builds the tree from the security manager and appends the default group's root node. That
      /// node, assumed to be the last one added, is then moved to the top.
      /// </summary>
      public void RebuildSymbolTree()
      {
         SymbolManager.BuildSymbolTree(symbolTree);
         SymbolManager.AddRootNode(symbolTree, DefaultGroup.CreateRootNode());

         // move Default WatchList node to the top of the Tree
         TreeNode node = symbolTree.Nodes[symbolTree.Nodes.Count - 1];
         symbolTree.Nodes.Remove(node);
         symbolTree.Nodes.Insert(0, node);
      }

      private void cmdRemoveSymbols_Click(object sender, EventArgs e)
      {
         if (symbolList.SelectedIndices.Count == 0)
         {
            cmdRemoveSymbols.Enabled = false;
            return;
         }

         // Keeps a selection at the same position after removal. For example, removing index 2 of
         // three items leaves two, Min(2, 1) gives 1, and the last item is selected. An emptied
         // list disables the button.
         int index = symbolList.SelectedIndices[0];
         foreach (ListViewItem item in symbolList.SelectedItems)
         {
            symbolList.Items.Remove(item);
         }
         index = Math.Min(index, symbolList.Items.Count - 1);
         if (index >= 0)
            symbolList.Items[index].Selected = true;
         else
            cmdRemoveSymbols.Enabled = false;

         SymbolListChanged();
         EnableAddButton();
      }

      private void cmdAddSymbols_Click(object sender, EventArgs e)
      {
         // Disabled up front. It is re-enabled only through EnableAddButton when the tree
         // selection changes or items are removed.
         cmdAddSymbols.Enabled = false;
         TreeNode selection = symbolTree.SelectedNode;
         if (selection == null)
            return;

         IList nodes = CheckNodeList(selection);
         if (nodes == null)
            return;

         foreach (TreeNode node in nodes)
         {
            ListViewItem item = new ListViewItem(node.Text, node.ImageIndex);
            // The tag holds the security group itself. ApplyChanges and the counting code cast
            // these tags back to groups.
            item.Tag = node.Tag;           
            symbolList.Items.Add(item);
            SymbolListChanged();
          
         }
      }

      private void symbolTree_AfterSelect(object sender, TreeViewEventArgs e)
      {
         EnableAddButton();
      }

      private void symbolTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
      {
         // Lets the group under the expanding node fill in its children on demand.
         BelbeNix.BullCharts.Common.SecurityGroup group = TreeHelper.GetGroup(e.Node);
         if (group != null)
            group.OnExpandNode(e.Node);
      }

      /// <summary>
      /// Returns the tree nodes that can be added for a selection. Watch list groups and folders
      /// expand to all sub-nodes, and a single group stands for itself. Groups already in the list,
      /// groups that refuse the "Scan" action, and non-group nodes are dropped.
      /// </summary>
      private IList CheckNodeList(TreeNode selectedNode)
      {
         object node = selectedNode.Tag;
         IList nodes = null;
         if (node is WatchListGroup || node is WatchListFolder)
         {
            nodes = TreeHelper.GetAllSubNodes(selectedNode, true);
            // Walks backwards so RemoveAt does not shift items that have not been checked yet.
            for (int i = nodes.Count - 1; i > -1; i--)
            {
               if (((TreeNode)nodes[i]).Tag is BullCharts.Common.SecurityGroup)
               {
                  BullCharts.Common.SecurityGroup group = ((TreeNode)nodes[i]).Tag as BullCharts.Common.SecurityGroup;
                  if (group == null || GroupInList(group) || !group.CanDoAction("Scan", null))
                  {
                     nodes.RemoveAt(i);
                  }
               }
               else
               {
                  nodes.RemoveAt(i);
               }
            }
         }
         else
         {
            nodes = new ArrayList();
            if (node is BullCharts.Common.SecurityGroup)
            {
               BullCharts.Common.SecurityGroup group = node as BullCharts.Common.SecurityGroup;
               if (!GroupInList(group) && group.CanDoAction("Scan", null))
               {
                  nodes.Add(selectedNode);
               }
            }
         }

         return nodes;
      }

      /// <summary>
      /// True as soon as one candidate group is not already listed. An empty candidate list gives
      /// false.
      /// </summary>
      private bool CanMoveSymbol(TreeNode selectedNode)
      {
         IList list = CheckNodeList(selectedNode);
         if (list == null)
         {
            return false;
         }
         foreach (TreeNode node in list)
         {
            if (node.Tag is BullCharts.Common.SecurityGroup &&
                !GroupInList((BullCharts.Common.SecurityGroup)node.Tag))
            {
               return true;
            }
         }
         return false;
      }

      private void SymbolListChanged()
      {
         SymbolListChanged(false);
      }

      /// <summary>
      /// Counts unique securities across all listed groups by merging them. For example, groups of
      /// 3 and 4 securities sharing one give "6 unique securities selected". With updateInfoOnly
      /// set, it only refreshes the count and label without marking the list dirty or enabling
      /// Apply.
      /// </summary>
      private void SymbolListChanged(bool updateInfoOnly)
      {
         // Count number of unique symbols in all selected security groups
         int numSecurities;
         SecurityGroupCollection symbols = new SecurityGroupCollection();
         foreach (ListViewItem item in symbolList.Items)
         {
            symbols.Add((BelbeNix.BullCharts.Common.SecurityGroup)item.Tag);
         }

         numSecurities = symbols.MergeGroups().Count;
         _anySecuritiesSelected = (numSecurities > 0);

         lblSecuritiesCount.Text = numSecurities == 0 ?
                                    "No securities selected" :
                                    string.Format("{0}{1}{2} selected",
                                                  numSecurities,
                                                  symbols.Count > 1 ? " unique" : "",
                                                  numSecurities == 1 ? " security" : " securities");
         // Groups from another exchange can move the latest available date, so the picker range is
         // refreshed whenever something is selected.
         if (numSecurities > 0)
         {
            UpdateScanDate();
         }

         if (!updateInfoOnly)
         {
            _symbolListDirty = true;
            cmdRemoveSymbols.Enabled = symbolList.SelectedIndices.Count > 0;
            PropertyChanged();
         }
      }

      private void symbolList_SelectedIndexChanged(object sender, EventArgs e)
      {
         cmdRemoveSymbols.Enabled = symbolList.SelectedIndices.Count > 0;
      }

      /// <summary>
      /// A group matches only when it is equivalent and has the same name, so two differently named
      /// groups over the same data can both be listed.
      /// </summary>
      private bool GroupInList(SecurityGroup group)
      {
         if (group == null)
            return false;

         foreach (ListViewItem item in symbolList.Items)
            // compare group to tag, as temporary table names should match
         {
            SecurityGroup compareTo = item.Tag as SecurityGroup;
            if (compareTo != null && compareTo.Equivalent(group) && compareTo.Name == group.Name)
               return true;
         }
         return false;
      }

      #endregion

      #region UI event handlers

      private void UpdateTitle()
      {
         // A scan named exactly "Scan" adds no suffix to the title.
         string scanTitle = (Scan != null && Scan.Name != "Scan") ? " - " + Scan.Name : "";
         if (BelbeNix.BullScan.Preferences.AppName == "BullScan")
         {
            Text = "BullScan Properties" + scanTitle;
         }
         else
         {
            Text = "Scan Properties" + scanTitle;
         }
      }

      /// <summary>
      /// Returns false to keep the dialog open. The checks run in order: a name is present, no
      /// other scan has that name, and the criteria validate. A criteria error blocks a run but can
      /// be overridden when saving. Last, with one particular data source and no securities
      /// selected, the user is asked to confirm.
      /// </summary>
      private bool ValidateScan(bool applyAndRun)
      {
         string error;
         if (ScanName == null || ScanName.Length == 0)
         {
            MessageBox.Show("You need to give your scan a name first.",
                            Preferences.AppName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
            tabControl.SelectedIndex = 0;
            txtScanName.SelectAll();
            return false;
         }

         foreach (Scan scan in ScanCollection.Scans)
         {
            // Compares by reference, so the scan being edited does not clash with its own name.
            if (scan != _scan && scan.Name == ScanName)
            {
               MessageBox.Show("You already have a scan called '" + ScanName + "'." +
                               "\r\nPlease select another name for this scan.",
                               Preferences.AppName, MessageBoxButtons.OK,
                               MessageBoxIcon.Warning);
               tabControl.SelectedIndex = 0;
               txtScanName.SelectAll();
               return false;
            }
         }

         error = scanEditor.GetTempScan().ValidateScan(_appRoot.Parser);
         if (error != null)
         {
            if (applyAndRun)
            {
               MessageBox.Show("This scan could not be run because of the following reason:\r\n" + error,
                               Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
               return false;
            }
            else
            {
               if (MessageBox.Show(error + "\r\n\r\nSave scan anyway?", Preferences.AppName,
                                   MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) ==
                   DialogResult.Cancel)
               {
                  return false;
               }
            }
         }
         // Refreshes _anySecuritiesSelected from the current list without marking it as edited.
         SymbolListChanged(true);

         if (Data.SourceManager.Source == Data.Source.CydeTo && !_anySecuritiesSelected)
         {
            if (MessageBox.Show("Warning: Your scan does not include any securities.",
                                Preferences.AppName,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning) ==
                DialogResult.Cancel)
            {
               return false;
            }
         }

         return true;
      }

      /// <summary>
      /// Looks at the first security of each listed group and keeps one per database name. For the
      /// first such security whose symbol contains a dot, it relabels the time box with that
      /// database name, shows its latest date there and returns that date. Otherwise it returns
      /// DateTime.MinValue.
      /// </summary>
      private DateTime getOverseaLastDate()
      {
         Dictionary<string, string> exchangeDict = new Dictionary<string, string>();
         foreach (ListViewItem item in symbolList.Items)
         {
            SecurityList slist = ((BelbeNix.BullCharts.Common.ISecurityGroup)item.Tag).GetSecurities();
            if (slist.Count > 0)
            {
               BelbeNix.BullCharts.Common.Security security = slist[0];
               String dbName = BelbeNix.Common.DButils.getDbName(security.Symbol);
               if (!exchangeDict.ContainsKey(dbName))
               {
                  exchangeDict.Add(dbName, dbName);
                  if (security.Symbol.IndexOf(".") > -1)
                  {
                     DateTime overseaDate = BelbeNix.BullSignal.BullStore.getLatestDate(security.Symbol);
                     label7.Text = dbName + " Time:";
                     txtASXTime.Text = overseaDate.ToString();
                     return overseaDate;
                  }
               }
            }
         }
         return DateTime.MinValue;

      }

      /// <summary>
      /// Sets the picker range from the data source's daily range. A later overseas date extends
      /// the maximum so that exchange's latest data can be picked. If anything throws, only the
      /// maximum is reset to today.
      /// </summary>
      public void UpdateScanDate()
      {
         try
         {

            DateTime overseaDate = getOverseaLastDate();

            DateRange range = Data.SourceManager.DataSource.DailyDataRange("");
            scanDate.MaxDate = range.End;
            scanDate.MinDate = range.Start;

            if (overseaDate > DateTime.MinValue)
            {
               if (range.End < overseaDate)
               {
                  scanDate.MaxDate = overseaDate;
               }

            }
            else
            {
               // With no overseas date, restores the default label in case an earlier call had
               // relabeled it.
               if ((label7.Text.IndexOf("ASX") == -1))
               {
                  label7.Text = "ASX Time:";
               }
            }

         }
         catch
         {
            scanDate.MaxDate = DateTime.Today;
         }
      }
      /// <summary>
      /// Reads the newest snapshot timestamps. The first box is overwritten only while its label
      /// still has the default prefix, so an overseas date placed there by getOverseaLastDate is
      /// kept. Any failure leaves the boxes unchanged.
      /// </summary>
      private void UpdateSnapshotTimeStamp()
      {
         // Update snapshot timestamps
         try
         {
            using (IDbConnection conn = BullSignal.BullStore.CreateConnection(""))
            {
               using (IDbCommand dbcmd = conn.CreateCommand())
               {
                  conn.Open();

                  dbcmd.CommandText = "SELECT Max([AsxDate]), Max([LocalDate]) FROM Live_Snapshot";

                  using (IDataReader rdr = dbcmd.ExecuteReader())
                  {
                     rdr.Read();
                     if ((label7.Text.IndexOf("ASX") > -1))
                     {
                        txtASXTime.Text = rdr.GetDateTime(0).ToString();
                     }
                     txtLocalTime.Text = rdr.GetDateTime(1).ToString();
                  }
               }
            }
         }
         catch
         {
            // Do nothing
         }
      }

      /// <summary>
      /// Snapshot scans need the one data source checked here. Non-daily periods also need the
      /// interday subscription preference, and the final answer comes from the app's
      /// "Scan.HasIntraday" access detail.
      /// </summary>
      private bool LiveScanAvailable
      {
         get
         {
            if (Data.SourceManager.Source != Data.Source.CydeTo)
            {
               return false;
            }
            else if (Preferences.SubscribeInterday == false && cmbPeriod.SelectedIndex != 0)
            {
               return false;
            }
            return _appRoot.AccessDetail("Scan.HasIntraday", false);
         }
      }

      private void EnableAddButton()
      {
         TreeNode selection = symbolTree.SelectedNode;
         if (selection == null)
         {
            return;
         }
         BelbeNix.BullCharts.Common.SecurityGroup group = selection == null ? null : selection.Tag as BelbeNix.BullCharts.Common.SecurityGroup;
         bool canMove = false;
         if (group != null)
         {
            // A folder qualifies only below the tree's top level. Plain groups must also allow the
            // "Scan" action.
            if (group is WatchListFolder)
               canMove = (symbolTree.SelectedNode.Parent != null && CanMoveSymbol(selection));
            else if (group is WatchListGroup)
               canMove = CanMoveSymbol(selection);
            else
               canMove = group.CanDoAction("Scan", null) && CanMoveSymbol(selection);
         }
         cmdAddSymbols.Enabled = canMove;
      }

      private void UpdateRunButton()
      {
         cmdRun.Enabled = !ScanExecuter.ScanRunning;
      }

      /// <summary>
      /// Only in automatic mode. It shows the bar count the editor's temporary scan would load, so
      /// the displayed value follows criteria edits before they are applied.
      /// </summary>
      private void UpdateBarsToLoad()
      {
         if (!radioBarsAuto.Checked)
         {
            return;
         }
         int bars = scanEditor.GetTempScan().EffectiveBarsToLoad(_appRoot.Parser);
         numBarsManual.Value = bars;
      }

      #endregion

      #region Private data

      private AppRoot _appRoot;
      private Scan _scan;
      private Tab _openTab;
      private bool _runAfterClose;
      private bool _isNewScan;
      /// <summary>
      /// Starts true. ValidateScan recounts before reading it, so the warning depends on the
      /// current list.
      /// </summary>
      private bool _anySecuritiesSelected = true;
      private bool _linkedChartRequiresUpdate;
      /// <summary>
      /// Pending flag set by date, period, snapshot and criteria edits. ApplyChanges moves it into
      /// _linkedChartRequiresUpdate and clears it.
      /// </summary>
      private bool _linkedChartMayRequireUpdate;
      /// <summary>
      /// Set when the list is edited. It is cleared once the list matches the scan's groups after
      /// loading or applying.
      /// </summary>
      private bool _symbolListDirty;
      private SaveFileDialog saveCsvDialog;
      private TabControl tabControl;
      private TabPage tabPage1;
      private Label lblCategory;
      private TextBox txtCategory;
      private TextBox txtAuthor;
      private Label label3;
      private TextBox txtScanName;
      private Label lblScanName;
      private TabPage tabCriteria;
      /// <summary>
      /// Created per scan by the Scan setter and added to the criteria tab at run time, not by the
      /// designer.
      /// </summary>
      private ScanEditor scanEditor;
      private TabPage tabColumns;
      private Button cmdApply;
      private Button cmdCancel;
      private Button cmdOk;
      private Button cmdRun;
      private Label lblDate;
      private Panel panelDate;
      private DateTimePicker scanDate;
      private RadioButton radioLatestDate;
      private RadioButton radioSpecifiedDate;
      private ComboBox cmbSortColumn;
      private Panel panel1;
      private RadioButton radioSortAsc;
      private RadioButton radioSortDesc;
      private CheckBox chkLimit;
      private NumericUpDown numLimit;
      private Label label2;
      private GroupBox grpSorting;
      private Label lblSort;
      private GroupBox grpData;
      private Label lblBarsToLoad;
      private Panel panel2;
      private NumericUpDown numBarsManual;
      private Label lblBars;
      private RadioButton radioBarsManual;
      private RadioButton radioBarsAuto;
      private Label lblPeriod;
      private ComboBox cmbPeriod;
      private CheckBox chkIncludeCurrentPeriod;
      private TabPage tabScanData;
      private Label label1;
      private TreeView symbolTree;
      private ListView symbolList;
      private Button cmdRemoveSymbols;
      private Button cmdAddSymbols;
      private Label label6;
      private Label lblSecuritiesCount;
      private FontDialog fontDialog;
      private ComboItem comboItem1;
      private ComboItem comboItem2;
      private ComboItem comboItem3;
      private ComboItem comboItem4;
      private GroupBox grpDefaults;
      private Button cmdRestoreDefaults;
      private Label lblDefaults;
      private LinkLabel linkDefaultGroupsHelp;
      private CheckBox chkRollingPeriod;
      private Button cmdViewScript;
      private CheckBox chkLive;
      private Label label4;
      private Panel panel3;
      private Label label7;
      private Label label8;
      private TextBox txtASXTime;
      private TextBox txtLocalTime;
      private Label label9;
      private Label label10;
      private Label label11;
      private Label lbScanCriteria;
      private ImageList treeIcons;
      private ImageList barImages;
      private NotesEditor notesEditor;



      #endregion

   }
}
