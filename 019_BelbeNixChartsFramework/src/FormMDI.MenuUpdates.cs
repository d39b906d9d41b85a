/*
 * Keeps the main window's menus in step with what is selected. It reads the active MDI child, the
 * focused control, and the chart and chart control held on _appRoot, then sets items visible,
 * enabled, checked or relabelled by name. Saving a workspace goes from PromptSaveWorkspaceAs to
 * SaveWorkspace, which writes a binary-serialized WorkspaceInfo to a .bw file. It then calls
 * AddToRecentFiles, which keeps the registry list "RecentFiles" that UpdateRecentMenu turns into
 * submenu buttons. Other handlers open browser windows for web service items, show CHM help, set
 * the bar period, and filter out repeated menu clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using DevComponents.DotNetBar;

using BelbeNix.Agent;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Controls.Grid;
using BelbeNix.Data;
using BelbeNix.ChartsFramework.Helpers;
using BelbeNix.ChartsFramework;

using File = System.IO.File;

namespace BelbeNix.ChartsFramework
{
	using Utils = BelbeNix.Common.Utils;
	/// <summary>
	/// This is the primary form of the charting framework application
	/// </summary>
	public partial class FormMDI : OfficeForm

	{
		/// <summary>
		/// Asks the user where to save the workspace, saves it there, and returns the path, or an
		/// empty string on Cancel. For example, if Workspace.bw and Workspace(1).bw already exist
		/// in the default folder, the name offered is Workspace(2).
		/// </summary>
		public string PromptSaveWorkspaceAs()
		{
			// Prepare default...
			string proposedName = WorkspaceFileName;
			// A name that already carries a numbered suffix falls back to plain "Workspace", so
			// the suffix loop below does not stack suffixes such as "Workspace(1)(1)".
			if (proposedName == null || proposedName.IndexOf("Workspace(") > -1)
				proposedName = "Workspace";
			saveWorkspaceDialog.FileName = FileHelpers.DefaultPath("Workspace", proposedName);
			string prepend = saveWorkspaceDialog.FileName;
			int suffix = 1;

			// Each try rebuilds the name from the unsuffixed base held in
			// saveWorkspaceDialog.FileName, so at most one "(n)" is ever appended. Suffixes are
			// tried as 1, 2, 3 and so on until no .bw file of that name exists.
			while (File.Exists(prepend + ".bw"))
			{
				prepend = saveWorkspaceDialog.FileName + "(" + suffix + ")";
				suffix++;
			}
			saveWorkspaceDialog.FileName = prepend;

			// Prompt...
			if (saveWorkspaceDialog.ShowDialog(this) == DialogResult.Cancel)
				return "";

			// Get Name...
			string path = saveWorkspaceDialog.FileName;
			// The path the user picked is forced to end in .bw before saving.
			if (Path.GetExtension(path.ToLower()) != "bw")
				path = BelbeNix.Controls.FileUtils.ForceFileExtension(path, ".bw");
			// Stores the chosen folder under the same "Workspace" key that DefaultPath read above.
			FileHelpers.RememberPath(saveWorkspaceDialog, "Workspace");
			SaveWorkspace(path, true);

			// Update Manager
			if (_workSpaceManager != null)
			{
				// Refreshes the workspace manager panel, when one exists, only after the file has
				// been written.
				_workSpaceManager.Populate();
			}

			return path;
		}

		/// <summary>
		/// Saves the current workspace to fileName. Any exception is reported in a message box and
		/// not rethrown, so callers cannot tell that the save failed. When addToRecent is true, the
		/// window title and the recent-files list are updated too.
		/// </summary>
		public void SaveWorkspace(string fileName, Boolean addToRecent)
		{
			try
			{
				if (addToRecent)
					WorkspaceFileName = Path.GetFileNameWithoutExtension(fileName);
				// Serializing into memory before the file is opened means a serialization error
				// leaves any existing file untouched. File.Open with FileMode.Create would
				// truncate that file.
				MemoryStream stream = new MemoryStream();
				BinaryFormatter formatter = new BinaryFormatter();
				WorkspaceInfo info = new WorkspaceInfo(_appRoot);
				formatter.Serialize(stream, info);

				// Clears attributes such as read-only, so that opening the existing file for
				// writing does not fail.
				if (File.Exists(fileName))
					File.SetAttributes(fileName, FileAttributes.Normal);
				// Write the bw file..
				using (Stream fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write))
				{
					// GetBuffer returns the whole internal array, which can be longer than the
					// data, so only stream.Length bytes are written.
					fileStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
				}
				if (addToRecent)
					AddToRecentFiles(fileName);
				// Save the al2 file...
				SyncAlertInfo();
			}
			catch (Exception e)
			{
				MessageBox.Show("A problem was encountered while trying to save your workspace:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Rebuilds the recent-files submenu. Each entry is a button named "MdiOpenRecent" whose
		/// text is the stored path, and the parent item is disabled when the list is empty. Any
		/// exception is swallowed, so the menu is simply left as it was.
		/// </summary>
		public void UpdateRecentMenu()
		{
			try
			{
				int limit = Preferences.RecentFiles;
				IList files = Registry.GetList("RecentFiles");
				// Trims the list to the preference limit before items are built from it.
				while (files.Count > limit)
					files.RemoveAt(limit);
				ButtonItem item = GetButton("MdiRecentFiles");
				if (item != null)
				{
					item.Enabled = (files.Count > 0);
					item.SubItems.Clear();
					foreach (string name in files)
					{
						ButtonItem newItem = new ButtonItem("MdiOpenRecent", name);
						item.SubItems.Add(newItem);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Moves fileName to the top of the recent list without duplicating it, then trims the list
		/// to the limit. For example, with limit 3 and [A,B,C], adding B gives [B,A,C], and adding
		/// D gives [D,B,A,C], trimmed to [D,B,A].
		/// </summary>
		public void AddToRecentFiles(string fileName)
		{
			int limit = Preferences.RecentFiles;
			IList files = Registry.GetList("RecentFiles");
			files.Remove(fileName);
			files.Insert(0, fileName);
			while (files.Count > limit)
				files.RemoveAt(limit);
			Registry.SaveList("RecentFiles", files);
		}

		/// <summary>
		/// The setter also updates the window caption. With null the caption is just the
		/// application name; with "MyWs" it becomes the application name followed by " - MyWs".
		/// </summary>
		public string WorkspaceFileName
		{
			get
			{
				return _workspaceFileName;
			}
			set
			{
				_workspaceFileName = value;
				if (value == null)
					Text = Preferences.AppName;
				else
					Text = Preferences.AppName + " - " + _workspaceFileName;
			}
		}

		/// <summary>
		/// The Actions submenu is all-or-nothing. Every subitem is disabled when the active child
		/// is a FormScanResults with ViewReject set, and enabled otherwise.
		/// </summary>
		public void UpdateActionMenu()
		{
			// Get Active Child...
			Form childForm = ActiveMdiChildEx;
			bool enabled = true;
			if (childForm != null && (childForm is FormScanResults) && ((FormScanResults)childForm).ViewReject)
				enabled = false;
			BaseItem baseItem = GetItem("MdiMenuActions");
			if (baseItem != null)
			{
				foreach (BaseItem subItem in baseItem.SubItems)
				{
					subItem.Enabled = enabled;
				}
			}
		}

		/// <summary>
		/// Sets the Edit menu for whatever has focus. Chart editing items are hidden when a manager
		/// panel or grid is focused, or when scan results are active. Scan results and charts then
		/// get their own enable rules. Manager panels instead set their own items through their
		/// UpdateEditMenu methods.
		/// </summary>
		private void UpdateEditMenu()
		{
			//Chart.
			BelbeNix.Charts.Chart chart = _appRoot.SelectedChart;
			BelbeNix.Charts.ChartControl cc = _appRoot.SelectedChartControl;
			// True when focus is in a side panel, a grid or the symbol list, none of which use
			// chart undo, cut or paste.
			bool symbolPanel = (ActiveControl is SymbolManager || ActiveControl is ScanManager || ActiveControl is Grid || _symbolManager.SymbolListHasFocus || ActiveControl is WorkspaceManager || ActiveControl is LayerManager || ActiveControl is AlertManager);
			bool chartForm = !(ActiveControl is FormScanResults);
			SetItemVisible("FormUndo", !symbolPanel & chartForm);
			SetItemVisible("FormRedo", !symbolPanel & chartForm);
			SetItemVisible("FormCut", !symbolPanel & chartForm);
			SetItemEnabled("GlobalDelete", !symbolPanel & chartForm);
			SetItemVisible("FormPaste", !symbolPanel & chartForm);
			SetItemVisible("FormDelete", !symbolPanel & chartForm);
			SetItemVisible("ChartDeleteAll", !symbolPanel & chartForm);
			SetItemEnabled("GlobalSelectAll", !symbolPanel & chartForm);
			SetItemVisible("GlobalCopy", true);
			if (!symbolPanel)
			{
				SetItemEnabled("GlobalCopy", true);
				bool canSelectAll = true;
				if (ActiveControl is FormScanResults)
				{
					canSelectAll = ((FormScanResults)ActiveControl).CanSelectAll;
				}
				SetItemEnabled("GlobalSelectAll", canSelectAll);
				SetItemVisible("GlobalCreateAsWatchList", false);
				// The symbol-oriented commands (copy symbols, create watch list) apply only to
				// scan results, where they need rows in the grid.
				SetItemVisible("GlobalCopySymbols", !chartForm);
				if (!chartForm)
				{
					SetItemVisible("GlobalCreateAsWatchList", true);
					SetItemVisible("GlobalPopupAddToWatchList", true);
					SetItemEnabled("GlobalCopy", ((FormScanResults)ActiveControl).GridHasResult);
					SetItemEnabled("GlobalCopySymbols", ((FormScanResults)ActiveControl).GridHasResult);
					SetItemEnabled("GlobalCreateAsWatchList", ((FormScanResults)ActiveControl).CanSelectAll);
					SetItemEnabled("GlobalPopupAddToWatchList", ((FormScanResults)ActiveControl).CanSelectAll);
				}

				if (chart != null)
				{
					SetItemEnabled("GlobalDelete", (cc != null && cc.SelectedWidgets.Count > 0));
					// Copy needs exactly one selected widget. That widget must not be a Plot, and
					// its name must contain neither "Gann Angle Trendline" nor "Alert Line".
					SetItemEnabled("GlobalCopy", (cc != null && cc.SelectedWidgets.Count == 1 && !(cc.SelectedWidgets.GetAny() is Plot) && ((Widget)cc.SelectedWidgets.GetAny()).Name.IndexOf("Gann Angle Trendline") == -1 && ((Widget)cc.SelectedWidgets.GetAny()).Name.IndexOf("Alert Line") == -1));
					// Paste is offered only while the clipboard holds data in the "widget" format.
					SetItemEnabled("FormPaste", (cc != null && Clipboard.ContainsData("widget")));
					SetItemEnabled("GlobalPopupAddToWatchList", true);
				}
			}
			else
				if (ActiveControl is SymbolManager || ((ActiveControl is Grid) && (ActiveControl.Parent) is SymbolManager) || _symbolManager.SymbolListHasFocus)
			{
				// The panel checks run in order and the first match wins. A Grid whose parent is
				// the SymbolManager is therefore handled by the symbol manager.
				_symbolManager.UpdateEditMenu();
			}
			else
				if (ActiveControl is SearchManager || ((ActiveControl is Grid) && (ActiveControl.Parent) is SearchManager) || _searchManager.SymbolListHasFocus)
			{
				_searchManager.UpdateEditMenu();
			}
			else
				if (ActiveControl is ScanManager)
			{
				_scanManager.UpdateEditMenu();
			}
			else
				if (ActiveControl is WorkspaceManager)
			{
				_workSpaceManager.UpdateEditMenu();
			}
			else
				if (ActiveControl is LayerManager)
			{
				_layerManager.UpdateEditMenu();
			}
			else
				if (ActiveControl is AlertManager)
			{
				_alertManager.UpdateEditMenu();
			}
			if (chart != null && symbolPanel)
			{
				// The undo and redo labels name the pending command, and revert to a bare "Undo"
				// or "Redo" when there is none.
				SetItemEnabled("FormUndo", chart.CommandList.CanUndo);
				SetItemEnabled("FormRedo", chart.CommandList.CanRedo);
				if (chart.CommandList.CanUndo)
					SetItemText("FormUndo", "Undo " + chart.CommandList.UndoName());
				else
					SetItemText("FormUndo", "Undo");
				if (chart.CommandList.CanRedo)
					SetItemText("FormRedo", "Redo " + chart.CommandList.RedoName());
				else
					SetItemText("FormRedo", "Redo");
			}

			if (chart != null)
			{

				// This runs last, so whenever a chart is selected the enabled state of FormUndo
				// comes from the chart control's undo list. That replaces any value set earlier in
				// this method.
				SetItemEnabled("FormUndo", cc.checkIfThereIsItemsInUndoList());

			}

		}

		/// <summary>
		/// Checks a toolbar toggle item when its bar exists and is visible. The bar name is "bar"
		/// plus the item name after "MdiToolbar", with two exceptions: "MdiToolbarDrawing" maps to
		/// "barDrawing", but "MdiToolbarTraining" maps to "TrainingBar" and "MdiToolbarSecurity" to
		/// "barSymbol".
		/// </summary>
		private void UpdateViewToolbars(BaseItem item)
		{
			ButtonItem buttonItem = item as ButtonItem;
			if (buttonItem == null || item.Name.StartsWith("MdiToolbar") == false)
				return;
			string barName = "bar" + item.Name.Substring("MdiToolbar".Length);
			if (barName == "barTraining")
				barName = "TrainingBar";
			else
				if (barName == "barSecurity")
				barName = "barSymbol";
			Bar bar = GetBar(barName);
			buttonItem.Checked = (bar != null && bar.Visible == true);
		}

		private void UpdateViewMenu()
		{
			// Each toolbar toggle that is visited gets its check mark from UpdateViewToolbars.
			VisitAllItems("MdiToolbar", true, new ItemVisitor(UpdateViewToolbars));
			BelbeNix.Charts.ChartControl cc = _appRoot.SelectedChartControl;
			BelbeNix.Charts.Chart chart = _appRoot.SelectedChart;

			if (chart != null)
			{
				SetItemChecked("ChartViewLeftAxis", chart.LeftMargin.Visible);
				SetItemChecked("ChartViewRightAxis", chart.RightMargin.Visible);
				SetItemChecked("ChartViewVolumePane", cc.VolumePaneVisible);
				SetItemChecked("ChartViewNotesPane", cc.NotesPaneVisible);
				SetItemChecked("ChartViewTimeAxis", cc.TimePaneVisible);
				SetItemEnabled("ChartShowHiddenItems", chart.HasHiddenItems());
				SetItemChecked("ChartStackIndicators", chart.IndicatorDisplayMode == IndicatorViewMode.Stacked);
			}
		}

		/// <summary>
		/// The axis property items are enabled only while that axis is shown. The widget item names
		/// the single selected widget, giving for example "Trendline Properties...", and is
		/// disabled for zero or several selected widgets.
		/// </summary>
		private void UpdateFormatMenu()
		{
			BelbeNix.Charts.Chart chart = _appRoot.SelectedChart;
			BelbeNix.Charts.ChartControl cc = _appRoot.SelectedChartControl;

			if (chart != null)
			{
				SetItemEnabled("ChartLeftAxisProps", chart.LeftMargin.Visible);
				SetItemEnabled("ChartRightAxisProps", chart.RightMargin.Visible);
				if (cc.SelectedWidgets.Count == 1)
				{
					SetItemEnabled("ChartWidgetProps", true);
					SetItemText("ChartWidgetProps", ((Widget)cc.SelectedWidgets.GetAny()).Name + " Properties...");
				}
				else
				{
					SetItemEnabled("ChartWidgetProps", false);
					SetItemText("ChartWidgetProps", "Selected Object...");
				}
				SetItemText("ChartTimeAxisProps", "&Time Axis...");
			}
		}

		private void UpdateWindowMenu()
		{
			// Tile, cascade and arrange need at least one child window. The Float item is checked
			// when the active child has no MdiParent, that is, when it is floating.
			bool enable = (MdiChildrenEx.Count > 0);
			SetItemEnabled("MdiWindowTile", enable);
			SetItemEnabled("MdiWindowVert", enable);
			SetItemEnabled("MdiWindowHorz", enable);
			SetItemEnabled("MdiWindowCascade", enable);
			SetItemEnabled("MdiUnFloatAll", HasFloatingWindow);
			SetItemEnabled("MdiFloatWindow", ActiveMdiChildEx != null);
			SetItemChecked("MdiFloatWindow", (ActiveMdiChildEx != null && ActiveMdiChildEx.MdiParent == null));
		}

		private void UpdateToolsMenu()
		{
			SetItemVisible("MdiPortfolioManager", true);
		}

		private void UpdateAlertMenu()
		{
			// Global alert properties stay enabled, while the hide and delete alert items are kept
			// hidden.
			SetItemEnabled("MdiAlertGlobalProps", true);
			SetItemVisible("MdiAlertHideAlerts", false);
			SetItemVisible("MdiAlertDelete", false);
		}

		private void PromptAppPreferences()
		{
			using (FormPreferences dialog = new FormPreferences())
			{
				dialog.AppRoot = _appRoot;
				// Only an OK that actually changed settings triggers the full refresh in
				// DatabaseUpdated.
				if (dialog.ShowDialog(this) == DialogResult.OK && dialog.Changed)
					DatabaseUpdated();
				// Abort: a restore from the dialog, after which the program ends.
				else if (dialog.DialogResult == DialogResult.Abort)
					Close();
			}
		}

		/// <summary>
		/// Toggles percent mode. If the selected chart is already in percent mode, it is switched
		/// off at once. Otherwise the dialog is shown only when every price plot after the first
		/// has the chart's own symbol. If any overlay uses another symbol, the form's OK handler is
		/// run directly without showing it.
		/// </summary>
		public void PromptPercent()
		{
			if (_appRoot.SelectedChart.isPercentMode)
			{
				PercentApplyChange(false, DateTime.MinValue, false, "");
				return;
			}
			bool doExec = true;
			bool doDefaultOk = true;
			foreach (Widget widget in _appRoot.SelectedChart.PricePane.Widgets)
			{
				// The flag makes the loop skip the first widget in the price pane.
				if (doExec)
				{
					doExec = false;
					continue;
				}
				if (widget is PricePlot && ((Plot)((PricePlot)widget)).DataSet.Symbol != _appRoot.SelectedChart.Symbol)
				{
					doDefaultOk = false;
					break;
				}
			}
			if (doDefaultOk)
			{
				using (BelbeNix.ChartsFramework.Helpers.FormPercent dialog = new BelbeNix.ChartsFramework.Helpers.FormPercent(_appRoot))
				{
					dialog.AppRoot = _appRoot;
					dialog.ShowDialog(this);
				}
			}
			else
			{
				BelbeNix.ChartsFramework.Helpers.FormPercent percentWindow = new BelbeNix.ChartsFramework.Helpers.FormPercent(_appRoot);
				percentWindow.btnOK_Click(null, null);
			}
		}

		/// <summary>
		/// Refreshes the search manager's memo checkbox and rebuilds the symbol tree. It then tells
		/// every child form that implements IFormChild. The null checks allow this to run before
		/// those panels exist.
		/// </summary>
		public void DatabaseUpdated()
		{
			if (_searchManager != null)
				_searchManager.CheckChartMemoCheckBoxEnabled();
			if (_symbolManager != null)
				_symbolManager.RebuildEntireTree();
			ChartDatabaseUpdated();
		}

		public void ChartDatabaseUpdated()
		{
			foreach (Form child in MdiChildrenEx)
			{
				if (child is IFormChild)
					((IFormChild)child).DatabaseUpdated();
			}
		}

		/// <summary>
		/// Opens a browser window for a web service menu item. The lookup key is the item name
		/// without its "Web" prefix, so "WebNewsPDF" looks up "NewsPDF" in _linkMap. Nothing
		/// happens if the connection check fails or no entry is found.
		/// </summary>
		private void WebComponentItemClicked(ButtonItem item)
		{
			string name = item.Name;
			if (name.StartsWith("Web"))
				name = name.Substring("Web".Length);
			if (!_appRoot.CheckConnection("access " + item.Text.Replace("&", "")))
				return;
			BelbeNixServiceEntry info = (BelbeNixServiceEntry)_linkMap[name];
			if (info == null)
				return;
			string symbols = "";
			if (item.Tag is string)
				symbols = item.Tag.ToString();
			// Get Symbol...
			BelbeNix.BullCharts.Common.Security symbol = PendingSecurity;
			// The pending security is used first, then the symbol bar's security, and the user is
			// prompted only if the service needs one and both are null.
			if (symbol == null)
				symbol = SymbolBarSecurity;
			if (info.SymbolRequired && symbol == null)
			{
				using (SymbolDialog dialog = new SymbolDialog())
				{
					// Loops until the dialog yields a security. Cancelling the dialog, or choosing
					// Cancel on the warning, ends the whole action.
					for (; ; )
					{
						if (DialogResult.OK != dialog.ShowDialog(this))
							return;
						symbol = dialog.Security;
						if (symbol != null)
							break;
						if (DialogResult.Cancel == MessageBox.Show("You need to enter a security\r\nsymbol to see this report.", Preferences.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
							return;
					}
				}
			}
			// Manufacture Symbol Form Child...

			IFormBrowser window;
			// Services whose name contains any entry of servicesUsingWebView2 use the WebView2
			// window. For NewsPDF that window is created and the method returns without adding it
			// here.
			if (servicesUsingWebView2.Any(info.ServiceName.Contains))
			{
                if(info.ServiceName == "NewsPDF")
                {
					if(item.Tag != null)
					window = new FormBrowserWebView2(_appRoot, info.ServiceName, info.SymbolRequired, item.Tag.ToString());
					return;
				}
				else
				window = new FormBrowserWebView2(_appRoot, info.ServiceName, info.SymbolRequired);
			}
			else
            {
				string pdfName = item.Text;
				if (info.ServiceName == "NewsPDF")
                {
                    if (item.Tag != null)
                    {
						pdfName = item.Tag.ToString();
                    }
                }

				window = new FormBrowser(_appRoot, info.ServiceName, info.SymbolRequired, pdfName);
	
                // When PDFs open outside the application, the NewsPDF window is built but not
                // added.
                if (Utils.openPdfOutside && info.ServiceName == "NewsPDF")
                {
					return;
				}
			}
			if (item.Text != null)
				window.TitleName = item.Text;
			// The chosen symbol also becomes the symbol bar's security, but only for windows that
			// use a symbol.
			if (window.HasSymbol)
			{
				SymbolBarSecurity = symbol;
				window.Security = symbol;
			}
			if (symbols.Length > 0)
				window.Symbols = symbols;
            if (name.IndexOf("NewsPDF") > -1 && item.Tag != null)
            {
				window.param1 = item.Tag.ToString();
			}
			window.ImageIndex = item.ImageIndex;
			// An index of -1 means the item has no image; failures while building the icon are
			// ignored and the window keeps its default icon.
			if (item.ImageIndex != -1)
			{
				try
				{
					window.Icon = GetIcon(item.ImageIndex);
				}
				catch
				{
				}
			}
			AddWindow(window);
		}

		public Icon GetIcon(int imageIndex)
		{
			// Copies the 16-pixel image-list entry into a Bitmap so that an HICON can be made from
			// it for the icon.
			Bitmap bitmap = new Bitmap(imageList16.Images[imageIndex]);
			return Icon.FromHandle(bitmap.GetHicon());
		}

		/// <summary>
		/// Displays the embedded help file (Help\BullCharts.chm).  If anything happens,
		/// such as the help file missing, displays an error message.
		/// </summary>
		/// <param name="fileName">The name of the help file, ala BullCharts.chm
		/// The extension is required.</param>
		/// <param name="topicUrl">The .htm or .html file to use as a start topic.</param>
		private void ShowChmHelp(string fileName, string topicUrl)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			try
			{
				// The file is looked up in the "help" folder beside the executable. A missing file
				// throws into the catch below, so it shows up as the same message box.
				string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"help\" + fileName);
				if (!File.Exists(path))
					throw new FileNotFoundException(fileName + " could not be found in the help folder.\r\nPlease check that you have installed the help files.");
				if (topicUrl != null)
				{
					// With a topic, HTML Help opens at that page. Without one, Process.Start hands
					// the .chm to the shell's file association.
					Help.ShowHelp(this, path, HelpNavigator.Topic, topicUrl);
				}
				else
				{
					Process.Start(path);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show("This help file could not be displayed:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void ShowWebSite(Uri address, int imageIndex)
		{
			FormBrowser window = new FormBrowser(_appRoot, address, imageIndex);
			AddWindow(window);
		}

		private void barPeriodButtonClick(BaseItem item)
		{
			// The period comes from the item name after "ChartBarPeriod", compared without regard
			// to case, so "ChartBarPeriodWeek" becomes "WEEK". An unmatched name leaves the period
			// unchanged, but the change handler still runs.
			switch (item.Name.Replace("ChartBarPeriod", "").ToUpper())
			{
				case "DAY":
					_controlManager.Period = BelbeNix.Data.Period.Day;
					break;
				case "WEEK":
					_controlManager.Period = BelbeNix.Data.Period.Week;
					break;
				case "MONTH":
					_controlManager.Period = BelbeNix.Data.Period.Month;
					break;
				case "QUARTER":
					_controlManager.Period = BelbeNix.Data.Period.Quarter;
					break;
				case "YEAR":
					_controlManager.Period = BelbeNix.Data.Period.Year;
					break;
			}
			controlManager_PeriodChanged(null, null);
		}

		private void barTimeRangeClick(BaseItem item)
		{
			BarTimeRangeProcess btrp = new BarTimeRangeProcess(this, item);
			btrp.run();
		}

		/// <summary>
		/// Filters duplicate click events. A click on a new name is recorded and accepted, as is a
		/// repeat more than 50 seconds after the recorded time. Within 50 seconds, a plain event
		/// right after an EventSourceArgs event for the same item returns false and clears the
		/// flag. For example, an EventSourceArgs event then a plain event for "X" yields true, then
		/// false, and a further plain event yields true.
		/// </summary>
		private bool checkIfItemIsReallyClicked(string name, EventArgs e)
		{

			if (name == lastClickedItem.name)
			{
				if ((DateTime.Now - lastClickedItem.dateTime).TotalSeconds > 50)
				{
					lastClickedItem.dateTime = DateTime.Now;
					lastClickedItem.containEvent = e is DevComponents.DotNetBar.Events.EventSourceArgs;

				}
				else
				{
					if (lastClickedItem.containEvent && !(e is DevComponents.DotNetBar.Events.EventSourceArgs))
					{
						lastClickedItem.containEvent = false;
						return false;
					}
					// Within the window, only EventSourceArgs events move the recorded time
					// forward.
					if (e is DevComponents.DotNetBar.Events.EventSourceArgs)
						lastClickedItem.dateTime = DateTime.Now;
					lastClickedItem.containEvent = e is DevComponents.DotNetBar.Events.EventSourceArgs;
				}


			}
			else
			{
				lastClickedItem.name = name;
				lastClickedItem.dateTime = DateTime.Now;
				lastClickedItem.containEvent = e is DevComponents.DotNetBar.Events.EventSourceArgs;

			}
			return true;

		}
	}

}
