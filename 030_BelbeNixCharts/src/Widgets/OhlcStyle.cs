/*
 * Draws an open-high-low-close bar for each visible row, _start through _end-1, of _dataSet. Each
 * bar has a vertical stroke from high to low, a tick to the right at the close, and a tick to the
 * left at the open unless Style is HLC. HitTestIndex rebuilds the same geometry and returns the
 * row whose stroke or tick lies within hitRadius. Rows with a null close are skipped by both
 * methods.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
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
	public class OhlcStyle : ColoredStyle, ISerializable
	{
		public OhlcStyle()
		{
		}

		#region Serializable routines

		protected OhlcStyle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(OhlcStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			Serialization.Serialize(this, info, context, typeof(OhlcStyle));
		}

		#endregion

		#region Paint
  
		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.None;

			// HLC leaves out the open tick in both drawing and hit testing.
			bool showLeftTick = (Style != PlotStyle.HLC);

			IList ticks = _dataSet.Data;

			IntervalDataRow prev = null;
			IntervalDataRow last = null;

			if (ticks.Count == 0)
				return;
			// GetColor gets the row just before the view as the previous row for the first visible
			// bar.
			if (_start > 0)
				last = (IntervalDataRow)ticks[_start - 1];

			int y, y1, y2, y3, ticksX, ticksX1, ticksX2;
			bool useFullWidth = false;

			// Each tick reaches 35% of the minimum interval width, truncated: a 20 px interval
			// gives 7 px on each side.
			int width = (int)(0.35f * TimeAxis.GetMinIntervalWidth());

			Pen pen = di.CreatePen(this.Pen);
			try
			{
				ResetPrevColor();

				pen.StartCap = LineCap.Square;
				pen.EndCap = LineCap.Square;

				for (int i = _start; i < _end; i++)
				{
					prev = (IntervalDataRow)ticks[i];

					// Skip ahead if this is a null data entry
					if (prev[IntervalCol.Close] == null)
						continue;

					if (useFullWidth)
					{
						ticksX = TimeAxis.TransformTime(prev.Time, _period);
						ticksX1 = TimeAxis.TransformTime(prev.EndTime, _period);
						ticksX2 = (ticksX + ticksX1) / 2;
					}
					else
					{
						ticksX2 = TimeAxis.TransformTime(prev.Time, _period);
						ticksX = ticksX2 - width;
						ticksX1 = ticksX2 + width;
					}

					// Each price is plotted as its percent change from Plot.percentBaseLineValue.
					if (Plot.isPercentMode)
					{
						y = ValueAxis.TransformValue(100 * (prev.Open - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
						y1 = ValueAxis.TransformValue(100 * (prev.High - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
						y2 = ValueAxis.TransformValue(100 * (prev.Low - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
						y3 = ValueAxis.TransformValue(100 * (prev.Close - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
					}
					else
					{
						y = ValueAxis.TransformValue(prev.Open);
						y1 = ValueAxis.TransformValue(prev.High);
						y2 = ValueAxis.TransformValue(prev.Low);
						y3 = ValueAxis.TransformValue(prev.Close);
					}

					// A minimum interval under 3 px gives a width of 0. The ticks are then widened
					// to 1 px on each side so they stay visible.
					if ((ticksX1 - ticksX) < 2)
					{
						ticksX2 = ticksX1;
						ticksX = ticksX2 - 1;
						ticksX1 = ticksX2 + 1;
					}

					pen.Color = di.GetColor(GetColor(i, prev, last, _dataSet));
					if (showLeftTick)
						g.DrawLine(pen, ticksX, y, ticksX2, y);
					g.DrawLine(pen, ticksX2, y1, ticksX2, y2);
					g.DrawLine(pen, ticksX2, y3, ticksX1, y3);

					// last is updated only for bars that were drawn, so a row with a null close
					// never becomes the previous row for coloring.
					last = prev;
				}
			}
			finally
			{
				if (pen != null)
					pen.Dispose();
			}
		}
		
		#endregion

		#region Hit testing

		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			bool showLeftTick = (Style != PlotStyle.HLC);

			IList ticks = _dataSet.Data;
			if (ticks.Count == 0)
				return -1;
			
			IntervalDataRow prev;
			int y, y1, y2, y3, ticksX, ticksX1, ticksX2;
			bool useFullWidth = false;
			
			// This has to match Paint's width and collapse rule below, or hits will miss the drawn
			// bars.
			int width = (int)(0.35f * TimeAxis.GetMinIntervalWidth());
			
			for (int i = _start; i < _end; i++)
			{
				prev = (IntervalDataRow)ticks[i];
				
				// Skip ahead if this is a null data entry
				if (prev[IntervalCol.Close] == null)
					continue;
				
				if (useFullWidth)
				{
					ticksX = TimeAxis.TransformTime(prev.Time, _period);
					ticksX1 = TimeAxis.TransformTime(prev.EndTime, _period);
					ticksX2 = (ticksX + ticksX1) / 2;
				}
				else
				{
					ticksX2 = TimeAxis.TransformTime(prev.Time, _period);
					ticksX = ticksX2 - width;
					ticksX1 = ticksX2 + width;
				}

				if (Plot.isPercentMode)
				{
					y = ValueAxis.TransformValue(100 * (prev.Open - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
					y1 = ValueAxis.TransformValue(100 * (prev.High - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
					y2 = ValueAxis.TransformValue(100 * (prev.Low - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
					y3 = ValueAxis.TransformValue(100 * (prev.Close - Plot.percentBaseLineValue) / Plot.percentBaseLineValue);
				}
				else
				{
					y = ValueAxis.TransformValue(prev.Open);
					y1 = ValueAxis.TransformValue(prev.High);
					y2 = ValueAxis.TransformValue(prev.Low);
					y3 = ValueAxis.TransformValue(prev.Close);
				}

				if ((ticksX1 - ticksX) < 2)
				{
					ticksX2 = ticksX1;
					ticksX = ticksX2 - 1;
					ticksX1 = ticksX2 + 1;
				}

				// Tests the high-low stroke, then the close tick, then the open tick, and returns
				// at the first hit.
				if (Geometry.PointNearVLine(ticksX2, y1, y2, testPoint, hitRadius))
					return i;

				if (Geometry.PointNearHLine(ticksX2, ticksX1, y3, testPoint, hitRadius))
					return i;

				if (showLeftTick && Geometry.PointNearHLine(ticksX, ticksX2, y, testPoint, hitRadius))
					return i;
			}

			return -1;
		}

		#endregion
	}
}
