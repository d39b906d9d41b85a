/*
 * Fills the area between two value columns of one data set over time. The fill is drawn as
 * connected polygons, stepped rectangles or vertical bars, depending on PlotStyle. OnPaint and
 * HitTestIndex dispatch on that style to matching paint and hit-test methods, which share one
 * loop: widen the visible row range by one on each side, map each row's time and two values to
 * screen coordinates, and pair each row with the last row that had both values. Each segment's
 * colour depends on whether the first value exceeds the second: Pen when it does, AltPen
 * otherwise, with the fill alpha taken from Transparency.
 */
using System;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;

using BelbeNix.Data;
using BelbeNix.Charts.Data;
using BelbeNix.Collections;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// The plot has two dataCol
	/// Plot Line Between All Points
	/// </summary>
	[Serializable]
	public class FillPlot : Plot, ISerializable
	{
		/// <summary>
		/// Data set holding the time column and both value columns; only this set is flagged in
		/// FlagRequiredColumns.
		/// </summary>
		private BelbeNix.Charts.Data.DataSet _dataSet;
		/// <summary>
		/// Second value column; the first is the inherited _dataCol.
		/// </summary>
		private int _dataCol2;

		/// <summary>
		/// Colour source for fills where the second value is greater or equal; null makes AltPen
		/// fall back to Pen.
		/// </summary>
		private PenInfo _altPen;
		private PlotStyle _style;
        /// <summary>
        /// Alpha channel for fill brushes, passed to Color.FromArgb, so it must lie in 0 to 255;
        /// bar drawing does not use it.
        /// </summary>
        private int _transparency = 32;

		public FillPlot(BelbeNix.Charts.Data.DataSet dataSet, int column1, int column2, PlotStyle plotStyle)
		{
			// The style is set first: an unsupported style hides the plot and leaves _style at its
			// default instead of storing it.
			PlotStyle = plotStyle;
			_dataSet = dataSet;
			_dataCol = column1;
			_dataCol2 = column2;
		}

		public override void FlagRequiredColumns(BelbeNix.Charts.Data.DataSet ds, bool[] columns)
		{
			// Columns are flagged only when asked about the plot's own data set; any other data
			// set gets nothing marked.
			if (ds == _dataSet)
			{
				FlagColumn(columns, _dataCol);
				FlagColumn(columns, _dataCol2);
			}
		}

		public override BelbeNix.Charts.Data.DataSet DataSet
		{
			get { return _dataSet; }
		}

		#region Serialization

		protected FillPlot(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Restores the fields declared on FillPlot after the base constructor has restored its
			// own.
			Serialization.DeSerialize(this, info, context, typeof(FillPlot));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(FillPlot));
		}

		#endregion Serialization

		public PlotStyle PlotStyle
		{
			get { return _style; }
			set
			{
				// Only the three fill styles are accepted; any other value keeps the current style
				// and sets Visible to false rather than throwing.
				switch (value)
				{
					case PlotStyle.FillLine:
					case PlotStyle.FillStep:
					case PlotStyle.FillBars:
						_style = value;
						break;
					default:
						this.Visible = false;
						break;
				}
			}
		}

		public PenInfo AltPen
		{
			// Without an alternate pen the main pen itself is returned, which LinePaint detects by
			// comparing the two.
			get { return (_altPen == null) ? Pen : _altPen; }
			set { _altPen = value; }
		}

        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        #region Abstract Methods

        public override AxisTagCollection AxisTags
		{
			get { return null; }
		}

		public override TitleInfoPointCollection TitleInfo
		{
			get { return null; }
		}
		#endregion

		#region Drawing
		protected override void OnPaint(DrawInfo di)
		{
			// An unrecognised style paints nothing, matching HitTestIndex returning -1.
			switch (_style)
			{
				case PlotStyle.FillStep:
					StepPaint(di);
					break;
				case PlotStyle.FillLine:
					LinePaint(di);
					break;
				case PlotStyle.FillBars:
					BarsPaint(di);
					break;
			}
		}

		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			switch (_style)
			{
				case PlotStyle.FillStep:
					return StepHitTestIndex(testPoint, hitRadius);
				case PlotStyle.FillLine:
					return LineHitTestIndex(testPoint, hitRadius);
				case PlotStyle.FillBars:
					return BarsHitTestIndex(testPoint, hitRadius);
				default:
					return -1;
			}
		}

		/// <summary>
		/// Fills each segment between consecutive full rows as a quadrilateral bounded by both
		/// lines. When the lines cross between two rows and two colours are in use, it splits the
		/// segment into two triangles at the crossing so each side gets its own colour.
		/// </summary>
		public void LinePaint(DrawInfo di)
		{
			Graphics grfx = di.Graphics;

			_dataSet.PrepareData();
			int x;
			int y1 = 0, y2 = 0;
			int prevX = 0, prevY1 = 0, prevY2 = 0;
			bool first = false;
			DateTime dt;
			object o1, o2;

			// A visible range that runs past the data draws nothing at all.
			if (_end > _dataSet.Count)
				return;	//Exit

			// One extra row on each side is included so segments crossing the edges of the visible
			// range are still drawn. For example, _start 10, _end 20 and 50 rows loop over rows 9
			// to 20, while an _end equal to Count is kept as it is.
			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			if (_dataSet.Count < 2)
				return;

			Point[] points = new Point[5];
			Point[] points2 = new Point[4];
			// True when AltPen falls back to Pen; then both brushes share one colour and the
			// crossing split is not needed.
			bool plotsAreSamePen = Pen == AltPen;
			using (Brush brush = di.CreateBrush(Color.FromArgb(_transparency, Pen.Color)))
			using (Brush brush2 = di.CreateBrush(Color.FromArgb(_transparency, AltPen.Color)))
			{
				for (int i = start; i < end; i++)
				{
					dt = (DateTime)_dataSet[i, _timeCol];
					o1 = _dataSet[i, _dataCol];
					o2 = _dataSet[i, _dataCol2];

					// A row missing either value ends the current run unless JoinAcrossNulls is
					// set, in which case the next full row joins the last full one; prevX and the
					// previous y values stay untouched.
					if (o1 == null || o2 == null)
					{
						first &= JoinAcrossNulls;
					}
					else
					{
						x = TimeAxis.TransformTime(dt);
						if (o1 != null)
							y1 = this.ValueAxis.TransformValue((double)o1);
						if (o2 != null)
							y2 = this.ValueAxis.TransformValue((double)o2);

						if (first)
						{
							// The sign of each difference says which line is on top at that row,
							// so a non-negative product means the lines did not cross between the
							// rows. The product is taken in long so that, for example, 50000 times
							// 50000 cannot overflow int.
							long w1 = y1 - y2;
							long w2 = prevY1 - prevY2;
							long product = w1 * w2;

							if (plotsAreSamePen || product >= 0)
							{
								// Closed path: previous first value, current first value, current
								// second value, previous second value, and back to the start.
								points[0].X = prevX;
								points[0].Y = prevY1;
								points[1].X = x;
								points[1].Y = y1;
								points[2].X = x;
								points[2].Y = y2;
								points[3].X = prevX;
								points[3].Y = prevY2;
								points[4].X = prevX;
								points[4].Y = prevY1;
								// The colour follows data values, not screen y: Pen's brush when
								// the first value exceeds the second, AltPen's otherwise,
								// including equal values.
								bool ascending = (double)o1 > (double)o2;
								using (GraphicsPath region = new GraphicsPath(FillMode.Alternate))
								{
									region.AddLines(points);
									grfx.FillPath(ascending ? brush : brush2, region);
								}
							}
							else
							{
								// A zero-width segment cannot be split, so a crossing at the same
								// x draws nothing.
								if (x - prevX > 0)
								{
									//	 Plot1: (prevX, prevY1) -> (x, y1)
									//	 Plot2: (prevX, prevY2) -> (x, y2)
									//Find the intersection
									Point intersection = Geometry.Intersection(
										x, y1, prevX, prevY1,
										x, y2, prevX, prevY2);
									// If Geometry.Intersection returns Point.Empty, the crossing
									// segment is left unfilled.
									if (intersection != Point.Empty)
									{
										// The left triangle runs from the previous row to the
										// crossing, where the order was the reverse of the current
										// row's, so the brushes are swapped. For example, if the
										// first value is now on top, this part gets AltPen's
										// colour.
										points2[0].X = prevX;
										points2[0].Y = prevY1;
										points2[1].X = intersection.X;
										points2[1].Y = intersection.Y;
										points2[2].X = prevX;
										points2[2].Y = prevY2;
										points2[3].X = prevX;
										points2[3].Y = prevY1;
										bool ascending = (double)o1 > (double)o2;
										using (GraphicsPath region = new GraphicsPath(FillMode.Alternate))
										{
											region.AddLines(points2);
											grfx.FillPath(ascending ? brush2 : brush, region);
										}

										// The right triangle runs from the crossing to the current
										// row and is filled with the current row's colour.
										points2[0].X = x;
										points2[0].Y = y1;
										points2[1].X = intersection.X;
										points2[1].Y = intersection.Y;
										points2[2].X = x;
										points2[2].Y = y2;
										points2[3].X = x;
										points2[3].Y = y1;
										using (GraphicsPath region = new GraphicsPath(FillMode.Alternate))
										{
											region.AddLines(points2);
											grfx.FillPath(ascending ? brush : brush2, region);
										}
									}
								}
							}
						}
						// Only full rows become the previous point, so the next segment starts
						// from the last row with both values.
						prevX = x;
						prevY1 = y1;
						prevY2 = y2;
						if (!first && o1 != null && o2 != null)
							first = true;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the same quadrilaterals as LinePaint, without the crossing split. Returns the
		/// row index at the right end of the first one containing the point, or -1.
		/// </summary>
		public int LineHitTestIndex(Point testPoint, int hitRadius)
		{
			// Radii smaller than the widget default are treated as no hit.
			if (hitRadius < BelbeNix.Charts.Widgets.Widget.DefaultHitRadius) return -1;

			_dataSet.PrepareData();
			int x;
			int y1 = 0, y2 = 0;
			int prevX = 0, prevY1 = 0, prevY2 = 0;
			bool first = false;
			DateTime dt;
			object o1, o2;

			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			if (_dataSet.Count < 2)
				return -1;

			// Hit testing also refuses any range that runs past the data, so no row outside it
			// is read.
			if (start < 0 || start >= _dataSet.Count || end > _dataSet.Count)
				return -1;

			Point[] points = new Point[5];
			for (int i = start; i < end; i++)
			{
				dt = (DateTime)_dataSet[i, _timeCol];
				o1 = _dataSet[i, _dataCol];
				o2 = _dataSet[i, _dataCol2];
				// Here a row is a gap only when both values are null; with one value missing, that
				// column's y keeps the previous row's value.
				if (o1 == null && o2 == null)
				{
					first &= JoinAcrossNulls;
				}
				else
				{
					x = TimeAxis.TransformTime(dt);
					if (o1 != null)
						y1 = this.ValueAxis.TransformValue((double)o1);
					if (o2 != null)
						y2 = this.ValueAxis.TransformValue((double)o2);
					if (first)
					{
						points[0].X = prevX;
						points[0].Y = prevY1;
						points[1].X = x;
						points[1].Y = y1;
						points[2].X = x;
						points[2].Y = y2;
						points[3].X = prevX;
						points[3].Y = prevY2;
						points[4].X = prevX;
						points[4].Y = prevY1;
						using (GraphicsPath region = new GraphicsPath(FillMode.Alternate))
						{
							region.AddLines(points);
							if (region.IsVisible(testPoint))
								return i;
						}
					}
					prevX = x;
					prevY1 = y1;
					prevY2 = y2;
					if (!first && o1 != null && o2 != null)
						first = true;
				}
			}
			return -1;
		}

		/// <summary>
		/// Draws each step as a rectangle built from the previous row's x and two y values and the
		/// current x, so each level holds until the next point. The colour comes from the last row
		/// that had both values.
		/// </summary>
		public void StepPaint(DrawInfo di)
		{
			Graphics grfx = di.Graphics;

			_dataSet.PrepareData();
			int x;
			int y1 = 0, y2 = 0;
			int prevX = 0, prevY1 = 0, prevY2 = 0;
			bool first = false;
			DateTime dt;
			object o1, o2;

			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			if (_dataSet.Count < 2)
				return;

			bool ascending = false;
			// Create the bursh object.
			using (Brush brush = di.CreateBrush(Color.FromArgb(_transparency, Pen.Color)))
			using (Brush brush2 = di.CreateBrush(Color.FromArgb(_transparency, AltPen.Color)))
			{
				for (int i = start; i < end; i++)
				{
					dt = (DateTime)_dataSet[i, _timeCol];
					o1 = _dataSet[i, _dataCol];
					o2 = _dataSet[i, _dataCol2];
					// Every row moves x and the previous values along, even with a null value; a
					// missing value keeps its column's last y.
					x = TimeAxis.TransformTime(dt);
					if (o1 != null)
						y1 = this.ValueAxis.TransformValue((double)o1);
					if (o2 != null)
						y2 = this.ValueAxis.TransformValue((double)o2);
					// first was set on the previous iteration, so this draws the step that begins
					// at the previous row.
					if (first)
					{
						Rectangle rect = Geometry.MakeRect(prevX, prevY1, x, prevY2);
						grfx.FillRectangle(ascending ? brush : brush2, rect);
					}
					prevX = x;
					prevY1 = y1;
					prevY2 = y2;
					// A row with a missing value turns off the step that starts at it unless
					// JoinAcrossNulls is set; a full row turns drawing back on and updates the
					// colour choice.
					first &= JoinAcrossNulls;
					if (o1 != null && o2 != null)
					{
						ascending = (double)o1 > (double)o2;
						first = true;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same rectangles as StepPaint and returns i - 1, because a step belongs to the
		/// row where it begins.
		/// </summary>
		public int StepHitTestIndex(Point testPoint, int hitRadius)
		{
			if (hitRadius < Widget.DefaultHitRadius) return -1;

			_dataSet.PrepareData();
			int x;
			int y1 = 0, y2 = 0;
			int prevX = 0, prevY1 = 0, prevY2 = 0;
			bool first = false;
			DateTime dt;
			object o1, o2;

			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			if (_dataSet.Count < 2)
				return -1;

			for (int i = start; i < end; i++)
			{
				dt = (DateTime)_dataSet[i, _timeCol];
				o1 = _dataSet[i, _dataCol];
				o2 = _dataSet[i, _dataCol2];
				x = TimeAxis.TransformTime(dt);
				if (o1 != null)
					y1 = this.ValueAxis.TransformValue((double)o1);
				if (o2 != null)
					y2 = this.ValueAxis.TransformValue((double)o2);
				if (first)
				{
					Rectangle rect = Geometry.MakeRect(prevX, prevY1, x, prevY2);
					if (rect.Contains(testPoint))
						return i - 1;
				}
				prevX = x;
				prevY1 = y1;
				prevY2 = y2;
				first &= JoinAcrossNulls;
				if (o1 != null && o2 != null)
				{
					first = true;
				}
			}
			return -1;
		}

		/// <summary>
		/// Draws one vertical line per full row from the first value to the second, with Pen when
		/// the first is larger and AltPen otherwise; rows with either value null are skipped.
		/// </summary>
		public void BarsPaint(DrawInfo di)
		{
			Graphics grfx = di.Graphics;

			_dataSet.PrepareData();
			int x, y1, y2;

			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			// Both pens are created once before the loop and disposed after it.
			Pen pen = di.CreatePen(Pen);
			Pen altPen = di.CreatePen(AltPen);
			for (int i = start; i < end; i++)
			{
				DateTime dt = (DateTime)_dataSet[i, _timeCol];
				object o1 = _dataSet[i, _dataCol];
				object o2 = _dataSet[i, _dataCol2];
				if (o1 != null && o2 != null)
				{
					x = TimeAxis.TransformTime(dt);
					y1 = this.ValueAxis.TransformValue((double)o1);
					y2 = this.ValueAxis.TransformValue((double)o2);
					Pen p = (double)o1 > (double)o2 ? pen : altPen;
					grfx.DrawLine(p, x, y1, x, y2);
				}
			}
			altPen.Dispose();
			pen.Dispose();
		}

		/// <summary>
		/// Returns the first full row whose vertical bar lies within hitRadius of the point, as
		/// checked by Geometry.PointNearVLine, or -1.
		/// </summary>
		public int BarsHitTestIndex(Point testPoint, int hitRadius)
		{
			if (hitRadius < Widget.DefaultHitRadius) return -1;

			_dataSet.PrepareData();
			int x, y1, y2;

			int start = _start == 0 ? _start : _start - 1;
			int end = _end == _dataSet.Count ? _end : _end + 1;

			if (_dataSet.Count < 2)
				return -1;

			for (int i = start; i < end; i++)
			{
				DateTime dt = (DateTime)_dataSet[i, _timeCol];
				object o1 = _dataSet[i, _dataCol];
				object o2 = _dataSet[i, _dataCol2];
				if (o1 != null && o2 != null)
				{
					x = TimeAxis.TransformTime(dt);
					y1 = this.ValueAxis.TransformValue((double)o1);
					y2 = this.ValueAxis.TransformValue((double)o2);
					if (Geometry.PointNearVLine(x, y1, y2, testPoint, hitRadius))
						return i;
				}
			}
			return -1;
		}
		#endregion

		/// <summary>
		/// Midpoint of the two values; for example, 10 and 20 give 15. A single null value is
		/// replaced by the other, and two nulls give NaN.
		/// </summary>
		protected override double HandleYPos(BelbeNix.Charts.Data.DataSet dataSet, int index)
		{
			object o1 = dataSet[index, _dataCol];
			object o2 = dataSet[index, _dataCol2];
			if (o1 == null) o1 = o2;
			if (o2 == null) o2 = o1;
			if (o1 == null || o2 == null) return Double.NaN;
			return ((double)o1 + (double)o2) / 2;
		}

		/// <summary>
		/// The info holds its own copies of the pens, style and transparency, so edits made through
		/// it reach this plot only through Apply.
		/// </summary>
		public override PlotInfo CreatePlotInfo()
		{
			return new FillPlotInfo(this);
		}
	}
}
