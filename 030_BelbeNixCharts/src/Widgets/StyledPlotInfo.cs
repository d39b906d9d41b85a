/*
 * Holds an editable snapshot of a styled plot's pen and PlotStyle for a properties list.
 * StyledPlotProps edits these copies, and Apply pushes both back to the plot, style first. Both
 * are saved to XML: the style as a "type" attribute and the pen as a child element. The list item
 * draws a sample line in the pen colour.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	public class StyledPlotInfo : PlotInfo
	{
		private StyledPlot plot;
		private PenInfo pen;
		private PlotStyle plotStyle;
		
		public StyledPlotInfo(StyledPlot plot): base(plot)
		{
			this.plot = plot;
			Pen = plot.Pen.Clone();
			plotStyle = plot.PlotStyle;
		}

		public override object Clone()
		{
			StyledPlotInfo clone = (StyledPlotInfo) this.MemberwiseClone();
			// Deep-copies the pen, so edits to a clone leave the original's pen untouched. The
			// plot reference and the style value are copied as plain fields.
			clone.pen = pen.Clone();
			return clone;
		}

		public override string InfoTypePlural
		{
			get
			{
				return "plots";
			}
		}

		public override PlotProps CreatePropertyEditor()
		{
			StyledPlotProps props = new StyledPlotProps();
			props.StyledPlotInfo = this;
			return props;
		}

		public override Plot Plot
		{
			get 
			{
				return plot;
			}
		}

		public PenInfo Pen
		{
			get
			{
				return pen;
			}
			set
			{
				pen = value;
			}
		}

		public PlotStyle PlotStyle
		{
			get { return plotStyle; }
			set { plotStyle = value; }
		}

		public override void Apply()
		{
			// Setting PlotStyle runs SetStyle with a new style object even when the value is
			// unchanged; the pen is assigned after that.
			plot.PlotStyle = plotStyle;
			plot.Pen = Pen;
			base.Apply ();
		}

		public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{			
			base.DrawListItem(e, bounds, selected);

			int middle = bounds.Y + bounds.Height/2;
			using(Pen pen = new Pen(this.pen.Color, 2.0f))
			{
				e.Graphics.DrawLine(pen, bounds.Left, middle, bounds.Right, middle);
			}	
			e.DrawFocusRectangle();
		}

		// Reading/writing XML
		protected override void WriteNodes(XmlWriter writer)
		{
			pen.Serialize(writer);
		}

		protected override void WriteAttributes(XmlWriter writer)
		{
			// Written before the base attributes; ReadAttribute maps it back when reading.
			writer.WriteAttributeString("type", plotStyle.ToString());			
			base.WriteAttributes (writer);
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch(name)
			{
				case "type":
					// Enum.Parse throws on a name that is not a PlotStyle member. Other attributes
					// go to the base class.
					plotStyle = (PlotStyle) Enum.Parse(typeof(PlotStyle), value);
					break;

				default:
					base.ReadAttribute (name, value);
					break;
			}	
		}

		protected override void ReadNodes(XmlReader reader)
		{
			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				string name = reader.Name;
				switch(name)
				{
					case "Pen":
						// Only "Pen" is read; other elements are ignored.
						pen = PenInfo.Deserialize(reader);
						break;
				}	
			}
		}	

	}
}
