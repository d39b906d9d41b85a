/*
 * Edits the settings of one price or volume plot in a tabbed dialog and writes them back to the
 * plot and its chart pane. Assigning StyledPlot runs UpdateUI, which rebuilds the tabs, clones the
 * plot's style into a working copy and loads every control from the plot; after that the controls
 * only mark the dialog dirty by enabling Apply. OK and Apply both run ValidateForm and then
 * ApplyChanges, which pushes pen width, style, dash pattern, visibility, scale, overlay, stacking
 * and symbol or data set back into the plot, raises PlotPropChanged and may forward
 * percent-performance settings. Colour and parameter editors are built from the working style and
 * hosted where hidden placeholder panels sit, and calls to the MDI main window go through
 * reflection by method name.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Data;
using System.Configuration;
#endregion

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Property page for interval (price and volume) plots
	/// </summary>
	public class IntervalPlotProperties : Form
	{
		#region Private Variables
        /// <summary>
        /// Pen width held in reserve for the other side of a Points / non-Points style switch;
        /// plotStyleBox_PlotStyleChanged swaps it with the thickness box so each side keeps its own
        /// width.
        /// </summary>
        int _prevPenWidth = 1;

        /// <summary>
        /// Plot under edit; null until the StyledPlot setter runs, and almost every method below
        /// dereferences it, so the setter must be called before the form is shown.
        /// </summary>
        private StyledPlot _plot;
        /// <summary>
        /// Value axis drawn by the pane's left axis painter when UpdateUI ran, or null when that
        /// painter was hidden; used to pick and enable the scale radio buttons.
        /// </summary>
        private ValueAxis _visLeft;
		private ValueAxis _visRight;
		/// <summary>
		/// True when no other widget in the pane uses the plot's value axis, apart from widgets
		/// that depend on the plot itself, so that a "new scale" choice can keep the existing axis.
		/// </summary>
		private bool _onOwn;
		/// <summary>
		/// Re-entrancy guard for txtSymbol_TextChanged, which rewrites the text box and would
		/// otherwise be called again by its own change.
		/// </summary>
		private bool _suppress;

		/// <summary>
		/// Style the plot had when UpdateUI ran; _newStyle is the clone the editors modify, so the
		/// plot's live style is untouched until ApplyChanges.
		/// </summary>
		private BaseStyle _oldStyle;
		private BaseStyle _newStyle;
		/// <summary>
		/// Currently hosted colour and parameter editors; ShowPropPage replaces and disposes them
		/// through a ref to these fields, and either may be null when the style offers no editor.
		/// </summary>
		private BaseProps _colorProps;
		private BaseProps _paramProps;
        /// <summary>
        /// Style the thickness swap last happened at; compared in plotStyleBox_PlotStyleChanged to
        /// detect crossing between Points and any other style.
        /// </summary>
        private PlotStyle _prevPlotStyle;
        /// <summary>
        /// Raised by ApplyChanges with the plot as sender after its properties have been written
        /// back.
        /// </summary>
        public ChartObjectChangedEventHandler PlotPropChanged;
        #endregion

		#region Control Declarations

		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabStyle;
		private System.Windows.Forms.TabPage tabColor;
		private System.Windows.Forms.Label label1;
		private BelbeNix.Controls.ThicknessBox thicknessBox;
		private System.Windows.Forms.Label lblThickness;
		private PlotStyleBox plotStyleBox;
		private System.Windows.Forms.TabPage tabScale;
		private System.Windows.Forms.GroupBox grpScaleRadio;
		private System.Windows.Forms.RadioButton radioScaleNewLeft;
		private System.Windows.Forms.RadioButton radioScaleMergeRight;
		private System.Windows.Forms.RadioButton radioScaleMergeLeft;
		private System.Windows.Forms.RadioButton radioScaleOverlay;
		private System.Windows.Forms.RadioButton radioScaleNewRight;
		private System.Windows.Forms.TabPage tabData;
		private System.Windows.Forms.Label lblSymbol;
		private System.Windows.Forms.TextBox txtSymbol;
		private System.Windows.Forms.CheckBox chkUseNormalTime;
		private System.Windows.Forms.Panel panelColorPlaceHolder;
		private System.Windows.Forms.Panel panelParamPlaceHolder;
		private System.Windows.Forms.CheckBox chkHidePlot;
		private System.Windows.Forms.CheckBox chkOverlayPricePlot;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.CheckBox chkStacked;
		private System.Windows.Forms.TabPage tabAdvanced;
		private BelbeNix.Controls.DisplayOrderBox cmbDataSets;
		private System.Windows.Forms.Label lbPricePlot;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private DateTimePicker dtPickerStartDate;
        private CheckBox chbxStartDate;
        private CheckBox checkBoxPercent;
        /// <summary>
        /// Plot style last chosen in the style box; written by PopulateDataSets and
        /// plotStyleBox_PlotStyleChanged.
        /// </summary>
        private PlotStyle SelectedPlotStyle;
        private CheckBox checkBoxShowSector;
        private String mainPath = AppDomain.CurrentDomain.BaseDirectory + @"\temp\";
        private String stateFileName = ConfigurationManager.AppSettings["PercentStateFile"].ToString();
        private Label LblLineStyle;
        private Controls.DashStyleBox dashStyleBox;
        #endregion

		#region Constructors

        /// <summary>
        /// Class constructor (default)
        /// </summary>
        public IntervalPlotProperties()
        {
            // Designer setup must come first, since the following calls use the created controls.
            InitializeComponent();

            // Each removal shifts later entries down by one, so repeating index 3 removes four
            // consecutive entries, and the final call at index 4 removes one more further on,
            // leaving the first few dash patterns that UpdateUI and ApplyChanges map by index.
            dashStyleBox.removeItem(3);
            dashStyleBox.removeItem(3);
            dashStyleBox.removeItem(3);
            dashStyleBox.removeItem(3);
            dashStyleBox.removeItem(4);
          
            // Resources
            //
            Icon = Preferences.AppIcon;
            // Theme is applied after all controls exist so it reaches every child control.
            BelbeNix.Controls.Themes.ApplyThemes(this);

            // if DataSource is Metastock. CheckBox for sectorIndex Must be removed
            if (isMetastock())
            {
                // The main window reports the data source through isMetastock; when it answers
                // true the sector option is hidden and cleared so ApplyChanges never forwards it
                // as set.
                checkBoxShowSector.Visible = false;
                checkBoxShowSector.Checked = false;
            }
        } // end constructor
        #endregion

		#region Clean Up

        /// <summary>
        /// Clean up resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the hosted editors are disposed by
            // ShowPropPage when they are replaced.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        } // end Dispose

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            BelbeNix.Controls.Dash dash1 = new BelbeNix.Controls.Dash();
            this.cmdApply = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabData = new System.Windows.Forms.TabPage();
            this.lbPricePlot = new System.Windows.Forms.Label();
            this.cmbDataSets = new BelbeNix.Controls.DisplayOrderBox();
            this.panelParamPlaceHolder = new System.Windows.Forms.Panel();
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.lblSymbol = new System.Windows.Forms.Label();
            this.tabColor = new System.Windows.Forms.TabPage();
            this.panelColorPlaceHolder = new System.Windows.Forms.Panel();
            this.tabScale = new System.Windows.Forms.TabPage();
            this.grpScaleRadio = new System.Windows.Forms.GroupBox();
            this.radioScaleNewLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeRight = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleOverlay = new System.Windows.Forms.RadioButton();
            this.radioScaleNewRight = new System.Windows.Forms.RadioButton();
            this.tabAdvanced = new System.Windows.Forms.TabPage();
            this.chkStacked = new System.Windows.Forms.CheckBox();
            this.tabStyle = new System.Windows.Forms.TabPage();
            this.LblLineStyle = new System.Windows.Forms.Label();
            this.dashStyleBox = new BelbeNix.Controls.DashStyleBox();
            this.checkBoxShowSector = new System.Windows.Forms.CheckBox();
            this.dtPickerStartDate = new System.Windows.Forms.DateTimePicker();
            this.chbxStartDate = new System.Windows.Forms.CheckBox();
            this.checkBoxPercent = new System.Windows.Forms.CheckBox();
            this.chkOverlayPricePlot = new System.Windows.Forms.CheckBox();
            this.chkUseNormalTime = new System.Windows.Forms.CheckBox();
            this.chkHidePlot = new System.Windows.Forms.CheckBox();
            this.thicknessBox = new BelbeNix.Controls.ThicknessBox();
            this.lblThickness = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.plotStyleBox = new BelbeNix.Charts.PlotStyleBox();
            this.tabControl1.SuspendLayout();
            this.tabData.SuspendLayout();
            this.tabColor.SuspendLayout();
            this.tabScale.SuspendLayout();
            this.grpScaleRadio.SuspendLayout();
            this.tabAdvanced.SuspendLayout();
            this.tabStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(288, 298);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(72, 24);
            this.cmdApply.TabIndex = 7;
            this.cmdApply.Text = "&Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(208, 298);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(128, 298);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(72, 24);
            this.cmdOk.TabIndex = 5;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabData);
            this.tabControl1.Controls.Add(this.tabColor);
            this.tabControl1.Controls.Add(this.tabScale);
            this.tabControl1.Controls.Add(this.tabAdvanced);
            this.tabControl1.Controls.Add(this.tabStyle);
            this.tabControl1.Location = new System.Drawing.Point(7, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(353, 285);
            this.tabControl1.TabIndex = 4;
            // 
            // tabData
            // 
            this.tabData.Controls.Add(this.lbPricePlot);
            this.tabData.Controls.Add(this.cmbDataSets);
            this.tabData.Controls.Add(this.panelParamPlaceHolder);
            this.tabData.Controls.Add(this.txtSymbol);
            this.tabData.Controls.Add(this.lblSymbol);
            this.tabData.Location = new System.Drawing.Point(4, 22);
            this.tabData.Name = "tabData";
            this.tabData.Size = new System.Drawing.Size(345, 259);
            this.tabData.TabIndex = 5;
            this.tabData.Text = "Parameters";
            // 
            // lbPricePlot
            // 
            this.lbPricePlot.Location = new System.Drawing.Point(16, 232);
            this.lbPricePlot.Name = "lbPricePlot";
            this.lbPricePlot.Size = new System.Drawing.Size(56, 16);
            this.lbPricePlot.TabIndex = 5;
            this.lbPricePlot.Text = "Price Plot:";
            this.lbPricePlot.Visible = false;
            // 
            // cmbDataSets
            // 
            this.cmbDataSets.Location = new System.Drawing.Point(80, 229);
            this.cmbDataSets.Name = "cmbDataSets";
            this.cmbDataSets.SelectedObject = null;
            this.cmbDataSets.Size = new System.Drawing.Size(124, 21);
            this.cmbDataSets.TabIndex = 4;
            this.cmbDataSets.Visible = false;
            this.cmbDataSets.SelectedIndexChanged += new EventHandler(this.PropertyChanged);
            // 
            // panelParamPlaceHolder
            // 
            this.panelParamPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelParamPlaceHolder.Location = new System.Drawing.Point(16, 39);
            this.panelParamPlaceHolder.Name = "panelParamPlaceHolder";
            this.panelParamPlaceHolder.Size = new System.Drawing.Size(310, 184);
            this.panelParamPlaceHolder.TabIndex = 3;
            this.panelParamPlaceHolder.Visible = false;
            // 
            // txtSymbol
            // 
            this.txtSymbol.Location = new System.Drawing.Point(71, 13);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(89, 20);
            this.txtSymbol.TabIndex = 1;
            this.txtSymbol.TextChanged += new System.EventHandler(this.txtSymbol_TextChanged);
            // 
            // lblSymbol
            // 
            this.lblSymbol.Location = new System.Drawing.Point(16, 16);
            this.lblSymbol.Name = "lblSymbol";
            this.lblSymbol.Size = new System.Drawing.Size(48, 16);
            this.lblSymbol.TabIndex = 0;
            this.lblSymbol.Text = "Symbol:";
            // 
            // tabColor
            // 
            this.tabColor.Controls.Add(this.panelColorPlaceHolder);
            this.tabColor.Location = new System.Drawing.Point(4, 22);
            this.tabColor.Name = "tabColor";
            this.tabColor.Size = new System.Drawing.Size(345, 259);
            this.tabColor.TabIndex = 3;
            this.tabColor.Text = "Colour";
            this.tabColor.Visible = false;
            // 
            // panelColorPlaceHolder
            // 
            this.panelColorPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelColorPlaceHolder.Location = new System.Drawing.Point(8, 10);
            this.panelColorPlaceHolder.Name = "panelColorPlaceHolder";
            this.panelColorPlaceHolder.Size = new System.Drawing.Size(312, 248);
            this.panelColorPlaceHolder.TabIndex = 0;
            this.panelColorPlaceHolder.Visible = false;
            // 
            // tabScale
            // 
            this.tabScale.Controls.Add(this.grpScaleRadio);
            this.tabScale.Location = new System.Drawing.Point(4, 22);
            this.tabScale.Name = "tabScale";
            this.tabScale.Size = new System.Drawing.Size(345, 259);
            this.tabScale.TabIndex = 4;
            this.tabScale.Text = "Scale";
            // 
            // grpScaleRadio
            // 
            this.grpScaleRadio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grpScaleRadio.Controls.Add(this.radioScaleNewLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeRight);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleOverlay);
            this.grpScaleRadio.Controls.Add(this.radioScaleNewRight);
            this.grpScaleRadio.Location = new System.Drawing.Point(16, 16);
            this.grpScaleRadio.Name = "grpScaleRadio";
            this.grpScaleRadio.Size = new System.Drawing.Size(184, 152);
            this.grpScaleRadio.TabIndex = 7;
            this.grpScaleRadio.TabStop = false;
            this.grpScaleRadio.Text = "Scale";
            // 
            // radioScaleNewLeft
            // 
            this.radioScaleNewLeft.Checked = true;
            this.radioScaleNewLeft.Location = new System.Drawing.Point(16, 48);
            this.radioScaleNewLeft.Name = "radioScaleNewLeft";
            this.radioScaleNewLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleNewLeft.TabIndex = 5;
            this.radioScaleNewLeft.TabStop = true;
            this.radioScaleNewLeft.Text = "Display new scale on left";
            this.toolTip.SetToolTip(this.radioScaleNewLeft, "Show or replace the left hand value axis.");
            this.radioScaleNewLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleMergeRight
            // 
            this.radioScaleMergeRight.Location = new System.Drawing.Point(16, 72);
            this.radioScaleMergeRight.Name = "radioScaleMergeRight";
            this.radioScaleMergeRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleMergeRight.TabIndex = 8;
            this.radioScaleMergeRight.Text = "Merge with scale on right";
            this.toolTip.SetToolTip(this.radioScaleMergeRight, "Share the right-hand value axis. The plots should have similar values.");
            this.radioScaleMergeRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleMergeLeft
            // 
            this.radioScaleMergeLeft.Location = new System.Drawing.Point(16, 96);
            this.radioScaleMergeLeft.Name = "radioScaleMergeLeft";
            this.radioScaleMergeLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleMergeLeft.TabIndex = 7;
            this.radioScaleMergeLeft.Text = "Merge with scale on left";
            this.toolTip.SetToolTip(this.radioScaleMergeLeft, "Share the left-hand value axis. The plots should have similar values.");
            this.radioScaleMergeLeft.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleOverlay
            // 
            this.radioScaleOverlay.Location = new System.Drawing.Point(16, 120);
            this.radioScaleOverlay.Name = "radioScaleOverlay";
            this.radioScaleOverlay.Size = new System.Drawing.Size(152, 16);
            this.radioScaleOverlay.TabIndex = 9;
            this.radioScaleOverlay.Text = "Overlay without scale";
            this.toolTip.SetToolTip(this.radioScaleOverlay, "This plot autoscales to fill the pane, but the scale is not show.");
            this.radioScaleOverlay.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioScaleNewRight
            // 
            this.radioScaleNewRight.Location = new System.Drawing.Point(16, 24);
            this.radioScaleNewRight.Name = "radioScaleNewRight";
            this.radioScaleNewRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleNewRight.TabIndex = 6;
            this.radioScaleNewRight.Text = "Display new scale on right";
            this.toolTip.SetToolTip(this.radioScaleNewRight, "Show or replace the right hand value axis.");
            this.radioScaleNewRight.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabAdvanced
            // 
            this.tabAdvanced.Controls.Add(this.chkStacked);
            this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tabAdvanced.Name = "tabAdvanced";
            this.tabAdvanced.Size = new System.Drawing.Size(345, 259);
            this.tabAdvanced.TabIndex = 6;
            this.tabAdvanced.Text = "Advanced";
            // 
            // chkStacked
            // 
            this.chkStacked.Checked = true;
            this.chkStacked.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkStacked.Location = new System.Drawing.Point(8, 16);
            this.chkStacked.Name = "chkStacked";
            this.chkStacked.Size = new System.Drawing.Size(183, 16);
            this.chkStacked.TabIndex = 37;
            this.chkStacked.Text = "Stack with other indicators ";
            this.chkStacked.CheckedChanged += new System.EventHandler(this.chkStacked_CheckedChanged);
            // 
            // tabStyle
            // 
            this.tabStyle.Controls.Add(this.LblLineStyle);
            this.tabStyle.Controls.Add(this.dashStyleBox);
            this.tabStyle.Controls.Add(this.checkBoxShowSector);
            this.tabStyle.Controls.Add(this.dtPickerStartDate);
            this.tabStyle.Controls.Add(this.chbxStartDate);
            this.tabStyle.Controls.Add(this.checkBoxPercent);
            this.tabStyle.Controls.Add(this.chkOverlayPricePlot);
            this.tabStyle.Controls.Add(this.chkUseNormalTime);
            this.tabStyle.Controls.Add(this.chkHidePlot);
            this.tabStyle.Controls.Add(this.thicknessBox);
            this.tabStyle.Controls.Add(this.lblThickness);
            this.tabStyle.Controls.Add(this.label1);
            this.tabStyle.Controls.Add(this.plotStyleBox);
            this.tabStyle.Location = new System.Drawing.Point(4, 22);
            this.tabStyle.Name = "tabStyle";
            this.tabStyle.Size = new System.Drawing.Size(345, 259);
            this.tabStyle.TabIndex = 0;
            this.tabStyle.Text = "Style";
            this.tabStyle.Visible = false;
            // 
            // LblLineStyle
            // 
            this.LblLineStyle.AutoSize = true;
            this.LblLineStyle.Location = new System.Drawing.Point(173, 15);
            this.LblLineStyle.Name = "LblLineStyle";
            this.LblLineStyle.Size = new System.Drawing.Size(56, 13);
            this.LblLineStyle.TabIndex = 22;
            this.LblLineStyle.Text = "Line Style:";
            // 
            // dashStyleBox
            // 
            this.dashStyleBox.Dash = dash1;
            this.dashStyleBox.LineWidth = 2;
            this.dashStyleBox.Location = new System.Drawing.Point(176, 32);
            this.dashStyleBox.Name = "dashStyleBox";
            this.dashStyleBox.Size = new System.Drawing.Size(104, 21);
            this.dashStyleBox.TabIndex = 21;
            this.dashStyleBox.DashStyleChanged += new System.EventHandler(this.dashStyleBox_DashStyleChanged);
            // 
            // checkBoxShowSector
            // 
            this.checkBoxShowSector.AutoSize = true;
            this.checkBoxShowSector.Location = new System.Drawing.Point(39, 235);
            this.checkBoxShowSector.Name = "checkBoxShowSector";
            this.checkBoxShowSector.Size = new System.Drawing.Size(116, 17);
            this.checkBoxShowSector.TabIndex = 20;
            this.checkBoxShowSector.Text = "Show Sector Index";
            this.checkBoxShowSector.UseVisualStyleBackColor = true;
            this.checkBoxShowSector.CheckedChanged += new System.EventHandler(this.checkBoxShowSector_CheckedChanged);
            // 
            // dtPickerStartDate
            // 
            this.dtPickerStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtPickerStartDate.Location = new System.Drawing.Point(115, 211);
            this.dtPickerStartDate.Name = "dtPickerStartDate";
            this.dtPickerStartDate.Size = new System.Drawing.Size(99, 20);
            this.dtPickerStartDate.TabIndex = 19;
            this.dtPickerStartDate.ValueChanged += new System.EventHandler(this.dtPickerStartDate_ValueChanged);
            // 
            // chbxStartDate
            // 
            this.chbxStartDate.AutoSize = true;
            this.chbxStartDate.Location = new System.Drawing.Point(39, 214);
            this.chbxStartDate.Name = "chbxStartDate";
            this.chbxStartDate.Size = new System.Drawing.Size(77, 17);
            this.chbxStartDate.TabIndex = 18;
            this.chbxStartDate.Text = "Start Date:";
            this.chbxStartDate.UseVisualStyleBackColor = true;
            this.chbxStartDate.CheckedChanged += new System.EventHandler(this.chbxStartDate_CheckedChanged);
            // 
            // checkBoxPercent
            // 
            this.checkBoxPercent.AutoSize = true;
            this.checkBoxPercent.Location = new System.Drawing.Point(16, 190);
            this.checkBoxPercent.Name = "checkBoxPercent";
            this.checkBoxPercent.Size = new System.Drawing.Size(188, 17);
            this.checkBoxPercent.TabIndex = 17;
            this.checkBoxPercent.Text = "Comparative Percent Performance";
            this.checkBoxPercent.UseVisualStyleBackColor = true;
            this.checkBoxPercent.CheckedChanged += new System.EventHandler(this.checkBoxPercent_CheckedChanged);
            // 
            // chkOverlayPricePlot
            // 
            this.chkOverlayPricePlot.Location = new System.Drawing.Point(16, 144);
            this.chkOverlayPricePlot.Name = "chkOverlayPricePlot";
            this.chkOverlayPricePlot.Size = new System.Drawing.Size(120, 16);
            this.chkOverlayPricePlot.TabIndex = 16;
            this.chkOverlayPricePlot.Text = "Overlay price plot";
            this.toolTip.SetToolTip(this.chkOverlayPricePlot, "Observe this plot against a normal price plot.");
            this.chkOverlayPricePlot.CheckedChanged += new System.EventHandler(this.chkOverlayPricePlot_CheckedChanged);
            // 
            // chkUseNormalTime
            // 
            this.chkUseNormalTime.Location = new System.Drawing.Point(16, 168);
            this.chkUseNormalTime.Name = "chkUseNormalTime";
            this.chkUseNormalTime.Size = new System.Drawing.Size(168, 16);
            this.chkUseNormalTime.TabIndex = 15;
            this.chkUseNormalTime.Text = "Use normal time (advanced)";
            this.toolTip.SetToolTip(this.chkUseNormalTime, "This plot adjusts the time axis. Tick this box to make the time axis behave norma" +
                    "lly.");
            this.chkUseNormalTime.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkHidePlot
            // 
            this.chkHidePlot.Location = new System.Drawing.Point(16, 120);
            this.chkHidePlot.Name = "chkHidePlot";
            this.chkHidePlot.Size = new System.Drawing.Size(144, 16);
            this.chkHidePlot.TabIndex = 14;
            this.chkHidePlot.Text = "Hide this plot";
            this.toolTip.SetToolTip(this.chkHidePlot, "Plot will remain on the chart, but will be hidden.");
            this.chkHidePlot.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // thicknessBox
            // 
            this.thicknessBox.Location = new System.Drawing.Point(16, 80);
            this.thicknessBox.Name = "thicknessBox";
            this.thicknessBox.Size = new System.Drawing.Size(113, 24);
            this.thicknessBox.TabIndex = 12;
            this.thicknessBox.Thickness = 1;
            this.thicknessBox.ThicknessChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblThickness
            // 
            this.lblThickness.Location = new System.Drawing.Point(16, 64);
            this.lblThickness.Name = "lblThickness";
            this.lblThickness.Size = new System.Drawing.Size(104, 16);
            this.lblThickness.TabIndex = 10;
            this.lblThickness.Text = "Line Thickness:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Plot Type:";
            // 
            // plotStyleBox
            // 
            this.plotStyleBox.Location = new System.Drawing.Point(16, 32);
            this.plotStyleBox.Name = "plotStyleBox";
            this.plotStyleBox.PlotStyle = BelbeNix.Charts.PlotStyle.SolidLine;
            this.plotStyleBox.PlotStyleList = BelbeNix.Charts.PlotStyleBox.StyleList.IntervalStyles;
            this.plotStyleBox.Size = new System.Drawing.Size(113, 24);
            this.plotStyleBox.TabIndex = 13;
            this.plotStyleBox.PlotStyleChanged += new System.EventHandler(this.plotStyleBox_PlotStyleChanged);
            // 
            // IntervalPlotProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(370, 327);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(354, 322);
            this.Name = "IntervalPlotProperties";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Price Plot Properties";
            this.tabControl1.ResumeLayout(false);
            this.tabData.ResumeLayout(false);
            this.tabData.PerformLayout();
            this.tabColor.ResumeLayout(false);
            this.tabScale.ResumeLayout(false);
            this.grpScaleRadio.ResumeLayout(false);
            this.tabAdvanced.ResumeLayout(false);
            this.tabStyle.ResumeLayout(false);
            this.tabStyle.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		#region Properties
        /// <summary>
        /// The plot being edited
        /// </summary>
        public StyledPlot StyledPlot
        {
            get { return _plot; }
            set
            {
                // Every assignment reloads the whole dialog from the new plot, discarding any
                // unapplied edits.
                _plot = value;
                UpdateUI();
            }
        } // end StyledPlot

        /// <summary>
        /// Indicates whether the plot being worked on is the price plot.
        /// </summary>
        public bool IsPricePlot
        {
            // True for PricePlot or any subclass; decides between the symbol text box and the data
            // set list on the Parameters tab.
            get { return _plot is PricePlot; }
        } // end IsPricePlot
		#endregion

		#region Private Methods

        /// <summary>
        /// Updates the UI when a new plot is set
        /// </summary>
        private void UpdateUI()
        {
            // Tabs are removed and re-added in a fixed order on every load, which also brings back
            // the Advanced tab if a previous price plot removed it.
            tabControl1.TabPages.Clear();
            // For sector index plots the style list is cut by removing the entry at index 4 ten
            // times, shifting the rest down each time; the count check stops this from happening
            // again once the list is already short.
            if (_plot.isSectorIndex && plotStyleBox.ItemsCount() > 10)
            {
                for (int i = 0; i < 10; i++)
                    plotStyleBox.removeItem(4);
            }
            // Restores the start date check box, picker value and sector check box from the plot
            // before the tabs are rebuilt.
            getPreviousState();
            TabPage[] tabList = new TabPage[] { tabData, tabStyle, tabColor, tabScale, tabAdvanced };
            tabControl1.TabPages.AddRange(tabList);
            
            _oldStyle = _plot.Style;
            // Editors work on this clone; ApplyChanges clones it again, so the dialog never shares
            // a style instance with the plot.
            _newStyle = (BaseStyle)_oldStyle.Clone();

            // Overlay and normal-time options only apply to non-linear styles, so they are hidden
            // otherwise.
            bool nonLinear = PlotStyleInfo.IsNonLinear(_plot.PlotStyle);
            chkOverlayPricePlot.Visible = nonLinear;
            chkUseNormalTime.Visible = nonLinear;

            bool PercentModeCapable = PlotStyleInfo.CapableOfPercentMode(_plot.PlotStyle);
            checkBoxPercent.Visible = chbxStartDate.Visible = dtPickerStartDate.Visible = PercentModeCapable;

            if (PercentModeCapable)
            {
                // With the designer positions, delta is 190 - 144 = 46, so the percent box moves
                // up to Y 144, the start date box to 168, the picker to 165 and the sector box to
                // 189, taking the space of the hidden overlay row.
                int deltaLocation = checkBoxPercent.Location.Y - chkOverlayPricePlot.Location.Y;
                checkBoxPercent.Location = new Point(checkBoxPercent.Location.X, checkBoxPercent.Location.Y - deltaLocation);
                chbxStartDate.Location = new Point(chbxStartDate.Location.X, chbxStartDate.Location.Y - deltaLocation);
                dtPickerStartDate.Location = new Point(dtPickerStartDate.Location.X, dtPickerStartDate.Location.Y - deltaLocation);
                checkBoxShowSector.Location = new Point(checkBoxShowSector.Location.X, checkBoxShowSector.Location.Y - deltaLocation);
            }
            else
            {
                // With the designer positions, delta is 168 - 144 = 24, so the percent box goes to
                // 168 + 24 = 192, the start date box and picker to 216 and the sector box back up
                // to 192.
                int deltaLocation = chkUseNormalTime.Location.Y - chkOverlayPricePlot.Location.Y;
                checkBoxPercent.Location = new Point(checkBoxPercent.Location.X, chkUseNormalTime.Location.Y + deltaLocation);
                chbxStartDate.Location = new Point(chbxStartDate.Location.X, checkBoxPercent.Location.Y + deltaLocation);
                dtPickerStartDate.Location = new Point(dtPickerStartDate.Location.X, checkBoxPercent.Location.Y + deltaLocation);
                checkBoxShowSector.Location = new Point(checkBoxShowSector.Location.X, dtPickerStartDate.Location.Y - deltaLocation);
            }

            // Percent performance is only offered on the chart's price pane; elsewhere its three
            // controls are hidden whatever the style supports.
            if (_plot.Pane != _plot.Pane.Chart.PricePane)
            {
                dtPickerStartDate.Visible = chbxStartDate.Visible = checkBoxPercent.Visible = false;
            }
            else
            {
                // The start date box can only be used while percent mode is on; a start date later
                // than DateTime.MinValue counts as a stored start date, and MinValue means none.
                checkBoxPercent.Checked = chbxStartDate.Enabled = _plot.isPercentMode;
                if (_plot.percentStartDate > DateTime.MinValue)
                {
                    chbxStartDate.Checked = dtPickerStartDate.Enabled = true;
                    dtPickerStartDate.Value = _plot.percentStartDate;
                }
                else
                {
                    chbxStartDate.Checked = dtPickerStartDate.Enabled = false;
                }
            }

            // Volume plots get a different title and always show the hide option.
            if (_plot.DataColumn == IntervalCol.Volume)
            {
                chkHidePlot.Visible = true;
                Text = "Volume Plot Properties";
            }

            _prevPlotStyle = _plot.PlotStyle;
            // Seeds the reserve width used by the Points swap from the plot's current style.
            _prevPenWidth = _plot.PlotStyle == PlotStyle.Points ?
                1 : StyledPlot.PointsPlotSize;

            // Set the data from the plot
            //
            plotStyleBox.SetPlotStyleList(_plot);
            // Pen width is a float and is truncated to the integer thickness box, for example 2.7
            // shows as 2.
            thicknessBox.Thickness = (int)_plot.Pen.Width;
            plotStyleBox.PlotStyle = _plot.PlotStyle;
            chkHidePlot.Checked = !_plot.Visible;

            // Populate Data Pages
            //
            if (IsPricePlot)
            {
                txtSymbol.Text = _plot.DataSet.Symbol;
            } //end if
            else
            {
                PopulateDataSets();
            } //end else

            // Builds the colour and parameter editors for the current style; it must follow the
            // _newStyle clone above.
            ChangeStyleProps();

            // Deal with the scale
            _onOwn = true;
            // Any other widget on the same axis that does not depend on this plot means the axis
            // is shared, so _onOwn becomes false.
            foreach (Widget w in _plot.Pane.Widgets)
            {
                if (w.ValueAxis == _plot.ValueAxis && !w.DependsOn(_plot))
                    _onOwn = false;
            }

            // An axis counts as visible on a side only when that side's painter is visible;
            // otherwise null.
            _visLeft = _plot.Pane.LeftAxisPainter.Visible ? _plot.Pane.LeftAxisPainter.ValueAxis : null;
            _visRight = _plot.Pane.RightAxisPainter.Visible ? _plot.Pane.RightAxisPainter.ValueAxis : null;

            radioScaleOverlay.Enabled = false;
            // Right is tested before left, and "own" before "merge", so a plot alone on the
            // visible right axis selects "new right", one sharing it selects "merge right", and a
            // plot on neither visible axis selects overlay, which is the only case that enables
            // the overlay option.
            if (_onOwn && _visRight == _plot.ValueAxis)
            {
                radioScaleNewRight.Checked = true;
            }
            else if (_visRight == _plot.ValueAxis)
            {
                radioScaleMergeRight.Checked = true;
            }
            else if (_onOwn && _visLeft == _plot.ValueAxis)
            {
                radioScaleNewLeft.Checked = true;
            }
            else if (_visLeft == _plot.ValueAxis)
            {
                radioScaleMergeLeft.Checked = true;
            }
            else
            {
                radioScaleOverlay.Enabled = true;
                radioScaleOverlay.Checked = true;
            }

            // Merging is possible only with a visible axis on that side, and not when the plot
            // already sits alone on it, since there would be nothing to merge with.
            radioScaleMergeLeft.Enabled = _visLeft != null && (!_onOwn || _visLeft != _plot.ValueAxis);
            radioScaleMergeRight.Enabled = _visRight != null && (!_onOwn || _visRight != _plot.ValueAxis);

            PricePlot ipp = _plot as PricePlot;
            if (ipp != null)
            {
                // Overlay and normal-time state exist only on price plots, which also lose the
                // Advanced tab; other plots load the stacking flag instead.
                chkOverlayPricePlot.Checked = ipp.HasActiveOverlay;
                chkUseNormalTime.Checked = ((PricePlot)_plot).UseNormalTime;
                // Hide the advanced tab
                tabControl1.TabPages.Remove(tabAdvanced);
            }
            else
                chkStacked.Checked = _plot.Stacked;

            if(plotStyleBox.PlotStyle == PlotStyle.SolidLine)
            {
                // Maps the line style to the dash box entries in the order 0 solid, 1 dash, 2
                // dotted, 3 anything else; ApplyChanges maps back through the same four cases.
                switch (((LineStyle)_plot.Style).Line_Style)
                {
                    case PlotStyle.SolidLine:
                        dashStyleBox.selectItemByIndex(0);
                        break;
                    default:
                        dashStyleBox.selectItemByIndex(3);
                        break;
                    case PlotStyle.DottedLine:
                        dashStyleBox.selectItemByIndex(2);
                        break;
                    case PlotStyle.DashLine:
                        dashStyleBox.selectItemByIndex(1);
                        break;
                }
            }

            // Start the ball rolling
            //
            cmdApply.Enabled = false;

            // Loading the controls above raised change events that enabled Apply, so it is
            // disabled again here; the Style tab, second in the list, is selected.
            tabControl1.SelectedIndex = 1;
        } // end UpdateUI

        /// <summary>
        /// Populates the data sets in the IntervalPlot dataset selection page
        /// </summary>
        private void PopulateDataSets()
        {
            // Hide the price fields
            //
            lblSymbol.Visible = txtSymbol.Visible = false;
            // Non-price plots pick a data set instead of typing a symbol, so the symbol and
            // percent controls are hidden and the list takes the top of the Parameters tab.
            chbxStartDate.Visible = dtPickerStartDate.Visible = checkBoxPercent.Visible = false;

            lbPricePlot.Visible = cmbDataSets.Visible = true;
            lbPricePlot.Location = new Point(16, 16);
            cmbDataSets.Location = new Point(79, 12);
            // The list is filled in the chart's display order with the plot's own data set passed
            // as current; if nothing ended up selected, the plot's data set is selected directly.
            cmbDataSets.Populate(_plot.Pane.Chart.DisplayOrderDataSets, _plot.DataSet);
            if (cmbDataSets.SelectedIndex < 0)
                cmbDataSets.SelectedObject = _plot.DataSet;

            SelectedPlotStyle = plotStyleBox.PlotStyle;
        } // end PopulateDataSets

        /// <summary>
        /// Validates the property pages and warns when the plot is about to be hidden.
        /// </summary>
        private bool ValidateForm()
        {
            // Each hosted editor validates its own page first; a failure stops OK or Apply before
            // anything is written.
            if (_paramProps != null && !_paramProps.ValidateForm()) 
                return false;

            if (_colorProps != null && !_colorProps.ValidateForm()) 
                return false;

            // Hiding a visible plot only warns; the method still returns true so the change goes
            // ahead.
            if (_plot.Visible && chkHidePlot.Checked)
            {
                Message.PropError(
                    "Warning: You have hidden this plot completely.\r\n" +
                    "To make it visible again, select Show Hidden Items\r\n" +
                    "from the View menu.");
            }

            return true;
        } // end ValidateForm
        
        /// <summary>
        /// Applies the changes
        /// 
        /// Notes:
        /// 1. Changes are made after validating only
        /// </summary>
        private void ApplyChanges()
        {
            // A fresh clone goes to the plot, so further edits in this dialog after Apply do not
            // touch the plot's style object.
            BaseStyle _plotNewStyle = (BaseStyle)_newStyle.Clone();

            _plot.Pen.Width = (float)thicknessBox.Thickness;
            // Style must be set before the dash pattern below, because that code casts the plot's
            // new style to LineStyle.
            _plot.SetStyle(plotStyleBox.PlotStyle, _plotNewStyle, chkUseNormalTime.Checked);

            if (plotStyleBox.PlotStyle == PlotStyle.SolidLine)
            {
                LineStyle style = (LineStyle) _plot.Style;
                // The dash box's pattern is turned back into a line style: solid, dot and dash map
                // directly, and any other pattern becomes a long dash line.
                switch (dashStyleBox.Dash.DashStyle)
                {
                    case System.Drawing.Drawing2D.DashStyle.Solid:
                        style.Line_Style = PlotStyle.SolidLine;
                        break;                        
                    case System.Drawing.Drawing2D.DashStyle.Dot:
                        style.Line_Style = PlotStyle.DottedLine;
                        break;
                    case System.Drawing.Drawing2D.DashStyle.Dash:
                        style.Line_Style = PlotStyle.DashLine;
                        break;
                    default:
                        style.Line_Style = PlotStyle.LongDashLine;
                        break;
                }
            }


            _plot.Visible = !chkHidePlot.Checked;

            // When custom colouring is chosen, the first indicator plot in each pane that still
            // uses the bar colouring the editor was showing is switched to the new colouring, the
            // editor's record is updated to match, and the indicator rebuilds its data columns.
            if (_plotNewStyle is ColoredStyle && ((ColoredStyle)_plotNewStyle).ColorInfo.Method == IntervalColorMethod.CustomColoring)
            {
                foreach (ChartPane chartpane in _plot.Pane.Chart.ChartPanes)
                {
                    foreach (Widget widget in chartpane.Widgets)
                    {
                        if (widget is IndicatorPlot)
                        {
                            IndicatorPlot indPlot = (IndicatorPlot)widget;
                            if (indPlot.BarColoring != null &&
                                indPlot.BarColoring == ((IntervalColorProps)_colorProps).CurrentBarColoring)
                            {
                                indPlot.BarColoring = ((ColoredStyle)_plotNewStyle).ColorInfo.CustomColoring;
                                ((IntervalColorProps)_colorProps).CurrentBarColoring =
                                    ((ColoredStyle)_plotNewStyle).ColorInfo.CustomColoring;
                                indPlot.PrepareDataSetColumns();
                                // Leaves only the widget loop of this pane; the pane loop goes on,
                                // but later panes no longer match because the editor's current
                                // colouring has just changed.
                                break;
                            }
                        }
                    }
                }
                ((IntervalColorProps)_colorProps).ColoredStyle.ColorInfo.CustomColoring =
                    ((ColoredStyle)_plotNewStyle).ColorInfo.CustomColoring;
            }

            // Fix Pen
            //
            if (_plot.Style is ColoredStyle)
            {
                // Simple colouring draws the pen in the up colour; every other method uses a
                // colour that contrasts with the pane background.
                if (((ColoredStyle)_plot.Style).ColorInfo.Method == IntervalColorMethod.Simple)
                    _plot.Pen.Color = ((ColoredStyle)_plot.Style).ColorInfo.Up;
                else
                    _plot.Pen.Color = DrawInfo.ContrastColorRaw(_plot.Pane.BackColor);
            }

            // The radio buttons share one group, so at most one of the two side blocks runs; with
            // overlay selected neither runs and the axis stays as it was.
            if ((radioScaleNewRight.Checked || radioScaleMergeRight.Checked)) // start OnOwn
            {
                // Merging adopts the axis already on that side; a new scale creates an axis only
                // when the current one is shared, so a plot alone on its axis keeps it and it is
                // just shown on that side.
                if (radioScaleMergeRight.Checked)
                {
                    _plot.ValueAxis = _plot.Pane.RightAxisPainter.ValueAxis;
                } //end if
                else if (!_onOwn)
                {
                    _plot.ValueAxis = NewValueAxis();
                } //end else
                // The pane's axis list is refreshed after the plot's axis may have changed and
                // before the painter is pointed at it and made visible.
                _plot.Pane.ValueAxes.UpdateAxisList();
                _plot.Pane.RightAxisPainter.ValueAxis = _plot.ValueAxis;
                _plot.Pane.RightAxisPainter.Visible = true;
            } // end OnOwn

            if ((radioScaleNewLeft.Checked || radioScaleMergeLeft.Checked))
            {
                if (radioScaleMergeLeft.Checked)
                {
                    _plot.ValueAxis = _plot.Pane.LeftAxisPainter.ValueAxis;
                } //end if
                else if (!_onOwn)
                {
                    _plot.ValueAxis = NewValueAxis();
                } //end else
                _plot.Pane.ValueAxes.UpdateAxisList();
                _plot.Pane.LeftAxisPainter.ValueAxis = _plot.ValueAxis;
                _plot.Pane.LeftAxisPainter.Visible = true;
            }

            // Redraws the pane and tells the chart control its settings changed, skipping each
            // step when its object is null.
            if (_plot.Pane != null)
            {
                _plot.Pane.InvalidateAll();
                if (_plot.Pane.ChartControl != null)
                    _plot.Pane.ChartControl.OnSettingsChanged(EventArgs.Empty);
            }

            // Add or remove the Overlay of a price chart
            //
            PricePlot ipp = _plot as PricePlot;
            // Overlay changes are applied only when the checkbox was offered, which means a
            // non-linear style on a price plot, and only when the checked state differs from what
            // the plot has now.
            if (ipp != null && chkOverlayPricePlot.Visible)
            {
                if (ipp.HasActiveOverlay != chkOverlayPricePlot.Checked)
                {
                    if (chkOverlayPricePlot.Checked)
                    {
                        // Grab any existing overlay plot
                        //
                        PricePlot newIpp = ipp.OverlayPlot;

                        // An existing overlay plot is reused; otherwise a new price plot on the
                        // same data set, pane and axis is created in a contrasting colour and
                        // remembered on the plot.
                        if (ipp.OverlayPlot == null)
                        {
                            newIpp = new PricePlot(ipp.IntervalDataSet);
                            newIpp.Pane = ipp.Pane;
                            newIpp.ValueAxis = ipp.ValueAxis;
                            newIpp.Pen.Color = DrawInfo.ContrastColorRaw(ipp.Pane.BackColor);
                            ipp.OverlayPlot = newIpp;
                        }

                        ipp.Pane.Widgets.Add(newIpp);
                    }
                    else
                    {
                        // Removing the overlay takes it off the pane but keeps it on the plot, so
                        // checking the box again reuses it.
                        if (ipp.OverlayPlot != null)
                            ipp.Pane.Widgets.Remove(ipp.OverlayPlot);
                    } //end else
                }
            } // end overlay
            _plot.Stacked = chkStacked.Checked;

            // If the symbol changed, create a generic security for the new symbol
            // and use that as the basis of our plot
            //

            if (IsPricePlot )
            {
                // The plot is changed only when the typed symbol differs from the current one; the
                // primary price plot goes through the chart so every study follows the new
                // security, while other price plots swap their own data set's security and refresh
                // it.
                if ( txtSymbol.Text != _plot.DataSet.Symbol )
                {
                Security newSec = Preferences.DataSource.CreateGenericSecurity(txtSymbol.Text);
                    if (_plot == _plot.Pane.Chart.PrimaryPricePlot)
                    {
                       // Request a security change from the shell, which will update all studies
                       _plot.Pane.Chart.RequestSecurityChange(newSec);
                   }
                   else
                   {
                       _plot.DataSet.Security = newSec;
                       _plot.DataSet.Refresh();
                   }
                }
            }
            else
            {
                // For other plots the chosen data set replaces the plot's only when one is
                // selected and it is a different object.
                if (cmbDataSets.SelectedIndex >= 0)
                {
                    DataSet selectedDataSet = cmbDataSets.SelectedObject as DataSet;
                    if (selectedDataSet != null && selectedDataSet != _plot.DataSet)
                    {
                        _plot.ChangeDataSet(selectedDataSet);
                    }
                }
            }

            // Notify the listeners that a property changed
            if (PlotPropChanged != null)
                PlotPropChanged(_plot, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
            

            // Percent settings are forwarded when the controls are offered, or when they are
            // hidden but the plot is still in percent mode, so that the hidden, unchecked box
            // turns percent mode off.
            if (checkBoxPercent.Visible || (_plot.isPercentMode && !checkBoxPercent.Visible))
            {
                PercentModeApplyChanges();
            }

        } // end ApplyChanges

        /// <summary>
        /// Forwards percent mode, start date and sector flag to the main window's
        /// PercentApplyChange method by reflection; an unchecked start date box is sent as
        /// DateTime.MinValue, matching the "no start date" value read in UpdateUI.
        /// </summary>
        private void PercentModeApplyChanges()
        {
            DateTime startDate = DateTime.MinValue;
            if (chbxStartDate.Checked) startDate = dtPickerStartDate.Value;

            object owner_ = getFormMDI();
            if (owner_ != null)
            {
                String name = "PercentApplyChange";
                Object[] arguments = new object[] { checkBoxPercent.Checked, startDate, checkBoxShowSector.Checked, "" };
                // Nothing is sent when no main window is found, and sendActionToFormMdi does
                // nothing when the window lacks the named method.
                sendActionToFormMdi(owner_, name, arguments);
            }
        }


        /// <summary>
        /// Resets the start date box before reading the plot, so a plot with no stored start date
        /// leaves it unchecked instead of keeping the previous plot's state.
        /// </summary>
        private void getPreviousState()
        {
            chbxStartDate.Checked = false;
            if (_plot.percentStartDate > DateTime.MinValue)
            {
                chbxStartDate.Checked = true;
                dtPickerStartDate.Value = _plot.percentStartDate;
            }

            checkBoxShowSector.Checked = _plot.PercentShowSector;
        }

        /// <summary>
        /// Form.ToString starts with the form's full type name, so this finds the first open form
        /// whose text contains the main window's type name, or returns null.
        /// </summary>
        private Form getFormMDI()
        {
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm.ToString().IndexOf("BelbeNix.ChartsFramework.FormMDI") > -1)
                    return openForm;
            }
            return null;
        }

        /// <summary>
        /// Looks up a public method by name on the given object and invokes it with the arguments,
        /// returning its result; a missing method returns null, while an error thrown inside the
        /// called method reaches the caller.
        /// </summary>
        private object sendActionToFormMdi(object parent_, String action, object[] arguments)
        {
            MethodInfo method = parent_.GetType().GetMethod(action);
            if (method != null)
            {
                return method.Invoke(parent_, arguments);
            } // end if

            return null;
        }

        /// <summary>
        /// Creates a new value axis for the given plot
        /// </summary>
        private ValueAxis NewValueAxis()
        {
            // Fresh axis for this pane named "Price", with three decimal places and a minimum
            // boundary of zero.
            ValueAxis axis = new ValueAxis(_plot.Pane);
            axis.ValueName = "Price";
            axis.DecimalPlaces = 3;
            axis.MinBoundary = 0;
            return axis;
        }

        /// <summary>
        /// Indicates a property was changed and enables Apply
        /// 
        /// Notes:
        /// 1. This does not validate the form to allow interaction with a currently invalid page
        /// </summary>
        private void PropertyChanged()
        {
            // Only enables Apply; validation waits for OK or Apply so the user can move between
            // pages while one of them is still invalid.
            cmdApply.Enabled = true;
        }

        /// <summary>
        /// Event-handler form of PropertyChanged, wired to many controls in InitializeComponent and
        /// to the hosted editors' ValueChanged.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        #endregion

		#region Event Handlers
        /// <summary>
        /// Applies and closes the dialog if ok
        /// </summary>
        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            // Nothing is applied if validation fails and the dialog stays open; otherwise the pane
            // is checked against the chart's tab pane only while it still belongs to the chart.
            if (ValidateForm())
            {
                ApplyChanges();
                this.DialogResult = DialogResult.OK;
                if (_plot.Pane.Chart.Panes.Contains(_plot.Pane) && _plot.Pane.Chart.TabPane != null)
                {
                    _plot.Pane.Chart.TabPane.CheckPane(_plot.Pane);
                }
                this.Close();
            }
        }

        /// <summary>
        /// Applies changes but keeps the dialog open
        /// </summary>
        private void cmdApply_Click(object sender, System.EventArgs e)
        {
            // Same as OK but keeps the dialog open, disables Apply until the next change, and
            // redraws the pane.
            if (ValidateForm())
            {
                ApplyChanges();
                cmdApply.Enabled = false;
                if (_plot.Pane.Chart.Panes.Contains(_plot.Pane) && _plot.Pane.Chart.TabPane != null)
                    _plot.Pane.Chart.TabPane.CheckPane(_plot.Pane);
                _plot.Pane.InvalidateAll();
            }
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without applying; the clone in _newStyle is dropped and the plot keeps its
            // style.
            Close();
        }

        /// <summary>
        /// Shows properties on a tab control page
        /// </summary>
        private void ShowPropPage(ref BaseProps target, BaseProps newProps, Control placeHolder)
        {
            // Hide, dispose of and remove the events from the target property target
            //
            if (target != null)
            {
                // Remove
                //
                target.Parent.Controls.Remove(target);

                // Remove event handlers
                //
                target.ValueChanged -= new EventHandler(this.PropertyChanged);
                // The old editor is removed from its parent and unsubscribed before disposal, so a
                // later change in it cannot enable Apply; the ref field is cleared so a null
                // newProps leaves no editor.
                target.Dispose();
                target = null;
            }


            if (newProps != null)
            {
                // The new editor takes the placeholder's bounds and anchoring and is added beside
                // the hidden placeholder on the same tab page.
                target = newProps;
                target.Location = placeHolder.Location;
                target.Size = placeHolder.Size;
                target.Anchor = placeHolder.Anchor;
                target.ValueChanged += new EventHandler(this.PropertyChanged);
                Controls.Add(target);
                placeHolder.Parent.Controls.Add(target);
            } //end if
        } // end ShowPropPage

        private void ChangeStyleProps()
        {
            // Builds a style of the chosen plot type from the current working style, then rebuilds
            // both editors from it.
            _newStyle = BaseStyle.CreateStyle(plotStyleBox.PlotStyle, _newStyle);
            ShowPropPage(ref _colorProps, _newStyle.CreateColorPropertyEditor(), panelColorPlaceHolder);
            ShowPropPage(ref _paramProps, _newStyle.CreateParamPropertyEditor(), panelParamPlaceHolder);
        }

        private void plotStyleBox_PlotStyleChanged(object sender, EventArgs e)
        {
            // The dash pattern box is shown only for solid line styles, the only case ApplyChanges
            // reads it.
            if(plotStyleBox.PlotStyle == PlotStyle.SolidLine)
            {
                LblLineStyle.Visible = true;
                dashStyleBox.Visible = true;
            }
            else
            {
                LblLineStyle.Visible = false;
                dashStyleBox.Visible = false;
            }

            bool PercentModeCapable = PlotStyleInfo.CapableOfPercentMode(plotStyleBox.PlotStyle);
            bool initialPercentMode = checkBoxPercent.Visible;

            if (PercentModeCapable)
            {
                // Becoming percent-capable again reloads percent mode, sector flag and start date
                // from the plot rather than keeping what was cleared.
                if (initialPercentMode != PercentModeCapable)
                {
                    checkBoxPercent.Checked = _plot.isPercentMode;
                    checkBoxShowSector.Checked = _plot.PercentShowSector;
                    getPreviousState();
                }
                // Same move as in UpdateUI: the percent controls shift up by the gap between the
                // percent box and the overlay row.
                int deltaLocation = checkBoxPercent.Location.Y - chkOverlayPricePlot.Location.Y;
                checkBoxPercent.Location = new Point(checkBoxPercent.Location.X, checkBoxPercent.Location.Y - deltaLocation);
                chbxStartDate.Location = new Point(chbxStartDate.Location.X, chbxStartDate.Location.Y - deltaLocation);
                dtPickerStartDate.Location = new Point(dtPickerStartDate.Location.X, dtPickerStartDate.Location.Y - deltaLocation);
            }
            else
            {
                // Leaving a percent-capable style asks for confirmation; a refusal puts the style
                // box back to the plot's style and stops here.
                if (initialPercentMode != PercentModeCapable)
                {
                    ConfirmationMessage cm = new ConfirmationMessage();
                    cm.Text = "Confirmation"; 
                    cm.setMessage("Percent Performance is not available for this chart style. It will be disabled." + "\n" + "\n" + "Are you sure that you want to change to this chart style?");
                    cm.setCookieKey("%NotAvailableForThisChartStyle");
                    cm.setCookieFile("donotshowSettings.dat");
                    cm.OpenWithCheckingCookie();

                    if (!cm.Confirm)
                    {
                        plotStyleBox.PlotStyle = _plot.PlotStyle;
                        return;
                    }
                }
                // Same layout as UpdateUI's non-capable branch, and percent mode is unchecked.
                int deltaLocation = chkUseNormalTime.Location.Y - chkOverlayPricePlot.Location.Y;
                checkBoxPercent.Location = new Point(checkBoxPercent.Location.X, chkUseNormalTime.Location.Y + deltaLocation);                
                chbxStartDate.Location = new Point(chbxStartDate.Location.X, checkBoxPercent.Location.Y + deltaLocation);
                dtPickerStartDate.Location = new Point(dtPickerStartDate.Location.X, checkBoxPercent.Location.Y + deltaLocation);
                checkBoxPercent.Checked = false;
            }
                       
            // Percent controls and the sector box are visible only for a capable style on the
            // chart's price pane.
            checkBoxShowSector.Visible = checkBoxPercent.Visible = chbxStartDate.Visible = dtPickerStartDate.Visible = PercentModeCapable && _plot.Pane == _plot.Pane.Chart.PricePane;
            

            if (isMetastock())
            {
                checkBoxShowSector.Visible = false;
                checkBoxShowSector.Checked = false;
            }

            bool nonLinear = PlotStyleInfo.IsNonLinear(plotStyleBox.PlotStyle);
            chkOverlayPricePlot.Visible = nonLinear;
            // Overlay and normal time are reset on every style change, so they must be chosen
            // again after switching.
            chkOverlayPricePlot.Checked = false;
            chkUseNormalTime.Visible = nonLinear;
            chkUseNormalTime.Checked = false;

            // Runs only when crossing between Points and any other style. Example: a solid line at
            // thickness 2 switched to Points shows the stored reserve width and keeps 2 in
            // reserve; switching back to a line restores 2.
            if (_prevPlotStyle == PlotStyle.Points != (plotStyleBox.PlotStyle == PlotStyle.Points))
            {
                _prevPlotStyle = plotStyleBox.PlotStyle;
                int temp = thicknessBox.Thickness;
                thicknessBox.Thickness = _prevPenWidth;
                _prevPenWidth = temp;
            }

            SelectedPlotStyle = plotStyleBox.PlotStyle;
            PropertyChanged();
            // Editors are rebuilt last, after the new style choice is final.
            ChangeStyleProps();
        }

        private void txtSymbol_TextChanged(object sender, System.EventArgs e)
        {
            if (!_suppress) {
                // The guard is set before writing Text because that write raises TextChanged
                // again; the nested call then does nothing.
                _suppress = true;
                int selectionStart = txtSymbol.SelectionStart;
                int selectionLength = txtSymbol.SelectionLength;
                // Upper-cases the symbol and restores the caret and selection so typing is not
                // thrown to the start of the box.
                txtSymbol.Text = txtSymbol.Text.ToUpper();
                if (selectionStart != -1)
                    txtSymbol.Select(selectionStart, selectionLength);
                _suppress = false;
                PropertyChanged();
            }
        } // end txtSymbol_TextChanged

        private void chkOverlayPricePlot_CheckedChanged(object sender, System.EventArgs e)
        {
            // Turning the overlay on also turns normal time on, and turning it off turns it off.
            chkUseNormalTime.Checked = chkOverlayPricePlot.Checked;

            PropertyChanged();
        }

        private void chkStacked_CheckedChanged(object sender, System.EventArgs e)
        {
            PropertyChanged();
        }

        private void checkBoxPercent_CheckedChanged(object sender, EventArgs e)
        {
            // Start date and sector options can only be used while percent mode is on; the picker
            // follows the start date box.
            chbxStartDate.Enabled = checkBoxPercent.Checked;
            dtPickerStartDate.Enabled = chbxStartDate.Checked;
            checkBoxShowSector.Enabled = checkBoxPercent.Checked;
            PropertyChanged();            
        }

        /// <summary>
        /// Asks the main window through reflection whether its data source is Metastock; with no
        /// main window or no such method the answer is false.
        /// </summary>
        private bool isMetastock()
        {
            Form mainWindow = getFormMDI();
            if (mainWindow != null)
            {
                String name = "isMetastockDataSource";
                Object[] arguments = new object[] { };
                Object result = sendActionToFormMdi(mainWindow, name, arguments);
                if (result != null)
                {
                    // The cast assumes the invoked method returns a Boolean.
                    return (Boolean)result;
                }
            }
            return false;
        }

        private void chbxStartDate_CheckedChanged(object sender, EventArgs e)
        {
            // The picker can only be edited while a start date is requested.
            dtPickerStartDate.Enabled = chbxStartDate.Checked;            
            PropertyChanged();
        }

        private void dtPickerStartDate_ValueChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        private void checkBoxShowSector_CheckedChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }

        private void dashStyleBox_DashStyleChanged(object sender, EventArgs e)
        {
            PropertyChanged();
        }
		#endregion
	}
} // end IntervalPlotProperties
