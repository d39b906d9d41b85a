/*
 * Builds the DotNetBar menus and toolbars of the MDI main form. SetupItems stores the form, then
 * fills the action menus, the drawing-widget toolbar and menus, and the view and scheme lists; the
 * watch-list methods rebuild their menus when called. Every entry made through AddItem sends its
 * Click to the stored form's dotNetBarManager_ItemClick, so SetupItems must run before any other
 * populate method, and the form tells entries apart by their Name or Tag. Each instance carries a
 * pending-separator flag that AddBreak sets and the next AddItem consumes, so the order of calls
 * decides where group lines fall.
 */
namespace BelbeNix.ChartsFramework.Helpers
{
	using System;
	using System.Windows.Forms;
	using DevComponents.DotNetBar;
	using BelbeNix;
	using BelbeNix.Common;
	
	public class DotNetBar
	{
		/// <summary>
		/// Shared by all instances. SetupItems sets it, and entries built through AddItem and the
		/// watch-list menus subscribe their Click to this form, so it must be set before those
		/// methods run.
		/// </summary>
		private static FormMDI formMdi = null;
		/// <summary>
		/// ImageIndex values for folder and group entries in the tree-form watch list menu.
		/// </summary>
		private int imageIndex_WatchListFolder = 168;
		private int imageIndex_WatchListGroup = 171;
		/// <summary>
		/// Pending separator: AddBreak sets it, and the next AddItem call gives its item BeginGroup
		/// and clears it, whatever parent that item goes under.
		/// </summary>
		private bool _nextIsHr = false;
		/// <summary>
		/// Static counter used to build the WatchList names of tree-form entries. No method in this
		/// class resets it, so names keep counting up across calls and instances.
		/// </summary>
		private static int index = 0;
		
		/// <summary>
		/// Stores the form in the static field first, then uses one helper instance for every step,
		/// so the separator flag carries from one step to the next. Each action menu name is looked
		/// up in the manager and then in the context menu bar; a name found in neither is skipped.
		/// </summary>
		public static void SetupItems(DotNetBarManager dnbManager, ContextMenuBar contextMenuBar, FormMDI form)
		{
			formMdi = form;			
			DotNetBar dnbHelper = new DotNetBar();
			dnbHelper.PopulateActionsMenu("MdiMenuActions", dnbManager, contextMenuBar);	
			dnbHelper.PopulateActionsMenu("MdiFileNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupChartNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupBrowserNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupScanNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupRibbonNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupSymbolListNew", dnbManager, contextMenuBar);	
			dnbHelper.PopulateActionsMenu("PopupSearchListNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupAlertListNew", dnbManager, contextMenuBar);
			dnbHelper.PopulateActionsMenu("PopupAlertListFormNew", dnbManager, contextMenuBar);
            			
			// The toolbar gets its groups directly on the bar. The form's Insert menu also
			// registers copies with the manager, and the chart popup does neither.
			dnbHelper.PopulateWidgetsMenu(dnbManager.Bars["barLineStudies"], null);
			dnbHelper.PopulateWidgetsMenu(dnbManager.GetItem("FormMenuInsert", true), dnbManager);
			dnbHelper.PopulateWidgetsMenu(dnbManager.GetItem("PopupChartInsert", true), null);
			
			dnbHelper.PopulateViewListInWatchlistFormat(dnbManager);
			dnbHelper.PopulateSchemeListInWatchlistFormat(dnbManager);
		}

		/// <summary>
		/// Rebuilds only the view list, using a fresh helper; formMdi must already have been set by
		/// SetupItems.
		/// </summary>
		public static void RePopulateViewListInWatchlistFormat(DotNetBarManager dnbManager)
		{
			DotNetBar dnbHelper = new DotNetBar();
			dnbHelper.PopulateViewListInWatchlistFormat(dnbManager);
		}

