/*
 * Edits a chart's time axis, and the pane that shows it if there is one, in a tabbed modal dialog.
 * Setting TimeAxis or TimeAxisPane loads the current values into the controls through UpdateUI and
 * turns Apply off. After that, each control's change event turns Apply back on. OK and Apply check
 * the input with ValidateForm, then call ApplyChanges. ApplyChanges packs the edited values into a
 * TimeAxisPropCommand, runs it on the chart (inside a CompoundCommand when the training date
 * changes too) and saves any chosen defaults to Preferences. One of the two setters must run
 * before the form is used, because UpdateUI and most handlers dereference _timeAxis. The training
 * background colour is saved to settings as soon as it changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Charts;
using BelbeNix.Collections.Commands;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    /// <summary>
    /// Summary description for TimeAxisProperties.
    /// </summary>
    public class TimeAxisProperties : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Button cmdOk;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdApply;
        private System.Windows.Forms.TabPage tabPageGrid;
        private System.Windows.Forms.Label lblMinColor;
        private System.Windows.Forms.CheckBox chkShowMinorGridLines;
        private BelbeNix.Controls.ColorBox colorBoxMajor;
        private System.Windows.Forms.Label lblMajColor;
        private System.Windows.Forms.CheckBox chkShowMajorGridLines;
        private BelbeNix.Controls.DashStyleBox dashBoxMinor;
        private System.Windows.Forms.Label lblMinStyle;
        private System.Windows.Forms.Label lblMajStyle;
        private BelbeNix.Controls.DashStyleBox dashBoxMajor;
        private BelbeNix.Controls.ColorBox colorBoxMinor;
        private System.Windows.Forms.Label lblMinWidth;
        private System.Windows.Forms.Label lblMajWidth;
        private BelbeNix.Controls.ThicknessBox widthBoxMinor;
        private BelbeNix.Controls.ThicknessBox widthBoxMajor;
        private System.Windows.Forms.TabPage tabPageRange;
        /// <summary>
        /// When this is true, OnLoad selects the Training tab, so it must be set before the form is
        /// shown.
        /// </summary>
        public bool                     OpenTrainingTab=false;
        private System.Windows.Forms.CheckBox chkHideWeekends;
        private System.Windows.Forms.CheckBox chkHideAfterHours;
        private System.Windows.Forms.Label lblOpen;
        private System.Windows.Forms.Label lblClose;
        private System.Windows.Forms.TextBox txtMarketOpen;
        private System.Windows.Forms.TextBox txtMarketClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdAdjDefaults;
        private System.Windows.Forms.CheckBox chkHideHolidays;
        private System.Windows.Forms.Button cmdGridDefaults;
        private System.Windows.Forms.TabPage tabPageHidden;
        private System.Windows.Forms.TabPage tabPagePane;
        private BelbeNix.Controls.ColorBox colorBoxBackground;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkShowScrollbar;
        /// <summary>
        /// The axis being edited. UpdateUI, ApplyChanges and the default handlers all read it
        /// without a null check.
        /// </summary>
        private TimeAxis _timeAxis;
        /// <summary>
        /// Stays null when the chart has no TimeAxisPane bound to this axis. Then the Time Axis tab
        /// is removed and no pane values are sent.
        /// </summary>
        private TimeAxisPane _timeAxisPane;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker maxDateBoundary;
        private System.Windows.Forms.DateTimePicker minDateBoundary;
        private BelbeNix.Controls.HorzRule horzRule1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker maxDateDisplay;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private BelbeNix.Controls.HorzRule horzRule2;
        private System.Windows.Forms.DateTimePicker minDateDisplay;
        private System.Windows.Forms.TextBox txtRightPadding;
        private System.Windows.Forms.TabPage tabPageTraining;
        private System.Windows.Forms.CheckBox chkTrainingMode;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.DateTimePicker dateTraining;
        private System.Windows.Forms.Label lbRightPadding;
        private System.Windows.Forms.CheckBox chkRightPaddingUseDefault;
        private System.Windows.Forms.CheckBox chkRightPaddingSetDefault;
        private System.Windows.Forms.CheckBox chkMinSpanUseDefault;
        private System.Windows.Forms.CheckBox chkMinSpanSetDefault;
        private System.Windows.Forms.TextBox txtMinSpan;
        private System.Windows.Forms.Label lbMinSpan;
        /// <summary>
        /// Raised with a null sender and null args after ApplyChanges stores a new default right
        /// padding in Preferences.
        /// </summary>
        public EventHandler DefaultSpaceToRightChanged;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Training-mode background colour. Unlike the other controls, its value is persisted from
        /// its own change handler, not through ApplyChanges.
        /// </summary>
        private BelbeNix.Controls.ColorBox ColorBxBG;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TimeAxisProperties()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set the label backcolor - there is a designer bug that sets this before
            // the parent is set by ColorBox.
            lblMinColor.SendToBack();
            lblMajColor.SendToBack();

            Icon = Preferences.AppIcon;

            // Limit the date range..
            maxDateBoundary.MinDate = TimeAxis.AbsoluteStart;
            // DateTimePicker throws ArgumentOutOfRangeException when Value is set outside MinDate
            // and MaxDate. The axis times that UpdateUI loads must therefore lie between
            // AbsoluteStart and AbsoluteEnd.
            minDateBoundary.MinDate = TimeAxis.AbsoluteStart;
            maxDateDisplay.MinDate = TimeAxis.AbsoluteStart;
            minDateDisplay.MinDate = TimeAxis.AbsoluteStart;
            maxDateBoundary.MaxDate = TimeAxis.AbsoluteEnd;
            minDateBoundary.MaxDate = TimeAxis.AbsoluteEnd;
            maxDateDisplay.MaxDate = TimeAxis.AbsoluteEnd;
            minDateDisplay.MaxDate = TimeAxis.AbsoluteEnd;

            Themes.ApplyThemes(this);
        }

        /// <summary>
        /// Adds the same pattern to both the minor and major lists, so both dash boxes offer
        /// identical choices.
        /// </summary>
        private void AddDashPattern(float[] pattern)
        {
            dashBoxMinor.Items.Add(new Dash(pattern));
            dashBoxMajor.Items.Add(new Dash(pattern));
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose. The base Form then
            // releases the window.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageRange = new System.Windows.Forms.TabPage();
            this.chkMinSpanUseDefault = new System.Windows.Forms.CheckBox();
            this.chkMinSpanSetDefault = new System.Windows.Forms.CheckBox();
            this.txtMinSpan = new System.Windows.Forms.TextBox();
            this.lbMinSpan = new System.Windows.Forms.Label();
            this.chkRightPaddingUseDefault = new System.Windows.Forms.CheckBox();
            this.chkRightPaddingSetDefault = new System.Windows.Forms.CheckBox();
            this.txtRightPadding = new System.Windows.Forms.TextBox();
            this.lbRightPadding = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.maxDateDisplay = new System.Windows.Forms.DateTimePicker();
            this.minDateDisplay = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.maxDateBoundary = new System.Windows.Forms.DateTimePicker();
            this.minDateBoundary = new System.Windows.Forms.DateTimePicker();
            this.tabPageGrid = new System.Windows.Forms.TabPage();
            this.cmdGridDefaults = new System.Windows.Forms.Button();
            this.lblMajWidth = new System.Windows.Forms.Label();
            this.lblMinWidth = new System.Windows.Forms.Label();
            this.lblMajStyle = new System.Windows.Forms.Label();
            this.lblMinStyle = new System.Windows.Forms.Label();
            this.lblMajColor = new System.Windows.Forms.Label();
            this.chkShowMajorGridLines = new System.Windows.Forms.CheckBox();
            this.lblMinColor = new System.Windows.Forms.Label();
            this.chkShowMinorGridLines = new System.Windows.Forms.CheckBox();
            this.tabPageHidden = new System.Windows.Forms.TabPage();
            this.cmdAdjDefaults = new System.Windows.Forms.Button();
            this.chkHideHolidays = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMarketClose = new System.Windows.Forms.TextBox();
            this.txtMarketOpen = new System.Windows.Forms.TextBox();
            this.lblClose = new System.Windows.Forms.Label();
            this.lblOpen = new System.Windows.Forms.Label();
            this.chkHideAfterHours = new System.Windows.Forms.CheckBox();
            this.chkHideWeekends = new System.Windows.Forms.CheckBox();
            this.tabPagePane = new System.Windows.Forms.TabPage();
            this.chkShowScrollbar = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tabPageTraining = new System.Windows.Forms.TabPage();
            this.dateTraining = new System.Windows.Forms.DateTimePicker();
            this.label11 = new System.Windows.Forms.Label();
            this.chkTrainingMode = new System.Windows.Forms.CheckBox();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdApply = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.horzRule2 = new BelbeNix.Controls.HorzRule();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.colorBoxMinor = new BelbeNix.Controls.ColorBox();
            this.widthBoxMajor = new BelbeNix.Controls.ThicknessBox();
            this.widthBoxMinor = new BelbeNix.Controls.ThicknessBox();
            this.dashBoxMajor = new BelbeNix.Controls.DashStyleBox();
            this.dashBoxMinor = new BelbeNix.Controls.DashStyleBox();
            this.colorBoxMajor = new BelbeNix.Controls.ColorBox();
            this.colorBoxBackground = new BelbeNix.Controls.ColorBox();
            this.ColorBxBG = new BelbeNix.Controls.ColorBox();
            this.tabControl.SuspendLayout();
            this.tabPageRange.SuspendLayout();
            this.tabPageGrid.SuspendLayout();
            this.tabPageHidden.SuspendLayout();
            this.tabPagePane.SuspendLayout();
            this.tabPageTraining.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageRange);
            this.tabControl.Controls.Add(this.tabPageGrid);
            this.tabControl.Controls.Add(this.tabPageHidden);
            this.tabControl.Controls.Add(this.tabPagePane);
            this.tabControl.Controls.Add(this.tabPageTraining);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(360, 242);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageRange
            // 
            this.tabPageRange.Controls.Add(this.chkMinSpanUseDefault);
            this.tabPageRange.Controls.Add(this.chkMinSpanSetDefault);
            this.tabPageRange.Controls.Add(this.txtMinSpan);
            this.tabPageRange.Controls.Add(this.lbMinSpan);
            this.tabPageRange.Controls.Add(this.chkRightPaddingUseDefault);
            this.tabPageRange.Controls.Add(this.chkRightPaddingSetDefault);
            this.tabPageRange.Controls.Add(this.txtRightPadding);
            this.tabPageRange.Controls.Add(this.lbRightPadding);
            this.tabPageRange.Controls.Add(this.horzRule2);
            this.tabPageRange.Controls.Add(this.label8);
            this.tabPageRange.Controls.Add(this.label7);
            this.tabPageRange.Controls.Add(this.label3);
            this.tabPageRange.Controls.Add(this.label2);
            this.tabPageRange.Controls.Add(this.maxDateDisplay);
            this.tabPageRange.Controls.Add(this.minDateDisplay);
            this.tabPageRange.Controls.Add(this.horzRule1);
            this.tabPageRange.Controls.Add(this.label5);
            this.tabPageRange.Controls.Add(this.label4);
            this.tabPageRange.Controls.Add(this.maxDateBoundary);
            this.tabPageRange.Controls.Add(this.minDateBoundary);
            this.tabPageRange.Location = new System.Drawing.Point(4, 22);
            this.tabPageRange.Name = "tabPageRange";
            this.tabPageRange.Size = new System.Drawing.Size(352, 216);
            this.tabPageRange.TabIndex = 0;
            this.tabPageRange.Text = "Range";
            // 
            // chkMinSpanUseDefault
            // 
            this.chkMinSpanUseDefault.Location = new System.Drawing.Point(214, 189);
            this.chkMinSpanUseDefault.Name = "chkMinSpanUseDefault";
            this.chkMinSpanUseDefault.Size = new System.Drawing.Size(131, 20);
            this.chkMinSpanUseDefault.TabIndex = 20;
            this.chkMinSpanUseDefault.Text = "Reapply my defaults";
            this.chkMinSpanUseDefault.CheckedChanged += new System.EventHandler(this.chkMinSpanUseDefault_CheckedChanged);
            // 
            // chkMinSpanSetDefault
            // 
            this.chkMinSpanSetDefault.Location = new System.Drawing.Point(214, 169);
            this.chkMinSpanSetDefault.Name = "chkMinSpanSetDefault";
            this.chkMinSpanSetDefault.Size = new System.Drawing.Size(120, 18);
            this.chkMinSpanSetDefault.TabIndex = 19;
            this.chkMinSpanSetDefault.Text = "Set as my default";
            this.chkMinSpanSetDefault.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtMinSpan
            // 
            this.txtMinSpan.Location = new System.Drawing.Point(321, 148);
            this.txtMinSpan.MaxLength = 2;
            this.txtMinSpan.Name = "txtMinSpan";
            this.txtMinSpan.Size = new System.Drawing.Size(20, 20);
            this.txtMinSpan.TabIndex = 18;
            this.txtMinSpan.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lbMinSpan
            // 
            this.lbMinSpan.Location = new System.Drawing.Point(197, 151);
            this.lbMinSpan.Name = "lbMinSpan";
            this.lbMinSpan.Size = new System.Drawing.Size(124, 16);
            this.lbMinSpan.TabIndex = 17;
            this.lbMinSpan.Text = "Minimum zoom in chart:";
            // 
            // chkRightPaddingUseDefault
            // 
            this.chkRightPaddingUseDefault.Location = new System.Drawing.Point(36, 189);
            this.chkRightPaddingUseDefault.Name = "chkRightPaddingUseDefault";
            this.chkRightPaddingUseDefault.Size = new System.Drawing.Size(131, 20);
            this.chkRightPaddingUseDefault.TabIndex = 16;
            this.chkRightPaddingUseDefault.Text = "Reapply my defaults";
            this.chkRightPaddingUseDefault.CheckedChanged += new System.EventHandler(this.chkRightPaddingUseDefault_CheckedChanged);
            // 
            // chkRightPaddingSetDefault
            // 
            this.chkRightPaddingSetDefault.Location = new System.Drawing.Point(36, 169);
            this.chkRightPaddingSetDefault.Name = "chkRightPaddingSetDefault";
            this.chkRightPaddingSetDefault.Size = new System.Drawing.Size(120, 18);
            this.chkRightPaddingSetDefault.TabIndex = 15;
            this.chkRightPaddingSetDefault.Text = "Set as my default";
            this.chkRightPaddingSetDefault.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtRightPadding
            // 
            this.txtRightPadding.Location = new System.Drawing.Point(157, 148);
            this.txtRightPadding.MaxLength = 3;
            this.txtRightPadding.Name = "txtRightPadding";
            this.txtRightPadding.Size = new System.Drawing.Size(26, 20);
            this.txtRightPadding.TabIndex = 14;
            this.txtRightPadding.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lbRightPadding
            // 
            this.lbRightPadding.Location = new System.Drawing.Point(21, 151);
            this.lbRightPadding.Name = "lbRightPadding";
            this.lbRightPadding.Size = new System.Drawing.Size(139, 16);
            this.lbRightPadding.TabIndex = 13;
            this.lbRightPadding.Text = "Space to the right of chart :";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 80);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(72, 16);
            this.label8.TabIndex = 7;
            this.label8.Text = "Scroll Range";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 16);
            this.label7.TabIndex = 1;
            this.label7.Text = "Screen Range";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(152, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 16);
            this.label3.TabIndex = 5;
            this.label3.Text = "&End Date:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Start Date:";
            // 
            // maxDateDisplay
            // 
            this.maxDateDisplay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.maxDateDisplay.Location = new System.Drawing.Point(152, 48);
            this.maxDateDisplay.Name = "maxDateDisplay";
            this.maxDateDisplay.Size = new System.Drawing.Size(112, 20);
            this.maxDateDisplay.TabIndex = 6;
            this.maxDateDisplay.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // minDateDisplay
            // 
            this.minDateDisplay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.minDateDisplay.Location = new System.Drawing.Point(24, 48);
            this.minDateDisplay.Name = "minDateDisplay";
            this.minDateDisplay.Size = new System.Drawing.Size(112, 20);
            this.minDateDisplay.TabIndex = 4;
            this.minDateDisplay.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(152, 102);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 16);
            this.label5.TabIndex = 11;
            this.label5.Text = "E&nd Date:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 102);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.TabIndex = 9;
            this.label4.Text = "S&tart Date:";
            // 
            // maxDateBoundary
            // 
            this.maxDateBoundary.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.maxDateBoundary.Location = new System.Drawing.Point(152, 118);
            this.maxDateBoundary.Name = "maxDateBoundary";
            this.maxDateBoundary.Size = new System.Drawing.Size(112, 20);
            this.maxDateBoundary.TabIndex = 12;
            this.maxDateBoundary.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // minDateBoundary
            // 
            this.minDateBoundary.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.minDateBoundary.Location = new System.Drawing.Point(24, 118);
            this.minDateBoundary.Name = "minDateBoundary";
            this.minDateBoundary.Size = new System.Drawing.Size(112, 20);
            this.minDateBoundary.TabIndex = 10;
            this.minDateBoundary.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabPageGrid
            // 
            this.tabPageGrid.Controls.Add(this.cmdGridDefaults);
            this.tabPageGrid.Controls.Add(this.lblMajWidth);
            this.tabPageGrid.Controls.Add(this.lblMinWidth);
            this.tabPageGrid.Controls.Add(this.lblMajStyle);
            this.tabPageGrid.Controls.Add(this.lblMinStyle);
            this.tabPageGrid.Controls.Add(this.lblMajColor);
            this.tabPageGrid.Controls.Add(this.chkShowMajorGridLines);
            this.tabPageGrid.Controls.Add(this.lblMinColor);
            this.tabPageGrid.Controls.Add(this.chkShowMinorGridLines);
            this.tabPageGrid.Controls.Add(this.colorBoxMinor);
            this.tabPageGrid.Controls.Add(this.widthBoxMajor);
            this.tabPageGrid.Controls.Add(this.widthBoxMinor);
            this.tabPageGrid.Controls.Add(this.dashBoxMajor);
            this.tabPageGrid.Controls.Add(this.dashBoxMinor);
            this.tabPageGrid.Controls.Add(this.colorBoxMajor);
            this.tabPageGrid.Location = new System.Drawing.Point(4, 22);
            this.tabPageGrid.Name = "tabPageGrid";
            this.tabPageGrid.Size = new System.Drawing.Size(352, 216);
            this.tabPageGrid.TabIndex = 1;
            this.tabPageGrid.Text = "Grid";
            this.tabPageGrid.Click += new System.EventHandler(this.tabPageGrid_Click);
            // 
            // cmdGridDefaults
            // 
            this.cmdGridDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdGridDefaults.Location = new System.Drawing.Point(264, 178);
            this.cmdGridDefaults.Name = "cmdGridDefaults";
            this.cmdGridDefaults.Size = new System.Drawing.Size(72, 24);
            this.cmdGridDefaults.TabIndex = 54;
            this.cmdGridDefaults.Text = "&Defaults";
            this.cmdGridDefaults.Click += new System.EventHandler(this.cmdGridDefaults_Click);
            // 
            // lblMajWidth
            // 
            this.lblMajWidth.Location = new System.Drawing.Point(200, 112);
            this.lblMajWidth.Name = "lblMajWidth";
            this.lblMajWidth.Size = new System.Drawing.Size(40, 16);
            this.lblMajWidth.TabIndex = 52;
            this.lblMajWidth.Text = "W&idth:";
            // 
            // lblMinWidth
            // 
            this.lblMinWidth.Location = new System.Drawing.Point(24, 112);
            this.lblMinWidth.Name = "lblMinWidth";
            this.lblMinWidth.Size = new System.Drawing.Size(40, 16);
            this.lblMinWidth.TabIndex = 45;
            this.lblMinWidth.Text = "&Width:";
            // 
            // lblMajStyle
            // 
            this.lblMajStyle.Location = new System.Drawing.Point(200, 80);
            this.lblMajStyle.Name = "lblMajStyle";
            this.lblMajStyle.Size = new System.Drawing.Size(40, 16);
            this.lblMajStyle.TabIndex = 50;
            this.lblMajStyle.Text = "S&tyle:";
            // 
            // lblMinStyle
            // 
            this.lblMinStyle.Location = new System.Drawing.Point(24, 80);
            this.lblMinStyle.Name = "lblMinStyle";
            this.lblMinStyle.Size = new System.Drawing.Size(40, 16);
            this.lblMinStyle.TabIndex = 43;
            this.lblMinStyle.Text = "&Style:";
            // 
            // lblMajColor
            // 
            this.lblMajColor.Location = new System.Drawing.Point(200, 48);
            this.lblMajColor.Name = "lblMajColor";
            this.lblMajColor.Size = new System.Drawing.Size(64, 16);
            this.lblMajColor.TabIndex = 48;
            this.lblMajColor.Text = "C&olour:";
            // 
            // chkShowMajorGridLines
            // 
            this.chkShowMajorGridLines.Location = new System.Drawing.Point(192, 16);
            this.chkShowMajorGridLines.Name = "chkShowMajorGridLines";
            this.chkShowMajorGridLines.Size = new System.Drawing.Size(136, 16);
            this.chkShowMajorGridLines.TabIndex = 47;
            this.chkShowMajorGridLines.Text = "Show ma&jor grid lines";
            this.chkShowMajorGridLines.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblMinColor
            // 
            this.lblMinColor.Location = new System.Drawing.Point(24, 48);
            this.lblMinColor.Name = "lblMinColor";
            this.lblMinColor.Size = new System.Drawing.Size(48, 16);
            this.lblMinColor.TabIndex = 41;
            this.lblMinColor.Text = "&Colour:";
            // 
            // chkShowMinorGridLines
            // 
            this.chkShowMinorGridLines.Location = new System.Drawing.Point(16, 16);
            this.chkShowMinorGridLines.Name = "chkShowMinorGridLines";
            this.chkShowMinorGridLines.Size = new System.Drawing.Size(160, 16);
            this.chkShowMinorGridLines.TabIndex = 40;
            this.chkShowMinorGridLines.Text = "Show &minor grid lines";
            this.chkShowMinorGridLines.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabPageHidden
            // 
            this.tabPageHidden.Controls.Add(this.cmdAdjDefaults);
            this.tabPageHidden.Controls.Add(this.chkHideHolidays);
            this.tabPageHidden.Controls.Add(this.label1);
            this.tabPageHidden.Controls.Add(this.txtMarketClose);
            this.tabPageHidden.Controls.Add(this.txtMarketOpen);
            this.tabPageHidden.Controls.Add(this.lblClose);
            this.tabPageHidden.Controls.Add(this.lblOpen);
            this.tabPageHidden.Controls.Add(this.chkHideAfterHours);
            this.tabPageHidden.Controls.Add(this.chkHideWeekends);
            this.tabPageHidden.Location = new System.Drawing.Point(4, 22);
            this.tabPageHidden.Name = "tabPageHidden";
            this.tabPageHidden.Size = new System.Drawing.Size(352, 216);
            this.tabPageHidden.TabIndex = 2;
            this.tabPageHidden.Text = "Hidden";
            // 
            // cmdAdjDefaults
            // 
            this.cmdAdjDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAdjDefaults.Location = new System.Drawing.Point(264, 178);
            this.cmdAdjDefaults.Name = "cmdAdjDefaults";
            this.cmdAdjDefaults.Size = new System.Drawing.Size(72, 24);
            this.cmdAdjDefaults.TabIndex = 28;
            this.cmdAdjDefaults.Text = "&Defaults";
            this.cmdAdjDefaults.Click += new System.EventHandler(this.cmdAdjDefaults_Click);
            // 
            // chkHideHolidays
            // 
            this.chkHideHolidays.Location = new System.Drawing.Point(16, 40);
            this.chkHideHolidays.Name = "chkHideHolidays";
            this.chkHideHolidays.Size = new System.Drawing.Size(128, 16);
            this.chkHideHolidays.TabIndex = 21;
            this.chkHideHolidays.Text = "Hide public &holidays";
            this.chkHideHolidays.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(48, 112);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(288, 32);
            this.label1.TabIndex = 27;
            this.label1.Text = "(Enter a number between 0 and 24 in both boxes. Closing time must be after openin" +
                "g time.)";
            // 
            // txtMarketClose
            // 
            this.txtMarketClose.Location = new System.Drawing.Point(272, 88);
            this.txtMarketClose.MaxLength = 2;
            this.txtMarketClose.Name = "txtMarketClose";
            this.txtMarketClose.Size = new System.Drawing.Size(40, 20);
            this.txtMarketClose.TabIndex = 26;
            this.txtMarketClose.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtMarketOpen
            // 
            this.txtMarketOpen.Location = new System.Drawing.Point(128, 88);
            this.txtMarketOpen.MaxLength = 2;
            this.txtMarketOpen.Name = "txtMarketOpen";
            this.txtMarketOpen.Size = new System.Drawing.Size(40, 20);
            this.txtMarketOpen.TabIndex = 24;
            this.txtMarketOpen.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblClose
            // 
            this.lblClose.Location = new System.Drawing.Point(192, 88);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(88, 24);
            this.lblClose.TabIndex = 25;
            this.lblClose.Text = "Market &Closes:";
            // 
            // lblOpen
            // 
            this.lblOpen.Location = new System.Drawing.Point(48, 88);
            this.lblOpen.Name = "lblOpen";
            this.lblOpen.Size = new System.Drawing.Size(80, 16);
            this.lblOpen.TabIndex = 23;
            this.lblOpen.Text = "Market &Opens:";
            // 
            // chkHideAfterHours
            // 
            this.chkHideAfterHours.Location = new System.Drawing.Point(16, 64);
            this.chkHideAfterHours.Name = "chkHideAfterHours";
            this.chkHideAfterHours.Size = new System.Drawing.Size(136, 16);
            this.chkHideAfterHours.TabIndex = 22;
            this.chkHideAfterHours.Text = "Hide &After-Hours";
            this.chkHideAfterHours.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkHideWeekends
            // 
            this.chkHideWeekends.Location = new System.Drawing.Point(16, 16);
            this.chkHideWeekends.Name = "chkHideWeekends";
            this.chkHideWeekends.Size = new System.Drawing.Size(144, 16);
            this.chkHideWeekends.TabIndex = 20;
            this.chkHideWeekends.Text = "Hide &Weekends";
            this.chkHideWeekends.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabPagePane
            // 
            this.tabPagePane.Controls.Add(this.chkShowScrollbar);
            this.tabPagePane.Controls.Add(this.label6);
            this.tabPagePane.Controls.Add(this.colorBoxBackground);
            this.tabPagePane.Location = new System.Drawing.Point(4, 22);
            this.tabPagePane.Name = "tabPagePane";
            this.tabPagePane.Size = new System.Drawing.Size(352, 216);
            this.tabPagePane.TabIndex = 3;
            this.tabPagePane.Text = "Time Axis";
            // 
            // chkShowScrollbar
            // 
            this.chkShowScrollbar.Location = new System.Drawing.Point(16, 80);
            this.chkShowScrollbar.Name = "chkShowScrollbar";
            this.chkShowScrollbar.Size = new System.Drawing.Size(112, 16);
            this.chkShowScrollbar.TabIndex = 62;
            this.chkShowScrollbar.Text = "Show &Scrollbar";
            this.chkShowScrollbar.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(104, 16);
            this.label6.TabIndex = 60;
            this.label6.Text = "&Background Color:";
            // 
            // tabPageTraining
            // 
            this.tabPageTraining.Controls.Add(this.label9);
            this.tabPageTraining.Controls.Add(this.ColorBxBG);
            this.tabPageTraining.Controls.Add(this.dateTraining);
            this.tabPageTraining.Controls.Add(this.label11);
            this.tabPageTraining.Controls.Add(this.chkTrainingMode);
            this.tabPageTraining.Location = new System.Drawing.Point(4, 22);
            this.tabPageTraining.Name = "tabPageTraining";
            this.tabPageTraining.Size = new System.Drawing.Size(352, 216);
            this.tabPageTraining.TabIndex = 4;
            this.tabPageTraining.Text = "Training";
            // 
            // dateTraining
            // 
            this.dateTraining.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTraining.Location = new System.Drawing.Point(16, 72);
            this.dateTraining.Name = "dateTraining";
            this.dateTraining.Size = new System.Drawing.Size(112, 20);
            this.dateTraining.TabIndex = 5;
            this.dateTraining.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(16, 56);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(120, 16);
            this.label11.TabIndex = 1;
            this.label11.Text = "Last Date Visible:";
            // 
            // chkTrainingMode
            // 
            this.chkTrainingMode.Location = new System.Drawing.Point(16, 24);
            this.chkTrainingMode.Name = "chkTrainingMode";
            this.chkTrainingMode.Size = new System.Drawing.Size(144, 16);
            this.chkTrainingMode.TabIndex = 0;
            this.chkTrainingMode.Text = "Use Training Mode";
            this.chkTrainingMode.CheckedChanged += new System.EventHandler(this.chkTrainingMode_CheckedChanged);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(136, 258);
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
            this.cmdCancel.Location = new System.Drawing.Point(216, 258);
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
            this.cmdApply.Location = new System.Drawing.Point(296, 258);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(72, 24);
            this.cmdApply.TabIndex = 92;
            this.cmdApply.Text = "&Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(16, 107);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(101, 13);
            this.label9.TabIndex = 7;
            this.label9.Text = "Background Colour:";
            // 
            // horzRule2
            // 
            this.horzRule2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule2.Location = new System.Drawing.Point(80, 88);
            this.horzRule2.Name = "horzRule2";
            this.horzRule2.Size = new System.Drawing.Size(256, 2);
            this.horzRule2.TabIndex = 8;
            this.horzRule2.Text = "horzRule2";
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(88, 18);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(248, 2);
            this.horzRule1.TabIndex = 2;
            this.horzRule1.Text = "horzRule1";
            // 
            // colorBoxMinor
            // 
            this.colorBoxMinor.Color = System.Drawing.SystemColors.WindowText;
            this.colorBoxMinor.Location = new System.Drawing.Point(64, 48);
            this.colorBoxMinor.Name = "colorBoxMinor";
            this.colorBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.colorBoxMinor.TabIndex = 42;
            this.colorBoxMinor.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // widthBoxMajor
            // 
            this.widthBoxMajor.Location = new System.Drawing.Point(240, 112);
            this.widthBoxMajor.Name = "widthBoxMajor";
            this.widthBoxMajor.Size = new System.Drawing.Size(96, 24);
            this.widthBoxMajor.TabIndex = 53;
            this.widthBoxMajor.Thickness = 1;
            this.widthBoxMajor.ThicknessChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // widthBoxMinor
            // 
            this.widthBoxMinor.Location = new System.Drawing.Point(64, 112);
            this.widthBoxMinor.Name = "widthBoxMinor";
            this.widthBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.widthBoxMinor.TabIndex = 46;
            this.widthBoxMinor.Thickness = 1;
            this.widthBoxMinor.ThicknessChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // dashBoxMajor
            // 
            this.dashBoxMajor.Dash = new BelbeNix.Controls.Dash();
            this.dashBoxMajor.LineWidth = 2;
            this.dashBoxMajor.Location = new System.Drawing.Point(240, 80);
            this.dashBoxMajor.Name = "dashBoxMajor";
            this.dashBoxMajor.Size = new System.Drawing.Size(96, 24);
            this.dashBoxMajor.TabIndex = 51;
            this.dashBoxMajor.DashStyleChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // dashBoxMinor
            // 
            this.dashBoxMinor.Dash = new BelbeNix.Controls.Dash();
            this.dashBoxMinor.LineWidth = 2;
            this.dashBoxMinor.Location = new System.Drawing.Point(64, 80);
            this.dashBoxMinor.Name = "dashBoxMinor";
            this.dashBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.dashBoxMinor.TabIndex = 44;
            this.dashBoxMinor.DashStyleChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // colorBoxMajor
            // 
            this.colorBoxMajor.Color = System.Drawing.SystemColors.WindowText;
            this.colorBoxMajor.Location = new System.Drawing.Point(240, 48);
            this.colorBoxMajor.Name = "colorBoxMajor";
            this.colorBoxMajor.Size = new System.Drawing.Size(96, 24);
            this.colorBoxMajor.TabIndex = 49;
            this.colorBoxMajor.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // colorBoxBackground
            // 
            this.colorBoxBackground.Color = System.Drawing.SystemColors.WindowText;
            this.colorBoxBackground.Location = new System.Drawing.Point(16, 32);
            this.colorBoxBackground.Name = "colorBoxBackground";
            this.colorBoxBackground.Size = new System.Drawing.Size(96, 24);
            this.colorBoxBackground.TabIndex = 61;
            this.colorBoxBackground.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // ColorBxBG
            // 
            this.ColorBxBG.Color = System.Drawing.SystemColors.WindowText;
            this.ColorBxBG.Location = new System.Drawing.Point(16, 123);
            this.ColorBxBG.Name = "ColorBxBG";
            this.ColorBxBG.Size = new System.Drawing.Size(112, 21);
            this.ColorBxBG.TabIndex = 6;
            this.ColorBxBG.ColorChanged += new System.EventHandler(this.ColorBxBG_ColorChanged);
            // 
            // TimeAxisProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(376, 287);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeAxisProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Time Axis Properties";
            this.tabControl.ResumeLayout(false);
            this.tabPageRange.ResumeLayout(false);
            this.tabPageRange.PerformLayout();
            this.tabPageGrid.ResumeLayout(false);
            this.tabPageHidden.ResumeLayout(false);
            this.tabPageHidden.PerformLayout();
            this.tabPagePane.ResumeLayout(false);
            this.tabPageTraining.ResumeLayout(false);
            this.tabPageTraining.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad, so the tab switch happens once the controls exist and just
            // before the form first appears.
            if (this.OpenTrainingTab)
            {
                tabControl.SelectedTab = tabPageTraining;
            }
        }

        public TimeAxis TimeAxis
        {
            get { return _timeAxis; }
            // Searches the chart's panes for a TimeAxisPane whose TimeAxis is this axis. If
            // several match, the last one wins; if none match, the pane stays null. A null value
            // throws on value.Chart.
            set 
            {
                _timeAxis = value;
                _timeAxisPane = null;
                foreach(Pane pane in _timeAxis.Chart.Panes)
                    if((pane is TimeAxisPane) && (pane.TimeAxis == _timeAxis))
                        _timeAxisPane = (TimeAxisPane)pane;
                UpdateUI();
            }
            
        }

        public TimeAxisPane TimeAxisPane
        {
            get { return _timeAxisPane; }
            // Works the other way round from the TimeAxis setter: the axis is taken from the pane.
            // A null pane therefore throws.
            set 
            { 
                _timeAxisPane = value;
                _timeAxis = _timeAxisPane.TimeAxis;
                UpdateUI();
            }
        }

        private void PropertyChanged()
        {
            // The only record that something was edited. OK applies changes only while Apply is
            // enabled.
            cmdApply.Enabled = true;
        }

        private void PropertyChanged(object sender, System.EventArgs e)
        {
            PropertyChanged();
        }

        /// <summary>
        /// Copies the axis, pane and chart state into the controls. Many of these assignments raise
        /// change events that call PropertyChanged, so Apply is turned off again at the end.
        /// </summary>
        private void UpdateUI()
        {
            // Range Mode
            minDateDisplay.Value = _timeAxis.StartTime;
            maxDateDisplay.Value = _timeAxis.EndTime;
            minDateBoundary.Value = _timeAxis.StartTimeBoundary;
            maxDateBoundary.Value = _timeAxis.EndTimeBoundary;
            txtRightPadding.Text = _timeAxis.RightPadding.ToString();
            // Clearing a Reapply box that was checked fires its handler, which reloads the text
            // from the axis value. After these lines all three padding controls are enabled.
            chkRightPaddingUseDefault.Checked = false;
            chkRightPaddingSetDefault.Checked = false;
            lbRightPadding.Enabled = chkRightPaddingSetDefault.Enabled = txtRightPadding.Enabled = !chkRightPaddingUseDefault.Checked;
            txtMinSpan.Text = _timeAxis.MinSpan.ToString();
            chkMinSpanUseDefault.Checked = false;
            chkMinSpanSetDefault.Checked = false;
            lbMinSpan.Enabled = chkMinSpanSetDefault.Enabled = txtMinSpan.Enabled = !chkMinSpanUseDefault.Checked;
            // Formats are set after the values. Each picker's display format depends on the axis
            // period, not on the value.
            SetPickerFormat(minDateDisplay);
            SetPickerFormat(maxDateDisplay);
            SetPickerFormat(minDateBoundary);
            SetPickerFormat(maxDateBoundary);

            // Hidden Mode

            chkHideHolidays.Checked = !_timeAxis.ShowHolidays;
            chkHideWeekends.Checked = !_timeAxis.ShowWeekends;
            chkHideAfterHours.Checked = !_timeAxis.ShowAfterHours;
            txtMarketOpen.Text = _timeAxis.MarketOpenHour.ToString();
            txtMarketClose.Text = _timeAxis.MarketCloseHour.ToString();

            colorBoxMinor.Color = _timeAxis.MinorGridPen.Color;
            colorBoxMajor.Color = _timeAxis.MajorGridPen.Color;
            chkShowMajorGridLines.Checked = _timeAxis.ShowMajorGridLines;
            chkShowMinorGridLines.Checked = _timeAxis.ShowMinorGridLines;
            dashBoxMinor.Dash = new Dash(_timeAxis.MinorGridPen.DashStyle, _timeAxis.MinorGridPen.DashPattern);
            dashBoxMajor.Dash = new Dash(_timeAxis.MajorGridPen.DashStyle, _timeAxis.MajorGridPen.DashPattern);
            // The pen width is truncated to an int, so a width of 1.5 shows as 1 and comes back as
            // 1.0 on Apply.
            widthBoxMajor.Thickness = (int)_timeAxis.MajorGridPen.Width;
            widthBoxMinor.Thickness = (int)_timeAxis.MinorGridPen.Width;

            // The pane tab is removed or re-added each time, depending on whether a pane was
            // found. The Contains checks keep it from being added twice. Add puts it at the end,
            // after the Training tab.
            if(_timeAxisPane == null)
            {
                if(tabControl.TabPages.Contains(tabPagePane))
                    tabControl.TabPages.Remove(tabPagePane);
            }
            else
            {
                if(!tabControl.TabPages.Contains(tabPagePane))
                    tabControl.TabPages.Add(tabPagePane);
                colorBoxBackground.Color = _timeAxisPane.BackColor;
                chkShowScrollbar.Checked = _timeAxisPane.ScrollBarVisible;
            }

            chkTrainingMode.Checked = _timeAxis.Chart.TrainingMode;
            DateTime date = _timeAxis.Chart.TrainingDate;
            // The chart uses DateTime.MaxValue for "no training date". The picker then shows the
            // chart's default training date instead, and is disabled unless training mode is on.
            if(date == DateTime.MaxValue)
                date = _timeAxis.Chart.DefaultTrainingDate();
            dateTraining.Value = date;
            dateTraining.Enabled = chkTrainingMode.Checked;
            SetPickerFormat(dateTraining);

            // Show the saved training settings, since they are otherwise lost
            // when the user clicks Cancel.
            TrainingModeSettings trainSettings = (TrainingModeSettings)BelbeNix.Common.Utils.getSettings(BCSettings.trainingmode);
            // The colour is rebuilt from the three saved components, so it is always fully opaque.
            ColorBxBG.Color = Color.FromArgb(trainSettings.BG_R, trainSettings.BG_G, trainSettings.BG_B);

            // This must stay last, because the assignments above may have enabled Apply through
            // their change events.
            cmdApply.Enabled = false;

        }

        
        /// <summary>
        /// Each check runs in order, and the first failure returns the result of Message.PropError.
        /// Empty or non-numeric text makes int.Parse throw, which the catch blocks turn into a
        /// message. Padding below 1 is rejected, and minimum span below 0 is rejected.
        /// </summary>
        private bool ValidateForm()
        {
            if (minDateBoundary.Value   >= maxDateBoundary.Value ||
                minDateDisplay.Value    >= maxDateDisplay.Value)
            {
                return Message.PropError("Date ranges must have their end dates after their start dates.");
            }
            try
            {
                if (int.Parse(txtRightPadding.Text) < 1)
                {
                    return Message.PropError("Please enter a number larger than 1 of padding.");
                }
            }
            catch (Exception)
            {
                return Message.PropError("Please enter a valid number of padding.");
            }
            try
            {
                if (int.Parse(txtMinSpan.Text) < 0)
                {
                    return Message.PropError("Please enter 0, or a positive number of minimum bars.");
                }
            }
            catch (Exception)
            {
                return Message.PropError("Please enter a valid number of minimum bars.");
            }
            try
            {
                int open = int.Parse(txtMarketOpen.Text);
                int close = int.Parse(txtMarketClose.Text);
                // For example, open 10 and close 16 passes, while 16 and 10 fails. Because open
                // must be at least 0 and below close, and close is at most 24, open is at most 23.
                // A negative close always fails the open >= close test.
                if (open >= close || open<0 || close>24)
                {
                    return Message.PropError("Market open must be before market close.\nHours must be between 0 and 24.");
                }
            }
            catch (Exception)
            {
                return Message.PropError("Market opening & closing hours must contain a number between 0 and 24.");
            }
            return true;
        }

        /// <summary>
        /// Parses the text boxes again without a catch, so it must only run after ValidateForm has
        /// passed. Every value is sent, whether or not it changed.
        /// </summary>
        private void ApplyChanges()
        {
            TimeAxisPropCommand          timeAxisCommand = new TimeAxisPropCommand();
            timeAxisCommand.TimeAxis                     = _timeAxis;

            timeAxisCommand.StartTime                    = minDateDisplay.Value;
            timeAxisCommand.EndTime                      = maxDateDisplay.Value;
            timeAxisCommand.StartTimeBoundary            = minDateBoundary.Value;
            timeAxisCommand.EndTimeBoundary              = maxDateBoundary.Value;
            timeAxisCommand.RightPadding                 = int.Parse(txtRightPadding.Text);
            // Set when the user chose either to reapply the stored default or to save this value
            // as the new default.
            timeAxisCommand.UseDefaultRightPadding       = chkRightPaddingUseDefault.Checked || chkRightPaddingSetDefault.Checked;
            timeAxisCommand.MinSpan                      = int.Parse(txtMinSpan.Text);
            timeAxisCommand.UseDefaultMinSpan            = chkMinSpanUseDefault.Checked || chkMinSpanSetDefault.Checked;
            timeAxisCommand.ShowHolidays                 = !chkHideHolidays.Checked;
            timeAxisCommand.ShowWeekends                 = !chkHideWeekends.Checked;
            timeAxisCommand.ShowAfterHours               = !chkHideAfterHours.Checked;
            timeAxisCommand.MarketOpenHour               = int.Parse(txtMarketOpen.Text);
            timeAxisCommand.MarketCloseHour              = int.Parse(txtMarketClose.Text);
            timeAxisCommand.ShowMajorGridLines           = chkShowMajorGridLines.Checked;
            timeAxisCommand.ShowMinorGridLines           = chkShowMinorGridLines.Checked;


            // New pens are built from the control values rather than by editing the axis's own
            // pens. The axis changes only when the command runs.
            timeAxisCommand.MinorGridPen                 = new PenInfo(colorBoxMinor.Color);
            timeAxisCommand.MinorGridPen.Width           = (float)widthBoxMinor.Thickness;
            timeAxisCommand.MinorGridPen.DashStyle       = dashBoxMinor.Dash.DashStyle;
            timeAxisCommand.MinorGridPen.DashPattern     = dashBoxMinor.Dash.DashPattern;

            timeAxisCommand.MajorGridPen                 = new PenInfo(colorBoxMajor.Color);
            timeAxisCommand.MajorGridPen.Width           = (float)widthBoxMajor.Thickness;
            timeAxisCommand.MajorGridPen.DashStyle       = dashBoxMajor.Dash.DashStyle;
            timeAxisCommand.MajorGridPen.DashPattern     = dashBoxMajor.Dash.DashPattern;

            if(_timeAxisPane != null)
            {
                timeAxisCommand.TimeAxisPane             = _timeAxisPane;
                timeAxisCommand.BackColor                = colorBoxBackground.Color;
                timeAxisCommand.ScrollBarVisible         = chkShowScrollbar.Checked;
            }
            
            // Training off maps to DateTime.MaxValue, the same "no date" value UpdateUI reads. If
            // training is off and the chart already holds MaxValue, no training command is built.
            DateTime date                                = chkTrainingMode.Checked ? dateTraining.Value : DateTime.MaxValue;
            if(date != _timeAxis.Chart.TrainingDate)
            {
                TrainingModeCommand newTrainingCommand   = new TrainingModeCommand();
                newTrainingCommand.Chart                 = _timeAxis.Chart;
                newTrainingCommand.TrainingDate          = date;
                // The axis and training commands run as one CompoundCommand, which carries the
                // axis command's name.
                CompoundCommand cp                       = new CompoundCommand();
                cp.Add(timeAxisCommand);
                cp.Add(newTrainingCommand);
                cp.Name                                  = timeAxisCommand.Name;

                _timeAxis.Chart.Run(cp);
            }
            else
                _timeAxis.Chart.Run(timeAxisCommand);

            // Set these properties as the defaults
            if(chkRightPaddingSetDefault.Checked)
            {
                Preferences.SpaceToRight = int.Parse(txtRightPadding.Text);
                if (DefaultSpaceToRightChanged != null)
                    DefaultSpaceToRightChanged(null, null);
              
            }
            if(chkMinSpanSetDefault.Checked)
            {
                Preferences.MinSpan = int.Parse(txtMinSpan.Text);
            }
            cmdApply.Enabled = false;
        }

        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            // With nothing changed, OK just closes. Invalid input shows a message and keeps the
            // dialog open.
            if (cmdApply.Enabled)
            {
                if (!ValidateForm())
                    return;
                ApplyChanges();
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cmdApply_Click(object sender, System.EventArgs e)
        {
            if (ValidateForm())
                ApplyChanges();
        }

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without applying. Values applied earlier through Apply, and the training
            // colour saved by its handler, remain.
            this.Close();
        }

        private void tabPageGrid_Click(object sender, System.EventArgs e)
        {}

        private void cmdGridDefaults_Click(object sender, System.EventArgs e)
        {
            // Only the controls are reset here. The axis keeps its grid settings until Apply or OK
            // runs ApplyChanges. The minor lines get a 3-on, 3-off dash pattern.
            chkShowMajorGridLines.Checked = true;
            chkShowMinorGridLines.Checked = true;
            colorBoxMajor.Color = Color.LightGray;
            colorBoxMinor.Color = Color.LightGray;
            widthBoxMajor.Thickness = 0;
            widthBoxMinor.Thickness = 0;
            dashBoxMajor.Dash = new Dash(System.Drawing.Drawing2D.DashStyle.Solid);
            dashBoxMinor.Dash = new Dash(new float[] { 3, 3 });
            PropertyChanged();
        }

        private void cmdAdjDefaults_Click(object sender, System.EventArgs e)
        {
            // Weekends and after-hours are hidden, holidays are shown, and trading runs 10 to 16.
            // These hours pass ValidateForm's check.
            chkHideWeekends.Checked = true;
            chkHideAfterHours.Checked = true;
            chkHideHolidays.Checked = false;
            txtMarketOpen.Text = "10";
            txtMarketClose.Text = "16";
            PropertyChanged();
        }

        private void chkTrainingMode_CheckedChanged(object sender, System.EventArgs e)
        {
            // The date picker is editable only while training mode is checked. Turning the mode
            // off makes ApplyChanges send DateTime.MaxValue.
            dateTraining.Enabled = chkTrainingMode.Checked;
            PropertyChanged();
        }

        private void SetPickerFormat(DateTimePicker picker)
        {
            // A period whose integer value is at least 86400 gets the short date format. Shorter
            // periods use the custom pattern that PeriodInfo.DatePickerFormat returns for the
            // period.
            if((int)_timeAxis.Period >= 86400)
                picker.Format = DateTimePickerFormat.Short;
            else
            {
                picker.Format = DateTimePickerFormat.Custom;
                picker.CustomFormat = PeriodInfo.DatePickerFormat(_timeAxis.Period);
            }
        }

        private void chkRightPaddingUseDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            PropertyChanged();
            // While Reapply is checked, the text box holds the stored Preferences value and cannot
            // be edited. Unchecking it restores the axis's current padding. ApplyChanges still
            // parses whichever text is shown.
            lbRightPadding.Enabled = chkRightPaddingSetDefault.Enabled = txtRightPadding.Enabled = !chkRightPaddingUseDefault.Checked;
            if(chkRightPaddingUseDefault.Checked)
                txtRightPadding.Text = Preferences.SpaceToRight.ToString();
            else 
                txtRightPadding.Text = _timeAxis.RightPadding.ToString();
        }

        private void chkMinSpanUseDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            PropertyChanged();
            // Mirrors the right-padding handler. Checked shows Preferences.MinSpan and locks the
            // box; unchecked restores the axis's MinSpan.
            lbMinSpan.Enabled = chkMinSpanSetDefault.Enabled = txtMinSpan.Enabled = !chkMinSpanUseDefault.Checked;
            if(chkMinSpanUseDefault.Checked)
                txtMinSpan.Text = Preferences.MinSpan.ToString();
            else 
                txtMinSpan.Text = _timeAxis.MinSpan.ToString();
        }

        // Save the training background colour at once, since it is otherwise lost
        // when the user clicks Cancel.
        private void ColorBxBG_ColorChanged(object sender, EventArgs e)
        {
            // Only the red, green and blue components are stored, so any alpha is dropped. The
            // shared trainingModeSettings object is written back at once through setSettings.
            Settings.trainingModeSettings.BG_R = ColorBxBG.Color.R; 
            Settings.trainingModeSettings.BG_G = ColorBxBG.Color.G; 
            Settings.trainingModeSettings.BG_B = ColorBxBG.Color.B;
            BelbeNix.Common.Utils.setSettings(BCSettings.trainingmode);

            PropertyChanged();
        }
    }
}
