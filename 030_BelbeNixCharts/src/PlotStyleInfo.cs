/*
 * Static helpers that classify PlotStyle values and convert them to and from display text.
 * IsNonLinear and CapableOfPercentMode are fixed membership tests. Parse accepts loose,
 * case-insensitive spellings and falls back to SolidLine. Labels that ToString produces are among
 * the spellings Parse accepts, so "Long Dash" reads back as LongDashLine and "Point & Figure" as
 * PointAndFigure.
 */
using System;

namespace BelbeNix.Charts
{
	/// <summary>
	/// Utility class for <see cref="PlotStyle"/> enum.
	/// </summary>
	public sealed class PlotStyleInfo 
	{
		#region Constructors
		/// <summary>
		/// Private constructor, so the class is only used through its static members.
		/// </summary>
		private PlotStyleInfo()
		{
			// Do nothing
		}
		#endregion

		#region Methods
		/// <summary>
		/// Is plot style is non linear?
		/// </summary>
		/// <param name="value">plot style</param>
		public static bool IsNonLinear(PlotStyle value)
		{
			// Seven styles are non-linear; every other value returns false.
			switch (value) {
				case PlotStyle.EquiVolume:
				case PlotStyle.CandleVolume:
				case PlotStyle.PointAndFigure:
				case PlotStyle.ThreeLineBreak:
				case PlotStyle.Kagi:
				case PlotStyle.GannSwing:
				case PlotStyle.Renko:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Can this plot style have percent marking mode? <seealso cref="PlotMarkingMode"/>
		/// </summary>
		/// <param name="value">plot style</param>
		public static bool CapableOfPercentMode(PlotStyle value)
		{
			// Only the four plain line styles answer true; step, fill and bar styles do not.
			switch (value) {
				case PlotStyle.SolidLine:
				case PlotStyle.DottedLine:
				case PlotStyle.DashLine:
				case PlotStyle.LongDashLine:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Parses plot style from certain <paramref name="value"/>.
		/// </summary>
		public static PlotStyle Parse(string value)
		{
			// Null or empty input gives SolidLine, the same result as an unrecognised name.
			if ((value == null) || (value.Length == 0))
				return PlotStyle.SolidLine;
			// Trims outer whitespace, removes every space and lower-cases, so " Dotted Line "
			// becomes "dottedline".
			string s = value.Trim().Replace(" ", "").ToLower();
			// One trailing "s" is dropped so that plurals reach the singular cases. For example
			// "Candlesticks" becomes "candlestick" (Candle) and "OHLC Bars" becomes "ohlcbar"
			// (OHLC).
			if (s.Length > 0 && s.Substring(s.Length-1, 1) == "s")
				s = s.Substring(0, s.Length-1);
			switch (s) {
				case "line":
				case "solid":
				case "solidline":
					return PlotStyle.SolidLine;
				case "dot":
				case "dotted":
				case "dottedline":
					return PlotStyle.DottedLine;
				case "dash":
				case "dashline":
					return PlotStyle.DashLine;
				case "longdash":
				case "longdashline":
					return PlotStyle.LongDashLine;
				case "bar":
				case "histogram":
					return PlotStyle.Bars;
				case "groundbar":
				case "groundedbar":
					return PlotStyle.GroundedBars;
				case "step":
				case "stepped":
				case "solidstep":
				case "solidstepped":
					return PlotStyle.SolidStep;
				case "dottedstep":
				case "dottedstepped":
					return PlotStyle.DottedStep;
				case "horzstep":
				case "horizontal":
				case "horizontalstep":
					return PlotStyle.HorzStep;
				case "point":
					return PlotStyle.Points;
				case "candle":
				case "candlestick":
					return PlotStyle.Candle;
				case "ohlc":
				case "ohlcbar":
					return PlotStyle.OHLC;
				case "hlc":
				case "hlcbar":
					return PlotStyle.HLC;
				case "marker":
				case "signal":
					return PlotStyle.Marker;
				case "verticalmarker":
				case "vertmarker":
					return PlotStyle.VertMarker;
				case "fill":
				case "fillline":
					return PlotStyle.FillLine;
				case "fillstep":
				case "fillstepped":
					return PlotStyle.FillStep;
				case "fillbar":
					return PlotStyle.FillBars;
				case "text":
					return PlotStyle.Text;
				case "candlevolume":
					return PlotStyle.CandleVolume;
				case "equivolume":
					return PlotStyle.EquiVolume;
				// The ampersand form matches the "Point & Figure" label once its spaces are
				// removed.
				case "pointandfigure":
				case "point&figure":
					return PlotStyle.PointAndFigure;
				case "threelinebreak":
					return PlotStyle.ThreeLineBreak;
				case "kagi":
					return PlotStyle.Kagi;
				case "gannswing":
					return PlotStyle.GannSwing;
				case "renko":
					return PlotStyle.Renko;
				case "pricecolor":
					return PlotStyle.PriceColor;
				case "box":
				case "boxes":
					return PlotStyle.Box;
			}
			// Unrecognised text also yields SolidLine rather than failing, so callers cannot tell
			// a bad name from "line".
			return PlotStyle.SolidLine;
		}

		/// <summary>
		/// Converts to string value.
		/// </summary>
		public static string ToString(PlotStyle value)
		{
			// Styles whose label differs from the enum name are mapped here. Any other value uses
			// its enum name, for example Renko becomes "Renko".
			switch (value) {
				case PlotStyle.Candle:
					return "Candlesticks";
				case PlotStyle.SolidLine:
					return "Line";
				case PlotStyle.DottedLine:
					return "Dotted";
				case PlotStyle.DashLine:
					return "Dash";
				case PlotStyle.LongDashLine:
					return "Long Dash";
				case PlotStyle.GroundedBars:
					return "Grounded Bars";
				case PlotStyle.SolidStep:
					return "Stepped";
				case PlotStyle.DottedStep:
					return "Dotted Stepped";
				case PlotStyle.OHLC:
					return "OHLC Bars";
				case PlotStyle.HLC:
					return "HLC Bars";
				case PlotStyle.EquiVolume:
					return "Equivolume";
				case PlotStyle.CandleVolume:
					return "Candlevolume";
				case PlotStyle.PointAndFigure:
					return "Point & Figure";
				case PlotStyle.ThreeLineBreak:
					return "Three Line Break";
				case PlotStyle.GannSwing:
					return "Gann Swing";
			}
			return value.ToString();
		}
		#endregion
	}
}
