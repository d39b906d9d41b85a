/*
 * Draws a thin band along the chart's time axis, split into coloured segments that each show which
 * state a formula data set is in over a run of bars. Every paint method first calls
 * DetermineRange, which sets the row window _start.._end from the visible times. Each then walks
 * those rows, using ActiveColumn to turn a row into a state index, and acts each time the index
 * changes. Paint fills the band itself, with labels and dividers. PaintBackground and
 * PaintSharedDivs draw translucent fills or coloured lines onto another pane. RibbonState holds
 * each state's colour, name, hatch and tooltip, and GetRibbonStates builds the list from a
 * formula.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BelbeNix.Collections;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.Data;
using BelbeNix.Utils;

namespace BelbeNix.Charts
{
    #region RibbonPane
    /// <summary>Summary description for RibbonPane.</summary>
    [Serializable]
    public class RibbonPane : Pane, ISerializable
    {
        #region Variables
        /// <summary>
        /// Source rows; ActiveColumn reads each row's values to pick a state.
        /// </summary>
        private FormulaDataSet _dataSet;
        /// <summary>
        /// One RibbonState per state index. Index i picks both the brush and the label text, so it
        /// must cover every index ActiveColumn can return.
        /// </summary>
        private IList _ribbonStates;
        private bool _shareBackground;
        private bool _shareDivs;
        private bool _showLabels = true;
        private bool _showDividers = true;
        private FontInfo _font = new FontInfo("Arial", 10);
        private Color _textColor = Color.Black;
        private bool _shareAsSolid = true;
        private Period _preferredPeriod = Period.None;
        private PlotStyle _preferredChartStyle;
        private int _dividerWidth = 0;
        /// <summary>
        /// Last base height seen by the Height getter, kept only as scratch for the clamp there.
        /// </summary>
        private int _height = 0;
        private int _minHeight = 1;
        /// <summary>
        /// First row index to paint, one before the first visible row. It is recomputed by
        /// DetermineRange on every paint, so it is not serialized.
        /// </summary>
        [NonSerialized]
        private int _start;
        /// <summary>
        /// Exclusive end of the row window, set together with _start by DetermineRange.
        /// </summary>
        [NonSerialized]
        private int _end;
        #endregion

        #region Constructors
        /// <summary>Constructor</summary>
        /// <param name="chart">The chart that this pane belongs to</param>
        public RibbonPane(Chart chart, FormulaDataSet forumulaDataSet, IList ribbonStates)
            : base(chart)
        {
            // All three arguments are required, because every paint path reads the data set and
            // the state list, and the base class uses the chart.
            if (forumulaDataSet == null || ribbonStates == null || chart == null) {
                throw new ArgumentNullException();
            }
            // A row with n columns can yield state indexes up to n - 1, which index _ribbonStates.
            // For example, 3 columns need at least 3 states, or painting would index past the
            // list.
            if (forumulaDataSet.Columns.Count > ribbonStates.Count) {
                throw new ArgumentException("Not enough colours");
            }
            _dataSet = forumulaDataSet;
            _ribbonStates = ribbonStates;

        }

        /// <summary>Constructor for deserialization.</summary>
        /// <param name="info">The info object for this serialization operation</param>
        /// <param name="context">The context for this serialization operation.</param>
        protected RibbonPane(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Restores this type's fields through the shared Serialization helper after the base
            // fields. The non-serialized _start and _end stay at zero until the next
            // DetermineRange.
            Serialization.DeSerialize(this, info, context, typeof(RibbonPane));
        }

        /// <summary>Serializes object members.</summary>
        /// <param name="info">The info object for this serialization operation</param>
        /// <param name="context">The context for this serialization operation.</param>
        /// <permission cref="System.Security.Permissions.SecurityPermission">Serializing this type requires the SerializationFormatter defined by the SecurityPermissionFlag.SerializationFormatter</permission>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Base fields go first, then this type's, matching the order the deserialization
            // constructor reads them.
            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(RibbonPane));
        }
        #endregion

        #region Pubic Properties

        /// <summary>FormulaDataSet</summary>
        public FormulaDataSet FormulaDataSet
        {
            get
            {
                return _dataSet;
            }
        }

        /// <summary>MinHeight</summary>
        public override int MinHeight
        {
            get
            {
                return 1;
            }
        }

        /// <summary>Height</summary>
        public override int Height {
            get {
                // Stackable panes that are not going to respond to resize requests
                //    MUST return the fixed height as the height.
                // Otherwise the resizer will incorrectly interpret sizings.
                if (FixedHeight) {
                    // A fixed-height pane always reports the preference height, whatever
                    // base.Height holds.
                    return Preferences.RibbonPaneHeight;
                }
                _height = base.Height;
                // Clamps a resizable ribbon to at most 18 pixels, and treats 0 as unset. For
                // example, a base height of 25 or 0 is rewritten as 18 on the base before it is
                // returned.
                if (_height == 0 || _height > 18) {
                    _height = 18;
                    base.Height = 18;
                }
                return base.Height;
            }
            set {
                // Resize requests are ignored while the height is fixed, so the getter's
                // preference value stays authoritative.
                if (!FixedHeight) {
                    base.Height = value;
                    // Documents are stored in preferences (if they're stackable)
                    //   even if the height is being altered because of a ratioHeights change.
                    if (Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked && Shownable && Chart.TabPane != null
                        && Chart.TabPane.ActivePane == this) {
                        // Only the active stacked pane on the tab pane pushes its height back to
                        // the chart, so other panes resizing don't overwrite the shared stacked
                        // height.
                        Chart.StackedPaneHeight = value;
                    }
                }
            }
        }

        /// <summary>Font</summary>
        public FontInfo Font
        {
            get 
            {
                return _font;
            }
            set 
            {
                _font = value;
            }
        }

        /// <summary>TextColor</summary>
        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
            }
        }


        /// <summary>ShowDividers</summary>
        public bool ShowDividers 
        {
            get
            {
                return _showDividers;
            }
            set
            {
                _showDividers = value; 
            }
        }

        /// <summary>ShowLabels</summary>
        public bool ShowLabels 
        {
            get 
            {
                return _showLabels;
            }
            set
            {
                _showLabels = value;
            }
        }

        /// <summary>TypeName</summary>
        public override string TypeName
        {
            get
            {
                return "Ribbon";
            }
        }

        /// <summary>FixedHeight</summary>
        public override bool FixedHeight
        {
            get
            {
                // The height is resizable only when the chart is in stacked mode, this pane is
                // stackable, and the preference does not force a fixed ribbon height. Any other
                // combination fixes it.
                return (
                    (Chart.IndicatorDisplayMode != IndicatorViewMode.Stacked) 
                    || !_stackable || Preferences.FixRibbonPaneHeight);
            }
        }
        /// <summary>RibbonStates</summary>
        public System.Collections.IList RibbonStates {
            get {return _ribbonStates;}
            set {_ribbonStates = value;}
        }

        /// <summary>ShareBackground</summary>
        public bool ShareBackground {
            get {return _shareBackground;}
            set {_shareBackground = value;}
        }

        /// <summary>ShareDivs</summary>
        public bool ShareDivs {
            get {return _shareDivs;}
            set {_shareDivs = value;}
        }

        /// <summary>ShareAsSolid</summary>
        public bool ShareAsSolid {
            get {return _shareAsSolid;}
            set {_shareAsSolid = value;}
        }

        /// <summary>PreferredPeriod</summary>
        public Period PreferredPeriod {
            get {return _preferredPeriod;}
            set {_preferredPeriod = value;}
        }

        /// <summary>PreferredChartStyle</summary>
        public PlotStyle PreferredChartStyle {
            get {return _preferredChartStyle;}
            set {_preferredChartStyle = value;}
        }

        /// <summary>Name</summary>
        public override string Name
        {
            get {
                // The pane takes its display name from the data set, so renaming the data set
                // renames the pane.
                return FormulaDataSet.Name;
            }
        }

        /// <summary>DividerWidth</summary>
        public int DividerWidth {
            get {
                return _dividerWidth;
            }
            set {
                // Zero is accepted; the value becomes the pen width for dividers in Paint and
                // PaintSharedDivs.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException("DividerWidth", "Must not be negative");
                }
                _dividerWidth = value;
            }
        }

        /// <summary>Stackable</summary>
        public override bool Stackable {
            get {
                return _stackable;
            }
            set {
                // Setting the same value is a no-op, so the heights below are only reset on a real
                // change.
                if (_stackable == value) {
                    return;
                }
                // _stackable is set before Height is assigned so that FixedHeight, and through it
                // the Height setter, already see the new value.
                _stackable = value;
                // Here we store the height in AnchorHeight, so that it can be stored
                // in preferences. This operation will take place whenever the height ISN'T known.
                if (_stackable && Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked) {
                    // A pane that becomes stackable in stacked mode takes the chart's shared
                    // stacked height. Otherwise it drops to MinHeight, which is 1.
                    Height = AnchorHeight = Chart.StackedPaneHeight;
                }
                else {
                    Height = AnchorHeight = MinHeight;
                }
                if (_stackable && StackInfo != null) {
                    StackInfo.RawHeight = MinHeight;
                }
            }
        }

        /// <summary>Period</summary>
        public Period Period {
            get {
                // The period is derived from the data set each time, not cached.
                return ChartsUtils.GetPeriod(_dataSet);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>Paint</summary>
        /// <param name="di">The DrawInfo class that describes how we can draw</param>
        public override void Paint(DrawInfo di)
        {
            // Determine the range
            DetermineRange();

            // Get the sorted array, this speeds things up
            SortedArray sortedArray = _dataSet.Data;

            // -1 means no state has been seen yet, so nothing is filled until the first state
            // change gives a segment a start.
            int last = -1;
            // Left edge of the segment currently being accumulated; it moves to each state-change
            // x.
            int left = TimeAxis.PhysicalLeft;

            // used for painting dividers and such

            Rectangle rect = DrawArea;
            int y = rect.Top;
            int bottom = rect.Bottom;
            int height = rect.Height;

            // Brushes are built once per paint, indexed by state, and disposed in the finally
            // block.
            Graphics graphics = di.Graphics;

            // Create a bunch of brushes for our states
            IList brushes = new ArrayList();

            // cache this so we don't keep re-processing
            using (Pen contrastPen = di.CreateFramePen(), 
                       framePen = di.CreateContrastPen(BackColor))
            {
                using (StringFormat stringFormat = new StringFormat())
                using (System.Drawing.Font font = di.CreateFont(_font)) 
                {
                    using (Brush textBrush = di.CreateBrush(_textColor)) 
                    {
                        
                        try {
                            // The divider pen, built as a contrast to this pane's back colour,
                            // takes the configured divider width.
                            framePen.Width = DividerWidth;
                            stringFormat.Alignment = StringAlignment.Center;

                            // precreate brushes -- we need to dispose any non-null brushes before
                            // we leave
                            foreach (RibbonState rs in _ribbonStates) {
                                // Brushes are added in state order so brushes[i] matches
                                // _ribbonStates[i].
                                brushes.Add(rs.GetBrush(di, BackColor));
                            }
                            
                            for (int i = _start; i < _end; i++) {
                                DataRow row = sortedArray[i] as DataRow;

                                // A segment is closed only when the state changes, so a run of
                                // rows in the same state becomes one rectangle.
                                int active = ActiveColumn(row);
                                if (active != last) {
                                    // A change in state, draw
                                    int x = TimeAxis.TransformTime(row.Time);
                                    // The first row is one before the visible range, so its x can
                                    // fall left of the axis. Clamping makes the in-progress
                                    // segment start at the visible edge.
                                    if (x < TimeAxis.PhysicalLeft) {
                                        x = TimeAxis.PhysicalLeft;
                                    }
                                    // The previous segment is painted only if one exists and has
                                    // positive width. Several changes within the same pixel
                                    // therefore draw nothing for the earlier states.
                                    if (last != -1 && x > left) {
                                        // paint the last state, which ended just before here
                                        Rectangle labelRect = new Rectangle(left, y, x - left, height);
                                        Brush lastBrush = (Brush) brushes[last];
                                        graphics.FillRectangle(lastBrush, labelRect);

                                        RibbonState rs = (RibbonState)_ribbonStates[last];
                                        SizeF size = graphics.MeasureString(rs.Name, font);
                                        float w = size.Width;
                                        // The label is drawn if it fits, or if it overflows by at
                                        // most about 5% and this state drew last time. This stops
                                        // labels flickering as widths hover near the text width.
                                        // For example, 100px of text in a 96px segment is drawn
                                        // only if it was drawn before (95 <= 96).
                                        bool drawnow = w <= labelRect.Width || ((w * 0.95 <= labelRect.Width) && rs.DrewLastTime);
                                        // DrewLastTime is per state, so it carries across segments
                                        // of the same state and across paints.
                                        rs.DrewLastTime = drawnow;

                                        if (_showLabels & drawnow) {
                                            // Paint the label in the middle
                                            graphics.SetClip(labelRect);
                                            graphics.DrawString(rs.Name, font, textBrush, labelRect, stringFormat);
                                            graphics.SetClip(rect);
                                        }
                                        // if it's not the first painting on this page, we draw the divider
                                        if (_showDividers && x - left > 1) {
                                            graphics.DrawLine(framePen, left, y, left, bottom);
                                        }
                                    }
                                    left = x;
                                    last = active;
                                }
                            }

                            // Paint the last state
                            if (last == -1) {
                                // paint the whole thing for the background
                                // only paint the background area, not the labels and dividers
                                int width = TimeAxis.PhysicalRight - left;
                                using (Brush b = di.CreateBrush(this.BackColor)) {
                                    graphics.FillRectangle(b, left, y, width, height); 
                                }
                            }
                            else {
                                DateTime time = _dataSet.EndTime;
                                
                                // in training mode, don't paint past "training data"
                                if (Chart.TrainingDate < time) {
                                    time = Chart.TrainingDate;
                                }
                                
                                // The end point is one bar past the last time, so the final bar
                                // gets its full width. For example, data ending at bar 100 fills
                                // up to where bar 101 starts. The width is then clamped to the
                                // right edge.
                                int x = TimeAxis.TransformTime(TimeAxis.AddTicks(time, 1, TimeDelta.Bars));
                                int width = ((x < TimeAxis.PhysicalRight) ? x : TimeAxis.PhysicalRight) - left;
                                Rectangle labelRect = new Rectangle(left, y, width, height);
                                Brush lastBrush = (Brush) brushes[last];
                                graphics.FillRectangle(lastBrush, labelRect);

                                RibbonState rs = (RibbonState)_ribbonStates[last];
                                SizeF size = graphics.MeasureString(rs.Name, font);
                                float w = size.Width;
                                bool drawnow = w <= labelRect.Width || ((w * 0.95 <= labelRect.Width) && rs.DrewLastTime);
                                rs.DrewLastTime = drawnow;

                                if (_showLabels & drawnow) {
                                    // Paint the label in the middle
                                    string name = rs.Name;
                                    graphics.SetClip(labelRect);
                                    graphics.DrawString(name, font, textBrush, labelRect, stringFormat);
                                    graphics.SetClip(rect);
                                }
                                // if it's not the first painting on this page, we draw the divider
                                // before drawing this label
                                if (_showDividers && width > 1) {
                                    // Same divider rule as for earlier segments, drawn at the
                                    // final segment's left edge.
                                    graphics.DrawLine(framePen, left, y, left, bottom);
                                }
                                // If the data ends before the right edge, the rest of the band is
                                // filled with the back colour.
                                if (x < TimeAxis.PhysicalRight) {
                                    // paint what's left in the current background
                                    using (Brush b = di.CreateBrush(this.BackColor)) {
                                        graphics.FillRectangle(b, x, y, TimeAxis.PhysicalRight - x,
                                            height); 
                                    }
                                }
                            }

                            // Overlays are drawn after the segments so they sit on top of them.
                            PaintTrainingModeBg(di, 1);
                            PaintTrainingModeLine(di, 1);
                            PaintCalculatingLabel(di);
                            // Paint over cut-off line
                            graphics.SetClip(PaneArea);
                            // The clip is widened to the whole pane so the edge line at the axis's
                            // right end is not cut off by the draw-area clip.
                            graphics.DrawLine(contrastPen, TimeAxis.PhysicalRight, y, TimeAxis.PhysicalRight, bottom);

                        }
                        finally {
                            // don't forget to get rid of everything
                            foreach (Brush b in brushes) {
                                // The null check lets the loop run safely whatever the list holds
                                // when an exception leaves the loop above partly done.
                                if (b != null) {
                                    b.Dispose();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>PaintBackground</summary>
        /// <param name="di">DrawInfo</param>
        /// <param name="pane">Pane</param>
        public void PaintBackground(DrawInfo di, Pane pane)
        {
            // Paints this ribbon's states behind another pane's content, over that pane's draw
            // area, using this pane's time axis for x positions.
            Graphics graphics = di.Graphics;
            // Determine the range
            DetermineRange();

            // Get the sorted array, this speeds things up
            SortedArray sortedArray = _dataSet.Data;

            int last = -1;
            int left = TimeAxis.PhysicalLeft;

            // used for painting dividers and such

            Rectangle rect = pane.DrawArea;
            int y = rect.Top;
            int bottom = rect.Bottom;
            int height = rect.Height;

            // Create a bunch of brushes for our states
            IList brushes = new ArrayList();

            // cache this so we don't keep re-processing
            using (Pen contrastPen = di.CreateFramePen()) {
                 try {
                    foreach (RibbonState rs in _ribbonStates) 
                    {
                        Brush b;
                        if (ShareAsSolid) {
                            // Brushes use alpha 96 of 255, so the other pane's content shows
                            // through. ShareAsSolid uses the state colour as a solid fill and
                            // ignores its hatch.
                            b = di.CreateBrush(Color.FromArgb(96, rs.Color));
                        }
                        else {
                            // Otherwise the state's hatch is kept, with both its colours made
                            // translucent over the target pane's back colour.
                            b = rs.GetBrush(di, pane.BackColor, 96);
                        }
                        brushes.Add(b);
                    }
                    
                    for (int i = _start; i < _end; i++) {
                        DataRow row = sortedArray[i] as DataRow;

                        int active = ActiveColumn(row);
                        if (active != last) {
                            // A change in state, draw
                            int x = TimeAxis.TransformTime(row.Time);
                            if (x < TimeAxis.PhysicalLeft) {
                                x = TimeAxis.PhysicalLeft;
                            }
                            // Same change-detection walk as Paint, but it only fills, and only
                            // when ShareBackground is on. There are no labels or dividers.
                            if (last != -1 && x > left) {
                                // paint the last state, which ended just before here
                                Rectangle labelRect = new Rectangle(left, y, x - left, height);
                                Brush lastBrush = (Brush) brushes[last];
                                if (ShareBackground) {
                                    graphics.FillRectangle(lastBrush, labelRect);
                                }
                            }
                            left = x;
                            last = active;
                        }
                    }

                    {
                        // Paint the last state
                        int width = TimeAxis.PhysicalRight - left;
                   
                        if (last == -1) {
                            // paint the whole thing for the background
                            // only paint the background area, not the labels and dividers
                            using (Brush b = di.CreateBrush(this.BackColor)) {
                                if (ShareBackground) {
                                    graphics.FillRectangle(b, left, y, width, height); 
                                }
                            }
                        }
                        else {
                            Rectangle labelRect = new Rectangle(left, y, width, height);
                            Brush lastBrush = (Brush) brushes[last];
                            if (ShareBackground) {
                                graphics.FillRectangle(lastBrush, labelRect);
                            }
                        }
                    }
                 }
                 finally {
                    // don't forget to get rid of everything
                    foreach (Brush b in brushes) {
                        if (b != null) {
                            b.Dispose();
                        }
                    }
                 }
            }
        }

        /// <summary>PaintSharedDivs</summary>
        /// <param name="di">DrawInfo</param>
        /// <param name="pane">Pane</param>
        public void PaintSharedDivs(DrawInfo di, Pane pane)
        {
            // Both flags must be set; without either, nothing is drawn on the other pane.
            if (!_showDividers || !ShareDivs) {
                return;
            }

            Graphics graphics = di.Graphics;

            // Determine the range
            DetermineRange();

            int last = -1;

            // used for painting dividers and such
            int y = pane.DrawArea.Top;
            int bottom = pane.DrawArea.Bottom;

            using (Pen pen = di.CreateFramePen()) {
                // The pane's divider width applies here as well, and the pen's colour is changed
                // per line below.
                pen.Width = DividerWidth;

                for (int i = _start; i < _end; i++) {
                    DataRow row = _dataSet.Data[i] as DataRow;
                    int active = ActiveColumn(row);
                    // Rows giving -1 are skipped without resetting last, so a state that resumes
                    // after such a row gets no new line.
                    if (active != -1 ) {
                        // A line is drawn at each state start, including the first one seen, in
                        // the colour of the state being entered. The x is not clamped to the axis,
                        // unlike Paint.
                        if(active != last){
                            int x = TimeAxis.TransformTime(row.Time);
                            pen.Color = ((RibbonState) _ribbonStates[active]).Color;
                            graphics.DrawLine(pen, x, y, x, bottom);
                        }
                        last = active;
                    }
                }
            }

        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Maps a row to a state index. A null row gives -1, which callers treat as no state.
        /// </summary>
        private int ActiveColumn(DataRow row)
        {
            if (row == null) {
                return -1;
            }
            
            object[] vals = row.data;

            int i;
            // The scan starts at index 1, so the first value never selects a state. The first
            // later slot holding a nonzero double wins.
            for (i = 1; i < vals.Length; i++) {
                if (vals[i] is double && ((double) vals[i] != 0)) {
                    break;
                }
            }
            // Slot i maps to state i - 1. For example, values [t, 0.0, 1.0, 0.0] stop at i = 2 and
            // give state 1. If no slot is nonzero, the loop ends at Length, giving state Length -
            // 1, the last index.
            int active = i-1;
            
            return active;
        }
        #endregion 

        #region Update Code


        /// <summary>ShowProperties</summary>
        /// <param name="owner">IWin32Window</param>
        /// <returns> <see cref="DialogResult"/></returns>
        public override DialogResult ShowProperties(IWin32Window owner)
        {
            // Paired with the ManageDialogs(false) call after the dialog closes.
            Chart.ManageDialogs(true);

            RibbonProperties dialog = new RibbonProperties();
            dialog.RibbonPane = this;

            DialogResult result = dialog.ShowDialog(owner);

            // if this doc is on the TabPane, and its visibility has changed,
            //   reset the TabPane.
            if (result == DialogResult.OK && Chart.TabPane != null) {
                // Only an accepted dialog can change visibility, so only then is the tab pane
                // asked to recheck this pane.
                Chart.TabPane.CheckPane(this);
            }
            dialog.Dispose();      
      
            Chart.ManageDialogs(false);
            
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>DependsOn</summary>
        /// <param name="dataSet">DataSet</param>
        /// <returns> A Boolean value </returns> 
        public override bool DependsOn(DataSet dataSet)
        {
            // Without a data set the pane depends on nothing.
            if (_dataSet == null) {
                return false;
            }
            // True for this pane's own data set, or for any data set it depends on through its own
            // DependsOn.
            return (dataSet == _dataSet || _dataSet.DependsOn(dataSet));
        }

        /// <summary>DetermineRange</summary>
        public void DetermineRange()
        {
            // Data is prepared before reading Data, so the window is computed on up-to-date rows.
            _dataSet.PrepareData();

            SortedArray theArray = _dataSet.Data;
            // With no data, _start and _end keep their previous values.
            if (theArray == null) {
                return;
            }

            // Starting one row early takes in the state already in effect at the axis's left edge.
            // For example, if the first visible row is 10, painting starts at 9, and its x is
            // later clamped to the left edge.
            _start = theArray.FindTimeNear(TimeAxis.StartTime, FindMode.AtOrAfter) - 1;
            _end = theArray.FindTimeNear(TimeAxis.EndTime, FindMode.AtOrAfter);

            // Clamps the window to the array, for example a -1 start when the first row is already
            // visible.
            if (_start < 0) {
                _start = 0;
            }
            if (_end > theArray.Count) {
                _end = theArray.Count;
            }
        }

        /// <summary>ToolTip</summary>
        /// <param name="cursor">Point</param>
        /// <returns> A string value </returns> 
        public override string ToolTip(Point cursor)
        {
            SortedArray theArray = _dataSet.Data;
            DateTime time = TimeAxis.TransformPosition(cursor.X);
            // Finds the first row at or after the time under the cursor. Indexes outside the array
            // fall back to the base tooltip.
            int index = theArray.FindTimeNear(time, FindMode.AtOrAfter);
            if (index < 0 || index >= theArray.Count) {
                return base.ToolTip(cursor);
            }

            
            DataRow row = theArray[index] as DataRow;
            // A row that starts right of the cursor begins the next segment, so the tooltip steps
            // back to the row whose segment holds the cursor.
            if (TimeAxis.TransformTime(row.Time) > cursor.X) {
                // if the partition is after the mouse, back up one
                index--;
                if (index < 0) {
                    return base.ToolTip(cursor);
                }
                row = theArray[index] as DataRow;
            }
            time = row.Time;
            object[] vals = row.data;

            if (vals == null) {
                return base.ToolTip(cursor);
            }

            int i;
            // Same scan as ActiveColumn, so tooltip and painting agree on which state a row is in.
            for (i = 1; i < vals.Length; i++) {
                if (vals[i] is double && ((double) vals[i] != 0)) {
                    break;
                }
            }
            int active = i-1;
            
            string name = ((RibbonState) _ribbonStates[active]).Name;
            // The extra tooltip text is added on its own line only when it is non-empty.
            string extra = ((RibbonState) _ribbonStates[active]).ExtraToolTip.Length > 0 ? "\r\n" + ((RibbonState) _ribbonStates[active]).ExtraToolTip : "";
            // The result has four parts: the pane name, the state name, the row time in the axis's
            // format, and the optional extra line.
            return String.Format("{0}\r\n{1}\r\n{2}{3}", 
                                    Name, name, time.ToString(TimeAxis.FormatString), extra);
        }

        /// <summary>GetFactoryDefaultSetting</summary>
        /// <param name="setting">Setting</param>
        /// <returns> A Object value </returns> 
        public static object GetFactoryDefaultSetting(Setting setting)
        {
            // Returns defaults for the ribbon and chart colour settings listed. Any other setting
            // gives null.
            switch (setting) {
                case Setting.chartsPaneColor:
                    return Color.Black;
                case Setting.chartsBackColor:
                    return Color.White;
                case Setting.chartsRibbonsShareBg:
                    return true;
                case Setting.chartsRibbonsShareDivs:
                    return true;
                case Setting.chartsRibbonsShareDivWidth:
                    return 1;
                case Setting.chartsRibbonsPeriod:
                    return BelbeNix.Data.Period.None;
                default:
                    return null;
            }
        }

        /// <summary>GetRibbonStates</summary>
        /// <param name="formula">Formula</param>
        /// <returns><see cref="System.Collections.Generic.List"/></returns>
        public static List<RibbonState> GetRibbonStates(Formula formula) {
            List<RibbonState> states = new List<RibbonState>();
            Color defColor = Color.DarkGray;
            Color backColor = Color.White;

            // One state per formula output, in output order, so output i matches state i.
            for (int i = 0; i < formula.Outputs; ++i) {
                RibbonState state = new RibbonState();
                StringDictionary attr = formula.GetPlotAttributes(i);
                // The colour comes from the output's "color" attribute, falling back to dark gray.
                state.Color = EnumUtils.ParseColorAttribute(attr["color"], defColor);
                if (attr.ContainsKey("name")) {
                    state.Name = attr["name"];
                }
                if (attr.ContainsKey("fillstyle")) {
                    // A fillstyle attribute sets the hatch. Without it the state keeps Cross,
                    // which GetBrush treats as a solid fill.
                    state.HatchStyle = EnumUtils.ParseHatchAttribute(attr["fillstyle"]);
                }
                if (attr.ContainsKey("tooltip")) {
                    state.ExtraToolTip  = attr["tooltip"];
                }
                states.Add(state);
            }
            // Last one is background color
            RibbonState backState = new RibbonState();
            // The background state uses the formula-level colour, defaulting to white, and has an
            // empty name, so its label draws nothing visible.
            backState.Color = EnumUtils.ParseColorAttribute(formula.Attributes["color"], backColor);
            backState.Name = "";
            states.Add(backState);
            return states;
        }
        #endregion
    }
    #endregion

    #region RibbonState
    /// <summary>
    /// RibbonState
    /// </summary>
    [Serializable]
    public class RibbonState : ICloneable, ISerializable
    {
        /// <summary>
        /// Remembers whether this state's label was drawn on the last segment painted, for the 5%
        /// tolerance in Paint.
        /// </summary>
        private bool _drewLastTime;
        private Color    _color = Color.Gray;
        private string       _name = "";
        /// <summary>
        /// Cross doubles as the marker for a solid fill; any other hatch style makes GetBrush
        /// return a hatch brush.
        /// </summary>
        private HatchStyle      _hatchStyle = HatchStyle.Cross;
        /// <summary>
        /// Extra text appended to the pane tooltip; an empty string adds nothing.
        /// </summary>
        private string          _extraToolTip = "";

        /// <summary>Constructor</summary>
        public RibbonState()
        {
        }

        /// <summary>Constructor for deserialization.</summary>
        /// <param name="info">The info object for this serialization operation</param>
        /// <param name="context">The context for this serialization operation.</param>
        protected RibbonState(SerializationInfo info, StreamingContext context) {
            Serialization.DeSerialize(this, info, context, typeof(RibbonState));
        }

        /// <summary>Serializes object members.</summary>
        /// <param name="info">The info object for this serialization operation</param>
        /// <param name="context">The context for this serialization operation.</param>
        /// <permission cref="System.Security.Permissions.SecurityPermission">Serializing this type requires the SerializationFormatter defined by the SecurityPermissionFlag.SerializationFormatter</permission>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(RibbonState));
        }

        /// <summary>Color</summary>
        public Color Color
        {
            get {return _color;}
            set {_color = value;}
        }

        /// <summary>Name</summary>
        public string Name 
        {
            get {return _name;}
            set {_name = value;}
        }

        /// <summary>HatchStyle</summary>
        public HatchStyle HatchStyle
        {
            get {return _hatchStyle;}
            set {_hatchStyle = value;}
        }

        internal bool DrewLastTime
        {
            get {return _drewLastTime;}
            set {_drewLastTime = value;    }
        }

        internal string ExtraToolTip
        {
            get {return _extraToolTip;}
            set {_extraToolTip = value;}
        }


        internal Brush GetBrush(DrawInfo di, Color backColor)
        {
            if (_hatchStyle != HatchStyle.Cross) {
                // The hatch's background is the caller's back colour, so gaps in the pattern match
                // the pane behind it.
                return new HatchBrush(_hatchStyle, di.GetColor(_color), backColor);
            }
            return new SolidBrush(di.GetColor(_color));
        }

        /// <summary>
        /// version of GetBrush that includes opacity
        /// </summary>
        internal Brush GetBrush(DrawInfo di, Color backColor, int opacity) {
            // The opacity goes on both the state colour and the hatch background. For example, 96
            // gives about 38% cover for each.
            Color col = Color.FromArgb(opacity, di.GetColor(_color));
            if (_hatchStyle != HatchStyle.Cross) {
                return new HatchBrush(_hatchStyle, col, Color.FromArgb(opacity, backColor));
            }
            return new SolidBrush(col);
        } 
        
        /// <summary>GetUnnamed</summary>
        /// <param name="number">int</param>
        /// <returns> A string value </returns> 
        public static string GetUnnamed(int number)
        {
            // For example, 3 gives "Unnamed3".
            return "Unnamed" + number.ToString();
        }

        /// <summary>GetDefaultName</summary>
        /// <returns> A string value </returns> 
        public static string  GetDefaultName()
        {
            return "Default";
        }

        #region ICloneable Members

        /// <summary>
        /// Create a shallow copy
        /// </summary>
        /// <returns> A new RibbonState that is a copy of this instance. </returns>
        public object Clone()
        {
            // Every field is a value type or an immutable string, so the shallow copy is
            // independent of the original, including its DrewLastTime flag.
            return this.MemberwiseClone();
        }

        #endregion
    }
    #endregion

}
