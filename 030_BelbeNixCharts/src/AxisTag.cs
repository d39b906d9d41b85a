/*
 * Holds one value-axis tag's colour, position, axis and fade. Built from a plot, it copies the pen
 * colour and the plot's axis, and leaves Position and Fade at zero.
 */
using System.Drawing;

namespace BelbeNix.Charts
{
	public class AxisTag
	{
		#region Public fields

		public Color Color;
		
		public double Position;

		public ValueAxis ValueAxis;

		public float Fade;

		#endregion

		#region Constructors

		public AxisTag(BelbeNix.Charts.Widgets.Plot plot)
		{
			this.Color = plot.Pen.Color;
			this.ValueAxis = plot.ValueAxis;
		}

		public AxisTag(Color color, ValueAxis valueAxis)
		{
			this.Color = color;
			this.ValueAxis = valueAxis;
		}

		#endregion
	}
}
