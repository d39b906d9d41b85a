/*
 * Builds and draws a Kagi chart from the closing prices of _intDataSet. BuildNonLinearOffsets must
 * run first. It turns the rows into Kagi segments (_data) that each begin at a reversal, and it
 * records in _lookup, for every row, how many segments exist so far. It also fills the caller's
 * dates and offsets so the time axis gives one slot to each segment. Paint, HitTestIndex and
 * HandleYPos then use _lookup to map row indices such as _start and _end onto segments. Thick
 * segments use FirstColor and thin ones use SecondColor, and both editors change this object
 * directly.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Utils;

#endregion

namespace BelbeNix.Charts.Widgets
{
	[Serializable]
	public class KagiStyle : BaseStyle, ISerializable, IPairColorStyle
	{
		#region Properties

		/// <summary>
		/// These lists are not serialized. They stay null until BuildNonLinearOffsets rebuilds them
		/// from the data.
		/// </summary>
		[NonSerialized]
		ArrayList _lookup;
		[NonSerialized]
		ArrayList _data;

		/// <summary>
		/// Under the default Percent method the reversal is a percent of the current extreme; under
		/// Points it is a price difference.
		/// </summary>
		double _reversal = 4;
        KagiMethod _method = KagiMethod.Percent;
		/// <summary>
		/// _colorUp is the pen for thick segments and _colorDown the pen for thin ones.
		/// </summary>
		Color _colorUp = Color.Black;
		Color _colorDown = Color.Black;

		public KagiStyle()
			: base()
		{
		}

		#endregion

		#region Serializable routines

		protected KagiStyle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(KagiStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			Serialization.Serialize(this, info, context, typeof(KagiStyle));
		}

		#endregion

		#region Common properties

		public double Reversal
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

        public KagiMethod Method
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

		#endregion

		#region IPairColorStyle implementation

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

		#region Paint
		
		public override void Paint(DrawInfo di)
		{
			CheckState();

			Graphics g = di.Graphics;
			g.SmoothingMode = SmoothingMode.None;

			// Draws nothing until BuildNonLinearOffsets has filled the lists, or when the visible
			// rows run past the rows it covered.
			if (_lookup == null)
				return;

			if (_end > _lookup.Count || _start >= _lookup.Count)
				return;

			if (_data.Count == 0)
				return;

			// Each _lookup entry is a 1-based segment count, so _lookup[_start]-1 is the segment
			// holding row _start. For example, _lookup[_start]=5 gives start 4. End is exclusive
			// and reaches one segment past the one holding row _end: _lookup[_end]=9 gives end 10.
			int start = Math.Max(0, (int)_lookup[_start] - 1);
			int end = (_end == _lookup.Count ? _data.Count : (int)_lookup[_end] + 1);

			if (end > _data.Count)
				end = _data.Count;

			int prevx = -1;
			bool prevthick = true;

			// Thick lines are twice the style's pen width with a minimum of 2; thin lines use the
			// pen width unchanged.
			using (Pen penRegular = di.CreatePen(_colorDown))
			using (Pen penThick = di.CreatePen(_colorUp))
			using (SolidBrush brRegular = new SolidBrush(penRegular.Color))
			{
				penRegular.StartCap = LineCap.Square;
				penRegular.EndCap = LineCap.Flat;

				penThick.StartCap = LineCap.Square;
				penThick.EndCap = LineCap.Flat;

				penRegular.Width = this.Pen.Width;
				penThick.Width = Math.Max(2, this.Pen.Width * 2);

				// prevthick starts true, which matches the first segment that
				// BuildNonLinearOffsets always builds thick.
				Pen pen = penThick;

				for (int i = start; i < end; i++)
				{
					int prevy = 0;

					Kagi kagi = (Kagi)_data[i];

					int x = this.TimeAxis.TransformTime(kagi.Time);
					prevy = this.ValueAxis.TransformValue(kagi.PrevPrice);
					int y = this.ValueAxis.TransformValue(kagi.Price);

					int thresy = this.ValueAxis.TransformValue(kagi.Thres);

					// prevx of -1 marks the first segment drawn, which has no horizontal shoulder
					// to its left. Later segments first draw the shoulder at the previous extreme,
					// from the previous x to this x.
					if (prevx != -1)
						g.DrawLine(pen, prevx, prevy, x, prevy);

					if (kagi.Thick == prevthick)
					{
						g.DrawLine(pen, x, prevy, x, y);
					}
					else
					{
						// When the thickness changes inside this segment, the vertical stroke is
						// split at Thres. The old pen draws from PrevPrice to Thres and the new
						// pen draws from Thres to Price.
						g.DrawLine(pen, x, prevy, x, thresy);

						pen = (kagi.Thick ? penThick : penRegular);
						g.DrawLine(pen, x, y, x, thresy);
					}

					// The pen chosen here also draws the next segment's shoulder, so each shoulder
					// takes the weight of the segment it leaves.
					pen = (kagi.Thick ? penThick : penRegular);

					prevthick = kagi.Thick;
					prevx = x;
				}
			}
		}

		#endregion

		#region Hit testing

		/// <summary>
		/// Uses the same segment window as Paint and returns an index into _data, not a row index.
		/// A hit on the vertical stroke returns i; a hit on the shoulder returns i-1, because the
		/// shoulder belongs to the previous segment.
		/// </summary>
		public override int HitTestIndex(Point testPoint, int hitRadius)
		{
			CheckState();

			if (_lookup == null)
				return -1;

			if (_end > _lookup.Count || _start >= _lookup.Count)
				return -1;

			if (_data.Count == 0)
				return -1;

			int start = Math.Max(0, (int)_lookup[_start] - 1);
			int end = (_end == _lookup.Count ? _data.Count : (int)_lookup[_end] + 1);

			if (end > _data.Count)
				end = _data.Count;

			int prevx = -1;

			for (int i = start; i < end; i++)
			{
				int prevy = 0;

				Kagi kagi = (Kagi)_data[i];

				int x = this.TimeAxis.TransformTime(kagi.Time);
				prevy = this.ValueAxis.TransformValue(kagi.PrevPrice);
				int y = this.ValueAxis.TransformValue(kagi.Price);

				if (Geometry.PointNearVLine(x, y, prevy, testPoint, hitRadius))
					return i;

				if (prevx != -1 && Geometry.PointNearHLine(x, prevx, prevy, testPoint, hitRadius))
					return i-1;

				prevx = x;
			}

			return -1;
		}

		#endregion

		#region Non-linear scale support

		public override void BuildNonLinearOffsets(IList dates, IList offsets, ref double stdTickWidth)
		{
			CheckState();

			// Every segment gets an axis slot of width 1, at offsets 1, 2, 3 and so on, dated by
			// the row that started it.
			stdTickWidth = 1;

			if (_data == null)
				_data = new ArrayList();
			if (_lookup == null)
				_lookup = new ArrayList();

			_data.Clear();
			_lookup.Clear();

			Kagi curKagi = null;
			bool up = true;
		
			int count = 0;
			bool thick = true;		// Start out thick because we don't know anything
			// threshold holds the start price of the current segment, which is the extreme it
			// turned from. Starting at MinValue means the first reversal down can never turn the
			// line thin.
			double threshold = double.MinValue;

			foreach (IntervalDataRow row in _intDataSet.Data)
			{
				double price = row.Close;

				if (curKagi == null)
				{
					curKagi = new Kagi();
					curKagi.PrevPrice = price;
					curKagi.Price = price;
					curKagi.Time = row.Time;
					curKagi.Thick = thick;
					curKagi.Thres = 0;

					_data.Add(curKagi);

					offsets.Add((double)(count+1));
					dates.Add(row.Time);

					count++;
					// _lookup gets exactly one entry per data row here and at the end of the else
					// branch, so its indices line up with row indices.
					_lookup.Add(count);
				}
				else
				{
					double rev;

					// This parses as (price > Price) == up. While rising, an equal close does not
					// extend the segment and goes to the reversal test; while falling, an equal
					// close does extend it. The first segment is treated as rising.
					if (price > curKagi.Price == up)
					{
						curKagi.Price = price;

						// On an extension the line turns thick when it rises above the segment's
						// Thres and thin when it falls below it. The first segment's Thres of 0
						// keeps it thick for positive prices.
						if (up && price > curKagi.Thres)
							thick = true;

						if (!up && price < curKagi.Thres)
							thick = false;

						curKagi.Thick = thick;
					}
					else if (_method == KagiMethod.Percent)
					{
						// Percent reversal level: with up at 50 and a reversal of 4, rev =
						// 50*96/100 = 48, so a close below 48 starts a falling segment. When
						// falling from 50, rev is 52.
						rev = curKagi.Price * (100 + (_reversal * (up ? -1 : 1))) / 100;

						if (up && price < rev || !up && price > rev)
						{
							double oldPrice = curKagi.Price;

							// At a reversal the line turns thick when the new price rises past the
							// start of the falling segment that ends here, and thin when it falls
							// below the start of the rising segment that ends here.
							if (price > threshold && price > oldPrice)
								thick = true;

							if (price < threshold && price < oldPrice)
								thick = false;

							curKagi = new Kagi();
							curKagi.PrevPrice = oldPrice;
							curKagi.Price = price;
							curKagi.Time = row.Time;
							curKagi.Thick = thick;
							curKagi.Thres = threshold;

							_data.Add(curKagi);

							offsets.Add((double)(count+1));
							dates.Add(row.Time);

							count++;
							up = !up;
							threshold = oldPrice;
						}
					}
					else
					{
						// Points reversal level: with up at 50 and a reversal of 4, rev is 46.
						rev = curKagi.Price + (_reversal * (up ? -1 : 1));

						if (up && price < rev || !up && price > rev)
						{
							double oldPrice = curKagi.Price;

							if (price > threshold && price > oldPrice)
								thick = true;

							if (price < threshold && price < oldPrice)
								thick = false;

							curKagi = new Kagi();
							curKagi.PrevPrice = oldPrice;
							curKagi.Price = price;
							curKagi.Time = row.Time;
							curKagi.Thick = thick;
							curKagi.Thres = threshold;

							_data.Add(curKagi);

							offsets.Add((double)(count+1));
							dates.Add(row.Time);

							count++;
							up = !up;
							threshold = oldPrice;
						}
					}

					_lookup.Add(count);
				}
			}

			// Appends the last row's time at the same offset as the last segment, so the axis
			// reaches the final row.
			if (_intDataSet.Data.Count > 0)
			{
				DateTime time = ((IntervalDataRow)_intDataSet.Data[_intDataSet.Data.Count - 1]).Time;
				dates.Add(time);
				offsets.Add((double)count);
			}
		}

		#endregion

		#region Param style editor
  		
		public override BaseProps CreateParamPropertyEditor()
		{
			return new KagiParamProps() { Style = this };
		}

        public override BaseProps CreateColorPropertyEditor()
		{
			return new PairColorProps() { FirstLabel = "Thick", SecondLabel = "Thin", Style = this };
		}

		public override int DefaultPointToShow
		{
			get
			{
				// Integer division: a base default of 100 gives 33.
				return base.DefaultPointToShow / 3;
			}
		}

		#endregion

		#region Custom Y position

		public override bool CustomHandlePositions
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Needs BuildNonLinearOffsets to have run. Starting from the segment that holds row index,
		/// it steps forward while segment start times are not after that row's time. It returns the
		/// Price of the last segment reached, which is that segment's extreme and not the row's
		/// close. Indices outside _lookup give NaN.
		/// </summary>
		public override double HandleYPos(DataSet dataSet, int index)
		{
			if (index < 0 || index >= _lookup.Count)
				return double.NaN;

			int kagiIndex = (int)_lookup[index] - 1;
			DateTime time = ((DataRow)dataSet.Data[index]).Time;

			if (kagiIndex < 0 || kagiIndex >= _data.Count)
				return double.NaN;

			Kagi test = (Kagi)_data[kagiIndex];
			Kagi kagi = test;

			for (; (test.Time <= time && kagiIndex < _data.Count); test = (Kagi)_data[kagiIndex], kagiIndex++)
				kagi = test;
							
			return kagi.Price;
		}

		#endregion

		#region Inner class: Kagi

		/// <summary>
		/// Time is the row that started the segment and PrevPrice is the extreme it turned from,
		/// which is its shoulder level. Price is its furthest extreme so far, and Thres is where a
		/// change in thickness splits its vertical stroke.
		/// </summary>
		class Kagi
		{
			public DateTime Time;
			public double Price;
			public double PrevPrice;
			public bool Thick;
			public double Thres;
		}

		#endregion
	}
}
