/*
 * Handles the main MDI window's side of chart and agent traffic. It routes keys from chart windows
 * to linked scan lists or the symbol manager, shows server connection events in the status bar,
 * sets menus by access level, and creates, opens and restores child windows. Agent events arrive
 * in the Agent_On* handlers, which marshal onto the UI thread before the AgentReal_* methods touch
 * any control. Every new child, whether from NewChartWindow, a chart file or a workspace, goes
 * through AddWindow, which wires its events, picks its window state and makes it the selected
 * form. OpenFile feeds OpenStream, which adds a scan, opens one chart, or replaces all windows
 * with a saved workspace and restores its tabs, layout and panel state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Data;
using DotNetBarForm = DevComponents.DotNetBar.OfficeForm;
using BelbeNix.MetaStock;

namespace BelbeNix.ChartsFramework
{
    public partial class FormMDI : DotNetBarForm
    {
        /// <summary>
        /// Key handler that chart windows share. Only FormChart senders are handled; keys from any
        /// other sender fall through with no effect.
        /// </summary>
        public void SubControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // redirect keydown event to the linked symbol manager
            // since all the daily charts will use it
            if (sender is FormChart)
            {
                // Space, Up and Down go first to scan result windows linked to this chart, so
                // stepping through scan results drives the chart rather than the symbol manager.
                if (e.KeyCode == System.Windows.Forms.Keys.Space
                    || e.KeyCode == System.Windows.Forms.Keys.Up
                    || e.KeyCode == System.Windows.Forms.Keys.Down)
                {
                    // The list holds scan windows tied to the sender. Once it is non-empty, the
                    // method returns after the loop even if no entry's LinkedChart matches, so the
                    // symbol manager never sees the key.
                    System.Collections.IList lst = this.FindChartLinkedScan((FormChart)sender);
                    if (lst.Count > 0)
                    {
                        foreach (FormScanResults fsr in lst)
                        {
                            if (fsr.LinkedChart == sender)
                            {
                                // The scan window handles the key as if pressed in its own grid.
                                // The chart's buttons are then refreshed because the scan may have
                                // changed the chart's symbol.
                                fsr.scanResults_KeyDownEx(null, e);
                                ((FormChart)sender).UpdateButtonStates();
                            }
                        }
                        return;
                    }
                }
                // Reached only when no linked scan took the key. Without a symbol manager the key
                // is ignored.
                if (_symbolManager != null)
                    switch (e.KeyCode)
                    {
                        case System.Windows.Forms.Keys.Space:
                            // toggle the slide show of the active panel when it supports one
                            DevComponents.DotNetBar.DockContainerItem dci = GetItem(this.ActivePanelName) as DevComponents.DotNetBar.DockContainerItem;
                            // The active docked panel's own slide show takes priority. The break
                            // skips the symbol manager's toggle, so only one slide show is toggled
                            // per Space press.
                            if (dci != null &&
                                dci.Control != null &&
                                dci.Control is IToggleSlideShow)
                            {
                                ((IToggleSlideShow)dci.Control).ToggleSlideShow();
                                break;
                            }
                            _symbolManager.ToggleSlideShow();
                            break;
                        case System.Windows.Forms.Keys.Up:
                            _symbolManager.MoveGridSelectionUp();
                            break;
                        case System.Windows.Forms.Keys.Down:
                            _symbolManager.MoveGridSelectionDown();
                            break;
                    }
            }
        }

        private void TitleBar_Clicked()
        {
            // With no active MDI child, a title bar click brings the main form forward instead.
            if (ActiveMdiChild != null)
            {

                // don't call this loop with Caption default
                if (ActiveMdiChild != ActiveMdiChildEx)
                {
                    // Activation is replayed only when the framework's active child differs from
                    // the one tracked in ActiveMdiChildEx. Calling it for an already tracked child
                    // would repeat the activation work for nothing.
                    Window_Activated(this.ActiveMdiChild, EventArgs.Empty);
                }
            }
            else
            {
                ShowMainForm();
            }

        }

        /// <summary>
        /// Sets the data agent status label's image and tooltip. Passing -1 writes -1 straight to
        /// ImageIndex instead of indexing imageList16, where -1 would be out of range;
        /// ClearDataSource relies on this. Any other value must be a valid imageList16 index.
        /// </summary>
        public void SetDataSourceIcon(int imageIndex, string toolTip)
        {
            // clicking on the bar can cause the NULL reference exception
            DevComponents.DotNetBar.LabelItem lblDS = GetLabel("MdiStatusDataAgent");
            if (lblDS != null)
            {
                if (imageIndex == -1)
                {
                    lblDS.ImageIndex = imageIndex;
                }
                else
                {
                    lblDS.Image = imageList16.Images[imageIndex];
                }
            }
            // The tooltip is set by item name, so it is applied even when the label lookup
            // returned null.
            SetItemToolTip("MdiStatusDataAgent", toolTip);
            if (lblDS != null)
                lblDS.Refresh();
        }

        /// <summary>
        /// Returns the status area to its idle state: hides any connection balloon, clears the
        /// agent icon and tooltip, and resets the status text to empty black.
        /// </summary>
        public void ClearDataSource()
        {
            if (dataAgentBalloon != null)
                dataAgentBalloon.Hide();

            // clicking on the bar can cause the NULL reference exception
            SetDataSourceIcon(-1, "");
            StatusText = "";
            StatusTextColor = Color.Black;
        }

        #region Agent events

        /// <summary>
        /// Agent events may be raised off the UI thread. Control.Invoke runs the real handler on
        /// the form's thread and blocks until it finishes, so the IPC channel is created only after
        /// the status UI has been updated.
        /// </summary>
        internal void Agent_OnServerUp(object sender, BelbeNix.Server.AgentProtocol.ServerUpEventArgs e)
        {
            object[] args = { sender, e };
            this.Invoke(new BelbeNix.Server.AgentProtocol.ServerUpEventHandler(AgentReal_OnServerUp), args);
            ipcReceiver.createChannel(this);
        }

        /// <summary>
        /// Same marshalling as Agent_OnServerUp. The IPC channel is unregistered after the UI shows
        /// the disconnect.
        /// </summary>
        internal void Agent_OnServerDown(object sender, BelbeNix.Server.AgentProtocol.ServerDownEventArgs e)
        {
            object[] args = { sender, e };
            this.Invoke(new BelbeNix.Server.AgentProtocol.ServerDownEventHandler(AgentReal_OnServerDown), args);
            ipcReceiver.unregisterChannel();
        }

        /// <summary>
        /// Marshals a server text message to the UI thread, where AgentReal_OnServerMessage shows
        /// it in a balloon.
        /// </summary>
        internal void Agent_OnServerMessage(object sender, BelbeNix.Server.AgentProtocol.ServerMessageEventArgs e)
        {
            object[] args = { sender, e };
            this.Invoke(new BelbeNix.Server.AgentProtocol.ServerMessageEventHandler(AgentReal_OnServerMessage), args);
        }

        private void AgentReal_OnServerUp(object sender, BelbeNix.Server.AgentProtocol.ServerUpEventArgs e)
        {
            // Connection events change the UI only when the active source is Source.CydeTo; for
            // any other source they are ignored.
            if (SourceManager.Source != Source.CydeTo)
                return;

            // Cached access details are dropped before ApplyAccessLevels, so menus and chart
            // buttons are rebuilt from the rights reported after this connection.
            _appRoot.InvalidateCachedAccessDetails();
            ApplyAccessLevels();

            try
            {
                BelbeNix.Charts.Preferences.ConnectedToServer = true;
                StatusText = "Connected to server";
                StatusTextColor = Color.Black;
                SetItemToolTip("MdiStatusDataAgent", "DataAgent.Net is connected");
                DevComponents.DotNetBar.LabelItem lblDS = GetLabel("MdiStatusDataAgent");
                if (lblDS != null)
                    lblDS.Image = imageList16.Images[Image_DataAgentConnected];
                Logger.Log("\r\nConnect to Server: " + DateTime.Now.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));

                // Each child that implements IFormChild is told the server is up. Each call has
                // its own catch, so one failing child does not stop the others from being
                // notified.
                foreach (System.Windows.Forms.Form mdiChild in MdiChildrenEx)
                {
                    if (mdiChild is IFormChild)
                    {
                        try
                        {
                            ((IFormChild)mdiChild).ServerUp();
                        }
                        catch { }
                    }
                }

                if (dataAgentBalloon != null) dataAgentBalloon.Hide();
            }
            catch { }
        }

        /// <summary>
        /// Status depends on how the connection ended. A forced disconnect shows a calm black
        /// "Offline" with the disconnected icon. Any other loss shows red reconnecting text, the
        /// error icon and a balloon anchored to the status item.
        /// </summary>
        private void AgentReal_OnServerDown(object sender, BelbeNix.Server.AgentProtocol.ServerDownEventArgs e)
        {
            if (SourceManager.Source != Source.CydeTo)
                return;

            try
            {
                BelbeNix.Charts.Preferences.ConnectedToServer = false;
                if (e.ForcedDisconnect)
                {
                    StatusText = "Offline";
                    StatusTextColor = Color.Black;
                    SetDataSourceIcon(Image_DataAgentDisconnected, "DataAgent.Net is offline");
                    if (dataAgentBalloon != null) dataAgentBalloon.Hide();
                }
                else
                {
                    StatusText = "Connection Lost - Attempting to reconnect...";
                    StatusTextColor = Color.Red;
                    SetItemToolTip("MdiStatusDataAgent", "Warning! DataAgent.Net connection lost - attempting to reconnect");
                    DevComponents.DotNetBar.LabelItem lblDS = GetLabel("MdiStatusDataAgent");
                    if (lblDS != null)
                        lblDS.Image = imageList16.Images[Image_DataAgentError];

                    // The shared dataAgentBalloon is reused here, so a later server-up or forced
                    // disconnect can hide this warning.
                    DevComponents.DotNetBar.Balloon b = dataAgentBalloon;
                    b.Style = DevComponents.DotNetBar.eBallonStyle.Balloon;
                    b.CaptionImage = imageListToolbar.Images[Image_DataAgentError];
                    b.CaptionText = "Connection Lost";
                    b.Text = "DataAgent.Net connection to server has been lost, or could not be made. Attempting to reconnect.";
                    b.Owner = this;
                    b.Show(GetItem("MdiStatusDataAgent"), false);
                }

                // Every disconnect is logged with its reason and an invariant-culture timestamp,
                // so log lines read the same whatever the user's regional settings are.
                Logger.Log("\r\nDisconnect from Server, Reason:  " + e.Reason.ToString() + ": " + DateTime.Now.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));

            }
            catch { }
        }

        /// <summary>
        /// Each server message gets its own new balloon. Clicking it closes the balloon and opens
        /// the message history.
        /// </summary>
        private void AgentReal_OnServerMessage(object sender, BelbeNix.Server.AgentProtocol.ServerMessageEventArgs e)
        {
            if (SourceManager.Source != Source.CydeTo)
                return;

            try
            {
                DevComponents.DotNetBar.Balloon b = new DevComponents.DotNetBar.Balloon();
                b.Style = DevComponents.DotNetBar.eBallonStyle.Balloon;
                b.CaptionText = "Data Agent Message";
                b.Text = e.Message;
                b.Owner = this;
                b.Click += new EventHandler(MessgeBalloon_Click);

                // make a bitmap to contain the icon
                try
                {
                    // A 16x16 bitmap is filled with the balloon's back colour and the system
                    // information icon is drawn on top, so the caption image blends with the
                    // balloon. If this fails, the balloon is shown without an image.
                    Bitmap _bitmap = new Bitmap(16, 16);
                    Graphics _graphics = Graphics.FromImage(_bitmap);
                    // windows messages are already using alert colour for background
                    _graphics.Clear(b.BackColor);
                    _graphics.DrawIcon(SystemIcons.Information, new Rectangle(0, 0, 16, 16));
                    b.CaptionImage = _bitmap;
                }
                catch { }

                b.Show(GetItem("MdiStatusDataAgent"), false);
            }
            catch
            {
                // If the balloon cannot be built or shown, the message history box is opened
                // instead, so the message is still visible.
                BelbeNix.BullSignal.RemotingAgent.DataAgent.MessageHistoryBox(this);
            }

        }

        /// <summary>
        /// Closes the clicked balloon, if the sender is one, and then always opens the message
        /// history.
        /// </summary>
        private void MessgeBalloon_Click(object sender, EventArgs e)
        {
            DevComponents.DotNetBar.Balloon b = sender as DevComponents.DotNetBar.Balloon;
            if (b != null) b.Close();
            BelbeNix.BullSignal.RemotingAgent.DataAgent.MessageHistoryBox(this);
        }
        #endregion

        #region Market data access

        /// <summary>
        /// Turns the current access details into UI state. Suppress is set while both intraday and
        /// tick permissions change, then cleared before UpdateButtonStates, so the buttons are
        /// rebuilt once from the final pair of values.
        /// </summary>
        private void ApplyAccessLevels()
        {
            // control manager is suppressed as access levels are controlled by user prefssa
            _controlManager.Suppress = true;

            // give the Charts platform this access level and we get intraday period and tick buttons
            _controlManager.HasIntradayPerms = _appRoot.AccessDetail("Chart.HasIntraday", Preferences.TradeShowMode);
            // The second argument is the value used when no detail is known. Tick access falls
            // back to false, while intraday falls back to the user's Preferences.TradeShowMode.
            _controlManager.HasTick = _appRoot.AccessDetail("Chart.HasTrades", false);

            _controlManager.Suppress = false;

            UpdateButtonStates();

            // switch on web components if user has access
            bool hasBrowser = _appRoot.AccessDetail("Browser.HasWebComponents", false);
            bool hasDynPage = _appRoot.AccessDetail("Browser.Service.Dynamic", false);

            // show the d1 d5 only if there is access to dynamic service
            SetItemVisible("ChartRange_D1", hasDynPage);
            SetItemVisible("ChartRange_D5", hasDynPage);

            SetItemVisible("MdiMenuActions", hasBrowser);

            if (hasBrowser)
            {
                // Order matters: all items tagged "Web" are shown first, then those tagged
                // "WebDynamic" are hidden again when the dynamic service is not granted. For
                // example, browser access without dynamic access leaves web items visible but
                // dynamic ones hidden.
                VisitAllItems("Web", true, new ItemVisitor(VisitorShow));
                if (!hasDynPage)
                {
                    // this tag indicates the dynamic display service should not be toggled on here
                    VisitAllItems("WebDynamic", false, new ItemVisitor(VisitorHide));
                }

            }
            else
            {
                VisitAllItems("Web", true, new ItemVisitor(VisitorHide));
            }
            // Item visibility changed above, so the main menu bar is laid out again to close the
            // gaps left by hidden items.
            DevComponents.DotNetBar.Bar mainMenu = GetBar("barMainMenu");
            if (mainMenu != null)
                mainMenu.RecalcLayout();
            Preferences.SetChartPreferences(_appRoot);
        }

        #endregion

        #region Data Manager Dialog

        /// <summary>
        /// Opens the daily data downloader. A connection check comes first; if the server is down,
        /// the user is told and nothing else happens.
        /// </summary>
        internal void ShowDownloadManager(bool promptIfUpToDate)
        {
            _appRoot.CheckConnection("download daily data");

            if (BelbeNix.BullSignal.RemotingAgent.DataAgent.IsServerDown)
            {
                MessageBox.Show(
                    "You are currently not connected to the server. Please check the connection and try again.",
                    Preferences.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                return;
            }

            bool show = true;

            // let's figure out if the db is up-to-date
            BelbeNix.DataManager.DataUpdater updater = new BelbeNix.DataManager.DataUpdater();
            // The updater is pointed at the latest dates so that HasGap and IsDataUpToDate
            // describe the local database against what is available now.
            updater.UseLatestDates();

            // there is a gap, so we use the special form to display that stuff
            if (updater.HasGap)
            {

                // weird, but we have to set true here anyway...
                updater.UseDiscreteDates = true;

                // When gaps exist, the gap view opens before the downloader. A DialogResult.OK
                // from it triggers DatabaseUpdated. The method then carries on to the up-to-date
                // check either way.
                BelbeNix.DataManager.FormDataManager specialDialog;

                specialDialog =
                    new BelbeNix.DataManager.FormDataManager(
                        BelbeNix.DataManager.FormDataManager.Page.ViewDatabaseGaps, true, false, updater);

                if (specialDialog.ShowDialog(this) == DialogResult.OK)
                {
                    DatabaseUpdated();
                }
                specialDialog.Dispose();
            }

            // done testing for gaps

            if (updater.IsDataUpToDate && promptIfUpToDate)
            {
                // prompt the user to see how they want to proceed if the bloody
                // database is up-to-date and this is NOT a startup routine
                show =
                    (DialogResult.Yes ==
                    MessageBox.Show(
                        "Your database is up to date.  Do you wish to download the data again?",
                        Preferences.AppName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Asterisk));
            }

            if (show)
            {
                // The downloader process is started before its settings dialog is requested over
                // IPC.
                LaunchDownloader();
                IpcChannelClient.openBcDownloaderSettingsDialog();
            }
        }


        #endregion

        #region Menus

        /// <summary>
        /// Copy, paste and undo are toggled together in both the global and the form menus, so
        /// these five entries always share one enabled state.
        /// </summary>
        public void EnableCopyPaste(Boolean enabled)
        {
            // charts only
            SetItemEnabled("GlobalCopy", enabled);
            SetItemEnabled("FormCopy", enabled);
            SetItemEnabled("GlobalPaste", enabled);
            SetItemEnabled("FormPaste", enabled);
            SetItemEnabled("FormUndo", enabled);
        }

        /// <summary>
        /// All five period buttons, day to year, share a single enabled state.
        /// </summary>
        public void EnablePeriodBar(Boolean enabled)
        {
            SetItemEnabled("buttonPeriodDay", enabled);
            SetItemEnabled("buttonPeriodWeek", enabled);
            SetItemEnabled("buttonPeriodMonth", enabled);
            SetItemEnabled("buttonPeriodQuarter", enabled);
            SetItemEnabled("buttonPeriodYear", enabled);
        }

        /// <summary>
        /// Refreshes the File menu. Close, Email and the workspace items depend on whether any MDI
        /// child exists. The Export item depends on which control is active.
        /// </summary>
        public void UpdateFileMenu()
        {
            //This method needs to alter the FormExport item when: List View in Symbolmanager and 
            //MdiChildren contains a list of bootable charts (not web browsers)

            bool prompt = (this.ActiveControl is SymbolManager || this.ActiveControl is ScanManager);

            bool hasMDIchildren = MdiChildrenEx.Count > 0;
            SetItemVisible("MdiClose", hasMDIchildren);
            SetItemEnabled("MdiCloseWorkspace", hasMDIchildren);
            SetItemEnabled("MdiSaveWorkspace", hasMDIchildren);
            SetItemVisible("MdiEmail", hasMDIchildren);

            bool tabsNotEmpty = false;

            // Neither manager is active, so Export is enabled. It is also made visible unless the
            // selected form is a browser.
            if (prompt == false)
            {
                if (this._appRoot.SelectedForm is IFormBrowser == false)
                    tabsNotEmpty = true;

                SetItemEnabled("FormExport", true);
            }
            else if (this.ActiveControl is SymbolManager)
            {
                // In the symbol manager, Export is enabled and shown only when its list holds
                // symbols.
                SetItemEnabled("FormExport", ((SymbolManager)this.ActiveControl).ListHasSymbols);
                tabsNotEmpty = ((SymbolManager)this.ActiveControl).ListHasSymbols;
            }
            else
            {
                // The scan manager is active here, so Export is disabled and its visibility is
                // left unchanged.
                SetItemEnabled("FormExport", false);
            }

            // This method only ever makes FormExport visible and never hides it.
            if (tabsNotEmpty)
            {
                SetItemVisible("FormExport", true);
            }

            UpdateRecentMenu();
        }

        /// <summary>
        /// Sets export options for the active control. Saving an image needs a chart, so it is
        /// disabled while either manager is active. CSV export stays enabled unless the scan
        /// manager is active or the symbol manager's list is empty. For example, scan manager
        /// active gives prompt=true and tabsNotEmpty=false, so both items are disabled.
        /// </summary>
        public void UpdateExportMenu()
        {

            //This method needs to alter the FormExport item when: List View in Symbolmanager and 
            //MdiChildren contains a list of bootable charts (not web browsers)

            bool prompt = (this.ActiveControl is SymbolManager || this.ActiveControl is ScanManager);


            bool tabsNotEmpty = prompt && ((this.ActiveControl is SymbolManager) && ((SymbolManager)this.ActiveControl).ListHasSymbols);

            SetItemEnabled("ChartSaveAsImage", !prompt);
            SetItemEnabled("GlobalSaveAsCSV", !prompt || tabsNotEmpty);
        }
        #endregion

        #region Chart Window

        /// <summary>
        /// The active chart's IntelliCharts are saved before the symbol bar security can change for
        /// the new window.
        /// </summary>
        private void PromptNewChart(bool showDialog)
        {
            if (_activeForm is FormChart)
                ((FormChart)_activeForm).SaveIntelliCharts();

            if (showDialog == false)
            {
                // A pending security replaces the symbol bar security only when its symbol is not
                // blank.
                if (PendingSecurity != null && PendingSecurity.Symbol.Trim() != "")
                    SymbolBarSecurity = PendingSecurity;

                // Assigning the property to itself runs its setter again with the current value
                // when symbols are linked.
                if (SymbolLinked)
                    SymbolBarSecurity = SymbolBarSecurity;

                NewChartWindow();
                return;
            }

            // In the dialog path, a window opens only on OK with a non-blank symbol, using the
            // template chosen in the dialog.
            using (SymbolDialog frm = new SymbolDialog())
            {
                frm.TemplateVisible = true;
                frm.Text = "New Chart";
                frm.Security = SymbolBarSecurity;
                if (frm.ShowDialog(this) == DialogResult.OK && frm.Security != null && frm.Security.Symbol.Trim() != "")
                {
                    SymbolBarSecurity = frm.Security;
                    NewChartWindow(frm.Template);
                }
            }

        }

        /// <summary>
        /// Opens a chart with no template for the symbol bar's current security.
        /// </summary>
        private void NewChartWindow()
        {
            NewChartWindow(null);
        }

        /// <summary>
        /// Opens a chart from the given template for the symbol bar's current security.
        /// </summary>
        private void NewChartWindow(string templateFile)
        {
            NewChartWindow(templateFile, SymbolBarSecurity);
        }

        /// <summary>
        /// Creates and registers a chart window. It returns null, with no window created, when the
        /// security is null or its symbol is blank.
        /// </summary>
        public FormChart NewChartWindow(string templateFile, Security symbolSource)
        {
            // disabling form creation if data cant be supplied
            if (symbolSource == null || symbolSource.Symbol.Trim() == string.Empty)
            {
                return null;
            }

            FormChart newForm = null;

            // restore the last template
            try
            {
                // An existing template file is deserialised as a Chart and rebound to the
                // requested security. Its saved window state is used, and its size only when that
                // state is Normal.
                if (templateFile != null && templateFile.Length > 0
                    && File.Exists(templateFile))
                {
                    Chart chart;
                    chart = (Chart)Misc.LoadSerialiseObject(templateFile);
                    chart.SetChartSecurity(symbolSource);
                    newForm = new FormChart(_appRoot, chart, true);
                    newForm.WindowState = chart.WindowState;

                    if (chart.WindowState == System.Windows.Forms.FormWindowState.Normal)
                    {
                        newForm.Size = chart.WindowSize;
                    }
                    // The chart is marked clean after the security change, so a freshly opened
                    // template does not count as an unsaved edit.
                    chart.IsDirty = false;
                }
            }
            catch (ApplicationException ex)
            {
                // An ApplicationException is shown to the user. Any other load failure is silently
                // dropped. In both cases newForm stays null and a plain chart is created below.
                MessageBox.Show(ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch
            { }

            // The fallback chart takes the control manager's period when chart controls are
            // enabled, so a new window matches the period the user has selected.
            if (newForm == null)
            {
                newForm = new FormChart(_appRoot, symbolSource);
                if (_controlManager.ChartControlsEnabled)
                {
                    if (_controlManager.Period != newForm.Chart.Period)
                        newForm.Chart.Period = this._controlManager.Period;
                }
            }

            AddWindow(newForm);

            // TemplateFileName is recorded whenever a template path was passed, whether or not
            // that template loaded.
            if (templateFile != null)
                newForm.TemplateFileName = templateFile;

            return newForm;
        }

        /// <summary>
        /// Every child window is registered here. ifrm must also be a Form, because it is cast
        /// directly. The form is hidden while its state and handlers are set up and then shown
        /// once.
        /// </summary>
        public void AddWindow(IFormChild ifrm)
        {
            Form frm = (Form)ifrm;
            frm.MdiParent = this;
            frm.Hide();

            // get the window state from the first window we dealt with
            // all charts are made maximized at the start up of the app
            FormWindowState state = frm.WindowState;
            // The new window copies the active child's state. With no active child, it uses
            // _lastWindowState, which Window_Resize keeps up to date.
            if (ActiveMdiChild == null)
            {
                state = this._lastWindowState;
            }
            else
            {
                state = ActiveMdiChild.WindowState;
            }

            // adding new window should never show a chart minimized!!
            if (state == FormWindowState.Minimized)
            {
                // A new window never opens minimized. If the state chosen above is Minimized, it
                // becomes Maximized.
                state = FormWindowState.Maximized;
            }

            if (state != frm.WindowState)
            {
                frm.WindowState = state;
            }

            frm.Resize += new EventHandler(Window_Resize);
            frm.TextChanged += new EventHandler(Window_TextChanged);
            frm.Move += new EventHandler(Window_Move);
            frm.FormClosed += new System.Windows.Forms.FormClosedEventHandler(Window_FormClosed);

            frm.VisibleChanged += new EventHandler(Window_VisibleChanged);

            // enable title clicking
            frm.Activated += new EventHandler(Window_Activated);
            ifrm.TitleBarClicked += new EventHandler(Window_Activated);
            // New charts take on the current mouse mode and crosshair setting before they are
            // shown.
            if (frm is FormChart)
                UpdateChartWindow(((FormChart)frm));

            // The previous chart's indicator reports are closed before the selection moves to the
            // new window.
            if (_appRoot.SelectedForm is FormChart)
            {
                ((FormChart)_appRoot.SelectedForm).closeIndicatorReports();
            }

            _appRoot.SelectedForm = ifrm;
            _fullScreen.NewForm(frm);
            frm.Show();
            // When the maximized window is the only child, its state goes through Normal and back
            // to Maximized, so the maximized state is applied again after Show.
            if (frm.WindowState == FormWindowState.Maximized && this.MdiChildrenEx.Count == 1)
            {
                frm.WindowState = FormWindowState.Normal;
                frm.WindowState = FormWindowState.Maximized;
            }
            // Adding a window ends any automatic tile or cascade arrangement.
            MdiLayout = LayoutMethod.None;

            // Browser windows load their service page only after they are shown and registered.
            if (frm is IFormBrowser)
            {
                ((IFormBrowser)frm).LoadServicePage();
            }

        }

        /// <summary>
        /// Any child resize drops the automatic layout. It also remembers the active child's last
        /// state other than Minimized; AddWindow uses this when no child is active.
        /// </summary>
        private void Window_Resize(object sender, EventArgs e)
        {

            MdiLayout = LayoutMethod.None;

            if (this.ActiveMdiChildEx != null && this.ActiveMdiChildEx.WindowState != FormWindowState.Minimized)
                _lastWindowState = this.ActiveMdiChildEx.WindowState;
        }

        private void UpdateChartWindow(FormChart newMDIChild)
        {
            // When the user is placing a new widget, a clone of it is dropped onto the new chart,
            // so each chart gets its own widget instance. Otherwise the chart only takes the
            // current drag mode.
            if (_mouseMode.DragMode == DragMode.NewWidget)
            {
                // Special case for new widget, we drop widget onto chart directly
                newMDIChild.ChartControl.DropNewWidget((BelbeNix.Charts.Widgets.Widget)_mouseMode.Widget.Clone());
            }
            else
            {
                // Update drag mode on chart 
                newMDIChild.ChartControl.DragMode = _mouseMode.DragMode;
            }
            // The crosshair follows the "ChartCrosshair" menu check and defaults to false when
            // that item is missing.
            newMDIChild.ChartControl.Crosshair = GetItemChecked("ChartCrosshair", false);
        }

        /// <summary>
        /// Opens a chart, template, scan or workspace file. Conversion of the old chart format runs
        /// before the try block, so any exception it throws reaches the caller.
        /// </summary>
        public void OpenFile(string fileName, bool isLastWorkspaceFile)
        {
            // convert .bullchart file to .charcx
            FileConverter.ConvertBullChartFile(fileName);

            try
            {
                // The extension is lowercased, so ".CSV" and ".csv" are treated the same.
                string ext = Path.GetExtension(fileName).ToLower();
                // load an MetaStock *.txt or *.csv with formatting as a control bar
                if (_appRoot.HasMetaStock && _appRoot.SelectedChartForm != null)
                {
                    if (ext == ".csv" || ext == ".txt")
                    {
                        _appRoot.SelectedChartForm.LoadCsvFile(fileName);
                        AddToRecentFiles(fileName);
                        return;
                    }
                }

                // The stream is opened read-only and with FileShare.Read, and it is disposed as
                // soon as OpenStream returns.
                using (Stream s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    OpenStream(s, fileName, isLastWorkspaceFile);
                }

                // do not re-add the last open workspace again
                if (!isLastWorkspaceFile)
                    AddToRecentFiles(fileName);
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("The file you selected could not be found.\r\n" +
                    "It may have been moved or deleted.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            catch (Exception ex)
            {
                // The message wording depends on whether the failure happened while restoring the
                // last workspace at startup or while the user was opening a file.
                if (isLastWorkspaceFile)
                {
                    MessageBox.Show("A problem was encountered while loading your last workspace:\r\n" + ex.Message + "\r\n\r\n" +
                    "This may have been saved with an older version of " + Preferences.AppName + ".",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show("A problem was encountered while trying to load this file:\r\n" + ex.Message + "\r\n\r\n" +
                    "This may have been saved with an older version of " + Preferences.AppName + ".",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void OpenStream(Stream s, string fileName, bool isLastWorkspaceFile)
        {

            // A ".sc" ending, matched case-sensitively, marks an old scan file. It is added to the
            // scan collection only if the user answers Yes, and the method returns either way.
            if (fileName.EndsWith(".sc"))
            {
                // handle old style scan opening - add to the collection
                if (MessageBox.Show("Would you like to add \"" + Path.GetFileNameWithoutExtension(fileName) +
                                    "\"\r\nto your scan collection?",
                                    Preferences.AppName,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    BelbeNix.BullScan.ScanCollection.Scans.AddStream(s, fileName);
                    ShowScanManager();
                    this.ScanManager.RefreshTree();
                }
                return;
            }

            // A failed load leaves o null, so neither the chart nor the workspace branch runs and
            // the call has no further effect.
            object o = null;
            try
            {
                o = Misc.LoadSerialiseObject(s);
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch
            { }

            if (o is Chart)
            {
                Chart chart = (Chart)o;
                // A template has no symbol of its own, so the user must choose one. Cancelling the
                // dialog opens nothing.
                if (chart.IsTemplate)
                {
                    using (SymbolDialog symbolDialog = new SymbolDialog())
                    {
                        symbolDialog.Text = "Change Symbol";
                        if (symbolDialog.ShowDialog(this) == DialogResult.Cancel)
                            return;
                        chart.SetChartSecurity(symbolDialog.Security, false);
                    }
                }

                FormChart newChart = new FormChart(_appRoot, chart, chart.IsTemplate);
                // Only real charts keep their file name, so saving a template-based chart does not
                // overwrite the template.
                if (!chart.IsTemplate)
                {
                    // only record filenames of real charts, not templates
                    newChart.FileName = fileName;
                }

                newChart.WindowState = chart.WindowState;
                if (chart.WindowState == System.Windows.Forms.FormWindowState.Normal)
                    newChart.Size = chart.WindowSize;

                AddWindow(newChart);

                // raise event to indicate whether the form is a chart
                _appRoot.SelectedForm = newChart;
                this.UpdateButtonStates();
                Percent_ChangeSector(null, chart.Symbol, chart);
            }

            // A workspace replaces every open window. If CloseAllWindows(false) returns false,
            // loading stops before any saved window is created.
            if (o is WorkspaceInfo)
            {
                int errorcount = 0;
                WorkspaceInfo info = (WorkspaceInfo)o;
                if (!CloseAllWindows(false))
                {
                    return;
                }
                this.SymbolLinked = info.SymbolLinked;
                IFormChild newActiveChild = null;
                foreach (WindowInfo windowInfo in info)
                {
                    // One form is built for each saved window, in saved order. Scan result windows
                    // are skipped and never added. Portfolio managers get the current data source
                    // and providers before registration.
                    IFormChild f = windowInfo.CreateForm(_appRoot);
                    System.Windows.Forms.Form frm = (System.Windows.Forms.Form)f;
                    if (f is FormScanResults)
                    {
                        continue;
                    }
                    if (f is PortfolioManager.Core.View.PortfolioManager)
                    {
                        ((PortfolioManager.Core.View.PortfolioManager)f).SetDataSourceParameters(
                            BelbeNix.ChartsFramework.Data.SourceManager.DataSource,
                            BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider,
                            BelbeNix.BullAlert.Preferences.Instance.IdProvider);
                    }

                    if (f != null)
                    {
                        // The saved Guid is restored before AddWindow, so the tab order list, the
                        // active window and the scan links below can find this form by Guid.
                        f.Guid = windowInfo.Guid;
                        AddWindow(f);
                        if (windowInfo.Floating)
                        {
                            FloatWindow(frm, true);
                        }
                        // A Normal window gets its state, size and location in that order. Any
                        // other state has its location set first, so it takes effect before the
                        // window is maximized or minimized.
                        if (windowInfo.WindowState == FormWindowState.Normal)
                        {
                            frm.WindowState = FormWindowState.Normal;
                            frm.Size = windowInfo.Size;
                            frm.Location = windowInfo.Location;
                        }
                        else
                        {
                            frm.Location = windowInfo.Location;
                            frm.WindowState = windowInfo.WindowState;
                        }

                        // record the window for activation at the end
                        if (windowInfo == info.ActiveInfo)
                        {
                            newActiveChild = f;
                        }
                    }
                    else
                    {
                        // A null form counts as a failure, and all failures are reported together
                        // at the end.
                        errorcount++;
                    }
                }
                _initing = false;

                // this step relinks all the references to chart parents
                foreach (IFormChild mychild in MdiChildrenEx)
                {
                    if (mychild is FormScanResults)
                    {
                        FormScanResults scan = (FormScanResults)mychild;
                        if (scan.LinkedChartGuid != Guid.Empty)
                        {
                            scan.LinkedChart = this.GetFormByGuid(scan.LinkedChartGuid) as FormChart;
                        }
                    }
                }

                if (info.TabOrderList != null)
                {
                    // Tabs are moved one by one into the saved order. For example, with tabs [A,
                    // B] and a saved list [B, A], step 0 moves B to index 0, giving [B, A], and
                    // step 1 leaves A at index 1. Guids with no window or tab, and indexes past
                    // the tab count, are skipped.
                    for (int i = 0; i < info.TabOrderList.Count; i++)
                    {
                        Guid g = (Guid)info.TabOrderList[i];
                        IFormChild ifrm = GetFormByGuid(g);
                        if (ifrm != null && _objToTab[ifrm] != null)
                        {
                            DevComponents.DotNetBar.TabItem ti = (DevComponents.DotNetBar.TabItem)_objToTab[ifrm];
                            if (tabStrip.Tabs.IndexOf(ti) > -1 && tabStrip.Tabs.Count > i)
                            {
                                tabStrip.Tabs.Remove(ti);
                                tabStrip.Tabs.Insert(i, ti);
                            }
                        }
                    }
                    tabStrip.Refresh();
                }

                // restore the current window active state
                if (newActiveChild != null && _objToTab[newActiveChild] != null)
                {
                    tabStrip.SelectedTab = (DevComponents.DotNetBar.TabItem)_objToTab[newActiveChild];
                    ((Form)newActiveChild).WindowState = info.ActiveInfo.WindowState;
                }

                // ScanLayoutWindow is null when the saved Guid is empty, missing, or belongs to
                // something other than a scan result window.
                this.ScanLayoutWindow = GetFormByGuid(info.ScanLayoutWindow) as FormScanResults;

                // The layout mode is restored before LayoutWindows runs, so the windows are
                // arranged by the saved method.
                this.MdiLayout = info.MdiLayout;
                this.LayoutWindows();

                // Each docked manager's panel state is restored only when the workspace holds one,
                // so older files without it leave the current panel state unchanged.
                if (info.ScanManagerInfo != null)
                {
                    _scanManager.SerialiseInfo = info.ScanManagerInfo;
                }

                if (info.SymbolManagerInfo != null)
                {
                    _symbolManager.SerialiseInfo = info.SymbolManagerInfo;
                }
                if (info.SearchManagerInfo != null)
                {
                    _searchManager.SerialiseInfo = info.SearchManagerInfo;
                }

                if (info.LayerManagerInfo != null)
                {
                    _layerManager.SerialiseInfo = info.LayerManagerInfo;
                }

                if (info.AlertManagerInfo != null)
                {
                    _alertManager.SerialiseInfo = info.AlertManagerInfo;
                }

                this.ActivePanelName = info.ActivePanelName;
                // One failure is reported as "One", and two or more as "Several".
                if (errorcount > 0)
                {
                    MessageBox.Show((errorcount == 1 ? "One" : "Several") + " of the windows in your workspace failed to open.\r\n" +
                    "This file may have been saved with an older version of charts.",
                    Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // turn off the slide show after loaded a new window
                timerSlideShow.Enabled = false;
                this.SetItemChecked("MdiSlideShow", false);
                // The workspace name is updated only for files the user opened, not when the last
                // workspace is reloaded at startup.
                if (!isLastWorkspaceFile)
                    WorkspaceFileName = Path.GetFileNameWithoutExtension(fileName);
            }
        }

        /// <summary>
        /// Returns the first child with the given Guid, or null. Guid.Empty always returns null, so
        /// unlinked entries never match a child whose Guid was never set.
        /// </summary>
        private IFormChild GetFormByGuid(Guid guid)
        {
            if (guid == Guid.Empty)
                return null;
            foreach (IFormChild child in MdiChildrenEx)
            {
                if (child.Guid == guid)
                {
                    return child;
                }
            }
            return null;
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Starts in the last "Open" folder. A ".bct" file, matched case-insensitively, also sets
        /// the remembered template folder. Any confirmed choice updates the "Open" folder before
        /// the file is opened as a normal file that goes into the recent list.
        /// </summary>
        private void PromptOpenFile()
        {
            string path = FileHelpers.DefaultPath("Open", "*");
            openFileDialog.InitialDirectory = Path.GetDirectoryName(path);
            if (openFileDialog.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            if (String.Compare(Path.GetExtension(openFileDialog.FileName), ".bct", true) == 0)
            {
                FileHelpers.RememberPath(openFileDialog, "ChartTemplate");
            }
            FileHelpers.RememberPath(openFileDialog, "Open");
            OpenFile(openFileDialog.FileName, false);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// These getters return null when a manager has not been created. Otherwise they return the
        /// state that OpenStream writes back from a workspace.
        /// </summary>
        public SerialiseInfo SymbolManagerInfo
        {
            get
            {
                return _symbolManager == null ? null : _symbolManager.SerialiseInfo;
            }
        }

        public SerialiseInfo ScanManagerInfo
        {
            get
            {
                return _scanManager == null ? null : _scanManager.SerialiseInfo;
            }
        }

        public SerialiseInfo SearchManagerInfo
        {
            get
            {
                return _searchManager == null ? null : _searchManager.SerialiseInfo;
            }
        }

        public SerialiseInfo LayerManagerInfo
        {
            get
            {
                return _layerManager == null ? null : _layerManager.SerialiseInfo;
            }
        }

        public SerialiseInfo AlertManagerInfo
        {
            get
            {
                return _alertManager == null ? null : _alertManager.SerialiseInfo;
            }
        }
        #endregion

        #region Public Methods

        public void AddWorkspaceToManager(string path, bool checkLimitNumber)
        {
            // Passes the path to the workspace manager. checkLimitNumber is forwarded unchanged.
            _workSpaceManager.addNewWorkspaceFile(path, checkLimitNumber);
        }
        #endregion
    }

}
