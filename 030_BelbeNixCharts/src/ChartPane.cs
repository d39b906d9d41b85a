/*
 * Manages one pane of a chart. It owns the pane's widgets, a value-axis collection whose base axis
 * is shared by a left and a right axis painter, a title bar, and close, maximise and sync buttons
 * placed on the chart control. Paint sets plot ranges and axis scales first, then draws
 * background, axes, grid, widgets and right-axis tags in a fixed order. As part of that pass it
 * rebuilds floating HTML reports for indicator plots whose formula carries a report attribute, and
 * each report's window position and size are kept in a small per-index file that is read on open
 * and written on close. The price pane also hosts a HUD control, and tooltips and clicks go
 * through a hit test that narrows candidates by shrinking the hit radius.
 */
#region Namespaces

using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Runtime.Serialization;
using System.Security.Permissions;

using BelbeNix;
using BelbeNix.Common;
using BelbeNix.Data;
using Period = BelbeNix.Data.Period;
using BelbeNix.Controls;
using BelbeNix.Utils;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;

#endregion

namespace BelbeNix.Charts
{
	#region ChartPane class
	/// <summary>
	/// Serialised through ISerializable: GetObjectData and the protected constructor hand field
	/// handling to the Serialization helper, while the NonSerialized fields hold run-time UI
	/// objects that AddFormControls and the report code create again.
	/// </summary>
	[Serializable]
	public class ChartPane : Pane, ISerializable
	{
		#region Fields

		/// <summary>
		/// Both painters are built on the same base ValueAxis in the constructor; the right one
		/// draws grid lines and every axis tag drawn in Paint and PaintCrosshair.
		/// </summary>
		private ValueAxisPainter _leftAxisPainter;
		private ValueAxisPainter _rightAxisPainter;
		/// <summary>
		/// Holds every value axis of the pane, starting with the base axis; Paint auto-scales each
		/// one and UpdateDrag passes vertical moves to those that allow dragging.
		/// </summary>
		private ValueAxisCollection _valueAxes;
		private WidgetCollection _widgets;

        /// <summary>
        /// When false, indicator reports are still built and updated during Paint but are not
        /// brought on screen.
        /// </summary>
        [NonSerialized] public bool showIndicatorReport = true;
        /// <summary>
        /// Read by the report's Closed handler: when true, and the close was not caused by removing
        /// the widget, closing the report also removes its indicator widget. The handler sets it
        /// back to true afterwards.
        /// </summary>
        public bool reallyCloseIndicatorReport = true;
		private PaneTitleBar _titleBar;
		[NonSerialized] private ButtonEx cmdClose;
		[NonSerialized] private ButtonEx cmdMaximise;	
		[NonSerialized] private ButtonEx cmdChartSync;

		[NonSerialized] private ToolTip toolTip;
		[NonSerialized] public bool FadeFound;

        /// <summary>
        /// Selects the file ind{index}.dat under the user data path where the report window's
        /// position and size are kept.
        /// </summary>
        [NonSerialized] public int indReportIndex = 0;

        /// <summary>
        /// Button images shared by every pane; CheckBitmaps fills all of them once, on the first
        /// AddFormControls call.
        /// </summary>
        private static Bitmap bmpMaximise;
		private static Bitmap bmpRestore;
		private static Bitmap bmpClose;
		private static Bitmap bmpCloseDisabled;
		private static Image bmpLink;
		private static Image bmpUnlink;
		/// <summary>
		/// Set by removeIndicatorReportByWidget so that the Closed handler skips removing a widget
		/// that is already being removed; cleared again when that handler ends.
		/// </summary>
		public bool CloseReportWhileWidgetRemoved;
        /// <summary>
        /// Created only for the chart's price pane, by addDataPanel; stays null on every other
        /// pane.
        /// </summary>
        [NonSerialized] ChartHUDControl hudPanel = null;
        /// <summary>
        /// Widget whose right-axis tags are drawn a second time after all others so they sit on
        /// top; set by checkIfNeedToBeRedrawOnTop from the selection and kept after the selection
        /// clears.
        /// </summary>
        private Widget _widgetTagOnTop;

		#endregion
		#region Constructor

		/// <summary>
		/// Builds a pane with one base value axis shared by the axis collection and both painters,
		/// so scaling that axis moves both margins together. When the chart already has a price
		/// pane, its background colour and grid pens are copied; the pens are cloned so later edits
		/// to one pane's grid style do not change the other's.
		/// </summary>
		public ChartPane(Chart chart) : base(chart)
		{
			_titleBar = new PaneTitleBar(this);
			_widgets = new WidgetCollection(this);

			ValueAxis baseValueAxis = new ValueAxis(this);
			_valueAxes = new ValueAxisCollection(this, baseValueAxis);
			_leftAxisPainter = new ValueAxisPainter(this, baseValueAxis);
			_rightAxisPainter = new ValueAxisPainter(this, baseValueAxis);

			_rightAxisPainter.ShowGridLines = true;

			if (chart.PricePane != null)
			{
				BackColor = chart.PricePane.BackColor;
				_leftAxisPainter.GridPen = chart.PricePane.LeftAxisPainter.GridPen.Clone();
				_rightAxisPainter.GridPen = chart.PricePane.RightAxisPainter.GridPen.Clone();
			}

			// New panes start stackable; the Stackable getter still refuses for the price pane and
			// for panes whose first plot is not stacked.
			_stackable = true;
		}
        /// <summary>
        /// Disposes every widget the pane owns before disposing the pane itself.
        /// </summary>
        public override void Dispose()
        {

            if(Widgets != null) foreach(Widget w in Widgets) w.Dispose();

            base.Dispose();
        }

		/// <summary>
		/// Restores fields through the Serialization helper, then reads _stackable on its own; a
		/// stream without that entry makes GetBoolean throw SerializationException, which is caught
		/// so the pane falls back to stackable.
		/// </summary>
		protected ChartPane( SerializationInfo info, StreamingContext context ) : base( info, context )
		{
            Serialization.DeSerialize(this, info, context, typeof(ChartPane));

            try
            {
                this._stackable = info.GetBoolean("_stackable");
            }
            catch (SerializationException e)
            {
                _stackable = true;
            }
		}


		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base Pane data is written before this class's fields, matching the order the
			// deserialising constructor reads them back.
			base.GetObjectData(info, context);
            Serialization.Serialize(this, info, context, typeof(ChartPane));
		}