		/// <summary>
		/// Clears and refills the CurrentSchemeItem sub-menu from the scheme file list, and does
		/// nothing if the manager has no such item. These entries get no Click handler here, and
		/// each is named DynamicWatchlistScheme followed by the scheme name.
		/// </summary>
		public void PopulateSchemeListInWatchlistFormat(DotNetBarManager dnb)
		{
			ButtonItem item = (ButtonItem)dnb.GetItem("CurrentSchemeItem");
			if(item != null)
			{
				item.SubItems.Clear();

				foreach(string scheme in BellaTor.Library.FileUtils.getList(BellaTor.Library.FileUtils.FileType.Scheme))
				{
					ButtonItem schemeItem = new ButtonItem();
					schemeItem.Name = "DynamicWatchlistScheme" + scheme;
					schemeItem.Text = scheme;
					item.SubItems.Add(schemeItem);
				}
			}
		}
		

		/// <summary>
		/// Same rebuild for CurrentViewItem, but with no null check, so the item must exist. A
		/// customise entry is appended last behind a separator: with views A and B the sub-menu
		/// reads A, B, then the customise entry.
		/// </summary>
		public void PopulateViewListInWatchlistFormat(DotNetBarManager dnb)
		{
			ButtonItem item = (ButtonItem)dnb.GetItem("CurrentViewItem");
			item.SubItems.Clear();
			
			foreach(string view in BellaTor.Library.FileUtils.getList(BellaTor.Library.FileUtils.FileType.View))
			{
				ButtonItem viewItem = new ButtonItem();
				viewItem.Name = "DynamicWatchlistView" + view;
				viewItem.Text = view;
				item.SubItems.Add(viewItem);
			}

			ButtonItem customizeItem = new ButtonItem("DynamicWatchlistViewCustomize", "Customise Current View...");
			customizeItem.BeginGroup = true;
			item.SubItems.Add(customizeItem);
		}

