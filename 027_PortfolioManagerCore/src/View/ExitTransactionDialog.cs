/*
 * Collects the details for exiting an open position and records the exit through the
 * TransactionActivity model. One constructor prepares a new exit, either for every parcel of a
 * transaction (parentRecordId 0) or for one parcel; the other loads a stored exit activity for
 * editing. As the user types, ValidateInputs enables OK only when every editable input is ready
 * and refreshes the derived GST, exit cost and total cost boxes. On OK, ValidateForm checks the
 * quantity against exitQtyLimit and PopulateData writes the records for whichever of the three
 * modes the dialog is in.
 */
using System;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using BelbeNix.Common.Controls;
using PortfolioManager.Core.Model;
using System.Collections.ObjectModel;
using TransactionScope = System.Transactions.TransactionScope;
using BelbeNix.Utils;

namespace PortfolioManager.Core.View
{
    public partial class ExitTransactionDialog : Form
    {
        /// <summary>
        /// Both maps follow the order of the items in typeBox and positionBox, so a combo box
        /// SelectedIndex converts straight to an enum value; reordering either list breaks the
        /// conversion.
        /// </summary>
        private TRANSACTION_TYPE[] TypeMap = new TRANSACTION_TYPE[] { TRANSACTION_TYPE.Shares, TRANSACTION_TYPE.Options, TRANSACTION_TYPE.Warrants, TRANSACTION_TYPE.CFD, TRANSACTION_TYPE.Other };
        private TRANSACTION_POSITION[] PositionMap = new TRANSACTION_POSITION[] { TRANSACTION_POSITION.Long, TRANSACTION_POSITION.Short };

        protected IDataSource _dataSource;


        /// <summary>
        /// Used only in exit-all mode, where PopulateData looks up the first enter activities of
        /// this transaction.
        /// </summary>
        private int transactionId;
        private string symbol;
        private TRANSACTION_TYPE type;
        private TRANSACTION_POSITION position;
        private int parentRecordId;
        private int parcelNumber;

        /// <summary>
        /// Stays -1 unless the editing constructor sets it; PopulateData reads it only when
        /// editMode is true.
        /// </summary>
        private int recordId = -1;
        /// <summary>
        /// Largest quantity ValidateForm accepts: the whole transaction quantity, the parcel
        /// quantity, or the quantity of the edited exit.
        /// </summary>
        private int exitQtyLimit = -1;

        private bool editMode;

        #region constructors

        public ExitTransactionDialog(int transactionId, string symbol, TRANSACTION_TYPE type, TRANSACTION_POSITION position, int parcelNumber, int parentRecordId, IDataSource dataSource)
        {
            InitializeComponent();
            _dataSource = dataSource;

            this.transactionId = transactionId;
            this.symbol = symbol;
            this.type = type;
            this.position = position;
            this.parcelNumber = parcelNumber;
            this.parentRecordId = parentRecordId;

            // Setting the text of these drop-down lists selects the matching item, which raises
            // CaculationToChange and resets shares per contract, brokerage and other expenses to
            // their defaults for that type.
            symbolBox.Text = symbol;
            typeBox.Text = type.ToString();
            positionBox.Text = position.ToString();

            symbolBox.Enabled = false;
            typeBox.Enabled = false;
            positionBox.Enabled = false;
            activityBox.SelectedIndex = Indexes.NEW_DLG_ACTION_EXIT;
            activityBox.Enabled = false;

            // A parent record id of 0 means exit all: the quantity is fixed at the transaction
            // total and made read-only, so ValidateInputs skips it.
            if(parentRecordId == 0)
            {
                //exit all quantity
                Transaction t = Transaction.RetriveTransaction(transactionId);
                quantityBox.Text = t.Quantity.ToString();
                exitQtyLimit = (int)t.Quantity;
                quantityBox.ReadOnly = true;
                exitPriceBox.Select();
                this.Text = "Exit All";
                exitDateBox.MinDate = Transaction.GetTransactionActivityDate(transactionId);

                // The date range runs from the first activity date up to today, and the pick
                // starts at the data source's as-of date.
                exitDateBox.Value = BullStoreHelper.GetAsOfDate(_dataSource);
            }
            else
            {
                // Exiting one parcel prefills the parcel's full quantity but leaves it editable
                // and selected, so a smaller partial exit can be typed over it.
                TransactionActivity ta = TransactionActivity.RetriveTransacttionActivity(parentRecordId);
                exitQtyLimit = (int)ta.Quantity;
                quantityBox.Text = exitQtyLimit.ToString();
                quantityBox.SelectAll();
                this.Text = string.Format("Exit Parcel: {0}", parcelNumber);
                exitDateBox.MinDate = ta.ActivityDate.Value;

                exitDateBox.Value = BullStoreHelper.GetAsOfDate(_dataSource);
            }

            exitDateBox.MaxDate = DateTime.Today;
        }

