/*
 * Keeps the program's price and volume alerts and their triggered history, loads and saves them as
 * files, and links them to charts and to the main window. LoadAll must run first: it reads the
 * alert files, the history and the grid layouts, then seeds the shared ID generator above every ID
 * it saw and hands it and the history to the BullAlert preferences. Alert scans run on their own
 * thread behind a progress dialog, and their trigger events build history items that are saved
 * when the scan completes. Changes to the alert list are passed on to the main window, and chart
 * panes get one alert line widget for each matching alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Charts.Widgets;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Controls.MessageList;
using BelbeNix.Utils;
using Message = BelbeNix.Controls.MessageList.Message;

namespace BelbeNix.ChartsFramework
{
    public class AlertController
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the event handlers attached there
        /// stay attached for the life of the controller.
        /// </summary>
        private AlertList _alertList;
        /// <summary>
        /// LoadAlertHistory may replace this with the instance read from disk; anything that must
        /// see the loaded history attaches to it only after that call.
        /// </summary>
        private AlertHistory _triggeredHistory;
        /// <summary>
        /// Null until LoadAll runs, so AlertIdGenerator returns null before then.
        /// </summary>
        private IdGenerator _alertIdGenerator;

        private DataGridViewInfo _alertDataGridInfo;
        private DataGridViewInfo _alertTriggeredHistoryGridInfo;
        private DataGridViewInfo _alertManagerGridInfo;

        /// <summary>
        /// Set by any trigger during the current scan and read and cleared when that scan
        /// completes.
        /// </summary>
        private bool _alertTriggered;

        public AlertController()
        {
            _alertList = new AlertList();
            _triggeredHistory = new AlertHistory();
            _alertList.ListChanged += AlertListChanged;
            _alertList.AlertPropChanged = AlertPropChanged;
        }

        private AppRoot _appRoot => AppRoot.Root;

        public AlertList AlertList
        {
            get { return _alertList; }
        }

        public AlertHistory TriggeredHistory
        {
            get { return _triggeredHistory; }
        }

        public IUniqueIdProvider AlertIdGenerator
        {
            get { return _alertIdGenerator; }
        }

        public DataGridViewInfo AlertDataGridInfo
        {
            get { return _alertDataGridInfo; }
            set { _alertDataGridInfo = value; }
        }

        public DataGridViewInfo AlertTriggeredHistoryGridInfo
        {
            get { return _alertTriggeredHistoryGridInfo; }
            set { _alertTriggeredHistoryGridInfo = value; }
        }

        public DataGridViewInfo AlertManagerGridInfo
        {
            get { return _alertManagerGridInfo; }
            set { _alertManagerGridInfo = value; }
        }

        public void LoadAll()
        {
            LoadAllAlerts();
            LoadAlertHistory();
            LoadGridInfo();

            // Starts at 1, so with no alerts and no history the generator gets 2. With alert IDs 3
            // and 7 and a history item for alert 9, maxId becomes 9 and the generator gets 10.
            // History is counted as well, so a new alert never reuses the ID of a deleted alert
            // that still has history entries.
            int maxId = 1;
            foreach (Alert alert in _alertList)
            {
                maxId = Math.Max(maxId, alert.Id);
            }
            for (int i = 0; i < _triggeredHistory.Count; i++)
            {
                maxId = Math.Max(maxId, _triggeredHistory[i].AlertId);
            }
            _alertIdGenerator = new IdGenerator(maxId + 1);
            BelbeNix.BullAlert.Preferences.Instance.IdProvider = _alertIdGenerator;

            // Set after LoadAlertHistory, so the preferences hold the loaded history and not the
            // empty one made in the constructor.
            BelbeNix.BullAlert.Preferences.Instance.TriggeredHistory = _triggeredHistory;
            _appRoot.FormMDI.ControlManager.AlertHistoryItemDeleted += new AlertHistoryItemDeletedEventHandler(ControlManager_AlertHistoryItemDeleted);
            // Attached here and not in the constructor, because LoadAlertHistory may have swapped
            // the history object.
            _triggeredHistory.ListChanged += new System.ComponentModel.ListChangedEventHandler(_triggeredHistory_ListChanged);
        }

        /// <summary>
        /// If user runs alert engine offline for some time, after restart the alert engine,
        /// alert last value will be different than what is current when alert is activated.
        /// This function will set alert last value with the latest quote to address the above issue.
        /// </summary>
        public void SetAllAlertsLastValue()
        {
            var priceInfoCache = new PriceInfoCache();
            foreach (Alert alert in _alertList)
            {
                try
                {
                    // The price field comes from the column name of the first value in the alert's
                    // basic criteria, and the quote is read from the cache and parsed back from
                    // its string form.
                    var priceField = PriceFieldUtils.Parse(alert.CurrentAlertBasicCriteria.FirstValue.ColumnName);
                    var pfi = priceInfoCache.GetPriceFieldInfo(alert.AlertSecurity, priceField);
                    if (pfi != null) alert.LastValue = double.Parse(pfi.ToString());
                }
                catch { }
            }
        }

        public void LoadAllAlerts()
        {
            Alert alert;
            List<Message> messages = new List<Message>();

            string path = BelbeNix.BullAlert.Preferences.BullAlertPath;
            // A missing folder can hold no alert files, so it is created and loading stops.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return;
            }

            string[] files = Directory.GetFiles(path, "*.al");
            // Events are held back during the bulk load so the main window gets no change notice
            // for each file; they are turned back on after the loop.
            _alertList.SuppressListChangedEvent = true;
            foreach (string file in files)
            {
                try
                {
                    alert = Alert.Deserialize(file);
                    // A file that reads as null or has no security is treated like a file that
                    // failed to read.
                    if (alert == null)
                        throw new ApplicationException("Alert could not be deserialized");
                    else if (alert.AlertSecurity == null)
                    {
                        if (alert.FileName != null)
                            throw new Exception(string.Format("Alert file {0} contains invalid stock.", alert.FileName));
                        else
                            throw new Exception("Invalid Alert stock.");
                    }
                    _alertList.Add(alert);
                }
                catch (Exception ex)
                {
                    // The file name without extension is used as the alert's name in the warning,
                    // turned into display text where possible.
                    string alertName = System.IO.Path.GetFileNameWithoutExtension(file);
                    try { alertName = Utils.Path.FileNameToText(alertName); } catch { }
                    Message m = new Message(alertName, ex.Message);
                    m.Icon = System.Drawing.SystemIcons.Warning;
                    messages.Add(m);
                    // A file that failed to load is removed from disk, so it is not tried again on
                    // the next start.
                    try { File.Delete(file); } catch { }
                }
            }
            _alertList.SuppressListChangedEvent = false;
        }

        public void ClearAllAlerts()
        {
            if (MessageHelper.ShowConfirmMessage("Are you sure you want to clear all alerts?", "Clear all Alerts")
                == System.Windows.Forms.DialogResult.OK)
            {
                // DeleteAlert removes the alert only after its file is deleted. If the file delete
                // throws, the alert stays in the list, so this loop then moves on to the next
                // alert.
                int index = 0;
                // Example: with alerts A, B and C and B's file locked, A goes and B moves to index
                // 0; B fails, so index becomes 1 and C goes, leaving only B.
                while (_alertList.Count > index)
                {
                    int countBefore = _alertList.Count;
                    DeleteAlert(_alertList[index]);
                    if (_alertList.Count == countBefore)
                        index++;
                }
            }
        }

        public void SaveAlerts()
        {
            foreach (Alert alert in _alertList)
            {
                alert.Serialize();
            }
        }

        public void AddAlert(Alert alert)
        {
            // An alert already in the list is neither added again nor saved again.
            if (!_alertList.Contains(alert))
            {
                _alertList.Add(alert);
                alert.Serialize();
            }
        }

        public void DeleteAlert(Alert alert)
        {
            if (_alertList.Contains(alert))
            {
                try
                {
                    // The file is deleted before the list entry is removed, so a failed delete
                    // leaves both in place and only shows a warning.
                    if (File.Exists(alert.FileName))
                        File.Delete(alert.FileName);
                    _alertList.Remove(alert);
                }
                catch (Exception e)
                {
                    MessageHelper.ShowWarningMessage(e.Message, "Error in deleting Alert file");
                }
            }
        }

        public Alert BulidNewAlert(string symbol)
        {
            int maximumAlertNumber = BelbeNix.BullAlert.Preferences.MaxAlertNumber;
            // With a limit of 50, the 51st alert is refused and the method returns null without
            // opening the form.
            if (_alertList.Count >= maximumAlertNumber)
            {
                MessageHelper.ShowInformationMessage(
                String.Format("The maximun Alert number is {0}.\r\nIf you want to add a new one, please delete an old one first",
                maximumAlertNumber), "BullAlert");
                return null;
            }

            Alert alert = null;
            // The ID provider passed in is the generator that LoadAll set in the preferences.
            FormAlertProps frm = FormAlertProps.CreateForm(symbol,
                BelbeNix.BullAlert.Preferences.Instance.DataSource,
                BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider,
                BelbeNix.BullAlert.Preferences.Instance.IdProvider);

            // The alert is added and saved whenever the form raises this event, whatever the
            // dialog result; the return value below depends only on the dialog closing with OK.
            frm.AlertCreationEvent += (Alert currentAlert) =>
            {
                if (currentAlert != null)
                    AddAlert(currentAlert);
            };
            if (System.Windows.Forms.DialogResult.OK == frm.ShowDialog(AppRoot.Root.FormMDI))
            {
                alert = frm.CurrentAlert;
            }
            return alert;
        }

        public void LoadAlertHistory()
        {
            // A null result keeps the current history, which before loading is the empty one from
            // the constructor.
            AlertHistory alertHistory = AlertHistory.Deserialize();
            if (alertHistory != null)
                _triggeredHistory = alertHistory;
        }

        public void RunAlertScan(AlertScanType scanType)
        {
            // The scan and its modal progress dialog run on a separate thread, so this method
            // returns as soon as the thread starts.
            Thread scanThread = new Thread(delegate()
            {
                RunningAlertScan(scanType);
            });

            scanThread.Start();
            AlertList alertList = GetAlertList(scanType);
        }

        public void RunningAlertScan(AlertScanType scanType)
        {
            AlertList alertList = GetAlertList(scanType);

            using (FormProgress progress = new FormProgress())
            {
                progress.Text = "Alert Scanning";
                progress.ClosingMessage = "Alert Scan complete!";
                AlertScanRunner scanRunner = new AlertScanRunner(alertList, SourceManager.DataSource);
                scanRunner.UpdateComplete += new EventHandler(scanRunner_UpdateComplete);
                scanRunner.AlertTriggered += new AlertTriggeredEventHandler(AlertScan_Triggered);

                // Cleared before the dialog opens, so the completion handler reacts only to
                // triggers from this scan.
                _alertTriggered = false;

                progress.TopMost = true;
                progress.UpdateTask = scanRunner;
                // Blocks the scanning thread until the progress dialog closes; the using block
                // then disposes the form.
                progress.ShowDialog();

            }
        }

        public void SyncAlertInfo(Chart chart)
        {
            if (chart == null)
                return;
            bool needToRefreshPane = false;
            AlertList alertList;

            // Only alerts for the chart's symbol are passed on, and both panes share this one
            // list.
            alertList = _alertList.GetAlertList(chart.Symbol);

            SyncAlertInfo(chart.PricePane, alertList, ref needToRefreshPane);
            if (chart.VolumePane != null)
                SyncAlertInfo(chart.VolumePane, alertList, ref needToRefreshPane);

            // The chart is redrawn once, after both panes, and only if either pane reported a
            // change.
            if (needToRefreshPane)
                chart.Invalidate();
        }

        private void SyncAlertInfo(ChartPane pane, AlertList alertList, ref bool needToRefreshPane)
        {
            string chartSymbol = pane.Chart.Symbol;

            //Remove old alert widgets
            List<Widget> alertWidgetsToRemove = new List<Widget>();
            List<IAlertObject> alertsOnThePane = new List<IAlertObject>();

            // First pass: an alert widget is dropped when its symbol no longer matches the chart,
            // its alert has left the list, or its alert's type no longer fits this pane; any other
            // alert widget is synced and recorded as present. Removals are only collected here, so
            // the widget collection is not changed while it is being walked.
            foreach (Widget widget in pane.Widgets)
            {
                if (widget is IObjectContainer)
                {
                    IAlertObject alertObject = ((IObjectContainer)widget).ContainedObject as IAlertObject;
                    if (alertObject != null)
                    {
                        if (alertObject.AlertSymbol != chartSymbol)
                            alertWidgetsToRemove.Add(widget);
                        else if (alertObject is Alert && !alertList.Contains(alertObject as Alert))
                        {
                            alertWidgetsToRemove.Add(widget);
                        }
                        else if (alertObject is Alert && alertList.Contains(alertObject as Alert) && !AlertBelongToPane((Alert)alertObject, pane))
                        {
                            alertWidgetsToRemove.Add(widget);
                        }
                        else
                        {
                            ((IObjectContainer)widget).SyncObject();
                            alertsOnThePane.Add(alertObject);
                        }
                    }
                    // Set for every object container widget, even one that does not hold an alert.
                    needToRefreshPane = true;
                }
            }

            foreach (Widget widget in alertWidgetsToRemove)
            {
                pane.Widgets.Remove(widget);
            }

            //Add new alert widgets
            foreach (var alert in alertList)
            {
                if (alert.Symbol != chartSymbol) continue;
                if (!AlertBelongToPane(alert, pane)) continue;
                if (!alertsOnThePane.Contains((IAlertObject)alert))
                {
                    // A Period of -1 gives a level line widget; any other value gives a slope line
                    // widget. Both scale against the primary price plot on the price pane and the
                    // volume plot on the volume pane.
                    if (alert.Period == -1)
                    {
                        AlertLineWidget alertWidget = new AlertLineWidget(alert);
                        alertWidget.Pane = pane;
                        alertWidget.ValueAxis = pane.ValueAxes.DefaultAxis;
                        if (pane == pane.Chart.PricePane)
                        {
                            alertWidget.ScaleParent = pane.Chart.PrimaryPricePlot;
                        }
                        else if (pane == pane.Chart.VolumePane)
                        {
                            alertWidget.ScaleParent = pane.Chart.VolumePlot;
                        }
                        pane.Widgets.Add(alertWidget);
                    }
                    else
                    {
                        AlertSlopeLineWidget alertSlopelineWidget = new AlertSlopeLineWidget(alert);
                        alertSlopelineWidget.Pane = pane;
                        alertSlopelineWidget.ValueAxis = pane.ValueAxes.DefaultAxis;
                        if (pane == pane.Chart.PricePane)
                        {
                            alertSlopelineWidget.ScaleParent = pane.Chart.PrimaryPricePlot;
                        }
                        else if (pane == pane.Chart.VolumePane)
                        {
                            alertSlopelineWidget.ScaleParent = pane.Chart.VolumePlot;
                        }
                        pane.Widgets.Add(alertSlopelineWidget);
                    }
                }

                // Reached for every alert that fits this pane, whether its widget was just added
                // or was already there.
                needToRefreshPane = true;
            }
        }

        private bool AlertBelongToPane(Alert alert, ChartPane pane)
        {
            // Price alerts belong only to the price pane and volume alerts only to the volume
            // pane; any other alert type, a null argument or another pane gives false.
            return (alert != null && pane != null &&
                        ((pane == pane.Chart.PricePane && alert.CurrentAlertType == AlertType.AlertPrice) ||
                         (pane == pane.Chart.VolumePane && alert.CurrentAlertType == AlertType.AlertVolume)));
        }

        public List<Security> GetSecurityList(bool active)
        {
            List<Security> secList = new List<Security>();
            foreach (Alert alert in _alertList)
            {
                // Each security appears once, in the order its first matching alert is found, and
                // alerts with no security are skipped.
                if (alert.AvailableForScan == active && alert.AlertSecurity != null)
                {
                    if (!secList.Contains(alert.AlertSecurity))
                        secList.Add(alert.AlertSecurity);
                }
            }

            return secList;
        }

        public AlertList GetAlertList(bool active)
        {
            AlertList list = new AlertList();
            // Filled with list events off, as AlertList's own picked-out lists, so the alerts do
            // not keep the list.
            list.RaiseListChangedEvents = false;
            // The new list holds the same Alert objects as the main list, so changes to an alert
            // show in both.
            foreach (Alert alert in _alertList)
            {
                if (alert.AvailableForScan == active)
                    list.Add(alert);
            }
            list.RaiseListChangedEvents = true;
            return list;
        }

        public AlertList GetAlertList(AlertScanType scanType)
        {
            // The choice of alerts for each scan type is made by the main list.
            return _alertList.GetAlertList(scanType);
        }

        private void AlertListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            _appRoot.FormMDI.AlertListChanged(sender, e);
        }

        private void AlertPropChanged(object sender, AlertPropChangedEventArgs e)
        {
            _appRoot.FormMDI.AlertPropChanged(sender, e);
        }

        private void scanRunner_UpdateComplete(object sender, EventArgs e)
        {
            // Alert property change events are turned back on here, after the scan.
            _alertList.SuppressPropChangedEvent = false;
            if (_alertTriggered)
            {
                // Only a scan that triggered something trims the history to the configured
                // maximum, saves it and shows the newest alert.
                _triggeredHistory.SetMaximumItemNumber(Preferences.MaximumAlertHistoryItems);
                _triggeredHistory.Serialize();
                _appRoot.FormMDI.ControlManager.DisplayLatestAlert();
                _appRoot.FormMDI.ControlManager.FadeAlert();
            }

            _alertTriggered = false;
        }

        private void AlertScan_Triggered(object sender, AlertTriggeredEventArgs e)
        {
            _alertTriggered = true;
            // The alert's own state is updated and saved before the history item is built, so the
            // item copies the trigger values just set.
            e.TriggeredAlert.Trigger(DateTime.Now, e.TriggeredValue);
            e.TriggeredAlert.Serialize();

            //Generate alert history item
            AlertHistoryItem item = new AlertHistoryItem(e.TriggeredAlert);
            item.TriggeredDataTime = e.TriggeredAlert.LastScannedDataTime;
            item.TimeWhenRunTriggeredScan = e.TriggeredAlert.TimeWhenRunTriggeredScan;
            item.TriggeredValue = e.TriggeredAlert.TriggeredValue; 
            _triggeredHistory.Add(item);
            _appRoot.FormMDI.ControlManager.AddAlertHistoryItem(item);
        }

        private void ControlManager_AlertHistoryItemDeleted(object sender, AlertHistoryItemDeletedEventArgs e)
        {
            // Keeps the stored history in step with items deleted from the history view.
            _triggeredHistory.DeleteItem(e.Item);
        }

        private void _triggeredHistory_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }

        #region Handle shared data grid info

        public void SerializeGridInfo()
        {
            try
            {
                // The file is overwritten, not appended to.
                using (StreamWriter sw = new StreamWriter(BelbeNix.BullAlert.Preferences.BullAlertGridInfoFile, false))
                {
                    System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(sw);
                    writer.Formatting = System.Xml.Formatting.Indented;
                    writer.Indentation = 1;
                    writer.IndentChar = '\t';
                    writer.WriteStartDocument();

                    SerializeGridInfo(writer);

                    writer.WriteEndDocument();
                }
            }
            catch { }
        }

        private void SerializeGridInfo(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("GridColumnInfos");

            // An open alert manager window saves its current grid layout first, so the layout
            // written below is up to date.
            if (_appRoot.FormMDI.FormAlertManagerDisplayed)
                _appRoot.FormMDI.GetFormAlertManager().ForceToSaveGridInfo();

            // Writes the alert grid, then the history grid, then the alert manager's grid, all
            // inside one GridColumnInfos element.
            _alertDataGridInfo.Serialize(writer);
            _alertTriggeredHistoryGridInfo.Serialize(writer);
            _appRoot.FormMDI.AlertManager.GridInfo.Serialize(writer);

            writer.WriteEndElement();
        }

        private void LoadGridInfo()
        {
            string fileName = BelbeNix.BullAlert.Preferences.BullAlertGridInfoFile;

            // With no file, the three grid layouts keep their current values.
            if (!File.Exists(fileName))
                return;

            try
            {
                using (Stream settingStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(settingStream);
                    // DTD processing is blocked and no resolver is set, so reading the file cannot
                    // fetch a DTD or outside resources.
                    textReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                    textReader.XmlResolver = null;
                    System.Xml.XmlReader reader = textReader;
                    reader.MoveToContent();
                    XmlHelper xmlHelper = new XmlHelper(reader);
                    while (xmlHelper.ReadThisLevel(true))
                    {
                        if (reader.Name == "DataGridViewInfo")
                        {
                            DataGridViewInfo gridInfo = DataGridViewInfo.Deserialize(reader);
                            // Only the names AlertGrid, HistoryGrid and AlertManagerGrid are kept;
                            // other names are ignored, and a repeated name overwrites the earlier
                            // one.
                            if (gridInfo.Name == "AlertGrid")
                                _alertDataGridInfo = gridInfo;
                            else if (gridInfo.Name == "HistoryGrid")
                                _alertTriggeredHistoryGridInfo = gridInfo;
                            else if (gridInfo.Name == "AlertManagerGrid")
                                _alertManagerGridInfo = gridInfo;
                        }
                    }
                }
            }
            catch { }
        }

        #endregion
    }
}
