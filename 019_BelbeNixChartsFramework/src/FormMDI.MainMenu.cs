/*
 * Builds the main menu bar, docks it with other toolbars at the top, and sets each item's text,
 * shortcut, icon index and tooltip.
 */
using DevComponents.DotNetBar;

namespace BelbeNix.ChartsFramework
{
	public partial class FormMDI : OfficeForm
	{
		/// <summary>
		/// Each menu gets its child items through SubItems.AddRange before those children's own
		/// properties are set.
		/// </summary>
		private void InitializeComponentPart3() {
			((DevComponents.DotNetBar.BaseItem)this.MdiSetAllChartToSync).Tooltip = "Set all chart windows To Sync Mode";

			((DevComponents.DotNetBar.BaseItem)this.PaneSyncSymbol).Category = "Workspace";
			((DevComponents.DotNetBar.BaseItem)this.PaneSyncSymbol).GlobalName = "PaneSyncSymbol";
			this.PaneSyncSymbol.ImageIndex = 187;
			((DevComponents.DotNetBar.BaseItem)this.PaneSyncSymbol).Name = "PaneSyncSymbol";
			((DevComponents.DotNetBar.BaseItem)this.PaneSyncSymbol).Text = "Synchronise panes";
			((DevComponents.DotNetBar.BaseItem)this.PaneSyncSymbol).Tooltip = "Synchronise panes of selected chart";
			((DevComponents.DotNetBar.BaseItem)this.MdiWindowTileContext2).Category = "Workspace";
			((DevComponents.DotNetBar.BaseItem)this.MdiWindowTileContext2).GlobalName = "MdiWindowTile";
			this.MdiWindowTileContext2.ImageIndex = 132;
			((DevComponents.DotNetBar.BaseItem)this.MdiWindowTileContext2).Name = "MdiWindowTileContext2";
			((DevComponents.DotNetBar.BaseItem)this.MdiWindowTileContext2).Text = "Tile Windows";
			((DevComponents.DotNetBar.BaseItem)this.MdiWindowTileContext2).Tooltip = "Tile Windows";
			this.dockSite6.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
			this.dockSite6.Dock = System.Windows.Forms.DockStyle.Right;
			this.dockSite6.Location = new System.Drawing.Point(1267, 50);
			this.dockSite6.Name = "dockSite6";
			this.dockSite6.Size = new System.Drawing.Size(0, 464);
			this.dockSite6.TabIndex = 5;
			this.dockSite6.TabStop = false;

			this.dockSite7.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
			this.dockSite7.Controls.Add(this.barMainMenu);
			this.dockSite7.Controls.Add(this.barSymbol);
			this.dockSite7.Controls.Add(this.barActions);
			this.dockSite7.Controls.Add(this.barFullScreen);
			this.dockSite7.Controls.Add(this.barChartStyle);
			this.dockSite7.Controls.Add(this.barChartTools);
			this.dockSite7.Controls.Add(this.barWeb);
			this.dockSite7.Dock = System.Windows.Forms.DockStyle.Top;
			this.dockSite7.Location = new System.Drawing.Point(0, 0);
			this.dockSite7.Name = "dockSite7";
			this.dockSite7.Size = new System.Drawing.Size(1267, 50);
			this.dockSite7.TabIndex = 6;
			this.dockSite7.TabStop = false;
			// barMainMenu
			this.barMainMenu.AccessibleDescription = "DotNetBar Bar (barMainMenu)";
			this.barMainMenu.AccessibleName = "DotNetBar Bar";
			this.barMainMenu.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
			this.barMainMenu.DockSide = DevComponents.DotNetBar.eDockSide.Top;
			this.barMainMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.barMainMenu.IsMaximized = false;
			this.barMainMenu.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.MdiMenuFile,
			        this.FormMenuEdit,
			        this.MdiMenuView,
			        this.FormMenuInsert,
			        this.FormMenuFormat,
			        this.FormMenuWatchlistFormat,
			        this.MdiMenuTools,
			        this.MdiMenuAlerts,
			        this.MdiMenuActions,
			        this.MdiMenuWindow,
			        this.MdiMenuHelp,
			        this.AlertHistory});
			this.barMainMenu.Location = new System.Drawing.Point(0, 0);
			this.barMainMenu.MenuBar = true;
			this.barMainMenu.Name = "barMainMenu";
			this.barMainMenu.Size = new System.Drawing.Size(1267, 24);
			this.barMainMenu.Stretch = true;
			this.barMainMenu.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
			this.barMainMenu.TabIndex = 0;
			this.barMainMenu.TabStop = false;
			this.barMainMenu.Text = "Main Menu";
			this.MdiMenuFile.GlobalName = "MdiMenuFile";
			this.MdiMenuFile.Name = "MdiMenuFile";
			this.MdiMenuFile.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.MdiFileNew,
			        this.MdiOpen,
			        this.MdiOpenMetaStock,
			        this.MdiClose,
			        this.MdiCloseWorkspace,
			        this.FormSave,
			        this.FormSaveAs,
			        this.ChartSaveAsTemplate,
			        this.MdiSaveWorkspace,
			        this.FormExport,
			        this.MdiEmail,
			        this.FormPrint,
			        this.FormPrintPreview,
			        this.FormPageSetup,
			        this.MdiRecentFiles,
			        this.MdiExit});
			this.MdiMenuFile.Text = "&File";
			this.MdiFileNew.GlobalName = "MdiFileNew";
			this.MdiFileNew.ImageIndex = 66;
			this.MdiFileNew.Name = "MdiFileNew";
			this.MdiFileNew.Text = "&New";
			this.MdiFileNew.Tooltip = "New chart or report window";
			// MdiOpen
			this.MdiOpen.Category = "General";
			this.MdiOpen.GlobalName = "MdiOpen";
			this.MdiOpen.ImageIndex = 62;
			this.MdiOpen.Name = "MdiOpen";
			this.MdiOpen.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlO);
			this.MdiOpen.Text = "&Open...";
			// MdiOpenMetaStock
			this.MdiOpenMetaStock.Category = "Chart Options";
			this.MdiOpenMetaStock.Name = "MdiOpenMetaStock";
			this.MdiOpenMetaStock.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlShiftO);
			this.MdiOpenMetaStock.Text = "Open &MetaStock...";
			this.MdiOpenMetaStock.Tooltip = "Open MetaStock data file";
			// MdiClose
			this.MdiClose.Category = "General";
			this.MdiClose.GlobalName = "MdiClose";
			this.MdiClose.Name = "MdiClose";
			this.MdiClose.Text = "&Close";
			// MdiCloseWorkspace
			this.MdiCloseWorkspace.Category = "Workspace";
			this.MdiCloseWorkspace.GlobalName = "MdiCloseWorkspace";
			this.MdiCloseWorkspace.Name = "MdiCloseWorkspace";
			this.MdiCloseWorkspace.Text = "Close  Wor&kspace";
			// FormSave
			this.FormSave.BeginGroup = true;
			this.FormSave.Category = "General";
			this.FormSave.GlobalName = "FormSave";
			this.FormSave.ImageIndex = 65;
			this.FormSave.Name = "FormSave";
			this.FormSave.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlS);
			this.FormSave.Text = "&Save";
			// FormSaveAs
			this.FormSaveAs.Category = "General";
			this.FormSaveAs.GlobalName = "FormSaveAs";
			this.FormSaveAs.Name = "FormSaveAs";
			this.FormSaveAs.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F12);
			this.FormSaveAs.Text = "Save &As";
			// ChartSaveAsTemplate
			this.ChartSaveAsTemplate.Category = "Chart Options";
			this.ChartSaveAsTemplate.GlobalName = "ChartSaveAsTemplate";
			this.ChartSaveAsTemplate.Name = "ChartSaveAsTemplate";
			this.ChartSaveAsTemplate.Text = "Save as &Template...";
			// MdiSaveWorkspace
			this.MdiSaveWorkspace.Category = "Workspace";
			this.MdiSaveWorkspace.GlobalName = "MdiSaveWorkspace";
			this.MdiSaveWorkspace.Name = "MdiSaveWorkspace";
			this.MdiSaveWorkspace.Text = "Save &Workspace...";
			// FormExport
			this.FormExport.BeginGroup = true;
			this.FormExport.GlobalName = "FormExport";
			this.FormExport.Name = "FormExport";
			this.FormExport.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.GlobalSaveAsCSV,
			        this.ChartSaveAsImage});
			this.FormExport.Text = "&Export...";
			// GlobalSaveAsCSV
			this.GlobalSaveAsCSV.Category = "General";
			this.GlobalSaveAsCSV.Name = "GlobalSaveAsCSV";
			this.GlobalSaveAsCSV.Text = "Export...";
			this.GlobalSaveAsCSV.Tooltip = "Save data as CSV file (suitable for Excel)";
			// ChartSaveAsImage
			this.ChartSaveAsImage.Category = "Chart Options";
			this.ChartSaveAsImage.GlobalName = "ChartSaveAsImage";
			this.ChartSaveAsImage.Name = "ChartSaveAsImage";
			this.ChartSaveAsImage.Text = "As Image...";
			// MdiEmail
			this.MdiEmail.GlobalName = "MdiEmail";
			this.MdiEmail.ImageIndex = 169;
			this.MdiEmail.Name = "MdiEmail";
			this.MdiEmail.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.ChartEmailChart,
			        this.ChartEmailImage,
			        this.ChartEmailTemplate,
			        this.ScanEmailScan,
			        this.MdiEmailWorkspace,
			        this.ScanEmailResults});
			this.MdiEmail.Text = "Ema&il";
			this.MdiEmail.Tooltip = "Email a document or image";
			// ChartEmailChart
			this.ChartEmailChart.GlobalName = "ChartEmailChart";
			this.ChartEmailChart.Name = "ChartEmailChart";
			this.ChartEmailChart.Text = "Chart file";
			// ChartEmailImage
			this.ChartEmailImage.GlobalName = "ChartEmailImage";
			this.ChartEmailImage.Name = "ChartEmailImage";
			this.ChartEmailImage.Text = "Chart as GIF Image";
			this.ChartEmailImage.Tooltip = "Email a picture of this chart";
			// ChartEmailTemplate
			this.ChartEmailTemplate.GlobalName = "ChartEmailTemplate";
			this.ChartEmailTemplate.Name = "ChartEmailTemplate";
			this.ChartEmailTemplate.Text = "Chart as Template";
			// ScanEmailScan
			this.ScanEmailScan.GlobalName = "ScanEmailScan";
			this.ScanEmailScan.Name = "ScanEmailScan";
			this.ScanEmailScan.Text = "Scan file";
			// MdiEmailWorkspace
			this.MdiEmailWorkspace.GlobalName = "MdiEmailWorkspace";
			this.MdiEmailWorkspace.Name = "MdiEmailWorkspace";
			this.MdiEmailWorkspace.Text = "Workspace";
			// ScanEmailResults
			this.ScanEmailResults.GlobalName = "ScanEmailResults";
			this.ScanEmailResults.Name = "ScanEmailResults";
			this.ScanEmailResults.Text = "Scan results";
			// FormPrint
			this.FormPrint.BeginGroup = true;
			this.FormPrint.Category = "General";
			this.FormPrint.GlobalName = "FormPrint";
			this.FormPrint.ImageIndex = 63;
			this.FormPrint.Name = "FormPrint";
			this.FormPrint.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlP);
			this.FormPrint.Text = "&Print...";
			// FormPrintPreview
			this.FormPrintPreview.Category = "General";
			this.FormPrintPreview.GlobalName = "FormPrintPreview";
			this.FormPrintPreview.ImageIndex = 64;
			this.FormPrintPreview.Name = "FormPrintPreview";
			this.FormPrintPreview.Text = "Print Pre&view";
			// FormPageSetup
			this.FormPageSetup.Category = "General";
			this.FormPageSetup.GlobalName = "FormPageSetup";
			this.FormPageSetup.Name = "FormPageSetup";
			this.FormPageSetup.Text = "Pa&ge Setup...";
			// MdiRecentFiles
			this.MdiRecentFiles.BeginGroup = true;
			this.MdiRecentFiles.GlobalName = "MdiRecentFiles";
			this.MdiRecentFiles.Name = "MdiRecentFiles";
			this.MdiRecentFiles.Text = "&Recent Files";
			// MdiExit
			this.MdiExit.BeginGroup = true;
			this.MdiExit.Category = "General";
			this.MdiExit.GlobalName = "MdiExit";
			this.MdiExit.Name = "MdiExit";
			this.MdiExit.Text = "E&xit";
			this.FormMenuEdit.GlobalName = "FormMenuEdit";
			this.FormMenuEdit.Name = "FormMenuEdit";
			this.FormMenuEdit.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.FormUndo,
			        this.FormRedo,
			        this.FormCut,
			        this.GlobalCopy,
			        this.FormPaste,
			        this.GlobalDelete,
			        this.ChartDeleteAll,
			        this.GlobalCopySymbols,
			        this.GlobalSelectAll,
			        this.GlobalCreateAsWatchList,
			        this.GlobalPopupAddToWatchList});
			this.FormMenuEdit.Text = "&Edit";
			// FormUndo
			this.FormUndo.Category = "General";
			this.FormUndo.GlobalName = "FormUndo";
			this.FormUndo.ImageIndex = 72;
			this.FormUndo.Name = "FormUndo";
			this.FormUndo.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlZ);
			this.FormUndo.Text = "&Undo";
			// FormRedo
			this.FormRedo.Category = "General";
			this.FormRedo.GlobalName = "FormRedo";
			this.FormRedo.ImageIndex = 73;
			this.FormRedo.Name = "FormRedo";
			this.FormRedo.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlY);
			this.FormRedo.Text = "&Redo";
			// FormCut
			this.FormCut.Category = "General";
			this.FormCut.GlobalName = "FormCut";
			this.FormCut.ImageIndex = 69;
			this.FormCut.Name = "FormCut";
			this.FormCut.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlX);
			this.FormCut.Text = "Cu&t";
			// GlobalCopy
			this.GlobalCopy.BeginGroup = true;
			this.GlobalCopy.Category = "General";
			this.GlobalCopy.GlobalName = "GlobalCopy";
			this.GlobalCopy.ImageIndex = 70;
			this.GlobalCopy.Name = "GlobalCopy";
			this.GlobalCopy.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
			this.GlobalCopy.Text = "&Copy";
			// FormPaste
			this.FormPaste.GlobalName = "FormPaste";
			this.FormPaste.ImageIndex = 71;
			this.FormPaste.Name = "FormPaste";
			this.FormPaste.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlV);
			this.FormPaste.Text = "Paste";
			// GlobalDelete
			this.GlobalDelete.Category = "General";
			this.GlobalDelete.GlobalName = "GlobalDelete";
			this.GlobalDelete.ImageIndex = 12;
			this.GlobalDelete.Name = "GlobalDelete";
			this.GlobalDelete.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.Del);
			this.GlobalDelete.Text = "Delete";
			this.GlobalDelete.Tooltip = "Delete Selection";
			// ChartDeleteAll
			this.ChartDeleteAll.BeginGroup = true;
			this.ChartDeleteAll.Category = "Chart Options";
			this.ChartDeleteAll.GlobalName = "ChartDeleteAll";
			this.ChartDeleteAll.Name = "ChartDeleteAll";
			this.ChartDeleteAll.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlDel);
			this.ChartDeleteAll.Text = "Delete All...";
			// GlobalCopySymbols
			this.GlobalCopySymbols.GlobalName = "GlobalCopySymbols";
			this.GlobalCopySymbols.Name = "GlobalCopySymbols";
			this.GlobalCopySymbols.Text = "Copy Symbols";
			this.GlobalCopySymbols.Tooltip = "Copy Symbols";
			// GlobalSelectAll
			this.GlobalSelectAll.Category = "General";
			this.GlobalSelectAll.GlobalName = "GlobalSelectAll";
			this.GlobalSelectAll.Name = "GlobalSelectAll";
			this.GlobalSelectAll.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlA);
			this.GlobalSelectAll.Text = "Select &All";
			// GlobalCreateAsWatchList
			this.GlobalCreateAsWatchList.BeginGroup = true;
			this.GlobalCreateAsWatchList.GlobalName = "GlobalCreateAsWatchList";
			this.GlobalCreateAsWatchList.ImageIndex = 171;
			this.GlobalCreateAsWatchList.Name = "GlobalCreateAsWatchList";
			this.GlobalCreateAsWatchList.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlW);
			this.GlobalCreateAsWatchList.Text = "Create as &WatchList";
			this.GlobalCreateAsWatchList.Tooltip = "Create as WatchList";
			// GlobalPopupAddToWatchList
			this.GlobalPopupAddToWatchList.GlobalName = "GlobalPopupAddToWatchList";
			this.GlobalPopupAddToWatchList.Name = "GlobalPopupAddToWatchList";
			this.GlobalPopupAddToWatchList.Text = "Add to WatchList";
			this.GlobalPopupAddToWatchList.Tooltip = "Add to WatchList";
			// MdiMenuView
			this.MdiMenuView.GlobalName = "MdiMenuView";
			this.MdiMenuView.Name = "MdiMenuView";
			this.MdiMenuView.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
					this.FormChangeSymbol,
			        this.MdiViewToolbars,
			        this.MdiViewPanels,
			        this.MdiViewTabStrip,
			        this.MdiToolbarStatusBar,
			        this.BrowserBack,
			        this.BrowserForward,
			        this.BrowserStop,
			        this.BrowserRefresh,
			        this.ChartCrosshair,
			        this.ChartViewVolumePane,
			        this.ChartViewNotesPane,
			        this.ChartAxis,
			        this.ChartZoom,
			        this.ChartAutoScroll,
			        this.ChartAutoScale,
			        this.ChartShowHiddenItems,
			        this.ChartTrainingMode,
			        this.ScanNewLinkedChart,
			        this.ScanSelectLinkedChart,
			        this.ScanClearLinkedChart,
			        this.ScanStart,
			        this.ScanCancel,
			        this.ScanProperties,
			        this.WindowPaneSize,
			        this.ChartStackIndicators
			        });
			this.MdiMenuView.Text = "&View";
			this.FormChangeSymbol.Category = "General";
			this.FormChangeSymbol.GlobalName = "FormChangeSymbol";
			this.FormChangeSymbol.Name = "FormChangeSymbol";
			this.FormChangeSymbol.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F4);
			this.FormChangeSymbol.Text = "Change Symbol...";
			// MdiViewToolbars
			this.MdiViewToolbars.BeginGroup = true;
			this.MdiViewToolbars.GlobalName = "MdiViewToolbars";
			this.MdiViewToolbars.Name = "MdiViewToolbars";
			this.MdiViewToolbars.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.MdiToolbarTraining,
			        this.MdiToolbarTimeRange,
			        this.MdiToolbarPeriod,
			        this.MdiToolbarIndicators,
			        this.MdiToolbarTemplates,
			        this.MdiToolbarLineStudies,
			        this.MdiToolbarBullScan,
			        this.MdiToolbarWorkspace,
			        this.MdiToolbarActions,
			        this.MdiToolbarFullScreen,
			        this.MdiToolbarChartStyle,
			        this.MdiToolbarChartTools,
			        this.MdiToolbarWeb,
			        this.MdiToolbarSecurity,
			        this.MdiCustomize,
			        this.ChartTemplateToolbar});
			this.MdiViewToolbars.Text = "Toolbars";
			this.MdiToolbarTraining.Checked = true;
			this.MdiToolbarTraining.GlobalName = "MdiToolbarTraining";
			this.MdiToolbarTraining.Name = "MdiToolbarTraining";
			this.MdiToolbarTraining.Text = "Training";
			this.MdiToolbarTimeRange.Checked = true;
			this.MdiToolbarTimeRange.Name = "MdiToolbarTimeRange";
			this.MdiToolbarTimeRange.Text = "Time Range";
			this.MdiToolbarPeriod.Checked = true;
			this.MdiToolbarPeriod.Name = "MdiToolbarPeriod";
			this.MdiToolbarPeriod.Text = "Chart Period";
			this.MdiToolbarIndicators.GlobalName = "MdiToolbarIndicators";
			this.MdiToolbarIndicators.Name = "MdiToolbarIndicators";
			this.MdiToolbarIndicators.Text = "Indicators";
			this.MdiToolbarTemplates.GlobalName = "MdiToolbarTemplates";
			this.MdiToolbarTemplates.Name = "MdiToolbarTemplates";
			this.MdiToolbarTemplates.Text = "Templates";
			this.MdiToolbarLineStudies.Checked = true;
			this.MdiToolbarLineStudies.GlobalName = "MdiToolbarLineStudies";
			this.MdiToolbarLineStudies.Name = "MdiToolbarLineStudies";
			this.MdiToolbarLineStudies.Text = "Line Studies";
			this.MdiToolbarBullScan.Checked = true;
			this.MdiToolbarBullScan.GlobalName = "MdiToolbarBullScan";
			this.MdiToolbarBullScan.Name = "MdiToolbarBullScan";
			this.MdiToolbarBullScan.Text = "BullScan";
			this.MdiToolbarWorkspace.Checked = true;
			this.MdiToolbarWorkspace.GlobalName = "MdiToolbarWorkspace";
			this.MdiToolbarWorkspace.Name = "MdiToolbarWorkspace";
			this.MdiToolbarWorkspace.Text = "Workspace";
			this.MdiToolbarActions.Checked = true;
			this.MdiToolbarActions.GlobalName = "MdiToolbarActions";
			this.MdiToolbarActions.Name = "MdiToolbarActions";
			this.MdiToolbarActions.Text = "Actions";
			this.MdiToolbarFullScreen.GlobalName = "MdiToolbarFullScreen";
			this.MdiToolbarFullScreen.Name = "MdiToolbarFullScreen";
			this.MdiToolbarFullScreen.Text = "Full Screen";
			this.MdiToolbarChartStyle.Checked = true;
			this.MdiToolbarChartStyle.GlobalName = "MdiToolbarChartStyle";
			this.MdiToolbarChartStyle.Name = "MdiToolbarChartStyle";
			this.MdiToolbarChartStyle.Text = "Chart Style";
			this.MdiToolbarChartTools.Checked = true;
			this.MdiToolbarChartTools.GlobalName = "MdiToolbarChartTools";
			this.MdiToolbarChartTools.Name = "MdiToolbarChartTools";
			this.MdiToolbarChartTools.Text = "Chart Tools";
			this.MdiToolbarWeb.GlobalName = "MdiToolbarWeb";
			this.MdiToolbarWeb.Name = "MdiToolbarWeb";
			this.MdiToolbarWeb.Text = "Web";
			this.MdiToolbarSecurity.Checked = true;
			this.MdiToolbarSecurity.GlobalName = "MdiToolbarSecurity";
			this.MdiToolbarSecurity.Name = "MdiToolbarSecurity";
			this.MdiToolbarSecurity.Text = "Security";
			this.MdiCustomize.BeginGroup = true;
			this.MdiCustomize.GlobalName = "MdiCustomize";
			this.MdiCustomize.Name = "MdiCustomize";
			this.MdiCustomize.Text = "Customise...";
			this.ChartTemplateToolbar.GlobalName = "ChartTemplateToolbar";
			this.ChartTemplateToolbar.ImageIndex = 184;
			this.ChartTemplateToolbar.Name = "ChartTemplateToolbar";
			this.ChartTemplateToolbar.Text = "Customise Templates...";
			this.ChartTemplateToolbar.Tooltip = "Customise Templates";
			// MdiViewPanels
			this.MdiViewPanels.GlobalName = "MdiViewPanels";
			this.MdiViewPanels.Name = "MdiViewPanels";
			this.MdiViewPanels.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.ChartInfoWindow,
			        this.ChartWatchListReportWindow,
			        this.MdiTogglePanelBar,
			        this.MdiSymbolManager,
			        this.MdiScanManager,
			        this.MdiAlertManager,
			        this.MdiPortfolioManager,
			        this.MdiWorkspaceManager,
			        this.MdiLayerManager,
			        this.MdiQuickSearchManager});
			this.MdiViewPanels.Text = "Panels";
			// ChartInfoWindow
			this.ChartInfoWindow.Category = "Chart Options";
			this.ChartInfoWindow.GlobalName = "ChartInfoWindow";
			this.ChartInfoWindow.ImageIndex = 8;
			this.ChartInfoWindow.Name = "ChartInfoWindow";
			this.ChartInfoWindow.Text = "Price Info Window";
			this.ChartInfoWindow.Tooltip = "Show/Hide Info Window";
			// ChartWatchListReportWindow
			this.ChartWatchListReportWindow.Category = "Chart Options";
			this.ChartWatchListReportWindow.GlobalName = "ChartWatchListReportWindow";
			this.ChartWatchListReportWindow.Name = "ChartWatchListReportWindow";
			this.ChartWatchListReportWindow.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlShiftW);
			this.ChartWatchListReportWindow.Text = "WatchList Report Window";
			// MdiTogglePanelBar
			this.MdiTogglePanelBar.BeginGroup = true;
			this.MdiTogglePanelBar.GlobalName = "MdiTogglePanelBar";
			this.MdiTogglePanelBar.Name = "MdiTogglePanelBar";
			this.MdiTogglePanelBar.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F8);
			this.MdiTogglePanelBar.Text = "Control Panel";
			// MdiSymbolManager
			this.MdiSymbolManager.GlobalName = "MdiSymbolManager";
			this.MdiSymbolManager.ImageIndex = 171;
			this.MdiSymbolManager.Name = "MdiSymbolManager";
			this.MdiSymbolManager.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F6);
			this.MdiSymbolManager.Text = "Security Manager";
			this.MdiSymbolManager.Tooltip = "Security Manager";
			// MdiScanManager
			this.MdiScanManager.GlobalName = "MdiScanManager";
			this.MdiScanManager.ImageIndex = 123;
			this.MdiScanManager.Name = "MdiScanManager";
			this.MdiScanManager.Text = "BullScan Manager";
			// MdiAlertManager
			this.MdiAlertManager.GlobalName = "MdiAlertManager";
			this.MdiAlertManager.ImageIndex = 192;
			this.MdiAlertManager.Name = "MdiAlertManager";
			this.MdiAlertManager.Text = "Alert Summary";
			// MdiPortfolioManager
			this.MdiPortfolioManager.GlobalName = "MdiPortfolioManager";
			this.MdiPortfolioManager.ImageIndex = 188;
			this.MdiPortfolioManager.Name = "MdiPortfolioManager";
			this.MdiPortfolioManager.Text = "Portfolio Manager";
			// MdiWorkspaceManager
			this.MdiWorkspaceManager.BeginGroup = true;
			this.MdiWorkspaceManager.GlobalName = "MdiWorkspaceManager";
			this.MdiWorkspaceManager.ImageIndex = 190;
			this.MdiWorkspaceManager.Name = "MdiWorkspaceManager";
			this.MdiWorkspaceManager.Text = "Workspace Manager";
			// MdiLayerManager
			this.MdiLayerManager.GlobalName = "MdiLayerManager";
			this.MdiLayerManager.ImageIndex = 191;
			this.MdiLayerManager.Name = "MdiLayerManager";
			this.MdiLayerManager.Text = "Layer Manager";
			// MdiQuickSearchManager
			this.MdiQuickSearchManager.GlobalName = "MdiQuickSearchManager";
			this.MdiQuickSearchManager.ImageIndex = 121;
			this.MdiQuickSearchManager.Name = "MdiQuickSearchManager";
			this.MdiQuickSearchManager.Text = "Quick Search";
			// MdiViewTabStrip
			this.MdiViewTabStrip.Checked = true;
			this.MdiViewTabStrip.GlobalName = "MdiViewTabStrip";
			this.MdiViewTabStrip.Name = "MdiViewTabStrip";
			this.MdiViewTabStrip.Text = "View Window Tabs";
			// MdiToolbarStatusBar
			this.MdiToolbarStatusBar.Checked = true;
			this.MdiToolbarStatusBar.GlobalName = "MdiToolbarStatusBar";
			this.MdiToolbarStatusBar.Name = "MdiToolbarStatusBar";
			this.MdiToolbarStatusBar.Text = "Status Bar";
			// BrowserBack
			this.BrowserBack.BeginGroup = true;
			this.BrowserBack.Category = "Browser";
			this.BrowserBack.GlobalName = "BrowserBack";
			this.BrowserBack.ImageIndex = 117;
			this.BrowserBack.Name = "BrowserBack";
			this.BrowserBack.Text = "Back";
			this.BrowserBack.Tooltip = "Browse Back";
			// BrowserForward
			this.BrowserForward.Category = "Browser";
			this.BrowserForward.GlobalName = "BrowserForward";
			this.BrowserForward.ImageIndex = 117;
			this.BrowserForward.Name = "BrowserForward";
			this.BrowserForward.Text = "Forward";
			this.BrowserForward.Tooltip = "Browse Forward";
			// BrowserStop
			this.BrowserStop.Category = "Browser";
			this.BrowserStop.GlobalName = "BrowserStop";
			this.BrowserStop.ImageIndex = 74;
			this.BrowserStop.Name = "BrowserStop";
			this.BrowserStop.Text = "&Stop";
			this.BrowserStop.Tooltip = "Stop Loading";
			// BrowserRefresh
			this.BrowserRefresh.Category = "Browser";
			this.BrowserRefresh.GlobalName = "BrowserRefresh";
			this.BrowserRefresh.ImageIndex = 75;
			this.BrowserRefresh.Name = "BrowserRefresh";
			this.BrowserRefresh.Text = "&Refresh";
			this.BrowserRefresh.Tooltip = "Reload Content";
			// ChartCrosshair
			this.ChartCrosshair.BeginGroup = true;
			this.ChartCrosshair.Category = "Chart Options";
			this.ChartCrosshair.GlobalName = "ChartCrosshair";
			this.ChartCrosshair.ImageIndex = 9;
			this.ChartCrosshair.Name = "ChartCrosshair";
			this.ChartCrosshair.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlShiftX);
			this.ChartCrosshair.Text = "Crosshair";
			this.ChartCrosshair.Tooltip = "Show/Hide Crosshair";
			// ChartViewVolumePane
			this.ChartViewVolumePane.BeginGroup = true;
			this.ChartViewVolumePane.Category = "Chart Options";
			this.ChartViewVolumePane.GlobalName = "ChartViewVolumePane";
			this.ChartViewVolumePane.Name = "ChartViewVolumePane";
			this.ChartViewVolumePane.Text = "Show Volume";
			this.ChartViewVolumePane.Tooltip = "View Volume Pane";
			// ChartViewNotesPane
			this.ChartViewNotesPane.Category = "Chart Options";
			this.ChartViewNotesPane.GlobalName = "ChartViewNotesPane";
			this.ChartViewNotesPane.ImageIndex = 193;
			this.ChartViewNotesPane.Name = "ChartViewNotesPane";
			this.ChartViewNotesPane.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlM);
			this.ChartViewNotesPane.Text = "Show Chart Memo";
			this.ChartViewNotesPane.Tooltip = "View Chart Memo Pane";
			// ChartAxis
			this.ChartAxis.GlobalName = "ChartAxis";
			this.ChartAxis.Name = "ChartAxis";
			this.ChartAxis.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.ChartViewRightAxis,
			        this.ChartViewLeftAxis,
			        this.ChartViewTimeAxis});
			this.ChartAxis.Text = "Show Axis";
			this.ChartAxis.Tooltip = "Axis options";
			// ChartViewRightAxis
			this.ChartViewRightAxis.Category = "Chart Options";
			this.ChartViewRightAxis.GlobalName = "ChartViewRightAxis";
			this.ChartViewRightAxis.Name = "ChartViewRightAxis";
			this.ChartViewRightAxis.Text = "Right Axis";
			this.ChartViewRightAxis.Tooltip = "View Right Axis";
			// ChartViewLeftAxis
			this.ChartViewLeftAxis.Category = "Chart Options";
			this.ChartViewLeftAxis.GlobalName = "ChartViewLeftAxis";
			this.ChartViewLeftAxis.Name = "ChartViewLeftAxis";
			this.ChartViewLeftAxis.Text = "Left Axis";
			this.ChartViewLeftAxis.Tooltip = "View Left Axis";
			// ChartViewTimeAxis
			this.ChartViewTimeAxis.Category = "Chart Options";
			this.ChartViewTimeAxis.GlobalName = "ChartViewTimeAxis";
			this.ChartViewTimeAxis.Name = "ChartViewTimeAxis";
			this.ChartViewTimeAxis.Text = "Time Axis";
			this.ChartViewTimeAxis.Tooltip = "View Time Axis";
			// ChartZoom
			this.ChartZoom.GlobalName = "ChartZoom";
			this.ChartZoom.Name = "ChartZoom";
			this.ChartZoom.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.WidgetZoomBoxContext,
			        this.ChartUndoZoomContext,
			        this.ChartFitToWindowContext2,
			        this.ChartZoomTimeInContext2,
			        this.ChartZoomTimeOutContext2});
			this.ChartZoom.Text = "Zoom";
			// WidgetZoomBoxContext
			this.WidgetZoomBoxContext.Category = "Chart Time Axis";
			this.WidgetZoomBoxContext.GlobalName = "WidgetZoomBox";
			this.WidgetZoomBoxContext.ImageIndex = 7;
			this.WidgetZoomBoxContext.Name = "WidgetZoomBoxContext";
			this.WidgetZoomBoxContext.Text = "Zoom Box";
			this.WidgetZoomBoxContext.Tooltip = "Selects an area to zoom in on";
			// ChartUndoZoomContext
			this.ChartUndoZoomContext.Category = "Chart Time Axis";
			this.ChartUndoZoomContext.GlobalName = "ChartUndoZoom";
			this.ChartUndoZoomContext.ImageIndex = 11;
			this.ChartUndoZoomContext.Name = "ChartUndoZoomContext";
			this.ChartUndoZoomContext.Text = "Undo Zoom Box";
			this.ChartUndoZoomContext.Tooltip = "Undo Zoom Box";
			// ChartFitToWindowContext2
			this.ChartFitToWindowContext2.Category = "Chart Time Axis";
			this.ChartFitToWindowContext2.GlobalName = "ChartFitToWindow";
			this.ChartFitToWindowContext2.ImageIndex = 4;
			this.ChartFitToWindowContext2.Name = "ChartFitToWindowContext2";
			this.ChartFitToWindowContext2.Text = "Fit to Window";
			this.ChartFitToWindowContext2.Tooltip = "Fit to Window";
			// ChartZoomTimeInContext2
			this.ChartZoomTimeInContext2.Category = "Chart Time Axis";
			this.ChartZoomTimeInContext2.GlobalName = "ChartZoomTimeIn";
			this.ChartZoomTimeInContext2.ImageIndex = 2;
			this.ChartZoomTimeInContext2.Name = "ChartZoomTimeInContext2";
			this.ChartZoomTimeInContext2.Text = "Zoom In";
			this.ChartZoomTimeInContext2.Tooltip = "Zoom In on Timeline (Shortcut: +)";
			// ChartZoomTimeOutContext2
			this.ChartZoomTimeOutContext2.Category = "Chart Time Axis";
			this.ChartZoomTimeOutContext2.GlobalName = "ChartZoomTimeOut";
			this.ChartZoomTimeOutContext2.ImageIndex = 3;
			this.ChartZoomTimeOutContext2.Name = "ChartZoomTimeOutContext2";
			this.ChartZoomTimeOutContext2.Text = "Zoom Out";
			this.ChartZoomTimeOutContext2.Tooltip = "Zoom Out on Timeline (Shortcut: -)";
			// ChartAutoScroll
			this.ChartAutoScroll.BeginGroup = true;
			this.ChartAutoScroll.Category = "Chart Time Axis";
			this.ChartAutoScroll.GlobalName = "ChartAutoScroll";
			this.ChartAutoScroll.ImageIndex = 5;
			this.ChartAutoScroll.Name = "ChartAutoScroll";
			this.ChartAutoScroll.Text = "Auto Scroll Time";
			this.ChartAutoScroll.Tooltip = "Auto Scroll Time";
			// ChartAutoScale
			this.ChartAutoScale.Category = "Chart Options";
			this.ChartAutoScale.GlobalName = "ChartAutoScale";
			this.ChartAutoScale.ImageIndex = 6;
			this.ChartAutoScale.Name = "ChartAutoScale";
			this.ChartAutoScale.Text = "Auto Scale Value Axis";
			this.ChartAutoScale.Tooltip = "Auto Scale Value Axis";
			// ChartShowHiddenItems
			this.ChartShowHiddenItems.BeginGroup = true;
			this.ChartShowHiddenItems.Category = "Chart Options";
			this.ChartShowHiddenItems.GlobalName = "ChartShowHiddenItems";
			this.ChartShowHiddenItems.Name = "ChartShowHiddenItems";
			this.ChartShowHiddenItems.Text = "Show Hidden Items";
			// ChartTrainingMode
			this.ChartTrainingMode.BeginGroup = true;
			this.ChartTrainingMode.GlobalName = "ChartTrainingMode";
			this.ChartTrainingMode.ImageIndex = 160;
			this.ChartTrainingMode.Name = "ChartTrainingMode";
			this.ChartTrainingMode.Text = "Training Mode";
			// ScanNewLinkedChart
			this.ScanNewLinkedChart.BeginGroup = true;
			this.ScanNewLinkedChart.Category = "BullScan";
			this.ScanNewLinkedChart.GlobalName = "ScanNewLinkedChart";
			this.ScanNewLinkedChart.ImageIndex = 150;
			this.ScanNewLinkedChart.Name = "ScanNewLinkedChart";
			this.ScanNewLinkedChart.Text = "New Linked Chart";
			this.ScanNewLinkedChart.Tooltip = "Create a new chart linked to the scan results";
			// ScanSelectLinkedChart
			this.ScanSelectLinkedChart.Category = "BullScan";
			this.ScanSelectLinkedChart.GlobalName = "ScanSelectLinkedChart";
			this.ScanSelectLinkedChart.Name = "ScanSelectLinkedChart";
			this.ScanSelectLinkedChart.Text = "Select Linked Chart";
			this.ScanSelectLinkedChart.Tooltip = "Link an existing chart to the scan results";
			// ScanClearLinkedChart
			this.ScanClearLinkedChart.Category = "BullScan";
			this.ScanClearLinkedChart.GlobalName = "ScanClearLinkedChart";
			this.ScanClearLinkedChart.Name = "ScanClearLinkedChart";
			this.ScanClearLinkedChart.Text = "Clear Linked Chart";
			this.ScanClearLinkedChart.Tooltip = "Unlink the chart linked to the scan results";
			// ScanStart
			this.ScanStart.BeginGroup = true;
			this.ScanStart.Category = "BullScan";
			this.ScanStart.GlobalName = "ScanStart";
			this.ScanStart.ImageIndex = 143;
			this.ScanStart.Name = "ScanStart";
			this.ScanStart.Text = "Start Scan";
			this.ScanStart.Tooltip = "Start Scan";
			// ScanCancel
			this.ScanCancel.Category = "BullScan";
			this.ScanCancel.GlobalName = "ScanCancel";
			this.ScanCancel.ImageIndex = 144;
			this.ScanCancel.Name = "ScanCancel";
			this.ScanCancel.Text = "Stop Scan";
			this.ScanCancel.Tooltip = "Stop Scan";
			// ScanProperties
			this.ScanProperties.Category = "BullScan";
			this.ScanProperties.GlobalName = "ScanProperties";
			this.ScanProperties.ImageIndex = 68;
			this.ScanProperties.Name = "ScanProperties";
			this.ScanProperties.Text = "Scan Properties...";
			this.ScanProperties.Tooltip = "Scan Properties";
			// WindowPaneSize
			this.WindowPaneSize.BeginGroup = true;
			this.WindowPaneSize.GlobalName = "WindowPaneSize";
			this.WindowPaneSize.Name = "WindowPaneSize";
			this.WindowPaneSize.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.MdiMaximiseWindow,
			        this.ChartMaximisePane,
			        this.MdiFullScreen});
			this.WindowPaneSize.Text = "Window/Pane Size";
			// MdiMaximiseWindow
			this.MdiMaximiseWindow.Category = "Workspace";
			this.MdiMaximiseWindow.GlobalName = "MdiMaximiseWindow";
			this.MdiMaximiseWindow.Name = "MdiMaximiseWindow";
			this.MdiMaximiseWindow.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F9);
			this.MdiMaximiseWindow.Text = "Maximize/Restore Window";
			this.MdiMaximiseWindow.Tooltip = "Toggles the window between maximised and normal sizes";
			// ChartMaximisePane
			this.ChartMaximisePane.Category = "Chart Options";
			this.ChartMaximisePane.GlobalName = "ChartMaximisePane";
			this.ChartMaximisePane.Name = "ChartMaximisePane";
			this.ChartMaximisePane.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F7);
			this.ChartMaximisePane.Text = "&Maximize/Restore Pane";
			this.ChartMaximisePane.Tooltip = "Expands/restores the curret chart to fill the charting area";
			// MdiFullScreen
			this.MdiFullScreen.Category = "Workspace";
			this.MdiFullScreen.GlobalName = "MdiFullScreen";
			this.MdiFullScreen.ImageIndex = 76;
			this.MdiFullScreen.Name = "MdiFullScreen";
			this.MdiFullScreen.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F11);
			this.MdiFullScreen.Text = "Full Screen";
			this.MdiFullScreen.Tooltip = "Full Screen";
			// ChartStackIndicators
			this.ChartStackIndicators.GlobalName = "ChartStackIndicators";
			this.ChartStackIndicators.Name = "ChartStackIndicators";
			this.ChartStackIndicators.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F3);
			this.ChartStackIndicators.Text = "Stack Indicators";
			// FormMenuInsert
			this.FormMenuInsert.GlobalName = "FormMenuInsert";
			this.FormMenuInsert.Name = "FormMenuInsert";
			this.FormMenuInsert.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.ChartInsertIndicator,
			        this.ChartInsertSecurity,
			        this.ChartRepeatWidget});
			this.FormMenuInsert.Text = "&Insert";
			// ChartInsertIndicator
			this.ChartInsertIndicator.Category = "Chart Options";
			this.ChartInsertIndicator.GlobalName = "ChartInsertIndicator";
			this.ChartInsertIndicator.ImageIndex = 163;
			this.ChartInsertIndicator.Name = "ChartInsertIndicator";
			this.ChartInsertIndicator.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlI);
			this.ChartInsertIndicator.Text = "Indicator...";
			this.ChartInsertIndicator.Tooltip = "Create or add an indicator to this chart";
			// ChartInsertSecurity
			this.ChartInsertSecurity.GlobalName = "ChartInsertSecurity";
			this.ChartInsertSecurity.Name = "ChartInsertSecurity";
			this.ChartInsertSecurity.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlE);
			this.ChartInsertSecurity.Text = "&Security...";
			this.ChartInsertSecurity.Tooltip = "Overlay a security, index or comparison on this chart";
			// ChartRepeatWidget
			this.ChartRepeatWidget.BeginGroup = true;
			this.ChartRepeatWidget.Category = "Chart Options";
			this.ChartRepeatWidget.GlobalName = "ChartRepeatWidget";
			this.ChartRepeatWidget.ImageIndex = 10;
			this.ChartRepeatWidget.Name = "ChartRepeatWidget";
			this.ChartRepeatWidget.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlR);
			this.ChartRepeatWidget.Text = "Repeat Mode";
			this.ChartRepeatWidget.Tooltip = "Repeat Linestudy Drawing (Tip: Use CTRL)";
			// FormMenuFormat
			this.FormMenuFormat.GlobalName = "FormMenuFormat";
			this.FormMenuFormat.Name = "FormMenuFormat";
			this.FormMenuFormat.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.ChartWidgetProps,
			        this.ChartRightAxisProps,
			        this.ChartLeftAxisProps,
			        this.ChartTimeAxisProps,
			        this.ChartTimeAxisMargin,
			        this.ChartPaneProps,
			        this.ChartPercent,
			        this.ChartChartProps,
			        this.ChartApplyTemplate,
			        this.ChartSetDefaultTemplate});
			this.FormMenuFormat.Text = "&Format";
			// ChartWidgetProps
			this.ChartWidgetProps.GlobalName = "ChartWidgetProps";
			this.ChartWidgetProps.ImageIndex = 68;
			this.ChartWidgetProps.Name = "ChartWidgetProps";
			this.ChartWidgetProps.Text = "Selected Object...";
			// ChartRightAxisProps
			this.ChartRightAxisProps.BeginGroup = true;
			this.ChartRightAxisProps.GlobalName = "ChartRightAxisProps";
			this.ChartRightAxisProps.Name = "ChartRightAxisProps";
			this.ChartRightAxisProps.Text = "&Right Axis...";
			// ChartLeftAxisProps
			this.ChartLeftAxisProps.GlobalName = "ChartLeftAxisProps";
			this.ChartLeftAxisProps.Name = "ChartLeftAxisProps";
			this.ChartLeftAxisProps.Text = "&Left Axis...";
			// ChartTimeAxisProps
			this.ChartTimeAxisProps.BeginGroup = true;
			this.ChartTimeAxisProps.GlobalName = "ChartTimeAxisProps";
			this.ChartTimeAxisProps.Name = "ChartTimeAxisProps";
			this.ChartTimeAxisProps.Text = "&Time Axis...";
			// ChartTimeAxisMargin
			this.ChartTimeAxisMargin.GlobalName = "ChartTimeAxisMargin";
			this.ChartTimeAxisMargin.Name = "ChartTimeAxisMargin";
			this.ChartTimeAxisMargin.Text = "Space to the right...";
			// ChartPaneProps
			this.ChartPaneProps.BeginGroup = true;
			this.ChartPaneProps.GlobalName = "ChartPaneProps";
			this.ChartPaneProps.ImageIndex = 68;
			this.ChartPaneProps.Name = "ChartPaneProps";
			this.ChartPaneProps.Text = "Pane...";
			this.ChartPaneProps.Tooltip = "Pane Properties";
			// ChartPercent
			this.ChartPercent.GlobalName = "ChartPercent";
			this.ChartPercent.Name = "ChartPercent";
			this.ChartPercent.Text = "Comparative Percent Performance";
			// ChartChartProps
			this.ChartChartProps.GlobalName = "ChartChartProps";
			this.ChartChartProps.ImageIndex = 68;
			this.ChartChartProps.Name = "ChartChartProps";
			this.ChartChartProps.Text = "Chart...";
			// ChartApplyTemplate
			this.ChartApplyTemplate.BeginGroup = true;
			this.ChartApplyTemplate.GlobalName = "ChartApplyTemplate";
			this.ChartApplyTemplate.Name = "ChartApplyTemplate";
			this.ChartApplyTemplate.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlT);
			this.ChartApplyTemplate.Text = "Apply Template...";
			// ChartSetDefaultTemplate
			this.ChartSetDefaultTemplate.Category = "Chart Options";
			this.ChartSetDefaultTemplate.GlobalName = "ChartSetDefaultTemplate";
			this.ChartSetDefaultTemplate.Name = "ChartSetDefaultTemplate";
			this.ChartSetDefaultTemplate.Text = "Set as Default Template";
			// FormMenuWatchlistFormat
			this.FormMenuWatchlistFormat.GlobalName = "FormMenuWatchlistFormat";
			this.FormMenuWatchlistFormat.Name = "FormMenuWatchlistFormat";
			this.FormMenuWatchlistFormat.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
			        this.CurrentViewItem,
			        this.CurrentSchemeItem,
			        this.WLFormatFontSize,
			        this.MdiApplyAsDefaultView});
			this.FormMenuWatchlistFormat.Text = "&Format";
			// CurrentViewItem
			this.CurrentViewItem.GlobalName = "CurrentViewItem";
			this.CurrentViewItem.Name = "CurrentViewItem";
			this.CurrentViewItem.Text = "Current View";
			// CurrentSchemeItem
			this.CurrentSchemeItem.GlobalName = "CurrentSchemeItem";
		}


		#region Buttons


		#endregion
	}
}
