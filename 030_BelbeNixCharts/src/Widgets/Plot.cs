/*
 * Defines the abstract base for chart plots that draw one data column of a DataSet against the
 * chart's time and value axes. It also defines a read-only collection that picks the plots out of
 * a widget list. DetermineRange fixes the visible row window (_start, _end) from the time axis.
 * GetValueRange then scans that window for the value extent, and in percent mode the same scan
 * refreshes the baseline that HandleYPos and ToolTip later use to turn prices into percentages.
 * Cursor queries (ToolTip, getValuesOnThisCursor) map a screen X to a time, find the row and
 * format its values, while the eight edit handles are evenly spaced times snapped onto data rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Plot forms the base class for all plot objects on a chart. It is the inheritor's responsibility to ensure
    /// 
    /// <list type="number">
    /// <item>The Attach methods.</item> 
    /// <item>The OnPlot method.</item> 
    /// <item>The HitTestIndex method and HitTest methods.</item> 
    /// <item>YValueAt and ValueAtYPos methods.</item> 
    /// </list>
    /// </summary>
    [Serializable]
    public abstract class Plot : Widget, ISerializable
    {
        /// <summary>
        /// Column indexes into DataSet for the plotted value and its timestamp; DataColumn and
        /// TimeColumn expose them, and this class only reads them.
        /// </summary>
        protected int _dataCol, _timeCol;
        private bool _isPercentMode;
        private bool _percentShowSector;
        /// <summary>
        /// Number of edit handles; HandleVirtualPos spreads them so that handle 0 and handle 7 span
        /// the visible time range, which is why its divisor is _handleCount - 1.
        /// </summary>
        private readonly int _handleCount = 8;
        private bool _joinAcrossNulls = true;
        private bool _stacked = true;
        private DateTime _percentStartDate = DateTime.MinValue;
        /// <summary>
        /// Baseline for percent mode: GetValueRange overwrites it from the data, and values are
        /// converted to percentages only while it is above zero.
        /// </summary>
        private double _percentBaseLineValue = 0d;

        // this is used in DetermineRange
        [NonSerialized]
        internal int _start, _end;

        /// <summary>
        /// Value of the last axis tag built by AxisTags.
        /// </summary>
        [NonSerialized]
        protected double _prevTagPos;
        /// <summary>
        /// Fade level copied onto each axis tag; DecreaseFade steps it toward zero.
        /// </summary>
        [NonSerialized]
        protected float _fade;

        public abstract DataSet DataSet { get; }

        public abstract int HitTestIndex(Point testPoint, int hitRadius);

        public bool isPercentMode
        {
            get { return _isPercentMode; }
            set { _isPercentMode = value; }
        }

        public bool PercentShowSector
        {
            get { return _percentShowSector; }
            set { _percentShowSector = value; }
        }

        public DateTime percentStartDate
        {
            get { return _percentStartDate; }
            set { _percentStartDate = value; }
        }

        public double percentBaseLineValue
        {
            get { return _percentBaseLineValue; }
            set { _percentBaseLineValue = value; }
        }

        protected Plot()
        {
            SecuritySpecific = false;
        }

        protected Plot(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Serialization.DeSerialize(this, info, context, typeof(Plot));
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(Plot));
        }

        #region Plot on corresponding pane
        /// <summary>
        /// Plots need no pre-placed points and expose none, and PlaceOnPane throws if it is ever
        /// reached, so plots never go through point-based placement.
        /// </summary>
        public override int PrePlaceRequired { get { return 0; } }
        public override VirtualPoint[] VirtualPoints { get { return new VirtualPoint[0]; } }

        public override int PlaceOnPane(VirtualPoint[] points)
        {
            throw new InvalidOperationException();
        }
        #endregion

        #region Handles
        public override int Handles
        {
            get { return _handleCount; }
        }

        /// <summary>
        /// Returns NaN when the cell is null or not convertible to double, which HandleVirtualPos
        /// treats as no handle. In percent mode with a positive baseline, the price becomes a
        /// percent change: price 110 with baseline 100 gives 100*(110-100)/100 = 10.
        /// </summary>
        protected virtual double HandleYPos(DataSet dataSet, int index)
        {
            object dataVal = dataSet[index, _dataCol];
            if (dataVal == null || !MathUtils.DoubleCompatible(dataVal))
                return double.NaN;

            double price = (double)dataVal;
            if ((isPercentMode) && (percentBaseLineValue > 0))
            {
                price = 100 * (price - percentBaseLineValue) / percentBaseLineValue;
            }

            return price;
        }

        /// <summary>
        /// Works in the axis's linear time space: the visible span is split into seven steps, and
        /// the first handle is snapped to a whole number of steps from StartTimeBoundary. Example:
        /// boundary 0, start 100 and end 170 give increment 10 and timeHandle 10 + handleIndex, so
        /// handle 0 lands at 100 and handle 7 at 170. The time is then moved to the first row at or
        /// after it. An index outside the data, a NaN value or any exception yields
        /// DatePrice.Empty.
        /// </summary>
        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            try
            {
                TimeAxis timeAxis = (TimeAxis)TimeAxis;
                double realStartTime = timeAxis.TransformTime2Lin(timeAxis.StartTime, Period);
                double realEndTime = timeAxis.TransformTime2Lin(timeAxis.EndTime, Period);
                double realBoundaryStart = timeAxis.TransformTime2Lin(timeAxis.StartTimeBoundary, Period);
                double increment = (realEndTime - realStartTime) / ((double)(_handleCount - 1));

                // The cast to long truncates, so with an unchanged span the handles sit on a grid
                // of increment-sized steps counted from the boundary.
                double timeHandle = (double)(long)((realStartTime - realBoundaryStart) / increment) + (double)handleIndex;
                double realTime = timeHandle * increment + realBoundaryStart;

                DateTime time = timeAxis.TransformLin2Time(realTime, Period);
                int index = DataSet.Data.FindTimeNear(time, FindMode.AtOrAfter);
                if (index < 0 || index >= DataSet.Count)
                    return DatePrice.Empty;

                DateTime hTime = (DateTime)DataSet[index, _timeCol];
                double price = HandleYPos(DataSet, index);
                if (!double.IsNaN(price))
                    return new DatePrice(hTime, price);
            }
            catch
            { // anything could be null in the calculations
            }

            return DatePrice.Empty;
        }

        /// <summary>
        /// Plots cannot be dragged: the move and anchor overrides do nothing, and both cursors stay
        /// at the default.
        /// </summary>
        public override void NudgeWidget(int deltaX, int deltaY)
        {

        }

        public override void SetAnchor()
        {

        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {

        }

        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
        }

        public override System.Windows.Forms.Cursor HandleCursor(int handle)
        {
            return System.Windows.Forms.Cursors.Default;
        }

        public override System.Windows.Forms.Cursor MoveCursor()
        {
            return System.Windows.Forms.Cursors.Default;
        }
        #endregion

        public virtual string PlotTypePlural { get { return "plots"; } }

        /// <summary>
        /// Symbol, period text and ShortName joined by spaces; used as the tooltip's first line and
        /// as the default CSV name.
        /// </summary>
        public override string Name
        {
            get
            {
                return String.Format("{0} {1} {2}", DataSet.Symbol, PeriodInfo.ToString(Period), ShortName);
            }
        }

        public override bool CanSnapToData { get { return false; } } // plots are not intended to be utilised for the snap function, because that would cause unexpected state change

        public virtual string ShortName { get { return DataSet.Columns[DataColumn].FormattedName; } }

        public virtual bool Stacked
        {
            get { return _stacked; }
            set { _stacked = value; }
        }

        /// <summary>
        /// Builds at most one tag, at the value in the last row's data column rather than the last
        /// non-null value. A null or non-numeric final cell therefore gives an empty collection and
        /// leaves _prevTagPos unchanged.
        /// </summary>
        public override AxisTagCollection AxisTags
        {
            get
            {
                AxisTagCollection axisTags = new AxisTagCollection();
                if (DataSet != null && DataSet.Count > 0 && DataSet[DataSet.Count - 1, DataColumn] != null && MathUtils.DoubleCompatible(DataSet[DataSet.Count - 1, DataColumn]))
                {
                    double pos = (double)DataSet[DataSet.Count - 1, DataColumn];

                    AxisTag tag = new AxisTag(this);
                    tag.Position = pos;
                    tag.Fade = _fade;
                    axisTags.Add(tag);

                    _prevTagPos = pos;
                }

                return axisTags;
            }
        }

        /// <summary>
        /// Each call moves _fade 0.05 toward zero: 0.5 becomes 0.45, and -0.5 becomes -0.45.
        /// </summary>
        public void DecreaseFade()
        {
            if (_fade > 0)
            {
                _fade -= 0.05f;
            }

            if (_fade < 0)
            {
                _fade += 0.05f;
            }
        }

        /// <summary>
        /// Holds one entry for the data column when it has a numeric last non-null value, formatted
        /// with the value axis format string; otherwise the collection is empty.
        /// </summary>
        public virtual TitleInfoPointCollection TitleInfo
        {
            get
            {
                TitleInfoPointCollection titleBits = new TitleInfoPointCollection();
                if (DataSet != null)
                {
                    string format = ValueAxis.FormatString;
                    TitleInfoPoint tip = GetInfoPoint(format, DataColumn, ShortName);
                    if (tip != null)
                    {
                        titleBits.Add(tip);
                    }
                }

                return titleBits;
            }
        }

        /// <summary>
        /// Uses LastNonNullValue, so trailing null rows are skipped, unlike AxisTags, which reads
        /// only the final row.
        /// </summary>
        protected TitleInfoPoint GetInfoPoint(string format, int col, string name)
        {
            object lastVal = DataSet.LastNonNullValue(col);
            if (lastVal == null || !MathUtils.DoubleCompatible(lastVal))
            {
                return null; // null or failed validation
            }

            var dValue = (double) lastVal;
            return new TitleInfoPoint(this) { Name = name, Text = dValue.ToString(format) };
        }

        public bool JoinAcrossNulls
        {
            get { return _joinAcrossNulls; }
            set { _joinAcrossNulls = value; }
        }

        /// <summary>
        /// Returns key/value maps describing the row under the cursor's X. A PricePlot on interval
        /// data gives one OHLC map. Another plot on interval data gives one map keyed by name,
        /// value and the column's formatted name. Other data sets give one map per StyledPlot among
        /// this plot or an IndicatorPlot's children. Every map gets the row index under "index"; a
        /// missing row or a null cell gives an empty list.
        /// </summary>
        public List<Dictionary<string, object>> getValuesOnThisCursor(Point cursor)
        {
            var plot = (Plot) this;
            var valuesOnCursor = new List<Dictionary<string, object>>();
            var valueMap = new Dictionary<string, object>();

            if (DataSet == null || DataSet.Count == 0)
            {
                return valuesOnCursor;
            }

            int index = -1;
            if (cursor.X > int.MinValue)
            {
                // A -1 from the exact lookup ends the call at the check below with an empty list;
                // there is no nearest-row fallback here, unlike in ToolTip.
                DateTime hitTime = TimeAxis.TransformPosition(cursor.X, Period);

                // NOTE: use FindMode.Exact here may result cursor missing close values because of sparse data issue
                index = DataSet.FindTime(hitTime, FindMode.Exact);
            }
            else
            {
                // if cursor.X is out of upper bounder, then use last rows as cursor
                index = DataSet.Data.Count - 1;
            }

            if (index == -1 || DataSet[index, DataColumn] == null)
            {
                return valuesOnCursor;
            }
            

            if (DataSet is IntervalDataSet)
            {
                if (this is PricePlot)
                {
                    valueMap = this.getPrimaryDictFromDataSet((IntervalDataSet) DataSet, index);

                    valuesOnCursor.Add(valueMap);
                }
                else
                { // Indicator plotted on primary data column
                    string plotName = DataSet.Columns[DataColumn].FormattedName;
                    int suffix = 0;
                    string finalKey = plotName;
                    while (valueMap.ContainsKey(finalKey))
                    {
                        suffix++;
                        finalKey = plotName + suffix;
                    }

                    if (suffix > 0)
                    {
                        plotName = finalKey;
                    }

                    // The row is cast to IntervalDataRow, which relies on the IntervalDataSet
                    // check above.
                    var row = (IntervalDataRow) DataSet.Data[index];
                    valueMap.Add("name", plotName);
                    valueMap.Add("value", row[DataColumn]);
                    valueMap.Add(plotName, row[DataColumn]);

                    valuesOnCursor.Add(valueMap);
                }
            }
            else
            { // Currently, other chart types will use a different data format.
                // An IndicatorPlot reports all its child plots at once; any other plot reports
                // only itself.
                IList plots;
                if (this is IndicatorPlot)
                {
                    plots = ((IndicatorPlot) plot).Plots;
                }
                else
                {
                    plots = new ArrayList();
                    plots.Add(this);
                }

                valuesOnCursor = generateListByPlots(plots, index);
            }

            // Runs after both branches, so the per-plot maps also carry the row index.
            if (valuesOnCursor.Count > 0)
            {
                foreach (var valuemap in valuesOnCursor)
                {
                    valuemap.Add("index", index);
                }
            }

            return valuesOnCursor;
        }

        /// <summary>
        /// Builds one map per plot from the same row, keyed by the plot column's formatted name
        /// plus name, value and color. Plots that are not a StyledPlot are dropped by the continue,
        /// so a list holding only plain plots returns empty. Each plot gets its own dictionary, so
        /// two plots on the same column give two separate maps.
        /// </summary>
        private List<Dictionary<string, object>> generateListByPlots(IList plots, int index)
        {
            var valuesOnCursor = new List<Dictionary<string, object>>();
            var row = (DataRow) DataSet.Data[index];
            Dictionary<string, object> valueMap;
            foreach (Plot plot in plots)
            {
                valueMap = new Dictionary<string, object>();

                string plotName = DataSet.Columns[plot.DataColumn].FormattedName;
                valueMap.Add(plotName, row[plot.DataColumn]);
                valueMap.Add("name", plotName);
                valueMap.Add("value", valueMap[plotName]);

                if (plot is StyledPlot)
                {
                    Color color = ((StyledPlot) plot).Color;
                    valueMap.Add("color", color);
                }
                else
                {
                    continue;
                }

                valuesOnCursor.Add(valueMap);
            }

            return valuesOnCursor;
        }

        /// <summary>
        /// Builds the OHLC map for one interval row. movement is this close minus the previous
        /// row's close, and movementP is that change as a percentage rounded to two places: closes
        /// 100 then 105 give 5 and 5. The first row reports 0 for both. Quarterly data dates the
        /// bar by its EndTime and other periods by its Time, and the final row is flagged latest.
        /// The parameter hides the DataSet property inside this method.
        /// </summary>
        private Dictionary<string, object> getPrimaryDictFromDataSet(IntervalDataSet DataSet, int index)
        {
            var valueMap = new Dictionary<string, object>();
            var primaryDict = (IntervalDataRow) DataSet.Data[index];
            IntervalDataRow lastPrimaryDict;
            double movement = 0d, percentMovement = 0d;
            if (index > 0)
            {
                lastPrimaryDict = (IntervalDataRow) DataSet.Data[index - 1];
                movement = primaryDict.Close - lastPrimaryDict.Close;
                percentMovement = movement * 100 / lastPrimaryDict.Close;
            }

            valueMap.Add("movement", movement);
            valueMap.Add("movementP", Math.Round(percentMovement, 2));

            if (Period == Period.Quarter)
            {
                valueMap.Add("date", primaryDict.EndTime);
            }
            else
                valueMap.Add("date", primaryDict.Time);

            valueMap.Add("close", primaryDict.Close);
            valueMap.Add("open", primaryDict.Open);
            valueMap.Add("high", primaryDict.High);
            valueMap.Add("low", primaryDict.Low);
            valueMap.Add("volume", primaryDict.Volume);

            if (index == DataSet.Data.Count - 1)
            {
                valueMap.Add("latest", "true");
            }

            return valueMap;
        }

        /// <summary>
        /// Finds the row by exact time match, then forces the last row when the cursor is in the
        /// title bar, and finally falls back to HitTestIndex at DefaultHitRadius. With no data or
        /// no row it returns only Name. Interval data on the close column gets a full OHLC block;
        /// everything else gets a time and a value.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
            if (DataSet == null || DataSet.Count == 0)
                return Name;

            int index = -1;
            DateTime hitTime = TimeAxis.TransformPosition(cursor.X, Period);

            // NOTE: use FindMode.Exact here may result cursor missing close values because of sparse data issue
            index = DataSet.FindTime(hitTime, FindMode.Exact);

            if (PointInTitleBar(cursor))
                index = DataSet.Count - 1;

            if (index == -1)
                index = HitTestIndex(cursor, DefaultHitRadius);

            if (index == -1 || DataSet[index, DataColumn] == null)
                return Name;

            // Only close-column interval plots get the OHLC layout; other interval columns fall
            // through to the single-value layout below.
            if (DataSet is IntervalDataSet && DataColumn == IntervalCol.Close) // Hack
            {
                IntervalDataRow idr = (IntervalDataRow)DataSet.Data[index];

                double movement = 0.0, movementP = 0.0;
                if (index > 0)
                {
                    IntervalDataRow lidr = (IntervalDataRow)DataSet.Data[index - 1];
                    movement = idr.Close - lidr.Close;
                    movementP = (movement * 100) / lidr.Close;
                }

                string format = ValueAxis.FormatString;
                string dateFmt = TimeAxis.GetFormatString(Period);

                string pRef = "";
                if (PeriodInfo.IsIntraDay(Period) || Period == Period.Week) // We want to show time
                {
                    pRef = pRef + "\r\n" + idr.EndTime.ToString(dateFmt);
                }
                // The As at line appears only for the final daily bar, and only when its EndTime
                // hour is above zero.
                if (idr.EndTime.Hour > 0 && index == DataSet.Data.Count - 1 && Period == Period.Day)
                {
                    pRef = pRef + "\r\nAs at: " + idr.EndTime.ToString("t");
                }

                string sym = "";
                // A Data line is added only when the row carries its own symbol and that symbol
                // differs from the data set's.
                if (idr.Symbol != null && idr.Symbol != DataSet.Symbol)
                {
                    sym = "\r\nData: " + idr.Symbol;
                }

                string dataTime = "";
                if (Period == Period.Quarter)
                {
                    dataTime = idr.EndTime.ToString(dateFmt);
                }
                else
                {
                    dataTime = idr.Time.ToString(dateFmt);
                }

                string percent = "";
                if (isPercentMode)
                {
                    // Uses the baseline last stored by GetValueRange; when that baseline is not
                    // above zero, the percent line is left out.
                    if (percentBaseLineValue > 0)
                    {
                        percent = "\r\n%: " + ((100 * (idr.Close - percentBaseLineValue) / percentBaseLineValue).ToString("N2")) + '%';
                    }
                }
                
                // Mid-Price is the midpoint of high and low: high 12 and low 10 give 11.
                return Name + "\r\n" + dataTime + pRef + sym + percent +
                    "\r\nO: " + idr.Open.ToString(format) +
                    "\r\nH: " + idr.High.ToString(format) +
                    "\r\nL: " + idr.Low.ToString(format) +
                    "\r\nC: " + idr.Close.ToString(format) +
                    "\r\nV: " + idr.Volume.ToString("N0") +
                    "\r\nM: " + movement.ToString(format) + ' ' + movementP.ToString(format) + "%" +
                    "\r\nMid-Price: " + (((idr.High + idr.Low) / 2).ToString(format));
            }

            // -- end ** hack
            double val = (double)DataSet[index, DataColumn];
            // The value cell is known to be non-null from the check above and is cast straight to
            // double.
            DateTime valTime = (DateTime)DataSet[index, TimeColumn];

            string format2 = ValueAxis.FormatString;
            string dateFmt2 = TimeAxis.GetFormatString(Period);

            string pRef2 = "";
            // For non-close interval columns, the bar's end time is appended only for intraday and
            // weekly periods, as in the OHLC layout.
            if (DataSet is IntervalDataSet)
            {
                IntervalDataRow idr = (IntervalDataRow)DataSet.Data[index];
                if (PeriodInfo.IsIntraDay(Period) || Period == Period.Week) // We want to show time
                {
                    pRef2 = "\r\n" + idr.EndTime.ToString(dateFmt2);
                }
            }

            return Name + "\r\n" + valTime.ToString(dateFmt2) + pRef2 + "\r\n" + val.ToString(format2);
        }

        public int DataColumn { get { return _dataCol; } }

        public int TimeColumn { get { return _timeCol; } }

        protected virtual int MaxColumn { get { return _dataCol; } }

        protected virtual int MinColumn { get { return _dataCol; } }

        /// <summary>
        /// Not stored on the plot: reads and writes go through ChartsUtils against the current
        /// DataSet.
        /// </summary>
        public Period Period
        {
            get
            {
                return ChartsUtils.GetPeriod(DataSet);
            }

            set
            {
                ChartsUtils.SetPeriod(DataSet, value);
            }
        }

        /// <summary>
        /// Prepares the data, then sets _start to the first row at or after the axis start and _end
        /// to the first row after the axis end, so the window _start up to, but not including, _end
        /// covers the visible rows. The parameterless GetValueRange depends on this having run
        /// first.
        /// </summary>
        public virtual void DetermineRange()
        {
            DataSet.PrepareData();
            SortedArray sa = DataSet.Data;
            _start = sa.FindTimeNear(TimeAxis.StartTime, FindMode.AtOrAfter);
            _end = sa.FindTimeNear(TimeAxis.EndTime, FindMode.After);
        }

        public virtual Range GetValueRange()
        {
            return GetValueRange(_start, _end);
        }

        /// <summary>
        /// Also stores the looked-up indexes in _start and _end, replacing any window set by
        /// DetermineRange.
        /// </summary>
        public virtual Range GetValueRange(DateTime startTime, DateTime endTime)
        {
            DataSet.PrepareData();
            return GetValueRange(_start = DataSet.Data.FindTimeNear(startTime, FindMode.AtOrAfter), _end = DataSet.Data.FindTimeNear(endTime, FindMode.After));
        }

        /// <summary>
        /// Scans rows from startIndex up to, but not including, endIndex for the highest MaxColumn
        /// value and the lowest MinColumn value. Returns null when the window is empty, when a min
        /// cell holds a non-numeric object, or when no finite value is found. Null cells are
        /// skipped, NaN and infinity never become an extreme, and the indexes are clamped to 0 and
        /// Count only after the empty-window check.
        /// </summary>
        protected virtual Range GetValueRange(int startIndex, int endIndex)
        {
            if (startIndex >= endIndex)
                return null;

            DataSet.PrepareData();

            IComparable dataValMax, dataValMin, min = null, max = null;
            if (startIndex < 0) startIndex = 0;
            if (endIndex > DataSet.Count) endIndex = DataSet.Count;
            bool pricePlot = this is PricePlot;
            // When both columns are the same, the one fetched value serves as both max and min.
            bool sameRow = MaxColumn == MinColumn;

            for (int i = startIndex; i < endIndex; i++)
            {
                object minObj = DataSet[i, MinColumn];
                dataValMax = (IComparable)DataSet[i, MaxColumn];
                dataValMin = sameRow ? dataValMax : (IComparable)minObj;

                if (minObj != null && !MathUtils.DoubleCompatible(minObj))
                    return null;

                if (pricePlot)
                { // simple data validation function.....
                    // For price plots, a zero high or low is replaced by the data column's value
                    // in that row, so a zero never drags the range down.
                    if (dataValMax != null && (double)dataValMax == 0d)
                        dataValMax = (IComparable)DataSet[i, DataColumn];
                    if (dataValMin != null && (double)dataValMin == 0d)
                        dataValMin = (IComparable)DataSet[i, DataColumn];
                }

                if (dataValMax != null)
                { // bypass "null" values
                    if (max == null || (max.CompareTo(dataValMax) < 0))
                    {
                        if (!double.IsInfinity((double)dataValMax) && !double.IsNaN((double)dataValMax))
                            max = dataValMax;
                    }
                }

                if (dataValMin != null)
                {
                    if (min == null || (min.CompareTo(dataValMin) > 0))
                    {
                        if (!double.IsInfinity((double)dataValMin) && !double.IsNaN((double)dataValMin))
                            min = dataValMin;
                    }
                }
            }

            if ((max == null) || (min == null))
                return null;

            // Converts the extremes to percent change from a baseline row: the window's first row,
            // or the first row at or after percentStartDate when one is set. Example: min 90, max
            // 120 and baseline 100 give -10 and 20. The baseline is stored in
            // _percentBaseLineValue, which HandleYPos and ToolTip read.
            if (isPercentMode)
            {
                
                int startPercentIndex = startIndex;
                if (percentStartDate > DateTime.MinValue)
                {
                    startPercentIndex = DataSet.Data.FindTimeNear(percentStartDate, FindMode.AtOrAfter);
                }

                // When the percent start date lies past the data, or the baseline row holds no
                // value, the previous baseline is kept.
                if (startPercentIndex < DataSet.Count && DataSet[startPercentIndex, _dataCol] != null)
                {
                    _percentBaseLineValue = (double)DataSet[startPercentIndex, _dataCol];
                }

                if (_percentBaseLineValue > 0)
                {
                    min = 100 * (((double)min - _percentBaseLineValue) / _percentBaseLineValue);
                    max = 100 * (((double)max - _percentBaseLineValue) / _percentBaseLineValue);
                }
            }

            return new Range((double)min, (double)max);
        }

        public virtual int DistanceToPoint(Point p)
        {
            // base just returns worst case.....
            return int.MaxValue;
        }

        /// <summary>
        /// Any row index within the radius counts as a hit; the selected flag is not used.
        /// </summary>
        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            return HitTestIndex(testPoint, hitRadius) != -1;
        }

        public int HitTestIndexPrecise(Point testPoint)
        {
            int hit = -1;
            // The radius shrinks down to zero and the hit found at the smallest radius that
            // still finds one wins.
            for (int i = DefaultHitRadius; i >= 0; i--)
            {
                int found = HitTestIndex(testPoint, i);
                if (found != -1)
                    hit = found;
            }

            return hit;
        }

        /// <summary>
        /// DateTime.MinValue means no hit, or an index beyond the rows.
        /// </summary>
        public DateTime HitTestDate(Point testPoint)
        {
            int hit = HitTestIndexPrecise(testPoint);
            if (hit < 0 || hit >= DataSet.Data.Count)
                return DateTime.MinValue;
            return ((DataRow)DataSet.Data[hit]).Time;
        }

        /// <summary>
        /// Plots do not support detaching, and a call always throws.
        /// </summary>
        public override void DetatchEverything()
        {
            throw new NotSupportedException();
        }

        public virtual PlotInfo CreatePlotInfo()
        {
            return null; // in which case, no info...
        }

        /// <summary>
        /// True for the plot's own data set or any set that data set depends on; a plot without
        /// data depends on nothing.
        /// </summary>
        public override bool DependsOn(DataSet dataSet)
        {
            if (DataSet == null)
                return false;

            return DataSet == dataSet || DataSet.DependsOn(dataSet);
        }

        /// <summary>
        /// Exports every column except column 0: with 5 columns the list is 1, 2, 3, 4. It also
        /// passes along whether the period is intraday.
        /// </summary>
        public virtual void WriteCsvData(System.IO.TextWriter stream, string delimiter)
        {
            int[] columns = new int[DataSet.Columns.Count - 1];
            // We skip the first column, which is the time column
            for (int i = 0; i < columns.Length; i++)
                columns[i] = i + 1;

            DataSet.WriteCsvData(stream, columns, PeriodInfo.IsIntraDay(Period), delimiter);
        }

        public virtual string DefaultCsvName()
        {
            return Name;
        }

        public virtual bool IsMarker { get { return false; } }
        #region IntelliChart keys

        /// <summary>
        /// Flags the data columns required by this plot (in the given dataSet - if no dataset then ignore) in the provided bool array. 
        /// </summary>
        /// <param name="inThisDataSet">The data set for which to ignore plots with other data sets, may be null to ignore this.</param>
        /// <param name="columns">The columns array, with column 0 being the time column and column 1 being column 0 in the general coordinates system</param>
        public virtual void FlagRequiredColumns(DataSet inThisDataSet, bool[] columns)
        {
            // Blank implementation
        }

        /// <summary>
        /// Shifts the column down by one before flagging: column 3 sets columns[2], while column 0
        /// or any column past the array's end is ignored.
        /// </summary>
        protected void FlagColumn(bool[] columns, int column)
        {
            int actualIndex = column - 1; // Takes time column into account.
            if (actualIndex >= 0 && actualIndex < columns.Length)
            {
                columns[actualIndex] = true;
            }
        }

        /// <summary>
        /// Creates a key for the plot to be used for intelliCharts. Both this function and the scaleParent when applicable should return a non-null answer or this will return null.
        /// </summary>
        /// <returns></returns>
        public virtual object CreateIntelliChartsKey()
        {
            // A plot scaled under an IndicatorPlot takes that indicator's key; any other plot has
            // no key in the base class.
            if (ScaleParent is IndicatorPlot)
                return ((Plot)ScaleParent).CreateIntelliChartsKey();

            return null;
        }
        #endregion

        /// <summary>
        /// Returns an empty string in the base class, because CreatePlotInfo returns null there;
        /// otherwise it returns the PlotInfo's ToString, which gives the plot's ShortName unless
        /// overridden.
        /// </summary>
        public string GetPlotName()
        {
            PlotInfo pi = CreatePlotInfo();
            if (pi == null)
            {
                return "";
            }

            return pi.ToString();
        }
    }

    /// <summary>
    /// Read-only list of the Plot widgets copied from a widget collection at construction, in the
    /// same order; later changes to that collection do not show here.
    /// </summary>
    public class PlotCollection : System.Collections.ReadOnlyCollectionBase
    {
        public PlotCollection(WidgetCollection widgetCollection)
        {
            foreach (Widget w in widgetCollection)
            {
                if (w is Plot)
                {
                    InnerList.Add(w);
                }
            }
        }

        public void CopyTo(Plot[] array, int index)
        {
            InnerList.CopyTo(array, index);
        }

        public Plot this[int index]
        {
            get { return ((Plot)(InnerList[index])); }
        }

        public bool Contains(Plot value)
        {
            return InnerList.Contains(value);
        }

        public int IndexOf(Plot value)
        {
            return InnerList.IndexOf(value);
        }
    }
}
