/*
 * A modal dialog that edits one trade system and, when a scan object is supplied, the scan-wide
 * settings on the General tab. Assigning Trade copies its values into the controls through
 * UpdateTradeUI. Assigning Scan does the same through UpdateScanUI, and assigning Parser hands the
 * script parser to the four entry and exit sub-editors. Nothing is written back until OK:
 * cmdOK_Click runs ValidateChanges, which stops at the first problem, and only then does
 * ApplyChanges copy the controls into Trade and Scan and close with DialogResult.OK. Disabled
 * options are stored as sentinel values, such as int.MinValue for an unused bar count,
 * decimal.MinValue for no profit stop, a null initial stop script and DateTime.MinValue or
 * MaxValue for open date bounds, so loading and saving must agree on them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.BullScript;

namespace BelbeNix.BullScan.TradeSim
{
	public class TradeEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// The trade system being edited; ApplyChanges sets its properties directly and only on OK,
		/// so Cancel leaves it as it was.
		/// </summary>
		private Trade _trade;
		/// <summary>
		/// Parser used by ValidateChanges to check every script; it is also passed to the price and
		/// trigger editors and to the script helper dialog.
		/// </summary>
		private BullScript.Parser _parser;
		/// <summary>
		/// Optional scan whose shared settings appear in panelScan; null hides that panel and makes
		/// ApplyChanges skip the scan fields.
		/// </summary>
		private TradeSimScan _scan;

        /// <summary>
        /// Hint placed in the initial stop box when the user enables the stop with an empty script;
        /// chkCalcInitialStop_CheckedChanged removes it again if the user unchecks without editing
        /// it.
        /// </summary>
        const string ExampleInitialStop = "Low - 2*ATR(14)    {example}";

        #region Windows Form Designer Members
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.TabPage tabGeneral;
        private System.Windows.Forms.TabPage tabEntry;
        private System.Windows.Forms.TabPage tabExit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private PriceEditor entryPrice;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox grpMaxVolume;
        private PriceEditor exitPrice;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private TriggerEditor entryTrigger;
        private TriggerEditor exitTrigger;
        private System.Windows.Forms.Panel panelTradePyramids;
        private System.Windows.Forms.CheckBox chkTradePyramids;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cmbPyramidMethod;
        private System.Windows.Forms.TextBox txtMaxPyramid;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox chkIgnoreExitsForNBars;
        private System.Windows.Forms.TextBox txtIgnoreExitsForNBars;
        private System.Windows.Forms.CheckBox chkForceExitAfterNBars;
        private System.Windows.Forms.TextBox txtForceExitAfterNBars;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panelPosition;
        private System.Windows.Forms.RadioButton radioLong;
        private System.Windows.Forms.RadioButton radioShort;
        private System.Windows.Forms.Panel panelInitialStop;
        private System.Windows.Forms.CheckBox chkCalcInitialStop;
        private System.Windows.Forms.TabPage txtStops;
        private BelbeNix.BullScript.SyntaxTextBox scriptInitialStop;
        private System.Windows.Forms.CheckBox chkEnableProtectiveStop;
        private System.Windows.Forms.Panel panelProtectiveStop;
        private System.Windows.Forms.CheckBox chkUseClosingPriceAsStopThreshold;
        private System.Windows.Forms.CheckBox chkSetExitPriceToInitialStop;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Panel panelProfitStop;
        private System.Windows.Forms.CheckBox chkSetExitPriceToProfitStop;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtProfitStopInactivityDelay;
        private System.Windows.Forms.CheckBox chkProfitStopInactivityDelay;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkProfitStop;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button cmdStopScriptHelper;
        private System.Windows.Forms.RadioButton radioVolAverage;
        private System.Windows.Forms.RadioButton radioVolExit;
        private System.Windows.Forms.RadioButton radioVolEntry;
        private System.Windows.Forms.RadioButton radioVolLowest;
        private System.Windows.Forms.CheckBox chkEnablePriceFilter;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Panel panelScan;
        private System.Windows.Forms.TextBox txtCurrencyMult;
        private System.Windows.Forms.TextBox txtVolumeMult;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.CheckBox chkSuspendFileProcessing;
        private System.Windows.Forms.DateTimePicker dateEndRecord;
        private System.Windows.Forms.CheckBox chkEndRecord;
        private System.Windows.Forms.DateTimePicker dateStartRecord;
        private System.Windows.Forms.CheckBox chkStartRecord;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel panelThreshold;
        private System.Windows.Forms.TextBox txtPyramidThresholdAmount;
        private System.Windows.Forms.Label lblPyramidThreshold;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.ComboBox cmbPyramidThresholdType;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.TextBox txtProfitStop;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox txtProtectiveStopInactivityDelay;
        private System.Windows.Forms.CheckBox chkProtectiveStopInactivityDelay;

		#endregion

		public TradeEditor()
		{
			InitializeComponent();

			// Gives the pyramid combo a valid index from the start. This raises
			// SelectedIndexChanged, but with the pyramid checkbox still clear the getter reports
			// Disabled.
			cmbPyramidMethod.SelectedIndex = 0;
			// Runs UpdateScanUI with null, which hides the scan panel until a caller assigns a
			// real scan.
			Scan = null;		
			Icon = Preferences.AppIcon;
            Themes.ApplyThemes(this);

            // Exit trigger and exit price scripts are validated with this prefix, the same one
            // ValidateChanges prepends to the initial stop script; the entry editors keep the
            // empty prefix set in the designer.
            exitTrigger.ScriptValidationPrefix = Trade.ExitScriptValidationPrefix;
            exitPrice.ScriptValidationPrefix = Trade.ExitScriptValidationPrefix;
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabEntry = new System.Windows.Forms.TabPage();
            this.entryTrigger = new BelbeNix.BullScan.TradeSim.TriggerEditor();
            this.panelTradePyramids = new System.Windows.Forms.Panel();
            this.panelThreshold = new System.Windows.Forms.Panel();
            this.cmbPyramidThresholdType = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtPyramidThresholdAmount = new System.Windows.Forms.TextBox();
            this.lblPyramidThreshold = new System.Windows.Forms.Label();
            this.txtMaxPyramid = new System.Windows.Forms.TextBox();
            this.cmbPyramidMethod = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.chkTradePyramids = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.entryPrice = new BelbeNix.BullScan.TradeSim.PriceEditor();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabExit = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.txtForceExitAfterNBars = new System.Windows.Forms.TextBox();
            this.chkForceExitAfterNBars = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtIgnoreExitsForNBars = new System.Windows.Forms.TextBox();
            this.chkIgnoreExitsForNBars = new System.Windows.Forms.CheckBox();
            this.exitTrigger = new BelbeNix.BullScan.TradeSim.TriggerEditor();
            this.label9 = new System.Windows.Forms.Label();
            this.exitPrice = new BelbeNix.BullScan.TradeSim.PriceEditor();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtStops = new System.Windows.Forms.TabPage();
            this.label15 = new System.Windows.Forms.Label();
            this.panelProfitStop = new System.Windows.Forms.Panel();
            this.chkSetExitPriceToProfitStop = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtProfitStopInactivityDelay = new System.Windows.Forms.TextBox();
            this.chkProfitStopInactivityDelay = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtProfitStop = new System.Windows.Forms.TextBox();
            this.chkProfitStop = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.chkCalcInitialStop = new System.Windows.Forms.CheckBox();
            this.panelInitialStop = new System.Windows.Forms.Panel();
            this.cmdStopScriptHelper = new System.Windows.Forms.Button();
            this.panelProtectiveStop = new System.Windows.Forms.Panel();
            this.label22 = new System.Windows.Forms.Label();
            this.txtProtectiveStopInactivityDelay = new System.Windows.Forms.TextBox();
            this.chkProtectiveStopInactivityDelay = new System.Windows.Forms.CheckBox();
            this.chkUseClosingPriceAsStopThreshold = new System.Windows.Forms.CheckBox();
            this.chkSetExitPriceToInitialStop = new System.Windows.Forms.CheckBox();
            this.chkEnableProtectiveStop = new System.Windows.Forms.CheckBox();
            this.scriptInitialStop = new BelbeNix.BullScript.SyntaxTextBox();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.panelScan = new System.Windows.Forms.Panel();
            this.txtCurrencyMult = new System.Windows.Forms.TextBox();
            this.txtVolumeMult = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.chkSuspendFileProcessing = new System.Windows.Forms.CheckBox();
            this.dateEndRecord = new System.Windows.Forms.DateTimePicker();
            this.chkEndRecord = new System.Windows.Forms.CheckBox();
            this.dateStartRecord = new System.Windows.Forms.DateTimePicker();
            this.chkStartRecord = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.chkEnablePriceFilter = new System.Windows.Forms.CheckBox();
            this.panelPosition = new System.Windows.Forms.Panel();
            this.radioShort = new System.Windows.Forms.RadioButton();
            this.radioLong = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.grpMaxVolume = new System.Windows.Forms.GroupBox();
            this.radioVolAverage = new System.Windows.Forms.RadioButton();
            this.radioVolExit = new System.Windows.Forms.RadioButton();
            this.radioVolEntry = new System.Windows.Forms.RadioButton();
            this.radioVolLowest = new System.Windows.Forms.RadioButton();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabEntry.SuspendLayout();
            this.panelTradePyramids.SuspendLayout();
            this.panelThreshold.SuspendLayout();
            this.tabExit.SuspendLayout();
            this.txtStops.SuspendLayout();
            this.panelProfitStop.SuspendLayout();
            this.panelInitialStop.SuspendLayout();
            this.panelProtectiveStop.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.panelScan.SuspendLayout();
            this.panelPosition.SuspendLayout();
            this.grpMaxVolume.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabEntry);
            this.tabControl1.Controls.Add(this.tabExit);
            this.tabControl1.Controls.Add(this.txtStops);
            this.tabControl1.Controls.Add(this.tabGeneral);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(672, 400);
            this.tabControl1.TabIndex = 0;
            // 
            // tabEntry
            // 
            this.tabEntry.Controls.Add(this.entryTrigger);
            this.tabEntry.Controls.Add(this.panelTradePyramids);
            this.tabEntry.Controls.Add(this.chkTradePyramids);
            this.tabEntry.Controls.Add(this.label7);
            this.tabEntry.Controls.Add(this.entryPrice);
            this.tabEntry.Controls.Add(this.label3);
            this.tabEntry.Controls.Add(this.label1);
            this.tabEntry.Location = new System.Drawing.Point(4, 22);
            this.tabEntry.Name = "tabEntry";
            this.tabEntry.Size = new System.Drawing.Size(664, 374);
            this.tabEntry.TabIndex = 1;
            this.tabEntry.Text = "Entry";
            // 
            // entryTrigger
            // 
            this.entryTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.entryTrigger.Location = new System.Drawing.Point(32, 32);
            this.entryTrigger.Name = "entryTrigger";
            this.entryTrigger.ScriptValidationPrefix = "";
            this.entryTrigger.Size = new System.Drawing.Size(608, 136);
            this.entryTrigger.TabIndex = 7;
            this.entryTrigger.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelTradePyramids
            // 
            this.panelTradePyramids.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelTradePyramids.Controls.Add(this.panelThreshold);
            this.panelTradePyramids.Controls.Add(this.txtMaxPyramid);
            this.panelTradePyramids.Controls.Add(this.cmbPyramidMethod);
            this.panelTradePyramids.Controls.Add(this.label11);
            this.panelTradePyramids.Controls.Add(this.label8);
            this.panelTradePyramids.Location = new System.Drawing.Point(32, 288);
            this.panelTradePyramids.Name = "panelTradePyramids";
            this.panelTradePyramids.Size = new System.Drawing.Size(384, 80);
            this.panelTradePyramids.TabIndex = 6;
            // 
            // panelThreshold
            // 
            this.panelThreshold.Controls.Add(this.cmbPyramidThresholdType);
            this.panelThreshold.Controls.Add(this.label20);
            this.panelThreshold.Controls.Add(this.txtPyramidThresholdAmount);
            this.panelThreshold.Controls.Add(this.lblPyramidThreshold);
            this.panelThreshold.Location = new System.Drawing.Point(0, 32);
            this.panelThreshold.Name = "panelThreshold";
            this.panelThreshold.Size = new System.Drawing.Size(376, 24);
            this.panelThreshold.TabIndex = 6;
            // 
            // cmbPyramidThresholdType
            // 
            this.cmbPyramidThresholdType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPyramidThresholdType.Items.AddRange(new object[] {
            "Exit Price",
            "Entry Price",
            "Daily Range"});
            this.cmbPyramidThresholdType.Location = new System.Drawing.Point(264, 0);
            this.cmbPyramidThresholdType.Name = "cmbPyramidThresholdType";
            this.cmbPyramidThresholdType.Size = new System.Drawing.Size(96, 21);
            this.cmbPyramidThresholdType.TabIndex = 8;
            this.cmbPyramidThresholdType.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(184, 2);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(88, 16);
            this.label20.TabIndex = 7;
            this.label20.Text = "as measured by";
            // 
            // txtPyramidThresholdAmount
            // 
            this.txtPyramidThresholdAmount.Location = new System.Drawing.Point(104, 0);
            this.txtPyramidThresholdAmount.Name = "txtPyramidThresholdAmount";
            this.txtPyramidThresholdAmount.Size = new System.Drawing.Size(72, 20);
            this.txtPyramidThresholdAmount.TabIndex = 6;
            this.txtPyramidThresholdAmount.Text = "";
            this.txtPyramidThresholdAmount.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblPyramidThreshold
            // 
            this.lblPyramidThreshold.Name = "lblPyramidThreshold";
            this.lblPyramidThreshold.Size = new System.Drawing.Size(104, 16);
            this.lblPyramidThreshold.TabIndex = 5;
            this.lblPyramidThreshold.Text = "Dollar threshold:";
            // 
            // txtMaxPyramid
            // 
            this.txtMaxPyramid.Location = new System.Drawing.Point(104, 56);
            this.txtMaxPyramid.Name = "txtMaxPyramid";
            this.txtMaxPyramid.Size = new System.Drawing.Size(72, 20);
            this.txtMaxPyramid.TabIndex = 5;
            this.txtMaxPyramid.Text = "";
            this.txtMaxPyramid.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbPyramidMethod
            // 
            this.cmbPyramidMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPyramidMethod.Items.AddRange(new object[] {
            "Entry Trigger found",
            "Dollar Profit exceeded",
            "Dollar Profit and Entry Trigger found",
            "Dollar Profit or Entry Trigger found",
            "Percent Profit exceeded",
            "Percent Profit and Entry Trigger found",
            "Percent Profit or Entry Trigger found"});
            this.cmbPyramidMethod.Location = new System.Drawing.Point(104, 8);
            this.cmbPyramidMethod.Name = "cmbPyramidMethod";
            this.cmbPyramidMethod.Size = new System.Drawing.Size(256, 21);
            this.cmbPyramidMethod.TabIndex = 3;
            this.cmbPyramidMethod.SelectedIndexChanged += new System.EventHandler(this.cmbPyramidMethod_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(0, 56);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(112, 16);
            this.label11.TabIndex = 2;
            this.label11.Text = "Max pyramid height:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(0, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Pyramid when:";
            // 
            // chkTradePyramids
            // 
            this.chkTradePyramids.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkTradePyramids.Location = new System.Drawing.Point(32, 272);
            this.chkTradePyramids.Name = "chkTradePyramids";
            this.chkTradePyramids.Size = new System.Drawing.Size(160, 16);
            this.chkTradePyramids.TabIndex = 5;
            this.chkTradePyramids.Text = "Enable Trade Pyramids";
            this.chkTradePyramids.CheckedChanged += new System.EventHandler(this.chkTradePyramids_CheckedChanged);
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label7.Location = new System.Drawing.Point(16, 256);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(104, 16);
            this.label7.TabIndex = 4;
            this.label7.Text = "Trade Pyramiding";
            // 
            // entryPrice
            // 
            this.entryPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.entryPrice.DefaultScript = "(H+L)/2";
            this.entryPrice.IsInitialStop = false;
            this.entryPrice.Location = new System.Drawing.Point(32, 200);
            this.entryPrice.Name = "entryPrice";
            this.entryPrice.ScriptValidationPrefix = "";
            this.entryPrice.Size = new System.Drawing.Size(608, 48);
            this.entryPrice.TabIndex = 3;
            this.entryPrice.TradeLabel = "entry";
            this.entryPrice.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(16, 184);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 16);
            this.label3.TabIndex = 1;
            this.label3.Text = "Entry Price:";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Entry Condition:";
            // 
            // tabExit
            // 
            this.tabExit.Controls.Add(this.label12);
            this.tabExit.Controls.Add(this.txtForceExitAfterNBars);
            this.tabExit.Controls.Add(this.chkForceExitAfterNBars);
            this.tabExit.Controls.Add(this.label10);
            this.tabExit.Controls.Add(this.txtIgnoreExitsForNBars);
            this.tabExit.Controls.Add(this.chkIgnoreExitsForNBars);
            this.tabExit.Controls.Add(this.exitTrigger);
            this.tabExit.Controls.Add(this.label9);
            this.tabExit.Controls.Add(this.exitPrice);
            this.tabExit.Controls.Add(this.label4);
            this.tabExit.Controls.Add(this.label2);
            this.tabExit.Location = new System.Drawing.Point(4, 22);
            this.tabExit.Name = "tabExit";
            this.tabExit.Size = new System.Drawing.Size(664, 374);
            this.tabExit.TabIndex = 2;
            this.tabExit.Text = "Exit";
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label12.Location = new System.Drawing.Point(168, 297);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(32, 16);
            this.label12.TabIndex = 15;
            this.label12.Text = "bars";
            // 
            // txtForceExitAfterNBars
            // 
            this.txtForceExitAfterNBars.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtForceExitAfterNBars.Location = new System.Drawing.Point(128, 296);
            this.txtForceExitAfterNBars.Name = "txtForceExitAfterNBars";
            this.txtForceExitAfterNBars.Size = new System.Drawing.Size(32, 20);
            this.txtForceExitAfterNBars.TabIndex = 14;
            this.txtForceExitAfterNBars.Text = "100";
            this.txtForceExitAfterNBars.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkForceExitAfterNBars
            // 
            this.chkForceExitAfterNBars.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkForceExitAfterNBars.Location = new System.Drawing.Point(32, 296);
            this.chkForceExitAfterNBars.Name = "chkForceExitAfterNBars";
            this.chkForceExitAfterNBars.Size = new System.Drawing.Size(104, 16);
            this.chkForceExitAfterNBars.TabIndex = 13;
            this.chkForceExitAfterNBars.Text = "Force exit after";
            this.chkForceExitAfterNBars.CheckedChanged += new System.EventHandler(this.chkForceExitAfterNBars_CheckedChanged);
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label10.Location = new System.Drawing.Point(168, 272);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(32, 16);
            this.label10.TabIndex = 12;
            this.label10.Text = "bars";
            // 
            // txtIgnoreExitsForNBars
            // 
            this.txtIgnoreExitsForNBars.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtIgnoreExitsForNBars.Location = new System.Drawing.Point(128, 272);
            this.txtIgnoreExitsForNBars.Name = "txtIgnoreExitsForNBars";
            this.txtIgnoreExitsForNBars.Size = new System.Drawing.Size(32, 20);
            this.txtIgnoreExitsForNBars.TabIndex = 11;
            this.txtIgnoreExitsForNBars.Text = "3";
            this.txtIgnoreExitsForNBars.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkIgnoreExitsForNBars
            // 
            this.chkIgnoreExitsForNBars.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkIgnoreExitsForNBars.Location = new System.Drawing.Point(32, 272);
            this.chkIgnoreExitsForNBars.Name = "chkIgnoreExitsForNBars";
            this.chkIgnoreExitsForNBars.Size = new System.Drawing.Size(104, 16);
            this.chkIgnoreExitsForNBars.TabIndex = 10;
            this.chkIgnoreExitsForNBars.Text = "Ignore exits for";
            this.chkIgnoreExitsForNBars.CheckedChanged += new System.EventHandler(this.chkIgnoreExitsForNBars_CheckedChanged);
            // 
            // exitTrigger
            // 
            this.exitTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.exitTrigger.Location = new System.Drawing.Point(32, 32);
            this.exitTrigger.Name = "exitTrigger";
            this.exitTrigger.ScriptValidationPrefix = "";
            this.exitTrigger.Size = new System.Drawing.Size(608, 136);
            this.exitTrigger.TabIndex = 9;
            this.exitTrigger.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label9.Location = new System.Drawing.Point(16, 256);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(96, 16);
            this.label9.TabIndex = 7;
            this.label9.Text = "Exit Settings";
            // 
            // exitPrice
            // 
            this.exitPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.exitPrice.DefaultScript = "(H+L)/2";
            this.exitPrice.IsInitialStop = false;
            this.exitPrice.Location = new System.Drawing.Point(32, 200);
            this.exitPrice.Name = "exitPrice";
            this.exitPrice.ScriptValidationPrefix = "";
            this.exitPrice.Size = new System.Drawing.Size(608, 48);
            this.exitPrice.TabIndex = 6;
            this.exitPrice.TradeLabel = "exit";
            this.exitPrice.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.Location = new System.Drawing.Point(16, 184);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = "Exit Price:";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(16, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(128, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Exit Condition:";
            // 
            // txtStops
            // 
            this.txtStops.Controls.Add(this.label15);
            this.txtStops.Controls.Add(this.panelProfitStop);
            this.txtStops.Controls.Add(this.label6);
            this.txtStops.Controls.Add(this.txtProfitStop);
            this.txtStops.Controls.Add(this.chkProfitStop);
            this.txtStops.Controls.Add(this.label14);
            this.txtStops.Controls.Add(this.chkCalcInitialStop);
            this.txtStops.Controls.Add(this.panelInitialStop);
            this.txtStops.Location = new System.Drawing.Point(4, 22);
            this.txtStops.Name = "txtStops";
            this.txtStops.Size = new System.Drawing.Size(664, 374);
            this.txtStops.TabIndex = 3;
            this.txtStops.Text = "Stops";
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label15.Location = new System.Drawing.Point(16, 272);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(128, 16);
            this.label15.TabIndex = 17;
            this.label15.Text = "Profit Stop:";
            // 
            // panelProfitStop
            // 
            this.panelProfitStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelProfitStop.Controls.Add(this.chkSetExitPriceToProfitStop);
            this.panelProfitStop.Controls.Add(this.label13);
            this.panelProfitStop.Controls.Add(this.txtProfitStopInactivityDelay);
            this.panelProfitStop.Controls.Add(this.chkProfitStopInactivityDelay);
            this.panelProfitStop.Location = new System.Drawing.Point(48, 320);
            this.panelProfitStop.Name = "panelProfitStop";
            this.panelProfitStop.Size = new System.Drawing.Size(200, 40);
            this.panelProfitStop.TabIndex = 16;
            // 
            // chkSetExitPriceToProfitStop
            // 
            this.chkSetExitPriceToProfitStop.Location = new System.Drawing.Point(0, 24);
            this.chkSetExitPriceToProfitStop.Name = "chkSetExitPriceToProfitStop";
            this.chkSetExitPriceToProfitStop.Size = new System.Drawing.Size(184, 16);
            this.chkSetExitPriceToProfitStop.TabIndex = 18;
            this.chkSetExitPriceToProfitStop.Text = "Exit at profit stop price";
            this.chkSetExitPriceToProfitStop.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(158, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(32, 16);
            this.label13.TabIndex = 17;
            this.label13.Text = "bars";
            // 
            // txtProfitStopInactivityDelay
            // 
            this.txtProfitStopInactivityDelay.Location = new System.Drawing.Point(120, 0);
            this.txtProfitStopInactivityDelay.Name = "txtProfitStopInactivityDelay";
            this.txtProfitStopInactivityDelay.Size = new System.Drawing.Size(32, 20);
            this.txtProfitStopInactivityDelay.TabIndex = 15;
            this.txtProfitStopInactivityDelay.Text = "1";
            this.txtProfitStopInactivityDelay.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkProfitStopInactivityDelay
            // 
            this.chkProfitStopInactivityDelay.Name = "chkProfitStopInactivityDelay";
            this.chkProfitStopInactivityDelay.Size = new System.Drawing.Size(128, 16);
            this.chkProfitStopInactivityDelay.TabIndex = 16;
            this.chkProfitStopInactivityDelay.Text = "Ignore profit stop for";
            this.chkProfitStopInactivityDelay.CheckedChanged += new System.EventHandler(this.chkProfitStopInactivityDelay_CheckedChanged);
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.Location = new System.Drawing.Point(168, 296);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 16);
            this.label6.TabIndex = 15;
            this.label6.Text = "%";
            // 
            // txtProfitStop
            // 
            this.txtProfitStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtProfitStop.Location = new System.Drawing.Point(136, 296);
            this.txtProfitStop.Name = "txtProfitStop";
            this.txtProfitStop.Size = new System.Drawing.Size(32, 20);
            this.txtProfitStop.TabIndex = 14;
            this.txtProfitStop.Text = "0";
            this.txtProfitStop.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkProfitStop
            // 
            this.chkProfitStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkProfitStop.Location = new System.Drawing.Point(32, 296);
            this.chkProfitStop.Name = "chkProfitStop";
            this.chkProfitStop.Size = new System.Drawing.Size(144, 16);
            this.chkProfitStop.TabIndex = 13;
            this.chkProfitStop.Text = "Use profit stop of";
            this.chkProfitStop.CheckedChanged += new System.EventHandler(this.chkProfitStop_CheckedChanged);
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label14.Location = new System.Drawing.Point(16, 16);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(128, 16);
            this.label14.TabIndex = 2;
            this.label14.Text = "Initial Stop:";
            // 
            // chkCalcInitialStop
            // 
            this.chkCalcInitialStop.Location = new System.Drawing.Point(32, 40);
            this.chkCalcInitialStop.Name = "chkCalcInitialStop";
            this.chkCalcInitialStop.Size = new System.Drawing.Size(160, 16);
            this.chkCalcInitialStop.TabIndex = 1;
            this.chkCalcInitialStop.Text = "Calculate Initial Stop:";
            this.chkCalcInitialStop.CheckedChanged += new System.EventHandler(this.chkCalcInitialStop_CheckedChanged);
            // 
            // panelInitialStop
            // 
            this.panelInitialStop.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelInitialStop.Controls.Add(this.cmdStopScriptHelper);
            this.panelInitialStop.Controls.Add(this.panelProtectiveStop);
            this.panelInitialStop.Controls.Add(this.chkEnableProtectiveStop);
            this.panelInitialStop.Controls.Add(this.scriptInitialStop);
            this.panelInitialStop.Location = new System.Drawing.Point(32, 56);
            this.panelInitialStop.Name = "panelInitialStop";
            this.panelInitialStop.Size = new System.Drawing.Size(616, 200);
            this.panelInitialStop.TabIndex = 0;
            // 
            // cmdStopScriptHelper
            // 
            this.cmdStopScriptHelper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdStopScriptHelper.Location = new System.Drawing.Point(560, 96);
            this.cmdStopScriptHelper.Name = "cmdStopScriptHelper";
            this.cmdStopScriptHelper.Size = new System.Drawing.Size(56, 24);
            this.cmdStopScriptHelper.TabIndex = 87;
            this.cmdStopScriptHelper.Text = "Editor";
            this.cmdStopScriptHelper.Click += new System.EventHandler(this.cmdStopScriptHelper_Click);
            // 
            // panelProtectiveStop
            // 
            this.panelProtectiveStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelProtectiveStop.Controls.Add(this.label22);
            this.panelProtectiveStop.Controls.Add(this.txtProtectiveStopInactivityDelay);
            this.panelProtectiveStop.Controls.Add(this.chkProtectiveStopInactivityDelay);
            this.panelProtectiveStop.Controls.Add(this.chkUseClosingPriceAsStopThreshold);
            this.panelProtectiveStop.Controls.Add(this.chkSetExitPriceToInitialStop);
            this.panelProtectiveStop.Location = new System.Drawing.Point(16, 128);
            this.panelProtectiveStop.Name = "panelProtectiveStop";
            this.panelProtectiveStop.Size = new System.Drawing.Size(240, 80);
            this.panelProtectiveStop.TabIndex = 86;
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(182, 9);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(32, 16);
            this.label22.TabIndex = 92;
            this.label22.Text = "bars";
            // 
            // txtProtectiveStopInactivityDelay
            // 
            this.txtProtectiveStopInactivityDelay.Location = new System.Drawing.Point(144, 8);
            this.txtProtectiveStopInactivityDelay.Name = "txtProtectiveStopInactivityDelay";
            this.txtProtectiveStopInactivityDelay.Size = new System.Drawing.Size(32, 20);
            this.txtProtectiveStopInactivityDelay.TabIndex = 90;
            this.txtProtectiveStopInactivityDelay.Text = "1";
            this.txtProtectiveStopInactivityDelay.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkProtectiveStopInactivityDelay
            // 
            this.chkProtectiveStopInactivityDelay.Location = new System.Drawing.Point(0, 8);
            this.chkProtectiveStopInactivityDelay.Name = "chkProtectiveStopInactivityDelay";
            this.chkProtectiveStopInactivityDelay.Size = new System.Drawing.Size(152, 16);
            this.chkProtectiveStopInactivityDelay.TabIndex = 91;
            this.chkProtectiveStopInactivityDelay.Text = "Ignore protective stop for";
            this.chkProtectiveStopInactivityDelay.CheckedChanged += new System.EventHandler(this.chkProtectiveStopInactivityDelay_CheckedChanged);
            // 
            // chkUseClosingPriceAsStopThreshold
            // 
            this.chkUseClosingPriceAsStopThreshold.Location = new System.Drawing.Point(0, 56);
            this.chkUseClosingPriceAsStopThreshold.Name = "chkUseClosingPriceAsStopThreshold";
            this.chkUseClosingPriceAsStopThreshold.Size = new System.Drawing.Size(208, 16);
            this.chkUseClosingPriceAsStopThreshold.TabIndex = 89;
            this.chkUseClosingPriceAsStopThreshold.Text = "Use closing price as stop threshold";
            this.chkUseClosingPriceAsStopThreshold.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSetExitPriceToInitialStop
            // 
            this.chkSetExitPriceToInitialStop.Location = new System.Drawing.Point(0, 32);
            this.chkSetExitPriceToInitialStop.Name = "chkSetExitPriceToInitialStop";
            this.chkSetExitPriceToInitialStop.Size = new System.Drawing.Size(184, 16);
            this.chkSetExitPriceToInitialStop.TabIndex = 88;
            this.chkSetExitPriceToInitialStop.Text = "Set exit price to initial stop price";
            this.chkSetExitPriceToInitialStop.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkEnableProtectiveStop
            // 
            this.chkEnableProtectiveStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkEnableProtectiveStop.Checked = true;
            this.chkEnableProtectiveStop.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkEnableProtectiveStop.Location = new System.Drawing.Point(0, 112);
            this.chkEnableProtectiveStop.Name = "chkEnableProtectiveStop";
            this.chkEnableProtectiveStop.Size = new System.Drawing.Size(200, 16);
            this.chkEnableProtectiveStop.TabIndex = 85;
            this.chkEnableProtectiveStop.Text = "Use initial stop as protective stop";
            this.chkEnableProtectiveStop.CheckedChanged += new System.EventHandler(this.chkEnableProtectiveStop_CheckedChanged);
            // 
            // scriptInitialStop
            // 
            this.scriptInitialStop.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptInitialStop.BackColor = System.Drawing.SystemColors.Window;
            this.scriptInitialStop.DetectUrls = false;
            this.scriptInitialStop.Font = new System.Drawing.Font("Courier New", 11F);
            this.scriptInitialStop.Name = "scriptInitialStop";
            this.scriptInitialStop.Size = new System.Drawing.Size(616, 96);
            this.scriptInitialStop.TabIndex = 84;
            this.scriptInitialStop.Text = "";
            this.scriptInitialStop.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.txtDescription);
            this.tabGeneral.Controls.Add(this.label21);
            this.tabGeneral.Controls.Add(this.panelScan);
            this.tabGeneral.Controls.Add(this.label16);
            this.tabGeneral.Controls.Add(this.chkEnablePriceFilter);
            this.tabGeneral.Controls.Add(this.panelPosition);
            this.tabGeneral.Controls.Add(this.label5);
            this.tabGeneral.Controls.Add(this.grpMaxVolume);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Size = new System.Drawing.Size(664, 374);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "General";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(96, 40);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(320, 20);
            this.txtDescription.TabIndex = 21;
            this.txtDescription.Text = "";
            this.txtDescription.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(32, 40);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(64, 16);
            this.label21.TabIndex = 20;
            this.label21.Text = "Description:";
            // 
            // panelScan
            // 
            this.panelScan.Controls.Add(this.txtCurrencyMult);
            this.panelScan.Controls.Add(this.txtVolumeMult);
            this.panelScan.Controls.Add(this.label19);
            this.panelScan.Controls.Add(this.label18);
            this.panelScan.Controls.Add(this.chkSuspendFileProcessing);
            this.panelScan.Controls.Add(this.dateEndRecord);
            this.panelScan.Controls.Add(this.chkEndRecord);
            this.panelScan.Controls.Add(this.dateStartRecord);
            this.panelScan.Controls.Add(this.chkStartRecord);
            this.panelScan.Controls.Add(this.label17);
            this.panelScan.Location = new System.Drawing.Point(16, 248);
            this.panelScan.Name = "panelScan";
            this.panelScan.Size = new System.Drawing.Size(408, 96);
            this.panelScan.TabIndex = 19;
            // 
            // txtCurrencyMult
            // 
            this.txtCurrencyMult.Location = new System.Drawing.Point(352, 48);
            this.txtCurrencyMult.Name = "txtCurrencyMult";
            this.txtCurrencyMult.Size = new System.Drawing.Size(48, 20);
            this.txtCurrencyMult.TabIndex = 28;
            this.txtCurrencyMult.Text = "1";
            this.txtCurrencyMult.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtVolumeMult
            // 
            this.txtVolumeMult.Location = new System.Drawing.Point(352, 24);
            this.txtVolumeMult.Name = "txtVolumeMult";
            this.txtVolumeMult.Size = new System.Drawing.Size(48, 20);
            this.txtVolumeMult.TabIndex = 27;
            this.txtVolumeMult.Text = "1";
            this.txtVolumeMult.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(256, 24);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(96, 16);
            this.label19.TabIndex = 26;
            this.label19.Text = "Volume Multiplier:";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(256, 48);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(104, 16);
            this.label18.TabIndex = 25;
            this.label18.Text = "Currency Multiplier:";
            // 
            // chkSuspendFileProcessing
            // 
            this.chkSuspendFileProcessing.Location = new System.Drawing.Point(16, 72);
            this.chkSuspendFileProcessing.Name = "chkSuspendFileProcessing";
            this.chkSuspendFileProcessing.Size = new System.Drawing.Size(160, 16);
            this.chkSuspendFileProcessing.TabIndex = 24;
            this.chkSuspendFileProcessing.Text = "Suppress File Processing";
            this.chkSuspendFileProcessing.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // dateEndRecord
            // 
            this.dateEndRecord.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateEndRecord.Location = new System.Drawing.Point(136, 48);
            this.dateEndRecord.Name = "dateEndRecord";
            this.dateEndRecord.Size = new System.Drawing.Size(96, 20);
            this.dateEndRecord.TabIndex = 23;
            this.dateEndRecord.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkEndRecord
            // 
            this.chkEndRecord.Location = new System.Drawing.Point(16, 48);
            this.chkEndRecord.Name = "chkEndRecord";
            this.chkEndRecord.Size = new System.Drawing.Size(128, 16);
            this.chkEndRecord.TabIndex = 22;
            this.chkEndRecord.Text = "Ignore trades after:";
            this.chkEndRecord.CheckedChanged += new System.EventHandler(this.chkEndRecord_CheckedChanged);
            // 
            // dateStartRecord
            // 
            this.dateStartRecord.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStartRecord.Location = new System.Drawing.Point(136, 24);
            this.dateStartRecord.Name = "dateStartRecord";
            this.dateStartRecord.Size = new System.Drawing.Size(96, 20);
            this.dateStartRecord.TabIndex = 21;
            this.dateStartRecord.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkStartRecord
            // 
            this.chkStartRecord.Location = new System.Drawing.Point(16, 24);
            this.chkStartRecord.Name = "chkStartRecord";
            this.chkStartRecord.Size = new System.Drawing.Size(128, 16);
            this.chkStartRecord.TabIndex = 20;
            this.chkStartRecord.Text = "Ignore trades before:";
            this.chkStartRecord.CheckedChanged += new System.EventHandler(this.chkStartRecord_CheckedChanged);
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(208, 16);
            this.label17.TabIndex = 19;
            this.label17.Text = "Settings for all Systems in this Scan:";
            // 
            // label16
            // 
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label16.Location = new System.Drawing.Point(16, 16);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(264, 16);
            this.label16.TabIndex = 8;
            this.label16.Text = "Settings for this Trade System:";
            // 
            // chkEnablePriceFilter
            // 
            this.chkEnablePriceFilter.Location = new System.Drawing.Point(32, 216);
            this.chkEnablePriceFilter.Name = "chkEnablePriceFilter";
            this.chkEnablePriceFilter.Size = new System.Drawing.Size(144, 16);
            this.chkEnablePriceFilter.TabIndex = 7;
            this.chkEnablePriceFilter.Text = "Enable price filter";
            this.chkEnablePriceFilter.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelPosition
            // 
            this.panelPosition.Controls.Add(this.radioShort);
            this.panelPosition.Controls.Add(this.radioLong);
            this.panelPosition.Location = new System.Drawing.Point(96, 64);
            this.panelPosition.Name = "panelPosition";
            this.panelPosition.Size = new System.Drawing.Size(152, 16);
            this.panelPosition.TabIndex = 6;
            // 
            // radioShort
            // 
            this.radioShort.Location = new System.Drawing.Point(56, 0);
            this.radioShort.Name = "radioShort";
            this.radioShort.Size = new System.Drawing.Size(80, 16);
            this.radioShort.TabIndex = 1;
            this.radioShort.Text = "Short";
            this.radioShort.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioLong
            // 
            this.radioLong.Name = "radioLong";
            this.radioLong.Size = new System.Drawing.Size(64, 16);
            this.radioLong.TabIndex = 0;
            this.radioLong.Text = "Long";
            this.radioLong.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(32, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 16);
            this.label5.TabIndex = 5;
            this.label5.Text = "Position:";
            // 
            // grpMaxVolume
            // 
            this.grpMaxVolume.Controls.Add(this.radioVolAverage);
            this.grpMaxVolume.Controls.Add(this.radioVolExit);
            this.grpMaxVolume.Controls.Add(this.radioVolEntry);
            this.grpMaxVolume.Controls.Add(this.radioVolLowest);
            this.grpMaxVolume.Location = new System.Drawing.Point(32, 88);
            this.grpMaxVolume.Name = "grpMaxVolume";
            this.grpMaxVolume.Size = new System.Drawing.Size(248, 120);
            this.grpMaxVolume.TabIndex = 4;
            this.grpMaxVolume.TabStop = false;
            this.grpMaxVolume.Text = "Maximum Volume";
            // 
            // radioVolAverage
            // 
            this.radioVolAverage.Location = new System.Drawing.Point(16, 96);
            this.radioVolAverage.Name = "radioVolAverage";
            this.radioVolAverage.Size = new System.Drawing.Size(216, 16);
            this.radioVolAverage.TabIndex = 3;
            this.radioVolAverage.Text = "Use average volume of entry and exit";
            this.radioVolAverage.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioVolExit
            // 
            this.radioVolExit.Location = new System.Drawing.Point(16, 72);
            this.radioVolExit.Name = "radioVolExit";
            this.radioVolExit.Size = new System.Drawing.Size(152, 16);
            this.radioVolExit.TabIndex = 2;
            this.radioVolExit.Text = "Use volume at exit";
            this.radioVolExit.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioVolEntry
            // 
            this.radioVolEntry.Location = new System.Drawing.Point(16, 48);
            this.radioVolEntry.Name = "radioVolEntry";
            this.radioVolEntry.Size = new System.Drawing.Size(152, 16);
            this.radioVolEntry.TabIndex = 1;
            this.radioVolEntry.Text = "Use volume at entry";
            this.radioVolEntry.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioVolLowest
            // 
            this.radioVolLowest.Location = new System.Drawing.Point(16, 24);
            this.radioVolLowest.Name = "radioVolLowest";
            this.radioVolLowest.Size = new System.Drawing.Size(224, 16);
            this.radioVolLowest.TabIndex = 0;
            this.radioVolLowest.Text = "Use the lowest volume of entry and exit";
            this.radioVolLowest.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(608, 416);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(528, 416);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(72, 24);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // TradeEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(688, 446);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.tabControl1);
            this.MinimumSize = new System.Drawing.Size(696, 480);
            this.Name = "TradeEditor";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Trade System Editor";
            this.tabControl1.ResumeLayout(false);
            this.tabEntry.ResumeLayout(false);
            this.panelTradePyramids.ResumeLayout(false);
            this.panelThreshold.ResumeLayout(false);
            this.tabExit.ResumeLayout(false);
            this.txtStops.ResumeLayout(false);
            this.panelProfitStop.ResumeLayout(false);
            this.panelInitialStop.ResumeLayout(false);
            this.panelProtectiveStop.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.panelScan.ResumeLayout(false);
            this.panelPosition.ResumeLayout(false);
            this.grpMaxVolume.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Setting a trade rejects null and at once refreshes every trade control from it; the
		/// attributes keep the designer from showing or serializing the property.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Trade Trade
		{
			get
			{
				return _trade;
			}
			set
			{
				if (value == null) 
					throw new ArgumentNullException("Trade");
				_trade = value;

				UpdateTradeUI();
			}
		}

		/// <summary>
		/// Unlike Trade, null is accepted here and means no scan settings are edited.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TradeSimScan Scan
		{
			get
			{
				return _scan;
			}
			set
			{
				_scan = value;
				UpdateScanUI();
			}
		}
	
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BullScript.Parser Parser
		{
			get
			{
				return _parser;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Parser");
				// The parser must be non-null. It is pushed into the four price and trigger
				// editors, while the initial stop script is parsed only in ValidateChanges.
				_parser  = value;
				entryPrice.Parser = value;
				entryTrigger.Parser = value;
				exitPrice.Parser = value;
				exitTrigger.Parser = value;
			}
		}
		
		/// <summary>
		/// Maps between the pyramid enum and the checkbox plus combo. The getter returns Disabled
		/// whenever the checkbox is clear, otherwise the combo index plus one; for example, index
		/// 2, Dollar Profit and Entry Trigger found, yields enum value 3. The combo item order must
		/// match the enum order.
		/// </summary>
		private TradePyramids TradePyramids
		{
			get
			{
				if (!chkTradePyramids.Checked)
					return TradePyramids.Disabled;
				else
					return (TradePyramids) cmbPyramidMethod.SelectedIndex + 1;
			}
			set
			{
				if (value == TradePyramids.Disabled)
				{
					chkTradePyramids.Checked = false;
					panelTradePyramids.Enabled = false;
				}
				else
				{
					// The checkbox is set before SelectedIndex. Changing the index raises
					// cmbPyramidMethod_SelectedIndexChanged, which reads the getter, and with the
					// box already checked it sees the new method instead of Disabled.
					chkTradePyramids.Checked = true;
					panelTradePyramids.Enabled = true;
					try
					{
						// The combo has seven items, so a value whose number minus one lies
						// outside 0 to 6 throws here and is reported below as an
						// ArgumentException.
						cmbPyramidMethod.SelectedIndex = ((int) value) -1;

						// Only the pure trigger method has no profit threshold, so every other
						// method enables the threshold amount and type.
						bool usesThreshold = (value != TradePyramids.Trigger);
						lblPyramidThreshold.Enabled = usesThreshold;
						panelThreshold.Enabled = usesThreshold;

						if ((value == TradePyramids.PercentProfit) || (value == TradePyramids.PercentProfitAndTrigger) || 
							(value == TradePyramids.PercentProfitOrTrigger))
							lblPyramidThreshold.Text = "Percent Threshold:";
						if ((value == TradePyramids.DollarProfit) || (value == TradePyramids.DollarProfitAndTrigger) || 
							(value == TradePyramids.DollarProfitOrTrigger))
							lblPyramidThreshold.Text = "Dollar Threshold:";

					}
					catch
					{
						throw new ArgumentException("Unknown value", "TradePyramids");
					}
				}

			}
		}


		/// <summary>
		/// Copies every Trade field into the controls. It is called only from the Trade setter, so
		/// Trade is non-null here, and sentinel values become cleared checkboxes with their text
		/// boxes disabled.
		/// </summary>
		private void UpdateTradeUI()
		{
			entryPrice.TradePrice = Trade.EntryPrice;
			entryTrigger.TradeTrigger = Trade.EntryTrigger;
            TradePyramids = Trade.TradePyramids;
            // A disabled pyramid has no meaningful height, so the box is given 100 as a starting
            // value in case the user enables pyramids.
            if (Trade.TradePyramids == TradePyramids.Disabled)
                txtMaxPyramid.Text = "100";
            else
                txtMaxPyramid.Text = Trade.PyramidMaxHeight.ToString();

            txtPyramidThresholdAmount.Text = Trade.PyramidThreshold.ToString();
            // The threshold type enum is used directly as the combo index, and ApplyChanges casts
            // back the same way, so both depend on the item order Exit Price, Entry Price, Daily
            // Range.
            cmbPyramidThresholdType.SelectedIndex = (int)Trade.PyramidThresholdType;

			exitPrice.TradePrice = Trade.ExitPrice;
			exitTrigger.TradeTrigger = Trade.ExitTrigger;
            // int.MinValue means no time stop; otherwise the bar count is shown. When it is
            // disabled, the text box keeps its previous text, which is 100 from the designer.
            chkForceExitAfterNBars.Checked = (Trade.TimeStop != int.MinValue);
            txtForceExitAfterNBars.Enabled = (Trade.TimeStop != int.MinValue);
            if (txtForceExitAfterNBars.Enabled) txtForceExitAfterNBars.Text = Trade.TimeStop.ToString();
            chkIgnoreExitsForNBars.Checked = (Trade.ExitTriggerDelay != int.MinValue);
            txtIgnoreExitsForNBars.Enabled = (Trade.ExitTriggerDelay != int.MinValue);
            if (txtIgnoreExitsForNBars.Enabled) txtIgnoreExitsForNBars.Text = Trade.ExitTriggerDelay.ToString();

            // A null script means no initial stop. Checking the box raises
            // chkCalcInitialStop_CheckedChanged, which may put the example script into an empty
            // box; the else branch below then overwrites it with the real script.
            chkCalcInitialStop.Checked = (Trade.InitialStopScript != null);
            panelInitialStop.Enabled = chkCalcInitialStop.Checked;
            // The delay controls are reset first so that a trade without a protective stop delay
            // does not inherit what was shown for a previous trade.
            chkProtectiveStopInactivityDelay.Checked = false;
            txtProtectiveStopInactivityDelay.Text = "1";
            // Without an initial stop, the protective stop options return to defaults (protective
            // stop on, both exit options off), so enabling the stop later starts from a known
            // state.
            if (Trade.InitialStopScript == null)
            {
                chkEnableProtectiveStop.Checked = true;
                panelProtectiveStop.Enabled = true;
                chkSetExitPriceToInitialStop.Checked = false;
                chkUseClosingPriceAsStopThreshold.Checked = false;
            }
            else
            {
                scriptInitialStop.Text = Trade.InitialStopScript;
                chkEnableProtectiveStop.Checked = Trade.EnableProtectiveStop;
                panelProtectiveStop.Enabled = Trade.EnableProtectiveStop;
                if (Trade.EnableProtectiveStop)
                {
                    chkSetExitPriceToInitialStop.Checked = Trade.SetExitPriceToInitialStop;
                    chkUseClosingPriceAsStopThreshold.Checked = Trade.UseClosingPriceAsStopThreshold;
                    // A delay of 0 or less means no delay. For example, 3 checks the box and shows
                    // 3, while 0 leaves the box clear and the text at 1.
                    chkProtectiveStopInactivityDelay.Checked = (Trade.ProtectiveStopInactivityDelay > 0);
                    if (Trade.ProtectiveStopInactivityDelay > 0)
                        txtProtectiveStopInactivityDelay.Text = Trade.ProtectiveStopInactivityDelay.ToString();
                }

            }
            // Set from the checkbox directly because the checkbox handler runs only when Checked
            // actually changes, which may not have happened above.
            txtProtectiveStopInactivityDelay.Enabled = chkProtectiveStopInactivityDelay.Checked;

            // decimal.MinValue marks no profit stop. When it is disabled, the percentage, delay
            // and exit-price controls keep whatever they last showed.
            chkProfitStop.Checked = (Trade.ProfitStopPercent != decimal.MinValue);
            txtProfitStop.Enabled = chkProfitStop.Checked;
            panelProfitStop.Enabled = chkProfitStop.Checked;

            if (Trade.ProfitStopPercent != decimal.MinValue)
            {
                txtProfitStop.Text = Trade.ProfitStopPercent.ToString();
                chkProfitStopInactivityDelay.Checked = (Trade.ProfitStopInactivityDelay > 0);
                if (chkProfitStopInactivityDelay.Checked)
                    txtProfitStopInactivityDelay.Text = Trade.ProfitStopInactivityDelay.ToString();
                else
                    txtProfitStopInactivityDelay.Text = "1";
                chkSetExitPriceToProfitStop.Checked = Trade.SetExitPriceToProfitStop;
            }

            txtProfitStopInactivityDelay.Enabled = chkProfitStopInactivityDelay.Checked;

			txtDescription.Text = Trade.Description;

			// If the trade holds neither position type, both radios stay clear and ApplyChanges
			// then leaves PositionType unchanged.
			radioLong.Checked = (Trade.PositionType == PositionType.Long);
			radioShort.Checked = (Trade.PositionType == PositionType.Short);

			radioVolLowest.Checked = (Trade.VolumeType == VolumeType.Lowest);
			radioVolEntry.Checked = (Trade.VolumeType == VolumeType.Entry);
			radioVolExit.Checked = (Trade.VolumeType == VolumeType.Exit);
			radioVolAverage.Checked = (Trade.VolumeType == VolumeType.Average);
			chkEnablePriceFilter.Checked = Trade.EnablePriceFilter;
		}

		/// <summary>
		/// Shows scan settings only when a scan is assigned. DateTime.MinValue and
		/// DateTime.MaxValue mean no start and no end bound, and the pickers get a date only for a
		/// real bound, since those extremes lie outside the range a DateTimePicker accepts.
		/// </summary>
		private void UpdateScanUI()
		{
			if (Scan == null)
			{
				panelScan.Visible = false;
				return;
			}
			panelScan.Visible = true;

			txtVolumeMult.Text = Scan.VolumeMultiplier.ToString();
			txtCurrencyMult.Text = Scan.CurrencyMultiplier.ToString();
			chkSuspendFileProcessing.Checked = Scan.SuppressFileProcessing;
			chkStartRecord.Checked = (Scan.StartRecordDate != DateTime.MinValue);
			dateStartRecord.Enabled = chkStartRecord.Checked;
			if (chkStartRecord.Checked)
				dateStartRecord.Value = Scan.StartRecordDate;
			chkEndRecord.Checked = (Scan.EndRecordDate != DateTime.MaxValue);
			dateEndRecord.Enabled = chkEndRecord.Checked;
			if (chkEndRecord.Checked)
				dateEndRecord.Value = Scan.EndRecordDate;
		}

		/// <summary>
		/// Returns true when the text parses as an int of at least minVal. Empty text, letters,
		/// numbers beyond the int range and values below minVal all reach the catch, which shows
		/// the message and returns false; with minVal 0, "0" passes and "-1" fails.
		/// </summary>
		private bool CheckInt(TextBox textBox, int minVal, String message)
		{
			try
			{
				if (int.Parse(textBox.Text) < minVal)
					throw new ApplicationException();
				return true;
			}
			catch
			{
				MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
		}

		/// <summary>
		/// Same pattern for decimals: any value of zero or more passes, so "0" and "2.5" succeed
		/// while "-1" or "abc" show the message. Parsing follows the current culture's number
		/// format.
		/// </summary>
		private bool CheckDecimal(TextBox textBox, string message)
		{
			try
			{
				if (decimal.Parse(textBox.Text) < 0)
					throw new ArgumentOutOfRangeException();
				return true;
			}
			catch
			{
				MessageBox.Show(message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
		}

		/// <summary>
		/// Checks the controls tab by tab and stops at the first problem, showing one message that
		/// names its tab. Returns true only when everything passed and the user accepted any
		/// warnings, and options whose checkbox is clear are skipped.
		/// </summary>
		private bool ValidateChanges()
		{
            // A threshold amount is needed only when the method is not the pure trigger method.
            if (chkTradePyramids.Checked &&
                (TradePyramids != TradePyramids.Trigger) &&
                !CheckDecimal(txtPyramidThresholdAmount, "Please enter a valid number for the trade pyramid threshold.\r\n(Located on the Entry tab)"))
                return false;
           
            if (chkTradePyramids.Checked && 
				!CheckInt(txtMaxPyramid, 0, "Please enter a positive whole number for the max pyramid height.\r\n(Located on the Entry tab)"))
				return false;
			string error;
			// Entry scripts are validated with the parser alone, without the exit prefix.
			error = entryTrigger.TradeTrigger.Validate(Parser);
			if (error != null)
			{
				MessageBox.Show("The following problem was found with the Entry Trigger script:\r\n" + error + "\r\n(Located on the Entry tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			error = entryPrice.TradePrice.Validate(Parser);
			if (error != null)
			{
				MessageBox.Show("The following problem was found with the Entry Price script:\r\n" + error + "\r\n(Located on the Entry tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			if (chkForceExitAfterNBars.Checked && !CheckInt(txtForceExitAfterNBars, 0, "Please enter a valid positive whole number for 'Force exit after'.\r\n(Located on the Exit tab)"))
				return false;
			if (chkIgnoreExitsForNBars.Checked && !CheckInt(txtIgnoreExitsForNBars, 0, "Please enter a valid positive whole number for 'Ignore exit for'.\r\n(Located on the Exit tab)"))
				return false;

            // Exit scripts are validated with the prefix the constructor gave their editors.
            error = exitTrigger.TradeTrigger.Validate(Parser, exitTrigger.ScriptValidationPrefix);
            if (error != null)
            {
                MessageBox.Show("The following problem was found with the Exit Trigger script:\r\n" + error + "\r\n(Located on the Exit tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            error = exitPrice.TradePrice.Validate(Parser, exitPrice.ScriptValidationPrefix);
            if (error != null)
            {
                MessageBox.Show("The following problem was found with the Exit Price script:\r\n" + error + "\r\n(Located on the Exit tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

			// Enabled reads false when the initial stop or protective stop panel holding this box
			// is disabled, so a leftover tick inside a disabled panel is not checked.
			if (chkProtectiveStopInactivityDelay.Checked && chkProtectiveStopInactivityDelay.Enabled && 
				!CheckInt(txtProtectiveStopInactivityDelay, 0, 
				"Please enter a positive whole number for 'Ignore protective stop for bars'.\r\n(Located on the Stops tab)"))
				return false;

            if (chkProfitStop.Checked)
            {
                if (chkProfitStopInactivityDelay.Checked && !CheckInt(txtProfitStopInactivityDelay, 0,
                    "Please enter a positive whole number for 'Ignore profit stop for bars'.\r\n(Located on the Stops tab)"))
                    return false;
                if (!CheckDecimal(txtProfitStop, "Please enter a valid number for the profit stop percentage.\r\n(Located on the Stops tab)"))
                    return false;
            }

			if (chkCalcInitialStop.Checked)
			{
				// The initial stop is checked as an exit-side script by prepending the same prefix
				// the exit editors use.
				string script = Trade.ExitScriptValidationPrefix + scriptInitialStop.Text;
				error = ScriptBuilder.CheckUserScript(Parser, script, true, false);
				if (error != null)
				{
					MessageBox.Show("The following problem was found with the Initial Stop script:\r\n" + error + "\r\n(Located on the Stops tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
				
			}

			// Equal dates pass; only a start date strictly after the end date is rejected.
			if (chkStartRecord.Checked && chkEndRecord.Checked && (dateStartRecord.Value > dateEndRecord.Value))
			{
				MessageBox.Show("The 'ignore trades before' date is after the 'ignore trades after' date.\r\n(Located on the General tab)", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// The multipliers are checked even when the scan panel is hidden. The boxes then hold
			// their last shown text, which is 1 from the designer if no scan was ever shown.
			if (!CheckDecimal(txtVolumeMult, "Please enter a valid number for the volume multiplier.\r\n(Located on the General tab)"))
				return false;
			if (!CheckDecimal(txtCurrencyMult, "Please enter a valid number for the currency multiplier.\r\n(Located on the General tab)"))
				return false;

			// These are warnings rather than errors: OK lets the user continue, and Cancel returns
			// false so the dialog stays open.
			if (entryTrigger.IsEmpty && (DialogResult.Cancel == MessageBox.Show("Warning: You have not entered any entry conditions.\r\nWithout an entry conditions no trades will be recorded.\r\nDo you want to continue anyway?", 
				Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation)))
				return false;
			// The exit warning appears only when nothing can close a trade: no exit trigger, no
			// time stop, no profit stop and no initial stop acting as a protective stop.
			if (exitTrigger.IsEmpty && !chkForceExitAfterNBars.Checked && !chkProfitStop.Checked)
            {
                if (!(chkEnableProtectiveStop.Checked && chkCalcInitialStop.Checked))
                {
                    if (DialogResult.Cancel == MessageBox.Show("Warning: You have not entered any exit conditions or stops.\r\nWithout any exit conditions or stops no trades will exit.\r\nDo you want to continue anyway?",
                        Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
                        return false;
                }
            }
            return true;
		}

		/// <summary>
		/// Writes every control back into Trade and, if present, Scan. It runs only after
		/// ValidateChanges passed, so the parses are expected to succeed; each is still wrapped in
		/// an empty catch, which keeps the previous property value if parsing fails. Disabled
		/// options are written as the sentinels UpdateTradeUI reads back.
		/// </summary>
		private void ApplyChanges()
		{
			if (Trade == null)
				throw new System.InvalidOperationException("Trade has not been set");
			
			Trade.EntryPrice = entryPrice.TradePrice;
            Trade.EntryTrigger = entryTrigger.TradeTrigger;

            // When pyramids are disabled, PyramidMaxHeight, PyramidThreshold and
            // PyramidThresholdType keep their previous values.
            Trade.TradePyramids = TradePyramids;
            if (Trade.TradePyramids != TradePyramids.Disabled)
				try
				{
					Trade.PyramidMaxHeight = int.Parse(txtMaxPyramid.Text);
				}
				catch {}

            if (Trade.TradePyramids != TradePyramids.Disabled && Trade.TradePyramids != TradePyramids.Trigger)
            {
                try
                {
                    Trade.PyramidThreshold = decimal.Parse(txtPyramidThresholdAmount.Text);
                }
                catch { }
                Trade.PyramidThresholdType = (PyramidThresholdType)cmbPyramidThresholdType.SelectedIndex;
            }

			Trade.ExitPrice = exitPrice.TradePrice;
			Trade.ExitTrigger = exitTrigger.TradeTrigger;

			if (chkIgnoreExitsForNBars.Checked)
				try
				{
					Trade.ExitTriggerDelay = int.Parse(txtIgnoreExitsForNBars.Text);
				}
				catch {}
			else
				Trade.ExitTriggerDelay = int.MinValue;

			if (chkForceExitAfterNBars.Checked)
				try
				{
					Trade.TimeStop = int.Parse(txtForceExitAfterNBars.Text);
				}
				catch {}
			else
				Trade.TimeStop = int.MinValue;

            // Reset first so that every path which does not set a delay stores 0, meaning no
            // delay.
            Trade.ProtectiveStopInactivityDelay = 0;
            // Turning off the initial stop clears the script to null and clears every protective
            // stop flag that depends on it.
            if (!chkCalcInitialStop.Checked)
            {
                Trade.InitialStopScript = null;
                Trade.EnableProtectiveStop = false;
                Trade.SetExitPriceToInitialStop = false;
                Trade.UseClosingPriceAsStopThreshold = false;
            }
            else
            {
                Trade.InitialStopScript = scriptInitialStop.Text;
                Trade.EnableProtectiveStop = chkEnableProtectiveStop.Checked;
                if (chkEnableProtectiveStop.Checked)
                {                    
                    Trade.SetExitPriceToInitialStop = chkSetExitPriceToInitialStop.Checked;
                    Trade.UseClosingPriceAsStopThreshold = chkUseClosingPriceAsStopThreshold.Checked;                
                    if (chkProtectiveStopInactivityDelay.Checked)
                    {
                        try
                        {
                            Trade.ProtectiveStopInactivityDelay = int.Parse(txtProtectiveStopInactivityDelay.Text);
                        }
                        catch { }
                    }
                }
                else
                {
                    Trade.SetExitPriceToInitialStop = false;
                    Trade.UseClosingPriceAsStopThreshold = false;
                    Trade.ProtectiveStopInactivityDelay = 0;
                }
            }

            if (!chkProfitStop.Checked)
            {
                Trade.ProfitStopPercent = decimal.MinValue;
                Trade.ProfitStopInactivityDelay = 0;
                Trade.SetExitPriceToProfitStop = false;                
            }
            else
            {
                try
                {
                    Trade.ProfitStopPercent = decimal.Parse(txtProfitStop.Text);
                }
                catch { }

                if (!chkProfitStopInactivityDelay.Checked)
                    Trade.ProfitStopInactivityDelay = 0;
                else
                {
                    try
                    {
                        Trade.ProfitStopInactivityDelay = int.Parse(txtProfitStopInactivityDelay.Text); 
                    }
                    catch { }
                }

                Trade.SetExitPriceToProfitStop = chkSetExitPriceToProfitStop.Checked;                     
            } 

            Trade.Description = txtDescription.Text;

			// Radio buttons are read one by one; if none is checked, the previous value stays.
			if (radioLong.Checked)
				Trade.PositionType = PositionType.Long;
			if (radioShort.Checked)
				Trade.PositionType = PositionType.Short;

			if (radioVolLowest.Checked)
				Trade.VolumeType = VolumeType.Lowest;
			if (radioVolEntry.Checked)
				Trade.VolumeType = VolumeType.Entry;
			if (radioVolExit.Checked)
				Trade.VolumeType = VolumeType.Exit;
			if (radioVolAverage.Checked)
				Trade.VolumeType = VolumeType.Average;

			Trade.EnablePriceFilter = chkEnablePriceFilter.Checked;

			// Scan-wide settings are written only when a scan was assigned; a cleared date
			// checkbox stores DateTime.MinValue or DateTime.MaxValue as an open bound.
			if (Scan != null)
			{
				try
				{
					Scan.VolumeMultiplier = decimal.Parse(txtVolumeMult.Text);
				}
				catch {}
				try
				{
					Scan.CurrencyMultiplier = decimal.Parse(txtCurrencyMult.Text);
				}
				catch {}

				Scan.SuppressFileProcessing = chkSuspendFileProcessing.Checked;
				if (chkStartRecord.Checked)
					Scan.StartRecordDate = dateStartRecord.Value;
				else
					Scan.StartRecordDate = DateTime.MinValue;
				if (chkEndRecord.Checked)
					Scan.EndRecordDate = dateEndRecord.Value;
				else
					Scan.EndRecordDate = DateTime.MaxValue;
			}
		}

		/// <summary>
		/// Every edit handler funnels into this method; its body is empty, so the call has no
		/// effect.
		/// </summary>
		private void PropertyChanged()
		{
		}

		/// <summary>
		/// The OK button has no DialogResult of its own, so a failed validation leaves the form
		/// open; only a full pass applies the changes and closes with OK.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			if (ValidateChanges())
			{
				ApplyChanges();
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Closes without ApplyChanges, so Trade and Scan keep their values; the button is also the
		/// form's CancelButton, so Escape does the same.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void PropertyChanged(object sender, System.EventArgs e)
		{
			PropertyChanged();
		}

		private void chkTradePyramids_CheckedChanged(object sender, System.EventArgs e)
		{
			// Index 0 is Entry Trigger found, the only method without a threshold, hence the index
			// test instead of the enum.
			panelTradePyramids.Enabled = chkTradePyramids.Checked;
			bool usesThreshold = (cmbPyramidMethod.SelectedIndex != 0);
			lblPyramidThreshold.Enabled = usesThreshold;
			panelThreshold.Enabled = usesThreshold;
			PropertyChanged();
		}

		private void cmbPyramidMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Reads the getter, which returns Disabled while the checkbox is clear; Disabled
			// counts as using a threshold and leaves the label text unchanged. Selecting Percent
			// Profit exceeded, index 4, sets the label to Percent threshold.
			TradePyramids tpCode = TradePyramids; 
			bool usesThreshold = ( tpCode != TradePyramids.Trigger);
			lblPyramidThreshold.Enabled = usesThreshold;
			panelThreshold.Enabled = usesThreshold;

			if ((tpCode == TradePyramids.PercentProfit) || (tpCode == TradePyramids.PercentProfitAndTrigger) || 
				(tpCode == TradePyramids.PercentProfitOrTrigger))
				lblPyramidThreshold.Text = "Percent threshold:";
			if ((tpCode == TradePyramids.DollarProfit) || (tpCode == TradePyramids.DollarProfitAndTrigger) || 
				(tpCode == TradePyramids.DollarProfitOrTrigger))
                lblPyramidThreshold.Text = "Dollar threshold:";

			PropertyChanged();
		}

		private void chkIgnoreExitsForNBars_CheckedChanged(object sender, System.EventArgs e)
		{
			txtIgnoreExitsForNBars.Enabled = chkIgnoreExitsForNBars.Checked;
			PropertyChanged();
		}

		private void chkForceExitAfterNBars_CheckedChanged(object sender, System.EventArgs e)
		{
			txtForceExitAfterNBars.Enabled = chkForceExitAfterNBars.Checked;
			PropertyChanged();
		}

		private void chkEnableProtectiveStop_CheckedChanged(object sender, System.EventArgs e)
		{
			panelProtectiveStop.Enabled = chkEnableProtectiveStop.Checked;
			PropertyChanged();
		}

        private void chkProfitStop_CheckedChanged(object sender, System.EventArgs e)
        {
            panelProfitStop.Enabled = chkProfitStop.Checked;
            txtProfitStop.Enabled = chkProfitStop.Checked;
            PropertyChanged();
        }
        private void chkProfitStopInactivityDelay_CheckedChanged(object sender, EventArgs e)
        {
            txtProfitStopInactivityDelay.Enabled = chkProfitStopInactivityDelay.Checked;
            PropertyChanged();
        }

		private void chkCalcInitialStop_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enables the initial stop panel together with the box. Checking it with an empty
			// script inserts ExampleInitialStop as a hint, and unchecking removes that text only
			// if it is still the unchanged example, ignoring surrounding spaces, so a real script
			// survives.
			panelInitialStop.Enabled = chkCalcInitialStop.Checked;
            if (scriptInitialStop.Text == "" && chkCalcInitialStop.Checked)
            {
                scriptInitialStop.Text = ExampleInitialStop;
            }
            if (scriptInitialStop.Text.Trim() == ExampleInitialStop && !chkCalcInitialStop.Checked)
            {
                scriptInitialStop.Text = "";
            }
			PropertyChanged();
		}

		private void cmdStopScriptHelper_Click(object sender, System.EventArgs e)
		{
			// Opens the script helper on the current initial stop text and copies its result back
			// only when the user presses OK; the using block disposes the dialog either way.
			using (ScriptHelper dlg = new ScriptHelper())
			{
				dlg.Script = scriptInitialStop.Text;
				dlg.ShowName = false;
				dlg.WholeFormula = false;
				dlg.Parser = Parser;
				if (DialogResult.OK == dlg.ShowDialog(ParentForm))
				{
					scriptInitialStop.Text = dlg.Script;
 					PropertyChanged();
				}
			}
		}

		private void chkStartRecord_CheckedChanged(object sender, System.EventArgs e)
		{
			// The picker accepts input only while its bound is enabled; ApplyChanges reads the
			// checkbox, not the picker's Enabled state.
			dateStartRecord.Enabled = chkStartRecord.Checked;
			PropertyChanged();
		}

		private void chkEndRecord_CheckedChanged(object sender, System.EventArgs e)
		{
			dateEndRecord.Enabled = chkEndRecord.Checked;
			PropertyChanged();
		}

		private void chkProtectiveStopInactivityDelay_CheckedChanged(object sender, System.EventArgs e)
		{
			txtProtectiveStopInactivityDelay.Enabled = chkProtectiveStopInactivityDelay.Checked;
			PropertyChanged();
		}
	}
}
