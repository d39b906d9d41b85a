/*
 * Edits an indicator plot's settings in a tabbed dialog: formula parameters and data set, per-plot
 * styles, horizontal lines, pane and scale placement, calculation adjustments, and a read-only
 * view of the formula. Assigning Indicator runs UpdateUI, which fills every tab from the
 * indicator. Control events then only change dialog-side copies (PlotInfo and TempHorzProps items,
 * text boxes, radios) and enable cmdApply, which is the dialog's single "dirty" flag. OK (when
 * Apply is enabled) or Apply runs ValidateForm and then ApplyChanges, which writes everything back
 * through a CompoundCommand plus some direct edits. InitialSetup and ShowParamTabFirst must be set
 * before Indicator, because UpdateUI reads them to choose the tab layout, the pane list and the
 * button layout.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.BullScript;
using BelbeNix.Charts.Commands;
using BelbeNix.Collections;
using BelbeNix.Collections.Commands;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{


	public class IndicatorProperties : Form
	{


		IndicatorPlot indicator;
		/// <summary>
		/// Property editor for the plot selected in lstPlots, hosted on the Styles tab; it is
		/// disposed and recreated on every selection change.
		/// </summary>
		PlotProps plotProps;
		/// <summary>
		/// Stops the plot check list and the show/hide-all checkbox from updating each other in a
		/// loop.
		/// </summary>
		bool suppressCheck;
		private TabControl tabControl;
		private Button cmdOk;
		private Button cmdCancel;
		private TabPage tabParams;
		private TabPage tabStyles;
		private TabPage tabHorzLines;
		private Label lblPlots;
		private Button cmdAddHLine;
		private CheckBox chkApplyToAllHLines;
		private ThicknessBox hlineWidthBox;
		private DashStyleBox hlineStyleBox;
		private ColorBox hlineColorBox;
		private Label label4;
		private Label label5;
		private Label label6;
		private ArgumentEditor argEditor;
		private Button cmdApply;
		/// <summary>
		/// Axis shown by the pane's left painter when the dialog loaded, or null if that painter
		/// was hidden; _visRight is the same for the right side.
		/// </summary>
		private ValueAxis _visLeft;
		private ValueAxis _visRight;
		/// <summary>
		/// True when every other widget on the pane that shares the indicator's value axis depends
		/// on the indicator, so the axis effectively belongs to it alone.
		/// </summary>
		private bool _onOwn;
		/// <summary>
		/// Set by any Advanced-tab adjustment control; ApplyChanges then builds a fresh
		/// ScriptAdjuster from the controls and clears it.
		/// </summary>
		private bool _scriptAdjusterChanged;
        /// <summary>
        /// Raised at the end of every ApplyChanges with the indicator as sender.
        /// </summary>
        public ChartObjectChangedEventHandler IndicatorPropChanged;
		private CheckedListBoxEx lstPlots;
		private TabPage tabFormula;
		private TabPage tabLocation;
		private ListBox lstPanes;
		private GroupBox grpScaleRadio;
		private RadioButton radioScaleNewLeft;
		private RadioButton radioScaleMergeRight;
		private RadioButton radioScaleMergeLeft;
		private RadioButton radioScaleOverlay;
		private RadioButton radioScaleNewRight;
		/// <summary>
		/// List text and paneTable key for the "create a new pane" choice, which maps to a null
		/// pane.
		/// </summary>
		private string newPane = "New Pane";
		/// <summary>
		/// Maps each lstPanes item string to its ChartPane, or to null for newPane.
		/// </summary>
		private Hashtable paneTable = new Hashtable();
		private TextBox txtHLineValue;
		private Button cmdRemoveHLine;
		private Label lblPlotPlaceholder;
		private CheckBox chkShowHideAll;
		private bool _initialSetup = true;
        private RadioButton radioScale2NewLeft;
        private RadioButton radioScale2MergeRight;
        private RadioButton radioScale2MergeLeft;
        private RadioButton radioScale2Overlay;
        private RadioButton radioScale2NewRight;
        private SyntaxTextBox rtfFormula;
        private Label label1;
        private Label label2;
        private CheckedListBoxEx lstHLines;
        private ToolTip toolTip;
        private Button cmdDefaults;
        private CheckBox chkApplyToAll;
        private TabPage tabAdvanced;
        private GroupBox groupBoxScale;
        private GroupBox groupBoxCalcAdjustments;
        private CheckBox chkConvertPeriod;
        private ComboBox cmbPeriod;
        private Label label3;
        private Label label8;
        private TextBox txtHorzShift;
        private TextBox txtVertShift;
        private CheckBox chkVertShiftPerc;
        private CheckBox chkShiftOneExtraBar;
        private CheckBox chkStacked;
        private Label lbPaneList;
        private bool _showParamTabFirst = true;
        private CheckBox chkSecuritySpecific;
        private TextBox txtSpaceToRight;
        private Label label7;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Builds the controls, applies icon and theme, then pads every tab caption with a space on
        /// each side when the display scale is above 1.
        /// </summary>
        public IndicatorProperties()
		{
			InitializeComponent();
            Icon = Preferences.AppIcon;
            BelbeNix.Controls.Themes.ApplyThemes(this);
            if (Common.Utils.dpiScale > 1)
            {
                addSpaceToTabText(tabHorzLines);
                addSpaceToTabText(tabAdvanced);
                addSpaceToTabText(tabFormula);
                addSpaceToTabText(tabLocation);
                addSpaceToTabText(tabStyles);
                addSpaceToTabText(tabParams);
            }

			
		}
        private void addSpaceToTabText(TabPage tab)
        {
            tab.Text = " " + tab.Text + " ";
        }

		/// <summary>
		/// Disposes designer-created components such as the tooltip when disposing is true.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.components = new System.ComponentModel.Container();
            BelbeNix.Controls.Dash dash0 = new BelbeNix.Controls.Dash();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabLocation = new System.Windows.Forms.TabPage();
            this.grpScaleRadio = new System.Windows.Forms.GroupBox();
            this.radioScaleNewLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeRight = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleOverlay = new System.Windows.Forms.RadioButton();
            this.radioScaleNewRight = new System.Windows.Forms.RadioButton();
            this.lbPaneList = new System.Windows.Forms.Label();
            this.lstPanes = new System.Windows.Forms.ListBox();
            this.tabParams = new System.Windows.Forms.TabPage();
            this.argEditor = new BelbeNix.BullScript.ArgumentEditor();
            this.tabStyles = new System.Windows.Forms.TabPage();
            this.chkApplyToAll = new System.Windows.Forms.CheckBox();
            this.chkShowHideAll = new System.Windows.Forms.CheckBox();
            this.lblPlotPlaceholder = new System.Windows.Forms.Label();
            this.lblPlots = new System.Windows.Forms.Label();
            this.lstPlots = new BelbeNix.Controls.CheckedListBoxEx();
            this.tabHorzLines = new System.Windows.Forms.TabPage();
            this.lstHLines = new BelbeNix.Controls.CheckedListBoxEx();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdRemoveHLine = new System.Windows.Forms.Button();
            this.chkApplyToAllHLines = new System.Windows.Forms.CheckBox();
            this.hlineWidthBox = new BelbeNix.Controls.ThicknessBox();
            this.hlineStyleBox = new BelbeNix.Controls.DashStyleBox();
            this.hlineColorBox = new BelbeNix.Controls.ColorBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cmdAddHLine = new System.Windows.Forms.Button();
            this.txtHLineValue = new System.Windows.Forms.TextBox();
            this.tabAdvanced = new System.Windows.Forms.TabPage();
            this.chkSecuritySpecific = new System.Windows.Forms.CheckBox();
            this.chkStacked = new System.Windows.Forms.CheckBox();
            this.groupBoxCalcAdjustments = new System.Windows.Forms.GroupBox();
            this.txtSpaceToRight = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.chkShiftOneExtraBar = new System.Windows.Forms.CheckBox();
            this.chkVertShiftPerc = new System.Windows.Forms.CheckBox();
            this.txtVertShift = new System.Windows.Forms.TextBox();
            this.txtHorzShift = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbPeriod = new System.Windows.Forms.ComboBox();
            this.chkConvertPeriod = new System.Windows.Forms.CheckBox();
            this.groupBoxScale = new System.Windows.Forms.GroupBox();
            this.radioScale2NewLeft = new System.Windows.Forms.RadioButton();
            this.radioScale2MergeRight = new System.Windows.Forms.RadioButton();
            this.radioScale2MergeLeft = new System.Windows.Forms.RadioButton();
            this.radioScale2Overlay = new System.Windows.Forms.RadioButton();
            this.radioScale2NewRight = new System.Windows.Forms.RadioButton();
            this.tabFormula = new System.Windows.Forms.TabPage();
            this.rtfFormula = new BelbeNix.BullScript.SyntaxTextBox();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdApply = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cmdDefaults = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabLocation.SuspendLayout();
            this.grpScaleRadio.SuspendLayout();
            this.tabParams.SuspendLayout();
            this.tabStyles.SuspendLayout();
            this.tabHorzLines.SuspendLayout();
            this.tabAdvanced.SuspendLayout();
            this.groupBoxCalcAdjustments.SuspendLayout();
            this.groupBoxScale.SuspendLayout();
            this.tabFormula.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabLocation);
            this.tabControl.Controls.Add(this.tabParams);
            this.tabControl.Controls.Add(this.tabStyles);
            this.tabControl.Controls.Add(this.tabHorzLines);
            this.tabControl.Controls.Add(this.tabAdvanced);
            this.tabControl.Controls.Add(this.tabFormula);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(424, 280);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabLocation
            // 
            this.tabLocation.Controls.Add(this.grpScaleRadio);
            this.tabLocation.Controls.Add(this.lbPaneList);
            this.tabLocation.Controls.Add(this.lstPanes);
            this.tabLocation.Location = new System.Drawing.Point(4, 22);
            this.tabLocation.Name = "tabLocation";
            this.tabLocation.Size = new System.Drawing.Size(416, 254);
            this.tabLocation.TabIndex = 4;
            this.tabLocation.Text = "Location";
            // 
            // grpScaleRadio
            // 
            this.grpScaleRadio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grpScaleRadio.Controls.Add(this.radioScaleNewLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeRight);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleOverlay);
            this.grpScaleRadio.Controls.Add(this.radioScaleNewRight);
            this.grpScaleRadio.Location = new System.Drawing.Point(208, 24);
            this.grpScaleRadio.Name = "grpScaleRadio";
            this.grpScaleRadio.Size = new System.Drawing.Size(184, 152);
            this.grpScaleRadio.TabIndex = 3;
            this.grpScaleRadio.TabStop = false;
            this.grpScaleRadio.Text = "Indicator &Scale";
            // 
            // radioScaleNewLeft
            // 
            this.radioScaleNewLeft.Checked = true;
            this.radioScaleNewLeft.Location = new System.Drawing.Point(16, 48);
            this.radioScaleNewLeft.Name = "radioScaleNewLeft";
            this.radioScaleNewLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleNewLeft.TabIndex = 5;
            this.radioScaleNewLeft.TabStop = true;
            this.radioScaleNewLeft.Text = "Display new scale on &left";
            this.toolTip.SetToolTip(this.radioScaleNewLeft, "Show or replace the left hand value axis.");
            this.radioScaleNewLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleMergeRight
            // 
            this.radioScaleMergeRight.Location = new System.Drawing.Point(16, 72);
            this.radioScaleMergeRight.Name = "radioScaleMergeRight";
            this.radioScaleMergeRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleMergeRight.TabIndex = 6;
            this.radioScaleMergeRight.Text = "Merge with scale on r&ight";
            this.toolTip.SetToolTip(this.radioScaleMergeRight, "Share the right-hand value axis. The plots should have similar values.");
            this.radioScaleMergeRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleMergeLeft
            // 
            this.radioScaleMergeLeft.Location = new System.Drawing.Point(16, 96);
            this.radioScaleMergeLeft.Name = "radioScaleMergeLeft";
            this.radioScaleMergeLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleMergeLeft.TabIndex = 7;
            this.radioScaleMergeLeft.Text = "Merge with scale on l&eft";
            this.toolTip.SetToolTip(this.radioScaleMergeLeft, "Share the left-hand value axis. The plots should have similar values.");
            this.radioScaleMergeLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleOverlay
            // 
            this.radioScaleOverlay.Location = new System.Drawing.Point(16, 120);
            this.radioScaleOverlay.Name = "radioScaleOverlay";
            this.radioScaleOverlay.Size = new System.Drawing.Size(152, 16);
            this.radioScaleOverlay.TabIndex = 8;
            this.radioScaleOverlay.Text = "&Overlay without scale";
            this.toolTip.SetToolTip(this.radioScaleOverlay, "This plot autoscales to fill the pane, but the scale is not show.");
            this.radioScaleOverlay.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleNewRight
            // 
            this.radioScaleNewRight.Location = new System.Drawing.Point(16, 24);
            this.radioScaleNewRight.Name = "radioScaleNewRight";
            this.radioScaleNewRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleNewRight.TabIndex = 4;
            this.radioScaleNewRight.Text = "Display new scale on &right";
            this.toolTip.SetToolTip(this.radioScaleNewRight, "Show or replace the right hand value axis.");
            this.radioScaleNewRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lbPaneList
            // 
            this.lbPaneList.Location = new System.Drawing.Point(16, 16);
            this.lbPaneList.Name = "lbPaneList";
            this.lbPaneList.Size = new System.Drawing.Size(80, 16);
            this.lbPaneList.TabIndex = 1;
            this.lbPaneList.Text = "Chart &Pane:";
            // 
            // lstPanes
            // 
            this.lstPanes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPanes.IntegralHeight = false;
            this.lstPanes.Location = new System.Drawing.Point(16, 32);
            this.lstPanes.Name = "lstPanes";
            this.lstPanes.Size = new System.Drawing.Size(168, 200);
            this.lstPanes.TabIndex = 2;
            this.lstPanes.SelectedIndexChanged += new System.EventHandler(this.lstPanes_SelectedIndexChanged);
            // 
            // tabParams
            // 
            this.tabParams.AutoScroll = true;
            this.tabParams.Controls.Add(this.argEditor);
            this.tabParams.Location = new System.Drawing.Point(4, 22);
            this.tabParams.Name = "tabParams";
            this.tabParams.Size = new System.Drawing.Size(416, 254);
            this.tabParams.TabIndex = 0;
            this.tabParams.Text = "Parameters";
            // 
            // argEditor
            // 
            this.argEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.argEditor.AutoScroll = true;
            this.argEditor.DataSet = null;
            this.argEditor.Location = new System.Drawing.Point(16, 16);
            this.argEditor.MarkerChecked = false;
            this.argEditor.Name = "argEditor";
            this.argEditor.ShowMarkerOption = false;
            this.argEditor.ShowMarkerOutputs = false;
            this.argEditor.ShowOutputs = false;
            this.argEditor.Size = new System.Drawing.Size(384, 224);
            this.argEditor.TabIndex = 9;
            this.argEditor.ArgumentChanged += new System.EventHandler(this.PropertyChanged);
            this.argEditor.DataSetChanged += new System.EventHandler(this.DataSetChanged);
            // 
            // tabStyles
            // 
            this.tabStyles.Controls.Add(this.chkApplyToAll);
            this.tabStyles.Controls.Add(this.chkShowHideAll);
            this.tabStyles.Controls.Add(this.lblPlotPlaceholder);
            this.tabStyles.Controls.Add(this.lblPlots);
            this.tabStyles.Controls.Add(this.lstPlots);
            this.tabStyles.Location = new System.Drawing.Point(4, 22);
            this.tabStyles.Name = "tabStyles";
            this.tabStyles.Size = new System.Drawing.Size(416, 254);
            this.tabStyles.TabIndex = 1;
            this.tabStyles.Text = "Styles";
            // 
            // chkApplyToAll
            // 
            this.chkApplyToAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.chkApplyToAll.Location = new System.Drawing.Point(216, 224);
            this.chkApplyToAll.Name = "chkApplyToAll";
            this.chkApplyToAll.Size = new System.Drawing.Size(192, 16);
            this.chkApplyToAll.TabIndex = 17;
            this.chkApplyToAll.Text = "Apply to all";
            this.chkApplyToAll.CheckedChanged += new System.EventHandler(this.chkApplyToAll_CheckedChanged);
            // 
            // chkShowHideAll
            // 
            this.chkShowHideAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkShowHideAll.Location = new System.Drawing.Point(16, 224);
            this.chkShowHideAll.Name = "chkShowHideAll";
            this.chkShowHideAll.Size = new System.Drawing.Size(128, 16);
            this.chkShowHideAll.TabIndex = 12;
            this.chkShowHideAll.Text = "Show/hide all items";
            this.chkShowHideAll.CheckedChanged += new System.EventHandler(this.chkShowHideAll_CheckedChanged);
            // 
            // lblPlotPlaceholder
            // 
            this.lblPlotPlaceholder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPlotPlaceholder.Location = new System.Drawing.Point(216, 32);
            this.lblPlotPlaceholder.Name = "lblPlotPlaceholder";
            this.lblPlotPlaceholder.Size = new System.Drawing.Size(104, 16);
            this.lblPlotPlaceholder.TabIndex = 16;
            this.lblPlotPlaceholder.Text = "Place Holder";
            this.lblPlotPlaceholder.Visible = false;
            // 
            // lblPlots
            // 
            this.lblPlots.Location = new System.Drawing.Point(16, 16);
            this.lblPlots.Name = "lblPlots";
            this.lblPlots.Size = new System.Drawing.Size(104, 16);
            this.lblPlots.TabIndex = 10;
            this.lblPlots.Text = "Displayed &Plots:";
            // 
            // lstPlots
            // 
            this.lstPlots.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstPlots.Location = new System.Drawing.Point(16, 32);
            this.lstPlots.Name = "lstPlots";
            this.lstPlots.SingleClickTick = true;
            this.lstPlots.Size = new System.Drawing.Size(168, 184);
            this.lstPlots.TabIndex = 11;
            this.lstPlots.DrawItemEx += new BelbeNix.Controls.CheckedListBoxEx.CheckedDrawItemEventHandler(this.lstPlots_DrawItemEx);
            this.lstPlots.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstPlots_ItemCheck);
            this.lstPlots.SelectedIndexChanged += new System.EventHandler(this.lstPlots_SelectedIndexChanged);
            this.lstPlots.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstPlots_MouseDown);
            // 
            // tabHorzLines
            // 
            this.tabHorzLines.Controls.Add(this.lstHLines);
            this.tabHorzLines.Controls.Add(this.label2);
            this.tabHorzLines.Controls.Add(this.label1);
            this.tabHorzLines.Controls.Add(this.cmdRemoveHLine);
            this.tabHorzLines.Controls.Add(this.chkApplyToAllHLines);
            this.tabHorzLines.Controls.Add(this.hlineWidthBox);
            this.tabHorzLines.Controls.Add(this.hlineStyleBox);
            this.tabHorzLines.Controls.Add(this.hlineColorBox);
            this.tabHorzLines.Controls.Add(this.label4);
            this.tabHorzLines.Controls.Add(this.label5);
            this.tabHorzLines.Controls.Add(this.label6);
            this.tabHorzLines.Controls.Add(this.cmdAddHLine);
            this.tabHorzLines.Controls.Add(this.txtHLineValue);
            this.tabHorzLines.Location = new System.Drawing.Point(4, 22);
            this.tabHorzLines.Name = "tabHorzLines";
            this.tabHorzLines.Size = new System.Drawing.Size(416, 254);
            this.tabHorzLines.TabIndex = 2;
            this.tabHorzLines.Text = "Horizontal Lines";
            // 
            // lstHLines
            // 
            this.lstHLines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstHLines.Location = new System.Drawing.Point(16, 32);
            this.lstHLines.Name = "lstHLines";
            this.lstHLines.SingleClickTick = true;
            this.lstHLines.Size = new System.Drawing.Size(128, 169);
            this.lstHLines.TabIndex = 11;
            this.lstHLines.DrawItemEx += new BelbeNix.Controls.CheckedListBoxEx.CheckedDrawItemEventHandler(this.lstHLines_DrawItemEx);
            this.lstHLines.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstHLines_ItemCheck);
            this.lstHLines.SelectedIndexChanged += new System.EventHandler(this.lstHLines_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(168, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 24);
            this.label2.TabIndex = 14;
            this.label2.Text = "&Price/Value:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "&Horizontal Lines:";
            // 
            // cmdRemoveHLine
            // 
            this.cmdRemoveHLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRemoveHLine.Location = new System.Drawing.Point(80, 208);
            this.cmdRemoveHLine.Name = "cmdRemoveHLine";
            this.cmdRemoveHLine.Size = new System.Drawing.Size(64, 24);
            this.cmdRemoveHLine.TabIndex = 13;
            this.cmdRemoveHLine.Text = "&Remove";
            this.cmdRemoveHLine.Click += new System.EventHandler(this.cmdRemoveHLine_Click);
            // 
            // chkApplyToAllHLines
            // 
            this.chkApplyToAllHLines.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkApplyToAllHLines.Location = new System.Drawing.Point(240, 208);
            this.chkApplyToAllHLines.Name = "chkApplyToAllHLines";
            this.chkApplyToAllHLines.Size = new System.Drawing.Size(104, 24);
            this.chkApplyToAllHLines.TabIndex = 22;
            this.chkApplyToAllHLines.Text = "&Apply to all horizontal lines";
            this.chkApplyToAllHLines.CheckedChanged += new System.EventHandler(this.chkApplyToAllHLines_CheckedChanged);
            // 
            // hlineWidthBox
            // 
            this.hlineWidthBox.Location = new System.Drawing.Point(240, 128);
            this.hlineWidthBox.Name = "hlineWidthBox";
            this.hlineWidthBox.Size = new System.Drawing.Size(104, 24);
            this.hlineWidthBox.TabIndex = 21;
            this.hlineWidthBox.Thickness = 1;
            this.hlineWidthBox.ThicknessChanged += new System.EventHandler(this.hlineWidthBox_ThicknessChanged);
            // 
            // hlineStyleBox
            // 
            this.hlineStyleBox.Dash = dash0;
            this.hlineStyleBox.LineWidth = 2;
            this.hlineStyleBox.Location = new System.Drawing.Point(240, 96);
            this.hlineStyleBox.Name = "hlineStyleBox";
            this.hlineStyleBox.Size = new System.Drawing.Size(104, 24);
            this.hlineStyleBox.TabIndex = 19;
            this.hlineStyleBox.DashStyleChanged += new System.EventHandler(this.hlineStyleBox_DashStyleChanged);
            // 
            // hlineColorBox
            // 
            this.hlineColorBox.Color = System.Drawing.SystemColors.WindowText;
            this.hlineColorBox.Location = new System.Drawing.Point(240, 64);
            this.hlineColorBox.Name = "hlineColorBox";
            this.hlineColorBox.Size = new System.Drawing.Size(104, 24);
            this.hlineColorBox.TabIndex = 17;
            this.hlineColorBox.ColorChanged += new System.EventHandler(this.hlineColorBox_ColorChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(168, 128);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 16);
            this.label4.TabIndex = 20;
            this.label4.Text = "&Thickness:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(168, 96);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(40, 16);
            this.label5.TabIndex = 18;
            this.label5.Text = "&Style:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(168, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 16);
            this.label6.TabIndex = 16;
            this.label6.Text = "&Colour:";
            // 
            // cmdAddHLine
            // 
            this.cmdAddHLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddHLine.Location = new System.Drawing.Point(16, 208);
            this.cmdAddHLine.Name = "cmdAddHLine";
            this.cmdAddHLine.Size = new System.Drawing.Size(64, 24);
            this.cmdAddHLine.TabIndex = 12;
            this.cmdAddHLine.Text = "A&dd";
            this.cmdAddHLine.Click += new System.EventHandler(this.cmdAddHLine_Click);
            // 
            // txtHLineValue
            // 
            this.txtHLineValue.Location = new System.Drawing.Point(240, 32);
            this.txtHLineValue.Name = "txtHLineValue";
            this.txtHLineValue.Size = new System.Drawing.Size(104, 20);
            this.txtHLineValue.TabIndex = 15;
            this.txtHLineValue.TextChanged += new System.EventHandler(this.txtHLineValue_TextChanged);
            this.txtHLineValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtHLineValue_KeyDown);
            // 
            // tabAdvanced
            // 
            this.tabAdvanced.Controls.Add(this.chkSecuritySpecific);
            this.tabAdvanced.Controls.Add(this.chkStacked);
            this.tabAdvanced.Controls.Add(this.groupBoxCalcAdjustments);
            this.tabAdvanced.Controls.Add(this.groupBoxScale);
            this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tabAdvanced.Name = "tabAdvanced";
            this.tabAdvanced.Size = new System.Drawing.Size(416, 254);
            this.tabAdvanced.TabIndex = 5;
            this.tabAdvanced.Text = "Advanced";
            // 
            // chkSecuritySpecific
            // 
            this.chkSecuritySpecific.Location = new System.Drawing.Point(16, 226);
            this.chkSecuritySpecific.Name = "chkSecuritySpecific";
            this.chkSecuritySpecific.Size = new System.Drawing.Size(265, 16);
            this.chkSecuritySpecific.TabIndex = 37;
            this.chkSecuritySpecific.Text = "This indicator is relevant to this security only";
            this.chkSecuritySpecific.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkStacked
            // 
            this.chkStacked.Checked = true;
            this.chkStacked.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkStacked.Location = new System.Drawing.Point(16, 204);
            this.chkStacked.Name = "chkStacked";
            this.chkStacked.Size = new System.Drawing.Size(183, 16);
            this.chkStacked.TabIndex = 36;
            this.chkStacked.Text = "Stack with other indicators ";
            this.chkStacked.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // groupBoxCalcAdjustments
            // 
            this.groupBoxCalcAdjustments.Controls.Add(this.txtSpaceToRight);
            this.groupBoxCalcAdjustments.Controls.Add(this.label7);
            this.groupBoxCalcAdjustments.Controls.Add(this.chkShiftOneExtraBar);
            this.groupBoxCalcAdjustments.Controls.Add(this.chkVertShiftPerc);
            this.groupBoxCalcAdjustments.Controls.Add(this.txtVertShift);
            this.groupBoxCalcAdjustments.Controls.Add(this.txtHorzShift);
            this.groupBoxCalcAdjustments.Controls.Add(this.label8);
            this.groupBoxCalcAdjustments.Controls.Add(this.label3);
            this.groupBoxCalcAdjustments.Controls.Add(this.cmbPeriod);
            this.groupBoxCalcAdjustments.Controls.Add(this.chkConvertPeriod);
            this.groupBoxCalcAdjustments.Location = new System.Drawing.Point(16, 16);
            this.groupBoxCalcAdjustments.Name = "groupBoxCalcAdjustments";
            this.groupBoxCalcAdjustments.Size = new System.Drawing.Size(194, 182);
            this.groupBoxCalcAdjustments.TabIndex = 33;
            this.groupBoxCalcAdjustments.TabStop = false;
            this.groupBoxCalcAdjustments.Text = "Calculation Adjustments";
            // 
            // txtSpaceToRight
            // 
            this.txtSpaceToRight.Location = new System.Drawing.Point(100, 84);
            this.txtSpaceToRight.Name = "txtSpaceToRight";
            this.txtSpaceToRight.Size = new System.Drawing.Size(48, 20);
            this.txtSpaceToRight.TabIndex = 9;
            this.txtSpaceToRight.TextChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(16, 87);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 15);
            this.label7.TabIndex = 8;
            this.label7.Text = "Extend to Right:";
            // 
            // chkShiftOneExtraBar
            // 
            this.chkShiftOneExtraBar.Location = new System.Drawing.Point(32, 161);
            this.chkShiftOneExtraBar.Name = "chkShiftOneExtraBar";
            this.chkShiftOneExtraBar.Size = new System.Drawing.Size(120, 16);
            this.chkShiftOneExtraBar.TabIndex = 7;
            this.chkShiftOneExtraBar.Text = "Shift one extra bar";
            this.chkShiftOneExtraBar.CheckedChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // chkVertShiftPerc
            // 
            this.chkVertShiftPerc.Location = new System.Drawing.Point(153, 56);
            this.chkVertShiftPerc.Name = "chkVertShiftPerc";
            this.chkVertShiftPerc.Size = new System.Drawing.Size(32, 16);
            this.chkVertShiftPerc.TabIndex = 6;
            this.chkVertShiftPerc.Text = "%";
            this.chkVertShiftPerc.CheckedChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // txtVertShift
            // 
            this.txtVertShift.Location = new System.Drawing.Point(100, 54);
            this.txtVertShift.Name = "txtVertShift";
            this.txtVertShift.Size = new System.Drawing.Size(48, 20);
            this.txtVertShift.TabIndex = 5;
            this.txtVertShift.TextChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // txtHorzShift
            // 
            this.txtHorzShift.Location = new System.Drawing.Point(100, 22);
            this.txtHorzShift.Name = "txtHorzShift";
            this.txtHorzShift.Size = new System.Drawing.Size(48, 20);
            this.txtHorzShift.TabIndex = 4;
            this.txtHorzShift.TextChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(16, 56);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(72, 16);
            this.label8.TabIndex = 3;
            this.label8.Text = "Vertical Shift:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Horizontal Shift:";
            // 
            // cmbPeriod
            // 
            this.cmbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPeriod.Location = new System.Drawing.Point(32, 137);
            this.cmbPeriod.Name = "cmbPeriod";
            this.cmbPeriod.Size = new System.Drawing.Size(136, 21);
            this.cmbPeriod.TabIndex = 1;
            this.cmbPeriod.SelectedIndexChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // chkConvertPeriod
            // 
            this.chkConvertPeriod.Location = new System.Drawing.Point(16, 121);
            this.chkConvertPeriod.Name = "chkConvertPeriod";
            this.chkConvertPeriod.Size = new System.Drawing.Size(144, 16);
            this.chkConvertPeriod.TabIndex = 0;
            this.chkConvertPeriod.Text = "Convert period:";
            this.chkConvertPeriod.CheckedChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
            // 
            // groupBoxScale
            // 
            this.groupBoxScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxScale.Controls.Add(this.radioScale2NewLeft);
            this.groupBoxScale.Controls.Add(this.radioScale2MergeRight);
            this.groupBoxScale.Controls.Add(this.radioScale2MergeLeft);
            this.groupBoxScale.Controls.Add(this.radioScale2Overlay);
            this.groupBoxScale.Controls.Add(this.radioScale2NewRight);
            this.groupBoxScale.Location = new System.Drawing.Point(216, 16);
            this.groupBoxScale.Name = "groupBoxScale";
            this.groupBoxScale.Size = new System.Drawing.Size(184, 152);
            this.groupBoxScale.TabIndex = 32;
            this.groupBoxScale.TabStop = false;
            this.groupBoxScale.Text = "Scale";
            // 
            // radioScale2NewLeft
            // 
            this.radioScale2NewLeft.Checked = true;
            this.radioScale2NewLeft.Location = new System.Drawing.Point(16, 48);
            this.radioScale2NewLeft.Name = "radioScale2NewLeft";
            this.radioScale2NewLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScale2NewLeft.TabIndex = 34;
            this.radioScale2NewLeft.TabStop = true;
            this.radioScale2NewLeft.Text = "Display new scale on left";
            this.toolTip.SetToolTip(this.radioScale2NewLeft, "Show or replace the left hand value axis.");
            this.radioScale2NewLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScale2MergeRight
            // 
            this.radioScale2MergeRight.Location = new System.Drawing.Point(16, 72);
            this.radioScale2MergeRight.Name = "radioScale2MergeRight";
            this.radioScale2MergeRight.Size = new System.Drawing.Size(160, 16);
            this.radioScale2MergeRight.TabIndex = 35;
            this.radioScale2MergeRight.Text = "Merge with scale on right";
            this.toolTip.SetToolTip(this.radioScale2MergeRight, "Share the right-hand value axis. The plots should have similar values.");
            this.radioScale2MergeRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScale2MergeLeft
            // 
            this.radioScale2MergeLeft.Location = new System.Drawing.Point(16, 96);
            this.radioScale2MergeLeft.Name = "radioScale2MergeLeft";
            this.radioScale2MergeLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScale2MergeLeft.TabIndex = 36;
            this.radioScale2MergeLeft.Text = "Merge with scale on left";
            this.toolTip.SetToolTip(this.radioScale2MergeLeft, "Share the left-hand value axis. The plots should have similar values.");
            this.radioScale2MergeLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScale2Overlay
            // 
            this.radioScale2Overlay.Location = new System.Drawing.Point(16, 120);
            this.radioScale2Overlay.Name = "radioScale2Overlay";
            this.radioScale2Overlay.Size = new System.Drawing.Size(152, 16);
            this.radioScale2Overlay.TabIndex = 37;
            this.radioScale2Overlay.Text = "Overlay without scale";
            this.toolTip.SetToolTip(this.radioScale2Overlay, "This plot autoscales to fill the pane, but the scale is not show.");
            this.radioScale2Overlay.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScale2NewRight
            // 
            this.radioScale2NewRight.Location = new System.Drawing.Point(16, 24);
            this.radioScale2NewRight.Name = "radioScale2NewRight";
            this.radioScale2NewRight.Size = new System.Drawing.Size(160, 16);
            this.radioScale2NewRight.TabIndex = 33;
            this.radioScale2NewRight.Text = "Display new scale on right";
            this.toolTip.SetToolTip(this.radioScale2NewRight, "Show or replace the right hand value axis.");
            this.radioScale2NewRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabFormula
            // 
            this.tabFormula.Controls.Add(this.rtfFormula);
            this.tabFormula.Location = new System.Drawing.Point(4, 22);
            this.tabFormula.Name = "tabFormula";
            this.tabFormula.Size = new System.Drawing.Size(416, 254);
            this.tabFormula.TabIndex = 3;
            this.tabFormula.Text = "Formula";
            // 
            // rtfFormula
            // 
            this.rtfFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtfFormula.BackColor = System.Drawing.SystemColors.Control;
            this.rtfFormula.DetectUrls = false;
            this.rtfFormula.Font = new System.Drawing.Font("Courier New", 11F);
            this.rtfFormula.Location = new System.Drawing.Point(16, 16);
            this.rtfFormula.Name = "rtfFormula";
            this.rtfFormula.ReadOnly = true;
            this.rtfFormula.Size = new System.Drawing.Size(384, 224);
            this.rtfFormula.TabIndex = 80;
            this.rtfFormula.Text = "";
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cmdOk.Location = new System.Drawing.Point(200, 296);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(72, 24);
            this.cmdOk.TabIndex = 90;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(280, 296);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 91;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(360, 296);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(72, 24);
            this.cmdApply.TabIndex = 92;
            this.cmdApply.Text = "&Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdDefaults
            // 
            this.cmdDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdDefaults.Location = new System.Drawing.Point(8, 296);
            this.cmdDefaults.Name = "cmdDefaults";
            this.cmdDefaults.Size = new System.Drawing.Size(80, 24);
            this.cmdDefaults.TabIndex = 93;
            this.cmdDefaults.Text = "Defaults...";
            this.cmdDefaults.Click += new System.EventHandler(this.cmdDefaults_Click);
            // 
            // IndicatorProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(440, 325);
            this.Controls.Add(this.cmdDefaults);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(384, 328);
            this.Name = "IndicatorProperties";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Indicator Properties";
            this.tabControl.ResumeLayout(false);
            this.tabLocation.ResumeLayout(false);
            this.grpScaleRadio.ResumeLayout(false);
            this.tabParams.ResumeLayout(false);
            this.tabStyles.ResumeLayout(false);
            this.tabHorzLines.ResumeLayout(false);
            this.tabHorzLines.PerformLayout();
            this.tabAdvanced.ResumeLayout(false);
            this.groupBoxCalcAdjustments.ResumeLayout(false);
            this.groupBoxCalcAdjustments.PerformLayout();
            this.groupBoxScale.ResumeLayout(false);
            this.tabFormula.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public IndicatorPlot Indicator
		{
			get
			{ 
				return indicator;
			}
			// Null is rejected before anything changes; a valid value is stored and immediately
			// loads every tab from it.
			set
			{
				if (value == null)
					throw new ArgumentNullException("Indicator");
				indicator = value;
				UpdateUI();
			}
		}

		public bool InitialSetup
		{
			get { return _initialSetup; }
			set { _initialSetup = value; }
		}

		/// <summary>
		/// Maps the five Location-tab radio buttons to a TargetScale. The getter throws if none is
		/// checked; the setter checks only the button that matches the value.
		/// </summary>
		private TargetScale RadioScale
		{
			get
			{
				if (radioScaleNewLeft.Checked)
					return TargetScale.NewLeft;
				if (radioScaleNewRight.Checked)
					return TargetScale.NewRight;
				if (radioScaleMergeLeft.Checked)
					return TargetScale.MergeLeft;
				if (radioScaleMergeRight.Checked)
					return TargetScale.MergeRight;
				if (radioScaleOverlay.Checked)
					return TargetScale.Overlay;
				throw new ApplicationException("Internal error");
			}
			set
			{
				radioScaleNewLeft.Checked = (value == TargetScale.NewLeft);
				radioScaleNewRight.Checked = (value == TargetScale.NewRight);
				radioScaleMergeLeft.Checked = (value == TargetScale.MergeLeft);
				radioScaleMergeRight.Checked = (value == TargetScale.MergeRight);
				radioScaleOverlay.Checked = (value == TargetScale.Overlay);
			}
		}

		/// <summary>
		/// True when the formula takes any argument, or when the chart holds at least two interval
		/// data sets so a data set can be picked. Example: zero arguments and one IntervalDataSet
		/// give false, and the Parameters tab is dropped.
		/// </summary>
		private bool HasParams
		{
			get
			{
				if (indicator.FormulaDataSet.Arguments.Length != 0)
					return true;
				int count = 0;
				foreach (Charts.Data.DataSet ds in indicator.Chart.DataSets)
				{
					if (ds is IntervalDataSet)
						count += 1;
				}
				return count > 1;
			}
		}

		private Period CurrentPeriod
		{
			get { return indicator.FormulaDataSet.IntervalDataSet.Period; }
		}

		public bool ShowParamTabFirst
		{
			get { return _showParamTabFirst; }
			set { _showParamTabFirst = value; }
		}

		/// <summary>
		/// Loads the whole dialog from the indicator. Many assignments below raise control events
		/// that mark the form dirty, so the adjustment flag and cmdApply are reset once the
		/// controls are filled.
		/// </summary>
		private void UpdateUI()
		{
			Text = indicator.ShortName + " Properties";
			tabControl.SelectedTab = tabStyles;

			// parameters
			if (!HasParams)
				tabControl.TabPages.Remove(tabParams);
			// The argument editor gets period, parser, formula and arguments before
			// PopulateDataSets lets it pick a data set.
			argEditor.Period = indicator.FormulaDataSet.IntervalDataSet.Period;
			argEditor.Parser = indicator.FormulaDataSet.Parser;
			argEditor.Formula = indicator.FormulaDataSet.Formula;
			argEditor.Arguments = indicator.FormulaDataSet.Arguments;
			PopulateDataSets();
			// When editing an existing indicator the pages are rebuilt in a fixed order:
			// Parameters only if HasParams, then Styles before Location. Initial setup keeps the
			// designer order with Location first.
			if (!_initialSetup)
			{
				tabControl.TabPages.Clear();
				if (HasParams)
					tabControl.TabPages.Add(tabParams);
				tabControl.TabPages.AddRange(new TabPage[]
				    {
				        tabStyles,
				        tabLocation,
				        tabHorzLines,
				        tabAdvanced,
				        tabFormula
				    });
			}

			// adjustments
			BullScript.Formula f = indicator.FormulaDataSet.Formula;
			string x = f.Script;
			// Collapses CRLF to LF first and then turns every LF into CRLF, so mixed endings come
			// out uniform without doubling. Example: "a\r\nb\nc" becomes "a\nb\nc" and then
			// "a\r\nb\r\nc".
			x = x.Replace("\r\n", "\n").Replace("\n", "\r\n");
			rtfFormula.Text = x;
			ScriptAdjuster adj = indicator.FormulaDataSet.ScriptAdjuster;
		    txtHorzShift.Text = adj.HorizontalShift.ToString();
		    txtVertShift.Text = adj.VerticalShift.ToString();
		    txtSpaceToRight.Text = adj.SpaceToRight.ToString();
            chkVertShiftPerc.Checked = adj.VerticalShiftPercent;
			// Conversion counts as on whenever the adjuster's period is anything other than
			// Period.Invalid.
			chkConvertPeriod.Checked = (adj.Period != Period.Invalid);
            // The combo must be filled before AdjustmentPeriodSetting is set, because the setter
            // looks its text up among the items.
            PopulatePeriodList();
			AdjustmentPeriodSetting = adj.Period;
			cmbPeriod.Enabled = chkConvertPeriod.Checked;
			chkShiftOneExtraBar.Enabled = chkConvertPeriod.Checked;
			chkShiftOneExtraBar.Checked = adj.ShowResultOnNextBar;
			// Filling the text boxes and checkboxes above fired ScriptAdjusterPropertyChanged, so
			// the flag is cleared to avoid rebuilding an adjuster the user never touched.
			_scriptAdjusterChanged = false;

			// plots
			if (f.AttributeEquals("sortplots", "byname")) // legacy
				lstPlots.Sorted = true;
			// Remembers the list item for the indicator's DefaultSelection. The index is looked up
			// later because a sorted list may reorder items.
			PlotInfo defaultSelection = null;
			foreach (Plot plot in indicator.Plots)
			{
				// Plots whose CreatePlotInfo returns null are not listed and get no
				// PlotPropCommand on apply.
				PlotInfo plotInfo = plot.CreatePlotInfo();
				if (plotInfo != null)
				{
					lstPlots.Items.Add(plotInfo, plotInfo.Visible);
					if (plot == indicator.DefaultSelection)
						defaultSelection = plotInfo;
				}
			}
			UpdateShowHideAll();
			// Initial selection is the default-selected plot, else the first checked plot, else
			// index 0. Setting SelectedIndex raises SelectedIndexChanged, which builds the style
			// editor. With no plots the editor is only cleared.
			if (lstPlots.Items.Count > 0)
			{
				int selectIndex = 0;
				if (defaultSelection != null)
					selectIndex = lstPlots.Items.IndexOf(defaultSelection);
				else if (lstPlots.CheckedIndices.Count > 0)
				{
					selectIndex = lstPlots.CheckedIndices[0];
				}
				lstPlots.SelectedIndex = selectIndex;
			}
			else
				DetermineEnabledPlotControls();
			if (indicator.DefaultSelection is Plot && HasParams && !InitialSetup)
				tabControl.SelectedTab = tabParams;

			// GetDefaultList reads chkConvertPeriod and the filled plot list, so this has to
			// follow both.
			cmdDefaults.Enabled = HasParams || GetDefaultList().Count > 0;

			// horz lines
			foreach (HorzLineWidget hLine in indicator.HorizontalLines)
			{
				// Each existing line is wrapped in a TempHorzProps, so edits stay inside the
				// dialog until ApplyChanges rebuilds the widgets.
				int loc = lstHLines.Items.Add(new TempHorzProps(hLine));
				if (hLine == indicator.DefaultSelection)
					lstHLines.SelectedIndex = loc;
				lstHLines.SetItemChecked(loc, hLine.Visible);
			}
			if (lstHLines.Items.Count > 0 && lstHLines.SelectedIndex == -1)
				lstHLines.SelectedIndex = 0;

			// ShowParamTabFirst wins over any earlier tab choice. Otherwise a default-selected
			// horizontal line opens its tab, and anything else opens Styles.
			if (_showParamTabFirst) tabControl.SelectedTab = tabParams;
				else if (indicator.DefaultSelection is HorzLineWidget)
				tabControl.SelectedTab = tabHorzLines;
			else
				tabControl.SelectedTab = tabStyles;
			DetermineEnabledHLineControls();

			// buttons
			if (InitialSetup)
			{
				// During initial setup OK moves into Cancel's slot, Cancel into Apply's slot, and
				// Apply is hidden, so OK is the only way to commit.
				cmdOk.Location = cmdCancel.Location;
				cmdCancel.Location = cmdApply.Location;
				cmdApply.Visible = false;
			}

			// location
			SetupPaneList();
			// SetupPaneList's selection change already ran ChangeDefaultScaleOption; this puts
			// back the indicator's stored scale over that guess.
			RadioScale = indicator.TargetScale;
			DetermineEnabledScaleOptions();

			//advanced
			if (InitialSetup)
			{
				// In initial setup scale placement is chosen on the Location tab only, so the
				// Advanced scale group is removed.
				tabAdvanced.Controls.Remove(groupBoxScale);
			}
			else
			{
				// Starts true and is cleared by any widget on the indicator's axis that does not
				// depend on the indicator.
				_onOwn = true;
				foreach (Widget widg in indicator.Pane.Widgets)
				{
					if (widg.ValueAxis == indicator.ValueAxis)
					{
						if (!widg.DependsOn(indicator))
							_onOwn = false;
					}
				}
				_visLeft = indicator.Pane.LeftAxisPainter.Visible ? indicator.Pane.LeftAxisPainter.ValueAxis : null;
				_visRight = indicator.Pane.RightAxisPainter.Visible ? indicator.Pane.RightAxisPainter.ValueAxis : null;
				// Overlay can be picked only when the indicator's axis is not shown on either
				// side. A right-side match is tested first, so an axis shown on both sides reads
				// as right.
				radioScale2Overlay.Enabled = false;
				if (_onOwn && _visRight == indicator.ValueAxis)
				{
					radioScale2NewRight.Checked = true;
				}
				else if (_visRight == indicator.ValueAxis)
				{
					radioScale2MergeRight.Checked = true;
				}
				else if (_onOwn && _visLeft == indicator.ValueAxis)
				{
					radioScale2NewLeft.Checked = true;
				}
				else if (_visLeft == indicator.ValueAxis)
				{
					radioScale2MergeLeft.Checked = true;
				}
				else
				{
					radioScale2Overlay.Enabled = true;
					radioScale2Overlay.Checked = true;
				}

				// Merging left needs a visible left axis that is not this indicator's own sole
				// axis. Example: _onOwn true and the left painter showing the indicator's axis
				// disables Merge left.
				radioScale2MergeLeft.Enabled = (_visLeft != null && (!_onOwn || _visLeft != indicator.ValueAxis));
				radioScale2MergeRight.Enabled = (_visRight != null && (!_onOwn || _visRight != indicator.ValueAxis));

			}

			chkStacked.Checked = indicator.Stacked;
            // The security-specific option is shown only when the formula exists; otherwise it is
            // hidden and forced off.
            if (indicator.FormulaDataSet.Formula != null)
            {
                chkSecuritySpecific.Visible = true;
                chkSecuritySpecific.Checked = indicator.SecuritySpecific;
            }
            else
            {
                chkSecuritySpecific.Visible = false;
                chkSecuritySpecific.Checked = false;
            }
		    if (InitialSetup)
			{
				tabControl.SelectedIndex = 0;
			}
			// Population above raised change events, so Apply starts disabled until the user edits
			// something.
			cmdApply.Enabled = false;
		}

		/// <summary>
		/// Rebuilds the pane list from the chart's ChartPanes as "n:  DisplayName". The number
		/// prefix keeps Hashtable keys distinct even when display names repeat.
		/// </summary>
		private void SetupPaneList()
		{
			paneTable.Clear();
			lstPanes.Items.Clear();
			if (_initialSetup)
			{
				paneTable.Add(newPane, null);
				lstPanes.Items.Add(newPane);
			}
			else
			{
				lbPaneList.Text = "Change location to:";
			}
			int paneNo = 1;
			int selIndex = -1;
			foreach (Pane pane in indicator.Chart.Panes)
			{
				if (pane is ChartPane)
				{
					string name = paneNo + ":  " + ((ChartPane)pane).DisplayName;
					paneTable.Add(name, pane);
					lstPanes.Items.Add(name);
					if (indicator.Pane == pane)
                        selIndex = _initialSetup ? paneNo : paneNo - 1;
					paneNo += 1;
				}
			}
			// Falls back to the first entry when the indicator's pane is not a listed ChartPane.
			lstPanes.SelectedIndex = (selIndex >= 0) ? selIndex : 0;
		}

		/// <summary>
		/// Checks argument entries and the three adjustment text boxes, returning the result of
		/// Message.PropError on the first failure. int.Parse rejects empty text, non-digits and
		/// values outside the int range.
		/// </summary>
		private bool ValidateForm()
		{
			if (HasParams)
			{
				foreach (object arg in (Array)argEditor.Arguments)
				{
					if (arg is ArgumentEditor.ArgumentError)
						return Message.PropError("There was a problem with one of your indicator parameters.");
				}
			}

		    try
		    {
		        int.Parse(txtHorzShift.Text);
		    }
		    catch (Exception)
		    {
		        return Message.PropError("Please enter a valid horizontal shift value.");
		    }

            try
            {
                int.Parse(txtSpaceToRight.Text);
            }
            catch (Exception)
            {
                return Message.PropError("Please enter a valid Spact to Right value.");
            }
            try
		    {
		        decimal.Parse(txtVertShift.Text);
		    }
            catch (Exception)
		    {
		        return Message.PropError("Please enter a valid vertical shift value.");
		    }

			// Hiding every plot only produces a warning; the method still returns true.
			if (lstPlots.CheckedItems.Count == 0)
			{
				Message.PropError("Warning: You have hidden this indicator completely.\r\nTo make it visible again, select Show Hidden Items\r\nfrom the View menu.");
			}

			return true;
		}

		/// <summary>
		/// Gathers formula and plot changes into one compound command. Horizontal lines, pane
		/// moves, axes, Stacked and SecuritySpecific are written straight onto the indicator.
		/// </summary>
		private void ApplyChanges()
		{
			CompoundCommand cc = new CompoundCommand();
			cc.Name = "Indicator Properties";
			if (InitialSetup)
			{
				// In initial setup the chosen pane (null for "New Pane") and scale are assigned
				// directly before the command is built.
				indicator.Pane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;
				indicator.TargetScale = RadioScale;
			}

			FormulaDataSetPropsCommand cmd = new FormulaDataSetPropsCommand();
			cmd.FormulaDataSet = this.Indicator.FormulaDataSet;
			cmd.Pane = this.Indicator.Pane; 
			// Arguments are sent only when the editor reports a change, so an untouched Parameters
			// tab leaves them alone.
			if (HasParams && argEditor.ArgumentsChanged)
			{
				cmd.Arguments = argEditor.Arguments;
			}

            // An extend_to_right attribute overrides the Extend to Right box once arguments
            // change. It is read as a literal integer or else as a variable name resolved against
            // the new arguments. Example: "5" gives 5; a name gives that argument's current value.
            if (argEditor.Formula.Attributes.ContainsKey("extend_to_right") && argEditor.ArgumentsChanged)
            {
                int spaceToRight = 0;
                if (int.TryParse(argEditor.Formula.Attributes["extend_to_right"], out spaceToRight))
                {
                    txtSpaceToRight.Text = spaceToRight.ToString();
                    _scriptAdjusterChanged = true;
                }
                else if (int.TryParse(argEditor.Formula.getValueByVariableName(argEditor.Formula.Attributes["extend_to_right"], cmd.Arguments).ToString(), out spaceToRight))
                {
                    txtSpaceToRight.Text = spaceToRight.ToString();
                    _scriptAdjusterChanged = true;
                }
            }
            // The data set is only sent when the user picked one other than the indicator's
            // current interval data set.
            if (argEditor.DataSet != null && argEditor.DataSet != indicator.FormulaDataSet.IntervalDataSet)
				cmd.IntervalDataSet = (IntervalDataSet)argEditor.DataSet;
			// The whole adjuster is replaced, not patched. The parses here rely on ValidateForm
			// having already accepted these boxes.
			if (_scriptAdjusterChanged)
			{
				cmd.ScriptAdjuster = new ScriptAdjuster();
                cmd.ScriptAdjuster.HorizontalShift = int.Parse(txtHorzShift.Text);
                cmd.ScriptAdjuster.SpaceToRight = int.Parse(txtSpaceToRight.Text);
                cmd.ScriptAdjuster.VerticalShift = decimal.Parse(txtVertShift.Text);
                cmd.ScriptAdjuster.VerticalShiftPercent = chkVertShiftPerc.Checked;
				// With conversion off, the period becomes Invalid and ShowResultOnNextBar keeps
				// the new adjuster's default.
				if (!chkConvertPeriod.Checked)
				{
					cmd.ScriptAdjuster.Period = Period.Invalid;
				}
				else
				{
					cmd.ScriptAdjuster.ShowResultOnNextBar = chkShiftOneExtraBar.Checked;
					cmd.ScriptAdjuster.Period = AdjustmentPeriodSetting;
				}
				_scriptAdjusterChanged = false;
			}
			if (cmd.AnythingToDo)
				cc.Add(cmd);
			// Clearing this keeps a later Apply from resending the same arguments.
			argEditor.ArgumentsChanged = false;

			// Every listed plot gets a command built from a Clone of its PlotInfo rather than the
			// list item the dialog keeps editing.
			foreach (PlotInfo plotInfo in lstPlots.Items)
			{
				cc.Add(new PlotPropCommand((PlotInfo)plotInfo.Clone()));
			}

			// Lines are not part of the compound command. Existing widgets are dropped and rebuilt
			// from the list: locked, bound to the indicator's axis, pane and scale, and visible
			// per check box.
			indicator.HorizontalLines.Clear();
			for (int n = 0; n < lstHLines.Items.Count; ++n)
			{
				TempHorzProps hLine = (TempHorzProps)lstHLines.Items[n];
				HorzLineWidget widget = new HorzLineWidget(hLine.Value);
				widget.Locked = true;
				widget.Pen = hLine.Pen;
				widget.ValueAxis = indicator.ValueAxis;
				widget.Pane = indicator.Pane;
				widget.ScaleParent = indicator;
				widget.Visible = lstHLines.GetItemChecked(n);
				indicator.HorizontalLines.Add(widget);
			}
			// Moving to another pane deletes the indicator through the old chart control's
			// selection, re-adds it on the new pane's chart, refreshes the old pane's axes and
			// rebuilds the pane list.
			if (!InitialSetup)
			{
				ChartPane oldPane = indicator.Pane;
				ChartPane newPane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;
				if (oldPane != newPane)
				{
					oldPane.ChartControl.ClearSelection();
					oldPane.ChartControl.SelectedWidgets.Add(indicator);
					oldPane.ChartControl.DeleteSelection();
					indicator.Pane = newPane;
					newPane.Chart.AddIndicator(indicator);
					oldPane.ValueAxes.UpdateAxisList();
					SetupPaneList();
				}
				// Merge takes the pane's current right axis. New keeps the indicator's axis when
				// it has it alone, and otherwise makes a fresh one. Either way the right painter
				// then shows it.
				if (radioScale2NewRight.Checked || radioScale2MergeRight.Checked)
				{
					if (radioScale2MergeRight.Checked)
					{
						indicator.ValueAxis = indicator.Pane.RightAxisPainter.ValueAxis;
					}
					else
					{
						if (!_onOwn)
							indicator.ValueAxis = NewValueAxis();
					}
					indicator.Pane.ValueAxes.UpdateAxisList();
					indicator.Pane.RightAxisPainter.ValueAxis = indicator.ValueAxis;
					indicator.Pane.RightAxisPainter.Visible = true;
				}

				if (radioScale2NewLeft.Checked || radioScale2MergeLeft.Checked)
				{
					if (radioScale2MergeLeft.Checked)
					{
						indicator.ValueAxis = indicator.Pane.LeftAxisPainter.ValueAxis;
					}
					else
					{
						if (!_onOwn)
							indicator.ValueAxis = NewValueAxis();
					}
					indicator.Pane.ValueAxes.UpdateAxisList();
					indicator.Pane.LeftAxisPainter.ValueAxis = indicator.ValueAxis;
					indicator.Pane.LeftAxisPainter.Visible = true;
				}
			}

			indicator.Stacked = chkStacked.Checked;
		    indicator.SecuritySpecific = chkSecuritySpecific.Checked;

			// A first-time setup applies the command directly; an existing indicator goes through
			// the chart's Run.
			if (InitialSetup)
				cc.Apply();
			else
				indicator.Pane.Chart.Run(cc);

			if (indicator.Pane != null) indicator.Pane.InvalidateAll();
			if (IndicatorPropChanged != null) IndicatorPropChanged(indicator, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
		}

		/// <summary>
		/// Creates an axis on the indicator's current pane, labelled with its short name.
		/// </summary>
		private ValueAxis NewValueAxis
			()
		{
			return new ValueAxis(indicator.Pane) { ValueName = indicator.ShortName };
		}

		/// <summary>
		/// cmdApply.Enabled is the only change marker; cmdOk_Click uses it to decide whether
		/// anything must be applied.
		/// </summary>
		private void PropertyChanged()
		{
			cmdApply.Enabled = true;
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		/// <summary>
		/// Keeps the period combo and extra-bar option enabled only while conversion is checked,
		/// and marks the adjuster for rebuilding.
		/// </summary>
		private void ScriptAdjusterPropertyChanged(object sender, EventArgs e)
		{	
			cmbPeriod.Enabled = chkConvertPeriod.Checked;
			chkShiftOneExtraBar.Enabled = chkConvertPeriod.Checked;
			_scriptAdjusterChanged = true;
			PropertyChanged();
		}

		/// <summary>
		/// Only an IntervalDataSet choice updates the editor's period and marks the form dirty; any
		/// other choice is ignored.
		/// </summary>
		private void DataSetChanged(object sender, EventArgs e)
		{
			if (argEditor.DataSet != null && argEditor.DataSet is IntervalDataSet)
			{
				argEditor.Period = ((IntervalDataSet)argEditor.DataSet).Period;
				PropertyChanged();
			}
		}

		/// <summary>
		/// With nothing changed OK closes without validating. A failed validation keeps the dialog
		/// open, since cmdOk has no DialogResult of its own.
		/// </summary>
		private void cmdOk_Click(object sender, EventArgs e)
		{
			if (cmdApply.Enabled)
			{
				if (ValidateForm())
					ApplyChanges();
				else
					return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cmdApply_Click(object sender, EventArgs e)
		{
			if (ValidateForm())
			{
				ApplyChanges();
				cmdApply.Enabled = false;
				// After applying, the chart's tab pane is told to check the indicator's pane,
				// provided that pane is still in the chart.
				if (indicator.Chart.Panes.Contains(indicator.Pane) && indicator.Chart.TabPane != null)
					indicator.Chart.TabPane.CheckPane(indicator.Pane);
			}
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Enter is released from OK on the Horizontal Lines tab so the value box can handle it.
		/// The formula text is hidden first and shown only if CheckPassword returns true.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabControl.SelectedTab == tabHorzLines)
			{
				// The Add button does not respond to <enter>
				AcceptButton = null;
			}
			else
				AcceptButton = cmdOk;

			if (tabControl.SelectedTab == tabFormula)
			{
				rtfFormula.Visible = false;
				rtfFormula.Visible = this.Indicator.FormulaDataSet.Formula.CheckPassword(this);
			}
		}

		/// <summary>
		/// Return runs the Add handler, which appends another line and puts focus back in the value
		/// box.
		/// </summary>
		private void txtHLineValue_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
				cmdAddHLine_Click(cmdAddHLine, EventArgs.Empty);
		}

		/// <summary>
		/// Editors need a selected line; applying to all lines needs at least two.
		/// </summary>
		private void DetermineEnabledHLineControls()
		{
			bool enabled = (lstHLines.SelectedIndex != -1);
			txtHLineValue.Enabled = enabled;
			hlineColorBox.Enabled = enabled;
			hlineStyleBox.Enabled = enabled;
			hlineWidthBox.Enabled = enabled;
			cmdRemoveHLine.Enabled = enabled;
			chkApplyToAllHLines.Enabled = (lstHLines.Items.Count > 1);
		}

		/// <summary>
		/// Copies the selected line into the editors. Assigning a different Text raises
		/// TextChanged, which writes the value back and enables Apply. The width cast truncates, so
		/// 1.5 shows as 1.
		/// </summary>
		private void lstHLines_SelectedIndexChanged(object sender, EventArgs e)
		{
			DetermineEnabledHLineControls();
			if (lstHLines.SelectedIndex == -1)
				return;
			TempHorzProps hLine = (TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex];
			txtHLineValue.Text = hLine.Value.ToString();
			hlineColorBox.Color = hLine.Pen.Color;
			hlineWidthBox.Thickness = (int)hLine.Pen.Width;
			hlineStyleBox.Dash = new Dash(hLine.Pen.DashStyle, hLine.Pen.DashPattern);
		}

		/// <summary>
		/// New lines start at value 0 with the pen currently shown in the editors, checked and
		/// selected. The value text is selected so typing replaces it.
		/// </summary>
		private void cmdAddHLine_Click(object sender, EventArgs e)
		{
			PenInfo pen = new PenInfo(hlineColorBox.Color, hlineWidthBox.Thickness);
			pen.DashStyle = hlineStyleBox.Dash.DashStyle;
			pen.DashPattern = hlineStyleBox.Dash.DashPattern;
			TempHorzProps hLine = new TempHorzProps(0, pen);
			lstHLines.SelectedIndex = lstHLines.Items.Add(hLine);
			lstHLines.SetItemChecked(lstHLines.SelectedIndex, true);
			DetermineEnabledHLineControls();
			PropertyChanged();
			txtHLineValue.Focus();
			txtHLineValue.Select();
			txtHLineValue.SelectAll();
		}

		/// <summary>
		/// Keeps the selection at the same position, or at the new last item. Example: removing
		/// index 2 of 3 leaves 2 items and selects index 1.
		/// </summary>
		private void cmdRemoveHLine_Click(object sender, EventArgs e)
		{
			int oldIndex = lstHLines.SelectedIndex;
			if (oldIndex == -1)
				return;
			lstHLines.Items.RemoveAt(lstHLines.SelectedIndex);
			if (lstHLines.Items.Count > 0)
				lstHLines.SelectedIndex = Math.Min(oldIndex, lstHLines.Items.Count - 1);
			DetermineEnabledHLineControls();
			PropertyChanged();
		}

		/// <summary>
		/// Text that fails to parse, or that MathUtils.IsNormalDouble rejects, is ignored and the
		/// line keeps its previous value. The list is repainted because it shows the value.
		/// </summary>
		private void txtHLineValue_TextChanged(object sender, EventArgs e)
		{
			if (lstHLines.SelectedIndex == -1)
				return;
			double num = 0;
			try
			{
				num = double.Parse(txtHLineValue.Text);
				if (!MathUtils.IsNormalDouble(num))
					return;
			}
			catch
			{
				// just ignore the problem
				return;
			}
			((TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex]).Value = num;
			lstHLines.Invalidate();
			PropertyChanged();
		}

		/// <summary>
		/// The color, style and width handlers edit the selected item's pen, copy it to all lines
		/// when Apply-to-all is on, and repaint the list.
		/// </summary>
		private void hlineColorBox_ColorChanged(object sender, EventArgs e)
		{
			if (lstHLines.SelectedIndex == -1)
				return;
			((TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex]).Pen.Color = hlineColorBox.Color;
			CheckApplyHLineToAll();
			lstHLines.Invalidate();
			PropertyChanged();
		}

		private void hlineStyleBox_DashStyleChanged(object sender, EventArgs e)
		{
			if (lstHLines.SelectedIndex == -1)
				return;
			TempHorzProps hLine = (TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex];
			hLine.Pen.DashStyle = hlineStyleBox.Dash.DashStyle;
			hLine.Pen.DashPattern = hlineStyleBox.Dash.DashPattern;
			CheckApplyHLineToAll();
			lstHLines.Invalidate();
			PropertyChanged();
		}

		private void hlineWidthBox_ThicknessChanged(object sender, EventArgs e)
		{
			if (lstHLines.SelectedIndex == -1)
				return;

			((TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex]).Pen.Width = hlineWidthBox.Thickness;
			CheckApplyHLineToAll();
			lstHLines.Invalidate();
			PropertyChanged();
		}

		/// <summary>
		/// Entries are drawn in their line colour, except white, which is drawn as black text.
		/// </summary>
		private void lstHLines_DrawItemEx(object sender, CheckedListBoxEx.CheckedDrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index != -1)
			{
				e.DrawCheckbox();
				Color color = ((TempHorzProps)e.Item).Pen.Color;
				if (color == Color.White)
					color = Color.Black;
				e.DrawText(e.Item.ToString(), color);
				e.DrawFocusRectangle();
			}
		}

		private void chkApplyToAllHLines_CheckedChanged(object sender, EventArgs e)
		{
			CheckApplyHLineToAll();
		}

		/// <summary>
		/// When the option is checked, CopyFrom is called on every item, the selected one included,
		/// with the selected item as source.
		/// </summary>
		private void CheckApplyHLineToAll()
		{
			if (chkApplyToAllHLines.Checked && lstHLines.SelectedIndex > -1)
			{
				TempHorzProps hLine = (TempHorzProps)lstHLines.Items[lstHLines.SelectedIndex];

				for (int n = 0; n < lstHLines.Items.Count; ++n)
				{
					((TempHorzProps)lstHLines.Items[n]).CopyFrom(hLine);
				}

				lstHLines.Invalidate();

				PropertyChanged();
			}
		}

		private void lstHLines_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			PropertyChanged();
		}

		private void lstPanes_SelectedIndexChanged(object sender, EventArgs e)
		{
			DetermineEnabledScaleOptions();
			ChangeDefaultScaleOption();
			PropertyChanged();
		}

		/// <summary>
		/// "New Pane" maps to null, which leaves only the two New-scale options enabled. Merge
		/// options also need the matching axis painter to be visible.
		/// </summary>
		private void DetermineEnabledScaleOptions()
		{
			ChartPane pane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;
			radioScaleMergeRight.Enabled = (pane != null && pane.RightAxisPainter.Visible);
			radioScaleMergeLeft.Enabled = (pane != null && pane.LeftAxisPainter.Visible);
			radioScaleOverlay.Enabled = (pane != null);
		}

		/// <summary>
		/// The indicator's own pane restores its stored scale. "New Pane" picks left only when the
		/// chart shows a left margin and no right one. Another pane keeps Overlay, or picks the
		/// right axis when that side's painter is hidden and left otherwise.
		/// </summary>
		private void ChangeDefaultScaleOption()
		{
			ChartPane pane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;
			if (pane == indicator.Pane)
			{
				RadioScale = indicator.TargetScale;
			}
			else if (pane == null)
			{
				if (indicator.Chart.LeftMargin.Visible && !indicator.Chart.RightMargin.Visible)
				{
					radioScaleNewLeft.Checked = true;
				}
				else
				{
					radioScaleNewRight.Checked = true;
				}
			}
			else
			{
				if (indicator.TargetScale == TargetScale.Overlay)
				{
					radioScaleOverlay.Checked = true;
				}
				else
				{
					if (pane.RightAxisPainter.Visible == false)
						radioScaleNewRight.Checked = true;
					else
						radioScaleNewLeft.Checked = true;
				}
			}
		}

		private void plotProps_PlotChanged(object sender, EventArgs e)
		{
			PropertyChanged();
			lstPlots.Invalidate();
		}

		/// <summary>
		/// Removes and disposes any previous editor, then creates one for the selected plot at the
		/// placeholder label's position. The second Controls.Add reparents it, so it ends up on the
		/// Styles tab.
		/// </summary>
		private void DetermineEnabledPlotControls()
		{
			bool cancelled = false;
			if (plotProps != null)
			{
				cancelled = true;
				tabStyles.Controls.Remove(plotProps);
				plotProps.Dispose();
				plotProps.PlotChanged -= new EventHandler(plotProps_PlotChanged);
				plotProps = null;
			}
			if (lstPlots.SelectedIndex == -1)
				return;
			PlotInfo plotInfo = (PlotInfo)lstPlots.Items[lstPlots.SelectedIndex];
			plotProps = plotInfo.CreatePropertyEditor();
            plotProps.setAutoScale();
			plotProps.Location = lblPlotPlaceholder.Location;
			plotProps.Anchor = lblPlotPlaceholder.Anchor;
			plotProps.PlotChanged += new EventHandler(plotProps_PlotChanged);
			this.Controls.Add(plotProps);
			tabStyles.Controls.Add(plotProps);


			// find number of plots of same type
			int countPlots = 0;
			// Only plots of exactly the same runtime type join the apply-to-all list; subclasses
			// do not count.
			IList items = new ArrayList();  // store the items to be changed in a temporary list
			foreach (PlotInfo info in lstPlots.Items)
			{
				if (info.GetType() == plotInfo.GetType())
				{
					countPlots += 1;
					items.Add(info);
				}
			}
			chkApplyToAll.Text = "Apply to all " + plotInfo.InfoTypePlural;
			chkApplyToAll.Enabled = countPlots > 1;
			plotProps.ApplyToAll = chkApplyToAll.Checked && (countPlots > 1);
			plotProps.ApplyToList = items;
			plotProps.Changed = false;
			lstPlots.Invalidate();
		}

		private void lstPlots_SelectedIndexChanged(object sender, EventArgs e)
		{
			DetermineEnabledPlotControls();
		}

		/// <summary>
		/// ItemCheck fires before the checked state changes, so the new state is passed in
		/// explicitly when recomputing the show/hide-all box.
		/// </summary>
		private void lstPlots_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			PlotInfo plotInfo = (PlotInfo)lstPlots.Items[e.Index];
			plotInfo.Visible = (e.NewValue == CheckState.Checked);
			PropertyChanged();
			if (!suppressCheck)
			{
				suppressCheck = true;
				UpdateShowHideAll(e.Index, plotInfo.Visible);
				suppressCheck = false;
			}
		}

		/// <summary>
		/// Each SetItemChecked raises ItemCheck, which updates Visible but skips the show/hide
		/// recount while suppressCheck is set.
		/// </summary>
		private void chkShowHideAll_CheckedChanged(object sender, EventArgs e)
		{
			if (!suppressCheck)
			{
				suppressCheck = true;
				for (int n = 0; n < lstPlots.Items.Count; ++n)
				{
					lstPlots.SetItemChecked(n, chkShowHideAll.Checked);
				}
				PropertyChanged();
				suppressCheck = false;
			}
		}

		private void UpdateShowHideAll()
		{
			UpdateShowHideAll(-1, false);
		}

		/// <summary>
		/// Checked when no plot is hidden, Unchecked when none is shown, Indeterminate otherwise.
		/// Example: two of three checked gives Indeterminate; an empty list gives Checked.
		/// </summary>
		private void UpdateShowHideAll(int index, bool newState)
		{
			bool any = false;
			bool noAll = false;
			for (int n = 0; n < lstPlots.Items.Count; ++n)
			{
				bool visible = (n == index) ? newState : lstPlots.GetItemChecked(n);
				if (visible)
					any = true;
				else
					noAll = true;
			}
			if (!noAll)
				chkShowHideAll.CheckState = CheckState.Checked;
			else if (!any)
				chkShowHideAll.CheckState = CheckState.Unchecked;
			else
				chkShowHideAll.CheckState = CheckState.Indeterminate;
		}

		private void lstPlots_DrawItemEx(object sender, CheckedListBoxEx.CheckedDrawItemEventArgs e)
		{
			PlotInfo info = (PlotInfo)lstPlots.Items[e.Index];
			// Swatch area 15 pixels wide, ending 10 pixels from the item's right edge.
			Rectangle bounds = new Rectangle(e.Bounds.Right - 15 - 10, e.Bounds.Y, 15, e.Bounds.Height);
			bool selected = false;
			selected = e.Index == lstPlots.SelectedIndex;
			// With apply-to-all active, every plot of the selected plot's type is drawn as
			// selected.
			if (chkApplyToAll.Checked && chkApplyToAll.Enabled &&
				!selected &&
				lstPlots.SelectedIndex != -1 &&
				e.Index != -1)
			{
				Type selType = lstPlots.Items[lstPlots.SelectedIndex].GetType();
				if (lstPlots.Items[e.Index].GetType() == selType)
					selected = true;
			}
			info.DrawListItem(e, bounds, selected);

		}

		/// <summary>
		/// The getter parses the combo text and falls back to OneDay on any failure, such as empty
		/// text. The setter uses FindString, a prefix match, falls back to the weekly entry, and
		/// leaves the selection unchanged if neither exists.
		/// </summary>
		private Period AdjustmentPeriodSetting
		{
			get
			{
				try
				{
					return PeriodInfo.Parse(cmbPeriod.Text);
				}
				catch
				{
					return Period.OneDay;
				}
			}
			set
			{
				int index = -1;
				string text = PeriodInfo.ToString(value);
				index = cmbPeriod.FindString(text);
				if (index == -1)
					index = cmbPeriod.FindString(PeriodInfo.ToString(Period.OneWeek));
				if (index != -1)
					cmbPeriod.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Offers only target periods no shorter than the chart's own period (the comparison is
		/// &lt;=, so equal counts) that PeriodInfo.DividesEvenly accepts. Intraday targets are
		/// listed only if the security supports intraday intervals.
		/// </summary>
		private void PopulatePeriodList()
		{
			bool supportsIntraday = indicator.FormulaDataSet.Security.SupportsIntradayIntervals;
			cmbPeriod.Items.Clear();
			if (supportsIntraday)
			{
				if (CurrentPeriod <= Period.Minute2 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Minute2))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Minute2));
				if (CurrentPeriod <= Period.Minute5 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Minute5))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Minute5));
				if (CurrentPeriod <= Period.Minute10 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Minute10))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Minute10));
				if (CurrentPeriod <= Period.Minute15 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Minute15))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Minute15));
				if (CurrentPeriod <= Period.Minute30 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Minute30))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Minute30));
				if (CurrentPeriod <= Period.Hour1 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Hour1))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Hour1));
				if (CurrentPeriod <= Period.Hour2 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.Hour2))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Hour2));
			}
			if (CurrentPeriod <= Period.OneDay && PeriodInfo.DividesEvenly(CurrentPeriod, Period.OneDay))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.OneDay));
			if (CurrentPeriod <= Period.OneWeek && PeriodInfo.DividesEvenly(CurrentPeriod, Period.OneWeek))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.OneWeek));
            if (CurrentPeriod <= Period.OneMonth && PeriodInfo.DividesEvenly(CurrentPeriod, Period.OneMonth))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.OneMonth));
            if (CurrentPeriod <= Period.OneMonth3 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.OneMonth3))
                cmbPeriod.Items.Add(PeriodInfo.ToString(Period.OneMonth3));
            if (CurrentPeriod <= Period.OneMonth12 && PeriodInfo.DividesEvenly(CurrentPeriod, Period.OneMonth12))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.OneMonth12));
		}

		/// <summary>
		/// The data set picker is filled only when the chart has more than one data set. It
		/// preselects the indicator's own interval data set if listed, otherwise the first one.
		/// </summary>
		private void PopulateDataSets()
		{
			Charts.Data.DataSetCollection dss = indicator.Chart.DisplayOrderDataSets;
			if (dss.Count > 1)
			{
				argEditor.DataSets = dss;
                if (indicator.FormulaDataSet != null && dss.Contains(indicator.FormulaDataSet.IntervalDataSet))
					argEditor.DataSet = indicator.FormulaDataSet.IntervalDataSet;
				else
					argEditor.DataSet = dss[0];
			}
		}

		/// <summary>
		/// The defaults dialog shares argEditor. When it reports changes, the chosen values are
		/// replayed into the dialog and the style editor is rebuilt to show them.
		/// </summary>
		private void cmdDefaults_Click(object sender, EventArgs e)
		{
			using (IndicatorPlotDefaults ipd = new IndicatorPlotDefaults())
			{
				ipd.DefaultList = GetDefaultList();
				ipd.ArgumentEditor = argEditor;

				ipd.ShowDialog(this);

				if (ipd.SettingsChanged)
				{
					ReplaceCurrentSettings(ipd.DefaultList);
					DetermineEnabledPlotControls();
				}
			}
		}

		/// <summary>
		/// If edits were already made with the current editor, a balloon notes that apply-to-all
		/// affects later changes only. Changed is cleared first so the note shows once per batch,
		/// and balloon failures are swallowed.
		/// </summary>
		private void chkApplyToAll_CheckedChanged(object sender, EventArgs e)
		{
			if (plotProps == null)
				return;
			plotProps.ApplyToAll = chkApplyToAll.Checked;
			lstPlots.Invalidate();
			if (plotProps.Changed)
			{
				try
				{
					plotProps.Changed = false;
					DevComponents.DotNetBar.Balloon bl = new DevComponents.DotNetBar.Balloon();
					bl.CaptionText = "Apply to all";
					bl.Text = "Note: This will apply to future changes only. Not the changes you just made.";
					bl.AutoClose = true;
					bl.AutoCloseTimeOut = 5;
					bl.Show(chkApplyToAll, false);
				}
				catch { }
			}
		}

		/// <summary>
		/// Repaints so the same-type highlighting follows the click.
		/// </summary>
		private void lstPlots_MouseDown(object sender, MouseEventArgs e)
		{
			lstPlots.Invalidate();
		}

		/// <summary>
		/// Builds defaults under the formula's RegPath: an indicator-level period (Invalid when
		/// conversion is off) and security flag, then per-plot entries under RegPath plus "\" plus
		/// the plot name. Horizontal lines come from the indicator's applied lines, not unapplied
		/// list edits.
		/// </summary>
		private DefaultList GetDefaultList()
		{
			DefaultList defaultList = new DefaultList();
			string indicatorRegPath = indicator.FormulaDataSet.Formula.RegPath;
			Period period = Period.Invalid;
			if (chkConvertPeriod.Checked) period = AdjustmentPeriodSetting;
			
			// indicator level defaults
            //Indicator defaults...default setting, period, security specific
            defaultList.AddDefault(indicatorRegPath, indicatorRegPath, "", Setting.DefaultPeriod, period, indicator.GetFactoryDefaultSetting(Setting.DefaultPeriod));
            defaultList.AddDefault(indicatorRegPath, indicatorRegPath, "", Setting.SecuritySpecific, chkSecuritySpecific.Checked, indicator.GetFactoryDefaultSetting(Setting.SecuritySpecific));
			string colectionPath=indicatorRegPath+"\\";
			string keyName = "";
			// plot level defaults
			foreach (PlotInfo plot in lstPlots.Items)
			{
				keyName = plot.Plot.GetPlotName();
				colectionPath = indicatorRegPath + "\\" + keyName;
				defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Visible, plot.Visible, plot.Plot.GetFactoryDefaultSetting(Setting.Visible));
				if (plot is VertMarkerPlotInfo)
				{
					VertMarkerPlotInfo smPlot = (VertMarkerPlotInfo)plot;
                    defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Style, smPlot.LineStyle, StyledPlot.DefaultPlotStyle);
                    defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Color, smPlot.Pen.Color, plot.Plot.GetFactoryDefaultSetting(Setting.Color));
                    defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Width, smPlot.Pen.Width, plot.Plot.GetFactoryDefaultSetting(Setting.Width));
				}
				if (plot is StyledPlotInfo || plot is MarkerPlotInfo)
				{
					if (plot is StyledPlotInfo)
					{
						StyledPlotInfo styledPlot = (StyledPlotInfo)plot;
						StyledPlot plotObj = (StyledPlot)plot.Plot;
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Color, styledPlot.Pen.Color, plotObj.GetFactoryDefaultSetting(Setting.Color));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Style, styledPlot.PlotStyle, StyledPlot.DefaultPlotStyle);
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Width, styledPlot.Pen.Width, plotObj.GetFactoryDefaultSetting(Setting.Width));
					}
					else if (plot is MarkerPlotInfo)
					{
						MarkerPlotInfo marker = (MarkerPlotInfo)plot;
						MarkerPlot markerObj = (MarkerPlot)plot.Plot;
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Color, marker.Pen.Color, markerObj.GetFactoryDefaultSetting(Setting.Color));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.IconSize, marker.IconSize, markerObj.GetFactoryDefaultSetting(Setting.IconSize));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Icon, marker.Icon, markerObj.GetFactoryDefaultSetting(Setting.Icon));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.DrawAbove, marker.DrawAbove, markerObj.GetFactoryDefaultSetting(Setting.DrawAbove));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.ShowLabels, marker.ShowLabels, markerObj.GetFactoryDefaultSetting(Setting.ShowLabels));
                        defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Abbreviate, marker.Abbreviate, markerObj.GetFactoryDefaultSetting(Setting.Abbreviate));
					}
				}
			}

			// horzline level defaults
			foreach (HorzLineWidget hLine in indicator.HorizontalLines)
			{

				// Line keys combine DefaultsRegKey with the line's value, so a line at 70 gets a
				// key ending in "70".
				keyName = hLine.DefaultsRegKey + hLine.Value;
				colectionPath = indicatorRegPath + "\\" + keyName;
				defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Width, hLine.Pen.Width, hLine.GetFactoryDefaultSetting(Setting.Width));
                defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Color, hLine.Color, hLine.GetFactoryDefaultSetting(Setting.Color));
                defaultList.AddDefault(colectionPath, colectionPath, keyName, Setting.Style, new Dash(hLine.Pen.DashStyle, hLine.Pen.DashPattern), hLine.GetFactoryDefaultSetting(Setting.Style));
			}
			return defaultList;
		}

		/// <summary>
		/// Marks the form dirty when there is anything to replay, then passes each item's name,
		/// setting and current value on.
		/// </summary>
		private void ReplaceCurrentSettings(DefaultList defaultList)
		{
			if (defaultList.Count > 0) PropertyChanged();
			foreach (DefaultItem item in defaultList)
			{
				ChanagStyledPlotSetting(item.Name, item.Setting, item.CurrentValue);
			}
		}

		/// <summary>
		/// A DefaultPeriod of Invalid turns conversion off. A longer period that divides the
		/// current one turns it on and also writes the period straight into the live
		/// ScriptAdjuster. Any other setting goes to the first plot with a matching name: Visible
		/// toggles its check box, and Color, Style and Width apply only to styled plots.
		/// </summary>
		public void ChanagStyledPlotSetting(string plotName, Setting setting, object value)
		{
			if (setting == Setting.DefaultPeriod)
			{
				Period per = (Period)Enum.Parse(typeof(Period), value.ToString());
				if (per == Period.Invalid && chkConvertPeriod.Checked)
				{
					chkConvertPeriod.Checked = false;
					ScriptAdjusterPropertyChanged(null,null);
					return;
				}
				else if (per != Period.Invalid && indicator.Period < per && PeriodInfo.DividesEvenly(CurrentPeriod, per))
				{
					chkConvertPeriod.Checked = true;
					if (indicator.FormulaDataSet.ScriptAdjuster == null) indicator.FormulaDataSet.ScriptAdjuster = new ScriptAdjuster();
					indicator.FormulaDataSet.ScriptAdjuster.Period = per;
					AdjustmentPeriodSetting = per;
					ScriptAdjusterPropertyChanged(null, null);
					return;
				}
			}
			for (int n = 0; n < lstPlots.Items.Count; ++n)
			{
				PlotInfo plotInf = (PlotInfo)lstPlots.Items[n];
				if (plotInf.Plot.GetPlotName() != plotName) continue;
				StyledPlotInfo styledPlotInfo;
                if (setting == Setting.Visible)
				{
					bool showIt = (bool)value;
					if (plotInf.Visible != showIt) lstPlots.SetItemChecked(n, showIt);
					return;
				}
				if (plotInf is StyledPlotInfo)
				{
					styledPlotInfo = (StyledPlotInfo)plotInf;
					switch (setting)
                    {
                        case Setting.Color:
                            styledPlotInfo.Pen.Color = (Color)value;
                            break;
                        case Setting.Style:
                            styledPlotInfo.PlotStyle = (PlotStyle)value;
                            break;
                        case Setting.Width:
                            styledPlotInfo.Pen.Width = (float)value;
                            break;
                        default:
                            return;
                    }
				}
			}
		}

	}
}
