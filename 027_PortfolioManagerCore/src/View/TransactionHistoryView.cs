/*
 * Shows a portfolio's transactions as of a date in a read-only grid, sorted by descending Symbol,
 * with a fixed column header row and a summed footer row. The constructor builds the grid in
 * InitializeComponent, keeps the portfolio id, runs the base setup and hooks click handlers to the
 * row template's cells. RefreshView rebuilds the rows on each call, loading activities by
 * portfolioId and AsOfDateTime and filling cells looked up by field name. The Grid and
 * ColumnManagerCells overrides hand the grid and its header cells to BaseView.
 */
using System;
using System.Windows.Forms;
using PortfolioManager.Core.Model;

using Xceed.Grid;

namespace PortfolioManager.Core.View
{
    /// <summary>
	/// Grid view of the transaction history of a portfolio.
	/// </summary>
	public class TransactionHistoryView : BaseView
    {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private GridControl grid;
        private Column idCol;
        private Column symbolCol;
        private Column activityCol;
        private Column positionCol;
        private Column quantityCol;
        private Column totalCostCol;
        private Column lastPriceCol;
        private Column lastTradeCol;
        private Column marketValueCol;
        private Column profitCol;
        private Column noteCol;
        /// <summary>
        /// Hidden template (Visible = false) the grid builds data rows from; its cells are the ones
        /// the constructor wires to click handlers.
        /// </summary>
        private DataRow dataRowTemplate;
        private DataCell idCell;
        private DataCell symbolCell;
        private DataCell typeCell;
        private DataCell positionCell;
        private DataCell quantityCell;
        private DataCell totalCostCell;
        private DataCell lastPriceCell;
        private DataCell lastTradeCell;
        private DataCell marketValueCell;
        private DataCell profitCell;
        private DataCell noteCell;
        /// <summary>
        /// Fixed footer whose Quantity, Total Cost, Market Value and Profit cells use
        /// StatFunction.Sum over the data rows.
        /// </summary>
        private SummaryRow totalRow;
        private SummaryCell cellSummaryRowId;
        private SummaryCell cellSummaryRowSymbol;
        private SummaryCell cellSummaryRowType;
        private SummaryCell cellSummaryRowPosition;
        private SummaryCell cellTotalRowQuantity;
        private SummaryCell cellTotalRowTotalCost;
        private SummaryCell cellSummaryRowLastPrice;
        private SummaryCell cellTotalRowLastTrade;
        private SummaryCell cellTotalRowMarketValue;
        private SummaryCell cellTotalRowProfit;
        private SummaryCell cellSummaryRowNote;
        private ColumnManagerRow columnManager;
        private ColumnManagerCell idColMgrCell;
        private ColumnManagerCell symbolColMgrCell;
        private ColumnManagerCell typeColMgrCell;
        private ColumnManagerCell positionColMgrCell;
        private ColumnManagerCell quantityColMgrCell;
        private ColumnManagerCell totalCostColMgrCell;
        private ColumnManagerCell lastPriceColMgrCell;
        private ColumnManagerCell lastTradeColMgrCell;
        private ColumnManagerCell marketValueMgrCell;
        private ColumnManagerCell profitColMgrCell;
        private ColumnManagerCell noteColMgrCell;
        /// <summary>
        /// Bound to field name "column1" but titled "Action"; RefreshView sets no value for it.
        /// </summary>
        private Column actionCol;
        private Column priceCol;
        private DataCell actionCell;
        private DataCell priceCell;
        private Xceed.Grid.SummaryCell celltotalRowcolumn1;
        private Xceed.Grid.SummaryCell celltotalRowcolumn2;
        private Xceed.Grid.ColumnManagerCell actionColMgrCell;
        private Xceed.Grid.ColumnManagerCell priceColMgrCell;
        private Column dateCol;
        private DataCell dateCell;
        private SummaryCell celltotalRowcolumn3;
        private ColumnManagerCell dateColMgrCell;

        /// <summary>
        /// Both overrides return fields created in InitializeComponent, so they are null until the
        /// constructor has run it.
        /// </summary>
        protected override GridControl Grid {
            get { return grid; }
        }

