/*
 * Edits colour and thickness for SimplePlotInfo objects. Assigning SimplePlotInfo loads its pen
 * into the two boxes. Each box's change event writes the new value to every info in
 * CurrentApplyList and then raises OnPlotChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	public class SimplePlotProps : PlotProps
	{
		private SimplePlotInfo plotInfo;
		private bool suppress;

		private BelbeNix.Controls.ThicknessBox plotWidthBox;
		private BelbeNix.Controls.ColorBox plotColorBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		
		private System.ComponentModel.Container components = null;

		public SimplePlotProps()
		{
			InitializeComponent();
			// Runs after InitializeComponent so that the controls already exist when themes are
			// applied.
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.plotWidthBox = new BelbeNix.Controls.ThicknessBox();
			this.plotColorBox = new BelbeNix.Controls.ColorBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// plotWidthBox
			// 
			this.plotWidthBox.Location = new System.Drawing.Point(72, 32);
			this.plotWidthBox.Name = "plotWidthBox";
			this.plotWidthBox.Size = new System.Drawing.Size(104, 24);
			this.plotWidthBox.TabIndex = 20;
			this.plotWidthBox.Thickness = 1;
			this.plotWidthBox.ThicknessChanged += new System.EventHandler(this.plotWidthBox_ThicknessChanged);
			// 
			// plotColorBox
			// 
			this.plotColorBox.Color = System.Drawing.SystemColors.WindowText;
			this.plotColorBox.Location = new System.Drawing.Point(72, 0);
			this.plotColorBox.Name = "plotColorBox";
			this.plotColorBox.Size = new System.Drawing.Size(104, 24);
			this.plotColorBox.TabIndex = 18;
			this.plotColorBox.ColorChanged += new System.EventHandler(this.plotColorBox_ColorChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 16);
			this.label3.TabIndex = 17;
			this.label3.Text = "Thickness:";
			// 
			// label1
			// 
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 15;
			this.label1.Text = "Colour:";
			// 
			// SimplePlotProps
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.plotWidthBox,
					this.plotColorBox,
					this.label3,
					this.label1});
			this.Name = "SimplePlotProps";
			this.ResumeLayout(false);

		}

		public override PlotInfo PlotInfo
		{
			get
			{
				return plotInfo;
			}
		}

		public SimplePlotInfo SimplePlotInfo
		{
			get
			{
				return plotInfo;
			}
			set
			{
				plotInfo = value;
				
				// Init Color and Thickness
				plotColorBox.Color = plotInfo.Pen.Color;
				// The pen width is truncated to a whole thickness; for example, 2.7 becomes 2.
				plotWidthBox.Thickness = (int) plotInfo.Pen.Width;
			}
		}

		private void plotColorBox_ColorChanged(object sender, EventArgs e)
		{
			// The foreach casts each entry in the apply list to SimplePlotInfo, so the list must
			// hold only that type.
			foreach (SimplePlotInfo plotInfo in CurrentApplyList)
			{
				plotInfo.Pen.Color = plotColorBox.Color;
			}
			OnPlotChanged(EventArgs.Empty);
		}

		private void plotWidthBox_ThicknessChanged(object sender, EventArgs e)
		{
			// Nothing is applied or signalled while suppress is true.
			if (!suppress)
			{
				foreach (SimplePlotInfo plotInfo in CurrentApplyList)
				{
					plotInfo.Pen.Width = (float) plotWidthBox.Thickness;
				}
				OnPlotChanged(EventArgs.Empty);
			}
		}
	}
}
