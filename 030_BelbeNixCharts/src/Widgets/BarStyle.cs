/*
 * Draws a plot as vertical line segments running from a baseline to each data value, and finds the
 * segment nearest a point. Paint and HitTestIndex both start with CheckState, which loads the
 * axes, data set, columns and visible index window _start.._end from the parent plot. Both then
 * work out the same baseline. For grounded bars it is the pane edge picked by axis inversion;
 * otherwise it is the pixel of value zero, clamped into the pane. Paint skips null values, and it
 * also skips zero values when the data set is an IntervalDataSet.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Charts.Data;

#endregion

namespace BelbeNix.Charts.Widgets
{
	// BarStyle
	// Description: Plot style for vertical bars

	[Serializable]
	public class BarStyle : ColoredStyle, ISerializable
	{
		#region Construction
		public BarStyle()
		{
		}
		
		/// <summary>
		/// Deserialization runs in class order: the base constructor restores the inherited fields
		/// first, then this call restores the fields declared on BarStyle.
		/// </summary>
		protected BarStyle (SerializationInfo info, StreamingContext context) 
			: base (info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(BarStyle));
		}	

		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData (
			SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(BarStyle));
		}
		#endregion
	
		#region Public Methods
		public override void Paint (DrawInfo di)
		{
			CheckState ();

			Graphics g = di.Graphics;

			// figure out where the zero line is
			int	zeroY;
			// Grounded bars always rise from the pane edge where the axis starts. Otherwise the
			// bar starts at zero, clamped into the pane: with Top 0, Bottom 300 and zero mapping
			// to y 350, bars start at y 300.
			if (Style == PlotStyle.GroundedBars)
			{
				if (ValueAxis.Invert)
				{
					zeroY = Pane.Top;
				}
				else
				{
					zeroY = Pane.Bottom;
				}
			}
			else
			{
				zeroY = ValueAxis.TransformValue (0.0);
				if (zeroY < Pane.Top)
				{
					zeroY = Pane.Top;
				}
				if (zeroY > Pane.Bottom)
				{
					zeroY = Pane.Bottom;
				}
			}

			DateTime		time;
			object			data;
			int				x, y;
			DataRow			row = null;
			DataRow			prevRow = null;

			if (_dataSet.Count == 0)
			{
				return;
			}

			// In interval data sets a zero value draws no bar; any other data set draws
			// zero-height bars as well.
			bool isPredefined = !(_dataSet is IntervalDataSet);

			Pen pen = di.CreatePen (Pen);

			try
			{
				pen.StartCap = LineCap.Flat;
				pen.EndCap = LineCap.Flat;

				// A negative window start draws nothing, but the pen is still disposed by the
				// finally block. The window end is clamped to the data rows.
				if (_start < 0)
				{
					return;
				}

				int end = Math.Min (_end, _dataSet.Data.Count);
				for (int i = _start; i < end; i++)
				{
					row = (DataRow)_dataSet.Data[i];
					time = row.Time;
					data = row[_dataCol];

					if (data != null)
					{
						// Unboxing requires the data column to hold doubles.
						double doubleData = (double)data;

						if (doubleData != 0 || isPredefined == true)
						{
							x = TimeAxis.TransformTime (time);
							y = ValueAxis.TransformValue (doubleData);
							// The color is chosen against the last row actually drawn, so skipped
							// null or zero rows do not take part in the comparison.
							pen.Color = di.GetColor(GetColor(i, row, prevRow, _dataSet));
							g.DrawLine (pen, x, zeroY, x, y);
							prevRow = row;
						}
					}
				}
			}
			finally
			{
				if (pen != null) { pen.Dispose(); }
			}
		}
		
		public override int HitTestIndex (Point testPoint, int hitRadius)
		{
			CheckState ();

			if (_dataSet.Count == 0)
			{
				return -1;
			}

			DateTime	time;
			object		data;
			int		x, y;
			int		zeroY;

			if (Style == PlotStyle.GroundedBars)
			{
				if (ValueAxis.Invert)
				{
					zeroY = Pane.Top;
				}
				else
				{
					zeroY = Pane.Bottom;
				}
			}
			else
			{
				zeroY = ValueAxis.TransformValue (0.0);
				if (zeroY < Pane.Top)
				{
					zeroY = Pane.Top;
				}
				if (zeroY > Pane.Bottom)
				{
					zeroY = Pane.Bottom;
				}
			}

			// Unlike Paint, this writes the clamped end back into the _end field; the next
			// CheckState reloads it from the plot.
			if (_dataSet.Count < _end)
			{
				_end = _dataSet.Count;
			}

			// Returns the first index whose bar lies within hitRadius of the point; zero values
			// are tested here even though Paint may skip them.
			for (int i = _start; i < _end; i++)
			{
				// The time is read from the plot's time column, while Paint uses row.Time.
				time = (DateTime)_dataSet[i, _timeCol];
				data = _dataSet[i, _dataCol];	

				if (data != null)
				{
					x = TimeAxis.TransformTime (time);
					y = ValueAxis.TransformValue ((double)data);

					if (Geometry.PointNearVLine(x, y, zeroY, testPoint, hitRadius))
					{
						return i;
					}
				}
			}

			return -1;
		}
		#endregion
	}
}
