/*
 * Builds and paints the chart's horizontal time axis: two rows of tick labels and dates, with a
 * scroll bar beneath them. BuildCache picks the finest tick period whose labels fit the visible
 * width. It then walks from a start time aligned to that period until one step past the end time,
 * recording ticks, labels and grid positions in a TimeDrawCache. Paint maps those row-coded items
 * to pixels and draws them, and PaintGrid draws the vertical grid lines over a pane. The scroll
 * bar works on a 0..5000 scale against the axis boundaries: scrolling sets the axis range, and
 * CheckControlPositions moves the bar back in line with the range unless a scroll is in progress.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.Controls;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
	#region TimeDrawCache

	/// <summary>
	/// Holds axis primitives in relative form: x is a pixel position and y is a row code (0 to 3)
	/// that TimeAxisPane.MapHeight turns into pixels. BuildCache fills it and Paint/PaintGrid read
	/// it. Reset empties the three lists but keeps DrawInfo.
	/// </summary>
	internal class TimeDrawCache
	{
		#region Fields
		internal IList 	Lines;
		internal IList	Strings;
		internal IList 	GridLines;
		/// <summary>
		/// Used by DrawIfRoom to measure label text. It is null after construction, so it must be
		/// set before BuildCache reaches DrawIfRoom; otherwise the measurement throws, the
		/// exception is caught there, and the leading label is not added.
		/// </summary>
		internal DrawInfo DrawInfo;
        #endregion Fields;

        #region Construction

        internal TimeDrawCache()
		{
			DrawInfo = null;
			Lines = new ArrayList();
			Strings = new ArrayList();
			GridLines = new ArrayList();
		}
        #endregion Construction

        #region Methods

        internal void Reset() 
		{
			Lines.Clear();
			Strings.Clear();
			GridLines.Clear();
		}
		internal void DrawLine(int x1, int y1, int x2, int y2) 
		{
			Lines.Add(new TimeLineItem(x1,y1,x2,y2));
		}
		/// <summary>
		/// Returns the new item so the caller can set its RightClip once the next label's x
		/// position is known.
		/// </summary>
		internal TimeStringItem DrawString(string str, int x1, int y1) 
		{
			TimeStringItem strItem = new TimeStringItem(str,x1,y1);
			Strings.Add(strItem);
            return strItem;
		}
		internal void DrawGrid(int x, bool major) 
		{
			GridLines.Add(new TimeGridItem(x,major));
		}
       

        #endregion Methods

        #region Paint

        /// <summary>
        /// An item marked Major is drawn with the minor pen when only minor lines are enabled,
        /// because the else-if catches it. Each line spans the full height of the pane's draw area,
        /// and the clip set here stays on the Graphics.
        /// </summary>
        internal void PaintGrid(DrawInfo di, Pane pane)
		{
			// Nothing to do early if no grids
			if (!pane.TimeAxis.ShowMinorGridLines && !pane.TimeAxis.ShowMajorGridLines) return;

			Graphics g = di.Graphics;
			Rectangle rect = pane.DrawArea;
			g.SetClip(rect);
			using (Pen majorPen = di.CreatePen(pane.TimeAxis.MajorGridPen))
			{
				using (Pen minorPen = di.CreatePen(pane.TimeAxis.MinorGridPen))
				{
					foreach(TimeGridItem gridItem in GridLines)
					{
						if(gridItem.Major && pane.TimeAxis.ShowMajorGridLines)
							g.DrawLine(majorPen, gridItem.X, rect.Top, gridItem.X, rect.Bottom);
						else if(pane.TimeAxis.ShowMinorGridLines)
							g.DrawLine(minorPen, gridItem.X, rect.Top, gridItem.X, rect.Bottom);
					}
				}
			}
		} 
        #endregion Paint

    }

	#region Items

	/// <summary>
	/// Start and End carry row codes in Y, not pixels; Paint converts them through MapHeight.
	/// </summary>
	internal class TimeLineItem
	{
		public Point	Start;
		public Point	End;
		public TimeLineItem(int x1, int y1, int x2, int y2) 
		{
			Start = new Point(x1, y1);
			End   = new Point(x2, y2);
		}
	}

	internal class TimeStringItem
	{
		public string	String;
		public Point	Location;
		/// <summary>
		/// -1 means no right limit, so StringRect lets the label use the whole physical width of
		/// the axis.
		/// </summary>
		public int		RightClip = -1;
		public TimeStringItem(string str, int x, int y)
		{
			String = str;
			Location = new Point(x,y);
		}
	}
	internal class TimeGridItem
	{
		public	int		X;
		public	bool	Major;
		public TimeGridItem(int x, bool major)
		{
			X = x;
			Major = major;
		}
	}
	#endregion

    #region TimeAxisPane
    /// <summary>
    /// A fixed-height pane whose height is always _rowHeight * _rows + ScrollBarHeight. The setter
    /// of Height discards any value it is given.
    /// </summary>
    [Serializable()]
	public class TimeAxisPane : Pane, ISerializable
	{

        #region Fields
        /// <summary>
        /// Created in AddFormControls and set to null in RemoveFormControls. CheckControlPositions
        /// reads it without a null check, so that method is only valid between those two calls.
        /// </summary>
        [NonSerialized]
        private HScrollBarEx	    scrollBar;
		/// <summary>
		/// Stays true while scrollBar_Scroll changes the axis range. Any CheckControlPositions call
		/// made meanwhile only repositions the bar and does not rewrite its Value or LargeChange
		/// from the range being set.
		/// </summary>
		[NonSerialized]
        private bool	            _suppressScrollbarUpdate = false;

		private	int		            _rowHeight = 16;
		private	int		            _scrollHeight = DefScrollHeight;
		/// <summary>
		/// Row 0 holds the ticks and time labels and row 1 the date labels. For example, with a 15
		/// px row height and a visible bar, the height is 15*2+16 = 46.
		/// </summary>
		private	int		            _rows = 2;
		private	bool	            _showTags = true;
		private	bool	            _scrollBarVisible = true;

		private static int          DefScrollHeight = 16;

        #endregion Fields

        #region Construction

        public TimeAxisPane(Chart chart) : base(chart)
		{
            // The row height follows the measured height of Arial 9 text, so it scales with the
            // display's text metrics.
            _rowHeight = TextRenderer.MeasureText("Q", new Font("Arial",9)).Height;
        }

        protected TimeAxisPane(SerializationInfo info, StreamingContext context) : base(info,context)
		{
			Serialization.DeSerialize(this,info,context,typeof(TimeAxisPane));
            // Measured again after deserialisation, so the row height always matches current text
            // metrics rather than any stored value.
            _rowHeight = TextRenderer.MeasureText("Q", new Font("Arial", 9)).Height;
        }
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info,context);
			Serialization.Serialize(this,info,context,typeof(TimeAxisPane));
		}
        #endregion Construction

        #region Properties
        #endregion Properties


        /// <summary>
        /// Changing visibility changes Height. The panes are therefore re-laid out around a resize
        /// anchor, set before scaling, and then repainted.
        /// </summary>
        public bool ScrollBarVisible
		{
			get { return _scrollBarVisible; }
			set 
			{ 
				if (_scrollBarVisible != value) 
				{ 
					_scrollBarVisible = value;
					Chart.Panes.SetResizeAnchor();
					Chart.Panes.ScalePanes();
					InvalidateAll();
				}
			}
		}
		public  int    ScrollBarHeight 
		{
			get 
			{ 
				// A hidden bar adds nothing to Height, so the pane shrinks to just its label rows.
				if (!_scrollBarVisible) 
					return 0;
				else 
					return _scrollHeight; 
			}
		}
		public int RowHeight 
		{
			get { return _rowHeight; }
			// Only repaints; unlike ScrollBarVisible, it does not ask the pane collection to
			// rescale.
			set 
			{ 
				_rowHeight = value; 
				InvalidateAll();
			}
		}
		
		
		#region Pane implementation
		
		public override string	TypeName				
		{ 
			get{ return "Time Axis"; }
		}
		
		public override bool FixedHeight
		{
			get { return true; }
		}
		/// <summary>
		/// Always true because FixedHeight is true, so the axis stays on screen when another pane
		/// is maximised.
		/// </summary>
		public override bool ShowIfAnotherPaneMaximised { get { return FixedHeight; } }
		public override int MinHeight
		{
			// Equal to Height, so the layout can never shrink this pane below its computed size.
			get { return Height; }
		}

		public override int Height
		{
			get { return _rowHeight*_rows + ScrollBarHeight; }
			set { /* Ignore */ }
		}

		public bool ShowTags 
		{
			get { return _showTags; }
			set { _showTags = value; InvalidateAll(); }
		}

        /// <summary>
        /// For printing the scroll height becomes 0, so Height drops to the label rows even when
        /// the bar is marked visible. Passing false restores the default height.
        /// </summary>
        public override void AdjustHeightForPrint(bool print)
        {
            _scrollHeight = print ? 0 : DefScrollHeight;
        }
        public override DialogResult ShowProperties(System.Windows.Forms.IWin32Window owner)
		{
			// ManageDialogs(true) and ManageDialogs(false) bracket the modal dialog; the disposal
			// of the dialog happens between them.
			Chart.ManageDialogs(true);

			DialogResult retVal;
			using (TimeAxisProperties dlg = new TimeAxisProperties())
			{
				dlg.TimeAxisPane = this;
				retVal = dlg.ShowDialog(owner);
			}
			Chart.ManageDialogs(false);

			return retVal;
		}

		public override void PaintCrosshair(DrawInfo di, Point mouse)
		{
			// Only strictly inside the draw area; a pointer on either edge draws no tag.
			if ( (mouse.X > DrawArea.Left) && (mouse.X < DrawArea.Right) )
			{
				DateTime t = TimeAxis.TransformPosition(mouse.X);
				DrawTag(di, t, Color.FromArgb(0xdd, 0xdd, 0xdd));
			}
		}
		/// <summary>
		/// Both public overloads return early when tags are off. They convert the coordinate they
		/// are given into the other one through the axis and then share the private drawer.
		/// </summary>
		public void DrawTag(DrawInfo di, DateTime time, Color col) 
		{
			if (!_showTags) return;

			int pos = TimeAxis.TransformTime(time);
			DrawTag(di, pos, time, col);
		}
		public void DrawTag(DrawInfo di, int pos, Color col) 
		{
			if (!_showTags) return;
			
			DateTime time = TimeAxis.TransformPosition(pos);

			DrawTag(di, pos, time, col);
		}
		/// <summary>
		/// Draws in the second row, clipped to the axis width and to the two label rows. It first
		/// draws 13 one-pixel vertical lines for x = -6..6, each running from textTop-6+|x| to
		/// textTop: 6 px tall at the centre and empty at the ends, so together they form a triangle
		/// pointing up at pos. It then draws a filled box centred on pos holding the time in a
		/// contrasting colour. Any exception is swallowed, which can leave a tag partly drawn.
		/// </summary>
		private void DrawTag(DrawInfo di, int pos, DateTime time, Color col) 
		{
            try
            {

                Graphics g = di.Graphics;

                TimeAxis timeAxis = TimeAxis;

                int top = Top;
                int textTop = Top + _rowHeight;
                int bottom = Top + _rowHeight * 2;
                g.SetClip(new Rectangle(timeAxis.PhysicalLeft, top, timeAxis.PhysicalRight - timeAxis.PhysicalLeft, bottom - top));


                using (Brush textBrush = di.CreateContrastBrush(col))
                {
                    using (Font normFont = new Font("Arial", 9))
                    {
                        using (Brush tagBrush = new SolidBrush(col))
                        {
                            using (Pen tagPen = di.CreatePen(col))
                            {
                                String strTime = time.ToString(timeAxis.FormatString);
                                SizeF strSize = g.MeasureString(strTime, normFont);

                                for (int x = -6; x <= 6; x++)
                                {
                                    g.DrawLine(tagPen, pos + x, textTop - 6 + (Math.Abs(x)), pos + x, textTop);
                                }
                                g.FillRectangle(tagBrush, pos - strSize.Width / 2, textTop + 1, strSize.Width, _rowHeight - 1);
                                g.DrawString(strTime, normFont, textBrush, pos - strSize.Width / 2, textTop);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
		}

		/// <summary>
		/// Draws whatever TimeAxis.TimeDrawCache holds, so BuildCache must have filled it for the
		/// current range. If drawing a cached item throws, the remaining items are skipped, but the
		/// row separator and margins are still painted.
		/// </summary>
		public override void Paint(DrawInfo di)
		{
			Graphics g = di.Graphics;
			TimeAxis timeAxis = TimeAxis;

			TimeDrawCache cache = TimeAxis.TimeDrawCache;
			g.SetClip(DrawArea);
			using (Font normFont = new Font("Arial",9))
			using (Pen majorPen  = di.CreatePen(TimeAxis.MajorGridPen))
			using (Pen minorPen  = di.CreatePen(TimeAxis.MinorGridPen))
			using (Pen linePen   = di.CreateContrastPen(BackColor))
			using (Brush strBrush= di.CreateContrastBrush(BackColor))
			using (StringFormat sf = new StringFormat())
			{
				sf.Trimming = StringTrimming.None;

				try 
				{
					foreach (TimeLineItem lineItem in cache.Lines)
					{
						Point start = MapHeight(lineItem.Start);
						Point end = MapHeight(lineItem.End);
						g.DrawLine(linePen, start, end);
					}
					foreach(TimeStringItem strItem in cache.Strings)
					{
						// Keeps extreme x values out of StringRect, where RightClip minus X could
						// overflow.
						if(strItem.Location.X > int.MinValue && strItem.Location.X < int.MaxValue)
						{
							Rectangle dest = StringRect(strItem);
							g.DrawString(strItem.String, normFont, strBrush,(RectangleF)dest, sf); 
						}
					}
				}
				catch (Exception e)
				{

				}
				
			
				// horiz lines
				for (int yy = 1;yy<_rows; yy++)
				{
					// With _rows = 2 this draws a single separator, at Top + _rowHeight, between
					// the time row and the date row.
					g.DrawLine(linePen, timeAxis.PhysicalLeft, Top+yy*_rowHeight, timeAxis.PhysicalRight, Top+yy*_rowHeight);
				}

				if (di.DrawControls == true)
				{
					// The margins are filled once shifted up one pixel and then again in place, so
					// the pixel row just above the pane is covered as well. The left margin then
					// gets a dark edge line.
					g.TranslateTransform(0,-1);
					g.SetClip(PaneArea);
					if (Chart.LeftMargin.Visible)
					{
						g.FillRectangle(SystemBrushes.Control, Chart.LeftMargin.DrawArea(this));
					}
					if (Chart.RightMargin.Visible)
					{
						g.FillRectangle(SystemBrushes.Control, Chart.RightMargin.DrawArea(this));
					}
					g.TranslateTransform(0,1);
					g.SetClip(PaneArea);
					if (Chart.LeftMargin.Visible)
					{
						g.FillRectangle(SystemBrushes.Control, Chart.LeftMargin.DrawArea(this));
						g.DrawLine(SystemPens.ControlDark, Chart.LeftMargin.Right-1, Top, Chart.LeftMargin.Right-1, Bottom);
					}
					if (Chart.RightMargin.Visible)
					{
						g.FillRectangle(SystemBrushes.Control, Chart.RightMargin.DrawArea(this));
					}
				}
				else
				{
					// Without controls the margins are not filled; only their inner edges are
					// drawn, using the contrast pen.
					g.SetClip(PaneArea);
					if (Chart.LeftMargin.Visible)
					{
						g.DrawLine(linePen, Chart.LeftMargin.Right-1, Top, Chart.LeftMargin.Right-1, Bottom);
					}
					if (Chart.RightMargin.Visible)
					{
						g.DrawLine(linePen, Chart.RightMargin.Left, Top, Chart.RightMargin.Left, Bottom);
					}
				}
			}

		}
		/// <summary>
		/// The label is limited to the space before the next label: an item at x=100 with RightClip
		/// 160 gets a 60 px wide, one-row-high rectangle. DrawString clips the text to this
		/// rectangle.
		/// </summary>
		private Rectangle StringRect(TimeStringItem item)
		{
			int width = (item.RightClip==-1)? TimeAxis.PhysicalWidth:item.RightClip-item.Location.X;
			return new Rectangle(MapHeight(item.Location),new Size(width,_rowHeight));

		}
		/// <summary>
		/// Row codes: 0 maps to Top (tick start), 1 to a third of a row down (the end of a short
		/// tick), 2 to Top+_rowHeight (start of the date row), and 3 or more to
		/// Top+_rowHeight*(code-1). For example, with Top=100 and _rowHeight=15, the codes 0..3 map
		/// to 100, 105, 115 and 130.
		/// </summary>
		private Point MapHeight(Point value)
		{
			int y;
			switch (value.Y)
			{
				case 0:	
					y = Top;	// Hours
					break;
				case 1:	
					y = Top + _rowHeight/3;	// Half Hours
					break;
				default:
					y = Top + _rowHeight*(value.Y-1);
					break;
			}

			return new Point(value.X,y);

		}
		/// <summary>
		/// Runs in two phases. First, a chain of WillFit tests from coarse to fine picks the range;
		/// each later test that passes overrides the earlier ones, so the finest fitting period
		/// wins along with its label formats and aligned start. Second, the method steps from that
		/// start, recording grid lines, ticks and labels for every visible boundary, and finally
		/// adds labels for the section cut off at the left edge.
		/// </summary>
		internal static void BuildCache(TimeAxis timeAxis, TimeDrawCache cache)
		{
			const int relHours		= 0;
			const int relHalfHours	= 1;
			const int relDates		= 2;
			const int relDateBottom	= 3;

			DateTime startTime 		= timeAxis.StartTime;
            DateTime endTime 		= timeAxis.EndTime;
			DateTime cur		= startTime;
			bool	oldShowWeekends = timeAxis.ShowWeekends;

			int width = timeAxis.Chart.Width;

            // For intraday axes, the holiday list and the time-to-pixel mapping are refreshed
            // before any position is computed below.
            if(timeAxis.isIntraday()) 
            {
                timeAxis.populateHolidays();
                timeAxis.InvalidateTime2Lin();
                timeAxis.VisibleSecondsPerPixel(timeAxis.Period);
            }
            

			int roundedRow = 1;

			DateTime stopTime;
			Period range = Period.Year5;
			string timeString="", dateString="", stringEx="";
			bool	lastColFmt	= false;

			// As a FIRST RUN, determine the format type to be used. This is slightly complex and requires more
			// than a little intuition. Ideally, days should only be drawn if they fit at least once on the scale.
			// other points of note...
			// - March 10th is a Thursday, January 20th is a Wednesday
			// - months have 4, 2 or 0 Wednesdays, with 4 being the most common. Similar for Thursdays & Mondays.
			// - the width of all four letter days is the same. Three letter day always 2 smaller (4 per screen)
			// - a day is considered to fit if the middle two letters fit within allowed space
			range = Period.Year5;
			timeString = "\"'\"yy";
            dateString = "yyyy";
            // Default five-year range: the start is aligned down to a multiple of five years, so a
            // start year ending in 3 aligns to the year ending in 0 before it.
            stopTime = new DateTime(((startTime.Year/5)*5), 1, 1, 0, 0, 0);
			if (WillFit(21, timeAxis.SecPerYear, Common.Period.CalendarYear, timeAxis))
			{
				range = Common.Period.CalendarYear;
				timeString = "\"'\"yy";
				dateString = "yyyy";
				stopTime = new DateTime(startTime.Year, 1, 1, 0, 0, 0);
			}
			if (WillFit(27, timeAxis.SecPerMonth * 3, Common.Period.CalendarQuarter, timeAxis))
			{
				range = Common.Period.CalendarQuarter;
				timeString = "MMM";
				dateString = "yyyy";
				stopTime = new DateTime(startTime.Year, 1, 1, 0, 0, 0);
			}
			// If a 14 px label fits but a 27 px label does not, lastColFmt cuts each label to its
			// first character.
			if (WillFit(14, timeAxis.SecPerMonth, Common.Period.CalendarMonth, timeAxis))
			{
				range = Common.Period.CalendarMonth;
				if (!WillFit(27, timeAxis.SecPerMonth, Common.Period.CalendarMonth, timeAxis))
					// if can't fit three letter day, then restrict to first day in month
					lastColFmt = true; 
				timeString = "MMM";
				dateString = "yyyy";
				stopTime = new DateTime(startTime.Year, startTime.Month, 1, 0, 0, 0);
			}
			if (WillFit(20, timeAxis.SecPerWeek, Common.Period.TimeWeek, timeAxis))
			{
				range = Common.Period.TimeWeek;
				timeString = "d ";	
				dateString = "MMMM \"'\"yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
				// Weekly ticks start on the Monday on or before the start day.
				while (stopTime.DayOfWeek != DayOfWeek.Monday)
					stopTime = stopTime.AddDays(-1);
			}
			if (WillFit(19, timeAxis.SecPerDay, Common.Period.TimeDay, timeAxis))
			{
				range = Common.Period.TimeDay;
				timeString = "d ";	
				dateString = "MMMM \"'\"yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
			}
			// The six-hour range is only considered when after-hours times are shown. The hour is
			// floored to a multiple of six, so a start at hour 14 aligns to 12.
			if (WillFit(19, 21600, Common.Period.TimeHour, timeAxis) && timeAxis.ShowAfterHours) 
			{
				range = Period.Hour6; 
				timeString = "H ";
				dateString = "d MMM \"'\"yy";
				if (WillFit(36, 21600, Common.Period.TimeHour, timeAxis)) 
				{
					timeString = "H:mm";
				}
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, (startTime.Hour/ 6) * 6 , 0,0);
			}
			// The two-hour range, and the fifteen-minute range below, are only used when the axis
			// period is exactly that period.
			if (timeAxis.Period == Period.Hour2 && WillFit(19, 7200, Common.Period.Time2Hours, timeAxis))
			{
				range = Common.Period.Time2Hours; 
				timeString = "H ";
				dateString = "d MMM \"'\"yy";
				if (WillFit(36, 7200, Common.Period.Time2Hours, timeAxis)) 
				{
					timeString = "H:mm";
				}
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, (startTime.Hour/ 2) * 2 , 0,0);
			}
			if (WillFit(19, 3600, Common.Period.TimeHour, timeAxis))
			{
				range = Common.Period.TimeHour;
				timeString = "H ";
				dateString = "d MMM \"'\"yy";
				if (WillFit(36, 3600, Common.Period.TimeHour, timeAxis))
				{
					timeString = "H:mm";
				}
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0,0);
			}
			if (timeAxis.Period == Period.Minute15 && WillFit(19, 900, Common.Period.Time15Minutes, timeAxis)) // new 15 min per second granularity
			{
				range = Common.Period.Time15Minutes;
				timeString = "mm";
				dateString = "H:mm d/M/yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, (startTime.Minute/15)*15, 0);
			}
			if (WillFit(19, 600, Common.Period.Time10Minutes, timeAxis)) // new 10 min per second granularity
			{
				range = Common.Period.Time10Minutes;
				timeString = "mm";
				dateString = "H:mm d/M/yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, (startTime.Minute/10)*10, 0);
			}
			if (WillFit(19, 60, Period.Minute1, timeAxis))
			{
				range = Period.Minute1; // now a time period
				timeString = "mm";
				dateString = "H:mm d/M/yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0);
			}
			if (WillFit(19, 10, Period.Second10, timeAxis)) // allows seconds display on xaxis
			{
				range = Period.Second10; // now a time period
				timeString = "ss";
				dateString = "H:mm d/M/yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, (startTime.Second / 10 ) * 10);
			}
			if (WillFit(19, 1, Period.Second1, timeAxis)) // allows seconds display on xaxis
			{
				range = Period.Second1; // now a time period
				timeString = "ss";
				dateString = "H:mm:ss d/M/yy";
				stopTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second);
			}

			// Tracks the last boundary at or left of the visible edge; its labels are placed at
			// the end, after the loop.
			DateTime overrideTopDate = stopTime;
			int		lastMonthPixel = int.MinValue;
			int		lastDatePixel = int.MinValue;
			int		displayXPos = timeAxis.PhysicalLeft;
			int		posX;
			int		lastPosX;
			DateTime	date; 
			bool	new_month = false;
			bool	isTimeGrouping = false; // denotes that the closing time interval has been reached
			long	lastWeek = -1;
			TimeStringItem dateItem=null;
			TimeStringItem timeItem=null;
			cur = stopTime;
			// Build cache using determined range
			while (cur < endTime || !isTimeGrouping)
			{
				// Whole days since DateTime.MinValue divided by 7. Since DateTime.MinValue is a
				// Monday, this week number changes on Mondays.
				long week = cur.Ticks / 864000000000L / 7;

				if (cur >= endTime) 
					isTimeGrouping = true;

				posX = timeAxis.TransformTime(cur);
				lastPosX = posX;
				// In weekly mode, the month divider and its date label go to the first of the
				// month rather than to the Monday tick that follows it.
				if (new_month && range == Common.Period.TimeWeek) 
				{
					lastPosX = timeAxis.TransformTime(new DateTime(cur.Year, cur.Month, 1, 0,0,0));	// This is the first day of the month
				}

				// Boundaries at or left of the edge are not drawn; only the last one is
				// remembered, to position the leading labels.
				if (posX <= timeAxis.PhysicalLeft) 
				{ // Save outside area, so we can have this drawn to appropriate position below
					displayXPos = posX;
					overrideTopDate = cur;
					lastWeek = cur.Ticks / 864000000000L / 7; 
				}
				else 
				{
					// The first visible month change becomes the right limit for the leading date
					// label.
					if (lastMonthPixel == int.MinValue && new_month)
						lastMonthPixel = lastPosX;

					if (lastDatePixel == int.MinValue) 
						lastDatePixel = posX;

					// draw grid
					// Daily: once a week
					bool major = new_month;
					// In daily mode a grid line is major when the week number changes; in every
					// other range it is major when new_month is set.
					if (range == Common.Period.TimeDay)
						major = (week != lastWeek);
					cache.DrawGrid(posX, major);

					// Draw Month & Year titles right aligned
					if (new_month) 
					{
						// A month change draws a divider through the date row, closes the previous
						// date label at this x, and starts the new label one pixel to the right.
						cache.DrawLine(lastPosX, relDates, lastPosX, relDateBottom);
						if (dateItem != null) (dateItem).RightClip = lastPosX;
						dateItem = cache.DrawString(cur.ToString(dateString), lastPosX+1, relDates);
					}
					// Ticks 
					// larger for change of week when in daily mode
					if (range != Common.Period.TimeDay || cur.DayOfWeek == System.DayOfWeek.Monday || week != lastWeek)
						cache.DrawLine(posX, relHours, posX, relDates);
					else
						cache.DrawLine(posX, relHours, posX, roundedRow);
														
					// text
					stringEx = cur.ToString(timeString);
					if (lastColFmt)
						stringEx = stringEx.Substring(0,1);
					if (timeItem != null) (timeItem).RightClip = posX;
					timeItem = cache.DrawString(stringEx, posX+1, relHours);
				}

				// Advances one step at a time and keeps stepping past invisible days and times.
				// new_hour ORs together every boundary crossed along the way, so a change that
				// happens on a skipped step still counts. For example, in daily mode with weekends
				// hidden, if a month ends on a Friday, the Saturday step sets the flag and the
				// Monday tick gets the divider.
				bool new_hour = false;

				do
				{
					switch (range) 
					{
						case Period.Hour6: // 6 Hours
							date = cur.AddHours(6);
							// new_month names the change of whatever unit the date row shows in
							// the current range: a day, an hour, a ten-minute block, a year, and
							// so on.
							new_month = (date.Day != cur.Day);
							// don't have weekend incrememt for Weekends Only display
							if (!timeAxis.ShowWeekends && (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday))
								new_month = false;
							break;
						case Common.Period.Time2Hours: // 2 Hours
							date = cur.AddHours(2);
							new_month = (date.Day != cur.Day);
							// don't have weekend incrememt for Weekends Only display
							if (!timeAxis.ShowWeekends && (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday))
								new_month = false;
							break;
						case Common.Period.TimeHour: // 1 Hour
							date = cur.AddHours(1);
							new_month = (date.Day != cur.Day);
							// don't have weekend incrememt for Weekends Only display
							if (!timeAxis.ShowWeekends && (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday))
								new_month = false;
							break;
						case Common.Period.Time15Minutes : // 15 Minutes
							date = cur.AddMinutes(15); 
							new_month = (date.Hour != cur.Hour);
							break;
						case Common.Period.Time10Minutes : // 10 Minutes
							date = cur.AddMinutes(10); 
							new_month = (date.Hour != cur.Hour);
							break;
						case Period.Minute1 : // 1 Minute
							date = cur.AddMinutes(1); 
							new_month = (date.Minute/10 != cur.Minute/10); // add format for minutes 
							break;
						case Period.Second10 : // 10 Seconds
							date = cur.AddSeconds(10);
							new_month = (date.Minute != cur.Minute); 
							break;
						case Period.Second1 : // 1 Seconds
							date = cur.AddSeconds(1); 
							new_month = (date.Second/10 != cur.Second/10); // add format for seconds 
							break;
						case Common.Period.TimeDay: // 1 Day
							date = cur.AddDays(1); 
							new_month = (date.Month != cur.Month);
							break;
						// weekends only, period set to one day but must increment by 7 to account for skipping
						// weekends, which is automatic handled by DateTime.AddDays
						case Common.Period.TimeWeek: // 1 week
							// Steps to the Monday of the following week; for axes finer than
							// daily, it then moves forward past holidays.
							date = GetPeriodFirstDay(cur.AddDays(7), timeAxis, Common.Period.TimeWeek); // handing gridlines on weekends only day periods were weeks are not on start of month boundary 
							new_month = (date.Month != cur.Month);
							break;
						case Common.Period.CalendarMonth: // 31 days (not guaranteed to be a month)
							date = GetPeriodFirstDay(cur.AddMonths(1), timeAxis, Common.Period.CalendarMonth);
							new_month = (date.Year != cur.Year);
							break;
						case Common.Period.CalendarQuarter: // 93 days (not guaranteed to be a quarter)
							date = GetPeriodFirstDay(cur.AddMonths(3), timeAxis, Common.Period.CalendarQuarter); 
							new_month = (date.Year != cur.Year);
							break;
						case Common.Period.CalendarYear: // 372 days (not guaranteed to be a year)
							date = GetPeriodFirstDay(cur.AddYears(1), timeAxis, Common.Period.CalendarYear);
							// Year ticks mark five-year blocks in the date row, and the five-year
							// range below marks 25-year blocks.
							new_month = (date.Year/5 != cur.Year/5);
							break;
						case Period.Year5: // 1860 days (not guaranteed to be a five)
							date = GetPeriodFirstDay(cur.AddYears(5), timeAxis, Period.Year5);
							new_month = (date.Year/25 != cur.Year/25);
							break;
						default:
							date = cur.AddYears(5);
							break;
					}
					cur = date;

					new_hour |= new_month;

				} while ( ((range <= Common.Period.TimeDay) && !timeAxis.IsDayVisible(cur)) || (range <= Period.Hour6 && !timeAxis.IsTimeVisible(cur)));
				new_month = new_hour;
				lastWeek = week;

			}
			// Date For End Ticks

			// Draw Overlapping dates for previous section
			stringEx = overrideTopDate.ToString(timeString);
			if (lastColFmt)
				stringEx = stringEx.Substring(0,1);
			DrawIfRoom(cache, stringEx, lastDatePixel, displayXPos, relHours);
			DrawIfRoom(cache, overrideTopDate.ToString(dateString), lastMonthPixel, timeAxis.PhysicalLeft, relDates); 

		}

        /// <summary>
        /// Periods finer than a week are returned unchanged. For a week, the date walks back to
        /// Monday and, on sub-daily axes, forward past holidays. For months and coarser periods, it
        /// walks back to day 1 and then forward to the first visible weekday. Walking back first
        /// undoes the previous step's shift: a tick moved to the 3rd because the 1st was hidden
        /// goes to the 3rd of the next month after AddMonths(1), back to the 1st, and is then
        /// shifted again only as far as needed.
        /// </summary>
        private static DateTime GetPeriodFirstDay(DateTime date, TimeAxis timeAxis, Period period) 
		{
			if (period < Common.Period.TimeWeek)
				return date;
			else if (period == Common.Period.TimeWeek) 
			{ // move to first day of week
				while (date.DayOfWeek != System.DayOfWeek.Monday)
				{
					date = date.AddDays(-1);
				}
				// If less than daily only then shift past holidays
				// at the start of the week if needed
                if ((timeAxis.Period < Common.Period.TimeDay)) 
				{
					while (timeAxis.isHoliday(date))
					{
						date = date.AddDays(1);
                    }
				}
			}
			else if (period == Common.Period.CalendarMonth) 
			{ // move to first day of month (1)
				while (date.Day != 1)
				{
					date = date.AddDays(-1);
				}

			}
			else 
			{ // move to day in current period
				while  (date.Day != 1) 
				{ // move to start of this month
					date = date.AddDays(-1);
				}
			} 

			while (!timeAxis.IsWeekDayVisible(date) && period != Common.Period.TimeWeek) // First Working Day
			{
				date = date.AddDays(1);
			}
			return date;
		}
		/// <summary>
		/// Converts the label width into the seconds it covers on screen and compares that with the
		/// period length. For example, with 86400 visible seconds over 864 px and a DPI scale of 1,
		/// a 19 px label covers 1900 s: hourly ticks (3600 s) fit, but ten-minute ticks (600 s) do
		/// not. Periods finer than the axis's own period never fit.
		/// </summary>
		private static bool WillFit(int pixels, long seconds, Period maxPeriod, TimeAxis timeAxis) {
            // pixels should be scaled for dpi level, before comparing buy usable pixels on xaxis.
            pixels = (int)(pixels * Common.Utils.dpiScale);

            if (timeAxis.Period > maxPeriod)
				return false;
				
			long totalPixels		= timeAxis.VisibleSeconds * pixels / timeAxis.PhysicalWidth;

			// Check if it will fit
			return seconds > totalPixels;
		}
		/// <summary>
		/// When xRoom is set, the label is moved left so that its right edge plus a 3 px gap ends
		/// at xRoom, and it is clipped there. For example, with xPos=-40, xRoom=5 and a text width
		/// of 50, -40+53 &gt; 5, so xPos becomes 5-50-3 = -48. With int.MinValue there is no
		/// visible boundary, so the label is placed as given and not clipped. Any exception drops
		/// the label.
		/// </summary>
		private static void DrawIfRoom(TimeDrawCache cache, string text, int xRoom, int xPos, int yPos)
		{
			try
			{
				bool fits = true;
				if(xRoom != int.MinValue) 
				{
					using(Font normFont = new Font("Arial",9)) 
					{
						SizeF size = cache.DrawInfo.Graphics.MeasureString(text, normFont);

						if(xPos + size.Width+3 > xRoom) 
							xPos = xRoom - (int)(size.Width)-3;
					}
				}
				if(fits) 
				{
					TimeStringItem strItem = cache.DrawString(text, xPos+1, yPos);
					if(xRoom != int.MinValue)  strItem.RightClip = xRoom;
				}
			}
			catch(Exception e)
			{
				e.ToString();
			}
		}
		#endregion
		#region IForm

        /// <summary>
        /// Places the bar directly under the label rows on a fixed 0..5000 scale, hooks its Scroll
        /// event, and syncs its position and value before adding it to the chart control.
        /// </summary>
        public override void AddFormControls()
		{
			scrollBar = new HScrollBarEx();
			scrollBar.Selectable = false;
			scrollBar.IgnoreKeyboard= true;
			scrollBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			scrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
			scrollBar.LargeChange = 50;
			scrollBar.Location = new System.Drawing.Point(DrawArea.Left, Top+_rowHeight*_rows);
			scrollBar.Maximum = 5000;
			scrollBar.Size = new System.Drawing.Size(DrawArea.Width, _scrollHeight);
			scrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			scrollBar.Visible = ScrollBarVisible;
			CheckControlPositions();
			this.Chart.ChartControl.Controls.Add(scrollBar);
		}

		/// <summary>
		/// Unhooks the handler before removing and disposing the bar. Until AddFormControls runs
		/// again, CheckControlPositions cannot be called.
		/// </summary>
		public override void RemoveFormControls ()
		{
			scrollBar.Scroll -= new ScrollEventHandler(scrollBar_Scroll);
			this.Chart.ChartControl.Controls.Remove(scrollBar);
			scrollBar.Dispose();
			scrollBar = null;
		}
		/// <summary>
		/// Maps the bar value onto the pixel span between the axis boundaries. For example, with
		/// minTime=-2000, a width of 4000 and NewValue 2500, the new left is 0, and the right is
		/// that plus the physical axis width, so the visible pixel span keeps its size. The pixels
		/// are converted back to times for SetRange while resyncing is suppressed.
		/// </summary>
		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			long oldTimeLeft		= TimeAxis.TransformTime(TimeAxis.StartTime);
			long oldTimeRight		= TimeAxis.TransformTime(TimeAxis.StartTime);
			long minTime			= TimeAxis.TransformTime(TimeAxis.StartTimeBoundary);
			long maxTime			= TimeAxis.TransformTime(TimeAxis.EndTimeBoundary);
			long width				= (maxTime-minTime) - (oldTimeRight-oldTimeLeft);

			long newTimeLeft		= minTime + (width*e.NewValue)/5000;
			long newTimeRight		= newTimeLeft + (TimeAxis.PhysicalRight - TimeAxis.PhysicalLeft);
			DateTime time;

			time = TimeAxis.TransformPosition((int)newTimeLeft);
			
			this._suppressScrollbarUpdate = true;

			TimeAxis.SetRange(time, TimeAxis.TransformPosition((int)newTimeRight));

			TimeAxis.SetPseudoDefault();
			_suppressScrollbarUpdate = false;

		}

		/// <summary>
		/// Position, width, visibility and top are always synced. The thumb size and value are
		/// recomputed only outside a scroll. For example, with a visible span of 800 px out of
		/// 4000: LargeChange = (int)(0.5+1000)+1 = 1001 and SmallChange = 200. A left offset of
		/// 1600 px gives Value (int)(0.5+2000) = 2000, clamped to 0..5000. The bar is refreshed
		/// only if something changed.
		/// </summary>
		public override void CheckControlPositions()
		{
			if (scrollBar.Left != DrawArea.Left)
			{
				scrollBar.Left = DrawArea.Left;
			}
			if (scrollBar.Width != DrawArea.Width)
			{
				scrollBar.Width = DrawArea.Width;
			}
			if (scrollBar.Visible != ScrollBarVisible)
			{
				scrollBar.Visible = ScrollBarVisible;
			}
			bool ShowTimeScaleBox	= TimeAxis.EndTime == TimeAxis.EndTimeBoundary;

			int newScrollTop = Top+_rowHeight*_rows;
			if (scrollBar.Top != newScrollTop)
			{
				scrollBar.Top = newScrollTop;
			}
			if (_suppressScrollbarUpdate)
				return;

			long oldTimeLeft		= TimeAxis.TransformTime(TimeAxis.StartTime);
			long oldTimeRight		= TimeAxis.TransformTime(TimeAxis.EndTime);
			long minTime			= TimeAxis.TransformTime(TimeAxis.StartTimeBoundary);
			long maxTime			= TimeAxis.TransformTime(TimeAxis.EndTimeBoundary);
			long entireWidth		= maxTime - minTime;
			long visibleWidth		= oldTimeRight - oldTimeLeft;

			// With equal boundaries the ratios below would divide by zero, so the value is left
			// unchanged.
			if (entireWidth == 0)
				// avoid div0 here.
				return;

			bool anyChanges			= false;

			int newLargeChange = (int) (0.5f+5000f*visibleWidth/entireWidth)+1;
			newLargeChange = Math.Max(1,newLargeChange);
			if (newLargeChange != scrollBar.LargeChange)
			{
				scrollBar.LargeChange =  newLargeChange;
				scrollBar.SmallChange =  Math.Max(newLargeChange/5,1);
				anyChanges = true;
			}
			int newValue = (int) (0.5f+5000f*(oldTimeLeft-minTime)/entireWidth);
			newValue = Math.Min(newValue, 5000);
			newValue = Math.Max(newValue, 0);
			if (newValue!=scrollBar.Value)
			{
				scrollBar.Value = newValue;
				anyChanges = true;
			}
			if (anyChanges)
				scrollBar.Refresh();
		}
		#endregion // of IForm interface implementation

		/// <summary>
		/// The time axis draws from axis state only, so no data set ever forces it to repaint.
		/// </summary>
		public override bool DependsOn(Data.DataSet dataSet)
		{
			return false;
		}
		/// <summary>
		/// If the pointer position cannot be turned into a time, the tip falls back to the pane's
		/// name alone.
		/// </summary>
		public override string ToolTip(System.Drawing.Point cursor)
		{
			try
			{
				const string tipString = "Time Axis\r\n";
				DateTime time = TimeAxis.TransformPosition(cursor.X);
				return tipString + time.ToString(TimeAxis.FormatString);
			}
			catch
			{
				return "Time Axis";
			}
		}
        #endregion
    }
    #endregion
}
