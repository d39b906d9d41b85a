/*
 * A docked WinForms panel that searches securities and lists the results in a grid. The search can
 * run on company name or symbol through the data source, on watch list comments by scanning watch
 * list files on disk, or on chart memo text by scanning RTF note files. Search reads the text box
 * and the checked radio button and fills _gridData.SymbolList. The file scans first collect hits
 * in wlResultDict, wlList and wlMetastockList, and the matching securities are then fetched and
 * cloned with the matched text as their comment. Selecting a grid row pushes its security to the
 * main window, and a slideshow timer steps the selection down the rows; menu and toolbar commands
 * reach ItemClick by item name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using System.Security.Policy;
using System.Text.RegularExpressions;


using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;

using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScan;
using BelbeNix.BullScript;
using BelbeNix.Charts;
using BelbeNix.Charts.Commands;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.Controls.Grid;
using TradePlanner.Core;
using BelbeNix.Data;
using Control = System.Windows.Forms.Control;
using DateTimePicker = System.Windows.Forms.DateTimePicker;
using Font = System.Drawing.Font;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using MessageBox = System.Windows.Forms.MessageBox;
using Pen = System.Drawing.Pen;
using StringAlignment = System.Drawing.StringAlignment;
using StringFormat = System.Drawing.StringFormat;
using Timer = System.Windows.Forms.Timer;
using ToolBar = System.Windows.Forms.ToolBar;
using Utils = BelbeNix.Common.Utils;
using Path = System.IO.Path;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Threading;
using System.Drawing.Imaging;

namespace BelbeNix.ChartsFramework
{
    /// <summary>
    /// Also acts as the application's error suppresser: the constructor registers this instance
    /// with Preferences, which then asks ShouldSuppressDataError.
    /// </summary>
    public class SearchManager : UserControl, BelbeNix.Charts.Preferences.IErrorSuppresser, IDockingControl, IToggleSlideShow
    {

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because every later step adjusts controls it creates.
        /// The designer's test grid data is then replaced by a SymbolGridData that serves as both
        /// data and format, and default sorting is set on column 0 ascending with type-ahead search
        /// on column 1.
        /// </summary>
        public SearchManager(AppRoot appRoot)
        {
            _appRoot = appRoot;
            InitializeComponent();

            label1.SendToBack();
            // Grows panel2 by the extra height of rbNote so the lower radio row is not clipped.
            // For example, if rbCompanyName is 20 high and rbNote is 25, panel2 grows by 5.
            if (this.rbCompanyName.Size.Height < this.rbNote.Height)
            {
                this.panel2.Height = this.panel2.Height + (this.rbNote.Height - this.rbCompanyName.Height);
            }
            int size = BelbeNix.Common.Utils.FontSize();
            
            // Both bars get their own resized copy of the same toolbarIcons list, so the
            // designer's ImageIndex values (1, 2, 3, 6, 7) still point at the same pictures at the
            // new size.
            barStatus.Images = BelbeNix.Common.Utils.resizeImagelist(toolbarIcons, new Size(size, size));
            barButtons.Images = BelbeNix.Common.Utils.resizeImagelist(toolbarIcons, new Size(size, size));
            // The grid data starts with a null SymbolList until the first Search; UpdateStatusBar
            // and CanSlideShow count a null list as empty.
            _gridData = new SymbolGridData(null);
            symbolGrid.GridData = _gridData;
            symbolGrid.GridFormat = _gridData;

            symbolGrid.SortColumn = 0;
            symbolGrid.SearchColumn = 1;
            symbolGrid.SortDirection = SortDirection.Ascending;
            BelbeNix.Charts.Preferences.ErrorSuppresser = this;
            txtSearchTerm.GotFocus += txtSearchTerm_GotFocus;
            // The slideshow timer is created with 3000, and its Faster and Slower methods change
            // the pace later; each tick advances the selection.
            timerSlideShow = new TimerController(3000);
            timerSlideShow.SlideShowTimerTicked += timerSlideShow_Tick;

            // Chart memo search is turned off for the MetaStock source;
            // CheckChartMemoCheckBoxEnabled reapplies the same rule later.
            if (SourceManager.Source == Source.MetaStock) rbNote.Enabled = false;

        }

        public void InitButtonImages()
        {


        }
        #endregion

        #region Overrides

        /// <summary>
        /// When disposing, the slideshow timer is released together with the designer's component
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                timerSlideShow.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: the grid fills the space below the search panel, the buttons bar sits
        /// at the top and the status bar at the bottom, and the grid, text box and radio button
        /// events are wired to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            BelbeNix.Controls.Grid.TestGridData testGridData1 = new BelbeNix.Controls.Grid.TestGridData();
            BelbeNix.Controls.Grid.SimpleGridFormat simpleGridFormat1 = new BelbeNix.Controls.Grid.SimpleGridFormat();
            BelbeNix.Controls.Grid.CellFormat cellFormat1 = new BelbeNix.Controls.Grid.CellFormat();
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchManager));
            this.symbolGrid = new BelbeNix.Controls.Grid.Grid();
            this.barButtons = new DevComponents.DotNetBar.Bar();
            this.toolbarIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnSlideShow = new DevComponents.DotNetBar.ButtonItem();
            this.btnSlideShowFaster = new DevComponents.DotNetBar.ButtonItem();
            this.btnSlideShowSlower = new DevComponents.DotNetBar.ButtonItem();
            this.QuickSymbolSearch = new DevComponents.DotNetBar.ButtonItem();
            this.barStatus = new DevComponents.DotNetBar.Bar();
            this.lblStatus = new DevComponents.DotNetBar.LabelItem();
            this.lblReadOnly = new DevComponents.DotNetBar.LabelItem();
            this.rbCompanyName = new System.Windows.Forms.RadioButton();
            this.txtSearchTerm = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rbComment = new System.Windows.Forms.RadioButton();
            this.rbSymbol = new System.Windows.Forms.RadioButton();
            this.rbNote = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barStatus)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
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
            this.symbolGrid.Location = new System.Drawing.Point(0, 122);
            this.symbolGrid.Name = "symbolGrid";
            this.symbolGrid.NoHorizontalScrollBar = false;
            this.symbolGrid.RowHeadingsVisible = false;
            this.symbolGrid.SearchColumn = -1;
            this.symbolGrid.Selection = new System.Drawing.Point(-1, -1);
            this.symbolGrid.SelectionMode = BelbeNix.Controls.Grid.SelectionMode.Multiple;
            this.symbolGrid.Size = new System.Drawing.Size(280, 163);
            this.symbolGrid.SortColumn = -1;
            this.symbolGrid.SortDirection = BelbeNix.Controls.Grid.SortDirection.None;
            this.symbolGrid.SyncRoot = this.symbolGrid;
            this.symbolGrid.TabIndex = 9;
            this.symbolGrid.SelectionChanged += new System.EventHandler(this.symbolGrid_SelectionChanged);
            this.symbolGrid.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.symbolGrid_ItemDrag);
            this.symbolGrid.PaintCell += new BelbeNix.Controls.Grid.PaintCellEventHandler(this.symbolGrid_PaintCell);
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
            this.btnSlideShow,
            this.btnSlideShowFaster,
            this.btnSlideShowSlower});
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
            this.toolbarIcons.TransparentColor = System.Drawing.Color.FromArgb(204, 204, 204);
            this.toolbarIcons.Images.SetKeyName(0, "");
            this.toolbarIcons.Images.SetKeyName(1, "");
            this.toolbarIcons.Images.SetKeyName(2, "");
            this.toolbarIcons.Images.SetKeyName(3, "");
            this.toolbarIcons.Images.SetKeyName(4, "");
            this.toolbarIcons.Images.SetKeyName(5, "");
            this.toolbarIcons.Images.SetKeyName(6, "");
            this.toolbarIcons.Images.SetKeyName(7, "");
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
            // QuickSymbolSearch
            // 
            this.QuickSymbolSearch.Name = "QuickSymbolSearch";
            this.QuickSymbolSearch.Text = "Quick Symbol Search ";
            this.QuickSymbolSearch.Tooltip = "Quick Symbol Search ";
            this.QuickSymbolSearch.Click += new System.EventHandler(this.DNB_ItemClick);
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
            this.barStatus.Location = new System.Drawing.Point(0, 285);
            this.barStatus.Name = "barStatus";
            this.barStatus.Size = new System.Drawing.Size(280, 20);
            this.barStatus.Stretch = true;
            this.barStatus.TabIndex = 4;
            this.barStatus.TabStop = false;
            this.barStatus.Text = "Security Status";
            // 
            // lblStatus
            // 
            this.lblStatus.BorderType = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.lblStatus.CanCustomize = false;
            this.lblStatus.Height = 16;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.PaddingLeft = 2;
            this.lblStatus.Stretch = true;
            this.lblStatus.Text = "0 Securities";
            // 
            // lblReadOnly
            // 
            this.lblReadOnly.BorderType = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.lblReadOnly.CanCustomize = false;
            this.lblReadOnly.ImageIndex = 7;
            this.lblReadOnly.Name = "lblReadOnly";
            // 
            // rbCompanyName
            // 
            this.rbCompanyName.AutoSize = true;
            this.rbCompanyName.Checked = true;
            this.rbCompanyName.Dock = System.Windows.Forms.DockStyle.Left;
            this.rbCompanyName.Location = new System.Drawing.Point(0, 0);
            this.rbCompanyName.Name = "rbCompanyName";
            this.rbCompanyName.Size = new System.Drawing.Size(53, 20);
            this.rbCompanyName.TabIndex = 8;
            this.rbCompanyName.TabStop = true;
            this.rbCompanyName.Text = "Name";
            this.rbCompanyName.CheckedChanged += new System.EventHandler(this.rbCompanyName_CheckedChanged);
            // 
            // txtSearchTerm
            // 
            this.txtSearchTerm.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtSearchTerm.Location = new System.Drawing.Point(9, 25);
            this.txtSearchTerm.Margin = new System.Windows.Forms.Padding(3, 35, 3, 3);
            this.txtSearchTerm.MaxLength = 70;
            this.txtSearchTerm.Name = "txtSearchTerm";
            this.txtSearchTerm.Size = new System.Drawing.Size(259, 20);
            this.txtSearchTerm.TabIndex = 6;
            this.txtSearchTerm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearchTerm_KeyDown);
            this.txtSearchTerm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtSearchTerm_MouseDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Search Term:";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.txtSearchTerm);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 97);
            this.panel1.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.rbComment);
            this.panel2.Controls.Add(this.rbSymbol);
            this.panel2.Controls.Add(this.rbCompanyName);
            this.panel2.Controls.Add(this.rbNote);
            this.panel2.Location = new System.Drawing.Point(10, 53);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(258, 37);
            this.panel2.TabIndex = 11;
            // 
            // rbComment
            // 
            this.rbComment.AutoSize = true;
            this.rbComment.Dock = System.Windows.Forms.DockStyle.Left;
            this.rbComment.Location = new System.Drawing.Point(112, 0);
            this.rbComment.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.rbComment.Name = "rbComment";
            this.rbComment.Size = new System.Drawing.Size(69, 20);
            this.rbComment.TabIndex = 11;
            this.rbComment.Text = "Comment";
            this.rbComment.CheckedChanged += new System.EventHandler(this.rbComment_CheckedChanged);
            // 
            // rbSymbol
            // 
            this.rbSymbol.AutoSize = true;
            this.rbSymbol.Dock = System.Windows.Forms.DockStyle.Left;
            this.rbSymbol.Location = new System.Drawing.Point(53, 0);
            this.rbSymbol.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.rbSymbol.Name = "rbSymbol";
            this.rbSymbol.Size = new System.Drawing.Size(59, 20);
            this.rbSymbol.TabIndex = 9;
            this.rbSymbol.Text = "Symbol";
            this.rbSymbol.CheckedChanged += new System.EventHandler(this.rbSymbol_CheckedChanged);
            // 
            // rbNote
            // 
            this.rbNote.AutoSize = true;
            this.rbNote.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.rbNote.Location = new System.Drawing.Point(0, 20);
            this.rbNote.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.rbNote.Name = "rbNote";
            this.rbNote.Size = new System.Drawing.Size(258, 17);
            this.rbNote.TabIndex = 10;
            this.rbNote.Text = "Chart Memo";
            // 
            // SearchManager
            // 
            this.Controls.Add(this.symbolGrid);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barStatus);
            this.Controls.Add(this.barButtons);
            this.Name = "SearchManager";
            this.Size = new System.Drawing.Size(280, 305);
            this.Resize += new System.EventHandler(this.SearchManager_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.barButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barStatus)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Properties

        public string SearchTerm
        {
            // Trimmed copy of the box text; SerialiseInfo saves this value.
            get { return txtSearchTerm.Text.Trim(); }
        }

        public SearchColumn SearchCol
        {
            // Checks the buttons in a fixed order: Notes, then Comment, then Symbol whenever Name
            // is not checked. So if no button at all is checked, the result is Symbol.
            get
            {
                if (rbNote.Checked)
                    return SearchColumn.Notes;
                if (rbComment.Checked)
                    return SearchColumn.Comment;
                if (!rbCompanyName.Checked)
                    return SearchColumn.Symbol;
                return SearchColumn.CompanyName;
            }
        }

        public bool ListHasSymbols
        {
            get { return _gridData.SymbolList.Count > 0; }
        }

        public bool CanSlideShow
        {
            // A slideshow needs a non-empty list and at most one selected row, so a multi-row
            // selection turns it off.
            get
            {
                return _gridData.SymbolList != null && _gridData.SymbolList.Count > 0 && !(symbolGrid.Selections.Count > 1);
            }
        }

        public int GridSelectionCount
        {
            get { return symbolGrid.Selections.Count; }
        }

        public bool SymbolListHasFocus
        {
            get { return symbolGrid.Focused; }
        }

        public bool SelectedRowsOnly
        {
            // True only when two or more rows are selected. With a single selected row, export and
            // watch list creation work on the whole list instead.
            get { return GridSelectionCount > 1; }
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// BarStatusHeight keeps the largest status bar height seen so far, and the grid takes the
        /// rest of the height. With the designer sizes this is 305 - 122 - 20 = 163.
        /// </summary>
        private void SearchManager_Resize(object sender, EventArgs e)
        {
            if (barStatus.Height > BarStatusHeight)
            {
                BarStatusHeight = barStatus.Height;
            }

            int gridWidth = Width;
            int gridHeight = Height - symbolGrid.Location.Y - BarStatusHeight;
            symbolGrid.Height = gridHeight;
            symbolGrid.Width = Width;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the selected securities to the watch list group held in the item's Tag. Items whose
        /// Tag is not a WatchListGroup are ignored.
        /// </summary>
        private void AddToWatchList_ItemClick(DevComponents.DotNetBar.ButtonItem item)
        {
            

            if (item.Tag == null || !(item.Tag is WatchListGroup))
            {
                
                return;
            } 

            WatchListGroup toGroup = (WatchListGroup)item.Tag;
            SecurityList secList = toGroup.GetSecurities();
  


            string added = "";
            bool first = true;
            // Rows are copied only while the grid has focus. Otherwise the group is still sorted,
            // saved and refreshed, with an empty added string.
            if (symbolGrid.Focused)
            {
                

                SecurityList selected = GetSelectedSymbols();
                if (selected.Count > 0 && item.Tag is WatchListGroup)
                {
                  


                    foreach (Security security in selected)
                    {
                        // Securities already in the group are skipped, and each new one is cloned
                        // so the group does not share objects with the grid. The added symbols
                        // build a comma list such as "BHP,CBA".
                        if (!secList.SecExists(security))
                        {
                            if (first)
                                first = false;
                            else
                                added += ",";
                            added += security.Symbol;
                            Security newSecurity = security.Clone();
                            secList.Add(newSecurity);
                        }
                    }
                }
            }
            secList.Sort();              
            toGroup.UpdateSymbolList(secList);         
            // Tells the main window which symbols were added to which group so its watch list
            // views can refresh.
            _appRoot.FormMDI.refreshDynamicWatchlist("add", added, toGroup, null);
        }

        private void DNB_ItemClick(object sender, EventArgs e)
        {
            // A sender that is not a ButtonItem becomes null, and ItemClick ignores null.
            ItemClick(sender as DevComponents.DotNetBar.ButtonItem);
        }

        /// <summary>
        /// Context menu for the grid. Commands that act on the selection are enabled only when it
        /// holds at least one security with a non-empty symbol.
        /// </summary>
        private void ShowGridContextMenu()
        {

            bool selectedSecurities = GetSelectedSymbols().HasNonEmptySecurity();

            int selectionCount = symbolGrid.Selections.Count;

            // SetItemVisible adds the "MdiSearchMan" prefix to names without "Global", but
            // SetItemEnabled passes names through unchanged. That is why the enable calls spell
            // out full names such as "MdiSearchManExport".
            SetItemVisible("GlobalCreateAsWatchList", true);
            SetItemVisible("GlobalPopupAddToWatchList", true);
            SetItemVisible("GlobalCopy", true);
            SetItemVisible("GlobalCopySymbols", true);
            SetItemVisible("Export", true);

            SetItemEnabled("GlobalCreateAsWatchList", selectedSecurities);
            SetItemEnabled("GlobalPopupAddToWatchList", selectedSecurities);
            SetItemEnabled("GlobalCopy", selectedSecurities);
            SetItemEnabled("GlobalCopySymbols", selectedSecurities);
            SetItemEnabled("MdiSearchManExport", selectedSecurities);

            // The menu's slideshow entry mirrors the toolbar button's enabled and checked state.
            SetItemEnabled("MdiSearchManSlideShow", btnSlideShow.Enabled);
            SetItemChecked("SlideShow", btnSlideShow.Checked);
            _appRoot.FormMDI.ShowContextMenu("PopupSearchList", MousePosition);
        }

        #endregion



        #region Public Methods

        public void UpdateStatusBar()
        {
            // The text is singular only for one item: 0 gives "0 Securities", 1 gives "1 Security"
            // and 5 gives "5 Securities".
            int securityCount = (_gridData.SymbolList == null) ? 0 : _gridData.SymbolList.Count;
            lblStatus.Text = ((securityCount == 1) ? "1 Security" : securityCount.ToString() + " Securities");
            // Image 7 with the label disabled marks a read-only view, and image 6 with the label
            // enabled marks an editable one.
            if (symbolGrid.View.ReadOnly)
            {
                lblReadOnly.ImageIndex = 7;
                lblReadOnly.Enabled = false;
                lblReadOnly.Tooltip = "Non-editable list";
            }
            else
            {
                lblReadOnly.ImageIndex = 6;
                lblReadOnly.Enabled = true;
                lblReadOnly.Tooltip = "Editable list";
            }
        }

        private void SetItemVisible(string name, bool value)
        {
            // Names starting with "Global" are shared main window commands; other names get the
            // panel prefix, so "SlideShow" becomes "MdiSearchManSlideShow".
            name = name.StartsWith("Global") == true ? name : "MdiSearchMan" + name;
            _appRoot.FormMDI.SetItemVisible(name, value);
        }

        private void SetItemChecked(string name, bool value)
        {
            name = name.StartsWith("Global") == true ? name : "MdiSearchMan" + name;
            _appRoot.FormMDI.SetItemChecked(name, value);
        }

        private void SetItemText(string name, string value)
        {
            name = name.StartsWith("Global") == true ? name : "MdiSearchMan" + name;
            _appRoot.FormMDI.SetItemText(name, value);
        }

        private void SetItemToolTip(string name, string value)
        {
            name = name.StartsWith("Global") == true ? name : "MdiSearchMan" + name;
            _appRoot.FormMDI.SetItemToolTip(name, value);
        }

        private void SetItemEnabled(string name, bool value)
        {

            // Unlike the other SetItem helpers, the name is passed unchanged, so callers give the
            // full item name.
            _appRoot.FormMDI.SetItemEnabled(name, value);
        }

        //
        // Event handlers
        //
        private void symbolGrid_DoubleClick(object sender, EventArgs e)
        {
            // The slideshow is stopped first so the timer does not move the selection away from
            // the row the user picked. EnsureSymbolTargetReady opens a chart window when no form
            // already shows a symbol.
            StopSlideShow();
            EnsureSymbolTargetReady();
            Security security = GetSelectedSymbolName();
            // The symbol is pushed only when it differs from the main window's symbol bar, so the
            // same security is not loaded twice.
            if ((security != null) && security.Symbol.Trim() != "" && (!security.Equals(_appRoot.FormMDI.SymbolBarSecurity)))
            {
                _appRoot.FormMDI.SetSymbol(security);
            }
            // In chart memo mode the raw box text, untrimmed, becomes the chart's highlight term.
            // The notes pane is opened if hidden, otherwise its notes are reloaded so the new
            // highlight shows.
            if (this.rbNote.Checked && (_appRoot.SelectedForm is FormChart))
            {
                FormChart selectedForm = (FormChart)_appRoot.SelectedForm;
                selectedForm.Chart.NoteHighlightTerm = txtSearchTerm.Text;
                if (!selectedForm.Chart.NotesPaneVisible)
                {
                    selectedForm.Chart.ToggleNotesPane();
                }
                else
                {
                    selectedForm.Chart.LoadNotes();
                }

            }
        }

        private void symbolGrid_SelectionChanged(object sender, EventArgs e)
        {
            // During a slideshow tick _supressSelectionChanged is true, so this StopSlideShow call
            // does nothing and the timer keeps running. A user's own selection change does stop
            // it. Unlike a double-click, this path never opens a chart window.
            StopSlideShow();
            Security security = GetSelectedSymbolName();
            if ((security != null) && security.Symbol.Trim() != "" && (!security.Equals(_appRoot.FormMDI.SymbolBarSecurity)))
            {
                _appRoot.FormMDI.SetSymbol(security);
            }
            if (this.rbNote.Checked && (_appRoot.SelectedForm is FormChart))
            {
                FormChart selectedForm = (FormChart)_appRoot.SelectedForm;
                selectedForm.Chart.NoteHighlightTerm = txtSearchTerm.Text;
                if (!selectedForm.Chart.NotesPaneVisible)
                {
                    selectedForm.Chart.ToggleNotesPane();
                }
                else
                {
                    selectedForm.Chart.LoadNotes();
                }

            }
        }

        private void symbolGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the slideshow and is marked handled so the grid does not act on it.
            // Plus and minus zoom the selected chart's time axis and still pass on to the grid.
            if (e.KeyData == Keys.Space)
            {
                ToggleSlideShow();
                e.Handled = true;
            }
            else if ((e.KeyData == Keys.Add) && (_appRoot.SelectedChart != null))
            {
                _appRoot.SelectedChart.TimeAxis.ZoomIn();
            }
            else if ((e.KeyData == Keys.Subtract) && (_appRoot.SelectedChart != null))
            {
                _appRoot.SelectedChart.TimeAxis.ZoomOut();
            }
        }

        private void symbolGrid_MouseUp(object sender, MouseEventArgs e)
        {
            StopSlideShow();
            if (e.Button == MouseButtons.Right)
            {
                // Without a list there is nothing to act on, so no menu is shown.
                if (_gridData.SymbolList == null)
                    return;

                Security security = GetSelectedSymbolName();
                // The right-clicked security is parked on the main window before the menu opens,
                // so menu commands can use it.
                if (security != null && security.Symbol.Trim() != "")
                    _appRoot.FormMDI.PendingSecurity = security;
                ShowGridContextMenu();
            }
        }

        private Security GetSelectedSymbolName()
        {
            // Uses the row of the current cell; Selection.Y is -1 when nothing is selected, which
            // GetRowSecurity turns into null.
            return GetRowSecurity(symbolGrid.Selection.Y);
        }

        private SecurityList GetSelectedSymbols()
        {
            SecurityList result = new SecurityList();

            // Selections holds row numbers as strings, so each is parsed. Rows that map to no
            // security are left out.
            foreach (string rowSel in symbolGrid.Selections)
            {
                Security security = GetRowSecurity(int.Parse(rowSel));
                if (security != null)
                {
                    result.Add(security);
                }
            }
            return result;
        }

        private Security GetRowSecurity(int row)
        {
            if (row < 0)
                return null;
            // Sorting can reorder rows, so a view row is mapped back to its data index first. An
            // index outside the list, like a negative row, gives null.
            int index = symbolGrid.View.DataRow(row);
            if ((index < 0) || (index >= _gridData.SymbolList.Count))
                return null;
            return _gridData.SymbolList[index];
        }

        private void symbolGrid_PaintCell(object sender, PaintCellEventArgs e)
        {
            // Paints the background and text itself and sets Handled, so the grid's default cell
            // painting is skipped.
            e.DrawBackground();
            string searchWord = txtSearchTerm.Text;
            if (!symbolGrid.IsBeingEdited(e.Row, e.Column))
            {
                // The search word is highlighted only in the column the active mode searched:
                // column 0 for Symbol, 1 for Name and 2 for Comment or Chart Memo. Other cells are
                // drawn plainly.
                if (((e.Column == 0) && rbSymbol.Checked) || ((e.Column == 1) && rbCompanyName.Checked) || ((e.Column == 2) && rbComment.Checked) || ((e.Column == 2) && rbNote.Checked))
                {
                    e.DrawTextWithHighLight2(e.Text, searchWord);
                }
                else
                {
                    e.DrawText(e.Text);
                }
            }


            // The security's tag marker is drawn in whichever view column currently shows data
            // column 0, so it follows that column if columns move.
            if (e.Column == symbolGrid.View.ViewCol(0))
            {
                Security security = GetRowSecurity(e.Row);
                if (security != null)
                {
                    security.DrawTag(e.Graphics, e.Bounds);
                }
            }
            e.Handled = true;
        }


        private void SelectSymbolColumn()
        {
            // Keeps the selected row but moves the selection to the view column that shows data
            // column 0.
            if (symbolGrid.Selection != Grid.NoSelection)
            {
                symbolGrid.Selection = new Point(symbolGrid.View.ViewCol(0), symbolGrid.Selection.Y);
            }
        }

        private void symbolGrid_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The grid reports the dragged cell as a Point; anything else is not a grid drag and
            // is ignored.
            if (!(e.Item is Point))
                return;
            Point point = (Point)e.Item;
            try
            {
                Security security = GetRowSecurity(point.Y);
                // The dragged data carries a copy of the selected row numbers. Copying keeps the
                // payload fixed if the selection changes during the drag.
                IDataObject data = new DataObject(symbolGrid.Selections.Clone());
                DragDropEffects effect = DragDropEffects.Copy | DragDropEffects.Scroll;
                // Only an editable list offers Move. ListDragInfo tells the drop side which rows
                // to delete from this list.
                if (!symbolGrid.View.ReadOnly)
                {
                    ListDragInfo dragInfo = new ListDragInfo();
                    dragInfo.DeleteRows = (SelectionList)(symbolGrid.Selections.Clone());
                    data.SetData(dragInfo);
                    effect |= DragDropEffects.Move;
                }
                // Any exception thrown while setting up or running the drag is caught and dropped,
                // so a failed drag leaves the panel as it was.
                symbolGrid.DoDragDrop(data, effect);
            }
            catch
            {
            }
        }

        #endregion


        #region SlideShow

        public void ToggleSlideShow()
        {
            // Stops a running slideshow. Otherwise it starts one only if CanSlideShow allows it.
            if (btnSlideShow.Checked)
                StopSlideShow();
            else if (CanSlideShow)
                StartSlideShow();
        }

        private void StartSlideShow()
        {
            // A chart window is made ready before the timer starts, so each step has a form to
            // show its security in.
            EnsureSymbolTargetReady();
            btnSlideShow.Checked = true;
            timerSlideShow.Enabled = true;
            btnSlideShowFaster.Enabled = true;
            btnSlideShowSlower.Enabled = true;

            // Display the first one
            timerSlideShow_Tick(timerSlideShow, EventArgs.Empty);
        }

        private void StopSlideShow()
        {
            // While the tick itself is changing the selection, the stop request raised by
            // SelectionChanged is ignored. Afterwards the start button is re-enabled only if a
            // slideshow is still possible.
            if (_supressSelectionChanged == false)
            {
                btnSlideShow.Checked = false;
                timerSlideShow.Enabled = false;
                btnSlideShowFaster.Enabled = false;
                btnSlideShowSlower.Enabled = false;
                btnSlideShow.Enabled = CanSlideShow;
            }
        }

        private void timerSlideShow_Tick(object sender, EventArgs e)
        {
            // An empty grid has nothing to step through.
            if (symbolGrid.RowCount == 0)
                return;
            int next = NextSlideShowRow();
            // Wraps to the first row when no later row holds a security. This happens when the
            // slideshow is started with the last row selected.
            if (next == symbolGrid.RowCount)
                next = 0;
            // The flag brackets only the selection change, so SelectionChanged still pushes the
            // new symbol but cannot stop the slideshow.
            _supressSelectionChanged = true;
            symbolGrid.Selection = new Point(0, next);
            _supressSelectionChanged = false;
            // The slideshow stops on the last row instead of looping. For example, with 3 rows and
            // row 1 selected, the tick selects row 2; the next lookup returns 3, which equals
            // RowCount, so it stops.
            if (NextSlideShowRow() == symbolGrid.RowCount)
            {
                StopSlideShow();
            }
        }

        private int NextSlideShowRow()
        {
            // With no selection the result is row 0. Otherwise rows are scanned forward from the
            // selected one, skipping rows without a security, and RowCount is returned when none
            // remain.
            int next = 0;
            if (symbolGrid.Selection != Grid.NoSelection)
            {
                next = symbolGrid.Selection.Y;
                bool foundNext = false;
                while (!foundNext)
                {
                    next++;
                    if (next >= symbolGrid.RowCount)
                        return symbolGrid.RowCount;
                    if (GetRowSecurity(next) != null)
                        foundNext = true;
                }
            }
            if (next > symbolGrid.RowCount)
                next = symbolGrid.RowCount;
            return next;
        }


        #endregion






        #region Saving, Loading and Copying List Of Symbols etc


        private void PromptSaveAsCSV()
        {
            // Builds the default file name from MakeValidFileName with an empty name, then adds
            // ".csv".
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV Report (*.csv)|*.csv|All Files (*.*)|*.*";
            string csvFilename = BelbeNix.Utils.Path.MakeValidFileName("", false);
            csvFilename += ".csv";
            dialog.FileName = csvFilename;

            // A cancelled dialog writes nothing.
            if (dialog.ShowDialog(this) != DialogResult.Cancel)
            {
                try
                {
                    using (StreamWriter streamWriter = new StreamWriter(dialog.FileName))
                    {
                        bool selectedRowsOnly = SelectedRowsOnly;
                        // Exports only the selected rows when two or more are selected, and the
                        // whole grid otherwise.
                        streamWriter.Write(symbolGrid.ExportToString(SelectedRowsOnly, true));
                    }
                }
                catch (Exception exception)
                {
                    // Write errors are reported in a message box with the exception text instead
                    // of being thrown to the caller.
                    MessageBox.Show("A problem was encountered while trying to save your report as a CSV file:" + "\r\n" + exception.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }


            }
        }


        private SecurityList GetGridSelectedList()
        {
            // Collects the securities of the selected rows; row numbers that map to no security
            // are skipped.
            SecurityList list = new SecurityList();

            foreach (string s in symbolGrid.Selections)
            {
                Security security = GetRowSecurity(int.Parse(s));
                if (security != null)
                    list.Add(security);
            }
            return list;
        }

        private void CopySymbolList()
        {
            // Puts the selected securities on the clipboard as the same drop object they would
            // carry in a drag.
            Clipboard.SetDataObject(GetGridSelectedList().GetDropObject());
        }

        private void CreateWatchList()
        {
            // Needs at least one selected row. With exactly one selected, SelectedRowsOnly is
            // false, so all listed securities go into the new watch list; for example, one
            // selected row in ten gives a ten-security list.
            if (symbolGrid.Selections.Count > 0)
                WatchListGroup.CreateAsWatchList(SelectedRowsOnly ? GetGridSelectedList() : _gridData.SymbolList, "WatchList", _appRoot);

        }

        #endregion

        #region Interfaces

        private void EnsureSymbolTargetReady()
        {
            // Acts only when no form is selected or the selected form has no symbol. It then opens
            // a chart with the selected security, or the first listed one when nothing is
            // selected, and does nothing for an empty list.
            if (_appRoot.SelectedForm == null || !_appRoot.SelectedForm.HasSymbol)
            {
                Security selected = GetSelectedSymbolName();
                if (selected == null && _gridData.SymbolList != null && _gridData.SymbolList.Count > 0)
                    selected = _gridData.SymbolList[0];
                if (selected != null)
                {
                    _appRoot.FormMDI.NewChartWindow(null, selected);
                }
            }
        }

        public bool ShouldSuppressDataError()
        {
            // Preferences asks this through the registration made in the constructor; data errors
            // are suppressed while the grid has focus.
            return symbolGrid.Focused;
        }

        #endregion

        #region IDockingControl Implementation

        public void RefreshSymbolGrid()
        {
        }

        public void SetFocus()
        {
            // The search box is the focus target for the docking host and for OnLostFocus.
            txtSearchTerm.Focus();
        }

        #endregion

        private void txtSearchTerm_GotFocus(object sender, EventArgs e)
        {
            // Remembers that focus just arrived so the next mouse press can select the existing
            // text.
            gotFocus = true;
        }

        private void txtSearchTerm_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the first click after gaining focus selects all of the text, so a new term
            // replaces the old one. Later clicks place the caret normally.
            if (gotFocus)
            {
                txtSearchTerm.SelectAll();
                gotFocus = false;
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Whenever the panel loses focus, focus is sent back to the search box.
            SetFocus();
        }


        #region Serialising
        public SerialiseInfo SerialiseInfo
        {
            get
            {
                // Saves the trimmed search term and the active search mode.
                return new SearchManagerSerialiseInfo(SearchTerm, SearchCol);
            }
            set
            {
                // Restores the term and mode, then runs the search so the grid matches them.
                // Checking a Name, Symbol or Comment button also raises that button's
                // CheckedChanged, which itself runs Search.
                if (value is SearchManagerSerialiseInfo)
                {
                    SearchManagerSerialiseInfo info = (SearchManagerSerialiseInfo)value;
                    txtSearchTerm.Text = info.SearchTerm;
                    if (info.SearchCol == SearchColumn.CompanyName)
                        rbCompanyName.Checked = true;
                    else if (info.SearchCol == SearchColumn.Symbol)
                        rbSymbol.Checked = true;
                    else if (info.SearchCol == SearchColumn.Comment)
                        rbComment.Checked = true;
                    else if (info.SearchCol == SearchColumn.Notes)
                        rbNote.Checked = true;
                    Search();
                }
            }
        }

        #endregion

        #region Interfaces

        public void UpdateEditMenu()
        {
            // The edit menu entries are always shown. Their enabled state is changed only while
            // the grid is focused or active, and otherwise keeps whatever was set before.
            SetItemVisible("GlobalCopy", true);
            SetItemVisible("GlobalCopySymbols", true);
            SetItemVisible("GlobalSelectAll", true);
            SetItemVisible("GlobalCreateAsWatchList", true);
            SetItemVisible("GlobalPopupAddToWatchList", true);
            if (symbolGrid.Focused || ActiveControl == symbolGrid)
            {
                bool enabled = GetSelectedSymbols().HasNonEmptySecurity();
                SetItemEnabled("GlobalCopy", enabled);
                SetItemEnabled("GlobalCopySymbols", enabled);
                SetItemEnabled("GlobalSelectAll", true);
                SetItemEnabled("GlobalCreateAsWatchList", enabled);
                SetItemEnabled("GlobalPopupAddToWatchList", enabled);
            }
        }

        public void ItemClick(DevComponents.DotNetBar.ButtonItem item)
        {
            if (item == null)
                return;
            // Reduces menu, toolbar and context item names to one command name. For example,
            // "btnSlideShowFaster" becomes "SlideShowFaster", and "MdiSearchManExportContext" is
            // cut at "Context" and then stripped to "Export".
            string name = item.Name;
            if (name.IndexOf("Context") > -1)
                name = name.Substring(0, name.IndexOf("Context"));

            if (name.StartsWith("btn"))
                name = name.Substring("btn".Length);
            if (name.StartsWith("MdiSearchMan"))
                name = name.Substring("MdiSearchMan".Length);
            // Items whose reduced name starts with "WatchList" add the selection to the watch list
            // in their Tag instead of running a named command.
            if (name.StartsWith("WatchList"))
            {
                AddToWatchList_ItemClick(item);
                return;
            }

            // Names with no matching case do nothing.
            switch (name)
            {
                case "SlideShow":
                    // This toggle starts a slideshow without checking CanSlideShow, unlike
                    // ToggleSlideShow.
                    if (btnSlideShow.Checked)
                        StopSlideShow();
                    else
                        StartSlideShow();
                    break;
                case "SlideShowFaster":
                    timerSlideShow.Faster();
                    break;
                case "SlideShowSlower":
                    timerSlideShow.Slower();
                    break;
                case "GlobalCopySymbols":
                    CopySymbolList();
                    break;
                case "GlobalCreateAsWatchList":
                    CreateWatchList();
                    break;
                case "GlobalCopy":
                    symbolGrid.CopyToClipboard(true);
                    break;
                case "GlobalSelectAll":
                    symbolGrid.SelectAll();
                    // Focus is moved to the grid so the select-all is visible and later edit
                    // commands apply to it.
                    if (!symbolGrid.Focused)
                        symbolGrid.Focus();
                    break;
                case "GlobalSaveAsCSV":
                case "Export":
                    PromptSaveAsCSV();
                    break;

            }
        }

        public void Populate()
        {

        }
        private void Search()
        {
            // Clears sorting so results appear in the order the search built them.
            symbolGrid.SortColumn = -1;

            string searchTerm = txtSearchTerm.Text.Trim();
            SecurityList list = new SecurityList();

            // Comment mode requires a non-empty term. With an empty term the list stays empty and
            // customColumnCount keeps its previous value.
            if (rbComment.Checked)
            {
                if (searchTerm.Length > 0)
                {
                    // Comment mode shows 4 columns. The three result collections are rebuilt
                    // before the recursive scan of the watch list folder fills them.
                    _gridData.customColumnCount = 4;
                    wlResultDict = new Dictionary<string, string>();
                    wlList = new List<watchlistStock>();
                    wlMetastockList = new List<watchlistStock>();
                    SearchCommentOnWatchlistDirectoryLevel(Preferences.WatchListPath);
                    // Each dictionary entry holds comma-joined symbols that share one prefix, so
                    // each group is fetched from the data source in one lookup and merged into the
                    // list.
                    foreach (KeyValuePair<string, string> row in wlResultDict)
                    {
                        list.AddMergeList(SourceManager.DataSource.SearchSecurityBySymbolList(row.Value));
                    }

                    if (wlMetastockList.Count > 0)
                    {
                        // MetaStock hits are ordered by path and rebuilt from a serialised
                        // "symbol|ms|path=..." string. Their display name is taken from the
                        // metadata entry with the same symbol and a case-insensitive path match.
                        wlMetastockList.Sort((x, y) => x.metastockPath.CompareTo(y.metastockPath));
                        foreach (watchlistStock s in wlMetastockList)
                        {
                            MetaStockSecurity mssec = MetaStockSecurity.Deserialize(s.symbol + "|ms|path=" + s.metastockPath);
                            if (mssec != null)
                            {
                                list.Add(mssec);
                                var mdMatch = BelbeNix.Common.Utils.MetaStockMetaDataList.Find(x => x.Path.ToLower() == s.metastockPath.ToLower() && x.Symbol == s.symbol);
                                if (mdMatch != null)
                                {
                                    mssec.SymbolRef.SecInfo.szName = mdMatch.Name;
                                }
                            }
                        }
                    }
                    SecurityList listExtended = new SecurityList();
                    foreach (Security sec in list)
                    {

                        // A security is cloned once for each watch list entry with its symbol, and
                        // its comment becomes "comment|wl|watchlist name". So a symbol found in
                        // two watch lists gives two rows.
                        foreach (watchlistStock wl in wlList.FindAll(x => (x.symbol == sec.Symbol)))
                        {
                            Security csec = sec.Clone();
                            csec.Comment = wl.comment + "|wl|" + wl.watchlistName;
                            listExtended.Add(csec);

                        }
                        if (wlMetastockList.Count > 0)
                        {
                            foreach (watchlistStock wl in wlMetastockList.FindAll(x => (x.symbol == sec.Symbol)))
                            {
                                Security csec = sec.Clone();
                                csec.Comment = wl.comment + "|wl|" + wl.watchlistName;
                                listExtended.Add(csec);

                            }
                        }
                    }
                    // If no clones were made, the plain fetched list is shown instead.
                    if (listExtended.Count > 0)
                    {
                        list = listExtended;
                    }
                }
            }
            else if (rbNote.Checked)
            {
                if (searchTerm.Length > 0)
                {
                    // Note mode shows 3 columns with custom headings. SearchNotes rebuilds
                    // wlResultDict and wlList for this search.
                    _gridData.customColumnCount = 3;
                    List<string> customHeadingList = new List<string>();
                    customHeadingList.Add("Symbol");
                    customHeadingList.Add("Name");
                    customHeadingList.Add("Note");
                    _gridData.headingList = customHeadingList;

                    SearchNotes(Preferences.SecurityNotesPath);
                    foreach (KeyValuePair<string, string> row in wlResultDict)
                    {
                        list.AddMergeList(SourceManager.DataSource.SearchSecurityBySymbolList(row.Value));
                    }
                    SecurityList listExtended = new SecurityList();
                    foreach (Security sec in list)
                    {
                        // Each security found gets a row for each matching note entry, with the
                        // note excerpt as its comment.
                        foreach (watchlistStock wl in wlList.FindAll(x => (x.symbol == sec.Symbol)))
                        {
                            Security csec = sec.Clone();
                            csec.Comment = wl.comment;
                            listExtended.Add(csec);

                        }
                    }
                    if (listExtended.Count > 0)
                    {
                        list = listExtended;
                    }
                }
            }
            else
            {
                // Name and symbol mode uses the standard columns and asks the data source
                // directly; Symbol mode is chosen when rbSymbol is checked, Name otherwise.
                _gridData.customColumnCount = 0;
                _gridData.IsWatchList = false;
                list = SourceManager.DataSource.SearchSecurityByName(searchTerm, rbSymbol.Checked ? SearchColumn.Symbol : SearchColumn.CompanyName);
            }
            // Hidden columns are restored before the list is set. Custom-column modes also apply
            // SetColumnMetrics(1, 5).
            symbolGrid.View.ShowAllColumns();
            if (_gridData.customColumnCount > 0)
            {
                symbolGrid.SetColumnMetrics(1, 5);
            }
            // Assigning SymbolList is the step that puts the results in the grid, so the status
            // bar is updated after it.
            _gridData.SymbolList = list;
            
            UpdateStatusBar();

            
        }

        private void txtSearchTerm_KeyDown(object sender, KeyEventArgs e)
        {

            // Pressing Enter in the box runs the search. Changing the text alone does not.
            if (e.KeyCode == Keys.Return)
            {
                Search();
                
            }
        }

        private void rbCompanyName_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on the button being cleared as well as the one being set, so
            // switching between Name, Symbol and Comment can run Search twice, both times in the
            // new mode.
            Search();
        }

        private void rbSymbol_CheckedChanged(object sender, EventArgs e)
        {
            Search();
        }

        private void SearchNotes(string folder)
        {
            // Only files directly in the notes folder are read; subfolders are not searched.
            // Scanning ends early once KillSearchWatchlistFile is true.
            string[] fileEntries = Directory.GetFiles(folder);
            wlResultDict = new Dictionary<string, string>();
            wlList = new List<watchlistStock>();
            foreach (string fileName in fileEntries)
            {
                SearchNoteFile(fileName);
                if (KillSearchWatchlistFile)
                    break;
            }
        }

        /// <summary>
        /// Checked after each file and subfolder by the folder scans, which stop as soon as it is
        /// true.
        /// </summary>
        bool KillSearchWatchlistFile = false;

        private void SearchNoteFile(string file)
        {
            watchlistStock wl = new watchlistStock();
            if (File.Exists(file))
            {
                // Only files whose extension contains "rtf" are read, and their RTF is turned into
                // plain text through a RichTextBox.
                if (Path.GetExtension(file).ToLower().Contains("rtf"))
                {
                    string prefix = "";
                    string symbol = "";
                    RichTextBox temp = new RichTextBox();
                    string rtContent = File.ReadAllText(file);

                    temp.Rtf = rtContent;
                    string txtContent = temp.Text;
                    string searchTerm = txtSearchTerm.Text;
                    string resultSentence = "";
                    // A term made only of spaces matches nothing. The match is a case-insensitive
                    // search for the whole, untrimmed term as one piece of text.
                    if (searchTerm.Replace(" ", "").Length > 0)
                    {
                        string txtContentLower = txtContent.ToLower();
                        string searchTermLower = searchTerm.ToLower();
                        if (txtContentLower.Contains(searchTermLower))
                        {

                            // The note's file name gives the symbol, so "BHP.rtf" gives "BHP".
                            // Symbols with the same prefix are joined with commas under one
                            // dictionary key.
                            symbol = Path.GetFileNameWithoutExtension(file);
                            prefix = DButils.getPrefixSymbol(symbol);

                            if (wlResultDict.ContainsKey(prefix))
                                wlResultDict[prefix] = wlResultDict[prefix] + "," + symbol;
                            else
                                wlResultDict.Add(prefix, symbol);

                            // Only an excerpt around the first match is kept as the row's comment.
                            resultSentence = findSentence(txtContent, searchTerm);

                            wl = new watchlistStock();
                            wl.comment = resultSentence;
                            wl.symbol = symbol;
                            wlList.Add(wl);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// utility
        /// </summary>
        /// <param name="txt">Comment</param>
        /// <param name="term">searchTerm</param>
        /// <returns></returns>
        private string findSentence(string txt, string term)
        {
            // Builds an excerpt from the first case-insensitive match: up to 20 characters before
            // it, the matched text and 20 characters after it, with "..." wherever text was cut.
            // No match gives an empty string.
            string answer = "";
            string txtLower = txt.ToLower();
            string termLower = term.ToLower();
            if (txtLower.Contains(termLower))
            {
                int preCountBegin = 20;
                int postCountEnd = 20;
                int idx = txtLower.IndexOf(termLower);
                idx = idx - preCountBegin;
                string strPre = "...";
                // Near the start, the unused leading space is added to the trailing part. For a
                // match at index 5, idx becomes -15, so the excerpt starts at 0 with no leading
                // "..." and takes 35 characters after the term.
                if (idx <= 0)
                {
                    postCountEnd = postCountEnd + Math.Abs(idx);
                    idx = 0;
                    strPre = "";
                }
                // The part before the term. For a match at index 50 this is "..." followed by
                // characters 30 to 49.
                answer = strPre + txt.Substring(idx, txtLower.IndexOf(termLower) - idx);

                strPre = "...";
                // new start
                idx = txtLower.IndexOf(termLower);

                // Term plus trailing context. If that runs to or past the end, it is cut at the
                // end of the text and no trailing "..." is added.
                int substringLength = postCountEnd + term.Length;
                if (substringLength >= txt.Length - idx)
                {
                    substringLength = txt.Length - idx;
                    strPre = "";
                }

                answer = answer + txt.Substring(idx, substringLength) + strPre;

            }

            return answer;
        }

        private void SearchCommentOnWatchlistDirectoryLevel(string folder)
        {
            // Depth-first walk: every subfolder is searched before the files of the current
            // folder.
            string[] subDirEntries = Directory.GetDirectories(folder);
            foreach (string subDirName in subDirEntries)
            {
                SearchCommentOnWatchlistDirectoryLevel(subDirName);
                if (KillSearchWatchlistFile)
                    break;
            }

            string[] fileEntries = Directory.GetFiles(folder);
            foreach (string fileName in fileEntries)
            {
                SearchCommentOnWatchlistFile(fileName);
                if (KillSearchWatchlistFile)
                    break;
            }
        }

        private void SearchCommentOnWatchlistFile(string file)
        {
            if (File.Exists(file))
            {
                // The whole file is checked first, so files without the words in order are skipped
                // before line-by-line parsing. Since "." does not cross line breaks, the words
                // must appear on one line.
                string txt = File.ReadAllText(file);
                string term = txtSearchTerm.Text.TrimEnd();
                string txtTarget = txt.ToLower();
                if (ContainsAllWords(txtTarget, term))
                {
                    string[] lines = txt.Split('\n');
                    string symbol = "";
                    string comment = "";
                    string metastockPath = "";

                    string symbolNode = "symbol=\"";
                    string commentNode = "comment=\"";
                    string metastockPathNode = "MetaStock path=\"";
                    string prefix = "";
                    string tmp = "";

                    watchlistStock wl = new watchlistStock();
                    bool validComment = false;
                    bool issymbol = false;

                    foreach (string l2 in lines)
                    {

                        // A MetaStock path attribute is taken only after a valid comment was found
                        // on an earlier line. It marks that entry as complete, and the path is
                        // read up to the next quote.
                        if ((l2.IndexOf(metastockPathNode) > -1) & validComment)
                        {
                            tmp = l2.Substring(l2.IndexOf(metastockPathNode) + metastockPathNode.Length);
                            metastockPath = tmp.Substring(0, tmp.IndexOf("\""));
                            issymbol = true;      
                        }

                        // Parses a line with a symbol attribute whose own text contains all words.
                        // The symbol is the text between symbol=" and the next quote, HTML-decoded
                        // so "&amp;" becomes "&".
                        if (l2.IndexOf(symbolNode) > -1 && ContainsAllWords(l2.ToLower(), term))
                        {
                            tmp = l2.Substring(l2.IndexOf(symbolNode) + symbolNode.Length);
                            symbol = tmp.Substring(0, tmp.IndexOf("\""));
                            symbol = System.Web.HttpUtility.HtmlDecode(symbol);
                            // If the line has no comment attribute, IndexOf returns -1 and tmp
                            // starts 8 characters into the remainder, or is empty when the
                            // remainder is shorter. The following quote check
                            // then decides whether anything is taken.
                            tmp = tmp.Substring(Math.Min(tmp.IndexOf(commentNode) + commentNode.Length, tmp.Length));

                            // An empty comment, such as comment="", has its quote at index 0 and
                            // is skipped. The decoded comment must itself contain all search
                            // words.
                            if (tmp.IndexOf("\"") > 0)
                            {

                                comment = tmp.Substring(0, tmp.IndexOf("\""));
                                comment = System.Web.HttpUtility.HtmlDecode(comment);
                                if (ContainsAllWords(comment, term))
                                {
                                    validComment = true;
                                    // A self-closing line completes the entry at once. Otherwise
                                    // it waits for a MetaStock path on a later line.
                                    if (l2.IndexOf("/>") > -1)
                                        issymbol = true;
                                }
                            }
                        }



                        // A complete entry is recorded and the parse state is reset for the next
                        // one. Entries without a MetaStock path are grouped by prefix for the data
                        // source lookup and go to wlList; MetaStock entries go only to
                        // wlMetastockList. The watch list name is the file name without its
                        // extension.
                        if (validComment & issymbol)
                        {
                            issymbol = false;
                            validComment = false;
                            if (metastockPath.Length == 0)
                            {

                                prefix = DButils.getPrefixSymbol(symbol);
                                if (wlResultDict.ContainsKey(prefix))
                                    wlResultDict[prefix] = wlResultDict[prefix] + "," + symbol;
                                else
                                    wlResultDict.Add(prefix, symbol);
                            }
                            wl = new watchlistStock();
                            wl.symbol = symbol;
                            wl.comment = comment;
                            wl.watchlistName = Path.GetFileNameWithoutExtension(file);
                            wl.metastockPath = metastockPath;
                            if (wl.metastockPath.Length == 0)
                            {
                                wlList.Add(wl);
                            }
                            else
                            {
                                wlMetastockList.Add(wl);
                            }
                            metastockPath = "";
                            symbol = "";
                            comment = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive test that the words appear in the given order, with anything between
        /// them. For example, "gold mine" matches "gold price and mine" but not "mine near gold".
        /// Blank input words give false.
        /// </summary>
        private bool ContainsAllWords(string input, string words)
        {
            // Split the words on whitespace
            string[] wordArray = words.Split(new char[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries); 

            if (wordArray == null || wordArray.Length == 0)
                return false;
            
            // Escape the words in case they contain characters that would mess up the regex (like "$".
            wordArray = Array.ConvertAll(wordArray, Regex.Escape); 
            // "." = any character, "*" = the proceeding can occur any number of times, including zero.
            string pattern = "(?i)" + string.Join(".*", wordArray);  
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Whole-word variant where order does not matter. Any keyword is matched between word
        /// boundaries, and the result is true when every keyword appears at least once, so "gold
        /// mine" matches "a mine of gold". Blank input or no keywords gives false.
        /// </summary>
        private bool _ContainsAllWords(string input, string keywords)
        {
            string[] wordArray = keywords.Split(new char[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (string.IsNullOrWhiteSpace(input) || wordArray == null || wordArray.Length == 0)
                return false;

            // Create a regex pattern that matches any of the keywords, case-insensitively.
            string pattern = $@"\b({string.Join("|", wordArray)})\b";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);

            // Use LINQ to get distinct matches (case-insensitived) from the input text.
            var matches = regex.Matches(input)
                .Cast<Match>()
                .Select(m => m.Value.ToLower())
                .Distinct();

            // Check if all keywords are found among the matches.
            return wordArray.All(w => matches.Contains(w.ToLower()));
        }

        public void CheckChartMemoCheckBoxEnabled()
        {

            // Chart memo search is disabled while the data source is MetaStock and enabled for any
            // other source.
            if (SourceManager.Source == Source.MetaStock)
            {
                rbNote.Enabled = false;
                return;
            }

            rbNote.Enabled = true;
        }
        private void rbComment_CheckedChanged(object sender, EventArgs e)
        {
            Search();
        }
        #endregion


        #region Fields & class
        /// <summary>
        /// Serves as both the grid's data and format. Its SymbolList is the row source that
        /// GetRowSecurity indexes, and its customColumnCount and headingList change the columns per
        /// search mode.
        /// </summary>
        private SymbolGridData _gridData;
        private AppRoot _appRoot;
        /// <summary>
        /// Set only around the slideshow's own selection change, so StopSlideShow ignores the
        /// SelectionChanged that change raises.
        /// </summary>
        private bool _supressSelectionChanged;
        private TimerController timerSlideShow;
        private BelbeNix.Controls.Grid.Grid symbolGrid;
        private DevComponents.DotNetBar.Bar barButtons;
        private DevComponents.DotNetBar.ButtonItem btnSlideShow;
        private DevComponents.DotNetBar.ButtonItem btnSlideShowFaster;
        private DevComponents.DotNetBar.ButtonItem btnSlideShowSlower;
        private System.Windows.Forms.ImageList toolbarIcons;
        private DevComponents.DotNetBar.Bar barStatus;
        private DevComponents.DotNetBar.LabelItem lblStatus;
        private DevComponents.DotNetBar.LabelItem lblReadOnly;
        private DevComponents.DotNetBar.ButtonItem QuickSymbolSearch;
        private System.Windows.Forms.RadioButton rbCompanyName;
        private System.Windows.Forms.TextBox txtSearchTerm;
        private Label label1;
        private Panel panel1;
        private RadioButton rbSymbol;
        private RadioButton rbNote;
        private Panel panel2;
        private RadioButton rbComment;

        /// <summary>
        /// Maps a symbol prefix from DButils.getPrefixSymbol to comma-joined symbols found by the
        /// file scans. Search fetches each value in one data source lookup.
        /// </summary>
        private Dictionary<string, string> wlResultDict = new Dictionary<string, string>();
        /// <summary>
        /// File scan hits for data source symbols, holding the matched comment or note excerpt and,
        /// for watch lists, the list name.
        /// </summary>
        private List<watchlistStock> wlList = new List<watchlistStock>();
        /// <summary>
        /// Watch list hits that carry a MetaStock path; they are rebuilt as MetaStockSecurity
        /// objects instead of being fetched by symbol.
        /// </summary>
        private List<watchlistStock> wlMetastockList = new List<watchlistStock>();

        /// <summary>
        /// Drag payload for an editable list, naming the selected rows to delete after a Move drop.
        /// </summary>
        private class ListDragInfo
        {
            public SelectionList DeleteRows;
        }

        private IContainer components;

        #endregion

        /// <summary>
        /// Largest status bar height seen by the Resize handler; it starts at 0.
        /// </summary>
        int BarStatusHeight;

        /// <summary>
        /// Set when the search box gains focus and cleared by the first mouse press that follows.
        /// </summary>
        private bool gotFocus;
    }
}