        /// <summary>
        /// Loads an existing exit activity; its parent record id becomes the parcel the edited exit
        /// is written against again.
        /// </summary>
        public ExitTransactionDialog(int recordId, IDataSource datasource)
        {
            this.recordId = recordId;
            _dataSource = datasource;

            InitializeComponent();


            // get the activity details from db
            TransactionActivity activity = TransactionActivity.RetriveTransacttionActivity(recordId);
            int? ti = activity.Transaction_ID;
            Transaction t = Transaction.RetriveTransaction(ti.Value);
            symbol = t.Symbol;
            type = t.Type;
            position = t.Position;
            parcelNumber = activity.ParcelNumber.Value;
            parentRecordId = activity.ParentRecordId.Value;


            // These lines run before the stored values below, so the defaults written by
            // CaculationToChange are overwritten by the activity's own brokerage, shares per
            // contract and other expenses.
            symbolBox.Text = symbol;
            typeBox.Text = type.ToString();
            positionBox.Text = position.ToString();

            symbolBox.Enabled = false;
            typeBox.Enabled = false;
            positionBox.Enabled = false;
            activityBox.SelectedIndex = Indexes.NEW_DLG_ACTION_EXIT;
            activityBox.Enabled = false;

            exitQtyLimit = activity.Quantity.Value;
            this.quantityBox.Text = "" + activity.Quantity;
            this.exitPriceBox.Text = "" + activity.Price;
            this.exitDateBox.Value = activity.ActivityDate.Value;
            this.brokerageBox.Text = "" + activity.Fees;
            this.gstBox.Text = activity.Gst.Value.ToString("N2");
            // Restores the checkbox from the stored values: fees above zero with zero GST match
            // the checked state, in which ValidateInputs sets GST to 0.
            this.gstCheckBox.Checked = activity.Fees > 0 && activity.Gst == 0;
            this.otherExpensesBox.Text = "" + activity.OtherExpenses;
            this.sharesPerContractBox.Text = "" + activity.SharesMultiplier;
            this.tradeNoteTb.Text = activity.TradeNote;
            if (activity.StatementNumber != null)
            {
                this.statementNoBox.Text = activity.StatementNumber;
            }
            if (activity.Srn != null)
            {
                this.srnBox.Text = activity.Srn;
            }
            if (activity.Hin != null)
            {
                this.hinBox.Text = activity.Hin;
            }


            editMode = true;

            this.Text = string.Format("Exit Parcel: {0}", parcelNumber);
            exitDateBox.MinDate = Transaction.GetTransactionActivityDate(ti.Value);
        }

        #endregion

        #region event handlers

        /// <summary>
        /// DialogResult is set only after validation passes, so a rejected quantity keeps the
        /// dialog open for correction.
        /// </summary>
        private void okBt_Click(object sender, EventArgs e)
        {
            if (ValidateForm())
            {
                DialogResult = DialogResult.OK;
                PopulateData();
            }
        }

        private void cancelBt_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region private methods

        private void PopulateData()
        {
            DateTime? exitDate = exitDateBox.Value.Date;
            Decimal? exitPrice = exitPriceBox.Value;
            int? quantity = quantityBox.Value;
            decimal? brokerage = brokerageBox.Value;
            decimal? gst = gstBox.Value;
            decimal? otherExpenses = otherExpensesBox.Value;
            int? sharesPerContract = sharesPerContractBox.Value;


            // Editing deletes the old activity and writes a new exit against the same parent, so
            // the edited exit is stored as a new record.
            if (editMode)
            {
                TransactionActivity ta = TransactionActivity.RetriveTransacttionActivity(recordId);
                TransactionActivity.DeleteTransactionActivity(recordId);
                TransactionActivity.ExitTransactionActivity(ta.ParentRecordId.Value, (DateTime)exitDate, (Decimal)exitPrice, (int)quantity, (decimal)brokerage,
                    (decimal)gst, (decimal)otherExpenses, (int)sharesPerContract, statementNoBox.Text, srnBox.Text, hinBox.Text, this.tradeNoteTb.Text);
            }
            else if (parentRecordId != 0)
            {
                TransactionActivity.ExitTransactionActivity(parentRecordId, (DateTime)exitDate, (Decimal)exitPrice, (int)quantity, (decimal)brokerage,
                    (decimal)gst, (decimal)otherExpenses, (int)sharesPerContract, statementNoBox.Text, srnBox.Text, hinBox.Text, this.tradeNoteTb.Text);
            }
            else
            {
                // Exit All
                Collection<TransactionActivity> allActivities = TransactionActivity.RetriveAllFirstEnterTransacttionActivities(transactionId);
                using (TransactionScope scope = new TransactionScope())
                {
                    scope.Complete();
                }
                foreach (TransactionActivity activity in allActivities)
                {
                    if (activity.Quantity > 0)
                    {
                        TransactionActivity.ExitTransactionActivity(activity.Id.Value, (DateTime)exitDate, (Decimal)exitPrice, (int)activity.Quantity, (decimal)brokerage,
                            (decimal)gst, (decimal)otherExpenses, (int)sharesPerContract, statementNoBox.Text, srnBox.Text, hinBox.Text, this.tradeNoteTb.Text);
                    }
                }
            }
        }

