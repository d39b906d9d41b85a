/*
 * A user control wrapping one owner-drawn, drop-down-only ComboBox that lets the user pick a
 * PlotStyle from one of four fixed style lists. The constructor loads the general list and selects
 * its first entry. Assigning PlotStyleList, or calling SetPlotStyleList with a widget, swaps in
 * another list and reselects the current style, falling back to SolidLine when the new list lacks
 * it. cmbStyle_DrawItem paints each entry either as a small sample pattern or as text. Selection
 * changes update _value and raise PlotStyleChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Charts.Widgets;

namespace BelbeNix.Charts
{

	/// <summary>
	/// Drop-down box for specifying PlotStyles.
	/// </summary>
	[DefaultEvent("PlotStyleChanged")]
    [DefaultProperty("PlotStyle")]
	public class PlotStyleBox : UserControl
	{
		/// <summary>
		/// Sets available styles.
		/// </summary>
        public enum StyleList
        {
            /// <summary>
            /// General (non-price specific) styles.
            /// </summary>
            GeneralStyles,

            /// <summary>
            /// Price styles with interval (e.g. candles).
            /// </summary>
            IntervalStyles,

            /// <summary>
            /// Overlay styles.
            /// </summary>
            OverlayStyles,

            /// <summary>
            /// Sector index styles
            /// </summary>
            SectorStyles,

            // Names the chart framework uses for the price styles.
            Price = IntervalStyles,
            /// <summary>
            /// These aliases share IntervalStyles' underlying value, so assigning Price or OHLC
            /// loads the interval list.
            /// </summary>
            OHLC = IntervalStyles
        }

        /// <summary>
        /// Set for every list except the general one; it makes SolidLine, SolidStep and Points draw
        /// as the words "Line", "Stepped" and "Points" instead of a sample.
        /// </summary>
        private bool _useWords;

        /// <summary>
        /// Starts as GeneralStyles, the enum's zero value, which matches the list the constructor
        /// loads. Assigning GeneralStyles before any other list is therefore a no-op.
        /// </summary>
        private StyleList _styleList;
        private PlotStyle _value;
        private ComboBox cmbStyle;
        private System.ComponentModel.Container components;

		/// <summary>
		/// Event raised when Style has changed.
		/// </summary>
        public event EventHandler PlotStyleChanged;

		/// <summary>
		/// Boxed PlotStyle values. IndexOf in the PlotStyle setter finds entries by boxed enum
		/// equality, so a style must appear in the active list to be selectable.
		/// </summary>
		private static readonly object[] GeneralStyleList = new object[] {
			PlotStyle.SolidLine, PlotStyle.DottedLine, PlotStyle.DashLine,
			PlotStyle.LongDashLine, PlotStyle.Bars, PlotStyle.GroundedBars,
			PlotStyle.SolidStep, PlotStyle.DottedStep, PlotStyle.HorzStep,
			PlotStyle.Points};

		private static readonly object[] IntervalStyleList = new object[] {
			PlotStyle.OHLC, PlotStyle.HLC, PlotStyle.Candle, PlotStyle.SolidLine,
			PlotStyle.PointAndFigure, PlotStyle.GannSwing, PlotStyle.Kagi,
			PlotStyle.Renko, PlotStyle.ThreeLineBreak, PlotStyle.EquiVolume,
			PlotStyle.CandleVolume, PlotStyle.SolidStep, PlotStyle.Points, PlotStyle.Pretzel};

		private static readonly object[] OverlayStyleList = new object[] {
			PlotStyle.OHLC, PlotStyle.HLC, PlotStyle.Candle, PlotStyle.SolidLine,
			PlotStyle.SolidStep, PlotStyle.Points, PlotStyle.Pretzel};

		private static readonly object[] SectorStyleList = new object[] {
			PlotStyle.OHLC, PlotStyle.HLC, PlotStyle.Candle, PlotStyle.SolidLine};

		/// <summary>
		/// Initializes a new instance of the PlotStyleBox class.
		/// </summary>
		public PlotStyleBox()
		{
			// InitializeComponent must run first because it creates cmbStyle and wires its
			// handlers. Setting SelectedIndex to 0 afterwards fires the change handler, which sets
			// _value to SolidLine.
			InitializeComponent();

			// Fill the combobox with a list of plot styles.
			cmbStyle.Items.AddRange( GeneralStyleList );
			// Sets the first item (Solid Line) as default
			cmbStyle.SelectedIndex = 0;
		}

        /// <summary>
        /// An index at or past the item count is ignored instead of reaching RemoveAt.
        /// </summary>
        public void removeItem(int index)
        {
            if (index < cmbStyle.Items.Count)
            { 
                cmbStyle.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Function to get the number of items in the PlotStyleBox combo
        /// </summary>
        /// <returns> Number of items in combobox.</returns>
        public int ItemsCount()
        {
            return cmbStyle.Items.Count;
        }



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on explicit disposal; base.Dispose runs in
			// both paths and disposes child controls such as cmbStyle.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.cmbStyle = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cmbStyle
            // 
            this.cmbStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStyle.MaxDropDownItems = 15;
            this.cmbStyle.Name = "cmbStyle";
            this.cmbStyle.Size = new System.Drawing.Size(104, 21);
            this.cmbStyle.TabIndex = 0;
            this.cmbStyle.SelectedIndexChanged += new System.EventHandler(this.cmbStyle_SelectedIndexChanged);
            this.cmbStyle.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbStyle_DrawItem);
            // 
            // PlotStyleBox
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cmbStyle});
            this.Name = "PlotStyleBox";
            this.Size = new System.Drawing.Size(104, 21);
            this.ResumeLayout(false);
        }
        #endregion


		/// <summary>
		/// Return y-value of waveform for specified X-value.
		/// 
		/// Ranges from 1 to -1 by sine curve.
		/// </summary>
		private float WaveForm( int x )
		{
			// A sine with a 30-pixel period and amplitude 1. For example, x = 8 gives sin(8·2π/30)
			// ≈ 0.99, and x = 15 gives about 0.
			return (float) Math.Sin( x * Math.PI * 2 / 30 );
		}

		private void cmbStyle_DrawItem(object sender, DrawItemEventArgs e)
		{
			// A disabled box paints the Control colour behind the item and draws in ControlDark
			// below, instead of the normal selection colours.
			if( this.Enabled )
			{
				e.DrawBackground();
			}
			else
			{
				using( Brush b = new SolidBrush(SystemColors.Control) )
				{
					e.Graphics.FillRectangle( b, e.Bounds );
				}
			}

			// Index -1 means there is no item to draw, so only the background and the focus
			// rectangle are painted.
			if( e.Index != -1 )
			{
				Color drawColor = this.Enabled ? e.ForeColor : Color.FromKnownColor(KnownColor.ControlDark);
				using( Pen drawPen = new Pen(drawColor) )
				{
					using( Brush drawBrush = new SolidBrush(drawColor) )
					{
                        
                        PlotStyle style = (PlotStyle) cmbStyle.Items[e.Index];
						// Samples are centred vertically, inset 5 pixels from each side, and swing
						// up to widthY = 5 pixels above or below the midline.
						int midY = (e.Bounds.Top + e.Bounds.Bottom) / 2;
						int x1 = e.Bounds.Left + 5;
						int x2 = e.Bounds.Right - 5;
						int widthY = 5;

						switch( style )
						{
							case PlotStyle.SolidLine:
								if ( _useWords )
									e.Graphics.DrawString( "Line", this.Font, drawBrush, e.Bounds );
								else
									e.Graphics.DrawLine( drawPen, x1, midY, x2, midY );
								break;
							case PlotStyle.DashLine:
								// Dash and gap lengths scale with pen width; with the default
								// 1-pixel pen this gives 3-pixel dashes and 3-pixel gaps.
								drawPen.DashPattern = new float[] {3, 3};
								e.Graphics.DrawLine( drawPen, x1, midY, x2, midY );
								break;
							case PlotStyle.LongDashLine:
								drawPen.DashPattern = new float[] {6, 6};
								e.Graphics.DrawLine( drawPen, x1, midY, x2, midY );
								break;
							case PlotStyle.DottedLine:
								drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
								e.Graphics.DrawLine( drawPen, x1, midY, x2, midY );
								break;
							case PlotStyle.Bars:
								// Every second pixel gets a vertical bar from the midline to the
								// wave, so bars point up or down around the centre.
								for( int x = x1 ; x < x2 ; x += 2 )
								{
									e.Graphics.DrawLine( drawPen, x, midY, x, (midY) + widthY * WaveForm(x) );
								}
								break;
							case PlotStyle.GroundedBars:
								for( int x = x1 ; x < x2 ; x += 2 )
								{
									// Unlike Bars, each bar starts at the bottom edge, midY + 5,
									// so all bars share one baseline.
									e.Graphics.DrawLine( drawPen, x, midY + widthY, x, (midY) + widthY * WaveForm(x) );
								}
								break;
							case PlotStyle.SolidStep:
								if ( _useWords )
									e.Graphics.DrawString( "Stepped", this.Font, drawBrush, e.Bounds );
								else
								{
									// Steps are 5 pixels wide, and newY cycles through i % 3: midY
									// + 5, then midY, then midY - 5. lastX starts at x2, so if the
									// loop never runs the closing segment has zero length.
									int lastY = midY;
									int lastX = x2;
									int i = 0;
									for( int x = x1 + widthY ; x < x2 ; x += widthY )
									{
										int newY = midY + widthY * (1 - (i % 3));
										e.Graphics.DrawLine( drawPen, x-widthY, lastY, x, lastY );
										e.Graphics.DrawLine( drawPen, x, lastY, x, newY );
										lastY = newY;
										lastX = x;
										i++;
									}
									e.Graphics.DrawLine( drawPen, lastX, lastY, x2, lastY );
								}
								break;
							case PlotStyle.DottedStep:
							{
								drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
								int lastY = midY;
								int lastX = x2;
								int i = 0;
								// Same staircase as SolidStep, but dotted, with 4-pixel steps and
								// a 4-pixel amplitude.
								for( int x = x1 + widthY ; x < x2 ; x += (widthY-1) )
								{
									int newY = midY + (widthY-1) * (1 - (i % 3));
									e.Graphics.DrawLine( drawPen, x-(widthY-1), lastY, x, lastY );
									e.Graphics.DrawLine( drawPen, x, lastY, x, newY );
									lastY = newY;
									lastX = x;
									i++;
								}
								e.Graphics.DrawLine( drawPen, lastX, lastY, x2, lastY );
								break;
							}
							case PlotStyle.HorzStep:
							{
								int lastY = midY;
								int lastX = x2;
								int i = 0;
								// Draws only the horizontal runs without risers, giving
								// disconnected level segments.
								for( int x = x1 + widthY ; x < x2 ; x += widthY )
								{
									int newY = midY + widthY * (1 - (i % 3));
									e.Graphics.DrawLine( drawPen, x-widthY, lastY, x, lastY );
									lastY = newY;
									lastX = x;
									i++;
								}
								e.Graphics.DrawLine( drawPen, lastX, lastY, x2, lastY );
								break;
							}
							case PlotStyle.Points:
								if ( _useWords )
									e.Graphics.DrawString( "Points", this.Font, drawBrush, e.Bounds );
								else
								{
									for( int x = x1 ; x < x2 ; x += 4 )
									{
										// A 2×2 square every 4 pixels, placed on the same sine
										// wave the bars use.
										float yy = (midY) + widthY * WaveForm(x);
										e.Graphics.FillRectangle( drawBrush, (float)x, yy, 2, 2 );
									}
								}
								break;
							default:
								// Styles without a drawn sample, such as Candle or Renko, are
								// shown by their PlotStyleInfo text.
								e.Graphics.DrawString( PlotStyleInfo.ToString(style), this.Font, drawBrush, e.Bounds );
								break;
						}
					}
				}
			}
			e.DrawFocusRectangle();
		}

		private void cmbStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Reads the boxed style at the new index, then notifies listeners; every user or
            // programmatic index change goes through here.
            _value = (PlotStyle)cmbStyle.Items[cmbStyle.SelectedIndex];

			OnPlotStyleChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Raises the PlotStyleChanged event.
		/// </summary>
		protected void OnPlotStyleChanged( EventArgs e )
		{
			if( PlotStyleChanged != null )
			{
				PlotStyleChanged( this, e );
			}
		}

		/// <summary>
		/// Selected PlotStyle.
		/// </summary>
		public PlotStyle PlotStyle
		{
			get
			{
                return _value;
			}
			set
			{
				// A style missing from the current list throws ArgumentException, which the
				// PlotStyleList setter relies on for its fallback. When the index actually
				// changes, the change handler also runs and raises PlotStyleChanged.
				int index = cmbStyle.Items.IndexOf( value );
				if( index == -1 )
				{
					throw new ArgumentException( "Unknown Plot Style." );
				}

                _value = value;
				cmbStyle.SelectedIndex = index;
 			}

		}

        public void SetPlotStyleList(Widget w)
        {
            // w must be a StyledPlot, otherwise reading isSectorIndex on the null cast throws. A
            // sector index takes precedence over the PricePlot overlay check.
            PricePlot plot = w as PricePlot;
            if ( (w as StyledPlot).isSectorIndex )
                PlotStyleList = StyleList.SectorStyles;
            else if ( plot != null )
            {
                if ( plot.IsOverlay )
                    PlotStyleList = StyleList.OverlayStyles;
                else
                    PlotStyleList = StyleList.IntervalStyles;
            }
            else
            {
                PlotStyleList = StyleList.GeneralStyles;
            }
        }

		/// <summary>
		/// The list of styles to display.
		/// </summary>
		public StyleList PlotStyleList
		{
			get
			{
				return _styleList;
			}
			set
			{
				// Reassigning the current list does nothing, so the items and selection stay as
				// they are.
				if( _styleList != value )
				{
					_styleList = value;
					cmbStyle.Items.Clear();
					_useWords = false;

					switch( _styleList )
					{
						case StyleList.OverlayStyles:
							cmbStyle.Items.AddRange( OverlayStyleList );
							_useWords = true;
							break;
						case StyleList.IntervalStyles:
							cmbStyle.Items.AddRange( IntervalStyleList );
							_useWords = true;
							break;
						case PlotStyleBox.StyleList.SectorStyles:
							cmbStyle.Items.AddRange( SectorStyleList );
							_useWords = true;
							break;
						default:
							cmbStyle.Items.AddRange( GeneralStyleList );
							break;
					}

					// Keeps the previous style if the new list has it. SolidLine appears in all
					// four lists, so the fallback assignment always succeeds.
					try
					{
						PlotStyle = _value;
					}
					catch( ArgumentException )
					{
						PlotStyle = PlotStyle.SolidLine;
					}
				}
			}
		}


		/// <summary>
		/// Items exposes the live collection; any added item must be a PlotStyle, because DrawItem
		/// and the change handler cast every entry to one.
		/// </summary>
		public ComboBox.ObjectCollection Items
		{
			get
			{
				return cmbStyle.Items;
			}
		}
	}
}
