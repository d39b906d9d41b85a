/*
 * Serves as the base for widgets spanning a time range over a plot's data, drawn at full pane
 * height. The placed points _p0 and _p1 keep their placement order, and after every change and
 * after deserialization CheckOrder derives _start and _end as the earlier and later of them.
 * PrepareData turns the range into data row indices and lets the subclass reposition its handles,
 * but only while the inherited dirty flag is set. Each move, nudge or time change sets that flag
 * again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;

using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Collections;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public abstract class DataRangeWidget : DataAwareWidget, ISerializable, IPropertyExtendForward, IPropertyExtendBackward
	{
		private Boolean _extendStart;
		private Boolean _extendEnd;

		/// <summary>
		/// Stored in placement order, so handle 0 keeps dragging the first placed point even after
		/// it passes the other.
		/// </summary>
		protected HorzVirtualPoint _p0;
		protected HorzVirtualPoint _p1;

		/// <summary>
		/// Not serialized; these refer to the same point objects as _p0 and _p1, sorted by time and
		/// recomputed by CheckOrder.
		/// </summary>
		[NonSerialized]
		protected HorzVirtualPoint _start;
		[NonSerialized]
		protected HorzVirtualPoint _end;
		/// <summary>
		/// _startIndex is the first row at or after the start and _endIndex the first row after the
		/// end, so the end index is exclusive.
		/// </summary>
		[NonSerialized]
		protected int _startIndex;
		[NonSerialized]
		protected int _endIndex;

		#region Constructors

		protected DataRangeWidget()
			: base()
		{
		}

		/// <summary>
		/// Order is restored before the base call marks the widget dirty.
		/// </summary>
		public override void OnDeserialization(object sender)
		{
			CheckOrder();
			base.OnDeserialization(sender);
		}

		protected DataRangeWidget(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(DataRangeWidget));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(DataRangeWidget));
		}

		#endregion

		#region Properties

		public override int Handles
		{
			get { return 2; }
		}

		public DateTime StartTime
		{
			get { return _start.X; }
			// Writes through to the earlier point and then reorders. For example, with start 10
			// and end 20, setting the start to 25 makes the former end point the new start.
			set
			{
				_start.X = value;
				CheckOrder();
				InvalidateCalculations();
			}
		}
		public DateTime EndTime
		{
			get { return _end.X; }
			set
			{
				_end.X = value;
				CheckOrder();
				InvalidateCalculations();
			}
		}
		public bool ExtendForward
		{
			get { return _extendEnd; }
			set { _extendEnd = value; }
		}
		public bool ExtendBackward
		{
			get { return _extendStart; }
			set { _extendStart = value; }
		}
		#endregion

		#region Widget Overriden Methods
		public override int PrePlaceRequired
		{
			get { return 2; }
		}
		public override VirtualPoint[] VirtualPoints
		{
			get { return new VirtualPoint[] { _p0, _p1 }; }
		}

		public override int PlaceOnPane(VirtualPoint[] points)
		{
			_p0 = new HorzVirtualPoint(points[0], "Start");
			_p1 = new HorzVirtualPoint(points[1], "End");
			CheckOrder();
			InvalidateCalculations();
			return 1;
		}

		public override void NudgeWidget(int deltaX, int deltaY)
		{
			if (deltaX != 0)
			{
				_p0.NudgeLeftRight(deltaX, this.TimeAxis);
				_p1.NudgeLeftRight(deltaX, this.TimeAxis);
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
			_p0.MoveXFromAnchor(deltaX, this.TimeAxis);
			_p1.MoveXFromAnchor(deltaX, this.TimeAxis);
			InvalidateCalculations();

		}

		/// <summary>
		/// Indices other than 0 and 1 move nothing but still reorder and invalidate.
		/// </summary>
		public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
		{
			switch (handleIndex)
			{
				case 0:
					_p0.MoveXFromAnchor(deltaX, this.TimeAxis);
					break;
				case 1:
					_p1.MoveXFromAnchor(deltaX, this.TimeAxis);
					break;
			} 
			CheckOrder();
			InvalidateCalculations();
		}

		public override void MoveHandleTo(int handle, DateTime date, double value)
		{
			// Any handle other than 0 addresses _p1; an unchanged date skips the reorder and the
			// invalidation.
			VirtualPoint p = (handle == 0) ? _p0 : _p1;

			if (date != p.X)
			{
				p.X = date;
				CheckOrder();
				InvalidateCalculations();
			}
		}

		public override DatePrice HandleVirtualPos(int handleIndex)
		{
			// Brings indices and handle positions up to date first, so the subclass's adjustments
			// are reflected in the returned point.
			this.PrepareData();

			if (handleIndex == 0)
				return _p0.DatePrice;
			else
				return _p1.DatePrice;
		}
        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }
		/// <summary>
		/// Draws full-height guide lines at both points, then the base handles, then tags on the
		/// time axis for both times.
		/// </summary>
		public override void PaintHandles(DrawInfo di)
		{
			Graphics g = di.Graphics;

			int x0 = TimeAxis.TransformTime(_p0.X);
			int x1 = TimeAxis.TransformTime(_p1.X);
			int y0 = ValueAxis.PhysicalTop;
			int y1 = ValueAxis.PhysicalBottom;

			using (Pen pen = di.CreateHandlePen())
			{
				g.DrawLine(pen, x0, y0, x0, y1);
				g.DrawLine(pen, x1, y0, x1, y1);
			}

			base.PaintHandles(di);

			TimeAxis.DrawTag(di, _p0.X, Color);
			TimeAxis.DrawTag(di, _p1.X, Color);
		}

		public override void CheckHandleOrder()
		{
			// Does nothing here. Ordering is kept by CheckOrder through _start and _end, leaving
			// _p0 and _p1 where they were placed.
			return;
		}

		/// <summary>
		/// The copy starts at the mouse and keeps the original pixel offset between the two points.
		/// </summary>
		public override Point[] PreplacePoints_For_Copy_Paste(Point mouse)
		{
			Point[] array = new Point[2];
			Point pos = GetPosition(_p0);
			Point pos1 = GetPosition(_p1);
			int xdiff = pos1.X - pos.X;
			int ydiff = pos1.Y - pos.Y;
			array[0] = mouse;
			Point point2 = new Point(mouse.X + xdiff, mouse.Y + ydiff);
			array[1] = point2;
			return array;

		}

		#endregion

		/// <summary>
		/// Called by PrepareData after the indices are refreshed, and only while the widget is
		/// dirty.
		/// </summary>
		public abstract void OnUpdateHandlePositions();

		// index of first point in the range
		// in this case - the one on or after the start date
		protected void CheckIndices()
		{
			if (this.DataSet != null)
			{
				_startIndex = DataSet.FindTime(this.StartTime, FindMode.AtOrAfter);
				_endIndex = DataSet.FindTime(this.EndTime, FindMode.After);
			}
		}

		/// <summary>
		/// Recalculates at most once per invalidation, because the flag is cleared only after the
		/// indices and handle positions are updated.
		/// </summary>
		public void PrepareData()
		{
			if (this.Dirty)
			{
				this.CheckIndices();
				OnUpdateHandlePositions();
				this.Dirty = false;
			}
		}
		
		#region Private Methods
		private void CheckOrder()
		{
			// Equal times make _p1 the start and _p0 the end.
			_start = _p0.X < _p1.X ? _p0 : _p1;
			_end = _p0.X < _p1.X ? _p1 : _p0;
		}
		#endregion
	}
}
