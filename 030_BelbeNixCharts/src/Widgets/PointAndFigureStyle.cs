/*
 * Draws a point-and-figure chart: rising runs are drawn as X marks and falling runs as circles,
 * stacked in columns that advance on each reversal. BuildNonLinearOffsets must run before Paint,
 * HitTestIndex and AdjustRange. It turns the interval rows into boxes in _data, records in _lookup
 * the last box index reached at each row, and gives the time axis the column number as each row's
 * offset. The other methods map a row range through _lookup to box indices, widen it to whole
 * columns, and turn each box's time and price into screen positions. The box size is recomputed
 * from the price range whenever the data set's symbol changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class PointAndFigureStyle : BaseStyle, ISerializable, IPairColorStyle
	{
		/// <summary>
		/// This is the price height of one box. SelectBoxSize replaces it when the symbol changes.
		/// </summary>
		private double _box = .05;
		/// <summary>
		/// The number of boxes the price must move against the current column before a new column
		/// starts.
		/// </summary>
		private int _reversal = 3;
		private PFMethod _method = PFMethod.HighLow;
		private Color _colorUp = Color.Green;
		private Color _colorDown = Color.Red;
		private bool _showColumnHeights;

		/// <summary>
		/// Holds one entry per input row: the index in _data of the last box produced up to and
		/// including that row, or -1 before any box exists.
		/// </summary>
		[NonSerialized]
		private ArrayList _lookup;
		/// <summary>
		/// Boxes in build order. Each column's boxes are contiguous, and Column numbers only
		/// increase.
		/// </summary>
		[NonSerialized]
		private ArrayList _data;
		/// <summary>
		/// The symbol whose price range last set _box. It is not serialized, so after loading, the
		/// first build recomputes the box size.
		/// </summary>
		[NonSerialized]
		private string _prevSymbol;
		/// <summary>
		/// One drawn box. Marker true is an X in a rising column; false is a circle in a falling
		/// one. DataIndex is the input row that produced the box.
		/// </summary>
		private struct PF
		{
			public DateTime	Time;
			public double	BoxPrice;
			public bool		Marker;
			public int		DataIndex;
			public int		Column;
		}

		public PointAndFigureStyle():
		base(){}

		protected PointAndFigureStyle(SerializationInfo info, StreamingContext context):
		base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(PointAndFigureStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(PointAndFigureStyle));
		}		

		public double BoxSize
		{
			get
			{
				return _box;
			}
			set
			{
				_box = value;
			}
		}

		public int Reversal
		{
			get
			{
				return _reversal;
			}
			set
			{
				_reversal = value;
			}
		}

		public bool ShowColumnHeights
		{
			get
			{
				return _showColumnHeights;
			}
			set
			{
				_showColumnHeights = value;
			}
		}

		public PFMethod Method
		{
			get
			{
				return _method;
			}
			set
			{
				_method = value;
			}
		}

		#region IPairColorStyle Members

		public Color FirstColor
		{
			get
			{
				return _colorUp;
			}
			set
			{
				_colorUp = value;
			}
		}

		public Color SecondColor
		{
			get
			{
				return _colorDown;
			}
			set
			{
				_colorDown = value;
			}
		}

		#endregion

		/// <summary>
		/// Widens the row range [startIndex, endIndex) to whole columns. The start moves back to
		/// one row before the first box of its column. The end moves forward to the row that
		/// produced the last box of the end row's column.
		/// </summary>
		public override void AdjustRange(ref int startIndex, ref int endIndex)
		{
			int i = Math.Max(0, (int) _lookup[startIndex]);
			int col = ((PF) _data[i]).Column;
			
			while (i >= 0 && ((PF) _data[i]).Column == col)
			{
				i--;
			}

			// i + 1 is the first box of the column. Its row minus one becomes the start, clamped
			// to zero.
			startIndex = ((PF) _data[i + 1]).DataIndex - 1;
			if (startIndex < 0)
			{
				startIndex = 0;
			}

			i = (int) _lookup[endIndex - 1];
			col = ((PF) _data[i]).Column;

			while (i < _data.Count && ((PF) _data[i]).Column == col)
			{
				i++;
			}

			// The row of the column's last box becomes the exclusive end, capped at the row count.
			endIndex = ((PF) _data[i - 1]).DataIndex;
			if (endIndex > _lookup.Count)
			{
				endIndex = _lookup.Count;
			}
		}

		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics	g = di.Graphics;
			if	(Preferences.AntiAlias)
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
			}

			if (_lookup == null)
			{
				return;
			}

			if (_end > _lookup.Count || _start >= _lookup.Count)
			{
				return;
			}

			if (_data.Count == 0)
			{
				return;
			}

			int i = Math.Max(0, (int) _lookup[_start]);
			// i is the latest box at the first visible row. max is the box index recorded for the
			// row just past the range, used as an exclusive bound, or the box count when the range
			// reaches the last row.
			int max = _end == _lookup.Count ? _data.Count : (int) _lookup[_end];

			if (i >= max || i >= _data.Count)
			{
				return;
			}

			// Rough measure to ensure we just start on a new column
			int col = ((PF) _data[i]).Column;

			while (i > 1 && ((PF) _data[i - 1]).Column == col)
			{
				i--;
			}

			// Rough measure to ensure we include entire last column
			if (max < _data.Count)
			{
				col = ((PF) _data[max]).Column;
				// Advances max past every box of the column it points into.
				while (max < _data.Count && ((PF) _data[max]).Column <= col)
				{
					max++;
				}
			}

			// Each box takes 80% of one time-axis interval.
			int halfWidth = (int) (0.4f * TimeAxis.ApproxIntervalWidth);
			bool isMarker = ((PF) _data[i]).Marker;
			int iStart = i; // keep track of column start
			int maxY = Int32.MaxValue;
			int midX = Int32.MinValue;

			// Pen used to draw up box line
			using (Pen penDraw12 = di.CreatePen(Pen))
			{
				// Pen used to draw down box ellipse
				using (Pen penDraw21 = di.CreatePen(Pen))
				{
					// Draw column heights
					using (Font font = di.CreateFont("Arial", 8))
					{
						using (Brush colBrush = di.CreateContrastBrush(Pane.BackColor))
						{
							using (StringFormat fmt = new StringFormat())
							{
								fmt.Alignment = StringAlignment.Center;

								// Set colors
								penDraw12.Color = di.GetColor(_colorUp);
								penDraw21.Color = di.GetColor(_colorDown);

								int prevMiddle = -1;
								int prevBottom = -1;
								int prevXMiddle = -1;

								for (int j = i; j < max; j++)
								{
									PF p = (PF) _data[j];

									int xMiddle = TimeAxis.TransformTime(p.Time);
									int xLeft = xMiddle - halfWidth;
									int xRight = xMiddle + halfWidth;
									// The box spans half a box above and below its price, inset
									// one pixel. For example, with y1=100 and y2=103, the span is
									// 101..102, which is under 2 pixels, so it is reset to
									// 100..102.
									int y1 = ValueAxis.TransformValue(p.BoxPrice + _box / 2);
									int y2 = ValueAxis.TransformValue(p.BoxPrice - _box / 2);
									int yTop = Math.Min(y1, y2) + 1;
									int yBottom = Math.Max(y1, y2) - 1;

									if (yBottom - yTop < 2)
									{
										yTop = (y1 + y2) / 2 - 1;
										yBottom = yTop + 2;
									}

									if (p.Marker)
									{
                                        g.DrawLine(penDraw12, xLeft, yTop, xRight, yBottom);
                                        g.DrawLine(penDraw12, xLeft, yBottom, xRight, yTop);
									}
									else
									{ 
										// Avoid overlapping
										if (prevXMiddle == xLeft)
										{
											if (prevMiddle == -1)
											{
												prevMiddle = 2;
											}

											if (prevMiddle != prevBottom - yTop)
											{
												yTop = prevBottom + prevMiddle;
											}
										}

										g.DrawEllipse(penDraw21, Geometry.MakeRect(xLeft, yTop, xRight, yBottom));

										prevBottom = yBottom;
										prevXMiddle = xLeft;
									}

									// When a box's Marker differs from the current column's, the
									// finished column's box count (j - iStart) is drawn at the
									// previous box's midX, 5 pixels below the largest bottom seen.
									// On the last box, isMarker is flipped and iStart is
									// decremented, so the final column's count includes that box
									// and is printed at its own x.
									if (ShowColumnHeights == true)
									{
										// Figure out end X for box column
										if (j == max - 1)
										{
											midX = (xLeft + xRight) / 2;
											isMarker = ! p.Marker;
											iStart--;
										}

										if (p.Marker != isMarker)
										{
											int height = j - iStart;

											g.DrawString(height.ToString(), font, colBrush, midX, maxY + 5, fmt);

											iStart = j;
											isMarker = p.Marker;
											maxY = yBottom;
										}

										// Figure out max Y for next string
										if (maxY < yBottom)
										{
											maxY = yBottom;
										}
									}

									// This is updated after the label check, so a finished
									// column's label uses the x of that column's last box.
									midX = (xLeft + xRight) / 2;
								}
							}
						}
					}
				}
			}

			// Restores the default smoothing mode, because the Graphics object outlives this call.
			g.SmoothingMode = SmoothingMode.None;
		}

		/// <summary>
		/// Uses the same visible range and box geometry as Paint, without the circle overlap shift.
		/// Returns the input row of the first box whose X diagonal or circle outline lies within
		/// hitRadius of the point, or -1 if none does.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			if (_lookup == null)
			{
				return -1;
			}

			if (_end > _lookup.Count || _start >= _lookup.Count)
			{
				return -1;
			}

			if (_data.Count == 0)
			{
				return -1;
			}

			int i = Math.Max(0, (int) _lookup[_start]);
			int max = _end == _lookup.Count ? _data.Count : (int) _lookup[_end];

			if (i >= max || i >= _data.Count)
			{
				return -1;
			}

			// Rough measure to ensure we just start on a new column
			int col = ((PF) _data[i]).Column;

			while (i > 1 && ((PF) _data[i - 1]).Column == col)
			{
				i--;
			}

			// Rough measure to ensure we include entire last column
			if (max < _data.Count)
			{
				col = ((PF) _data[max]).Column;
				while (max < _data.Count && ((PF) _data[max]).Column <= col)
				{
					max++;
				}
			}

			int halfWidth = (int) (0.4f * TimeAxis.ApproxIntervalWidth);

			for (int j = i; j < max; j++)
			{
				PF p = (PF) _data[j];

				int xMiddle = TimeAxis.TransformTime(p.Time);
				int xLeft = xMiddle - halfWidth;
				int xRight = xMiddle + halfWidth;
				int y1 = ValueAxis.TransformValue(p.BoxPrice + _box / 2);
				int y2 = ValueAxis.TransformValue(p.BoxPrice - _box / 2);
				int yTop = Math.Min(y1, y2) + 1;
				int yBottom = Math.Max(y1, y2) - 1;

				if (yBottom - yTop < 2)
				{
					yTop = (y1 + y2) / 2 - 1;
					yBottom = yTop + 2;
				}

				if (p.Marker)
				{
					if (Geometry.PointNearLine(xLeft, yTop, xRight, yBottom, testPoint.X, testPoint.Y, hitRadius, false, false))
					{
						return p.DataIndex;
					}
					if (Geometry.PointNearLine(xLeft, yBottom, xRight, yTop, testPoint.X, testPoint.Y, hitRadius, false, false))
					{
						return p.DataIndex;
					}
				}
				else
				{
					if (Geometry.PointNearEllipse(new Point((xLeft + xRight) / 2, (yTop + yBottom) / 2), xRight - xLeft, yBottom - yTop, testPoint, hitRadius))
					{
						return p.DataIndex;
					}
				}
			}

			return -1;
		}

		public override void BuildNonLinearOffsets(IList dates, IList offsets, ref double stdTickWidth)
		{
			CheckState();

			if (_data == null)
			{
				_data = new ArrayList();
			}
			else
			{
				_data.Clear();
			}

			if (_lookup == null)
			{
				_lookup = new ArrayList();
			}
			else
			{
				_lookup.Clear();
			}

			// Recomputing only on a symbol change keeps a user-set BoxSize across rebuilds for the
			// same symbol.
			if	(_prevSymbol != _intDataSet.Symbol)
			{
				SelectBoxSize();
			}

			// Box prices advance by repeated addition in decimal, so a step such as 0.05 adds
			// exactly rather than drifting as a double would.
			decimal box = (decimal) _box;
			decimal reversal = (decimal) _reversal;
			decimal box_u, box_l;

			box_u = box_l = 0m;

			decimal box_mid = 0m;
			// mode 1 means the current column rises and -1 means it falls. The first row is
			// treated as rising.
			int mode = 1;
			int lookup = -1;
			int prev = -1;
			int col = 0;

			for (int i = 0; i < _intDataSet.Data.Count; i++)
			{
				IntervalDataRow row = (IntervalDataRow) _intDataSet.Data[i];
				decimal high, low;

				// HighLow uses both the high and the low. Every other method uses one price for
				// both bounds.
				switch(_method)
				{
					case PFMethod.HighLow:
						high = (decimal) row.High;
						low = (decimal) row.Low;
						decimal close = (decimal) row.Close;
						break;
					case PFMethod.Close:
						high = low = (decimal) row.Close;
						break;
					case PFMethod.Typical:
						high = (decimal) (row.High + row.Low + row.Close) / 3;
						low = high;
						break;
					case PFMethod.Open:
						high = low = (decimal) row.Open;
						break;
					case PFMethod.High:
						high = low = (decimal) row.High;
						break;
					case PFMethod.Low:
						high = low = (decimal) row.Low;
						break;
					default:
						throw new ApplicationException("Unknown Point & Figure style");
				}

				if	(i == 0)
				{
					// The first row anchors the grid at the multiple of box nearest its price. For
					// example, box 0.05 and high 10.12 give 202.4, which rounds to 202, so the
					// anchor is 10.10.
					box_mid = Math.Round(high / box) * box;
					box_u = box_l = box_mid;
				}

				prev = lookup;

				// j is -1 and then 1, so continuing in the current direction is tested before a
				// reversal. The break allows at most one action per row.
				for (int j = -1; j < 2; j += 2)
				{
					if (mode == -j && high >= box_u)
					{
						if (mode == -1)
						{
							// On a reversal up, box_mid sits one box below the last circle, so
							// adding two boxes starts the X column one box above it.
							box_mid += box * 2; 
							col++;
						}

						// Adds an X at each grid price up to the high. For example, from 10.10
						// with high 10.22 and box 0.05, the loop adds 10.10, 10.15 and 10.20 and
						// leaves box_mid at 10.25.
						while (box_mid <= high)
						{
							PF pf;
						
							pf.BoxPrice = (double) box_mid;
							pf.Time = row.Time;
							pf.Marker = true;
							pf.DataIndex = i;
							pf.Column = col;
							_data.Add(pf);

							box_mid += box;

							lookup++;
							prev = lookup;
						}
						box_u = box_mid;
						// The next X needs box_mid. A reversal needs the low to reach `reversal`
						// boxes below the top X; with reversal 3, that is 10.25 - 0.20 = 10.05.
						box_l = box_mid - box * (reversal + 1);
						mode = 1;
						break;
					}
					if (mode == j && low <= box_l)
					{
						if (mode == 1)
						{
							box_mid -= box * 2;
							col++;
						}

						while (box_mid >= low)
						{
							PF pf;

							pf.BoxPrice = (double) box_mid;
							pf.Time = row.Time;
							pf.Marker = false;
							pf.DataIndex = i;
							pf.Column = col;
							_data.Add(pf);

							box_mid -= box;

							lookup++;
							prev = lookup;
						}

						// This mirrors the rising case. box_u becomes `reversal` boxes above the
						// lowest circle.
						box_l = box_mid;
						box_u = box_mid + box * (reversal + 1);
						mode = -1;
						break;
					}
				}

				// prev is this row's last box, or the previous row's last box if this row added
				// none.
				_lookup.Add(prev);
				dates.Add(row.Time);
				// The column number is the row's offset, so every row in one column shares one
				// time-axis slot.
				offsets.Add((double) col);
			}

			stdTickWidth = 1;
		}

		/// <summary>
		/// Sets the box to (highest high + lowest positive low) / 100, which is 2% of their
		/// midpoint. For example, 110 and 90 give 2. If no row has a positive low, _box and
		/// _prevSymbol stay unchanged and the next build tries again.
		/// </summary>
		private void SelectBoxSize()
		{
			double max = double.MinValue;
			double min = double.MaxValue;

			foreach (IntervalDataRow row in _intDataSet.Data)
			{
				if (row.High > max)
				{
					max = row.High;
				}
				if (row.Low < min && row.Low > 0)
				{
					min = row.Low;
				}
			}

			if	(max != double.MinValue && min != double.MaxValue)
			{
				_box = (max + min) / 100;
				_prevSymbol = _intDataSet.Symbol;
			}
		}

		public override BaseProps CreateColorPropertyEditor()
		{
			return new PairColorProps() {FirstLabel = "Up", SecondLabel = "Down", Style = this};
		}

		public override BaseProps CreateParamPropertyEditor()
		{
			return new PointAndFigureParamProps() {Style = this};
		}

		public override int DefaultPointToShow
		{
			get
			{
				// The default visible row count is a third of the base value.
				return base.DefaultPointToShow / 3; // P&F graph shows lots more points
			}
		}
	}
}