		/// <summary>
		/// Appends the full action menu to one named item: the new-window commands, then the web
		/// report sub-menus, then symbol search. The cast assumes the item found is a ButtonItem.
		/// </summary>
		public void PopulateActionsMenu(string itemName, DotNetBarManager dnb, ContextMenuBar contextMenu)
		{
		    ButtonItem item = (ButtonItem)dnb.GetItem(itemName);
		    if (item == null)
		        item = (ButtonItem)contextMenu.GetItem(itemName);

		    if (item == null)
                return;
						
			// Only the File New menu gets the prompting chart command with Ctrl+N; the popup menus
			// use the plain MdiNewChart name.
			if (item.Name == "MdiFileNew")
				AddItem(item, "Chart", "MdiNewChartPrompt", 137, "Chart", eShortcut.CtrlN); 
			else
				AddItem(item, "Chart", "MdiNewChart", 137, "Chart");

            AddItem(item, "WatchList", "MdiWatchList", 171, "WatchList");		
			AddItem(item, "BullScan","MdiMarketScan",178, "BullScan");	
			AddItem(item, "Alert","MdiAlertSetAlert", 192, "Add New Alert");
			// This break makes the Prices sub-menu start a new group.
			AddBreak();
			
			
			// ----------------------------------------
			// PRICES
			// ----------------------------------------
			ButtonItem prices = AddItem(item, "Prices", "WebMenuPricing", -1, null);
			AddWebItem(prices, "Market Depth", "WebMarketDepth", 97, true, "Market Depth", dnb);
			AddWebItem(prices, "Trades Ticker",	"WebTradesTicker", 106, false, "Trades Ticker", dnb);
			AddWebItem(prices, "Course Of Trades", "WebLatestTrades", 106, false, "Course Of Trades", dnb);
			AddWebItem(prices, "Trade &Summary", "WebTradeSummary", 107, false, "Trade Summary", dnb);
			AddWebItem(prices, "Historical", "WebHistorical", 95, false, "Historical", dnb);
			AddWebItem(prices, "Range Report", "WebRangeReport", 152, false, "Range Report", dnb);
			AddBreak();
			AddWebItem(prices, "Online Portfolios", "WebPortfolios", 102, true, "Online Portfolios", dnb);		
			
			// ----------------------------------------
			// NEWS
			// ----------------------------------------
			ButtonItem news = AddItem(item, "News", "WebMenuNews", -1, null);
			AddWebItem(news, "Quick News Search", "WebNewsSearch", 101, true, "Quick News Search", dnb);
			AddWebItem(news, "News Desk", "WebNewsDesk", 100, true, "News Desk", dnb);
		
			
			// ----------------------------------------
			// MARKET VIEW
			// ----------------------------------------	
			ButtonItem mktView = AddItem(item, "&Market View", "WebMenuMarketView", -1, null);
			AddWebItem(mktView, "Market &Scan", "WebMarketScan", 123, true, "Market Scan", dnb);
			AddWebItem(mktView, "Indices", "WebIndices", 111, true, "Indices", dnb);
			AddWebItem(mktView, "52 Week High/&Low", "WebYearHighsLows", 91, false, "52 Week High/Low", dnb);
			AddWebItem(mktView, "Pre-Open Alert", "WebPreOpenAlert", 122, false, "Pre-Open Alert", dnb);
			AddWebItem(mktView, "Market Summary", "WebMarketSummary", 125, false, "Market Summary", dnb);
			AddWebItem(mktView, "Market History", "WebMarketHistory", 98, false, "Market History", dnb);
			AddWebItem(mktView, "Advances/Declines", "WebAdvancesDeclines", 92, false, "Advances/Declines", dnb);
			AddBreak();			
			AddWebItem(mktView, "Market Map", "WebMarketMap", 119, true, "Market Map", dnb);
			AddWebItem(mktView, "Market Scatter", "WebScatter", 176, true, "Market Scatter", dnb);
			AddWebItem(mktView, "Market P&yramid", "WebMarketPyramid", 99, false, "Market Pyramid", dnb);
			AddWebItem(mktView, "GICS Sectors", "WebGicsSectors", 96, false, "GICS Sectors", dnb);
			AddWebItem(mktView, "Sector Performance", "WebSectorPerformance", 96, false, "Sector Performance", dnb);
			AddBreak();
			AddWebItem(mktView, "World Summary", "WebWorldSummary", 109, true, "World Summary", dnb);
			AddWebItem(mktView, "World Indices", "WebWorldIndices", 120, false, "World Indices", dnb);
			AddWebItem(mktView, "Exchange Rates", "WebExchangeRates", 93, false, "Exchange Rates", dnb);
			AddWebItem(mktView, "Cross Rates", "WebCrossRates", 94, false, "Cross Rates", dnb);
							
			
			// ----------------------------------------
			// REPORTS
			// ----------------------------------------	
			ButtonItem reports = AddItem(item, "Reports", "WebMenuReports", -1, null);
			AddWebItem(reports, "New Issues", "WebNewIssues", 127, false, "New Issues", dnb);
			AddWebItem(reports, "Recent Issues", "WebRecentIssues", 128, false, "Recent Issues", dnb);
			AddWebItem(reports, "Upcoming Dividends", "WebUpcomingDividends", 130, true, "Upcoming Dividends", dnb);
			AddWebItem(reports, "Suspended Securities", "WebSuspendedSecurities", 105, false, "Suspended Securities", dnb);
			AddWebItem(reports, "Interest Securities", "WebInterestSecurities", 116, false, "Interest Securities", dnb);
			AddWebItem(reports, "Company Name Changes", "WebCompanyName", 104, false, "Company Name Changes", dnb);
			AddWebItem(reports, "Property Trusts", "WebPropertyTrusts", 153, false, "Property Trusts", dnb);
			
			
			// ----------------------------------------
			// SECURITY
			// ----------------------------------------
			ButtonItem security = AddItem(item, "S&ecurity", "WebMenuSecurity", -1, null);
			AddWebItem(security, "Security Summary", "WebSecuritySummary", 103, true, "Security Summary", dnb);
			AddBreak();
			AddWebItem(security, "Tax Report", "WebTaxReport", 129, false, "Tax Report", dnb);
			AddWebItem(security, "Dividends", "WebDividends", 126, true, "Dividends", dnb);
			
			
			// ----------------------------------------
			// DERIVATIVES
			// ----------------------------------------
			ButtonItem derivatives = AddItem(item, "Derivatives", "WebMenuDerivatives", -1, null);
			AddWebItem(derivatives, "Options Report", "WebOptionsReport", 112, false, "Options Report", dnb);
			AddWebItem(derivatives, "Warrants Report", "WebWarrantsReport", 113, false, "Warrants Report", dnb);
			AddWebItem(derivatives, "Covered Calls (&ITM)", "WebCoveredCallsITM", 155, false, "Covered Calls (ITM)", dnb);
			AddWebItem(derivatives, "Covered Calls (O&TM)", "WebCoveredCallsOTM", 156, false, "Covered Calls (OTM)", dnb);
			AddWebItem(derivatives, "Option &Calculator", "WebOptionCalculator", 154, false, "Option Calculator", dnb);
			AddWebItem(derivatives, "Payoff Diagram", "WebPayoffDiagram", 164, true, "Payoff Diagram", dnb);		
			// This pending break is taken by the next item added, the Symbol Search sub-menu.
			AddBreak();
			
			
			// ----------------------------------------
			// SYMBOL SEARCH
			// ----------------------------------------
			ButtonItem symb = AddItem(item, "Symbol Search", "SymbolSearch", -1, null);
			AddWebItem(symb, "Quick Symbol Search", "MdiQuickSearchManager", 121, true, "Quick Symbol Search", dnb);
			AddWebItem(symb, "Online Symbol Search", "WebSymbolSearch", -1, true, "Online Symbol Search", dnb);
						
			
		}
		
	
		/// <summary>
		/// Builds the drawing-widget groups under either a toolbar Bar or a ButtonItem. In a
		/// toolbar group, the widget passed with selected true becomes the group's face. Nothing is
		/// built for a null parent, which covers GetItem finding nothing.
		/// </summary>
		public void PopulateWidgetsMenu(object parent, DotNetBarManager dnb)
		{
			if (parent == null)
				return;

			ButtonItem expertPaintItem = null;
			ButtonItem parentItem = parent as ButtonItem;
			string groupStr = "ChartWidgets";

			// On a toolbar the group buttons are named WidgetGroupLines and so on; in menus they
			// are ChartWidgetsLines and so on.
			if (parent is DevComponents.DotNetBar.Bar)
			{
				groupStr = "WidgetGroup";
			}
			else if ((parentItem != null) && (parentItem.Name == "FormMenuInsert"))
			{				
				// The Insert menu's last entry is taken off and re-added after the widgets so it
				// stays last; this needs the menu to have at least one sub-item.
				expertPaintItem = (ButtonItem)parentItem.SubItems[parentItem.SubItems.Count - 1];					
				parentItem.SubItems.RemoveAt(parentItem.SubItems.Count - 1);	
			}
			
			object parent2 = parent;
			// With a ButtonItem parent the Line group itself starts a new group. With a Bar
			// parent, AddWidgetGroup skips AddItem, so the flag is consumed by Line Interval
			// inside the group instead.
			AddBreak();
			
			ButtonItem g1 = AddWidgetGroup(parent2, "&Line", groupStr + "Lines");
			AddWidget(g1, "Line Interval", "WidgetLineInterval", 36, dnb, true);
			AddWidget(g1, "Line Ray", "WidgetLineRay", 38, dnb);
			AddWidget(g1, "Infinite Line", "WidgetLineInfinite", 35, dnb);
			AddWidget(g1, "Vertical Line", "WidgetLineVert", 40, dnb);
			AddWidget(g1, "Horizontal Line", "WidgetLineHorz", 34, dnb);
			AddWidget(g1, "Cross Hair", "WidgetLineCrossHair", 148, dnb);
			AddWidget(g1, "Parallel Lines", "WidgetLineParallel", 37, dnb);
			AddWidget(g1, "Semi-Log Line", "WidgetLineSemiLog", 39, dnb);
			AddWidget(g1, "Trend Band", "WidgetLineTrendBand", 175, dnb);			
			AddWidget(g1, "Swing Trend Band", "WidgetSwingTrendBand", "Swing Trend Band (right-hand click or double-click to end)", 186, dnb, false);
			AddWidget(g1, "Swing Trendline", "WidgetSwingLine", "Swing Trendline (right-hand click or double-click to end)", 185, dnb, false);
			
			ButtonItem g2 = AddWidgetGroup(parent2, "S&hape", groupStr + "Shapes");
			AddWidget(g2, "Rectangle", "WidgetRectangle", 47, dnb, true);
			AddWidget(g2, "Ellipse", "WidgetEllipse", 25, dnb);
			AddWidget(g2, "Triangle", "WidgetTriangle", 60, dnb);
			AddWidget(g2, "Sine Wave", "WidgetSineWave", 51, dnb);			
			AddWidget(g2, "Parabola", "WidgetParabola", 149, dnb);
			AddWidget(g2, "Half Ellipse", "WidgetEllipseHalf", 182, dnb);
			AddWidget(g2, "Quarter Ellipse", "WidgetEllipseQuarter", 39, dnb);
						
			ButtonItem g3 = AddWidgetGroup(parent2, "&Fibonacci", groupStr + "Fibonacci");			
			AddWidget(g3, "Fibonacci Arcs", "WidgetFibArcs", 26, dnb, true);
			AddWidget(g3, "Fibonacci Fan", "WidgetFibFan", 27, dnb);
			AddWidget(g3, "Fibonacci Retracement", "WidgetFibRetracement", 28, dnb);
			AddWidget(g3, "Fibonacci Time Zones", "WidgetFibTimeZones", 29, dnb);
			AddWidget(g3, "Fibonacci Circles", "WidgetFibCircles", 19, dnb);
			AddWidget(g3, "Fibonacci Spiral", "WidgetFibSpiral", 53, dnb);
			AddWidget(g3, "Fischer's Ellipse", "WidgetFischersEllipse", 24, dnb);			
			
			ButtonItem g4 = AddWidgetGroup(parent2, "&Gann", groupStr + "Gann");			
			AddWidget(g4, "Gann Fan", "WidgetGannFan", 31, dnb, true);
			AddWidget(g4, "Gann Line", "WidgetGannLine", 38, dnb);
			AddWidget(g4, "Gann Square", "WidgetGannSquare", 30, dnb);
			AddWidget(g4, "Gann Grid", "WidgetGannGrid", 32, dnb);
			AddWidget(g4, "Gann Retracement", "WidgetGannRetracement", 28, dnb);
			AddWidget(g4, "Gann Angle", "WidgetGannAngle", 157, dnb);
			
			ButtonItem g5 = AddWidgetGroup(parent2, "&Data Tools", groupStr + "DataTools");						
			AddWidget(g5, "Range Info", "WidgetRangeInfo", 46, dnb);
			// Here the second widget is the selected one, so a toolbar group shows Compound Candle
			// rather than Range Info.
			AddWidget(g5, "Compound Candle", "WidgetCompoundCandle", 18, dnb, true);			
			AddWidget(g5, "Quadrant Levels", "WidgetQuadrantLevels", 44, dnb);
			AddWidget(g5, "Tirone Levels", "WidgetTironeLevels", 59, dnb);
						
			ButtonItem g6 = AddWidgetGroup(parent2, "R&egression", groupStr + "Regression");			
			AddWidget(g6, "Linear Regression", "WidgetLinearRegression", 41, dnb, true);
			AddWidget(g6, "Raff Regression", "WidgetRaffRegression", 45, dnb);
			AddWidget(g6, "Standard Deviation Channel", "WidgetStdDevChannel", 54, dnb);
			AddWidget(g6, "Standard Error Channel", "WidgetStdErrChannel", 55, dnb);
			
			ButtonItem g7 = AddWidgetGroup(parent2, "&Rulers", groupStr + "Rulers");			
			AddWidget(g7, "Time Ruler", "WidgetTimeRuler", 48, dnb, true);
			AddWidget(g7, "Value Ruler", "WidgetValueRuler", 50, dnb);
			AddWidget(g7, "Percent Ruler", "WidgetPercentRuler", 49, dnb);
			AddWidget(g7, "Trend Ruler", "WidgetTrendRuler", 183, dnb);
						
			// The doubled ampersand shows as one literal ampersand in the caption.
			ButtonItem g8 = AddWidgetGroup(parent2, "&Price && Time", groupStr + "PriceTime");			
			AddWidget(g8, "Time Extension", "WidgetTimeExtension", 57, dnb, true);
			AddWidget(g8, "Price Extension", "WidgetPriceExtension", 43, dnb);
			AddWidget(g8, "Time Retracement", "WidgetTimeRetracement", 58, dnb);
			AddWidget(g8, "Price Retracement", "WidgetPriceRetracement", 28, dnb);
			AddWidget(g8, "Price Time Label", "WidgetPriceTimeLabel", 42, dnb);
			AddWidget(g8, "Time Series", "WidgetTimeSeries", 29, dnb);
										
			ButtonItem g9 = AddWidgetGroup(parent2, "&Cycles", groupStr + "Cycles");			
			AddWidget(g9, "Cycle Lines", "WidgetCycleLines", 23, dnb, true);
			AddWidget(g9, "Single Cycle", "WidgetSingleCycle", 21, dnb);
			AddWidget(g9, "Cycle Analysis", "WidgetCycleAnalysis", 22, dnb);
			
			ButtonItem g10 = AddWidgetGroup(parent2, "&Miscellaneous", groupStr + "Misc");			
			AddWidget(g10, "Andrews' Pitchfork", "WidgetAndrewsPitchfork", 16, dnb, true);
			AddWidget(g10, "Count Back Lines", "WidgetCountBackLines", 20, dnb);
			AddWidget(g10, "Speed Resistance Lines", "WidgetSpeedResistanceLines", 52, dnb);
			AddWidget(g10, "Wormald Triangle", "WidgetWormaldTriangle", 139, dnb);
			
			ButtonItem g11 = AddWidgetGroup(parent2, "Alert", groupStr + "Alert");			
			AddWidget(g11, "Alert", "WidgetAlert", 192, dnb, true);	
			AddWidget(g11, "Alert Trend Line", "WidgetSlopeLineAlert", 198, dnb);	
						
			// Icon and Text sit directly on the parent rather than inside a group.
			AddWidgetTop(parent2, "Icon", "WidgetIcon", 33, dnb);
			AddWidgetTop(parent2, "Text Tool", "WidgetText", 56, dnb);
			
			if (expertPaintItem != null)
			{
				parentItem.SubItems.Add(expertPaintItem);
			}
		}

