namespace BelbeNix.Charts
{
	using System;
	using System.Drawing;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using BelbeNix.Utils;

	/// <summary>
	/// A <see cref="Pane" /> value axis that is drawn by the <see cref="Chart" /> margins.
	/// </summary>
	[Serializable]
	public class ValueAxis : ISerializable
	{
		/// <summary>
		/// Sentinel meaning "no setting". It is half of double.MinValue so it never equals the
		/// default MinBoundary, and it is always compared with ==, so only this exact value counts
		/// as Auto.
		/// </summary>
		public static readonly double Auto = double.MinValue / 2;

		private ChartPane		_pane;
		private double			_maxValue;
		private double			_minValue;
		private double			_maxBoundary;
		private double			_minBoundary;
		private double			_maxSetting;
		private double			_minSetting;
		private bool			_allowDrag;
		private bool			_autoScale;
		private double			_percentPadding;
		private bool			_invert;
		private bool			_log;
		private bool			_lockAspect;
		private double			_lockRatio;
        private double _topPercentPadding;
        private double _bottomPercentPadding;

        [NonSerialized]
		private double			_dragRefValue;
		[NonSerialized]
		private double			_dragRefMaxValue;
		[NonSerialized]
		private double			_dragRefMinValue;
		[NonSerialized]
		private Point			_dragStartPoint;
        [NonSerialized]
        private double _dragTopPercentPadding;
        [NonSerialized]
        private double _dragBottomPercentPadding;

        [NonSerialized]
		private int				_physicalTop;
		[NonSerialized]
		private int				_physicalBottom;
		[NonSerialized]
		private double			_transOffset;
		[NonSerialized]
		private double			_transScale;

		private string			_valueName;
		private int				_decimalPlaces;


		/// <summary>
		/// Instantiates a new <see cref="ValueAxis" /> object which is used for conversion from values to screen coordinates.
		/// </summary>
		/// <param name="pane">The <see cref="Pane" /> associated with this value axis.</param>
		public ValueAxis(ChartPane pane)
		{
			_pane = pane;
			_minValue = 0.0;
			_maxValue = 20.0;
			_minBoundary = double.MinValue;
			_maxBoundary = double.MaxValue;
			_minSetting = Auto;
			_maxSetting = Auto;
			_autoScale = true;
			_allowDrag = true;
			_percentPadding = 5;
			_decimalPlaces = -1;
			_invert = false;
			_log = false;
			_lockAspect = false;
			_lockRatio = 0.1;
            _bottomPercentPadding = 5;
            _topPercentPadding = 5;
        }

		/// <summary>
		/// Deserialization Constructor.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> of the object that is being instantiated.</param>
		/// <param name="context">The <see cref="StreamingContext" /> of this <see cref="GetObjectData" /> request.</param>
		protected ValueAxis(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(ValueAxis));

			// A stored setting of negative infinity is read back as Auto, so such settings still
			// mean "no setting" after loading.
			if(double.IsNegativeInfinity(_minSetting))
			{
				_minSetting = Auto;
			}
			if(double.IsNegativeInfinity(_maxSetting))
			{
				_maxSetting = Auto;
			}
		}

