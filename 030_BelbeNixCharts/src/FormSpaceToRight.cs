/*
 * Implements a modal dialog that edits a time axis's right padding. The caller must assign
 * TimeAxis before the dialog is used; the setter loads the axis's RightPadding into the text box,
 * clears both checkboxes and disables Apply. Any edit to the text or checkboxes enables Apply.
 * Apply, or OK while Apply is enabled, validates the text as a non-negative integer and then
 * writes RightPadding and UseDefaultRightPadding to the axis. If "Set as my default" is checked,
 * it also saves Preferences.SpaceToRight and raises DefaultSpaceToRightChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Common;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Form for changing the constraints on how much blank
	/// space will be on the right of the chart.
	/// </summary>
	public class FormSpaceToRight : Form
	{

		#region event & delegate DefaultSpaceToRightChanged

		/// <summary>
		/// A public delegate field rather than an event; it is invoked with a null sender and null
		/// args, only after a validated apply with "Set as my default" checked.
		/// </summary>
		public EventHandler DefaultSpaceToRightChanged;

		#endregion event & delegate DefaultSpaceToRightChanged

		#region Private Members

		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOk;
		private TimeAxis _timeAxis;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageRange;
		private System.Windows.Forms.CheckBox chkUseDefault;
		private System.Windows.Forms.CheckBox chkSetDefault;
		private System.Windows.Forms.TextBox txtRightPadding;
		private System.Windows.Forms.Label lbRightPadding;
		private System.ComponentModel.Container components;

		#endregion Private Members

		#region Constructor

		/// <summary>
		/// Create the form
		/// </summary>
		public FormSpaceToRight()
		{
			InitializeComponent();
			// Runs after InitializeComponent so that the themes reach controls that already exist.
			Themes.ApplyThemes(this);
		}

		#endregion Constructor

		#region Public Members

		/// <summary>
		/// Return the user selected right padding value
		/// </summary>
		public int SpaceToRight
		{
			get
			{
				// Int32.Parse throws on empty or non-numeric text, so read this only after
				// ValidateForm has returned true.
				return Int32.Parse(txtRightPadding.Text);
			}
		}
		#endregion Public Members

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clean up any resources being used.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Apply starts disabled. Cancel closes the dialog through its DialogResult without any
		/// handler, and Enter triggers cmdOk_Click because OK is the AcceptButton.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormSpaceToRight));
			this.cmdApply = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOk = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageRange = new System.Windows.Forms.TabPage();
			this.chkUseDefault = new System.Windows.Forms.CheckBox();
			this.chkSetDefault = new System.Windows.Forms.CheckBox();
			this.txtRightPadding = new System.Windows.Forms.TextBox();
			this.lbRightPadding = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.tabPageRange.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdApply
			// 
			this.cmdApply.Enabled = false;
			this.cmdApply.Location = new System.Drawing.Point(296, 142);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(72, 24);
			this.cmdApply.TabIndex = 95;
			this.cmdApply.Text = "&Apply";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(212, 142);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.TabIndex = 94;
			this.cmdCancel.Text = "Cancel";
			// 
			// cmdOk
			// 
			this.cmdOk.Location = new System.Drawing.Point(128, 142);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.TabIndex = 93;
			this.cmdOk.Text = "OK";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// tabControl
			// 
			this.tabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.tabPageRange});
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(360, 120);
			this.tabControl.TabIndex = 96;
			// 
			// tabPageRange
			// 
			this.tabPageRange.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.chkUseDefault,
																					this.chkSetDefault,
																					this.txtRightPadding,
																					this.lbRightPadding});
			this.tabPageRange.Location = new System.Drawing.Point(4, 22);
			this.tabPageRange.Name = "tabPageRange";
			this.tabPageRange.Size = new System.Drawing.Size(352, 94);
			this.tabPageRange.TabIndex = 0;
			this.tabPageRange.Text = "Margin";
			// 
			// chkUseDefault
			// 
			this.chkUseDefault.Location = new System.Drawing.Point(200, 49);
			this.chkUseDefault.Name = "chkUseDefault";
			this.chkUseDefault.TabIndex = 16;
			this.chkUseDefault.Text = "Reapply my defaults";
			this.chkUseDefault.Size = new System.Drawing.Size(131, 24);
			this.chkUseDefault.CheckedChanged += new System.EventHandler(this.chkUseDefault_CheckedChanged);
			// 
			// chkSetDefault
			// 
			this.chkSetDefault.Location = new System.Drawing.Point(200, 19);
			this.chkSetDefault.Name = "chkSetDefault";
			this.chkSetDefault.TabIndex = 15;
			this.chkSetDefault.Text = "Set as my default";
			this.chkSetDefault.Size = new System.Drawing.Size(120, 24);
			this.chkSetDefault.CheckedChanged += new System.EventHandler(this.chkSetDefault_CheckedChanged);
			// 
			// txtRightPadding
			// 
			this.txtRightPadding.Location = new System.Drawing.Point(152, 19);
			this.txtRightPadding.MaxLength = 3;
			this.txtRightPadding.Name = "txtRightPadding";
			this.txtRightPadding.Size = new System.Drawing.Size(30, 20);
			this.txtRightPadding.TabIndex = 14;
			this.txtRightPadding.Text = "";
			this.txtRightPadding.TextChanged += new System.EventHandler(this.txtSpaceToRight_TextChanged);
			// 
			// lbRightPadding
			// 
			this.lbRightPadding.Location = new System.Drawing.Point(8, 22);
			this.lbRightPadding.Name = "lbRightPadding";
			this.lbRightPadding.Size = new System.Drawing.Size(140, 16);
			this.lbRightPadding.TabIndex = 13;
			this.lbRightPadding.Text = "Space to the right of chart :";
			// 
			// FormSpaceToRight
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(374, 168);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl,
																		  this.cmdApply,
																		  this.cmdCancel,
																		  this.cmdOk});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(380, 200);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(380, 200);
			this.Name = "FormSpaceToRight";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Set Space To the Right of Chart";
			this.tabControl.ResumeLayout(false);
			this.tabPageRange.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Members

		private void PropertyChanged()
		{
			cmdApply.Enabled = true;
		}


		private void PropertyChanged(System.Object sender, System.EventArgs e)
		{
			PropertyChanged();
		}

		#endregion Private Members

		#region Public Members

		/// <summary>
		/// The time axis that needs to be changed
		/// </summary>
		public TimeAxis TimeAxis
		{
			get
			{
				return _timeAxis;
			}
			set
			{
				_timeAxis = value;
				// UpdateUI and chkUseDefault_CheckedChanged dereference _timeAxis, so this must be
				// set before the user can interact with the form.
				UpdateUI();
			}
		}

		#endregion Public Members

		#region Private Methods

		/// <summary>
		/// Update the UI to match the active time axis
		/// </summary>
		private void UpdateUI()
		{
			txtRightPadding.Text = _timeAxis.RightPadding.ToString();
			chkUseDefault.Checked = false;
			chkSetDefault.Checked = false;
			// chkUseDefault was just cleared, so this line always re-enables all three controls.
			lbRightPadding.Enabled = 
				chkSetDefault.Enabled = 
				txtRightPadding.Enabled = !chkUseDefault.Checked;
			// This reset comes last because assigning the text above fires TextChanged, which
			// enables Apply.
			cmdApply.Enabled = false;
		}


		/// <summary>
		/// Apply changes to the active time axis
		/// </summary>
		private void ApplyChanges()
		{
			if (ValidateForm())
			{
				_timeAxis.RightPadding = SpaceToRight;
				// When the default is in use, the padding written above is the preference value
				// that the checkbox handler copied into the text box.
				_timeAxis.UseDefaultRightPadding = chkUseDefault.Checked;
				if (chkSetDefault.Checked)
				{
					Preferences.SpaceToRight = Int32.Parse(txtRightPadding.Text);

					//fire delegate
					if(DefaultSpaceToRightChanged != null)
					{
						DefaultSpaceToRightChanged(null, null);
					}

				}

				cmdApply.Enabled = false;
			}
		}


		#endregion Private Methods


		#region Event Handler

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			// A disabled Apply button means there are no pending edits, so OK just closes. A
			// failed validation returns early and keeps the dialog open.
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
			this.DialogResult = DialogResult.OK;
			Close();

		}


		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			ApplyChanges();
		}


		private void txtSpaceToRight_TextChanged(object sender, System.EventArgs e)
		{
			PropertyChanged();
		}

		private void chkSetDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			this.PropertyChanged();
		}

		private void chkUseDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			this.PropertyChanged();
			lbRightPadding.Enabled = 
				chkSetDefault.Enabled = 
				txtRightPadding.Enabled = !chkUseDefault.Checked;

			// For example, checking the box shows the saved preference (say 5), and unchecking it
			// restores the axis's current RightPadding.
			if (chkUseDefault.Checked)
			{
				txtRightPadding.Text = Preferences.SpaceToRight.ToString();
			}
			else
			{
				txtRightPadding.Text = _timeAxis.RightPadding.ToString();
			}
		}
		#endregion Event Handler

		#region Validation

        private bool ValidateForm() 
		{
			int iRightPadding;
			try 
			{
				iRightPadding = Int32.Parse(txtRightPadding.Text);
				// MaxLength 3 allows text such as "-99", which parses and is rejected here; empty
				// or non-numeric text fails to parse and lands in the catch.
				if (iRightPadding < 0)
				{
					return Message.PropError("Please enter 0, or a positive number of padding.");
				}
			} 
			catch (Exception) 
			{
				return Message.PropError("Please enter a valid number of padding.");
			}

			return true;
		}
		#endregion Validation
	}
}
