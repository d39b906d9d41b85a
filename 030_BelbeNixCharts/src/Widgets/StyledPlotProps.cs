/*
 * Property panel with colour, style and thickness controls. Setting StyledPlotInfo loads the
 * controls from that info; each control's handler then writes the new value to every
 * StyledPlotInfo in CurrentApplyList and raises OnPlotChanged. Switching between Points and any
 * other style swaps the pen width with the width remembered in prevWidth. While the thickness box
 * is being set from code, the suppress flag stops its handler from reapplying the width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	public class StyledPlotProps : PlotProps
	{
		/// <summary>
		/// Width to restore on the next switch across the Points boundary; it holds the point size
		/// while a line style is shown and the line width while Points is shown.
		/// </summary>
		float prevWidth;  // previous non-points
		/// <summary>
		/// Set only during a style switch, so that ThicknessChanged raised by the code setting the
		/// box is ignored.
		/// </summary>
		bool suppress;
		private ThicknessBox plotWidthBox;
		private PlotStyleBox plotStyleBox;
		private ColorBox plotColorBox;
		private Label label3;
		private Label label2;
		private Label label1;
		private System.ComponentModel.Container components;

		private StyledPlotInfo plotInfo;  // apply to each applied plot, and show first

		public StyledPlotProps()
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
			plotWidthBox = new ThicknessBox();
			plotStyleBox = new PlotStyleBox();
			plotColorBox = new ColorBox();
			label3 = new Label();
			label2 = new Label();
			label1 = new Label();
			SuspendLayout();
			// 
			// plotWidthBox
			// 
			plotWidthBox.Location = new Point(72, 64);
			plotWidthBox.Name = "plotWidthBox";
			plotWidthBox.Size = new Size(104, 24);
			plotWidthBox.TabIndex = 20;
			plotWidthBox.Thickness = 1;
			plotWidthBox.ThicknessChanged += plotWidthBox_ThicknessChanged;
			// 
			// plotStyleBox
			// 
			plotStyleBox.Location = new Point(72, 32);
			plotStyleBox.Name = "plotStyleBox";
			plotStyleBox.PlotStyle = PlotStyle.SolidLine;
			plotStyleBox.PlotStyleList = PlotStyleBox.StyleList.GeneralStyles;
			plotStyleBox.Size = new Size(104, 24);
			plotStyleBox.TabIndex = 19;
			plotStyleBox.PlotStyleChanged += plotStyleBox_PlotStyleChanged;
			// 
			// plotColorBox
			// 
			plotColorBox.Color = SystemColors.WindowText;
			plotColorBox.Location = new Point(72, 0);
			plotColorBox.Name = "plotColorBox";
			plotColorBox.Size = new Size(104, 24);
			plotColorBox.TabIndex = 18;
			plotColorBox.ColorChanged += plotColorBox_ColorChanged;
			// 
			// label3
			// 
			label3.Location = new Point(0, 64);
			label3.Name = "label3";
			label3.Size = new Size(104, 16);
			label3.TabIndex = 17;
			label3.Text = "Thickness:";
			// 
			// label2
			// 
			label2.Location = new Point(0, 32);
			label2.Name = "label2";
			label2.Size = new Size(80, 16);
			label2.TabIndex = 16;
			label2.Text = "Style:";
			// 
			// label1
			// 
			label1.Name = "label1";
			label1.Size = new Size(80, 16);
			label1.TabIndex = 15;
			label1.Text = "Colour:";
			// 
			// StyledPlotProps
			// 
			Controls.AddRange(new Control[] {
                    plotWidthBox,
                    plotStyleBox,
                    plotColorBox,
                    label3,
                    label2,
                    label1});
			Name = "StyledPlotProps";
			Size = new Size(176, 208);
			ResumeLayout(false);
		}

		#region Interaction

		public override PlotInfo PlotInfo
		{
			get { return plotInfo; }
		}

		public StyledPlotInfo StyledPlotInfo
		{
			get
			{
				return plotInfo;
			}
			set
			{
				plotInfo = value;

				plotColorBox.Color = plotInfo.Pen.Color;
				plotStyleBox.PlotStyle = plotInfo.PlotStyle;
				plotWidthBox.Thickness = (int)plotInfo.Pen.Width;

				// Seeds the width swap. For example, a SolidLine info of width 2 gives prevWidth =
				// PointsPlotSize; choosing Points sets every width to PointsPlotSize and remembers
				// 2, and choosing SolidLine again brings back 2.
				if (plotStyleBox.PlotStyle == PlotStyle.Points)
					prevWidth = 0;
				else
					prevWidth = StyledPlot.PointsPlotSize;
			}
		}

		void plotColorBox_ColorChanged(object sender, System.EventArgs e)
		{
			foreach (StyledPlotInfo info in CurrentApplyList)
				info.Pen.Color = plotColorBox.Color;

			OnPlotChanged(EventArgs.Empty);
		}

		void plotWidthBox_ThicknessChanged(object sender, System.EventArgs e)
		{
			// Skipped during a style switch, where the style handler sets the widths itself.
			if (!suppress)
			{
				foreach (StyledPlotInfo info in CurrentApplyList)
					info.Pen.Width = plotWidthBox.Thickness;

				OnPlotChanged(EventArgs.Empty);
			}
		}

		void plotStyleBox_PlotStyleChanged(object sender, System.EventArgs e)
		{
			// points to other conversions?
			if ((plotInfo.PlotStyle == PlotStyle.Points) != (plotStyleBox.PlotStyle == PlotStyle.Points))
			{
				// Runs only when exactly one of the old and new styles is Points; it sits before
				// the loop that writes the new style to the infos.
				suppress = true;

				// The current width is kept in tw because the swap overwrites it before it can be
				// stored in prevWidth.
				float tw = plotInfo.Pen.Width;
				plotWidthBox.Thickness = (int)prevWidth;
				foreach (StyledPlotInfo info in CurrentApplyList)
					info.Pen.Width = prevWidth;

				prevWidth = tw;

				suppress = false;
			}

			foreach (StyledPlotInfo info in CurrentApplyList)
				info.PlotStyle = plotStyleBox.PlotStyle;

			OnPlotChanged(EventArgs.Empty);
		}

		#endregion
	}
}
