/*
 * Base for plots whose drawing is handed to a BaseStyle object chosen by a PlotStyle value.
 * Painting, hit-testing and handle positions all go to _style, which holds a back-reference to the
 * plot that is set whenever a style is assigned. SetStyle replaces the style, repaints the pane
 * and reports the change to the chart; PricePlot extends this method. When the stream holds no
 * style object, the deserialization constructor rebuilds the style from separate keys.
 * DistanceToPoint finds the nearest plotted point in pixels.
 */
using System;
using System.Drawing;

using BelbeNix.Charts.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts.Widgets
{
	[Serializable,]
	public class StyledPlot : Plot, System.Runtime.Serialization.ISerializable
	{
		public static readonly int PointsPlotSize = 3;
		protected PlotStyle _plotStyle = DefaultPlotStyle;
		public static PlotStyle DefaultPlotStyle = PlotStyle.SolidLine;
		protected static readonly float[] DashArray = {3.0f, 3.0f};
		protected static readonly float[] LongDashArray = {6.0f, 6.0f};

		bool _isSectorIndex = false;
		/// <summary>
		/// Holds the pen width swapped in for the Points style; it starts at PointsPlotSize (3).
		/// </summary>
		[NonSerialized] protected float _prevPenWidth = PointsPlotSize;
		protected DataSet _dataSet;
		protected BaseStyle _style;

		public StyledPlot(DataSet dataSet, int column) : this(dataSet, column, DefaultPlotStyle)
		{
		}

		public StyledPlot(DataSet dataSet, int column, PlotStyle style)
		{
			_plotStyle = style;
			_style = BaseStyle.CreateStyle(style, null);
			_style.Plot = this;

			_dataSet = dataSet;
			_dataCol = column;

			// For Points, the pen width is exchanged with _prevPenWidth. For example, a width of 1
			// becomes 3, and 1 is kept in _prevPenWidth.
			if (PlotStyle == PlotStyle.Points)
			{
				float temp = Pen.Width;
				Pen.Width = _prevPenWidth;
				_prevPenWidth = temp;
			}
		}

		public override void Dispose()
		{
			base.Dispose ();
		}

		public override void FlagRequiredColumns(DataSet ds,  bool[] columns)
		{
			// Flags the data column only when asked about this exact data set instance, not about
			// an equal one.
			if (object.ReferenceEquals(ds, _dataSet)) 
				FlagColumn(columns, _dataCol);
		}

		#region Serialization

		protected StyledPlot(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(StyledPlot));

			// A null style after DeSerialize means the stream holds no style object. The data set,
			// style and colours are then read from individual keys. Each read is guarded, so a
			// missing key keeps the current value, and an error reading the data set is shown in a
			// message box.
			if  (_style == null)
			{
				// Old
				if (_dataSet == null)
				{
					try
					{
						Object o = info.GetValue("StyledPlot+_dataSet",typeof(object));
						if  (typeof(DataSet).IsInstanceOfType(o))
							_dataSet = (DataSet)o;
					}
					catch(Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(ex.Message);
					}
				}

				try
				{
				    // The qualified key is tried first, then the bare "_style" key. If neither can
				    // be read, _plotStyle keeps its field default.
				    _plotStyle = (PlotStyle)info.GetValue("StyledPlot+_style",typeof(PlotStyle));
				}
				catch
				{
					try{_plotStyle = (PlotStyle)info.GetValue("_style",typeof(PlotStyle));}catch{}
				}

				// This must come after _plotStyle is recovered, because the style object is built
				// from it.
				_style = BaseStyle.CreateStyle(_plotStyle, null);
				_style.Plot = this;
	
				// PriceDataStyle
				ApplyVer202Colors(_style, info);
			}
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(StyledPlot));	
		}
	
		#endregion Serialization

		public bool isSectorIndex
		{
			get
			{
				return _isSectorIndex;
			}
			set
			{
				_isSectorIndex = value;
			}
		}

		private void ApplyVer202Colors(BaseStyle style, System.Runtime.Serialization.SerializationInfo info)
		{
			// PricePlot streams store their colours under the "ColoredPlot+" prefix; other plots
			// use the bare names.
			string myType = this is PricePlot ? "ColoredPlot+" : "";

			ColoredStyle cs = style as ColoredStyle;
			CandleStyle candle = style as CandleStyle;
			if (cs != null)
			{
				try{cs.ColorInfo.Up = (Color)info.GetValue(myType+"_colorUp",typeof(Color));}catch{}
				try{cs.ColorInfo.Down = (Color)info.GetValue(myType+"_colorDown",typeof(Color));}catch{}
				try{cs.ColorInfo.Inside = (Color)info.GetValue(myType+"_colorInside",typeof(Color));}catch{}
				try{cs.ColorInfo.Outside = (Color)info.GetValue(myType+"_colorOutside",typeof(Color));}catch{}
				try{cs.ColorInfo.Method = (IntervalColorMethod)info.GetValue(myType+"_colorMethod",typeof(IntervalColorMethod));}catch{}
			}
			if (candle != null)
			{
				try{
					candle.ColorBorder = (Color)info.GetValue(myType+"_colorStick",typeof(Color));
				}catch{}
				try{
					candle.CandleBorder = info.GetBoolean(myType+"_candleBorder");
				}catch{}
				// FillAllCandles follows CandleBorder whether or not the border key was read.
				candle.FillAllCandles = candle.CandleBorder;
			}
		}

		public override DataSet DataSet
		{
			get
			{
				return _dataSet;
			}
		}

		public PlotStyle PlotStyle
		{
			get
			{
				return _plotStyle;
			}
			set
			{
				// Passing null makes SetStyle build a new style object. Normal time is passed as
				// false, so on a PricePlot this setter also turns UseNormalTime off.
				SetStyle(value, null, false);
			}
		}

		public override Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
				// Under custom colouring, the plot colour also becomes the style's Up colour.
				if (_style != null  &&  _style is ColoredStyle  &&  ((ColoredStyle)_style).ColorInfo.Method == IntervalColorMethod.CustomColoring)
					((ColoredStyle)_style).ColorInfo.Up = value;
			}
		}

		public virtual void SetStyle(PlotStyle plotStyle, BaseStyle style, bool useNormalTime)
		{
			if (style  == null)
				style = BaseStyle.CreateStyle(plotStyle, _style);
			_plotStyle = plotStyle;
			_style = style;
			_style.Plot = this;
			if (Pane != null)
				Pane.InvalidateAll();
			// Raised after the pane is invalidated. PlotPropChanged does nothing when the plot is
			// not attached to a chart.
			PlotPropChanged(this, new ChartObjectChangedEventArgs(ChartObjectChangedAction.WidgetPropChange));
		}

		public BaseStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
				_style.Plot = this;
			}
		}

		public void ChangeDataSet(DataSet ds)
		{
			// The swap is ignored when ds is the same instance or has a different structure, so
			// _dataCol keeps referring to a matching column.
			if (!object.ReferenceEquals(ds, _dataSet)  &&  ds.SameStructure(_dataSet))
			{
				_dataSet = ds;
			}
		}

		protected override void OnPaint(DrawInfo di)
		{
			_style.Paint(di);
		}

		public override int HitTestIndex(System.Drawing.Point testPoint, int hitRadius)
		{
			return _style.HitTestIndex(testPoint, hitRadius);
		}

		protected override double HandleYPos(DataSet dataSet, int index)
		{
			// If a style-supplied position throws, the result is NaN and the exception goes no
			// further.
			if (Style.CustomHandlePositions)
			{
				try
				{
					return Style.HandleYPos(dataSet, index);
				}
				catch {return double.NaN;}
			}
			else
				return base.HandleYPos(dataSet, index);
		}

		public override PlotInfo CreatePlotInfo()
		{
			return new StyledPlotInfo(this);
		}

		protected virtual Color GetColor(DataRow curRow, DataRow prevRow)
		{
			return Pen.Color;
		}

		#region Hit detection
		public override int DistanceToPoint(Point p)
		{
			// Compares squared pixel distances and takes the root once at the end. For example, a
			// point 3 pixels right and 4 below the cursor gives 25 and returns 5. Returns
			// Int32.MaxValue when no non-null value lies in the range.
			double best = Int32.MaxValue;
			_dataSet.PrepareData();
			// End is clamped to the row count and _start is raised to 0 in place, so the loop
			// stays within the data.
			int end = _end>_dataSet.Count ? _dataSet.Count : _end;
			if(_start<0) _start = 0;
			for(int i=_start; i<end; i++)
			{
				DateTime t = (DateTime)_dataSet[i, _timeCol];
				object y = _dataSet[i, _dataCol];
				if (y != null)
				{
					int x1 = TimeAxis.TransformTime(t);
					int y1 = ValueAxis.TransformValue((double) y);
					double thisDist = Geometry.DistanceSq(x1, y1, p.X, p.Y);
					if (thisDist < best)
						best = thisDist;
				}
			}
			if(best<Int32.MaxValue)	// don't use best<MaxDist - so that can use this for things like log index charts
				return (int)Math.Sqrt(best);
			return Int32.MaxValue;
		}
		#endregion

		public override System.Windows.Forms.DialogResult ShowProperties(System.Windows.Forms.IWin32Window owner)
		{
			// Price plots, and plots over interval or spread data, get the interval properties
			// dialog. ManageDialogs is called on either side of the modal call, and changes made
			// in the dialog are forwarded to the chart.
			if (this is PricePlot  ||  DataSet is IntervalDataSet  ||  DataSet is SpreadDataSet)
			{
				Pane.Chart.ManageDialogs(true);
				IntervalPlotProperties dialog = new IntervalPlotProperties();
				dialog.StyledPlot = this;
				dialog.PlotPropChanged += new ChartObjectChangedEventHandler(PlotPropChanged);
				System.Windows.Forms.DialogResult result = dialog.ShowDialog(owner);
				dialog.Dispose();
				Pane.Chart.ManageDialogs(false);				
				return result;
			}
			else
				return base.ShowProperties(owner);
			
		}

		// Create a unique key that can be compaired to another key created at a different time
		public override object CreateIntelliChartsKey()
		{
			SpreadDataSet spread = DataSet as SpreadDataSet;
			if (spread != null)
				return new SymbolOverlayKey(spread.Security, true, spread.SpreadType);
			else
				return base.CreateIntelliChartsKey();
		}

		private void PlotPropChanged(object sender, ChartObjectChangedEventArgs e)
		{
			if (Pane != null && Pane.Chart != null)
				Pane.Chart.WidgetPropChanged(sender, e);
		}

	}
}
