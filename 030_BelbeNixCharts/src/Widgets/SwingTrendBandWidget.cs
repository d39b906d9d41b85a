namespace BelbeNix.Charts.Widgets
{
	using System;
	using System.Runtime.Serialization;
	using System.Drawing;
	using System.Collections;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	using BelbeNix.Utils;
	using BelbeNix.Controls;
	using BelbeNix.BullCharts.Common;
	using BelbeNix.Data;

	#region SwingTrendBandWidget

	/// <summary>
	/// A band of support or resistance
	/// </summary>
	[Serializable]
	public sealed class SwingTrendBandWidget : Widget,
		ISerializable,
		IPropertyOpacity,
		ICloneable,
		IPropertySwingLine
	{
		private ArrayList _points;

		[NonSerialized]
		private int _lastConfirmedHandle = -1;
		[NonSerialized]
		private double _bandAnchor;
		private double _bandSize;

		private bool _usePercent;

		private int _opacity;

		[NonSerialized]
		private bool _drawingCompleted;

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public SwingTrendBandWidget()
		{
			_points = new ArrayList();
		}

		/// <summary>
		/// Constructor for Serialization
		/// </summary>
		private SwingTrendBandWidget(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            Serialization.DeSerialize(this, info, context, typeof(SwingTrendBandWidget));

			// A loaded band is finished, so it is never treated as still being placed.
			_drawingCompleted = true;
		}

        /// <summary>
        /// Serializable implementation
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        override public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(SwingTrendBandWidget));
        }

		#endregion

		#region IWidget

		/// <summary>
		/// Name of widget
		/// </summary>
		override public string Name
		{
			get{ return "Swing TrendBand"; }
		}

		/// <summary>
		/// Number of handles widget has
		/// </summary>
		override public int Handles
		{
			// Each anchor is one handle, and each segment adds two band handles (upper then
			// lower), so N anchors give N + 2(N-1) handles: 3 anchors give 3 + 4 = 7. Indexes
			// below the anchor count are anchors; the rest are band handles.
			get{ return (_points.Count - 1) * 2 + _points.Count;}
		}

		#endregion

		#region IPropertyHandles

		/// <summary>
		/// Total number of handles used by this widget, including extended handles
		/// </summary>
		public int TotalHandles
		{
			get{ return Handles;}
		}

		#endregion

		#region BandTrend Settings

		/// <summary>
		/// Band starting point
		/// </summary>
		public VirtualPoint Start
		{
			get
			{
				if(_points.Count>0)
					return (VirtualPoint) _points[0];
				else return null;
			}
		}

		/// <summary>
		/// Band ending point
		/// </summary>
		public VirtualPoint End
		{
			get
			{
				if(_points.Count>0)
					return (VirtualPoint) _points[_points.Count-1];
				else return null;
			}
		}

		/// <summary>
		/// Size of band
		/// </summary>
		public double BandSize
		{
			get{ return _bandSize;}
			// A negative size is stored as its magnitude, so upper always lies above the baseline.
			set{ _bandSize = Math.Abs(value);}
		}

		/// <summary>
		/// Use percent (as opposed to points) for band size
		/// </summary>
		public bool UsePercent
		{
			get{ return _usePercent;}
			set{ _usePercent=value;}
		}

		/// <summary>
		/// Description of band size
		/// </summary>
		public string BandSizeInfo
		{
			get
			{
				if(UsePercent)
					return Math.Round(BandSize,3).ToString() + "%";
				else
					return BandSize.ToString(ValueAxis.FormatString) + " points";
			}
			// Input that fails to parse leaves BandSize unchanged, but UsePercent has already been
			// switched to the mode the suffix implies.
			set	// value should be in the form: '1.00 points' or '3.332%'
			{
				if(value.EndsWith("%"))
				{
					UsePercent=true;
					try
					{
						BandSize = double.Parse(value.Substring(0, value.Length-1));
					}
					catch{}
				}
				else
				{
					UsePercent=false;
					try
					{
						// Only the text before the first space is parsed, so "1.00 points" gives
						// 1.00.
						BandSize = double.Parse(value.Split(' ')[0]);
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// Opaque percentage (0 is transparant, 255 is opaque)
		/// </summary>
		public int Opacity
		{
			get{ return _opacity;}
			set{ _opacity = value;}
		}


		/// <summary>
		/// Determines whether drawing the bandswing has completed
		/// </summary>
		public bool DrawingCompleted
		{
			get{ return _drawingCompleted;}
			set{ _drawingCompleted = value;}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Provide tooltip for hit point
		/// </summary>
		/// <param name="cursor">Point to provide tooltip for</param>
		override public string ToolTip(Point cursor)
		{
			int hitSegment = -1;
			for(int i = 0; i < _points.Count - 1; i++)
			{
				if(HitTest(cursor, DefaultHitRadius, false, i))
				{
					hitSegment = i;
					break;
				}
			}

			if(hitSegment == -1)
				return Name;
			
			VirtualPoint start = (VirtualPoint) _points[hitSegment];
			VirtualPoint end = (VirtualPoint) _points[hitSegment + 1];
			int bars = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Bars);
			int days = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Calendar);
			double change = end.Y - start.Y;
			string result = Name + " #" + (hitSegment + 1) + "\r\n";

			result += string.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(ValueAxis.FormatString));
			result += string.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));

			result += string.Format("Start: {0} at {1}\r\n", start.X.ToString(TimeAxis.FormatString), start.Y.ToString(ValueAxis.FormatString));
			result += string.Format("End: {0} at {1}\r\n", end.X.ToString(TimeAxis.FormatString), end.Y.ToString(ValueAxis.FormatString));
			result += "\r\n";

			result += "Band size: " + BandSizeInfo + "\r\n";
			result += "Bars: " + bars.ToString() + "\r\n";
			if((int)TimeAxis.Period == (int)PeriodUnit.Day)
				result += "Calendar days: " + days.ToString() + "\r\n";

			result += "Change: " + change.ToString(ValueAxis.FormatString) + "\r\n";

			// Percent change needs a non-zero start, and a zero change adds nothing. Each gradient
			// and annualised figure is nested inside the check its divisor needs.
			if( start.Y != 0.0 && change != 0)
			{
				double percChange = change/start.Y;
				result += "% Change: " + percChange.ToString("P") + "\r\n";

				if(bars > 0)
				{
					double gradient = change/bars;
					result += "Gradient: " + gradient.ToString("N4") + "/bar\r\n";

					PeriodUnit unit = PeriodInfo.GetUnit(TimeAxis.Period);
					int quantity = PeriodInfo.GetQuantity(TimeAxis.Period);
					bool validAnnualisation = true;
					double years = 0.0;
					switch(unit)
					{
						case PeriodUnit.Day:
							// Daily charts annualise by calendar days, while other periods use
							// bars times period length. For 2 weekly bars over 52 bars that is
							// 104/52 = 2 years.
							years = days / 365.25;
							break;
						case PeriodUnit.CalWk:
							years = (bars*quantity)/52.0;
							break;
						case PeriodUnit.CalMn:
							years = (bars*quantity)/12.0;
							break;
						case PeriodUnit.CalYr:
							years = bars*quantity;
							break;
						default:
							validAnnualisation = false;
							break;
					}
					if(validAnnualisation && years > 0.0)
					{
						// A compound annual rate: growing from 100 to 121 over 2 years gives
						// sqrt(1.21) - 1 = 10%.
						double annualisedChange = Math.Pow(end.Y/start.Y, 1.0/years)-1;
						result += "% Annual change: " + annualisedChange.ToString("P") + "\r\n";
					}
				} 
			}

			if(start.X != end.X || start.Y != end.Y)
			{
				Point startPixels = GetPosition(start);
				Point endPixels = GetPosition(end);
				// Screen Y grows downward, so the Y terms are reversed to make a rising line give
				// a positive angle. The angle is measured from the first to the last anchor, not
				// the hit segment.
				double angle = Math.Atan2((startPixels.Y - endPixels.Y), (endPixels.X - startPixels.X)) * 180.0 / Math.PI;
				result += string.Format("Angle: {0:N1}°\r\n", angle);
			}

			if(ValueAxis.Log && !UsePercent)
				result += "\r\nPoints-bands are not availbable\r\non semi-log charts.";

			// The trailing line break is trimmed so the tooltip has no blank last line.
			if(result.EndsWith("\r\n"))
				result = result.Substring(0, result.Length - "\r\n".Length);
			
			return result;
		}

		/// <summary>
		/// Number of clicks required before drag can be initiated
		/// </summary>
		override public int PrePlaceRequired
		{
			get{ return 2;}
		}

		/// <summary>
		/// References to all points on widget
		/// </summary>
		override public VirtualPoint[] VirtualPoints
		{
			get
			{
				VirtualPoint[] points = new VirtualPoint[_points.Count];
				_points.CopyTo(points);
			
				return points;
			}
		}

		/// <summary>
		/// Add a point to the widget
		/// </summary>
		/// <param name="point">Point to be added</param>
		/// <returns>Index of added point</returns>
		public int AddHandle(VirtualPoint point)
		{
			_points.Add(point);
			point.Name = "Anchor #" + _points.Count;
			return _points.Count - 1;
		}

		/// <summary>
		/// Update all points on widget
		/// </summary>
		/// <param name="points">New values for points</param>
		override public int PlaceOnPane(VirtualPoint[] points)
		{
			_points.Clear();

			int i = 1;
			foreach(VirtualPoint point in points)
			{
				// Points are copied so the caller's array is never shared, and they are renamed by
				// their order.
				_points.Add(new VirtualPoint(point, "Anchor #" + i));
				i++;
			}

			return _points.Count - 1;
		}

		/// <summary>
		/// Increment/Decrement all positions
		/// </summary>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void NudgeWidget(int deltaX, int deltaY)
		{
			foreach(VirtualPoint point in _points)
			{
				point.NudgeLeftRight(deltaX, TimeAxis);
				point.NudgeUpDown(deltaY, ValueAxis);
			}
		}

		/// <summary>
		/// Prepare to move by storing intitial positions
		/// </summary>
		override public void SetAnchor()
		{
			foreach(VirtualPoint point in _points)
				point.SetAnchor();
			// The band size is stored so band handle drags are measured from the size at drag
			// start.
			_bandAnchor = BandSize;
		}

		/// <summary>
		/// Incrementally move positions from stored position
		/// </summary>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void MoveFromAnchor(int deltaX, int deltaY)
		{
			foreach(VirtualPoint point in _points)
			{
				point.MoveXFromAnchor(deltaX, TimeAxis);
				point.MoveYFromAnchor(deltaY, ValueAxis);
			}
		}
		
		/// <summary>
		/// Incrementally move handle positions from stored position
		/// </summary>
		/// <param name="handleIndex">Index of point to move</param>
		/// <param name="deltaX">Pixels to move horizontally</param>
		/// <param name="deltaY">Pixels to move vertically</param>
		override public void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			if(handleIndex > -1 && handleIndex < _points.Count)
			{
				((VirtualPoint) _points[handleIndex]).MoveXFromAnchor(deltaX, TimeAxis);
				((VirtualPoint) _points[handleIndex]).MoveYFromAnchor(deltaY, ValueAxis);
			}
			else
			{
				// Band handle drag: the handle's price is rebuilt from the band size saved by
				// SetAnchor, shifted by the pixel delta, and turned back into a band size. Working
				// from the anchored size stops the drag from compounding on each mouse move.
				double bandHandlePrice = GetBandPos(GetMidPrice(handleIndex), IsUpperPoint(handleIndex), _bandAnchor);
				double bandHandlePixels = ValueAxis.TransformPosition(ValueAxis.TransformValue(bandHandlePrice)+deltaY);
				BandSize = CalcBandSize(GetMidPrice(handleIndex), bandHandlePixels);
			}
		}
		
		/// <summary>
		/// Move handle to new location
		/// </summary>
		/// <param name="handle">Index of handle to move</param>
		/// <param name="date">Date to move handle to</param>
		/// <param name="value">(Scale) value to move handle to</param>
		override public void MoveHandleTo(int handle, DateTime date, double value)
		{
			if(handle > -1  && handle < _points.Count)
			{
				VirtualPoint point = (VirtualPoint) _points[handle];
				point.X = date;
				point.Y = value;
			}
		}
		
		/// <summary>
		/// Cursor to represent handle
		/// </summary>				 
		/// <param name="handle">Index of handle to drag</param>
		/// <returns>Appropriate cursor</returns>
		override public Cursor HandleCursor(int handle)
		{
			// Handles 0 and 1 move freely, and all higher handles move only vertically. Anchors
			// from index 2 onward also get the vertical cursor.
			if(handle < 2)
				return Cursors.SizeAll;
			return Cursors.SizeNS;
		}

		/// <summary>
		/// Provide virtual point of speicifed handle
		/// </summary>
		/// <param name="handleIndex">Index of handle</param>
		/// <returns>VirtualPoint of handle, usually handles are bound by a point</returns>
		override public DatePrice HandleVirtualPos(int handleIndex)
		{
			if(handleIndex < _points.Count)
				return ((VirtualPoint) _points[handleIndex]).DatePrice;

			VirtualPoint start = GetPoint(handleIndex, true);
			VirtualPoint end = GetPoint(handleIndex, false);
			// The band handle sits at the bar halfway along its segment.
			int midBars = TimeAxis.TicksBetween(start.X, end.X, TimeDelta.Bars)/2;
			DateTime date = TimeAxis.AddTicks(start.X, midBars, TimeDelta.Bars);
			double price = GetBandPos(GetMidPrice(handleIndex), IsUpperPoint(handleIndex));

			return new DatePrice(date, price);
		}

		/// <summary>
		/// Handle position in pixels
		/// </summary>
		/// <returns></returns>
		override public Point HandlePosition(int handleIndex)
		{
			// if it is a normal handle
			if(handleIndex < _points.Count)
				return base.HandlePosition (handleIndex);

			// get price
			double handlePrice = GetBandPos(GetMidPrice(handleIndex), IsUpperPoint(handleIndex));

			// get date
			VirtualPoint start = GetPoint(handleIndex, true);
			VirtualPoint end = GetPoint(handleIndex, false);
			
			return new Point((TimeAxis.TransformTime(start.X)+TimeAxis.TransformTime(end.X))/2, ValueAxis.TransformValue(handlePrice));
		}

		/// <summary>
		/// Reset handle count to match currently visible handles
		/// </summary>
		public void ConfirmLastHandle()
		{
			// Marks the last placed anchor as confirmed, so FinaliseWidget keeps points up to
			// here.
			if(_points.Count>0)
				_lastConfirmedHandle = _points.Count - 1;
		}

		/// <summary>
		/// Remove invalid points (after drawing has completed)
		/// </summary>
		public void FinaliseWidget()
		{
			// Fewer than two confirmed anchors cannot form a segment, so the whole band is
			// discarded. Otherwise unconfirmed trailing points, such as the one following the
			// mouse, are dropped.
			if(_lastConfirmedHandle<1)
				_points.Clear();
			else if(_lastConfirmedHandle>0 && _points.Count>_lastConfirmedHandle)
			{
				_points.RemoveRange(_lastConfirmedHandle+1, _points.Count-_lastConfirmedHandle-1);
			}
		}

		/// <summary>
		/// Check whether point hits widget
		/// </summary>
		/// <param name="testPoint">Test point</param>
		/// <param name="hitRadius">Error allowance in each direction</param>
		/// <param name="selected">Item is currently selected</param>
		/// <returns>True if testpoint hit widget</returns>
		override public bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			for(int i = 0; i < _points.Count - 1; i++)
			{
				if(HitTest(testPoint, hitRadius, selected, i))
					return true;
			}
			return false;
				
			
		}

		private bool HitTest(Point testPoint, int hitRadius, bool selected, int segmentIndex)
		{
			// A fixed point-width band has no constant gap on a log axis, so there only the centre
			// line is used.
			bool validBandSize = !ValueAxis.Log || UsePercent;

			VirtualPoint start = (VirtualPoint) _points[segmentIndex];
			VirtualPoint end = (VirtualPoint) _points[segmentIndex + 1];
			

			int startX = TimeAxis.TransformTime(start.X);
			int endX = TimeAxis.TransformTime(end.X);

			double startGap = GetBandGap(start.Y);
			double endGap = GetBandGap(end.Y);

			// The filled area counts as a hit only with the default hit radius, with a visible
			// fill and a non-vertical segment. Otherwise only lines near the cursor count.
			if(validBandSize && Opacity > 0 && startX != endX && hitRadius == DefaultHitRadius)
			{
				try
				{
					int startTime = startX;
					int endTime = endX;

					double startPrice = start.Y;
					double endPrice = end.Y;
					float startUpPixle = ValueAxis.TransformValueF(GetBandPos(startPrice, true));
					float endUpPixle = ValueAxis.TransformValueF(GetBandPos(endPrice, true));
					float startDownPixle = ValueAxis.TransformValueF(GetBandPos(startPrice, false));
					float endDownPixle = ValueAxis.TransformValueF(GetBandPos(endPrice, false));

					using(System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
					{
						path.AddLine(startTime, startUpPixle, endTime, endUpPixle);
						path.AddLine(endTime, endUpPixle,  endTime, endDownPixle);
						path.AddLine(endTime, endDownPixle,  startTime, startDownPixle);
						path.AddLine(startTime, startDownPixle, startTime, startUpPixle);

						// The fill is tested as a quadrilateral. Any failure building or testing
						// the path falls through to the line tests.
						if(path.IsVisible(testPoint))	// hit in the transparent extents
							return true;
					}
				}
				catch {}
			}


			// i = -1, 0 and 1 give the lower edge, the centre line and the upper edge.
			for(int i=-1; i < 2; i++)
			{
				if(validBandSize || (i == 0))
				{
					float startPixels = ValueAxis.TransformValueF(start.Y + startGap*i);
					float endPixels = ValueAxis.TransformValueF(end.Y + endGap*i);

					PointF startHitPoint = new PointF(startX, startPixels);
					PointF endHitPoint = new PointF(endX, endPixels);

					if(Geometry.PointNearLine(startHitPoint, endHitPoint, testPoint, hitRadius, false, false))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Draw widget
		/// </summary>
		/// <param name="di">Drawing information</param>
		override protected void OnPaint(DrawInfo di)
		{
			bool validBandSize = !ValueAxis.Log || UsePercent;

			Graphics g = di.Graphics;
		    g.SmoothingMode = SmoothingMode.AntiAlias;

			for(int j = 0; j < _points.Count - 1; j++)
			{
				VirtualPoint start = (VirtualPoint) _points[j];
				VirtualPoint end = (VirtualPoint) _points[j+1];
				

				int startX = TimeAxis.TransformTime(start.X);
				int endX = TimeAxis.TransformTime(end.X);

				double startGap = GetBandGap(start.Y);
				double endGap = GetBandGap(end.Y);

				using(Pen pen = di.CreatePen(Pen))
				{

					// The fill is skipped for zero opacity, for vertical segments and for point
					// bands on log axes. The edge lines below are still drawn.
					if(validBandSize && Opacity > 0 && startX != endX)
					{
						try
						{
							int startTime = startX;
							int endTime = endX;
							
							double startPrice = start.Y;
							double endPrice = end.Y;
							float startUpPixle = ValueAxis.TransformValueF(GetBandPos(startPrice, true));
							float endUpPixle = ValueAxis.TransformValueF(GetBandPos(endPrice, true));
							float startDownPixle = ValueAxis.TransformValueF(GetBandPos(startPrice, false));
							float endDownPixle = ValueAxis.TransformValueF(GetBandPos(endPrice, false));
							
							using (GraphicsPath path = new GraphicsPath())
							using (Brush brush = new SolidBrush(Color.FromArgb(Opacity, pen.Color)))
							{
								path.AddLine(startTime, startUpPixle, endTime, endUpPixle);
								path.AddLine(endTime, endUpPixle,  endTime, endDownPixle);
								path.AddLine(endTime, endDownPixle,  startTime, startDownPixle);
								path.AddLine(startTime, startDownPixle, startTime, startUpPixle);

								g.FillPath(brush, path);
							}
						}
						catch{}
					}


					for(int i=-1; i < 2; i++)
					{
						if(validBandSize || (i == 0))
						{
							float startPixels = ValueAxis.TransformValueF(start.Y + startGap*i);
							float endPixels = ValueAxis.TransformValueF(end.Y + endGap*i);
						
							PointF startHitPoint = new PointF(startX, startPixels);
							PointF endHitPoint = new PointF(endX, endPixels);
                        
							g.DrawLine(pen, startHitPoint, endHitPoint);
						}
					}

				}
			}
		    // Smoothing is reset because the Graphics object is shared with other painters.
		    g.SmoothingMode = SmoothingMode.None;
		}

		private VirtualPoint GetPoint(int handleIndex, bool start)
		{
			if(handleIndex < _points.Count)
				return (VirtualPoint) _points[handleIndex];
			else
			{
				// Band handles start after the anchors in pairs per segment: with 3 anchors,
				// handles 3 and 4 belong to segment 0 and handles 5 and 6 to segment 1.
				int segmentIndex = (handleIndex - _points.Count)/2;
				if(!start)
					return (VirtualPoint) _points[(segmentIndex+1)];
				
				return (VirtualPoint) _points[segmentIndex];
			}
		}

		private double GetMidPrice(int handleIndex)
		{
			// Only band handles have a mid price, and for anchor indexes the result is -1. On a
			// log axis the midpoint is the geometric mean, so it sits halfway on screen: 10 and 40
			// give 20, not 25.
			if(handleIndex>=_points.Count && handleIndex<=(Handles-1))
			{
				VirtualPoint start = GetPoint(handleIndex, true);
				VirtualPoint end = GetPoint(handleIndex, false);
				if(ValueAxis.Log)
				{
					double startLog = Math.Log(start.Y);
					double endLog = Math.Log(end.Y);
					return Math.Exp((startLog + endLog)/2);
				}
				else
					return (start.Y+end.Y)/2;
			}
			return -1;
		}

		private double GetBandPos(double baseline, bool upper)
		{
			return GetBandPos(baseline, upper, BandSize);
		}

		private double GetBandPos(double baseline, bool upper, double bandSize)
		{
			if(upper)
				return baseline + GetBandGap(baseline, bandSize);
			else
				return baseline - GetBandGap(baseline, bandSize);
		}

		private double GetBandGap(double baseline)
		{
			return GetBandGap(baseline, BandSize);
		}
		
		private double GetBandGap(double baseline, double bandSize)
		{
			if(UsePercent)
				return baseline * bandSize/100.0;
			else
				return bandSize;
		}

		private double CalcBandSize(double baseline, double bandpos)
		{
			if(UsePercent)
				return Math.Abs(100.0 * bandpos/baseline - 100.0);
			else
				return Math.Abs(bandpos - baseline);
		}

		private bool IsUpperPoint(int handleIndex)
		{
			if(handleIndex>=_points.Count && handleIndex<=(Handles-1))
			{
				// Within each segment pair, the even offset is the upper band handle and the odd
				// offset is the lower one.
				int offset = (handleIndex - _points.Count)%2;
				return (offset==0);
			}
			return false;
		}

		#endregion

		#region Defaults

        /// <summary>
        /// Return a setting's 'factory default'
        /// </summary>
        override public object GetFactoryDefaultSetting(Setting setting)
        {
            switch(setting)
            {
                case Setting.Opacity:
                    return 32;
                case Setting.BandTrendSize:
                    return "5%";
                default:
                    return base.GetFactoryDefaultSetting(setting);
            }
        }

        /// <summary>
        /// Default settings used when adding a band swing
        /// </summary>
        override protected void LoadDefaults()
        {
            base.LoadDefaults ();
			BandSizeInfo = (string) Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.BandTrendSize, typeof(string), GetFactoryDefaultSetting(Setting.BandTrendSize));
		}

		#endregion

		#region IClonable

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>cloned widget with different visible timespan</returns>
		override public object Clone()
		{
			// MemberwiseClone would share the point list and pen, so both are copied again.
			SwingTrendBandWidget newWidget = (SwingTrendBandWidget) this.MemberwiseClone();

			newWidget._points = new ArrayList();
			foreach(VirtualPoint point in _points)
				newWidget._points.Add(new VirtualPoint(point));

			newWidget.Pen = Pen.Clone();

			return newWidget;
		}

		#endregion

		
		/// <summary>
		/// Store all points for widget during initial placement
		/// </summary>
		/// <param name="mouse">The point the mouse was clicked on the canvas</param> 
		/// <returns>An array of points represent all the points for this widget</returns>
		override public System.Drawing.Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
		{
			Point[] points = new Point[_points.Count];

			// The first anchor goes to the mouse, and the others keep their pixel offsets from it.
			points[0] = mouse;
			Point start = GetPosition((VirtualPoint)_points[0]);
			for(int i=1;i<_points.Count;i++)
			{
				Point current = GetPosition((VirtualPoint)_points[i]);
				int deltaX = current.X - start.X;
				int deltaY = current.Y - start.Y;
				points[i] = new Point(mouse.X + deltaX, mouse.Y + deltaY);
			}

			return points;
		}
	}
	#endregion
} // BelbeNix.Charts.Widgets
