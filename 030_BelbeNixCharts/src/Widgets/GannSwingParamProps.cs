/*
 * Edits a GannSwingStyle through form controls. Assigning Style loads the style's values into the
 * controls, and any later control change copies all of them back into the style and raises
 * OnValueChanged. The Invert box is shown only in steps mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{
    public class GannSwingParamProps : BaseProps
    {
        /// <summary>
        /// Null while no style is bound or while Style is loading controls; PropertyChanged does
        /// nothing in that state.
        /// </summary>
        private GannSwingStyle _style = null;
        private HorzRule horzRule1;
        private Label label1;
        private Label label4;
        private NumericUpDown numBars;
        private Label label2;
        private HorzRule horzRule2;
        private CheckBox chkSwingDate;
        private CheckBox chkSwingPrice;
        private CheckBox chkDateRange;
        private CheckBox chkPriceRange;
        private Panel panelStyle;
        private Label lblStyle;
        private RadioButton radioSteps;
        private RadioButton radioLines;
        private ToolTip toolTip;
        private CheckBox chkInvert;
        private System.ComponentModel.IContainer components;

        ///<summary>
        ///<para>Constructs a new GannSwingParamProps.</para>
        ///</summary>
        public GannSwingParamProps()
        {
            InitializeComponent();
            // Applied after InitializeComponent so the themes reach the controls it created.
            BelbeNix.Controls.Themes.ApplyThemes(this);
        }

        ///<summary>
        ///Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        ///<summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.horzRule1 = new BelbeNix.Controls.HorzRule();
            this.label1 = new System.Windows.Forms.Label();
            this.numBars = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.horzRule2 = new BelbeNix.Controls.HorzRule();
            this.chkSwingDate = new System.Windows.Forms.CheckBox();
            this.chkSwingPrice = new System.Windows.Forms.CheckBox();
            this.chkDateRange = new System.Windows.Forms.CheckBox();
            this.chkPriceRange = new System.Windows.Forms.CheckBox();
            this.panelStyle = new System.Windows.Forms.Panel();
            this.radioLines = new System.Windows.Forms.RadioButton();
            this.radioSteps = new System.Windows.Forms.RadioButton();
            this.lblStyle = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkInvert = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize) (this.numBars)).BeginInit();
            this.panelStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // horzRule1
            // 
            this.horzRule1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.horzRule1.Location = new System.Drawing.Point(72, 8);
            this.horzRule1.Name = "horzRule1";
            this.horzRule1.Size = new System.Drawing.Size(184, 2);
            this.horzRule1.TabIndex = 64;
            this.horzRule1.Text = "horzRule1";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 63;
            this.label1.Text = "Gann Swing";
            // 
            // numBars
            // 
            this.numBars.Location = new System.Drawing.Point(64, 24);
            this.numBars.Maximum = new decimal(new int[]
                                                   {
                                                       10000,
                                                       0,
                                                       0,
                                                       0
                                                   });
            this.numBars.Minimum = new decimal(new int[]
                                                   {
                                                       1,
                                                       0,
                                                       0,
                                                       0
                                                   });
            this.numBars.Name = "numBars";
            this.numBars.Size = new System.Drawing.Size(72, 20);
            this.numBars.TabIndex = 2;
            this.toolTip.SetToolTip(this.numBars, "Number of bars required to change swing direction.");
            this.numBars.Value = new decimal(new int[]
                                                 {
                                                     1,
                                                     0,
                                                     0,
                                                     0
                                                 });
            this.numBars.TextChanged += new System.EventHandler(this.PropertyChanged);
            this.numBars.ValueChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.TabIndex = 1;
            this.label4.Text = "&Bars:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 16);
            this.label2.TabIndex = 65;
            this.label2.Text = "Labels";
            // 
            // horzRule2
            // 
            this.horzRule2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.horzRule2.Location = new System.Drawing.Point(40, 96);
            this.horzRule2.Name = "horzRule2";
            this.horzRule2.Size = new System.Drawing.Size(216, 2);
            this.horzRule2.TabIndex = 66;
            this.horzRule2.Text = "horzRule2";
            // 
            // chkSwingDate
            // 
            this.chkSwingDate.Location = new System.Drawing.Point(8, 112);
            this.chkSwingDate.Name = "chkSwingDate";
            this.chkSwingDate.Size = new System.Drawing.Size(120, 16);
            this.chkSwingDate.TabIndex = 3;
            this.chkSwingDate.Text = "Show swing &date";
            this.toolTip.SetToolTip(this.chkSwingDate, "Displays the swing date label.");
            this.chkSwingDate.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkSwingPrice
            // 
            this.chkSwingPrice.Location = new System.Drawing.Point(8, 136);
            this.chkSwingPrice.Name = "chkSwingPrice";
            this.chkSwingPrice.Size = new System.Drawing.Size(112, 16);
            this.chkSwingPrice.TabIndex = 4;
            this.chkSwingPrice.Text = "Show swing &price";
            this.toolTip.SetToolTip(this.chkSwingPrice, "Displays the swing price label.");
            this.chkSwingPrice.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkDateRange
            // 
            this.chkDateRange.Location = new System.Drawing.Point(136, 112);
            this.chkDateRange.Name = "chkDateRange";
            this.chkDateRange.Size = new System.Drawing.Size(112, 16);
            this.chkDateRange.TabIndex = 5;
            this.chkDateRange.Text = "Show date &range";
            this.toolTip.SetToolTip(this.chkDateRange, "Displays the length of the swing.");
            this.chkDateRange.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // chkPriceRange
            // 
            this.chkPriceRange.Location = new System.Drawing.Point(136, 136);
            this.chkPriceRange.Name = "chkPriceRange";
            this.chkPriceRange.Size = new System.Drawing.Size(112, 16);
            this.chkPriceRange.TabIndex = 6;
            this.chkPriceRange.Text = "Show price ran&ge";
            this.toolTip.SetToolTip(this.chkPriceRange, "Displays the price range of the swing.");
            this.chkPriceRange.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // panelStyle
            // 
            this.panelStyle.Controls.Add(this.radioLines);
            this.panelStyle.Controls.Add(this.radioSteps);
            this.panelStyle.Location = new System.Drawing.Point(64, 56);
            this.panelStyle.Name = "panelStyle";
            this.panelStyle.Size = new System.Drawing.Size(120, 16);
            this.panelStyle.TabIndex = 67;
            // 
            // radioLines
            // 
            this.radioLines.Location = new System.Drawing.Point(56, 0);
            this.radioLines.Name = "radioLines";
            this.radioLines.Size = new System.Drawing.Size(56, 16);
            this.radioLines.TabIndex = 1;
            this.radioLines.Text = "Lines";
            this.toolTip.SetToolTip(this.radioLines, "Swings are connected with diagonal lines.");
            this.radioLines.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // radioSteps
            // 
            this.radioSteps.Location = new System.Drawing.Point(0, 0);
            this.radioSteps.Name = "radioSteps";
            this.radioSteps.Size = new System.Drawing.Size(56, 16);
            this.radioSteps.TabIndex = 0;
            this.radioSteps.Text = "Steps";
            this.toolTip.SetToolTip(this.radioSteps, "Swings are connected with stepped lines.");
            this.radioSteps.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // lblStyle
            // 
            this.lblStyle.Location = new System.Drawing.Point(8, 56);
            this.lblStyle.Name = "lblStyle";
            this.lblStyle.Size = new System.Drawing.Size(48, 16);
            this.lblStyle.TabIndex = 68;
            this.lblStyle.Text = "Style:";
            // 
            // chkInvert
            // 
            this.chkInvert.AutoSize = true;
            this.chkInvert.Location = new System.Drawing.Point(64, 74);
            this.chkInvert.Name = "chkInvert";
            this.chkInvert.Size = new System.Drawing.Size(53, 17);
            this.chkInvert.TabIndex = 69;
            this.chkInvert.Text = "Invert";
            this.chkInvert.UseVisualStyleBackColor = true;
            this.chkInvert.CheckedChanged += new System.EventHandler(this.PropertyChanged);
            // 
            // GannSwingParamProps
            // 
            this.Controls.Add(this.chkInvert);
            this.Controls.Add(this.lblStyle);
            this.Controls.Add(this.panelStyle);
            this.Controls.Add(this.chkPriceRange);
            this.Controls.Add(this.chkDateRange);
            this.Controls.Add(this.chkSwingPrice);
            this.Controls.Add(this.chkSwingDate);
            this.Controls.Add(this.horzRule2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.horzRule1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numBars);
            this.Controls.Add(this.label4);
            this.Name = "GannSwingParamProps";
            this.Size = new System.Drawing.Size(256, 184);
            ((System.ComponentModel.ISupportInitialize) (this.numBars)).EndInit();
            this.panelStyle.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public GannSwingStyle Style
        {
            get { return _style; }
            set
            {
                // Cleared first so the change events fired by the control assignments below do not
                // write half-loaded values into either style. A null value throws at value.Bars
                // and leaves no style bound.
                this._style = null;
                // NumericUpDown throws for values outside its 1 to 10000 range, so Bars must fall
                // within it.
                this.numBars.Value = value.Bars;
                this.chkDateRange.Checked = value.ShowDateRange;
                this.chkPriceRange.Checked = value.ShowPriceRange;
                this.chkSwingDate.Checked = value.ShowSwingDate;
                this.chkSwingPrice.Checked = value.ShowSwingPrice;
                this.radioLines.Checked = value.UseLines;
                // Both radio buttons are set explicitly so the pair matches UseLines.
                this.radioSteps.Checked = !value.UseLines;
                this.chkInvert.Checked = value.Invert;

                // Bound last, once every control holds the style's values.
                this._style = value;
            }
        }

        private void PropertyChanged(object sender, EventArgs e)
        {
            if (_style == null)
            {
                return;
            }

            // The whole control state is copied on every event, whichever control fired it.
            _style.Bars = (int) this.numBars.Value;
            _style.ShowDateRange = this.chkDateRange.Checked;
            _style.ShowPriceRange = this.chkPriceRange.Checked;
            _style.ShowSwingDate = this.chkSwingDate.Checked;
            _style.ShowSwingPrice = this.chkSwingPrice.Checked;
            _style.UseLines = this.radioLines.Checked;
            _style.Invert = this.chkInvert.Checked;
            
            // Visibility is updated only here, so after Style is assigned it reflects the mode
            // only once some control changes.
            if(radioLines.Checked)
            {
                chkInvert.Visible = false;
            }
            else
            {
                chkInvert.Visible = true;
            }

            // Raised after the style is updated, so listeners see the new values.
            OnValueChanged(EventArgs.Empty);
        }
    }
}