        protected override Xceed.Grid.Collections.CellList ColumnManagerCells {
            get { return columnManager.Cells; }
        }


		public TransactionHistoryView(int portfolioId)
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            
            this.portfolioId = portfolioId;

            // Called only after InitializeComponent, so the Grid and ColumnManagerCells overrides
            // no longer return null here.
            BaseViewInitBlock();
            // The template cells exist only once InitializeComponent has run.
            foreach (Cell cell in dataRowTemplate.Cells)
            {
                cell.DoubleClick += new EventHandler(row_DoubleClick);
                cell.MouseDown += new MouseEventHandler(row_Click);
            }
		}

        public override void RefreshView()
        {
            // Clearing first makes each call replace the rows instead of appending; an empty
            // result leaves an empty grid.
            grid.DataRows.Clear();
            foreach (TransactionActivity transactionActivity in TransactionActivity.RetriveTransacttionActivitiesByDate(portfolioId, AsOfDateTime))
            {
                // An activity with Quantity 100 gets a row; one with 0 or -5 is skipped and adds
                // nothing to the Quantity sum.
                if (transactionActivity.Quantity > 0)
                {
                    DataRow row = grid.DataRows.AddNew();
                    // Keys are column field names, not titles: "Entry Price" is the column titled
                    // Price. Position, Total Cost, Last Price, Last Trade, Market Value, Profit
                    // and Note are never set, so their cells show the NullText "-".
                    row.Cells["Id"].Value = transactionActivity.Id.Value;
                    row.Cells["Transaction Date"].Value = transactionActivity.ActivityDate.Value;
                    row.Cells["Activity"].Value = Helper.TransactionActivity(transactionActivity.ActivityType);
                    row.Cells["Entry Price"].Value = transactionActivity.Price.Value;
                    row.Cells["Quantity"].Value = transactionActivity.Quantity;
                    row.Cells["Symbol"].Value = transactionActivity.Symbol;
                    // The template is hidden, so each new row is made visible before EndEdit
                    // commits it.
                    row.Visible = true;
                    row.EndEdit();
                }

            }
        }

        private void row_DoubleClick(object sender, EventArgs e)
        {
        }

