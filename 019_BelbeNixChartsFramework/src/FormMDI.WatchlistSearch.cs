/*
 * Routes alert and chart-object property changes to the alert and layer managers and to open child
 * windows. It also finds or creates the alert manager window and searches watchlist files in the
 * background for the currently selected symbol. The search runs on a BackgroundWorker and walks
 * the watchlist folder depth-first, collecting matching Security elements into a shared list, then
 * marshals the results onto the UI thread to fill the report window. Two shared fields coordinate
 * restarts. A stop flag makes the walk unwind, and the last scanned symbol lets the completion
 * handler rerun the search if the symbol bar has moved on. The file also resolves a
 * backslash-separated watchlist name to its node in the symbol manager tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using BelbeNix.BullAlert;
using BellaTor;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.ChartsFramework.Helpers;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Charts;
using BelbeNix.MetaStock;
using Microsoft.Win32;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web;
using BelbeNix.Controls;
using BelbeNix.Data;
using System.Security.Principal;
using System.Data.SQLite;
using BelbeNix.Connections;
using System.Windows.Forms.Integration;
using System.Management;
using System.Security.Cryptography;
using Newtonsoft.Json;
using BelbeNix.BullSignal;

namespace BelbeNix.ChartsFramework
{
    public partial class FormMDI : DevComponents.DotNetBar.OfficeForm
    {
        public void AlertPropChanged(object sender, AlertPropChangedEventArgs e)
        {
            // The grid is refreshed only when the window is already open, because
            // GetFormAlertManager would otherwise create and add a new alert manager window.
            if (FormAlertManagerDisplayed)
            {
                GetFormAlertManager().RefreshAlertDataGrid();
            }
            SyncFormChartAlerts();

            if (_alertManager != null)
            {
                _alertManager.AlertPropChanged(e.Alert);
            }
        }

        /// <summary>
        /// True as soon as any MDI child is a FormAlertManager; it never creates one.
        /// </summary>
        public bool FormAlertManagerDisplayed
        {
            get
            {
                foreach (Form f in this.MdiChildrenEx)
                {
                    if (f is FormAlertManager)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the first open alert manager. If none is open it creates one and adds it through
        /// AddWindow, so after this call an alert manager window is always open.
        /// </summary>
        public FormAlertManager GetFormAlertManager()
        {
            foreach (Form f in this.MdiChildrenEx)
            {
                if (f is FormAlertManager)
                {
                    return f as FormAlertManager;
                }
            }

            FormAlertManager aFormAlertManager = new FormAlertManager();
            AddWindow(aFormAlertManager);
            return aFormAlertManager;
        }

        public bool SaveLastUsedWorkspace
        {
            get
            {
                return this._saveLastUsedWorkspace;
            }
            set
            {
                this._saveLastUsedWorkspace = value;
            }
        }

        public bool SaveToolBarLayout
        {
            get { return this._saveToolBarLayout; }

            set { this._saveToolBarLayout = value; }
        }

        public bool SaveGridInfo
        {
            get { return this._saveGridInfo; }

            set { this._saveGridInfo = value; }
        }

        /// <summary>
        /// Only scan result windows react to a change in the security colour list; other children
        /// are skipped.
        /// </summary>
        public void Security_ColorListChanged(object sender, EventArgs e)
        {
            foreach (Form f in this.MdiChildrenEx)
            {
                if (f is FormScanResults)
                {
                    (f as FormScanResults).RefreshSecurityColor();
                }
            }
        }

        /// <summary>
        /// Forwards the change to the layer manager and then the alert manager, skipping whichever
        /// is null.
        /// </summary>
        public void WidgetPropChanged(Object sender, ChartObjectChangedEventArgs e)
        {
            if (this.LayerManager != null)
            {
                this.LayerManager.ChartObjectPropChanged(sender, e);
            }
            if (this.AlertManager != null)
            {
                this.AlertManager.ChartObjectPropChanged(sender, e);
            }
        }

        /// <summary>
        /// A MetaStock data source answers true at once. Otherwise the selected chart's security
        /// type decides. With no chart selected, it falls back to the same data source test.
        /// </summary>
        public bool isMetastockDataSource()
        {
            if (SourceManager.DataSource is MetaStockDataSource)
            {
                return true;
            }
            else
            {
                if (_appRoot.SelectedChart != null)
                {
                    return _appRoot.SelectedChart.Security is MetaStockSecurity;
                }
                else
                {
                    return SourceManager.DataSource is MetaStockDataSource;
                }
            }
        }

        #region Version Check

        /// <summary>
        /// The dialog is shown only when a newer version exists or the caller asks to see it. It is
        /// disposed on both paths, because ShowDialog does not dispose the form.
        /// </summary>
        private void checkForUpdate(bool showUptoDateDialog)
        {
            FormVersionChecker aFormVersionChecker = new FormVersionChecker();
            if (aFormVersionChecker.IsNewVersion || showUptoDateDialog)
            {
                aFormVersionChecker.ShowDialog(this);

                // Persists the dialog's NotDisplayDialog choice under the "CheckBullChartsVersion"
                // setting.
                if (aFormVersionChecker.NotDisplayDialog == true)
                {
                    Registry.SaveSetting("CheckBullChartsVersion", true);
                }
                else
                {
                    Registry.SaveSetting("CheckBullChartsVersion", false);
                }
            }
            aFormVersionChecker.Dispose();
        }

        #endregion

        #region "Symbol Watchlist"

        /// <summary>
        /// Skips the search when the selected form's symbol matches the one the report window
        /// already shows, unless forceRefresh is set. A new symbol first gets a "0 watchlist" title
        /// until results arrive.
        /// </summary>
        public void ManageThreadWatchlistForSymbol(bool forceRefresh)
        {
            if (!_showWatchListReportWindowBar)
            {
                return;
            }

            string symbol = _WatchListReportWindow.getSymbol();
            string selectedSymbol = "";
            if (_appRoot.SelectedForm.HasSymbol || _appRoot.SelectedForm is WatchlistGridView)
            {
                if (_appRoot.SelectedForm.Security != null)
                {
                    selectedSymbol = _appRoot.SelectedForm.Security.Symbol;
                }
                else
                {
                    selectedSymbol = this.SymbolBarSecurity.Symbol;
                }

                if (selectedSymbol.Equals(symbol) && !forceRefresh)
                {
                    return;
                }
                else
                {
                    _WatchListReportWindow.setName(selectedSymbol + " in 0 watchlist");
                }
            }
            // A scan starts only when the symbol bar differs from the last scanned symbol. This
            // holds even with forceRefresh, so forcing the same symbol again runs nothing here.
            if (SymbolBarSecurity.Symbol != WatchlistReportScanSymbol)
            {
                if (bgWorkerWatchListForSelectedSymbol.IsBusy)
                {
                    // Tells a running search to stop; both recursive search loops check this flag
                    // after each folder or file and unwind. The completion handler then starts
                    // the search for the new symbol.
                    KillSearchWatchlistForSelectedStock = true;
                    if (!bgWorkerWatchListForSelectedSymbol.IsBusy)
                    {
                        bgWorkerWatchListForSelectedSymbol.RunWorkerAsync();
                    }
                }
                else
                {
                    // An idle worker can start the scan straight away.
                    bgWorkerWatchListForSelectedSymbol.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread from DoWork. The scanned symbol is recorded first so that the
        /// completion handler can tell whether the symbol bar changed while the scan ran.
        /// </summary>
        public void ScanWatchlistForSymbol()
        {
                WatchlistReportScanSymbol = this.SymbolBarSecurity.Symbol;


            if (_WatchListReportWindow != null)
            {
                // Window updates go through Invoke, because this method is not on the UI thread.
                this.Invoke(new MethodInvoker(_WatchListReportWindow.Clear));
            }
            // Each run starts a fresh result list, so matches from an earlier symbol never carry
            // over.
            watchlistForSelectedStock = new List<BelbeNix.Common.wlStock>();
            SearchSymbolOnWatchlistDirectoryLevel(Preferences.WatchListPath);
            // When nothing matches, the window is left cleared and keeps the "0 watchlist" title
            // set earlier.
            if (watchlistForSelectedStock.Count > 0)
            {
                this.Invoke(new MethodInvoker(formWatchlistForSelectedSymbol_AddRow));
            }
            // Resets the stop flag so that the next run is not cut short as soon as it begins.
            KillSearchWatchlistForSelectedStock = false;
        }

        /// <summary>
        /// Only the "refresh_other_sec" action does anything; any other action string is ignored.
        /// </summary>
        public void RefreshSymbolManager(string action)
        {
            if (action == "refresh_other_sec")
            {
                this.Invoke(new MethodInvoker(this.SymbolManager.RefreshOtherSecGroup));                
            }
        }

        /// <summary>
        /// Depth-first walk: every subfolder is searched before the files of the current folder.
        /// The stop flag is checked after each subfolder and after each file.
        /// </summary>
        private void SearchSymbolOnWatchlistDirectoryLevel(String folder)
        {
            String[] subDirectory = System.IO.Directory.GetDirectories(folder);
            foreach (String dir in subDirectory)
            {
                SearchSymbolOnWatchlistDirectoryLevel(dir);

                if (KillSearchWatchlistForSelectedStock)
                {
                    break;
                }
            }

            String[] fileInDirectory = System.IO.Directory.GetFiles(folder);
            foreach (String file in fileInDirectory)
            {
                SearchSymbolOnWatchlistFile(file);

                if (KillSearchWatchlistForSelectedStock)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The symbol is read again for each file from the selected form, falling back to the
        /// symbol bar. Only forms that carry a symbol, or watchlist grids, are searched.
        /// </summary>
        private void SearchSymbolOnWatchlistFile(String file)
        {
            if (System.IO.File.Exists(file))
            {
                if (_appRoot.SelectedForm.HasSymbol || _appRoot.SelectedForm is WatchlistGridView)
                {                   
                    string selectedSymbol = "";
                    if (_appRoot.SelectedForm.Security != null)
                    {
                        selectedSymbol = _appRoot.SelectedForm.Security.Symbol;
                    }
                    else
                    {
                        selectedSymbol = this.SymbolBarSecurity.Symbol;
                    }

                    // A cheap text test for the quoted symbol, e.g. "BHP" with its quotes, avoids
                    // parsing XML for files that cannot contain it.
                    if (System.IO.File.ReadAllText(file).Contains("\"" + selectedSymbol + "\""))
                    {
                        // The file is read again with the system default encoding, and invalid XML
                        // characters are stripped before parsing.
                        XDocument aDoc = XDocument.Parse(Common.Utils.removeInvalidXmlCharacter(System.IO.File.ReadAllText(file, System.Text.Encoding.Default)));

                        foreach (XElement security in aDoc.Descendants("Security"))
                        {                            
                            // Only the first matching Security element is kept, so each file adds
                            // at most one entry.
                            if (security.Attribute("symbol").Value == selectedSymbol)
                            {
                                BelbeNix.Common.wlStock stock = new BelbeNix.Common.wlStock();
                                stock.path = file;
                                stock.ele = security;
                                // The display name is the path relative to the watchlist folder
                                // without ".wl". For example, <root>\Mining\Gold.wl becomes
                                // "Mining\Gold".
                                stock.name = file.Replace(ChartsFramework.Preferences.WatchListPath + "\\", "").Replace(".wl", "");
                                watchlistForSelectedStock.Add(stock);
                                return;
                            }
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. The title counts the matches with a plural: 1
        /// gives "BHP in 1 watchlist", 3 gives "BHP in 3 watchlists".
        /// </summary>
        private void formWatchlistForSelectedSymbol_AddRow()
        {
            if (_WatchListReportWindow != null)
            {
                if (_appRoot.SelectedForm.HasSymbol || _appRoot.SelectedForm is WatchlistGridView)
                {
                    string symbol = this.SymbolBarSecurity.Symbol;
                    
                    _WatchListReportWindow.setName(symbol + " in " + watchlistForSelectedStock.Count + " watchlist" + (watchlistForSelectedStock.Count > 1 ? "s" : ""));

                    _WatchListReportWindow.clearGridSelection();

                    _WatchListReportWindow.addRows(watchlistForSelectedStock);
                }
            }
        }


        private void bgWorkerWatchListForSelectedSymbol_DoWork(object sender, DoWorkEventArgs e)
        {
            ScanWatchlistForSymbol();
        }

        /// <summary>
        /// This is where a cancelled scan restarts. If the bar is still shown and the symbol
        /// changed during the run, the stop flag is cleared and the worker runs again for the new
        /// symbol.
        /// </summary>
        private void bgWorkerWatchListForSelectedSymbol_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_showWatchListReportWindowBar && SymbolBarSecurity.Symbol != WatchlistReportScanSymbol)
            {
                KillSearchWatchlistForSelectedStock = false;
                bgWorkerWatchListForSelectedSymbol.RunWorkerAsync();
            }
        }
        #endregion

        #region "Symbol Manager Track Watchlist"
        /// <summary>
        /// Selects the symbol manager tree node for a watchlist chosen in the report window.
        /// Nothing changes when no node matches.
        /// </summary>
        public void watchlistReport_WatchListSelected(string watchlistName)
        {
            TreeNode aNode = _symbolManager.WatchListNode;
            TreeNode selectedNode = searchNodeByWatchlistName(aNode, watchlistName);
            if (selectedNode != null)
            {
                aNode.TreeView.SelectedNode = selectedNode;
            }
        }

        /// <summary>
        /// Every segment but the last is matched as a folder, and the last as a leaf. "Mining\Gold"
        /// finds folder "Mining" under the watchlist node, then leaf "Gold" inside it. A miss at
        /// any step yields null.
        /// </summary>
        public TreeNode searchNodeByWatchlistName(TreeNode treeNode, string watchlistName)
        {
            String[] paths = watchlistName.Split(new char[] { '\\' });
            String name = "";
            for (int index = 0; index < paths.Length; index++)
            {
                name = paths[index];
                if (treeNode == null)
                {
                    break;
                }
                if (index < paths.Length - 1)
                {
                    treeNode = searchNodeForFolder(treeNode, name);
                }
                else
                {
                    treeNode = searchNodeByName(treeNode, name);
                }
            }

            return treeNode;
        }


        /// <summary>
        /// Only childless nodes count as watchlists. A name is also accepted with double
        /// underscores collapsed, so "A__B" matches a node titled "A_B".
        /// </summary>
        public TreeNode searchNodeByName(TreeNode treenode, string name)
        {
            foreach (TreeNode node in treenode.Nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    if (node.Text.Equals(name))
                    {
                        return node;
                    }
                    if (node.Text.Equals(name.Replace("__", "_")))
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only nodes with children count as folders, so a folder with no children can never match.
        /// A node whose first child has empty text is expanded before its name is compared.
        /// </summary>
        public TreeNode searchNodeForFolder(TreeNode treeNode, String folder)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                if (node.Nodes.Count > 0)
                {
                    if (node.Nodes[0].Text.Length == 0)
                    {
                        node.ExpandAll();
                    }
                    if (node.Text.Equals(folder))
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first, case-insensitive substring match on FullPath. A parent whose full path
        /// already contains the text is returned before any of its children. A node with empty text
        /// expands the whole tree and then searches its children.
        /// </summary>
        public TreeNode searchNodeByFullPath(TreeNode treeNode, String path)
        {
            TreeNode tnodeReturned = null;

            if (treeNode.Text.Length > 0)
            {
                if (treeNode.FullPath.ToLower().IndexOf(path.ToLower()) == -1)
                {
                    if (treeNode.Nodes.Count > 0)
                    {
                        if (treeNode.Nodes[0].Text.Length == 0)
                        {
                            treeNode.ExpandAll();
                        }
                    }
                    foreach (TreeNode node in treeNode.Nodes)
                    {
                        tnodeReturned = searchNodeByFullPath(node, path);

                        if (tnodeReturned != null)
                        {
                            return tnodeReturned;
                        }
                    }
                }
                else
                {
                    return treeNode;
                }
            }
            else
            {
                treeNode.TreeView.ExpandAll();

                foreach (TreeNode node in treeNode.Nodes)
                {
                    tnodeReturned = searchNodeByFullPath(node, path);

                    if (tnodeReturned != null)
                    {
                        return tnodeReturned;
                    }
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Re-layout happens only when a layout method is active; with LayoutMethod.None the
        /// windows keep their positions.
        /// </summary>
        private void DockBarManagers_VisibleChanged(object sender, EventArgs e)
        {
            // re-size properly when external windows are opened or closed.
            
                if (_mdiLayout != LayoutMethod.None)
                {
                    LayoutWindows();
                }            
        }

    }
}
