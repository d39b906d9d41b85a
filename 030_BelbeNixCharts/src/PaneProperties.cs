/*
 * Edits a chart pane's background colour and title bar options in a modal dialog. Setting Pane
 * copies the pane's current values into the controls and leaves Apply disabled. Every control
 * change then routes through PropertyChanged, which enables Apply and greys out options that
 * depend on the title bar. OK and Apply turn the control values into commands, one per pane when
 * Apply to all panes is ticked, and hand them to the chart's Run method instead of writing to the
 * pane directly. Pane must be assigned before the form is used, since UpdateUI and ApplyChanges
 * read it without a null check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Charts;
using BelbeNix.Data;
using BelbeNix.Collections;
using BelbeNix.Collections.Commands;

namespace BelbeNix.Charts
{
    /// <summary>
    /// Summary description for PaneProperties.
    /// </summary>
    public class PaneProperties : System.Windows.Forms.Form
    {
        /// <summary>
        /// The pane being edited; also the route to its chart and sibling panes when applying to
        /// all.
        /// </summary>
        private ChartPane _pane;

        private System.Windows.Forms.Button cmdOk;
        private System.Windows.Forms.Button cmdApply;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageStyle;
        private BelbeNix.Controls.ColorBox colorBackground;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkShowTitleBar;
        private System.Windows.Forms.CheckBox chkShowTitleBarValues;
        private System.Windows.Forms.CheckBox chkTitleBarUsePlotColor;
        private System.Windows.Forms.CheckBox chkApplyAll;
        private System.Windows.Forms.CheckBox chkAbbrevIndNames;
    
        private System.Windows.Forms.CheckBox chkShowPlotAbbrevs;
        private System.Windows.Forms.CheckBox chkDataTimeStamp;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.CheckBox chkShowIndicatorParams;
        private System.Windows.Forms.CheckBox chkShowOHLC;


        //============================================================
        // Constructor
        //============================================================

        public PaneProperties()
        {
            // Controls are created first, so the icon and themes are applied to a form whose
            // controls already exist.
            InitializeComponent();
            Icon = Preferences.AppIcon;
            BelbeNix.Controls.Themes.ApplyThemes(this);
        }

        //============================================================
        // Dispose
        //============================================================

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

        //============================================================
        // InitializeComponent
        //============================================================

        private void InitializeComponent()
        {
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdApply = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageStyle = new System.Windows.Forms.TabPage();
            this.chkShowIndicatorParams = new System.Windows.Forms.CheckBox();
            this.chkDataTimeStamp = new System.Windows.Forms.CheckBox();
            this.chkShowPlotAbbrevs = new System.Windows.Forms.CheckBox();
            this.chkAbbrevIndNames = new System.Windows.Forms.CheckBox();
            this.chkApplyAll = new System.Windows.Forms.CheckBox();
            this.chkTitleBarUsePlotColor = new System.Windows.Forms.CheckBox();
            this.chkShowTitleBarValues = new System.Windows.Forms.CheckBox();
            this.chkShowTitleBar = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.colorBackground = new BelbeNix.Controls.ColorBox();
            this.chkShowOHLC = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.tabPageStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)))); this.cmdOk.Location = new System.Drawing.Point(128, 243);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(72, 24);
            this.cmdOk.TabIndex = 90;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)))); this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(288, 243);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(72, 24);
            this.cmdApply.TabIndex = 92;
            this.cmdApply.Text = "&Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)))); this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(208, 243);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 91;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageStyle);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(352, 227);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageStyle
            // 
            this.tabPageStyle.Controls.Add(this.chkShowOHLC);
            this.tabPageStyle.Controls.Add(this.chkShowIndicatorParams);
            this.tabPageStyle.Controls.Add(this.chkDataTimeStamp);
            this.tabPageStyle.Controls.Add(this.chkShowPlotAbbrevs);
            this.tabPageStyle.Controls.Add(this.chkAbbrevIndNames);
            this.tabPageStyle.Controls.Add(this.chkApplyAll);
            this.tabPageStyle.Controls.Add(this.chkTitleBarUsePlotColor);
            this.tabPageStyle.Controls.Add(this.chkShowTitleBarValues);
            this.tabPageStyle.Controls.Add(this.chkShowTitleBar);
            this.tabPageStyle.Controls.Add(this.label1);
            this.tabPageStyle.Controls.Add(this.colorBackground);
            this.tabPageStyle.Location = new System.Drawing.Point(4, 22);
            this.tabPageStyle.Name = "tabPageStyle";
            this.tabPageStyle.Size = new System.Drawing.Size(344, 201);
            this.tabPageStyle.TabIndex = 0;
            this.tabPageStyle.Text = "Style";
            // 
            // chkShowIndicatorParams
            // 
            this.chkShowIndicatorParams.Location = new System.Drawing.Point(32, 79);
            this.chkShowIndicatorParams.Name = "chkShowIndicatorParams";
            this.chkShowIndicatorParams.Size = new System.Drawing.Size(168, 16);
            this.chkShowIndicatorParams.TabIndex = 10;
            this.chkShowIndicatorParams.Text = "Show indicator parameters";
            this.chkShowIndicatorParams.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkDataTimeStamp
            // 
            this.chkDataTimeStamp.Location = new System.Drawing.Point(32, 57);
            this.chkDataTimeStamp.Name = "chkDataTimeStamp";
            this.chkDataTimeStamp.Size = new System.Drawing.Size(136, 16);
            this.chkDataTimeStamp.TabIndex = 9;
            this.chkDataTimeStamp.Text = "Show data timestamp";
            this.chkDataTimeStamp.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowPlotAbbrevs
            // 
            this.chkShowPlotAbbrevs.Location = new System.Drawing.Point(176, 177);
            this.chkShowPlotAbbrevs.Name = "chkShowPlotAbbrevs";
            this.chkShowPlotAbbrevs.Size = new System.Drawing.Size(152, 16);
            this.chkShowPlotAbbrevs.TabIndex = 5;
            this.chkShowPlotAbbrevs.Text = "Show plot abb&reviations";
            this.chkShowPlotAbbrevs.Visible = false;
            this.chkShowPlotAbbrevs.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkAbbrevIndNames
            // 
            this.chkAbbrevIndNames.Location = new System.Drawing.Point(32, 35);
            this.chkAbbrevIndNames.Name = "chkAbbrevIndNames";
            this.chkAbbrevIndNames.Size = new System.Drawing.Size(168, 16);
            this.chkAbbrevIndNames.TabIndex = 2;
            this.chkAbbrevIndNames.Text = "A&bbreviate Indicator Names";
            this.chkAbbrevIndNames.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkApplyAll
            // 
            this.chkApplyAll.Location = new System.Drawing.Point(16, 124);
            this.chkApplyAll.Name = "chkApplyAll";
            this.chkApplyAll.Size = new System.Drawing.Size(120, 16);
            this.chkApplyAll.TabIndex = 8;
            this.chkApplyAll.Text = "&Apply to all panes";
            this.chkApplyAll.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkTitleBarUsePlotColor
            // 
            this.chkTitleBarUsePlotColor.Location = new System.Drawing.Point(189, 57);
            this.chkTitleBarUsePlotColor.Name = "chkTitleBarUsePlotColor";
            this.chkTitleBarUsePlotColor.Size = new System.Drawing.Size(152, 16);
            this.chkTitleBarUsePlotColor.TabIndex = 3;
            this.chkTitleBarUsePlotColor.Text = "Use &colours";
            this.chkTitleBarUsePlotColor.Visible = false;
            this.chkTitleBarUsePlotColor.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowTitleBarValues
            // 
            this.chkShowTitleBarValues.Location = new System.Drawing.Point(168, 155);
            this.chkShowTitleBarValues.Name = "chkShowTitleBarValues";
            this.chkShowTitleBarValues.Size = new System.Drawing.Size(160, 16);
            this.chkShowTitleBarValues.TabIndex = 4;
            this.chkShowTitleBarValues.Text = "Show &final plot values";
            this.chkShowTitleBarValues.Visible = false;
            this.chkShowTitleBarValues.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowTitleBar
            // 
            this.chkShowTitleBar.Location = new System.Drawing.Point(16, 11);
            this.chkShowTitleBar.Name = "chkShowTitleBar";
            this.chkShowTitleBar.Size = new System.Drawing.Size(136, 16);
            this.chkShowTitleBar.TabIndex = 1;
            this.chkShowTitleBar.Text = "Show pane &title bar";
            this.chkShowTitleBar.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(224, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Bac&kground Colour:";
            // 
            // colorBackground
            // 
            this.colorBackground.Color = System.Drawing.Color.White;
            this.colorBackground.Location = new System.Drawing.Point(224, 27);
            this.colorBackground.Name = "colorBackground";
            this.colorBackground.Size = new System.Drawing.Size(104, 24);
            this.colorBackground.TabIndex = 7;
            this.colorBackground.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowOHLC
            // 
            this.chkShowOHLC.Location = new System.Drawing.Point(32, 101);
            this.chkShowOHLC.Name = "chkShowOHLC";
            this.chkShowOHLC.Size = new System.Drawing.Size(168, 16);
            this.chkShowOHLC.TabIndex = 11;
            this.chkShowOHLC.Text = "Show OHLC";
            this.chkShowOHLC.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // PaneProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(368, 272);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PaneProperties";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pane Properties";
            this.tabControl.ResumeLayout(false);
            this.tabPageStyle.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        //============================================================
        // Pane
        //============================================================

        public ChartPane Pane
        {
            get{return _pane;}
            set
            {
                _pane = value;
                // Assigning a pane immediately refreshes every control from it.
                UpdateUI();
            }
        }

        //============================================================
        // UpdateUI
        //============================================================

        private void UpdateUI()
        {
            // Style
            colorBackground.Color = _pane.BackColor;
            chkShowTitleBar.Checked = _pane.TitleBar.Visible;
            chkShowTitleBarValues.Checked = _pane.TitleBar.ShowValues;
            chkAbbrevIndNames.Checked = _pane.TitleBar.AbbrevIndNames;
            chkShowPlotAbbrevs.Checked = _pane.TitleBar.ShowPlotAbbrevs;
            chkTitleBarUsePlotColor.Checked = _pane.TitleBar.UsePlotColor;
            chkDataTimeStamp.Checked = _pane.TitleBar.ShowTimeStamp;
            chkShowIndicatorParams.Checked = _pane.TitleBar.ShowIndicatorParams;
            // These assignments can raise CheckedChanged or ColorChanged and, through
            // PropertyChanged, enable Apply, which is why Apply is disabled again afterwards; the
            // dependent boxes' Enabled states are refreshed only when such an event fires.
            chkShowOHLC.Checked = _pane.TitleBar.ShowOHLC;

            // Can't apply

            cmdApply.Enabled = false;
        }

        //============================================================
        // ValidateForm
        //============================================================

        private Boolean ValidateForm()
        {
            // Always true, so OK and Apply never stop on validation.
            return true;
        }

        //============================================================
        // ApplyChanges
        //============================================================

        private ICommand ApplyChanges(Pane pane)
        {
            // With apply-all, the chart's panes may be of other types; those receive only the
            // background colour.
            if (pane is ChartPane)
            {
               // Every title bar setting is copied from the controls, including the hidden boxes,
               // so values the user cannot see are written back as loaded.
               return new ChartPanePropCommand()
                {
                    Pane = (ChartPane)pane,
                    BackColor = colorBackground.Color, 
                    TitleBarVisible = chkShowTitleBar.Checked,
                    TitleBarShowValues = chkShowTitleBarValues.Checked,
                    TitleBarUsePlotColor = chkTitleBarUsePlotColor.Checked,
                    TitleBarAbbrevIndNames = chkAbbrevIndNames.Checked,
                    TitleBarShowPlotAbbrevs = chkShowPlotAbbrevs.Checked,
                    TitleBarShowTimeStamp =chkDataTimeStamp.Checked,
                    TitleBarShowIndicatorParams = chkShowIndicatorParams.Checked,
                    TitleBarShowOHLC = chkShowOHLC.Checked
                };
            }
            else
            {
                return new PanePropCommand() { Pane = pane, BackColor = colorBackground.Color };
            }
        }

        private void ApplyChanges()
        {
            ICommand command;
            //--------------------
            // Handle apply all
            //--------------------

            if (!chkApplyAll.Checked)
            {
                command = ApplyChanges(_pane);
            }
            else
            {
                // All panes, the edited one included, are bundled into one compound command named
                // Pane Changes.
                CompoundCommand compound = new CompoundCommand();
                compound.Name = "Pane Changes";
                foreach (Pane pane in _pane.Chart.Panes)
                {
                    compound.Add(ApplyChanges(pane));
                }
                command = compound;
            }
            // Changes reach the pane only through the chart's Run; nothing here writes pane
            // properties directly.
            _pane.Chart.Run(command);
        }

        //============================================================
        // PropertyChanged
        //============================================================

        private void PropertyChanged()
        {
            // Called for any control change, including the loads done by UpdateUI.
            cmdApply.Enabled = true;
            // Title bar options are usable only while the title bar itself is shown.
            chkShowTitleBarValues.Enabled = chkShowTitleBar.Checked;
            chkAbbrevIndNames.Enabled = chkShowTitleBar.Checked;
            chkTitleBarUsePlotColor.Enabled = chkShowTitleBar.Checked;
            // Plot abbreviations also need final values shown, so title bar on with values off
            // leaves this box disabled.
            chkShowPlotAbbrevs.Enabled = chkShowTitleBar.Checked && chkShowTitleBarValues.Checked;
            chkDataTimeStamp.Enabled = chkShowTitleBar.Checked;
            chkShowIndicatorParams.Enabled = chkShowTitleBar.Checked;
            chkShowOHLC.Enabled = chkShowTitleBar.Checked;
        }

        //============================================================
        // PropertyChanged
        //============================================================

        private void PropertyChanged(object sender, EventArgs e)
        {
            // Adapts the event signature of every control handler to the parameterless overload.
            PropertyChanged();
        }

        //============================================================
        // cmdOk_Click
        //============================================================

        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            //--------------------
            // Check for preview
            //--------------------

            if (cmdApply.Enabled)
            {
                // An enabled Apply means there are unapplied changes; they are applied before
                // closing, and a failed validation keeps the dialog open.
                if (ValidateForm())
                    ApplyChanges();
                else
                    return;
            }

            //--------------------
            // Close form
            //--------------------

            DialogResult = DialogResult.OK;
            Close();
        }

        //============================================================
        // cmdApply_Click
        //============================================================

        private void cmdApply_Click(object sender, System.EventArgs e)
        {
            if (ValidateForm())
            {
                ApplyChanges();
                // Disabling Apply marks the changes as applied, so a later OK closes without
                // running them again.
                cmdApply.Enabled = false;
            }
        }

        //============================================================
        // cmdCancel_Click
        //============================================================

        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without applying; anything already applied with Apply stays in the chart.
            Close();
        }
    }
}
