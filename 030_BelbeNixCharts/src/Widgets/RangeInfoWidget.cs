/*
 * Marks a time range on a chart with a box that spans the highest high and lowest low of the rows
 * inside it, and can list statistics for those rows beside the box. The two user points _p0 and
 * _p1 carry only times. CheckOrder points _start and _end at the earlier and later point, and
 * CheckIndices turns those times into the row range. PrepareData recomputes the indices and
 * statistics only when Dirty is set; painting, hit testing, handle positions and tooltips each
 * call it first. OnPaint also rebuilds _hitRegion from the text it draws, and HitTest reads that
 * region.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Utils;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class RangeInfoWidget : DataAwareWidget, System.Runtime.Serialization.ISerializable, IPropertyLabels, IPropertyOpacity
	{
		/// <summary>
		/// _p0 and _p1 keep their identity as handles move: handles 0 and 1 belong to _p0, and
		/// handles 2 and 3 belong to _p1.
		/// </summary>
		protected HorzVirtualPoint _p0;
		protected HorzVirtualPoint _p1;
	
		private bool _showLabels;
		private FontInfo _font;
		
		private int _opacity;
		
		/// <summary>
		/// Cached statistics, not serialized; OnUpdateHandlePositions rebuilds them from the rows
		/// in range.
		/// </summary>
		[NonSerialized] private double _open;
		[NonSerialized] private double _high;
		[NonSerialized] private double _low;
		[NonSerialized] private double _close;

		[NonSerialized] private double _volume;	
		
		[NonSerialized] private double _n;
		[NonSerialized] private double _sum;
		[NonSerialized] private double _average;
		
		[NonSerialized] private int _ups;
		[NonSerialized] private int _downs;
		
		/// <summary>
		/// _start and _end are references to _p0 or _p1 set by CheckOrder, not separate points.
		/// They are not serialized. Methods that move a single point call CheckOrder again; moves
		/// that shift both points together do not.
		/// </summary>
		[NonSerialized] protected HorzVirtualPoint _start;
		[NonSerialized] protected HorzVirtualPoint _end;
		[NonSerialized] protected int _startIndex;
		[NonSerialized] protected int _endIndex;
		
		/// <summary>
		/// Area of the info text as last painted. HitTest uses it, and Dispose releases it.
		/// </summary>
		[NonSerialized] private Region _hitRegion;
		
		public RangeInfoWidget()
			: base()			{}
			
		public override void OnDeserialization(object sender)
		{
			// _start and _end are not serialized, so they are rebuilt from _p0 and _p1 before the
			// base class finishes deserialization.
			CheckOrder();
			base.OnDeserialization (sender);
		}	
					
		#region Serialization
		
		protected RangeInfoWidget(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(RangeInfoWidget));
		}
	
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,
			SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(RangeInfoWidget));
		}
		
		public override void Dispose()
		{
			// The region is a GDI+ object, so it is released here and the field cleared. OnPaint
			// creates a new one if painting happens again.
			if (_hitRegion != null)
			{
				_hitRegion.Dispose();
				_hitRegion = null;
			}
			
			base.Dispose ();
		}
		
		#endregion
		
		#region Cosmetics
		
		public override string Name
		{
			get { return "Range Info";			}
		}
	
		public override int Handles
		{
			// Four handles, placed at the box corners as laid out in HandleVirtualPos.
			get { return 4;						}
		}
		
		public int Opacity
		{
			get { return _opacity;				}
			set { _opacity = value;				}
		}
		
		public bool ShowLabels
		{
			get { return _showLabels;			}
			set { _showLabels = value;			}
		}
				
		public FontInfo Font
		{
			get { return _font;					}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
					
				_font = value;
			}
		}
		
		public DateTime StartTime
		{
			get { return _start.X; }
			set
			{
				// Writes to whichever point is currently the start, then reorders. Setting a start
				// later than the end therefore swaps the two roles.
				_start.X = value;
				CheckOrder();
				InvalidateCalculations();	// Need to make sure handles are re-set
			}
		}
		
		public DateTime EndTime
		{
			get { return _end.X; }
			set
			{
				_end.X = value;
				CheckOrder();
				InvalidateCalculations();	// Need to make sure handles are re-set
			}
		}
		
		#endregion
		
		#region Common/Operations
				
		public override string ToolTip(Point cursor)
		{
			// Data is brought up to date before GetInfo formats the cached statistics.
			PrepareData();
			CheckOrder();

			// Add the data to the text
			string[,] info = GetInfo();
			string rstr = "";
			
			// Starts at row 1 because row 0 holds the data set name, which the header line
			// replaces.
			for (int i=1; i<=info.GetUpperBound(0); i++)
			{
				rstr += "\r\n" + info[i, 0] + " " + info[i, 1];
			}
			
			return string.Format("Info Box\r\nStart: {0}\r\nEnd: {1}{2}", StartTime.ToString(TimeAxis.FormatString),
				EndTime.ToString(TimeAxis.FormatString), rstr);
		}		
		
		private bool HasVolume
		{
			get
			{
				// The cast is reached only after IsPrice has confirmed an interval data set,
				// because && short-circuits.
				return IsPrice && ((IntervalDataSet) DataSet).HasVolume;
			}
		}
		
		private bool IsPrice
		{
			// Price mode means an interval data set plotted on its Close column. Only then are the
			// separate open, high, low, close and volume columns read.
			get { return DataSet is IntervalDataSet && DataColumn == IntervalCol.Close; }
		}
		
		private double PriceChange
		{
			get { return _close - _open; }
		}
		
		private double PercentageChange
		{
			// Change as a percent of the first value: open 50 and close 55 give 10. With an open
			// of 0, the double division yields infinity or NaN instead of throwing.
			get { return ((_close - _open)/_open)*100; }
		}
			
		public override int PrePlaceRequired
		{
			get { return 2;	}
		}
		
		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_p0, _p1}; }
		}
		
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			// Both points are wrapped as HorzVirtualPoint, so only their times are used; they are
			// then ordered and the calculations invalidated.
			_p0 = new HorzVirtualPoint(points[0], "Start");
			_p1 = new HorzVirtualPoint(points[1], "End");
			
			CheckOrder();
			
			InvalidateCalculations();
	
			return 1;
		}
		
		public override void NudgeWidget(int deltaX, int deltaY)
		{
			// Only horizontal nudges matter, because the box height comes from the data; deltaY is
			// ignored.
			if (deltaX != 0)
			{	
				_p0.NudgeLeftRight(deltaX, TimeAxis);
				_p1.NudgeLeftRight(deltaX, TimeAxis);
				
				InvalidateCalculations();
			}
		}
		
		public override void SetAnchor()
		{
			_p0.SetAnchor();
			_p1.SetAnchor();
		}
		
		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			// Only X moves, as in NudgeWidget, with both points shifted by the same delta.
			_p0.MoveXFromAnchor(deltaX, TimeAxis);
			_p1.MoveXFromAnchor(deltaX, TimeAxis);	

			InvalidateCalculations();
			
		}
		
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Nmove x values
			
			if (handleIndex > 1)
				_p1.MoveXFromAnchor(deltaX, TimeAxis);
			else
				_p0.MoveXFromAnchor(deltaX, TimeAxis);

			// Handles 0 and 1 drag _p0, and handles 2 and 3 drag _p1. After a drag one point may
			// pass the other, so the order is rebuilt.
			CheckOrder();
			
			InvalidateCalculations();
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// The value argument is ignored and only the chosen point's time moves; nothing is
			// recalculated when the time is unchanged.
			VirtualPoint p = (handle > 1) ? _p1 : _p0;
			
			// Move time value
			if (date != p.X)
			{
				p.X = date;
				CheckOrder();
				InvalidateCalculations();
			}
		}
		
		public override Cursor HandleCursor(int handle)
		{
			// Both point pairs can be resized left and right
			return Cursors.SizeWE;
		}
		
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			PrepareData();
			
			// Index 0 or 1 takes _p0's time, and 2 or 3 takes _p1's. Even indices sit at the
			// cached high and odd ones at the low, which gives the four box corners.
			return new DatePrice((handleIndex <= 1) ? _p0.X : _p1.X,
				(handleIndex % 2 == 0) ? _high : _low);
		}
		
		protected void CheckIndices()
		{
			// The scans treat _startIndex as inclusive and _endIndex as exclusive, so the end
			// lookup uses After while the start uses AtOrAfter.
			_startIndex = DataSet.FindTime(StartTime, FindMode.AtOrAfter);
			_endIndex = DataSet.FindTime(EndTime, FindMode.After);
		}
		
		/// <summary>
		/// Prepares the data for calculation and drawing, and makes sure the widget is up to date.
		/// </summary>
		public void PrepareData()
		{
			// Recalculation happens only when Dirty. Indices come first because
			// OnUpdateHandlePositions reads them.
			if (Dirty)
			{
				CheckIndices();
				OnUpdateHandlePositions();
				Dirty = false;
			}
		}
		
		private void CheckOrder()
		{
			// Both lines test the same condition, so _start and _end always refer to different
			// points; when the times are equal, _start is _p1.
			_start = (_p0.X < _p1.X) ? _p0 : _p1;
			_end = (_p0.X < _p1.X) ? _p1 : _p0;
		}
		
		/// <summary>
		/// Updates the internal cached prices for the drawing and tooltips
		/// </summary>
		public void OnUpdateHandlePositions()
		{
			// Get high and low values
			object high = null;
			object low = null;
			object open = null;
			object close = null;
			object lastClose=null;

			// RangeInfo
			_sum = 0;
			// Sums and counts are reset on every call. The open, high, low and close fields are
			// not, and keep their old values when the range has no data.
			_volume = 0;
			
			_ups = 0;
			_downs = 0;
		
			DataSet ds = DataSet;
			int openCol = DataColumn;
			int highCol = DataColumn;
			int lowCol = DataColumn;
			int closeCol = DataColumn;
			// -1 means there is no volume column; only price mode sets one.
			int volCol = -1;
				
			// Picky-deal for interval ds, we have 4 prices.
			if (IsPrice)
			{
				openCol = IntervalCol.Open;
				highCol = IntervalCol.High;
				lowCol = IntervalCol.Low;
				closeCol = IntervalCol.Close;
				
				volCol = IntervalCol.Volume;
			}
			
			// Find the previous close price to compare
			if (_startIndex > 0)
			{
				// The close just before the range seeds lastClose, so the first bar in the range
				// can already count as up or down.
				lastClose = ds[_startIndex-1, closeCol];
			}
			
			// Find max and min
			for (int i=_startIndex; i<_endIndex; i++)
			{
				
				
				object newOpen = ds[i, openCol];
				object newHigh = ds[i, highCol];
				object newLow = ds[i, lowCol];
				object newClose=ds[i,closeCol];
				
				if (newHigh != null)
				{
					// We're looking for highest high, so "<" for this test
					if (high == null || (double) high < (double) newHigh)
						high = newHigh;
				}
				
				if (newLow != null)
				{
					// We're looking for lowest low, so ">"
					if (low == null || (double) low > (double) newLow)
						low = newLow;
				}
				
				// open keeps the first non-null open seen, while close is overwritten by each
				// non-null close and ends as the last one.
				if(open==null)
				{
					open=newOpen;
				}
				
				if(newClose!=null)
				{
					close=newClose;
				}
					
				// Range Info
				if (newClose != null)
				{
					// _sum adds every non-null close. Outside price mode, closeCol is the widget's
					// own column.
					double _close = (double) newClose;
					_sum += _close;
				}

				// Volume, if applicable
				if (volCol != -1)
				{
					object newVol = ds[i, volCol];
					
					if (newVol != null)
						_volume += (double) newVol;
				}
				
				// Ups and downs
				if (lastClose != null && newClose != null)
				{
					// Each close is compared with the previous non-null close. Previous 10, then
					// 11, 11, 9 gives one up and one down, because equal closes count as neither.
					if ((double) newClose > (double) lastClose)
						_ups++;

					if ((double) newClose < (double) lastClose)
						_downs++;
				}
				
				if (newClose != null)
					lastClose = newClose;
									
			}
			
			// Range info
			_n = _endIndex - _startIndex;
			
			// _n counts every row in the range, including rows with a null close, so the average
			// divides the sum of closes by all rows; an empty range gives 0.
			if (_n > 0)
			{
				_average = _sum/_n;
			}
			else
				_average = 0;

			// We need to have clean data for the widget, and for the axis
			// to fit itself, if auto-fit is on
			if (high != null)
			{
				// The cached values change only when at least one high was found.
				_open = (double) open;
				_high = (double) high;
				_low = (double) low;
				_close = (double) close;
			}
		}
		
		public override void CheckHandleOrder()
		{
			// No order needed
		}

		public override void PaintHandles(DrawInfo di)
		{
			base.PaintHandles (di);
			
			// Tags for both point times are drawn on the time axis alongside the handles.
			TimeAxis.DrawTag(di, _p0.X, Color);
			TimeAxis.DrawTag(di, _p1.X, Color);
		}		
		
		// Used by HitTest to check if the cursor is close to our widget
		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			PrepareData();

			// Box edges: x comes from the ordered times, and y from the cached high and low.
			int x0 = TimeAxis.TransformTime(_start.X);
			int x1 = TimeAxis.TransformTime(_end.X);
			int y0 = ValueAxis.TransformValue(_high);
			int y1 = ValueAxis.TransformValue(_low);
			
			// Left and right edges
			if (Geometry.PointNearVLine(x0, y0, y1, testPoint, hitRadius))
				return true;

			if (Geometry.PointNearVLine(x1, y0, y1, testPoint, hitRadius))
				return true;

			// Top and bottom
			if (Geometry.PointNearHLine(x0, x1, y0, testPoint, hitRadius))
				return true;
				
			if (Geometry.PointNearHLine(x0, x1, y1, testPoint, hitRadius))
				return true;
			
			// Solid body
			if (Opacity > 0 && hitRadius == Widget.DefaultHitRadius &&
				testPoint.X > Math.Min(x0, x1) && testPoint.X < Math.Max(x0, x1) &&
				testPoint.Y > Math.Min(y0, y1) && testPoint.Y < Math.Max(y0, y1))
				return true;
			
			// The actual info content is fluffy and sometimes not drawn so it would be a mistake to test
			// a hidden region behind the 'screen. Only test if we're drawing the contents.
			if (ShowLabels && _hitRegion != null)
				return _hitRegion.IsVisible(testPoint);
			
			return false;
		}

		protected override void OnPaint(DrawInfo di)
		{
			PrepareData();
			Graphics g = di.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			// Compute device points
			int x0 = TimeAxis.TransformTime(_start.X);
			int x1 = TimeAxis.TransformTime(_end.X);
			int y0 = ValueAxis.TransformValue(_high);
			int y1 = ValueAxis.TransformValue(_low);

			using (Font curFont = di.CreateFont(Font))
			{
				using (Pen curPen = di.CreatePen(Pen))
				{
					using (Brush fontBrush = new SolidBrush(curPen.Color))
					{
						// Color.FromArgb throws for an alpha outside 0 to 255, so Opacity must
						// stay in that range; 0 gives an invisible fill.
						using (Brush bgBrush = new SolidBrush(Color.FromArgb(_opacity, curPen.Color)))
						{
							// Make sure we have a hitRegion
							if (_hitRegion == null)
								_hitRegion = new Region();
								
							// The region is emptied on every paint and refilled from the text
							// drawn now, so hit testing follows the latest layout. With labels off
							// it stays empty.
							_hitRegion.MakeEmpty();
								
							// The size of this sample text sets the value column offset and the
							// line height for every row.
							SizeF tags = g.MeasureString("Down Bars: ", curFont);
							
							// Draw the Box
							Rectangle priceRect = Geometry.MakeRect(x0, y0, x1, y1);
							
							g.FillRectangle(bgBrush, priceRect);
							g.DrawRectangle(curPen, priceRect);
							
							// Info box?
							if (_showLabels)
							{
								// Lines of text
								int tagX = x1 + 10;
								// Labels start 10 pixels right of the later point's x, and values
								// start one sample width further on; lines begin at the box top.
								int valX = tagX + (int) tags.Width;
								int y = Math.Min(y0, y1);
								
								string[,] info = GetInfo();
								
								for (int i=0; i<=info.GetUpperBound(0); i++)
								{
									// Null rows are GetInfo slots left unused; they are skipped
									// without advancing y.
									if (info[i, 0] != null)
									{
										di.DrawString(info[i, 0], curFont, fontBrush, tagX, y, this.Pane.BackColor);
										di.DrawString(info[i, 1], curFont, fontBrush, valX, y, this.Pane.BackColor);
										
										// Add it to the hit region
										RectangleF tagRect = new RectangleF(new PointF(tagX, y), g.MeasureString(info[i, 0], curFont));
										RectangleF valRect = new RectangleF(new PointF(valX, y), g.MeasureString(info[i, 1], curFont));
										
										_hitRegion.Union(tagRect);	
										_hitRegion.Union(valRect);	// Might squiggle
										
										y = y + (int) tags.Height;
									}
								}
							}
						}
					}
				}
			}
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
		}
		
		private string[,] GetInfo()
		{
			// Fourteen label/value rows are allocated and filled in order through ++i. Rows left
			// over stay null, and OnPaint skips them.
			string[,] info = new string[14,2];
			string format = ValueAxis.FormatString;
			int i = 0;
			
			info[i, 0] = DataSet.Name;
			info[0, 1] = "";
			
			bool price = IsPrice;
			
			// Labels read Open and Close in price mode, and First and Last otherwise.
			info[++i, 0] = (price) ? "Open:" : "First:";
			info[i, 1] = _open.ToString(format);
			
			info[++i, 0] = "High:";
			info[i, 1] = _high.ToString(format);
			
			info[++i, 0] = "Low:";
			info[i, 1] = _low.ToString(format);
			
			info[++i, 0] = (price) ? "Close:" : "Last:";
			info[i, 1] = _close.ToString(format);
			
			// Sum appears only outside price mode and Volume only in it, so the two never both
			// take a row.
			if (!price)
			{
				info[++i, 0] = "Sum:";
				info[i, 1] = _sum.ToString(format);
			}
			
			info[++i, 0] = "Average:";
			info[i, 1] = _average.ToString(format);
			
			info[++i, 0] = "Bars:";
			info[i, 1] = _n.ToString();
			
			// Calendar days appear only when TimeAxis.Period is 86400. The count adds one to
			// TicksBetween, so points one tick apart report 2.
			if ((int) TimeAxis.Period == 86400)
			{
				info[++i, 0] = "Cal Days:";
				info[i, 1] = (TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Calendar) + 1).ToString();
			}
			
			info[++i, 0] = "Change:";
			// Change values use the fixed-point "F" format rather than the axis format, and volume
			// uses "N0".
			info[i, 1] = PriceChange.ToString("F");

			info[++i, 0] = "% Change:";
			info[i, 1] = PercentageChange.ToString("F") + "%";
			
			if (HasVolume)
			{
				info[++i, 0] = "Volume:";
				info[i, 1] = _volume.ToString("N0");
			}
			
			info[++i, 0] = "Up Bars:";
			info[i, 1] = _ups.ToString();

			info[++i, 0] = "Down Bars:";
			info[i, 1] = _downs.ToString();
			
			return info;
		}
		
		#endregion

		#region Settings
			
		public override object GetFactoryDefaultSetting(BelbeNix.BullCharts.Common.Setting setting)
		{
			// Info boxes default to snapping and to a smoothing amount of 32; other settings come
			// from the base class.
			if (setting == BelbeNix.BullCharts.Common.Setting.LineSmoothAmount)
				return 32;
			
			if (setting == BelbeNix.BullCharts.Common.Setting.AlwaysSnap)
				return true;
			
			return base.GetFactoryDefaultSetting (setting);
		}
		
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// Returns the paste position and that position plus the on-screen offset from _p0 to
			// _p1, so the copy keeps its size. _p0 at (100, 50), _p1 at (160, 80) and mouse (10,
			// 10) give (10, 10) and (70, 40).
			Point[] p = new Point[2];
			Point start = GetPosition(_p0);
			Point end	= GetPosition(_p1);
			
			int x = end.X - start.X;
			int y = end.Y - start.Y;
			
			p[0] = mouse;
			
			Point end1 = new Point(mouse.X + x, mouse.Y + y);
			p[1] = end1;
			
			return p;
		}
		
		#endregion
		
	}
}
