/*
 * Paints a chart pane's value-axis margin: a boundary line, tick marks, value labels, optional
 * horizontal grid lines, and coloured value tags. Paint chooses between a linear scale, where a
 * 1/2/5 search over powers of ten picks the label step, and PaintLog, which recursively splits an
 * interval from zero to a power of ten. The painter finds its side by checking whether it is the
 * pane's LeftAxisPainter, and it uses the chart-level margin for that side for geometry and
 * visibility. Setters that change appearance call Invalidate, which repaints the whole pane, and
 * serialization goes through the shared Serialization helper.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using BelbeNix.Common;
using BelbeNix.Utils;

// This file describes the graphical part of a margin.

namespace BelbeNix.Charts
{
	[Serializable]
	public class ValueAxisPainter : ISerializable
	{
		private ChartPane		 _pane;
		private ValueAxis        _valueAxis;

		/// <summary>
		/// Stored as a PenInfo description and turned into a real Pen by DrawInfo.CreatePen at each
		/// paint.
		/// </summary>
		private PenInfo _gridPen;
		private bool	_showGridLines;
		private bool	_showTags;
		private bool	_showPriceTags		= true;
		private bool	_showOtherTags		= true;


		// Constructor
		// -----------

		public ValueAxisPainter( ChartPane pane, ValueAxis valueAxis )
		{
			_pane = pane;
			_valueAxis = valueAxis;
			_showGridLines = false;
			_showTags = true;
			_showPriceTags = true;
			_showOtherTags = true;
			// The default grid line is light gray and dashed, with 3 units drawn and 3 skipped.
			_gridPen = new PenInfo(Color.LightGray);
			_gridPen.DashPattern = new float[] {3, 3};
		}




		// Deserialization
		// ---------------

		protected ValueAxisPainter(SerializationInfo info, StreamingContext context)
		{
			// Field initializers still run before this body, so _showPriceTags and _showOtherTags
			// start true before the helper fills in the stored fields.
			Serialization.DeSerialize(this, info, context, typeof(ValueAxisPainter));
		}


		[SecurityPermission(
		     SecurityAction.Demand, 
		     SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(ValueAxisPainter));
		}



		// properties
		// ----------

		public ValueAxis ValueAxis
		{
			get { return _valueAxis; }
			set {
				if (value == null)
				{
					throw new ArgumentNullException("ValueAxis");
				}
				// The new axis must already be in the pane's ValueAxes, and the pane repaints only
				// when the axis really changes.
				if (!_pane.ValueAxes.Contains(value))
				{
					throw new ArgumentException("ValueAxis assigned to margin does not belong to this pane.");
				}
				if (_valueAxis != value)
				{
					_valueAxis = value;
					Invalidate();
				}
			}
		}

		public ChartPane Pane
		{
			get { return _pane; }
			set { 
				if (value == null)
				{
					throw new ArgumentNullException("Pane");
				}
				// Swapping the pane neither invalidates nor re-checks that the current axis
				// belongs to the new pane.
				_pane = value; 
			}
		}

		public ValueAxisMargin Margin
		{
			// The margin object belongs to the chart, so every painter on the same side returns
			// the same instance.
			get { return (MarginSide == AxisSide.Right) ? _pane.Chart.RightMargin : _pane.Chart.LeftMargin; }
		}

		public AxisSide MarginSide
		{
			// The check is by reference, so any painter that is not the pane's LeftAxisPainter
			// counts as the right side.
			get { return (this == _pane.LeftAxisPainter) ? AxisSide.Left : AxisSide.Right; }
		}

		public bool Visible
		{
			// Because the margin is chart-wide, setting this hides or shows that side for every
			// pane that uses it.
			get { return Margin.Visible; }
			set { Margin.Visible = value; }
		}

		public bool ShowTags
		{
			get { return _showTags;	}
			set {
				if (_showTags != value)
				{
					_showTags = value;
					Invalidate();
				}
			}
		}

		public bool ShowPriceTags
		{
			get { return _showPriceTags;	}
			set {
				if (_showPriceTags != value)
				{
					_showPriceTags = value;
					Invalidate();
				}
			}
		}

		public bool ShowOtherTags
		{
			get { return _showOtherTags;	}
			set {
				if (_showOtherTags != value)
				{
					_showOtherTags = value;
					Invalidate();
				}
			}
		}
		
		public bool ShowGridLines
		{
			get { return _showGridLines;	}
			set {
				if (_showGridLines != value)
				{
					_showGridLines = value;
					Invalidate();
				}
			}
		}
		
		public PenInfo GridPen
		{
			get { return _gridPen;	}
			// Assigning a new pen does not invalidate; the change appears at the next repaint.
			set { _gridPen = value; }
		}
		
		public Rectangle MarginArea
		{
			// The margin works out its rectangle for this pane, and both tag drawing and label
			// drawing clip to it.
			get { return Margin.DrawArea(_pane); }
		}





		// methods
		// -------

		public void ShowProperties(IWin32Window owner)
		{
			// Dialog management on the chart is turned on before the modal properties dialog opens
			// and turned off after it closes.
			this.Pane.Chart.ManageDialogs(true);

			ValueAxisProperties dlg = new ValueAxisProperties();
			dlg.ValueAxisPainter = this;
			dlg.ShowDialog(owner);
			dlg.Dispose();

			this.Pane.Chart.ManageDialogs( false );
		}
		
		public void Invalidate()
		{
			if (_pane != null)
			{
				// The whole pane is invalidated, not just the margin, because grid lines reach
				// into the plot area.
				_pane.InvalidateAll();
			}
		}




		// DrawTag
		// -------

		public void DrawTag(DrawInfo di, double val, Color col, float fade)
		{
			// A baseline of 0 means no percent rebasing.
			DrawTag (di, val, 0, col, fade);
		}

		public void DrawTag (DrawInfo di, double val, double baselineVal, Color col, float fade)
		{
			if (di == null)
			{
				throw new ArgumentNullException("di");
			}

			if (_pane == null || _valueAxis == null || !_showTags || !Visible)
			{
				return;
			}

			int pos = 0;
			// With a non-zero baseline, pos stays 0 here; the private overload recomputes it, but
			// only in percent mode on the price pane.
			if (baselineVal == 0)
			{
				pos = _valueAxis.TransformValue(val);
			}
			
			DrawTag(di, pos, val, baselineVal, col, fade);
		}

		public void DrawTag(DrawInfo di, int pos, Color col, float fade)
		{
			if (di == null)
			{
				throw new ArgumentNullException("di");
			}

			if (_pane == null || _valueAxis == null || !_showTags || !Visible)
			{
				return;
			}

			// The position-based overload works the other way and gets the label value from the
			// pixel.
			double val = _valueAxis.TransformPosition (pos);

			DrawTag(di, pos, val, 0, col, fade);
		}

		private void DrawTag (DrawInfo di, int pos, double val, double baselineVal, Color col, float fade)
		{
			if (di == null)
			{
				throw new ArgumentNullException("di");
			}

			if (_pane == null || _valueAxis == null)
			{
				return;
			}

			Graphics g = di.Graphics;

			//Change to PercentView for price chart only
			if ( this.Pane.Chart.isPercentMode && this.Pane == this.Pane.Chart.PricePane )
			{
				// Example: val 110 with baseline 100 becomes 100*(110-100)/100 = 10 (percent);
				// with a zero or negative baseline, val stays as it is and only the position is
				// recomputed.
				if ( baselineVal > 0 )
					val = 100 * ( val - baselineVal ) / baselineVal;

				pos = _valueAxis.TransformValue ( val );
			}


			// Every later tag primitive is clipped to this margin's rectangle.
			g.SetClip(MarginArea);
			
			// Half the text height of a sample label in Arial 9; for example, a height of 14 gives
			// halfH 7. It sets the tag box height and the visibility test.
			int halfH = TextRenderer.MeasureText ( "999", new Font ( "Arial", 9 ) ).Height / 2;

			// A tag whose box would lie entirely above PhysicalTop or below PhysicalBottom is
			// skipped.
			if ( pos + halfH < this.ValueAxis.PhysicalTop || pos - halfH > this.ValueAxis.PhysicalBottom )
				return;


			// A positive fade blends toward green and a negative one toward red, weighted by
			// |fade|. Example: white with fade 0.5 gives (127,191,127). Components are not
			// clamped, so |fade| beyond 1 can push values outside 0–255 for Color.FromArgb.
			if (fade != 0 && di.IsColor && !di.ImageCapture) 
			{
				// Fade 1 to red and -1 to green:
				Color fader = Color.Green;
				if (fade < 0) 
				{
					fade = -fade;
					fader = Color.Red;
				}

				// Fade color:
				col = Color.FromArgb
					(	(int)((fader.R * fade) + (col.R * (1-fade))), 
					(int)((fader.G * fade) + (col.G * (1-fade))), 
					(int)((fader.B * fade) + (col.B * (1-fade))) );
			}

			// Tags are drawn only on the right margin; a left-side painter returns without
			// drawing.
			if (MarginSide == AxisSide.Right)
			{
				using(Brush b = di.CreateBrush(col))
				{
					using(Brush b2 = di.CreateContrastBrush(col))
					{
						using(Font f = new Font("Arial",9)) 
						{
							int left = Margin.Left;
							int textPos = left + 8;
							// On screen the shape moves 1 pixel right and down; when printing it
							// does not.
							int offset = (di.Printing) ? 0 : 1;

							int vertPos = pos;

							//Overshoot issue:
							//First/last price is within valid draw area but still renders almost
							//or partially outside.
							if ( this.ValueAxis.MinValue == this.ValueAxis.MinBoundary )
							{
								// When the axis sits at its minimum boundary, the box is kept
								// halfH+4 pixels inside the draw area (bottom 300, halfH 7 gives
								// vertPos at most 289). The tip points still use pos, so the arrow
								// still points at the true value.
								if ( !this.ValueAxis.Invert )
								{
									if ( vertPos + halfH + 4 > this.Pane.DrawArea.Bottom )
										vertPos = this.Pane.DrawArea.Bottom - halfH - 4;
								}
								if ( this.ValueAxis.Invert )
								{
									if ( vertPos - halfH - 4 < this.Pane.DrawArea.Top )
										vertPos = this.Pane.DrawArea.Top + halfH + 4;
								}
							}

							// The outline is an arrow: a tip at the margin's left edge at pos,
							// then a box of height 2*halfH that runs to the pane's width. pts[5]
							// repeats pts[0] to close it.
							Point[] pts = new Point[6];
							pts[0] = new Point(left + offset, pos);
							pts[1] = new Point(left + halfH + offset, vertPos - halfH);
							pts[2] = new Point(_pane.Width, vertPos - halfH);
							pts[3] = new Point(_pane.Width, vertPos + halfH + offset);
							pts[4] = new Point(left + halfH + offset + offset, vertPos + halfH + offset);
							pts[5] = new Point(left + offset, pos);

							System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
							path.AddLines(pts);
							g.FillPath(b,path);
							path.Dispose();

							// A formatted string longer than 5 characters is reformatted by
							// StringTools. If that throws, the first string is kept.
							string valStr = val.ToString(_valueAxis.FormatString);
							if (valStr.Length > 5) 
							{
								try 
								{
									// we need to format the string dynamically...
									valStr = StringTools.FormatNumber(val);
								} 
								catch
								{
								}
							}

							// Negative values move 3 pixels left to make room for the minus sign.
							int offset2 = (val < 0) ? 3 : 0;

							g.DrawString(valStr, f, b2, (float)(textPos - offset2) , (float)(vertPos - halfH) );
						}
					}
				}
			}
		}



		// Paint
		// -----

		public void Paint(DrawInfo di)
		{
			if (!Visible)
			{
				return;
			}

			// Log mode is used only when the range spans more than one decade. For example, 5..500
			// (2 decades) goes to PaintLog, while 10..90 (about 0.95) stays linear.
			if (_valueAxis.UsingLog && ((Math.Log10(_valueAxis.MaxValue) - Math.Log10(_valueAxis.MinValue)) > 1))
			{
				PaintLog(di);
				return;
			}

			int marginX,textPosX,tickPosX,minorTickPosX;

			StringFormat format = new StringFormat();

			// Tick lengths scale with the DPI factor; the log painter uses fixed 8 and 3 pixels.
			int tickSize = (int)(8f * BelbeNix.Common.Utils.dpiScale);		// Major tick size
			int tickSizeMinor = (int)(3f * BelbeNix.Common.Utils.dpiScale);		// Minor tick size

			// On the left, labels start at x=0 and are near-aligned; on the right they are
			// far-aligned against the pane width plus 1.
			if (MarginSide == AxisSide.Left)
			{
				marginX = Margin.Right - 1;
				textPosX = 0;
				tickPosX = marginX - tickSize;	// Major tick length
				minorTickPosX = marginX - tickSizeMinor;	// Minor tick length 
				format.Alignment = StringAlignment.Near;
			}
			else
			{
				marginX = Margin.Left;
				tickPosX = marginX + tickSize;
				minorTickPosX = marginX + tickSizeMinor;
				textPosX = _pane.Width + 1;
				format.Alignment = StringAlignment.Far;
			}

			Graphics g = di.Graphics;
			
			Pen		linePen		= di.CreateContrastPen(Pane.BackColor);
			Brush	textBrush	= di.CreateContrastBrush(Pane.BackColor);
			Pen		gridPen		= di.CreatePen(_gridPen);
			
			Font	font		= new Font("Arial",9);

			// The boundary line is drawn with the pane-area clip before any axis checks, so it
			// appears even when no labels can be computed.
			g.SetClip(_pane.PaneArea);
			
			// Draw boundary line
			g.DrawLine(linePen, marginX, _pane.DrawArea.Top, marginX, _pane.DrawArea.Bottom);

			if ((_valueAxis == null) ||
				(_valueAxis.PhysicalBottom <= _valueAxis.PhysicalTop))
			{
				return;
			}

			g.SetClip(MarginArea);

			if (_valueAxis == null)
			{
				return;
			}

			if (_valueAxis.MinValue == _valueAxis.MaxValue) 
			{
				return;
			}

			// what's the unit size?
			double minSep = 25;

			// Labels need at least 25 pixels between them, plus 10*dpiScale on scaled displays
			// (dpiScale 1.5 gives 40).
			if (BelbeNix.Common.Utils.dpiScale > 1)
			{
				double minText = 10 * BelbeNix.Common.Utils.dpiScale;
				minSep += minText;
			}

			// The value range covered by minSep pixels. Example: 0..100 over 400 pixels with
			// minSep 25 gives unit 6.25.
			double unit = minSep * (_valueAxis.MaxValue - _valueAxis.MinValue) / (_valueAxis.PhysicalBottom - _valueAxis.PhysicalTop);

			// unitSize equals 10^-power, and power is the number of decimals a step needs. The
			// loop goes up by decades from 1e-5 and picks the first step of 1×10^k (minor ticks at
			// half, 2 per major) or 5×10^k (minor ticks at 10^k, 5 per major) that exceeds unit.
			// Tracing 6.25: at 1 it fails both tests, at 10 (power -1) it matches, so major 10,
			// minor 5.
			double unitSize = 0.00001;
			int power = 5;

			double minorTic = 1;
			int minorEvery = 1;

			bool addIntermediate = true;

			// limit then number of digits shown after the decimal point to the 
			// number of decimal points requested (if any requested)
            int maxDecimalPlaces = _valueAxis.DecimalPlaces;

            // Decades that need more decimals than DecimalPlaces are skipped, and -1 means no
            // limit. With DecimalPlaces 2, powers 5 to 3 are passed over until power 2.
            bool allowed = (power <= maxDecimalPlaces) || maxDecimalPlaces == -1;
            while ((unitSize < (double)1e12) || !allowed)
			{
				if ((unit < unitSize) && allowed)
				{
					minorTic = unitSize / 2;
					minorEvery = 2;
					// Minor ticks are kept only if their finer step still fits the decimal limit.
					addIntermediate = _valueAxis.DecimalPlaces == -1 || (power < _valueAxis.DecimalPlaces);
					break;
				}
				if ((unit < (unitSize*5)) && allowed)
				{
					minorTic = unitSize;
					minorEvery = 5;
					unitSize *= 5;
					addIntermediate = _valueAxis.DecimalPlaces == -1 || (power <= _valueAxis.DecimalPlaces);
					break;
				}
				unitSize *= 10;
				power--;
				allowed = (power <= maxDecimalPlaces) || maxDecimalPlaces == -1;
			}


			//sanity check
			if ( unitSize >= 1e12 )
			{
				// No step below 1e12 was found; the labels are abandoned, and in test mode the raw
				// range is printed instead.
				DebugBailout ( di );
				return;
			}
			
			
			// Large steps are shown in k, M or B with one decimal at the first power of each band.
			// For example, power -2 (step 100) labels 100 as 0.1k and power -3 labels 1000 as 1k.
			int asked = (power > 0) ? power : 0;
			string addOn = "";
			int divide = 1;

			if (power <= -8) {
				divide = 1000000000;
				addOn = "B";
				asked = (power == -8) ? 1 : 0;
			}
			else if (power <= -5) {
				divide = 1000000;
				addOn = "M";
				asked = (power == -5) ? 1 : 0;
			}
			else if (power <= -2) {
				divide = 1000;
				addOn = "k";
				asked = (power == -2) ? 1 : 0;
			}

			// Percent mode on the price pane adds a % suffix after any k, M or B.
			if ( this.Pane.Chart.isPercentMode && this.Pane == this.Pane.Chart.PricePane )
				addOn += "%";

			string format2 = "N" + asked;

			// Counting starts at the largest multiple of unitSize at or below MinValue (min 13,
			// step 10 gives 10), so the first value is major.
			double j = _valueAxis.MinValue;
			j = (double) Math.Floor(j / unitSize ) * unitSize;

 
			int section = 0;
			float height2 = (int) Math.Ceiling((double) (font.Height/2f)) + BelbeNix.Common.Utils.dpiScale;
			
			int valPos;
			while (j <= _valueAxis.MaxValue)
			{
				// Every minorEvery-th value is major, so majors fall on multiples of unitSize,
				// give or take drift from repeatedly adding minorTic.
				bool major = (section % minorEvery == 0);
				section++;

				// Decide where each value is on the value axis:
				valPos = _valueAxis.TransformValue(j);

				// Don't draw values on the edges of the axis
				if (valPos >= _pane.Top && valPos < _pane.Bottom)
				{
				
					// Draw grid lines
					if (_showGridLines && major)
					{

						// The margin clip is saved, switched to the draw area so the grid line can
						// cross the plot, then restored for the ticks.
						RectangleF clip = g.ClipBounds;
                        g.SetClip(this._pane.DrawArea);

						g.DrawLine(gridPen, _pane.TimeAxis.PhysicalLeft, valPos, _pane.TimeAxis.PhysicalRight, valPos);

						g.SetClip(clip);
					}

					// When addIntermediate is false, only major ticks are drawn.
					if (addIntermediate || major)
					{
						// Draw value "tics"
						g.DrawLine(linePen, marginX, valPos, major ? tickPosX : minorTickPosX, valPos);
					}
				}

				// Draw values
				if (major)
				{
					// A zero label is left out unless both MinSetting and MinBoundary are
					// non-zero. Other labels outside the pane range are cut off by the clip.
					if ( j != 0 || ( this.ValueAxis.MinSetting != 0 && this.ValueAxis.MinBoundary != 0 ))	//Space out fist bound
						g.DrawString((j / divide).ToString(format2) + addOn, font, textBrush, (float)textPosX, valPos - height2, format);
				}

				j += minorTic;
			}

			linePen.Dispose();
			gridPen.Dispose();
			textBrush.Dispose();
			font.Dispose();				


		}



		private void DebugBailout ( DrawInfo di )
		{
			// Only in test mode. It resets the clip so the max and min values print at the right
			// edge of the draw area.
			if ( !StaticInfo.TestMode )
				return;

			Graphics g = di.Graphics;
			g.ResetClip();

			Font font = new Font ( "Arial", 9 );
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Far;
			
			double d = this.ValueAxis.MaxValue;
			g.DrawString ( d.ToString(), font, Brushes.Black, this.Pane.DrawArea.Right, this.Pane.DrawArea.Top, format );
			d = this.ValueAxis.MinValue;
			g.DrawString ( d.ToString(), font, Brushes.Black, this.Pane.DrawArea.Right, this.Pane.DrawArea.Bottom-20, format );
		}




		// Log-mode paint-method
		// ---------------------
		
		public void PaintLog(DrawInfo di)
		{
			if (!Visible)
			{
				return;
			}

			// The shared pens, brush, font and positions are packed into one object for
			// PaintLogBounds to carry through the recursion.
			LogPaintInfo info = new LogPaintInfo();

			info.drawInfo = di;
			info.format = new StringFormat();

			if (MarginSide == AxisSide.Left)
			{
				info.marginX = Margin.Right - 1;
				info.textPosX = 0;
				info.tickPosX = info.marginX - 8;	// Major tick length
				info.minorTickPosX = info.marginX - 3;	// Minor tick length 
				info.lhs = 0;
			}
			else
			{
				info.marginX = Margin.Left;
				info.tickPosX = info.marginX + 8;
				info.minorTickPosX = info.marginX + 3;
				info.textPosX = _pane.Width + 1;
				info.format.Alignment = StringAlignment.Far;
				info.lhs = info.marginX;
			}

			Graphics g = di.Graphics;
			
			info.linePen		= di.CreateContrastPen(Pane.BackColor);
			info.textBrush		= di.CreateContrastBrush(Pane.BackColor);
			info.gridPen		= di.CreatePen(_gridPen);
			info.font			= new Font("Arial",9F);

			g.SetClip(_pane.PaneArea);
			
			// Draw boundary line
			g.DrawLine(info.linePen, info.marginX, _pane.DrawArea.Top, info.marginX, _pane.DrawArea.Bottom);

			if ((_valueAxis == null) ||
				(_valueAxis.PhysicalBottom <= _valueAxis.PhysicalTop))
			{
				return;
			}

			g.SetClip(MarginArea);

			if (_valueAxis == null)
			{
				return;
			}

			if (_valueAxis.MinValue == _valueAxis.MaxValue) 
			{
				return;
			}

			// The top bound is the next power of ten at or above MaxValue (350 gives 10^3 = 1000).
			// The recursion starts at [0, 1000] with halves, as major.
			double base10Upper = Math.Ceiling(Math.Log10(_valueAxis.MaxValue));
			base10Upper = Math.Pow(10,base10Upper);

			PaintLogBounds(info,0, base10Upper, 2, true);

			info.linePen.Dispose();
			info.gridPen.Dispose();
			info.textBrush.Dispose();
			info.font.Dispose();				

		}

		// Paint everything between two bounds.  Find a good intermediate
		// value, print it (maybe) and go down deeper.
		private void PaintLogBounds(
			LogPaintInfo info,
			double lower,
			double upper,
			int chop,
			bool major)
		{
			// A bound of zero or below maps to int.MaxValue, below any pixel. A segment whose
			// lower end sits above the axis top, or whose upper end sits below the axis bottom, is
			// entirely off-axis and is skipped.
			int lowerPos = (lower > 0) ? _valueAxis.TransformValue(lower) : int.MaxValue;
			if (lowerPos < _valueAxis.PhysicalTop)
			{
				return;
			}

			int upperPos = (upper > 0) ? _valueAxis.TransformValue(upper) : int.MaxValue;
			if (upperPos > _valueAxis.PhysicalBottom)
			{
				return;
			}

			// A segment is split when it spans more than 5*chop pixels. Splits alternate between
			// halves and fifths: 1000 splits at 500, [0,500] at 100..400, and [0,100] at 50.
			bool recurse = ((upperPos - lowerPos) > 5 * chop) || ((lowerPos - upperPos) > 5 * chop);

			// Only the upper end is drawn; each lower end is the upper end of the segment before
			// it.
			if (upperPos > _valueAxis.PhysicalTop)
			{
				Graphics g = info.drawInfo.Graphics;

				// Any segment large enough to split counts as major and gets a long tick, an
				// optional grid line and a label.
				major = major || recurse;

				// Draw the pulse at this position
				g.DrawLine(info.linePen, info.marginX, upperPos, major ? info.tickPosX : info.minorTickPosX, upperPos);

				if (_showGridLines && major)
				{
					RectangleF clip = g.ClipBounds;
                    g.SetClip(this._pane.DrawArea);

					g.DrawLine(info.gridPen, _pane.TimeAxis.PhysicalLeft, upperPos, _pane.TimeAxis.PhysicalRight, upperPos);

					g.SetClip(clip);
				}

				if (major)
				{
					// Log labels use the default double formatting and are raised by a fixed 8
					// pixels rather than half the font height.
					g.DrawString(upper.ToString(), info.font, info.textBrush, info.textPosX, upperPos-8, info.format);
				}
			}

			if (recurse)
			{
				int newChop = (chop == 5) ? 2 : 5;

				// find out the chopping positions and go down a level
				double steps = lower;
				for (int i=1; i<=chop; i++)
				{
					double newStep = (upper * i + lower * (chop - i)) / chop;
					
					// The second half of a halving that starts at zero is passed as major, so its
					// end is labelled even when it is too small to split.
					PaintLogBounds(info,steps,newStep, newChop, ((i == 2) && (chop == 2) && (lower == 0)));
					steps = newStep;
				}
			}

		}
		
		/// <summary>
		/// Per-call drawing state for the log painter. It is filled by PaintLog, and the pens,
		/// brush and font are disposed there once the recursion completes.
		/// </summary>
		private class LogPaintInfo
		{
			internal DrawInfo		drawInfo;
			internal Pen			linePen;
			internal Brush			textBrush;
			internal Pen			gridPen;
			internal Font			font;

			internal int      textPosX;
			internal int      marginX;
			internal int      tickPosX;
			internal int      minorTickPosX;
			internal int      lhs;

			internal StringFormat	format;
		}
	}
}
