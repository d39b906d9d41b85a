/*
 * Shows the application's preferences in a tabbed modal dialog and lets the user edit them. The
 * caller must set AppRoot before the form loads: OnLoad reorders the tab pages and calls UpdateUI,
 * which copies the static Preferences values, a few config entries and the current data source
 * into the controls, and throws if AppRoot is missing. Most controls send their change events to
 * PropertyChanged, which sets one shared _changed flag. When OK is pressed, ValidateForm and
 * ApplyChanges run only if that flag is set, and the main window is notified if a data-affecting
 * setting moved. The Files tab is built at run time as a scrolling list of read-only paths; the
 * database and MetaStock rows add a Change link that copies data files to a new folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelbeNix.BullScript;
using BelbeNix.BullScan;
using BelbeNix.Charts;
using BelbeNix.Controls;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.MetaStock;
using BelbeNix.DataManager;
using BelbeNix.Common;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Modal preferences dialog whose edits are written back to the static Preferences class.
    /// AppRoot must be assigned before it is shown.
    /// </summary>
    public class FormPreferences : Form
    {
        /// <summary>
        /// Set by PropertyChanged and never cleared. cmdOk_Click skips validation and saving
        /// entirely while it is false.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// Cached from the "Chart.HasLivePoint" detail in UpdateUI. ApplyChanges reads and writes
        /// the three subscription settings only when it is true, which matches the checkboxes being
        /// disabled otherwise.
        /// </summary>
        private bool _hasLivePoint;
        /// <summary>
        /// Backing field for AppRoot. UpdateUI, ApplyChanges, the template toolbar dialog and the
        /// refresh buttons all dereference it.
        /// </summary>
        private AppRoot _appRoot;
        private Button cmdOk;
        private Button cmdCancel;
        private TabControl tabControl;
        private TabPage tabPageGeneral;
        private TabPage tabPageData;
        private HorzRule horzRule1;
        private Label label3;
        private CheckBox chkPromptSaveOnSymbol;
        private Label label2;
        private Label label1;
        private Label label5;
        private HorzRule horzRule3;
        private CheckBox chkRememberWorkspace;
        private TabPage tabPageIndicators;
        private Label label6;
        private HorzRule horzRule4;
        private CheckBox chkIndOpenInNewPane;
        private Panel panelIndAddNewPane;
        private RadioButton radioIndNewPaneAtTop;
        private RadioButton radioNewPaneAtBottom;
        private Label label7;
        private TabPage tabPageTime;
        private Label label10;
        private HorzRule horzRule6;
        private CheckBox chkShowTicks;
        private CheckBox chkScrollToEnd;
        private TabPage tabPageTemplates;
        private Label label12;
        private HorzRule horzRule7;
        
        private CheckBox chkTemplatePreservePeriod;
        private Button cmdDeleteDefaultTemplate;
        private CheckBox chkTemplatePreserveWindowSize;
        private CheckBox chkRememberToolbarLayout;
        private Label label4;
        private Panel panel1;
        private RadioButton radioRibbonNewPaneAtBottom;
        private RadioButton radioRibbonNewPaneAtTop;
        private NumericUpDown numRecentFiles;
        private NumericUpDown numRecentSymbols;
        private NumericUpDown numShowTicks;
        private CheckBox chkDeleteZeroVolumeTicks;
        private ComboBox cmbDataSource;
        private Panel panelBelbeNix;
        private CheckBox chkDownloadOnStartup;
        private Label label9;
        private CheckBox chkSubscribeInterday;
        private CheckBox chkSubscribeDaily;
        private CheckBox chkSubscribeIntraday;
        private HorzRule horzRule5;
        private Label label8;
        private Button cmdConnectionDetails;
        private Label lblBars;
        private Button cmdClearCache;
        private Panel panelMetaStock;
        private Button cmdMSBrowse;
        private TextBox txtMetaStockFolder;
        private Label label13;
        private TabPage tabPageScan;
        private Label label11;
        private HorzRule horzRule2;
        private CheckBox chkScanAsAtLine;
        private ColorBox colorScanAsAtLine;
        private Label label15;
        private CheckBox chkScanUseTemplate;
        private CheckBox chkScanUsePeriod;
        private CheckBox chkScanAddIndicators;
        private Label label16;
        private HorzRule horzRule8;
        private FontDialog fontDialog;
        private Button cmdBullScriptFont;
        private CheckBox chkAdjustData;
        private CheckBox chkSymbolChanges;
        private CheckBox chkIntelliCharts;
        private Button cmdTemplateToolbar;
        private TextBox txtSnapshotWarning;
        private Label label17;
        private CheckBox chkSnapshotWarning;
        private CheckBox chkClearStudiesPeriod;
        private Label label18;
        private HorzRule horzRule9;
        private CheckBox chkIgnoreOutOfDateData;
        private System.ComponentModel.IContainer components;
        private TabPage tabPageIntelliCharts;
        private CheckBox chkDifferentTools;
        private Label label14;
        private HorzRule horzRule10;
        private TabPage tabFiles;
        private Panel locationPanel;
        private Label label19;
        private HorzRule horzRule11;
        private Button btBackup;
        private Button btRestore;
        private CheckBox chkPromptSaveOnWorkspace;
        private CheckBox chkShowChartTooltip;
        private CheckBox chkShowErrorSymbolMessage;
        private CheckBox chkAutoExport;
        private CheckBox chkTimeAxisSettings;
        private Label label20;
        private TextBox ribbonHeightTxb;
        private CheckBox fixedRibbonPaneHeightChk;
        private Button refreshBtn;
        private Button indRefreshBtn;
        private TextBox textEmail;
        private Label labelEmail;
        private CheckBox chkShowHUD;
        private ImageList imageList1;
        /// <summary>
        /// Bottom edge, in locationPanel coordinates, of the last text box that AddControl placed.
        /// Zero means no row has been added yet.
        /// </summary>
        private int previousYPosition = 0;
        /// <summary>
        /// Read-only path boxes created by AddControl, each tagged with its label text. The Change
        /// handler finds a box in this list by that tag and updates it after a move.
        /// </summary>
        private List<TextBox> locationTextBxList = new List<TextBox>();

        public FormPreferences()
        {
            // The designer sets up the controls first, so the icon, title and theme below are
            // applied to controls that already exist.
            InitializeComponent();
            Icon = Preferences.AppIcon;
            Text = Preferences.AppName + " Preferences";
            // The theme is applied after the designer has created every control, so the tab pages
            // and panels are styled too.
            BelbeNix.Controls.Themes.ApplyThemes(this);
            // When no email is stored, the email field is hidden. UpdateUI still fills it (with
            // the empty value) and ApplyChanges still saves it, so hiding it does not skip those
            // steps.
            if (BelbeNix.Common.BCConfig.getValue("email").Length == 0)
            {
                labelEmail.Visible = false;
                textEmail.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.textEmail = new System.Windows.Forms.TextBox();
            this.labelEmail = new System.Windows.Forms.Label();
            this.chkShowErrorSymbolMessage = new System.Windows.Forms.CheckBox();
            this.chkShowChartTooltip = new System.Windows.Forms.CheckBox();
            this.chkPromptSaveOnWorkspace = new System.Windows.Forms.CheckBox();
            this.chkDeleteZeroVolumeTicks = new System.Windows.Forms.CheckBox();
            this.numRecentSymbols = new System.Windows.Forms.NumericUpDown();
            this.numRecentFiles = new System.Windows.Forms.NumericUpDown();
            this.chkRememberToolbarLayout = new System.Windows.Forms.CheckBox();
            this.chkRememberWorkspace = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkPromptSaveOnSymbol = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tabFiles = new System.Windows.Forms.TabPage();
            this.locationPanel = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.tabPageTime = new System.Windows.Forms.TabPage();
            this.chkClearStudiesPeriod = new System.Windows.Forms.CheckBox();
            this.numShowTicks = new System.Windows.Forms.NumericUpDown();
            this.chkScrollToEnd = new System.Windows.Forms.CheckBox();
            this.lblBars = new System.Windows.Forms.Label();
            this.chkShowTicks = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tabPageTemplates = new System.Windows.Forms.TabPage();
            this.cmdTemplateToolbar = new System.Windows.Forms.Button();
            this.chkTemplatePreserveWindowSize = new System.Windows.Forms.CheckBox();
            this.cmdDeleteDefaultTemplate = new System.Windows.Forms.Button();
            this.chkTemplatePreservePeriod = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tabPageData = new System.Windows.Forms.TabPage();
            this.cmbDataSource = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panelBelbeNix = new System.Windows.Forms.Panel();
            this.chkSymbolChanges = new System.Windows.Forms.CheckBox();
            this.chkAdjustData = new System.Windows.Forms.CheckBox();
            this.cmdClearCache = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.chkSubscribeInterday = new System.Windows.Forms.CheckBox();
            this.chkSubscribeDaily = new System.Windows.Forms.CheckBox();
            this.chkSubscribeIntraday = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cmdConnectionDetails = new System.Windows.Forms.Button();
            this.chkDownloadOnStartup = new System.Windows.Forms.CheckBox();
            this.panelMetaStock = new System.Windows.Forms.Panel();
            this.cmdMSBrowse = new System.Windows.Forms.Button();
            this.txtMetaStockFolder = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tabPageIndicators = new System.Windows.Forms.TabPage();
            this.indRefreshBtn = new System.Windows.Forms.Button();
            this.label20 = new System.Windows.Forms.Label();
            this.ribbonHeightTxb = new System.Windows.Forms.TextBox();
            this.fixedRibbonPaneHeightChk = new System.Windows.Forms.CheckBox();
            this.cmdBullScriptFont = new System.Windows.Forms.Button();
            this.label16 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioRibbonNewPaneAtBottom = new System.Windows.Forms.RadioButton();
            this.radioRibbonNewPaneAtTop = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.panelIndAddNewPane = new System.Windows.Forms.Panel();
            this.radioNewPaneAtBottom = new System.Windows.Forms.RadioButton();
            this.radioIndNewPaneAtTop = new System.Windows.Forms.RadioButton();
            this.chkIndOpenInNewPane = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tabPageScan = new System.Windows.Forms.TabPage();
            this.refreshBtn = new System.Windows.Forms.Button();
            this.chkAutoExport = new System.Windows.Forms.CheckBox();
            this.chkIgnoreOutOfDateData = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.txtSnapshotWarning = new System.Windows.Forms.TextBox();
            this.chkSnapshotWarning = new System.Windows.Forms.CheckBox();
            this.chkScanAddIndicators = new System.Windows.Forms.CheckBox();
            this.chkScanUsePeriod = new System.Windows.Forms.CheckBox();
            this.chkScanUseTemplate = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.chkScanAsAtLine = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.tabPageIntelliCharts = new System.Windows.Forms.TabPage();
            this.chkTimeAxisSettings = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.chkDifferentTools = new System.Windows.Forms.CheckBox();
            this.chkIntelliCharts = new System.Windows.Forms.CheckBox();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btBackup = new System.Windows.Forms.Button();
            this.btRestore = new System.Windows.Forms.Button();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.horzRule11 = new BelbeNix.Controls.HorzRule();
            this.horzRule6 = new BelbeNix.Controls.HorzRule();
            this.horzRule7 = new BelbeNix.Controls.HorzRule();
            this.horzRule3 = new BelbeNix.Controls.HorzRule();
            this.horzRule5 = new BelbeNix.Controls.HorzRule();
            this.horzRule8 = new BelbeNix.Controls.HorzRule();
            this.horzRule4 = new BelbeNix.Controls.HorzRule();
            this.horzRule9 = new BelbeNix.Controls.HorzRule();
            this.colorScanAsAtLine = new BelbeNix.Controls.ColorBox();
            this.horzRule2 = new BelbeNix.Controls.HorzRule();
            this.horzRule10 = new BelbeNix.Controls.HorzRule();
            this.chkShowHUD = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentSymbols)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentFiles)).BeginInit();
            this.tabFiles.SuspendLayout();
            this.tabPageTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numShowTicks)).BeginInit();
            this.tabPageTemplates.SuspendLayout();
            this.tabPageData.SuspendLayout();
            this.panelBelbeNix.SuspendLayout();
            this.panelMetaStock.SuspendLayout();
            this.tabPageIndicators.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelIndAddNewPane.SuspendLayout();
            this.tabPageScan.SuspendLayout();
            this.tabPageIntelliCharts.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(347, 402);
            this.cmdOk.Margin = new System.Windows.Forms.Padding(4);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(107, 30);
            this.cmdOk.TabIndex = 1;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(464, 402);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(4);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(107, 30);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageGeneral);
            this.tabControl.Controls.Add(this.tabFiles);
            this.tabControl.Controls.Add(this.tabPageTime);
            this.tabControl.Controls.Add(this.tabPageTemplates);
            this.tabControl.Controls.Add(this.tabPageData);
            this.tabControl.Controls.Add(this.tabPageIndicators);
            this.tabControl.Controls.Add(this.tabPageScan);
            this.tabControl.Controls.Add(this.tabPageIntelliCharts);
            this.tabControl.Location = new System.Drawing.Point(11, 10);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(560, 383);
            this.tabControl.TabIndex = 7;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.chkShowHUD);
            this.tabPageGeneral.Controls.Add(this.textEmail);
            this.tabPageGeneral.Controls.Add(this.labelEmail);
            this.tabPageGeneral.Controls.Add(this.chkShowErrorSymbolMessage);
            this.tabPageGeneral.Controls.Add(this.chkShowChartTooltip);
            this.tabPageGeneral.Controls.Add(this.chkPromptSaveOnWorkspace);
            this.tabPageGeneral.Controls.Add(this.chkDeleteZeroVolumeTicks);
            this.tabPageGeneral.Controls.Add(this.numRecentSymbols);
            this.tabPageGeneral.Controls.Add(this.numRecentFiles);
            this.tabPageGeneral.Controls.Add(this.chkRememberToolbarLayout);
            this.tabPageGeneral.Controls.Add(this.chkRememberWorkspace);
            this.tabPageGeneral.Controls.Add(this.label2);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.chkPromptSaveOnSymbol);
            this.tabPageGeneral.Controls.Add(this.label3);
            this.tabPageGeneral.Controls.Add(this.horzRule1);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 25);
            this.tabPageGeneral.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Size = new System.Drawing.Size(552, 354);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            // 
            // textEmail
            // 
            this.textEmail.Location = new System.Drawing.Point(321, 283);
            this.textEmail.Margin = new System.Windows.Forms.Padding(4);
            this.textEmail.Name = "textEmail";
            this.textEmail.Size = new System.Drawing.Size(231, 22);
            this.textEmail.TabIndex = 29;
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new System.Drawing.Point(329, 255);
            this.labelEmail.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(106, 17);
            this.labelEmail.TabIndex = 28;
            this.labelEmail.Text = "Email Address: ";
            // 
            // chkShowErrorSymbolMessage
            // 
            this.chkShowErrorSymbolMessage.Checked = true;
            this.chkShowErrorSymbolMessage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowErrorSymbolMessage.Location = new System.Drawing.Point(32, 223);
            this.chkShowErrorSymbolMessage.Margin = new System.Windows.Forms.Padding(4);
            this.chkShowErrorSymbolMessage.Name = "chkShowErrorSymbolMessage";
            this.chkShowErrorSymbolMessage.Size = new System.Drawing.Size(400, 22);
            this.chkShowErrorSymbolMessage.TabIndex = 27;
            this.chkShowErrorSymbolMessage.Text = "Show error when typing in wrong code";
            // 
            // chkShowChartTooltip
            // 
            this.chkShowChartTooltip.Location = new System.Drawing.Point(32, 197);
            this.chkShowChartTooltip.Margin = new System.Windows.Forms.Padding(4);
            this.chkShowChartTooltip.Name = "chkShowChartTooltip";
            this.chkShowChartTooltip.Size = new System.Drawing.Size(400, 22);
            this.chkShowChartTooltip.TabIndex = 26;
            this.chkShowChartTooltip.Text = "Show chart tooltips when moving mouse over it";
            this.chkShowChartTooltip.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkPromptSaveOnWorkspace
            // 
            this.chkPromptSaveOnWorkspace.Location = new System.Drawing.Point(32, 105);
            this.chkPromptSaveOnWorkspace.Margin = new System.Windows.Forms.Padding(4);
            this.chkPromptSaveOnWorkspace.Name = "chkPromptSaveOnWorkspace";
            this.chkPromptSaveOnWorkspace.Size = new System.Drawing.Size(471, 22);
            this.chkPromptSaveOnWorkspace.TabIndex = 25;
            this.chkPromptSaveOnWorkspace.Text = "Prompt to save changes to workspace before changing workspace";
            this.chkPromptSaveOnWorkspace.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkDeleteZeroVolumeTicks
            // 
            this.chkDeleteZeroVolumeTicks.Location = new System.Drawing.Point(32, 166);
            this.chkDeleteZeroVolumeTicks.Margin = new System.Windows.Forms.Padding(4);
            this.chkDeleteZeroVolumeTicks.Name = "chkDeleteZeroVolumeTicks";
            this.chkDeleteZeroVolumeTicks.Size = new System.Drawing.Size(288, 22);
            this.chkDeleteZeroVolumeTicks.TabIndex = 24;
            this.chkDeleteZeroVolumeTicks.Text = "Remove zero-volume bars from charts";
            this.chkDeleteZeroVolumeTicks.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // numRecentSymbols
            // 
            this.numRecentSymbols.Location = new System.Drawing.Point(220, 313);
            this.numRecentSymbols.Margin = new System.Windows.Forms.Padding(4);
            this.numRecentSymbols.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numRecentSymbols.Name = "numRecentSymbols";
            this.numRecentSymbols.Size = new System.Drawing.Size(64, 22);
            this.numRecentSymbols.TabIndex = 23;
            this.numRecentSymbols.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.numRecentSymbols.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // numRecentFiles
            // 
            this.numRecentFiles.Location = new System.Drawing.Point(220, 281);
            this.numRecentFiles.Margin = new System.Windows.Forms.Padding(4);
            this.numRecentFiles.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numRecentFiles.Name = "numRecentFiles";
            this.numRecentFiles.Size = new System.Drawing.Size(64, 22);
            this.numRecentFiles.TabIndex = 22;
            this.numRecentFiles.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.numRecentFiles.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkRememberToolbarLayout
            // 
            this.chkRememberToolbarLayout.Location = new System.Drawing.Point(32, 135);
            this.chkRememberToolbarLayout.Margin = new System.Windows.Forms.Padding(4);
            this.chkRememberToolbarLayout.Name = "chkRememberToolbarLayout";
            this.chkRememberToolbarLayout.Size = new System.Drawing.Size(395, 22);
            this.chkRememberToolbarLayout.TabIndex = 21;
            this.chkRememberToolbarLayout.Text = "Remember menu/toolbar layout and customizations";
            this.chkRememberToolbarLayout.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkRememberWorkspace
            // 
            this.chkRememberWorkspace.Checked = true;
            this.chkRememberWorkspace.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRememberWorkspace.Location = new System.Drawing.Point(32, 76);
            this.chkRememberWorkspace.Margin = new System.Windows.Forms.Padding(4);
            this.chkRememberWorkspace.Name = "chkRememberWorkspace";
            this.chkRememberWorkspace.Size = new System.Drawing.Size(276, 20);
            this.chkRememberWorkspace.TabIndex = 18;
            this.chkRememberWorkspace.Text = "Remember last session";
            this.chkRememberWorkspace.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 313);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(192, 20);
            this.label2.TabIndex = 15;
            this.label2.Text = "Number of recent symbols:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(32, 285);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 20);
            this.label1.TabIndex = 14;
            this.label1.Text = "Number of recent files:";
            // 
            // chkPromptSaveOnSymbol
            // 
            this.chkPromptSaveOnSymbol.Location = new System.Drawing.Point(32, 46);
            this.chkPromptSaveOnSymbol.Margin = new System.Windows.Forms.Padding(4);
            this.chkPromptSaveOnSymbol.Name = "chkPromptSaveOnSymbol";
            this.chkPromptSaveOnSymbol.Size = new System.Drawing.Size(299, 22);
            this.chkPromptSaveOnSymbol.TabIndex = 11;
            this.chkPromptSaveOnSymbol.Text = "Prompt to save before changing symbol";
            this.chkPromptSaveOnSymbol.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(11, 20);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 20);
            this.label3.TabIndex = 9;
            this.label3.Text = "General";
            // 
            // tabFiles
            // 
            this.tabFiles.Controls.Add(this.locationPanel);
            this.tabFiles.Controls.Add(this.label19);
            this.tabFiles.Controls.Add(this.horzRule11);
            this.tabFiles.Location = new System.Drawing.Point(4, 25);
            this.tabFiles.Margin = new System.Windows.Forms.Padding(4);
            this.tabFiles.Name = "tabFiles";
            this.tabFiles.Size = new System.Drawing.Size(552, 354);
            this.tabFiles.TabIndex = 7;
            this.tabFiles.Text = "Files";
            // 
            // locationPanel
            // 
            this.locationPanel.AutoScroll = true;
            this.locationPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.locationPanel.Location = new System.Drawing.Point(5, 46);
            this.locationPanel.Margin = new System.Windows.Forms.Padding(4);
            this.locationPanel.Name = "locationPanel";
            this.locationPanel.Size = new System.Drawing.Size(521, 288);
            this.locationPanel.TabIndex = 12;
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(3, 20);
            this.label19.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label19.Name = "label19";
            this.label19.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label19.Size = new System.Drawing.Size(96, 20);
            this.label19.TabIndex = 11;
            this.label19.Text = "File Location";
            // 
            // tabPageTime
            // 
            this.tabPageTime.Controls.Add(this.chkClearStudiesPeriod);
            this.tabPageTime.Controls.Add(this.numShowTicks);
            this.tabPageTime.Controls.Add(this.chkScrollToEnd);
            this.tabPageTime.Controls.Add(this.lblBars);
            this.tabPageTime.Controls.Add(this.chkShowTicks);
            this.tabPageTime.Controls.Add(this.label10);
            this.tabPageTime.Controls.Add(this.horzRule6);
            this.tabPageTime.Location = new System.Drawing.Point(4, 25);
            this.tabPageTime.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageTime.Name = "tabPageTime";
            this.tabPageTime.Size = new System.Drawing.Size(552, 354);
            this.tabPageTime.TabIndex = 3;
            this.tabPageTime.Text = "Time";
            // 
            // chkClearStudiesPeriod
            // 
            this.chkClearStudiesPeriod.Location = new System.Drawing.Point(32, 108);
            this.chkClearStudiesPeriod.Margin = new System.Windows.Forms.Padding(4);
            this.chkClearStudiesPeriod.Name = "chkClearStudiesPeriod";
            this.chkClearStudiesPeriod.Size = new System.Drawing.Size(341, 20);
            this.chkClearStudiesPeriod.TabIndex = 20;
            this.chkClearStudiesPeriod.Text = "Clear line studies when changing period";
            this.chkClearStudiesPeriod.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // numShowTicks
            // 
            this.numShowTicks.Location = new System.Drawing.Point(264, 49);
            this.numShowTicks.Margin = new System.Windows.Forms.Padding(4);
            this.numShowTicks.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numShowTicks.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numShowTicks.Name = "numShowTicks";
            this.numShowTicks.Size = new System.Drawing.Size(67, 22);
            this.numShowTicks.TabIndex = 16;
            this.numShowTicks.Value = new decimal(new int[] {
            150,
            0,
            0,
            0});
            // 
            // chkScrollToEnd
            // 
            this.chkScrollToEnd.Location = new System.Drawing.Point(32, 79);
            this.chkScrollToEnd.Margin = new System.Windows.Forms.Padding(4);
            this.chkScrollToEnd.Name = "chkScrollToEnd";
            this.chkScrollToEnd.Size = new System.Drawing.Size(395, 20);
            this.chkScrollToEnd.TabIndex = 15;
            this.chkScrollToEnd.Text = "Scroll to the current time after opening a saved chart";
            this.chkScrollToEnd.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblBars
            // 
            this.lblBars.Location = new System.Drawing.Point(331, 50);
            this.lblBars.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBars.Name = "lblBars";
            this.lblBars.Size = new System.Drawing.Size(64, 20);
            this.lblBars.TabIndex = 14;
            this.lblBars.Text = "bars";
            // 
            // chkShowTicks
            // 
            this.chkShowTicks.Location = new System.Drawing.Point(32, 49);
            this.chkShowTicks.Margin = new System.Windows.Forms.Padding(4);
            this.chkShowTicks.Name = "chkShowTicks";
            this.chkShowTicks.Size = new System.Drawing.Size(245, 20);
            this.chkShowTicks.TabIndex = 12;
            this.chkShowTicks.Text = "Adjust data range on screen to ";
            this.chkShowTicks.CheckedChanged += new System.EventHandler(this.chkShowTicks_CheckedChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(11, 20);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(43, 20);
            this.label10.TabIndex = 11;
            this.label10.Text = "Time";
            // 
            // tabPageTemplates
            // 
            this.tabPageTemplates.Controls.Add(this.cmdTemplateToolbar);
            this.tabPageTemplates.Controls.Add(this.chkTemplatePreserveWindowSize);
            this.tabPageTemplates.Controls.Add(this.cmdDeleteDefaultTemplate);
            this.tabPageTemplates.Controls.Add(this.chkTemplatePreservePeriod);
            this.tabPageTemplates.Controls.Add(this.label12);
            this.tabPageTemplates.Controls.Add(this.horzRule7);
            this.tabPageTemplates.Location = new System.Drawing.Point(4, 25);
            this.tabPageTemplates.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageTemplates.Name = "tabPageTemplates";
            this.tabPageTemplates.Size = new System.Drawing.Size(552, 354);
            this.tabPageTemplates.TabIndex = 4;
            this.tabPageTemplates.Text = "Templates";
            // 
            // cmdTemplateToolbar
            // 
            this.cmdTemplateToolbar.Location = new System.Drawing.Point(21, 126);
            this.cmdTemplateToolbar.Margin = new System.Windows.Forms.Padding(4);
            this.cmdTemplateToolbar.Name = "cmdTemplateToolbar";
            this.cmdTemplateToolbar.Size = new System.Drawing.Size(192, 30);
            this.cmdTemplateToolbar.TabIndex = 20;
            this.cmdTemplateToolbar.Text = "Edit Template Toolbar";
            this.cmdTemplateToolbar.Click += new System.EventHandler(this.cmdTemplateToolbar_Click);
            // 
            // chkTemplatePreserveWindowSize
            // 
            this.chkTemplatePreserveWindowSize.Location = new System.Drawing.Point(32, 79);
            this.chkTemplatePreserveWindowSize.Margin = new System.Windows.Forms.Padding(4);
            this.chkTemplatePreserveWindowSize.Name = "chkTemplatePreserveWindowSize";
            this.chkTemplatePreserveWindowSize.Size = new System.Drawing.Size(437, 20);
            this.chkTemplatePreserveWindowSize.TabIndex = 18;
            this.chkTemplatePreserveWindowSize.Text = "When applying templates, leave the window size unchanged";
            this.chkTemplatePreserveWindowSize.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmdDeleteDefaultTemplate
            // 
            this.cmdDeleteDefaultTemplate.Location = new System.Drawing.Point(221, 126);
            this.cmdDeleteDefaultTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.cmdDeleteDefaultTemplate.Name = "cmdDeleteDefaultTemplate";
            this.cmdDeleteDefaultTemplate.Size = new System.Drawing.Size(192, 30);
            this.cmdDeleteDefaultTemplate.TabIndex = 16;
            this.cmdDeleteDefaultTemplate.Text = "Reset Default Template";
            this.cmdDeleteDefaultTemplate.Click += new System.EventHandler(this.cmdDeleteDefaultTemplate_Click);
            // 
            // chkTemplatePreservePeriod
            // 
            this.chkTemplatePreservePeriod.Location = new System.Drawing.Point(32, 49);
            this.chkTemplatePreservePeriod.Margin = new System.Windows.Forms.Padding(4);
            this.chkTemplatePreservePeriod.Name = "chkTemplatePreservePeriod";
            this.chkTemplatePreservePeriod.Size = new System.Drawing.Size(405, 20);
            this.chkTemplatePreservePeriod.TabIndex = 14;
            this.chkTemplatePreservePeriod.Text = "When applying templates, leave the period unchanged";
            this.chkTemplatePreservePeriod.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(11, 20);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(85, 20);
            this.label12.TabIndex = 13;
            this.label12.Text = "Templates";
            // 
            // tabPageData
            // 
            this.tabPageData.Controls.Add(this.cmbDataSource);
            this.tabPageData.Controls.Add(this.label5);
            this.tabPageData.Controls.Add(this.panelBelbeNix);
            this.tabPageData.Controls.Add(this.panelMetaStock);
            this.tabPageData.Controls.Add(this.horzRule3);
            this.tabPageData.Location = new System.Drawing.Point(4, 25);
            this.tabPageData.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageData.Name = "tabPageData";
            this.tabPageData.Size = new System.Drawing.Size(552, 354);
            this.tabPageData.TabIndex = 1;
            this.tabPageData.Text = "Data";
            // 
            // cmbDataSource
            // 
            this.cmbDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDataSource.Items.AddRange(new object[] {
            "CydeTo",
            "MetaStock database"});
            this.cmbDataSource.Location = new System.Drawing.Point(32, 49);
            this.cmbDataSource.Margin = new System.Windows.Forms.Padding(4);
            this.cmbDataSource.Name = "cmbDataSource";
            this.cmbDataSource.Size = new System.Drawing.Size(212, 24);
            this.cmbDataSource.TabIndex = 10;
            this.cmbDataSource.SelectedIndexChanged += new System.EventHandler(this.cmbDataSource_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(11, 20);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "Data Source";
            // 
            // panelBelbeNix
            // 
            this.panelBelbeNix.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBelbeNix.Controls.Add(this.chkSymbolChanges);
            this.panelBelbeNix.Controls.Add(this.chkAdjustData);
            this.panelBelbeNix.Controls.Add(this.cmdClearCache);
            this.panelBelbeNix.Controls.Add(this.label9);
            this.panelBelbeNix.Controls.Add(this.chkSubscribeInterday);
            this.panelBelbeNix.Controls.Add(this.chkSubscribeDaily);
            this.panelBelbeNix.Controls.Add(this.chkSubscribeIntraday);
            this.panelBelbeNix.Controls.Add(this.horzRule5);
            this.panelBelbeNix.Controls.Add(this.label8);
            this.panelBelbeNix.Controls.Add(this.cmdConnectionDetails);
            this.panelBelbeNix.Controls.Add(this.chkDownloadOnStartup);
            this.panelBelbeNix.Location = new System.Drawing.Point(11, 89);
            this.panelBelbeNix.Margin = new System.Windows.Forms.Padding(4);
            this.panelBelbeNix.Name = "panelBelbeNix";
            this.panelBelbeNix.Size = new System.Drawing.Size(512, 238);
            this.panelBelbeNix.TabIndex = 11;
            // 
            // chkSymbolChanges
            // 
            this.chkSymbolChanges.Location = new System.Drawing.Point(21, 59);
            this.chkSymbolChanges.Margin = new System.Windows.Forms.Padding(4);
            this.chkSymbolChanges.Name = "chkSymbolChanges";
            this.chkSymbolChanges.Size = new System.Drawing.Size(203, 20);
            this.chkSymbolChanges.TabIndex = 19;
            this.chkSymbolChanges.Text = "Handle symbol changes";
            this.chkSymbolChanges.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkAdjustData
            // 
            this.chkAdjustData.Location = new System.Drawing.Point(21, 30);
            this.chkAdjustData.Margin = new System.Windows.Forms.Padding(4);
            this.chkAdjustData.Name = "chkAdjustData";
            this.chkAdjustData.Size = new System.Drawing.Size(181, 20);
            this.chkAdjustData.TabIndex = 18;
            this.chkAdjustData.Text = "Use adjusted data";
            this.chkAdjustData.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmdClearCache
            // 
            this.cmdClearCache.Location = new System.Drawing.Point(341, 39);
            this.cmdClearCache.Margin = new System.Windows.Forms.Padding(4);
            this.cmdClearCache.Name = "cmdClearCache";
            this.cmdClearCache.Size = new System.Drawing.Size(149, 30);
            this.cmdClearCache.TabIndex = 17;
            this.cmdClearCache.Text = "Clear Cache";
            this.cmdClearCache.Click += new System.EventHandler(this.cmdClearCache_Click);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(171, 118);
            this.label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(309, 49);
            this.label9.TabIndex = 16;
            this.label9.Text = "This causes the last tick to be updated dynamically. You must be on a dynamic plan" +
    ".";
            // 
            // chkSubscribeInterday
            // 
            this.chkSubscribeInterday.Location = new System.Drawing.Point(21, 177);
            this.chkSubscribeInterday.Margin = new System.Windows.Forms.Padding(4);
            this.chkSubscribeInterday.Name = "chkSubscribeInterday";
            this.chkSubscribeInterday.Size = new System.Drawing.Size(224, 20);
            this.chkSubscribeInterday.TabIndex = 15;
            this.chkSubscribeInterday.Text = "Multiday charts (Weekly, etc)";
            this.chkSubscribeInterday.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSubscribeDaily
            // 
            this.chkSubscribeDaily.Location = new System.Drawing.Point(21, 148);
            this.chkSubscribeDaily.Margin = new System.Windows.Forms.Padding(4);
            this.chkSubscribeDaily.Name = "chkSubscribeDaily";
            this.chkSubscribeDaily.Size = new System.Drawing.Size(117, 20);
            this.chkSubscribeDaily.TabIndex = 14;
            this.chkSubscribeDaily.Text = "Daily charts";
            this.chkSubscribeDaily.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSubscribeIntraday
            // 
            this.chkSubscribeIntraday.Location = new System.Drawing.Point(21, 118);
            this.chkSubscribeIntraday.Margin = new System.Windows.Forms.Padding(4);
            this.chkSubscribeIntraday.Name = "chkSubscribeIntraday";
            this.chkSubscribeIntraday.Size = new System.Drawing.Size(128, 20);
            this.chkSubscribeIntraday.TabIndex = 13;
            this.chkSubscribeIntraday.Text = "Intraday charts";
            this.chkSubscribeIntraday.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(0, 89);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(117, 20);
            this.label8.TabIndex = 11;
            this.label8.Text = "Dynamic update";
            // 
            // cmdConnectionDetails
            // 
            this.cmdConnectionDetails.Location = new System.Drawing.Point(341, 0);
            this.cmdConnectionDetails.Margin = new System.Windows.Forms.Padding(4);
            this.cmdConnectionDetails.Name = "cmdConnectionDetails";
            this.cmdConnectionDetails.Size = new System.Drawing.Size(149, 30);
            this.cmdConnectionDetails.TabIndex = 10;
            this.cmdConnectionDetails.Text = "Connection Details";
            this.cmdConnectionDetails.Click += new System.EventHandler(this.cmdConnectionDetails_Click);
            // 
            // chkDownloadOnStartup
            // 
            this.chkDownloadOnStartup.Location = new System.Drawing.Point(21, 0);
            this.chkDownloadOnStartup.Margin = new System.Windows.Forms.Padding(4);
            this.chkDownloadOnStartup.Name = "chkDownloadOnStartup";
            this.chkDownloadOnStartup.Size = new System.Drawing.Size(331, 20);
            this.chkDownloadOnStartup.TabIndex = 3;
            this.chkDownloadOnStartup.Text = "Prompt to download new data on startup";
            this.chkDownloadOnStartup.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelMetaStock
            // 
            this.panelMetaStock.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMetaStock.Controls.Add(this.cmdMSBrowse);
            this.panelMetaStock.Controls.Add(this.txtMetaStockFolder);
            this.panelMetaStock.Controls.Add(this.label13);
            this.panelMetaStock.Location = new System.Drawing.Point(11, 89);
            this.panelMetaStock.Margin = new System.Windows.Forms.Padding(4);
            this.panelMetaStock.Name = "panelMetaStock";
            this.panelMetaStock.Size = new System.Drawing.Size(512, 238);
            this.panelMetaStock.TabIndex = 13;
            // 
            // cmdMSBrowse
            // 
            this.cmdMSBrowse.Location = new System.Drawing.Point(405, 39);
            this.cmdMSBrowse.Margin = new System.Windows.Forms.Padding(4);
            this.cmdMSBrowse.Name = "cmdMSBrowse";
            this.cmdMSBrowse.Size = new System.Drawing.Size(85, 25);
            this.cmdMSBrowse.TabIndex = 2;
            this.cmdMSBrowse.Text = "Browse...";
            this.cmdMSBrowse.TextChanged += new System.EventHandler(this.cmdMSBrowse_Click);
            this.cmdMSBrowse.Click += new System.EventHandler(this.cmdMSBrowse_Click);
            // 
            // txtMetaStockFolder
            // 
            this.txtMetaStockFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMetaStockFolder.Location = new System.Drawing.Point(43, 39);
            this.txtMetaStockFolder.Margin = new System.Windows.Forms.Padding(4);
            this.txtMetaStockFolder.Name = "txtMetaStockFolder";
            this.txtMetaStockFolder.Size = new System.Drawing.Size(383, 22);
            this.txtMetaStockFolder.TabIndex = 1;
            this.txtMetaStockFolder.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(21, 20);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(288, 20);
            this.label13.TabIndex = 0;
            this.label13.Text = "MetaStock database top-level folder:";
            // 
            // tabPageIndicators
            // 
            this.tabPageIndicators.Controls.Add(this.indRefreshBtn);
            this.tabPageIndicators.Controls.Add(this.label20);
            this.tabPageIndicators.Controls.Add(this.ribbonHeightTxb);
            this.tabPageIndicators.Controls.Add(this.fixedRibbonPaneHeightChk);
            this.tabPageIndicators.Controls.Add(this.cmdBullScriptFont);
            this.tabPageIndicators.Controls.Add(this.label16);
            this.tabPageIndicators.Controls.Add(this.label4);
            this.tabPageIndicators.Controls.Add(this.panel1);
            this.tabPageIndicators.Controls.Add(this.label7);
            this.tabPageIndicators.Controls.Add(this.panelIndAddNewPane);
            this.tabPageIndicators.Controls.Add(this.chkIndOpenInNewPane);
            this.tabPageIndicators.Controls.Add(this.label6);
            this.tabPageIndicators.Controls.Add(this.horzRule8);
            this.tabPageIndicators.Controls.Add(this.horzRule4);
            this.tabPageIndicators.Location = new System.Drawing.Point(4, 25);
            this.tabPageIndicators.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageIndicators.Name = "tabPageIndicators";
            this.tabPageIndicators.Size = new System.Drawing.Size(552, 354);
            this.tabPageIndicators.TabIndex = 2;
            this.tabPageIndicators.Text = "Indicators";
            // 
            // indRefreshBtn
            // 
            this.indRefreshBtn.Location = new System.Drawing.Point(161, 272);
            this.indRefreshBtn.Margin = new System.Windows.Forms.Padding(4);
            this.indRefreshBtn.Name = "indRefreshBtn";
            this.indRefreshBtn.Size = new System.Drawing.Size(100, 28);
            this.indRefreshBtn.TabIndex = 23;
            this.indRefreshBtn.Text = "Refresh";
            this.indRefreshBtn.UseVisualStyleBackColor = true;
            this.indRefreshBtn.Click += new System.EventHandler(this.indRefreshBtn_Click);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(255, 71);
            this.label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(43, 17);
            this.label20.TabIndex = 22;
            this.label20.Text = "pixels";
            // 
            // ribbonHeightTxb
            // 
            this.ribbonHeightTxb.Location = new System.Drawing.Point(208, 69);
            this.ribbonHeightTxb.Margin = new System.Windows.Forms.Padding(4);
            this.ribbonHeightTxb.Name = "ribbonHeightTxb";
            this.ribbonHeightTxb.Size = new System.Drawing.Size(37, 22);
            this.ribbonHeightTxb.TabIndex = 21;
            // 
            // fixedRibbonPaneHeightChk
            // 
            this.fixedRibbonPaneHeightChk.AutoSize = true;
            this.fixedRibbonPaneHeightChk.Location = new System.Drawing.Point(32, 70);
            this.fixedRibbonPaneHeightChk.Margin = new System.Windows.Forms.Padding(4);
            this.fixedRibbonPaneHeightChk.Name = "fixedRibbonPaneHeightChk";
            this.fixedRibbonPaneHeightChk.Size = new System.Drawing.Size(174, 21);
            this.fixedRibbonPaneHeightChk.TabIndex = 20;
            this.fixedRibbonPaneHeightChk.Text = "Fix ribbon pane height:";
            this.fixedRibbonPaneHeightChk.UseVisualStyleBackColor = true;
            this.fixedRibbonPaneHeightChk.CheckedChanged += new System.EventHandler(this.fixedRibbonPaneHeightChk_CheckedChanged);
            // 
            // cmdBullScriptFont
            // 
            this.cmdBullScriptFont.Location = new System.Drawing.Point(32, 272);
            this.cmdBullScriptFont.Margin = new System.Windows.Forms.Padding(4);
            this.cmdBullScriptFont.Name = "cmdBullScriptFont";
            this.cmdBullScriptFont.Size = new System.Drawing.Size(107, 30);
            this.cmdBullScriptFont.TabIndex = 19;
            this.cmdBullScriptFont.Text = "Edit Font";
            this.cmdBullScriptFont.Click += new System.EventHandler(this.cmdBullScriptFont_Click);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(11, 242);
            this.label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(75, 20);
            this.label16.TabIndex = 18;
            this.label16.Text = "BullScript";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(32, 164);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(181, 20);
            this.label4.TabIndex = 16;
            this.label4.Text = "When adding new ribbons";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioRibbonNewPaneAtBottom);
            this.panel1.Controls.Add(this.radioRibbonNewPaneAtTop);
            this.panel1.Location = new System.Drawing.Point(53, 183);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(267, 39);
            this.panel1.TabIndex = 15;
            // 
            // radioRibbonNewPaneAtBottom
            // 
            this.radioRibbonNewPaneAtBottom.Location = new System.Drawing.Point(0, 20);
            this.radioRibbonNewPaneAtBottom.Margin = new System.Windows.Forms.Padding(4);
            this.radioRibbonNewPaneAtBottom.Name = "radioRibbonNewPaneAtBottom";
            this.radioRibbonNewPaneAtBottom.Size = new System.Drawing.Size(256, 20);
            this.radioRibbonNewPaneAtBottom.TabIndex = 1;
            this.radioRibbonNewPaneAtBottom.Text = "Add new ribbon to bottom of chart";
            this.radioRibbonNewPaneAtBottom.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioRibbonNewPaneAtTop
            // 
            this.radioRibbonNewPaneAtTop.Location = new System.Drawing.Point(0, 0);
            this.radioRibbonNewPaneAtTop.Margin = new System.Windows.Forms.Padding(4);
            this.radioRibbonNewPaneAtTop.Name = "radioRibbonNewPaneAtTop";
            this.radioRibbonNewPaneAtTop.Size = new System.Drawing.Size(256, 20);
            this.radioRibbonNewPaneAtTop.TabIndex = 0;
            this.radioRibbonNewPaneAtTop.Text = "Add new ribbon to top of chart";
            this.radioRibbonNewPaneAtTop.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(32, 95);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(181, 20);
            this.label7.TabIndex = 14;
            this.label7.Text = "When adding new panes";
            // 
            // panelIndAddNewPane
            // 
            this.panelIndAddNewPane.Controls.Add(this.radioNewPaneAtBottom);
            this.panelIndAddNewPane.Controls.Add(this.radioIndNewPaneAtTop);
            this.panelIndAddNewPane.Location = new System.Drawing.Point(53, 114);
            this.panelIndAddNewPane.Margin = new System.Windows.Forms.Padding(4);
            this.panelIndAddNewPane.Name = "panelIndAddNewPane";
            this.panelIndAddNewPane.Size = new System.Drawing.Size(267, 39);
            this.panelIndAddNewPane.TabIndex = 13;
            // 
            // radioNewPaneAtBottom
            // 
            this.radioNewPaneAtBottom.Location = new System.Drawing.Point(0, 20);
            this.radioNewPaneAtBottom.Margin = new System.Windows.Forms.Padding(4);
            this.radioNewPaneAtBottom.Name = "radioNewPaneAtBottom";
            this.radioNewPaneAtBottom.Size = new System.Drawing.Size(256, 20);
            this.radioNewPaneAtBottom.TabIndex = 1;
            this.radioNewPaneAtBottom.Text = "Add new pane to bottom of chart";
            this.radioNewPaneAtBottom.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioIndNewPaneAtTop
            // 
            this.radioIndNewPaneAtTop.Location = new System.Drawing.Point(0, 0);
            this.radioIndNewPaneAtTop.Margin = new System.Windows.Forms.Padding(4);
            this.radioIndNewPaneAtTop.Name = "radioIndNewPaneAtTop";
            this.radioIndNewPaneAtTop.Size = new System.Drawing.Size(224, 20);
            this.radioIndNewPaneAtTop.TabIndex = 0;
            this.radioIndNewPaneAtTop.Text = "Add new pane to top of chart";
            this.radioIndNewPaneAtTop.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkIndOpenInNewPane
            // 
            this.chkIndOpenInNewPane.Location = new System.Drawing.Point(32, 46);
            this.chkIndOpenInNewPane.Margin = new System.Windows.Forms.Padding(4);
            this.chkIndOpenInNewPane.Name = "chkIndOpenInNewPane";
            this.chkIndOpenInNewPane.Size = new System.Drawing.Size(384, 20);
            this.chkIndOpenInNewPane.TabIndex = 12;
            this.chkIndOpenInNewPane.Text = "View indicators in a new pane (where applicable)";
            this.chkIndOpenInNewPane.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(11, 20);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(85, 20);
            this.label6.TabIndex = 11;
            this.label6.Text = "Placement";
            // 
            // tabPageScan
            // 
            this.tabPageScan.Controls.Add(this.refreshBtn);
            this.tabPageScan.Controls.Add(this.chkAutoExport);
            this.tabPageScan.Controls.Add(this.chkIgnoreOutOfDateData);
            this.tabPageScan.Controls.Add(this.label18);
            this.tabPageScan.Controls.Add(this.label17);
            this.tabPageScan.Controls.Add(this.txtSnapshotWarning);
            this.tabPageScan.Controls.Add(this.chkSnapshotWarning);
            this.tabPageScan.Controls.Add(this.chkScanAddIndicators);
            this.tabPageScan.Controls.Add(this.chkScanUsePeriod);
            this.tabPageScan.Controls.Add(this.chkScanUseTemplate);
            this.tabPageScan.Controls.Add(this.label15);
            this.tabPageScan.Controls.Add(this.chkScanAsAtLine);
            this.tabPageScan.Controls.Add(this.label11);
            this.tabPageScan.Controls.Add(this.horzRule9);
            this.tabPageScan.Controls.Add(this.colorScanAsAtLine);
            this.tabPageScan.Controls.Add(this.horzRule2);
            this.tabPageScan.Location = new System.Drawing.Point(4, 25);
            this.tabPageScan.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageScan.Name = "tabPageScan";
            this.tabPageScan.Size = new System.Drawing.Size(552, 354);
            this.tabPageScan.TabIndex = 5;
            this.tabPageScan.Text = "Scan";
            // 
            // refreshBtn
            // 
            this.refreshBtn.Location = new System.Drawing.Point(423, 294);
            this.refreshBtn.Margin = new System.Windows.Forms.Padding(4);
            this.refreshBtn.Name = "refreshBtn";
            this.refreshBtn.Size = new System.Drawing.Size(100, 28);
            this.refreshBtn.TabIndex = 30;
            this.refreshBtn.Text = "Refresh";
            this.refreshBtn.UseVisualStyleBackColor = true;
            this.refreshBtn.Click += new System.EventHandler(this.refreshBtn_Click);
            // 
            // chkAutoExport
            // 
            this.chkAutoExport.AutoSize = true;
            this.chkAutoExport.Location = new System.Drawing.Point(32, 294);
            this.chkAutoExport.Margin = new System.Windows.Forms.Padding(4);
            this.chkAutoExport.Name = "chkAutoExport";
            this.chkAutoExport.Size = new System.Drawing.Size(229, 21);
            this.chkAutoExport.TabIndex = 29;
            this.chkAutoExport.Text = "Export scan result automatically";
            this.chkAutoExport.UseVisualStyleBackColor = true;
            this.chkAutoExport.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkIgnoreOutOfDateData
            // 
            this.chkIgnoreOutOfDateData.Location = new System.Drawing.Point(32, 236);
            this.chkIgnoreOutOfDateData.Margin = new System.Windows.Forms.Padding(4);
            this.chkIgnoreOutOfDateData.Name = "chkIgnoreOutOfDateData";
            this.chkIgnoreOutOfDateData.Size = new System.Drawing.Size(320, 20);
            this.chkIgnoreOutOfDateData.TabIndex = 28;
            this.chkIgnoreOutOfDateData.Text = "Ignore securities that have stopped trading";
            this.chkIgnoreOutOfDateData.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(11, 207);
            this.label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(107, 20);
            this.label18.TabIndex = 27;
            this.label18.Text = "Data Checks";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(363, 267);
            this.label17.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(85, 20);
            this.label17.TabIndex = 25;
            this.label17.Text = "minutes old";
            // 
            // txtSnapshotWarning
            // 
            this.txtSnapshotWarning.Location = new System.Drawing.Point(299, 266);
            this.txtSnapshotWarning.Margin = new System.Windows.Forms.Padding(4);
            this.txtSnapshotWarning.Name = "txtSnapshotWarning";
            this.txtSnapshotWarning.Size = new System.Drawing.Size(52, 22);
            this.txtSnapshotWarning.TabIndex = 24;
            this.txtSnapshotWarning.Text = "10";
            this.txtSnapshotWarning.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSnapshotWarning
            // 
            this.chkSnapshotWarning.Location = new System.Drawing.Point(32, 266);
            this.chkSnapshotWarning.Margin = new System.Windows.Forms.Padding(4);
            this.chkSnapshotWarning.Name = "chkSnapshotWarning";
            this.chkSnapshotWarning.Size = new System.Drawing.Size(288, 20);
            this.chkSnapshotWarning.TabIndex = 23;
            this.chkSnapshotWarning.Text = "Warn me if live snapshot is more than";
            this.chkSnapshotWarning.CheckedChanged += new System.EventHandler(this.chkSnapshotWarning_CheckedChanged);
            // 
            // chkScanAddIndicators
            // 
            this.chkScanAddIndicators.Location = new System.Drawing.Point(32, 138);
            this.chkScanAddIndicators.Margin = new System.Windows.Forms.Padding(4);
            this.chkScanAddIndicators.Name = "chkScanAddIndicators";
            this.chkScanAddIndicators.Size = new System.Drawing.Size(373, 20);
            this.chkScanAddIndicators.TabIndex = 21;
            this.chkScanAddIndicators.Text = "Add any scanned indicators to linked chart";
            this.chkScanAddIndicators.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkScanUsePeriod
            // 
            this.chkScanUsePeriod.Location = new System.Drawing.Point(32, 108);
            this.chkScanUsePeriod.Margin = new System.Windows.Forms.Padding(4);
            this.chkScanUsePeriod.Name = "chkScanUsePeriod";
            this.chkScanUsePeriod.Size = new System.Drawing.Size(501, 20);
            this.chkScanUsePeriod.TabIndex = 20;
            this.chkScanUsePeriod.Text = "Use scan period as chart period (eg Weekly scan shows weekly chart)";
            this.chkScanUsePeriod.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkScanUseTemplate
            // 
            this.chkScanUseTemplate.Location = new System.Drawing.Point(32, 79);
            this.chkScanUseTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.chkScanUseTemplate.Name = "chkScanUseTemplate";
            this.chkScanUseTemplate.Size = new System.Drawing.Size(245, 20);
            this.chkScanUseTemplate.TabIndex = 19;
            this.chkScanUseTemplate.Text = "Load default chart template";
            this.chkScanUseTemplate.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(32, 49);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(309, 20);
            this.label15.TabIndex = 18;
            this.label15.Text = "When creating a new linked chart:";
            // 
            // chkScanAsAtLine
            // 
            this.chkScanAsAtLine.Location = new System.Drawing.Point(32, 167);
            this.chkScanAsAtLine.Margin = new System.Windows.Forms.Padding(4);
            this.chkScanAsAtLine.Name = "chkScanAsAtLine";
            this.chkScanAsAtLine.Size = new System.Drawing.Size(448, 20);
            this.chkScanAsAtLine.TabIndex = 14;
            this.chkScanAsAtLine.Text = "Show vertical line at scan date on linked charts";
            this.chkScanAsAtLine.CheckedChanged += new System.EventHandler(this.chkScanAsAtLine_CheckedChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(11, 20);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(107, 20);
            this.label11.TabIndex = 13;
            this.label11.Text = "Linked Charts";
            // 
            // tabPageIntelliCharts
            // 
            this.tabPageIntelliCharts.Controls.Add(this.chkTimeAxisSettings);
            this.tabPageIntelliCharts.Controls.Add(this.label14);
            this.tabPageIntelliCharts.Controls.Add(this.chkDifferentTools);
            this.tabPageIntelliCharts.Controls.Add(this.chkIntelliCharts);
            this.tabPageIntelliCharts.Controls.Add(this.horzRule10);
            this.tabPageIntelliCharts.Location = new System.Drawing.Point(4, 25);
            this.tabPageIntelliCharts.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageIntelliCharts.Name = "tabPageIntelliCharts";
            this.tabPageIntelliCharts.Size = new System.Drawing.Size(552, 354);
            this.tabPageIntelliCharts.TabIndex = 6;
            this.tabPageIntelliCharts.Text = "IntelliCharts";
            // 
            // chkTimeAxisSettings
            // 
            this.chkTimeAxisSettings.AutoSize = true;
            this.chkTimeAxisSettings.Location = new System.Drawing.Point(56, 106);
            this.chkTimeAxisSettings.Margin = new System.Windows.Forms.Padding(4);
            this.chkTimeAxisSettings.Name = "chkTimeAxisSettings";
            this.chkTimeAxisSettings.Size = new System.Drawing.Size(181, 21);
            this.chkTimeAxisSettings.TabIndex = 33;
            this.chkTimeAxisSettings.Text = "Save Time Axis Settings";
            this.chkTimeAxisSettings.UseVisualStyleBackColor = true;
            this.chkTimeAxisSettings.CheckedChanged += new System.EventHandler(this.chkTimeAxisSettings_CheckedChanged);
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(11, 20);
            this.label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(85, 20);
            this.label14.TabIndex = 32;
            this.label14.Text = "IntelliCharts";
            // 
            // chkDifferentTools
            // 
            this.chkDifferentTools.Location = new System.Drawing.Point(56, 79);
            this.chkDifferentTools.Margin = new System.Windows.Forms.Padding(4);
            this.chkDifferentTools.Name = "chkDifferentTools";
            this.chkDifferentTools.Size = new System.Drawing.Size(392, 20);
            this.chkDifferentTools.TabIndex = 29;
            this.chkDifferentTools.Text = "Save different IntelliCharts for each time period ";
            this.chkDifferentTools.CheckedChanged += new System.EventHandler(this.chkDifferentTools_CheckedChanged);
            // 
            // chkIntelliCharts
            // 
            this.chkIntelliCharts.Location = new System.Drawing.Point(32, 49);
            this.chkIntelliCharts.Margin = new System.Windows.Forms.Padding(4);
            this.chkIntelliCharts.Name = "chkIntelliCharts";
            this.chkIntelliCharts.Size = new System.Drawing.Size(171, 20);
            this.chkIntelliCharts.TabIndex = 25;
            this.chkIntelliCharts.Text = "Use IntelliCharts";
            this.chkIntelliCharts.CheckedChanged += new System.EventHandler(this.chkIntelliCharts_CheckedChanged);
            // 
            // fontDialog
            // 
            this.fontDialog.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fontDialog.ShowEffects = false;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btBackup
            // 
            this.btBackup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btBackup.Location = new System.Drawing.Point(16, 402);
            this.btBackup.Margin = new System.Windows.Forms.Padding(4);
            this.btBackup.Name = "btBackup";
            this.btBackup.Size = new System.Drawing.Size(107, 30);
            this.btBackup.TabIndex = 8;
            this.btBackup.Text = "Backup...";
            this.btBackup.Visible = false;
            this.btBackup.Click += new System.EventHandler(this.btBackup_Click);
            // 
            // btRestore
            // 
            this.btRestore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btRestore.Location = new System.Drawing.Point(155, 402);
            this.btRestore.Margin = new System.Windows.Forms.Padding(4);
            this.btRestore.Name = "btRestore";
            this.btRestore.Size = new System.Drawing.Size(107, 30);
            this.btRestore.TabIndex = 9;
            this.btRestore.Text = "Restore...";
            this.btRestore.Visible = false;
            this.btRestore.Click += new System.EventHandler(this.btRestore_Click);
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(75, 30);
            this.horzRule1.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(453, 2);
            this.horzRule1.TabIndex = 8;
            this.horzRule1.Text = "horzRule1";
            // 
            // horzRule11
            // 
            this.horzRule11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule11.Location = new System.Drawing.Point(75, 30);
            this.horzRule11.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule11.Name = "horzRule11";
            this.horzRule11.Size = new System.Drawing.Size(460, 2);
            this.horzRule11.TabIndex = 10;
            this.horzRule11.Text = "horzRule11";
            // 
            // horzRule6
            // 
            this.horzRule6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule6.Location = new System.Drawing.Point(53, 30);
            this.horzRule6.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule6.Name = "horzRule6";
            this.horzRule6.Size = new System.Drawing.Size(476, 2);
            this.horzRule6.TabIndex = 10;
            this.horzRule6.Text = "horzRule6";
            // 
            // horzRule7
            // 
            this.horzRule7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule7.Location = new System.Drawing.Point(85, 30);
            this.horzRule7.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule7.Name = "horzRule7";
            this.horzRule7.Size = new System.Drawing.Size(437, 2);
            this.horzRule7.TabIndex = 12;
            this.horzRule7.Text = "horzRule7";
            // 
            // horzRule3
            // 
            this.horzRule3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule3.Location = new System.Drawing.Point(107, 30);
            this.horzRule3.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule3.Name = "horzRule3";
            this.horzRule3.Size = new System.Drawing.Size(416, 2);
            this.horzRule3.TabIndex = 1;
            this.horzRule3.Text = "horzRule3";
            // 
            // horzRule5
            // 
            this.horzRule5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule5.Location = new System.Drawing.Point(117, 98);
            this.horzRule5.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule5.Name = "horzRule5";
            this.horzRule5.Size = new System.Drawing.Size(395, 2);
            this.horzRule5.TabIndex = 12;
            this.horzRule5.Text = "horzRule5";
            // 
            // horzRule8
            // 
            this.horzRule8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule8.Location = new System.Drawing.Point(85, 252);
            this.horzRule8.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule8.Name = "horzRule8";
            this.horzRule8.Size = new System.Drawing.Size(437, 2);
            this.horzRule8.TabIndex = 17;
            this.horzRule8.Text = "horzRule8";
            // 
            // horzRule4
            // 
            this.horzRule4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule4.Location = new System.Drawing.Point(96, 30);
            this.horzRule4.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule4.Name = "horzRule4";
            this.horzRule4.Size = new System.Drawing.Size(427, 2);
            this.horzRule4.TabIndex = 10;
            this.horzRule4.Text = "horzRule4";
            // 
            // horzRule9
            // 
            this.horzRule9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule9.Location = new System.Drawing.Point(107, 217);
            this.horzRule9.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule9.Name = "horzRule9";
            this.horzRule9.Size = new System.Drawing.Size(416, 2);
            this.horzRule9.TabIndex = 26;
            this.horzRule9.Text = "horzRule9";
            // 
            // colorScanAsAtLine
            // 
            this.colorScanAsAtLine.Color = System.Drawing.Color.White;
            this.colorScanAsAtLine.Location = new System.Drawing.Point(363, 165);
            this.colorScanAsAtLine.Margin = new System.Windows.Forms.Padding(4);
            this.colorScanAsAtLine.Name = "colorScanAsAtLine";
            this.colorScanAsAtLine.Size = new System.Drawing.Size(85, 30);
            this.colorScanAsAtLine.TabIndex = 16;
            this.colorScanAsAtLine.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // horzRule2
            // 
            this.horzRule2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule2.Location = new System.Drawing.Point(117, 30);
            this.horzRule2.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule2.Name = "horzRule2";
            this.horzRule2.Size = new System.Drawing.Size(405, 2);
            this.horzRule2.TabIndex = 12;
            this.horzRule2.Text = "horzRule2";
            // 
            // horzRule10
            // 
            this.horzRule10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule10.Location = new System.Drawing.Point(101, 30);
            this.horzRule10.Margin = new System.Windows.Forms.Padding(4);
            this.horzRule10.Name = "horzRule10";
            this.horzRule10.Size = new System.Drawing.Size(421, 2);
            this.horzRule10.TabIndex = 31;
            this.horzRule10.Text = "horzRule10";
            // 
            // chkShowHUD
            // 
            this.chkShowHUD.Checked = true;
            this.chkShowHUD.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowHUD.Location = new System.Drawing.Point(32, 253);
            this.chkShowHUD.Margin = new System.Windows.Forms.Padding(4);
            this.chkShowHUD.Name = "chkShowHUD";
            this.chkShowHUD.Size = new System.Drawing.Size(400, 22);
            this.chkShowHUD.TabIndex = 30;
            this.chkShowHUD.Text = "Advanced Tootip";
            this.chkShowHUD.CheckedChanged += new System.EventHandler(this.chkShowHUD_CheckedChanged);
            // 
            // FormPreferences
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(584, 441);
            this.Controls.Add(this.btRestore);
            this.Controls.Add(this.btBackup);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPreferences";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.tabControl.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentSymbols)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentFiles)).EndInit();
            this.tabFiles.ResumeLayout(false);
            this.tabPageTime.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numShowTicks)).EndInit();
            this.tabPageTemplates.ResumeLayout(false);
            this.tabPageData.ResumeLayout(false);
            this.panelBelbeNix.ResumeLayout(false);
            this.panelMetaStock.ResumeLayout(false);
            this.panelMetaStock.PerformLayout();
            this.tabPageIndicators.ResumeLayout(false);
            this.tabPageIndicators.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panelIndAddNewPane.ResumeLayout(false);
            this.tabPageScan.ResumeLayout(false);
            this.tabPageScan.PerformLayout();
            this.tabPageIntelliCharts.ResumeLayout(false);
            this.tabPageIntelliCharts.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Hosting application root. It must be set before OnLoad, because UpdateUI throws without
        /// it.
        /// </summary>
        public AppRoot AppRoot
        {
            get {
                return _appRoot;
            }
            set {
                _appRoot = value;
                // When MetaStock is not available, item 1 ("MetaStock database") is removed, so
                // only the CydeTo source can be picked. This runs on every assignment, so the
                // property is meant to be set once.
                if (!_appRoot.HasMetaStock)
                {
                    cmbDataSource.Items.RemoveAt(1);
                }
            }
        }

        /// <summary>
        /// True once any wired control has raised a change event. It is not reset if the dialog is
        /// cancelled, so callers should pair it with the dialog result.
        /// </summary>
        public bool Changed
        {
            get { return _changed; }
        }

        /// <summary>
        /// The data source selected in the combo box, read and written as its index.
        /// </summary>
        private Data.Source Source
        {
            // The combo's SelectedIndex is cast directly to the enum. The item order in the
            // designer ("CydeTo", "MetaStock database") must match the Data.Source values.
            get { return (Data.Source)cmbDataSource.SelectedIndex; }
            set
            {
                // The guard leaves SelectedIndex alone when it already matches, so the Source =
                // Source call in cmbDataSource_SelectedIndexChanged does not assign it again.
                if (value != (Data.Source)cmbDataSource.SelectedIndex)
                {
                    cmbDataSource.SelectedIndex = (int)value;
                }
                // Exactly one of the two overlapping panels (same location and size) is visible:
                // the CydeTo panel for CydeTo and the MetaStock panel for MetaStock.
                panelBelbeNix.Visible = value == Data.Source.CydeTo;
                panelMetaStock.Visible = value == Data.Source.MetaStock;
            }
        }

        /// <summary>
        /// Copies every stored preference into its control, tab by tab, and then builds the Files
        /// tab. Assigning Checked or Value here raises the wired change events whenever the stored
        /// value differs from the designer default, so _changed can already be true when the dialog
        /// appears.
        /// </summary>
        private void UpdateUI()
        {
            if (_appRoot == null)
            {
                throw new InvalidOperationException("AppRoot has not been set yet.");
            }

            // general tab
            chkPromptSaveOnSymbol.Checked = Preferences.PromptSaveOnSymbol;
            // NumericUpDown throws if the value is outside 0–30 (the designer Maximum), so the
            // stored counts must stay in that range.
            numRecentFiles.Value = Preferences.RecentFiles;
            numRecentSymbols.Value = Preferences.RecentSymbols;
            chkRememberWorkspace.Checked = Preferences.RememberWorkspace;
            chkPromptSaveOnWorkspace.Checked = Preferences.PromptSaveWorkspace;
            chkRememberToolbarLayout.Checked = Preferences.RememberToolbarLayout;
            chkDeleteZeroVolumeTicks.Checked = Preferences.DeleteZeroVolumeTicks;
            chkShowChartTooltip.Checked = Preferences.ShowChartTooltip;
			chkShowHUD.Checked = Preferences.ShowChartHUD;
            chkShowErrorSymbolMessage.Checked = Preferences.ShowErrorSymbolMessage;
            textEmail.Text = BCConfig.getValue("email");
            // indicators tab
            chkIndOpenInNewPane.Checked = Preferences.IndicatorsInNewPane;
            // The two radio buttons of each group are set explicitly as opposites, so exactly one
            // in each group is checked whatever the designer state.
            radioIndNewPaneAtTop.Checked = Preferences.NewPanesAtTop;
            radioNewPaneAtBottom.Checked = !Preferences.NewPanesAtTop;
            radioRibbonNewPaneAtTop.Checked = Preferences.NewRibbonsAtTop;
            radioRibbonNewPaneAtBottom.Checked = !Preferences.NewRibbonsAtTop;
            fontDialog.Font = Preferences.BullScriptFont;
            fixedRibbonPaneHeightChk.Checked = Preferences.FixRibbonPaneHeight;
            ribbonHeightTxb.Text = Preferences.RibbonPaneHeight.ToString();

            // datasource tab
            Source = SourceManager.Source;
            txtMetaStockFolder.Text = Preferences.MetaStockPath;
            // "Chart.HasLivePoint" is read with a default of false. The result decides whether the
            // subscription boxes are loaded or disabled, and ApplyChanges reuses it.
            _hasLivePoint = _appRoot.AccessDetail("Chart.HasLivePoint", false);
            chkDownloadOnStartup.Checked = Preferences.DownloadOnStartup;
            chkAdjustData.Checked = Preferences.AdjustData;
            chkSymbolChanges.Checked = Preferences.LoadSymbolChanges;
            if (_hasLivePoint)
            {
                chkSubscribeDaily.Checked = Preferences.SubscribeDaily;
                chkSubscribeInterday.Checked = Preferences.SubscribeInterday;
                chkSubscribeIntraday.Checked = Preferences.SubscribeIntraday;
            }
            else
            {
                chkSubscribeDaily.Enabled = false;
                chkSubscribeInterday.Enabled = false;
                chkSubscribeIntraday.Enabled = false;
            }
            // templates tab
            chkClearStudiesPeriod.Checked = Preferences.ClearStudiesOnPeriodChange;
            chkTemplatePreservePeriod.Checked = Preferences.TemplatePreservePeriod;
            chkTemplatePreserveWindowSize.Checked = Preferences.TemplatePreserveSize;
            // If checking the default template path throws, the button keeps its designer state
            // (enabled).
            try
            {
                cmdDeleteDefaultTemplate.Enabled = File.Exists(Preferences.DefaultTemplatePath);
            }
            catch { }

            // time tab
            chkShowTicks.Checked = (Preferences.ShowTicks > 0);
            numShowTicks.Enabled = chkShowTicks.Checked;
            numShowTicks.Value = (chkShowTicks.Checked) ? Preferences.ShowTicks : 150;
            chkScrollToEnd.Checked = Preferences.ScrollToEndOnOpen;

            // scan tab
            chkScanAsAtLine.Checked = Preferences.LinkedChartAsAtLine;
            colorScanAsAtLine.Color = Preferences.LinkedChartAsAtLineColor;
            colorScanAsAtLine.Enabled = chkScanAsAtLine.Checked;
            chkScanUseTemplate.Checked = Preferences.LinkedChartUseTemplate;
            chkScanUsePeriod.Checked = Preferences.LinkedChartUsePeriod;
            chkScanAddIndicators.Checked = Preferences.LinkedChartAddIndicators;
            chkAutoExport.Checked = Preferences.AutoExportScanResult;
            int liveMinutes = Preferences.LiveSnapshotMinutesWarning;
            // -1 is the sentinel for "no snapshot warning". When it is -1, the text box is
            // disabled and shows the default number of minutes instead.
            chkSnapshotWarning.Checked = (liveMinutes != -1);
            txtSnapshotWarning.Enabled = chkSnapshotWarning.Checked;
            txtSnapshotWarning.Text = (chkSnapshotWarning.Checked) ?
                    liveMinutes.ToString() : Preferences.DefaultLiveSnapshotMinutesWarning.ToString();
            chkIgnoreOutOfDateData.Checked = Preferences.ScanIgnoreOutOfDateData;

            // intellicharts tab
            chkIntelliCharts.Checked = Preferences.IntelliCharts;
            chkTimeAxisSettings.Checked = Preferences.SaveTimeAxisSettings;
            // "Different tools per period" only applies while IntelliCharts is on, so its enabled
            // state follows that checkbox here and in chkIntelliCharts_CheckedChanged.
            chkDifferentTools.Enabled = chkIntelliCharts.Checked;
            chkDifferentTools.Checked = Preferences.DifferentToolsPerPeriod;

            //file tab
            PopulateFileTab();
            ExchangeDone();
        }

        /// <summary>
        /// Adds one label, path box and "View Location" link per storage location, in a fixed
        /// order. Some rows are conditional, which is why index is counted as rows are added and
        /// not fixed per row.
        /// </summary>
        private void PopulateFileTab()
        {
            int index = 0;
            // The IntelliCharts folder row appears only when the data source is CydeTo. In that
            // case it becomes row 0 and every later row shifts down by one.
            if(Data.SourceManager.Source == Data.Source.CydeTo)
            {
                AddControl(index, "IntelliCharts:", Path.Combine(Utils.Path.UserAppDataPath, "BullCharts IntelliCharts"));
                ++index;
            }
            AddControl(index, "Templates:", Preferences.DefaultTemplatesFolder);
            ++index;
            AddControl(index, "Default Template:", Utils.Path.UserAppDataPath);
            ++index;
            AddControl(index, "Toolbar Layout:", Path.Combine(Utils.Path.UserAppDataPath, "ToolbarLayout"));
            ++index;
            AddControl(index, "Last Used Workspace:", Utils.Path.UserAppDataPath);
            ++index;
            AddControl(index, "Custom Indicators:", Parser.CustomIndicatorPath);
            ++index;
            AddControl(index, "Custom Scans:", BullScan.Preferences.CustomScanPath);
            ++index;
            //Scan Result Export Directory
            if (Directory.Exists(Preferences.BullChartsExePath + @"\export\"))
            {
                AddControl(index, "Scan Result Export Directory:", Preferences.BullChartsExePath + @"\export\");
                ++index;
            }
            AddControl(index, "WatchList:", Preferences.WatchListPath);
            ++index;
            AddControl(index, "Levels:", Preferences.LevelPath);
            ++index;
            AddControl(index, "Alerts:", Preferences.AlertPath);
            ++index;
            AddControl(index, "Workspaces:", Preferences.WorkspacePath);
            ++index;
            AddControl(index, "Notes:", Preferences.SecurityNotesPath);
            ++index;
            AddControl(index, "BullCharts Database:", BelbeNix.Common.DButils.DB_Directory);
            ++index;
            DownloaderConfig settings = new DownloaderConfig();
            // The MetaStock row is shown only when the downloader config has a "MetaStockDataPath"
            // entry that points to an existing folder. Its label contains "metastock", which makes
            // AddControl add a Change link.
            if (settings.settings != null && settings.settings.ContainsKey("MetaStockDataPath"))
            {
                string metaDataPath = settings.settings["MetaStockDataPath"];
                if (Directory.Exists(metaDataPath))
                {
                    AddControl(index, "Metastock Data:", metaDataPath);
                    ++index;
                }
            }
        }

        /// <summary>
        /// Appends one row to locationPanel: a label, a read-only text box under it, and a
        /// right-aligned "View Location" link. Rows are stacked using previousYPosition, so calls
        /// must be made in display order.
        /// </summary>
        private void AddControl(int index, string labelText, string text)
        {
            int newHieght = 0;
            int rowHeight = BelbeNix.Common.Utils.FontSize();
            // The first label sits one row height below the top. Each later label sits one row
            // height below the previous text box. For example, with a row height of 12 and a
            // previous box ending at 60, the next label starts at 72.
            if (previousYPosition == 0) newHieght = rowHeight; else newHieght = (previousYPosition + rowHeight);
            int Xposition = 2;
            Size labelSize = new System.Drawing.Size(200, 14);
            // The box width leaves room for the panel's vertical scroll bar plus an 8-pixel
            // margin, so the path is not hidden once the list scrolls.
            Size textBxSize = new System.Drawing.Size(locationPanel.Width - SystemInformation.VerticalScrollBarWidth - 8, 20);
            Size lnkSize = new System.Drawing.Size(80, 16);
            Label label = new Label();
            label.Size = labelSize;
            label.AutoSize = true;
            label.Text = labelText;
            TextBox tbx = new TextBox();
            tbx.Tag = labelText;
            tbx.Size = textBxSize;
            tbx.Text = text;
            tbx.ReadOnly = true;
            locationTextBxList.Add(tbx);
            LinkLabel lnk = new LinkLabel();
            lnk.AutoSize = true;
            lnk.Name = "linkLocation";
            lnk.Size = lnkSize;
            lnk.Text = "View Location";
            lnk.LinkColor = Color.Black;
            lnk.VisitedLinkColor = Color.Black;
            // The link carries the path string in Tag. linkLabel_LinkClicked ignores any link
            // whose Tag is not a string.
            lnk.Tag = tbx.Text;
            lnk.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
            label.Location = new Point(Xposition, newHieght);
            locationPanel.Controls.Add(label);
            tbx.Location = new Point(Xposition, label.Location.Y + label.Size.Height);
            locationPanel.Controls.Add(tbx);
            lnk.Location = new Point(locationPanel.Width, label.Location.Y);
            locationPanel.Controls.Add(lnk);
            // The link is placed again after it is added, using its own width, so its right edge
            // ends 8 pixels left of the scroll bar on the label's row.
            lnk.Location = new Point(locationPanel.Width - SystemInformation.VerticalScrollBarWidth - lnk.Width - 8, label.Location.Y);
            previousYPosition = tbx.Location.Y + tbx.Size.Height;
            // "Database" is matched case-sensitively and "metastock" case-insensitively. Only the
            // "BullCharts Database:" and "Metastock Data:" rows get a Change link.
            if (labelText.IndexOf("Database") > -1 || labelText.ToLower().IndexOf("metastock") > -1)
            {
                LinkLabel lnkChange = new LinkLabel();
                lnkChange.AutoSize = true;
                lnkChange.Name = "changeLocation";
                if (labelText.ToLower().IndexOf("metastock") > -1)
                {
                    // The name suffix is how linkLabel2_LinkClicked tells a MetaStock move apart
                    // from a database move.
                    lnkChange.Name += "metastock";
                }
                lnkChange.Size = lnkSize;
                lnkChange.Text = "Change";
                lnkChange.LinkColor = Color.Black;
                lnkChange.VisitedLinkColor = Color.Black;
                // The Change link's Tag is an int (the row index), which is what
                // linkLabel2_LinkClicked requires.
                lnkChange.Tag = index;
                lnkChange.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel2_LinkClicked);
                locationPanel.Controls.Add(lnkChange);
                // The Change link sits directly left of the View Location link, on the same row.
                lnkChange.Location = new Point(locationPanel.Width - SystemInformation.VerticalScrollBarWidth - lnk.Width - lnkChange.Width - 8, label.Location.Y);
            }
        }

        /// <summary>
        /// Checks the snapshot warning minutes and the email before anything is saved. Any
        /// exception in the try block, including a failed int.Parse or the ApplicationException for
        /// negative values, ends up in the catch and shows the snapshot message.
        /// </summary>
        private bool ValidateForm()
        {
            try
            {
                if (chkSnapshotWarning.Checked)
                {
                    int temp = int.Parse(txtSnapshotWarning.Text);
                    if (temp < 0) throw new System.ApplicationException();
                    int minWait = CydeToDataSource.MinimumLiveSnapshotWait;
                    int currentWarning = BelbeNix.ChartsFramework.Preferences.LiveSnapshotMinutesWarning;
                    // Values below the data source minimum are refused unless they equal the value
                    // already saved. For example, with a minimum of 5 and a saved value of 2,
                    // entering 2 passes and entering 3 is rejected.
                    if (temp < minWait && temp != currentWarning)
                    {
                        MessageBox.Show("You can not download live snapshots more often than every " + minWait + " minute" +
                                        ((minWait == 1) ? "s." : "."), Preferences.AppName, 
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                // An empty email is allowed. Otherwise the General tab is selected (it stays at
                // index 0 after OnLoad reorders the tabs) and the bad text is selected so it can
                // be retyped.
                if (textEmail.Text.Length > 0)
                {
                    if (!BelbeNix.Common.Utils.IsEmailValid(textEmail.Text))
                    {
                        MessageBox.Show(textEmail.Text + " is not a valid email address", "Email is invalid", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        tabControl.SelectedIndex = 0; // 'General' tab
                        textEmail.Focus();
                        textEmail.SelectAll();
                        return false;
                    }
                }
            }
            catch
            {
                MessageBox.Show("Please enter a valid number for live snapshots on the scans tab.", Preferences.AppName,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private bool ShowError(string message)
        {
            return BelbeNix.Charts.Message.PropError(message);
        }

        /// <summary>
        /// Writes every control value back into Preferences. Along the way it collects
        /// databaseUpdated from settings that affect loaded data (source, MetaStock path,
        /// zero-volume bars, HUD, live subscriptions), and calls DatabaseUpdated once at the end so
        /// charts reload only once.
        /// </summary>
        private void ApplyChanges()
        {
            bool databaseUpdated = false;

            // general tab
            Preferences.PromptSaveOnClose = false;
            Preferences.PromptSaveOnSymbol = chkPromptSaveOnSymbol.Checked;
            Preferences.RememberWorkspace = chkRememberWorkspace.Checked;
            Preferences.PromptSaveWorkspace = chkPromptSaveOnWorkspace.Checked;
            Preferences.RememberToolbarLayout = chkRememberToolbarLayout.Checked;
            Preferences.RecentFiles = (int)numRecentFiles.Value;
            Preferences.RecentSymbols = (int)numRecentSymbols.Value;
            BCConfig.updateSettings("email", textEmail.Text);

            // indicators tab
            Preferences.IndicatorsInNewPane = chkIndOpenInNewPane.Checked;
            Preferences.NewPanesAtTop = radioIndNewPaneAtTop.Checked;
            Preferences.NewRibbonsAtTop = radioRibbonNewPaneAtTop.Checked;
            Preferences.BullScriptFont = fontDialog.Font;
            int height = 18;
            // Numbers above 50 fall back to 18 and non-positive numbers become 0. When parsing
            // fails, TryParse sets height to 0, so 0 is what gets stored.
            if (int.TryParse(ribbonHeightTxb.Text, out height))
            {
                if (height > 50) height = 18;
                if (height <= 0) height = 0;
            }
            Preferences.RibbonPaneHeight = height;
            Preferences.FixRibbonPaneHeight = fixedRibbonPaneHeightChk.Checked;

            // data source tab
            bool datasourceChange = (SourceManager.Source != Source);
            if (datasourceChange)
            {
                databaseUpdated = true;
                SourceManager.SetSource(Source, _appRoot);
                // The default security group is read from the new data source, so this must come
                // after SetSource.
                Preferences.DefaultSecurityGroup = SourceManager.DataSource.DefaultSecurityGroup;
            }
            // A changed data source also counts as a path change. The shared symbol index is then
            // cleared, and a MetaStock source checks its folder and drops its cached symbols.
            if (Preferences.MetaStockPath != txtMetaStockFolder.Text || datasourceChange)
            {
                databaseUpdated = true;
                Preferences.MetaStockPath = txtMetaStockFolder.Text;
                SymbolIndex.ClearSharedIndex();
                if (SourceManager.Source == Data.Source.MetaStock)
                {
                    ((MetaStockDataSource)SourceManager.DataSource).CheckFolder();
                    ((MetaStockDataSource)SourceManager.DataSource).clearAllSymbols();
                }
            }
            // The old value is compared before Preferences.DeleteZeroVolumeTicks is overwritten a
            // few lines below.
            databaseUpdated |= (Preferences.DeleteZeroVolumeTicks != chkDeleteZeroVolumeTicks.Checked);
            Preferences.DownloadOnStartup = chkDownloadOnStartup.Checked;
            Preferences.AdjustData = chkAdjustData.Checked;
            Preferences.LoadSymbolChanges = chkSymbolChanges.Checked;
            Preferences.DeleteZeroVolumeTicks = chkDeleteZeroVolumeTicks.Checked;
            Preferences.ShowChartTooltip = chkShowChartTooltip.Checked;
            if (!databaseUpdated)
            {
                databaseUpdated |= (Preferences.ShowChartHUD != chkShowHUD.Checked);
            }
            Preferences.ShowChartHUD = chkShowHUD.Checked;
            Preferences.ShowErrorSymbolMessage = chkShowErrorSymbolMessage.Checked;
            // Without a live point the checkboxes were never loaded, so the stored subscription
            // settings are left unchanged.
            if (_hasLivePoint)
            {
                databaseUpdated |= (Preferences.SubscribeDaily != chkSubscribeDaily.Checked);
                databaseUpdated |= (Preferences.SubscribeInterday != chkSubscribeInterday.Checked);
                databaseUpdated |= (Preferences.SubscribeIntraday != chkSubscribeIntraday.Checked);
                Preferences.SubscribeDaily = chkSubscribeDaily.Checked;
                Preferences.SubscribeInterday = chkSubscribeInterday.Checked;
                Preferences.SubscribeIntraday = chkSubscribeIntraday.Checked;
            }
            Preferences.ClearStudiesOnPeriodChange = chkClearStudiesPeriod.Checked;
            Preferences.TemplatePreservePeriod = chkTemplatePreservePeriod.Checked;
            Preferences.TemplatePreserveSize = chkTemplatePreserveWindowSize.Checked;
            // This is worked out before ShowTicks is overwritten. It is true only when the option
            // stays on and the count changed, for example 150 to 200; turning the option off gives
            // false.
            bool updateTicks = (chkShowTicks.Checked && Preferences.ShowTicks != (int)numShowTicks.Value);
            if (chkShowTicks.Checked)
            {
                Preferences.ShowTicks = (int)numShowTicks.Value;
            }
            else
            {
                Preferences.ShowTicks = 0;
            }
            Preferences.ScrollToEndOnOpen = chkScrollToEnd.Checked;
            Preferences.IntelliCharts = chkIntelliCharts.Checked;
            Preferences.SaveTimeAxisSettings = chkTimeAxisSettings.Checked;

            // scan tab
            Preferences.LinkedChartAsAtLine = chkScanAsAtLine.Checked;
            Preferences.LinkedChartAsAtLineColor = colorScanAsAtLine.Color;
            Preferences.LinkedChartUseTemplate = chkScanUseTemplate.Checked;
            Preferences.LinkedChartUsePeriod = chkScanUsePeriod.Checked;
            Preferences.LinkedChartAddIndicators = chkScanAddIndicators.Checked;
            Preferences.LiveSnapshotMinutesWarning =
                chkSnapshotWarning.Checked ? int.Parse(txtSnapshotWarning.Text) : -1;
            Preferences.ScanIgnoreOutOfDateData = chkIgnoreOutOfDateData.Checked;
            Preferences.AutoExportScanResult = chkAutoExport.Checked;
            // Chart preferences are pushed to the app before IntelliCharts charts are saved and
            // reloaded below.
            Preferences.SetChartPreferences(_appRoot);
            ExchangeDone();
            // When the per-period setting flips while IntelliCharts is on, all charts are saved
            // under the old setting, the preference is changed, and the charts are reloaded under
            // the new one. The order of these steps matters.
            if (Preferences.DifferentToolsPerPeriod != chkDifferentTools.Checked)
            {
                if (chkDifferentTools.Enabled)
                {
                    _appRoot.FormMDI.SaveAllFormChart();
                }
                Preferences.DifferentToolsPerPeriod = chkDifferentTools.Checked;
                if (chkDifferentTools.Enabled)
                {
                    _appRoot.FormMDI.ReloadAllFormChart();
                }
            }
            if (databaseUpdated)
            {
                _appRoot.FormMDI.DatabaseUpdated();
            }

            // since we don't listen to any changes to preferences,
            // we need to manually update the currently open charts
            if (updateTicks &&
                _appRoot.SelectedChart != null)
            {
                _appRoot.SelectedChart.TimeAxis.SetShowBars(Preferences.ShowTicks);
            }
        }

        public void ExchangeDone()
        {

        }

        /// <summary>
        /// With no recorded change, the dialog closes with OK without validating or saving. A
        /// failed validation keeps the dialog open.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            if (_changed)
            {
                if (ValidateForm())
                {
                    ApplyChanges();
                }
                else
                {
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The pages are cleared and added back in a new order, with Files moved last and General
        /// kept at index 0. UpdateUI runs only after that.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            tabControl.TabPages.Clear();
            tabControl.Controls.AddRange(new[]
                                             {
                                                 tabPageGeneral,
                                                 tabPageTime,
                                                 tabPageTemplates,
                                                 tabPageData,
                                                 tabPageIndicators,
                                                 tabPageScan,
                                                 tabPageIntelliCharts,
                                                 tabFiles
                                             });
            UpdateUI();
        }

        /// <summary>
        /// Shared handler for the designer-wired change events. It only records that something
        /// changed.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        private void PropertyChanged()
        {
            _changed = true;
        }
       
        private void cmdConnectionDetails_Click(object sender, EventArgs e)
        {
            BelbeNix.BullSignal.RemotingAgent.DataAgent.PropertyBox();
        }

        /// <summary>
        /// The bar count box is usable only while the option is on.
        /// </summary>
        private void chkShowTicks_CheckedChanged(object sender, EventArgs e)
        {
            numShowTicks.Enabled = chkShowTicks.Checked;
            PropertyChanged();
        }

        private void linkLocation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string lastWorkspacePath = Preferences.LastWorkspacePath;
            try
            {
                string path = lastWorkspacePath;
                if (!File.Exists(path))
                {
                    path = Path.GetDirectoryName(path);
                }
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "explorer.exe";
                p.StartInfo.Arguments = "/n,/select,\"" + path + "\"";
                p.Start();
            }
            catch
            {
                MessageBox.Show("Your workspace will be save to:\r\n" + lastWorkspacePath,
                                Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Opens Explorer on the path stored in the link's Tag. If the process cannot start, the
        /// path is shown in a message box instead.
        /// </summary>
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (((LinkLabel)sender).Tag == null || !(((LinkLabel)sender).Tag is string)) return;
            string lastWorkspacePath = (string)((LinkLabel)sender).Tag;
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "explorer.exe";
                p.StartInfo.Arguments = "/e, /s,\"" + lastWorkspacePath + "\"";
                p.Start();
            }
            catch
            {
                MessageBox.Show("The directory will be :\r\n" + lastWorkspacePath,
                                Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Moves either the MetaStock data or the database files to a folder the user picks. It
        /// refuses the current folder, asks for confirmation, then copies the files under a
        /// progress dialog and records the new location only when the copy reports success.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The kind of move is read from the link name suffix set in AddControl.
            bool isMetastock = ((LinkLabel)sender).Name.ToLower().IndexOf("metastock") > -1;
            if (((LinkLabel)sender).Tag == null || !(((LinkLabel)sender).Tag is int)) return;

            {
                BelbeNix.Controls.FolderSelectDialog folderSelect = new BelbeNix.Controls.FolderSelectDialog
                {
                    InitialDirectory = "C:\\",
                    Title = isMetastock ? "Select a new Metastock Data Folder" : "Select a new Database folder"
                };
                if (folderSelect.Show(Handle))
                {
                    // A trailing backslash is added. Both sides are lowercased and trimmed of
                    // trailing backslashes before comparing, so "D:\Data\" and "d:\data" count as
                    // the same folder.
                    string selectedFolder = folderSelect.FileName + "\\";
                    DownloaderConfig settings = new DownloaderConfig();
                    string currentFolder = isMetastock ? settings.getMetastockDataPath().ToLower() : BelbeNix.Common.DButils.DB_Directory.ToLower();
                    if (selectedFolder.ToLower().TrimEnd(new char[] { '\\' }) == currentFolder.TrimEnd(new char[] { '\\' }))
                    {
                        MessageBox.Show("You are not able to move the databases to the same location.\nPlease select a new location.", "BullCharts Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (MessageBox.Show("Are you sure that you want to move Data files to this directory?\nIt may take some time to move all Data files. ", "Move Data files to new directory", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                    
                        string sourceDirName = "";
                        if(isMetastock)
                        {
                            sourceDirName = settings.getMetastockDataPath();
                            if (Directory.Exists(sourceDirName))
                            {
                                using (BelbeNix.Controls.FormProgress dg = new BelbeNix.Controls.FormProgress())
                                {
                                    dg.Text = "Moving Data files Progress";
                                    dg.ClosingMessage = "Data files have been moved successfully!";
                                    dg.UpdateTask = new BelbeNix.Controls.FolderCopyUpdateTask(sourceDirName, selectedFolder, this);
                                    dg.ShowDialog();
                                    // The copy counts as successful only when a closing message
                                    // remains and the task report is not empty.
                                    if (dg.ClosingMessage != null && dg.UpdateTask.Report != "")
                                    {
                                        settings.updateSettings("MetaStockDataPath", selectedFolder);
                                        TextBox tbx = locationTextBxList.Find(item => item.Tag.ToString().ToLower().IndexOf("metastock") > -1);
                                        if (tbx != null) tbx.Text = selectedFolder;

                                        //update datapath in watchlist
                                        foreach (var f in Directory.GetFiles(Preferences.WatchListPath))
                                        {
                                            var datatext = File.ReadAllText(f);
                                            datatext = datatext.Replace(sourceDirName, selectedFolder);
                                            File.WriteAllText(f, datatext);
                                        }
                                        try
                                        {
                                            // The last character (the trailing backslash) is
                                            // dropped and an underscore plus a yyyyMMddHHmm stamp
                                            // is appended. For example, "C:\MS\" is renamed to
                                            // "C:\MS_" followed by the stamp. A failure here only
                                            // warns.
                                            string destinationDirName = sourceDirName.Substring(0, sourceDirName.Length - 1) + "_" + DateTime.Now.ToString("yyyyMMddHHmm");
                                            Directory.Move(sourceDirName, destinationDirName);
                                        }
                                        catch (Exception)
                                        {
                                            MessageBox.Show(sourceDirName + " can't be renamed.\nThe folder may be in use.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                        dg.ClosingMessage += "\n\nPlease Restart BullCharts to update the change\n\n";
                                        MessageBox.Show(dg.ClosingMessage, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    else
                                    {
                                        dg.ClosingMessage = "Data files Transfer Failed!!" + "\n\n" + "Please remove contents in the new Folder and try again";
                                        MessageBox.Show(dg.ClosingMessage, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                            }
                        }
                        else
                        {
                            sourceDirName = BelbeNix.Common.DButils.DB_Directory;
                            // Only top-level files ending in ".sqlite" are copied for a database
                            // move.
                            var files = Directory.EnumerateFiles(sourceDirName, "*.*", SearchOption.TopDirectoryOnly).Where(s => s.ToLower().EndsWith(".sqlite"));
                            using (BelbeNix.Controls.FormProgress dg = new BelbeNix.Controls.FormProgress())
                            {
                                dg.Text = "Moving Data files Progress";
                                dg.ClosingMessage = "Data files have been moved successfully!";
                                dg.UpdateTask = new BelbeNix.Controls.FileCopyUpdateTask(files.ToArray(), selectedFolder, this);
                                dg.ShowDialog();
                                if (dg.ClosingMessage != null && dg.UpdateTask.Report != "")
                                {
                                    // The new folder is saved under "DbDirectory" and applied to
                                    // DButils at once. The old files are left in place.
                                    Registry.SaveSetting("DbDirectory", selectedFolder);
                                    BelbeNix.Common.DButils.DB_Directory = selectedFolder;
                                    TextBox tbx = locationTextBxList.Find(item => item.Tag.ToString().IndexOf("Database") > -1);
                                    if (tbx != null) tbx.Text = selectedFolder;
                                    MessageBox.Show(dg.ClosingMessage, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                        }

                       

                    }
                }

            }
        }
        

        /// <summary>
        /// After confirmation the default template file is deleted. Any delete error is ignored,
        /// and the button is disabled either way.
        /// </summary>
        private void cmdDeleteDefaultTemplate_Click(object sender, EventArgs e)
        {
            DialogResult ret =
            MessageBox.Show(
                "This will reset your 'default' template back to the BelbeNix default.\r\nYour existing default template will be deleted.\r\n\r\nAre you sure you want to continue?",
                Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (ret == DialogResult.Yes)
            {
                try
                {
                    File.Delete(Preferences.DefaultTemplatePath);
                }
                catch
                {}
                cmdDeleteDefaultTemplate.Enabled = false;
            }
        }

        /// <summary>
        /// The folder browser starts at the current path. Picking a folder updates the text box and
        /// marks the form changed.
        /// </summary>
        private void cmdMSBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowser fb = new FolderBrowser();
            fb.Path = txtMetaStockFolder.Text;
            fb.Description = "Select your top-level MetaStock folder.";
            if (fb.ShowDialog() == DialogResult.OK)
            {
                txtMetaStockFolder.Text = fb.Path;
                PropertyChanged();
            }
        }

        /// <summary>
        /// Reading and writing Source here swaps the visible settings panel to match the new
        /// selection.
        /// </summary>
        private void cmbDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-assigning the current value runs the setter, which toggles the CydeTo and
            // MetaStock panels.
            Source = Source; // set visibility of drive params
            PropertyChanged();
        }

        /// <summary>
        /// The wait cursor is put back on both the success path and the error path.
        /// </summary>
        private void cmdClearCache_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                BelbeNix.BullSignal.BullStore.ClearCache();
                MessageBox.Show("Cache has been cleared.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show("A problem was encountered while\r\nclearing your cache:\r\n" + ex.Message,
                                Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor = Cursors.Default;
            }
        }

        private void chkScanAsAtLine_CheckedChanged(object sender, EventArgs e)
        {
            colorScanAsAtLine.Enabled = chkScanAsAtLine.Checked;
            PropertyChanged();
        }

        /// <summary>
        /// The chosen font stays in fontDialog.Font, and ApplyChanges saves it from there.
        /// </summary>
        private void cmdBullScriptFont_Click(object sender, EventArgs e)
        {
            fontDialog.ShowDialog(this);
        }

        private void cmdTemplateToolbar_Click(object sender, EventArgs e)
        {
            // The template toolbar editor runs modally and is disposed when it closes.
            using (FormTemplateToolbar form = new FormTemplateToolbar(_appRoot))
            {
                form.ShowDialog(this);
            }
        }

        private void chkSnapshotWarning_CheckedChanged(object sender, EventArgs e)
        {
            txtSnapshotWarning.Enabled = chkSnapshotWarning.Checked;
            PropertyChanged();
        }
        
        /// <summary>
        /// Turning IntelliCharts off disables the per-period box. ApplyChanges then skips the save
        /// and reload but still stores the checkbox value.
        /// </summary>
        private void chkIntelliCharts_CheckedChanged(object sender, EventArgs e)
        {
            chkDifferentTools.Enabled = chkIntelliCharts.Checked;
            PropertyChanged();
        }

        private void chkDifferentTools_CheckedChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        /// <summary>
        /// Backup and Restore are shown only while the Files tab is selected. On that tab the
        /// scrolling location panel receives focus.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        { 
            btBackup.Visible = tabControl.SelectedTab == tabFiles;
            btRestore.Visible = tabControl.SelectedTab == tabFiles;
            if(tabControl != null && tabControl.SelectedTab != null && tabControl.SelectedTab.Text == "Files")
            {
                locationPanel.Focus();
            }
        }

        private void btBackup_Click(object sender, EventArgs e)
        {
            FormBackup form = new FormBackup(DataManager.BackupRestore.Backup);
            form.ShowDialog(this);
        }

        private void btRestore_Click(object sender, EventArgs e)
        {
            FormBackup form = new FormBackup(DataManager.BackupRestore.Restore);
            // A successful restore sets the dialog result to Abort, which closes this dialog with
            // a result that is neither OK nor Cancel.
            if (form.ShowDialog(this) == DialogResult.OK) DialogResult = DialogResult.Abort;
        }

        private void chkTimeAxisSettings_CheckedChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        private void fixedRibbonPaneHeightChk_CheckedChanged(object sender, EventArgs e)
        {
            ribbonHeightTxb.Enabled = fixedRibbonPaneHeightChk.Checked;
        }

        private void refreshBtn_Click(object sender, EventArgs e)
        {
            refreshIndicatorAndScan();
        }

        private void indRefreshBtn_Click(object sender, EventArgs e)
        {
            refreshIndicatorAndScan();
        }

        /// <summary>
        /// Both Refresh buttons share this. It reloads indicators and signals through the parser,
        /// then refreshes the scan manager.
        /// </summary>
        private void refreshIndicatorAndScan()
        {
            _appRoot.Parser.RefreshIndicatorsAndSignals();
            _appRoot.FormMDI.refreshScanManager();
        }

        private void chkShowHUD_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
