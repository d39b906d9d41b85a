/*
 * Edits the box size and box-alignment flag of a RenkoStyle in a small WinForms panel. Assigning
 * Style copies the style's values into a text box and a check box. After that, every edit in
 * either control goes through one handler, which writes the parsed values back into that same
 * style object and raises ValueChanged. ValidateForm is a separate check: it compares the typed
 * size against the range the style derives from its built boxes, and shows a warning box when the
 * check fails.
 */
using System;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using SystemColors = System.Drawing.SystemColors;
using LinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;

using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using System.Windows.Forms;


namespace BelbeNix.Charts.Widgets
{
    public class RenkoParamProps : BaseProps
    {
        private RenkoStyle _style;

        private HorzRule horzRule1;
        private Label label1;
        private TextBox txtBoxSize;
        private Label label4;
        private CheckBox chkAlignBoxes;
        private System.ComponentModel.Container components = null;

        public RenkoParamProps()
        {
            InitializeComponent();
            Themes.ApplyThemes(this);
        }

        /// <summary> Clean up any resources being used. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the five child controls. The size text box and the alignment check box are both
        /// wired to PropertyChanged, so either edit updates the style.
        /// </summary>
        private void InitializeComponent()
        {
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.label1 = new System.Windows.Forms.Label();
            this.txtBoxSize = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkAlignBoxes = new CheckBox();
            this.SuspendLayout();
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(40, 8);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(170, 2);
            this.horzRule1.TabIndex = 55;
            this.horzRule1.Text = "horzRule1";
            // 
            // label1
            // 
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 54;
            this.label1.Text = "Renko";
            // 
            // txtBoxSize
            // 
            this.txtBoxSize.Location = new System.Drawing.Point(64, 24);
            this.txtBoxSize.Name = "txtBoxSize";
            this.txtBoxSize.Size = new System.Drawing.Size(72, 20);
            this.txtBoxSize.TabIndex = 53;
            this.txtBoxSize.Text = "";
            this.txtBoxSize.TextChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.TabIndex = 52;
            this.label4.Text = "Box Size:";
            // 
            // chkAlignBoxes
            // 
            this.chkAlignBoxes.Location = new System.Drawing.Point(8, 56);
            this.chkAlignBoxes.Name = "chkAlignBoxes";
            this.chkAlignBoxes.Size = new System.Drawing.Size(216, 16);
            this.chkAlignBoxes.TabIndex = 56;
            this.chkAlignBoxes.Text = "Align boxes to whole multiples";
            this.chkAlignBoxes.CheckedChanged += new EventHandler(this.PropertyChanged);

            // 
            // RenkoParamProps
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																   this.chkAlignBoxes,
																																   this.horzRule1,
																																   this.label1,
																																   this.txtBoxSize,
																																   this.label4
																																	});
            this.Name = "RenkoParamProps";
            this.Size = new System.Drawing.Size(176, 88);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Setting Style clears _style and fills the controls before the new style is stored, so the
        /// change events raised by those assignments find _style null and do not write back.
        /// </summary>
        public RenkoStyle Style
        {
            get { return _style; }
            set 
            { 
                _style = null;
                txtBoxSize.Text = value.BoxSize.ToString();
                chkAlignBoxes.Checked = value.AlignBoxes;
                _style = value;
            }
        }

        /// <summary>
        /// Shared handler for both controls. A box size that does not parse or is not a normal
        /// positive double leaves the style untouched, including AlignBoxes, yet ValueChanged is
        /// still raised.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {
            if (_style == null)
                return;

            try
            {
                // double.Parse uses the current culture, so the decimal separator the user types
                // must match their locale.
                double boxSize = double.Parse(txtBoxSize.Text);
                if (!MathUtils.IsNormalDouble(boxSize) || boxSize <= 0)
                    throw new FormatException();

                // Both values are written only after the size passes the check above. An invalid
                // size therefore also drops a pending change to the alignment box.
                _style.BoxSize = boxSize;
                _style.AlignBoxes = chkAlignBoxes.Checked;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }

            OnValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Returns true only for a positive normal number inside the limits from the style's
        /// ReasonableBoxSize. For example, with limits 0.11 and 120, "0.05" shows the range
        /// warning, while "abc" or "-1" falls through to the generic warning. With no boxes built,
        /// the limits stay double.MinValue and double.MaxValue, so any positive normal size passes.
        /// </summary>
        public override bool ValidateForm()
        {
            try
            {
                double boxSize = double.Parse(txtBoxSize.Text);
                if (boxSize > 0 && MathUtils.IsNormalDouble(boxSize))
                {
                    double upperLimit = 0;
                    double lowerLimit = 0;
                    // Needs Style to have been assigned, since the limits are read from the
                    // style's current box list.
                    _style.ReasonableBoxSize(ref upperLimit, ref lowerLimit);
                    if (boxSize > upperLimit || boxSize < lowerLimit)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            string.Format("Box size must be between {0} and {1}.",
                                lowerLimit, upperLimit),
                            Preferences.AppName, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        // The range message is shown instead of the generic one, so the user sees
                        // the allowed bounds.
                        return false;
                    }
                    else
                        return true;
                }
            }
            catch (FormatException)
            {
                // fall through
            }
            catch (OverflowException)
            {
                // fall through
            }

            System.Windows.Forms.MessageBox.Show("Please enter a valid positive " +
                "number for the box size.",
                Preferences.AppName, MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return false;
        }
    }
}