		/// <summary>
		/// Populates the serialization data for this object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> of the object that is being populated.</param>
		/// <param name="context">The <see cref="StreamingContext" /> of this <see cref="GetObjectData" />request.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			string[] excludeFields = null;
			// In a dirty test the visible range is left out, so a range that changes through auto
			// scaling or dragging alone does not mark the axis as changed.
			if(context.Context == SerializeMode.DirtyTest)
			{
				excludeFields = new string[] { "_maxValue", "_minValue" };
			}
			Serialization.Serialize(this, info, context, typeof(ValueAxis), excludeFields);
		}


		#region Properties

		/// <summary>
		/// Gets the parent <see cref="Pane" /> for this <see cref="ValueAxis" />.
		/// </summary>
		public ChartPane Pane
		{
			get { return _pane; }
		}

		/// <summary>
		/// Gets or sets the name of this value axis.
		/// </summary>
		public string ValueName
		{
			get { return _valueName; }
			set { _valueName = value; }
		}

		/// <summary>
		/// Gets or sets the number of decimal places to show on labels.
		/// </summary>
		public int DecimalPlaces
		{
			get { return _decimalPlaces; }
			set { _decimalPlaces = value; }
		}

		/// <summary>
		/// Gets the pixel position of the top of this axis.
		/// </summary>
		public int PhysicalTop
		{
			get { return _physicalTop; }
		}

		/// <summary>
		/// Gets the pixel position of the bottom of this axis.
		/// </summary>
		public int PhysicalBottom
		{
			get { return _physicalBottom; }
		}

		/// <summary>
		/// Gets or sets a boolean value that defines whether or not this <see cref="ValueAxis" /> automatically scales when the data updates.
		/// </summary>
		public bool AutoScale
		{
			get{ return _autoScale;	}
			set 
			{
				_autoScale = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a boolean value that defines whether or not dragging is allowed on this axis.
		/// </summary>
		public bool AllowDragNow
		{
			get	{ return _allowDrag; }
			set { _allowDrag = value; }
		}
		
		/// <summary>
		/// Gets or sets a boolean value that defines whether or not dragging is allowed on this axis.
		/// </summary>
		public bool AllowDrag
		{
			get	{ return _allowDrag; }
			set { _allowDrag = value; }
		}

		/// <summary>
		/// Gets the minimum value currently visible on this axis.
		/// </summary>
		public double MinValue
		{
			get { return _minValue; }
		}
	
		/// <summary>
		/// Gets the maximum value currently visible on this axis.
		/// </summary>
		public double MaxValue
		{
			get { return _maxValue; }
		}

		/// <summary>
		/// Gets or sets the soft maximum for the visible or automatically scaled area on this axis.  Set to <see cref="ValueAxis.Auto" /> to disable setting.
		/// </summary>
		public double MaxSetting
		{
			get { return _maxSetting; }
			set
			{
				_maxSetting = value;
				if(_maxSetting != Auto) { _maxValue = _maxSetting; }
			}
		}

		/// <summary>
		/// Gets or sets the soft minimum for the visible or automatically scaled area on this axis.  Set to <see cref="ValueAxis.Auto" /> to disable setting.
		/// </summary>
		public double MinSetting
		{
			get { return _minSetting; }
			set
			{
				_minSetting = value;
				if(_minSetting != Auto) { _minValue = _minSetting; }
			}
		}

		/// <summary>
		/// Gets or sets a hard minimum for the visible area on this axis.
		/// </summary>
		public double MinBoundary
		{
			get { return _minBoundary; }
			set 
			{
				_minBoundary = value;
				CheckBoundary();
			}
		}
		
		/// <summary>
		/// Gets or sets a hard maximum for the visible area on this axis.
		/// </summary>
		public double MaxBoundary
		{
			get { return _maxBoundary; }
			set 
			{
				_maxBoundary = value;
				CheckBoundary();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this axis is inverted.
		/// </summary>
		public bool Invert
		{
			get { return _invert; }
			set { _invert = value; }
		}

		
		/// <summary>
		/// Gets or sets a value indicating whether or not this axis is auto scaling using the logarithm of the data.
		/// </summary>
		public bool Log
		{
			get { return _log; }
			set { _log = value; }
		}

		/// <summary>
		/// Gets a value indicating whether or not this axis is auto scaling using the logarithm of the data.  
		/// This property returns <see langword="false" /> if there is negative or 0 data within the visible area.
		/// </summary>
		public bool UsingLog
		{
			// Log scaling needs both ends of the visible range above zero, because the logarithm
			// of zero or a negative number is not finite. Otherwise the axis quietly falls back to
			// linear even when Log is set.
			get { return _log && MinValue > 0 && MaxValue > 0; }
		}


		/// <summary>
		/// Gets or sets a value indicating whether this axis is auto aspect locking.
		/// </summary>
		public bool LockAspect
		{
			get 
			{
				return _lockAspect;
			}
			set 
			{ 
				_lockAspect = value;
			}
		}

		/// <summary>
		/// Gets or sets the aspect lock ratio.  
		/// This is the ratio of the visible price range height to visible time bar width.
		/// </summary>
		public double LockRatio
		{
			get { return _lockRatio; }
			set { _lockRatio = value; }
		}
		
		
		/// <summary>
		/// Gets a formatting string that represents the number of decimal places to format into.
		/// </summary>
		public string FormatString
		{
			get
			{
				if(_decimalPlaces < 0) { return "N3"; }
				else { return string.Format("N{0}", _decimalPlaces); }
			}
		}

		/// <summary>
		/// Gets the ratio of value range to pixel range.
		/// </summary>
		public double TransScale
		{
			get { return _transScale; }
		}

        /// <summary>
        /// Gets the ratio of value to pixel range, for determing response threshold table.
        /// </summary>
		public double ResponseValue
        {
            get 
            {
                return Math.Abs((MaxValue - MinValue) / (PhysicalTop - PhysicalBottom) * 20);
            }
        }

     
        /// <summary>
        /// A top padding of 0 means "not set" and falls back to the shared _percentPadding.
        /// </summary>
        private double TopPercent
        {
            get
            {
                if (_topPercentPadding != 0)
                {
                    return _topPercentPadding;
                }
                else
                {
                    return _percentPadding;
                }
            }
        }

        /// <summary>
        /// A bottom padding of 0 means "not set" and falls back to the shared _percentPadding.
        /// </summary>
        private double BottomPercent
        {
            get
            {
                if (_bottomPercentPadding != 0)
                {
                    return _bottomPercentPadding;
                }
                else
                {
                    return _percentPadding;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the range of values visible on this axis.
        /// </summary>
        /// <param name="newMin">The new minimum.</param>
        /// <param name="newMax">The new maximum.</param>
		public void SetRange(double newMin, double newMax)
		{
			_minValue = newMin;
			_maxValue = newMax;
			
			//check boundaries
			if(CheckBoundary())
			{
				SetPhysicalBounds(_physicalTop, _physicalBottom);
				Invalidate();
			}
		}

		/// <summary>
		/// Forces the visible value range to stay within the boundaries.
		/// </summary>
		/// <returns><see langword="true" /> if the visible area is within the boundaries; otherwise <see langword="false" />.</returns>
		private bool CheckBoundary()
		{
			// Clamps the range to the boundaries. When a clamp happens, SetRange runs this check
			// again. The clamped values then pass, so the physical bounds are recalculated and the
			// pane redrawn on that second pass only. The return value reports whether the range
			// was already inside on entry.
			bool isOk = true;
			if(_minValue < _minBoundary) 
			{ 
				_minValue = _minBoundary;
				isOk = false;
			}
			if(_maxValue > _maxBoundary) 
			{ 
				_maxValue = _maxBoundary;
				isOk = false;
			}
			if(!isOk)
			{
				SetRange(_minValue, _maxValue);
			}
			return isOk;
		}

		/// <summary>
		/// Zooms in the vertical price scale, making the space tighter when drawn.
		/// </summary>
		public void ZoomIn()
		{
			// Zoom in trims 10% from each end, leaving 80% of the span. Zoom out adds 12.5% of the
			// current span to each end, which undoes it. For example, a span of 100 zooms in to
			// 80, and 80 plus 10 on each side gives 100 again.
			double offset = (_maxValue - _minValue) * 0.1;
			SetRange(_minValue + offset, _maxValue - offset);
		}

		/// <summary>
		/// Zooms out the vertical price scale, making the space wider when drawn.
		/// </summary>
		public void ZoomOut()
		{
			double offset = (_maxValue - _minValue) * 0.125;
			SetRange(_minValue - offset, _maxValue + offset);
		}

        /// <summary>
		/// Starts a mouse drag on the value axis.
		/// </summary>
		/// <param name="point">The point on the screen that the drag started.</param>
        public void StartDrag(Point point)
        {
            // Saves the range and paddings at the start of the drag, so each update is measured
            // from these values rather than building on the last update.
            _dragRefValue = _minValue;
            _dragRefMaxValue = _maxValue;
            _dragRefMinValue = _minValue;
            _dragStartPoint = point;
            _dragTopPercentPadding = _topPercentPadding;
            _dragBottomPercentPadding = _bottomPercentPadding;
        }

		/// <summary>
		/// Updates a mouse drag on the value axis.
		/// </summary>
		/// <param name="offset">The offset of the mouse from the start of the drag.</param>
		public void UpdateDrag(int offset)
		{
            // With manual scaling a drag pans the range and keeps its span. The pixel offset times
            // _transScale is the value shift, taken from the range recorded by StartDrag.
            if (!_autoScale)
            {
                if (UsingLog)
                {
                    // On a log axis the pan happens in log space, so the ratio between max and min
                    // stays the same instead of the difference.
                    double diff = Math.Log(_maxValue) - Math.Log(_minValue);

                    _minValue = Math.Exp(Math.Log(_dragRefValue) - offset * _transScale);
                    if (_minValue < MinBoundary) { _minValue = MinBoundary; }
                    _maxValue = Math.Exp(Math.Log(_minValue) + diff);
                }
                else
                {
                    double diff = _maxValue - _minValue;

                    _minValue = _dragRefValue - offset * _transScale;
                    if (_minValue < MinBoundary) { _minValue = MinBoundary; }
                    _maxValue = _minValue + diff;
                }

                //check boundaries
                CheckBoundary();
                return;
            }

            // With auto scaling a drag only changes padding, and only when it starts inside the
            // left or right margin next to this pane.
            if (_pane == null || _pane.Chart == null)
            {
                return;
            }

            if (!(_pane.Chart.LeftMargin.DrawArea(_pane).Contains(_dragStartPoint) ||
                _pane.Chart.RightMargin.DrawArea(_pane).Contains(_dragStartPoint)))
            {
                return;
            }

            int physHeight = Math.Abs(_physicalTop - _physicalBottom);
            // A drag starting in the upper half changes the top padding. In the lower half the
            // sign is flipped so that moving away from the centre grows the padding either way.
            bool isTopMargin = _dragStartPoint.Y <= (_physicalBottom + _physicalTop) / 2 ;
            if (!isTopMargin) { offset = -offset; }
            // Stops before the height would become zero or negative, which would make the
            // percentage meaningless.
            if (physHeight + offset <= 0) { return; }

            // Converts the pixel drag to a percent of axis height and adds it to the padding saved
            // at drag start. For example, 20 pixels on a 400 pixel axis adds 5%.
            double percentOffset = (double)offset / (double)physHeight * 100;
            // When the axis is inverted, the upper half shows the low values, so the two paddings
            // swap.
            if ((isTopMargin && !_invert) || (!isTopMargin && _invert))
            {
                SetTopPercentPadding(percentOffset + _dragTopPercentPadding);
            }
            else
            {
                SetBottomPercentPadding(percentOffset + _dragBottomPercentPadding);
            }
        }

        public void UpdateDragold(int offset)
        {
            if (UsingLog)
            {
                double diff = Math.Log(_maxValue) - Math.Log(_minValue);

                _minValue = Math.Exp(Math.Log(_dragRefValue) - offset * _transScale);
                if (_minValue < MinBoundary) { _minValue = MinBoundary; }
                _maxValue = Math.Exp(Math.Log(_minValue) + diff);
            }
            else
            {
                double diff = _maxValue - _minValue;

                _minValue = _dragRefValue - offset * _transScale;
                if (_minValue < MinBoundary) { _minValue = MinBoundary; }
                _maxValue = _minValue + diff;
            }

            //check boundaries
            CheckBoundary();
        }
		/// <summary>
		/// Rounds the given value to the number of decimal places on the value axis.
		/// </summary>
		/// <param name="val">The value to round.</param>
		/// <returns>The rounded value.</returns>
		public double Round(double val)
		{
			if(_decimalPlaces < 0) { return val; }
			else { return Math.Round(val, _decimalPlaces); }
		}

		/// <summary>
		/// Converts a scaled value to an unscaled pixel.
		/// </summary>
		/// <param name="val">The value to convert.</param>
		/// <returns>The integer pixel value.</returns>
		public int TransformValue(double val)
		{
			if(UsingLog) { val = Math.Log(val); }
			// A NaN or out-of-range double casts to int.MinValue, and that result is reported as
			// pixel 0.
			int ret = (int)((val + _transOffset) / _transScale);
			return (ret == int.MinValue) ? 0 : ret;
		}

		/// <summary>
		/// Converts a scaled value to an unscaled float pixel.
		/// </summary>
		/// <param name="val">The value to convert.</param>
		/// <returns>The float pixel value.</returns>
		public float TransformValueF(double val)
		{
			if(UsingLog) { val = Math.Log(val); }
			return (float)((val + _transOffset) / _transScale);
		}

		/// <summary>
		/// Converts an unscaled pixel to a scaled value.
		/// </summary>
		/// <param name="pos">The pixel position to convert.</param>
		/// <returns>The scaled value at the pixel postion.</returns>
		public double TransformPosition(int pos)
		{
			// This is the inverse of TransformValue. On a log axis the result is turned back with
			// Exp and then rounded to the label precision.
			double ret = pos * _transScale - _transOffset;
			if(UsingLog) { ret = Math.Exp(ret); }
			return Round(ret);
		}

		/// <summary>
		/// Sets the pixel position of this axis.
		/// </summary>
		/// <remarks>
		/// This should only be called by the <see cref="Pane" /> class.
		/// </remarks>
		/// <param name="top">The pixel position of the top of the axis.</param>
		/// <param name="bottom">The pixel position of the bottom of the axis.</param>
		public void SetPhysicalBounds(int top, int bottom)
		{
			// Builds the linear map pixel = (value + offset) / scale, using log values when
			// UsingLog is true. For example, with top 0, bottom 400, min 0 and max 100, the scale
			// is -0.25 and the offset is -100. Value 100 maps to pixel 0 and value 0 maps to pixel
			// 400. Inverting flips the sign of the scale and anchors on the minimum instead.
			_physicalTop = top;
			_physicalBottom = bottom;
			double maxv = (UsingLog) ? Math.Log(_maxValue) : _maxValue;
			double minv = (UsingLog) ? Math.Log(_minValue) : _minValue;
			double mv = (_invert) ? minv : maxv;
			double inv = (_invert) ? -1.0 : 1.0;
			_transScale = inv * (minv - maxv) / (bottom - top);
			_transOffset = _transScale * top - mv;
		}

		/// <summary>
		/// Applies auto scaling.
		/// </summary>
		public void ApplyAutoScale()
		{
			// Aspect lock takes priority over auto scaling and padding. It handles the whole range
			// by itself.
			if(LockAspect)
			{
				ApplyAspectLock();
				return;
			}
			
			// Auto scaling of y-axes
			if(!AutoScale) return;

			// Get current range
			Range range = GetRange();
			if(range == null) return;

			// Apply padding
			if (_log && range.Min > 0)
			{
				try
				{
					double max = Math.Log(range.Max);
					double minv = Math.Log(range.Min);
					double offset = max - minv;
					max += offset * TopPercent / 100;
					minv -= offset * BottomPercent / 100;
					range.Max = Math.Exp(max);
					range.Min = Math.Exp(minv);
				}
				catch { }
			}
			else
			{
				// For example, with a range of 100 to 200 and 5% padding on both sides, the result
				// is 95 to 205.
				double offset = range.Max - range.Min;
				range.Min -= offset * BottomPercent / 100;
				range.Max += offset * TopPercent / 100;
			}
			// A flat range would give a zero span in SetPhysicalBounds. It is widened by 1 on each
			// side instead.
			if(range.Max == range.Min) // so we don't get a divide by zero
			{
				range.Max += 1;
				range.Min -= 1;
			}

			// Copy data over
			if(_minSetting == Auto) _minValue = range.Min;
			if(_maxSetting == Auto) _maxValue = range.Max;
			
			// Check boundaries
			CheckBoundary();

			// Floaters
			if(range.Floaters.Count > 0)
			{
				SetPhysicalBounds(_physicalTop, _physicalBottom);
				foreach(Range.Floater floater in range.Floaters)
				{
					int y = TransformValue(floater.Value) + floater.Offset;
					double val = TransformPosition(y);
					if(_minValue > val) { _minValue = val; }
					if(_maxValue < val) { _maxValue = val; }
				}

				// Check boundaries again in case the limts were changed 
				CheckBoundary();
				
				// We changed our bounds but we don't want to cause a recursive
				// loop (the bounds are floating based upon themselves)
				// so we just recalculate our physical bounds (silently)
				SetPhysicalBounds(_physicalTop, _physicalBottom);
			}
		}

        private void ApplyAspectLock()
        {
            try
            {
                double mid = (_maxValue + _minValue)/2;
                if (AutoScale)
                {
                    Range range = GetRange();
                    if(range != null)
                    {
                        mid = (range.Max + range.Min) / 2;
                    }
                }

                TimeAxis xAxis = _pane.TimeAxis;
                // The span is bars per pixel, times the axis height in pixels, times LockRatio.
                // This keeps price per bar on screen fixed. It centres on the data midpoint when
                // auto scaling and on the current midpoint otherwise. Any exception leaves the
                // range unchanged apart from the boundary check.
                double diff = (double)xAxis.TicksBetween(xAxis.StartTime, xAxis.EndTime, TimeDelta.Bars)
                    / (xAxis.PhysicalRight - xAxis.PhysicalLeft) 
                    * (PhysicalBottom - PhysicalTop) * LockRatio;

                // The max is always set from min plus span, even when a max setting exists.
                if (_minSetting == Auto) _minValue = mid - diff / 2;
                if(_minValue < _minBoundary) _minValue = _minBoundary;

                _maxValue = _minValue + diff;
            }
            catch { }
		
            // Check boundaries
            CheckBoundary();
        }

		/// <summary>
		/// Combines the value ranges of the plots drawn against this axis. Returns null when none
		/// contribute.
		/// </summary>
		private Range GetRange()
		{
			Range ret = null;
			Range range;

            BelbeNix.Charts.Widgets.Plot firstPlot = null;
            string security = "";

            // When several plots use this axis, the last one found sets the symbol and the
            // reference plot.
            foreach (BelbeNix.Charts.Widgets.Plot plot in _pane.Widgets.Plots)
            {
                if (plot.ValueAxis == this)
                {
                    security = plot.DataSet.Security.Symbol;
                    firstPlot = plot;
                }
            }

            bool isPercent = false;                
            foreach (BelbeNix.Charts.Widgets.Plot plot in _pane.Widgets.Plots)
            {
                bool useCurValues = false;

                // A price plot of the same symbol counts even when it uses another axis, but only
                // if the reference plot is also a price plot.
                if ((plot.ValueAxis == this || (plot is BelbeNix.Charts.Widgets.PricePlot && firstPlot is BelbeNix.Charts.Widgets.PricePlot && plot.DataSet.Security.Symbol == security)))
                {
                    useCurValues = false;
                    if (plot.isPercentMode)
                    {
                        isPercent = true;

                        // if set to percent mode, do auto range,, setting the min boundary
                        // to -Infinity, prevents mouse drags from zooming/going in some
                        // other way funny...
                        MinBoundary = double.MinValue;
                    }
                    
                    // if one of them are in percent mode, ONLY do auto ranges for StylePlots,
                    // and for values outside of the currently visible window
                    if (isPercent)
                    {
                        if (plot is BelbeNix.Charts.Widgets.StyledPlot)
                        {
                            useCurValues = true;
                        }
                    }
                    else
                    {
                        useCurValues = true;
                    }

                    if (useCurValues) 
                    {
                        range = plot.GetValueRange();
                        if(ret == null) { ret = range; }
                        else { ret.Combine(range); }
                    }
                }

            }
            return ret;
		}

        /// <summary>
        /// Same as GetRange, but limited to the given time window and to plots on this axis only.
        /// Padding is applied linearly when asked, even on a log axis.
        /// </summary>
        public Range GetLocalRange(ChartPane pane, DateTime startTime, DateTime endTime, bool applyPadding)
        {
            Range ret = null;
            Range range;

            foreach (BelbeNix.Charts.Widgets.Plot plot in pane.Widgets.Plots)
            {
                if (plot.ValueAxis == this)
                {
                    range = plot.GetValueRange(startTime, endTime);
                    if (ret == null) { ret = range; }
                    else { ret.Combine(range); }
                }
            }

            if (ret != null & applyPadding)
            {
                double offset = ret.Max - ret.Min;
                ret.Min -= offset * BottomPercent / 100;
                ret.Max += offset * TopPercent / 100;
            }

            return ret;
        }

        /// <summary>
        /// Steps the padding down or up by _percentPadding, never below _percentPadding. For
        /// example, with a step of 5, 15 becomes 10 when zooming in and 20 when zooming out.
        /// </summary>
        public double GetNewPercenPadding(double original, bool zoomin)
        {
            double ret = original;
            if (ret == 0) 
            {
                ret = 5;
            }
            ret = original + (zoomin ? -1 : 1) * _percentPadding;
            if (ret < _percentPadding)
            {
                ret = _percentPadding;
            }
            return ret;
        }

        /// <summary>
        /// Zooming in stops once the top padding is at its minimum.
        /// </summary>
        public void ScaleTopPercenPadding(bool zoomin)
        {
            if (zoomin && IsMinTopPercentPadding)
            {
                return;
            }
            SetTopPercentPadding(GetNewPercenPadding(_topPercentPadding, zoomin));
        }

        /// <summary>
        /// Zooming out stops once the visible minimum is exactly 0.
        /// </summary>
        public void ScaleBottomPercentPadding(bool zoomin)
        {
            if (!zoomin && IsMaxBottomPercentPadding)
            {
                return;
            }
            SetBottomPercentPadding(GetNewPercenPadding(_bottomPercentPadding, zoomin));
        }

        /// <summary>
        /// Clamps the padding to at least _percentPadding. It also turns auto scaling on, because
        /// padding only has an effect during auto scaling, and then rescales right away.
        /// </summary>
        private void SetBottomPercentPadding(double newBottomPercentPadding)
        {
            if (newBottomPercentPadding >= _percentPadding)
            {
                _bottomPercentPadding = newBottomPercentPadding;
            }
            else
            {
                _bottomPercentPadding = _percentPadding;
            }
            _autoScale = true;
            ApplyAutoScale();
            Invalidate();
        }

        /// <summary>
        /// Clamps the padding to at least _percentPadding. It also turns auto scaling on and
        /// rescales right away, for the same reason as the bottom padding.
        /// </summary>
        private void SetTopPercentPadding(double newTopPercentPadding)
        {
            if (newTopPercentPadding >= _percentPadding)
            {
                _topPercentPadding = newTopPercentPadding;
            }
            else
            {
                _topPercentPadding = _percentPadding;
            }
            _autoScale = true;
            ApplyAutoScale();
            Invalidate();
        }

        /// <summary>
        /// Unlike the setters, this does not turn auto scaling on. The new paddings only show if
        /// auto scaling is already on.
        /// </summary>
        public void ResetPercentToDefault()
        {
            _topPercentPadding = _percentPadding;
            _bottomPercentPadding = _percentPadding;
            ApplyAutoScale();
            Invalidate();
        }

        public bool IsMinTopPercentPadding
        {
            get { return _topPercentPadding == _percentPadding; }
        }

        public bool IsMinBottomPercentPadding
        {
            get { return _bottomPercentPadding == _percentPadding; }
        }

        /// <summary>
        /// The "maximum" bottom padding is reached when the visible minimum is exactly 0.
        /// </summary>
        public bool IsMaxBottomPercentPadding
        {
            get { return _minValue == 0; }
        }
		/// <exclude />
		public void Invalidate()
		{
			_pane.InvalidateAll();
		}

        /// <summary>
        /// Draws the scale tag that shows the current price of the data even if the axis is across the chart.
        /// </summary>
        /// <param name="di">An object containing device context information used for drawing.</param>
        /// <param name="val">The end Y value for the line.</param>
        /// <param name="col">The color of the line.</param>
        public void DrawTag(DrawInfo di, double val, Color col)
        {
            // Only the axis painted by the right axis painter draws a tag. On any other axis this
            // does nothing.
            if (this.Pane.RightAxisPainter.ValueAxis == this)
            {
                this.Pane.RightAxisPainter.DrawTag(di, val, col, 0);
            }
        }

		#endregion
    }

    /// <summary>
    /// A strip at one side of the chart where value axis labels are drawn. It matches each pane's
    /// height.
    /// </summary>
    [Serializable]
    public class ValueAxisMargin : ISerializable
    {
        public const int _defaultWidth = 52;

        private Chart _chart;
        private AxisSide _side;

        private bool _visible = true;
        private int _width = 52;
        private static int _defWidth = 0;

        private static System.Drawing.Font font = new System.Drawing.Font("Arial", 9);

        /// <summary>
		/// Instantiates a new <see cref="ValueAxisMargin" /> object which provides the space that a value axis is drawn into.
		/// </summary>
		/// <param name="chart">The <see cref="Chart" /> that owns this margin.</param>
		/// <param name="side">The side of the chart that this margin is drawn on.</param>
		/// <param name="visible">Whether or not this margin is visible.</param>
        public ValueAxisMargin(Chart chart, AxisSide side, bool visible)
        {
            if (chart == null)
            {
                throw new ArgumentNullException();
            }
            _chart = chart;
            _side = side;
            _visible = visible;
            // The width is measured from sample text in the label font plus 15 pixels, so it
            // follows the system text scaling.
            _width = System.Windows.Forms.TextRenderer.MeasureText("TEST", font).Width + 15;
        }

        /// <summary>
		/// Deserialization Constructor.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> of the object that is being instantiated.</param>
		/// <param name="context">The <see cref="StreamingContext" /> of this <see cref="GetObjectData" /> request.</param>
		protected ValueAxisMargin(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(ValueAxisMargin));
            // The width is measured again after loading, so a stored width is replaced by one that
            // fits the current display.
            _width = System.Windows.Forms.TextRenderer.MeasureText("TEST", font).Width + 15;
		}

		/// <summary>
		/// Populates the serialization data for this object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> of the object that is being populated.</param>
		/// <param name="context">The <see cref="StreamingContext" /> of this <see cref="GetObjectData" />request.</param>
		[SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(ValueAxisMargin));
        }


        #region Properties

		/// <summary>
		/// Gets or sets a value indicating whether or not this margin is visible.
		/// </summary>
		public bool Visible 
		{
			get { return _visible; }
			set
			{
				_visible = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the width of this panel, in pixels, if visible. (This value is then overridden by VisibleWidth). 
		/// </summary>
		public int Width 
		{
			get { return _width; }
			set 
			{
				_width = value;
				Invalidate();
			}
		}

        /// <summary>
        /// Gets the default width of a ValueAxisMargin.
        /// </summary>
        public static int DefaultWidth
        {
            get
            {
                // Measured once and then cached. 0 means not measured yet.
                if (_defWidth == 0)
                {
                    _defWidth = System.Windows.Forms.TextRenderer.MeasureText("TEST", font).Width + 15;
                }
                return _defWidth;
            }
        }
	
		
		/// <summary>
		/// Gets the parent <see cref="Chart" /> of this <see cref="ValueAxisMargin" />.
		/// </summary>
		public Chart Chart 
		{
			get { return _chart; }
		}

		/// <summary>
		/// Gets the side that this axis will be drawn on.
		/// </summary>
		public AxisSide Side
		{
			get { return _side; }
		}


		/// <summary>
		/// Gets the actual width of this panel, in pixels.
		/// </summary>
		public int VisibleWidth
		{
			get 
			{
				// A hidden margin takes no space, but its Width is kept.
				if(!_visible) { return 0; }
				return _width;
			}
		}

		/// <summary>
		/// Gets the left pixel postion of this axis margin.
		/// </summary>
		public int Left
		{
			get
			{
				// Any side other than Left is placed at the right edge of the chart.
				if(_side != AxisSide.Left) { return _chart.Width - VisibleWidth; }
				else { return 0; }
			}
		}

		/// <summary>
		/// Gets the right pixel postion of this axis margin.
		/// </summary>
		public int Right
		{
			get 
			{
				if(_side != AxisSide.Left) { return _chart.Width; }
				else { return VisibleWidth; }
			}
		}

		#endregion

		#region Methods

        /// <summary>
        /// Invalidates this margin.
        /// </summary>
        public void Invalidate()
        {
            this.Chart.Invalidate();
        }

        /// <summary>
        /// Gets the rectangle that defines the space this margin draws into.
        /// </summary>
        /// <param name="pane">The pane to match the vertical pixel range of.</param>
        /// <returns>The <see cref="Rectangle" /> representing the region for this margin and the provided pane.</returns>
        public Rectangle DrawArea(Pane pane)
        {
            Rectangle rect = pane.DrawArea;
            return new Rectangle(this.Left, rect.Top, this.VisibleWidth, rect.Height);
        }

        #endregion
    }


}
