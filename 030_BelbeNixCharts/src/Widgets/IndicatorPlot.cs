/*
 * Wraps one formula data set and presents its output as a single chart widget built from child
 * plots and horizontal lines. Painting, hit testing, pens, panes, value ranges, tooltips and CSV
 * export are each handed to the children. The combined list gives plots first and then lines. Each
 * DateTime argument of the formula becomes a draggable handle. _inputMap and _anchorDates are
 * rebuilt whenever the data set is assigned or the object is deserialized, and SetAnchor must run
 * before MoveHandleFromAnchor so that drags are measured from the dates saved at the anchor.
 */
using System;
using System.Collections;
using System.Windows;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

using BelbeNix.Utils;
using BelbeNix.Data;
using BelbeNix.Collections;
using BelbeNix.Charts.Data;
using BelbeNix.BullCharts.Common;
using static BelbeNix.Charts.Widgets.Widget;

namespace BelbeNix.Charts.Widgets
{
    /// <summary>
    /// Serialized through GetObjectData and the protected constructor, with OnDeserialization
    /// rebuilding the links and state that are not serialized.
    /// </summary>
    [Serializable]
	public class IndicatorPlot : Plot, ISerializable, IPropertyMultiPane, IDeserializationCallback
	{
		/// <summary>
		/// Child plots; every loop over this list casts entries to Plot, so only Plot instances
		/// belong here.
		/// </summary>
		IList		    plots;
		/// <summary>
		/// Additional child widgets, joined after the plots in Widgets.
		/// </summary>
		IList		    horzLines;
		string		    name;
		FormulaDataSet	dataSet;

		/// <summary>
		/// Child chosen by a click through Selected or the setter; the getter clears it once it is
		/// no longer among Widgets.
		/// </summary>
		Widget	        defaultSelection;
		[NonSerialized]
		public TargetScale	TargetScale;
		/// <summary>
		/// Owning chart; ShowProperties, PrepareDataSetColumns and IndicatorPropChanged all go
		/// through it.
		/// </summary>
		public Chart	    Chart;
		string          shortName = "";
        PlotStyle       _preferredChartStyle;
        Period          _preferredPeriod = Period.UNKNOWN;
        BarColoring     _barColoring;

        /// <summary>
        /// Filled from the data set on the first read of ArgumentsString and not reset anywhere in
        /// this class.
        /// </summary>
        string _argumentsString;                   // example:    Parabolic SAR(0.02, 0.02, 0.2)
        [NonSerialized]
        string          _shortNameWithParam = "";  // example:    ParSAR(0.02, 0.02, 0.2)
        /// <summary>
        /// Positions in FormulaDataSet.Arguments that hold DateTime values; each position is one
        /// handle, so arguments (14, date, 2.0) give {1}.
        /// </summary>
        [NonSerialized]
        int[]           _inputMap;
        /// <summary>
        /// Same length as _inputMap; SetAnchor fills it with the dates in effect when a drag
        /// starts.
        /// </summary>
        [NonSerialized]
        DateTime[]      _anchorDates;
        /// <summary>
        /// Field initializers also run in the deserialization constructor, so after loading this
        /// starts as true again.
        /// </summary>
        [NonSerialized]
        bool _showParamTabFirst = true;
        
        public string shortNameWithParam       // defined by a developer. i.e ParSAR(0.02, 0.02, 0.2)
        {
             get
            {
                // An empty string means the text has not been built yet; IndicatorPropChanged also
                // rebuilds it after the properties change.
                if (_shortNameWithParam.Length == 0)
                {
                    setShortNameWithParam();                    
                }
                return _shortNameWithParam;
            }
        }

