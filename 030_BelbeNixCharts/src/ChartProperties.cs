/*
 * Dialog that edits three chart display flags: splitter bars, left axis and right axis. Assigning
 * Chart loads the current values into the checkboxes. Any checkbox change enables Apply, and Apply
 * or OK with pending changes sends them to the chart as a ChartPropCommand.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.Controls;

namespace BelbeNix.Charts
{
	public class ChartProperties : Form
	{
		public ChartProperties()
		{
			InitializeComponent();
            this.Icon = Preferences.AppIcon;
            Themes.ApplyThemes(this);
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

		private Chart _chart = null;
		/// <summary>
		/// The setter calls UpdateUI, which reads from _chart, so a non-null chart must be assigned
		/// before the form is used.
		/// </summary>
		public Chart Chart 
		{ 
			set 
			{ 
				_chart = value;
				UpdateUI();
			}
			get
			{
				return _chart;
			}
		}

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabStyle;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.CheckBox chkShowSplitterBars;
		private System.Windows.Forms.CheckBox chkShowLeftScale;
		private System.Windows.Forms.CheckBox chkShowRightScale;
		private System.ComponentModel.Container components = null;
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabStyle = new System.Windows.Forms.TabPage();
			this.chkShowRightScale = new System.Windows.Forms.CheckBox();
			this.chkShowLeftScale = new System.Windows.Forms.CheckBox();
			this.chkShowSplitterBars = new System.Windows.Forms.CheckBox();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabStyle.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabStyle});
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(352, 216);
			this.tabControl1.TabIndex = 0;
			// 
			// tabStyle
			// 
			this.tabStyle.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.chkShowRightScale,
																				   this.chkShowLeftScale,
																				   this.chkShowSplitterBars});
			this.tabStyle.Location = new System.Drawing.Point(4, 22);
			this.tabStyle.Name = "tabStyle";
			this.tabStyle.Size = new System.Drawing.Size(344, 190);
			this.tabStyle.TabIndex = 0;
			this.tabStyle.Text = "Style";
			// 
			// chkShowRightScale
			// 
			this.chkShowRightScale.Location = new System.Drawing.Point(8, 64);
			this.chkShowRightScale.Name = "chkShowRightScale";
			this.chkShowRightScale.Size = new System.Drawing.Size(144, 16);
			this.chkShowRightScale.TabIndex = 3;
			this.chkShowRightScale.Text = "Show &right axis";
			this.chkShowRightScale.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// chkShowLeftScale
			// 
			this.chkShowLeftScale.Location = new System.Drawing.Point(8, 40);
			this.chkShowLeftScale.Name = "chkShowLeftScale";
			this.chkShowLeftScale.Size = new System.Drawing.Size(136, 16);
			this.chkShowLeftScale.TabIndex = 2;
			this.chkShowLeftScale.Text = "Show &left axis";
			this.chkShowLeftScale.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// chkShowSplitterBars
			// 
			this.chkShowSplitterBars.Location = new System.Drawing.Point(8, 16);
			this.chkShowSplitterBars.Name = "chkShowSplitterBars";
			this.chkShowSplitterBars.Size = new System.Drawing.Size(144, 16);
			this.chkShowSplitterBars.TabIndex = 1;
			this.chkShowSplitterBars.Text = "&Show pane splitter bars";
			this.chkShowSplitterBars.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(208, 232);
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
			this.cmdApply.Location = new System.Drawing.Point(288, 232);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(72, 24);
			this.cmdApply.TabIndex = 92;
			this.cmdApply.Text = "&Apply";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(128, 232);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 90;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// ChartProperties
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(368, 261);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdCancel,
																		  this.cmdApply,
																		  this.cmdOk,
																		  this.tabControl1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChartProperties";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Chart Properties";
			this.tabControl1.ResumeLayout(false);
			this.tabStyle.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Setting Checked raises CheckedChanged, which enables Apply. Apply is turned off last so
		/// that loading values does not count as an edit.
		/// </summary>
		private void UpdateUI()
		{
			this.chkShowSplitterBars.Checked = _chart.SplitterVisible;
			this.chkShowLeftScale.Checked = _chart.LeftMargin.Visible;
			this.chkShowRightScale.Checked = _chart.RightMargin.Visible;
			cmdApply.Enabled = false;
		}

		private bool ValidateForm()
		{
			
			return true;
		}

		private void ApplyChanges()
		{			
			ChartPropCommand cmd = new ChartPropCommand();
			cmd.Chart = _chart;
			cmd.SplitterVisible = chkShowSplitterBars.Checked;
			cmd.LeftMarginVisible = chkShowLeftScale.Checked;
			cmd.RightMarginVisible = chkShowRightScale.Checked;			
			_chart.Run(cmd);
		}

		private void PropertyChanged()
		{
			cmdApply.Enabled = true;
		}

		private void PropertyChanged(object sender, System.EventArgs e)
		{
			PropertyChanged();
		}

		/// <summary>
		/// The Apply button's Enabled state serves as the unsaved-changes flag. OK with nothing
		/// pending just closes with DialogResult.OK.
		/// </summary>
		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			if ( this.cmdApply.Enabled )
			{
				if ( ValidateForm() )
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

		/// <summary>
		/// Apply disables itself after running, so pressing it again or pressing OK does not resend
		/// the same command.
		/// </summary>
		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			if ( ValidateForm() )
			{
				ApplyChanges();
				cmdApply.Enabled = false;
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
