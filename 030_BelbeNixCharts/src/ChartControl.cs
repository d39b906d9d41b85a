using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullAlert;
using BelbeNix.BullScript;
using BelbeNix.BullSignal;
using BelbeNix.Collections;
using BelbeNix.Data;
using System.Reflection;


namespace BelbeNix.Charts
{
    public class ChartControl : UserControl
    {
        /// <summary>
        /// The queue is static, so one instance serves every ChartControl. Each control queues its
        /// own formula data sets during paint, asks about pending work through CalculatingItems and
        /// PaneIsProcessing, and removes itself from the queue in Dispose.
        /// </summary>
        private static CalculationQueue _calculationQueue = new CalculationQueue();
        private Chart _chart;
        private PrintDocument _printDoc;
        private DevComponents.DotNetBar.DotNetBarManager _dotNetBar;
        private Parser _parser;
        private DevComponents.DotNetBar.ContextMenuBar _contextMenuBar;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerNewDataRefresh;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer toolTipTimer;
        /// <summary>
        /// Date under the pointer at the last right-click inside a pane, taken from that pane's
        /// time axis in OnMouseRightDown. It stays DateTime.MinValue until the first such click.
        /// </summary>
        public DateTime pointerDate = DateTime.MinValue;
        public Point BullChartsLocation;
        /// <summary>
        /// While true, PaintPanes keeps calling Refresh on the primary data set each time it paints
        /// with no rows. It is cleared once rows arrive or refreshDataCount reaches its limit.
        /// </summary>
        private bool refreshDataAfterStartBullCharts = true;
        private CursorManager ChartCursors;
        /// <summary>
        /// Shortcut word being typed: null means no shortcut is in progress. OnKeyPress sets it to
        /// "" on '/' in test mode and then appends letters and digits. Backspace in OnKeyDown trims
        /// it, and Escape or a match resets it to null.
        /// </summary>
        private string _shortCutWord;
        /// <summary>
        /// One-shot flag. The next OnKeyPress clears it and does nothing else, so the character
        /// produced by the key that triggered a copy or a placement does not start symbol typing or
        /// a snap.
        /// </summary>
        private bool _controlPressed;
        /// <summary>
        /// Counts the refresh attempts PaintPanes makes while the primary data set is empty. Ten or
        /// more stops further attempts.
        /// </summary>
        private int refreshDataCount;
        private bool newAddedWidget;
        /// <summary>
        /// Undo stack with the newest entry at the end. pushUndoList keeps it at 50 entries by
        /// dropping the oldest, and FormUndo pops from the end.
        /// </summary>
        private List<undoComponents> undoList = new List<undoComponents>();
        /// <summary>
        /// Snapshot of widget points taken on mouse down, before a possible drag. OnMouseMove
        /// pushes it only when the drag really moves (op is not null) and then replaces it with an
        /// empty entry, so a plain click adds no undo step and a long drag adds exactly one.
        /// </summary>
        private undoComponents potentialUndoComponent;
        /// <summary>
        /// Off-screen bitmap that holds the fully painted panes. OnPaint copies it to the screen
        /// and discards it when the control size no longer matches.
        /// </summary>
        private Bitmap doubleBuffer;
        /// <summary>
        /// When true, the next OnPaint repaints every pane into doubleBuffer. Otherwise the cached
        /// bitmap is reused and only the overlay layer is drawn.
        /// </summary>
        private bool redrawAll = true;
        /// <summary>
        /// One-shot timer started by PaintPanes when a chart pane reports fading plots. Its tick
        /// lowers each plot's fade once.
        /// </summary>
        private System.Windows.Forms.Timer timerFade;
        public BelbeNix.Collections.ISet SelectedWidgets;
        /// <summary>
        /// Widgets repainted on every frame over the cached bitmap. CheckForegroundWidgets rebuilds
        /// it from the selection.
        /// </summary>
        internal BelbeNix.Collections.ISet ForegroundWidgets;
        /// <summary>
        /// Zero-width label that receives focus when the user clicks a pane other than the notes
        /// pane while the notes editor has focus. Its key events are forwarded to this control's
        /// key handlers.
        /// </summary>
        private Label lbDummy;
        /// <summary>
        /// Set when a left click lands on a chart pane's plus icon. Any mouse move during the press
        /// clears it, so OnMouseUp fires PlusIconClicked only for a click without dragging.
        /// </summary>
        private bool plusIconClicked;
        /// <summary>
        /// Axis painter whose margin was right-clicked. The value-axis menu commands in ItemClick
        /// act on it.
        /// </summary>
        private ValueAxisPainter _contextMenuAxisPainter;
        /// <summary>
        /// Timer that runs every five seconds from construction and asks the chart's time axis to
        /// auto-scroll.
        /// </summary>
        private System.Windows.Forms.Timer timerAutoScroll;
        private bool _showCrosshair;
        private bool _mouseOverChart;
        /// <summary>
        /// Set when data changes and cleared at the start of each OnPaint. While set, clicks and
        /// hover skip widget hit testing, because widget screen positions may still reflect the old
        /// data.
        /// </summary>
        private bool _hitTestSuspendedUntilRepaint;
        /// <summary>
        /// Owner window for property dialogs opened on double-click. Defaults to this control.
        /// </summary>
        private IWin32Window _dialogOwner;
        private DragMode _dragMode;
        /// <summary>
        /// Mode that was active before a splitter drag began. It is restored on mouse up, so a
        /// pending placement resumes afterwards.
        /// </summary>
        private DragMode _preSplitDragMode;
        /// <summary>
        /// Pane that was under the pointer at mouse down. Panning, zooming and the zoom rubber band
        /// use this pane even if the pointer leaves it.
        /// </summary>
        private Pane _dragPane;
        private Pane _selectedPane;
        /// <summary>
        /// True between a left mouse down and the matching mouse up.
        /// </summary>
        private bool _draggingMouse;
        /// <summary>
        /// Becomes true once the pointer has travelled more than SystemInformation.DragSize from
        /// _dragStart. Every drag action waits for it.
        /// </summary>
        private bool _dragHasMoved;
        private Point _dragStart;
        private Point _dragLast;
        /// <summary>
        /// Index, within the list of shownable panes, of the pane above the splitter being dragged.
        /// </summary>
        private int _dragSplitter;
        /// <summary>
        /// Handle of _handleOwner being dragged. -1 means no handle was hit; after placement it may
        /// hold a Placement code.
        /// </summary>
        private int _handleIndex;
        private Widget _handleOwner;
        /// <summary>
        /// Template widget for the active drawing tool. Each completed placement clones it so the
        /// same tool stays ready for the next one.
        /// </summary>
        private Widget _newWidget;
        /// <summary>
        /// Set when a placement completes. The next OnMouseUp records an "add" undo entry and
        /// clears it; DeleteSelection also uses it to remove a freshly placed alert line directly.
        /// </summary>
        private bool _justAddedWidget;
        /// <summary>
        /// Virtual (date, value) points collected so far for _newWidget. The array is sized to the
        /// widget's PrePlaceRequired count.
        /// </summary>
        private VirtualPoint[] _prePlacePoints;
        private int _prePlaceIndex;
        /// <summary>
        /// True while the first pre-place cross of a two-point widget is hidden during its initial
        /// drag.
        /// </summary>
        private bool _hideFirstPreplace;
        /// <summary>
        /// Consecutive OnPaint failures. A successful paint resets it to zero.
        /// </summary>
        private int countDrawError;
        /// <summary>
        /// Screen point where the current swing-line segment started. Movement for drag detection
        /// and handle moves is measured from it.
        /// </summary>
        private Point _lastHandlePoint = Point.Empty;
        /// <summary>
        /// Crosshair position supplied from outside, used when the pointer is not over the chart.
        /// DateTime.MinValue means there is none.
        /// </summary>
        public DateTime crosshairDateTime = DateTime.MinValue;
        public double crosshairValue = double.MinValue;
        private const int WM_USER = 1024;
        /// <summary>
        /// The rich edit EM_FORMATRANGE message, WM_USER + 57 = 1081, used to print the notes
        /// editor.
        /// </summary>
        private const int EM_FORMATRANGE = WM_USER + 57;
        /// <summary>
        /// These are public delegate fields rather than events, so any code holding the control can
        /// replace or invoke them. This class invokes them directly.
        /// </summary>
        public EventHandler SaveChartEventHandler;
        public EventHandler PlusIconClicked;
        public EventHandler DisablePercentMode;
        public EventHandler ApplyIntelliChartsInfoEventHandler;
        public EventHandler UpdateChartTimeRangeHandler;
        public SystemShortCutKeyEventHandler SysShortCutKeyEventHandler;
        public CancelEventHandler BeforeShowToolTipEventHandler;
        public EventHandler AfterShowToolTipEventHandler;
        public EventHandler DeleteAlertLineEventHandler;
        public EventHandler VolumnPaneVisibleChangedEventHandler;

        /// <summary>
        /// Builds the control without a chart. The Chart property must be assigned before the
        /// control can paint or handle input.
        /// </summary>
        public ChartControl()
        {
            _dialogOwner = this;
            SelectedWidgets = new Set();
            ForegroundWidgets = new Set();
            InitializeComponent();
            _chart = null;
            ChartCursors = CursorManager.Default;
            // UserPaint with AllPaintingInWmPaint routes all drawing through OnPaint. With the
            // empty OnPaintBackground there is no separate erase, so no flicker between erase and
            // paint.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            // The control subscribes to its own event, so every view-mode change also retiles or
            // restacks the panes in ChartControl_IndicatorViewModeChanged.
            IndicatorViewModeChanged += ChartControl_IndicatorViewModeChanged;
            InvalidateAll();
            // Fills the shortcut key table that SystemShortCutKey looks up.
            BuildHashtable();
            SetDummyLabelEvents();
        }

