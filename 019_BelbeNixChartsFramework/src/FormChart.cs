/*
 * Hosts one interactive price chart in a Windows Forms child window and connects it to the
 * application's main MDI form, its shared toolbars, the alert controller and the user preferences.
 * Construction runs through CommonInit: it builds the ChartControl, subscribes to its events,
 * optionally merges per-security IntelliCharts data, positions the time axis, and then installs
 * the chart with SetChart. Most user actions arrive as item names passed to ItemClick,
 * WidgetItemClicked or the shortcut handlers. These change the Chart and then call
 * UpdateButtonStates, which redraws the shared toolbar only while this form is active or selected.
 * Saving charts, templates and IntelliCharts files goes through SaveChart, and symbol changes go
 * through SetSecurity, which saves the old symbol's IntelliCharts file before loading the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullSignal;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Data;
using BelbeNix.MetaStock;
using BelbeNix.Utils;
using Bar = DevComponents.DotNetBar.Bar;
using ButtonItem = DevComponents.DotNetBar.ButtonItem;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using Graphics = System.Drawing.Graphics;
using Path = System.IO.Path;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Size = System.Drawing.Size;

namespace BelbeNix.ChartsFramework
{
    public class FormChart : Form, IFormChild
    {
        #region Private Member Variables

        /// <summary>
        /// Root object that gives access to the main form, the alert controller, the formula parser
        /// and the current selection. It is assigned first in CommonInit, and almost every member
        /// reads it, so the FormMDI property fails before that assignment.
        /// </summary>
        private AppRoot _appRoot;
        public string _tabName;
        /// <summary>
        /// Works together with _fileNameSecurity: the FileName getter drops this name once the
        /// chart's security differs from the one recorded when the name was set.
        /// </summary>
        public string _fileName;
        /// <summary>
        /// The security that was current when FileName was last assigned. It ties a saved file to
        /// one symbol, so after a symbol change the next save asks for a new file name instead of
        /// overwriting the old file.
        /// </summary>
        public Security _fileNameSecurity;
        public string _templateName;
        /// <summary>
        /// Backing value for StatusText. The setter, not this field, tells the main form to refresh
        /// its status bar.
        /// </summary>
        private string _statusText;
        /// <summary>
        /// Set to true only by SuppressPromptSave and never cleared. Once set, OnClosing closes the
        /// form without asking to save changes.
        /// </summary>
        private bool _suppressPromptSave;
        /// <summary>
        /// A new identity for each form instance. The Guid property can replace it, for example
        /// when a stored layout is restored.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        private WindowStateInfo _oldWindowStateInfo = WindowStateInfo.Empty;
        /// <summary>
        /// Handler that WndProc invokes for the listed non-client mouse messages. It is exposed
        /// through TitleBarClicked, and when it is null nothing is raised.
        /// </summary>
        private EventHandler _titleBarClicked;
        private ChartControl _chartCtl;
        private LayerManagerSerialiseInfo _layerManagerStatus;
        /// <summary>
        /// Running count of panes that showIndicatorReports has given a report position. It becomes
        /// the next unassigned pane's indReportIndex.
        /// </summary>
        private int TotalIndicatorReport;
        /// <summary>
        /// Index of the pane that last increased TotalIndicatorReport. The value -1 means no pane
        /// has been counted yet, so the first pane with a report always increments the counter.
        /// </summary>
        private int previousPaneContainingReport = (-1);
        /// <summary>
        /// Maps each trade-calculator label to the HorzLineWidget currently on the price pane for
        /// it. Because of this map, a later update replaces a line rather than adding a duplicate.
        /// </summary>
        private Dictionary<string, HorzLineWidget> tradeCalculatorLines = new Dictionary<string, HorzLineWidget>();
        private ContextMenu mnuPrefix;
        private MenuItem mnuPrefixNew;
        private MenuItem mnuPrefixInsert;
        private MenuItem mnuPrefixSep1;
        private MenuItem mnuPrefixNames;
        private MenuItem mnuPrefixNamesNew;
        private MenuItem mnuPrefixNamesInsert;
        private SaveFileDialog saveChartDialog;
        private SaveFileDialog saveImageDialog;
        private PrintPreviewDialog printPreviewDialog;
        private PrintDialog printDialog;
        private PageSetupDialog pageSetupDialog;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveCsvDialog;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The single trade planner widget added by the four-value UpdateTradeCalculatorLines
        /// overload. It stays null until the first call.
        /// </summary>
        private TradePlannarWidget _tradePlannarWidget;

        #endregion

        #region Public Methods

        /// <summary>
        /// Wraps an existing chart. addIntelliChartsInfo lets the caller skip the IntelliCharts
        /// merge, and even when it is true the merge still requires Preferences.IntelliCharts.
        /// </summary>
        public FormChart(AppRoot appRoot, Chart chart, bool addIntelliChartsInfo)
        {
            CommonInit(appRoot, chart, addIntelliChartsInfo);
        }

        /// <summary>
        /// Starts from the user's default template and points it at the given security before the
        /// shared initialisation runs. The IntelliCharts merge is always requested here, subject to
        /// the preference check in CommonInit.
        /// </summary>
        public FormChart(AppRoot appRoot, Security security)
        {
            Chart template = Templates.GetDefaultTemplate();
            template.SetChartSecurity(security, !template.IsTemplate);
            CommonInit(appRoot, template, true);
        }

        #endregion

        /// <summary>
        /// Order matters in this method. InitializeComponent creates _chartCtl, so the control
        /// property assignments must come after it. The IntelliCharts merge and the right-padding
        /// default change the chart before SetChart hands it to the control, and alert syncing runs
        /// last so alerts bind to the installed chart.
        /// </summary>
        private void CommonInit(AppRoot appRoot, Chart chart, bool addIntelliChartsInfo)
        {
            _appRoot = appRoot;
            // Copies the chart's holiday setting into the process-wide flag. UpdateButtonStates
            // later compares the two and refreshes the data when they differ.
            BelbeNix.Common.Utils.ShowHolidays = chart.TimeAxis.ShowHolidays;

            InitializeComponent();

            Themes.ApplyThemes(this);

            _chartCtl.DotNetBar = FormMDI.DotNetBar;
            _chartCtl.ContextMenu = FormMDI.ContextMenuBar;
            _chartCtl.Parser = _appRoot.Parser;

            // The merge runs only when both the caller and the user preference allow it. It passes
            // useTemplate as false, so a missing file marks the axis to use the default right
            // padding.
            if (addIntelliChartsInfo && Preferences.IntelliCharts)
            {
                ApplyIntelliChartsInfo(chart, chart.Security, false);
            }

            // Sets the default right padding when the axis asks for it or when time-axis settings
            // are not being saved. This runs before the scroll-to-end step, which reads
            // RightPadding.
            ApplySpaceToRightInfo(chart);

            // A positive ShowTicks preference limits the visible range to that many ticks counted
            // back from now. Zero or a negative value leaves the chart's stored range unchanged.
            if (Preferences.ShowTicks > 0)
            {
                chart.TimeAxis.ShowBoundaryFromNow(Preferences.ShowTicks);
            }

            // Any failure while positioning the time axis is swallowed, so a chart with an unusual
            // axis still opens with whatever boundaries it already had.
            try
            {
                if (!DesignMode && Preferences.ScrollToEndOnOpen)
                {
                    var timeAxis = chart.TimeAxis;
                    // The end boundary becomes the current time rounded down to the axis period,
                    // then moved forward by RightPadding ticks, which leaves that many empty
                    // periods to the right of the latest bar.
                    DateTime roundDownTime = PeriodInfo.RoundDown(DateTime.Now, timeAxis.Period);
                    timeAxis.EndTimeBoundary = timeAxis.AddTicks(roundDownTime, timeAxis.RightPadding, 0);

                    // MoveEnd is called only when no named time range is stored. A stored range
                    // keeps the boundaries that range defines.
                    if (chart.TimeAxis.ChartRange.Length == 0)
                    {
                        chart.TimeAxis.MoveEnd();
                    }
                }
            }
            catch
            {
            }

            SetChart(chart);
            // Runs after SetChart, so any IntelliCharts indicator insertion happens on the chart
            // the control now owns.
            chart.InsertIntelliIndicatorAfterInit();
            FormMDI.AlController.SyncAlertInfo(chart);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the chart control and the dialogs, and subscribes this form's handlers to the
        /// control's events. In saveChartDialog, filter index 1 is .bc and index 2 is .bct. In
        /// saveCsvDialog, index 1 is .csv and index 2 is .txt. PromptSaveAs, PromptSaveAsTemplate
        /// and PromptSaveAsCsv rely on these indices to force file extensions.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.Resources.ResourceManager(typeof(FormChart));
            _chartCtl = new BelbeNix.Charts.ChartControl();
            mnuPrefix = new ContextMenu();
            mnuPrefixNew = new MenuItem();
            mnuPrefixInsert = new MenuItem();
            mnuPrefixSep1 = new MenuItem();
            mnuPrefixNames = new MenuItem();
            mnuPrefixNamesNew = new MenuItem();
            mnuPrefixNamesInsert = new MenuItem();
            saveChartDialog = new SaveFileDialog();
            saveImageDialog = new SaveFileDialog();
            printPreviewDialog = new PrintPreviewDialog();
            printDialog = new PrintDialog();
            pageSetupDialog = new PageSetupDialog();
            openFileDialog = new OpenFileDialog();
            saveCsvDialog = new SaveFileDialog();
            SuspendLayout();
            _chartCtl.BullChartsLocation = FormMDI.Location;
            _chartCtl.AllowDrop = true;
            _chartCtl.BackColor = SystemColors.Control;
            _chartCtl.Dock = DockStyle.Fill;
            _chartCtl.Name = "_chartCtl";
            _chartCtl.Size = new Size(688, 457);
            _chartCtl.TabIndex = 0;
            _chartCtl.CursorInfoChanged += _chartCtl_CursorInfoChanged;
            _chartCtl.TitleChanged += _chartCtl_TitleChanged;
            _chartCtl.EndInstantRepeat += _chartCtl_EndInstantRepeat;
            _chartCtl.MouseDown += _chartCtl_MouseDown;
            _chartCtl.SelectedPaneChanged += _chartCtl_SelectedPaneChanged;
            _chartCtl.EscapePressed += _chartCtl_EscapePressed;
            _chartCtl.DragOver += _chartCtl_DragOver;
            _chartCtl.ShortCutTyped += _chartCtl_ShortCutTyped;
            _chartCtl.RequestSecurityChange += _chartCtl_RequestSecurityChange;
            _chartCtl.StartedTypingSymbol += _chartCtl_StartedTypingSymbol;
            _chartCtl.DragDrop += _chartCtl_DragDrop;
            _chartCtl.SaveCsvData += _chartCtl_SaveCsvData;
            _chartCtl.ShowDialog += _chartCtl_ShowDialog;
            _chartCtl.StartInstantRepeat += _chartCtl_StartInstantRepeat;
            _chartCtl.SettingsChanged += _chartCtl_SettingsChanged;
            _chartCtl.UndoZoomChanged += _chartCtl_UndoZoomChanged;
            _chartCtl.MouseLeave += _chartCtl_MouseLeave;
            _chartCtl.MouseWheel += _chartCtl_MouseWheel;
            _chartCtl.WidgetPlaced += _chartCtl_WidgetPlaced;
            _chartCtl.AlertLinePlaced += _chartCtl_AlertLinePlaced;
            _chartCtl.BeforeAlertLinePlacing += _chartCtl_BeforeAlertLinePlacing;
            _chartCtl.SelectionChanged += _chartCtl_SelectionChanged;
            _chartCtl.ChartControlKeyDown += _chartCtl_KeyDown;
            _chartCtl.SaveChartEventHandler += _chartCtl_SaveChart;
            _chartCtl.PlusIconClicked += _chartCtl_PlusIconClicked;
            _chartCtl.DisablePercentMode += _chartCtl_DisablePercentMode;
            _chartCtl.ApplyIntelliChartsInfoEventHandler += _chartCtl_ApplyIntelliChartInfo;
            _chartCtl.UpdateChartTimeRangeHandler += _chartCtl_UpdateChartTimeRangeButtons;
            _chartCtl.SysShortCutKeyEventHandler += _chartctl_SysShortCutKeyPressed;
            _chartCtl.BeforeShowToolTipEventHandler += _chartctl_BeforeShowToolTip;
            _chartCtl.AfterShowToolTipEventHandler += _chartctl_AfterShowToolTip;
            _chartCtl.AfterWidgetPropChanged += _chartCtl_AfterWidgetPropChanged;
            _chartCtl.DeleteAlertLineEventHandler += _chartCtl_DeleteAlertLine;
            _chartCtl.VolumnPaneVisibleChangedEventHandler += _chartCtl_VolumnPaneVisibleChanged;
            _chartCtl.WidgetDragged += _chartCtl_WidgetDragged;
            mnuPrefix.MenuItems.AddRange(new[] { mnuPrefixNew, mnuPrefixInsert, mnuPrefixSep1, mnuPrefixNames });
            // 
            // mnuPrefixNew
            // 
            mnuPrefixNew.Index = 0;
            mnuPrefixNew.Text = "New";
            // 
            // mnuPrefixInsert
            // 
            mnuPrefixInsert.Index = 1;
            mnuPrefixInsert.Text = "Insert";
            // 
            // mnuPrefixSep1
            // 
            mnuPrefixSep1.Index = 2;
            mnuPrefixSep1.Text = "-";
            // 
            // mnuPrefixNames
            // 
            mnuPrefixNames.Index = 3;
            mnuPrefixNames.MenuItems.AddRange(new[] { mnuPrefixNamesNew, mnuPrefixNamesInsert });
            mnuPrefixNames.Text = "Merge Names";
            // 
            // mnuPrefixNamesNew
            // 
            mnuPrefixNamesNew.Index = 0;
            mnuPrefixNamesNew.Text = "New";
            // 
            // mnuPrefixNamesInsert
            // 
            mnuPrefixNamesInsert.Index = 1;
            mnuPrefixNamesInsert.Text = "Insert";
            // 
            // saveChartDialog
            // 
            saveChartDialog.FileName = "Chart";
            saveChartDialog.Filter = "BullChart (*.bc)|*.bc|Template (*.bct)|*.bct|All Files (*.*)|*.*";
            // 
            // saveImageDialog
            // 
            saveImageDialog.FileName = "Chart";
            saveImageDialog.Filter =
                "Bitmap (*.bmp)|*.bmp|GIF (*.gif)|*.gif|TIFF (*.tif;*.tiff)|*.tif;*.tiff|" +
                "JPEG (*.jpg;*.jpeg;*.jpe)|*.jpg;*.jpeg;*.jpe|PNG (*.png)|*.png|Enhanced Windows Meta File  (*.emf)|*.emf";
            // 
            // printPreviewDialog
            //
            printPreviewDialog.AutoScrollMargin = new Size(0, 0);
            printPreviewDialog.AutoScrollMinSize = new Size(0, 0);
            printPreviewDialog.ClientSize = new Size(400, 300);
            printPreviewDialog.Enabled = true;
            printPreviewDialog.Icon = (Icon)resources.GetObject("printPreviewDialog.Icon");
            printPreviewDialog.Location = new Point(17, 54);
            printPreviewDialog.MaximumSize = new Size(0, 0);
            printPreviewDialog.Name = "printPreviewDialog";
            printPreviewDialog.Opacity = 1;
            printPreviewDialog.TransparencyKey = Color.Empty;
            printPreviewDialog.Visible = false;
            // 
            // openFileDialog
            // 
            openFileDialog.Filter = "Template (*.bct)|*.bct";
            // 
            // saveCsvDialog
            // 
            saveCsvDialog.FileName = "Chart";
            saveCsvDialog.Filter = "CSV Data (Comma delimited) (*.csv)|*.csv|Text (Tab delimited) (*.txt)|*.txt|All Files (*.*)|*.*";
            // 
            // FormChart
            // 
            AutoScaleBaseSize = new Size(5, 13);
            BackColor = Color.White;
            ClientSize = new Size(688, 457);
            Controls.AddRange(new Control[] { _chartCtl });
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "FormChart";
            Text = "FormChart";
            ResumeLayout(false);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Shortcut to the main form through _appRoot. It cannot be used before CommonInit has
        /// assigned _appRoot.
        /// </summary>
        public FormMDI FormMDI
        {
            get { return _appRoot.FormMDI; }
        }

        public Chart Chart
        {
            get { return _chartCtl.Chart; }
        }

        /// <summary>
        /// Each assignment asks the main form to repaint its status text. null is used to clear a
        /// finished quick-action prompt.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value; _appRoot.FormMDI.StatusTextChanged(); }
        }

        /// <summary>
        /// Runs only when the time axis reports a range different from its previous one. It first
        /// unchecks everything on barTimeRange and then checks the single item named by the new
        /// range string. A null or empty range leaves every range button unchecked.
        /// </summary>
        public void updateChartRangeButton()
        {
            if (Chart.TimeAxis.ChartRangePrev != Chart.TimeAxis.ChartRange)
            {
                FormMDI.setCheckOnBarItemByPath("", "barTimeRange", false);
                if (Chart.TimeAxis.ChartRange != null && Chart.TimeAxis.ChartRange.Length > 0)
                {
                    FormMDI.SetItemChecked(Chart.TimeAxis.ChartRange, true);
                }
            }
        }

        #endregion

        #region Public Properties

        public ChartControl ChartControl
        {
            get { return _chartCtl; }
        }

        public Pane SelectedPane
        {
            get { return _chartCtl.SelectedPane; }
        }

        public ChartPane SelectedChartPane
        {
            get
            {
                return _chartCtl.SelectedChartPane;
            }
        }

        public PrintDocument PrintDocument
        {
            get { return ChartControl.PrintDocument; }
        }

        /// <summary>
        /// The getter may clear the stored name. For example, if the chart was saved as a.bc while
        /// showing one symbol and the symbol later changes, the getter returns null, so
        /// SaveOrSaveAs falls through to PromptSaveAs.
        /// </summary>
        public string FileName
        {
            get
            {
                if (Chart.Security != _fileNameSecurity)
                {
                    _fileName = null;
                }

                return _fileName;
            }
            set
            {
                // The security is recorded together with the name so the getter can detect a later
                // symbol change. The title is refreshed because it includes the file name.
                _fileName = value;
                _fileNameSecurity = Chart.Security;
                SetWindowsTitle();
            }
        }

        /// <summary>
        /// The last template saved or applied through this form. PromptSaveAsTemplate uses it as
        /// the suggested file name, falling back to the symbol plus " Template".
        /// </summary>
        public string TemplateFileName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        public LayerManagerSerialiseInfo LayerManagerStatus
        {
            get { return _layerManagerStatus; }
            set { _layerManagerStatus = value; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Escape cancels any armed drawing tool by resetting the widget buttons, then refreshes
        /// toolbar enablement.
        /// </summary>
        private void _chartCtl_EscapePressed(object sender, EventArgs e)
        {
            FormMDI.ResetWidgetButtons(true);
            FormMDI.UpdateButtonStates();
        }

        /// <summary>
        /// Pauses info window updates while a chart dialog is open. The flag clears again when the
        /// event reports Showing as false.
        /// </summary>
        private void _chartCtl_ShowDialog(object sender, ShowDialogEventArgs e)
        {
            InfoWindow infoWindow = FormMDI.InfoWindow;
            if (infoWindow != null)
            {
                infoWindow.SuppressInfoWindowUpdates = e.Showing;
            }
        }

        private void _chartCtl_SetDefaultTemplateClicked(object sender, EventArgs e)
        {
            PromptSetDefaultTemplate();
        }

        private void _chartCtl_SaveAsTemplateClicked(object sender, EventArgs e)
        {
            PromptSaveAsTemplate();
        }

        private void _chartCtl_ApplyTemplateClicked(object sender, EventArgs e)
        {
            PromptApplyTemplate();
        }

        private void _chartCtl_UndoZoomChanged(object sender, EventArgs e)
        {
            // Keeps the undo-zoom command enabled only while the control holds a zoom state it can
            // restore.
            FormMDI.SetItemEnabled("ChartUndoZoom", _chartCtl.UndoZoomAvailable);
        }

        private void _chartCtl_TitleChanged(object sender, EventArgs e)
        {
            SetWindowsTitle();
        }

        /// <summary>
        /// The dialog opens with the characters already typed on the chart. A null security or a
        /// blank symbol is ignored.
        /// </summary>
        private void _chartCtl_StartedTypingSymbol(object sender, StartedTypingSymbolEventArgs e)
        {
            using (SymbolDialog symbolDialog = new SymbolDialog())
            {
                symbolDialog.Text = "Change Symbol";
                symbolDialog.StartedTyping = e.Symbol;

                if (symbolDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (symbolDialog.Security != null && symbolDialog.Security.Symbol.Trim() != "")
                    {
                        // The setter goes through SetSecurity, which can return without changing
                        // anything when the user cancels the save prompt. The following Equals
                        // check confirms the change took effect before the symbol bar and the
                        // sector display are updated.
                        Security = symbolDialog.Security;
                        if (symbolDialog.Security.Equals(Security))
                        {
                            FormMDI.SymbolBarSecurity = symbolDialog.Security;
                            FormMDI.Percent_ChangeSector(Security, Security.Symbol, Chart);
                        }
                    }
                }
            }
        }

        private void _chartCtl_SelectedPaneChanged(object sender, EventArgs e)
        {
            UpdateButtonStates();
        }

        private void _chartCtl_SelectionChanged(object sender, EventArgs e)
        {
            FormMDI.UpdateButtonStates();
        }

        private void _chartCtl_SettingsChanged(object sender, EventArgs e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// Runs only in single-shot drawing mode, meaning neither repeat mode nor instant repeat is
        /// on. Placing a swing-line widget clears the swing-line drawing state. Placing anything
        /// other than an icon widget resets the tool buttons, so icon tools stay armed for several
        /// placements.
        /// </summary>
        private void _chartCtl_WidgetPlaced(object sender, WidgetPlacedEventArgs e)
        {
            if (!FormMDI.RepeatMode && !FormMDI.InstantRepeat)
            {
                if (e.Widget != null && e.Widget is IPropertySwingLine)
                {
                    FormMDI.ClearDrawingSwingLineWidgets(this);
                }

                if (!(e.Widget is IconWidget) && !(e.Widget is IconTextWidget))
                {
                    FormMDI.ResetWidgetButtons(true);
                }
            }
        }

        /// <summary>
        /// Registers the Alert carried in the placed widget's ContainedObject with the alert
        /// controller. Horizontal and slope alert widgets are handled the same way.
        /// </summary>
        private void _chartCtl_AlertLinePlaced(object sender, WidgetPlacedEventArgs e)
        {
            if (e.Widget is AlertLineWidget)
            {
                AlertLineWidget w = (AlertLineWidget)e.Widget;
                _appRoot.AlController.AddAlert((Alert)w.ContainedObject);
            }
            else if (e.Widget is AlertSlopeLineWidget)
            {
                AlertSlopeLineWidget w = (AlertSlopeLineWidget)e.Widget;
                _appRoot.AlController.AddAlert((Alert)w.ContainedObject);
            }
        }

        /// <summary>
        /// Cancels placement of a horizontal alert line once the controller already holds the
        /// maximum number of alerts. For example, with a maximum of 50 and 50 alerts stored, the
        /// 51st is refused and the message is shown.
        /// </summary>
        private void _chartCtl_BeforeAlertLinePlacing(object sender, BeforeWidgetPlacingEventArgs e)
        {
            if (e.Widget is AlertLineWidget)
            {
                int maxAlertNumber = BelbeNix.BullAlert.Preferences.MaxAlertNumber;

                if (_appRoot.AlController.AlertList.Count >= maxAlertNumber)
                {
                    e.Cancel = true;
                    MessageHelper.ShowInformationMessage("The maximun Alert number is " + maxAlertNumber.ToString() + ".\r\nIf you want to add a new one, please delete an old one first", "BullAlert");
                }
            }
        }
        /// <summary>
        /// After a drag, each selected horizontal alert line recomputes its target value from its
        /// new position. If it carries an Alert, the alert is persisted so the moved level survives
        /// a restart.
        /// </summary>
        private void _chartCtl_WidgetDragged(object sender, EventArgs e)
        {
            if (_chartCtl != null)
            {
                foreach (Widget widget in _chartCtl.SelectedWidgets)
                {
                    if (widget is AlertLineWidget)
                    {
                        Alert alert = (widget as AlertLineWidget).ContainedObject as Alert;
                        (widget as AlertLineWidget).UpdateAlertTargetValue();

                        if (alert != null)
                        {
                            alert.Serialize();
                        }
                    }
                }
            }
        }

        private void _chartCtl_MouseDown(object sender, MouseEventArgs e)
        {
            // Focus is taken first so keyboard shortcuts reach this chart after a click.
            Focus();

            // Applies only when the window is floating outside the MDI parent: focus is taken away
            // from a ColorBox on the main form.
            if (MdiParent == null)
                if (_appRoot.FormMDI.ActiveControl is ColorBox)
                    _appRoot.FormMDI.ActiveControl = null;

            // When this is not yet the main form's active child, it is activated. Inside the MDI
            // parent it is also recorded as ActiveMdiChildEx and the active-form change is
            // announced, with the main form's ignore flag set first.
            if (FormMDI.ActiveMdiChildEx != this)
            {
                Activate();
                if (MdiParent != null)
                {
                    FormMDI.ActiveMdiChildEx = this;
                    FormMDI.ignore = true;
                    FormMDI.OnActiveFormChanged();
                }
            }
        }

        private void _chartCtl_StartInstantRepeat(object sender, EventArgs e)
        {
            FormMDI.StartInstantRepeat();
        }

        private void _chartCtl_EndInstantRepeat(object sender, EventArgs e)
        {
            FormMDI.EndInstantRepeat();
            FormMDI.UpdateButtonStates();
        }

        private void _chartCtl_SaveCsvData(object sender, SaveCsvDataEventArgs e)
        {
            PromptSaveAsCsv(e.Plot);
        }

        /// <summary>
        /// Shift plus the wheel steps the chart period. A positive delta (wheel away from the user)
        /// passes true and a negative delta passes false, while a zero delta does nothing. Without
        /// Shift the wheel has no effect here.
        /// </summary>
        private void _chartCtl_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Shift) != 0)
            {
                if (e.Delta > 0)
                {
                    _appRoot.FormMDI.nudgeControlManager_Period(true);
                }
                else if (e.Delta < 0)
                {
                    _appRoot.FormMDI.nudgeControlManager_Period(false);
                }
            }
        }

        private void _chartCtl_MouseLeave(object sender, EventArgs e)
        {
            // Clearing the info window with a null control and empty values stops it showing stale
            // values after the cursor leaves the chart.
            FormMDI.UpdateInfoWindowData(this, null, Point.Empty, DateTime.MinValue, 0, null, null);
        }

        private void _chartCtl_CursorInfoChanged(object sender, CursorInfoChangedEventArgs e)
        {
            // The Empty argument object stands for the cursor having no position. Setting sender
            // to null makes the info-window update below behave like the mouse-leave case.
            if (e == CursorInfoChangedEventArgs.Empty)
            {
                sender = null;
            }

            LabelItem timeLabelItem = FormMDI.GetItem("ChartStatusTime") as LabelItem;
            LabelItem valueLabelItem = FormMDI.GetItem("ChartStatusValue") as LabelItem;

            // Each status label is filled using its axis's own format string. It is blanked when
            // the event carries no time axis (or, for the value label, no value axis). Labels
            // missing from the main form are skipped.
            if (timeLabelItem != null)
            {
                if (e.TimeAxis != null && timeLabelItem != null)
                {
                    timeLabelItem.Text = e.DateTime.ToString(e.TimeAxis.FormatString);
                }
                else
                {
                    timeLabelItem.Text = "";
                }
            }

            if (valueLabelItem != null)
            {
                if (e.ValueAxis != null && valueLabelItem != null)
                {
                    valueLabelItem.Text = e.Value.ToString(e.ValueAxis.FormatString);
                }
                else
                {
                    valueLabelItem.Text = "";
                }
            }

            FormMDI.UpdateInfoWindowData(this, (ChartControl)sender, e.Point, e.DateTime, e.Value, e.TimeAxis, e.ValueAxis);
        }

        /// <summary>
        /// Handles typed quick actions. "daily", "weekly" and "monthly" set the period. Any text is
        /// then tried as a KnownColor name, ignoring case: "red" recolours the selected widgets,
        /// and a "bg" prefix recolours every pane background instead, so "bgwhite" makes all panes
        /// white.
        /// </summary>
        private void _chartCtl_ShortCutTyped(object sender, ShortCutTypedEventArgs e)
        {
            if (e.ShortCut != null)
            {
                if (e.ShortCut == "daily")
                {
                    Chart.Period = Period.Daily;
                    UpdateButtonStates();
                    e.Matched = true;
                }
                if (e.ShortCut == "weekly")
                {
                    Chart.Period = Period.Weekly;
                    UpdateButtonStates();
                    e.Matched = true;
                }
                if (e.ShortCut == "monthly")
                {
                    Chart.Period = Period.Monthly;
                    UpdateButtonStates();
                    e.Matched = true;
                }

                try
                {
                    string kColor = e.ShortCut;

                    // The "bg" prefix is stripped before parsing, so "bgred" is parsed as "red".
                    // Text consisting of just "bg" leaves an empty name, which fails the parse.
                    if (e.ShortCut.StartsWith("bg"))
                    {
                        kColor = kColor.Substring(2);
                    }

                    // Enum.Parse throws ArgumentException for a name that is not a KnownColor,
                    // such as "daily". That exception is caught below, so the colour branch is
                    // skipped and Matched keeps the value set by the period checks.
                    Color color = Color.FromKnownColor((KnownColor)Enum.Parse(typeof(KnownColor), kColor, true));

                    if (e.ShortCut.StartsWith("bg"))
                    {
                        foreach (Pane pane in Chart.Panes)
                        {
                            pane.BackColor = color;
                        }

                        // A background change needs a full repaint, while a widget colour change
                        // only needs the temporary layer repainted.
                        ChartControl.InvalidateAll();
                    }
                    else
                    {
                        foreach (Widget widget in ChartControl.SelectedWidgets)
                        {
                            widget.Color = color;
                        }

                        ChartControl.InvalidateTemp();
                        UpdateButtonStates();
                    }

                    e.Matched = true;
                }
                catch (ArgumentException)
                {
                }
            }

            // Unmatched text stays visible in the status bar as a pending quick action. A matched
            // shortcut, or none at all, clears the status text.
            if (e.ShortCut != null && !e.Matched)
            {
                if (e.ShortCut != null)
                {
                    StatusText = "Quick Action: " + e.ShortCut;
                }
                else
                {
                    StatusText = "Quick Action: [type an action]";
                }
                return;
            }

            StatusText = null;
        }

        /// <summary>
        /// Offers Copy for a Security, a GenericSecurity, or a string that is either a single token
        /// of at most 20 characters without spaces or contains "symbols:". For example, "ABC" is
        /// accepted and "two words" is refused. A tree node is accepted only when its Tag, expected
        /// to be a SecurityGroup, yields at least one security.
        /// </summary>
        private void _chartCtl_DragOver(object sender, DragEventArgs e)
        {
            base.OnDragOver(e);

            if (e.Data.GetDataPresent(typeof(Security)))
            {
                e.Effect = e.Effect | DragDropEffects.Copy;
                return;
            }

            if (e.Data.GetDataPresent(typeof(GenericSecurity)))
            {
                e.Effect = e.Effect | DragDropEffects.Copy;
                return;
            }

            if (e.Data.GetDataPresent(typeof(string)))
            {
                string insertedSymbols = (string)e.Data.GetData(typeof(string));
                if ((insertedSymbols.IndexOf(" ") == -1 && insertedSymbols.Length <= 20) || insertedSymbols.IndexOf("symbols:") > -1)
                {
                    e.Effect = e.Effect | DragDropEffects.Copy;
                    return;
                }
            }

            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode node = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");
                if ((node.Tag as SecurityGroup).GetSecurities().Count > 0)
                {
                    e.Effect = e.Effect | DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Checks the drop in a fixed order: a recognised security replaces the chart symbol, a
        /// tree node adds its group's symbols, and a plain string either adds a list or becomes a
        /// new GenericSecurity.
        /// </summary>
        private void _chartCtl_DragDrop(object sender, DragEventArgs e)
        {
            base.OnDragDrop(e);

            if (e.Data.GetDataPresent(typeof(SymbolComboBox)) && (e.Data.GetData(typeof(SymbolComboBox)) == this))
            {
                return;
            }

            if (SecurityFactory.GetDroppedSecurityPresent(e.Data))
            {
                Security = SecurityFactory.GetDroppedSecurity(e.Data);
            }
            else if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode node = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");
                _appRoot.FormMDI.SymbolManager.addSymbolsToChart(node);
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                string insertedSymbols = (string)e.Data.GetData(typeof(string));
                if (insertedSymbols.IndexOf("symbols:") > -1)
                {
                    // For "symbols:A,B,C", splitting on ':' and taking the second part passes
                    // "A,B,C" to addSymbolsToChartByString.
                    addSymbolsToChartByString(insertedSymbols.Split(':')[1]);
                }
                else
                {
                    Security = new GenericSecurity((string)e.Data.GetData(typeof(string)));
                }
            }
        }

        /// <summary>
        /// Adds each comma-separated symbol to the price pane. Symbols normally overlay the main
        /// scale, and in percent mode they use the right scale. With the data source type tested
        /// below, a symbol must also pass isValidStock.
        /// </summary>
        public void addSymbolsToChartByString(string insertedSymbols)
        {
            var targetScaleType = TargetScale.Overlay;

            if (Chart.isPercentMode)
            {
                targetScaleType = TargetScale.Right;
            }

            string[] symbolList = insertedSymbols.Split(',');
            int i = 0;
            foreach (string s in symbolList)
            {
                var sec = new GenericSecurity(s);

                var dataSource = SourceManager.DataSource;

                if ((dataSource is CydeToDataSource) == false || DButils.isValidStock(s))
                {
                    var period = Chart.Period;
                    // The colour comes from the running count of accepted symbols, so symbols that
                    // already exist still use up a colour slot and a position.
                    var color = BelbeNix.Common.Utils.getColorByIndex(i);

                    if (!symbolExists(Chart.PricePane, s))
                    {
                        _appRoot.FormMDI.AddSymbolToChartPane(Chart, sec, Chart.PricePane, targetScaleType, period, color, false);
                    }

                    i++;

                    // Stops once the accepted count reaches maxSecAddedToChart. With a limit of 20
                    // and 25 valid symbols, the first 20 are handled, then the limit message is
                    // shown and the rest are dropped.
                    if (i >= BelbeNix.Common.Utils.maxSecAddedToChart)
                    {
                        _appRoot.FormMDI.SymbolManager.show20StocksLimitMessage();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only PricePlot widgets count, and the symbol comparison is an exact, case-sensitive
        /// string match against each plot's DataSet.Symbol.
        /// </summary>
        public bool symbolExists(ChartPane pane, string symbol)
        {
            bool val = false;

            foreach (Widget widget in pane.Widgets)
            {
                if (widget is PricePlot)
                {
                    if (((PricePlot)widget).DataSet.Symbol == symbol)
                    {
                        return true;
                    }
                }
            }

            return val;
        }

        private void _chartCtl_RequestSecurityChange(object sender, SecurityEventArgs e)
        {
            Security = e.Security;
        }

        private void _chartCtl_KeyDown(object sender, KeyEventArgs e)
        {
            _appRoot.FormMDI.SubControl_KeyDown(this, e);
        }

        private void _chartCtl_SaveChart(object sender, EventArgs e)
        {
            // The chart control asks for a save of the per-security IntelliCharts file, not of the
            // user's named chart file.
            SaveIntelliCharts();
        }

        private void _chartCtl_PlusIconClicked(object sender, EventArgs e)
        {
            using (FormInsertSymbol formInsertSymbol = new FormInsertSymbol(_appRoot,true))
            {
                formInsertSymbol.ShowDialog(this);
            }
        }

        private void _chartCtl_DisablePercentMode(object sender, EventArgs e)
        {
            // Turns percent mode off with empty arguments.
            _appRoot.FormMDI.PercentApplyChange(false, DateTime.MinValue, false, "");
        }

        public void _chartCtl_ApplyIntelliChartInfo(object sender, EventArgs e)
        {
            ApplyIntelliChartsInfo(Chart, Security, false);
        }

        public void _chartCtl_UpdateChartTimeRangeButtons(object sender, EventArgs e)
        {
            this.updateChartRangeButton();
        }

        private void _chartctl_BeforeShowToolTip(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Lets the main form veto tooltips for this chart.
            e.Cancel = !FormMDI.CanShowToolTip(this);
        }

        private void _chartctl_AfterShowToolTip(object sender, EventArgs e)
        {
            FormMDI.UpdateInfoWindowData(this, (ChartControl)sender, Point.Empty, DateTime.MinValue, 0, null, null);
        }

        private void _chartCtl_AfterWidgetPropChanged(object sender, ChartObjectChangedEventArgs e)
        {
            // Forwards property changes only when this form is the application's selected chart,
            // so inactive charts do not overwrite the main form's property display.
            if ((this == _appRoot.SelectedChartForm) && (Chart != null))
            {
                FormMDI.WidgetPropChanged(sender, e);
            }
        }

        /// <summary>
        /// Here the sender is the alert widget being deleted, not the chart control. Its Alert is
        /// removed from the controller so no orphaned alert stays active.
        /// </summary>
        private void _chartCtl_DeleteAlertLine(object sender, EventArgs e)
        {
            if (sender is AlertLineWidget)
            {
                Alert alertOb = (sender as AlertLineWidget).ContainedObject as Alert;
                if (alertOb != null)
                {
                    _appRoot.AlController.DeleteAlert(alertOb);
                }
            }
            else if (sender is AlertSlopeLineWidget)
            {
                Alert alertOb = (sender as AlertSlopeLineWidget).ContainedObject as Alert;
                if (alertOb != null)
                {
                    _appRoot.AlController.DeleteAlert(alertOb);
                }
            }
        }

        private void _chartCtl_VolumnPaneVisibleChanged(object sender, EventArgs e)
        {
            // Alerts are synced only when the volume pane becomes visible; hiding it triggers
            // nothing.
            if (_chartCtl.VolumePaneVisible)
            {
                FormMDI.AlController.SyncAlertInfo(Chart);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Dispatches a toolbar or menu command by name. "Popup", "ChartFavInd", "ChartFavTemplate"
        /// and "WatchList" names return early. Every other name, including "ChartPercent", falls
        /// through to the switch and then to the shared tail that clears pointerDate and refreshes
        /// the value-axis buttons.
        /// </summary>
        public void ItemClick(string itemName, object item)
        {
            // Context-menu copies of a command carry a "Context" suffix. Cutting at that point
            // maps them to the same case, so "ChartDeletePaneContext" runs "ChartDeletePane".
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }

            // Items whose name contains "buttonItem" are identified by their GlobalName instead.
            // This cast assumes such an item is a ButtonItem.
            if (itemName.IndexOf("buttonItem") > -1)
            {
                itemName = ((ButtonItem)item).GlobalName;
            }

            FormMDI formMDI = _appRoot.FormMDI;
            bool selected;

            ChartControl chartControl = ChartControl;
            Chart chart = Chart;
            ChartPane pane = chartControl.SelectedChartPane;
            // Axis commands act on the selected pane's time axis, or on the chart's own axis when
            // no chart pane is selected.
            TimeAxis timeAxis = pane == null ? chart.TimeAxis : pane.TimeAxis;

            if (itemName.StartsWith("ChartPercent"))
            {
                _appRoot.FormMDI.PromptPercent();
            }

            if (itemName.StartsWith("Popup"))
            {
                chartControl.ItemClick(itemName);
                return;
            }
            else if (itemName.StartsWith("ChartFavInd"))
            {
                BaseItem favBaseItem = (BaseItem)item;
                // A favourite indicator button stores the indicator's name in its Tooltip, and
                // that name preselects it in the insert dialog under the "Favorites" category.
                PromptInsertIndicator(favBaseItem.Tooltip, "Favorites", FormInsertIndicator.InsertIndicatorMode.IndicatorMode);
                return;
            }
            else if (itemName.StartsWith("ChartFavTemplate"))
            {
                BaseItem baseItem = item as BaseItem;

                if (baseItem != null)
                {
                    FavIcon favIcon = FavIcon.FromBaseItem(baseItem);

                    if (favIcon != null)
                    {
                        // The factory-default favourite builds a fresh default chart. Any other
                        // favourite applies the data stored on its icon.
                        if (favIcon == FavIcon.FactoryDefaultTemplateIcon)
                            ApplyTemplate(Chart.CreateDefault(), true);
                        else
                            ApplyTemplate(favIcon.Data, true);
                    }
                }
                return;
            }
            else if (itemName.StartsWith("WatchList"))
            {
                if (item is BaseItem)
                {
                    // Adding to a watch list needs both a WatchListGroup stored in the item's Tag
                    // and a chart security.
                    if (((BaseItem)item).Tag is WatchListGroup && Security != null)
                    {
                        AddToWatchList((WatchListGroup)((BaseItem)item).Tag);
                    }
                }
                return;
            }
            else
            {
                string EmailResult="";

                switch (itemName)
                {
                    // FormChart
                    case ("FormSave"):
                        SaveOrSaveAs();
                        break;
                    case ("FormSaveAs"):
                        PromptSaveAs();
                        break;
                    case ("FormPrint"):
                        Printing.PromptPrint(this, false);
                        break;
                    case ("FormPrintPreview"):
                        Printing.PromptPrintPreview(this);
                        break;
                    case ("FormPageSetup"):
                        Printing.PromptPageSetup(this);
                        break;
                    case ("FormPaste"):
                        ChartControl.FormPaste();
                        break;
                    case ("FormUndo"):
                        ChartControl.FormUndo();
                        break;
                    case ("FormRedo"):
                        Chart.CommandList.Redo();
                        break;
                    case ("FormChangeSymbol"):
                        PromptChangeSymbol();
                        break;
                    case ("GlobalSelectAll"):
                        ChartControl.GlobalSelectAll();
                        break;
                    case ("GlobalCopy"):
                        ChartControl.GlobalCopy();
                        break;
                    case ("GlobalDelete"):
                    case ("FormDelete"):
                        ChartControl.GlobalDeleteSelection();
                        break;
                    case ("GlobalSaveAsCSV"):
                        PromptSaveAsCsv();
                        break;
                    case ("GlobalFloatWindow"):
                        // Toggles between docked (parent is the main form) and floating (no
                        // parent).
                        MdiParent = MdiParent == null ? _appRoot.FormMDI : null;
                        break;
                    case ("ChartEmailTemplate"):
                        {
                            // GetTempFileName creates an empty .tmp file and returns its name.
                            // Appending ".bct" gives a new name for the template save to create.
                            // Saving with isRealSave false leaves FileName, TemplateFileName and
                            // the dirty flag unchanged.
                            String sTempFile = Path.GetTempFileName() + ".bct";

                            SaveChart(sTempFile, SaveChartType.PromptSaveTemplateOption, false);

                            EmailResult = "BULLCHARTS TIP\r\n" +
                                "\t\t\t\t\t\t\t\t\tSave this chart template to your hard disk in\r\n" +
                                "\t\t\t\t\t\t\t\t\tC:\\Program Files\\CydeTo\\BullCharts\\Templates\r\n" +
                                "\t\t\t\t\t\t\t\t\tthen you can open it in BullCharts.";

                            BelbeNix.Common.Utils.sendEmail("BullCharts template", EmailResult, sTempFile);
                        }
                        break;
                    case ("ChartEmailChart"):
                        {
                            String sTempFile = Path.GetTempFileName() + ".bc";

                            SaveChart(sTempFile, SaveChartType.PromptSaveChartOption, false);

                            EmailResult = "BULLCHARTS TIP\r\n" +
                                "\t\t\t\t\t\t\t\t\tSave this chart file to your hard disk,\r\n" +
                                "\t\t\t\t\t\t\t\t\tthen you can open it in BullCharts.";

                            BelbeNix.Common.Utils.sendEmail("BullCharts " + Security.Symbol + " chart", EmailResult, sTempFile);
                        }
                        break;
                    case ("ChartEmailImage"):
                        {
                            String tempFile = Path.GetTempFileName() + ".gif";

                            // Any failure to render or send the image is ignored. The message body
                            // here is still the empty EmailResult.
                            try
                            {
                                ChartControl.GetBitmap(true).Save(tempFile, ImageFormat.Gif);
                                BelbeNix.Common.Utils.sendEmail("BullCharts " + Security.Symbol + " image", EmailResult, tempFile);
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                        break;
                    case ("ChartTrainingMode"):
                        // A TrainingDate of DateTime.MaxValue means training mode is off. This
                        // toggles between off and the chart's default or last training date.
                        if (Chart.TrainingDate != DateTime.MaxValue)
                            Chart.TrainingDate = DateTime.MaxValue;
                        else
                            Chart.TrainingDate = Chart.DefaultOrLastTrainingDate();

                        break;
                    case ("ChartTrainingCenter"):
                        if (Chart.TrainingDate != DateTime.MaxValue )
                        {
                            Chart.TrainingDate = Chart.DefaultTrainingDate();
                        }
                        break;
                    case ("ChartTrainingShowMore"):
                        // The show-more and hide-more commands move the training widget one step
                        // forward or back, and do nothing when training is off.
                        if (Chart.TrainingDate != DateTime.MaxValue)
                        {
                            Chart.TrainingWidget.NudgeWidget(1, 0);
                        }
                        break;
                    case ("ChartTrainingHideMore"):
                        if (Chart.TrainingDate != DateTime.MaxValue)
                        {
                            Chart.TrainingWidget.NudgeWidget(-1, 0);
                        }
                        break;
                    case ("ChartTrainingAutoScroll"):
                        // In auto-scroll only the speed buttons are shown, and in manual mode only
                        // show-more and hide-more. The bar's layout is recalculated because
                        // changing visibility changes its size.
                        Chart.TrainingModeAutoScroll = !Chart.TrainingModeAutoScroll;
                        formMDI.SetItemChecked("ChartTrainingAutoScroll", Chart.TrainingModeAutoScroll);
                        formMDI.SetItemVisible("ChartTrainingIncreaseSpeed", Chart.TrainingModeAutoScroll);
                        formMDI.SetItemVisible("ChartTrainingDecreaseSpeed", Chart.TrainingModeAutoScroll);
                        formMDI.SetItemVisible("ChartTrainingShowMore", !Chart.TrainingModeAutoScroll);
                        formMDI.SetItemVisible("ChartTrainingHideMore", !Chart.TrainingModeAutoScroll);

                        Bar barTraining = formMDI.GetBar("barTraining");
                        if (barTraining != null)
                            barTraining.RecalcLayout();

                        break;
                    case ("ChartTrainingIncreaseSpeed"):
                        Chart.increaseAutoScrollSpeed();
                       break;
					 case ("ChartTrainingDecreaseSpeed"):
                        Chart.decreaseAutoScrollSpeed();
                       break;
                    case ("ChartSendBackward"):
                        chartControl.SendWidgetBackward();
                        break;
                    case ("ChartBringForward"):
                        chartControl.BringWidgetForward();
                        break;
                    case ("ChartSendToBack"):
                        chartControl.SendWidgetToBack();
                        break;
                    case ("ChartBringToFront"):
                        chartControl.BringWidgetToFront();
                        break;
                    case ("ChartMaximisePane"):
                        // Toggles maximising: a maximised pane is restored, otherwise the selected
                        // pane is maximised.
                        if (Chart.Panes.MaximisedPane != null)
                            Chart.Panes.MaximisedPane = null;
                        else
                            Chart.Panes.MaximisedPane = ChartControl.SelectedPane;

                        break;
                    case ("ChartAutoResizePanes"):
                        Chart.Panes.AutoResizePanes();
                        break;
                    case ("ChartMovePane"):
                        chartControl.PromptMovePane();
                        break;
                    case ("ChartDeletePane"):
                        chartControl.DeletePane();
                        UpdateButtonStates();
                        break;
                    case ("ChartNewPane"):
                        chartControl.AddNewPane();
                        break;
                    case ("ChartNewNotesPane"):
                        chartControl.ToggleNotesPane();
                        break;
                    case ("ChartIndicatorBuilder"):
                        using (FormInsertIndicator frm = new FormInsertIndicator(_appRoot,
                                   FormInsertIndicator.InsertIndicatorMode.BuilderMode))
                        {
                            frm.ShowDialog(this);
                            if (frm.FavoritesChanged)
                                FormMDI.UpdateIndicatorsToolbar();
                        }

                        break;
                    case ("ChartInsertIndicator"):
                        PromptInsertIndicator(null, null, FormInsertIndicator.InsertIndicatorMode.IndicatorMode);
                        break;
                    case ("ChartIndicatorToolbar"):
                        PromptInsertIndicator(null, null, FormInsertIndicator.InsertIndicatorMode.ToolbarMode);
                        break;
                    case ("ChartInsertSecurity"):
                    case ("ChartPopupInsertSecurity"):
                        // When the caller passes a symbol string instead of a menu item, the
                        // insert-symbol form is filled with it directly rather than shown as a
                        // dialog.
                        if (item is String)
                        {
                            FormInsertSymbol symbolDialog = new FormInsertSymbol(_appRoot,itemName == "ChartPopupInsertSecurity");
                            symbolDialog.fillForm((String)item, true);
                        }
                        else
                        {
                            using (FormInsertSymbol symbolDialog =
                                   new FormInsertSymbol(_appRoot,itemName == "ChartPopupInsertSecurity"))
                            {
                                symbolDialog.ShowDialog(this);
                            }
                        }
                        break;
                    case ("ChartMinimiseAllNotes"):
                        Chart.MinimiseAllNotes(true);
                        break;
                    case ("ChartShowAllNotes"):
                        Chart.MinimiseAllNotes(false);
                        break;
                    case ("ChartShowHiddenItems"):
                        Chart.ShowHiddenItems();
                        break;
                    case ("ChartViewVolumePane"):
                        Chart.VolumeVisible = !Chart.VolumeVisible;
                        UpdateButtonStates();
                        break;
                    case ("ChartViewNotesPane"):
                        Chart.ToggleNotesPane();
                        UpdateButtonStates();
                        break;
                    case ("ChartViewRightAxis"):
                        Chart.RightMargin.Visible = !Chart.RightMargin.Visible;
                        UpdateButtonStates();
                        break;
                    case ("ChartViewLeftAxis"):
                        Chart.LeftMargin.Visible = !Chart.LeftMargin.Visible;
                        UpdateButtonStates();
                        break;
                    case ("ChartViewTimeAxis"):
                        Chart.ToggleTimePane();
                        UpdateButtonStates();
                        break;
                    case ("ChartDeleteAll"):
                        PromptDeleteAll();
                        break;
                    case ("ChartInfoWindow"):
                        formMDI.ToggleInfoWindow();
                        break;
                    case ("ChartWatchListReportWindow"):
                        formMDI.ToggleWatchListReportWindow();
                        break;
                    case ("ChartCrosshair"):
                        // The toggled crosshair state is copied to every open chart form, so all
                        // charts show or hide the crosshair together.
                        selected = formMDI.ToggleButton("ChartCrosshair");

                        foreach (Form c in formMDI.MdiChildrenEx)
                        {
                            if (c is FormChart)
                            {
                                ((FormChart)c).ChartControl.Crosshair = selected;
                            }
                        }
                        break;
                    case ("ChartToggleGrid"):
                        selected = formMDI.ToggleButton("ChartToggleGrid");
                        Chart.ShowGrid(selected);
                        break;
                    case ("ChartZoomTimeIn"):
                        // The zoom state is stored before each time-axis zoom or fit, so
                        // ChartUndoZoom can return to it.
                        chartControl.SetUndoZoom();
                        timeAxis.ZoomIn();
                        break;
                    case ("ChartZoomTimeOut"):
                        chartControl.SetUndoZoom();
                        timeAxis.ZoomOut();
                        break;
                    case ("ChartMoveRight"):
                        timeAxis.MoveRight();
                        break;
                    case ("ChartMoveLeft"):
                        timeAxis.MoveLeft();
                        break;
                    case ("ChartGotoStart"):
                        timeAxis.MoveStart();
                        break;
                    case ("ChartGotoEnd"):
                        timeAxis.MoveEnd();
                        break;
                    case ("ChartFitToWindow"):
                        chartControl.SetUndoZoom();
                        chartControl.BestFitTime();
                        break;
                    case ("ChartAutoScroll"):
                        selected = formMDI.ToggleButton("ChartAutoScroll");
                        timeAxis.AutoScroll = selected;
                        break;
                    case ("ChartUndoZoom"):
                        if (chartControl == null) break;
                        chartControl.UndoZoom();
                        break;
                    case ("ChartShowWeekends"):
                        timeAxis.ShowWeekends = !Chart.TimeAxis.ShowWeekends;
                        UpdateButtonStates();
                        break;
                    case ("ChartShowAfterHours"):
                        timeAxis.ShowAfterHours = !Chart.TimeAxis.ShowAfterHours;
                        UpdateButtonStates();
                        break;
                    case ("ChartValueAxisTopUp"):
				        // The direction flags differ per command: top-up passes false and top-down
				        // true, while bottom-up passes true and bottom-down false.
				        // UpdateValueAxisButtonStates queries the same flags.
				        chartControl.ScaleTopPercenPadding(false);
                        break;
                    case ("ChartValueAxisTopDown"):
                        chartControl.ScaleTopPercenPadding(true);
                        break;
                    case ("ChartValueAxisBottomUp"):
                        chartControl.ScaleBottomPercenPadding(true);
                        break;
                    case ("ChartValueAxisBottomDown"):
                        chartControl.ScaleBottomPercenPadding(false);
                        break;
                    case ("ChartWidgetProps"):
                        // The properties dialog opens only when exactly one widget is selected;
                        // with zero or several, the command does nothing.
                        if (ChartControl.SelectedWidgets.Count != 1)
                        {
                            break;
                        }

                        Widget activeWidget = (Widget)ChartControl.SelectedWidgets.GetAny();

                        activeWidget.ShowProperties(this);
                        break;
                    case ("ChartRightAxisProps"):
                        if (pane == null)
                        {
                            break;
                        }

                        pane.RightAxisPainter.ShowProperties(this);
                        UpdateButtonStates();
                        break;
                    case ("ChartLeftAxisProps"):
                        if (pane == null)
                        {
                            break;
                        }

                        pane.LeftAxisPainter.ShowProperties(this);
                        UpdateButtonStates();
                        break;
                    case ("ChartTimeAxisProps"):
                        chart.TimeAxis.ShowProperties(this);
                        UpdateButtonStates();
                        break;
                    case ("ChartTimeAxisMargin"):
                        chart.TimeAxis.ChangeSpaceToRight(this);
                        UpdateButtonStates();
                        break;
                    case ("ChartPopupPaneProps"):
                    case ("ChartRibbonProps"):
                    case ("ChartPaneProps"):
                    case ("ChartNotesPaneProps"):
                        if (ChartControl.SelectedPane == null)
                        {
                            break;
                        }

                        ChartControl.SelectedPane.ShowProperties(this);
                        break;
                    case ("ChartChartProps"):
                        chart.ShowProperties(this);
                        break;
                    case ("ChartSaveAsTemplate"):
                        PromptSaveAsTemplate();
                        break;
                    case ("ChartSaveAsImage"):
                        PromptSaveAsImage();
                        break;
                    case ("ChartApplyTemplate"):
                        PromptApplyTemplate();
                        UpdateButtonStates();
                        break;
                    case ("ChartSetDefaultTemplate"):
                        PromptSetDefaultTemplate();
                        break;
                    case ("ChartTemplateToolbar"):
                        using (FormTemplateToolbar formTemplateToolbar = new FormTemplateToolbar(_appRoot))
                        {
                            formTemplateToolbar.ShowDialog(this);
                        }
                        break;
                    case ("ChartClearCache"):
                        // Clears the stored data for the current symbol and then tells the main
                        // form that chart data changed, so it is reloaded.
                        BullStore.ClearCache(Security.Symbol);
                        _appRoot.FormMDI.ChartDatabaseUpdated();
                        break;
                    case ("ChartRefresh"):
                        // A MetaStockSecurity chart triggers the main form's full database
                        // refresh. Any other security refreshes only chart data.
                        if (Chart.PrimaryDataSet.Security is MetaStockSecurity)
                        {
                            _appRoot.FormMDI.DatabaseUpdated();
                        }
                        else
                        {
                            _appRoot.FormMDI.ChartDatabaseUpdated();
                        }
                        break;
                    case ("ChartStackIndicators"):
                        // While a pane is maximised, the first press only restores it. A second
                        // press then switches the indicator view mode.
                        if (Chart.Panes.MaximisedPane != null)
                        {
                            Chart.Panes.MaximisedPane = null;
                            break;
                        }

                        chartControl.ChangeIndicatorViewMode();
                        UpdateButtonStates();
                        break;
                    case ("ChartAutoScale"):
                        chartControl.AutoScale = formMDI.ToggleButton("ChartAutoScale");
                        break;
                    case ("ChartRepeatWidget"):
                        _appRoot.FormMDI.RepeatMode = !_appRoot.FormMDI.RepeatMode;
                        break;
                }
            }

            // Shared tail: clears the remembered pointer date and re-evaluates which value-axis
            // padding buttons are enabled.
            _chartCtl.pointerDate = DateTime.MinValue;

            UpdateValueAxisButtonStates();
        }

        /// <summary>
        /// A floating window receives no main-form shortcuts, so it routes them itself: "formchild"
        /// commands go to ItemClick and "formmdi" commands go to the main form. A docked window
        /// handles only refresh and tab switching here.
        /// </summary>
        private void _chartctl_SysShortCutKeyPressed(object sender, ShortCutKeyEventArgs e)
        {
            if (MdiParent == null)
            {
                BaseItem baseItem = FormMDI.GetItem(e.Name);
                if (baseItem != null)
                {
                    if (e.Level == "formchild")
                    {
                        ItemClick(e.Name, baseItem);
                    }
                    else if (e.Level == "formmdi")
                    {
                        FormMDI.FormChild_SysShortCutKeyPressed(baseItem);
                    }
                }
            }
            else
            {
                if (e.Name.Equals("ChartRefresh"))
                {
                    BaseItem baseItem = FormMDI.GetItem(e.Name);

                    if ((baseItem != null) && (e.Level == "formchild"))
                    {
                        ItemClick(e.Name, baseItem);
                    }
                }
                else if (e.Name.Equals("PrevTab"))
                {
                    FormMDI.changeTab(false);
                }
                else if (e.Name.Equals("NextTab"))
                {
                    FormMDI.changeTab(true);
                }
            }
        }

        /// <summary>
        /// Visitor used after a tool is chosen. When the clicked item sits inside a "WidgetGroup"
        /// dropdown, the group button takes the child's image, text and tooltip and becomes
        /// checked, so the group shows the last tool chosen.
        /// </summary>
        private void UpdateWidgetGroupButton(BaseItem item)
        {
            if (item is ButtonItem && item.Parent is ButtonItem && item.Parent.Name.StartsWith("WidgetGroup"))
            {
                ButtonItem childItem = (ButtonItem)item;
                ButtonItem parentItem = (ButtonItem)item.Parent;
                parentItem.ImageIndex = childItem.ImageIndex;
                parentItem.Text = item.Text;
                parentItem.Tooltip = item.Tooltip;
                parentItem.Checked = true;
            }
        }

        /// <summary>
        /// Arms a drawing or mouse tool. Any drawing in progress is abandoned, a group button is
        /// resolved to one of its children, the buttons are reset and the chosen one checked, and a
        /// new unplaced widget prototype is handed to the main form's mouse mode.
        /// </summary>
        public void WidgetItemClicked(ButtonItem item)
        {
            if (item == null)
            {
                return;
            }

            if (_chartCtl != null)
            {
                _chartCtl.ClearContinueDrawing();
                _chartCtl.DragMode = DragMode.None;
                _chartCtl.AddingSwingLineWidget = false;
            }

            if (item.Name == "WidgetZoomBox" && ChartControl.DragMode == DragMode.ZoomBox)
            {
                item = FormMDI.GetButton("WidgetSelectArrow");
            }

            string name = item.Name;

            // A group button stands for the child whose ImageIndex matches its own, which
            // UpdateWidgetGroupButton copied from the last tool used. If several children match,
            // the last one wins. If none match, nothing is armed.
            if (name.StartsWith("WidgetGroup"))
            {
                ButtonItem groupItem = item;
                item = null;

                foreach (ButtonItem childItem in groupItem.SubItems)
                {
                    if (groupItem.ImageIndex == childItem.ImageIndex)
                    {
                        item = childItem;
                    }
                }

                if (item == null)
                {
                    return;
                }

                name = item.Name;
            }

            FormMDI.ResetWidgetButtons(false);
            item.Checked = true;
            FormMDI.VisitAllItems(item.Name, false, UpdateWidgetGroupButton);

            Widget widget = null;

            switch (name)
            {
                case ("WidgetLineInterval"):
                    widget = new LineWidget();
                    break;
                case ("WidgetLineRay"):
                    widget = new LineRayWidget();
                    break;
                case ("WidgetLineInfinite"):
                    widget = new InfiniteLineWidget();
                    break;
                case ("WidgetLineVert"):
                    widget = new VertLineWidget();
                    break;
                case ("WidgetLineHorz"):
                    widget = new HorzLineWidget();
                    break;
                case ("WidgetLineCrossHair"):
                    widget = new CrossHairWidget();
                    break;
                case ("WidgetLineParallel"):
                    widget = new ParallelLinesWidget();
                    break;
                case ("WidgetLineSemiLog"):
                    widget = new SemiLogLineWidget();
                    break;
                case ("WidgetLineTrendBand"):
                    widget = new TrendBandWidget();
                    break;
                case ("WidgetSwingLine"):
                    widget = new SwingLineWidget();
                    break;
                case ("WidgetSwingTrendBand"):
                    widget = new SwingTrendBandWidget();
                    break;
                case ("WidgetRectangle"):
                    widget = new RectangleWidget();
                    break;
                case ("WidgetEllipse"):
                    widget = new EllipseWidget();
                    break;
                case ("WidgetTriangle"):
                    widget = new TriangleWidget();
                    break;
                case ("WidgetSineWave"):
                    widget = new SineWaveWidget();
                    break;
                case ("WidgetParabola"):
                    widget = new ParabolaWidget();
                    break;
                case ("WidgetEllipseHalf"):
                    widget = new EllipseHalfWidget();
                    break;
                case ("WidgetEllipseQuarter"):
                    widget = new EllipseQuarterWidget();
                    break;
                case ("WidgetFibArcs"):
                    widget = new ArcsWidget("Fibonacci Arcs", false, "Mini Fibonacci",
                        new LevelCollection(LevelCollection.MiniFibLevels));
                    break;
                case ("WidgetFibFan"):
                    widget = new FanWidget("Fibonacci Fan", "Mini Fibonacci",
                        new LevelCollection(LevelCollection.MiniFibLevels));
                    break;
                case ("WidgetFibRetracement"):
                    widget = new PriceRetracementWidget("Fibonacci Retracement", "Fibonacci",
                        new LevelCollection(LevelCollection.FibLevels, true));
                    break;
                case ("WidgetFibTimeZones"):
                    widget = new FibonacciTimeZonesWidget();
                    break;
                case ("WidgetFibCircles"):
                    widget = new ArcsWidget("Fibonacci Circles", true, "Mini Fibonacci",
                        new LevelCollection(LevelCollection.MiniFibLevels));
                    break;
                case ("WidgetFibSpiral"):
                    widget = new SpiralWidget();
                    break;
                case ("WidgetFischersEllipse"):
                    widget = new FischersEllipseWidget();
                    break;
                case ("WidgetGannFan"):
                    widget = new GannFanWidget();
                    break;
                case ("WidgetGannLine"):
                    widget = new GannLineWidget();
                    break;
                case ("WidgetGannSquare"):
                    widget = new GannSquareWidget();
                    break;
                case ("WidgetGannGrid"):
                    widget = new GannGridWidget();
                    break;
                case ("WidgetGannRetracement"):
                    widget = new PriceRetracementWidget("Gann Retracement", "Gann",
                        new LevelCollection(LevelCollection.GannLevels, false));
                    break;
                case ("WidgetGannAngle"):
                    widget = new AngleLineWidget();
                    break;
                case ("WidgetRangeInfo"):
                    widget = new RangeInfoWidget();
                    break;
                case ("WidgetCompoundCandle"):
                    widget = new CompoundCandleWidget();
                    break;
                case ("WidgetQuadrantLevels"):
                    widget = new QuadrantWidget();
                    break;
                case ("WidgetTironeLevels"):
                    widget = new TironeLevelsWidget();
                    break;
                case ("WidgetLinearRegression"):
                    widget = new LinearRegressionWidget(LinearRegressionWidget.ChannelType.Linear);
                    break;
                case ("WidgetRaffRegression"):
                    widget = new LinearRegressionWidget(LinearRegressionWidget.ChannelType.Raff);
                    break;
                case ("WidgetStdDevChannel"):
                    widget = new LinearRegressionWidget(LinearRegressionWidget.ChannelType.StdDev);
                    break;
                case ("WidgetStdErrChannel"):
                    widget = new LinearRegressionWidget(LinearRegressionWidget.ChannelType.StdError);
                    break;
                case ("WidgetTimeRuler"):
                    widget = new HorzRulerWidget();
                    break;
                case ("WidgetValueRuler"):
                    widget = new VertRulerWidget(false);
                    break;
                case ("WidgetPercentRuler"):
                    widget = new VertRulerWidget(true);
                    break;
                case ("WidgetTrendRuler"):
                    widget = new TrendRulerWidget();
                    break;
                case ("WidgetTimeExtension"):
                    widget = new TimeExtensionWidget(LevelStyle.PriceTime, "Quadrants",
                        new LevelCollection(LevelCollection.QuadLevels, true));
                    break;
                case ("WidgetTimeRetracement"):
                    widget = new TimeExtensionWidget(LevelStyle.Time, "Quadrants",
                        new LevelCollection(LevelCollection.QuadLevels, true));
                    break;
                case ("WidgetPriceExtension"):
                    widget = new PriceExtensionWidget("Quadrants",
                        new LevelCollection(LevelCollection.QuadLevels, true));
                    break;
                case ("WidgetPriceRetracement"):
                    widget = new PriceRetracementWidget("Price Retracement", "Quadrants",
                        new LevelCollection(LevelCollection.QuadLevels, true));
                    break;
                case ("WidgetPriceTimeLabel"):
                    widget = new PriceTimeLabelWidget();
                    break;
                case ("WidgetTimeSeries"):
                    widget = new TimeSeriesWidget("Fibonacci", new LevelCollection(LevelCollection.AbsFibLevels, false));
                    break;
                case ("WidgetConcentricCircles"):
                    widget = new ArcsWidget("Concentric Circles", true, "Quadrants",
                        new LevelCollection(LevelCollection.QuadLevels, true));
                    break;
                case ("WidgetSingleCycle"):
                    widget = new CycleWidget();
                    break;
                case ("WidgetCycleLines"):
                    widget = new CycleLinesWidget();
                    break;
                case ("WidgetCycleAnalysis"):
                    widget = new CycleAnalysisWidget();
                    break;
                case ("WidgetCountBackLines"):
                    widget = new CountBackWidget();
                    break;
                case ("WidgetSpeedResistanceLines"):
                    widget = new FanWidget("Speed & Resistance Lines", "Thirds",
                        new LevelCollection(LevelCollection.SRLevels));
                    break;
                case ("WidgetWormaldTriangle"):
                    widget = new WormaldTriangleWidget();
                    break;
                case ("WidgetIcon"):
                    FormMDI.ShowIconPalette();
                    // The icon tool opens the icon palette and takes the character currently
                    // chosen there.
                    widget = new IconTextWidget { Char = FormMDI.IconChar };
                    break;
                case ("WidgetAndrewsPitchfork"):
                    widget = new AndrewsPitchForkWidget();
                    break;
                case ("WidgetText"):
                    widget = new TextWidget();
                    break;
                case ("WidgetAlert"):
                    // Both alert tools start from a default alert for the chart's symbol with a
                    // value of 0.
                    widget = new AlertLineWidget(Alert.BuildDefaultAlert(Chart.Symbol, 0D));
                    break;
                case ("WidgetSlopeLineAlert"):
                    widget = new AlertSlopeLineWidget(Alert.BuildDefaultAlert(Chart.Symbol, 0D));
                    break;

                // The select arrow and the zoom box set only the mouse mode and return, so no
                // widget is created. Clicking the zoom box while it is already active resets the
                // tool buttons.
                case ("WidgetSelectArrow"):
                    FormMDI.SetMouseMode(new MouseMode(DragMode.None), item);
                    return;
                case ("WidgetZoomBox"):
                    if (FormMDI.MouseMode.DragMode == DragMode.ZoomBox)
                    {
                        FormMDI.ResetWidgetButtons(true);
                    }
                    else
                    {
                        FormMDI.SetMouseMode(new MouseMode(DragMode.ZoomBox), item);
                    }

                    return;
            }

            if (widget != null)
            {
                // In repeat mode, or while the colour box has focus, the new widget takes the
                // toolbar colour. Otherwise the toolbar colour changes to the widget's default
                // colour.
                if (FormMDI.RepeatMode || FormMDI.ControlManager.ColorBoxContainsFocus)
                {
                    widget.Color = FormMDI.ControlManager.Color;
                }
                else
                {
                    FormMDI.ControlManager.Color = widget.Color;
                }
            }

            // Names that match no case leave widget null, and the mouse mode is still set with
            // that null widget.
            FormMDI.SetMouseMode(new MouseMode(widget), item);
        }

        /// <summary>
        /// Each entry becomes a horizontal line on the price pane's default value axis. A line
        /// whose key already exists is removed and replaced. Keys missing from the new input keep
        /// their old lines. For example, a call with Entry and Stop followed by a call with only
        /// Entry moves Entry and leaves Stop in place.
        /// </summary>
        public void UpdateTradeCalculatorLines(Dictionary<string, decimal> lines)
        {
            foreach (KeyValuePair<string, decimal> entry in lines)
            {
                HorzLineWidget line = new HorzLineWidget(Convert.ToDouble(entry.Value), entry.Key);
                line.ValueAxis = _chartCtl.Chart.PricePane.ValueAxes.DefaultAxis;

                if (tradeCalculatorLines.ContainsKey(entry.Key))
                {
                    _chartCtl.Chart.PricePane.Widgets.Remove(tradeCalculatorLines[entry.Key]);
                    tradeCalculatorLines[entry.Key] = line;
                }
                else
                {
                    tradeCalculatorLines.Add(entry.Key, line);
                }

                _chartCtl.Chart.PricePane.Widgets.Add(line);
            }

            _chartCtl.Chart.Invalidate();
        }

        public void drawCrossHairByValues(double value, DateTime dt)
        {
            // Sets the crosshair to the given value and time, then repaints only the temporary
            // layer where the crosshair is drawn.
            _chartCtl.crosshairDateTime = dt;
            _chartCtl.crosshairValue = value;
            _chartCtl.InvalidateTemp();
        }

        public void UpdateTradeCalculatorLines(decimal entry, decimal target, decimal stopLoss, decimal breakEven)
        {
            // Only one planner widget exists at a time. The old one is removed only if it is still
            // on the pane, since the user may already have deleted it.
            if (_tradePlannarWidget != null)
                if (_chartCtl.Chart.PricePane.Widgets.IndexOf(_tradePlannarWidget) >= 0)
                    _chartCtl.Chart.PricePane.Widgets.Remove(_tradePlannarWidget);

            _tradePlannarWidget = new TradePlannarWidget(Convert.ToDouble(entry), Convert.ToDouble(target),
                                                       Convert.ToDouble(stopLoss), Convert.ToDouble(breakEven));
            _tradePlannarWidget.ValueAxis = _chartCtl.Chart.PricePane.ValueAxes.DefaultAxis;
            _chartCtl.Chart.PricePane.Widgets.Add(_tradePlannarWidget);
            _chartCtl.Chart.Invalidate();
        }

        /// <summary>
        /// Decides whether an item is shown for this form, using the same name normalisation as
        /// ItemClick. Every "Chart" and "Widget" item is visible. Form items are visible only if
        /// listed as true below. Every other name, including unlisted Form items, is hidden.
        /// </summary>
        public bool CanSeeItem(string itemName, object item)
        {
            if (itemName.IndexOf("Context") > -1)
            {
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            }

            if (itemName.IndexOf("buttonItem") > -1 && item is ButtonItem)
            {
                itemName = ((ButtonItem)item).GlobalName;
            }

            if (itemName.StartsWith("Chart"))
            {
                return true;
            }

            if (itemName.StartsWith("Widget"))
            {
                return true;
            }

            if (itemName.StartsWith("Form"))
            {
                switch (itemName)
                {
                    case ("FormMenuEdit"):
                    case ("FormMenuFormat"):
                    case ("FormMenuInsert"):
                    case ("FormExport"):
                        return true;
                    case ("FormSave"):
                    case ("FormSaveAs"):
                    case ("FormChangeSymbol"):
                    case ("GlobalCopy"):
                    case ("GlobalDelete"):
                    case ("GlobalSelectAll"):
                    case ("FormUndo"):
                    case ("FormRedo"):
                    case ("FormPaste"):
                    case ("FormPrint"):
                    case ("FormPrintPreview"):
                    case ("FormPageSetup"):
                    case ("FormSaveAsCSV"):
                        return (true);
                    case ("FormCut"):
                    case ("GlobalCreateAsWatchList"):
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The main form's toolbar is shared by all child windows, so only the active MDI child or
        /// the selected form may write to it. Any other chart returns at once.
        /// </summary>
        public void UpdateButtonStates()
        {
            if (_appRoot.FormMDI.ActiveMdiChild != this && _appRoot.SelectedForm != this)
            {
                return;
            }

            FormMDI formMDI = FormMDI;
            Chart chart = Chart;
            ChartControl chartControl = ChartControl;
            TimeAxis timeAxis = (chartControl.SelectedPane == null ? chart.TimeAxis : chartControl.SelectedPane.TimeAxis);
            ControlManager controlManager = formMDI.ControlManager;
            Widget widget = chartControl.SelectedWidgets.GetAny() as Widget;
            bool hasNotes = chartControl.AnyWidgetsFound(typeof(TextWidget));
            bool isTraining = chart.TrainingDate != DateTime.MaxValue;

            // Widens the training date limits so that they include the current training date. For
            // example, a training date earlier than the axis start becomes the new minimum. Any
            // failure leaves the previous limits in place.
            if (isTraining)
            {
                // widen the allowed training date range so that it includes the current training date
                try
                {
                    DateTime grossMin = chart.TimeAxis.StartTimeBoundary;
                    DateTime grossMax = chart.TimeAxis.EndTimeBoundary;

                    if (chart.TrainingDate < grossMin)
                    {
                        grossMin = chart.TrainingDate;
                    }
                    if (chart.TrainingDate > grossMax)
                    {
                        grossMax = chart.TrainingDate;
                    }

                    controlManager.MinTrainingDate = grossMin;
                    controlManager.MaxTrainingDate = grossMax;

                    controlManager.TrainingDate = chart.TrainingDate;
                }
                catch
                {
                }
            }

            controlManager.TrainingDateEnabled = isTraining;
            formMDI.SetItemChecked("ChartPercent", chart.isPercentMode);
            formMDI.SetItemChecked("ChartTrainingMode", isTraining);
            formMDI.SetItemEnabled("ChartTrainingDate", isTraining);
            formMDI.SetItemEnabled("ChartTrainingShowMore", isTraining);
            formMDI.SetItemEnabled("ChartTrainingHideMore", isTraining);
            formMDI.SetItemEnabled("ChartTrainingCenter", isTraining);
            formMDI.SetItemEnabled("ChartTrainingAutoScroll", isTraining);
            formMDI.SetItemEnabled("ChartMinimiseAllNotes", hasNotes);
            formMDI.SetItemEnabled("ChartShowAllNotes", hasNotes);
            formMDI.EnablePeriodBar(true);

            formMDI.SetItemVisible("ChartTrainingIncreaseSpeed", chart.TrainingModeAutoScroll);
            formMDI.SetItemVisible("ChartTrainingDecreaseSpeed", chart.TrainingModeAutoScroll);
            formMDI.SetItemVisible("ChartTrainingShowMore", !chart.TrainingModeAutoScroll);
            formMDI.SetItemVisible("ChartTrainingHideMore", !chart.TrainingModeAutoScroll);

            // The bar's layout is recalculated only when the checked state of auto-scroll is about
            // to change, since that changes which buttons are visible.
            if (formMDI.GetItemChecked("ChartTrainingAutoScroll", false) != chart.TrainingModeAutoScroll)
            {
                Bar barTraining = formMDI.GetBar("barTraining");
                barTraining?.RecalcLayout();
            }

            formMDI.SetItemChecked("ChartTrainingAutoScroll", chart.TrainingModeAutoScroll);
            formMDI.SetItemChecked("ChartAutoScale", chartControl.AutoScale);
            formMDI.SetItemChecked("ChartViewRightAxis", chart.RightMargin.Visible);
            formMDI.SetItemChecked("ChartViewLeftAxis", chart.LeftMargin.Visible);
            formMDI.SetItemChecked("ChartViewTimeAxis", chart.TimePane != null);
            formMDI.SetItemChecked("ChartViewVolumePane", chart.VolumeVisible);
            formMDI.SetItemChecked("ChartViewNotesPane", chart.NotesPaneVisible);
            formMDI.SetItemChecked("ChartToggleGrid", timeAxis.ShowMajorGridLines);
            formMDI.SetItemChecked("ChartShowWeekends", timeAxis.ShowWeekends);
            formMDI.SetItemChecked("ChartShowAfterHours", timeAxis.ShowAfterHours);
            // Auto-scroll is shown as checked, and is enabled, only for intraday periods.
            formMDI.SetItemChecked("ChartAutoScroll", timeAxis.AutoScroll && PeriodInfo.IsIntraDay(timeAxis.Period));
            formMDI.SetItemChecked("PaneSyncSymbol", chart.SyncSymbol);

           formMDI.SetItemEnabled("ChartAutoScroll", PeriodInfo.IsIntraDay(timeAxis.Period));
            formMDI.SetItemEnabled("ChartUndoZoom", chartControl.UndoZoomAvailable);
            formMDI.SetItemEnabled("ChartDeletePane",
                chartControl.SelectedPane != null && chartControl.SelectedPane.Removable);
            formMDI.SetItemEnabled("ChartPaneProps",
                chartControl.SelectedPane != null && !(chartControl.SelectedPane is TimeAxisPane));
            formMDI.SetItemEnabled("ChartShowHiddenItems", chart.HasHiddenItems());
            formMDI.SetItemEnabled("ChartWidgetProps", chartControl.SelectedWidgets.Count == 1);
            // With exactly one widget selected, the menu text names it, for example "Text
            // Properties...". Otherwise it reads "Selected Object...".
            formMDI.SetItemText("ChartWidgetProps", chartControl.SelectedWidgets.Count == 1
                ? widget.Name + " Properties..." : "Selected Object...");

            UpdateValueAxisButtonStates();

            formMDI.SetItemEnabled("GlobalPopupAddToWatchList", true);
            formMDI.SetItemEnabled("GlobalDelete", widget != null && widget.Removable);
            formMDI.SetItemEnabled("FormDelete", widget != null && widget.Removable);
            formMDI.SetItemEnabled("FormCut", false);
            formMDI.SetItemEnabled("FormPaste", true);
            formMDI.SetItemEnabled("GlobalCopy", true);
            formMDI.SetItemEnabled("GlobalSelectAll", true);
            formMDI.SetItemEnabled("FormPrint", true);
            formMDI.SetItemEnabled("FormPrintPreview", true);
            formMDI.SetItemEnabled("FormPageSetup", true);

            // Percent mode disables every "Widget" tool and indicator insertion. Leaving percent
            // mode enables them again.
            if (!chart.isPercentMode)
            {
                formMDI.VisitAllItems("Widget", true, formMDI.VisitorEnable);
                formMDI.SetItemEnabled("ChartInsertIndicator", true);
            }
            else
            {
                formMDI.VisitAllItems("Widget", true, formMDI.VisitorDisable);
                formMDI.SetItemEnabled("ChartInsertIndicator", false);
            }

            formMDI.SetItemChecked("ChartStackIndicators",
                chart.IndicatorDisplayMode == IndicatorViewMode.Multi);

            if (SelectedPane is RibbonPane)
            {
                formMDI.SetItemText("ChartPaneProps", "Ribbon Pane...");
                formMDI.SetItemToolTip("ChartPaneProps", "Ribbon Pane Properties");
            }
            else
            {
                formMDI.SetItemText("ChartPaneProps", "Pane...");
                formMDI.SetItemToolTip("ChartPaneProps", "Pane Properties");
            }

            // The first scan results window linked to this chart controls the flip buttons. While
            // flipping is running all three are enabled; otherwise only flip is enabled, and only
            // when the grid has results.
            var scanResults = formMDI.FindChartLinkedScan(this);

            if (scanResults.Count > 0)
            {
                FormScanResults formScanResults = (FormScanResults)scanResults[0];

                if (formScanResults.FlipperRunning)
                {
                    formMDI.SetItemEnabled("ScanFlipResults", true);
                    formMDI.SetItemEnabled("ScanFlipResultsFaster", true);
                    formMDI.SetItemEnabled("ScanFlipResultsSlower", true);
                }
                else
                {
                    formMDI.SetItemEnabled("ScanFlipResults", formScanResults.GridHasResult);
                    formMDI.SetItemEnabled("ScanFlipResultsFaster", false);
                    formMDI.SetItemEnabled("ScanFlipResultsSlower", false);
                }
            }

            if (_appRoot.SelectedWidget != null)
            {
                // The toolbar takes the selected widget's colour and thickness unless the widget
                // has level lines in more than one colour, where a single colour would be
                // misleading.
                if (!(_appRoot.SelectedWidget is IPropertyLevels) ||
                    ((IPropertyLevels)_appRoot.SelectedWidget).LevelCollection.AllColorsSame())
                {
                    controlManager.Color = _appRoot.SelectedWidget.Color;
                    controlManager.Thickness = _appRoot.SelectedWidget.Thickness;
                }
            }

            controlManager.Period = chart.Period;
            controlManager.HasIntraday = chart.Security.SupportsIntradayIntervals;
            formMDI.updateBarPeriod();

            // The plot-style controls follow the selected plot. An indicator uses its default
            // selection, a styled plot uses itself, and with nothing selected the primary price
            // plot is used. That plot's period and security then replace the chart values set just
            // above.
            Plot plot = _appRoot.SelectedPlot;
            StyledPlot selectedStyledPlot = null;

            if (plot is IndicatorPlot)
            {
                selectedStyledPlot = ((IndicatorPlot)plot).DefaultSelection as StyledPlot;
            }
            else if (plot is StyledPlot)
            {
                selectedStyledPlot = (StyledPlot)plot;
            }
            else if (_appRoot.SelectedWidget == null)
            {
                selectedStyledPlot = chart.PrimaryPricePlot;
            }

            if (selectedStyledPlot != null)
            {
                controlManager.PlotStyleEnabled = true;
                PlotStyle plotStyle = selectedStyledPlot.PlotStyle;
                controlManager.SetPlotStyleList(selectedStyledPlot);
                controlManager.PlotStyle = plotStyle;
                controlManager.Period = selectedStyledPlot.Period;
                controlManager.Security = selectedStyledPlot.DataSet.Security;
            }
            else
            {
                controlManager.PlotStyleEnabled = false;
            }

            controlManager.ChartControlsEnabled = true;

            // When this chart's holiday setting differs from the process-wide flag, the flag is
            // updated and the data reloaded so bars are rebuilt under the new setting.
            if (chart.TimeAxis.ShowHolidays != BelbeNix.Common.Utils.ShowHolidays)
            {
                BelbeNix.Common.Utils.ShowHolidays = chart.TimeAxis.ShowHolidays;
                DatabaseUpdated();
            }
        }

        /// <summary>
        /// Enables three of the value-axis padding buttons by asking the chart control whether each
        /// move is possible, using the same flags that ItemClick passes.
        /// </summary>
        private void UpdateValueAxisButtonStates()
        {
            if (FormMDI != null && ChartControl != null)
            {
                FormMDI.SetItemEnabled("ChartValueAxisTopDown", ChartControl.CanScaleTopPercenPadding(true));
                FormMDI.SetItemEnabled("ChartValueAxisBottomUp", ChartControl.CanScaleBottomPercenPadding(true));
                FormMDI.SetItemEnabled("ChartValueAxisBottomDown", ChartControl.CanScaleBottomPercenPadding(false));
            }
        }

        public void SuppressPromptSave()
        {
            _suppressPromptSave = true;
        }

        /// <summary>
        /// Returns Cancel only when closing must stop. A clean chart returns OK at once. When
        /// asked, Yes saves, No returns OK without saving, and Cancel stops the close. Without
        /// asking, the chart is saved directly. A failed save leaves the chart dirty, SaveOrSaveAs
        /// then returns Cancel, and the window stays open.
        /// </summary>
        public DialogResult PromptSaveForClose(bool ask)
        {
            if (!Chart.IsDirty)
                return DialogResult.OK;

            DialogResult result;
            if (ask)
            {
                using (FormSaveChanges frm = new FormSaveChanges())
                {
                    frm.Message = $"Save changes to {Text} before closing?";
                    result = frm.ShowDialog(this);

                    // Ticking the checkbox that turns off the prompt turns off later close prompts
                    // for all charts.
                    if (frm.DontPrompt)
                    {
                        Preferences.PromptSaveOnClose = false;
                    }

                    if (result == DialogResult.Yes)
                        result = SaveOrSaveAs();
                }
            }
            else
                result = SaveOrSaveAs();

            if (result == DialogResult.Cancel)
                return result;
            else
                return DialogResult.OK;
        }

        #endregion

        /// <summary>
        /// After default processing, message 161 with one of the listed WParam codes raises
        /// TitleBarClicked, if a handler is assigned.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == 161)
            {
                switch (m.WParam.ToInt32())
                {
                    case 2:
                    case 3:
                    case 8:
                    case 9:
                        if (this._titleBarClicked != null)
                        {
                            this._titleBarClicked(this, EventArgs.Empty);
                        }
                        break;
                }
            }
        }

        #region show and close indicator reports on tab switched or closed

        /// <summary>
        /// Creates a indicator report(dialog) for all the panes that contain indicator widgets in the chart, if the dialog is not already created
        /// </summary>
        public void showIndicatorReports(bool show)
        {
            // Gives each pane that ends up with a report a position index the first time it is
            // seen (-1 means unassigned). For example, reports on panes 0 and 2 get indices 0 and
            // 1, and the report with index 1 is moved. The counter grows only when the reporting
            // pane differs from the last one counted.
            for (int i = 0; i < Chart.Panes.Count; i++)
            {
                if (Chart.Panes[i] is ChartPane)
                {
                    ChartPane tempPane = (ChartPane)Chart.Panes[i];
                    tempPane.showIndicatorReport = true;
                    tempPane.processIndicatorReport();
                    if (tempPane._indicatorReport !=null)
                    {
                        if (tempPane.indReportIndex == -1)
                            tempPane.indReportIndex = TotalIndicatorReport;
                        if (tempPane.indReportIndex > 0)
                            tempPane.moveIndReportLocation();
                        if (previousPaneContainingReport != i)
                        {
                            TotalIndicatorReport++;
                            previousPaneContainingReport = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes all the open indicator reports in the current chart
        /// </summary>
        public void closeIndicatorReports()
        {
            for (int i = 0; i < Chart.Panes.Count; i++)
            {
                if (Chart.Panes[i] is ChartPane)
                {
                    ChartPane tempPane = (ChartPane)Chart.Panes[i];
                    if (tempPane._indicatorReport != null)
                    {
                        tempPane.reallyCloseIndicatorReport = false;  //The indicator report becomes just hidden not disposed cause if we disposed then the object of IndicatorReportForm is lost so the report cannot be opened in the panes of second chart tab. With this way we can open reports in all tabs as we can then hook the IndicatorReportForm object from the panes in the current tab

                        tempPane._indicatorReport.Close();
                    }
                    tempPane.showIndicatorReport = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// The save prompt runs only when it has not been suppressed, the close is not already
        /// cancelled and the preference is on. Cancelling in the prompt cancels the close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!this._suppressPromptSave && !e.Cancel && Preferences.PromptSaveOnClose && 
                (PromptSaveForClose(true) == DialogResult.Cancel))
            {
                e.Cancel = true;
            }
            closeIndicatorReports();

			// Only the main form's active child saves its IntelliCharts file and notes on closing.
			if (this.FormMDI.ActiveMdiChildEx == this)
			{
			SaveIntelliCharts();
				Chart.SaveNotes();
			}
            
			base.OnClosing(e);
        }

        /// <summary>
        /// Skipped during application shutdown. Otherwise, scan result windows linked to this chart
        /// are unlinked and the status labels and info window are cleared, so nothing keeps showing
        /// data from the closed chart. Errors here are ignored.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_appRoot.FormMDI.ShuttingDown)
            {
                return;
            }

            foreach (Form c in FormMDI.MdiChildrenEx)
            {
                if (c is FormScanResults)
                {
                    FormScanResults formScanResults = (FormScanResults)c;
                    if (formScanResults.LinkedChart == this)
                    {
                        formScanResults.LinkedChart = null;
                    }
                }
            }

            try
            {
                LabelItem timeLabelItem = FormMDI.GetItem("ChartStatusTime") as LabelItem;
                LabelItem valueLabelItem = FormMDI.GetItem("ChartStatusValue") as LabelItem;

                if (timeLabelItem != null)
                {
                    timeLabelItem.Text = "";
                }

                if (valueLabelItem != null)
                {
                    valueLabelItem.Text = "";
                }

                FormMDI.UpdateInfoWindowData(this, null, Point.Empty, DateTime.MinValue, 0, null, null);
            }
            catch
            {
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Fixes the pane resize anchor before a possible pane-border drag.
            Chart.Panes.SetResizeAnchor();
        }

        /// <summary>
        /// Space, Up and Down go through the same path as the chart control's own key events, up to
        /// the main form. The listed letter and function keys go straight to the chart control.
        /// Every key then reaches the base handler.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case (Keys.Space):
                case (Keys.Up):
                case (Keys.Down):
                    _chartCtl_KeyDown(this, e);
                    break;

                case (Keys.C):    
                case (Keys.Delete):
                case (Keys.E):
                case (Keys.G):
                case (Keys.I):
                case (Keys.N):
                case (Keys.O):
                case (Keys.P):
                case (Keys.R):
                case (Keys.S):
                case (Keys.T):
                case (Keys.X):
                case (Keys.F1):
                case (Keys.F3):
                case (Keys.F4):
                case (Keys.F6):
                case (Keys.F7):
                case (Keys.F8):
                case (Keys.F9):
                case (Keys.F11):
                case (Keys.F12):
                    if (ChartControl != null)
                    {
                        ChartControl.AcceptKeyDown(e);
                    }
                    break;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Saves the chart's per-security drawings to a path built from the security and period,
        /// split by period when DifferentToolsPerPeriod is on. Nothing is saved when the preference
        /// is off, the path is empty, or a MetaStock symbol's folder is missing.
        /// </summary>
        public void SaveIntelliCharts()
        {
            if (Preferences.IntelliCharts)
            {
                string path = Chart.PrimaryDataSet.Security.IntelliChartsPath(Preferences.DifferentToolsPerPeriod,
                    PeriodInfo.ToString(Chart.Period));

                if (Chart.PrimaryDataSet.Security is MetaStockSecurity &&
                    !Directory.Exists(((MetaStockSecurity)Chart.PrimaryDataSet.Security).SymbolRef.Path))
                {
                    return;
                }

                if (path == "")
                {
                    return;
                }

                try
                {
                    // A chart with no IntelliCharts content deletes its old file, clearing
                    // attributes such as read-only first, so removed drawings do not come back
                    // when the symbol is next opened.
                    if (!IntelliChartsCombiner.HasIntelliInformation(Chart))
                    {
                        if (File.Exists(path))
                        {
#pragma warning disable SCS0018
                            File.SetAttributes(path, FileAttributes.Normal);
                            File.Delete(path);
#pragma warning restore SCS0018

                        }

                        return;
                    }
                    else
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(path)))
                        {
#pragma warning disable SCS0018
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
#pragma warning restore SCS0018
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"A problem was encountered while trying to save your chart:\r\n{ex.Message}",
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                // Saved with isRealSave false, so the user's file name, the recent-files list and
                // the dirty flag are left unchanged.
                SaveChart(path, SaveChartType.IntelliChart, false);
            }
        }

        /// <summary>
        /// Common save path. For a real save, the name is recorded before writing: template saves
        /// set TemplateFileName and everything else sets FileName. The chart is marked clean and
        /// added to recent files only after a successful write. A failure shows a message and
        /// leaves IsDirty set.
        /// </summary>
        private void SaveChart(string fileName, SaveChartType saveChartType, bool isRealSave)
        {
            try
            {
                if (isRealSave)
                {
                    if (saveChartType == SaveChartType.PromptSaveTemplateOption)
                        TemplateFileName = fileName;
                    else
                        FileName = fileName;
                }

                Chart.SaveChart(fileName, saveChartType);

                if (isRealSave)
                {
                    Chart.IsDirty = false;
                    _appRoot.FormMDI.AddToRecentFiles(fileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"A problem was encountered while trying to save your {(saveChartType == SaveChartType.PromptSaveTemplateOption?"template":"chart")}:\r\n{ex.Message}",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Saves to the known file, or asks for a name when FileName is null, which happens for a
        /// new chart or after a symbol change. A chart still dirty afterwards counts as a failed
        /// save and returns Cancel.
        /// </summary>
        private DialogResult SaveOrSaveAs()
        {
            if (FileName == null)
            {
                return PromptSaveAs();
            }

            SaveChart(FileName, SaveChartType.PromptSaveChartOption, true);

            return Chart.IsDirty ? DialogResult.Cancel : DialogResult.OK;
        }

        private DialogResult PromptSaveAs()
        {

            // Suggests the current file name, or the symbol when there is none, inside the
            // remembered chart folder.
            string nameToUse = FileName;
            if (nameToUse == null)
            {
                nameToUse = Security.Symbol;
            }
            saveChartDialog.FileName = FileHelpers.DefaultPath("Chart", nameToUse);
            saveChartDialog.Filter = "BullChart (*.bc)|*.bc|Template (*.bct)|*.bct|All Files (*.*)|*.*";

#pragma warning disable SCS0018
            if (saveChartDialog.ShowDialog(this) == DialogResult.Cancel)
                return DialogResult.Cancel;

                string sFullName = saveChartDialog.FileName;
                string ext = Path.GetExtension(sFullName.ToLower());

                // An extension other than .bc or .bct is forced from the chosen filter: index 1
                // gives .bc and index 2 gives .bct. For example, typing "abc" with the first
                // filter saves abc.bc. With "All Files", the name is kept as typed.
                if (ext != ".bc" && ext != ".bct")
                {
                    if (saveChartDialog.FilterIndex == 1)
                    {
                        sFullName = FileUtils.ForceFileExtension(sFullName, ".bc");
                    }
                    else if (saveChartDialog.FilterIndex == 2)
                    {
                        sFullName = FileUtils.ForceFileExtension(sFullName, ".bct");
                    }
                }

                FileHelpers.RememberPath(saveChartDialog, "Chart");
#pragma warning restore SCS0018

                SaveChartType nType = SaveChartType.PromptSaveChartOption;
                // The final extension chooses the save type, so a .bct name saves as a template
                // and updates TemplateFileName rather than FileName.
                if (Path.GetExtension(sFullName.ToLower()) == ".bct") nType = SaveChartType.PromptSaveTemplateOption;
                SaveChart(sFullName, nType, true);

                return Chart.IsDirty ? DialogResult.Cancel : DialogResult.OK;
        }
        public string PromptSaveAsTemplate()
        {
            // The shared dialog's filter is swapped to templates only and restored straight after
            // the dialog closes, before the cancel check, so later chart saves see the full filter
            // again.
            string sFilter = saveChartDialog.Filter;
            {
                string nameToUse = TemplateFileName == null ? Security.Symbol + " Template" : TemplateFileName;
                saveChartDialog.Filter = "Template (*.bct)|*.bct|All Files (*.*)|*.*";
                saveChartDialog.FileName = FileHelpers.DefaultPath("ChartTemplate", nameToUse);

                DialogResult result = saveChartDialog.ShowDialog(this);
                saveChartDialog.Filter = sFilter;

                if (result == DialogResult.Cancel)
                    return null;

#pragma warning disable SCS0018
                string sFullName = saveChartDialog.FileName;
                // Only the template filter forces .bct. With "All Files", the name is kept as
                // typed. The full path is returned, or null when cancelled.
                if (saveChartDialog.FilterIndex == 1)
                {
                    sFullName = FileUtils.ForceFileExtension(sFullName, ".bct");
                }

                FileHelpers.RememberPath(saveChartDialog, "ChartTemplate");

#pragma warning restore SCS0018

                SaveChart(sFullName, SaveChartType.PromptSaveTemplateOption, true);

                return sFullName;
            }
        }

        private void PromptSaveAsCsv()
        {
            // The plain CSV export writes the chart's primary price plot.
            PromptSaveAsCsv((BelbeNix.Charts.Widgets.Plot) Chart.PrimaryPricePlot);
        }

        private void PromptSaveAsCsv(Plot dataPlot)
        {
            // Nothing is exported unless the primary data set exists, is an IntervalDataSet and
            // holds at least one item.
            if (Chart.PrimaryDataSet == null || 
                Chart.PrimaryDataSet.Data == null ||
                !(Chart.PrimaryDataSet is IntervalDataSet) ||
                (Chart.PrimaryDataSet.Data.Count == 0))
            {
                return;
            }

            string nameToUse = BelbeNix.Utils.Path.MakeValidFileName(dataPlot.DefaultCsvName(), false);

            // Trailing dots are removed from the suggested name, so "ABC Ltd." becomes "ABC Ltd".
            while (nameToUse.EndsWith("."))
                nameToUse = nameToUse.Substring(0, nameToUse.Length - 1);

                saveCsvDialog.FileName = FileHelpers.DefaultPath("DataExport", nameToUse);

#pragma warning disable SCS0018
            if (saveCsvDialog.ShowDialog(this) != DialogResult.Cancel)
            {
                FileHelpers.RememberPath(saveCsvDialog, "DataExport");
                string sFullName = saveCsvDialog.FileName;
                string ext = Path.GetExtension(sFullName.ToLower());

                // An extension other than .csv or .txt is forced from the filter: index 1 gives
                // .csv and index 2 gives .txt.
                if (ext != ".csv" && ext != ".txt")
                {
#pragma warning restore SCS0018
                    if (saveCsvDialog.FilterIndex == 1)
                    {
                        sFullName = FileUtils.ForceFileExtension(sFullName, ".csv");
                    }
                    else if (saveCsvDialog.FilterIndex == 2)
                    {
                        sFullName = FileUtils.ForceFileExtension(sFullName, ".txt");
                    }
                }

                try
                {
#pragma warning disable SCS0018
                    using (StreamWriter sw = new StreamWriter(sFullName))
                    {
                        // A .txt file is written tab-delimited; every other extension is written
                        // comma-delimited.
                        if (Path.GetExtension(sFullName) == ".txt")
                            dataPlot.WriteCsvData(sw, "\t");
                        else
                            dataPlot.WriteCsvData(sw, ",");
                    }
#pragma warning restore SCS0018
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"A problem was encountered while trying to save your data file:\r\n{ex.Message}",
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Exports the chart as a picture when an application chart is selected. A .emf name is
        /// saved as a metafile. Other extensions are lowercased and mapped to an ImageFormat, so
        /// "Chart.JPG" saves as JPEG and an unknown extension saves as BMP.
        /// </summary>
        private void PromptSaveAsImage()
        {
            if (_appRoot.SelectedChart == null)
            {
                return;
            }

            string nameToUse = BelbeNix.Utils.Path.MakeValidFileName(Chart.Title, false);
            
            saveImageDialog.FileName = FileHelpers.DefaultPath("Image", nameToUse);

#pragma warning disable SCS0018
            if (saveImageDialog.ShowDialog(this) != DialogResult.Cancel)
            {
                FileHelpers.RememberPath(saveImageDialog, "Image");
#pragma warning restore SCS0018

                try
                {
                    string ext = Path.GetExtension(saveImageDialog.FileName).ToLower();
                    if (ext == ".emf")
                    {
                        ChartControl.SaveMetafile(saveImageDialog.FileName);
                    }
                    else
                    {
                        using (Bitmap bitmap = ChartControl.GetBitmap(true))
                        {
                            ImageFormat format;
                            switch (ext)
                            {
                                case (".png"):
                                    format = ImageFormat.Png;
                                    break;
                                case (".gif"):
                                    format = ImageFormat.Gif;
                                    break;
                                case (".jpeg"):
                                    format = ImageFormat.Jpeg;
                                    break;
                                case (".jpe"):
                                    format = ImageFormat.Jpeg;
                                    break;
                                case (".jpg"):
                                    format = ImageFormat.Jpeg;
                                    break;
                                case (".tif"):
                                    format = ImageFormat.Tiff;
                                    break;
                                case (".tiff"):
                                    format = ImageFormat.Tiff;
                                    break;
                                default:
                                    format = ImageFormat.Bmp;
                                    break;
                            }

#pragma warning disable SCS0018
                            bitmap.Save(saveImageDialog.FileName, format);
#pragma warning restore SCS0018
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"A problem was encountered while trying to save your chart as an image:\r\n{ex.Message}",
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Opens the template folder, remembers the folder the user picked, and applies the chosen
        /// file without showing its path on error.
        /// </summary>
        private void PromptApplyTemplate()
        {
#pragma warning disable SCS0018
            string nameToUse = FileHelpers.DefaultPath("ChartTemplate", "*");
            openFileDialog.InitialDirectory = Path.GetDirectoryName(nameToUse);
            if (openFileDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }
#pragma warning restore SCS0018

            FileHelpers.RememberPath(openFileDialog, "ChartTemplate");
            ApplyTemplate(openFileDialog.FileName, false);
        }

        /// <summary>
        /// Returns the chart to use. Without an IntelliCharts file the template is returned, and
        /// when useTemplate is false its axis is marked to use the default right padding. With a
        /// file, the stored chart is converted, loaded and combined with the template. Any load
        /// error is shown and the template is returned unchanged.
        /// </summary>
        private Chart ApplyIntelliChartsInfo(Chart template, Security security, bool useTemplate)
        {
            Chart result = template;

            string intelliFileName = security.IntelliChartsPath(Preferences.DifferentToolsPerPeriod,
                PeriodInfo.ToString(template.Period));

            if (intelliFileName == null || intelliFileName == "" || !File.Exists(intelliFileName))
            {
                if (!useTemplate)
                {
                    template.TimeAxis.UseDefaultRightPadding = true;
                }
            }
            else
            {
                // The file is converted before loading, so the format read below is the one the
                // BinaryFormatter expects.
                FileConverter.ConvertBullChartFile(intelliFileName);

                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new SafeBinder();

                    Stream stream = new FileStream(intelliFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    object objToLoad = bf.Deserialize(stream);
                    stream.Close();
                    Chart intelliChart = objToLoad as Chart;
                    if (intelliChart == null)
                        throw new ApplicationException("Not a chart file.");

                    result = IntelliChartsCombiner.Combine(template, intelliChart, useTemplate, true);
                    // The combined chart's window size is cleared, so the stored drawings never
                    // resize the window.
                    result.WindowSize = Size.Empty;
                }
                catch (Exception e)
                {
                    MessageBox.Show($"A problem was encountered while trying to load the IntelliCharts file:\r\n{e.Message}\r\n\r\nThis may have been saved with an older version of {Preferences.AppName}.",
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            return result;
        }

        /// <summary>
        /// The preference default overrides the chart's own right padding when the axis asks for
        /// the default or when time-axis settings are not saved.
        /// </summary>
        private void ApplySpaceToRightInfo(Chart template)
        {
            if (template.TimeAxis.UseDefaultRightPadding ||
                !Preferences.SaveTimeAxisSettings)
            {
                template.TimeAxis.RightPadding = Charts.Preferences.SpaceToRight;
            }
        }

        /// <summary>
        /// Makes this chart's right padding the new default and passes it to the main form.
        /// </summary>
        public void SaveSpaceToRightInfo(Chart template)
        {
            Charts.Preferences.SpaceToRight = template.TimeAxis.RightPadding;
            FormMDI.UpdateTimeAxisDefaultRightPadding(template.TimeAxis.RightPadding);
        }

        /// <summary>
        /// The argument checks run before the try block, so null or empty names throw to the
        /// caller. Inside it, ApplicationException messages are shown as they are. Any other
        /// failure, including the plain Exception for a file that does not hold a Chart, shows the
        /// generic invalid-template message.
        /// </summary>
        private void ApplyTemplate(string fileName, bool showPathOnError)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (fileName.Length == 0)
            {
                throw new ArgumentException("FileName must not be empty", nameof(fileName));
            }

            try
            {
                object objToLoad = Misc.LoadSerialiseObject(fileName);
                Chart template = objToLoad as Chart;

                if (template == null)
                {
                    throw new Exception("Not a template file.");
                }

                // A template that does not record its own path is given the path it was loaded
                // from.
                if (template.templateFilePath == null || template.templateFilePath.Length == 0)
                {
                    template.templateFilePath = fileName;
                }

                ApplyTemplate(template, showPathOnError);
                TemplateFileName = fileName;
                UpdateButtonStates();
                _appRoot.FormMDI.Percent_ChangeSector(null, Chart.Symbol, Chart);
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch
            {
                MessageBox.Show("This is not a valid BullCharts template file.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Replaces the current chart with a template while keeping chosen state. Vertical "Scan
        /// Date" lines found among the first ten price-pane widgets are moved into the template at
        /// index 0, and the preserve object captured from the current chart is applied to it.
        /// </summary>
        private void ApplyTemplate(Chart templateChart, bool showPathOnError)
        {
            //---- for the vertical light for scan date----//

            if (Chart.PricePane.Widgets.Count > 0)
            {
                for (int i = 0; i < 10 && i < Chart.PricePane.Widgets.Count; i++) //the vertical light for scan date is in the first few widgets
                {
                    if (Chart.PricePane.Widgets[i] is VertLineWidget)
                    {
                        VertLineWidget line = (VertLineWidget)Chart.PricePane.Widgets[i];
                        if (line.Label != null)
                        {
                            if (line.Label.Equals("Scan Date"))
                            {
                                templateChart.PricePane.Widgets.Insert(0, line);
                            }
                        }
                    }
                }
            }

            if (templateChart == null)
            {
                throw new Exception("Not a template file.");
            }

            PreserveOverTemplateLoad preserveOverTemplateLoad = new PreserveOverTemplateLoad(Chart);

            // The template's window size is read before the preserve step and before the size is
            // cleared, because it may be needed afterwards to resize the window.
            Size templateSize = templateChart.WindowSize;

            preserveOverTemplateLoad.Apply(templateChart);

            if (Preferences.TemplatePreserveSize)
            {
                templateChart.WindowSize = Size.Empty;
            }

            DatabaseUpdated();

            // The old chart's IntelliCharts file is saved before SetChart replaces it, so its
            // drawings are kept.
            if (Preferences.IntelliCharts)
            {
                SaveIntelliCharts();
                ApplySpaceToRightInfo(templateChart);
            }

            SetChart(templateChart);

            if (Preferences.IntelliCharts)
            {
                ApplyIntelliChartsInfo(templateChart, Security, true);
            }

            // Unless the window size is preserved, the template's window state is applied, and its
            // stored size is applied only for a normal window with a non-empty size.
            if (!Preferences.TemplatePreserveSize)
            {
                WindowState = templateChart.WindowState;

                if (templateChart.WindowState == FormWindowState.Normal && templateSize != Size.Empty)
                {
                    Size = templateSize;
                }
            }
        }

        private void PromptSetDefaultTemplate()
        {
            if (
                MessageBox.Show("Are you sure you want to replace\r\nyour existing Default Template?",
                    Preferences.AppName,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) ==
                DialogResult.OK)
            {
                // After confirmation, this chart is written to the default template path without
                // changing its file names or dirty flag, and its right padding becomes the
                // default.
                SaveChart(Preferences.DefaultTemplatePath, SaveChartType.PromptSaveTemplateOption, false);
                SaveSpaceToRightInfo(Chart);
            }
        }

        public void LoadCsvFile(string path)
        {
            Chart.SetChartSecurity(new CsvSecurity(path));
        }

        public Security Security
        {
            get { return Chart.Security; }
            set
            {
                // Setting the security always goes through SetSecurity with IntelliCharts saving
                // turned on.
                SetSecurity(value, true);
            }
        }

        public bool HasSymbol
        {
            get { return true; }
        }

        /// <summary>
        /// With no custom name set, the pattern "$symbol - $period" is returned, which
        /// FormatTabName expands.
        /// </summary>
        public string TabName
        {
            get
            {
                if (_tabName != null)
                {
                    return _tabName;
                }

                return "$symbol - $period";
            }
            set
            {
                _tabName = value;
            }
        }

        /// <summary>
        /// Replaces the placeholders: $symbol with the symbol, $period with the period's short
        /// text, and $company with the primary data set's name.
        /// </summary>
        public string FormatTabName(string tabName)
        {
            var period = PeriodInfo.ToString(Chart.Period, "t");
            return tabName.Replace("$symbol", Security.Symbol).Replace("$period", period).Replace("$company", Chart.PrimaryDataSet.Name);

        }

        public string TabNameFormatters => "$symbol\tCurrent symbol\r\n$period\tChart period\r\n$company\tCompany Name";

        public void FireTextChanged()
        {
            OnTextChanged(EventArgs.Empty);
        }

        public void DatabaseUpdated()
        {
            // Makes the price pane's HUD visible, reloads every data set, then repaints.
            Chart.PricePane.setHUD_Visible(true);

            Chart.DataSets.RefreshAll();
            Chart.Invalidate();
        }

        /// <summary>
        /// Copies the window size and state into the chart before returning it, so a stored layout
        /// can restore the window. The live Chart object itself is returned.
        /// </summary>
        public object Serialize()
        {
            Chart.WindowSize = Size;
            Chart.WindowState = WindowState;
            return Chart;
        }

        public void ServerUp()
        {
            // Data is refreshed only when at least one data subscription preference is on.
            if (Preferences.SubscribeDaily || Preferences.SubscribeInterday || Preferences.SubscribeIntraday)
            {
                this.Chart.DataSets.RefreshAll();
                this.Chart.Invalidate();
            }
        }

        public void ServerDown()
        {
        }

        public bool IsDirty
        {
            get { return this.Chart.IsDirty; }
        }

        public bool CanSave
        {
            // Saving is allowed only when the primary data set holds data.
            get { return Chart.PrimaryDataSet.Count != 0; }
        }

        public Guid Guid
        {
            get { return this._guid; }
            set { this._guid = value; }
        }

        private bool _allChartSync = true;

        public bool AllChartSync
        {
            get { return _chartCtl.Chart.ChartSync; }
            set { _allChartSync = value; }
        }

        public bool ShowProgressBar
        {
            get { return false; }
        }

        public WindowStateInfo OldWindowStateInfo
        {
            get { return _oldWindowStateInfo; }
            set { _oldWindowStateInfo = value; }
        }

        public EventHandler TitleBarClicked
        {
            get { return _titleBarClicked; }
            set { _titleBarClicked = value; }
        }

        #region Set Security

        /// <summary>
        /// Switches the chart to a new security. A Cancel from the save prompt, or a failed save,
        /// returns with nothing changed, while No continues without saving. The old security's
        /// IntelliCharts file and notes are saved before the switch, and the undo-zoom history is
        /// cleared because it refers to the old data.
        /// </summary>
        public void SetSecurity(Security value, bool saveIntelliChartsIfApplicable)
        {
            if (Security != null && Preferences.PromptSaveOnSymbol)
            {
                using (FormSaveChanges frm = new FormSaveChanges())
                {
                    frm.Message = $"Save changes to {Text} before changing security?";
                    DialogResult result = frm.ShowDialog(this);

                    if (frm.DontPrompt)
                    {
                        Preferences.PromptSaveOnSymbol = false;
                    }

                    if (result == DialogResult.Yes)
                        result = SaveOrSaveAs();

                    if (result == DialogResult.Cancel)
                        return;
                }
            }

            if (saveIntelliChartsIfApplicable)
            {
                SaveIntelliCharts();
            }

            Chart.SaveNotes();
            Chart.SetChartSecurity(value);
            _chartCtl.ClearUndoZoom();
            UpdateButtonStates();

            if (Preferences.IntelliCharts)
            {
                // Layer manager reconciling is paused while the new symbol's IntelliCharts data is
                // merged in, and resumed straight after.
                _appRoot.FormMDI.setLayerManagerStopReconcileValue(true);
                    ApplyIntelliChartsInfo(Chart, value, false);
                _appRoot.FormMDI.setLayerManagerStopReconcileValue(false);
            }

            // Alerts are synced and the right padding applied after the merge, and then listeners
            // receive a SecurityChanged notification.
            FormMDI.AlController.SyncAlertInfo(Chart);
            ApplySpaceToRightInfo(Chart);

            if (_chartCtl != null)
            {
                _chartCtl.WidgetPropChanged(Chart, new ChartObjectChangedEventArgs(ChartObjectChangedAction.SecurityChanged));
            }
        }

        #endregion

        /// <summary>
        /// Adds the securities of the selected price and indicator plots to the group, or the
        /// chart's own security when none is selected. It also builds a comma list for the refresh
        /// call, for example "A,B" for a price plot on A and an indicator on B. The list is sorted
        /// before it is stored.
        /// </summary>
        private void AddToWatchList(WatchListGroup wlg)
        {
            SecurityList securities = wlg.GetSecurities();
            string toAdd = "";
            bool first = true; bool added = false;
            foreach (Widget widget in ChartControl.SelectedWidgets)
            {
                if (widget is PricePlot)
                {
                    if (first) first = false;
                    else toAdd += ",";

                    toAdd += ((PricePlot)widget).DataSet.Security.Symbol;

                    securities.Add(((PricePlot)widget).DataSet.Security);
                    added = true;
                }
                else if (widget is IndicatorPlot)
                {
                    if (first) first = false;
                    else toAdd += ",";

                    toAdd += ((IndicatorPlot)widget).FormulaDataSet.IntervalDataSet.Security.Symbol;

                    securities.Add(((IndicatorPlot)widget).FormulaDataSet.IntervalDataSet.Security);
                    added = true;
                }
            }

            if (!added)
            {
                securities.Add(Security);
                toAdd += Security.Symbol;
            }

            securities.Sort();
            wlg.UpdateSymbolList(securities);

            _appRoot.FormMDI.refreshDynamicWatchlist("add", toAdd, wlg, null);
        }

        #region Set Chart

        /// <summary>
        /// The chart is installed first, because the title and the sync-button state are both read
        /// from the installed Chart.
        /// </summary>
        private void SetChart(Chart chart)
        {
            _chartCtl.Chart = chart;
            SetWindowsTitle();
            DetermineChartSyncBtnEnableState();
        }

        #endregion

        #region Windows Title

        /// <summary>
        /// Shows the file name without its folder, followed by the chart title, for example "x.bc:
        /// " plus the title. Because the FileName getter forgets the name after a symbol change,
        /// the title then falls back to the chart title alone.
        /// </summary>
        private void SetWindowsTitle()
        {
            if (FileName != null && Chart != null)
            {
                Text = Path.GetFileName(FileName) + ": " + Chart.Title;
            }
            else
            {
                Text = Chart.Title;
            }
        }

        #endregion

        public override string ToString()
        {
            return Text;
        }

        private void PromptOpenMetaStock()
        {
            if (!_appRoot.DemandMetaStock())
                return;

            MSSymbolRef symbolRef;
            MetaStockOpenDialog.PromptIntervalCollection(this, Preferences.MetaStockPath, out symbolRef);

            if (symbolRef != null)
            {
                Chart.SetChartSecurity(new MetaStockSecurity(symbolRef));
            }
        }

        public void DetermineChartSyncBtnEnableState()
        {
            // The chart sync button is enabled only while the main form's symbol linking is on.
            Chart.ChartSyncBtnEnableState = FormMDI.SymbolLinked;
            Chart.PrimaryPricePlot.Pane.setEnableChartSyncBtn();
        }

        public void PromptInsertIndicator(string defaultName, string defaultCat, FormInsertIndicator.InsertIndicatorMode mode)
        {
            // The chart's pointer date is shared with the insert dialog through the app root, and
            // both copies are cleared once the dialog closes.
            _appRoot.pointerDate = _chartCtl.pointerDate;  

            using (FormInsertIndicator formInsertIndicator = new FormInsertIndicator(_appRoot,mode))
            {

                if (defaultCat != null)
                {
                    formInsertIndicator.Category = defaultCat;
                }

                if (defaultName != null)
                {
                    formInsertIndicator.DefaultIndicator = defaultName;
                }

                if (formInsertIndicator.ShowDialog(this) == DialogResult.OK)
                {
                    // A single dialog result may add an indicator, a ribbon pane, or both.
                    if (formInsertIndicator.IndicatorPlot != null)
                        Chart.AddIndicator(formInsertIndicator.IndicatorPlot);

                    if (formInsertIndicator.RibbonPane != null)
                        Chart.AddRibbon(formInsertIndicator.RibbonPane);
                }

                if (formInsertIndicator.FavoritesChanged)
                    FormMDI.UpdateIndicatorsToolbar();
            }

            _appRoot.pointerDate = DateTime.MinValue;
            _chartCtl.pointerDate = DateTime.MinValue;
        }

        public void PromptChangeSymbol()
        {
            using (SymbolDialog symbolDialog = new SymbolDialog())
            {
                symbolDialog.Text = "Change Symbol";

                if (symbolDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (symbolDialog.Security != null && symbolDialog.Security.Symbol.Trim() != "")
                    {
                        // The symbol bar is updated before the chart's security is set, so it
                        // shows the chosen symbol even when the save prompt in SetSecurity cancels
                        // the change.
                        _appRoot.FormMDI.SymbolBarSecurity = symbolDialog.Security;
                        Security = symbolDialog.Security;
                    }
                }
            }
        }

        public void PromptDeleteAll()
        {
            using (FormDeleteAll formDeleteAll = new FormDeleteAll())
            {
                formDeleteAll.Chart = Chart;
                formDeleteAll.ShowDialog(this);
            }

            // After deleting, the buttons are refreshed and percent mode is checked, since
            // removing overlays may leave nothing to compare.
            UpdateButtonStates();
            ChartControl.checkIfPercentModeShouldBeDisable();
        }

        public void DeleteAllNoPrompt()
        {
            // Runs the delete-all dialog's OK action directly, without showing the dialog.
            FormDeleteAll f = new FormDeleteAll();
            f.Chart = Chart;
            f.cmdOK_Click(null, null);
            ChartControl.checkIfPercentModeShouldBeDisable();
        }
    }
}
