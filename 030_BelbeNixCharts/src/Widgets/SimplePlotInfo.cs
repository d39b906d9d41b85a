/*
 * Holds an editable copy of a plain plot's pen for a properties list. The constructor clones the
 * plot's pen, SimplePlotProps changes that copy, and Apply writes it back to the plot before the
 * base processing runs. The same pen is what the list item shows and what is saved to and read
 * from XML.
 */
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	public class SimplePlotInfo : PlotInfo
	{
		private Plot plot;
		private PenInfo pen;
		
		public SimplePlotInfo(Plot plot): base(plot)
		{
			this.plot = plot;
			Pen = plot.Pen.Clone();
		}

		public override object Clone()
		{
			SimplePlotInfo clone = (SimplePlotInfo) this.MemberwiseClone();
			// MemberwiseClone alone would share the pen, so the clone gets its own copy. The plot
			// reference stays shared.
			clone.pen = pen.Clone();
			return clone;
		}

		public override string InfoTypePlural
		{
			get
			{
				return "colored plots";
			}
		}

		public override PlotProps CreatePropertyEditor()
		{
			SimplePlotProps props = new SimplePlotProps();
			props.SimplePlotInfo = this;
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

		public override void Apply()
		{
			// Assigns this info's pen object itself to the plot, not a copy.
			plot.Pen = Pen;
			base.Apply ();
		}

		public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{			
			base.DrawListItem(e, bounds, selected);

			// Draws a 2-pixel sample line in the pen colour across the item's vertical middle.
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

		protected override void ReadNodes(XmlReader reader)
		{
			XmlHelper helper = new XmlHelper(reader);
			// Only a "Pen" element is read; other elements at this level are ignored.
			while (helper.ReadThisLevel(true))
			{
				string name = reader.Name;
				switch(name)
				{
					case "Pen":
						pen = PenInfo.Deserialize(reader);
						break;
				}	
			}
		}	
	}
}
