/*
 * Shows a watchlist as a live, sortable grid of Stock objects held by WatchlistDataRequester, and
 * keeps its layout in a saved default format. A constructor registers the codes and a random grid
 * ID with the requester. InitializeGridForm then loads the saved format and scheme, builds the
 * columns and wires the grid, menu and requester events. Stock PropertyChanged events flash
 * changed cells for three seconds, and each requester UpdateCompleted re-sorts the grid on the UI
 * thread unless an edit or the context menu is open. Row edits and deletions keep the requester's
 * per-grid registration in step and notify the parent form by reflection, while layout changes are
 * written back to the default format as they happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BellaTor.Objects;
using System.Drawing;
using System.Drawing.Printing;
using BelbeNix.Common;
using BellaTor.Library;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Security.Permissions;
 using System.Reflection;
 using BelbeNix.BullCharts.Common;


namespace BellaTor
{
    public partial class WatchlistGridView : Form, IFormChild
   {
        
        /// <summary>
        /// The rows bound to the grid. Each entry is the requester's own Stock object, found by
        /// code in WatchlistDataRequester.Stocks. Every Stock added here also gets
        /// onStockPropertyChanged attached, and deleteRow detaches it again.
        /// </summary>
        private SortableBindingList<Stock> stocksList = new SortableBindingList<Stock>();
        /// <summary>
        /// Set only by the SecurityList constructor; the info-taking constructor leaves it null.
        /// </summary>
        public BelbeNix.BullCharts.Common.SecurityList SecList;
        /// <summary>
        /// File path of the watchlist, copied into the info snapshot. ParentFolder reads the folder
        /// name just above the file from it.
        /// </summary>
        public string path = "";
        
        /// <summary>
        /// Cap on the number of codes. The SecurityList constructor takes at most this many
        /// symbols. addCode stops adding and hides the new-row line once the list reaches it, and
        /// deleteCode shows the new-row line again when the list drops below it.
        /// </summary>
        public int maximumCodes = 550;
        /// <summary>
        /// Mirrors the grid's non-public DoubleBuffered flag, which watchlistGrid_MouseDown turns
        /// off over the header and watchlistGrid_MouseUp turns back on.
        /// </summary>
        private bool doubleBuffered = true;
        /// <summary>
        /// Column names that BindGrid creates, split on commas from displayedColStr.
        /// </summary>
        private string[] displayedColumns;
        /// <summary>
        /// userEnter is set when an editing control appears, and userLeave when that cell is left
        /// afterwards. watchlishGrid_CellValidating checks a typed code only when both are set, and
        /// clears both once it has decided.
        /// </summary>
        private bool userEnter = false;
        private bool userLeave = false;
        /// <summary>
        /// While true, WatchlistDataRequester_UpdateCompleted skips its re-sort. It is set by cell
        /// edits and when the context menu opens, and cleared by mnu_Closed,
        /// watchlistGrid_CellLeave and the end of watchlistGrid_CellEndEdit.
        /// </summary>
        private bool OnEditMode = false;
        /// <summary>
        /// True until the first DataBindingComplete. Until then, stock property changes do not
        /// flash cells and requester updates do not sort.
        /// </summary>
        private bool gettingEquities = true;
        /// <summary>
        /// Fallback column list for getDefaultViewFormat when neither the caller nor a saved
        /// default view supplies one.
        /// </summary>
        private string DefaultDisplayedColStr = "Code,Last,MovementPercent,BuyPrice,SellPrice,High,Low,Volume,Status";
        public string displayedColStr = "";
        /// <summary>
        /// Columns whose names are found in this string are created hidden. While it stays empty,
        /// no named column is hidden.
        /// </summary>
        private string hideColumn = "";
        /// <summary>
        /// Makes the first DataBindingComplete clear the grid's selection, so that no row starts
        /// out selected.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// True while the current row is the grid's last row, the new-row line. Update-driven
        /// sorting is skipped then, and a valid typed code counts as a new entry rather than a
        /// rename.
        /// </summary>
        private bool newRowAdded = false;
        /// <summary>
        /// Set by watchlishGrid_CellValidating when a typed code is not a duplicate. CellLeave and
        /// CellEndEdit act on it and then reset it to false.
        /// </summary>
        private bool validated = false;
        /// <summary>
        /// Set on DataBindingComplete. Selection changes reach the parent only after that.
        /// </summary>
        public bool bindingFinished = false;
        /// <summary>
        /// Sort column and order remembered before an edit or a new row. They are used to re-sort
        /// after a code is added or renamed, and by sortProcess when the grid has no sorted column.
        /// </summary>
        private DataGridViewColumn sortingColumn;
        private System.Windows.Forms.SortOrder sortingOrder;
        private Image upArrowImg = Resource1.uparrow;
        private Image downArrowImg = Resource1.downarrow;
        /// <summary>
        /// Icons for unread and read news. They are replaced by resized copies in
        /// resizeImagesByFontSize.
        /// </summary>
        private Image newsIcon = Resource1.news;
        private Image newsVisitedIcon = Resource1.newsvisited;
        /// <summary>
        /// Colour scheme. It comes from the info object if given, else from the scheme named in the
        /// saved format, else a new Scheme.
        /// </summary>
        private Scheme scheme;
        private string viewName = "default";
        /// <summary>
        /// Column under the last right-click. freezeColumn and applyFlashOnChanges act on it, and
        /// freezeColumnByFormat sets it in turn for each saved frozen column.
        /// </summary>
        private DataGridViewColumn SelectedColumn;
        /// <summary>
        /// Replacement code typed into an existing row. watchlistGrid_CellEndEdit swaps that row's
        /// Stock for it and then clears it.
        /// </summary>
        private string changeToSymbol = "";
        /// <summary>
        /// Frozen-column list from the info object. When it is not null it overrides the list in
        /// the saved format.
        /// </summary>
        private string infoFrozenColumns;
        /// <summary>
        /// Lets sortProcess sort once by one of its listed text columns such as Code. After that,
        /// those columns are skipped until firstSort is set again.
        /// </summary>
        private bool firstSort = true;
        /// <summary>
        /// Row index under the last right-click. The Delete menu item deletes this row.
        /// </summary>
        private int SelectedRow;
        /// <summary>
        /// Row of the previous left-click on a single selected row. A second click on that same row
        /// clears the selection.
        /// </summary>
        private int prevSelectedRow = -1;
        private SaveFileDialog saveAsDialog = new SaveFileDialog();
        public object LinkedChart = null;
        /// <summary>
        /// Code of the row last clicked or selected. When a deletion leaves no row with this code,
        /// stocksList_ListChanged also unregisters it from the requester.
        /// </summary>
        private string selectedCode = "";
        /// <summary>
        /// mnu_Opening reads this to choose the label of the float menu item.
        /// </summary>
        public bool floated = false;
        /// <summary>
        /// Saved layout: window size, font sizes, column widths, frozen columns, flash exclusions,
        /// scheme name and view name. It is loaded from the default format file and written back by
        /// saveWatchlistFormat after each change.
        /// </summary>
        private WatchListFormat wcFormat;
        /// <summary>
        /// Pipe-delimited names of decimal columns. CellFormatting matches a name exactly as
        /// |name|, while Export matches by plain substring.
        /// </summary>
        private string decimalFormatColumns = "|PE|Last|Open|High|Low|Sales|IndPrice|IndPriceChange|BuyPrice|SellPrice|Movement|MovementPercent|Prev|AssetBacking|EPS|DivYield|DivAmount|GrossDivAmount|DPS|FrankedPercent|TotalAnnualDPS|MktVolume|";
        /// <summary>
        /// Column indexes whose headers are marked as sort columns: one after a normal header
        /// click, up to two when shift-click two-column sorting is on.
        /// </summary>
        private List<int> sortingColIndexList = new List<int>();
        // Declare the delegate.
        private delegate void sortData();
        /// <summary>
        /// Points at sortProcess. WatchlistDataRequester_UpdateCompleted passes it to Invoke so
        /// that sorting runs on the form's thread.
        /// </summary>
        private sortData sortData_;
        /// <summary>
        /// Random ID from GenerateSessionID. It names this grid's code list in every
        /// WatchlistDataRequester call.
        /// </summary>
        private string gridID = "";
        /// <summary>
        /// Parent object whose public methods are called by name through reflection, for example
        /// watchlistChanged and OpenNewsPDF.
        /// </summary>
        private object parent_;
        private IDataSource _dataSource;
        private ISecurityInfoProvider _securityInfoProvider;
        private IUniqueIdProvider _idProvider;
        /// <summary>
        /// Identity of this form, exposed through the Guid property.
        /// </summary>
        private Guid guid = System.Guid.NewGuid();
        private BelbeNix.BullCharts.Common.WindowStateInfo _oldWindowStateInfo;
        // function constructors
        public WatchlistGridView(WatchlistGridViewInfo info, object parent, IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
        {
            // The providers are set on this form and on DynamicDataApiClient before the web
            // service login and the stock requests below.
            SetDataSourceParameters(dataSource, securityInfoProvider, idProvider);
            var dataAgent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
            DynamicDataApiClient.AccessWebServices(dataAgent.UserID, dataAgent.PassWD);
            // The codes are registered with the shared requester first and then tied to this
            // grid's ID. populateStocksList later picks up only those codes the requester holds a
            // Stock for.
            WatchlistDataRequester.addStocks(info.Codes);
            gridID = GenerateSessionID();
            WatchlistDataRequester.addGridDetails(gridID, info.Codes);
            // Scheme, frozen columns and displayed columns are taken from the info object before
            // InitializeGridForm runs, because that method reads scheme, infoFrozenColumns and
            // displayedColStr.
            scheme = info.scheme;
            this.viewName = info.viewName;
            this.infoFrozenColumns = info.frozenColumns;
            this.displayedColStr = info.displayColumnStr;

            Activated += new System.EventHandler(WatchlistGridView_Activated);

            // The designer controls must exist before InitializeGridForm configures them and binds
            // them.
            InitializeComponent();
            InitializeGridForm(info.Codes);
            parent_ = parent;
            this.Text = info.WatchlistName;
            // A read-only list locks its cells and hides both the new-row line and row deletion.
            watchlistGrid.ReadOnly = info.isReadOnly;
            watchlistGrid.AllowUserToAddRows = !info.isReadOnly;
            watchlistGrid.AllowUserToDeleteRows = !info.isReadOnly;
            this.path = info.path;        
        }

        /// <summary>
        /// Stores the three providers on this form and passes the same ones on to
        /// DynamicDataApiClient.
        /// </summary>
        public void SetDataSourceParameters(IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
        {
            _dataSource = dataSource;
            _securityInfoProvider = securityInfoProvider;
            _idProvider = idProvider;
            DynamicDataApiClient.SetDataSourceParameters(dataSource, securityInfoProvider, idProvider);
        }

        /// <summary>
        /// Builds a grid from a SecurityList. Only the first maximumCodes symbols are used, and the
        /// title gets the " - Detailed WatchList" suffix that getWatchlistName later strips.
        /// </summary>
        public WatchlistGridView(string watchlistName, BelbeNix.BullCharts.Common.SecurityList securities, object parent, bool isReadOnly, string watchlistPath, IDataSource dataSource, ISecurityInfoProvider securityInfoProvider, IUniqueIdProvider idProvider)
        {
            SecList = securities;
            SetDataSourceParameters(dataSource, securityInfoProvider, idProvider);
            string codesStr = getSecuritiesString(securities, maximumCodes);
            var dataAgent = BelbeNix.BullSignal.RemotingAgent.DataAgent;
            DynamicDataApiClient.AccessWebServices(dataAgent.UserID, dataAgent.PassWD);
            WatchlistDataRequester.addStocks(codesStr);
            gridID = GenerateSessionID();
            WatchlistDataRequester.addGridDetails(gridID, codesStr);
            Activated += new System.EventHandler(WatchlistGridView_Activated);

            InitializeComponent();
            // InitializeGridForm runs before the title is set, so the save dialog's FileName is
            // built from the designer text. PromptSaveAsCSV sets FileName from the final title
            // again before it shows the dialog.
            InitializeGridForm(codesStr);
            parent_ = parent;
            this.Text = watchlistName + " - Detailed WatchList";
            watchlistGrid.ReadOnly = isReadOnly;
            watchlistGrid.AllowUserToAddRows = !isReadOnly;
            watchlistGrid.AllowUserToDeleteRows = !isReadOnly;
            this.path = watchlistPath;
        }
        // generates the symbols to be used by the watchlist.
        public string getSecuritiesString(BelbeNix.BullCharts.Common.SecurityList _securities, int maximum)
        {
            // Joins the symbols with commas and stops after maximum of them. For A, B and C with
            // maximum 2 the result is "A,B"; an empty list gives an empty string.
            bool isFirst = true;
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (BelbeNix.BullCharts.Common.Security sec in _securities)
            {
                if (i >= maximum)
                {
                    break;
                }
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    sb.Append(",");
                }
                sb.Append(sec.Symbol);
                i++;
            }
            return sb.ToString();
        }

        private void InitializeGridForm(string codeStr)
        {
            saveAsDialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
            saveAsDialog.FilterIndex = 1;
            saveAsDialog.RestoreDirectory = true;
            saveAsDialog.FileName = this.Text + ".csv";
            // Settles the column list before populateStocksList and BindGrid need it.
            getDefaultViewFormat();

            // Creates the format folder so the default format can be read or written.
            if (!Directory.Exists(FileUtils.gridFormatPath))
            {
                Directory.CreateDirectory(FileUtils.gridFormatPath);
            }
            XmlSerializer serializer = new XmlSerializer(typeof(WatchListFormat));
            string defaultFormatFile = FileUtils.gridFormatPath + "default" + FileUtils.gridFormatFileNameExtension;
            // An unreadable default file falls back to a fresh WatchListFormat without rewriting
            // the file. A missing file is created from a fresh format.
            if (File.Exists(defaultFormatFile))
            {
                StreamReader reader = new StreamReader(defaultFormatFile);
                try
                {
                    wcFormat = (WatchListFormat)serializer.Deserialize(reader);
                }
                catch (Exception)
                {
                    wcFormat = new WatchListFormat();
                }
                reader.Close();
            }
            else
            {
                wcFormat = new WatchListFormat();
                saveWatchlistFormat();
            }
            // Scheme order: the info object, then the scheme named in the saved format, then a new
            // Scheme.
            if (scheme == null)
            {
                scheme = FileUtils.getSchemeFormat(wcFormat.scheme);
            }
            if (scheme == null)
            {
                scheme = new Scheme();
            }
            // Icons scale with the saved cell font size, where 0 counts as 10 points.
            resizeImagesByFontSize(wcFormat.CellFontSize);

            if (infoFrozenColumns != null)
            {
                wcFormat.frozenColumns = infoFrozenColumns;
            }

            // Window size is restored from the saved format; hieght is that field's own spelling.
            this.Width = wcFormat.width;
            this.Height = wcFormat.hieght;
            this.DoubleBuffered = true;

            populateContextMenu();

            // Double Buffered is necessary to avoid Flickering of Grid while updating
            typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, watchlistGrid, new object[] { true });
            watchlistGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            watchlistGrid.RowHeadersVisible = false;
            watchlistGrid.AllowUserToOrderColumns = true;
            watchlistGrid.VirtualMode = true;
            watchlistGrid.RowsDefaultCellStyle.BackColor = scheme.getRowBackColor();
            watchlistGrid.AlternatingRowsDefaultCellStyle.BackColor = scheme.getRowAltBackColor();
            watchlistGrid.AutoGenerateColumns = false;
            // Columns and rows are built here, before stocksList.ListChanged and the grid events
            // below are hooked up.
            populateStocksList(codeStr);
            // sortProcess is wrapped in a delegate once, so WatchlistDataRequester_UpdateCompleted
            // can marshal it with Invoke.
            sortData_ = new sortData(sortProcess);
            stocksList.ListChanged += new ListChangedEventHandler(stocksList_ListChanged);
            CurrentViewItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(currentViewItem_DropDownItemClicked);
            CurrentSchemeItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(CurrentSchemeItem_DropDownItemClicked);
            mnu.Closed += new ToolStripDropDownClosedEventHandler(mnu_Closed);
            mnu.ItemClicked += new ToolStripItemClickedEventHandler(mnu_ItemClicked);
            mnu.Opening += new System.ComponentModel.CancelEventHandler(mnu_Opening);
            this.ResizeEnd += new EventHandler(WatchlistGridView_ResizeEnd);
            this.FormClosed += new FormClosedEventHandler(WatchlistGridView_FormClosed);
            watchlistGrid.KeyDown += new KeyEventHandler(Form_KeyDown);
            watchlistGrid.KeyUp += new KeyEventHandler(Form_KeyUp);
            watchlistGrid.CellMouseEnter += new DataGridViewCellEventHandler(watchlistGrid_CellMouseEnter);
            watchlistGrid.CellMouseLeave += new DataGridViewCellEventHandler(watchlistGrid_CellMouseLeave);
            watchlistGrid.CellClick += new DataGridViewCellEventHandler(watchlistGrid_CellClick);
            watchlistGrid.SelectionChanged += new EventHandler(watchlistGrid_SelectionChanged);
            watchlistGrid.CellDoubleClick += new DataGridViewCellEventHandler(watchlistGrid_CellDoubleClick);
            watchlistGrid.UserDeletingRow += new DataGridViewRowCancelEventHandler(watchlistGrid_UserDeletingRow);
            watchlistGrid.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(watchlistGrid_ColumnDisplayIndexChanged);
            watchlistGrid.MouseDown += new MouseEventHandler(watchlistGrid_MouseDown);
            watchlistGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(watchlistGrid_CellMouseClick);
            watchlistGrid.MouseUp += new MouseEventHandler(watchlistGrid_MouseUp);
            watchlistGrid.DataError += new DataGridViewDataErrorEventHandler(watchlistGrid_DataError);
            watchlistGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(watchlistGrid_CellFormatting);
            watchlistGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(watchlistGrid_EditControlShowing);
            watchlistGrid.CellValidating += new DataGridViewCellValidatingEventHandler(watchlishGrid_CellValidating);
            watchlistGrid.CellValidated += new DataGridViewCellEventHandler(watchlistGrid_CellValidated);
            watchlistGrid.CellLeave += new DataGridViewCellEventHandler(watchlistGrid_CellLeave);
            watchlistGrid.CellValueChanged += new DataGridViewCellEventHandler(watchlistGrid_CellValueChanged);
            watchlistGrid.CellEndEdit += new DataGridViewCellEventHandler(watchlistGrid_CellEndEdit);
            watchlistGrid.CellBeginEdit += new DataGridViewCellCancelEventHandler(watchlistGrid_CellBeginEdit);
            watchlistGrid.RowEnter += new DataGridViewCellEventHandler(watchlistGrid_RowEnter);
            watchlistGrid.RowsAdded += new DataGridViewRowsAddedEventHandler(watchlistGrid_RowsAdded);
            watchlistGrid.Sorted += new EventHandler(watchlistGrid_Sorted);
            watchlistGrid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(watchlistGrid_ColumnHeaderMouseClick);
            watchlistGrid.CellStateChanged += new DataGridViewCellStateChangedEventHandler(watchlistGrid_CellStateChanged);
            watchlistGrid.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(watchlistGrid_DataBindingComplete);
            watchlistGrid.ColumnWidthChanged += new DataGridViewColumnEventHandler(watchlistGrid_ColumnWidthChanged);
            // Every requester update reaches WatchlistDataRequester_UpdateCompleted. That handler
            // unsubscribes itself if it throws.
            WatchlistDataRequester.UpdateCompleted += new EventHandler<UpdateCompletedEventArgs>(WatchlistDataRequester_UpdateCompleted);
        }

        void mnu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Relabels the float item from floated each time the menu opens.
            if (floated == true)
            {
                mnu.Items["floatWindowItem"].Text = "Unfloat Window";
            }
            else
            {
                mnu.Items["floatWindowItem"].Text = "Float Window";
            }
            return;
        }




        public void resizeImagesByFontSize(float fontsize)
        {
            // A size of 0, meaning nothing was saved, is treated as 10 points.
            if (fontsize == 0.0f)
            {
                fontsize = 10.0f;
            }
            // News icons are 1.5 times the font size and arrows 1.2 times, truncated to whole
            // pixels. At 10 points they are 15 and 12 pixels; at 9 points they are 13 and 10.
            newsIcon = resizeImageFromResource("news", (int)(fontsize * 1.5), (int)(fontsize * 1.5), false, false);
            newsVisitedIcon = resizeImageFromResource("newsvisited", (int)(fontsize * 1.5), (int)(fontsize * 1.5), false, false);
           
            upArrowImg = resizeImageFromResource("uparrow", (int)(fontsize * 1.2), (int)(fontsize * 1.2), false, false);
            downArrowImg = resizeImageFromResource("downarrow", (int)(fontsize * 1.2), (int)(fontsize * 1.2), false, false);
        }

        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        public WindowStateInfo OldWindowStateInfo
        {
            get { return _oldWindowStateInfo; }
            set { _oldWindowStateInfo = value; }
        }

        public void ItemClick(string itemName, object item)
        {
            // Only the GlobalSaveAsCSV item is handled; any other item name is ignored.
            if (itemName == "GlobalSaveAsCSV")
            {
                PromptSaveAsCSV();
            }
        }
        public bool CanSeeItem(string itemName, object item)
        {
            // Only items whose names start with GlobalSaveAsCSV are offered for this form.
            return itemName.StartsWith("GlobalSaveAsCSV");
        }
        public string ParentFolder
        {
            get
            {
                // Gives the full path when the folder directly above the file is not named
                // watchlists in any letter case, and an empty string when it is. For
                // ...\Watchlists\Tech.wl the result is empty; for ...\Watchlists\Mining\Tech.wl it
                // is the whole path.
                var parentFolder = "";
                var folders = path.ToLower().Split('\\');
                if (!folders[folders.Length - 2].Equals("watchlists"))
                {
                    parentFolder = path;
                }
                return parentFolder;
            }
        }

        /// <summary>
        /// Fixed IFormChild answers: this form carries no single security, shows no status text,
        /// never reports unsaved changes and has nothing to print.
        /// </summary>
        public bool HasSymbol
        {
            get { return false; }
        }
        public BelbeNix.BullCharts.Common.Security Security
        {
            get { return null; }
            set { }
        }
        public string TabName
        {
            // The tab shows the window title, and the setter ignores its value.
            get { return this.Text; }
            set { }
        }
        public string FormatTabName(string tabName)
        {
            return tabName;
        }
        public string TabNameFormatters
        {
            get { return "None"; }
        }
        public string StatusText
        {
            get { return null; }
        }
        public bool IsDirty
        {
            get { return false; }
        }
        public bool CanSave
        {
            get { return true; }
        }
        public PrintDocument PrintDocument
        {
            get { return null; }
        }
        private bool _allChartSync = true;
        public bool AllChartSync { get { return _allChartSync; } set { _allChartSync = value; } }
        public bool ShowProgressBar { get { return false; } }
        /// <summary>
        /// Closing never prompts the user; OK is always returned.
        /// </summary>
        public DialogResult PromptSaveForClose(bool ask) { return DialogResult.OK; }
        public void SuppressPromptSave() { }
        public void DatabaseUpdated() { }
        public object Serialize()
        {
            // Captures what the info-taking constructor needs to rebuild this grid.
            return new WatchlistGridViewInfo(this);
        }

        public void ServerUp() { }
        public void ServerDown() { }
        public void UpdateButtonStates() { }

        public EventHandler TitleBarClicked
        {
            get { return null; }
            set { }
        }
        private void CreateAsWatchList()
        {
        }

        private void CopyToClipBoard(bool selectedRowsOnly)
        {
        }

        private void CopySymbolsToClipboard(bool selectedOnly)
        {
        }

        public void PromptSaveAsCSV()
        {
            saveAsDialog.FileName = this.Text;
            // The grid is written to the chosen file only if the user confirms the dialog.
            if (saveAsDialog.ShowDialog() == DialogResult.OK)
            {
                Export(saveAsDialog.FileName);
            }
        }
        private void ShowAlertProperties()
        {
        }

        private void DeleteSelectedAlerts()
        {
        }

        private void populateContextMenu()
        {
            populateCurrentViewListInContextMenu();
            populateCurrentSchemeInContextMenu();
         }

         // add codes to the grid.
         public void doAction(string action, string symbol)
         {
             // Spaces are removed first, and unrecognised actions do nothing. "add" adds and
             // sorts, "update" expects "OLD,NEW", "delete" removes, and "unknown" treats the
             // symbols as the complete new list and diffs it against the grid.
             symbol = symbol.Replace(" ", "");
             switch (action)
             {
                 case "add":
                     {
                         addCode(symbol, true);
                         break;
                     }
                 case "update":
                     {
                         updateCode(symbol);
                         break;
                     }
                 case "delete":
                     {
                         deleteCode(symbol);
                         break;
                     }
                 case "unknown":
                     {
                         unknowAction(symbol);
                         break;
                     }
             }
         }

         private void unknowAction(string symbols)
         {
             bool first = true;
             string extStr = "";

             // Builds the current codes as a comma list, so they can be compared by exact,
             // case-sensitive match.
             foreach (Stock stock in stocksList)
             {
                 if (first)
                     first = false;
                 else
                     extStr += ",";
                 extStr += stock.Code;
             }

             string[] newStrArray = symbols.Split(',');
             string[] extStrArray = extStr.Split(',');

             List<string> codesToAdd = new List<string>();
             List<string> codesToDel = new List<string>();

             // Codes in the new list but not in the grid are added, and codes in the grid but not
             // in the new list are deleted. With grid AAA,BBB and new list BBB,CCC, CCC is added
             // and AAA is deleted.
             foreach (string str in newStrArray)
             {
                 if (!extStrArray.Contains(str))
                     codesToAdd.Add(str);
             }

             foreach (string str in extStrArray)
             {
                 if (!newStrArray.Contains(str))
                     codesToDel.Add(str);
             }

             // Additions run before deletions, and addCode queues a sort for the added codes.
             if (codesToAdd.Count > 0)
                 addCode(string.Join(",", codesToAdd.ToArray()), true);
             if (codesToDel.Count > 0)
                 deleteCode(string.Join(",", codesToDel.ToArray()));
         }

        // populate the context menu with current schemes from local files.
        private void populateCurrentSchemeInContextMenu()
        {
            // Rebuilds the scheme submenu from the scheme files and ticks the one named in the
            // saved format. CurrentSchemeItem_DropDownItemClicked uses each item's Name as the
            // scheme name.
            ToolStripMenuItem tsmi = (ToolStripMenuItem)mnu.Items["CurrentSchemeItem"];
            tsmi.DropDownItems.Clear();
            string[] schemes = FileUtils.getList(FileUtils.FileType.Scheme);

            if (schemes != null)
            {
                foreach (string schemename in schemes)
                {
                    ToolStripMenuItem stsmi = new ToolStripMenuItem();
                    stsmi.Name = schemename;
                    stsmi.Text = (schemename);
                    if (schemename.Equals(wcFormat.scheme))
                    {
                        stsmi.Checked = true;
                    }
                    tsmi.DropDownItems.Add(stsmi);
                }
            }
        }

        // populate the context menu with current views from local files.
        public void populateCurrentViewListInContextMenu()
        {
            // Rebuilds the view submenu from the view files each time, then appends a separator
            // and the Customize entry that currentViewItem_DropDownItemClicked handles separately.
            ToolStripMenuItem tsmi = (ToolStripMenuItem)mnu.Items["CurrentViewItem"];
            tsmi.DropDownItems.Clear();
            string[] views = FileUtils.getList(FileUtils.FileType.View);
            if (views != null)
            {
                foreach (string viewname in views)
                {
                    ToolStripMenuItem vtsmi = new ToolStripMenuItem();
                    vtsmi.Name = viewname;
                    vtsmi.Text = (viewname);
                    tsmi.DropDownItems.Add(vtsmi);
                }
            }
            tsmi.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem ctsmi = new ToolStripMenuItem();
            ctsmi.Name = "Customize";
            ctsmi.Text = "Customise Current View...";
            tsmi.DropDownItems.Add(ctsmi);
        }

        // populate the stocks info in the watchlist.
        private void populateStocksList(string codesStr)
        {
            // Download the market data for each security
            string[] codesArray = codesStr.Split(',');
            // Codes are matched in upper case against the requester's Stock list. Codes it has no
            // Stock for are skipped, and each found Stock is hooked for flashing before it is
            // added.
            for (int i = 0; i < codesArray.Length; i++)
            {
                Stock stock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == codesArray[i].ToUpper());
                if (stock != null)
                {
                    stock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                    stocksList.Add(stock);
                }
            }
            // With no matching codes, no columns are built and nothing is bound.
            if (stocksList.Count > 0)
            {
                displayedColumns = displayedColStr.Split(',');
                BindGrid();
                // The initial order is by Code, ascending.
                watchlistGrid.Sort(watchlistGrid.Columns["Code"], ListSortDirection.Ascending);
            }
        }

        public void saveWatchlistFormat()
        {
            // The format is always saved under the name default, so each save replaces that one
            // file.
            FileUtils.saveWatchlistFormat(wcFormat, "default", FileUtils.FileType.Format);
        }

        public void ChangeFontSize(bool doesPlus)
        {
            // Steps each column's cell and header font up or down by one point.
            int value = 1;

            if (!doesPlus)
            {
                value = value * -1;
            }

            foreach (DataGridViewColumn column in watchlistGrid.Columns)
            {
                // A column with no font of its own starts from the control's default font.
                var font = column.DefaultCellStyle.Font;
                if (font == null)
                {
                    font = Control.DefaultFont;
                }
                var fontsize = font.Size + value;
                // wcFormat keeps the size computed for the last column processed. With all columns
                // at 9 points, Ctrl+Plus makes them 10 points and saves 10.
                wcFormat.CellFontSize = fontsize;
                column.DefaultCellStyle.Font = new Font(font.Name, fontsize, font.Style);
                font = column.HeaderCell.Style.Font;
                if (font == null)
                {
                    font = Control.DefaultFont;
                }
                fontsize = font.Size + value;
                wcFormat.HeaderFontSize = fontsize;
                column.HeaderCell.Style.Font = new Font(font.Name, fontsize, font.Style);
            }
            // Rows are refitted to the new height, the format is saved and the icons are rescaled
            // to the new cell size.
            watchlistGrid.AutoResizeRows();
            saveWatchlistFormat();
            resizeImagesByFontSize(wcFormat.CellFontSize);
        }

        #region DataGridView
        private void BindGrid()
        {
            watchlistGrid.AutoGenerateColumns = false;
            // One TextAndImageCell serves as the template for every column, so the Code and News
            // cells can draw an icon beside their text.
            DataGridViewCell cell = new TextAndImageCell();
            string displayName = "";
            foreach (string col in displayedColumns)
            {
                displayName = getHeaderTxt(col);

                var column = new TextAndImageColumn
                {
                    CellTemplate = cell,
                    Name = col,
                    HeaderText = displayName,
                    DataPropertyName = col
                };
                // Date and time columns get fixed formats here; other formats are set per cell in
                // watchlistGrid_CellFormatting.
                column.DefaultCellStyle.Format = selectFormat(col);
                column.DefaultCellStyle.Alignment = getAlignment(col);
                column.DefaultCellStyle.ForeColor = scheme.getFontColor();
                // The width comes from the saved format, or 100 pixels when none is saved.
                column.Width = Convert.ToInt32(getColumnWidth(col));
                // A saved font size of 0 keeps the grid's default font.
                if (wcFormat.CellFontSize > 0.0f)
                {
                    column.DefaultCellStyle.Font = new Font(Control.DefaultFont.Name, wcFormat.CellFontSize, FontStyle.Regular);
                }
                if (wcFormat.HeaderFontSize > 0.0f)
                {
                    column.HeaderCell.Style.Font = new Font(Control.DefaultFont.Name, wcFormat.HeaderFontSize, FontStyle.Regular);
                }
                if (hideColumn.IndexOf(col) > -1)
                {
                    column.Visible = false;
                }

                // Only the Code column is editable. It accepts at most 10 characters and is frozen
                // at the left edge.
                if (col != "Code")
                {
                    column.ReadOnly = true;
                }
                else
                {
                    if ((col.Equals("News")))
                    {
                        column.DefaultCellStyle.ForeColor = Color.Transparent;
                        column.DefaultCellStyle.SelectionForeColor = Color.Transparent;
                    }
                    else
                    {
                        column.MaxInputLength = 10;
                        column.Frozen = true;
                    }
                }
                watchlistGrid.Columns.Add(column);
            }
            // Saved frozen columns are applied after all columns exist and before the data is
            // bound.
            if (wcFormat.frozenColumns.Length > 0)
            {
                freezeColumnByFormat();
            }
            // Binding comes last, so the grid fills each column from stocksList by its
            // DataPropertyName.
            watchlistGrid.DataSource = stocksList;
        }

        private void freezeColumnByFormat()
        {
            // The saved list is pipe-separated, and names with no matching column are skipped.
            // freezeColumn toggles, so each listed column, created unfrozen, becomes frozen.
            string[] strFArray = wcFormat.frozenColumns.Split('|');
            DataGridViewColumn column;
            foreach (string fcol in strFArray)
            {
                column = getColumnByName(fcol);
                if (column != null)
                {
                    SelectedColumn = column;
                    freezeColumn();
                }
            }
        }

        // from stockslist to securities string
        public string getSecuritiesString()
        {
            // Current codes in list order, joined with commas. An empty list gives an empty
            // string.
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            foreach (Stock stock in stocksList)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    sb.Append(",");
                }
                sb.Append(stock.Code);
            }
            return sb.ToString();
        }

        public bool getSortOrderAsBool()
        {
            // Descending gives false; ascending and unsorted both give true.
            if (watchlistGrid.SortOrder == SortOrder.Descending)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        private void sortProcess()
        {
            string sortingBy = "";
            // Prefers the grid's current sort column. Otherwise it uses the column remembered
            // before an edit, which is used once and then cleared.
            if (watchlistGrid.SortedColumn != null)
            {
                sortingBy = watchlistGrid.SortedColumn.Name;
            }
            else if (sortingColumn != null)
            {
                sortingBy = sortingColumn.Name;
                sortingColumn = null;
            }
            // Columns in this list are sorted only while firstSort is set; every other column is
            // re-sorted on each call. An empty or unknown name finds no column and nothing is
            // sorted.
            if (("|Code|Name|IndGroup|Sector|GrossDivAmount|FrankedPercent|DivPayableDate|DivType|TotalClassIssue|").IndexOf("|" + sortingBy + "|") == -1 || firstSort)
            {
                firstSort = false;
                if (watchlistGrid.Columns[sortingBy] != null)
                {
                    ListSortDirection sortDirection;
                    // SortOrder.None maps to descending.
                    switch (watchlistGrid.SortOrder)
                    {
                        case System.Windows.Forms.SortOrder.Ascending:
                            {
                                sortDirection = ListSortDirection.Ascending;
                                break;
                            }
                        case System.Windows.Forms.SortOrder.Descending:
                            {
                                sortDirection = ListSortDirection.Descending;
                                break;
                            }
                        default:
                            {
                                sortDirection = ListSortDirection.Descending;
                                break;
                            }
                    }
                    watchlistGrid.Sort(watchlistGrid.Columns[sortingBy], sortDirection);
                }
            }
        }

        // Called whenever a Stock Data is updated
        public void onStockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            Stock stock = (Stock)sender;
            // Ignored until the first DataBindingComplete clears gettingEquities.
            if (!gettingEquities)
            {
                int rowIndex = stocksList.IndexOf(stock);
                // Only properties shown as columns, on rows still present in the grid, are
                // handled.
                if (watchlistGrid.Columns.Contains(propertyName) && rowIndex > -1 && watchlistGrid.Rows.Count > rowIndex)
                {
                    // NoFlashColumns is a comma-prefixed list such as ",Volume,Last". A listed
                    // column neither flashes nor has its text recoloured.
                    if (wcFormat.NoFlashColumns.IndexOf("," + propertyName) == -1)
                    {

                        DataGridViewCell cell = watchlistGrid.Rows[rowIndex].Cells[propertyName];
                        if (cell != null)
                        {
                            // The default colour is the row's normal stripe, chosen by whether the
                            // row index is even or odd.
                            Color originalColor = rowIndex % 2 == 0 ? scheme.getRowBackColor() : scheme.getRowAltBackColor();
                            // Properties whose names contain Last or VWAP flash the scheme's up or
                            // down colour by comparing with the previous value. For example,
                            // prevLast 1.20 and Last 1.25 gives the up colour. An unchanged value
                            // keeps the stripe colour, and with no previous value above zero the
                            // cell is not recoloured. All other properties flash the value-changed
                            // colour.
                            if (e.PropertyName.IndexOf("Last") > -1)
                            {
                                if (stock.prevLast > 0)
                                {
                                    if (stock.prevLast > stock.Last)
                                    {
                                        originalColor = scheme.getDownBackColor();
                                    }
                                    else if (stock.prevLast < stock.Last)
                                    {
                                        originalColor = scheme.getUpBackColor();
                                    }
                                    cell.Style.BackColor = originalColor;
                                }
                            }
                            else if (e.PropertyName.IndexOf("VWAP") > -1)
                            {
                                if (stock.prevVWAP > 0)
                                {
                                    if (stock.prevVWAP > stock.VWAP)
                                    {
                                        originalColor = scheme.getDownBackColor();
                                    }
                                    else if (stock.prevVWAP < stock.VWAP)
                                    {
                                        originalColor = scheme.getUpBackColor();
                                    }
                                    cell.Style.BackColor = originalColor;
                                }
                            }
                            else
                            {
                                cell.Style.BackColor = scheme.getValueChangedBackColor();
                            }
                            // Each flash gets its own System.Timers.Timer. After 3000 ms it fires
                            // on the grid's thread and restores the colour, and changeCellBackCol
                            // closes the timer so it fires only once.
                            System.Timers.Timer timer = new System.Timers.Timer();
                            timer.Interval = 3000;
                            timer.SynchronizingObject = this;
                            timer.Elapsed += delegate(object sd, System.Timers.ElapsedEventArgs event_) { changeCellBackCol(timer, cell); };
                            timer.Enabled = true;
                            timer.Start();
                        }
                        // Properties whose names contain Movement recolour the cell's text by the
                        // sign of Movement, using the normal font colour at zero.
                        if (propertyName.IndexOf("Movement") > -1)
                        {
                            Color customColor = scheme.getFontColor();
                            if (stock.Movement > 0)
                            {
                                customColor = scheme.getUpFontColor();
                            }
                            else if (stock.Movement < 0)
                            {
                                customColor = scheme.getDownFontColor();
                            }
                            if (rowIndex >= 0)
                            {
                                cell.Style.ForeColor = customColor;
                            }
                        }
                        // IndPrice properties recolour the cell's text by the sign of
                        // IndPricePercent, in the same way.
                        if (propertyName.IndexOf("IndPricePercent") > -1 || propertyName.IndexOf("IndPriceChange") > -1)
                        {
                            Color customColor = scheme.getFontColor();
                            if (stock.IndPricePercent > 0)
                            {
                                customColor = scheme.getUpFontColor();
                            }
                            else if (stock.IndPricePercent < 0)
                            {
                                customColor = scheme.getDownFontColor();
                            }
                            if (rowIndex >= 0)
                            {
                                cell.Style.ForeColor = customColor;
                            }
                        }
                    }
                }
            }
        }

        // generates a unique name for each watchlist to communicate to the stocksClient with
        private string GenerateSessionID()
        {
            string s = "";
            char[] chars = "abcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();
            Random ran = new Random();
            // Each of the seven rounds appends one of 36 lowercase letters or digits and then one
            // digit. The ID is therefore 14 characters, alternating between the two kinds.
            for (int j = 0; j < 7; j++)
            {
                s = s + chars[ran.Next(36)].ToString() + (ran.Next(10)).ToString();
            }
            return s;
        }

        // removes a frozen column
        public void clearFrozenColumns()
        {
            // Unfreezes every column except Code.
            foreach (DataGridViewColumn col in watchlistGrid.Columns)
            {
                if (!col.Name.Equals("Code"))
                {
                    col.Frozen = false;
                }
            }
        }

        // changes the column display based on a new ordering from a list
        public void columnsChanged(List<string> newColumnsList)
        {
            // Only Code stays frozen after this step. Then columns missing from the list are
            // removed, existing ones move to their list position and new ones are added there. For
            // grid Code,High,Last and list Code,Last,Volume, High is removed, Last moves to 1 and
            // Volume is added at 2.
            clearFrozenColumns();
            RemoveMissingColumnList(newColumnsList);
            foreach (string colname in newColumnsList)
            {
                if (watchlistGrid.Columns.Contains(colname))
                {
                    watchlistGrid.Columns[colname].DisplayIndex = newColumnsList.IndexOf(colname);
                }
                else
                {
                    DataGridViewColumn column = addColumn(colname);
                    column.DisplayIndex = newColumnsList.IndexOf(colname);
                }
            }
        }

        private void RemoveMissingColumnList(List<string> displayedlist)
        {
            // Columns are collected first and removed after the loop, so the collection is not
            // changed while it is being enumerated.
            List<DataGridViewColumn> dgvcList = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in watchlistGrid.Columns)
            {
                if (!displayedlist.Contains(column.Name))
                {
                    dgvcList.Add(column);
                }
            }
            foreach (DataGridViewColumn column in dgvcList)
            {
                watchlistGrid.Columns.Remove(column);
            }
        }
        //Adds the columns in your new order  
        private DataGridViewColumn addColumn(string col)
        {
            DataGridViewCell cell = new TextAndImageCell();
            string displayName = getHeaderTxt(col);
            // Same setup as in BindGrid, but as a text-box column with a TextAndImageCell
            // template. The Code column is again editable, limited to 10 characters and frozen.
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
            {
                CellTemplate = cell,
                Name = col,
                HeaderText = displayName,
                DataPropertyName = col
            };
            column.DefaultCellStyle.Format = selectFormat(col);
            column.DefaultCellStyle.Alignment = getAlignment(col);
            column.DefaultCellStyle.ForeColor = scheme.getFontColor();
            column.Width = Convert.ToInt32(getColumnWidth(col));
            if (wcFormat.CellFontSize > 0.0f)
            {
                column.DefaultCellStyle.Font = new Font(Control.DefaultFont.Name, wcFormat.CellFontSize, FontStyle.Regular);
            }
            if (wcFormat.HeaderFontSize > 0.0f)
            {
                column.HeaderCell.Style.Font = new Font(Control.DefaultFont.Name, wcFormat.HeaderFontSize, FontStyle.Regular);
            }
            if (hideColumn.IndexOf(col) > -1)
            {
                column.Visible = false;
            }
            if (col != "Code")
            {
                column.ReadOnly = true;
            }
            else
            {
                column.MaxInputLength = 10;
                column.Frozen = true;
            }
            watchlistGrid.Columns.Add(column);
            // Returned so columnsChanged can set its DisplayIndex.
            return column;
        }

        // changes the cell background color after given time
        void changeCellBackCol(object timer, DataGridViewCell cell)
        {
            // Use the Timer object that raised the Timer.Elapsed event.
            ((System.Timers.Timer)timer).Close();
            Color originalColor;
            // Frozen cells go back to the freeze stripe and other cells to the row stripe, chosen
            // by the row index at the moment the timer fires.
            if (cell.Frozen)
            {
                originalColor = cell.RowIndex % 2 == 0 ? scheme.getFreezeColor() : scheme.getFreezeAltColor();
            }
            else
            {
                originalColor = cell.RowIndex % 2 == 0 ? scheme.getRowBackColor() : scheme.getRowAltBackColor();
            }
            cell.Style.BackColor = originalColor;
        }

        // given a column name get the display name
        private string getHeaderTxt(string col)
        {
            // Only the movement and IndPrice columns get short headers; for example,
            // MovementPercent shows as %Mv. Other names are used as they are.
            switch (col)
            {
                case "MovementPercent":
                    {
                        return "%Mv";
                    }
                case "Movement":
                    {
                        return "+/-Mv";
                    }
                case "IndPricePercent":
                    {
                        return "%IndPrice";
                    }
                case "IndPriceChange":
                    {
                        return "+/-IndPrice";
                    }
                default:
                    {
                        return col;
                    }
            }
        }

        // formats it based on column type
        private string selectFormat(string colName)
        {
            string format = "";
            // Date columns show the day, the abbreviated month name and a two-digit year, and
            // TradedTime shows a 24-hour time. Every other column gets an empty format.
            switch (colName)
            {
                case "ExDate":
                case "DivPayableDate":
                case "TradedDate":
                    {
                        format = "dd MMM yy";
                        break;
                    }
                case "TradedTime":
                    {
                        format = "HH:mm:ss";
                        break;
                    }
            }
            return format;
        }

        // get the position of the data in the column
        private DataGridViewContentAlignment getAlignment(string colName)
        {
            // Columns whose names are found in this string are left-aligned; all others are
            // right-aligned.
            if (("|Code|Name|Status|TradedDate|TradedTime|ExDate|DivType|DivPayableDate|Sector|IndGroup").IndexOf(colName) > -1)
            {
                return DataGridViewContentAlignment.MiddleLeft;
            }
            return DataGridViewContentAlignment.MiddleRight;
        }

        // returns a default column when not defined
        private float getColumnWidth(string colName)
        {
            // Looks up the width saved by watchlistGrid_ColumnWidthChanged, and uses 100 pixels
            // when none is saved.
            Column column = wcFormat.columns.FirstOrDefault(x => x.name == colName);
            if (column != null)
            {
                return column.width;
            }

            return 100;
        }

        // green for positive, red for negative movement
        private void colorMovementColumn()
        {
            bool hasMovement = false;
            bool hasMovementPercent = false;
            string col = "";
            bool hasIndPricePercent = false;
            bool hasIndPriceChange = false;
            string col2 = "";
            // One source column is chosen for each pair. Movement wins over MovementPercent, and
            // IndPriceChange over IndPricePercent, because the later check overwrites col and
            // col2.
            if (watchlistGrid.Rows.Count > 0)
            {
                if (watchlistGrid.Columns.Contains("MovementPercent"))
                {
                    hasMovementPercent = true;
                    col = "MovementPercent";
                }
                if (watchlistGrid.Columns.Contains("Movement"))
                {
                    hasMovement = true;
                    col = "Movement";
                }
                if (watchlistGrid.Columns.Contains("IndPricePercent"))
                {
                    col2 = "IndPricePercent";
                    hasIndPricePercent = true;
                }
                if (watchlistGrid.Columns.Contains("IndPriceChange"))
                {
                    col2 = "IndPriceChange";
                    hasIndPriceChange = true;
                }
            }
            if (hasMovement || hasMovementPercent || hasIndPriceChange || hasIndPricePercent)
            {
                Color customColor;
                foreach (DataGridViewRow row in watchlistGrid.Rows)
                {
                    // The source value is parsed after removing any percent sign, and its sign
                    // colours both columns of the pair. A Movement of -0.05 gives both Movement
                    // and MovementPercent the down colour.
                    if (col.Length > 0 && row.Cells[col].Value != null)
                    {
                        decimal value = getDecimal(row.Cells[col].Value.ToString().Replace("%", ""));
                        customColor = determineUpDownColor(value);
                        if (hasMovement)
                        {
                            row.Cells["Movement"].Style.ForeColor = customColor;
                        }
                        if (hasMovementPercent)
                        {
                            row.Cells["MovementPercent"].Style.ForeColor = customColor;
                        }
                    }
                    if (col2.Length > 0 && row.Cells[col2].Value != null)
                    {
                        decimal value2 = getDecimal(row.Cells[col2].Value.ToString().Replace("%", ""));
                        customColor = determineUpDownColor(value2);
                        if (hasIndPriceChange)
                        {
                            row.Cells["IndPriceChange"].Style.ForeColor = customColor;
                        }
                        if (hasIndPricePercent)
                        {
                            row.Cells["IndPricePercent"].Style.ForeColor = customColor;
                        }
                    }

                }
            }
        }

        // helper function for color movement column
        private Color determineUpDownColor(decimal value)
        {
            // Zero keeps the scheme's normal font colour.
            Color customColor = scheme.getFontColor();
            if (value > 0)
            {
                customColor = scheme.getUpFontColor();
            }
            else if (value < 0)
            {
                customColor = scheme.getDownFontColor();
            }
            return customColor;
        }

        // from string to decimal
        private decimal getDecimal(string txt)
        {
            decimal val = new decimal();
            // Text that does not parse gives 0, which determineUpDownColor shows in the normal
            // colour.
            decimal.TryParse(txt, out val);
            return val;
        }

        private void getDefaultViewFormat()
        {
            // Column list priority: a list passed in through the info object, then the saved
            // default view, then DefaultDisplayedColStr.
            ViewFormat viewFormat = FileUtils.getViewFormat("default");
            if (viewFormat != null)
            {
                if (displayedColStr.Length == 0)
                {
                    displayedColStr = viewFormat.displayedColumns;
                }
            }
            if (displayedColStr.Length == 0)
            {
                displayedColStr = DefaultDisplayedColStr;
            }

            displayedColumns = displayedColStr.Split(',');
        }

        // changing the view arrangement from a local file to be used in the grid.
        public void ApplyViewFormat(string name)
        {
            ViewFormat viewFormat = FileUtils.getViewFormat(name);
            // An unknown view name leaves the grid unchanged.
            if (viewFormat != null)
            {
                // The chosen view name is saved only when it differs from the stored one.
                if (!wcFormat.view.Equals(name))
                {
                    wcFormat.view = name;
                    saveWatchlistFormat();
                }
                displayedColStr = viewFormat.displayedColumns;
                displayedColumns = displayedColStr.Split(',');
                List<string> displayedList = displayedColumns.OfType<string>().ToList();
                columnsChanged(displayedList);
            }
        }

        // update which scheme is being applied in the grid
        public void updateSchemeSelection(string schemeName)
        {
            // Ticks only the menu item whose Name equals the scheme name, and unticks the rest.
            foreach (ToolStripMenuItem tsmi in CurrentSchemeItem.DropDownItems)
            {
                if (tsmi.Name.Equals(schemeName))
                {
                    tsmi.Checked = true;
                }
                else
                {
                    tsmi.Checked = false;
                }
            }
        }

        // changes the color scheme of the grid.
        public void ApplyScheme(string schemeFile)
        {
            updateSchemeSelection(schemeFile);
            // The scheme is reloaded by name, then the row stripes and movement colours are
            // repainted with it.
            this.scheme = FileUtils.getSchemeFormat(schemeFile);
            colorBackground();
            colorMovementColumn();
        }

        // helper for changing the background color.
        private void colorBackground()
        {
            watchlistGrid.RowsDefaultCellStyle.ForeColor = scheme.getFontColor();
            watchlistGrid.AlternatingRowsDefaultCellStyle.ForeColor = scheme.getFontColor();
            watchlistGrid.RowsDefaultCellStyle.BackColor = scheme.getRowBackColor();
            watchlistGrid.AlternatingRowsDefaultCellStyle.BackColor = scheme.getRowAltBackColor();
            // Resets every cell's own BackColor to its row stripe, which also clears any flash
            // still showing. Rows are counted from 0, so even rows use the main stripe.
            int i = 0;
            Color customColor;
            foreach (DataGridViewRow item in watchlistGrid.Rows)
            {
                customColor = i % 2 == 0 ? scheme.getRowBackColor() : scheme.getRowAltBackColor();
                foreach (DataGridViewCell cell in item.Cells)
                {
                    cell.Style.BackColor = customColor;
                }
                i++;
            }
        }

        // changes a column to be frozen on left hand side of grid
        private void freezeColumn()
        {
            if (SelectedColumn != null)
            {
                DataGridViewColumn column;
                // Freezing moves the column just right of the rightmost frozen column and then
                // toggles its state. With Code frozen at 0 and Last frozen at 1, a selected High
                // moves to 2 and becomes frozen. A column that is already frozen is unfrozen in
                // place.
                int freezePos = 0;
                if (!SelectedColumn.Frozen)
                {
                    for (int i = 0; i < watchlistGrid.Columns.Count; i++)
                    {
                        column = watchlistGrid.Columns[i];
                        if (column.Frozen && column.DisplayIndex > freezePos)
                        {
                            freezePos = column.DisplayIndex;
                        }
                    }
                    // The move is skipped when it would place the column past the last position.
                    if (freezePos + 1 < watchlistGrid.Columns.Count)
                    {
                        SelectedColumn.DisplayIndex = freezePos + 1;
                    }
                }
                SelectedColumn.Frozen = !SelectedColumn.Frozen;
                // The saved frozen list is rebuilt from the new layout.
                repopulateFrozenColumnInFormat();
            }
        }
        // toggles flash if new value exist
        private void applyFlashOnChanges()
        {
            // Toggles the selected column in the comma-prefixed NoFlashColumns list. With
            // ",Volume", toggling Volume gives "" and toggling Last gives ",Volume,Last".
            if (wcFormat.NoFlashColumns.IndexOf("," + SelectedColumn.Name) > -1)
            {
                wcFormat.NoFlashColumns = wcFormat.NoFlashColumns.Replace("," + SelectedColumn.Name, "");
            }
            else
            {
                wcFormat.NoFlashColumns += "," + SelectedColumn.Name;
            }
            saveWatchlistFormat();
        }

        // deletes a row
        private void deleteRow(int rowIndex)
        {
            // Handles the Delete menu item: detaches the flash handler, removes the Stock,
            // unregisters its code from this grid, repaints the stripes and notifies the parent.
            Stock toBeDeleted = stocksList[rowIndex];
            toBeDeleted.PropertyChanged -= new PropertyChangedEventHandler(onStockPropertyChanged);
            stocksList.Remove(toBeDeleted);
            WatchlistDataRequester.removeDeletedCode(gridID, toBeDeleted.Code);
            colorBackground();
            stocksListChangedNotifyToParent();
        }

        // adds a code to the grid
        private void addCodeFromUserEntered(int RowIndex)
        {
            // The code typed into the new row is read from the list's placeholder Stock; a blank
            // code does nothing.
            string newCode = stocksList[RowIndex].Code;
            if (newCode.Length > 0)
            {
                if (WatchlistDataRequester.addStocks(newCode))
                {
                    Stock newStock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == newCode.ToUpper());
                    if (newStock != null)
                    {
                        // The last list item, where the new row's placeholder sits, is replaced by
                        // the requester's Stock for the code, which is then hooked for flashing
                        // and registered to this grid.
                        stocksList[stocksList.Count - 1] = newStock;
                        newStock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                        WatchlistDataRequester.addStockToGrid(gridID, newCode);
                    }
                    // With no remembered sort, Code ascending is used, and firstSort is set so
                    // that sortProcess will also sort by Code once.
                    if (sortingColumn == null)
                    {
                        sortingColumn = watchlistGrid.Columns["Code"];
                        sortingOrder = SortOrder.Ascending;
                        firstSort = true;
                    }
                    // The sort is queued with BeginInvoke, so it runs after the current grid event
                    // handler has returned.
                    this.BeginInvoke(
                                new Action(() =>
                                {
                                    if (sortingColumn != null)
                                    {
                                        watchlistGrid.Sort(sortingColumn, convertSortOrderToListSortDirection(sortingOrder));
                                    }
                                })
                            );
                    // inform the stocks.xml changed
                    stocksListChangedNotifyToParent();
                }
            }
        }

        // for removing -Detailed to get grid name.
        public string watchlistName
        {
            get
            {
                return getWatchlistName(this.Text);
            }
        }

        public string getWatchlistName(string txt)
        {
            // Strips the suffix added by the SecurityList constructor; titles without it come back
            // unchanged.
            return txt.Replace(" - Detailed WatchList", "");
        }

        // call the mdiForm with the new stocksList once changed.
        public void stocksListChangedNotifyToParent()
        {
            // Calls the parent's public watchlistChanged method, if it has one, with the name, the
            // comma-joined codes and this form. Unlike sendActionToFormMdi, exceptions from that
            // call reach the caller.
            MethodInfo method = parent_.GetType().GetMethod("watchlistChanged");
            //get codes array, watchlist Name or whole string
            object[] arguments = { getWatchlistName(this.Text), getSecuritiesString(), this };
            if (method != null)
            {
                method.Invoke(parent_, arguments);
            }
        }

        //action delete codes
        public void deleteCode(string codes)
        {
            // Codes match exactly after spaces are removed, and unknown codes are ignored.
            string[] codesArray = codes.Replace(" ", "").Split(',');
            bool isChanged = false;
            foreach (string code in codesArray)
            {
                Stock toBeDeleted = stocksList.FirstOrDefault(x => x.Code == code);
                if (toBeDeleted != null)
                {
                    isChanged = true;
                    stocksList.Remove(toBeDeleted);
                    WatchlistDataRequester.removeDeletedCode(gridID, code);
                }
            }
            if (isChanged)
            {
                // Setting DataSource to null and back rebuilds the grid's rows from the list.
                watchlistGrid.DataSource = null;
                watchlistGrid.DataSource = stocksList;
            }
            // Falling below the cap shows the new-row line again.
            if (stocksList.Count < maximumCodes)
            {
                watchlistGrid.AllowUserToAddRows = true;
            }
        }

        //action update codes
        public void updateCode(string codes)
        {
            // Expects exactly OLD,NEW with both parts non-empty: "AAA,BBB" removes AAA and adds
            // BBB. Any other shape, or an OLD code not in the list, is ignored.
            string[] codeArray = codes.Replace(" ", "").Split(',');
            if (codeArray.Length == 2 && (codeArray[0].Length > 0 && codeArray[1].Length > 0))
            {
                Stock toBeDeleted = stocksList.FirstOrDefault(x => x.Code == codeArray[0]);
                if (toBeDeleted != null)
                {
                    stocksList.Remove(toBeDeleted);
                    // If NEW is already in the list, only OLD is removed.
                    Stock newStock = stocksList.FirstOrDefault(x => x.Code == codeArray[1].ToUpper());
                    if (newStock == null)
                    {
                        if (WatchlistDataRequester.addStocks(codeArray[1]))
                        {
                            Stock retrievedStock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == codeArray[1].ToUpper());
                            stocksList.Add(retrievedStock);
                            retrievedStock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                            WatchlistDataRequester.addStockToGrid(gridID, codeArray[1]);
                        }
                    }
                    watchlistGrid.DataSource = null;
                    watchlistGrid.DataSource = stocksList;
                }
            }
        }

        //adds code to the grid.
        public void addCode(string codes, bool doesSort)
        {
            string[] codesArray = codes.Replace(" ", "").Split(',');
            bool isChanged = false;
            foreach (string code in codesArray)
            {
                // Once maximumCodes is reached, further codes are dropped and the new-row line is
                // hidden.
                if (stocksList.Count < maximumCodes)
                {
                    if (code.Length > 0)
                    {
                        if (WatchlistDataRequester.addStocks(code))
                        {
                            Stock newStock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == code.ToUpper());
                            if (newStock != null)
                            {
                                // A code already in the list is not added again, but the sort is
                                // still scheduled.
                                if (!stocksList.Contains(newStock))
                                {
                                    stocksList.Add(newStock);
                                    newStock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                                    WatchlistDataRequester.addStockToGrid(gridID, code);
                                    isChanged = true;
                                }
                            }
                            if (sortingColumn == null)
                            {
                                sortingColumn = watchlistGrid.Columns["Code"];
                                sortingOrder = SortOrder.Ascending;
                                firstSort = true;
                            }
                            // Each accepted code queues its own sort when doesSort is set.
                            if (doesSort)
                            {
                                this.BeginInvoke(
                                new Action(() =>
                                {
                                    if (sortingColumn != null)
                                    {
                                        watchlistGrid.Sort(sortingColumn, convertSortOrderToListSortDirection(sortingOrder));
                                    }
                                })
                            );
                            }
                        }
                    }
                }
                else
                {
                    watchlistGrid.AllowUserToAddRows = false;
                }
            }
            if (isChanged)
            {
                watchlistGrid.DataSource = null;
                watchlistGrid.DataSource = stocksList;
            }
        }

        public void RePopulateStocks(string AllSymbols, string action, string changedSymbols)
        {
            string[] codesArray = AllSymbols.Split(',');
            // When an unknown action shrinks the list, the requester is asked to check which
            // stocks are still needed.
            if (action.Equals("unknown") && stocksList.Count > codesArray.Length)
            {
                WatchlistDataRequester.RequestToCheckNeededStocks();
            }
            // The list is rebuilt from AllSymbols in the order given. Codes the requester has no
            // Stock for are skipped.
            stocksList.Clear();
            AllSymbols = AllSymbols.Replace(" ", "");
            WatchlistDataRequester.addGridDetails(gridID, AllSymbols);
            WatchlistDataRequester.addStocks(AllSymbols);
            Stock newStock;
            foreach (string code in codesArray)
            {
                newStock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == code.ToUpper());
                if (newStock != null)
                {
                    newStock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                    stocksList.Add(newStock);
                }
            }
            watchlistGrid.DataSource = null;
            watchlistGrid.DataSource = stocksList;
            // For a delete, the changed codes are unregistered from this grid after rebinding.
            if (action == "delete")
            {
                removeStockFromWatchlistDataRequester(changedSymbols);
            }
        }

        private void removeStockFromWatchlistDataRequester(string symbols)
        {
            string[] codesArray = symbols.Replace(" ", "").Split(',');
            foreach (string code in codesArray)
            {
                WatchlistDataRequester.removeDeletedCode(gridID, code);
            }
        }


        public void addNewSymbol(string code)
        {
            if (code.Length > 0)
            {
                if (WatchlistDataRequester.addStocks(code))
                {
                    Stock stock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == code.ToUpper());
                    if (stock != null)
                    {
                        // Inserting at Count appends the Stock at the end of the list.
                        stocksList.Insert(stocksList.Count, stock);
                        stock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                        WatchlistDataRequester.addStockToGrid(gridID, code);
                    }
                    // The new-row line is hidden while the data source is reassigned and the grid
                    // repainted, and then shown again.
                    watchlistGrid.AllowUserToAddRows = false;
                    watchlistGrid.DataSource = stocksList;
                    watchlistGrid.Refresh();
                    watchlistGrid.AllowUserToAddRows = true;
                }
            }
        }

        // resize Ctrl + '+' 'or' Ctrl + '-'
        protected void Form_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl with the keypad plus or minus key changes the font size. Form_KeyUp marks the
            // same key combinations as handled.
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.Add)
                {
                    ChangeFontSize(true);
                    return;
                }
                else if (e.KeyCode == Keys.Subtract)
                {
                    ChangeFontSize(false);
                    return;
                }
            }
        }

        protected void Form_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.Add)
                {
                    e.Handled = true;
                    return;
                }
                else if (e.KeyCode == Keys.Subtract)
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        #endregion


        private void stocksList_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType.ToString().Equals("ItemDeleted"))
            {
                // A deleted row whose code was recorded by a click or selection, and which no
                // row still holds, is also unregistered from the requester, then the parent is
                // told about the new code list.
                Stock firstStock = stocksList.FirstOrDefault(x => x.Code == null);
                if (selectedCode.Length > 0 && !stocksList.Any(x => x.Code == selectedCode))
                {
                    WatchlistDataRequester.removeDeletedCode(gridID, selectedCode);
                    selectedCode = "";
                }
                // The stripes are repainted because the rows below a deleted one change between
                // even and odd.
                colorBackground();
                stocksListChangedNotifyToParent();
            }
        }

        private void watchlistGrid_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < stocksList.Count && e.RowIndex >= 0 && watchlistGrid.Columns[e.ColumnIndex].Name.Equals("News"))
            {
                // The News cell value is parsed as a news id, and a positive id shows a hand
                // cursor. Rows beyond the list, such as the new-row line, are skipped.
                long newsId = 0;
                Int64.TryParse(watchlistGrid.Rows[e.RowIndex].Cells["News"].Value.ToString(), out newsId);
                if (newsId > 0)
                {
                    watchlistGrid.Cursor = System.Windows.Forms.Cursors.Hand;
                }
            }
        }

        private void watchlistGrid_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            watchlistGrid.Cursor = System.Windows.Forms.Cursors.Default;
        }

        // when the user clicks on the grid or the news icon.
        private void watchlistGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // selectedCode is cleared first, so a click outside a data row leaves no code
            // recorded.
            selectedCode = "";
            if (e.RowIndex < stocksList.Count && e.RowIndex >= 0 && watchlistGrid.Rows[e.RowIndex].Cells["Code"].Value != null)
            {
                selectedCode = watchlistGrid.Rows[e.RowIndex].Cells["Code"].Value.ToString();
                if (watchlistGrid.Columns[e.ColumnIndex].Name.Equals("News"))
                {
                    long newsId = 0;
                    Int64.TryParse(watchlistGrid.Rows[e.RowIndex].Cells["News"].Value.ToString(), out newsId);
                    // A positive news id asks the parent to open that news item and shows the read
                    // icon. Copying News to PrevNews keeps the read icon on later repaints through
                    // watchlistGrid_CellFormatting.
                    if (newsId > 0)
                    {
                        object[] arguments = { selectedCode, newsId.ToString() };
                        sendActionToFormMdi("OpenNewsPDF", arguments);
                        ((TextAndImageCell)watchlistGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]).Image = newsVisitedIcon;
                        Stock stock = stocksList[e.RowIndex];
                        stock.PrevNews = stock.News;
                    }
                }
            }
        }

        // selects the symbol on chart based on which code is clicked in grid
        private void watchlistGrid_SelectionChanged(object sender, EventArgs e)
        {
            // Only a single selected row with a code, after binding has finished, is sent to the
            // parent as a single click.
            if (watchlistGrid.SelectedRows.Count == 1 && bindingFinished)
            {
                DataGridViewRow row = watchlistGrid.SelectedRows[0];
                if (row.Cells["Code"].Value != null)
                {
                    selectedCode = row.Cells["Code"].Value.ToString();
                    if (selectedCode.Length > 0)
                    {
                        sendMouseClickSymbolToFormMdi(selectedCode, false);
                    }
                }
            }
        }

        // invokes the named method on the parent form, if it has one
        private void sendActionToFormMdi(string action, object[] arguments)
        {
            // Looks up a public method with this name on the parent. If there is none, nothing
            // happens, and any exception from the call is swallowed.
            MethodInfo method = parent_.GetType().GetMethod(action);
            if (method != null)
            {
                try
                {
                    method.Invoke(parent_, arguments);
                }
                catch (Exception)
                {
                }
            }
        }

        // sends the current selection and its parent to mdi form.
        private void sendMouseClickSymbolToFormMdi(string symbol, bool DoubleClick)
        {
            string action = "DynamicWatchlistMouseClickSymbol";
            // Passes the selectedCode field rather than the symbol parameter, together with the
            // double-click flag and this form.
            object[] arguments = { selectedCode, DoubleClick, this };
            sendActionToFormMdi(action, arguments);
        }


        private void watchlistGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicks on data rows resend the current selectedCode with the double-click
            // flag set.
            if (e.RowIndex < stocksList.Count && e.RowIndex >= 0 && watchlistGrid.Rows[e.RowIndex].Cells["Code"].Value != null)
            {
                sendMouseClickSymbolToFormMdi(selectedCode, true);
            }
        }

        private void mnu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Closing the context menu lets update-driven sorting run again.
            OnEditMode = false;
        }

        private void watchlistGrid_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // Unregisters the code in the first column, by collection index, before the grid
            // removes the row.
            WatchlistDataRequester.removeDeletedCode(gridID, e.Row.Cells[0].Value.ToString());
            colorBackground();
        }




        private void mnu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string itemName = e.ClickedItem.Name;
            switch (itemName)
            {
                case "ApplyAsDefaultView":
                    {
                        saveDefaultView();
                        break;
                    }
                case "freezeColumnItem":
                    {
                        freezeColumn();
                        break;
                    }
                case "flashOnChangesItem":
                    {
                        applyFlashOnChanges();
                        break;
                    }
                case "DeleteItem":
                    {
                        deleteRow(SelectedRow);
                        break;
                    }
                case "ExportItem":
                    {
                        // The menu is closed before the modal save dialog opens.
                        mnu.Close();
                        PromptSaveAsCSV();
                        break;
                    }
                case "NewsDiaryItem":
                    {
                        // The parent receives all codes and the watchlist name.
                        object[] arguments = { getSecuritiesString(), getWatchlistName(this.Text) };
                        sendActionToFormMdi("OpenNewsDiary", arguments);
                        break;
                    }
                case "floatWindowItem":
                    {
                        // The parent method is called with an empty argument list.
                        object[] arguments = new object[0];
                        sendActionToFormMdi("callFloatWindowFunction", arguments);
                        break;
                    }
            }
        }

        public void saveDefaultView()
        {
            ViewFormat wvf = new ViewFormat();
            List<string> colsList = new List<string>();

            // Builds the column names in display order. Columns Code, Last and Volume at display
            // indexes 0, 2 and 1 give "Code,Volume,Last".
            for (int i = 0; i < watchlistGrid.Columns.Count; i++)
            {
                colsList.Add("");
            }
            foreach (DataGridViewColumn column in watchlistGrid.Columns)
            {
                colsList[column.DisplayIndex] = column.Name;
            }
            displayedColStr = string.Join(",", colsList.ToArray());
            wvf.displayedColumns = displayedColStr;
            // Saved as the default view, which getDefaultViewFormat reads for grids whose info
            // carries no column list.
            FileUtils.saveWatchlistFormat(wvf, "default", FileUtils.FileType.View);
        }

        #region Export

        private void Export(string CsvPath)
        {
            try
            {
                DataGridViewRow[] rowArray = null;
                // Any existing file at that path is overwritten.
                StreamWriter sw = new StreamWriter(CsvPath, false);

                string strHeader = "";
                // ColumnCount holds the last column index. Columns are written in collection
                // order, not display order.
                int ColumnCount = watchlistGrid.ColumnCount - 1;
                if (ColumnCount >= 0)
                {
                    strHeader = watchlistGrid.Columns[0].HeaderText;
                }
                for (int i = 1; i <= ColumnCount; i++)
                {
                    // Headers after the first are written as shown, except that a Last header
                    // becomes LastClose.
                    if (watchlistGrid.Columns[i].HeaderText.Equals("Last"))
                    {
                        strHeader += ",LastClose";
                    }
                    else
                    {
                        strHeader = strHeader + "," + watchlistGrid.Columns[i].HeaderText;
                    }
                }
                sw.WriteLine(strHeader);
                // With more than one selected row, only the selection is exported, in the order
                // SelectedRows holds them. Otherwise every row is exported, skipping the new-row
                // line.
                if (watchlistGrid.SelectedRows.Count > 1)
                {
                    rowArray = new DataGridViewRow[watchlistGrid.SelectedRows.Count];
                    watchlistGrid.SelectedRows.CopyTo(rowArray, 0);
                }
                else
                {
                    rowArray = new DataGridViewRow[watchlistGrid.Rows.Count];
                    watchlistGrid.Rows.CopyTo(rowArray, 0);
                }
                foreach (DataGridViewRow row in rowArray)
                {
                    if (!row.IsNewRow)
                    {
                        string strData = "";
                        strData = row.Cells[0].Value.ToString();
                        for (int j = 1; j <= ColumnCount; j++)
                        {
                            string colname = watchlistGrid.Columns[j].Name;
                            string strValue;
                            if (row.Cells[j].Value == null)
                            {
                                strValue = "";
                            }
                            else if (row.Cells[j].Value is DateTime)
                            {
                                DateTime dt = (DateTime)row.Cells[j].Value;
                                // Dates with a zero hour are written as day/month/year only;
                                // others use the current culture's full date and time text.
                                if (dt.Hour > 0)
                                {
                                    strValue = dt.ToString();
                                }
                                else
                                {
                                    strValue = dt.ToString("dd/MM/yyyy");
                                }
                            }
                            else
                            {
                                strValue = Convert.ToString(row.Cells[j].Value, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            decimal d;
                            // Columns whose names are found in decimalFormatColumns are rewritten
                            // with three decimals, and then all commas are stripped so values stay
                            // in one CSV field. 1234.5 becomes 1,234.500 and then 1234.500.
                            if (decimalFormatColumns.IndexOf(colname) > -1)
                            {
                                if (decimal.TryParse(strValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out d))
                                {
                                    strValue = d.ToString("N3", System.Globalization.CultureInfo.InvariantCulture);
                                }
                            }
                            strValue = strValue.Replace(",", "");
                            strData = strData + "," + strValue;
                        }
                        sw.WriteLine(strData);
                    }
                }
                sw.Flush();
                sw.Close();
            }
            catch (Exception e)
            {
                // Any failure is shown to the user as the full exception text.
                MessageBox.Show(e.ToString());
            }
        }
        #endregion



        void CurrentSchemeItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Saves the chosen scheme name into the default format before applying it.
            wcFormat.scheme = e.ClickedItem.Name;
            saveWatchlistFormat();
            ApplyScheme(e.ClickedItem.Name);
        }

        void currentViewItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string itemName = e.ClickedItem.Name;
            // The Customize entry opens the customise dialog; every other item is treated as a
            // view name.
            if (itemName == "Customize")
            {
                CustomizeItem_Click(sender, e);
            }
            else
            {
                ApplyViewFormat(e.ClickedItem.Name);
            }
        }

        private void WatchlistGridView_ResizeEnd(object sender, EventArgs e)
        {
            // The window size is saved each time a resize ends.
            wcFormat.width = this.Width;
            wcFormat.hieght = this.Height;
            saveWatchlistFormat();
        }

        private void watchlistGrid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only moves of frozen columns rebuild the saved frozen list.
            if (e.Column.Frozen)
            {
                repopulateFrozenColumnInFormat();
            }
        }

        private void repopulateFrozenColumnInFormat()
        {
            // Walks display indexes from 1 upwards and collects names while the columns stay
            // frozen, stopping at the first unfrozen or missing one. Index 0 is never included:
            // with Code at 0 and Last and High frozen at 1 and 2, the result is "Last|High".
            int index = 1;
            bool exist = true;
            wcFormat.frozenColumns = "";
            while (exist)
            {
                DataGridViewColumn column = getDisplayColumnByIndex(index);
                if (column != null && column.Frozen)
                {
                    if (wcFormat.frozenColumns.Length == 0)
                    {
                        wcFormat.frozenColumns += column.Name;
                    }
                    else
                    {
                        wcFormat.frozenColumns += "|" + column.Name;
                    }
                }
                else
                {
                    exist = false;
                }
                index += 1;
            }
            saveWatchlistFormat();
        }

        private DataGridViewColumn getDisplayColumnByIndex(int index)
        {
            // Returns the column at that display index, or null when the index is not below the
            // column count or no column has it.
            if (index < watchlistGrid.Columns.Count)
            {
                DataGridViewColumn column;
                for (int i = 0; i < watchlistGrid.Columns.Count; i++)
                {
                    column = watchlistGrid.Columns[i];
                    if (column.DisplayIndex == index)
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        private DataGridViewColumn getColumnByName(string name)
        {
            DataGridViewColumn selectedCol = null;
            DataGridViewColumn column;
            // Linear search by exact name; null when no column matches.
            for (int i = 0; i < watchlistGrid.Columns.Count; i++)
            {
                column = watchlistGrid.Columns[i];
                if (column.Name.Equals(name))
                {
                    return column;
                }
            }
            return selectedCol;
        }

        private void WatchlistGridView_Activated(object sender, EventArgs e)
        {
        }


        private void WatchlistGridView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the form releases this grid's registration in the requester.
            WatchlistDataRequester.closeGrid(gridID);
        }

        private void watchlistGrid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            string name = e.Column.Name;
            float width = e.Column.Width;
            // Adds or updates the column's saved width, then saves straight away, so every width
            // change is written.
            Column column = wcFormat.columns.FirstOrDefault(x => x.name == name);

            if (column == null)
            {
                Column newColumn = new Column();
                newColumn.name = name;
                newColumn.width = width;
                wcFormat.columns.Add(newColumn);
            }
            else
            {
                column.width = width;
            }
            saveWatchlistFormat();
        }

        private void WatchlistDataRequester_UpdateCompleted(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens until the first binding has completed.
                if (!gettingEquities)
                {
                    Stock firstStock = stocksList.FirstOrDefault(x => x.Last == 0);

                    // Re-sorts only when a sort column is known, and not while editing, while the
                    // context menu is open or while on the new-row line.
                    if (watchlistGrid.SortedColumn != null || sortingColumn != null)
                    {
                        if (!OnEditMode && !newRowAdded)
                        {
                            // Invoke runs sortProcess on the form's thread and waits for it to
                            // finish.
                            this.Invoke(sortData_);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                ee.ToString();
                // If anything here throws, this grid stops listening to requester updates.
                WatchlistDataRequester.UpdateCompleted -= new EventHandler<UpdateCompletedEventArgs>(WatchlistDataRequester_UpdateCompleted);
            }
        }

        private void watchlistGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (firstLoad)
            {
                firstLoad = false;
                watchlistGrid.ClearSelection();
            }
            // From here on, property changes flash cells and selection changes reach the parent.
            bindingFinished = true;
            gettingEquities = false;
            // Row heights and movement colours are refreshed after every rebind.
            watchlistGrid.AutoResizeRows();
            colorMovementColumn();
        }

        private void watchlistGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if (watchlistGrid.Columns.Count > 0)
            {
                // Only presses within the height of the column headers count.
                if (watchlistGrid.Columns[0].HeaderCell.Size.Height >= e.Y)
                {
                    // Shift turns on two-column sorting only when a sort column is already marked.
                    if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
                    {
                        stocksList.sortTwoColumns = true;
                        if (sortingColIndexList.Count == 0)
                        {
                            stocksList.sortTwoColumns = false;
                        }
                    }
                    else
                    {
                        stocksList.sortTwoColumns = false;
                    }
                    // Double buffering is turned off while the header is pressed, and
                    // watchlistGrid_MouseUp restores it.
                    typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, watchlistGrid, new object[] { false });
                    doubleBuffered = false;
                }
            }
        }

        private void watchlistGrid_MouseUp(object sender, MouseEventArgs e)
        {
            if (!doubleBuffered)
            {
                typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, watchlistGrid, new object[] { true });
                doubleBuffered = true;
            }
        }

        // disabling sorting function if the user is in the process of editing the row.
        private void watchlistGrid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Remembers the current sort so it can be reapplied after the edit, and blocks
            // update-driven sorting in the meantime.
            OnEditMode = true;
            sortingColumn = watchlistGrid.SortedColumn;
            sortingOrder = watchlistGrid.SortOrder;
        }

        // if it is a new row then ignore the sorting function.
        private void watchlistGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            newRowAdded = false;
            // Entering the last row, the new-row line when adding is allowed, saves the sort and
            // switches every column to Programmatic sorting, so header clicks do not reorder rows
            // while a code is typed. Entering any other row restores Automatic sorting.
            if (e.RowIndex == watchlistGrid.Rows.Count - 1)
            {
                newRowAdded = true;
                sortingColumn = watchlistGrid.SortedColumn;
                sortingOrder = watchlistGrid.SortOrder;
                foreach (DataGridViewColumn colomn in watchlistGrid.Columns)
                {
                    colomn.SortMode = DataGridViewColumnSortMode.Programmatic;
                }
            }
            else
            {
                if (watchlistGrid.Columns[0].SortMode == DataGridViewColumnSortMode.Programmatic)
                {
                    foreach (DataGridViewColumn colomn in watchlistGrid.Columns)
                    {
                        colomn.SortMode = DataGridViewColumnSortMode.Automatic;
                    }
                }
            }
        }

        private void watchlistGrid_Sorted(object sender, EventArgs e)
        {
            // Movement colours are reapplied after each sort.
            colorMovementColumn();
        }

        private void watchlistGrid_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            string state = e.ToString();
        }

        private int getFirstColIndexNotInSortingColIndexList()
        {
            List<int> listSortValue = new List<int>();
            // Finds the smallest column index not marked for sorting, or 0 when every index is
            // marked. With [0, 1] the result is 2.
            for (int i = 0; i < watchlistGrid.Columns.Count; i++)
            {
                listSortValue = sortingColIndexList.FindAll(x => x == i);
                if (listSortValue == null || listSortValue.Count == 0)
                {
                    return i;
                }
            }
            return 0;
        }

        void watchlistGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            watchlistGrid.CurrentCell = null;
            // Drops indexes left over from columns that have since been removed.
            sortingColIndexList.RemoveAll(x => x >= watchlistGrid.Columns.Count);
            // Previously marked headers take the background of an unmarked header, which clears
            // their highlight.
            DataGridViewColumn col = watchlistGrid.Columns[getFirstColIndexNotInSortingColIndexList()];
            foreach (int index in sortingColIndexList)
            {
                watchlistGrid.Columns[index].HeaderCell.Style.BackColor = col.HeaderCell.Style.BackColor;
            }
            // A plain click keeps only the new column. With two-column sorting the list keeps its
            // first entry plus the new one: [2] then a shift-click on 5 gives [2, 5], and a
            // further shift-click on 7 gives [2, 7].
            if (!stocksList.sortTwoColumns)
            {
                sortingColIndexList.Clear();
            }
            else
            {
                if (sortingColIndexList.Count == 2)
                {
                    sortingColIndexList.RemoveAt(1);
                }
            }
            sortingColIndexList.Add(e.ColumnIndex);
            foreach (int index in sortingColIndexList)
            {
                // Marked headers get a fixed highlight colour.
                watchlistGrid.Columns[index].HeaderCell.Style.BackColor = Color.FromArgb(213, 213, 213);
            }
            // Restores Automatic sorting if watchlistGrid_RowEnter had switched it off.
            if (watchlistGrid.Columns[0].SortMode == DataGridViewColumnSortMode.Programmatic)
            {
                foreach (DataGridViewColumn colomn in watchlistGrid.Columns)
                {
                    colomn.SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
        }

        // context menu on right mouse click stuff.
        private void watchlistGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

            if (e.Button == MouseButtons.Right)
            {
                populateCurrentViewListInContextMenu(); // refresh Custom Current View
                DataGridViewColumn column = watchlistGrid.Columns[e.ColumnIndex];
                SelectedColumn = column;
                SelectedRow = e.RowIndex;
                // Freeze is shown ticked for frozen columns and disabled on the Code column.
                ToolStripMenuItem tmp = ((ToolStripMenuItem)mnu.Items["freezeColumnItem"]);
                tmp.Checked = column.Frozen;
                if (column.Name == "Code")
                {
                    tmp.Enabled = false;
                }
                else
                {
                    tmp.Enabled = true;
                }
                tmp = ((ToolStripMenuItem)mnu.Items["flashOnChangesItem"]);
                // Flash is ticked unless the column is listed in NoFlashColumns.
                if (wcFormat.NoFlashColumns.IndexOf("," + column.Name) > -1)
                {
                    tmp.Checked = false;
                }
                else
                {
                    tmp.Checked = true;
                }
                // Delete appears only for data rows; header clicks have a row index of -1.
                if (e.RowIndex > -1)
                {
                    DeleteItem.Visible = true;
                    DeleteSeparator.Visible = true;
                }
                else
                {
                    DeleteItem.Visible = false;
                    DeleteSeparator.Visible = false;
                }
                // OnEditMode pauses update-driven sorting until mnu_Closed clears it.
                OnEditMode = true;
                mnu.Show(Control.MousePosition);
            }
            else
            {
                // A left click on the single selected row, when that row was also the one clicked
                // last time, clears the selection, so a second click deselects it.
                if (watchlistGrid.SelectedRows.Count == 1)
                {
                    if (watchlistGrid.SelectedRows[0].Index == prevSelectedRow)
                    {
                        watchlistGrid.ClearSelection();
                        prevSelectedRow = -1;
                    }
                    else
                    {
                        prevSelectedRow = e.RowIndex;
                    }
                }
            }
        }

        private void watchlistGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }

        private void watchlistGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            var sl = stocksList;
            var rows = watchlistGrid.Rows;
            string x = e.ToString();
        }

        // helper function to change SortOrder to ListSortDirection.
        private ListSortDirection convertSortOrderToListSortDirection(SortOrder so)
        {
            // SortOrder.None maps to Descending.
            switch (so)
            {
                case SortOrder.Ascending:
                    {
                        return ListSortDirection.Ascending;
                    }
                case SortOrder.Descending:
                    {
                        return ListSortDirection.Descending;
                    }
            }
            return ListSortDirection.Descending;
        }

        private void watchlistGrid_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Records that a started edit is being left, which arms the check in
            // watchlishGrid_CellValidating.
            if (userEnter)
            {
                userLeave = true;
            }
            // not allow if blank or exist
            if (validated)
            {
                addCodeFromUserEntered(e.RowIndex);
            }
            // OnEditMode stays on only while an unvalidated new-row edit is still in progress.
            if (newRowAdded && !validated && OnEditMode)
            {
                OnEditMode = true;
            }
            else
            {
                OnEditMode = false;
            }
            validated = false;

            string code = watchlistGrid.Rows[e.RowIndex].Cells["Code"].EditedFormattedValue.ToString();
            // A Stock with no code is the placeholder from an abandoned new row. It is
            // dropped when the Code cell was left blank.
            Stock firstStock = stocksList.FirstOrDefault(x => string.IsNullOrEmpty(x.Code));
            if (firstStock != null && code.Length == 0)
            {
                stocksList.Remove(firstStock);
                stocksList.updateList();
            }

        }

        private void watchlistGrid_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void watchlishGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (userLeave && userEnter)
            {
                string newCode = e.FormattedValue.ToString();
                DataGridViewCell cell = watchlistGrid.Rows[e.RowIndex]
                        .Cells[e.ColumnIndex];
                newCode = newCode.Replace(" ", "");
                // A blank entry puts the cell's previous text back into the editor.
                if (newCode.Length == 0)
                {
                    validated = false;
                    watchlistGrid.EditingControl.Text = cell.FormattedValue.ToString();
                }
                // Only a changed code is checked; an unchanged one just clears both flags.
                if (!newCode.Equals(cell.FormattedValue.ToString()))
                {
                    Stock existsStock = stocksList.FirstOrDefault(x => x.Code == newCode);

                    // A code already in the list is rejected: the old text is restored, validation
                    // is cancelled and a message is shown, and both flags stay set.
                    if (existsStock != null)
                    {
                        validated = false;
                        watchlistGrid.EditingControl.Text = cell.FormattedValue.ToString();
                        e.Cancel = true;
                        MessageBox.Show("The symbol you entered (" + newCode + ") is already in the list");
                        return;
                    }
                    else
                    {
                        // A valid code in the new-row line is added later through CellLeave or
                        // CellEndEdit. In an existing row it is kept in changeToSymbol as a
                        // rename.
                        if (newRowAdded)
                        {
                            validated = true;
                        }
                        else
                        {
                            changeToSymbol = newCode;
                        }
                        validated = true;
                    }
                    userEnter = false;
                    userLeave = false;
                }
                else
                {
                    userEnter = false;
                    userLeave = false;
                }
            }
        }

        private void watchlistGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            OnEditMode = true;
            if (validated)
            {
                // For a new row, setting CurrentCell to null leaves the cell, and CellLeave then
                // adds the code because validated is still set. If setting it throws, the code is
                // added here instead.
                if (newRowAdded)
                {
                    try
                    {
                        watchlistGrid.CurrentCell = null;
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                        addCodeFromUserEntered(e.RowIndex);
                    }
                }
                else
                {
                    // A rename swaps the row's Stock for the new code's Stock at the same index,
                    // moves this grid's registration to the new code, queues a sort and notifies
                    // the parent.
                    if (changeToSymbol.Length > 0)
                    {
                        string code = watchlistGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                        Stock firstStock = stocksList.FirstOrDefault(x => x.Code == code);
                        int rowIndex = -1;
                        if (firstStock != null)
                        {
                            rowIndex = stocksList.IndexOf(firstStock);
                            WatchlistDataRequester.removeDeletedCode(gridID, firstStock.Code);
                            WatchlistDataRequester.addStocks(changeToSymbol);
                            Stock newStock = WatchlistDataRequester.Stocks.FirstOrDefault(x => x.Code == changeToSymbol.ToUpper());
                            if (newStock != null)
                            {
                                stocksList[rowIndex] = newStock;
                                newStock.PropertyChanged += new PropertyChangedEventHandler(onStockPropertyChanged);
                                WatchlistDataRequester.addStockToGrid(gridID, changeToSymbol);
                                if (sortingColumn == null)
                                {
                                    sortingColumn = watchlistGrid.Columns["Code"];
                                    sortingOrder = SortOrder.Ascending;
                                    firstSort = true;
                                }
                                this.BeginInvoke(
                                new Action(() =>
                                {
                                    if (sortingColumn != null)
                                    {
                                        watchlistGrid.Sort(sortingColumn, convertSortOrderToListSortDirection(sortingOrder));
                                    }
                                })
                            );
                            }
                            stocksListChangedNotifyToParent();
                        }
                        changeToSymbol = "";
                    }
                }
            }
            // Finally, a row whose Stock has a null or blank code is removed, which drops an
            // abandoned new-row placeholder.
            if (stocksList.Count > e.RowIndex)
            {
                if (stocksList[e.RowIndex].Code == null)
                {
                    stocksList.RemoveAt(e.RowIndex);
                    stocksList.updateList();
                }
                else
                {
                    if (stocksList[e.RowIndex].Code.Replace(" ", "").Length == 0)
                    {
                        stocksList.RemoveAt(e.RowIndex);
                    }
                }
            }
            // All edit flags are reset for the next edit.
            OnEditMode = false;
            validated = false;
            newRowAdded = false;
        }

        private void watchlistGrid_EditControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            int ColumnIndex = watchlistGrid.CurrentCell.ColumnIndex;
            // Marks that the user has started typing in a cell.
            userEnter = true;
            if (watchlistGrid.Columns[ColumnIndex].Name == "Code")
            {
                // Typing in the Code column is forced to upper case.
                TextBox tb = e.Control as TextBox;
                tb.CharacterCasing = CharacterCasing.Upper;
            }
        }

        private void watchlistGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            string code = watchlistGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            Stock firstStock = stocksList.FirstOrDefault(x => x.Code == code);
        }

        private void watchlistGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            string integerColumns = "|Buyers|Sellers|QuanBid|QuanAsk|Trades|Volume|TotalClassIssue|";
            DataGridViewColumn colInfo = watchlistGrid.Columns[e.ColumnIndex];
            string colName = watchlistGrid.Columns[e.ColumnIndex].Name;
            // Frozen columns use the freeze stripe colours instead of the normal ones.
            if (colInfo.Frozen)
            {
                e.CellStyle.BackColor = e.RowIndex % 2 == 0 ? scheme.getFreezeColor() : scheme.getFreezeAltColor();
            }

            // Decimal columns use three decimals for values below 999, so 12.5 shows as 12.500.
            // Larger values such as 1234.56 get one decimal with group separators and show as
            // 1,234.6.
            if (this.decimalFormatColumns.IndexOf("|" + colName + "|") > -1)
            {
                if (e.Value != null)
                {
                    if ((decimal)e.Value < 999)
                    {
                        e.CellStyle.Format = "0.000";
                        return;
                    }
                    else if ((decimal)e.Value > 999 && (decimal)e.Value < 9999)
                    {
                        e.CellStyle.Format = "N1";
                        return;
                    }
                    else if ((decimal)e.Value > 10000)
                    {
                        e.CellStyle.Format = "N1";
                        return;
                    }
                }
            }
            else if (integerColumns.IndexOf("|" + colName + "|") > -1)
            {
                // Count columns get group separators and no decimals, so 15000 shows as 15,000.
                e.CellStyle.Format = "N0";
                return;
            }
            else if (colName.IndexOf("Percent") > -1)
            {
                // The escaped % is added as a literal character, so the value is not multiplied by
                // 100: 1.234 shows as 1.23%.
                e.CellStyle.Format = "0.00\\%";
                return;
            }
            else if (colName.IndexOf("Code") > -1)
            {
                // The Code cell shows an up or down arrow by the sign of Movement, with no arrow
                // at zero, drawn 5 pixels from the edge.
                TextAndImageCell cell = ((TextAndImageCell)watchlistGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
                if (cell.Value != null)
                {
                    Stock stock = stocksList[e.RowIndex];
                    cell.PaddingX = 5;
                    if (stock.Movement > 0)
                    {
                        cell.Image = upArrowImg;
                    }
                    else if (stock.Movement < 0)
                    {
                        cell.Image = downArrowImg;
                    }
                    else
                    {
                        if (cell.Image != null)
                        {
                            cell.Image = null;
                        }
                    }
                 }
            }
            else if (colName.IndexOf("VWAP") > -1)
            {
                // VWAP columns show four decimals.
                e.CellStyle.Format = "0.0000";
                return;
            }
            else if (colName.IndexOf("News") > -1)
            {
                TextAndImageCell cell = ((TextAndImageCell)watchlistGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
                if (cell.Value != null)
                {
                    Stock stock = stocksList[e.RowIndex];
                    // The news icon is centred: a 60-pixel cell and a 15-pixel icon give padding
                    // 30 - 7 = 23. The id text is drawn transparent, so only the icon shows.
                    cell.PaddingX = cell.Size.Width / 2 - newsIcon.Size.Width / 2;
                    cell.Style.ForeColor = Color.Transparent;
                    cell.Style.SelectionForeColor = Color.Transparent;
                    // A positive News value shows the unread icon until watchlistGrid_CellClick
                    // copies it to PrevNews. A later News value that differs from PrevNews shows
                    // as unread again.
                    if (stock.News > 0)
                    {
                        if (stock.News == stock.PrevNews)
                        {
                            cell.Image = newsVisitedIcon;
                        }
                        else
                        {
                            cell.Image = newsIcon;
                        }
                    }
                    else
                    {
                        if (cell.Image != null)
                        {
                            cell.Image = null;
                        }
                    }
                }
            }
            else if (colName.IndexOf("MarketCap") > -1)
            {
                if (e.Value != null)
                {
                    // MarketCap values are replaced by the one-digit form from Utils.AbbrevNumber,
                    // and FormattingApplied stops the grid from formatting them again.
                    e.Value = Utils.AbbrevNumber(Utils.getDecimal(e.Value), 1);
                    e.FormattingApplied = true;
                }
            }

        }

        public System.Drawing.Image resizeImageFromResource(string resourceName, int heigth, int width, bool keepAspectRatio, bool getCenter)
        {
            int newHeigth = heigth;
            // Works on a new Bitmap copied from the resource image.
            System.Drawing.Image imgToResize = new Bitmap((System.Drawing.Image)Resource1.ResourceManager.GetObject(resourceName));
            // The two 180-degree turns cancel each other out, so the orientation is unchanged.
            imgToResize.RotateFlip(RotateFlipType.Rotate180FlipNone);
            imgToResize.RotateFlip(RotateFlipType.Rotate180FlipNone);
            // With neither flag set, the image is scaled to exactly width by heigth.
            if (keepAspectRatio || getCenter)
            {
                int imgH = 0;
                // ratio is the original width divided by the target width. keepAspectRatio alone
                // derives the height from it: a 32 by 48 image scaled to width 16 gives ratio 2
                // and height 24.
                double ratio = (double)imgToResize.Width / (double)width;
                if (getCenter)
                {
                    // getCenter crops a band heigth times ratio tall, centred vertically, and
                    // scales it to width by heigth. A 40 by 60 image sized to 20 by 20 gives ratio
                    // 2, so a 40-pixel band starting at row 10 is used.
                    imgH = (int)((imgToResize.Height - heigth * ratio) / 2);
                    Rectangle cropArea = new Rectangle(new Point(0, imgH), new Size(imgToResize.Width, (int)(heigth * ratio)));
                    Bitmap imgOri = new Bitmap((Bitmap)imgToResize);
                    imgToResize.Dispose();

                    using (var bmpImage = new Bitmap(cropArea.Width, cropArea.Height))
                    {
                        Graphics g = Graphics.FromImage(bmpImage);
                        g.DrawImage(imgOri, 0, 0, cropArea, GraphicsUnit.Pixel);
                        imgToResize = bmpImage;
                        imgOri.Dispose();
                        g.Dispose();
                        return imgToResize.GetThumbnailImage(width, heigth, null, IntPtr.Zero);
                    }
                }
                else
                {
                    newHeigth = (int)(imgToResize.Height / ratio);
                }
            }
            return imgToResize.GetThumbnailImage(width, newHeigth, null, IntPtr.Zero);
        }

        public System.Drawing.Image resizeImageFromFile(string OriginalFileLocation, int heigth, int width, bool keepAspectRatio, bool getCenter)
        {
            // Same steps as resizeImageFromResource, starting from an image file instead of a
            // resource.
            int newHeigth = heigth;
            System.Drawing.Image imgToResize = System.Drawing.Image.FromFile(OriginalFileLocation);
            imgToResize.RotateFlip(RotateFlipType.Rotate180FlipNone);
            imgToResize.RotateFlip(RotateFlipType.Rotate180FlipNone);
            if (keepAspectRatio || getCenter)
            {
                int imgH = 0;
                double ratio = (double)imgToResize.Width / (double)width;
                if (getCenter)
                {
                    imgH = (int)((imgToResize.Height - heigth * ratio) / 2);
                    Rectangle cropArea = new Rectangle(new Point(0, imgH), new Size(imgToResize.Width, (int)(heigth * ratio)));
                    Bitmap imgOri = new Bitmap((Bitmap)imgToResize);
                    imgToResize.Dispose();

                    using (var bmpImage = new Bitmap(cropArea.Width, cropArea.Height))
                    {
                        Graphics g = Graphics.FromImage(bmpImage);
                        g.DrawImage(imgOri, 0, 0, cropArea, GraphicsUnit.Pixel);
                        imgToResize = bmpImage;
                        imgOri.Dispose();
                        g.Dispose();
                        return imgToResize.GetThumbnailImage(width, heigth, null, IntPtr.Zero);
                    }
                }
                else
                {
                    newHeigth = (int)(imgToResize.Height / ratio);
                }
            }
            return imgToResize.GetThumbnailImage(width, newHeigth, null, IntPtr.Zero);
        }

        public void CustomizeItem_Click(object sender, EventArgs e)
        {
            List<string> colsList = new List<string>();

            // Builds the current column names in display order, as saveDefaultView does, and
            // passes them with this form to the modal ViewPropertiesForm.
            for (int i = 0; i < watchlistGrid.Columns.Count; i++)
            {
                colsList.Add("");
            }
            foreach (DataGridViewColumn column in watchlistGrid.Columns)
            {
                colsList[column.DisplayIndex] = column.Name;
            }
            displayedColStr = string.Join(",", colsList.ToArray());
            ViewPropertiesForm vpf = new ViewPropertiesForm(displayedColStr, this);
            vpf.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Serializable snapshot used by Serialize and by the info-taking constructor to rebuild a
        /// grid: name, codes, view, displayed and frozen columns, sort column and direction,
        /// read-only flag, scheme and path.
        /// </summary>
        [Serializable()]
        public class WatchlistGridViewInfo : ISerializable
        {
            public string WatchlistName;
            public string Codes;
            public string viewName = "default";
            public string displayColumnStr = "";
            public string frozenColumns = "";
            public string SortingColumnName;
            public bool sortingAscendingOrder;
            public bool isReadOnly;
            public Scheme scheme;
            public string path = "";
            public WatchlistGridViewInfo(WatchlistGridView frm)
            {
                // watchlistName is the title without the detailed-watchlist suffix.
                WatchlistName = frm.watchlistName;
                Codes = frm.getSecuritiesString();
                viewName = frm.wcFormat.view;
                frozenColumns = frm.wcFormat.frozenColumns;
                // Sort details are recorded only when the grid is sorted.
                if (frm.watchlistGrid.SortedColumn != null)
                {
                    SortingColumnName = frm.watchlistGrid.SortedColumn.Name;
                    sortingAscendingOrder = frm.getSortOrderAsBool();
                }
                isReadOnly = frm.watchlistGrid.ReadOnly;
                scheme = frm.scheme;
                displayColumnStr = frm.displayedColStr;
                this.path = frm.path;
            }
            protected WatchlistGridViewInfo(SerializationInfo info, StreamingContext context)
            {
                // Field values are read back through the Serialization helper, keyed to this type.
                BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(WatchlistGridViewInfo));
            }

            [SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter = true)]
            public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Fields are written through the same helper and type, matching the deserialising
                // constructor.
                BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(WatchlistGridViewInfo));
            }
        }
    }
}
