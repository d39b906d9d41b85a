/*
 * Sets up the training-mode buttons and fills the chart context menu bar with hidden popups whose
 * items mostly send clicks to dotNetBarManager_ItemClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using BelbeNix.Agent;
using BelbeNix.ChartsFramework;
using DevComponents.DotNetBar;
using Microsoft.Web.WebView2.WinForms;

namespace BelbeNix.ChartsFramework
{
	public partial class FormMDI : OfficeForm
	{
		/// <summary>
		/// Some items share one GlobalName under different Names, such as ChartMinimiseAllNotes in
		/// both Notes submenus.
		/// </summary>
		private void InitializeComponentPart5()
		{
			buttonItem32.GlobalName = "ChartTrainingMode";
			buttonItem32.ImageIndex = 160;
			buttonItem32.Name = "buttonItem32";
			buttonItem32.Text = "Training Mode";
			buttonItem32.Tooltip = "Training Mode";

			ChartTrainingAutoScroll.GlobalName = "ChartTrainingAutoScroll";
			ChartTrainingAutoScroll.ImageIndex = 202;
			ChartTrainingAutoScroll.Name = "ChartTrainingAutoScroll";
			ChartTrainingAutoScroll.Text = "Auto Scroll";
			ChartTrainingAutoScroll.Tooltip = "Auto Scroll";

			ChartTrainingHideMore.GlobalName = "ChartTrainingHideMore";
			ChartTrainingHideMore.ImageIndex = 161;
			ChartTrainingHideMore.Name = "ChartTrainingHideMore";
			ChartTrainingHideMore.Text = "Hide More Data";
			ChartTrainingHideMore.Tooltip = "Hide More Data";

			ChartTrainingShowMore.GlobalName = "ChartTrainingShowMore";
			ChartTrainingShowMore.ImageIndex = 162;
			ChartTrainingShowMore.Name = "ChartTrainingShowMore";
			ChartTrainingShowMore.Text = "Show More Data";
			ChartTrainingShowMore.Tooltip = "Show More Data";

			ChartTrainingIncreaseSpeed.GlobalName = "ChartTrainingIncreaseSpeed";
			ChartTrainingIncreaseSpeed.ImageIndex = 203;
			ChartTrainingIncreaseSpeed.Name = "ChartTrainingIncreaseSpeed";
			ChartTrainingIncreaseSpeed.Text = "Increase Speed";
			ChartTrainingIncreaseSpeed.Tooltip = "Increase Speed";

			ChartTrainingDecreaseSpeed.GlobalName = "ChartTrainingDecreaseSpeed";
			ChartTrainingDecreaseSpeed.ImageIndex = 201;
			ChartTrainingDecreaseSpeed.Name = "ChartTrainingDecreaseSpeed";
			ChartTrainingDecreaseSpeed.Text = "Decrease Speed";
			ChartTrainingDecreaseSpeed.Tooltip = "Decrease Speed";

			ChartTrainingCenter.GlobalName = "ChartTrainingCenter";
			ChartTrainingCenter.ImageIndex = 181;
			ChartTrainingCenter.Name = "ChartTrainingCenter";
			ChartTrainingCenter.Text = "Centre Training Bar";
			ChartTrainingCenter.Tooltip = "Centre Training Bar";

			contextMenuBar1.Font = new System.Drawing.Font("Segoe UI", 9F);
			contextMenuBar1.Images = this.imageListToolbar;
			contextMenuBar1.IsMaximized = false;
			contextMenuBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.PopupChartTimeAxis,
            this.PopupChartValueAxis,
            this.PopupChartPane,
            this.PopupChartWidget,
            this.PopupBrowserMain,
            this.PopupBrowserEdit,
            this.PopupChartRibbon,
            this.PopupStackCharPaneBar,
            this.PopupNotesEditor,
            this.PopupStackRibbonPaneBar,
            this.PopupMdiTab,
            this.PopupScan,
            this.PopupScanManager,
            this.PopupInfoWindow,
            this.PopupAlertManagerTree,
            this.PopupAlertGrid,
            this.PopupAlertFormManGrid,
            this.PopupSymbolTree,
            this.PopupSymbolList,
            this.PopupDragDropOption,
            this.PopupSearchList,
            this.PopupWorkspaceList,
            this.PopupLayerChartPane,
            this.PopupLayerChartWidget,
            this.PopupLayerChartOverlays});
			contextMenuBar1.Location = new System.Drawing.Point(153, 160);
			contextMenuBar1.Name = "contextMenuBar1";
			contextMenuBar1.Size = new System.Drawing.Size(405, 179);
			contextMenuBar1.Stretch = true;
			contextMenuBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2003;
			contextMenuBar1.TabIndex = 23;
			contextMenuBar1.TabStop = false;
			contextMenuBar1.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.dotNetBarManager_PopupOpen);

			// 
			// PopupChartTimeAxis
			// 
			this.PopupChartTimeAxis.AutoExpandOnClick = true;
			this.PopupChartTimeAxis.GlobalName = "PopupChartTimeAxis";
			this.PopupChartTimeAxis.Name = "PopupChartTimeAxis";
			this.PopupChartTimeAxis.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													  this.ChartFitToWindowContext,
													  this.ChartZoomTimeInContext,
													  this.ChartZoomTimeOutContext,
													  this.PopupTimeAxisMove,
													  this.PopupTimeAxisDelete,
													  this.ChartTimeAxisPropsContext});
			this.PopupChartTimeAxis.Text = "Time Axis";
			this.PopupChartTimeAxis.Visible = false;
			// 
			// ChartFitToWindowContext
			// 
			this.ChartFitToWindowContext.BeginGroup = true;
			this.ChartFitToWindowContext.Category = "Chart Time Axis";
			this.ChartFitToWindowContext.GlobalName = "ChartFitToWindow";
			this.ChartFitToWindowContext.ImageIndex = 4;
			this.ChartFitToWindowContext.Name = "ChartFitToWindowContext";
			this.ChartFitToWindowContext.Text = "Fit to Window";
			this.ChartFitToWindowContext.Tooltip = "Fit to Window";
			this.ChartFitToWindowContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartZoomTimeInContext
			// 
			this.ChartZoomTimeInContext.Category = "Chart Time Axis";
			this.ChartZoomTimeInContext.GlobalName = "ChartZoomTimeIn";
			this.ChartZoomTimeInContext.ImageIndex = 2;
			this.ChartZoomTimeInContext.Name = "ChartZoomTimeInContext";
			this.ChartZoomTimeInContext.Text = "Zoom In";
			this.ChartZoomTimeInContext.Tooltip = "Zoom In on Timeline (Shortcut: +)";
			this.ChartZoomTimeInContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartZoomTimeOutContext
			// 
			this.ChartZoomTimeOutContext.Category = "Chart Time Axis";
			this.ChartZoomTimeOutContext.GlobalName = "ChartZoomTimeOut";
			this.ChartZoomTimeOutContext.ImageIndex = 3;
			this.ChartZoomTimeOutContext.Name = "ChartZoomTimeOutContext";
			this.ChartZoomTimeOutContext.Text = "Zoom &Out";
			this.ChartZoomTimeOutContext.Tooltip = "Zoom Out on Timeline (Shortcut: -)";
			this.ChartZoomTimeOutContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupTimeAxisMove
			// 
			this.PopupTimeAxisMove.BeginGroup = true;
			this.PopupTimeAxisMove.GlobalName = "PopupTimeAxisMove";
			this.PopupTimeAxisMove.Name = "PopupTimeAxisMove";
			this.PopupTimeAxisMove.Text = "&Move Pane...";
			this.PopupTimeAxisMove.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupTimeAxisDelete
			// 
			this.PopupTimeAxisDelete.GlobalName = "PopupTimeAxisDelete";
			this.PopupTimeAxisDelete.ImageIndex = 12;
			this.PopupTimeAxisDelete.Name = "PopupTimeAxisDelete";
			this.PopupTimeAxisDelete.Text = "&Delete Time Axis";
			this.PopupTimeAxisDelete.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartTimeAxisPropsContext
			// 
			this.ChartTimeAxisPropsContext.BeginGroup = true;
			this.ChartTimeAxisPropsContext.GlobalName = "ChartTimeAxisProps";
			this.ChartTimeAxisPropsContext.ImageIndex = 68;
			this.ChartTimeAxisPropsContext.Name = "ChartTimeAxisPropsContext";
			this.ChartTimeAxisPropsContext.Text = "&Time Axis...";
			this.ChartTimeAxisPropsContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartValueAxis
			// 
			this.PopupChartValueAxis.AutoExpandOnClick = true;
			this.PopupChartValueAxis.GlobalName = "PopupChartValueAxis";
			this.PopupChartValueAxis.Name = "PopupChartValueAxis";
			this.PopupChartValueAxis.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													   this.ChartAutoScaleContext,
													   this.PopupValueAxisShowTags,
													   this.PopupValueAxisInvert,
													   this.PopupValueAxisSemiLog,
													   this.PopupValueAxisHide,
													   this.PopupValueAxisResetPercent,
													   this.PopupValueAxisProps});
			this.PopupChartValueAxis.Text = "Value Axis";
			this.PopupChartValueAxis.Visible = false;
			// 
			// ChartAutoScaleContext
			// 
			this.ChartAutoScaleContext.Category = "Chart Options";
			this.ChartAutoScaleContext.GlobalName = "ChartAutoScale";
			this.ChartAutoScaleContext.ImageIndex = 6;
			this.ChartAutoScaleContext.Name = "ChartAutoScaleContext";
			this.ChartAutoScaleContext.Text = "Auto Scale Values";
			this.ChartAutoScaleContext.Tooltip = "Auto Scale Value Axis";
			this.ChartAutoScaleContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisShowTags
			// 
			this.PopupValueAxisShowTags.GlobalName = "PopupValueAxisShowTags";
			this.PopupValueAxisShowTags.Name = "PopupValueAxisShowTags";
			this.PopupValueAxisShowTags.Text = "Show Tags";
			this.PopupValueAxisShowTags.Tooltip = "Show Value Axis Tags";
			this.PopupValueAxisShowTags.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisInvert
			// 
			this.PopupValueAxisInvert.GlobalName = "PopupValueAxisInvert";
			this.PopupValueAxisInvert.Name = "PopupValueAxisInvert";
			this.PopupValueAxisInvert.Text = "Invert Scale";
			this.PopupValueAxisInvert.Tooltip = "Show the scale upside-down";
			this.PopupValueAxisInvert.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisSemiLog
			// 
			this.PopupValueAxisSemiLog.GlobalName = "PopupValueAxisSemiLog";
			this.PopupValueAxisSemiLog.Name = "PopupValueAxisSemiLog";
			this.PopupValueAxisSemiLog.Text = "Semi-log";
			this.PopupValueAxisSemiLog.Tooltip = "Makes exponential growth appear as a straight line";
			this.PopupValueAxisSemiLog.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisHide
			// 
			this.PopupValueAxisHide.BeginGroup = true;
			this.PopupValueAxisHide.GlobalName = "PopupValueAxisHide";
			this.PopupValueAxisHide.ImageIndex = 12;
			this.PopupValueAxisHide.Name = "PopupValueAxisHide";
			this.PopupValueAxisHide.Text = "Delete Axis";
			this.PopupValueAxisHide.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisResetPercent
			// 
			this.PopupValueAxisResetPercent.GlobalName = "PopupValueAxisResetPercent";
			this.PopupValueAxisResetPercent.Name = "PopupValueAxisResetPercent";
			this.PopupValueAxisResetPercent.Text = "Reset Scale to Default";
			this.PopupValueAxisResetPercent.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupValueAxisProps
			// 
			this.PopupValueAxisProps.BeginGroup = true;
			this.PopupValueAxisProps.GlobalName = "PopupValueAxisProps";
			this.PopupValueAxisProps.ImageIndex = 68;
			this.PopupValueAxisProps.Name = "PopupValueAxisProps";
			this.PopupValueAxisProps.Text = "Axis &Properties";
			this.PopupValueAxisProps.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPane
			// 
			this.PopupChartPane.AutoExpandOnClick = true;
			this.PopupChartPane.GlobalName = "PopupChartPane";
			this.PopupChartPane.Name = "PopupChartPane";
			this.PopupChartPane.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
												  this.PopupChartNew,
												  this.PopupChartInsert,
												  this.FormPasteContext,
												  this.GlobalPopupAddToWatchListContext,
												  this.ChartRefresh,
												  this.ChartClearCache,
												  this.MdiAlertSetAlertContext,
												  this.PopupChartPanes,
												  this.ChartStackIndicatorsContext,
												  this.ChartViewVolumePaneContext,
												  this.ChartPercentContext,
												  this.ChartViewNotesPaneContext,
												  this.ChartViewAxis,
												  this.ChartShowHiddenItemsContext,
												  this.PopupChartPaneNotes,
												  this.ChartApplyTemplateContext,
												  this.ChartSetDefaultTemplateContext,
												  this.ChartSaveAsTemplateContext,
												  this.GlobalFloatWindow,
												  this.ChartPopupPaneProps,
												  this.buttonItem61});
			this.PopupChartPane.Text = "Chart Pane";
			this.PopupChartPane.Visible = false;
			// 
			// PopupChartNew
			// 
			this.PopupChartNew.GlobalName = "PopupChartNew";
			this.PopupChartNew.ImageIndex = 80;
			this.PopupChartNew.Name = "PopupChartNew";
			this.PopupChartNew.Text = "&New";
			this.PopupChartNew.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartInsert
			// 
			this.PopupChartInsert.GlobalName = "PopupChartInsert";
			this.PopupChartInsert.Name = "PopupChartInsert";
			this.PopupChartInsert.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													this.ChartInsertIndicatorContext,
													this.ChartPopupInsertSecurity});
			this.PopupChartInsert.Text = "&Insert";
			// 
			// ChartInsertIndicatorContext
			// 
			this.ChartInsertIndicatorContext.GlobalName = "ChartInsertIndicator";
			this.ChartInsertIndicatorContext.ImageIndex = 163;
			this.ChartInsertIndicatorContext.Name = "ChartInsertIndicatorContext";
			this.ChartInsertIndicatorContext.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlI);
			this.ChartInsertIndicatorContext.Text = "Indicator...";
			this.ChartInsertIndicatorContext.Tooltip = "Create or add an indicator to this chart";
			this.ChartInsertIndicatorContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartPopupInsertSecurity
			// 
			this.ChartPopupInsertSecurity.GlobalName = "ChartPopupInsertSecurity";
			this.ChartPopupInsertSecurity.Name = "ChartPopupInsertSecurity";
			this.ChartPopupInsertSecurity.Text = "&Security...";
			this.ChartPopupInsertSecurity.Tooltip = "Overlay a security, index or comparison on this chart";
			this.ChartPopupInsertSecurity.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// FormPasteContext
			// 
			this.FormPasteContext.GlobalName = "FormPaste";
			this.FormPasteContext.Name = "FormPasteContext";
			this.FormPasteContext.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlV);
			this.FormPasteContext.Text = "Paste";
			this.FormPasteContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// GlobalPopupAddToWatchListContext
			// 
			this.GlobalPopupAddToWatchListContext.GlobalName = "GlobalPopupAddToWatchList";
			this.GlobalPopupAddToWatchListContext.Name = "GlobalPopupAddToWatchListContext";
			this.GlobalPopupAddToWatchListContext.Text = "Add to WatchList";
			this.GlobalPopupAddToWatchListContext.Tooltip = "Add to WatchList";
			this.GlobalPopupAddToWatchListContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartRefresh
			// 
			this.ChartRefresh.GlobalName = "ChartRefresh";
			this.ChartRefresh.Name = "ChartRefresh";
			this.ChartRefresh.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F5);
			this.ChartRefresh.Text = "Refresh";
			this.ChartRefresh.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartClearCache
			// 
			this.ChartClearCache.GlobalName = "ChartClearCache";
			this.ChartClearCache.Name = "ChartClearCache";
			this.ChartClearCache.Text = "Clear Cache";
			this.ChartClearCache.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// MdiAlertSetAlertContext
			// 
			this.MdiAlertSetAlertContext.BeginGroup = true;
			this.MdiAlertSetAlertContext.GlobalName = "MdiAlertSetAlert";
			this.MdiAlertSetAlertContext.ImageIndex = 192;
			this.MdiAlertSetAlertContext.Name = "MdiAlertSetAlertContext";
			this.MdiAlertSetAlertContext.Text = "Set Alert";
			this.MdiAlertSetAlertContext.Tooltip = "Create an new alert";
			this.MdiAlertSetAlertContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPanes
			// 
			this.PopupChartPanes.BeginGroup = true;
			this.PopupChartPanes.GlobalName = "PopupChartPanes";
			this.PopupChartPanes.Name = "PopupChartPanes";
			this.PopupChartPanes.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
												   this.ChartNewPane,
												   this.ChartDeletePane,
												   this.ChartMovePane,
												   this.ChartDeleteAllContext,
												   this.ChartAutoResizePanes,
												   this.ChartMaximisePaneContext});
			this.PopupChartPanes.Text = "&Panes";
			// 
			// ChartNewPane
			// 
			this.ChartNewPane.Category = "Chart Options";
			this.ChartNewPane.GlobalName = "ChartNewPane";
			this.ChartNewPane.Name = "ChartNewPane";
			this.ChartNewPane.Text = "New Pane";
			this.ChartNewPane.Tooltip = "Create a New Pane";
			this.ChartNewPane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartDeletePane
			// 
			this.ChartDeletePane.Category = "Chart Options";
			this.ChartDeletePane.GlobalName = "ChartDeletePane";
			this.ChartDeletePane.ImageIndex = 12;
			this.ChartDeletePane.Name = "ChartDeletePane";
			this.ChartDeletePane.Text = "Delete Pane";
			this.ChartDeletePane.Tooltip = "Delete Pane";
			this.ChartDeletePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartMovePane
			// 
			this.ChartMovePane.Category = "Chart Options";
			this.ChartMovePane.GlobalName = "ChartMovePane";
			this.ChartMovePane.Name = "ChartMovePane";
			this.ChartMovePane.Text = "Move Pane...";
			this.ChartMovePane.Tooltip = "Move Pane...";
			this.ChartMovePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartDeleteAllContext
			// 
			this.ChartDeleteAllContext.BeginGroup = true;
			this.ChartDeleteAllContext.Category = "Chart Options";
			this.ChartDeleteAllContext.GlobalName = "ChartDeleteAll";
			this.ChartDeleteAllContext.Name = "ChartDeleteAllContext";
			this.ChartDeleteAllContext.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlDel);
			this.ChartDeleteAllContext.Text = "Delete All...";
			this.ChartDeleteAllContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartAutoResizePanes
			// 
			this.ChartAutoResizePanes.BeginGroup = true;
			this.ChartAutoResizePanes.Category = "Chart Options";
			this.ChartAutoResizePanes.GlobalName = "ChartAutoResizePanes";
			this.ChartAutoResizePanes.Name = "ChartAutoResizePanes";
			this.ChartAutoResizePanes.Text = "Auto Resize Panes";
			this.ChartAutoResizePanes.Tooltip = "Auto Resize Panes";
			this.ChartAutoResizePanes.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartMaximisePaneContext
			// 
			this.ChartMaximisePaneContext.Category = "Chart Options";
			this.ChartMaximisePaneContext.GlobalName = "ChartMaximisePane";
			this.ChartMaximisePaneContext.Name = "ChartMaximisePaneContext";
			this.ChartMaximisePaneContext.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F7);
			this.ChartMaximisePaneContext.Text = "&Maximize/Restore Pane";
			this.ChartMaximisePaneContext.Tooltip = "Expands/restores the curret chart to fill the charting area";
			this.ChartMaximisePaneContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartStackIndicatorsContext
			// 
			this.ChartStackIndicatorsContext.BeginGroup = true;
			this.ChartStackIndicatorsContext.GlobalName = "ChartStackIndicators";
			this.ChartStackIndicatorsContext.Name = "ChartStackIndicatorsContext";
			this.ChartStackIndicatorsContext.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F3);
			this.ChartStackIndicatorsContext.Text = "Stack Indicators";
			this.ChartStackIndicatorsContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartViewVolumePaneContext
			// 
			this.ChartViewVolumePaneContext.BeginGroup = true;
			this.ChartViewVolumePaneContext.GlobalName = "ChartViewVolumePane";
			this.ChartViewVolumePaneContext.Name = "ChartViewVolumePaneContext";
			this.ChartViewVolumePaneContext.Text = "Show Volume";
			this.ChartViewVolumePaneContext.Tooltip = "View Volume Pane";
			this.ChartViewVolumePaneContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartPercentContext
			// 
			this.ChartPercentContext.GlobalName = "ChartPercent";
			this.ChartPercentContext.Name = "ChartPercentContext";
			this.ChartPercentContext.Text = "Comparative Percent Performance";
			this.ChartPercentContext.Tooltip = "Enable/Disable Comparative Percent Performance";
			this.ChartPercentContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartViewNotesPaneContext
			// 
			this.ChartViewNotesPaneContext.GlobalName = "ChartViewNotesPane";
			this.ChartViewNotesPaneContext.ImageIndex = 193;
			this.ChartViewNotesPaneContext.Name = "ChartViewNotesPaneContext";
			this.ChartViewNotesPaneContext.Text = "Show Chart Memo";
			this.ChartViewNotesPaneContext.Tooltip = "View Chart Memo Pane";
			this.ChartViewNotesPaneContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartViewAxis
			// 
			this.ChartViewAxis.GlobalName = "ChartViewAxis";
			this.ChartViewAxis.Name = "ChartViewAxis";
			this.ChartViewAxis.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
												 this.ChartViewRightAxisContext,
												 this.ChartViewLeftAxisContext,
												 this.ChartViewTimeAxisContext});
			this.ChartViewAxis.Text = "Show Axis";
			// 
			// ChartViewRightAxisContext
			// 
			this.ChartViewRightAxisContext.GlobalName = "ChartViewRightAxis";
			this.ChartViewRightAxisContext.Name = "ChartViewRightAxisContext";
			this.ChartViewRightAxisContext.Text = "Right Axis";
			this.ChartViewRightAxisContext.Tooltip = "View Right Axis";
			this.ChartViewRightAxisContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartViewLeftAxisContext
			// 
			this.ChartViewLeftAxisContext.GlobalName = "ChartViewLeftAxis";
			this.ChartViewLeftAxisContext.Name = "ChartViewLeftAxisContext";
			this.ChartViewLeftAxisContext.Text = "Left Axis";
			this.ChartViewLeftAxisContext.Tooltip = "View Left Axis";
			this.ChartViewLeftAxisContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartViewTimeAxisContext
			// 
			this.ChartViewTimeAxisContext.GlobalName = "ChartViewTimeAxis";
			this.ChartViewTimeAxisContext.Name = "ChartViewTimeAxisContext";
			this.ChartViewTimeAxisContext.Text = "Time Axis";
			this.ChartViewTimeAxisContext.Tooltip = "View Time Axis";
			this.ChartViewTimeAxisContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartShowHiddenItemsContext
			// 
			this.ChartShowHiddenItemsContext.BeginGroup = true;
			this.ChartShowHiddenItemsContext.GlobalName = "ChartShowHiddenItems";
			this.ChartShowHiddenItemsContext.Name = "ChartShowHiddenItemsContext";
			this.ChartShowHiddenItemsContext.Text = "Show Hidden Items";
			this.ChartShowHiddenItemsContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPaneNotes
			// 
			this.PopupChartPaneNotes.GlobalName = "PopupChartPaneNotes";
			this.PopupChartPaneNotes.Name = "PopupChartPaneNotes";
			this.PopupChartPaneNotes.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													   this.ChartMinimiseAllNotes,
													   this.ChartShowAllNotes});
			this.PopupChartPaneNotes.Text = "N&otes";
			// 
			// ChartMinimiseAllNotes
			// 
			this.ChartMinimiseAllNotes.Category = "Chart Options";
			this.ChartMinimiseAllNotes.GlobalName = "ChartMinimiseAllNotes";
			this.ChartMinimiseAllNotes.ImageIndex = 146;
			this.ChartMinimiseAllNotes.Name = "ChartMinimiseAllNotes";
			this.ChartMinimiseAllNotes.Text = "&Minimise All";
			this.ChartMinimiseAllNotes.Tooltip = "Minimise All Notes";
			this.ChartMinimiseAllNotes.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartShowAllNotes
			// 
			this.ChartShowAllNotes.Category = "Chart Options";
			this.ChartShowAllNotes.GlobalName = "ChartShowAllNotes";
			this.ChartShowAllNotes.ImageIndex = 147;
			this.ChartShowAllNotes.Name = "ChartShowAllNotes";
			this.ChartShowAllNotes.Text = "&Show All";
			this.ChartShowAllNotes.Tooltip = "Show All Notes";
			this.ChartShowAllNotes.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartApplyTemplateContext
			// 
			this.ChartApplyTemplateContext.BeginGroup = true;
			this.ChartApplyTemplateContext.GlobalName = "ChartApplyTemplate";
			this.ChartApplyTemplateContext.ImageIndex = 184;
			this.ChartApplyTemplateContext.Name = "ChartApplyTemplateContext";
			this.ChartApplyTemplateContext.Text = "Apply Template...";
			this.ChartApplyTemplateContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartSetDefaultTemplateContext
			// 
			this.ChartSetDefaultTemplateContext.GlobalName = "ChartSetDefaultTemplate";
			this.ChartSetDefaultTemplateContext.Name = "ChartSetDefaultTemplateContext";
			this.ChartSetDefaultTemplateContext.Text = "Set as Default Template";
			this.ChartSetDefaultTemplateContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartSaveAsTemplateContext
			// 
			this.ChartSaveAsTemplateContext.GlobalName = "ChartSaveAsTemplate";
			this.ChartSaveAsTemplateContext.Name = "ChartSaveAsTemplateContext";
			this.ChartSaveAsTemplateContext.Text = "Save as &Template...";
			this.ChartSaveAsTemplateContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// GlobalFloatWindow
			// 
			this.GlobalFloatWindow.BeginGroup = true;
			this.GlobalFloatWindow.GlobalName = "GlobalFloatWindow";
			this.GlobalFloatWindow.Name = "GlobalFloatWindow";
			this.GlobalFloatWindow.Text = "Float Window";
			this.GlobalFloatWindow.Tooltip = "Float Window";
			this.GlobalFloatWindow.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartPopupPaneProps
			// 
			this.ChartPopupPaneProps.BeginGroup = true;
			this.ChartPopupPaneProps.Category = "Chart Options";
			this.ChartPopupPaneProps.GlobalName = "ChartPopupPaneProps";
			this.ChartPopupPaneProps.ImageIndex = 68;
			this.ChartPopupPaneProps.Name = "ChartPopupPaneProps";
			this.ChartPopupPaneProps.Text = "Pane Properties...";
			this.ChartPopupPaneProps.Tooltip = "Pane Properties";
			this.ChartPopupPaneProps.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// buttonItem61
			// 
			this.buttonItem61.Category = "Chart Options";
			this.buttonItem61.GlobalName = "ChartChartProps";
			this.buttonItem61.ImageIndex = 68;
			this.buttonItem61.Name = "buttonItem61";
			this.buttonItem61.Text = "Chart Properties";
			this.buttonItem61.Tooltip = "Chart Properties";
			this.buttonItem61.Visible = false;
			this.buttonItem61.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartWidget
			// 
			this.PopupChartWidget.AutoExpandOnClick = true;
			this.PopupChartWidget.GlobalName = "PopupChartWidget";
			this.PopupChartWidget.Name = "PopupChartWidget";
			this.PopupChartWidget.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													this.GlobalPopupAddToWatchListContext3,
													this.PopupChartMinimiseNote,
													this.PopupChartFlipVert,
													this.PopupChartFlipHorz,
													this.PopupChartCountBars,
													this.PopupChartCountCalendar,
													this.PopupChartSwapDataSources,
													this.PopupChartClockwise,
													this.PopupChartAntiClockwise,
													this.PopupChartSavePlotAsCsv,
													this.PopupChartCopyPlotData,
													this.PopupChartPromoteCycle,
													this.PopupChartDemoteCycle,
													this.PopupChartPromoteGroup,
													this.PopupChartWidgetNotes,
													this.PopupChartSnapToData,
													this.PopupCreateTipViewer,
													this.GlobalDeleteContext,
													this.GlobalCopyContext,
													this.PopupChartOrder,
													this.PopupChartWidgetProps});
			this.PopupChartWidget.Text = "Chart Item";
			this.PopupChartWidget.Visible = false;
			// 
			// GlobalPopupAddToWatchListContext3
			// 
			this.GlobalPopupAddToWatchListContext3.GlobalName = "GlobalPopupAddToWatchList";
			this.GlobalPopupAddToWatchListContext3.Name = "GlobalPopupAddToWatchListContext3";
			this.GlobalPopupAddToWatchListContext3.Text = "Add to WatchList";
			this.GlobalPopupAddToWatchListContext3.Tooltip = "Add to WatchList";
			this.GlobalPopupAddToWatchListContext3.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartMinimiseNote
			// 
			this.PopupChartMinimiseNote.BeginGroup = true;
			this.PopupChartMinimiseNote.GlobalName = "PopupChartMinimiseNote";
			this.PopupChartMinimiseNote.ImageIndex = 81;
			this.PopupChartMinimiseNote.Name = "PopupChartMinimiseNote";
			this.PopupChartMinimiseNote.Text = "&Minimise Note";
			this.PopupChartMinimiseNote.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartFlipVert
			// 
			this.PopupChartFlipVert.GlobalName = "PopupChartFlipVert";
			this.PopupChartFlipVert.ImageIndex = 85;
			this.PopupChartFlipVert.Name = "PopupChartFlipVert";
			this.PopupChartFlipVert.Text = "Flip &Vertically";
			this.PopupChartFlipVert.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartFlipHorz
			// 
			this.PopupChartFlipHorz.GlobalName = "PopupChartFlipHorz";
			this.PopupChartFlipHorz.ImageIndex = 84;
			this.PopupChartFlipHorz.Name = "PopupChartFlipHorz";
			this.PopupChartFlipHorz.Text = "Flip &Horizontally";
			this.PopupChartFlipHorz.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartCountBars
			// 
			this.PopupChartCountBars.BeginGroup = true;
			this.PopupChartCountBars.GlobalName = "PopupChartCountBars";
			this.PopupChartCountBars.Name = "PopupChartCountBars";
			this.PopupChartCountBars.Text = "Count by &Bars";
			this.PopupChartCountBars.Tooltip = "Count by Bars";
			this.PopupChartCountBars.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartCountCalendar
			// 
			this.PopupChartCountCalendar.GlobalName = "PopupChartCountCalendar";
			this.PopupChartCountCalendar.Name = "PopupChartCountCalendar";
			this.PopupChartCountCalendar.Text = "Count &Calendar Days";
			this.PopupChartCountCalendar.Tooltip = "Count Calendar Days";
			this.PopupChartCountCalendar.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartSwapDataSources
			// 
			this.PopupChartSwapDataSources.GlobalName = "PopupChartSwapDataSources";
			this.PopupChartSwapDataSources.ImageIndex = 86;
			this.PopupChartSwapDataSources.Name = "PopupChartSwapDataSources";
			this.PopupChartSwapDataSources.Text = "&Swap data sources";
			this.PopupChartSwapDataSources.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartClockwise
			// 
			this.PopupChartClockwise.GlobalName = "PopupChartClockwise";
			this.PopupChartClockwise.ImageIndex = 83;
			this.PopupChartClockwise.Name = "PopupChartClockwise";
			this.PopupChartClockwise.Text = "&Clockwise";
			this.PopupChartClockwise.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartAntiClockwise
			// 
			this.PopupChartAntiClockwise.GlobalName = "PopupChartAntiClockwise";
			this.PopupChartAntiClockwise.ImageIndex = 82;
			this.PopupChartAntiClockwise.Name = "PopupChartAntiClockwise";
			this.PopupChartAntiClockwise.Text = "&Anti-Clockwise";
			this.PopupChartAntiClockwise.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartSavePlotAsCsv
			// 
			this.PopupChartSavePlotAsCsv.BeginGroup = true;
			this.PopupChartSavePlotAsCsv.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.PopupChartSavePlotAsCsv.GlobalName = "PopupChartSavePlotAsCsv";
			this.PopupChartSavePlotAsCsv.ImageIndex = 65;
			this.PopupChartSavePlotAsCsv.Name = "PopupChartSavePlotAsCsv";
			this.PopupChartSavePlotAsCsv.Text = "Save Plot as CSV";
			this.PopupChartSavePlotAsCsv.Tooltip = "Save selected plot or indicator as CSV";
			this.PopupChartSavePlotAsCsv.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartCopyPlotData
			// 
			this.PopupChartCopyPlotData.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.PopupChartCopyPlotData.GlobalName = "PopupChartCopyPlotData";
			this.PopupChartCopyPlotData.ImageIndex = 70;
			this.PopupChartCopyPlotData.Name = "PopupChartCopyPlotData";
			this.PopupChartCopyPlotData.Text = "Copy Plot Data";
			this.PopupChartCopyPlotData.Tooltip = "Copy plot or indicator data to the clipboard";
			this.PopupChartCopyPlotData.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPromoteCycle
			// 
			this.PopupChartPromoteCycle.GlobalName = "PopupChartPromoteCycle";
			this.PopupChartPromoteCycle.Name = "PopupChartPromoteCycle";
			this.PopupChartPromoteCycle.Text = "&Promote cycle peg";
			this.PopupChartPromoteCycle.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartDemoteCycle
			// 
			this.PopupChartDemoteCycle.GlobalName = "PopupChartDemoteCycle";
			this.PopupChartDemoteCycle.Name = "PopupChartDemoteCycle";
			this.PopupChartDemoteCycle.Text = "&Demote cycle peg";
			this.PopupChartDemoteCycle.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPromoteGroup
			// 
			this.PopupChartPromoteGroup.GlobalName = "PopupChartPromoteGroup";
			this.PopupChartPromoteGroup.Name = "PopupChartPromoteGroup";
			this.PopupChartPromoteGroup.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
														  this.PopupChartPromoteAtAbove,
														  this.PopupChartPromoteAtBelow,
														  this.PopupChartDemoteAtAbove,
														  this.PopupChartDemoteAtBelow,
														  this.PopupChartPromoteAll,
														  this.PopupChartDemoteAll});
			this.PopupChartPromoteGroup.Text = "Promote/demote &Group";
			// 
			// PopupChartPromoteAtAbove
			// 
			this.PopupChartPromoteAtAbove.GlobalName = "PopupChartPromoteAtAbove";
			this.PopupChartPromoteAtAbove.Name = "PopupChartPromoteAtAbove";
			this.PopupChartPromoteAtAbove.Text = "&Promote all at or above this level";
			this.PopupChartPromoteAtAbove.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPromoteAtBelow
			// 
			this.PopupChartPromoteAtBelow.GlobalName = "PopupChartPromoteAtBelow";
			this.PopupChartPromoteAtBelow.Name = "PopupChartPromoteAtBelow";
			this.PopupChartPromoteAtBelow.Text = "P&romote all at or below this level";
			this.PopupChartPromoteAtBelow.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartDemoteAtAbove
			// 
			this.PopupChartDemoteAtAbove.GlobalName = "PopupChartDemoteAtAbove";
			this.PopupChartDemoteAtAbove.Name = "PopupChartDemoteAtAbove";
			this.PopupChartDemoteAtAbove.Text = "&Demote all at or above this level";
			this.PopupChartDemoteAtAbove.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartDemoteAtBelow
			// 
			this.PopupChartDemoteAtBelow.GlobalName = "PopupChartDemoteAtBelow";
			this.PopupChartDemoteAtBelow.Name = "PopupChartDemoteAtBelow";
			this.PopupChartDemoteAtBelow.Text = "D&emote all at or below this level";
			this.PopupChartDemoteAtBelow.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartPromoteAll
			// 
			this.PopupChartPromoteAll.GlobalName = "PopupChartPromoteAll";
			this.PopupChartPromoteAll.Name = "PopupChartPromoteAll";
			this.PopupChartPromoteAll.Text = "Promote &all pegs";
			this.PopupChartPromoteAll.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartDemoteAll
			// 
			this.PopupChartDemoteAll.GlobalName = "PopupChartDemoteAll";
			this.PopupChartDemoteAll.Name = "PopupChartDemoteAll";
			this.PopupChartDemoteAll.Text = "Demo&te all pegs";
			this.PopupChartDemoteAll.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartWidgetNotes
			// 
			this.PopupChartWidgetNotes.GlobalName = "PopupChartWidgetNotes";
			this.PopupChartWidgetNotes.Name = "PopupChartWidgetNotes";
			this.PopupChartWidgetNotes.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
														 this.buttonItem63,
														 this.buttonItem64});
			this.PopupChartWidgetNotes.Text = "N&otes";
			// 
			// buttonItem63
			// 
			this.buttonItem63.GlobalName = "ChartMinimiseAllNotes";
			this.buttonItem63.ImageIndex = 146;
			this.buttonItem63.Name = "buttonItem63";
			this.buttonItem63.Text = "&Minimise All";
			this.buttonItem63.Tooltip = "Minimise All Notes";
			this.buttonItem63.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// buttonItem64
			// 
			this.buttonItem64.GlobalName = "ChartShowAllNotes";
			this.buttonItem64.ImageIndex = 147;
			this.buttonItem64.Name = "buttonItem64";
			this.buttonItem64.Text = "&Show All";
			this.buttonItem64.Tooltip = "Show All Notes";
			this.buttonItem64.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartSnapToData
			// 
			this.PopupChartSnapToData.GlobalName = "PopupChartSnapToData";
			this.PopupChartSnapToData.Name = "PopupChartSnapToData";
			this.PopupChartSnapToData.Text = "Snap to data";
			this.PopupChartSnapToData.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupCreateTipViewer
			// 
			this.PopupCreateTipViewer.GlobalName = "PopupCreateTipViewer";
			this.PopupCreateTipViewer.ImageIndex = 177;
			this.PopupCreateTipViewer.Name = "PopupCreateTipViewer";
			this.PopupCreateTipViewer.Text = "Create Tip Box";
			this.PopupCreateTipViewer.Tooltip = "Create a tooltip viewer box";
			this.PopupCreateTipViewer.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// GlobalDeleteContext
			// 
			this.GlobalDeleteContext.Category = "Chart Options";
			this.GlobalDeleteContext.GlobalName = "GlobalDelete";
			this.GlobalDeleteContext.ImageIndex = 12;
			this.GlobalDeleteContext.Name = "GlobalDeleteContext";
			this.GlobalDeleteContext.Text = "&Delete";
			this.GlobalDeleteContext.Tooltip = "Delete Selection";
			this.GlobalDeleteContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// GlobalCopyContext
			// 
			this.GlobalCopyContext.GlobalName = "GlobalCopy";
			this.GlobalCopyContext.ImageIndex = 70;
			this.GlobalCopyContext.Name = "GlobalCopyContext";
			this.GlobalCopyContext.Text = "&Copy";
			this.GlobalCopyContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartOrder
			// 
			this.PopupChartOrder.GlobalName = "PopupChartOrder";
			this.PopupChartOrder.Name = "PopupChartOrder";
			this.PopupChartOrder.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
												   this.ChartBringToFront,
												   this.ChartSendToBack,
												   this.ChartBringForward,
												   this.ChartSendBackward});
			this.PopupChartOrder.Text = "&Order";
			// 
			// ChartBringToFront
			// 
			this.ChartBringToFront.Category = "Chart Options";
			this.ChartBringToFront.GlobalName = "ChartBringToFront";
			this.ChartBringToFront.ImageIndex = 87;
			this.ChartBringToFront.Name = "ChartBringToFront";
			this.ChartBringToFront.Text = "Bring to &front";
			this.ChartBringToFront.Tooltip = "Bring to front";
			this.ChartBringToFront.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartSendToBack
			// 
			this.ChartSendToBack.Category = "Chart Options";
			this.ChartSendToBack.GlobalName = "ChartSendToBack";
			this.ChartSendToBack.ImageIndex = 88;
			this.ChartSendToBack.Name = "ChartSendToBack";
			this.ChartSendToBack.Text = "Send to &back";
			this.ChartSendToBack.Tooltip = "Send to back";
			this.ChartSendToBack.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartBringForward
			// 
			this.ChartBringForward.Category = "Chart Options";
			this.ChartBringForward.GlobalName = "ChartBringForward";
			this.ChartBringForward.ImageIndex = 89;
			this.ChartBringForward.Name = "ChartBringForward";
			this.ChartBringForward.Text = "Bring forward";
			this.ChartBringForward.Tooltip = "Bring forward";
			this.ChartBringForward.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// ChartSendBackward
			// 
			this.ChartSendBackward.Category = "Chart Options";
			this.ChartSendBackward.GlobalName = "ChartSendBackward";
			this.ChartSendBackward.ImageIndex = 90;
			this.ChartSendBackward.Name = "ChartSendBackward";
			this.ChartSendBackward.Text = "Send backward";
			this.ChartSendBackward.Tooltip = "Send backward";
			this.ChartSendBackward.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupChartWidgetProps
			// 
			this.PopupChartWidgetProps.BeginGroup = true;
			this.PopupChartWidgetProps.GlobalName = "PopupChartWidgetProps";
			this.PopupChartWidgetProps.ImageIndex = 68;
			this.PopupChartWidgetProps.Name = "PopupChartWidgetProps";
			this.PopupChartWidgetProps.Text = "Properties...";
			this.PopupChartWidgetProps.Tooltip = "Properties";
			this.PopupChartWidgetProps.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// PopupBrowserMain
			// 
			this.PopupBrowserMain.AutoExpandOnClick = true;
			this.PopupBrowserMain.GlobalName = "PopupBrowserMain";
			this.PopupBrowserMain.Name = "PopupBrowserMain";
			this.PopupBrowserMain.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
													this.PopupBrowserNew,
													this.BrowserBackContext,
													this.BrowserForwardContext,
													this.BrowserRefreshContext,
													this.BrowserStopContext,
													this.FormCopySymbols,
													this.FormCreateAsWatchList,
													this.buttonItem71});
			this.PopupBrowserMain.Text = "Browser Main";
			this.PopupBrowserMain.Visible = false;
			// 
			// PopupBrowserNew
			// 
			this.PopupBrowserNew.GlobalName = "PopupBrowserNew";
			this.PopupBrowserNew.Name = "PopupBrowserNew";
			this.PopupBrowserNew.Text = "&New";
			this.PopupBrowserNew.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// BrowserBackContext
			// 
			this.BrowserBackContext.BeginGroup = true;
			this.BrowserBackContext.GlobalName = "BrowserBack";
			this.BrowserBackContext.ImageIndex = 117;
			this.BrowserBackContext.Name = "BrowserBackContext";
			this.BrowserBackContext.Text = "&Back";
			this.BrowserBackContext.Tooltip = "Browse Back";
			this.BrowserBackContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// BrowserForwardContext
			// 
			this.BrowserForwardContext.GlobalName = "BrowserForward";
			this.BrowserForwardContext.ImageIndex = 118;
			this.BrowserForwardContext.Name = "BrowserForwardContext";
			this.BrowserForwardContext.Text = "&Forward";
			this.BrowserForwardContext.Tooltip = "Browse Forward";
			this.BrowserForwardContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// BrowserRefreshContext
			// 
			this.BrowserRefreshContext.Category = "Web Content";
			this.BrowserRefreshContext.GlobalName = "BrowserRefresh";
			this.BrowserRefreshContext.ImageIndex = 75;
			this.BrowserRefreshContext.Name = "BrowserRefreshContext";
			this.BrowserRefreshContext.Text = "&Refresh";
			this.BrowserRefreshContext.Tooltip = "Reload Content";
			this.BrowserRefreshContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// BrowserStopContext
			// 
			this.BrowserStopContext.Category = "Web Content";
			this.BrowserStopContext.GlobalName = "BrowserStop";
			this.BrowserStopContext.ImageIndex = 74;
			this.BrowserStopContext.Name = "BrowserStopContext";
			this.BrowserStopContext.Text = "&Stop";
			this.BrowserStopContext.Tooltip = "Stop Loading";
			this.BrowserStopContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
			// 
			// FormCopySymbols
			// 
			this.FormCopySymbols.BeginGroup = true;
			this.FormCopySymbols.GlobalName = "FormCopySymbols";
			this.FormCopySymbols.Name = "FormCopySymbols";
			this.FormCopySymbols.Text = "Copy &Symbols";
		}
	}
}
