/*
 * Draws a one-line title strip across the top of a chart pane. The strip lists each plot's symbol
 * or short name with its current values, and can add an end-of-data timestamp and, on the price
 * pane, a leading plus sign. Paint resets the shared drawing cursor (x, y) and the hit list, then
 * DrawPlus, DrawInfo and DrawString each draw at the cursor and advance x, so they only work
 * inside one Paint call and in that order. DrawInfo records the horizontal span each plot used,
 * which HitTest and HitTestPlus later search to map a mouse position to a plot or to the area left
 * of it. Display setters repaint the whole chart control, and layout settings are serialized with
 * a version number.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.Common;
using BelbeNix.Data;
using BelbeNix.Utils;
using System.Linq;
using System.Collections.Generic;

namespace BelbeNix.Charts {
	[Serializable]
	public class PaneTitleBar : IDeserializationCallback, ISerializable {
		#region state
		/// <summary>
		/// x and y form the drawing cursor shared by the draw helpers during Paint; they are not
		/// serialized because Paint recomputes them every time.
		/// </summary>
		[NonSerialized]
		public float y;
		[NonSerialized]
		public float x;
		ChartPane _pane;
		bool _showTimeStamp;
		bool _showOHLC;
		bool _visible = true;

		#endregion state

		#region constructors
		public PaneTitleBar(ChartPane pane) {
			_pane = pane;
			_hitItems = new ArrayList();

			// The bar height comes from the bar font: measuring "Qy" covers a capital's ascent and
			// a descender, plus two pixels of padding.
			_height = TextRenderer.MeasureText("Qy", _font.CreateFont()).Height + 2;
       }
		#endregion constructors


		#region serialization
		public void OnDeserialization(Object sender) {
			_hitItems = new ArrayList();
			// The hit list and the measured height are non-serialized or font-dependent, so they
			// are rebuilt here after the object graph is restored.
			_height = TextRenderer.MeasureText("Qy", _font.CreateFont()).Height + 2;
			// For data saved below version 2 the timestamp flag is derived instead: on only when
			// this pane is the chart's price pane. This needs _pane and its Chart to be restored
			// already.
			if (_loadVersion < 2) {
				_showTimeStamp = (_pane == _pane.Chart.PricePane);
			}
		}

		// Deserialization constructor.
		protected PaneTitleBar(SerializationInfo info, StreamingContext context) {
			// The version is read before the fields are restored so that OnDeserialization can
			// branch on it.
			_loadVersion = Serialization.GetVersion(info, typeof(PaneTitleBar));
			Serialization.DeSerialize(this, info, context, typeof(PaneTitleBar));
		}

		bool _showValues = true;
		bool _usePlotColor = true;
		bool _abbrevIndNames = true;
		bool _showPlotAbbrevs = true;
		bool _showIndicatorParams = true;
		int _height = 17;
		BelbeNix.Utils.FontInfo _font = new BelbeNix.Utils.FontInfo("Microsoft Sans Serif", 8.25f, FontStyle.Bold);


		[NonSerialized]
		int _loadVersion;

		// The [,SerializationFormatter=true] is not necessary for FullTrust environments. It is needed 
		// so when trust is lower there is enough permission set to deserialize.
		// This is needed to make the lower trust work.
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			// Always writes version 2; OnDeserialization treats any lower version as the older
			// layout.
			Serialization.SetVersion(info, 2, typeof(PaneTitleBar));
			Serialization.Serialize(this, info, context, typeof(PaneTitleBar));
		}
		#endregion serialization


		#region properties
		public ChartPane Pane {
			get { return _pane; }
			set { _pane = value; }
		}

		public bool ShowValues {
			get { return _showValues; }
			set { _showValues = value; Invalidate(); }
		}

		public bool ShowTimeStamp {
			get { return _showTimeStamp; }
			set { _showTimeStamp = value; Invalidate(); }
		}

		public bool UsePlotColor {
			get { return _usePlotColor; }
			set { _usePlotColor = value; Invalidate(); }
		}

		public bool AbbrevIndNames {
			get { return _abbrevIndNames; }
			set { _abbrevIndNames = value; Invalidate(); }
		}

		public bool ShowPlotAbbrevs {
			get { return _showPlotAbbrevs; }
			set { _showPlotAbbrevs = value; Invalidate(); }
		}

		public bool ShowIndicatorParams {
			get { return _showIndicatorParams; }
			set { _showIndicatorParams = value; Invalidate(); }
		}

		public bool ShowOHLC {
			get { return _showOHLC; }
			set { _showOHLC = value; Invalidate(); }
		}

		public int Height {
			get { return _height; }
			set { _height = value; Invalidate(); }
		}

		public bool Visible {
			get { return _visible; }
			set { _visible = value; Invalidate(); }
		}

		/// <summary>
		/// Retrieves the visible height of this pane title bar.
		/// </summary>
		public int VisibleHeight {
			// Lets pane layout reserve no space for a hidden bar.
			get {
				if (!Visible)
					return 0;
				return Height;
			}
		}
		#endregion properties

		#region rendering
		/// <summary>
		/// Every display setter calls this; it does nothing while the pane is not attached to a
		/// chart control.
		/// </summary>
		public void Invalidate() {
			if (_pane != null && _pane.ChartControl != null)
				_pane.ChartControl.InvalidateAll();
		}

		public void Paint(DrawInfo di) {
			// Cleared before the visibility check so a hidden bar leaves no stale regions for
			// HitTest to match.
			_hitItems.Clear();
			if (!_visible)
				return;

			Graphics g = di.Graphics;

			g.SetClip(_pane.PaneArea);

			Color contrast = di.ContrastColor(Pane.BackColor);
			// _winFont is shared with DrawString only for this call; it is disposed in the finally
			// block and reset to null afterwards.
			Font font = _winFont = di.CreateFont(_font);
			try {
				x = 0;
				// All text of the bar is drawn on this row, one pixel below the pane top.
				y = _pane.Top + 1;
				using (Pen pen = di.CreateContrastPen(Pane.BackColor)) {
					// Separator line at the bar's bottom edge; value underlines are later drawn on
					// the same row.
					int yHorzPos = _pane.Top + Height;
					g.DrawLine(pen, 0, yHorzPos, _pane.Width, yHorzPos);
                }

				if (_pane != null) {
					string symbol = null;
					foreach (Plot p in _pane.Widgets.Plots) {
						if (p.DataSet.Symbol != symbol && symbol == null) {
							symbol = p.DataSet.Symbol;
						}
					}
					bool drawIt = true;
					
                        DrawPlus(di); //Show Plus for BB
					foreach (Plot p in _pane.Widgets.Plots) {
                        // In percent mode only StyledPlot instances get their info drawn.
                        if (_pane.Chart.isPercentMode) {
                            drawIt = false;
                            if (p is StyledPlot) drawIt = true;

                        }
                        
                        if (drawIt) DrawInfo(di, p, true);
				    }
                }
				// If nothing advanced the cursor, the pane's ToString text is drawn so the bar is
				// not empty.
				if (x == 0) {
					DrawString(di, this._pane.ToString (), contrast, false);
				}
				if (ShowTimeStamp)
					PaintTimeStamp(di);
			} finally {
				if (font != null)
					font.Dispose();
			}

			_winFont = null;
		}

		void PaintTimeStamp(DrawInfo di) {
			Graphics g = di.Graphics;
			if (this.Pane == null || this.Pane.Chart == null ||
				this.Pane.Chart.PrimaryPricePlot == null)
				return;
			IntervalDataSet ids = this.Pane.Chart.PrimaryPricePlot.DataSet as IntervalDataSet;
			if (ids == null)
				return;
			if (ids.Count > 0) {
				// Short date pattern, with the short time appended only when the end time is not
				// exactly midnight, e.g. 14:30 shows date and time while 00:00:00 shows the date
				// only.
				System.DateTime dt = ids.EndTime;
				string s = dt.ToString("d");
				if (dt.TimeOfDay.TotalSeconds > 0)
					s += " " + dt.ToString("t");
				// The stamp is right-aligned to a point one default value-axis-margin width in
				// from the pane's right edge.
				int txtAtRight = ValueAxisMargin.DefaultWidth;
				int x = Pane.PaneArea.Right - txtAtRight;
				using (Font f = new Font(_font.FontFamily, _font.Size)) {
					using (Brush brushBk = di.CreateBrush(this.Pane.BackColor)) {
						using (Brush brushFt = di.CreateContrastBrush(this.Pane.BackColor)) {
							using (StringFormat sf = new StringFormat()) {
								SizeF sz = g.MeasureString(s, f);
								sf.Alignment = StringAlignment.Far;
								// The background fill spans the text, 3 extra pixels and the
								// margin to its right so the stamp stays readable over plots; it
								// uses the field y, since the local x shadows only the field x.
								g.FillRectangle(brushBk, x - sz.Width - 3, y, sz.Width + 3 + txtAtRight, sz.Height);
								g.DrawString(s, f, brushFt, x, y, sf);
							}
						}
					}
                }
            }
        }

		/// <summary>
		/// Draws one plot's label and then its values at the cursor, and records the span it
		/// covered for hit testing.
		/// </summary>
		void DrawInfo(DrawInfo di, Plot p, bool showSymbol)
        {
			int start = (int)x;
			float plotNameStartingPoint = 0;
			Graphics g = di.Graphics;
			if (p.TitleInfo == null)
				return;
			TitleInfoPointCollection ti = null;
			Color contrast = di.ContrastColor(this.Pane.BackColor);
			Color ti2 = contrast;
			// When values are shown, the plot's title info is used and names are drawn in black
			// instead of the contrast color.
			if(_showValues) {
				ti = p.TitleInfo;
				ti2 = Color.Black;
			}

			// Non-price plots are labeled by their short name.
			if (!(p is PricePlot)) {
				string n = p.ShortName;
				showSymbol = false;
				plotNameStartingPoint = x;

				// With abbreviation on, indicator names use the parameter-bearing short name when
				// parameters are shown, otherwise StringTools.MakeAcronym with a limit of 6.
				if (_abbrevIndNames && p is IndicatorPlot) {
                    if (_showIndicatorParams)
                    {
                        n = ((IndicatorPlot)p).shortNameWithParam;

                    }
                    else
                    {
                        n = StringTools.MakeAcronym(n, 6);
                    }
                }
				if (showSymbol) {
					DrawString(di, p.DataSet.Symbol, ti2, false);
					x += 5;
					DrawString (di, PeriodInfo.ToString(ChartsUtils.GetAdjustedPeriod (p.DataSet),"s"), ti2, false);
					x += 5;
				}
                //For spread indicator name show only right number.
                if (n == "Spread")
                {
                    n = p.Name;
                    string[] splittedParam = n.Split(' ');
                    // Keeps the first and third space-separated parts, e.g. "Spread A B" becomes
                    // "Spread B"; names with any other part count stay whole.
                    if (splittedParam.Length == 3)
                    {
                        n = splittedParam[0] + " " + splittedParam[2];
                    }
                }
                DrawString(di, n, ti2, false);
				x += 5;

			} else {
				string symbol = p.DataSet.Symbol;
				// An asterisk is appended when the security's type has a SymbolRef property and
				// the data source name, lowercased, lacks a particular substring.
				PropertyInfo property = p.DataSet.Security.GetType().GetProperty("SymbolRef");
				if (Preferences.DataSource.ToString().ToLower().IndexOf("metastock") == -1 && property != null)
				{
					symbol += ("*");
				}
				// The period is appended except for a secondary price plot on the price pane in
				// percent mode.
				if (p == _pane.Chart.PrimaryPricePlot || _pane.Chart.isPercentMode == false || this.Pane != _pane.Chart.PricePane)
				{
					string period = PeriodInfo.ToString(ChartsUtils.GetPeriod(p.DataSet), "U");
					symbol += (" " + period + " ");
				}
				plotNameStartingPoint = x;
				DrawString(di, symbol, Color.Black, false);
				x += 5;
			}
			if (ti != null && ti.Count > 0) {
				if (this._showPlotAbbrevs) {
					ti = AbbreviatePlotNames(ti);
				}
				int curInfo = 0;
				foreach (TitleInfoPoint tip in ti) {
					// OHLC mode draws every entry; the name prefix appears only with more than one
					// entry and abbreviations on, e.g. "O=12.5".
					if (_showOHLC) {
										Color c = _usePlotColor ? tip.Color : contrast;
										string cName = tip.Abbreviation == null ? tip.Name : tip.Abbreviation;
										string equal = tip.ShowEqual ? "=" : " ";
						string t = (ti.Count > 1 && _showPlotAbbrevs ? cName + equal : "") + tip.Text;
						DrawString(di, t, c, false);
						curInfo++;
						x += 5;
					} else {
						Color c = _usePlotColor ? tip.Color : contrast;
						// Compact mode draws the value in gray with a plot-colored underline from
						// the label start to the text end.
						c = Color.Gray;
						var cName = tip.Abbreviation == null ? tip.Name : tip.Abbreviation;
						var showEqual = tip.ShowEqual;
						string txtValue = tip.Text;
                        decimal txtValueToDecimal = BelbeNix.Common.Utils.getDecimal(tip.Text);
                        // Values above 999 are reformatted with one decimal and group separators,
                        // e.g. 1234.56 becomes "1,234.6" under an en-US culture.
                        if (txtValueToDecimal > 999) txtValue = txtValueToDecimal.ToString("N1");
						string s = (txtValue ?? "");
						DrawString(di, s, c, false);
						drawBottomLine(di, tip.Color, plotNameStartingPoint, x + 2, _pane.Top + Height);
						// Non-price plots and secondary price plots on the price pane in percent
						// mode stop after their first entry.
						if (!(p is PricePlot) || (p != _pane.Chart.PrimaryPricePlot && _pane == _pane.Chart.PricePane && _pane.Chart.isPercentMode)) break;
                        x += 5;
                        //for print "ch %"
                        s = "(";
                        // The primary price plot then gets a parenthesized summary from the
                        // entries named "Ch" and "%", e.g. "(1.2 0.5)"; it is drawn only when a
                        // "%" entry exists, in that entry's color and a regular-weight font.
                        TitleInfoPoint chChangeNum = findTitleInfoPointByName(ti, "Ch");
                        if (chChangeNum != null) {
                            s = s + chChangeNum.Text + " ";
                        }
                        TitleInfoPoint percentChangeNum = findTitleInfoPointByName(ti, "%");
                        if (percentChangeNum != null) {
                            s = s + percentChangeNum.Text;
                        }
                        s = s + ")";
                        if (percentChangeNum == null) break;
                            DrawString(di, s, percentChangeNum.Color, true);

                        break;
					}

				}
			}
			// Only a plot that advanced the cursor gets a hit region, from its start to the
			// truncated cursor.
			if ((x) != start) {
				_hitItems.Add(new TitleHitInfo(start, (int)x, p));
			}
			// A 10-pixel gap separates consecutive plots.
			x += 10;
		}

        /// <summary>
        /// Case-insensitive lookup returning the first matching entry, or null.
        /// </summary>
        private TitleInfoPoint findTitleInfoPointByName(TitleInfoPointCollection infoCol, string name)
        {
            foreach (TitleInfoPoint tip in infoCol)
            {
                if (tip.Name.ToLower() == name.ToLower())
                {
                    return tip;
                }
            }
            return null;
        }

        /// <summary>
        /// Draws a 3-pixel-wide line in the given color at the given row.
        /// </summary>
        private void drawBottomLine(DrawInfo di, Color c, float startingPoint, float endPoint, float yPos)
        {
            Graphics g = di.Graphics;
            using (Pen p = di.CreatePen(c))
            {
                p.Width = 3;
                int y = (int)yPos;
                g.DrawLine(p, new Point((int)startingPoint, y), new Point((int)endPoint, y));
            }
        }

        /// <summary>
        /// Big plus for BB+ mode
        /// </summary>
        /// <param name="di"></param>
        private void DrawPlus(DrawInfo di)
        {
            // The plus is drawn only on the chart's price pane.
            if (_pane != _pane.Chart.PricePane) return;
            Graphics g = di.Graphics;
            Color c = Color.Green;

            using (Font font = new Font(_font.FontFamily, 17))
            using (Brush brush = di.CreateBrush(c))
            {
                SizeF sz = g.MeasureString("+", font);
                txtHeight = sz.Height;
                // Centres the glyph vertically within the bar height, offset from the cursor row.
                int y = Height / 2 - (int)(txtHeight / 2);
                g.DrawString("+", font, brush, x, this.y + y);
                x += sz.Width - 1; // adjust for leading space
            }

            return;
        }

        /// <summary>
        /// Draws at the cursor, then advances x by the measured width minus one pixel; a color
        /// equal to the pane background is swapped for its contrast color.
        /// </summary>
        void DrawString(DrawInfo di, string s, Color c, bool fontNormal) {
			Graphics g = di.Graphics;

			// make sure text is visible on background
			if (c == this.Pane.BackColor)
				c = di.ContrastColor(this.Pane.BackColor);

			using (Brush brush = di.CreateBrush(c)) {
				Font f = _winFont;
				// A font built from only family and size gives a regular style instead of the bar
				// font's bold; it is disposed right after drawing, while the width is still
				// measured with the bar font.
				if (fontNormal) f = new Font(_font.FontFamily, _font.Size);
				g.DrawString(s, f, brush, x, y) ;
				if (fontNormal) f.Dispose();
				SizeF sz = g.MeasureString(s, _winFont);
				x += sz.Width -1 ;
				txtHeight = sz.Height;
			}
		}


		/// <summary>
		/// Starts each name at its first character and lengthens colliding abbreviations by one
		/// character per pass until they are unique or complete. E.g. "Open", "Oi", "High" give O,
		/// O, H, then Op, Oi, H. The names are written back into the same collection, which is
		/// returned.
		/// </summary>
		TitleInfoPointCollection AbbreviatePlotNames(TitleInfoPointCollection infoCol) {
			int planeCount = infoCol.Count;
			string[] originalNames = new string[planeCount];
			string[] shortNames = new string[planeCount];
			string[] newShortNames = new string[planeCount] ;

			//  shorten the names by first character
			for (int i = 0; i < planeCount; i++) {
				string n = infoCol[i].Name ;
				originalNames[i] = n;
				shortNames[i] = (n == null || n.Length == 0) ? "" : n.Substring(0, 1);
				newShortNames[i] = shortNames[i];
			}
			// now increase the length while there are still similar names
			bool done = false;
			while (!done) {
				done = true;
				for (int i = 0; i < planeCount; i++) {
					for (int j = 0; j < planeCount; j++) {
						if (i != j
							&& shortNames[i] == shortNames[j] // dup
							&& originalNames[i] != originalNames[j] // different dup
							&& shortNames[i] != originalNames[i]) // not totally abbreviated
						{
							done = false;
							newShortNames[i] = originalNames[i].Substring(0, shortNames[i].Length + 1);
						}
					}
				}
				// Updates are applied only after a full pass, so every comparison in a pass sees
				// the same snapshot.
				for (int i = 0; i < planeCount; i++) {
					shortNames[i] = newShortNames[i];
				}
			}

			// write back the result
			for (int i = 0; i < planeCount; i++) {
				infoCol[i].Name = shortNames[i];
			}
			return infoCol;
		}
		#endregion rendering

		#region hit testing
		/// <summary>
		/// True when the point lies within the bar's rows and to the left of the first recorded hit
		/// region, where the plus is drawn.
		/// </summary>
		public bool HitTestPlus(Point testPoint)
        {
            if (_visible == false || testPoint.Y < this.Pane.Top || testPoint.Y > (this.Pane.Top + _height)) return false;
            if (_hitItems.Count > 0)
            {
                if (((TitleHitInfo)_hitItems[0]).Left > testPoint.X)
                {
                    return true;
                }

            }
            return false;

        }
        /// <summary>
        /// Returns the plot whose span from the last Paint contains the point's X coordinate, or
        /// null outside the bar or any span.
        /// </summary>
        public Widget HitTest(Point testPoint) {
			if (_visible == false || testPoint.Y < this.Pane.Top || testPoint.Y > (this.Pane.Top + _height)) return null ;
			foreach(TitleHitInfo ti in _hitItems) {
				if (ti.Contains(testPoint.X))
					return ti.Widget;
			}
			return null;
		}

		#endregion hit testing

		#region Not Serialized

		[NonSerialized]
		IList _hitItems;
		[NonSerialized]
		Font _winFont;
		/// <summary>
		/// Height of the most recently measured text, set by DrawString and DrawPlus.
		/// </summary>
		float txtHeight;
		#endregion Not Serialized
	}
}
