/*
 * Draws a count back line from an entry bar chosen by time. PrepareData steps back from the entry
 * bar and counts the bars that set a new highest high or a new lowest low. The bar where the count
 * reaches CountBack gives the count back price and, for the automatic stop, the direction. From
 * these it fixes the entry and pivot prices and, for the plain long or short methods, a max chase
 * price; these cached values are not serialized and are rebuilt while Dirty is set. OnPaint,
 * HitTest, ToolTip and HandleVirtualPos call PrepareData and turn the cached prices into
 * horizontal lines, a star marker and labels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using BelbeNix.Charts.Data;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class CountBackWidget : DataAwareWidget, ISerializable, IPropertyLabels, IPropertyExtendForward
	{
		/// <summary>
		/// Number of qualifying bars to count back; the setter keeps it at 2 or more.
		/// </summary>
		private int _countBack;
		/// <summary>
		/// _start is the entry bar; _end only sets where the lines stop when they are not extended
		/// forward.
		/// </summary>
		private HorzVirtualPoint _start;
		private HorzVirtualPoint _end;
		private bool _extendForward;
		private bool _showLabels;
		private FontInfo _font;
		private CountBackMethod _method;

		/// <summary>
		/// Pixel distance between the pivot price and the centre of the star drawn beside it.
		/// </summary>
		const int StarGap = 12;

		/// <summary>
		/// These are the member variables that store the cachable price/date data.
		/// They are recalculated when the widget position changes, or the data changes
		/// and are not saved when the widget is saved.
		/// </summary>
		[NonSerialized] private CountBackMethod _curMethod; 
		/// <summary>
		/// _entryPrice and _arrow are the two extremes of the entry bar; _isDown decides which is
		/// which.
		/// </summary>
		[NonSerialized] private double _entryPrice;
		[NonSerialized] private double _arrow;
		[NonSerialized] private double _countBackPrice;
		[NonSerialized] private DateTime _countBackTime;
		/// <summary>
		/// True when the count back was made on lows, which resolves AutoStop to LongStop.
		/// </summary>
		[NonSerialized] private bool _isDown;
		[NonSerialized] private bool _countBackOk;
		[NonSerialized] private bool _entryOk;
		/// <summary>
		/// NaN whenever no max chase applies; Handles, ToolTip and the drawing code test for this.
		/// </summary>
		[NonSerialized] private double _maxChase;

		public CountBackWidget()
		{
		}

		protected CountBackWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Preset before DeSerialize so that AutoStop is the starting method. _curMethod is
			// copied afterwards so the label matches before the first recomputation.
			_method = CountBackMethod.AutoStop;
			Utils.Serialization.DeSerialize(this, info, context, typeof(CountBackWidget));
			_curMethod = _method;
		}
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Utils.Serialization.Serialize(this, info, context, typeof(CountBackWidget));
		}

		public override string Name
		{
			get { return "Count Back Line"; }
		}

		public string CblLabel
		{
			get
			{
				// The text follows the resolved _curMethod, and " (Auto)" is appended when the
				// chosen method is AutoStop. An unresolved AutoStop falls through to the generic
				// name.
				string eh = _method == CountBackMethod.AutoStop ? " (Auto)" : "";
				switch (_curMethod)
				{
					case CountBackMethod.Long:
						return "Long CBL" + eh;
					case CountBackMethod.Short:
						return "Short CBL" + eh;
					case CountBackMethod.LongStop:
						return "Long CBL Stop" + eh;
					case CountBackMethod.ShortStop:
						return "Short CBL Stop" + eh;
				}
				return "Count Back Line";
			}
		}

		public override int Handles
		{
			// Handle 5 (max chase) exists only when a max chase price was computed.
			get { return double.IsNaN(_maxChase) ? 5 : 6; } // not 6 when maxChase is not available
		}

		public int CountBack
		{
			get { return _countBack; }
			set
			{
				if (value < 2) throw new ArgumentOutOfRangeException("Count Back must be at least 2.");
				_countBack = value;
				InvalidateCalculations();
			}
		}

		public CountBackMethod CountBackMethod
		{
			get { return _method; }
			set
			{
				_method = value;
				InvalidateCalculations();
			}
		}

		public DateTime StartTime
		{
			get { return _start.X; }
			set
			{
				_start.X = value;
				// Keeps the end at or after the entry by pulling the end forward.
				if (_end.X < _start.X)
					_end.X = _start.X;
				InvalidateCalculations();
			}
		}

		public DateTime EndTime
		{
			get { return _end.X; }
			set
			{
				_end.X = value;
				if (_end.X < _start.X)
					_end.X = _start.X;
			}
		}

		public bool ShowLabels
		{
			get { return _showLabels; }
			set { _showLabels = value; }
		}

		public bool ExtendForward
		{
			get { return _extendForward; }
			set { _extendForward = value; }
		}

		public FontInfo Font
		{
			get { return _font; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_font = value;
			}
		}

		public override string ToolTip(Point cursor)
		{
            string fs = ValueAxis.FormatString;
            string text = CblLabel + "\r\n";
            text += string.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(fs));
            text += string.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));
            text += string.Format("Entry Date: {0} \r\n", _start.X.ToString(TimeAxis.FormatString));
            text += string.Format("Entry Price: {0} \r\n", _entryPrice.ToString(fs));
			PrepareData();
			// The count back and max chase lines are listed only when they were found.
			if (_countBackOk)
			{
                text += string.Format("Count Back: {0} \r\n", _countBackPrice.ToString(fs));
			}
			if (!double.IsNaN(_maxChase))
			{
                text += string.Format("Max Chase: {0} \r\n", _maxChase.ToString(fs));
			}
            text += string.Format("Pivot Point: {0}", _arrow.ToString(fs));
			return text;
		}

		private bool IsStop
		{
			get
			{
				// Read after PrepareData has resolved AutoStop, so LongStop and ShortStop are then
				// the values that make it true.
				CountBackMethod curMethod = _curMethod;
				return curMethod == CountBackMethod.ShortStop
				       || curMethod == CountBackMethod.LongStop
				       || curMethod == CountBackMethod.AutoStop;
			}
		}

		public override int PrePlaceRequired
		{
			get { return 1; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] {_start, _end}; }
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_start = new HorzVirtualPoint(points[0], "Entry");
			// The end starts 20 bars after the entry, and 0 tells the caller that placement is not
			// finished.
			DateTime end = TimeAxis.AddTicks(points[0].X, 20, TimeDelta.Bars);
			_end = new HorzVirtualPoint(end, "End");
			InvalidateCalculations();
			return 0; // not finished
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			if (deltaX != 0)
			{
				_start.NudgeLeftRight(deltaX, TimeAxis);
				_end.NudgeLeftRight(deltaX, TimeAxis);
				InvalidateCalculations();
			}
		}

		public override void SetAnchor()
		{
			_start.SetAnchor();
			_end.SetAnchor();
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_start.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			InvalidateCalculations();
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Handles 0 and 2 move the entry and the end together; any other handle moves only the
			// end. The end is then clamped to the entry.
			if (handleIndex == 0 || handleIndex == 2)
				_start.MoveXFromAnchor(deltaX, TimeAxis);
			_end.MoveXFromAnchor(deltaX, TimeAxis);
			if (StartTime > EndTime)
				EndTime = StartTime;
			InvalidateCalculations();
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Unlike dragging, this moves only the entry for handles 0 and 2 and only the end for
			// the others.
			VirtualPoint p = (handle==0 || handle == 2) ? _start : _end;
			if (p.X != date)
			{
				p.X = date;
				if (StartTime > EndTime)
					EndTime = StartTime;
				InvalidateCalculations();
			}
		}
        
		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			PrepareData();
			double price = 0d;
			// Handles 0–1 sit at the pivot price, 2–3 at the entry price, 4 at the count back
			// price and 5 at max chase. Handles 0 and 2 use the entry time and the others use the
			// end time, unless no count back was found, in which case all of them use the entry
			// time.
			if (handleIndex == 0 || handleIndex == 1)  //start arrow and marker point
				price = _arrow;
			else if (handleIndex == 2 || handleIndex == 3)  //end arrow and marker point
				price = _entryPrice;
            else if (handleIndex == 4 && _countBackOk) //recount start
				price = _countBackPrice;
            if (handleIndex == 5 && !double.IsNaN(_maxChase)) //max chase
                price = _maxChase;
            DateTime xpos = (handleIndex == 0 || handleIndex == 2 || !_countBackOk)?_start.X :_end.X   ;
			return new DatePrice(xpos, price);
		}

		public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeWE;
		}

		private void PrepareData()
		{
			if (Dirty)
			{
				DataSet ds = DataSet;
				int priceCol = DataColumn;
				int timeCol = TimeColumn;
				// AutoStop is in both sets, so its scan looks for highs and lows at once, and the
				// first count to be reached picks the direction.
				bool isDown = CountBackMethod == CountBackMethod.Short ||
				              CountBackMethod == CountBackMethod.LongStop ||
				              CountBackMethod == CountBackMethod.AutoStop;
				bool isUp = CountBackMethod == CountBackMethod.Long ||
				            CountBackMethod == CountBackMethod.ShortStop ||
				            CountBackMethod == CountBackMethod.AutoStop;

				// for interval data the counts are on high and low
				int hiCol = priceCol, loCol = priceCol;
				// For interval data shown on Close, highs and lows come from the High and Low
				// columns; otherwise both read the displayed column.
				if (ds is IntervalDataSet && priceCol == IntervalCol.Close)
				{
					hiCol = IntervalCol.High;
					loCol = IntervalCol.Low;
				}

				// find start index
				int s = ds.FindTime(StartTime, FindMode.AtOrAfter);
				// The entry index is clamped to the last row and then moved back past rows missing
				// a high or low, so a time beyond the data uses the last complete bar.
				s = Math.Min(s, ds.Count - 1);
				for (; s >= 0 && (ds[s, hiCol]==null||ds[s, loCol]==null); s--) {}

				_maxChase = Double.NaN;

				_entryOk = s >= 0;
				_countBackOk = false;
				// With no complete bar this returns before clearing Dirty, so every later call
				// tries again.
				if (!_entryOk)
					return;

				// find count back price
				int i = s; // index
				// -1 marks that no high or low has been seen yet, so the entry bar itself always
				// counts as the first.
				double max = -1; //lower limit
				double min = -1; //upper limit
				int upCount = 0; //increment if price is higher
				int downCount = 0; //increment if price is lower
				_isDown = isDown;
				// Walks back in time from the entry bar. With CountBack 3 and highs 10, 9, 11,
				// 10.5, 12 going backwards, the counts fall on 10, 11 and 12, giving a count back
				// price of 12 on the fifth bar. Highs are tested before lows on each bar, so if
				// both counts are reached on the same bar, the high wins.
				for (; i >= 0; i--)
				{
					object highValue = ds[i, hiCol];
					if (highValue != null && isUp)
					{
						//scan down time to find the first non blank high
						double highPrice = (double)highValue;
						if (highPrice > max || max == -1)
						{
							downCount++; 
							max = highPrice;
							if (downCount == _countBack)
							{
								_countBackOk = true;
								_countBackTime = (DateTime) ds[i, timeCol];
								_countBackPrice = highPrice;
								_isDown = false;
								break;
							}
						}
					}
					object lowValue = ds[i, loCol];
					if (lowValue != null && isDown)
					{
                        //scan down time to find the first non blank low
						double lowPrice = (double) lowValue;
						if (lowPrice < min || min == -1)
						{
							upCount++;
							min = lowPrice;
							if (upCount == _countBack)
							{
								_countBackOk = true;
								_countBackTime = (DateTime) ds[i, timeCol];
								_countBackPrice = lowPrice;
								_isDown = true;
								break;
							}
						}
					}
				}

				// calculate variables that depend on the cb
				_curMethod = _method;
				// AutoStop resolves to LongStop when the count was made on lows and to ShortStop
				// when made on highs. If no count was reached, _isDown keeps its starting value,
				// which is true for AutoStop.
				if (CountBackMethod == CountBackMethod.AutoStop)
					_curMethod = _isDown ? CountBackMethod.LongStop : CountBackMethod.ShortStop;
				// The entry is the low of the entry bar for a downward line and the high for an
				// upward one; the pivot (arrow) is the opposite extreme.
				_entryPrice = (double) ds[s, _isDown ? loCol : hiCol];
				_arrow = (double) ds[s, _isDown ? hiCol : loCol];
				double arrowPrice = _arrow;
				// Max chase applies only to the Long and Short methods once a count back was
				// found, and a zero pivot is skipped to avoid dividing by zero. Example: pivot 10
				// and count back 11 give delta 0.1 and max chase 12.1.
				if (!IsStop && _countBackOk && arrowPrice != 0)
				{
					// chase price = cb + (cb-start)/start
					double delta = (_countBackPrice - arrowPrice)/arrowPrice;
					_maxChase = _countBackPrice*(delta + 1);
				}

				Dirty = false;
			}
		}

		protected override void OnPaint(DrawInfo di)
		{
			PrepareData();
			int s = TimeAxis.TransformTime(_start.X);
			int originalE = TimeAxis.TransformTime(_end.X);
			int y = 0;
			int entryY = 0;
			int cbY = 0;
			int chasePriceY = 0;
			int maxChaseY = 0;
			int labelX;
			int e = originalE;
			// Extending forward runs the lines to the right edge of the time axis, while the
			// labels still use originalE.
			if (ExtendForward)
				e = TimeAxis.PhysicalRight;

			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = di.CreatePen(Pen))
			using (Pen dashedPen = di.CreatePen(Pen))
			using (Font font = di.CreateFont(Font))
			using (StringFormat format = new StringFormat())
			using (Brush brush = new SolidBrush(pen.Color))
			{
				dashedPen.DashPattern = new float[] {3, 3};
				if (_entryOk)
				{
					entryY = ValueAxis.TransformValue(_entryPrice);
					cbY = ValueAxis.TransformValue(_arrow);

					// draw dotted lines through entry point and arrow
					g.DrawLine(dashedPen, s, cbY, e, cbY);
					g.DrawLine(dashedPen, s, entryY, e, entryY);

					// The star sits StarGap pixels from the pivot: above it for a downward line on
					// a normal axis and below it for an upward line, with ValueAxis.Invert
					// flipping both.
					int dir = _isDown ^ ValueAxis.Invert ? -1 : 1;
					int arrowY = ValueAxis.TransformValue(_arrow) + dir * StarGap;
					using (Font starFont = di.CreateFont(new FontInfo("Arial", 15, FontStyle.Bold)))
					{
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Center;
					    g.DrawString("*", starFont, brush, s, arrowY, format);
					}
				}
				if (_countBackOk)
				{
					// y holds the pixel x position of the count back bar; the count back and max
					// chase lines start there.
					y = TimeAxis.TransformTime(_countBackTime);
					chasePriceY = ValueAxis.TransformValue(_countBackPrice);
					g.DrawLine(pen, y, chasePriceY, e, chasePriceY);
					if (!double.IsNaN(_maxChase))
					{
						maxChaseY = ValueAxis.TransformValue(_maxChase);
						g.DrawLine(pen, y, maxChaseY, e, maxChaseY);
					}
				}
				if (_showLabels)
				{
					// Price labels are placed from the unextended end point.
					labelX = Geometry.LabelPosition(format, originalE, originalE, true, ExtendForward, "");
					if (_entryOk)
					{
                        di.DrawString(_arrow.ToString(ValueAxis.FormatString), font, brush, labelX, cbY, format, Pane.BackColor);
                        di.DrawString(_entryPrice.ToString(ValueAxis.FormatString), font, brush, labelX, entryY, format, Pane.BackColor);
					}
					if (_countBackOk)
					{
						di.DrawString(_countBackPrice.ToString(ValueAxis.FormatString), font, brush, labelX, chasePriceY, format, Pane.BackColor);
						if (!double.IsNaN(_maxChase))
						{
							di.DrawString(_maxChase.ToString(ValueAxis.FormatString), font, brush, labelX, maxChaseY, format, Pane.BackColor);
						}

						// put the name of the count back line at the end of the horizontal line
						format.LineAlignment = _isDown ^ ValueAxis.Invert ? StringAlignment.Near : StringAlignment.Far;
						format.Alignment = StringAlignment.Near;
						di.DrawString(CblLabel, font, brush, y, chasePriceY, format, Pane.BackColor);
						if (!double.IsNaN(_maxChase))
						{
							di.DrawString("Max Chase", font, brush, y, maxChaseY, format, Pane.BackColor);
						}
					}
				}
			}
			// Turns anti-aliasing back off for later drawing on the same Graphics.
			g.SmoothingMode = SmoothingMode.None;
		}

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			PrepareData();
			int s = TimeAxis.TransformTime(_start.X);
			int e = TimeAxis.TransformTime(_end.X);
			if (ExtendForward)
				e = TimeAxis.PhysicalRight;

			if (_entryOk)
			{
				int entryY = ValueAxis.TransformValue(_entryPrice);
				int cbY = ValueAxis.TransformValue(_arrow);
				if (Geometry.PointNearHLine(s, e, entryY, testPoint, hitRadius)
				    || Geometry.PointNearHLine(s, e, cbY, testPoint, hitRadius))
					return true;
				int dir = _isDown ^ ValueAxis.Invert ? -1 : 1;
				// Matches the star offset used in OnPaint, shifted 5 pixels up.
				int arrowY = ValueAxis.TransformValue(_arrow) + dir * StarGap - 5;
				if (Geometry.PointNearPoint(s, arrowY, testPoint, hitRadius))
					return true;
			}
			if (_countBackOk)
			{
				int cb = TimeAxis.TransformTime(_countBackTime);
				int arrowY = ValueAxis.TransformValue(_countBackPrice);
				// The count back and max chase lines can be hit from the count back bar to the
				// end.
				if (Geometry.PointNearHLine(cb, e, arrowY, testPoint, hitRadius))
					return true;
				if (!double.IsNaN(_maxChase))
				{
					int maxChase = ValueAxis.TransformValue(_maxChase);
					if (Geometry.PointNearHLine(cb, e, maxChase, testPoint, hitRadius))
						return true;
				}
			}
			return false;
		}

    public override object GetFactoryDefaultSetting(Setting setting)
    {
      switch (setting)
      {
				case Setting.Labels:
					// Factory defaults: labels shown, lines extended forward, a count of 3 and the
					// LongStop method.
					return true;
				case Setting.ExtendForward:
					return true;
				case Setting.CountOrHighsLows: // CountBack
					return 3;
				case Setting.CountBackMethod:
					return CountBackMethod.LongStop;
				default:
					return base.GetFactoryDefaultSetting(setting);
      }
    }    
    
    protected override void LoadDefaults()
    {
      base.LoadDefaults();
      // Stored defaults for the count and the method take precedence, and the factory values are
      // the fallback.
      _countBack = (int) Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.CountOrHighsLows, typeof(int), GetFactoryDefaultSetting(Setting.CountOrHighsLows));
      _method = (CountBackMethod) Defaults.GetDefault(WidgetRegistryPath, DefaultsRegKey, Setting.CountBackMethod, typeof(CountBackMethod), GetFactoryDefaultSetting(Setting.CountBackMethod));
    }
    
    /// <summary>
    /// Same paste as in CompoundCandleWidget: the entry goes to the mouse and the end keeps its
    /// screen offset from it.
    /// </summary>
    public override Point[] PreplacePoints_For_Copy_Paste(System.Drawing.Point mouse)
    {

      Point[] pts = new Point[2];
      Point relativePoint0 = this.GetPosition(_start);
      Point relativePoint1 = this.GetPosition(_end);

      int chnageInX = relativePoint1.X - relativePoint0.X;
      int chnageInY = relativePoint1.Y - relativePoint0.Y;

      pts[0] = mouse;

      Point point2 = new System.Drawing.Point(mouse.X + chnageInX, mouse.Y + chnageInY);
      pts[1] = point2;

      return pts;
    }
	} // class CountBackWidget
} // namespace BelbeNix.Charts.Widgets
