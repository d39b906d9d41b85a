/*
 * Shows a tree of security groups above a grid that lists the securities of the selected node, and
 * links both to the main MDI form. Selecting a tree node fills the grid through
 * PopulateSymbolGrid; selecting a grid row pushes that security to the main form's symbol bar.
 * Toolbar buttons and the shared context menus go through ItemClick, which strips name prefixes
 * and then runs a local helper or hands the command to the group's DoAction. Tree drag and drop
 * keeps state in _selectedBeforeDrag, _dragDropMode, _dragDropKeyState and _dragEventArgs:
 * DragEnter sets these fields, and the drop, DragLeave or the closing of the drop menu resets
 * them. A timer-driven slideshow steps the grid selection down one security per tick. The names of
 * expanded folders are tracked under a grouping key, so SerialiseInfo can save and restore the
 * tree layout together with the selected path.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BellaTor;
using DevComponents.DotNetBar;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Collections;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Controls.Grid;
using BelbeNix.Data;
using BelbeNix.Utils;
using PortfolioManager.Core;
using PortfolioManager.Core.View;
using System.Collections.Generic;
using BelbeNix.ChartsFramework.Data;
using System.IO;
using System.Text;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// The constructor registers the control as the global error suppresser, so
    /// ShouldSuppressDataError is asked whether data errors should be hidden; it answers from the
    /// grid's focus.
    /// </summary>
    public class SymbolManager : UserControl, BelbeNix.Charts.Preferences.IErrorSuppresser, IDockingControl, IToggleSlideShow
    {
        /// <summary>
        /// Set when a grid selection came from the mouse. The symbol change is then put off until
        /// symbolGrid_MouseUp, which applies it and clears the flag; a grid drag clears it too, so
        /// dragging rows does not change the chart symbol.
        /// </summary>
        private bool changeSymbolWhenMouseUp;

        #region - Private variables -
        /// <summary>
        /// Data and format source for the grid. Its SymbolList holds the securities shown for the
        /// selected node, and is null when that node carries no security group.
        /// </summary>
        private SymbolGridData _gridData;
        private AppRoot _appRoot;
        /// <summary>
        /// Root node whose Tag is a WatchListFolder, set by RebuildEntireTree. The field is static,
        /// so every SymbolManager instance shares the last value found.
        /// </summary>
        private static TreeNode _watchListNode;
        /// <summary>
        /// Root node whose Tag is a PortfolioWatchListFolder, set by RebuildEntireTree. DeleteNode
        /// closes the portfolio manager when this node ends up selected.
        /// </summary>
        private static TreeNode _portfolioWatchListNode;
        /// <summary>
        /// Node that was selected when a drag entered the tree. DragOver moves the selection onto
        /// each hovered node to mark the drop target, so this field is used to put the user's
        /// selection back after a drop, a leave or a cancel.
        /// </summary>
        private static TreeNode _selectedBeforeDrag;
        /// <summary>
        /// Raised by the static BuildSymbolTree while it clears the nodes, so treeView_AfterSelect
        /// ignores the selection changes caused by the clear.
        /// </summary>
        private static bool _supressTreeSelectionChanged;
        /// <summary>
        /// True while a drag is over the tree. AfterSelect returns early in that state, so hovering
        /// over nodes does not refill the grid, and the expand and collapse timers act only while
        /// it is set.
        /// </summary>
        private bool _dragDropMode;
        /// <summary>
        /// Set by MoveGridSelectionDown and MoveGridSelectionUp around their own selection change.
        /// While it is set, StopSlideShow does nothing, so the SelectionChanged caused by the
        /// slideshow's own step does not stop the slideshow.
        /// </summary>
        private bool _supressSelectionChanged;
        /// <summary>
        /// Set by RebuildEntireTree before it selects a node, so a leaf portfolio selected by the
        /// rebuild does not open the portfolio manager. AfterSelect clears it the first time it
        /// meets a leaf portfolio.
        /// </summary>
        private bool _selectedNodeAfterRebuildEntireTree;
        /// <summary>
        /// Mouse-button bits of DragEventArgs.KeyState taken at DragEnter. Bit 1 (left button)
        /// makes the drop act at once; bit 2 (right button) shows the copy or move menu first.
        /// </summary>
        private int _dragDropKeyState;
        /// <summary>
        /// Drag arguments kept from DragEnter, so the right-button drop menu can later build a
        /// TreeDragDropInfo from them.
        /// </summary>
        private DragEventArgs _dragEventArgs;
        /// <summary>
        /// Snapshot of source, target and drag arguments built when the drop option menu closes.
        /// The CopyHere, MoveHere and CancelDragDrop commands set its effect and replay the drop
        /// through it, and it is cleared after the replay.
        /// </summary>
        private TreeDragDropInfo _treeDragDropInfo;
        private BelbeNix.Controls.BelbeNixTreeView treeView;
        private BelbeNix.Controls.Grid.Grid symbolGrid;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.ImageList treeIcons;

        // DotNetBar Toolbar/MenuBar support
        private DevComponents.DotNetBar.Bar barButtons;
        /// <summary>
        /// Slideshow timer. The designer sets a 3000 ms interval, which the Faster and Slower
        /// commands scale.
        /// </summary>
        private System.Windows.Forms.Timer timerSlideShow;
        private DevComponents.DotNetBar.ButtonItem btnSlideShow;
        private DevComponents.DotNetBar.ButtonItem btnSlideShowFaster;
        private DevComponents.DotNetBar.ButtonItem btnSlideShowSlower;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One-shot timers that DragOver enables. After 1600 ms they expand or collapse the hovered
        /// node, but only if a drag is still in progress.
        /// </summary>
        private System.Windows.Forms.Timer timerExpand;
        private System.Windows.Forms.Timer timerCollapse;

        private DevComponents.DotNetBar.ButtonItem btnNew;
        private DevComponents.DotNetBar.ButtonItem btnNewWatchList;
        private DevComponents.DotNetBar.ButtonItem btnNewFolder;

        private System.Windows.Forms.ImageList toolbarIcons;

        /// <summary>
        /// Maps a grouping key (GroupBy) to a Set of names of expanded nodes, each name built by
        /// getNameFromNode. BeforeExpand adds a name and BeforeCollapse removes it, and
        /// SerialiseInfo saves and restores the whole table.
        /// </summary>
        private Hashtable _expandedFolders = new Hashtable();

        private DevComponents.DotNetBar.Bar barStatus;
        private DevComponents.DotNetBar.LabelItem lblStatus;
        private DevComponents.DotNetBar.LabelItem lblReadOnly;
        private DevComponents.DotNetBar.ButtonItem btnSymbolSearch;
        private DevComponents.DotNetBar.ButtonItem QuickSymbolSearch;
        private DevComponents.DotNetBar.ButtonItem WebSymbolSearch;
        private DevComponents.DotNetBar.ButtonItem btnNewPortfolio;
        /// <summary>
        /// Tree height as a share of the control height minus the toolbar. The splitter updates it
        /// and each resize applies it again. Example: with 0.5 and a 512 px control over a 25 px
        /// toolbar, the tree gets (int)(0.5 × 487) = 243 px.
        /// </summary>
        private double _splitterRatio = 0.5;
        /// <summary>
        /// Path of the last node selected, saved by AfterSelect and updated on rename.
        /// RebuildEntireTree uses it to select the same node after rebuilding.
        /// </summary>
        private string _previousSelectedNodePath = "";
        private DevComponents.DotNetBar.ButtonItem btnDynamicWatchlist;
        private DevComponents.DotNetBar.ButtonItem btnNewsWatch;
        /// <summary>
        /// Whether the grid last showed a watchlist. PopulateSymbolGrid resets and reloads column
        /// metrics only when the view switches from a non-watchlist to a watchlist.
        /// </summary>
        private bool previousViewIsWatchList;
        /// <summary>
        /// Icon edge length in pixels, set from BelbeNix.Common.Utils.FontSize only when the DPI
        /// scale is above 1; otherwise it stays 0.
        /// </summary>
        protected int fontSize;

        public BelbeNix.Controls.BelbeNixTreeView SymTreeView { get { return this.treeView; } }

        #endregion

        /// <summary>
        /// InitializeComponent must run first, because everything below uses controls that it
        /// creates.
        /// </summary>
        public SymbolManager(AppRoot appRoot)
        {
            _appRoot = appRoot;
            InitializeComponent();
            // Replaces the designer's fixed 22 px row height with the measured height of sample
            // text plus 5 px scaled by DPI. Example: text 15 px high at scale 1.5 gives 15 + 7 =
            // 22.
            this.treeView.ItemHeight = TextRenderer.MeasureText("TEST", treeView.Font).Height + (int)(5 * BelbeNix.Common.Utils.dpiScale);

            // On high DPI the tree and toolbar image lists are rebuilt at the font-derived size.
            // The status bar gets the resized toolbar list, and UpdateStatusBar assigns its
            // read-only icon as an image rather than by index in this case.
            if (BelbeNix.Common.Utils.dpiScale > 1)
            {
                fontSize = BelbeNix.Common.Utils.FontSize();
                var newimages = BelbeNix.Common.Utils.resizeImagelist(treeIcons, new System.Drawing.Size(fontSize, fontSize));
                treeView.ImageList = newimages;
                toolbarIcons = BelbeNix.Common.Utils.resizeImagelist(toolbarIcons, new System.Drawing.Size(fontSize, fontSize));
                barStatus.Images = toolbarIcons;
            }
            // The grid data is built after the controls because it receives this control. Its
            // EditByUser event runs _gridData_EditByUser, which saves user edits through the
            // selected group. It also replaces the designer's placeholder data and format.
            _gridData = new SymbolGridData(this);
            _gridData.EditByUser += new EventHandler<EditByUserEventArgs>(_gridData_EditByUser);
            symbolGrid.GridData = _gridData;
            symbolGrid.GridFormat = _gridData;
            // Starts sorted on column 0 ascending, with column 1 as the grid's search column.
            symbolGrid.SortColumn = 0;
            symbolGrid.SearchColumn = 1;
            symbolGrid.SortDirection = SortDirection.Ascending;
            symbolGrid.MetricFileName = "watchlistColumeMetric";
            // Registered through a static Preferences property, so the most recently constructed
            // SymbolManager is the one asked.
            BelbeNix.Charts.Preferences.ErrorSuppresser = this;
        }

        public void InitButtonImages()
        {
        }

        #region InitializeComponent
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the image lists and the three timers.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolManager));
            TestGridData testGridData1 = new TestGridData();
            SimpleGridFormat simpleGridFormat1 = new SimpleGridFormat();
            CellFormat cellFormat1 = new CellFormat();
            StringFormat stringFormat1 = new StringFormat();
            this.treeView = new BelbeNix.Controls.BelbeNixTreeView();
            this.treeIcons = new System.Windows.Forms.ImageList(this.components);
            this.splitter = new System.Windows.Forms.Splitter();
            this.symbolGrid = new BelbeNix.Controls.Grid.Grid();
            this.barButtons = new DevComponents.DotNetBar.Bar();
            this.toolbarIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnNew = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewWatchList = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewPortfolio = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewFolder = new DevComponents.DotNetBar.ButtonItem();
            this.btnSymbolSearch = new DevComponents.DotNetBar.ButtonItem();
            this.QuickSymbolSearch = new DevComponents.DotNetBar.ButtonItem();
            this.WebSymbolSearch = new DevComponents.DotNetBar.ButtonItem();
            this.btnSlideShow = new DevComponents.DotNetBar.ButtonItem();
            this.btnSlideShowFaster = new DevComponents.DotNetBar.ButtonItem();
            this.btnSlideShowSlower = new DevComponents.DotNetBar.ButtonItem();
            this.btnDynamicWatchlist = new DevComponents.DotNetBar.ButtonItem();
            this.btnNewsWatch = new DevComponents.DotNetBar.ButtonItem();
            this.timerSlideShow = new System.Windows.Forms.Timer(this.components);
            this.timerExpand = new System.Windows.Forms.Timer(this.components);
            this.timerCollapse = new System.Windows.Forms.Timer(this.components);
            this.barStatus = new DevComponents.DotNetBar.Bar();
            this.lblStatus = new DevComponents.DotNetBar.LabelItem();
            this.lblReadOnly = new DevComponents.DotNetBar.LabelItem();
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.AllowDrop = true;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Top;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.treeIcons;
            this.treeView.Indent = 19;
            this.treeView.ItemHeight = 22;
            this.treeView.LabelEdit = true;
            this.treeView.Location = new System.Drawing.Point(0, 25);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 0;
            this.treeView.Size = new System.Drawing.Size(280, 320);
            this.treeView.TabIndex = 1;
            this.treeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_BeforeLabelEdit);
            this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_AfterLabelEdit);
            this.treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
            this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterExpand);
            this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView_ItemDrag);
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView_DragDrop);
            this.treeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView_DragEnter);
            this.treeView.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView_DragOver);
            this.treeView.DragLeave += new System.EventHandler(this.treeView_DragLeave);
            this.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
            this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
            this.treeView.MouseHover += new System.EventHandler(this.treeView_MouseHover);
            this.treeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
            this.treeView.Validating += new System.ComponentModel.CancelEventHandler(this.treeView_Validating);
            // 
            // treeIcons
            // 
            this.treeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeIcons.ImageStream")));
            this.treeIcons.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.treeIcons.Images.SetKeyName(0, "");
            this.treeIcons.Images.SetKeyName(1, "");
            this.treeIcons.Images.SetKeyName(2, "");
            this.treeIcons.Images.SetKeyName(3, "");
            this.treeIcons.Images.SetKeyName(4, "");
            this.treeIcons.Images.SetKeyName(5, "");
            this.treeIcons.Images.SetKeyName(6, "");
            this.treeIcons.Images.SetKeyName(7, "");
            this.treeIcons.Images.SetKeyName(8, "");
            this.treeIcons.Images.SetKeyName(9, "Bell (16x16).bmp");
            this.treeIcons.Images.SetKeyName(10, "dbIcon.png");
            this.treeIcons.Images.SetKeyName(11, "List_Icon_16X16(green).png");
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter.Location = new System.Drawing.Point(0, 345);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(280, 4);
            this.splitter.TabIndex = 2;
            this.splitter.TabStop = false;
            this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // symbolGrid
            // 
            this.symbolGrid.AllowDrop = true;
            this.symbolGrid.BackColor = System.Drawing.Color.White;
            this.symbolGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.symbolGrid.GridData = testGridData1;
            cellFormat1.BackColor = System.Drawing.Color.White;
            cellFormat1.Color = System.Drawing.Color.Black;
            cellFormat1.Font = new System.Drawing.Font("Arial", 9F);
            cellFormat1.FormatProvider = null;
            cellFormat1.FormatString = null;
            stringFormat1.Alignment = System.Drawing.StringAlignment.Near;
            stringFormat1.FormatFlags = System.Drawing.StringFormatFlags.FitBlackBox | System.Drawing.StringFormatFlags.NoWrap;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Near;
            stringFormat1.Trimming = System.Drawing.StringTrimming.None;
            cellFormat1.StringFormat = stringFormat1;
            simpleGridFormat1.Format = cellFormat1;
            this.symbolGrid.GridFormat = simpleGridFormat1;
            this.symbolGrid.LastColumnFillsGrid = true;
            this.symbolGrid.Location = new System.Drawing.Point(0, 349);
            this.symbolGrid.Name = "symbolGrid";
            this.symbolGrid.NoHorizontalScrollBar = false;
            this.symbolGrid.RowHeadingsVisible = false;
            this.symbolGrid.SearchColumn = -1;
            this.symbolGrid.Selection = new System.Drawing.Point(-1, -1);
            this.symbolGrid.SelectionMode = BelbeNix.Controls.Grid.SelectionMode.MultiRow;
            this.symbolGrid.Size = new System.Drawing.Size(280, 135);
            this.symbolGrid.SortColumn = -1;
            this.symbolGrid.SortDirection = SortDirection.None;
            this.symbolGrid.SyncRoot = this.symbolGrid;
            this.symbolGrid.TabIndex = 3;
            this.symbolGrid.SelectionChanged += new System.EventHandler(this.symbolGrid_SelectionChanged);
            this.symbolGrid.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.symbolGrid_ItemDrag);
            this.symbolGrid.PaintCell += new BelbeNix.Controls.Grid.PaintCellEventHandler(this.symbolGrid_PaintCell);
            this.symbolGrid.SortInfoChanged += new System.EventHandler(this.symbolGrid_SortInfoChanged);
            this.symbolGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.symbolGrid_DragDrop);
            this.symbolGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.symbolGrid_DragOver);
            this.symbolGrid.DoubleClick += new System.EventHandler(this.symbolGrid_DoubleClick);
            this.symbolGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.symbolGrid_KeyDown);
            this.symbolGrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.symbolGrid_MouseUp);
            // 
            // barButtons
            // 
            this.barButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.barButtons.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barButtons.Images = this.toolbarIcons;
            this.barButtons.IsMaximized = false;
            this.barButtons.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNew,
            this.btnSymbolSearch,
            this.btnSlideShow,
            this.btnSlideShowFaster,
            this.btnSlideShowSlower,
            this.btnDynamicWatchlist,
            this.btnNewsWatch});
            this.barButtons.Location = new System.Drawing.Point(0, 0);
            this.barButtons.Name = "barButtons";
            this.barButtons.RoundCorners = false;
            this.barButtons.Size = new System.Drawing.Size(280, 25);
            this.barButtons.Stretch = true;
            this.barButtons.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.barButtons.TabIndex = 0;
            this.barButtons.TabStop = false;
            this.barButtons.Text = "Symbol List Options";
            // 
            // toolbarIcons
            // 
            this.toolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarIcons.ImageStream")));
            this.toolbarIcons.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.toolbarIcons.Images.SetKeyName(0, "");
            this.toolbarIcons.Images.SetKeyName(1, "");
            this.toolbarIcons.Images.SetKeyName(2, "");
            this.toolbarIcons.Images.SetKeyName(3, "");
            this.toolbarIcons.Images.SetKeyName(4, "");
            this.toolbarIcons.Images.SetKeyName(5, "");
            this.toolbarIcons.Images.SetKeyName(6, "");
            this.toolbarIcons.Images.SetKeyName(7, "");
            this.toolbarIcons.Images.SetKeyName(8, "Portfolio.ico");
            this.toolbarIcons.Images.SetKeyName(9, "newsWatch.png");
            this.toolbarIcons.Images.SetKeyName(10, "watchlistIcon.png");
            // 
            // btnNew
            // 
            this.btnNew.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNew.ImageIndex = 0;
            this.btnNew.Name = "btnNew";
            this.btnNew.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.btnNewWatchList,
            this.btnNewPortfolio,
            this.btnNewFolder});
            this.btnNew.Text = "New";
            this.btnNew.Tooltip = "New WatchList";
            this.btnNew.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewWatchList
            // 
            this.btnNewWatchList.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewWatchList.ImageIndex = 0;
            this.btnNewWatchList.Name = "btnNewWatchList";
            this.btnNewWatchList.Text = "WatchList";
            this.btnNewWatchList.Tooltip = "New WatchList";
            this.btnNewWatchList.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewPortfolio
            // 
            this.btnNewPortfolio.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewPortfolio.ImageIndex = 8;
            this.btnNewPortfolio.Name = "btnNewPortfolio";
            this.btnNewPortfolio.Text = "Portfolio";
            this.btnNewPortfolio.Tooltip = "New Portfolio";
            this.btnNewPortfolio.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewFolder.ImageIndex = 5;
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.Text = "Folder";
            this.btnNewFolder.Tooltip = "New Folder";
            this.btnNewFolder.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnSymbolSearch
            // 
            this.btnSymbolSearch.ImageIndex = 4;
            this.btnSymbolSearch.Name = "btnSymbolSearch";
            this.btnSymbolSearch.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.QuickSymbolSearch,
            this.WebSymbolSearch});
            this.btnSymbolSearch.Text = "Symbol Search";
            this.btnSymbolSearch.Tooltip = "Quick Symbol Search";
            this.btnSymbolSearch.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // QuickSymbolSearch
            // 
            this.QuickSymbolSearch.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.QuickSymbolSearch.ImageIndex = 4;
            this.QuickSymbolSearch.Name = "QuickSymbolSearch";
            this.QuickSymbolSearch.Text = "Quick Symbol Search ";
            this.QuickSymbolSearch.Tooltip = "Quick Symbol Search ";
            this.QuickSymbolSearch.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // WebSymbolSearch
            // 
            this.WebSymbolSearch.Name = "WebSymbolSearch";
            this.WebSymbolSearch.Text = "Online Symbol Search ";
            this.WebSymbolSearch.Tooltip = "Online Symbol Search";
            this.WebSymbolSearch.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnSlideShow
            // 
            this.btnSlideShow.BeginGroup = true;
            this.btnSlideShow.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnSlideShow.ImageIndex = 1;
            this.btnSlideShow.Name = "btnSlideShow";
            this.btnSlideShow.Text = "Slideshow";
            this.btnSlideShow.Tooltip = "Flip through securities in this group";
            this.btnSlideShow.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnSlideShowFaster
            // 
            this.btnSlideShowFaster.Enabled = false;
            this.btnSlideShowFaster.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnSlideShowFaster.ImageIndex = 2;
            this.btnSlideShowFaster.Name = "btnSlideShowFaster";
            this.btnSlideShowFaster.Text = "Faster";
            this.btnSlideShowFaster.Tooltip = "Flip through securities faster";
            this.btnSlideShowFaster.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnSlideShowSlower
            // 
            this.btnSlideShowSlower.Enabled = false;
            this.btnSlideShowSlower.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnSlideShowSlower.ImageIndex = 3;
            this.btnSlideShowSlower.Name = "btnSlideShowSlower";
            this.btnSlideShowSlower.Text = "Slower";
            this.btnSlideShowSlower.Tooltip = "Flip through securities slower";
            this.btnSlideShowSlower.Click += new System.EventHandler(this.DNB_ItemClick);
            // 
            // btnDynamicWatchlist
            // 
            this.btnDynamicWatchlist.BeginGroup = true;
            this.btnDynamicWatchlist.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnDynamicWatchlist.ImageIndex = 10;
            this.btnDynamicWatchlist.Name = "btnDynamicWatchlist";
            this.btnDynamicWatchlist.Text = "buttonItem1";
            this.btnDynamicWatchlist.Tooltip = "View Detailed WatchList";
            this.btnDynamicWatchlist.Click += new System.EventHandler(this.btnDynamicWatchlist_Click);
            // 
            // btnNewsWatch
            // 
            this.btnNewsWatch.ImageFixedSize = new System.Drawing.Size(16, 16);
            this.btnNewsWatch.ImageIndex = 9;
            this.btnNewsWatch.Name = "btnNewsWatch";
            this.btnNewsWatch.Text = "View NewsWatch";
            this.btnNewsWatch.Tooltip = "View NewsWatch";
            this.btnNewsWatch.Click += new System.EventHandler(this.btnNewsWatch_Click);
            // 
            // timerSlideShow
            // 
            this.timerSlideShow.Interval = 3000;
            this.timerSlideShow.Tick += new System.EventHandler(this.timerSlideShow_Tick);
            // 
            // timerExpand
            // 
            this.timerExpand.Interval = 1600;
            this.timerExpand.Tick += new System.EventHandler(this.timerExpand_Tick);
            // 
            // timerCollapse
            // 
            this.timerCollapse.Interval = 1600;
            this.timerCollapse.Tick += new System.EventHandler(this.timerCollapse_Tick);
            // 
            // barStatus
            // 
            this.barStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barStatus.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.barStatus.Images = this.toolbarIcons;
            this.barStatus.IsMaximized = false;
            this.barStatus.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.lblStatus,
            this.lblReadOnly});
            this.barStatus.ItemSpacing = 2;
            this.barStatus.Location = new System.Drawing.Point(0, 484);
            this.barStatus.Name = "barStatus";
            this.barStatus.Size = new System.Drawing.Size(280, 28);
            this.barStatus.Stretch = true;
            this.barStatus.TabIndex = 4;
            this.barStatus.TabStop = false;
            this.barStatus.Text = "Security Status";
            // 
            // lblStatus
            // 
            this.lblStatus.BorderType = DevComponents.DotNetBar.eBorderType.Sunken;
            this.lblStatus.CanCustomize = false;
            this.lblStatus.Height = 16;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.PaddingLeft = 2;
            this.lblStatus.Stretch = true;
            this.lblStatus.Text = "0 Securities";
            // 
            // lblReadOnly
            // 
            this.lblReadOnly.BorderType = DevComponents.DotNetBar.eBorderType.Sunken;
            this.lblReadOnly.CanCustomize = false;
            this.lblReadOnly.Name = "lblReadOnly";
            // 
            // SymbolManager
            // 
            this.Controls.Add(this.symbolGrid);
            this.Controls.Add(this.barStatus);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.barButtons);
            this.Name = "SymbolManager";
            this.Size = new System.Drawing.Size(280, 512);
            this.Resize += new System.EventHandler(this.SymbolManager_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barStatus)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

        #region - Public properties -
        public bool ListHasSymbols
        {
            get
            {
                // True only when the selected node maps to a group whose list has at least one
                // security; false for no selection, no group, or a null or empty list.
                TreeNode node = treeView.SelectedNode;
                if (node == null)
                    return false;
                else
                {
                    SecurityGroup sg = TreeHelper.GetGroup(node);
                    SecurityList list = null;
                    if (sg != null)
                        list = sg.GetSecurities();
                    return list != null && list.Count > 0;
                }
            }
        }

        /// <summary>
        /// True while the tree is this control's active child.
        /// </summary>
        public bool TreeInActive { get { return this.ActiveControl == treeView; } }

        public TreeNode WatchListNode { get { return _watchListNode; } }

        public TreeNode PortfolioWatchListNode { get { return _portfolioWatchListNode; } }

        public string SelectedNodePath
        {
            // Returns the selected node's FullPath, built with the tree's path separator, or ""
            // when nothing is selected.
            get
            {
                if (treeView != null && treeView.SelectedNode != null)
                    return treeView.SelectedNode.FullPath;
                else
                    return "";
            }
            // Searches each root in turn with FindNodeByFullPath, using a backslash as delimiter,
            // and stops at the first match. An empty value, or a path that matches no node, leaves
            // the selection unchanged.
            set
            {
                if (value == "")
                    return;

                TreeNode llNode = null;
                foreach (TreeNode lNode in treeView.Nodes)
                {
                    llNode = FindNodeByFullPath(lNode, value, "\\");
                    if (llNode != null)
                        break;
                }
                if (llNode != null)
                    treeView.SelectedNode = llNode;
            }
        }

        /// <summary>
        /// The slideshow needs a non-null, non-empty list and at most one selected row. Example:
        /// with two rows selected this is false, so AfterSelect and StopSlideShow disable the
        /// slideshow button.
        /// </summary>
        public bool CanSlideShow
        {
            get
            {
                return _gridData.SymbolList != null &&
                    _gridData.SymbolList.Count > 0 &&
                    symbolGrid.Selections.Count <= 1;
            }
        }

        /// <summary>
        /// SelectedRowsOnly is true only when more than one row is selected; export and watchlist
        /// creation then act on the selected rows and not on the whole list.
        /// </summary>
        public int GridSelectionCount { get { return symbolGrid.Selections.Count; } }
        public bool SymbolListHasFocus { get { return symbolGrid.Focused; } }
        public bool SelectedRowsOnly { get { return GridSelectionCount > 1; } }
        #endregion

        #region - Event handlers -
        #region - Popup menu -
        /// <summary>
        /// Adds securities to the WatchListGroup carried in the menu item's Tag. When the grid has
        /// focus, the selected rows are added and rows already in the list are skipped. When the
        /// tree has focus, the selected node's whole group is merged in. A comma-separated symbol
        /// string is built along the way for the dynamic watchlist refresh.
        /// </summary>
        private void AddToWatchList_ItemClick(ButtonItem item)
        {
            if (item.Tag == null || !(item.Tag is WatchListGroup))
                return;

            WatchListGroup group = (WatchListGroup)item.Tag;
            SecurityList list = group.GetSecurities();

            // Symbols added, joined with commas. firstTime suppresses the comma before the first
            // one; example: new AAA and BBB give "AAA,BBB".
            string symbol = "";
            bool firstTime = true;

            if (symbolGrid.Focused)
            {
                SecurityList selList = GetSelectedSymbols();
                if (selList.Count > 0 && item.Tag is WatchListGroup)
                {
                    // Only securities not already in the target list are added and named. Example:
                    // selecting AAA and BBB when BBB is already listed adds AAA and yields "AAA".
                    foreach (Security sec in selList)
                    {
                        if (!list.SecExists(sec))
                        {
                            if (firstTime)
                                firstTime = false;
                            else
                                symbol += ",";

                            symbol += sec.Symbol;
                            list.Add(sec);
                        }
                    }
                }
            }
            else if (treeView.Focused)
            {
                if (treeView.SelectedNode.Tag != null && treeView.SelectedNode.Tag is SecurityGroup)
                {
                    // The merge is delegated to AddMergeList. The loop below names every security
                    // of the source group in the symbol string, whether or not the merge added it.
                    list.AddMergeList(((SecurityGroup)treeView.SelectedNode.Tag).GetSecurities());
                    foreach (Security sec in ((SecurityGroup)treeView.SelectedNode.Tag).GetSecurities())
                    {
                        if (firstTime)
                            firstTime = false;
                        else
                            symbol += ",";

                        symbol += sec.Symbol;
                    }
                }
            }
            // The updated list is sorted and saved through the group. When neither control has
            // focus nothing is added, but the list is still sorted and saved, and the refresh gets
            // an empty symbol string.
            list.Sort();
            group.UpdateSymbolList(list);
            // handle add to watchlist when right click
            _appRoot.FormMDI.refreshDynamicWatchlist("add", symbol, group);
        }

        /// <summary>
        /// Menu colour items are named "Color…". "ColorNoColor" clears the colour, and every other
        /// item carries an ARGB int in its Tag. Only watchlist nodes are recoloured, and only the
        /// selected grid rows, when the grid has focus.
        /// </summary>
        private void ApplyColor(ButtonItem item)
        {
            if (!item.Name.StartsWith("Color"))
                return;

            //This is a way of checking if the context menu is Symbol Tree or Symbol Grid
            if (treeView.SelectedNode.Tag == null || !(treeView.SelectedNode.Tag is WatchListGroup))
                return;

            Color color = Color.Empty;
            if (item.Name != "ColorNoColor")
            {
                if (item.Tag == null || !(item.Tag is int))
                    return;

                // Example: a Tag of unchecked((int)0xFFFF0000) gives opaque red.
                color = Color.FromArgb((int)item.Tag);
            }

            WatchListGroup group = (WatchListGroup)treeView.SelectedNode.Tag;

            if (symbolGrid.Focused)
            {
                foreach (Security sec in GetSelectedSymbols())
                {
                    sec.DisplayColor = color;
                }
            }
            // The whole grid list is saved back, not just the changed rows. The grid is then
            // redrawn and the watchlist report row for this file is updated.
            group.UpdateSymbolList(_gridData.SymbolList);
            RefreshSymbolGrid();
            _UpdateRowOnWatchlistReport(group.PhysicalPath);
        }

        private void DNB_ItemClick(object sender, System.EventArgs e)
        {
            // Every toolbar button and sub-item is wired to this handler, so each one is
            // dispatched by its Name in ItemClick.
            ItemClick(sender as ButtonItem);
        }

        /// <summary>
        /// Keyboard path to the tree menu. For a node, it scrolls the node into view and anchors
        /// the menu 2 px in from the node's left edge, halfway down its height. Example: bounds at
        /// (40, 66) with height 20 give (42, 76) in tree coordinates before conversion to screen
        /// coordinates. For a null node a point is computed, but the overload returns before
        /// showing anything.
        /// </summary>
        private void ShowTreeContextMenu(TreeNode node)
        {
            if (node == null)
            {
                Point p = this.PointToScreen(this.treeView.Location);
                p.Offset(20, 20);
                ShowTreeContextMenu(node, p);
            }
            else
            {
                node.EnsureVisible();
                Point p = node.Bounds.Location;
                p.Offset(2, node.Bounds.Height / 2);
                p = this.treeView.PointToScreen(p);
                ShowTreeContextMenu(node, p);
            }
        }

        /// <summary>
        /// Sets the items of the main form's shared "PopupSymbolTree" menu for this node's group,
        /// then shows it. Most flags come from group.CanDoAction with an action name, and the
        /// SetItem* helpers add the "MdiSymMan" prefix to short names.
        /// </summary>
        private void ShowTreeContextMenu(TreeNode node, Point screenPoint)
        {
            // Resets the sort-item images first, so they match the grid even when the early return
            // below is taken.
            setSortItemsImageIndex();
            if (node == null)
                return;

            SecurityGroup group = TreeHelper.GetGroup(node);
            SecurityList secList = null;
            if (group != null)
                secList = group.GetSecurities();

            // Items that work on the node's securities are hidden or disabled when the group's
            // list is null or empty.
            bool groupHasSymbols = (secList != null && secList.Count > 0);
            SetItemVisible("MdiSymManAddSymbolsToChart", groupHasSymbols);
            // The watchlist grid and news views are hidden when the data source is MetaStock.
            SetItemVisible("ViewWatchlistNode", !(SourceManager.DataSource is MetaStockDataSource));
            SetItemVisible("ViewNewsWatchNode", !(SourceManager.DataSource is MetaStockDataSource));

            SetItemVisible("RenameNode", group.CanDoAction("Rename", null));
            SetItemVisible("DeleteNode", group.CanDoAction("Delete", true));
            // The three-argument overload asks CanDoAction with the item name itself, here
            // "Refresh", "NewFolder", "NewWatchList" and "NewPortfolio".
            SetItemVisible("Refresh", node, group);
            SetItemVisible("ExpandCollapse", node.Nodes.Count > 0);
            SetItemVisible("Email", true);
            SetItemVisible("NewFolder", node, group);
            SetItemVisible("NewWatchList", node, group);
            SetItemVisible("NewPortfolio", node, group);
            SetItemVisible("NodeProperties", group.CanDoAction("Properties", null));
            SetItemVisible("SortOrder", group.CanDoAction("Sort", null));
            SetItemVisible("GlobalSortByColor", group.CanDoAction("SortByColor", null));
            // The comment-sort item uses the same "SortByColor" permission as the colour sort.
            SetItemVisible("GlobalSortByComment", group.CanDoAction("SortByColor", null));

            SetItemText("ExpandCollapse", node.IsExpanded ? "Collapse" : "Expand");
            SetItemText("CreateAsWatchList", group is WatchListGroup ? "Copy WatchList" : "Create As WatchList");

            // SetItemEnabled adds no prefix, so these names are written in full with "MdiSymMan"
            // or "Global".
            SetItemEnabled("MdiSymManExport", groupHasSymbols);
            SetItemEnabled("GlobalCopy", groupHasSymbols);
            SetItemEnabled("GlobalCopySymbols", groupHasSymbols);
            // Creating a watchlist also needs a watchlist root in the tree, because
            // CreateWatchList places new lists under it.
            SetItemEnabled("GlobalCreateAsWatchList", groupHasSymbols && WatchListNode != null);
            SetItemEnabled("GlobalPopupAddToWatchList", groupHasSymbols);
            SetItemEnabled("MdiSymManDefaultGroup", group.CanDoAction("Scan", null));

            // Checked when the node's group is equivalent to the group stored as the default scan
            // group in preferences.
            SetItemChecked("DefaultGroup", group != null && group.Equivalent(Preferences.DefaultSecurityGroup as SecurityGroup));
            SetItemEnabled("CreateAsWatchList", groupHasSymbols);
            SetItemEnabled("MdiSymManViewWatchlistNode", groupHasSymbols);
            SetItemEnabled("MdiSymManViewNewsWatchNode", groupHasSymbols);
            SetItemToolTip("CreateAsWatchList", group is WatchListGroup ? "Copy WatchList" : "Create As WatchList");
            SetItemEnabled("MdiSymManEmail", group.CanDoAction("Email", null) && groupHasSymbols);

            _appRoot.FormMDI.ShowContextMenu("PopupSymbolTree", screenPoint);
        }

        /// <summary>
        /// Sets the shared "PopupSymbolList" menu from the current grid selection and the selected
        /// node's group, then shows it at the mouse position.
        /// </summary>
        private void ShowGridContextMenu()
        {
            SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
            setSortItemsImageIndex();

            // Both flags describe the current selection. Colour choice below is offered only when
            // every selected row is a real security and at least one exists.
            bool hasNonEmptySec = GetSelectedSymbols().HasNonEmptySecurity();
            bool hasEmptySec = GetSelectedSymbols().HasEmptySecurity();
            bool multipleSelection = symbolGrid.Selections.Count > 1;

            SetItemVisible("GlobalCreateAsWatchList", true);
            SetItemVisible("GlobalPopupAddToWatchList", true);
            SetItemVisible("GlobalCopy", true);
            SetItemVisible("GlobalCopySymbols", true);
            SetItemVisible("Export", true);
            // Editing and deleting items are hidden when the grid is read-only, which AfterSelect
            // sets from the group's "EditSymbols" permission.
            SetItemVisible("EditSymbol", !symbolGrid.View.ReadOnly);
            SetItemVisible("DeleteSymbol", !symbolGrid.View.ReadOnly);
            SetItemVisible("GlobalPopupSelectColor", !symbolGrid.View.ReadOnly && !hasEmptySec && hasNonEmptySec);
            // Adding symbols to the chart from the grid is shown only when more than one row is
            // selected.
            SetItemVisible("MdiSymManAddSymbolsToChartViaGrid", multipleSelection);

            if (group != null)
            {
                SetItemVisible("SortOrder", group.CanDoAction("Sort", null));
                SetItemVisible("GlobalSortByColor", group.CanDoAction("SortByColor", null));
                SetItemVisible("GlobalSortByComment", group.CanDoAction("SortByColor", null));
            }

            SetItemEnabled("GlobalCreateAsWatchList", hasNonEmptySec);
            SetItemEnabled("GlobalPopupAddToWatchList", hasNonEmptySec);
            SetItemEnabled("GlobalCopy", hasNonEmptySec);
            SetItemEnabled("GlobalCopySymbols", hasNonEmptySec);
            SetItemEnabled("MdiSymManExport", hasNonEmptySec);
            // Editing works on one cell, so it is disabled as soon as several rows are selected.
            SetItemEnabled("MdiSymManEditSymbol", !multipleSelection);
            SetItemEnabled("MdiSymManDeleteSymbol", hasNonEmptySec);
            // The slideshow menu item mirrors the toolbar button's enabled and checked state.
            SetItemEnabled("MdiSymManSlideShow", btnSlideShow.Enabled);
            SetItemChecked("MdiSymManSlideShow", btnSlideShow.Checked);

            // Nothing is shown when the main form's context bar has no "PopupSymbolList" item.
            if (_appRoot.FormMDI.ContextMenuBar.Items.IndexOf("PopupSymbolList") < 0)
                return;

            _appRoot.FormMDI.ShowContextMenu("PopupSymbolList", Control.MousePosition);
        }

        /// <summary>
        /// Shown after a right-button drop. Move is offered only when the Move bit is set in both
        /// the current effect and the allowed effects. Example: effect Copy with allowed Copy|Move
        /// masks to Copy, so "Move here" is disabled.
        /// </summary>
        private void ShowDragDropOptionContextMenu(DragEventArgs e)
        {
            if (e != null)
            {
                SetItemEnabled("MdiPopupMoveHere", ((e.Effect & e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move));
                _appRoot.FormMDI.ShowContextMenu("PopupDragDropOption", Control.MousePosition);
            }
        }

        /// <summary>
        /// The snapshot is taken before the selection is restored, because the hovered drop target
        /// is still the selected node at this point. Then all drag state is reset, as in DragLeave.
        /// </summary>
        public void DragDropOptionContextMenuClosed()
        {
            _treeDragDropInfo = new TreeDragDropInfo(_selectedBeforeDrag, treeView.SelectedNode, _dragEventArgs);
            _dragDropMode = false;
            treeView.SelectedNode = _selectedBeforeDrag;
            _dragDropKeyState = 0;
            _dragEventArgs = null;
        }

        /// <summary>
        /// Example: 1 gives "1 Security"; 0 or a null list gives "0 Securities".
        /// </summary>
        public void UpdateStatusBar()
        {
            int n = _gridData.SymbolList == null ? 0 : _gridData.SymbolList.Count;
            lblStatus.Text = n == 1 ? "1 Security" : n.ToString() + " Securities";
            if (BelbeNix.Common.Utils.dpiScale > 1)
            {
                // Icon 7 marks a read-only list and icon 6 an editable one. On high DPI the image
                // is taken from the resized list and assigned directly.
                int imageIndex = symbolGrid.View.ReadOnly ? 7 : 6;
                lblReadOnly.Image = toolbarIcons.Images[imageIndex];
            }
            else
            {
                lblReadOnly.ImageIndex = symbolGrid.View.ReadOnly ? 7 : 6;
            }
            lblReadOnly.Enabled = !symbolGrid.View.ReadOnly;
            lblReadOnly.Tooltip = symbolGrid.View.ReadOnly ? "Non-editable list" : "Editable list";
        }
        #endregion

        #region - Helpers -
        /// <summary>
        /// The node argument is not used; the item name doubles as the CanDoAction action key.
        /// </summary>
        private void SetItemVisible(string name, System.Windows.Forms.TreeNode node, SecurityGroup group)
        {
            SetItemVisible(name, group.CanDoAction(name, null));
        }

        /// <summary>
        /// Name rule shared by the Visible, Checked, Text and ToolTip helpers. "RenameNode" becomes
        /// "MdiSymManRenameNode", while "GlobalCopy" and "MdiSymManExport" pass through unchanged.
        /// </summary>
        private void SetItemVisible(string name, bool value)
        {
            if (!name.StartsWith("MdiSymMan"))
                name = name.StartsWith("Global") ? name : "MdiSymMan" + name;
            _appRoot.FormMDI.SetItemVisible(name, value);
        }

        private void SetItemChecked(string name, bool value)
        {
            if (!name.StartsWith("MdiSymMan"))
                name = name.StartsWith("Global") ? name : "MdiSymMan" + name;
            _appRoot.FormMDI.SetItemChecked(name, value);
        }

        private void SetItemText(string name, string value)
        {
            if (!name.StartsWith("MdiSymMan"))
                name = name.StartsWith("Global") ? name : "MdiSymMan" + name;
            _appRoot.FormMDI.SetItemText(name, value);
        }

        private void SetItemToolTip(string name, string value)
        {
            if (!name.StartsWith("MdiSymMan"))
                name = name.StartsWith("Global") ? name : "MdiSymMan" + name;
            _appRoot.FormMDI.SetItemToolTip(name, value);
        }

        /// <summary>
        /// Unlike the helpers above, the image and enable helpers pass names through unchanged, so
        /// callers must give full item names.
        /// </summary>
        private void SetItemImageIndex(string name, int imageIndex)
        {
            _appRoot.FormMDI.SetItemImageIndex(name, imageIndex);
        }

        private void SetItemEnabled(string name, bool value)
        {
            _appRoot.FormMDI.SetItemEnabled(name, value);
        }
        #endregion
        /// <summary>
        /// Records the expansion in the collapse table unless restoreExpandCollapseNodes is
        /// expanding nodes itself, then lets the group handle the expansion through OnExpandNode.
        /// </summary>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            SecurityGroup group = TreeHelper.GetGroup(e.Node);
            if (DoUpdateCollapseTable)
            {
                updateCollapseTable(e.Node);
            }

            if (group != null)
                group.OnExpandNode(e.Node);
        }

        /// <summary>
        /// Joins node texts from the node up to its root with "_", node first. Example: "Tech"
        /// under "Watch Lists" gives "Tech_Watch Lists". A root node returns "", so roots are never
        /// recorded.
        /// </summary>
        private string getNameFromNode(TreeNode node)
        {
            TreeNode tmpNode = node;
            string NodeName = "";

            // Don't save the root node...
            if (tmpNode.Parent != null)
            {
                while (tmpNode != null)
                {
                    if (NodeName.Length > 0)
                        NodeName += "_";
                    NodeName += tmpNode.Text;
                    if (tmpNode.Parent == null)
                        break;
                    tmpNode = tmpNode.Parent;
                }
            }
            return NodeName;
        }

        /// <summary>
        /// Runs before the expand or collapse takes effect, so IsExpanded still shows the old
        /// state. A node that is expanded now is about to collapse and its name is removed; a
        /// collapsed one is about to expand and its name is added. The Set for the current GroupBy
        /// key is created the first time it is needed.
        /// </summary>
        private void updateCollapseTable(TreeNode node)
        {
            BelbeNix.Collections.Set NodeSet;
            NodeSet = (Collections.Set)_expandedFolders[GroupBy];

            if (NodeSet == null)
            {
                _expandedFolders.Add(GroupBy, new BelbeNix.Collections.Set());
                NodeSet = (Collections.Set)_expandedFolders[GroupBy];
            }

            string NodeName = getNameFromNode(node);

            if (node.IsExpanded)
            {
                NodeSet.Remove(NodeName);
            }
            else
            {
                if ((!NodeSet.Contains(node)) && (NodeName.Length > 0))
                    NodeSet.Add(NodeName, node);
            }
            DoUpdateCollapseTable = true;
        }

        /// <summary>
        /// Cleared by restoreExpandCollapseNodes around its own Expand calls, so restoring a saved
        /// layout does not write the same names back into the table.
        /// </summary>
        private bool DoUpdateCollapseTable = true;
        /// <summary>
        /// Key into _expandedFolders; nothing here changes it from "watchlist".
        /// </summary>
        private string GroupBy = "watchlist";

        /// <summary>
        /// Walks the tree depth-first and expands each node whose joined name is in the saved set.
        /// It descends into every child collection, whether or not the parent was expanded.
        /// </summary>
        private void restoreExpandCollapseNodes(TreeNodeCollection nodes, Collections.Set expand)
        {
            foreach (TreeNode node in nodes)
            {
                string NodeName = getNameFromNode(node);
                if (NodeName.Length > 0 && expand.Contains(NodeName))
                {
                    DoUpdateCollapseTable = false;
                    node.Expand();
                }
                if (node.Nodes.Count > 0)
                    restoreExpandCollapseNodes(node.Nodes, expand);
            }
            DoUpdateCollapseTable = true;
        }

        /// <summary>
        /// Does nothing when no set has been stored for the current GroupBy key.
        /// </summary>
        private void restorExpandCollapse()
        {
            BelbeNix.Collections.Set NodeSet;
            NodeSet = (Collections.Set)_expandedFolders[GroupBy];

            if (NodeSet != null)
                restoreExpandCollapseNodes(treeView.Nodes, NodeSet);
        }

        /// <summary>
        /// Runs before any tree selection change: stops the slideshow and leaves the grid editor
        /// before the grid's contents are replaced.
        /// </summary>
        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            StopSlideShow();
            symbolGrid.LeaveEditor();
        }

        /// <summary>
        /// Node painted with highlight colours by treeView_Validating. AfterSelect resets its
        /// colours to the tree's own.
        /// </summary>
        public TreeNode previousSelectedNode = null;
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Ignored during a drag, where the selection only marks the hovered target, and while
            // BuildSymbolTree clears nodes.
            if (_dragDropMode || _supressTreeSelectionChanged)
                return;

            if (e.Node != null)
            {
                // A group node refills the grid with a wait cursor, and the grid becomes read-only
                // unless the group allows "EditSymbols". Any other node clears the grid and makes
                // it read-only.
                if (e.Node.Tag is SecurityGroup)
                {
                    treeView.Cursor = Cursors.WaitCursor;
                    PopulateSymbolGrid((SecurityGroup)e.Node.Tag);
                    treeView.Cursor = Cursors.Default;
                    symbolGrid.View.ReadOnly = !TreeHelper.GetGroup(e.Node).CanDoAction("EditSymbols", null);
                }
                else
                {
                    _gridData.SymbolList = null;
                    symbolGrid.View.ReadOnly = true;
                }
                UpdateStatusBar();
                // The grid selection is cleared, and the slideshow, dynamic watchlist and news
                // buttons follow CanSlideShow for the new list. The node's path is saved for
                // RebuildEntireTree and for layout saving.
                symbolGrid.Selection = Grid.NoSelection;
                btnSlideShow.Enabled = CanSlideShow;
                btnDynamicWatchlist.Enabled = CanSlideShow;
                btnNewsWatch.Enabled = CanSlideShow;
                _previousSelectedNodePath = TreeUtils.GetNodePath(treeView.SelectedNode);
            }

            // Clean up the highlighted background color of the currently selected node
            if (previousSelectedNode != null)
            {
                previousSelectedNode.BackColor = treeView.BackColor;
                previousSelectedNode.ForeColor = treeView.ForeColor;
            }

            // open portfolio without double clicking
            if (treeView.SelectedNode.Nodes.Count == 0)
            {
                SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
                if (group is PortfolioWatchListGroup)
                {
                    if (!_selectedNodeAfterRebuildEntireTree)
                    {
                        PopupPortfolioManager((PortfolioWatchListGroup)group, false);
                        return;
                    }
                    _selectedNodeAfterRebuildEntireTree = false;

                }
            }
        }

        /// <summary>
        /// Label editing is allowed only for nodes whose group permits "Rename"; nodes without a
        /// group are never editable.
        /// </summary>
        private void treeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            SecurityGroup group = TreeHelper.GetGroup(e.Node);
            if (group != null)
            {
                bool ok = group.CanDoAction("Rename", null);
                e.CancelEdit = !ok;
            }
            else
                e.CancelEdit = true;
        }

        /// <summary>
        /// e.Label is null when the user cancels the edit. Otherwise the rename goes through the
        /// group's "Rename" action, and portfolio groups are refreshed afterwards.
        /// </summary>
        private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                string nodeOldName = e.Node.Name;

                SecurityGroup group = TreeHelper.GetGroup(e.Node);
                TreeHelper.GetGroup(e.Node).DoAction(e.Node, "Rename", e.Label);
                if (group is PortfolioWatchListGroup)
                {
                    group.DoAction(e.Node, "Refresh", null);
                }

                // Refresh selected node path in case of rename of selected node for save layout purpose
                if (_previousSelectedNodePath != ""
                    && TreeUtils.FindNodeByPath(treeView, _previousSelectedNodePath) == e.Node
                    && _previousSelectedNodePath.EndsWith(e.Node.Text))
                {
                    // Get latest name for the node
                    int index = _previousSelectedNodePath.LastIndexOf(e.Node.Text);
                    _previousSelectedNodePath = _previousSelectedNodePath.Remove(index, e.Node.Text.Length);
                    _previousSelectedNodePath = _previousSelectedNodePath.Insert(index, e.Label);
                }

                // Compares the node's Name property, not its Text, with the new label. When they
                // differ and the watchlist report window exists,
                // ManageThreadWatchlistForSymbol(true) is called on the main form.
                if (nodeOldName != e.Label)
                {
                    if (_appRoot.FormMDI._WatchListReportWindow != null)
                    {
                        _appRoot.FormMDI.ManageThreadWatchlistForSymbol(true);
                    }
                }
            }

            // Keeps the edited node selected after the rename.
            treeView.SelectedNode = e.Node;
        }

        private void treeView_MouseUp(object sender, MouseEventArgs e)
        {
            // The custom tree decides through CanShowContextMenu whether this mouse-up opens a
            // menu. The node under the pointer is selected first, so the menu describes that node.
            if (treeView.CanShowContextMenu)
            {
                TreeNode node = treeView.GetNodeAt(e.X, e.Y);
                if (node != null)
                {
                    treeView.SelectedNode = node;
                    ShowTreeContextMenu(node, Control.MousePosition);
                }
            }
        }

        /// <summary>
        /// Runs the selected group's "Refresh" action; nothing happens when the selected node has
        /// no group.
        /// </summary>
        public void refreshSecList()
        {
            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = TreeHelper.GetGroup(node);
            if (group == null)
                return;

            group.DoAction(node, "Refresh", null);
        }

        private void treeView_KeyDown(object sender, KeyEventArgs e)
        {
            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = TreeHelper.GetGroup(node);
            if (group == null)
                return;

            // Keys handled while a group node is selected: Delete asks for confirmation and
            // Shift+Delete deletes without asking; F2 renames and F5 refreshes, each only if
            // allowed; Alt+Enter opens properties; the Apps key or Shift+F10 opens the menu; Space
            // toggles the slideshow; numpad + and - zoom the selected chart.
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
                    {
                        // The third argument is the prompt flag, true only when no modifier is
                        // held.
                        DeleteNode(group, node, e.Modifiers == Keys.None);
                        e.Handled = true;
                        return;
                    }
                    break;
                case Keys.F2:
                    if (e.Modifiers == Keys.None && group.CanDoAction("Rename", null))
                    {
                        node.BeginEdit();
                        e.Handled = true;
                        return;
                    }
                    break;
                case Keys.F5:
                    if (e.Modifiers == Keys.None && group.CanDoAction("Refresh", null))
                    {
                        group.DoAction(node, "Refresh", null);
                        e.Handled = true;
                        return;
                    }
                    break;
                case Keys.Enter:
                    if (e.Modifiers == Keys.Alt)
                    {
                        group.DoAction(node, "Properties", null);
                        e.Handled = true;
                        return;
                    }
                    break;
                case Keys.Apps:
                case Keys.F10:
                    // Apps needs no modifier, while F10 opens the menu only together with Shift; a
                    // plain F10 falls through to break.
                    if (e.KeyCode == Keys.Apps || e.Modifiers == Keys.Shift)
                    {
                        ShowTreeContextMenu(node);
                        e.Handled = true;
                        return;
                    }
                    break;
                case Keys.Space:
                    ToggleSlideShow();
                    break;
                case Keys.Add:
                    if (_appRoot.SelectedChart != null)
                    {
                        _appRoot.SelectedChart.TimeAxis.ZoomIn();
                    }
                    break;
                case Keys.Subtract:
                    if (_appRoot.SelectedChart != null)
                    {
                        _appRoot.SelectedChart.TimeAxis.ZoomOut();
                    }
                    break;

            }
        }

        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            // Only leaf nodes react. A portfolio opens the portfolio manager; any other group
            // opens the detailed watchlist window if it permits "DynamicWatchlist".
            if (treeView.SelectedNode.Nodes.Count == 0)
            {
                SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
                if (group is PortfolioWatchListGroup)
                {
                    PopupPortfolioManager((PortfolioWatchListGroup)group, false);
                    return;
                }
                if (group.CanDoAction("DynamicWatchlist", null))
                {
                    showDynamicWatchlist();
                }
            }
        }

        /// <summary>
        /// Brings forward an open WatchlistGridView whose watchlistName equals the group's name,
        /// and restores it if minimized. When none matches, it opens a new window through
        /// btnDynamicWatchlist_Click. Matching is by name, so two groups with the same name share
        /// one window.
        /// </summary>
        public void showDynamicWatchlist()
        {
            bool selectNode = true;
            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = node == null ? null : TreeHelper.GetGroup(node);
            foreach (Form child in _appRoot.FormMDI.MdiChildrenEx)
            {
                if (child is BellaTor.WatchlistGridView)
                {
                    BellaTor.WatchlistGridView window = (BellaTor.WatchlistGridView)child;
                    if (window.watchlistName == group.Name)
                    {
                        AppRoot.Root.FormMDI.SelectForm(window);
                        if (window.WindowState == FormWindowState.Minimized)
                        {
                            window.WindowState = FormWindowState.Normal;
                        }
                        selectNode = false;
                        break;
                    }
                }
            }
            if (selectNode)
            {
                btnDynamicWatchlist_Click(null, null);
            }
        }

        private void DeleteNode(SecurityGroup sg, TreeNode node, bool prompt)
        {
            // The next selection is picked before deleting, because the node leaves the tree: next
            // sibling, else previous sibling, else parent.
            TreeNode nextNode = (node.NextNode != null ? node.NextNode : node.PrevNode);
            if (nextNode == null)
                nextNode = node.Parent;

            sg.DoAction(node, "Delete", prompt);

            // A node still attached to a tree was not deleted (for example, the prompt was
            // declined), so the selection stays unchanged.
            if (node.TreeView == null && nextNode != null)
            {
                treeView.SelectedNode = nextNode;
            }

            // Close the portfolio manager when the portfolio folder becomes selected
            if (treeView.SelectedNode == _portfolioWatchListNode)
            {
                ClosePortfolioManager();
            }
        }
        #endregion

        #region - Grid event handlers -
        /// <summary>
        /// Stops the slideshow and makes sure a chart can receive the symbol, then sends the
        /// focused row's security to the symbol bar. Blank symbols, and the security already shown,
        /// are skipped.
        /// </summary>
        private void symbolGrid_DoubleClick(object sender, EventArgs e)
        {
            StopSlideShow();
            EnsureSymbolTargetReady();

            Security security = GetSelectedSymbolName();
            if (security != null && security.Symbol.Trim() != "" &&
                !security.Equals(_appRoot.FormMDI.SymbolBarSecurity))
            {
                _appRoot.FormMDI.SetSymbol(security);
            }
        }

        private void symbolGrid_SelectionChanged(object sender, System.EventArgs e)
        {
            StopSlideShow();
            // A mouse selection is put off until mouse-up, so starting a row drag does not switch
            // the chart. Keyboard selections, and direct calls from DeleteSelectedRows, change the
            // symbol at once.
            if (symbolGrid.mouseSelection)
            {
                changeSymbolWhenMouseUp = true;
                symbolGrid.mouseSelection = false;
                return;
            }

            Security security = GetSelectedSymbolName();
            if (security != null && security.Symbol.Trim() != "" &&
                !security.Equals(_appRoot.FormMDI.SymbolBarSecurity))
            {
                _appRoot.FormMDI.SetSymbol(security);
            }
        }

        private void symbolGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifiers, so Delete, Space, + and - act here only when pressed
            // without modifiers.
            if (e.KeyData == Keys.Delete)
            {
                DeleteSelectedRows();
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Space)
            {
                ToggleSlideShow();
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Add && _appRoot.SelectedChart != null)
            {
                _appRoot.SelectedChart.TimeAxis.ZoomIn();
            }
            else if (e.KeyData == Keys.Subtract && _appRoot.SelectedChart != null)
            {
                _appRoot.SelectedChart.TimeAxis.ZoomOut();
            }
            else if (e.Shift && e.Control && e.KeyCode == Keys.A)
            {
                // Ctrl+Shift+A is tested before the colour keys and hands selection to the grid's
                // SelectByBaselineObject.
                symbolGrid.SelectByBaselineObject();
            }
            else if (
                (e.Control && (e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D7)) || (e.KeyCode >= Keys.NumPad1 && e.KeyCode <= Keys.NumPad7)
                )
            {
                // Colour shortcuts: digits 1 to 7 with Ctrl, or numpad 1 to 7 with no modifier
                // test. Key 1 clears the colour, and keys 2 to 7 use _appRoot.ColorList entries 0
                // to 5; example: Ctrl+4 uses ColorList[2]. They act only on watchlist nodes.
                bool watchList = treeView.SelectedNode.Tag is WatchListGroup ? true : false;

                Color color = Color.Empty;
                switch (e.KeyCode)
                {
                    case Keys.D1:
                    case Keys.NumPad1:
                        color = Color.Empty;
                        break;
                    case Keys.D2:
                    case Keys.NumPad2:
                        color = Color.FromArgb((int)_appRoot.ColorList[0]);
                        break;
                    case Keys.D3:
                    case Keys.NumPad3:
                        color = Color.FromArgb((int)_appRoot.ColorList[1]);
                        break;
                    case Keys.D4:
                    case Keys.NumPad4:
                        color = Color.FromArgb((int)_appRoot.ColorList[2]);
                        break;
                    case Keys.D5:
                    case Keys.NumPad5:
                        color = Color.FromArgb((int)_appRoot.ColorList[3]);
                        break;
                    case Keys.D6:
                    case Keys.NumPad6:
                        color = Color.FromArgb((int)_appRoot.ColorList[4]);
                        break;
                    case Keys.D7:
                    case Keys.NumPad7:
                        color = Color.FromArgb((int)_appRoot.ColorList[5]);
                        break;
                }

                // Selected rows are recoloured only when the grid has focus. The whole list is
                // then saved, the grid redrawn and the report row updated.
                if (watchList)
                {
                    if (symbolGrid.Focused)
                    {
                        foreach (Security sec in GetSelectedSymbols())
                        {
                            sec.DisplayColor = color;
                        }
                    }

                    WatchListGroup w = (WatchListGroup)treeView.SelectedNode.Tag;
                    w.UpdateSymbolList(_gridData.SymbolList);

                    RefreshSymbolGrid();
                    _UpdateRowOnWatchlistReport(w.PhysicalPath);
                }
            }
        }

        /// <summary>
        /// Updates the watchlist report only while that window exists and is visible. Its row key
        /// is the physical path with the watchlist folder prefix and every ".wl" removed. Example:
        /// "&lt;WatchListPath&gt;\Tech\Chips.wl" gives "Tech\Chips", and the full path is passed
        /// too.
        /// </summary>
        private void _UpdateRowOnWatchlistReport(string physicalPath)
        {
            if (_appRoot.FormMDI._WatchListReportWindow != null && _appRoot.FormMDI._WatchListReportWindow.Visible)
            {
                string __watchListPhysicalPath = physicalPath;
                string watchListPhysicalPath = __watchListPhysicalPath.Replace(Preferences.WatchListPath + "\\", "")
                                                                        .Replace(".wl", "");
                _appRoot.FormMDI._WatchListReportWindow.UpdateRow(watchListPhysicalPath, __watchListPhysicalPath);
            }
        }
        /// <summary>
        /// Raised by the grid data after a user edit. The edited list is saved through the group's
        /// "EditSymbols" action, and the event's action and symbol are passed to the dynamic
        /// watchlist refresh; watchlists also update their report row.
        /// </summary>
        private void _gridData_EditByUser(object sender, EditByUserEventArgs e)
        {
            TreeNode node = treeView.SelectedNode;

            SecurityGroup group = TreeHelper.GetGroup(node);

            if (group != null)
            {
                group.DoAction(node, "EditSymbols", _gridData.SymbolList);
                _appRoot.FormMDI.refreshDynamicWatchlist(e.action, e.symbol, group);

                if (group is WatchListGroup)
                {
                    _UpdateRowOnWatchlistReport(((WatchListGroup)group).PhysicalPath);
                }
            }
        }
        #endregion

        #region - Helpers -
        private void symbolGrid_MouseUp(object sender, MouseEventArgs e)
        {
            // A right click needs a loaded list. It stores the focused row's security as the main
            // form's pending security and then shows the grid menu.
            StopSlideShow();
            if (e.Button == MouseButtons.Right)
            {
                if (_gridData.SymbolList == null)
                    return;

                Security security = GetSelectedSymbolName();
                if (security != null && security.Symbol.Trim() != "")
                    _appRoot.FormMDI.PendingSecurity = security;

                ShowGridContextMenu();
            }

            // Applies the symbol change put off by SelectionChanged, but only when exactly one row
            // is selected. The flag is cleared whatever happens.
            if (changeSymbolWhenMouseUp && symbolGrid.Selections.Count == 1)
            {
                Security security = GetSelectedSymbolName();
                if (security != null && security.Symbol.Trim() != "" &&
                !security.Equals(_appRoot.FormMDI.SymbolBarSecurity))
                {
                    _appRoot.FormMDI.SetSymbol(security);
                }
            }

            changeSymbolWhenMouseUp = false;
        }

        /// <summary>
        /// Returns the security of the focus row, Selection.Y, or null when there is none.
        /// </summary>
        private Security GetSelectedSymbolName()
        {
            return GetRowSecurity(symbolGrid.Selection.Y);
        }

        /// <summary>
        /// Selections holds view row indexes as strings. Rows without a security are skipped, and
        /// the rest are joined with commas in Selections order. Example: rows "0" and "2" holding
        /// AAA and CCC give "AAA,CCC".
        /// </summary>
        public string getSelectedSymbolsStr()
        {
            string symbols = "";
            string separator = "";

            foreach (string strRow in symbolGrid.Selections)
            {
                int row = int.Parse(strRow);
                Security sec = GetRowSecurity(row);
                if (sec == null)
                    continue;
                symbols = symbols + separator + sec.Symbol;
                if (separator.Length == 0)
                    separator = ",";
            }

            return symbols;
        }

        /// <summary>
        /// Same walk as getSelectedSymbolsStr, but collects the Security objects into a new list.
        /// An empty selection gives an empty list.
        /// </summary>
        private SecurityList GetSelectedSymbols()
        {
            SecurityList selList = new SecurityList();

            foreach (string strRow in symbolGrid.Selections)
            {
                int row = int.Parse(strRow);
                Security sec = GetRowSecurity(row);
                if (sec != null)
                    selList.Add(sec);
            }
            return selList;
        }

        /// <summary>
        /// Maps a view row through View.DataRow, which accounts for sorting, to an index into
        /// SymbolList. Negative rows and data rows outside the list give null. SymbolList must be
        /// non-null when row is 0 or more.
        /// </summary>
        private Security GetRowSecurity(int row)
        {
            if (row < 0)
                return null;

            int dataRow = symbolGrid.View.DataRow(row);

            if (dataRow < 0 || dataRow >= _gridData.SymbolList.Count)
                return null;

            return _gridData.SymbolList[dataRow];
        }
        #endregion

        /// <summary>
        /// Draws each cell itself and marks it handled. Text is skipped while the cell is being
        /// edited, and in the view column that shows data column 0 the row's security also draws
        /// its tag over the cell.
        /// </summary>
        private void symbolGrid_PaintCell(object sender, PaintCellEventArgs e)
        {
            e.DrawBackground();
            if (!symbolGrid.IsBeingEdited(e.Row, e.Column))
                e.DrawText(e.Text);
            if (e.Column == symbolGrid.View.ViewCol(0))
            {
                Security sec = GetRowSecurity(e.Row);
                if (sec != null)
                    sec.DrawTag(e.Graphics, e.Bounds);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Saves the grid's current sort as the watchlist's SecuritySortRule. A SecurityComparer
        /// supplies its own rule; otherwise column 1 means name, 2 comment and -1 colour. Any other
        /// column, including the symbol column 0, leaves the rule at the enum's zero value.
        /// </summary>
        private void symbolGrid_SortInfoChanged(object server, EventArgs e)
        {
            SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
            if (group is WatchListGroup)
            {
                SortRule rule = 0;
                if (symbolGrid.View.DataComparer is SecurityComparer)
                {
                    rule = ((SecurityComparer)symbolGrid.View.DataComparer).SecuritySortRule;
                }
                else if (symbolGrid.View.RealSortColumn == 1)
                {
                    rule = SortRule.ByName;
                }
                else if (symbolGrid.View.RealSortColumn == 2)
                {
                    rule = SortRule.ByComment;
                }
                else if (symbolGrid.View.RealSortColumn == -1)
                {
                    rule = SortRule.ByColor;
                }
                ((WatchListGroup)group).SecuritySortRule = rule;
            }
        }

        /// <summary>
        /// Clears the image on all four sort items, then marks the item for the current real sort
        /// column. The image is 206 for ascending and 207 for any other direction; column -1 stands
        /// for the colour sort.
        /// </summary>
        private void setSortItemsImageIndex()
        {
            SetItemImageIndex("GlobalSortBySymbol", -1);
            SetItemImageIndex("GlobalSortByName", -1);
            SetItemImageIndex("GlobalSortByColor", -1);
            SetItemImageIndex("GlobalSortByComment", -1);

            int imageIndex = 206;
            if (symbolGrid.SortDirection != SortDirection.Ascending)
                imageIndex = 207;

            switch (symbolGrid.View.RealSortColumn)
            {
                case 0:
                    SetItemImageIndex("GlobalSortBySymbol", imageIndex);
                    break;
                case 1:
                    SetItemImageIndex("GlobalSortByName", imageIndex);
                    break;
                case -1:
                    SetItemImageIndex("GlobalSortByColor", imageIndex);
                    break;
                case 2:
                    SetItemImageIndex("GlobalSortByComment", imageIndex);
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless the selected node's group allows "Sort". Choosing the column that is
        /// already sorted flips its direction, and choosing another column sorts it ascending. The
        /// rule is saved on watchlist groups.
        /// </summary>
        private void ChangeSortInfo(SortRule rule)
        {
            if (!(treeView.SelectedNode.Tag is SecurityGroup) || !(((SecurityGroup)treeView.SelectedNode.Tag).CanDoAction("Sort", null)))
                return;

            bool reverseSortDirection = false;
            if (rule == SortRule.BySymbol)
            {
                if (symbolGrid.View.RealSortColumn == 0)
                {
                    reverseSortDirection = true;
                }
                else
                {
                    symbolGrid.View.RealSortColumn = 0;
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
            }
            else if (rule == SortRule.ByName)
            {
                if (symbolGrid.View.RealSortColumn == 1)
                {
                    reverseSortDirection = true;
                }
                else
                {
                    symbolGrid.View.RealSortColumn = 1;
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
            }
            else if (rule == SortRule.ByColor)
            {
                // The colour sort uses a SecurityComparer on ColorList rather than a column. It
                // becomes ascending when the grid has a sort column or the current colour comparer
                // is descending, and descending otherwise.
                SortDirection secSortDir = 0;
                if (symbolGrid.View.DataComparer is SecurityComparer)
                    secSortDir = ((SecurityComparer)symbolGrid.View.DataComparer).Direction;

                if (symbolGrid.SortColumn != -1 || secSortDir == SortDirection.Descending)
                {
                    SecurityComparer comparer = new SecurityComparer(SortRule.ByColor, _appRoot.ColorList, SortDirection.Ascending);
                    symbolGrid.SetComparer(comparer, 0);
                }
                else
                {
                    SecurityComparer comparer = new SecurityComparer(SortRule.ByColor, _appRoot.ColorList, SortDirection.Descending);
                    symbolGrid.SetComparer(comparer, 0);
                }
            }
            else if (rule == SortRule.ByComment)
            {
                if (symbolGrid.View.RealSortColumn == 2)
                {
                    reverseSortDirection = true;
                }
                else
                {
                    symbolGrid.View.RealSortColumn = 2;
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
            }

            // Direction cycle: None and Descending become Ascending, and Ascending becomes
            // Descending.
            if (reverseSortDirection)
            {
                if (symbolGrid.SortDirection == SortDirection.None)
                {
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
                else if (symbolGrid.SortDirection == SortDirection.Ascending)
                {
                    symbolGrid.SortDirection = SortDirection.Descending;
                }
                else
                {
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
            }

            setSortItemsImageIndex();

            if (treeView.SelectedNode.Tag is WatchListGroup)
            {
                ((WatchListGroup)(treeView.SelectedNode.Tag)).SecuritySortRule = rule;
            }
        }

        /// <summary>
        /// Does nothing on a read-only grid or with no selection, and acts only if the first
        /// selected row maps to a data row below RowCount.
        /// </summary>
        private void DeleteSelectedRows()
        {
            if (symbolGrid.View.ReadOnly || symbolGrid.Selections.Count < 1)
                return;

            int row = symbolGrid.View.DataRow(symbolGrid.Selections[0]);

            if (row >= 0 && row < symbolGrid.RowCount)
            {
                // The editor is cancelled and the selection sorted before the rows are deleted in
                // one call.
                symbolGrid.CancelEditor();
                symbolGrid.Selections.Sort();
                DeleteRows(symbolGrid.Selections);

                // Chooses the row to select after the delete. An index at or beyond RowCount - 1
                // moves to RowCount - 2, and a grid of one row or fewer gets no selection.
                // Example: 4 rows and editRow 3 gives 2.
                int editRow = symbolGrid.Selections[0];
                symbolGrid.Selection = Grid.NoSelection;
                if (editRow >= (symbolGrid.RowCount - 1))
                {
                    if (symbolGrid.RowCount <= 1)
                    {
                        editRow = -1;
                    }
                    else
                    {
                        editRow = symbolGrid.RowCount - 2;
                    }
                }
                if (editRow != -1)
                {
                    symbolGrid.Selection = new Point(0, editRow);
                }
                else
                {
                    symbolGrid.Selection = Grid.NoSelection;
                }
                // Called directly, so the chart follows the new focus row the same way a user
                // selection would.
                symbolGrid_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Converts selected view rows to data rows, drops those outside 0..RowCount-1, and passes
        /// the rest to the grid data in a single DeleteRow call.
        /// </summary>
        private void DeleteRows(SelectionList secList)
        {
            ArrayList rows = new ArrayList();
            for (int i = 0; i < secList.Count; i++)
            {
                int row = symbolGrid.View.DataRow(secList[i]);

                if (row >= 0 && row < symbolGrid.RowCount)
                {
                    rows.Add(row);
                }
            }
            _gridData.DeleteRow(rows);
        }

        /// <summary>
        /// Moves the focus cell to the view column showing data column 0, keeping the row, so the
        /// editor opens on the symbol column.
        /// </summary>
        private void SelectSymbolColumn()
        {
            if (symbolGrid.Selection != Grid.NoSelection)
            {
                symbolGrid.Selection = new Point(symbolGrid.View.ViewCol(0), symbolGrid.Selection.Y);
            }
        }

        #region - Tree drag and drop -
        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item is TreeNode)
            {
                // The dragged node's Tag is used as a SecurityGroup directly. Copy is offered for
                // a non-empty group or any watchlist, even an empty one, and Move when the group
                // permits "Move".
                SecurityGroup group = ((TreeNode)e.Item).Tag as SecurityGroup;
                SecurityList secList = group.GetSecurities();

                DragDropEffects effects = DragDropEffects.None;
                if ((secList != null && secList.Count > 0) || group is WatchListGroup)
                    effects |= DragDropEffects.Copy | DragDropEffects.Scroll;
                if (group.CanDoAction("Move", null))
                    effects |= DragDropEffects.Move;

                treeView.DoDragDrop(e.Item, effects);
            }
        }

        /// <summary>
        /// Added only by drags from an editable grid. Its presence tells a drop that it may remove
        /// the dragged rows from the source list.
        /// </summary>
        private class ListDragInfo
        {
            public SelectionList DeleteRows;
        }

        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            if (treeView.SelectedNode != null)
            {
                // Bit 1 (left button) drops at once onto the selected, hovered node. Bit 2 (right
                // button) shows the copy or move menu and waits. Other key states do nothing here.
                if ((_dragDropKeyState & 1) == 1)
                {
                    Handle_TreeView_DragDrop(e);
                }
                else if ((_dragDropKeyState & 2) == 2)
                {
                    ShowDragDropOptionContextMenu(e);
                }
            }
            else
            {
                // With no target selected, the drag state is reset and the original selection
                // restored.
                _dragDropMode = false;
                treeView.SelectedNode = _selectedBeforeDrag;
                _dragDropKeyState = 0;
                _dragEventArgs = null;
            }
        }

        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            Point pt = treeView.PointToClient(new Point(e.X, e.Y));
            TreeNode newParent = treeView.GetNodeAt(pt);
            if (newParent == null)
                return;

            // The hovered node becomes the selected node to mark the drop target; AfterSelect
            // ignores it because _dragDropMode is set.
            treeView.SelectedNode = newParent;
            // Hovering near the top edge scrolls by bringing the previous visible node into view.
            // Otherwise a one-shot timer expands or collapses the hovered node after 1600 ms.
            if (treeView.SelectedNode.PrevVisibleNode != null &&
                    !treeView.SelectedNode.PrevVisibleNode.IsVisible)
            {
                // Make it scroll up until the desired node is visible
                treeView.SelectedNode.PrevVisibleNode.EnsureVisible();
            }
            else if (treeView.SelectedNode != null)
            {
                // Make it expand / collapse also for animation
                if (!treeView.SelectedNode.IsExpanded)
                {
                    timerExpand.Enabled = true;
                }
                else
                {
                    timerCollapse.Enabled = true;
                }
            }

            // Tree node drags cannot drop onto themselves. Move and copy are each checked against
            // the allowed effects and CanMoveHere or CanCopyHere. When both pass, holding Ctrl
            // chooses Copy.
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                if (sourceNode == newParent)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                bool move = ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move) && CanMoveHere(sourceNode, newParent);
                bool copy = ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) && CanCopyHere(sourceNode, newParent);

                if (move && copy)
                {
                    bool shiftKeyPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;

                    e.Effect = shiftKeyPressed ? DragDropEffects.Copy : DragDropEffects.Move;
                }
                else if (move)
                    e.Effect = DragDropEffects.Move;
                else if (copy)
                    e.Effect = DragDropEffects.Copy;
                else
                    e.Effect = DragDropEffects.None;
            }
            else if (SecurityFactory.GetDroppedSecurityPresent(e.Data) || e.Data.GetDataPresent(typeof(SelectionList)) || e.Data.GetDataPresent(typeof(SecurityList)))
            {
                if (TreeHelper.GetGroup(newParent).CanDoAction("DropSymbols", null))
                {
                    bool listData = e.Data.GetDataPresent(typeof(ListDragInfo));
                    bool shiftKeyPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;

                    e.Effect = (listData && !shiftKeyPressed) ? DragDropEffects.Move : DragDropEffects.Copy;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                // Plain text is accepted as one symbol only when it has no space and is at most 20
                // characters long.
                string sym = (string)e.Data.GetData(typeof(string));
                // Symbol may be separated by ' ' or ',' or contains too many charactors
                if (sym.IndexOf(" ") == -1 && sym.Length <= 20)
                {
                    if (TreeHelper.GetGroup(newParent).CanDoAction("DropSymbols", null))
                        e.Effect = DragDropEffects.Copy;
                    else
                        e.Effect = DragDropEffects.None;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
            // Saves the selection and mouse-button state for the whole drag, and switches
            // AfterSelect off through _dragDropMode.
            _selectedBeforeDrag = treeView.SelectedNode;
            _dragDropMode = true;
            _dragDropKeyState = e.KeyState;
            _dragEventArgs = e;
        }

        private void treeView_DragLeave(object sender, System.EventArgs e)
        {
            // Restores the selection. Bringing the old bottom node and then the old top node into
            // view returns the tree to the scroll range it had before, and horizontal scroll is
            // reset.
            _dragDropMode = false;
            TreeNode topNode = treeView.TopNode;
            TreeNode bottomNode = TreeUtils.FindLastVisibleNode(treeView);
            treeView.SelectedNode = _selectedBeforeDrag;
            bottomNode.EnsureVisible();
            topNode.EnsureVisible();
            TreeUtils.HorizontalScroll(this.treeView);
            _selectedBeforeDrag = null;
            _dragDropKeyState = 0;
            _dragEventArgs = null;
        }

        /// <summary>
        /// Performs the drop onto newParent according to e.Effect and the data format, and resets
        /// the drag state at the end.
        /// </summary>
        private void Handle_TreeView_DragDrop(DragEventArgs e, TreeNode newParent, TreeNode sourceNode)
        {
            Point pt = treeView.PointToClient(new Point(e.X, e.Y));
            SecurityGroup tGroup = TreeHelper.GetGroup(newParent);
            TreeNode topNode = treeView.TopNode;
            TreeNode bottomNode = TreeUtils.FindLastVisibleNode(treeView);
            // Drag mode is cleared before the original selection is restored, so AfterSelect
            // refills the grid with the pre-drag node's list. Grid row indexes in the data are
            // resolved against that list below.
            _dragDropMode = false;
            treeView.SelectedNode = _selectedBeforeDrag;

            SelectionList secListToBeDelete = null;

            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                SecurityGroup sGroup = TreeHelper.GetGroup(node);

                // Move hands the node to its own group's "Move" action. Copy copies a
                // WatchListFolder with "CopyFolder" and otherwise drops the source group's
                // securities into the target, naming them all in the dynamic watchlist refresh.
                if (e.Effect == DragDropEffects.Move)
                    sGroup.DoAction(node, "Move", newParent);
                if (e.Effect == DragDropEffects.Copy)
                {
                    if (sGroup is WatchListFolder)
                        tGroup.DoAction(node, "CopyFolder", newParent);
                    else
                    {
                        tGroup.DoAction(newParent, "DropSymbols", sGroup);

                        string symbol = getStringSecurityList(sGroup.GetSecurities());
                        // handle adding of symbol for drag-n-drop watchlist
                        _appRoot.FormMDI.refreshDynamicWatchlist("add", symbol, TreeHelper.GetGroup(newParent));
                    }
                }
            }
            else if (SecurityFactory.GetDroppedSecurityPresent(e.Data) || e.Data.GetDataPresent(typeof(SecurityList)))
            {
                try
                {
                    SecurityList dropList = null;
                    if (e.Data.GetDataPresent(typeof(SecurityList)))
                    {
                        dropList = (SecurityList)e.Data.GetData(typeof(SecurityList));
                    }
                    else
                    {
                        dropList = new SecurityList();
                        dropList.Add(SecurityFactory.GetDroppedSecurity(e.Data));
                    }
                    // Each security is dropped separately. When grid rows were moved to a
                    // different node, the rows still selected in the restored grid are deleted
                    // afterwards. Failures are ignored.
                    if (e.Effect == DragDropEffects.Copy || e.Effect == DragDropEffects.Move)
                    {
                        foreach (Security sec in dropList)
                        {
                            tGroup.DoAction(newParent, "DropSymbols", sec);
                        }

                        // Delete original list if drag from another List
                        if (newParent != _selectedBeforeDrag
                            && e.Effect == DragDropEffects.Move
                            && e.Data.GetDataPresent(typeof(ListDragInfo)))
                        {
                            DeleteSelectedRows();
                        }
                    }
                }
                catch
                {
                    // Ignore drag failure.
                }
            }
            else if (e.Data.GetDataPresent(typeof(SelectionList)))
            {
                try
                {
                    SelectionList secs = (SelectionList)e.Data.GetData(typeof(SelectionList));

                    string symbol = "";
                    bool firstTime = true;

                    // Row indexes are resolved against the restored grid and each security is
                    // dropped, with the added symbols joined by commas for the refresh.
                    for (int i = 0; i < secs.Count; i++)
                    {
                        Security sec = GetRowSecurity(secs[i]);
                        if (sec != null)
                        {
                            tGroup.DoAction(newParent, "DropSymbols", sec);
                            if (firstTime)
                                firstTime = false;
                            else
                                symbol += ",";

                            symbol += sec.Symbol;
                        }
                    }

                    //handle watchlist-for-symbol after drag-n-drop symbols, from symbolgrid to another watchlist folder
                    _appRoot.FormMDI.refreshDynamicWatchlist("add", symbol, TreeHelper.GetGroup(newParent));

                    // On a move to another node, the rows to delete are taken from ListDragInfo
                    // and deleted only after the scroll position is restored.
                    if (newParent != _selectedBeforeDrag
                        && e.Effect == DragDropEffects.Move)
                    {
                        // Delete after copying
                        secListToBeDelete = ((ListDragInfo)e.Data.GetData(typeof(ListDragInfo))).DeleteRows;
                    }
                }
                catch
                { }
            }
            else if (e.Data.GetDataPresent(typeof(string)))
            {
                string sym = (string)e.Data.GetData(typeof(string));
                Security sec = new BelbeNix.ChartsFramework.Data.GenericSecurity(sym);
                // Text is dropped as a GenericSecurity only for a Copy effect.
                if (e.Effect == DragDropEffects.Copy)
                {
                    try
                    {
                        tGroup.DoAction(newParent, "DropSymbols", sec);
                    }
                    catch { }
                }
            }
            _selectedBeforeDrag = null;
            bottomNode.EnsureVisible();
            topNode.EnsureVisible();
            TreeUtils.HorizontalScroll(this.treeView);

            // Delete symbols after copying to another watchlist
            if (secListToBeDelete != null)
            {
                DeleteRows(secListToBeDelete);
                secListToBeDelete = null;
            }

            _dragDropKeyState = 0;
            _dragEventArgs = null;
        }

        /// <summary>
        /// Immediate left-button drop; the selected, hovered node serves as both target and source
        /// argument.
        /// </summary>
        private void Handle_TreeView_DragDrop(DragEventArgs e)
        {
            Handle_TreeView_DragDrop(e, treeView.SelectedNode, treeView.SelectedNode);
        }

        /// <summary>
        /// Replays a drop chosen from the right-button menu, then clears the stored snapshot.
        /// </summary>
        private void Handle_TreeView_DragDrop(TreeDragDropInfo info)
        {
            if (info == null)
                return;

            TreeNode newParent = info.TargetNode;
            TreeNode sourceNode = info.SourceNode;
            DragEventArgs e = info.Args;

            Handle_TreeView_DragDrop(e, newParent, sourceNode);

            _treeDragDropInfo = null;
        }

        private void timerExpand_Tick(object sender, System.EventArgs e)
        {
            // Each timer fires once and disables itself, and acts only if a drag is still in
            // progress.
            timerExpand.Enabled = false;
            if (_dragDropMode && treeView.SelectedNode != null)
                treeView.SelectedNode.Expand();
        }

        private void timerCollapse_Tick(object sender, System.EventArgs e)
        {
            timerCollapse.Enabled = false;
            if (_dragDropMode && treeView.SelectedNode != null)
                treeView.SelectedNode.Collapse();
        }

        /// <summary>
        /// A node cannot move into itself or any node below it, found by walking up from the
        /// target, nor onto its own parent. Example: moving "A" onto "A\B" meets "A" on the way up
        /// and returns false. Otherwise the group decides.
        /// </summary>
        private bool CanMoveHere(TreeNode node, TreeNode newParent)
        {
            for (TreeNode lNode = newParent; lNode != null; lNode = lNode.Parent)
            {
                if (lNode == node)
                    return false;
            }

            if (newParent == node.Parent)
                return false;

            return TreeHelper.GetGroup(node).CanDoAction("Move", newParent);
        }

        /// <summary>
        /// Any movable target is also copyable. Otherwise copying onto the parent is refused, and
        /// the target group decides whether it accepts the source node's Tag as "DropSymbols".
        /// </summary>
        private bool CanCopyHere(TreeNode node, TreeNode newParent)
        {
            if (CanMoveHere(node, newParent))
                return true;

            if (newParent == node.Parent)
                return false;

            return TreeHelper.GetGroup(newParent).CanDoAction("DropSymbols", node.Tag);
        }
        #endregion

        #region - Grid drag and drop -
        private void symbolGrid_ItemDrag(object sender, ItemDragEventArgs e)
        {
            changeSymbolWhenMouseUp = false;

            // The grid reports the drag's start cell as a Point; other items are ignored.
            if (!(e.Item is Point))
                return;

            Point pt = (Point)e.Item;

            try
            {
                // Clicked on non-empty part of grid
                int row = GetRowSecurity(pt.Y) == null ? -1 : pt.Y;
                // The data carries a copy of the selected row indexes. Editable grids add a
                // ListDragInfo with its own copy and allow Move as well as Copy.
                IDataObject data = new DataObject(symbolGrid.Selections.Clone());

                DragDropEffects effects = DragDropEffects.Copy | DragDropEffects.Scroll;
                if (!symbolGrid.View.ReadOnly)
                {
                    ListDragInfo info = new ListDragInfo();
                    info.DeleteRows = (SelectionList)symbolGrid.Selections.Clone();
                    data.SetData(info);
                    effects |= DragDropEffects.Move;
                }

                // Selected symbols are set to data
                SecurityList secList = GetSelectedSymbols();
                string symbol = "";
                string separator = "";
                int idx = 0;

                // The text payload is capped at maxSecAddedToChart + 5. The break comes when idx
                // exceeds that cap, so one more symbol than the cap gets through; for example,
                // with a limit of 20 up to 26 symbols are sent.
                const int Padding = 5;
                int dragSymbolLmt = BelbeNix.Common.Utils.maxSecAddedToChart + Padding;

                foreach (Security sec in secList)
                {
                    if (idx > dragSymbolLmt)
                        break;

                    symbol = symbol + separator + sec.Symbol;
                    if (separator.Length == 0)
                        separator = ",";
                    idx++;
                }

                // Set symbols to data
                if (symbol.Length > 0)
                    data.SetData("symbols:" + symbol);

                symbolGrid.DoDragDrop(data, effects);

            }
            catch
            {
            }
        }

        private void symbolGrid_DragOver(object sender, DragEventArgs e)
        {
            // A read-only grid, or a drag that does not allow Copy, rejects the drop. Nodes,
            // securities and lists copy, and text must be one token of 20 characters or fewer.
            if (symbolGrid.View.ReadOnly || (e.AllowedEffect & DragDropEffects.Copy) != DragDropEffects.Copy)
                e.Effect = DragDropEffects.None;
            else
            {
                if (e.Data.GetDataPresent(typeof(TreeNode)))
                    e.Effect = DragDropEffects.Copy;
                else if (e.Data.GetDataPresent(typeof(Security)) || e.Data.GetDataPresent(typeof(SelectionList)) || e.Data.GetDataPresent(typeof(SecurityList)))
                    e.Effect = DragDropEffects.Copy;
                else if (e.Data.GetDataPresent(typeof(string)))
                {
                    string sym = (string)e.Data.GetData(typeof(string));
                    // Symbol may be separated by ' ' or ',' or contains too many charactors
                    if (sym.IndexOf(" ") == -1 && sym.Length <= 20)
                        e.Effect = DragDropEffects.Copy;
                    else
                        e.Effect = DragDropEffects.None;
                }
                else
                    e.Effect = DragDropEffects.None;
            }
        }

        private void symbolGrid_DragDrop(object sender, DragEventArgs e)
        {
            // Drops go into the selected node's group through "DropSymbols", one security at a
            // time; nothing happens when that node has no group.
            if (symbolGrid.View.ReadOnly || (e.AllowedEffect & DragDropEffects.Copy) != DragDropEffects.Copy)
                e.Effect = DragDropEffects.None;
            else
            {
                SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
                if (group == null)
                    return;

                if (e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
                    SecurityGroup sg = TreeHelper.GetGroup(node);
                    if (sg != null)
                    {
                        group.DoAction(treeView.SelectedNode, "DropSymbols", sg);
                    }
                }
                else if (SecurityFactory.GetDroppedSecurityPresent(e.Data) || e.Data.GetDataPresent(typeof(SecurityList)))
                {
                    SecurityList dropList = null;
                    if (e.Data.GetDataPresent(typeof(SecurityList)))
                    {
                        dropList = (SecurityList)e.Data.GetData(typeof(SecurityList));
                    }
                    else
                    {
                        dropList = new SecurityList();
                        dropList.Add(SecurityFactory.GetDroppedSecurity(e.Data));
                    }
                    foreach (Security sec in dropList)
                    {
                        group.DoAction(treeView.SelectedNode, "DropSymbols", sec);
                    }
                }
                else if (e.Data.GetDataPresent(typeof(string)))
                {
                    // The "symbols:" prefix added by grid drags is removed, and only single
                    // symbols are accepted. Example: "symbols:AAA" adds AAA, while
                    // "symbols:AAA,BBB" is ignored.
                    string sym = ((string)e.Data.GetData(typeof(string))).Replace("symbols:", "");
                    // Symbol may be separated by ' ' or ',' or contains too many charactors
                    if (sym.IndexOf(",") == -1)
                    {
                        Security security = new BelbeNix.ChartsFramework.Data.GenericSecurity(sym);
                        group.DoAction(treeView.SelectedNode, "DropSymbols", security);
                    }
                }
                else if (e.Data.GetDataPresent(typeof(SelectionList)))
                {
                    SelectionList secs = (SelectionList)e.Data.GetData(typeof(SelectionList));
                    for (int i = 0; i < secs.Count; i++)
                    {
                        Security sec = GetRowSecurity(secs[i]);
                        if (sec != null)
                        {
                            group.DoAction(treeView.SelectedNode, "DropSymbols", sec);
                        }
                    }
                }
            }
        }

        #endregion

        #region - Slide show helpers -
        public void ToggleSlideShow()
        {
            // Stops a running slideshow; otherwise starts one only when CanSlideShow allows it.
            if (btnSlideShow.Checked)
                StopSlideShow();
            else if (CanSlideShow)
                StartSlideShow();
        }

        private void StartSlideShow()
        {
            // Makes sure a chart exists to receive symbols, enables the speed buttons and runs the
            // first tick at once, so the first step does not wait a full interval.
            EnsureSymbolTargetReady();
            btnSlideShow.Checked = true;
            timerSlideShow.Enabled = true;
            btnSlideShowFaster.Enabled = true;
            btnSlideShowSlower.Enabled = true;
            timerSlideShow_Tick(timerSlideShow, System.EventArgs.Empty);
        }

        private void StopSlideShow()
        {
            // Skipped while the slideshow moves the selection itself. Otherwise it turns the timer
            // and speed buttons off and sets the start button from CanSlideShow.
            if (!_supressSelectionChanged)
            {
                btnSlideShow.Checked = false;
                timerSlideShow.Enabled = false;
                btnSlideShowFaster.Enabled = false;
                btnSlideShowSlower.Enabled = false;
                btnSlideShow.Enabled = CanSlideShow;
            }
        }

        private void timerSlideShow_Tick(object sender, System.EventArgs e)
        {
            // Moves to the next security and stops when none follows it. Example: securities in
            // rows 0 to 2 with row 1 selected: a tick selects row 2, then finds nothing below and
            // stops.
            MoveGridSelectionDown();
            if (NextSlideShowRow(true) == symbolGrid.RowCount)
                StopSlideShow();
        }

        /// <summary>
        /// Scans from the focus row, or from just outside the grid when nothing is selected, in the
        /// given direction, and skips rows without a security. It returns RowCount going down or -1
        /// going up when it reaches the edge.
        /// </summary>
        private int NextSlideShowRow(bool moveDown)
        {
            int rowCount = symbolGrid.RowCount;
            int rowDelta = moveDown ? 1 : -1;
            int boundary = moveDown ? symbolGrid.RowCount : -1;

            int row = moveDown ? -1 : rowCount;
            if (symbolGrid.Selection != Grid.NoSelection)
                row = symbolGrid.Selection.Y;

            bool found = false;
            while (!found)
            {
                row += rowDelta;
                if (row == boundary)
                    return boundary;

                if (GetRowSecurity(row) != null)
                    found = true;
            }

            if (moveDown && row > symbolGrid.RowCount)
                row = symbolGrid.RowCount;
            else if (!moveDown && row < 0)
                row = 0;

            return row;
        }

        public void MoveGridSelectionDown()
        {
            if (symbolGrid.RowCount == 0)
                return;

            int row = NextSlideShowRow(true);
            // At the end the selection wraps to row 0. The flag keeps the SelectionChanged raised
            // by this step from stopping the slideshow.
            if (row == symbolGrid.RowCount)
                row = 0;

            _supressSelectionChanged = true;
            symbolGrid.Selection = new Point(0, row);
            _supressSelectionChanged = false;
        }

        public void MoveGridSelectionUp()
        {
            if (symbolGrid.RowCount == 0)
                return;

            int row = NextSlideShowRow(false);
            // At the top the selection wraps to the last row, RowCount - 1.
            if (row == -1)
                row = symbolGrid.RowCount - 1;

            _supressSelectionChanged = true;
            symbolGrid.Selection = new Point(0, row);
            _supressSelectionChanged = false;
        }
        #endregion

        #region - Object tree helpers -
        public void CollapseAllTrees()
        {
            // Collapses each root node.
            foreach (TreeNode node in treeView.Nodes)
                node.Collapse();
        }

        public void RebuildEntireTree()
        {
            // Clears the grid, rebuilds all roots, and finds the watchlist and portfolio roots by
            // the type of their Tag.
            _gridData.SymbolList = null;

            BuildSymbolTree(treeView);

            if (SymTreeView.Nodes.Count > 0)
            {
                foreach (TreeNode node in SymTreeView.Nodes)
                {
                    if (node.Tag is WatchListFolder)
                    {
                        _watchListNode = node;
                    }
                    else if (node.Tag is PortfolioWatchListFolder)
                    {
                        _portfolioWatchListNode = node;
                    }
                }


                TreeNode selectNode = null;
                if (_previousSelectedNodePath != "")
                    selectNode = TreeUtils.FindNodeByPath(SymTreeView, _previousSelectedNodePath);

                // The flag stops a leaf portfolio selected here from opening the portfolio
                // manager. The saved path is selected if it still exists; otherwise the first root
                // is.
                _selectedNodeAfterRebuildEntireTree = true;
                if (selectNode != null)
                {
                    SymTreeView.SelectedNode = selectNode;
                }
                else
                {
                    SymTreeView.SelectedNode = SymTreeView.Nodes[0];
                }
            }
        }

        public static void BuildSymbolTree(TreeView tree)
        {
            TreeNode allSec = null;

            // Clearing raises selection events, which are muted by the static flag. Only the
            // CydeTo and MetaStock sources add roots, so any other source leaves the tree empty.
            _supressTreeSelectionChanged = true;
            tree.Nodes.Clear();
            _supressTreeSelectionChanged = false;
            // CydeTo expands every root and adds the "Other" root only when that database
            // exists. MetaStock adds its own group and expands only the last root, the portfolios.
            switch (BelbeNix.ChartsFramework.Data.SourceManager.Source)
            {
                case Source.CydeTo:
                    allSec = WatchListFolder.CreateRootNode();
                    AddRootNode(tree, AllSymbolsGroup.CreateRootNode());
                    AddRootNode(tree, allSec);
                    //there is a need to check where the system is licenced to handle "Other"
                    if (DButils.HasOtherDB())
                    {
                        AddRootNode(tree, OtherGroup.CreateRootNode());
                    }
                    AddRootNode(tree, PortfolioWatchListFolder.CreateRootNode());
                    foreach (TreeNode node in tree.Nodes)
                        node.Expand();
                    break;
                case Source.MetaStock:
                    allSec = WatchListFolder.CreateRootNode();
                    AddRootNode(tree, AllSymbolsGroup.CreateRootNode());
                    AddRootNode(tree, MetaStockGroup.CreateRootNode());
                    AddRootNode(tree, allSec);
                    AddRootNode(tree, PortfolioWatchListFolder.CreateRootNode());
                    tree.Nodes[tree.Nodes.Count - 1].Expand();
                    break;
            }
        }

        public static void AddRootNode(TreeView tree, TreeNode node)
        {
            // A null node is ignored. Text and icons come from the node's group, and the default
            // scan group colour is applied after the node is added.
            if (node == null)
                return;

            SecurityGroup group = TreeHelper.GetGroup(node);
            node.Text = group.Name;
            node.ImageIndex = group.ImageIndex;
            node.SelectedImageIndex = group.ImageIndex;
            tree.Nodes.Add(node);
            DefaultGroup.SetDefaultScanGroupColor(node);
        }

        public TreeNode FindNodeByFullPath(TreeNode node, string fullPath, string delimiter)
        {
            if (node == null)
                return null;

            // Requires a one-character delimiter and a non-empty path, and the first segment must
            // equal this node's text.
            if (delimiter.Length != 1 || fullPath == "")
                return null;

            if (!fullPath.StartsWith(node.Text))
                return null;

            TreeNode llCurNode = node;
            int liCurIndex = 0;
            int liTextLen = fullPath.Length;

            if (node.Text != TreeUtils.GetNextSegment(fullPath, delimiter, ref liCurIndex).Trim())
                return null;

            // Each matched node is passed to its group's OnExpandNode before its children are
            // searched. Segments are compared after trimming and are case-sensitive. Example:
            // "Watch Lists\Tech\Chips" matches the root, then "Tech", then "Chips"; any missing
            // segment returns null.
            ExpandSecurityGroupNode(node);
            TreeNodeCollection lCurNodes = node.Nodes;

            while (liCurIndex < liTextLen)
            {
                string lCurText = TreeUtils.GetNextSegment(fullPath, delimiter, ref liCurIndex).Trim();

                bool found = false;

                for (int i = 0; i < lCurNodes.Count; i++)
                {
                    if (lCurNodes[i].Text.Trim() == lCurText.Trim())
                    {
                        llCurNode = lCurNodes[i];
                        ExpandSecurityGroupNode(llCurNode);
                        lCurNodes = llCurNode.Nodes;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return null;
            }

            return llCurNode;
        }

        public void ExpandSecurityGroupNode(TreeNode node)
        {
            SecurityGroup group = TreeHelper.GetGroup(node);
            if (group != null)
                group.OnExpandNode(node);
        }

        /// <summary>
        /// Deletes the existing last-scan-results watchlist without a prompt, then creates a new
        /// one with the given securities under the watchlist root, if that root exists.
        /// </summary>
        public void SetLastScanResults(SecurityList securityList)
        {
            // Remove all "Last Scan Results"
            TreeNode node = FindLastScanResults();
            if (node != null)
            {
                SecurityGroup group = TreeHelper.GetGroup(node);
                if (group != null)
                {
                    group.DoAction(node, "Delete", false);
                }
            }
            if (WatchListNode != null)
                ((WatchListFolder)TreeHelper.GetGroup(WatchListNode)).CreateNewWatchList(WatchListNode, AppRoot.LSRString, securityList);
        }

        private TreeNode FindLastScanResults()
        {
            // Only the direct children of the watchlist root are searched, by exact text.
            if (WatchListNode != null)
            {
                foreach (TreeNode watchNode in WatchListNode.Nodes)
                {
                    if (watchNode.Text == AppRoot.LSRString)
                    {
                        return watchNode;
                    }
                }
            }
            return null;
        }
        #endregion

        #region - Grid helpers -
        private void PromptSaveAsCSV()
        {
            // The default file name is the node's text made valid plus ".csv". Only the selected
            // rows are exported when the grid has focus and more than one row is selected. Write
            // failures are shown as a warning, and a cancelled dialog does nothing.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV Report (*.csv)|*.csv|All Files (*.*)|*.*";
            string fileName = BelbeNix.Utils.Path.MakeValidFileName(treeView.SelectedNode.Text, false);
            fileName = fileName + ".csv";
            dlg.FileName = fileName;
            if (dlg.ShowDialog(this) != DialogResult.Cancel)
            {
                try
                {
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        bool exportSelectionOnly = symbolGrid.Focused && SelectedRowsOnly;
                        writer.Write(symbolGrid.ExportToString(exportSelectionOnly, true));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("A problem was encountered while trying to save your report as a CSV file:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Same result as GetSelectedSymbols: the securities of the selected rows, with empty rows
        /// skipped.
        /// </summary>
        private SecurityList GetGridSelectedList()
        {
            SecurityList secList = new SecurityList();

            foreach (string strRow in symbolGrid.Selections)
            {
                Security sec = GetRowSecurity(int.Parse(strRow));
                if (sec != null)
                    secList.Add(sec);
            }
            return secList;
        }

        private void Paste()
        {
            string str = Clipboard.GetText();

            // While a comment cell is being edited, the text is pasted into that cell. Text with a
            // "Symbol\tName\t" header is read as tab-separated rows: the first column is
            // upper-cased and the header row skipped, so "aaa\tAcme" adds "AAA".
            if (_gridData.EditComlumnIsCommentColumn)
            {
                _gridData.pasteText(str);
            }
            else if (str.IndexOf("Symbol\tName\t") > -1)
            {
                StringReader reader = new StringReader(str);

                string s = "";
                while ((s = reader.ReadLine()) != null)
                {
                    string symbolStr = s.Split('\t')[0].ToUpper();
                    if (symbolStr.Length > 0 && symbolStr != "SYMBOL")
                        _gridData.addSymbol(symbolStr);
                }
            }
            else
            {
                // Any other text is read one line per symbol. Lines are trimmed and kept only
                // without inner spaces and when shorter than 30 characters; their case is kept.
                StringReader reader = new StringReader(str);

                string s = "";
                while ((s = reader.ReadLine()) != null)
                {
                    string symbolStr = s.TrimEnd().TrimStart();
                    if (symbolStr.IndexOf(" ") == -1 && symbolStr.Length < 30)
                        _gridData.addSymbol(symbolStr);
                }
            }
        }

        private void Copy()
        {
            // While the symbol or comment cell is being edited, the editor's text is copied;
            // otherwise the grid copies its rows, limited to the selection when the grid has
            // focus.
            if (_gridData.EditComlumnIsCommentColumn || _gridData.EditComlumnIsSymbolColumn)
            {
                _gridData.copyToClipboard();
            }
            else
                symbolGrid.CopyToClipboard(symbolGrid.Focused);
        }

        private void CopySymbolList()
        {
            // From the tree, the whole group's list goes to the clipboard as a drop object; from
            // the grid, only the selected rows. Empty groups copy nothing.
            if (treeView.Focused)
            {
                if (treeView.SelectedNode != null)
                    CopySymbolList(treeView.SelectedNode);
            }
            else if (symbolGrid.Focused)
            {
                Clipboard.SetDataObject(GetGridSelectedList().GetDropObject());
            }
        }

        private void CopySymbolList(TreeNode node)
        {
            SecurityGroup sg = node.Tag as SecurityGroup;
            if (sg == null)
                return;
            SecurityList secList = sg.GetSecurities();
            if (secList == null || secList.Count == 0)
                return;
            Clipboard.SetDataObject(secList.GetDropObject());
        }

        private void CreateWatchList()
        {
            // With several rows selected, a new watchlist named "WatchList" is made from them.
            // Otherwise the whole selected group is copied under the watchlist root, named after
            // the node, provided the grid has rows.
            if (symbolGrid.Focused && symbolGrid.Selections.Count > 0 && SelectedRowsOnly)
            {
                WatchListGroup.CreateAsWatchList(GetGridSelectedList(), "WatchList", _appRoot);
            }
            else
            {
                if (_watchListNode != null && treeView.SelectedNode != null && symbolGrid.RowCount > 0)
                {
                    ((WatchListFolder)_watchListNode.Tag).CreateNewWatchList(_watchListNode, treeView.SelectedNode.Text, TreeHelper.GetGroup(treeView.SelectedNode).GetSecurities());
                }
            }
        }

        #endregion

        #region - Portfolio -
        public void NewPortfolio()
        {
            // Runs "NewPortfolio" on the portfolio root's folder group.
            SecurityGroup group = TreeHelper.GetGroup(PortfolioWatchListNode);
            if (group is PortfolioWatchListFolder)
                ((PortfolioWatchListFolder)group).DoAction(PortfolioWatchListNode, "NewPortfolio", null);
        }

        public int GetLastUsedPortfolioId()
        {
            return PortfolioManager.Core.View.PortfolioManager.LastUsedPorfolioId;
        }

        #region portfolio manager management
        // Popup from Tree
        public void PopupPortfolioManager(bool singleClicked)
        {
            // Needs at least one portfolio node. It opens the last used portfolio, or the first
            // child node's portfolio when the stored id is -1.
            if (PortfolioWatchListNode.FirstNode != null)
            {
                int portfolioID = GetLastUsedPortfolioId();
                if (portfolioID != -1)
                {
                    PopupPortfolioManager(portfolioID, singleClicked);
                }
                else
                {
                    SecurityGroup group = TreeHelper.GetGroup(PortfolioWatchListNode.FirstNode);
                    if (group is PortfolioWatchListGroup)
                        PopupPortfolioManager((PortfolioWatchListGroup)group, singleClicked);
                }
            }
        }

        public void PopupPortfolioManager(PortfolioWatchListGroup group, bool singleClicked)
        {
            PopupPortfolioManager(group.ID, singleClicked);
        }

        public void PopupPortfolioManager(int porfolioId, bool singleClicked)
        {
            PortfolioManager.Core.View.PortfolioManager manager = null;

            // Reuses an existing portfolio manager window: switches it to the requested portfolio
            // and brings it forward.
            foreach (Form form in _appRoot.FormMDI.MdiChildrenEx)
            {
                if (form is PortfolioManager.Core.View.PortfolioManager)
                {
                    manager = (PortfolioManager.Core.View.PortfolioManager)form;
                    manager.ChangePortfolio(porfolioId);
                    AppRoot.Root.FormMDI.SelectForm(manager);
                    break;
                }
            }

            // With no open window, a single click does nothing and other calls create the window
            // and wire its data source. PortfolioChanged is attached only when the window's
            // handler is null, so it is not added twice.
            if (manager == null)
            {
                if (singleClicked)
                    return;

                BelbeNix.Common.Logger.Log("Opening PortfolioManager");
                manager = new PortfolioManager.Core.View.PortfolioManager(porfolioId);
                manager.SetDataSourceParameters(SourceManager.DataSource, BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider,
                    BelbeNix.BullAlert.Preferences.Instance.IdProvider);
                manager.PortfolioChangedEventHandler += PortfolioChanged;
                AppRoot.Root.FormMDI.AddWindow(manager);
            }
            else
                if (manager.PortfolioChangedEventHandler == null)
                manager.PortfolioChangedEventHandler += PortfolioChanged;

            // Selects the tree node whose text matches the manager's current portfolio name,
            // trimmed and ignoring case.
            if (manager != null)
            {
                foreach (TreeNode node in PortfolioWatchListNode.Nodes)
                {
                    if (node.Text.ToUpper().Trim() == manager.CurrentPortfolio.Name.ToUpper().Trim())
                    {
                        node.TreeView.SelectedNode = node;
                        break;
                    }
                }
            }
        }

        public bool IsPortfolioOpen()
        {
            // True only when the last portfolio manager window found is visible and is the active
            // MDI child.
            Form oActiveForm, oPortForm = null;
            oActiveForm = _appRoot.FormMDI.ActiveMdiChildEx;

            foreach (Form form in _appRoot.FormMDI.MdiChildrenEx)
            {
                if (form is PortfolioManager.Core.View.PortfolioManager)
                    oPortForm = form;
            }

            return oPortForm == null ? false : oPortForm.Visible && oPortForm == oActiveForm;
        }

        public void ClosePortfolioManager()
        {
            Form oPortForm = null;

            // Closes the last portfolio manager window found, if any.
            foreach (Form form in _appRoot.FormMDI.MdiChildrenEx)
            {
                if (form is PortfolioManager.Core.View.PortfolioManager)
                    oPortForm = form;
            }

            if (oPortForm != null)
                oPortForm.Close();
        }

        private void PortfolioChanged(object sender, PortfolioChangedEventArgs e)
        {
            // Refreshes the selected leaf only when it is the changed portfolio and allows
            // "Refresh".
            if (treeView.SelectedNode.Nodes.Count == 0)
            {
                SecurityGroup group = TreeHelper.GetGroup(treeView.SelectedNode);
                if (group is PortfolioWatchListGroup && ((PortfolioWatchListGroup)group).ID == e.PortfolioId
                    && group.CanDoAction("Refresh", null))
                {
                    group.DoAction(treeView.SelectedNode, "Refresh", null);
                }
            }
        }
        #endregion
        #endregion

        public string getStringSecurityList(SecurityList list)
        {
            // Joins symbols with bare commas; an empty list gives "".
            bool firstTime = true;
            string symbols = "";
            foreach (Security sec in list)
            {
                if (firstTime)
                    firstTime = false;
                else
                    symbols += ",";

                symbols += sec.Symbol;
            }
            return symbols;
        }

        private void EnsureSymbolTargetReady()
        {
            // When no form is selected or the selected form has no symbol, it opens a chart for
            // the focused row's security, or the list's first one. Otherwise nothing happens.
            if (_appRoot.SelectedForm == null || !_appRoot.SelectedForm.HasSymbol)
            {
                Security security = GetSelectedSymbolName();
                if (security == null && _gridData.SymbolList != null && _gridData.SymbolList.Count > 0)
                    security = _gridData.SymbolList[0];

                if (security != null)
                    _appRoot.FormMDI.NewChartWindow(null, security);
            }
        }

        #region - IErrorSuppresser -
        public bool ShouldSuppressDataError()
        {
            // Data errors are suppressed while the grid has focus.
            return symbolGrid.Focused;
        }
        #endregion

        // this is used in EmailReportDialog to get all symbols from all available watchlist to populate the right header.
        public IList GetAllWatchListGroup()
        {
            // Uses the first root whose WatchListFolder is marked Root, and returns null when
            // there is none.
            foreach (TreeNode node in treeView.Nodes)
            {
                if (node.Tag is WatchListFolder && ((WatchListFolder)node.Tag).Root == true)
                {
                    return GetAllWatchListGroup(node);
                }
            }
            return null;
        }
        public IList GetAllWatchListGroup(TreeNode node)
        {
            // Returns the node's own watchlist, or every watchlist below a folder. A null Tag or
            // any other Tag gives an empty list.
            ArrayList all = new ArrayList();
            if (node.Tag == null)
                return all;
            if (node.Tag is WatchListGroup)
            {
                all.Add(node.Tag);
            }
            else if (node.Tag is WatchListFolder)
            {
                foreach (TreeNode child in TreeHelper.GetAllSubNodes(node, true))
                {
                    if (child.Tag is WatchListGroup)
                        all.Add(child.Tag);
                }
            }
            return all;
        }

        public void RefreshOtherSecGroup()
        {
            // Only children of the first root are checked. The grid is refreshed after each
            // OtherSecGroup refresh.
            foreach (TreeNode node in treeView.Nodes[0].Nodes)
            {
                if (node.Tag is OtherSecGroup)
                {
                    ((OtherSecGroup)node.Tag).DoAction(node, "Refresh", null);
                    RefreshSymbolGrid();
                }
            }
        }

        public void RefreshSymbolGrid()
        {
            // Reloads the grid from the selected group, with a wait cursor; nodes without a group
            // are ignored.
            if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is SecurityGroup)
            {
                treeView.Cursor = Cursors.WaitCursor;
                PopulateSymbolGrid((SecurityGroup)treeView.SelectedNode.Tag);
                treeView.Cursor = Cursors.Default;
            }
        }

        private void PopulateSymbolGrid(SecurityGroup group)
        {
            // The grid data's IsWatchList flag is set for the group's kind, and GridData is then
            // reassigned to itself.
            _gridData.SymbolList = group.GetSecurities();

            if (!(group is WatchListGroup))
            {
                ((SymbolGridData)symbolGrid.GridData).IsWatchList = false;
                symbolGrid.GridData = symbolGrid.GridData;
                // Outside watchlists a colour comparer is replaced by an ascending sort on column
                // 0.
                if (symbolGrid.View.DataComparer is SecurityComparer)
                {
                    symbolGrid.SortColumn = 0;
                    symbolGrid.SortDirection = SortDirection.Ascending;
                }
                previousViewIsWatchList = false;
            }
            else
            {
                ((SymbolGridData)symbolGrid.GridData).IsWatchList = true;
                symbolGrid.GridData = symbolGrid.GridData;
                // Watchlists hide the horizontal scroll bar. When coming from a non-watchlist
                // view, the column metrics are reset; if the grid has a drawable height, saved
                // metrics load when RememberToolbar is on, or else column 1 gets width 70.
                symbolGrid.NoHorizontalScrollBar = true;
                if (!previousViewIsWatchList)
                {
                    symbolGrid.ResetColumnMetrics();
                    if (symbolGrid.DrawArea.Height > 0)
                    {
                        bool useDefaultMetrics = true;
                        if (BelbeNix.Utils.Preferences.RememberToolbar)
                        {
                            useDefaultMetrics = !symbolGrid.loadMetric();
                        }
                        if (useDefaultMetrics)
                        {
                            symbolGrid.SetColumnMetrics(1, 70);
                        }
                    }
                }

                WatchListGroup w = (WatchListGroup)group;
                // The watchlist's saved rule is applied again: colour by comparer, otherwise by
                // real sort column mirrored into SortColumn, defaulting to ascending.
                if (w.SecuritySortRule == SortRule.ByColor)
                {
                    symbolGrid.View.SetComparer(new SecurityComparer(SortRule.ByColor, _appRoot.ColorList, SortDirection.None), SortDirection.Ascending);
                }
                else
                {
                    if (w.SecuritySortRule == SortRule.BySymbol)
                    {
                        symbolGrid.View.RealSortColumn = 0;
                    }
                    else if (w.SecuritySortRule == SortRule.ByName)
                    {
                        symbolGrid.View.RealSortColumn = 1;
                    }
                    else if (w.SecuritySortRule == SortRule.ByComment)
                    {
                        symbolGrid.View.RealSortColumn = 2;
                    }

                    symbolGrid.SortColumn = symbolGrid.View.ViewSortColumn;
                    if (symbolGrid.SortDirection == SortDirection.None)
                    {
                        symbolGrid.SortDirection = SortDirection.Ascending;
                    }
                }
                previousViewIsWatchList = true;
            }
            setSortItemsImageIndex();
        }

        public SerialiseInfo SerialiseInfo
        {
            get
            {
                // Packs the selected path and the table of expanded nodes for layout saving.
                return new SymbolManagerSerialiseInfo(SelectedNodePath, _expandedFolders);
            }
            set
            {
                // The path is applied first, then the expanded table replaces the current one and
                // is replayed onto the tree. Values of other types are ignored.
                if (value is SymbolManagerSerialiseInfo)
                {
                    SymbolManagerSerialiseInfo info = (SymbolManagerSerialiseInfo)value;
                    SelectedNodePath = info.SelectedNodePath;
                    if (info.ExpandedItems != null)
                    {
                        _expandedFolders = info.ExpandedItems;
                        restorExpandCollapse();
                    }
                }
                return;
            }
        }

        public void UpdateEditMenu()
        {
            // Shows the shared Edit items, then enables them from the focused part: the tree uses
            // the whole list, the grid the selection. With neither focused, enabled states are
            // left as they were.
            SetItemVisible("GlobalCopy", true);
            SetItemVisible("GlobalCopySymbols", true);
            SetItemVisible("GlobalSelectAll", true);
            SetItemVisible("GlobalCreateAsWatchList", true);
            SetItemVisible("GlobalPopupAddToWatchList", true);

            if (treeView.Focused)
            {
                SetItemEnabled("GlobalCopy", ListHasSymbols);
                SetItemEnabled("GlobalCopySymbols", ListHasSymbols);
                SetItemEnabled("GlobalSelectAll", true);
                SetItemEnabled("GlobalCreateAsWatchList", ListHasSymbols);
                SetItemEnabled("GlobalPopupAddToWatchList", ListHasSymbols);
            }
            else if (symbolGrid.Focused || this.ActiveControl == symbolGrid)
            {
                bool hasSymbols = GetSelectedSymbols().HasNonEmptySecurity();
                SetItemEnabled("GlobalCopy", hasSymbols);
                SetItemEnabled("GlobalCopySymbols", hasSymbols);
                SetItemEnabled("GlobalSelectAll", true);
                SetItemEnabled("GlobalCreateAsWatchList", hasSymbols);
                SetItemEnabled("GlobalPopupAddToWatchList", hasSymbols);
                SetItemEnabled("GlobalPaste", hasSymbols);
            }
        }

        public void ItemClick(ButtonItem item)
        {
            if (item == null)
                return;

            // Designer-named items ("buttonItem…") are identified by GlobalName, and a "Context"
            // suffix is cut off. Example: "MdiSymManRenameNodeContext" becomes
            // "MdiSymManRenameNode".
            string name = item.Name;
            if (name.IndexOf("buttonItem") > -1)
            {
                name = item.GlobalName;
            }

            if (name.IndexOf("Context") > -1)
                name = name.Substring(0, name.IndexOf("Context"));

            // Clicking the main New button runs the sub-item whose image it currently shows, so it
            // repeats the last kind chosen.
            if (name == "btnNew")
            {
                foreach (ButtonItem subItem in item.SubItems)
                {
                    if (item.ImageIndex == subItem.ImageIndex)
                    {
                        item = subItem;
                        name = subItem.Name;
                        break;
                    }
                }
            }
            // The raw name is kept in msgName; then the prefixes "btn", "MdiSymMan" and "MdiPopup"
            // are removed in turn. Example: "btnNewWatchList" becomes "NewWatchList".
            string msgName = name;

            if (name.StartsWith("btn"))
                name = name.Substring("btn".Length);

            if (name.StartsWith("MdiSymMan"))
                name = name.Substring("MdiSymMan".Length);

            if (name.StartsWith("MdiPopup"))
                name = name.Substring("MdiPopup".Length);

            // Names left starting with "WatchList" are add-to-watchlist targets, and those
            // starting with "Color" apply a colour.
            if (name.StartsWith("WatchList"))
            {
                AddToWatchList_ItemClick(item);
                return;
            }
            if (name.StartsWith("Color"))
            {
                ApplyColor(item);
                return;
            }

            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = node == null ? null : TreeHelper.GetGroup(node);

            // New-item clicks copy their image and tooltip onto the New button. When the selected
            // group refuses the action, it is sent to the portfolio or watchlist root instead.
            if (msgName.StartsWith("btnNew"))
            {
                btnNew.ImageIndex = item.ImageIndex;
                btnNew.Tooltip = item.Tooltip;
                if (!group.CanDoAction(name, null))
                {
                    if (msgName.StartsWith("btnNewPortfolio"))
                        node = PortfolioWatchListNode;
                    else
                        node = WatchListNode;
                    group = TreeHelper.GetGroup(node);
                }
            }

            switch (name)
            {
                case "AddSymbolsToChart":
                    addSymbolsToChart(treeView.SelectedNode);
                    break;
                case "AddSymbolsToChartViaGrid":
                    _appRoot.SelectedChartForm.addSymbolsToChartByString(getSelectedSymbolsStr());
                    break;
                case "WebSymbolSearch":
                    _appRoot.FormMDI.ItemClick("WebSymbolSearch");
                    break;
                case "SymbolSearch":
                case "QuickSymbolSearch":
                    _appRoot.FormMDI.ActivePanelName = "panelSearch";
                    break;
                case "ExpandCollapse":
                    node.Toggle();
                    break;
                case "NodeProperties":
                    if (group != null)
                        group.DoAction(node, "Properties", null);
                    break;
                case "SlideShow":
                    if (btnSlideShow.Checked)
                        StopSlideShow();
                    else
                        StartSlideShow();
                    break;
                case "SlideShowFaster":
                    // The interval scales by 3/4 while it is above 300 ms, e.g. 3000 → 2250 →
                    // 1687. Slower scales by 4/3 without a limit, e.g. 3000 → 4000.
                    if (timerSlideShow.Interval > 300)
                        timerSlideShow.Interval = timerSlideShow.Interval * 3 / 4;
                    break;
                case "SlideShowSlower":
                    timerSlideShow.Interval = timerSlideShow.Interval * 4 / 3;
                    break;
                case "DefaultGroup":
                    if (group != null)
                        DefaultGroup.UpdateDefaulScanGroup(this.treeView, group);
                    break;
                case "RenameNode":
                    node.BeginEdit();
                    break;
                case "DeleteNode":
                    if (group != null)
                        DeleteNode(group, node, true);
                    break;
                case "GlobalCopySymbols":
                    CopySymbolList();
                    break;
                case "GlobalCreateAsWatchList":
                    CreateWatchList();
                    break;
                case "GlobalCopy":
                    Copy();
                    break;
                case "GlobalPaste":
                    Paste();
                    break;
                case "GlobalSelectAll":
                    if (_gridData.EditComlumnIsCommentColumn)
                    {
                        _gridData.selectAllText();
                    }
                    else
                    {
                        symbolGrid.SelectAll();
                        if (!symbolGrid.Focused)
                            symbolGrid.Focus();
                    }
                    break;
                case "GlobalSaveAsCSV":
                case "Export":
                    PromptSaveAsCSV();
                    break;
                case "DeleteSymbol":
                    DeleteSelectedRows();
                    break;
                case "EditSymbol":
                    SelectSymbolColumn();
                    symbolGrid.StartEditor();
                    break;
                case "CopyHere":
                case "MoveHere":
                case "CancelDragDrop":
                    // The chosen effect is written into the stored drag arguments and the drop
                    // replayed; CancelDragDrop replays with None.
                    if (_treeDragDropInfo != null)
                    {
                        if (name == "CopyHere")
                        {
                            _treeDragDropInfo.Args.Effect = DragDropEffects.Copy;
                        }
                        else if (name == "MoveHere")
                        {
                            _treeDragDropInfo.Args.Effect = DragDropEffects.Move;
                        }
                        else if (name == "CancelDragDrop")
                        {
                            _treeDragDropInfo.Args.Effect = DragDropEffects.None;
                        }
                        
                        Handle_TreeView_DragDrop(_treeDragDropInfo);
                    }
                    break;
                case "GlobalSortBySymbol":
                    ChangeSortInfo(SortRule.BySymbol);
                    break;
                case "GlobalSortByName":
                    ChangeSortInfo(SortRule.ByName);
                    break;
                case "GlobalSortByColor":
                    ChangeSortInfo(SortRule.ByColor);
                    break;
                case "GlobalSortByComment":
                    ChangeSortInfo(SortRule.ByComment);
                    break;
                // Opens a new WatchlistGridView each time for a non-empty group. Only watchlist
                // groups pass a physical path.
                case "ViewWatchlistNode":
                    if (group != null)
                    {
                        SecurityList _securities = group.GetSecurities();
                        if (_securities.Count > 0)
                        {
                            string _PhysicalPath = "";
                            if (group is WatchListGroup)
                                _PhysicalPath = ((WatchListGroup)group).PhysicalPath;

                            WatchlistGridView gridView = new WatchlistGridView(group.Name, _securities, _appRoot.FormMDI, !(group is WatchListGroup), _PhysicalPath, SourceManager.DataSource, BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider, BelbeNix.BullAlert.Preferences.Instance.IdProvider);
                            _appRoot.FormMDI.AddWindow(gridView);
                        }
                    }
                    break;
                case "ViewNewsWatchNode":
                    if (group != null)
                    {
                        // The news diary gets at most 500 symbols, joined with ", ".
                        string symbols = getSecuritiesString(group.GetSecurities(), 500);
                        _appRoot.FormMDI.OpenNewsDiary(symbols, group.Name);
                    }
                    break;
                default:
                    // Any other name goes to the group as an action name, e.g. "Refresh" or
                    // "Email".
                    if (group != null)
                        group.DoAction(node, name, null);
                    break;
            }
        }

        public void addSymbolsToChart(TreeNode curNode)
        {
            //stops vs crashing when there's no active window
            if (_appRoot.SelectedChartForm != null)
            {
                Security security;

                FormChart frmChart = _appRoot.SelectedChartForm;
                TargetScale defaultQuotesScale = TargetScale.Overlay;

                // Percent-mode charts get the right scale and other charts overlay.
                if (frmChart.Chart.isPercentMode)
                    defaultQuotesScale = TargetScale.Right;

                // For the selected node, grid rows are added in display order. Otherwise the
                // node's group list is used. Invalid CydeTo symbols are skipped, and symbols
                // already on the price pane are not added again.
                if (curNode == null || curNode == treeView.SelectedNode)
                {
                    // For the selected node, grid rows are walked in display order. The limit
                    // message appears when the row index reaches maxSecAddedToChart, counting
                    // skipped rows, and the line colour follows the row index.
                    for (int curRow = 0; curRow < this.symbolGrid.GridData.RowCount; curRow++)
                    {
                        if (curRow >= BelbeNix.Common.Utils.maxSecAddedToChart)
                        {
                            show20StocksLimitMessage();
                            break;
                        }
                        security = GetRowSecurity(curRow);
                        if (security == null)
                            continue;
                        if (SourceManager.DataSource is BelbeNix.ChartsFramework.Data.CydeToDataSource
                            && !DButils.isValidStock(security.Symbol))
                        {
                        }
                        else
                        {
                            BelbeNix.Data.Period defaultChartPeriod = frmChart.Chart.Period;
                            Color defaultColor = BelbeNix.Common.Utils.getColorByIndex(curRow);
                            if (!frmChart.symbolExists(frmChart.Chart.PricePane, security.Symbol))
                            {
                                _appRoot.FormMDI.AddSymbolToChartPane(frmChart.Chart, security, frmChart.Chart.PricePane, defaultQuotesScale, defaultChartPeriod, defaultColor);
                            }
                        }
                    }
                }
                else
                {
                    // For another node, the group's securities are added as new GenericSecurity
                    // objects. The counter, used for colours and the limit, counts only valid
                    // symbols.
                    SecurityList list = (curNode.Tag as SecurityGroup).GetSecurities();
                    int inc = 0;
                    if (list.Count > 0)
                    {
                        foreach (Security groupSecurity in list)
                        {
                            Security osecurity = new BelbeNix.ChartsFramework.Data.GenericSecurity(groupSecurity.Symbol);
                            if (SourceManager.DataSource is BelbeNix.ChartsFramework.Data.CydeToDataSource
                                && !DButils.isValidStock(groupSecurity.Symbol))
                            {
                            }
                            else
                            {
                                BelbeNix.Data.Period defaultChartPeriod = frmChart.Chart.Period;
                                Color defaultColor = BelbeNix.Common.Utils.getColorByIndex(inc);
                                if (!frmChart.symbolExists(frmChart.Chart.PricePane, groupSecurity.Symbol))
                                {
                                    _appRoot.FormMDI.AddSymbolToChartPane(frmChart.Chart, osecurity, frmChart.Chart.PricePane, defaultQuotesScale, defaultChartPeriod, defaultColor);
                                }
                                inc++;
                            }
                            if (inc >= BelbeNix.Common.Utils.maxSecAddedToChart)
                            {
                                show20StocksLimitMessage();
                                break;
                            }
                        }
                    }
                }
            }
        }

        public void show20StocksLimitMessage()
        {
            // A help note whose "do not ask again" choice is remembered under a cookie key in a
            // settings file; only an OK button is left.
            ConfirmationMessage msg = new ConfirmationMessage();
            msg.Text = "Confirmation";
            msg.setTitle("Help Note");
            msg.setDontAskMessage("Ok I got it.");
            msg.setMessage("When you drag a watchlist to create an overlay, only the first 20 stock symbols are inserted at a time.\nThe colour of each line will be auto generated which you can change later in Line Properties.\nThe stocks inserted will be based on the sort order of the watchlist.");
            msg.removeCancelBtn();
            msg.setCookieKey("%NotAvailableForThisChartStyle");
            msg.setCookieFile("donotshowSettings.dat");

            msg.OpenWithCheckingCookie();
        }

        public string getSecuritiesString(SecurityList _securities, int maximum)
        {
            bool firstTime = true;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int _inc = 0;
            foreach (Security sec in _securities)
            {
                // Example: A, B, C with maximum 2 gives "A, B".
                if (_inc >= maximum) break;
                if (firstTime)
                    firstTime = false;
                else
                    sb.Append(", ");
                sb.Append(sec.Symbol);
                _inc++;
            }

            return sb.ToString();
        }

        public void Populate()
        {
        }

        private void btnNewsWatch_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = node == null ? null : TreeHelper.GetGroup(node);
            // Opens the news diary only when the group yields at least one symbol.
            string symbols = getSecuritiesString(group.GetSecurities(), 500);
            if (symbols.Length > 0)
            {
                _appRoot.FormMDI.OpenNewsDiary(symbols, group.Name);
            }
        }

        private void btnDynamicWatchlist_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView.SelectedNode;
            SecurityGroup group = node == null ? null : TreeHelper.GetGroup(node);
            if (group != null)
            {
                // Opens a new window for a non-empty group, passing whether the group is not a
                // watchlist and its file path, which is empty for other groups.
                SecurityList _securities = group.GetSecurities();
                if (_securities.Count > 0)
                {
                    string _physicalPath = "";
                    if (group is WatchListGroup)
                        _physicalPath = ((WatchListGroup)group).PhysicalPath;
                    WatchlistGridView wtable = new WatchlistGridView(group.Name, _securities, _appRoot.FormMDI, !(group is WatchListGroup), _physicalPath, SourceManager.DataSource, BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider, BelbeNix.BullAlert.Preferences.Instance.IdProvider);
                    _appRoot.FormMDI.AddWindow(wtable);
                }
            }
        }

        private void treeView_Validating(object sender, CancelEventArgs e)
        {
            // When the tree validates on losing focus, the selected node is painted with highlight
            // colours so it stays visibly selected; AfterSelect undoes this.
            treeView.SelectedNode.BackColor = SystemColors.Highlight;
            treeView.SelectedNode.ForeColor = Color.White;
            previousSelectedNode = treeView.SelectedNode;
        }

        private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
        {

        }

        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Records the collapse before it happens, unless a restore is running.
            if (DoUpdateCollapseTable)
            {
                updateCollapseTable(e.Node);
            }
        }

        private void treeView_MouseHover(object sender, EventArgs e)
        {
        }

        private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Example: with a 512 px control, a 25 px toolbar and a 300 px tree, the ratio becomes
            // 300 / 487 ≈ 0.616.
            int secondaryPanelHeight = this.Height - barButtons.Height;
            _splitterRatio = (double)treeView.Height / (double)secondaryPanelHeight;
        }

        private void SymbolManager_Resize(object sender, EventArgs e)
        {
            // Applies the stored ratio, so the tree keeps its share of the height when the control
            // is resized.
            int secondaryPanelHeight = this.Height - barButtons.Height;
            treeView.Height = (int)(_splitterRatio * secondaryPanelHeight);
        }
    }
}