        /// <summary>
        /// Builds the text from an acronym of the name plus the abbreviated formula arguments. When
        /// the script's own period is known and differs from this plot's period, the upper-cased
        /// period text is appended in square brackets.
        /// </summary>
        public void setShortNameWithParam()
        {
            _shortNameWithParam = StringTools.MakeAcronym(name, 6) +
                BelbeNix.Common.Utils.abbrevIndecatorParams(this.FormulaDataSet.ArgumentString);

            if (base.Period != this.FormulaDataSet.ScriptAdjuster.Period && this.FormulaDataSet.ScriptAdjuster.Period != Period.UNKNOWN)
            {
               
                string s = PeriodInfo.ToString(this.FormulaDataSet.ScriptAdjuster.Period, "U");
                _shortNameWithParam += "["+s.ToUpper()+"]";
            }
            return;
        }

		public IndicatorPlot()
		{
            // An empty map keeps Handles at zero and lets SetAnchor and PaintHandles skip their
            // date loops until a data set is assigned.
            _inputMap = new int[0];
			horzLines = new ArrayList();
			plots = new ArrayList();
			_dataCol = 1;
		}

		protected IndicatorPlot(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Restores only the fields declared on this class; the base constructor has already
			// restored the Plot part.
			Serialization.DeSerialize(this, info, context, typeof(IndicatorPlot));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(IndicatorPlot));
		}

		/// <summary>
		/// Runs after the whole object graph is restored. It points each child back at this
		/// indicator and recomputes the required output columns. It then rebuilds _inputMap and
		/// _anchorDates, because both are NonSerialized and would otherwise be missing.
		/// </summary>
		public void OnDeserialization(object sender)
		{
            foreach (Plot plot in plots)
                plot.Parent = this;

            PrepareDataSetColumns();
			CheckHandleMap();
		}

        public override object Clone()
        {
            // Cloning always throws, so callers must not copy an indicator through Clone.
            throw new ApplicationException("Indicator widget should not be cloned.");
        }

        public bool MultiPane
        {
            // True when at least one child implements IPropertyMultiPane and reports MultiPane;
            // the setter ignores its value.
            get
            {
                foreach (Plot plot in plots)
                    if (plot is IPropertyMultiPane && ((IPropertyMultiPane)plot).MultiPane)
                        return true;

                return false;
            }

            set
            {
            }
        }

        public IList Plots
        {
            get
            {
                return plots;
            }
        }

        public IList HorizontalLines
        {
            get
            {
                return horzLines;
            }
        }

        public FormulaDataSet FormulaDataSet
		{
			get 
			{ 
				return dataSet; 
			}
			set 
			{ 
				dataSet = value;
                // Reads the security-specific flag from the stored defaults under the formula's
                // registry path, falling back to the factory default of false. The handle map is
                // then rebuilt for the new arguments.
                SecuritySpecific = (bool)Defaults.GetDefault(FormulaDataSet.Formula.RegPath, DefaultsRegKey, Setting.SecuritySpecific, typeof(bool), GetFactoryDefaultSetting(Setting.SecuritySpecific));
                CheckHandleMap();
			}
		}

		public void SetName(string name)
		{
			this.name = name;
		}


        override public string ShortName
        {
			get 
			{
                // An empty short name falls back to the full name.
                if (shortName.Length > 0)
					return shortName;
				return name;
			}
		}

		public void SetShortName(string _name)
		{
			shortName = _name;
		}


        public Period PreferredPeriod
        {
            get
            {
                return _preferredPeriod;
            }
            set
            {
                _preferredPeriod = value;
            }
        }

        public PlotStyle PreferredChartStyle
        {
            get
            {
                return _preferredChartStyle;
            }
            set
            {
                _preferredChartStyle = value;
            }
        }

        public override string Name
        {
            get
            {
                // example: 'Microsoft Daily 20 Day Avg'
                return string.Format("{0} {1} {2}", DataSet.Symbol, PeriodInfo.ToString(Period), ShortName);
            }
        }

        public BarColoring BarColoring
        {
            get
            {
                return _barColoring;
            }
            set
            {
                _barColoring = value;
            }
        }

