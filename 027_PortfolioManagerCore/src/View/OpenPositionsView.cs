/*
 * Shows one portfolio's open positions as rows in an Xceed grid, with a fixed footer that sums
 * quantity, holding cost, market value, profit and taxable liability. RefreshView clears the grid,
 * loads the positions, fetches quotes for all of their symbols in one batch for the as-of date,
 * then fills one row per position whose quantity is not zero. Rows are ordered by the hidden
 * Taxable Liability column, descending. A double-click on any data cell calls EditMode, which
 * opens a modal dialog for that position, rebuilds the grid and selects a row again. SizeChanged
 * grows the grid along with the control.
 */
using PortfolioManager.Core.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;

namespace PortfolioManager.Core.View
{
    public class OpenPositionsView : BaseView
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Cells are addressed by the string keys given to each column's Initialize call, so
        /// RefreshView and EditMode break if a key is renamed.
        /// </summary>
        private Xceed.Grid.GridControl grid;
        /// <summary>
        /// Template for every data row: each cell is read-only, shows "-" when empty and is wired
        /// to row_doubleClick.
        /// </summary>
        private Xceed.Grid.DataRow dataRowTemplate1;
        private Xceed.Grid.ColumnManagerRow columnManager;
        private Xceed.Grid.Column symbolCol;
        private Xceed.Grid.Column entryDateCol;
        private Xceed.Grid.Column daysHeldCol;
        private Xceed.Grid.Column quantityCol;
        private Xceed.Grid.Column holdingCostCol;
        private Xceed.Grid.Column lastPriceCol;
        private Xceed.Grid.Column marketValueCol;
        private Xceed.Grid.Column profitCol;
        private Xceed.Grid.Column returnCol;
        private Xceed.Grid.Column annualReturnCol;
        private Xceed.Grid.Column taxableLiabilityCol;
        private Xceed.Grid.Column taxRuleCol;
        private Xceed.Grid.DataCell celldataRowTemplate1column1;
        private Xceed.Grid.DataCell celldataRowTemplate1column2;
        private Xceed.Grid.DataCell celldataRowTemplate1column3;
        private Xceed.Grid.DataCell celldataRowTemplate1column4;
        private Xceed.Grid.DataCell celldataRowTemplate1column5;
        private Xceed.Grid.DataCell celldataRowTemplate1column6;
        private Xceed.Grid.DataCell celldataRowTemplate1column7;
        private Xceed.Grid.DataCell celldataRowTemplate1column8;
        private Xceed.Grid.DataCell celldataRowTemplate1column9;
        private Xceed.Grid.DataCell celldataRowTemplate1column10;
        private Xceed.Grid.DataCell celldataRowTemplate1column11;
        private Xceed.Grid.DataCell celldataRowTemplate1column12;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column2;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column3;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column4;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column5;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column6;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column7;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column8;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column9;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column10;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;
        private Xceed.Grid.Column positionCol;
        private Xceed.Grid.DataCell celldataRowTemplate1column13;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column13;
        private Xceed.Grid.SummaryCell cellsummaryRow1Symbol;
        private Xceed.Grid.SummaryCell cellsummaryRow1EntryDate;
        private Xceed.Grid.SummaryCell cellsummaryRow1DaysHeld;
        private Xceed.Grid.Column typeCol;
        private Xceed.Grid.DataCell celldataRowTemplate1column14;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column14;
        /// <summary>
        /// Inside RefreshView, a local DateTime with this name hides this column field.
        /// </summary>
        private Xceed.Grid.Column lastTrade;
        private Xceed.Grid.DataCell celldataRowTemplate1column15;
        private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column15;
        /// <summary>
        /// Fixed footer that cannot become current; its Sum cells total the five money and quantity
        /// columns over the data rows.
        /// </summary>
        private Xceed.Grid.SummaryRow totalRow;
        private Xceed.Grid.SummaryCell cellsummaryRow1Symbol1;
        private Xceed.Grid.SummaryCell cellsummaryRow1EntryDate1;
        private Xceed.Grid.SummaryCell cellsummaryRow1DaysHeld1;
        private Xceed.Grid.SummaryCell cellTotalRowQuantity;
        private Xceed.Grid.SummaryCell cellTotalRowHoldingCost;
        private Xceed.Grid.SummaryCell cellsummaryRow1LastPrice;
        private Xceed.Grid.SummaryCell cellTotalRowMarketValue;
        private Xceed.Grid.SummaryCell cellTotalRowProfit;
        private Xceed.Grid.SummaryCell cellsummaryRow1Return;
        private Xceed.Grid.SummaryCell cellsummaryRow1AnnualReturn;
        private Xceed.Grid.SummaryCell cellTotalRowTaxableLiability;
        private Xceed.Grid.SummaryCell cellsummaryRow1TaxRule;
        private Xceed.Grid.SummaryCell cellsummaryRow1Position;
        private Xceed.Grid.SummaryCell cellsummaryRow1Type;
        private Xceed.Grid.SummaryCell cellsummaryRow1LastTrade;