		/// <summary>
		/// Rebuilds parent as a flat, sorted list of watch list groups. Each element must be a
		/// WatchListGroup, and Array.Sort orders them by that type's IComparable. An empty list
		/// leaves parent cleared and disabled.
		/// </summary>
		public void PopulateAddToWatchListMenu(ButtonItem parent, System.Collections.IList watchLists)
		{
			if (parent == null)
				return;

			parent.SubItems.Clear();
			
			if (watchLists.Count == 0)
			{
				parent.Enabled = false;
				return;
			}

			parent.Enabled = true;
			WatchListGroup[] sortedGroupNames = new WatchListGroup[watchLists.Count];
			for(int i = 0; i < watchLists.Count; i++)
			{
				sortedGroupNames[i] = (WatchListGroup)watchLists[i];
			}
			Array.Sort(sortedGroupNames);

			// This local counter hides the static one, so names here restart at WatchList0 on
			// every call.
			int index = 0;
			foreach(WatchListGroup watchListGroup in sortedGroupNames)
			{
				ButtonItem menuItem = new ButtonItem("WatchList" + index.ToString(), watchListGroup.Name);
				menuItem.Click += new EventHandler(formMdi.dotNetBarManager_ItemClick);
				// The Tag carries the group to the shared click handler.
				menuItem.Tag = watchListGroup;
				parent.SubItems.Add(menuItem);
				index++;
			}
		}

