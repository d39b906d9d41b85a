/*
 * Shows one transaction in four tabs: its activities grouped by parcel with per-parcel and grand
 * totals, its income records, a computed summary, and a free-text note. RefreshView reloads the
 * activity rows and tags each one with a hidden InternalType: first entry, later entry, or exit.
 * cell_Click reads that tag to enable the Exit, Edit and Delete buttons, and EditMode reads it to
 * choose the entry or exit dialog. Each dialog that returns OK is followed by a reload of the grid
 * it affects. The tab handler loads the income, summary and note tabs only when they are selected,
 * and writes the note back when the user leaves the note tab. Every query keys on transactionId,
 * so the context properties must be set before the view is refreshed.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;

using PortfolioManager.Core.Model;
using BelbeNix.Controls;

namespace PortfolioManager.Core.View
{
    /// <summary>
    /// Summary description for TransactionView.
    /// </summary>
    public partial class TransactionActivityView : BaseView
    {
        /// <summary>
        /// Chains to the main constructor with a portfolio id of 0.
        /// </summary>
        public TransactionActivityView() : this(0)
        {
            
        }

        public TransactionActivityView(int portfolioId) : base(portfolioId)
        {
            InitializeComponent();

            // Called after InitializeComponent, so the starting size it records reflects the
            // finished layout that TransactionView_Resize later measures changes against.
            BaseViewInitBlock();
        }

        private void TransactionView_Resize(object sender, EventArgs e)
        {
            // Resize also fires while InitializeComponent scales the view to its font (Mono's
            // differs), before BaseViewInitBlock records the starting size: the scaling itself
            // places the controls then.
            if (previousHeight == 0)
            {
                return;
            }

            // Vertical handling works by deltas. The bottom-row buttons on both grid tabs and the
            // note Save button move down by the change since the last recorded height, and the
            // grids and notes editor grow by the same amount.
            if (Height > MaximumSize.Height)
            {
                // Example: a previousHeight of 304 and a new Height of 354 give 50, so a button at
                // Top 252 moves to 302; a shrink gives a negative delta and moves controls up.
                int height = Height - previousHeight;

                enterBt.Top += height;
                // A button pushed past the bottom edge is clamped to 30 pixels above its own
                // bottom, e.g. 354 - 23 - 30 = 301 for a 23-pixel button.
                if (enterBt.Top > Height)
                {
                    enterBt.Top = Height - enterBt.Height - 30;
                }

                exitBt.Top += height;
                if (exitBt.Top > Height)
                {
                    exitBt.Top = Height - exitBt.Height - 30;
                }

                exitAllBt.Top += height;
                if (exitAllBt.Top > Height)
                {
                    exitAllBt.Top = Height - exitAllBt.Height - 30;
                }

                printBt.Top += height;
                if (printBt.Top > Height)
                {
                    printBt.Top = Height - printBt.Height - 30;
                }

                editBt.Top += height;
                if (editBt.Top > Height)
                {
                    editBt.Top = Height - editBt.Height - 30;
                }

                deleteBt.Top += height;
                if (deleteBt.Top > Height)
                {
                    deleteBt.Top = Height - deleteBt.Height - 30;
                }

                closeBt.Top += height;
                if (closeBt.Top > Height)
                {
                    closeBt.Top = Height - closeBt.Height - 30;
                }


                grid.Height += height;
                // If the grid ends up taller than the whole view, it is cut to stop 10 pixels
                // above the Enter button, which has already been moved by this point, so the order
                // of these steps matters.
                if (grid.Height > Height)
                {
                    grid.Height = enterBt.Top - 10;
                }


                addIncomeBt.Top += height;
                if (addIncomeBt.Top > Height)
                {
                    addIncomeBt.Top = Height - addIncomeBt.Height - 30;
                }

                editIncomeBt.Top += height;
                if (editIncomeBt.Top > Height)
                {
                    editIncomeBt.Top = Height - editIncomeBt.Height - 30;
                }

                deleteIncomeBt.Top += height;
                if (deleteIncomeBt.Top > Height)
                {
                    deleteIncomeBt.Top = Height - deleteIncomeBt.Height - 30;
                }

                incomeGrid.Height += height;
                if (incomeGrid.Height > Height)
                {
                    // Same rule as the transactions grid, measured from the Add button that was
                    // moved just above.
                    incomeGrid.Height = addIncomeBt.Top - 10;
                }

                notesEditor.Height += height;
                noteSaveBt.Top += height;

                // Updated only inside this branch, so the next delta is taken from the last height
                // that was actually applied.
                previousHeight = Height;
            }

            if (Width > MaximumSize.Width)
            {
                // Only the right-hand buttons (Print, Edit, Delete, Close) and the note Save
                // button shift sideways. Enter, Exit, Exit All and the income buttons stay where
                // they are while the grids and editor widen.
                int width = Width - previousWidth;

                printBt.Left += width;
                editBt.Left += width;
                deleteBt.Left += width;
                closeBt.Left += width;

                grid.Width += width;

                incomeGrid.Width += width;

                notesEditor.Width += width;
                noteSaveBt.Left += width;


                previousWidth = Width;
            }


            // This runs after any resize handling and keeps the notes editor at least 100 by
            // 100, without overriding the size changes made above.
            if (notesEditor.Height < 100)
                notesEditor.Height = 100;
            if (notesEditor.Width < 100)
                notesEditor.Width = 100;
        }


        /// <summary>
        /// Refresh the gathered information to the portfolio grid.
        /// </summary>
        public override void RefreshView()
        {
            // Rebuilds the transactions grid from scratch on every call, so each handler that
            // changes data only has to call this method afterwards.
            grid.DataRows.Clear();

            foreach (TransactionActivity ta in TransactionActivity.RetriveAllTransacttionActivities(transactionId))
            {
                // Activities with a quantity of zero or less are never shown, so they never reach
                // the parcel or grand totals.
                if (ta.Quantity > 0)
                {
                    Xceed.Grid.DataRow dr = grid.DataRows.AddNew();
                    dr.Cells["Id"].Value = ta.Id.Value;
                    dr.Cells["Transaction Date"].Value = ta.ActivityDate.Value;
                    dr.Cells["ParcelDisplay"].Value = ta.Parcel;
                    dr.Cells["Parcel"].Value = ta.ParcelNumber.Value;
                    dr.Cells["Activity"].Value = Helper.TransactionActivity(ta.ActivityType);
                    dr.Cells["Brokerage"].Value = ta.Fees.Value;
                    dr.Cells["Entry Price"].Value = ta.Price.Value;
                    dr.Cells["GST"].Value = ta.Gst.Value;
                    dr.Cells["Other Expenses"].Value = ta.OtherExpenses.Value;
                    dr.Cells["Quantity"].Value = ta.Quantity.Value;
                    dr.Cells["Total Cost"].Value = ta.TotalCost.Value;
                    dr.Cells["Trade Note"].Value = ta.TradeNote;

                    // Exit rows are the only ones given a Profit value; other rows keep a null
                    // Profit, which the column displays as a dash.
                    if (ta.ActivityType == TRANSACTION_ACTIVITY.EXIT)
                    {
                        dr.Cells["Profit"].Value = ta.Profit.Value;
                        XceedGridHelper.ColorDecimalCell(dr.Cells["Profit"]);
                        dr.Cells["InternalType"].Value = (int)INTERNAL_ATV_TYPE.EXIT_ENTRY;
                    }

                    if (ta.ActivityType != TRANSACTION_ACTIVITY.EXIT)
                    {
                        // A non-exit activity with no parent record is a first entry, and only
                        // these rows fill the hidden 2Total cells. The quantity and total-cost
                        // footers sum Quantity2Total and TotalCost2Total, so later entries and
                        // exits add nothing to those two totals. Brokerage, GST and other expenses
                        // are summed over every row.
                        if (ta.ParentRecordId == null)
                        {
                            dr.Cells["Brokerage2Total"].Value = ta.Fees.Value;
                            dr.Cells["Gst2Total"].Value = ta.Gst.Value;
                            dr.Cells["OtherExpenses2Total"].Value = ta.OtherExpenses.Value;
                            dr.Cells["Quantity2Total"].Value = ta.Quantity.Value;
                            dr.Cells["TotalCost2Total"].Value = ta.TotalCost.Value;
                            dr.Cells["InternalType"].Value = (int)INTERNAL_ATV_TYPE.FIRST_ENTER;
                        }
                        else
                        {
                            dr.Cells["InternalType"].Value = (int)INTERNAL_ATV_TYPE.NON_FIRST_ENTER;
                        }
                    }

                    dr.Visible = true;
                    dr.EndEdit();
                }
            }

            // Done after the loop so the footer already holds the sum over the newly added rows.
            XceedGridHelper.ColorDecimalCell(grandTotalRow.Cells["Profit"]);

            // Clears the current row so nothing appears selected after a reload.
            if (grid.CurrentRow != null)
            {
                grid.CurrentRow.IsSelected = false;
                grid.CurrentRow = null;
            }
        }

        private void enterBt_Click(object sender, EventArgs e)
        {
            // Opens the entry dialog with the full transaction context; cancelling leaves the grid
            // untouched.
            EnterTransactionDialog etd = new EnterTransactionDialog(portfolioId, transactionId, symbol, type, position, _dataSource);

            if (etd.ShowDialog() == DialogResult.OK)
            {
                RefreshView();
            }
        }

        private void exitBt_Click(object sender, EventArgs e)
        {
            Xceed.Grid.Row r = grid.CurrentRow;

            if (r != null && r is Xceed.Grid.DataRow)
            {
                Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;

                // Only a first entry can be exited from here; later entries and exit rows fall
                // through without effect. This matches cell_Click, which enables Exit only for
                // first entries.
                if ((int)dr.Cells["InternalType"].Value == (int)INTERNAL_ATV_TYPE.FIRST_ENTER)
                {
                    int id = (int)dr.Cells["Id"].Value;
                    int parcel = (int)dr.Cells["Parcel"].Value;
                    int quantity = (int)dr.Cells["Quantity"].Value;

                    // Passes the selected row's parcel number and activity id along with the
                    // transaction context.
                    ExitTransactionDialog etd = new ExitTransactionDialog(transactionId, symbol, type, position, parcel, id, _dataSource);

                    if (etd.ShowDialog() == DialogResult.OK)
                    {
                        RefreshView();
                    }
                }
            }
        }

        private void exitAllBt_Click(object sender, EventArgs e)
        {
            // Exit All is refused with a warning when the stored transaction quantity is zero or
            // less. Otherwise the exit dialog opens with 0 for both parcel and activity id instead
            // of a selected row's values.
            if (Transaction.RetriveTransaction(transactionId).Quantity.Value > 0)
            {
                ExitTransactionDialog etd = new ExitTransactionDialog(transactionId, symbol, type, position, 0, 0, _dataSource);

                if (etd.ShowDialog() == DialogResult.OK)
                {
                    RefreshView();
                }
            }
            else
            {
                MessageBox.Show("There is no item to exit", "Warning");
            }
        }

        private void deleteBt_Click(object sender, EventArgs e)
        {
            Xceed.Grid.Row r = grid.CurrentRow;
            // Nothing is deleted unless a row is current and the user confirms. The Delete key
            // also reaches this handler through grid_KeyDown, even while the Delete button is
            // disabled.
            if (r != null && BelbeNix.Utils.MessageHelper.ShowConfirmMessage("Do you want to delete the selected item?", "Confirmation") == DialogResult.OK)
            {
                if (r is Xceed.Grid.DataRow)
                {
                    Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;              
                    // A data row deletes just that activity, by its hidden Id.
                    TransactionActivity.DeleteTransactionActivity((int)dr.Cells["Id"].Value);
                    this.RefreshView();
                }
                else if (r is Xceed.Grid.GroupManagerRow)
                {
                    Xceed.Grid.GroupManagerRow gmr = (Xceed.Grid.GroupManagerRow)r;
                    // A group header deletes its whole parcel, whose number is read back from the
                    // header title. Spaces are removed, the "Parcel:" label becomes one space, and
                    // the text before the first '-' is parsed. For a title such as "Parcel: 3 - x"
                    // this gives " 3-x", then " 3", then 3.
                    string t = gmr.Title.Replace(" ", "").Replace("Parcel:", " ");
                    string[] items = t.Split('-');
                    if (items.Length >= 1)
                    {
                        int pNumber = int.MinValue;
                        bool b = false;

                        // If the text is not a number, the exception is swallowed and b stays
                        // false, so nothing is deleted and no message is shown.
                        try
                        {
                            pNumber = System.Convert.ToInt32(items[0]);
                            b = true;
                        }
                        catch { }

                        if (b)
                        {
                            Transaction.DeleteParcel(transactionId, pNumber);
                            this.RefreshView();
                        }
                    }
                }
            }
        }

        private void EditMode()
        {
            Xceed.Grid.Row r = grid.CurrentRow;

            if (r != null && r is Xceed.Grid.DataRow)
            {
                Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;

                // These casts rely on RefreshView having filled InternalType, Id and the other
                // cells on every row it adds.
                int internalType = (int)dr.Cells["InternalType"].Value;
                int id = (int)dr.Cells["Id"].Value;
                int parcel = (int)dr.Cells["Parcel"].Value;
                TRANSACTION_ACTIVITY ta = Helper.TransactionActivity((string)dr.Cells["Activity"].Value);
                int quantity = (int)dr.Cells["Quantity"].Value;

                decimal entryPrice = (decimal)dr.Cells["Entry Price"].Value;
                decimal gst = (decimal)dr.Cells["GST"].Value;
                decimal brokerage = (decimal)dr.Cells["Brokerage"].Value;
                decimal otherExpenses = (decimal)dr.Cells["Other Expenses"].Value;

                // First entries reopen the entry dialog by activity id, and exit rows reopen the
                // exit dialog. A NON_FIRST_ENTER row matches neither branch, so double-clicking it
                // does nothing.
                if (internalType == (int)INTERNAL_ATV_TYPE.FIRST_ENTER)
                {
                    EnterTransactionDialog etd = new EnterTransactionDialog(portfolioId, id, _dataSource);

                    if (etd.ShowDialog() == DialogResult.OK)
                    {
                        RefreshView();
                    }
                }

                if (internalType == (int)INTERNAL_ATV_TYPE.EXIT_ENTRY)
                {
                    ExitTransactionDialog etd = new ExitTransactionDialog(id, _dataSource);

                    if (etd.ShowDialog() == DialogResult.OK)
                    {
                        RefreshView();
                    }
                }      
            }
        }

        private void editBt_Click(object sender, EventArgs e)
        {
            EditMode();
        }

        /// <summary>
        /// Closes the hosting window; the cast requires the view's direct parent to be a Form.
        /// </summary>
        private void closeBt_Click(object sender, EventArgs e)
        {
            ((Form)this.Parent).Close();
        }

        private void TransactionActivityView_Load(object sender, EventArgs e)
        {
        }

        private void cell_DoubleClick(object sender, EventArgs e)
        {
            EditMode();
        }

        private void cell_Click(object sender, EventArgs e)
        {
            // All three buttons start enabled and are then narrowed by the current row. Data rows
            // keep Delete on, allow Exit only for first entries, and allow Edit for everything
            // except later entries. Any other row disables Exit and Edit and leaves Delete on only
            // for a parcel header.
            exitBt.Enabled = true;
            editBt.Enabled = true;
            deleteBt.Enabled = true;

            Xceed.Grid.Row r = grid.CurrentRow;
            if (r != null && r is Xceed.Grid.DataRow)
            {
                Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;

                // RefreshView sets InternalType on every row it adds, whether exit, first entry or
                // later entry, so this unboxing always has a value.
                INTERNAL_ATV_TYPE internalType = (INTERNAL_ATV_TYPE)dr.Cells["InternalType"].Value;

                exitBt.Enabled = false;
                editBt.Enabled = true;

                switch (internalType)
                {
                    case INTERNAL_ATV_TYPE.EXIT_ENTRY:
                        {
                            break;
                        }
                    case INTERNAL_ATV_TYPE.FIRST_ENTER:
                        {
                            exitBt.Enabled = true;
                            break;
                        }
                    case INTERNAL_ATV_TYPE.NON_FIRST_ENTER:
                        {
                            editBt.Enabled = false;
                            break;
                        }
                }
            }
            else
            {
                exitBt.Enabled = false;
                editBt.Enabled = false;
                deleteBt.Enabled = r is Xceed.Grid.GroupManagerRow;
            }
        }

        private void addIncomeBt_Click(object sender, EventArgs e)
        {
            // Adding or editing income refreshes only the income grid; the transactions grid is
            // not reloaded.
            IncomeDialog id = new IncomeDialog(transactionId);
            if (id.ShowDialog() == DialogResult.OK)
            {
                RefreshIncomeView();
            }
        }

        private void editIncomeBt_Click(object sender, EventArgs e)
        {
            Xceed.Grid.Row r = incomeGrid.CurrentRow;

            if (r != null && r is Xceed.Grid.DataRow)
            {
                Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;
                IncomeDialog id = new IncomeDialog(transactionId, (int)dr.Cells["Income ID"].Value);

                if (id.ShowDialog() == DialogResult.OK)
                {
                    RefreshIncomeView();
                }
            }
        }

        private void deleteIncomeBt_Click(object sender, EventArgs e)
        {
            Xceed.Grid.Row r = incomeGrid.CurrentRow;

            if (r != null && r is Xceed.Grid.DataRow)
            {
                Xceed.Grid.DataRow dr = (Xceed.Grid.DataRow)r;
                // The income record is deleted at once, without the confirmation prompt that
                // deleteBt_Click shows.
                Income.DeleteIncome((int)dr.Cells["Income ID"].Value);

                RefreshIncomeView();
            }       
        }

        private void RefreshIncomeView()
        {
            // Rebuilds the income grid from scratch; its footer sums Amount over all loaded rows.
            incomeGrid.DataRows.Clear();

            foreach (Income income in Income.GetAllIncomesByTransactionId(transactionId))
            {
                Xceed.Grid.DataRow dr = incomeGrid.DataRows.AddNew();
                dr.Cells["Income ID"].Value = income.Id;
                dr.Cells["Date"].Value = income.Date;
                dr.Cells["Amount"].Value = income.Amount;
                dr.Visible = true;

                dr.EndEdit();
            }        
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs before the switch below, so a note typed on the Comment tab is written whenever
            // the user moves to any other tab. previousTabIndex starts at -1, so the first tab
            // change never saves.
            if (this.previousTabIndex == Indexes.NOTE_TAB_IDX)
            {
                // Saved the comment tab
                Transaction.SaveNote(transactionId, notesEditor.NotesText);
            }
            switch (tabControl.SelectedIndex)
            {
                case Indexes.INCOME_TAB_IDX:
                    {
                        // income tab
                        RefreshIncomeView();
                        break;
                    }
                case Indexes.SUMMARY_TAB_IDX:
                    {
                        // summary tab
                        System.DateTime asOfDateTime = this.AsOfDateTime;
                        // The as-of time goes through a local because GetPrice takes it by ref.
                        // The price is stored on the transaction before Profit is read below.
                        Transaction t = Transaction.RetriveTransaction(transactionId);
                        t.LastPrice = BullStoreHelper.GetPrice(symbol, ref asOfDateTime);

                        averageCostValueLbl.Text = t.AverageCost.Value.ToString("N2");
                        // Last price and profit show a dash when null. Average cost, total entry
                        // and total exit are read with .Value and are expected to be present.
                        lastPriceValueLbl.Text = (t.LastPrice != null) ? t.LastPrice.Value.ToString("N2") : "-";
                        profitValueLbl.Text = (t.Profit != null) ? t.Profit.Value.ToString("N2") : "-";

                        totalEntryValueLbl.Text = t.TotalEntry.Value.ToString("N2");
                        totalExitValueLbl.Text = t.TotalExit.Value.ToString("N2");
                        break;
                    }
                // The note is reloaded from storage each time the tab is entered. Edits are
                // written back on leaving the tab, by noteSaveBt_Click, or by Uninit.
                case Indexes.NOTE_TAB_IDX:
                    {
                        // note tab
                        notesEditor.NotesText = Transaction.GetNote(transactionId);
                    }
                    break;
            }

            // Recorded last, so the next change knows which tab was left.
            this.previousTabIndex = tabControl.SelectedIndex;
        }

        private void noteSaveBt_Click(object sender, EventArgs e)
        {
            Transaction.SaveNote(transactionId, notesEditor.NotesText);
        }

        private void incomeGrid_CurrentRowChanged(object sender, EventArgs e)
        {
            Xceed.Grid.Row r = incomeGrid.CurrentRow;
            // Income edit and delete are enabled only while a data row is current, not a header or
            // footer row.
            editIncomeBt.Enabled = r != null && r is Xceed.Grid.DataRow;
            deleteIncomeBt.Enabled = r != null && r is Xceed.Grid.DataRow;        
        }

        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                deleteBt_Click(sender, e);
            }
        }

        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void cellTradeNote_MouseEnter(object sender, EventArgs e)
        {
            // Shows the trade note as a tooltip over the grid while the pointer is on the cell; a
            // null note shows nothing. MouseLeave deactivates the tooltip.
            if (sender is Xceed.Grid.DataCell)
            {
                Xceed.Grid.DataCell dCell = (Xceed.Grid.DataCell)sender;
                if (dCell.Value != null)
                {
                    toolTip.Active = true;
                    toolTip.Show(dCell.Value.ToString(), grid);
                }
            }
        }

        private void cellTradeNote_MouseLeave(object sender, EventArgs e)
        {
            toolTip.Active = false;
        }

        private void printBt_Click(object sender, EventArgs e)
        {
            // The print title is built from the transaction's symbol.
            Print("BullCharts Portfolio - " + symbol + " Transactions", true);
        }

        private string GetPortfolioNameByTransactionID(int tranID)
        {
            // Joins transactions to portfolios to find the name of the portfolio that owns the
            // given transaction, with the id bound as a parameter.
            string sql = @"SELECT Portfolio_name FROM P_Transactions AS t,P_Portfolios AS p
                               WHERE p.portfolio_ID = t.portfolio_ID 
                               AND   t.transaction_id = @transaction_id
                              ";
            string portfolioName = "";
            using (SQLiteConnection conn = new SQLiteConnection(Settings.PortfolioDSN))
            {
                conn.Open();
                using (SQLiteCommand sqliteCommand = new SQLiteCommand(sql, conn))
                {
                    sqliteCommand.Parameters.AddWithValue("@transaction_id", tranID);
                    SQLiteDataReader reader = sqliteCommand.ExecuteReader();
                    // If several rows matched, the last one read wins; with no match the method
                    // returns an empty string.
                    while (reader.Read())
                    {
                        portfolioName = reader.GetString(0);
                    }
                    
                }
            }
            return portfolioName;
        }


#region Private
#endregion Private

    }
}
