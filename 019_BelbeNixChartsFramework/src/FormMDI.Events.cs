using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using DevComponents.DotNetBar;
using BellaTor;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.DataManager;
using BelbeNix.MetaStock;

namespace BelbeNix.ChartsFramework
{
	using Utils = BelbeNix.Common.Utils;
	/// <summary>
	/// Contains all the Event Handlers associated with a MDI Container
	/// </summary>
	public partial class FormMDI :	OfficeForm, IMdiAgent, INodeExpander
	{
		/// <summary>
		/// Routes every menu, toolbar and context click to its handler by the item's name prefix.
		/// Order matters: the bar-period and range prefixes are tested first, and "Chart" is tested
		/// before the catch-all switch. Painting is frozen for the whole dispatch and always
		/// released in the finally block, including on the early returns.
		/// </summary>
		public void dotNetBarManager_ItemClick(object sender, EventArgs e)
		{
			try
			{
				FreezePainting = true;

				// Whenever we click on another menu there is a chance we have already left the repeat button marked 
				// FormChart could handle this a lot more gracefully, there should be a an Initialise and Shutdown function
				BaseItem ambiguousSenderItem = sender as BaseItem;

				if (ambiguousSenderItem == null)
					return;

				// A click on any item other than the last widget button ends an instant repeat, so
				// a repeat mode can't survive a change of tool.
				if ( ambiguousSenderItem != _prevWidgetButton)
					EndInstantRepeat();

				// This is a DotNet bar specific thing, a hack really. the _name is suffixed with a number if 
				// there are more than one buttons of a specific type on a widget palette. _name has to be unique
				// we take the last character(s) off, and compare it against the rest. so..

				// For example ChartLineUp_1 becomes ChartLineUp and ButtonItem21 becomes ButtonItem2

				string _name = ambiguousSenderItem.Name;

				// sometimes dotnetbar will fire these events twice. quite frustrating..
				// there is also the regular stuttering / freezing that I can't seem to get around.
				// this hack is only implemented for these things. could be extended if needed
				if (!checkIfItemIsReallyClicked(_name, e))
					return;

				// Tested before the "Context" trim and the GlobalName swap, so these buttons go by
				// their raw Name and never reach the generic "Chart" branch below.
				if (_name.StartsWith("ChartBarPeriod"))
				{
					barPeriodButtonClick(ambiguousSenderItem);
					return;
				}

				//  Handle BarTimeRange buttons before generic Form remapping (Form... -> Chart...)
				if (_name.StartsWith("ChartRange_"))
				{
					barTimeRangeClick(ambiguousSenderItem);
					return;
				}


				// this is very important, as it sets these to be unique IDs, and not just type names as DotNet expects
				// the commands are then directed to the appropriate manager
				if (_name.IndexOf("Context") > -1) 
					_name = _name.Substring(0, _name.IndexOf("Context"));

				// Generic "buttonItem" names carry no routing prefix, so the routing name comes
				// from GlobalName. This replaces any "Context" trimming done just above.
				if (ambiguousSenderItem.Name.IndexOf("buttonItem") > -1) 
					_name = ambiguousSenderItem.GlobalName; // set in FormMdi.ItemProcessed

				// "Chart" names go to the selected chart, which gets the raw Name and not the
				// trimmed _name, so context variants keep their suffix. If no chart is selected
				// the click is dropped.
				if (_name.StartsWith("Chart"))
				{
					// The full template list is unchecked before the favourite button is checked.
					// Reversing this would leave two templates checked, and ApplyStyles would read
					// a wrong state.
					if (_name.StartsWith("ChartFavTemplate"))
					{
						// Ensure no templates are checked on the full list so we get an accurate state
						setCheckOnBarItemByPath("", "barTemplates", false);
						// Make sure the fav template button is checked so it replicates the state of the full list for ApplyStyles()
						SetItemChecked(ambiguousSenderItem.Name, true);
					}

					_appRoot.SelectedChartForm?.ItemClick(ambiguousSenderItem.Name, ambiguousSenderItem);
				}
				else if (_name.StartsWith("MdiScMan"))
				{
					_appRoot.ScanManager?.ItemClick(ambiguousSenderItem);
				}
				else if (_name.StartsWith("MdiAlertFormMan"))
				{
					_appRoot.SelectedFormAlertManager?.ItemClick(ambiguousSenderItem.Name, ambiguousSenderItem);
				}
				else if (_name.StartsWith("MdiSymMan"))
				{
					if (_symbolManager != null)
						_symbolManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("MdiSearchMan"))
				{
					if (_searchManager != null)
						_searchManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("MdiPopup"))
				{
					// Popup items are sent by whichever panel is showing. Any other panel ignores
					// them. Unlike the other branches, the managers are not checked for null here.
					if (ActivePanelName == "panelSymbols")
						_symbolManager.ItemClick(ambiguousSenderItem as ButtonItem);
					else if (ActivePanelName == "panelWorkspaces")
						_workSpaceManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("MdiWSMan"))
				{
					if (_workSpaceManager != null)
						_workSpaceManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("MdiAlertTab"))
				{
					if (_alertManager != null)
						_alertManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("Widget"))
				{
					_appRoot.SelectedChartForm?.WidgetItemClicked(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("Browser"))
				{
					_appRoot.SelectedBrowserForm?.ItemClick(ambiguousSenderItem.Name, ambiguousSenderItem);
				}
				else if (_name.StartsWith("Scan"))
				{
					// Routed to the active scan form with the untrimmed Name. If no scan form is
					// active, nothing happens.
					ActiveScanForm?.ItemClick(ambiguousSenderItem.Name, ambiguousSenderItem);
				}
				else if (_name.StartsWith("Layer"))
				{
					if (_layerManager != null)
						_layerManager.ItemClick(ambiguousSenderItem as ButtonItem);
				}
				else if (_name.StartsWith("Web"))
				{
					// Ignore these, because the BelbeNix.Controls.WebMenuComponent will pick these up
					if (!_name.StartsWith("WebMenu"))  // all webmenu items should be ignored. BUT these things should not be here, because the webcomponents are not added to the item list
					{
						// if there are unsaved intelligent charts, 
						if (_appRoot.SelectedForm is FormChart)
							((FormChart)_appRoot.SelectedForm).SaveIntelliCharts();

                        WebComponentItemClicked(ambiguousSenderItem as ButtonItem);  // done here because the web control does not have it's own control manager
					}
				}
				else if (_name.StartsWith("Form") || _name.StartsWith("Popup"))
				{
					// The selected form handles the item first. A focused SymbolComboBox then also
					// gets it through the control manager, so both may act on one click.
					if (_appRoot.SelectedForm != null)
						_appRoot.SelectedForm.ItemClick(ambiguousSenderItem.Name, ambiguousSenderItem);

					// see FormMdi.ItemProcessed
					if (ActiveControl is SymbolComboBox)
						_controlManager.ItemClick(ambiguousSenderItem as ButtonItem, ActiveControl);
				}
				else if (_name.StartsWith("MdiToolbar"))
				{
					// only action here is hide menu toolbar. all others are handled as global items
					ToggleToolbar(_name.Substring("MdiToolbar".Length));
				}
				else if (_name.StartsWith("Global") || _name.StartsWith("WatchList") || _name.StartsWith("Color"))
				{
					// WatchList items also change the symbol grid's contents, so the grid is
					// refreshed after the global handler runs.
					GlobalItemClick(sender, ambiguousSenderItem);
					if (_name.StartsWith("WatchList"))
						_symbolManager.RefreshSymbolGrid();
				}
				else if (_name.StartsWith("DynamicWatchlist"))
				{
					DynamicWatchlistItemClick(ambiguousSenderItem);
				}
				else if (_name.StartsWith("MdiFavWorkspace"))
				{
					FavIcon fav = FavIcon.FromBaseItem(ambiguousSenderItem);
					if (fav != null && File.Exists(fav.Data))
						OpenFile(fav.Data, true);
				}
				else if (_name.StartsWith("MdiWorkspaceTool"))
				{
					using (FormWorkspaceToolbar formWorkspace = new FormWorkspaceToolbar(_appRoot))
						formWorkspace.ShowDialog(this);
				}
				else
				{
					// MIDI hack dotnetbar has a problem with forms, they have to be unique, so the trailing number is removed , this doesn't work on some of them like trade plan 1 and controlmanager 2
					if (_name != null && _name.Length > 0 && Utils.getInt(_name.Substring(_name.Length - 1)) > 0)
						_name = _name.Substring(0, _name.Length - 1);
					
					// Only names that fell through every prefix test reach here, after one
					// trailing digit is stripped. For example "MdiClose2" becomes "MdiClose",
					// while "MdiClose0" is left as it is, because the digit must be greater than
					// zero. A listed "MdiClose2" case can therefore never match.
					switch (_name)
					{
						case "MdiEmailWorkspace":
							// The workspace is saved to a fresh temp path with ".bw" appended,
							// then attached to the email. The temp file is never deleted here.
							String wspaceName;
							wspaceName = Path.GetTempFileName() + ".bw";

							SaveWorkspace(wspaceName, false);
							string emailText = "BULLCHARTS TIP\r\n" +
												"\t\t\t\t\t\t\t\t\t\tSave this workspace to your hard disk,\r\n" +
												"\t\t\t\t\t\t\t\t\t\tthen you can open it in BullCharts.";
							Utils.sendEmail("BullCharts workspace", emailText, wspaceName);
							break;
						case "MdiActivateApp":
							if (Activation.CheckActivation())
							{
								Text = Preferences.AppName;
								SetItemVisible("MdiActivateApp", false);
								// MetaStock open is shown only when the process is not 64-bit.
								if (!Utils.is64Bit()) // because the appDesigner runs as a 32bit app can set this to visible to allow creation of xpm4 files
									SetItemVisible("MdiOpenMetaStock", true);
							}
						   break;
						case "MdiOpenMetaStock":
                            // Leaves with no action if MetaStock is not available or the dialog
                            // returns no symbol.
                            if (!_appRoot.DemandMetaStock())
								return;

							MSSymbolRef mssSymbolRef;
							MetaStockOpenDialog.PromptIntervalCollection(this, Preferences.MetaStockPath, out mssSymbolRef);

							if (mssSymbolRef == null)
								return;

							Security mssSecurity = new MetaStockSecurity(mssSymbolRef);

							// A MetaStock symbol is loaded as daily data, so an intraday chart is
							// switched to Day before the security is set. With no chart selected,
							// a new chart window is opened for it.
							if (_appRoot.SelectedChart != null)
							{
								// if its a daily symbol and the chart is intraday then set the interval to be daily
								if (BelbeNix.Data.PeriodInfo.IsIntraDay(_appRoot.SelectedChart.Period))
									_appRoot.SelectedChart.Period = BelbeNix.Data.Period.Day;

								_appRoot.SelectedChart.SetChartSecurity(mssSecurity);
							}
							else
								NewChartWindow(null, mssSecurity);

							SymbolBarSecurity = mssSecurity;
							break;
						case "MdiMultiMonitor":
							_fullScreen.MultiMonitor();
							break;
						case "MdiMaximiseWindow":
							if (ActiveMdiChildEx != null)
							{
								if (ActiveMdiChildEx.WindowState == FormWindowState.Normal)
									ActiveMdiChildEx.WindowState = FormWindowState.Maximized;
								else
									ActiveMdiChildEx.WindowState = FormWindowState.Normal;
							}
							break;
						case "MdiSlideShowFaster":
							// Each click multiplies the interval by 3/4, so 1000 ms becomes 750,
							// then 562. It only shrinks while the interval is above 300, which
							// gives a floor of about 226 ms. Integer division truncates.
							if (timerSlideShow.Interval > 300)
								timerSlideShow.Interval = timerSlideShow.Interval * 3 / 4;
							break;
						case "MdiSlideShowSlower":
							// Each click multiplies the interval by 4/3, so 750 ms becomes 1000.
							// There is no upper limit.
							timerSlideShow.Interval = timerSlideShow.Interval * 4 / 3;
							break;
						case "MdiSlideShow":
							// The faster and slower buttons follow the toggle's state. The timer
							// is set last, after DoAutoFlip.
							bool mdiSlideShow = ToggleButton("MdiSlideShow");
							
							SetItemEnabled("MdiSlideShowFaster", mdiSlideShow);
							SetItemEnabled("MdiSlideShowSlower", mdiSlideShow);
							DoAutoFlip();

							timerSlideShow.Enabled = mdiSlideShow;
							break;
						case "MdiRenameTab":
							PromptRenameTab();
							break;
						case "MdiArrangeTabs":
							PromptArrangeTabs();
							break;
						case "MdiTabsAlphabetical":
							SortTabsAlphabetical = ToggleButton("MdiTabsAlphabetical");
							break;
						case "MdiSymbolLinked":
							// Sync-all is enabled only while linking is on, and turning linking on
							// pushes the current symbol to all charts at once.
							if (ToggleButton("MdiSymbolLinked"))
							{
								SetItemEnabled("MdiSetAllChartToSync", true);
								UpdateAllSymbols();
							}
							else
								SetItemEnabled("MdiSetAllChartToSync", false);

							CheckChartSyncModeBtnAllCharts();
							break;
						case "MdiSetAllChartToSync":
							SetAllChartsToSyncMode();
							if (SymbolLinked)
								UpdateAllSymbols();
							break;
						case "PaneSyncSymbol": // ugly way to support this
							if (_appRoot.SelectedChart != null)
							{
								_appRoot.SelectedChart.SyncSymbol = ToggleButton("PaneSyncSymbol");

								if (_appRoot.SelectedChart.SyncSymbol)
									_appRoot.SelectedChart.SyncPaneSecurity();
							}
							break;
						case "MdiViewTabStrip":
							tabStrip.Visible = ToggleButton("MdiViewTabStrip");
							break;
						case "MdiStatusDataAgent":
							SourceManager.DataSource.OnStatusIconClicked();
							break;
						case "MdiOpenRecent":
							OpenFile(ambiguousSenderItem.Text, false);
							break;
						case "MdiNewChartPrompt":
							PromptNewChart(true);
							break;
						case "MdiNewChart":
							PromptNewChart(false);
							break;
						case "MdiMarketScan":
							ShowScanManager(); // brings the Panel manager into focus, which in turn makes the control menu appear
							_scanManager.NewScan(new BasicScan(true));
							break;
						case "MdiWatchList":
							WatchListGroup.CreateNewWatchList(_appRoot);
							break;
						case "MdiCheckForUpdate":
							checkForUpdate(true);
							break;
						case "MdiScanResults":
							ShowScanManager(); // brings the MdiScanManager into focus, which in turn makes the control menu appear
							FormScanResults frmScanResults = new FormScanResults(_appRoot);
							AddWindow(frmScanResults);
							break;
						case "MdiSymbolManager":
							TogglePanelVisible("panelSymbols", "MdiSymbolManager");
							break;
						case "MdiScanManager":
							TogglePanelVisible("panelScans", "MdiScanManager");
							break;
						case "MdiNewPortfolio": // the below causes problems for multiple tabs, 2 tabs issue too items in the menu
						case "MdiPortfolioManager":	
							// The same entry serves both names. If the portfolio is already open,
							// "MdiPortfolioManager" collapses and closes it and "MdiNewPortfolio"
							// adds one. If it is closed, the symbol panel is opened with only the
							// portfolio tree expanded, and then the chosen action runs.
							if (_symbolManager.IsPortfolioOpen())
							{
								// Collapse and close the panel
								if (ambiguousSenderItem.Name == "MdiPortfolioManager")
								{
									_symbolManager.PortfolioWatchListNode.Collapse();
									_symbolManager.ClosePortfolioManager();
								}
								// Add a new portfolio
								else
									_symbolManager.NewPortfolio();
							}
							else 
							{
								// Open the panel
								SetPanelVisible("panelSymbols", "MdiSymbolManager", true);
								_symbolManager.CollapseAllTrees();
								_symbolManager.PortfolioWatchListNode.ExpandAll();

								// Add a new portfolio
								if (ambiguousSenderItem.Name == "MdiNewPortfolio")
								{
									_symbolManager.NewPortfolio();
								}
								// Open open Portfolio Manager panel right away
								else
								{
									_symbolManager.PopupPortfolioManager(false);
								}
							}
							break;
						case "MdiQuickSearchManager":
							TogglePanelVisible("panelSearch", "MdiQuickSearchManager");
							break;
						case "MdiLayerManager":
							TogglePanelVisible("panelLayer", "MdiLayerManager");
							break;
						case "MdiWorkspaceManager":
							TogglePanelVisible("panelWorkspaces", "MdiWorkspaceManager");
							break;
						case "MdiAlertManager":
							TogglePanelVisible("panelAlerts", "MdiAlertManager");
							break;
						case "MdiTogglePanelBar":
							TogglePanelBarVisible();
							break;
						case "MdiOpen":
							PromptOpenFile();
							break;
						case "MdiFloatWindow":
							if (ActiveMdiChildEx != null)
								FloatWindow(ActiveMdiChildEx, ActiveMdiChildEx.MdiParent != null);
							break;
						case "MdiClose":
						case "MdiClose2":
							if (ActiveMdiChildEx != null)
								ActiveMdiChildEx.Close();
							break;
						case "MdiCloseAllButThis":
							// The loop runs backwards because closing a form may remove it from
							// _allForms while the loop is still going.
							for (int i = _allForms.Count - 1; i >= 0; i--)
							 if (_allForms[i] != ActiveMdiChildEx)
							   ((Form)_allForms[i]).Close();
							break;
						case "MdiCloseWorkspace":
							// The workspace name is cleared only if every window actually closed,
							// so a cancelled close keeps the current file.
							if (CloseAllWindows(false))
								WorkspaceFileName = null;
							break;
						case "MdiSaveWorkspace":
							PromptSaveWorkspaceAs();
							break;
						case "MdiExit":
							Close();
							break;
						case "MdiFullScreen":
							_fullScreen.IsFullScreen = !_fullScreen.IsFullScreen;
							break;
						case "MdiPreferences":
							PromptAppPreferences();
							break;
						case "MdiCustomize":
							dotNetBarManager.Customize(); // shows the customize dialog
							break;
						case "MdiInfoWindowHide":
							_showInfoWindowBar = false;
							// Hiding the bar clears only its own flag. Visibility is then set from
							// the combined flag, which may keep the window shown for other
							// reasons.
							InfoWindowVisible = _combinedInfoWindowVisible; // control visuals and layout
							break;
						case "MdiInfoWindowProps":
							// TopMost is cleared on a floating info window host so the properties
							// dialog is not covered by it.
							if (_infoWindowBar.Parent is Form)
								((Form)_infoWindowBar.Parent).TopMost = false;
							using (InfoWindowProps infoProps = new InfoWindowProps(_appRoot))
								infoProps.ShowDialog(this);	
							break;
						case "MdiUnFloatAll":
							UnFloatAllWindow();
							break;
						case "MdiBackup":
							FormBackup backup = new FormBackup(BackupRestore.Backup);
							backup.ShowDialog(this);
							break;
						case "MdiRestore":
							FormBackup restore = new FormBackup(BackupRestore.Restore);
							if (restore.ShowDialog(this) == DialogResult.OK) Close();
							break;
						case "MdiTradePlanner":
							// If the trade calculator was disposed, showing it throws
							// ObjectDisposedException. It is then rebuilt, its data source and
							// apply handler are set up again, and it is shown. An already visible
							// calculator is left alone.
							try
							{
								// overcome CorpAction issue when visibility of _tradeCalc is false because of multiple 
								// active windows with different associations. First the DS is changed and then 
								// the view is changed resulting in a Btn exception
								if (!_tradeCalc.Visible)
								{
									_tradeCalc.SetDataSourceParameters(SourceManager.DataSource, BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider, BelbeNix.BullAlert.Preferences.Instance.IdProvider);
									_tradeCalc.Show(this);
								}
							}
							catch (ObjectDisposedException)
							{
								_tradeCalc = new TradePlanner.Core.View.TradeCalculator();
								_tradeCalc.SetDataSourceParameters(SourceManager.DataSource, BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider, BelbeNix.BullAlert.Preferences.Instance.IdProvider);
								_tradeCalc.ApplyEvent += new TradePlanner.Core.View.TradeCalculator.TradeCalculatorEventHandler(TradePlannarApplyEventUpdate);
								_tradeCalc.Show(this);
							}
							// Runs on both paths, so the calculator always gets the symbol bar's
							// current symbol.
							_tradeCalc.SetCurrentSymbol(SymbolBarSecurity.Symbol);
							break;
						case "MdiGetLatestData":
							// These data commands quit early unless CheckMode passes.
							if (!CydeToDataSource.CheckMode())
								return;

							LaunchDownloader();
							IpcChannelClient.openBcDownloaderSettingsDialog();
							break;
						case "MdiGetLiveSnapshot":
							if (!CydeToDataSource.UpdateLiveSnapshot(this._appRoot))
								return;

							// After a successful snapshot, dynamic watchlists refresh. Charts are
							// told the server is up only when the live snapshot detail is not
							// granted.
							BellaTor.WatchlistDataRequester.refreshAll();

							if (!_appRoot.AccessDetail("Data.Live.MarketSnapshot", false))
							{
								foreach (Form formChart in this.MdiChildrenEx)
								{
									if (formChart is FormChart)
										((IFormChild)formChart).ServerUp();
								}
							}
							
							// When the above AccessCheck changes, don't forget to update the alert timerCycleRealTimeAlerts_Tick
							// ScanResults look to the local data, which does not get updated by the snapshot
							if (Preferences.RunAlertAfterDownloadSnapshot)
							{
								AlController.RunAlertScan(AlertScanType.LOCAL);
								_alertManager?.SyncAlertWatchList();
							}
							break;
						case "MdiLogin":
							if (!CydeToDataSource.CheckMode())
								return;

							// the data agent clears existing login details!!!
							BelbeNix.BullSignal.RemotingAgent.DataAgent.PropertyBox(); // this will clear the logindetailsprovidor if cleared

							IpcChannelClient.updateLoginDetails();

							break;
						case "MdiServerMessageHistory":
							if (!CydeToDataSource.CheckMode())
								return;

							BelbeNix.BullSignal.RemotingAgent.DataAgent.MessageHistoryBox(this);
							break;
						case "MdiWindowVert":
							MdiLayout = LayoutMethod.Vertical;
							LayoutWindows();
							break;
						case "MdiWindowHorz":
							MdiLayout = LayoutMethod.Horizontal;
							LayoutWindows();
							break;
						case "MdiWindowTile":
							MdiLayout = LayoutMethod.Tile;
							LayoutWindows();
							break;
						case "MdiWindowCascade":
							// Cascade uses the built-in Windows Forms layout, so the custom layout
							// mode is set to None and later relayouts won't override it.
							LayoutMdi(System.Windows.Forms.MdiLayout.Cascade);
							MdiLayout = LayoutMethod.None;
							break;
						case "MdiHelpBullCharts":
							// Each help link opens in the default browser. If the start fails, the
							// user gets a warning instead of an exception.
							try
							{
                                Process.Start("https://help.example/knowledge-base/user-guide/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpBullChartsIntro":
							try
							{
								Process.Start("https://help.example/knowledge-base/getting-started/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpBullScan":
							try
							{
								Process.Start("https://help.example/knowledge-base/bullscan-manager/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpBullScript":
							ShowChmHelp("BullScript.chm", null);
							break;
						case "MdiWhatIsNew":
							try
							{
								Process.Start("https://help.example/knowledge-base/whats-new/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpForum":
							try
							{
								Process.Start("http://help.example/forum/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpKnowledgeBase":
							try
							{
								Process.Start("https://help.example");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpCreditCard":
							try
							{
								  Process.Start("https://accounts.example/accounts/accounts.asp?selection=Payment+Details" + getIdPwQueryString());
							}
							catch
							{
								 MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpEmail":
							try
							{
							   Process.Start("https://accounts.example/accounts/accounts.asp?selection=Email+Address" + getIdPwQueryString());
							}
							catch
							{
							   MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpPassword":
							try
							{
							   Process.Start("https://accounts.example/accounts/accounts.asp?selection=Password");
							}
							catch
							{
							   MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpTermsOfUse":
							try
							{
								Process.Start("https://help.example/knowledge-base/terms-and-conditions/");
							}
							catch
							{
								MessageBox.Show("Could not open web browser", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							break;
						case "MdiHelpContact":
							using (FormContactUs frmContactUs = new FormContactUs())
								frmContactUs.ShowDialog(this);
							break;
						case "MdiHelpTesting":
							using (FormTesting frmTest = new FormTesting())
								frmTest.ShowDialog(this);
							break;
						case "MdiHelpAbout":
							using (BelbeNix.Controls.FormAbout frmAbout = new BelbeNix.Controls.FormAbout())
								frmAbout.ShowDialog(this);
							break;
						case "MdiDiagnosticsSystemSummary":
							using (BelbeNix.ChartsFramework.Helpers.FormDiagSummary frmSummary = new BelbeNix.ChartsFramework.Helpers.FormDiagSummary())
								frmSummary.ShowDialog(this);	
							break;
						case "MdiDiagnosticsNetwork":
							using (FormDiagNetwork frmDiag = new FormDiagNetwork())
								frmDiag.ShowDialog(this);
							break;
						case "MdiAlertClearAlerts":
							AlController.ClearAllAlerts();
							break;
						case "MdiAlertScan":
							AlController.RunAlertScan(AlertScanType.MANUAL);
							break;
						case "MdiAlertCentre":
							FormAlertManager frmAlertManager = GetFormAlertManager();
							if (frmAlertManager == null)
								return;
							SelectForm(frmAlertManager);
							break;
						case "MdiAlertSetAlert":
							// With no chart selected, the new alert starts with an empty symbol.
							string symbol = _appRoot.SelectedChart == null ? "" : _appRoot.SelectedChart.Symbol;
							AlController.BulidNewAlert(symbol);
							break;
						case "MdiAlertHistory":
							FormAlertHistory frmAlertHis = new FormAlertHistory();
							frmAlertHis.ShowDialog(this);
							break;

						case "MdiAlertGlobalProps":
							FormAlertGlobalProps frmAlertProps = new FormAlertGlobalProps();
							frmAlertProps.ShowDialog(this);
							break;
						case "MdiFontIncrease":
							// Font size and default view apply only to a selected watchlist grid.
							// For any other form these cases do nothing.
							if (_appRoot.SelectedForm is WatchlistGridView)
							((WatchlistGridView)_appRoot.SelectedForm).ChangeFontSize(true);
							break;
						case "MdiFontDecrease":
							if (_appRoot.SelectedForm is WatchlistGridView)
								((WatchlistGridView)_appRoot.SelectedForm).ChangeFontSize(false);
							break;
						case "MdiApplyAsDefaultView":
							if (_appRoot.SelectedForm is WatchlistGridView)
								((WatchlistGridView) _appRoot.SelectedForm).saveDefaultView();
							break;
					}
				}
			}
			finally
			{
				FreezePainting = false;
			}
		}
    }
}
