/*
 * Shows a modal WinForms dialog that records one activity (entry, dividend reinvestment, bonus or
 * rights issue) against a portfolio holding, either saving a new one or updating a stored one.
 * Each of the three constructors prepares the controls for one case: a brand-new holding, a new
 * activity on a holding whose symbol, type and position are fixed, or an existing activity record
 * loaded by id for editing. While the user types, ValidateInputs recomputes GST, entry cost, total
 * cost and margin amount, and enables OK only when every editable validating box holds valid
 * input. CaculationToChange resets per-type defaults whenever type or position changes. Pressing
 * OK runs PopulateData, which writes through the Transaction and TransactionActivity model calls,
 * and callers can then read the chosen symbol, type and position back through the Prv properties.
 */
using System;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using PortfolioManager.Core.Model;
using PortfolioManager.Core.Exception;
using BelbeNix.Common.Controls;

namespace PortfolioManager.Core.View
{
    public class EnterTransactionDialog : Form
    {
        private IDataSource _dataSource;
        private int _portfolio_id;
        /// <summary>
        /// Holding id for the activity. Zero, which the first constructor leaves in place, means
        /// the holding is not yet known and makes PopulateData look it up; -1 from that lookup
        /// means no holding exists yet.
        /// </summary>
        private int transactionId;
        /// <summary>
        /// Set only by the record-editing constructor, after its fields are filled; it switches
        /// PopulateData from creating a record to updating one.
        /// </summary>
        private bool editMode;

        /// <summary>
        /// Symbol, type and position of the holding. The second and third constructors fill them,
        /// as does PopulateData in create mode, and the Prv properties read them back.
        /// </summary>
        private string symbol;
        private TRANSACTION_TYPE type;
        private TRANSACTION_POSITION position;

        private System.ComponentModel.IContainer components;
        private Label symbolLbl;
        private Label typeLbl;
        private Label positionLbl;
        private Label activityLbl;
        private Int32TextBox sharesPerContractBox;
        private Label sharesPerContractLbl;
        private Label expiryDateLbl;
        private Label entryDataLbl;
        private Int32TextBox quantityBox;
        private Label quantityLbl;
        private DecimalTextBox entryPriceBox;
        private Label entryPriceLbl;
        private DecimalTextBox entryCostBox;
        private Label entryCostLbl;
        private DecimalTextBox marginAmntBox;
        private Label marginAmntLbl;
        private DecimalTextBox marginPercentBox;
        private TextBox hinBox;
        private Label hinLbl;
        private TextBox srnBox;
        private Label srnLbl;
        private DecimalTextBox totalEntryCostBox;
        private Label totalEntryCostLbl;
        private DecimalTextBox otherExpensesBox;
        private Label otherExpensesLbl;
        private DecimalTextBox gstBox;
        private DecimalTextBox brokerageBox;
        private Label brokerageLbl;
        private Button cancelBt;
        private Button okBt;
        private StringTextBox symbolBox;
        private ComboBox typeBox;
        private ComboBox positionBox;
        private ComboBox activityBox;
        private DateTimePicker expiryDateBox;
        private DateTimePicker entryDateBox;
        private GroupBox mainGroup;

        /// <summary>
        /// Maps from combo index to enum: the order of each array must match the item order added
        /// to typeBox, positionBox and activityBox. For example, typeBox index 3 ("CFD") gives
        /// TRANSACTION_TYPE.CFD; reordering either side changes what is saved.
        /// </summary>
        private TRANSACTION_TYPE[] TypeMap = { TRANSACTION_TYPE.Shares,
                                               TRANSACTION_TYPE.Options,
                                               TRANSACTION_TYPE.Warrants,
                                               TRANSACTION_TYPE.CFD,
                                               TRANSACTION_TYPE.Other};

        private TRANSACTION_POSITION[] PositionMap = { TRANSACTION_POSITION.Long,
                                                       TRANSACTION_POSITION.Short};

        private TRANSACTION_ACTIVITY[] ActivityMap = { TRANSACTION_ACTIVITY.ENTER,
                                                       TRANSACTION_ACTIVITY.DIVIDEND_REINVESTMENT,  
                                                       TRANSACTION_ACTIVITY.BONUS_ISSUE,   
                                                       TRANSACTION_ACTIVITY.RIGHTS_ISSUE};
                                                    
        /// <summary>
        /// Reverse of ActivityMap: indexed by the stored activity's integer value, it yields the
        /// activityBox index. Values 1 to 4 map to indexes 0 to 3, while value 0 maps to -1, which
        /// leaves the combo with no selection.
        /// </summary>
        private int[] ActivitySelectedIndexMap = { -1, 0, 1,2, 3 };

        /// <summary>
        /// Id of the activity record being edited; it stays -1 unless the third constructor is
        /// used.
        /// </summary>
        private int recordId = -1;
        private CheckBox gstCheckBox;
        private DecimalTextBox relatedExpensesBox;
        private Label relatedExpsLbl;
        private TextBox statementNoBox;
        private Label statementNoLbl;
        private CheckBox marginLendingCheckBox;
        private Label gstLbl;
        private TextBox exchangeBox;
        private Label exchangeLbl;
        private Label marginPercentLbl;
        private TextBox tradeNoteTb;
        private Label tradeNoteLbl;

        public EnterTransactionDialog(int portfolioid, IDataSource datasource)
        {
            // Designer setup must come first, because it creates the controls and attaches the
            // event handlers that the assignments below fire.
            InitializeComponent();

            _dataSource = datasource;
            _portfolio_id = portfolioid;

            // Setting SelectedIndex raises SelectedIndexChanged when the index changes, so
            // CaculationToChange fills the defaults for the selected type here.
            typeBox.SelectedIndex = Indexes.NEW_DLG_TYPE_SHARES;
            positionBox.SelectedIndex = Indexes.NEW_DLG_POSITION_LONG;
            activityBox.SelectedIndex = Indexes.NEW_DLG_ACTION_ENTER;
            symbolBox.Select();
            // Entry dates cannot be after today, while the expiry picker keeps the widest allowed
            // range.
            entryDateBox.MaxDate = System.DateTime.Today;
            expiryDateBox.MaxDate = DateTimePicker.MaximumDateTime;

            // Both pickers start at the data source's as-of date, with expiry matching the entry
            // date.
            DateTime asAt = BullStoreHelper.GetAsOfDate(_dataSource);
            entryDateBox.Value = asAt.Date;
            expiryDateBox.Value = entryDateBox.Value;
            
        }

