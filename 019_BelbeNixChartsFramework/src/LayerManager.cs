/*
 * Shows the current chart form's contents as a checkbox tree: a chart root, one node per pane, and
 * widget, plot and level nodes below them. Under the price pane there is also a "Chart Overlays"
 * node with no Tag, which holds the price plots other than the primary one. Populate rebuilds the
 * whole tree from the chart, and Reconcile updates the existing tree in place by matching node
 * Tags to chart objects; ChartObjectPropChanged picks between the two for each chart change.
 * Ticking a node sets Visible on its object and redraws the chart, and tree and chart selections
 * are copied both ways under the _supressAfterSelectionEvent guard. Toolbar, key and context-menu
 * commands all pass through ItemClick, which either runs them here or forwards them to the chart
 * form or its chart control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.Collections;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The tree layout state (selected node path plus shown leaf nodes) is stored on each FormChart
	/// through SerialiseInfo, so switching charts keeps each chart's expansion and selection.
	/// </summary>
	public class LayerManager : System.Windows.Forms.UserControl, IDockingControl
	{
        /// <summary>
        /// Supplies FormMDI, which owns the named menu items that SetItem* changes, and
        /// SelectedChartForm, which receives forwarded chart commands.
        /// </summary>
        private AppRoot _appRoot;
        /// <summary>
        /// The chart form whose Chart is shown. Most handlers read its Chart and ChartControl
        /// without a null check, so they expect a form to be set.
        /// </summary>
        private FormChart _currentFormChart;
        private System.ComponentModel.IContainer components;
        private MultiSelectTreeView treeView;
        private ImageList treeImages;
        /// <summary>
        /// When true, ChartObjectPropChanged skips Reconcile for change kinds other than Removed,
        /// IndexChanged and SelectionChanged.
        /// </summary>
        public  bool stopReconcile = false;
        /// <summary>
        /// Re-entry guard. It is set while AfterSelect, SetTreeSelectionByChart,
        /// SetChartSelectedItem and Reconcile run, so selection changes made in code do not bounce
        /// between the tree and the chart.
        /// </summary>
        private bool _supressAfterSelectionEvent = false;
        /// <summary>
        /// Makes Populate hide the chart root's checkbox on the first build only; later rebuilds do
        /// not call HideCheckBox again.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Tag-less node inserted at index 0 under the price pane node. AddTreeNode puts
        /// non-primary price plots of the price pane under it. Populate, DoReconcile and
        /// DeleteSelection remove it and set this field to null when it has no children.
        /// </summary>
        private TreeNode overlayChartNode = null;
        /// <summary>
        /// Because the overlay node has no Tag, AfterCheck, delete, the delete-button state and the
        /// context menu find it by comparing its text with this value.
        /// </summary>
        private string overlayChartText = "Chart Overlays";

        /// <summary>
        /// Image indexes into treeImages. They match the SetKeyName order in InitializeComponent (0
        /// swing line, 1 chart, 2 pane, 5 indicator, 6 drawing tools); indexes 3 and 4 are the
        /// delete and properties button images.
        /// </summary>
        private const int plotIndex = 0;
        private const int chartIndex = 1;
        private const int paneIndex = 2;
        private const int indicatorIndex = 5;
        private const int drawingToolsIndex = 6;

        private System.Windows.Forms.Timer timerExpand;
        private System.Windows.Forms.Timer timerCollapse;
        internal System.Windows.Forms.ImageList StateImageList;

        private DevComponents.DotNetBar.ButtonItem btnDelete;
        private DevComponents.DotNetBar.ButtonItem btnRemoveAllLines;
        private DevComponents.DotNetBar.ButtonItem btnRemoveAllTexts;
        private DevComponents.DotNetBar.Bar barButtons;
        private DevComponents.DotNetBar.ButtonItem btnShowAll;
        private System.Windows.Forms.Panel treePanel;
        private DevComponents.DotNetBar.ButtonItem btnProperty;
        private DevComponents.DotNetBar.ButtonItem btnShowHideChart;
        private DevComponents.DotNetBar.ButtonItem btnShowHideIndicator;
        private DevComponents.DotNetBar.ButtonItem btnShowHideTools;
        /// <summary>
        /// Per-node callback for DoActionOnAllNodes. The Show_Hide* handlers return a boxed true
        /// only when they changed an object's visibility.
        /// </summary>
        private delegate object HandleTreeNodeDelegate(TreeNode node, object actionData);

		/// <summary>
		/// InitializeComponent must run before CreateTreeView, because it creates components,
		/// treeImages and treePanel, which CreateTreeView uses.
		/// </summary>
		public LayerManager(AppRoot appRoot)
		{
            _appRoot = appRoot;
			InitializeComponent();
            CreateTreeView();

            // The icon list is rescaled to a square of the size returned by Utils.FontSize, and
            // the result replaces the image list that CreateTreeView assigned.
            int iconSize = BelbeNix.Common.Utils.FontSize();

            ImageList resizedImageList = BelbeNix.Common.Utils.resizeImagelist(treeImages, new Size(iconSize, iconSize));
            treeView.ImageList = resizedImageList;
        }

        /// <summary>
        /// Full path of the selected node, built with the tree's PathSeparator.
        /// </summary>
        public string SelectedNodePath
        {
            get
            {
                return TreeUtils.GetSelectedNodePath(treeView);
            }
            set
            {
                // If the path matches no node, the selection stays as it is.
                TreeNode selectNode = TreeUtils.FindNodeByFullPath(treeView, value, treeView.PathSeparator);
                if (selectNode != null)
                {
                    treeView.SelectedNode = selectNode;
                }
            }
        }

        /// <summary>
        /// The getter returns every leaf node in the tree. The setter reopens the tree so that the
        /// given leaves are visible again.
        /// </summary>
        public IList LastDisplayLeafNodes
        {
            get
            {
                return TreeUtils.GetAllLeafNodes(treeView);
            }
            set
            {
                // An empty tree ignores the stored leaves, so a restore before Populate has no
                // effect.
                if (treeView == null || treeView.Nodes.Count == 0)
                    return;

                // With more than one stored leaf, the pane-level nodes under the root are
                // collapsed first, so that only the branches leading to those leaves reopen. A
                // single stored leaf keeps the current expansion.
                if (value.Count > 1)
                {
                    foreach (TreeNode tn in treeView.Nodes[0].Nodes)
                    {
                        tn.Collapse();
                    }
                }

                TreeUtils.ShowLeafNodes(treeView, value);
                treeView.Nodes[0].EnsureVisible();
            }
        }

        /// <summary>
        /// Changing the form saves the outgoing form's layout, rebuilds the tree, then restores the
        /// incoming form's saved layout if it has one.
        /// </summary>
        public FormChart CurrentFormChart
        {
            get { return _currentFormChart; }
            set
            {
                // Assigning the same form again does not rebuild or reset the tree.
                if (_currentFormChart == value)
                    return;

                // The state must be read before Populate clears the tree, because SerialiseInfo
                // reads the live nodes.
                if (_currentFormChart != null)
                {
                    _currentFormChart.LayerManagerStatus = (LayerManagerSerialiseInfo)this.SerialiseInfo;
                }

                _currentFormChart = value;
                Populate();

                // CollapseAll undoes the ExpandAll done by Populate before the stored layout is
                // applied.
                if (_currentFormChart != null && _currentFormChart.LayerManagerStatus != null)
                {
                    treeView.CollapseAll();
                    this.SerialiseInfo = _currentFormChart.LayerManagerStatus;
                }

                if (treeView != null && treeView.Nodes.Count > 0)
                    treeView.Nodes[0].EnsureVisible();
            }
        }

        /// <summary>
        /// Clears the tree and rebuilds it from the current chart: root node, then each pane with
        /// its widgets, then full expansion. With no form or no chart the tree stays empty, and
        /// only the button states are refreshed.
        /// </summary>
        public void Populate()
        {
            treeView.Nodes.Clear();

            if (_currentFormChart != null && _currentFormChart.Chart != null)
            {
                TreeNode node = AddTreeNode(_currentFormChart.Chart);

                // The root checkbox is hidden only on the first build; the root is added as
                // NotCheckable in every build.
                if (firstLoad)
                {
                    treeView.HideCheckBox(node);
                    firstLoad = false;
                }

                // Chart panes get widget children and ribbon panes get a single node; other pane
                // types get no node.
                foreach (Pane p in _currentFormChart.Chart.Panes)
                {
                    if (p is ChartPane)
                        PopulateChartPane(node, (ChartPane)p);
                    else if (p is RibbonPane)
                    {
                        PopulateRibbonPane(node, (RibbonPane)p);
                    }
                }

                treeView.ExpandAll();
                treeView.Nodes[0].EnsureVisible();

                // This step relies on PopulateChartPane having created overlayChartNode for the
                // price pane. An overlay node left without children is removed again, so it
                // appears only when there are overlays.
                if (overlayChartNode.Nodes.Count == 0)
                {
                    getPricePaneNode().Nodes.Remove(overlayChartNode);
                    overlayChartNode = null;
                }
                else
                {
                    overlayChartNode.Expand();
                }
            }
            UpdateButtonStates();
        }

        /// <summary>
        /// Ribbon panes are shown as a single node with no children.
        /// </summary>
        private TreeNode PopulateRibbonPane(TreeNode parentNode, RibbonPane pane)
        {
            return AddTreeNode(parentNode, pane);
        }

        /// <summary>
        /// Adds the pane node and one subtree per widget. For the price pane the overlay node is
        /// inserted first, so that AddTreeNode can route overlay price plots into it while the
        /// widgets are added.
        /// </summary>
        private TreeNode PopulateChartPane(TreeNode parentNode, ChartPane pane)
        {
            TreeNode node = AddTreeNode(parentNode, pane);

            // The overlay node starts checked; AddTreeNode unchecks it as soon as any overlay plot
            // it receives is hidden.
            if (pane == _currentFormChart.Chart.PricePane)
            {
                overlayChartNode = node.Nodes.Insert(0, overlayChartText);
                overlayChartNode.Checked = true;
            }

            foreach (Widget w in pane.Widgets)
            {
                PopulateWidget(node, w);
            }

            return node;
        }


        /// <summary>
        /// IndicatorPlot is tested before Plot, so an object that is both goes down the indicator
        /// path. Anything that is not a Plot is treated as a drawing.
        /// </summary>
        private TreeNode PopulateWidget(TreeNode parentNode, Widget w)
        {
            if ((w is IndicatorPlot))
            {
                return PopulateIndicatorPlot(parentNode, (IndicatorPlot)w);
            }
            else if ((w is Plot))
            {
                return PopulatePlot(parentNode, (Plot)w);
            }
            else
            {
                return PopulateDrawing(parentNode, w);
            }
        }

        /// <summary>
        /// Adds the drawing's node. Widgets that implement IPropertyLevels also get one child node
        /// per LevelItem in their LevelCollection; a null or empty collection adds none.
        /// </summary>
        private TreeNode PopulateDrawing(TreeNode parentNode, Widget w)
        {
            TreeNode node = AddTreeNode(parentNode, w);
            if ((w is IPropertyLevels))
            {
                IPropertyLevels propertyLevels = (IPropertyLevels)w;
                if (propertyLevels != null)
                {
                    if (propertyLevels.LevelCollection != null && propertyLevels.LevelCollection.Count > 0)
                    {
                        foreach (LevelItem levelItem in propertyLevels.LevelCollection)
                        {
                            PopulateLevel(node, levelItem);
                        }
                    }
                }
            }
            return node;
        }

        private TreeNode PopulatePlot(TreeNode parentNode, Plot plot)
        {
            return AddTreeNode(parentNode, plot);
        }

        /// <summary>
        /// An indicator gets child nodes only when it holds more than one widget. For example, with
        /// 3 widgets, each entry of Plots and each entry of HorizontalLines gets a child; with 1
        /// widget, only the indicator node is shown.
        /// </summary>
        private TreeNode PopulateIndicatorPlot(TreeNode parentNode, IndicatorPlot plot)
        {
            TreeNode node = AddTreeNode(parentNode, plot);

            if (plot.Widgets.Count > 1)
            {
                foreach (Plot p in plot.Plots)
                {
                    PopulatePlot(node, p);
                }

                if (plot.HorizontalLines.Count > 0)
                {
                    foreach (Widget w in plot.HorizontalLines)
                    {
                        PopulateWidget(node, w);
                    }
                }
            }
            return node;
        }

        private TreeNode PopulateLevel(TreeNode parentNode, LevelItem levelItem)
        {
            return AddTreeNode(parentNode, levelItem);
        }

        /// <summary>
        /// Creates the root node for a chart, titled with the current chart's name and not
        /// checkable. Any other object yields null.
        /// </summary>
        private TreeNode AddTreeNode(object relatedObj)
        {
            if (relatedObj is BelbeNix.Charts.Chart)
            {
                return treeView.AddTreeNode(treeView.Nodes, _currentFormChart.Chart.Name, chartIndex, TreeNodeCheckBoxState.NotCheckable, relatedObj);
            }
            else
                return null;
        }

        /// <summary>
        /// Chooses title, image and checkbox state by the object's type, testing ChartPane,
        /// RibbonPane, IndicatorPlot, Plot, AlertLineWidget, other widgets and LevelItem in that
        /// order. Checkable nodes start checked when the object is Visible. Panes and alert lines
        /// get no checkbox. Unknown types return null and add no node.
        /// </summary>
        private TreeNode AddTreeNode(TreeNode parentNode, object relatedObj)
        {
            if (relatedObj is BelbeNix.Charts.ChartPane)
            {
                return treeView.AddTreeNode(parentNode.Nodes, GetChartPaneNodeTitle((BelbeNix.Charts.ChartPane)relatedObj), paneIndex, TreeNodeCheckBoxState.NotCheckable, relatedObj);
            }
            else if (relatedObj is BelbeNix.Charts.RibbonPane)
            {
                return treeView.AddTreeNode(parentNode.Nodes, GetRibbonPaneNodeTitle((BelbeNix.Charts.RibbonPane)relatedObj), paneIndex, TreeNodeCheckBoxState.NotCheckable, relatedObj);
            }
            else if (relatedObj is BelbeNix.Charts.Widgets.IndicatorPlot)
            {
                return treeView.AddTreeNode(parentNode.Nodes, ((BelbeNix.Charts.Widgets.IndicatorPlot)relatedObj).Name, indicatorIndex, ((BelbeNix.Charts.Widgets.IndicatorPlot)relatedObj).Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, relatedObj);
            }
            else if (relatedObj is BelbeNix.Charts.Widgets.Plot)
            {
                // A price plot on the price pane that is not the chart's primary price plot goes
                // under the overlay node instead of parentNode. For example, a second symbol
                // overlaid on the price pane ends up under "Chart Overlays", while the primary
                // plot stays directly under the pane.
                if (relatedObj is BelbeNix.Charts.Widgets.PricePlot)
                {
                    PricePlot pp = (PricePlot)relatedObj;
                    if (relatedObj != _currentFormChart.Chart.PrimaryPricePlot && pp.Pane == _currentFormChart.Chart.PricePane)
                    {
                        // One hidden overlay is enough to leave the overlay node unchecked.
                        if (!((BelbeNix.Charts.Widgets.Plot)relatedObj).Visible)
                        {
                            overlayChartNode.Checked = false;
                        }
                        return treeView.AddTreeNode(overlayChartNode.Nodes, ((BelbeNix.Charts.Widgets.Plot)relatedObj).Name, plotIndex, ((BelbeNix.Charts.Widgets.Plot)relatedObj).Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, relatedObj);
                    }
                }
                return treeView.AddTreeNode(parentNode.Nodes, ((BelbeNix.Charts.Widgets.Plot)relatedObj).Name, plotIndex, ((BelbeNix.Charts.Widgets.Plot)relatedObj).Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, relatedObj);
            }
            else if (relatedObj is AlertLineWidget)
            {
                // Alert lines are listed but get no checkbox, so visibility toggles never reach
                // them.
                return treeView.AddTreeNode(parentNode.Nodes, ((Widget)relatedObj).Name, drawingToolsIndex, TreeNodeCheckBoxState.NotCheckable, relatedObj);
            }
            else if (IsNonAlertlineWidget(relatedObj))
            {
                return treeView.AddTreeNode(parentNode.Nodes, ((Widget)relatedObj).Name, drawingToolsIndex, ((Widget)relatedObj).Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, relatedObj);
            }
            else if (relatedObj is LevelItem)
            {
                LevelItem levelItem = (LevelItem)relatedObj;
                string title = levelItem.ToString();
                // A level under a widget with levels is titled using that widget's LevelCategory;
                // otherwise the level's plain ToString is used.
                if (parentNode.Tag is IPropertyLevels)
                {
                    title = levelItem.ToString(((IPropertyLevels)parentNode.Tag).LevelCategory);
                }

                return treeView.AddTreeNode(
                    parentNode.Nodes,
                    title,
                    drawingToolsIndex,
                    ((LevelItem)relatedObj).Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked,
                    relatedObj);
            }
            else
                return null;
        }

        /// <summary>
        /// The pane title is the pane's name followed by " Pane", so a pane named "Volume" becomes
        /// "Volume Pane". A null pane gives an empty title.
        /// </summary>
        private string GetChartPaneNodeTitle(BelbeNix.Charts.ChartPane chartPane)
        {
            if (chartPane != null)
            {
                return chartPane.Name + " Pane";
            }
            else
                return "";
        }

        private string GetRibbonPaneNodeTitle(BelbeNix.Charts.RibbonPane chartPane)
        {
            if (chartPane != null)
            {
                return chartPane.Name + " Pane";
            }
            else
                return "";
        }

		/// <summary>
		/// The getter takes a snapshot of the current selection path and shown leaves.
		/// </summary>
		public SerialiseInfo SerialiseInfo
		{
			get
			{
				return new LayerManagerSerialiseInfo(this.SelectedNodePath, this.LastDisplayLeafNodes);
			}
			set
			{
				// Other SerialiseInfo types are ignored. The leaves are restored before the
				// selection, so the selected node is set after the expansion state is back.
				if (value is LayerManagerSerialiseInfo)
				{
					this.LastDisplayLeafNodes = ((LayerManagerSerialiseInfo)value).LastDisplayLeafNodes;
					this.SelectedNodePath = ((LayerManagerSerialiseInfo)value).SelectedNodePath;
				}
			}
		}

        /// <summary>
        /// Sets the visibility and enabled state of the main window's edit menu items while this
        /// panel is active. The calls apply in order, so a later call on the same item overrides an
        /// earlier one.
        /// </summary>
        public void UpdateEditMenu()
		{
            SetItemVisible("GlobalCopySymbols", true);
            SetItemVisible("GlobalCreateAsWatchList", false);
            SetItemVisible("GlobalDelete", false);
            SetItemVisible("FormDelete", false);
            SetItemVisible("FormCut", false);
            SetItemVisible("FormPaste", false);
            SetItemVisible("GlobalCopy", false);
            SetItemVisible("GlobalCopySymbols", false);
            SetItemVisible("GlobalSelectAll", true);
            SetItemVisible("ChartDeleteAll", true);
            SetItemVisible("GlobalPopupAddToWatchList", true);

            SetItemEnabled("GlobalSelectAll", true);
            SetItemEnabled("ChartDeleteAll", true);
            SetItemEnabled("GlobalPopupAddToWatchList", true);
        }

        /// <summary>
        /// Central command handler for toolbar buttons, tree double-clicks and context menus. It
        /// reduces the item name to a command key, then either runs the command locally or forwards
        /// it.
        /// </summary>
        public void ItemClick(DevComponents.DotNetBar.ButtonItem item)
		{
			if (item == null)
				return;

			string s = item.Name;

			// Anything from "Context" onwards is dropped, so the context copy of an item maps to
			// the same command as the item.
			if (s.IndexOf("Context") > -1)
				s = s.Substring(0, s.IndexOf("Context"));

			// The "btn" or "Layer" prefix is removed: "btnDelete" becomes "Delete" and
			// "LayerPopupChartFlipHorz" becomes "PopupChartFlipHorz".
			if (s.StartsWith("btn"))
				s = s.Substring("btn".Length);
			else if (s.StartsWith("Layer"))
				s = s.Substring("Layer".Length);

			// The generic Property command becomes the properties command that fits the selected
			// node's Tag type. Tags of other types leave s as "Property", which matches no case
			// below.
			if (s == "Property")
			{
				TreeNode node = treeView.SelectedNode;
				if (node != null)
				{
					if (node.Tag is BelbeNix.Charts.Chart)
						s = "ChartChartProps";
					else if (node.Tag is BelbeNix.Charts.ChartPane)
						s = "ChartPopupPaneProps";
					else if (node.Tag is BelbeNix.Charts.Widgets.Widget || node.Tag is BelbeNix.Charts.Widgets.LevelItem)
						s = "PopupChartWidgetProps";
				}
			}
			
			// WatchList commands are forwarded to the selected chart form and the method returns.
			// With no selected form they fall into the switch, which has no WatchList case, so
			// nothing happens.
			if (s.StartsWith("WatchList") && _appRoot.SelectedChartForm != null)
			{
				_appRoot.SelectedChartForm.ItemClick(s, item);
				return;
			}

			// Every remaining command is either handled here or forwarded to SelectedChartForm or
			// the chart control; a name not listed does nothing.
			switch (s)
			{
				case "Delete":
					DeleteSelection();
					break;

				case "RemoveAllLines":
                    // Each bulk removal asks for confirmation first. Argument 0 selects line-like
                    // drawings and 1 selects text widgets, as tested in RemoveAll.
                    if (MessageBox.Show("Are you sure you want to delete all Lines on the Chart?", "Remove All Lines", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
						RemoveAllWidgetsWithType(0);	// all lines
					break;

				case "RemoveAllTexts":
                    if (MessageBox.Show("Are you sure you want to delete all Texts on the Chart?", "Remove All Texts", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
						RemoveAllWidgetsWithType(1);	// all text
					break;

				// Show All applies Show_HideItem to every node in the tree.
				case "ShowAll":
					Show_HideAll(new HandleTreeNodeDelegate(Show_HideItem), true);
					break;

				case "HideAll":
					Show_HideAll(new HandleTreeNodeDelegate(Show_HideItem), false);
					break;

				// These toggles pass the opposite of the button's Checked state.
				// UpdateButtonStates sets Checked when at least one object of that kind is
				// visible, so a click while any price plot is visible hides all of them.
				case "ShowHideChart":
					Show_HideAll(new HandleTreeNodeDelegate(Show_HidePricePlot), !this.btnShowHideChart.Checked);
					break;

				case "ShowHideIndicator":
					Show_HideAll(new HandleTreeNodeDelegate(Show_HideIndicator), !this.btnShowHideIndicator.Checked);
					break;

				case "ShowHideTools":
					Show_HideAll(new HandleTreeNodeDelegate(Show_HideDrawingTools), !this.btnShowHideTools.Checked);
					break;

                // Chart-wide commands are forwarded under their reduced name to the selected chart
                // form, and are ignored when none is selected.
                case "GlobalSelectAll":
                case "ChartInsertIndicator":
                case "ChartPopupInsertSecurity":
                case "ChartNewPane":
                case "ChartDeletePane":
				case "ChartMovePane":
				case "ChartDeleteAll":
                case "ChartAutoResizePanes":
                case "ChartMaximisePane":
                case "ChartStackIndicators":
                case "ChartViewVolumePane":
				case "ChartPopupPaneProps":
				case "ChartChartProps":
				case "ChartSendBackward":
				case "ChartBringForward":
				case "ChartSendToBack":
				case "ChartBringToFront":
				case "ChartShowAllNotes":
                case "ChartMinimiseAllNotes":
                    if (_appRoot.SelectedChartForm != null)
                        _appRoot.SelectedChartForm.ItemClick(s, item);
                    break;

                // Deletes all through the chart form without asking for confirmation.
                case "ChartDeleteAllNoPrompt":
					if (_appRoot.SelectedChartForm != null)
						_appRoot.SelectedChartForm.DeleteAllNoPrompt();
					break;

				// Properties always open for the top widget of the selected node, so a child plot
				// under an indicator opens the indicator's dialog.
				case "PopupChartWidgetProps":
					if (treeView.SelectedNode != null)
					{
                        TreeNode topNode = GetTopWidgetNode(treeView.SelectedNode);
						if (topNode.Tag is BelbeNix.Charts.Widgets.Widget && _currentFormChart.Chart.ChartControl != null)
						{
                            BelbeNix.Charts.Widgets.IndicatorPlot ip = topNode.Tag as BelbeNix.Charts.Widgets.IndicatorPlot;
                            // The indicator dialog opens on its parameter tab only when the
                            // indicator node itself was selected, not one of its child plots.
                            if (ip != null)
                            {
                                ip.ShowParamTabFirst = ip == treeView.SelectedNode.Tag;
                            }

                            // Show properties for the Top level node:
							_currentFormChart.Chart.ChartControl.ItemClick(s, (Widget)topNode.Tag);
						}
					}
					break;

				// Widget popup commands. Their routing rule is described below.
				case "PopupChartPromoteGroup":
				case "PopupChartWidgetNotes":
				case "PopupChartOrder":
				case "PopupChartSnapToData":
				case "PopupValueAxisHide":
				case "PopupValueAxisSemiLog":
				case "PopupValueAxisInvert":
				case "PopupValueAxisShowTags":
				case "PopupValueAxisProps":
				case "PopupTimeAxisMove":
				case "PopupTimeAxisDelete":
				case "PopupChartClockwise":
				case "PopupChartAntiClockwise":
				case "PopupChartSwapDataSources":
				case "PopupChartFlipVert":
				case "PopupChartFlipHorz":
                case "PopupChartCountBars":
                case "PopupChartCountCalendar":
				case "PopupChartMinimiseNote":
				case "PopupChartPromoteAtAbove":
				case "PopupChartPromoteAtBelow":
				case "PopupChartDemoteAtAbove":
				case "PopupChartDemoteAtBelow":
				case "PopupChartPromoteAll":
				case "PopupChartDemoteAll":
				case "PopupChartDemoteCycle":
				case "PopupChartPromoteCycle":
                case "PopupChartSavePlotAsCsv":
                case "PopupChartCopyPlotData":
					// Widget popup commands run only when the selected node's top widget is the
					// chart's current selection. They are sent with the selected node's own Tag
					// when it is a widget, and with the top widget otherwise, as for a level node.
					if (SameTopWidget(treeView.SelectedNode) && _currentFormChart.Chart.ChartControl != null)
						_currentFormChart.Chart.ChartControl.ItemClick(s, (Widget)(treeView.SelectedNode.Tag as Widget ?? GetTopWidgetNode(treeView.SelectedNode).Tag));
					break;
			}
		}

        /// <summary>
        /// These four helpers pass menu item changes by name to the main MDI form, which owns the
        /// shared menus.
        /// </summary>
        private void SetItemEnabled(string name, bool enabled)
		{
			_appRoot.FormMDI.SetItemEnabled(name, enabled);
		}

		private void SetItemVisible(string name, bool visible)
		{
			_appRoot.FormMDI.SetItemVisible(name, visible);
		}

		private void SetItemText(string name, string text)
		{
			_appRoot.FormMDI.SetItemText(name, text);
		}

		private void SetItemChecked(string name, bool check)
		{
			_appRoot.FormMDI.SetItemChecked(name, check);
		}

		/// <summary>
		/// Any widget property change rebuilds the whole tree.
		/// </summary>
		public void WidgetPropChanged(object sender, BelbeNix.Charts.ChartObjectChangedEventArgs e)
		{
			Populate();
		}

		/// <summary>
		/// For a non-alert widget or a level, Visible follows the node's check and the chart
		/// redraws. For the overlay node, which has no Tag, the check is copied to each child node
		/// and to each child's widget.
		/// </summary>
		private void treeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node.Tag != null)
			{
                TreeNode node = e.Node;

                if (IsNonAlertlineWidget(node.Tag))
				{
					((BelbeNix.Charts.Widgets.Widget)node.Tag).Visible = e.Node.Checked;
					_currentFormChart.Chart.Invalidate();
				}
                else if (node.Tag is LevelItem)
                {
                    ((BelbeNix.Charts.Widgets.LevelItem)node.Tag).Visible = e.Node.Checked;
                    _currentFormChart.Chart.Invalidate();
                }
			}
            else if (e.Node.Text == overlayChartText)
            {
                // Each overlay child's Tag is used as a Widget here, which matches how AddTreeNode
                // fills the overlay node with price plots.
                foreach (TreeNode n in e.Node.Nodes)
                {
                    n.Checked = e.Node.Checked;
                    ((Widget)n.Tag).Visible = e.Node.Checked;
                }
                _currentFormChart.Chart.Invalidate();
            }
            UpdateButtonStates();
		}

		/// <summary>
		/// Handles the tree's tri-state event, where the sender is the node itself. Unchecked hides
		/// the object; CheckedNormal or CheckedMixed shows it. Objects already in the matching
		/// state are left alone, and the chart is not redrawn for them.
		/// </summary>
		private void treeView_CheckStateChanged(object sender, EventArgs e)
		{
			if (sender is System.Windows.Forms.TreeNode && ((System.Windows.Forms.TreeNode)sender).Tag != null)
			{
				System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)sender;
                // The state is read from the tree control rather than from node.Checked, so a
                // mixed state counts as shown.
                TreeNodeCheckBoxState state = treeView.GetTreeNodeState(node);

                if (IsNonAlertlineWidget(node.Tag))
				{
					BelbeNix.Charts.Widgets.Widget w = (BelbeNix.Charts.Widgets.Widget)node.Tag;
					if (w.Visible && state == TreeNodeCheckBoxState.Unchecked)
					{
						w.Visible = false;
						_currentFormChart.Chart.Invalidate();
					}
					else if (!w.Visible && (state == TreeNodeCheckBoxState.CheckedNormal || state == TreeNodeCheckBoxState.CheckedMixed))
					{
						w.Visible = true;
						_currentFormChart.Chart.Invalidate();
					}
				}
                else if (node.Tag is LevelItem)
				{
					LevelItem l = (LevelItem)node.Tag;
					if (l.Visible && state == TreeNodeCheckBoxState.Unchecked)
					{
						l.Visible = false;
						_currentFormChart.Chart.Invalidate();
					}
					else if (!l.Visible)
					{
						if (state == TreeNodeCheckBoxState.CheckedNormal || state == TreeNodeCheckBoxState.CheckedMixed)
						{
							l.Visible = true;
							_currentFormChart.Chart.Invalidate();
						}
					}
				}
			}
			UpdateButtonStates();
		}

		/// <summary>
		/// Chooses the update for each chart change. Removal rebuilds the tree; IndexChanged
		/// rebuilds it while keeping the layout; SelectionChanged moves the tree selection; any
		/// other change patches the tree in place unless stopReconcile is set.
		/// </summary>
		public void ChartObjectPropChanged(object sender, BelbeNix.Charts.ChartObjectChangedEventArgs e)
		{
			if (e.Action == BelbeNix.Charts.ChartObjectChangedAction.Removed)
            {
				Populate();
            }
			else if (e.Action == BelbeNix.Charts.ChartObjectChangedAction.IndexChanged)
            {
				RePopulate();
            }
			else if (e.Action == BelbeNix.Charts.ChartObjectChangedAction.SelectionChanged)
            {
				SetTreeSelectionByChart();
            }
			else
            {
				if (!stopReconcile)
					Reconcile();
            }
		}

        /// <summary>
        /// Each toolbar button click lands here. A sender that is not a ButtonItem becomes null,
        /// and ItemClick ignores it.
        /// </summary>
        void DNB_ItemClick(object sender, System.EventArgs e)
        {
            this.ItemClick(sender as DevComponents.DotNetBar.ButtonItem);
        }

		/// <summary>
		/// Copies the tree selection to the chart, then handles a click on a checkbox or an expand
		/// glyph, and refreshes the delete and property buttons.
		/// </summary>
		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// A selection set by SetTreeSelectionByChart or Reconcile ends here, so it is not sent
			// back to the chart.
			if (_supressAfterSelectionEvent)
				return;

			_supressAfterSelectionEvent = true;
			// A selection set in code, such as the one in treeView_MouseDown, arrives with
			// TreeViewAction.Unknown, so mouse clicks also reach the chart through this branch.
			if (e.Action == TreeViewAction.ByKeyboard || e.Action == TreeViewAction.Unknown)
			{
                SetChartSelectedItem(this.treeView.SelectedNodes);
			}
			
			// The hit test uses the live screen mouse position, not the event data. A click on a
			// checkbox toggles it; otherwise a click on an expand glyph toggles expansion.
			// BeforeExpand and BeforeCollapse cancel any expansion change while the mouse is over
			// a checkbox.
			TreeNode nodeHit = treeView.GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
			if (nodeHit != null)
				nodeHit.Checked = !nodeHit.Checked;
			else
			{
				nodeHit = treeView.GetTreeNodeHitAtExpandByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
				if (nodeHit != null)
				{
					if (nodeHit.IsExpanded)
						nodeHit.Collapse();
					else
						nodeHit.Expand();
				}
			}

			// The chart is redrawn each time so it shows the selection just copied to it.
			_currentFormChart.Chart.Invalidate();
            SetDeleteButtonStatus(e.Node);
			SetPropertyButtonStatus(e.Node);
			_supressAfterSelectionEvent = false;
		}

		/// <summary>
		/// Selects the node under the cursor for any mouse button, so a right-click selects the
		/// node and syncs the chart before MouseUp builds the context menu.
		/// </summary>
		private void treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode node = this.treeView.GetNodeAt(e.X, e.Y);
			if (node != null && node != this.treeView.SelectedNode)
			{
				this.treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// Opens the tree's context menu only when the tree allows it, the last button pressed was
		/// the right one, and a node is under the cursor.
		/// </summary>
		private void treeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode node = this.treeView.GetNodeAt(e.X, e.Y);

            // WidgetContextPopup uses the chart selection set during MouseDown, so the context
            // menu must come after it.
            if(this.treeView.CanShowContextMenu && 
               this.treeView.mouseBtnClicked == MouseButtons.Right &&
               node != null)
            {
                ShowTreeContextMenu(node, Control.MousePosition);
            }
		}

        /// <summary>
        /// Picks a context menu by what the node represents. The overlay node is matched by text;
        /// its Tag is null, so none of the later type checks fire for it.
        /// </summary>
        private void ShowTreeContextMenu(TreeNode node, System.Drawing.Point screenPoint)
        {
            if (node == null)
                return;

            if (node.Text == overlayChartText)
            {
                ChartOverlaysContextPopup();
            }

            if (node.Tag is BelbeNix.Charts.Chart)
            {
                ChartContextPopup();
            }
            else if (node.Tag is BelbeNix.Charts.Pane)
            {
                PaneContextPopup();
            }
            else if (node.Tag is BelbeNix.Charts.Widgets.Widget || node.Tag is BelbeNix.Charts.Widgets.LevelItem)
            {
                WidgetContextPopup(node);
            }
        }

        /// <summary>
        /// The overlay menu enables inserting another security before it is shown.
        /// </summary>
        private void ChartOverlaysContextPopup()
        {
            SetItemEnabled("LayerChartPopupInsertSecurity", true);
            _appRoot.FormMDI.ShowContextMenu("PopupLayerChartOverlays", Control.MousePosition);
        }

        /// <summary>
        /// The chart root uses the pane menu with the pane-specific items disabled and chart
        /// properties enabled.
        /// </summary>
        private void ChartContextPopup()
		{
			SetItemEnabled("LayerChartDeletePane", false);
            SetItemEnabled("LayerChartDeleteAll", false);
            SetItemEnabled("LayerChartMaximisePane", false);
			SetItemEnabled("LayerChartChartProps", true);
            SetItemEnabled("LayerChartPopupPaneProps", false);
            _appRoot.FormMDI.ShowContextMenu("PopupLayerChartPane", Control.MousePosition);
		}

		/// <summary>
		/// The pane menu with pane items enabled.
		/// </summary>
		private void PaneContextPopup()
		{
            SetItemVisible("LayerChartDeletePane", true);
            // Delete Pane is enabled only when the chart control has a selected pane and that pane
            // is Removable. The selected pane was set by the selection sync on MouseDown.
            SetItemEnabled("LayerChartDeletePane", _currentFormChart.Chart.ChartControl.SelectedPane != null && _currentFormChart.Chart.ChartControl.SelectedPane.Removable);
            SetItemEnabled("LayerChartDeleteAll", true);
            SetItemEnabled("LayerChartMaximisePane", true);
			SetItemEnabled("LayerChartChartProps", false);
            SetItemEnabled("LayerChartPopupPaneProps", true);
            _appRoot.FormMDI.ShowContextMenu("PopupLayerChartPane", Control.MousePosition);
		}

		/// <summary>
		/// Shows the widget menu for the node's top widget, with items shown, enabled or checked to
		/// fit that widget's type.
		/// </summary>
		private void WidgetContextPopup(TreeNode node)
		{
			BelbeNix.Charts.Widgets.Widget w = GetTopWidgetNode(node).Tag as BelbeNix.Charts.Widgets.Widget;
			if (w == null)
				return;

			// The menu is shown only when that widget is the chart's one and only selected widget;
			// otherwise the right-click shows nothing.
			if (_currentFormChart.Chart.ChartControl.SelectedWidgets.Count != 1 || _currentFormChart.Chart.ChartControl.SelectedWidgets.GetAny() != w)
				return;

			// Note commands depend on whether any text widget exists on the chart, not on the
			// clicked widget.
			bool textWidgetFound = _currentFormChart.Chart.ChartControl.AnyWidgetsFound(typeof(BelbeNix.Charts.Widgets.TextWidget));

			SetItemText("LayerPopupChartWidgetProps", w.Name + " Properties...");
			SetItemVisible("LayerPopupChartFlipHorz", w is BelbeNix.Charts.Widgets.IPropertyFlipHorz && !(w is BelbeNix.Charts.Widgets.GannGridWidget));
			SetItemVisible("LayerPopupChartFlipVert", w is BelbeNix.Charts.Widgets.IPropertyFlipVert);
			SetItemVisible("LayerPopupChartMinimiseNote", w is BelbeNix.Charts.Widgets.TextWidget);
			// Swap Data Sources appears only for a StyledPlot whose DataSet is a SpreadDataSet
			// with a non-zero SpreadType.
			SetItemVisible("LayerPopupChartSwapDataSources", w is BelbeNix.Charts.Widgets.StyledPlot && ((BelbeNix.Charts.Widgets.Plot)(BelbeNix.Charts.Widgets.StyledPlot)w).DataSet is BelbeNix.Charts.Data.SpreadDataSet && (uint)((BelbeNix.Charts.Data.SpreadDataSet)((BelbeNix.Charts.Widgets.Plot)(BelbeNix.Charts.Widgets.StyledPlot)w).DataSet).SpreadType != 0);
			SetItemChecked("LayerPopupChartMinimiseNote", w is BelbeNix.Charts.Widgets.TextWidget && ((BelbeNix.Charts.Widgets.TextWidget)w).Minimised);
			SetItemEnabled("LayerChartMinimiseAllNotes", textWidgetFound);
			SetItemEnabled("LayerChartShowAllNotes", textWidgetFound);
			SetItemVisible("LayerPopupChartClockwise", w is BelbeNix.Charts.Widgets.SpiralWidget);
			SetItemChecked("LayerPopupChartClockwise", w is BelbeNix.Charts.Widgets.SpiralWidget && ((BelbeNix.Charts.Widgets.SpiralWidget)w).Direction == SpiralDirection.Clockwise);
			SetItemVisible("LayerPopupChartAntiClockwise", w is BelbeNix.Charts.Widgets.SpiralWidget);
			SetItemChecked("LayerPopupChartAntiClockwise", w is BelbeNix.Charts.Widgets.SpiralWidget && ((BelbeNix.Charts.Widgets.SpiralWidget)w).Direction == SpiralDirection.AntiClockwise);
			SetItemVisible("LayerPopupChartPromoteCycle", w is BelbeNix.Charts.Widgets.CycleAnalysisWidget);
			SetItemVisible("LayerPopupChartDemoteCycle", w is BelbeNix.Charts.Widgets.CycleAnalysisWidget);
			SetItemEnabled("LayerPopupChartDemoteCycle", w is BelbeNix.Charts.Widgets.CycleAnalysisWidget && ((BelbeNix.Charts.Widgets.CycleAnalysisWidget)w).Level > 1);
			SetItemVisible("LayerPopupChartPromoteGroup", w is BelbeNix.Charts.Widgets.CycleAnalysisWidget);
			SetItemEnabled("LayerPopupChartPaneNotes", textWidgetFound);
			SetItemVisible("LayerPopupChartCountBars", w is BelbeNix.Charts.Widgets.IPropertyTickType);
			SetItemVisible("LayerPopupChartCountCalendar", w is BelbeNix.Charts.Widgets.IPropertyTickType);
			// Bar and calendar counting can be chosen only when the time axis period is one day (Period.Day1).
			SetItemEnabled("LayerPopupChartCountBars", w.TimeAxis.Period == BelbeNix.Data.Period.Day1);
			SetItemEnabled("LayerPopupChartCountCalendar", w.TimeAxis.Period == BelbeNix.Data.Period.Day1);
			// For a period other than Day1, bars counting shows as checked and both counting items
			// are disabled. Calendar is checked only for a Calendar tick type on a Day1 period.
			SetItemChecked("LayerPopupChartCountBars", w is BelbeNix.Charts.Widgets.IPropertyTickType && (((BelbeNix.Charts.Widgets.IPropertyTickType)w).TickType == BelbeNix.Charts.TimeDelta.Bars || w.TimeAxis.Period != BelbeNix.Data.Period.Day1));
			SetItemChecked("LayerPopupChartCountCalendar", w is BelbeNix.Charts.Widgets.IPropertyTickType && (((BelbeNix.Charts.Widgets.IPropertyTickType)w).TickType == BelbeNix.Charts.TimeDelta.Calendar && w.TimeAxis.Period == BelbeNix.Data.Period.Day1));
            SetItemVisible("LayerPopupChartSavePlotAsCsv", (w is BelbeNix.Charts.Widgets.Plot));
            SetItemVisible("LayerPopupChartCopyPlotData", (w is BelbeNix.Charts.Widgets.Plot));
            SetItemVisible("LayerPopupChartOrder", !(w is BelbeNix.Charts.Widgets.TrainingBarWidget));

            // The menu's delete item mirrors the toolbar delete button, whose state
            // SetDeleteButtonStatus computed for the selected node.
            SetItemEnabled("LayerDelete", btnDelete.Enabled);
            SetItemVisible("LayerPopupChartSnapToData", w.CanSnapToData);
            SetItemChecked("LayerPopupChartSnapToData", w.AlwaysSnap);

			_appRoot.FormMDI.ShowContextMenu("PopupLayerChartWidget", Control.MousePosition);
		}

		private void treeView_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// We don't want to get the label edited, otherwise our layer naming will get out of sync 
			// with the studies in the Chart.
			e.CancelEdit = true;
		}

        /// <summary>
        /// On focus, a single selected node is added to the multi-selection if that is empty. The
        /// selection is then pushed to the chart and the buttons are refreshed.
        /// </summary>
        private void treeView_GotFocus(object sender, System.EventArgs e)
        {
			if (this.treeView.SelectedNode != null)
            {
                // This keeps SelectedNodes non-empty, so SetChartSelectedItem has something to
                // send.
                if (this.treeView.SelectedNodes.Count == 0)
                {
                    this.treeView.SelectedNodes.Add(this.treeView.SelectedNode);
                }

                SetChartSelectedItem(this.treeView.SelectedNodes);

                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Delete works only while the delete button is enabled; the numeric keypad plus and minus
        /// keys zoom the chart's time axis in and out.
        /// </summary>
        private void treeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Delete:
                    if (this.btnDelete.Enabled)
                        this.DeleteSelection();
                    break;
                // Keys.Add and Keys.Subtract are the numeric keypad keys, not the main keyboard
                // plus and minus keys.
                case System.Windows.Forms.Keys.Add:
                    if (_currentFormChart.Chart != null)
                        _currentFormChart.Chart.TimeAxis.ZoomIn();
                    break;
                case System.Windows.Forms.Keys.Subtract:
                    if (_currentFormChart.Chart != null)
                        _currentFormChart.Chart.TimeAxis.ZoomOut();
                    break;
            }
        }

        /// <summary>
        /// Double-clicking a leaf node opens its properties by sending the toolbar properties
        /// button through ItemClick, where "btnProperty" becomes the "Property" command.
        /// </summary>
        private void treeView_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.treeView.SelectedNode != null && this.treeView.SelectedNode.Nodes.Count == 0 && this.btnProperty.Enabled)
			{
				// A double-click on a checkbox is a check toggle and does not open properties.
				TreeNode nodeHit = treeView.GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
				if (nodeHit == null)
				{
					DevComponents.DotNetBar.BaseItem tmp = barButtons.GetItem("btnProperty");
					DevComponents.DotNetBar.ButtonItem btn = tmp as DevComponents.DotNetBar.ButtonItem;
					if (btn != null) 
						ItemClick(btn);
				}
			}
		}

		/// <summary>
		/// Expansion is cancelled while the mouse is over a checkbox, so a checkbox click does not
		/// also expand or collapse the node.
		/// </summary>
		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode nodeHit = treeView.GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
			if (nodeHit != null)
				e.Cancel = true;
		}

		private void treeView_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode nodeHit = treeView.GetTreeNodeHitAtCheckBoxByScreenPosition(Control.MousePosition.X, Control.MousePosition.Y);
			if (nodeHit != null)
				e.Cancel = true;
		}

		/// <summary>
		/// Sets Visible on any non-alert widget or level to the requested state. It returns true
		/// only when the value actually changed; a non-bool argument or an untagged node returns
		/// false.
		/// </summary>
		private object Show_HideItem(TreeNode node, object show)
		{
			if (!(show is bool))
				return false;

			if (node.Tag == null)
				return false;

			bool showFlag = (bool)show;
			if (IsNonAlertlineWidget(node.Tag))
			{
				if (((BelbeNix.Charts.Widgets.Widget)node.Tag).Visible != showFlag)
				{
					((BelbeNix.Charts.Widgets.Widget)node.Tag).Visible = showFlag;
					return true;
				}
			}
            else if (node.Tag is LevelItem)
			{
                if (((LevelItem)node.Tag).Visible != showFlag)
                {
                    ((LevelItem)node.Tag).Visible = showFlag;
                    return true;
                }
			}

			return false;
		}

		/// <summary>
		/// Affects PricePlot nodes only, both the primary plot and the overlays.
		/// </summary>
		private object Show_HidePricePlot(TreeNode node, object show)
		{
			if (!(show is bool))
				return false;

			if (node.Tag == null)
				return false;

			bool showFlag = (bool)show;
			if (node.Tag is PricePlot && ((PricePlot)node.Tag).Visible != showFlag)
			{
				((PricePlot)node.Tag).Visible = showFlag;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Affects IndicatorPlot nodes only; their child plot nodes keep their own Visible value.
		/// </summary>
		private object Show_HideIndicator(TreeNode node, object show)
		{
			if (!(show is bool))
				return false;

			if (node.Tag == null)
				return false;

			bool showFlag = (bool)show;
			if (node.Tag is IndicatorPlot)
			{
				IndicatorPlot ip = node.Tag as IndicatorPlot;
				if (ip.Visible != showFlag)
				{
					ip.Visible = showFlag;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Affects top-level drawings only: widgets that are not plots, are not alert lines, and
		/// whose parent node is not a widget (a pane or the overlay node).
		/// </summary>
		private object Show_HideDrawingTools(TreeNode node, object show)
		{
			if (!(show is bool))
				return false;

			if (node.Tag == null)
				return false;

			bool showFlag = (bool)show;
			// The parent check excludes a drawing nested inside an indicator, such as a horizontal
			// line. The root node is never reached here, because its Chart Tag fails the first
			// test.
			bool isTopLevelDrawingTool = (node.Tag is BelbeNix.Charts.Widgets.Widget &&
				!(node.Tag is BelbeNix.Charts.Widgets.Plot) &&
				!(node.Parent.Tag is BelbeNix.Charts.Widgets.Widget));

			BelbeNix.Charts.Widgets.Widget w = node.Tag as BelbeNix.Charts.Widgets.Widget;
			if (isTopLevelDrawingTool && IsNonAlertlineWidget(w) && w.Visible != showFlag)
			{
				w.Visible = showFlag;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs the handler on every node. If any node reports a change, the chart is redrawn and
		/// Reconcile runs once to bring the checkboxes back in line with Visible.
		/// </summary>
		private void Show_HideAll(HandleTreeNodeDelegate dele, bool showAll)
		{
			IList changedFlags = DoActionOnAllNodes(new HandleTreeNodeDelegate(dele), showAll);
			foreach (object changed in changedFlags)
			{
				// Only the first true result matters; the loop stops there, so the redraw and
				// reconcile happen at most once.
				if (changed is bool && (bool)changed)
				{
					_currentFormChart.Chart.Invalidate();
					Reconcile();
					break;
				}
			}
		}

		/// <summary>
		/// Recomputes the delete and property buttons for the selected node and the three show/hide
		/// toggles from the chart. It does nothing while there is no chart or pane list.
		/// </summary>
		public void UpdateButtonStates()
		{
            if (_currentFormChart == null)
                return;
			if (_currentFormChart.Chart == null || _currentFormChart.Chart.Panes == null)
				return;

			SetDeleteButtonStatus(this.treeView.SelectedNode);
			SetPropertyButtonStatus(this.treeView.SelectedNode);
			SetChartButtonStatus(this.treeView.SelectedNode);
			SetIndicatorButtonStatus(this.treeView.SelectedNode);
			SetDrawingToolsStatus(this.treeView.SelectedNode);
		}

		/// <summary>
		/// Delete is enabled for removable top-level widgets, for panes other than the price pane,
		/// for ribbon panes, and for the overlay node when it has children. It is disabled for the
		/// chart root, for levels, for child widgets and when nothing is selected.
		/// </summary>
		private void SetDeleteButtonStatus(TreeNode node)
		{
			if (node != null)
			{
                if (node.Tag != null)
                {
                    if (node.Tag is BelbeNix.Charts.Chart)
                    {
                        btnDelete.Enabled = false;
                    }
                    else
                    {
                        if (node.Tag is BelbeNix.Charts.ChartPane)
                        {
                            // The price pane can never be deleted from here.
                            btnDelete.Enabled = _currentFormChart.Chart.PricePane != node.Tag;
                        }
                        else if (node.Tag is BelbeNix.Charts.RibbonPane)
                        {
                            btnDelete.Enabled = true;
                        }
                        else if (node.Tag is BelbeNix.Charts.Widgets.Widget)
                        {
                            // A widget whose parent is another widget, such as a plot inside an
                            // indicator, cannot be deleted on its own.
                            btnDelete.Enabled = ((BelbeNix.Charts.Widgets.Widget)node.Tag).Removable && node.Parent != null && !(node.Parent.Tag is BelbeNix.Charts.Widgets.Widget);
                        }
                        else
                        {
                            btnDelete.Enabled = false;
                        }
                    }
                }
                else if (node.Text == overlayChartText)
                {
                    // The overlay node is recognised by text, and deleting it removes all overlays
                    // through DeleteSelection.
                    if (node.Nodes.Count > 0)
                    {
                        this.btnDelete.Enabled = true;
                    }
                    else
                    {
                        this.btnDelete.Enabled = false;
                    }
                }
                else
                {
                    this.btnDelete.Enabled = false;
                }
			}
			else
				this.btnDelete.Enabled = false;
		}

		/// <summary>
		/// Properties are enabled for chart, pane, widget and level nodes, and disabled for the
		/// untagged overlay node and when nothing is selected.
		/// </summary>
		private void SetPropertyButtonStatus(TreeNode node)
		{
			if (node != null)
			{
                if (node.Tag != null)
				    btnProperty.Enabled = node.Tag is BelbeNix.Charts.Chart || node.Tag is BelbeNix.Charts.ChartPane || node.Tag is BelbeNix.Charts.Widgets.Widget || node.Tag is BelbeNix.Charts.Widgets.LevelItem || node.Tag is BelbeNix.Charts.RibbonPane;
                else
                    btnProperty.Enabled = false;
			}
			else
				btnProperty.Enabled = false;
		}
        /// <summary>
        /// The Chart toggle shows as checked when any chart pane holds a visible PricePlot; the
        /// scan stops at the first one found.
        /// </summary>
        private void SetChartButtonStatus(TreeNode node)
        {
            bool chartVisible = false;
            foreach (BelbeNix.Charts.Pane p in _currentFormChart.Chart.Panes)
            {
                if (p is ChartPane)
                {
                    foreach (Widget w in ((BelbeNix.Charts.ChartPane)p).Widgets)
                    {
                        if (w is PricePlot && ((Widget)(PricePlot)w).Visible)
                        {
                            chartVisible = true;
                            break;
                        }
                    }
                    if (chartVisible)
                        break;
                }
            }

			btnShowHideChart.Checked = chartVisible;
        }
        /// <summary>
        /// The Indicators toggle shows as checked when any chart pane holds a visible
        /// IndicatorPlot.
        /// </summary>
        private void SetIndicatorButtonStatus(TreeNode node)
        {
            bool indicatorVisible = false;
            foreach (BelbeNix.Charts.Pane p in _currentFormChart.Chart.Panes)
            {
                if (p is ChartPane)
                {
                    foreach (Widget w in ((BelbeNix.Charts.ChartPane)p).Widgets)
                    {
                        if (w is IndicatorPlot && ((Widget)(IndicatorPlot)w).Visible)
                        {
                            indicatorVisible = true;
                            break;
                        }
                    }
                    if (indicatorVisible)
                        break;
                }
            }

			btnShowHideIndicator.Checked = indicatorVisible;
        }

		/// <summary>
		/// The Tools toggle shows as checked when any chart pane holds a visible widget that is
		/// neither a plot nor an alert line.
		/// </summary>
		private void SetDrawingToolsStatus(TreeNode node)
		{
			bool drawingToolsVisible = false;
			foreach (BelbeNix.Charts.Pane p in _currentFormChart.Chart.Panes)
			{
				if (p is ChartPane)
				{
					foreach (Widget w in ((BelbeNix.Charts.ChartPane)p).Widgets)
					{
                        if (!(w is Plot) && IsNonAlertlineWidget(w) && w.Visible)
						{
							drawingToolsVisible = true;
							break;
						}
					}
					if (drawingToolsVisible)
						break;
				}
			}

			btnShowHideTools.Checked = drawingToolsVisible;
		}

		/// <summary>
		/// Builds the multi-select checkbox tree, wires its events and places it in treePanel. It
		/// uses components and treeImages, so InitializeComponent must run first.
		/// </summary>
		private void CreateTreeView()
		{
            // Creating the tree inside components makes it disposed together with the rest of the
            // control.
            treeView = new MultiSelectTreeView(this.components);
            treeView.CheckBoxes = true;
            treeView.MultiSelect = true;
            treeView.CanShowContextMenu = true;
            treeView.AllowDrop = true;
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.ImageIndex = 0;
            treeView.ImageList = this.treeImages;
            // Label editing is switched on, but treeView_BeforeLabelEdit cancels every edit.
            treeView.LabelEdit = true;
            treeView.Location = new System.Drawing.Point(10, 22);
            treeView.Name = "treeView";
            treeView.SelectedImageIndex = 0;
            treeView.ShowRootLines = false;
            treeView.Size = new System.Drawing.Size(200, 290);
            treeView.TabIndex = 7;
			treeView.MouseDown += new MouseEventHandler(this.treeView_MouseDown);
			treeView.MouseUp += new MouseEventHandler(this.treeView_MouseUp);
			treeView.CheckStateChanged += new System.EventHandler(this.treeView_CheckStateChanged);
			treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			treeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_BeforeLabelEdit);
			treeView.GotFocus += new System.EventHandler(this.treeView_GotFocus);
			treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
			treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
			treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);

			treePanel.Controls.Add(treeView);
		}

		/// <summary>
		/// Moves the tree selection to the chart's selected widget. It does nothing while a sync is
		/// already running.
		/// </summary>
		private void SetTreeSelectionByChart()
		{
			if (_supressAfterSelectionEvent)
				return;

			_supressAfterSelectionEvent = true;

			// Only a single selected widget is mirrored; with zero or several selected widgets the
			// tree selection stays as it is.
			if (_currentFormChart.ChartControl.SelectedWidgets.Count == 1)
			{
				Widget w = (Widget)_currentFormChart.ChartControl.SelectedWidgets.GetAny();
				TreeNode node = treeView.SelectedNode;
				// The node is found by a linear search over every node for the one whose Tag is
				// the widget. If there is no match, the selection is left unchanged.
				if (node == null || node.Tag != w)
				{
					System.Collections.IList nodes = new System.Collections.ArrayList();
					BelbeNix.Controls.TreeUtils.GetAllNodes(treeView, nodes);
					foreach (TreeNode n in nodes)
					{
						if (n.Tag == w)
						{
							treeView.SelectedNode = n;
							break;
						}
					}
				}
            }

            UpdateButtonStates();
			_supressAfterSelectionEvent = false;
		}

        /// <summary>
        /// Copies the tree's selected nodes to the chart control. A pane node makes its pane the
        /// selected one. A widget node adds its top widget to the chart selection and makes that
        /// widget's pane the selected one.
        /// </summary>
        private void SetChartSelectedItem(TreeViewNodeCollection nodes)
		{
			if (nodes == null)
				return;

			_supressAfterSelectionEvent = true;

			BelbeNix.Charts.ChartControl cc = _currentFormChart.Chart.ChartControl;

			// The chart selection is cleared once, before the first widget is added, so several
			// selected widget nodes add up to a multi-selection.
			bool needClear = true;
            foreach (TreeNode node in nodes)
            {
                if (node != null && node.Tag != null)
                {
                    // Pane nodes clear the widget selection and select the pane, but only a pane
                    // still in the chart's Panes list.
                    if (node.Tag is BelbeNix.Charts.ChartPane || node.Tag is BelbeNix.Charts.RibbonPane)
                    {
                        cc.ClearSelection();
                        if (_currentFormChart.Chart.ChartControl.SelectedPane != node.Tag && _currentFormChart.Chart.Panes.Contains((BelbeNix.Charts.Pane)node.Tag))
                        {
                            cc.SelectedPane = (BelbeNix.Charts.Pane)node.Tag;
                        }
                    }
                    else if (node.Tag is BelbeNix.Charts.Widgets.Widget || node.Tag is BelbeNix.Charts.Widgets.LevelItem)
                    {
                        // A node inside an indicator selects the whole indicator on the chart,
                        // because the top widget is what gets selected.
                        BelbeNix.Charts.Widgets.Widget w = (BelbeNix.Charts.Widgets.Widget)GetTopWidgetNode(node).Tag;
                        if (cc.SelectedPane != w.Pane && _currentFormChart.Chart.Panes.Contains((BelbeNix.Charts.Pane)w.Pane))
                        {
                            cc.SelectedPane = (BelbeNix.Charts.Pane)w.Pane;
                        }

                        // Update default indicator selection
                        bool found = false;
                        if (node.Tag is BelbeNix.Charts.Widgets.Widget)
                        {
                            BelbeNix.Charts.Widgets.Widget defaultTarget = (BelbeNix.Charts.Widgets.Widget)node.Tag;
                            if (w is BelbeNix.Charts.Widgets.IndicatorPlot && ((BelbeNix.Charts.Widgets.IndicatorPlot)w).DefaultSelection != defaultTarget && ((BelbeNix.Charts.Widgets.IndicatorPlot)w).Widgets.Contains(defaultTarget))
                            {
                                ((BelbeNix.Charts.Widgets.IndicatorPlot)w).DefaultSelection = defaultTarget;
                                found = true;
                            }
                            found = true;
                        }

                        // Only widget-tagged nodes set found, so a selected level node moves the
                        // selected pane but adds nothing to the widget selection.
                        if (found)
                        {
                            if (needClear)
                            {
                                cc.ClearSelection();
                                needClear = false;
                            }
                            cc.AddSelectionWidget(w);
                        }
                    }
                }
            }

			_currentFormChart.Chart.Invalidate();
			_supressAfterSelectionEvent = false;
		}

		/// <summary>
		/// Calls the handler on every node that TreeUtils.GetAllNodes returns, and collects one
		/// result per node in the same order.
		/// </summary>
		private IList DoActionOnAllNodes(HandleTreeNodeDelegate handler, object actionData)
		{
			System.Collections.ObjectModel.Collection<TreeNode> nodes = new System.Collections.ObjectModel.Collection<TreeNode>();
			BelbeNix.Controls.TreeUtils.GetAllNodes(treeView, nodes);
			ArrayList ret = new ArrayList();
			foreach (TreeNode node in nodes)
			{
				ret.Add(handler(node, actionData));
			}

			return ret;
		}

		/// <summary>
		/// Picks the node to select after a deletion: the next sibling, else the previous one, else
		/// the parent. Deleting an only child therefore selects its parent.
		/// </summary>
		private TreeNode GetNextActiveNode(TreeNode node)
		{
			TreeNode ret = node.NextNode != null ? node.NextNode : node.PrevNode;
			if (ret == null)
				ret = node.Parent;

			return ret;
		}

		/// <summary>
		/// Deletes every removable line-type (0) or text (1) widget in one step. It empties the
		/// chart selection, gathers the matching widgets into it from each pane's subtree, then
		/// deletes the selection once.
		/// </summary>
		private void RemoveAllWidgetsWithType(int lineType)
		{
			// Starting from an empty selection ensures that only the gathered widgets are deleted.
			_currentFormChart.Chart.ChartControl.SelectedWidgets.Clear();
			foreach (TreeNode rootNode in treeView.Nodes)
			{
				foreach (TreeNode paneNode in rootNode.Nodes)
				{
					RemoveAll(paneNode, lineType);
				}
			}
			// If nothing matched, DeleteSelection is not called.
			if (_currentFormChart.Chart.ChartControl.SelectedWidgets.Count > 0)
				_currentFormChart.Chart.ChartControl.DeleteSelection();
		}

		/// <summary>
		/// Recursive walk that adds matching widgets to the chart's selected widgets. It recurses
		/// into every node with children, so widgets nested under indicators or other widgets are
		/// checked too.
		/// </summary>
		private void RemoveAll(TreeNode nodes, int lineType)
		{
			foreach (TreeNode node in nodes.Nodes)
			{
				// Widgets that are not Removable are skipped, but their children are still
				// visited.
				if (node.Tag is BelbeNix.Charts.Widgets.Widget && ((BelbeNix.Charts.Widgets.Widget)node.Tag).Removable)
				{
					// Text widgets count only for the text pass; line passes skip them.
					if (node.Tag is BelbeNix.Charts.Widgets.TextWidget)
					{
						if (lineType == 1)
							_currentFormChart.Chart.ChartControl.SelectedWidgets.Add(node.Tag);
					}
					else if (!(node.Tag is BelbeNix.Charts.Widgets.Plot) && lineType == 0 && !(node.Tag is BelbeNix.Charts.Widgets.AlertLineWidget) && !(node.Tag is BelbeNix.Charts.Widgets.AlertSlopeLineWidget))
					{
						// skip all similar widgets that cannot be resized (these has its own delete function
						Cursor cursor = ((BelbeNix.Charts.Widgets.Widget)node.Tag).MoveCursor();
						// Only widgets whose move cursor is null or one of the resize or move-all
						// cursors are gathered in the lines pass.
						if (cursor == null || cursor == Cursors.SizeWE || 
                            cursor == Cursors.SizeAll || cursor == Cursors.SizeNS)
						{	
							_currentFormChart.Chart.ChartControl.SelectedWidgets.Add(node.Tag);
						}
					}
				}
				// Recursion happens after the node's own test, so a parent is added to the
				// selection before its children.
				if (node.Nodes.Count > 0)
					RemoveAll(node, lineType);
			}
		}

		/// <summary>
		/// Deletes what the selected node represents and then selects a neighbouring node. The
		/// chart root cannot be deleted. The overlay node deletes all overlays through the chart
		/// form.
		/// </summary>
		private void DeleteSelection()
		{
			TreeNode selectedNode = treeView.SelectedNode;
			if (selectedNode.Tag is BelbeNix.Charts.Chart)
				return;

			// The next node is taken before anything is removed, while the selected node still has
			// its siblings.
			TreeNode newSelectNode = GetNextActiveNode(selectedNode);
			if (selectedNode != null && selectedNode.Tag != null)
			{
				// A pane node deletes its pane through the chart control.
				if (selectedNode.Tag is BelbeNix.Charts.ChartPane)
				{
					_currentFormChart.Chart.ChartControl.DeletePane((BelbeNix.Charts.Pane)selectedNode.Tag);
				}
				else if (selectedNode.Tag is BelbeNix.Charts.Widgets.Widget && ((BelbeNix.Charts.Widgets.Widget)selectedNode.Tag).Removable)
				{
					// A removable widget that is not already in the chart's selection gets its
					// node added to a new node collection before the check below runs again.
					if (!SameWidget(selectedNode))
                        (new TreeViewNodeCollection(treeView)).Add(selectedNode);

					// Deletion runs only when the widget is in the chart's selection. The chart's
					// whole selection is deleted, which may include other selected widgets.
					if (SameWidget(selectedNode))
					{
						TreeNode parentNode = selectedNode.Parent;
						BelbeNix.Charts.ChartPane emptyPane = null;
						// When the widget sits directly under its pane's node, that pane is
						// remembered, and it is deleted as well if the widget was its last one.
						if (parentNode != null && parentNode.Tag == ((BelbeNix.Charts.Widgets.Widget)selectedNode.Tag).Pane)
							emptyPane = ((BelbeNix.Charts.Widgets.Widget)selectedNode.Tag).Pane;

						_currentFormChart.Chart.ChartControl.DeleteSelection();

						// When the pane goes too, the selection moves to the pane node's neighbour
						// instead of the widget's.
						if (emptyPane != null && emptyPane.Widgets.Count == 0)
						{
							newSelectNode = GetNextActiveNode(parentNode);
							_currentFormChart.Chart.ChartControl.DeletePane(emptyPane);
						}
					}
					else if (_currentFormChart.Chart.isPercentMode)
					{
						// In Percent Comparison Mode a widget that could not be matched to the
						// chart selection is not removed; the method returns before the overlay
						// cleanup.
						System.Windows.Forms.MessageBox.Show(selectedNode.Text + " cannot be removed in Percent Comparison Mode.", "BullCharts Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					}
				}

				// The new node is selected in the tree and also sent to the chart, so both show
				// the same selection after the deletion.
				treeView.SelectedNode = newSelectNode;
                TreeViewNodeCollection tmp = new TreeViewNodeCollection(treeView);
                tmp.Add(newSelectNode);
				this.SetChartSelectedItem(tmp);
			}

            // The overlay node has no Tag, so it skipped the block above and is handled here.
            if (selectedNode.Text == overlayChartText)
            {
                _currentFormChart.DeleteAllNoPrompt();
            }
            // After any deletion, an emptied overlay node is removed and a non-empty one is kept
            // expanded.
            if (this.overlayChartNode != null && this.overlayChartNode.Nodes.Count == 0)
            {
                getPricePaneNode().Nodes.Remove(overlayChartNode);
                overlayChartNode = null;
            }
            else if (this.overlayChartNode != null)
            {
                this.overlayChartNode.Expand();
            }
		}

		/// <summary>
		/// True when the node is a top-level widget node (its parent is not a widget) and its
		/// widget is the chart's only selected widget or one of several selected widgets. Nested
		/// widget nodes always give false.
		/// </summary>
		private bool SameWidget(TreeNode node)
		{
			if (node == null || !(node.Tag is BelbeNix.Charts.Widgets.Widget) || node.Parent == null || node.Parent.Tag is BelbeNix.Charts.Widgets.Widget)
				return false;
			else if (_currentFormChart.Chart.ChartControl.SelectedWidgets.Count == 1 && _currentFormChart.Chart.ChartControl.SelectedWidgets.GetAny() == node.Tag)
				return true;
			else if (_currentFormChart.Chart.ChartControl.SelectedWidgets.Count > 1 && _currentFormChart.Chart.ChartControl.SelectedWidgets.Contains(node.Tag))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Works on the tree's SelectedNode: it finds that node's top widget node and applies
		/// SameWidget to it.
		/// </summary>
		private bool SameTopWidget(TreeNode node)
		{
			TreeNode parentNode = GetTopWidgetNode(this.treeView.SelectedNode);
			return SameWidget(parentNode);
		}

		/// <summary>
		/// Walks up to the root and returns the outermost ancestor whose Tag is a widget. If there
		/// is none, the node itself is returned. A level under a drawing gives the drawing node,
		/// and a plot under an indicator gives the indicator node.
		/// </summary>
		private TreeNode GetTopWidgetNode(TreeNode node)
		{
			TreeNode ret = node;
			while (node.Parent != null)
			{
				node = node.Parent;
				if (node.Tag is BelbeNix.Charts.Widgets.Widget)
					ret = node;
			}

			return ret;
		}

		/// <summary>
		/// Rebuilds the tree while keeping the layout. It saves the state into the chart form,
		/// calls Populate, then restores the saved state.
		/// </summary>
		public void RePopulate()
		{
			if (_currentFormChart != null)
			{
				_currentFormChart.LayerManagerStatus = (LayerManagerSerialiseInfo)this.SerialiseInfo;
			}

			Populate();

			// Only a saved layout with more than one leaf collapses the pane-level nodes and is
			// restored. Otherwise the full expansion left by Populate stays.
			if (_currentFormChart != null && _currentFormChart.LayerManagerStatus != null && _currentFormChart.LayerManagerStatus.LastDisplayLeafNodes.Count > 1)
			{
				foreach (TreeNode tn in treeView.Nodes)
				{
					foreach (TreeNode n in tn.Nodes)
					{
						n.Collapse();
					}
				}

				this.SerialiseInfo = _currentFormChart.LayerManagerStatus;
			}
        }

		/// <summary>
		/// Patches the existing tree to match the chart without rebuilding it. It returns false
		/// only when the tree has no root node for the chart.
		/// </summary>
		public bool Reconcile()
		{
			// While the chart reports Loading or Loaded, reconciling is skipped and counted as
			// success.
			if (_currentFormChart.Chart.Status == BelbeNix.Charts.ChartStatus.Loading || _currentFormChart.Chart.Status == BelbeNix.Charts.ChartStatus.Loaded)
				return true;

			// A reconcile started during a selection sync is skipped, so the sync is not disturbed
			// by nodes changing under it.
			if (_supressAfterSelectionEvent)
				return true;


			_supressAfterSelectionEvent = true;
			bool ret = DoReconcile();
            UpdateButtonStates();
			_supressAfterSelectionEvent = false;
			return ret;
		}

        /// <summary>
        /// Indexes every tagged node by its Tag, then walks the chart's panes, widgets, indicator
        /// children and levels. Each object found takes its node out of the index and refreshes its
        /// text and check state; each object missing from the index gets new nodes. Nodes still
        /// left in the index have no chart object and are removed. For example, a pane shown with A
        /// and B whose chart now holds A and C keeps A, adds C and removes B.
        /// </summary>
        private bool DoReconcile()
        {
            IList allTrees = new ArrayList();
            BelbeNix.Controls.TreeUtils.GetAllNodes(treeView, allTrees);
            // Keys are the chart objects themselves, so a matching object keeps its node, and that
            // node's expansion is kept.
            Hashtable hashtable = new Hashtable();

            foreach (TreeNode node in allTrees)
            {
                if (node.Tag != null)
                    hashtable[node.Tag] = node;
            }

            BelbeNix.Charts.Chart chart = _currentFormChart.Chart;
            // Without a root node for the chart there is nothing to patch, and the caller gets
            // false.
            if (hashtable[chart] == null)
                return false;

            TreeNode chartNode = (TreeNode)hashtable[chart];
            chartNode.Text = chart.Name;
            hashtable.Remove(chart);

            // New panes are appended after the existing pane nodes, not at their index in
            // chart.Panes.
            foreach (BelbeNix.Charts.Pane pane in chart.Panes)
            {
                if (pane is RibbonPane)
                {
                    if (hashtable[pane] == null)
                    {
                        TreeNode newnode = PopulateRibbonPane(chartNode, (RibbonPane)pane);
                        if (newnode != null)
                            newnode.ExpandAll();
                    }
                    else
                    {
                        hashtable.Remove(pane);
                    }
                }
                else if (pane is ChartPane)
                {
                    if (hashtable[pane] == null)
                    {
                        TreeNode newnode = PopulateChartPane(chartNode, (ChartPane)pane);
                        // If PopulateChartPane did not leave an overlay node, one is inserted
                        // under the chart node's first child.
                        if (overlayChartNode == null && pane == _currentFormChart.Chart.PricePane)
                        {
                            overlayChartNode = chartNode.Nodes[0].Nodes.Insert(0, overlayChartText);
                            overlayChartNode.Checked = true;
                        }
                        if (newnode != null)
                            newnode.ExpandAll();
                    }
                    else
                    {
                        if (overlayChartNode == null && pane == _currentFormChart.Chart.PricePane)
                        {
                            overlayChartNode = chartNode.Nodes[0].Nodes.Insert(0, overlayChartText);
                            overlayChartNode.Checked = true;
                        }

                        TreeNode paneNode = (TreeNode)hashtable[pane];
                        hashtable.Remove(pane);
                        BelbeNix.Charts.ChartPane cpane = (BelbeNix.Charts.ChartPane)pane;
                        paneNode.Text = GetChartPaneNodeTitle(cpane);
                        // Pane nodes are reset to having no checkbox each pass.
                        treeView.SetTreeNodeState(paneNode, TreeNodeCheckBoxState.NotCheckable, false);
                        foreach (Widget w in cpane.Widgets)
                        {
                            if (w != null)
                            {
                                if (hashtable[w] == null)
                                {
                                    TreeNode newnode = PopulateWidget(paneNode, w);
                                    if (newnode != null)
                                        newnode.ExpandAll();
                                }
                                else
                                {
                                    TreeNode wt = (TreeNode)hashtable[w];
                                    hashtable.Remove(w);
                                    wt.Text = w.Name;
                                    // Alert lines only have their text refreshed; they keep their
                                    // checkbox-free state.
                                    if (!(w is BelbeNix.Charts.Widgets.AlertLineWidget))
                                    {
                                        treeView.SetTreeNodeState(wt, w.Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, false);
                                        if (w is BelbeNix.Charts.Widgets.IndicatorPlot)
                                        {
                                            BelbeNix.Charts.Widgets.IndicatorPlot ip = (BelbeNix.Charts.Widgets.IndicatorPlot)w;

                                            // Indicator children are reconciled only when the
                                            // indicator holds more than one widget, as
                                            // PopulateIndicatorPlot does. They are matched against
                                            // ip.Widgets.
                                            if (ip.Widgets.Count > 1)
                                            {
                                                foreach (Widget ww in ip.Widgets)
                                                {
                                                    if (hashtable[ww] == null)
                                                    {
                                                        TreeNode newnode = PopulateWidget(wt, ww);
                                                        if (newnode != null)
                                                            newnode.ExpandAll();
                                                    }
                                                    else
                                                    {
                                                        TreeNode ct = (TreeNode)hashtable[ww];
                                                        hashtable.Remove(ww);
                                                        ct.Text = ww.Name;
                                                        treeView.SetTreeNodeState(ct, ww.Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, false);
                                                    }
                                                }
                                            }
                                        }
                                        else if (w is BelbeNix.Charts.Widgets.IPropertyLevels)
                                        {
                                            IPropertyLevels ipl = (BelbeNix.Charts.Widgets.IPropertyLevels)w;
                                            if (ipl != null)
                                            {
                                                // New levels are appended to the widget's node;
                                                // existing ones are retitled using the widget's
                                                // LevelCategory and get their checkbox refreshed.
                                                if (ipl.LevelCollection != null && ipl.LevelCollection.Count > 0)
                                                {
                                                    foreach (LevelItem li in ipl.LevelCollection)
                                                    {
                                                        if (hashtable[li] == null)
                                                        {
                                                            PopulateLevel(wt, li);
                                                        }
                                                        else
                                                        {
                                                            TreeNode ct = (TreeNode)hashtable[li];
                                                            hashtable.Remove(li);
                                                            ct.Text = li.ToString(ipl.LevelCategory);
                                                            treeView.SetTreeNodeState(ct, li.Visible ? TreeNodeCheckBoxState.CheckedNormal : TreeNodeCheckBoxState.Unchecked, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The remaining nodes are copied out of the table first and then detached from their
            // parents. The overlay node has no Tag and is never in the table.
            object[] trash = new object[hashtable.Keys.Count];
            hashtable.Values.CopyTo(trash, 0);
            foreach (TreeNode node in trash)
            {
                if (node.Parent != null && node.Parent.Nodes.Contains(node))
                    node.Parent.Nodes.Remove(node);
            }

            // As in Populate, an emptied overlay node is removed and a non-empty one is expanded.
            if (overlayChartNode.Nodes.Count == 0)
            {
                getPricePaneNode().Nodes.Remove(overlayChartNode);
                overlayChartNode = null;
            }
            else
            {
                overlayChartNode.Expand();
            }
            
            return true;
        }

        /// <summary>
        /// Searches the direct children of each chart root for the node tagged with the current
        /// chart's price pane. It returns null if there is no such node.
        /// </summary>
        private TreeNode getPricePaneNode()
        {
            foreach (TreeNode chartNode in this.treeView.Nodes)
            {
                if (chartNode.Tag is BelbeNix.Charts.Chart)
                {
                    foreach (TreeNode paneNode in chartNode.Nodes)
                    {
                        if (paneNode.Tag == this._currentFormChart.Chart.PricePane)
                        {
                            return paneNode;
                        }
                    }
                }
            }
            return null;
        }

        private void RefreshStatus()
		{
			treeView.RefreshTreeNodeStatus();
		}

		/// <summary>
		/// True for any widget except alert lines. Alert lines are listed without checkboxes and
		/// are left out of visibility toggles.
		/// </summary>
		private bool IsNonAlertlineWidget(object obj)
		{
			return (obj is Widget && !(obj is AlertLineWidget));
		}

		/// <summary>
		/// Disposing components also disposes the tree view, image lists and timers created inside
		/// it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerManager));
			this.treeImages = new System.Windows.Forms.ImageList(this.components);
			this.timerExpand = new System.Windows.Forms.Timer(this.components);
			this.timerCollapse = new System.Windows.Forms.Timer(this.components);
			this.StateImageList = new System.Windows.Forms.ImageList(this.components);
			this.btnDelete = new DevComponents.DotNetBar.ButtonItem();
			this.btnRemoveAllLines = new DevComponents.DotNetBar.ButtonItem();
			this.btnRemoveAllTexts = new DevComponents.DotNetBar.ButtonItem();
			this.barButtons = new DevComponents.DotNetBar.Bar();
			this.btnShowHideChart = new DevComponents.DotNetBar.ButtonItem();
			this.btnShowHideIndicator = new DevComponents.DotNetBar.ButtonItem();
			this.btnShowHideTools = new DevComponents.DotNetBar.ButtonItem();
			this.btnShowAll = new DevComponents.DotNetBar.ButtonItem();
			this.btnProperty = new DevComponents.DotNetBar.ButtonItem();
			this.treePanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.barButtons)).BeginInit();
			this.SuspendLayout();
			// 
			// treeImages
			// 
			this.treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImages.ImageStream")));
			this.treeImages.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.treeImages.Images.SetKeyName(0, "swing_line.bmp");
			this.treeImages.Images.SetKeyName(1, "chart.bmp");
            this.treeImages.Images.SetKeyName(2, "Pane.ico");
			this.treeImages.Images.SetKeyName(3, "delete.bmp");
			this.treeImages.Images.SetKeyName(4, "properties.bmp");
			this.treeImages.Images.SetKeyName(5, "indicator.ico");
			this.treeImages.Images.SetKeyName(6, "drawingTools.ico");
			// 
			// timerExpand
			// 
			this.timerExpand.Interval = 1600;
			// 
			// timerCollapse
			// 
			this.timerCollapse.Interval = 1600;
			// 
			// StateImageList
			// 
			this.StateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StateImageList.ImageStream")));
			this.StateImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.StateImageList.Images.SetKeyName(0, "");
			this.StateImageList.Images.SetKeyName(1, "");
			this.StateImageList.Images.SetKeyName(2, "");
			this.StateImageList.Images.SetKeyName(3, "");
			// 
			// btnDelete
			// 
			this.btnDelete.ImageIndex = 3;
			this.btnDelete.Name = "btnDelete";
            this.btnDelete.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnRemoveAllLines,
            this.btnRemoveAllTexts});
			this.btnDelete.Text = "Delete";
			this.btnDelete.Tooltip = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnRemoveAllLines
			// 
			this.btnRemoveAllLines.Name = "btnRemoveAllLines";
			this.btnRemoveAllLines.Text = "Remove All Lines";
			this.btnRemoveAllLines.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnRemoveAllTexts
			// 
			this.btnRemoveAllTexts.Name = "btnRemoveAllTexts";
			this.btnRemoveAllTexts.Text = "Remove All Texts";
			this.btnRemoveAllTexts.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// barButtons
			// 
			this.barButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.barButtons.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.barButtons.Images = this.treeImages;
			this.barButtons.IsMaximized = false;
            this.barButtons.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnShowHideChart,
            this.btnShowHideIndicator,
            this.btnShowHideTools,
            this.btnShowAll,
            this.btnProperty,
            this.btnDelete});
			this.barButtons.Location = new System.Drawing.Point(0, 0);
			this.barButtons.Name = "barButtons";
			this.barButtons.RoundCorners = false;

			this.barButtons.Size = new System.Drawing.Size(200, 25);

			this.barButtons.Stretch = true;
			this.barButtons.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
			this.barButtons.TabIndex = 2;
			this.barButtons.TabStop = false;
			this.barButtons.Text = "Layer Tools";
			// 
			// btnShowHideChart
			// 
			this.btnShowHideChart.ImageIndex = 1;
			this.btnShowHideChart.Name = "btnShowHideChart";
			this.btnShowHideChart.Text = "Chart";
			this.btnShowHideChart.Tooltip = "Chart";

			this.btnShowHideChart.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnShowHideIndicator
			// 
			this.btnShowHideIndicator.ImageIndex = 5;
			this.btnShowHideIndicator.Name = "btnShowHideIndicator";
			this.btnShowHideIndicator.Text = "Indicators";
			this.btnShowHideIndicator.Tooltip = "Indicators";
			this.btnShowHideIndicator.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnShowHideTools
			// 
			this.btnShowHideTools.ImageIndex = 6;
			this.btnShowHideTools.Name = "btnShowHideTools";
			this.btnShowHideTools.Text = "Tools";
			this.btnShowHideTools.Tooltip = "Drawing Tools";
			this.btnShowHideTools.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnShowAll
			// 
			this.btnShowAll.Name = "btnShowAll";
			this.btnShowAll.Text = "Show All";
			this.btnShowAll.Tooltip = "Show All";
			this.btnShowAll.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// btnProperty
			// 
			this.btnProperty.ImageIndex = 4;
			this.btnProperty.Name = "btnProperty";
			this.btnProperty.Text = "Properties...";
			this.btnProperty.Tooltip = "Properties...";
			this.btnProperty.Click += new System.EventHandler(this.DNB_ItemClick);
			// 
			// treePanel
			// 
			this.treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treePanel.Location = new System.Drawing.Point(0, 25);
			this.treePanel.Name = "treePanel";
			this.treePanel.Size = new System.Drawing.Size(200, 287);
			this.treePanel.TabIndex = 3;
			// 
			// LayerManager
			// 

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treePanel);
			this.Controls.Add(this.barButtons);
			this.Name = "LayerManager";
			this.Size = new System.Drawing.Size(200, 312);
			((System.ComponentModel.ISupportInitialize)(this.barButtons)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
