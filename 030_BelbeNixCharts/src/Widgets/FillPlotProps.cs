/*
 * Edits fill-plot settings. Assigning FillPlotInfo loads its colours, transparency and style into
 * the controls. Each control handler then writes the new value to every FillPlotInfo in
 * CurrentApplyList and raises OnPlotChanged. The transparency controls are disabled while Vertical
 * Bars is chosen, since bars are drawn with pens rather than filled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	public class FillPlotProps : PlotProps
	{
		private FillPlotInfo plotInfo;
		private ColorBox plot1ColorBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private ColorBox plot2ColorBox;
		private System.Windows.Forms.TrackBar transparencyTrackBar;
		private System.Windows.Forms.Label lblTransparency;
		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.Panel panelStyle;
		private System.Windows.Forms.RadioButton radioBars;
		private System.Windows.Forms.RadioButton radioStepped;
		private System.Windows.Forms.RadioButton radioLine;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;

		public FillPlotProps()
		{
			InitializeComponent();
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.plot1ColorBox = new BelbeNix.Controls.ColorBox();
			this.lblTransparency = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.plot2ColorBox = new BelbeNix.Controls.ColorBox();
			this.transparencyTrackBar = new System.Windows.Forms.TrackBar();
			this.lblStyle = new System.Windows.Forms.Label();
			this.panelStyle = new System.Windows.Forms.Panel();
			this.radioBars = new System.Windows.Forms.RadioButton();
			this.radioStepped = new System.Windows.Forms.RadioButton();
			this.radioLine = new System.Windows.Forms.RadioButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.transparencyTrackBar)).BeginInit();
			this.panelStyle.SuspendLayout();
			this.SuspendLayout();
			// 
			// plot1ColorBox
			// 
			this.plot1ColorBox.Color = System.Drawing.SystemColors.WindowText;
			this.plot1ColorBox.Location = new System.Drawing.Point(72, 0);
			this.plot1ColorBox.Name = "plot1ColorBox";
			this.plot1ColorBox.Size = new System.Drawing.Size(104, 24);
			this.plot1ColorBox.TabIndex = 24;
			this.toolTip.SetToolTip(this.plot1ColorBox, "Colour of fill when first line exceeds second line.");
			this.plot1ColorBox.ColorChanged += new System.EventHandler(this.plot1ColorBox_ColorChanged);
			// 
			// lblTransparency
			// 
			this.lblTransparency.Location = new System.Drawing.Point(0, 64);
			this.lblTransparency.Name = "lblTransparency";
			this.lblTransparency.Size = new System.Drawing.Size(80, 16);
			this.lblTransparency.TabIndex = 22;
			this.lblTransparency.Text = "Transparency:";
			// 
			// label1
			// 
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 21;
			this.label1.Text = "Colour #1:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 26;
			this.label3.Text = "Colour #2:";
			// 
			// plot2ColorBox
			// 
			this.plot2ColorBox.Color = System.Drawing.SystemColors.WindowText;
			this.plot2ColorBox.Location = new System.Drawing.Point(72, 32);
			this.plot2ColorBox.Name = "plot2ColorBox";
			this.plot2ColorBox.Size = new System.Drawing.Size(104, 24);
			this.plot2ColorBox.TabIndex = 27;
			this.toolTip.SetToolTip(this.plot2ColorBox, "Colour of fill when second line exceeds first line.");
			this.plot2ColorBox.ColorChanged += new System.EventHandler(this.plot2ColorBox_ColorChanged);
			// 
			// transparencyTrackBar
			// 
			this.transparencyTrackBar.Location = new System.Drawing.Point(72, 64);
			this.transparencyTrackBar.Maximum = 255;
			this.transparencyTrackBar.Name = "transparencyTrackBar";
			this.transparencyTrackBar.Size = new System.Drawing.Size(104, 45);
			this.transparencyTrackBar.TabIndex = 28;
            this.transparencyTrackBar.TickFrequency = 32;
			this.toolTip.SetToolTip(this.transparencyTrackBar, "Transparency of the fill.");
			this.transparencyTrackBar.Scroll += new System.EventHandler(this.transparencyTrackBar_Scroll);
			// 
			// lblStyle
			// 
			this.lblStyle.Location = new System.Drawing.Point(0, 112);
			this.lblStyle.Name = "lblStyle";
			this.lblStyle.Size = new System.Drawing.Size(72, 16);
			this.lblStyle.TabIndex = 32;
			this.lblStyle.Text = "Style:";
			// 
			// panelStyle
			// 
			this.panelStyle.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.radioBars,
																					  this.radioStepped,
																					  this.radioLine});
			this.panelStyle.Location = new System.Drawing.Point(64, 112);
			this.panelStyle.Name = "panelStyle";
			this.panelStyle.Size = new System.Drawing.Size(112, 56);
			this.panelStyle.TabIndex = 33;
			// 
			// radioBars
			// 
			this.radioBars.Location = new System.Drawing.Point(8, 36);
			this.radioBars.Name = "radioBars";
			this.radioBars.Size = new System.Drawing.Size(96, 16);
			this.radioBars.TabIndex = 34;
			this.radioBars.Text = "Vertical Bars";
			this.toolTip.SetToolTip(this.radioBars, "The two points are connected by a vertical bar only.");
			this.radioBars.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioStepped
			// 
			this.radioStepped.Location = new System.Drawing.Point(8, 20);
			this.radioStepped.Name = "radioStepped";
			this.radioStepped.Size = new System.Drawing.Size(96, 16);
			this.radioStepped.TabIndex = 33;
			this.radioStepped.Text = "Stepped";
			this.toolTip.SetToolTip(this.radioStepped, "Fill draws a square block at each bar.");
			this.radioStepped.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioLine
			// 
			this.radioLine.Location = new System.Drawing.Point(8, 4);
			this.radioLine.Name = "radioLine";
			this.radioLine.Size = new System.Drawing.Size(96, 16);
			this.radioLine.TabIndex = 32;
			this.radioLine.Text = "Normal";
			this.toolTip.SetToolTip(this.radioLine, "Fill assumes points are connected with diagonal lines.");
			this.radioLine.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// FillPlotProps
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelStyle,
																		  this.lblStyle,
																		  this.transparencyTrackBar,
																		  this.plot2ColorBox,
																		  this.label3,
																		  this.plot1ColorBox,
																		  this.label1,
																		  this.lblTransparency});
			this.Name = "FillPlotProps";

			((System.ComponentModel.ISupportInitialize)(this.transparencyTrackBar)).EndInit();
			this.panelStyle.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public override PlotInfo PlotInfo { get { return plotInfo; } }

		public FillPlotInfo FillPlotInfo
		{
			get { return plotInfo; }
			set
			{
				// plotInfo is stored before the controls change, because setting a radio button's
				// Checked raises CheckedChanged, so radio_CheckedChanged also runs during loading.
				this.plotInfo = value;
				this.plot1ColorBox.Color = plotInfo.Pen1.Color;
				this.plot2ColorBox.Color = plotInfo.Pen2.Color;
				// TrackBar.Value throws for values outside 0 to 255, the range set in
				// InitializeComponent.
				this.transparencyTrackBar.Value = plotInfo.Transparency;
                radioLine.Checked = plotInfo.PlotStyle == PlotStyle.FillLine;
				radioStepped.Checked = plotInfo.PlotStyle == PlotStyle.FillStep;
                radioBars.Checked = plotInfo.PlotStyle == PlotStyle.FillBars;
				lblTransparency.Enabled = !radioBars.Checked;
				transparencyTrackBar.Enabled = !radioBars.Checked;
			}
		}

		private void plot1ColorBox_ColorChanged(object sender, System.EventArgs e)
		{
			foreach (FillPlotInfo fpi in CurrentApplyList)
				fpi.Pen1.Color = plot1ColorBox.Color;
			OnPlotChanged(EventArgs.Empty);
		}

		private void plot2ColorBox_ColorChanged(object sender, System.EventArgs e)
		{
			foreach (FillPlotInfo fpi in CurrentApplyList)
				fpi.Pen2.Color = plot2ColorBox.Color;
			OnPlotChanged(EventArgs.Empty);
		}

		private void transparencyTrackBar_Scroll(object sender, System.EventArgs e)
		{
			foreach (FillPlotInfo fpi in CurrentApplyList)
				fpi.Transparency = transparencyTrackBar.Value;
			OnPlotChanged(EventArgs.Empty);
		}

		/// <summary>
		/// All three radio buttons share this handler, and one click raises it both for the button
		/// cleared and for the button set. Both calls read whichever button is checked, so the
		/// result is the same; with none checked, the style is left as it was.
		/// </summary>
		private void radio_CheckedChanged(object sender, System.EventArgs e)
		{
			foreach (FillPlotInfo fpi in CurrentApplyList)
			{
				if (radioLine.Checked)
					fpi.PlotStyle = PlotStyle.FillLine;
				if (radioStepped.Checked)
					fpi.PlotStyle = PlotStyle.FillStep;
				if (radioBars.Checked)
					fpi.PlotStyle = PlotStyle.FillBars;
			}
			lblTransparency.Enabled = !radioBars.Checked;
			transparencyTrackBar.Enabled = !radioBars.Checked;
			OnPlotChanged(EventArgs.Empty);
		}
	}
}