        /// <summary>
        /// Answers with the title text over the title bar or when no data is loaded. Otherwise it
        /// looks for the hit child with the tightest radius, and Plot hits get the bar's values.
        /// </summary>
        public override string ToolTip(Point cursor)
        {
			if(PointInTitleBar(cursor))
				return NameAndArgs;

			if(DataSet == null || DataSet.Count == 0)
				return NameAndArgs;

			Widget hitWidget = null;
			int hitRadius = DefaultHitRadius;
			foreach(Widget widget in Widgets)
			{
				if(widget.Visible && widget.HitTest(cursor, hitRadius, false))
				{
					hitWidget = widget;
					// Shrinks the radius until this widget misses, so later widgets must hit
					// closer to win. With a start radius of 4, widget A hitting down to 2 leaves
					// the radius at 1, and widget B then wins only if it hits at 1. A hit at
					// radius 0 drives the radius to -1 and ends the search.
					do
					{
						hitRadius--;
					}
					while(hitRadius != -1 && widget.HitTest(cursor, hitRadius, false));
					if(hitRadius == -1)
						break;
				}
			}

			if(hitWidget == null)
				return Name;

			// Markers describe themselves. Other plots look up the bar at the cursor time, trying
			// an exact time match first and a precise hit test second.
			if(hitWidget is Plot)
			{
				if(hitWidget is MarkerPlot || hitWidget is VertMarkerPlot)
					return NameAndArgs + "\r\n" + hitWidget.ToolTip(cursor);

				int index = -1;
				DateTime time = TimeAxis.TransformPosition(cursor.X);
				index = DataSet.FindTime(time, FindMode.Exact);
				if(index == -1)
					index = HitTestIndexPrecise(cursor);

				if(index == -1 || DataSet[index, DataColumn] == null)
					return Name;

                DataRow row = (DataRow)DataSet.Data[index];
                string valueFormatString = this.ValueAxis.FormatString;
                string timeFormatString = this.TimeAxis.FormatString;
                string subName = "";
                StyledPlot plot = hitWidget as StyledPlot;
                // The sub-plot's name is only added when several styled plots share the indicator
                // and the hit plot is named differently from the indicator.
                if (StyledPlotCount > 1 && plot != null && plot.ShortName != ShortName)
                    subName = "\r\n" + plot.ShortName;

                string text = NameAndArgs + subName + "\r\n" + row.Time.ToString(timeFormatString) + "\r\n";

                // Each styled plot adds one value line, unlabelled when it is the only plot, and a
                // missing value shows as n/a.
                foreach (Plot p in plots)
                {
                    if (p is StyledPlot)
                    {
                        if (plots.Count == 1)
                        {
                            text += "\r\n";
                        }
                        else
                        {
                            text += "\r\n" + p.ShortName + ": ";
                        }

                        object o = row[p.DataColumn];
                        if (o == null)
                            text += "n/a";
                        else
                            text += ((double)o).ToString(valueFormatString);
                    }
                    else if (p is CandleIndPlot && row.data.Length >= 5)
                    {
                        text += "O: " + row[1];
                        text += "\r\nH: " + row[2];
                        text += "\r\nL: " + row[3];
                        text += "\r\nC: " + row[4];
                    }
                }
                return text;
            }
			else
				return NameAndArgs + "\r\n" + hitWidget.ToolTip(cursor);
		}

        /// <summary>
        /// Cached on first access; later argument changes do not update it.
        /// </summary>
        public string ArgumentsString  //including parenthesis
        {
            get
            {              
                if (_argumentsString == null) { 
                    _argumentsString = this.FormulaDataSet.ArgumentString;
                }
                return _argumentsString;
            }
        }

