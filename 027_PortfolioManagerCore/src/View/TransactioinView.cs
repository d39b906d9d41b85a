/*
 * Lists a portfolio's transactions in an Xceed grid and keeps them in step with the stored
 * records. RefreshView loads the transactions up to the view's as-of date, fetches quotes for all
 * their symbols in one call, then fills one row per transaction with its price, market value and
 * profit. The New, Edit and Delete actions open dialogs or delete a record, then rebuild or trim
 * the grid, raise the portfolio-changed event and pick a row to select again. Selection is handled
 * by hand: cell clicks set grid.CurrentRow, and grid_CurrentRowChanged enables Edit and Delete
 * only while a data row is current.
 */
using PortfolioManager.Core.Model;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Xceed.Grid;
using BelbeNix.Utils;

namespace PortfolioManager.Core.View
{
    public partial class TransactioinView : BaseView
    {
        /// <summary>
        /// When true, RefreshView skips every transaction whose Quantity is zero or negative, so
        /// only open holdings are listed.
        /// </summary>
        bool holdingOnly;
        private Dictionary<String, Transaction> entityLookup = new Dictionary<String, Transaction>();

        /// <summary>
        /// Hands the designer-built grid to the base class through this override.
        /// </summary>
        protected override GridControl Grid
        {
            get { return grid; }
        }

        /// <summary>
        /// Gives the base class the header row's cells, which set column visibility and order for
        /// the rows RefreshView adds.
        /// </summary>
        protected override Xceed.Grid.Collections.CellList ColumnManagerCells
        {
            get { return columnManager.Cells; }
        }

        public TransactioinView(int portfolioId, bool holdingOnly)
            : base(portfolioId)
        {
            // InitializeComponent must run first so that grid, columnManager and dataRowTemplate
            // exist before the base setup and the handler wiring below use them.
            InitializeComponent();
            this.holdingOnly = holdingOnly;
            this.BaseViewInitBlock();
            // Each template cell gets DoubleClick to open the editor and MouseDown to select the
            // row, so a click anywhere in a row reacts, not only on the cells the designer wires
            // with Click.
            foreach (Xceed.Grid.Cell fd in dataRowTemplate.Cells)
            {
                fd.DoubleClick += this.row_DoubleClick;
                fd.MouseDown += this.row_Click;
            }
        }

        /// <summary>
        /// Shows all transactions, including closed ones.
        /// </summary>
        public TransactioinView(int portfolioid)
            : this(portfolioid, false)
        {

        }

