/*
 * Edits the bar colouring of a chart style in a Windows Forms panel: radio buttons pick the
 * colouring method, four colour boxes hold that method's colours, and a candle panel holds border,
 * fill and opacity settings for candle styles. Setting ColoredStyle loads the style's colour info,
 * snapshots it as the original, and fills the controls from it. After that, every control event
 * runs PropertyChanged, which copies the control values back into the live colour info and candle
 * style through GetColors, then raises OnValueChanged. Chart should be set before ColoredStyle,
 * because the style's indicator colouring can only be selected from the list that the Chart setter
 * builds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BelbeNix.Common;
using BelbeNix.Controls;

namespace BelbeNix.Charts.Widgets
{
	/// <summary>
	/// Widget properties for bar colouring.
	/// </summary>
	public class IntervalColorProps : BaseProps
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public IntervalColorProps()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Runs after InitializeComponent so that every child control already exists when
			// themes are applied.
			Themes.ApplyThemes(this);
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container, and the tool tip it owns, is released only on an explicit Dispose,
			// not from a finalizer.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelMethod = new System.Windows.Forms.Panel();
			this.cmbIndicators = new System.Windows.Forms.ComboBox();
			this.radioColorAlternate = new System.Windows.Forms.RadioButton();
			this.radioColorCustom = new System.Windows.Forms.RadioButton();
			this.radioColorCloseVsOpen = new System.Windows.Forms.RadioButton();
			this.radioColorHLTrend = new System.Windows.Forms.RadioButton();
			this.radioColorHLIO = new System.Windows.Forms.RadioButton();
			this.radioColorPriceChange = new System.Windows.Forms.RadioButton();
			this.radioColorSingle = new System.Windows.Forms.RadioButton();
			this.horzRule1 = new BelbeNix.Controls.HorzRule();
			this.lblColorMethodHr = new System.Windows.Forms.Label();
			this.horzRule2 = new BelbeNix.Controls.HorzRule();
			this.lblColorsHr = new System.Windows.Forms.Label();
			this.panelCandle = new System.Windows.Forms.Panel();
			this.lblOpaque = new System.Windows.Forms.Label();
			this.lblTransparent = new System.Windows.Forms.Label();
			this.panelTransparent = new System.Windows.Forms.Panel();
			this.trackBarTransparent = new System.Windows.Forms.TrackBar();
			this.chkFillAllCandles = new System.Windows.Forms.CheckBox();
			this.colorBoxStick = new BelbeNix.Controls.ColorBox();
			this.chkCandleBorder = new System.Windows.Forms.CheckBox();
			this.panelColors = new System.Windows.Forms.Panel();
			this.colorBox4 = new BelbeNix.Controls.ColorBox();
			this.colorBox3 = new BelbeNix.Controls.ColorBox();
			this.colorBox2 = new BelbeNix.Controls.ColorBox();
			this.colorBox1 = new BelbeNix.Controls.ColorBox();
			this.lblColor4 = new System.Windows.Forms.Label();
			this.lblColor3 = new System.Windows.Forms.Label();
			this.lblColor2 = new System.Windows.Forms.Label();
			this.lblColor1 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelMethod.SuspendLayout();
			this.panelCandle.SuspendLayout();
			this.panelTransparent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarTransparent)).BeginInit();
			this.panelColors.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMethod
			// 
			this.panelMethod.Controls.Add(this.cmbIndicators);
			this.panelMethod.Controls.Add(this.radioColorAlternate);
			this.panelMethod.Controls.Add(this.radioColorCustom);
			this.panelMethod.Controls.Add(this.radioColorCloseVsOpen);
			this.panelMethod.Controls.Add(this.radioColorHLTrend);
			this.panelMethod.Controls.Add(this.radioColorHLIO);
			this.panelMethod.Controls.Add(this.radioColorPriceChange);
			this.panelMethod.Controls.Add(this.radioColorSingle);
			this.panelMethod.Location = new System.Drawing.Point(8, 20);
			this.panelMethod.Name = "panelMethod";
			this.panelMethod.Size = new System.Drawing.Size(312, 96);
			this.panelMethod.TabIndex = 45;
			// 
			// cmbIndicators
			// 
			this.cmbIndicators.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbIndicators.Location = new System.Drawing.Point(104, 68);
			this.cmbIndicators.Name = "cmbIndicators";
			this.cmbIndicators.Size = new System.Drawing.Size(160, 21);
			this.cmbIndicators.TabIndex = 48;
			this.cmbIndicators.SelectedIndexChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorAlternate
			// 
			this.radioColorAlternate.Location = new System.Drawing.Point(144, 48);
			this.radioColorAlternate.Name = "radioColorAlternate";
			this.radioColorAlternate.Size = new System.Drawing.Size(144, 16);
			this.radioColorAlternate.TabIndex = 37;
			this.radioColorAlternate.Text = "Alternate colours";
			this.toolTip.SetToolTip(this.radioColorAlternate, "Alternate between two colours based on time");
			this.radioColorAlternate.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorCustom
			// 
			this.radioColorCustom.Location = new System.Drawing.Point(0, 72);
			this.radioColorCustom.Name = "radioColorCustom";
			this.radioColorCustom.Size = new System.Drawing.Size(160, 16);
			this.radioColorCustom.TabIndex = 36;
			this.radioColorCustom.Text = "Use an indicator";
			this.toolTip.SetToolTip(this.radioColorCustom, "Add an indicator that provides colour information to your chart first.");
			this.radioColorCustom.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorCloseVsOpen
			// 
			this.radioColorCloseVsOpen.Location = new System.Drawing.Point(0, 48);
			this.radioColorCloseVsOpen.Name = "radioColorCloseVsOpen";
			this.radioColorCloseVsOpen.Size = new System.Drawing.Size(152, 16);
			this.radioColorCloseVsOpen.TabIndex = 35;
			this.radioColorCloseVsOpen.Text = "Price change since open";
			this.toolTip.SetToolTip(this.radioColorCloseVsOpen, "Compare current closing price to current opening price.");
			this.radioColorCloseVsOpen.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorHLTrend
			// 
			this.radioColorHLTrend.Location = new System.Drawing.Point(144, 24);
			this.radioColorHLTrend.Name = "radioColorHLTrend";
			this.radioColorHLTrend.Size = new System.Drawing.Size(200, 16);
			this.radioColorHLTrend.TabIndex = 34;
			this.radioColorHLTrend.Text = "Higher, lower trend";
			this.toolTip.SetToolTip(this.radioColorHLTrend, "A higher high and higher low starts an uptrend. A lower high and lower low start a" +
					" downtrend.");
			this.radioColorHLTrend.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorHLIO
			// 
			this.radioColorHLIO.Location = new System.Drawing.Point(144, 0);
			this.radioColorHLIO.Name = "radioColorHLIO";
			this.radioColorHLIO.Size = new System.Drawing.Size(184, 16);
			this.radioColorHLIO.TabIndex = 33;
			this.radioColorHLIO.Text = "Higher, lower, inside, outside";
			this.toolTip.SetToolTip(this.radioColorHLIO, "Compares the high and low of the current bar to the previous bar.");
			this.radioColorHLIO.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorPriceChange
			// 
			this.radioColorPriceChange.Location = new System.Drawing.Point(0, 24);
			this.radioColorPriceChange.Name = "radioColorPriceChange";
			this.radioColorPriceChange.Size = new System.Drawing.Size(144, 16);
			this.radioColorPriceChange.TabIndex = 32;
			this.radioColorPriceChange.Text = "Price change since prev";
			this.toolTip.SetToolTip(this.radioColorPriceChange, "Compare current closing price to previous closing price.");
			this.radioColorPriceChange.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// radioColorSingle
			// 
			this.radioColorSingle.Name = "radioColorSingle";
			this.radioColorSingle.Size = new System.Drawing.Size(112, 16);
			this.radioColorSingle.TabIndex = 31;
			this.radioColorSingle.Text = "Single colour";
			this.toolTip.SetToolTip(this.radioColorSingle, "Draw entire plot in a single colour.");
			this.radioColorSingle.CheckedChanged += new System.EventHandler(this.ColorMethod_Changed);
			// 
			// horzRule1
			// 
			this.horzRule1.Location = new System.Drawing.Point(80, 8);
			this.horzRule1.Name = "horzRule1";
			this.horzRule1.Size = new System.Drawing.Size(224, 2);
			this.horzRule1.TabIndex = 44;
			this.horzRule1.Text = "horzRule1";
			// 
			// lblColorMethodHr
			// 
			this.lblColorMethodHr.Name = "lblColorMethodHr";
			this.lblColorMethodHr.Size = new System.Drawing.Size(80, 16);
			this.lblColorMethodHr.TabIndex = 43;
			this.lblColorMethodHr.Text = "Colour Method";
			// 
			// horzRule2
			// 
			this.horzRule2.Location = new System.Drawing.Point(48, 120);
			this.horzRule2.Name = "horzRule2";
			this.horzRule2.Size = new System.Drawing.Size(259, 2);
			this.horzRule2.TabIndex = 34;
			this.horzRule2.Text = "horzRule2";
			// 
			// lblColorsHr
			// 
			this.lblColorsHr.Location = new System.Drawing.Point(0, 112);
			this.lblColorsHr.Name = "lblColorsHr";
			this.lblColorsHr.Size = new System.Drawing.Size(48, 16);
			this.lblColorsHr.TabIndex = 33;
			this.lblColorsHr.Text = "Colours";
			// 
			// panelCandle
			// 
			this.panelCandle.Controls.Add(this.lblOpaque);
			this.panelCandle.Controls.Add(this.lblTransparent);
			this.panelCandle.Controls.Add(this.panelTransparent);
			this.panelCandle.Controls.Add(this.chkFillAllCandles);
			this.panelCandle.Controls.Add(this.colorBoxStick);
			this.panelCandle.Controls.Add(this.chkCandleBorder);
			this.panelCandle.Location = new System.Drawing.Point(189, 130);
			this.panelCandle.Name = "panelCandle";
			this.panelCandle.Size = new System.Drawing.Size(112, 116);
			this.panelCandle.TabIndex = 46;
			this.panelCandle.Visible = false;
			// 
			// lblOpaque
			// 
			this.lblOpaque.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblOpaque.Location = new System.Drawing.Point(66, 101);
			this.lblOpaque.Name = "lblOpaque";
			this.lblOpaque.Size = new System.Drawing.Size(40, 12);
			this.lblOpaque.TabIndex = 47;
			this.lblOpaque.Text = "Opaque";
			this.lblOpaque.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTransparent
			// 
			this.lblTransparent.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTransparent.Location = new System.Drawing.Point(4, 101);
			this.lblTransparent.Name = "lblTransparent";
			this.lblTransparent.Size = new System.Drawing.Size(56, 12);
			this.lblTransparent.TabIndex = 46;
			this.lblTransparent.Text = "Transparent";
			// 
			// panelTransparent
			// 
			this.panelTransparent.Controls.Add(this.trackBarTransparent);
			this.panelTransparent.Location = new System.Drawing.Point(0, 76);
			this.panelTransparent.Name = "panelTransparent";
			this.panelTransparent.Size = new System.Drawing.Size(106, 25);
			this.panelTransparent.TabIndex = 45;
			// 
			// trackBarTransparent
			// 
			this.trackBarTransparent.LargeChange = 32;
			this.trackBarTransparent.Location = new System.Drawing.Point(-7, -2);
			this.trackBarTransparent.Maximum = 255;
			this.trackBarTransparent.Name = "trackBarTransparent";
			this.trackBarTransparent.Size = new System.Drawing.Size(118, 45);
			this.trackBarTransparent.SmallChange = 8;
			this.trackBarTransparent.TabIndex = 43;
			this.trackBarTransparent.TickFrequency = 32;
			this.trackBarTransparent.Scroll += new System.EventHandler(this.PropertyChanged);
			// 
			// chkFillAllCandles
			// 
			this.chkFillAllCandles.Location = new System.Drawing.Point(0, 3);
			this.chkFillAllCandles.Name = "chkFillAllCandles";
			this.chkFillAllCandles.Size = new System.Drawing.Size(96, 16);
			this.chkFillAllCandles.TabIndex = 17;
			this.chkFillAllCandles.Text = "Fill all candles";
			this.toolTip.SetToolTip(this.chkFillAllCandles, "Tick to draw all candles as filled.");
			this.chkFillAllCandles.CheckedChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// colorBoxStick
			// 
			this.colorBoxStick.Color = System.Drawing.SystemColors.WindowText;
			this.colorBoxStick.Location = new System.Drawing.Point(16, 51);
			this.colorBoxStick.Name = "colorBoxStick";
			this.colorBoxStick.Size = new System.Drawing.Size(88, 24);
			this.colorBoxStick.TabIndex = 16;
			this.colorBoxStick.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// chkCandleBorder
			// 
			this.chkCandleBorder.Location = new System.Drawing.Point(0, 20);
			this.chkCandleBorder.Name = "chkCandleBorder";
			this.chkCandleBorder.Size = new System.Drawing.Size(112, 32);
			this.chkCandleBorder.TabIndex = 0;
			this.chkCandleBorder.Text = "Colour candle border separately:";
			this.toolTip.SetToolTip(this.chkCandleBorder, "Tick to draw the border and stick of the candle in this colour.");
			this.chkCandleBorder.CheckedChanged += new System.EventHandler(this.chkCandleBorder_CheckedChanged);
			// 
			// panelColors
			// 
			this.panelColors.Controls.Add(this.colorBox4);
			this.panelColors.Controls.Add(this.colorBox3);
			this.panelColors.Controls.Add(this.colorBox2);
			this.panelColors.Controls.Add(this.colorBox1);
			this.panelColors.Controls.Add(this.lblColor4);
			this.panelColors.Controls.Add(this.lblColor3);
			this.panelColors.Controls.Add(this.lblColor2);
			this.panelColors.Controls.Add(this.lblColor1);
			this.panelColors.Location = new System.Drawing.Point(0, 131);
			this.panelColors.Name = "panelColors";
			this.panelColors.Size = new System.Drawing.Size(184, 96);
			this.panelColors.TabIndex = 47;
			// 
			// colorBox4
			// 
			this.colorBox4.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox4.Location = new System.Drawing.Point(84, 72);
			this.colorBox4.Name = "colorBox4";
			this.colorBox4.Size = new System.Drawing.Size(88, 24);
			this.colorBox4.TabIndex = 50;
			this.colorBox4.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// colorBox3
			// 
			this.colorBox3.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox3.Location = new System.Drawing.Point(84, 48);
			this.colorBox3.Name = "colorBox3";
			this.colorBox3.Size = new System.Drawing.Size(88, 24);
			this.colorBox3.TabIndex = 49;
			this.colorBox3.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// colorBox2
			// 
			this.colorBox2.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox2.Location = new System.Drawing.Point(84, 24);
			this.colorBox2.Name = "colorBox2";
			this.colorBox2.Size = new System.Drawing.Size(88, 24);
			this.colorBox2.TabIndex = 48;
			this.colorBox2.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// colorBox1
			// 
			this.colorBox1.Color = System.Drawing.SystemColors.WindowText;
			this.colorBox1.Location = new System.Drawing.Point(84, 0);
			this.colorBox1.Name = "colorBox1";
			this.colorBox1.Size = new System.Drawing.Size(88, 24);
			this.colorBox1.TabIndex = 47;
			this.colorBox1.ColorChanged += new System.EventHandler(this.PropertyChanged);
			// 
			// lblColor4
			// 
			this.lblColor4.Location = new System.Drawing.Point(12, 72);
			this.lblColor4.Name = "lblColor4";
			this.lblColor4.Size = new System.Drawing.Size(60, 16);
			this.lblColor4.TabIndex = 46;
			this.lblColor4.Text = "Outside:";
			// 
			// lblColor3
			// 
			this.lblColor3.Location = new System.Drawing.Point(12, 48);
			this.lblColor3.Name = "lblColor3";
			this.lblColor3.Size = new System.Drawing.Size(68, 16);
			this.lblColor3.TabIndex = 45;
			this.lblColor3.Text = "Inside:";
			// 
			// lblColor2
			// 
			this.lblColor2.Location = new System.Drawing.Point(12, 24);
			this.lblColor2.Name = "lblColor2";
			this.lblColor2.Size = new System.Drawing.Size(68, 16);
			this.lblColor2.TabIndex = 44;
			this.lblColor2.Text = "Low:";
			// 
			// lblColor1
			// 
			this.lblColor1.Location = new System.Drawing.Point(12, 0);
			this.lblColor1.Name = "lblColor1";
			this.lblColor1.Size = new System.Drawing.Size(68, 16);
			this.lblColor1.TabIndex = 43;
			this.lblColor1.Text = "High:";
			// 
			// IntervalColorProps
			// 
			this.Controls.Add(this.horzRule2);
			this.Controls.Add(this.lblColorsHr);
			this.Controls.Add(this.panelColors);
			this.Controls.Add(this.panelCandle);
			this.Controls.Add(this.panelMethod);
			this.Controls.Add(this.horzRule1);
			this.Controls.Add(this.lblColorMethodHr);
			this.Name = "IntervalColorProps";
			this.Size = new System.Drawing.Size(304, 248);
			this.panelMethod.ResumeLayout(false);
			this.panelCandle.ResumeLayout(false);
			this.panelTransparent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarTransparent)).EndInit();
			this.panelColors.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Designer generated controls
		private System.Windows.Forms.Panel panelMethod;
		private System.Windows.Forms.RadioButton radioColorCloseVsOpen;
		private System.Windows.Forms.RadioButton radioColorHLTrend;
		private System.Windows.Forms.RadioButton radioColorHLIO;
		private System.Windows.Forms.RadioButton radioColorPriceChange;
		private System.Windows.Forms.RadioButton radioColorSingle;
		private HorzRule horzRule1;
		private HorzRule horzRule2;
		private System.Windows.Forms.Label lblColorMethodHr;
		private System.Windows.Forms.Label lblColorsHr;
		private System.Windows.Forms.Panel panelCandle;
		private System.Windows.Forms.CheckBox chkFillAllCandles;
		private ColorBox colorBoxStick;
		private System.Windows.Forms.CheckBox chkCandleBorder;
		private ColorBox colorBox4;
		private ColorBox colorBox3;
		private ColorBox colorBox2;
		private ColorBox colorBox1;
		private System.Windows.Forms.Label lblColor4;
		private System.Windows.Forms.Label lblColor3;
		private System.Windows.Forms.Label lblColor2;
		private System.Windows.Forms.Label lblColor1;
		#endregion

		#region Private fields
		/// <summary>
		/// The live style being edited; GetColors writes into it and the objects it holds on every
		/// change.
		/// </summary>
		private ColoredStyle _coloredStyle;
		/// <summary>
		/// The same object as _coloredStyle when it is a candle style, otherwise null; null
		/// disables all candle handling.
		/// </summary>
		private CandleStyle _candleStyle;
		private CandleStyle _originalCandle;
		private IntervalColorInfo _colorInfo;
		/// <summary>
		/// Snapshot taken when ColoredStyle is set, so switching back to the starting method
		/// restores its colours instead of defaults.
		/// </summary>
		private IntervalColorInfo _original;
		private Color _paneBackColor;
		/// <summary>
		/// Kept parallel to cmbIndicators.Items: entry i is the bar colouring for combo item i, so
		/// both must be cleared and filled together.
		/// </summary>
		private IList _customColorPlots = new ArrayList();
		private Chart _chart;
		private System.Windows.Forms.ComboBox cmbIndicators;
		/// <summary>
		/// While true, ColorMethod_Changed returns at once; it is set only around the BarColoring
		/// assignment in the ColoredStyle setter.
		/// </summary>
		private bool _suppressMethodChange = false;
		private System.Windows.Forms.RadioButton radioColorCustom;
		private System.Windows.Forms.Panel panelColors;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.RadioButton radioColorAlternate;
		private System.Windows.Forms.Panel panelTransparent;
		private System.Windows.Forms.TrackBar trackBarTransparent;
		private System.Windows.Forms.Label lblOpaque;
		private System.Windows.Forms.Label lblTransparent;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Public properties
		/// <summary>
		/// The chart this control is applied to.
		/// </summary>
		public Chart Chart
		{
			get
			{
				return _chart;
			}
			set
			{
				_chart = value;
				// Rebuilds the indicator list and clears any combo selection, so a colouring
				// chosen earlier must be selected again.
				PopulateCustomColorPlots();
			}
		}
		
		/// <summary>
		/// The interval color style being edited.
		/// </summary>
		public ColoredStyle ColoredStyle
		{
			get
			{
				return _coloredStyle;
			}
			set
			{
				_coloredStyle = value;
				// The `as` cast yields null for non-candle styles, which hides the candle controls
				// for them.
				_candleStyle = _coloredStyle as CandleStyle;
				_colorInfo = _coloredStyle.ColorInfo;
				// Save original so we can use its colours if the colouring method is
				// switched back to the original type.
				_original = _colorInfo.Clone();
				_originalCandle = _candleStyle == null ? null : (CandleStyle) _candleStyle.Clone();
				// Selecting a combo item fires SelectedIndexChanged, which is wired to
				// ColorMethod_Changed; suppressing it stops that handler from writing half-loaded
				// values back into the style.
				_suppressMethodChange = true;
				BarColoring = _colorInfo.CustomColoring;
				_suppressMethodChange = false;
				// Checking the radio buttons here fires CheckedChanged, so ColorMethod_Changed
				// runs and raises ValueChanged while the style is still loading.
				ColorMethod = _colorInfo.Method;
				// Make sure correct controls are visible based on method.
				UpdateColorMethod();
				// Make sure we use the original colouring colours.
				UseOriginalColors();

				if (_candleStyle != null)
				{
					// The candle panel starts hidden in the designer and is shown only for candle
					// styles.
					panelCandle.Visible = true;
					// If border colour specified, use it, otherwise use complimentary
					// of background colour.
					colorBoxStick.Color = _candleStyle.CandleBorder ?
						_candleStyle.ColorBorder :
						DrawInfo.ContrastColorRaw(_paneBackColor);
					chkCandleBorder.Checked = _candleStyle.CandleBorder;
					chkFillAllCandles.Checked = _candleStyle.FillAllCandles;
					colorBoxStick.Enabled = chkCandleBorder.Checked;
					// TrackBar.Value throws if the stored opacity is outside the 0 to 255 range
					// set in the designer.
					trackBarTransparent.Value = _candleStyle.TransparentOpacity;
				}
			}
		}

		/// <summary>
		/// The background colour of the pane.
		/// </summary>
		public Color PaneBackColor
		{
			get
			{
				return _paneBackColor;
			}
			set
			{
				_paneBackColor = value;
				// If using a border the the same colour as the pane background, inverse
				// it so we can see it - but only if we didn't explicitly select a border colour.
				if (_candleStyle != null && !chkCandleBorder.Checked)
				{
					// A border colour picked explicitly is kept; only the derived contrast colour
					// follows the background.
					colorBoxStick.Color = DrawInfo.ContrastColorRaw(_paneBackColor);
				}
			}
		}

		/// <summary>
		/// The bar colouring to use (null if no indicator is being used).
		/// </summary>
		BarColoring BarColoring
		{
			get
			{
				// If no indicator is required return null.
				if (!radioColorCustom.Checked)
				{
					return null;
				}
				if (cmbIndicators.SelectedIndex == -1)
				{
					return null;
				}
				// The combo index is used directly as an index into _customColorPlots, which
				// relies on the two lists staying parallel.
				BarColoring barColoring = (BarColoring)_customColorPlots[cmbIndicators.SelectedIndex];
				// Check if we're using the colouring from the original colour info
				// (i.e. we've used it to switch between colouring methods).
				// If so use the original - in case we've modified it.
				// NB: We check the plot because bar colouring objects themselves don't
				// implement equality checks.
				if (_colorInfo.CustomColoring != null && barColoring.Plot == _colorInfo.CustomColoring.Plot)
				{
					return _colorInfo.CustomColoring;
				}
				// It is a new colouring, return the new one.
				return barColoring;
			}
			set 
			{
				// Find the matching bar colouring.
				if (value != null)
				{
					// Linear search matching on Plot; the first entry whose plot matches wins.
					for (int i = 0; i < _customColorPlots.Count; i++)
					{
						if (((BarColoring)_customColorPlots[i]).Plot == value.Plot)
						{
							cmbIndicators.SelectedIndex = i;
							return;
						}
					}
				}
				// It's not found, select the first one.
				if (cmbIndicators.Items.Count > 0)
				{
					// With an empty list nothing is selected, and the getter then returns null.
					cmbIndicators.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// The colouring currently selected through the dropdown.
		/// </summary>
		public BarColoring CurrentBarColoring
		{
			get
			{
				// If no indicator is required return null.
				if (!radioColorCustom.Checked)
				{
					return null;
				}
				if (cmbIndicators.SelectedIndex == -1)
				{
					return null;
				}
				return (BarColoring)_customColorPlots[cmbIndicators.SelectedIndex];
			}
			set
			{
				// Replaces the list entry at the current selection; a null value or no selection
				// is ignored.
				if (value != null && cmbIndicators.SelectedIndex != -1)
				{
					// Save any changes made to the new colouring in case we need it
					// later.
					_customColorPlots[cmbIndicators.SelectedIndex] = value;
				}
			}
		}

		/// <summary>
		/// The transparency opacity of the bars when transparency is used.
		/// </summary>
		public int TransparencyOpacity
		{
			get
			{
				return trackBarTransparent.Value;
			}
			set
			{
				// Accepts 0 to 255 only, the track bar's designer range.
				trackBarTransparent.Value = value;
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Notifies listeners in order to save current values.
		/// </summary>
		private void PropertyChanged()
		{
			// GetColors runs first so that listeners read values that already include this change.
			GetColors();
			OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Notifies listeners in order to save current values.
		/// </summary>
		private void PropertyChanged(object sender, EventArgs e)
		{
			PropertyChanged();
		}

		/// <summary>
		/// Updates the style colours with the currently chosen values.
		/// </summary>
		private void GetColors()
		{
			// The four boxes always map to Up, Down, Inside and Outside, whatever the method;
			// labels only change their meaning on screen.
			_colorInfo.Up = colorBox1.Color;
			_colorInfo.Down = colorBox2.Color;
			_colorInfo.Inside = colorBox3.Color;
			_colorInfo.Outside = colorBox4.Color;
			if (_candleStyle != null)
			{
				_candleStyle.CandleBorder = chkCandleBorder.Checked;
				_candleStyle.ColorBorder = colorBoxStick.Color;
				_candleStyle.FillAllCandles = chkFillAllCandles.Checked;
				_candleStyle.TransparentOpacity = trackBarTransparent.Value;
			}

			BarColoring barColoring = BarColoring;
			// Save into colour info object so we can use it if we flip the colouring method.
			_colorInfo.CustomColoring = barColoring;
			if (barColoring != null)
			{
				ColorBox[] customColorBox = new ColorBox[4] { colorBox1, colorBox2, colorBox3, colorBox4 };
				// For example, a colouring with two colours takes boxes 1 and 2 into Colors[0] and
				// Colors[1], box 3 into DefaultColor, and ignores box 4; with four or more colours
				// no box reaches DefaultColor.
				for (int i = 0; i < 4; i++)
				{
					if (i < barColoring.Colors.Count)
					{
						barColoring.Colors[i].Color = customColorBox[i].Color;
					}
					// The default color is at the end of the list.
					else if (i == barColoring.Colors.Count)
					{
						barColoring.DefaultColor = customColorBox[i].Color;
					}
				}
			}
		}

		/// <summary>
		/// The colour method has changed, resetup bar colours.
		/// </summary>
		private void ColorMethod_Changed(object sender, EventArgs e)
		{
			// Ignore if we just switched indicators.
			if (_suppressMethodChange)
			{
				// Also skips the indicator combo's own SelectedIndexChanged during loading.
				return;
			}
			// Must come before PropertyChanged so that the boxes already hold the new method's
			// colours when GetColors copies them.
			UpdateColorMethod();
			// Need to update the color info object since it is what PropertyChanged()
			// will used when deciding between candle properties or bar coloring.
			_colorInfo.Method = ColorMethod;
			// Note 1: This will result in the original colorinfo method being overwritten
			// with the updated values.
			// Note 2: This resets custom coloring in _colorinfo so that it can be changed.
			PropertyChanged();
		}

		/// <summary>
		/// Updates the current colour method.
		/// </summary>
		private void UpdateColorMethod()
		{
			// Exactly one of these is normally true; the flags are read once so the branches below
			// see a single consistent state.
			bool c1 = radioColorSingle.Checked;
			bool c2 = radioColorPriceChange.Checked;
			bool c3 = radioColorHLIO.Checked;
			bool c4 = radioColorHLTrend.Checked;
			bool c5 = radioColorCloseVsOpen.Checked;
			bool c6 = radioColorCustom.Checked;
			bool c7 = radioColorAlternate.Checked;

			cmbIndicators.Enabled = c6;

			if (c6) 
			{
				BarColoring barColoring = BarColoring;
				if (barColoring != null)
				{
					// The extra slot is the default colour. For example, two named colours give
					// totalColors 3: boxes 1 and 2 show names from GetName, box 3 shows
					// "Default:", box 4 is hidden.
					int totalColors = barColoring.Colors.Count + 1;
					ColorBox[] customColorBox = new ColorBox[4] { colorBox1, colorBox2, colorBox3, colorBox4 };
					Label[] customColorLabel = new Label[4] { lblColor1, lblColor2, lblColor3, lblColor4 };
					for (int i = 0; i < 4; i++)
					{
						customColorBox[i].Visible = totalColors > i;
						customColorLabel[i].Visible = totalColors > i;
						if (totalColors == i + 1)
						{
							customColorLabel[i].Text = "Default:";
							customColorBox[i].Color = barColoring.DefaultColor;
						}
						else if (totalColors > i + 1)
						{
							customColorLabel[i].Text = barColoring.GetName(i) + ":";
							customColorBox[i].Color = barColoring.Colors[i].Color;
						}
					}
				}
			}
			else 
			{
				// Box 2 is hidden only for single colour; box 3 shows for the inside/outside,
				// price change and close-versus-open methods; box 4 only for inside/outside.
				colorBox2.Visible = !c1;
				lblColor2.Visible = !c1;
				colorBox3.Visible = c3 | c2 | c5;
				lblColor3.Visible = c3 | c2 | c5;
				colorBox4.Visible = c3;
				lblColor4.Visible = c3;

				if (c1 | c7)
				{
					lblColor1.Text = "Colour:";
					lblColor2.Text = "Alternate:";
				}
				else if (c2 | c5)
				{
					lblColor1.Text = "Up:";
					lblColor2.Text = "Down:";
					lblColor3.Text = "Same:";
				}
				else if (c4)
				{
					lblColor1.Text = "Higher:";
					lblColor2.Text = "Lower:";
				}
				else if (c3)
				{
					lblColor1.Text = "Higher:";
					lblColor2.Text = "Lower:";
					lblColor3.Text = "Inside:";
					lblColor4.Text = "Outside:";
				}

				// If we're toggling back to the original colouring method
				// we use the original colours otherwise just create a new
				// set of colours appropriate for the new colouring method.
				if (_original.Method == ColorMethod)
				{
					UseOriginalColors();
				}
				else
				{
					// The contrast of the pane background is the neutral colour; darkTheme only
					// records whether that contrast colour is black.
					Color backColour = DrawInfo.ContrastColorRaw(_paneBackColor);
					bool darkTheme = backColour == Color.Black;
					Color positiveColour = darkTheme ? Color.Green : Color.LimeGreen;

					if (c1)
					{
						colorBox1.Color = backColour;
					}
					if (c7)
					{
						colorBox1.Color = darkTheme ? Color.DarkBlue : Color.Blue;
						colorBox2.Color = darkTheme ? Color.DarkRed : Color.Red;
					}
					if (c2 | c4 | c5)
					{
						colorBox1.Color = positiveColour;
						colorBox2.Color = Color.Red;
						colorBox3.Color = backColour;
					}
					if (c4)
					{
						colorBox1.Color = positiveColour;
						colorBox2.Color = Color.Red;
					}
					if (c3)
					{
						colorBox1.Color = positiveColour;
						colorBox2.Color = Color.Red;
						colorBox3.Color = Color.Blue;
						colorBox4.Color = backColour;
					}
				}
			}
		}

		/// <summary>
		/// Copies the original colour info into the selected colours and updates the style
		/// colours with the currently chosen values.
		/// </summary>
		private void UseOriginalColors()
		{
			// Take values from backup.
			colorBox1.Color = _original.Up;
			colorBox2.Color = _original.Down;
			colorBox3.Color = _original.Inside;
			colorBox4.Color = _original.Outside;
			// The simple method keeps its colour in Simple rather than Up, so box 1 is overwritten
			// with it.
			if (_original.Method == IntervalColorMethod.Simple)
			{
				colorBox1.Color = _original.Simple;
			}
			// Setting the check box fires chkCandleBorder_CheckedChanged, which runs
			// PropertyChanged again.
			if (_originalCandle != null)
			{
				// Use backup.
				chkCandleBorder.Checked = _originalCandle.CandleBorder;
				colorBoxStick.Color = _originalCandle.ColorBorder;
				chkFillAllCandles.Checked = _originalCandle.FillAllCandles;
				trackBarTransparent.Value = _originalCandle.TransparentOpacity;
			}
		}

		/// <summary>
		/// Update the enable state of stick colour box if "colour borders separately" is enabled/disabled.
		/// </summary>
		private void chkCandleBorder_CheckedChanged(object sender, EventArgs e)
		{
			// The stick colour can only be edited while the border option is ticked.
			colorBoxStick.Enabled = chkCandleBorder.Checked;
			PropertyChanged();
		}

		/// <summary>
		/// Sets/gets the currently chosen bar colouring method.
		/// </summary>
		private IntervalColorMethod ColorMethod
		{
			get 
			{
				// Checked in a fixed order; when no radio is checked, as can happen in the middle
				// of the setter below, Simple is returned.
				if (radioColorCloseVsOpen.Checked) 
				{
					return IntervalColorMethod.CloseVsOpen;
				}
				if (radioColorHLIO.Checked) 
				{
					return IntervalColorMethod.HighLowInsideOutside;
				}
				if (radioColorHLTrend.Checked) 
				{
					return IntervalColorMethod.HighLowTrend;
				}
				if (radioColorPriceChange.Checked) 
				{
					return IntervalColorMethod.PriceChange;
				}
				if (radioColorCustom.Checked) 
				{
					return IntervalColorMethod.CustomColoring;
				}
				if (radioColorAlternate.Checked) 
				{
					return IntervalColorMethod.Alternate;
				}
				return IntervalColorMethod.Simple;
			}
			set 
			{
				// Each assignment can fire CheckedChanged, and Windows Forms also unchecks sibling
				// radios, so ColorMethod_Changed may run several times before all seven are set.
				radioColorHLIO.Checked = value == IntervalColorMethod.HighLowInsideOutside;
				radioColorPriceChange.Checked = value == IntervalColorMethod.PriceChange;
				radioColorCloseVsOpen.Checked = value == IntervalColorMethod.CloseVsOpen;
				radioColorSingle.Checked = value == IntervalColorMethod.Simple;
				radioColorHLTrend.Checked = value == IntervalColorMethod.HighLowTrend;
				radioColorCustom.Checked = value == IntervalColorMethod.CustomColoring;
				radioColorAlternate.Checked = value == IntervalColorMethod.Alternate;

			}
		}

		/// <summary>
		/// Populates the combo with a list of plots that have custom colouring.
		/// </summary>
		private void PopulateCustomColorPlots()
		{
			// Both lists are cleared together to keep combo items and colourings aligned by index.
			cmbIndicators.Items.Clear();
			_customColorPlots.Clear();
			foreach (var obj in _chart.ChartPanes)
			{
				// ChartPanes is enumerated untyped, so each item is cast; a non-pane item would
				// throw here.
				ChartPane pane = (ChartPane)obj;

				foreach (Widget widget in pane.Widgets)
				{
					// Plot widgets can have custom colouring.
					if (widget is IndicatorPlot)
					{
						IndicatorPlot plot = (IndicatorPlot)widget;
						// Only plots that supply a bar colouring are listed; the combo shows the
						// formula description, which need not be unique.
						if (plot.BarColoring != null)
						{
							cmbIndicators.Items.Add(plot.FormulaDataSet.Formula.Description);
							_customColorPlots.Add(plot.BarColoring);
						}
					}
				}
			}
			// Show custom colouring option only if we've got some plot to use.
			bool anyColoring = _customColorPlots.Count > 0;
			// With no candidate plots the combo is hidden and the indicator option cannot be
			// chosen.
			cmbIndicators.Visible = anyColoring;
			radioColorCustom.Enabled = anyColoring;
			radioColorCustom.Text = "Use an indicator" + (anyColoring ? ":" : "");
		}
		#endregion
	}
}
