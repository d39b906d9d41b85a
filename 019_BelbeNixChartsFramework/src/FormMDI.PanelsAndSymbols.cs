/*
 * Keeps the main MDI window's toolbar items, docked manager panels, floating Info and WatchList
 * Report windows, status label and global progress bar in step with the selected child form, and
 * spreads a symbol change across open child windows. Button state comes from visiting every bar
 * item: UpdateButtonVisibility hands its single-item overload to VisitAllItems as a
 * FormMDI.ItemVisitor, and the Visitor methods have that same one-item shape. Panel state is read
 * from which dock tab is selected on the bar that holds a named panel item. The menu check marks
 * double as stored flags: "MdiSymbolLinked" decides whether a new symbol-bar security is pushed to
 * every synced child through UpdateAllSymbols.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using BelbeNix.BullScan;
using BelbeNix.Charts;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;

namespace BelbeNix.ChartsFramework
{
    using Utils = BelbeNix.Common.Utils;
    #region FormMDI
    public partial class FormMDI : OfficeForm
    {
        #region Support routines
        /// <summary>
        /// Only a ButtonItem has a Checked state, so any other item type passes through unchanged.
        /// </summary>
        public void VisitorUncheck(BaseItem item)
        {
            if (item is ButtonItem)
                ((ButtonItem)item).Checked = false;
        }

        public void VisitorHide(BaseItem item)
        {
            item.Visible = false;
        }

        public void VisitorShow(BaseItem item)
        {
            item.Visible = true;
        }

        public void VisitorEnable(BaseItem item)
        {
            item.Enabled = true;
        }

        public void VisitorDisable(BaseItem item)
        {
            item.Enabled = false;
        }

        public void VisitorImageRefresh(BaseItem item)
        {
            if (item is ButtonItem)
            {
                // Setting the index to -1 first makes the following assignment a real change of
                // value, so the button takes up its image again at the shared fixed size; the
                // image index it ends with is the one it started with.
                int imageIndex = ((ButtonItem)item).ImageIndex;
                ((ButtonItem)item).ImageIndex = -1;
                ((ButtonItem)item).ImageIndex = imageIndex;
                ((ButtonItem)item).ImageFixedSize = Utils.imageFixedSize;
            }
        }

        /// <summary>
        /// Takes a point in the tab strip's client coordinates and returns the first visible tab
        /// whose display rectangle contains it. Returns null when the point is outside the strip or
        /// over no visible tab. Hidden tabs are skipped even if their rectangle would contain the
        /// point.
        /// </summary>
        private TabItem TabItemFromPoint(Point pClient)
        {
            // Make sure the click point is within the tabstrip's client area
            if (!tabStrip.ClientRectangle.Contains(pClient))
                return null;

            // Find the tab that corresponds to the click location
            foreach (TabItem tab in tabStrip.Tabs)
            {
                if (!tab.Visible)
                    continue;
                if (tab.DisplayRectangle.Contains(pClient))
                    return tab;
            }

            return null;
        }

        public void UpdateButtonVisibility()
        {
            // Layout is suspended while every item is visited, so the bar manager does not lay out
            // again for each item's change; afterwards each bar recalculates its layout once.
            dotNetBarManager.SuspendLayout = true;
            VisitAllItems(new FormMDI.ItemVisitor(UpdateButtonVisibility));
            dotNetBarManager.SuspendLayout = false;

            if (dotNetBarManager.Bars != null)
                foreach (Bar window in dotNetBarManager.Bars)
                    window.RecalcLayout();

            // Changing symbol needs a selected child that has a symbol, and syncing all charts is
            // offered only while symbols are linked; these two are set after the visit, so the
            // visit's own result for these items is replaced.
            SetItemEnabled("FormChangeSymbol", _appRoot.SelectedForm != null && _appRoot.SelectedForm.HasSymbol);
            SetItemEnabled("MdiSetAllChartToSync", GetItemChecked("MdiSymbolLinked", false));

        }

        /// <summary>
        /// Only ButtonItem and ControlContainerItem entries are considered. The lookup name drops
        /// everything from "Context" onward, so a context-menu copy such as "ChartZoomContext" is
        /// treated as "ChartZoom". Items whose Name contains "buttonItem" use their GlobalName
        /// instead. Items whose lookup name lacks one of the Form, Scan, Chart, Widget or Browser
        /// prefixes are left as they are.
        /// </summary>
        public void UpdateButtonVisibility(BaseItem item)
        {
            if (!(item is ButtonItem) && !(item is ControlContainerItem))
                return;

            string name = item.Name;
            if (name.IndexOf("Context") > -1)
                name = name.Substring(0, name.IndexOf("Context"));

            if (item.Name.IndexOf("buttonItem") > -1)
                name = item.GlobalName;

            bool needsSelection = false;
            if (name.StartsWith("Form"))
                needsSelection = true;
            else if (name.StartsWith("Scan"))
                needsSelection = true;
            else if (name.StartsWith("Chart"))
                needsSelection = true;
            else if (name.StartsWith("Widget"))
                needsSelection = true;
            else if (name.StartsWith("Browser"))
                needsSelection = true;

            if (needsSelection)
            {
                IFormChild formChild = _appRoot.SelectedForm;
                // The child form is asked with the raw item.Name rather than the trimmed lookup
                // name. When no child form is selected, every selection-dependent item resolves to
                // false.
                bool selected = formChild != null && formChild.CanSeeItem(item.Name, item);
                // Workspace items ignore the child form's answer: only names starting with
                // "ChartFavWorkspace" or "ChartWorkspace" become true. Any other lookup name
                // containing "Workspace", e.g. "FormWorkspaceList", becomes false even when a form
                // is selected.
                if (name.IndexOf("Workspace") > -1)
                {
                    selected = name.StartsWith("ChartFavWorkspace") || name.StartsWith("ChartWorkspace");
                }

                // Sub-menu entries (parent is a ButtonItem) and FormMenu items are hidden when
                // they do not apply. Top-level buttons stay visible and are only disabled.
                if (item.Parent is ButtonItem || name.StartsWith("FormMenu"))
                    item.Visible = selected; // This is a sub menu item
                else
                    item.Enabled = selected;
            }
        }

        public void UpdateButtonStates()
        {
            IFormChild formChild = _appRoot.SelectedForm;

            // The action menu is refreshed even when no child form is selected.
            UpdateActionMenu();

            if (formChild != null)
            {
                // Assigning SymbolBarSecurity also sets the pending security and runs the
                // watchlist thread handling. While symbols are linked it also pushes the symbol to
                // the other synced children, so this call can touch every open child.
                if (formChild.HasSymbol && formChild.CanSave)
                    SymbolBarSecurity = formChild.Security;

                formChild.UpdateButtonStates();
            }
        }
        #endregion Support routines

        #region WatchListReportWindow
        public bool ShowWatchListReportWindowBar
        {
            get { return _showWatchListReportWindowBar; }
        }

        /// <summary>
        /// Unlike the Info window's counterpart, this depends only on the toggle flag, with no
        /// suppression setting from the window itself.
        /// </summary>
        private bool _combinedWatchListReportWindowVisible
        {
            get
            {
                return ShowWatchListReportWindowBar;
            }
        }

        public void UpdateWatchListReportWindowData(ChartControl chart, Point cursorPoint, DateTime newDateTime, double newValue, TimeAxis timeAxis, ValueAxis valueAxis)
        {
            // Does nothing until the bar and window have been created by the visibility setter,
            // and nothing while the window is set to update only on click.
            if (_WatchListReportWindowBar == null || _WatchListReportWindow == null)
                return;

            if (_WatchListReportWindow.ClickToUpdate)
                return;
            
            // make sure the window is visible if it should be and that it's on top
            if (_WatchListReportWindowBar.Visible != _combinedWatchListReportWindowVisible)
                _WatchListReportWindowBar.Visible = _combinedWatchListReportWindowVisible;
            if (_WatchListReportWindowBar.Visible)
            {
                // The as-cast gives null when the bar's parent is not a Form, and in that case
                // nothing is raised to topmost.
                Form frm = _WatchListReportWindowBar.Parent as Form;
                if (frm != null && !frm.TopMost)
                    frm.TopMost = true;
            }
        }

        public WatchListReportWindow WatchListReportWindow
        {
            get { return _WatchListReportWindow; }
        }

        /// <summary>
        /// The getter reads the menu check mark, not the bar's actual visibility. The setter hides
        /// the bar on false, and on true reuses the existing bar and window or builds them once.
        /// Either way the MDI children are laid out again unless the layout is Cascade.
        /// </summary>
        public bool WatchListReportWindowVisible
        {
            get
            {
                return GetItemChecked("ChartWatchListReportWindow", false);
            }
            set
            {
                SetItemChecked("ChartWatchListReportWindow", value);
                if (value == false)
                {
                    if (_WatchListReportWindowBar != null)
                        _WatchListReportWindowBar.Visible = false;
                    if (MdiLayout != LayoutMethod.Cascade)
                        LayoutWindows();
                }
                else if (_WatchListReportWindow != null && _WatchListReportWindowBar != null)
                    _WatchListReportWindowBar.Visible = true;
                else
                {
                    // Layout stays suspended while the bar is built. It is created hidden, can be
                    // hidden but not docked top or bottom, and is registered with the bar manager
                    // before it gets its single dock container item.
                    dotNetBarManager.SuspendLayout = true;
                    _WatchListReportWindowBar = new DevComponents.DotNetBar.Bar("WatchList Report");
                    AttachBarEvents(_WatchListReportWindowBar);
                    _WatchListReportWindowBar.Name = "DockBarWatchListReportWindow";
                    _WatchListReportWindowBar.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
                    _WatchListReportWindowBar.Stretch = true;
                    _WatchListReportWindowBar.AutoHideAnimationTime = 0;
                    _WatchListReportWindowBar.GrabHandleStyle = eGrabHandleStyle.ResizeHandle;
                    _WatchListReportWindowBar.CanHide = true;
                    _WatchListReportWindowBar.CanDockTop = false;
                    _WatchListReportWindowBar.CanDockBottom = false;
                    _WatchListReportWindowBar.Visible = false;
                    dotNetBarManager.Bars.Add(_WatchListReportWindowBar);

                    DockContainerItem item = new DockContainerItem("DockItemWatchListReportWindow", "WatchList Report");
                    _WatchListReportWindowBar.Items.Add(item);

                    _WatchListReportWindow = new WatchListReportWindow(_appRoot);
                    item.Control = _WatchListReportWindow;
                    // The bar is sized while docked on the right and then set to DockSide None so
                    // it floats at 330 by 240. It is placed 100 pixels right of and below the main
                    // form's location before being shown.
                    _WatchListReportWindowBar.DockSide = eDockSide.Right;
                    _WatchListReportWindowBar.SetSize(new Size(200, 240));
                    _WatchListReportWindowBar.RecalcLayout();
                    _WatchListReportWindowBar.DockSide = eDockSide.None;
                    _WatchListReportWindowBar.Width = 330;
                    _WatchListReportWindowBar.Height = 240;
                    _WatchListReportWindowBar.RecalcSize();

                    Point pos = this.Location;
                    pos.Offset(100, 100);
                    _WatchListReportWindowBar.Location = pos;
                    _WatchListReportWindowBar.Visible = true;

                    dotNetBarManager.SuspendLayout = false;
                    // Only after layout resumes is the bar's host form made topmost, matching what
                    // UpdateWatchListReportWindowData does on later updates.
                    Form frm = _WatchListReportWindowBar.Parent as Form;
                    if (frm != null && !frm.TopMost)
                        frm.TopMost = true;
                }
                if (MdiLayout != LayoutMethod.Cascade)
                    LayoutWindows();
            }
        }

        public void ToggleWatchListReportWindow()
        {
            // ToggleButton's boolean result becomes the show flag, and the combined value, which
            // here is just that flag, drives the visibility setter.
            _showWatchListReportWindowBar = ToggleButton("ChartWatchListReportWindow");
            WatchListReportWindowVisible = _combinedWatchListReportWindowVisible;

            if (_showWatchListReportWindowBar)
            {
                // Only showing the window triggers the watchlist thread handling for the current
                // symbol; hiding it does not.
                ManageThreadWatchlistForSymbol(false);
            }
        }
        #endregion WatchListReportWindow

        #region Info Window
        public bool ShowInfoWindowBar
        {
            get { return _showInfoWindowBar; }
        }

        /// <summary>
        /// Before the bar and window exist the toggle flag alone decides. Afterwards the window's
        /// SuppressInfoWindowUpdates setting can keep it hidden even while the flag is on.
        /// </summary>
        private bool _combinedInfoWindowVisible
        {
            get
            {
                if (_infoWindowBar == null || _infoWindow == null)
                    return ShowInfoWindowBar;

                return !_infoWindow.SuppressInfoWindowUpdates && ShowInfoWindowBar;
            }
        }

        public void UpdateInfoWindowData(FormChart sender, ChartControl chartControl, Point cursorPoint, DateTime newDateTime, double newValue, TimeAxis timeAxis, ValueAxis valueAxis)
        {
            // Crosshair mirroring runs before the Info window checks, so it still happens when the
            // window is not created or is set to click-to-update. Each other chart child showing
            // the sender's symbol draws the crosshair at the same value and time, for example a
            // second chart on the same symbol gets a crosshair at the price and bar time under the
            // mouse.
            if (GetItemChecked("MdiSymbolLinked", false))
            {
                if (chartControl != null && chartControl.Crosshair)
                {
                    foreach (Form form in MdiChildrenEx)
                    {
                        if (!(form is FormChart) || form == sender || ((FormChart)form).Security.Symbol != sender.Security.Symbol)
                            continue;
                        FormChart chartForm = (FormChart)form;
                        chartForm.drawCrossHairByValues(newValue, newDateTime);
                    }
                }
            }

            if (_infoWindowBar == null || _infoWindow == null)
                return;

            if (_infoWindow.ClickToUpdate)
                return;

            // make sure the window is visible if it should be and that it's on top
            if (_infoWindowBar.Visible != _combinedInfoWindowVisible)
                _infoWindowBar.Visible = _combinedInfoWindowVisible;
            if (_infoWindowBar.Visible)
            {
                Form frm = _infoWindowBar.Parent as Form;
                if (frm != null && !frm.TopMost)
                    frm.TopMost = true;

                // Data is pushed only while the bar is visible, so a hidden or suppressed window
                // keeps its last values.
                _infoWindow.UpdateData(chartControl, cursorPoint, newDateTime, newValue, timeAxis, valueAxis);
            }
        }

        public InfoWindow InfoWindow
        {
            get { return _infoWindow; }
        }

        /// <summary>
        /// Same pattern as WatchListReportWindowVisible: the check mark is the stored state, and
        /// the window is built lazily on the first show. This one floats at 200 by 240, and its
        /// host form is not raised to topmost here.
        /// </summary>
        public bool InfoWindowVisible
        {
            get
            {
                return GetItemChecked("ChartInfoWindow", false);
            }
            set
            {
                SetItemChecked("ChartInfoWindow", value);
                if (value == false)
                {
                    if (_infoWindowBar != null)
                        _infoWindowBar.Visible = false;
                    if (MdiLayout != LayoutMethod.Cascade)
                        LayoutWindows();
                }
                else if (_infoWindow != null && _infoWindowBar != null)
                    _infoWindowBar.Visible = true;
                else
                {
                    dotNetBarManager.SuspendLayout = true;
                    _infoWindowBar = new DevComponents.DotNetBar.Bar("Info Window");
                    AttachBarEvents(_infoWindowBar);
                    _infoWindowBar.Name = "DockBarInfoWindow";
                    _infoWindowBar.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
                    _infoWindowBar.Stretch = true;
                    _infoWindowBar.AutoHideAnimationTime = 0;
                    _infoWindowBar.GrabHandleStyle = eGrabHandleStyle.ResizeHandle;
                    _infoWindowBar.CanHide = true;
                    _infoWindowBar.CanDockTop = false;
                    _infoWindowBar.CanDockBottom = false;
                    _infoWindowBar.Visible = false;
                    dotNetBarManager.Bars.Add(_infoWindowBar);

                    DockContainerItem item = new DockContainerItem("DockItemInfoWindow", "Info Window");
                    _infoWindowBar.Items.Add(item);

                    _infoWindow = new InfoWindow(_appRoot);
                    item.Control = _infoWindow;
                    _infoWindowBar.DockSide = eDockSide.Right;
                    _infoWindowBar.SetSize(new Size(200, 240));
                    _infoWindowBar.RecalcLayout();
                    _infoWindowBar.DockSide = eDockSide.None;
                    _infoWindowBar.Width = 200;
                    _infoWindowBar.Height = 240;
                    _infoWindowBar.RecalcSize();

                    Point pos = this.Location;
                    pos.Offset(100, 100);
                    _infoWindowBar.Location = pos;
                    _infoWindowBar.Visible = true;

                    dotNetBarManager.SuspendLayout = false;
                }
                if (MdiLayout != LayoutMethod.Cascade)
                    LayoutWindows();
            }
        }

        public void ToggleInfoWindow()
        {
            _showInfoWindowBar = ToggleButton("ChartInfoWindow");
            // The combined value also applies the window's suppression setting, so toggling on can
            // still leave the bar hidden when the window suppresses updates.
            InfoWindowVisible = _combinedInfoWindowVisible;
        }
        #endregion Info Window

        #region Symbol Manager
        public SymbolManager SymbolManager
        {
            get { return _symbolManager; }
        }

        public SearchManager SearchManager
        {
            get { return _searchManager; }
        }

        public LayerManager LayerManager
        {
            get { return _layerManager; }
        }

        public AlertManager AlertManager 
        {
            get { return _alertManager; }
        }
        #endregion Symbol Manager

        #region Scan Manager
        public void ShowScanManager()
        {
            // Brings the scans tab to the front of its dock bar, shows that bar and checks the
            // Scan Manager pushpin.
            SetPanelVisible("panelScans", "MdiScanManager", true);
        }
        #endregion Scan Manager

        #region Symbol Manager
        public void ShowSymbolManager()
        {
            SetPanelVisible("panelSymbols", "MdiSymbolManager", true);
        }
        #endregion Symbol Manager

        #region Panel Visible
        /// <summary>
        /// Flips the "DockBarManagers" bar between shown and hidden. Its name is refreshed even
        /// when that bar is missing, and the children are laid out again unless the layout is
        /// Cascade.
        /// </summary>
        private void TogglePanelBarVisible()
        {
            Bar manager = dotNetBarManager.Bars["DockBarManagers"];
            UpdateManagerBarName();
            if (manager != null)
                manager.Visible = !manager.Visible;

            if (_mdiLayout != LayoutMethod.Cascade)
                LayoutWindows();
        }

        private void TogglePanelVisible(string panelName, string buttonName)
        {
            // A panel counts as visible only when its tab is the selected one. A panel whose bar
            // is shown with another tab in front is therefore brought to the front, not hidden.
            bool showPanel = !IsPanelVisible(panelName);
            SetPanelVisible(panelName, buttonName, showPanel);
        }

        /// <summary>
        /// True only when the panel item exists and is visible, its bar exists and is visible, and
        /// the item's position among its parent's sub-items equals the bar's selected dock tab. For
        /// example, panelScans at position 1 on a bar showing tab 0 yields false.
        /// </summary>
        private bool IsPanelVisible(string panelName)
        {
            BaseItem item = GetItem(panelName);
            if (item == null)
                return false;

            if (!item.Visible)
                return false;

            Bar bar = dotNetBarManager.GetItemBar(item);
            if (bar == null)
                return false;

            if (!bar.Visible)
                return false;

            int dockTabIndex = item.Parent.SubItems.IndexOf(item);
            return bar.SelectedDockTab == dockTabIndex;
        }

        private void SetPanelVisible(string panelName, string buttonName, bool visible)
        {
            BaseItem item = GetItem(panelName);
            if (item == null)
                return;

            Bar bar = dotNetBarManager.GetItemBar(item);
            if (bar == null)
                return;

            int dockTabIndex = item.Parent.SubItems.IndexOf(item);
            // The tab is selected before the bar's visibility changes and again after
            // RecalcLayout, so the panel's tab is still the selected one once layout has been
            // recomputed. Hiding sets the whole bar invisible, which hides every panel that shares
            // the bar.
            bar.SelectedDockTab = dockTabIndex;

            bar.Visible = visible;
            bar.RecalcLayout();

            bar.SelectedDockTab = dockTabIndex;

            // Showing or hiding resets the bar caption and tab text for the known panels. Any
            // other panel name keeps its current text.
            switch (item.Name)
            {
                case "panelSymbols":
                    bar.Text = "Security Manager";
                    item.Text = "Securities";
                    break;

                case "panelScans":
                    bar.Text = "BullScan Manager";
                    item.Text = "Scans";
                    break;

                case "panelSearch":
                    bar.Text = "Quick Search";
                    item.Text = "Search";
                    break;

                case "panelWorkspaces":
                    bar.Text = "Workspace Manager";
                    item.Text = "Workspaces";
                    break;

                case "panelLayer":
                    bar.Text = "Layer Manager";
                    item.Text = "Layer";
                    break;

                case "panelAlerts":
                    bar.Text = "Alert Summary";
                    item.Text = "Alert";
                    break;
            }

            // update the pushpin buttons
            SetItemChecked("MdiSymbolManager", false);
            SetItemChecked("MdiScanManager", false);
            SetItemChecked("MdiQuickSearchManager", false);
            SetItemChecked("MdiWorkspaceManager", false);
            SetItemChecked("MdiLayerManager", false);
            SetItemChecked("MdiAlertManager", false);

            // Every pushpin is cleared first, so at most the given button ends up checked. A null
            // button name, as ActivePanelName passes for workspaces, layer and alerts, leaves all
            // pushpins unchecked.
            if (buttonName != null)
                SetItemChecked(buttonName, visible);

            if (_mdiLayout != LayoutMethod.Cascade)
                LayoutWindows();
        }

        /// <summary>
        /// Use this to show/hide Symbol Manager manager or Scan Manager.
        /// </summary>
        private void SetPanelVisible_Old(string panelName, bool visible)
        {
            // Unlike SetPanelVisible, this hides the panel item itself. The bar stays shown as
            // long as any of its items is visible, the tab is selected only when showing, and any
            // exception while selecting it is discarded.
            BaseItem item = GetItem(panelName);

            if (item == null)
                return;

            item.Visible = visible;
            item.RecalcSize();//for child bar to be resized!

            Bar bar = dotNetBarManager.GetItemBar(item);
            if (bar != null)
            {
                bool show = false;
                foreach (BaseItem barItem in bar.Items)
                    if (barItem.Visible)
                    {
                        show = true;
                        break;
                    }

                if (bar.Visible != show)
                    bar.Visible = show;
                bar.RecalcLayout();

                if (visible)
                    try
                    {
                        int index = item.Parent.SubItems.IndexOf(item);
                        bar.SelectedDockTab = index;
                    }
                    catch
                    {
                    }
            }
        }

        private void UpdateSelectedPanel()
        {
            // Re-derives every pushpin from the real tab state. Because only a bar's selected tab
            // counts as visible, each bar contributes at most one checked pushpin.
            SetItemChecked("MdiSymbolManager", IsPanelVisible("panelSymbols"));
            SetItemChecked("MdiScanManager", IsPanelVisible("panelScans"));
            SetItemChecked("MdiQuickSearchManager", IsPanelVisible("panelSearch"));
            SetItemChecked("MdiWorkspaceManager", IsPanelVisible("panelWorkspaces"));
            SetItemChecked("MdiLayerManager", IsPanelVisible("panelLayer"));
            SetItemChecked("MdiAlertManager", IsPanelVisible("panelAlerts"));
        }

        #endregion Panel Visible

        #region ActivePanel
        /// <summary>
        /// The dockpanel that is visible
        /// </summary>
        public string ActivePanelName
        {
            get
            {
                // Panels are tested in a fixed order and the first visible one wins, which matters
                // when panels sit on different bars. An empty string means none is visible.
                if (IsPanelVisible("panelSymbols"))
                    return "panelSymbols";
                if (IsPanelVisible("panelScans"))
                    return "panelScans";
                if (IsPanelVisible("panelSearch"))
                    return "panelSearch";
                if (IsPanelVisible("panelWorkspaces"))
                    return "panelWorkspaces";
                if (IsPanelVisible("panelLayer"))
                    return "panelLayer";
                if (IsPanelVisible("panelAlerts"))
                    return "panelAlerts";
                return "";
            }
            set
            {
                // An empty name hides each panel in turn, and each call lays the children out
                // again. A name not listed here changes nothing.
                if (value == "")
                {
                    SetPanelVisible("panelScans", "MdiScanManager", false);
                    SetPanelVisible("panelSymbols", "MdiSymbolManager", false);
                    SetPanelVisible("panelSearch", "MdiQuickSearchManager", false);
                    SetPanelVisible("panelWorkspaces", "MdiWorkspaceManager", false);
                    SetPanelVisible("panelLayer", "MdiLayerManager", false);
                    SetPanelVisible("panelAlerts", "MdiAlertManager", false);
                }
                else if (value == "panelScans")
                    SetPanelVisible("panelScans", "MdiScanManager", true);
                else if (value == "panelSymbols")
                    SetPanelVisible("panelSymbols", "MdiSymbolManager", true);
                else if (value == "panelSearch")
                {
                    SetPanelVisible("panelSearch", "MdiQuickSearchManager", true);
                    // The search panel also moves keyboard focus into the search manager once it
                    // is shown.
                    _searchManager.SetFocus();
                }
                else if (value == "panelWorkspaces")
                    SetPanelVisible("panelWorkspaces", null, true);
                else if (value == "panelLayer")
                    SetPanelVisible("panelLayer", null, true);
                else if (value == "panelAlerts")
                    SetPanelVisible("panelAlerts", null, true);
            }
        }
        #endregion ActivePanel

        #region Update Text/Color
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                StatusTextChanged();
            }
        }

        public Color StatusTextColor
        {
            get { return _statusColor; }
            set
            {
                _statusColor = value;
                StatusTextChanged();
            }
        }

        /// <summary>
        /// A selected child's own status text takes priority and is always shown in black.
        /// Otherwise the main form's text is shown in its stored colour. If neither exists, the
        /// label is cleared and set to black. Nothing happens when the status label item is not
        /// found.
        /// </summary>
        public void StatusTextChanged()
        {
            string text = "";
            Color color = Color.Black;

            if (_appRoot.SelectedForm != null && _appRoot.SelectedForm.StatusText != null)
            {
                text = _appRoot.SelectedForm.StatusText;
                color = Color.Black;
            }
            else if (_statusText != null)
            {
                text = _statusText;
                color = _statusColor;
            }

            LabelItem item = GetItem("MdiStatusMessage") as LabelItem;
            if (item != null)
            {
                item.Text = text;
                item.ForeColor = color;
            }
        }
        #endregion Update Text/Color

        #region Global Progress Bar

        public void UpdateProgress(ProgressEventArgs e)
        {
            // Progress is shown only while the active child is a scan results window that is
            // scanning; reports arriving at other times are ignored.
            if (ActiveMdiChildEx is FormScanResults && ((FormScanResults)ActiveMdiChildEx).IsScanning)
            {
                ProgressBarItem item = GetItem("GlobalProgressBar") as ProgressBarItem;
                if (item.Visible != e.ProgressBarVisible)
                    item.Visible = e.ProgressBarVisible;

                // Reaching the maximum hides the bar even when the report asks for it to be
                // visible.
                if (e.CurrentValue == e.Maximum)
                    item.Visible = false;
                
                if (item.Maximum != e.Maximum)
                    item.Maximum = e.Maximum;
                if (item.Minimum != e.Minimum)
                    item.Minimum = e.Minimum;
                if (item.Value != e.CurrentValue)
                {
                    // A zero maximum is drawn as full with "100%", and the percentage division
                    // below is skipped.
                    if (e.Maximum == 0)
                    {
                        item.Value = item.Maximum;
                            item.Text = "100%";
                    }
                    else
                    {
                        item.Value = e.CurrentValue;
                        // The percentage uses integer division. For example 47 of 200 gives 4700 /
                        // 200 = 23 and the text "23%   ", while 190 of 200 gives 95, which is
                        // above 94, so the text is blanked.
                        if (((e.CurrentValue * 100) / e.Maximum) > 94)
                        {
                            item.Text = "";
                        }
                        else
                        {
                            item.Text = ((e.CurrentValue * 100) / e.Maximum).ToString() + "%   ";
                        }
                    }
                    // The centred text and grey solid border are applied only when the value
                    // changes.
                    item.BackStyle.TextAlignment = eStyleTextAlignment.Center;
                    item.BackStyle.Border = DevComponents.DotNetBar.eStyleBorderType.Solid;
                    item.BackStyle.BorderColor = Color.Gray;
                }

                ((Bar)item.ContainerControl).RecalcSize();
                ((Bar)item.ContainerControl).Update();
            }
        }
        
        /// <summary>
        /// Acts only when the visibility differs from the current one, and only then resizes and
        /// repaints the containing bar.
        /// </summary>
        private void SetProgressBarVisible(bool visible)
        {
            ProgressBarItem item = GetItem("GlobalProgressBar") as ProgressBarItem;
            if (item != null && item.Visible != visible)
            {
                item.Visible = visible;
                ((Bar)item.ContainerControl).RecalcSize();
                ((Bar)item.ContainerControl).Update();
            }
        }
        #endregion Global Progress Bar

        #region ScanManager
        public ScanManager ScanManager
        {
            get { return _scanManager; }
        }
        #endregion ScanManager

        #region FindScan
        /// <summary>
        /// Returns the first scan results child whose Scan compares equal with == to the argument,
        /// or null when none does.
        /// </summary>
        public FormScanResults FindScan(Scan scan)
        {
            foreach (Form form in MdiChildrenEx)
                if (form is FormScanResults)
                    if (((FormScanResults)form).Scan == scan)
                        return ((FormScanResults)form);

            return null;
        }

        /// <summary>
        /// One entry per open scan results window, so the same scan appears twice if two windows
        /// show it.
        /// </summary>
        public ArrayList FindOpenScans()
        {
            ArrayList scans = new ArrayList();

            foreach (Form form in MdiChildrenEx)
                if (form is FormScanResults)
                    scans.Add(((FormScanResults)form).Scan);

            return scans;
        }
        #endregion FindScan

        #region ActiveScanForm
       /// <summary>
       /// The application's selected scan form wins. Otherwise the first scan linked to the active
       /// chart is used, and null comes back when neither exists.
       /// </summary>
       public FormScanResults ActiveScanForm
        {
            get 
            {
                if (_appRoot.SelectedScanForm != null)
                    return _appRoot.SelectedScanForm;

                if (ActiveMdiChildEx is FormChart)
                {
                    IList scans = FindChartLinkedScan((FormChart)ActiveMdiChildEx);
                    if (scans.Count > 0)
                        return (FormScanResults)scans[0];
                }

                return null;
            }
        }
        #endregion ActiveScanForm

        #region Symbol
        public void SetSymbol(Security symbol)
        {
            // When symbols are linked the active child is not set here. The SymbolBarSecurity
            // assignment below reaches it through UpdateAllSymbols instead. The active child must
            // implement IFormChild for these casts.
            if (ActiveMdiChildEx != null && !SymbolLinked && ((IFormChild)ActiveMdiChildEx).HasSymbol)
                ((IFormChild)ActiveMdiChildEx).Security = symbol;

            SymbolBarSecurity = symbol;
            ManageThreadWatchlistForSymbol(false);
            // symbol must be non-null, since its Symbol is read for the sector change on the
            // selected chart.
            Percent_ChangeSector(symbol, symbol.Symbol, _appRoot.SelectedChart);            
        }

        public void SetSymbolBarSecurity(string symbol)
        {
            SymbolBarSecurity = new GenericSecurity(symbol);
        }

        public Security SymbolBarSecurity
        {
            get { return _controlManager.Security; }
            set 
            {
                // The previous security is captured before it is replaced, so UpdateAllSymbols can
                // find the charts that were still showing it.
                Security oldSecurity = SymbolBarSecurity;

                _pendingSecurity = value;
                _controlManager.Security = value;
                ManageThreadWatchlistForSymbol(false);

                if (SymbolLinked)
                    UpdateAllSymbols(oldSecurity);
            }
        }
        #endregion Symbol

        #region Symbol Lnked

        public bool SymbolLinked
        {
            // The check mark is the stored state. Turning it on immediately pushes the current
            // symbol-bar security to every synced child.
            get { return GetItemChecked("MdiSymbolLinked", false); }
            set
            {
                SetItemChecked("MdiSymbolLinked", value);
                if (value)
                    UpdateAllSymbols();
            }
        }
        #endregion Symbol Lnked

        #region Pending symbol
        public Security PendingSecurity
        {
            get { return _pendingSecurity; }
            set { _pendingSecurity = value; }
        }
        #endregion Pending symbol

        #region Update Symbols for all charts
        public void UpdateAllSymbols()
        {
            // With a null old security, UpdateAllSymbols takes the old symbol from the selected
            // chart form.
            UpdateAllSymbols((Security)null);
        }

        public void CheckChartSyncModeBtnAllCharts()
        {
            foreach (Form form in MdiChildrenEx)
            {
                if (form is FormChart chartForm)
                {
                    // Each chart form decides for itself whether its sync button is enabled.
                    chartForm.DetermineChartSyncBtnEnableState();
                }
            }
        }

        public void SetAllChartsToSyncMode()
        {
            foreach (Form form in MdiChildrenEx)
            {
                if (form is FormChart chartForm)
                {
                    chartForm.Chart.ChartSync = true;
                }
            }
        }

        public void UpdateAllSymbols(Security oldSecurity)
        {
            // Nothing propagates when the selected chart is not in sync mode, when the active
            // child opts out of syncing, or when the symbol bar has no security.
            if (_appRoot.SelectedChart != null && !_appRoot.SelectedChart.ChartSync)
                return;
            
            if (ActiveMdiChild is IFormChild && !(((IFormChild)ActiveMdiChild)).AllChartSync)
                return;

            Security newSecurity = SymbolBarSecurity;
            if (newSecurity == null)
                return;

            // this is the old symbol of currently selected chart
            Security selOldSecurity = oldSecurity;
            if (selOldSecurity == null && _appRoot.SelectedChartForm != null)
                selOldSecurity = _appRoot.SelectedChartForm.Security;

            ArrayList packedPeriods = new ArrayList();
            foreach (Form form in MdiChildrenEx)
            {
                if (!(form is IFormChild))
                    continue;

                IFormChild formChild = (IFormChild)form;
                if (!formChild.AllChartSync)
                    continue;

                // Children that already show the new security, or that opt out of syncing, are
                // left alone.
                if (newSecurity.Equals(formChild.Security))
                    continue;
				
				if (form is FormChart chartForm)
				{
					Percent_ChangeSector(newSecurity, newSecurity.Symbol, chartForm.Chart);
				}

                // Non-chart children take the security directly. The selected chart is always
                // updated, and its period is recorded first so other charts of that period are
                // handled as already covered.
                if (!(form is FormChart))
                    formChild.Security = newSecurity;

                // the selected chart form will ALWAYS be updated... update the periods cache so that 
                // we don't look for that period when we try to update the others
                else if (form == _appRoot.SelectedChartForm)
                {
                    formChild.Security = newSecurity;
                    packedPeriods.Add(_appRoot.SelectedChartForm.Chart.Period.ToString());
                }

                // it's a chart and the periods aren't the same...
                else if (selOldSecurity != null && selOldSecurity.Equals(formChild.Security))
                {
                    string key = ((FormChart)form).Chart.Period.ToString();

                    if (Preferences.IntelliCharts && Preferences.DifferentToolsPerPeriod && !packedPeriods.Contains(key))
                    {
                        // ONLY change the security if forms not packed yet.
                        formChild.Security = newSecurity;
                    }
                    else
                    {
                        ((FormChart)form).SetSecurity(newSecurity, false);
                    }

                    // add to the control packed periods
                    packedPeriods.Add(key);
                }
                else
                    formChild.Security = newSecurity;
            }
        }
        #endregion Update Symbols for all charts

        #region Time Axis Default Right Padding
        // update charts to use the right padding 
        public void UpdateTimeAxisDefaultRightPadding(int rightPadding)
        {
            foreach (Form form in MdiChildrenEx)
            {
                if (!(form is FormChart))
                    continue;

                FormChart chartForm = (FormChart)form;
                // Only charts that follow the default right padding take the new value; charts
                // with their own padding keep it.
                if (chartForm.Chart.TimeAxis.UseDefaultRightPadding)
                    chartForm.Chart.TimeAxis.RightPadding = rightPadding;
            }
        }
        #endregion Time Axis Default Right Padding

        #region Repeat Mode
        public bool RepeatMode
        {
            get
			{
				return GetItemChecked("ChartRepeatWidget", false);
			}
            set
            {
				SetItemChecked("ChartRepeatWidget", value);

				// Turning repeat mode off resets the widget buttons; turning it on does not.
				if (!value)
                    ResetWidgetButtons(true);
            }
        }

        public void StartInstantRepeat()
        {
            // Start immediately repeating the last widget button
            if (_prevWidgetButton != null)
            {
                // The flag is set before the click is raised, so the click handling already sees
                // instant repeat as on. Nothing happens when no widget button has been pressed
                // before.
                InstantRepeat = true;
                _prevWidgetButton.RaiseClick();
            }
        }

        public void EndInstantRepeat()
        {
            // Revert back to not repeating widget buttons
            if (InstantRepeat)
            {
                // Resetting the widget buttons happens only when instant repeat was on, so
                // repeated calls are harmless.
                InstantRepeat = false;
                ResetWidgetButtons(true);
            }
        }

        public bool InstantRepeat
        {
            get { return _instantRepeat; }
            set { _instantRepeat = value; }
        }
        #endregion Repeat Mode

        #region MouseMode
        public MouseMode MouseMode
        {
            get { return _mouseMode; }
        }
        #endregion MouseMode
    }

    #endregion FormMDI
}
