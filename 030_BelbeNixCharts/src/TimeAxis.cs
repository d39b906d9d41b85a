namespace BelbeNix.Charts
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Windows.Forms;

	using BelbeNix.Charts.Data;
	using BelbeNix.Data;
	using BelbeNix.Utils;

	/// <summary>
	/// The time axis of a chart: it maps dates to horizontal pixels and back, holds the visible range
	/// and its boundaries, and zooms and scrolls.
	/// Dates first go to a "linear" position counted in bars (Time2Lin), then to pixels (Lin2Phys).
	/// Without non-linear offsets a bar is one period of visible time: hidden weekends, holidays
	/// and after-hours time take no room. When the non-linear provider (the price plot) supplies
	/// dates and offsets, a date's linear position is its offset, so point and figure, Kagi, Renko,
	/// three line break and volume-width bars get their own spacing; before the first and after
	/// the last offset date the axis carries on in visible time at the standard tick width.
	/// </summary>
	[Serializable]
	public class TimeAxis : ITimeAxis, ISerializable
	{
		#region Private Attributes

		/// <summary>Day 0 of the visible-day count; a Monday, so weekdays are days 0..4 of each week.</summary>
		private static readonly DateTime Origin = new DateTime(1900, 1, 1);

		private Chart _chart;
		private Period _period = Period.Day1;
		private ArrayList _periods = new ArrayList();
		private DateTime _startTime;
		private DateTime _endTime;
		private DateTime _startTimeBoundary;
		private DateTime _endTimeBoundary;
		private DateTime _startData = DateTime.MinValue;
		private DateTime _endData = DateTime.MinValue;
		private int _rightPadding = 5;
		private bool _useDefaultRightPadding = true;
		private int _leftPadding = 0;
		private int _minSpan = 5;
		private bool _useDefaultMinSpan = true;
		private bool _showWeekends = true;
		private bool _showHolidays = false;
		private bool _showAfterHours = true;
		private int _marketOpenHour = 10;
		private int _marketCloseHour = 16;
		private bool _showMajorGridLines = true;
		private bool _showMinorGridLines = true;
		private PenInfo _majorGridPen = new PenInfo(Color.FromArgb(0xD8, 0xD8, 0xD8));
		private PenInfo _minorGridPen = new PenInfo(Color.FromArgb(0xEC, 0xEC, 0xEC));
		private INonLinearProvider _nonLinearProvider;
		private bool _autoScroll;
		private string _chartRange = "";
		private string _chartRangePrev = "";
		/// <summary>Bars shown by the remembered default view; 0 when none is remembered.</summary>
		private double _pseudoBars;
		/// <summary>Bars between the end of the remembered default view and the end boundary.</summary>
		private double _pseudoRightBars;

		/// <summary>Set before a range is applied by hand, so the next default view is skipped once.</summary>
		public bool disableShowPseudoDefaultView;

		[NonSerialized] private ArrayList _dates;
		[NonSerialized] private ArrayList _offsets;
		[NonSerialized] private double _stdTickWidth = 1;
		[NonSerialized] private bool _time2LinValid;
		[NonSerialized] private double _linStart;
		[NonSerialized] private double _linEnd;
		[NonSerialized] private DateTime[] _holidays;
		[NonSerialized] private TimeDrawCache _timeDrawCache;
		[NonSerialized] private bool _ready;
		[NonSerialized] private double _dragLinStart;
		[NonSerialized] private double _dragLinEnd;

		#endregion Private Attributes

		#region Constructors

		public TimeAxis(Chart chart)
		{
			_chart = chart;
			_endTime = DateTime.Today;
			_startTime = _endTime.AddDays(-Preferences.ShowTicks);
			_startTimeBoundary = _startTime;
			_endTimeBoundary = _endTime;
			AddPeriod(_period);
		}

		protected TimeAxis(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(TimeAxis));
			if (_periods == null)
				_periods = new ArrayList();
			_stdTickWidth = 1;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(TimeAxis));
		}

		#endregion Constructors

		#region Properties

		public Chart Chart
		{
			get { return _chart; }
		}

		public Period Period
		{
			get { return _period; }
			set
			{
				_period = value;
				AddPeriod(value);
				InvalidateTime2Lin();
			}
		}

		public string FormatString
		{
			get { return GetFormatString(_period); }
		}

		public DateTime StartTime
		{
			get { return _startTime; }
			set { _startTime = value; RangeChanged(); }
		}

		public DateTime EndTime
		{
			get { return _endTime; }
			set { _endTime = value; RangeChanged(); }
		}

		public DateTime StartTimeBoundary
		{
			get { return _startTimeBoundary; }
			set { _startTimeBoundary = value; }
		}

		public DateTime EndTimeBoundary
		{
			get { return _endTimeBoundary; }
			set { _endTimeBoundary = value; }
		}

		/// <summary>The earliest data date; it becomes the start boundary.</summary>
		public DateTime StartData
		{
			get { return _startData; }
			set
			{
				_startData = value;
				_startTimeBoundary = value;
			}
		}

		/// <summary>The latest data date; the end boundary lies RightPadding bars after it.</summary>
		public DateTime EndData
		{
			get { return _endData; }
			set
			{
				_endData = value;
				UpdateEndBoundary();
			}
		}

		/// <summary>Widest dates the date pickers offer for the boundaries and the widgets.</summary>
		public static DateTime AbsoluteStart
		{
			get { return new DateTime(1900, 1, 1); }
		}

		public static DateTime AbsoluteEnd
		{
			get { return new DateTime(2100, 12, 31); }
		}

		public int RightPadding
		{
			get { return _useDefaultRightPadding ? Preferences.SpaceToRight : _rightPadding; }
			set
			{
				_rightPadding = value;
				UpdateEndBoundary();
			}
		}

		public bool UseDefaultRightPadding
		{
			get { return _useDefaultRightPadding; }
			set
			{
				_useDefaultRightPadding = value;
				UpdateEndBoundary();
			}
		}

		public int LeftPadding
		{
			get { return _leftPadding; }
		}

		/// <summary>The fewest bars a zoom may show.</summary>
		public int MinSpan
		{
			get { return _useDefaultMinSpan ? Preferences.MinSpan : _minSpan; }
			set { _minSpan = value; }
		}

		public bool UseDefaultMinSpan
		{
			get { return _useDefaultMinSpan; }
			set { _useDefaultMinSpan = value; }
		}

		public bool ShowWeekends
		{
			get { return _showWeekends; }
			set { _showWeekends = value; InvalidateTime2Lin(); }
		}

		public bool ShowHolidays
		{
			get { return _showHolidays; }
			set { _showHolidays = value; InvalidateTime2Lin(); }
		}

		public bool ShowAfterHours
		{
			get { return _showAfterHours; }
			set { _showAfterHours = value; InvalidateTime2Lin(); }
		}

		public int MarketOpenHour
		{
			get { return _marketOpenHour; }
			set { _marketOpenHour = value; InvalidateTime2Lin(); }
		}

		public int MarketCloseHour
		{
			get { return _marketCloseHour; }
			set { _marketCloseHour = value; InvalidateTime2Lin(); }
		}

		public bool ShowMajorGridLines
		{
			get { return _showMajorGridLines; }
			set { _showMajorGridLines = value; }
		}

		public bool ShowMinorGridLines
		{
			get { return _showMinorGridLines; }
			set { _showMinorGridLines = value; }
		}

		public PenInfo MajorGridPen
		{
			get { return _majorGridPen; }
			set { _majorGridPen = value; }
		}

		public PenInfo MinorGridPen
		{
			get { return _minorGridPen; }
			set { _minorGridPen = value; }
		}

		/// <summary>Supplies the dates and offsets of a non-linear axis (the price plot).</summary>
		public INonLinearProvider NonLinearProvider
		{
			get { return _nonLinearProvider; }
			set
			{
				_nonLinearProvider = value;
				Dates.Clear();
				Offsets.Clear();
				InvalidateTime2Lin();
			}
		}

		/// <summary>Keeps the newest bars in view as data arrives (see PerformAutoScroll).</summary>
		public bool AutoScroll
		{
			get { return _autoScroll; }
			set { _autoScroll = value; }
		}

		/// <summary>Name of the time range button last applied to this chart.</summary>
		public string ChartRange
		{
			get { return _chartRange; }
			set
			{
				_chartRangePrev = _chartRange;
				_chartRange = value;
			}
		}

		public string ChartRangePrev
		{
			get { return _chartRangePrev; }
		}

		/// <summary>True once the axis has been laid out for painting.</summary>
		public bool Ready
		{
			get { return _ready && PhysicalWidth > 0; }
		}

		internal TimeDrawCache TimeDrawCache
		{
			get
			{
				if (_timeDrawCache == null)
					_timeDrawCache = new TimeDrawCache();
				return _timeDrawCache;
			}
		}

		public int PhysicalLeft
		{
			get { return _chart.LeftMargin.VisibleWidth; }
		}

		public int PhysicalRight
		{
			get { return _chart.Width - _chart.RightMargin.VisibleWidth; }
		}

		public int PhysicalWidth
		{
			get { return PhysicalRight - PhysicalLeft; }
		}

		public float ApproxIntervalWidth
		{
			get { return GetApproxIntervalWidth(_period); }
		}

		/// <summary>Visible seconds of one day: the market hours for intraday periods with after hours hidden.</summary>
		public long SecPerDay
		{
			get { return DayLength; }
		}

		public long SecPerWeek
		{
			get { return SecPerDay * (_showWeekends ? 7 : 5); }
		}

		public long SecPerMonth
		{
			get { return SecPerWeek * 52 / 12; }
		}

		public long SecPerYear
		{
			get { return SecPerWeek * 52; }
		}

		/// <summary>Visible seconds between StartTime and EndTime.</summary>
		public long VisibleSeconds
		{
			get { return (long)(Visible(_endTime) - Visible(_startTime)); }
		}

		#endregion Properties

		#region Visible time

		private bool IsAfterHoursHidden
		{
			get { return !_showAfterHours && isIntraday() && _marketCloseHour > _marketOpenHour; }
		}

		private long DayLength
		{
			get { return IsAfterHoursHidden ? (_marketCloseHour - _marketOpenHour) * 3600L : 86400L; }
		}

		public bool isIntraday()
		{
			return _period > 0 && _period < Period.Day1;
		}

		public bool isHoliday(DateTime date)
		{
			return _holidays != null && Array.BinarySearch(_holidays, date.Date) >= 0;
		}

		/// <summary>
		/// Holidays are the weekdays between the first and the last bar of the primary data on which
		/// nothing traded.
		/// </summary>
		public void populateHolidays()
		{
			ArrayList days = new ArrayList();
			DataSet ds = _chart.PrimaryDataSet;
			if (ds != null && ds.Data != null && ds.Data.Count > 1)
			{
				Hashtable traded = new Hashtable();
				foreach (DataRow row in ds.Data)
					traded[row.Time.Date] = null;
				DateTime last = ((DataRow)ds.Data[ds.Data.Count - 1]).Time.Date;
				for (DateTime d = ((DataRow)ds.Data[0]).Time.Date; d < last; d = d.AddDays(1))
					if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && !traded.ContainsKey(d))
						days.Add(d);
			}
			_holidays = (DateTime[])days.ToArray(typeof(DateTime));
		}

		public bool IsWeekDayVisible(DateTime date)
		{
			return _showWeekends || (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday);
		}

		public bool IsDayVisible(DateTime date)
		{
			return IsWeekDayVisible(date) && (_showHolidays || !isHoliday(date));
		}

		public bool IsTimeVisible(DateTime time)
		{
			return !IsAfterHoursHidden || (time.Hour >= _marketOpenHour && time.Hour < _marketCloseHour);
		}

		/// <summary>Visible days before the given date, counted from Origin, ignoring holidays.</summary>
		private long BaseDays(DateTime date)
		{
			long n = (long)Math.Floor((date.Date - Origin).TotalDays);
			if (_showWeekends)
				return n;
			long weeks = n >= 0 ? n / 7 : (n - 6) / 7;
			long rest = n - weeks * 7;
			return weeks * 5 + Math.Min(rest, 5);
		}

		private DateTime BaseDate(long days)
		{
			if (_showWeekends)
				return Origin.AddDays(days);
			long weeks = days >= 0 ? days / 5 : (days - 4) / 5;
			return Origin.AddDays(weeks * 7 + (days - weeks * 5));
		}

		private int HolidaysBefore(DateTime date)
		{
			if (_showHolidays || _holidays == null)
				return 0;
			int i = Array.BinarySearch(_holidays, date.Date);
			return i >= 0 ? i : ~i;
		}

		private long VisibleDays(DateTime date)
		{
			return BaseDays(date) - HolidaysBefore(date);
		}

		private DateTime VisibleDayDate(long days)
		{
			DateTime d = BaseDate(days);
			long missing;
			while ((missing = days - VisibleDays(d)) > 0)
				d = BaseDate(BaseDays(d) + missing);
			while (!IsDayVisible(d))
				d = d.AddDays(1);
			return d;
		}

		/// <summary>Seconds of visible time from Origin to the given time.</summary>
		private double Visible(DateTime time)
		{
			double inDay = 0;
			if (IsDayVisible(time.Date))
			{
				inDay = time.TimeOfDay.TotalSeconds;
				if (IsAfterHoursHidden)
					inDay = Math.Max(0, Math.Min(DayLength, inDay - _marketOpenHour * 3600.0));
			}
			return VisibleDays(time) * (double)DayLength + inDay;
		}

		private DateTime FromVisible(double seconds)
		{
			long dayLength = DayLength;
			long days = (long)Math.Floor(seconds / dayLength);
			double inDay = seconds - days * (double)dayLength;
			if (IsAfterHoursHidden)
				inDay += _marketOpenHour * 3600.0;
			return VisibleDayDate(days).AddSeconds(Math.Round(inDay));
		}

		/// <summary>Visible seconds of one bar of the period.</summary>
		private double SecondsPerBar(Period period)
		{
			if (period > 0 && period < Period.Day1)
				return (double)(int)period;
			if (period <= Period.Day1)
				return DayLength;
			return (int)period / 86400.0 * (_showWeekends ? 1.0 : 5.0 / 7.0) * DayLength;
		}

		#endregion Visible time

		#region Linear positions

		private ArrayList Dates
		{
			get
			{
				if (_dates == null)
					_dates = new ArrayList();
				return _dates;
			}
		}

		private ArrayList Offsets
		{
			get
			{
				if (_offsets == null)
					_offsets = new ArrayList();
				return _offsets;
			}
		}

		/// <summary>Marks the date to position mapping as stale; the next transform rebuilds it.</summary>
		public void InvalidateTime2Lin()
		{
			_time2LinValid = false;
		}

		private void EnsureTime2Lin()
		{
			if (_time2LinValid)
				return;
			_time2LinValid = true;
			if (!_showHolidays && _holidays == null)
				populateHolidays();
			if (_nonLinearProvider != null)
			{
				double std = _stdTickWidth;
				if (_nonLinearProvider.BuildNonLinearOffsets(Dates, Offsets, ref std))
					_stdTickWidth = std > 0 ? std : 1;
			}
			if (Dates.Count == 0)
				_stdTickWidth = 1;
			_linStart = Time2Lin(_startTime);
			_linEnd = Time2Lin(_endTime);
		}

		private bool HasOffsets
		{
			get { return Dates.Count > 0 && Dates.Count == Offsets.Count; }
		}

		private double LinAt(int index)
		{
			if (_nonLinearProvider != null && _nonLinearProvider.GapMode == NonLinGap.Right)
				return index > 0 ? (double)Offsets[index - 1] : 0.0;
			return (double)Offsets[index];
		}

		private double Time2Lin(DateTime time)
		{
			double perBar = SecondsPerBar(_period);
			if (!HasOffsets)
				return Visible(time) / perBar;

			int n = Dates.Count;
			int lo = LowerBound(time);
			if (lo < n && (DateTime)Dates[lo] == time)
				return LinAt(lo);
			if (lo == 0)
				return LinAt(0) - (Visible((DateTime)Dates[0]) - Visible(time)) / perBar * _stdTickWidth;
			if (lo == n)
				return LinAt(n - 1) + (Visible(time) - Visible((DateTime)Dates[n - 1])) / perBar * _stdTickWidth;
			double a = LinAt(lo - 1), b = LinAt(lo);
			double v0 = Visible((DateTime)Dates[lo - 1]), v1 = Visible((DateTime)Dates[lo]);
			return v1 > v0 ? a + (b - a) * (Visible(time) - v0) / (v1 - v0) : a;
		}

		private DateTime Lin2Time(double lin)
		{
			double perBar = SecondsPerBar(_period);
			if (!HasOffsets)
				return FromVisible(lin * perBar);

			int n = Dates.Count;
			if (lin <= LinAt(0))
				return FromVisible(Visible((DateTime)Dates[0]) - (LinAt(0) - lin) / _stdTickWidth * perBar);
			if (lin >= LinAt(n - 1))
				return FromVisible(Visible((DateTime)Dates[n - 1]) + (lin - LinAt(n - 1)) / _stdTickWidth * perBar);
			int lo = 0, hi = n - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (LinAt(mid) <= lin) lo = mid; else hi = mid;
			}
			double a = LinAt(lo), b = LinAt(hi);
			if (b <= a)
				return (DateTime)Dates[lo];
			double v0 = Visible((DateTime)Dates[lo]), v1 = Visible((DateTime)Dates[hi]);
			return FromVisible(v0 + (v1 - v0) * (lin - a) / (b - a));
		}

		private int LowerBound(DateTime time)
		{
			int lo = 0, hi = Dates.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if ((DateTime)Dates[mid] < time) lo = mid + 1; else hi = mid;
			}
			return lo;
		}

		public double TransformTime2Lin(DateTime time)
		{
			EnsureTime2Lin();
			return Time2Lin(time);
		}

		public double TransformTime2Lin(DateTime time, Period period)
		{
			return TransformTime2Lin(time);
		}

		public DateTime TransformLin2Time(double lin, Period period)
		{
			EnsureTime2Lin();
			return Lin2Time(lin);
		}

		public int TransformLin2Phys(double lin)
		{
			EnsureTime2Lin();
			double span = _linEnd - _linStart;
			if (span <= 0)
				return PhysicalLeft;
			double x = PhysicalLeft + (lin - _linStart) * PhysicalWidth / span;
			return (int)Math.Round(Math.Max(int.MinValue / 2, Math.Min(int.MaxValue / 2, x)));
		}

		private double Phys2Lin(int position)
		{
			EnsureTime2Lin();
			if (PhysicalWidth <= 0)
				return _linStart;
			return _linStart + (position - PhysicalLeft) * (_linEnd - _linStart) / PhysicalWidth;
		}

		#endregion Linear positions

		#region ITimeAxis

		public int TransformTime(DateTime val)
		{
			return TransformLin2Phys(TransformTime2Lin(val));
		}

		public int TransformTime(DateTime val, Period period)
		{
			return TransformTime(val);
		}

		public DateTime TransformPosition(int position)
		{
			return Lin2Time(Phys2Lin(position));
		}

		/// <summary>The time of the bar slot nearest the position.</summary>
		public DateTime TransformPosition(int position, Period period)
		{
			return Lin2Time(Math.Round(Phys2Lin(position)));
		}

		public int PhysicalNonLinStart()
		{
			EnsureTime2Lin();
			return HasOffsets ? TransformLin2Phys(LinAt(0)) : TransformTime(_startData);
		}

		public int PhysicalNonLinEnd()
		{
			EnsureTime2Lin();
			return HasOffsets ? TransformLin2Phys((double)Offsets[Offsets.Count - 1]) : TransformTime(_endData);
		}

		public DateTime AddTicks(DateTime val, int number, TimeDelta tickType)
		{
			switch (tickType)
			{
				case TimeDelta.Calendar:
					if (isIntraday())
						return val.AddSeconds((double)number * (int)_period);
					return val.AddDays(number);
				case TimeDelta.Month:
					return val.AddMonths(number);
			}
			EnsureTime2Lin();
			if (HasOffsets)
			{
				int n = Dates.Count;
				int i = LowerBound(val);
				if (i < n && (DateTime)Dates[i] == val || i == n)
					i = Math.Min(i, n - 1);
				else if (i > 0)
					i--;
				int j = i + number;
				if (j >= 0 && j < n)
					return (DateTime)Dates[j];
				DateTime edge = (DateTime)Dates[j < 0 ? 0 : n - 1];
				return FromVisible(Visible(edge) + (j < 0 ? j : j - (n - 1)) * SecondsPerBar(_period));
			}
			return Lin2Time(Math.Round(Time2Lin(val)) + number);
		}

		public int TicksBetween(DateTime first, DateTime second, TimeDelta tickType)
		{
			switch (tickType)
			{
				case TimeDelta.Calendar:
					if (isIntraday())
						return (int)((second - first).TotalSeconds / (int)_period);
					return (int)Math.Round((second.Date - first.Date).TotalDays);
				case TimeDelta.Month:
					return (second.Year - first.Year) * 12 + second.Month - first.Month;
			}
			EnsureTime2Lin();
			if (HasOffsets)
				return LowerBound(second) - LowerBound(first);
			return (int)Math.Round(Time2Lin(second) - Time2Lin(first));
		}

		public void DrawTag(DrawInfo di, DateTime time, Color col)
		{
			if (_chart.TimePane != null)
				_chart.TimePane.DrawTag(di, time, col);
		}

		public string GetFormatString(Period period)
		{
			if (period >= Period.Month1)
				return "MMM yyyy";
			if (period >= Period.Day1)
				return "ddd d MMM yyyy";
			if (period >= Period.Minute1)
				return "d MMM yyyy HH:mm";
			return "d MMM yyyy HH:mm:ss";
		}

		/// <summary>Pixels one bar of the period takes at the current zoom.</summary>
		public float GetApproxIntervalWidth(Period period)
		{
			EnsureTime2Lin();
			double span = _linEnd - _linStart;
			if (span <= 0)
				return 1;
			double bars = HasOffsets ? _stdTickWidth : SecondsPerBar(period) / SecondsPerBar(_period);
			return (float)(bars * PhysicalWidth / span);
		}

		public void AddPeriod(Period period)
		{
			foreach (PeriodObj p in _periods)
				if (p.Period == period)
					return;
			_periods.Add(new PeriodObj(period));
		}

		/// <summary>Width of the narrowest bar among the periods shown on the axis.</summary>
		public float GetMinIntervalWidth()
		{
			float min = GetApproxIntervalWidth(_period);
			foreach (PeriodObj p in _periods)
				if (p.Period > 0)
					min = Math.Min(min, GetApproxIntervalWidth(p.Period));
			return min;
		}

		public double VisibleSecondsPerPixel(Period period)
		{
			return PhysicalWidth > 0 ? (double)VisibleSeconds / PhysicalWidth : 0;
		}

		#endregion ITimeAxis

		#region Range

		private void RangeChanged()
		{
			if (_time2LinValid)
			{
				_linStart = Time2Lin(_startTime);
				_linEnd = Time2Lin(_endTime);
			}
		}

		private void UpdateEndBoundary()
		{
			if (_endData != DateTime.MinValue)
				_endTimeBoundary = AddTicks(_endData, RightPadding, TimeDelta.Bars);
		}

		public void SetRange(DateTime start, DateTime end)
		{
			if (end <= start)
				return;
			_startTime = start;
			_endTime = end;
			RangeChanged();
			Invalidate();
		}

		private void SetLinRange(double start, double end)
		{
			EnsureTime2Lin();
			SetRange(Lin2Time(start), Lin2Time(end));
		}

		/// <summary>Shifts a span so it stays inside the boundaries where it fits.</summary>
		private void ScrollLin(double start, double end)
		{
			EnsureTime2Lin();
			double min = Time2Lin(_startTimeBoundary), max = Time2Lin(_endTimeBoundary);
			if (end > max)
			{
				start -= end - max;
				end = max;
			}
			if (start < min)
			{
				end += min - start;
				start = min;
			}
			SetLinRange(start, end);
		}

		private double ViewBars
		{
			get { EnsureTime2Lin(); return _linEnd - _linStart; }
		}

		public void Invalidate()
		{
			if (_chart != null)
				_chart.Invalidate();
		}

		/// <summary>Rebuilds the mapping and the tick labels before the panes paint.</summary>
		public void PreparePaint(DrawInfo di)
		{
			_time2LinValid = false;
			if (!_showHolidays)
				populateHolidays();
			EnsureTime2Lin();
			TimeDrawCache.Reset();
			TimeDrawCache.DrawInfo = di;
			if (PhysicalWidth > 0 && _endTime > _startTime)
				TimeAxisPane.BuildCache(this, TimeDrawCache);
			_ready = true;
		}

		#endregion Range

		#region Zoom and scroll

		public void ZoomIn()
		{
			ZoomIn(0.5);
		}

		/// <summary>Shows two thirds of the bars, keeping the point at the proportion of the width in place.</summary>
		public void ZoomIn(double proportion)
		{
			Zoom(proportion, 2.0 / 3.0);
		}

		public void ZoomOut()
		{
			ZoomOut(0.5);
		}

		public void ZoomOut(double proportion)
		{
			Zoom(proportion, 1.5);
		}

		private void Zoom(double proportion, double factor)
		{
			double bars = ViewBars;
			double newBars = Math.Max(bars * factor, Math.Max(MinSpan, 1) * (HasOffsets ? _stdTickWidth : 1));
			if (factor < 1 && newBars >= bars)
				return;
			double pivot = _linStart + bars * proportion;
			double start = pivot - newBars * proportion;
			ScrollLin(start, start + newBars);
		}

		public void ZoomInToPhysicalRange(int left, int right)
		{
			double start = Phys2Lin(left), end = Phys2Lin(right);
			double minBars = Math.Max(MinSpan, 1) * (HasOffsets ? _stdTickWidth : 1);
			if (end - start < minBars)
			{
				double mid = (start + end) / 2;
				start = mid - minBars / 2;
				end = mid + minBars / 2;
			}
			SetLinRange(start, end);
		}

		public void MoveLeft()
		{
			MoveLin(-Math.Max(1, ViewBars / 10));
		}

		public void MoveRight()
		{
			MoveLin(Math.Max(1, ViewBars / 10));
		}

		public void PageLeft()
		{
			MoveLin(-ViewBars);
		}

		public void PageRight()
		{
			MoveLin(ViewBars);
		}

		public void MoveBars(int bars)
		{
			MoveLin(bars * (HasOffsets ? _stdTickWidth : 1));
		}

		public void MoveStart()
		{
			double bars = ViewBars;
			double start = Time2Lin(_startTimeBoundary);
			SetLinRange(start, start + bars);
		}

		public void MoveEnd()
		{
			double bars = ViewBars;
			double end = Time2Lin(_endTimeBoundary);
			SetLinRange(end - bars, end);
		}

		private void MoveLin(double delta)
		{
			ScrollLin(_linStart + delta, _linEnd + delta);
		}

		public void StartDrag()
		{
			EnsureTime2Lin();
			_dragLinStart = _linStart;
			_dragLinEnd = _linEnd;
		}

		/// <summary>Dragging right by dx pixels brings earlier bars into view.</summary>
		public void UpdateDrag(int dx)
		{
			if (PhysicalWidth <= 0)
				return;
			double delta = dx * (_dragLinEnd - _dragLinStart) / PhysicalWidth;
			ScrollLin(_dragLinStart - delta, _dragLinEnd - delta);
		}

		/// <summary>With AutoScroll on, a view that ended at the last bars follows the end boundary.</summary>
		public void PerformAutoScroll()
		{
			if (!_autoScroll || _endTime >= _endTimeBoundary)
				return;
			MoveEnd();
		}

		/// <summary>Shows the given number of bars up to the end boundary.</summary>
		public void ShowBoundaryFromNow(int bars)
		{
			if (bars <= 0)
				return;
			SetRange(AddTicks(_endTimeBoundary, -bars, TimeDelta.Bars), _endTimeBoundary);
		}

		public void SetShowBars(int bars)
		{
			ShowBoundaryFromNow(bars);
			SetPseudoDefault();
		}

		/// <summary>Remembers the current view, as bars shown and bars left to the end boundary.</summary>
		public void SetPseudoDefault()
		{
			EnsureTime2Lin();
			_pseudoBars = _linEnd - _linStart;
			_pseudoRightBars = Math.Max(0, Time2Lin(_endTimeBoundary) - _linEnd);
		}

		/// <summary>Shows the remembered view, or the default number of bars up to the end boundary.</summary>
		public void ShowPseudoDefaultView()
		{
			if (disableShowPseudoDefaultView)
			{
				disableShowPseudoDefaultView = false;
				return;
			}
			if (_pseudoBars <= 0)
			{
				ShowBoundaryFromNow(Preferences.ShowTicks);
				return;
			}
			EnsureTime2Lin();
			double end = Time2Lin(_endTimeBoundary) - _pseudoRightBars;
			SetLinRange(end - _pseudoBars, end);
		}

		/// <summary>The date of the primary data bar nearest the date: at or after it for a positive direction.</summary>
		public DateTime getNearestPlotDate(DateTime date, int direction)
		{
			DataSet ds = _chart.PrimaryDataSet;
			if (ds == null || ds.Data == null || ds.Data.Count == 0)
				return date;
			int i = ds.Data.FindTimeNear(date, direction > 0 ? FindMode.AtOrAfter : FindMode.AtOrBefore);
			i = Math.Max(0, Math.Min(ds.Data.Count - 1, i));
			return ((DataRow)ds.Data[i]).Time;
		}

		#endregion Zoom and scroll

		#region Dialogs

		public DialogResult ShowProperties(IWin32Window owner)
		{
			return _chart.TimePane.ShowProperties(owner);
		}

		public DialogResult ChangeSpaceToRight(IWin32Window owner)
		{
			using (FormSpaceToRight dlg = new FormSpaceToRight())
			{
				dlg.TimeAxis = this;
				DialogResult result = dlg.ShowDialog(owner);
				Invalidate();
				return result;
			}
		}

		#endregion Dialogs
	}
}
