/*
 * Shows one portfolio's return figures per symbol at the view's as-of date in a read-only grid.
 * RefreshView clears the data rows and loads the PortfolioReturn records. It requests quotes for
 * all their symbols in one call, then writes one row per record. Double-clicking any data cell
 * goes through EditMode. That opens a modal transaction dialog for the row's symbol, type and
 * position, then rebuilds the grid and reselects a row by its former index. Size changes grow the
 * grid by the same amount the view grew.
 */
using PortfolioManager.Core.Model;
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using PortfolioManager.Core;
using System.ComponentModel.Design;

namespace PortfolioManager.Core.View
{
    public partial class PortfolioReturnView : BaseView
    {
        /// <summary>
        /// The Grid and ColumnManagerCells overrides return fields that InitializeComponent
        /// creates, so it runs before BaseViewInitBlock.
        /// </summary>
        public PortfolioReturnView(int portfolioId) : base(portfolioId)
        {
            InitializeComponent();

            BaseViewInitBlock();
        }

        /// <summary>
        /// Joins the symbols with commas and adds a separator only between entries, so "AAA" and
        /// "BBB" give "AAA,BBB" with no trailing comma; duplicates are kept.
        /// </summary>
        private string getAllSymbols(System.Collections.ObjectModel.Collection<PortfolioReturn> transactions)
        {
            string allSymbols = "";
            
            foreach(var transaction in transactions)
            {
                if (allSymbols.Length > 0)
                {
                    allSymbols = allSymbols + ",";
                }
                allSymbols = allSymbols + transaction.Symbol;
            }

            return allSymbols;
        }

        public override void RefreshView()
        {
            // NOTE that we cannot call grid.Rows.Clear() because it is fixed rows
            grid.DataRows.Clear();

            // fill data into grid
            var portfolioReturns = PortfolioReturn.GetPortfolioReturns(portfolioId, AsOfDateTime);

            // Populate quote data dictionary first
            BullStoreHelper.getQuotesFromApi(getAllSymbols(portfolioReturns), this.asOfDateTime.ToString("yyyyMMdd"));

            // The quote lookup below depends on getQuotesFromApi having filled quoteDataDict for
            // this as-of date.
            foreach (PortfolioReturn portfolioReturn in portfolioReturns)
            {
                var row = grid.DataRows.AddNew();

                row.Cells["Symbol"].Value = portfolioReturn.Symbol;
                // A delisted symbol with no quote data for the as-of date gets a grey row holding
                // only Symbol. Its other cells stay null and show the "-" NullText, and EditMode
                // checks for those nulls.
                if (portfolioReturn.IsDelisted)
                {
                    if (BullStoreHelper.getDataFromDict(BullStoreHelper.quoteDataDict, portfolioReturn.Symbol, this.AsOfDateTime.ToString("yyyyMMdd")) == null)
                    {
                        row.BackColor = Color.LightGray;
                        row.Visible = true;
                        row.EndEdit();
                        continue;
                    }
                }

                // Type and Position are stored as strings so EditMode can parse them back with
                // Enum.Parse.
                row.Cells["Type"].Value = portfolioReturn.Type.ToString();
                row.Cells["Position"].Value = portfolioReturn.Position.ToString();
                row.Cells["Last Price"].Value = portfolioReturn.LastPrice;
                XceedGridHelper.ColorDecimalCell(row.Cells["Last Price"]);
                row.Cells["Profit (Estimate)"].Value = portfolioReturn.ProfitEstimate;
                XceedGridHelper.ColorDecimalCell(row.Cells["Profit (Estimate)"]);
                row.Cells["Return %"].Value = portfolioReturn.Return;
                XceedGridHelper.ColorDecimalCell(row.Cells["Return %"]);
                row.Cells["TR 1d %"].Value = portfolioReturn.ProfitOneDayBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 1d %"]);
                row.Cells["TR 1wk %"].Value = portfolioReturn.ProfitOneWeekBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 1wk %"]);
                row.Cells["TR 4wks %"].Value = portfolioReturn.ProfitFourWeeksBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 4wks %"]);
                row.Cells["TR 3mths %"].Value = portfolioReturn.ProfitThreeMonthsBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 3mths %"]);
                row.Cells["TR 1yr %"].Value = portfolioReturn.ProfitOneYearBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 1yr %"]);
                row.Cells["TR 3yrs %"].Value = portfolioReturn.ProfitThreeYearsBehind;
                XceedGridHelper.ColorDecimalCell(row.Cells["TR 3yrs %"]);

                // Both the normal and the delisted path call EndEdit to commit the row started by
                // AddNew.
                row.Visible = true;
                row.EndEdit();
            }

            // Leaves no row selected after a refresh; EditMode reselects one afterwards.
            if (grid.CurrentRow != null)
            {
                grid.CurrentRow.IsSelected = false;
                grid.CurrentRow = null;
            }
        }

