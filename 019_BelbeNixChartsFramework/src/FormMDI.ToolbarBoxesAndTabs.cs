/*
 * Connects the MDI main window's toolbars, control-manager boxes and tab strip to its chart and
 * other child windows. The current drawing tool lives in _mouseMode, and SetMouseMode pushes it to
 * every FormChart; the icon, thickness and colour handlers call it again with an updated widget.
 * The favourites toolbars are rebuilt from FavIconCollection registry data, and renames or
 * removals made on the bar are written back to that data. Symbol, period, style, training and
 * alert boxes act on the chart selected through _appRoot. Two maps, _tabToObj and _objToTab, link
 * tabs and forms, and they are kept in step as MDI children are added and removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using BelbeNix.Data;
using BelbeNix.Controls;
using BelbeNix.Charts;
using System.Drawing.Printing;
using BellaTor;
using PortfolioManager.Core;
using TradePlanner.Core;
using ToolTip = System.Windows.Forms.ToolTip;
using Widgets = BelbeNix.Charts.Widgets;
using System.IO.Compression;

namespace BelbeNix.ChartsFramework {
  public partial class FormMDI : OfficeForm {

    /// <summary>
    /// Applies a tool to every open chart. For DropNewWidget each chart gets its own clone of the
    /// template widget. For any other mode only the chart's DragMode changes. A null button keeps
    /// the cursor icon remembered from the last call.
    /// </summary>
    public void SetMouseMode(BelbeNix.Charts.MouseMode value, ButtonItem button) {
      if (value.DragMode == DragMode.DropNewWidget) {
        // Remembers the last widget button that was pressed; a null button also overwrites it.
        _prevWidgetButton = button;
      }
      _mouseMode = value;

      foreach (Form child in MdiChildrenEx) {
        if (child is FormChart) {
          ChartControl cc = ((FormChart)child).ChartControl;

          if (_mouseMode.DragMode == DragMode.DropNewWidget) {
            // Cloning lets each chart place its own instance without changing the template that
            // the thickness and colour handlers edit later.
            cc.DropNewWidget((Widgets.Widget)_mouseMode.Widget.Clone());
          }
          else {
            cc.DragMode = _mouseMode.DragMode;
            // cheap hack
            // Hard to turn it off elsewhere
            if(_mouseMode.DragMode == BelbeNix.Charts.DragMode.Pointer)
              cc.AddingSwingLineWidget = false;
          }

          if (_mouseMode.DragMode == DragMode.DropNewWidget) {
            // _prevIcon keeps the button's image index between calls. When the thickness or colour
            // handlers pass null, the cursor chosen earlier is reused; -1 means no cursor has been
            // chosen yet.
            if (button != null) _prevIcon = button.ImageIndex;
            if (_prevIcon != -1) {
              cc.SetWidgetCursor(_widgetCursors.Cursors[_prevIcon]);
            }
          }
        }
      }


      // Any tool that is not an icon widget closes the icon palette, including Pointer mode, whose
      // widget fails both type tests.
      if (!(_mouseMode.Widget is Widgets.IconWidget) &&
          !(_mouseMode.Widget is Widgets.IconTextWidget) &&
          _iconPalette != null) {
        _iconPalette.Close();
      }
    }

    #region Mode Utilities

    /// <summary>
    /// Loading an icon into the palette from the Web site
    /// leaves the current tool set to an icon.  But when it's in the Bull Charts
    /// framework, the active tool doesn't get set.  This assignment properly handles
    /// calls from either place.
    /// </summary>
    public string IconChar {
      get { return _iconChar; }
      // When an icon tool is active, a new widget of the same type is built with the new character
      // and the tool is set again, so charts drop the new glyph right away. Otherwise only the
      // field is stored.
      set {
        _iconChar = value;
        if (_mouseMode.DragMode == DragMode.DropNewWidget) {
          if ((_mouseMode.Widget is Widgets.IconWidget) ||
              (_mouseMode.Widget is Widgets.IconTextWidget)) {
            if (_mouseMode.Widget is Widgets.IconWidget) {
              var w = new Widgets.IconWidget();
              w.Char = _iconChar;
              SetMouseMode(new MouseMode(w), GetButton("WidgetIcon"));
            }
            else if (_mouseMode.Widget is Widgets.IconTextWidget) {
              var w = new Widgets.IconTextWidget();
              w.Char = _iconChar;
              SetMouseMode(new MouseMode(w), GetButton("WidgetIcon"));
            }
          }
        }
      }

    }

    /// <summary>
    /// The palette is created on first use and reused after that. iconPalette_Closed clears the
    /// field, so the next call after a close builds a fresh one. The palette is an owned form, so
    /// it stays above this window.
    /// </summary>
    public void ShowIconPalette() {
      // An instant repeat of the last action does not open the palette.
      if (InstantRepeat) {
        return;
      }
      if (_iconPalette == null) {
        _iconPalette = new IconPalette(_appRoot);
        _iconPalette.Closed += iconPalette_Closed;
        this.AddOwnedForm(_iconPalette);
      }
      _iconPalette.Show();
    }

    /// <summary>
    /// Clearing the reference lets ShowIconPalette build a new palette. If the palette closes while
    /// an icon tool is still active, the toolbar goes back to the select arrow.
    /// </summary>
    void iconPalette_Closed(object sender, EventArgs e) {
      _iconPalette = null;
      if ((_mouseMode.Widget is Widgets.IconWidget) ||
          (_mouseMode.Widget is Widgets.IconTextWidget)) {
        ResetWidgetButtons(true);
      }
    }

    /// <summary>
    /// Unchecks every widget button found by VisitAllItems under "Widget". With setToSelect it also
    /// checks the select arrow and switches all charts to Pointer, even if no arrow button is
    /// found.
    /// </summary>
    public void ResetWidgetButtons(bool setToSelect) {
      VisitAllItems("Widget", true, VisitorUncheck);

      if (setToSelect) {
        ButtonItem widgetSelectArrow = GetButton("WidgetSelectArrow");
        if (widgetSelectArrow != null) {
          widgetSelectArrow.Checked = true;
        }
        SetMouseMode(new BelbeNix.Charts.MouseMode(BelbeNix.Charts.DragMode.Pointer), widgetSelectArrow);
      }
    }

    // Support for only one simultaneous DrawingLineSwing
    public void ClearDrawingSwingLineWidgets(FormChart keepThis) {
      // Looks at every chart except keepThis. If a chart is still adding a swing-line widget and
      // its selected widget is a swing line whose drawing is not finished, that selection is
      // deleted.
      foreach (Form child in MdiChildrenEx) {
        if (child is FormChart && child != keepThis) {
          ChartControl cc = ((FormChart)child).ChartControl;
          if (cc.AddingSwingLineWidget &&
              cc.SelectedWidgets.Count > 0 && cc.SelectedWidgets.GetAny() is Widgets.IPropertySwingLine &&
              !((Widgets.IPropertySwingLine)cc.SelectedWidgets.GetAny()).DrawingCompleted) {
            cc.DeleteSelection();
          }
        }
      }
    }

    public void SaveAllFormChart() {
      foreach (Form child in this.MdiChildrenEx) {
        if (child is FormChart) {
          ((FormChart)child).SaveIntelliCharts();
        }
      }
    }

    /// <summary>
    /// Unless line studies are to be retained, each chart's studies are cleared before its
    /// IntelliChart information is applied again. The handler is called directly with null sender
    /// and null args.
    /// </summary>
    public void ReloadAllFormChart() {
      foreach (Form child in this.MdiChildrenEx) {
        if (child is FormChart) {
          FormChart formChart = (FormChart)child;
          if (!Preferences.RetainLineStudies)
            formChart.Chart.ClearStudies();
          formChart._chartCtl_ApplyIntelliChartInfo(null, null);
        }
      }
    }
    #endregion

    #region What's New

    /// <summary>
    /// Missing files are reported before any launch is tried. Process.Start opens the PDF with the
    /// shell's default handler, and any failure to launch becomes an error dialog.
    /// </summary>
    private void OpenWhatIsNewFile() {
      var whatisnewFileName = Path.Combine(Preferences.BullChartsHelpPath, "whatsnew.pdf");
      if (!File.Exists(whatisnewFileName)) {
        MessageBox.Show(String.Format("File {0} not exists, please check.", whatisnewFileName), Preferences.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      try {
        System.Diagnostics.Process.Start(whatisnewFileName);
      } catch {
        MessageBox.Show(String.Format("Could not open {0} file, please check.", whatisnewFileName), Preferences.AppName,
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    #endregion

    #region Favorites -- Icons, Templates, and Workspaces toolbars


    public void UpdateIndicatorsToolbar() {
      UpdateFavoritesToolbar("barIndicators", FavGroup.Indicators, false);
    }
    public void UpdateTemplatesToolbar(bool preserveOriginalOrder) {
      UpdateFavoritesToolbar("barTemplates", FavGroup.Templates, preserveOriginalOrder);
    }
    public void UpdateWorkspacesToolbar(bool preserveOriginalOrder) {
      UpdateFavoritesToolbar("barWorkspaces", FavGroup.Workspaces, preserveOriginalOrder);
    }
    /// <summary>
    /// An empty path sets the check state of every item on the bar. Otherwise only the first item
    /// whose FavIcon Data equals the path is changed.
    /// </summary>
    public void setCheckOnBarItemByPath(string path, string barName, bool check) {
      Bar conBar = GetBar(barName);

      if (path.Length == 0) {
        foreach (ButtonItem item in conBar.Items) {
          SetItemChecked(item.Name, check);
        }
      }
      else {
        foreach (ButtonItem item in conBar.Items) {
          var itemtag = (FavIcon)item.Tag;
          if (itemtag != null && itemtag.Data != null && itemtag.Data == path) {
            SetItemChecked(item.Name, check);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds one favourites bar from the registry. Old items carrying this group's prefix are
    /// removed and new items named prefix+0, prefix+1, ... are added in collection order.
    /// Indicators and templates use a "Chart" prefix and workspaces use "Mdi". Items without the
    /// prefix stay on the bar.
    /// </summary>
    private void UpdateFavoritesToolbar(string barName, FavGroup group, bool preserveOriginalOrder) {
      Bar bar = GetBar(barName);
      string prefix = (group < FavGroup.Workspaces ? "Chart" : "Mdi") + FavIcon.GetPrefix(group);
      FavIconCollection coll = FavIconCollection.LoadFromRegistry(group);

      // CheckDefaultTemplate returns an icon only on the first run, so the default template is
      // inserted at the front just once.
      if (group == FavGroup.Templates) {
        FavIcon defaultTemplate = CheckDefaultTemplate();
        if (defaultTemplate != null && coll != null) {
          coll.Insert(0, defaultTemplate);
        }
      }

      // While the flag is set, FavInd_Removed returns at once, so clearing the bar does not delete
      // registry entries.
      _suppressDeleteFavInd = true;
      // Walking the bar backwards keeps removals from shifting indexes still to visit. With
      // preserveOriginalOrder, each matching icon is moved to the front in turn. For bar items A,
      // B, C the moves are C, then B, then A, which gives A, B, C in the collection again.
      for (int i = bar.Items.Count - 1; i >= 0; i--) {
        if (bar.Items[i].Name.StartsWith(prefix)) {
          if (preserveOriginalOrder && bar.Items[i].Tag != null) {
            foreach (FavIcon icon in coll) {
              if (icon.ToString() == bar.Items[i].Tag.ToString()) {
                coll.Remove(icon);
                coll.Insert(0, icon);
                break;
              }
            }
          }
          bar.Items.Remove(i);
        }
      }

      // Whatever else was reordered, the default template icon always ends up first.
      FavIcon defaultIcon = FavIcon.DefaultTemplateIcon;
      foreach (FavIcon icon in coll) {
        if (icon.ToString() == defaultIcon.ToString()) {
          coll.Remove(icon);
          coll.Insert(0, icon);
          break;
        }
      }
      _suppressDeleteFavInd = false;

      int index = 0;
      foreach (FavIcon icon in coll) {
        ButtonItem item = new ButtonItem(prefix + index);
        item.TextChanged += FavInd_TextChanged;
        item.Text = icon.Label;
        item.Tooltip = icon.Name;
        item.ForeColor = icon.Color;
        item.Tag = icon;
        index++;
        bar.Items.Add(item);
      }

      // When a non-favourite item leads the bar and more than two items exist, the second item
      // starts a new group, which draws a separator.
      if (bar.Items.Count > 2 && !bar.Items[0].Name.StartsWith(prefix)) {
        bar.Items[1].BeginGroup = true;
      }
      bar.RecalcLayout();
    }

    private void SaveFavToolbarPositions() {
      SaveFavToolbarPositions("barIndicators", FavGroup.Indicators);
      SaveFavToolbarPositions("barTemplates", FavGroup.Templates);
    }

    /// <summary>
    /// The order of the prefixed items on the bar becomes the stored order. Only "Chart" prefixes
    /// are matched, which fits the indicator and template bars. A bar that is not found is skipped.
    /// </summary>
    private void SaveFavToolbarPositions(string barName, FavGroup group) {
      Bar bar = GetBar(barName);
      if (bar == null) {
        return;
      }

      FavIconCollection coll = new FavIconCollection();
      string prefix = "Chart" + FavIcon.GetPrefix(group);
      foreach (BaseItem item in bar.Items) {
        if (item.Name.StartsWith(prefix)) {
          FavIcon icon = FavIcon.FromBaseItem(item);
          if (icon != null) {
            coll.Add(icon);
          }
        }
      }

      coll.SaveToRegistry(group);
    }


    /// <summary>
    /// Removes the first stored entry whose Data matches the removed item and saves the group. It
    /// does nothing during a rebuild or when the item has no FavIcon. Errors are swallowed.
    /// </summary>
    private void FavInd_Removed(object sender, EventArgs e) {
      if (_suppressDeleteFavInd) {
        return;
      }

      FavIcon icon = FavIcon.FromBaseItem((ButtonItem)sender);
      if (icon == null) {
        return;
      }

      try {
        FavIconCollection coll = FavIconCollection.LoadFromRegistry(icon.Group);
        for (int i = 0; i < coll.Count; i++) {
          if (coll[i].Data == icon.Data) {
            coll.RemoveAt(i);
            coll.SaveToRegistry(icon.Group);
            return;
          }
        }
      }
      catch {
        // ignore
      }
    }

    /// <summary>
    /// Writes a label edited on the bar into the matching stored entry, found by Data, and saves
    /// the group. Errors are swallowed.
    /// </summary>
    private void FavInd_TextChanged(object sender, EventArgs e) {
      try {
        ButtonItem item = (ButtonItem)sender;
        FavIcon newFavInd = FavIcon.FromBaseItem(item);
        if (newFavInd == null) {
          return;
        }

        FavIconCollection coll = FavIconCollection.LoadFromRegistry(newFavInd.Group);
        foreach (FavIcon favInd in coll) {
          if (favInd.Data == newFavInd.Data) {
            favInd.Label = item.Text;
            coll.SaveToRegistry(newFavInd.Group);
            return;
          }
        }
      }
      catch {
        // ignore
      }
    }

    /// <summary>
    /// Runs once per registry, guarded by the "FirstSetDefaultTemplate" setting. It creates a
    /// default chart template file if none exists and stores it in the FavTemplate00 slot. Later
    /// calls return null.
    /// </summary>
    private FavIcon CheckDefaultTemplate() {
      if (Registry.GetSetting("FirstSetDefaultTemplate", "") == "") {
        string templatePath = Preferences.DefaultTemplatePath;
        if (!File.Exists(templatePath)) {
          BelbeNix.Charts.Chart.CreateDefault().SaveChart(templatePath, SaveChartType.Template);
        }
        FavIcon icon = new FavIcon(FavGroup.Templates, templatePath, "Default Template", "DEF", Color.Black);
        Registry.SaveSetting("FavTemplate00", icon.ToString());
        Registry.SaveSetting("FirstSetDefaultTemplate", "Done");
        return icon;
      }
      return null;
    }

    #endregion







    #region Symbol Box
    public ControlManager ControlManager { get { return _controlManager; } }

    /// <summary>
    /// Applies a symbol typed into the symbol box. If no form is selected, a new chart window is
    /// opened and nothing else is done.
    /// </summary>
    private void controlManager_SymbolChanged(object sender, EventArgs e) {
     //prevent crashing -> if there is no form, create one
      if (_appRoot.SelectedForm == null) {
        NewChartWindow();
        ManageThreadWatchlistForSymbol(false);
        return;
      }

      if (_appRoot.SelectedForm.HasSymbol) {

        // A missing or blank symbol is ignored.
        if (SymbolBarSecurity == null || SymbolBarSecurity.Symbol.Trim() == "") {
          return;
        }

        //IndexChart(no data for volume), disable VolumeRange buttons
        if (SymbolBarSecurity.Symbol.IndexOf(".") > -1) {
          SetItemEnabled("ChartRange_D1", false);
          SetItemEnabled("ChartRange_D5", false);
        }
        else {
          SetItemEnabled("ChartRange_D1", true);
          SetItemEnabled("ChartRange_D5", true);
        }


        // With symbol linking on and a synced selected chart, all windows get the symbol and the
        // method returns early. This happens only when the active child reports AllChartSync.
        if (GetItemChecked("MdiSymbolLinked", false)) {
          if (_appRoot.SelectedChart != null && _appRoot.SelectedChart.ChartSync) {
            //check multiple monitor -->when using multiple monitor, doesn't get updated a child-window even when Symbol Link is checked
            bool allChartSync = true;
            if (ActiveMdiChild is IFormChild) {
              if (!((IFormChild)ActiveMdiChild).AllChartSync)
                allChartSync = false;
            }
            if (allChartSync) {
              UpdateAllSymbols();
              ManageThreadWatchlistForSymbol(false);
              applyRelativeStrengthComparison();
              return;
            }
          }
        }

        if (_appRoot.SelectedChart != null) {
          Percent_ChangeSector(SymbolBarSecurity, SymbolBarSecurity.Symbol.Trim(), _appRoot.SelectedChart);

          // With SyncSymbol on, the whole form changes. Otherwise only selected price plots that
          // are not primary and show another symbol are switched and refreshed.
          if (_appRoot.SelectedChart.SyncSymbol) {
            _appRoot.SelectedForm.Security = SymbolBarSecurity;
          }
          else {
            bool prim = _appRoot.SelectedChart.PrimaryPricePlotSelected;
            bool atleastOne = _appRoot.SelectedChart.PricePlotSelectedCount > 0;
            foreach (var widgetP in _appRoot.SelectedChartControl.SelectedWidgets) {
              if (widgetP is Widgets.PricePlot && widgetP != _appRoot.SelectedChart.PrimaryPricePlot &&
                  ((Widgets.Plot)(Widgets.PricePlot)widgetP).DataSet.Security.Symbol != SymbolBarSecurity.Symbol) {
                ((Widgets.Plot)(Widgets.PricePlot)widgetP).DataSet.Security = SymbolBarSecurity;
                ((Widgets.Plot)(Widgets.PricePlot)widgetP).DataSet.Refresh();
              }
            }
            // The form itself changes only if the primary price plot is selected or no price plot
            // is selected. The single '|' evaluates both operands, which here are plain booleans.
            if (prim | !atleastOne) {
              _pendingSecurity = SymbolBarSecurity;
              _appRoot.SelectedForm.Security = SymbolBarSecurity;
            }
          }
          ManageThreadWatchlistForSymbol(false);
        }
        else {
          _pendingSecurity = SymbolBarSecurity;
          _appRoot.SelectedForm.Security = SymbolBarSecurity;
        }
        applyRelativeStrengthComparison();
      }
    }
    
    /// <summary>
    /// When a base comparison security is set, it is inserted into the active chart through the
    /// ChartInsertSecurity action, so the relative strength overlay follows the new symbol.
    /// </summary>
    private void applyRelativeStrengthComparison() {
        if(_controlManager.BaseComparisonSecurity !=null)
        if (_activeForm is FormChart) {
          ((FormChart)_activeForm).ItemClick("ChartInsertSecurity", _controlManager.BaseComparisonSecurity.Symbol);
        }
    }

    /// <summary>
    /// A new keystroke in the symbol box drops any security still waiting to be applied.
    /// </summary>
    private void controlManager_SymbolKeyDown(object sender, KeyEventArgs e) {
      _pendingSecurity = null;
    }
    #endregion

    #region Period Box
    /// <summary>
    /// Applies the style from the period box to the selected plot. Any exception is swallowed with
    /// no message.
    /// </summary>
    void controlManager_PlotStyleChanged(object sender, EventArgs e) {
      try {
        ControlManager cm = (ControlManager)sender;
 

        bool setsPercentToPricePlate = false;
        // Leaving percent mode needs confirmation. The current percent state is saved first, and a
        // declined dialog puts the box back to the plot's current style.
        if (_appRoot.SelectedChartPane == _appRoot.SelectedChart.PricePane && _appRoot.SelectedChart.isPercentMode && !PlotStyleInfo.CapableOfPercentMode(cm.PlotStyle)) {
          savePercentModeState();

          ConfirmationMessage conf = new ConfirmationMessage();
          conf.Text = "Confirmation";
          conf.setMessage("Percent Performance is not available for this chart style. It will be disabled.\n\nAre you sure that you want to change to this chart style?");
          conf.setCookieKey("%NotAvailableForThisChartStyle");
          conf.setCookieFile("donotshowSettings.dat");
          conf.OpenWithCheckingCookie();
          if (conf.Confirm == false) {
            cm.PlotStyle = ((Widgets.StyledPlot)_appRoot.SelectedPlot).PlotStyle;
            return;
          }
          setsPercentToPricePlate = true;
        }

        // An indicator plot is styled through its DefaultSelection. When no styled plot can be
        // found, the chart's primary price plot is used.
        BelbeNix.Charts.Widgets.Plot plot = _appRoot.SelectedPlot;
        BelbeNix.Charts.Widgets.StyledPlot sp;
        if (plot is BelbeNix.Charts.Widgets.IndicatorPlot)
          sp = ((BelbeNix.Charts.Widgets.IndicatorPlot)plot).DefaultSelection as BelbeNix.Charts.Widgets.StyledPlot;
        else
          sp = plot as BelbeNix.Charts.Widgets.StyledPlot;

        if (sp == null && _appRoot.SelectedChart != null)
          sp = _appRoot.SelectedChart.PrimaryPricePlot;

        if (sp != null) {
          sp.PlotStyle = _controlManager.PlotStyle;
        }

        // Runs only after the user agreed to leave percent mode.
        if (setsPercentToPricePlate) {
          PercentApplyChange(false, DateTime.MinValue, false, "");
        }


      }
      catch (Exception) {
        // do not show any message
      }
    }

    /// <summary>
    /// Stores the selected plot style in the percent state file, whose name comes from the
    /// PercentStateFile app setting appended to mainPath. Nothing is written for PlotStyle.None.
    /// </summary>
    public void savePercentModeState() { //in case of setting percent Mode
      if (SelectedPlotStyle == PlotStyle.None)
        return;

      // DateTime is 4 fragments and then PlotStyle exit after Percent is 5 fragment : insert index is 3.
      string statusFile = System.Configuration.ConfigurationManager.AppSettings["PercentStateFile"].ToString();
      
      string statusFilePath = mainPath + statusFile;

      if (!Directory.Exists(mainPath))
        Directory.CreateDirectory(mainPath);

      // This default content is used when the file is missing or has too few fields.
      string attachingMessage = "||" + SelectedPlotStyle + "|";

      if (File.Exists(statusFilePath)) {
        int fragmentOfPlotStyleInPercStuFile = 3;
        string[] fragMessage = File.ReadAllText(statusFilePath).Split('|');
        // Only field 3 is replaced. For example, "a|b|c|d|e" becomes "a|b|c|Candle|e" when the
        // style is Candle.
        if (fragMessage.Length > fragmentOfPlotStyleInPercStuFile) {
          fragMessage[fragmentOfPlotStyleInPercStuFile] = SelectedPlotStyle.ToString();
          attachingMessage = String.Join("|", fragMessage);
        }
      }
      using (StreamWriter sw = new StreamWriter(mainPath + statusFile)) {
        sw.Write(attachingMessage);
      }
    }

    public void nudgeControlManager_Period(bool up) {
      _controlManager.changePeriod(up);
    }
    /// <summary>
    /// Intraday periods need a live connection unless trade show mode is on. If the check fails,
    /// the box goes back to the chart's period only when that period is not intraday.
    /// </summary>
    void controlManager_PeriodChanged(object sender, EventArgs e) {
      if (_appRoot.SelectedChart != null) {
        if (PeriodInfo.IsIntraDay(_controlManager.Period) && !Preferences.TradeShowMode &&
            !_appRoot.CheckConnection("access intraday charts")) {
          if (!PeriodInfo.IsIntraDay(_appRoot.SelectedChart.Period)) {
            _controlManager.Period = _appRoot.SelectedChart.Period;
          }
          return;
        }
        
        // Clearing ChartRange makes the new period win over any fixed range. The undo-zoom history
        // is reset, and the window title is refreshed.
        Preferences.ChartRange = "";
        _appRoot.SelectedChart.Period = _controlManager.Period;
        Percent_PeriodChange(_appRoot.SelectedChart);
        _appRoot.SelectedChartControl.ClearUndoZoom();
        _appRoot.SelectedChartForm.FireTextChanged();
        updateBarPeriod();
      }
    }


    private void setBarPeriodButtonToUnchecked() {
      foreach (string theButtonToUncheck in BarPeriodArray) {
        SetItemChecked(BarPeriodPrefix + theButtonToUncheck, false);
      }
    }
    /// <summary>
    /// Clears all bar-period buttons and then checks the one for Day, Week, Month, Quarter or Year.
    /// Any other period, such as intraday, leaves none checked.
    /// </summary>
    public void updateBarPeriod() {
      setBarPeriodButtonToUnchecked();
      switch (_controlManager.Period) {
        case Period.Day:
          SetItemChecked(BarPeriodPrefix + "Day", true);
          break;
        case Period.Week:
          SetItemChecked(BarPeriodPrefix + "Week", true);
          break;
        case Period.Month:
          SetItemChecked(BarPeriodPrefix + "Month", true);
          break;
        case Period.Quarter:
          SetItemChecked(BarPeriodPrefix + "Quarter", true);
          break;
        case Period.Year:
          SetItemChecked(BarPeriodPrefix + "Year", true);
          break;
        default:
          break;
      }
    }
    #endregion

    #region Thickness Box
    /// <summary>
    /// When no plot is selected, the value becomes the default thickness for new widgets. Every
    /// selected widget then gets the value and its pane is redrawn.
    /// </summary>
    void controlManager_ThicknessChanged(object sender, EventArgs e) {
      if (!(_appRoot.SelectedWidget is BelbeNix.Charts.Widgets.Plot)) {
        DefaultThickness = _controlManager.Thickness;
      }

      if (_appRoot.SelectedChartControl != null) {
        foreach (BelbeNix.Charts.Widgets.Widget widget in _appRoot.SelectedChartControl.SelectedWidgets) {
          widget.Thickness = _controlManager.Thickness;
          widget.Pane.InvalidateAll();
        }

        // Focus goes back to the chart only if the thickness box had it and something was edited.
        if (_appRoot.SelectedChartControl.SelectedWidgets.Count > 0 && _controlManager.ThicknessContainsFocus) {
          _appRoot.SelectedChartControl.Focus();

          //prevent active control from selected from  the within container controllhost
          if (_appRoot.SelectedChartForm.MdiParent == null)
            this.ActiveControl = null;
        }
      }
      // In drop mode the template widget is updated, and the tool is set again with a null button
      // so the cursor icon set earlier stays.
      if (MouseMode.DragMode == BelbeNix.Charts.DragMode.DropNewWidget) {
        DefaultThickness = _controlManager.Thickness;
        Widgets.Widget widget = MouseMode.Widget;
        widget.Thickness = _controlManager.Thickness;
        SetMouseMode(new MouseMode(widget), null);
      }
    }
    #endregion

    #region Color Box
    /// <summary>
    /// Works like the thickness handler. When no plot is selected the value becomes the default
    /// colour, every selected widget is recoloured, and a drop-mode template is updated.
    /// </summary>
    void controlManager_ColorChanged(object sender, EventArgs e) {
      if (!(_appRoot.SelectedWidget is BelbeNix.Charts.Widgets.Plot)) {
        DefaultColor = _controlManager.Color;
      }

      if (_appRoot.SelectedChartControl != null) {
        foreach (BelbeNix.Charts.Widgets.Widget widget in _appRoot.SelectedChartControl.SelectedWidgets) {
          widget.Color = _controlManager.Color;
          widget.Pane.InvalidateAll();
        }

        // Gives focus back to the chart only if the colour box had it and at least one widget was
        // changed.
        if (_appRoot.SelectedChartControl.SelectedWidgets.Count > 0 && _controlManager.ColorBoxContainsFocus) {
          _appRoot.SelectedChartControl.Focus();

          if (_appRoot.SelectedChartForm.MdiParent == null)
            this.ActiveControl = null;
        }
      }
      if (MouseMode.DragMode == BelbeNix.Charts.DragMode.DropNewWidget) {
        DefaultColor = _controlManager.Color;
        BelbeNix.Charts.Widgets.Widget widget = MouseMode.Widget;
        widget.Color = _controlManager.Color;
        SetMouseMode(new MouseMode(widget), null);
      }
    }
    #endregion

    #region Training Date Box
    /// <summary>
    /// The chosen date is passed through the chart's time axis with zero month steps. The result is
    /// written to both the box and the chart, so both show the same value.
    /// </summary>
    void controlManager_TrainingDateChanged(object sender, EventArgs e) {
      DateTime date = this.ControlManager.TrainingDate;
      date = _appRoot.SelectedChart.TimeAxis.AddTicks(date, 0, TimeDelta.Month);
      this.ControlManager.TrainingDate = date;

      _appRoot.SelectedChart.TrainingDate = date;
    }

    /// <summary>
    /// Stores the training bar step in the charts preferences.
    /// </summary>
    void controlManager_TrainingBarsChanged(object sender, EventArgs e) {
      BelbeNix.Charts.Preferences.TrainingBarsMovement = this.ControlManager.TrainingBars;
    }
    #endregion

    #region Alert History Box

    /// <summary>
    /// Opens the alert's triggered security in the selected chart window, or in a new chart window
    /// if none is selected.
    /// </summary>
    void controlManager_AlertHistoryChanged(object sender, EventArgs e) {
      if (this.ControlManager.AlertHistoryItem != null) {
        var historyItem = this.ControlManager.AlertHistoryItem;

        if (historyItem.TriggeredSecurity != null) {
          if (_appRoot.SelectedChartForm != null) {
            _appRoot.SelectedChartForm.Security = historyItem.TriggeredSecurity;
          }
          else {
            NewChartWindow(null, historyItem.TriggeredSecurity);
          }
        }
      }
    }

    /// <summary>
    /// Does the same for the top history item when the box is clicked.
    /// </summary>
    void controlManager_AlertHistoryMouseClicked(object sender, MouseEventArgs e) {
      var historyItem = this.ControlManager.TopAlertHistoryItem;

      if (historyItem.TriggeredSecurity != null) {
        if (_appRoot.SelectedChartForm != null) {
          _appRoot.SelectedChartForm.Security = historyItem.TriggeredSecurity;
        }
        else {
          NewChartWindow(null, historyItem.TriggeredSecurity);
        }
      }
    }




    #endregion








    #region Dynamic watchlist

    /// <summary>
    /// Each dynamic watchlist view for the group except DoNotUpdateThisGridView is repopulated. It
    /// gets the group's current symbol list together with the action and the changed symbols.
    /// </summary>
    public void refreshDynamicWatchlist(string action, string symbols, SecurityGroup sg, WatchlistGridView DoNotUpdateThisGridView = null) {
      //function used to update the Dynamic watchlist when the watchlist of a popped up chart is updated
      List<WatchlistGridView> relevantDynamicWatchlistForms = (List<WatchlistGridView>)FindDynamicWatchlistForms(sg.Name);
      // Split always returns at least one element, so count2 is 1 or more.
      int count2 = symbols.Split(',').Length;
      string list = getStringSecurityList(sg.GetSecurities()); //list before add   or after remove	

      foreach (WatchlistGridView theWatchlist in relevantDynamicWatchlistForms) {
        if (theWatchlist != DoNotUpdateThisGridView) {
          if (count2 > -1)
            theWatchlist.RePopulateStocks(list, action, symbols);
          else 
            theWatchlist.doAction(action, symbols);
        }
      }
    }

    /// <summary>
    /// Joins the symbols with commas and no spaces. For example, AAA and BBB give "AAA,BBB". An
    /// empty list gives an empty string.
    /// </summary>
    public string getStringSecurityList(SecurityList list) {
      bool first = true;
      string x = "";
      foreach (Security sec in list) {
        if (first) { first = false; } else { x += ","; }
        x += sec.Symbol;
      }
      return x;
    }
    #endregion


    #region Added from the MDI part of ControlChartsForm
    /// <summary>
    /// Returns false if the user cancels any save. Otherwise every child is closed, or with
    /// suppressClose only stops prompting, and the method returns true.
    /// </summary>
    public bool CloseAllWindows(bool suppressClose) {

      // Prompt first to save all forms (according to global preference)
      if (Preferences.PromptSaveOnClose) {
        IList dirtyForms = new ArrayList();
        foreach (IFormChild child in MdiChildrenEx) {
          if (child.IsDirty) {
            dirtyForms.Add(child);
          }
        }

        // Two or more dirty forms get one combined dialog. None skips every prompt, and Yes or No
        // is passed to each form.
        if (dirtyForms.Count >= 2) {
          SaveResult result = FormSaveMultiple.ShowDialog(Preferences.AppName);
          if (result == SaveResult.Cancel) {
            return false;
          }
          else if (result != SaveResult.None) {
            bool doSave = (result == SaveResult.Yes);
            foreach (object child in dirtyForms) {
              if (((IFormChild)child).PromptSaveForClose(doSave) == DialogResult.Cancel) {
                return false;
              }
              // The preference is read again after each form, and the loop stops once it has
              // become false.
              if (!Preferences.PromptSaveOnClose) {
                break;
              }
            }
          }
        }
        else if (dirtyForms.Count == 1) {
          if (((IFormChild)dirtyForms[0]).PromptSaveForClose(true) == DialogResult.Cancel) {
            return false;
          }
        }
      }

      // Now close forms, disposing of potential dirty state
      foreach (IFormChild child in new ArrayList(MdiChildrenEx)) {
        child.SuppressPromptSave();
        if (!suppressClose) {
          ((Form)child).Close();
        }
      }

      return true;
    }

    /// <summary>
    /// Moves to another child without breaking the maximised layout. Browsers are swapped by
    /// minimising and maximising them. Other forms are hidden, maximised, shown and put back at
    /// their location while window redraw is locked, and the lock is always released.
    /// </summary>
    public void SelectForm(Form form) {
      if (form != null && (form != ActiveMdiChildEx)) {
        if (form.WindowState != FormWindowState.Maximized) {
          if (ActiveMdiChildEx != null &&
              ActiveMdiChildEx.WindowState == FormWindowState.Maximized) {
            if (ActiveMdiChildEx is IFormBrowser) {
              ActiveMdiChildEx.WindowState = FormWindowState.Minimized;
            }
            if (form is IFormBrowser) {
              form.WindowState = FormWindowState.Maximized;
            }
            else {
              // Using a single SuspendLayout doesn't cut it apparently,
              // so freeze the title bar from redrawing as well.
              BelbeNix.Controls.User32.LockWindowUpdate(this.Handle);
              try {
                // Move into position via an outer loop so we can
                // select browsers instead (which reshuffle wierd).
                System.Drawing.Point location = form.Location;
                // Watchlist grids are not hidden before they are maximised.
                if (!(form is WatchlistGridView)) {
                  form.Hide();
                }
                form.WindowState = FormWindowState.Maximized;
                form.Show();
                form.Location = location;
              }
              finally {
                BelbeNix.Controls.User32.LockWindowUpdate(IntPtr.Zero);
              }
            }
          }
        }
        form.Activate();
      }
    }

    private void tabStrip_TabItemClose(object sender, TabStripActionEventArgs e) {
      if (ActiveMdiChildEx != null) {
        ActiveMdiChildEx.Close();
      }
    }

    /// <summary>
    /// Tabs not in _tabToObj are ignored.
    /// </summary>
    private void tabStrip_SelectedTabChanged(object sender,
                                             TabStripTabChangedEventArgs e) {
      if (e.NewTab != null && _tabToObj.Contains(e.NewTab)) {
        Form form = _tabToObj[e.NewTab] as Form;
        SelectForm(form);
      }
    }

    /// <summary>
    /// User has done a dragndrop until we can't control it
    /// </summary>
    private void tabStrip_TabMoved(object sender, TabStripTabMovedEventArgs e) {
      // Moves made by code set _suppressTabMove; a move by the user turns alphabetical sorting
      // off.
      if (!_suppressTabMove) {
        SortTabsAlphabetical = false;
      }
    }

    /// <summary>
    /// Only IFormChild controls get a tab. Both maps are filled so that a tab can be found from its
    /// form and a form from its tab, and the form icon is shrunk to 16x16 for the tab.
    /// </summary>
    private void MdiFormAdded(object sender, ControlEventArgs e) {
      IFormChild child = e.Control as IFormChild;
      if (child == null) {
        return;
      }
      Form form = (Form)child;

      string tabName = child.TabName;
      tabName = child.FormatTabName(tabName);
      TabItem tab = new TabItem();
      tab.Text = tabName;
      _tabToObj.Add(tab, form);
      _objToTab.Add(form, tab);
      if (form.Icon != null) {
        tab.Image = new Icon(form.Icon, new Size(16, 16)).ToBitmap();
      }
      if (SortTabsAlphabetical) {
        int i = 0;
        // Inserts the tab before the first tab whose text sorts below it, then SortTabs reorders
        // the whole strip. For tabs "B" and "A", a new "C" goes in at index 0.
        for (i = 0; i < tabStrip.Tabs.Count; i++) {
          if (tab.Text.CompareTo(tabStrip.Tabs[i].Text) > 0) {
            break;
          }
        }
        tabStrip.Tabs.Insert(i, tab);
        SortTabs();
      }
      else {
        tabStrip.Tabs.Add(tab);
      }
      // A form that is already active has its tab selected at once.
      if (form == ActiveMdiChildEx) {
        tabStrip.SelectedTab = tab;
      }
      tabStrip.Invalidate();
      UpdateSlideShowButtons();
    }

    /// <summary>
    /// Ignores controls that are not forms or have no tab. Otherwise the tab is removed from both
    /// maps and from the strip.
    /// </summary>
    private void MdiFormRemoved(object sender, ControlEventArgs e) {
      Form form = e.Control as Form;
      if (form == null) {
        return;
      }
      if (!_objToTab.Contains(form)) {
        return;
      }

      TabItem item = _objToTab[form] as TabItem;
      _objToTab.Remove(form);
      _tabToObj.Remove(item);
      tabStrip.Tabs.Remove(item);
      tabStrip.Invalidate();
      UpdateSlideShowButtons();
    }
    #endregion

  }
}
