/*
 * Abstract base for plot styles. Styles draw a StyledPlot and hit-test it, with subclasses
 * supplying Paint and HitTestIndex. Before each use, CheckState copies the axes, pen, data set,
 * columns and visible index window from the parent plot into cached fields, and subclasses read
 * those fields. The static CreateStyle maps a PlotStyle value to its style class and can carry
 * settings over from an existing style. Only _plot and subclass state pass through custom
 * serialization; the cached fields are marked NonSerialized.
 */
#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix.Utils;
using BelbeNix.Controls;
using BelbeNix.Charts.Data;
using BelbeNix.Data;

#endregion

namespace BelbeNix.Charts.Widgets
{

	// BaseStyle
	// Description: Abstract base class for PlotStyles

	[Serializable]
	public abstract class BaseStyle : ICloneable, ISerializable
	{
		protected BaseStyle ()
		{
		}
		
		protected BaseStyle (SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(BaseStyle));
		}

		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData (
			SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(BaseStyle));
		}

		public virtual object Clone()
		{
			// MemberwiseClone is shallow, so the pen is cloned separately and the copy does not
			// share it; the plot and data set stay shared.
			BaseStyle	copy = (BaseStyle)MemberwiseClone();
			
			if (_pen != null) copy._pen = _pen.Clone();
			
			return copy;
		}

		#region PRIVATE MEMEBERS
		private StyledPlot _plot;
		/// <summary>
		/// These caches are refreshed from the plot by CheckState on every paint or hit test, so
		/// they are not worth serializing.
		/// </summary>
		[NonSerialized]	private ITimeAxis _timeAxis;
		[NonSerialized]	private ValueAxis _valueAxis;
		[NonSerialized]	private PlotStyle _style;
		[NonSerialized]	private PenInfo _pen;
		[NonSerialized]	private bool _joinAcrossNulls;
			
		/// <summary>
		/// Visible row window copied from the plot, with _end exclusive; subclasses clamp it to the
		/// data count themselves.
		/// </summary>
		[NonSerialized]	protected int _start;
		[NonSerialized]	protected int _end;
		[NonSerialized]	protected DataSet _dataSet;
		[NonSerialized]	protected IntervalDataSet _intDataSet;
		[NonSerialized]	protected int _dataCol;
		[NonSerialized]	protected int _timeCol;
		#endregion

		#region PUBLIC INTERFACE

		#region Public Styles and Methods
			// abstract
			// Paint
			// Define Style-specific painting

		public abstract void Paint (DrawInfo di);
			// abstract
			// HitTest
			// Define method for determining if mouse position intersection with plot

		public abstract int HitTestIndex (Point testPoint, int hitRadius);

		public virtual NonLinGap GapMode
		{
			get
			{
				return NonLinGap.Left;
			}
		}

		/// <summary>
		/// The default adds nothing to the lists and uses a uniform tick width of 1.
		/// </summary>
		public virtual void BuildNonLinearOffsets (IList dates, IList offsets, ref double stdTickWidth)
		{
			stdTickWidth = 1.0;
		}

		public virtual BaseProps CreateParamPropertyEditor()
		{
			return null;
		}

		public virtual BaseProps CreateColorPropertyEditor()
		{
			return null;
		}

		public virtual bool CustomHandlePositions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Callers must only use this when CustomHandlePositions is true; the base throws.
		/// </summary>
		public virtual double HandleYPos (DataSet dataSet, int index)
		{
			throw new ApplicationException("BaseStyle.HandlePosition must be overridden if CustomHandlePositions returns true.");
		}

		public virtual void AdjustRange (ref int startIndex, ref int endIndex)
		{
		}
		
		public Period Period
		{
			get
			{
				return ChartsUtils.GetPeriod (_dataSet);
			}
			
			set
			{
				ChartsUtils.SetPeriod (_dataSet, value);
			}
		}
		
		#endregion
			// StyledPlot
			// Parent plot

		public		StyledPlot	Plot
		{
			get 
			{ 
				return _plot; 
			}
			set 
			{ 
				// A style always needs a parent plot, because Pane and CheckState dereference it.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				
				_plot = value; 
			}
		}

		protected ITimeAxis TimeAxis
		{
			get
			{
				return _timeAxis;
			}
		}
	
		protected ValueAxis ValueAxis
		{
			get
			{
				return _valueAxis;
			}
		}

		public PlotStyle Style
		{
			get
			{
				return _style;
			}

			set
			{
				_style = value;
			}
		}
			// Pen
			// Pen to use for drawing
		protected PenInfo Pen
		{
			get
			{
				return _pen;
			}
		}
			// JoinAcrossNulls
			// Option to modify rendering behavior for missing data
		protected bool JoinAcrossNulls
		{
			get
			{
				return _joinAcrossNulls;
			}
		}
			// Pane
			// convenience access to parent pane object
		protected Pane	Pane
		{
			get
			{ 
				return _plot.Pane; 
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// A formula data set reports the period of its underlying interval data. A plain interval
		/// set reports its own. Anything else falls back to the time axis period.
		/// </summary>
		protected Period	_period
		{
			get
			{ 
				Debug.Assert (_dataSet != null);

				if (_dataSet is FormulaDataSet)
				{
					FormulaDataSet formulaDataSet = (FormulaDataSet)_dataSet;
					return formulaDataSet.IntervalDataSet.Period;
				}
				else if (_dataSet is IntervalDataSet)
				{
					IntervalDataSet	intervalDataSet = (IntervalDataSet)_dataSet;
					return intervalDataSet.Period;
				}
				else
				{
					return TimeAxis.Period; 
				}
			}
		}

		/// <summary>
		/// A lighter refresh than CheckState: it copies only the plot style, with no line-style
		/// exception, and loads no data.
		/// </summary>
		protected void CheckStyle()
		{
			_style = _plot.PlotStyle;
		}
		
		/// <summary>
		/// Must run before any use of the protected fields. It throws InvalidOperationException
		/// when no plot is set.
		/// </summary>
		protected virtual void CheckState()
		{
			if (_plot == null)
			{
				throw new InvalidOperationException("Plot is null.");
			}
			
			_timeAxis = _plot.TimeAxis;
			_valueAxis = _plot.ValueAxis;
			
			// On a solid-line plot a dotted, dashed, long-dashed or arrow-headed style set on this
			// style is kept; any other plot style overrides it.
			if (_plot.PlotStyle == PlotStyle.SolidLine)
			{
				// Example: plot SolidLine with this style set to DashLine keeps DashLine, but a
				// style of Bars is reset to SolidLine.
				if (_style != PlotStyle.DottedLine && _style != PlotStyle.DashLine && _style != PlotStyle.LongDashLine && _style != PlotStyle.LineWithArrowHead)
				{
					_style = _plot.PlotStyle;
				}
			}
			else
			{
				_style = _plot.PlotStyle;
			}
			
			_pen = _plot.Pen;
			_joinAcrossNulls = _plot.JoinAcrossNulls;
			_dataSet = _plot.DataSet;
			_intDataSet = _dataSet as IntervalDataSet;
			_dataCol = _plot.DataColumn;
			_timeCol = _plot.TimeColumn;
			// Calculates indicator values if formula is set. Otherwise, this will do nothing.
			_dataSet.PrepareData();
			_start = _plot._start;
			_end = _plot._end;
		}

		public virtual int DefaultPointToShow
		{
			get
			{
				return Preferences.ShowTicks;
			}
		}
		#endregion

		#region Public static methods
		// static
		// CreateStyle
		// Creates a specific Plot Style from a type

		private static BaseStyle CreateStyle (PlotStyle plotStyle)
		{
			// switch style types

			switch (plotStyle)
			{
				case PlotStyle.SolidLine:
				case PlotStyle.DottedLine:
				case PlotStyle.DashLine:
				case PlotStyle.LongDashLine:
					return new LineStyle();

				case PlotStyle.SolidStep:
				case PlotStyle.DottedStep:
				case PlotStyle.HorzStep:
					return new SteppedStyle();

				case PlotStyle.Bars:
				case PlotStyle.GroundedBars:
					return new BarStyle();

				case PlotStyle.OHLC:
				case PlotStyle.HLC:
					return new OhlcStyle();

				case PlotStyle.Candle:
				case PlotStyle.CandleVolume:
					return new CandleStyle();

				case PlotStyle.Points:
					return new PointsStyle();

				case PlotStyle.Pretzel:
					return new PretzelStyle();

				case PlotStyle.EquiVolume:
					return new EquiVolumeStyle();

				case PlotStyle.Kagi:
					return new KagiStyle();

				case PlotStyle.Renko:
					return new RenkoStyle();

				case PlotStyle.ThreeLineBreak:
					return new ThreeLineBreakStyle();

				case PlotStyle.GannSwing:
					return new GannSwingStyle();

				case PlotStyle.PointAndFigure:
					return new PointAndFigureStyle();
			}

			throw new ArgumentException ("Invalid Plot Style");
		}

		public static BaseStyle CreateStyle (PlotStyle plotStyle, BaseStyle template)
		{	
			BaseStyle style = CreateStyle (plotStyle);

			if (template == null)
			{	
				return style;
			}

			// Same class: the clone keeps every setting of the template and only takes the new
			// style value. Example: a BarStyle template asked for GroundedBars becomes a copy with
			// _style GroundedBars.
			if (style.GetType() == template.GetType())
			{
				BaseStyle	copy = (BaseStyle)template.Clone();
				copy._style = plotStyle;

				return copy;
			}

			// A different class keeps only the plot, plus a cloned ColorInfo when both styles are
			// ColoredStyle. The Plot setter throws if the template has no plot.
			style.Plot = template.Plot;

			if (template is ColoredStyle && style is ColoredStyle)
			{
				ColoredStyle	src = (ColoredStyle)template;
				((ColoredStyle)style).ColorInfo = src.ColorInfo.Clone();
			}

			return style;
		}
		#endregion
	}

}
