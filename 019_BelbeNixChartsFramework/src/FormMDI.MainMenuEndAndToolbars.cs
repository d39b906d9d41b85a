namespace BelbeNix.ChartsFramework
{
  public partial class FormMDI : DevComponents.DotNetBar.OfficeForm
  {
    private void InitializeComponentPart4()
    {
            this.CurrentSchemeItem.Name = "CurrentSchemeItem";
            this.CurrentSchemeItem.Text = "Current Scheme";
            this.WLFormatFontSize.BeginGroup = true;
            this.WLFormatFontSize.GlobalName = "WLFormatFontSize";
            this.WLFormatFontSize.Name = "WLFormatFontSize";
            this.WLFormatFontSize.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiFontIncrease,
            this.MdiFontDecrease});
            this.WLFormatFontSize.Text = "Font Size";
            this.MdiFontIncrease.GlobalName = "MdiFontIncrease";
            this.MdiFontIncrease.ImageIndex = 206;
            this.MdiFontIncrease.Name = "MdiFontIncrease";
            this.MdiFontIncrease.Text = "Increase";
            this.MdiFontDecrease.GlobalName = "MdiFontDecrease";
            this.MdiFontDecrease.ImageIndex = 207;
            this.MdiFontDecrease.Name = "MdiFontDecrease";
            this.MdiFontDecrease.Text = "Decrease";
            this.MdiApplyAsDefaultView.GlobalName = "MdiApplyAsDefaultView";
            this.MdiApplyAsDefaultView.Name = "MdiApplyAsDefaultView";
            this.MdiApplyAsDefaultView.Text = "Apply as default view";
            this.MdiMenuTools.GlobalName = "MdiMenuTools";
            this.MdiMenuTools.Name = "MdiMenuTools";
            this.MdiMenuTools.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiGetLatestData,
            this.MdiGetLiveSnapshot,
            this.MdiLogin,
            this.MdiServerMessageHistory,
            this.MdiBackup,
            this.MdiRestore,
            this.MdiTogglePanelBar2,
            this.MdiSymbolManager2,
            this.MdiScanManager2,
            this.MdiAlertManager2,
            this.MdiTradePlanner,
            this.MdiPortfolioManager2,
            this.MdiWorkspaceManager2,
            this.MdiLayerManager2,
            this.MdiQuickSearchManager2,
            this.WebEmailManager,
            this.MdiPreferences});
            this.MdiMenuTools.Text = "&Tools";
            this.MdiGetLatestData.GlobalName = "MdiGetLatestData";
            this.MdiGetLatestData.ImageIndex = 67;
            this.MdiGetLatestData.Name = "MdiGetLatestData";
            this.MdiGetLatestData.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlG);
            this.MdiGetLatestData.Text = "&Get Daily Data...";
            this.MdiGetLiveSnapshot.GlobalName = "MdiGetLiveSnapshot";
            this.MdiGetLiveSnapshot.Name = "MdiGetLiveSnapshot";
            this.MdiGetLiveSnapshot.Text = "Up&date  Snapshot";
            this.MdiLogin.BeginGroup = true;
            this.MdiLogin.GlobalName = "MdiLogin";
            this.MdiLogin.Name = "MdiLogin";
            this.MdiLogin.Text = "&Login...";
            this.MdiServerMessageHistory.GlobalName = "MdiServerMessageHistory";
            this.MdiServerMessageHistory.Name = "MdiServerMessageHistory";
            this.MdiServerMessageHistory.Text = "&Message History";
            this.MdiBackup.BeginGroup = true;
            this.MdiBackup.GlobalName = "MdiBackup";
            this.MdiBackup.Name = "MdiBackup";
            this.MdiBackup.Text = "B&ackup...";
            this.MdiRestore.GlobalName = "MdiRestore";
            this.MdiRestore.Name = "MdiRestore";
            this.MdiRestore.Text = "&Restore...";
            this.MdiTogglePanelBar2.BeginGroup = true;
            this.MdiTogglePanelBar2.GlobalName = "MdiTogglePanelBar";
            this.MdiTogglePanelBar2.Name = "MdiTogglePanelBar2";
            this.MdiTogglePanelBar2.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F8);
            this.MdiTogglePanelBar2.Text = "Control Panel";
            this.MdiSymbolManager2.GlobalName = "MdiSymbolManager";
            this.MdiSymbolManager2.ImageIndex = 171;
            this.MdiSymbolManager2.Name = "MdiSymbolManager2";
            this.MdiSymbolManager2.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F6);
            this.MdiSymbolManager2.Text = "&Security Manager";
            this.MdiScanManager2.GlobalName = "MdiScanManager";
            this.MdiScanManager2.ImageIndex = 123;
            this.MdiScanManager2.Name = "MdiScanManager2";
            this.MdiScanManager2.Text = "&BullScan Manager";
            this.MdiAlertManager2.GlobalName = "MdiAlertManager";
            this.MdiAlertManager2.ImageIndex = 192;
            this.MdiAlertManager2.Name = "MdiAlertManager2";
            this.MdiAlertManager2.Text = "Alert Summary";
            this.MdiTradePlanner.GlobalName = "MdiTradePlanner";
            this.MdiTradePlanner.ImageIndex = 189;
            this.MdiTradePlanner.Name = "MdiTradePlanner";
            this.MdiTradePlanner.Text = "Trade Planner";
            this.MdiPortfolioManager2.GlobalName = "MdiPortfolioManager";
            this.MdiPortfolioManager2.ImageIndex = 188;
            this.MdiPortfolioManager2.Name = "MdiPortfolioManager2";
            this.MdiPortfolioManager2.Text = "Portfolio Manager";
            this.MdiWorkspaceManager2.BeginGroup = true;
            this.MdiWorkspaceManager2.GlobalName = "MdiWorkspaceManager";
            this.MdiWorkspaceManager2.ImageIndex = 190;
            this.MdiWorkspaceManager2.Name = "MdiWorkspaceManager2";
            this.MdiWorkspaceManager2.Text = "Workspace Manager";
            this.MdiLayerManager2.GlobalName = "MdiLayerManager";
            this.MdiLayerManager2.ImageIndex = 191;
            this.MdiLayerManager2.Name = "MdiLayerManager2";
            this.MdiLayerManager2.Text = "Layer Manager";
            this.MdiQuickSearchManager2.GlobalName = "MdiQuickSearchManager";
            this.MdiQuickSearchManager2.ImageIndex = 121;
            this.MdiQuickSearchManager2.Name = "MdiQuickSearchManager2";
            this.MdiQuickSearchManager2.Text = "Quick Search";
            this.WebEmailManager.BeginGroup = true;
            this.WebEmailManager.GlobalName = "WebEmailManager";
            this.WebEmailManager.Name = "WebEmailManager";
            this.WebEmailManager.Text = "Manage Data &Emails";
            this.MdiPreferences.BeginGroup = true;
            this.MdiPreferences.GlobalName = "MdiPreferences";
            this.MdiPreferences.Name = "MdiPreferences";
            this.MdiPreferences.Text = "&Preferences...";
            this.MdiMenuAlerts.GlobalName = "MdiMenuAlerts";
            this.MdiMenuAlerts.Name = "MdiMenuAlerts";
            this.MdiMenuAlerts.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiAlertSetAlert,
            this.MdiAlertClearAlerts,
            this.MdiAlertHideAlerts,
            this.MdiAlertDelete,
            this.MdiAlertScan,
            this.MdiAlertCentre,
            this.MdiAlertHistory,
            this.MdiAlertGlobalProps});
            this.MdiMenuAlerts.Text = "Alerts";
            this.MdiAlertSetAlert.GlobalName = "MdiAlertSetAlert";
            this.MdiAlertSetAlert.ImageIndex = 192;
            this.MdiAlertSetAlert.Name = "MdiAlertSetAlert";
            this.MdiAlertSetAlert.Text = "Set Alert";
            this.MdiAlertSetAlert.Tooltip = "Create an new alert";
            this.MdiAlertClearAlerts.GlobalName = "MdiAlertClearAlerts";
            this.MdiAlertClearAlerts.Name = "MdiAlertClearAlerts";
            this.MdiAlertClearAlerts.Text = "Clear all Alerts";
            this.MdiAlertHideAlerts.GlobalName = "MdiAlertHideAlerts";
            this.MdiAlertHideAlerts.Name = "MdiAlertHideAlerts";
            this.MdiAlertHideAlerts.Text = "Hide Alerts";
            this.MdiAlertDelete.GlobalName = "MdiAlertDelete";
            this.MdiAlertDelete.ImageIndex = 12;
            this.MdiAlertDelete.Name = "MdiAlertDelete";
            this.MdiAlertDelete.Text = "Delete Alert";
            this.MdiAlertScan.GlobalName = "MdiAlertScan";
            this.MdiAlertScan.ImageIndex = 143;
            this.MdiAlertScan.Name = "MdiAlertScan";
            this.MdiAlertScan.Text = "Run Alert Scan";
            this.MdiAlertCentre.BeginGroup = true;
            this.MdiAlertCentre.GlobalName = "MdiAlertCentre";
            this.MdiAlertCentre.Name = "MdiAlertCentre";
            this.MdiAlertCentre.Text = "Alert Manager";
            this.MdiAlertHistory.GlobalName = "MdiAlertHistory";
            this.MdiAlertHistory.Name = "MdiAlertHistory";
            this.MdiAlertHistory.Text = "Alert History";
            this.MdiAlertGlobalProps.BeginGroup = true;
            this.MdiAlertGlobalProps.GlobalName = "MdiAlertGlobalProps";
            this.MdiAlertGlobalProps.ImageIndex = 68;
            this.MdiAlertGlobalProps.Name = "MdiAlertGlobalProps";
            this.MdiAlertGlobalProps.Text = "Properties...";
            this.MdiMenuActions.GlobalName = "MdiMenuActions";
            this.MdiMenuActions.Name = "MdiMenuActions";
            this.MdiMenuActions.Text = "Actions";
            this.MdiMenuWindow.GlobalName = "MdiMenuWindow";
            this.MdiMenuWindow.Name = "MdiMenuWindow";
            this.MdiMenuWindow.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiWindowTile,
            this.MdiWindowVert,
            this.MdiWindowHorz,
            this.MdiWindowCascade,
            this.MdiFloatWindow,
            this.MdiUnFloatAll,
            this.MdiSlideShow,
            this.MdiSlideShowFaster,
            this.MdiSlideShowSlower,
            this.MdiWindowList});
            this.MdiMenuWindow.Text = "&Window";
            this.MdiWindowTile.Category = "Workspace";
            this.MdiWindowTile.GlobalName = "MdiWindowTile";
            this.MdiWindowTile.ImageIndex = 132;
            this.MdiWindowTile.Name = "MdiWindowTile";
            this.MdiWindowTile.Text = "Tile Windows";
            this.MdiWindowVert.Category = "Workspace";
            this.MdiWindowVert.GlobalName = "MdiWindowVert";
            this.MdiWindowVert.ImageIndex = 133;
            this.MdiWindowVert.Name = "MdiWindowVert";
            this.MdiWindowVert.Text = "&Vertical";
            this.MdiWindowHorz.Category = "Workspace";
            this.MdiWindowHorz.GlobalName = "MdiWindowHorz";
            this.MdiWindowHorz.ImageIndex = 134;
            this.MdiWindowHorz.Name = "MdiWindowHorz";
            this.MdiWindowHorz.Text = "&Horizontal";
            this.MdiWindowHorz.Tooltip = "Horizontal Cascade Windows";
            this.MdiWindowCascade.Category = "Workspace";
            this.MdiWindowCascade.GlobalName = "MdiWindowCascade";
            this.MdiWindowCascade.ImageIndex = 131;
            this.MdiWindowCascade.Name = "MdiWindowCascade";
            this.MdiWindowCascade.Text = "&Cascade";
            this.MdiWindowCascade.Tooltip = "Cascade Windows";
            this.MdiFloatWindow.BeginGroup = true;
            this.MdiFloatWindow.GlobalName = "MdiFloatWindow";
            this.MdiFloatWindow.Name = "MdiFloatWindow";
            this.MdiFloatWindow.Text = "&Float Window";
            this.MdiUnFloatAll.GlobalName = "MdiUnFloatAll";
            this.MdiUnFloatAll.Name = "MdiUnFloatAll";
            this.MdiUnFloatAll.Text = "&Dock All";
            this.MdiSlideShow.BeginGroup = true;
            this.MdiSlideShow.Category = "Workspace";
            this.MdiSlideShow.GlobalName = "MdiSlideShow";
            this.MdiSlideShow.ImageIndex = 140;
            this.MdiSlideShow.Name = "MdiSlideShow";
            this.MdiSlideShow.Text = "Slide Show";
            this.MdiSlideShow.Tooltip = "Slide Show - Automatically switch between all open windows every few seconds";
            this.MdiSlideShow.Visible = false;
            this.MdiSlideShowFaster.Category = "Workspace";
            this.MdiSlideShowFaster.Enabled = false;
            this.MdiSlideShowFaster.GlobalName = "MdiSlideShowFaster";
            this.MdiSlideShowFaster.ImageIndex = 141;
            this.MdiSlideShowFaster.Name = "MdiSlideShowFaster";
            this.MdiSlideShowFaster.Text = "Increase Slide Show Speed";
            this.MdiSlideShowFaster.Visible = false;
            this.MdiSlideShowSlower.Category = "Workspace";
            this.MdiSlideShowSlower.Enabled = false;
            this.MdiSlideShowSlower.GlobalName = "MdiSlideShowSlower";
            this.MdiSlideShowSlower.ImageIndex = 142;
            this.MdiSlideShowSlower.Name = "MdiSlideShowSlower";
            this.MdiSlideShowSlower.Text = "Decrease Slide Show Speed";
            this.MdiSlideShowSlower.Visible = false;
            this.MdiWindowList.BeginGroup = true;
            this.MdiWindowList.GlobalName = "MdiWindowList";
            this.MdiWindowList.Name = "MdiWindowList";
            this.MdiWindowList.ShowWindowIcons = true;
            this.MdiWindowList.Text = "MDI Window List";
            this.MdiMenuHelp.GlobalName = "MdiMenuHelp";
            this.MdiMenuHelp.Name = "MdiMenuHelp";
            this.MdiMenuHelp.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiHelpBullCharts,
            this.MdiHelpKnowledgeBase,
            this.MdiHelpBullScan,
            this.MdiHelpBullScript,
            this.MdiHelpBullChartsIntro,
            this.MdiWhatIsNew,
            this.MdiCheckForUpdate,
            this.MdiHelpForum,
            this.MdiHelpAccounts,
            this.MdiHelpTermsOfUse,
            this.MdiHelpContact,
            this.MdiHelpDiagnostics,
            this.MdiActivateApp,
            this.MdiHelpTesting,
            this.MdiHelpAbout});
            this.MdiMenuHelp.Text = "&Help";
            this.MdiHelpBullCharts.Category = "Help";
            this.MdiHelpBullCharts.GlobalName = "MdiHelpBullCharts";
            this.MdiHelpBullCharts.ImageIndex = 61;
            this.MdiHelpBullCharts.Name = "MdiHelpBullCharts";
            this.MdiHelpBullCharts.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F1);
            this.MdiHelpBullCharts.Text = "BullCharts Help";
            this.MdiHelpKnowledgeBase.GlobalName = "MdiHelpKnowledgeBase";
            this.MdiHelpKnowledgeBase.ImageIndex = 205;
            this.MdiHelpKnowledgeBase.Name = "MdiHelpKnowledgeBase";
            this.MdiHelpKnowledgeBase.Text = "BullCharts Knowledge Base";
            this.MdiHelpBullScan.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.TextOnlyAlways;
            this.MdiHelpBullScan.Category = "Help";
            this.MdiHelpBullScan.GlobalName = "MdiHelpBullScan";
            this.MdiHelpBullScan.ImageIndex = 61;
            this.MdiHelpBullScan.Name = "MdiHelpBullScan";
            this.MdiHelpBullScan.Text = "BullScan Help";
            this.MdiHelpBullScript.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.TextOnlyAlways;
            this.MdiHelpBullScript.Category = "Help";
            this.MdiHelpBullScript.GlobalName = "MdiHelpBullScript";
            this.MdiHelpBullScript.ImageIndex = 61;
            this.MdiHelpBullScript.Name = "MdiHelpBullScript";
            this.MdiHelpBullScript.Text = "BullScript Help";
            this.MdiHelpBullChartsIntro.BeginGroup = true;
            this.MdiHelpBullChartsIntro.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.TextOnlyAlways;
            this.MdiHelpBullChartsIntro.Category = "Help";
            this.MdiHelpBullChartsIntro.GlobalName = "MdiHelpBullChartsIntro";
            this.MdiHelpBullChartsIntro.ImageIndex = 61;
            this.MdiHelpBullChartsIntro.Name = "MdiHelpBullChartsIntro";
            this.MdiHelpBullChartsIntro.Text = "Getting Started with BullCharts";
            this.MdiWhatIsNew.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.TextOnlyAlways;
            this.MdiWhatIsNew.Category = "Help";
            this.MdiWhatIsNew.GlobalName = "MdiWhatIsNew";
            this.MdiWhatIsNew.Name = "MdiWhatIsNew";
            this.MdiWhatIsNew.Text = "What\'s New in BullCharts";
            this.MdiCheckForUpdate.GlobalName = "CheckForUpdate";
            this.MdiCheckForUpdate.Name = "MdiCheckForUpdate";
            this.MdiCheckForUpdate.Text = "Check for Update";
            this.MdiHelpForum.BeginGroup = true;
            this.MdiHelpForum.GlobalName = "MdiHelpForum";
            this.MdiHelpForum.ImageIndex = 165;
            this.MdiHelpForum.Name = "MdiHelpForum";
            this.MdiHelpForum.Text = "BullCharts &Forum";
            this.MdiHelpForum.Tooltip = "Online BullCharts User Forum";
            this.MdiHelpAccounts.BeginGroup = true;
            this.MdiHelpAccounts.GlobalName = "MdiHelpAccounts";
            this.MdiHelpAccounts.Name = "MdiHelpAccounts";
            this.MdiHelpAccounts.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiHelpCreditCard,
            this.MdiHelpEmail,
            this.MdiHelpPassword});
            this.MdiHelpAccounts.Text = "Accounts";
            this.MdiHelpCreditCard.BeginGroup = true;
            this.MdiHelpCreditCard.GlobalName = "MdiHelpCreditCard";
            this.MdiHelpCreditCard.Name = "MdiHelpCreditCard";
            this.MdiHelpCreditCard.Text = "Update your credit card";
            this.MdiHelpEmail.GlobalName = "MdiHelpEmail";
            this.MdiHelpEmail.Name = "MdiHelpEmail";
            this.MdiHelpEmail.Text = "Change your email address";
            this.MdiHelpPassword.GlobalName = "MdiHelpPassword";
            this.MdiHelpPassword.Name = "MdiHelpPassword";
            this.MdiHelpPassword.Text = "Change your password";
            this.MdiHelpTermsOfUse.BeginGroup = true;
            this.MdiHelpTermsOfUse.GlobalName = "MdiHelpTermsOfUse";
            this.MdiHelpTermsOfUse.Name = "MdiHelpTermsOfUse";
            this.MdiHelpTermsOfUse.Text = "&Terms of Use";
            this.MdiHelpContact.GlobalName = "MdiHelpContact";
            this.MdiHelpContact.Name = "MdiHelpContact";
            this.MdiHelpContact.Text = "&Contact Us";
            this.MdiHelpDiagnostics.BeginGroup = true;
            this.MdiHelpDiagnostics.GlobalName = "MdiHelpDiagnostics";
            this.MdiHelpDiagnostics.Name = "MdiHelpDiagnostics";
            this.MdiHelpDiagnostics.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiDiagnosticsNetwork,
            this.MdiDiagnosticsSystemSummary});
            this.MdiHelpDiagnostics.Text = "Diagnostics";
            this.MdiHelpDiagnostics.Tooltip = "Diagnostics";
            this.MdiDiagnosticsNetwork.GlobalName = "MdiDiagnosticsNetwork";
            this.MdiDiagnosticsNetwork.Name = "MdiDiagnosticsNetwork";
            this.MdiDiagnosticsNetwork.Text = "Network";
            this.MdiDiagnosticsSystemSummary.GlobalName = "MdiDiagnosticsSystemSummary";
            this.MdiDiagnosticsSystemSummary.Name = "MdiDiagnosticsSystemSummary";
            this.MdiDiagnosticsSystemSummary.Text = "System Summary";
            this.MdiActivateApp.GlobalName = "MdiActivateApp";
            this.MdiActivateApp.Name = "MdiActivateApp";
            this.MdiActivateApp.Text = "Activate Data Services";
            this.MdiActivateApp.Tooltip = "Switches on access to alternate data sources";
            this.MdiHelpTesting.GlobalName = "MdiHelpTesting";
            this.MdiHelpTesting.Name = "MdiHelpTesting";
            this.MdiHelpTesting.Text = "Testing";
            this.MdiHelpAbout.BeginGroup = true;
            this.MdiHelpAbout.GlobalName = "MdiHelpAbout";
            this.MdiHelpAbout.Name = "MdiHelpAbout";
            this.MdiHelpAbout.Text = "&About BullCharts";
            this.AlertHistory.AllowItemResize = true;
            this.AlertHistory.GlobalName = "AlertHistory";
            this.AlertHistory.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.AlertHistory.Name = "AlertHistory";
            this.AlertHistory.Text = "Alert History";
            this.barSymbol.AccessibleDescription = "DotNetBar Bar (barSymbol)";
            this.barSymbol.AccessibleName = "DotNetBar Bar";
            this.barSymbol.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barSymbol.DockLine = 1;
            this.barSymbol.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barSymbol.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barSymbol.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barSymbol.IsMaximized = false;
            this.barSymbol.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labelItem1,
            this.MdiSymbol});
            this.barSymbol.Location = new System.Drawing.Point(0, 25);
            this.barSymbol.Name = "barSymbol";
            this.barSymbol.Size = new System.Drawing.Size(102, 23);
            this.barSymbol.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barSymbol.TabIndex = 1;
            this.barSymbol.TabStop = false;
            this.barSymbol.Text = "Symbol";
            this.labelItem1.CanCustomize = false;
            this.labelItem1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelItem1.GlobalName = "MdiSymbolLabel";
            this.labelItem1.Name = "labelItem1";
            this.labelItem1.Text = "Symbol:";
            this.MdiSymbol.AllowItemResize = true;
            this.MdiSymbol.GlobalName = "MdiSymbol";
            this.MdiSymbol.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.MdiSymbol.Name = "MdiSymbol";
            this.MdiSymbol.Text = "Symbol";
            this.barActions.AccessibleDescription = "DotNetBar Bar (barActions)";
            this.barActions.AccessibleName = "DotNetBar Bar";
            this.barActions.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barActions.CanHide = true;
            this.barActions.DockLine = 1;
            this.barActions.DockOffset = 108;
            this.barActions.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barActions.DockTabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
            this.barActions.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barActions.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barActions.IsMaximized = false;
            this.barActions.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.MdiNewChart,
            this.WebMarketDepth,
            this.WebSecuritySummary,
            this.WebNewsSearch,
            this.WebNewsDesk,
            this.buttonItem11,
            this.buttonItem12,
            this.buttonItem13,
            this.buttonItem14});
            this.barActions.Location = new System.Drawing.Point(108, 25);
            this.barActions.Name = "barActions";
            this.barActions.Size = new System.Drawing.Size(221, 25);
            this.barActions.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barActions.TabIndex = 3;
            this.barActions.TabStop = false;
            this.barActions.Text = "Actions";
            this.MdiNewChart.FixedSize = new System.Drawing.Size(20, 20);
            this.MdiNewChart.GlobalName = "MdiNewChart";
            this.MdiNewChart.ImageIndex = 137;
            this.MdiNewChart.Name = "MdiNewChart";
            this.MdiNewChart.Text = "Chart";
            this.MdiNewChart.Tooltip = "Chart";
            this.WebMarketDepth.Category = "Web Reports";
            this.WebMarketDepth.GlobalName = "WebMarketDepth";
            this.WebMarketDepth.ImageIndex = 97;
            this.WebMarketDepth.Name = "WebMarketDepth";
            this.WebMarketDepth.Text = "Market Depth";
            this.WebMarketDepth.Tooltip = "Market Depth";
            this.WebSecuritySummary.Category = "Web Reports";
            this.WebSecuritySummary.GlobalName = "WebSecuritySummary";
            this.WebSecuritySummary.ImageIndex = 103;
            this.WebSecuritySummary.Name = "WebSecuritySummary";
            this.WebSecuritySummary.Text = "Security Summary";
            this.WebSecuritySummary.Tooltip = "Security Summary";
            this.WebNewsSearch.Category = "Web Reports";
            this.WebNewsSearch.GlobalName = "WebNewsSearch";
            this.WebNewsSearch.ImageIndex = 101;
            this.WebNewsSearch.Name = "WebNewsSearch";
            this.WebNewsSearch.Text = "Quick News Search";
            this.WebNewsSearch.Tooltip = "Quick News Search";
            this.WebNewsDesk.Category = "Web Reports";
            this.WebNewsDesk.GlobalName = "WebNewsDesk";
            this.WebNewsDesk.ImageIndex = 100;
            this.WebNewsDesk.Name = "WebNewsDesk";
            this.WebNewsDesk.Text = "News Desk";
            this.WebNewsDesk.Tooltip = "News Desk";
            this.buttonItem11.GlobalName = "MdiSymbolManager";
            this.buttonItem11.ImageIndex = 171;
            this.buttonItem11.Name = "buttonItem11";
            this.buttonItem11.Text = "Security Manager";
            this.buttonItem11.Tooltip = "Security Manager";
            this.buttonItem12.GlobalName = "MdiScanManager";
            this.buttonItem12.ImageIndex = 123;
            this.buttonItem12.Name = "buttonItem12";
            this.buttonItem12.Text = "BullScan Manager";
            this.buttonItem12.Tooltip = "BullScan Manager";
            this.buttonItem13.GlobalName = "MdiPortfolioManager";
            this.buttonItem13.ImageIndex = 188;
            this.buttonItem13.Name = "buttonItem13";
            this.buttonItem13.Text = "Portfolio Manager";
            this.buttonItem13.Tooltip = "Portfolio Manager";
            this.buttonItem14.GlobalName = "MdiTradePlanner";
            this.buttonItem14.ImageIndex = 189;
            this.buttonItem14.Name = "buttonItem14";
            this.buttonItem14.Text = "Trade Planner";
            this.buttonItem14.Tooltip = "Trade Planner";
            this.barFullScreen.AccessibleDescription = "DotNetBar Bar (barFullScreen)";
            this.barFullScreen.AccessibleName = "DotNetBar Bar";
            this.barFullScreen.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barFullScreen.CanHide = true;
            this.barFullScreen.DockLine = 1;
            this.barFullScreen.DockOffset = 331;
            this.barFullScreen.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barFullScreen.DockTabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
            this.barFullScreen.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barFullScreen.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barFullScreen.IsMaximized = false;
            this.barFullScreen.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem15});
            this.barFullScreen.Location = new System.Drawing.Point(331, 25);
            this.barFullScreen.Name = "barFullScreen";
            this.barFullScreen.Size = new System.Drawing.Size(92, 25);
            this.barFullScreen.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barFullScreen.TabIndex = 4;
            this.barFullScreen.TabStop = false;
            this.barFullScreen.Text = "Full Screen";
            this.barFullScreen.WrapItemsDock = true;
            this.buttonItem15.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem15.GlobalName = "MdiFullScreen";
            this.buttonItem15.ImageIndex = 76;
            this.buttonItem15.Name = "buttonItem15";
            this.buttonItem15.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.F11);
            this.buttonItem15.Text = "Full Screen";
            this.buttonItem15.Tooltip = "Full Screen";
            this.barChartStyle.AccessibleDescription = "DotNetBar Bar (barChartStyle)";
            this.barChartStyle.AccessibleName = "DotNetBar Bar";
            this.barChartStyle.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barChartStyle.CanHide = true;
            this.barChartStyle.DockLine = 1;
            this.barChartStyle.DockOffset = 425;
            this.barChartStyle.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barChartStyle.DockTabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
            this.barChartStyle.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barChartStyle.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barChartStyle.IsMaximized = false;
            this.barChartStyle.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.ChartPeriod,
            this.ChartStyle,
            this.ChartColor,
            this.ChartThickness});
            this.barChartStyle.Location = new System.Drawing.Point(425, 25);
            this.barChartStyle.Name = "barChartStyle";
            this.barChartStyle.Size = new System.Drawing.Size(189, 23);
            this.barChartStyle.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barChartStyle.TabIndex = 5;
            this.barChartStyle.TabStop = false;
            this.barChartStyle.Text = "Chart Style";
            this.ChartPeriod.AllowItemResize = true;
            this.ChartPeriod.GlobalName = "ChartPeriod";
            this.ChartPeriod.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ChartPeriod.Name = "ChartPeriod";
            this.ChartPeriod.Text = "Period";
            this.ChartStyle.AllowItemResize = true;
            this.ChartStyle.GlobalName = "ChartStyle";
            this.ChartStyle.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ChartStyle.Name = "ChartStyle";
            this.ChartStyle.Text = "Style";
            this.ChartColor.AllowItemResize = true;
            this.ChartColor.GlobalName = "ChartColor";
            this.ChartColor.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ChartColor.Name = "ChartColor";
            this.ChartColor.Text = "Colour";
            this.ChartThickness.AllowItemResize = true;
            this.ChartThickness.GlobalName = "ChartThickness";
            this.ChartThickness.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.ChartThickness.Name = "ChartThickness";
            this.ChartThickness.Text = "Thickness";
            this.barChartTools.AccessibleDescription = "DotNetBar Bar (barChartTools)";
            this.barChartTools.AccessibleName = "DotNetBar Bar";
            this.barChartTools.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barChartTools.CanHide = true;
            this.barChartTools.DockLine = 1;
            this.barChartTools.DockOffset = 616;
            this.barChartTools.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barChartTools.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barChartTools.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barChartTools.IsMaximized = false;
            this.barChartTools.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.WidgetZoomBox,
            this.ChartUndoZoom,
            this.ChartMoveLeft,
            this.ChartMoveRight,
            this.ChartZoomTimeIn,
            this.ChartZoomTimeOut,
            this.ChartValueAxisTopUp,
            this.ChartValueAxisTopDown,
            this.ChartValueAxisBottomUp,
            this.ChartValueAxisBottomDown,
            this.ChartGotoStart,
            this.ChartGotoEnd,
            this.ChartFitToWindow,
            this.ChartAutoScrollContext2,
            this.ChartAutoScaleContext2,
            this.ChartInfoWindowContext2,
            this.ChartPercentContext2,
            this.ChartCrosshairContext2,
            this.ChartRepeatWidgetContext2,
            this.ChartToggleGrid,
            this.GlobalDeleteContext2,
            this.item_4402});
            this.barChartTools.Location = new System.Drawing.Point(616, 25);
            this.barChartTools.Name = "barChartTools";
            this.barChartTools.Size = new System.Drawing.Size(536, 25);
            this.barChartTools.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barChartTools.TabIndex = 6;
            this.barChartTools.TabStop = false;
            this.barChartTools.Text = "Chart Tools";
            this.WidgetZoomBox.Category = "Chart Time Axis";
            this.WidgetZoomBox.GlobalName = "WidgetZoomBox";
            this.WidgetZoomBox.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.WidgetZoomBox.ImageIndex = 7;
            this.WidgetZoomBox.Name = "WidgetZoomBox";
            this.WidgetZoomBox.Text = "Zoom Box";
            this.WidgetZoomBox.Tooltip = "Selects an area to zoom in on";
            this.ChartUndoZoom.Category = "Chart Time Axis";
            this.ChartUndoZoom.GlobalName = "ChartUndoZoom";
            this.ChartUndoZoom.ImageIndex = 11;
            this.ChartUndoZoom.Name = "ChartUndoZoom";
            this.ChartUndoZoom.Text = "Undo Zoom Box";
            this.ChartUndoZoom.Tooltip = "Undo Zoom Box";
            this.ChartMoveLeft.Category = "Chart Time Axis";
            this.ChartMoveLeft.GlobalName = "ChartMoveLeft";
            this.ChartMoveLeft.ImageIndex = 0;
            this.ChartMoveLeft.Name = "ChartMoveLeft";
            this.ChartMoveLeft.Text = "Scroll Left";
            this.ChartMoveLeft.Tooltip = "Scroll Left";
            this.ChartMoveRight.Category = "Chart Time Axis";
            this.ChartMoveRight.GlobalName = "ChartMoveRight";
            this.ChartMoveRight.ImageIndex = 1;
            this.ChartMoveRight.Name = "ChartMoveRight";
            this.ChartMoveRight.Text = "Scroll Right";
            this.ChartMoveRight.Tooltip = "Scroll Right";
            this.ChartZoomTimeIn.Category = "Chart Time Axis";
            this.ChartZoomTimeIn.GlobalName = "ChartZoomTimeIn";
            this.ChartZoomTimeIn.ImageIndex = 2;
            this.ChartZoomTimeIn.Name = "ChartZoomTimeIn";
            this.ChartZoomTimeIn.Text = "Zoom In";
            this.ChartZoomTimeIn.Tooltip = "Zoom In on Timeline (Shortcut: +)";
            this.ChartZoomTimeOut.Category = "Chart Time Axis";
            this.ChartZoomTimeOut.GlobalName = "ChartZoomTimeOut";
            this.ChartZoomTimeOut.ImageIndex = 3;
            this.ChartZoomTimeOut.Name = "ChartZoomTimeOut";
            this.ChartZoomTimeOut.Text = "Zoom Out";
            this.ChartZoomTimeOut.Tooltip = "Zoom Out on Timeline (Shortcut: -)";
            this.ChartValueAxisTopUp.Category = "Chart Options";
            this.ChartValueAxisTopUp.GlobalName = "ChartValueAxisTopUp";
            this.ChartValueAxisTopUp.ImageIndex = 197;
            this.ChartValueAxisTopUp.Name = "ChartValueAxisTopUp";
            this.ChartValueAxisTopUp.Text = "Top Up";
            this.ChartValueAxisTopUp.Tooltip = "Increase top margin";
            this.ChartValueAxisTopDown.Category = "Chart Options";
            this.ChartValueAxisTopDown.GlobalName = "ChartValueAxisTopDown";
            this.ChartValueAxisTopDown.ImageIndex = 196;
            this.ChartValueAxisTopDown.Name = "ChartValueAxisTopDown";
            this.ChartValueAxisTopDown.Text = "Top Down";
            this.ChartValueAxisTopDown.Tooltip = "Decrease top margin";
            this.ChartValueAxisBottomUp.Category = "Chart Options";
            this.ChartValueAxisBottomUp.GlobalName = "ChartValueAxisBottomUp";
            this.ChartValueAxisBottomUp.ImageIndex = 194;
            this.ChartValueAxisBottomUp.Name = "ChartValueAxisBottomUp";
            this.ChartValueAxisBottomUp.Text = "Bottom Up";
            this.ChartValueAxisBottomUp.Tooltip = "Decrease bottom margin";
            this.ChartValueAxisBottomDown.Category = "Chart Options";
            this.ChartValueAxisBottomDown.GlobalName = "ChartValueAxisBottomDown";
            this.ChartValueAxisBottomDown.ImageIndex = 195;
            this.ChartValueAxisBottomDown.Name = "ChartValueAxisBottomDown";
            this.ChartValueAxisBottomDown.Text = "Bottom Down";
            this.ChartValueAxisBottomDown.Tooltip = "Increase bottom margin";
            this.ChartGotoStart.Category = "Chart Time Axis";
            this.ChartGotoStart.GlobalName = "ChartGotoStart";
            this.ChartGotoStart.ImageIndex = 13;
            this.ChartGotoStart.Name = "ChartGotoStart";
            this.ChartGotoStart.Text = "Go to Start";
            this.ChartGotoStart.Tooltip = "Go to Start of Chart";
            this.ChartGotoEnd.Category = "Chart Time Axis";
            this.ChartGotoEnd.GlobalName = "ChartGotoEnd";
            this.ChartGotoEnd.ImageIndex = 14;
            this.ChartGotoEnd.Name = "ChartGotoEnd";
            this.ChartGotoEnd.Text = "Go to End";
            this.ChartGotoEnd.Tooltip = "Go to End of Chart";
            this.ChartFitToWindow.BeginGroup = true;
            this.ChartFitToWindow.Category = "Chart Time Axis";
            this.ChartFitToWindow.GlobalName = "ChartFitToWindow";
            this.ChartFitToWindow.ImageIndex = 4;
            this.ChartFitToWindow.Name = "ChartFitToWindow";
            this.ChartFitToWindow.Text = "Fit to Window";
            this.ChartFitToWindow.Tooltip = "Fit to Window";
            this.ChartAutoScrollContext2.BeginGroup = true;
            this.ChartAutoScrollContext2.Category = "Chart Time Axis";
            this.ChartAutoScrollContext2.GlobalName = "ChartAutoScroll";
            this.ChartAutoScrollContext2.ImageIndex = 5;
            this.ChartAutoScrollContext2.Name = "ChartAutoScrollContext2";
            this.ChartAutoScrollContext2.Text = "Auto Scroll Time";
            this.ChartAutoScrollContext2.Tooltip = "Auto Scroll Time";
            this.ChartAutoScaleContext2.Category = "Chart Options";
            this.ChartAutoScaleContext2.GlobalName = "ChartAutoScale";
            this.ChartAutoScaleContext2.ImageIndex = 6;
            this.ChartAutoScaleContext2.Name = "ChartAutoScaleContext2";
            this.ChartAutoScaleContext2.Text = "Auto Scale Values";
            this.ChartAutoScaleContext2.Tooltip = "Auto Scale Value Axis";
            this.ChartInfoWindowContext2.Category = "Chart Options";
            this.ChartInfoWindowContext2.GlobalName = "ChartInfoWindow";
            this.ChartInfoWindowContext2.ImageIndex = 8;
            this.ChartInfoWindowContext2.Name = "ChartInfoWindowContext2";
            this.ChartInfoWindowContext2.Text = "Price Info Window";
            this.ChartInfoWindowContext2.Tooltip = "Show/Hide Info Window";
            this.ChartPercentContext2.GlobalName = "ChartPercent";
            this.ChartPercentContext2.ImageIndex = 200;
            this.ChartPercentContext2.Name = "ChartPercentContext2";
            this.ChartPercentContext2.Text = "Comparative Percent Performance";
            this.ChartPercentContext2.Tooltip = "Comparative Percent Performance";
            this.ChartCrosshairContext2.Category = "Chart Options";
            this.ChartCrosshairContext2.GlobalName = "ChartCrosshair";
            this.ChartCrosshairContext2.ImageIndex = 9;
            this.ChartCrosshairContext2.Name = "ChartCrosshairContext2";
            this.ChartCrosshairContext2.Text = "Crosshair";
            this.ChartCrosshairContext2.Tooltip = "Show/Hide Crosshair";
            this.ChartRepeatWidgetContext2.Category = "Chart Options";
            this.ChartRepeatWidgetContext2.GlobalName = "ChartRepeatWidget";
            this.ChartRepeatWidgetContext2.ImageIndex = 10;
            this.ChartRepeatWidgetContext2.Name = "ChartRepeatWidgetContext2";
            this.ChartRepeatWidgetContext2.Text = "Repeat Mode";
            this.ChartRepeatWidgetContext2.Tooltip = "Repeat Linestudy Drawing (Tip: Use CTRL)";
            this.ChartToggleGrid.Category = "Chart Options";
            this.ChartToggleGrid.GlobalName = "ChartToggleGrid";
            this.ChartToggleGrid.ImageIndex = 15;
            this.ChartToggleGrid.Name = "ChartToggleGrid";
            this.ChartToggleGrid.Text = "Toggle Grid";
            this.ChartToggleGrid.Tooltip = "Toggle Gridlines";
            this.GlobalDeleteContext2.BeginGroup = true;
            this.GlobalDeleteContext2.Category = "Chart Options";
            this.GlobalDeleteContext2.GlobalName = "GlobalDelete";
            this.GlobalDeleteContext2.ImageIndex = 12;
            this.GlobalDeleteContext2.Name = "GlobalDeleteContext2";
            this.GlobalDeleteContext2.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.Del);
            this.GlobalDeleteContext2.Text = "Delete";
            this.GlobalDeleteContext2.Tooltip = "Delete Selection";
            this.item_4402.AutoCollapseOnClick = true;
            this.item_4402.GlobalName = "item_4402";
            this.item_4402.Name = "item_4402";
            this.item_4402.Text = "&Add or Remove Buttons";
            this.item_4402.Tooltip = "Bar Options";
            this.barWeb.AccessibleDescription = "DotNetBar Bar (barWeb)";
            this.barWeb.AccessibleName = "DotNetBar Bar";
            this.barWeb.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barWeb.CanHide = true;
            this.barWeb.DockLine = 1;
            this.barWeb.DockOffset = 1152;
            this.barWeb.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barWeb.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barWeb.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barWeb.IsMaximized = false;
            this.barWeb.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.BrowserBackContext2,
            this.BrowserForwardContext2,
            this.BrowserRefreshContext2,
            this.BrowserStopContext2});
            this.barWeb.Location = new System.Drawing.Point(1154, 25);
            this.barWeb.Name = "barWeb";
            this.barWeb.Size = new System.Drawing.Size(105, 25);
            this.barWeb.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barWeb.TabIndex = 7;
            this.barWeb.TabStop = false;
            this.barWeb.Text = "Web";
            this.barWeb.Visible = false;
            this.BrowserBackContext2.BeginGroup = true;
            this.BrowserBackContext2.GlobalName = "BrowserBack";
            this.BrowserBackContext2.ImageIndex = 117;
            this.BrowserBackContext2.Name = "BrowserBackContext2";
            this.BrowserBackContext2.Text = "Back";
            this.BrowserBackContext2.Tooltip = "Browse Back";
            this.BrowserForwardContext2.GlobalName = "BrowserForward";
            this.BrowserForwardContext2.ImageIndex = 118;
            this.BrowserForwardContext2.Name = "BrowserForwardContext2";
            this.BrowserForwardContext2.Text = "Forward";
            this.BrowserForwardContext2.Tooltip = "Browse Forward";
            this.BrowserRefreshContext2.Category = "Web Content";
            this.BrowserRefreshContext2.GlobalName = "BrowserRefresh";
            this.BrowserRefreshContext2.ImageIndex = 75;
            this.BrowserRefreshContext2.Name = "BrowserRefreshContext2";
            this.BrowserRefreshContext2.Text = "Refresh";
            this.BrowserRefreshContext2.Tooltip = "Reload Content";
            this.BrowserStopContext2.Category = "Web Content";
            this.BrowserStopContext2.GlobalName = "BrowserStop";
            this.BrowserStopContext2.ImageIndex = 74;
            this.BrowserStopContext2.Name = "BrowserStopContext2";
            this.BrowserStopContext2.Text = "Stop";
            this.BrowserStopContext2.Tooltip = "Stop Loading";
            this.dockSite3.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
            this.dockSite3.Dock = System.Windows.Forms.DockStyle.Top;
            this.dockSite3.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
            this.dockSite3.Location = new System.Drawing.Point(28, 50);
            this.dockSite3.Name = "dockSite3";
            this.dockSite3.Size = new System.Drawing.Size(1239, 0);
            this.dockSite3.TabIndex = 2;
            this.dockSite3.TabStop = false;
            this.comboItem1.Text = "comboItem1";
            this.comboItem2.Text = "comboItem2";
            this.dockContainerItem4.Name = "dockContainerItem4";
            this.dockContainerItem4.Text = "dockContainerItem4";
            this.dockContainerItem5.Name = "dockContainerItem5";
            this.dockContainerItem5.Text = "dockContainerItem5";
            this.barTraining.AccessibleDescription = "DotNetBar Bar (barTraining)";
            this.barTraining.AccessibleName = "DotNetBar Bar";
            this.barTraining.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.barTraining.CanDockLeft = false;
            this.barTraining.CanDockRight = false;
            this.barTraining.CanHide = true;
            this.barTraining.DockSide = DevComponents.DotNetBar.eDockSide.Top;
            this.barTraining.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barTraining.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Office2003SingleDot;
            this.barTraining.IsMaximized = false;
            this.barTraining.Location = new System.Drawing.Point(0, 0);
            this.barTraining.Name = "barTraining";
            this.barTraining.Size = new System.Drawing.Size(0, 24);
            this.barTraining.TabIndex = 0;
            this.barTraining.TabStop = false;
            this.buttonItem32.BeginGroup = true;
    }
  }
}