		/// <summary>
		/// Tree form: disables parent when the node has no direct children; otherwise it flattens
		/// the tree under the node, starting at level zero.
		/// </summary>
		public void PopulateAddToWatchListMenu(ButtonItem parent, System.Windows.Forms.TreeNode node)
		{
			if (parent == null)
				return;

			parent.SubItems.Clear();
			
			if (node.Nodes.Count == 0)
			{
				parent.Enabled = false;
				return;
			}
			
			parent.Enabled = true;
			PopulateAddToWatchListMenu(parent, node, 0);
		}

		/// <summary>
		/// Recursively adds the node's children under the same parent, indenting names by six
		/// spaces per level. A folder becomes a bold, disabled header followed at once by its own
		/// contents, and a group becomes a clickable entry tagged with the group. Children with any
		/// other Tag are skipped along with their subtrees. A folder F holding group G gives F,
		/// then six spaces and G.
		/// </summary>
		public void PopulateAddToWatchListMenu(ButtonItem parent, System.Windows.Forms.TreeNode node, int level)
		{
			if (parent == null)
				return;

			string prefix = "";
			for (int i = 0; i < level; i++)
			{
				prefix += "      ";
			}

			foreach (TreeNode childNode in node.Nodes)
			{
				if (childNode.Tag is WatchListFolder)
				{					
					ButtonItem folder = new ButtonItem("WatchList" + index.ToString(), prefix + ((WatchListFolder)childNode.Tag).Name);
					folder.ImageIndex = this.imageIndex_WatchListFolder;
					folder.FontBold = true;						
					folder.Enabled = false;
					parent.SubItems.Add(folder);
					index++;
					PopulateAddToWatchListMenu(parent, childNode, level + 1);
				}
				else if (childNode.Tag is WatchListGroup)
				{
					ButtonItem file = new ButtonItem("WatchList" + index.ToString(), prefix + ((WatchListGroup)childNode.Tag).Name);
					file.Click += new EventHandler(formMdi.dotNetBarManager_ItemClick);					
					file.ImageIndex =this.imageIndex_WatchListGroup;     						
					file.Tag = childNode.Tag;
					parent.SubItems.Add(file);
					index++;
				}
			}
		}