        /// <summary>
        /// Adds an activity to a known holding. The identifying fields are shown but locked, so the
        /// new activity stays on that holding.
        /// </summary>
        public EnterTransactionDialog(int portfolioid, int transactionId, string symbol, TRANSACTION_TYPE type, TRANSACTION_POSITION position, IDataSource datasource)
        {
            InitializeComponent();

            _dataSource = datasource;
            _portfolio_id =portfolioid;
            this.transactionId = transactionId;
            this.symbol = symbol;
            this.type = type;
            this.position = position;

            symbolBox.Text = symbol;
            // Setting Text on a DropDownList combo selects the item with that text, which fires
            // CaculationToChange. PopulateData later relies on that selection when it indexes
            // TypeMap and PositionMap.
            typeBox.Text = type.ToString();
            positionBox.Text = position.ToString();

            symbolBox.Enabled = false;
            typeBox.Enabled = false;
            positionBox.Enabled = false;

            activityBox.SelectedIndex = Indexes.NEW_DLG_ACTION_ENTER;

            // Focus starts at quantity, since symbol, type and position are already fixed.
            quantityBox.Select();

            entryDateBox.MaxDate = System.DateTime.Today;
            expiryDateBox.MaxDate = DateTimePicker.MaximumDateTime;

            entryDateBox.Value =BullStoreHelper.GetAsOfDate(_dataSource);
            expiryDateBox.Value = BullStoreHelper.GetAsOfDate(_dataSource);
        }

        /// <summary>
        /// Loads an existing activity by record id for editing; the owning transaction supplies the
        /// locked symbol, type and position.
        /// </summary>
        public EnterTransactionDialog(int portfolioid, int recordId, IDataSource datasource)
        {
            InitializeComponent();

            _dataSource = datasource;
            _portfolio_id = portfolioid;
            this.recordId = recordId;

            TransactionActivity transactionActivity = TransactionActivity.RetriveTransacttionActivity(recordId);
            Transaction transaction = Transaction.RetriveTransaction((int)transactionActivity.Transaction_ID);
            this.transactionId = (int)transactionActivity.Transaction_ID;

            this.symbol = transaction.Symbol;
            this.type = transaction.Type;
            this.position = transaction.Position;

            // These assignments fire CaculationToChange, which overwrites brokerage, other
            // expenses, multiplier and margin settings with defaults. The stored values below must
            // therefore be written after them.
            symbolBox.Text = symbol;
            typeBox.Text = type.ToString();
            positionBox.Text = position.ToString();

            symbolBox.Enabled = false;
            typeBox.Enabled = false;
            positionBox.Enabled = false;

            activityBox.SelectedIndex = ActivitySelectedIndexMap[(int)transactionActivity.ActivityType];
            quantityBox.Text = transactionActivity.Quantity.ToString();
            entryPriceBox.Text = transactionActivity.Price.ToString();
            entryDateBox.Value = (DateTime)transactionActivity.ActivityDate;
            
            // Each Text assignment to a validating box fires ValidateInputs, so GST is recomputed
            // from brokerage here, and the stored GST is written right after.
            brokerageBox.Text = transactionActivity.Fees.ToString();
            gstBox.Text = ((decimal)transactionActivity.Gst).ToString("N2");
            // Rebuilds the Includes GST flag from the record: a nonzero fee with zero stored GST
            // means GST was included. For example, Fees 20 and Gst 0 ticks it, while Fees 20 and
            // Gst 2 leaves it clear. A change of state fires ValidateInputs, which then rewrites
            // the GST box from brokerage.
            gstCheckBox.Checked = transactionActivity.Fees > 0 && transactionActivity.Gst == 0;
            otherExpensesBox.Text = transactionActivity.OtherExpenses.ToString();

            sharesPerContractBox.Text = transactionActivity.SharesMultiplier.ToString();
            tradeNoteTb.Text = transactionActivity.TradeNote;

            // A null expiry leaves the picker as it is here; the end of the constructor sets it to
            // the as-of date.
            if (transactionActivity.ExpiryDate != null)
            {
               expiryDateBox.Value = (DateTime)transactionActivity.ExpiryDate;
            }

            // A null margin value means no margin lending; otherwise the stored value is the
            // margin percent shown in marginPercentBox.
            if (transactionActivity.MarginLending == null)
            {
                this.marginLendingCheckBox.Checked = false;
            }
            else
            {
                this.marginLendingCheckBox.Checked = true;
                marginPercentBox.Text = ((decimal)transactionActivity.MarginLending).ToString();
            }

            if (transactionActivity.StatementNumber != null)
            {
                statementNoBox.Text = transactionActivity.StatementNumber;
            }

            if (transactionActivity.Srn != null)
            {
                srnBox.Text = transactionActivity.Srn;
            }

            if (transactionActivity.Hin != null)
            {
                hinBox.Text = transactionActivity.Hin;
            }

            // Marks the dialog as editing, so PopulateData updates this record instead of creating
            // one.
            editMode = true;
            entryDateBox.MaxDate = System.DateTime.Today;
            expiryDateBox.MaxDate = DateTimePicker.MaximumDateTime;
            if (transactionActivity.ExpiryDate == null)
            {
                expiryDateBox.Value = BullStoreHelper.GetAsOfDate(_dataSource);
            }
        }

        public string PrvSysmbol
        {
            get
            {
                return symbol;
            }
        }

        public TRANSACTION_TYPE PrvType
        {
            get
            {
                return type;
            }
        }

        public TRANSACTION_POSITION PrvPosition
        {
            get
            {
                return position;
            }
        }

        public int Portfolio_Id
        {
            get
            {
                return _portfolio_id;
            }
        }

        private void okBt_Click(object sender, EventArgs e)
        {
            // The result is set before saving, so the dialog closes as OK. A UniqueKeyViolation
            // from saving is caught and explained in a message box, and any other exception
            // propagates to the caller.
            this.DialogResult = DialogResult.OK;

            try
            {
                PopulateData();
            }
            catch (UniqueKeyViolation)
            {
                MessageBox.Show("You already have a Holding for this particular security. A Holding is needed for each unique security and contains all your transactions for that security - buy and sell. \r\n\r\nTo modify a Holding of a particular security, select the Holding first eg BHP, then Edit. You will see your current activity for that security. \r\n\r\nNext, select Enter for new purchases or Exit for any sales of that particular security within that Holding.  Click New if you wish to create a new Holding for a different security.",
                                "Duplicate Security");
            }
        }

