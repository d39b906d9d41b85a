/*
 * Marks vertical lines at bar offsets 0, 1, 2, 3, 5, 8, 13 and so on from one start time, stopping
 * at the time axis end. The same Fibonacci step over f0 and f1 is repeated in Handles,
 * HandleVirtualPos, HitTestIndex, OnPaint and OnPaintMultiPane, so handle indexes, hits and labels
 * line up with the same offsets. Only the date of the start point matters, and dragging any handle
 * shifts every zone. In multi-pane mode the lines come from OnPaintMultiPane and OnPaint adds only
 * labels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{

	[Serializable]
	public class FibonacciTimeZonesWidget : Widget, ISerializable, IPropertyMultiPane, IPropertyTickType, IPropertyLabels
	{
		#region Fields

		/// <summary>
		/// The only stored position; every zone is an offset in TickType steps from its date.
		/// </summary>
		HorzVirtualPoint _point;

		bool _multiPane;
		TimeDelta _tickType;
		bool _showLabels;

		FontInfo _font;

		#endregion

		#region Constructors

		public FibonacciTimeZonesWidget()
		{
		}

		protected FibonacciTimeZonesWidget(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
			// Defaults to true before DeSerialize, so it stays true unless the stream supplies a
			// value.
			_showLabels = true;

			Serialization.DeSerialize(this, info, context, typeof(FibonacciTimeZonesWidget));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(FibonacciTimeZonesWidget));
		}

		#endregion

		#region Widget Members

		public override string Name
		{
			get
			{
				return "Fibonacci Time Zones";
			}
		}

		public override bool CanSnapToData
		{
			get
			{
				return false;
			}
		}

		public override int Handles
		{
			get
			{
				// Counts zones before TimeAxis.EndTime: offsets run 0, 1, 2, 3, 5, 8, so with the
				// end 10 bars away there are 6 handles.
				int f0 = 0;
				int f1 = 1;
				int num = 0;

				int handles = 0;

				DateTime start = _point.X;
				DateTime end = TimeAxis.AddTicks(start, num, TickType);
				while (end < TimeAxis.EndTime)	// for each fib (f1) bar
				{
					++handles;

					int temp = f1;
					f1 += f0;
					f0 = temp;
					num = f1;

					end = TimeAxis.AddTicks(start, num, TickType);
				}

				return handles;
			}
		}

		public bool MultiPane
		{
			get
			{
				return _multiPane;
			}
			set
			{
				_multiPane = value;
			}
		}

		public TimeDelta TickType
		{
			get
			{
				return _tickType;
			}
			set
			{
				_tickType = value;
			}
		}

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
			get
			{
				return _font;
			}
			set
			{
				// OnPaint passes this value to CreateFont, so null is refused here.
				if (value == null)
					throw new ArgumentNullException();
				_font = value;
			}
		}

		public override string ToolTip(Point cursor)
		{
			// The hit result is a bar offset, not a handle index, so it is added straight to the
			// start time.
			int index = HitTestIndex(cursor, DefaultHitRadius, false);

			DateTime start = _point.X;
			DateTime time = TimeAxis.AddTicks(start, index, TickType);

			return string.Format("{0}\r\nDate: {1}", Name,
				time.ToString(TimeAxis.FormatString));
		}

		#region Virtual Points

		public override int PrePlaceRequired
		{
			get
			{
				return 1;
			}
		}

		public override VirtualPoint[] VirtualPoints
		{
			get
			{
				return new VirtualPoint[] { _point };
			}
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_point = new HorzVirtualPoint(points[0], "Start");

			return 0;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			_point.NudgeLeftRight(deltaX, TimeAxis);
		}

		public override void SetAnchor()
		{
			_point.SetAnchor();
		}

		public override void MoveFromAnchor(int deltaX, int deltaY)
		{
			_point.MoveXFromAnchor(deltaX, TimeAxis);
		}

		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			// Every zone follows the start point, so dragging any handle moves the whole widget.
			MoveFromAnchor(deltaX, deltaY);
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Sets the start date whatever the handle index; the price is ignored.
			_point.X = date;
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Steps the sequence handleIndex times, giving offsets 0, 1, 2, 3, 5 for handles 0 to
			// 4, the same order Handles counts.
			int f0 = 0;
			int f1 = 1;
			int fn = 0;

			// get the anchor bar number
			for (int i = 0; i < handleIndex; ++i)
			{
				int temp = f1;
				f1 += f0;
				f0 = temp;
				fn = f1;
			}

			// Zones have no price, so NaN fills that part.
			return new DatePrice(TimeAxis.AddTicks(_point.X, fn, TickType), double.NaN);
		}

		public override Cursor HandleCursor(int handle)
		{
			return Cursors.SizeWE;
		}

		#endregion

		public override bool HitTest(Point testPoint, int hitRadius, bool selected)
		{
			return !(HitTestIndex(testPoint, hitRadius, selected) == -1);
		}

		public int HitTestIndex(Point testPoint, int hitRadius, bool selected)
		{
			int f0 = 0;
			int f1 = 1;
			int fn = 0;

			DateTime start = _point.X;
			DateTime end = TimeAxis.AddTicks(start, fn, TickType);

			while (end < TimeAxis.EndTime)	// for each bar
			{
				int x = TimeAxis.TransformTime(end);
				// Only horizontal distance counts, since each zone is a full-height vertical line;
				// the bar offset is returned rather than the position in the sequence.
				if (Math.Abs(testPoint.X - x) <= hitRadius)
					return fn;

				int temp = f1;
				f1 += f0;
				f0 = temp;
				fn = f1;

				end = TimeAxis.AddTicks(start, fn, TickType);
			}

			return -1;
		}

		protected override void OnPaint(DrawInfo di)
		{
			// no labels, and multi-pane, quit
			if (MultiPane && !ShowLabels)
				return;

			int f0 = 0;
			int f1 = 1;
			int num = 0;

			Graphics g = di.Graphics;
			DateTime start = _point.X;

			DateTime end = TimeAxis.AddTicks(start, num, TickType);
			int y = ValueAxis.PhysicalBottom;

			using (Pen pen = di.CreatePen(Pen))
			using (Brush brush = new SolidBrush(pen.Color))
			using (Font font = di.CreateFont(Font))
			using (StringFormat sf = new StringFormat())
			{
				// Far line alignment puts the text's bottom at y, so labels sit just above the
				// bottom of the value axis.
				sf.LineAlignment = StringAlignment.Far;

				while (end < TimeAxis.EndTime)	// for each bar
				{
					int x = TimeAxis.TransformTime(end);
					if (!MultiPane)
						g.DrawLine(pen, x, ValueAxis.PhysicalTop, x, ValueAxis.PhysicalBottom);

					if (ShowLabels)
						g.DrawString(num.ToString(), font, brush, x, y, sf);

					int temp = f1;
					f1 += f0;
					f0 = temp;
					num = f1;

					end = TimeAxis.AddTicks(start, num, TickType);
				}
			}
		}

		public void OnPaintMultiPane(DrawInfo di)
		{
			int f0 = 0;
			int f1 = 1;
			int fn = 0;

			DateTime start = _point.X;
			DateTime end = TimeAxis.AddTicks(start, fn, TickType);

			using (Pen pen = di.CreatePen(Pen))
			{
				while (end < TimeAxis.EndTime)	// for each bar
				{
					int x = TimeAxis.TransformTime(end);
					// Lines here go through DrawMultiPaneVertLine instead of the single-pane
					// DrawLine in OnPaint.
					DrawMultiPaneVertLine(di, x, pen);

					int temp = f1;
					f1 += f0;
					f0 = temp;
					fn = f1;

					end = TimeAxis.AddTicks(start, fn, TickType);
				}
			}
		}

		#endregion

		#region Default Parameters

		public override object GetFactoryDefaultSetting(BullCharts.Common.Setting setting)
		{
			switch (setting)
			{
				case BullCharts.Common.Setting.MultiPane:
					return false;
				case BullCharts.Common.Setting.ShowLabels:
					return true;
				default:
					return base.GetFactoryDefaultSetting(setting);
			}
		}

		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			// One point is enough to re-place a pasted copy.
			return new Point[] { mouse };
		}

		#endregion
	}

}
