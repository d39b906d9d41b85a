/*
 * Edits the reversal size and method of one KagiStyle in place. Assigning Style loads the style
 * into a text box and two radio buttons. After that, each edit is parsed and written straight back
 * into the style, and OnValueChanged is called. Parse errors are swallowed during editing, so
 * ValidateForm is the place where a bad reversal size is reported and rejected.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.Controls;

#endregion

namespace BelbeNix.Charts.Widgets
{
	public class KagiParamProps : BaseProps
	{
		#region Designer components

		private BelbeNix.Controls.HorzRule horzRule1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton radioPercent;
		private System.Windows.Forms.RadioButton radioPoints;

		private System.Windows.Forms.TextBox txtReversal;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		#endregion

		public KagiParamProps()
		{
			InitializeComponent();

			// Initialize theme colors
			Themes.ApplyThemes(this);
		}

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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
			this.horzRule1 = new HorzRule();
			this.label1 = new System.Windows.Forms.Label();
			this.txtReversal = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.radioPercent = new System.Windows.Forms.RadioButton();
			this.radioPoints = new System.Windows.Forms.RadioButton();
			this.toolTip = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// horzRule1
			// 
			this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.horzRule1.Location = new System.Drawing.Point(32, 8);
			this.horzRule1.Name = "horzRule1";
			this.horzRule1.Size = new System.Drawing.Size(152, 2);
			this.horzRule1.TabIndex = 49;
			this.horzRule1.Text = "horzRule1";
			// 
			// label1
			// 
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 16);
			this.label1.TabIndex = 48;
			this.label1.Text = "Kagi";
			// 
			// txtReversal
			// 
			this.txtReversal.Location = new System.Drawing.Point(64, 24);
			this.txtReversal.Name = "txtReversal";
			this.txtReversal.Size = new System.Drawing.Size(72, 20);
            this.toolTip.SetToolTip(this.txtReversal, "Size of reversal to change direction.");
            this.txtReversal.TabIndex = 47;
			this.txtReversal.Text = "";
            this.txtReversal.TextChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 46;
			this.label4.Text = "Reversal:";
			// 
			// radioPercent
			// 
			this.radioPercent.Location = new System.Drawing.Point(64, 48);
			this.radioPercent.Name = "radioPercent";
			this.radioPercent.Size = new System.Drawing.Size(72, 16);
			this.radioPercent.TabIndex = 50;
			this.radioPercent.Text = "Percent";
            this.radioPercent.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.radioPercent.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            this.toolTip.SetToolTip(this.radioPercent, "Reversal amount is a percent.");
			// 
			// radioPoints
			// 
			this.radioPoints.Location = new System.Drawing.Point(128, 48);
			this.radioPoints.Name = "radioPoints";
			this.radioPoints.Size = new System.Drawing.Size(72, 16);
			this.radioPoints.TabIndex = 51;
			this.radioPoints.Text = "Points";
            this.radioPoints.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.radioPoints.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            this.toolTip.SetToolTip(this.radioPoints, "Reversal amount is in points, a price change.");
			// 
			// KagiParamProps
			// 
			this.Controls.Add(this.radioPoints);
			this.Controls.Add(this.radioPercent);
			this.Controls.Add(this.horzRule1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtReversal);
			this.Controls.Add(this.label4);
			this.Name = "KagiParamProps";
			this.Size = new System.Drawing.Size(184, 72);
			this.ResumeLayout(false);
		}

		#endregion

		KagiStyle _style;

		public KagiStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				// _style is cleared first and assigned last, so the change events raised while
				// filling these controls find _style null and write nothing back.
				_style = null;
				txtReversal.Text = value.Reversal.ToString();
				radioPercent.Checked = (value.Method == KagiMethod.Percent);
				radioPoints.Checked = (value.Method == KagiMethod.Points);

				_style = value;
			}
		}

		/// <summary>
		/// Handles text changes and radio changes alike. On every call it rewrites both Reversal
		/// and Method from the controls, not just the one that changed.
		/// </summary>
		private void PropertyChanged(object sender, EventArgs e)
		{
			if (_style == null)
				return;

			try
			{
				// double.Parse uses the current culture. A failed parse jumps to the catches
				// before Method is set, so while the text is not a number neither field changes,
				// yet OnValueChanged is still called below.
				_style.Reversal = double.Parse(txtReversal.Text);
                _style.Method = (radioPercent.Checked ? KagiMethod.Percent : KagiMethod.Points);
			}
			catch (FormatException) {}
			catch (OverflowException) {}

			OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Returns false after showing a message when the text does not parse, overflows, is zero
		/// or negative, or fails MathUtils.IsNormalDouble. The thrown ApplicationException only
		/// sends those range failures into the same catch.
		/// </summary>
		public override bool ValidateForm()
		{
			try
			{
				double d = double.Parse(txtReversal.Text);
				if (d <= 0 || !MathUtils.IsNormalDouble(d))
					throw new ApplicationException();
			}
			catch
			{
				MessageBox.Show("Please enter a valid positive numbers for the reversal size.",
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			return true;
		}
	}
}
