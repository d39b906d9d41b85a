/*
 * Builds the hidden popup menus for symbol trees and lists, drag-drop, search, workspaces and
 * chart layers, sending their item clicks to dotNetBarManager_ItemClick.
 */
using AxSHDocVw;
using BellaTor;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.Metro;
using DevComponents.DotNetBar.Super;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using PortfolioManager.Core;
using RemoteObjectForDownloader;
using RemoteObjects;
using System;
using System.Drawing;
using System.Runtime.Remoting;
using System.Windows.Forms;
using BelbeNix.ChartsFramework;
using BelbeNix.Controls;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace BelbeNix.ChartsFramework
{
    public partial class FormMDI : OfficeForm
    {
        /// <summary>
        /// Items in different popups share GlobalName values such as "GlobalCopy" while keeping
        /// distinct Names.
        /// </summary>
        private void InitializeComponentPart7()
        {

            // 
            // GlobalPopupAddToWatchListContext6
            // 
            this.GlobalPopupAddToWatchListContext6.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem118
            // 
            this.buttonItem118.BeginGroup = true;
            this.buttonItem118.GlobalName = "GlobalCopy";
            this.buttonItem118.ImageIndex = 70;
            this.buttonItem118.Name = "buttonItem118";
            this.buttonItem118.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
            this.buttonItem118.Text = "&Copy";
            this.buttonItem118.Tooltip = "Copy";
            this.buttonItem118.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem119
            // 
            this.buttonItem119.GlobalName = "GlobalCopySymbols";
            this.buttonItem119.Name = "buttonItem119";
            this.buttonItem119.Text = "Copy Symbols";
            this.buttonItem119.Tooltip = "Copy Symbols";
            this.buttonItem119.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem120
            // 
            this.buttonItem120.GlobalName = "GlobalSaveAsCSV";
            this.buttonItem120.Name = "buttonItem120";
            this.buttonItem120.Text = "Export...";
            this.buttonItem120.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiAlertFormManProperties
            // 
            this.MdiAlertFormManProperties.BeginGroup = true;
            this.MdiAlertFormManProperties.GlobalName = "MdiAlertFormManProperties";
            this.MdiAlertFormManProperties.ImageIndex = 68;
            this.MdiAlertFormManProperties.Name = "MdiAlertFormManProperties";
            this.MdiAlertFormManProperties.Text = "Edit";
            this.MdiAlertFormManProperties.Tooltip = "Edit Alert";
            this.MdiAlertFormManProperties.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiAlertFormManDelete
            // 
            this.MdiAlertFormManDelete.GlobalName = "MdiAlertFormManDelete";
            this.MdiAlertFormManDelete.ImageIndex = 12;
            this.MdiAlertFormManDelete.Name = "MdiAlertFormManDelete";
            this.MdiAlertFormManDelete.Text = "Delete";
            this.MdiAlertFormManDelete.Tooltip = "Delete Alert";
            this.MdiAlertFormManDelete.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem121
            // 
            this.buttonItem121.BeginGroup = true;
            this.buttonItem121.GlobalName = "GlobalFloatWindow";
            this.buttonItem121.Name = "buttonItem121";
            this.buttonItem121.Text = "Float Window";
            this.buttonItem121.Tooltip = "Float Window";
            this.buttonItem121.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupSymbolTree
            // 
            this.PopupSymbolTree.AutoExpandOnClick = true;
            this.PopupSymbolTree.GlobalName = "PopupSymbolTree";
            this.PopupSymbolTree.Name = "PopupSymbolTree";
            this.PopupSymbolTree.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiSymManViewWatchlistNode,
            this.MdiSymManViewNewsWatchNode,
            this.MdiSymManAddSymbolsToChart,
            this.MdiSymManNewWatchList,
            this.MdiSymManNewFolder,
            this.MdiSymManNewPortfolio,
            this.MdiSymManRenameNode,
            this.MdiSymManDeleteNode,
            this.MdiSymManRefresh,
            this.MdiSymManSortOrder,
            this.GlobalCreateAsWatchListContext2,
            this.GlobalPopupAddToWatchListContext2,
            this.buttonItem127,
            this.buttonItem128,
            this.MdiSymManExport,
            this.MdiSymManExpandCollapse,
            this.MdiSymManEmail,
            this.MdiSymManDefaultGroup,
            this.MdiSymManNodeProperties});
            this.PopupSymbolTree.Text = "Symbol Tree";
            this.PopupSymbolTree.Visible = false;
            // 
            // MdiSymManViewWatchlistNode
            // 
            this.MdiSymManViewWatchlistNode.GlobalName = "MdiSymManViewWatchlistNode";
            this.MdiSymManViewWatchlistNode.Name = "MdiSymManViewWatchlistNode";
            this.MdiSymManViewWatchlistNode.Text = "View Detailed WatchList";
            this.MdiSymManViewWatchlistNode.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManViewNewsWatchNode
            // 
            this.MdiSymManViewNewsWatchNode.GlobalName = "MdiSymManViewNewsWatchNode";
            this.MdiSymManViewNewsWatchNode.Name = "MdiSymManViewNewsWatchNode";
            this.MdiSymManViewNewsWatchNode.Text = "View NewsWatch";
            this.MdiSymManViewNewsWatchNode.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManAddSymbolsToChart
            // 
            this.MdiSymManAddSymbolsToChart.GlobalName = "MdiSymManAddSymbolsToChart";
            this.MdiSymManAddSymbolsToChart.Name = "MdiSymManAddSymbolsToChart";
            this.MdiSymManAddSymbolsToChart.Text = "Add Symbols to Chart";
            this.MdiSymManAddSymbolsToChart.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManNewWatchList
            // 
            this.MdiSymManNewWatchList.GlobalName = "MdiSymManNewWatchList";
            this.MdiSymManNewWatchList.ImageIndex = 171;
            this.MdiSymManNewWatchList.Name = "MdiSymManNewWatchList";
            this.MdiSymManNewWatchList.Text = "New WatchList";
            this.MdiSymManNewWatchList.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManNewFolder
            // 
            this.MdiSymManNewFolder.GlobalName = "MdiSymManNewFolder";
            this.MdiSymManNewFolder.ImageIndex = 168;
            this.MdiSymManNewFolder.Name = "MdiSymManNewFolder";
            this.MdiSymManNewFolder.Text = "New Folder";
            this.MdiSymManNewFolder.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManNewPortfolio
            // 
            this.MdiSymManNewPortfolio.GlobalName = "MdiSymManNewPortfolio";
            this.MdiSymManNewPortfolio.ImageIndex = 188;
            this.MdiSymManNewPortfolio.Name = "MdiSymManNewPortfolio";
            this.MdiSymManNewPortfolio.Text = "New Portfolio";
            this.MdiSymManNewPortfolio.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManRenameNode
            // 
            this.MdiSymManRenameNode.GlobalName = "MdiSymManRenameNode";
            this.MdiSymManRenameNode.Name = "MdiSymManRenameNode";
            this.MdiSymManRenameNode.Text = "Rename";
            this.MdiSymManRenameNode.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManDeleteNode
            // 
            this.MdiSymManDeleteNode.GlobalName = "MdiSymManDeleteNode";
            this.MdiSymManDeleteNode.ImageIndex = 12;
            this.MdiSymManDeleteNode.Name = "MdiSymManDeleteNode";
            this.MdiSymManDeleteNode.Text = "Delete";
            this.MdiSymManDeleteNode.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManRefresh
            // 
            this.MdiSymManRefresh.GlobalName = "MdiSymManRefresh";
            this.MdiSymManRefresh.ImageIndex = 75;
            this.MdiSymManRefresh.Name = "MdiSymManRefresh";
            this.MdiSymManRefresh.Text = "Refresh";
            this.MdiSymManRefresh.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManSortOrder
            // 
            this.MdiSymManSortOrder.GlobalName = "MdiSymManSortOrder";
            this.MdiSymManSortOrder.Name = "MdiSymManSortOrder";
            this.MdiSymManSortOrder.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.GlobalSortBySymbolContext,
            this.GlobalSortByNameContext,
            this.GlobalSortByColorContext,
            this.GlobalSortByComment});
            this.MdiSymManSortOrder.Text = "Sort Order";
            // 
            // GlobalSortBySymbolContext
            // 
            this.GlobalSortBySymbolContext.GlobalName = "GlobalSortBySymbol";
            this.GlobalSortBySymbolContext.Name = "GlobalSortBySymbolContext";
            this.GlobalSortBySymbolContext.Text = "Sort by Symbol";
            this.GlobalSortBySymbolContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByNameContext
            // 
            this.GlobalSortByNameContext.GlobalName = "GlobalSortByName";
            this.GlobalSortByNameContext.Name = "GlobalSortByNameContext";
            this.GlobalSortByNameContext.Text = "Sort by Name";
            this.GlobalSortByNameContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByColorContext
            // 
            this.GlobalSortByColorContext.GlobalName = "GlobalSortByColor";
            this.GlobalSortByColorContext.Name = "GlobalSortByColorContext";
            this.GlobalSortByColorContext.Text = "Sort by Colour";
            this.GlobalSortByColorContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByComment
            // 
            this.GlobalSortByComment.GlobalName = "GlobalSortByComment";
            this.GlobalSortByComment.Name = "GlobalSortByComment";
            this.GlobalSortByComment.Text = "Sort by Comment";
            this.GlobalSortByComment.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalCreateAsWatchListContext2
            // 
            this.GlobalCreateAsWatchListContext2.BeginGroup = true;
            this.GlobalCreateAsWatchListContext2.GlobalName = "GlobalCreateAsWatchList";
            this.GlobalCreateAsWatchListContext2.ImageIndex = 171;
            this.GlobalCreateAsWatchListContext2.Name = "GlobalCreateAsWatchListContext2";
            this.GlobalCreateAsWatchListContext2.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlW);
            this.GlobalCreateAsWatchListContext2.Text = "Create as &WatchList";
            this.GlobalCreateAsWatchListContext2.Tooltip = "Create as WatchList";
            this.GlobalCreateAsWatchListContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalPopupAddToWatchListContext2
            // 
            this.GlobalPopupAddToWatchListContext2.GlobalName = "GlobalPopupAddToWatchList";
            this.GlobalPopupAddToWatchListContext2.Name = "GlobalPopupAddToWatchListContext2";
            this.GlobalPopupAddToWatchListContext2.Text = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext2.Tooltip = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem127
            // 
            this.buttonItem127.BeginGroup = true;
            this.buttonItem127.Category = "General";
            this.buttonItem127.GlobalName = "GlobalCopy";
            this.buttonItem127.ImageIndex = 70;
            this.buttonItem127.Name = "buttonItem127";
            this.buttonItem127.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
            this.buttonItem127.Text = "&Copy";
            this.buttonItem127.Tooltip = "Copy";
            this.buttonItem127.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem128
            // 
            this.buttonItem128.GlobalName = "GlobalCopySymbols";
            this.buttonItem128.Name = "buttonItem128";
            this.buttonItem128.Text = "Copy Symbols";
            this.buttonItem128.Tooltip = "Copy Symbols";
            this.buttonItem128.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManExport
            // 
            this.MdiSymManExport.GlobalName = "MdiSymManExport";
            this.MdiSymManExport.Name = "MdiSymManExport";
            this.MdiSymManExport.Text = "Export...";
            this.MdiSymManExport.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManExpandCollapse
            // 
            this.MdiSymManExpandCollapse.BeginGroup = true;
            this.MdiSymManExpandCollapse.GlobalName = "MdiSymManExpandCollapse";
            this.MdiSymManExpandCollapse.Name = "MdiSymManExpandCollapse";
            this.MdiSymManExpandCollapse.Text = "Expand";
            this.MdiSymManExpandCollapse.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManEmail
            // 
            this.MdiSymManEmail.BeginGroup = true;
            this.MdiSymManEmail.GlobalName = "MdiSymManEmail";
            this.MdiSymManEmail.ImageIndex = 169;
            this.MdiSymManEmail.Name = "MdiSymManEmail";
            this.MdiSymManEmail.Text = "Email";
            this.MdiSymManEmail.Tooltip = "Send list as email";
            this.MdiSymManEmail.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManDefaultGroup
            // 
            this.MdiSymManDefaultGroup.BeginGroup = true;
            this.MdiSymManDefaultGroup.GlobalName = "MdiSymManDefaultGroup";
            this.MdiSymManDefaultGroup.Name = "MdiSymManDefaultGroup";
            this.MdiSymManDefaultGroup.Text = "Default Scan Group";
            this.MdiSymManDefaultGroup.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManNodeProperties
            // 
            this.MdiSymManNodeProperties.BeginGroup = true;
            this.MdiSymManNodeProperties.GlobalName = "MdiSymManNodeProperties";
            this.MdiSymManNodeProperties.ImageIndex = 68;
            this.MdiSymManNodeProperties.Name = "MdiSymManNodeProperties";
            this.MdiSymManNodeProperties.Text = "Properties...";
            this.MdiSymManNodeProperties.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupSymbolList
            // 
            this.PopupSymbolList.AutoExpandOnClick = true;
            this.PopupSymbolList.GlobalName = "PopupSymbolList";
            this.PopupSymbolList.Name = "PopupSymbolList";
            this.PopupSymbolList.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.PopupSymbolListNew,
            this.GlobalCreateAsWatchListContext6,
            this.GlobalPopupAddToWatchListContext7,
            this.MdiSymManAddSymbolsToChartViaGrid,
            this.GlobalCopy_SymList_buttonItem,
            this.GlobalCopySymbols_SymList_buttonItem,
            this.GlobalPaste_SymList_buttonItem,
            this.MdiSymManExportContext,
            this.MdiSymManEditSymbol,
            this.MdiSymManDeleteSymbol,
            this.GlobalPopupSelectColorContext,
            this.MdiSymManSlideShow,
            this.GlobalSortOrder_SymList});
            this.PopupSymbolList.Text = "Symbol List";
            this.PopupSymbolList.Visible = false;
            // 
            // PopupSymbolListNew
            // 
            this.PopupSymbolListNew.GlobalName = "PopupSymbolListNew";
            this.PopupSymbolListNew.ImageIndex = 80;
            this.PopupSymbolListNew.Name = "PopupSymbolListNew";
            this.PopupSymbolListNew.Text = "&New";
            this.PopupSymbolListNew.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalCreateAsWatchListContext6
            // 
            this.GlobalCreateAsWatchListContext6.BeginGroup = true;
            this.GlobalCreateAsWatchListContext6.GlobalName = "GlobalCreateAsWatchList";
            this.GlobalCreateAsWatchListContext6.ImageIndex = 171;
            this.GlobalCreateAsWatchListContext6.Name = "GlobalCreateAsWatchListContext6";
            this.GlobalCreateAsWatchListContext6.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlW);
            this.GlobalCreateAsWatchListContext6.Text = "Create as &WatchList";
            this.GlobalCreateAsWatchListContext6.Tooltip = "Create as WatchList";
            this.GlobalCreateAsWatchListContext6.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalPopupAddToWatchListContext7
            // 
            this.GlobalPopupAddToWatchListContext7.GlobalName = "GlobalPopupAddToWatchList";
            this.GlobalPopupAddToWatchListContext7.Name = "GlobalPopupAddToWatchListContext7";
            this.GlobalPopupAddToWatchListContext7.Text = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext7.Tooltip = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext7.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManAddSymbolsToChartViaGrid
            // 
            this.MdiSymManAddSymbolsToChartViaGrid.GlobalName = "MdiSymManAddSymbolsToChartViaGrid";
            this.MdiSymManAddSymbolsToChartViaGrid.Name = "MdiSymManAddSymbolsToChartViaGrid";
            this.MdiSymManAddSymbolsToChartViaGrid.Text = "Add Symbols To Chart";
            this.MdiSymManAddSymbolsToChartViaGrid.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalCopy_SymList_buttonItem
            // 
            this.GlobalCopy_SymList_buttonItem.BeginGroup = true;
            this.GlobalCopy_SymList_buttonItem.Category = "General";
            this.GlobalCopy_SymList_buttonItem.GlobalName = "GlobalCopy";
            this.GlobalCopy_SymList_buttonItem.ImageIndex = 70;
            this.GlobalCopy_SymList_buttonItem.Name = "GlobalCopy_SymList_buttonItem";
            this.GlobalCopy_SymList_buttonItem.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
            this.GlobalCopy_SymList_buttonItem.Text = "&Copy";
            this.GlobalCopy_SymList_buttonItem.Tooltip = "Copy";
            this.GlobalCopy_SymList_buttonItem.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalCopySymbols_SymList_buttonItem
            // 
            this.GlobalCopySymbols_SymList_buttonItem.GlobalName = "GlobalCopySymbols";
            this.GlobalCopySymbols_SymList_buttonItem.Name = "GlobalCopySymbols_SymList_buttonItem";
            this.GlobalCopySymbols_SymList_buttonItem.Text = "Copy Symbols";
            this.GlobalCopySymbols_SymList_buttonItem.Tooltip = "Copy Symbols";
            this.GlobalCopySymbols_SymList_buttonItem.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalPaste_SymList_buttonItem
            // 
            this.GlobalPaste_SymList_buttonItem.GlobalName = "GlobalPaste";
            this.GlobalPaste_SymList_buttonItem.Name = "GlobalPaste_SymList_buttonItem";
            this.GlobalPaste_SymList_buttonItem.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlV);
            this.GlobalPaste_SymList_buttonItem.Text = "&Paste";
            this.GlobalPaste_SymList_buttonItem.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManExportContext
            // 
            this.MdiSymManExportContext.GlobalName = "MdiSymManExport";
            this.MdiSymManExportContext.Name = "MdiSymManExportContext";
            this.MdiSymManExportContext.Text = "Export...";
            this.MdiSymManExportContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManEditSymbol
            // 
            this.MdiSymManEditSymbol.BeginGroup = true;
            this.MdiSymManEditSymbol.GlobalName = "MdiSymManEditSymbol";
            this.MdiSymManEditSymbol.Name = "MdiSymManEditSymbol";
            this.MdiSymManEditSymbol.Text = "&Edit";
            this.MdiSymManEditSymbol.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManDeleteSymbol
            // 
            this.MdiSymManDeleteSymbol.GlobalName = "MdiSymManDeleteSymbol";
            this.MdiSymManDeleteSymbol.ImageIndex = 12;
            this.MdiSymManDeleteSymbol.Name = "MdiSymManDeleteSymbol";
            this.MdiSymManDeleteSymbol.Text = "Delete";
            this.MdiSymManDeleteSymbol.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalPopupSelectColorContext
            // 
            this.GlobalPopupSelectColorContext.BeginGroup = true;
            this.GlobalPopupSelectColorContext.GlobalName = "GlobalPopupSelectColor";
            this.GlobalPopupSelectColorContext.Name = "GlobalPopupSelectColorContext";
            this.GlobalPopupSelectColorContext.Text = "Select Colour";
            this.GlobalPopupSelectColorContext.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSymManSlideShow
            // 
            this.MdiSymManSlideShow.BeginGroup = true;
            this.MdiSymManSlideShow.GlobalName = "MdiSymManSlideShow";
            this.MdiSymManSlideShow.ImageIndex = 172;
            this.MdiSymManSlideShow.Name = "MdiSymManSlideShow";
            this.MdiSymManSlideShow.Text = "Slide Show";
            this.MdiSymManSlideShow.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortOrder_SymList
            // 
            this.GlobalSortOrder_SymList.GlobalName = "GlobalSortOrder";
            this.GlobalSortOrder_SymList.Name = "GlobalSortOrder_SymList";
            this.GlobalSortOrder_SymList.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.GlobalSortBySymbolContext2,
            this.GlobalSortByNameContext2,
            this.GlobalSortByColorContext2,
            this.GlobalSortByCommentContext2});
            this.GlobalSortOrder_SymList.Text = "Sort Order";
            // 
            // GlobalSortBySymbolContext2
            // 
            this.GlobalSortBySymbolContext2.GlobalName = "GlobalSortBySymbol";
            this.GlobalSortBySymbolContext2.Name = "GlobalSortBySymbolContext2";
            this.GlobalSortBySymbolContext2.Text = "Sort by Symbol";
            this.GlobalSortBySymbolContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByNameContext2
            // 
            this.GlobalSortByNameContext2.GlobalName = "GlobalSortByName";
            this.GlobalSortByNameContext2.Name = "GlobalSortByNameContext2";
            this.GlobalSortByNameContext2.Text = "Sort by Name";
            this.GlobalSortByNameContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByColorContext2
            // 
            this.GlobalSortByColorContext2.GlobalName = "GlobalSortByColor";
            this.GlobalSortByColorContext2.Name = "GlobalSortByColorContext2";
            this.GlobalSortByColorContext2.Text = "Sort by Colour";
            this.GlobalSortByColorContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalSortByCommentContext2
            // 
            this.GlobalSortByCommentContext2.GlobalName = "GlobalSortByComment";
            this.GlobalSortByCommentContext2.Name = "GlobalSortByCommentContext2";
            this.GlobalSortByCommentContext2.Text = "Sort by Comment";
            this.GlobalSortByCommentContext2.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupDragDropOption
            // 
            this.PopupDragDropOption.AutoExpandOnClick = true;
            this.PopupDragDropOption.GlobalName = "PopupDragDropOption";
            this.PopupDragDropOption.Name = "PopupDragDropOption";
            this.PopupDragDropOption.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiPopupCopyHere,
            this.MdiPopupMoveHere,
            this.MdiPopupCancelDragDrop});
            this.PopupDragDropOption.Text = "DragDrop Option";
            this.PopupDragDropOption.Visible = false;
            // 
            // MdiPopupCopyHere
            // 
            this.MdiPopupCopyHere.BeginGroup = true;
            this.MdiPopupCopyHere.GlobalName = "MdiPopupCopyHere";
            this.MdiPopupCopyHere.Name = "MdiPopupCopyHere";
            this.MdiPopupCopyHere.Text = "Copy Here";
            this.MdiPopupCopyHere.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiPopupMoveHere
            // 
            this.MdiPopupMoveHere.GlobalName = "MdiPopupMoveHere";
            this.MdiPopupMoveHere.Name = "MdiPopupMoveHere";
            this.MdiPopupMoveHere.Text = "Move Here";
            this.MdiPopupMoveHere.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiPopupCancelDragDrop
            // 
            this.MdiPopupCancelDragDrop.BeginGroup = true;
            this.MdiPopupCancelDragDrop.GlobalName = "MdiPopupCancelDragDrop";
            this.MdiPopupCancelDragDrop.Name = "MdiPopupCancelDragDrop";
            this.MdiPopupCancelDragDrop.Text = "Cancel";
            this.MdiPopupCancelDragDrop.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupSearchList
            // 
            this.PopupSearchList.AutoExpandOnClick = true;
            this.PopupSearchList.GlobalName = "PopupSearchList";
            this.PopupSearchList.Name = "PopupSearchList";
            this.PopupSearchList.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.PopupSearchListNew,
            this.GlobalCreateAsWatchListContext7,
            this.GlobalPopupAddToWatchListContext8,
            this.buttonItem142,
            this.buttonItem143,
            this.MdiSearchManExport,
            this.MdiSearchManSlideShow});
            this.PopupSearchList.Text = "Search List";
            this.PopupSearchList.Visible = false;
            // 
            // PopupSearchListNew
            // 
            this.PopupSearchListNew.GlobalName = "PopupSearchListNew";
            this.PopupSearchListNew.ImageIndex = 80;
            this.PopupSearchListNew.Name = "PopupSearchListNew";
            this.PopupSearchListNew.Text = "&New";
            this.PopupSearchListNew.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalCreateAsWatchListContext7
            // 
            this.GlobalCreateAsWatchListContext7.BeginGroup = true;
            this.GlobalCreateAsWatchListContext7.GlobalName = "GlobalCreateAsWatchList";
            this.GlobalCreateAsWatchListContext7.ImageIndex = 171;
            this.GlobalCreateAsWatchListContext7.Name = "GlobalCreateAsWatchListContext7";
            this.GlobalCreateAsWatchListContext7.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlW);
            this.GlobalCreateAsWatchListContext7.Text = "Create as &WatchList";
            this.GlobalCreateAsWatchListContext7.Tooltip = "Create as WatchList";
            this.GlobalCreateAsWatchListContext7.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // GlobalPopupAddToWatchListContext8
            // 
            this.GlobalPopupAddToWatchListContext8.GlobalName = "GlobalPopupAddToWatchList";
            this.GlobalPopupAddToWatchListContext8.Name = "GlobalPopupAddToWatchListContext8";
            this.GlobalPopupAddToWatchListContext8.Text = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext8.Tooltip = "Add to WatchList";
            this.GlobalPopupAddToWatchListContext8.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem142
            // 
            this.buttonItem142.BeginGroup = true;
            this.buttonItem142.Category = "General";
            this.buttonItem142.GlobalName = "GlobalCopy";
            this.buttonItem142.ImageIndex = 70;
            this.buttonItem142.Name = "buttonItem142";
            this.buttonItem142.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
            this.buttonItem142.Text = "&Copy";
            this.buttonItem142.Tooltip = "Copy";
            this.buttonItem142.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem143
            // 
            this.buttonItem143.GlobalName = "GlobalCopySymbols";
            this.buttonItem143.Name = "buttonItem143";
            this.buttonItem143.Text = "Copy Symbols";
            this.buttonItem143.Tooltip = "Copy Symbols";
            this.buttonItem143.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSearchManExport
            // 
            this.MdiSearchManExport.GlobalName = "MdiSearchManExport";
            this.MdiSearchManExport.Name = "MdiSearchManExport";
            this.MdiSearchManExport.Text = "Export...";
            this.MdiSearchManExport.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiSearchManSlideShow
            // 
            this.MdiSearchManSlideShow.BeginGroup = true;
            this.MdiSearchManSlideShow.GlobalName = "MdiSearchManSlideShow";
            this.MdiSearchManSlideShow.ImageIndex = 172;
            this.MdiSearchManSlideShow.Name = "MdiSearchManSlideShow";
            this.MdiSearchManSlideShow.Text = "&Properties...";
            this.MdiSearchManSlideShow.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupWorkspaceList
            // 
            this.PopupWorkspaceList.AutoExpandOnClick = true;
            this.PopupWorkspaceList.GlobalName = "PopupWorkspaceList";
            this.PopupWorkspaceList.Name = "PopupWorkspaceList";
            this.PopupWorkspaceList.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiWSManOpen,
            this.MdiWSManNewWorkspace,
            this.MdiWSManNewFolder,
            this.buttonItem144,
            this.MdiWSManRename,
            this.MdiWSManSave,
            this.MdiWSManDelete,
            this.MdiWSManRefresh,
            this.MdiWSManExpandCollapse,
            this.MdiWSManEmail,
            this.MdiWSManProperties});
            this.PopupWorkspaceList.Text = "Workspace Manager";
            this.PopupWorkspaceList.Visible = false;
            // 
            // MdiWSManOpen
            // 
            this.MdiWSManOpen.GlobalName = "MdiWSManOpen";
            this.MdiWSManOpen.ImageIndex = 62;
            this.MdiWSManOpen.Name = "MdiWSManOpen";
            this.MdiWSManOpen.Text = "&Open";
            this.MdiWSManOpen.Tooltip = "Open Workspace";
            this.MdiWSManOpen.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManNewWorkspace
            // 
            this.MdiWSManNewWorkspace.GlobalName = "MdiWSManNewWorkspace";
            this.MdiWSManNewWorkspace.ImageIndex = 190;
            this.MdiWSManNewWorkspace.Name = "MdiWSManNewWorkspace";
            this.MdiWSManNewWorkspace.Text = "New Workspace";
            this.MdiWSManNewWorkspace.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManNewFolder
            // 
            this.MdiWSManNewFolder.GlobalName = "MdiWSManNewFolder";
            this.MdiWSManNewFolder.ImageIndex = 168;
            this.MdiWSManNewFolder.Name = "MdiWSManNewFolder";
            this.MdiWSManNewFolder.Text = "New Folder";
            this.MdiWSManNewFolder.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // buttonItem144
            // 
            this.buttonItem144.BeginGroup = true;
            this.buttonItem144.Category = "General";
            this.buttonItem144.GlobalName = "GlobalCopy";
            this.buttonItem144.ImageIndex = 70;
            this.buttonItem144.Name = "buttonItem144";
            this.buttonItem144.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
            this.buttonItem144.Text = "&Copy";
            this.buttonItem144.Tooltip = "Copy";
            this.buttonItem144.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManRename
            // 
            this.MdiWSManRename.GlobalName = "MdiWSManRename";
            this.MdiWSManRename.Name = "MdiWSManRename";
            this.MdiWSManRename.Text = "&Rename";
            this.MdiWSManRename.Tooltip = "Rename Workspace";
            this.MdiWSManRename.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManSave
            // 
            this.MdiWSManSave.GlobalName = "MdiWSManSave";
            this.MdiWSManSave.ImageIndex = 65;
            this.MdiWSManSave.Name = "MdiWSManSave";
            this.MdiWSManSave.Text = "&Save";
            this.MdiWSManSave.Tooltip = "Save Workspace";
            this.MdiWSManSave.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManDelete
            // 
            this.MdiWSManDelete.GlobalName = "MdiWSManDelete";
            this.MdiWSManDelete.ImageIndex = 12;
            this.MdiWSManDelete.Name = "MdiWSManDelete";
            this.MdiWSManDelete.Text = "&Delete";
            this.MdiWSManDelete.Tooltip = "Delete Workspace";
            this.MdiWSManDelete.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManRefresh
            // 
            this.MdiWSManRefresh.GlobalName = "MdiWSManRefresh";
            this.MdiWSManRefresh.Name = "MdiWSManRefresh";
            this.MdiWSManRefresh.Text = "Refresh";
            this.MdiWSManRefresh.Tooltip = "Refresh";
            this.MdiWSManRefresh.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManExpandCollapse
            // 
            this.MdiWSManExpandCollapse.BeginGroup = true;
            this.MdiWSManExpandCollapse.GlobalName = "MdiWSManExpandCollapse";
            this.MdiWSManExpandCollapse.Name = "MdiWSManExpandCollapse";
            this.MdiWSManExpandCollapse.Text = "Expand";
            this.MdiWSManExpandCollapse.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManEmail
            // 
            this.MdiWSManEmail.BeginGroup = true;
            this.MdiWSManEmail.GlobalName = "MdiWSManEmail";
            this.MdiWSManEmail.ImageIndex = 169;
            this.MdiWSManEmail.Name = "MdiWSManEmail";
            this.MdiWSManEmail.Text = "&Email";
            this.MdiWSManEmail.Tooltip = "Send Workspace as email";
            this.MdiWSManEmail.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // MdiWSManProperties
            // 
            this.MdiWSManProperties.BeginGroup = true;
            this.MdiWSManProperties.GlobalName = "MdiWSManProperties";
            this.MdiWSManProperties.ImageIndex = 68;
            this.MdiWSManProperties.Name = "MdiWSManProperties";
            this.MdiWSManProperties.Text = "&Properties...";
            this.MdiWSManProperties.Tooltip = "Show Properties";
            this.MdiWSManProperties.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupLayerChartPane
            // 
            this.PopupLayerChartPane.AutoExpandOnClick = true;
            this.PopupLayerChartPane.GlobalName = "PopupLayerChartPane";
            this.PopupLayerChartPane.Name = "PopupLayerChartPane";
            this.PopupLayerChartPane.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.PopupLayerInsert,
            this.PopupLayerPanes,
            this.LayerChartStackIndicators,
            this.LayerChartViewVolumePane,
            this.LayerChartPopupPaneProps,
            this.LayerChartChartProps});
            this.PopupLayerChartPane.Text = "Layer Manager for Chart Pane";
            this.PopupLayerChartPane.Visible = false;
            // 
            // PopupLayerInsert
            // 
            this.PopupLayerInsert.GlobalName = "PopupLayerInsert";
            this.PopupLayerInsert.Name = "PopupLayerInsert";
            this.PopupLayerInsert.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.LayerChartInsertIndicator,
            this.LayerChartPopupInsertSecurity});
            this.PopupLayerInsert.Text = "Insert";
            // 
            // LayerChartInsertIndicator
            // 
            this.LayerChartInsertIndicator.GlobalName = "LayerChartInsertIndicator";
            this.LayerChartInsertIndicator.ImageIndex = 163;
            this.LayerChartInsertIndicator.Name = "LayerChartInsertIndicator";
            this.LayerChartInsertIndicator.Text = "Indicator...";
            this.LayerChartInsertIndicator.Tooltip = "Create or add an indicator to this chart";
            this.LayerChartInsertIndicator.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartPopupInsertSecurity
            // 
            this.LayerChartPopupInsertSecurity.GlobalName = "LayerChartPopupInsertSecurity";
            this.LayerChartPopupInsertSecurity.Name = "LayerChartPopupInsertSecurity";
            this.LayerChartPopupInsertSecurity.Text = "Insert Security";
            this.LayerChartPopupInsertSecurity.Tooltip = "Overlay a security, index or comparison on this chart";
            this.LayerChartPopupInsertSecurity.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupLayerPanes
            // 
            this.PopupLayerPanes.BeginGroup = true;
            this.PopupLayerPanes.GlobalName = "PopupLayerPanes";
            this.PopupLayerPanes.Name = "PopupLayerPanes";
            this.PopupLayerPanes.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.LayerChartNewPane,
            this.LayerChartDeletePane,
            this.LayerChartMovePane,
            this.LayerChartDeleteAll,
            this.LayerChartAutoResizePanes,
            this.LayerChartMaximisePane});
            this.PopupLayerPanes.Text = "&Panes";
            // 
            // LayerChartNewPane
            // 
            this.LayerChartNewPane.Category = "Chart Options";
            this.LayerChartNewPane.GlobalName = "LayerChartNewPane";
            this.LayerChartNewPane.Name = "LayerChartNewPane";
            this.LayerChartNewPane.Text = "New Pane";
            this.LayerChartNewPane.Tooltip = "Create a New Pane";
            this.LayerChartNewPane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartDeletePane
            // 
            this.LayerChartDeletePane.Category = "Chart Options";
            this.LayerChartDeletePane.GlobalName = "LayerChartDeletePane";
            this.LayerChartDeletePane.ImageIndex = 12;
            this.LayerChartDeletePane.Name = "LayerChartDeletePane";
            this.LayerChartDeletePane.Text = "Delete Pane";
            this.LayerChartDeletePane.Tooltip = "Delete Pane";
            this.LayerChartDeletePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartMovePane
            // 
            this.LayerChartMovePane.Category = "Chart Options";
            this.LayerChartMovePane.GlobalName = "LayerChartMovePane";
            this.LayerChartMovePane.Name = "LayerChartMovePane";
            this.LayerChartMovePane.Text = "Move Pane...";
            this.LayerChartMovePane.Tooltip = "Move Pane...";
            this.LayerChartMovePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartDeleteAll
            // 
            this.LayerChartDeleteAll.BeginGroup = true;
            this.LayerChartDeleteAll.Category = "Chart Options";
            this.LayerChartDeleteAll.GlobalName = "LayerChartDeleteAll";
            this.LayerChartDeleteAll.Name = "LayerChartDeleteAll";
            this.LayerChartDeleteAll.Text = "Delete All...";
            this.LayerChartDeleteAll.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartAutoResizePanes
            // 
            this.LayerChartAutoResizePanes.BeginGroup = true;
            this.LayerChartAutoResizePanes.Category = "Chart Options";
            this.LayerChartAutoResizePanes.GlobalName = "LayerChartAutoResizePanes";
            this.LayerChartAutoResizePanes.Name = "LayerChartAutoResizePanes";
            this.LayerChartAutoResizePanes.Text = "Auto Resize Panes";
            this.LayerChartAutoResizePanes.Tooltip = "Auto Resize Panes";
            this.LayerChartAutoResizePanes.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartMaximisePane
            // 
            this.LayerChartMaximisePane.Category = "Chart Options";
            this.LayerChartMaximisePane.GlobalName = "LayerChartMaximisePane";
            this.LayerChartMaximisePane.Name = "LayerChartMaximisePane";
            this.LayerChartMaximisePane.Text = "&Maximize/Restore Pane";
            this.LayerChartMaximisePane.Tooltip = "Expands/restores the curret chart to fill the charting area";
            this.LayerChartMaximisePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartStackIndicators
            // 
            this.LayerChartStackIndicators.BeginGroup = true;
            this.LayerChartStackIndicators.GlobalName = "LayerChartStackIndicators";
            this.LayerChartStackIndicators.Name = "LayerChartStackIndicators";
            this.LayerChartStackIndicators.Text = "Stack Indicators";
            this.LayerChartStackIndicators.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartViewVolumePane
            // 
            this.LayerChartViewVolumePane.BeginGroup = true;
            this.LayerChartViewVolumePane.GlobalName = "LayerChartViewVolumePane";
            this.LayerChartViewVolumePane.Name = "LayerChartViewVolumePane";
            this.LayerChartViewVolumePane.Text = "Show Volume";
            this.LayerChartViewVolumePane.Tooltip = "View Volume Pane";
            this.LayerChartViewVolumePane.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartPopupPaneProps
            // 
            this.LayerChartPopupPaneProps.BeginGroup = true;
            this.LayerChartPopupPaneProps.Category = "Chart Options";
            this.LayerChartPopupPaneProps.GlobalName = "LayerChartPopupPaneProps";
            this.LayerChartPopupPaneProps.ImageIndex = 68;
            this.LayerChartPopupPaneProps.Name = "LayerChartPopupPaneProps";
            this.LayerChartPopupPaneProps.Text = "Pane Properties";
            this.LayerChartPopupPaneProps.Tooltip = "Pane Properties";
            this.LayerChartPopupPaneProps.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerChartChartProps
            // 
            this.LayerChartChartProps.Category = "Chart Options";
            this.LayerChartChartProps.GlobalName = "LayerChartChartProps";
            this.LayerChartChartProps.ImageIndex = 68;
            this.LayerChartChartProps.Name = "LayerChartChartProps";
            this.LayerChartChartProps.Text = "Chart Properties";
            this.LayerChartChartProps.Tooltip = "Chart Properties";
            this.LayerChartChartProps.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // PopupLayerChartWidget
            // 
            this.PopupLayerChartWidget.AutoExpandOnClick = true;
            this.PopupLayerChartWidget.GlobalName = "PopupLayerChartWidget";
            this.PopupLayerChartWidget.Name = "PopupLayerChartWidget";
            this.PopupLayerChartWidget.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.LayerPopupChartMinimiseNote,
            this.LayerPopupChartFlipVert,
            this.LayerPopupChartFlipHorz,
            this.LayerPopupChartCountBars,
            this.LayerPopupChartCountCalendar,
            this.LayerPopupChartSwapDataSources,
            this.LayerPopupChartClockwise,
            this.LayerPopupChartAntiClockwise,
            this.LayerPopupChartSavePlotAsCsv,
            this.LayerPopupChartCopyPlotData,
            this.LayerPopupChartPromoteCycle,
            this.LayerPopupChartDemoteCycle,
            this.LayerPopupChartPromoteGroup,
            this.LayerPopupChartWidgetNotes,
            this.LayerPopupChartSnapToData,
            this.LayerDelete,
            this.LayerPopupChartOrder,
            this.LayerPopupChartWidgetProps});
            this.PopupLayerChartWidget.Text = "Layer Manager for Chart Item";
            this.PopupLayerChartWidget.Visible = false;
            // 
            // LayerPopupChartMinimiseNote
            // 
            this.LayerPopupChartMinimiseNote.BeginGroup = true;
            this.LayerPopupChartMinimiseNote.GlobalName = "LayerPopupChartMinimiseNote";
            this.LayerPopupChartMinimiseNote.ImageIndex = 81;
            this.LayerPopupChartMinimiseNote.Name = "LayerPopupChartMinimiseNote";
            this.LayerPopupChartMinimiseNote.Text = "&Minimise Note";
            this.LayerPopupChartMinimiseNote.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartFlipVert
            // 
            this.LayerPopupChartFlipVert.GlobalName = "LayerPopupChartFlipVert";
            this.LayerPopupChartFlipVert.ImageIndex = 85;
            this.LayerPopupChartFlipVert.Name = "LayerPopupChartFlipVert";
            this.LayerPopupChartFlipVert.Text = "Flip &Vertically";
            this.LayerPopupChartFlipVert.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartFlipHorz
            // 
            this.LayerPopupChartFlipHorz.GlobalName = "LayerPopupChartFlipHorz";
            this.LayerPopupChartFlipHorz.ImageIndex = 84;
            this.LayerPopupChartFlipHorz.Name = "LayerPopupChartFlipHorz";
            this.LayerPopupChartFlipHorz.Text = "Flip &Horizontally";
            this.LayerPopupChartFlipHorz.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartCountBars
            // 
            this.LayerPopupChartCountBars.BeginGroup = true;
            this.LayerPopupChartCountBars.GlobalName = "LayerPopupChartCountBars";
            this.LayerPopupChartCountBars.Name = "LayerPopupChartCountBars";
            this.LayerPopupChartCountBars.Text = "Count by &Bars";
            this.LayerPopupChartCountBars.Tooltip = "Count by Bars";
            this.LayerPopupChartCountBars.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartCountCalendar
            // 
            this.LayerPopupChartCountCalendar.GlobalName = "LayerPopupChartCountCalendar";
            this.LayerPopupChartCountCalendar.Name = "LayerPopupChartCountCalendar";
            this.LayerPopupChartCountCalendar.Text = "Count &Calendar Days";
            this.LayerPopupChartCountCalendar.Tooltip = "Count Calendar Days";
            this.LayerPopupChartCountCalendar.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartSwapDataSources
            // 
            this.LayerPopupChartSwapDataSources.GlobalName = "LayerPopupChartSwapDataSources";
            this.LayerPopupChartSwapDataSources.ImageIndex = 86;
            this.LayerPopupChartSwapDataSources.Name = "LayerPopupChartSwapDataSources";
            this.LayerPopupChartSwapDataSources.Text = "&Swap data sources";
            this.LayerPopupChartSwapDataSources.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartClockwise
            // 
            this.LayerPopupChartClockwise.GlobalName = "LayerPopupChartClockwise";
            this.LayerPopupChartClockwise.ImageIndex = 83;
            this.LayerPopupChartClockwise.Name = "LayerPopupChartClockwise";
            this.LayerPopupChartClockwise.Text = "&Clockwise";
            this.LayerPopupChartClockwise.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartAntiClockwise
            // 
            this.LayerPopupChartAntiClockwise.GlobalName = "LayerPopupChartAntiClockwise";
            this.LayerPopupChartAntiClockwise.ImageIndex = 82;
            this.LayerPopupChartAntiClockwise.Name = "LayerPopupChartAntiClockwise";
            this.LayerPopupChartAntiClockwise.Text = "&Anti-Clockwise";
            this.LayerPopupChartAntiClockwise.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartSavePlotAsCsv
            // 
            this.LayerPopupChartSavePlotAsCsv.BeginGroup = true;
            this.LayerPopupChartSavePlotAsCsv.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.LayerPopupChartSavePlotAsCsv.GlobalName = "LayerPopupChartSavePlotAsCsv";
            this.LayerPopupChartSavePlotAsCsv.ImageIndex = 65;
            this.LayerPopupChartSavePlotAsCsv.Name = "LayerPopupChartSavePlotAsCsv";
            this.LayerPopupChartSavePlotAsCsv.Text = "Save Plot as CSV";
            this.LayerPopupChartSavePlotAsCsv.Tooltip = "Save selected plot or indicator as CSV";
            this.LayerPopupChartSavePlotAsCsv.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartCopyPlotData
            // 
            this.LayerPopupChartCopyPlotData.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.LayerPopupChartCopyPlotData.GlobalName = "LayerPopupChartCopyPlotData";
            this.LayerPopupChartCopyPlotData.ImageIndex = 70;
            this.LayerPopupChartCopyPlotData.Name = "LayerPopupChartCopyPlotData";
            this.LayerPopupChartCopyPlotData.Text = "Copy Plot Data";
            this.LayerPopupChartCopyPlotData.Tooltip = "Copy plot or indicator data to the clipboard";
            this.LayerPopupChartCopyPlotData.Click += new System.EventHandler(this.dotNetBarManager_ItemClick);
            // 
            // LayerPopupChartPromoteCycle
            // 
            this.LayerPopupChartPromoteCycle.GlobalName = "LayerPopupChartPromoteCycle";
            this.LayerPopupChartPromoteCycle.Name = "LayerPopupChartPromoteCycle";
            this.LayerPopupChartPromoteCycle.Text = "&Promote cycle peg";
        }
    }
}
