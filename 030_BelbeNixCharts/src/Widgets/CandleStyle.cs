/*
 * Draws interval rows as candlesticks: a wick from high to low and a box from open to close. The
 * box is hollow for rising candles unless FillAllCandles is set. Candle width comes from one of
 * three modes. In CandleVolume, a candle spans from its row's time to the next row's time on a
 * time axis built from cumulative volume by BuildNonLinearOffsets. In overlay mode, width follows
 * the next shorter-period data set in the pane. Otherwise width is a fixed share of the minimum
 * interval. HitTestIndex repeats the same geometry to find the row under a point.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Charts.Data;

#endregion

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class CandleStyle : ColoredStyle, ISerializable
	{
		#region Public Properties
		// Transparency properties
		private int _transparentOpacity;
		/// <summary>
		/// Alpha value used for candle fills when the plot is overlaid on others.
		/// </summary>
		public int TransparentOpacity
		{
			get { return _transparentOpacity; }
			set { _transparentOpacity = value; }
		}
		#endregion

		#region Construction
		public CandleStyle()
		{
		}
		
		protected CandleStyle (SerializationInfo info, StreamingContext context) 
			: base (info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(CandleStyle));
		}	

		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData (
			SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(CandleStyle));
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// Remembers whether the previous paint was an overlay, so opacity 71 is applied only when
		/// overlay mode is first entered and a later user setting survives repaints.
		/// </summary>
		private bool	_oldOverlaySetting;
		private Color	_colorBorder;
		/// <summary>
		/// When true, outlines use ColorBorder instead of the candle's computed color.
		/// </summary>
		private bool	_candleBorder;
		private bool	_fillAllCandles;
		public bool CandleBorder
		{
			get
			{
				return _candleBorder;
			}
			set
			{
				_candleBorder = value;
			}
		}

		public Color ColorBorder
		{
			get
			{
				return _colorBorder;
			}
			set
			{
				_colorBorder = value;
			}
		}

		public bool FillAllCandles
		{
			get
			{
				return _fillAllCandles;
			}
			set
			{
				_fillAllCandles = value;
			}
		}
		#endregion
	
		#region Public Methods
		
		public override void Paint (DrawInfo di)
		{
			CheckState ();

			Graphics g = di.Graphics;

			g.SmoothingMode = SmoothingMode.None;

			bool volume = (Style == PlotStyle.CandleVolume);
			
			IList ldata = _dataSet.Data;
			IntervalDataRow lclose;
			IntervalDataRow prev = null;
			IntervalDataRow prevForColor = null;
			
			if (ldata.Count == 0)
			{
				return;
			}

			int top;
			int bottom;
			int body;
			int open;
			int low;
			int high;
			int close;
			int left;
			int right;

			// Check for multidata overlay setting.
			bool overlay = ((ChartPane)Pane).OverlayPlot(Plot);
			// Set default opacity one time for transparency
			if (!_oldOverlaySetting && overlay)
				TransparentOpacity = 71;
			_oldOverlaySetting = overlay;

			// Get multidata values if overlay.
			ArrayList intervalDataSets = ((ChartPane)Pane).GetSortedDataSet();
			IntervalDataSet minimumPeriodDataSet = ((ChartPane)Pane).FindMinimumDataSet();

			// Overlay mode starts one row before the window when possible.
			int l = overlay && _start > 0 ? _start - 1 : _start;

			int volX = 0;
			// In volume mode volX holds the left x of the current candle and prev holds the
			// current row; at the end of the data the axis end is used.
			if (volume)
			{
				if (l == ldata.Count)
				{
					volX = TimeAxis.PhysicalNonLinEnd();
				}
				else
				{
					prev = (IntervalDataRow)ldata[l];	
					volX = TimeAxis.TransformTime (prev.Time, Period);
				}
			}

			// The row before the window gives the first candle a predecessor for color comparison.
			if (l > 0)
			{
				prevForColor = (IntervalDataRow)ldata[l - 1];
			}

			// Example: a minimum interval of 20 px gives 7 px on each side of the body line, a 14
			// px candle.
			int maxHalfCandleWidth = (int)(0.35f * TimeAxis.GetMinIntervalWidth ());

			SolidBrush	brush	= (SolidBrush)di.CreateBrush(this.Pen.Color);
			Pen	pen		= di.CreatePen (this.Pen);
			try
			{
				ResetPrevColor ();
				if (ColorBorder != Color.Empty)
					pen.Color = di.GetColor(ColorBorder);
				pen.StartCap = LineCap.Square;
				pen.EndCap = LineCap.Square;

				for (int i = l; i < _end; i++)
				{
					if (volume)
					{
						// prev was advanced to row i on the previous iteration, so in volume mode
						// lclose is still row i.
						lclose = prev;
					}
					else
					{
						lclose = (IntervalDataRow)ldata[i];
					}
						
					if (lclose[IntervalCol.Close] != null)
					{
						if (volume)
						{
							int oldVol = volX;
							
							if (i + 1 == ldata.Count)			
							{
								volX = TimeAxis.PhysicalNonLinEnd();
							}
							else
							{
								prev = (IntervalDataRow)ldata[i + 1];
								volX = TimeAxis.TransformTime(prev.Time, Period);
							}
							
							// Example: oldVol 100 and volX 130 give left 101, right 129, body 115.
							// With volX 102 the span is empty, so it widens to 100..102 around
							// body 101.
							left = oldVol + 1;
							right = volX - 1;
							body = (right + left) / 2;

							if (right - left < 2)
							{
								left = body - 1;
								right = body + 1;
							}
						}
						else if (overlay)
						{
							left = this.TimeAxis.TransformTime(lclose.Time, Period);
							
							// Scans the sorted data sets that have a shorter period than this one.
							// The first that has a row at or before this row's time gives the
							// right edge; if none does, the row's own EndTime is used.
							int	lastTime  = -1;
							IntervalDataSet lastIds = null;
							for (int j = 0; j < intervalDataSets.Count; j++)
							{
								lastIds = (IntervalDataSet)intervalDataSets[j];

								if ((int)lastIds.Period >= (int)Period)
								{
									break;
								}

								lastTime = lastIds.FindLastTime (lclose.Time, Period);

								if (lastTime >= 0)
								{
									break;
								}
							}

							if (lastTime == -1)
							{
								PeriodInfo.RoundDown(lclose.Time.AddSeconds((int)Period), minimumPeriodDataSet.Period);
								right = this.TimeAxis.TransformTime(lclose.EndTime, Period);
							}
							else
							{
								IntervalDataRow row = lastIds.Data[lastTime] as IntervalDataRow;
								right = this.TimeAxis.TransformTime(row.Time, lastIds.Period);
							}
							body = (left + right) / 2;
						}
						else
						{
							body = TimeAxis.TransformTime(lclose.Time, Period);
							left = body - maxHalfCandleWidth;
							right = body + maxHalfCandleWidth;
						}

						int deltaX = right - left;

						// Too-narrow candles become 2 px wide, ending at right.
						if (deltaX < 2)
						{
							deltaX = 2;
							body = right;
							left = right - 1;
						}

						// Check for percent mode
						if (this.Plot.isPercentMode)
						{
							open = this.ValueAxis.TransformValue(100*(lclose.Open-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
							high = this.ValueAxis.TransformValue(100*(lclose.High-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
							low = this.ValueAxis.TransformValue(100*(lclose.Low-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
							close = this.ValueAxis.TransformValue(100*(lclose.Close-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
						}
						else
						{
							open = this.ValueAxis.TransformValue(lclose.Open);
							high = this.ValueAxis.TransformValue(lclose.High);
							low = this.ValueAxis.TransformValue(lclose.Low);
							close = this.ValueAxis.TransformValue(lclose.Close);
						}
						
						// Min and max give the box's upper and lower pixels whichever of open and
						// close is higher.
						top = Math.Min (open, close);
						bottom = Math.Max (open, close);

						Color color = di.GetColor(GetColor(i, lclose, prevForColor, _dataSet));

						pen.Color = (CandleBorder == true) ? ColorBorder : color;
						
						// Rising candles are filled with the pane background, so they look hollow,
						// unless FillAllCandles is set; overlays apply TransparentOpacity as
						// alpha.
						if(overlay)
						    brush.Color = Color.FromArgb(TransparentOpacity, lclose.Close > lclose.Open && !FillAllCandles ? this.Pane.BackColor : color);
						else
                            brush.Color = lclose.Close > lclose.Open && !FillAllCandles ? this.Pane.BackColor : color;
                        
						// Wicks are drawn only beyond the box ends: for a rising candle the upper
						// wick starts at close and the lower at open.
						if (lclose.Close > lclose.Open)
						{
							if (lclose.High > lclose.Close)
							{
								g.DrawLine (pen, body, high, body, close);
							}
							if (lclose.Low < lclose.Open)
							{
								g.DrawLine (pen, body, open, body, low);
							}			
						}
						else
						{
							if (lclose.High > lclose.Open)
							{
								g.DrawLine (pen, body, high, body, open);
							}
							if (lclose.Low < lclose.Close)
							{
								g.DrawLine (pen, body, close, body, low);
							}			
						}

						g.FillRectangle (brush, left, top, deltaX, bottom - top);
						// A flat body with open equal to close is outlined as a line, since
						// DrawRectangle with zero height draws nothing useful.
						if (deltaX == 0 || bottom == top)
						{
							g.DrawLine(pen, left, top, left + deltaX, bottom);
						}
						else
						{
							g.DrawRectangle (pen, left, top, deltaX, bottom - top);
						}
						
						// Only drawn rows become the color predecessor; rows with a null close are
						// skipped.
						prevForColor = lclose;
					}
				}
			}
			finally
			{
				if (pen != null) { pen.Dispose(); }
				if (brush != null) { brush.Dispose(); }
			}
		}
		
		public override int HitTestIndex (Point testPoint, int hitRadius)
		{
			CheckState ();

			bool volume = (Style == PlotStyle.CandleVolume);
				
			IList ldata = _dataSet.Data;
			IntervalDataRow lclose;
			IntervalDataRow prevForColor = null;

			if (ldata.Count == 0)
			{
				return -1;
			}

			int top;
			int bottom;
			int body;
			int open;
			int low;
			int high;
			int close;
			int left;
			int right;

			// Check for multidata overlay setting.
			bool overlay = ((ChartPane)Pane).OverlayPlot(Plot);
			// Get multidata values if overlay.
			ArrayList intervalDataSets = ((ChartPane)Pane).GetSortedDataSet();
			IntervalDataSet minimumPeriodDataSet = ((ChartPane)Pane).FindMinimumDataSet();

			int l = overlay && _start > 0 ? _start - 1 : _start;

			int volX = 0;
			if (volume)
			{
				if (l == ldata.Count)
				{
					volX = TimeAxis.PhysicalNonLinEnd();
				}
				else
				{
					prevForColor = (IntervalDataRow)ldata[l];	
					volX = TimeAxis.TransformTime (prevForColor.Time, Period);
				}
			}

			int maxHalfCandleWidth = (int)(0.35f * TimeAxis.GetMinIntervalWidth ());
			
			// The end is clamped locally here, leaving _end untouched.
			int end = _end;
			if (end > ldata.Count)
			{
				end = ldata.Count;
			}
			
			// A window starting past the data falls back to the last row.
			if (_start > ldata.Count)
			{
				l = ldata.Count - 1;
			}
			
			for (int i = l; i < end; i++)
			{
				if (volume)
				{
					// In hit testing prevForColor plays the role that prev plays in Paint.
					lclose = prevForColor;
				}
				else
				{
					lclose = (IntervalDataRow)ldata[i];
				}
						
				if (lclose[IntervalCol.Close] != null)
				{
					if (volume)
					{
						int oldVol = volX;
							
						if (i + 1 == ldata.Count)			
						{
							volX = TimeAxis.PhysicalNonLinEnd();
						}
						else
						{
							prevForColor = (IntervalDataRow)ldata[i + 1];
							volX = TimeAxis.TransformTime(prevForColor.Time, Period);
						}
							
						left = oldVol + 1;
						right = volX - 1;
						body = (right + left) / 2;

						if (right - left < 2)
						{
							left = body - 1;
							right = body + 1;
						}
					}
					else if (overlay)
					{
						left = this.TimeAxis.TransformTime(lclose.Time, Period);

						int	lastTime  = -1;
						IntervalDataSet lastIds = null;
						for (int j = 0; j < intervalDataSets.Count; j++)
						{
							lastIds = (IntervalDataSet)intervalDataSets[j];

							if ((int)lastIds.Period >= (int)Period)
							{
								break;
							}

							lastTime = lastIds.FindLastTime (lclose.Time, Period);

							if (lastTime >= 0)
							{
								break;
							}
						}

						if (lastTime == -1)
						{
							PeriodInfo.RoundDown(lclose.Time.AddSeconds((int)Period), minimumPeriodDataSet.Period);
							right = this.TimeAxis.TransformTime(lclose.EndTime, Period);
						}
						else
						{
							IntervalDataRow row = lastIds.Data[lastTime] as IntervalDataRow;
							right = this.TimeAxis.TransformTime(row.Time, lastIds.Period);
						}
						body = (left + right) / 2;
					}
					else
					{
						body = TimeAxis.TransformTime(lclose.Time, Period);
						left = body - maxHalfCandleWidth;
						right = body + maxHalfCandleWidth;
					}

					// Check for percent mode
					if (this.Plot.isPercentMode)
					{
						open = this.ValueAxis.TransformValue(100*(lclose.Open-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
						high = this.ValueAxis.TransformValue(100*(lclose.High-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
						low = this.ValueAxis.TransformValue(100*(lclose.Low-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
						close = this.ValueAxis.TransformValue(100*(lclose.Close-this.Plot.percentBaseLineValue)/this.Plot.percentBaseLineValue);
					}
					else
					{
						open = this.ValueAxis.TransformValue(lclose.Open);
						high = this.ValueAxis.TransformValue(lclose.High);
						low = this.ValueAxis.TransformValue(lclose.Low);
						close = this.ValueAxis.TransformValue(lclose.Close);
					}
						
					top = Math.Min (open, close);
					bottom = Math.Max (open, close);

					int deltaX = right - left;

					if (deltaX < 2)
					{
						body = right;
						left = right - 1;
					}
						
					// The wick line from high to low through the body is tested first.
					if (Geometry.PointNearVLine(body, high, low, testPoint, hitRadius) == true)
					{	
						return i;
					}
					
					if (!overlay)
					{
						// Without overlay, anywhere inside the box expanded by hitRadius counts.
						// Overlaid candles match only near the four edges of the box, so candles
						// underneath stay reachable.
						if (testPoint.X >= left - hitRadius && 
							testPoint.X <= right + hitRadius &&
							testPoint.Y >= top - hitRadius && 
							testPoint.Y <= bottom + hitRadius)
						{
							return i;
						}	
					}
					else
					{
						if (Geometry.PointNearVLine(left, open, close, testPoint, hitRadius) == true ||
							Geometry.PointNearVLine(right, open, close, testPoint, hitRadius) == true ||
							Geometry.PointNearHLine(left, right, close, testPoint, hitRadius) == true ||
							Geometry.PointNearHLine(left, right, open, testPoint, hitRadius) == true)
						{	
							return i;
						}
					}

				}
			}
			return -1;
		}
		
		/// <summary>
		/// Candle uses uniform spacing. CandleVolume adds one cumulative volume offset per row time
		/// and sets stdTickWidth to the average volume of rows with nonzero volume. Example:
		/// volumes 10, 0, 30 give offsets 10, 10, 40 and a width of 40/2 = 20.
		/// </summary>
		public override void BuildNonLinearOffsets (IList dates, IList offsets, ref double stdTickWidth)
		{
			CheckState ();
			
			if (Style == PlotStyle.Candle)
			{
				stdTickWidth = 1.0;
				return;
			}
			
			double	sum = 0.0;
			int		nonZero = 0;
			
			foreach (IntervalDataRow row in _intDataSet.Data)
			{
				sum += row.Volume;

				dates.Add(row.Time);
				offsets.Add(sum);

				if (row.Volume > 0.0)
				{
					nonZero++;
				}
			}
			
			stdTickWidth = (nonZero == 0)?1.0:Convert.ToDouble(sum)/nonZero;
		}

		public override NonLinGap GapMode
		{
			get
			{
				CheckStyle ();

				if (Style != PlotStyle.CandleVolume)
				{
					return NonLinGap.Left;
				}
				
				return NonLinGap.Right;
			}
		}
		
		public override int DefaultPointToShow
		{
			get
			{
				CheckStyle ();

				if (Style != PlotStyle.CandleVolume)
				{
					return base.DefaultPointToShow;
				}
				
				// Volume candles default to 40 visible points.
				return 40;
			}
		}
		#endregion
	}
}
