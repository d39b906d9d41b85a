/*
 * Property panel for a TextPlotInfo with a colour box, a font button and two radio groups for
 * horizontal alignment and vertical position. Setting TextPlotInfo loads the controls. Each
 * handler writes its choice to every TextPlotInfo in CurrentApplyList and then raises
 * OnPlotChanged. The font dialog opens on the font of the shown info only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{
    public class TextPlotProps : PlotProps
    {
        private TextPlotInfo plotInfo;
        private ColorBox plotColorBox;
        private Label label1;
        private FontDialog fontDialog;
        private Button cmdFont;
        private Label lblAlignment;
        private Label lblPosition;
        private Panel panelAlignment;
        private RadioButton radioBefore;
        private RadioButton radioAfter;
        private Panel panelPosition;
        private RadioButton radioAbove;
        private RadioButton radioBelow;
        private RadioButton radioCentreA;
        private RadioButton radioCentreP;
        private ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        public TextPlotProps()
        {
            InitializeComponent();

            Themes.ApplyThemes(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            plotColorBox = new ColorBox();
            label1 = new Label();
            fontDialog = new FontDialog();
            cmdFont = new Button();
            lblAlignment = new Label();
            lblPosition = new Label();
            panelAlignment = new Panel();
            radioBefore = new RadioButton();
            radioCentreA = new RadioButton();
            radioAfter = new RadioButton();
            panelPosition = new Panel();
            radioCentreP = new RadioButton();
            radioBelow = new RadioButton();
            radioAbove = new RadioButton();
            toolTip = new ToolTip(components);
            panelAlignment.SuspendLayout();
            panelPosition.SuspendLayout();
            SuspendLayout();
            // 
            // plotColorBox
            // 
            plotColorBox.Color = SystemColors.WindowText;
            plotColorBox.Location = new Point(72, 0);
            plotColorBox.Name = "plotColorBox";
            plotColorBox.Size = new Size(104, 24);
            plotColorBox.TabIndex = 26;
            toolTip.SetToolTip(plotColorBox, "Colour of text label.");
            plotColorBox.ColorChanged += plotColorBox_ColorChanged;
            // 
            // label1
            // 
            label1.Name = "label1";
            label1.Size = new Size(80, 16);
            label1.TabIndex = 25;
            label1.Text = "Colour:";
            // 
            // cmdFont
            // 
            cmdFont.Location = new Point(72, 32);
            cmdFont.Name = "cmdFont";
            cmdFont.Size = new Size(88, 24);
            cmdFont.TabIndex = 27;
            cmdFont.Text = "Change Font";
            toolTip.SetToolTip(cmdFont, "Font used for text label.");
            cmdFont.Click += cmdFont_Click;
            // 
            // lblAlignment
            // 
            lblAlignment.Location = new Point(0, 72);
            lblAlignment.Name = "lblAlignment";
            lblAlignment.Size = new Size(96, 16);
            lblAlignment.TabIndex = 28;
            lblAlignment.Text = "Alignment:";
            // 
            // lblPosition
            // 
            lblPosition.Location = new Point(0, 136);
            lblPosition.Name = "lblPosition";
            lblPosition.Size = new Size(88, 16);
            lblPosition.TabIndex = 29;
            lblPosition.Text = "Position:";
            // 
            // panelAlignment
            // 
            panelAlignment.Controls.AddRange(new Control[] { radioBefore, radioCentreA, radioAfter });
            panelAlignment.Location = new Point(72, 72);
            panelAlignment.Name = "panelAlignment";
            panelAlignment.Size = new Size(96, 48);
            panelAlignment.TabIndex = 30;
            // 
            // radioBefore
            // 
            radioBefore.Location = new Point(0, 32);
            radioBefore.Name = "radioBefore";
            radioBefore.Size = new Size(72, 16);
            radioBefore.TabIndex = 35;
            radioBefore.Text = "Before";
            toolTip.SetToolTip(radioBefore, "Text is drawn to the left of the applicable bar.");
            radioBefore.CheckedChanged += radioAlign_CheckedChanged;
            // 
            // radioCentreA
            // 
            radioCentreA.Location = new Point(0, 16);
            radioCentreA.Name = "radioCentreA";
            radioCentreA.Size = new Size(72, 16);
            radioCentreA.TabIndex = 34;
            radioCentreA.Text = "Centre";
            toolTip.SetToolTip(radioCentreA, "Text is centred on the applicable bar.");
            radioCentreA.CheckedChanged += radioAlign_CheckedChanged;
            // 
            // radioAfter
            // 
            radioAfter.Name = "radioAfter";
            radioAfter.Size = new Size(72, 16);
            radioAfter.TabIndex = 33;
            radioAfter.Text = "After";
            toolTip.SetToolTip(radioAfter, "Text is drawn to the right of the applicable bar.");
            radioAfter.CheckedChanged += radioAlign_CheckedChanged;
            // 
            // panelPosition
            // 
            panelPosition.Controls.AddRange(new Control[] { radioCentreP, radioBelow, radioAbove });
            panelPosition.Location = new Point(72, 136);
            panelPosition.Name = "panelPosition";
            panelPosition.Size = new Size(96, 48);
            panelPosition.TabIndex = 31;
            // 
            // radioCentreP
            // 
            radioCentreP.Location = new Point(0, 16);
            radioCentreP.Name = "radioCentreP";
            radioCentreP.Size = new Size(72, 16);
            radioCentreP.TabIndex = 1;
            radioCentreP.Text = "Centre";
            toolTip.SetToolTip(radioCentreP, "Draw text directly at calculated location.");
            radioCentreP.CheckedChanged += radioPosition_CheckedChanged;
            // 
            // radioBelow
            // 
            radioBelow.Location = new Point(0, 32);
            radioBelow.Name = "radioBelow";
            radioBelow.Size = new Size(72, 16);
            radioBelow.TabIndex = 2;
            radioBelow.Text = "Below";
            toolTip.SetToolTip(radioBelow, "Draw text below calculated location.");
            radioBelow.CheckedChanged += radioPosition_CheckedChanged;
            // 
            // radioAbove
            // 
            radioAbove.Name = "radioAbove";
            radioAbove.Size = new Size(72, 16);
            radioAbove.TabIndex = 0;
            radioAbove.Text = "Above";
            toolTip.SetToolTip(radioAbove, "Draw text above calculated location.");
            radioAbove.CheckedChanged += radioPosition_CheckedChanged;
            // 
            // TextPlotProps
            // 
            Controls.AddRange(new Control[] {
                panelPosition,
                panelAlignment,
                lblPosition,
                lblAlignment,
                cmdFont,
                plotColorBox,
                label1});
            Name = "TextPlotProps";
            panelAlignment.ResumeLayout(false);
            panelPosition.ResumeLayout(false);
            ResumeLayout(false);
        }

        #region Interaction

        public override PlotInfo PlotInfo
        {
            get { return plotInfo; }
        }

        public TextPlotInfo TextPlotInfo
        {
            get
            {
                return plotInfo;
            }
            set
            {
                plotInfo = value;

                plotColorBox.Color = plotInfo.Pen.Color;
                // Drawn at a point, Far line alignment puts the text above it and Far alignment
                // puts it to the left, hence Above = Far and Before = Far. Changing Checked here
                // raises CheckedChanged, so loading an info also runs the radio handlers.
                radioAbove.Checked = (plotInfo.Vert == StringAlignment.Far);
                radioCentreP.Checked = (plotInfo.Vert == StringAlignment.Center);
                radioBelow.Checked = (plotInfo.Vert == StringAlignment.Near);
                radioBefore.Checked = (plotInfo.Horz == StringAlignment.Far);
                radioCentreA.Checked = (plotInfo.Horz == StringAlignment.Center);
                radioAfter.Checked = (plotInfo.Horz == StringAlignment.Near);
            }
        }

        private void plotColorBox_ColorChanged(object sender, EventArgs e)
        {
            foreach (TextPlotInfo info in CurrentApplyList)
                info.Pen.Color = plotColorBox.Color;

            OnPlotChanged(EventArgs.Empty);
        }

        private void cmdFont_Click(object sender, EventArgs e)
        {
            // The dialog is seeded from the shown info's font, even when several infos will
            // receive the choice.
            FontInfo fInfo = plotInfo.Font;
            Font font = new Font(fInfo.FontFamily, fInfo.Size, fInfo.Style);
            fontDialog.Font = font;
            // Cancelling leaves every info unchanged and raises no change event.
            if (fontDialog.ShowDialog() == DialogResult.OK)
            {
                font = fontDialog.Font;
                foreach (TextPlotInfo info in CurrentApplyList)
                {
                    // Family name, size and style are copied into each info's existing FontInfo
                    // instead of replacing it.
                    info.Font.FontFamily = font.Name;
                    info.Font.Size = font.Size;
                    info.Font.Style = font.Style;
                }

                OnPlotChanged(EventArgs.Empty);
            }
        }

        private void radioAlign_CheckedChanged(object sender, EventArgs e)
        {
            // Fires for both the button turning off and the one turning on, so a click runs this
            // twice; each pass takes the value from whichever button is checked.
            foreach (TextPlotInfo info in CurrentApplyList)
            {
                if (radioBefore.Checked) info.Horz = StringAlignment.Far;
                if (radioCentreA.Checked) info.Horz = StringAlignment.Center;
                if (radioAfter.Checked) info.Horz = StringAlignment.Near;
            }

            OnPlotChanged(EventArgs.Empty);
        }

        private void radioPosition_CheckedChanged(object sender, EventArgs e)
        {
            foreach (TextPlotInfo info in CurrentApplyList)
            {
                // Same as the alignment group: whichever position button is checked decides Vert
                // for every info.
                if (radioAbove.Checked) info.Vert = StringAlignment.Far;
                if (radioCentreP.Checked) info.Vert = StringAlignment.Center;
                if (radioBelow.Checked) info.Vert = StringAlignment.Near;
            }

            OnPlotChanged(EventArgs.Empty);
        }

        #endregion
    }
}