        /// <summary>
        /// Hands the grid to the base class.
        /// </summary>
        protected override Xceed.Grid.GridControl Grid
        {
            get
            {
                return grid;
            }
        }

        /// <summary>
        /// Hands the header row's cells to the base class.
        /// </summary>
        protected override Xceed.Grid.Collections.CellList ColumnManagerCells
        {
            get
            {
                return columnManager.Cells;
            }
        }
        public OpenPositionsView(int portfolioId) : base(portfolioId)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent, so Grid and ColumnManagerCells already return built
            // objects rather than null when base setup reads them.
            BaseViewInitBlock();
        }
        private void OpenPositionsView_SizeChanged(object sender, System.EventArgs e)
        {
            // Height is compared with MaximumSize, so with a zero maximum any positive height
            // passes. Example: previousHeight 349, new Height 400 gives delta 51, and the grid
            // grows from 343 to 394.
            if (Height > MaximumSize.Height)
            {
                int delta = Height - previousHeight;
                grid.Height += delta;

                // Keeps the grid inside the control; a grid taller than the control is cut back to
                // 5 pixels short of it.
                if (grid.Height > Height)
                {
                    grid.Height = Height - 5;
                }
                // Updated only inside this branch, so the next delta is measured from the last
                // height that passed the test.
                previousHeight = Height;
            }

            if (Width > MaximumSize.Width)
            {
                // Width follows the same delta rule but has no upper clamp.
                int delta = Width - previousWidth;
                grid.Width += delta;
                previousWidth = Width;
            }
        }
        /// <summary>
        /// Joins symbols with commas and no trailing comma; positions "A" and "B" give "A,B", and
        /// an empty collection gives "". Zero-quantity positions are included even though
        /// RefreshView does not show them.
        /// </summary>
        private string getAllSymbols(Collection<OpenPosition> transactions)
        {
            string symList = "";
            foreach (OpenPosition transaction in transactions)
            {
                if(symList.Length > 0)
                {
                    symList += ",";
                }
                symList += transaction.Symbol;
            }
            return symList;
        }
        public override void RefreshView()
        {
            // Clears every data row first, so each refresh rebuilds the grid from the model.
            grid.DataRows.Clear();

            DateTime lastTrade;
            lastTrade = AsOfDateTime.Date;
            var openPositions = OpenPosition.GetOpenPositions(portfolioId);
            string symbols = getAllSymbols(openPositions);
            // Date key in year-month-day digits, the same form used for the per-symbol quote
            // lookup below.
            string asOfDateKey = asOfDateTime.ToString("yyyyMMdd");
            // A single batched quote request, made before the loop so that the per-row lookups
            // below can be served from it.
            BullStoreHelper.getQuotesFromApi(symbols, asOfDateKey);
            foreach (OpenPosition transaction in openPositions)
            {
                // Dont show the open transactions with 0 shares.        
                if (transaction.Quantity != 0)
                {
                    DataRow row = grid.DataRows.AddNew();
                    row.Cells["Symbol"].Value = transaction.Symbol;
                    row.Cells["Type"].Value = transaction.Type.ToString();
                    row.Cells["Position"].Value = transaction.Position.ToString();
                    row.Cells["Entry Date"].Value = transaction.EntryDate;
                    // Days Held, Quantity and Holding Cost are read with .Value and no HasValue
                    // check, so a null in any of them throws.
                    row.Cells["Days Held"].Value = transaction.DaysHeld.Value;
                    row.Cells["Quantity"].Value = transaction.Quantity.Value;
                    row.Cells["Holding Cost"].Value = transaction.HoldingCost.Value;
                    // Reset for each row because GetPrice takes lastTrade by ref and may change
                    // it; without the reset, one row's trade date would carry into the next.
                    lastTrade = AsOfDateTime.Date;
                    // A delisted symbol with no quote stored for the as-of date is greyed out and
                    // gets no price lookup, so its Last Price and Last Trade cells show "-".
                    if (transaction.IsDelisted && BullStoreHelper.getDataFromDict(BullStoreHelper.quoteDataDict, transaction.Symbol, AsOfDateTime.Date.ToString("yyyyMMdd"))==null)
                    {
                        row.BackColor = Color.LightGray;
                    }
                    else
                    {
                        // The price is stored on the position itself, and the value columns below
                        // are read from the position only after this.
                        transaction.LastPrice = BullStoreHelper.GetPrice(transaction.Symbol, ref lastTrade);
                        if (transaction.LastPrice.HasValue)
                        {
                            row.Cells["Last Price"].Value = transaction.LastPrice.Value;
                            row.Cells["Last Trade"].Value = lastTrade;
                        }
                    }
                    if (transaction.MarketValue.HasValue)
                    {
                        row.Cells["Market Value"].Value = transaction.MarketValue.Value;
                    }
                    if (transaction.Profit.HasValue)
                    {
                        row.Cells["Profit"].Value = transaction.Profit.Value;
                        // Colouring is applied only when a value was written, so empty cells keep
                        // the default look.
                        XceedGridHelper.ColorDecimalCell(row.Cells["Profit"]);
                    }
                    if (transaction.Return.HasValue)
                    {
                        row.Cells["Return %"].Value = transaction.Return.Value;
                        XceedGridHelper.ColorDecimalCell(row.Cells["Return %"]);
                    }
                    if (transaction.AnnualReturn.HasValue)
                    {
                        row.Cells["Annual Return %"].Value = transaction.AnnualReturn.Value;
                        XceedGridHelper.ColorDecimalCell(row.Cells["Annual Return %"]);
                    }
                    if (transaction.TaxiableLiability.HasValue)
                    {
                        row.Cells["Taxable Liability"].Value = transaction.TaxiableLiability.Value;
                    }
                    // The Taxable Liability and Tax Rule columns are hidden, but they are still
                    // filled because the sort and the footer use Taxable Liability.
                    row.Cells["Tax Rule"].Value = transaction.TaxRule;
                    row.Visible = true;
                    row.EndEdit();
                }
            }        
            // Runs after every row is added, so the colour follows the footer totals of this
            // refresh.
            XceedGridHelper.ColorDecimalCell(totalRow.Cells["Profit"]);
            XceedGridHelper.ColorDecimalCell(totalRow.Cells["Taxable Liability"]);

            // Leaves nothing selected after a refresh; EditMode selects a row again itself.
            if (grid.CurrentRow != null)
            {
                grid.CurrentRow.IsSelected = false;
                grid.CurrentRow = null;
            }
        }
        private void EditMode()
        {
            // Make sure there is a current row and it's a data row (footers and header are not data rows)
            Row currentRow = grid.CurrentRow;
            // Header and footer rows are not DataRow, so double-clicking them does nothing.
            if (currentRow != null && currentRow is DataRow)
            {
                DataRow selectedRow = (DataRow)currentRow;
                int row = grid.DataRows.IndexOf(selectedRow);
                int column = selectedRow.Cells.IndexOf(grid.CurrentCell);
                // Type and Position are parsed back from the strings RefreshView wrote with
                // ToString; Enum.Parse throws if a cell holds anything other than an enum name.
                string symbol = (string)selectedRow.Cells["Symbol"].Value;
                TRANSACTION_TYPE type = (TRANSACTION_TYPE)Enum.Parse(typeof(TRANSACTION_TYPE), (string)selectedRow.Cells["Type"].Value);
                TRANSACTION_POSITION position = (TRANSACTION_POSITION)Enum.Parse(typeof(TRANSACTION_POSITION), (string)selectedRow.Cells["Position"].Value);
                // The transaction is looked up from portfolio, symbol, type and position, so these
                // four values identify the position.
                TransactionActivityDialog edit = new TransactionActivityDialog(Transaction.GetTransactionId(this.portfolioId, symbol, type, position), symbol, type, position, AsOfDateTime, _dataSource);
                // Modal: the refresh below waits until the dialog closes.
                edit.ShowDialog();
                RefreshView();
                // Restores the selection by index, since the refresh replaced every row object.
                // Example: index 4 was selected and 3 rows remain, so index 4 is not below 3 and
                // the last row, index 2, is selected. With 0 rows nothing is selected.
                int count = grid.DataRows.Count;
                if (row < count)
                {
                    grid.DataRows[row].IsSelected = true;
                    grid.CurrentRow = grid.DataRows[row];
                }
                else if (count > 0)
                {
                    grid.DataRows[count - 1].IsSelected = true;
                    grid.CurrentRow = grid.DataRows[count - 1];
                }
            }
        }
        /// <summary>
        /// Subscribed by every cell of the data row template, so a double-click on any column opens
        /// the editor.
        /// </summary>
        private void row_doubleClick(object sender, System.EventArgs e)
        {
             EditMode();
        }       

        /// <summary>
        /// Standard designer disposal: the container is released only on an explicit dispose, then
        /// the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.grid = new Xceed.Grid.GridControl();
            this.symbolCol = new Xceed.Grid.Column();
            this.entryDateCol = new Xceed.Grid.Column();
            this.daysHeldCol = new Xceed.Grid.Column();
            this.quantityCol = new Xceed.Grid.Column();
            this.holdingCostCol = new Xceed.Grid.Column();
            this.lastPriceCol = new Xceed.Grid.Column();
            this.marketValueCol = new Xceed.Grid.Column();
            this.profitCol = new Xceed.Grid.Column();
            this.returnCol = new Xceed.Grid.Column();
            this.annualReturnCol = new Xceed.Grid.Column();
            this.taxableLiabilityCol = new Xceed.Grid.Column();
            this.taxRuleCol = new Xceed.Grid.Column();
            this.positionCol = new Xceed.Grid.Column();
            this.typeCol = new Xceed.Grid.Column();
            this.lastTrade = new Xceed.Grid.Column();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.celldataRowTemplate1column1 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column2 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column3 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column4 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column5 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column6 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column7 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column8 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column9 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column10 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column11 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column12 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column13 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column14 = new Xceed.Grid.DataCell();
            this.celldataRowTemplate1column15 = new Xceed.Grid.DataCell();
            this.totalRow = new Xceed.Grid.SummaryRow();
            this.cellsummaryRow1Symbol1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1EntryDate1 = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1DaysHeld1 = new Xceed.Grid.SummaryCell();
            this.cellTotalRowQuantity = new Xceed.Grid.SummaryCell();
            this.cellTotalRowHoldingCost = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1LastPrice = new Xceed.Grid.SummaryCell();
            this.cellTotalRowMarketValue = new Xceed.Grid.SummaryCell();
            this.cellTotalRowProfit = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Return = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1AnnualReturn = new Xceed.Grid.SummaryCell();
            this.cellTotalRowTaxableLiability = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1TaxRule = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Position = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1Type = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1LastTrade = new Xceed.Grid.SummaryCell();
            this.columnManager = new Xceed.Grid.ColumnManagerRow();
            this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column2 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column3 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column4 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column5 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column6 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column7 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column8 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column9 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column10 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column13 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column14 = new Xceed.Grid.ColumnManagerCell();
            this.cellcolumnManagerRow1column15 = new Xceed.Grid.ColumnManagerCell();
            this.cellsummaryRow1Symbol = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1EntryDate = new Xceed.Grid.SummaryCell();
            this.cellsummaryRow1DaysHeld = new Xceed.Grid.SummaryCell();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).BeginInit();
            this.SuspendLayout();
            //
            // grid
            //
            this.grid.AllowCellNavigation = false;
            this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grid.Columns.Add(this.symbolCol);
            this.grid.Columns.Add(this.entryDateCol);
            this.grid.Columns.Add(this.daysHeldCol);
            this.grid.Columns.Add(this.quantityCol);
            this.grid.Columns.Add(this.holdingCostCol);
            this.grid.Columns.Add(this.lastPriceCol);
            this.grid.Columns.Add(this.marketValueCol);
            this.grid.Columns.Add(this.profitCol);
            this.grid.Columns.Add(this.returnCol);
            this.grid.Columns.Add(this.annualReturnCol);
            this.grid.Columns.Add(this.taxableLiabilityCol);
            this.grid.Columns.Add(this.taxRuleCol);
            this.grid.Columns.Add(this.positionCol);
            this.grid.Columns.Add(this.typeCol);
            this.grid.Columns.Add(this.lastTrade);
            this.grid.DataRowTemplate = this.dataRowTemplate1;
            this.grid.FixedFooterRows.Add(this.totalRow);
            this.grid.FixedHeaderRows.Add(this.columnManager);
            this.grid.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            this.grid.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.grid.Location = new System.Drawing.Point(3, 3);
            this.grid.Name = "grid";
            this.grid.RowSelectorPane.Visible = false;
            this.grid.Size = new System.Drawing.Size(631, 343);
            this.grid.SortedColumns.AddRange(new Xceed.Grid.Column[] {
            this.taxableLiabilityCol});
            this.grid.TabIndex = 0;
            //
            // symbolCol
            //
            this.symbolCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.symbolCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.symbolCol.VisibleIndex = 0;
            this.symbolCol.Width = 44;
            this.symbolCol.Initialize("Symbol", typeof(string));
            //
            // entryDateCol
            //
            this.entryDateCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.entryDateCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.entryDateCol.VisibleIndex = 3;
            this.entryDateCol.Width = 64;
            this.entryDateCol.Initialize("Entry Date", typeof(System.DateTime));
            //
            // daysHeldCol
            //
            this.daysHeldCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.daysHeldCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.daysHeldCol.Title = "Held";
            this.daysHeldCol.VisibleIndex = 4;
            this.daysHeldCol.Width = 47;
            this.daysHeldCol.Initialize("Days Held", typeof(int));
            //
            // quantityCol
            //
            this.quantityCol.FormatSpecifier = "N0";
            this.quantityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.quantityCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.quantityCol.Title = "Qty";
            this.quantityCol.VisibleIndex = 5;
            this.quantityCol.Width = 61;
            this.quantityCol.Initialize("Quantity", typeof(int));
            //
            // holdingCostCol
            //
            this.holdingCostCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.holdingCostCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.holdingCostCol.VisibleIndex = 6;
            this.holdingCostCol.Width = 71;
            this.holdingCostCol.Initialize("Holding Cost", typeof(decimal));
            //
            // lastPriceCol
            //
            this.lastPriceCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.lastPriceCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastPriceCol.Title = "Last";
            this.lastPriceCol.VisibleIndex = 7;
            this.lastPriceCol.Width = 49;
            this.lastPriceCol.Initialize("Last Price", typeof(decimal));
            //
            // marketValueCol
            //
            this.marketValueCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.marketValueCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.marketValueCol.VisibleIndex = 9;
            this.marketValueCol.Width = 93;
            this.marketValueCol.Initialize("Market Value", typeof(decimal));
            //
            // profitCol
            //
            this.profitCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.profitCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.profitCol.Title = "Profit (Est.)";
            this.profitCol.VisibleIndex = 10;
            this.profitCol.Width = 93;
            this.profitCol.Initialize("Profit", typeof(decimal));
            //
            // returnCol
            //
            this.returnCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.returnCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.returnCol.Title = "Return %";
            this.returnCol.VisibleIndex = 11;
            this.returnCol.Width = 54;
            this.returnCol.Initialize("Return %", typeof(decimal));
            //
            // annualReturnCol
            //
            this.annualReturnCol.FormatSpecifier = "N2";
            this.annualReturnCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.annualReturnCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.annualReturnCol.Title = "Return PA (%)";
            this.annualReturnCol.VisibleIndex = 12;
            this.annualReturnCol.Width = 79;
            this.annualReturnCol.Initialize("Annual Return %", typeof(decimal));
            //
            // taxableLiabilityCol
            //
            this.taxableLiabilityCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.taxableLiabilityCol.SortDirection = Xceed.Grid.SortDirection.Descending;
            this.taxableLiabilityCol.Title = "Tax. Profit (Est.) ";
            this.taxableLiabilityCol.Visible = false;
            this.taxableLiabilityCol.VisibleIndex = 13;
            this.taxableLiabilityCol.Width = 88;
            this.taxableLiabilityCol.Initialize("Taxable Liability", typeof(decimal));
            //
            // taxRuleCol
            //
            this.taxRuleCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.taxRuleCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.taxRuleCol.Visible = false;
            this.taxRuleCol.VisibleIndex = 14;
            this.taxRuleCol.Width = 75;
            this.taxRuleCol.Initialize("Tax Rule", typeof(string));
            //
            // positionCol
            //
            this.positionCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.positionCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.positionCol.VisibleIndex = 2;
            this.positionCol.Width = 48;
            this.positionCol.Initialize("Position", typeof(string));
            //
            // typeCol
            //
            this.typeCol.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.typeCol.SortDirection = Xceed.Grid.SortDirection.None;
            this.typeCol.VisibleIndex = 1;
            this.typeCol.Width = 46;
            this.typeCol.Initialize("Type", typeof(string));
            //
            // lastTrade
            //
            this.lastTrade.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.lastTrade.SortDirection = Xceed.Grid.SortDirection.None;
            this.lastTrade.Title = "Last Traded";
            this.lastTrade.VisibleIndex = 8;
            this.lastTrade.Width = 67;
            this.lastTrade.Initialize("Last Trade", typeof(System.DateTime));
            //
            // dataRowTemplate1
            //
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column1);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column2);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column3);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column4);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column5);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column6);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column7);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column8);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column9);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column10);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column11);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column12);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column13);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column14);
            this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1column15);
            this.celldataRowTemplate1column1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column1.NullText = "-";
            this.celldataRowTemplate1column1.ReadOnly = true;
            this.celldataRowTemplate1column1.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column1.Initialize("Symbol");
            this.celldataRowTemplate1column2.FormatSpecifier = "d";
            this.celldataRowTemplate1column2.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column2.NullText = "-";
            this.celldataRowTemplate1column2.ReadOnly = true;
            this.celldataRowTemplate1column2.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column2.Initialize("Entry Date");
            this.celldataRowTemplate1column3.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column3.NullText = "-";
            this.celldataRowTemplate1column3.ReadOnly = true;
            this.celldataRowTemplate1column3.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column3.Initialize("Days Held");
            this.celldataRowTemplate1column4.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column4.NullText = "-";
            this.celldataRowTemplate1column4.ReadOnly = true;
            this.celldataRowTemplate1column4.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column4.Initialize("Quantity");
            this.celldataRowTemplate1column5.FormatSpecifier = "N2";
            this.celldataRowTemplate1column5.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column5.NullText = "-";
            this.celldataRowTemplate1column5.ReadOnly = true;
            this.celldataRowTemplate1column5.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column5.Initialize("Holding Cost");
            this.celldataRowTemplate1column6.FormatSpecifier = "N3";
            this.celldataRowTemplate1column6.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column6.NullText = "-";
            this.celldataRowTemplate1column6.ReadOnly = true;
            this.celldataRowTemplate1column6.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column6.Initialize("Last Price");
            this.celldataRowTemplate1column7.FormatSpecifier = "N2";
            this.celldataRowTemplate1column7.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column7.NullText = "-";
            this.celldataRowTemplate1column7.ReadOnly = true;
            this.celldataRowTemplate1column7.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column7.Initialize("Market Value");
            this.celldataRowTemplate1column8.FormatSpecifier = "N2";
            this.celldataRowTemplate1column8.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column8.NullText = "-";
            this.celldataRowTemplate1column8.ReadOnly = true;
            this.celldataRowTemplate1column8.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column8.Initialize("Profit");
            this.celldataRowTemplate1column9.FormatSpecifier = "N2";
            this.celldataRowTemplate1column9.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column9.NullText = "-";
            this.celldataRowTemplate1column9.ReadOnly = true;
            this.celldataRowTemplate1column9.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column9.Initialize("Return %");
            this.celldataRowTemplate1column10.FormatSpecifier = "N2";
            this.celldataRowTemplate1column10.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column10.NullText = "-";
            this.celldataRowTemplate1column10.ReadOnly = true;
            this.celldataRowTemplate1column10.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column10.Initialize("Annual Return %");
            this.celldataRowTemplate1column11.FormatSpecifier = "N2";
            this.celldataRowTemplate1column11.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column11.NullText = "-";
            this.celldataRowTemplate1column11.ReadOnly = true;
            this.celldataRowTemplate1column11.Visible = true;
            this.celldataRowTemplate1column11.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column11.Initialize("Taxable Liability");
            this.celldataRowTemplate1column12.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column12.NullText = "-";
            this.celldataRowTemplate1column12.ReadOnly = true;
            this.celldataRowTemplate1column12.Visible = true;
            this.celldataRowTemplate1column12.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column12.Initialize("Tax Rule");
            this.celldataRowTemplate1column13.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column13.NullText = "-";
            this.celldataRowTemplate1column13.ReadOnly = true;
            this.celldataRowTemplate1column13.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column13.Initialize("Position");
            this.celldataRowTemplate1column14.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column14.NullText = "-";
            this.celldataRowTemplate1column14.ReadOnly = true;
            this.celldataRowTemplate1column14.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column14.Initialize("Type");
            this.celldataRowTemplate1column15.AccessibleName = "lastTrade";
            this.celldataRowTemplate1column15.FormatSpecifier = "d";
            this.celldataRowTemplate1column15.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.celldataRowTemplate1column15.NullText = "-";
            this.celldataRowTemplate1column15.ReadOnly = true;
            this.celldataRowTemplate1column15.DoubleClick += new System.EventHandler(this.row_doubleClick);
            this.celldataRowTemplate1column15.Initialize("Last Trade");
            //
            // totalRow
            //
            this.totalRow.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.totalRow.CanBeCurrent = false;
            this.totalRow.Cells.Add(this.cellsummaryRow1Symbol1);
            this.totalRow.Cells.Add(this.cellsummaryRow1EntryDate1);
            this.totalRow.Cells.Add(this.cellsummaryRow1DaysHeld1);
            this.totalRow.Cells.Add(this.cellTotalRowQuantity);
            this.totalRow.Cells.Add(this.cellTotalRowHoldingCost);
            this.totalRow.Cells.Add(this.cellsummaryRow1LastPrice);
            this.totalRow.Cells.Add(this.cellTotalRowMarketValue);
            this.totalRow.Cells.Add(this.cellTotalRowProfit);
            this.totalRow.Cells.Add(this.cellsummaryRow1Return);
            this.totalRow.Cells.Add(this.cellsummaryRow1AnnualReturn);
            this.totalRow.Cells.Add(this.cellTotalRowTaxableLiability);
            this.totalRow.Cells.Add(this.cellsummaryRow1TaxRule);
            this.totalRow.Cells.Add(this.cellsummaryRow1Position);
            this.totalRow.Cells.Add(this.cellsummaryRow1Type);
            this.totalRow.Cells.Add(this.cellsummaryRow1LastTrade);
            this.totalRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalRow.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            this.totalRow.TextFormat = "Total";
            this.cellsummaryRow1Symbol1.Initialize("Symbol");
            this.cellsummaryRow1EntryDate1.Initialize("Entry Date");
            this.cellsummaryRow1DaysHeld1.Initialize("Days Held");
            this.cellTotalRowQuantity.FormatSpecifier = "N0";
            this.cellTotalRowQuantity.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowQuantity.ResultDataType = typeof(decimal);
            this.cellTotalRowQuantity.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowQuantity.Initialize("Quantity");
            this.cellTotalRowHoldingCost.FormatSpecifier = "N2";
            this.cellTotalRowHoldingCost.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowHoldingCost.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowHoldingCost.Initialize("Holding Cost");
            this.cellsummaryRow1LastPrice.Initialize("Last Price");
            this.cellTotalRowMarketValue.FormatSpecifier = "N2";
            this.cellTotalRowMarketValue.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowMarketValue.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowMarketValue.Initialize("Market Value");
            this.cellTotalRowProfit.FormatSpecifier = "N2";
            this.cellTotalRowProfit.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowProfit.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowProfit.Initialize("Profit");
            this.cellsummaryRow1Return.Initialize("Return %");
            this.cellsummaryRow1AnnualReturn.Initialize("Annual Return %");
            this.cellTotalRowTaxableLiability.FormatSpecifier = "N2";
            this.cellTotalRowTaxableLiability.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
            this.cellTotalRowTaxableLiability.StatFunction = Xceed.Grid.StatFunction.Sum;
            this.cellTotalRowTaxableLiability.Initialize("Taxable Liability");
            this.cellsummaryRow1TaxRule.Initialize("Tax Rule");
            this.cellsummaryRow1Position.Initialize("Position");
            this.cellsummaryRow1Type.Initialize("Type");
            this.cellsummaryRow1LastTrade.Initialize("Last Trade");
            //
            // columnManager
            //
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column1);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column2);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column3);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column4);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column5);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column6);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column7);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column8);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column9);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column10);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column11);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column12);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column13);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column14);
            this.columnManager.Cells.Add(this.cellcolumnManagerRow1column15);
            this.cellcolumnManagerRow1column1.Initialize("Symbol");
            this.cellcolumnManagerRow1column2.Initialize("Entry Date");
            this.cellcolumnManagerRow1column3.Initialize("Days Held");
            this.cellcolumnManagerRow1column4.Initialize("Quantity");
            this.cellcolumnManagerRow1column5.Initialize("Holding Cost");
            this.cellcolumnManagerRow1column6.Initialize("Last Price");
            this.cellcolumnManagerRow1column7.Initialize("Market Value");
            this.cellcolumnManagerRow1column8.Initialize("Profit");
            this.cellcolumnManagerRow1column9.Initialize("Return %");
            this.cellcolumnManagerRow1column10.Initialize("Annual Return %");
            this.cellcolumnManagerRow1column11.Initialize("Taxable Liability");
            this.cellcolumnManagerRow1column12.Initialize("Tax Rule");
            this.cellcolumnManagerRow1column13.Initialize("Position");
            this.cellcolumnManagerRow1column14.Initialize("Type");
            this.cellcolumnManagerRow1column15.Initialize("Last Trade");
            //
            // OpenPositionsView
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "OpenPositionsView";
            this.Size = new System.Drawing.Size(637, 349);
            this.SizeChanged += new System.EventHandler(this.OpenPositionsView_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManager)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion      
    }
}
