/*
 * Draws a measuring triangle between two date/price points: a diagonal from the earlier to the
 * later point, a horizontal leg at the earlier price and a vertical leg at the later date.
 * Optional labels show the time span, bar count, price change and percent change. Handles 0 and 1
 * are the endpoints left to the base line widget; handle 2 is the right-angle corner, which moves
 * the earlier point's price and the later point's date. SetAnchor records in _swap which stored
 * point is earlier, and the corner's drag and move rely on that until the next SetAnchor.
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
	///	Class for Holding measuring Trend Rulers
	/// </summary>
	[Serializable]
	public sealed class TrendRulerWidget : BasicLineWidget, ISerializable, IPropertyLabels
	{
		private bool		_showLabels;
		private	FontInfo	_font;

		/// <summary>
		/// Set by SetAnchor when Start is at or after End, meaning End is the earlier point; not
		/// serialized because it only guides drags.
		/// </summary>
		[NonSerialized]
		private	bool		_swap;

		#region Constructors
		public TrendRulerWidget() : base()
		{
		}

		private TrendRulerWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(TrendRulerWidget));
		}
		#endregion

		#region Serialization
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void 
			GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			Serialization.Serialize(this, info, context, typeof(TrendRulerWidget));
		}
		#endregion

		#region Properties
		public override int Handles
		{
			get { return 3; }
		}
		public override string Name
		{
			get { return "Trend Ruler"; }
		}

		public override VirtualPoint[] VirtualPoints
		{
			// Puts the point that was earlier at the last SetAnchor first.
			get { return _swap ? new VirtualPoint[]{_end, _start} : new VirtualPoint[]{_start, _end}; }
		}
		#endregion

		#region ToolTip
		/// <summary>
		/// Hover text like the trend band's, ordered from earlier to later date: bars, change,
		/// percent change, per-bar gradient, annual change for day, week, month and year charts,
		/// and the on-screen angle.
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
			int ticks = TimeAxis.TicksBetween(st.X, et.X, TimeDelta.Bars);
			int days = TimeAxis.TicksBetween(st.X, et.X, TimeDelta.Calendar);
			double change = et.Y - st.Y;

			string s = Name + "\r\n";
			s += String.Format("Cursor: {0} \r\n", ValueAxis.TransformPosition(cursor.Y).ToString(ValueAxis.FormatString));
			s += String.Format("Date: {0} \r\n\r\n", TimeAxis.TransformPosition(cursor.X).ToString(TimeAxis.FormatString));
			s += String.Format("Start: {0} at {1}\r\n", st.X.ToString(TimeAxis.FormatString), st.Y.ToString(ValueAxis.FormatString));
			s += String.Format("End: {0} at {1}\r\n", et.X.ToString(TimeAxis.FormatString), et.Y.ToString(ValueAxis.FormatString));
			s += "\r\n";
			s += "Bars: " + ticks.ToString() + "\r\n";
			if ((int)TimeAxis.Period == (int)PeriodUnit.Day)
				s += "Calendar days: " + days.ToString() + "\r\n";
			s += "Change: " + change.ToString(ValueAxis.FormatString) + "\r\n";
			// Needs a non-zero start price and a real change; the annual figure also needs at
			// least one bar and a recognised period.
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
				double angle = Math.Atan2(p1.Y - p2.Y, p2.X - p1.X) * 180 / Math.PI;
				s += String.Format("Angle: {0:N1}°\r\n", angle);
			}

			if (s.EndsWith("\r\n"))
				s = s.Substring(0, s.Length - "\r\n".Length);

			return s;
		}
		#endregion

		#region IPropertyLabels Members
		public bool ShowLabels
		{
			get
			{
				return _showLabels;
			}
			set
			{
				_showLabels = value;
			}
		}

		public FontInfo Font
		{
			get { return _font; }
			set
			{
				// A null font is rejected because OnPaint creates the label font from it.
				if (value == null)
					throw new System.ArgumentNullException();
				_font = value;
			}
		}
		#endregion

		#region From Anchor
		// Need to override base class as it hard-codes x and y reference
		// also want to have the end point always behigh and to the right of the Start point
		public override void SetAnchor()
		{
			// Equal dates count as swapped, matching the Start.X < End.X tests elsewhere, which
			// take End as the earlier point in a tie. Only the names are exchanged, so the point
			// named Start is the earlier one when the base anchors them.
			_swap = Start.X >= End.X;
			string temp = Start.Name;
			if (_swap)
			{
				Start.Name = End.Name;
				End.Name = temp;
			}
			base.SetAnchor();
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY) // ooordinates in pixels
		{
			// The corner belongs to two points: its price is the earlier point's Y and its date
			// the later point's X, so each takes one component of the drag. The later date is
			// clamped to the earlier one so the corner never crosses to the left.
			if (handleIndex == 2)
			{
				VirtualPoint op = _swap ? End : Start;
				VirtualPoint ep = _swap ? Start : End;
				op.MoveYFromAnchor(deltaY, ValueAxis);

				ep.MoveXFromAnchor(deltaX, TimeAxis);
				if (ep.X < op.X)
				{
					ep.X = op.X;
				}
			}
			else
			{
				base.MoveHandleFromAnchor(handleIndex, deltaX, deltaY);
			}
		}

		// use: Handle is being moved to somewhere else
		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Same split as the drag: the date goes to the later point, no earlier than the other
			// point's date, and the price to the earlier point.
			if (handle == 2)
			{
				VirtualPoint op = _swap ? End : Start;
				VirtualPoint ep = _swap ? Start : End;
				ep.X = (date > op.X) ? date : op.X;
				op.Y = value;
			}
			else
			{
				base.MoveHandleTo(handle, date, value);
			}
		}

		// An (unfortunate) Widget band-aid
		// I found that placing a large trend ruler with "Snap As Close As Possible" resulted in a "Move" 
		// widget operation which remapped the Start and End coordinates - probably not what the user
		// intended
		public override bool SnapHandleWithWidget(int handle)
		{
			// Only the corner opts out of snapping with the widget; the endpoints still snap.
			return (handle != 2);
		}

		#endregion

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// The corner's position is the later date and the earlier price, taken from the
			// current points rather than _swap.
			if (handleIndex == 2)
			{
				DateTime date = (Start.X < End.X) ? End.X : Start.X;
				double price = (Start.X < End.X) ? Start.Y : End.Y;
				return new DatePrice(date, price);
			}
			return base.HandleVirtualPos (handleIndex);
		}

		#region Hit Test and Paint
		public override bool HitTest(System.Drawing.Point testPoint, int hitRadius, bool selected)
		{
			// Tests the diagonal and both legs without extension; a tie in date takes End as the
			// earlier point.
			VirtualPoint op = (Start.X < End.X) ? Start : End;
			VirtualPoint ep = (Start.X < End.X) ? End : Start;
			PointF p1 = GetPositionF(op);
			PointF p2 = GetPositionF(ep);
			float x = p2.X;
			float y = p1.Y;

			if (Geometry.PointNearLine(p1, p2, testPoint, hitRadius, false, false))
				return true; // Show it on screen OR
			// The horizontal leg at the earlier price spans both x positions; the vertical leg at
			// the later x spans both prices.
			if (Geometry.PointNearHLine(p1.X, p2.X, y, testPoint, hitRadius))
				return true;
			if (Geometry.PointNearVLine(x, p1.Y, p2.Y, testPoint, hitRadius))
				return true;
			return false; // Doesn't show on screen => didn't click on it
		}

		public override void PaintHandles(DrawInfo di)
		{
			// Adds axis tags for both dates and both prices after the base handles, so the
			// selected ruler's values show on the axes.
			base.PaintHandles (di);
			TimeAxis.DrawTag(di, _start.X, Color);
			TimeAxis.DrawTag(di, _end.X, Color);
			ValueAxis.DrawTag(di, _start.Y, Color);
			ValueAxis.DrawTag(di, _end.Y, Color);
		}

		protected override void OnPaint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Draw the line segments
			using (Pen p = di.CreatePen(Pen))
			{
				VirtualPoint op = (Start.X < End.X) ? Start : End;
				VirtualPoint ep = (Start.X < End.X) ? End : Start;
				PointF p1 = GetPositionF(op);
				PointF p2 = GetPositionF(ep);

				float x = p2.X;
				float y = p1.Y;
				g.DrawLine(p, p1, p2);
				g.DrawLine(p, p1.X, y, p2.X, y);
				g.DrawLine(p, x, p1.Y, x, p2.Y);

				// The calendar span goes below the horizontal leg's midpoint and the bar count
				// above it; the price change goes above the vertical leg's midpoint and the
				// percent change below it.
				if (_showLabels)
				{
					using (Font font = di.CreateFont(Font))
					using (Brush br = new SolidBrush(p.Color))
					using (StringFormat strf = new StringFormat())
					{
						strf.Alignment = StringAlignment.Center;
						Point hp = new Point((int)((p1.X+p2.X)/2), (int)y);
						Point vp = new Point((int)x, (int)((p1.Y+p2.Y)/2));

						strf.LineAlignment = StringAlignment.Near;
						di.DrawString(FormattedCalendar(), font, br, hp, strf, Pane.BackColor);
						strf.LineAlignment = StringAlignment.Far;
						di.DrawString(FormattedBars(), font, br, hp, strf, Pane.BackColor);

						// Change is measured from the earlier to the later point, e.g. earlier 50
						// and later 55 give 5, and 100*5/50 shows as 10 in "N" format with a
						// percent sign.
						double delta = End.Y - Start.Y;
						if (Start.X > End.X)
						{
							delta = -delta;
						}
						string text = delta.ToString(ValueAxis.FormatString);
						strf.LineAlignment = StringAlignment.Far;
						di.DrawString(text, font, br, vp, strf, Pane.BackColor);
						if (Start.Y != 0)
						{
							text = (100 * delta / op.Y).ToString("N") + "%";
							strf.LineAlignment = StringAlignment.Near;
							di.DrawString(text, font, br, vp, strf, Pane.BackColor);
						}
					}
				}
			}
			g.SmoothingMode = SmoothingMode.None;
		}

		private string FormattedBars()
		{
			// Absolute bar count, so the label is the same whichever point is earlier.
			int ticks = Math.Abs(TimeAxis.TicksBetween(_start.X, _end.X, TimeDelta.Bars));
			return FormatPlural(ticks, "bar");
		}

		private string FormattedCalendar()
		{
			DateTime et = (_start.X > _end.X) ? _start.X : _end.X;
			DateTime st = (_start.X > _end.X) ? _end.X : _start.X;
			TimeSpan span = et - st;
			int days = span.Days;
			// Counts in the chart's period unit. Months compare only year and month, so 31 January
			// to 1 February is 1 month; weeks are whole days divided by 7. Other units fall back
			// to the TimeSpan text, e.g. 02:30:00 for two and a half hours.
			PeriodUnit unit = PeriodInfo.GetUnit(TimeAxis.Period);
			switch (unit)
			{
				case PeriodUnit.Day:
					return FormatPlural(days, "day");
				case PeriodUnit.Week:
					return FormatPlural(days/7, "week");
				case PeriodUnit.Month:
					return FormatPlural((et.Year-st.Year)*12 + et.Month - st.Month, "month");
				case PeriodUnit.Year:
					return FormatPlural(et.Year-st.Year, "year");
			}
			return span.ToString();
		}

		private string FormatPlural(int num, string unit)
		{
			string s = "{0} {1}s";
			// Only exactly 1 is singular: 1 bar, 0 bars, 3 bars.
			if (num == 1)
				s = "{0} {1}";

			return String.Format(s, num, unit);
		}
		#endregion

		public override object GetFactoryDefaultSetting(Setting setting)
		{
			// Labels are on by default for new rulers.
			if (setting == Setting.Labels)
			{
				return true;
			}
			return base.GetFactoryDefaultSetting (setting);
		}
	}
}