        /// <summary>
        /// Plain SendMessage with integer arguments. FormatRange uses it to send EM_FORMATRANGE
        /// with a zero lParam, which frees the rich edit control's cached formatting.
        /// </summary>
        [DllImport("USER32.DLL", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, uint wMsg, int wParam, int lParam);

        /// <summary>
        /// Same user32 entry point declared with a FORMATRANGE passed by reference, so the
        /// structure is marshalled as the message's lParam.
        /// </summary>
        [DllImport("USER32.DLL", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern int SendMessageFormatRange(IntPtr hWnd, uint wMsg, int wParam, ref FORMATRANGE lParam);

        /// <summary>
        /// Raised when a drawing tool finishes placing a widget, and after a drag-box zoom with
        /// empty arguments.
        /// </summary>
        public event WidgetPlacedEventHandler WidgetPlaced;
        /// <summary>
        /// Relayed from a placed alert line's own BeforeAlertLinePlacing event through
        /// AlertLine_BeforePlacing.
        /// </summary>
        public event BeforeWidgetPlacingEventHandler BeforeAlertLinePlacing;
        public event WidgetPlacedEventHandler AlertLinePlaced;
        public event CursorInfoChangedEventHandler CursorInfoChanged;
        public event StartedTypingSymbolEventHandler StartedTypingSymbol;
        public event ShowDialogEventHandler ShowDialog;
        public event SaveCsvDataEventHandler SaveCsvData;
        public event ShortCutTypedEventHandler ShortCutTyped;
        public event SecurityEventHandler RequestSecurityChange;
        public event EventHandler SelectionChanged;
        public event EventHandler SelectedPaneChanged;
        public event EventHandler TitleChanged;
        public event EventHandler SettingsChanged;
        public event EventHandler UndoZoomChanged;
        public event EventHandler EscapePressed;
        public event EventHandler StartInstantRepeat;
        public event EventHandler EndInstantRepeat;
        public event EventHandler IndicatorViewModeChanged;
        public event ChartObjectChangedEventHandler AfterWidgetPropChanged;

        /// <summary>
        /// this event occur when the chart control receive a Key Down event from the keyboard
        /// used for intellicharts widget to handle key down stroke
        /// </summary>
        public event KeyEventHandler ChartControlKeyDown;

        public event EventHandler WidgetDragged;

        /// <summary>
        /// Creates the three timers inside the components container so that Dispose releases them.
        /// The tooltip delay is 200 ms, auto-scroll runs every 5000 ms and starts enabled, and fade
        /// ticks every 300 ms. timerNewDataRefresh keeps the Windows Forms default interval of 100
        /// ms.
        /// </summary>
        private void InitializeComponent()
        {
            
            components = new System.ComponentModel.Container();
            timerNewDataRefresh = new System.Windows.Forms.Timer(components);
            timerNewDataRefresh.Tick += new EventHandler(timerNewDataRefresh_Tick);
            toolTipTimer = new System.Windows.Forms.Timer(components);
            timerAutoScroll = new System.Windows.Forms.Timer(components);
            timerFade = new System.Windows.Forms.Timer(components);
            lbDummy = new System.Windows.Forms.Label();
            SuspendLayout();
            toolTipTimer.Interval = 200;
            toolTipTimer.Tick += new EventHandler(toolTipTimer_Tick);
            timerAutoScroll.Enabled = true;
            timerAutoScroll.Interval = 5000;
            timerAutoScroll.Tick += new EventHandler(timerAutoScroll_Tick);
            timerFade.Interval = 300;
            timerFade.Tick += new EventHandler(timerFade_Tick);
            lbDummy.AutoSize = true;
            lbDummy.Location = new System.Drawing.Point(0, 0);
            lbDummy.Name = "lbDummy";
            lbDummy.Size = new System.Drawing.Size(0, 13);
            lbDummy.TabIndex = 0;
            Controls.Add(lbDummy);
            Name = "ChartControl";
            Size = new System.Drawing.Size(512, 360);
            ResumeLayout(false);
            PerformLayout();
        
        }

        /// <summary>
        /// The control leaves the shared calculation queue before the disposing check, so its
        /// entries are removed on both dispose paths. On an explicit dispose it also disposes the
        /// chart, the timer container and any live tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _calculationQueue.RemoveChartControl(this);
            if (disposing)
            {
                if (Chart != null)
                {
                    Chart.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }

                if (toolTip != null)
                {
                    toolTip.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Menu manager searched first by the SetPopup helpers when they look up a menu item by
        /// name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevComponents.DotNetBar.DotNetBarManager DotNetBar
        {
            get { return _dotNetBar; }
            set { _dotNetBar = value; }
        }

        /// <summary>
        /// Context menu bar used as the fallback lookup by the SetPopup helpers and as the only
        /// source of popups in ShowPopup.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevComponents.DotNetBar.ContextMenuBar ContextMenu
        {
            get { return _contextMenuBar; }
            set { _contextMenuBar = value; }
        }

        /// <summary>
        /// Script parser passed to each data set through DeserializeInfo when a chart is attached.
        /// Set it before assigning Chart so formulas can be rebuilt.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Parser Parser
        {
            get { return _parser; }
            set { _parser = value; }
        }

        /// <summary>
        /// Assigning null throws. Assigning the chart already held does nothing, so the load work
        /// in SetChart runs only for a different chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Chart Chart
        {
            get { return _chart; }
            set {
                if (value == null) throw new ArgumentNullException("Chart");

                if (value != _chart) {
                    SetChart(value);
                }
            }
        }

        public bool AddingSwingLineWidget
        {
            get { return _addingSwingLineWidget; }
            set { _addingSwingLineWidget = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Crosshair
        {
            get { return _showCrosshair; }
            set {
                _showCrosshair = value;
                InvalidateTemp();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoScale
        {
            get {
                if (SelectedChartPane == null) {
                    return false;
                }
                return SelectedChartPane.ValueAxes.DefaultAxis.AutoScale;
            }
            set {
                if (SelectedChartPane != null) {
                    foreach (ValueAxis valueAxis in SelectedChartPane.ValueAxes) {
                        valueAxis.AutoScale = value;
                    }
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Pane SelectedPane
        {
            get {
                if (_selectedPane == null) {
                    return Chart.Panes[0];
                }
                return _selectedPane;
            }
            set {
                if (value != null) {
                    _selectedPane = value;
                    OnSelectedPaneChanged(EventArgs.Empty);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChartPane SelectedChartPane
        {
            get { return SelectedPane as ChartPane; }
            set { SelectedPane = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWin32Window DialogOwner
        {
            get { return _dialogOwner; }
            set { _dialogOwner = value; }
        }

        /// <summary>
        /// True while the shared queue still holds formula work for this control.
        /// </summary>
        public bool CalculatingItems
        {
            get { return _calculationQueue.ChartHasTasksInQueue(this); }
        }

        /// <summary>
        /// Order matters. The old chart is detached, the new one attached and selection state
        /// reset. Then each data set finishes deserialising; the ones with bad formulas are removed
        /// along with every widget that depends on them. Only after that are indicator columns
        /// prepared and data refreshed, the panes sized to the control, and the dirty flag cleared.
        /// Clearing the flag last means the repairs made while loading do not mark the chart as
        /// changed.
        /// </summary>
        private void SetChart(Chart chart)
        {
            if (_chart != null) {
                _chart.ChartControl = null;
            }

            _chart = chart;
            _chart.ChartControl = this;
            _selectedPane = null;
            ResetState();

            // Data sets whose formulas failed. They are removed after the loop because the
            // DataSets collection cannot change while it is being enumerated.
            IList brokenDataSets = new ArrayList();
            // Strings are immutable, so SetDataSetStatus receives this by reference. Additions
            // made there reach this local and are shown in the warning box below.
            string warnings = "";
            foreach (DataSet dataSet in _chart.DataSets) {
                SetDataSetStatus(dataSet, brokenDataSets, ref warnings);
            }

            // For each broken set, every chart pane is scanned for widgets whose DependsOn reports
            // it. The list is filled first and removed second so the Widgets collection is not
            // changed during its own enumeration.
            foreach (DataSet broken in brokenDataSets) {
                IList dependents = new ArrayList();
                _chart.DataSets.Remove(broken);
                foreach (ChartPane pane in _chart.ChartPanes) {
                    dependents.Clear();
                    foreach (Widget w in pane.Widgets) {
                        if (w != null && w.DependsOn(broken)) {
                            dependents.Add(w);
                        }
                    }

                    foreach (Widget w in dependents) {
                        pane.Widgets.Remove(w);
                    }
                }
            }

            // Each failure adds a line of the form "\r\n* message", so a non-empty string means at
            // least one data set was dropped. All failures are shown together in one warning box.
            if (warnings.Length > 0) {
                MessageBox.Show("Warnings loading chart:" + warnings +
                                "\r\n\r\nIndicator changes may be the result of upgrading.\r\n" +
                                "It is recommended that you remove and re-add any affected\r\n" +
                                "indicator then resave your chart, workspace or template.",
                                Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Column preparation runs after broken data sets are gone, so indicators only prepare
            // columns of data sets that loaded.
            foreach (ChartPane pane in _chart.ChartPanes) {
                foreach (Plot plot in pane.Widgets.Plots) {
                    if (plot is IndicatorPlot) {
                        ((IndicatorPlot) plot).PrepareDataSetColumns();
                    }
                }
            }

            _chart.DataSets.RefreshAll();
            // The chart takes the control's size and the panes are rescaled to its height. The
            // resize anchor is taken first so the scaling starts from the current pane heights.
            _chart.Size = Size;
            _chart.Panes.SetResizeAnchor();
            // In stacked indicator mode, the tab that was last selected is restored.
            if (_chart.TabPane != null) {
                _chart.TabPane.SetSelected(_chart.LastStackedPane);
            }
            _chart.Panes.ScalePanes(_chart.Height);
            InvalidateAll();
            Chart.IsDirty = false;
            // Announces a whole-chart change to AfterWidgetPropChanged listeners once loading is
            // complete.
            WidgetPropChanged(this, new ChartObjectChangedEventArgs(ChartObjectChangedAction.ChartChange));
        }

        /// <summary>
        /// Public entry for callers outside the load path. The warnings string is passed by value
        /// here, so text added inside does not reach the caller. Only the brokenDataSets list shows
        /// which sets failed.
        /// </summary>
        public void SetDataSetStatus(DataSet dataSet, IList brokenDataSets, string warnings)
        {
            SetDataSetStatus(dataSet, brokenDataSets, ref warnings);
        }

        /// <summary>
        /// Completes deserialisation of one data set with the control's parser and the chart's
        /// first chopped date. It subscribes the four data events only after that succeeds, so a
        /// broken set never notifies the control. Only BadFormulaException is caught; it is
        /// recorded in whichever of the two outputs is not null. Any other exception propagates to
        /// the caller.
        /// </summary>
        private void SetDataSetStatus(DataSet dataSet, IList brokenDataSets, ref string warnings)
        {
            var deserializeInfo = new DeserializeInfo();
            deserializeInfo.Parser = Parser;
            deserializeInfo.InvokeFrom = this;
            try
            {
                dataSet.CompleteDeserialize(deserializeInfo);
                dataSet.FirstChoppedDate = _chart.FirstChoppedDate;
                dataSet.TimeRangeChanged += DataSet_TimeRangeChanged;
                dataSet.NewData += DataSet_NewData;
                dataSet.SnapshotComplete += DataSet_SnapshotComplete;
                dataSet.InvalidateData += DataSet_InvalidateData;
            }
            catch (BadFormulaException ex)
            {
                if (warnings != null)
                {
                    warnings += "\r\n* " + ex.Message;
                }

                if (brokenDataSets != null)
                {
                    brokenDataSets.Add(dataSet);
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DragMode DragMode {
            get { return _dragMode; }
            set {
                _dragMode = value;
                switch (_dragMode) {
                    case DragMode.TranslateScale:
                        Cursor = Cursors.Default;
                        break;
                    case DragMode.ZoomScale:
                        Cursor = ChartCursors.ZoomIn;
                        break;
                    case DragMode.DragSplitter:
                        Cursor = Cursors.HSplit;
                        break;
                }

                if (_dragMode != DragMode.DropNewWidget) {
                    // Repaints first so any pre-place crosses already on screen disappear before
                    // the tool state is dropped.
                    if (_newWidget != null && _prePlaceIndex > 0) {
                        InvalidateTemp();
                    }

                    if (_dragMode != DragMode.DragSplitter) {
                        _newWidget = null;
                        _prePlaceIndex = 0;
                        _prePlacePoints = null;
                    }
                }
            }
        }
        /// <summary>
        /// Drops the selection, the zoom undo history and the right-clicked widget so nothing
        /// refers to the previous chart.
        /// </summary>
        private void ResetState()
        {
            if (SelectedWidgets != null) {
                SelectedWidgets.Clear();
            }

            if (_undoZoomList != null) {
                _undoZoomList.Clear();
            }

            _rightClickWidget = null;
        }
        /// <summary>
        /// Maps key names to commands for the host. Keys are Keys.ToString() names such as "S" or
        /// "F5", or "ctrl" plus a key name. Each value carries a command name and whether the child
        /// form or the MDI parent should run it.
        /// </summary>
        private Hashtable _keyTable;
        private void BuildHashtable()
        {
            _keyTable = new Hashtable();
            _keyTable.Add(Keys.C.ToString(), new ShortCutKeyEventArgs("GlobalCopy", "formchild"));
            _keyTable.Add(Keys.E.ToString(), new ShortCutKeyEventArgs("ChartInsertSecurity", "formchild"));
            _keyTable.Add(Keys.G.ToString(), new ShortCutKeyEventArgs("MdiGetLatestData", "formmdi"));
            _keyTable.Add(Keys.I.ToString(), new ShortCutKeyEventArgs("ChartInsertIndicator", "formchild"));
            _keyTable.Add(Keys.N.ToString(), new ShortCutKeyEventArgs("MdiNewChartPrompt", "formmdi"));
            _keyTable.Add(Keys.O.ToString(), new ShortCutKeyEventArgs("MdiOpen", "formmdi"));
            _keyTable.Add(Keys.P.ToString(), new ShortCutKeyEventArgs("FormPrint", "formchild"));
            _keyTable.Add(Keys.R.ToString(), new ShortCutKeyEventArgs("ChartRepeatWidget", "formchild"));
            _keyTable.Add(Keys.S.ToString(), new ShortCutKeyEventArgs("FormSave", "formchild"));
            _keyTable.Add(Keys.T.ToString(), new ShortCutKeyEventArgs("ChartApplyTemplate", "formchild"));
            _keyTable.Add(Keys.V.ToString(), new ShortCutKeyEventArgs("FormPaste", "formchild"));
            _keyTable.Add(Keys.Z.ToString(), new ShortCutKeyEventArgs("FormUndo", "formchild"));
            _keyTable.Add(Keys.F12.ToString(), new ShortCutKeyEventArgs("FormSaveAs", "formchild"));
            _keyTable.Add(Keys.F1.ToString(), new ShortCutKeyEventArgs("MdiHelpBullCharts", "formmdi"));
            _keyTable.Add(Keys.F3.ToString(), new ShortCutKeyEventArgs("ChartStackIndicators", "formchild"));
            _keyTable.Add(Keys.F4.ToString(), new ShortCutKeyEventArgs("FormChangeSymbol", "formchild"));
            _keyTable.Add(Keys.F6.ToString(), new ShortCutKeyEventArgs("MdiSymbolManager", "formmdi"));
            _keyTable.Add(Keys.F5.ToString(), new ShortCutKeyEventArgs("ChartRefresh", "formchild"));
            _keyTable.Add(Keys.F7.ToString(), new ShortCutKeyEventArgs("ChartMaximisePane", "formchild"));
            _keyTable.Add(Keys.F8.ToString(), new ShortCutKeyEventArgs("MdiScanManager", "formmdi"));
            _keyTable.Add(Keys.F9.ToString(), new ShortCutKeyEventArgs("MdiMaximiseWindow", "formmdi"));
            _keyTable.Add(Keys.F11.ToString(), new ShortCutKeyEventArgs("MdiMultiMonitor", "formmdi"));
            _keyTable.Add(Keys.X.ToString(), new ShortCutKeyEventArgs("ChartCrosshair", "formchild"));
            _keyTable.Add(Keys.Delete.ToString(), new ShortCutKeyEventArgs("ChartDeleteAll", "formchild"));
            // The "ctrl" entries are looked up only when Control is held: Ctrl+F4 in a top-level
            // form, and Ctrl with any key in an MDI child.
            _keyTable.Add("ctrlF4", new ShortCutKeyEventArgs("MdiClose", "formmdi"));
            _keyTable.Add("ctrlLeft", new ShortCutKeyEventArgs("PrevTab", "formmdi"));
            _keyTable.Add("ctrlRight", new ShortCutKeyEventArgs("NextTab", "formmdi"));
        }
        /// <summary>
        /// Screen position at the last tooltip restart. The tooltip timer is restarted only when
        /// the pointer really moves.
        /// </summary>
        private Point _lastTipMouse = Point.Empty;
        /// <summary>
        /// Stack of DateRange values: SetUndoZoom pushes the visible range and UndoZoom pops the
        /// newest one.
        /// </summary>
        private IList _undoZoomList = new ArrayList();
        /// <summary>
        /// Pointer position of the last right-click on a widget. A tip viewer created from that
        /// menu is placed here.
        /// </summary>
        private Point _rightClickPoint = Point.Empty;
        /// <summary>
        /// Forces the next paint to rebuild the cached pane bitmap, then queues an asynchronous
        /// repaint.
        /// </summary>
        public void InvalidateAll()
        {
            redrawAll = true;
            Invalidate();
        }

        /// <summary>
        /// Refresh paints synchronously. Because redrawAll is not set, only the overlay is redrawn
        /// on top of the cached bitmap, which keeps handle and crosshair feedback fast.
        /// </summary>
        public void InvalidateTemp()
        {
            Refresh();
        }

        /// <summary>
        /// Left empty because OnPaint covers the whole client area from the bitmap, so an erase
        /// would only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Paints in two steps. When redrawAll is set, the panes are painted into the cached
        /// bitmap. The bitmap is then copied to the screen and the overlay is drawn on top.
        /// Exceptions are caught so a bad widget or data state cannot crash the message loop.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // A paint is taking place, so widget positions match the current data again and
                // hit testing may resume.
                _hitTestSuspendedUntilRepaint = false;
                base.OnPaint(e);

                // In the designer there is no chart, so only a labelled frame is drawn.
                if (DesignMode) {
                    e.Graphics.Clear(BackColor);
                    e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
                    e.Graphics.DrawString("Chart Control", Font, Brushes.Black, 0, 0);
                    return;
                }

                // A bitmap sized for the old control size is discarded. Creating a new one below
                // forces a full repaint.
                if (doubleBuffer != null) {
                    if ((doubleBuffer.Width != Width) || (doubleBuffer.Height != Height)) {
                        doubleBuffer.Dispose();
                        doubleBuffer = null;
                    }
                }

                if (doubleBuffer == null) {
                    doubleBuffer = new Bitmap(Width, Height, e.Graphics);
                    Graphics.FromImage(doubleBuffer);
                    redrawAll = true;
                }

                // Both layers share one DrawInfo and only its Graphics is switched, from the
                // bitmap to the screen.
                var di = new DrawInfo(e.Graphics);
                var paintForeground = true;
                // After a full repaint paintForeground becomes false. PaintMainItems has just
                // rebuilt ForegroundWidgets, so PaintTempItems skips doing that again and skips
                // the plots' range recalculation.
                if (redrawAll) {
                    var memoryGraphics = Graphics.FromImage(doubleBuffer);
                    di.Graphics = memoryGraphics;
                    PaintMainItems(di);
                    redrawAll = false;
                    paintForeground = false;
                }

                var g = e.Graphics;
                g.DrawImage(doubleBuffer, 0, 0);
                di.Graphics = g;
                PaintTempItems(di, paintForeground);
                // Reaching this line means the paint worked, so the failure count starts again.
                this.countDrawError = 0;
            }
            catch (Exception ex)
            {
                string s = ex.ToString();
                // The first 100 consecutive failures (count 0 to 99) only schedule another paint,
                // which lets short-lived states such as half-loaded data recover. From the 101st
                // consecutive failure on, every failed paint shows the exception text instead.
                if (this.countDrawError < 100)
                {
                    this.Invalidate();
                }
                else
                {
                    MessageBox.Show("BullCharts can't draw the chart." +
                       "\nError: \n" + s);
                }
                ++(this.countDrawError);
            }
        }

        /// <summary>
        /// Builds the main layer. Formula data sets are prepared first, so panes paint computed
        /// values. ForegroundWidgets is then rebuilt and pane positions fixed before the panes are
        /// painted. Cursor info is reported last, even with no chart, because the values under the
        /// pointer may have changed with the repaint.
        /// </summary>
        private void PaintMainItems(DrawInfo di)
        {
            if (Chart == null) {
                di.Graphics.Clear(BackColor);
            }
            else {
                PrepareDataSetsForPaint();
                CheckForegroundWidgets();
                Chart.Panes.SetYPositions();
                foreach (Pane pane in Chart.Panes) {
                    pane.CheckControlPositions();
                }
                PaintPanes(di);
            }

            UpdateCursorInfo();
        }

        /// <summary>
        /// Queues a task for each formula data set that still has work. If anything was queued,
        /// lets the shared queue process it during this paint.
        /// </summary>
        private void PrepareDataSetsForPaint()
        {
            bool queued = false;
            foreach (DataSet ds in Chart.DataSets)
            {
                if (ds is FormulaDataSet)
                {
                    FormulaDataSet fds = (FormulaDataSet)ds;
                    if (fds.AnyWorkToDo())
                    {
                        CalculationQueue.Task task = new CalculationQueue.Task();
                        task.ChartControl = this;
                        task.FormulaDataSet = fds;
                        _calculationQueue.AddTask(task);
                        queued = true;
                    }
                }
            }

            if (queued)
            {
                _calculationQueue.ProcessDuringPaint(this);
            }
        }

        /// <summary>
        /// Draws the per-frame overlay over the cached bitmap: foreground widgets, selection
        /// handles, the zoom rubber band, pre-place crosses and the crosshair. When tempOnly is
        /// true, the bitmap was reused, so foreground membership and plot ranges are recomputed
        /// first because the selection or plot data may have changed since the last full repaint.
        /// </summary>
        private void PaintTempItems(DrawInfo di, bool tempOnly)
        {
            if (tempOnly) {
                CheckForegroundWidgets();
                foreach (Widget w in ForegroundWidgets) {
                    if (w is Plot) {
                        ((Plot) w).DetermineRange();
                    }
                }
            }

            Graphics g = di.Graphics;
            // If any foreground widget is a WormaldTriangleWidget, every widget of that type in
            // every pane is repainted in the overlay as well, not just the foreground ones.
            bool doCycles = TypeInSet(ForegroundWidgets, typeof (WormaldTriangleWidget));
            foreach (ChartPane pane in Chart.ChartPanes) {
                // Widgets of hidden panes are skipped for normal painting, but their multi-pane
                // parts are still drawn below.
                var painted = pane.Visible;
                var paintedCycles = false;
                foreach (Widget w in pane.Widgets) {
                    if (ForegroundWidgets.Contains(w)
                        || (doCycles && w is WormaldTriangleWidget)) {
                        var bPainted = true;
                        if (painted) {
                            // In percent mode, a widget in the price pane is drawn only if it is a
                            // styled plot or a vertical line labelled exactly "Start Date".
                            // Widgets in other panes are unaffected.
                            if (Chart.isPercentMode &&
                                !(w is StyledPlot)
                                && w.Pane == Chart.PricePane) {
                                if (w is VertLineWidget) {
                                    if (((VertLineWidget) w).Label != null &&
                                        ((VertLineWidget) w).Label == "Start Date") {
                                        bPainted = true;
                                    }
                                    else {
                                        bPainted = false;
                                    }
                                }
                                else {
                                    bPainted = false;
                                }
                            }
                            if (bPainted) {
                                // Clipped to the widget's own pane so drawing cannot spill into
                                // neighbouring panes.
                                g.SetClip(w.Pane.DrawArea);
                                if (w.Visible) {
                                    w.Paint(di);
                                }

                                if (w is CycleAnalysisWidget) {
                                    paintedCycles = true;
                                }
                            }
                        }

                        // Multi-pane widgets also draw their cross-pane part with clipping
                        // removed. This runs for every pane the loop visits, including hidden
                        // ones, as long as the widget was not suppressed by percent mode.
                        if ((w is IPropertyMultiPane && ((IPropertyMultiPane) w).MultiPane) && (bPainted)) {
                            g.ResetClip();
                            ((IPropertyMultiPane) w).OnPaintMultiPane(di);
                        }
                    }
                }

                // Cycle arcs for the pane are drawn once after all of its widgets, and only if at
                // least one cycle widget was painted.
                if (paintedCycles && painted) {
                    CycleAnalysisWidget.PaintArcs(di, pane);
                }
            }

            // Handles are drawn after every widget so they stay on top, and only for visible
            // widgets in visible panes.
            foreach (Widget w in SelectedWidgets) {
                if (w.Visible && w.Pane.Visible) {
                    g.SetClip(w.Pane.DrawArea);
                    w.PaintHandles(di);
                }
            }

            // The zoom rubber band shows only after the drag threshold is passed and only over a
            // chart pane.
            if (_dragHasMoved && _dragMode == DragMode.ZoomScale && (_dragPane != null && _dragPane is ChartPane)) {
                var pane = (ChartPane)_dragPane;
                var timeAxis = pane.TimeAxis;
                g.SetClip(pane.DrawArea);
                var rect = Geometry.MakeRect(_dragStart, _dragLast);
                // With auto-scaling, a drag zoom keeps the vertical fit. The box is therefore
                // stretched vertically to the data range between the two dragged dates, showing
                // what the zoomed view will contain. The dates are swapped when the drag went
                // right to left so the range query gets them in order.
                if (pane.ValueAxes.DefaultAxis.AutoScale) {
                    var date1 = timeAxis.TransformPosition(_dragStart.X);
                    var date2 = timeAxis.TransformPosition(_dragLast.X);
                    if (date1 > date2) {
                        var tempDate = date2;
                        date2 = date1;
                        date1 = tempDate;
                    }

                    var range = pane.ValueAxes.DefaultAxis.GetLocalRange(pane, date1, date2, true);
                    if (range != null) {
                        var topOfBox = pane.ValueAxes.DefaultAxis.TransformValue(range.Max);
                        var bottomOfBox = pane.ValueAxes.DefaultAxis.TransformValue(range.Min);
                        rect = Geometry.MakeRect(_dragStart.X, topOfBox, _dragLast.X, bottomOfBox);
                    }
                }

                using (var pen = new Pen(Color.FromKnownColor(KnownColor.Highlight))) {
                    // The fill uses the highlight colour at alpha 28 out of 255, about 11%
                    // opacity, so the data under the box stays visible.
                    using (Brush b = new SolidBrush(Color.FromArgb(28, pen.Color))) {
                        g.DrawRectangle(pen, rect);
                        g.FillRectangle(b, rect);
                    }
                }
            }

            g.ResetClip();
            // Each collected pre-place point is drawn as an X with 5-pixel arms. The first cross
            // of a two-point widget stays hidden while its initial drag is under way.
            if (_newWidget != null && _prePlaceIndex > 0 && !_hideFirstPreplace) {
                var sizePlus = new Size(5, 5);
                var sizeMinus = new Size(-5, 5);
                using (var pen = di.CreateHandlePen()) {
                    for (var i = 0; i < _prePlaceIndex; i++) {
                        var p = new Point(_newWidget.TimeAxis.TransformTime(_prePlacePoints[i].X),
                                          _newWidget.ValueAxis.TransformValue(_prePlacePoints[i].Y));
                        g.DrawLine(pen, p - sizePlus, p + sizePlus);
                        g.DrawLine(pen, p - sizeMinus, p + sizeMinus);
                    }
                }
            }

            // A live crosshair follows the pointer while it is over the chart. Otherwise an
            // externally set crosshairDateTime and crosshairValue are drawn, positioned with the
            // price pane's time axis and right value axis.
            if (Crosshair && _mouseOverChart) {
                var mousePoint = PointToClient(MousePosition);
                foreach (Pane pane in Chart.Panes) {
                    if (pane.Visible) { 
                        pane.PaintCrosshair(di, mousePoint);
                    }
                }
            }
            else if(Crosshair && crosshairDateTime > DateTime.MinValue)
            {
                int intX = int.MinValue;
                int intY = int.MinValue;
                intX = Chart.PricePane.TimeAxis.TransformTime(crosshairDateTime);
                intY = Chart.PricePane.RightAxisPainter.ValueAxis.TransformValue(crosshairValue);
                Point crosshairPoint = new Point(intX, intY);
                
                foreach (Pane pane in Chart.Panes) { 
                    if (pane.Visible && crosshairPoint.X > int.MinValue && crosshairPoint.Y > int.MinValue)
                    {
                        pane.PaintCrosshair(di, crosshairPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Paints both layers in one pass onto any Graphics, clearing it first. Unlike OnPaint, it
        /// does not use the cached bitmap.
        /// </summary>
        public void PaintGraphic(DrawInfo di)
        {
            di.Graphics.Clear(BackColor);
            PaintMainItems(di);
            PaintTempItems(di, false);
        }

        /// <summary>
        /// Paints every visible pane in order. On screen, a splitter is drawn above each visible
        /// pane after the first; when capturing, a frame is drawn instead. Multi-pane widgets that
        /// are not foreground are drawn in a second pass so they sit above every pane. Any space
        /// below the last pane is filled, and the fade timer starts if a pane has fading plots.
        /// </summary>
        private void PaintPanes(DrawInfo di)
        {
            var g = di.Graphics;
            g.ResetClip();
            var paintedFade = false;
            if (refreshDataAfterStartBullCharts)
            {
                // Example: if data never arrives, each paint refreshes and counts up, and the
                // tenth attempt brings the count to 10, which ends the retries. When the security
                // has a SymbolRef property or the configured data source's name matches, the count
                // jumps to 10 first, so only one refresh is made before the flag is cleared on the
                // next paint.
                if (Chart.PrimaryDataSet.Data.Count == 0 && refreshDataCount < 10)
                {
                    if (Chart.Security.GetType().GetProperty("SymbolRef") != null
                        || Preferences.DataSource.ToString().IndexOf("MetaStockDataSource") > -1
                        )
                    {
                        refreshDataCount = 10;
                    }
                    Chart.PrimaryDataSet.Refresh();
                    refreshDataCount++;
                }
                else
                {
                    refreshDataAfterStartBullCharts = false;
                }
            }
            // Panes can share a time axis, so the distinct axes are gathered first and each is
            // prepared once per paint.
            var timeRanges = new Set();
            foreach (Pane pane in Chart.Panes) {
                if (pane.Visible) {
                    if (!timeRanges.Contains(pane.TimeAxis)) {
                        timeRanges.Add(pane.TimeAxis);
                    }
                }
            }

            foreach (TimeAxis tr in timeRanges) {
                tr.PreparePaint(di);
            }
            var paintTiming = false;
            for (var index = 0; index < Chart.Panes.Count; index++) {
                Pane pane = Chart.Panes[index];
                if (pane.Visible) {
                    if (di.DrawControls && index > 0) {
                        PaintSplitter(di, index);
                    }

                    // A translucent pane colour is made opaque, and the change is kept on the
                    // pane. The fill below then fully replaces what the reused bitmap held from
                    // the previous paint.
                    if (pane.BackColor.A != 255) {
                        pane.BackColor = Color.FromArgb(pane.BackColor.R, pane.BackColor.G, pane.BackColor.B);
                    }
                    using (Brush backBrush = di.CreateBrush(pane.BackColor)) {
                        g.FillRectangle(backBrush, 0, pane.Top, Width, pane.Height);
                    }

                    // Errors from one pane are swallowed so the remaining panes still paint.
                    try {
                        pane.Paint(di);
                        if (pane is ChartPane) {
                            paintedFade |= ((ChartPane) pane).FadeFound;
                        }
                    }
                    catch {
                    }

                    g.ResetClip();
                    if (!di.DrawControls) {
                        using (Pen pen = di.CreateFramePen()) {
                            g.DrawRectangle(pen, pane.PaneArea);
                        }
                    }

                }

                // Looks for a multi-pane widget that is not in the foreground, calling updateHUD
                // for each widget visited on the way. The scan stops at the first one found, so
                // panes after it are not visited here.
                if (!paintTiming && pane is ChartPane) {
                    foreach (Widget w in ((ChartPane) pane).Widgets) {
                        updateHUD(pane, w);
                        if ((w is IPropertyMultiPane && ((IPropertyMultiPane) w).MultiPane) &&
                            !ForegroundWidgets.Contains(w)) {
                            paintTiming = true;
                            break;
                        }
                    }
                }
            }

            if (paintTiming) {
                g.ResetClip();
                foreach (Pane ppane in Chart.Panes) {
                    if (ppane is ChartPane) {
                        foreach (Widget w in ((ChartPane) ppane).Widgets) {
                            if ((w is IPropertyMultiPane && ((IPropertyMultiPane) w).MultiPane) &&
                                !ForegroundWidgets.Contains(w)) {
                                try {
                                    var bPainted = true;
                                    // In percent mode, only a vertical line labelled exactly
                                    // "Start Date" keeps its cross-pane drawing in this pass,
                                    // whichever pane it belongs to.
                                    if (Chart.isPercentMode) {
                                        bPainted = false;

                                        if (w is VertLineWidget) {
                                            if (((VertLineWidget) w).Label != null &&
                                                ((VertLineWidget) w).Label == "Start Date") {
                                                bPainted = true;
                                            }
                                        }
                                    }
                                    if (bPainted) {
                                        ((IPropertyMultiPane) w).OnPaintMultiPane(di);
                                    }
                                }
                                catch {
                                }
                            }
                        }
                    }
                }
            }

            // Space below the last pane is filled with the control colour on screen. Captures
            // leave it alone.
            var y = Chart.Panes.Count == 0 ? 0 : Chart.Panes[Chart.Panes.Count - 1].Bottom;
            if (y < Height && di.DrawControls) {
                g.FillRectangle(SystemBrushes.Control, 0, y, Width, Height - y);
            }

            if (paintedFade) {
                timerFade.Enabled = true;
            }
        }

        /// <summary>
        /// Lets the price pane's heads-up display check this plot, whichever pane the plot is in.
        /// </summary>
        private void updateHUD(Pane pane, Widget w)
        {
            if (w is Plot) {
                Chart.PricePane.checkHUDItem(pane, (Plot)w);
            }
        }

        /// <summary>
        /// Draws the raised bar above pane index. It uses the splitter height the pane collection
        /// reports for that position and draws only on screen; a height of 0 draws nothing.
        /// </summary>
        private void PaintSplitter(DrawInfo di, int index)
        {
            var y = Chart.Panes[index].Top;
            var g = di.Graphics;
            int h = _chart.Panes.SplitterHeight(index);
            

            if (h != 0 && di.DrawControls) {
                g.FillRectangle(SystemBrushes.Control, 0, y - h, Width, h);
                g.DrawLine(SystemPens.ControlLightLight, 0, y - h, Width, y - h);
                g.DrawLine(SystemPens.ControlDarkDark, 0, y - 1, Width, y - 1);
            }
            else if (h == 1 && di.DrawControls) {
                using (var pen = di.CreateFramePen()) {
                    g.DrawLine(pen, 0, y - 1, Width, y - 1);
                }
            }
        }

        /// <summary>
        /// Reports whether the shared queue still holds work for any formula data set used by this
        /// pane. For a chart pane, these are the data sets of its plots and data-aware widgets; for
        /// a ribbon pane, its own formula data set. Other pane types always give false.
        /// </summary>
        internal bool PaneIsProcessing(Pane pane)
        {
            if (pane is ChartPane) {
                var cp = (ChartPane) pane;
                var list = new ArrayList();
                foreach (Widget w in cp.Widgets) {
                    if ((w is Plot) && ((Plot) w).DataSet is FormulaDataSet) {
                        list.Add(((Plot) w).DataSet);
                    }

                    if ((w is DataAwareWidget) && ((DataAwareWidget) w).DataSet is FormulaDataSet) {
                        list.Add(((DataAwareWidget) w).DataSet);
                    }
                }

                foreach (FormulaDataSet ds in list) {
                    if (_calculationQueue.DataSetHasTasksInQueue(ds)) {
                        return true;
                    }
                }
            }

            if (pane is RibbonPane) {
                FormulaDataSet ds = ((RibbonPane) pane).FormulaDataSet;
                if (_calculationQueue.DataSetHasTasksInQueue(ds)) {
                    return true;
                }
            }

            return false;
        }

        

        /// <summary>
        /// For each chart pane, the first selected widget and every widget after it in the pane's
        /// list become foreground. Example: widgets [A, B, C, D] with B selected give B, C and D,
        /// so C and D are still drawn above B when only the overlay is repainted.
        /// </summary>
        private void CheckForegroundWidgets()
        {
            ForegroundWidgets.Clear();
            foreach (ChartPane pane in Chart.ChartPanes) {
                var found = false;
                foreach (Widget w in pane.Widgets) {
                    if (!found && SelectedWidgets.Contains(w)) {
                        found = true;
                    }

                    if (found) {
                        ForegroundWidgets.Add(w);
                    }
                }
            }
        }

        /// <summary>
        /// Prints at once through the lazily created document, without showing a dialog.
        /// </summary>
        public void Print()
        {
            PrintDocument.Print();
        }

        /// <summary>
        /// Created on first use as landscape with 51-hundredths-of-an-inch margins on every side.
        /// The same document and its PrintPage handler are reused for later prints.
        /// </summary>
        public PrintDocument PrintDocument
        {
            get
            {
                if (_printDoc == null) {
                    _printDoc = new PrintDocument();
                    _printDoc.DefaultPageSettings.Landscape = true;
                    _printDoc.DefaultPageSettings.Margins.Top = 51;
                    _printDoc.DefaultPageSettings.Margins.Bottom = 51;
                    _printDoc.DefaultPageSettings.Margins.Left = 51;
                    _printDoc.DefaultPageSettings.Margins.Right = 51;
                    _printDoc.PrintPage += PrintDocument_PrintPage;
                }
                return _printDoc;
            }
        }

        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs ev)
        {
            var g = ev.Graphics;
            using (var format = new StringFormat())
            {
            using (var fontBody = new Font(Font.FontFamily, 12)) {
                using (var fontHeader = new Font(Font.FontFamily, 12, FontStyle.Bold)) {
                    using (var fontFooter = new Font(Font.FontFamily, 9)) {
                        g.ResetTransform();

                        // Example: a margin box 1000 hundredths of an inch wide gives scale 1, and
                        // one 1500 wide gives 1.5, so layout code can always assume a width of
                        // 1000.
                        float scale = ev.MarginBounds.Width/1000f;
                        g.TranslateTransform(ev.MarginBounds.Left, ev.MarginBounds.Top);
                        g.ScaleTransform(scale, scale);

                        RectangleF markerFull = new RectangleF(0, 0, 1000, ev.MarginBounds.Height/scale);
                        // The header band is 1.2 times the bold text height and the footer band
                        // one line of footer text. Both are measured in the scaled space.
                        float heightHeader = 1.2f*g.MeasureString("Aj", fontHeader).Height;
                        float heightFooter = g.MeasureString("Aj", fontFooter).Height;
                        RectangleF markerBase = new RectangleF(
                            markerFull.X, markerFull.Y + heightHeader, markerFull.Width, markerFull.Height - heightHeader - heightFooter);

                        Chart.Printing = true;
                        int chartWidth = Width;
                        int chartBottom = Chart.Panes[Chart.Panes.Count - 1].Bottom;
                        // The smaller of the two ratios wins, so the chart fits both ways.
                        // Example: a 1000 × 700 area and an 800-wide chart whose panes end at 600
                        // give min(1.25, 1.167) = 1.167.
                        float scaleFactor = Math.Min(markerBase.Width/chartWidth, markerBase.Height/chartBottom);
                        // The footer is placed just under the scaled chart bottom, not at the page
                        // bottom.
                        float footerTop = chartBottom*scaleFactor + markerBase.Top;
                        TimeAxis ta = Chart.TimeAxis;
                        var ti = Chart.Title;
                        var prtDateStr = "Printed " + DateTime.Now;
                        var copyright = BullChartsCopyright;
                        // Period name and the visible start and end times, formatted with the time
                        // axis's own format string.
                        var pd = PeriodInfo.ToString(ta.Period) + " chart: " + ta.StartTime.ToString(ta.FormatString) + " - " + ta.EndTime.ToString(ta.FormatString);
                        format.Alignment = StringAlignment.Far;
                        g.DrawString(ti, fontHeader, Brushes.Black, markerFull.Left, markerFull.Top);
                        g.DrawString(pd, fontBody, Brushes.Black, markerFull.Right, markerFull.Top, format);
                        g.DrawString(prtDateStr, fontFooter, Brushes.Black, markerFull.Left, footerTop);
                        g.DrawString(copyright, fontFooter, Brushes.Black, markerFull.Right, footerTop, format);

                        g.SetClip(markerBase);
                        g.TranslateTransform(markerBase.Left, markerBase.Top);
                        g.ScaleTransform(scaleFactor, scaleFactor);
                        // Colour is used only when the page settings ask for it and the printer
                        // supports it.
                        PaintGraphic(g, true, ev.PageSettings.Color && ev.PageSettings.PrinterSettings.SupportsColor);
                        for (int index = 0; index < Chart.Panes.Count; index++) {
                            Pane pane = Chart.Panes[index];
                            if (pane.Visible) {
                                try {
                                    if (pane is NotesPane) {
                                        PrintNotesPane((NotesPane) pane, ev, scaleFactor);
                                    }
                                }
                                catch {
                                }
                            }

                        }
                    }
                }
              }
            }

            ev.HasMorePages = false;
            // Clears the printing flag set before rendering, so screen painting returns to its
            // normal mode.
            Chart.Printing = false;
        }

        public void SaveMetafile(string filename)
        {
            var stream = new FileStream(filename, FileMode.Create);
            var mf = CreateMetafile(stream, true);
            mf.Dispose();
            stream.Close();
        }

        /// <summary>
        /// The metafile records into a memory stream the caller never sees. The caller owns the
        /// returned metafile and should dispose it.
        /// </summary>
        public Metafile CreateMetafile()
        {
            var stream = new MemoryStream();
            return CreateMetafile(stream, true);
        }

        public Metafile CreateMetafile(Stream stream, bool copyright)
        {
            Chart.Printing = true;
            int chartWidth = Width;
            int chartBottom = Chart.Panes[Chart.Panes.Count - 1].Bottom;
            Metafile mf;
            using (Graphics dcGraphics = CreateGraphics()) {
                IntPtr dc = dcGraphics.GetHdc();
                mf = new Metafile(stream, dc);
                dcGraphics.ReleaseHdc(dc);
            }
            using (Graphics g = Graphics.FromImage(mf)) {
                PaintGraphic(g, false, true);
                if (copyright) {
                    g.ResetTransform();
                    g.ResetClip();
                    using (var format = new StringFormat()) {
                        using (var fontCopyright = new Font("Arial", 8)) {
                            format.Alignment = StringAlignment.Far;
                            g.DrawString(BullChartsCopyright, fontCopyright, Brushes.Black, chartWidth, chartBottom, format);
                        }
                    }
                }
            }
            Chart.Printing = false;
            return mf;
        }

        public Bitmap GetBitmap(bool copyright)
        {
            Chart.Printing = true;
            int chartWidth = Width;
            int chartBottom = Chart.Panes[Chart.Panes.Count - 1].Bottom;
            const int copyrightHeight = 10;
            int copyrightDepth = copyright ? copyrightHeight: 0;
            Bitmap bmp = new Bitmap(chartWidth + 2, chartBottom + copyrightDepth);
            Graphics g = Graphics.FromImage(bmp);
            g.Clear(Color.White);
            PaintGraphic(g, false, true);
            if (copyright)
            {
                g.ResetTransform();
                g.ResetClip();
                using (var format = new StringFormat())
                {
                    using (var fontCopyright = new Font("Arial", 7))
                    {
                        format.Alignment = StringAlignment.Far;
                        g.DrawString(BullChartsCopyright, fontCopyright, Brushes.Black, chartWidth, chartBottom, format);
                    }
                }
            }
            for (int index = 0; index < Chart.Panes.Count; index++)
            {
                Pane pane = Chart.Panes[index];
                if (pane.Visible)
                {
                    try
                    {
                        if (pane is NotesPane)
                        {
                            DrawNotesPane((NotesPane)pane, g);
                        }
                    }
                    catch { }
                }

            }

            Chart.Printing = false;
            return bmp;
        }

        /// <summary>
        /// Capture mode: only the panes are drawn, without the overlay, splitters or
        /// control-coloured filler, and with a frame around each pane.
        /// </summary>
        private void PaintGraphic(Graphics g, bool printing, bool color)
        {
            var di = new DrawInfo(g);
            di.IsColor = color;
            di.Printing = printing;
            di.ImageCapture = true;
            di.DrawControls = false;
            PaintPanes(di);
        }

        /// <summary>
        /// A finished snapshot repaints at once, then fits the time axis to the loaded data and
        /// resets the view position.
        /// </summary>
        public void DataSet_SnapshotComplete(object sender, EventArgs e)
        {
            DataChanged(true);
            FitChartToDefaultView(true);
        }

        /// <summary>
        /// Invalidated data waits for the batched repaint. When the primary data set's name no
        /// longer equals the chart title, the company name is refreshed and TitleChanged is raised.
        /// </summary>
        public void DataSet_InvalidateData(object sender, EventArgs e)
        {
            CheckIfDataSetInvalidatesTime((DataSet)sender);
            DataChanged(false);
            if(sender == Chart.PrimaryDataSet && Chart.PrimaryDataSet.Name != Chart.Title)
            {
                setCompanyName();
                OnTitleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Uses the security's full name when the primary data set is named after the symbol, or
        /// after the symbol with its first dot-separated part removed. Example: symbol "ABC.XY"
        /// gives "XY", so a data set named "ABC.XY" or "XY" shows the security name if that name is
        /// non-empty. Otherwise the data set's own name is used.
        /// </summary>
        private void setCompanyName()
        {
            string strSecondPart = "";
            if (Chart.Security.Symbol.IndexOf(".") > -1)
            {
                string strFirstPart = Chart.Security.Symbol.Split('.')[0];
                strSecondPart = Chart.Security.Symbol.Replace(strFirstPart + ".", "");
            }

            if (Chart.PrimaryDataSet.Name == Chart.Security.Symbol || strSecondPart == Chart.PrimaryDataSet.Name)
            {
                if (Chart.Security.Name != null && Chart.Security.Name.Length > 0)
                {
                    Chart.CompanyName = Chart.Security.Name;
                    return;
                }
            }
            Chart.CompanyName = Chart.PrimaryDataSet.Name;
        }

        /// <summary>
        /// When the time axis spacing comes from a non-linear price plot built on this data set,
        /// its cached time-to-position mapping is dropped so new bars are placed correctly.
        /// </summary>
        private void CheckIfDataSetInvalidatesTime(DataSet dataSet)
        {
            var plot = Chart.TimeAxis.NonLinearProvider as PricePlot;
            if ((plot!=null) 
                && PlotStyleInfo.IsNonLinear(plot.PlotStyle)
                && plot.DataSet == dataSet) {
                Chart.TimeAxis.InvalidateTime2Lin();
            }
        }

        /// <summary>
        /// Data ending before the visible start cannot change what is shown, so no repaint is
        /// scheduled for it. Otherwise the repaint is immediate when no more data is expected, and
        /// batched while more is on its way.
        /// </summary>
        public void DataSet_NewData(object sender, NewDataEventArgs e)
        {
            CheckIfDataSetInvalidatesTime((DataSet)sender);
            if (e.EndTime >= Chart.PricePane.TimeAxis.StartTime) {
                DataChanged(e.MoreExpected == false);
            }

            // Same title check as DataSet_InvalidateData, since new data can carry a new name.
            if (sender == Chart.PrimaryDataSet && Chart.PrimaryDataSet.Name != Chart.Title) {
                setCompanyName();
                OnTitleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only live updates on a data set with a non-empty time range refit the data limits. The
        /// view position is left alone so a user's scroll is not lost.
        /// </summary>
        public void DataSet_TimeRangeChanged(object sender, TimeRangeChangedEventArgs e)
        {
            if (sender is DataSet) {
                DataSet ds = (DataSet)sender;
                if (ds.StartTime != ds.EndTime) {
                    if (e.DueToLiveUpdate) {
                            FitChartToDefaultView(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the time axis data limits to the earliest start and latest end over all data sets
        /// with a non-empty range. DateTime.MinValue starts and DateTime.MaxValue ends are skipped.
        /// Example: sets spanning Jan to Mar and Feb to Jun give Jan to Jun. If no set qualifies,
        /// the limits are unchanged. With updatePosition, the view is then reset to the best fit or
        /// the default view.
        /// </summary>
        private void FitChartToDefaultView(bool updatePosition)
        {
            var ta = _chart.TimeAxis;
            DateTime minTime = DateTime.MaxValue;
            DateTime maxTime = DateTime.MinValue;
            foreach (DataSet ds in Chart.DataSets)
            {
                if (ds.StartTime != ds.EndTime)
                {
                    if (ds.StartTime < minTime && ds.StartTime != DateTime.MinValue)
                    {
                        minTime = ds.StartTime;
                    }
                    if (ds.EndTime > maxTime && ds.EndTime != DateTime.MaxValue)
                    {
                        maxTime = ds.EndTime;
                    }
                }
            }

            if (minTime != DateTime.MaxValue && maxTime != DateTime.MinValue)
            {
                ta.StartData = minTime;
                ta.EndData = maxTime;
            }

            if (updatePosition) {
                if (Chart.PrimaryPricePlot.IsNonLinear) {
                    Chart.PrimaryPricePlot.BestFitNonLinear();
                }
                else {
                    ta.ShowPseudoDefaultView();
                }
            }
        }

        /// <summary>
        /// Marks hit testing as stale until the next paint. High priority cancels any pending
        /// batched refresh and repaints now. Low priority only starts the timer if it is idle, so a
        /// burst of updates inside one interval collapses into a single repaint on the next tick.
        /// </summary>
        private void DataChanged(bool highPriority)
        {
            _hitTestSuspendedUntilRepaint = true;
            if (highPriority) {
                timerNewDataRefresh.Enabled = false;
                InvalidateAll();
            }
            else {
                if (timerNewDataRefresh.Enabled == false) {
                    timerNewDataRefresh.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs once per batch: repaints everything and stops the timer until new data starts it
        /// again.
        /// </summary>
        private void timerNewDataRefresh_Tick(object sender, EventArgs e)
        {
            InvalidateAll();
            timerNewDataRefresh.Enabled = false;
        }

        /// <summary>
        /// A right click while drawing swing lines only ends that drawing. Otherwise the tooltip is
        /// removed, the pane under the pointer becomes the selected pane, and the click goes to the
        /// left or right handler. Focus is moved to lbDummy when leaving the notes pane so later
        /// keys reach the chart.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if(e.Button == MouseButtons.Right && _addingSwingLineWidget)
            {
                ClearContinueDrawing();
                return;
            }
            ToolTipMouseLeave();
            Point mouse = new Point(e.X, e.Y);
            Pane pane = DeterminePane(mouse);
            SelectedPane = pane;
            if (SelectedPane != null && Chart.NotesPane != null && SelectedPane != Chart.NotesPane && Chart.NotesPane.HasFocus()) {
                lbDummy.Focus();
            }
            if (e.Button == MouseButtons.Right) {
                OnMouseRightDown(mouse);
            }
            else if (e.Button == MouseButtons.Left) {
                OnMouseLeftDown(mouse);
            }
        }

        /// <summary>
        /// Makes w the only selected widget and announces the change. ClearSelection announces too
        /// when something was selected before.
        /// </summary>
        public void selectWidget(Widget w)
        {
            ClearSelection();
            SelectedWidgets.Add(w);
            InvalidateAll();
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Starts a left-button interaction. In order, it checks for a plus-icon click, the start
        /// of a swing line, a splitter hit (which switches to splitter dragging), and then acts on
        /// the current mode. DropNewWidget adds a placement point. TranslateScale hits handles
        /// first, then widgets, and otherwise starts panning the pane.
        /// </summary>
        private void OnMouseLeftDown(Point mouse)
        {
            ChartPane spane = null;
            _draggingMouse = true;
            _dragHasMoved = false;
            _dragStart = mouse;
            _dragPane = SelectedPane;
            if (this.SelectedPane is ChartPane && ((ChartPane)SelectedPane).isPlusInsertClicked(mouse))
            {
                plusIconClicked = true;
            }
            else
            {
                if (_addingSwingLineWidget && !_beginDrawSwingLine)
                {
                    _lastHandlePoint = mouse;
                    _beginDrawSwingLine = true;
                    _drawingHasMoved = false;
                }
                // A splitter can only be hit between panes, so a point inside a pane or any click
                // while a pane is maximised never starts a splitter drag.
                if (DeterminePane(mouse) == null && Chart.Panes.MaximisedPane == null)
                {
                    var test = DetermineSplitter(mouse);
                    if (test > -1 && Chart.Panes.CanMoveSplitter(test))
                    {
                        _dragSplitter = test;
                        ChartCursors.BeforeSplitter = Cursor;
                        _preSplitDragMode = DragMode;
                        DragMode = DragMode.DragSplitter;
                        Chart.Panes.SetResizeAnchor();
                        return;
                    }
                }
                switch (_dragMode)
                {
                    case DragMode.DropNewWidget:
                        if (SelectedPane is ChartPane)
                        {
                            spane = (ChartPane)SelectedPane;
                            if (_newWidget == null)
                            {
                                // The mode is written directly to leave the tool state alone,
                                // since the tool has nothing pending.
                                _dragMode = DragMode.TranslateScale;
                                return;
                            }

                            // Once a multi-point widget has a pane, clicks in any other pane are
                            // ignored until it is finished there.
                            if (_newWidget.Pane != null && _newWidget.Pane != spane)
                            {
                                return;
                            }

                            // The first click binds the widget to this pane and its default axis
                            // and chooses the plot it scales and snaps against.
                            if (_prePlaceIndex == 0)
                            {
                                // A widget needing exactly two points gets its second point from
                                // the drag, so the first cross stays hidden until mouse up.
                                _hideFirstPreplace = _newWidget.PrePlaceRequired == 2;
                                _newWidget.Pane = spane;
                                _newWidget.ValueAxis = spane.ValueAxes.DefaultAxis;
                                Plot plot = null;
                                // In the price pane the first price plot is used. In other panes
                                // the plot nearest the pointer is used if it is on the default
                                // axis; if not, the first plot on the default axis is used.
                                if (spane == Chart.PricePane)
                                {
                                    foreach (Plot p in spane.Widgets.Plots)
                                    {
                                        if (p is PricePlot)
                                        {
                                            plot = p;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    plot = spane.ClosestPlot(mouse);
                                    if (plot != null && plot.ValueAxis != spane.ValueAxes.DefaultAxis)
                                    {
                                        plot = null;
                                        foreach (Plot p in spane.Widgets.Plots)
                                        {
                                            if (p.ValueAxis == spane.ValueAxes.DefaultAxis)
                                            {
                                                plot = p;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A non-price plot is swapped for a price plot on the same axis
                                // when one exists, so snapping uses bar data.
                                if (!(plot is PricePlot) && plot != null)
                                {
                                    foreach (Plot p in plot.Pane.Widgets.Plots)
                                    {
                                        if (p.ValueAxis == plot.ValueAxis && p is PricePlot)
                                        {
                                            plot = p;
                                            break;
                                        }
                                    }
                                }
                                _newWidget.ScaleParent = plot;

                                // Data-aware tools must sit on a plot. Without one, the user is
                                // warned and EscapePressed is raised so the host can cancel the
                                // tool.
                                if (_newWidget is DataAwareWidget)
                                {
                                    if (plot == null)
                                    {
                                        MessageBox.Show(
                                            "There was no plot on this pane. This tool needs to be placed onto a plot.",
                                            Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        OnEscapePressed(EventArgs.Empty);
                                        return;
                                    }

                                    // An indicator plot is narrowed to whichever of its own plots
                                    // is closest to the pointer.
                                    if (plot is IndicatorPlot)
                                    {
                                        plot = ((IndicatorPlot)plot).ClosestPlot(mouse);
                                        _newWidget.ScaleParent = plot;
                                    }
                                }
                            }

                            SelectedWidgets.Clear();
                            AddWidgetPrePlacePoint(mouse);
                            OnSelectionChanged(EventArgs.Empty);
                        }
                        break;
                    case DragMode.TranslateScale:
                        // Hit tests are skipped while data is stale. Handles of already selected
                        // widgets are tested first, so a selected widget's handle wins over any
                        // widget under it.
                        if (SelectedPane is ChartPane && !_hitTestSuspendedUntilRepaint)
                        {
                            spane = (ChartPane)SelectedPane;
                            var point = mouse;
                            _handleIndex = -1;
                            _handleOwner = null;
                            foreach (Widget w in SelectedWidgets)
                            {
                                _handleIndex = w.HandleHitTest(point);
                                if (_handleIndex > -1)
                                {
                                    // A deep copy of the handle owner's points is kept as a
                                    // possible "move" undo entry. The drag changes the widget's
                                    // points later, so only a copy keeps the old positions.
                                    ArrayList widgets = new ArrayList();
                                    widgets.Add(w);
                                    ArrayList virtualPoints = new ArrayList();
                                    undoComponents currentUndoList = new undoComponents();
                                    VirtualPoint[] temp = new VirtualPoint[w.VirtualPoints.Length];
                                    int sIndex = 0;
                                    foreach(VirtualPoint vp in w.VirtualPoints)
                                    {
                                        temp[sIndex] = new VirtualPoint(vp.X, vp.Y, vp.Name);
                                        sIndex++;
                                    }
                                    virtualPoints.Add(temp);
                                    currentUndoList.op = "move";
                                    currentUndoList.virtualPoints = virtualPoints;
                                    currentUndoList.widgets = widgets;
                                    potentialUndoComponent = currentUndoList;
                                    _handleOwner = w;
                                    _dragMode = DragMode.DragHandle;
                                    // The anchor holds the positions the drag offsets are applied
                                    // to.
                                    w.SetAnchor();
                                    break;
                                }
                            }
                            if (_dragMode !=  DragMode.DragHandle)
                            {
                                // Despite its name, this flag is true when Shift is held; Shift
                                // adds to or toggles the selection.
                                var ctrl = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;                               
                                var preSelectedWidgetClone = new Set(SelectedWidgets);                                
                                // A copy of the selection is passed so the hit test works with the
                                // selection as it was before this click changes it.
                                var l = spane.ClosestWidgets(point, preSelectedWidgetClone);
                                // A click on empty space without Shift clears the selection.
                                if (l.Count == 0 && !ctrl)
                                {
                                    ClearSelection();
                                }
                                else
                                {
                                    // Only the first candidate is handled, because every path
                                    // breaks out of the loop. A selected candidate stays selected
                                    // without Shift, or is deselected with Shift. An unselected
                                    // one replaces the selection, or joins it with Shift.
                                    foreach (Widget w in l)
                                    {
                                        w.Selected(point);
                                        if (SelectedWidgets.Contains(w))
                                        {
                                            if (!ctrl)
                                            {
                                                break;
                                            }

                                            SelectedWidgets.Remove(w);
                                            break;
                                        }

                                        if (!ctrl)
                                        {
                                            ClearSelection();
                                        }

                                        // In percent mode, a price-pane widget can be selected
                                        // only if it is a styled plot or a vertical line labelled
                                        // exactly "Start Date". Widgets in other panes can always
                                        // be selected.
                                        if (this.Chart.isPercentMode)
                                        {
                                            if (w is StyledPlot || w.Pane != this.Chart.PricePane)
                                            {
                                                SelectedWidgets.Add(w);
                                                break;
                                            }
                                            else if (w is VertLineWidget)
                                            {
                                                if (((VertLineWidget)w).Label != null && ((VertLineWidget)w).Label == "Start Date")
                                                {
                                                    SelectedWidgets.Add(w);
                                                    break;
                                                }
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            SelectedWidgets.Add(w);
                                            break;
                                        }
                                    }
                                }
                                // Anchors every selected widget so a drag can move them together.
                                // Points are snapshotted only for widgets whose type is not
                                // exactly PricePlot or StyledPlot, so dragging a plot alone leaves
                                // no pending undo entry.
                                undoComponents tempUndoComponent = new undoComponents();
                                ArrayList templist = new ArrayList();
                                ArrayList virtualList = new ArrayList();
                                foreach (Widget w in SelectedWidgets)
                                {
                                    w.SetAnchor();
                                    VirtualPoint[] temp = new VirtualPoint[w.VirtualPoints.Length];
                                    tempUndoComponent = new undoComponents();
                                    if (w.GetType()!=typeof(PricePlot) && w.GetType()!=typeof(StyledPlot))
                                    {
                                        int sIndex = 0;
                                        foreach (VirtualPoint vp in w.VirtualPoints)
                                        {
                                            temp[sIndex] = new VirtualPoint(vp.X, vp.Y, vp.Name);
                                            sIndex++;
                                        }
                                        virtualList.Add(temp);
                                        tempUndoComponent.op = "move";
                                        templist.Add(w);
                                    }
                                }
                                if (templist.Count > 0)
                                {
                                    tempUndoComponent.virtualPoints = virtualList;
                                    tempUndoComponent.widgets = templist;
                                    potentialUndoComponent = tempUndoComponent;
                                }

                                // With a selection, the press becomes a selection drag. Otherwise
                                // the mode stays TranslateScale and the pane starts panning.
                                if (SelectedWidgets.Count > 0)
                                {
                                    InvalidateAll();
                                    _dragMode = DragMode.DragSelection;
                                }
                            }
                        }
                        if (_dragMode == DragMode.TranslateScale)
                        {
                            if (_dragPane != null)
                            {
                                _dragPane.StartDrag(mouse);
                            }
                        }
                        OnSelectionChanged(EventArgs.Empty);
                        break;
                }
            }
        }

        private Widget _rightClickWidget = null;
        /// <summary>
        /// Chooses a context menu by what is under the pointer: the time-axis pane, a ribbon, a
        /// value-axis margin, a widget, or the chart pane itself. Clicks outside panes and on
        /// splitters do nothing.
        /// </summary>
        private void OnMouseRightDown(Point mouse)
        {
            var testPoint = mouse;
            var pane = DeterminePane(testPoint);
            if (pane == null) {
                return;
            }

            // The pointer date is recorded before the splitter check, so it is set even when the
            // click then does nothing.
            pointerDate = pane.TimeAxis.TransformPosition(testPoint.X);
            var test = DetermineSplitter(testPoint);
            if (test != -1) {
                return;
            }

            if (SelectedPane is TimeAxisPane) {
                TimeAxisContextPopup();
            }
            else if (SelectedPane is RibbonPane) {
                RibbonContextPopup();
            }
            else if (SelectedPane is ChartPane) {
                ChartPane spane = (ChartPane) SelectedPane;
                if (this.Chart.LeftMargin.DrawArea(spane).Contains(testPoint)) {
                    ValueAxisContextPopup(spane.LeftAxisPainter);
                }
                else if (Chart.RightMargin.DrawArea(spane).Contains(testPoint)) {
                    ValueAxisContextPopup(spane.RightAxisPainter);
                }
                else {
                    _rightClickWidget = null;
                    IList l = null;
                    // While data is stale, no widget hit test is done, so the pane menu appears
                    // instead of a widget menu.
                    if (!_hitTestSuspendedUntilRepaint) {
                        l = spane.ClosestWidgets(testPoint, SelectedWidgets);
                    }
                    if (l != null && l.Count > 0) {
                        // Right-clicking an unselected widget replaces the selection with it; in
                        // percent mode only a styled plot is selected. Right-clicking a selected
                        // widget keeps a multi-selection intact.
                        if (!SelectedWidgets.Contains(l[0])) {
                            SelectedWidgets.Clear();
                            if (this.Chart.isPercentMode)
                            {
                                if (l[0] is StyledPlot)
                                {
                                    SelectedWidgets.Add(l[0]);
                                    ((Widget)l[0]).Selected(testPoint);
                                }
                            }
                            else
                            {
                                SelectedWidgets.Add(l[0]);
                                ((Widget)l[0]).Selected(testPoint);
                            }
                            
                            OnSelectionChanged(EventArgs.Empty);
                        }
                        _rightClickPoint = mouse;
                        WidgetContextPopup();
                    }
                    else {
                        PaneContextPopup();
                    }
                }
            }
        }

        /// <summary>
        /// While drawing swing lines, movement goes to OnMouseMoveDrawing instead. During a drag,
        /// the first move past the system drag size marks the drag as real, and then the active
        /// mode applies the total offset from _dragStart. Without a drag, only the cursor is
        /// updated for splitters, handles and widgets. Cursor info is always reported and the
        /// crosshair redrawn.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ToolTipMouseMove();
            if (_addingSwingLineWidget && _beginDrawSwingLine)
            {
                OnMouseMoveDrawing(e);
                return;
            }
            var mouse = new Point(e.X, e.Y);
            Pane pane = DeterminePane(mouse);
            var spane = pane as ChartPane;
            if (_draggingMouse) {
                plusIconClicked = false;
                _dragLast = mouse;
                var drag = SystemInformation.DragSize;
                // Example: with a 4 × 4 drag size, a move from (100, 100) to (104, 101) is still a
                // click, while (105, 101) starts the drag.
                if (!_dragHasMoved) {
                    if ((Math.Abs(_dragLast.X - _dragStart.X) > drag.Width) ||
                        (Math.Abs(_dragLast.Y - _dragStart.Y) > drag.Height)) {
                        _dragHasMoved = true;
                        // When the tool needs exactly one more point after the first, that point
                        // is added at the current pointer. This completes placement and switches
                        // to DragHandle, so the rest of the drag moves the last handle.
                        if (_newWidget!=null &&
                            _newWidget.PrePlaceRequired == _prePlaceIndex + 1 &&
                            _prePlaceIndex > 0) {
                            AddWidgetPrePlacePoint(mouse);
                        }
                    }
                }

                if (_dragHasMoved) {
                    switch (_dragMode) {
                        // Each widget is moved by the total offset from its anchor, not by the
                        // step since the last event, so moves do not build up rounding error. In
                        // percent mode, moving a vertical line also moves the chart's percent
                        // start date to the line's date.
                        case DragMode.DragSelection:
                            foreach (Widget w in SelectedWidgets) {
                                w.MoveFromAnchor(e.X - _dragStart.X, e.Y - _dragStart.Y);
                                if (this._chart.isPercentMode)
                                {
                                    if(w is VertLineWidget)
                                    {
                                        this._chart.PercentStartDate = w.VirtualPoints[0].X;
                                        InvalidateAll();
                                    }
                                }
                            }
                            // The snapshot from mouse down is pushed on the first real move and
                            // replaced by an empty entry, so one drag gives one undo step.
                            if (this.potentialUndoComponent.op != null)
                            {
                                pushUndoList(this.potentialUndoComponent);
                                this.potentialUndoComponent = new undoComponents();
                            }
                            ProcessSnapKey();
                            InvalidateTemp();
                            break;
                        case DragMode.DragHandle:
                            if (_handleOwner != null) {
                                if (this.potentialUndoComponent.op != null)
                                {
                                    pushUndoList(this.potentialUndoComponent);
                                    this.potentialUndoComponent = new undoComponents();
                                }
                                // Holding Shift on a widget that supports it turns the handle move
                                // into a rotation to the pointer position in 45-degree steps,
                                // instead of a free move.
                                if (_handleOwner is IPropertyRotate45 &&
                                    (Control.ModifierKeys) == Keys.Shift) {
                                    ((IPropertyRotate45) _handleOwner).Rotate45(_handleIndex, new Point(e.X, e.Y));
                                }
                                else {
                                    _handleOwner.MoveHandleFromAnchor(_handleIndex, e.X - _dragStart.X, e.Y - _dragStart.Y);
                                    if (this._chart.isPercentMode)
                                    {
                                        if (_handleOwner is VertLineWidget)
                                        {
                                            this._chart.PercentStartDate = _handleOwner.VirtualPoints[0].X;
                                            InvalidateAll();
                                        }
                                    }
                                }
                            }
                            ProcessSnapKey();
                            InvalidateTemp();
                            break;
                        case DragMode.TranslateScale:
                            // The heads-up display is hidden while panning. OnMouseUp shows it
                            // again.
                            this.Chart.PricePane.setHUD_Visible(false);        
                            if (_dragPane != null) {
                                _dragPane.UpdateDrag(new Point(e.X - _dragStart.X, e.Y - _dragStart.Y));
                            }
                            break;
                        // The move is limited so neither neighbouring pane gets smaller than its
                        // minimum. Example: anchors 200 and 100 with minimums 50 and a +80 move
                        // would leave the lower pane at 20, so the move is cut to +50, giving 250
                        // and 50. If even the limited move breaks the upper pane's minimum, the
                        // panes are left as they are.
                        case DragMode.DragSplitter:
                            int delta = e.Y - _dragStart.Y;
                            var pane1 = this.Chart.Panes.NextNonFixedPane(_dragSplitter, true);
                            var pane2 = this.Chart.Panes.NextNonFixedPane(_dragSplitter, false);
                            if ((pane1.AnchorHeight + delta) < pane1.MinHeight) {
                                delta = pane1.MinHeight - pane1.AnchorHeight;
                            }
                            if ((pane2.AnchorHeight - delta) < pane2.MinHeight) {
                                delta = pane2.AnchorHeight - pane2.MinHeight;
                            }

                            if ((pane1.AnchorHeight + delta) < pane1.MinHeight) {
                                break;
                            }
                            pane1.Height = pane1.AnchorHeight + delta;
                            pane2.Height = pane2.AnchorHeight - delta;
                            InvalidateAll();
                            Refresh();
                            break;
                        case DragMode.ZoomScale:
                            InvalidateTemp();
                            break;
                    }
                }
            }
            else {
                // Leaving the splitter gap back into a pane restores the cursor saved when it
                // entered.
                if (this.Cursor == Cursors.HSplit && pane != null) {
                    Cursor = ChartCursors.BeforeSplitter;
                }
                else if (pane == null && Chart.Panes.MaximisedPane == null) {
                    int test = DetermineSplitter(mouse);
                    if (test > -1 && Chart.Panes.CanMoveSplitter(test)) {
                        ChartCursors.BeforeSplitter = Cursor;
                        Cursor = Cursors.HSplit;
                    }
                }

                // The hover cursor is chosen in order: a selected widget's handle, in this pane or
                // on a multi-pane widget, then a widget under the pointer, then the default arrow.
                if (spane != null && _dragMode == DragMode.TranslateScale) {
                    var cursor = Cursors.Default;
                    var movingMouse = new Point(e.X, e.Y);
                    foreach (Widget w in SelectedWidgets) {
                        if (w.Pane == spane
                            || (w is IPropertyMultiPane && ((IPropertyMultiPane) w).MultiPane)) {
                            int test = w.HandleHitTest(movingMouse);
                            if (test > -1) {
                                cursor = w.HandleCursor(test);
                                break;
                            }
                        }
                    }

                    if (cursor == Cursors.Default && !_hitTestSuspendedUntilRepaint) {
                        var l = spane.ClosestWidgets(movingMouse, SelectedWidgets);
                        if (l.Count > 0) {
                            cursor = null;
                            // A single widget under the pointer shows its own move cursor unless
                            // it belongs to a larger selection. Otherwise the generic move cursor
                            // is used.
                            if (l.Count == 1) {
                                if (SelectedWidgets.Count <= 1 || (!SelectedWidgets.Contains(l[0]))) {
                                    cursor = ((Widget) l[0]).MoveCursor();
                                }
                            }
                            if (cursor == null) {
                                cursor = ChartCursors.Move;
                            }
                            // In percent mode, a move cursor is shown only over a single styled
                            // plot or vertical line.
                            if (this.Chart.isPercentMode && cursor != Cursors.Default)
                            {
                                if (l.Count == 1)
                                {
                                    if (!(l[0] is StyledPlot) && !(l[0] is VertLineWidget))
                                    {
                                        cursor = Cursors.Default;
                                    }
                                }
                                else
                                {
                                    cursor = Cursors.Default;
                                }
                            }
                        }
                    }

                    if (Cursor != cursor) {
                        Cursor = cursor;
                    }
                }
            }

            UpdateCursorInfo();
            // The pointer is over the chart; the crosshair follows it from now until OnMouseLeave.
            _mouseOverChart = true;
            if (Crosshair) {
                InvalidateTemp();
            }
        }

        /// <summary>
        /// Finishes the interaction begun by OnMouseDown. It first records undo for a placement
        /// that just completed and runs the alert-line dialog. The rest happens only for the left
        /// button: snap keys are released, swing-line handles confirmed, and the active mode
        /// commits its work (splitter, drag, placement or zoom). Drag state and the plus-icon click
        /// are cleared last.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.Chart.PricePane.setHUD_Visible(true);
            ToolTipMouseMove();
            if(_hideFirstPreplace)
            {
                _hideFirstPreplace = false;
                InvalidateTemp();
            }
            // A placement completed on this press, so an "add" undo entry is recorded for the
            // selected widget. A new alert slope line opens its property dialog: Cancel deletes it
            // again, and OK announces it through AlertLinePlaced.
            if (_justAddedWidget)
            {
                Widget tempWidget = (Widget)SelectedWidgets.GetAny();
                if(tempWidget != null)
                {
                    undoComponents currentUndoList = new undoComponents();
                    currentUndoList.op = "add";
                    ArrayList widgets = new ArrayList();
                    ArrayList virtualPoints = new ArrayList();
                    VirtualPoint[] temp = new VirtualPoint[tempWidget.VirtualPoints.Length];
                    int sIndex = 0;
                    foreach (VirtualPoint vp in tempWidget.VirtualPoints)
                    {
                        temp[sIndex] = new VirtualPoint(vp.X, vp.Y, vp.Name);
                    }
                    virtualPoints.Add(temp);
                    widgets.Add(tempWidget);
                    currentUndoList.widgets = widgets;
                    currentUndoList.virtualPoints = virtualPoints;
                    pushUndoList(currentUndoList);
                }
                if (tempWidget is AlertSlopeLineWidget)
                {
                    ((AlertSlopeLineWidget)tempWidget).updateAlertParameters();
                    var result = tempWidget.ShowProperties(null);
                    if (result == DialogResult.Cancel)
                    {
                        this.DeleteSelection();
                    }
                    else if (result == DialogResult.OK)

                    {
                        if (AlertLinePlaced != null)

                        {
                            AlertLinePlaced(this, new WidgetPlacedEventArgs(tempWidget));
                        }
                    }
                        
                }
                _justAddedWidget = false;
            }
            if (e.Button != MouseButtons.Left) {
                return;
            }

            // A snap key held during the drag is released. Auto-repeated characters for it are
            // ignored until the key is let go.
            if (_snapKey != NoSnapKey) {
                _snapKey = NoSnapKey;
                _suppressKeyRepeat = true;
            }

            if (this._addingSwingLineWidget)
            {
                _lastHandlePoint = new Point(e.X, e.Y);                
                IPropertySwingLine wd = GetWaveDrawingWidget(); 
                if(wd!=null)
                {
                    wd.ConfirmLastHandle();
                }
            }
            

            switch (_dragMode)
            {
                // A widget that needs more than two points takes the release point as its next
                // point once the button has moved.
                case DragMode.DropNewWidget:
                    if (!this._addingSwingLineWidget && 
                        _dragHasMoved)
                    {
                        if (_prePlaceIndex > 0 && _newWidget != null)
                        {
                            if (_newWidget.PrePlaceRequired > 2)
                            {
                                AddWidgetPrePlacePoint(new Point(e.X, e.Y));
                                if (_newWidget is AlertSlopeLineWidget)
                                {
                                    _newWidget.ShowProperties(null);
                                }
                            }
                        }
                    }
                    break;
                // The splitter drag ends: a new resize anchor is taken, and the mode and cursor
                // from before the drag are restored.
                case DragMode.DragSplitter:
                    Chart.Panes.SetResizeAnchor();
                    DragMode = _preSplitDragMode;
                    Cursor = ChartCursors.BeforeSplitter;
                    break;
                case DragMode.DragSelection:
                case DragMode.DragHandle:
                    if (!this._addingSwingLineWidget)
                    {
                        // With no tool pending, the drag is over and the mode returns to
                        // TranslateScale. If a real drag moved widgets, an alert slope line
                        // recalculates its alert and saves it before WidgetDragged is raised. With
                        // a tool pending, this drag placed a widget, so the mode returns to
                        // DropNewWidget for the next one and WidgetPlaced is raised.
                        if (_newWidget == null)
                        {
                            DragMode = DragMode.TranslateScale;
                            if (_draggingMouse &&
                                _dragHasMoved &&
                                SelectedWidgets.Count > 0 &&
                                WidgetDragged != null)
                            {
                                Widget w1 = (Widget)SelectedWidgets.GetAny();
                                if (w1 is AlertSlopeLineWidget)
                                {
                                    ((AlertSlopeLineWidget)w1).updateAlertParameters();
                                    Alert objAlert = ((AlertSlopeLineWidget)w1).ContainedObject as Alert;
                                    if (objAlert != null)
                                    {
                                        objAlert.Serialize();
                                    }  
                                }
                                WidgetDragged(this, new EventArgs());
                            }
                        }
                        else
                        {
                            _dragMode = DragMode.DropNewWidget;
                            if (WidgetPlaced != null)
                            {
                                WidgetPlaced(this, new WidgetPlacedEventArgs(_newWidget));
                            }
                        }
                    }
                    else
                    {
                        _drawingHasMoved = false;
                    }
                    break;
                case DragMode.ZoomScale:
                    bool shift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
                    if (_dragPane != null && _dragPane.TimeAxis != null) {
                        var ta = _dragPane.TimeAxis;
                        // After a drag without Shift, the view zooms to the dragged columns. Axes
                        // without auto-scale also take the dragged rows; the larger screen Y maps
                        // to the smaller value, which is why endv comes first in SetRange.
                        if (_dragHasMoved && !shift) {
                            SetUndoZoom();
                            var start = Math.Min(_dragStart.X, _dragLast.X);
                            var endt = Math.Max(_dragStart.X, _dragLast.X);
                            ta.ZoomInToPhysicalRange(start, endt);
                            if (_dragPane is ChartPane) {
                                foreach (ValueAxis valueAxis in ((ChartPane) _dragPane).ValueAxes) {
                                    if (!valueAxis.AutoScale) {
                                        start = Math.Min(_dragStart.Y, _dragLast.Y);
                                        endt = Math.Max(_dragStart.Y, _dragLast.Y);
                                        var endv = valueAxis.TransformPosition(endt);
                                        var startv = valueAxis.TransformPosition(start);
                                        valueAxis.SetRange(endv, startv);
                                    }
                                }
                            }
                            OnWidgetPlaced(WidgetPlacedEventArgs.Empty);
                        }
                        else {
                            // A click without a drag, or any release with Shift held, zooms in
                            // steps around the pointer. Example: pointer at x = 300, left margin
                            // ending at 50, and a width of 850 minus margins of 50 and 100 gives
                            // (300 − 50) / 700 ≈ 0.357 of the way across the plot area.
                            double proportion = (double)(e.X - Chart.LeftMargin.Right) / (double)(Chart.Width - Chart.LeftMargin.VisibleWidth - Chart.RightMargin.VisibleWidth);
                            SetUndoZoom();
                            if (shift) {
                                ta.ZoomOut(proportion);
                            }
                            else {
                                ta.ZoomIn(proportion);
                            }

                            if (_dragPane is ChartPane) {
                                foreach (ValueAxis valueAxis in ((ChartPane) _dragPane).ValueAxes) {
                                    if (!valueAxis.AutoScale) {
                                        if (shift) {
                                            valueAxis.ZoomOut();
                                        }
                                        else {
                                            valueAxis.ZoomIn();
                                        }
                                    }
                                }
                            }
                        }

                        // The zoomed view becomes the pseudo default that later fits return to.
                        ta.SetPseudoDefault();
                        InvalidateAll();
                    }
                    break;
                case DragMode.TranslateScale:
                    break;
            }
            _draggingMouse = false;
            _dragHasMoved = false;
            // Fires only for a press and release without movement, since any move during the press
            // clears the flag.
            if (plusIconClicked)
            {
                PlusIconClicked(null, null);
                plusIconClicked = false;
            }
        }

        /// <summary>
        /// Selects the widget and then runs the double-click logic, so its property dialog opens
        /// along with the undo entry that logic records.
        /// </summary>
        public void openWidgetProperties(Widget w)
        {
            selectWidget(w);
            this.OnDoubleClick(new EventArgs());
        }

        /// <summary>
        /// Double-click opens a property dialog for what is under the pointer: an axis margin, the
        /// single selected widget, or else the selected pane. In zoom mode and on splitters it does
        /// nothing. While drawing swing lines it ends the drawing instead.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (this.DragMode == DragMode.ZoomScale) {
                return;
            }
            if (this._addingSwingLineWidget)
            {
                if (GetWaveDrawingWidget() != null)
                {
                    InvalidateTemp();
                }
                ClearContinueDrawing();
                return;
            }

            var mouse = PointToClient(MousePosition);
            var test = DetermineSplitter(mouse);
            if (test != -1) {
                return;
            }

            if (SelectedPane is ChartPane) {
                ChartPane spane  = SelectedChartPane;
                if (Chart.LeftMargin.DrawArea(spane).Contains(mouse)) {
                    spane.LeftAxisPainter.ShowProperties(DialogOwner);
                    return;
                }
                else if (Chart.RightMargin.DrawArea(spane).Contains(mouse)) {
                    spane.RightAxisPainter.ShowProperties(DialogOwner);
                    return;
                }

                if (SelectedWidgets.Count == 1) {
                    Widget w = (Widget) SelectedWidgets.GetAny();
                    // Double-clicking an indicator's title bar opens its dialog on the parameter
                    // tab.
                    if (w is IndicatorPlot) {
                        ((IndicatorPlot) w).ShowParamTabFirst = (w == spane.TitleBar.HitTest(mouse));
                    }

                    // A clone taken before the dialog opens lets FormUndo restore the old
                    // properties. Indicator plots get no clone, so their entry has nothing to
                    // restore.
                    ArrayList wl = new ArrayList();
                    wl.Add(w);
                    undoComponents c = new undoComponents();
                    c.op = "properties";
                    c.widgets = wl;
                    if (!(w is IndicatorPlot)) {
                        c.widget = (Widget)w.Clone();
                    }
                    pushUndoList(c);
                    w.ShowProperties(DialogOwner);
                    OnSelectionChanged(EventArgs.Empty);
                    return;
                }
            }

            SelectedPane.ShowProperties(DialogOwner);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // When the pointer leaves the chart and is not over the heads-up display, the display
            // goes back to the last bar's values.
            if (!this.Chart.PricePane.isMouseInHUD())
            {
                this.Chart.PricePane.setHUDValuesToLastBar();
            }
            _mouseOverChart = false;
            if (Crosshair) {
                InvalidateTemp();
            }
            ToolTipMouseLeave();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Ctrl+wheel zooms around the pointer, wheel up zooming out. Shift+wheel goes to the base
        /// handler. A plain wheel scrolls the selected pane's time axis, left on wheel up.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Control) != 0) {
                double proportion =
                    (double)
                    (e.X - Chart.LeftMargin.Right)/
                    (double) (Chart.Width - Chart.LeftMargin.VisibleWidth - Chart.RightMargin.VisibleWidth);
                SetUndoZoom();
                if (e.Delta > 0) {
                    Chart.TimeAxis.ZoomOut(proportion);
                }
                else if (e.Delta < 0) {
                    Chart.TimeAxis.ZoomIn(proportion);
                }
            }
            else if ((Control.ModifierKeys & Keys.Shift) != 0) {
                base.OnMouseWheel(e);
            }
            else {
                if (e.Delta > 0) {
                    SelectedPane.TimeAxis.MoveLeft();
                }
                else if (e.Delta < 0) {
                    SelectedPane.TimeAxis.MoveRight();
                }
            }
        }

        /// <summary>
        /// The chart is resized with the control and its panes rescaled before the base raises
        /// Resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (_chart != null) {
                _chart.Size = Size;
                _chart.Panes.ScalePanes(_chart.Height);
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Paste path. The widget supplies every placement point relative to the pointer in one
        /// call, so placement completes at once. The points are written from the current
        /// _prePlaceIndex, which DropNewWidget has reset to 0. Whatever the outcome, the control
        /// ends in TranslateScale with no drag in progress.
        /// </summary>
        private void AddWidgetNoPrePlacePoint(Point mouse)
        {
            if (_newWidget == null) {
                return;
            }

            var placePoints = _newWidget.PreplacePoints_For_Copy_Paste(mouse);
            _prePlacePoints = new VirtualPoint[placePoints.Length];
            for (var i = 0; i < placePoints.Length; i++)
            {
                _prePlacePoints[_prePlaceIndex] = GetVirtualPoint(_newWidget, placePoints[i]);
                _prePlaceIndex++;
            }

            // A vertical line whose label contains "scan" in any case keeps its own stored points
            // instead of pointer-relative ones.
            if (_newWidget is VertLineWidget)
            {
                if (((VertLineWidget)_newWidget).Label != null
                    &&
                    ((VertLineWidget)_newWidget).Label.ToLower().IndexOf("scan") > -1)
                {
                    _prePlacePoints = _newWidget.VirtualPoints;
                }
            }



            if (_prePlaceIndex >= _newWidget.PrePlaceRequired) {
                Widget nextWidget = (Widget) _newWidget.Clone();
                // Alert lines are hooked up so that their before-placing event reaches
                // BeforeAlertLinePlacing subscribers.
                if (_newWidget is AlertLineWidget || _newWidget is AlertSlopeLineWidget)
                {
                    ((AlertLineWidget)_newWidget).BeforeAlertLinePlacing += AlertLine_BeforePlacing;
                }
                // The widget joins its pane before PlaceOnPane, and is removed again if
                // PlaceOnPane cancels.
                _newWidget.Pane.Widgets.Add(_newWidget);
                SelectedWidgets.Clear();
                SelectedWidgets.Add(_newWidget);
                if (_newWidget is AlertLineWidget || _newWidget is AlertSlopeLineWidget)
                {
                    this.Chart.Invalidate();
                }
                _handleIndex = _newWidget.PlaceOnPane(_prePlacePoints);
                _newWidget.SetAnchor();
                _dragStart = mouse;
                if (_handleIndex == Placement.CancelPlacement) {
                    _newWidget.Pane.Widgets.Remove(_newWidget);
                    SelectedWidgets.Clear();
                    _draggingMouse = false;
                    _handleOwner = null;
                    _dragMode = DragMode.TranslateScale;
                }
                if (_handleIndex == Placement.DontDragWidget)
                {
                    _draggingMouse = false;
                    _handleOwner = null;
                    _dragMode = DragMode.TranslateScale;
                }
                else
                {
                    _handleOwner = _newWidget;
                    _dragMode = DragMode.DragHandle;
                }
                if (_newWidget is AlertLineWidget && _handleIndex != Placement.CancelPlacement && AlertLinePlaced != null)
                {
                    AlertLinePlaced(this, new WidgetPlacedEventArgs(_newWidget));
                }
                if (_newWidget is TextWidget && !(_newWidget is IconTextWidget) || _newWidget is AlertLineWidget) {
                    _controlPressed = true;
                    WidgetPlaced(this, new WidgetPlacedEventArgs(_newWidget));

                    if (_newWidget == null) {
                        DragMode = DragMode.TranslateScale;
                    }
                    else {
                        DragMode = DragMode.DropNewWidget;
                    }
                }
                // A clone of the placed widget becomes the next template, with an empty point
                // buffer sized for it.
                _newWidget = nextWidget;
                _prePlaceIndex = 0;
                _prePlacePoints = new VirtualPoint[_newWidget.PrePlaceRequired];
                _addingSwingLineWidget = false;
                OnSelectionChanged(EventArgs.Empty);
            }

            InvalidateTemp();
            _dragMode = DragMode.TranslateScale;
            _draggingMouse = false;
            _dragHasMoved = false;
        }

        /// <summary>
        /// Adds one placement point at the pointer. When the count reaches PrePlaceRequired, the
        /// widget is placed: it is added to its pane, selected, and positioned by PlaceOnPane, and
        /// then a clone takes its place as the tool. Example: a two-point line gets point 0 on
        /// mouse down and point 1 when the drag starts, then continues in DragHandle so the drag
        /// moves its second end.
        /// </summary>
        private void AddWidgetPrePlacePoint(Point mouse)
        {
            if (_newWidget == null) {
                return;
            }

            _prePlacePoints[_prePlaceIndex] = GetVirtualPoint(_newWidget, mouse);
            _prePlaceIndex++;

            if (_prePlaceIndex == _newWidget.PrePlaceRequired) {
                Widget nextWidget = (Widget)_newWidget.Clone();
                newAddedWidget = true;
                if (_newWidget is AlertLineWidget)
                {
                    ((AlertLineWidget)_newWidget).BeforeAlertLinePlacing += AlertLine_BeforePlacing;
                }
                _newWidget.Pane.Widgets.Add(_newWidget);
                SelectedWidgets.Clear();
                SelectedWidgets.Add(_newWidget);
                // A new alert line gets an "add" undo entry at once. The entry is popped again if
                // placement is cancelled.
                if (_newWidget is AlertLineWidget)
                {
                    ArrayList widgets = new ArrayList();
                    widgets.Add(_newWidget);
                    undoComponents currentUndoList = new undoComponents();
                    currentUndoList.op = "add";
                    currentUndoList.widgets = widgets;
                    pushUndoList(currentUndoList);
                    this.Chart.Invalidate();
                }
                // PlaceOnPane returns the handle to keep dragging, or a Placement code meaning
                // cancel or no drag.
                _handleIndex = _newWidget.PlaceOnPane(_prePlacePoints);
                _newWidget.SetAnchor();
                _dragStart = mouse;
                if (_handleIndex == Placement.CancelPlacement)
                {
                    if (_newWidget is AlertLineWidget)
                    {
                        popUndoList();
                    }
                    _newWidget.Pane.Widgets.Remove(_newWidget);
                    SelectedWidgets.Clear();
                    _draggingMouse = false;
                    _handleOwner = null;
                    _dragMode = DragMode.TranslateScale;
                }
                if (_handleIndex == Placement.DontDragWidget)
                {
                    _draggingMouse = false;
                    _handleOwner = null;
                    _dragMode = DragMode.TranslateScale;
                }
                else
                {
                    _handleOwner = _newWidget;
                    _dragMode = DragMode.DragHandle;
                }
                if (_newWidget is AlertLineWidget && _handleIndex != Placement.CancelPlacement && AlertLinePlaced != null)
                {
                    AlertLinePlaced(this, new WidgetPlacedEventArgs(_newWidget));
                }
                // Text widgets other than icon text, and alert lines, end the placement at once by
                // raising WidgetPlaced. Afterwards the mode depends on whether a handler left
                // _newWidget set.
                if (_newWidget is TextWidget && !(_newWidget is IconTextWidget) || _newWidget is AlertLineWidget)
                {
                    WidgetPlaced(this, new WidgetPlacedEventArgs(_newWidget));

                    if (_newWidget == null)
                    {
                        DragMode = DragMode.TranslateScale;
                    }
                    else
                    {
                        DragMode = DragMode.DropNewWidget;
                    }
                }
                _justAddedWidget = true;
                _newWidget = nextWidget;
                _prePlaceIndex = 0;
                _prePlacePoints = new VirtualPoint[_newWidget.PrePlaceRequired];
                OnSelectionChanged(EventArgs.Empty);
            }

            InvalidateTemp();
        }

        /// <summary>
        /// Converts a pointer position to a virtual point. The date comes from X. The value is the
        /// snapped data value when a snap key is held or the widget always snaps and data exists at
        /// that date, otherwise the value under Y.
        /// </summary>
        private VirtualPoint GetVirtualPoint(Widget widget, Point mouse)
        {
            DateTime date = widget.TimeAxis.TransformPosition(mouse.X);
            double price = GetSnapPrice(widget, date);
            if (Double.IsNaN(price))
            {
                price = widget.ValueAxis.TransformPosition(mouse.Y);
            }
            return new VirtualPoint(date, price, null);
        }

        /// <summary>
        /// Outside the client area, empty cursor info is reported. Over a pane whose time axis is
        /// ready, the pointer's date and, for chart panes, its value on the default axis are
        /// reported; the axes are included only when the pointer is between the margins. Any
        /// exception is ignored because this runs from paint and mouse handlers.
        /// </summary>
        public void UpdateCursorInfo()
        {
            try
            {
                var mousePoint = PointToClient(MousePosition);
                if (!ClientRectangle.Contains(mousePoint)) {
                    if (CursorInfoChanged != null)
                    {
                        OnCursorInfoChanged(CursorInfoChangedEventArgs.Empty);
                    }
                    return;
                }

                var pane = DeterminePane(mousePoint);
                var spane = pane as ChartPane;
                if (pane != null && CursorInfoChanged != null && pane.TimeAxis.Ready) {
                    var inPaneDrawArea = ((mousePoint.X > Chart.LeftMargin.Right) && (mousePoint.X < Chart.RightMargin.Left));
                    var showPriceData = spane != null;
                    var args = new CursorInfoChangedEventArgs(
                        mousePoint, pane.TimeAxis.TransformPosition(mousePoint.X), showPriceData ? spane.ValueAxes.DefaultAxis.TransformPosition(mousePoint.Y) : 0,
                        inPaneDrawArea ? pane.TimeAxis : null,
                        showPriceData ? spane.ValueAxes.DefaultAxis : null);
                    OnCursorInfoChanged(args);
                }
            }
            catch { }
        }

        /// <summary>
        /// Relays a placed alert line's own before-placing event to subscribers of this control.
        /// </summary>
        private void AlertLine_BeforePlacing(object sender, BeforeWidgetPlacingEventArgs e)
        {
            if (BeforeAlertLinePlacing != null)
            {
                BeforeAlertLinePlacing(sender, e);
            }
        }

        /// <summary>
        /// Arrow keys count as input keys so they reach OnKeyDown for nudging and scrolling instead
        /// of moving focus. Combinations with Alt and without Control go to the base rules.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            const Keys NonInputKeyMask = Keys.Control | Keys.Alt;
            if ((keyData & NonInputKeyMask) == Keys.Alt)
            {
                return base.IsInputKey(keyData);
            }

            switch (keyData) {
                 case Keys.Left:
                 case Keys.Up:
                 case Keys.Right:
                 case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Handles key commands. Escape finishes a swing line. Every key first ends any swing-line
        /// drawing. Arrow keys nudge selected widgets or scroll the time axis; Shift multiplies
        /// nudges by five and scrolls one bar. Other keys zoom, page, edit shortcut words, open
        /// properties, undo, or go to the host through SystemShortCutKey. The base handler runs
        /// last so KeyDown subscribers can see Handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                EscapeForSwingLineWidget();
                InvalidateTemp();
            }
            ClearContinueDrawing(DragMode.TranslateScale);
            int barsPerPixel = e.Shift ? 5 : 1;
            var ta = SelectedPane.TimeAxis;
            switch (e.KeyCode) {
                case Keys.Back:
                    // Backspace edits the shortcut word only while one is being typed. Removing
                    // past the empty word ends shortcut mode.
                    if (_shortCutWord != null) {
                        if (_shortCutWord.Length == 0) {
                            _shortCutWord = null;
                        }
                        else {
                            _shortCutWord = _shortCutWord.Substring(0, _shortCutWord.Length - 1);
                        }
                        var sce = new ShortCutTypedEventArgs(_shortCutWord);
                        OnShortCutTyped(sce);
                        if (sce.Matched) {
                            _shortCutWord = null;
                        }
                        e.Handled = true;
                    }
                    break;
                case Keys.Escape:
                    // Escape cancels a shortcut word and always raises EscapePressed, which the
                    // host uses to drop the active tool.
                    if (_shortCutWord != null) {
                        _shortCutWord = null;
                        OnShortCutTyped(new ShortCutTypedEventArgs(_shortCutWord));
                        e.Handled = true;
                    }
                    OnEscapePressed(EventArgs.Empty);
                    e.Handled = true;
                    break;
                // Ctrl+Delete goes to the host; plain Delete removes the selected pane only when
                // it is a ribbon.
                case Keys.Delete:
                    if (e.Control) {
                        SystemShortCutKey(e);
                    }
                    else if (SelectedPane is RibbonPane) {
                        DeletePane();
                    }
                    break;

                // While zoom mode is active, holding Shift shows the zoom-out cursor, matching the
                // zoom-out that Shift gives in OnMouseUp.
                case Keys.ShiftKey:
                    if (_dragMode == DragMode.ZoomScale) {
                        Cursor = ChartCursors.ZoomOut;
                        e.Handled = true;
                    }
                    break;
                case Keys.Add:
                    SelectedPane.TimeAxis.ZoomIn();
                    e.Handled = true;
                    break;
                case Keys.Subtract:
                    SelectedPane.TimeAxis.ZoomOut();
                    e.Handled = true;
                    break;
                case Keys.Home:
                    SelectedPane.TimeAxis.MoveStart();
                    e.Handled = true;
                    break;
                case Keys.End:
                    SelectedPane.TimeAxis.MoveEnd();
                    e.Handled = true;
                    break;
                case Keys.Next:
                    SelectedPane.TimeAxis.PageRight();
                    e.Handled = true;
                    break;
                case Keys.Prior:
                    SelectedPane.TimeAxis.PageLeft();
                    e.Handled = true;
                    break;
                // Pressing Control on its own in normal mode starts the host's instant-repeat
                // behaviour. OnKeyUp ends it.
                case Keys.ControlKey:
                    if (_dragMode == DragMode.TranslateScale) {
                        OnStartInstantRepeat(EventArgs.Empty);
                    }
                    break;
                // Alt+Enter opens the single selected widget's properties, or the selected pane's
                // when the selection is empty or has more than one widget.
                case Keys.Enter:
                    if (e.Alt) {
                        e.Handled = true;
                        if (SelectedWidgets.Count == 1) {
                            ((Widget) SelectedWidgets.GetAny()).ShowProperties(this);
                        }
                        else {
                            SelectedPane.ShowProperties(this);
                        }
                    }

                    break;

                case Keys.Right:
                    e.Handled = true;
                    // Arrow keys act in order: nudge the selection and record a "move" undo entry
                    // first, then Ctrl shortcuts, then a one-bar scroll with Shift, then the
                    // training widget in training mode, and finally a normal scroll.
                    if (SelectedWidgets.Count > 0 && e.Control == false) {
                        ProcessUndoComponents(SelectedWidgets, "move");
                        foreach (Widget w in SelectedWidgets) {
                            w.NudgeWidget(barsPerPixel, 0);
                        }
                        InvalidateTemp();
                    }
                    else if (e.Control) {
                        SystemShortCutKey(e);
                    }
                    else if (e.Shift) {
                        ta.MoveBars(1);
                    }
                    else if (Chart.TrainingMode && !e.Control) {
                        Chart.TrainingWidget.NudgeWidget(1, 0);
                    }
                    else {
                        ta.MoveRight();
                    }
                     
                    break;
                case Keys.Left:
                    e.Handled = true;
                    if (SelectedWidgets.Count > 0 && e.Control == false) {
                        ProcessUndoComponents(SelectedWidgets, "move");
                        foreach (Widget w in SelectedWidgets) {
                            w.NudgeWidget(-barsPerPixel, 0);
                        }
                        InvalidateTemp();
                    }
                    else if (e.Control) {
                        SystemShortCutKey(e);
                    }
                    else if (e.Shift) {
                        ta.MoveBars(-1);
                    }
                    else if (Chart.TrainingMode && !e.Control) {
                        Chart.TrainingWidget.NudgeWidget(-1, 0);
                    }
                    else {
                        ta.MoveLeft();
                    }
                    break;
                case Keys.Up:
                    e.Handled = true;
                    if (SelectedWidgets.Count > 0 && e.Control == false) {
                        ProcessUndoComponents(SelectedWidgets, "move");
                        foreach (Widget w in SelectedWidgets) {
                            w.NudgeWidget(0, barsPerPixel);
                        }
                        InvalidateTemp();
                    }
                    else if(ChartControlKeyDown != null && (Keys.Up & e.KeyCode) > 0) {
                        ChartControlKeyDown(this, e);
                    }
                    // Marks the key as handled so OnKeyUp does not forward the same press to
                    // listeners again.
                    updownKeyProcessed = true;
                    break;
                case Keys.Down:
                    e.Handled = true;
                    if (SelectedWidgets.Count > 0 && e.Control == false) {
                        ProcessUndoComponents(SelectedWidgets, "move");
                        foreach (Widget w in SelectedWidgets) {
                            w.NudgeWidget(0, -barsPerPixel);
                        }
                        InvalidateTemp();
                    }
                    else if (ChartControlKeyDown != null && (Keys.Down & e.KeyCode) > 0) {
                        ChartControlKeyDown(this, e);
                    }
                    updownKeyProcessed = true;
                    break;
                case Keys.Space: 
                    if (ChartControlKeyDown != null && (Keys.Space & e.KeyCode) > 0)
                    {
                        ChartControlKeyDown(this, e);
                    }
                    break;
                case Keys.A:
                case Keys.C:
                case Keys.E:
                case Keys.G:
                case Keys.I:
                case Keys.N:
                case Keys.O:
                case Keys.P:
                case Keys.R:
                case Keys.S:
                case Keys.T:
                case Keys.X:
                    // With Ctrl these letters are host shortcuts. A plain A starts symbol typing
                    // here, because OnKeyPress skips 'A' and 'a'.
                    if (e.Control) {
                        SystemShortCutKey(e);
                    }
                    else if (((Control.ModifierKeys & Keys.Shift) == 0) && (Keys.A == e.KeyCode)) {
                        OnStartedTypingSymbol(new StartedTypingSymbolEventArgs("A"));
                        e.Handled = true;
                    }
                    break;
                // Function keys go to the host whatever modifiers are held.
                case Keys.F1:
                case Keys.F3:
                case Keys.F4:
                case Keys.F5:
                case Keys.F6:
                case Keys.F7:
                case Keys.F8:
                case Keys.F9:
                case Keys.F11:
                case Keys.F12:
                    SystemShortCutKey(e);
                    break;
                case Keys.Z:
                    if (e.Control)
                    {
                        this.FormUndo();
                    }
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Process undo operation.
        /// </summary>
        /// <param name="widgets">Selected widgets list</param>
        /// <param name="operation">Type of operation, Move, Delete, Add, or Properties.</param>
        private void ProcessUndoComponents(BelbeNix.Collections.ISet widgets, string operation)
        {
            // The entry is pushed even when no widgets are given; it then has null lists and only
            // the operation name.
            undoComponents currentUndoList = new undoComponents();
            currentUndoList.op = operation;

            ArrayList widgetList = new ArrayList();
            ArrayList virtualPointList = new ArrayList();
            // we retrieve selected widgets into a list, since ISet class cannot be cast into ILIst class.
            foreach (Widget w in widgets)
            {
                widgetList.Add(w);
                virtualPointList.Add(getVirtualPointsFromWidget(w));
            }
            if (widgetList.Count > 0)
            {
                currentUndoList.widgets = widgetList;
                currentUndoList.virtualPoints = virtualPointList;
            }
            this.pushUndoList(currentUndoList);
        }

        /// <summary>
        /// Copies the points into new VirtualPoint objects, so later moves of the widget do not
        /// change the saved positions.
        /// </summary>
        private VirtualPoint[] getVirtualPointsFromWidget(Widget widget)
        {
            VirtualPoint[] temp = new VirtualPoint[widget.VirtualPoints.Length];
            int sIndex = 0;
            foreach (VirtualPoint vp in widget.VirtualPoints)
            {
                temp[sIndex] = new VirtualPoint(vp.X, vp.Y, vp.Name);
                sIndex++;
            }
            return temp;    
        }

        /// <summary>
        /// Runs only when the parent is a Form and the host has supplied a handler. In a form
        /// without an MDI parent, Ctrl+F4 maps to "ctrlF4" and any other key to its own name; for
        /// example Ctrl+S gives "S", which is FormSave. In an MDI child only F5 and the "ctrl"
        /// entries, such as Ctrl+Left for the previous tab, are passed on.
        /// </summary>
        private void SystemShortCutKey(KeyEventArgs e)
        {
            if (Parent is Form && SysShortCutKeyEventHandler != null) {
                object key = null;
                if (((Form) Parent).MdiParent == null) {
                    if (e.KeyCode == Keys.F4 && e.Control) {
                        key = _keyTable["ctrl" + e.KeyCode];
                    }
                    else {
                        key = _keyTable[e.KeyCode.ToString()];
                    }
                    if (key != null) {
                        SysShortCutKeyEventHandler(this, (ShortCutKeyEventArgs) key);
                    }
                }
                else {
                    if (e.KeyCode == Keys.F5) // global refresh key
                    {
                        key = _keyTable[e.KeyCode.ToString()];

                        if (key != null)
                        {
                            SysShortCutKeyEventHandler(this, (ShortCutKeyEventArgs)key);
                        }
                    }
                    else if (e.Control)
                    {
                        string tempKey = "ctrl" + e.KeyCode;
                        if (_keyTable.ContainsKey(tempKey))
                        {
                            key = _keyTable[tempKey];
                            SysShortCutKeyEventHandler(this, (ShortCutKeyEventArgs)key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Characters are used in this order: a pending _controlPressed swallows one character.
        /// During a handle drag, selection drag or placement, the character becomes the snap key.
        /// Auto-repeats of that key are ignored. Otherwise the character starts or extends a
        /// shortcut word, or starts symbol typing.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_controlPressed == true) {
                _controlPressed = false;
            }
            else if (_dragMode == DragMode.DragHandle || _dragMode == DragMode.DragSelection || _dragMode == DragMode.DropNewWidget) {
                // Keys are upper-cased so 'h' and 'H' both mean High. Example: holding H while
                // dragging a handle snaps it to the bar's high.
                char key = Char.ToUpper(e.KeyChar);
                if (key != _snapKey) {
                    _suppressKeyRepeat = true;
                    _snapKey = key;
                    ProcessSnapKey();
                }
                e.Handled = true;
            }
            else if (_suppressKeyRepeat) {
                e.Handled = true;
            }
            else {
                // In test mode, '/' starts an empty shortcut word that later letters and digits
                // extend.
                if (e.KeyChar == '/' && StaticInfo.TestMode) {
                    _shortCutWord = "";
                    OnShortCutTyped(new ShortCutTypedEventArgs(""));
                    e.Handled = true;
                }
                if (char.IsLetterOrDigit(e.KeyChar)) {
                    if (_shortCutWord != null) {
                        _shortCutWord += e.KeyChar;
                        var sce = new ShortCutTypedEventArgs(_shortCutWord);
                        OnShortCutTyped(sce);
                        if (sce.Matched) {
                            _shortCutWord = null;
                        }
                        e.Handled = true;
                    }
                    else if (((Control.ModifierKeys & Keys.Shift) == 0) && (e.KeyChar != 'A' && e.KeyChar != 'a')) {
                        OnStartedTypingSymbol(new StartedTypingSymbolEventArgs(new string(e.KeyChar, 1)));
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Releasing any key ends snapping and repeat suppression. A Shift release restores the
        /// zoom cursor, or re-anchors a rotatable handle at the pointer so the free drag continues
        /// from there. Releasing Control ends instant repeat. Shift+Tab moves to the next tab in
        /// stacked mode. Up and Down go to listeners unless OnKeyDown already sent them.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            _snapKey = NoSnapKey;
            _suppressKeyRepeat = false;
            switch (e.KeyCode) {
                case Keys.ShiftKey:
                    if (_dragMode == DragMode.ZoomScale) {
                        Cursor = ChartCursors.ZoomIn;
                    }
                    else if (_dragMode == DragMode.DragHandle) {
                        if (_handleOwner != null && _handleOwner is IPropertyRotate45) {
                            _handleOwner.MoveHandleTo(_handleIndex, PointToClient(Cursor.Position));
                            _handleOwner.SetAnchor();
                            _dragStart = PointToClient(Cursor.Position);
                        }
                    }
                    break;

                case Keys.ControlKey:
                    OnEndInstantRepeat(EventArgs.Empty);
                    break;

                case Keys.Tab:
                    if (e.Shift && this.Chart.IndicatorDisplayMode == IndicatorViewMode.Stacked)
                    {
                        Chart.TabPane.SelectNextTabPage();
                    }
                    break;
                case Keys.Up:
                case Keys.Down:
                    if (updownKeyProcessed)
                    {
                        updownKeyProcessed = false;
                    }
                    else if (ChartControlKeyDown != null)
                    {
                        ChartControlKeyDown(this, e);
                    }
                    break;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Lets other controls forward keyboard input into this control's handling; lbDummy's
        /// handlers use these methods.
        /// </summary>
        public void AcceptKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        public void AcceptKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        public void AcceptKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>
        /// Decides how snapping applies. A handle drag snaps just that handle to the data at the
        /// pointer's date. When the handle owner always snaps, or Shift is held during a handle
        /// drag, whole widgets snap instead. Returns true if anything moved.
        /// </summary>
        private bool ProcessSnapKey()
        {
            var snapHandle = DragMode == DragMode.DragHandle;
            var snapWidgets = DragMode == DragMode.DragSelection;
            if ((_handleOwner != null && _handleOwner.AlwaysSnap && !snapWidgets)
                || (snapHandle && ((Control.ModifierKeys) & Keys.Shift) != 0)) {
                snapWidgets = true;
                snapHandle = false;
            }

            var result = false;
            if (snapHandle) {
                if (_handleOwner == null) {
                    return false;
                }

                var x = PointToClient(MousePosition).X;
                var date = Chart.TimeAxis.TransformPosition(x);
                var price = GetSnapPrice(_handleOwner, date);
                if (Double.IsNaN(price) == false) {
                    _handleOwner.MoveHandleTo(_handleIndex, date, price);
                    InvalidateTemp();
                    result = true;
                }
            }
            // In whole-widget mode, plots are never snapped. Other selected widgets snap when they
            // always snap or a valid snap key is held.
            if (snapWidgets || (_handleOwner != null && _handleOwner.AlwaysSnap)) {
                foreach (Widget w in SelectedWidgets) {
                    if (!(w is Plot)) {
                        if (w.AlwaysSnap || IsSnapKey(_snapKey)) {
                            result |= SnapWidget(w);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Moves each handle the widget allows to snap onto the data value at that handle's date. A
        /// horizontal line uses the pointer's date instead, because its handles do not carry a
        /// useful date. Handles whose date or value is missing, or that have no data at their date,
        /// stay put.
        /// </summary>
        private bool SnapWidget(Widget widget)
        {
            var snapped = false;
            var handleCount = widget.Handles;
            for (var handle = 0; handle < handleCount; handle++) {
                if (widget.SnapHandleWithWidget(handle)) {
                    var location = widget.HandleVirtualPos(handle);
                    if ((widget is HorzLineWidget))
                    {
                        var startx = PointToClient(MousePosition).X;
                        var startDate = Chart.TimeAxis.TransformPosition(startx);
                        location = new DatePrice(startDate, GetSnapPrice(widget, startDate));
                    }
                    if (location.X != DateTime.MinValue && Double.IsNaN(location.Y) == false) {
                        
                        var date = location.X;
                        var price = GetSnapPrice(widget, date);
                        if (Double.IsNaN(price) == false) {
                            widget.MoveHandleTo(handle, date, price);
                            snapped = true;
                        }
                    }
                }
            }
            if (snapped) {
                InvalidateTemp();
            }
            return snapped;
        }

        /// <summary>
        /// Space stands for "no snap key", since OnKeyPress stores upper-cased characters.
        /// </summary>
        private const char NoSnapKey = ' ';
        private char _snapKey = NoSnapKey;
        private bool _suppressKeyRepeat;

        /// <summary>
        /// Valid snap keys: open, high, low and close, volume, and S, which uses the plot's own
        /// value.
        /// </summary>
        private bool IsSnapKey(char snapKey)
        {
            switch(snapKey) {
                case 'C':
                case 'H':
                case 'L':
                case 'O':
                case 'S':
                case 'V':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Without a held key, widgets that always snap use S and all others get NaN, meaning no
        /// snap.
        /// </summary>
        private double GetSnapPrice(Widget widget, DateTime date)
        {
            if (_snapKey == NoSnapKey) {
                return widget.AlwaysSnap ? GetSnapPrice(widget, date, widget.ScaleParent as Plot, 'S') : Double.NaN;
            }
           return GetSnapPrice(widget, date, widget.ScaleParent as Plot, _snapKey);
        }

        /// <summary>
        /// Looks up the bar at exactly this date in the scale-parent plot's data. No plot or no
        /// exact bar gives NaN. A price plot answers O, H, L and C, with S meaning close. A volume
        /// styled plot answers V or S with the volume. For any other case, S falls back to the
        /// row's column 1 if that is a double. Example: V on a price plot gives NaN.
        /// </summary>
        public static double GetSnapPrice(Widget widget, DateTime date, Plot snapTo, char snapKey)
        {
            if (snapTo == null) {
                return Double.NaN;
            }

            var ds = snapTo.DataSet;
            var snapIndex = ds.FindTime(date, FindMode.Exact);
            if (snapIndex < 0 || snapIndex >= ds.Data.Count) {
                return Double.NaN;
            }

            var row = (DataRow) ds.Data[snapIndex];
            if (row is IntervalDataRow) {
                var irow = (IntervalDataRow) row;
                if (snapTo is PricePlot) {
                    switch (snapKey) {
                        case 'O':
                            return irow.Open;
                        case 'H':
                            return irow.High;
                        case 'L':
                            return irow.Low;
                        case 'C':
                        case 'S':
                            return irow.Close;
                    }
                }
                else if (snapTo is StyledPlot
                        && snapTo.DataColumn == IntervalCol.Volume) {
                    if (snapKey == 'V' || snapKey == 'S') {
                        return irow.Volume;
                    }
                }
            }

            if(snapKey == 'S') {
                var y = row[1];
                if (y is double) {
                    return (double) y;
                }
            }

            return Double.NaN;
        }

        /// <summary>
        /// Ignored while a button is held. Each real pointer move refreshes the heads-up display
        /// and restarts the 200 ms timer, so a tooltip appears only once the pointer rests.
        /// </summary>
        private void ToolTipMouseMove()
        {
            if (MouseButtons != MouseButtons.None) {
                return;
            }

            var mouse = MousePosition;
            if (mouse != _lastTipMouse) {
                updateHUD();
                toolTipTimer.Stop();
                toolTipTimer.Start();
                _lastTipMouse = mouse;
            }
        }

        /// <summary>
        /// Stops the pending tooltip and disposes any visible one, so it cannot linger over a drag
        /// or after the pointer leaves.
        /// </summary>
        private void ToolTipMouseLeave()
        {
            toolTipTimer.Stop();
            if (toolTip != null) {
                toolTip.Active = false;
                toolTip.Dispose();
                toolTip = null;
            }
        }

        /// <summary>
        /// Shows a tooltip for the item under the pointer. It does nothing when chart tooltips are
        /// turned off in preferences or a BeforeShowToolTip handler cancels. Each tooltip is a new
        /// instance inside the components container, shown at once 5 px right of and 15 px below
        /// the pointer. Ampersands are replaced with "and". Exceptions are swallowed.
        /// </summary>
        private void ShowToolTip()
        {
            if (Preferences.ShowChartTooltip == false)
            {
                return;
            }
            if(BeforeShowToolTipEventHandler != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                BeforeShowToolTipEventHandler(this, e);
                if(e.Cancel)
                {
                    return;
                }               
            }
            try
            {
                if (toolTip != null)
                {
                    toolTip.Dispose();
                }

                var text = GetToolTipText();
                if (text != null)
                {
                    toolTip = new ToolTip(components);
                    toolTip.ShowAlways = true;
                    toolTip.AutomaticDelay = 0;
                    toolTip.AutoPopDelay = 15000;
                    toolTip.InitialDelay = 1;
                    toolTip.ReshowDelay = 5;
                    toolTip.RemoveAll();
                    toolTip.Active = true;
                    toolTip.SetToolTip(this, text.Replace("&", "and"));
                    var toolPos = PointToClient(MousePosition);
                    toolTip.Show(toolTip.GetToolTip(this), this, toolPos.X + 5, toolPos.Y + 15);
                    if (AfterShowToolTipEventHandler != null)
                    {
                        AfterShowToolTipEventHandler(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
            }
        }

        /// <summary>
        /// Moves the price pane's heads-up display to the pointer whenever the pointer is over a
        /// chart pane.
        /// </summary>
        private void updateHUD()
        {
            var mousePoint = PointToClient(MousePosition);
            var pane = DeterminePane(mousePoint);
            if(pane is ChartPane) {        
                pane.Chart.PricePane.updateHUD(mousePoint);
            }
        }

        /// <summary>
        /// Gets the text from the pane under the pointer. Null outside panes means no tooltip.
        /// </summary>
        private string GetToolTipText()
        {
            var mousePoint = PointToClient(MousePosition);
            var pane = DeterminePane(mousePoint);
            if (pane == null) {
                return null;
            }

            return pane.ToolTip(mousePoint);
        }

        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            toolTipTimer.Stop();
            ShowToolTip();
        }

        /// <summary>
        /// These raisers reject null arguments and do nothing when no one has subscribed.
        /// </summary>
        internal void OnRequestSecurityChange(SecurityEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (RequestSecurityChange != null)
            {
                RequestSecurityChange(this, e);
            }
        }

        protected void OnShortCutTyped(ShortCutTypedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (ShortCutTyped != null)
            {
                ShortCutTyped(this, e);
            }
        }

        protected void OnSaveCsvData(SaveCsvDataEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (SaveCsvData != null)
            {
                SaveCsvData(this, e);
            }
        }

        protected void OnStartInstantRepeat(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (StartInstantRepeat != null)
            {
                StartInstantRepeat(this, e);
            }
        }

        protected void OnEndInstantRepeat(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (EndInstantRepeat != null)
            {
                EndInstantRepeat(this, e);
            }
        }

        protected void OnEscapePressed(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (EscapePressed != null)
            {
                EscapePressed(this, e);
            }
        }

        /// <summary>
        /// Every selection change also rebuilds the cached bitmap, because foreground membership
        /// depends on the selection, and notifies AfterWidgetPropChanged.
        /// </summary>
        protected void OnSelectionChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            InvalidateAll();
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
            this.WidgetPropChanged(this, new ChartObjectChangedEventArgs(ChartObjectChangedAction.SelectionChange));
        }

        protected void OnWidgetPlaced(WidgetPlacedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (WidgetPlaced != null)
            {
                WidgetPlaced(this, e);
            }
        }

        protected void OnSelectedPaneChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (SelectedPaneChanged != null)
            {
                SelectedPaneChanged(this, e);
            }
        }

        protected void OnTitleChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (TitleChanged != null)
            {
                TitleChanged(this, e);
            }
        }

        protected void OnCursorInfoChanged(CursorInfoChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (CursorInfoChanged != null)
            {
                CursorInfoChanged(this, e);
            }
        }

        internal void OnSettingsChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (SettingsChanged != null)
            {
                SettingsChanged(this, e);
            }
        }

        protected void OnStartedTypingSymbol(StartedTypingSymbolEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (StartedTypingSymbol != null)
            {
                StartedTypingSymbol(this, e);
            }
        }

        protected void OnUndoZoomChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (UndoZoomChanged != null)
            {
                UndoZoomChanged(this, e);
            }
        }

        protected void OnIndicatorViewModeChanged(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (IndicatorViewModeChanged != null)
            {
                IndicatorViewModeChanged(this, e);
            }
        }

        /// <summary>
        /// Looks the item up in the menu manager first, searching sub-items, and then in the
        /// context menu bar. Names found in neither are ignored.
        /// </summary>
        private void SetPopupText(string name, string text)
        {
            var item = this.DotNetBar.GetItem(name, true) as DevComponents.DotNetBar.ButtonItem;
            if (item == null)
            {
                item = ContextMenu.GetItem(name) as DevComponents.DotNetBar.ButtonItem;
            }

            if (item != null)
            {
                item.Text = text;
            }
        }

        /// <summary>
        /// Also applies the setting to the same name with "Context" appended. That name contains
        /// "Context", so the recursion stops after one step. Example: "ChartRefresh" also sets
        /// "ChartRefreshContext".
        /// </summary>
        private void SetPopupVisible(string name, bool visible)
        {
            var item = this.DotNetBar.GetItem(name, true) as DevComponents.DotNetBar.ButtonItem;
            if (item == null)
            {
                item = ContextMenu.GetItem(name) as DevComponents.DotNetBar.ButtonItem;
            }

            if (item != null)
            {
                item.Visible = visible;
            }

            if (name.IndexOf("Context") == -1)
            {
                SetPopupVisible(name + "Context", visible);
            }
        }

        private void SetPopupEnabled(string name, bool enabled)
        {
            var item = this.DotNetBar.GetItem(name, true) as DevComponents.DotNetBar.ButtonItem;
            if (item == null)
            {
                item = ContextMenu.GetItem(name) as DevComponents.DotNetBar.ButtonItem;
            }

            if (item != null)
            {
                item.Enabled = enabled;
            }
        }

        private void SetPopupChecked(string name, bool check)
        {
            var item = this.DotNetBar.GetItem(name, true) as DevComponents.DotNetBar.ButtonItem;
            if (item == null)
            {
                item = ContextMenu.GetItem(name) as DevComponents.DotNetBar.ButtonItem;
            }

            if (item != null)
            {
                item.Checked = check;
            }
        }

        /// <summary>
        /// Opens the named popup from the context menu bar at the pointer's screen position.
        /// Unknown names do nothing.
        /// </summary>
        public void ShowPopup(string popupName)
        {
            var item = ContextMenu.Items[popupName] as DevComponents.DotNetBar.ButtonItem;
            if (item != null)
            {
                item.Displayed = false;
                item.PopupMenu(MousePosition);
            }
        }

        /// <summary>
        /// Lets the host say which widget a command targets before running it.
        /// </summary>
        public void ItemClick(string itemName, Widget w)
        {
            if (w != _rightClickWidget)
            {
                _rightClickWidget = w;
            }
            ItemClick(itemName);
        }
        /// <summary>
        /// Runs a context-menu command. Widget commands act on _rightClickWidget and axis commands
        /// on _contextMenuAxisPainter. The right-click target is cleared afterwards, except for the
        /// three commands that return early.
        /// </summary>
        public void ItemClick(string itemName)
        {
            switch (itemName)
            {
                case "PopupCreateTipViewer":
                // Builds a tip viewer on the clicked widget's pane, axis and scale parent, then
                // places it at once at the right-click point through the normal placement path.
                if(_rightClickWidget != null)
                {
                    TipViewerWidget tw = new TipViewerWidget(_rightClickWidget);
                    tw.Pane = _rightClickWidget.Pane;
                    tw.ValueAxis = _rightClickWidget.ValueAxis;
                    tw.ScaleParent = _rightClickWidget.ScaleParent;
                    this.DropNewWidget(tw);
                    this.AddWidgetPrePlacePoint(_rightClickPoint);
                }
                break;
                case "PopupChartPromoteGroup":
                case "PopupChartWidgetNotes":
                case "PopupChartOrder":
                    return;

                case "PopupChartSnapToData":
                    if (_rightClickWidget != null) {
                        // Toggles always-snap. Turning it on snaps the widget to its data at once.
                        _rightClickWidget.AlwaysSnap = !_rightClickWidget.AlwaysSnap;
                        if (_rightClickWidget.AlwaysSnap) {
                            SnapWidget(_rightClickWidget);
                        }
                        InvalidateTemp();
                    }
                    break;
                case "PopupValueAxisHide":
                    if (_contextMenuAxisPainter != null)
                    {
                        _contextMenuAxisPainter.Visible = false;
                        InvalidateAll();
                    }
                    break;
                case "PopupValueAxisSemiLog":
                    // Axis changes go through commands that Chart.Run executes, instead of setting
                    // the axis directly.
                    if (_contextMenuAxisPainter != null)
                    {
                        ValueAxisPropCommand c = new ValueAxisPropCommand(_contextMenuAxisPainter.ValueAxis);
                        c.Log = !c.Log;
                        Chart.Run(c);
                    }
                    break;
                case "PopupValueAxisInvert":
                    if (_contextMenuAxisPainter != null)
                    {
                        ValueAxisPropCommand c = new ValueAxisPropCommand(_contextMenuAxisPainter.ValueAxis);
                        c.Invert = !c.Invert;
                        Chart.Run(c);
                    }
                    break;
                case "PopupValueAxisShowTags":
                    if (_contextMenuAxisPainter != null)
                    {
                        ValueAxisPainterPropCommand c = new ValueAxisPainterPropCommand(_contextMenuAxisPainter);
                        // Turning tags on while both the price and other tag kinds are off turns
                        // both kinds on, so the setting has a visible effect.
                        c.ShowTags = !c.ShowTags;
                        c.ShowPriceTags = _contextMenuAxisPainter.ShowPriceTags;
                        c.ShowOtherTags = _contextMenuAxisPainter.ShowOtherTags;
                        if (c.ShowTags && (!c.ShowPriceTags) && (!c.ShowOtherTags))
                        {
                            c.ShowPriceTags = true;
                            c.ShowOtherTags = true;
                        }
                        Chart.Run(c);
                    }
                    break;
                case "PopupValueAxisProps":
                    if (_contextMenuAxisPainter != null)
                    {
                        _contextMenuAxisPainter.ShowProperties(this);
                    }
                    break;
                case "PopupValueAxisResetPercent":
                    if (SelectedChartPane == null)
                    {
                        break;
                    }
                    // Every value axis of the selected chart pane is reset, not only the
                    // right-clicked one.
                    foreach (ValueAxis valueAxis in SelectedChartPane.ValueAxes)
                    {
                        valueAxis.ResetPercentToDefault();
                    }
                    break;
                case "PopupTimeAxisMove":
                    using (var dialog = new ChangePaneOrderDialog(this))
                    {
                        dialog.ShowDialog(this);
                    }
                    break;
                case "PopupTimeAxisDelete":
                    // Only removable panes are deleted.
                    if (SelectedPane.Removable) {
                        Chart.Panes.Remove(SelectedPane);
                    }
                    break;
                case "PopupChartWidgetProps":
                    if (_rightClickWidget != null) {
                        _rightClickWidget.ShowProperties(this);
                    }
                    InvalidateAll();
                    if (SelectionChanged != null) {
                        SelectionChanged(this, EventArgs.Empty);
                    }
                    break;
                case "PopupChartClockwise":
                    if (_rightClickWidget is SpiralWidget) {
                        ((SpiralWidget) _rightClickWidget).Direction = SpiralDirection.Clockwise;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartAntiClockwise":
                    if (_rightClickWidget is SpiralWidget) {
                        ((SpiralWidget) _rightClickWidget).Direction = SpiralDirection.AntiClockwise;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartSwapDataSources":
                    if (_rightClickWidget is StyledPlot) {
                        StyledPlot splot = (StyledPlot) _rightClickWidget;
                        if (splot.DataSet is SpreadDataSet) {
                            ((SpreadDataSet) splot.DataSet).SwapSymbols();
                            splot.Pane.InvalidateAll();
                        }
                    }
                    break;
                case "PopupChartFlipVert":
                    if (_rightClickWidget is IPropertyFlipVert) {
                        ((IPropertyFlipVert) _rightClickWidget).FlipVertical();
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartFlipHorz":
                    if (_rightClickWidget is IPropertyFlipHorz) {
                        ((IPropertyFlipHorz) _rightClickWidget).FlipHorizontal();
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartCountBars":
                    if (_rightClickWidget is IPropertyTickType) {
                        ((IPropertyTickType) _rightClickWidget).TickType = TimeDelta.Bars;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartCountCalendar":
                    if (_rightClickWidget is IPropertyTickType) {
                        ((IPropertyTickType) _rightClickWidget).TickType = TimeDelta.Calendar;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartMinimiseNote":
                    if (_rightClickWidget is TextWidget) {
                        TextWidget t = (TextWidget) _rightClickWidget;
                        t.Minimised = !t.Minimised;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                // Each pair of flags says which levels, relative to the clicked cycle, move with
                // it, and the sign says promote (+1) or demote (−1).
                case "PopupChartPromoteAtAbove":
                    PromoteCycles(true, false, +1);
                    break;
                case "PopupChartPromoteAtBelow":
                    PromoteCycles(false, true, +1);
                    break;
                case "PopupChartDemoteAtAbove":
                    PromoteCycles(true, false, -1);
                    break;
                case "PopupChartDemoteAtBelow":
                    PromoteCycles(false, true, -1);
                    break;
                case "PopupChartPromoteAll":
                    PromoteCycles(true, true, +1);
                    break;
                case "PopupChartDemoteAll":
                    PromoteCycles(true, true, -1);
                    break;
                case "PopupChartDemoteCycle":
                    if (_rightClickWidget is CycleAnalysisWidget) {
                        ((CycleAnalysisWidget) _rightClickWidget).Level -= 1;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartPromoteCycle":
                    if (_rightClickWidget is CycleAnalysisWidget) {
                        ((CycleAnalysisWidget) _rightClickWidget).Level += 1;
                        _rightClickWidget.Pane.InvalidateAll();
                    }
                    break;
                case "PopupChartSavePlotAsCsv":
                    if (_rightClickWidget is Plot) {
                        OnSaveCsvData(new SaveCsvDataEventArgs((Plot) _rightClickWidget));
                    }
                    break;
                case "PopupChartCopyPlotData":
                    if (_rightClickWidget is Plot) {
                        // Copies the plot's data to the clipboard as tab-separated text.
                        var sw = new StringWriter();
                        ((Plot) _rightClickWidget).WriteCsvData(sw, "\t");
                        Clipboard.SetDataObject(sw.ToString());
                    }
                    break;
                case "PopupNotesEditorCut":
                    if (NotesPaneVisible) {
                        Chart.NotesPane.Cut();
                    }
                    break;
                case "PopupNotesEditorCopy":
                    if (NotesPaneVisible) {
                        Chart.NotesPane.Copy();
                    }
                    break;
                case "PopupNotesEditorPaste":
                    if (NotesPaneVisible) {
                        Chart.NotesPane.Paste();
                    }
                    break;
                case "PopupNotesEditorDelete":
                    if (NotesPaneVisible) {
                        Chart.NotesPane.DeleteSelection();
                    }
                    break;
                case "PopupNotesEditorSelectAll":
                    if (NotesPaneVisible) {
                        Chart.NotesPane.SelectAll();
                    }
                    break;
            }
            _rightClickWidget = null;
        }

        /// <summary>
        /// Remembers which axis painter was right-clicked, sets the menu text and checks from its
        /// current state, and shows the value-axis menu.
        /// </summary>
        private void ValueAxisContextPopup(ValueAxisPainter painter)
        {
            _contextMenuAxisPainter = painter;
            SetPopupChecked("PopupValueAxisShowTags", painter.ShowTags);
            SetPopupText("PopupValueAxisProps", painter.ValueAxis.ValueName + " Axis &Properties...");
            SetPopupChecked("PopupValueAxisInvert", painter.ValueAxis.Invert);
            SetPopupChecked("PopupValueAxisSemiLog", painter.ValueAxis.Log);
            ShowPopup("PopupChartValueAxis");
        }

        private void TimeAxisContextPopup()
        {
            SetPopupText("ChartTimeAxisProps", "Time Axis &Properties...");
            ShowPopup("PopupChartTimeAxis");
        }

        /// <summary>
        /// The ribbon menu is titled with the ribbon's formula data set name.
        /// </summary>
        private void RibbonContextPopup()
        {
            var ribbonPane = SelectedPane as RibbonPane;
            if (ribbonPane != null) {
                SetPopupText("ChartRibbonProps", ribbonPane.FormulaDataSet.Name + " Properties...");
                ShowPopup("PopupChartRibbon");
            }
        }

        /// <summary>
        /// Shows the pane menu. Clear-cache appears only for periods shorter than a day or symbols
        /// containing a dot. Paste appears and is enabled only when the clipboard holds a copied
        /// widget.
        /// </summary>
        public void PaneContextPopup()
        {
            SetPopupVisible("ChartClearCache", (Chart.Period < PeriodInfo.OneDay)||(Chart.Security.Symbol.IndexOf(".")>-1));
            SetPopupVisible("ChartRefresh", true);
            SetPopupEnabled("ChartShowHiddenItems", Chart.HasHiddenItems());
            SetPopupEnabled("ChartDeletePane", SelectedPane != null && SelectedPane.Removable);
            SetPopupEnabled("PopupChartPaneNotes", AnyWidgetsFound(typeof (TextWidget)));
            SetPopupVisible("FormPaste", Clipboard.ContainsData("widget"));
            SetPopupEnabled("FormPaste", Clipboard.ContainsData("widget"));
            ShowPopup("PopupChartPane");
        }

        /// <summary>
        /// Builds the widget menu from the selection. Entries for a single widget appear only when
        /// exactly one is selected and it supports the feature. Copy is enabled for any single
        /// non-plot widget but hidden for Gann angle trendlines and alert lines. Bar and calendar
        /// counting can be chosen only on daily charts. The first selected widget becomes the
        /// right-click target for ItemClick.
        /// </summary>
        public void WidgetContextPopup()
        {            
            if (SelectedWidgets.Count == 0) {
                return;
            }
            _rightClickWidget = (Widget)SelectedWidgets.GetAny();
            var w = (Widget) SelectedWidgets.GetAny();
            var type = GetSelectionType();
            var isSelectedOne = SelectedWidgets.Count == 1;
            SetPopupVisible("PopupChartWidgetProps", SelectedWidgets.Count == 1);
            if(SelectedWidgets.Count==1)
            {
                SetPopupText("PopupChartWidgetProps", w.Name + " Properties...");
            }
            SetPopupVisible("GlobalPopupAddToWatchList", type == SelectionType.Plot);
            SetPopupVisible("PopupChartFlipHorz", isSelectedOne && w is IPropertyFlipHorz && !(w is GannGridWidget));
            SetPopupVisible("PopupChartFlipVert", isSelectedOne && w is IPropertyFlipVert);
            SetPopupVisible("PopupChartMinimiseNote", isSelectedOne && w is TextWidget);
            SetPopupVisible("PopupChartSwapDataSources", isSelectedOne && w is StyledPlot && ((StyledPlot)w).DataSet is SpreadDataSet && ((SpreadDataSet)((StyledPlot)_rightClickWidget).DataSet).SpreadType != SpreadType.Addition);
            SetPopupChecked("PopupChartMinimiseNote", isSelectedOne && w is TextWidget && ((TextWidget) w).Minimised);
            SetPopupVisible("PopupChartClockwise", isSelectedOne && w is SpiralWidget);
            SetPopupChecked("PopupChartClockwise", isSelectedOne && w is SpiralWidget && ((SpiralWidget) w).Direction == SpiralDirection.Clockwise);
            SetPopupVisible("PopupChartAntiClockwise", isSelectedOne && w is SpiralWidget);
            SetPopupChecked("PopupChartAntiClockwise", isSelectedOne && w is SpiralWidget && ((SpiralWidget) w).Direction == SpiralDirection.AntiClockwise);
            SetPopupVisible("PopupChartPromoteCycle", isSelectedOne && w is CycleAnalysisWidget);
            SetPopupVisible("PopupChartDemoteCycle", isSelectedOne && w is CycleAnalysisWidget);
            SetPopupEnabled("PopupChartDemoteCycle", isSelectedOne && w is CycleAnalysisWidget && ((CycleAnalysisWidget)w).Level > 1);
            SetPopupVisible("PopupChartPromoteGroup", isSelectedOne && w is CycleAnalysisWidget);
            SetPopupEnabled("PopupChartPaneNotes", AnyWidgetsFound(typeof(TextWidget)));
            SetPopupVisible("PopupChartCountBars", isSelectedOne && w is IPropertyTickType);
            SetPopupVisible("PopupChartCountCalendar", isSelectedOne && w is IPropertyTickType);
            SetPopupEnabled("PopupChartCountBars", isSelectedOne && w.TimeAxis.Period == PeriodInfo.OneDay);
            SetPopupEnabled("PopupChartCountCalendar", isSelectedOne && w.TimeAxis.Period == PeriodInfo.OneDay);
            // On non-daily charts, counting by bars is shown as checked, since it is the only mode
            // that can be chosen there.
            SetPopupChecked("PopupChartCountBars", (isSelectedOne && w is IPropertyTickType && (((IPropertyTickType)w).TickType == TimeDelta.Bars || w.TimeAxis.Period != PeriodInfo.OneDay)));
            SetPopupChecked("PopupChartCountCalendar", (isSelectedOne && w is IPropertyTickType && ((IPropertyTickType)w).TickType == TimeDelta.Calendar && w.TimeAxis.Period == PeriodInfo.OneDay));
            SetPopupVisible("PopupChartSavePlotAsCsv", isSelectedOne && w is Plot);
            SetPopupVisible("PopupChartCopyPlotData", isSelectedOne && w is Plot);
            SetPopupVisible("PopupChartOrder", !(w is TrainingBarWidget));
            SetPopupEnabled("GlobalDelete", CanDeleteSelection());
            SetPopupVisible("GlobalDelete", true);
            SetPopupEnabled("GlobalCopy", isSelectedOne && (!(w is Plot))); // enabled whenever one selected.  NB Different with others!
            SetPopupVisible("GlobalCopy", (isSelectedOne && (!(w is Plot)) && ((Widget)SelectedWidgets.GetAny()).Name.IndexOf("Gann Angle Trendline") == -1 && ((Widget)SelectedWidgets.GetAny()).Name.IndexOf("Alert Line") ==-1)); // visible only for widgets
            SetPopupVisible("PopupChartSnapToData", isSelectedOne && w.CanSnapToData);
            SetPopupChecked("PopupChartSnapToData", w.AlwaysSnap);
            SetPopupVisible("PopupCreateTipViewer", isSelectedOne);
            ShowPopup("PopupChartWidget");            
        }

        public void NotesPaneContextPopup()
        {
            SetPopupEnabled("PopupNotesEditorCut", Chart.NotesPane.CanCut);
            SetPopupEnabled("PopupNotesEditorCopy", Chart.NotesPane.CanCopy);
            SetPopupEnabled("PopupNotesEditorPaste", Chart.NotesPane.CanPaste);
            SetPopupEnabled("PopupNotesEditorDelete", Chart.NotesPane.CanDelete);
            ShowPopup("PopupNotesEditor");
        }

        /// <summary>
        /// Moves cycle levels by direction, applying to levels above and/or below the clicked cycle
        /// as well as the clicked level itself, with level 1 as the floor. The user is warned when
        /// levels will merge. Example: promoting at-and-below level 2 raises level 2 to 3 and level
        /// 1 to 2, so level 2 joins an existing level 3.
        /// </summary>
        private void PromoteCycles(bool above, bool below, int direction)
        {
            if (_rightClickWidget is CycleAnalysisWidget) {
                CycleAnalysisWidget cycle = (CycleAnalysisWidget) _rightClickWidget;
                int level = cycle.Level;
                // Moving the clicked level toward levels that stay where they are can land it on
                // one of them. The warning appears only if a cycle already has the target level,
                // and No cancels.
                if (!(above && below)
                    && (direction == 1 && below
                        || direction == -1 && above)) {
                    var found = false;
                    foreach (Widget w in cycle.Pane.Widgets) {
                        if (w is CycleAnalysisWidget && ((CycleAnalysisWidget)w).Level == level + direction) {
                            found = true;
                        }
                    }
                    var msg = "Warning: This will cause cycles of level " + cycle.Level +
                        " to be merged with cycles of level " +
                        (cycle.Level + direction) +
                        ".\r\n" +
                        "\r\n" +
                        "Would you like to proceed anyway?";
                    if (found && (MessageBox.Show(msg, Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)) {
                        _rightClickWidget = null;
                        return;
                    }
                }
                else if (below && direction == -1) {
                    var found1 = false;
                    var found2 = false;
                    foreach (Widget w in cycle.Pane.Widgets) {
                        if (w is CycleAnalysisWidget) {
                            if (((CycleAnalysisWidget)w).Level == 1) {
                                found1 = true;
                            }
                            if (((CycleAnalysisWidget)w).Level == 2) {
                                found2 = true;
                            }
                        }
                    }

                    {
                        string msg;
                        if (found2) {
                            msg = "Warning: Cycles of level 2 and 1 will be merged together, because cycles can not be demoted below level 1.\r\n" +
                                  "\r\n" +
                                  "Would you like to proceed anyway?";
                        }
                        else {
                            msg = "Warning: Cycles of level 1 can not be demoted.\r\n" +
                                  "\r\n" +
                                  "Would you like to proceed with other levels?";
                        }
                        if (found1 && (MessageBox.Show(msg, Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)) {
                            _rightClickWidget = null;
                            return;
                        }
                    }
                }

                foreach (Widget w in cycle.Pane.Widgets) {
                    if (w is CycleAnalysisWidget) {
                        CycleAnalysisWidget item = (CycleAnalysisWidget) w;
                        // Other levels change LevelRaw while the clicked level changes Level. Both
                        // are clamped at 1 by Math.Max; for example, demoting level 1 leaves it at
                        // 1.
                        if ((item.Level < level && below) || (item.Level > level && above) || (below && above)) {
                            item.LevelRaw = Math.Max(1, item.Level + direction);
                        }
                        else if (item.Level == level) {
                            item.Level = Math.Max(1, item.Level + direction);
                        }
                    }
                }
                _rightClickWidget.Pane.InvalidateAll();
                _rightClickWidget = null;
            }
        }

        /// <summary>
        /// Each selected widget is moved to the end of its pane's list, which is painted last,
        /// through an order command run by the chart.
        /// </summary>
        public void BringWidgetToFront()
        {
            if (SelectedWidgets.Count == 0) {
                return;
            }
            foreach (Widget w in SelectedWidgets) {
                WidgetOrderCommand c = new WidgetOrderCommand();
                c.Pane = w.Pane;
                c.MoveFrom = w.Pane.Widgets.IndexOf(w);
                c.MoveTo = w.Pane.Widgets.Count - 1;
                c.Name = "Bring " + w.Name + " to Front";
                Chart.Run(c);
            }
            _rightClickWidget = null;
        }

        /// <summary>
        /// Moves each selected widget to index 0 of its pane's list, which is painted first and so
        /// appears behind the others.
        /// </summary>
        public void SendWidgetToBack()
        {
            if (SelectedWidgets.Count == 0) {
                return;
            }
            foreach (Widget w in SelectedWidgets) {
                WidgetOrderCommand c = new WidgetOrderCommand();
                c.Pane = w.Pane;
                c.MoveFrom = w.Pane.Widgets.IndexOf(w);
                c.MoveTo = 0;
                c.Name = "Send " + w.Name + " to Back";
                Chart.Run(c);
            }
            _rightClickWidget = null;
        }

        /// <summary>
        /// Moves each selected widget one step later in painting order. Widgets already last are
        /// skipped.
        /// </summary>
        public void BringWidgetForward()
        {
            if (SelectedWidgets.Count == 0) {
                return;
            }
            foreach (Widget w in SelectedWidgets) {
                var i = w.Pane.Widgets.IndexOf(w);
                if (i < w.Pane.Widgets.Count - 1) {
                    WidgetOrderCommand c = new WidgetOrderCommand();
                    c.Pane = w.Pane;
                    c.MoveFrom = i;
                    c.MoveTo = i + 1;
                    c.Name = "Bring " + w.Name + " Forward";
                    Chart.Run(c);
                }
            }
            _rightClickWidget = null;
        }

        /// <summary>
        /// Moves each selected widget one step earlier in painting order. Widgets already first are
        /// skipped.
        /// </summary>
        public void SendWidgetBackward()
        {
            if (SelectedWidgets.Count == 0) {
                return;
            }
            foreach (Widget w in SelectedWidgets) {
                var i = w.Pane.Widgets.IndexOf(w);
                if (i > 0) {
                    WidgetOrderCommand c = new WidgetOrderCommand();
                    c.Pane = w.Pane;
                    c.MoveFrom = i;
                    c.MoveTo = i - 1;
                    c.Name = "Send " + w.Name + " Backward";
                    Chart.Run(c);
                }
            }
            _rightClickWidget = null;
        }


        /// <summary>
        /// True if any chart pane holds a widget of the given type or a subtype.
        /// </summary>
        public bool AnyWidgetsFound(Type type)
        {
            foreach (ChartPane pane in Chart.ChartPanes) {
                foreach (Widget w in pane.Widgets) {
                    if (type.IsInstanceOfType(w)) {
                        return true;
                    }
                }
            }

            return false;
        }

        public void PromptMovePane()
        {
            using (var dialog = new ChangePaneOrderDialog(this))
            {
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// The new pane gets the height the pane collection suggests and is inserted where the
        /// collection prefers.
        /// </summary>
        public void AddNewPane()
        {
            var pane = new ChartPane(Chart);
            pane.Height = Chart.Panes.SuggestHeight();
            Chart.Panes.AddAtPreferred(pane);
        }

        public void ToggleNotesPane()
        {
            Chart.ToggleNotesPane();            
        }

        public void DeletePane()
        {
            DeletePane(SelectedPane);
        }

        /// <summary>
        /// Closes a chart pane's indicator report and removes the pane if it is removable. The
        /// chart's command list is cleared for any non-null pane, even one that was not removed.
        /// </summary>
        public void DeletePane(Pane pane)
        {
            if (pane != null) {
                if (pane.Removable) {
                    if (pane is ChartPane && ((ChartPane)pane)._indicatorReport != null)
                    {
                        ((ChartPane)pane)._indicatorReport.Close();
                    }
                    Chart.Panes.Remove(pane);
                }
                Chart.CommandList.Clear();
            }
        }

        public void ManageDialogs(bool showDialog)
        {
            if (ShowDialog != null) {
                ShowDialog(this, new ShowDialogEventArgs(showDialog));
            }
        }

        /// <summary>
        /// Only a maximised pane can be hit while one exists. Otherwise the first shownable pane
        /// whose rows contain the point wins. When splitters are hidden, the top 2 rows of each
        /// pane are left out so they act as the splitter gap. Positions are refreshed first so the
        /// test matches the current layout.
        /// </summary>
        private Pane DeterminePane(Point testPoint)
        {
            Pane p;
            if (Chart.Panes.MaximisedPane != null) {
                p = Chart.Panes.MaximisedPane;
                if (testPoint.Y >= p.Top && testPoint.Y < p.Bottom) {
                    return p;
                }
                else {
                    return null;
                }
            }

            var ss = (Chart.SplitterVisible) ? 0 : 2;

            Chart.Panes.SetYPositions();
            foreach (Pane p1 in Chart.Panes) {
                if (p1.Shownable && testPoint.Y >= p1.Top + ss && testPoint.Y < p1.Bottom) {
                    return p1;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the upper pane whose bottom edge and the next pane's top edge, plus
        /// 2 rows when splitters are hidden, enclose the point; -1 if none. Example: an upper pane
        /// ending at 200 and a lower pane starting at 204 with visible splitters give a hit for y =
        /// 200 to 203.
        /// </summary>
        private int DetermineSplitter(Point testPoint)
        {
            int ss = (Chart.SplitterVisible) ? 0 : 2;

            Chart.Panes.SetYPositions();
            var list = Chart.Panes.ShownablePanes;
            for (var i = 1; i < list.Count; i++) {
                var upper = list[i - 1];
                var lower = list[i];
                if (testPoint.Y >= upper.Bottom && testPoint.Y < lower.Top + ss) {
                    return i - 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Remembers the cursor for the active widget tool and shows it at once.
        /// </summary>
        public void SetWidgetCursor(Cursor c)
        {
            ChartCursors.Widget = c;
            Cursor = c;
        }

        public bool TimePaneVisible
        {
            get { return (Chart.TimePane != null); }
        }

        public bool VolumePaneVisible
        {
            get { return (Chart.VolumePane != null); }
        }

        public bool NotesPaneVisible
        {
            get { return (Chart.NotesPane != null); }
        }

        internal void VolumnPaneVisibleChanged()
        {
            if(VolumnPaneVisibleChangedEventHandler != null)
            {
                VolumnPaneVisibleChangedEventHandler(this, EventArgs.Empty);
            }          
        }

        /// <summary>
        /// Sets the visible range of the selected pane's time axis to span all data, padded by the
        /// axis's left and right padding in bars. Without any data sets it does nothing. Unlike
        /// FitChartToDefaultView, empty ranges and sentinel dates are not skipped.
        /// </summary>
        public void BestFitTime()
        {
            DateTime minTime = DateTime.MaxValue;
            DateTime maxTime = DateTime.MinValue;
            foreach (DataSet ds in Chart.DataSets)
            {
                if (ds.StartTime < minTime)
                {
                    minTime = ds.StartTime;
                }
                if (ds.EndTime > maxTime)
                {
                    maxTime = ds.EndTime;
                }
            }

            if (minTime == DateTime.MaxValue || maxTime == DateTime.MinValue)
            {
                return;
            }

            var timeAxis = SelectedPane != null ? SelectedPane.TimeAxis : Chart.TimeAxis;
            var start = timeAxis.AddTicks(minTime, -timeAxis.LeftPadding, TimeDelta.Bars);
            var end = timeAxis.AddTicks(maxTime, timeAxis.RightPadding, TimeDelta.Bars);
            timeAxis.SetRange(start, end);
        }

        /// <summary>
        /// Arms a drawing tool. Setting DragMode through the property first drops any previous
        /// tool. The mode is then written directly, because the property would discard the new
        /// widget again. Swing-line widgets switch to continuous drawing.
        /// </summary>
        public void DropNewWidget(Widget newWidget)
        {
            DragMode = DragMode.TranslateScale;
            _newWidget = newWidget;
            _prePlaceIndex = 0;
            _prePlacePoints = new VirtualPoint[_newWidget.PrePlaceRequired];
            _dragMode = DragMode.DropNewWidget;
            if (newWidget is IPropertySwingLine)
            {
                _addingSwingLineWidget = true;
                _beginDrawSwingLine = false;
            }
        }

        /// <summary>
        /// Clears every reference into a pane that was deleted: selected widgets, the handle owner,
        /// the pending tool, the right-click target and the volume pane. A copy of the selection is
        /// iterated so widgets can be removed from the real set. A deleted selected pane is
        /// replaced by the price pane.
        /// </summary>
        internal void PaneDeleted(Pane pane)
        {

            foreach (Widget w in new Set(SelectedWidgets)) {
                if (w.Pane == pane) {
                    SelectedWidgets.Remove(w);
                }
            }
            OnSelectionChanged(EventArgs.Empty);

            if (_handleOwner != null) {
                if (_handleOwner.Pane == pane) {
                    _handleOwner = null;
                    _handleIndex = 0;
                }
            }

            if (_newWidget != null) {
                if (_newWidget.Pane == pane) {
                    _newWidget = null;
                    _prePlaceIndex = 0;
                    _prePlacePoints = null;

                    if (DragMode == DragMode.DropNewWidget) {
                        DragMode = DragMode.TranslateScale;
                    }
                }
            }            
            if (_rightClickWidget != null)
            {
                if (_rightClickWidget.Pane == pane)
                {
                    _rightClickWidget = null;
                }
            }

            if (Chart.VolumePane == pane) {
                Chart.VolumePane = null;
            }

            if (SelectedPane == pane) {
                SelectedPane = Chart.PricePane;
            }

            InvalidateAll();
        }

        /// <summary>
        /// Drops selected widgets that are no longer in any chart pane and announces the change
        /// only if something was dropped.
        /// </summary>
        public void InvalidateSelection()
        {

            IList delete = new ArrayList();
            foreach (Widget w in SelectedWidgets) {
                var exists = false;
                foreach (ChartPane pane in Chart.ChartPanes) {
                    if (pane.Widgets.Contains(w)) {
                        exists = true;
                        break;
                    }
                }

                if (!exists) {
                    delete.Add(w);
                }
            }

            if (delete.Count != 0) {
                foreach (Widget w in delete) {
                    SelectedWidgets.Remove(w);
                }
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        public void ClearSelection()
        {
            if (SelectedWidgets.Count > 0) {
                SelectedWidgets.Clear();
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Delete applies to the notes editor when it has focus, and to the chart selection
        /// otherwise.
        /// </summary>
        public void GlobalDeleteSelection()
        {
            if(NotesPaneVisible && Chart.NotesPane.HasFocus())
            {
                Chart.NotesPane.DeleteSelection();
            }
            else
            {
                DeleteSelection();
            }
        }

        public void DeleteSelection()
        {
            ArrayList list = new ArrayList();
            do {
                list.Clear();
                foreach (Widget w in SelectedWidgets) {
                    if (w.MayHaveAttached) {
                        foreach (Widget w2 in w.Pane.Widgets) {
                            Widget test = null;
                            if (w2 is DataAwareWidget) {
                                test = w2.ScaleParent;
                            }

                            if (w2 is TipViewerWidget) {
                                test = ((TipViewerWidget) w2).ParentWidget;
                            }

                            if (test == w && !list.Contains(w2) && !SelectedWidgets.Contains(w2)) {
                                list.Add(w2);
                            }
                        }
                    }
                }

                SelectedWidgets.AddRange(list);
            } while (list.Count > 0);

            if (SelectedWidgets.Count == 1 && SelectedWidgets.Contains(Chart.PrimaryPricePlot) && !Chart.PrimaryPricePlot.HasActiveOverlay) {
                if (MessageBox.Show("The primary price plot can not be deleted.\r\n" +
                                    "\r\n" +
                                    "Would you like to hide it instead?\r\n" +
                                    "(To unhide it select Show Hidden Items in the View menu)", Preferences.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) {
                    Chart.PrimaryPricePlot.Visible = false;
                    SelectedWidgets.Clear();
                    OnSelectionChanged(EventArgs.Empty);
                }
            }
            else if (SelectedWidgets.Count == 1 && Chart.TrainingMode && SelectedWidgets.Contains(Chart.TrainingWidget)) {
                Chart.TrainingDate = DateTime.MaxValue;
                SelectedWidgets.Clear();
                OnSelectionChanged(EventArgs.Empty);
            }
            else {
                // If a deleted widget provided the non-linear time spacing, the primary price plot
                // takes over that role.
                if (SelectedWidgets.Contains(Chart.TimeAxis.NonLinearProvider)) {
                    Chart.TimeAxis.NonLinearProvider = Chart.PrimaryPricePlot;
                }

                ArrayList list2 = new ArrayList();
                ArrayList virtualPointsList = new ArrayList();
                undoComponents currentUndoList = new undoComponents();
                foreach (Widget w in SelectedWidgets)
                {
                    list2.Add(w);
                    // Alert lines are reported to DeleteAlertLineEventHandler. They are removed
                    // here directly only when just placed.
                    if (w is AlertLineWidget || w is AlertSlopeLineWidget)
                    {
                        if (DeleteAlertLineEventHandler != null)
                        {
                            DeleteAlertLineEventHandler(w, EventArgs.Empty);
                        }
                        if (_justAddedWidget)
                        {
                            if(w.Pane.Widgets.Contains(w))
                            {
                                w.Pane.Widgets.Remove(w);
                            }                            
                        }
                        
                    }
                    else
                    {
                        if (w.Removable)
                        {
                            // The widget's points are saved before it leaves the pane, and it is
                            // removed together with its indicator report. In percent mode,
                            // deleting a vertical line clears the percent start date.
                            int sIndex = 0;
                            VirtualPoint[] temp = new VirtualPoint[w.VirtualPoints.Length];
                            foreach (VirtualPoint vp in w.VirtualPoints)
                            {
                                temp[sIndex] = new VirtualPoint(vp.X, vp.Y, vp.Name);
                                sIndex++;
                            }
                            virtualPointsList.Add(temp);
                            w.Pane.Widgets.Remove(w);
                            w.Pane.removeIndicatorReportByWidget(w, true);
                            if (this._chart.isPercentMode)
                            {
                                if (w is VertLineWidget)
                                {
                                    this._chart.PercentStartDate = DateTime.MinValue;
                                }
                            }
                        }

                        // Deleting the indicator that colours the primary price bars switches them
                        // back to simple colouring in a colour that contrasts with the price pane.
                        if (w is IndicatorPlot && Chart.PrimaryPricePlot.Style is ColoredStyle)
                        {
                            var coloredStyle = (ColoredStyle)Chart.PrimaryPricePlot.Style;
                            if (coloredStyle.ColorInfo.CustomColoring != null
                                && coloredStyle.ColorInfo.CustomColoring.Plot == w)
                            {
                                coloredStyle.ColorInfo.CustomColoring = null;
                                if (coloredStyle.ColorInfo.Method == IntervalColorMethod.CustomColoring)
                                {
                                    coloredStyle.ColorInfo.Method = IntervalColorMethod.Simple;
                                    coloredStyle.ColorInfo.Simple = DrawInfo.ContrastColorRaw(Chart.PricePane.BackColor);
                                }
                            }
                        }
                    }
                }
                if (list2.Count > 0)
                {
                    currentUndoList.op = "delete";
                    currentUndoList.widgets = list2;
                    currentUndoList.virtualPoints = virtualPointsList;
                    pushUndoList(currentUndoList);
                }
                // A primary price plot that carries an active overlay is deleted by promoting the
                // overlay. The overlay becomes a permanent plot and also takes over the non-linear
                // time spacing if the price plot provided it.
                if (SelectedWidgets.Contains(Chart.PrimaryPricePlot) && Chart.PrimaryPricePlot.HasActiveOverlay) {
                    var pricePlot = Chart.PrimaryPricePlot;
                    var overlay = pricePlot.OverlayPlot;
                    overlay.IsOverlay = false;
                    overlay.Removable = false;
                    pricePlot.Removable = true;
                    pricePlot.Pane.Widgets.Remove(pricePlot);
                    if (Chart.TimeAxis.NonLinearProvider == pricePlot) {
                        Chart.TimeAxis.NonLinearProvider = overlay;
                        Chart.TimeAxis.InvalidateTime2Lin();
                    }
                }

                ClearSelection();
            }
            checkIfPercentModeShouldBeDisable();
        }

        /// <summary>
        /// check if chart percentage mode needs to be disable
        /// </summary>
        public void checkIfPercentModeShouldBeDisable()
        {
            // Counts styled plots in the price pane, stopping at two. If exactly one is left, the
            // host is asked through DisablePercentMode to leave percent mode. No styled plots
            // changes nothing.
            if (this.Chart.isPercentMode)
            {
                int styleCount = 0;
                foreach (Widget w in this.Chart.PricePane.Widgets)
                {
                    if (w is StyledPlot)
                    {
                        styleCount++;
                    }

                    if (styleCount > 1)
                    {
                        break;
                    }
                }

                if (styleCount == 1)
                {
                    DisablePercentMode(null, null);
                }
            }
        }
        

        /// <summary>
        /// Select-all applies to the notes editor when it has focus, and to every chart pane widget
        /// otherwise.
        /// </summary>
        public void GlobalSelectAll()
        {
            if(NotesPaneVisible && Chart.NotesPane.HasFocus()) {
                Chart.NotesPane.SelectAll();
            }
            else {
                ChartSelectAll();
            }
        }

        private void ChartSelectAll()
        {
            SelectedWidgets.Clear();
            foreach (ChartPane pane in Chart.ChartPanes) {
                SelectedWidgets.AddRange(pane.Widgets);
            }
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// False for an empty selection or when any selected widget is not removable.
        /// </summary>
        public bool CanDeleteSelection()
        {
            if (SelectedWidgets.Count == 0) {
                return false;
            }

            foreach(Widget w in SelectedWidgets) {
                if (!w.Removable) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mixed when plots and other widgets are both selected, Plot or OtherWidget when only one
        /// kind is, None when empty.
        /// </summary>
        public SelectionType GetSelectionType()
        {
            if (SelectedWidgets.Count == 0) {
                return SelectionType.None;
            }

            var plotCount = 0;
            var widgetCount = 0;
            foreach (Widget w in SelectedWidgets) {
                if (w is Plot) {
                    plotCount++;
                }
                else {
                    widgetCount++;
                }
            }

            if (plotCount > 0 && widgetCount > 0) {
                return SelectionType.Mixed;
            }
            if (plotCount > 0) {
                return SelectionType.Plot;
            }
            if (widgetCount > 0) {
                return SelectionType.OtherWidget;
            }
            return SelectionType.None;
        }

        /// <summary>
        /// In percent mode only styled plots can be added. The check that follows removes any
        /// selected widget no longer on the chart.
        /// </summary>
        public void AddSelectionWidget(Widget w)
        {
            if (this.Chart.isPercentMode)
            {
                if (w is StyledPlot)
                {
                    SelectedWidgets.Add(w);
                    InvalidateSelection();
                }
            }
            else
            {
                SelectedWidgets.Add(w);
                InvalidateSelection();
            }
            
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Pastes the clipboard widget as a tool placed in one step. Its pane is cleared so it can
        /// land in whichever pane is selected. It goes at the pointer when the pointer is over the
        /// chart, otherwise at the centre of the selected chart pane. The pending tool is dropped
        /// after the paste. Errors are shown in a message box.
        /// </summary>
        public void FormPaste()
        {
            try
            {
                if (Clipboard.ContainsData("widget"))
                {
                    DropNewWidget((Widget)Clipboard.GetData("widget"));
                    _newWidget.Pane = null;
                    Point p;
                    if (_mouseOverChart)
                    {
                        p = PointToClient(MousePosition); 
                    }
                    else
                    {
                       p = new Point(SelectedChartPane.Width / 2, SelectedChartPane.DrawArea.Y + (SelectedChartPane.Height) / 2);
                    }
                    _dragMode = DragMode.DropNewWidget;
                    pasteWidget(p);
                    _newWidget = null;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// One undo entry. op is "move", "delete", "add" or "properties". widgets and virtualPoints
        /// are parallel lists, with one saved point array per widget. widget holds the clone taken
        /// before a properties dialog.
        /// </summary>
        struct undoComponents {
            public ArrayList widgets;
            public Widget widget;
            public ArrayList virtualPoints;
            public string op;
        }

        /// <summary>
        /// Same field order as the Win32 RECT structure, so it can be marshalled as part of
        /// FORMATRANGE.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public void SetRect(Rectangle rc)
            {
                left = rc.Left;
                top = rc.Top;
                right = rc.Right;
                bottom = rc.Bottom;
            }
        }

        /// <summary>
        /// Laid out like the rich edit FORMATRANGE structure: the rendering and target device
        /// contexts, the area to draw and the page area in twips, and the character range to
        /// format.
        /// </summary>
        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public int cpMin;
            public int cpMax;
        }

        /// <summary>
        /// Pops and reverses the newest undo entry. Moves restore saved points through PlaceOnPane
        /// with property dialogs suppressed. Deletes add widgets back. Adds remove them. Property
        /// edits swap the widget for its earlier clone. Each branch catches its own exceptions and
        /// ends with a full repaint.
        /// </summary>
        public void FormUndo()
        {
            if (undoList.Count > 0)
            {
                undoComponents currentUndoList = popUndoList();
                int i = 0;
                switch (currentUndoList.op)
                {
                    case "move":
                        i = 0;
                        int k = 0;
                        foreach (Widget w in currentUndoList.widgets)
                        {

                            // A failing widget is counted and skipped. Its points are not
                            // consumed, so later widgets in the entry use the next saved array.
                            try
                            {
                                if(w is TextWidget)
                                {
                                    ((TextWidget)w).ShowProps = false;
                                }
                                if (w is AlertLineWidget || w is AlertSlopeLineWidget)
                                {
                                    ((AlertLineWidget)w).ShowProps = false;
                                    ((AlertLineWidget)w).BeforeAlertLinePlacing += AlertLine_BeforePlacing;
                                }

                                w.PlaceOnPane((VirtualPoint[])currentUndoList.virtualPoints[i]);
                                i++;
                            }
                            catch (Exception e)
                            {
                                e.ToString();
                                k++;
                            }
                        }
                        // If the only widget in the entry could not be restored, the next older
                        // entry is undone as well.
                        if (k > 0 && currentUndoList.widgets.Count == 1)
                        {
                            FormUndo();
                        }
                        InvalidateAll();
                        break;
                    case "delete":
                        try
                        {
                            foreach (Widget w in currentUndoList.widgets)
                            {
                                if(w is AlertLineWidget || w is AlertSlopeLineWidget)
                                {
                                    ((AlertLineWidget)w).BeforeAlertLinePlacing += AlertLine_BeforePlacing;
                                }
                                // Re-adds each deleted widget to the pane it came from. Alert
                                // lines are also announced and placed again at their own points;
                                // if that placement is cancelled they are removed and reported as
                                // deleted.
                                w.Pane.Widgets.Add(w);
                                if(w is AlertLineWidget || w is AlertSlopeLineWidget)
                                {
                                    this.Chart.Invalidate();
                                    AlertLinePlaced(this, new WidgetPlacedEventArgs(w));
                                    ((AlertLineWidget)w).ShowProps = false;
                                    _handleIndex = w.PlaceOnPane(w.VirtualPoints);
                                    if(_handleIndex == Placement.CancelPlacement)
                                    {
                                        w.Pane.Widgets.Remove(w);
                                        if (DeleteAlertLineEventHandler != null)
                                        {
                                            DeleteAlertLineEventHandler(w, EventArgs.Empty);
                                        }
                                        SelectedWidgets.Clear();
                                        _draggingMouse = false;
                                        _handleOwner = null;
                                    }

                                }
                            }
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                        InvalidateAll();
                        break;
                    case "add":
                        try
                        {
                            foreach (Widget w in currentUndoList.widgets)
                            {
                                // Undoing an added alert line only notifies
                                // DeleteAlertLineEventHandler. Other widgets are removed from
                                // their pane here.
                                if(w is AlertLineWidget || w is AlertSlopeLineWidget)
                                {
                                    if (DeleteAlertLineEventHandler != null)
                                    {
                                        DeleteAlertLineEventHandler(w, EventArgs.Empty);
                                    }
                                    
                                }
                                else
                                {
                                    w.Pane.Widgets.Remove(w);
                                }                                
                            }
                            SelectedWidgets.Clear();
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                        InvalidateAll();
                        break;
                    case "properties":
                        try
                        {
                            // Entries without a clone, such as indicator property edits, restore
                            // nothing.
                            if (currentUndoList.widget != null)
                            {
                                foreach (Widget w in currentUndoList.widgets)
                                {
                                    w.Pane.Widgets.Remove(w);
                                }
                                SelectedWidgets.Clear();
                                currentUndoList.widget.Pane.Widgets.Add(currentUndoList.widget);
                            }
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                        InvalidateAll();
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Keeps at most 50 entries: the 51st push drops the oldest, at index 0.
        /// </summary>
        private void pushUndoList(undoComponents com)
        {
            undoList.Add(com);
            if (undoList.Count > 50)
            {
                removeLastUndoList();
            }
        }

        /// <summary>
        /// An empty stack gives a default entry whose op is null, which FormUndo's switch ignores.
        /// </summary>
        private undoComponents popUndoList()
        {
            if (undoList.Count > 0)
            {

                undoComponents temp = undoList[undoList.Count-1];
                undoList.RemoveAt(undoList.Count-1);
                return temp;
            }
            return new undoComponents();
        }

        private void removeLastUndoList()
        {
            if (undoList.Count > 0)
            {
                undoList.RemoveAt(0);
                return;
            }
        }

        /// <summary>
        /// Copies a single selected widget to the clipboard under the "widget" format, except plots
        /// and widgets whose name contains "Gann Angle Trendline" or "Alert Line". A single
        /// selected plot copies nothing. Any other selection copies notes text when the notes
        /// editor has focus, or the chart image otherwise.
        /// </summary>
        public void GlobalCopy()
        {
            try
            {
                if (SelectedWidgets.Count == 1)
                {
                    if (GetSelectionType() != SelectionType.Plot && ((Widget)SelectedWidgets.GetAny()).Name.IndexOf("Gann Angle Trendline") == -1 && ((Widget)SelectedWidgets.GetAny()).Name.IndexOf("Alert Line") == -1)
                    {
                        // Swallows the character from the Ctrl+C press so it does not start symbol
                        // typing.
                        _controlPressed = true;
                        Clipboard.SetData("widget", SelectedWidgets.GetAny());
                    }
                }
                else
                {
                    if(NotesPaneVisible && Chart.NotesPane.HasFocus()) {
                        Chart.NotesPane.Copy();
                    }
                    else {
                        CopyImage();
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Paste version of OnMouseLeftDown. It places the pending widget in one step and records
        /// no undo snapshots. A data-aware widget without a plot escapes without a warning. Errors
        /// are shown instead of thrown.
        /// </summary>
        private void pasteWidget(Point mouse)
        {
            try
            {
                ChartPane spane = null;
                _draggingMouse = false;
                _dragHasMoved = false;
                _dragStart = mouse;
                _dragPane = SelectedPane;
                if (_addingSwingLineWidget && !_beginDrawSwingLine)
                {
                    _lastHandlePoint = mouse;
                    _beginDrawSwingLine = true;
                    _drawingHasMoved = false;
                }
                if (DeterminePane(mouse) == null && Chart.Panes.MaximisedPane == null)
                {
                    var test = DetermineSplitter(mouse);
                    if (test > -1 && Chart.Panes.CanMoveSplitter(test))
                    {
                        _dragSplitter = test;
                        ChartCursors.BeforeSplitter = Cursor;
                        _preSplitDragMode = DragMode;
                        DragMode = DragMode.DragSplitter;
                        Chart.Panes.SetResizeAnchor();
                        return;
                    }
                }
                switch (_dragMode)
                {
                    case DragMode.DropNewWidget:
                        if (SelectedPane is ChartPane)
                        {
                            spane = (ChartPane)SelectedPane;
                            if (_newWidget == null)
                            {
                                _dragMode = DragMode.TranslateScale;
                            }
                            else if (_newWidget.Pane == null || _newWidget.Pane == spane)
                            {
                                if (_prePlaceIndex == 0)
                                {
                                    _hideFirstPreplace = _newWidget.PrePlaceRequired == 2;
                                    _newWidget.Pane = spane;
                                    _newWidget.ValueAxis = spane.ValueAxes.DefaultAxis;
                                    Plot plot = null;
                                    if (spane == Chart.PricePane)
                                    {
                                        foreach (Plot p in spane.Widgets.Plots)
                                        {
                                            if (p is PricePlot)
                                            {
                                                plot = p;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        plot = spane.ClosestPlot(mouse);
                                        if (plot != null && plot.ValueAxis != spane.ValueAxes.DefaultAxis)
                                        {
                                            plot = null;
                                            foreach (Plot p in spane.Widgets.Plots)
                                            {
                                                if (p.ValueAxis == spane.ValueAxes.DefaultAxis)
                                                {
                                                    plot = p;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (!(plot is PricePlot) && plot != null)
                                    {
                                        foreach (Plot p in plot.Pane.Widgets.Plots)
                                        {
                                            if (p.ValueAxis == plot.ValueAxis && p is PricePlot)
                                            {
                                                plot = p;
                                                break;
                                            }
                                        }
                                    }
                                    _newWidget.ScaleParent = plot;

                                    if (_newWidget is DataAwareWidget)
                                    {
                                        if (plot == null)
                                        {
                                            OnEscapePressed(EventArgs.Empty);
                                            break;
                                        }

                                        if (plot is IndicatorPlot)
                                        {
                                            plot = ((IndicatorPlot)plot).ClosestPlot(mouse);
                                            _newWidget.ScaleParent = plot;
                                        }
                                    }
                                }

                                SelectedWidgets.Clear();
                                AddWidgetNoPrePlacePoint(mouse);
                                OnSelectionChanged(EventArgs.Empty);
                            }
                        }
                        break;
                    case DragMode.TranslateScale:
                        if (SelectedPane is ChartPane && !_hitTestSuspendedUntilRepaint)
                        {
                            spane = (ChartPane)SelectedPane;
                            var point = mouse;
                            _handleIndex = -1;
                            _handleOwner = null;
                            foreach (Widget w in SelectedWidgets)
                            {                                               
                                _handleIndex = w.HandleHitTest(point);
                                if (_handleIndex > -1)
                                {
                                    _handleOwner = w;
                                    _dragMode = DragMode.DragHandle;
                                    w.SetAnchor();
                                    break;
                                }
                            }
                            if (_dragMode != DragMode.DragHandle)
                            {
                                var ctrl = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
                                
                                var preSelectedWidgetClone = new Set(SelectedWidgets);
                                var l = spane.ClosestWidgets(point, preSelectedWidgetClone);
                                if (l.Count == 0 && !ctrl)
                                {
                                    ClearSelection();
                                }
                                else
                                {
                                    foreach (Widget w in l)
                                    {
                                        w.Selected(point);
                                        if (SelectedWidgets.Contains(w))
                                        {
                                            if (!ctrl)
                                            {
                                                break;
                                            }

                                            SelectedWidgets.Remove(w);
                                            break;
                                        }

                                        if (!ctrl)
                                        {
                                            ClearSelection();
                                        }
                                        SelectedWidgets.Add(w);
                                        break;
                                    }
                                }

                                foreach (Widget w in SelectedWidgets)
                                {
                                    w.SetAnchor();
                                }

                                if (SelectedWidgets.Count > 0)
                                {
                                    InvalidateAll();
                                    _dragMode = DragMode.DragSelection;
                                }
                            }
                        }
                        if (_dragMode == DragMode.TranslateScale)
                        {
                            if (_dragPane != null)
                            {
                                _dragPane.StartDrag(mouse);
                            }
                        }
                        OnSelectionChanged(EventArgs.Empty);
                        break;
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        private void CopyImage()
        {
            try
            {
                IDataObject data = new DataObject();
                Bitmap bmp = GetBitmap(true);
                data.SetData(DataFormats.Bitmap, true, bmp);
                Clipboard.SetDataObject(data, true);
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    "There was a problem copying this chart to the clipboard.\r\n" +
                    "Please try again.\r\n\r\n" +
                    "Error:\r\n" +
                    e.Message,
                    Preferences.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// True while a swing-line tool is armed.
        /// </summary>
        private bool _addingSwingLineWidget;
        /// <summary>
        /// Becomes true at the first left click with a swing-line tool. From then on, mouse moves
        /// add segments through OnMouseMoveDrawing.
        /// </summary>
        private bool _beginDrawSwingLine;
        /// <summary>
        /// Whether the pointer has moved past the drag size since the last swing-line handle was
        /// added.
        /// </summary>
        private bool _drawingHasMoved;

        /// <summary>
        /// First selected widget that is a swing line, or null.
        /// </summary>
        private IPropertySwingLine GetWaveDrawingWidget()
        {
            foreach (Widget w in SelectedWidgets)
            {
                if (w is IPropertySwingLine)
                {
                    return (IPropertySwingLine)w;
                }
            }
            return null;
        }

        /// <summary>
        /// Ends swing-line drawing and leaves the control in DropNewWidget so the tool stays armed.
        /// </summary>
        public void ClearContinueDrawing()
        {
            ClearContinueDrawing(DragMode.DropNewWidget);            
        }

        /// <summary>
        /// Runs only while a swing line is being drawn and WidgetPlaced has a subscriber. It resets
        /// the drawing state, sets the given mode, marks the selected swing line complete and
        /// raises WidgetPlaced with the pending tool.
        /// </summary>
        public void ClearContinueDrawing(DragMode dragmode)
        {
            if (_addingSwingLineWidget)
            {
                if (WidgetPlaced != null)
                {
                    _beginDrawSwingLine = false;
                    _drawingHasMoved = false;
                    _lastHandlePoint = Point.Empty;
                    _dragMode = dragmode;
                    IPropertySwingLine wd = GetWaveDrawingWidget();
                    if(wd!=null)
                    {
                        wd.DrawingCompleted = true;
                    }
                    WidgetPlaced(this, new WidgetPlacedEventArgs(_newWidget));
                }                
            }
        }

        /// <summary>
        /// Each time the pointer moves more than the drag size from the last handle point, a
        /// segment is added: the point that completes initial placement, or a new handle on the
        /// drawn line. The new point then becomes the reference. While in DragHandle, the current
        /// handle follows the pointer relative to that reference.
        /// </summary>
        private void OnMouseMoveDrawing(MouseEventArgs e)
        {
            if (!_addingSwingLineWidget)
            {
                return;
            }
            var mouse = new Point(e.X, e.Y);
            Pane pane = DeterminePane(mouse);

                IPropertySwingLine wd = GetWaveDrawingWidget();
                if (wd == null)
                {
                    if (_newWidget != null && _newWidget is IPropertySwingLine)
                    {
                        wd = (IPropertySwingLine)_newWidget;
                    }
                    else
                    {
                        return;
                    }
                }
                var currentPoint = mouse;
                var drag = SystemInformation.DragSize;

                if (!_drawingHasMoved)
                {
                    if ((Math.Abs(currentPoint.X - _lastHandlePoint.X) > drag.Width) ||
                        (Math.Abs(currentPoint.Y - _lastHandlePoint.Y) > drag.Height))
                    {
                        _drawingHasMoved = true;
                        if (wd != null)
                        {
                            if (_newWidget.PrePlaceRequired == _prePlaceIndex + 1 && _prePlaceIndex > 0)
                            {
                                AddWidgetPrePlacePoint(mouse);
                            }
                            else
                            {
                                AddSwingLineWidgetPoint(mouse);
                            }
                            _lastHandlePoint = mouse;
                        }
                    }
                }

                if (_drawingHasMoved && _dragMode == DragMode.DragHandle)
                {
                    if (_handleOwner != null)
                    {
                        _handleOwner.MoveHandleFromAnchor(_handleIndex, e.X - _lastHandlePoint.X, e.Y - _lastHandlePoint.Y);
                    }
                    ProcessSnapKey();
                    InvalidateTemp();
                }

            UpdateCursorInfo();
            if (Crosshair)
            {
                InvalidateTemp();
            }
        }

        /// <summary>
        /// Adds a handle at the pointer to the selected swing line, using the pending tool's axes
        /// for the conversion, and makes it the handle being dragged.
        /// </summary>
        public void AddSwingLineWidgetPoint(Point mouse)
        {
            if (SelectedWidgets.Count == 0)
            {
                return;
            }
            IPropertySwingLine wd = GetWaveDrawingWidget();

            if(wd!=null)
            {
                _handleIndex = wd.AddHandle(GetVirtualPoint(_newWidget, mouse));
            }
            OnSelectionChanged(EventArgs.Empty);
            InvalidateTemp();
            return;
        }

        /// <summary>
        /// Escape finalises the selected swing line. One with fewer than two handles is not a line,
        /// so it is deleted.
        /// </summary>
        private void EscapeForSwingLineWidget()
        {
            IPropertySwingLine wd = GetWaveDrawingWidget();
            if (wd != null)
            {
                wd.FinaliseWidget();
                if(wd.TotalHandles < 2)
                {
                   this.DeleteSelection();
                }
            }
        }   

        /// <summary>
        /// Gathers every alert line and alert slope line from all chart panes, in pane order.
        /// </summary>
        public ArrayList GetAlertLineList()
        {
            ArrayList list = new ArrayList();
            foreach(Pane p in this.Chart.Panes)
            {
                if(p is ChartPane)
                {
                    foreach(Widget w in ((ChartPane)p).Widgets)
                    {
                        if (w is AlertLineWidget)
                        {
                            list.Add(w);
                        }
                        else if (w is AlertSlopeLineWidget)
                        {
                            list.Add(w);
                        }
                    }
                }
            }
            return list;
        }

        public bool checkIfThereIsItemsInUndoList()
        {
            return undoList.Count > 0;
        }
        /// <summary>
        /// timer that update the time axes over 5 second interval for realtime scenario
        /// </summary>
        private void timerAutoScroll_Tick(object sender, EventArgs e)
        {
            // No chart or time axis yet means there is nothing to scroll.
            if (Chart != null && Chart.TimeAxis != null)
            {
                Chart.TimeAxis.PerformAutoScroll();
            }
        }

        #region Undo Zoom

        /// <summary>
        /// True while at least one zoom can be undone.
        /// </summary>
        [ReadOnly(true)]
        public bool UndoZoomAvailable
        {
            get { return _undoZoomList.Count > 0; }
        }

        public void ClearUndoZoom()
        {
            _undoZoomList.Clear();
            OnUndoZoomChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Saves the chart time axis range before a zoom. Callers push before changing the axis so
        /// UndoZoom returns to the previous view.
        /// </summary>
        public void SetUndoZoom()
        {
            var dateRange = new DateRange(Chart.TimeAxis.StartTime, Chart.TimeAxis.EndTime);
            _undoZoomList.Add(dateRange);
            OnUndoZoomChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Restores the newest saved range, makes it the pseudo default and removes it. Ranges are
        /// restored last in, first out.
        /// </summary>
        public void UndoZoom()
        {
            if (UndoZoomAvailable) {
                var dateRange = (DateRange)_undoZoomList[_undoZoomList.Count - 1];
                Chart.TimeAxis.SetRange(dateRange.StartDate, dateRange.EndDate);
                Chart.TimeAxis.SetPseudoDefault();
                _undoZoomList.RemoveAt(_undoZoomList.Count - 1);
                OnUndoZoomChanged(EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Switches between stacked and tiled indicator panes after backing up the current layout.
        /// When stacking is not possible the mode stays and no event is raised. Otherwise the event
        /// handler rearranges the panes.
        /// </summary>
        public void ChangeIndicatorViewMode()
        {
            if (_chart.IndicatorDisplayMode == IndicatorViewMode.Stacked) {
                Chart.BackupStackInfo();
                Chart.Panes.BackupInfo(IndicatorViewMode.Stacked);
                _chart.IndicatorDisplayMode = IndicatorViewMode.Tiled;
            }
            else {
                Chart.Panes.BackupInfo(IndicatorViewMode.Tiled);
                if (_chart.Panes.CanStackPanes()) {
                    _chart.IndicatorDisplayMode = IndicatorViewMode.Stacked;
                }
                else {
                    return;
                }
            }
            OnIndicatorViewModeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rearranges the panes to match the new indicator display mode.
        /// </summary>
        private void ChartControl_IndicatorViewModeChanged(object sender, EventArgs e)
        {
            if (_chart.IndicatorDisplayMode == IndicatorViewMode.Tiled) {
                Chart.Panes.TilePanes();
            }
            else if (_chart.IndicatorDisplayMode == IndicatorViewMode.Stacked) {
                Chart.Panes.StackPanes();
            }
        }

        /// <summary>
        /// Set by OnKeyDown after it handles Up or Down, so OnKeyUp skips forwarding that key
        /// release once.
        /// </summary>
        private bool updownKeyProcessed = false;

        /// <summary>
        /// Key events that reach lbDummy while it has focus are forwarded, so the chart still
        /// answers keys after focus leaves the notes editor.
        /// </summary>
        private void SetDummyLabelEvents()
        {
            lbDummy.KeyDown += lbDummy_KeyDown;
            lbDummy.KeyUp += lbDummy_KeyUp;
            lbDummy.KeyPress += lbDummy_KeyPress;
        }

        /// <summary>
        /// Handled is reset before forwarding so this control's key logic decides it from scratch.
        /// </summary>
        private void lbDummy_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            this.AcceptKeyDown(e);

        }

        private void lbDummy_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = false;
            this.AcceptKeyPress(e);
        }

        private void lbDummy_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            this.AcceptKeyUp(e);
        }

        #region Percentage functions
        /// <summary>
        /// change the top value axis scale padding
        /// </summary>
        public void ScaleTopPercenPadding(bool zoomin)
        {
            // Applies to every value axis of the price pane. Without a primary price plot nothing
            // changes.
            if (this.Chart != null && this.Chart.PrimaryPricePlot != null)
            {
                foreach(ValueAxis value in this.Chart.PricePane.ValueAxes)
                {
                    value.ScaleTopPercenPadding(zoomin);
                }
            }
        }

        /// <summary>
        /// change the bottom value axis scale padding
        /// </summary>
        public void ScaleBottomPercenPadding(bool zoomin)
        {
            // Applies to every value axis of the price pane. Without a primary price plot nothing
            // changes.
            if (this.Chart != null && this.Chart.PrimaryPricePlot != null)
            {
                foreach(ValueAxis value in this.Chart.PricePane.ValueAxes)
                {
                    value.ScaleBottomPercentPadding(zoomin);
                }
            }
        }

        /// <summary>
        /// Check if the Top percentage value axis can be zoom in or out
        /// </summary>
        /// <param name="zoomin"> true if it is to check zoom in, false if it is to check zoom out</param>
        /// <returns></returns>
        public bool CanScaleTopPercenPadding(bool zoomin)
        {
            // Zooming in is allowed until the primary price plot's axis reaches its minimum top
            // padding. Zooming out is always allowed. Without a chart or primary price plot, the
            // answer is false.
            if (this.Chart != null && this.Chart.PrimaryPricePlot != null)
            {
                if (zoomin)
                {
                   return !this.Chart.PrimaryPricePlot.ValueAxis.IsMinTopPercentPadding;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if the Bottom percentage scale padding can be zoom in or out
        /// </summary>
        /// <param name="zoomin">true if it is to check zoom in, false if it is check zoom out</param>
        /// <returns></returns>
        public bool CanScaleBottomPercenPadding(bool zoomin)
        {
            // Zooming in stops at the minimum bottom padding and zooming out at the maximum.
            // Without a chart or primary price plot, the answer is false.
            if (this.Chart != null && this.Chart.PrimaryPricePlot != null)
            {
                if (zoomin)
                {
                    return !this.Chart.PrimaryPricePlot.ValueAxis.IsMinBottomPercentPadding;
                }
                else
                {
                    return !this.Chart.PrimaryPricePlot.ValueAxis.IsMaxBottomPercentPadding;
                }
            }

            return false;
        }
        #endregion
        #region Notes pane printing

        /// <summary>
        /// A wparam of 1 renders and 0 only measures. The result is the index of the first
        /// character that did not fit. The second message, with a zero lParam, frees the rich edit
        /// control's cached formatting information.
        /// </summary>
        private int FormatRange(RichTextBox rtb, bool render, ref FORMATRANGE fmt)
        {
            var wparam = render ? 1 : 0;
            var lres = SendMessageFormatRange(rtb.Handle, EM_FORMATRANGE, wparam, ref fmt);
            SendMessage(rtb.Handle, EM_FORMATRANGE, 0, 0);
            return lres;
        }

        /// <summary>
        /// Builds the rich edit print area from the notes pane's screen area. It adds the
        /// 51-hundredths margin used by PrintDocument plus fixed offsets, then converts to twips:
        /// width and height by 1440/100, and X and Y by a fixed factor. The device context taken
        /// from the page graphics must be released by the caller. Formatting runs from firstChar to
        /// the end of the text (cpMax −1).
        /// </summary>
        private FORMATRANGE GetFormatRange(PrintPageEventArgs e, NotesPane pane, int firstChar, float scale)
        {
            var notesPaneRectangle = pane.PaneArea;
            notesPaneRectangle.X = notesPaneRectangle.X + 51;
            notesPaneRectangle.Y = (int)(pane.Top * scale) + 51 + 10;
            if ((notesPaneRectangle.Y + 2) < 400) {
                notesPaneRectangle.Y = notesPaneRectangle.Y + 7;
            }
            notesPaneRectangle.Width = notesPaneRectangle.Width - 50 - 12;
            notesPaneRectangle.X = (int)(notesPaneRectangle.X * 15.81773399);
            notesPaneRectangle.Y = (int)(notesPaneRectangle.Y * 15.81773399);
            notesPaneRectangle.Width = (int)(notesPaneRectangle.Width * 1440.0 / 100.0 + 0.5);
            notesPaneRectangle.Height = (int)(notesPaneRectangle.Height * 1440.0 / 100.0 + 0.5);


            var hdc = e.Graphics.GetHdc();
            var fmt = new FORMATRANGE();
            fmt.hdc = fmt.hdcTarget = hdc;
            fmt.rc.SetRect(notesPaneRectangle);
            fmt.rcPage = fmt.rc;
            fmt.cpMin = firstChar;
            fmt.cpMax = -1;
            return fmt;
        }

        /// <summary>
        /// Renders the notes text into the page and releases the device context. It flags more
        /// pages when rendering stopped after the first character but before the end of the text.
        /// </summary>
        private void PrintNotesPane(NotesPane pane, PrintPageEventArgs ev, float scale)
        {
            int firstChar = 0;
            var rt = pane.getNotesEditor();
            var fmt = GetFormatRange(ev, pane, firstChar, scale);
            var nextCharPosition = FormatRange(rt, true, ref fmt);
            ev.Graphics.ReleaseHdc(fmt.hdc);
            ev.HasMorePages = ((nextCharPosition > firstChar) && (nextCharPosition < rt.TextLength));
        }

        /// <summary>
        /// Draws the notes RTF into a bitmap capture. The text sits 5 px in from the left and 25 px
        /// down to clear the pane's title area, and is 13 px narrower than the pane. Antialiasing
        /// is switched on only for this text.
        /// </summary>
        private void DrawNotesPane(NotesPane pane, Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            var location = pane.PaneArea.Location;
            Size siz = pane.PaneArea.Size;
            siz.Width -= 13;
            location.Y += 25; 
            location.X += 5;
            Rectangle rect = new Rectangle(location, siz);
            BelbeNix.Common.Graphics_DrawRtfText.DrawRtfText(g, pane.getNotesEditor().Rtf, rect);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        }
        #endregion
        /// <summary>
        /// True when any element of the collection is an instance of the type or a subtype.
        /// </summary>
        public static bool TypeInSet(IEnumerable collection, Type type)
        {
            foreach (object o in collection) {
                if (type.IsInstanceOfType(o)) {
                    return true;
                }
            }

            return false;
        }
        #region Redundant Dataset code
        /// <summary>
        /// Removes data sets nothing in the chart depends on, disposing them and dropping their
        /// queued formula work. Passes repeat until one finds nothing, because deleting a set can
        /// leave the sets it used without users.
        /// </summary>
        internal void RemoveRedundantDatasets()
        {
            var done = false;
            while (!done)
            {
                IList deletion = new ArrayList();
                done = true;
                foreach (DataSet ds in this.Chart.DataSets)
                {
                    if (!this.Chart.DependsOn(ds))
                    {
                        done = false; // possible now that a datasource has been deleted
                        deletion.Add(ds);
                    }
                }
                foreach (DataSet ds in deletion)
                {
                    ds.Dispose();
                    this.Chart.DataSets.Remove(ds);
                    if (ds is FormulaDataSet)
                    {
                        _calculationQueue.RemoveFormulaDataSet((FormulaDataSet)ds);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Each tick lowers the fade of every plot once and stops the timer. A later paint that
        /// still finds fading plots starts it again.
        /// </summary>
        private void timerFade_Tick(object sender, System.EventArgs e)
        {
            timerFade.Enabled = false; // we need another paint to start the timer
            foreach (ChartPane pane in this.Chart.ChartPanes)
            {
                foreach (Plot p in pane.Widgets.Plots)
                {
                    p.DecreaseFade();
                }
            }
        }

        /// <summary>
        /// Footer text drawn on printed pages and on metafile and bitmap exports.
        /// </summary>
        public static string BullChartsCopyright = "© Northwind Analytics www.northwind.example";

        /// <summary>
        /// Relays a chart-object change to AfterWidgetPropChanged subscribers, keeping the given
        /// sender.
        /// </summary>
        public void WidgetPropChanged(object sender, ChartObjectChangedEventArgs e)
        {
            if (AfterWidgetPropChanged != null)
            {
                AfterWidgetPropChanged(sender, e);
            }
        }
    }
}
