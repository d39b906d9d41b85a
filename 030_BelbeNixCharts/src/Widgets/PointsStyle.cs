/*
 * Draws each row's value in one data column as a dot: a 0.1-pixel line with round caps, coloured
 * per row by GetColor. Hit testing picks the first row whose dot centre lies within the hit radius
 * plus the pen width.
 */
using System;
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
	public class PointsStyle : ColoredStyle, ISerializable
	{
		public PointsStyle(): base(){}

		protected PointsStyle(SerializationInfo info, StreamingContext context): base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(PointsStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(PointsStyle));
		}

		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics	g = di.Graphics;
			DataRow		row = null;
			DataRow		prevRow = null;
		
			// Nothing is drawn for an empty data set or an empty row range.
			if (_dataSet.Count == 0 || _start == _end)
			{
				return;
			}

			int x, y;
			DateTime time;
			object data;

			Pen penDraw = di.CreatePen(Pen);
			try
			{
				penDraw.StartCap = LineCap.Round;
				penDraw.EndCap = LineCap.Round;

				// _end is clamped to the row count, so a range past the data only draws existing
				// rows.
				int end = Math.Min(_end, _dataSet.Count);
				for (int i = _start; i < end; i++)
				{
					row = (DataRow) _dataSet.Data[i];
					time = row.Time;
					data = row[_dataCol];

					if (data != null)
					{
						x = TimeAxis.TransformTime(time, Period);
						y = ValueAxis.TransformValue((double) data);

						// prevRow is the last row that had a value, so rows with null data are
						// skipped when colours compare with the previous row.
						penDraw.Color = di.GetColor(GetColor(i, row, prevRow, _dataSet));

						g.DrawLine(penDraw, (float) x, (float) y, (float) (x + 0.1), (float) y);

						prevRow = row;
					}
				}
			}
			finally
			{
				if	(penDraw != null) penDraw.Dispose();
			}
		}

		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			// With fewer than two rows, no hit is reported.
			if (_dataSet.Count < 2)
			{
				return -1;
			}

			int x, y;
			DateTime time;
			object data;

			// The radius is widened by the pen width and squared to match DistanceSq. For example,
			// hitRadius 3 and width 2 give 25.
			int rad = hitRadius + (int) Pen.Width;
			rad *= rad;

			for (int i = _start; i < _end; i++)
			{
				time = (DateTime) _dataSet[i, _timeCol];
				data = _dataSet[i, _dataCol];

				if (data != null)
				{
					x = TimeAxis.TransformTime(time, Period);
					y = ValueAxis.TransformValue((double) data);

					if (Geometry.DistanceSq(x, y, testPoint.X, testPoint.Y) <= rad)
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
