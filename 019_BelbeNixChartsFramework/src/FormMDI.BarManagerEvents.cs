/*
 * Handles the main window's menu and toolbar events, and manages percent-comparison mode on the
 * selected chart. Toolbar and menu clicks arrive through GlobalItemClick, which strips
 * context-menu suffixes from item names and passes each click to the manager panel or child form
 * that has focus. PercentApplyChange, Percent_PeriodChange and Percent_ChangeSector keep the
 * chart's extra plots and value axes consistent with the percent, sector and period settings, and
 * they call AddSymbolToChartPane to build each new line plot. The docked manager controls
 * (_scanManager, _symbolManager, _alertManager and the others) are created only when their panel
 * loads, so code that uses them checks them for null first. The popup open and close handlers fill
 * in menus before they show and tidy up after they close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BellaTor;
using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Data;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Controls.Grid;
using BelbeNix.Data;

#pragma warning disable CS0105, CS0114, CS0108, CS1591
namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Summary description for FormMDI
    /// </summary>
    public partial class FormMDI : OfficeForm
    {
        #region Changing Tabs ----------------------------------------------------------


        /// <summary>
        /// Going to the next tab
        /// </summary>
        public void changeTab(bool forward)
        {
            // Stops at both ends and does not wrap around. With three tabs and index 2 selected,
            // going forward does nothing, and from index 0 going back does nothing.
            int currTab = tabStrip.SelectedTabIndex;
            if (forward)
            {
                if (currTab < tabStrip.Tabs.Count - 1)
                    tabStrip.SelectedTabIndex = currTab + 1;
            }
            else
            {
                if (currTab > 0)
                    tabStrip.SelectedTabIndex = currTab - 1;
            }

        }

        #endregion

        /// <summary>
        /// Returns a fragment that starts with "&amp;", so it is meant to be added after an
        /// existing query. The user id is put in as it is, while the password goes through
        /// PasswordEncode.
        /// </summary>
        private string getIdPwQueryString()
        {
            // get current userid and password
            // pat things into a query sring
            var dAgent = BullSignal.RemotingAgent.DataAgent;

            // Only the hashed password is URL-encoded here. UserID is joined in as it is.
            String advFilter = "&id=" + dAgent.UserID + "&pwx=" + PasswordEncode(dAgent.PassWD);

            return advFilter;
        }

        private string UrlEncode(string value)
        {
            return System.Web.HttpUtility.UrlEncode(value);

        }

        private string PasswordEncode(string password)
        {
            // Upper-cases the password before hashing, so passwords that differ only in case give
            // the same value. It then upper-cases the hex digest and URL-encodes it. A null
            // password throws on ToUpper.
            return UrlEncode(Activation.GetMd5Sum(password.ToUpper()).ToUpper());
        }

        /// <summary>
        /// The watchlist refresh runs for every call, even when the type matches no case. The type
        /// is matched without regard to case, and a null type throws. EOD and snapshot scans run
        /// only if their download preference is on, and they then resync the alert watchlist. "all"
        /// ignores the preferences and skips the resync.
        /// </summary>
        public void runAlertScanByType(String type)
        {
            WatchlistDataRequester.refreshAll();
            // Swap types
            switch (type.ToLower())
            {
                case "eod":
                    if (Preferences.RunAlertAfterDownloadEOD)
                    {
                        // Only the EOD path clears the price info provider before scanning. The
                        // snapshot path scans without clearing it.
                        BullAlert.Preferences.Instance.PriceInfoProvider.Clear();
                        AlController.RunAlertScan(AlertScanType.EOD);
                        // _alertManager stays null until the alerts dock panel has loaded in
                        // dotNetBarManager_ContainerLoadControl.
                        if (_alertManager != null)
                        {
                            _alertManager.SyncAlertWatchList();
                        }
                    }
                    break;

                case "snapshot":
                    if (Preferences.RunAlertAfterDownloadSnapshot)
                    {
                        AlController.RunAlertScan(AlertScanType.SnapShot);
                        if (_alertManager != null)
                        {
                            _alertManager.SyncAlertWatchList();
                        }
                    }
                    break;

                case "all":
                    AlController.RunAlertScan(AlertScanType.ALL);
                    break;
            }
        }

        /// <summary>
        /// Turns percent mode on or off for the selected chart and rebuilds the axes of its styled
        /// plots. It also updates, adds or removes the sector index plot and adds any
        /// comma-separated insertedSymbols. The call returns early when mode, start date and sector
        /// flag are unchanged and no symbols are passed. insertedSymbols must not be null, because
        /// its Length is read.
        /// </summary>
        public void PercentApplyChange(Boolean enablePercent, DateTime percentStartDate, Boolean showSector,
            string insertedSymbols)
        {
            // ignore change if previous oper is not complete
            if (_appRoot.SelectedChart.isPercentMode == enablePercent
                && _appRoot.SelectedChart.PercentStartDate == percentStartDate
                && showSector == _appRoot.SelectedChart.PercentShowSector
                && insertedSymbols.Length == 0) return;

            // handles checked state, percent toolbar button 
            SetItemChecked("ChartPercent", enablePercent);

            // The chart state is written before the plot loop, so later code on the chart already
            // sees the new mode.
            _appRoot.SelectedChart.isPercentMode = enablePercent;
            _appRoot.SelectedChart.PercentStartDate = percentStartDate;
            _appRoot.SelectedChart.PercentShowSector = showSector;

            if (enablePercent)
            {
                // When the mode is turned on, intelli charts are saved, but only for FormChart
                // windows. When it is turned off, the widget selection is cleared instead.
                if (_appRoot.SelectedForm is FormChart)
                    ((FormChart)_appRoot.SelectedForm).SaveIntelliCharts();
            }
            else
            {
                if (_appRoot.SelectedChartControl.SelectedWidgets.Count > 0)
                    _appRoot.SelectedChartControl.SelectedWidgets.Clear();
            }

            StyledPlot sectorPlot;
            string mainSymbol = _appRoot.SelectedChart.Symbol;
            // mainSymbolSet makes sure only the first plot whose symbol equals the chart symbol
            // counts as the main plot. A second plot with the same symbol is treated like any
            // other extra plot.
            bool mainSymbolSet = false;
            bool ignoreSymbol = false;
            bool sectorPlotFound = false;

            var chart = _appRoot.SelectedChart;
            var pricePane = chart.PricePane;
            string sectorSymbol = "";
            // The sector symbol comes from the primary dataset's IndustryID. It is looked up only
            // for the CydeTo data source with a non-MetaStock security. In every other case it
            // stays empty, and the block that adds a sector plot after the loop is then skipped.
            if (SourceManager.DataSource is CydeToDataSource && !(chart.Security is MetaStockSecurity))
            {
                if (((IntervalDataSet)chart.PrimaryDataSet).IntervalCollection.SecurityData["IndustryID"] != null)
                    sectorSymbol = pricePane.getSectorIndex(((IntervalDataSet)chart.PrimaryDataSet).IntervalCollection.SecurityData["IndustryID"].ToString());
            }

            // Holds the sector plot to remove once the loop has finished. Removing it inside the
            // indexed loop would shift the list while it is being walked. If several sector plots
            // match, only the last one is kept.
            Widget targetWidget = null;

            // BUG_ID:0005253 Line Chart -> Load--> Chart Window -->Properties--> Column UI(&Line-Color)-->
            //  Chart Percentage Enable--> ELLI Show Sector-->delete ELLI sector.And remove unwanted Plots
            for (var i = 0; i < _appRoot.SelectedChart.PricePane.Widgets.Count; i++)
            {
                var widget = _appRoot.SelectedChart.PricePane.Widgets[i];
                if (widget is StyledPlot)
                {
                    ignoreSymbol = false;

                    sectorPlot = (StyledPlot)widget;

                    // In percent mode with the sector shown, a sector plot is pointed at the
                    // current sector symbol and refreshed, but only if its symbol differs. In any
                    // other mode the plot is marked for removal.
                    if (sectorPlot.isSectorIndex)
                    {
                        sectorPlotFound = true;

                        if (enablePercent && showSector)
                        {
                            if (sectorSymbol != sectorPlot.DataSet.Symbol)
                            {
                                Security security = new GenericSecurity(sectorSymbol);
                                sectorPlot.DataSet.Security = security;
                                sectorPlot.DataSet.Refresh();
                            }
                        }
                        else
                        {
                            targetWidget = widget;
                        }
                    }

                    if (!mainSymbolSet)
                        if (sectorPlot.DataSet.Security.Symbol == mainSymbol)
                        {
                            ignoreSymbol = true;
                            mainSymbolSet = true;
                        }

                    // Percent mode puts plots on a shared right-hand axis. Each plot other than
                    // the main one takes the right painter's current axis, and the right painter
                    // is then set to that plot's axis. Example: with main plot A first and then B,
                    // A keeps its own axis and the painter is set to it, then B takes A's axis. So
                    // the order of plots decides which axis is shared.
                    if (enablePercent)
                    {
                        // if some other symbol exists already in the chart we dont want to change
                        // truly speaking we want to keep the so called "main symbols plot" seperated
                        if (!ignoreSymbol)
                        {
                            sectorPlot.ValueAxis = sectorPlot.Pane.RightAxisPainter.ValueAxis;
                        }
                        sectorPlot.Pane.ValueAxes.UpdateAxisList();
                        sectorPlot.Pane.RightAxisPainter.ValueAxis = sectorPlot.ValueAxis;
                        sectorPlot.Pane.RightAxisPainter.Visible = true;

                        // Plot styles that cannot show percent values are changed to a line.
                        if (!PlotStyleInfo.CapableOfPercentMode(sectorPlot.PlotStyle))
                        {
                            sectorPlot.PlotStyle = PlotStyle.Line;
                        }
                    }
                    else
                    {
                        // Leaving percent mode gives each plot other than the main one a fresh
                        // axis (minimum 0, three decimals) on the left painter. When several plots
                        // get one, the last plot processed is the one the left painter shows.
                        if (!ignoreSymbol)
                        {
                            ValueAxis sectorAxis = new ValueAxis(sectorPlot.Pane);
                            sectorAxis.ValueName = "Price";
                            sectorAxis.DecimalPlaces = 3;
                            sectorAxis.MinBoundary = 0.0;

                            sectorPlot.ValueAxis = sectorAxis;
                            sectorPlot.Pane.ValueAxes.UpdateAxisList();
                            sectorPlot.Pane.LeftAxisPainter.ValueAxis = sectorPlot.ValueAxis;
                            sectorPlot.Pane.LeftAxisPainter.Visible = true;
                        }
                    }

                }   // have style

            }   //for each widget in each plot


            //Sector Index Securityy not in chart
            if (enablePercent && showSector && !sectorPlotFound && sectorSymbol.Length > 0)
            {
                // Runs only when no sector plot was met in the loop and a sector symbol was found.
                // It adds one on the right scale, using the sector colour and the chart's period.
                Security security = new GenericSecurity(sectorSymbol);
                Period period = chart.Period;      // use the chart document period

                AddSymbolToChartPane(chart, security, pricePane, TargetScale.Right, period, Common.Utils.sectorColor, true);
            }

            if (insertedSymbols.Length > 0)
            {
                // The split does not trim, so spaces around commas stay in the symbols. With the
                // CydeTo source each symbol must pass isValidStock. The colour index counts only
                // the symbols added, so for "A,B,C" with B rejected, A gets colour 0 and C gets
                // colour 1.
                string[] symbols = insertedSymbols.Split(',');
                int symbolIndex = 0;
                foreach (string symbol in symbols)
                {
                    Security security = new GenericSecurity(symbol);
                    if (!(SourceManager.DataSource is CydeToDataSource) || Common.DButils.isValidStock(symbol))
                    {
                        Period period = chart.Period;      // use the chart document period
                        Color color = Common.Utils.getColorByIndex(symbolIndex);
                        AddSymbolToChartPane(chart, security, pricePane, TargetScale.Right, period, color, false);
                        symbolIndex++;
                    }
                }
            }

            // The marked sector plot is removed only now, after the loop. The chart is then
            // redrawn and the toolbar state refreshed to match the new mode.
            if (targetWidget != null)
                _appRoot.SelectedChart.PricePane.Widgets.Remove(targetWidget);
            _appRoot.SelectedChart.Invalidate();
            UpdateButtonStates();
        }

        /// <summary>
        /// In percent mode, every styled plot in the price pane takes the chart's new period so the
        /// compared series stay on the same time base. Outside percent mode, or with a null chart,
        /// nothing changes.
        /// </summary>
        public void Percent_PeriodChange(Chart _chart)
        {
            if (_chart == null) return;
            if (!_chart.isPercentMode) return;
            foreach (Widget widget in _chart.PricePane.Widgets)
            {
                if (widget is StyledPlot)
                {
                    StyledPlot plot = (StyledPlot)widget;
                    plot.Period = _chart.Period;
                }
            }
        }

        /// <summary>
        /// Keeps the sector index plot in line with the sector of the given symbol after the
        /// chart's symbol changes. It acts only in percent mode with the sector shown.
        /// </summary>
        public void Percent_ChangeSector(Security sec, string symbol, Chart _chart)
        {
            if (_chart == null) return;
            if (!_chart.isPercentMode) return;
            if (!_chart.PercentShowSector) return;
            ChartPane pricePane;

            // With MetaStock data there is no sector plot to update, so the first sector plot
            // found is removed and the method returns.
            if (_chart.Security is MetaStockSecurity
                || SourceManager.DataSource is MetaStockDataSource
                || sec is MetaStockSecurity)
            {
                Widget sectorWidget = null;
                foreach (Widget widget in _chart.PricePane.Widgets)
                {
                    if (widget is StyledPlot)
                    {
                        StyledPlot plot = (StyledPlot)widget;
                        if (plot.isSectorIndex) { sectorWidget = widget; break; }
                    }
                }
                if (sectorWidget != null)
                {
                    _chart.PricePane.Widgets.Remove(sectorWidget);
                }
                return;
            }

            pricePane = _chart.PricePane;

            StyledPlot sectorPlot;

            // The sector is looked up from the symbol parameter, not from the chart's own symbol.
            string originalSector = Common.DButils.getSectorBySymbol(symbol); // Sector before change.
            string mainSymbol = _chart.Symbol;


            // Whatever its name suggests, this ends up true only when the loop met styled plots
            // but no sector plot. A non-sector plot sets it to true, and reaching a sector plot
            // resets it to false before the loop breaks. Only a true value leads to adding a new
            // sector plot below.
            bool sectorPlotFound = false;

            Widget targetWidget = null;
            for (var i = 0; i < _chart.PricePane.Widgets.Count; i++)
            {
                var widget = _chart.PricePane.Widgets[i];
                if (widget is StyledPlot)
                {
                    sectorPlot = (StyledPlot)widget;

                    if (!sectorPlot.isSectorIndex)
                    {
                        sectorPlotFound = true;
                    }
                    else
                    {
                        sectorPlotFound = false;
                        // The first sector plot ends the loop in every branch. If it already shows
                        // the right sector, nothing changes.
                        if (originalSector == sectorPlot.DataSet.Symbol)
                            break;

                        Security security = new GenericSecurity(originalSector);
                        // When the symbol has no sector, the existing sector plot is marked for
                        // removal and not repointed.
                        if (security.Symbol.Length > 0)
                        {
                            sectorPlot.DataSet.Security = security;
                            sectorPlot.DataSet.Refresh();
                            break;
                        }
                        else targetWidget = widget;


                        break;
                    }
                }
            }

            // Remove unwanated Seector Index Plot
            if (targetWidget != null)
            {
                _chart.PricePane.Widgets.Remove(targetWidget);
            }


            //Sector Index Securityy not in chart
            if (sectorPlotFound && originalSector.Length > 0)
            {
                Security security = new GenericSecurity(originalSector);
                Period period = _chart.Period;      // use the chart document period

                AddSymbolToChartPane(_chart, security, pricePane, TargetScale.Right, period, Common.Utils.sectorColor, true);
            }
        }

        /// <summary>
        /// Builds a line plot for a security on a pane, with a new dataset that is wired into the
        /// chart's data events. A null targetPane makes a new pane named "Price" at the chart's
        /// suggested height, with the price pane's title bar setting. A null chart does nothing.
        /// </summary>
        public void AddSymbolToChartPane(Chart _chart, Security security, ChartPane targetPane, TargetScale targetScale, Period period, Color penColor, bool isSectorIndex = false)
        {
            if (_chart == null) return;
            bool newPane = targetPane == null;
            if (newPane)
            {
                targetPane = new ChartPane(_chart);
                targetPane.Name = "Price";
                targetPane.Height = _chart.Panes.SuggestHeight();
                targetPane.TitleBar.Visible = _chart.PricePane.TitleBar.Visible;
                _chart.Panes.AddAtPreferred(targetPane);
            }

            IntervalDataSet dataSet = new IntervalDataSet(_chart.ChartControl);        // create a new dataset
            dataSet.Period = period;      // set period before you set the security
            // These handlers let the chart control react when this dataset's time range changes,
            // new data arrives or a snapshot completes.
            dataSet.TimeRangeChanged += new TimeRangeChangedEventHandler(_chart.ChartControl.DataSet_TimeRangeChanged);
            dataSet.NewData += new NewDataEventHandler(_chart.ChartControl.DataSet_NewData);
            dataSet.InvalidateData += new EventHandler(_chart.ChartControl.DataSet_InvalidateData);
            dataSet.SnapshotComplete += new EventHandler(_chart.ChartControl.DataSet_SnapshotComplete);

            dataSet.FirstChoppedDate = _chart.FirstChoppedDate;

            // The dataset joins the chart's list before its security is set and refreshed, so the
            // data it loads reaches a dataset the chart already knows.
            _chart.DataSets.Add(dataSet);
            dataSet.Security = security;
            dataSet.Refresh();

            ValueAxis axis = null;
            // How the axis is picked: a new pane uses its default axis, and Left or Right use that
            // painter's current axis. NewLeft and NewRight leave it null, which leads to the
            // fallback below.
            if (newPane) axis = targetPane.ValueAxes.DefaultAxis;
            else if (targetScale == TargetScale.Left) { axis = targetPane.LeftAxisPainter.ValueAxis; }
            else if (targetScale == TargetScale.Right) { axis = targetPane.RightAxisPainter.ValueAxis; }

            if (axis is null)
            {
                // Falls back to the axis of a price plot already on the pane with the same symbol.
                // If none matches, a new axis is made. Example: adding symbol X with NewRight to a
                // pane that already plots X reuses X's axis, and NewRight then shows it on the
                // right.
                if (!newPane)
                    foreach (Widget w in targetPane.Widgets)
                    {
                        if (w is PricePlot && ((PricePlot)w).DataSet.Security.Symbol == security.Symbol)
                        {
                            axis = w.ValueAxis;
                            break;
                        }
                    }

                if (axis is null) axis = new ValueAxis(targetPane);
            }

            // These settings go to whichever axis was picked. When that axis is shared, they also
            // change the scale of the plots already on it.
            axis.MinBoundary = 0.0;
            axis.ValueName = "Price";
            axis.DecimalPlaces = 3;
            // The time axis is told about the dataset's period so that it can lay out this series'
            // bars.
            _chart.TimeAxis.AddPeriod(dataSet.Period);

            PricePlot plot = new PricePlot(dataSet, PlotStyle.Line);
            plot.ValueAxis = axis;
            plot.isSectorIndex = isSectorIndex;
            targetPane.Widgets.Add(plot);
            // The style is copied from the primary price plot, which must be a StyledPlot or this
            // cast throws.
            plot.SetStyle(PlotStyle.Line, (BaseStyle)((StyledPlot)_chart.PrimaryPricePlot).Style.Clone(), true);  // Clone style so draggin link does not change original
            plot.PlotStyle = PlotStyle.Line;
            plot.Visible = true;       // necessary to make plot visible to property changed
            plot.Pen.Width = 1;

            // The given colour is applied only when the cloned style uses simple colouring. For
            // other colouring methods the plot keeps the colours it copied.
            if (plot.Style != null && plot.Style is ColoredStyle && ((ColoredStyle)plot.Style).ColorInfo.Method == IntervalColorMethod.Simple)
            {
                plot.Pen.Color = penColor;
                if (plot.PlotStyle == PlotStyle.Line) ((LineStyle)plot.Style).ColorInfo.Simple = penColor;
            }

            // Sector index plots are drawn as lines with arrow heads, which sets them apart from
            // the other symbol lines.
            if (isSectorIndex && plot.PlotStyle == PlotStyle.Line)
                ((LineStyle)(plot.Style)).Line_Style = PlotStyle.LineWithArrowHead;

            // Only NewLeft and NewRight set a painter to the axis here. Left and Right took their
            // axis from a painter already.
            switch (targetScale)
            {
                case TargetScale.NewLeft:
                    targetPane.LeftAxisPainter.ValueAxis = axis;
                    targetPane.LeftAxisPainter.Visible = true;
                    break;

                case TargetScale.NewRight:
                    targetPane.RightAxisPainter.ValueAxis = axis;
                    targetPane.RightAxisPainter.Visible = true;
                    break;
            }
            IntelliChartsCombiner.CheckIndicatorForIntelliWidgets(plot, _chart);
            targetPane.InvalidateAll();
        }

        public void notifyBCDownloader()
        {
            IpcChannelClient.updateLoginDetails();
        }

        /// <summary>
        /// Applies the trade calculator's levels to a chart of the planned symbol. It reuses the
        /// active chart when its symbol matches without regard to case, and opens a new chart
        /// window otherwise. Empty symbols are ignored.
        /// </summary>
        void TradePlannarApplyEventUpdate(object sender, TradePlanner.Core.View.TradeCalculatorEventArgs args)
        {
            if (!String.IsNullOrEmpty(args.Symbol))
            {
                FormChart formChart = ActiveMdiChildEx as FormChart;

                if (formChart == null || formChart.Chart == null
                    || String.IsNullOrEmpty(formChart.Chart.Symbol)
                    || (formChart.Chart.Symbol.ToUpper() != args.Symbol.ToUpper()))
                {
                    // Create new chart window and to which the analysis should be applied
                    var security = new GenericSecurity(args.Symbol);
                    formChart = NewChartWindow(null, (Security)security);
                }

                formChart.UpdateTradeCalculatorLines(args.Entry.Value, args.Target.Value, args.StopLoss.Value, args.BreakEven.Value);
            }
        }

        #region Dynamic watchlist view menu handling
        /// <summary>
        /// The text after the prefix in the item name is the view or scheme name, for example
        /// "DynamicWatchlistViewCompact" applies view "Compact". The customize item is checked
        /// first because its name also holds "DynamicWatchlistView". Only a selected watchlist grid
        /// reacts.
        /// </summary>
        void DynamicWatchlistItemClick(BaseItem item)
        {
            if (_appRoot.SelectedForm is WatchlistGridView)
            {
                var gridView = (WatchlistGridView)_appRoot.SelectedForm;
                var itemName = item.Name;

                if (itemName == "DynamicWatchlistViewCustomize")
                {
                    gridView.CustomizeItem_Click(item, null);
                }
                else if (item.Name.IndexOf("DynamicWatchlistView") > -1)
                {
                    gridView.ApplyViewFormat(item.Name.Replace("DynamicWatchlistView", ""));
                }
                else if (item.Name.IndexOf("DynamicWatchlistScheme") > -1)
                {
                    gridView.ApplyScheme(item.Name.Replace("DynamicWatchlistScheme", ""));
                }
            }
        }
        #endregion

        #region dotNetBarManager events --------------------------------------------------

        public void callFloatWindowFunction()
        {
            if (CurrentActiveChildForm != null)
            {
                // Passes whether the active child form currently has an MDI parent.
                FloatWindow(CurrentActiveChildForm, CurrentActiveChildForm.MdiParent != null);
            }
        }

        /// <summary>
        /// Handles the ItemClick event of the dotNetBarManager control.
        /// ItemClick is fired when any toolbar button or menu item is clicked
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="item">The clicked toolbar button or menu item.</param>
        /// 
        private void GlobalItemClick(object sender, BaseItem item)
        {
            // Context-menu copies of a command are mapped to the main name by cutting off
            // "Context" and everything after it, so "GlobalDeleteContext" becomes "GlobalDelete".
            // Items whose Name holds "buttonItem" use their GlobalName instead, which overrides
            // the stripped name.
            string itemName = item.Name;
            // Replace Name
            if (itemName.IndexOf("Context") > -1)
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            if (item.Name.IndexOf("buttonItem") > -1) itemName = item.GlobalName;

            if (itemName == "GlobalFloatWindow")
            {
                if (CurrentActiveChildForm != null)
                {
                    FloatWindow(CurrentActiveChildForm, CurrentActiveChildForm.MdiParent != null);
                }
            }
            else
            {
                // Routes the click to the first receiver that matches, in this order. Delete goes
                // to the selected form unless the layer manager has focus. Next come the focused
                // manager panels (a grid inside the symbol or search manager counts as that
                // manager), then a floating form, the MDI child, and the panel, dock site or
                // symbol-combo fallbacks.
                if (itemName == "GlobalDelete" && _appRoot.SelectedForm != null && !(ActiveControl is LayerManager))
                {
                    _appRoot.SelectedForm.ItemClick(itemName, item);
                }
                else if ((ActiveControl is SymbolManager || (ActiveControl is Grid && ActiveControl.Parent is SymbolManager)) && _symbolManager != null)
                {
                    _symbolManager.ItemClick(item as ButtonItem);
                }
                else if (ActiveControl is ScanManager)
                {
                    _scanManager.ItemClick(item as ButtonItem);
                }
                else if ((ActiveControl is SearchManager || (ActiveControl is Grid && ActiveControl.Parent is SearchManager)) && _searchManager != null)
                {
                    _searchManager.ItemClick(item as ButtonItem);
                }
                else if (ActiveControl is WorkspaceManager && _workSpaceManager != null)
                {
                    _workSpaceManager.ItemClick(item as ButtonItem);
                }
                else if (ActiveControl is LayerManager && _layerManager != null)
                {
                    _layerManager.ItemClick(item as ButtonItem);
                }
                else if (ActiveControl is AlertManager && _alertManager != null)
                {
                    _alertManager.ItemClick(item as ButtonItem);
                }
                // Check any form in focus
                else if (_appRoot.SelectedForm != null && ((Form)_appRoot.SelectedForm).MdiParent == null)
                {
                    // A selected form with no MDI parent is floating, so it gets the command even
                    // though the main window has focus.
                    _appRoot.SelectedForm.ItemClick(itemName, item);
                }
                else if (ActiveControl is Form)
                {
                    ((IFormChild)ActiveMdiChildEx).ItemClick(itemName, item);
                }
                else if (ActiveControl is WatchlistGridView)
                {
                    ((WatchlistGridView)ActiveMdiChildEx).ItemClick(itemName, item);
                }
                else if (ActiveControl is MdiClient)
                {
                    // When the MDI client area has focus, the click goes to whichever of the
                    // symbol or scan panels is visible. The symbol panel is tried first.
                    if (IsPanelVisible("panelSymbols"))
                    {
                        _symbolManager.ItemClick(item as ButtonItem);
                    }
                    else if (IsPanelVisible("panelScans"))
                    {
                        _scanManager.ItemClick(item as ButtonItem);
                    }
                }
                else if (ActiveControl is DockSite)
                {
                    // When a dock site has focus, only items whose names hold "Color" are passed
                    // on, and they go to the symbol manager.
                    if (itemName.IndexOf("Color") > -1)
                    {
                        _symbolManager.ItemClick(item as ButtonItem);
                    }
                }
                else if (ActiveControl is SymbolComboBox)
                {
                    // try to distribute raw toolbar item clicks
                    _controlManager.ItemClick(item as ButtonItem, ActiveControl);
                }
            }
        }

        #region SysShortCutKeyPressed handling

        // All shortcut keys handled by this basemdiform and forms inherited from this
        // alert form has its own form for showing its main form
        // Note : FormFilter uses SysShortCutKeyPressed in FormChild.cs
        public void FormChild_SysShortCutKeyPressed(BaseItem item)
        {
            // Shortcuts are passed on only while the selected form is floating. They go through
            // the bar manager's ItemClick handler and not through GlobalItemClick.
            if (_appRoot.SelectedForm != null && ((Form)_appRoot.SelectedForm).MdiParent == null)
            {
                // Calling GlobalItemClick(..) directly will lead to freezing
                dotNetBarManager_ItemClick(item, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Fills and enables menus just before they appear. It uses the same name mapping as
        /// GlobalItemClick, so a context copy of a menu gets the same update as the main one.
        /// </summary>
        private void dotNetBarManager_PopupOpen(object sender, PopupOpenEventArgs e)
        {
            var popupMenu = sender as BaseItem;
            if (popupMenu == null) return;

            string itemName = popupMenu.Name;
            // Replace Name
            if (itemName.IndexOf("Context") > -1)
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            if (popupMenu.Name.IndexOf("buttonItem") > -1) itemName = popupMenu.GlobalName;

            // Populate menu before showing
            switch (itemName)
            {
                case "MdiMenuFile":
                    UpdateFileMenu();
                    break;

                case "FormExport":
                    UpdateExportMenu();
                    break;

                case "FormMenuEdit":
                    UpdateEditMenu();
                    break;

                case "MdiMenuView":
                    UpdateViewMenu();
                    break;

                case "MdiMenuTools":
                    UpdateToolsMenu();
                    break;

                case "MdiMenuWindow":
                    UpdateWindowMenu();
                    break;

                case "FormMenuFormat":
                    UpdateFormatMenu();
                    break;

                case "MdiMenuActions":
                    UpdateActionMenu();
                    break;

                case "MdiMenuAlerts":
                    UpdateAlertMenu();
                    break;

                case "PopupMdiTab":

                    // Make sure we are right clicking on a tab
                    TabItem tab = TabItemFromPoint(tabStrip.PointToClient(MousePosition));
                    // Right-clicking where there is no tab cancels the popup. Otherwise the tab
                    // under the mouse is selected first, so the menu's commands apply to that tab.
                    if (tab == null)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        tabStrip.SelectedTab = tab;
                    }
                    break;
            }

            // Float windows
            if (itemName == "PopupScan"
                || itemName == "PopupChartPane"
                || itemName == "PopupBrowserMain"
                || itemName == "PopupAlertFormManGrid")
            {
                // Popups that offer the float command get its status updated before they show.
                dotNetBarManager_SetFloatWindowStatus();
            }

            // For adding WatchList menu item
            if (itemName == "FormMenuEdit"
                || itemName == "PopupChartPane"
                || itemName == "PopupScan"
                || itemName == "PopupSymbolTree"
                || itemName == "PopupSymbolList"
                || itemName == "PopupSearchList"
                || itemName == "PopupChartWidget"
                || itemName == "PopupAlertManagerTree"
                || itemName == "PopupAlertGrid"
                || itemName == "PopupAlertFormManGrid")
            {
                // Adds the watchlist item to each popup where symbols can be picked.
                dotNetBarManager_AddWatchListItem(popupMenu);
            }

            if (itemName == "PopupSymbolList" || itemName == "PopupScan")
            {
                // Colour items added here are removed again in dotNetBarManager_PopupClose for the
                // same two popups.
                dotNetBarManager_AddColorItem(popupMenu);
            }
        }

        /// <summary>
        /// Uses the same name mapping as PopupOpen. After the Edit menu closes, select-all and
        /// create-watchlist are set back to enabled, whatever state the menu showed them in.
        /// </summary>
        private void dotNetBarManager_PopupClose(object sender, EventArgs e)
        {
            var popupMenu = sender as BaseItem;
            if (popupMenu == null) return;

            string itemName = popupMenu.Name;
            // Replace Name
            if (itemName.IndexOf("Context") > -1)
                itemName = itemName.Substring(0, itemName.IndexOf("Context"));
            if (popupMenu.Name.IndexOf("buttonItem") > -1) itemName = popupMenu.GlobalName;


            if (itemName == "FormMenuEdit")
            {
                SetItemEnabled("GlobalSelectAll", true);
                SetItemEnabled("GlobalCreateAsWatchList", true);
            }
            else if (itemName == "PopupDragDropOption")
            {
                // Closing the drag-drop options menu is reported to the manager of the active
                // panel, either symbols or workspaces. Other panels are not told.
                if (ActivePanelName == "panelSymbols")
                {
                    _symbolManager.DragDropOptionContextMenuClosed();
                }
                else if (ActivePanelName == "panelWorkspaces")
                {
                    _workSpaceManager.DragDropOptionContextMenuClosed();
                }
            }
            else if (itemName == "PopupSymbolList" || itemName == "PopupScan")
            {
                dotNetBarManager_ClearColorItem(popupMenu);
            }
        }

        // Special function which will be fired while any container control is loaded,
        // It can be used as setup methods of containers without any specific calling 
        private void dotNetBarManager_ContainerLoadControl(object sender, EventArgs e)
        {
            // Creates each docked manager control when its panel loads and stores it in the field
            // that the click routing reads. Until then those fields are null. If the same panel
            // loads again, a new instance replaces the old one.
            var container = sender as BaseItem;
            if (container == null) return;

            // We need to use BaseItem because we want to set this setup function process work for both
            // ControlContainerItem and DockContainerItem

            // Check if this item can set control
            if (container is ControlContainerItem)
                _controlManager.SetDotNetBarControl((ControlContainerItem)container);

            // Set Dock Controls
            if (container is DockContainerItem)
            {
                // Check if there is a centain container enable to receive DockContainerItem
                var dockContainer = ((DockContainerItem)container);

                switch (container.Name)
                {
                    case "panelScans":
                        _scanManager = new ScanManager(_appRoot);
                        dockContainer.Control = _scanManager;
                        break;

                    case "panelSymbols":
                        _symbolManager = new SymbolManager(_appRoot);
                        dockContainer.Control = _symbolManager;
                        break;

                    case "panelSearch":
                        _searchManager = new SearchManager(_appRoot);
                        dockContainer.Control = _searchManager;
                        break;

                    case "panelWorkspaces":
                        _workSpaceManager = new WorkspaceManager(_appRoot);
                        dockContainer.Control = _workSpaceManager;
                        break;

                    case "panelLayer":
                        _layerManager = new LayerManager(_appRoot);
                        dockContainer.Control = _layerManager;
                        break;

                    case "panelAlerts":
                        _alertManager = new AlertManager(_appRoot);
                        dockContainer.Control = _alertManager;
                        break;
                }
            }
        }



        // Closing all panels or windows after their deman killed.
        private void dotNetBarManager_BarClosing(object sender, BarClosingEventArgs e)
        {
            // Unchecks the menu items that show a bar whose bar is closing, so the checks match
            // what is visible. Toolbars named "bar" plus a suffix uncheck "MdiToolbar" plus that
            // suffix, so "barDrawing" unchecks "MdiToolbarDrawing".
            var bar = sender as Bar;
            if (bar == null) return;

            if (bar.Name == "DockBarInfoWindow")
            {
                SetItemChecked("ChartInfoWindow", false);
            }
            else if (bar.Name == "DockBarWatchListReportWindow")
            {
                SetItemChecked("ChartWatchListReportWindow", false);
            }
            else if (bar.Name == "DockBarManagers")
            {
                // One bar holds every manager panel, so closing it unchecks all six manager items
                // together.
                SetItemChecked("MdiScanManager", false);
                SetItemChecked("MdiSymbolManager", false);
                SetItemChecked("MdiQuickSearchManager", false);
                SetItemChecked("MdiWorkspaceManager", false);
                SetItemChecked("MdiLayerManager", false);
                SetItemChecked("MdiAlertManager", false);

            }

            // Update Some Show Flag
            if (bar == _infoWindowBar) _showInfoWindowBar = false;
            else if (bar == _WatchListReportWindowBar) _showWatchListReportWindowBar = false;

            // Check if we are closing a toolbar
            if (bar.Name.StartsWith("bar"))
            {
                string name = bar.Name.Substring("bar".Length);
                // Update check state of buttons with this prefix
                SetItemChecked("MdiToolbar" + name, false);
            }
        }
        #endregion
    }
}
