/*
 * Draws each OHLC row as a closed path: high, then open on the left edge and close on the right
 * edge, then low, and back to high. The path is filled in a translucent version of the row colour
 * and outlined with the pen. Only the point order changes with the bar's direction. HitTestIndex
 * rebuilds the same path and tests containment.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class PretzelStyle : ColoredStyle, ISerializable
	{
		public PretzelStyle(): base(){}

		protected PretzelStyle(SerializationInfo info, StreamingContext context): base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(PretzelStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(PretzelStyle));
		}

		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics	g = di.Graphics;
			if	(Preferences.AntiAlias)
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
			}

			IList data = _dataSet.Data;
			IntervalDataRow row = null;
			IntervalDataRow prevRow = null;
		
			if (data.Count == 0)
			{
				return;
			}

			// The row before the range seeds prevRow, so the first visible bar's colour can
			// compare against it.
			if	(_start > 0)
			{
				prevRow = (IntervalDataRow) data[_start - 1];
			}

			int yOpen, yHigh, yLow, yClose, midX, leftX, rightX;
			// Bars take 80% of the smallest interval width.
			int halfWidth = (int) (0.4f * TimeAxis.GetMinIntervalWidth());
			
			Pen penDraw = di.CreatePen(Pen);
			try
			{
				ResetPrevColor();
				penDraw.StartCap = LineCap.Square;
				penDraw.EndCap = LineCap.Square;

				Point[] p = new Point[5];

				for (int i = _start; i < _end; i++)
				{
					row = (IntervalDataRow) data[i];

					// Rows with a null close are skipped and leave prevRow unchanged.
					if (row[IntervalCol.Close] != null)
					{
						midX = TimeAxis.TransformTime(row.Time, Period);
						leftX = midX - halfWidth;
						rightX = midX + halfWidth;
						yOpen = ValueAxis.TransformValue(row.Open);
						yHigh = ValueAxis.TransformValue(row.High);
						yLow = ValueAxis.TransformValue(row.Low);
						yClose = ValueAxis.TransformValue(row.Close);

						// A bar narrower than 2 pixels is forced to span 2 pixels centred on its
						// right edge. For example, halfWidth 0 gives midX-1..midX+1.
						if	(rightX - leftX < 2)
						{
							midX = rightX;
							leftX = midX - 1;
							rightX = midX + 1;
						}

						penDraw.Color = di.GetColor(GetColor(i, row, prevRow, _dataSet));

						// When open and close lie between high and low, the open-to-close edge
						// crosses the vertical low-to-high edge, giving two triangles that meet on
						// midX.
						if (row.Open > row.Close)
						{
							p[0].X = midX; p[0].Y = yHigh;
							p[1].X = leftX; p[1].Y = yOpen;
							p[2].X = rightX; p[2].Y = yClose;
							p[3].X = midX; p[3].Y = yLow;
							p[4].X = midX; p[4].Y = yHigh;
						}
						else
						{
							p[0].X = midX; p[0].Y = yHigh;
							p[1].X = rightX; p[1].Y = yClose;
							p[2].X = leftX; p[2].Y = yOpen;
							p[3].X = midX; p[3].Y = yLow;
							p[4].X = midX; p[4].Y = yHigh;
						}

						using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
						{
							// Alpha 64 of 255 fills at about a quarter opacity. Alternate fill
							// shades both triangles.
							using( Brush b = new SolidBrush(Color.FromArgb(64, penDraw.Color)))
							{
								path.AddLines(p);
								g.FillPath(b, path);
								g.DrawPath(penDraw, path);
							}
						}

						prevRow = row;
					}
				}
			}
			finally
			{
				if	(penDraw != null) penDraw.Dispose();
			}
			// Restores default smoothing on the shared Graphics object.
			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Returns the first row in range whose bar x span holds the point and whose path contains
		/// it, or -1. The hit radius is not used.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			IList data = _dataSet.Data;
			IntervalDataRow row;
			int yOpen, yHigh, yLow, yClose, midX, leftX, rightX;
			Point[] p = new Point[5];
			int halfWidth = (int) (0.4f * TimeAxis.GetMinIntervalWidth());
			
			for (int i = _start; i < _end; i++)
			{
				row = (IntervalDataRow) data[i];

				if (row[IntervalCol.Close] != null)
				{
					midX = TimeAxis.TransformTime(row.Time, Period);
					leftX = midX - halfWidth;
					rightX = midX + halfWidth;
					yOpen = ValueAxis.TransformValue(row.Open);
					yHigh = ValueAxis.TransformValue(row.High);
					yLow = ValueAxis.TransformValue(row.Low);
					yClose = ValueAxis.TransformValue(row.Close);

					// The x-span check skips building a path for bars the point cannot be in.
					if (testPoint.X >= leftX && testPoint.X <= rightX)
					{
						if (row.Open > row.Close)
						{
							p[0].X = midX; p[0].Y = yHigh;
							p[1].X = leftX; p[1].Y = yOpen;
							p[2].X = rightX; p[2].Y = yClose;
							p[3].X = midX; p[3].Y = yLow;
							p[4].X = midX; p[4].Y = yHigh;
						}
						else
						{
							p[0].X = midX; p[0].Y = yHigh;
							p[1].X = rightX; p[1].Y = yClose;
							p[2].X = leftX; p[2].Y = yOpen;
							p[3].X = midX; p[3].Y = yLow;
							p[4].X = midX; p[4].Y = yHigh;
						}

						using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
						{
							path.AddLines(p);
							if (path.IsVisible(testPoint))
							{
								return i;
							}
						}
					}
				}
			}
			return -1;
		}
	}
}