		/// <summary>
		/// Creates the shared button images once per process; the null test on bmpMaximise is the
		/// only guard, so all six are always set together. Glyph images are first drawn with fonts,
		/// then replaced by resource bitmaps chosen by display scale and resized to 8 pixels times
		/// that scale.
		/// </summary>
		private static void CheckBitmaps()
		{
			if (bmpMaximise != null)
				return;

            int rm = 0;
			bmpMaximise = new Bitmap(16 + rm, 14 + rm);
			bmpRestore  = new Bitmap(16 + rm, 14 + rm);
			bmpClose = new Bitmap(16 + rm, 14 + rm);
			bmpCloseDisabled = new Bitmap(16 + rm, 14 + rm);
            bmpLink = new Bitmap(16 + rm, 14 + rm);
            bmpUnlink = new Bitmap(16 + rm, 14 + rm);

            // The resource loads at the end of this method assign all six fields again, so the
            // images the buttons show are the resource bitmaps.
            using (Font font = new Font("Marlett", 7.75f))
			{
				using (Graphics mg = Graphics.FromImage(bmpMaximise))
				using (Graphics rg = Graphics.FromImage(bmpRestore))
				using (Graphics cg1 = Graphics.FromImage(bmpClose))
				using (Graphics cg2 = Graphics.FromImage(bmpCloseDisabled))
				using (StringFormat fmt = new StringFormat())
				{
					mg.DrawString("1", font, SystemBrushes.ControlText, 0, 1);
					rg.DrawString("2", font, SystemBrushes.ControlText, 0, 1);
					cg1.DrawString("r", font, SystemBrushes.ControlText, 0, 1);
					ControlPaint.DrawStringDisabled(cg2, "r", font, SystemColors.Control,
						new Rectangle(0, 1, 14, 12), fmt);
				}
			}
            using (Font font = new Font("Arial", 23))
            using (Font fontSpace = new Font("Calibri", 23))
            {
                using (Graphics mg = Graphics.FromImage(bmpLink))
                using (Graphics rg = Graphics.FromImage(bmpUnlink))            
                using (StringFormat fmt = new StringFormat())
                {
                    SolidBrush brushClickOn =  new SolidBrush(ColorTranslator.FromHtml("#3399FF"));
                    rg.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                    rg.DrawString("◦", fontSpace, SystemBrushes.ControlText, -4, -13);
                    object size = mg.MeasureString("•", font);
                    Size side = new Size(16, 16);
                    mg.DrawString("•", font, brushClickOn, -3, -10);
                }
            }


            // Picks the resource variant by scale: below 1.5 uses _8, from 1.5 up to 2 uses _16,
            // above 2 uses _32. For example dpiScale 1.25 gives "_8" and a 10-pixel square, while
            // 2.5 gives "_32" scaled down to 20 pixels.
            int scale = 8;
            if (BelbeNix.Common.Utils.dpiScale >= 1.5) { 
                if(BelbeNix.Common.Utils.dpiScale <= 2)scale = 16;
                else scale = 32;
            }
            string ext = "_" + scale;
            if (scale == 0) ext = "";

            // Final image side in pixels, 8 at 100 percent scaling, truncated to int where it is
            // used.
            float baseSize = 8 * BelbeNix.Common.Utils.dpiScale;

            // Each name plus suffix must exist in Resource1; the Bitmap(Image, Size) constructor
            // rescales the loaded variant to baseSize on both sides.
            bmpMaximise = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("Rectagular"+ext), new Size((int)baseSize, (int)baseSize));
            bmpRestore = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("restore"+ext), new Size((int)baseSize, (int)baseSize));
            bmpCloseDisabled = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("Cross"+ext), new Size((int)baseSize, (int)baseSize));
            bmpClose = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("CrossBold"+ext), new Size((int)baseSize, (int)baseSize));
            bmpLink = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("Filled_Circle"+ext), new Size((int)baseSize, (int)baseSize));
            bmpUnlink = new Bitmap((Bitmap)Resource1.ResourceManager.GetObject("Circle"+ext), new Size((int)baseSize, (int)baseSize));
        }

        /// <summary>
        /// Adds the HUD only to the price pane and only once; it sits just right of the left axis
        /// margin and below the title bar, and is hidden at once when the ShowChartHUD preference
        /// is off.
        /// </summary>
        private void addDataPanel()
        {
            if (hudPanel == null && this == this.Chart.PricePane)
            {
                hudPanel = new ChartHUDControl(this);
                hudPanel.Location = new Point(LeftAxisPainter.Margin.Right, TitleBar.Height);
                this.Chart.ChartControl.Controls.Add(hudPanel);
                if (!Preferences.ShowChartHUD) setHUD_Visible(false);
            }
        }
        /// <summary>
        /// The preference overrides the request: with ShowChartHUD off the HUD is hidden and its
        /// ShowHUD flag cleared, whatever toVisible says. Otherwise Visible is written only when it
        /// actually changes.
        /// </summary>
        public void setHUD_Visible(bool toVisible)
        {
            if (!Preferences.ShowChartHUD)
            {
                toVisible = false;
                if (hudPanel != null) hudPanel.Visible = toVisible;
                if (hudPanel != null) hudPanel.ShowHUD = false;
                return;
            }
            if (hudPanel != null && hudPanel.Visible != toVisible) hudPanel.Visible = toVisible;
        }
        /// <summary>
        /// Forwards to the HUD, so the HUD must already exist: this pane must be the price pane and
        /// AddFormControls must have run.
        /// </summary>
        public void removeHUD_By_Pane(Pane pane)
        {
            hudPanel.RemoveHudItemsWithPane(pane);
        }
        public void removeHUD_By_Widget(Widget w)
        {
            hudPanel.RemoveHudItemsWithWidget(w);
        }
        /// <summary>
        /// Same precondition as the HUD forwarding methods above: hudPanel is read directly.
        /// </summary>
        public bool isMouseInHUD()
        {
            return hudPanel.isMouseInThisControl();
        }
        /// <summary>
        /// Creates the pane's buttons and tooltip and adds them to the chart control. CheckBitmaps
        /// must run first because the buttons take the shared images when created, and
        /// CheckControlPositions runs before the buttons are added so they appear already sized and
        /// placed.
        /// </summary>
        public override void AddFormControls()
		{
			CheckBitmaps();

            addDataPanel();

            // Tooltips appear with no delay and stay up for 15 seconds.
            toolTip = new ToolTip();
			toolTip.ShowAlways = true;
            toolTip.AutomaticDelay = 0;
            toolTip.AutoPopDelay = 15000;
            toolTip.InitialDelay = 0;
			toolTip.Active = true;

			cmdClose = new ButtonEx();
			cmdClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cmdClose.BackColor = Color.Transparent;
			cmdClose.Size = new System.Drawing.Size(17,17);
			cmdClose.Click += new EventHandler(cmdClose_Click);
			cmdClose.MouseHover += new EventHandler(cmdClose_MouseHover);
            
			cmdClose.Selectable = false;
			cmdClose.IgnoreKeyboard = true;
			// The close button follows Removable, and its image shows the enabled or disabled
			// state; the Removable setter keeps Enabled in step later and CheckControlPositions
			// fixes the image.
			cmdClose.Enabled = this.Removable;
			cmdClose.Image = cmdClose.Enabled ? bmpClose : bmpCloseDisabled;

			cmdMaximise = new ButtonEx();
			cmdMaximise.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cmdMaximise.BackColor = Color.Transparent;
			cmdMaximise.Size = new System.Drawing.Size(17,17);
			cmdMaximise.Image = Maximised ? bmpRestore : bmpMaximise;
			cmdMaximise.Click += new EventHandler(cmdMaximise_Click);
			cmdMaximise.MouseHover += new EventHandler(cmdMaximise_MouseHover);
			cmdMaximise.Selectable = false;

			cmdChartSync = new ButtonEx();
			cmdChartSync.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cmdChartSync.BackColor = Color.Transparent;
			cmdChartSync.Size = new System.Drawing.Size(17,17);
			// Image and tooltip of the sync button reflect the chart-wide ChartSync flag;
			// cmdChartSync_Changed refreshes both after the flag flips.
			cmdChartSync.Image = (this.Chart.ChartSync) ? bmpLink : bmpUnlink;
            cmdChartSync.Padding = new Padding(0);
			cmdChartSync.Click += new EventHandler(cmdChartSync_Click);
			cmdChartSync.Selectable = false;

			CheckControlPositions();

			Chart.ChartControl.Controls.Add(cmdClose);
			Chart.ChartControl.Controls.Add(cmdMaximise);
			Chart.ChartControl.Controls.Add(cmdChartSync);

			toolTip.SetToolTip(cmdClose, "Close This Pane");
			toolTip.SetToolTip(cmdMaximise, "Maximise This Pane");
			toolTip.SetToolTip(cmdChartSync, (this.Chart.ChartSync) ? "Click to UnSync Chart": "Click to Sync Chart");
		}

		/// <summary>
		/// Detaches, removes and disposes the close and maximise buttons, then closes any open
		/// indicator report; the report's Closed handler then saves its position and may remove its
		/// widget.
		/// </summary>
		public override void RemoveFormControls()
		{
			cmdClose.Click -= new EventHandler(cmdClose_Click);
			Chart.ChartControl.Controls.Remove(cmdClose);
			cmdClose.Dispose();
			cmdClose = null;

			cmdMaximise.Click -= new EventHandler(cmdMaximise_Click);
			Chart.ChartControl.Controls.Remove(cmdMaximise);
			cmdMaximise.Dispose();
			cmdMaximise = null;            

            if (_indicatorReport != null) _indicatorReport.Close();
		}

		private void cmdClose_Click(object sender, EventArgs e)
		{
			// Closing a pane means removing it from the chart's pane collection;
			// indicatorReport_Closed also calls this when the last widget has gone.
			Chart.Panes.Remove(this);
		}

		private void cmdMaximise_Click(object sender, EventArgs e)
		{
			// Toggles the maximised state and swaps image and tooltip so the button always offers
			// the opposite action.
			this.Maximised = !this.Maximised;
			cmdMaximise.Image = (this.Maximised) ? bmpRestore : bmpMaximise;
			toolTip.SetToolTip(cmdMaximise, (!this.Maximised) ? "Maximise This Pane" : "Minimise");
		}

		private void cmdChartSync_Click(object sender, EventArgs e)
		{
			// Only flips the chart-wide flag; the button's image and tooltip are refreshed by
			// cmdChartSync_Changed or CheckControlPositions.
			this.Chart.ChartSync = !this.Chart.ChartSync ;
		}

		public void cmdChartSync_Changed()
		{
			cmdChartSync.Image = (this.Chart.ChartSync) ? bmpLink : bmpUnlink;
			toolTip.SetToolTip(cmdChartSync, (this.Chart.ChartSync) ? "Click to UnSync Chart": "Click to Sync Chart");
		}

		private void cmdClose_MouseHover(object sender, EventArgs e)
		{
			// Forces the default arrow cursor over the button, whatever cursor the chart control
			// is showing.
			cmdClose.Cursor = Cursors.Default;
		}

		private void cmdMaximise_MouseHover(object sender, EventArgs e)
		{
			cmdMaximise.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Lays out the three title-bar buttons right to left from the chart's right edge at the
		/// pane's top. Each property is written only when it differs, and a button is hidden before
		/// it moves and shown only after its location and image are set. For chart width 800 and
		/// 17-pixel buttons, close sits at x 783, maximise at 768 and sync at 751.
		/// </summary>
		public override void CheckControlPositions()
		{
			// Adjust control size and location
			bool newShownState = Visible && _titleBar.Visible;

            // On scaled displays the buttons are squares fitting three across the right margin: a
            // margin 62 pixels wide gives (62 - 2) / 3 = 20-pixel buttons.
            if (BelbeNix.Common.Utils.dpiScale > 1)
            {
                int size = (RightAxisPainter.MarginArea.Width - 2) / 3;
                cmdChartSync.Size = new Size(size, size);
                cmdClose.Size = cmdChartSync.Size;
                cmdMaximise.Size = cmdChartSync.Size;
            }

            if (cmdClose != null)
            {
                Point loc = new Point(Chart.Width - cmdClose.Size.Width,Top - 1);
                if (!newShownState && cmdClose.Visible) cmdClose.Visible = newShownState;
                if (cmdClose.FlatStyle != FlatStyle.Standard) cmdClose.FlatStyle = FlatStyle.Standard;
                if (cmdClose.Location != loc) cmdClose.Location = loc;
                // Comparing the image with bmpClose detects a stale picture after Enabled changed,
                // for example through the Removable setter.
                if (cmdClose.Enabled != (cmdClose.Image == bmpClose)) cmdClose.Image = cmdClose.Enabled ? bmpClose : bmpCloseDisabled;
                if (newShownState && !cmdClose.Visible) cmdClose.Visible = newShownState;
            }

            if (cmdMaximise != null)
            {
                Point loc = new Point(Chart.Width - cmdMaximise.Size.Width - cmdClose.Size.Width + 2, Top - 1);
                if (!newShownState && cmdMaximise.Visible) cmdMaximise.Visible = newShownState;
                if (cmdMaximise.FlatStyle != FlatStyle.Standard) cmdMaximise.FlatStyle = FlatStyle.Standard;
                if (cmdMaximise.Location != loc) cmdMaximise.Location = loc;
                // Same check for maximise: the image must be bmpRestore exactly when the pane is
                // maximised.
                if (Maximised != (cmdMaximise.Image == bmpRestore)) cmdMaximise.Image = Maximised ? bmpRestore : bmpMaximise;
                if (newShownState && !cmdMaximise.Visible) cmdMaximise.Visible = newShownState;
            }

			if (cmdChartSync != null)
			{
				// The sync button has its own visibility rule: only the pane holding the primary
				// price plot shows it, and only while the chart enables it; the title bar state is
				// not considered here.
				newShownState = this.Chart.PrimaryPricePlot.Pane == this &&  this.Chart.ChartSyncBtnEnableState;

				Point loc = new Point(Chart.Width - cmdChartSync.Size.Width -
					cmdMaximise.Size.Width - cmdClose.Size.Width + 2, Top - 1);
				
                if (!newShownState && cmdChartSync.Visible)
                    cmdChartSync.Visible = newShownState;
				
                if (cmdChartSync.FlatStyle != FlatStyle.Standard)
                    cmdChartSync.FlatStyle = FlatStyle.Standard;
				
                if (cmdChartSync.Location != loc)
                    cmdChartSync.Location = loc;

                if (this.Chart.ChartSync != 
				    (cmdChartSync.Image == bmpLink))
				{
					cmdChartSync.Image = this.Chart.ChartSync ? bmpLink : bmpUnlink;
                }

                if (newShownState && !cmdChartSync.Visible) 
					cmdChartSync.Visible = newShownState;
			}        
		}

		#endregion
		#region Properties

		public PaneTitleBar TitleBar
		{
			get { return _titleBar; }
		}

		public WidgetCollection Widgets
		{
			get { return _widgets; }
		}

        public override string TypeName{get{return "Chart Pane";}}

		public override bool FixedHeight
		{
			get { return false; }
		}

		/// <summary>
		/// A pane can shrink to its title bar height less one pixel, or to nothing when the title
		/// bar is hidden.
		/// </summary>
		public override int MinHeight
		{
			get
			{
				if (!TitleBar.Visible)
					return 0;
				return TitleBar.Height-1;
			}
		}

		/// <summary>
		/// Besides setting the height, records it as the chart's stacked height, but only when the
		/// chart is in stacked view, this pane is Shownable, is not the price pane and is the
		/// active tab.
		/// </summary>
		public override int Height
		{
			get { return base.Height; }
			set
			{
				base.Height = value;
				if(this.Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked && Shownable && this != this.Chart.PricePane && this.Chart.TabPane!=null && this.Chart.TabPane.ActivePane == this)
					this.Chart.StackedPaneHeight = value;
			}
		}
		
        /// <summary>
        /// Builds "name - symbol - period" from the first plot. The name falls back from RawName to
        /// the first plot's short name and then to base.Name, and the suffix is added only when a
        /// plot supplied a symbol. For example an empty RawName and a first plot "MACD" on symbol
        /// "ABC" give "MACD - ABC - " followed by the period text.
        /// </summary>
        public string DisplayName
		{
			get
			{
				string symbol = "";
				string period = "";
				if (Widgets.Plots.Count > 0)
				{
					symbol = Widgets.Plots[0].DataSet.Symbol;
					period = PeriodInfo.ToString(Widgets.Plots[0].Period);
				}

				string name = RawName;

				if (name == null || name.Length == 0)
					if (Widgets.Plots.Count > 0)
						name = Widgets.Plots[0].ShortName;

				if (name ==null || name.Length == 0)
					name = base.Name;

				if (symbol.Length > 0)
					return name + " - " + symbol + " - " + period;                    
				else
					return name;
			} 
		}

		public ValueAxisPainter LeftAxisPainter{get{return _leftAxisPainter;}}
		public ValueAxisPainter RightAxisPainter{get{return _rightAxisPainter;}}

		public ValueAxisCollection ValueAxes
		{
			get { return _valueAxes; }
		}
		#endregion

		/// <summary>
		/// Shows or hides the sync button straight from the chart flag; unlike
		/// CheckControlPositions it does not check which pane holds the primary price plot.
		/// </summary>
		public void setEnableChartSyncBtn()
		{
			this.cmdChartSync.Visible = this.Chart.ChartSyncBtnEnableState;
		}

		#region Properties (Inherited)

		/// <summary>
		/// Only a real change is applied; it enables or disables both the close and maximise
		/// buttons, and CheckControlPositions later brings the close image in line.
		/// </summary>
		public override bool Removable
		{
			get
			{
				return base.Removable;
			}
			set
			{
				if (base.Removable != value)
				{
					base.Removable = value;
					if (cmdClose != null)
						cmdClose.Enabled = value;
					if (cmdMaximise != null)
						cmdMaximise.Enabled = value;
				}
			}
		}

        #endregion
		/// <summary>
		/// Derived rather than stored: false for the price pane, false when _stackable is off, and
		/// otherwise the first plot's Stacked flag, or true when the pane has no plots. Setting it
		/// only shows an error message and changes nothing.
		/// </summary>
		public override bool Stackable
		{
			get 
            {
                bool isPlotStacked = true;
                if (_widgets.Plots.Count > 0) isPlotStacked = _widgets.Plots[0].Stacked;

                return (this != Chart.PricePane) && _stackable && isPlotStacked; 
            }
            set { MessageBox.Show("error: set chartpane's stackable");}
		}

		/// <summary>
		/// Returns the chart control's live selection, or a fresh empty set when the pane is not
		/// attached, so callers can test membership without null checks.
		/// </summary>
		private BelbeNix.Collections.ISet SelectedWidgets
		{
			get
			{
				if (this.Chart != null && this.Chart.ChartControl != null)
					return this.Chart.ChartControl.SelectedWidgets;

				return new BelbeNix.Collections.Set();
			}
		}

		/// <summary>
		/// Same fallback as SelectedWidgets: an empty set when there is no chart control.
		/// </summary>
		private BelbeNix.Collections.ISet ForegroundWidgets
		{
			get
			{
				if (this.Chart != null && this.Chart.ChartControl != null)
					return this.Chart.ChartControl.ForegroundWidgets;

				return new BelbeNix.Collections.Set();
			}
		}

        /// <summary>
        /// Draws the whole pane in layers. Ranges and axis scales are set first because every later
        /// step maps values through the axes; background, axes and vertical grid follow, then
        /// widgets clipped to the draw area, cycle arcs, right-axis tags clipped to the margin, and
        /// finally the calculating label, title bar and HUD refresh. Indicator reports are rebuilt
        /// during the tag loop.
        /// </summary>
        public override void Paint(DrawInfo di)
        {
            Graphics g = di.Graphics;

            Rectangle area = DrawArea;

            // Determine ranges of plot
            foreach (Plot plot in Widgets.Plots)
            {
                // Percent-mode settings are copied only onto price plots, and percent mode is
                // switched on only for the price pane.
                plot.DetermineRange();
                if (plot is PricePlot)
                {
                    plot.isPercentMode = Chart.isPercentMode && this == Chart.PricePane;
                    plot.percentStartDate = Chart.PercentStartDate;
                    plot.PercentShowSector = Chart.PercentShowSector;
                }
            }
            PaintTrainingModeBg(di);


            // Runs after every plot's DetermineRange so auto scaling sees fresh ranges;
            // SetPhysicalBounds then maps each axis onto the draw area's vertical span.
            foreach (ValueAxis valueAxis in ValueAxes)
            {
                valueAxis.ApplyAutoScale();
                valueAxis.SetPhysicalBounds(area.Top, area.Bottom);
            }

            if (Chart.SharedRibbon != null)
                Chart.SharedRibbon.PaintBackground(di, this);

            LeftAxisPainter.Paint(di);
            RightAxisPainter.Paint(di);

            // draw all vertical grid lines first
            TimeAxis.TimeDrawCache.PaintGrid(di, this);
            PaintTrainingModeLine(di);

            if (Chart.SharedRibbon != null && TimeAxis == Chart.SharedRibbon.TimeAxis)
                Chart.SharedRibbon.PaintSharedDivs(di, this);

            // Everything up to here may draw in the margins; from here on widgets are confined to
            // the draw area.
            g.SetClip(area);

            DrawEgg(di);

            // Foreground widgets are skipped here except during image capture, so captured images
            // still contain them. When a triangle widget is in the foreground, every triangle
            // widget is skipped in the same way. In percent mode on the price pane only styled
            // plots are drawn.
            BelbeNix.Collections.ISet foreground = ForegroundWidgets;
            bool mFoundTriangle = ChartControl.TypeInSet(foreground, typeof(WormaldTriangleWidget));
            foreach (Widget widget in Widgets)
            {
               
                if (foreground.Contains(widget) && !di.ImageCapture) continue;
                if (widget == null || !widget.Visible) continue;
                if (mFoundTriangle && widget is WormaldTriangleWidget && !di.ImageCapture) continue;


                if (Chart.isPercentMode && this == Chart.PricePane)
                {
                    if (widget is StyledPlot) widget.Paint(di);
                    else continue;
                }
                else widget.Paint(di);
            }
           
            // draw cycle analysis over all widgets
            bool showCycleArcs = true;
            // Cycle arcs are drawn after all widgets so they lie on top, unless a cycle analysis
            // widget is in the foreground.
            foreach(Widget w in foreground) { if(w is CycleAnalysisWidget) showCycleArcs = false; }
            if (showCycleArcs){
                CycleAnalysisWidget.PaintArcs(di, this);
            }

            // Recomputed during the tag pass: drawTagRightAxis makes it true when any drawn tag
            // has a non-zero fade.
            FadeFound = false;
            g.SetClip(RightAxisPainter.MarginArea);
            bool reDraw = false;
            // Every widget's tags are drawn in list order; reDraw stays true once any widget asks
            // for it, and then the remembered widget's tags are drawn once more so they cover the
            // others.
            foreach (Widget widget in Widgets)
            {
                bool reDrawTag = false;
                drawTagRightAxis(di, widget, out reDrawTag);
                if (reDrawTag) reDraw = reDrawTag;

                // Indicator plots whose formula has a report attribute refresh their report window
                // on every paint.
                if (widget is IndicatorPlot)
                {
                    IndicatorPlot ip = (IndicatorPlot)widget;
                    if (ip.FormulaDataSet.Formula != null && ip.FormulaDataSet.Formula.Attributes.ContainsKey("report"))
                    {
                        processIndicatorReportWidget(ip);
                    }
                }
               
            }
            if (reDraw && _widgetTagOnTop!=null)
            {
                bool drawTop;
                drawTagRightAxis(di, _widgetTagOnTop, out drawTop);
            }

            PaintCalculatingLabel(di);

           _titleBar.Paint(di);

           // With no HUD data or no cursor position, the HUD is refreshed with the sentinel point
           // (int.MinValue, int.MinValue), the same point setHUDValuesToLastBar passes.
           if (hudPanel != null && (hudPanel.noData || hudPanel.CursorPosX == int.MinValue))
                hudPanel.updateHUD(new Point(int.MinValue, int.MinValue));
        }

        /// <summary>
        /// Summarises the last bar of the chart's primary data set against the bar before it, and
        /// needs at least two rows, otherwise returning null. For closes 10.00 then 10.50, movement
        /// is 0.5 and movementP is 5, a percentage rounded to two places.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> getLastDataDict()
        {
            SortedArray list = Chart.PrimaryDataSet.Data;
            if (list.Count > 1)
            {
                IntervalDataRow row = (IntervalDataRow)list[list.Count - 1];
                IntervalDataRow prevRow = (IntervalDataRow)list[list.Count - 2];
                double movement = row.Close - prevRow.Close;
                double movementPercent = Math.Round(100 * (movement / prevRow.Close), 2);
                
                var dict = new System.Collections.Generic.Dictionary<string, object>{
                { "date", row.EndTime},
                { "open", row.Open},
                { "high", row.High},
                { "low", row.Low},
                { "close", row.Close},
                { "volume", row.Volume},
                { "movement", movement},
                { "movementP", movementPercent} };
                return dict;
            }
            return null;
        }

        /// <summary>
        /// Draws a widget's tags that belong to the right axis. On a price axis, widgets whose
        /// DefaultsRegKey is not priceplot need ShowOtherTags, and price plots are skipped when
        /// price tags are off while other tags are on. In percent mode only styled plots draw, at
        /// their percent base line, with no on-top request; otherwise reDraw tells whether the
        /// widget wants its tags drawn again on top.
        /// </summary>
        private void drawTagRightAxis(DrawInfo di, Widget widget, out bool reDraw)
        {
            reDraw = false;
            if (widget != null && widget.ValueAxis == RightAxisPainter.ValueAxis)
            {
                if (widget.ValueAxis.ValueName != null && widget.ValueAxis.ValueName.ToLower() == "price")
                {
                    if (widget.DefaultsRegKey.ToLower() == "priceplot")
                    {
                        if (!RightAxisPainter.ShowPriceTags && RightAxisPainter.ShowOtherTags) return;
                    }
                    else if (!RightAxisPainter.ShowOtherTags) return;
                }

                AxisTagCollection axisTags = widget.AxisTags;
                if (axisTags != null)
                {
                    foreach (AxisTag tag in axisTags)
                    {
                        if (tag.ValueAxis == RightAxisPainter.ValueAxis)
                        {
                            // Accumulated with |= so one faded tag among many keeps the flag set
                            // for this paint.
                            FadeFound |= (tag.Fade != 0f);
                            if(Chart.isPercentMode){
                                if (widget is StyledPlot) RightAxisPainter.DrawTag(di, tag.Position, ((StyledPlot)widget).percentBaseLineValue, tag.Color, tag.Fade);
                            }
                            else{
                                RightAxisPainter.DrawTag(di, tag.Position, tag.Color, tag.Fade);
                                // Evaluated per tag; for one widget the answer is the same each
                                // time, so the last tag's answer stands.
                                reDraw = checkIfNeedToBeRedrawOnTop(widget);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a selection, returns true only for a selected widget and remembers it in
        /// _widgetTagOnTop. Without a selection, the last remembered widget still returns true, so
        /// its tag stays on top after the user deselects it.
        /// </summary>
        private bool checkIfNeedToBeRedrawOnTop(Widget widget)
        {
            bool ret = false;
            if (SelectedWidgets.Count > 0)
            {
                foreach (object swidget in SelectedWidgets)
                {
                    if (swidget == widget)
                    {
                        _widgetTagOnTop = widget;
                        return true;//we are highlighted
                    }
                }
            }
            else if (_widgetTagOnTop == widget) return true;

            return ret;
        }

        /// <summary>
        /// Runs the same report refresh that Paint performs, without painting anything.
        /// </summary>
        public void processIndicatorReport()
        {
            foreach (Widget widget in this.Widgets)
            {
                if (widget is IndicatorPlot)
                {
                    IndicatorPlot ip = (IndicatorPlot)widget;
                    if (ip.FormulaDataSet.Formula != null && ip.FormulaDataSet.Formula.Attributes.ContainsKey("report"))
                    {
                        processIndicatorReportWidget(ip);
                    }
                }
               
            }
        }

        /// <summary>
        /// One report window per pane: several report-bearing indicators on the same pane share it,
        /// each refresh overwriting its title and contents.
        /// </summary>
        [NonSerialized] public IndicatorReport _indicatorReport = null;
        /// <summary>
        /// Builds the report for one indicator plot and shows it. The title is the report
        /// attribute, or the plot name when that attribute holds the &lt;&lt;name&gt;&gt;
        /// placeholder. Only the table type generates content, and any type other than table or
        /// html is treated as table. The window is created on first use and sized from the saved
        /// file, and its HTML is replaced only when the joined values changed.
        /// </summary>
        private void processIndicatorReportWidget(IndicatorPlot ip)
        {
            string indicatorReportHeader = ip.Name;
            if (ip.FormulaDataSet.Formula.Attributes.ContainsKey("report"))
            {
                string indReportName = ip.FormulaDataSet.Formula.Attributes["report"];
                if (!indReportName.Equals("<<name>>")) indicatorReportHeader = indReportName;
            }
            string reportType = "table";
            if (ip.FormulaDataSet.Formula.Attributes.ContainsKey("reporttype"))
            {
                reportType = ip.FormulaDataSet.Formula.Attributes["reporttype"].ToLower();
                if (!reportType.Equals("table") && !reportType.Equals("html")) reportType = "table";//invalid type
            }

            string indicatorReportContent = "";

            string reportContents = ip.FormulaDataSet.Formula.Attributes["reportcontents"];

            string rawContents = "";

            switch (reportType)
            {
                default:
                case "table":
                    indicatorReportContent = @"
<style>
    body
    {
        margin:0px;
        padding:0px;
        font-family:Arial;
        
    }
    td
    {
        border:1px solid #A0A0A0;
        font-size:13px;
    }
    td.value
    {       
        padding:2px; text-align:right;
    }
    td.name
    {
        padding:2px;
    }
    table
    {
        width:100%;
        border:1px solid #A0A0A0;
        border-collapse:collapse;
    }
    tr.odd
    {
        background-color:#EFEFEF;
    }
</style>
";
                    

                    indicatorReportContent += @" <table>";
                    // Each line of reportcontents is a row template; only lines with a << before a
                    // >> produce a row, and only the first placeholder on a line is replaced.
                    reportContents = reportContents.Replace("\r\n", "\n");
                    string[] rowList = reportContents.Split('\n');
                    int i = 0;
                    string trType = "even";
                    foreach (string rowTemplate in rowList)
                    {
                        if (rowTemplate.IndexOf("<<") > -1 && rowTemplate.IndexOf(">>") > -1 && rowTemplate.IndexOf("<<") < rowTemplate.IndexOf(">>"))
                        {
                            // Length of the name between the markers: for "Close <<close>>" the
                            // markers sit at 6 and 13, so the length is 13 - 2 - 6 = 5 and the
                            // name is "close".
                            int outputParamPos = (rowTemplate.IndexOf(">>") - 2) - rowTemplate.IndexOf("<<");
                            string outputParam = rowTemplate.Substring(rowTemplate.IndexOf("<<") + 2, outputParamPos);

                            string outputParamDisplay = outputParam;
                            // A dotted name shows only its second part, so <<security.eps>> is
                            // labelled "eps" while the full name is still used for the lookup.
                            if (outputParamDisplay.IndexOf(".") > -1)
                            {
                                string[] outputParamList = outputParamDisplay.Split('.');
                                if (outputParamList.Length > 1) outputParamDisplay = outputParamList[1];
                            }


                            string outputParamValue = getVariableValues(ip, outputParam.TrimEnd());

                            // The plain values joined together act as the change key compared with
                            // the report's rawContents below.
                            rawContents += outputParamValue;//concatenated for alert

                            // Rows alternate starting with even, so the second, fourth and later
                            // even-numbered rows get the shaded odd style.
                            trType = (i % 2 == 0) ? "even" : "odd";
                            ++i;
                            indicatorReportContent += "<tr class=\"" + trType + "\"> <td class=\"name\">" + rowTemplate.Replace("<<" + outputParam + ">>", outputParamDisplay) + "</td>";
                            indicatorReportContent += "<td class=\"value\">" + outputParamValue + "</td></tr>";
                        }
                    }
                    indicatorReportContent += "</table>";
                    break;
                case "html":
                    break;
            }

            int reportWidth = 150;
            int reportHeight = 300;
            // The saved file holds one line x|y|width|height. The position is taken from it only
            // when the line splits into four parts and all four parse; the defaults are the chart
            // control's location and a 150 by 300 size.
            if (_indicatorReport == null && indicatorReportContent.Length > 0)
            {
                Point reportLocation = this.Chart.ChartControl.BullChartsLocation;
                string fileName = BelbeNix.Utils.Path.UserAppDataPath + "/ind"+indReportIndex+".dat";
                if (File.Exists(fileName))
                {

                    using (TextReader cfgReader = File.OpenText(fileName))
                    {
                        string[] locationString = cfgReader.ReadLine().Split('|');
                        if (locationString.Length == 4)
                        {
                            int x = 0;
                            int y = 0;
                            if (Int32.TryParse(locationString[0], out x) && Int32.TryParse(locationString[1], out y) &&
                                Int32.TryParse(locationString[2], out reportWidth) && Int32.TryParse(locationString[3], out reportHeight))
                            {
                                reportLocation = new Point(x, y);
                            }
                        }
                    }
                }
                _indicatorReport = new IndicatorReport(reportLocation);
                _indicatorReport.Width = reportWidth;
                _indicatorReport.Height = reportHeight;
                _indicatorReport.FormClosing += new FormClosingEventHandler(indicatorReport_FormClosing);
                _indicatorReport.Closed += new EventHandler(indicatorReport_Closed);
            }

            _indicatorReport.IndicatorName = ip.Name;
            _indicatorReport.Text = indicatorReportHeader;
            // Comparing the raw values avoids reloading the report HTML on every paint when
            // nothing changed.
            if (_indicatorReport.rawContents != rawContents)
            {
                _indicatorReport.rawContents = rawContents;
                _indicatorReport.updateContents(indicatorReportContent);
            }

            if ( showIndicatorReport){
                _indicatorReport.ShowInactiveTopmost();
            }
        }
       
        /// <summary>
        /// Moves an open report back to the position saved in its file; only x and y are applied
        /// and the size is left alone. _indicatorReport must exist whenever the file does.
        /// </summary>
        public void moveIndReportLocation()
        {
            string fileName = BelbeNix.Utils.Path.UserAppDataPath + "/ind" + this.indReportIndex + ".dat";
            if (File.Exists(fileName))
            {

                using (TextReader cfgReader = File.OpenText(fileName))
                {
                    string[] locationString = cfgReader.ReadLine().Split('|');
                    if (locationString.Length == 4)
                    {
                        int x = 0;
                        int y = 0;
                        if (Int32.TryParse(locationString[0], out x) && Int32.TryParse(locationString[1], out y))
                        {
                            Point reportLoc = new Point(x, y);
                            _indicatorReport.Location = reportLoc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps an industry ID to an index code by its first two characters, looked up by position
        /// in the paired arrays; IDs starting with the six-character entry are matched before the
        /// two-character lookup. IDs shorter than two characters or with no matching prefix give an
        /// empty string.
        /// </summary>
        public string getSectorIndex(string industryID)
        {
            string[] gicsCode = new string[] { "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60","601010" };
            string[] gicsSector = new string[] { "XEJ", "XMJ", "XNJ", "XDJ", "XSJ", "XHJ", "XFJ", "XIJ", "XTJ", "XUJ", "XRE", "XPJ" };
            string level1 = "";
            if (industryID.Length >= 2)
            {
                level1 = industryID.Substring(0, 2);
                if (level1 == "60" && industryID.IndexOf("601010") == 0) return "XPJ";
            }
             
            if (level1.Length > 0)
            {
                for (int i = 0; i < gicsCode.Length; i++)
                {
                    if (level1 == gicsCode[i])
                    {
                        return gicsSector[i];
                    }
                }
            }
             return "";      
        }


        /// <summary>
        /// Turns a report placeholder into display text. Names containing security. read fields of
        /// the security record, some combined with the last bar's close; other names, and security
        /// cases that break, then look for a data set column of that name in the last row. Numeric
        /// text is finally reformatted, while text fields return early to skip that step. Any
        /// exception leaves whatever value had been reached.
        /// </summary>
        private string getVariableValues(IndicatorPlot indicatorPlot, string variableName)
        {
            string retValue = "";
            IntervalCollection list = indicatorPlot.FormulaDataSet.IntervalDataSet.IntervalCollection;
            try
            {
                if (variableName.ToLower().IndexOf("security.") > -1 && list.SecurityData != null)
                {
                    // Only the part after security. picks the field, compared in lower case.
                    string fieldName = variableName.ToLower().Replace("security.", "");
                    switch (fieldName)
                    {
                        case "totalissue":
                            fieldName = "Total_Class_Issue";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "exdate":
                            fieldName = "Ex_Date";
                            if (!(list.SecurityData[fieldName] is DateTime))
                            {
                                break;
                            }
                            DateTime exDate = (DateTime)list.SecurityData[fieldName];
                            retValue = exDate.ToString("dd/MM/yyyy");
                            break;
                        case "assetbacking":
                        case "nettangibleassets":
                        case "nta":
                            fieldName = "Asset_Backing";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "earningspershare":
                        case "eps":
                            fieldName = "Earnings_Rate_Per_Share";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "dividendpershare":
                        case "dps":
                            fieldName = "Dividend_Rate_Per_Share";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "currentdividendamount":
                            fieldName = "Current_Dividend_Amount";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "frankedpercent":
                        case "franked":
                            fieldName = "Franked_Percent";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "grossdividendamount":
                            fieldName = "Gross_Dividend_Amount";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        case "annualdividendpershare":
                            fieldName = "Total_Annual_Dividend_Rate_Per_Share";
                            retValue = list.SecurityData[fieldName].ToString();
                            break;
                        // Market cap is issued shares times the last close: 1,000,000 shares at
                        // 2.50 gives 2,500,000, shown as 2,500,000 by the N0 rule below.
                        case "marketcap":
                            fieldName = "Total_Class_Issue";
                            long totalLong = 0;
                            if (!long.TryParse(list.SecurityData[fieldName].ToString(), out totalLong))
                            {
                                break;
                            }
                            Interval marketCapCurInterval = list[list.Count - 1];
                            decimal marketCap = (decimal)totalLong * marketCapCurInterval.Close;
                            retValue = marketCap.ToString();
                            break;
                        // Earnings yield in percent: EPS 0.25 with close 5.00 gives 100 * 0.25 / 5
                        // = 5, shown as 5.000.
                        case "earningsyield":
                            fieldName = "Earnings_Rate_Per_Share";
                            decimal EarningsShare = 0;
                            if (!decimal.TryParse(list.SecurityData[fieldName].ToString(), out EarningsShare))
                            {
                                break;
                            }
                            Interval earningYieldCurInterval = list[list.Count - 1];
                            decimal earningsYield = 100 * EarningsShare / earningYieldCurInterval.Close;
                            retValue = earningsYield.ToString();
                            break;
                        // PE is the last close divided by EPS: close 6.00 and EPS 0.40 give 15.
                        case "peratio":
                        case "pe":
                            fieldName = "Earnings_Rate_Per_Share";
                            decimal peRatio = 0;
                            if (!decimal.TryParse(list.SecurityData[fieldName].ToString(), out peRatio))
                            {
                                break;
                            }
                            retValue = (list[list.Count - 1].Close / peRatio).ToString();
                            break;
                        case "dividendyield":
                            fieldName = "Dividend_Rate_Per_Share";
                            decimal dividendShare = 0;
                            if (!decimal.TryParse(list.SecurityData[fieldName].ToString(), out dividendShare))
                            {
                                break;
                            }
                            Interval dividendyieldCurInterval = list[list.Count - 1];
                            decimal dividendYield = 100 * dividendShare / dividendyieldCurInterval.Close;
                            retValue = dividendYield.ToString();
                            break;
                        // Cover is EPS over dividend per share, for example 0.30 / 0.15 = 2; the
                        // value stays empty when the dividend is not positive.
                        case "dividendcover":
                            fieldName = "Earnings_Rate_Per_Share";
                            string dividendField = "Dividend_Rate_Per_Share";
                            decimal EarningsShare2 = 0,
                                dividendShare2 = 0;

                            if(!decimal.TryParse(list.SecurityData[dividendField].ToString(), out dividendShare2) || 
                               !decimal.TryParse(list.SecurityData[fieldName].ToString(), out EarningsShare2))
							{
								break;
							}


                            if (dividendShare2 > 0)
                            {
                                decimal dividend_Cover = EarningsShare2 / dividendShare2;
                                retValue = dividend_Cover.ToString();
                            }
                            break;
                        case "dividendpayabledate":
                            fieldName = "Dividend_Payable_Date";
                            if (!(list.SecurityData[fieldName] is DateTime))
                            {
                                break;
                            }
                            DateTime dividend_Payable_Date = (DateTime)list.SecurityData[fieldName];
                            retValue = dividend_Payable_Date.ToString("dd/MM/yyyy");
                            break;
                        // Text fields return at once so codes and names skip the numeric
                        // formatting, which would turn an ID such as 1010 into 1,010.00.
                        case "industrycode":
                        case "gics":
                            fieldName = "IndustryID";
                            retValue = list.SecurityData[fieldName].ToString();
                            return retValue;
                        case "sector":
                            fieldName = "Sector";
                            retValue = list.SecurityData[fieldName].ToString();
                            return retValue;
                        case "industrygroup":
                            fieldName = "Industry_Group";
                            retValue = list.SecurityData[fieldName].ToString();
                            return retValue;
                        case "subindustry":
                            fieldName = "Sub_Industry";
                            retValue = list.SecurityData[fieldName].ToString();
                            return retValue;
                        case "industry":
                            fieldName = "Industry";
                            retValue = list.SecurityData[fieldName].ToString();
                            return retValue;
                        case "sectorindex":
                            fieldName = "IndustryID";
                            // The whole industry ID is passed, so getSectorIndex can also see a
                            // longer six-digit prefix from here.
                            string indexName = getSectorIndex((string)list.SecurityData["IndustryID"]);
                            return indexName;
                        case "symbol":
                            string symbol = list.Security.Symbol;
                            return symbol;
                        default:
                            break;
                    }

                }
                // Column names compare case-insensitively; i stays at the match, and a value is
                // read only when the last row has a non-null cell there.
                int i = 0;
                bool hasFound = false;
                for (; i < indicatorPlot.DataSet.Columns.Count; i++)
                {
                    if (indicatorPlot.DataSet.Columns[i].ToString().ToLower().Equals(variableName.ToLower()))
                    {
                        hasFound = true;
                        break;
                    }
                }
                if (hasFound && indicatorPlot.DataSet.Data.Count > 0 && 
                    ((DataRow)indicatorPlot.DataSet.Data[indicatorPlot.DataSet.Data.Count - 1])[i] != null)
				{
					retValue = ((DataRow)indicatorPlot.DataSet.Data[indicatorPlot.DataSet.Data.Count - 1])[i].ToString();
				}
				// Numbers get fewer decimals as they grow: 12345.6 becomes 12,346, 750.1234
				// becomes 750.12 and 3.14159 becomes 3.142, and negatives fall into the last
				// branch. Separators follow the current culture.
				decimal check;
				bool isValue = decimal.TryParse(retValue, out check);

				if(isValue)
				{
					if ((check >= 10000))
					{
                        retValue = check.ToString("N0");
					}
					else if(check >= 500)
					{
                        retValue = check.ToString("N2");
					}
					else
					{
                        retValue = check.ToString("N3");
					}
				}
            }
            catch (Exception e) { e.ToString(); }
            return retValue;
        }

        private void indicatorReport_FormClosing(object sender, FormClosingEventArgs e)
        {

        }
        /// <summary>
        /// Closes the report when it belongs to the named widget. removingWidget tells the Closed
        /// handler whether the widget is already being removed, so it is not removed a second time.
        /// </summary>
        public void removeIndicatorReportByWidget(Widget w, bool removingWidget)
        {
            if (_indicatorReport != null && w.Name.Equals(_indicatorReport.IndicatorName))
            {
                this.CloseReportWhileWidgetRemoved = removingWidget;
                _indicatorReport.Close();
            }
        }
        /// <summary>
        /// Saves the window's position and size for the next open, then drops the report. Unless
        /// suppressed, closing the report also deletes its widget, selected first, and closes the
        /// pane once no widgets remain; otherwise the selection is cleared. Both flags go back to
        /// their defaults at the end so each close decides afresh.
        /// </summary>
        private void indicatorReport_Closed(object sender, EventArgs e)
        {
            string fileName = BelbeNix.Utils.Path.UserAppDataPath + "/ind" + this.indReportIndex + ".dat";
            Point p = _indicatorReport.Location;
            using (StreamWriter w = new StreamWriter(fileName))
            {
                w.WriteLine(p.X + "|" + p.Y + "|" + _indicatorReport.Width + "|" + _indicatorReport.Height);
            }

            string indicatorWidgetName = _indicatorReport.IndicatorName;
            _indicatorReport = null;
            if (reallyCloseIndicatorReport && !this.CloseReportWhileWidgetRemoved)
            {


                Widget findWidget = null;
                // Matches by name; with duplicate names the last match is the one removed.
                foreach (Widget widget in this._widgets)
                {
                    if (widget.Name.Equals(indicatorWidgetName))
                    {
                        findWidget = widget;
                    }
                }
                if (findWidget != null)
                {
                    Chart.ChartControl.SelectedWidgets.Clear();
                    Chart.ChartControl.SelectedWidgets.Add(findWidget);
                    this.Widgets.Remove(findWidget);
                }
                if (cmdClose != null && this.Widgets.Count == 0)
                {
                    cmdClose_Click(cmdClose, null);
                }
                else
                {
                    Chart.ChartControl.ClearSelection();
                }
            }

            reallyCloseIndicatorReport = true;
            CloseReportWhileWidgetRemoved = false;
        }
		
		/// <summary>
		/// Adds a horizontal reversible line and a grey value tag on the right axis at the mouse
		/// row, but only when the mouse lies within the draw area's vertical span. The value comes
		/// from mapping the y position back through the right axis.
		/// </summary>
		public override void PaintCrosshair(DrawInfo di, Point mouse)
		{
			base.PaintCrosshair (di, mouse);

			Graphics g = di.Graphics;

			if(mouse.Y >= DrawArea.Top && mouse.Y < DrawArea.Bottom)
			{
                DrawXOR.DrawReversibleLine(di.Graphics, Pens.Black, 0, mouse.Y, Width, mouse.Y);
                double val = RightAxisPainter.ValueAxis.TransformPosition(mouse.Y);
                RightAxisPainter.DrawTag(di, val, Color.FromArgb(221, 221, 221), 0f);
            }
		}
        private static Bitmap _egg;
        /// <summary>
        /// Draws an embedded image at the bottom left of the price pane when its background is
        /// white and a text widget on it holds a specific text. The image is loaded once with white
        /// made transparent, falls back to a 1-by-1 bitmap if loading fails, and any drawing error
        /// is ignored.
        /// </summary>
        private void DrawEgg(DrawInfo di)
        {
            try
            {
                bool haveWOT = false;
                if (this == Chart.PricePane)
                    foreach (Widget widget in Widgets)
                        if ((widget is TextWidget) && ((TextWidget)widget).Text == "Wise Old Trader") haveWOT = true;
                if (BackColor != Color.White) return;
                if (!haveWOT) return;

                if (_egg == null)
                {
                    try
                    {
                        _egg = new Bitmap(GetType().Assembly.GetManifestResourceStream("BelbeNix.Charts.Cursors.egg.jpg"));
                        _egg.MakeTransparent(Color.White);
                    }
                    catch
                    {
                        _egg = new Bitmap(1, 1);
                    }
                }

                di.Graphics.DrawImageUnscaled(_egg, 0, Bottom - _egg.Height);
            }
            catch
            {
            }
        }
		
		public override void StartDrag(Point point)
		{
			// Call down to base classes
			base.StartDrag (point);
			
			// Notify all value axes of drag too
			foreach (ValueAxis valueAxis in ValueAxes)
				valueAxis.StartDrag(point);
		}
		
		/// <summary>
		/// Per-axis dragging moves only axes that allow it at this moment, and each such axis
		/// invalidates the whole pane.
		/// </summary>
		public override void UpdateDrag(Point delta)
		{
			// Call down to base classes (pane handles vertical range moving
			// when the drag begins/ends on the left or right margin)
			base.UpdateDrag (delta);
			
			// Notify all value axes of drag too (horixontal range moving)
			foreach (ValueAxis valueAxis in ValueAxes)
				if (valueAxis.AllowDragNow)
				{
					valueAxis.UpdateDrag(delta.Y);
					InvalidateAll();
				}
		}

		#region Overrides

		// Drawing space inside chart pane
		public override Rectangle DrawArea
		{
			get
			{
                // Pane bounds minus the chart's visible left and right margins and the visible
                // title bar height. For left 60, right 70, width 800, top 100, title 18 and height
                // 300 this gives x 60, y 118, width 670 and height 282.
                return new Rectangle(Chart.LeftMargin.VisibleWidth, Top + _titleBar.VisibleHeight,
                    Width - Chart.LeftMargin.VisibleWidth - Chart.RightMargin.VisibleWidth, Height - _titleBar.VisibleHeight);
			}
		}

		public override void HookToNewChart(Chart chart)
		{
			base.HookToNewChart(chart);
		}

		public override DialogResult ShowProperties(IWin32Window owner)
		{
            // Brackets the modal dialog with ManageDialogs true and false, and disposes the form
            // before returning its result.
            Chart.ManageDialogs(true);

            PaneProperties propertyPane = new PaneProperties();
            propertyPane.Pane = this;
            DialogResult dialogResult = propertyPane.ShowDialog(owner);
            propertyPane.Dispose();

            Chart.ManageDialogs(false);

            return dialogResult;
		}

		public bool isPlusInsertClicked(Point testPoint)
		{
			return this.TitleBar.HitTestPlus(testPoint);
		}

		/// <summary>
		/// Finds the widgets under a point, and a title bar hit wins outright. Otherwise the
		/// candidates are this pane's widgets plus visible multi-pane widgets from other panes and
		/// the training widget. The hit radius then shrinks by one each pass, keeping only widgets
		/// still hit, until a pass hits nothing or the radius drops below zero, and the last
		/// non-empty set is returned.
		/// </summary>
		public IList ClosestWidgets(Point testPoint, BelbeNix.Collections.ISet selectedWidgets)
		{
			IList hitList = null;
			
			// Check title bar objects first
			Widget titleWidget = this.TitleBar.HitTest(testPoint);
			if(titleWidget != null)
			{
				hitList = new ArrayList();
                hitList.Add(titleWidget);
                return hitList;
			}
			
			IList widgets = this.Widgets;
			foreach(ChartPane pane in this.Chart.ChartPanes)
			{
				if(pane != this)
				{
					foreach(Widget widget in pane.Widgets)
					{
						if(widget is IPropertyMultiPane && ((IPropertyMultiPane)widget).MultiPane == true && widget.Visible)						{
							// Copied before adding so hit testing never changes the pane's own
							// widget collection.
							if(widgets == this.Widgets) widgets = new ArrayList(widgets);
							widgets.Add(widget);
						}
					}
				}
			}

			if(this.Chart.TrainingMode)
			{
				if(widgets == this.Widgets) widgets = new ArrayList(widgets);
				widgets.Add(this.Chart.TrainingWidget);
			}

			IList list = widgets;
			bool found = false;

			int testRadius = Widget.DefaultHitRadius;

			// Example with DefaultHitRadius 3: radius 3 hits A and B, 2 hits both, 1 hits only A,
			// and 0 hits none, so the loop stops and returns [A]. If the first pass hits nothing,
			// list is still the full candidate list and the empty result is returned.
			while(!found)
			{
				hitList = new ArrayList();
				foreach(Widget widget in list)
				{
					try
					{
						// Selected widgets are tested with the selected flag; a widget throwing
						// during its hit test counts as a miss.
						if(widget != null && widget.Visible && widget.HitTest(testPoint, testRadius, selectedWidgets.Contains(widget)))
							hitList.Add(widget);
					}
					catch(Exception)
					{
						// error in widget, ignore
					}


				}
				
				testRadius--;

				found = testRadius < 0 || hitList.Count < 1;
				if(!found) list = hitList;
			}

			if(hitList.Count > 0) return hitList;
			if(list == widgets) return hitList;
			return list;

		}
		public void clearHUD()
		{
            if (hudPanel!=null) hudPanel.clearHUD();
		}
        public void setHUDValuesToLastBar()
        {
            updateHUD(new Point(int.MinValue, int.MinValue));
        }
        public void checkHUDItem(Pane pane, Plot plot)
        {
            hudPanel.createHUDItemIfNotExist(pane, plot);
        }
        public void updateHUD(Point cursor)
        {
            if (hudPanel != null) hudPanel.updateHUD(cursor);
        }

		/// <summary>
		/// Chooses tooltip text by location: the right margin, or the left margin below the title
		/// bar, gives the axis name plus "Axis", and a widget gives its own tooltip except on the
		/// price pane while the HUD shows. In percent mode on the price pane only a styled plot
		/// under the cursor gets any tooltip. Trim handles an empty ValueName, leaving just "Axis".
		/// </summary>
		public override string ToolTip(Point cursor)
		{
            IList widgetList = ClosestWidgets(cursor, SelectedWidgets);

            if (Chart.isPercentMode && this == Chart.PricePane)
            {
                if (widgetList.Count == 0 || !(widgetList[0] is StyledPlot)) return null;
            }
            
            if (cursor.X > DrawArea.Right)
				return (RightAxisPainter.ValueAxis.ValueName + " Axis").Trim();
			if (cursor.X < DrawArea.Left && cursor.Y > TitleBar.y + TitleBar.Height)
				return (LeftAxisPainter.ValueAxis.ValueName + " Axis").Trim();
			if (widgetList.Count > 0)
            {
                if (this == Chart.PricePane && hudPanel.ShowHUD) return null;

                Widget widget = ((Widget)widgetList[0]);
				return ((Widget)widgetList[0]).ToolTip(cursor);
            }
            return null;
		}

		public override string  Name
		{
			// Without a raw name, the first plot's short name is used. A name of Price gets the
			// symbol appended, taken from the primary price plot when it lives here, else from the
			// first plot when it has a security, giving for example "Price - ABC".
			get
			{
				if (RawName == null && Widgets.Plots.Count > 0)
					return Widgets.Plots[0].ShortName;

				string name = base.Name;
				if (name == "Price")
				{
					string symbol = "";
					if (Chart.PrimaryPricePlot.Pane == this)
					{
						symbol = Chart.PrimaryPricePlot.DataSet.Symbol;
					}
					else if (Widgets.Plots.Count > 0 && Widgets.Plots[0].DataSet.Security != null)
					{
                        symbol = Widgets.Plots[0].DataSet.Symbol;
					}

					if (symbol.Length > 0)
						name += " - " + symbol;
				}

				return name;
			}
			set
			{
				base.Name = value;
			}
		}

		/// <summary>
		/// Sets every note widget's minimised state and repaints once afterwards.
		/// </summary>
		public void MinimiseAllNotes(bool minimise)
		{
			foreach(Widget widget in Widgets)
			{
				if(widget is TextWidget)
					((TextWidget)widget).Minimised = minimise;
			}
			InvalidateAll();
		}

		/// <summary>
		/// Returns the visible plot nearest the point by DistanceToPoint, or null when none is
		/// visible; because of &lt;= a later plot wins ties.
		/// </summary>
		public Plot ClosestPlot(Point point)
		{
			int least = int.MaxValue;
			Plot pt = null;
			
			foreach(Plot p in Widgets.Plots)
            {
                if (!p.Visible) continue;
				
                int dist = p.DistanceToPoint(point);
				if(dist <= least)
				{
					least = dist;
					pt = p;
				}
			}

			return pt;
		}

		/// <summary>
		/// True as soon as any widget depends on the data set.
		/// </summary>
		public override bool DependsOn(DataSet dataSet)
		{
            foreach (Widget widget in Widgets)
                if(widget.DependsOn(dataSet))
                    return true;

            return false;
		}

		/// <summary>
		/// True when p belongs to this pane and its period compares greater than the smallest
		/// period among the other price plots, with Period.Year10 as the starting minimum. With no
		/// other price plot below Year10, the answer is true only when p's period exceeds Year10.
		/// </summary>
		public bool OverlayPlot(Plot p)
		{
			if (this._widgets.IndexOf(p)<0) return false; 
			
			Period tested = p.Period;
			Period minimum = Period.Year10;

			foreach (Widget w in _widgets)
			{
				if (w is PricePlot && w != p && ((PricePlot)w).Period < minimum)
					minimum = ((PricePlot)w).Period;
			}

			return tested > minimum;
		}

		/// <summary>
		/// Returns the data set of the price plot with the smallest period below Year10; ties keep
		/// the first plot found, and null means none qualified.
		/// </summary>
		public IntervalDataSet FindMinimumDataSet()
		{
			IntervalDataSet set = null;
			Period minimum = Period.Year10;

			foreach (Widget w in _widgets)
			{
				if (w is PricePlot && ((PricePlot)w).Period < minimum)
				{
					minimum = ((PricePlot)w).Period;
					set = (IntervalDataSet) ((PricePlot)w).DataSet;
				}
			}

			return set;
		}


		/// <summary>
		/// Orders the price plots' data sets by ascending period through insertion: each new set
		/// goes before the first entry with a larger period, is appended when none is larger, and
		/// is dropped when an entry with the same period already exists. Periods arriving in the
		/// order 3, 1, 2 end up as 1, 2, 3.
		/// </summary>
		public ArrayList GetSortedDataSet()
		{
			ArrayList ret = new ArrayList();
			foreach (Widget w in _widgets)
			{
				if (w is PricePlot && ret.IndexOf(((PricePlot)w).DataSet) <= 0)
				{
					PricePlot plot = (PricePlot) w;
					int i = 0;
					for(i=0; i < ret.Count; i++)
					{
                        if (plot.Period == ((IntervalDataSet)ret[i]).Period) break;
						if (plot.Period < ((IntervalDataSet)ret[i]).Period )
						{
							ret.Insert(i, plot.DataSet);
							break;
						}
					}
					if (i == ret.Count) ret.Add(plot.DataSet);
				}
			}
			return ret;
		}

		#endregion
	}
	#endregion
}