        /// <summary>
        /// Appends a Params line of comma-separated arguments. Null becomes ?, numbers use
        /// ToString, dates are bracketed in the time axis format, and other values have quotes
        /// removed, so (14, "Close") gives "Params: 14,Close". Any exception is swallowed and
        /// whatever was built so far is returned.
        /// </summary>
        public string NameAndArgs
        {
            get
            {
                string name = Name;
                try
                {
                    object[] args = FormulaDataSet.Arguments;

                    if (args.Length > 0)
                    {
                        name += "\r\nParams: ";
                        bool first = true;
                        String argString = "";
                        foreach (object input in args)
                        {
                            if(!first)
                                name += ",";
                            first = false;
                            if (input == null)
                                name += "?";
                            else if (input is System.Double || input is System.Int32)
                                name += input.ToString();
                            else if (input is DateTime)
                                name += "[" + ((DateTime)input).ToString(TimeAxis.FormatString) + "]";
                            else 
                            {
                                argString = input.ToString().Replace("\"", "");
                                name += argString;
                            }
                        }
                    }
                }
                catch { }

                return name;
            }
        }

        public override AxisTagCollection AxisTags
		{
			get 
			{
				// Union of every child plot's tags, in plot order.
				AxisTagCollection tags = new AxisTagCollection();

				foreach (Plot plot in plots)
					tags.AddRange(plot.AxisTags);

				return tags;
			}
		}

        /// <summary>
        /// The same object as FormulaDataSet, exposed as the base DataSet type.
        /// </summary>
        public override DataSet DataSet
		{
			get 
			{
				return dataSet; 
			}
		}

		/// <summary>
		/// A new list is built on every call, plots first and then lines. Changing the returned
		/// list does not change the indicator, and this order is the order used to paint and
		/// hit-test.
		/// </summary>
		public IList Widgets
		{
			get
			{
				ArrayList list = new ArrayList();
				list.AddRange(plots);
				list.AddRange(horzLines);
				return list;
			}
		}

        public Widget DefaultSelection
        {
            // gets updated on a click on the plots
            get
            {
                if (defaultSelection != null && !Widgets.Contains(defaultSelection))
                    defaultSelection = null;

                return defaultSelection;
            }

            set
            {
                // Values that are not owned children or are hidden are ignored; null is ignored
                // too, since neither list contains it.
                if ((plots.Contains(value) || horzLines.Contains(value)) && value.Visible)
                    defaultSelection = value;
            }
        }

        public bool ShowParamTabFirst
        {
            get
            {
                return _showParamTabFirst;
            }

            set
            {
                _showParamTabFirst = value;
            }
        }


