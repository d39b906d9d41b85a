/*
 * Edits the line count of a ThreeLineBreakStyle through one numeric spinner limited to 1 to 10000.
 * Assigning Style loads the count into the spinner, and later changes write it back and raise
 * ValueChanged.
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
    public class ThreeLineBreakParamProps : BaseProps
    {
        private ThreeLineBreakStyle _style;

        private Label label4;
        private NumericUpDown numLines;
        private HorzRule horzRule1;
        private Label label1;
        private System.ComponentModel.Container components = null;

        public ThreeLineBreakParamProps()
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

        private void InitializeComponent()
        {
            this.label4 = new System.Windows.Forms.Label();
            this.numLines = new System.Windows.Forms.NumericUpDown();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numLines)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.TabIndex = 52;
            this.label4.Text = "Lines:";
            // 
            // numLines
            // 
            this.numLines.Location = new System.Drawing.Point(64, 24);
            this.numLines.Maximum = new decimal(new int[] {
                                                                10000,
                                                                0,
                                                                0,
                                                                0});
            this.numLines.Minimum = new decimal(new int[] {
                                                                1,
                                                                0,
                                                                0,
                                                                0});
            this.numLines.Name = "numLines";
            this.numLines.Size = new System.Drawing.Size(72, 20);
            this.numLines.TabIndex = 58;
            this.numLines.Value = new decimal(new int[] {
                                                              1,
                                                              0,
                                                              0,
                                                              0});
            this.numLines.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.numLines.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.horzRule1.Location = new System.Drawing.Point(88, 8);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(56, 2);
            this.horzRule1.TabIndex = 60;
            this.horzRule1.Text = "horzRule1";
            // 
            // label1
            // 
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 59;
            this.label1.Text = "Three Line Break";
            // 
            // ThreeLineBreakParamProps
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	   this.horzRule1,
																																	   this.label1,
																																	   this.numLines,
																																	   this.label4});
            this.Name = "ThreeLineBreakParamProps";
            this.Size = new System.Drawing.Size(144, 56);
            ((System.ComponentModel.ISupportInitialize)(this.numLines)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// _style is cleared before the control is set, so the change events raised meanwhile find
        /// it null and do not write into the old style.
        /// </summary>
        public ThreeLineBreakStyle Style
        {
            get { return _style; }
            set 
            { 
                _style = null;
                // NumericUpDown rejects values outside Minimum and Maximum, so a style whose Lines
                // lies outside 1 to 10000 makes this assignment throw.
                numLines.Value = value.Lines;
                _style = value;
            }
        }

        private void PropertyChanged(object sender, EventArgs e)
        {
            if (_style == null)
                return;

            // The spinner has no decimal places set, so its value converts to int directly.
            _style.Lines = (int) numLines.Value;

            OnValueChanged(EventArgs.Empty);
        }


    }
}
