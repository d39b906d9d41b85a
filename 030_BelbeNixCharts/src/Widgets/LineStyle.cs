/*
 * Draws one data column of _dataSet as a polyline through its plottable values, in solid, dotted,
 * dashed or long-dashed style, or with an arrow head on the last segment. HitTestIndex tests the
 * same segments. Both methods apply percent mode, skip null and non-double values, and use
 * JoinAcrossNulls to decide whether a null breaks the line. A change to one should therefore be
 * matched in the other, or clicks will stop lining up with the drawing. Line_Style is backed by
 * the base Style, and _lineStyle mirrors it for the deserializing constructor.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

#endregion

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class LineStyle : ColoredStyle, ISerializable
	{
		#region Properties

		/// <summary>
		/// The deserializing constructor reads this back from the entry named "_lineStyle".
		/// </summary>
		private PlotStyle _lineStyle = PlotStyle.SolidLine;

		/// <summary>
		/// GDI+ measures dash patterns in multiples of the pen width: 3 on and 3 off, or 6 on and 6
		/// off.
		/// </summary>
		protected static readonly float[] DashArray = new float[] { 3f, 3f };
		protected static readonly float[] LongDashArray = new float[] { 6f, 6f };

		public LineStyle()
			: base()
		{
		}

		#endregion

		#region Serializable routines

		protected LineStyle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(LineStyle));

			// A missing entry makes GetValue throw, and that exception is swallowed. In that case,
			// or when the stored value is not a PlotStyle, the style from the base constructor
			// stays.
			try
			{
				object value = info.GetValue("_lineStyle", typeof(object));
				if (typeof(PlotStyle).IsInstanceOfType(value))
					Line_Style = (PlotStyle)value;
			}
			catch 
			{
			}
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			Serialization.Serialize(this, info, context, typeof(LineStyle));
		}

		#endregion

		#region Paint
		
		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics g = di.Graphics;
			if (Preferences.AntiAlias)
				g.SmoothingMode = SmoothingMode.AntiAlias;

			DataRow prev = null;
			DataRow last = null;
			int currX, currY;
			DateTime currTime;
			object val;
			int prevX = 0;
			int prevY = 0;
			bool startLinePaint = false;
			// Ends of the last segment drawn, for the arrow head of LineWithArrowHead.
			Point segStart = Point.Empty, segEnd = Point.Empty;
			bool segDrawn = false;

			// Widen by one row on each side so segments crossing the visible edges are still
			// drawn; the end is clamped to the data rows, as in hit testing.
			int start = (_start == 0 ? _start : _start - 1);
			int end = (_end >= _dataSet.Count ? _dataSet.Count : _end + 1);

			// Fewer than two rows cannot make a segment.
			if (_dataSet.Count < 2)
				return;

			Pen pen = di.CreatePen(this.Pen);
			try
			{
				pen.StartCap = LineCap.Round;
				pen.EndCap = LineCap.Round;

				// Styles not listed here, LineWithArrowHead among them, keep the dash style that
				// CreatePen produced.
				switch (this.Line_Style)
				{
					case PlotStyle.SolidLine:
						pen.DashStyle = DashStyle.Solid;
						break;

					case PlotStyle.DottedLine:
						pen.DashStyle = DashStyle.Dot;
						break;

					case PlotStyle.DashLine:
						pen.DashPattern = DashArray;
						break;

					case PlotStyle.LongDashLine:
						pen.DashPattern = LongDashArray;
						break;
				}

				for (int i = start; i < end; i++)
				{
					prev = (DataRow)_dataSet.Data[i];
					currTime = prev.Time;
					val = prev[_dataCol];

					// Percent calculation
					if (Plot.isPercentMode && val is double && Plot.percentBaseLineValue > 0)
						val =100 * ((double)val - Plot.percentBaseLineValue) / Plot.percentBaseLineValue;

					// Skip ahead if we hit a null data
					if (val == null)
					{
						// When JoinAcrossNulls is false, a null clears startLinePaint and the next
						// point starts a new line. When it is true, the last point is kept and the
						// line bridges the gap. Values that are not doubles, skipped below, never
						// break the line.
						startLinePaint &= JoinAcrossNulls;
						continue;
					}

					if (!MathUtils.DoubleCompatible(val))
						continue;

					currX = TimeAxis.TransformTime(currTime, Period);
					currY = ValueAxis.TransformValue((double)val);

					// The color is chosen per point, from the current row and the last plotted
					// row, so each segment takes the color of its end point.
					pen.Color = di.GetColor(GetColor(i, prev, last, _dataSet));

					if (startLinePaint)
					{
						g.DrawLine(pen, prevX, prevY, currX, currY);
						segStart = new Point(prevX, prevY);
						segEnd = new Point(currX, currY);
						segDrawn = true;
					}

					prevX = currX;
					prevY = currY;
					startLinePaint = true;
					last = prev;
				}

				// The arrow goes only on the last segment drawn, in the color the pen last had.
				if (this.Line_Style == PlotStyle.LineWithArrowHead && segDrawn)
					DrawArrowHead(g, pen.Color, segStart, segEnd, pen.Width);
			}
			finally
			{
				if (pen != null)
					pen.Dispose();
			}

			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Fills a triangle pointing along from-&gt;to with its tip on to; a zero-length segment gets
		/// none.
		/// </summary>
		private static void DrawArrowHead(Graphics g, Color color, Point from, Point to, float penWidth)
		{
			double dx = to.X - from.X, dy = to.Y - from.Y;
			double len = Math.Sqrt(dx * dx + dy * dy);
			if (len == 0)
				return;
			dx /= len;
			dy /= len;
			// The base of the head lies size pixels back along the segment, and its corners sit
			// size/2 to each side. For example, a pen width of 1 gives size 8: a triangle 8 long
			// and 8 wide.
			double size = 6 + 2 * penWidth;
			double bx = to.X - dx * size, by = to.Y - dy * size;
			PointF[] head = new PointF[] {
				to,
				new PointF((float)(bx - dy * size / 2), (float)(by + dx * size / 2)),
				new PointF((float)(bx + dy * size / 2), (float)(by - dx * size / 2)) };
			using (Brush brush = new SolidBrush(color))
				g.FillPolygon(brush, head);
		}

		#endregion

		#region Hit testing

		/// <summary>
		/// Returns the index of the row that ends the segment hit. Times come from _timeCol rather
		/// than from the row's Time property, which Paint uses.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			int currX, currY, prevX, prevY;
			DateTime currTime;
			object val;
			
			prevX = 0;
			prevY = 0;
			bool startLineDir = false;
			
			int start = (_start < 1 ? 0 : _start - 1);
			int end = (_end >= _dataSet.Count ? _dataSet.Count : _end + 1);
			
			if (_dataSet.Count < 2)
				return -1;

			for (int i = start; i < end; i++)
			{
				currTime = (DateTime)_dataSet[i, _timeCol];
				val = _dataSet[i, _dataCol];

				// Percent calculation
				if (Plot.isPercentMode && val is double && Plot.percentBaseLineValue > 0)
					val =100 * ((double)val - Plot.percentBaseLineValue) / Plot.percentBaseLineValue;

				// Skip ahead if we hit a null data
				if (val == null)
				{
					startLineDir &= JoinAcrossNulls;
					continue;
				}

				if (!MathUtils.DoubleCompatible(val))
					continue;

				currX = TimeAxis.TransformTime(currTime, Period);
				currY = ValueAxis.TransformValue((double)val);

				if (startLineDir && Geometry.PointNearLine(currX, currY, prevX, prevY, testPoint.X, testPoint.Y, hitRadius, false, false))
					return i;

				prevX = currX;
				prevY = currY;
				startLineDir = true;
			}

			return -1;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The getter reads only the base Style, while the setter writes both the base Style and
		/// _lineStyle.
		/// </summary>
		public PlotStyle Line_Style
		{
			get
			{
				return this.Style;
			}
			set
			{
				this.Style = value;
				_lineStyle = value;
			}
		}

		#endregion
	}
}