        /// <summary>
        /// Children are disposed before the indicator itself.
        /// </summary>
        public override void Dispose()
        {
            foreach (Widget widget in Widgets)
                widget.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Reads the selected child's pen when there is a selection. Writing pushes the pen to
        /// every child and to the base.
        /// </summary>
        public override PenInfo Pen 
        {
            get 
            {
                if (DefaultSelection != null)
                    return DefaultSelection.Pen;

                return base.Pen;
            }

            set 
            {
                foreach (Widget widget in Widgets)
                    widget.Pen = value;
                base.Pen = value;
            }
		}

        /// <summary>
        /// The pane is pushed to every child so that all of them draw into the same pane as the
        /// indicator.
        /// </summary>
        public override ChartPane Pane
		{
			get 
			{ 
				return base.Pane; 
			}
			set 
			{ 
				foreach (Widget widget in Widgets)
					widget.Pane = value;
				base.Pane = value;
			}
		}

        /// <summary>
        /// Dialog management is switched on around the modal properties dialog and off after the
        /// dialog is disposed. IndicatorPropChanged is subscribed so edits refresh the short name
        /// and reach the chart. The tab pane is only re-checked when the user confirms with OK.
        /// </summary>
        public override DialogResult ShowProperties(IWin32Window owner)
		{
            Pane.Chart.ManageDialogs(true);
            IndicatorProperties dlg = new IndicatorProperties();
            dlg.InitialSetup = false;
            dlg.IndicatorPropChanged += new ChartObjectChangedEventHandler(IndicatorPropChanged);
            dlg.ShowParamTabFirst = _showParamTabFirst;
            dlg.Indicator = this;
            DialogResult dlgResult = dlg.ShowDialog(owner);

            if (dlgResult == DialogResult.OK && Chart.TabPane != null)
                Chart.TabPane.CheckPane(Pane);

			dlg.Dispose();

            Pane.Chart.ManageDialogs(false);

			return dlgResult;
		}

		public override TitleInfoPointCollection TitleInfo
		{
			get 
			{
                TitleInfoPointCollection tips = new TitleInfoPointCollection();

                foreach (Plot plot in plots)
					tips.AddRange(plot.TitleInfo);
				return tips;
			}
		}

        /// <summary>
        /// Children anchor themselves, then each handle's current date is copied into _anchorDates,
        /// which assumes those arguments are still DateTime values.
        /// </summary>
        public override void SetAnchor()
        {
            foreach (Widget widget in Widgets)
                widget.SetAnchor();

            for (int i = 0; i < _inputMap.Length; i++)
                _anchorDates[i] = (DateTime)FormulaDataSet.Arguments[_inputMap[i]];
        }

        public override void MoveFromAnchor(int deltaX, int deltaY)
        {
            foreach (Widget widget in Widgets)
                widget.MoveFromAnchor(deltaX, deltaY);
        }
        
        /// <summary>
        /// Offsets from the anchor date rather than the last position, so repeated calls during one
        /// drag do not add up. An anchor at x=200 with deltaX=15 writes the date found at x=215.
        /// The modified array is then assigned back to Arguments.
        /// </summary>
        public override void MoveHandleFromAnchor(int handleIndex, int deltaX, int deltaY)
        {
            DateTime anchorDate = _anchorDates[handleIndex];
            DateTime newDate = TimeAxis.TransformPosition(TimeAxis.TransformTime(anchorDate) + deltaX);
            object [] args = FormulaDataSet.Arguments;
            args[_inputMap[handleIndex]] = newDate;
            FormulaDataSet.Arguments = args;
            Pane.InvalidateAll();
        }

        /// <summary>
        /// Handles are dates, so they only move sideways.
        /// </summary>
        public override Cursor HandleCursor(int handle)
        {
            return Cursors.SizeWE;
        }

        /// <summary>
        /// Only the date matters for a handle, so the price is NaN.
        /// </summary>
        public override DatePrice HandleVirtualPos(int handleIndex)
        {
            return new DatePrice((DateTime)FormulaDataSet.Arguments[_inputMap[handleIndex]], double.NaN);
        }
        
		/// <summary>
		/// The last visible child that hits wins, so a line overrides a plot under the same point;
		/// with no hit the previous selection stays.
		/// </summary>
		public override void Selected(Point testPoint)
		{
            foreach (Widget widget in Widgets)
                if (widget.Visible && widget.HitTest(testPoint, DefaultHitRadius, true))
                    defaultSelection = widget;
		}

        public override bool HitTest(Point testPoint, int hitRadius, bool selected)
        {
            // True as soon as any visible child hits.
            foreach (Widget widget in Widgets)
                if (widget.Visible && widget.HitTest(testPoint, hitRadius, selected))
                    return true;
            return false;
        }

        public override int HitTestIndex(Point testPoint, int hitRadius)
        {
            // Returns the first plot's bar index other than -1, in plot order.
            foreach (Plot plot in Plots)
            {
                int index = plot.HitTestIndex(testPoint, hitRadius);
                if (index != -1)
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// For each date handle the clip is cleared so the vertical line can span panes, and a
        /// matching tag is drawn on the time axis. The old clip is restored before the children
        /// paint their own handles.
        /// </summary>
        public override void PaintHandles(DrawInfo di)
        {
            Graphics g = di.Graphics;

            if (_inputMap.Length > 0)
            {
                Region oldClip = g.Clip;

                using (Pen pen = di.CreateHandlePen())
                {
                    for (int i = 0; i < _inputMap.Length; i++)
                    {
                        DateTime date = (DateTime)FormulaDataSet.Arguments[_inputMap[i]];
                        int xPos = TimeAxis.TransformTime(date);
                        g.ResetClip();
                        DrawMultiPaneVertLine(di, xPos, pen);
                        TimeAxis.DrawTag(di, date, Color);
                    }
                }
                g.Clip = oldClip;
            }
            foreach (Widget widget in Widgets)
                if (widget.Visible)
                    widget.PaintHandles(di);

			base.PaintHandles(di);
        }

        public override int Handles
        {
            get
            {
                // One handle per DateTime argument.
                return _inputMap.Length;
            }
        }

        public override int DistanceToPoint(Point point)
        {
            // Smallest distance over visible plots, or int.MaxValue when none is visible.
            int minimumDistance = int.MaxValue;
            foreach (Plot plot in Plots)
            {
                if (plot.Visible)
                {
                    int distance = plot.DistanceToPoint(point);
                    if (distance < minimumDistance)
                        minimumDistance = distance;
                }
            }
            return minimumDistance;
        }

        /// <summary>
        /// Example: arguments (0.02, date, date) give _inputMap {1, 2} and a two-slot _anchorDates,
        /// whose previous contents are discarded.
        /// </summary>
        private void CheckHandleMap()
        {
            ArrayList list = new ArrayList();
            object[] args = FormulaDataSet.Arguments;
            for (int i = 0; i < args.Length; i++)
                if (args[i] is DateTime)
                    list.Add(i);
            _inputMap = (int[])list.ToArray(typeof(int));
            _anchorDates = new DateTime[_inputMap.Length];
        }

        protected override void OnPaint(DrawInfo di)
        {
            // Visible children paint in Widgets order, so lines are drawn over plots.
            foreach (Widget widget in Widgets)
                if (widget.Visible)
                    widget.Paint(di);
        }

        public override void DetermineRange()
        {
            foreach (Plot plot in plots)
                plot.DetermineRange();
        }

        public override Range GetValueRange()
        {
            // DateTime.MaxValue as the start is the marker for asking each plot for its full
            // range.
            return GetValueRange(DateTime.MaxValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Merges child ranges into one, taking the largest maximum and smallest minimum and
        /// concatenating floaters. Ranges [10,20] and [5,15] give [5,20], and null comes back when
        /// no plot reports a range. A start after the end is moved to the end, so an end of
        /// MaxValue also selects full ranges.
        /// </summary>
        public override Range GetValueRange(DateTime startTime, DateTime endTime)
        {
            if (startTime > endTime)
                startTime = endTime;
            IComparable max, min;
            IComparable rangeMax = null ;
            IComparable rangeMin = null;
            ArrayList floaters = new ArrayList();
            foreach (Plot plot in plots)
            {
                Range rng;
                if (startTime == DateTime.MaxValue)
                    rng = plot.GetValueRange();
                else
                    rng = plot.GetValueRange(startTime, endTime);
                if (rng != null)
                {
                    max = (IComparable)rng.Max;
                    min = (IComparable)rng.Min;
                    floaters.AddRange(rng.Floaters);
					if(rangeMax == null || rangeMax.CompareTo(max) < 0)
						rangeMax = max;
					if(rangeMin == null || rangeMin.CompareTo(min) > 0)
						rangeMin = min;
				}
			}

			if(rangeMax == null)
				return null;
			
			return new Range((double)rangeMin, (double)rangeMax) { Floaters = floaters};
		}

		/// <summary>
		/// Uses &lt;= so a tie goes to the later plot; null when no plot is visible.
		/// </summary>
		public Plot ClosestPlot(Point point)
		{
			int minimumDistance = int.MaxValue;
			Plot closestPlot = null;
			foreach(Plot plot in Plots)
			{
				if(plot.Visible)
				{
					int distance = plot.DistanceToPoint(point);
					if(distance <= minimumDistance)
					{
						minimumDistance = distance;
						closestPlot = plot;
					}
				}
			}
			return closestPlot;
		}

		/// <summary>
		/// Counts styled plots among all children; the tooltip uses it to decide whether to name
		/// the sub-plot.
		/// </summary>
		int StyledPlotCount
		{
			get
			{
				int count = 0;
				foreach(Widget widget in Widgets)
					if(widget is StyledPlot)
						count++;
				return count;
			}
		}

		/// <summary>
		/// Exports the data columns of visible non-marker plots, with intraday time formatting
		/// chosen from the time axis period.
		/// </summary>
		public override void WriteCsvData(System.IO.TextWriter stream, string delimiter)
		{
			ArrayList list = new ArrayList();
			foreach(Plot plot in Plots)
			{
				if(plot.Visible && !(plot is MarkerPlot))
					list.Add(plot.DataColumn);
			}
			int[] columns = new int[list.Count];
			list.CopyTo(columns);
			DataSet.WriteCsvData(stream, columns, PeriodInfo.IsIntraDay(TimeAxis.Period), delimiter);
		}

		/// <summary>
		/// Creates the bar coloring on first use, then adds one column-to-colour entry.
		/// </summary>
		public void AddBarColor(int column, Color color)
		{
			if(BarColoring == null)
				BarColoring = new BarColoring(this);
			BarColor barColor = new BarColor(column, color);
			BarColoring.Colors.Add(barColor);
		}

		#region IPropertyMultiPane Members

		/// <summary>
		/// Paints only visible children that report MultiPane.
		/// </summary>
		public void OnPaintMultiPane(DrawInfo di)
		{
			foreach(Plot plot in plots)
			{
				if(plot is IPropertyMultiPane && ((IPropertyMultiPane)plot).MultiPane && plot.Visible)
				{
					((IPropertyMultiPane)plot).OnPaintMultiPane(di);
				}
			}
		}

		#endregion

		#region Defaults

		/// <summary>
		/// Indicators default to showing a title and to not being security-specific.
		/// </summary>
		public override object GetFactoryDefaultSetting(Setting setting)
		{
			if (setting == Setting.Title)
				return true;
			if (setting == Setting.SecuritySpecific)
				return false;
			return base.GetFactoryDefaultSetting(setting);
		}

		#endregion

		#region Marker

		/// <summary>
		/// Hides every child flagged as a marker.
		/// </summary>
		public void HideAllMarkers()
		{
			foreach(Plot plot in plots)
				if(plot.IsMarker)
					plot.Visible = false;
		}

		#endregion

        #region Visible

        /// <summary>
        /// Visibility changes alter which outputs are needed, so the columns are recomputed.
        /// </summary>
        protected override void ChildVisibleChanged()
        {
            PrepareDataSetColumns();
        }

        /// <summary>
        /// Updates the required columns in the formula dataset.
        /// </summary>
        public void PrepareDataSetColumns()
        {
            if (dataSet == null || dataSet.Formula == null)
                return;

            //if there is custom bar coloring and the price style is custom bar coloring
            //then no output columns are required to be calculated
            if (BarColoring != null &&
                Chart.PrimaryPricePlot.Style is ColoredStyle &&
                ((ColoredStyle)Chart.PrimaryPricePlot.Style).ColorInfo.CustomColoring == BarColoring)
            {
                dataSet.RequiredColumns = null;
                return;
            }

            bool[] required = new bool[dataSet.Formula.Outputs];

            foreach (Plot plot in Plots)
                if (plot.Visible)
                    plot.FlagRequiredColumns(dataSet, required);

            dataSet.RequiredColumns = required;
        }

        #endregion

        #region IntelliCharts Helper Functions
        /// <summary>
        /// Creates an IntelliCharts compatible key for this indicator.
        /// </summary>
        /// <returns>IntelliCharts compatible key for this indicator.</returns>
        public override Object CreateIntelliChartsKey()
        {
            return new FormulaKey(this);
        }
        #endregion

        /// <summary>
        /// Ignored until a chart is attached; otherwise the short name is rebuilt before the change
        /// is forwarded, so the chart sees the updated text.
        /// </summary>
        private void IndicatorPropChanged(object sender, ChartObjectChangedEventArgs e)
        {
            if (Chart != null)
            {
                setShortNameWithParam();
                Chart.WidgetPropChanged(sender, e);
            }
        }
    }
}
