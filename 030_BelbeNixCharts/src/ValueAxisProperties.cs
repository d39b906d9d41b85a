/*
 * Edits one value axis and its painter in a dialog. Setting ValueAxisPainter loads their state
 * into the controls through UpdateUI. This must happen before use, because the load, apply and
 * ratio code all read _valueAxisPainter. Control edits route through PropertyChanged, which marks
 * the dialog dirty by enabling Apply. Apply and OK validate the ratio text, and ApplyChanges then
 * gathers axis and painter property commands into one compound command and runs it on the chart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Collections.Commands;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Summary description for ValueAxisProperties.
	/// </summary>
	public class ValueAxisProperties : System.Windows.Forms.Form
	{
		/// <summary>
		/// The painter being edited; the axis, pane and chart that changes go to are all reached
		/// through it.
		/// </summary>
		private ValueAxisPainter _valueAxisPainter;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageRange;
		private System.Windows.Forms.TabPage tabPageGrid;
		private System.Windows.Forms.Label lblMinWidth;
		private BelbeNix.Controls.ColorBox colorBoxMinor;
		private BelbeNix.Controls.ThicknessBox widthBoxMinor;
		private System.Windows.Forms.Label lblMinStyle;
		private BelbeNix.Controls.DashStyleBox dashBoxMinor;
		private System.Windows.Forms.Label lblMinColor;
		private System.Windows.Forms.CheckBox chkShowMinorGridLines;
		private System.Windows.Forms.Button cmdGridDefaults;
		private System.Windows.Forms.CheckBox chkAutoScale;
		private System.Windows.Forms.CheckBox chkInvertScale;
		private System.Windows.Forms.CheckBox chkSemiLog;
		private System.Windows.Forms.CheckBox chkAllowDrag;
		private System.Windows.Forms.CheckBox chkShowLastPointTags;
		private System.Windows.Forms.CheckBox chkGridApplyToAll;
		private System.Windows.Forms.CheckBox chkLockRatio;
		private System.Windows.Forms.TextBox txtLockRatio;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkShowOtherTags;
		private System.Windows.Forms.CheckBox chkShowPriceTags;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ValueAxisProperties()
		{
			InitializeComponent();

			Icon = Preferences.AppIcon;
			Themes.ApplyThemes(this);
		}

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Flag to indicate if we are disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
			BelbeNix.Controls.Dash dash1 = new BelbeNix.Controls.Dash();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueAxisProperties));
            this.cmdApply = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageRange = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkShowOtherTags = new System.Windows.Forms.CheckBox();
            this.chkShowPriceTags = new System.Windows.Forms.CheckBox();
            this.chkShowLastPointTags = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLockRatio = new System.Windows.Forms.TextBox();
            this.chkLockRatio = new System.Windows.Forms.CheckBox();
            this.chkAllowDrag = new System.Windows.Forms.CheckBox();
            this.chkSemiLog = new System.Windows.Forms.CheckBox();
            this.chkInvertScale = new System.Windows.Forms.CheckBox();
            this.chkAutoScale = new System.Windows.Forms.CheckBox();
            this.tabPageGrid = new System.Windows.Forms.TabPage();
            this.chkGridApplyToAll = new System.Windows.Forms.CheckBox();
            this.cmdGridDefaults = new System.Windows.Forms.Button();
            this.lblMinWidth = new System.Windows.Forms.Label();
            this.colorBoxMinor = new BelbeNix.Controls.ColorBox();
            this.widthBoxMinor = new BelbeNix.Controls.ThicknessBox();
            this.lblMinStyle = new System.Windows.Forms.Label();
            this.dashBoxMinor = new BelbeNix.Controls.DashStyleBox();
            this.lblMinColor = new System.Windows.Forms.Label();
            this.chkShowMinorGridLines = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabPageRange.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Enabled = false;
            this.cmdApply.Location = new System.Drawing.Point(354, 300);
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
            this.cmdCancel.Location = new System.Drawing.Point(274, 300);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 91;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(194, 300);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(72, 24);
            this.cmdOk.TabIndex = 90;
            this.cmdOk.Text = "OK";
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageRange);
            this.tabControl1.Controls.Add(this.tabPageGrid);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(404, 275);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageRange
            // 
            this.tabPageRange.Controls.Add(this.groupBox1);
            this.tabPageRange.Controls.Add(this.label1);
            this.tabPageRange.Controls.Add(this.txtLockRatio);
            this.tabPageRange.Controls.Add(this.chkLockRatio);
            this.tabPageRange.Controls.Add(this.chkAllowDrag);
            this.tabPageRange.Controls.Add(this.chkSemiLog);
            this.tabPageRange.Controls.Add(this.chkInvertScale);
            this.tabPageRange.Controls.Add(this.chkAutoScale);
            this.tabPageRange.Location = new System.Drawing.Point(4, 22);
            this.tabPageRange.Name = "tabPageRange";
            this.tabPageRange.Size = new System.Drawing.Size(396, 249);
            this.tabPageRange.TabIndex = 0;
            this.tabPageRange.Text = "Range";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkShowOtherTags);
            this.groupBox1.Controls.Add(this.chkShowPriceTags);
            this.groupBox1.Controls.Add(this.chkShowLastPointTags);
            this.groupBox1.Location = new System.Drawing.Point(16, 70);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(274, 77);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tags";
            // 
            // chkShowOtherTags
            // 
            this.chkShowOtherTags.AutoSize = true;
            this.chkShowOtherTags.Location = new System.Drawing.Point(144, 47);
            this.chkShowOtherTags.Name = "chkShowOtherTags";
            this.chkShowOtherTags.Size = new System.Drawing.Size(109, 17);
            this.chkShowOtherTags.TabIndex = 11;
            this.chkShowOtherTags.Text = "Show Other Tags";
            this.chkShowOtherTags.UseVisualStyleBackColor = true;
            this.chkShowOtherTags.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowPriceTags
            // 
            this.chkShowPriceTags.AutoSize = true;
            this.chkShowPriceTags.Location = new System.Drawing.Point(24, 47);
            this.chkShowPriceTags.Name = "chkShowPriceTags";
            this.chkShowPriceTags.Size = new System.Drawing.Size(107, 17);
            this.chkShowPriceTags.TabIndex = 10;
            this.chkShowPriceTags.Text = "Show Price Tags";
            this.chkShowPriceTags.UseVisualStyleBackColor = true;
            this.chkShowPriceTags.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkShowLastPointTags
            // 
            this.chkShowLastPointTags.Location = new System.Drawing.Point(6, 19);
            this.chkShowLastPointTags.Name = "chkShowLastPointTags";
            this.chkShowLastPointTags.Size = new System.Drawing.Size(135, 22);
            this.chkShowLastPointTags.TabIndex = 3;
            this.chkShowLastPointTags.Text = "Show last-point &tags";
            this.chkShowLastPointTags.CheckedChanged += new System.EventHandler(this.chkShowLastPointTags_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(200, 218);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 16);
            this.label1.TabIndex = 8;
            this.label1.Text = "points (or dollars) per tick";
            // 
            // txtLockRatio
            // 
            this.txtLockRatio.Location = new System.Drawing.Point(128, 215);
            this.txtLockRatio.Name = "txtLockRatio";
            this.txtLockRatio.Size = new System.Drawing.Size(64, 20);
            this.txtLockRatio.TabIndex = 7;
            this.txtLockRatio.Text = "0.1";
            this.txtLockRatio.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkLockRatio
            // 
            this.chkLockRatio.Location = new System.Drawing.Point(16, 217);
            this.chkLockRatio.Name = "chkLockRatio";
            this.chkLockRatio.Size = new System.Drawing.Size(120, 16);
            this.chkLockRatio.TabIndex = 6;
            this.chkLockRatio.Text = "Lock scale &ratio at";
            this.chkLockRatio.CheckedChanged += new System.EventHandler(this.chkLockRatio_CheckedChanged);
            // 
            // chkAllowDrag
            // 
            this.chkAllowDrag.Location = new System.Drawing.Point(16, 48);
            this.chkAllowDrag.Name = "chkAllowDrag";
            this.chkAllowDrag.Size = new System.Drawing.Size(288, 16);
            this.chkAllowDrag.TabIndex = 2;
            this.chkAllowDrag.Text = "Allow &Dragging (when the pane is dragged)";
            this.chkAllowDrag.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSemiLog
            // 
            this.chkSemiLog.Location = new System.Drawing.Point(16, 185);
            this.chkSemiLog.Name = "chkSemiLog";
            this.chkSemiLog.Size = new System.Drawing.Size(96, 16);
            this.chkSemiLog.TabIndex = 5;
            this.chkSemiLog.Text = "Semi-&Log";
            this.chkSemiLog.CheckedChanged += new System.EventHandler(this.chkSemiLog_CheckedChanged);
            // 
            // chkInvertScale
            // 
            this.chkInvertScale.Location = new System.Drawing.Point(16, 153);
            this.chkInvertScale.Name = "chkInvertScale";
            this.chkInvertScale.Size = new System.Drawing.Size(104, 16);
            this.chkInvertScale.TabIndex = 4;
            this.chkInvertScale.Text = "&Invert Scale";
            this.chkInvertScale.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkAutoScale
            // 
            this.chkAutoScale.Location = new System.Drawing.Point(16, 16);
            this.chkAutoScale.Name = "chkAutoScale";
            this.chkAutoScale.Size = new System.Drawing.Size(96, 16);
            this.chkAutoScale.TabIndex = 1;
            this.chkAutoScale.Text = "&Auto Scale";
            this.chkAutoScale.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // tabPageGrid
            // 
            this.tabPageGrid.Controls.Add(this.chkGridApplyToAll);
            this.tabPageGrid.Controls.Add(this.cmdGridDefaults);
            this.tabPageGrid.Controls.Add(this.lblMinWidth);
            this.tabPageGrid.Controls.Add(this.colorBoxMinor);
            this.tabPageGrid.Controls.Add(this.widthBoxMinor);
            this.tabPageGrid.Controls.Add(this.lblMinStyle);
            this.tabPageGrid.Controls.Add(this.dashBoxMinor);
            this.tabPageGrid.Controls.Add(this.lblMinColor);
            this.tabPageGrid.Controls.Add(this.chkShowMinorGridLines);
            this.tabPageGrid.Location = new System.Drawing.Point(4, 22);
            this.tabPageGrid.Name = "tabPageGrid";
            this.tabPageGrid.Size = new System.Drawing.Size(396, 249);
            this.tabPageGrid.TabIndex = 1;
            this.tabPageGrid.Text = "Grid";
            // 
            // chkGridApplyToAll
            // 
            this.chkGridApplyToAll.Location = new System.Drawing.Point(16, 184);
            this.chkGridApplyToAll.Name = "chkGridApplyToAll";
            this.chkGridApplyToAll.Size = new System.Drawing.Size(248, 16);
            this.chkGridApplyToAll.TabIndex = 27;
            this.chkGridApplyToAll.Text = "&Apply grid settings to all panes in this chart";
            // 
            // cmdGridDefaults
            // 
            this.cmdGridDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdGridDefaults.Location = new System.Drawing.Point(308, 211);
            this.cmdGridDefaults.Name = "cmdGridDefaults";
            this.cmdGridDefaults.Size = new System.Drawing.Size(72, 24);
            this.cmdGridDefaults.TabIndex = 28;
            this.cmdGridDefaults.Text = "&Defaults";
            this.cmdGridDefaults.Click += new System.EventHandler(this.cmdGridDefaults_Click);
            // 
            // lblMinWidth
            // 
            this.lblMinWidth.Location = new System.Drawing.Point(24, 112);
            this.lblMinWidth.Name = "lblMinWidth";
            this.lblMinWidth.Size = new System.Drawing.Size(40, 16);
            this.lblMinWidth.TabIndex = 25;
            this.lblMinWidth.Text = "&Width:";
            // 
            // colorBoxMinor
            // 
            this.colorBoxMinor.Color = System.Drawing.SystemColors.WindowText;
            this.colorBoxMinor.Location = new System.Drawing.Point(64, 48);
            this.colorBoxMinor.Name = "colorBoxMinor";
            this.colorBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.colorBoxMinor.TabIndex = 22;
            this.colorBoxMinor.ColorChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // widthBoxMinor
            // 
            this.widthBoxMinor.Location = new System.Drawing.Point(64, 112);
            this.widthBoxMinor.Name = "widthBoxMinor";
            this.widthBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.widthBoxMinor.TabIndex = 26;
            this.widthBoxMinor.Thickness = 1;
            this.widthBoxMinor.ThicknessChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblMinStyle
            // 
            this.lblMinStyle.Location = new System.Drawing.Point(24, 80);
            this.lblMinStyle.Name = "lblMinStyle";
            this.lblMinStyle.Size = new System.Drawing.Size(40, 16);
            this.lblMinStyle.TabIndex = 23;
            this.lblMinStyle.Text = "&Style:";
            // 
            // dashBoxMinor
            // 
			this.dashBoxMinor.Dash = dash1;
			this.dashBoxMinor.LineWidth = 2;
            this.dashBoxMinor.Location = new System.Drawing.Point(64, 80);
            this.dashBoxMinor.Name = "dashBoxMinor";
            this.dashBoxMinor.Size = new System.Drawing.Size(96, 24);
            this.dashBoxMinor.TabIndex = 24;
            this.dashBoxMinor.DashStyleChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblMinColor
            // 
            this.lblMinColor.Location = new System.Drawing.Point(24, 48);
            this.lblMinColor.Name = "lblMinColor";
            this.lblMinColor.Size = new System.Drawing.Size(48, 16);
            this.lblMinColor.TabIndex = 21;
            this.lblMinColor.Text = "&Colour:";
            // 
            // chkShowMinorGridLines
            // 
            this.chkShowMinorGridLines.Location = new System.Drawing.Point(16, 16);
            this.chkShowMinorGridLines.Name = "chkShowMinorGridLines";
            this.chkShowMinorGridLines.Size = new System.Drawing.Size(160, 16);
            this.chkShowMinorGridLines.TabIndex = 20;
            this.chkShowMinorGridLines.Text = "Show &grid lines";
            this.chkShowMinorGridLines.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // ValueAxisProperties
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(434, 331);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cmdApply);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValueAxisProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Value Axis Properties";
            this.tabControl1.ResumeLayout(false);
            this.tabPageRange.ResumeLayout(false);
            this.tabPageRange.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Dialog properties and methods

		private void PropertyChanged()
		{
			// Allow Dragging is enabled only while Auto Scale is unchecked. Every edit also
			// enables Apply, and OK checks that to decide whether anything needs applying.
			chkAllowDrag.Enabled = !chkAutoScale.Checked;
			cmdApply.Enabled = true;
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		/// <summary>
		/// Value Axis painter object.
		/// </summary>
		public ValueAxisPainter ValueAxisPainter
		{
			get { return _valueAxisPainter; }
			set
			{
				_valueAxisPainter = value;
				UpdateUI();
			}
		}

		private void UpdateUI()
		{
			ValueAxis va = _valueAxisPainter.ValueAxis;

			chkAutoScale.Checked = va.AutoScale;
			chkAllowDrag.Checked = va.AllowDrag;
			chkInvertScale.Checked = va.Invert;
			chkSemiLog.Checked = va.Log;

			chkShowLastPointTags.Checked = _valueAxisPainter.ShowTags;
			chkShowPriceTags.Checked = _valueAxisPainter.ShowPriceTags;
			chkShowOtherTags.Checked = _valueAxisPainter.ShowOtherTags;
			// If neither price nor other tags are on, both are switched on, in the controls and
			// directly on the painter, outside any command.
			if (!(_valueAxisPainter.ShowOtherTags || _valueAxisPainter.ShowPriceTags))
			{
				chkShowPriceTags.Checked = chkShowOtherTags.Checked = true;
				_valueAxisPainter.ShowPriceTags = _valueAxisPainter.ShowOtherTags = true;
			}
			chkLockRatio.Checked = va.LockAspect;
			txtLockRatio.Text = CurrentLockRatio();
			// Semi-log and lock ratio exclude each other, each disabled while the other is
			// checked. The ratio box is editable only when locking without log scaling.
			chkSemiLog.Enabled = !chkLockRatio.Checked;
			chkLockRatio.Enabled = !chkSemiLog.Checked;
			txtLockRatio.Enabled = !chkSemiLog.Checked && chkLockRatio.Checked;

			colorBoxMinor.Color = _valueAxisPainter.GridPen.Color;
			chkShowMinorGridLines.Checked = _valueAxisPainter.ShowGridLines;
			dashBoxMinor.Dash = new BelbeNix.Controls.Dash(_valueAxisPainter.GridPen.DashStyle, _valueAxisPainter.GridPen.DashPattern);
			widthBoxMinor.Thickness = (int)_valueAxisPainter.GridPen.Width;

			Text = _valueAxisPainter.ValueAxis.ValueName + " Axis Properties";
			// Setting the controls above fires their change handlers, which enable Apply, so it is
			// reset last to leave a freshly loaded dialog clean.
			cmdApply.Enabled = false;
		}

		private bool ValidateForm()
		{
			try
			{
				// The ratio is parsed only while its box is enabled. A parse failure, or a value
				// that is zero, negative or rejected by IsNormalDouble, falls to the catch.
				if (txtLockRatio.Enabled)
				{
					double ratio = double.Parse(txtLockRatio.Text);
					if (ratio <= 0.0 || !MathUtils.IsNormalDouble(ratio))
						throw new Exception();
				}
			}
			catch (Exception)
			{
				return Message.PropError("Please enter a valid number greater than zero for the scale ratio.");
			}
			return true;
		}

		private void ApplyChanges()
		{
			// Collecting every change into one compound command lets the chart run the axis and
			// painter updates as a single command.
			CompoundCommand masterCmd = new CompoundCommand();

			// First apply to this ValueAxis object.
			ValueAxisPropCommand cmd1 = new ValueAxisPropCommand();

			cmd1.ValueAxis = _valueAxisPainter.ValueAxis;
			cmd1.AutoScale = chkAutoScale.Checked;
			cmd1.AllowDrag = chkAllowDrag.Checked;
			cmd1.Invert = chkInvertScale.Checked;
			cmd1.Log = chkSemiLog.Checked;
			cmd1.LockAspect = chkLockRatio.Checked;
			// With the box disabled, the axis keeps its current LockRatio instead of parsing the
			// displayed text.
			if (txtLockRatio.Enabled)
				cmd1.LockRatio = double.Parse(txtLockRatio.Text);
			else
				cmd1.LockRatio = _valueAxisPainter.ValueAxis.LockRatio;
			masterCmd.Add(cmd1);

			// Then its ValueAxisPainter objects.
			foreach (ChartPane pane in _valueAxisPainter.Pane.Chart.ChartPanes)
			{
				// Grid settings go to every pane when apply-to-all is checked, otherwise only to
				// this painter's own pane.
				if (chkGridApplyToAll.Checked || pane == _valueAxisPainter.Pane)
				{
					ValueAxisPainter vp;
					// The same side is used in each pane: the right painter if the edited painter
					// is its pane's right painter, otherwise the left.
					if (_valueAxisPainter == _valueAxisPainter.Pane.RightAxisPainter)
						vp = pane.RightAxisPainter;
					else
						vp = pane.LeftAxisPainter;

					ValueAxisPainterPropCommand cmd2 = new ValueAxisPainterPropCommand(vp);

					cmd2.ValueAxisPainter = vp;
					// Tag visibility is set only on this dialog's own pane; other panes receive
					// grid settings alone.
					if (pane == _valueAxisPainter.Pane)
					{
						cmd2.ShowTags = chkShowLastPointTags.Checked;
						cmd2.ShowPriceTags = chkShowPriceTags.Checked;
						cmd2.ShowOtherTags = chkShowOtherTags.Checked;
					}

					cmd2.ShowGridLines = chkShowMinorGridLines.Checked;
					cmd2.GridPen = new PenInfo(colorBoxMinor.Color);
					cmd2.GridPen.Width = widthBoxMinor.Thickness;
					cmd2.GridPen.DashStyle = dashBoxMinor.Dash.DashStyle;
					cmd2.GridPen.DashPattern = dashBoxMinor.Dash.DashPattern;
					masterCmd.Add(cmd2);
				}
			}

			_valueAxisPainter.Pane.Chart.Run(masterCmd);

			cmdApply.Enabled = false;
		}

		

		#endregion

		#region Event handlers

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// Apply is enabled only while edits are pending, so with none OK just closes. A failed
			// validation returns without closing, so the ratio can be corrected.
			if (cmdApply.Enabled)
			{
				if (ValidateForm())
					ApplyChanges();
				else
					return;
			}
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			if (ValidateForm())
				ApplyChanges();
			// While the ratio box is disabled, the axis is rescaled and the box refreshed with the
			// ratio implied by the new scale.
			if (!txtLockRatio.Enabled)
			{
				_valueAxisPainter.ValueAxis.ApplyAutoScale();
				txtLockRatio.Text = CurrentLockRatio();
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void cmdGridDefaults_Click(object sender, EventArgs e)
		{
			chkShowMinorGridLines.Checked = true;
			colorBoxMinor.Color = Color.LightGray;
			widthBoxMinor.Thickness = 0;
			dashBoxMinor.Dash = new BelbeNix.Controls.Dash(new float[] { 3f, 3f });
			PropertyChanged();
		}

		private void chkLockRatio_CheckedChanged(object sender, EventArgs e)
		{
			chkSemiLog.Enabled = !chkLockRatio.Checked;
			txtLockRatio.Enabled = !chkSemiLog.Checked && chkLockRatio.Checked;
			PropertyChanged();
		}

		private void chkSemiLog_CheckedChanged(object sender, EventArgs e)
		{
			chkLockRatio.Enabled = !chkSemiLog.Checked;
			txtLockRatio.Enabled = !chkSemiLog.Checked && chkLockRatio.Checked;
			PropertyChanged();
		}

		/// <summary>
		/// Returns the stored ratio when the aspect is locked, and otherwise derives one from the
		/// current layout.
		/// </summary>
		private string CurrentLockRatio()
		{
			ValueAxis va = _valueAxisPainter.ValueAxis;
			if (va.LockAspect)
				return va.LockRatio.ToString();
			try
			{
				TimeAxis ta = va.Pane.TimeAxis;
				// Bars per horizontal pixel; for example, 200 bars over 400 pixels gives 0.5.
				double timeScale = (double)ta.TicksBetween(ta.StartTime, ta.EndTime, TimeDelta.Bars)
												/ (ta.PhysicalRight - ta.PhysicalLeft);
				// Value range over timeScale over pixel height; for example, a range of 50 over
				// 250 pixels at 0.5 gives 50 / 0.5 / 250 = 0.4.
				double valueScale = (va.MaxValue - va.MinValue) / timeScale / (va.PhysicalBottom - va.PhysicalTop);
				// Results above 10 are shown with no decimals and smaller ones with four, so 0.4
				// shows as 0.4000.
				if (valueScale > 10)
					return valueScale.ToString("N0");
				else
					return valueScale.ToString("N4");
			}
			catch
			{
				// Any exception while computing the scale falls back to the stored ratio.
				return va.LockRatio.ToString();
			}
		}

		private void chkShowLastPointTags_CheckedChanged(object sender, EventArgs e)
		{
			// The price and other tag boxes are editable only while last-point tags are shown, and
			// their checked state is kept either way.
			if (!chkShowLastPointTags.Checked)
			{
				chkShowPriceTags.Enabled = chkShowOtherTags.Enabled = false;
			}
			else
			{
				chkShowPriceTags.Enabled = chkShowOtherTags.Enabled = true;
			}
			PropertyChanged();
		}

		#endregion
	}
}