		/// <summary>
		/// Only records the request; the separator appears on whatever item AddItem creates next.
		/// </summary>
		private void AddBreak()
		{
			_nextIsHr = true;
		}

		/// <summary>
		/// Adds a web report entry under parent in the Web Reports category; showIcon false forces
		/// text only. When a manager is given, a copy is also registered with it. Any exception
		/// from that registration is discarded, so the entry under parent stays in place.
		/// </summary>
		private ButtonItem AddWebItem(ButtonItem parent, string text, string name, int imageIndex, bool showIcon, string toolTip, DotNetBarManager dnb)
		{				
			ButtonItem i = AddItem(parent, text, name, imageIndex, toolTip);
			i.Category = "Web Reports";
			if (!showIcon)
				i.ButtonStyle = eButtonStyle.TextOnlyAlways;

			try
			{
				if (dnb != null)
					dnb.Items.Add(i.Copy());
			}
			catch {}
			
			return i;
		}

		/// <summary>
		/// On a Bar the group is a bare named button with no text, filled in later by its selected
		/// widget. Under a ButtonItem it is an ordinary sub-menu made through AddItem, so it also
		/// takes any pending separator.
		/// </summary>
		private ButtonItem AddWidgetGroup(object parent, string text, string name)
		{
			if (parent is DevComponents.DotNetBar.Bar)
			{
				ButtonItem item = new ButtonItem(name);
				item.ImageFixedSize = Utils.imageFixedSize;
				((DevComponents.DotNetBar.Bar)parent).Items.Add(item);				
				return item;
			}

			return AddItem((ButtonItem)parent, text, name, -1, "");				
		}