        private void cancelBt_Click(object sender, EventArgs e)
        {
            // Matches the DialogResult the designer also assigns to cancelBt, closing the dialog
            // without saving.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Populate Data
        /// </summary>
        private void PopulateData()
        {
            // Edit mode reloads the record, overwrites every editable field from the controls,
            // then saves it with UpdateTransactionActivity.
            if (editMode)
            {
                TransactionActivity transactionActivity = TransactionActivity.RetriveTransacttionActivity(recordId);

                transactionActivity.ActivityDate = entryDateBox.Value.Date;
                transactionActivity.ActivityType = ActivityMap[activityBox.SelectedIndex];
                // Expiry is saved from the picker even when the record had none, so in that case
                // it holds the as-of date set by the constructor.
                transactionActivity.ExpiryDate = expiryDateBox.Value.Date;
                transactionActivity.Price = entryPriceBox.Value;
                // The margin percent is stored only when margin lending is ticked; otherwise null
                // is stored.
                transactionActivity.MarginLending = this.marginLendingCheckBox.Checked ? (decimal?)marginPercentBox.Value : null;
                transactionActivity.Quantity = quantityBox.Value;
                transactionActivity.Fees = brokerageBox.Value;
                transactionActivity.Gst = gstBox.Value;
                transactionActivity.OtherExpenses = otherExpensesBox.Value;
                transactionActivity.Profit = null;
                transactionActivity.StatementNumber = this.statementNoBox.Text;
                transactionActivity.Srn = this.srnBox.Text;
                transactionActivity.Hin = this.hinBox.Text;
                transactionActivity.SharesMultiplier = this.sharesPerContractBox.Value;
                transactionActivity.TradeNote = tradeNoteTb.Text;

                TransactionActivity.UpdateTransactionActivity(transactionActivity);
            }
            else
            {
                // Create mode first captures the chosen holding keys, so the Prv properties report
                // them to the caller.
                symbol = symbolBox.Text;
                type = TypeMap[typeBox.SelectedIndex];
                position = PositionMap[positionBox.SelectedIndex];

                // Zero means no holding id was supplied, so one is looked up from the portfolio,
                // symbol, type and position.
                if(transactionId == 0)
                {
                    transactionId = Transaction.GetTransactionId(this.Portfolio_Id, symbol, type, position);
                }

                // -1 means no holding matches, so the holding is created together with its first
                // activity. It uses the ASX exchange, which the read-only exchange box also shows.
                if (transactionId == -1)
                {
                    Transaction.CreateTransaction(_portfolio_id,
                                                symbolBox.Text,
                                                TypeMap[typeBox.SelectedIndex],
                                                PositionMap[positionBox.SelectedIndex],
                                                EXCHANGE_TYPE.ASX,
                                                string.Empty,
                                                ActivityMap[activityBox.SelectedIndex],
                                                entryDateBox.Value.Date,
                                                expiryDateBox.Value.Date,
                                                entryPriceBox.Value,
                                                this.marginLendingCheckBox.Checked ? (decimal?)marginPercentBox.Value : null,
                                                quantityBox.Value,
                                                brokerageBox.Value,
                                                gstBox.Value,
                                                otherExpensesBox.Value,
                                                statementNoBox.Text,
                                                srnBox.Text,
                                                hinBox.Text,
                                                sharesPerContractBox.Value,
                                                tradeNoteTb.Text);
                }
                else
                {
                    // Otherwise the activity is appended to the existing holding.
                    TransactionActivity.CreateTransactionActivity(transactionId,
                                                                null,
                                                                ActivityMap[activityBox.SelectedIndex],
                                                                entryDateBox.Value.Date,
                                                                expiryDateBox.Value.Date,
                                                                entryPriceBox.Value,
                                                                this.marginLendingCheckBox.Checked ? (decimal?)marginPercentBox.Value : null,
                                                                quantityBox.Value,
                                                                brokerageBox.Value,
                                                                gstBox.Value,
                                                                otherExpensesBox.Value,
                                                                null,
                                                                statementNoBox.Text,
                                                                srnBox.Text,
                                                                hinBox.Text,
                                                                sharesPerContractBox.Value,
                                                                null,
                                                                null,
                                                                tradeNoteTb.Text);
                }
            }
        }

        /// <summary>
        /// Validate the inputs
        /// </summary>
        private void ValidateInputs(object sender, EventArgs e)
        {
            // The margin percent is entered as a whole percentage, e.g. 75 means 75 percent, hence
            // the division by this constant.
            const int perHundred = 100;
            bool readyAll = true;

            // OK is enabled only if every validating box in the group that is enabled and editable
            // reports Ready. Read-only computed boxes and disabled ones, such as the multiplier
            // for Shares, are skipped, and the scan stops at the first box that is not ready.
            foreach (Control ctrl in this.mainGroup.Controls)
            {
                if (ctrl is AutoValidateTextBox)
                {
                    AutoValidateTextBox box = (AutoValidateTextBox)ctrl;
                    if (box.Enabled && !box.ReadOnly && !box.Ready)
                    {
                        readyAll = false;

                        break;
                    }
                }
            }

            okBt.Enabled = readyAll;

            // Only the margin checkbox toggles the margin controls. The enable scan above has
            // already run, so it used their enabled state from before this toggle.
            if (sender == this.marginLendingCheckBox)
            {
                this.marginPercentLbl.Enabled = marginLendingCheckBox.Checked;
                this.marginPercentBox.Enabled = marginLendingCheckBox.Checked;

                this.marginAmntLbl.Enabled = marginLendingCheckBox.Checked;
                this.marginAmntBox.Enabled = marginLendingCheckBox.Checked;

                this.relatedExpsLbl.Enabled = marginLendingCheckBox.Checked;
                this.relatedExpensesBox.Enabled = marginLendingCheckBox.Checked;
            }

            decimal? gstRate = null;
            decimal? gstAmount = null;

            // GST is 10 percent of brokerage, or zero when brokerage already includes GST:
            // brokerage 10 gives 1.00, formatted to two places. gstBox has no TextChanged handler,
            // so this write does not re-enter the method.
            if (brokerageBox.Ready)
            {
                gstRate = 0.1M;

                if (this.gstCheckBox.Checked)
                {
                    gstAmount = 0M;
                }
                else
                {
                    gstAmount = brokerageBox.Value * gstRate;
                }

                gstBox.Text = ((decimal)gstAmount).ToString("N2");
            }

            
            decimal? entryCost=null;
            decimal? totalEntryCost = null;

            // Entry cost is quantity times price times multiplier. For example, 1000 shares at
            // 2.50 with multiplier 1 gives 2500.00, and 10 option contracts at 0.50 with 1000 per
            // contract gives 5000.00.
            if (quantityBox.Ready && entryPriceBox.Ready && sharesPerContractBox.Ready)
            {
                entryCost = (decimal?)quantityBox.Value * entryPriceBox.Value * (decimal?)sharesPerContractBox.Value;
                
                entryCostBox.Text = ((decimal)entryCost).ToString("N2");

                // The total comes from the model's GetTotalCost with the selected activity and
                // position, and it is shown only once all fee boxes hold valid values.
                if (brokerageBox.Ready && gstBox.Ready && otherExpensesBox.Ready)
                {
                    totalEntryCost = TransactionActivity.GetTotalCost(ActivityMap[activityBox.SelectedIndex],
                                                                       PositionMap[positionBox.SelectedIndex],
                                                                       quantityBox.Value,
                                                                       entryPriceBox.Value,
                                                                       sharesPerContractBox.Value,
                                                                       brokerageBox.Value,
                                                                       gstBox.Value,
                                                                       otherExpensesBox.Value);

                    totalEntryCostBox.Text = ((decimal)totalEntryCost).ToString("N2");
                }

                // Margin amount is entry cost times the percent over 100, so 2500 at 75 percent
                // gives 1875. It is refreshed only while margin lending is ticked.
                if (marginLendingCheckBox.Checked && marginPercentBox.Ready)
                {
                    decimal? marginAmount = null;

                    marginAmount = (decimal)entryCost * marginPercentBox.Value;
                    marginAmount = marginAmount / perHundred;

                    marginAmntBox.Text = ((decimal)marginAmount).ToString();
                }
            }
        }

        /// <summary>
        /// Runs on each type or position change. It first resets the shared defaults (multiplier 1,
        /// brokerage 10, other and related expenses 0, margin lending on at 75 percent), replacing
        /// anything typed there, then adjusts them per type. Shares and Other turn margin off.
        /// Shares and CFD disable the multiplier, which stays at 1 and still feeds the cost.
        /// Options default to 1000 per contract, and Warrants relabel the multiplier as a ratio.
        /// </summary>
        private void CaculationToChange(object sender, EventArgs e)
        {
            this.sharesPerContractBox.Enabled = true;
            this.sharesPerContractLbl.Text = "Shares/Contract:";
            this.sharesPerContractBox.Text = "1";

            this.brokerageLbl.Text = "Brokerage:";
            this.brokerageBox.Text = "10";
            this.otherExpensesBox.Text = "0";

            // Changing the checkbox fires ValidateInputs with the checkbox as sender, which
            // enables or disables the margin controls to match. For Shares it is set on here and
            // off again below.
            this.marginLendingCheckBox.Checked = true;
            this.marginPercentBox.Text = "75";

            this.relatedExpensesBox.Text = "0";


            switch (TypeMap[typeBox.SelectedIndex])
            {
                case TRANSACTION_TYPE.Shares:
                    sharesPerContractBox.Enabled = false;
                    this.marginLendingCheckBox.Checked = false;
                    break;

                case TRANSACTION_TYPE.CFD:
                    this.brokerageLbl.Text = "Commission:";
                    sharesPerContractBox.Enabled = false;
                    break;

                case TRANSACTION_TYPE.Options:
                    this.sharesPerContractBox.Text = "1000";
                    break;

                case TRANSACTION_TYPE.Warrants:
                    this.sharesPerContractLbl.Text = "Warrants Ratio:";
                    break;
                default:
                    marginLendingCheckBox.Checked = false;
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer-owned components only on an explicit Dispose, then lets the
            // Form release its own resources.
            if(disposing && components != null)
            {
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
            this.symbolLbl = new System.Windows.Forms.Label();
            this.typeLbl = new System.Windows.Forms.Label();
            this.positionLbl = new System.Windows.Forms.Label();
            this.activityLbl = new System.Windows.Forms.Label();
            this.sharesPerContractLbl = new System.Windows.Forms.Label();
            this.expiryDateLbl = new System.Windows.Forms.Label();
            this.entryDataLbl = new System.Windows.Forms.Label();
            this.quantityLbl = new System.Windows.Forms.Label();
            this.entryPriceLbl = new System.Windows.Forms.Label();
            this.entryCostLbl = new System.Windows.Forms.Label();
            this.marginAmntLbl = new System.Windows.Forms.Label();
            this.hinBox = new System.Windows.Forms.TextBox();
            this.hinLbl = new System.Windows.Forms.Label();
            this.srnBox = new System.Windows.Forms.TextBox();
            this.srnLbl = new System.Windows.Forms.Label();
            this.totalEntryCostLbl = new System.Windows.Forms.Label();
            this.otherExpensesLbl = new System.Windows.Forms.Label();
            this.brokerageLbl = new System.Windows.Forms.Label();
            this.cancelBt = new System.Windows.Forms.Button();
            this.okBt = new System.Windows.Forms.Button();
            this.typeBox = new System.Windows.Forms.ComboBox();
            this.positionBox = new System.Windows.Forms.ComboBox();
            this.activityBox = new System.Windows.Forms.ComboBox();
            this.expiryDateBox = new System.Windows.Forms.DateTimePicker();
            this.entryDateBox = new System.Windows.Forms.DateTimePicker();
            this.mainGroup = new System.Windows.Forms.GroupBox();
            this.tradeNoteLbl = new System.Windows.Forms.Label();
            this.tradeNoteTb = new System.Windows.Forms.TextBox();
            this.marginPercentLbl = new System.Windows.Forms.Label();
            this.exchangeBox = new System.Windows.Forms.TextBox();
            this.exchangeLbl = new System.Windows.Forms.Label();
            this.gstLbl = new System.Windows.Forms.Label();
            this.marginLendingCheckBox = new System.Windows.Forms.CheckBox();
            this.statementNoBox = new System.Windows.Forms.TextBox();
            this.statementNoLbl = new System.Windows.Forms.Label();
            this.relatedExpensesBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.relatedExpsLbl = new System.Windows.Forms.Label();
            this.gstCheckBox = new System.Windows.Forms.CheckBox();
            this.marginAmntBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.marginPercentBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.totalEntryCostBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.otherExpensesBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.gstBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.brokerageBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.entryCostBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.entryPriceBox = new BelbeNix.Common.Controls.DecimalTextBox();
            this.quantityBox = new BelbeNix.Common.Controls.Int32TextBox();
            this.sharesPerContractBox = new BelbeNix.Common.Controls.Int32TextBox();
            this.symbolBox = new BelbeNix.Common.Controls.StringTextBox();
            this.mainGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // symbolLbl
            // 
            this.symbolLbl.AutoSize = true;
            this.symbolLbl.Location = new System.Drawing.Point(22, 44);
            this.symbolLbl.Name = "symbolLbl";
            this.symbolLbl.Size = new System.Drawing.Size(44, 13);
            this.symbolLbl.TabIndex = 0;
            this.symbolLbl.Text = "Symbol:";
            // 
            // typeLbl
            // 
            this.typeLbl.AutoSize = true;
            this.typeLbl.Location = new System.Drawing.Point(248, 44);
            this.typeLbl.Name = "typeLbl";
            this.typeLbl.Size = new System.Drawing.Size(34, 13);
            this.typeLbl.TabIndex = 4;
            this.typeLbl.Text = "Type:";
            // 
            // positionLbl
            // 
            this.positionLbl.AutoSize = true;
            this.positionLbl.Location = new System.Drawing.Point(250, 70);
            this.positionLbl.Name = "positionLbl";
            this.positionLbl.Size = new System.Drawing.Size(47, 13);
            this.positionLbl.TabIndex = 6;
            this.positionLbl.Text = "Position:";
            // 
            // activityLbl
            // 
            this.activityLbl.AutoSize = true;
            this.activityLbl.Location = new System.Drawing.Point(22, 185);
            this.activityLbl.Name = "activityLbl";
            this.activityLbl.Size = new System.Drawing.Size(44, 13);
            this.activityLbl.TabIndex = 8;
            this.activityLbl.Text = "Activity:";
            // 
            // sharesPerContractLbl
            // 
            this.sharesPerContractLbl.AutoSize = true;
            this.sharesPerContractLbl.Location = new System.Drawing.Point(250, 92);
            this.sharesPerContractLbl.Name = "sharesPerContractLbl";
            this.sharesPerContractLbl.Size = new System.Drawing.Size(88, 13);
            this.sharesPerContractLbl.TabIndex = 12;
            this.sharesPerContractLbl.Text = "Shares/Contract:";
            // 
            // expiryDateLbl
            // 
            this.expiryDateLbl.AutoSize = true;
            this.expiryDateLbl.Location = new System.Drawing.Point(250, 116);
            this.expiryDateLbl.Name = "expiryDateLbl";
            this.expiryDateLbl.Size = new System.Drawing.Size(64, 13);
            this.expiryDateLbl.TabIndex = 14;
            this.expiryDateLbl.Text = "Expiry Date:";
            // 
            // entryDataLbl
            // 
            this.entryDataLbl.AutoSize = true;
            this.entryDataLbl.Location = new System.Drawing.Point(22, 162);
            this.entryDataLbl.Name = "entryDataLbl";
            this.entryDataLbl.Size = new System.Drawing.Size(60, 13);
            this.entryDataLbl.TabIndex = 16;
            this.entryDataLbl.Text = "Entry Date:";
            // 
            // quantityLbl
            // 
            this.quantityLbl.AutoSize = true;
            this.quantityLbl.Location = new System.Drawing.Point(22, 92);
            this.quantityLbl.Name = "quantityLbl";
            this.quantityLbl.Size = new System.Drawing.Size(49, 13);
            this.quantityLbl.TabIndex = 18;
            this.quantityLbl.Text = "Quantity:";
            // 
            // entryPriceLbl
            // 
            this.entryPriceLbl.AutoSize = true;
            this.entryPriceLbl.Location = new System.Drawing.Point(22, 115);
            this.entryPriceLbl.Name = "entryPriceLbl";
            this.entryPriceLbl.Size = new System.Drawing.Size(61, 13);
            this.entryPriceLbl.TabIndex = 20;
            this.entryPriceLbl.Text = "Entry Price:";
            // 
            // entryCostLbl
            // 
            this.entryCostLbl.AutoSize = true;
            this.entryCostLbl.Location = new System.Drawing.Point(22, 138);
            this.entryCostLbl.Name = "entryCostLbl";
            this.entryCostLbl.Size = new System.Drawing.Size(58, 13);
            this.entryCostLbl.TabIndex = 22;
            this.entryCostLbl.Text = "Entry Cost:";
            // 
            // marginAmntLbl
            // 
            this.marginAmntLbl.AutoSize = true;
            this.marginAmntLbl.Location = new System.Drawing.Point(250, 228);
            this.marginAmntLbl.Name = "marginAmntLbl";
            this.marginAmntLbl.Size = new System.Drawing.Size(75, 13);
            this.marginAmntLbl.TabIndex = 40;
            this.marginAmntLbl.Text = "Margin Amont:";
            // 
            // hinBox
            // 
            this.hinBox.Location = new System.Drawing.Point(345, 346);
            this.hinBox.Name = "hinBox";
            this.hinBox.Size = new System.Drawing.Size(88, 20);
            this.hinBox.TabIndex = 21;
            // 
            // hinLbl
            // 
            this.hinLbl.AutoSize = true;
            this.hinLbl.Location = new System.Drawing.Point(250, 349);
            this.hinLbl.Name = "hinLbl";
            this.hinLbl.Size = new System.Drawing.Size(35, 13);
            this.hinLbl.TabIndex = 36;
            this.hinLbl.Text = "H.I.N:";
            // 
            // srnBox
            // 
            this.srnBox.Location = new System.Drawing.Point(345, 323);
            this.srnBox.Name = "srnBox";
            this.srnBox.Size = new System.Drawing.Size(88, 20);
            this.srnBox.TabIndex = 20;
            // 
            // srnLbl
            // 
            this.srnLbl.AutoSize = true;
            this.srnLbl.Location = new System.Drawing.Point(250, 326);
            this.srnLbl.Name = "srnLbl";
            this.srnLbl.Size = new System.Drawing.Size(39, 13);
            this.srnLbl.TabIndex = 34;
            this.srnLbl.Text = "S.R.N:";
            // 
            // totalEntryCostLbl
            // 
            this.totalEntryCostLbl.AutoSize = true;
            this.totalEntryCostLbl.Location = new System.Drawing.Point(22, 350);
            this.totalEntryCostLbl.Name = "totalEntryCostLbl";
            this.totalEntryCostLbl.Size = new System.Drawing.Size(85, 13);
            this.totalEntryCostLbl.TabIndex = 32;
            this.totalEntryCostLbl.Text = "Total Entry Cost:";
            // 
            // otherExpensesLbl
            // 
            this.otherExpensesLbl.AutoSize = true;
            this.otherExpensesLbl.Location = new System.Drawing.Point(22, 303);
            this.otherExpensesLbl.Name = "otherExpensesLbl";
            this.otherExpensesLbl.Size = new System.Drawing.Size(85, 13);
            this.otherExpensesLbl.TabIndex = 30;
            this.otherExpensesLbl.Text = "Other Expenses:";
            this.otherExpensesLbl.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // brokerageLbl
            // 
            this.brokerageLbl.AutoSize = true;
            this.brokerageLbl.Location = new System.Drawing.Point(22, 228);
            this.brokerageLbl.Name = "brokerageLbl";
            this.brokerageLbl.Size = new System.Drawing.Size(59, 13);
            this.brokerageLbl.TabIndex = 24;
            this.brokerageLbl.Text = "Brokerage:";
            // 
            // cancelBt
            // 
            this.cancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBt.Location = new System.Drawing.Point(384, 475);
            this.cancelBt.Name = "cancelBt";
            this.cancelBt.Size = new System.Drawing.Size(75, 23);
            this.cancelBt.TabIndex = 44;
            this.cancelBt.Text = "Cancel";
            this.cancelBt.UseVisualStyleBackColor = true;
            this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
            // 
            // okBt
            // 
            this.okBt.Enabled = false;
            this.okBt.Location = new System.Drawing.Point(303, 475);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(75, 23);
            this.okBt.TabIndex = 45;
            this.okBt.Text = "OK";
            this.okBt.UseVisualStyleBackColor = true;
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // typeBox
            // 
            this.typeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeBox.FormattingEnabled = true;
            this.typeBox.Items.AddRange(new object[] {
            "Shares",
            "Options",
            "Warrants",
            "CFD",
            "Other"});
            this.typeBox.Location = new System.Drawing.Point(345, 41);
            this.typeBox.Name = "typeBox";
            this.typeBox.Size = new System.Drawing.Size(88, 21);
            this.typeBox.TabIndex = 12;
            this.typeBox.SelectedIndexChanged += new System.EventHandler(this.CaculationToChange);
            this.typeBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // positionBox
            // 
            this.positionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.positionBox.FormattingEnabled = true;
            this.positionBox.Items.AddRange(new object[] {
            "Long",
            "Short"});
            this.positionBox.Location = new System.Drawing.Point(345, 65);
            this.positionBox.Name = "positionBox";
            this.positionBox.Size = new System.Drawing.Size(88, 21);
            this.positionBox.TabIndex = 13;
            this.positionBox.SelectedIndexChanged += new System.EventHandler(this.CaculationToChange);
            this.positionBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // activityBox
            // 
            this.activityBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.activityBox.FormattingEnabled = true;
            this.activityBox.Items.AddRange(new object[] {
            "Enter",
            "Dividend Reinvestment",
            "Bonus Issue",
            "Rights Issue"});
            this.activityBox.Location = new System.Drawing.Point(129, 182);
            this.activityBox.Name = "activityBox";
            this.activityBox.Size = new System.Drawing.Size(88, 21);
            this.activityBox.TabIndex = 6;
            // 
            // expiryDateBox
            // 
            this.expiryDateBox.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.expiryDateBox.Location = new System.Drawing.Point(345, 112);
            this.expiryDateBox.Name = "expiryDateBox";
            this.expiryDateBox.Size = new System.Drawing.Size(88, 20);
            this.expiryDateBox.TabIndex = 15;
            // 
            // entryDateBox
            // 
            this.entryDateBox.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.entryDateBox.Location = new System.Drawing.Point(129, 158);
            this.entryDateBox.Name = "entryDateBox";
            this.entryDateBox.Size = new System.Drawing.Size(88, 20);
            this.entryDateBox.TabIndex = 5;
            // 
            // mainGroup
            // 
            this.mainGroup.Controls.Add(this.tradeNoteLbl);
            this.mainGroup.Controls.Add(this.tradeNoteTb);
            this.mainGroup.Controls.Add(this.marginPercentLbl);
            this.mainGroup.Controls.Add(this.exchangeBox);
            this.mainGroup.Controls.Add(this.exchangeLbl);
            this.mainGroup.Controls.Add(this.gstLbl);
            this.mainGroup.Controls.Add(this.marginLendingCheckBox);
            this.mainGroup.Controls.Add(this.statementNoBox);
            this.mainGroup.Controls.Add(this.statementNoLbl);
            this.mainGroup.Controls.Add(this.relatedExpensesBox);
            this.mainGroup.Controls.Add(this.relatedExpsLbl);
            this.mainGroup.Controls.Add(this.gstCheckBox);
            this.mainGroup.Controls.Add(this.entryDateBox);
            this.mainGroup.Controls.Add(this.expiryDateBox);
            this.mainGroup.Controls.Add(this.activityBox);
            this.mainGroup.Controls.Add(this.positionBox);
            this.mainGroup.Controls.Add(this.typeBox);
            this.mainGroup.Controls.Add(this.marginAmntBox);
            this.mainGroup.Controls.Add(this.marginAmntLbl);
            this.mainGroup.Controls.Add(this.marginPercentBox);
            this.mainGroup.Controls.Add(this.hinBox);
            this.mainGroup.Controls.Add(this.hinLbl);
            this.mainGroup.Controls.Add(this.srnBox);
            this.mainGroup.Controls.Add(this.srnLbl);
            this.mainGroup.Controls.Add(this.totalEntryCostBox);
            this.mainGroup.Controls.Add(this.totalEntryCostLbl);
            this.mainGroup.Controls.Add(this.otherExpensesBox);
            this.mainGroup.Controls.Add(this.otherExpensesLbl);
            this.mainGroup.Controls.Add(this.gstBox);
            this.mainGroup.Controls.Add(this.brokerageBox);
            this.mainGroup.Controls.Add(this.brokerageLbl);
            this.mainGroup.Controls.Add(this.entryCostBox);
            this.mainGroup.Controls.Add(this.entryCostLbl);
            this.mainGroup.Controls.Add(this.entryPriceBox);
            this.mainGroup.Controls.Add(this.entryPriceLbl);
            this.mainGroup.Controls.Add(this.quantityBox);
            this.mainGroup.Controls.Add(this.quantityLbl);
            this.mainGroup.Controls.Add(this.entryDataLbl);
            this.mainGroup.Controls.Add(this.expiryDateLbl);
            this.mainGroup.Controls.Add(this.sharesPerContractBox);
            this.mainGroup.Controls.Add(this.sharesPerContractLbl);
            this.mainGroup.Controls.Add(this.activityLbl);
            this.mainGroup.Controls.Add(this.positionLbl);
            this.mainGroup.Controls.Add(this.typeLbl);
            this.mainGroup.Controls.Add(this.symbolBox);
            this.mainGroup.Controls.Add(this.symbolLbl);
            this.mainGroup.Location = new System.Drawing.Point(10, 9);
            this.mainGroup.Name = "mainGroup";
            this.mainGroup.Size = new System.Drawing.Size(452, 454);
            this.mainGroup.TabIndex = 56;
            this.mainGroup.TabStop = false;
            this.mainGroup.Text = "Transaction";
            // 
            // tradeNoteLbl
            // 
            this.tradeNoteLbl.AutoSize = true;
            this.tradeNoteLbl.Location = new System.Drawing.Point(22, 386);
            this.tradeNoteLbl.Name = "tradeNoteLbl";
            this.tradeNoteLbl.Size = new System.Drawing.Size(64, 13);
            this.tradeNoteLbl.TabIndex = 66;
            this.tradeNoteLbl.Text = "Trade Note:";
            // 
            // tradeNoteTb
            // 
            this.tradeNoteTb.Location = new System.Drawing.Point(129, 383);
            this.tradeNoteTb.Multiline = true;
            this.tradeNoteTb.Name = "tradeNoteTb";
            this.tradeNoteTb.Size = new System.Drawing.Size(304, 53);
            this.tradeNoteTb.TabIndex = 65;
            // 
            // marginPercentLbl
            // 
            this.marginPercentLbl.AutoSize = true;
            this.marginPercentLbl.Location = new System.Drawing.Point(250, 205);
            this.marginPercentLbl.Name = "marginPercentLbl";
            this.marginPercentLbl.Size = new System.Drawing.Size(53, 13);
            this.marginPercentLbl.TabIndex = 64;
            this.marginPercentLbl.Text = "Margin %:";
            // 
            // exchangeBox
            // 
            this.exchangeBox.Location = new System.Drawing.Point(345, 135);
            this.exchangeBox.Name = "exchangeBox";
            this.exchangeBox.ReadOnly = true;
            this.exchangeBox.Size = new System.Drawing.Size(88, 20);
            this.exchangeBox.TabIndex = 62;
            this.exchangeBox.Text = "ASX";
            // 
            // exchangeLbl
            // 
            this.exchangeLbl.AutoSize = true;
            this.exchangeLbl.Location = new System.Drawing.Point(250, 138);
            this.exchangeLbl.Name = "exchangeLbl";
            this.exchangeLbl.Size = new System.Drawing.Size(58, 13);
            this.exchangeLbl.TabIndex = 63;
            this.exchangeLbl.Text = "Exchange:";
            // 
            // gstLbl
            // 
            this.gstLbl.AutoSize = true;
            this.gstLbl.Location = new System.Drawing.Point(22, 280);
            this.gstLbl.Name = "gstLbl";
            this.gstLbl.Size = new System.Drawing.Size(32, 13);
            this.gstLbl.TabIndex = 61;
            this.gstLbl.Text = "GST:";
            // 
            // marginLendingCheckBox
            // 
            this.marginLendingCheckBox.AutoSize = true;
            this.marginLendingCheckBox.Checked = true;
            this.marginLendingCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.marginLendingCheckBox.Location = new System.Drawing.Point(253, 179);
            this.marginLendingCheckBox.Name = "marginLendingCheckBox";
            this.marginLendingCheckBox.Size = new System.Drawing.Size(99, 17);
            this.marginLendingCheckBox.TabIndex = 60;
            this.marginLendingCheckBox.Text = "Margin Lending";
            this.marginLendingCheckBox.UseVisualStyleBackColor = true;
            this.marginLendingCheckBox.CheckedChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // statementNoBox
            // 
            this.statementNoBox.Location = new System.Drawing.Point(345, 300);
            this.statementNoBox.Name = "statementNoBox";
            this.statementNoBox.Size = new System.Drawing.Size(88, 20);
            this.statementNoBox.TabIndex = 19;
            // 
            // statementNoLbl
            // 
            this.statementNoLbl.AutoSize = true;
            this.statementNoLbl.Location = new System.Drawing.Point(250, 303);
            this.statementNoLbl.Name = "statementNoLbl";
            this.statementNoLbl.Size = new System.Drawing.Size(98, 13);
            this.statementNoLbl.TabIndex = 58;
            this.statementNoLbl.Text = "Statement Number:";
            // 
            // relatedExpensesBox
            // 
            this.relatedExpensesBox.BackColor = System.Drawing.Color.PowderBlue;
            this.relatedExpensesBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.relatedExpensesBox.Location = new System.Drawing.Point(345, 248);
            this.relatedExpensesBox.MaxLength = 7;
            this.relatedExpensesBox.Name = "relatedExpensesBox";
            this.relatedExpensesBox.Size = new System.Drawing.Size(88, 20);
            this.relatedExpensesBox.TabIndex = 18;
            this.relatedExpensesBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // relatedExpsLbl
            // 
            this.relatedExpsLbl.AutoSize = true;
            this.relatedExpsLbl.Location = new System.Drawing.Point(250, 251);
            this.relatedExpsLbl.Name = "relatedExpsLbl";
            this.relatedExpsLbl.Size = new System.Drawing.Size(96, 13);
            this.relatedExpsLbl.TabIndex = 56;
            this.relatedExpsLbl.Text = "Related Expenses:";
            // 
            // gstCheckBox
            // 
            this.gstCheckBox.AutoSize = true;
            this.gstCheckBox.Location = new System.Drawing.Point(44, 251);
            this.gstCheckBox.Name = "gstCheckBox";
            this.gstCheckBox.Size = new System.Drawing.Size(94, 17);
            this.gstCheckBox.TabIndex = 8;
            this.gstCheckBox.Text = "Includes GST:";
            this.gstCheckBox.UseVisualStyleBackColor = true;
            this.gstCheckBox.CheckedChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // marginAmntBox
            // 
            this.marginAmntBox.BackColor = System.Drawing.SystemColors.Control;
            this.marginAmntBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.marginAmntBox.Location = new System.Drawing.Point(345, 225);
            this.marginAmntBox.Name = "marginAmntBox";
            this.marginAmntBox.ReadOnly = true;
            this.marginAmntBox.Size = new System.Drawing.Size(88, 20);
            this.marginAmntBox.TabIndex = 17;
            // 
            // marginPercentBox
            // 
            this.marginPercentBox.BackColor = System.Drawing.Color.PowderBlue;
            this.marginPercentBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.marginPercentBox.Location = new System.Drawing.Point(345, 202);
            this.marginPercentBox.MaxLength = 7;
            this.marginPercentBox.Name = "marginPercentBox";
            this.marginPercentBox.Size = new System.Drawing.Size(88, 20);
            this.marginPercentBox.TabIndex = 16;
            this.marginPercentBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // totalEntryCostBox
            // 
            this.totalEntryCostBox.BackColor = System.Drawing.SystemColors.Control;
            this.totalEntryCostBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.totalEntryCostBox.Location = new System.Drawing.Point(129, 347);
            this.totalEntryCostBox.Name = "totalEntryCostBox";
            this.totalEntryCostBox.ReadOnly = true;
            this.totalEntryCostBox.Size = new System.Drawing.Size(88, 20);
            this.totalEntryCostBox.TabIndex = 11;
            // 
            // otherExpensesBox
            // 
            this.otherExpensesBox.BackColor = System.Drawing.Color.PowderBlue;
            this.otherExpensesBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.otherExpensesBox.Location = new System.Drawing.Point(129, 300);
            this.otherExpensesBox.MaxLength = 7;
            this.otherExpensesBox.Name = "otherExpensesBox";
            this.otherExpensesBox.Size = new System.Drawing.Size(88, 20);
            this.otherExpensesBox.TabIndex = 10;
            this.otherExpensesBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // gstBox
            // 
            this.gstBox.BackColor = System.Drawing.SystemColors.Control;
            this.gstBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.gstBox.Location = new System.Drawing.Point(129, 277);
            this.gstBox.MaxLength = 7;
            this.gstBox.Name = "gstBox";
            this.gstBox.ReadOnly = true;
            this.gstBox.Size = new System.Drawing.Size(88, 20);
            this.gstBox.TabIndex = 9;
            // 
            // brokerageBox
            // 
            this.brokerageBox.BackColor = System.Drawing.Color.PowderBlue;
            this.brokerageBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.brokerageBox.Location = new System.Drawing.Point(129, 228);
            this.brokerageBox.MaxLength = 7;
            this.brokerageBox.Name = "brokerageBox";
            this.brokerageBox.Size = new System.Drawing.Size(88, 20);
            this.brokerageBox.TabIndex = 7;
            this.brokerageBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // entryCostBox
            // 
            this.entryCostBox.BackColor = System.Drawing.SystemColors.Control;
            this.entryCostBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.entryCostBox.Location = new System.Drawing.Point(129, 135);
            this.entryCostBox.Name = "entryCostBox";
            this.entryCostBox.ReadOnly = true;
            this.entryCostBox.Size = new System.Drawing.Size(88, 20);
            this.entryCostBox.TabIndex = 4;
            // 
            // entryPriceBox
            // 
            this.entryPriceBox.BackColor = System.Drawing.Color.PowderBlue;
            this.entryPriceBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.entryPriceBox.Location = new System.Drawing.Point(129, 112);
            this.entryPriceBox.MaxLength = 7;
            this.entryPriceBox.Name = "entryPriceBox";
            this.entryPriceBox.Size = new System.Drawing.Size(88, 20);
            this.entryPriceBox.TabIndex = 3;
            this.entryPriceBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // quantityBox
            // 
            this.quantityBox.BackColor = System.Drawing.Color.PowderBlue;
            this.quantityBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.quantityBox.Location = new System.Drawing.Point(129, 89);
            this.quantityBox.MaxLength = 7;
            this.quantityBox.Name = "quantityBox";
            this.quantityBox.Size = new System.Drawing.Size(88, 20);
            this.quantityBox.TabIndex = 2;
            this.quantityBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // sharesPerContractBox
            // 
            this.sharesPerContractBox.BackColor = System.Drawing.Color.PowderBlue;
            this.sharesPerContractBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.sharesPerContractBox.Location = new System.Drawing.Point(345, 89);
            this.sharesPerContractBox.MaxLength = 7;
            this.sharesPerContractBox.Name = "sharesPerContractBox";
            this.sharesPerContractBox.Size = new System.Drawing.Size(88, 20);
            this.sharesPerContractBox.TabIndex = 14;
            this.sharesPerContractBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // symbolBox
            // 
            this.symbolBox.BackColor = System.Drawing.Color.PowderBlue;
            this.symbolBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.symbolBox.DefaultInvalidInputBankColor = System.Drawing.Color.PowderBlue;
            this.symbolBox.Location = new System.Drawing.Point(129, 41);
            this.symbolBox.Name = "symbolBox";
            this.symbolBox.Size = new System.Drawing.Size(88, 20);
            this.symbolBox.TabIndex = 1;
            this.symbolBox.TextChanged += new System.EventHandler(this.ValidateInputs);
            // 
            // EnterTransactionDialog
            // 
            this.AcceptButton = this.okBt;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBt;
            this.ClientSize = new System.Drawing.Size(471, 510);
            this.Controls.Add(this.mainGroup);
            this.Controls.Add(this.okBt);
            this.Controls.Add(this.cancelBt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterTransactionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transaction Details";
            this.mainGroup.ResumeLayout(false);
            this.mainGroup.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
