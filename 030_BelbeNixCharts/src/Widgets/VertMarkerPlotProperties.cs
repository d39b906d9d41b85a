/*
 * VertMarkerPlotInfo holds an editable copy of a vertical marker plot's pen, dash style and
 * all-panes flag. It saves the pen and flag as XML and copies them back to the plot on Apply.
 * VertMarkerPlotProps is the editor panel. Assigning its VertMarkerPlotInfo loads the controls.
 * Each control change writes to every info in CurrentApplyList, then raises OnPlotChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Xml;

using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.Data;

namespace BelbeNix.Charts.Widgets
{
	public class VertMarkerPlotInfo : PlotInfo
	{
		VertMarkerPlot plot;
		public VertMarkerPlotInfo( VertMarkerPlot plot ) : base( plot)
		{
			this.plot = plot;

			// The pen is cloned so edits stay off the plot until Apply.
			this.Pen = plot.Pen.Clone();
			multiPane = plot.MultiPane;
			this.lineStyle = plot.LineStyle;
		}

		public override object Clone()
		{
			// MemberwiseClone would share the pen, so it is cloned again; plot and lineStyle stay
			// shared with the source.
			VertMarkerPlotInfo rval = (VertMarkerPlotInfo) base.MemberwiseClone();
			rval.pen = pen.Clone();
			return rval;
		}

		public override string InfoTypePlural
		{
			get { return "vertical markers"; }
		}

		public override PlotProps CreatePropertyEditor()
		{
			return new VertMarkerPlotProps() { VertMarkerPlotInfo = this };
		}

		public override Plot Plot
		{
			get { return plot; }
		}

		private Dash lineStyle;
		public Dash LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}


		private bool multiPane;
			public bool MultiPane
			{
				get
				{
					return multiPane;
				}
				set
				{
					multiPane = value;
				}
			}

		private PenInfo pen;
		public PenInfo Pen
		{
			get { return pen; }
			set { pen = value; }
		}

		/// <summary>
		/// Only pen and multi-pane are copied; dash style reaches the plot through the pen's dash
		/// fields, which the style box also sets.
		/// </summary>
		public override void Apply()
		{
			plot.Pen = Pen;
			plot.MultiPane = MultiPane;
			base.Apply();
		}

		public override void DrawListItem(BelbeNix.Controls.CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{
			base.DrawListItem( e, bounds, selected );
			int w = bounds.Y;
			int vEmptySpaceAboveAndBelow = bounds.Height / 2;

			// The list preview draws vertical strokes every 5 pixels across the item, in the pen's
			// colour.
			using ( Pen pen = new Pen( this.pen.Color ) )
			{
				for ( int i = bounds.X + 2 ; i < bounds.Right; i += 5 )
					e.Graphics.DrawLine( pen, i, bounds.Y + 1, i , bounds.Bottom - 1);
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Only the pen is written as a child node; lineStyle is neither written nor read.
		/// </summary>
		protected override void WriteNodes( XmlWriter writer )
		{	pen.Serialize( writer );	}

		protected override void WriteAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString( "multiPane", XmlConvert.ToString(multiPane));
			base.WriteAttributes (writer);
		}

		protected override void ReadAttribute(string name, string value)
		{
			if( name == "multiPane")
				multiPane = XmlConvert.ToBoolean( value );
			else
				base.ReadAttribute (name, value);
		}

		/// <summary>
		/// Unknown child nodes are passed over; a Pen node replaces the current pen.
		/// </summary>
		protected override void ReadNodes( XmlReader reader )
		{
			XmlHelper xmlHelper = new XmlHelper( reader );
			while ( xmlHelper.ReadThisLevel(true) )
			{
				string nodeName = reader.Name;
				switch( nodeName )
				{
					case "Pen":
						pen = PenInfo.Deserialize( reader );
						break;
				}
			}
		}
	}

	/// <summary>
	/// Summary description for VertLine relates to widget info
	/// </summary>
	public class VertMarkerPlotProps : PlotProps
	{
		public VertMarkerPlotProps()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		
			// Themes are applied after InitializeComponent, once the controls exist.
			BelbeNix.Controls.Themes.ApplyThemes( this );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Dash dash1 = new BelbeNix.Controls.Dash();
			this.plotWidthBox = new BelbeNix.Controls.ThicknessBox();
			this.plotColorBox = new BelbeNix.Controls.ColorBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkMultiPane = new System.Windows.Forms.CheckBox();
			this.dashStyleBox = new BelbeNix.Controls.DashStyleBox();
			this.label2 = new System.Windows.Forms.Label();

			this.SuspendLayout();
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
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 15;
			this.label1.Text = "Colour:";
			// 
			// chkMultiPane
			// 
			this.chkMultiPane.Location = new System.Drawing.Point(0,103);
			this.chkMultiPane.Name = "chkMultiPane";
			this.chkMultiPane.Size = new System.Drawing.Size(136, 16);
			this.chkMultiPane.TabIndex = 21;
			this.chkMultiPane.Text = "Show on all panes";
			this.chkMultiPane.CheckedChanged += new System.EventHandler(this.chkMultiPane_CheckedChanged);
			// 
			// dashStyleBox
			// 
			this.dashStyleBox.Dash = dash1;
			this.dashStyleBox.LineWidth = 2;
			this.dashStyleBox.Location = new System.Drawing.Point(72, 63);
			this.dashStyleBox.Name = "dashStyleBox";
			this.dashStyleBox.Size = new System.Drawing.Size(104, 21);
			this.dashStyleBox.TabIndex = 22;
			this.dashStyleBox.DashStyleChanged += new System.EventHandler(this.styleBox_Changed);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 63);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 23;
			this.label2.Text = "Style:";

			// 
			// VertMarkerPlotProps
			// 
			this.Controls.Add(this.dashStyleBox);
			this.Controls.Add(this.chkMultiPane);
			this.Controls.Add(this.plotWidthBox);
			this.Controls.Add(this.plotColorBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Name = "VertMarkerPlotProps";
			this.ResumeLayout(false);
		}
		#endregion

		public override PlotInfo PlotInfo
		{
			get { return plotInfo; }
		}

		private VertMarkerPlotInfo plotInfo;
		public VertMarkerPlotInfo VertMarkerPlotInfo
		{
			get { return plotInfo; }
			// Loads every control from the info; the pen width is truncated to an int for the
			// thickness box.
			set
			{
				plotInfo = value;
				plotColorBox.Color = plotInfo.Pen.Color;
				plotWidthBox.Thickness = (int) plotInfo.Pen.Width;
				dashStyleBox.Dash = plotInfo.LineStyle;
				chkMultiPane.Checked = plotInfo.MultiPane;
			}
		}

		private void styleBox_Changed(object sender, System.EventArgs e)
		{
			// The dash is stored both as LineStyle and in the pen's dash fields, because Apply
			// passes only the pen to the plot.
			foreach ( VertMarkerPlotInfo plotInfo in this.CurrentApplyList )
			{
				plotInfo.LineStyle = dashStyleBox.Dash;
				plotInfo.Pen.DashStyle = dashStyleBox.Dash.DashStyle;
				plotInfo.Pen.DashPattern = dashStyleBox.Dash.DashPattern ;
			}
			this.OnPlotChanged( EventArgs.Empty );
		}

		private void plotColorBox_ColorChanged(object sender, System.EventArgs e)
		{
			foreach ( VertMarkerPlotInfo plotInfo in this.CurrentApplyList )
			{
				plotInfo.Pen.Color = plotColorBox.Color;
			}
			this.OnPlotChanged( EventArgs.Empty );
		}

		/// <summary>
		/// While true, thickness and multi-pane change events are ignored.
		/// </summary>
		bool suppress = false;
		private void plotWidthBox_ThicknessChanged(object sender, System.EventArgs e)
		{
			if ( suppress )
				return;
			foreach ( VertMarkerPlotInfo plotInfo in this.CurrentApplyList )
			{	plotInfo.Pen.Width = plotWidthBox.Thickness;	}
			this.OnPlotChanged( EventArgs.Empty );
		}

		private void chkMultiPane_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( suppress )
				return;
			foreach (VertMarkerPlotInfo plotInfo in this.CurrentApplyList )
			{	plotInfo.MultiPane = chkMultiPane.Checked;	}
			this.OnPlotChanged( EventArgs.Empty );
		}

		private BelbeNix.Controls.ThicknessBox plotWidthBox;
		private BelbeNix.Controls.ColorBox plotColorBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkMultiPane;
		private BelbeNix.Controls.DashStyleBox dashStyleBox;
		private System.Windows.Forms.Label label2;

		private System.ComponentModel.Container components = null;
	}
}
