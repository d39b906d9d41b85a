/*
 * Dialog that edits the info window preferences for plot colours, abbreviations and right-aligned
 * values. The constructor fills the check boxes from Preferences. OK writes them back, tells the
 * info window to reload and redraw, and invalidates the selected chart. Cancel closes without
 * writing anything, so the preferences stay unchanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using BelbeNix.Charts;
using BelbeNix.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	public class InfoWindowProps : System.Windows.Forms.Form
	{
		#region Private variables
		/// <summary>
		/// Used by ApplyChanges to reach the main form's info window and the selected chart
		/// control.
		/// </summary>
		AppRoot			_appRoot;
		#endregion

		#region Private controls
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage abbre;
		private System.Windows.Forms.CheckBox chkUsePlotColors;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.CheckBox chkUseAbbrev;
		private CheckBox chkRightAlignValueColumn;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors and destructors

		public InfoWindowProps(AppRoot appRoot)
		{
			InitializeComponent();


            Icon = Preferences.AppIcon;
 
   			// Apply skins
			BelbeNix.Controls.Themes.ApplyThemes(this );
			
			_appRoot = appRoot;

			UpdateUI();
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoWindowProps));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.abbre = new System.Windows.Forms.TabPage();
			this.chkUseAbbrev = new System.Windows.Forms.CheckBox();
			this.chkUsePlotColors = new System.Windows.Forms.CheckBox();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.chkRightAlignValueColumn = new System.Windows.Forms.CheckBox();
			this.tabControl.SuspendLayout();
			this.abbre.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.abbre);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(352, 216);
			this.tabControl.TabIndex = 0;
			// 
			// abbre
			// 
			this.abbre.Controls.Add(this.chkRightAlignValueColumn);
			this.abbre.Controls.Add(this.chkUseAbbrev);
			this.abbre.Controls.Add(this.chkUsePlotColors);
			this.abbre.Location = new System.Drawing.Point(4, 22);
			this.abbre.Name = "abbre";
			this.abbre.Size = new System.Drawing.Size(344, 190);
			this.abbre.TabIndex = 0;
			this.abbre.Text = "General";
			// 
			// chkUseAbbrev
			// 
			this.chkUseAbbrev.AutoSize = true;
			this.chkUseAbbrev.Location = new System.Drawing.Point(16, 46);
			this.chkUseAbbrev.Name = "chkUseAbbrev";
			this.chkUseAbbrev.Size = new System.Drawing.Size(111, 17);
			this.chkUseAbbrev.TabIndex = 1;
			this.chkUseAbbrev.Text = "Use abbreviations";
			this.chkUseAbbrev.UseVisualStyleBackColor = true;
			this.chkUseAbbrev.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// chkUsePlotColors
			// 
			this.chkUsePlotColors.Location = new System.Drawing.Point(16, 24);
			this.chkUsePlotColors.Name = "chkUsePlotColors";
			this.chkUsePlotColors.Size = new System.Drawing.Size(136, 16);
			this.chkUsePlotColors.TabIndex = 0;
			this.chkUsePlotColors.Text = "Use plot colours";
			this.chkUsePlotColors.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(206, 230);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 1;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(287, 230);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// chkRightAlignValueColumn
			// 
			this.chkRightAlignValueColumn.AutoSize = true;
			this.chkRightAlignValueColumn.Location = new System.Drawing.Point(16, 69);
			this.chkRightAlignValueColumn.Name = "chkRightAlignValueColumn";
			this.chkRightAlignValueColumn.Size = new System.Drawing.Size(191, 17);
			this.chkRightAlignValueColumn.TabIndex = 2;
			this.chkRightAlignValueColumn.Text = "Set right alignment in Value column";
			this.chkRightAlignValueColumn.UseVisualStyleBackColor = true;
			// 
			// InfoWindowProps
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(358, 257);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(374, 296);
			this.MinimizeBox = false;
			this.Name = "InfoWindowProps";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Info Window Properties";
			this.tabControl.ResumeLayout(false);
			this.abbre.ResumeLayout(false);
			this.abbre.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Private methods

		private void UpdateUI()
		{
			chkUsePlotColors.Checked = Preferences.InfoWindowUsesPlotColors;
			chkUseAbbrev.Checked = Preferences.InfoWindowUsesAbbrevations;
			chkRightAlignValueColumn.Checked = Preferences.InfoWindowSetRightAlignInValueColumn;
		}

		private bool ValidateForm()
		{
			return true;
		}

		/// <summary>
		/// Preferences must be written before PreferencesChanged, because the info window rereads
		/// them from Preferences rather than from this dialog.
		/// </summary>
		private void ApplyChanges()
		{
			Preferences.InfoWindowUsesPlotColors = chkUsePlotColors.Checked;
			Preferences.InfoWindowUsesAbbrevations = chkUseAbbrev.Checked;
			Preferences.InfoWindowSetRightAlignInValueColumn = chkRightAlignValueColumn.Checked;

			if (_appRoot.FormMDI.InfoWindow != null)
			{
				_appRoot.FormMDI.InfoWindow.PreferencesChanged();
			}
			if (_appRoot.SelectedChartControl != null)
			{
				_appRoot.SelectedChartControl.Invalidate();
			}
		}

		private void PropertyChanged()
		{
		}

		#endregion

		#region events
		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		/// <summary>
		/// DialogResult is set to OK before Close, so a caller using ShowDialog sees OK.
		/// </summary>
		private void cmdOk_Click(object sender, EventArgs e)
		{
			if (!ValidateForm())
			{
				return;
			}

			ApplyChanges();

			this.DialogResult = DialogResult.OK;
	
			Close();
		}

		private void cmdApply_Click(object sender, EventArgs e)
		{
			if (!ValidateForm())
			{
				return;
			}
			ApplyChanges();
		}

		/// <summary>
		/// Closes without applying, so the preferences written at construction time remain in
		/// force.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
	}
}