		/// <summary>
		/// Adds one widget in the Line Studies category. When selected is true and the group's own
		/// parent is not a ButtonItem, as for a group on a Bar, the group button takes this
		/// widget's text, tooltip and image. Menu groups keep their own captions.
		/// </summary>
		private ButtonItem AddWidget(ButtonItem parent, string text, string name, string tooltip, int imageIndex, DotNetBarManager dnb, bool selected)
		{
			ButtonItem item = AddItem(parent, text, name, imageIndex, tooltip);
			item.Category = "Line Studies";

			if (selected && !(parent.Parent is ButtonItem))
			{
				parent.Text = text;
				parent.Tooltip = tooltip;
				parent.ImageIndex = imageIndex;
			}
			
			if (dnb != null)
				dnb.Items.Add(item.Copy());

			return item;
		}

		/// <summary>
		/// The tooltip defaults to the text with mnemonic ampersands removed.
		/// </summary>
		private ButtonItem AddWidget(ButtonItem parent, string text, string name, int imageIndex, DotNetBarManager dnb, bool selected)
		{
			return AddWidget(parent, text, name, text.Replace("&", ""), imageIndex, dnb, selected);
		}

		private ButtonItem AddWidget(ButtonItem parent, string text, string name, int imageIndex, DotNetBarManager dnb)
		{
			return AddWidget(parent, text, name, text.Replace("&", ""), imageIndex, dnb, false);
		}				
        		
