/*
 * Turns a script formula into chart objects that are ready to add to a chart. BuildIndicator wraps
 * the formula and its arguments in a FormulaDataSet bound to an interval data set. It then walks
 * the formula outputs in order, turning one output, or a run of two or four, into a plot chosen by
 * that output's linestyle attribute. Formula attributes are applied first, and the user's saved
 * defaults are applied afterwards so they take precedence; these defaults are read from the
 * current user's registry under the formula's RegPath. The finished IndicatorPlot then gets its
 * horizontal lines, target pane and scale, and preferred period and chart style. BuildRibbonPane
 * does the same data set wiring for a RibbonPane and applies its saved defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;

using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

using BelbeNix.BullScript;
using BelbeNix.Charts.Data;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets {
    /// <summary>
    /// Static-only helper; the private constructor prevents instances.
    /// </summary>
    public sealed class IndicatorBuilder {
        private IndicatorBuilder() {
        }

        /// <summary>
        /// Convenience overload that uses the formula's default arguments, the chart's primary data
        /// set and blue as the fallback plot colour. The primary data set is cast to
        /// IntervalDataSet, so a chart whose primary data set is another type throws
        /// InvalidCastException here.
        /// </summary>
        public static IndicatorPlot BuildIndicator(Formula formula, Parser parser, Chart chart) {
            return BuildIndicator(formula, formula.GetDefaultArguments(), parser, chart, (IntervalDataSet)chart.PrimaryDataSet, Color.Blue);
        }

        /// <summary>
        /// Plot colour precedence, lowest to highest: defaultColor, the output's formula
        /// attributes, the marker colour chosen below, then values saved in the registry for that
        /// plot.
        /// </summary>
        public static IndicatorPlot BuildIndicator(Formula formula, object[] args, Parser parser, Chart chart, IntervalDataSet intervalDataSet, Color defaultColor) {
            FormulaDataSet dataSet = new FormulaDataSet(formula, parser, args);
            // A null intervalDataSet falls back to the chart's primary data set.
            if (intervalDataSet != null) {
                dataSet.IntervalDataSet = intervalDataSet;
            }
            else { 
                dataSet.IntervalDataSet = (IntervalDataSet)chart.PrimaryDataSet;
            }

            IndicatorPlot indicatorPlot = new IndicatorPlot();
            indicatorPlot.Chart = chart;
            indicatorPlot.FormulaDataSet = dataSet;
            indicatorPlot.SetName(formula.Description);

            // set the short name, from the shortest alias or first one
            string shortestAlias = "";
            // Picks the shortest alias and keeps the earliest on ties; e.g. aliases "MACDH", "MH",
            // "MX" give "MH". With no aliases the short name is an empty string.
            foreach (string alias in formula.Aliases) {
                if (shortestAlias.Length == 0) shortestAlias = alias;
                else if (shortestAlias.Length > alias.Length) shortestAlias = alias;
            }
            indicatorPlot.SetShortName(shortestAlias);

            // i is the zero-based index used for plot attributes and is advanced inside the loop
            // when a style consumes several outputs; output is the one-based number the plot
            // classes take for the same output.
            for (int i=0; i<formula.Outputs; i++) {
                int output = i+1;
                StringDictionary attribs = formula.GetPlotAttributes(i);
                string style = attribs["linestyle"];
                if (style == null) style = "";
                style = style.Trim().ToLower();
                // A "noplot" output still advances the loop index but produces no plot and no bar
                // colour.
                if (style == "noplot") {
                    continue;
                }

                Plot plot = null;
                Color markerColor = Color.Empty;
                // markerColor stays Color.Empty unless the marker branch picks a colour; an empty
                // colour means the pen colour from the attributes is kept.
                PlotStyle plotStyle = PlotStyleInfo.Parse(style);
                if (plotStyle == PlotStyle.Marker) {
                    MarkerPlot marker = new MarkerPlot(dataSet, output);
                    plot = marker;

                    string labelAttrib = attribs["label"];
                    // Labels are shown unless the label attribute is "off" or "false". The
                    // comparison ignores case but does not trim, so " off" still shows labels.
                    marker.ShowLabels = (labelAttrib == null || (labelAttrib.ToLower() != "off" && labelAttrib.ToLower() != "false"));
                    marker.ExtraToolTip = attribs["tooltip"];

                    // "signal" is the fallback name for the marker attribute, used only when
                    // "marker" is missing or empty.
                    string markerAttrib = attribs["marker"];
                    if ((markerAttrib == null || markerAttrib.Length == 0)) {
                        markerAttrib = attribs["signal"];
                    }
                    
                    // With no marker or signal attribute, none of the icon, alignment, font,
                    // colour or size settings below are applied and the marker keeps its
                    // constructor defaults.
                    if (markerAttrib != null) {
                        markerAttrib = markerAttrib.Trim().ToLower();
                        // Each named marker kind sets three things: a default colour (taken from
                        // its own colour attribute when present and parseable), the icon
                        // character, and whether the icon is drawn above the bar.
                        if (markerAttrib == "type1") {
                            markerColor = EnumUtils.ParseColorAttribute(attribs["type1color"], Color.FromArgb(200, 180, 255));
                            marker.Char = MarkerPlot.IconList[markerAttrib];
                            marker.DrawAbove = false;
                        }
                        else if (markerAttrib == "type2") {
                            markerColor = EnumUtils.ParseColorAttribute(attribs["type2color"], Color.FromArgb(255, 200, 160));
                            marker.Char = MarkerPlot.IconList[markerAttrib];
                            marker.DrawAbove = true;
                        }
                        else if (markerAttrib == "up" || markerAttrib == "long" || markerAttrib == "buy") {
                            markerColor = EnumUtils.ParseColorAttribute(attribs["longcolor"], Color.FromArgb(0, 128, 0));
                            marker.Char = MarkerPlot.BuyIcon;
                            marker.DrawAbove = false;
                        }
                        else if (markerAttrib == "down" || markerAttrib == "short" || markerAttrib == "sell") {
                            markerColor = EnumUtils.ParseColorAttribute(attribs["shortcolor"], Color.Red);
                            marker.Char = MarkerPlot.SellIcon;
                            marker.DrawAbove = true;
                        }
                        else if (markerAttrib == "none" || markerAttrib == "blank" || markerAttrib == "empty") {
                            marker.Char = " "; // default for now. 
                            marker.DrawAbove = true;
                        }
                        else if (markerAttrib.IndexOf("type")>-1) {
                            if (MarkerPlot.IconList.ContainsKey(markerAttrib)) {
                                marker.Char = MarkerPlot.IconList[markerAttrib];
                                marker.DrawAbove = true; //default for now
                            }
                        }
                        else if (markerAttrib.Length == 1) {
                            // handle the '5' numeral by converting it to short special chars.
                            if (Char.IsDigit(markerAttrib[0])) {
                                // A single digit is mapped to the character whose code is the
                                // digit's value plus 139; e.g. "2" gives code 141. Any other
                                // single character is used as the marker itself.
                                marker.Char = Char.ToString((char)(markerAttrib[0] + 139 - '0'));
                            }
                            else {
                                marker.Char = markerAttrib.Substring(0, 1);
                            }

                            // For single-character markers the default is to draw below unless
                            // align is "above".
                            string alignAttrib = attribs["align"];
                            if (alignAttrib != null) {
                                alignAttrib = alignAttrib.ToLower();
                            }
                            marker.DrawAbove = (alignAttrib == "above");
                        }
                        // An align attribute applies to every marker kind and overrides the branch
                        // defaults; e.g. marker "buy" with align "Above" sets DrawAbove to true,
                        // and any other align value sets it to false.
                        if (attribs["align"] != null) {
                            string alignAttrib = attribs["align"];
                            if (alignAttrib != null) {
                                alignAttrib = alignAttrib.ToLower();
                            }
                            marker.DrawAbove = (alignAttrib == "above");
                        }

                        //apply font settings;
                        ApplyFontAttribs(marker.Font, attribs);

                        // marker attributes override the default location
                        string markerColorAttrib = attribs["color"];
                        // An explicit color attribute overrides the kind's default colour; if it
                        // cannot be parsed, the kind's colour is kept.
                        if (markerColorAttrib != null) {
                            markerColor = EnumUtils.ParseColorAttribute(markerColorAttrib, markerColor);
                        }

                        // The size is matched against IconSize names after capitalising the first
                        // letter, so "large" can match a member named Large. Names that do not
                        // parse are ignored and leave the size unchanged.
                        string sizeAttrib = BelbeNix.Common.Utils.FirstLetterToUpper(attribs["size"]);
                        if (sizeAttrib != null) {
                            try {
                                marker.IconSize = (IconSize)Enum.Parse(typeof(IconSize), sizeAttrib);
                            }
                            catch { }
                        }
                    }
                }
                else if (plotStyle == PlotStyle.VertMarker) {
                    VertMarkerPlot vertmarker = new VertMarkerPlot(dataSet, output);
                    plot = vertmarker;

                    vertmarker.ExtraToolTip = attribs["tooltip"];
                }
                else if (i + 1 < formula.Outputs && (plotStyle == PlotStyle.FillLine || plotStyle == PlotStyle.FillStep || plotStyle == PlotStyle.FillBars)) {
                    FillPlot fillPlot = new FillPlot(dataSet, output, output + 1, plotStyle);
                    plot = fillPlot;

                    // -1 means there is no usable transparency attribute, in which case the fill
                    // plot keeps its own default.
                    int transparency = GetTransparency(attribs);
                    if (transparency != -1)
                        fillPlot.Transparency = transparency;
                        
                    // The paired output is consumed here so the loop does not build a second plot
                    // for it. Only its color attribute is read, to give the fill an alternate pen.
                    ++i; // consume up/dn output
                    StringDictionary attribs2 = formula.GetPlotAttributes(i);
                    if (attribs2["color"] != null)
                         fillPlot.AltPen = GetPenFromAttributes(attribs2, fillPlot, defaultColor);

                }
                else if (i + 3 < formula.Outputs && plotStyle == PlotStyle.Box) {
                    int transparency = GetTransparency(attribs);
                    plot = new BoxPlot(dataSet, output, output + 1, output + 2, output + 3);
                    ((BoxPlot)plot).Transparency = transparency;
                    i += 3; // consume outputs

                }
                else if (i + 3 < formula.Outputs && plotStyle == PlotStyle.Candle) {
                    plot = new CandleIndPlot(dataSet, output, output + 1, output + 2, output + 3);
                    // Candle settings are read from the first of the four outputs' attributes;
                    // candlemode must be a 16-bit integer string.
                    StringDictionary attribs2 = formula.GetPlotAttributes(i);
                    // apply candle.
                    if (attribs2["candlemode"] != null)
                    {
                        ((CandleIndPlot)plot).Mode = Convert.ToInt16(attribs2["candlemode"].ToString());
                    }
                    if (attribs2["color2"] != null)
                    {
                        ((CandleIndPlot)plot).color2 = EnumUtils.ParseColorAttribute(attribs2["color2"], defaultColor);
                    }
                    if (attribs2["color3"] != null)
                    {
                        ((CandleIndPlot)plot).color3 = EnumUtils.ParseColorAttribute(attribs2["color3"], defaultColor);
                    }
                    i += 3; // consume outputs

                }
                else if (i + 1 < formula.Outputs && plotStyle == PlotStyle.Text) {
                    TextPlot textPlot = new TextPlot(dataSet, output, output + 1);
                    string alignment = attribs["textalign"];
                    if (alignment != null) {
                        alignment = alignment.ToLower();
                        // Alignment keywords are matched as substrings in this order, so later
                        // checks win. E.g. "center right" ends with Far horizontal alignment, and
                        // "above bottom" sets both vertical settings.
                        if (alignment.IndexOf("centre") >= 0) textPlot.HorzAlignment = StringAlignment.Center;
                        if (alignment.IndexOf("center") >= 0) textPlot.HorzAlignment = StringAlignment.Center;
                        if (alignment.IndexOf("above") >= 0) textPlot.VertAlignment = StringAlignment.Far;
                        if (alignment.IndexOf("right") >= 0) textPlot.HorzAlignment = StringAlignment.Far;
                        if (alignment.IndexOf("top") >= 0) textPlot.PaneVerAlignmentMode = TextPlot.PaneVerAlignmentModes.Top;
                        if (alignment.IndexOf("bottom") >= 0) textPlot.PaneVerAlignmentMode = TextPlot.PaneVerAlignmentModes.Bottom;
                    }

                    ApplyFontAttribs(textPlot.Font, attribs);

                    i++; // consume text output
                    plot = textPlot;
                }
                else if (plotStyle == PlotStyle.PriceColor) {
                    Color barColor = EnumUtils.ParseColorAttribute(attribs["color"], Color.Black);
                    indicatorPlot.AddBarColor(i, barColor);
                    continue;
                }
                else {
                    // Any style not handled above, including an empty or unknown linestyle,
                    // becomes a StyledPlot of the parsed style.
                    plot = new StyledPlot(dataSet, output, PlotStyleInfo.Parse(style));
                }

                if (plot != null) {
                    // Formula attributes are applied first, then the marker colour overrides the
                    // pen colour, then registry defaults for this plot override both. Reordering
                    // these calls changes which setting wins.
                    ApplyPlotAttributes(plot, attribs, defaultColor);

                    if (markerColor != Color.Empty) {
                        plot.Pen.Color = markerColor;
                    }

                    // Registry lookups use the plot's name under the formula path, so the plot
                    // must be fully built before this runs.
                    ApplyPlotDefaultSettings(indicatorPlot, plot);
                    if (plot is MarkerPlot) {
                        ApplyMarkerDefaultSettings(indicatorPlot, plot);
                    }

                    // The plot shares the indicator's value scale and belongs to it for layout.
                    plot.ScaleParent = indicatorPlot;
                    plot.Parent = indicatorPlot;
                    indicatorPlot.Plots.Add(plot);
                }
            }

            // The period default needs FormulaDataSet, which was set above; targeting below reads
            // the formula attributes and arguments of the same data set.
            ApplyIndicatorDefaultSettings(indicatorPlot);

            ApplyHorzLineAttributes(indicatorPlot);

            // The pane and scale are decided from the chart passed in, together with the data
            // set's interval data.
            ApplyTargetAttribute(indicatorPlot, chart);

            indicatorPlot.PreferredPeriod = GetPeriodAttribute(formula);
            indicatorPlot.PreferredChartStyle = GetChartStyleAttribute(formula);

            return indicatorPlot;
        }

        /// <summary>
        /// Converts a transparency percentage to an alpha value: 0 gives 255 (opaque), 100 gives 0,
        /// and 25 gives 255*75/100 = 191 with integer division. Returns -1 when the attribute is
        /// missing or not an integer.
        /// </summary>
        private static int GetTransparency(StringDictionary attribs) {
            if (attribs.ContainsKey("transparency")) {
                try {
                    int percent = int.Parse(attribs["transparency"]);
                    return 255 * (100 - percent) / 100;
                }
                catch { }
            }
            return -1;
        }

        /// <summary>
        /// Each font setting is applied independently; a missing, "default" or unparseable value
        /// leaves that part of the FontInfo unchanged.
        /// </summary>
        private static void ApplyFontAttribs(FontInfo font, StringDictionary attribs) {
            // apply font settings;
            try {
                if (attribs["fontsize"] != null && attribs["fontsize"].ToLower() != "default")
                    font.Size = int.Parse(attribs["fontsize"]);
            }
            catch { };

            try {
                if (attribs["font"] != null && attribs["font"].ToLower() != "default") {
                    // A Font is created and disposed before the family name is stored; if
                    // construction throws, the family is left unchanged.
                    using (Font f = new Font(attribs["font"], 10)) { };
                    font.FontFamily = attribs["font"];
                }
            }
            catch { };
            try {
                if (attribs["fontstyle"] != null && attribs["fontstyle"].ToLower() != "default") {
                    // Styles are a comma list combined with OR starting from Regular and matched
                    // case-insensitively. Unknown names are skipped, e.g. "bold, Italic, x" gives
                    // Bold|Italic, and a list of only unknown names sets the style to Regular.
                    string[] styles = attribs["fontstyle"].Split(',');
                    System.Drawing.FontStyle newstyle = FontStyle.Regular;
                    foreach (string style in styles) {
                        try {
                            newstyle |= (FontStyle)Enum.Parse(typeof(FontStyle), style.Trim(), true);
                        }
                        catch { }
                    }

                    font.Style = newstyle;
                }
            }
            catch { };
        }

        /// <summary>
        /// The pen is replaced outright; only the plot's current width carries over, and only when
        /// no valid width attribute is given.
        /// </summary>
        private static void ApplyPlotAttributes(Plot plot, StringDictionary attribs, Color defaultColor) {
            plot.Pen = GetPenFromAttributes(attribs, plot, defaultColor);

            // "visible" and "drawundefined"
            string visible = attribs["visible"];
            if (visible != null) visible = visible.Trim().ToLower();
            // Only "no", "false" or "off" hide the plot; other values leave Visible unchanged.
            if (visible == "no" || visible == "false" || visible == "off") {
                plot.Visible = false;
            }

            // Any drawundefined value other than "gap" makes the plot join across undefined
            // values.
            if (attribs["drawundefined"] != null) {
                plot.JoinAcrossNulls = (attribs["drawundefined"].Trim().ToLower() != "gap");
            }
        }

        /// <summary>
        /// Starts from a new pane with a new right scale, so any case that does not set the pane
        /// leaves it null. For newaxis and overlay this happens when the chart has no ChartControl.
        /// </summary>
        private static void ApplyTargetAttribute(IndicatorPlot indicatorPlot, Chart selectedChart) {
            indicatorPlot.Pane = null;
            indicatorPlot.TargetScale = TargetScale.NewRight;

            string target = indicatorPlot.FormulaDataSet.Formula.Attributes["target"];
            // Target matching ignores case and spaces, so "New Pane" matches "newpane". A missing
            // target becomes "" in HandleSpecialTarget and takes the default case.
            if (target != null) target = target.ToLower().Replace(" ", "");

            target = HandleSpecialTarget(indicatorPlot, target);

            Chart chart = selectedChart;

            Plot targetPricePlot;
            switch (target) {
                case "price": // plot in main price pane (on chart target pane)
                    targetPricePlot = null;
                    // For the chart's primary data set, the primary price plot is used. Otherwise
                    // every pane is searched for a price plot drawing the same data set, and the
                    // last match found wins.
                    if (indicatorPlot.FormulaDataSet.IntervalDataSet == chart.PrimaryDataSet) {
                        targetPricePlot = chart.PrimaryPricePlot;
                    }
                    else {
                        foreach (ChartPane pane in chart.ChartPanes) {
                            foreach (Plot plot in pane.Widgets.Plots) {
                                if (plot is PricePlot && plot.DataSet == indicatorPlot.FormulaDataSet.IntervalDataSet) {
                                    targetPricePlot = plot;
                                }
                            }
                        }
                    }
                    
                    // check that the prices actually exist
                    if (targetPricePlot == null) {
                        indicatorPlot.TargetScale = TargetScale.NewRight;
                        indicatorPlot.Pane = null;
                    }
                    else {
                        // The indicator merges with whichever side axis the price plot uses; a
                        // price plot on neither side axis gets a new right scale in the same pane.
                        if (targetPricePlot.ValueAxis == targetPricePlot.Pane.RightAxisPainter.ValueAxis) {
                            indicatorPlot.TargetScale = TargetScale.MergeRight;
                        }
                        else if (targetPricePlot.ValueAxis == targetPricePlot.Pane.LeftAxisPainter.ValueAxis) {
                            indicatorPlot.TargetScale = TargetScale.MergeLeft;
                        }
                        else {
                            indicatorPlot.TargetScale = TargetScale.NewRight;
                        }
                        indicatorPlot.Pane = targetPricePlot.Pane;
                    }
                    break;
                // The volume pane is used only for the primary data set; any other data set puts
                // the indicator in a new pane.
                case "volume": // plot in volume pane (if possible), otherwise use default
                    if (indicatorPlot.FormulaDataSet.IntervalDataSet == chart.PrimaryDataSet) {
                        indicatorPlot.Pane = chart.VolumePane;
                        indicatorPlot.TargetScale = TargetScale.MergeRight;
                    }
                    else {
                        indicatorPlot.Pane = null;
                        indicatorPlot.TargetScale = TargetScale.NewRight;
                    }
                    break;
                case "newpane": // plot in a new pane
                    indicatorPlot.Pane = null;
                    indicatorPlot.TargetScale = TargetScale.NewRight;
                    break;

                case "newaxis":
                    if (selectedChart.ChartControl != null)
                        indicatorPlot.Pane = selectedChart.ChartControl.SelectedChartPane;
                    indicatorPlot.TargetScale = TargetScale.NewLeft;
                    break;
                case "overlay":// overlay the current selected chart pane
                    if (selectedChart.ChartControl != null)
                        indicatorPlot.Pane = selectedChart.ChartControl.SelectedChartPane;
                    indicatorPlot.TargetScale = TargetScale.Overlay;
                    break;
                // Unrecognised targets, including the empty string, follow the user preference:
                // either a new pane, or a new left scale on the price pane.
                default:
                    if (Preferences.IndicatorsInNewPane) {
                        indicatorPlot.Pane = null;
                        indicatorPlot.TargetScale = TargetScale.NewRight;
                    }
                    else {
                        indicatorPlot.Pane = chart.PricePane;
                        indicatorPlot.TargetScale = TargetScale.NewLeft;
                    }
                    break;
            }
        }

        private static void ApplyHorzLineAttributes(IndicatorPlot indicatorPlot) {
            Formula formula = indicatorPlot.FormulaDataSet.Formula;

            // "horzline" is read first, and "horzlines" only when it is absent.
            string horzlines = formula.Attributes["horzline"];
            if (horzlines == null) horzlines = formula.Attributes["horzlines"];

            if (horzlines != null) {
                // Values are comma separated with "+" signs removed, e.g. "+70, 30" gives lines at
                // 70 and 30. Entries that fail to parse are skipped without affecting the others.
                string[] lines = horzlines.Split(',');

                foreach (string line in lines) {
                    try {
                        HorzLineWidget widget = new HorzLineWidget(double.Parse(line.Trim().Replace("+", "")));
                        widget.Locked = true;
                        widget.Pen = new PenInfo(Color.Black);
                        widget.ScaleParent = indicatorPlot;

                        string formulaName = indicatorPlot.FormulaDataSet.Formula.RegPath;
                        // The registry key includes the line's value, so each level keeps its own
                        // saved settings under the formula's path; e.g. the line at 70 loads from
                        // RegPath, a backslash, DefaultsRegKey and "70".
                        string keyName = widget.DefaultsRegKey + widget.Value;
                        string path = formulaName + "\\" + keyName;

                        widget.LoadDefaults(path);
                        indicatorPlot.HorizontalLines.Add(widget);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// A saved period other than Empty is parsed by Period member name and applied through the
        /// data set's ScriptAdjuster, creating one if none exists.
        /// </summary>
        private static void ApplyIndicatorDefaultSettings(IndicatorPlot indicatorPlot) {
            string period = GetIndicatorDefaultSetting(indicatorPlot, Setting.period);
            if (period == null || period == Period.Empty.ToString()) return;

            Period p = (Period)Enum.Parse(typeof(Period), period);
            if (p != Period.Empty) {
                if (indicatorPlot.FormulaDataSet == null) {
                    return;
                }
                if (indicatorPlot.FormulaDataSet.ScriptAdjuster == null) {
                    indicatorPlot.FormulaDataSet.ScriptAdjuster = new ScriptAdjuster();
                }
                indicatorPlot.FormulaDataSet.ScriptAdjuster.Period = p;
            }
        }

        /// <summary>
        /// Saved values live under RegPath plus the plot name, and each setting is applied only
        /// when present. Colour is stored as the integer ARGB value and mapped back to a known
        /// colour by ColorUtils.
        /// </summary>
        private static void ApplyPlotDefaultSettings(IndicatorPlot indicatorPlot, Plot plot) {
            string color = GetPlotDefaultSetting(indicatorPlot, plot, Setting.color);
            if (color != null) {
                plot.Pen.Color = ColorUtils.ChangeToKnownColor(Color.FromArgb(int.Parse(color)));
            }

            string width = GetPlotDefaultSetting(indicatorPlot, plot, Setting.width);
            if (width != null) {
                plot.Pen.Width = float.Parse(width);
            }

            // linestyle is saved as a PlotStyle name for styled plots and as a Dash string for
            // vertical marker plots.
            if (plot is StyledPlot || plot is VertMarkerPlot) {
                string style = GetPlotDefaultSetting(indicatorPlot, plot, Setting.linestyle);
                if (style != null && plot is StyledPlot) {
                    ((StyledPlot)plot).PlotStyle = (PlotStyle)Enum.Parse(typeof(PlotStyle), style);
                }
                else if (style != null && plot is VertMarkerPlot) {
                    Dash dash = Dash.Parse(style);
                    ((VertMarkerPlot)plot).LineStyle = dash;
                }
            }

            // apply marker label defaults e.g. ShowLabels and Abbreviate.
            if (plot is MarkerPlot) {
                // Label flags use TryParse, so a missing or non-boolean value leaves the marker's
                // current setting.
                string showLabelText = GetPlotDefaultSetting(indicatorPlot, plot, Setting.showlabels);
                bool showLabel = false;
                if (showLabelText != null && bool.TryParse(showLabelText, out showLabel)) {
                    ((MarkerPlot)plot).ShowLabels = showLabel;
                }

                showLabelText = GetPlotDefaultSetting(indicatorPlot, plot, Setting.uselabelabbreviations);
                if (showLabelText != null && bool.TryParse(showLabelText, out showLabel)) {
                    ((MarkerPlot)plot).Abbreviate = showLabel;
                }
            }

            // A missing or non-boolean visible value makes bool.Parse throw, which is caught and
            // leaves visibility as the formula attributes set it.
            try {
                string visibleText = GetPlotDefaultSetting(indicatorPlot, plot, Setting.visible);
                plot.Visible = bool.Parse(visibleText);
            }
            catch { };
        }

        /// <summary>
        /// Called only for MarkerPlot plots, after ApplyPlotDefaultSettings; a saved label style
        /// replaces the marker character chosen from the formula.
        /// </summary>
        private static void ApplyMarkerDefaultSettings(IndicatorPlot indicatorPlot, Plot plot) {
            MarkerPlot markerPlot = (MarkerPlot)plot;

            string labelStyle = GetPlotDefaultSetting(indicatorPlot, plot, Setting.labelstyle);
            if (labelStyle != null) {
                markerPlot.Char = labelStyle;
            }

            string iconSize = GetPlotDefaultSetting(indicatorPlot, plot, Setting.markersize);
            if (iconSize != null) {
                try {
                    IconSize size = (IconSize)Enum.Parse(typeof(IconSize), iconSize);
                    markerPlot.IconSize = size;
                }
                catch { }
            }

            // markeralign is stored as a boolean where true means drawn above; values that do not
            // parse are ignored.
            string drawAbove = GetPlotDefaultSetting(indicatorPlot, plot,Setting.markeralign);
            if (drawAbove != null) {
                bool drawAboveValue = true;
                if (bool.TryParse(drawAbove, out drawAboveValue)) {
                    markerPlot.DrawAbove = drawAboveValue;
                }
            }
        }

        /// <summary>
        /// Applies saved defaults to a ribbon pane. First comes the period, handled as in
        /// ApplyIndicatorDefaultSettings, then the pane's text and back colours, label and divider
        /// settings, then each state's colour, hatch style and tooltip. Boolean, integer and hatch
        /// settings that are missing or fail to parse are skipped.
        /// </summary>
        private static void ApplyRibbonDefaultSettings(RibbonPane ribbonPane) {
            string period = GetRibbonDefaultSetting(ribbonPane, Setting.period);
            if (!string.IsNullOrEmpty(period)) {
                if (period != Period.Empty.ToString()) {
                    Period p = (Period)Enum.Parse(typeof(Period), period);
                    if (p != Period.Empty) {
                        if (ribbonPane.FormulaDataSet == null) {
                            return;
                        }
                        if (ribbonPane.FormulaDataSet.ScriptAdjuster == null) {
                            ribbonPane.FormulaDataSet.ScriptAdjuster = new ScriptAdjuster();
                        }
                        ribbonPane.FormulaDataSet.ScriptAdjuster.Period = p;
                    }
                }
            }

            Color setting = Color.Empty;

            setting = EnumUtils.ParseColorSetting(GetRibbonDefaultSetting(ribbonPane, Setting.textcolor));
            if (setting != Color.Empty) {
                ribbonPane.TextColor = setting;
            }

            // color
            setting = EnumUtils.ParseColorSetting(GetRibbonDefaultSetting(ribbonPane, Setting.color));
            if (setting != Color.Empty) {
                ribbonPane.BackColor = setting;
            }

            try {
                string showLabelText = GetRibbonDefaultSetting(ribbonPane, Setting.showlabels);
                ribbonPane.ShowLabels = bool.Parse(showLabelText);
            }
            catch { };

            try {
                string showDividersText = GetRibbonDefaultSetting(ribbonPane, Setting.showdividers);
                ribbonPane.ShowDividers = bool.Parse(showDividersText);
            }
            catch { };

            try {
                string dividerWidthText = GetRibbonDefaultSetting(ribbonPane, Setting.dividerwidth);
                ribbonPane.DividerWidth = int.Parse(dividerWidthText);
            }
            catch { };

            // States without a name are keyed by position: the last state gets the default name
            // and earlier unnamed ones get numbered names in order. E.g. three unnamed states use
            // GetUnnamed(0), GetUnnamed(1) and GetDefaultName(); named states do not advance the
            // counter.
            int unnamedIndex = 0;
            for (int i=0; i<ribbonPane.RibbonStates.Count; i++) {
                RibbonState ribbonState = ribbonPane.RibbonStates[i] as RibbonState;
                string keyName = ribbonState.Name;
                if (string.IsNullOrEmpty(keyName)) {
                    if (i == ribbonPane.RibbonStates.Count - 1) {
                        keyName = RibbonState.GetDefaultName();
                    }
                    else {
                        keyName = RibbonState.GetUnnamed(unnamedIndex);
                        unnamedIndex++;
                    }
                }

                // color
                try {
                    setting = EnumUtils.ParseColorSetting(GetRibbonDefaultSetting(ribbonPane, keyName, Setting.color));
                    if (setting != Color.Empty) {
                        ribbonState.Color = setting;
                    }
                }
                catch { };

                // hatch style
                try {
                    string hatchStyle = GetRibbonDefaultSetting(ribbonPane, keyName, Setting.hatchstyle);
                    ribbonState.HatchStyle = (System.Drawing.Drawing2D.HatchStyle)Enum.Parse(typeof(System.Drawing.Drawing2D.HatchStyle), hatchStyle);
                }
                catch { };

                // tooltip
                try {
                    string toolTip = GetRibbonDefaultSetting(ribbonPane, keyName, Setting.tooltip);
                    if (!string.IsNullOrEmpty(toolTip)) {
                        ribbonState.ExtraToolTip = toolTip;
                    }
                }
                catch { };
            }
        }

        /// <summary>
        /// Reads a value named after the setting from the formula's key under HKEY_CURRENT_USER,
        /// with null as the fallback; a value that is not a string also yields null.
        /// </summary>
        public static string GetIndicatorDefaultSetting(IndicatorPlot indicatorPlot, Setting setting) {
            string path = indicatorPlot.FormulaDataSet.Formula.RegPath;
            return RegistryUtils.GetRegValue(Microsoft.Win32.Registry.CurrentUser, path, setting.ToString(), null) as string;
        }

        /// <summary>
        /// Same lookup one level deeper, under a subkey named after the plot.
        /// </summary>
        public static string GetPlotDefaultSetting(IndicatorPlot indicatorPlot, Plot plot, Setting setting) {
            string path = indicatorPlot.FormulaDataSet.Formula.RegPath + "\\" + plot.GetPlotName();
            return RegistryUtils.GetRegValue(Microsoft.Win32.Registry.CurrentUser, path, setting.ToString(), null) as string;
        }

        public static string GetRibbonDefaultSetting(RibbonPane ribbonPane, Setting setting) {
            string path = ribbonPane.FormulaDataSet.Formula.RegPath;
            return RegistryUtils.GetRegValue(Microsoft.Win32.Registry.CurrentUser, path, setting.ToString(), null) as string;
        }

        /// <summary>
        /// Per-state lookup under a subkey named after the ribbon state.
        /// </summary>
        public static string GetRibbonDefaultSetting(RibbonPane ribbonPane, string stateName, Setting setting) {
            string path = ribbonPane.FormulaDataSet.Formula.RegPath + "\\" + stateName;
            return RegistryUtils.GetRegValue(Microsoft.Win32.Registry.CurrentUser, path, setting.ToString(), null) as string;
        }

        /// <summary>
        /// Builds a fresh pen from defaultColor and the plot's current width, then applies the
        /// width, color and linestyle attributes where present and valid.
        /// </summary>
        private static PenInfo GetPenFromAttributes(StringDictionary attribs, Plot plot, Color defaultColor) {
            PenInfo pen = new PenInfo(defaultColor);

            if (plot != null)
                pen.Width = plot.Pen.Width;

            string width = attribs["width"];
            if (width != null) {
                try {
                    float widthValue = float.Parse(width);
                    // A width for which MathUtils.IsNormalFloat is false jumps to the catch,
                    // keeping the previous width.
                    if (!MathUtils.IsNormalFloat(widthValue)) throw new Exception();
                    pen.Width = widthValue;
                }
                catch {}
            }

            string color = attribs["color"];
            if (color != null) {
                pen.Color = EnumUtils.ParseColorAttribute(color, defaultColor);
            }

            string style = attribs["linestyle"];
            if (style != null) {
                try {
                    // linestyle is matched case-insensitively against DashStyle names; plot style
                    // names that are not dash styles throw here and leave the dash style
                    // unchanged. Dash gets an explicit 4-on, 4-off pattern.
                    pen.DashStyle = (System.Drawing.Drawing2D.DashStyle)Enum.Parse((pen.DashStyle.GetType()), style, true);
                    if (pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Dash) {
                        pen.DashPattern = new float[]{4, 4};
                    }
                }
                catch { }
            }

            return pen;
        }

        private static Period GetPeriodAttribute(Formula formula) {
            return PeriodInfo.Parse(formula.Attributes["period"]);
        }

        /// <summary>
        /// A missing or empty chartstyle yields PlotStyle.Empty without calling the parser.
        /// </summary>
        private static PlotStyle GetChartStyleAttribute(Formula formula) {
            string chartStyle = formula.Attributes["chartstyle"];
            if (chartStyle == null || chartStyle.Length == 0)
                return PlotStyle.Empty;

            return PlotStyleInfo.Parse(chartStyle);
        }

        /// <summary>
        /// Redirects a "price" target when an argument is a plain expression naming a price field,
        /// and the first such argument decides. volume sends the indicator to the volume pane,
        /// trades or value send it to a new pane, and open, close, high or low keep "price". Other
        /// targets are returned unchanged, and null becomes "".
        /// </summary>
        private static string HandleSpecialTarget(IndicatorPlot indicatorPlot, string target) {
            if (target == null) return "";
            if (target.ToLower() == "price") {
                // check for any prices that alter the range differently from standard OHLC.
                StringCollection specials = new StringCollection();
                specials.AddRange(new string[7] { "open", "close", "high", "low", "volume", "value", "trades" });

                object[] args = indicatorPlot.FormulaDataSet.Arguments;
                for (int i = 0, c = args.Length; i < c; ++i) {
                    if (args[i] is ExpressionArgument) {
                        string type = "";
                        string value = "";
                        ExpressionArgument.GetArgAsStrings(args[i], out type, out value);
                        value = value.ToLower();
                        // Example: an expression argument "Volume" is lowercased to "volume" and
                        // returns "volume" at once, ignoring any later arguments.
                        if (type == "expression" && specials.Contains(value)) {
                            if (value == "volume") return "volume";    //volume gets special treatments
                            if (value == "trades" || value == "value") return "newpane";

                            return target;
                        }
                    }
                }

            }
            return target;
        }



        /// <summary>
        /// Mirrors BuildIndicator's data set wiring but creates a single RibbonPane from the
        /// formula's ribbon states instead of per-output plots; no target pane or scale is chosen
        /// here.
        /// </summary>
        public static RibbonPane BuildRibbonPane(Formula formula, object[] args, Parser parser, Chart chart, IntervalDataSet intervalDataSet) {
            FormulaDataSet dataSet = new FormulaDataSet(formula, parser, args);
            if (intervalDataSet != null) {
                dataSet.IntervalDataSet = intervalDataSet;
            } else 
            { 
                dataSet.IntervalDataSet = (IntervalDataSet)chart.PrimaryDataSet;
            }
            
            IList ribbonStates = RibbonPane.GetRibbonStates(formula);
            RibbonPane plot = new RibbonPane(chart, dataSet, ribbonStates);
            plot.PreferredPeriod = GetPeriodAttribute(formula);
            plot.PreferredChartStyle = GetChartStyleAttribute(formula);
            // Defaults are applied last so saved registry values override what the constructor and
            // formula set.
            ApplyRibbonDefaultSettings(plot);

            return plot;
        }
    }
}