        private void newBt_Click(object sender, EventArgs e)
        {
            EnterTransactionDialog dialog =
                new EnterTransactionDialog(this.portfolioId,_dataSource);

            // A cancelled dialog leaves the grid untouched; only OK triggers the refresh and
            // notification.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (grid.CurrentRow != null)
                {
                    grid.CurrentRow.IsSelected = false;
                }
                this.RefreshView();
                PortfolioChangedEventHandler(this, new PortfolioChangedEventArgs(this.portfolioId));
                // Rows are matched on the symbol, type and position the dialog reports, compared
                // as strings; every match gets selected and the last match ends up as the current
                // row.
                foreach (DataRow revs_compare_data_row in grid.DataRows)
                {
                    if (revs_compare_data_row.Cells["Symbol"].Value.ToString() == dialog.PrvSysmbol.ToString())
                    {
                        if (revs_compare_data_row.Cells["Type"].Value.ToString() == dialog.PrvType.ToString())
                        {
                            if (revs_compare_data_row.Cells["Position"].Value.ToString() == dialog.PrvPosition.ToString())
                            {
                                grid.CurrentRow = revs_compare_data_row;
                                revs_compare_data_row.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        private void deleteBt_Click(object sender, EventArgs e)
        {
            Xceed.Grid.Row row = grid.CurrentRow;

            // Reached from the button, the Delete key and the context menu, so it checks for a
            // current data row itself rather than relying on the button being enabled.
            if (row != null && row is DataRow)
            {
                if (MessageHelper.ShowConfirmMessage("Do you want to delete the selected item?", "Confirmation") == DialogResult.OK)
                {
                    DataRow trandatarow = (DataRow)row;
                    // The record is deleted by the hidden Id cell, and the row is then removed
                    // locally without a full RefreshView.
                    Transaction.DeleteTransaction((int)trandatarow.Cells["Id"].Value);
                    grid.DataRows.Remove(trandatarow);
                    PortfolioChangedEventHandler(this, new PortfolioChangedEventArgs(this.portfolioId));
                    // After a deletion the first remaining row becomes current; an empty grid
                    // leaves no selection.
                    if (grid.DataRows.Count > 0)
                    {
                        grid.DataRows[0].IsSelected = true;
                        grid.CurrentRow = grid.DataRows[0];
                    }
                }
            }
        }

        /// <summary>
        /// Moves the buttons and resizes the grid by the size change since the last handled resize.
        /// For example, height 324 to 374 gives adjust 50: the buttons move from 298 to 348 and the
        /// grid grows from 289 to 339, below editBt.Top so no clamp applies.
        /// </summary>
        private void StandardView_Resize(object sender, EventArgs e)
        {
            if (this.Height > this.MaximumSize.Height)
            {
                int adjust = this.Height - previousHeight;

                this.newBt.Top = this.newBt.Top + adjust;
                if (this.newBt.Top > this.Height)
                {
                    // A button pushed past the bottom edge is pinned 10 pixels above it.
                    this.newBt.Top = this.Height - this.newBt.Height - 10;
                }

                this.deleteBt.Top = this.deleteBt.Top + adjust;
                if (this.deleteBt.Top > this.Height)
                {
                    this.deleteBt.Top = this.Height - this.deleteBt.Height - 10;
                }

                this.editBt.Top = this.editBt.Top + adjust;
                if (this.editBt.Top > this.Height)
                {
                    this.editBt.Top = this.Height - this.editBt.Height - 10;
                }

                this.grid.Height = this.grid.Height + adjust;
                if (this.grid.Height > this.editBt.Top)
                {
                    this.grid.Height = this.editBt.Top - 10;
                }

                // Recording the height makes the next adjust a delta from this size, not from the
                // designer size.
                this.previousHeight = this.Height;
            }

            if (this.Width > this.MaximumSize.Width)
            {
                int adjust = this.Width - previousWidth;
                this.grid.Width = this.grid.Width + adjust;

                this.previousWidth = this.Width;
            }
        }

        /// <summary>
        /// Joins the symbols with commas and keeps duplicates, for example A, B, A gives "A,B,A";
        /// an empty collection gives an empty string.
        /// </summary>
        String getAllSymbols(Collection<Transaction> transactions)
        {
            String syms = "";
            foreach (Transaction tran in transactions)
            {
                if (syms.Length > 0)
                {
                    syms += ",";
                }
                syms += tran.Symbol;
            }
            return syms;
        }

        public override void RefreshView()
        {
            // clear the grid
            grid.DataRows.Clear();

            // retrieve all transactions up to asOfDateTime and calculate profit, LastPrice and MarketValue
            Collection<Transaction> transactions = Transaction.RetriveAllTransactions(this.portfolioId, this.AsOfDateTime);

            // One batch quote request for the as-of date, in yyyyMMdd form, so the per-row lookups
            // below can use the fetched data.
            BullStoreHelper.getQuotesFromApi(getAllSymbols(transactions), this.asOfDateTime.ToString("yyyyMMdd"));

            foreach (Transaction tran in transactions)
            {
                if (holdingOnly)
                {
                    if (tran.Quantity <= 0)
                        continue;
                }

                // The row's cells are looked up by the column names given in Initialize in the
                // designer, so renaming a column breaks these assignments.
                DataRow row = grid.DataRows.AddNew();

                // control the visibility and order by definitions in ColumnManagerCell.Visible
                row.Cells["Id"].Value = tran.Id;
                row.Cells["Last Modified"].Value = tran.LastModified;
                row.Cells["Symbol"].Value = tran.Symbol;
                row.Cells["Type"].Value = tran.Type.ToString();
                row.Cells["Position"].Value = tran.Position.ToString();
                row.Cells["Quantity"].Value = tran.Quantity;
                row.Cells["Total Cost"].Value = tran.TotalCost.Value;
                row.Cells["Note"].Value = tran.Comment;

                // tranDate is passed by ref to GetPrice, which can move it to the date of the
                // price it finds; that date is then shown in Last Trade.
                DateTime tranDate = this.AsOfDateTime.Date;
                // A symbol that is neither in the latest security list nor in the quote data for
                // this date is not priced; its row is greyed and its price cells stay null, shown
                // as "-".
                if (BullStoreHelper.SymbolExistsInTheLastestSecurityList(tran.Symbol)
                    || BullStoreHelper.getDataFromDict(BullStoreHelper.quoteDataDict, tran.Symbol, tranDate.ToString("yyyyMMdd")) != null)
                {
                    // Sources whose name contains MetaStock are priced through GetPriceByDate,
                    // which leaves tranDate at the as-of date.
                    if (_dataSource.ToString().IndexOf("MetaStock") == -1)
                    {
                        // LastPrice could less or equal the given date. 
                        tran.LastPrice = BullStoreHelper.GetPrice(tran.Symbol, ref tranDate);
                    }
                    else
                    {
                        tran.LastPrice = BullStoreHelper.GetPriceByDate(tran.Symbol, _dataSource, _securityInfoProvider, _idProvider, tranDate);
                    }

                    if (tran.LastPrice.HasValue)
                    {
                        row.Cells["Last Price"].Value = tran.LastPrice.Value;
                        row.Cells["Last Trade"].Value = tranDate;
                    }
                }
                else
                {
                    row.BackColor = Color.LightGray;
                }

                if (tran.MarketValue.HasValue)
                {
                    row.Cells["Market Value"].Value = tran.MarketValue.Value;
                }

                if (tran.Profit.HasValue)
                {
                    row.Cells["Profit"].Value = tran.Profit.Value;
                    XceedGridHelper.ColorDecimalCell(row.Cells["Profit"]);
                }

                row.Visible = true;
                // EndEdit commits the new row to the grid.
                row.EndEdit();
            }

            // Colored once after every row is added, so the summed profit reflects the final row
            // set.
            XceedGridHelper.ColorDecimalCell(totalRow.Cells["Profit"]);

            // need to set current row to null
            if (grid.CurrentRow != null)
            {
                // Clearing the current row fires grid_CurrentRowChanged, which disables Edit and
                // Delete until the user picks a row.
                grid.CurrentRow.IsSelected = false;
                grid.CurrentRow = null;
            }
        }

        private void editBt_Click(object sender, EventArgs e)
        {
            EditMode();
        }

        private void row_DoubleClick(object sender, EventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Opens the activity dialog for the current row and, whatever the dialog returns, rebuilds
        /// the grid and tries to restore the selection.
        /// </summary>
        private void EditMode()
        {

            Xceed.Grid.Row row = grid.CurrentRow;
            if (row != null && row is DataRow)
            {
                DataRow transactionRow = (DataRow)row;
                int currentIndex = grid.DataRows.IndexOf(transactionRow);

                int currentCellIndex = transactionRow.Cells.IndexOf(grid.CurrentCell);

                int id = (int)transactionRow.Cells["Id"].Value;
                string sym = (string)transactionRow.Cells["Symbol"].Value;
                // Type and Position are parsed back from the strings RefreshView wrote with
                // ToString, so the enum names and the cell text must stay the same.
                TRANSACTION_TYPE type = (TRANSACTION_TYPE)Enum.Parse(typeof(TRANSACTION_TYPE), (String)transactionRow.Cells["Type"].Value);
                TRANSACTION_POSITION position = (TRANSACTION_POSITION)Enum.Parse(typeof(TRANSACTION_POSITION), (String)transactionRow.Cells["Position"].Value);

                TransactionActivityDialog dialog = new TransactionActivityDialog(id, sym, type, position, this.AsOfDateTime,_dataSource);
                dialog.ShowDialog();
                RefreshView();
                int rowCount = grid.DataRows.Count;

                // The same index is reselected if it still exists; if rows were lost the last row
                // is chosen, e.g. index 5 with 5 rows left selects index 4.
                if (currentIndex < rowCount)
                {
                    grid.DataRows[currentIndex].IsSelected = true;
                    grid.CurrentRow = grid.DataRows[currentIndex];
                }
                else
                {
                    if (rowCount > 0)
                    {
                        grid.DataRows[rowCount - 1].IsSelected = true;
                        grid.CurrentRow = grid.DataRows[rowCount - 1];
                    }
                }
            }
        }

        private void row_Click(object sender, EventArgs e)
        {
            if (sender is Cell)
            {
                Cell cell = (Cell)sender;
                // Clicking a cell in the row that is already current does nothing; otherwise the
                // old row is deselected and the current row is cleared before the clicked row is
                // set.
                if (grid.CurrentRow != cell.ParentRow)
                {
                    if (grid.CurrentRow != null)
                    {
                        grid.CurrentRow.IsSelected = false;
                    }
                    grid.CurrentRow = null;
                    grid.CurrentRow = cell.ParentRow;
                    grid.CurrentRow.IsSelected = true;
                }
            }
        }

        private void grid_CurrentRowChanged(object sender, EventArgs e)
        {
            Xceed.Grid.Row row = grid.CurrentRow;
            // Both buttons are enabled only for a data row, not for the header or total rows.
            this.editBt.Enabled = row != null && row is DataRow;
            this.deleteBt.Enabled = row != null && row is DataRow;
        }

        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key goes through the same confirmation as the button.
            if (e.KeyCode == Keys.Delete)
            {
                this.deleteBt_Click(sender, e);
            }
        }

        private void noteCell_MouseLeave(object sender, EventArgs e)
        {
            toolTip.Active = false;
        }

        private void noteCell_MouseEnter(object sender, EventArgs e)
        {
            if (sender is DataCell)
            {
                DataCell note = (DataCell)sender;

                // Only a note with a value shows a tooltip, and its text is placed over the grid.
                if (note.Value != null && note.Value.ToString() != null)
                {
                    toolTip.Active = true;
                    toolTip.Show(note.Value.ToString(), this.grid);

                }
            }

        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditMode();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.deleteBt_Click(sender, e);
        }
    }
}