        private void row_Click(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on explicit disposal, not on the finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void priceCell_ValidationError(object sender, CellValidationErrorEventArgs e)
        {
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.grid = new Xceed.Grid.GridControl();
            this.idCol = new Xceed.Grid.Column();
            this.symbolCol = new Xceed.Grid.Column();
            this.activityCol = new Xceed.Grid.Column();
            this.positionCol = new Xceed.Grid.Column();
            this.quantityCol = new Xceed.Grid.Column();
            this.totalCostCol = new Xceed.Grid.Column();
            this.lastPriceCol = new Xceed.Grid.Column();
            this.lastTradeCol = new Xceed.Grid.Column();
            this.marketValueCol = new Xceed.Grid.Column();
            this.profitCol = new Xceed.Grid.Column();
            this.noteCol = new Xceed.Grid.Column();
            this.actionCol = new Xceed.Grid.Column();
            this.priceCol = new Xceed.Grid.Column();
            this.dateCol = new Xceed.Grid.Column();
            this.dataRowTemplate = new Xceed.Grid.DataRow();
            this.idCell = new Xceed.Grid.DataCell();
            this.symbolCell = new Xceed.Grid.DataCell();
            this.typeCell = new Xceed.Grid.DataCell();
            this.positionCell = new Xceed.Grid.DataCell();
            this.quantityCell = new Xceed.Grid.DataCell();
            this.totalCostCell = new Xceed.Grid.DataCell();
            this.lastPriceCell = new Xceed.Grid.DataCell();
            this.lastTradeCell = new Xceed.Grid.DataCell();
            this.marketValueCell = new Xceed.Grid.DataCell();
            this.profitCell = new Xceed.Grid.DataCell();
            this.noteCell = new Xceed.Grid.DataCell();
            this.actionCell = new Xceed.Grid.DataCell();
            this.priceCell = new Xceed.Grid.DataCell();
            this.dateCell = new Xceed.Grid.DataCell();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellSummaryRowId = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowSymbol = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowType = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowPosition = new Xceed.Grid.SummaryCell();
            this.cellTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTotalCost = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowLastPrice = new Xceed.Grid.SummaryCell();
            this.cellTotalRowLastTrade = new Xceed.Grid.SummaryCell();
            this.cellTotalRowMarketValue = new Xceed.Grid.SummaryCell();
            this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellSummaryRowNote = new Xceed.Grid.SummaryCell();
            this.celltotalRowcolumn1 = new Xceed.Grid.SummaryCell();
            this.celltotalRowcolumn2 = new Xceed.Grid.SummaryCell();
            this.celltotalRowcolumn3 = new Xceed.Grid.SummaryCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.idColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.symbolColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.typeColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.positionColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.quantityColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.totalCostColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.lastPriceColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.lastTradeColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.marketValueMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.profitColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.noteColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.actionColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.priceColMgrCell = new Xceed.Grid.ColumnManagerCell();
            this.dateColMgrCell = new Xceed.Grid.ColumnManagerCell();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.idCol);
            this.grid.Columns.Add(this.symbolCol);
            this.grid.Columns.Add(this.activityCol);
            this.grid.Columns.Add(this.positionCol);
            this.grid.Columns.Add(this.quantityCol);
            this.grid.Columns.Add(this.totalCostCol);
            this.grid.Columns.Add(this.lastPriceCol);
            this.grid.Columns.Add(this.lastTradeCol);
            this.grid.Columns.Add(this.marketValueCol);
            this.grid.Columns.Add(this.profitCol);
            this.grid.Columns.Add(this.noteCol);
            this.grid.Columns.Add(this.actionCol);
            this.grid.Columns.Add(this.priceCol);
            this.grid.Columns.Add(this.dateCol);
            this.grid.DataRowTemplate = this.dataRowTemplate;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.FixedFooterRows.Add(this.totalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowSelectorPane.Visible = false;
            this.grid.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.grid.Size = new System.Drawing.Size(909, 416);
            this.grid.SortedColumns.AddRange(new Xceed.Grid.Column[] {
            this.symbolCol});
            this.grid.TabIndex = 3;
            this.grid.UIStyle = Xceed.UI.UIStyle.WindowsClassic;
            // 
            // idCol
            // 
            this.idCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.idCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.idCol.Visible = false;
            this.idCol.VisibleIndex = 0;
            this.idCol.Width = 19;
            this.idCol.Initialize("Id", typeof(int));
            // 
            // symbolCol
            // 
            this.symbolCol.SortDirection = Xceed.Grid.SortDirection.Descending;
            this.symbolCol.Title = "Symbol";
            this.symbolCol.VisibleIndex = 2;
            this.symbolCol.Width = 45;
            this.symbolCol.Initialize("Symbol", typeof(string));
            // 
            // activityCol
            // 
            this.activityCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.activityCol.Title = "Activity";
            this.activityCol.VisibleIndex = 3;
            this.activityCol.Width = 79;
            this.activityCol.Initialize("Activity", typeof(string));
            // 
            // positionCol
            // 
            this.positionCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.positionCol.VisibleIndex = 6;
            this.positionCol.Width = 54;
            this.positionCol.Initialize("Position", typeof(string));
            // 
            // quantityCol
            // 
            this.quantityCol.FormatSpecifier = "N0";
            this.quantityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.quantityCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.quantityCol.Title = "Qty";
            this.quantityCol.VisibleIndex = 4;
            this.quantityCol.Width = 83;
            this.quantityCol.Initialize("Quantity", typeof(int));
            // 
            // totalCostCol
            // 
            this.totalCostCol.FormatSpecifier = "N2";
            this.totalCostCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.totalCostCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.totalCostCol.VisibleIndex = 8;
            this.totalCostCol.Width = 91;
            this.totalCostCol.Initialize("Total Cost", typeof(decimal));
            // 
            // lastPriceCol
            // 
            this.lastPriceCol.FormatSpecifier = "N2";
            this.lastPriceCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.lastPriceCol.NullText = "-";
            this.lastPriceCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastPriceCol.VisibleIndex = 9;
            this.lastPriceCol.Width = 60;
            this.lastPriceCol.Initialize("Last Price", typeof(decimal));
            // 
            // lastTradeCol
            // 
            this.lastTradeCol.FormatSpecifier = "d";
            this.lastTradeCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastTradeCol.Title = "Last Traded";
            this.lastTradeCol.VisibleIndex = 10;
            this.lastTradeCol.Width = 66;
            this.lastTradeCol.Initialize("Last Trade", typeof(System.DateTime));
            // 
            // marketValueCol
            // 
            this.marketValueCol.FormatSpecifier = "N2";
            this.marketValueCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.marketValueCol.NullText = "-";
            this.marketValueCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.marketValueCol.VisibleIndex = 11;
            this.marketValueCol.Width = 96;
            this.marketValueCol.Initialize("Market Value", typeof(decimal));
            // 
            // profitCol
            // 
            this.profitCol.CanBeSorted = false;
            this.profitCol.FormatSpecifier = "N2";
            this.profitCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Default;
            this.profitCol.NullText = "-";
            this.profitCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.profitCol.Title = "Profit (Est.)";
            this.profitCol.VisibleIndex = 12;
            this.profitCol.Width = 93;
            this.profitCol.Initialize("Profit", typeof(decimal));
            // 
            // noteCol
            // 
            this.noteCol.NullText = "-";
            this.noteCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.noteCol.Title = "Comment";
            this.noteCol.VisibleIndex = 13;
            this.noteCol.Width = 188;
            this.noteCol.Initialize("Note", typeof(string));
            // 
            // actionCol
            // 
            this.actionCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.actionCol.Title = "Action";
            this.actionCol.VisibleIndex = 7;
            this.actionCol.Initialize("column1", typeof(string));
            // 
            // priceCol
            // 
            this.priceCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.priceCol.Title = "Price";
            this.priceCol.VisibleIndex = 5;
            this.priceCol.Width = 66;
            this.priceCol.Initialize("Entry Price", typeof(decimal));
            // 
            // dateCol
            // 
            this.dateCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.dateCol.Title = "Date";
            this.dateCol.VisibleIndex = 1;
            this.dateCol.Initialize("Transaction Date", typeof(System.DateTime));
            // 
            // dataRowTemplate
            // 
            this.dataRowTemplate.Cells.Add(this.idCell);
            this.dataRowTemplate.Cells.Add(this.symbolCell);
            this.dataRowTemplate.Cells.Add(this.typeCell);
            this.dataRowTemplate.Cells.Add(this.positionCell);
            this.dataRowTemplate.Cells.Add(this.quantityCell);
            this.dataRowTemplate.Cells.Add(this.totalCostCell);
            this.dataRowTemplate.Cells.Add(this.lastPriceCell);
            this.dataRowTemplate.Cells.Add(this.lastTradeCell);
            this.dataRowTemplate.Cells.Add(this.marketValueCell);
            this.dataRowTemplate.Cells.Add(this.profitCell);
            this.dataRowTemplate.Cells.Add(this.noteCell);
            this.dataRowTemplate.Cells.Add(this.actionCell);
            this.dataRowTemplate.Cells.Add(this.priceCell);
            this.dataRowTemplate.Cells.Add(this.dateCell);
            this.dataRowTemplate.Visible = false;
            // 
            // idCell
            // 
            this.idCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.idCell.NullText = "-";
            this.idCell.ReadOnly = true;
            this.idCell.Visible = false;
            this.idCell.Initialize("Id");
            // 
            // symbolCell
            // 
            this.symbolCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.symbolCell.NullText = "-";
            this.symbolCell.ReadOnly = true;
            this.symbolCell.Initialize("Symbol");
            // 
            // typeCell
            // 
            this.typeCell.AccessibleName = "Type";
            this.typeCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.typeCell.NullText = "-";
            this.typeCell.ReadOnly = true;
            this.typeCell.Initialize("Activity");
            // 
            // positionCell
            // 
            this.positionCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.positionCell.NullText = "-";
            this.positionCell.ReadOnly = true;
            this.positionCell.Initialize("Position");
            // 
            // quantityCell
            // 
            this.quantityCell.FormatSpecifier = "N0";
            this.quantityCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.quantityCell.NullText = "-";
            this.quantityCell.ReadOnly = true;
            this.quantityCell.Initialize("Quantity");
            // 
            // totalCostCell
            // 
            this.totalCostCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.totalCostCell.NullText = "-";
            this.totalCostCell.ReadOnly = true;
            this.totalCostCell.Initialize("Total Cost");
            // 
            // lastPriceCell
            // 
            this.lastPriceCell.FormatSpecifier = "N3";
            this.lastPriceCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.lastPriceCell.NullText = "-";
            this.lastPriceCell.ReadOnly = true;
            this.lastPriceCell.Initialize("Last Price");
            // 
            // lastTradeCell
            // 
            this.lastTradeCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.lastTradeCell.NullText = "-";
            this.lastTradeCell.Initialize("Last Trade");
            // 
            // marketValueCell
            // 
            this.marketValueCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.marketValueCell.NullText = "-";
            this.marketValueCell.ReadOnly = true;
            this.marketValueCell.Initialize("Market Value");
            // 
            // profitCell
            // 
            this.profitCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.profitCell.NullText = "-";
            this.profitCell.ReadOnly = true;
            this.profitCell.Initialize("Profit");
            // 
            // noteCell
            // 
            this.noteCell.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.noteCell.NullText = "-";
            this.noteCell.ReadOnly = true;
            this.noteCell.Initialize("Note");
            // 
            // actionCell
            // 
            this.actionCell.Initialize("column1");
            // 
            // priceCell
            // 
            this.priceCell.ValidationError += new Xceed.Grid.CellValidationErrorEventHandler(this.priceCell_ValidationError);
            this.priceCell.Initialize("Entry Price");
            // 
            // dateCell
            // 
            this.dateCell.AccessibleName = "Transaction Date";
            this.dateCell.Initialize("Transaction Date");
            // 
            // totalRow
            // 
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.CanBeCurrent = false;
            this.totalRow.Cells.Add(this.cellSummaryRowId);
            this.totalRow.Cells.Add(this.cellSummaryRowSymbol);
            this.totalRow.Cells.Add(this.cellSummaryRowType);
            this.totalRow.Cells.Add(this.cellSummaryRowPosition);
            this.totalRow.Cells.Add(this.cellTotalRowQuantity);
            this.totalRow.Cells.Add(this.cellTotalRowTotalCost);
            this.totalRow.Cells.Add(this.cellSummaryRowLastPrice);
            this.totalRow.Cells.Add(this.cellTotalRowLastTrade);
            this.totalRow.Cells.Add(this.cellTotalRowMarketValue);
            this.totalRow.Cells.Add(this.cellTotalRowProfit);
            this.totalRow.Cells.Add(this.cellSummaryRowNote);
            this.totalRow.Cells.Add(this.celltotalRowcolumn1);
            this.totalRow.Cells.Add(this.celltotalRowcolumn2);
            this.totalRow.Cells.Add(this.celltotalRowcolumn3);
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.ForeColor = System.Drawing.Color.Black;
            this.totalRow.TextFormat = "Total";
            // 
            // cellSummaryRowId
            // 
            this.cellSummaryRowId.Initialize("Id");
            // 
            // cellSummaryRowSymbol
            // 
            this.cellSummaryRowSymbol.Initialize("Symbol");
            // 
            // cellSummaryRowType
            // 
            this.cellSummaryRowType.Initialize("Activity");
            // 
            // cellSummaryRowPosition
            // 
            this.cellSummaryRowPosition.Initialize("Position");
            // 
            // cellTotalRowQuantity
            // 
            this.cellTotalRowQuantity.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowQuantity.FormatSpecifier = "N0";
            this.cellTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowQuantity.ResultDataType = typeof(decimal);
            this.cellTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowQuantity.Initialize("Quantity");
            // 
            // cellTotalRowTotalCost
            // 
            this.cellTotalRowTotalCost.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowTotalCost.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowTotalCost.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTotalCost.Initialize("Total Cost");
            // 
            // cellSummaryRowLastPrice
            // 
            this.cellSummaryRowLastPrice.Initialize("Last Price");
            // 
            // cellTotalRowLastTrade
            // 
            this.cellTotalRowLastTrade.Initialize("Last Trade");
            // 
            // cellTotalRowMarketValue
            // 
            this.cellTotalRowMarketValue.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowMarketValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowMarketValue.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowMarketValue.Initialize("Market Value");
            // 
            // cellTotalRowProfit
            // 
            this.cellTotalRowProfit.ForeColor = System.Drawing.Color.Black;
            this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowProfit.Initialize("Profit");
            // 
            // cellSummaryRowNote
            // 
            this.cellSummaryRowNote.Initialize("Note");
            // 
            // celltotalRowcolumn1
            // 
            this.celltotalRowcolumn1.Initialize("column1");
            // 
            // celltotalRowcolumn2
            // 
            this.celltotalRowcolumn2.Initialize("Entry Price");
            // 
            // celltotalRowcolumn3
            // 
            this.celltotalRowcolumn3.Initialize("Transaction Date");
            // 
            // columnManager
            // 
            this.columnManager.Cells.Add(this.idColMgrCell);
            this.columnManager.Cells.Add(this.symbolColMgrCell);
            this.columnManager.Cells.Add(this.typeColMgrCell);
            this.columnManager.Cells.Add(this.positionColMgrCell);
            this.columnManager.Cells.Add(this.quantityColMgrCell);
            this.columnManager.Cells.Add(this.totalCostColMgrCell);
            this.columnManager.Cells.Add(this.lastPriceColMgrCell);
            this.columnManager.Cells.Add(this.lastTradeColMgrCell);
            this.columnManager.Cells.Add(this.marketValueMgrCell);
            this.columnManager.Cells.Add(this.profitColMgrCell);
            this.columnManager.Cells.Add(this.noteColMgrCell);
            this.columnManager.Cells.Add(this.actionColMgrCell);
            this.columnManager.Cells.Add(this.priceColMgrCell);
            this.columnManager.Cells.Add(this.dateColMgrCell);
            this.columnManager.Visible = true;
            // 
            // idColMgrCell
            // 
            this.idColMgrCell.Initialize("Id");
            // 
            // symbolColMgrCell
            // 
            this.symbolColMgrCell.Initialize("Symbol");
            // 
            // typeColMgrCell
            // 
            this.typeColMgrCell.AccessibleName = "Activity";
            this.typeColMgrCell.Initialize("Activity");
            // 
            // positionColMgrCell
            // 
            this.positionColMgrCell.Initialize("Position");
            // 
            // quantityColMgrCell
            // 
            this.quantityColMgrCell.Initialize("Quantity");
            // 
            // totalCostColMgrCell
            // 
            this.totalCostColMgrCell.Initialize("Total Cost");
            // 
            // lastPriceColMgrCell
            // 
            this.lastPriceColMgrCell.Initialize("Last Price");
            // 
            // lastTradeColMgrCell
            // 
            this.lastTradeColMgrCell.Initialize("Last Trade");
            // 
            // marketValueMgrCell
            // 
            this.marketValueMgrCell.Initialize("Market Value");
            // 
            // profitColMgrCell
            // 
            this.profitColMgrCell.Initialize("Profit");
            // 
            // noteColMgrCell
            // 
            this.noteColMgrCell.Initialize("Note");
            // 
            // actionColMgrCell
            // 
            this.actionColMgrCell.Initialize("column1");
            // 
            // priceColMgrCell
            // 
            this.priceColMgrCell.Initialize("Entry Price");
            // 
            // dateColMgrCell
            // 
            this.dateColMgrCell.AccessibleName = "Transaction Date";
            this.dateColMgrCell.Initialize("Transaction Date");
            // 
            // TransactionHistoryView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "TransactionHistoryView";
            this.Size = new System.Drawing.Size(909, 416);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
