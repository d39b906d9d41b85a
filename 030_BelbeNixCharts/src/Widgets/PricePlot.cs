/*
 * Draws price bars for an interval data set and, for non-linear styles, gives the time axis
 * per-bar offsets. SetStyle does most of the work. It swaps the drawing style through the
 * StyledPlot base and drops any overlay when the style changes. It then makes this plot the axis's
 * non-linear provider, clears the axis's time mapping and refits the visible range.
 * BuildNonLinearOffsets rebuilds the offsets only when the data set's ChangeID has moved since the
 * last build, or when SetStyle has reset the stored ID. The title bar shows Open, High, Low and
 * Close, plus the change between the last two non-null closes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

using BelbeNix.Collections;
using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable,]
	public class PricePlot : StyledPlot, ISerializable, INonLinearProvider
	{
		/// <summary>
		/// Holds the data set's ChangeID from the last offset build. A value of -1 makes the next
		/// BuildNonLinearOffsets call rebuild. It is marked NonSerialized, so it is not saved with
		/// the plot.
		/// </summary>
		[NonSerialized] private int _changeID = -1;
		private bool _useNormalTime;
		/// <summary>
		/// A second price plot shown with this one. It is set through OverlayPlot, which flags it
		/// as an overlay, and SetStyle removes it from the pane when the style changes.
		/// </summary>
		private PricePlot _overlayPlot;
		private bool _isOverlay;

		/// <summary>
		/// Defaults to OHLC bars, with Close as the plot's data column.
		/// </summary>
		public PricePlot(IntervalDataSet dataSet): base(dataSet, IntervalCol.Close, PlotStyle.OHLC) {
		}

		public PricePlot(IntervalDataSet dataSet, PlotStyle style): base(dataSet, IntervalCol.Close, style)
		{
		}


		protected PricePlot(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(PricePlot));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(PricePlot));	
		}
	

		public override string ShortName
		{
			get {
				return PlotStyleInfo.ToString(PlotStyle);
			}
		}

		/// <summary>
		/// The value range spans High to Low, so the whole height of every bar fits on the value
		/// axis.
		/// </summary>
		protected override int MaxColumn 
		{
			get {return IntervalCol.High;}
		}

		protected override int MinColumn
		{
			get {return IntervalCol.Low;}
		}

		/// <summary>
		/// True only for non-linear styles when normal time is off. CandleVolume and EquiVolume are
		/// excluded even though they are non-linear, so they alone do not trigger the zoom refit.
		/// </summary>
		private bool RequiresAxisZoom(PlotStyle plotStyle, bool useNormalTime)
		{
			return PlotStyleInfo.IsNonLinear(plotStyle) 
				&& !useNormalTime 
				&& plotStyle != PlotStyle.CandleVolume
				&& plotStyle != PlotStyle.EquiVolume;
		}

		public bool IsNonLinear
		{
			get {
				return RequiresAxisZoom(_plotStyle, _useNormalTime); 
			}
		}


		public override void SetStyle(PlotStyle plotStyle, BaseStyle style, bool useNormalTime)
		{

			// remove any overlay
			if(_plotStyle != plotStyle && OverlayPlot != null && Pane.Widgets.Contains(OverlayPlot))
			{
				Pane.Widgets.Remove(OverlayPlot);
				OverlayPlot = null;
			}

			// Update numeric axis zoom factor
			bool wasZoomed = RequiresAxisZoom(_plotStyle, _useNormalTime);
			// Both states are read before base.SetStyle overwrites _plotStyle. The refit below
			// runs if either the old or the new state needs axis zoom, so leaving a zoomed style
			// also resets the range.
			bool isZoomed = RequiresAxisZoom(plotStyle, useNormalTime);
			
			// This must run after wasZoomed is computed, because it replaces _plotStyle and
			// _style.
			base.SetStyle(plotStyle, style, useNormalTime);
			_useNormalTime = useNormalTime;
			style = _style;


			// Forces the next BuildNonLinearOffsets call to rebuild for the new style, even if the
			// data has not changed.
			_changeID = -1;

			// Update numeric axis for non-linear zoom
			TimeAxis axis = (TimeAxis)TimeAxis;
			if (axis != null)
			{
				if (PlotStyleInfo.IsNonLinear(plotStyle) && axis.NonLinearProvider != this)
				{
					// Only one plot drives the axis. A PricePlot that held that role is switched
					// back to OHLC through its PlotStyle setter, which runs that plot's own
					// SetStyle.
					if (axis.NonLinearProvider is PricePlot)
						((PricePlot)axis.NonLinearProvider).PlotStyle = PlotStyle.OHLC;
	
					axis.NonLinearProvider = this;
				}
	
				// Discards the axis's cached time-to-linear mapping so that the new style's
				// offsets take effect.
				axis.InvalidateTime2Lin();
				if( (wasZoomed | isZoomed) && Pane!=null && Pane.ChartControl != null)
					BestFitNonLinear();
			}
			if (Pane != null)
				Pane.InvalidateAll();
		}

		public bool IsOverlay
		{
			get {return _isOverlay;}
			set {_isOverlay = value;}
		}

		public override TitleInfoPointCollection TitleInfo
		{
			get
			{
				TitleInfoPointCollection infoPoints = new TitleInfoPointCollection();
				// Nothing is listed unless the last row has a value in the data column.
				if (DataSet != null  &&  DataSet.Count > 0  &&  DataSet[DataSet.Count-1, DataColumn] != null)
				{
					string fmt = this.ValueAxis.FormatString;
					infoPoints.Add(GetInfoPoint(fmt, IntervalCol.Close, "Close"));
					infoPoints.Add(GetInfoPoint(fmt, IntervalCol.Open, "Open"));
					infoPoints.Add(GetInfoPoint(fmt, IntervalCol.High, "High"));
					infoPoints.Add(GetInfoPoint(fmt, IntervalCol.Low, "Low"));

					// Worked example: a close of 105 after 100 gives the sign "+", a change of 5
					// and a percent of 5*100/100 = 5, shown as "+5.00%" in green. A fall shows in
					// red, with the minus sign coming from ToString. No change shows without a
					// sign, in a colour that contrasts with the pane background.
					object cur = DataSet.LastNonNullValue(IntervalCol.Close);
					object prev = DataSet.PrevNonNullValue(IntervalCol.Close);
					if (cur is double  &&  prev is double)
					{
						double current = (double)cur;
						double previous = (double)prev;

						// Closes of zero or below are skipped, which also keeps the percentage
						// from dividing by zero.
						if (current > 0  &&  previous > 0)
						{
							double _change = current - previous;
							double percent = _change * 100 / previous;
							string name  = _change > 0 ? "+" : "";

							Color color = _change > 0 ? Color.Green : _change < 0 ? Color.Red : DrawInfo.ContrastColorRaw(Pane.BackColor);

							TitleInfoPoint infoPoint;
							infoPoint = new TitleInfoPoint(this);
							infoPoint.Name = "Change";
							infoPoint.Abbreviation = "";
							infoPoint.ShowEqual = false;
							infoPoint.Text = name + _change.ToString(fmt);
							infoPoint.Color = color;
							infoPoints.Add(infoPoint);

							infoPoint = new TitleInfoPoint(this);
							infoPoint.Name = "% Change";
							infoPoint.Abbreviation = "";
							infoPoint.ShowEqual = false;
							infoPoint.Text = name + percent.ToString("N2") + "%";
							infoPoint.Color = color;
							infoPoints.Add(infoPoint);

						}
					}							
				}

				return infoPoints;
			}
		}

		public IntervalDataSet IntervalDataSet
		{
			get
			{
				return (IntervalDataSet)_dataSet;
			}
		}

		public bool UseNormalTime
		{
			get
			{
				return _useNormalTime;
			} 
			set
			{
				// Re-applies the current style, so the axis provider, offsets and range are
				// updated along with the flag.
				SetStyle(_plotStyle, _style, value);
			}
		}

		// For overlay graphs
		public PricePlot OverlayPlot
		{
			get
			{
				return _overlayPlot;
			}
			set
			{
				_overlayPlot = value;
				// Assigning null clears the overlay but leaves the previous overlay's IsOverlay
				// flag unchanged.
				if (value != null)
				{
					value.IsOverlay = true;
				}
			}
		}

		public bool HasActiveOverlay
		{
			get 
			{
				if(OverlayPlot == null)
					return false;
				// The reference can outlive the overlay's removal from the pane, so the overlay
				// counts as active only while it is still in Pane.Widgets.
				return Pane.Widgets.Contains(OverlayPlot);
			}
		}
		// INonLinearProvider Members

		public NonLinGap GapMode
		{
			get
			{
				return _style.GapMode;
			}
		}

		public bool BuildNonLinearOffsets(IList dates, IList offsets, ref double stdTickWidth)
		{
			// If price data style then don't if data is not changed
			if (PlotStyleInfo.IsNonLinear(_plotStyle))
			{
				// For non-linear styles, unchanged data returns false, and the axis keeps the
				// offsets it already has.
				if (_changeID == IntervalDataSet.ChangeID)
					return false;
				_changeID = IntervalDataSet.ChangeID;
			}
			else if (offsets.Count == 0)
				return false;

			// This point is reached either when rebuilding or when a linear style still holds
			// offsets. Both lists are emptied before the style refills them.
			dates.Clear();
			offsets.Clear();

			// Build the offsets
			if (IntervalDataSet == null || IntervalDataSet.Data == null)
				stdTickWidth = 1;
			else
				_style.BuildNonLinearOffsets(dates, offsets, ref stdTickWidth);
				
			// With normal time, the offsets are built and then discarded, leaving empty lists and
			// a tick width of 1. True is still returned.
			if (_useNormalTime)
			{
				offsets.Clear();
				dates.Clear();
				stdTickWidth = 1;
			}
			return true;
		}
		#region Overriden bits - adjust range to exclude non-trading hours
		/// <summary>
		/// Sets the visible time range after a style change. Linear layouts show the last
		/// Preferences.ShowTicks bars. Zoomed layouts walk back from the last row until the linear
		/// distance to the end boundary reaches the style's DefaultPointToShow.
		/// </summary>
		internal void BestFitNonLinear()
		{
			TimeAxis axis = (TimeAxis)TimeAxis;
			
			if(!RequiresAxisZoom(_plotStyle, _useNormalTime))
			{
				// Just show the users default number of ticks
				if (Preferences.ShowTicks == 0)
					return;
				
				DateTime begin = axis.AddTicks(axis.EndTimeBoundary, -Preferences.ShowTicks, TimeDelta.Bars);
				axis.SetRange(begin, axis.EndTimeBoundary);
			}
			else
			{
				int c = _style.DefaultPointToShow;
			
				if(c == 0) return;
				if(DataSet.Data.Count == 0) return;
				
				// used during zoom - set range from end (starting at elapsed) to a specific bar count back
				double end = axis.TransformTime2Lin(axis.EndTimeBoundary);
				DateTime lastDate = axis.EndTimeBoundary;
				double startTimeDelta = 0.0;
				int dataIndex = DataSet.Data.Count-1;
				
				// Example: with c = 50 and rows one linear unit apart, the loop stops at the row
				// 50 units before the end. With a shorter history it stops at index 0 and shows
				// everything.
				while((startTimeDelta < c) && dataIndex > 0)
				{
					dataIndex--;
					lastDate = ((IntervalDataRow)DataSet.Data[dataIndex]).Time;
					double start = axis.TransformTime2Lin(lastDate);
					startTimeDelta = end - start;
				}

				axis.SetRange(lastDate, axis.EndTimeBoundary);
			}
		}
		#endregion

		protected override Range GetValueRange(int startIndex, int endIndex)
		{
			try
			{
				// The style may narrow the index range. Any exception it throws is swallowed, and
				// the base range uses whatever indices are left.
				_style.AdjustRange(ref startIndex, ref endIndex);
			}
			catch { }
			return base.GetValueRange (startIndex, endIndex);
		}

		public override void WriteCsvData(TextWriter stream, String delimiter)
		{
			// Columns are written in OHLCV order. The axis period's intraday flag is passed along
			// with the delimiter.
			int[] columns = {IntervalCol.Open, IntervalCol.High, IntervalCol.Low, IntervalCol.Close, IntervalCol.Volume};
			DataSet.WriteCsvData(stream, columns, BelbeNix.Data.PeriodInfo.IsIntraDay(TimeAxis.Period), delimiter);
		}

		public override string DefaultCsvName()
		{
			// Joins the symbol, the period name and the data set name with " - ".
			return DataSet.Symbol + " - " + BelbeNix.Data.PeriodInfo.ToString(TimeAxis.Period) + " - " + DataSet.Name;
		}

		// Create a unique key that can be compaired to another key created at a different time
		public override object CreateIntelliChartsKey()
		{
			// The key is built from the data set's security alone, unlike StyledPlot's spread key,
			// which also carries the spread type.
			return new SymbolOverlayKey(DataSet.Security);
		}
	}
}