        /// <summary>
        /// Grows the grid by the change since previousHeight or previousWidth, and only while the
        /// view exceeds its MaximumSize. For example, a height going from 304 to 354 adds 50 to the
        /// grid. Height is capped at the view height minus 5, while width has no cap. The previous
        /// values update only inside their branch.
        /// </summary>
        private void PortfolioReturnView_SizeChanged(object sender, EventArgs e)
        {
            if (this.Height > this.MaximumSize.Height)
            {
                int heightIncrement = this.Height - previousHeight;

                grid.Height = grid.Height + heightIncrement;
                if (grid.Height > this.Height)
                {
                    grid.Height = this.Height - 5;
                }

                previousHeight = this.Height;
            }

            if (this.Width > this.MaximumSize.Width)
            {
                int widthIncrement = this.Width - this.previousWidth;

                grid.Width = grid.Width + widthIncrement;

                previousWidth = this.Width;
            }
        }

        private void EditMode()
        {
            var row = grid.CurrentRow;
            if (row != null)
            {
                if (row is DataRow)
                {
                    var dataRow = (DataRow)row;
                    // The index is kept because RefreshView replaces every data row, so this
                    // DataRow reference no longer matches a grid row afterwards.
                    int dataRowIndex = grid.DataRows.IndexOf(dataRow);

                    int cellIndex = dataRow.Cells.IndexOf(grid.CurrentCell);

                    string symbol = (string)dataRow.Cells["Symbol"].Value;
                    // Type and Position were written with ToString() in RefreshView, so Enum.Parse
                    // here reads back the enum names. On a greyed delisted row these cells are
                    // null and there is nothing to open.
                    if (dataRow.Cells["Type"].Value == null || dataRow.Cells["Position"].Value == null)
                    {
                        return;
                    }
                    TRANSACTION_TYPE type = (TRANSACTION_TYPE)Enum.Parse(typeof(TRANSACTION_TYPE), (string)dataRow.Cells["Type"].Value);
                    TRANSACTION_POSITION position = (TRANSACTION_POSITION)Enum.Parse(typeof(TRANSACTION_POSITION), (string)dataRow.Cells["Position"].Value);

                    // ShowDialog blocks until the dialog closes, so the refresh below sees
                    // whatever the dialog changed.
                    var transactionActivityDialog = new TransactionActivityDialog(Transaction.GetTransactionId(portfolioId, symbol, type, position), symbol, type, position, AsOfDateTime, _dataSource);
                    transactionActivityDialog.ShowDialog();
                    RefreshView();

                    // restore back row selection
                    var rowCount = grid.DataRows.Count;
                    // If the list shrank, the last row is selected instead. For example, old index
                    // 5 with 5 rows left selects index 4, and with 0 rows nothing is selected.
                    if (dataRowIndex < rowCount)
                    {
                        grid.DataRows[dataRowIndex].IsSelected = true;
                        grid.CurrentRow = grid.DataRows[dataRowIndex];
                    }
                    else if (rowCount > 0)
                    {
                        grid.DataRows[rowCount - 1].IsSelected = true;
                        grid.CurrentRow = grid.DataRows[rowCount - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Every cell of the data row template is wired to this handler, so a double-click on any
        /// column opens the dialog.
        /// </summary>
        private void row_doubleClick(object sender, EventArgs e)
        {
            EditMode();
        }
    }
}
