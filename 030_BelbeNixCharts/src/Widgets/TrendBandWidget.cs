/*
 * Draws and edits a trend channel: a centre line between two date/price points, with parallel
 * upper and lower lines offset by either a fixed price gap or a percentage of the line's price,
 * and the area between them filled at the Opacity alpha. Placing sets the two points, and drags
 * work from values captured in SetAnchor. The four handles are the two endpoints (0, 1) plus upper
 * (2) and lower (3) midpoint handles that resize the band. HitTest and OnPaint share the same
 * extrapolation to the pane edges when an extend flag is set. On a semi-log value axis only
 * percentage bands draw their outer lines.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix;
using BelbeNix.BullCharts.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	///	Class for Holding measuring Trend Bands
	/// </summary>
	[Serializable]
	public sealed class TrendBandWidget : Widget, ISerializable, IPropertyOpacity, IPropertyExtendForward, IPropertyExtendBackward
	{
		/// <summary>
		/// Endpoints in date/price space; they may be in either time order, so the extend flags are
		/// stored per point rather than per direction.
		/// </summary>
		private VirtualPoint	_start;
		private VirtualPoint	_end;
		/// <summary>
		/// Gap size, kept non-negative by the BandSize setter; a percentage when _usePercent is
		/// set, otherwise a price amount.
		/// </summary>
		private double			_bandSize;
		private bool			_usePercent;
		/// <summary>
		/// _extendStart extends the lines beyond _start and _extendEnd beyond _end, whichever side
		/// of the chart that is.
		/// </summary>
		private bool			_extendStart;
		private bool			_extendEnd;
		/// <summary>
		/// Used as the alpha given to Color.FromArgb for the fill; zero skips both the fill and the
		/// area hit test.
		/// </summary>
		private int				_opacity;

		/// <summary>
		/// Band size captured by SetAnchor, so a midpoint drag resizes relative to the size at the
		/// start of the drag rather than accumulating.
		/// </summary>
		[NonSerialized]
		private double			_bandAnchor;

		/// <summary>
		/// Starts true so nothing is applied until LoadDefaults clears it; the next OnPaint then
		/// loads the stored extend defaults once.
		/// </summary>
		private bool _alreadyInitExtendProp = true;

		#region Constructors
		public TrendBandWidget() : base()
		{
			// _start set up in from widget when placed on pane
		}

		private TrendBandWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(TrendBandWidget));
		}
		#endregion

		#region Serialization
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void 
			GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			Serialization.Serialize(this, info, context, typeof(TrendBandWidget));
		}
		#endregion

		#region Properties
		public override string Name
		{
			get { return "Trend Band"; }
		}
		public override int Handles
		{
			get { return 4; }
		}

		public VirtualPoint Start
		{ 
			get { return _start; }
		}
		public VirtualPoint End
		{
			get { return _end; }
		}
		// ExtendStart and ExtendEnd
		// Prevent software from having to know about Start and End being swapped
		public bool ExtendForward
		{
			// Forward means toward the later date: when _start is at or before _end that is
			// _extendEnd, otherwise _extendStart; while either point is null, getter and setter
			// both use _extendStart.
			get
			{
				if (_start != null && _end != null && _start.X <= _end.X)
				{
					return _extendEnd;
				}
				return _extendStart;
			}
			set
			{
				if (_start == null || _end == null || _start.X > _end.X)
				{
					_extendStart = value;
				}
				else
				{
					_extendEnd = value;
				}
			}
		}
		public bool ExtendBackward
		{
			// Mirror of ExtendForward: backward maps to _extendStart when _start is at or before
			// _end, otherwise to _extendEnd, which is also the fallback while a point is null.
			get
			{
				if (_start == null || _end == null || _start.X > _end.X)
				{
					return _extendEnd;
				}
				return _extendStart;
			}
			set
			{
				if (_start != null && _end != null && _start.X <= _end.X)
				{
					_extendStart = value;
				}
				else
				{
					_extendEnd = value;
				}
			}
		}
		public double BandSize
		{
			get { return _bandSize; }
			// Negative input is stored as its magnitude, since GetBandPos applies the gap with
			// both + and -.
			set { _bandSize = Math.Abs(value); }
		}
		public bool UsePercent
		{
			get { return _usePercent; }
			set { _usePercent = value; }
		}
		public string BandSizeInfo
		{
			get
			{
			    if (UsePercent)
			    {
			        // Percent is rounded to three decimals, e.g. 4.56789 shows as 4.568%; points
			        // use the value axis format.
			        return Math.Round(BandSize, 3) + "%";
			    }
			    else
			    {
			        return BandSize.ToString(ValueAxis.FormatString) + " points";
			    }
			}
			// Accepts the getter's own forms: "5%" switches to percent mode with size 5, and "12.5
			// points" switches to point mode and parses the text before the first space. A number
			// that fails to parse keeps the previous BandSize, but the mode is still switched.
			set
			{
				if (value.EndsWith("%"))
				{
					UsePercent = true;
					try{BandSize = Double.Parse(value.Substring(0, value.Length - 1));}catch{}
				}
				else
				{
					UsePercent = false;
					try{BandSize = Double.Parse(value.Split(' ')[0]);}catch{}
				}
			}
		}
		public int Opacity
		{
			get { return _opacity; }
			set { _opacity = value; }
		}
		#endregion

		#region ToolTip
		/// <summary>
		/// Builds the hover text from the two points ordered by date, so figures read from earlier
		/// to later whichever way the band was drawn.
		/// </summary>
		public override string ToolTip(Point cursor)
		{
			VirtualPoint st;
			VirtualPoint et;
			if (Start.X < End.X)
			{
				st = Start;
				et = End;
			}
			else
			{
				st = End;
				et = Start;
			}
			// Bars counts chart periods between the points; calendar days is shown only on daily
			// charts but also feeds the yearly scaling below.
			int ticks = TimeAxis.TicksBetween(st.X, et.X, TimeDelta.Bars);
			int days = TimeAxis.TicksBetween(st.X, et.X, TimeDelta.Calendar);
			double change = et.Y - st.Y;

			string s = Name + "\r\n";
			s += String.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(ValueAxis.FormatString));
			s += String.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));
			s += String.Format("Start: {0} at {1}\r\n", st.X.ToString(TimeAxis.FormatString), st.Y.ToString(ValueAxis.FormatString));
			s += String.Format("End: {0} at {1}\r\n", et.X.ToString(TimeAxis.FormatString), et.Y.ToString(ValueAxis.FormatString));
			s += "\r\n";
			s += "Band size: " + BandSizeInfo + "\r\n";
			s += "Bars: " + ticks.ToString() + "\r\n";
			if ((int)TimeAxis.Period == (int)PeriodUnit.Day)
				s += "Calendar days: " + days.ToString() + "\r\n";
			s += "Change: " + change.ToString(ValueAxis.FormatString) + "\r\n";
			// Percent, gradient and annual figures need a non-zero start price and a real change,
			// which also avoids dividing by zero.
			if (st.Y != 0 && change != 0) 
			{
				double pc = change / st.Y;
				s += "% Change: " + pc.ToString("P") + "\r\n";
				if (ticks > 0)
				{
					double gradient = (change / ticks);
					s += "Gradient: " + gradient.ToString("N4") + "/bar\r\n";
					PeriodUnit unit = PeriodInfo.GetUnit(TimeAxis.Period);
					int mult = PeriodInfo.GetQuantity(TimeAxis.Period);
					bool validPeriod = true;
					double years = 0;
					// Converts the span to years from the chart period scaled by its quantity;
					// e.g. 26 one-week bars give 0.5 years, and a 10% rise over that annualises to
					// 1.1^(1/0.5) - 1 = 21%.
					switch (unit)
					{
						case PeriodUnit.Day:
							years = days / 365.25;
							break;
						case PeriodUnit.Week:
							years = (ticks * mult) / 52.0;
							break;
						case PeriodUnit.Month:
							years = (ticks * mult) / 12.0;
							break;
						case PeriodUnit.Year:
							years = (ticks * mult);
							break;
						// Other period units get no annual change line.
						default:
							validPeriod = false;
							break;
					}
					if (validPeriod && years > 0)
					{
						double ac = Math.Pow((et.Y / st.Y), (1 / years)) - 1;
						s += "% Annual change: " + ac.ToString("P") + "\r\n";
					}
				}
			}
			if (st.X != et.X || st.Y != et.Y)
			{
				Point p1 = GetPosition(st);
				Point p2 = GetPosition(et);
				// Screen Y grows downward, so p1.Y - p2.Y gives a rising line a positive angle;
				// the angle is measured in pixels and so changes with zoom.
				double angle = Math.Atan2(p1.Y - p2.Y, p2.X - p1.X) * 180 / Math.PI;
				s += String.Format("Angle: {0:N1}°\r\n", angle);
			}

            if (ValueAxis.Log && !UsePercent)
                s += "\r\nPoints-bands are not availbable\r\non semi-log charts.";

			// Drops the final line break so the tooltip ends without a blank line.
			if (s.EndsWith("\r\n"))
				s = s.Substring(0, s.Length - "\r\n".Length);

			return s;
		}
		#endregion

		#region Defaults
		/// <summary>
		/// Applies the stored defaults through the ExtendForward/ExtendBackward setters, which
		/// choose a field by the order of _start and _end and so can only route correctly once both
		/// points exist; OnPaint calls it after LoadDefaults has armed it.
		/// </summary>
		private void InitExtendProp()
		{
			if (!_alreadyInitExtendProp)
			{
				ExtendForward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendForward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendForward));
				ExtendBackward = (bool)Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.ExtendBackward, typeof(bool), GetFactoryDefaultSetting(Setting.ExtendBackward));

				_alreadyInitExtendProp = true;
			}
		}

		#endregion

		#region Placing
		public override int PrePlaceRequired
		{
			get { return 2; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[]{_start, _end}; }
		}
		/// <summary>
		/// Wraps the two pre-placed points (see PrePlaceRequired) as virtual points named Start and
		/// End; the band size itself comes from LoadDefaults.
		/// </summary>
		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new VirtualPoint(points[0], "Start"); // need to set when pre-plotting
			_end = new VirtualPoint(points[1], "End"); // need to set when pre-plotting
			return 1;
		}

		/// <summary>
		/// Shifts both endpoints by the same pixel delta so the band keeps its shape and size.
		/// </summary>
		public override void NudgeWidget(int deltaX, int deltaY)
		{
			_start.NudgeLeftRight(deltaX, TimeAxis);
			_start.NudgeUpDown(deltaY, ValueAxis);
			_end.NudgeLeftRight(deltaX, TimeAxis);
			_end.NudgeUpDown(deltaY, ValueAxis);
		}
		#endregion

		#region From Anchor
		/// <summary>
		/// Records both endpoints and the current band size; MoveFromAnchor and
		/// MoveHandleFromAnchor then apply total deltas from these, not increments.
		/// </summary>
		public override void SetAnchor()
		{
			_start.SetAnchor();
			_end.SetAnchor();
			_bandAnchor = _bandSize;
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_start.MoveYFromAnchor(deltaY, ValueAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveYFromAnchor(deltaY, ValueAxis);
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			switch (handleIndex)
			{
				case 0: // Start + moves
					_start.MoveXFromAnchor(deltaX, TimeAxis);
					_start.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				case 1: // End => moves
					_end.MoveXFromAnchor(deltaX, TimeAxis);
					_end.MoveYFromAnchor(deltaY, ValueAxis);
					break;
				default: // Midpoints => resizes band
					// The band line's price at the anchored size is moved by deltaY pixels and
					// converted back into a size. E.g. prices 100 and 110 give midpoint 105; at 5%
					// the upper handle sits at 110.25, and dragging it to 113.4 gives
					// |100*113.4/105 - 100| = 8%.
					double baseline = MidPrice;
					double bandVal = GetBandPos(baseline, (handleIndex == 2), _bandAnchor); // Value corresponding to handle -- not affected by extention
					double bandpos = ValueAxis.TransformPosition(ValueAxis.TransformValue(bandVal) + deltaY);
					BandSize = CalcBandSize(baseline, bandpos);
					break;
			}
		}

		// use: Handle is being moved to somewhere else
		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Only endpoints can be set to an exact date and price; band handles 2 and 3 are
			// ignored here.
			if (handle < 2)
			{
				VirtualPoint p = (handle == 0) ? _start : _end;
				p.X = date;
				p.Y = value;
			}
		}
		#endregion

		#region Handle Properties
		public override Cursor HandleCursor(int handle)
		{
			// Band handles only resize vertically, so they get the north-south cursor.
			return (handle < 2) ? Cursors.SizeAll : Cursors.SizeNS;
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			if (handleIndex == 0)
				return _start.DatePrice;
			if (handleIndex == 1)
				return _end.DatePrice;

			// the start and ends aren't swapped in the normal handle calculations
			int ticks = TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars) / 2;
			DateTime date = TimeAxis.AddTicks(_start.X, ticks, TimeDelta.Bars);
			double price = GetBandPos(MidPrice, (handleIndex == 2));
			return new DatePrice(date, price);
		}
		public override System.Drawing.Point HandlePosition(int handleIndex)
		{
			// Band handles are drawn halfway between the endpoints' x pixels, at the pixel y of
			// the band price around MidPrice.
			if (handleIndex < 2) // as per Widget
				return base.HandlePosition(handleIndex);

			double baseline = MidPrice;
			double value = GetBandPos(baseline, (handleIndex == 2));
			return new Point(
				(TimeAxis.TransformTime(_start.X) + TimeAxis.TransformTime(_end.X))/2,
				ValueAxis.TransformValue(value));
		}
		#endregion

		#region Hit Test and Paint
		public override bool HitTest(System.Drawing.Point testPoint, int hitRadius, bool selected)
		{
			// On a semi-log axis a points band has only its centre line, so only that line is
			// hit-tested.
			bool drawTop = !ValueAxis.Log || UsePercent;
			int st = TimeAxis.TransformTime(_start.X);
			int et = TimeAxis.TransformTime(_end.X);
			double bandGap0 = GetBandGap(_start.Y);
			double bandGap1 = GetBandGap(_end.Y);
			// The filled-area test runs only for a visible fill, a line that is not vertical, and
			// the default hit radius.
			if (drawTop && Opacity>0 && st != et && hitRadius == DefaultHitRadius)
			{
				// Hit test straight and parallel lines extended to the edges
				// on a round price chart only
				// (do for full hit radius only - not selected etc)
				try
				{
					// Gradient is price per pixel, taken in log space on a semi-log axis so
					// extrapolation follows the straight line seen on screen.
					double gradient;
					if (ValueAxis.Log)
					{
						gradient = (Math.Log(_end.Y) - Math.Log(_start.Y)) / (et - st);
					}
					else
					{
						gradient = (_end.Y - _start.Y) / (et - st);
					}

					int startx = st;
					int endx = et;
					double starty = _start.Y;
					double endy = _end.Y;
					// Extension moves x to whichever pane edge lies beyond that point and
					// extrapolates the price; e.g. arithmetic points at x 100 and 200 with prices
					// 10 and 20 give 0.1 per pixel, so extending _start to a left edge at x 0
					// gives 10 - 0.1*100 = 0.
					if (_extendStart)
					{
						startx = (st < et) ? TimeAxis.PhysicalLeft : TimeAxis.PhysicalRight;
						if (ValueAxis.Log)
						{
							starty = Math.Exp(Math.Log(_start.Y) - gradient * (st - startx));
						}
						else
						{
							starty = _start.Y - gradient * (st - startx);
						}
					}
					if (_extendEnd)
					{
						endx = (st < et) ? TimeAxis.PhysicalRight : TimeAxis.PhysicalLeft;
						if (ValueAxis.Log)
						{
							endy = Math.Exp(Math.Log(_end.Y) - gradient * (et - endx));
						}
						else
						{
							endy = _end.Y - gradient * (et - endx);
						}
					}

					// Upper and lower band prices at each (possibly extended) end, using each
					// end's own gap, converted to pixel y.
					float fysu = ValueAxis.TransformValueF(GetBandPos(starty, true));
					float fyeu = ValueAxis.TransformValueF(GetBandPos(endy, true));
					float fysl = ValueAxis.TransformValueF(GetBandPos(starty, false));
					float fyel = ValueAxis.TransformValueF(GetBandPos(endy, false));

					// Hit test the entire band area
					using(GraphicsPath gp = new GraphicsPath())
					{
						gp.AddLine(startx, fysu, endx, fyeu);
						gp.AddLine(endx, fyeu, endx, fyel);
						gp.AddLine(endx, fyel, startx, fysl);
						gp.AddLine(startx, fysl, startx, fysu);
						if (gp.IsVisible(testPoint))
						{
							return true;
						}
					}
				}
				catch{}
			}

			// Hit test the three individual lines
			// As per trend ruler/ray with no extention
			for (int i=-1; i<2; i++)
			{
				// i = -1, 0, 1 tests the lower, centre and upper lines; with a percent band each
				// endpoint's gap follows its own price, so on an arithmetic axis the outer lines
				// spread apart as price rises.
				if (drawTop || i == 0)
				{
					float fys = ValueAxis.TransformValueF(_start.Y + (bandGap0 * i));
					float fye = ValueAxis.TransformValueF(_end.Y + (bandGap1 * i));

					PointF p1 = new PointF(st, fys);
					PointF p2 = new PointF(et, fye);
					if (Geometry.PointNearLine(p1, p2, testPoint, hitRadius, _extendStart, _extendEnd))
						return true; // Show it on screen OR
				}
			}

			return false; // Doesn't show on screen => didn't click on it
		}

		private void CalcYVirt(int xphys)
		{
			TimeAxis.TransformTime(_start.X);
			TimeAxis.TransformTime(_end.X);
		}

		/// <summary>
		/// Paints the fill first and the three lines afterwards, so the lines stay visible on top
		/// of the fill.
		/// </summary>
		protected override void OnPaint(DrawInfo di)
		{
			// Must run before the extend fields are read below.
			InitExtendProp();
			bool drawTop = !ValueAxis.Log || UsePercent;

			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			int st = TimeAxis.TransformTime(_start.X);
			int et = TimeAxis.TransformTime(_end.X);
			double bandGap0 = GetBandGap(_start.Y);
			double bandGap1 = GetBandGap(_end.Y);

			// Draw the line segments
			using (Pen p = di.CreatePen(Pen))
			{
				// Same edge extrapolation as HitTest; the fill uses the pen colour with Opacity as
				// alpha, and any exception just skips the fill.
				if (drawTop && Opacity>0 && st != et)
				{
					try
					{
						double gradient;
						if (ValueAxis.Log)
						{
							gradient = (Math.Log(_end.Y) - Math.Log(_start.Y)) / (et - st);
						}
						else
						{
							gradient = (_end.Y - _start.Y) / (et - st);
						}

						int startx = st;
						int endx = et;
						double starty = _start.Y;
						double endy = _end.Y;
						if (_extendStart)
						{
							startx = (st < et) ? TimeAxis.PhysicalLeft : TimeAxis.PhysicalRight;
							if (ValueAxis.Log)
							{
								starty = Math.Exp(Math.Log(_start.Y) - gradient * (st - startx));
							}
							else
							{
								starty = _start.Y - gradient * (st - startx);
							}
						}
						if (_extendEnd)
						{
							endx = (st < et) ? TimeAxis.PhysicalRight : TimeAxis.PhysicalLeft;
							if (ValueAxis.Log)
							{
								endy = Math.Exp(Math.Log(_end.Y) - gradient * (et - endx));
							}
							else
							{
								endy = _end.Y - gradient * (et - endx);
							}
						}

						float fysu = ValueAxis.TransformValueF(GetBandPos(starty, true));
						float fyeu = ValueAxis.TransformValueF(GetBandPos(endy, true));
						float fysl = ValueAxis.TransformValueF(GetBandPos(starty, false));
						float fyel = ValueAxis.TransformValueF(GetBandPos(endy, false));

						using(GraphicsPath gp = new GraphicsPath())
						{
							using (Brush b = new SolidBrush(Color.FromArgb(Opacity, p.Color)))
							{
								gp.AddLine(startx, fysu, endx, fyeu);
								gp.AddLine(endx, fyeu, endx, fyel);
								gp.AddLine(endx, fyel, startx, fysl);
								gp.AddLine(startx, fysl, startx, fysu);
								g.FillPath(b, gp);
							}
						}
					}
					catch{}
				}

				for (int i=-1; i<2; i++)
				{
					if (drawTop || i == 0)
					{
						float fys = ValueAxis.TransformValueF(_start.Y + (bandGap0 * i));
						float fye = ValueAxis.TransformValueF(_end.Y + (bandGap1 * i));

						PointF p1 = new PointF(st, fys);
						PointF p2 = new PointF(et, fye);
						PointF pz1 = p1;
						PointF pz2 = p2;
						// Extended lines are projected to the clip rectangle along their own
						// direction, outward from the opposite point.
						if (_extendStart)
						{
							pz1 = Geometry.ExtendRayToBoundary(p2, p1, ClipRect);
						}
						if (_extendEnd)
						{
							pz2 = Geometry.ExtendRayToBoundary(p1, p2, ClipRect);
						}
						g.DrawLine(p, pz1, pz2);
					}
				}
			}
			// Restores the default smoothing for whatever paints next on the shared Graphics.
			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// On a semi-log axis the midpoint is the geometric mean, which lies halfway on screen: 100
		/// and 121 give 110 rather than 110.5. If the log path throws, the arithmetic mean is used.
		/// </summary>
		private double MidPrice
		{
			get
			{
                try
                {
                    if (ValueAxis.Log)
                    {
                        return Math.Exp((Math.Log(_start.Y) + Math.Log(_end.Y)) / 2); // This is midpoint on a semi-log chart
                    }
                }
                catch{}
				return (_start.Y + _end.Y) / 2; // This bit gives us the midpoint value for the reported band size (on arithmetic scales)
			}
		}
		private double GetBandPos(double baseline, bool upper) // Actual price
		{
			return GetBandPos(baseline, upper, BandSize);
		}
		private double GetBandPos(double baseline, bool upper, double bandSize) // Actual Price
		{
			if (upper)
			{
				return baseline + GetBandGap(baseline, bandSize);
			}
			return baseline - GetBandGap(baseline, bandSize);
		}
		private double GetBandGap(double baseline) // Magnitude of the gap (+- to get top and bottom)
		{
			return GetBandGap(baseline, BandSize);
		}
		/// <summary>
		/// A percent gap scales with the baseline price, e.g. 5% of 200 is 10; a points gap is the
		/// size itself. On a log axis a percent gap is a constant screen offset, which keeps
		/// percent bands parallel there.
		/// </summary>
		private double GetBandGap(double baseline, double bandSize) // Magnitude or the gap
		{
			if (UsePercent)
			{
				return (baseline * bandSize) / 100;
			}
			return bandSize;
		}
		/// <summary>
		/// Inverse of GetBandPos: the size that puts a band line at bandpos, taken as absolute so
		/// upper and lower handles give the same result.
		/// </summary>
		private double CalcBandSize(double baseline, double bandpos) // Actual price
		{
			if (UsePercent)
			{
				return Math.Abs(100 * bandpos / baseline - 100);
			}
			return Math.Abs(bandpos - baseline);
		}
		#endregion

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			if (setting == Setting.LineWidth)
			{
				return 32;
			}
			// The band size default is a string so it can pass through BandSizeInfo, which sets
			// both mode and size: "5%" means percent mode at 5.
			if (setting == Setting.BandSize)
			{
				return "5%";
			}
			return base.GetFactoryDefaultSetting (setting);
		}
		protected override void LoadDefaults()
		{
			base.LoadDefaults();

			// Clearing the flag defers the extend defaults to the first paint; the band size
			// default is applied at once.
			_alreadyInitExtendProp = false;

			BandSizeInfo = (string)
				Defaults.GetDefault(DefaultsRegKey, DefaultsRegKey, Setting.BandSize, typeof(string), GetFactoryDefaultSetting(Setting.BandSize));
			
		}

		/// <summary>
		/// Copy-paste keeps the pixel offset from start to end: start (100,50) and end (160,30)
		/// pasted at mouse (300,200) give points (300,200) and (360,180).
		/// </summary>
		public override System.Drawing.Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
		{
			System.Drawing.Point[] points = new System.Drawing.Point[2];
			Point old_start_p = GetPosition(_start);
			Point old_end_p = GetPosition(_end);
			int diff_x = old_end_p.X - old_start_p.X;
			int diff_y = old_end_p.Y - old_start_p.Y;
			points[0] = mouse;
			
			System.Drawing.Point equivalent_new_end = new System.Drawing.Point(mouse.X + diff_x, mouse.Y + diff_y);
			points[1] = equivalent_new_end;

			return points;
		
		}
	}
}