        #endregion

        #region private methods for control use

        /// <summary>
        /// Wired to the text changes of the inputs, the GST checkbox and the type and position
        /// boxes, so the derived boxes follow every edit.
        /// </summary>
        private void ValidateInputs(object sender, EventArgs e)
        {
            bool valid = true;

            // Read-only boxes such as GST and the cost totals, and disabled ones such as shares
            // per contract for Shares, are left out of the ready check.
            foreach (Control control in Controls)
            {
                if (control is AutoValidateTextBox)
                {
                    AutoValidateTextBox tb = (AutoValidateTextBox)control;
                    if (tb.Enabled && !tb.ReadOnly && !tb.Ready)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            okBt.Enabled = valid;

            if (brokerageBox.Ready)
            {
                decimal? gstAmount;
                // GST is 10% of brokerage unless the box is checked, which marks brokerage as
                // already including GST: brokerage 10 gives GST 1.00, or 0.00 when checked.
                if (gstCheckBox.Checked)
                {
                    gstAmount = 0.0M;
                }
                else
                {
                    gstAmount = brokerageBox.Value * 0.1M;
                }
                gstBox.Text = ((decimal)gstAmount).ToString("N2");
            }

            if (quantityBox.Ready && exitPriceBox.Ready && sharesPerContractBox.Ready)
            {
                // Exit cost is quantity times price times shares per contract, for example 2
                // option contracts at 0.05 with 1000 shares each give 100.00.
                decimal? exitCost = (decimal?)quantityBox.Value * exitPriceBox.Value * (decimal?)sharesPerContractBox.Value;
                exitCostBox.Text = ((decimal)exitCost).ToString("N2");

                if (brokerageBox.Ready && gstBox.Ready && otherExpensesBox.Ready)
                {
                    // The total is left to TransactionActivity.GetTotalCost, which receives the
                    // position taken from PositionMap, so the exit total can depend on long or
                    // short.
                    decimal? totalCost = TransactionActivity.GetTotalCost(TRANSACTION_ACTIVITY.EXIT, PositionMap[positionBox.SelectedIndex], quantityBox.Value, exitPriceBox.Value, sharesPerContractBox.Value,
                        brokerageBox.Value, gstBox.Value, otherExpensesBox.Value);
                    totalExitCostBox.Text = ((decimal)totalCost).ToString("N2");
                }
            }
        }

        /// <summary>
        /// Resets the cost defaults to shares per contract 1, brokerage 10 and other expenses 0,
        /// then adjusts them for the selected type: Options use 1000 shares per contract, and
        /// Shares and CFD disable the multiplier.
        /// </summary>
        private void CaculationToChange(object sender, EventArgs e)
        {
            sharesPerContractBox.Enabled = true;
            sharesPerContractLbl.Text = "Shares/Contract:";
            sharesPerContractBox.Text = "1";
            brokerageLbl.Text = "Brokerage:";
            brokerageBox.Text = "10";
            otherExpensesBox.Text = "0";

            switch (TypeMap[typeBox.SelectedIndex])
            {
                default:
                    break;
                case TRANSACTION_TYPE.Shares:
                    sharesPerContractBox.Enabled = false;
                    break;
                case TRANSACTION_TYPE.CFD:
                    brokerageLbl.Text = "Commission:";
                    sharesPerContractBox.Enabled = false;
                    break;
                case TRANSACTION_TYPE.Options:
                    sharesPerContractBox.Text = "1000";
                    break;
                case TRANSACTION_TYPE.Warrants:
                    sharesPerContractLbl.Text = "Warrants Ratio:";
                    break;
            }

        }

        private bool ValidateForm()
        {
            // Reads quantityBox.Value without a null check, relying on OK being enabled only once
            // ValidateInputs has found every editable box ready.
            if (quantityBox.Value.Value > exitQtyLimit)
            {
                MessageHelper.ShowWarningMessage("Invalid exit quantity. The current available quantity is " + exitQtyLimit + ".", "Warning");
                return false;
            }

            return true;
        }
        #endregion
    }
}
