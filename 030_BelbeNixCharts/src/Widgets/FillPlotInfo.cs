/*
 * Keeps an editable copy of a FillPlot's pens, transparency and style and writes them back with
 * Apply. Pens are cloned on construction and again in Clone, so colour edits in one copy never
 * reach another. The same fields are saved to XML, and read back, as two attributes and two Pen
 * elements.
 */
using System;
using System.Drawing;
using System.Xml;

using BelbeNix.Charts.Data;
using BelbeNix.Utils;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{
	public class FillPlotInfo : PlotInfo
	{
		private FillPlot plot;
		private PenInfo pen1, pen2;
		private int transparency;
		private PlotStyle plotStyle;

		public FillPlotInfo(FillPlot plot)
			: base(plot)
		{
			this.plot = plot;
			// AltPen is read, so a plot without its own alternate pen yields a copy of its main
			// pen here.
			Pen1 = plot.Pen.Clone();
			Pen2 = plot.AltPen.Clone();
			Transparency = plot.Transparency;
			this.PlotStyle = plot.PlotStyle;
		}

		public override object Clone()
		{
			// MemberwiseClone shares the plot reference, so only the pens need cloning to keep the
			// copy's colour edits separate.
			FillPlotInfo clone = (FillPlotInfo)this.MemberwiseClone();
			clone.pen1 = this.pen1.Clone();
			clone.pen2 = this.pen2.Clone();
			return clone;
		}

		public override string InfoTypePlural
		{
			get { return "fills"; }
		}

		public override PlotProps CreatePropertyEditor()
		{
			return new FillPlotProps() { FillPlotInfo = this };
		}

		public override Plot Plot { get { return plot; } }

		public PlotStyle PlotStyle
		{
			get { return plotStyle; }
			set { plotStyle = value; }
		}

		public PenInfo Pen1
		{
			get { return pen1; }
			set { pen1 = value; }
		}

		public PenInfo Pen2
		{
			get { return pen2; }
			set { pen2 = value; }
		}

		public int Transparency
		{
			get { return transparency; }
			set { transparency = value; }
		}

		public override void Apply()
		{
			// Style goes through FillPlot.PlotStyle first, so an unsupported value hides the plot;
			// pens and transparency are then assigned before the base class applies its part.
			plot.PlotStyle = this.PlotStyle;
			plot.Pen = this.Pen1;
			plot.AltPen = this.Pen2;
			plot.Transparency = this.Transparency;
			base.Apply();
		}

		public override void DrawListItem(CheckedListBoxEx.CheckedDrawItemEventArgs e, Rectangle bounds, bool selected)
		{
			base.DrawListItem(e, bounds, selected);
			// Icons centre on the item bounds: two offset 5-pixel squares for stepped, four pairs
			// of vertical lines of growing height for normal, three bars each way for vertical
			// bars.
			int left = bounds.X + bounds.Width / 2, top = bounds.Y + bounds.Height / 2;
			using (Pen p = pen1.CreatePen())
			using (Pen p2 = pen2.CreatePen())
			{
				switch (plotStyle)
				{
					case PlotStyle.FillStep:
						using (Brush b = new SolidBrush(this.pen1.Color))
						using (Brush b2 = new SolidBrush(this.pen2.Color))
						{
							e.Graphics.FillRectangle(b, left - 5, top - 5, 5, 5);
							e.Graphics.FillRectangle(b2, left, top, 5, 5);
						}
						break;
					case PlotStyle.FillLine:
						for (int i = 1; i < 5; ++i)
						{
							e.Graphics.DrawLine(p2, left + i, top - i, left + i, top + i);
							e.Graphics.DrawLine(p, left - i + 1, top - i, left - i + 1, top + i);
						}
						break;
					case PlotStyle.FillBars:
						for (int i = 0; i < 3; ++i)
						{
							e.Graphics.DrawLine(p, left - i * 2 - 1, top + 1, left - i * 2 - 1, top - 3 - i);
							e.Graphics.DrawLine(p2, left + i * 2 + 1, top - 1, left + i * 2 + 1, top + 3 + i);
						}
						break;
				}
			}
			e.DrawFocusRectangle();
		}

		protected override void WriteNodes(XmlWriter writer)
		{
			pen1.Serialize(writer);
			pen2.Serialize(writer);
		}

		protected override void WriteAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("type", this.plotStyle.ToString());
			writer.WriteAttributeString("transparency", XmlConvert.ToString(this.transparency));
			base.WriteAttributes(writer);
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch (name)
			{
				case "type":
					// The style is stored by enum name; Enum.Parse throws for a name it does not
					// know.
					plotStyle = (PlotStyle)Enum.Parse(typeof(PlotStyle), value);
					break;
				case "transparency":
					transparency = XmlConvert.ToInt32(value);
					break;
				default:
					base.ReadAttribute(name, value);
					break;
			}
		}

		protected override void ReadNodes(XmlReader reader)
		{
			XmlHelper helper = new XmlHelper(reader);
			int count = 0;
			// The first Pen element becomes pen1 and the second pen2, after which reading stops;
			// other elements are skipped, and with one Pen element pen2 keeps its earlier value.
			while (helper.ReadThisLevel(true))
			{
				if (reader.Name == "Pen")
				{
					PenInfo info = PenInfo.Deserialize(reader);

					if (count == 0)
						this.pen1 = info;
					else
					{
						this.pen2 = info;
						break;
					}

					count++;
				}
			}
		}
	}
}
