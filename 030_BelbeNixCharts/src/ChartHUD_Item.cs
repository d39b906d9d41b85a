/*
 * Builds one entry of a chart heads-up display: a flow panel holding a markup label with a plot's
 * values at the mouse cursor, plus a small X button that removes the plot. A caller passes the
 * cursor to UpdateValue, which asks the plot for its values there. It turns them into text with
 * bold and font-color tags: a date and open/high/low/close line for the item named "primary", or
 * name:value pairs for other plots. Hovering highlights the item and shows the X button, and
 * showing the button raises ToHUD_ParentEvent with action "clearSelection" and the item's name.
 * Setting the font family or size rebuilds the panel font through setFont.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.Common;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    /// <summary>
    /// Carries a request from an item to its parent: an action string and the name of the item that
    /// raised it.
    /// </summary>
    public class ToHUD_ParentEventArgs : EventArgs
    {
        // Events
        public string action { get;  set; }
        public string senderName { get; set; }

        // Methods
        public ToHUD_ParentEventArgs()
        {
        }
    }

    public class ChartHUD_Item : FlowLayoutPanel
    {
        // Events
        public event EventHandler<ToHUD_ParentEventArgs> ToHUD_ParentEvent ;

        // Methods
        protected virtual void OnToHUD_Parent(ToHUD_ParentEventArgs e)
        {
            // Copying the delegate before the null test means a handler removed in between cannot
            // cause a call on null.
            EventHandler<ToHUD_ParentEventArgs> handler = this.ToHUD_ParentEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        // Fields
        private DateTime Date;
        /// <summary>
        /// The idle background is a translucent white with alpha 0x66 of 0xff; the hover background
        /// and the close-button hover color below are fully opaque.
        /// </summary>
        private Color defaultBgColor = Color.FromArgb(0x66, 0xff, 0xff, 0xff);
        private string div = " ";
        private string divValue = ":";
        /// <summary>
        /// Inserted verbatim as the color attribute of the font tags in the OHLC line; UpColor is
        /// used for zero or rising movement.
        /// </summary>
        public string DownColor = "red";
        /// <summary>
        /// Assigning either the family or the size rebuilds the control font at once via setFont.
        /// </summary>
        private System.Drawing.FontFamily fontFamily
        {
            get { 
                return _fontFamily;
            }
            set {
                _fontFamily = value;
                this.setFont();  
            }
        }

        private int FontSize
        {
            get {
                return _fontSize;
            }
            set {
                _fontSize = value;
                this.setFont();
            }
        }

        private System.Drawing.FontFamily _fontFamily = System.Drawing.SystemFonts.MessageBoxFont.FontFamily;
        private int _fontSize = 14;
        private Color highlightBgColor = Color.FromArgb(0xff, 0xeb, 0xeb, 0xeb);
        private Color highlightCloseBtn = Color.FromArgb(0xff, 0xE8, 0x11, 0x23);
        public BelbeNix.Charts.Widgets.Plot plot;
        public Pane pane;
        public string UpColor = "green";
        /// <summary>
        /// The cursor X recorded when the shown price values are not from the newest bar;
        /// int.MinValue means nothing is recorded because the newest data is shown.
        /// </summary>
        public int CursorPosX = int.MinValue;
        private HTML_Label ContentLbl;
        private System.Windows.Forms.Button closeBtn;

        /// <summary>
        /// Setting FontSize through the property builds the panel font before any child exists; the
        /// label then inherits it as an ambient font, while the button gets its own 7-point bold
        /// font.
        /// </summary>
        public ChartHUD_Item(Pane pane, BelbeNix.Charts.Widgets.Plot plot, string name, int FontSize = 14)
        {
            this.TabStop = false;
            this.FontSize = FontSize;
            this.pane = pane;
            this.plot = plot;
            this.Name = name;
            this.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            // Grow-and-shrink autosize lets the panel follow the label width that HTML_Label sets
            // while painting.
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MouseHover += new System.EventHandler(this.item_MouseHover);
            this.MouseLeave += new System.EventHandler(this.item_MouseOut);
            this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.BackColor = this.defaultBgColor;
            ContentLbl = new HTML_Label();
            this.ContentLbl.Padding = new System.Windows.Forms.Padding(0);
            this.ContentLbl.Margin = new System.Windows.Forms.Padding(0, 3, 4, 0);
            this.ContentLbl.DoubleClick += new System.EventHandler(this.ContentLbl_DoubleClick);
            this.ContentLbl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ContentLbl_MouseClick);
            // The label forwards hover and leave to the panel's own handlers, so the highlight
            // stays while the mouse is over the text.
            this.ContentLbl.MouseHover += new System.EventHandler(this.item_MouseHover);
            this.ContentLbl.MouseLeave += new System.EventHandler(this.item_MouseOut);
            this.Controls.Add(ContentLbl);

            // This local shadows the field until it is stored below; the hover handlers use the
            // field.
            System.Windows.Forms.Button closeBtn = new System.Windows.Forms.Button();
            closeBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            closeBtn.Text = "X";
            closeBtn.Name = "closeBtn";
            closeBtn.Font = new Font(closeBtn.Font.FontFamily, 7, FontStyle.Bold);
            closeBtn.BackColor = Color.Transparent;
            closeBtn.FlatAppearance.BorderColor = highlightBgColor;
            closeBtn.AutoSize = true;
            closeBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            closeBtn.Padding = new System.Windows.Forms.Padding(0);
            closeBtn.Margin = new System.Windows.Forms.Padding(0);
            closeBtn.MouseHover += new System.EventHandler(this.closeBtn_MouseHover);
            closeBtn.MouseLeave += new System.EventHandler(this.closeBtn_MouseLeave);
            closeBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.closeBtn_MouseClick);
            // Leaving the button also runs the item's leave check, so leaving the item through the
            // button clears the highlight.
            closeBtn.MouseLeave += new System.EventHandler(this.item_MouseOut);
            this.closeBtn = closeBtn;
            closeBtn.TabStop = false;
            this.Controls.Add(closeBtn);
        }

        private void ContentLbl_MouseClick(object sender, MouseEventArgs e)
        {
            Common.Utils.debug("ContentLbl_MouseClick");
            this.pane.ChartControl.selectWidget(this.plot);
        }

        private void closeBtn_MouseClick(object sender, MouseEventArgs e)
        {
            Common.Utils.debug("closeBtn_Clicked");

            // There are three cases. A plot whose short name is volume, in any letter case, is
            // hidden through the chart's volume flag. A plot in any pane other than the price pane
            // removes that whole pane. A plot on the price pane is added to the selection and
            // deleted through the control's normal delete path.
            if (plot.ShortName.ToLower() == "volume")
            {
                pane.Chart.VolumeVisible = false;    
                return;
            }
                
            if (!ReferenceEquals(pane, this.pane.Chart.PricePane))
            {
                this.pane.Chart.Panes.Remove(this.pane);
                return;
            }
            this.pane.Chart.ChartControl.SelectedWidgets.Add(this.plot);
            this.pane.Chart.ChartControl.DeleteSelection();
                
        }

        private void closeBtn_MouseLeave(object sender, System.EventArgs e)
        {
            this.closeBtn.BackColor = System.Drawing.Color.Transparent;
            this.closeBtn.FlatAppearance.BorderColor = this.highlightBgColor;
            this.closeBtn.ForeColor = System.Drawing.Color.Black;
        }

        private void closeBtn_MouseHover(object sender, System.EventArgs e)
        {
            // The border matches the fill, so the flat button shows no separate outline while
            // hovered.
            this.closeBtn.BackColor = this.highlightCloseBtn;
            this.closeBtn.FlatAppearance.BorderColor = this.closeBtn.BackColor;
            this.closeBtn.ForeColor = System.Drawing.Color.White;
        }

        private void ContentLbl_DoubleClick(object sender, System.EventArgs e)
        {
            Common.Utils.debug("LableDoubleClick");
            this.pane.ChartControl.openWidgetProperties(this.plot);
        }

        private void item_MouseHover(object sender, System.EventArgs e)
        {
            Point cp = this.PointToClient(System.Windows.Forms.Cursor.Position);
            if (cp.X < this.Width || cp.Y < this.Height || cp.X > 2 || cp.Y > 2)
            {
                this.BackColor = this.highlightBgColor;

                // The price plot never shows the close button, so it cannot be removed from its
                // entry.
                if (!(this.plot is BelbeNix.Charts.Widgets.PricePlot))
                {
                    setVisible("closeBtn", true);
                }
            }
        }

        private void item_MouseOut(object sender, System.EventArgs e)
        {
            Point cp = this.PointToClient(System.Windows.Forms.Cursor.Position);

            // The panel's MouseLeave also fires when the mouse moves onto the child label or
            // button. In that case the cursor is still inside, so the highlight is cleared only
            // when the cursor is outside the item or within 2 pixels of its top or left edge.
            if (cp.X > this.Width || cp.Y > this.Height || cp.X <= 2 || cp.Y <= 2)
            {
                this.closeSelection();
            }
        }


        public void closeSelection()
        {
            this.BackColor = this.defaultBgColor;
            setVisible("closeBtn", false);
        }

        private string generateName(BelbeNix.Charts.Widgets.Plot p)
        {
            // Styled plots use their short name as is. Any other plot is cast to IndicatorPlot and
            // shortened to a six-letter acronym, with its abbreviated argument string appended
            // when its formula has a parser.
            if (p is BelbeNix.Charts.Widgets.StyledPlot)
            {
                return p.ShortName;
            }
            if (((BelbeNix.Charts.Widgets.IndicatorPlot)p).FormulaDataSet.Parser != null)
            {
                return (StringTools.MakeAcronym(p.ShortName, 6) + Common.Utils.abbrevIndecatorParams(((BelbeNix.Charts.Widgets.IndicatorPlot)p).FormulaDataSet.ArgumentString));
            }
            return StringTools.MakeAcronym(p.ShortName, 6);
        }

        private bool isVisible(string name)
        {
            // Controls are looked up by Name, and a missing control reads as hidden.
            System.Windows.Forms.Control c = this.Controls[name];
            if (c != null)
            {
                return c.Visible;
            }
            return false;
        }

        private void setVisible(string name, bool visible)
        {
            System.Windows.Forms.Control c = this.Controls[name];
            // Acts only on a real change, so repeated calls neither resize the button nor raise
            // the event again.
            if (c != null && c.Visible != visible)
            {
                c.Visible = visible;
                // The first time the button appears, autosize is switched off and the button is
                // sized to the measured X width plus 5 pixels and the item's full height. Because
                // AutoSize stays off, this runs only once.
                if (c.Visible && this.closeBtn.AutoSize && name == "closeBtn")
                {
                    this.closeBtn.AutoSize = false;
                    System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText("X", this.closeBtn.Font);
                    this.closeBtn.Width = size.Width+5;
                    if (this.closeBtn.Height != this.Height)
                    {
                        this.closeBtn.Height = this.Height;
                    }
                }
                // Showing any control asks the parent to clear its selection, with this item named
                // as sender.
                if (visible == true)
                {
                    ToHUD_ParentEventArgs e = new ToHUD_ParentEventArgs();
                    e.action = "clearSelection";
                    e.senderName = Name;
                    OnToHUD_Parent(e);
                }
            }
        }

        private void ChartHUD_Item_ControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            pane = null;
        }
       
        public void setFont()
        {
            // Size is in pixels scaled by Common.Utils.dpiScale: size 14 with a scale of 1.5 gives
            // a 21-pixel font.
            this.Font = new Font(_fontFamily, _fontSize * Common.Utils.dpiScale, FontStyle.Regular, GraphicsUnit.Pixel);
        }

        public void UpdateValue(Point cursor)
        {
            // Any cursor update drops the hover state first.
            if (isVisible("closeBtn"))
            {
                closeSelection();
            }
            // Only chart panes are rendered; the price plot takes its own path, which also tracks
            // the cursor position.
            if (pane is ChartPane)
            {
                if (plot is BelbeNix.Charts.Widgets.PricePlot)
                {
                    updateValuePricePlot((BelbeNix.Charts.Widgets.PricePlot)plot, cursor);
                    return;
                }

                System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> list = plot.getValuesOnThisCursor(cursor);

                // An empty list means the cursor is outside the plot's data, and the previous text
                // stays.
                if (list.Count == 0) { 
                    return;
                }

                // An item created with an empty name is named from its plot once values first
                // arrive.
                if (list[0].Count > 0 && this.Name.Length == 0)
                {
                    this.Name = generateName(this.plot);
                }

                renderContents(list);
            }
        }
        
        private void updateValuePricePlot(BelbeNix.Charts.Widgets.PricePlot plot, Point cursor)
        {
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> list = plot.getValuesOnThisCursor(cursor);
            if (list.Count <= 0) //if out of data range, cannot retrieve value
            { 
                return;
            }
            System.Collections.Generic.Dictionary<string, object> dict = list[0];
            // A "latest" key marks values taken from the newest bar.
            if (dict.ContainsKey("latest"))
            {
                //the data is up-to-date , no need to save cursor position
                CursorPosX = int.MinValue;
            }
            else if (dict.Count > 0)
            {
                CursorPosX = cursor.X; //record the current cursor position
            }
            
            renderContents(list);
        }
        
        private void renderContents(System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> list)
        {
            // Any exception in this block, such as a missing key or a failed cast, ends rendering
            // and leaves the label's previous text.
            try
            {
                // Only the first entry decides whether there is anything to show; each further
                // entry is one more line of the same plot.
                Dictionary<string, object> dict = list[0];
                if (dict.Count > 0)
                {
                    if (this.Name == "primary")
                    {
                        renderContents_Primary(dict);
                    }
                    else
                    {
                        string format = "";
                        string value = "";
                        // Spaces are removed from the item name. An indicator plot uses its short
                        // name with parameters instead, and a volume name gets no prefix.
                        string paneName = this.Name.Replace(" ", "");

                        if(this.plot is IndicatorPlot) paneName = ((IndicatorPlot)this.plot).shortNameWithParam;

                        if (paneName == "volume") paneName = "";

                        string hex = "";
                        // For pane name P and lines a = 1.5 and b = 2.0, the text becomes "P:
                        // a:1.5 b:2.0", with each value wrapped in a font tag of its color. A
                        // single line shows "P:1.5", or its own line name when P is empty. Lines
                        // whose value is null are skipped.
                        foreach (Dictionary<string, object> plotLine in list)
                        {
                            dict = plotLine;
                            if (plotLine["value"] != null)
                            {
                                if (this.Name == "volume")
                                {
                                    // Volume uses N0, whole numbers with group separators; 1234567
                                    // shows as 1,234,567 under an English culture.
                                    format = ("N0");
                                }
                                else
                                {
                                    //decimals are excessive for indicators, this will simply reflect the decimal places of the prices
                                    format = Common.Utils.getNumberFormat(Common.Utils.getDecimal(plotLine["value"]), 3);
                                }
                                Color colr = this.plot.Color;
                                // A per-line color entry overrides the plot color. For a styled
                                // plot on interval data, a colored style's per-bar color overrides
                                // both unless it comes back empty.
                                if (plotLine.ContainsKey("color"))
                                {
                                    colr = (Color)plotLine["color"];
                                }
                                hex = Common.Utils.getHexColor(colr);
                                if (this.plot.DataSet is IntervalDataSet && this.plot is StyledPlot)
                                {
                                    // dict["index"] must be a boxed int holding the bar index of
                                    // these values.
                                    string hex2 = getHexDataForStyledPlot(this.plot, (int)dict["index"]);
                                    if (hex2.Length > 0)
                                    {
                                        hex = hex2;
                                    }
                                }
                                if (value.Length == 0)
                                {
                                    if (list.Count > 1)
                                    {
                                        paneName = paneName + ": " + dict["name"].ToString();
                                    }
                                    else
                                    {
                                        if (paneName.Length == 0)
                                        {
                                            paneName = dict["name"].ToString();
                                        }
                                    }
                                }
                                else 
                                {
                                    paneName = dict["name"].ToString();
                                    value += " ";
                                }
                                value = value + paneName + this.divValue + applyColorToText(getDecimalWithFormat(dict["value"], format), hex);
                            }
                        }
                        ContentLbl.updateText(value);
                    }
                }
            }
            catch(Exception eX)
            {
                eX.ToString();
            }
        }

        protected string getHexDataForStyledPlot(BelbeNix.Charts.Widgets.Plot plot, int index)
        {
            string hex = "";
            // Bar 0 has no previous bar to compare with, so an empty string is returned and the
            // caller keeps its color.
            if (index == 0)
            {
                return hex;
            }

            IntervalDataSet ds = (IntervalDataSet)plot.DataSet;

            StyledPlot sp = (StyledPlot)plot;

            if (sp.Style is ColoredStyle)
            {
                BelbeNix.Charts.Widgets.ColoredStyle style = (BelbeNix.Charts.Widgets.ColoredStyle)sp.Style;
                // With a period other than NONE, the style colors each bar from the current and
                // previous data rows.
                if (style.Period != ColoredStylePeriods.NONE)
                {
                    BelbeNix.Charts.Data.DataRow curr = (BelbeNix.Charts.Data.DataRow)ds.Data[index];
                    BelbeNix.Charts.Data.DataRow prev = (BelbeNix.Charts.Data.DataRow)ds.Data[index - 1];
                    hex = Common.Utils.getHexColor(style.GetColor(index, curr, prev, plot.DataSet));
                }
            }

            return hex;
        }

        private string getHexColorByTitleInfo(TitleInfoPointCollection titleInfoCollection, string name)
        {
            string hex = "";
            foreach (TitleInfoPoint tip in titleInfoCollection)
            {
                if (tip.Name == name)
                {
                    hex = Common.Utils.getHexColor(tip.Color);
                    break;
                }
            }
            return hex;
        }

        private void renderContents_Primary(Dictionary<string, object> dict)
        {
            // movement picks one color for all four prices: below zero uses DownColor, and zero or
            // above uses UpColor.
            double movement = (double)dict["movement"];
            // Decimals come from the close price, so open, high, low and close share one format.
            string format = Common.Utils.getNumberFormat(Common.Utils.getDecimal((double)dict["close"]), 3);
            string color = this.UpColor;
            if (movement < 0)
            {
                color = this.DownColor;
            }

            string value = "";
            this.Date = (DateTime)dict["date"];
            // The date is shown in bold as day, abbreviated month and year, followed by
            // space-separated O, H, L and C pairs.
            value = value + "<b>" + Date.ToString("dd-MMM-yyyy") + "</b>";
            value = value + this.div + "O" + this.divValue + applyColorToText(getDecimalWithFormat(dict["open"], format), color);
            value = value + this.div + "H" + this.divValue + applyColorToText(getDecimalWithFormat(dict["high"], format), color);
            value = value + this.div + "L" + this.divValue + applyColorToText(getDecimalWithFormat(dict["low"], format), color);
            value = value + this.div + "C" + this.divValue + applyColorToText(getDecimalWithFormat(dict["close"], format), color);

            ContentLbl.updateText(value);
        }

        private string applyColorToText(string text, string color)
        {
            // An empty color leaves the text untagged, so it draws in the label's ForeColor.
            if (color.Length == 0) return text;
            return "<font color=\"" + color + "\">" + text + "</font>";
        }
        private string getDecimalWithFormat(object obj, string format)
        {
            // The value must be a boxed double; unboxing a boxed int or any other type here
            // throws.
            double d = (double)obj;
            return d.ToString(format);
        }
    }
}
