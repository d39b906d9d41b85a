namespace PortfolioManager.Core.View
{
    partial class TransactionActivityView
    {
        public int TransactionID { get { return transactionId; } set { transactionId = value; } }
        public string Symbol { get { return symbol; } set { symbol = value; } }
        public global::PortfolioManager.Core.Model.TRANSACTION_TYPE Type { get { return type; } set { type = value; } }
        public global::PortfolioManager.Core.Model.TRANSACTION_POSITION Position { get { return position; } set { position = value; } }
        public BelbeNix.BullCharts.Common.IDataSource DataSource { get { return _dataSource; } set { _dataSource = value; } }

        public bool IsUpdated { get { return isUpdated; } }
        protected override Xceed.Grid.GridControl Grid
        {
            get { return this.grid; }
        }

        protected override Xceed.Grid.Collections.CellList ColumnManagerCells
        {
            get { return this.columnManager.Cells; }
        }

        public void Init()
        {
            this.LoadView();
        }

        public void Uninit()
        { 
            this.SaveView();
            global::PortfolioManager.Core.Model.Transaction.SaveNote(transactionId, notesEditor.NotesText);
        }


        private int previousTabIndex = -1;
        private int transactionId;
        private string symbol;
        private global::PortfolioManager.Core.Model.TRANSACTION_TYPE type;
        private global::PortfolioManager.Core.Model.TRANSACTION_POSITION position;
        private bool isUpdated;
        
         /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl   = new System.Windows.Forms.TabControl();
            this.transactionsPage = new System.Windows.Forms.TabPage();
            this.closeBt = new System.Windows.Forms.Button();
            this.grid = new Xceed.Grid.GridControl();
            this.dateCol = new Xceed.Grid.Column();
            this.parcelCol = new Xceed.Grid.Column();
            this.activityCol = new Xceed.Grid.Column();
            this.quantityCol = new Xceed.Grid.Column();
            this.entryPriceCol = new Xceed.Grid.Column();
            this.brokerageCol = new Xceed.Grid.Column();
            this.gstCol = new Xceed.Grid.Column();
            this.otherExpensesCol = new Xceed.Grid.Column();
            this.totalCostCol = new Xceed.Grid.Column();
            this.profitCol = new Xceed.Grid.Column();
            this.idCol = new Xceed.Grid.Column();
            this.parcelDisplayCol = new Xceed.Grid.Column();
            this.quantity2TotalCol = new Xceed.Grid.Column();
            this.brokerage2TotalCol = new Xceed.Grid.Column();
            this.gst2TotalCol = new Xceed.Grid.Column();
            this.otherExpenses2TotalCol = new Xceed.Grid.Column();
            this.InternalType = new Xceed.Grid.Column();
            this.colTotalCost2Total = new Xceed.Grid.Column();
            this.tradeNoteCol = new Xceed.Grid.Column();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column13 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column14 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column15 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column16 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column17 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column18 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column19 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column110 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column111 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column112 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column113 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column114 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column115 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column116 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column117 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column118 = new Xceed.Grid.DataCell();
            this.grandTotalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1Date1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Parcel1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Activity1 = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowBrokerage = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowGST = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowOtherExpenses = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowTotalCost = new Xceed.Grid.SummaryCell();
            this.cellGrandTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Id1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1ParcelDisplay1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Quantity2Total1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Brokerage2Total1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Gst2Total1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1OtherExpenses2Total1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1InternalType1 = new Xceed.Grid.SummaryCell();
            this.cellgrandTotalRowcolumn1 = new Xceed.Grid.SummaryCell();
            this.cellgrandTotalRowcolumn11 = new Xceed.Grid.SummaryCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column13 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column14 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column15 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column16 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column17 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column18 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column19 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column110 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column111 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column112 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column113 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column114 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column115 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column116 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column117 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column118 = new Xceed.Grid.ColumnManagerCell();
            this.parcelGroup = new Xceed.Grid.Group();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1Date = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Parcel = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Activity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowBrokerage = new Xceed.Grid.SummaryCell();
            this.cellTotalRowGST = new Xceed.Grid.SummaryCell();
            this.cellTotalRowOtherExpenses = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTotalCost = new Xceed.Grid.SummaryCell();
            this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Id = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1ParcelDisplay = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Quantity2Total = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Brokerage2Total = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Gst2Total = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1OtherExpenses2Total = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1InternalType = new Xceed.Grid.SummaryCell();
            this.celltotalRowcolumn1 = new Xceed.Grid.SummaryCell();
            this.celltotalRowcolumn11 = new Xceed.Grid.SummaryCell();
            this.groupManagerRow = new Xceed.Grid.GroupManagerRow();
            this.deleteBt = new System.Windows.Forms.Button();
            this.editBt = new System.Windows.Forms.Button();
            this.printBt = new System.Windows.Forms.Button();
            this.exitAllBt = new System.Windows.Forms.Button();
            this.exitBt = new System.Windows.Forms.Button();
            this.enterBt = new System.Windows.Forms.Button();
            this.incomePage = new System.Windows.Forms.TabPage();
            this.deleteIncomeBt = new System.Windows.Forms.Button();
            this.editIncomeBt = new System.Windows.Forms.Button();
            this.addIncomeBt = new System.Windows.Forms.Button();
            this.incomeGrid = new Xceed.Grid.GridControl();
            this.colIncomeId = new Xceed.Grid.Column();
            this.colDate = new Xceed.Grid.Column();
            this.colAmount = new Xceed.Grid.Column();
            this.dataRowTemplate2 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate2column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate2column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate2column2 = new Xceed.Grid.DataCell();
            this.incomeTotalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1IncomeID = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Date2 = new Xceed.Grid.SummaryCell();
            this.cellIncomeTotalRowAmount = new Xceed.Grid.SummaryCell();
            this.columnManagerRow2 = new Xceed.Grid.ColumnManagerRow();
            this.cellcolumnManagerRow2column1 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow2column11 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow2column2 = new Xceed.Grid.ColumnManagerCell();
            this.summaryPage = new System.Windows.Forms.TabPage();
            this.profitValueLbl = new System.Windows.Forms.Label();
            this.lastPriceValueLbl = new System.Windows.Forms.Label();
            this.averageCostValueLbl = new System.Windows.Forms.Label();
            this.profitLbl = new System.Windows.Forms.Label();
            this.lastPriceLbl = new System.Windows.Forms.Label();
            this.averageCostLbl = new System.Windows.Forms.Label();
            this.totalExitValueLbl = new System.Windows.Forms.Label();
            this.totalLbl = new System.Windows.Forms.Label();
            this.totalEntryValueLbl = new System.Windows.Forms.Label();
            this.totalEntryLbl = new System.Windows.Forms.Label();
            this.notePage = new System.Windows.Forms.TabPage();
            this.noteSaveBt = new System.Windows.Forms.Button();
            this.notesEditor = new BelbeNix.Controls.NotesEditor();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl.SuspendLayout();
            this.transactionsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grandTotalRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
            this.incomePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.incomeGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.incomeTotalRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow2)).BeginInit();
            this.summaryPage.SuspendLayout();
            this.notePage.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            this.tabControl.Controls.Add(this.transactionsPage);
            this.tabControl.Controls.Add(this.incomePage);
            this.tabControl.Controls.Add(this.summaryPage);
            this.tabControl.Controls.Add(this.notePage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(604, 304);
            this.tabControl.TabIndex = 8;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // transactionsPage
            // 
            this.transactionsPage.Controls.Add(this.closeBt);
            this.transactionsPage.Controls.Add(this.grid);
            this.transactionsPage.Controls.Add(this.deleteBt);
            this.transactionsPage.Controls.Add(this.editBt);
            this.transactionsPage.Controls.Add(this.printBt);
            this.transactionsPage.Controls.Add(this.exitAllBt);
            this.transactionsPage.Controls.Add(this.exitBt);
            this.transactionsPage.Controls.Add(this.enterBt);
            this.transactionsPage.Location = new System.Drawing.Point(4, 22);
            this.transactionsPage.Name = "transactionsPage";
            this.transactionsPage.Padding = new System.Windows.Forms.Padding(3);
            this.transactionsPage.Size = new System.Drawing.Size(596, 278);
            this.transactionsPage.TabIndex = 0;
            this.transactionsPage.Text = "Transactions";
            this.transactionsPage.UseVisualStyleBackColor = true;
            // 
            // closeBt
            // 
            this.closeBt.Location = new System.Drawing.Point(515, 252);
            this.closeBt.Name = "closeBt";
            this.closeBt.Size = new System.Drawing.Size(75, 23);
            this.closeBt.TabIndex = 15;
            this.closeBt.Text = "Close";
            this.closeBt.UseVisualStyleBackColor = true;
            this.closeBt.Click += new System.EventHandler(this.closeBt_Click);
            // 
            // grid
            // 
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.dateCol);
            this.grid.Columns.Add(this.parcelCol);
            this.grid.Columns.Add(this.activityCol);
            this.grid.Columns.Add(this.quantityCol);
            this.grid.Columns.Add(this.entryPriceCol);
            this.grid.Columns.Add(this.brokerageCol);
            this.grid.Columns.Add(this.gstCol);
            this.grid.Columns.Add(this.otherExpensesCol);
            this.grid.Columns.Add(this.totalCostCol);
            this.grid.Columns.Add(this.profitCol);
            this.grid.Columns.Add(this.idCol);
            this.grid.Columns.Add(this.parcelDisplayCol);
            this.grid.Columns.Add(this.quantity2TotalCol);
            this.grid.Columns.Add(this.brokerage2TotalCol);
            this.grid.Columns.Add(this.gst2TotalCol);
            this.grid.Columns.Add(this.otherExpenses2TotalCol);
            this.grid.Columns.Add(this.InternalType);
            this.grid.Columns.Add(this.colTotalCost2Total);
            this.grid.Columns.Add(this.tradeNoteCol);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedFooterRows.Add(this.grandTotalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.GroupTemplates.Add(this.parcelGroup);
            this.grid.Location = new System.Drawing.Point(0, 3);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowSelectorPane.Visible = false;
            this.grid.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.grid.ShowTreeLines = false;
            this.grid.Size = new System.Drawing.Size(596, 243);
            this.grid.TabIndex = 14;
            this.grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_KeyDown);
            // 
            // dateCol
            // 
            this.dateCol.CanBeSorted = false;
            this.dateCol.FormatSpecifier = "";
            this.dateCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.dateCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.dateCol.Title = "Date";
            this.dateCol.VisibleIndex = 1;
            this.dateCol.Width = 45;
            this.dateCol.Initialize("Transaction Date", typeof(System.DateTime));
            // 
            // parcelCol
            // 
            this.parcelCol.CanBeSorted = false;
            this.parcelCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.parcelCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.parcelCol.Visible = false;
            this.parcelCol.VisibleIndex = 3;
            this.parcelCol.Width = 43;
            this.parcelCol.Initialize("Parcel", typeof(int));
            // 
            // activityCol
            // 
            this.activityCol.CanBeSorted = false;
            this.activityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.activityCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.activityCol.VisibleIndex = 4;
            this.activityCol.Width = 46;
            this.activityCol.Initialize("Activity", typeof(string));
            // 
            // quantityCol
            // 
            this.quantityCol.CanBeSorted = false;
            this.quantityCol.FormatSpecifier = "N0";
            this.quantityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.quantityCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.quantityCol.Title = "Qty";
            this.quantityCol.VisibleIndex = 5;
            this.quantityCol.Width = 49;
            this.quantityCol.Initialize("Quantity", typeof(int));
            // 
            // entryPriceCol
            // 
            this.entryPriceCol.CanBeSorted = false;
            this.entryPriceCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.entryPriceCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.entryPriceCol.VisibleIndex = 7;
            this.entryPriceCol.Width = 62;
            this.entryPriceCol.Initialize("Entry Price", typeof(decimal));
            // 
            // brokerageCol
            // 
            this.brokerageCol.CanBeSorted = false;
            this.brokerageCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.brokerageCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.brokerageCol.VisibleIndex = 8;
            this.brokerageCol.Width = 60;
            this.brokerageCol.Initialize("Brokerage", typeof(decimal));
            // 
            // gstCol
            // 
            this.gstCol.CanBeSorted = false;
            this.gstCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.gstCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.gstCol.VisibleIndex = 10;
            this.gstCol.Width = 46;
            this.gstCol.Initialize("GST", typeof(decimal));
            // 
            // otherExpensesCol
            // 
            this.otherExpensesCol.CanBeSorted = false;
            this.otherExpensesCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.otherExpensesCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.otherExpensesCol.VisibleIndex = 12;
            this.otherExpensesCol.Width = 88;
            this.otherExpensesCol.Initialize("Other Expenses", typeof(decimal));
            // 
            // totalCostCol
            // 
            this.totalCostCol.CanBeSorted = false;
            this.totalCostCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.totalCostCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.totalCostCol.Title = "Total Cost";
            this.totalCostCol.VisibleIndex = 14;
            this.totalCostCol.Width = 59;
            this.totalCostCol.Initialize("Total Cost", typeof(decimal));
            // 
            // profitCol
            // 
            this.profitCol.CanBeSorted = false;
            this.profitCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.profitCol.NullText = "-";
            this.profitCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.profitCol.VisibleIndex = 16;
            this.profitCol.Width = 67;
            this.profitCol.Initialize("Profit", typeof(decimal));
            // 
            // idCol
            // 
            this.idCol.CanBeSorted = false;
            this.idCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.idCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.idCol.Visible = false;
            this.idCol.VisibleIndex = 0;
            this.idCol.Width = 30;
            this.idCol.Initialize("Id", typeof(int));
            // 
            // parcelDisplayCol
            // 
            this.parcelDisplayCol.CanBeSorted = false;
            this.parcelDisplayCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.parcelDisplayCol.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.parcelDisplayCol.Title = "Parcel";
            this.parcelDisplayCol.VisibleIndex = 2;
            this.parcelDisplayCol.Width = 43;
            this.parcelDisplayCol.Initialize("ParcelDisplay", typeof(string));
            // 
            // quantity2TotalCol
            // 
            this.quantity2TotalCol.CanBeSorted = false;
            this.quantity2TotalCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.quantity2TotalCol.Visible = false;
            this.quantity2TotalCol.VisibleIndex = 6;
            this.quantity2TotalCol.Width = 22;
            this.quantity2TotalCol.Initialize("Quantity2Total", typeof(int));
            // 
            // brokerage2TotalCol
            // 
            this.brokerage2TotalCol.CanBeSorted = false;
            this.brokerage2TotalCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.brokerage2TotalCol.Visible = false;
            this.brokerage2TotalCol.VisibleIndex = 9;
            this.brokerage2TotalCol.Width = 20;
            this.brokerage2TotalCol.Initialize("Brokerage2Total", typeof(decimal));
            // 
            // gst2TotalCol
            // 
            this.gst2TotalCol.CanBeSorted = false;
            this.gst2TotalCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.gst2TotalCol.Visible = false;
            this.gst2TotalCol.VisibleIndex = 11;
            this.gst2TotalCol.Width = 21;
            this.gst2TotalCol.Initialize("Gst2Total", typeof(decimal));
            // 
            // otherExpenses2TotalCol
            // 
            this.otherExpenses2TotalCol.CanBeSorted = false;
            this.otherExpenses2TotalCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.otherExpenses2TotalCol.Visible = false;
            this.otherExpenses2TotalCol.VisibleIndex = 13;
            this.otherExpenses2TotalCol.Width = 21;
            this.otherExpenses2TotalCol.Initialize("OtherExpenses2Total", typeof(decimal));
            // 
            // InternalType
            // 
            this.InternalType.CanBeSorted = false;
            this.InternalType.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.InternalType.Title = "InternalType";
            this.InternalType.Visible = false;
            this.InternalType.VisibleIndex = 17;
            this.InternalType.Width = 21;
            this.InternalType.Initialize("InternalType", typeof(int));
            // 
            // colTotalCost2Total
            // 
            this.colTotalCost2Total.CanBeSorted = false;
            this.colTotalCost2Total.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colTotalCost2Total.NullText = "-";
            this.colTotalCost2Total.Visible = false;
            this.colTotalCost2Total.VisibleIndex = 15;
            this.colTotalCost2Total.Width = 21;
            this.colTotalCost2Total.Initialize("TotalCost2Total", typeof(decimal));
            // 
            // tradeNoteCol
            // 
            this.tradeNoteCol.VisibleIndex = 18;
            this.tradeNoteCol.Initialize("Trade Note", typeof(string));
            // 
            // dataRowTemplate1
            // 
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column1);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column11);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column12);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column13);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column14);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column15);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column16);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column17);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column18);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column19);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column110);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column111);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column112);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column113);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column114);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column115);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column116);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column117);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column118);
            this.dataRowTemplate1.ReadOnly = true;
            // 
            // celldataRowTemplate1column1
            // 
            this.celldataRowTemplate1column1.FormatSpecifier = "";
            this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column1.NullText = "-";
            this.celldataRowTemplate1column1.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column1.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column1.Initialize("Transaction Date");
            // 
            // celldataRowTemplate1column11
            // 
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column11.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column11.Initialize("Parcel");
            // 
            // celldataRowTemplate1column12
            // 
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column12.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column12.Initialize("Activity");
            // 
            // celldataRowTemplate1column13
            // 
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column13.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column13.Initialize("Quantity");
            // 
            // celldataRowTemplate1column14
            // 
            this.celldataRowTemplate1column14.FormatSpecifier = "N2";
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column14.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column14.Initialize("Entry Price");
            // 
            // celldataRowTemplate1column15
            // 
            this.celldataRowTemplate1column15.FormatSpecifier = "N2";
            this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column15.NullText = "-";
            this.celldataRowTemplate1column15.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column15.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column15.Initialize("Brokerage");
            // 
            // celldataRowTemplate1column16
            // 
            this.celldataRowTemplate1column16.FormatSpecifier = "N2";
            this.celldataRowTemplate1column16.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column16.NullText = "-";
            this.celldataRowTemplate1column16.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column16.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column16.Initialize("GST");
            // 
            // celldataRowTemplate1column17
            // 
            this.celldataRowTemplate1column17.FormatSpecifier = "N2";
            this.celldataRowTemplate1column17.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column17.NullText = "-";
            this.celldataRowTemplate1column17.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column17.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column17.Initialize("Other Expenses");
            // 
            // celldataRowTemplate1column18
            // 
            this.celldataRowTemplate1column18.FormatSpecifier = "N2";
            this.celldataRowTemplate1column18.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column18.NullText = "-";
            this.celldataRowTemplate1column18.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column18.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column18.Initialize("Total Cost");
            // 
            // celldataRowTemplate1column19
            // 
            this.celldataRowTemplate1column19.FormatSpecifier = "N2";
            this.celldataRowTemplate1column19.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column19.NullText = "-";
            this.celldataRowTemplate1column19.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column19.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column19.Initialize("Profit");
            // 
            // celldataRowTemplate1column110
            // 
            this.celldataRowTemplate1column110.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column110.NullText = "-";
            this.celldataRowTemplate1column110.Visible = false;
            this.celldataRowTemplate1column110.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column110.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column110.Initialize("Id");
            // 
            // celldataRowTemplate1column111
            // 
            this.celldataRowTemplate1column111.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column111.NullText = "-";
            this.celldataRowTemplate1column111.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column111.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column111.Initialize("ParcelDisplay");
            // 
            // celldataRowTemplate1column112
            // 
            this.celldataRowTemplate1column112.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column112.NullText = "-";
            this.celldataRowTemplate1column112.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column112.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column112.Initialize("Quantity2Total");
            // 
            // celldataRowTemplate1column113
            // 
            this.celldataRowTemplate1column113.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column113.NullText = "-";
            this.celldataRowTemplate1column113.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column113.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column113.Initialize("Brokerage2Total");
            // 
            // celldataRowTemplate1column114
            // 
            this.celldataRowTemplate1column114.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column114.NullText = "-";
            this.celldataRowTemplate1column114.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column114.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column114.Initialize("Gst2Total");
            // 
            // celldataRowTemplate1column115
            // 
            this.celldataRowTemplate1column115.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column115.NullText = "-";
            this.celldataRowTemplate1column115.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column115.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column115.Initialize("OtherExpenses2Total");
            // 
            // celldataRowTemplate1column116
            // 
            this.celldataRowTemplate1column116.NullText = "-";
            this.celldataRowTemplate1column116.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column116.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column116.Initialize("InternalType");
            // 
            // celldataRowTemplate1column117
            // 
            this.celldataRowTemplate1column117.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column117.Initialize("TotalCost2Total");
            // 
            // celldataRowTemplate1column118
            // 
            this.celldataRowTemplate1column118.MouseEnter += new System.EventHandler(this.cellTradeNote_MouseEnter);
            this.celldataRowTemplate1column118.MouseLeave += new System.EventHandler(this.cellTradeNote_MouseLeave);
            this.celldataRowTemplate1column118.Click += new System.EventHandler(this.cell_Click);
            this.celldataRowTemplate1column118.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            this.celldataRowTemplate1column118.Initialize("Trade Note");
            // 
            // grandTotalRow
            // 
            this.grandTotalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.grandTotalRow.CanBeCurrent = false;
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Date1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Parcel1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Activity1);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowQuantity);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowBrokerage);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowGST);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowOtherExpenses);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowTotalCost);
            this.grandTotalRow.Cells.Add(this.cellGrandTotalRowProfit);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Id1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1ParcelDisplay1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Quantity2Total1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Brokerage2Total1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1Gst2Total1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1OtherExpenses2Total1);
            this.grandTotalRow.Cells.Add(this.cellsummaryRow1InternalType1);
            this.grandTotalRow.Cells.Add(this.cellgrandTotalRowcolumn1);
            this.grandTotalRow.Cells.Add(this.cellgrandTotalRowcolumn11);
            this.grandTotalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grandTotalRow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.grandTotalRow.TextFormat = "Total";
            this.grandTotalRow.Visible = true;
            this.grandTotalRow.Click += new System.EventHandler(this.cell_Click);
            // 
            // cellsummaryRow1Date1
            // 
            this.cellsummaryRow1Date1.Initialize("Transaction Date");
            // 
            // cellsummaryRow1Parcel1
            // 
            this.cellsummaryRow1Parcel1.Initialize("Parcel");
            // 
            // cellsummaryRow1Activity1
            // 
            this.cellsummaryRow1Activity1.Initialize("Activity");
            // 
            // cellGrandTotalRowQuantity
            // 
            this.cellGrandTotalRowQuantity.FormatSpecifier = "N0";
            this.cellGrandTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowQuantity.ResultDataType = typeof(decimal);
            this.cellGrandTotalRowQuantity.StatFieldName = "Quantity2Total";
            this.cellGrandTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowQuantity.Initialize("Quantity");
            // 
            // cellGrandTotalRowBrokerage
            // 
            this.cellGrandTotalRowBrokerage.FormatSpecifier = "N2";
            this.cellGrandTotalRowBrokerage.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowBrokerage.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowBrokerage.Initialize("Brokerage");
            // 
            // cellGrandTotalRowGST
            // 
            this.cellGrandTotalRowGST.FormatSpecifier = "N2";
            this.cellGrandTotalRowGST.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowGST.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowGST.Initialize("GST");
            // 
            // cellGrandTotalRowOtherExpenses
            // 
            this.cellGrandTotalRowOtherExpenses.FormatSpecifier = "N2";
            this.cellGrandTotalRowOtherExpenses.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowOtherExpenses.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowOtherExpenses.Initialize("Other Expenses");
            // 
            // cellGrandTotalRowTotalCost
            // 
            this.cellGrandTotalRowTotalCost.FormatSpecifier = "N2";
            this.cellGrandTotalRowTotalCost.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowTotalCost.StatFieldName = "TotalCost2Total";
            this.cellGrandTotalRowTotalCost.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowTotalCost.Initialize("Total Cost");
            // 
            // cellGrandTotalRowProfit
            // 
            this.cellGrandTotalRowProfit.FormatSpecifier = "N2";
            this.cellGrandTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellGrandTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellGrandTotalRowProfit.Initialize("Profit");
            // 
            // cellsummaryRow1Id1
            // 
            this.cellsummaryRow1Id1.Initialize("Id");
            // 
            // cellsummaryRow1ParcelDisplay1
            // 
            this.cellsummaryRow1ParcelDisplay1.Initialize("ParcelDisplay");
            // 
            // cellsummaryRow1Quantity2Total1
            // 
            this.cellsummaryRow1Quantity2Total1.Initialize("Quantity2Total");
            // 
            // cellsummaryRow1Brokerage2Total1
            // 
            this.cellsummaryRow1Brokerage2Total1.Initialize("Brokerage2Total");
            // 
            // cellsummaryRow1Gst2Total1
            // 
            this.cellsummaryRow1Gst2Total1.Initialize("Gst2Total");
            // 
            // cellsummaryRow1OtherExpenses2Total1
            // 
            this.cellsummaryRow1OtherExpenses2Total1.Initialize("OtherExpenses2Total");
            // 
            // cellsummaryRow1InternalType1
            // 
            this.cellsummaryRow1InternalType1.Initialize("InternalType");
            // 
            // cellgrandTotalRowcolumn1
            // 
            this.cellgrandTotalRowcolumn1.Initialize("TotalCost2Total");
            // 
            // cellgrandTotalRowcolumn11
            // 
            this.cellgrandTotalRowcolumn11.Initialize("Trade Note");
            // 
            // columnManager
            // 
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column1);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column11);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column12);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column13);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column14);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column15);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column16);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column17);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column18);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column19);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column110);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column111);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column112);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column113);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column114);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column115);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column116);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column117);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column118);
            this.columnManager.RowSelector.Visible = false;
            // 
            // cellcolumnManagerRow1column1
            // 
            this.cellcolumnManagerRow1column1.Initialize("Transaction Date");
            // 
            // cellcolumnManagerRow1column11
            // 
            this.cellcolumnManagerRow1column11.Initialize("Parcel");
            // 
            // cellcolumnManagerRow1column12
            // 
            this.cellcolumnManagerRow1column12.Initialize("Activity");
            // 
            // cellcolumnManagerRow1column13
            // 
            this.cellcolumnManagerRow1column13.Initialize("Quantity");
            // 
            // cellcolumnManagerRow1column14
            // 
            this.cellcolumnManagerRow1column14.Initialize("Entry Price");
            // 
            // cellcolumnManagerRow1column15
            // 
            this.cellcolumnManagerRow1column15.Initialize("Brokerage");
            // 
            // cellcolumnManagerRow1column16
            // 
            this.cellcolumnManagerRow1column16.Initialize("GST");
            // 
            // cellcolumnManagerRow1column17
            // 
            this.cellcolumnManagerRow1column17.Initialize("Other Expenses");
            // 
            // cellcolumnManagerRow1column18
            // 
            this.cellcolumnManagerRow1column18.Initialize("Total Cost");
            // 
            // cellcolumnManagerRow1column19
            // 
            this.cellcolumnManagerRow1column19.Initialize("Profit");
            // 
            // cellcolumnManagerRow1column110
            // 
            this.cellcolumnManagerRow1column110.Initialize("Id");
            // 
            // cellcolumnManagerRow1column111
            // 
            this.cellcolumnManagerRow1column111.Initialize("ParcelDisplay");
            // 
            // cellcolumnManagerRow1column112
            // 
            this.cellcolumnManagerRow1column112.Initialize("Quantity2Total");
            // 
            // cellcolumnManagerRow1column113
            // 
            this.cellcolumnManagerRow1column113.Initialize("Brokerage2Total");
            // 
            // cellcolumnManagerRow1column114
            // 
            this.cellcolumnManagerRow1column114.Initialize("Gst2Total");
            // 
            // cellcolumnManagerRow1column115
            // 
            this.cellcolumnManagerRow1column115.Initialize("OtherExpenses2Total");
            // 
            // cellcolumnManagerRow1column116
            // 
            this.cellcolumnManagerRow1column116.Initialize("InternalType");
            // 
            // cellcolumnManagerRow1column117
            // 
            this.cellcolumnManagerRow1column117.Initialize("TotalCost2Total");
            // 
            // cellcolumnManagerRow1column118
            // 
            this.cellcolumnManagerRow1column118.Initialize("Trade Note");
            // 
            // parcelGroup
            // 
            this.parcelGroup.FooterRows.Add(this.totalRow);
            this.parcelGroup.GroupBy = "Parcel";
            this.parcelGroup.HeaderRows.Add(this.groupManagerRow);
            // 
            // totalRow
            // 
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.CanBeCurrent = false;
            this.totalRow.Cells.Add(this.cellsummaryRow1Date);
            this.totalRow.Cells.Add(this.cellsummaryRow1Parcel);
            this.totalRow.Cells.Add(this.cellsummaryRow1Activity);
            this.totalRow.Cells.Add(this.cellTotalRowQuantity);
            this.totalRow.Cells.Add(this.cellTotalRowBrokerage);
            this.totalRow.Cells.Add(this.cellTotalRowGST);
            this.totalRow.Cells.Add(this.cellTotalRowOtherExpenses);
            this.totalRow.Cells.Add(this.cellTotalRowTotalCost);
            this.totalRow.Cells.Add(this.cellTotalRowProfit);
            this.totalRow.Cells.Add(this.cellsummaryRow1Id);
            this.totalRow.Cells.Add(this.cellsummaryRow1ParcelDisplay);
            this.totalRow.Cells.Add(this.cellsummaryRow1Quantity2Total);
            this.totalRow.Cells.Add(this.cellsummaryRow1Brokerage2Total);
            this.totalRow.Cells.Add(this.cellsummaryRow1Gst2Total);
            this.totalRow.Cells.Add(this.cellsummaryRow1OtherExpenses2Total);
            this.totalRow.Cells.Add(this.cellsummaryRow1InternalType);
            this.totalRow.Cells.Add(this.celltotalRowcolumn1);
            this.totalRow.Cells.Add(this.celltotalRowcolumn11);
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.totalRow.TextFormat = "Total";
            this.totalRow.Visible = true;
            this.totalRow.Click += new System.EventHandler(this.cell_Click);
            // 
            // cellsummaryRow1Date
            // 
            this.cellsummaryRow1Date.Initialize("Transaction Date");
            // 
            // cellsummaryRow1Parcel
            // 
            this.cellsummaryRow1Parcel.Initialize("Parcel");
            // 
            // cellsummaryRow1Activity
            // 
            this.cellsummaryRow1Activity.Initialize("Activity");
            // 
            // cellTotalRowQuantity
            // 
            this.cellTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowQuantity.StatFieldName = "Quantity2Total";
            this.cellTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowQuantity.Initialize("Quantity");
            // 
            // cellTotalRowBrokerage
            // 
            this.cellTotalRowBrokerage.FormatSpecifier = "N2";
            this.cellTotalRowBrokerage.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowBrokerage.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowBrokerage.Initialize("Brokerage");
            // 
            // cellTotalRowGST
            // 
            this.cellTotalRowGST.FormatSpecifier = "N2";
            this.cellTotalRowGST.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowGST.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowGST.Initialize("GST");
            // 
            // cellTotalRowOtherExpenses
            // 
            this.cellTotalRowOtherExpenses.FormatSpecifier = "N2";
            this.cellTotalRowOtherExpenses.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowOtherExpenses.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowOtherExpenses.Initialize("Other Expenses");
            // 
            // cellTotalRowTotalCost
            // 
            this.cellTotalRowTotalCost.FormatSpecifier = "N2";
            this.cellTotalRowTotalCost.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowTotalCost.StatFieldName = "TotalCost2Total";
            this.cellTotalRowTotalCost.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTotalCost.Initialize("Total Cost");
            // 
            // cellTotalRowProfit
            // 
            this.cellTotalRowProfit.FormatSpecifier = "N2";
            this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowProfit.Initialize("Profit");
            // 
            // cellsummaryRow1Id
            // 
            this.cellsummaryRow1Id.Initialize("Id");
            // 
            // cellsummaryRow1ParcelDisplay
            // 
            this.cellsummaryRow1ParcelDisplay.Initialize("ParcelDisplay");
            // 
            // cellsummaryRow1Quantity2Total
            // 
            this.cellsummaryRow1Quantity2Total.Initialize("Quantity2Total");
            // 
            // cellsummaryRow1Brokerage2Total
            // 
            this.cellsummaryRow1Brokerage2Total.Initialize("Brokerage2Total");
            // 
            // cellsummaryRow1Gst2Total
            // 
            this.cellsummaryRow1Gst2Total.Initialize("Gst2Total");
            // 
            // cellsummaryRow1OtherExpenses2Total
            // 
            this.cellsummaryRow1OtherExpenses2Total.Initialize("OtherExpenses2Total");
            // 
            // cellsummaryRow1InternalType
            // 
            this.cellsummaryRow1InternalType.Initialize("InternalType");
            // 
            // celltotalRowcolumn1
            // 
            this.celltotalRowcolumn1.Initialize("TotalCost2Total");
            // 
            // celltotalRowcolumn11
            // 
            this.celltotalRowcolumn11.Initialize("Trade Note");
            // 
            // groupManagerRow
            // 
            this.groupManagerRow.CanBeCurrent = true;
            this.groupManagerRow.CanBeSelected = true;
            this.groupManagerRow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.groupManagerRow.RowSelector.Visible = false;
            this.groupManagerRow.ShowTreeLine = false;
            this.groupManagerRow.Click += new System.EventHandler(this.cell_Click);
            this.groupManagerRow.DoubleClick += new System.EventHandler(this.cell_DoubleClick);
            // 
            // deleteBt
            // 
            this.deleteBt.Enabled = false;
            this.deleteBt.Location = new System.Drawing.Point(434, 252);
            this.deleteBt.Name = "deleteBt";
            this.deleteBt.Size = new System.Drawing.Size(75, 23);
            this.deleteBt.TabIndex = 13;
            this.deleteBt.Text = "Delete";
            this.deleteBt.UseVisualStyleBackColor = true;
            this.deleteBt.Click += new System.EventHandler(this.deleteBt_Click);
            // 
            // editBt
            // 
            this.editBt.Enabled = false;
            this.editBt.Location = new System.Drawing.Point(353, 252);
            this.editBt.Name = "editBt";
            this.editBt.Size = new System.Drawing.Size(75, 23);
            this.editBt.TabIndex = 12;
            this.editBt.Text = "Edit...";
            this.editBt.UseVisualStyleBackColor = true;
            this.editBt.Click += new System.EventHandler(this.editBt_Click);
            // 
            // printBt
            // 
            this.printBt.Location = new System.Drawing.Point(272, 252);
            this.printBt.Name = "printBt";
            this.printBt.Size = new System.Drawing.Size(75, 23);
            this.printBt.TabIndex = 11;
            this.printBt.Text = "&Print...";
            this.printBt.UseVisualStyleBackColor = true;
            this.printBt.Click += new System.EventHandler(this.printBt_Click);
            // 
            // exitAllBt
            // 
            this.exitAllBt.Location = new System.Drawing.Point(171, 252);
            this.exitAllBt.Name = "exitAllBt";
            this.exitAllBt.Size = new System.Drawing.Size(75, 23);
            this.exitAllBt.TabIndex = 10;
            this.exitAllBt.Text = "Exit All...";
            this.exitAllBt.UseVisualStyleBackColor = true;
            this.exitAllBt.Click += new System.EventHandler(this.exitAllBt_Click);
            // 
            // exitBt
            // 
            this.exitBt.Enabled = false;
            this.exitBt.Location = new System.Drawing.Point(90, 252);
            this.exitBt.Name = "exitBt";
            this.exitBt.Size = new System.Drawing.Size(75, 23);
            this.exitBt.TabIndex = 9;
            this.exitBt.Text = "Exit...";
            this.exitBt.UseVisualStyleBackColor = true;
            this.exitBt.Click += new System.EventHandler(this.exitBt_Click);
            // 
            // enterBt
            // 
            this.enterBt.Location = new System.Drawing.Point(9, 252);
            this.enterBt.Name = "enterBt";
            this.enterBt.Size = new System.Drawing.Size(75, 23);
            this.enterBt.TabIndex = 8;
            this.enterBt.Text = "Enter...";
            this.enterBt.UseVisualStyleBackColor = true;
            this.enterBt.Click += new System.EventHandler(this.enterBt_Click);
            // 
            // incomePage
            // 
            this.incomePage.Controls.Add(this.deleteIncomeBt);
            this.incomePage.Controls.Add(this.editIncomeBt);
            this.incomePage.Controls.Add(this.addIncomeBt);
            this.incomePage.Controls.Add(this.incomeGrid);
            this.incomePage.Location = new System.Drawing.Point(4, 22);
            this.incomePage.Name = "incomePage";
            this.incomePage.Size = new System.Drawing.Size(596, 278);
            this.incomePage.TabIndex = 3;
            this.incomePage.Text = "Income";
            this.incomePage.UseVisualStyleBackColor = true;
            // 
            // deleteIncomeBt
            // 
            this.deleteIncomeBt.Enabled = false;
            this.deleteIncomeBt.Location = new System.Drawing.Point(173, 252);
            this.deleteIncomeBt.Name = "deleteIncomeBt";
            this.deleteIncomeBt.Size = new System.Drawing.Size(75, 23);
            this.deleteIncomeBt.TabIndex = 13;
            this.deleteIncomeBt.Text = "Delete";
            this.deleteIncomeBt.UseVisualStyleBackColor = true;
            this.deleteIncomeBt.Click += new System.EventHandler(this.deleteIncomeBt_Click);
            // 
            // editIncomeBt
            // 
            this.editIncomeBt.Enabled = false;
            this.editIncomeBt.Location = new System.Drawing.Point(92, 252);
            this.editIncomeBt.Name = "editIncomeBt";
            this.editIncomeBt.Size = new System.Drawing.Size(75, 23);
            this.editIncomeBt.TabIndex = 12;
            this.editIncomeBt.Text = "Edit...";
            this.editIncomeBt.UseVisualStyleBackColor = true;
            this.editIncomeBt.Click += new System.EventHandler(this.editIncomeBt_Click);
            // 
            // addIncomeBt
            // 
            this.addIncomeBt.Location = new System.Drawing.Point(11, 252);
            this.addIncomeBt.Name = "addIncomeBt";
            this.addIncomeBt.Size = new System.Drawing.Size(75, 23);
            this.addIncomeBt.TabIndex = 11;
            this.addIncomeBt.Text = "Add...";
            this.addIncomeBt.UseVisualStyleBackColor = true;
            this.addIncomeBt.Click += new System.EventHandler(this.addIncomeBt_Click);
            // 
            // incomeGrid
            // 
            this.incomeGrid.AllowCellNavigation = false;
            this.incomeGrid.Columns.Add(this.colIncomeId);
            this.incomeGrid.Columns.Add(this.colDate);
            this.incomeGrid.Columns.Add(this.colAmount);
            this.incomeGrid.DataRowTemplate = this.dataRowTemplate2;
            this.incomeGrid.FixedFooterRows.Add(this.incomeTotalRow);
            this.incomeGrid.FixedHeaderRows.Add(this.columnManagerRow2);
            this.incomeGrid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.incomeGrid.Location = new System.Drawing.Point(11, 3);
            this.incomeGrid.Name = "incomeGrid";
            this.incomeGrid.RowSelectorPane.Visible = false;
            this.incomeGrid.Size = new System.Drawing.Size(577, 232);
            this.incomeGrid.TabIndex = 0;
            this.incomeGrid.WordWrap = true;
            this.incomeGrid.CurrentRowChanged += new System.EventHandler(this.incomeGrid_CurrentRowChanged);
            // 
            // colIncomeId
            // 
            this.colIncomeId.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colIncomeId.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.colIncomeId.Visible = false;
            this.colIncomeId.VisibleIndex = 0;
            this.colIncomeId.Width = 60;
            this.colIncomeId.Initialize("Income ID", typeof(int));
            // 
            // colDate
            // 
            this.colDate.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colDate.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.colDate.VisibleIndex = 1;
            this.colDate.Width = 92;
            this.colDate.Initialize("Date", typeof(System.DateTime));
            // 
            // colAmount
            // 
            this.colAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.colAmount.SortDirection = Xceed.Grid.SortDirection.Ascending;
            this.colAmount.VisibleIndex = 2;
            this.colAmount.Width = 88;
            this.colAmount.Initialize("Amount", typeof(decimal));
            // 
            // dataRowTemplate2
            // 
            this.dataRowTemplate2.CanBeCurrent = true;
            this.dataRowTemplate2.Cells.Add(this.celldataRowTemplate2column1);
            this.dataRowTemplate2.Cells.Add(this.celldataRowTemplate2column11);
            this.dataRowTemplate2.Cells.Add(this.celldataRowTemplate2column2);
            // 
            // celldataRowTemplate2column1
            // 
            this.celldataRowTemplate2column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate2column1.NullText = "-";
            this.celldataRowTemplate2column1.ReadOnly = true;
            this.celldataRowTemplate2column1.Initialize("Income ID");
            // 
            // celldataRowTemplate2column11
            // 
            this.celldataRowTemplate2column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate2column11.NullText = "-";
            this.celldataRowTemplate2column11.ReadOnly = true;
            this.celldataRowTemplate2column11.Initialize("Date");
            // 
            // celldataRowTemplate2column2
            // 
            this.celldataRowTemplate2column2.FormatSpecifier = "N3";
            this.celldataRowTemplate2column2.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate2column2.NullText = "-";
            this.celldataRowTemplate2column2.ReadOnly = true;
            this.celldataRowTemplate2column2.Initialize("Amount");
            // 
            // incomeTotalRow
            // 
            this.incomeTotalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.incomeTotalRow.CanBeCurrent = false;
            this.incomeTotalRow.Cells.Add(this.cellsummaryRow1IncomeID);
            this.incomeTotalRow.Cells.Add(this.cellsummaryRow1Date2);
            this.incomeTotalRow.Cells.Add(this.cellIncomeTotalRowAmount);
            this.incomeTotalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.incomeTotalRow.TextFormat = "Total";
            // 
            // cellsummaryRow1IncomeID
            // 
            this.cellsummaryRow1IncomeID.Initialize("Income ID");
            // 
            // cellsummaryRow1Date2
            // 
            this.cellsummaryRow1Date2.Initialize("Date");
            // 
            // cellIncomeTotalRowAmount
            // 
            this.cellIncomeTotalRowAmount.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellIncomeTotalRowAmount.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellIncomeTotalRowAmount.Initialize("Amount");
            // 
            // columnManagerRow2
            // 
            this.columnManagerRow2.Cells.Add(this.cellcolumnManagerRow2column1);
            this.columnManagerRow2.Cells.Add(this.cellcolumnManagerRow2column11);
            this.columnManagerRow2.Cells.Add(this.cellcolumnManagerRow2column2);
            // 
            // cellcolumnManagerRow2column1
            // 
            this.cellcolumnManagerRow2column1.Initialize("Income ID");
            // 
            // cellcolumnManagerRow2column11
            // 
            this.cellcolumnManagerRow2column11.Initialize("Date");
            // 
            // cellcolumnManagerRow2column2
            // 
            this.cellcolumnManagerRow2column2.Initialize("Amount");
            // 
            // summaryPage
            // 
            this.summaryPage.Controls.Add(this.profitValueLbl);
            this.summaryPage.Controls.Add(this.lastPriceValueLbl);
            this.summaryPage.Controls.Add(this.averageCostValueLbl);
            this.summaryPage.Controls.Add(this.profitLbl);
            this.summaryPage.Controls.Add(this.lastPriceLbl);
            this.summaryPage.Controls.Add(this.averageCostLbl);
            this.summaryPage.Controls.Add(this.totalExitValueLbl);
            this.summaryPage.Controls.Add(this.totalLbl);
            this.summaryPage.Controls.Add(this.totalEntryValueLbl);
            this.summaryPage.Controls.Add(this.totalEntryLbl);
            this.summaryPage.Location = new System.Drawing.Point(4, 22);
            this.summaryPage.Name = "summaryPage";
            this.summaryPage.Padding = new System.Windows.Forms.Padding(3);
            this.summaryPage.Size = new System.Drawing.Size(596, 278);
            this.summaryPage.TabIndex = 1;
            this.summaryPage.Text = "Summary";
            this.summaryPage.UseVisualStyleBackColor = true;
            // 
            // profitValueLbl
            // 
            this.profitValueLbl.AutoSize = true;
            this.profitValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.profitValueLbl.Location = new System.Drawing.Point(117, 108);
            this.profitValueLbl.Name = "profitValueLbl";
            this.profitValueLbl.Size = new System.Drawing.Size(0, 13);
            this.profitValueLbl.TabIndex = 11;
            // 
            // lastPriceValueLbl
            // 
            this.lastPriceValueLbl.AutoSize = true;
            this.lastPriceValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastPriceValueLbl.Location = new System.Drawing.Point(117, 85);
            this.lastPriceValueLbl.Name = "lastPriceValueLbl";
            this.lastPriceValueLbl.Size = new System.Drawing.Size(0, 13);
            this.lastPriceValueLbl.TabIndex = 9;
            // 
            // averageCostValueLbl
            // 
            this.averageCostValueLbl.AutoSize = true;
            this.averageCostValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.averageCostValueLbl.Location = new System.Drawing.Point(117, 62);
            this.averageCostValueLbl.Name = "averageCostValueLbl";
            this.averageCostValueLbl.Size = new System.Drawing.Size(0, 13);
            this.averageCostValueLbl.TabIndex = 8;
            // 
            // profitLbl
            // 
            this.profitLbl.AutoSize = true;
            this.profitLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.profitLbl.Location = new System.Drawing.Point(16, 108);
            this.profitLbl.Name = "profitLbl";
            this.profitLbl.Size = new System.Drawing.Size(101, 13);
            this.profitLbl.TabIndex = 7;
            this.profitLbl.Text = "Profit (Estimate):";
            // 
            // lastPriceLbl
            // 
            this.lastPriceLbl.AutoSize = true;
            this.lastPriceLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastPriceLbl.Location = new System.Drawing.Point(16, 85);
            this.lastPriceLbl.Name = "lastPriceLbl";
            this.lastPriceLbl.Size = new System.Drawing.Size(68, 13);
            this.lastPriceLbl.TabIndex = 5;
            this.lastPriceLbl.Text = "Last Price:";
            // 
            // averageCostLbl
            // 
            this.averageCostLbl.AutoSize = true;
            this.averageCostLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.averageCostLbl.Location = new System.Drawing.Point(16, 62);
            this.averageCostLbl.Name = "averageCostLbl";
            this.averageCostLbl.Size = new System.Drawing.Size(87, 13);
            this.averageCostLbl.TabIndex = 4;
            this.averageCostLbl.Text = "Average Cost:";
            // 
            // totalExitValueLbl
            // 
            this.totalExitValueLbl.AutoSize = true;
            this.totalExitValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalExitValueLbl.Location = new System.Drawing.Point(117, 39);
            this.totalExitValueLbl.Name = "totalExitValueLbl";
            this.totalExitValueLbl.Size = new System.Drawing.Size(0, 13);
            this.totalExitValueLbl.TabIndex = 3;
            // 
            // totalLbl
            // 
            this.totalLbl.AutoSize = true;
            this.totalLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalLbl.Location = new System.Drawing.Point(16, 39);
            this.totalLbl.Name = "totalLbl";
            this.totalLbl.Size = new System.Drawing.Size(65, 13);
            this.totalLbl.TabIndex = 2;
            this.totalLbl.Text = "Total Exit:";
            // 
            // totalEntryValueLbl
            // 
            this.totalEntryValueLbl.AutoSize = true;
            this.totalEntryValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalEntryValueLbl.Location = new System.Drawing.Point(117, 15);
            this.totalEntryValueLbl.Name = "totalEntryValueLbl";
            this.totalEntryValueLbl.Size = new System.Drawing.Size(0, 13);
            this.totalEntryValueLbl.TabIndex = 1;
            // 
            // totalEntryLbl
            // 
            this.totalEntryLbl.AutoSize = true;
            this.totalEntryLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalEntryLbl.Location = new System.Drawing.Point(16, 15);
            this.totalEntryLbl.Name = "totalEntryLbl";
            this.totalEntryLbl.Size = new System.Drawing.Size(73, 13);
            this.totalEntryLbl.TabIndex = 0;
            this.totalEntryLbl.Text = "Total Entry:";
            // 
            // notePage
            // 
            this.notePage.Controls.Add(this.noteSaveBt);
            this.notePage.Controls.Add(this.notesEditor);
            this.notePage.Location = new System.Drawing.Point(4, 22);
            this.notePage.Name = "notePage";
            this.notePage.Size = new System.Drawing.Size(596, 278);
            this.notePage.TabIndex = 2;
            this.notePage.Text = "Comment";
            this.notePage.UseVisualStyleBackColor = true;
            // 
            // noteSaveBt
            // 
            this.noteSaveBt.Location = new System.Drawing.Point(518, 252);
            this.noteSaveBt.Name = "noteSaveBt";
            this.noteSaveBt.Size = new System.Drawing.Size(75, 23);
            this.noteSaveBt.TabIndex = 1;
            this.noteSaveBt.Text = "Save";
            this.noteSaveBt.UseVisualStyleBackColor = true;
            this.noteSaveBt.Visible = false;
            this.noteSaveBt.Click += new System.EventHandler(this.noteSaveBt_Click);
            // 
            // notesEditor
            // 
            this.notesEditor.BarFormattingBackColor = System.Drawing.SystemColors.Control;
            this.notesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notesEditor.Location = new System.Drawing.Point( 0, 0 );
            this.notesEditor.Name = "notesEditor";
            this.notesEditor.NotesText = "";
            this.notesEditor.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Microso"
    + "ft Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.notesEditor.Size = new System.Drawing.Size(596, 278);
            this.notesEditor.TabIndex = 0;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllToolStripMenuItem,
            this.collapseAllToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(137, 48);
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            this.expandAllToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.expandAllToolStripMenuItem.Text = "Expand All";
            this.expandAllToolStripMenuItem.Click += new System.EventHandler(this.expandAllToolStripMenuItem_Click);
            // 
            // collapseAllToolStripMenuItem
            // 
            this.collapseAllToolStripMenuItem.Name = "collapseAllToolStripMenuItem";
            this.collapseAllToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.collapseAllToolStripMenuItem.Text = "Collapse All";
            this.collapseAllToolStripMenuItem.Click += new System.EventHandler(this.collapseAllToolStripMenuItem_Click);
            // 
            // TransactionActivityView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "TransactionActivityView";
            this.Size = new System.Drawing.Size(604, 304);
            this.Load += new System.EventHandler(this.TransactionActivityView_Load);
            this.Resize += new System.EventHandler(this.TransactionView_Resize);
            this.tabControl.ResumeLayout(false);
            this.transactionsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grandTotalRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
            this.incomePage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.incomeGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.incomeTotalRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow2)).EndInit();
            this.summaryPage.ResumeLayout(false);
            this.summaryPage.PerformLayout();
            this.notePage.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage transactionsPage;
        private System.Windows.Forms.TabPage summaryPage;
        private System.Windows.Forms.Button closeBt;
        private Xceed.Grid.GridControl grid;
        private Xceed.Grid.Column dateCol;
        private Xceed.Grid.Column parcelCol;
        private Xceed.Grid.Column activityCol;
        private Xceed.Grid.Column quantityCol;
        private Xceed.Grid.Column entryPriceCol;
        private Xceed.Grid.Column brokerageCol;
        private Xceed.Grid.Column gstCol;
        private Xceed.Grid.Column otherExpensesCol;
        private Xceed.Grid.Column totalCostCol;
        private Xceed.Grid.Column profitCol;
        private Xceed.Grid.Column idCol;
        private Xceed.Grid.Column parcelDisplayCol;
        private Xceed.Grid.Column quantity2TotalCol;
        private Xceed.Grid.Column brokerage2TotalCol;
        private Xceed.Grid.Column gst2TotalCol;
        private Xceed.Grid.Column otherExpenses2TotalCol;
        private Xceed.Grid.Column InternalType;
        private Xceed.Grid.DataRow dataRowTemplate1;
        private Xceed.Grid.DataCell celldataRowTemplate1column1;
        private Xceed.Grid.DataCell celldataRowTemplate1column11;
        private Xceed.Grid.DataCell celldataRowTemplate1column12;
        private Xceed.Grid.DataCell celldataRowTemplate1column13;
        private Xceed.Grid.DataCell celldataRowTemplate1column14;
        private Xceed.Grid.DataCell celldataRowTemplate1column15;
        private Xceed.Grid.DataCell celldataRowTemplate1column16;
        private Xceed.Grid.DataCell celldataRowTemplate1column17;
        private Xceed.Grid.DataCell celldataRowTemplate1column18;
        private Xceed.Grid.DataCell celldataRowTemplate1column19;
        private Xceed.Grid.DataCell celldataRowTemplate1column110;
        private Xceed.Grid.DataCell celldataRowTemplate1column111;
        private Xceed.Grid.DataCell celldataRowTemplate1column112;
        private Xceed.Grid.DataCell celldataRowTemplate1column113;
        private Xceed.Grid.DataCell celldataRowTemplate1column114;
        private Xceed.Grid.DataCell celldataRowTemplate1column115;
        private Xceed.Grid.DataCell celldataRowTemplate1column116;
        private Xceed.Grid.ColumnManagerRow columnManager;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column13;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column14;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column15;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column16;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column17;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column18;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column19;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column110;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column111;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column112;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column113;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column114;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column115;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column116;
        private Xceed.Grid.Group parcelGroup;
        private Xceed.Grid.GroupManagerRow groupManagerRow;
        private System.Windows.Forms.Button deleteBt;
        private System.Windows.Forms.Button editBt;
        private System.Windows.Forms.Button printBt;
        private System.Windows.Forms.Button exitAllBt;
        private System.Windows.Forms.Button exitBt;
        private System.Windows.Forms.Button enterBt;
        private System.Windows.Forms.TabPage notePage;
        private System.Windows.Forms.TabPage incomePage;
        private Xceed.Grid.GridControl incomeGrid;
        private Xceed.Grid.DataRow dataRowTemplate2;
        private Xceed.Grid.ColumnManagerRow columnManagerRow2;
        private System.Windows.Forms.Button deleteIncomeBt;
        private System.Windows.Forms.Button editIncomeBt;
        private System.Windows.Forms.Button addIncomeBt;
        private Xceed.Grid.Column colIncomeId;
        private Xceed.Grid.DataCell celldataRowTemplate2column1;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow2column1;
        private Xceed.Grid.Column colDate;
        private Xceed.Grid.Column colAmount;
        private Xceed.Grid.DataCell celldataRowTemplate2column11;
        private Xceed.Grid.DataCell celldataRowTemplate2column2;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow2column11;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow2column2;
        private Xceed.Grid.SummaryRow totalRow;
        private Xceed.Grid.SummaryCell cellsummaryRow1Date;
        private Xceed.Grid.SummaryCell cellsummaryRow1Parcel;
        private Xceed.Grid.SummaryCell cellsummaryRow1Activity;
        private Xceed.Grid.SummaryCell cellTotalRowQuantity;
        private Xceed.Grid.SummaryCell cellTotalRowBrokerage;
        private Xceed.Grid.SummaryCell cellTotalRowGST;
        private Xceed.Grid.SummaryCell cellTotalRowOtherExpenses;
        private Xceed.Grid.SummaryCell cellTotalRowTotalCost;
        private Xceed.Grid.SummaryCell cellTotalRowProfit;
        private Xceed.Grid.SummaryCell cellsummaryRow1Id;
        private Xceed.Grid.SummaryCell cellsummaryRow1ParcelDisplay;
        private Xceed.Grid.SummaryCell cellsummaryRow1Quantity2Total;
        private Xceed.Grid.SummaryCell cellsummaryRow1Brokerage2Total;
        private Xceed.Grid.SummaryCell cellsummaryRow1Gst2Total;
        private Xceed.Grid.SummaryCell cellsummaryRow1OtherExpenses2Total;
        private Xceed.Grid.SummaryCell cellsummaryRow1InternalType;
        private Xceed.Grid.SummaryRow grandTotalRow;
        private Xceed.Grid.SummaryCell cellsummaryRow1Date1;
        private Xceed.Grid.SummaryCell cellsummaryRow1Parcel1;
        private Xceed.Grid.SummaryCell cellsummaryRow1Activity1;
        private Xceed.Grid.SummaryCell cellGrandTotalRowQuantity;
        private Xceed.Grid.SummaryCell cellGrandTotalRowBrokerage;
        private Xceed.Grid.SummaryCell cellGrandTotalRowGST;
        private Xceed.Grid.SummaryCell cellGrandTotalRowOtherExpenses;
        private Xceed.Grid.SummaryCell cellGrandTotalRowTotalCost;
        private Xceed.Grid.SummaryCell cellGrandTotalRowProfit;
        private Xceed.Grid.SummaryCell cellsummaryRow1Id1;
        private Xceed.Grid.SummaryCell cellsummaryRow1ParcelDisplay1;
        private Xceed.Grid.SummaryCell cellsummaryRow1Quantity2Total1;
        private Xceed.Grid.SummaryCell cellsummaryRow1Brokerage2Total1;
        private Xceed.Grid.SummaryCell cellsummaryRow1Gst2Total1;
        private Xceed.Grid.SummaryCell cellsummaryRow1OtherExpenses2Total1;
        private Xceed.Grid.SummaryCell cellsummaryRow1InternalType1;
        private BelbeNix.Controls.NotesEditor notesEditor;
        private Xceed.Grid.Column colTotalCost2Total;
        private Xceed.Grid.DataCell celldataRowTemplate1column117;
        private Xceed.Grid.SummaryCell cellgrandTotalRowcolumn1;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column117;
        private Xceed.Grid.SummaryCell celltotalRowcolumn1;
        private System.Windows.Forms.Label totalLbl;
        private System.Windows.Forms.Label totalEntryValueLbl;
        private System.Windows.Forms.Label totalEntryLbl;
        private System.Windows.Forms.Label lastPriceLbl;
        private System.Windows.Forms.Label averageCostLbl;
        private System.Windows.Forms.Label totalExitValueLbl;
        private System.Windows.Forms.Label profitLbl;
        private System.Windows.Forms.Label profitValueLbl;
        private System.Windows.Forms.Label lastPriceValueLbl;
        private System.Windows.Forms.Label averageCostValueLbl;
        private Xceed.Grid.SummaryRow incomeTotalRow;
        private Xceed.Grid.SummaryCell cellsummaryRow1IncomeID;
        private Xceed.Grid.SummaryCell cellsummaryRow1Date2;
        private Xceed.Grid.SummaryCell cellIncomeTotalRowAmount;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem expandAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem collapseAllToolStripMenuItem;
        private Xceed.Grid.Column tradeNoteCol;
        private Xceed.Grid.DataCell celldataRowTemplate1column118;
        private Xceed.Grid.SummaryCell cellgrandTotalRowcolumn11;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column118;
        private Xceed.Grid.SummaryCell celltotalRowcolumn11;
        private System.Windows.Forms.Button noteSaveBt;

    }
}
