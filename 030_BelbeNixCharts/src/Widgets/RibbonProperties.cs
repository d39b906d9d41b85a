/*
 * Lets the user view and edit one ribbon pane: its formula parameters and source data set, the
 * horizontal shift and period conversion applied to the script, the ribbon's colours, labels and
 * dividers, and the name, colour, hatch style and tooltip of each ribbon state. Setting the
 * RibbonPane property loads the pane into the controls through UpdateUI. After that, control
 * events set the dirty flags _ribbonPropChanged, _statesChanged and _scriptAdjusterChanged and
 * enable Apply. OK and Apply validate the form, then ApplyChanges turns the flagged changes into
 * one CompoundCommand. State edits are made on the objects Clone() returned, which are held as
 * list box items. They are handed to the pane as RibbonStates on the command. The Defaults button
 * builds a DefaultList from the current control values and writes any values the user picks back
 * into the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BelbeNix.BullCharts;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Charts;
using BelbeNix.Charts.Commands;
using BelbeNix.Charts.Data;
using BelbeNix.Collections.Commands;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// RibbonProperties allows the user to modify the properties of a ribbon plot.
	/// &nbsp;
	/// This window is used to view the formula, change the parameters and data scale,
	/// the ribbon modes, or what colour to use, and so on.
	/// </summary>
	public class RibbonProperties : Form
	{
		private Button cmdApply;
		private Button cmdCancel;
		private Button cmdOk;
		private TabPage tabPageParams;
		private TabPage tabPageFormula;
		private ArgumentEditor argEditor;
		private TabControl tabControl;
		private TabPage tabPageStyle;
		private CheckBox chkShowLabels;
		private CheckBox chkShowDividers;
		private Label label1;
		private ColorBox colorBackground;
		private Label label2;
		private ColorBox colorText;
		private Label label3;
		private ListBox lstRibbonStates;
		private Label label4;
		private Label label5;
		private Label label6;
		private TextBox txtStateName;
		private HorzRule horzRule1;
		private ComboBox cmbStateStyle;
		private ColorBox colorState;
		private SyntaxTextBox rtfFormula;
		private CheckBox chkAsSolidStyle;
		private CheckBox chkBgOnAllPanes;
		private ToolTip toolTip;
		private Panel panelDividerThickness;
		private ThicknessBox dividerThickness;
		private CheckBox chkDivOnAllPanes;
		private Label label7;
		private TabPage tabPageAdvanced;
		private GroupBox groupBoxCalcAdjustments;
		private TextBox txtHorzShift;
		private Label label9;
		private ComboBox cmbPeriod;
		private CheckBox chkConvertPeriod;
		private CheckBox chkStacked;
		private TextBox txtStateTooltip;
		private Label label8;
		private Button cmdDefaults;

		/// <summary>
		/// True while lstRibbonStates_SelectedIndexChanged loads a state into the edit controls, so
		/// RibbonStateChanged ignores the change events those assignments raise and does not write
		/// them back.
		/// </summary>
		private bool _ignoreChanges;
		private RibbonPane _ribbon;
		/// <summary>
		/// When true, ApplyChanges adds a RibbonPropCommand built from the appearance controls; the
		/// RibbonPane setter and ApplyChanges reset it.
		/// </summary>
		private bool _ribbonPropChanged;
		/// <summary>
		/// Marks edited ribbon states; the list is copied into the command only when this and
		/// _ribbonPropChanged are both set, and RibbonStateChanged sets both.
		/// </summary>
		private bool _statesChanged;
		/// <summary>
		/// When true ApplyChanges applies the commands at once with Apply(); otherwise it hands
		/// them to Chart.Run.
		/// </summary>
		public bool InitialSetup;
		/// <summary>
		/// When true ApplyChanges builds a fresh ScriptAdjuster from the shift and period controls
		/// and replaces the existing one.
		/// </summary>
		private bool _scriptAdjusterChanged;
		private IContainer components;

		public RibbonProperties()
		{
			InitializeComponent();
			Icon = Preferences.AppIcon;
			// Filling the style combo here, before any pane is loaded, lets
			// lstRibbonStates_SelectedIndexChanged find each state's hatch style with IndexOf.
			PopulateHatchStyle();
			Themes.ApplyThemes(this);
			
			// Above 100% DPI scaling each tab caption gets one space of padding on both sides.
			if (Common.Utils.dpiScale > 1)
			{
				addSpaceToTabText(tabPageParams);
				addSpaceToTabText(tabPageStyle);
				addSpaceToTabText(tabPageAdvanced);
				addSpaceToTabText(tabPageFormula);
			}
		}
		private void addSpaceToTabText(TabPage tab)
		{
			tab.Text = " " + tab.Text + " ";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.components = new System.ComponentModel.Container();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageParams = new System.Windows.Forms.TabPage();
			this.argEditor = new BelbeNix.BullScript.ArgumentEditor();
			this.tabPageStyle = new System.Windows.Forms.TabPage();
			this.txtStateTooltip = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.panelDividerThickness = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.chkDivOnAllPanes = new System.Windows.Forms.CheckBox();
			this.dividerThickness = new BelbeNix.Controls.ThicknessBox();
			this.chkAsSolidStyle = new System.Windows.Forms.CheckBox();
			this.chkBgOnAllPanes = new System.Windows.Forms.CheckBox();
			this.horzRule1 = new BelbeNix.Controls.HorzRule();
			this.colorState = new BelbeNix.Controls.ColorBox();
			this.cmbStateStyle = new System.Windows.Forms.ComboBox();
			this.txtStateName = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lstRibbonStates = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.colorText = new BelbeNix.Controls.ColorBox();
			this.label1 = new System.Windows.Forms.Label();
			this.colorBackground = new BelbeNix.Controls.ColorBox();
			this.chkShowDividers = new System.Windows.Forms.CheckBox();
			this.chkShowLabels = new System.Windows.Forms.CheckBox();
			this.tabPageAdvanced = new System.Windows.Forms.TabPage();
			this.chkStacked = new System.Windows.Forms.CheckBox();
			this.groupBoxCalcAdjustments = new System.Windows.Forms.GroupBox();
			this.txtHorzShift = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.cmbPeriod = new System.Windows.Forms.ComboBox();
			this.chkConvertPeriod = new System.Windows.Forms.CheckBox();
			this.tabPageFormula = new System.Windows.Forms.TabPage();
			this.rtfFormula = new BelbeNix.BullScript.SyntaxTextBox();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.cmdDefaults = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPageParams.SuspendLayout();
			this.tabPageStyle.SuspendLayout();
			this.panelDividerThickness.SuspendLayout();
			this.tabPageAdvanced.SuspendLayout();
			this.groupBoxCalcAdjustments.SuspendLayout();
			this.tabPageFormula.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabPageParams);
			this.tabControl.Controls.Add(this.tabPageStyle);
			this.tabControl.Controls.Add(this.tabPageAdvanced);
			this.tabControl.Controls.Add(this.tabPageFormula);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(424, 280);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageParams
			// 
			this.tabPageParams.Controls.Add(this.argEditor);
			this.tabPageParams.Location = new System.Drawing.Point(4, 22);
			this.tabPageParams.Name = "tabPageParams";
			this.tabPageParams.Size = new System.Drawing.Size(416, 254);
			this.tabPageParams.TabIndex = 0;
			this.tabPageParams.Text = "Parameters";
			// 
			// argEditor
			// 
			this.argEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.argEditor.AutoScroll = true;
			this.argEditor.DataSet = null;
			this.argEditor.Location = new System.Drawing.Point(16, 15);
			this.argEditor.MarkerChecked = false;
			this.argEditor.Name = "argEditor";
			this.argEditor.ShowMarkerOption = false;
			this.argEditor.ShowMarkerOutputs = false;
			this.argEditor.ShowOutputs = false;
			this.argEditor.Size = new System.Drawing.Size(384, 224);
			this.argEditor.TabIndex = 1;
			this.argEditor.ArgumentChanged += new System.EventHandler(this.PropertyChanged);
			this.argEditor.DataSetChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// tabPageStyle
			// 
			this.tabPageStyle.Controls.Add(this.txtStateTooltip);
			this.tabPageStyle.Controls.Add(this.label8);
			this.tabPageStyle.Controls.Add(this.panelDividerThickness);
			this.tabPageStyle.Controls.Add(this.chkAsSolidStyle);
			this.tabPageStyle.Controls.Add(this.chkBgOnAllPanes);
			this.tabPageStyle.Controls.Add(this.horzRule1);
			this.tabPageStyle.Controls.Add(this.colorState);
			this.tabPageStyle.Controls.Add(this.cmbStateStyle);
			this.tabPageStyle.Controls.Add(this.txtStateName);
			this.tabPageStyle.Controls.Add(this.label6);
			this.tabPageStyle.Controls.Add(this.label5);
			this.tabPageStyle.Controls.Add(this.label4);
			this.tabPageStyle.Controls.Add(this.lstRibbonStates);
			this.tabPageStyle.Controls.Add(this.label3);
			this.tabPageStyle.Controls.Add(this.label2);
			this.tabPageStyle.Controls.Add(this.colorText);
			this.tabPageStyle.Controls.Add(this.label1);
			this.tabPageStyle.Controls.Add(this.colorBackground);
			this.tabPageStyle.Controls.Add(this.chkShowDividers);
			this.tabPageStyle.Controls.Add(this.chkShowLabels);
			this.tabPageStyle.Location = new System.Drawing.Point(4, 22);
			this.tabPageStyle.Name = "tabPageStyle";
			this.tabPageStyle.Size = new System.Drawing.Size(416, 254);
			this.tabPageStyle.TabIndex = 2;
			this.tabPageStyle.Text = "Style";
			// 
			// txtStateTooltip
			// 
			this.txtStateTooltip.Location = new System.Drawing.Point(240, 221);
			this.txtStateTooltip.MaxLength = 200;
			this.txtStateTooltip.Name = "txtStateTooltip";
			this.txtStateTooltip.Size = new System.Drawing.Size(168, 20);
			this.txtStateTooltip.TabIndex = 29;
			this.txtStateTooltip.TextChanged += new System.EventHandler(this.RibbonStateChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(184, 221);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 16);
			this.label8.TabIndex = 28;
			this.label8.Text = "Tooltip:";
			// 
			// panelDividerThickness
			// 
			this.panelDividerThickness.Controls.Add(this.label7);
			this.panelDividerThickness.Controls.Add(this.chkDivOnAllPanes);
			this.panelDividerThickness.Controls.Add(this.dividerThickness);
			this.panelDividerThickness.Location = new System.Drawing.Point(296, 40);
			this.panelDividerThickness.Name = "panelDividerThickness";
			this.panelDividerThickness.Size = new System.Drawing.Size(120, 64);
			this.panelDividerThickness.TabIndex = 27;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(112, 16);
			this.label7.TabIndex = 30;
			this.label7.Text = "Divider Thickness:";
			// 
			// chkDivOnAllPanes
			// 
			this.chkDivOnAllPanes.Location = new System.Drawing.Point(16, 0);
			this.chkDivOnAllPanes.Name = "chkDivOnAllPanes";
			this.chkDivOnAllPanes.Size = new System.Drawing.Size(88, 16);
			this.chkDivOnAllPanes.TabIndex = 29;
			this.chkDivOnAllPanes.Text = "On all panes";
			this.toolTip.SetToolTip(this.chkDivOnAllPanes, "Extend dividers up/down the entire chart.");
			this.chkDivOnAllPanes.CheckedChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// dividerThickness
			// 
			this.dividerThickness.Location = new System.Drawing.Point(0, 40);
			this.dividerThickness.Name = "dividerThickness";
			this.dividerThickness.Size = new System.Drawing.Size(104, 24);
			this.dividerThickness.TabIndex = 28;
			this.dividerThickness.Thickness = 1;
			this.dividerThickness.ThicknessChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// chkAsSolidStyle
			// 
			this.chkAsSolidStyle.Location = new System.Drawing.Point(152, 64);
			this.chkAsSolidStyle.Name = "chkAsSolidStyle";
			this.chkAsSolidStyle.Size = new System.Drawing.Size(136, 16);
			this.chkAsSolidStyle.TabIndex = 25;
			this.chkAsSolidStyle.Text = "As solid style";
			this.toolTip.SetToolTip(this.chkAsSolidStyle, "Disable fill styles.");
			this.chkAsSolidStyle.CheckedChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// chkBgOnAllPanes
			// 
			this.chkBgOnAllPanes.Location = new System.Drawing.Point(136, 40);
			this.chkBgOnAllPanes.Name = "chkBgOnAllPanes";
			this.chkBgOnAllPanes.Size = new System.Drawing.Size(152, 16);
			this.chkBgOnAllPanes.TabIndex = 24;
			this.chkBgOnAllPanes.Text = "Background on all panes";
			this.toolTip.SetToolTip(this.chkBgOnAllPanes, "Show the current ribbon colour across the entire chart.");
			this.chkBgOnAllPanes.CheckedChanged += new System.EventHandler(this.chkShowOnAllPanes_CheckedChanged);
			// 
			// horzRule1
			// 
			this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.horzRule1.Location = new System.Drawing.Point(16, 112);
			this.horzRule1.Name = "horzRule1";
			this.horzRule1.Size = new System.Drawing.Size(384, 2);
			this.horzRule1.TabIndex = 19;
			this.horzRule1.Text = "horzRule1";
			// 
			// colorState
			// 
			this.colorState.Color = System.Drawing.SystemColors.WindowText;
			this.colorState.Location = new System.Drawing.Point(240, 164);
			this.colorState.Name = "colorState";
			this.colorState.Size = new System.Drawing.Size(168, 24);
			this.colorState.TabIndex = 21;
			this.colorState.ColorChanged += new System.EventHandler(this.RibbonStateChanged);
			// 
			// cmbStateStyle
			// 
			this.cmbStateStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbStateStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbStateStyle.Location = new System.Drawing.Point(240, 194);
			this.cmbStateStyle.Name = "cmbStateStyle";
			this.cmbStateStyle.Size = new System.Drawing.Size(168, 21);
			this.cmbStateStyle.TabIndex = 23;
			this.cmbStateStyle.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbStateStyle_DrawItem);
			this.cmbStateStyle.SelectedIndexChanged += new System.EventHandler(this.RibbonStateChanged);
			// 
			// txtStateName
			// 
			this.txtStateName.Location = new System.Drawing.Point(240, 139);
			this.txtStateName.MaxLength = 100;
			this.txtStateName.Name = "txtStateName";
			this.txtStateName.Size = new System.Drawing.Size(168, 20);
			this.txtStateName.TabIndex = 19;
			this.txtStateName.TextChanged += new System.EventHandler(this.RibbonStateChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(184, 194);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 16);
			this.label6.TabIndex = 22;
			this.label6.Text = "&Style:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(184, 164);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(48, 16);
			this.label5.TabIndex = 20;
			this.label5.Text = "&Colour:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(184, 139);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 18;
			this.label4.Text = "&Label:";
			// 
			// lstRibbonStates
			// 
			this.lstRibbonStates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.lstRibbonStates.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstRibbonStates.Location = new System.Drawing.Point(16, 139);
			this.lstRibbonStates.Name = "lstRibbonStates";
			this.lstRibbonStates.Size = new System.Drawing.Size(144, 108);
			this.lstRibbonStates.TabIndex = 17;
			this.lstRibbonStates.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstRibbonStates_DrawItem);
			this.lstRibbonStates.SelectedIndexChanged += new System.EventHandler(this.lstRibbonStates_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 123);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.TabIndex = 16;
			this.label3.Text = "&Ribbon modes:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "&Text Colour:";
			// 
			// colorText
			// 
			this.colorText.Color = System.Drawing.Color.White;
			this.colorText.Location = new System.Drawing.Point(16, 32);
			this.colorText.Name = "colorText";
			this.colorText.Size = new System.Drawing.Size(104, 24);
			this.colorText.TabIndex = 11;
			this.colorText.ColorChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 12;
			this.label1.Text = "&Background Colour:";
			// 
			// colorBackground
			// 
			this.colorBackground.Color = System.Drawing.Color.White;
			this.colorBackground.Location = new System.Drawing.Point(16, 80);
			this.colorBackground.Name = "colorBackground";
			this.colorBackground.Size = new System.Drawing.Size(104, 24);
			this.colorBackground.TabIndex = 13;
			this.colorBackground.ColorChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// chkShowDividers
			// 
			this.chkShowDividers.Location = new System.Drawing.Point(296, 16);
			this.chkShowDividers.Name = "chkShowDividers";
			this.chkShowDividers.Size = new System.Drawing.Size(104, 16);
			this.chkShowDividers.TabIndex = 15;
			this.chkShowDividers.Text = "Show &dividers";
			this.toolTip.SetToolTip(this.chkShowDividers, "Short vertical line between each ribbon section.");
			this.chkShowDividers.CheckedChanged += new System.EventHandler(this.chkShowDividers_CheckedChanged);
			// 
			// chkShowLabels
			// 
			this.chkShowLabels.Location = new System.Drawing.Point(136, 16);
			this.chkShowLabels.Name = "chkShowLabels";
			this.chkShowLabels.Size = new System.Drawing.Size(96, 16);
			this.chkShowLabels.TabIndex = 14;
			this.chkShowLabels.Text = "S&how labels";
			this.toolTip.SetToolTip(this.chkShowLabels, "Draw labels on the ribbons if they fit.");
			this.chkShowLabels.CheckedChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// tabPageAdvanced
			// 
			this.tabPageAdvanced.Controls.Add(this.chkStacked);
			this.tabPageAdvanced.Controls.Add(this.groupBoxCalcAdjustments);
			this.tabPageAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tabPageAdvanced.Name = "tabPageAdvanced";
			this.tabPageAdvanced.Size = new System.Drawing.Size(416, 254);
			this.tabPageAdvanced.TabIndex = 3;
			this.tabPageAdvanced.Text = "Advanced";
			// 
			// chkStacked
			// 
			this.chkStacked.Location = new System.Drawing.Point(17, 141);
			this.chkStacked.Name = "chkStacked";
			this.chkStacked.Size = new System.Drawing.Size(183, 16);
			this.chkStacked.TabIndex = 35;
			this.chkStacked.Text = "Stack with other indicators ";
			this.chkStacked.CheckedChanged += new System.EventHandler(this.RibbonPropertyChanged);
			// 
			// groupBoxCalcAdjustments
			// 
			this.groupBoxCalcAdjustments.Controls.Add(this.txtHorzShift);
			this.groupBoxCalcAdjustments.Controls.Add(this.label9);
			this.groupBoxCalcAdjustments.Controls.Add(this.cmbPeriod);
			this.groupBoxCalcAdjustments.Controls.Add(this.chkConvertPeriod);
			this.groupBoxCalcAdjustments.Location = new System.Drawing.Point(16, 16);
			this.groupBoxCalcAdjustments.Name = "groupBoxCalcAdjustments";
			this.groupBoxCalcAdjustments.Size = new System.Drawing.Size(184, 112);
			this.groupBoxCalcAdjustments.TabIndex = 34;
			this.groupBoxCalcAdjustments.TabStop = false;
			this.groupBoxCalcAdjustments.Text = "Calculation Adjustments";
			// 
			// txtHorzShift
			// 
			this.txtHorzShift.Location = new System.Drawing.Point(96, 24);
			this.txtHorzShift.Name = "txtHorzShift";
			this.txtHorzShift.Size = new System.Drawing.Size(48, 20);
			this.txtHorzShift.TabIndex = 4;
			this.txtHorzShift.TextChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(88, 16);
			this.label9.TabIndex = 2;
			this.label9.Text = "Horizontal Shift:";
			// 
			// cmbPeriod
			// 
			this.cmbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPeriod.Location = new System.Drawing.Point(32, 72);
			this.cmbPeriod.Name = "cmbPeriod";
			this.cmbPeriod.Size = new System.Drawing.Size(136, 21);
			this.cmbPeriod.TabIndex = 1;
			this.cmbPeriod.SelectedIndexChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
			// 
			// chkConvertPeriod
			// 
			this.chkConvertPeriod.Location = new System.Drawing.Point(16, 56);
			this.chkConvertPeriod.Name = "chkConvertPeriod";
			this.chkConvertPeriod.Size = new System.Drawing.Size(144, 16);
			this.chkConvertPeriod.TabIndex = 0;
			this.chkConvertPeriod.Text = "Convert period:";
			this.chkConvertPeriod.CheckedChanged += new System.EventHandler(this.ScriptAdjusterPropertyChanged);
			// 
			// tabPageFormula
			// 
			this.tabPageFormula.Controls.Add(this.rtfFormula);
			this.tabPageFormula.Location = new System.Drawing.Point(4, 22);
			this.tabPageFormula.Name = "tabPageFormula";
			this.tabPageFormula.Size = new System.Drawing.Size(416, 254);
			this.tabPageFormula.TabIndex = 1;
			this.tabPageFormula.Text = "Formula";
			// 
			// rtfFormula
			// 
			this.rtfFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.rtfFormula.BackColor = System.Drawing.SystemColors.Control;
			this.rtfFormula.DetectUrls = false;
			this.rtfFormula.Font = new System.Drawing.Font("Courier New", 11F);
			this.rtfFormula.Location = new System.Drawing.Point(16, 15);
			this.rtfFormula.Name = "rtfFormula";
			this.rtfFormula.ReadOnly = true;
			this.rtfFormula.Size = new System.Drawing.Size(384, 224);
			this.rtfFormula.TabIndex = 80;
			this.rtfFormula.Text = "";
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
			// cmdDefaults
			// 
			this.cmdDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdDefaults.Location = new System.Drawing.Point(8, 296);
			this.cmdDefaults.Name = "cmdDefaults";
			this.cmdDefaults.Size = new System.Drawing.Size(80, 24);
			this.cmdDefaults.TabIndex = 94;
			this.cmdDefaults.Text = "Defaults...";
			this.cmdDefaults.Click += new System.EventHandler(this.cmdDefaults_Click);
			// 
			// RibbonProperties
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
			this.MinimumSize = new System.Drawing.Size(448, 336);
			this.Name = "RibbonProperties";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ribbon Properties";
			this.tabControl.ResumeLayout(false);
			this.tabPageParams.ResumeLayout(false);
			this.tabPageStyle.ResumeLayout(false);
			this.tabPageStyle.PerformLayout();
			this.panelDividerThickness.ResumeLayout(false);
			this.tabPageAdvanced.ResumeLayout(false);
			this.groupBoxCalcAdjustments.ResumeLayout(false);
			this.groupBoxCalcAdjustments.PerformLayout();
			this.tabPageFormula.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties

		public RibbonPane RibbonPane
		{
			get { return _ribbon; }
			// Must be set before the form is shown, since every handler reads _ribbon; a null
			// value throws ArgumentNullException.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("RibbonPane");
				}
				_ribbonPropChanged = false;
				_ribbon = value;
				UpdateUI();
			}
		}
		#endregion

		#region Private Properties

		/// <summary>
		/// True when the formula has at least one argument, or when the chart holds more than one
		/// IntervalDataSet so there is a data set to choose; for example, no arguments and a single
		/// interval data set gives false and the Parameters tab is removed.
		/// </summary>
		private bool HasParams
		{
			get
			{
				if (_ribbon.FormulaDataSet.Arguments.Length > 0)
				{
					return true;
				}
				int numIntradaySets = 0;
				foreach (DataSet dataSet in _ribbon.Chart.DataSets)
				{
					if (dataSet is IntervalDataSet)
					{
						numIntradaySets++;
					}
				}
				return numIntradaySets > 1;
			}
		}

		private Period CurrentPeriod
		{
			get { return _ribbon.FormulaDataSet.IntervalDataSet.Period; }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Copies the pane into every control. The dirty state is reset at the end because many of
		/// the assignments raise change handlers.
		/// </summary>
		private void UpdateUI()
		{
			PopulateDataSets();
			argEditor.Period = _ribbon.FormulaDataSet.IntervalDataSet.Period;
			argEditor.Parser = _ribbon.FormulaDataSet.Parser;
			argEditor.Formula = _ribbon.FormulaDataSet.Formula;
			argEditor.Arguments = _ribbon.FormulaDataSet.Arguments;

			if (!HasParams)
			{
				tabControl.TabPages.Remove(tabPageParams);
			}

			//Adjustments
			ScriptAdjuster scriptAdjuster = _ribbon.FormulaDataSet.ScriptAdjuster;
			txtHorzShift.Text = scriptAdjuster.HorizontalShift.ToString();
			// A Period of -1 stands for no period conversion throughout this form.
			chkConvertPeriod.Checked = scriptAdjuster.Period != (Period)(-1);
			// The list must be filled before AdjustmentPeriodSetting is set, because its setter
			// searches the combo items.
			PopulatePeriodList();
			AdjustmentPeriodSetting = scriptAdjuster.Period;
			cmbPeriod.Enabled = chkConvertPeriod.Checked;

			// Assigning txtHorzShift, chkConvertPeriod and cmbPeriod above raised
			// ScriptAdjusterPropertyChanged, so the flag is cleared after them.
			_scriptAdjusterChanged = false;

			string txt = _ribbon.FormulaDataSet.Formula.Script;
			// Turning CRLF into LF first and then every LF into CRLF gives uniform CRLF without
			// doubled carriage returns: "a\nb\r\nc" becomes "a\r\nb\r\nc".
			txt = txt.Replace("\r\n", "\n").Replace("\n", "\r\n" );
			rtfFormula.Text = txt;

			// The list is owner drawn, so its row height is taken from the measured height of
			// sample text in the list font.
			int nItemHt = TextRenderer.MeasureText("TEST", lstRibbonStates.Font).Height;
			lstRibbonStates.ItemHeight = nItemHt;

			foreach (RibbonState state in _ribbon.RibbonStates)
			{
				lstRibbonStates.Items.Add(state.Clone());
			}
			if (lstRibbonStates.Items.Count > 0)
			{
				// Selecting the first state raises SelectedIndexChanged, which fills and enables
				// the state edit controls.
				lstRibbonStates.SelectedIndex = 0;
			}

			// The two "on all panes" boxes show as checked only when this ribbon is the chart's
			// SharedRibbon and the matching share flag is set.
			var isSharedRibbon = ReferenceEquals(_ribbon.Chart.SharedRibbon, _ribbon);

			//Appearance
			colorBackground.Color = _ribbon.BackColor;
			colorText.Color = _ribbon.TextColor;
			chkShowLabels.Checked = _ribbon.ShowLabels;
			chkShowDividers.Checked = _ribbon.ShowDividers;
			chkDivOnAllPanes.Checked = isSharedRibbon && _ribbon.ShareDivs;
			dividerThickness.Thickness = _ribbon.DividerWidth;
			panelDividerThickness.Enabled = chkShowDividers.Checked;
			chkBgOnAllPanes.Checked = isSharedRibbon && _ribbon.ShareBackground;
			chkAsSolidStyle.Enabled = chkBgOnAllPanes.Checked;
			chkAsSolidStyle.Checked = _ribbon.ShareAsSolid;
			chkStacked.Checked = _ribbon.Stackable;

			_statesChanged = false;
			cmdApply.Enabled = false;
		}

		/// <summary>
		/// The argument check runs only when the Parameters tab is in use. The horizontal shift
		/// must parse as an int: "3" and "-2" pass, while "" or "1.5" fail. On a failure the method
		/// returns the result of Message.PropError.
		/// </summary>
		private bool ValidateForm()
		{
			if (HasParams)
			{
				//Arguments
				foreach (object obj in argEditor.Arguments)
				{
					if (obj is ArgumentEditor.ArgumentError)
					{
						return Message.PropError("There was a problem with one of your indicator parameters.");
					}
				}
			}
			//Calculation Adjustments
			try
			{
				int.Parse(txtHorzShift.Text);
			}
			catch (Exception)
			{
				return Message.PropError("Please enter a valid horizontal shift value.");
			}

			return true;
		}

		/// <summary>
		/// Collects up to two commands, one for the formula data set and one for the ribbon's own
		/// properties, into one CompoundCommand named "Ribbon Properties".
		/// </summary>
		private void ApplyChanges()
		{
			//Apply will change underlying objects, which must be done in commands
			CompoundCommand commands = new CompoundCommand();
			commands.Name = @"Ribbon Properties";
			FormulaDataSetPropsCommand command = new FormulaDataSetPropsCommand();
			command.FormulaDataSet = _ribbon.FormulaDataSet;
			command.Pane = _ribbon;

			if (HasParams && argEditor.ArgumentsChanged)
			{
				command.Arguments = argEditor.Arguments;
			}
			// A data set is sent only when the editor's choice differs from the one the formula
			// already uses.
			if (argEditor.DataSet != null && argEditor.DataSet != _ribbon.FormulaDataSet.IntervalDataSet)
			{
				command.IntervalDataSet = (IntervalDataSet) argEditor.DataSet;
			}

			if (_scriptAdjusterChanged) 
			{
				command.ScriptAdjuster = new ScriptAdjuster();
				command.ScriptAdjuster.HorizontalShift = int.Parse(txtHorzShift.Text);
				if (!chkConvertPeriod.Checked) 
				{
					// Unchecked conversion is stored as Period -1; otherwise the period selected
					// in the combo is used.
					command.ScriptAdjuster.Period = (Period)(-1);
				}
				else 
				{
					command.ScriptAdjuster.Period = AdjustmentPeriodSetting;
				}
				_scriptAdjusterChanged = false;
			}

			//Add the FD command if there is any work to do
			if (command.AnythingToDo)
			{
				commands.Add(command);
			}

			// Cleared so a later Apply does not resend arguments that have not changed since.
			argEditor.ArgumentsChanged = false;

			if (_ribbonPropChanged)
			{
				var cmd = new RibbonPropCommand { RibbonPane = _ribbon };

				cmd.ShowLabels = chkShowLabels.Checked;
				cmd.ShowDividers = chkShowDividers.Checked;
				cmd.BackColor = colorBackground.Color;
				cmd.TextColor = colorText.Color;
				cmd.ShareAsSolid = chkAsSolidStyle.Checked;
				// Dividers are shared across panes only when they are also shown, whatever
				// chkDivOnAllPanes says.
				cmd.ShareDivs = (chkDivOnAllPanes.Checked && chkShowDividers.Checked);
				cmd.ShareBackground = chkBgOnAllPanes.Checked;

				var shareRibbon = (cmd.ShareDivs || cmd.ShareBackground);
				// Turning on either kind of sharing makes this ribbon the chart's shared ribbon;
				// with both off the chart's existing SharedRibbon is passed through.
				cmd.SharedRibbon = shareRibbon ? _ribbon : _ribbon.Chart.SharedRibbon;
				cmd.DividerWidth = dividerThickness.Thickness;
				cmd.Stackable = chkStacked.Checked;

				if (_statesChanged)
				{
					cmd.RibbonStates = new ArrayList(lstRibbonStates.Items);
				}
				commands.Add(cmd);
				_ribbonPropChanged = false;
			}

			//Do we run this now or later (after exiting the script editor) ?
			if (InitialSetup)
			{
				//Apply directly
				commands.Apply();
			}
			else
			{
				//Run later (wait for script editor to close)
				_ribbon.Chart.Run(commands);
			}
			_statesChanged = false;
			_ribbon.InvalidateAll();
		}

		/// <summary>
		/// Repaints the state list and style combo, whose swatches use the current colour controls,
		/// and enables Apply.
		/// </summary>
		private void PropertyChanged()
		{
			lstRibbonStates.Invalidate();
			cmbStateStyle.Invalidate();
			cmdApply.Enabled = true;
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		private void RibbonPropertyChanged()
		{
			_ribbonPropChanged = true;
			PropertyChanged();
		}

		private void RibbonPropertyChanged(object sender, EventArgs e)
		{
			RibbonPropertyChanged();
		}

		/// <summary>
		/// With Apply disabled there is nothing pending and the dialog closes with OK at once. A
		/// validation failure returns early and the dialog stays open. cmdOk.DialogResult is None
		/// so the button itself does not close the form before this check.
		/// </summary>
		private void cmdOk_Click(object sender, EventArgs e)
		{
			if (cmdApply.Enabled)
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

		private void cmdApply_Click(object sender, EventArgs e)
		{
			if (ValidateForm())
			{
				ApplyChanges();
				cmdApply.Enabled = false;
				// CheckPane runs only while the ribbon is still one of the chart's panes and the
				// chart has a TabPane.
				if (_ribbon.Chart.Panes.Contains(_ribbon) && _ribbon.Chart.TabPane != null)
				{
					//Refresh the ribbon label in the TabPane
					_ribbon.Chart.TabPane.CheckPane(_ribbon);
				}
			}
		}

		/// <summary>
		/// Closes without applying anything pending; changes already sent by Apply are not undone
		/// here.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The data set choice is offered only when the chart has more than one data set. The
		/// formula's own data set is preselected if the list contains it, otherwise the first in
		/// display order.
		/// </summary>
		private void PopulateDataSets()
		{
			DataSetCollection dataSets = _ribbon.Chart.DisplayOrderDataSets;
			if (dataSets.Count > 1)
			{
				argEditor.DataSets = dataSets;
				if (_ribbon.FormulaDataSet != null && dataSets.Contains(_ribbon.FormulaDataSet.IntervalDataSet))
				{
					argEditor.DataSet = _ribbon.FormulaDataSet.IntervalDataSet;
				}
				else
				{
					argEditor.DataSet = dataSets[0];
				}
			}
		}

		/// <summary>
		/// Cross goes first and stands for a solid fill (see MakeBrush); every other HatchStyle
		/// value follows.
		/// </summary>
		private void PopulateHatchStyle()
		{
			cmbStateStyle.Items.Add(HatchStyle.Cross);
			foreach (HatchStyle hatchStyle in Enum.GetValues(typeof(HatchStyle)))
			{
				if (hatchStyle != HatchStyle.Cross)
				{
					cmbStateStyle.Items.Add(hatchStyle);
				}
			}
		}

		/// <summary>
		/// HatchStyle.Cross gives a solid brush in the fore colour, and any other style a hatch of
		/// fore over back; the caller disposes the brush.
		/// </summary>
		private Brush MakeBrush(HatchStyle hs, Color fore, Color back)
		{
			if (hs == HatchStyle.Cross)
			{
				return new SolidBrush(fore);
			}
			else
			{
				return new HatchBrush(hs, fore, back);
			}
		}

		/// <summary>
		/// Also called with null arguments from RefreshRibbonStateControls. If the state's hatch
		/// style is not in the combo, the combo keeps its previous selection. With nothing selected
		/// the edit controls are blanked and disabled.
		/// </summary>
		private void lstRibbonStates_SelectedIndexChanged(object sender, EventArgs e)
		{
			_ignoreChanges = true;
			if (lstRibbonStates.SelectedIndex >= 0)
			{
				RibbonState state = (RibbonState)lstRibbonStates.Items[lstRibbonStates.SelectedIndex];
				txtStateName.Text = state.Name;
				txtStateTooltip.Text = state.ExtraToolTip;
				colorState.Color = state.Color;
				if (cmbStateStyle.Items.IndexOf(state.HatchStyle) >= 0)
				{
					cmbStateStyle.SelectedIndex = cmbStateStyle.Items.IndexOf(state.HatchStyle);
				}

				txtStateName.Enabled = true;
				txtStateTooltip.Enabled = true;
				colorState.Enabled = true;
				cmbStateStyle.Enabled = true;
				cmbStateStyle.Invalidate();
			}
			else
			{
				txtStateName.Text = "";
				txtStateTooltip.Text = "";
				colorState.Color = Color.Black;
				txtStateName.Enabled = false;
				txtStateTooltip.Enabled = false;
				colorState.Enabled = false;
				cmbStateStyle.Enabled = false;
			}
			_ignoreChanges = false;
		}

		/// <summary>
		/// Writes all four edit controls back into the selected list item. A combo with no
		/// selection leaves the state's hatch style unchanged.
		/// </summary>
		private void RibbonStateChanged(object sender, EventArgs e)
		{
			if (_ignoreChanges || lstRibbonStates.SelectedIndex < 0)
			{
				return;
			}
			RibbonState state = (RibbonState)lstRibbonStates.Items[lstRibbonStates.SelectedIndex];
			state.Name = txtStateName.Text;
			state.ExtraToolTip = txtStateTooltip.Text;
			state.Color = colorState.Color;
			if (cmbStateStyle.SelectedIndex != -1)
			{
				state.HatchStyle = (HatchStyle)cmbStateStyle.Items[cmbStateStyle.SelectedIndex];
			}

			PropertyChanged();
			_statesChanged = true;
			_ribbonPropChanged = true;
		}

		/// <summary>
		/// Empty names are drawn as "(Unnamed)" in grey, and the last item is always drawn as
		/// "(Default)" whatever its name. The swatch is 18 pixels wide, ending 2 pixels from the
		/// right: with Bounds.Right 160 it covers x 140 to 158, one pixel inside the row's top and
		/// bottom.
		/// </summary>
		private void lstRibbonStates_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				Graphics gp = e.Graphics;
				RibbonState state = (RibbonState)lstRibbonStates.Items[e.Index];
				Color txtColor = e.ForeColor;
				string name = state.Name;
				if (name == null || name.Length == 0)
				{
					name = @"(Unnamed)";
					txtColor = Color.Gray;
				}
				if (e.Index == lstRibbonStates.Items.Count - 1)
				{
					name = @"(Default)";
					txtColor = Color.Gray;
				}

				using (Brush br = new SolidBrush(txtColor))
				{
					using (Brush br2 = MakeBrush(state.HatchStyle, state.Color, colorBackground.Color))
					{
						gp.DrawString(name, e.Font, br, e.Bounds);
						Rectangle rc = new Rectangle(e.Bounds.Right - 20, e.Bounds.Top + 1, 18, e.Bounds.Height - 2);
						gp.FillRectangle(br2, rc);
					}
				}
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Each entry is drawn as a swatch of that style in the current state colour over the
		/// ribbon background, inset one pixel on every side.
		/// </summary>
		private void cmbStateStyle_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				HatchStyle hs = (HatchStyle)cmbStateStyle.Items[e.Index];
				using (Brush br = MakeBrush(hs, colorState.Color, colorBackground.Color))
				{
					Rectangle rc = e.Bounds;
					rc.Inflate(-1, -1);
					e.Graphics.FillRectangle(br, rc);
				}
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Solid style only applies to a background shared across panes, so it is enabled only
		/// then.
		/// </summary>
		private void chkShowOnAllPanes_CheckedChanged(object sender, EventArgs e)
		{
			chkAsSolidStyle.Enabled = chkBgOnAllPanes.Checked;
			RibbonPropertyChanged();
		}

		private void chkShowDividers_CheckedChanged(object sender, EventArgs e)
		{
			panelDividerThickness.Enabled = chkShowDividers.Checked;
			RibbonPropertyChanged();
		}

		private void ScriptAdjusterPropertyChanged(object sender, EventArgs e)
		{
			cmbPeriod.Enabled = chkConvertPeriod.Checked;
			_scriptAdjusterChanged = true;
			PropertyChanged();
		}

		/// <summary>
		/// The getter parses the combo text and falls back to Day1 when parsing throws. The setter
		/// selects the first entry FindString matches for the period's text, tries Week1 when none
		/// matches, and leaves the selection alone if neither is listed.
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
					return Period.Day1;
				}
			}
			set 
			{
				int period = -1;
				string periodSetting = PeriodInfo.ToString(value);
				period = cmbPeriod.FindString(periodSetting);
				if (period == -1)
				{
					period = cmbPeriod.FindString(PeriodInfo.ToString(Period.Week1));
				}
				if (period != -1)
				{
					cmbPeriod.SelectedIndex = period;
				}
			}
		}

		/// <summary>
		/// Offers conversion targets for the data set's period. A candidate is listed when the data
		/// set period is not greater by enum value and PeriodInfo.DividesEvenly accepts the pair.
		/// Intraday candidates are considered only when the security supports intraday intervals.
		/// </summary>
		private void PopulatePeriodList()
		{
			bool supportsIntradayIntervals = _ribbon.FormulaDataSet.Security.SupportsIntradayIntervals;
			Period setPeriod = _ribbon.FormulaDataSet.IntervalDataSet.Period;
			cmbPeriod.Items.Clear();

			// Add any unique facilities for Intraday
			if (supportsIntradayIntervals)
			{
				if (setPeriod <= Period.Every2Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every2Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every2Minutes));
				if (setPeriod <= Period.Every5Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every5Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every5Minutes));
				if (setPeriod <= Period.Every10Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every10Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every10Minutes));
				if (setPeriod <= Period.Every15Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every15Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every15Minutes));
				if (setPeriod <= Period.Every30Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every30Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every30Minutes));
				if (setPeriod <= Period.Every60Minutes && PeriodInfo.DividesEvenly(setPeriod, Period.Every60Minutes))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every60Minutes));
				if (setPeriod <= Period.Every2Hours && PeriodInfo.DividesEvenly(setPeriod, Period.Every2Hours))
					cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Every2Hours));
			}
			if (setPeriod <= Period.Day1 && PeriodInfo.DividesEvenly(setPeriod, Period.Day1)) 
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Day1));
			if (setPeriod <= Period.Week1 && PeriodInfo.DividesEvenly(setPeriod, Period.Week1)) 
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Week1));
			if (setPeriod <= Period.Month1 && PeriodInfo.DividesEvenly(setPeriod, Period.Month1))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Month1));
			if (setPeriod <= Period.Quarter1 && PeriodInfo.DividesEvenly(setPeriod, Period.Quarter1))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Quarter1));
			if (setPeriod <= Period.Year1 && PeriodInfo.DividesEvenly(setPeriod, Period.Year1))
				cmbPeriod.Items.Add(PeriodInfo.ToString(Period.Year1));
		}

		/// <summary>
		/// Display default profile and apply selected values if required
		/// </summary>
		private void cmdDefaults_Click(object sender, EventArgs e)
		{
			// The dialog receives the current values and the argument editor. Only when it reports
			// SettingsChanged are both dirty flags set and the chosen values pushed into the
			// controls.
			using (IndicatorPlotDefaults dlg = new IndicatorPlotDefaults())
			{
				dlg.DefaultList = GetDefaultList();
				dlg.ArgumentEditor = argEditor;
				dlg.ShowDialog(this);
				if (dlg.SettingsChanged)
				{
					_statesChanged = true;
					_ribbonPropChanged = true;
					ReplaceCurrentSettings(dlg.DefaultList);
				}
			}
		}
		
		/// <summary>
		/// Top-level entries are keyed by the formula's RegPath with an empty name; the script
		/// period is -1 when conversion is off. State entries are added only when the formula's
		/// default states match the list in count, each under RegPath\name. Blank names are filled
		/// in order: for states "Up", "", "", "" they become "Up", GetUnnamed(0), GetUnnamed(1),
		/// then GetDefaultName() for the last.
		/// </summary>
		private DefaultList GetDefaultList()
		{
			DefaultList defaultList = new DefaultList();
			string regPath = _ribbon.FormulaDataSet.Formula.RegPath;
			Period scriptPeriod = (Period)(-1);
			if (chkConvertPeriod.Checked) 
			{
				scriptPeriod = AdjustmentPeriodSetting;
			}

			defaultList.AddDefault(regPath, regPath, "", Setting.ScriptPeriod, 
				scriptPeriod, RibbonPane.GetFactoryDefaultSetting(Setting.ScriptPeriod));
			defaultList.AddDefault(regPath, regPath, "", Setting.Color, 
				colorBackground.Color, RibbonPane.GetFactoryDefaultSetting(Setting.Color));
			defaultList.AddDefault(regPath, regPath, "", Setting.TextColor, 
				colorText.Color, RibbonPane.GetFactoryDefaultSetting(Setting.TextColor));
			defaultList.AddDefault(regPath, regPath, "", Setting.ShowLabels, 
				chkShowLabels.Checked, RibbonPane.GetFactoryDefaultSetting(Setting.ShowLabels));
			defaultList.AddDefault(regPath, regPath, "", Setting.ShowDividers, 
				chkShowDividers.Checked, RibbonPane.GetFactoryDefaultSetting(Setting.ShowDividers));
			defaultList.AddDefault(regPath, regPath, "", Setting.DividerWidth,
				dividerThickness.Thickness, RibbonPane.GetFactoryDefaultSetting(Setting.DividerWidth));

			int blankCount = 0;
			List<RibbonState> defaultStates = RibbonPane.GetRibbonStates(_ribbon.FormulaDataSet.Formula);
			if (defaultStates.Count != lstRibbonStates.Items.Count)
			{
				return defaultList;
			}
			for (int i = 0; i < lstRibbonStates.Items.Count; i++)
			{
				RibbonState state = lstRibbonStates.Items[i] as RibbonState;
				string stateName = state.Name;
				if (string.IsNullOrEmpty(stateName))
				{
					if (i == lstRibbonStates.Items.Count - 1)
					{
						stateName = RibbonState.GetDefaultName();
					}
					else 
					{
						stateName = RibbonState.GetUnnamed(blankCount);
						blankCount++;
					}
				}
				string subPath = regPath + "\\" + stateName;

				defaultList.AddDefault(subPath, subPath, stateName, Setting.RibbonStateName,
					state.Name, defaultStates[i].Name, i);
				defaultList.AddDefault(subPath, subPath, stateName, Setting.Color,
					state.Color, defaultStates[i].Color, i);
				defaultList.AddDefault(subPath, subPath, stateName, Setting.HatchStyle,
					state.HatchStyle, defaultStates[i].HatchStyle, i);
				defaultList.AddDefault(subPath, subPath, stateName, Setting.BulletText,
					state.ExtraToolTip, defaultStates[i].ExtraToolTip, i);
			}
			return defaultList;
		}

		/// <summary>
		/// Apply is enabled once when any item came back. The state controls are refreshed after
		/// each item so the edit boxes show the selected state's current values.
		/// </summary>
		private void ReplaceCurrentSettings(DefaultList defaultList)
		{
			if (defaultList.Count > 0)
			{
				PropertyChanged();
			}
			foreach (DefaultItem item in defaultList)
			{
				ChanagRibbonStateSetting(item);
				RefreshRibbonStateControls();
			}
		}

		/// <summary>
		/// The ScriptPeriod value goes through ToString and Enum.Parse, so either a Period or its
		/// text is accepted. A value of -1 turns conversion off if it is on. Any other value turns
		/// it on only when it is above the ribbon's period and evenly divisible by the current one,
		/// and is otherwise ignored. Accepted periods are written straight into the formula data
		/// set's ScriptAdjuster, creating one if it is null. A Color entry with an empty name sets
		/// the background; named Color entries fall through to the per-state branch. That branch
		/// treats an int CustomData as the state index and skips indexes past the end of the list.
		/// </summary>
		private void ChanagRibbonStateSetting(DefaultItem item)
		{
			Setting setting = item.Setting;
			object value = item.CurrentValue;
			if (setting == Setting.ScriptPeriod)
			{
				Period period = (Period)Enum.Parse(typeof(Period), value.ToString());
				if (period == (Period)(-1) && chkConvertPeriod.Checked)
				{
					chkConvertPeriod.Checked = false;
					ScriptAdjusterPropertyChanged(null, null);
				}
				else if (period != (Period)(-1) && (int)_ribbon.Period < (int)period &&
					PeriodInfo.DividesEvenly(CurrentPeriod, period))
				{
					chkConvertPeriod.Checked = true;
					if (_ribbon.FormulaDataSet.ScriptAdjuster == null)
					{
						_ribbon.FormulaDataSet.ScriptAdjuster = new ScriptAdjuster();
					}
					_ribbon.FormulaDataSet.ScriptAdjuster.Period = period;
					AdjustmentPeriodSetting = period;
					ScriptAdjusterPropertyChanged(null, null);
				}
			}
			else if (setting == Setting.TextColor)
			{
				colorText.Color = (Color)value;
			}
			else if (setting == Setting.Color && string.IsNullOrEmpty(item.Name))
			{
				colorBackground.Color = (Color)value;
			}
			else if (setting == Setting.ShowLabels)
			{
				chkShowLabels.Checked = (bool)value;
			}
			else if (setting == Setting.ShowDividers)
			{
				chkShowDividers.Checked = (bool)value;
			}
			else if (setting == Setting.DividerWidth)
			{
				dividerThickness.Thickness = (int)value;
			}
			else if (item.CustomData is int)
			{
				int index = (int)item.CustomData;
				if (index >= lstRibbonStates.Items.Count)
				{
					return;
				}
				RibbonState state = lstRibbonStates.Items[index] as RibbonState;
				switch (setting)
				{
					case Setting.RibbonStateName:
						state.Name = (string)value;
						break;
					case Setting.Color:
						state.Color = (Color)value;
						break;
					case Setting.HatchStyle:
						state.HatchStyle = (HatchStyle)value;
						break;
					case Setting.BulletText:
						state.ExtraToolTip = (string)value;
						break;
				}
			}
		}

		/// <summary>
		/// Repaints the list and reloads the edit controls from the selected state, with
		/// _ignoreChanges guarding against writing them back.
		/// </summary>
		private void RefreshRibbonStateControls()
		{
			lstRibbonStates.Invalidate();
			lstRibbonStates_SelectedIndexChanged(null, null);
		}
		#endregion
	}
}
