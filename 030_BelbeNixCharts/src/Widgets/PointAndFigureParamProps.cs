/*
 * A settings panel for a PointAndFigureStyle. Setting Style copies the style's box size, reversal,
 * price method and column-height flag into the controls. After that, every control change runs
 * PropertyChanged, which parses the box size and, if it is valid, writes all four settings back
 * into the same style object. ValidateForm is a separate check that rejects box sizes below 0.001
 * with a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{
	public class PointAndFigureParamProps : BaseProps
	{
        /// <summary>
        /// The style being edited. It is null while Style loads the controls, which makes
        /// PropertyChanged ignore their events.
        /// </summary>
        private PointAndFigureStyle _style;

        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numReversal;
        private System.Windows.Forms.TextBox txtBoxSize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private HorzRule horzRule1;
        private System.Windows.Forms.ComboBox cmbPFMethod;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox chkShowColumnHeights;
        private System.ComponentModel.IContainer components;

        public PointAndFigureParamProps()
		{
			InitializeComponent();

			// Runs after InitializeComponent, so the panel already holds its child controls when
			// the theme is applied.
			Themes.ApplyThemes(this);
		}

		protected override void Dispose(bool disposing)
		{
			// Only the component container, which owns the tooltip, is disposed here, and only on
			// an explicit dispose.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.cmbPFMethod = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.numReversal = new System.Windows.Forms.NumericUpDown();
            this.txtBoxSize = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkShowColumnHeights = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numReversal)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbPFMethod
            // 
            this.cmbPFMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPFMethod.Items.AddRange(new object[] {
            "Open",
            "High",
            "Low",
            "Close",
            "High/Low Range",
            "Typical Price"});
            this.cmbPFMethod.Location = new System.Drawing.Point(64, 88);
            this.cmbPFMethod.Name = "cmbPFMethod";
            this.cmbPFMethod.Size = new System.Drawing.Size(112, 21);
            this.cmbPFMethod.TabIndex = 11;
            this.toolTip.SetToolTip(this.cmbPFMethod, "Price data used in P&F calculation.");
            this.cmbPFMethod.SelectedIndexChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 88);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 16);
            this.label6.TabIndex = 10;
            this.label6.Text = "Data:";
            // 
            // numReversal
            // 
            this.numReversal.Location = new System.Drawing.Point(64, 56);
            this.numReversal.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numReversal.Name = "numReversal";
            this.numReversal.Size = new System.Drawing.Size(72, 20);
            this.numReversal.TabIndex = 9;
            this.toolTip.SetToolTip(this.numReversal, "Number of boxes required to start next column.");
            this.numReversal.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numReversal.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.numReversal.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // txtBoxSize
            // 
            this.txtBoxSize.Location = new System.Drawing.Point(64, 24);
            this.txtBoxSize.Name = "txtBoxSize";
            this.txtBoxSize.Size = new System.Drawing.Size(72, 20);
            this.txtBoxSize.TabIndex = 8;
            this.txtBoxSize.Text = "";
            this.toolTip.SetToolTip(this.txtBoxSize, "Price size of each P&F box in points (eg dollars).");
            this.txtBoxSize.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 56);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 7;
            this.label5.Text = "Reversal:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.TabIndex = 6;
            this.label4.Text = "Box Size:";
            // 
            // label1
            // 
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "Point and Figure";
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(88, 8);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(88, 2);
            this.horzRule1.TabIndex = 45;
            this.horzRule1.Text = "horzRule1";
            // 
            // chkShowColumnHeights
            // 
            this.chkShowColumnHeights.Location = new System.Drawing.Point(8, 120);
            this.chkShowColumnHeights.Name = "chkShowColumnHeights";
            this.chkShowColumnHeights.Size = new System.Drawing.Size(136, 16);
            this.chkShowColumnHeights.TabIndex = 46;
            this.chkShowColumnHeights.Text = "Show column heights";
            this.chkShowColumnHeights.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // PointAndFigureParamProps
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.chkShowColumnHeights,
            this.horzRule1,
            this.label1,
            this.cmbPFMethod,
            this.label6,
            this.numReversal,
            this.txtBoxSize,
            this.label5,
            this.label4});
            this.Name = "PointAndFigureParamProps";
            this.Size = new System.Drawing.Size(176, 136);
            ((System.ComponentModel.ISupportInitialize)(this.numReversal)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		public PointAndFigureStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				// _style is cleared before the controls are filled, so the change events they
				// raise here find _style null and do not write back into the previous style.
				_style = null;
				txtBoxSize.Text = value.BoxSize.ToString();
				// A NumericUpDown throws if given a value outside its range, which here has a
				// minimum of 1.
				numReversal.Value = value.Reversal;
				// The enum's integer value is used as the list position, and PropertyChanged casts
				// the index back the same way, so the item order must match PFMethod's numeric
				// values.
				cmbPFMethod.SelectedIndex = (int) value.Method;
				chkShowColumnHeights.Checked = value.ShowColumnHeights;

				_style = value;
			}
		}

		/// <summary>
		/// This is the shared handler for every input. BoxSize is parsed before anything is
		/// written, so on a parse or overflow failure, such as "abc", none of the four settings
		/// change. OnValueChanged is raised either way.
		/// </summary>
		private void PropertyChanged(object sender, EventArgs e)
		{
			if (_style == null)
			{
				return;
			}

			try
			{
				double boxSize = double.Parse(txtBoxSize.Text);
				// A parsed value that is not a normal positive double is treated as a parse failure,
				// so the style keeps its previous settings.
				if	(!MathUtils.IsNormalDouble(boxSize) || boxSize <= 0)
				{
					throw new FormatException();
				}
				_style.BoxSize = boxSize;
				_style.Reversal = (int) numReversal.Value;
				_style.Method = (PFMethod) cmbPFMethod.SelectedIndex;
				_style.ShowColumnHeights = chkShowColumnHeights.Checked;
			}
			catch (FormatException)
			{ }
			catch (OverflowException)
			{ }

			OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Returns true only when the text parses to a normal double of at least 0.001. For
		/// example, "0.0005" fails and shows the warning.
		/// </summary>
		public override bool ValidateForm()
		{
			try
			{
				double d = double.Parse(txtBoxSize.Text);
				// This is stricter than PropertyChanged, which accepts any normal positive
				// value; the 0.001 minimum is only enforced here.
				if	(d >= 0.001 && MathUtils.IsNormalDouble(d))
				{
					return true;
				}
			}
			catch (FormatException) {}
			catch (OverflowException) {}

			MessageBox.Show("Please enter a valid number of at least 0.001 for the box size.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

			return false;
		}
	}
}
