/*
 * Properties dialog for a NotesPane that edits its background colour, for that pane or for every
 * pane of its chart. Setting Pane loads the current colour and disables Apply; any change to the
 * colour or the checkbox enables it again. Apply and OK turn the choice into property commands run
 * through the chart. OK applies only when unapplied changes exist, and Cancel just closes, leaving
 * earlier applied changes in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using BelbeNix.Collections.Commands;
using BelbeNix.Controls;
using BelbeNix.Charts;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts
{
	public class NotesPaneProperties : System.Windows.Forms.Form
	{
		#region Private Properties
		private NotesPane _pane = null;
		#endregion

		#region Controls
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageStyle;
		private System.Windows.Forms.Label label1;
		private BelbeNix.Controls.ColorBox colorBackground;
		private System.Windows.Forms.CheckBox chkApplyAll;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Construction
		public NotesPaneProperties()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Icon = Preferences.AppIcon;
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		/// <summary>
		/// Clean up any resources being used.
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
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageStyle = new System.Windows.Forms.TabPage();
			this.chkApplyAll = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.colorBackground = new BelbeNix.Controls.ColorBox();
			this.tabControl.SuspendLayout();
			this.tabPageStyle.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(128, 243);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 90;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdApply
			// 
			this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdApply.Enabled = false;
			this.cmdApply.Location = new System.Drawing.Point(288, 243);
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
			this.tabPageStyle.Controls.Add(this.chkApplyAll);
			this.tabPageStyle.Controls.Add(this.label1);
			this.tabPageStyle.Controls.Add(this.colorBackground);
			this.tabPageStyle.Location = new System.Drawing.Point(4, 22);
			this.tabPageStyle.Name = "tabPageStyle";
			this.tabPageStyle.Size = new System.Drawing.Size(344, 201);
			this.tabPageStyle.TabIndex = 0;
			this.tabPageStyle.Text = "Style";
			// 
			// chkApplyAll
			// 
			this.chkApplyAll.Location = new System.Drawing.Point(16, 39);
			this.chkApplyAll.Name = "chkApplyAll";
			this.chkApplyAll.Size = new System.Drawing.Size(120, 16);
			this.chkApplyAll.TabIndex = 8;
			this.chkApplyAll.Text = "&Apply to all panes";
			this.chkApplyAll.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(13, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Bac&kground Colour:";
			// 
			// colorBackground
			// 
			this.colorBackground.Color = System.Drawing.Color.White;
			this.colorBackground.Location = new System.Drawing.Point(130, 9);
			this.colorBackground.Name = "colorBackground";
			this.colorBackground.Size = new System.Drawing.Size(172, 24);
			this.colorBackground.TabIndex = 7;
			this.colorBackground.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// NotesPaneProperties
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
			this.Name = "NotesPaneProperties";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NotesPane Properties";
			this.tabControl.ResumeLayout(false);
			this.tabPageStyle.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Must be set before the dialog is shown, since UpdateUI reads the pane's colour and the
		/// commands use its chart.
		/// </summary>
		public NotesPane Pane
		{
			get
			{
				return _pane;
			}
			set
			{
				_pane = value;
				UpdateUI();
			}
		}

		#region Private Methods
		private void UpdateUI()
		{
			colorBackground.Color = _pane.BackColor;
			// Loading values into the controls fires the change events, so Apply is disabled after
			// they are set.
			cmdApply.Enabled = false;
		}

		private bool ValidateForm()
		{
			return true;
		}

		/// <summary>
		/// Chart panes get their own command type; every other pane kind gets the generic pane
		/// command.
		/// </summary>
		private BelbeNix.Collections.Commands.ICommand ApplyChanges(Pane pane)
		{
			if(pane is ChartPane)
				return new ChartPanePropCommand() { Pane = (ChartPane)pane, BackColor = colorBackground.Color };
			return new PanePropCommand() { Pane = pane, BackColor = colorBackground.Color };
		}

		private void ApplyChanges() 
		{
			BelbeNix.Collections.Commands.ICommand propCommand = null;
			if(!chkApplyAll.Checked)
			{
				propCommand = ApplyChanges(_pane);
			}
			else
			{
				// With "apply to all" every pane, this one included, gets a command, and they run
				// through the chart together as one compound command.
				CompoundCommand comPropCommand = new CompoundCommand();
				comPropCommand.Name = "Pane Changes";
				foreach(Pane pane in _pane.Chart.Panes)
				{
					comPropCommand.Add(ApplyChanges(pane));
				}
				propCommand = comPropCommand;
			}
			_pane.Chart.Run(propCommand);
		}
		#endregion

		#region Event Handlers
		private void PropertyChanged()
		{
			cmdApply.Enabled = true;
		}

		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// A disabled Apply means nothing is pending, so OK just closes.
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
				// After applying, Apply is disabled until the next change, so OK will not apply
				// the same values twice.
				cmdApply.Enabled = false;
			}
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
	}
}
