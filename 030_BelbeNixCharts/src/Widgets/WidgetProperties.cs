/*
 * Edits one chart widget through a tabbed dialog. Assigning Widget runs UpdateUI, which drops the
 * tabs the widget's type and interfaces don't use, builds a parameter panel of date pickers and
 * value boxes for its virtual points, moves shared controls off a hidden tab onto that panel and
 * loads every value. Each edit calls PropertyChanged, which enables Apply; OK and Apply run
 * ValidateForm and then ApplyChanges, which writes the values back, redraws the pane and raises
 * WidgetPropChanged. The controls list holds, for each point, a picker and then a value box, and
 * AlwaysSnap, ValidateForm, ApplyChanges and SnapValues all walk it by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Charts;
using BelbeNix.Data;

using FontInfo = BelbeNix.Utils.FontInfo;
using PenInfo = BelbeNix.Utils.PenInfo;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Dialog box for user editing of a widget's properties.
	/// </summary>
	public class WidgetProperties : System.Windows.Forms.Form
	{
		/// <summary>
		/// Running counter appended to labelPrefix in AddControls, so generated labels are named
		/// Label0, Label1, Label2 and so on across every rebuild of the panel.
		/// </summary>
		private int labelPos;
		/// <summary>
		/// Running TabIndex handed to each control placed by AddControls, so tab order follows the
		/// order the controls were added.
		/// </summary>
		private int tabIndex;
		/// <summary>
		/// Set by any edit to the level list or by choosing a template. ApplyChanges writes the
		/// levels back only while this is true, and UpdateUI clears it after loading because
		/// selecting a template during loading also sets it.
		/// </summary>
		private bool _levelsChanged;
		/// <summary>
		/// Re-entry guard shared by txtLevel_TextChanged and UpdateLevels: while it is true,
		/// UpdateLevels leaves txtLevel's text alone, so the text being typed is not overwritten by
		/// the value just parsed from it.
		/// </summary>
		private bool _suppress;
		/// <summary>
		/// Template name to level collection for the widget's level category, loaded in UpdateUI
		/// and reloaded after the manager dialog; SelectCustom can add an entry named Custom.
		/// </summary>
		private LevelTemplates _templates;
		/// <summary>
		/// Font held by the dialog for note text or labels. It is replaced by the WidgetFont setter
		/// and the font dialogs, read back through WidgetFont, and disposed in Dispose.
		/// </summary>
		private System.Drawing.Font curFont;
		/// <summary>
		/// Set by txtText_KeyDown when Ctrl+A is handled and cleared by the next KeyPress, which it
		/// marks handled.
		/// </summary>
		private bool handlePress;
		private Widget widget;
		/// <summary>
		/// Parameter controls in the order AddControls placed them. Code elsewhere finds a point's
		/// picker and value box by position in this list, so the order of AddControls calls
		/// matters.
		/// </summary>
		private IList controls;
		/// <summary>
		/// The date picker most recently changed on a horizontal ruler. HorzRulerBars_TextChanged
		/// uses it to decide which end to move when a bar count is typed.
		/// </summary>
		private object _lastDateControlChanged;
		/// <summary>
		/// True while code sets the ruler's pickers or bar count, so that DateParam_ValueChanged
		/// does not recompute the bar count from a half-updated pair of dates.
		/// </summary>
		private bool _suppressDateEdit;
		/// <summary>
		/// Raised once at the end of ApplyChanges, with the widget as sender and the
		/// WidgetPropChange action.
		/// </summary>
		public ChartObjectChangedEventHandler WidgetPropChanged;

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.TabPage tabStyle;
		private System.Windows.Forms.CheckBox chkExtendBackward;
		private System.Windows.Forms.CheckBox chkExtendForward;
		private System.Windows.Forms.TabPage tabText;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.TextBox txtText;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.Button cmdEditFont;
		private System.Windows.Forms.CheckBox chkMinimiseNote;
		private System.Windows.Forms.TabPage tabMain;
		private System.Windows.Forms.Button cmdApply;
		private ColorBox colorBox;
		private DashStyleBox dashStyleBox;
		private ThicknessBox thicknessBox;
		private System.Windows.Forms.TabPage tabTextBorder;
		private ColorBox colorTextBorder;
		private System.Windows.Forms.Label label6;
		private ColorBox colorText;
		private System.Windows.Forms.Label label7;
		private ColorBox colorTextBackground;
		private System.Windows.Forms.CheckBox chkTextBorder;
		private System.Windows.Forms.CheckBox chkTextBackground;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblThickness;
		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Label lblSwingTrendLabelSet;
		private System.Windows.Forms.ComboBox cmbIcon;
		private System.Windows.Forms.ComboBox cmbSize;
		private System.Windows.Forms.ComboBox cmbSwingTrendLabelSet;
		private System.Windows.Forms.TabPage tabDummy1;
		private System.Windows.Forms.TextBox txtSetting1;
		private System.Windows.Forms.ComboBox cmbTirone;
		private System.Windows.Forms.TextBox txtSetting2;
		private System.Windows.Forms.TabPage tabLevels;
		private System.Windows.Forms.Label lblLevels;
		private System.Windows.Forms.Label lblLevel;
		private System.Windows.Forms.Label lblLevColor;
		private ColorBox colorLevel;
		private System.Windows.Forms.TextBox txtLevel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cmdAddLevel;
		private System.Windows.Forms.Button cmdRemoveLevel;
		private ThicknessBox thicknessLevel;
		private DashStyleBox styleLevel;
		private HorzRule horzRule2;
		private System.Windows.Forms.Label lblLevelTemplate;
		private System.Windows.Forms.ComboBox cmbLevelTemplate;
		private System.Windows.Forms.Button cmdLevelSave;
		private System.Windows.Forms.Button cmdLevelSaveAs;
		private CheckedListBoxEx lstLevels;
		private System.Windows.Forms.TabPage tabScale;
		private System.Windows.Forms.Button cmdLevelManager;
		private System.Windows.Forms.ComboBox cmbSpiralDirection;
		private System.Windows.Forms.CheckBox chkSetting1;
		private System.Windows.Forms.TrackBar trkTransparency;
		private System.Windows.Forms.Label lblTransparency;
		private System.Windows.Forms.Label lblTransparent;
		private System.Windows.Forms.Label lblOpaque;
		private System.Windows.Forms.CheckBox chkMultiPane;
		private System.Windows.Forms.CheckBox chkStyle1;
		private System.Windows.Forms.CheckBox chkStyle2;
		private System.Windows.Forms.ListBox lstPens;
		private System.Windows.Forms.Button cmdLevelNew;
		private System.Windows.Forms.Label lblLevPercent;
		private System.Windows.Forms.Panel panelTickType;
		private System.Windows.Forms.RadioButton radioBars;
		private System.Windows.Forms.RadioButton radioCalendar;
		private System.Windows.Forms.TextBox txtAngle;
		private System.Windows.Forms.ListBox lstAngles;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panelAngle;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button cmbDefaults;
		private System.Windows.Forms.LinkLabel linkSnap;
		private System.Windows.Forms.CheckBox chkAlwaysSnap;
		private System.Windows.Forms.ComboBox cmbAxisRatio;
		private System.Windows.Forms.Panel panelPointsPercent;
		private System.Windows.Forms.TextBox txtPointsPercent;
		private System.Windows.Forms.ComboBox cmbPointsPercent;
		private System.Windows.Forms.Label label5;
		private HorzRule horzRule1;
		private System.Windows.Forms.CheckBox chkSecuritySpecific;
		private System.Windows.Forms.Label label8;
		private BelbeNix.Controls.HorzRule horzRule3;
		private System.Windows.Forms.CheckBox chkAdjustToNewScale;
		private System.Windows.Forms.ListBox lstScales;
		private System.Windows.Forms.Label lblScales;
		private System.Windows.Forms.Panel panelScale;
		private System.Windows.Forms.ComboBox cmbCountBack;
		private System.Windows.Forms.Panel panelLabels;
		private System.Windows.Forms.Button cmdLabelFont;
		private System.Windows.Forms.CheckBox chkShowLabels;
		private System.Windows.Forms.Panel parameterPanel;
        private CheckBox chkAnchorToDate;
        private ComboBox LabelAlignmentComboBox;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Mirrors the generated Include Start Bar check box; ApplyChanges copies it to the widget
        /// only for a HorzRulerWidget.
        /// </summary>
        bool IncludeStartBar;

		/// <summary>
		/// y restarts here on each rebuild of the parameter panel.
		/// </summary>
		private int startY = 24;
		private int y = 24;	// current y position for control - incremented by dy after each control is added
		/// <summary>
		/// Vertical step between parameter rows; with startY 24 the third control sits at 24 + 2 *
		/// 32 = 88.
		/// </summary>
		private int dy = 32;

		private int x1 = -1;	// x pos for labels
		private int x2 = -1;	// x pos for widgets
		/// <summary>
		/// Gap between the label column and the control column.
		/// </summary>
		private int dx = 3;

		/// <summary>
		/// Labels sit this many pixels below their control. PopulateParameterPanel and
		/// AdjustControlPosition also use the offset as the test that pairs a label with its
		/// control.
		/// </summary>
		private int diffOfLebelTextbox = 2;

		/// <summary>
		/// Only labels named with this prefix were generated by AddControls, so rebuilding the
		/// panel removes them and their controls but leaves the designer's controls in place.
		/// </summary>
		private string labelPrefix = "Label";

		/// <summary>
		/// Shared by every generated label; AddControls only widens it, and AdjustControlPosition
		/// later applies the final width to all of them.
		/// </summary>
		private Size labelSize = Size.Empty;
		private Size controlSize = Size.Empty;

		/// <summary>
		/// Filled by CollectCurrentSettings and handed to the defaults dialog;
		/// ReplaceCurrentSettings reads the chosen values back from it.
		/// </summary>
		private DefaultList _defaults = new DefaultList();

		public WidgetProperties()
		{
			InitializeComponent();

			// Icon and theme are applied after the designer layout so they override its settings.
			Icon = Preferences.AppIcon;
			Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Besides the designer components, disposes the last font held in curFont.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if(curFont != null)
				{
					curFont.Dispose();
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
			this.components = new System.ComponentModel.Container();
            BelbeNix.Controls.Dash dash1 = new BelbeNix.Controls.Dash();
            BelbeNix.Controls.Dash dash2 = new BelbeNix.Controls.Dash();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabText = new System.Windows.Forms.TabPage();
            this.chkAnchorToDate = new System.Windows.Forms.CheckBox();
            this.colorText = new BelbeNix.Controls.ColorBox();
            this.label7 = new System.Windows.Forms.Label();
            this.chkMinimiseNote = new System.Windows.Forms.CheckBox();
            this.cmdEditFont = new System.Windows.Forms.Button();
            this.txtText = new System.Windows.Forms.TextBox();
            this.lblText = new System.Windows.Forms.Label();
            this.tabMain = new System.Windows.Forms.TabPage();
            this.parameterPanel = new System.Windows.Forms.Panel();
            this.linkSnap = new System.Windows.Forms.LinkLabel();
            this.chkAlwaysSnap = new System.Windows.Forms.CheckBox();
            this.tabStyle = new System.Windows.Forms.TabPage();
            this.panelLabels = new System.Windows.Forms.Panel();
            this.cmdLabelFont = new System.Windows.Forms.Button();
            this.chkShowLabels = new System.Windows.Forms.CheckBox();
            this.chkStyle2 = new System.Windows.Forms.CheckBox();
            this.chkStyle1 = new System.Windows.Forms.CheckBox();
            this.chkMultiPane = new System.Windows.Forms.CheckBox();
            this.lblOpaque = new System.Windows.Forms.Label();
            this.lblTransparent = new System.Windows.Forms.Label();
            this.lblTransparency = new System.Windows.Forms.Label();
            this.trkTransparency = new System.Windows.Forms.TrackBar();
            this.cmbSize = new System.Windows.Forms.ComboBox();
            this.cmbSwingTrendLabelSet = new System.Windows.Forms.ComboBox();
            this.cmbIcon = new System.Windows.Forms.ComboBox();
            this.chkExtendForward = new System.Windows.Forms.CheckBox();
            this.chkExtendBackward = new System.Windows.Forms.CheckBox();
            this.thicknessBox = new BelbeNix.Controls.ThicknessBox();
            this.dashStyleBox = new BelbeNix.Controls.DashStyleBox();
            this.colorBox = new BelbeNix.Controls.ColorBox();
            this.lstPens = new System.Windows.Forms.ListBox();
            this.lblThickness = new System.Windows.Forms.Label();
            this.lblStyle = new System.Windows.Forms.Label();
            this.lblColor = new System.Windows.Forms.Label();
            this.lblSwingTrendLabelSet = new System.Windows.Forms.Label();
            this.tabTextBorder = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.chkTextBackground = new System.Windows.Forms.CheckBox();
            this.chkTextBorder = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.colorTextBackground = new BelbeNix.Controls.ColorBox();
            this.colorTextBorder = new BelbeNix.Controls.ColorBox();
            this.tabScale = new System.Windows.Forms.TabPage();
            this.panelScale = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.horzRule3 = new BelbeNix.Controls.HorzRule();
            this.chkAdjustToNewScale = new System.Windows.Forms.CheckBox();
            this.lstScales = new System.Windows.Forms.ListBox();
            this.lblScales = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.chkSecuritySpecific = new System.Windows.Forms.CheckBox();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.tabLevels = new System.Windows.Forms.TabPage();
            this.cmdLevelNew = new System.Windows.Forms.Button();
            this.lblLevPercent = new System.Windows.Forms.Label();
            this.cmdLevelManager = new System.Windows.Forms.Button();
            this.cmdLevelSaveAs = new System.Windows.Forms.Button();
            this.cmdLevelSave = new System.Windows.Forms.Button();
            this.cmbLevelTemplate = new System.Windows.Forms.ComboBox();
            this.lblLevelTemplate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdRemoveLevel = new System.Windows.Forms.Button();
            this.cmdAddLevel = new System.Windows.Forms.Button();
            this.txtLevel = new System.Windows.Forms.TextBox();
            this.lblLevColor = new System.Windows.Forms.Label();
            this.lblLevel = new System.Windows.Forms.Label();
            this.lblLevels = new System.Windows.Forms.Label();
            this.lstLevels = new BelbeNix.Controls.CheckedListBoxEx();
            this.horzRule2 = new BelbeNix.Controls.HorzRule();
            this.thicknessLevel = new BelbeNix.Controls.ThicknessBox();
            this.styleLevel = new BelbeNix.Controls.DashStyleBox();
            this.colorLevel = new BelbeNix.Controls.ColorBox();
            this.tabDummy1 = new System.Windows.Forms.TabPage();
            this.cmbCountBack = new System.Windows.Forms.ComboBox();
            this.panelPointsPercent = new System.Windows.Forms.Panel();
            this.cmbPointsPercent = new System.Windows.Forms.ComboBox();
            this.txtPointsPercent = new System.Windows.Forms.TextBox();
            this.panelAngle = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.lstAngles = new System.Windows.Forms.ListBox();
            this.txtAngle = new System.Windows.Forms.TextBox();
            this.panelTickType = new System.Windows.Forms.Panel();
            this.radioCalendar = new System.Windows.Forms.RadioButton();
            this.radioBars = new System.Windows.Forms.RadioButton();
            this.cmbAxisRatio = new System.Windows.Forms.ComboBox();
            this.chkSetting1 = new System.Windows.Forms.CheckBox();
            this.cmbSpiralDirection = new System.Windows.Forms.ComboBox();
            this.txtSetting2 = new System.Windows.Forms.TextBox();
            this.txtSetting1 = new System.Windows.Forms.TextBox();
            this.cmbTirone = new System.Windows.Forms.ComboBox();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.cmdApply = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cmbDefaults = new System.Windows.Forms.Button();
            this.LabelAlignmentComboBox = new System.Windows.Forms.ComboBox();
            this.tabControl.SuspendLayout();
            this.tabText.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.parameterPanel.SuspendLayout();
            this.tabStyle.SuspendLayout();
            this.panelLabels.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).BeginInit();
            this.tabTextBorder.SuspendLayout();
            this.tabScale.SuspendLayout();
            this.panelScale.SuspendLayout();
            this.tabLevels.SuspendLayout();
            this.tabDummy1.SuspendLayout();
            this.panelPointsPercent.SuspendLayout();
            this.panelAngle.SuspendLayout();
            this.panelTickType.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabText);
            this.tabControl.Controls.Add(this.tabMain);
            this.tabControl.Controls.Add(this.tabStyle);
            this.tabControl.Controls.Add(this.tabTextBorder);
            this.tabControl.Controls.Add(this.tabScale);
            this.tabControl.Controls.Add(this.tabLevels);
            this.tabControl.Controls.Add(this.tabDummy1);
            this.tabControl.Location = new System.Drawing.Point(13, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(621, 378);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_TabIndexChanged);
            // 
            // tabText
            // 
            this.tabText.Controls.Add(this.chkAnchorToDate);
            this.tabText.Controls.Add(this.colorText);
            this.tabText.Controls.Add(this.label7);
            this.tabText.Controls.Add(this.chkMinimiseNote);
            this.tabText.Controls.Add(this.cmdEditFont);
            this.tabText.Controls.Add(this.txtText);
            this.tabText.Controls.Add(this.lblText);
            this.tabText.Location = new System.Drawing.Point(4, 29);
            this.tabText.Name = "tabText";
            this.tabText.Size = new System.Drawing.Size(613, 345);
            this.tabText.TabIndex = 1;
            this.tabText.Text = "Text";
            // 
            // chkAnchorToDate
            // 
            this.chkAnchorToDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAnchorToDate.Checked = true;
            this.chkAnchorToDate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAnchorToDate.Location = new System.Drawing.Point(26, 297);
            this.chkAnchorToDate.Name = "chkAnchorToDate";
            this.chkAnchorToDate.Size = new System.Drawing.Size(166, 23);
            this.chkAnchorToDate.TabIndex = 17;
            this.chkAnchorToDate.Text = "Anchor to date";
            this.toolTip.SetToolTip(this.chkAnchorToDate, "Reduce note to a small icon.");
            this.chkAnchorToDate.CheckedChanged += new System.EventHandler(this.chkAnchorToDate_CheckedChanged);
            // 
            // colorText
            // 
            this.colorText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.colorText.Color = System.Drawing.Color.White;
            this.colorText.Location = new System.Drawing.Point(26, 216);
            this.colorText.Name = "colorText";
            this.colorText.Size = new System.Drawing.Size(166, 35);
            this.colorText.TabIndex = 16;
            this.colorText.ColorChanged += new System.EventHandler(this.colorText_ColorChanged);
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label7.Location = new System.Drawing.Point(26, 193);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(128, 23);
            this.label7.TabIndex = 15;
            this.label7.Text = "Text Colour:";
            // 
            // chkMinimiseNote
            // 
            this.chkMinimiseNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkMinimiseNote.Location = new System.Drawing.Point(26, 259);
            this.chkMinimiseNote.Name = "chkMinimiseNote";
            this.chkMinimiseNote.Size = new System.Drawing.Size(153, 23);
            this.chkMinimiseNote.TabIndex = 3;
            this.chkMinimiseNote.Text = "&Minimise Note";
            this.toolTip.SetToolTip(this.chkMinimiseNote, "Reduce note to a small icon.");
            this.chkMinimiseNote.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            this.chkMinimiseNote.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmdEditFont
            // 
            this.cmdEditFont.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEditFont.Location = new System.Drawing.Point(418, 212);
            this.cmdEditFont.Name = "cmdEditFont";
            this.cmdEditFont.Size = new System.Drawing.Size(154, 35);
            this.cmdEditFont.TabIndex = 2;
            this.cmdEditFont.Text = "Change &Font...";
            this.cmdEditFont.Click += new System.EventHandler(this.cmdEditFont_Click);
            // 
            // txtText
            // 
            this.txtText.AcceptsReturn = true;
            this.txtText.AcceptsTab = true;
            this.txtText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtText.Location = new System.Drawing.Point(26, 47);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtText.Size = new System.Drawing.Size(546, 134);
            this.txtText.TabIndex = 1;
            this.txtText.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.txtText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtText_KeyDown);
            this.txtText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText_KeyPress);
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(26, 23);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(166, 24);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Text:";
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.parameterPanel);
            this.tabMain.Location = new System.Drawing.Point(4, 29);
            this.tabMain.Name = "tabMain";
            this.tabMain.Size = new System.Drawing.Size(622, 361);
            this.tabMain.TabIndex = 2;
            this.tabMain.Text = "Parameters";
            // 
            // parameterPanel
            // 
            this.parameterPanel.AutoScroll = true;
            this.parameterPanel.Controls.Add(this.linkSnap);
            this.parameterPanel.Controls.Add(this.chkAlwaysSnap);
            this.parameterPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parameterPanel.Location = new System.Drawing.Point(0, 0);
            this.parameterPanel.Name = "parameterPanel";
            this.parameterPanel.Size = new System.Drawing.Size(622, 361);
            this.parameterPanel.TabIndex = 3;
            // 
            // linkSnap
            // 
            this.linkSnap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkSnap.Location = new System.Drawing.Point(471, 66);
            this.linkSnap.Name = "linkSnap";
            this.linkSnap.Size = new System.Drawing.Size(104, 23);
            this.linkSnap.TabIndex = 1;
            this.linkSnap.TabStop = true;
            this.linkSnap.Text = "Learn more";
            this.linkSnap.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSnap_LinkClicked);
            // 
            // chkAlwaysSnap
            // 
            this.chkAlwaysSnap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkAlwaysSnap.Location = new System.Drawing.Point(471, 35);
            this.chkAlwaysSnap.Name = "chkAlwaysSnap";
            this.chkAlwaysSnap.Size = new System.Drawing.Size(144, 23);
            this.chkAlwaysSnap.TabIndex = 2;
            this.chkAlwaysSnap.Text = "Snap to data";
            this.chkAlwaysSnap.CheckedChanged += new System.EventHandler(this.chkAlwaysSnap_CheckedChanged);
            // 
            // tabStyle
            // 
            this.tabStyle.Controls.Add(this.panelLabels);
            this.tabStyle.Controls.Add(this.chkStyle2);
            this.tabStyle.Controls.Add(this.chkStyle1);
            this.tabStyle.Controls.Add(this.chkMultiPane);
            this.tabStyle.Controls.Add(this.lblOpaque);
            this.tabStyle.Controls.Add(this.lblTransparent);
            this.tabStyle.Controls.Add(this.lblTransparency);
            this.tabStyle.Controls.Add(this.trkTransparency);
            this.tabStyle.Controls.Add(this.cmbSize);
            this.tabStyle.Controls.Add(this.cmbSwingTrendLabelSet);
            this.tabStyle.Controls.Add(this.cmbIcon);
            this.tabStyle.Controls.Add(this.chkExtendForward);
            this.tabStyle.Controls.Add(this.chkExtendBackward);
            this.tabStyle.Controls.Add(this.thicknessBox);
            this.tabStyle.Controls.Add(this.dashStyleBox);
            this.tabStyle.Controls.Add(this.colorBox);
            this.tabStyle.Controls.Add(this.lstPens);
            this.tabStyle.Controls.Add(this.lblThickness);
            this.tabStyle.Controls.Add(this.lblStyle);
            this.tabStyle.Controls.Add(this.lblColor);
            this.tabStyle.Controls.Add(this.lblSwingTrendLabelSet);
            this.tabStyle.Location = new System.Drawing.Point(4, 29);
            this.tabStyle.Name = "tabStyle";
            this.tabStyle.Size = new System.Drawing.Size(613, 345);
            this.tabStyle.TabIndex = 0;
            this.tabStyle.Text = "Style";
            // 
            // panelLabels
            // 
            this.panelLabels.Controls.Add(this.LabelAlignmentComboBox);
            this.panelLabels.Controls.Add(this.cmdLabelFont);
            this.panelLabels.Controls.Add(this.chkShowLabels);
            this.panelLabels.Location = new System.Drawing.Point(282, 117);
            this.panelLabels.Name = "panelLabels";
            this.panelLabels.Size = new System.Drawing.Size(267, 80);
            this.panelLabels.TabIndex = 32;
            // 
            // cmdLabelFont
            // 
            this.cmdLabelFont.Location = new System.Drawing.Point(38, 35);
            this.cmdLabelFont.Name = "cmdLabelFont";
            this.cmdLabelFont.Size = new System.Drawing.Size(154, 35);
            this.cmdLabelFont.TabIndex = 16;
            this.cmdLabelFont.Text = "Change Font...";
            this.cmdLabelFont.Click += new System.EventHandler(this.cmdEditFont_Click);
            // 
            // chkShowLabels
            // 
            this.chkShowLabels.Location = new System.Drawing.Point(0, 0);
            this.chkShowLabels.Name = "chkShowLabels";
            this.chkShowLabels.Size = new System.Drawing.Size(141, 23);
            this.chkShowLabels.TabIndex = 15;
            this.chkShowLabels.Text = "Show la&bels";
            this.chkShowLabels.CheckedChanged += new System.EventHandler(this.chkShowLabels_CheckedChanged);
            // 
            // chkStyle2
            // 
            this.chkStyle2.Location = new System.Drawing.Point(282, 257);
            this.chkStyle2.Name = "chkStyle2";
            this.chkStyle2.Size = new System.Drawing.Size(256, 24);
            this.chkStyle2.TabIndex = 30;
            this.chkStyle2.Visible = false;
            this.chkStyle2.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkStyle1
            // 
            this.chkStyle1.Location = new System.Drawing.Point(282, 234);
            this.chkStyle1.Name = "chkStyle1";
            this.chkStyle1.Size = new System.Drawing.Size(256, 23);
            this.chkStyle1.TabIndex = 29;
            this.chkStyle1.Visible = false;
            this.chkStyle1.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkMultiPane
            // 
            this.chkMultiPane.Location = new System.Drawing.Point(282, 12);
            this.chkMultiPane.Name = "chkMultiPane";
            this.chkMultiPane.Size = new System.Drawing.Size(204, 23);
            this.chkMultiPane.TabIndex = 28;
            this.chkMultiPane.Text = "Show on all panes";
            this.toolTip.SetToolTip(this.chkMultiPane, "Extend vertical lines up/down entire chart.");
            this.chkMultiPane.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblOpaque
            // 
            this.lblOpaque.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOpaque.Location = new System.Drawing.Point(115, 304);
            this.lblOpaque.Name = "lblOpaque";
            this.lblOpaque.Size = new System.Drawing.Size(64, 23);
            this.lblOpaque.TabIndex = 20;
            this.lblOpaque.Text = "Opaque";
            this.lblOpaque.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblOpaque.Visible = false;
            // 
            // lblTransparent
            // 
            this.lblTransparent.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTransparent.Location = new System.Drawing.Point(13, 304);
            this.lblTransparent.Name = "lblTransparent";
            this.lblTransparent.Size = new System.Drawing.Size(89, 23);
            this.lblTransparent.TabIndex = 19;
            this.lblTransparent.Text = "Transparent";
            this.lblTransparent.Visible = false;
            // 
            // lblTransparency
            // 
            this.lblTransparency.Location = new System.Drawing.Point(13, 234);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(166, 23);
            this.lblTransparency.TabIndex = 18;
            this.lblTransparency.Text = "Fill Transparency:";
            this.lblTransparency.Visible = false;
            // 
            // trkTransparency
            // 
            this.trkTransparency.LargeChange = 32;
            this.trkTransparency.Location = new System.Drawing.Point(0, 257);
            this.trkTransparency.Maximum = 255;
            this.trkTransparency.Name = "trkTransparency";
            this.trkTransparency.Size = new System.Drawing.Size(192, 69);
            this.trkTransparency.SmallChange = 8;
            this.trkTransparency.TabIndex = 17;
            this.trkTransparency.TickFrequency = 32;
            this.trkTransparency.Visible = false;
            this.trkTransparency.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbSize
            // 
            this.cmbSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSize.Location = new System.Drawing.Point(282, 316);
            this.cmbSize.Name = "cmbSize";
            this.cmbSize.Size = new System.Drawing.Size(166, 28);
            this.cmbSize.TabIndex = 16;
            this.cmbSize.Visible = false;
            this.cmbSize.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbSwingTrendLabelSet
            // 
            this.cmbSwingTrendLabelSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSwingTrendLabelSet.Items.AddRange(new object[] {
            "(I),(II),(III)",
            "I,II,III",
            "(1),(2),(3)",
            "1,2,3",
            "(A),(B),(C)",
            "A,B,C",
            "(a),(b),(c)",
            "a,b,c"});
            this.cmbSwingTrendLabelSet.Location = new System.Drawing.Point(282, 351);
            this.cmbSwingTrendLabelSet.Name = "cmbSwingTrendLabelSet";
            this.cmbSwingTrendLabelSet.Size = new System.Drawing.Size(166, 28);
            this.cmbSwingTrendLabelSet.TabIndex = 17;
            this.cmbSwingTrendLabelSet.Visible = false;
            this.cmbSwingTrendLabelSet.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbIcon
            // 
            this.cmbIcon.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbIcon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIcon.Location = new System.Drawing.Point(282, 281);
            this.cmbIcon.Name = "cmbIcon";
            this.cmbIcon.Size = new System.Drawing.Size(166, 27);
            this.cmbIcon.TabIndex = 15;
            this.cmbIcon.Visible = false;
            this.cmbIcon.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbIcon_DrawItem);
            this.cmbIcon.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkExtendForward
            // 
            this.chkExtendForward.Location = new System.Drawing.Point(282, 47);
            this.chkExtendForward.Name = "chkExtendForward";
            this.chkExtendForward.Size = new System.Drawing.Size(140, 23);
            this.chkExtendForward.TabIndex = 10;
            this.chkExtendForward.Text = "Extend &right";
            this.toolTip.SetToolTip(this.chkExtendForward, "Line gets extended to right to infinity.");
            this.chkExtendForward.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkExtendBackward
            // 
            this.chkExtendBackward.Location = new System.Drawing.Point(282, 82);
            this.chkExtendBackward.Name = "chkExtendBackward";
            this.chkExtendBackward.Size = new System.Drawing.Size(128, 23);
            this.chkExtendBackward.TabIndex = 9;
            this.chkExtendBackward.Text = "Extend &left";
            this.toolTip.SetToolTip(this.chkExtendBackward, "Line gets extended to left to infinity.");
            this.chkExtendBackward.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // thicknessBox
            // 
            this.thicknessBox.Location = new System.Drawing.Point(13, 187);
            this.thicknessBox.Name = "thicknessBox";
            this.thicknessBox.Size = new System.Drawing.Size(166, 35);
            this.thicknessBox.TabIndex = 8;
            this.thicknessBox.Thickness = 1;
            this.thicknessBox.ThicknessChanged += new System.EventHandler(this.PenPropertyChanged);
            // 
            // dashStyleBox
            // 
            this.dashStyleBox.Dash = dash1;
            this.dashStyleBox.LineWidth = 2;
            this.dashStyleBox.Location = new System.Drawing.Point(13, 117);
            this.dashStyleBox.Name = "dashStyleBox";
            this.dashStyleBox.Size = new System.Drawing.Size(166, 35);
            this.dashStyleBox.TabIndex = 7;
            this.dashStyleBox.DashStyleChanged += new System.EventHandler(this.PenPropertyChanged);
            // 
            // colorBox
            // 
            this.colorBox.Color = System.Drawing.SystemColors.WindowText;
            this.colorBox.Location = new System.Drawing.Point(13, 47);
            this.colorBox.Name = "colorBox";
            this.colorBox.Size = new System.Drawing.Size(166, 35);
            this.colorBox.TabIndex = 6;
            this.colorBox.ColorChanged += new System.EventHandler(this.PenPropertyChanged);
            // 
            // lstPens
            // 
            this.lstPens.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstPens.Location = new System.Drawing.Point(13, 257);
            this.lstPens.Name = "lstPens";
            this.lstPens.Size = new System.Drawing.Size(166, 82);
            this.lstPens.TabIndex = 31;
            this.lstPens.Visible = false;
            this.lstPens.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstPens_DrawItem);
            this.lstPens.SelectedIndexChanged += new System.EventHandler(this.lstPens_SelectedIndexChanged);
            // 
            // lblThickness
            // 
            this.lblThickness.Location = new System.Drawing.Point(13, 164);
            this.lblThickness.Name = "lblThickness";
            this.lblThickness.Size = new System.Drawing.Size(166, 23);
            this.lblThickness.TabIndex = 4;
            this.lblThickness.Text = "Line Thickness:";
            // 
            // lblStyle
            // 
            this.lblStyle.Location = new System.Drawing.Point(13, 94);
            this.lblStyle.Name = "lblStyle";
            this.lblStyle.Size = new System.Drawing.Size(128, 23);
            this.lblStyle.TabIndex = 2;
            this.lblStyle.Text = "Style:";
            // 
            // lblColor
            // 
            this.lblColor.Location = new System.Drawing.Point(13, 23);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new System.Drawing.Size(128, 24);
            this.lblColor.TabIndex = 0;
            this.lblColor.Text = "Colour:";
            // 
            // lblSwingTrendLabelSet
            // 
            this.lblSwingTrendLabelSet.Location = new System.Drawing.Point(13, 316);
            this.lblSwingTrendLabelSet.Name = "lblSwingTrendLabelSet";
            this.lblSwingTrendLabelSet.Size = new System.Drawing.Size(128, 23);
            this.lblSwingTrendLabelSet.TabIndex = 0;
            this.lblSwingTrendLabelSet.Text = "Label set:";
            this.lblSwingTrendLabelSet.Visible = false;
            // 
            // tabTextBorder
            // 
            this.tabTextBorder.Controls.Add(this.label4);
            this.tabTextBorder.Controls.Add(this.chkTextBackground);
            this.tabTextBorder.Controls.Add(this.chkTextBorder);
            this.tabTextBorder.Controls.Add(this.label6);
            this.tabTextBorder.Controls.Add(this.colorTextBackground);
            this.tabTextBorder.Controls.Add(this.colorTextBorder);
            this.tabTextBorder.Location = new System.Drawing.Point(4, 29);
            this.tabTextBorder.Name = "tabTextBorder";
            this.tabTextBorder.Size = new System.Drawing.Size(622, 361);
            this.tabTextBorder.TabIndex = 3;
            this.tabTextBorder.Text = "Border";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(64, 187);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(166, 23);
            this.label4.TabIndex = 18;
            this.label4.Text = "Background Colour:";
            // 
            // chkTextBackground
            // 
            this.chkTextBackground.Location = new System.Drawing.Point(26, 152);
            this.chkTextBackground.Name = "chkTextBackground";
            this.chkTextBackground.Size = new System.Drawing.Size(204, 23);
            this.chkTextBackground.TabIndex = 17;
            this.chkTextBackground.Text = "Fill Background";
            this.chkTextBackground.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkTextBorder
            // 
            this.chkTextBorder.Location = new System.Drawing.Point(26, 35);
            this.chkTextBorder.Name = "chkTextBorder";
            this.chkTextBorder.Size = new System.Drawing.Size(204, 23);
            this.chkTextBorder.TabIndex = 16;
            this.chkTextBorder.Text = "Show Border";
            this.chkTextBorder.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(64, 70);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(128, 24);
            this.label6.TabIndex = 11;
            this.label6.Text = "Border Colour:";
            // 
            // colorTextBackground
            // 
            this.colorTextBackground.Color = System.Drawing.SystemColors.WindowText;
            this.colorTextBackground.Location = new System.Drawing.Point(64, 210);
            this.colorTextBackground.Name = "colorTextBackground";
            this.colorTextBackground.Size = new System.Drawing.Size(166, 36);
            this.colorTextBackground.TabIndex = 15;
            this.colorTextBackground.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // colorTextBorder
            // 
            this.colorTextBorder.Color = System.Drawing.SystemColors.WindowText;
            this.colorTextBorder.Location = new System.Drawing.Point(64, 94);
            this.colorTextBorder.Name = "colorTextBorder";
            this.colorTextBorder.Size = new System.Drawing.Size(166, 35);
            this.colorTextBorder.TabIndex = 14;
            this.colorTextBorder.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabScale
            // 
            this.tabScale.Controls.Add(this.panelScale);
            this.tabScale.Controls.Add(this.label5);
            this.tabScale.Controls.Add(this.chkSecuritySpecific);
            this.tabScale.Controls.Add(this.horzRule1);
            this.tabScale.Location = new System.Drawing.Point(4, 29);
            this.tabScale.Name = "tabScale";
            this.tabScale.Size = new System.Drawing.Size(622, 361);
            this.tabScale.TabIndex = 6;
            this.tabScale.Text = "Advanced";
            // 
            // panelScale
            // 
            this.panelScale.Controls.Add(this.label8);
            this.panelScale.Controls.Add(this.horzRule3);
            this.panelScale.Controls.Add(this.chkAdjustToNewScale);
            this.panelScale.Controls.Add(this.lstScales);
            this.panelScale.Controls.Add(this.lblScales);
            this.panelScale.Location = new System.Drawing.Point(13, 105);
            this.panelScale.Name = "panelScale";
            this.panelScale.Size = new System.Drawing.Size(550, 222);
            this.panelScale.TabIndex = 14;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(77, 23);
            this.label8.TabIndex = 18;
            this.label8.Text = "Scale";
            // 
            // horzRule3
            // 
            this.horzRule3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule3.Location = new System.Drawing.Point(64, 12);
            this.horzRule3.Name = "horzRule3";
            this.horzRule3.Size = new System.Drawing.Size(845, 2);
            this.horzRule3.TabIndex = 17;
            this.horzRule3.Text = "horzRule3";
            // 
            // chkAdjustToNewScale
            // 
            this.chkAdjustToNewScale.Checked = true;
            this.chkAdjustToNewScale.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAdjustToNewScale.Location = new System.Drawing.Point(38, 164);
            this.chkAdjustToNewScale.Name = "chkAdjustToNewScale";
            this.chkAdjustToNewScale.Size = new System.Drawing.Size(282, 46);
            this.chkAdjustToNewScale.TabIndex = 16;
            this.chkAdjustToNewScale.Text = "Change parameters so screen position is preserved";
            this.toolTip.SetToolTip(this.chkAdjustToNewScale, "Applied when changing from one scale to another.");
            // 
            // lstScales
            // 
            this.lstScales.ItemHeight = 20;
            this.lstScales.Location = new System.Drawing.Point(38, 58);
            this.lstScales.Name = "lstScales";
            this.lstScales.Size = new System.Drawing.Size(256, 84);
            this.lstScales.TabIndex = 15;
            this.lstScales.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblScales
            // 
            this.lblScales.Location = new System.Drawing.Point(38, 35);
            this.lblScales.Name = "lblScales";
            this.lblScales.Size = new System.Drawing.Size(244, 23);
            this.lblScales.TabIndex = 14;
            this.lblScales.Text = "Use same scale as this plot:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(13, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 24);
            this.label5.TabIndex = 11;
            this.label5.Text = "General";
            // 
            // chkSecuritySpecific
            // 
            this.chkSecuritySpecific.Location = new System.Drawing.Point(38, 58);
            this.chkSecuritySpecific.Name = "chkSecuritySpecific";
            this.chkSecuritySpecific.Size = new System.Drawing.Size(410, 24);
            this.chkSecuritySpecific.TabIndex = 4;
            this.chkSecuritySpecific.Text = "This tool is relevant to this security only";
            this.chkSecuritySpecific.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(90, 35);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(505, 2);
            this.horzRule1.TabIndex = 10;
            this.horzRule1.Text = "horzRule1";
            // 
            // tabLevels
            // 
            this.tabLevels.Controls.Add(this.cmdLevelNew);
            this.tabLevels.Controls.Add(this.lblLevPercent);
            this.tabLevels.Controls.Add(this.cmdLevelManager);
            this.tabLevels.Controls.Add(this.cmdLevelSaveAs);
            this.tabLevels.Controls.Add(this.cmdLevelSave);
            this.tabLevels.Controls.Add(this.cmbLevelTemplate);
            this.tabLevels.Controls.Add(this.lblLevelTemplate);
            this.tabLevels.Controls.Add(this.label2);
            this.tabLevels.Controls.Add(this.label1);
            this.tabLevels.Controls.Add(this.cmdRemoveLevel);
            this.tabLevels.Controls.Add(this.cmdAddLevel);
            this.tabLevels.Controls.Add(this.txtLevel);
            this.tabLevels.Controls.Add(this.lblLevColor);
            this.tabLevels.Controls.Add(this.lblLevel);
            this.tabLevels.Controls.Add(this.lblLevels);
            this.tabLevels.Controls.Add(this.lstLevels);
            this.tabLevels.Controls.Add(this.horzRule2);
            this.tabLevels.Controls.Add(this.thicknessLevel);
            this.tabLevels.Controls.Add(this.styleLevel);
            this.tabLevels.Controls.Add(this.colorLevel);
            this.tabLevels.Location = new System.Drawing.Point(4, 29);
            this.tabLevels.Name = "tabLevels";
            this.tabLevels.Size = new System.Drawing.Size(622, 361);
            this.tabLevels.TabIndex = 5;
            this.tabLevels.Text = "Levels";
            // 
            // cmdLevelNew
            // 
            this.cmdLevelNew.Location = new System.Drawing.Point(243, 64);
            this.cmdLevelNew.Name = "cmdLevelNew";
            this.cmdLevelNew.Size = new System.Drawing.Size(115, 35);
            this.cmdLevelNew.TabIndex = 32;
            this.cmdLevelNew.Text = "New";
            this.cmdLevelNew.Click += new System.EventHandler(this.cmdLevelNew_Click);
            // 
            // lblLevPercent
            // 
            this.lblLevPercent.Location = new System.Drawing.Point(486, 152);
            this.lblLevPercent.Name = "lblLevPercent";
            this.lblLevPercent.Size = new System.Drawing.Size(39, 23);
            this.lblLevPercent.TabIndex = 31;
            this.lblLevPercent.Text = "%";
            // 
            // cmdLevelManager
            // 
            this.cmdLevelManager.Location = new System.Drawing.Point(365, 64);
            this.cmdLevelManager.Name = "cmdLevelManager";
            this.cmdLevelManager.Size = new System.Drawing.Size(115, 35);
            this.cmdLevelManager.TabIndex = 29;
            this.cmdLevelManager.Text = "Manager...";
            this.cmdLevelManager.Click += new System.EventHandler(this.cmdLevelManager_Click);
            // 
            // cmdLevelSaveAs
            // 
            this.cmdLevelSaveAs.Location = new System.Drawing.Point(365, 23);
            this.cmdLevelSaveAs.Name = "cmdLevelSaveAs";
            this.cmdLevelSaveAs.Size = new System.Drawing.Size(115, 35);
            this.cmdLevelSaveAs.TabIndex = 28;
            this.cmdLevelSaveAs.Text = "Save As";
            this.cmdLevelSaveAs.Click += new System.EventHandler(this.cmdLevelSaveAs_Click);
            // 
            // cmdLevelSave
            // 
            this.cmdLevelSave.Location = new System.Drawing.Point(243, 23);
            this.cmdLevelSave.Name = "cmdLevelSave";
            this.cmdLevelSave.Size = new System.Drawing.Size(115, 35);
            this.cmdLevelSave.TabIndex = 27;
            this.cmdLevelSave.Text = "Save";
            this.cmdLevelSave.Click += new System.EventHandler(this.cmdLevelSave_Click);
            // 
            // cmbLevelTemplate
            // 
            this.cmbLevelTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLevelTemplate.Location = new System.Drawing.Point(26, 47);
            this.cmbLevelTemplate.Name = "cmbLevelTemplate";
            this.cmbLevelTemplate.Size = new System.Drawing.Size(192, 28);
            this.cmbLevelTemplate.Sorted = true;
            this.cmbLevelTemplate.TabIndex = 26;
            this.cmbLevelTemplate.SelectedIndexChanged += new System.EventHandler(this.cmbLevelTemplate_SelectedIndexChanged);
            // 
            // lblLevelTemplate
            // 
            this.lblLevelTemplate.Location = new System.Drawing.Point(26, 23);
            this.lblLevelTemplate.Name = "lblLevelTemplate";
            this.lblLevelTemplate.Size = new System.Drawing.Size(204, 24);
            this.lblLevelTemplate.TabIndex = 25;
            this.lblLevelTemplate.Text = "Level Template:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(243, 234);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(115, 33);
            this.label2.TabIndex = 17;
            this.label2.Text = "Style:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(243, 281);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(115, 23);
            this.label1.TabIndex = 16;
            this.label1.Text = "Thickness:";
            // 
            // cmdRemoveLevel
            // 
            this.cmdRemoveLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRemoveLevel.Location = new System.Drawing.Point(115, 294);
            this.cmdRemoveLevel.Name = "cmdRemoveLevel";
            this.cmdRemoveLevel.Size = new System.Drawing.Size(90, 35);
            this.cmdRemoveLevel.TabIndex = 12;
            this.cmdRemoveLevel.Text = "Remove";
            this.cmdRemoveLevel.Click += new System.EventHandler(this.cmdRemoveLevel_Click);
            // 
            // cmdAddLevel
            // 
            this.cmdAddLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddLevel.Location = new System.Drawing.Point(26, 294);
            this.cmdAddLevel.Name = "cmdAddLevel";
            this.cmdAddLevel.Size = new System.Drawing.Size(89, 35);
            this.cmdAddLevel.TabIndex = 11;
            this.cmdAddLevel.Text = "Add";
            this.cmdAddLevel.Click += new System.EventHandler(this.cmdAddLevel_Click);
            // 
            // txtLevel
            // 
            this.txtLevel.Location = new System.Drawing.Point(358, 152);
            this.txtLevel.Name = "txtLevel";
            this.txtLevel.Size = new System.Drawing.Size(128, 26);
            this.txtLevel.TabIndex = 10;
            this.txtLevel.TextChanged += new System.EventHandler(this.txtLevel_TextChanged);
            this.txtLevel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLevel_KeyDown);
            // 
            // lblLevColor
            // 
            this.lblLevColor.Location = new System.Drawing.Point(243, 199);
            this.lblLevColor.Name = "lblLevColor";
            this.lblLevColor.Size = new System.Drawing.Size(128, 23);
            this.lblLevColor.TabIndex = 7;
            this.lblLevColor.Text = "Colour:";
            // 
            // lblLevel
            // 
            this.lblLevel.Location = new System.Drawing.Point(243, 152);
            this.lblLevel.Name = "lblLevel";
            this.lblLevel.Size = new System.Drawing.Size(115, 23);
            this.lblLevel.TabIndex = 6;
            this.lblLevel.Text = "Level:";
            // 
            // lblLevels
            // 
            this.lblLevels.Location = new System.Drawing.Point(26, 129);
            this.lblLevels.Name = "lblLevels";
            this.lblLevels.Size = new System.Drawing.Size(128, 23);
            this.lblLevels.TabIndex = 5;
            this.lblLevels.Text = "Levels:";
            // 
            // lstLevels
            // 
            this.lstLevels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstLevels.Location = new System.Drawing.Point(26, 152);
            this.lstLevels.Name = "lstLevels";
            this.lstLevels.SingleClickTick = true;
            this.lstLevels.Size = new System.Drawing.Size(179, 88);
            this.lstLevels.TabIndex = 30;
            this.lstLevels.DrawItemEx += new BelbeNix.Controls.CheckedListBoxEx.CheckedDrawItemEventHandler(this.lstLevels_DrawItemEx);
            this.lstLevels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstLevels_ItemCheck);
            this.lstLevels.SelectedIndexChanged += new System.EventHandler(this.lstLevels_SelectedIndexChanged);
            // 
            // horzRule2
            // 
            this.horzRule2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule2.Location = new System.Drawing.Point(26, 117);
            this.horzRule2.Name = "horzRule2";
            this.horzRule2.Size = new System.Drawing.Size(569, 2);
            this.horzRule2.TabIndex = 24;
            this.horzRule2.Text = "horzRule2";
            // 
            // thicknessLevel
            // 
            this.thicknessLevel.Location = new System.Drawing.Point(358, 281);
            this.thicknessLevel.Name = "thicknessLevel";
            this.thicknessLevel.Size = new System.Drawing.Size(128, 35);
            this.thicknessLevel.TabIndex = 15;
            this.thicknessLevel.Thickness = 1;
            this.thicknessLevel.ThicknessChanged += new System.EventHandler(this.thicknessLevel_ThicknessChanged);
            // 
            // styleLevel
            // 
            this.styleLevel.Dash = dash2;
            this.styleLevel.LineWidth = 2;
            this.styleLevel.Location = new System.Drawing.Point(358, 234);
            this.styleLevel.Name = "styleLevel";
            this.styleLevel.Size = new System.Drawing.Size(128, 35);
            this.styleLevel.TabIndex = 14;
            this.styleLevel.DashStyleChanged += new System.EventHandler(this.styleLevel_DashStyleChanged);
            // 
            // colorLevel
            // 
            this.colorLevel.Color = System.Drawing.SystemColors.WindowText;
            this.colorLevel.Location = new System.Drawing.Point(358, 199);
            this.colorLevel.Name = "colorLevel";
            this.colorLevel.Size = new System.Drawing.Size(128, 35);
            this.colorLevel.TabIndex = 9;
            this.colorLevel.ColorChanged += new System.EventHandler(this.colorLevel_ColorChanged);
            // 
            // tabDummy1
            // 
            this.tabDummy1.Controls.Add(this.cmbCountBack);
            this.tabDummy1.Controls.Add(this.panelPointsPercent);
            this.tabDummy1.Controls.Add(this.panelAngle);
            this.tabDummy1.Controls.Add(this.panelTickType);
            this.tabDummy1.Controls.Add(this.cmbAxisRatio);
            this.tabDummy1.Controls.Add(this.chkSetting1);
            this.tabDummy1.Controls.Add(this.cmbSpiralDirection);
            this.tabDummy1.Controls.Add(this.txtSetting2);
            this.tabDummy1.Controls.Add(this.txtSetting1);
            this.tabDummy1.Controls.Add(this.cmbTirone);
            this.tabDummy1.Location = new System.Drawing.Point(4, 29);
            this.tabDummy1.Name = "tabDummy1";
            this.tabDummy1.Size = new System.Drawing.Size(622, 361);
            this.tabDummy1.TabIndex = 4;
            this.tabDummy1.Text = "tabDummy1";
            // 
            // cmbCountBack
            // 
            this.cmbCountBack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCountBack.Items.AddRange(new object[] {
            "Long",
            "Short",
            "Long Stop",
            "Short Stop",
            "Auto"});
            this.cmbCountBack.Location = new System.Drawing.Point(218, 246);
            this.cmbCountBack.Name = "cmbCountBack";
            this.cmbCountBack.Size = new System.Drawing.Size(166, 28);
            this.cmbCountBack.TabIndex = 32;
            this.cmbCountBack.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelPointsPercent
            // 
            this.panelPointsPercent.Controls.Add(this.cmbPointsPercent);
            this.panelPointsPercent.Controls.Add(this.txtPointsPercent);
            this.panelPointsPercent.Location = new System.Drawing.Point(26, 316);
            this.panelPointsPercent.Name = "panelPointsPercent";
            this.panelPointsPercent.Size = new System.Drawing.Size(294, 35);
            this.panelPointsPercent.TabIndex = 31;
            // 
            // cmbPointsPercent
            // 
            this.cmbPointsPercent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPointsPercent.Items.AddRange(new object[] {
            "Points",
            "Percent"});
            this.cmbPointsPercent.Location = new System.Drawing.Point(179, 0);
            this.cmbPointsPercent.Name = "cmbPointsPercent";
            this.cmbPointsPercent.Size = new System.Drawing.Size(103, 28);
            this.cmbPointsPercent.TabIndex = 1;
            this.cmbPointsPercent.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            this.cmbPointsPercent.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtPointsPercent
            // 
            this.txtPointsPercent.Location = new System.Drawing.Point(0, 0);
            this.txtPointsPercent.Name = "txtPointsPercent";
            this.txtPointsPercent.Size = new System.Drawing.Size(166, 26);
            this.txtPointsPercent.TabIndex = 0;
            this.txtPointsPercent.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelAngle
            // 
            this.panelAngle.Controls.Add(this.label3);
            this.panelAngle.Controls.Add(this.lstAngles);
            this.panelAngle.Controls.Add(this.txtAngle);
            this.panelAngle.Location = new System.Drawing.Point(218, 23);
            this.panelAngle.Name = "panelAngle";
            this.panelAngle.Size = new System.Drawing.Size(332, 199);
            this.panelAngle.TabIndex = 30;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(179, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(154, 58);
            this.label3.TabIndex = 27;
            this.label3.Text = "Type ratio or angle in degrees, or select from list.";
            // 
            // lstAngles
            // 
            this.lstAngles.ItemHeight = 20;
            this.lstAngles.Items.AddRange(new object[] {
            "8x1",
            "4x1",
            "3x1",
            "2x1",
            "1x1",
            "1x2",
            "1x3",
            "1x4",
            "1x8",
            "0",
            "-1x8",
            "-1x4",
            "-1x3",
            "-1x2",
            "-1x1",
            "-2x1",
            "-3x1",
            "-4x1"});
            this.lstAngles.Location = new System.Drawing.Point(0, 35);
            this.lstAngles.Name = "lstAngles";
            this.lstAngles.Size = new System.Drawing.Size(166, 144);
            this.lstAngles.TabIndex = 26;
            this.lstAngles.SelectedIndexChanged += new System.EventHandler(this.lstAngles_SelectedIndexChanged);
            // 
            // txtAngle
            // 
            this.txtAngle.Location = new System.Drawing.Point(0, 0);
            this.txtAngle.Name = "txtAngle";
            this.txtAngle.Size = new System.Drawing.Size(166, 26);
            this.txtAngle.TabIndex = 25;
            this.txtAngle.TextChanged += new System.EventHandler(this.txtAngle_TextChanged);
            // 
            // panelTickType
            // 
            this.panelTickType.Controls.Add(this.radioCalendar);
            this.panelTickType.Controls.Add(this.radioBars);
            this.panelTickType.Location = new System.Drawing.Point(26, 292);
            this.panelTickType.Name = "panelTickType";
            this.panelTickType.Size = new System.Drawing.Size(268, 24);
            this.panelTickType.TabIndex = 28;
            // 
            // radioCalendar
            // 
            this.radioCalendar.Location = new System.Drawing.Point(90, 0);
            this.radioCalendar.Name = "radioCalendar";
            this.radioCalendar.Size = new System.Drawing.Size(166, 23);
            this.radioCalendar.TabIndex = 1;
            this.radioCalendar.Text = "Calendar Days";
            this.toolTip.SetToolTip(this.radioCalendar, "Calculations use calendar days.");
            this.radioCalendar.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioBars
            // 
            this.radioBars.Checked = true;
            this.radioBars.Location = new System.Drawing.Point(0, 0);
            this.radioBars.Name = "radioBars";
            this.radioBars.Size = new System.Drawing.Size(77, 23);
            this.radioBars.TabIndex = 0;
            this.radioBars.TabStop = true;
            this.radioBars.Text = "Bars";
            this.toolTip.SetToolTip(this.radioBars, "Calculations use bars (trading days)");
            this.radioBars.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbAxisRatio
            // 
            this.cmbAxisRatio.Location = new System.Drawing.Point(26, 246);
            this.cmbAxisRatio.Name = "cmbAxisRatio";
            this.cmbAxisRatio.Size = new System.Drawing.Size(166, 28);
            this.cmbAxisRatio.TabIndex = 27;
            this.cmbAxisRatio.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSetting1
            // 
            this.chkSetting1.Location = new System.Drawing.Point(26, 210);
            this.chkSetting1.Name = "chkSetting1";
            this.chkSetting1.Size = new System.Drawing.Size(204, 24);
            this.chkSetting1.TabIndex = 26;
            this.chkSetting1.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbSpiralDirection
            // 
            this.cmbSpiralDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSpiralDirection.ItemHeight = 20;
            this.cmbSpiralDirection.Items.AddRange(new object[] {
            "Clockwise",
            "Anti-Clockwise"});
            this.cmbSpiralDirection.Location = new System.Drawing.Point(26, 164);
            this.cmbSpiralDirection.Name = "cmbSpiralDirection";
            this.cmbSpiralDirection.Size = new System.Drawing.Size(166, 28);
            this.cmbSpiralDirection.TabIndex = 25;
            this.cmbSpiralDirection.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtSetting2
            // 
            this.txtSetting2.Location = new System.Drawing.Point(26, 70);
            this.txtSetting2.Name = "txtSetting2";
            this.txtSetting2.Size = new System.Drawing.Size(166, 26);
            this.txtSetting2.TabIndex = 24;
            this.txtSetting2.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtSetting1
            // 
            this.txtSetting1.Location = new System.Drawing.Point(26, 23);
            this.txtSetting1.Name = "txtSetting1";
            this.txtSetting1.Size = new System.Drawing.Size(166, 26);
            this.txtSetting1.TabIndex = 22;
            this.txtSetting1.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmbTirone
            // 
            this.cmbTirone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTirone.ItemHeight = 20;
            this.cmbTirone.Items.AddRange(new object[] {
            "Mean",
            "Midpoint"});
            this.cmbTirone.Location = new System.Drawing.Point(26, 117);
            this.cmbTirone.Name = "cmbTirone";
            this.cmbTirone.Size = new System.Drawing.Size(166, 28);
            this.cmbTirone.TabIndex = 20;
            this.cmbTirone.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(263, 402);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(115, 35);
            this.cmdOk.TabIndex = 1;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(391, 402);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(115, 35);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(519, 402);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(115, 35);
            this.cmdApply.TabIndex = 3;
            this.cmdApply.Text = "&Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmbDefaults
            // 
            this.cmbDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbDefaults.Location = new System.Drawing.Point(13, 402);
            this.cmbDefaults.Name = "cmbDefaults";
            this.cmbDefaults.Size = new System.Drawing.Size(128, 35);
            this.cmbDefaults.TabIndex = 4;
            this.cmbDefaults.Text = "Defaults...";
            this.cmbDefaults.Click += new System.EventHandler(this.cmbDefaults_Click);
            // 
            // LabelAlignmentComboBox
            // 
            this.LabelAlignmentComboBox.FormattingEnabled = true;
            this.LabelAlignmentComboBox.Items.AddRange(new object[] {
            "Left",
            "Right"});
            this.LabelAlignmentComboBox.Location = new System.Drawing.Point(123, 0);
            this.LabelAlignmentComboBox.Name = "LabelAlignmentComboBox";
            this.LabelAlignmentComboBox.Size = new System.Drawing.Size(121, 28);
            this.LabelAlignmentComboBox.TabIndex = 17;
            this.LabelAlignmentComboBox.Visible = false;
            this.LabelAlignmentComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // WidgetProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(8, 19);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(650, 447);
            this.Controls.Add(this.cmbDefaults);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.tabControl);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(672, 503);
            this.Name = "WidgetProperties";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Properties";
            this.tabControl.ResumeLayout(false);
            this.tabText.ResumeLayout(false);
            this.tabText.PerformLayout();
            this.tabMain.ResumeLayout(false);
            this.parameterPanel.ResumeLayout(false);
            this.tabStyle.ResumeLayout(false);
            this.tabStyle.PerformLayout();
            this.panelLabels.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).EndInit();
            this.tabTextBorder.ResumeLayout(false);
            this.tabScale.ResumeLayout(false);
            this.panelScale.ResumeLayout(false);
            this.tabLevels.ResumeLayout(false);
            this.tabLevels.PerformLayout();
            this.tabDummy1.ResumeLayout(false);
            this.tabDummy1.PerformLayout();
            this.panelPointsPercent.ResumeLayout(false);
            this.panelPointsPercent.PerformLayout();
            this.panelAngle.ResumeLayout(false);
            this.panelAngle.PerformLayout();
            this.panelTickType.ResumeLayout(false);
            this.ResumeLayout(false);

		}
			#endregion

		/// <summary>
		/// Setting the widget builds the whole dialog from it through UpdateUI. It must be set
		/// before the form is shown, since nearly every other member reads widget.
		/// </summary>
		public Widget Widget
		{
			get { return widget; }
			set
			{
				widget = value;
				UpdateUI();
			}
		}

		// Get/set inputs from OurChartControl - layout of property panel now separated from OurChartControl.
		private bool AlwaysSnap
		{
			// Setting this also lays out the snap controls and toggles which value boxes can be
			// edited.
			get { return chkAlwaysSnap.Checked; }
			set
			{
				// Setting Checked to its current value raises no event, so calling this from
				// chkAlwaysSnap_CheckedChanged does not recurse.
				chkAlwaysSnap.Checked = value;

				// Aligns the check box with the first parameter row and the help link 20 pixels
				// below it; controls[0] must already exist, so PopulateParameterPanel has to run
				// first.
				chkAlwaysSnap.Location = new Point(chkAlwaysSnap.Location.X, ((Control)controls[0]).Location.Y);
				linkSnap.Location = new Point(linkSnap.Location.X, chkAlwaysSnap.Location.Y + 20);

				// For now, text boxes have to be disabled manually. Controls are either DatePicker, or TextBox.
				int index = widget.VirtualPoints[0] is VertVirtualPoint ? 0 : FirstDateTimePicker;
				// The walk starts at 0 when the first point has no date picker, else at the first
				// picker, which skips a leading band-size panel. For controls [panel, picker, box,
				// picker, box] the start is 1. Each point takes a picker unless it is a
				// VertVirtualPoint and a value box unless it is a HorzVirtualPoint.
				foreach (VirtualPoint vtp in widget.VirtualPoints)
				{
					DateTimePicker d = null;
					TextBox t = null;

					if (!(vtp is VertVirtualPoint))
					{
						d = (DateTimePicker)controls[index++];
					}
					if (!(vtp is HorzVirtualPoint))
					{
						t = (TextBox)controls[index++];
					}

					// Only points with both a date and a value lose manual value entry while
					// snapping, because snapping derives the value from the date.
					if (d != null && t != null)
					{
						t.Enabled = !value;
					}
				}
			}
		}
        private Color WidgetColor
        {
            get { return colorBox.Color; }
            set { colorBox.Color = value; }
        }
        private float Thickness
        {
            get { return thicknessBox.Thickness; }
            // The thickness box holds whole numbers, so the value is truncated: 2.7 becomes 2.
            set { thicknessBox.Thickness = (int)value; }
        }
        private Dash WidgetDash
        {
            get { return dashStyleBox.Dash; }
            set { dashStyleBox.Dash = value; }
        }

        private FontInfo WidgetFont
        {
            // Each read wraps curFont in a new FontInfo; ApplyChanges and CollectCurrentSettings
            // use it as the current note or label font.
            get { return new FontInfo(curFont); }
            set
            {
                if (value == null) throw new ArgumentNullException("WidgetFont");
                // The new font becomes curFont and is shown in the note text box as a preview.
                curFont = value.CreateFont();
                txtText.Font = curFont;
            }
        }
        private string TextNotes
        {
            get { return txtText.Text; }
            set { txtText.Text = value; }
        }
        private bool MinimiseNote
        {
            get { return chkMinimiseNote.Checked; }
            set { chkMinimiseNote.Checked = value; }
        }
        private bool AnchorToDate
        {
            get { return chkAnchorToDate.Checked; }
            set { chkAnchorToDate.Checked = value; }
        }
        private Color TextColor
        {
            get { return colorText.Color; }
            // Also recolours the note text box so it previews the text colour.
            set { colorText.Color = value; txtText.ForeColor = value; }
        }
        private IconSize IconSize
        {
            get
            {
                // With nothing selected, Medium is reported.
                if (cmbSize.SelectedIndex == -1)
                {
                    return IconSize.Medium;
                }
                // Items are boxed IconSize values added in UpdateUI, so the selected item casts
                // straight back.
                return (IconSize)cmbSize.Items[cmbSize.SelectedIndex];
            }
            // Values not in the list leave the selection unchanged.
            set { if (cmbSize.Items.IndexOf(value) != -1) cmbSize.SelectedIndex = cmbSize.Items.IndexOf(value); }
        }
        private int SwingTrendLabelSetType
        {
            // Index into the fixed list of label sets; 0 when nothing is selected.
            get { return (cmbSwingTrendLabelSet.SelectedIndex == -1) ? 0 : cmbSwingTrendLabelSet.SelectedIndex; }
            // An index of -1 is ignored, keeping the current selection.
            set { if (value != -1) cmbSwingTrendLabelSet.SelectedIndex = value; }
        }
        private string IconChar
        {
            // Reading requires an icon to be selected, since SelectedIndex is used directly as an
            // item index.
            get { return (string)cmbIcon.Items[cmbIcon.SelectedIndex]; }
            // A character not in the list gives IndexOf -1, which clears the selection.
            set { cmbIcon.SelectedIndex = cmbIcon.Items.IndexOf(value); }
        }
        private bool WormaldInterract
        {
            // chkStyle1 and chkStyle2 carry different settings depending on the widget type;
            // UpdateUI relabels and places them for triangles or line arrows.
            get { return chkStyle1.Checked; }
            set { chkStyle1.Checked = value; }
        }
        private string PenInfoArrayXmlStr
        {
            get { return ""; }
            set { }
        }
        private bool WormaldShowSpine
        {
            get { return chkStyle2.Checked; }
            set { chkStyle2.Checked = value; }
        }
        private TironeLevelsWidget.Mode TironeMode
        {
            // Index 0 means Mean; any other index, including none selected, means MidPoint.
            get { return (cmbTirone.SelectedIndex == 0) ? TironeLevelsWidget.Mode.Mean : TironeLevelsWidget.Mode.MidPoint; }
            set { cmbTirone.SelectedIndex = ((int)value == (int)TironeLevelsWidget.Mode.Mean) ? 0 : 1; }
        }
        private double LinRegFactor
        {
            // txtSetting1 is shared by several widget types, so this and the other readers of it
            // throw on text that does not parse. ValidateForm has to pass first.
            get { return System.Double.Parse(txtSetting1.Text); }
            set { txtSetting1.Text = value.ToString(); }
        }
        private double SpiralRatio
        {
            get { return double.Parse(txtSetting1.Text); }
            set { txtSetting1.Text = value.ToString(); }
        }
        private SpiralDirection SpiralDirection
        {
            // Index 0 is Clockwise; any other index, including none, is AntiClockwise.
            get { return (cmbSpiralDirection.SelectedIndex == 0) ? SpiralDirection.Clockwise : SpiralDirection.AntiClockwise; }
            set { cmbSpiralDirection.SelectedIndex = ((int)value == (int)SpiralDirection.Clockwise) ? 0 : 1; }
        }
        private CountBackMethod CountBackMethod
        {
            get
            {
                // With nothing selected, LongStop is reported.
                if (cmbCountBack.SelectedIndex == -1)
                {
                    return CountBackMethod.LongStop;
                }
                // The index is cast directly to the enum, so the combo's item order must match the
                // CountBackMethod values in order.
                return (CountBackMethod)cmbCountBack.SelectedIndex;
            }
            set { cmbCountBack.SelectedIndex = (int)value; }
        }
        private float AxisRatio
        {
            get { return float.Parse(cmbAxisRatio.Text); }
            // Written with three decimals and parsed back on read; a ratio of 1.618034 reads back
            // as 1.618.
            set { cmbAxisRatio.Text = value.ToString("N3"); }
        }
        private double OrbPercent
        {
            // Orb percentage lives in txtSetting2; Parse throws on invalid text.
            get { return Double.Parse(txtSetting2.Text); }
            set { txtSetting2.Text = value.ToString(); }
        }
        private bool MidCycle
        {
            get { return chkSetting1.Checked; }
            set { chkSetting1.Checked = value; }
        }
        private int CountBack
        {
            get { return int.Parse(txtSetting1.Text); }
            set { txtSetting1.Text = value.ToString(); }
        }
        private bool MultiPane
        {
            get { return chkMultiPane.Checked; }
            set { chkMultiPane.Checked = value; }
        }
        private int WidgetOpacity
        {
            get { return trkTransparency.Value; }
            // The track bar runs from 0 to 255, so a value outside that range throws.
            set { trkTransparency.Value = value; }
        }
        private Color TextBorderColor
        {
            get { return colorTextBorder.Color; }
            set { colorTextBorder.Color = value; }
        }
        private Color TextBackgroundColor
        {
            get { return colorTextBackground.Color; }
            set { colorTextBackground.Color = value; }
        }
        private bool ShowTextBorder
        {
            get { return chkTextBorder.Checked; }
            set { chkTextBorder.Checked = value; }
        }
        private bool ShowTextBackground
        {
            get { return chkTextBackground.Checked; }
            set { chkTextBackground.Checked = value; }
        }
        private bool ExtendBackward
        {
            get { return chkExtendBackward.Checked; }
            set { chkExtendBackward.Checked = value; }
        }
        private bool ExtendForward
        {
            get { return chkExtendForward.Checked; }
            set { chkExtendForward.Checked = value; }
        }
        private bool BeginArrow
        {
            get { return chkStyle1.Checked; }
            set { chkStyle1.Checked = value; }
        }
        private bool EndArrow
        {
            get { return chkStyle2.Checked; }
            set { chkStyle2.Checked = value; }
        }
        private TimeDelta TickType
        {
            get { return radioCalendar.Checked ? TimeDelta.Calendar : TimeDelta.Bars; }
            // Both radio buttons are set, so they stay opposite even when no change event fires.
            set { radioCalendar.Checked = (value == TimeDelta.Calendar); radioBars.Checked = !radioCalendar.Checked; }
        }
        private bool ShowLabels
        {
            get { return chkShowLabels.Checked; }
            // The label font button is usable only while labels are shown.
            set { chkShowLabels.Checked = value; cmdLabelFont.Enabled = value; }
        }
        private string BandSizeInfo
        {
            // Produces text such as 12.5% when Percent is selected, or 3 points otherwise.
            get { return txtPointsPercent.Text + (cmbPointsPercent.SelectedIndex == 1 ? "%" : " points"); }
            set
            {
                // A trailing % selects Percent and strips the sign: 12.5% gives 12.5. Any other
                // text selects Points and keeps the part before the first space: 3 points gives 3.
                if (value.EndsWith("%"))
                {
                    cmbPointsPercent.SelectedIndex = 1;
                    txtPointsPercent.Text = value.Substring(0, value.Length - 1);
                }
                else
                {
                    cmbPointsPercent.SelectedIndex = 0;
                    txtPointsPercent.Text = value.Split(' ')[0];
                }
            }
        }
        /// <summary>
        /// Position of the first DateTimePicker in controls, or -1 when the widget has no points.
        /// When no picker is present the loop runs off the end and returns controls.Count.
        /// </summary>
        private int FirstDateTimePicker
        {
            get
            {
                if (widget.VirtualPoints.Length < 1)
                {
                    return -1;
                }
                int index = 0;
                foreach (object o in controls)
                {
                    if (o is DateTimePicker)
                    {
                        break;
                    }
                    index++;
                }
                return index;
            }
        }
        private double Rise
        {
            // Rise and Run are read only when collecting defaults; ApplyChanges parses the boxes
            // directly.
            get { return double.Parse(txtSetting1.Text); }
        }
        private int Run
        {
            get { return Int32.Parse(txtSetting2.Text); }
        }

		// This is where all the fancy dynamic adding of controls etc. happens.
		private void UpdateUI()
		{
			// Many of the value loads below raise change events that enable Apply; it is disabled
			// again at the end so the dialog opens with nothing pending.
			this.Text = widget.Name + " Properties";

			// Hacks for adding controls to different tabs.
			// Deal with extras on the style tab
			int topInc = chkExtendForward.Top;
			// Row spacing of the two extend check boxes from the layout (82 - 47 = 35). topInc
			// moves down by it each time a multi-pane or extend check box is placed, so only the
			// boxes shown are stacked: 47, 82, 117, and then the labels panel at 152.
			int heightInc = chkExtendBackward.Top - topInc;
			// A widget with no virtual points has nothing to position, so the Parameters tab is
			// dropped.
			if (widget.VirtualPoints.Length == 0)
			{
				tabControl.TabPages.Remove(tabMain);
			}
			else
			{
				// Place parameter controls, positions needed for pasting defaults.
				widget.CheckHandleOrder();
				// SetLabelSize fixes the label and control columns, which the panel needs before
				// any control is added.
				SetLabelSize();
				PopulateParameterPanel();
				chkAlwaysSnap.Visible = widget.CanSnapToData;
				chkAlwaysSnap.Enabled = widget.CanSnapToData;
				linkSnap.Visible = widget.CanSnapToData;
				if (widget.CanSnapToData)
				{
					// Setting AlwaysSnap after the panel is built lets it align with the first row
					// and disable the value boxes.
					AlwaysSnap = widget.AlwaysSnap;
				}
			}

			// Text widgets keep their colour on the Text tab; icon text widgets show the icon
			// colour in the colour box instead of the pen colour.
			if (widget.Pen != null && !(widget is TextWidget))
			{
				WidgetColor = widget.Color;
				Thickness = (int)widget.Pen.Width;
				WidgetDash = new Dash(widget.Pen.DashStyle, widget.Pen.DashPattern);
			}
			else if (widget is IconTextWidget && widget.Pen != null)
			{
				WidgetColor = ((IconTextWidget)widget).IconColor;
				Thickness = (int)widget.Pen.Width;
				WidgetDash = new Dash(widget.Pen.DashStyle, widget.Pen.DashPattern);
			}

            if (widget is PriceRetracementWidget)
            {
                // Index 1 is Right; any stored alignment other than right selects Left.
                LabelAlignmentComboBox.Visible = true;

                LabelAlignmentComboBox.SelectedIndex = ((PriceRetracementWidget)widget).RetracementLabelAlignment == "right" ? 1 : 0;
            }

			// Advanced tab.
			// Scale
			chkSecuritySpecific.Checked = widget.SecuritySpecific;
			// The check box can be changed only when the widget allows either choice.
			chkSecuritySpecific.Enabled = (widget.WidgetIsSecuritySpecific == YesNoEither.Either);
			// Widgets without a value scale hide the scale choice; otherwise the list offers each
			// plot on the pane that does not depend on this widget and preselects the current
			// scale parent.
			if (widget is IPropertyNoValueScale)
			{
				panelScale.Visible = false;
			}
			else
			{
				lstScales.Items.Clear();
				foreach (Plot p in widget.Pane.Widgets.Plots)
				{
					if (!p.DependsOn(widget))
					{
						int index = lstScales.Items.Add(p);
						if (widget.ScaleParent == p)
						{
							lstScales.SelectedIndex = index;
						}
					}
				}
			}

			// Hide tool properties of some tools that inherit from VertLine.
			if (widget is VertLineWidget && ((VertLineWidget)widget).PositionLocked)
			{
				// Vertical lines locked in position get no Parameters tab.
				tabControl.TabPages.Remove(tabMain);
			}


			// Text widgets.
			if (widget is TextWidget)
			{
				TextWidget text = (TextWidget)widget;
				TextNotes = text.Text;
				WidgetFont = text.Font;
				MinimiseNote = text.Minimised;
                AnchorToDate = text.AnchorToDate;
				TextColor = text.Pen.Color;

				// Makes edit easier.
				AcceptButton = null;
				// Clearing AcceptButton lets Enter insert new lines in the note; focus goes to the
				// note with the caret after the last character.
				txtText.Select();
				txtText.SelectionStart = txtText.Text.Length;

				if (!(widget is IconTextWidget))
				{
					// Plain text widgets have no style tab; icon text widgets keep it for the icon
					// controls.
					tabControl.TabPages.Remove(tabStyle);
				}

				tabControl.SelectedIndex = tabControl.TabPages.IndexOf(tabText);
                
                // Unanchored notes show their parameter controls disabled.
                if (!AnchorToDate)
                {
                    EnableTabPage(tabMain,false);
                }
			}
			else
			{
				// Every non-text widget loses the Text tab and opens on Parameters.
				tabControl.TabPages.Remove(tabText);
				tabControl.SelectedIndex = tabControl.TabPages.IndexOf(tabMain);
			}

			// Swing widgets.
			if (widget is SwingLineWidget)
			{
                SwingLineWidget swing = (SwingLineWidget)widget;
                // The label set controls go in the right-hand column, 70 pixels below the colour
                // label and colour box; they are enabled only while labels are shown.
                lblSwingTrendLabelSet.Location = new Point(chkMultiPane.Location.X, lblColor.Location.Y + 70);
                cmbSwingTrendLabelSet.Location = new Point(chkMultiPane.Location.X, colorBox.Location.Y + 70);
                lblSwingTrendLabelSet.Visible = true;
                cmbSwingTrendLabelSet.Visible = true;
                cmbSwingTrendLabelSet.Enabled = chkShowLabels.Checked;
                SwingTrendLabelSetType = swing.LabelType;
			}


			// Icon widgets
            if (widget is IconTextWidget)
            {
                // Icon widgets reuse the dash and thickness slots for an icon combo and a size
                // combo, hiding and disabling the line controls. The icon combo uses the icon font
                // 3 points larger than its own so the symbols can be read.
                IconTextWidget icon = (IconTextWidget)widget;
                thicknessBox.Visible = false;
                dashStyleBox.Visible = false;
                thicknessBox.Enabled = false;
                dashStyleBox.Enabled = false;
                cmbIcon.Font = new System.Drawing.Font(IconTextWidget.IconFontName, cmbIcon.Font.Size + 3);
                cmbIcon.Items.Clear();
                cmbIcon.Items.AddRange(BelbeNix.Charts.Widgets.IconTextWidget.IconCharList);
                cmbIcon.Location = dashStyleBox.Location;
                cmbSize.Location = thicknessBox.Location;
                lblStyle.Text = "Icon:";
                lblThickness.Text = "Size:";
                cmbSize.Items.Clear();
                foreach (IconSize size in Enum.GetValues(typeof(IconSize)))
                {
                    cmbSize.Items.Add(size);
                }
                IconChar = icon.Char;
                IconSize = icon.IconSize;
                cmbIcon.Visible = true;
                cmbSize.Visible = true;
            }

            if (widget is IconWidget)
            {
                // Same layout as for icon text widgets, filled from this widget's icon list and
                // Size.
                IconWidget icon = (IconWidget)widget;

                thicknessBox.Visible = false;
                dashStyleBox.Visible = false;

                thicknessBox.Enabled = false;
                dashStyleBox.Enabled = false;
                cmbIcon.Font = new System.Drawing.Font(IconWidget.IconFontName, cmbIcon.Font.Size + 3);
                cmbIcon.Items.Clear();
                cmbIcon.Items.AddRange(BelbeNix.Charts.Widgets.IconWidget.IconCharList);
                cmbIcon.Location = dashStyleBox.Location;
                cmbSize.Location = thicknessBox.Location;
                lblStyle.Text = "Icon:";
                lblThickness.Text = "Size:";
                cmbSize.Items.Clear();
                foreach (IconSize size in Enum.GetValues(typeof(IconSize)))
                {
                    cmbSize.Items.Add(size);
                }
                IconChar = icon.Char;
                IconSize = icon.Size;
                cmbIcon.Visible = true;
                cmbSize.Visible = true;
            }


			// Horz ruler bars
            if (widget is HorzRulerWidget)
            {
                // The two pickers are assumed to be the first two entries in controls. The bar
                // count is written before its change handler is attached, so the initial value
                // does not move the dates.
                _suppressDateEdit = true;
                DateTime date0 = ((DateTimePicker)this.controls[0]).Value;
                DateTime date1 = ((DateTimePicker)this.controls[1]).Value;
                int bars = widget.TimeAxis.TicksBetween(date0, date1, TimeDelta.Bars);
                txtSetting1.Text = bars.ToString();
                txtSetting1.TextChanged += new EventHandler(HorzRulerBars_TextChanged);
                // Moves txtSetting1 off the hidden tab into the next parameter row labelled Bars.
                AddControls("Bars", txtSetting1);

                // A generated check box, placed 10 pixels to the right of the bar count. Its
                // handler is attached before Checked is set, so a true value from the widget
                // reaches the IncludeStartBar field.
                CheckBox chk = new CheckBox();
                chk.Location = txtSetting1.Location;
                chk.Name = "chkbx";
                chk.Size = new System.Drawing.Size(160, 16);
                chk.CheckedChanged += new EventHandler(IncludeStartBarChanged);
                chk.Text = "Include Start Bar";
                chk.Visible = true;
                chk.Left = txtSetting1.Left + txtSetting1.Size.Width + 10;
                chk.Top = txtSetting1.Top;
                chk.Checked = ((HorzRulerWidget)widget).IncludeStartBar;
                parameterPanel.Controls.Add(chk);
                _suppressDateEdit = false;
            }

			// Line widgets - 
			if (widget is LineWidget)
			{
				// Line widgets use the two style check boxes as Begin and End arrow options under
				// a relabelled caption, with the size combo below them.
				LineWidget lw = (LineWidget)widget;

                chkStyle1.Text = "Begin";
                chkStyle1.Visible = true;
                chkStyle1.Left = lblTransparency.Left + 10;
                chkStyle1.Top = lblTransparency.Top + 18;
                chkStyle2.Text = "End";
                chkStyle2.Visible = true;
                chkStyle2.Top = chkStyle1.Top;
                chkStyle2.Left = chkStyle1.Left + 55;
                lblTransparency.Visible = true;
                lblTransparency.Text = "Arrow:";
                cmbSize.Visible = true;
				
                cmbSize.Top = chkStyle2.Top + 18;
				cmbSize.Left = chkStyle1.Left;
				// The size combo is given the IconSize values so IconSize can select the widget's
				// size by value.
				cmbSize.Width = 94;	// Half length to leave room for box to left.
				foreach (IconSize size in Enum.GetValues(typeof(IconSize)))
				{
					cmbSize.Items.Add(size);
				}
				chkStyle1.Checked = lw.BeginArrow;
				chkStyle2.Checked = lw.EndArrow;
				IconSize = lw.IconSize;
			}


			// Worman triangle
			if (widget is WormaldTriangleWidget)
			{
				// Triangles put the two style check boxes on the rows used by the extend check
				// boxes.
				WormaldTriangleWidget tri = (WormaldTriangleWidget)widget;
				chkStyle1.Text = "Interact with other triangles";
				chkStyle1.Top = chkExtendForward.Top;
				chkStyle1.Visible = true;
				chkStyle2.Text = "Show spine line";
				chkStyle2.Top = chkExtendBackward.Top;
				chkStyle2.Visible = true;
				WormaldInterract = tri.Interact;
				WormaldShowSpine = tri.ShowSpine;
			}

			// Tirone widget.
			if (widget is TironeLevelsWidget)
			{
				TironeLevelsWidget tirone = (TironeLevelsWidget)widget;

                // The mode combo moves onto the parameter panel as its own row.
                TironeMode = tirone.TironeMode;
                AddControls("Mode", cmbTirone);
			}

			// Linear regression
			if (widget is LinearRegressionWidget)
			{
				LinearRegressionWidget re = (LinearRegressionWidget)widget;

				// Only standard deviation and standard error channels get a factor box. Other
				// channels leave txtSetting1 off the panel, and ApplyChanges and
				// CollectCurrentSettings test for that.
				if (re.Channel == LinearRegressionWidget.ChannelType.StdDev || re.Channel == LinearRegressionWidget.ChannelType.StdErr)
				{
                    LinRegFactor = re.Factor;
					if (re.Channel == LinearRegressionWidget.ChannelType.StdDev)
					{
						AddControls("Standard Devs", txtSetting1);
					}
					else
					{
						AddControls("Standard Errors", txtSetting1);
					}
				}
			}

			// Spiral widget
			if (widget is SpiralWidget)
			{
				SpiralWidget spiral = (SpiralWidget)widget;

				// Ratio goes in txtSetting1 and the direction combo follows it on the panel.
				SpiralRatio = spiral.Ratio;
				SpiralDirection = spiral.Direction;
				AddControls("Ratio", txtSetting1);
				AddControls("Direction", cmbSpiralDirection);
			}

            // Fischer's ellipse
            if (widget is FischersEllipseWidget)
            {
                FischersEllipseWidget fe = (FischersEllipseWidget)widget;
                // The axis ratio combo lists the preset ratios as text but stays editable, so any
                // ratio can be typed.
                cmbAxisRatio.Items.Clear();
                foreach (float ratio in FischersEllipseWidget.PhiRatios)
                {
                    cmbAxisRatio.Items.Add(ratio.ToString());
                }
                AxisRatio = fe.Ratio;
                AddControls("Axis Ratio", cmbAxisRatio);
            }

            if (widget is CycleLinesWidget)
            {
                // The cycle period reuses txtSetting1.
                txtSetting1.Text = ((CycleLinesWidget)widget).Cycle.ToString();
                AddControls("Cycle Period", txtSetting1);
            }

            // Cycle widget
            if (widget is CycleWidget)
			{
				CycleWidget cycle = (CycleWidget)widget;

                // Three rows: cycle length in txtSetting1, orb percent in txtSetting2 and the
                // mid-cycle check box.
                OrbPercent = cycle.Orb;
                MidCycle = cycle.MidCycle;
                txtSetting1.Text = cycle.Cycle.ToString();
                AddControls("Cycle Length", txtSetting1);
                AddControls("Orb %", txtSetting2);
                AddControls("Mid cycle", chkSetting1);
			}
		
			// Cycle Analysis
			if (widget is CycleAnalysisWidget)
			{
				CycleAnalysisWidget cycle = (CycleAnalysisWidget)widget;

                // The level reuses txtSetting1; ValidateForm requires it to be a whole number of
                // at least 1.
                txtSetting1.Text = cycle.Level.ToString();
                AddControls("Level", txtSetting1);
			}

			// Count back
			if (widget is CountBackWidget)
			{
				CountBackWidget cb = (CountBackWidget)widget;

				// The count goes in txtSetting1 and the method combo follows.
				CountBack = cb.CountBack;
				CountBackMethod = cb.CountBackMethod;
				AddControls("Count Back", txtSetting1);
				AddControls("Method", cmbCountBack);
			}

			// Gann lines
			if (widget is GannLineWidget)
			{
				GannLineWidget gann = (GannLineWidget)widget;

                // Rise and run reuse the two setting text boxes; ValidateForm requires run to be a
                // whole number.
                txtSetting1.Text = gann.Rise.ToString();
                txtSetting2.Text = gann.Run.ToString();
                AddControls("Rise", txtSetting1);
                AddControls("Run", txtSetting2);
			}

			// Angle line widget
			if (widget is AngleLineWidget)
			{
				AngleLineWidget angle = (AngleLineWidget)widget;

				// The degree sign is removed for editing, and the list item is selected only on an
				// exact match. The whole angle panel becomes one row and keeps its own size.
				txtAngle.Text = angle.AngleText.Replace("°", "");
                if (lstAngles.Items.Contains(txtAngle.Text))
                {
                    lstAngles.SelectedItem = txtAngle.Text;
                }

                AddControls("Angle", panelAngle);
			}


			// IPropertyMultiPen
			if (widget is IPropertyMultiPen)
			{
				// Multi-pen widgets move the style controls down 84 pixels so the pen list fits at
				// the top.
				IPropertyMultiPen mp = (IPropertyMultiPen)widget;

                lblColor.Top += 84;
                lblStyle.Top += 84;
                lblThickness.Top += 84;
                colorBox.Top += 84;
                dashStyleBox.Top += 84;
                thicknessBox.Top += 84;

				lblTransparency.Top = 16;
				lblTransparency.Text = "Styled items:";
				lblTransparency.Visible = true;
                lstPens.Top = 32;

				foreach (PenInfo pi in mp.Pens)
				{
					lstPens.Items.Add(pi);
				}
				// Selecting the first pen loads it into the style boxes through
				// lstPens_SelectedIndexChanged; the widget must have at least one pen, since index
				// 0 on an empty list throws.
				lstPens.SelectedIndex = 0;
				lstPens.Visible = true;
            }

			// IPropertyMultiPane
			chkMultiPane.Visible = widget is IPropertyMultiPane;
			if (widget is IPropertyMultiPane)
			{
				IPropertyMultiPane lw = (IPropertyMultiPane)widget;

                // Takes the next row of the extend stack, as the other stacked check boxes below
                // do.
                chkMultiPane.Top = topInc;
                topInc += heightInc;

				MultiPane = lw.MultiPane;
            }

			// IPropertyOpacity
			if (widget is IPropertyOpacity)
			{
				IPropertyOpacity io = (IPropertyOpacity)widget;
				// The opacity track bar and its captions are shown only for widgets with opacity.
				WidgetOpacity = io.Opacity;
				lblTransparency.Visible = true;
				trkTransparency.Visible = true;
				lblTransparent.Visible = true;
				lblOpaque.Visible = true;
			}

			// Text boxes.
			if (widget is IPropertyTextBox)
			{
				IPropertyTextBox tb = (IPropertyTextBox)widget;

				// Widgets without text box properties lose the Border tab.
				TextBorderColor = tb.BorderColor;
				ShowTextBorder = tb.ShowBorder;
				TextBackgroundColor = tb.BackgroundColor;
				ShowTextBackground = tb.ShowBackground;
			}
			else
			{
				tabControl.TabPages.Remove(tabTextBorder);
			}


			// Extended forward.
			chkExtendForward.Visible = widget is IPropertyExtendForward;
			if (widget is IPropertyExtendForward)
			{
				IPropertyExtendForward ecw = (IPropertyExtendForward)widget;

                chkExtendForward.Top = topInc;
                topInc += heightInc;

				ExtendForward = ecw.ExtendForward;
			}

			// Extended backward.
			chkExtendBackward.Visible = widget is IPropertyExtendBackward;
			if (widget is IPropertyExtendBackward)
			{
				IPropertyExtendBackward ecw = (IPropertyExtendBackward)widget;

                chkExtendBackward.Top = topInc;
                topInc += heightInc;

				ExtendBackward = ecw.ExtendBackward;
			}

			// Tick Type
			if (widget is IPropertyTickType)
			{
				IPropertyTickType cb = (IPropertyTickType)widget;
				// Counting by calendar days is offered only on daily charts; on other periods the
				// panel is disabled and shows Bars.
				AddControls("Counted by", panelTickType);
				panelTickType.Enabled = widget.TimeAxis.Period == Period.Daily;
				if (panelTickType.Enabled)
				{
					TickType = cb.TickType;
				}
				else
				{
					TickType = TimeDelta.Bars;
				}
			}

			// Labels.
			panelLabels.Visible = widget is IPropertyLabels;
			if (widget is IPropertyLabels)
			{
				IPropertyLabels lw = (IPropertyLabels)widget;
				// Label font and note font share curFont through WidgetFont.
				ShowLabels = lw.ShowLabels;
				WidgetFont = lw.Font;
                // The labels panel goes below the stacked check boxes; topInc is not advanced
                // after it.
                panelLabels.Top = topInc;
			}

			// Levels
			if (!(widget is IPropertyLevels))
			{
				tabControl.TabPages.Remove(tabLevels);
			}
			else
			{
				IPropertyLevels lw = (IPropertyLevels)widget;

				// The template combo is sorted, so templates are located by name and never by
				// position.
				_templates = LevelTemplates.LoadTemplates(lw.LevelCategory);
				foreach (string name in _templates.Keys)
				{
					cmbLevelTemplate.Items.Add(name);
				}

				// Level colours are first brought in line with the pen colour; the setter then
				// copies clones of the widget's levels into the list.
				lw.LevelCollection.UpdateColor(widget.Pen.Color);
				CurrentLevels = lw.LevelCollection;
				// Selects the matching template or Custom. Either selection fires
				// cmbLevelTemplate_SelectedIndexChanged, which marks the levels changed, so the
				// flag is cleared again below.
				FindMatchingTemplate();

				// Captions use the widget's level name; a level name of Fan would give the tab
				// Fans.
				lblLevelTemplate.Text = lw.LevelName + " Templates:";
				tabLevels.Text = lw.LevelName + "s";
				lblLevels.Text = lw.LevelName + "s:";
				lblLevel.Text = lw.LevelName + ":";

				lblLevPercent.Visible = lw.LevelCategory == LevelCategory.Percent;

				// Nothing has been edited yet, so ApplyChanges will leave the widget's levels as
				// they are.
				_levelsChanged = false;
			}


			// Sort out missing controls / labels.
			AdjustControlPosition();


			// Final bits and bobs.
			cmdApply.Enabled = false;
			// The hidden tab only supplies the shared controls that AddControls moves; whatever
			// was not moved goes with it. It is removed last so every move above can still find
			// its control.
			tabControl.TabPages.Remove(tabDummy1);
			tabControl.SelectedIndex = 0;
		}


		/// <summary>
		/// Checks each field in turn and returns the result of Message.PropError for the first bad
		/// one, so later checks are skipped; true means every field parsed and passed its range
		/// rule.
		/// </summary>
		private bool ValidateForm()
		{
			if (widget.VirtualPoints.Length != 0)
			{
				// Same walk as AlwaysSnap: pickers are skipped by advancing the index, and each
				// point's value box must parse to a normal double.
				int index = widget.VirtualPoints[0] is VertVirtualPoint ? 0 : FirstDateTimePicker;
				foreach (VirtualPoint vtp in widget.VirtualPoints)
				{
					if (!(vtp is VertVirtualPoint))
					{
						index++;
					}
					if (!(vtp is HorzVirtualPoint))
					{
						try
						{
							if (!MathUtils.IsNormalDouble((double.Parse(((TextBox)controls[index++]).Text))))
							{
								throw new Exception();
							}
						}
						catch
						{
							// The message names the point and the axis's value name.
							return Message.PropError("Please enter a valid value for:\n" + vtp.NamePlusSpace + widget.ValueAxis.ValueName);
						}
					}
				}
			}

			// Separate validation for AngleLineWidget.
			if (widget is AngleLineWidget)
			{
				bool ok = true;
				try
				{
					// All this fiddling to parse a ratio => angle, ig the string is a fraction.
					// Separate out the number/number.
					string[] items = txtAngle.Text.Replace("/", "x").Trim().Split('x');
					// After / is turned into x, 1/2 splits into 1 and 2. One part must be an angle
					// from -360 to 360. Two parts must each parse as integers. Three or more, as
					// in 1x2x3, fail.
					if (items.Length == 1)
					{
						// Try as an angle.
						double dbl = double.Parse(txtAngle.Text);
						if (dbl < -360 || dbl > 360 || !MathUtils.IsNormalDouble(dbl))
						{
							ok = false;
						}
					}
					else if (items.Length == 2)
					{
						// Try as a ratio.

						int n1 = System.Int32.Parse(items[0].Trim());
						int n2 = System.Int32.Parse(items[1].Trim());
					}
					else
					{
						ok = false;
					}
				}
				catch
				{
					ok = false;
				}
				if (!ok)
				{
					return Message.PropError("Please enter a valid angle between -180 and 180.\r\nOr a ratio of the form 1x2, 2x1 or 1/2.");
				}
			}

			// Separate validation for trend band/trend swing band.
			if (widget is TrendBandWidget)
			{
				try
				{
					// The band size must parse as a normal double, whether points or percent is
					// chosen.
					if (!MathUtils.IsNormalDouble(double.Parse(txtPointsPercent.Text)))
					{
						throw new Exception();
					}
				}
				catch
				{
					return Message.PropError("Please enter a valid value for band size");
				}
			}


			// Validate TextBox 1.
			if (this.parameterPanel.Controls.Contains(this.txtSetting1))
            {
                // The error wording starts as value and becomes whole number once the double parse
                // passes. For count back, 2.5 parses as a double but fails Int32.Parse, giving
                // "Please enter a valid whole number for Count Back".
                string type = "value";
                try
                {
                    double dbl = System.Double.Parse(txtSetting1.Text);
                    if (!MathUtils.IsNormalDouble(dbl))
                    {
                        throw new Exception();
                    }
                    type = "whole number";
                    if (widget is CountBackWidget || widget is CycleAnalysisWidget || widget is CycleLinesWidget || widget is CycleWidget)
                    {

                        int nCount = System.Int32.Parse(txtSetting1.Text);
                        // Count back needs at least 2, cycle analysis levels at least 1, and
                        // spiral ratios above zero.
                        if (widget is CountBackWidget && nCount < 2)
                        {
                            return Message.PropError("Count Back must be at least 2.");
                        }
                        if (widget is CycleAnalysisWidget && nCount <= 0)
                        {
                            return Message.PropError("Level must be at least 1.\r\nTip: If you need a smaller level, right click\r\non one of the pegs and select promote group\r\nthen promote all to move all pegs up.");
                        }
                    }
                    if (widget is SpiralWidget && dbl <= 0)
                    {
                        return Message.PropError("Spiral ratio must be greater than zero.");
                    }
                }
                catch
                {
                     // The field name comes from the label stored in the box's Tag, with the colon
                     // removed.
                     return Message.PropError("Please enter a valid " + type + " for " + ((Label)this.txtSetting1.Tag).Text.Replace(":",""));
               }
            }

			// Check text box 2.
			if (this.parameterPanel.Controls.Contains(this.txtSetting2))
			{
				// Gann run must also be a whole number; other uses of txtSetting2 only need a
				// normal double.
				string type = "value";
				try
				{
					double dbl = System.Double.Parse(txtSetting2.Text);
					if (!MathUtils.IsNormalDouble(dbl))
					{
						throw new Exception();
					}
					type = "whole number";
					if (widget is GannLineWidget)
					{
						int nCount = System.Int32.Parse(txtSetting2.Text);
					}
				}
				catch
				{
					return Message.PropError("Please enter a valid " + type + " for " + ((Label)this.txtSetting2.Tag).Text.Replace(":", ""));
				}
			}

			// Axis/ratio for FE.
			if (this.parameterPanel.Controls.Contains(this.cmbAxisRatio))
			{
				// The axis ratio must be a float above zero.
				try
				{
					float val = float.Parse(cmbAxisRatio.Text);
					if ((val <= 0) || !MathUtils.IsNormalFloat(val))
					{
						throw new System.ApplicationException();
					}
				}
				catch
				{
					return Message.PropError("Please enter a valid ellipse axis ratio, greater than zero.");
				}
			}


			return true;
		}

		private void ApplyChanges()
		{
			// Deal with changes on style tab, but not which have an Apply option.
			if (widget.Pen != null && !(widget is TextWidget) && !(widget is IPropertyMultiPen))
			{
				// Cycle analysis widgets get their colour later, and only when it differs; the
				// pen's width and dashes are copied from the style controls here.
				if (!(widget is CycleAnalysisWidget))
				{
					widget.Color = WidgetColor;
				}
				widget.Pen.Width = Thickness;
				widget.Pen.DashStyle = WidgetDash.DashStyle;
				widget.Pen.DashPattern = WidgetDash.DashPattern;
			}


			// Swing labels.
			if (widget is SwingLineWidget)
			{
				((SwingLineWidget)widget).LabelType = SwingTrendLabelSetType;
			}

			
			// Screen positions.
			if (widget.VirtualPoints.Length != 0)
			{
				// Snap to prices - make sure not changed later.
				if (AlwaysSnap)
				{
					// Snapping rewrites the value boxes before they are read below, so the snapped
					// prices are the ones applied.
					SnapValues();
				}
				widget.AlwaysSnap = AlwaysSnap;

				// Same positional walk as ValidateForm: dates come from the pickers and values are
				// rounded by the widget's value axis.
				int index = widget.VirtualPoints[0] is VertVirtualPoint ? 0 : FirstDateTimePicker;
				foreach (VirtualPoint vtp in widget.VirtualPoints)
				{
					if (!(vtp is VertVirtualPoint))
					{
						vtp.X = ((DateTimePicker)controls[index++]).Value;
					}
					if (!(vtp is HorzVirtualPoint))
					{
						vtp.Y = widget.ValueAxis.Round(double.Parse(((TextBox)controls[index++]).Text));
					}
				}
				// Called once after every point is updated.
				widget.VirtualPointsChanged();
			}

			// Set text widget properties.
			if (widget is TextWidget)
			{
				// Text and the minimised state are assigned only when they differ, and the font
				// only when SameValue reports a difference.
				TextWidget tw = (TextWidget)widget;
				if (tw.Text != TextNotes)
				{
					tw.Text = TextNotes;
				}
				if (tw.Minimised != MinimiseNote)
				{
					tw.Minimised = MinimiseNote;
				}
                tw.AnchorToDate = AnchorToDate;
				tw.Pen.Color = TextColor;
				if (!tw.Font.SameValue(WidgetFont))
				{
					tw.Font = WidgetFont;
				}
			}

			// Horz ruler bars
			if (widget is HorzRulerWidget)
			{
				((HorzRulerWidget)widget).IncludeStartBar = this.IncludeStartBar;
			}

			// Line widget 
			if (widget is LineWidget)
			{
				// Arrow options and size come back from the controls the line layout reused.
				LineWidget lw = (LineWidget)widget;
				lw.BeginArrow = chkStyle1.Checked;
				lw.EndArrow = chkStyle2.Checked;
				lw.IconSize = IconSize;
			}

			// Icon widget
			if (widget is IconWidget)
			{
				IconWidget iw = (IconWidget)widget;
                iw.Char = IconChar;
				iw.Size = IconSize;
			}

            // Icon widget.
            if (widget is IconTextWidget)
            {
                IconTextWidget iw = (IconTextWidget)widget;

                // Icon text widgets take the colour box as their icon colour and still copy the
                // pen settings.
                iw.Char = IconChar;
                if (iw.IconSize != IconSize)
                {
                    iw.IconSize = IconSize;
                }
                iw.IconColor = WidgetColor;
                widget.Pen.Width = Thickness;
                widget.Pen.DashStyle = WidgetDash.DashStyle;
                widget.Pen.DashPattern = WidgetDash.DashPattern;

            }

			// Worman triangle
			if (widget is WormaldTriangleWidget)
			{
				WormaldTriangleWidget tri = (WormaldTriangleWidget)widget;
				tri.Interact = WormaldInterract;
				tri.ShowSpine = WormaldShowSpine;
			}

			// Tirone levels
			if (widget is TironeLevelsWidget)
			{
				TironeLevelsWidget tirone = (TironeLevelsWidget)widget;
				// Mode combo back to the widget.
				tirone.TironeMode = TironeMode;
			}


			// Linear regression widget
			if (widget is LinearRegressionWidget && this.parameterPanel.Controls.Contains(this.txtSetting1))
			{
				((LinearRegressionWidget)widget).Factor = LinRegFactor;
			}

			// Spiral widget
			if (widget is SpiralWidget && this.parameterPanel.Controls.Contains(this.txtSetting1))
			{
				// The spiral is written only when its ratio box is on the panel.
				SpiralWidget spiral = (SpiralWidget)widget;
				spiral.Ratio = SpiralRatio;
				spiral.Direction = SpiralDirection;
			}

            // FischersEllipseWidget
            if (widget is FischersEllipseWidget)
            {
                FischersEllipseWidget fe = (FischersEllipseWidget)widget;
                // AxisRatio parses whatever is in the combo, listed or typed.
                fe.Ratio = AxisRatio;
            }

            if (widget is CycleLinesWidget)
            {
                ((CycleLinesWidget)widget).Cycle = int.Parse(txtSetting1.Text);
            }

            if (widget is TrendRulerWidget)
            {
                ((TrendRulerWidget)widget).SetAnchor();
            }

			// Cycle widget
			if (widget is CycleWidget)
			{
				// Cycle length is parsed as an integer, orb and mid-cycle come from their
				// properties.
				CycleWidget cycle = (widget as CycleWidget);
                cycle.Cycle = int.Parse(txtSetting1.Text);
				cycle.Orb = OrbPercent;
				cycle.MidCycle = MidCycle;
			}

			// Cycle Analysis
			if (widget is CycleAnalysisWidget)
			{
				CycleAnalysisWidget cycle = (CycleAnalysisWidget)widget;
				int oldLevel = cycle.Level;
				int newLevel = System.Int32.Parse(txtSetting1.Text);
				// The colour is compared before the level is set and applied only when it differs.
				bool setColor = (cycle.Color != colorBox.Color);
				cycle.Level = Int32.Parse(txtSetting1.Text);
				if (setColor)
				{
					cycle.Color = colorBox.Color;
				}
			}

			// Count back
			if (widget is CountBackWidget)
			{
				CountBackWidget cb = (CountBackWidget)widget;
				cb.CountBack = CountBack;
				cb.CountBackMethod = CountBackMethod;
			}

			// Gann lines
			if (widget is GannLineWidget)
			{
				GannLineWidget gann = (GannLineWidget)widget;
				gann.Rise = double.Parse(txtSetting1.Text);
				gann.Run = Int32.Parse(txtSetting2.Text);
			}

			// Angle line widget
			if (widget is AngleLineWidget)
			{
				// Set degrees if the value is an angle or a ratio like 1x1, 2x3 etc. Accepts ratio eventhough not shown in list.
				AngleLineWidget angle = (AngleLineWidget)widget;
				// One part is an angle in degrees. Two parts are rise by run converted with Atan2:
				// 1x2 gives about 26.565, 2x1 about 63.435 and -1x1 gives -45. Only ratios are
				// stored back as AngleText.
				string angleTxt = txtAngle.Text.Replace("/", "x").Trim();
				string[] items = angleTxt.Split('x');
				double degrees;
				if (items.Length == 1)
				{
					// Just an angle.
					degrees = double.Parse(angleTxt);
					angle.Angle = degrees;
				}

				if (items.Length == 2)
				{
					// Try as a ratio.
					int n1 = System.Int32.Parse(items[0].Trim());
					int n2 = System.Int32.Parse(items[1].Trim());
					degrees = (Math.Atan2(n1, n2) * 180) / System.Math.PI;
					angle.Angle = degrees;
					angle.AngleText = txtAngle.Text;
				}
			}

			// Band size - Trend band or swing trend band.
			if (widget is TrendBandWidget)
			{
				((TrendBandWidget)widget).BandSizeInfo = BandSizeInfo;
			}
			else if (widget is SwingTrendBandWidget)
			{
				((SwingTrendBandWidget)widget).BandSizeInfo = BandSizeInfo;
			}

            // IPropertyMultiPen
            if (widget is IPropertyMultiPen)
            {
                // The list holds the PenInfo objects edited in place by PenPropertyChanged, in the
                // order they were read from mp.Pens, and each one is copied back into the same
                // slot of the pens array.
                IPropertyMultiPen mp = (IPropertyMultiPen)widget;

                PenInfo[] pi = mp.Pens;

                for (int i = 0; i < pi.Length; i++)
                {
                    pi[i] = (PenInfo)lstPens.Items[i];
                }
            }


            // IPropertyMultiPane
            if (widget is IPropertyMultiPane)
            {
                IPropertyMultiPane lw = (IPropertyMultiPane)widget;
                lw.MultiPane = MultiPane;
            }


            // IPropertyOpacity
			if (widget is IPropertyOpacity)
			{
				IPropertyOpacity io = (IPropertyOpacity)widget;
				io.Opacity = WidgetOpacity;
			}


			// IPropertyTextBox
			if (widget is IPropertyTextBox)
			{
				IPropertyTextBox tb = (IPropertyTextBox)widget;
				tb.BorderColor = TextBorderColor;
				tb.ShowBorder = ShowTextBorder;
				tb.BackgroundColor = TextBackgroundColor;
				tb.ShowBackground = ShowTextBackground;
			}

			// IPropertyExtendForward
			if (widget is IPropertyExtendForward)
			{
				IPropertyExtendForward ecw = (IPropertyExtendForward)widget;
				ecw.ExtendForward = ExtendForward;
			}

			// IPropertyExtendBackward
			if (widget is IPropertyExtendBackward)
			{
				IPropertyExtendBackward ecw = (IPropertyExtendBackward)widget;
				ecw.ExtendBackward = ExtendBackward;
			}

			// IPropertyTickType
			if (widget is IPropertyTickType)
			{
				IPropertyTickType cb = (IPropertyTickType)widget;

				// Tick type is written only when the panel was enabled, that is on daily charts.
				if (panelTickType.Enabled)
				{
					cb.TickType = TickType;
				}
			}

			// IPropertyLabels
			if (widget is IPropertyLabels)
			{
				IPropertyLabels lw = (IPropertyLabels)widget;
				lw.ShowLabels = ShowLabels;
				// Labels take the current shared font.
				lw.Font = WidgetFont;
			}

            if (widget is PriceRetracementWidget)
            {
                ((PriceRetracementWidget)widget).RetracementLabelAlignment = LabelAlignmentComboBox.SelectedIndex == 1 ? "right" : "left";
            }

			// IPropertyLevels
			if (widget is IPropertyLevels && _levelsChanged)
			{
				// Clones of the list items replace the widget's levels, and only when something
				// changed.
				IPropertyLevels lw = (IPropertyLevels)widget;
				lw.LevelCollection = CurrentLevels;
			}


			// Advanced.
			widget.SecuritySpecific = chkSecuritySpecific.Checked;
			// The selected plot becomes the scale parent. When adjusting is ticked and the value
			// axis really changes, the widget converts its points, and the value boxes are
			// refilled in the new axis's format so the dialog shows the converted values.
			if (lstScales.SelectedIndex != -1 && !(widget is IPropertyNoValueScale))
			{
				ValueAxis oldScale = widget.ValueAxis;

				Plot newPlot = (Plot)lstScales.Items[lstScales.SelectedIndex];
				widget.ScaleParent = newPlot;

				// If the scale has changed, adjust parameters
				if (chkAdjustToNewScale.Checked && oldScale != newPlot.ValueAxis)
				{
					widget.AdjustToNewScale(oldScale, newPlot.ValueAxis);
					int idx = widget.VirtualPoints.Length == 0 ? 0 : (widget.VirtualPoints[0] is VertVirtualPoint ? 0 : FirstDateTimePicker);
					foreach (VirtualPoint vtp in widget.VirtualPoints)
					{
						if (!(vtp is VertVirtualPoint))
						{
							idx++;
						}
						if (!(vtp is HorzVirtualPoint) && controls[idx] is TextBox)
						{
							string format = widget.ValueAxis != null ? widget.ValueAxis.FormatString : "N3";
                            ((TextBox)controls[idx++]).Text = vtp.Y.ToString(format);
						}
					}
				}
			}

			// Change in plot.
			if (widget.Pane.Chart.isPercentMode && widget.Pane == widget.Pane.Chart.PricePane)
			{
				// In percent mode, a vertical line on the price pane moves the chart's percent
				// start date to the line's time.
				if (widget is VertLineWidget)
				{
					widget.Pane.Chart.PercentStartDate = ((VertLineWidget)widget).Time;
				}
			}

			// Redraw.
			if (widget.Pane != null)
			{
				// Redraws every part of the pane once the changes are in.
				widget.Pane.InvalidateAll();
			}

			// Only bother with first arg.
			if (WidgetPropChanged != null)
			{
				WidgetPropChanged(widget, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
			}
		}

        private void IncludeStartBarChanged(object sender, EventArgs e)
        {
            // Copies the generated check box into the field and marks the dialog as changed.
            IncludeStartBar = ((CheckBox)sender).Checked;
            PropertyChanged();
            return;
        }

		// Events triggerd by changes.
		private void PropertyChanged()
		{
			// An enabled Apply button is the only record that edits are pending; OK relies on it.
			cmdApply.Enabled = true;
		}
		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		// Dialog responses.
		private void cmdOk_Click(object sender, EventArgs e)
		{
			// With nothing pending, OK closes without validating or applying.
			if (cmdApply.Enabled)
			{
				if (!ValidateForm())
				{
					return;
				}
				ApplyChanges();
			}
			// Reached only when validation passed or there was nothing to apply.
			DialogResult = DialogResult.OK;
			Close();
		}
		private void cmdApply_Click(object sender, EventArgs e)
		{
			// After a successful apply the button is disabled until the next edit.
			if (ValidateForm())
			{
				ApplyChanges();
				cmdApply.Enabled = false;
				widget.Pane.InvalidateAll();
			}
		}
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			// Changes already applied with Apply remain on the widget.
			Close();
		}

		// User changes tab.
		private void tabControl_TabIndexChanged(object sender, EventArgs e)
		{
			// On the levels tab there is no accept button, so Enter in the level box adds a level
			// through txtLevel_KeyDown instead of closing the dialog.
			if (tabControl.SelectedTab == tabLevels)
			{
				AcceptButton = null;
			}
			else
			{
				AcceptButton = cmdOk;
			}
		}

		#region ParameterPanel

		/// <summary>
		/// Removes every generated label together with the control whose Tag is that label and
		/// which sits diffOfLebelTextbox pixels above it. Each removal shifts the panel's indexes,
		/// so the scan restarts from the start by setting i to -1.
		/// </summary>
		private void PopulateParameterPanel()
		{
			// clear controls
			// On the assumption that we add controls all the time, we need to remove any.
			for (int i = 0; i < parameterPanel.Controls.Count; i++)
			{
				if (parameterPanel.Controls[i] is Label)
				{
					Label lbl = (Label)parameterPanel.Controls[i];
					if (lbl.Name.StartsWith(labelPrefix))
					{
						parameterPanel.Controls.Remove(lbl);
					}
					for (int j = 0; j < parameterPanel.Controls.Count; j++)
					{
						if (parameterPanel.Controls[j].Tag == lbl)
						{
							if (lbl.Location.Y == parameterPanel.Controls[j].Location.Y + diffOfLebelTextbox)
							{
								if (controls.Contains(parameterPanel.Controls[j]))
								{
									controls.Remove(parameterPanel.Controls[j]);
								}
								parameterPanel.Controls.RemoveAt(j);
								i = -1;
								break;
							}
						}
					}
				}
			}

			// rebuild
			AddPositionControls();

		}

		// Have assumed these are only added at position 0.
		private void AddPositionControls()
		{
			// For periods below Daily, the picker shows the short date plus time. Below Hourly the
			// minutes are real; otherwise they are the literal 00, so an hourly bar shows as
			// 14:00. Periods below Minutely add seconds.
			string dateFormat = null;

			// Deal with controls for dates specifying position.
			// Check for minute format.
			Period per = widget.TimeAxis.Period;
			bool inMinutes = per < Period.Daily;
			if (inMinutes)
			{
				// Start with the short date format.
				dateFormat = Application.CurrentCulture.DateTimeFormat.ShortDatePattern;
				// Minutes must be two digit width to make the DateTimePicker eqaully wide.
				string widthMM = per < Period.Hourly ? "mm" : "00";
				string seconds = per < Period.Minutely ? ":ss" : "";
				dateFormat += " HH:" + widthMM + seconds;
			}
			// Pickers with a time are 134 pixels wide instead of 104.
			controlSize = new Size(inMinutes ? 134 : 104, 16);

			// Initialise position list.
			controls = new System.Collections.ArrayList();

			// Stop UI refreshes etc.
			this.SuspendLayout();

			// Add controls.
			// Start at top.
			y = startY;

            // The band size panel is added before the points, which is why the index walks start
            // from FirstDateTimePicker instead of 0.
            if (widget is TrendBandWidget)
            {
                BandSizeInfo = ((TrendBandWidget)widget).BandSizeInfo;
                AddControls("Band Size", panelPointsPercent);
            }
            else if (widget is SwingTrendBandWidget)
            {
                BandSizeInfo = ((SwingTrendBandWidget)widget).BandSizeInfo;
                AddControls("Band Size", panelPointsPercent);
            }

			foreach (VirtualPoint vtp in widget.VirtualPoints)
			{
				if (!(vtp is VertVirtualPoint))
				{
					// Each picker is limited to the time axis's absolute range and starts at the
					// point's date.
					DateTimePicker dp = new DateTimePicker();

					// Setup pickers ... old forms & minute-width-independent.
					dp.Format = DateTimePickerFormat.Short;
					dp.Value = vtp.X;
					dp.MinDate = TimeAxis.AbsoluteStart;
					dp.MaxDate = TimeAxis.AbsoluteEnd;
					if (inMinutes)
					{
						dp.Format = DateTimePickerFormat.Custom;
						dp.CustomFormat = dateFormat;
					}

					dp.ValueChanged += new EventHandler(DateParam_ValueChanged);
                    // Labels combine the point's name with Date, or with the axis's value name for
                    // value boxes.
                    string dateName = vtp.NamePlusSpace + "Date";
					AddControls(dateName, dp);
				}

				if (!(vtp is HorzVirtualPoint))
				{
					// Add text boxes.
					TextBox tb = new TextBox();
                    if (widget.ValueAxis != null)
                    {
                        // Values use the axis format, or three decimals when there is no axis.
                        tb.Text = vtp.Y.ToString(widget.ValueAxis.FormatString);
                    }
                    else
                    {
                        tb.Text = vtp.Y.ToString("N3");
                    }

					tb.TextChanged += new EventHandler(ValueParam_ValueChanged);
					string valueStr = vtp.NamePlusSpace + widget.ValueAxis.ValueName;
					AddControls(valueStr, tb);
				}
			}
			// Reenable UI refreshes.
			this.ResumeLayout(true);
		}

		private void DateParam_ValueChanged(object sender, EventArgs e)
		{
            // For a ruler, the bar count is recomputed from the two dates. Setting it runs
            // HorzRulerBars_TextChanged, whose suppression flag keeps the picker it moves from
            // recomputing the count again.
            if (widget is HorzRulerWidget && !_suppressDateEdit)
            {
                DateTime date0 = ((DateTimePicker)this.controls[0]).Value;
                DateTime date1 = ((DateTimePicker)this.controls[1]).Value;
                txtSetting1.Text = widget.TimeAxis.TicksBetween(date0, date1, TimeDelta.Bars).ToString();
                _lastDateControlChanged = sender;
            }
			PropertyChanged();
		}

		private void ValueParam_ValueChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}


        /// <summary>
        /// Moves one end of the ruler to match a typed bar count. If the end picker was changed
        /// last, the start becomes end minus bars; otherwise the end becomes start plus bars. Text
        /// that is not an integer is ignored and the dates stay put.
        /// </summary>
        private void HorzRulerBars_TextChanged(object sender, EventArgs e)
        {
            _suppressDateEdit = true;
            try
            {
                int bars = int.Parse(txtSetting1.Text);
                DateTimePicker dateTimePicker0 = (DateTimePicker)this.controls[0];
                DateTimePicker dateTimePicker1 = (DateTimePicker)this.controls[1];
                if (_lastDateControlChanged == dateTimePicker1)
                {
                    dateTimePicker0.Value = widget.TimeAxis.AddTicks(dateTimePicker1.Value, -bars, TimeDelta.Bars);
                }
                else
                {
                    dateTimePicker1.Value = widget.TimeAxis.AddTicks(dateTimePicker0.Value, bars, TimeDelta.Bars);
                }
            }
            catch
            {
                // ignore
            }
            _suppressDateEdit = false;
        }


		/// <summary>
		/// Adds one labelled row at the current y. The label width grows to the larger of 6 pixels
		/// per character and the current width: Standard Devs: has 14 characters and so needs 84.
		/// The control is pulled off the hidden tab if it is there, placed in the control column,
		/// linked to its label through Tag, and y moves down one row.
		/// </summary>
		private void AddControls(string labelText, Control control)
		{
			// Create a label for this control to label it.
            Label label = new Label();
            label.Name = labelPrefix + labelPos++;
			label.Text = labelText + ":";
			label.Location = new Point(x1, y + diffOfLebelTextbox);

			labelSize = new Size(Math.Max(label.Text.Length * 6, labelSize.Width), labelSize.Height);
			label.Size = labelSize;

			parameterPanel.Controls.Add(label);

			// Position this control, and add to panel and position list.
			if (tabDummy1.Controls.Contains(control))
			{
				tabDummy1.Controls.Remove(control);
			}

			control.Location = new Point(x2, y);
            if (!(control is Panel))
            {
                // Panels keep their own size; other controls get the uniform width.
                control.Size = controlSize;
            }
			control.TabIndex = tabIndex++;
			parameterPanel.Controls.Add(control);
			controls.Add(control);

            control.Tag = label;

			// Increase the y position.
			y += dy;
		}

        /// <summary>
        /// Runs once, while x1 is still -1. Columns come from the first point's name plus Date at 7
        /// pixels per character: Start gives Start Date, 10 characters and 70 pixels, so x2 is 9 +
        /// 70 + 3 = 82.
        /// </summary>
        private void SetLabelSize()
		{
            if (x1 == -1 && widget.VirtualPoints.Length != 0)
            {
                string largeName = widget.VirtualPoints[0].Name + " Date";
				
				x1 = 9;
				labelSize = new Size(largeName.Length * 7, 16);
				x2 = x1 + labelSize.Width + dx;
				controlSize = new Size(104, 16);
			}
		}
		/// <summary>
		/// After every row is added, gives all generated labels the final shared width and moves
		/// each paired control just right of it. With a width of 84, controls start at 9 + 84 + 3 =
		/// 96.
		/// </summary>
		private void AdjustControlPosition()
		{
            int nCount = parameterPanel.Controls.Count;
            for (int i = 0; i < nCount; i++)
            {
                if (parameterPanel.Controls[i] is Label)
                {
                    Label lbl = (Label)parameterPanel.Controls[i];
                    if (lbl.Name.StartsWith(labelPrefix))
                    {
                        lbl.Size = labelSize;
                        for (int j = 0; j < nCount; j++)
                        {
                            if (parameterPanel.Controls[j].Tag == lbl)
                            {
                                if (lbl.Location.Y == parameterPanel.Controls[j].Location.Y + diffOfLebelTextbox)
                                {
                                    parameterPanel.Controls[j].Location = new Point(lbl.Location.X + labelSize.Width + dx,
                                        parameterPanel.Controls[j].Location.Y);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
		}
		#endregion

		// Toolbox panel


		private void lstAngles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Picking from the list copies the item into the angle box. The text then equals the
			// list text, so txtAngle_TextChanged keeps the selection.
			if (lstAngles.SelectedIndex != -1)
			{
				txtAngle.Text = lstAngles.Text;
			}
			PropertyChanged();
		}

		private void txtAngle_TextChanged(object sender, System.EventArgs e)
		{
			// Typed text that no longer matches clears the list selection; the list handler
			// ignores -1.
			if (txtAngle.Text != lstAngles.Text)
			{
				lstAngles.SelectedIndex = -1;
			}
			PropertyChanged();
		}

		private void cmdSnapValues_Click(object sender, EventArgs e)
		{
			// Tells the user whether snapping changed any value.
			if (SnapValues())
			{
				PropertyChanged();
				MessageBox.Show("Values snapped to plot.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("No changes made.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Needs a plot chosen on the scale tab and returns false otherwise. Only points with both
		/// a picker and a value box are snapped. A NaN snap price leaves the box as it is. It
		/// returns true only when some box's text changed, compared as text, so 12.50 against a
		/// snapped 12.5 counts as a change.
		/// </summary>
		private bool SnapValues()
		{
			Plot scaleTo = null;
			if (lstScales.SelectedIndex != -1)
			{
				scaleTo = lstScales.Items[lstScales.SelectedIndex] as Plot;
			}
			if (scaleTo == null)
			{
				return false;
			}

			int index = widget.VirtualPoints[0] is VertVirtualPoint ? 0 : FirstDateTimePicker;
			bool changed = false;
			foreach (VirtualPoint vtp in widget.VirtualPoints)
			{
				// Get pair of controls, if any.
				DateTimePicker dtp = null;
				TextBox box = null;
				if (!(vtp is VertVirtualPoint))
				{
					dtp = (DateTimePicker)controls[index++];
				}
				if (!(vtp is HorzVirtualPoint))
				{
					box = (TextBox)controls[index++];
				}
				if (dtp != null && box != null)
				{
					double y = ChartControl.GetSnapPrice(widget, dtp.Value, scaleTo, 'S');
					if (!double.IsNaN(y))
					{
						if (y.ToString() != box.Text)
						{
							box.Text = y.ToString();
							changed = true;
						}
					}
				}
			}
			return changed;
		}

		private void linkSnap_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MessageBox.Show("When the Snap to Data option is ticked, the prices will always come from the\r\nplot that the tool is scaled with. For example, the closing price on a price plot.\r\nTools can only be snapped to the plot they have specified in the Scale tab.\r\n\r\nTo temporarily snap to price when drawing or moving a tool, drag the tool and hold down\r\nO,H,L,C,V to snap to Open, High, Low, Close, and Volume respectively. Or hold\r\ndown S to snap to an indicator. See the Help notes for more details.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void chkAlwaysSnap_CheckedChanged(object sender, EventArgs e)
		{
			// The setter re-lays-out the snap controls and toggles the value boxes.
			AlwaysSnap = chkAlwaysSnap.Checked;
			PropertyChanged();
		}

		private void cmdLabelFont_Click(object sender, EventArgs e)
		{
			// Replaces curFont only when the dialog was not cancelled.
			fontDialog.Font = curFont;
			if (fontDialog.ShowDialog(this) != DialogResult.Cancel)
			{
				curFont = fontDialog.Font;
				PropertyChanged();
			}
		}

		private void chkShowLabels_CheckedChanged(object sender, EventArgs e)
		{
			// The label set combo of swing widgets follows the show labels box too.
			cmdLabelFont.Enabled = chkShowLabels.Checked;
			if (widget is SwingLineWidget)
			{
                cmbSwingTrendLabelSet.Enabled = chkShowLabels.Checked;
			}
			PropertyChanged();
		}

		private void cmbIcon_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Each item is drawn in the combo's icon font.
			e.DrawBackground();
			if (e.Index != -1)
			{
				using (Brush brush = new SolidBrush(e.ForeColor))
				{
					e.Graphics.DrawString(cmbIcon.Items[e.Index].ToString(), cmbIcon.Font, brush, e.Bounds);
				}
			}
			e.DrawFocusRectangle();
		}

		// For widgets with multiple pens - copy to picture boxes.
		private void lstPens_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Loads the selected pen into the three style boxes, then redraws so the new selection
			// shows in the highlight colour.
			if (lstPens.SelectedIndex == -1)
			{
				return;
			}
			PenInfo pi = (PenInfo)lstPens.Items[lstPens.SelectedIndex];
			colorBox.Color = pi.Color;
			thicknessBox.Thickness = (int)pi.Width;
			dashStyleBox.Dash = new Dash(pi.DashStyle, pi.DashPattern);
			lstPens.Invalidate();
		}

		// Used when "used multiple" pens is shown.
		private void PenPropertyChanged(object sender, EventArgs e)
		{
			// Pen edits are mirrored into the text colour box. For multi-pen widgets the selected
			// PenInfo is changed in place and the list is redrawn in its new colour.
			colorText.Color = colorBox.Color;
			PropertyChanged();
			if (widget is IPropertyMultiPen)
			{
				if (lstPens.SelectedIndex == -1)
				{
					return;
				}
				PenInfo pi = (PenInfo)lstPens.Items[lstPens.SelectedIndex];
				pi.Color = colorBox.Color;
				pi.Width = thicknessBox.Thickness;
				pi.DashStyle = dashStyleBox.Dash.DashStyle;
				pi.DashPattern = dashStyleBox.Dash.DashPattern;
				lstPens.Invalidate();
			}
		}

		private void lstPens_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			e.DrawBackground();

			// Names come from the widget. The selected row uses the highlight text colour, other
			// rows their own pen colour.
			if (e.Index > -1 && widget is IPropertyMultiPen)
			{
				// Item color, or highligh if selected.
				string item = ((IPropertyMultiPen)widget).PenName(e.Index);
				Color col = e.ForeColor;
				if (e.Index != lstPens.SelectedIndex)
				{
					col = ((PenInfo)lstPens.Items[e.Index]).Color;
				}

				// Write
				using (Brush brush = new SolidBrush(col))
				{
					e.Graphics.DrawString(item, e.Font, brush, e.Bounds);
				}

			}

			e.DrawFocusRectangle();
		}

		private void colorText_ColorChanged(object sender, EventArgs e)
		{
			// The text colour also feeds the style colour box, keeping the note's text and pen
			// colours together.
			txtText.ForeColor = colorText.Color;
			colorBox.Color = colorText.Color;
			PropertyChanged();
		}

		// Note font
		private void cmdEditFont_Click(object sender, EventArgs e)
		{
			// setup current font as start font.
			fontDialog.Font = curFont;

			// Starts from curFont and, unless cancelled, replaces curFont and the note's preview
			// font. The label font button is wired here too.
			if (fontDialog.ShowDialog(this) != DialogResult.Cancel)
			{
				// choose new font
				curFont = fontDialog.Font;
				txtText.Font = fontDialog.Font;
				PropertyChanged();
			}
		}
		// ctrl-A to select all
		private void txtText_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+A selects the whole note and flags the following KeyPress to be swallowed.
			if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
			{
				txtText.SelectAll();
				e.Handled = true;
				handlePress = true;
			}
		}

		// Suppress beep for Ctrl-A.
		private void txtText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// The flag lasts for one key press only.
			if (handlePress)
			{
				e.Handled = true;
			}
			handlePress = false;
		}


		private void txtLevel_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// new level
			if (e.KeyCode == Keys.Return)
			{
				// Enter in the level box adds a new level.
				cmdAddLevel_Click(cmdAddLevel, System.EventArgs.Empty);
			}
		}

		private void cmdAddLevel_Click(object sender, EventArgs e)
		{
			// new level
			lstLevels.SelectedIndex = lstLevels.Items.Add(new LevelItem(), true);
			_levelsChanged = true;
			UpdateLevelEnabled();

			// propagate changes
			PropertyChanged();

			// enter new level
			txtLevel.SelectAll();
			txtLevel.Focus();
		}

		/// <summary>
		/// After removal the same index stays selected, or the last item when the end was removed:
		/// removing index 4 of 5 selects index 3. Removing the only item leaves no selection.
		/// </summary>
		private void cmdRemoveLevel_Click(object sender, EventArgs e)
		{
			if (lstLevels.SelectedIndex == -1)
			{
				return;
			}

			// remove selected items from lists
			int index = lstLevels.SelectedIndex;
			lstLevels.Items.RemoveAt(lstLevels.SelectedIndex);

			_levelsChanged = true;

			// Changes to propagate.
			PropertyChanged();

			// Adjust selection - either remained at same index (unless was at end), or move to end.
			if (index >= lstLevels.Items.Count)
			{
				index = lstLevels.Items.Count - 1;
			}
			lstLevels.SelectedIndex = index;

			// Update controls
			UpdateLevelEnabled();
		}

		// Load new level from pen..
		private void lstLevels_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateLevels();
		}

		private void lstLevels_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the state changes, so visibility comes from NewValue.
			LevelItem item = (LevelItem)lstLevels.Items[e.Index];
			item.Visible = e.NewValue == CheckState.Checked;
			LevelPropertyChanged();
		}

		/// <summary>
		/// Shows the selected level in the editors. Ratio levels are formatted through the level
		/// category, others as the raw number, and the text is left alone while the user is typing.
		/// </summary>
		private void UpdateLevels()
		{
			if (lstLevels.SelectedIndex == -1)
			{
				return;
			}
			LevelItem item = (LevelItem)lstLevels.Items[lstLevels.SelectedIndex];

			// Avoid infinite loop of sets if txtLevel text box changed.
			if (!_suppress)
			{
				IPropertyLevels lw = (IPropertyLevels)Widget; // property access!!
				if (lw.LevelCategory == LevelCategory.Ratio)
				{
					txtLevel.Text = item.ToString(lw.LevelCategory);
				}
				else
				{
					txtLevel.Text = item.Level.ToString();
				}
			}

			// display properties
			colorLevel.Color = item.Pen.Color;
			thicknessLevel.Thickness = (int)item.Pen.Width;
			styleLevel.Dash = new Dash(item.Pen.DashStyle, item.Pen.DashPattern);
		}

		// Set level to this value.
		private void txtLevel_TextChanged(object sender, EventArgs e)
		{
			// Parses the typed value into the selected level, with _suppress on so the list
			// refresh does not rewrite the box. Reassigning the item to itself refreshes the
			// list's display of it. Text that fails to parse leaves the level unchanged.
			if (_suppress)
			{
				return;
			}
			_suppress = true;
			int index = lstLevels.SelectedIndex;
			if (index == -1)
			{
				return;
			}

			LevelItem level = (LevelItem)lstLevels.Items[index];

			try
			{
				IPropertyLevels lw = (IPropertyLevels)Widget; // property access!!
				level.Level = level.Parse(lw.LevelCategory, txtLevel.Text);
				LevelPropertyChanged();
				// refresh items list - to have value resorted
				lstLevels.Items[index] = lstLevels.Items[index];
			}
			catch
			{
			}

			_suppress = false;
		}

		private void colorLevel_ColorChanged(object sender, EventArgs e)
		{
			if (lstLevels.SelectedIndex == -1)
			{
				return;
			}

			LevelItem level = (LevelItem)lstLevels.Items[lstLevels.SelectedIndex];
			// Colour, dash and thickness edits change the selected level's pen in place.
			level.Pen.Color = colorLevel.Color;
			LevelPropertyChanged();
		}

		private void styleLevel_DashStyleChanged(object sender, EventArgs e)
		{
			if (lstLevels.SelectedIndex == -1)
			{
				return;
			}

			LevelItem level = (LevelItem)lstLevels.Items[lstLevels.SelectedIndex];
			level.Pen.DashStyle = styleLevel.Dash.DashStyle;
			level.Pen.DashPattern = styleLevel.Dash.DashPattern;
			LevelPropertyChanged();
		}

		private void thicknessLevel_ThicknessChanged(object sender, EventArgs e)
		{
			if (lstLevels.SelectedIndex == -1)
			{
				return;
			}

			LevelItem level = (LevelItem)lstLevels.Items[lstLevels.SelectedIndex];
			level.Pen.Width = thicknessLevel.Thickness;
			LevelPropertyChanged();
		}

		// Levels have new value - check template, set changed.
		private void LevelPropertyChanged()
		{
			// Save is offered only for a named template; Custom is never saved under that name.
			_levelsChanged = true;

			// Check template.
			PropertyChanged();
			if (cmbLevelTemplate.SelectedIndex != -1 && (string)cmbLevelTemplate.Items[cmbLevelTemplate.SelectedIndex] != "Custom")
			{
				cmdLevelSave.Enabled = true;
			}
		}

		private void UpdateLevelEnabled()
		{
			// The level editors are usable only while the list has at least one item.
			bool enabled = lstLevels.Items.Count > 0;
			txtLevel.Enabled = enabled;
			colorLevel.Enabled = enabled;
			styleLevel.Enabled = enabled;
			thicknessLevel.Enabled = enabled;
		}

		/// <summary>
		/// After the manager dialog closes, templates are reloaded from storage, the combo rebuilt
		/// and the matching template reselected.
		/// </summary>
		private void cmdLevelManager_Click(object sender, EventArgs e)
		{
			// manage template dialog
			using (LevelTemplateManager ltm = new LevelTemplateManager(((IPropertyLevels)Widget).LevelCategory))
			{
				ltm.LevelWidget = widget;
				ltm.ShowDialog(this);
			}

			// update template combo with any changes
			_templates = LevelTemplates.LoadTemplates(((IPropertyLevels)Widget).LevelCategory);
			cmbLevelTemplate.Items.Clear();
			foreach (string templateName in _templates.Keys)
			{
				cmbLevelTemplate.Items.Add(templateName);
			}
			FindMatchingTemplate();
		}

		// update any changes to template
		private void cmdLevelSave_Click(object sender, EventArgs e)
		{
			// Saves clones of the current list under the selected template name and updates the
			// local copy, then disables Save until the next edit.
			if (cmbLevelTemplate.SelectedIndex == -1)
			{
				return;
			}

			string templateName = (string)cmbLevelTemplate.Items[cmbLevelTemplate.SelectedIndex];
			LevelCollection collection = CurrentLevels;

			// save to main template collection
			IPropertyLevels lw = (IPropertyLevels)Widget;
			LevelTemplates.SaveTemplate(templateName, lw.LevelCategory, collection);
			_templates[templateName] = collection;
			cmdLevelSave.Enabled = false;
		}

		/// <summary>
		/// The list is cleared first, so a new template is saved with no levels. Selecting it in
		/// the combo then loads that empty collection into the list.
		/// </summary>
		private void cmdLevelNew_Click(object sender, EventArgs e)
		{
			using (FormLevelTemplateName ftn = new FormLevelTemplateName())
			{
				ftn.Text = "Template Name";
				ftn.TemplateName = "New Template";
				if (ftn.ShowDialog(this) == DialogResult.OK)
				{
					// Clean out list of levels.
					lstLevels.Items.Clear();
					UpdateLevelEnabled();

					// save the (empty?) levels with template name
					string templateName = ftn.TemplateName;
					LevelCollection collection = CurrentLevels;
					LevelTemplates.SaveTemplate(templateName, ((IPropertyLevels)Widget).LevelCategory, collection);

					// udpate local list
					_templates[templateName] = collection;
					if (!cmbLevelTemplate.Items.Contains(templateName))
					{
						cmbLevelTemplate.Items.Add(templateName);
					}
					cmbLevelTemplate.SelectedIndex = cmbLevelTemplate.Items.IndexOf(templateName);
				}
			}
		}

		// creates new new template with levels
		private void cmdLevelSaveAs_Click(object sender, EventArgs e)
		{
			// Starts the name dialog from the selected template's name, then saves and selects the
			// template as New does, keeping the current levels.
			string currentName = "";
			if (cmbLevelTemplate.SelectedIndex != -1)
			{
				currentName = (string)cmbLevelTemplate.Items[cmbLevelTemplate.SelectedIndex];
			}
			using (FormLevelTemplateName ftn = new FormLevelTemplateName())
			{
				ftn.TemplateName = currentName;
				if (ftn.ShowDialog(this) == DialogResult.OK)
				{
					// save to main template collection
					string templateName = ftn.TemplateName;
					LevelCollection collection = CurrentLevels;

					IPropertyLevels lw = (IPropertyLevels)Widget;
					LevelTemplates.SaveTemplate(templateName, lw.LevelCategory, collection);

					// udpate local list
					_templates[templateName] = collection;
					if (!cmbLevelTemplate.Items.Contains(templateName))
					{
						cmbLevelTemplate.Items.Add(templateName);
					}
					cmbLevelTemplate.SelectedIndex = cmbLevelTemplate.Items.IndexOf(templateName);
				}
			}
		}

		// loads levels with selected template
		private void cmbLevelTemplate_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Loads a clone of the chosen template into the list. The levels count as changed,
			// while Save stays off until they are edited.
			if (cmbLevelTemplate.SelectedIndex == -1)
			{
				return;
			}
			string templateName = (string)cmbLevelTemplate.Items[cmbLevelTemplate.SelectedIndex];
			if (_templates.Contains(templateName))
			{
				CurrentLevels = _templates[templateName];
				_levelsChanged = true;
				cmdLevelSave.Enabled = false;
			}
		}

		// control -> template
		private LevelCollection CurrentLevels
		{
			// Each item is cloned, so the returned collection is independent of the list.
			get
			{
				LevelCollection collection = new LevelCollection();
				collection.Clear();
				foreach (LevelItem li in lstLevels.Items)
				{
					collection.Add(li.Clone());
				}
				return collection;
			}

			// Formats the incoming collection, copies clones into the list with their visible
			// flags, selects the first item when there is one, and refreshes the editors.
			set
			{
				// template -> control
				LevelCollection collection = value;
				collection.SetFormatString();
				lstLevels.Items.Clear();
				foreach (LevelItem li in collection)
				{
					lstLevels.Items.Add(li.Clone(), li.Visible);
				}
				if (collection.Count > 0)
				{
					lstLevels.SelectedIndex = 0;
				}
				UpdateLevelEnabled();
				UpdateLevels();
			}
		}

		// scan template list - set selected template (or none)
		private void FindMatchingTemplate()
		{
			// Selects the first template, in key order, that equals the current levels, otherwise
			// Custom. Any exception is swallowed and the selection stays as it was.
			try
			{
				// scan collections
				LevelCollection collection = CurrentLevels;
				foreach (string templateName in _templates.Keys)
				{
					if (_templates[templateName].Equals(collection))
					{
						cmbLevelTemplate.SelectedIndex = cmbLevelTemplate.Items.IndexOf(templateName);
						cmdLevelSave.Enabled = false;
						return;
					}
				}

				// no template matches
				// so set empty template and save
				SelectCustom();
			}
			catch
			{
				// Added to allow right click fib on MovingAverage to work.
			}
		}

		// Creator a custom template based on the values for the widget.
		private void SelectCustom()
		{
			// Stores the current levels as Custom and selects it. The combo is sorted, so the
			// entry is found by name.
			_templates["Custom"] = CurrentLevels;
			if (!cmbLevelTemplate.Items.Contains("Custom"))
			{
				cmbLevelTemplate.Items.Add("Custom");
			}

			cmbLevelTemplate.SelectedIndex = cmbLevelTemplate.Items.IndexOf("Custom");
			cmdLevelSave.Enabled = false;
		}

		// Custom drawing for check boxen.
		private void lstLevels_DrawItemEx(object sender, CheckedListBoxEx.CheckedDrawItemEventArgs e)
		{
			// Skip if this is not a LevelItem.
			IPropertyLevels lw = (IPropertyLevels)Widget;
			// Draws each level's text in its own pen colour, after its check box.
			e.DrawBackground();
			if (e.Index != -1)
			{
				string text = "";
				if (e.Item is LevelItem)
				{
					text = ((LevelItem)e.Item).ToString(lw.LevelCategory);
				}
				e.DrawCheckbox();
				e.DrawText(text, ((LevelItem)e.Item).Pen.Color);
				e.DrawFocusRectangle();
			}
		}

		/// <summary>
		/// If validation fails, the user can go on with saving turned off. The current settings are
		/// collected, the defaults dialog is shown, and chosen values are loaded back into the
		/// controls; the widget itself changes only on Apply or OK.
		/// </summary>
		private void cmbDefaults_Click(object sender, EventArgs e)
		{
			// Open default manager. Collect all current tool settings to pass to defaults manager, so it can
			// calculate which settings differ from current ones.

			bool canSave = true;
			// Check validation.
			if (!ValidateForm())
			{
				// Give user the option of cancelling and fixing the problem, or saving the settings but without
				// being able to save.
				if (MessageBox.Show("You will not be able to save default until\r\nthese settings have been corrected.\r\nContinue to defaults anyway?", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
				{
					return;
				}
				canSave = false;
			}

			// Collcet properties.
			CollectCurrentSettings();

			using (FormDefaults fd = new FormDefaults())
			{
				fd.DefaultList = _defaults;
				fd.CanSaveSettings = canSave;
				fd.IDefaults = widget;
				fd.ShowDialog(this);
				// Replace with new preset.
				if (fd.ReplaceCurrentSettings)
				{
					ReplaceCurrentSettings();
				}
			}
		}

		private void AddDefault(BelbeNix.BullCharts.Common.Setting setting, object value)
		{
			// Each entry records the widget's registry path and key, the setting, the current
			// value and the factory default.
			_defaults.AddDefault(widget.WidgetRegistryPath, widget.DefaultsRegKey, setting, value, widget.GetFactoryDefaultSetting(setting));
		}
		/// <summary>
		/// Clears the list, then adds one entry for each setting that applies to this widget. Style
		/// values are added only when the style tab is present, the widget has a single pen and the
		/// control is enabled, so icon widgets skip thickness and dashes.
		/// </summary>
		private void CollectCurrentSettings()
		{
			// For each possible setting, find out if it applies, and if so, save it with the equivalent DefaultValue.

			_defaults.Clear();

			// General
			// Check style tab widgets.
			if (tabControl.TabPages.Contains(tabStyle) && !(widget is IPropertyMultiPen))
			{
				if (colorBox.Enabled)
				{
					AddDefault(Setting.Colour, WidgetColor);
				}
				if (thicknessBox.Enabled)
				{
					AddDefault(Setting.Thickness, Thickness);
				}
				if (dashStyleBox.Enabled)
				{
					AddDefault(Setting.Dashes, WidgetDash);
				}
			}

			// Check main tab widgets.
			if (tabControl.TabPages.Contains(tabMain) && chkAlwaysSnap.Enabled)
			{
				AddDefault(Setting.AlwaysSnap, AlwaysSnap);
			}


			// Icons. Just one control ....
			if (widget is LineWidget)
			{
				AddDefault(Setting.IconSize, IconSize);
			}

			// Text.
			if (widget is TextWidget)
			{
				AddDefault(Setting.Font, WidgetFont);
				AddDefault(Setting.Colour, TextColor);
                AddDefault(Setting.AnchorToDate, AnchorToDate);
			}

			// Icons.
			if (widget is IconWidget)
			{
				AddDefault(Setting.IconSize, IconSize);
			}
			if (widget is IconTextWidget)
			{
				AddDefault(Setting.IconSize, IconSize);
			}

			// Worman.
			if (widget is WormaldTriangleWidget)
			{
				AddDefault(Setting.WormaldInteract, WormaldInterract);
				AddDefault(Setting.WormaldShowSpine, WormaldShowSpine);
                AddDefault(Setting.PenInfo, PenInfoArrayXmlStr);
			}

			// Tirone.
			if (widget is TironeLevelsWidget)
			{
				AddDefault(Setting.TironeMode, TironeMode);
			}

			// Linear.
			if (widget is LinearRegressionWidget && parameterPanel.Controls.Contains(this.txtSetting1))
			{
				AddDefault(Setting.Factor, LinRegFactor);
			}

			// Spiral.
			if (widget is SpiralWidget)
			{
				AddDefault(Setting.SpiralRatio, SpiralRatio);
				AddDefault(Setting.SpiralDirection, SpiralDirection);
			}

            // FischersEllipseWidget.
            if (widget is FischersEllipseWidget)
            {
                AddDefault(Setting.AxisRatio, AxisRatio);
            }

            // Cycle widget and cycle analysis.
			if (widget is CycleWidget)
			{
				AddDefault(Setting.Orb, OrbPercent);
				AddDefault(Setting.MidCycle, MidCycle);
			}

			// Count back.
			if (widget is CountBackWidget)
			{
				AddDefault(Setting.CountBack, CountBack);
				AddDefault(Setting.CountBackMethod, CountBackMethod);
			}

			// Swing.
			if (widget is SwingLineWidget)
			{
				AddDefault(Setting.SwingTrendLabelSetType, SwingTrendLabelSetType);
			}

			// Trend and swing trend band.
			if (widget is TrendBandWidget || widget is SwingTrendBandWidget)
			{
				AddDefault(Setting.BandSizeInfo, BandSizeInfo);
			}

            if (widget is PriceRetracementWidget)
            {
                AddDefault(Setting.RetracementLabelAlignment, LabelAlignmentComboBox.SelectedIndex == 1 ? "right" : "left");
            }

			// IPropertyMultiPane
			if (widget is IPropertyMultiPane)
			{
				AddDefault(Setting.MultiPane, MultiPane);
			}

			// IPropertyOpacity
			if (widget is IPropertyOpacity)
			{
				AddDefault(Setting.Opacity, WidgetOpacity);
			}

			// IPropertyTextBox
			if (widget is IPropertyTextBox)
			{
				AddDefault(Setting.TextBoxBorder, ShowTextBorder);
				AddDefault(Setting.BorderColour, TextBorderColor);
				AddDefault(Setting.TextBoxBackground, ShowTextBackground);
				AddDefault(Setting.BackgroundColour, TextBackgroundColor);
			}

			// IPropertyExtendForward
			if (widget is IPropertyExtendForward)
			{
				AddDefault(Setting.ExtendForward, ExtendForward);
			}

			// IPropertyExtendBackward
			if (widget is IPropertyExtendBackward)
			{
				AddDefault(Setting.ExtendBackward, ExtendBackward);
			}

			// IPropertyBeginArrow
			if (widget is IPropertyBeginArrow)
			{
				AddDefault(Setting.BeginArrow, BeginArrow);
			}

			// IPropertyEndArrow
			if (widget is IPropertyEndArrow)
			{
				AddDefault(Setting.EndArrow, EndArrow);
			}

            if (widget is IPropertyIncludeStartBar)
            {
                AddDefault(Setting.IncludeStartBar, IncludeStartBar);
            }


			// IPropertyTickType
			if (widget is IPropertyTickType)
			{
				AddDefault(Setting.TickType, TickType);
			}

			// IPropertyLabels
			if (widget is IPropertyLabels)
			{
				AddDefault(Setting.ShowLabels, ShowLabels);
				AddDefault(Setting.Font, WidgetFont);

				if (widget is TextWidget)
				{
					// Text and label settings share the Font setting and curFont, so a widget with
					// both is rejected.
					throw new ApplicationException("TextWidget unexpectedly implements IPropertyLabels");
				}
			}

			// IPropertyLevels
			if (widget is IPropertyLevels && cmbLevelTemplate.SelectedItem != null)
			{
				// A template name is recorded only when one is selected.
				AddDefault(Setting.LevelTemplateName, cmbLevelTemplate.SelectedItem.ToString());
			}

			// Gann lines
			if (widget is GannLineWidget)
			{
				AddDefault(Setting.Rise, Rise);
				AddDefault(Setting.Run, Run);
			}
		}

		/// <summary>
		/// Marks the dialog changed when there is anything to load, then casts each value to the
		/// type its property expects. Rise and Run go to the shared text boxes only for Gann lines,
		/// and unknown settings are skipped.
		/// </summary>
		private void ReplaceCurrentSettings()
		{
			if (_defaults.Count > 0)
			{
				PropertyChanged();
			}
			foreach (DefaultItem item in _defaults)
			{
				switch (item.Setting)
				{
					case Setting.AlwaysSnap:
						AlwaysSnap = (bool)item.CurrentValue;
						break;
					case Setting.Colour:
						WidgetColor = (Color)item.CurrentValue;
						break;
					case Setting.CountBack:
						CountBack = (int)item.CurrentValue;
						break;
					case Setting.ExtendBackward:
						ExtendBackward = (bool)item.CurrentValue;
						break;
					case Setting.ExtendForward:
						ExtendForward = (bool)item.CurrentValue;
						break;
					case Setting.EndArrow:
						EndArrow = (bool)item.CurrentValue;
						break;
					case Setting.BeginArrow:
						BeginArrow = (bool)item.CurrentValue;
						break;
					case Setting.Font:
						WidgetFont = (FontInfo)item.CurrentValue;
						break;
					case Setting.IconSize:
						IconSize = (BelbeNix.Charts.IconSize)item.CurrentValue;
						break;
					case Setting.WormaldInteract:
						WormaldInterract = (bool)item.CurrentValue;
						break;
					case Setting.Dashes:
						WidgetDash = (Dash)item.CurrentValue;
						break;
					case Setting.Factor:
						LinRegFactor = (double)item.CurrentValue;
						break;
					case Setting.MidCycle:
                        MidCycle = (bool)item.CurrentValue;
						break;
					case Setting.MultiPane:
						MultiPane = (bool)item.CurrentValue;
						break;
					case Setting.Opacity:
						WidgetOpacity = (int)item.CurrentValue;
						break;
					case Setting.Orb:
						OrbPercent = (double)item.CurrentValue;
						break;
					case Setting.AxisRatio:
						AxisRatio = (float)item.CurrentValue;
						break;
					case Setting.ShowLabels:
						ShowLabels = (bool)item.CurrentValue;
						break;
                    case Setting.IncludeStartBar:
                        IncludeStartBar = (bool)item.CurrentValue;
                        break;
					case Setting.WormaldShowSpine:
                        WormaldShowSpine = (bool)item.CurrentValue;
						break;
					case Setting.TextBoxBackground:
						ShowTextBackground = (bool)item.CurrentValue;
						break;
					case Setting.TextBoxBorder:
						ShowTextBorder = (bool)item.CurrentValue;
						break;
					case Setting.SpiralDirection:
						SpiralDirection = (SpiralDirection)item.CurrentValue;
						break;
					case Setting.SpiralRatio:
						SpiralRatio = (double)item.CurrentValue;
						break;
					case Setting.BackgroundColour:
						TextBackgroundColor = (Color)item.CurrentValue;
						break;
					case Setting.BorderColour:
						TextBorderColor = (Color)item.CurrentValue;
						break;
					case Setting.Thickness:
						Thickness = (float)item.CurrentValue;
						break;
					case Setting.TickType:
						TickType = (TimeDelta)item.CurrentValue;
						break;
					case Setting.TironeMode:
						TironeMode = (TironeLevelsWidget.Mode)item.CurrentValue;
						break;
					case Setting.BandSizeInfo:
						BandSizeInfo = (string)item.CurrentValue;
						break;
					case Setting.CountBackMethod:
						CountBackMethod = (CountBackMethod)item.CurrentValue;
                        break;
					case Setting.Rise:
						if (widget is GannLineWidget)
						{
							txtSetting1.Text = item.CurrentValue.ToString();
						}
						break;
					case Setting.Run:
						if (widget is GannLineWidget)
						{
							txtSetting2.Text = item.CurrentValue.ToString();
						}
						break;

					case Setting.LevelTemplateName:
						// Loads the factory level array or the named template, if held, then
						// reselects the matching template.
						if ((string)item.CurrentValue == "")
						{
							CurrentLevels = (LevelCollection)widget.GetFactoryDefaultSetting(Setting.LevelArray);
							FindMatchingTemplate();
						}
						else
						{
							if (_templates[(string)item.CurrentValue] != null)
							{
								CurrentLevels = _templates[(string)item.CurrentValue];
								FindMatchingTemplate();
							}
						}
						break;

					case Setting.AnchorToDate:
						AnchorToDate = (bool)item.CurrentValue;
						break;
					case Setting.SwingTrendLabelSetType:
						SwingTrendLabelSetType = (int)item.CurrentValue;
						break;
					case Setting.RetracementLabelAlignment:
						LabelAlignmentComboBox.SelectedIndex = (string)item.CurrentValue == "right" ? 1 : 0;
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Enables or disables each control directly on the page.
		/// </summary>
		private void EnableTabPage(TabPage page, bool status)
		{
			foreach (object obj in page.Controls)
			{
				((Control)obj).Enabled = status;
			}
		}

		private void chkAnchorToDate_CheckedChanged(object sender, EventArgs e)
		{
			// The parameter controls are usable only while the note is anchored; unanchoring also
			// rebuilds the panel from the widget's stored points.
			EnableTabPage(tabMain, AnchorToDate);

			if (!AnchorToDate)
			{
				PopulateParameterPanel();

			}
			PropertyChanged();
            return;

		}

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of label alignment marks the dialog as changed.
            PropertyChanged();
        }

	}
}
