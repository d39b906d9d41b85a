/*
 * Wires the main MDI form's DotNetBar toolbars, dock tabs and context menus to the rest of the
 * application. Dock-tab and customize handlers keep the manager bar's caption, tab headers and
 * check marks in step with the selected panel, and the colour and add-to-watchlist submenus are
 * rebuilt whenever they are filled. A family of name-based helpers looks each command up in the
 * bar manager and then in the context menu bar, also under the name with "Context" appended, so
 * one call updates both copies of a command. LoadDotNetBar builds the items, restores a saved
 * layout or default positions, hosts docked windows and hooks bar layout events so MDI children
 * are re-tiled. Also here: watchlist lookups in the symbol manager tree, dynamic watchlist clicks
 * that open or retarget linked charts, and a startup POST that checks this machine's registration.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using BellaTor;
using System.Web.Script.Serialization;
using DevComponents.DotNetBar;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.BullSignal;
using BelbeNix.ChartsFramework;
using BelbeNix.Charts;
using BelbeNix.Common;
using DevComponents.DotNetBar.Layout;
using DotNetBarHelper = BelbeNix.ChartsFramework.Helpers.DotNetBar;
using BelbeNix.ChartsFramework.Helpers;
using BelbeNix.ChartsFramework.Data;
using Microsoft.Win32;
using DevComponents.DotNetBar.Widgets;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.Runtime.InteropServices.ComTypes;
using DevComponents.DotNetBar.Super;

namespace BelbeNix.ChartsFramework
{
    using Utils = BelbeNix.Common.Utils;
    public partial class FormMDI : OfficeForm
    {
        #region Event Handlers
        /// <summary>
        /// Handles a dock tab change. When a previous tab existed, its header is blanked and all
        /// six manager check marks are cleared. The new tab's panel name then picks the bar
        /// caption, the short tab header and, for some panels, a check mark and focus. Any
        /// exception is swallowed so a tab switch never fails out of the event.
        /// </summary>
        private void dotNetBarManager_DockTabChange(object sender, DevComponents.DotNetBar.DockTabChangeEventArgs e)
        {
            try
            {
                DevComponents.DotNetBar.Bar bar = sender as DevComponents.DotNetBar.Bar;
                if (bar == null || e.NewTab == null) { return; }

                if (bar.SelectedDockTab == -1 && e.NewTab.Name.Length > 0) { return; } //bug workaround where this event gets randomly get fired while trying to resize toolbar

                if (bar.SelectedDockTab > -1)
                {
                    // The caption first follows the selected item's Text. The branches below
                    // overwrite it for known panels, so this value only remains for other tabs.
                    string selectTab = bar.Items[bar.SelectedDockTab].Text;
                    bar.Text = selectTab;
                }

                if (e.OldTab != null)
                {
                    // Blanking the old header with spaces leaves only the active tab labelled
                    // while keeping some tab width.
                    e.OldTab.Text = "       ";//reset the header

                    // Clearing all six first leaves at most one manager checked afterwards. The
                    // workspace, layer and alert branches below check nothing back.
                    SetItemChecked("MdiScanManager", false);
                    SetItemChecked("MdiSymbolManager", false);
                    SetItemChecked("MdiQuickSearchManager", false);
                    SetItemChecked("MdiWorkSPaceManager", false);
                    SetItemChecked("MdiLayerManager", false);
                    SetItemChecked("MdiAlertManager", false);
                }

                if (e.NewTab != null)
                {
                    if (e.NewTab.Name == "panelScans") //switch back from another tab
                    {
                        SetItemChecked("MdiScanManager", true);
                        bar.Text = "BullScan Manager";
                        e.NewTab.Text = "Scans";
                    }
                    else if (e.NewTab.Name == "panelSymbols" || e.NewTab.Id == 16) //check for watchlist tab
                    {
                        SetItemChecked("MdiSymbolManager", true);
                        bar.Text = "Security Manager";
                        e.NewTab.Text = "Securities";
                    }
                    else if (e.NewTab.Name == "panelSearch")
                    {
                        SetItemChecked("MdiQuickSearchManager", true);
                        bar.Text = "Quick Search";
                        e.NewTab.Text = "Search";
                        // Focus moves into the search manager so the user can type straight away.
                        _searchManager.Focus();
                        _searchManager.SetFocus();
                    }
                    else if (e.NewTab.Name == "panelWorkspaces")
                    {
                        bar.Text = "Workspace Manager";
                        e.NewTab.Text = "Workspacess";
                        _workSpaceManager.Focus();
                    }
                    else if (e.NewTab.Name == "panelLayer")
                    {
                        bar.Text = "Layer Manager";
                        e.NewTab.Text = "Layer";
                        _layerManager.Focus();
                    }
                    else if (e.NewTab.Name == "panelAlerts")
                    {
                        bar.Text = "Alert Summary";
                        e.NewTab.Text = "Alert";
                        _alertManager.Focus();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves the toolbar positions as soon as the user leaves customize mode.
        /// </summary>
        private void dotNetBarManager_ExitCustomize(object sender, EventArgs e)
        {
            SaveFavToolbarPositions();
        }


        /// <summary>
        /// Turns the selected dock tab's short Text into the full manager title, e.g. "Scans"
        /// becomes the scan manager caption. Unrecognised labels are used unchanged.
        /// </summary>
        private void UpdateManagerBarName()
        {
            DevComponents.DotNetBar.Bar bar = GetBar("DockBarManagers");
            try
            {
                // When no tab is selected, SelectedDockTab is -1 and this index throws. The catch
                // then falls back to the security manager title.
                string selectTab = bar.Items[bar.SelectedDockTab].Text; //the name is item name, text is item.Text which may be different

                switch (selectTab)
                {
                    case "Securities":
                        bar.Text = "Security Manager";
                        break;
                    case "Scans":
                        bar.Text = "BullScan Manager";
                        break;
                    case "Search":
                        bar.Text = "Quick Search";
                        break;
                    case "Workspaces":
                        bar.Text = "Workspace Manager";
                        break;
                    case "Layer":
                        bar.Text = "Layer Manager";
                        break;
                    case "Alert":
                        bar.Text = "Alert Summary";
                        break;
                    default:
                        bar.Text = selectTab;
                        break;
                }
            }
            catch
            {
                bar.Text = "Security Manager";
            }
        }

        /// <summary>
        /// Locates the add-to-watchlist submenu under the opened popup. It tries the exact name,
        /// then the name plus "Context", then "Context1" to "Context9". The submenu is filled with
        /// the current watchlist groups only while it is enabled.
        /// </summary>
        private void dotNetBarManager_AddWatchListItem(BaseItem parentItem)
        {
            string addWatchlistItem = "GlobalPopupAddToWatchList";
            int index = parentItem.SubItems.IndexOf(addWatchlistItem);
            if (index == -1) { index = parentItem.SubItems.IndexOf(addWatchlistItem + "Context"); }

            // The index == -1 condition stops the loop at the first match. For example, if only
            // "...Context3" exists, i runs 1, 2, 3 and then stops.
            for (int i = 1; i < 10 && index == -1; i++) { index = parentItem.SubItems.IndexOf(addWatchlistItem + "Context" + i); }

            if (index > -1)
            {
                ButtonItem popParent = (ButtonItem)parentItem.SubItems[index];

                if (popParent.Enabled)
                {
                    // The symbol manager gathers its watchlist groups first. Its WatchListNode
                    // tree is then handed to the helper that fills the submenu.
                    _symbolManager.GetAllWatchListGroup();
                    DotNetBarHelper barHelper = new DotNetBarHelper();
                    barHelper.PopulateAddToWatchListMenu(popParent, _symbolManager.WatchListNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the colour submenu from scratch each time it runs. It adds a "No Colour" entry,
        /// then one swatch per entry of the application colour list. The submenu is located the
        /// same way as the watchlist submenu above.
        /// </summary>
        private void dotNetBarManager_AddColorItem(BaseItem parentItem)
        {
            string colourItem = "GlobalPopupSelectColor";
            int index = parentItem.SubItems.IndexOf(colourItem);
            if (index == -1) { index = parentItem.SubItems.IndexOf(colourItem + "Context"); }

            for (int i = 1; i < 10 && index == -1; i++) { index = parentItem.SubItems.IndexOf(colourItem + "Context" + i); }

            if (index > -1)
            {
                ButtonItem popParent = (ButtonItem)parentItem.SubItems[index];
                // Clearing first stops swatches from piling up when this runs again for the same
                // popup.
                popParent.SubItems.Clear();

                ButtonItem noColorButton = new ButtonItem("ColorNoColor", "No Colour");
                noColorButton.Click += new EventHandler(dotNetBarManager_ItemClick);
                popParent.SubItems.Add(noColorButton);

                IList colorList = _appRoot.ColorList;
                int count = 0;
                foreach (int colorInt in colorList)
                {
                    ColorButtonItem colorButton = new ColorButtonItem(Color.FromArgb(colorInt));
                    // The label shows the swatch's shortcut slot. The first colour reads "Ctrl+2"
                    // and the second "Ctrl+3", because slot 1 belongs to the no-colour entry.
                    colorButton.Text = "Ctrl+" + (count + 2);//Reserve 1 for none color
                    // Name follows the zero-based count (Color0, Color1, ...), and Tag keeps the
                    // raw integer colour. Every entry shares the general item click handler.
                    colorButton.Name = "Color" + count;
                    colorButton.Tag = colorInt;
                    colorButton._fontColor = Color.White;
                    colorButton.Click += new EventHandler(dotNetBarManager_ItemClick);
                    popParent.SubItems.Add(colorButton);
                    count++;
                }
            }
        }
        /// <summary>
        /// Empties the colour submenu. Only the exact item name is looked up, not its "Context"
        /// variants.
        /// </summary>
        private void dotNetBarManager_ClearColorItem(BaseItem paretnItem)
        {
            int index = paretnItem.SubItems.IndexOf(@"GlobalPopupSelectColor");
            if (index > -1) ((ButtonItem)paretnItem.SubItems[index]).SubItems.Clear();
        }

        /// <summary>
        /// The float-window command is checked when the active child has no MDI parent, which means
        /// it sits outside the MDI area.
        /// </summary>
        private void dotNetBarManager_SetFloatWindowStatus()
        {
            if (CurrentActiveChildForm != null)
            {
                SetItemChecked("GlobalFloatWindow", CurrentActiveChildForm.MdiParent == null);
            }
        }

        #endregion

        #region Special Testing Functions

        /// <summary>
        /// Recursively walks a menu tree, starting from "MdiMenuActions" when item is null. It
        /// clicks every leaf item except "MdiMarketScan"; items that have sub-items are only
        /// descended into, never clicked.
        /// </summary>
        public void TestingOpenAll(BaseItem item)
        {
            if (item == null)
            {
                item = GetItem("MdiMenuActions");
            }

            if (item.SubItems.Count > 0)
            {
                foreach (BaseItem child in item.SubItems)
                {
                    TestingOpenAll(child);
                }
            }
            else
            {
                if (item.Name != "MdiMarketScan")
                {
                    ItemClick(item.Name);
                }
            }
        }

        /// <summary>
        /// Simulates a click by passing the named item as the sender to the shared item click
        /// handler. The item is null when the name is not found.
        /// </summary>
        public void ItemClick(string name)
        {
            BaseItem item = GetItem(name);
            dotNetBarManager_ItemClick(item, EventArgs.Empty);
        }

        /// <summary>
        /// Pops up a named context menu at the given point. It returns quietly when the context
        /// menu bar has no item of that name or the item is not a button.
        /// </summary>
        public void ShowContextMenu(string popupName, Point point)
        {
            if (contextMenuBar1.Items.IndexOf(popupName) < 0)
            {
                return;
            }
            ButtonItem bt = contextMenuBar1.Items[popupName] as ButtonItem;
            if (bt != null)
            {
                bt.Displayed = false;
                bt.PopupMenu(point);
            }
        }

        #endregion

        #region DotNetBar Code

        /// <summary>
        /// Every SetItem* helper follows one pattern: the toolbar item by name, then the context
        /// menu item by exact name, or by name plus "Context" only when the exact name is absent.
        /// Missing items are ignored. So if both context variants exist, only the exact one
        /// changes.
        /// </summary>
        public void SetItemVisible(string name, bool visible)
        {
            //set visibility of toolbar button from on or off toolbar
            BaseItem item = GetButton(name);
            if (item != null) { item.Visible = visible; }

            //also set visiblity of context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Visible = visible; }
        }

        public void SetItemEnabled(string name, bool enabled)
        {
            //set enabled state of toolbar button
            BaseItem item = GetButton(name);
            if (item != null) { item.Enabled = enabled; }

            //also set enabled state of context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Enabled = enabled; }
        }

        /// <summary>
        /// Unlike SetItemEnabled, the bar lookup calls the manager directly instead of going
        /// through GetButton's exception guard.
        /// </summary>
        public void SetPopupEnabled(string name, bool enabled)
        {
            ButtonItem item = dotNetBarManager.GetItem(name, true) as ButtonItem;
            if (item != null) { item.Enabled = enabled; }

            //also set enabled context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Enabled = enabled; }
        }

        /// <summary>
        /// Only the bar item changes. Context menu copies keep their old image index.
        /// </summary>
        public void SetItemImageIndex(string name, int imageIndex)
        {
            ButtonItem item = dotNetBarManager.GetItem(name, true) as ButtonItem;
            if (item != null) { item.ImageIndex = imageIndex; }
        }

        public void SetItemChecked(string name, bool check)
        {
            //set checked state of toolbar button
            ButtonItem item = GetButton(name);
            if (item != null) { item.Checked = check; }

            //also set checked state of context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Checked = check; }
        }

        /// <summary>
        /// GetItem is used instead of GetButton, so non-button bar items such as labels also get
        /// the tooltip.
        /// </summary>
        public void SetItemToolTip(string name, string toolTip)
        {
            //set tooltip of toolbar button
            BaseItem item = GetItem(name);
            if (item != null) { item.Tooltip = toolTip; }

            //also set tooltip of context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Tooltip = toolTip; }
        }

        public void SetItemText(string name, string text)
        {
            //set text of toolbar button
            BaseItem item = GetItem(name);
            if (item != null) { item.Text = text; }

            //also set text of context menuitems
            item = GetButtonContextMenu(name);
            if (item == null) { item = GetButtonContextMenu(name + "Context"); }
            if (item != null) { item.Text = text; }
        }

        /// <summary>
        /// Removes the named bar button from its parent's sub-items. A missing item or parent
        /// throws, and the exception is swallowed, so deleting an absent item does nothing.
        /// </summary>
        public void DeleteItem(string name)
        {
            try
            {
                BaseItem item = GetButton(name);
                item.Parent.SubItems.Remove(item);
            }
            catch { }
        }

        /// <summary>
        /// Tries the bar, then the context menu by exact name, then by name plus "Context". It
        /// returns defaultValue when none exists. LoadDotNetBar, for example, passes the tab
        /// strip's current visibility so a missing menu item leaves it unchanged.
        /// </summary>
        public bool GetItemChecked(string name, bool defaultValue)
        {
            ButtonItem bt = GetButton(name);
            if (bt == null)
            {
                bt = GetButtonContextMenu(name);
            }
            if (bt == null)
            {
                bt = GetButtonContextMenu(name + "Context");
            }
            if (bt == null)
            {
                return defaultValue;
            }
            return bt.Checked;
        }

        /// <summary>
        /// Uses the same three-step lookup as GetItemChecked and returns an empty string when no
        /// button is found.
        /// </summary>
        public string GetItemTooltip(string name)
        {
            ButtonItem bt = GetButton(name);
            if (bt == null)
            {
                bt = GetButtonContextMenu(name);
            }
            if (bt == null)
            {
                bt = GetButtonContextMenu(name + "Context");
            }
            if (bt == null)
            {
                return "";
            }
            else
            {
                return bt.Tooltip;
            }
        }

        /// <summary>
        /// Returns a new bitmap of the button's toolbar image, scaled to a square the size of the
        /// current font. A font size of 12, for example, gives 12x12. It returns null when no
        /// button exists or the image index lies outside imageListToolbar, such as -1 for no image.
        /// </summary>
        public Image GetItemImage(string name)
        {
            int fontSize = Utils.FontSize();
            Size size = new Size(fontSize, fontSize);

            ButtonItem bt = GetButton(name);
            if (bt == null)
            {
                bt = GetButtonContextMenu(name);
            }
            if (bt == null)
            {
                bt = GetButtonContextMenu(name + "Context");
            }
            if (bt == null)
            {
                return null;
            }
            if (bt.ImageIndex >= 0 && bt.ImageIndex < imageListToolbar.Images.Count)
            {
                return new Bitmap(imageListToolbar.Images[bt.ImageIndex], size);
            }
            return null;


        }

        public DotNetBarManager DotNetBar
        {
            get
            {
                return this.dotNetBarManager;
            }
        }

        public ContextMenuBar ContextMenuBar
        {
            get
            {
                return contextMenuBar1;
            }
        }

        /// <summary>
        /// Any exception from the manager's lookup becomes null, so callers only need a null check.
        /// </summary>
        public BaseItem GetItem(string name)
        {
            try
            {
                return dotNetBarManager.GetItem(name, true);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// The manager is queried twice. The result is null when the name is unknown, the item is
        /// not a ButtonItem, or the lookup throws.
        /// </summary>
        public ButtonItem GetButton(string name)
        {
            try
            {
                if (dotNetBarManager.GetItem(name, true) != null)
                {
                    return dotNetBarManager.GetItem(name, true) as ButtonItem;
                }
            }
            catch (Exception)
            {
                return null;

            }
            return null;
        }

        /// <summary>
        /// The context menu bar is searched with no exception guard. The result is null when the
        /// item is not a ButtonItem.
        /// </summary>
        public ButtonItem GetButtonContextMenu(string name)
        {
            return contextMenuBar1.GetItem(name) as ButtonItem;
        }

        public LabelItem GetLabel(string name)
        {
            return dotNetBarManager.GetItem(name, true) as LabelItem;
        }

        public Bar GetBar(string name)
        {
            return dotNetBarManager.Bars[name];
        }

        /// <summary>
        /// Flips the checked state and returns the new state. It returns false when no button is
        /// found, which looks the same as unchecked. Only the exact context name is tried, not the
        /// "Context" variant.
        /// </summary>
        public bool ToggleButton(string name)
        {
            ButtonItem bt = GetButton(name);
            if (bt == null)
            {
                bt = GetButtonContextMenu(name);
            }
            if (bt == null)
            {
                return false;
            }
            bt.Checked = !bt.Checked;
            return bt.Checked;
        }

        /// <summary>
        /// Scans the form's controls on every read for the MdiClient that hosts child windows. It
        /// returns null when none is present.
        /// </summary>
        public MdiClient MdiClient
        {
            get
            {
                foreach (Control control in this.Controls)
                {
                    if (control is MdiClient)
                    {
                        return (MdiClient)control;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Dynamic Watchlist Code

        /// <summary>
        /// Delegates rebuilding of the dynamic watchlist view list to the DotNetBar helper, which
        /// works on this form's bar manager.
        /// </summary>
        public void RePopulateDynamicWatchlistViewList()
        {
            DotNetBarHelper.RePopulateViewListInWatchlistFormat(dotNetBarManager);
        }

        /// <summary>
        /// Handles a symbol click in a dynamic watchlist grid. A double click first makes sure a
        /// linked chart exists. Then any linked chart is switched to the symbol, and the symbol bar
        /// is updated in every case.
        /// </summary>
        public void DynamicWatchlistMouseClickSymbol(string symbol, bool DoubleClick, WatchlistGridView wgv)
        {
            Security security = new GenericSecurity(symbol);

            if (DoubleClick)
            {
                EnsureSymbolTargetReady(symbol, wgv);
            }

            // A blank or space-only symbol leaves the linked chart unchanged but is still sent to
            // the symbol bar. A single click changes a chart only if one is already linked.
            if (security != null && security.Symbol.Trim() != "" && wgv.LinkedChart != null)
            {
                (wgv.LinkedChart as FormChart).Security = security;
            }

            SetSymbolBarSecurity(symbol);
        }

        /// <summary>
        /// Opens the news diary by building a throwaway ButtonItem named "WebNewsDiary" and routing
        /// it through WebComponentItemClicked as if it were clicked. Tag carries the symbols with
        /// spaces removed, e.g. "ABC, XYZ" becomes "ABC,XYZ".
        /// </summary>
        public void OpenNewsDiary(string symbols, string name)
        {
            symbols = symbols.Replace(" ", "");
            ButtonItem item = new ButtonItem();
            item.Name = "WebNewsDiary";
            item.Text = name + "- NewsWatch";
            item.ImageIndex = 199; //common NewsImage
            item.Tag = symbols;
            WebComponentItemClicked(item);
        }

        /// <summary>
        /// Uses the same throwaway-item route as OpenNewsDiary, here with the item name
        /// "WebNewsPDF" and the headline ID in Tag.
        /// </summary>
        public void OpenNewsPDF(string symbol, string headlineID)
        {
            ButtonItem item = new ButtonItem();
            item.Name = "WebNewsPDF";
            item.Text = symbol + "- NewsPDF";
            item.ImageIndex = 199; //common NewsImage
            item.Tag = headlineID;
            WebComponentItemClicked(item);
        }


        /// <summary>
        /// Drops the grid's chart link when that chart is no longer among the MDI children. When a
        /// new window is needed and nothing is linked, it opens a new chart for the symbol and
        /// links it to the grid.
        /// </summary>
        private void EnsureSymbolTargetReady(string symbol, WatchlistGridView wgv)
        {
            if (MdiChildrenEx.IndexOf(wgv.LinkedChart) == -1)
            {
                wgv.LinkedChart = null;
            }

            // A new window is needed when no form is selected or the selected form has no symbol.
            // Otherwise the existing chart is used.
            if (_appRoot.SelectedForm == null || !_appRoot.SelectedForm.HasSymbol)//either new window is required or use existing
            {
                if (wgv.LinkedChart == null)
                {
                    Security security = new GenericSecurity(symbol);

                    if (security != null)
                    {
                        wgv.LinkedChart = NewChartWindow(null, security);
                    }
                }
            }

            // The linked chart and grid are laid out whether or not a new chart was opened.
            LayoutLinkedDynamicWatchlist(wgv);
        }

        #endregion


        /// <summary>
        /// Searches the symbol manager's watchlist tree for a group whose name matches exactly and
        /// case-sensitively.
        /// </summary>
        public WatchListGroup getWatchlistFromSymbolManagerTreeNode(string watchlistName)
        {
            return getWatchlistFromNode(watchlistName, _symbolManager.WatchListNode);
        }


        /// <summary>
        /// Runs a depth-first search of the tree. Nodes tagged WatchListFolder are searched
        /// recursively, and nodes tagged WatchListGroup are compared by name. The first match ends
        /// the search; if nothing matches, the result is null.
        /// </summary>
        public WatchListGroup getWatchlistFromNode(string watchlistName, TreeNode Node)
        {

            WatchListGroup group = null;
            WatchListGroup wlGroup = null;
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                TreeNode node = Node.Nodes[i];
                if (node.Tag is WatchListFolder)
                {
                    // A folder that yields null does not stop the loop, so later siblings are
                    // still checked.
                    wlGroup = getWatchlistFromNode(watchlistName, Node.Nodes[i]);
                    if (wlGroup != null)
                    {
                        break;
                    }
                }
                if (node.Tag is WatchListGroup)
                {
                    group = (WatchListGroup)node.Tag;
                    if (group.Name.Equals(watchlistName))
                    {
                        wlGroup = group;
                        break;
                    }
                }
            }
            return wlGroup;

        }

        /// <summary>
        /// Replaces a named group's symbols with a free-text list of codes. Codes are upper-cased
        /// and split on spaces, tabs, CRLF and commas; blanks and duplicates are dropped. Each code
        /// is resolved from the group's existing securities first, then from the data source, and
        /// unresolved codes are skipped. The sorted result replaces the group, then the grids
        /// refresh.
        /// </summary>
        public void watchlistChanged(string watchlistName, string codes, WatchlistGridView watchlistgridview)
        {
            WatchListGroup group = getWatchlistFromSymbolManagerTreeNode(watchlistName);
            if (group != null)
            {
                //Check for duplicates
                StringCollection UniqueStrs = new StringCollection();
                string Code = codes.ToUpper();
                SecurityList securityList = new SecurityList();
                // For example, "abc, xyz abc" becomes "ABC,,XYZ,ABC". That splits into ABC, empty,
                // XYZ and ABC, which reduce to ABC and XYZ.
                string[] splits = Code.Replace(" ", ",").Replace("\t", ",").Replace("\r\n", ",").Split
                    (new char[] { ',' });
                SecurityList codeslist = group.GetSecurities();
                foreach (string codeitem in splits)
                {
                    string Cod = codeitem.Trim();
                    if (Cod == "")
                        continue;

                    if (!UniqueStrs.Contains(Cod))
                    {
                        UniqueStrs.Add(Cod);
                        // Reusing the group's existing Security object keeps any state it already
                        // holds. The data source is asked only for codes new to the group.
                        Security security = codeslist.FindSecurity(Cod);
                        if (security == null)
                        {
                            security = SourceManager.DataSource.GetSecurity(codeitem);
                        }
                        if (security != null)
                        {
                            securityList.Add(security);
                        }
                    }
                }
                // Sorting happens before the update, so the group stores its securities in sorted
                // order.
                securityList.Sort();

                group.UpdateSymbolList(securityList);

                _symbolManager.RefreshSymbolGrid();
                refreshDynamicWatchlist("unknown", "", group, watchlistgridview);
            }
        }

        /// <summary>
        /// When a network is available, POSTs the user ID, the stored registry "Ticket" value, the
        /// MAC address, the machine name and a version string to a logging web service. It then
        /// parses the XML reply. If the reply is long enough and lacks the stored value, that value
        /// is blanked and the user is warned. Every failure is swallowed.
        /// </summary>
        private void ConnectToBullChartsServer()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    string BullChartsURL = "http://watchlist.example/AccessLog.asmx/AccessLog2";
                    string machineUID = GetMACAddress();
                    RegistryKey key = Registry.GetBullChartsKey(true, true);
                    string ticket = key.GetValue("Ticket").ToString();
                    string userid = BelbeNix.BullSignal.RemotingAgent.DataAgent.UserID;

                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(string.Format(BullChartsURL, userid, ticket, machineUID));
                    string[] splits = Application.ProductVersion.ToString().Split('.');
                    string version = Application.ProductVersion.ToString();
                    if (splits.Length >= 3)
                    {
                        version = splits[0] + '.' + splits[1] + '.' + splits[2];
                    }
                    if (splits[3] != "0")
                    {
                        version = version + "." + splits[3];
                    }

                    //Add Build Date
                    DateTime d = Preferences.GetBuildDateTime();
                    string bDate = "";
                    // The build date is appended in brackets, formatted "dd MMM yy HH:mm", only
                    // when a real date is known, i.e. later than DateTime.MinValue.
                    if (d > DateTime.MinValue)
                    {
                        bDate = " (" + d.ToString("dd MMM yy HH:mm") + ")";
                    }

                    version = version + " " + Preferences.BetaVersion + bDate;

                    // ASCIIEncoding replaces any non-ASCII character, for example in the machine
                    // name, with '?'.
                    Encoding encoding = new ASCIIEncoding();
                    string dataString = "userID={0}&Ticket={1}&UID={2}&machineName={3}&version={4}";
                    dataString = string.Format(dataString, userid, ticket, machineUID, Environment.MachineName, version);
                    byte[] byteData = encoding.GetBytes(dataString);

                    httpRequest.ContentType = "application/x-www-form-urlencoded";
                    httpRequest.Method = "POST";
                    // ContentLength must equal the byte count written below, or the request stream
                    // rejects the write.
                    httpRequest.ContentLength = byteData.Length;

                    Stream requestStream = httpRequest.GetRequestStream();
                    requestStream.Write(byteData, 0, byteData.Length);
                    requestStream.Close();

                    HttpWebResponse httpReponse = null;
                    httpReponse = (HttpWebResponse)httpRequest.GetResponse();
                    StreamReader reader = new StreamReader(httpReponse.GetResponseStream(), System.Text.Encoding.ASCII);
                    string str = reader.ReadToEnd();

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(str.ToString());
                    // Only the inner text of the reply document's last child node is checked.
                    string result = doc.LastChild.InnerText;
                    // Replies of 10 characters or fewer are ignored and leave the stored value
                    // untouched.
                    if (result.Length > 10)
                    {
                        if (result.IndexOf(ticket) == -1)
                        {
                            key.SetValue("Ticket", "");
                            MessageBox.Show("This machine has been de-registered.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                    }
                    httpReponse.Close();
                    reader.Close();

                }
                catch (Exception ex)
                {
                    // The exception is discarded, so a failed check changes nothing and shows no
                    // message.
                    ex.ToString();
                }
            }
        }
        /// <summary>
        /// Returns the first non-empty physical address in enumeration order, as hex digits without
        /// separators. An interface with an empty address leaves macAddress empty, so the next one
        /// is tried. The result is an empty string when no interface has an address.
        /// </summary>
        public string GetMACAddress()
        {
            NetworkInterface[] nicArr = NetworkInterface.GetAllNetworkInterfaces();
            string macAddress = string.Empty;
            foreach (NetworkInterface nic in nicArr)
            {
                if (macAddress == string.Empty)
                {
                    IPInterfaceProperties adapterProperties = nic.GetIPProperties();
                    macAddress = nic.GetPhysicalAddress().ToString();
                }
            }
            return macAddress;
        }

        #region Helper Methods (Dotnetbar)

        /// <summary>
        /// Builds the toolbars at startup. Items are created from XML first, because every later
        /// step looks items up by name. It then hooks the MDI client, restores a saved layout or
        /// sets defaults, hosts the docked windows, removes items by mode, and refreshes the widget
        /// toolbars. Finally, every bar's layout event is attached so MDI windows are re-tiled.
        /// </summary>
        private void LoadDotNetBar()
        {
            //Load all items from xml
            DotNetBarHelper.SetupItems(dotNetBarManager, contextMenuBar1, this);

            //make sure tabstrip child window are always on top...
            tabStrip.BringToFront();

            MdiClient mdiClient = MdiClient;
            // Child forms added to or removed from the MDI area are routed to MdiFormAdded and
            // MdiFormRemoved.
            if (mdiClient != null) //makes sure correct layout is enforced in mdiclient but also main window
            {
                mdiClient.ControlAdded += new ControlEventHandler(MdiFormAdded);
                mdiClient.ControlRemoved += new ControlEventHandler(MdiFormRemoved);
            }

            string layoutPath = Preferences.ToolbarLayoutPath;
            bool savedLayoutExists = false;
            // A saved layout is used only when the preference is on and the file exists.
            if (Preferences.RememberToolbarLayout && File.Exists(layoutPath))
            {
                try
                {
                    this.dotNetBarManager.LoadDefinition(layoutPath);
                    savedLayoutExists = true;
                }
                catch (Exception e)
                {
                    // A failed load leaves savedLayoutExists false, so the default bar positions
                    // are applied further down.
                    MessageBox.Show("There was a problem loading your saved toolbar layout.\r\n\r\nReason:"
                        + e.Message + "\r\n\r\nNote: You can disable this feature in preferences if problems persist.",
                        Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                //Hide fullscreenbar as it is new         
                Bar bar = GetBar("barFullScreen");
                // Without a saved layout, the full-screen bar is undocked to a fixed floating
                // position and kept hidden.
                if (bar != null)
                {
                    bar.Visible = false;
                    bar.DockSide = DevComponents.DotNetBar.eDockSide.None;
                    bar.Location = new Point(100, 100);
                    bar.Visible = false;
                }
            }

            _scanManager.InitButtonImages();
            _symbolManager.InitButtonImages();
            UpdateManagerBarName();
            UpdateSelectedPanel();

            SetItemText("MdiHelpAbout", "About " + Preferences.AppName);
            SetItemVisible("MdiHelpTermsOfUse", !Preferences.IsPrivateLabel);
            SetItemVisible("MdiHelpContact", !Preferences.IsPrivateLabel);

            DockContainerItem infoWindow = GetItem("DockItemInfoWindow") as DockContainerItem;
            _infoWindowBar = GetBar("DockBarInfoWindow");
            if (infoWindow != null && _infoWindowBar != null)
            {
                // The bar's current visibility, as set by the loaded layout, is recorded before
                // the info window control is placed in its dock item.
                _showInfoWindowBar = _infoWindowBar.Visible;
                _infoWindow = new InfoWindow(_appRoot);
                infoWindow.Control = _infoWindow;
            }

            DockContainerItem watchListReportWindow = GetItem("DockItemWatchListReportWindow") as DockContainerItem;
            _WatchListReportWindowBar = GetBar("DockBarWatchListReportWindow");
            if (watchListReportWindow != null && _WatchListReportWindowBar != null)
            {
                // The watchlist report window follows the same pattern: its visibility is
                // recorded, then a new control is hosted in the dock item.
                _showWatchListReportWindowBar = _WatchListReportWindowBar.Visible;
                _WatchListReportWindow = new WatchListReportWindow(_appRoot);
                watchListReportWindow.Control = _WatchListReportWindow;
            }

            // Tab strip visibility follows the menu check mark. Its current visibility is the
            // fallback when the menu item is missing.
            tabStrip.Visible = this.GetItemChecked("MdiViewTabStrip", tabStrip.Visible);

            SortTabsAlphabetical = Preferences.SortTabsAlphabetical;

            // Outside test mode, the redo and testing menu items are removed entirely rather than
            // hidden.
            if (!StaticInfo.TestMode)
            {
                DeleteItem("FormRedo");
                DeleteItem("MdiHelpTesting");
            }
            // This open command is shown only when the application root reports support for it and
            // the process is not 64-bit.
            SetItemVisible("MdiOpenMetaStock", _appRoot.HasMetaStock && !Utils.is64Bit());

            if (Activation.Activated())
            {
                DeleteItem("MdiActivateApp");
            }

            // Orientation is applied once now and then again after every BarDock event.
            SetWidgetBarOrientation(null, EventArgs.Empty);
            dotNetBarManager.BarDock += new EventHandler(SetWidgetBarOrientation);

            SetPopupLocations();
            // Default stacking is applied only when no saved layout was loaded, so user-arranged
            // positions are not overwritten.
            if (!savedLayoutExists) { FixBarPositions(); }

            ResetWidgetButtons(true);
            UpdateIndicatorsToolbar();
            UpdateTemplatesToolbar(true);
            UpdateWorkspacesToolbar(true);

            #region attached bar events to reposition things
            // Every bar's Layout event triggers a re-tile of the MDI windows, so resizing or
            // moving a bar keeps the windows fitted.
            foreach (Bar bar in dotNetBarManager.Bars)
            {
                AttachBarEvents(bar);
            }
            #endregion
        }

        /// <summary>
        /// Suspends manager layout while visiting every item whose name starts with "WidgetGroup",
        /// then resumes it. This avoids a relayout for each popup changed.
        /// </summary>
        private void SetPopupLocations()
        {
            dotNetBarManager.SuspendLayout = true;
            this.VisitAllItems("WidgetGroup", true, new ItemVisitor(SetPopupLocations));
            dotNetBarManager.SuspendLayout = false;
        }


        #region To ensure Windows are tiled in right layout


        /// <summary>
        /// Each attached bar calls MDIArea2_Changed on every layout pass.
        /// </summary>
        private void AttachBarEvents(Bar bar)
        {
            bar.Layout += new LayoutEventHandler(MDIArea2_Changed);
        }

        /// <summary>
        /// Adapts the layout event signature to the general handler.
        /// </summary>
        private void MDIArea2_Changed(object sender, LayoutEventArgs e)
        {
            this.MDIArea_Changed(sender, e);
        }
        /// <summary>
        /// A cascade layout is left as the user arranged it. Every other layout is re-tiled.
        /// </summary>
        private void MDIArea_Changed(object sender, EventArgs e)
        {
            if (MdiLayout != LayoutMethod.Cascade)
            {
                LayoutWindows();
            }
        }

        #endregion


        /// <summary>
        /// Only buttons currently on a bar are switched to menu popups. Buttons inside menus keep
        /// their popup type.
        /// </summary>
        private void SetPopupLocations(BaseItem item)
        {
            ButtonItem popup = item as ButtonItem;
            if (popup != null)
            {
                if (popup.IsOnBar)
                {
                    popup.PopupType = ePopupType.Menu; //ePopupType.Toolbar gives random popup positions
                }
            }
        }


        /// <summary>
        /// Stacks the scan and workspace bars below the line studies bar by giving each a
        /// DockOffset equal to the heights above it. For example, with a line studies height of 30
        /// and a scan height of 28, the scan offset is 30 and the workspace offset 58. Missing bars
        /// are skipped and add no height.
        /// </summary>
        private void FixBarPositions()
        {
            dotNetBarManager.SuspendLayout = true;
            Bar toolBarLineStudies = GetBar("barLineStudies");
            Bar toolBarBullScan = GetBar("barBullScan");
            Bar toolBarWorkSpace = GetBar("barWorkspace");

            // Recalculating first makes the line studies height current before it is used as the
            // starting offset.
            if (toolBarLineStudies != null) { toolBarLineStudies.RecalcSize(); }

            int offset = toolBarLineStudies == null ? 0 : toolBarLineStudies.Height;
            if (toolBarBullScan != null) { toolBarBullScan.DockOffset = offset; offset += toolBarBullScan.Height; }
            if (toolBarWorkSpace != null) { toolBarWorkSpace.DockOffset = offset; offset += toolBarWorkSpace.Height; }

            dotNetBarManager.SuspendLayout = false;
        }

        /// <summary>
        /// Used both directly at load time and as the BarDock event handler, so both widget bars
        /// stay horizontal after any docking.
        /// </summary>
        private void SetWidgetBarOrientation(object sender, EventArgs e)
        {
            SetWidgetBarOrientationByName("barLineStudies");
            SetWidgetBarOrientationByName("barWorkspace");
        }

        /// <summary>
        /// Forces every item on the named bar to horizontal orientation, then recalculates the
        /// bar's layout. An unknown bar name does nothing.
        /// </summary>
        private void SetWidgetBarOrientationByName(string barName)
        {
            Bar bar = dotNetBarManager.Bars[barName];
            if (bar != null)
            {

                foreach (BaseItem item in bar.Items)
                {
                    item.Orientation = DevComponents.DotNetBar.eOrientation.Horizontal;
                }
                bar.RecalcLayout();
            }
        }

        /// <summary>
        /// Toggles the toolbar named "bar" plus the suffix and mirrors its state on the
        /// "MdiToolbar" plus suffix menu check mark. "Training" falls back to "TrainingBar" when
        /// "barTraining" is absent, and "Security" maps to "barSymbol".
        /// </summary>
        private void ToggleToolbar(string nameSuffix)
        {
            Bar bar = GetBar("bar" + nameSuffix);
            if (bar == null && nameSuffix == "Training")
            {
                bar = GetBar(nameSuffix + "Bar"); //Hack: Show/Hide "TrainingBar";
            }
            else if (nameSuffix == "Security")
            {
                bar = GetBar("barSymbol"); //Security
            }

            bar.Visible = !bar.Visible;
            SetItemChecked("MdiToolbar" + nameSuffix, bar.Visible);
            // A floating bar that has just been shown or hidden hands focus back to the main form.
            if (bar.DockSide == DevComponents.DotNetBar.eDockSide.None)
            {
                this.Focus();
            }
            // Showing or hiding a docked bar changes the MDI area, so the windows are re-tiled
            // unless the layout is cascade.
            if (MdiLayout != LayoutMethod.Cascade)
            {
                LayoutWindows();
            }
        }

        #region Visit All Code

        /// <summary>
        /// Calls the visitor on every item of every bar, including all nested sub-items.
        /// </summary>
        public void VisitAllItems(ItemVisitor function)
        {
            VisitAllItems(null, false, function);
        }

        /// <summary>
        /// A null name matches every item. When prefix is true, names are matched with StartsWith;
        /// otherwise they must be equal.
        /// </summary>
        public void VisitAllItems(string name, bool prefix, ItemVisitor function)
        {
            if (dotNetBarManager.Bars != null)
            {
                foreach (Bar bar in dotNetBarManager.Bars)
                {
                    if (bar.Items != null)
                    {
                        foreach (BaseItem item in bar.Items)
                        {
                            VisitAllItems(item, name, prefix, function);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visits depth-first, calling the visitor on the parent before any of its sub-items.
        /// Children are visited even when the parent itself does not match.
        /// </summary>
        private void VisitAllItems(BaseItem parent, string name, bool prefix, ItemVisitor function)
        {
            if (name == null ||
                (prefix && parent.Name.StartsWith(name)) ||
                (!prefix && parent.Name == name))
            {
                function(parent);
            }
            if (parent.SubItems != null)
            {
                foreach (BaseItem item in parent.SubItems)
                {
                    VisitAllItems(item, name, prefix, function);
                }
            }
        }

        #endregion

        #endregion
    }
}
