/*
 * Runs a modal dialog that adds one or more symbols to the selected chart, either as new price
 * plots or as spread and relative strength series built against one of the chart's data sets.
 * UpdateUI fills the tabs from the selected chart, and a template PricePlot holds the style that
 * the Style, Colour and Parameters tabs edit. On OK, the symbol text is split and each symbol goes
 * through AddSecurity to AddSymbol or AddSpread, which build data sets, axes and widgets on the
 * chosen pane. paneTable links each pane list entry back to its ChartPane, with null meaning a new
 * pane. Two flags guard against handlers re-entering each other.
 */
namespace BelbeNix.ChartsFramework
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using BelbeNix.BullCharts.Common;
    using BelbeNix.ChartsFramework.Data;
    using BelbeNix.Charts;
    using BelbeNix.Charts.Data;
    using BelbeNix.Charts.Widgets;
    using BelbeNix.Common;
    using BelbeNix.Controls;
    using BelbeNix.Data;
    using BelbeNix.MetaStock;
    using BelbeNix.Utils;

    public class FormInsertSymbol : Form
    {
        private AppRoot _appRoot;
        /// <summary>
        /// Set while txtSymbol_TextChanged or the MetaStock picker writes the text, so the text
        /// handler neither recurses nor clears _security.
        /// </summary>
        private bool _suppress;
        /// <summary>
        /// Security picked through the MetaStock dialog; it is cleared whenever the user edits the
        /// symbol text, so typed symbols fall back to GenericSecurity in AddSecurity.
        /// </summary>
        private Security _security;
        /// <summary>
        /// The colour and parameter editors currently on screen, swapped by ShowPropPage each time
        /// the plot style changes.
        /// </summary>
        private BaseProps _colorProps;
        private BaseProps _paramProps;
        /// <summary>
        /// Template plot over an empty data set; its Style is what the editors change, and
        /// AddSymbol clones that Style into each inserted plot.
        /// </summary>
        private PricePlot _plot;
        /// <summary>
        /// With _prevPenWidth, lets Points and non-Points styles keep separate thicknesses when the
        /// user switches between them.
        /// </summary>
        private PlotStyle _prevPlotStyle;
        /// <summary>
        /// Set while the data set box and the pane list update each other, so each handler ignores
        /// changes made by the other.
        /// </summary>
        private bool supressEvent = false;

        private TextBox txtSymbol;
        private Label label1;
        private Button cmdOk;
        private Button cmdCancel;
        private GroupBox grpScaleRadio;
        private RadioButton radioScaleNewLeft;
        private RadioButton radioScaleMergeRight;
        private RadioButton radioScaleMergeLeft;
        private RadioButton radioScaleOverlay;
        private RadioButton radioScaleNewRight;
        private Label label2;
        private ListBox lstPanes;
        private RadioButton radioSpreadAddition;
        private RadioButton radioSpreadSubtraction;
        private RadioButton radioSpreadDivision;
        private Button cmdMetastock;
        private Label label4;
        private PeriodBox periodBox;
        private Label label5;
        private Panel panelColorPlaceHolder;
        private CheckBox chkOverlayPricePlot;
        private CheckBox chkUseNormalTime;
        private CheckBox chkHidePlot;
        private PlotStyleBox plotStyleBox;
        private ThicknessBox thicknessBox;
        private Label lblThickness;
        /// <summary>
        /// Key for the first pane list entry; it maps to null in paneTable, and a null target pane
        /// makes AddSymbol and AddSpread create a pane.
        /// </summary>
        private string newPane = "New Pane";
        private Label label6;
        private TabPage tabParam;
        private TabPage tabLocation;
        private TabPage tabScale;
        private TabPage tabStyle;
        private TabPage tabColor;
        private Panel panelParamPlaceHolder;
        private TabControl tabControl;
        private int _prevPenWidth = 1;
        private Label lbPricePlot;
        private DisplayOrderBox cmbDataSets;
        private Label label3;
        /// <summary>
        /// Maps each pane list string to its ChartPane, or to null for the new-pane entry.
        /// </summary>
        private System.Collections.Hashtable paneTable = new System.Collections.Hashtable();
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// UpdateUI must run after InitializeComponent because it fills and selects the
        /// designer-created controls.
        /// </summary>
        public FormInsertSymbol(AppRoot appRoot, bool useSelectedPane)
        {
            _appRoot = appRoot;

            InitializeComponent();

            this.Icon = Preferences.AppIcon;
            // The MetaStock picker is offered only when the application reports MetaStock support.
            cmdMetastock.Visible = _appRoot.HasMetaStock;

            UpdateUI(useSelectedPane);

            BelbeNix.Controls.Themes.ApplyThemes(this);
        }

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
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.grpScaleRadio = new System.Windows.Forms.GroupBox();
            this.radioSpreadDivision = new System.Windows.Forms.RadioButton();
            this.radioSpreadSubtraction = new System.Windows.Forms.RadioButton();
            this.radioSpreadAddition = new System.Windows.Forms.RadioButton();
            this.radioScaleNewLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeRight = new System.Windows.Forms.RadioButton();
            this.radioScaleMergeLeft = new System.Windows.Forms.RadioButton();
            this.radioScaleOverlay = new System.Windows.Forms.RadioButton();
            this.radioScaleNewRight = new System.Windows.Forms.RadioButton();
            this.lstPanes = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdMetastock = new System.Windows.Forms.Button();
            this.periodBox = new BelbeNix.Charts.PeriodBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabParam = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.panelParamPlaceHolder = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.tabStyle = new System.Windows.Forms.TabPage();
            this.chkOverlayPricePlot = new System.Windows.Forms.CheckBox();
            this.chkUseNormalTime = new System.Windows.Forms.CheckBox();
            this.chkHidePlot = new System.Windows.Forms.CheckBox();
            this.plotStyleBox = new BelbeNix.Charts.PlotStyleBox();
            this.thicknessBox = new BelbeNix.Controls.ThicknessBox();
            this.lblThickness = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tabLocation = new System.Windows.Forms.TabPage();
            this.tabColor = new System.Windows.Forms.TabPage();
            this.panelColorPlaceHolder = new System.Windows.Forms.Panel();
            this.tabScale = new System.Windows.Forms.TabPage();
            this.lbPricePlot = new System.Windows.Forms.Label();
            this.cmbDataSets = new BelbeNix.Controls.DisplayOrderBox();
            this.grpScaleRadio.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabParam.SuspendLayout();
            this.tabStyle.SuspendLayout();
            this.tabLocation.SuspendLayout();
            this.tabColor.SuspendLayout();
            this.tabScale.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtSymbol
            // 
            this.txtSymbol.Location = new System.Drawing.Point(54, 8);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(120, 20);
            this.txtSymbol.TabIndex = 1;
            this.txtSymbol.Text = "";
            this.txtSymbol.TextChanged += new System.EventHandler(this.txtSymbol_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Symbol:";
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))); 
            this.cmdOk.Location = new System.Drawing.Point(174, 303);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(88, 24);
            this.cmdOk.TabIndex = 5;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))); 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(270, 303);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(88, 24);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // grpScaleRadio
            // 
            this.grpScaleRadio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))); 
            this.grpScaleRadio.Controls.Add(this.radioSpreadDivision);
            this.grpScaleRadio.Controls.Add(this.radioSpreadSubtraction);
            this.grpScaleRadio.Controls.Add(this.radioSpreadAddition);
            this.grpScaleRadio.Controls.Add(this.radioScaleNewLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeRight);
            this.grpScaleRadio.Controls.Add(this.radioScaleMergeLeft);
            this.grpScaleRadio.Controls.Add(this.radioScaleOverlay);
            this.grpScaleRadio.Controls.Add(this.radioScaleNewRight);
            this.grpScaleRadio.Location = new System.Drawing.Point(8, 8);
            this.grpScaleRadio.Name = "grpScaleRadio";
            this.grpScaleRadio.Size = new System.Drawing.Size(192, 232);
            this.grpScaleRadio.TabIndex = 4;
            this.grpScaleRadio.TabStop = false;
            this.grpScaleRadio.Text = "&Options";
            // 
            // radioSpreadDivision
            // 
            this.radioSpreadDivision.Location = new System.Drawing.Point(16, 206);
            this.radioSpreadDivision.Name = "radioSpreadDivision";
            this.radioSpreadDivision.Size = new System.Drawing.Size(174, 16);
            this.radioSpreadDivision.TabIndex = 14;
            this.radioSpreadDivision.Text = "Relative Strength Comparison";
            this.radioSpreadDivision.CheckedChanged += new System.EventHandler(this.SpreadCheckBox_CheckedChanged);
            // 
            // radioSpreadSubtraction
            // 
            this.radioSpreadSubtraction.Location = new System.Drawing.Point(16, 180);
            this.radioSpreadSubtraction.Name = "radioSpreadSubtraction";
            this.radioSpreadSubtraction.Size = new System.Drawing.Size(136, 16);
            this.radioSpreadSubtraction.TabIndex = 13;
            this.radioSpreadSubtraction.Text = "Spread - Subtraction";
            this.radioSpreadSubtraction.CheckedChanged += new System.EventHandler(this.SpreadCheckBox_CheckedChanged);
            // 
            // radioSpreadAddition
            // 
            this.radioSpreadAddition.Location = new System.Drawing.Point(16, 154);
            this.radioSpreadAddition.Name = "radioSpreadAddition";
            this.radioSpreadAddition.Size = new System.Drawing.Size(152, 16);
            this.radioSpreadAddition.TabIndex = 12;
            this.radioSpreadAddition.Text = "Spread - Addition";
            this.radioSpreadAddition.CheckedChanged += new System.EventHandler(this.SpreadCheckBox_CheckedChanged);
            // 
            // radioScaleNewLeft
            // 
            this.radioScaleNewLeft.Checked = true;
            this.radioScaleNewLeft.Location = new System.Drawing.Point(16, 50);
            this.radioScaleNewLeft.Name = "radioScaleNewLeft";
            this.radioScaleNewLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleNewLeft.TabIndex = 8;
            this.radioScaleNewLeft.TabStop = true;
            this.radioScaleNewLeft.Text = "Display new scale on left";
            // 
            // radioScaleMergeRight
            // 
            this.radioScaleMergeRight.Location = new System.Drawing.Point(16, 76);
            this.radioScaleMergeRight.Name = "radioScaleMergeRight";
            this.radioScaleMergeRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleMergeRight.TabIndex = 9;
            this.radioScaleMergeRight.Text = "Merge with scale on right";
            // 
            // radioScaleMergeLeft
            // 
            this.radioScaleMergeLeft.Location = new System.Drawing.Point(16, 102);
            this.radioScaleMergeLeft.Name = "radioScaleMergeLeft";
            this.radioScaleMergeLeft.Size = new System.Drawing.Size(152, 16);
            this.radioScaleMergeLeft.TabIndex = 10;
            this.radioScaleMergeLeft.Text = "Merge with scale on left";
            // 
            // radioScaleOverlay
            // 
            this.radioScaleOverlay.Location = new System.Drawing.Point(16, 128);
            this.radioScaleOverlay.Name = "radioScaleOverlay";
            this.radioScaleOverlay.Size = new System.Drawing.Size(152, 16);
            this.radioScaleOverlay.TabIndex = 11;
            this.radioScaleOverlay.Text = "Overlay without scale";
            // 
            // radioScaleNewRight
            // 
            this.radioScaleNewRight.Location = new System.Drawing.Point(16, 24);
            this.radioScaleNewRight.Name = "radioScaleNewRight";
            this.radioScaleNewRight.Size = new System.Drawing.Size(160, 16);
            this.radioScaleNewRight.TabIndex = 7;
            this.radioScaleNewRight.Text = "Display new scale on right";
            // 
            // lstPanes
            // 
            this.lstPanes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))); 
            this.lstPanes.Location = new System.Drawing.Point(8, 30);
            this.lstPanes.Name = "lstPanes";
            this.lstPanes.Size = new System.Drawing.Size(273, 225);
            this.lstPanes.TabIndex = 3;
            this.lstPanes.SelectedIndexChanged += new System.EventHandler(this.lstPanes_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Add to &Pane:";
            // 
            // cmdMetastock
            // 
            this.cmdMetastock.Location = new System.Drawing.Point(187, 8);
            this.cmdMetastock.Name = "cmdMetastock";
            this.cmdMetastock.Size = new System.Drawing.Size(80, 24);
            this.cmdMetastock.TabIndex = 8;
            this.cmdMetastock.Text = "MetaStock...";
            this.cmdMetastock.Click += new System.EventHandler(this.cmdMetastock_Click);
            // 
            // periodBox
            // 
            this.periodBox.CurrentPeriod = ((BelbeNix.Data.Period)(-1));
            this.periodBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.periodBox.HasIntraday = true;
            this.periodBox.HasTick = false;
            this.periodBox.Location = new System.Drawing.Point(54, 48);
            this.periodBox.Name = "periodBox";
            this.periodBox.Size = new System.Drawing.Size(120, 21);
            this.periodBox.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 16);
            this.label4.TabIndex = 10;
            this.label4.Text = "Period:";
            // 
            // tabControl
            // 
            this.tabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.tabParam,
                                                                                     this.tabStyle,
                                                                                     this.tabLocation,
                                                                                     this.tabColor,
                                                                                     this.tabScale});
            this.tabControl.Location = new System.Drawing.Point(7, 7);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(353, 289);
            this.tabControl.TabIndex = 11;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabParam
            // 
            this.tabParam.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.label3,
                                                                                   this.panelParamPlaceHolder,
                                                                                   this.label5,
                                                                                   this.label4,
                                                                                   this.txtSymbol,
                                                                                   this.periodBox,
                                                                                   this.label1,
                                                                                   this.cmdMetastock});
            this.tabParam.Location = new System.Drawing.Point(4, 22);
            this.tabParam.Name = "tabParam";
            this.tabParam.Size = new System.Drawing.Size(345, 263);
            this.tabParam.TabIndex = 0;
            this.tabParam.Text = "Parameters";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Gray;
            this.label3.Location = new System.Drawing.Point(6, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(194, 11);
            this.label3.TabIndex = 13;
            this.label3.Text = "Tip: Separate multiple symbols with commas.";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // panelParamPlaceHolder
            // 
            this.panelParamPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))); 
            this.panelParamPlaceHolder.Location = new System.Drawing.Point(8, 72);
            this.panelParamPlaceHolder.Name = "panelParamPlaceHolder";
            this.panelParamPlaceHolder.Size = new System.Drawing.Size(312, 168);
            this.panelParamPlaceHolder.TabIndex = 12;
            this.panelParamPlaceHolder.Visible = false;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 245);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(315, 12);
            this.label5.TabIndex = 11;
            this.label5.Text = "Note: For Relative Strength Comparison select the Scale Tab. ";
            // 
            // tabStyle
            // 
            this.tabStyle.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.chkOverlayPricePlot,
                                                                                   this.chkUseNormalTime,
                                                                                   this.chkHidePlot,
                                                                                   this.plotStyleBox,
                                                                                   this.thicknessBox,
                                                                                   this.lblThickness,
                                                                                   this.label6});
            this.tabStyle.Location = new System.Drawing.Point(4, 22);
            this.tabStyle.Name = "tabStyle";
            this.tabStyle.Size = new System.Drawing.Size(345, 263);
            this.tabStyle.TabIndex = 3;
            this.tabStyle.Text = "Style";
            // 
            // chkOverlayPricePlot
            // 
            this.chkOverlayPricePlot.Location = new System.Drawing.Point(16, 138);
            this.chkOverlayPricePlot.Name = "chkOverlayPricePlot";
            this.chkOverlayPricePlot.Size = new System.Drawing.Size(120, 16);
            this.chkOverlayPricePlot.TabIndex = 23;
            this.chkOverlayPricePlot.Text = "Overlay price plot";
            this.chkOverlayPricePlot.CheckedChanged += new System.EventHandler(this.chkOverlayPricePlot_CheckedChanged);
            // 
            // chkUseNormalTime
            // 
            this.chkUseNormalTime.Location = new System.Drawing.Point(16, 162);
            this.chkUseNormalTime.Name = "chkUseNormalTime";
            this.chkUseNormalTime.Size = new System.Drawing.Size(168, 16);
            this.chkUseNormalTime.TabIndex = 22;
            this.chkUseNormalTime.Text = "Use normal time (advanced)";
            // 
            // chkHidePlot
            // 
            this.chkHidePlot.Location = new System.Drawing.Point(16, 114);
            this.chkHidePlot.Name = "chkHidePlot";
            this.chkHidePlot.Size = new System.Drawing.Size(144, 16);
            this.chkHidePlot.TabIndex = 21;
            this.chkHidePlot.Text = "Hide this plot";
            // 
            // plotStyleBox
            // 
            this.plotStyleBox.Location = new System.Drawing.Point(16, 26);
            this.plotStyleBox.Name = "plotStyleBox";
            this.plotStyleBox.PlotStyleList = BelbeNix.Charts.PlotStyleBox.StyleList.Price;
            this.plotStyleBox.PlotStyle = BelbeNix.Charts.PlotStyle.Candlestick;
            this.plotStyleBox.Size = new System.Drawing.Size(113, 24);
            this.plotStyleBox.TabIndex = 20;
            this.plotStyleBox.PlotStyleChanged += new System.EventHandler(this.plotStyleBox_PlotStyleChanged);
            // 
            // thicknessBox
            // 
            this.thicknessBox.Location = new System.Drawing.Point(16, 74);
            this.thicknessBox.Name = "thicknessBox";
            this.thicknessBox.Size = new System.Drawing.Size(113, 24);
            this.thicknessBox.TabIndex = 19;
            this.thicknessBox.Thickness = 1;
            // 
            // lblThickness
            // 
            this.lblThickness.Location = new System.Drawing.Point(16, 58);
            this.lblThickness.Name = "lblThickness";
            this.lblThickness.Size = new System.Drawing.Size(104, 16);
            this.lblThickness.TabIndex = 18;
            this.lblThickness.Text = "Line Thickness:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 16);
            this.label6.TabIndex = 17;
            this.label6.Text = "Plot Type:";
            // 
            // tabLocation
            // 
            this.tabLocation.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.lstPanes,
                                                                                      this.label2});
            this.tabLocation.Location = new System.Drawing.Point(4, 22);
            this.tabLocation.Name = "tabLocation";
            this.tabLocation.Size = new System.Drawing.Size(345, 263);
            this.tabLocation.TabIndex = 1;
            this.tabLocation.Text = "Location";
            // 
            // tabColor
            // 
            this.tabColor.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.panelColorPlaceHolder});
            this.tabColor.Location = new System.Drawing.Point(4, 22);
            this.tabColor.Name = "tabColor";
            this.tabColor.Size = new System.Drawing.Size(345, 263);
            this.tabColor.TabIndex = 4;
            this.tabColor.Text = "Colour";
            // 
            // panelColorPlaceHolder
            // 
            this.panelColorPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelColorPlaceHolder.Location = new System.Drawing.Point(8, 8);
            this.panelColorPlaceHolder.Name = "panelColorPlaceHolder";
            this.panelColorPlaceHolder.Size = new System.Drawing.Size(312, 250);
            this.panelColorPlaceHolder.TabIndex = 1;
            this.panelColorPlaceHolder.Visible = false;
            // 
            // tabScale
            // 
            this.tabScale.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.lbPricePlot,
                                                                                   this.cmbDataSets,
                                                                                   this.grpScaleRadio});
            this.tabScale.Location = new System.Drawing.Point(4, 22);
            this.tabScale.Name = "tabScale";
            this.tabScale.Size = new System.Drawing.Size(345, 263);
            this.tabScale.TabIndex = 2;
            this.tabScale.Text = "Scale";
            // 
            // lbPricePlot
            // 
            this.lbPricePlot.Location = new System.Drawing.Point(206, 164);
            this.lbPricePlot.Name = "lbPricePlot";
            this.lbPricePlot.Size = new System.Drawing.Size(122, 16);
            this.lbPricePlot.TabIndex = 7;
            this.lbPricePlot.Text = "Apply calculation to:";
            this.lbPricePlot.Visible = false;
            // 
            // cmbDataSets
            // 
            this.cmbDataSets.Enabled = false;
            this.cmbDataSets.Location = new System.Drawing.Point(207, 185);
            this.cmbDataSets.Name = "cmbDataSets";
            this.cmbDataSets.SelectedObject = null;
            this.cmbDataSets.Size = new System.Drawing.Size(124, 21);
            this.cmbDataSets.TabIndex = 6;
            this.cmbDataSets.Visible = false;
            this.cmbDataSets.EnabledChanged += new System.EventHandler(this.cmbDataSets_EnabledChanged);
            this.cmbDataSets.SelectedIndexChanged += new System.EventHandler(this.cmbDataSets_SelectedIndexChanged);
            // 
            // FormInsertSymbol
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(368, 333);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.tabControl,
                                                                          this.cmdCancel,
                                                                          this.cmdOk});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(354, 322);
            this.Name = "FormInsertSymbol";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert New Symbol";
            this.Load += new System.EventHandler(this.FormInsertSymbol_Load);
            this.grpScaleRadio.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabParam.ResumeLayout(false);
            this.tabStyle.ResumeLayout(false);
            this.tabLocation.ResumeLayout(false);
            this.tabColor.ResumeLayout(false);
            this.tabScale.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Fills every tab from the selected chart; with no chart it returns at once and the
        /// controls keep their designer defaults.
        /// </summary>
        void UpdateUI(bool useSelectedPane)
        {
            Chart chart = _appRoot.SelectedChart;

            if(chart == null)
            {
                return;
            }

            txtSymbol.Text = chart.Security.Symbol;

            // The new-pane entry goes in first at list index 0, so chart panes start at 1 and
            // their list index equals the running index used in their keys.
            paneTable.Add(newPane, null);
            lstPanes.Items.Add(newPane);

            int index = 1;
            int indexToSelect = -1;
            foreach(Pane pane in chart.Panes)
            {
                if(pane is ChartPane)
                {
                    // The numeric prefix keeps keys unique, since Hashtable.Add throws on a
                    // duplicate key and two panes may share a display name; an example key is "2:
                    // " followed by the pane's display name.
                    string key = index + ":  " + ((ChartPane)pane).DisplayName;
                    paneTable.Add(key, pane);
                    lstPanes.Items.Add(key);

                    // Only percent mode preselects a pane, the price pane; otherwise indexToSelect
                    // stays -1 and the new-pane entry is selected.
                    if(chart.isPercentMode)
                    {
                        // percent mode
                        if(pane == chart.PricePane)
                            indexToSelect = index;
                    }
                    else
                    {
                        var selectedChartPane = chart.ChartControl.SelectedChartPane;                         
                    }

                    index++;
                }
            }

            // Setting the index raises lstPanes_SelectedIndexChanged, so the scale options are
            // already adjusted before the lines below override them.
            lstPanes.SelectedIndex = (indexToSelect > -1) ? indexToSelect : 0;

            periodBox.HasIntraday = _appRoot.AccessDetail("Chart.HasIntraday", Preferences.TradeShowMode);
            periodBox.HasTick = false;
            // Populate runs before CurrentPeriod is set so that the chart's period is present in
            // the list.
            periodBox.Populate();
            periodBox.CurrentPeriod = chart.Period;

            // Defaults to a new left scale; percent mode then switches to merging with the right
            // scale.
            RadioScale = TargetScale.New;
            DetermineEnabledScaleOptions();

            if(chart.isPercentMode)
            {
                radioScaleMergeRight.Checked = true;
            }

            // The data set box lists the chart's data sets with the primary one preselected; it
            // stays hidden until a spread option is chosen.
            this.cmbDataSets.Populate(chart.DisplayOrderDataSets, chart.PrimaryDataSet);

            // Style tab setting.
            this._plot = new BelbeNix.Charts.Widgets.PricePlot(new BelbeNix.Charts.Data.IntervalDataSet(), BelbeNix.Charts.PlotStyle.LinearRegression); 
            this._plot.Pane = _appRoot.SelectedChart.PricePane;
            this._prevPlotStyle = this._plot.PlotStyle;
            // Seeds the stored thickness with the point size, so the first switch to Points shows
            // that size.
            this._prevPenWidth = StyledPlot.PointsPlotSize;
            this.plotStyleBox.SetPlotStyleList(this._plot); 
            thicknessBox.Thickness = (int)this._plot.Pen.Width;
            this.plotStyleBox.PlotStyleList = PlotStyleBox.StyleList.OHLC; 
            // In percent mode the style box keeps the style it already shows instead of taking the
            // template's.
            if(!chart.isPercentMode) 
                this.plotStyleBox.PlotStyle = this._plot.PlotStyle; 
            chkHidePlot.Checked = false; 
            // Builds the style for the chosen plot type and loads its colour and parameter
            // editors.
            this.ChangeStyleProps(); 
        }

        /// <summary>
        /// Maps the five scale radio buttons to a TargetScale. The spread radios share the same
        /// group box, so checking one of them clears all five, and the getter then falls through to
        /// New.
        /// </summary>
        TargetScale RadioScale
        {
            get
            {
                if(radioScaleNewLeft.Checked)
                {
                    return TargetScale.New;
                }
                if(radioScaleNewRight.Checked)
                {
                    return TargetScale.NewRight;
                }
                if(radioScaleMergeLeft.Checked)
                {
                    return TargetScale.MergeLeft;
                }
                if(radioScaleMergeRight.Checked)
                {
                    return TargetScale.MergeRight;
                }
                if(radioScaleOverlay.Checked)
                {
                    return TargetScale.Overlay;
                }

                return TargetScale.New;
            }

            set
            {
                // Only the button matching value ends up checked; the others are set false
                // explicitly.
                radioScaleNewLeft.Checked = (value == TargetScale.New);
                radioScaleNewRight.Checked = (value == TargetScale.NewRight);
                radioScaleMergeLeft.Checked = (value == TargetScale.MergeLeft);
                radioScaleMergeRight.Checked = (value == TargetScale.MergeRight);
                radioScaleOverlay.Checked = (value == TargetScale.Overlay);
            }
        }

        private void lstPanes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DetermineEnabledScaleOptions();
            ChangeDefaultScaleOption();
        }

        /// <summary>
        /// The new-pane entry maps to null, which disables merge and overlay; merging with a side
        /// is allowed only when that side's axis is visible on the pane.
        /// </summary>
        void DetermineEnabledScaleOptions()
        {
            ChartPane pane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;

            radioScaleMergeRight.Enabled = (pane != null && pane.RightAxisPainter.Visible);
            radioScaleMergeLeft.Enabled = (pane != null && pane.LeftAxisPainter.Visible);
            radioScaleOverlay.Enabled = (pane != null);
        }

        /// <summary>
        /// Picks a default scale for the selected pane. It returns early when a spread option is
        /// checked, because checking a scale radio would clear the spread choice in the shared
        /// group.
        /// </summary>
        void ChangeDefaultScaleOption()
        {
            if (radioSpreadAddition.Checked || radioSpreadSubtraction.Checked || radioSpreadDivision.Checked)
                return;

            ChartPane pane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;
            Chart chart = _appRoot.SelectedChart;

            // For a new pane the default follows the chart's right margin: right scale if it is
            // visible, left otherwise.
            if (pane == null)
            {
                if (chart.RightMargin.Visible)
                {
                    this.radioScaleNewRight.Checked = true;
                    return;
                }
                else
                {
                    this.radioScaleNewLeft.Checked = true;
                    return;
                }
            }

            // Make right scale check box as default
            if (pane.RightAxisPainter.Visible == false || pane.Widgets.Count == 0)
            {
                radioScaleNewRight.Checked = true;
            }
            else
            {
                radioScaleNewLeft.Checked = true;
            }
        }

        /// <summary>
        /// Preselects in the data set box the data set that the selected pane already shows. The
        /// first PricePlot wins; failing that, the first styled or indicator plot over an interval
        /// data set, or over a formula's underlying interval data set. If nothing matches, the
        /// selection is set to null.
        /// </summary>
        void DetermineDataSetSelection()
        {
            if (this.supressEvent || !this.cmbDataSets.Enabled)
                return;

            DataSet dataSet = null;
            ChartPane pane = paneTable[this.lstPanes.SelectedItem] as ChartPane;

            // The new-pane entry has no widgets to inspect, so the current selection is kept.
            if (pane == null)
                return;

            foreach (Widget widget in pane.Widgets)
            {
                if (widget is PricePlot)
                {
                    dataSet = ((PricePlot)widget).DataSet;
                    break;
                }
            }

            if (dataSet == null)
            {
                foreach (Widget widget in pane.Widgets)
                {
                    if (widget is StyledPlot ||
                        widget is IndicatorPlot)
                    {
                        DataSet selectedDataSet = (widget is StyledPlot) ? ((StyledPlot)widget).DataSet : ((IndicatorPlot)widget).DataSet;

                        if (selectedDataSet is IntervalDataSet)
                        {
                            dataSet = selectedDataSet;
                            break;
                        }
                        else if (selectedDataSet is FormulaDataSet)
                        {
                            dataSet = ((FormulaDataSet)selectedDataSet).IntervalDataSet;
                            break;
                        }
                    }
                }
            }

            // assign selected dataset...
            //
            this.supressEvent = true;
            this.cmbDataSets.SelectedObject = dataSet;
            
            // Keeps the disabled period box showing the period of the data set the spread will be
            // computed against.
            if (dataSet is IntervalDataSet)
                this.periodBox.CurrentPeriod = ((IntervalDataSet)dataSet).Period;
            
            this.supressEvent = false;
        }

        /// <summary>
        /// Runs for both the checked and the unchecked button of every change among the three
        /// spread radios, so it re-evaluates all three each time.
        /// </summary>
        private void SpreadCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Disable period box (as spread can work with only working [0] history) 
            // Disable scale box
            if (radioSpreadAddition.Checked || radioSpreadSubtraction.Checked || radioSpreadDivision.Checked)
            {
                if (this._appRoot.SelectedChart != null)
                {
                    this.periodBox.CurrentPeriod = this._appRoot.SelectedChart.Period;
                    this.periodBox.Enabled = false;
                    // Enabling the box raises cmbDataSets_EnabledChanged, which preselects a data
                    // set from the current pane.
                    this.lbPricePlot.Visible = this.cmbDataSets.Visible = this.cmbDataSets.Enabled = true;
                    return;
                }
            }

            this.periodBox.Enabled = true;
            this.lbPricePlot.Visible = this.cmbDataSets.Visible = this.cmbDataSets.Enabled = false;
        }

        /// <summary>
        /// Moves the pane selection to the first pane, in list order, that holds a PricePlot over
        /// the chosen data set. Selecting that pane raises lstPanes_SelectedIndexChanged, whose
        /// default-scale step returns early because a spread option is checked.
        /// </summary>
        private void cmbDataSets_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.supressEvent || !this.cmbDataSets.Enabled)
                return;
            
            this.supressEvent = true;

            ChartPane selectedPane = null;
            DataSet   selectedDataSet = (DataSet)this.cmbDataSets.SelectedObject;

            foreach (string key in this.lstPanes.Items)
            {
                // The cast passes null through for the new-pane entry, which the null check then
                // skips.
                ChartPane pane = (ChartPane)this.paneTable[key];

                if (pane != null)
                {
                    foreach (Widget widget in pane.Widgets)
                    {
                        if (widget is PricePlot && ((PricePlot)widget).DataSet == selectedDataSet)
                        {
                            this.lstPanes.SelectedItem = key;
                            selectedPane = pane;
                            break;
                        }
                    }

                    if (selectedPane != null)
                        break;
                }
            }

            // assign selected dataset...
            //
            if (selectedDataSet is IntervalDataSet)
                this.periodBox.CurrentPeriod = ((IntervalDataSet)selectedDataSet).Period;

            this.supressEvent = false;
        }

        /// <summary>
        /// Reacts only when the box becomes enabled; hiding and disabling it leaves the selection
        /// as it was.
        /// </summary>
        private void cmbDataSets_EnabledChanged(object sender, System.EventArgs e)
        {
            if (cmbDataSets.Enabled)
                this.DetermineDataSetSelection();
        }

        bool ValidateForm()
        {
            Chart chart = _appRoot.SelectedChart;

            if(chart == null)
            {
                return false;
            }

            // When the chart synchronizes panes, a non-spread insert must use the chart's own
            // symbol; the whole trimmed text is compared, so a comma list such as "ABC,XYZ" is
            // rejected unless a spread option is chosen.
            if(chart.SyncSymbol && chart.Security.Symbol != txtSymbol.Text.Trim() && !radioSpreadAddition.Checked && !radioSpreadSubtraction.Checked && !radioSpreadDivision.Checked)
            {
                MessageBox.Show("Please insert the same stock as the chart or turn off Synchronize chart panes first.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// DialogResult is set before any symbol is added, and the form closes after the loop
        /// however many symbols were actually added.
        /// </summary>
        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            if(ValidateForm())
            {
                this.DialogResult = DialogResult.OK;
                Color[] defaultColors = new Color[] {Color.Red, Color.Purple, Color.Green, Color.Orange, Color.DarkRed};
                int k = 0;
                // Spaces become separators, so "ABC DEF,GHI" gives three symbols; repeated
                // separators give empty entries, which the loop skips.
                string[] symbols = this.txtSymbol.Text.Trim().Replace(" ", ",").Split(new char[]{','});
                ColoredStyle coloredStyle = this._plot.Style as ColoredStyle;
                // With by-time colouring, k starts at the number of styled plots other than the
                // primary price plot in the selected pane, so new plots continue the palette after
                // the existing ones.
                if (coloredStyle == null || coloredStyle.ColorInfo.Method != IntervalColorMethod.ByTime)
                     k = 0;
                else
                {
                    Chart chart = _appRoot.SelectedChart;
                    k = 0;
                    foreach (Widget widget in _appRoot.SelectedChartPane.Widgets)
                    {
                        if (widget is StyledPlot && widget != chart.PrimaryPricePlot)
                            k++;
                    }
                }
                int p = 0;

                foreach(string symbol in symbols)
                {
                    if(symbol!="")
                    {
                        // The first symbol keeps the Up colour already set on the style. Each
                        // later symbol takes the next palette colour from k. For example, with k
                        // starting at 2, the second symbol gets colour 3 modulo totalColors().
                        // Styles without colours (Kagi, Renko and the like) keep their own.
                        if (p>0 && coloredStyle != null)
                        {
                            coloredStyle.ColorInfo.Up = BelbeNix.Common.Utils.getColorByIndex(k%BelbeNix.Common.Utils.totalColors());
                        }
                        // The palette passed here is used only by spreads; p counts non-empty
                        // symbols, so the sixth symbol cycles back to red.
                        this.AddSecurity(symbol, defaultColors[p++ % defaultColors.Length]);
                        k++;
                    }
                }
                    this.Close();
            }
        }
        /// <summary>
        /// Fills the symbol and the relative strength option, then runs the OK path directly; with
        /// checkRSC false, only the division radio is cleared and the scale radios keep their
        /// state.
        /// </summary>
        public void fillForm(string symbol,bool checkRSC)
        {
            this.txtSymbol.Text = symbol;
            this.radioSpreadDivision.Checked = checkRSC;
            this.cmdOk_Click(null,null);
        }
        /// <summary>
        /// Upper-cases the text as it is typed. Assigning Text raises this event again, and
        /// _suppress stops that second pass. The caret and selection are saved first because
        /// assigning Text resets them.
        /// </summary>
        private void txtSymbol_TextChanged(object sender, EventArgs e)
        {
            if (!_suppress)
            {
                _suppress = true;

                int oldLoc = this.txtSymbol.SelectionStart;
                int oldLength = this.txtSymbol.SelectionLength;

                this.txtSymbol.Text = this.txtSymbol.Text.ToUpper();

                if (oldLoc != -1)
                {
                    this.txtSymbol.Select(oldLoc, oldLength);
                }
                // Typing replaces any MetaStock pick, so the red marker colour is reset as well.
                _security = null;

                this.txtSymbol.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                _suppress = false;
            }
        }

        /// <summary>
        /// Lets the user pick a MetaStock security; the red text shows that the symbol refers to
        /// that pick rather than a typed symbol.
        /// </summary>
        private void cmdMetastock_Click(object sender, System.EventArgs e)
        {
            if (!this._appRoot.DemandMetaStock())
                return;

            MSSymbolRef symbolRef;

            MetaStockOpenDialog.PromptIntervalCollection(this, Preferences.MetaStockPath, out symbolRef);
            if (symbolRef != null)
            {
                this._security = new MetaStockSecurity(symbolRef);
                // Suppressed so that the text handler does not clear the _security just set; the
                // MetaStock symbol is therefore not upper-cased.
                _suppress = true;
                this.txtSymbol.Text = _security.Symbol;
                this.txtSymbol.ForeColor = Color.Red;
                _suppress = false;
            }
        }

        /// <summary>
        /// Replaces the editor held in target, passed by ref so that the field itself changes. The
        /// old editor is removed from its parent and disposed; the new one takes the placeholder's
        /// bounds and anchor. The placeholders are hidden and only supply geometry, and a null
        /// newProps leaves no editor.
        /// </summary>
        private void ShowPropPage(ref BaseProps target, BaseProps newProps, Control placeHolder)
        {
            if (target != null)
            {
                target.Parent.Controls.Remove(target);
                target.Dispose();
                target = null;
            }

            if (newProps != null)
            {
                target = newProps;
                target.Location = placeHolder.Location;
                target.Size = placeHolder.Size;
                target.Anchor = placeHolder.Anchor;
                this.Controls.Add(target);
                // A control has one parent, so this second Add leaves the editor on the
                // placeholder's tab page.
                placeHolder.Parent.Controls.Add(target);
            }
        }

        private void ChangeStyleProps()
        {     
            // The previous style is passed in together with the chosen plot type when the new
            // style is created.
            this._plot.Style =  BaseStyle.CreateStyle(this.plotStyleBox.PlotStyle, this._plot.Style);
            if (this._plot.Style is ColoredStyle)
            {
                ColoredStyle coloredStyle = (ColoredStyle)this._plot.Style;
                // By-time colouring starts at the next palette colour: with two non-primary styled
                // plots in the selected pane, Up becomes colour 2 modulo totalColors().
                if (coloredStyle.ColorInfo.Method == IntervalColorMethod.ByTime)
                {
                    Chart chart = _appRoot.SelectedChart;
                    int k = 0;
                    foreach (Widget widget in _appRoot.SelectedChartPane.Widgets)
                    {
                        if (widget is StyledPlot && widget != chart.PrimaryPricePlot)
                            k++;
                    }
                    coloredStyle.ColorInfo.Up = BelbeNix.Common.Utils.getColorByIndex(k%BelbeNix.Common.Utils.totalColors());
                }
            }

            
            // colorProps
            this.ShowPropPage(ref _colorProps, this._plot.Style.CreateColorPropertyEditor(), this.panelColorPlaceHolder);
            // Both editors are rebuilt so that they edit the newly created style object.
            this.ShowPropPage(ref _paramProps, this._plot.Style.CreateParamPropertyEditor(), this.panelParamPlaceHolder);
        }

        private void plotStyleBox_PlotStyleChanged(object sender, System.EventArgs e)
        {

            // Overlay and normal-time options appear only for non-linear styles, and both are
            // cleared on every style change.
            bool isWindowStyle = PlotStyleInfo.IsNonLinear(this.plotStyleBox.PlotStyle);

            this.chkOverlayPricePlot.Visible = isWindowStyle;
            this.chkOverlayPricePlot.Checked = false;
            this.chkUseNormalTime.Visible = isWindowStyle;
            this.chkUseNormalTime.Checked = false;

            // reset thickness
            if (this._prevPlotStyle == PlotStyle.Points && this.plotStyleBox.PlotStyle != PlotStyle.Points ||
                this._prevPlotStyle != PlotStyle.Points && this.plotStyleBox.PlotStyle == PlotStyle.Points)
            {
                this._prevPlotStyle = this.plotStyleBox.PlotStyle;
                int t = this.thicknessBox.Thickness;
                this.thicknessBox.Thickness = this._prevPenWidth;
                this._prevPenWidth = t;
            }
            this.ChangeStyleProps();
        }

        private void FormInsertSymbol_Load(object sender, System.EventArgs e)
        {
            // Moving away and back forces SelectedIndexChanged for the Parameters tab, which
            // focuses the symbol box; setting index 0 alone would raise no event.
            tabControl.SelectedIndex = 1;   
            tabControl.SelectedIndex = 0;   
        }

        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.tabControl.SelectedTab == this.tabParam)
            {
                this.txtSymbol.Focus(); 
            }
        }

        private void chkOverlayPricePlot_CheckedChanged(object sender, System.EventArgs e)
        {
            // Overlaying the price plot also turns on normal time; unchecking turns it off.
            this.chkUseNormalTime.Checked = this.chkOverlayPricePlot.Checked; 
        }

        /// <summary>
        /// The chosen pane is null for the new-pane entry. A MetaStock pick takes precedence over
        /// the symbol argument; otherwise a GenericSecurity is built from the symbol. Spread radios
        /// route to AddSpread with the selected data set, and anything else goes to AddSymbol with
        /// the chosen scale.
        /// </summary>
        private void AddSecurity(string symbol, Color color)
        {
            ChartPane targetPane = paneTable[lstPanes.Items[lstPanes.SelectedIndex]] as ChartPane;

            if(txtSymbol.Text.Trim().Length > 0)
            {
                Security security = _security;
                if (security == null)
                    security = new GenericSecurity(symbol);

                if (this.radioSpreadAddition.Checked)
                    this.AddSpread(security, targetPane, (DataSet)this.cmbDataSets.SelectedObject, SpreadType.Addition, color, this.periodBox.CurrentPeriod);
                else if (this.radioSpreadSubtraction.Checked)
                    this.AddSpread(security, targetPane, (DataSet)this.cmbDataSets.SelectedObject, SpreadType.Subtraction, color, this.periodBox.CurrentPeriod);
                else if (this.radioSpreadDivision.Checked)
                    this.AddSpread(security, targetPane, (DataSet)this.cmbDataSets.SelectedObject, SpreadType.Division, color, this.periodBox.CurrentPeriod);
                else
                    this.AddSymbol(security, targetPane, this.RadioScale, this.periodBox.CurrentPeriod);
            }
        }

        #region ZZZ Plot Stuff
        void AddSymbol(BelbeNix.BullCharts.Common.Security security, ChartPane targetPane, TargetScale targetScale, BelbeNix.Data.Period period)
        {
            // Symbols other than MetaStock ones must pass the database check, or nothing is added.
            if (!(security is MetaStockSecurity))
            {
                if (!DButils.isValidStock(security.Symbol))
                    return;
            }
            Chart chart = _appRoot.SelectedChart;

            if(chart == null)
            {
                return;
            }

            // A new pane copies the price pane's title bar visibility and takes the height
            // suggested by the pane collection.
            bool isNewPane = (targetPane == null);
            if(isNewPane)
            {
                targetPane = new ChartPane(chart);      
                targetPane.Name = "Price";
                targetPane.Height = chart.Panes.SuggestHeight();
                targetPane.TitleBar.Visible = chart.PricePane.TitleBar.Visible;
                chart.Panes.AddAtPreferred(targetPane);
            }

            IntervalDataSet data = new IntervalDataSet(chart.ChartControl);
            data.Period = period;
            
            // The chart control's handlers are attached before the security is set and Refresh
            // runs, so the first data delivered already reaches the chart.
            data.TimeRangeChanged  += new TimeRangeChangedEventHandler(chart.ChartControl.DataSet_TimeRangeChanged);
            data.NewData           += new NewDataEventHandler(chart.ChartControl.DataSet_NewData);
            data.InvalidateData    += new EventHandler(chart.ChartControl.DataSet_InvalidateData);
            data.SnapshotComplete  += new EventHandler(chart.ChartControl.DataSet_SnapshotComplete);
            data.FirstChoppedDate = chart.FirstChoppedDate;
            chart.DataSets.Add(data);
            data.Security = security;
            data.Refresh();

            ValueAxis valueAxis = null;

            // Axis choice: a new pane uses its default axis, and merging uses the axis behind the
            // chosen painter. New, NewRight and Overlay reuse the axis of a PricePlot with the
            // same symbol, or else create a fresh axis. A fresh Overlay axis is attached to no
            // painter, so it shows no scale.
            if(isNewPane)
            {
                valueAxis = targetPane.ValueAxes.DefaultAxis;
            }
            else if(targetScale == TargetScale.MergeLeft)
            {
                valueAxis = targetPane.LeftAxisPainter.ValueAxis;
            }
            else if(targetScale == TargetScale.MergeRight)
            {
                valueAxis = targetPane.RightAxisPainter.ValueAxis;
            }

            if(valueAxis == null)
            {
                if(!isNewPane)
                {
                    foreach(Widget widget in targetPane.Widgets)
                    {
                        if ((widget is PricePlot) && ((PricePlot)widget).DataSet.Security.Symbol == security.Symbol)
                        {
                            valueAxis = widget.ValueAxis;
                            break;
                        }
                    }
                }
                if (valueAxis == null)
                    valueAxis = new ValueAxis(targetPane);
            }
            
            valueAxis.MinBoundary = 0;
            valueAxis.ValueName = "Price";
            valueAxis.DecimalPlaces = 3;

            // Registers the data set's period on the shared time axis.
            chart.TimeAxis.AddPeriod(data.Period);

            PricePlot pricePlot = new PricePlot(data, this.plotStyleBox.PlotStyle);
            pricePlot.ValueAxis = valueAxis;
            targetPane.Widgets.Add(pricePlot);

            // Each plot gets a clone of the template style, because cmdOk_Click changes the
            // template's Up colour between symbols.
            pricePlot.SetStyle(this.plotStyleBox.PlotStyle, (BelbeNix.Charts.Widgets.BaseStyle)this._plot.Style.Clone(), this.chkUseNormalTime.Checked); 
            pricePlot.Visible = (this.chkHidePlot.Checked != true); 
            pricePlot.Pen.Width = this.thicknessBox.Thickness;
            // With by-time colouring, the pen takes the style's Up colour so that line parts match
            // the palette.
            if (pricePlot.Style != null && pricePlot.Style is ColoredStyle &&
                ((ColoredStyle)pricePlot.Style).ColorInfo.Method == IntervalColorMethod.ByTime)
            {
                pricePlot.Pen.Color = ((ColoredStyle)pricePlot.Style).ColorInfo.Up;
            }
            // Only the two new-scale options attach the axis to a painter; merge and overlay leave
            // the painters untouched.
            switch(targetScale)
            {
            case TargetScale.New:
                targetPane.LeftAxisPainter.ValueAxis = valueAxis;
                targetPane.LeftAxisPainter.Visible = true;
                break;
            case TargetScale.NewRight:
                targetPane.RightAxisPainter.ValueAxis = valueAxis;
                targetPane.RightAxisPainter.Visible = true;
                break;
            }

            // The overlay plot shares the data set and axis, and takes a colour that contrasts
            // with the pane background.
            if (this.chkOverlayPricePlot.Visible == true && this.chkOverlayPricePlot.Checked == true)
            {
                PricePlot overlayPricePlot = new PricePlot(pricePlot.IntervalDataSet);
                overlayPricePlot.Pane = pricePlot.Pane;
                overlayPricePlot.ValueAxis = pricePlot.ValueAxis;
                overlayPricePlot.Pen.Color = DrawInfo.ContrastColorRaw(pricePlot.Pane.BackColor);
                pricePlot.OverlayPlot = overlayPricePlot;
                pricePlot.Pane.Widgets.Add(overlayPricePlot);
            }
            
            IntelliChartsCombiner.CheckIndicatorForIntelliWidgets(pricePlot, chart);

            targetPane.InvalidateAll();
        }
        #endregion


        #region ZZZ Plot Stuff
        /// <summary>
        /// Builds a spread of the typed security against relatedDataSet. A new pane uses its
        /// default axis; an existing pane gets a fresh axis, which at 1211 replaces whatever its
        /// left painter showed.
        /// </summary>
        void AddSpread(BelbeNix.BullCharts.Common.Security security, ChartPane targetPane, DataSet relatedDataSet, SpreadType spreadType, Color color, BelbeNix.Data.Period period)
        {
            Chart chart = _appRoot.SelectedChart;

            if(chart == null)
            {
                return;
            }

            ValueAxis valueAxis;
            if(targetPane == null)
            {
                targetPane = new ChartPane(chart);      
                targetPane.Name = "Spread";
                targetPane.Height = chart.Panes.SuggestHeight();
                targetPane.TitleBar.Visible = chart.PricePane.TitleBar.Visible;
                chart.Panes.AddAtPreferred(targetPane);
                valueAxis = targetPane.ValueAxes.DefaultAxis;
            }
            else
            {
                valueAxis = new ValueAxis(targetPane);
            }

            IntervalDataSet innerDataSet = null;

            if (innerDataSet == null)
            {
                // The inner data set is added to the chart but gets no chart control event
                // handlers; only the spread data set below is wired to them.
                innerDataSet = new IntervalDataSet(chart.ChartControl);
                innerDataSet.Period = period;
                innerDataSet.Security = security;
                innerDataSet.FirstChoppedDate = chart.FirstChoppedDate;
                chart.DataSets.Add(innerDataSet); 
            }

            // A selection that is not an interval data set, including null, falls back to the
            // chart's primary data set.
            relatedDataSet = relatedDataSet as IntervalDataSet;
            if (relatedDataSet == null)
                relatedDataSet = (IntervalDataSet)chart.PrimaryDataSet;

            DataSet dataSet = new SpreadDataSet((IntervalDataSet)relatedDataSet, innerDataSet, spreadType);          
            dataSet.TimeRangeChanged  += new TimeRangeChangedEventHandler(chart.ChartControl.DataSet_TimeRangeChanged);
            dataSet.NewData           += new NewDataEventHandler(chart.ChartControl.DataSet_NewData);
            dataSet.InvalidateData    += new EventHandler(chart.ChartControl.DataSet_InvalidateData);
            dataSet.SnapshotComplete  += new EventHandler(chart.ChartControl.DataSet_SnapshotComplete);
            dataSet.FirstChoppedDate = chart.FirstChoppedDate;
            chart.DataSets.Add(dataSet);

            // Drawn with a one-pixel pen in the colour chosen by cmdOk_Click.
            Plot plot = new StyledPlot(dataSet, 1, StyledPlot.DefaultPlotStyle);
            plot.Pen = new PenInfo(color);
            plot.ValueAxis = valueAxis;
            targetPane.Widgets.Add(plot);
            targetPane.LeftAxisPainter.ValueAxis = valueAxis;
            targetPane.LeftAxisPainter.Visible = true;
            innerDataSet.Security = security;
            // Loading starts only after the spread plot is on the pane and wired, so the first
            // data flows into a visible series.
            innerDataSet.Refresh();

            IntelliChartsCombiner.CheckIndicatorForIntelliWidgets(plot, chart);

            targetPane.InvalidateAll();

        }
        #endregion
    }
}