		/// <summary>
		/// Adds an ungrouped widget. On a Bar it bypasses AddItem, so it gets no Click handler here
		/// and leaves any pending separator untouched. Under a ButtonItem it goes through AddItem,
		/// with the raw text as its tooltip.
		/// </summary>
		private ButtonItem AddWidgetTop(object parent, string text, string name,  int imageIndex, DotNetBarManager dnb)
		{		
			ButtonItem item;

			if (parent is DevComponents.DotNetBar.Bar)			
			{
				item = new ButtonItem(name, text);
				item.ImageIndex = imageIndex;
				item.Tooltip = text.Replace("&", "");
				((DevComponents.DotNetBar.Bar)parent).Items.Add(item);				
			}
			else			
				item = AddItem((ButtonItem)parent, text, name, imageIndex, text);				
						

			item.ImageFixedSize = Utils.imageFixedSize;
			
			if (dnb != null)
				dnb.Items.Add(item.Copy());
			
			return item;
		}

		/// <summary>
		/// Adds an item with a keyboard shortcut, unless the parent or the parent's own parent has
		/// a Popup-prefixed name, so context menus get no shortcut. parent.Parent is read, so
		/// parent must sit under another item.
		/// </summary>
		private ButtonItem AddItem(ButtonItem parent, string text, string name, int imageIndex, string toolTip, eShortcut shortcut)
		{
			ButtonItem item = AddItem(parent, text, name, imageIndex, toolTip);

			if (!parent.Name.StartsWith("Popup") && !parent.Parent.Name.StartsWith("Popup"))
			{
				item.Shortcuts = new ShortcutsCollection(item);
				item.Shortcuts.Add(shortcut);
			}

			return item;
		}

		/// <summary>
		/// Core builder for most paths: creates the button and sets tooltip and image only when
		/// given (null and -1 mean none). It then applies and clears the pending separator, hooks
		/// the shared click handler and appends the button to parent.
		/// </summary>
		private ButtonItem AddItem(ButtonItem parent, string text, string name, int imageIndex, string toolTip)
		{
			ButtonItem item = new ButtonItem(name, text);
			if (toolTip != null)
				item.Tooltip = toolTip;

			if (imageIndex != -1)
				item.ImageIndex = imageIndex;

			if (_nextIsHr)
				item.BeginGroup =	true;

			_nextIsHr = false;

			item.Click += new EventHandler(formMdi.dotNetBarManager_ItemClick);			
			item.ImageFixedSize = Utils.imageFixedSize;
			parent.SubItems.Add(item);

			return item;
		}

		/// <summary>
		/// Same as the shortcut overload, plus a Tag for the click handler.
		/// </summary>
		private ButtonItem AddItem(ButtonItem parent, string text, string name, int imageIndex, string toolTip, eShortcut shortcut, object tag)
		{
			ButtonItem item = AddItem(parent, text, name, imageIndex, toolTip, shortcut);
			item.Tag = tag;
			return item;
		}
	}
}
