/*
 * Turns a set of trade inputs into risk, return, margin and interest figures, and updates them
 * live as the user edits. Picking a trade type from the dropdown first stores the current inputs
 * for the old type. It then resets the controls, enables or disables them for the new type, fills
 * in that type's defaults and restores anything saved for it. Every edit to an input box or
 * calculation radio button runs ValidateInputText, which gates the stop-loss and quantity boxes on
 * earlier inputs, builds the matching BaseTradePlan, shows its outputs, and enables OK/Apply only
 * when every enabled input parses. Typing a symbol looks up its last price through the injected
 * services, Apply hands selected values to ApplyEvent subscribers, and Print sends a screen
 * capture of the form to the printer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelbeNix.BullCharts.Common;
using System.Drawing.Printing;
using TradePlanner.Core.Model;
using TradePlanner.Core.Type;
using BelbeNix.Controls;

namespace TradePlanner.Core.View
{
    /// <summary>
    /// Closing the form only hides it (see OnClosing), so one instance keeps its saved per-type
    /// inputs across showings.
    /// </summary>
    public class TradeCalculator : System.Windows.Forms.Form
	{
        
        /// <summary>
        /// The nine editable numeric inputs. AllInputsReady checks the enabled ones, and the
        /// dropdown handler recolors all of them after each switch.
        /// </summary>
        TextBox[] inputBoxes;
        /// <summary>
        /// The fourteen result boxes that ShowOutputValues fills. InitCommon passes them to
        /// GdiHelper.SetReadOnlyTextBoxes on every trade type switch.
        /// </summary>
        TextBox[] readOnlyBoxes;

        public delegate void TradeCalculatorEventHandler(object sender, TradeCalculatorEventArgs args);
        /// <summary>
        /// Raised by Apply, from both the Apply and OK buttons, carrying target, stop loss, entry,
        /// break even and symbol. Nothing is raised when no handler is attached.
        /// </summary>
        public event TradeCalculatorEventHandler ApplyEvent;


        /// <summary>
        /// When true, the ratio box shows the reciprocal of the plan's RiskRewardRatio and the
        /// label reads Reward/Risk. RiskRewardPictureBox_Click flips it, and the ratio tooltip text
        /// follows it too.
        /// </summary>
        bool rewardRisk = true;
        /// <summary>
        /// One ToolTip shared by the three hover handlers, which reset its delays and text on each
        /// hover.
        /// </summary>
        ToolTip toolTip = new ToolTip();

        private System.Windows.Forms.TabControl mainTabCtrl;
        private System.Windows.Forms.TabPage notesPage;
        private System.Windows.Forms.TabPage stylePage;
        private System.Windows.Forms.TabPage alertPage;
        private System.Windows.Forms.ComboBox tradeTypeDropDownList;
        private System.Windows.Forms.Label tradeTypeLbl;
        private System.Windows.Forms.Label symbolLbl;
        private System.Windows.Forms.Label lastPriceLbl;
        private System.Windows.Forms.Label entryLbl;
        private System.Windows.Forms.Label targetLbl;
        private System.Windows.Forms.Label quantityLbl;
        private System.Windows.Forms.Label commissionLbl;
        private System.Windows.Forms.Label timeInMarketLbl;
        private System.Windows.Forms.Label marginPercentLbl;
        private System.Windows.Forms.Label interestRateLbl;
        private System.Windows.Forms.TextBox symbolBox;
        private System.Windows.Forms.TextBox lastPriceBox;
        private System.Windows.Forms.TextBox targetBox;
        private System.Windows.Forms.TextBox sharesPerContractBox;
        private System.Windows.Forms.TextBox stopLossPriceBox;
        private System.Windows.Forms.TextBox commissionBox;
        private System.Windows.Forms.TextBox timeInMarketBox;
        private System.Windows.Forms.TextBox marginPercentBox;
        private System.Windows.Forms.TextBox interestRateBox;
        private System.Windows.Forms.Label sharesPerContractLbl;
        private BelbeNix.Controls.HRLabel feesHrLbl;
        private BelbeNix.Controls.HRLabel OtherHrLbl;
        private BelbeNix.Controls.HRLabel marginHrLbl;
        private System.Windows.Forms.Label targetPriceLbl;
        private System.Windows.Forms.Label stopLossPriceLbl;
        private System.Windows.Forms.Label riskRewardRatioLbl;
        private System.Windows.Forms.Label initialPercentRiskLbl;
        private System.Windows.Forms.Label initialDollarRiskLbl;
        private System.Windows.Forms.Label totalEntryCostLbl;
        private System.Windows.Forms.Label breakEvenLbl;
        private System.Windows.Forms.Label requiredDollarIncreaseOnEntryLbl;
        private System.Windows.Forms.Label requiredPercentIncreaseOnEntryLbl;
        private System.Windows.Forms.Label profitLbl;
        private System.Windows.Forms.Label returnLbl;
        private System.Windows.Forms.Label marginRequiredLbl;
        private System.Windows.Forms.TextBox targetPriceBox;
        private System.Windows.Forms.TextBox riskRewardRatioBox;
        private System.Windows.Forms.TextBox initialPercentRiskBox;
        private System.Windows.Forms.TextBox initialDollarRiskBox;
        private System.Windows.Forms.TextBox totalEntryCostBox;
        private System.Windows.Forms.TextBox breakEvenBox;
        private System.Windows.Forms.TextBox requiredPercentIncreaseOnEntryBox;
        private System.Windows.Forms.TextBox requiredDollarIncreaseOnEntryBox;
        private System.Windows.Forms.TextBox profitBox;
        private System.Windows.Forms.TextBox returnBox;
        private System.Windows.Forms.TextBox marginRequiredBox;
        private BelbeNix.Controls.HRLabel marginRstHrLbl;
        private BelbeNix.Controls.HRLabel returnRstHrLbl;
        private BelbeNix.Controls.HRLabel riskManagementRstHrLbl;
        private BelbeNix.Controls.HRLabel interestRstHrLbl;
        private System.Windows.Forms.Button clearBt;
        private System.Windows.Forms.Button okBt;
        private System.Windows.Forms.Button cancelBt;
        private System.Windows.Forms.Button applyBt;
        private System.Windows.Forms.Button defaultBt;
        private System.Windows.Forms.TextBox entryBox;
        private System.Windows.Forms.TextBox quantityBox;
        private System.Windows.Forms.TextBox annualisedReturnBox;
        private System.Windows.Forms.TextBox dailyInterestPerShareBox;
        private System.Windows.Forms.TextBox totalInterestNDaysBox;
        private System.Windows.Forms.Label dailyInterestPerShareLbl;
        private System.Windows.Forms.Label totalInterestNDaysLbl;
        private System.Windows.Forms.Label annualisedReturnLbl;
        private System.Windows.Forms.RadioButton priceRadioBt;
        private System.Windows.Forms.RadioButton profitRadioBt;
        private System.Windows.Forms.RadioButton returnRadioBt;
        private BelbeNix.Controls.HRLabel hrLabel1;
        private TabPage planPage;
        private Label inputsValidationLbl;
        private GroupBox resultsGroupBox;
        private GroupBox tradeDetailsGroupBox;
        private PictureBox quantityCalculatorPictureBox;
        private PictureBox stopLossCalculatorPictureBox;
        /// <summary>
        /// Lookup services used by GetLastPrice. Only SetDataSourceParameters sets them, so it must
        /// run before a symbol is typed or set.
        /// </summary>
        private IDataSource _dataSource;
        private ISecurityInfoProvider _securityInfoProvider;

        private Button printBt;
        private PictureBox RiskRewardPictureBox;

        /// <summary>
        /// Prints the bitmap left in memoryImage by CaptureScreen; its PrintPage handler is
        /// attached in the constructor.
        /// </summary>
        PrintDocument printDocument = new PrintDocument();
        private bool bDelayed = false;
        private const int cDelayInMilliseconds = 300; 
        private IUniqueIdProvider _idProvider;
        private System.ComponentModel.Container components = null;



        /// <summary>
        /// Stores the services the symbol lookup depends on. Call it after construction and before
        /// SetCurrentSymbol or any typing in the symbol box.
        /// </summary>
        public void SetDataSourceParameters(
            IDataSource dataSource,
            ISecurityInfoProvider securityInfoProvider,
            IUniqueIdProvider idProvider)
        {
            _dataSource = dataSource;
            _securityInfoProvider = securityInfoProvider;
            _idProvider = idProvider;

        }
        /// <summary>
        /// Assigning the text raises the symbol box's TextChanged, so this also triggers a
        /// last-price lookup through GetLastPrice.
        /// </summary>
        public void SetCurrentSymbol(string symbol)
        {
            symbolBox.Text = symbol;
        }


        /// <summary>
        /// Track the dropdown selection so the change handler knows which trade type's inputs to
        /// save before the controls are reset.
        /// </summary>
        int currentIndex;
        int previousIndex;
        /// <summary>
        /// One saved input set per trade type index, created lazily by SaveInputs. An empty slot
        /// means that type has never been switched away from, so only its defaults appear.
        /// </summary>
        BaseTradePlan[] savedInputsLookup = new BaseTradePlan[Constants.C_TRADE_PLAN_COUNT];

        /// <summary>
        /// Controls are built first because DefineInputBoxes and DefineReadOnlyBoxes copy
        /// references to controls that InitializeComponent creates.
        /// </summary>
        public TradeCalculator()
		{
			InitializeComponent();

            DefineInputBoxes();
            DefineReadOnlyBoxes();
            this.printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);

            // rewardRisk starts true, so the designer's Risk/Reward caption is replaced with
            // Reward/Risk here.
            if (rewardRisk)
                riskRewardRatioLbl.Text = "Reward/Risk Ratio:";
            else
                riskRewardRatioLbl.Text = "Risk/Reward Ratio:";

            // Removing from the highest index down keeps the lower indices valid. Pages were added
            // as Plan, Style, Alerts, Notes, so removing 3, 2 and 1 drops Notes, Alerts and Style
            // and leaves only Plan.
            this.mainTabCtrl.TabPages.RemoveAt(3);
            this.mainTabCtrl.TabPages.RemoveAt(2);
            this.mainTabCtrl.TabPages.RemoveAt(1);


        }



        /// <summary>
        /// Cancelling the close and hiding instead keeps this instance and its saved inputs alive.
        /// As a result, Close in the OK and Cancel handlers only hides the window.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

		/// <summary>
		/// The designer component container is disposed only on the disposing path, before the base
		/// Form cleanup.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-built layout. This wiring routes every input TextChanged and radio
		/// CheckedChanged to ValidateInputText, symbol edits to symbolBox_TextChanged, and hovers
		/// to the tooltip handlers. OK and Apply start disabled, and Price starts as the checked
		/// radio button.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeCalculator));
            mainTabCtrl = new System.Windows.Forms.TabControl();
            planPage = new TabPage();
            printBt = new Button();
            inputsValidationLbl = new Label();
            clearBt = new System.Windows.Forms.Button();
            resultsGroupBox = new GroupBox();
            returnBox = new System.Windows.Forms.TextBox();
            totalEntryCostBox = new System.Windows.Forms.TextBox();
            riskManagementRstHrLbl = new BelbeNix.Controls.HRLabel();
            breakEvenBox = new System.Windows.Forms.TextBox();
            initialPercentRiskBox = new System.Windows.Forms.TextBox();
            returnLbl = new System.Windows.Forms.Label();
            initialDollarRiskLbl = new System.Windows.Forms.Label();
            requiredDollarIncreaseOnEntryLbl = new System.Windows.Forms.Label();
            totalEntryCostLbl = new System.Windows.Forms.Label();
            targetPriceBox = new System.Windows.Forms.TextBox();
            profitBox = new System.Windows.Forms.TextBox();
            totalInterestNDaysBox = new System.Windows.Forms.TextBox();
            riskRewardRatioBox = new System.Windows.Forms.TextBox();
            totalInterestNDaysLbl = new System.Windows.Forms.Label();
            riskRewardRatioLbl = new System.Windows.Forms.Label();
            dailyInterestPerShareBox = new System.Windows.Forms.TextBox();
            profitLbl = new System.Windows.Forms.Label();
            dailyInterestPerShareLbl = new System.Windows.Forms.Label();
            initialDollarRiskBox = new System.Windows.Forms.TextBox();
            interestRstHrLbl = new BelbeNix.Controls.HRLabel();
            marginRequiredBox = new System.Windows.Forms.TextBox();
            initialPercentRiskLbl = new System.Windows.Forms.Label();
            marginRequiredLbl = new System.Windows.Forms.Label();
            returnRstHrLbl = new BelbeNix.Controls.HRLabel();
            marginRstHrLbl = new BelbeNix.Controls.HRLabel();
            annualisedReturnBox = new System.Windows.Forms.TextBox();
            requiredPercentIncreaseOnEntryBox = new System.Windows.Forms.TextBox();
            breakEvenLbl = new System.Windows.Forms.Label();
            targetPriceLbl = new System.Windows.Forms.Label();
            annualisedReturnLbl = new System.Windows.Forms.Label();
            requiredDollarIncreaseOnEntryBox = new System.Windows.Forms.TextBox();
            requiredPercentIncreaseOnEntryLbl = new System.Windows.Forms.Label();
            tradeDetailsGroupBox = new GroupBox();
            quantityCalculatorPictureBox = new PictureBox();
            stopLossCalculatorPictureBox = new PictureBox();
            hrLabel1 = new BelbeNix.Controls.HRLabel();
            profitRadioBt = new System.Windows.Forms.RadioButton();
            timeInMarketLbl = new System.Windows.Forms.Label();
            timeInMarketBox = new System.Windows.Forms.TextBox();
            OtherHrLbl = new BelbeNix.Controls.HRLabel();
            marginHrLbl = new BelbeNix.Controls.HRLabel();
            stopLossPriceLbl = new System.Windows.Forms.Label();
            stopLossPriceBox = new System.Windows.Forms.TextBox();
            commissionBox = new System.Windows.Forms.TextBox();
            lastPriceLbl = new System.Windows.Forms.Label();
            sharesPerContractBox = new System.Windows.Forms.TextBox();
            marginPercentLbl = new System.Windows.Forms.Label();
            quantityBox = new System.Windows.Forms.TextBox();
            targetBox = new System.Windows.Forms.TextBox();
            tradeTypeDropDownList = new System.Windows.Forms.ComboBox();
            returnRadioBt = new System.Windows.Forms.RadioButton();
            entryLbl = new System.Windows.Forms.Label();
            targetLbl = new System.Windows.Forms.Label();
            symbolLbl = new System.Windows.Forms.Label();
            entryBox = new System.Windows.Forms.TextBox();
            priceRadioBt = new System.Windows.Forms.RadioButton();
            lastPriceBox = new System.Windows.Forms.TextBox();
            sharesPerContractLbl = new System.Windows.Forms.Label();
            commissionLbl = new System.Windows.Forms.Label();
            quantityLbl = new System.Windows.Forms.Label();
            feesHrLbl = new BelbeNix.Controls.HRLabel();
            tradeTypeLbl = new System.Windows.Forms.Label();
            interestRateBox = new System.Windows.Forms.TextBox();
            interestRateLbl = new System.Windows.Forms.Label();
            symbolBox = new System.Windows.Forms.TextBox();
            marginPercentBox = new System.Windows.Forms.TextBox();
            stylePage = new System.Windows.Forms.TabPage();
            alertPage = new System.Windows.Forms.TabPage();
            notesPage = new System.Windows.Forms.TabPage();
            applyBt = new System.Windows.Forms.Button();
            cancelBt = new System.Windows.Forms.Button();
            okBt = new System.Windows.Forms.Button();
            defaultBt = new System.Windows.Forms.Button();
            RiskRewardPictureBox = new System.Windows.Forms.PictureBox();
            mainTabCtrl.SuspendLayout();
            planPage.SuspendLayout();
            resultsGroupBox.SuspendLayout();
            tradeDetailsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(quantityCalculatorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(stopLossCalculatorPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(RiskRewardPictureBox)).BeginInit();
            SuspendLayout();
            // 
            // mainTabCtrl
            // 
            mainTabCtrl.Controls.Add(planPage);
            mainTabCtrl.Controls.Add(stylePage);
            mainTabCtrl.Controls.Add(alertPage);
            mainTabCtrl.Controls.Add(notesPage);
            mainTabCtrl.Location = new System.Drawing.Point(8, 8);
            mainTabCtrl.Name = "mainTabCtrl";
            mainTabCtrl.SelectedIndex = 0;
            mainTabCtrl.Size = new System.Drawing.Size(496, 560);
            mainTabCtrl.TabIndex = 0;
            // 
            // planPage
            // 
            planPage.Controls.Add(printBt);
            planPage.Controls.Add(this.inputsValidationLbl);
            planPage.Controls.Add(this.clearBt);
            planPage.Controls.Add(this.resultsGroupBox);
            planPage.Controls.Add(this.tradeDetailsGroupBox);
            planPage.Location = new System.Drawing.Point(4, 22);
            planPage.Name = "planPage";
            planPage.Size = new System.Drawing.Size(488, 534);
            planPage.TabIndex = 0;
            planPage.Text = "Plan";
            // 
            // printBt
            // 
            printBt.Location = new System.Drawing.Point(104, 504);
            printBt.Name = "printBt";
            printBt.Size = new System.Drawing.Size(88, 24);
            printBt.TabIndex = 122;
            printBt.Text = "Print";
            printBt.Click += new System.EventHandler(this.printBt_Click);
            // 
            // inputsValidationLbl
            // 
            this.inputsValidationLbl.ForeColor = System.Drawing.Color.Red;
            this.inputsValidationLbl.Location = new System.Drawing.Point(8, 480);
            this.inputsValidationLbl.Name = "inputsValidationLbl";
            this.inputsValidationLbl.Size = new System.Drawing.Size(520, 16);
            this.inputsValidationLbl.TabIndex = 121;
            // 
            // clearBt
            // 
            this.clearBt.Location = new System.Drawing.Point(8, 504);
            this.clearBt.Name = "clearBt";
            this.clearBt.Size = new System.Drawing.Size(88, 24);
            this.clearBt.TabIndex = 117;
            this.clearBt.Text = "Clear";
            this.clearBt.Click += new System.EventHandler(this.clearBt_Click);
            // 
            // resultsGroupBox
            // 
            resultsGroupBox.Controls.Add(RiskRewardPictureBox);
            resultsGroupBox.Controls.Add(this.returnBox);
            resultsGroupBox.Controls.Add(this.totalEntryCostBox);
            resultsGroupBox.Controls.Add(this.riskManagementRstHrLbl);
            resultsGroupBox.Controls.Add(this.breakEvenBox);
            resultsGroupBox.Controls.Add(this.initialPercentRiskBox);
            resultsGroupBox.Controls.Add(this.returnLbl);
            resultsGroupBox.Controls.Add(this.initialDollarRiskLbl);
            resultsGroupBox.Controls.Add(this.requiredDollarIncreaseOnEntryLbl);
            resultsGroupBox.Controls.Add(this.totalEntryCostLbl);
            resultsGroupBox.Controls.Add(this.targetPriceBox);
            resultsGroupBox.Controls.Add(this.profitBox);
            resultsGroupBox.Controls.Add(this.totalInterestNDaysBox);
            resultsGroupBox.Controls.Add(this.riskRewardRatioBox);
            resultsGroupBox.Controls.Add(this.totalInterestNDaysLbl);
            resultsGroupBox.Controls.Add(this.riskRewardRatioLbl);
            resultsGroupBox.Controls.Add(this.dailyInterestPerShareBox);
            resultsGroupBox.Controls.Add(this.profitLbl);
            resultsGroupBox.Controls.Add(this.dailyInterestPerShareLbl);
            resultsGroupBox.Controls.Add(this.initialDollarRiskBox);
            resultsGroupBox.Controls.Add(this.interestRstHrLbl);
            resultsGroupBox.Controls.Add(this.marginRequiredBox);
            resultsGroupBox.Controls.Add(this.initialPercentRiskLbl);
            resultsGroupBox.Controls.Add(this.marginRequiredLbl);
            resultsGroupBox.Controls.Add(this.returnRstHrLbl);
            resultsGroupBox.Controls.Add(this.marginRstHrLbl);
            resultsGroupBox.Controls.Add(this.annualisedReturnBox);
            resultsGroupBox.Controls.Add(this.requiredPercentIncreaseOnEntryBox);
            resultsGroupBox.Controls.Add(this.breakEvenLbl);
            resultsGroupBox.Controls.Add(this.targetPriceLbl);
            resultsGroupBox.Controls.Add(this.annualisedReturnLbl);
            resultsGroupBox.Controls.Add(this.requiredDollarIncreaseOnEntryBox);
            resultsGroupBox.Controls.Add(this.requiredPercentIncreaseOnEntryLbl);
            resultsGroupBox.Location = new System.Drawing.Point(248, 16);
            resultsGroupBox.Name = "resultsGroupBox";
            resultsGroupBox.Size = new System.Drawing.Size(232, 464);
            resultsGroupBox.TabIndex = 120;
            resultsGroupBox.TabStop = false;
            resultsGroupBox.Text = "Results";
            // 
            // returnBox
            // 
            this.returnBox.Location = new System.Drawing.Point(152, 288);
            this.returnBox.Name = "returnBox";
            this.returnBox.Size = new System.Drawing.Size(64, 20);
            this.returnBox.TabIndex = 105;
            this.returnBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // totalEntryCostBox
            // 
            this.totalEntryCostBox.Location = new System.Drawing.Point(152, 144);
            this.totalEntryCostBox.Name = "totalEntryCostBox";
            this.totalEntryCostBox.Size = new System.Drawing.Size(64, 20);
            this.totalEntryCostBox.TabIndex = 90;
            this.totalEntryCostBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // riskManagementRstHrLbl
            // 
            this.riskManagementRstHrLbl.Location = new System.Drawing.Point(16, 48);
            this.riskManagementRstHrLbl.Name = "riskManagementRstHrLbl";
            this.riskManagementRstHrLbl.Size = new System.Drawing.Size(200, 24);
            this.riskManagementRstHrLbl.TabIndex = 79;
            this.riskManagementRstHrLbl.Text = "Risk Management";
            // 
            // breakEvenBox
            // 
            this.breakEvenBox.Location = new System.Drawing.Point(152, 168);
            this.breakEvenBox.Name = "breakEvenBox";
            this.breakEvenBox.Size = new System.Drawing.Size(64, 20);
            this.breakEvenBox.TabIndex = 92;
            this.breakEvenBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // initialPercentRiskBox
            // 
            this.initialPercentRiskBox.Location = new System.Drawing.Point(152, 96);
            this.initialPercentRiskBox.Name = "initialPercentRiskBox";
            this.initialPercentRiskBox.Size = new System.Drawing.Size(64, 20);
            this.initialPercentRiskBox.TabIndex = 85;
            this.initialPercentRiskBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // returnLbl
            // 
            this.returnLbl.Location = new System.Drawing.Point(32, 288);
            this.returnLbl.Name = "returnLbl";
            this.returnLbl.Size = new System.Drawing.Size(136, 24);
            this.returnLbl.TabIndex = 104;
            this.returnLbl.Text = "Return %:";
            this.returnLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // initialDollarRiskLbl
            // 
            this.initialDollarRiskLbl.Location = new System.Drawing.Point(32, 120);
            this.initialDollarRiskLbl.Name = "initialDollarRiskLbl";
            this.initialDollarRiskLbl.Size = new System.Drawing.Size(120, 24);
            this.initialDollarRiskLbl.TabIndex = 86;
            this.initialDollarRiskLbl.Text = "Initial $ Risk:";
            this.initialDollarRiskLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // requiredDollarIncreaseOnEntryLbl
            // 
            this.requiredDollarIncreaseOnEntryLbl.Location = new System.Drawing.Point(32, 216);
            this.requiredDollarIncreaseOnEntryLbl.Name = "requiredDollarIncreaseOnEntryLbl";
            this.requiredDollarIncreaseOnEntryLbl.Size = new System.Drawing.Size(120, 24);
            this.requiredDollarIncreaseOnEntryLbl.TabIndex = 95;
            this.requiredDollarIncreaseOnEntryLbl.Text = "Entry $ increase:";
            this.requiredDollarIncreaseOnEntryLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // totalEntryCostLbl
            // 
            this.totalEntryCostLbl.Location = new System.Drawing.Point(32, 144);
            this.totalEntryCostLbl.Name = "totalEntryCostLbl";
            this.totalEntryCostLbl.Size = new System.Drawing.Size(136, 24);
            this.totalEntryCostLbl.TabIndex = 89;
            this.totalEntryCostLbl.Text = "Total Entry Cost:";
            this.totalEntryCostLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // targetPriceBox
            // 
            this.targetPriceBox.Location = new System.Drawing.Point(152, 24);
            this.targetPriceBox.Name = "targetPriceBox";
            this.targetPriceBox.Size = new System.Drawing.Size(64, 20);
            this.targetPriceBox.TabIndex = 78;
            this.targetPriceBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // profitBox
            // 
            this.profitBox.Location = new System.Drawing.Point(152, 264);
            this.profitBox.Name = "profitBox";
            this.profitBox.Size = new System.Drawing.Size(64, 20);
            this.profitBox.TabIndex = 103;
            this.profitBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // totalInterestNDaysBox
            // 
            this.totalInterestNDaysBox.Location = new System.Drawing.Point(152, 432);
            this.totalInterestNDaysBox.Name = "totalInterestNDaysBox";
            this.totalInterestNDaysBox.Size = new System.Drawing.Size(64, 20);
            this.totalInterestNDaysBox.TabIndex = 115;
            this.totalInterestNDaysBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // riskRewardRatioBox
            // 
            this.riskRewardRatioBox.Location = new System.Drawing.Point(152, 72);
            this.riskRewardRatioBox.Name = "riskRewardRatioBox";
            this.riskRewardRatioBox.Size = new System.Drawing.Size(64, 20);
            this.riskRewardRatioBox.TabIndex = 83;
            this.riskRewardRatioBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // totalInterestNDaysLbl
            // 
            this.totalInterestNDaysLbl.Location = new System.Drawing.Point(32, 432);
            this.totalInterestNDaysLbl.Name = "totalInterestNDaysLbl";
            this.totalInterestNDaysLbl.Size = new System.Drawing.Size(136, 24);
            this.totalInterestNDaysLbl.TabIndex = 114;
            this.totalInterestNDaysLbl.Text = "Margin Cost 365 days:";
            this.totalInterestNDaysLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // riskRewardRatioLbl
            // 
            this.riskRewardRatioLbl.Location = new System.Drawing.Point(32, 72);
            this.riskRewardRatioLbl.Name = "riskRewardRatioLbl";
            this.riskRewardRatioLbl.Size = new System.Drawing.Size(144, 24);
            this.riskRewardRatioLbl.TabIndex = 82;
            this.riskRewardRatioLbl.Text = "Risk/Reward Ratio:";
            this.riskRewardRatioLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // dailyInterestPerShareBox
            // 
            this.dailyInterestPerShareBox.Location = new System.Drawing.Point(152, 408);
            this.dailyInterestPerShareBox.Name = "dailyInterestPerShareBox";
            this.dailyInterestPerShareBox.Size = new System.Drawing.Size(64, 20);
            this.dailyInterestPerShareBox.TabIndex = 113;
            this.dailyInterestPerShareBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // profitLbl
            // 
            this.profitLbl.Location = new System.Drawing.Point(32, 264);
            this.profitLbl.Name = "profitLbl";
            this.profitLbl.Size = new System.Drawing.Size(136, 24);
            this.profitLbl.TabIndex = 102;
            this.profitLbl.Text = "Profit:";
            this.profitLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // dailyInterestPerShareLbl
            // 
            this.dailyInterestPerShareLbl.Location = new System.Drawing.Point(32, 408);
            this.dailyInterestPerShareLbl.Name = "dailyInterestPerShareLbl";
            this.dailyInterestPerShareLbl.Size = new System.Drawing.Size(136, 16);
            this.dailyInterestPerShareLbl.TabIndex = 112;
            this.dailyInterestPerShareLbl.Text = "Daily Interest/Share:";
            this.dailyInterestPerShareLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // initialDollarRiskBox
            // 
            this.initialDollarRiskBox.Location = new System.Drawing.Point(152, 120);
            this.initialDollarRiskBox.Name = "initialDollarRiskBox";
            this.initialDollarRiskBox.Size = new System.Drawing.Size(64, 20);
            this.initialDollarRiskBox.TabIndex = 87;
            this.initialDollarRiskBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // interestRstHrLbl
            // 
            this.interestRstHrLbl.Location = new System.Drawing.Point(16, 384);
            this.interestRstHrLbl.Name = "interestRstHrLbl";
            this.interestRstHrLbl.Size = new System.Drawing.Size(200, 24);
            this.interestRstHrLbl.TabIndex = 111;
            this.interestRstHrLbl.Text = "Interest";
            // 
            // marginRequiredBox
            // 
            this.marginRequiredBox.Location = new System.Drawing.Point(152, 360);
            this.marginRequiredBox.Name = "marginRequiredBox";
            this.marginRequiredBox.Size = new System.Drawing.Size(64, 20);
            this.marginRequiredBox.TabIndex = 110;
            this.marginRequiredBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // initialPercentRiskLbl
            // 
            this.initialPercentRiskLbl.Location = new System.Drawing.Point(32, 96);
            this.initialPercentRiskLbl.Name = "initialPercentRiskLbl";
            this.initialPercentRiskLbl.Size = new System.Drawing.Size(136, 24);
            this.initialPercentRiskLbl.TabIndex = 84;
            this.initialPercentRiskLbl.Text = "Initial % Risk:";
            this.initialPercentRiskLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // marginRequiredLbl
            // 
            this.marginRequiredLbl.Location = new System.Drawing.Point(32, 360);
            this.marginRequiredLbl.Name = "marginRequiredLbl";
            this.marginRequiredLbl.Size = new System.Drawing.Size(136, 24);
            this.marginRequiredLbl.TabIndex = 109;
            this.marginRequiredLbl.Text = "Margin Required:";
            this.marginRequiredLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // returnRstHrLbl
            // 
            this.returnRstHrLbl.Location = new System.Drawing.Point(16, 240);
            this.returnRstHrLbl.Name = "returnRstHrLbl";
            this.returnRstHrLbl.Size = new System.Drawing.Size(200, 24);
            this.returnRstHrLbl.TabIndex = 97;
            this.returnRstHrLbl.Text = "Return";
            // 
            // marginRstHrLbl
            // 
            this.marginRstHrLbl.Location = new System.Drawing.Point(16, 336);
            this.marginRstHrLbl.Name = "marginRstHrLbl";
            this.marginRstHrLbl.Size = new System.Drawing.Size(200, 24);
            this.marginRstHrLbl.TabIndex = 108;
            this.marginRstHrLbl.Text = "Margin";
            // 
            // annualisedReturnBox
            // 
            this.annualisedReturnBox.Location = new System.Drawing.Point(152, 312);
            this.annualisedReturnBox.Name = "annualisedReturnBox";
            this.annualisedReturnBox.Size = new System.Drawing.Size(64, 20);
            this.annualisedReturnBox.TabIndex = 107;
            this.annualisedReturnBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // requiredPercentIncreaseOnEntryBox
            // 
            this.requiredPercentIncreaseOnEntryBox.Location = new System.Drawing.Point(152, 192);
            this.requiredPercentIncreaseOnEntryBox.Name = "requiredPercentIncreaseOnEntryBox";
            this.requiredPercentIncreaseOnEntryBox.Size = new System.Drawing.Size(64, 20);
            this.requiredPercentIncreaseOnEntryBox.TabIndex = 94;
            this.requiredPercentIncreaseOnEntryBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // breakEvenLbl
            // 
            this.breakEvenLbl.Location = new System.Drawing.Point(32, 168);
            this.breakEvenLbl.Name = "breakEvenLbl";
            this.breakEvenLbl.Size = new System.Drawing.Size(136, 24);
            this.breakEvenLbl.TabIndex = 91;
            this.breakEvenLbl.Text = "Breakeven:";
            this.breakEvenLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // targetPriceLbl
            // 
            this.targetPriceLbl.Location = new System.Drawing.Point(16, 24);
            this.targetPriceLbl.Name = "targetPriceLbl";
            this.targetPriceLbl.Size = new System.Drawing.Size(152, 24);
            this.targetPriceLbl.TabIndex = 77;
            this.targetPriceLbl.Text = "Target Price:";
            // 
            // annualisedReturnLbl
            // 
            this.annualisedReturnLbl.Location = new System.Drawing.Point(32, 312);
            this.annualisedReturnLbl.Name = "annualisedReturnLbl";
            this.annualisedReturnLbl.Size = new System.Drawing.Size(136, 24);
            this.annualisedReturnLbl.TabIndex = 106;
            this.annualisedReturnLbl.Text = "Annual Return %:";
            this.annualisedReturnLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // requiredDollarIncreaseOnEntryBox
            // 
            this.requiredDollarIncreaseOnEntryBox.Location = new System.Drawing.Point(152, 216);
            this.requiredDollarIncreaseOnEntryBox.Name = "requiredDollarIncreaseOnEntryBox";
            this.requiredDollarIncreaseOnEntryBox.Size = new System.Drawing.Size(64, 20);
            this.requiredDollarIncreaseOnEntryBox.TabIndex = 96;
            this.requiredDollarIncreaseOnEntryBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // requiredPercentIncreaseOnEntryLbl
            // 
            this.requiredPercentIncreaseOnEntryLbl.Location = new System.Drawing.Point(32, 192);
            this.requiredPercentIncreaseOnEntryLbl.Name = "requiredPercentIncreaseOnEntryLbl";
            this.requiredPercentIncreaseOnEntryLbl.Size = new System.Drawing.Size(136, 24);
            this.requiredPercentIncreaseOnEntryLbl.TabIndex = 93;
            this.requiredPercentIncreaseOnEntryLbl.Text = "Entry % increase:";
            this.requiredPercentIncreaseOnEntryLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // tradeDetailsGroupBox
            // 
            tradeDetailsGroupBox.Controls.Add(this.quantityCalculatorPictureBox);
            tradeDetailsGroupBox.Controls.Add(this.stopLossCalculatorPictureBox);
            tradeDetailsGroupBox.Controls.Add(this.hrLabel1);
            tradeDetailsGroupBox.Controls.Add(this.profitRadioBt);
            tradeDetailsGroupBox.Controls.Add(this.timeInMarketLbl);
            tradeDetailsGroupBox.Controls.Add(this.timeInMarketBox);
            tradeDetailsGroupBox.Controls.Add(this.OtherHrLbl);
            tradeDetailsGroupBox.Controls.Add(this.marginHrLbl);
            tradeDetailsGroupBox.Controls.Add(this.stopLossPriceLbl);
            tradeDetailsGroupBox.Controls.Add(this.stopLossPriceBox);
            tradeDetailsGroupBox.Controls.Add(this.commissionBox);
            tradeDetailsGroupBox.Controls.Add(this.lastPriceLbl);
            tradeDetailsGroupBox.Controls.Add(this.sharesPerContractBox);
            tradeDetailsGroupBox.Controls.Add(this.marginPercentLbl);
            tradeDetailsGroupBox.Controls.Add(this.quantityBox);
            tradeDetailsGroupBox.Controls.Add(this.targetBox);
            tradeDetailsGroupBox.Controls.Add(this.tradeTypeDropDownList);
            tradeDetailsGroupBox.Controls.Add(this.returnRadioBt);
            tradeDetailsGroupBox.Controls.Add(this.entryLbl);
            tradeDetailsGroupBox.Controls.Add(this.targetLbl);
            tradeDetailsGroupBox.Controls.Add(this.symbolLbl);
            tradeDetailsGroupBox.Controls.Add(this.entryBox);
            tradeDetailsGroupBox.Controls.Add(this.priceRadioBt);
            tradeDetailsGroupBox.Controls.Add(this.lastPriceBox);
            tradeDetailsGroupBox.Controls.Add(this.sharesPerContractLbl);
            tradeDetailsGroupBox.Controls.Add(this.commissionLbl);
            tradeDetailsGroupBox.Controls.Add(this.quantityLbl);
            tradeDetailsGroupBox.Controls.Add(this.feesHrLbl);
            tradeDetailsGroupBox.Controls.Add(this.tradeTypeLbl);
            tradeDetailsGroupBox.Controls.Add(this.interestRateBox);
            tradeDetailsGroupBox.Controls.Add(this.interestRateLbl);
            tradeDetailsGroupBox.Controls.Add(this.symbolBox);
            tradeDetailsGroupBox.Controls.Add(this.marginPercentBox);
            tradeDetailsGroupBox.Location = new System.Drawing.Point(8, 16);
            tradeDetailsGroupBox.Name = "tradeDetailsGroupBox";
            tradeDetailsGroupBox.Size = new System.Drawing.Size(232, 464);
            tradeDetailsGroupBox.TabIndex = 119;
            tradeDetailsGroupBox.TabStop = false;
            tradeDetailsGroupBox.Text = "Trade Details";
            // 
            // quantityCalculatorPictureBox
            // 
            this.quantityCalculatorPictureBox.Image = (System.Drawing.Image)resources.GetObject("quantityCalculatorPictureBox.Image");
            this.quantityCalculatorPictureBox.Location = new System.Drawing.Point(136, 224);
            this.quantityCalculatorPictureBox.Name = "quantityCalculatorPictureBox";
            this.quantityCalculatorPictureBox.Size = new System.Drawing.Size(16, 16);
            this.quantityCalculatorPictureBox.TabIndex = 123;
            this.quantityCalculatorPictureBox.TabStop = false;
            this.quantityCalculatorPictureBox.Click += new System.EventHandler(this.quantityCalculatorPictureBox_Click);
            // 
            // stopLossCalculatorPictureBox
            // 
            this.stopLossCalculatorPictureBox.Image = (System.Drawing.Image)resources.GetObject("stopLossCalculatorPictureBox.Image");
            this.stopLossCalculatorPictureBox.Location = new System.Drawing.Point(136, 200);
            this.stopLossCalculatorPictureBox.Name = "stopLossCalculatorPictureBox";
            this.stopLossCalculatorPictureBox.Size = new System.Drawing.Size(16, 16);
            this.stopLossCalculatorPictureBox.TabIndex = 122;
            this.stopLossCalculatorPictureBox.TabStop = false;
            this.stopLossCalculatorPictureBox.Click += new System.EventHandler(this.stopLossCalculatorPictureBox_Click);
            // 
            // hrLabel1
            // 
            this.hrLabel1.Location = new System.Drawing.Point(16, 24);
            this.hrLabel1.Name = "hrLabel1";
            this.hrLabel1.Size = new System.Drawing.Size(200, 24);
            this.hrLabel1.TabIndex = 121;
            this.hrLabel1.Text = "Details";
            // 
            // profitRadioBt
            // 
            this.profitRadioBt.Location = new System.Drawing.Point(96, 168);
            this.profitRadioBt.Name = "profitRadioBt";
            this.profitRadioBt.Size = new System.Drawing.Size(56, 24);
            this.profitRadioBt.TabIndex = 6;
            this.profitRadioBt.Text = "Profit";
            this.profitRadioBt.CheckedChanged += new System.EventHandler(this.ValidateInputText);
            this.profitRadioBt.MouseHover += new System.EventHandler(this.RadioMouseHover);
            // 
            // timeInMarketLbl
            // 
            this.timeInMarketLbl.Location = new System.Drawing.Point(32, 344);
            this.timeInMarketLbl.Name = "timeInMarketLbl";
            this.timeInMarketLbl.Size = new System.Drawing.Size(120, 24);
            this.timeInMarketLbl.TabIndex = 69;
            this.timeInMarketLbl.Text = "Time in Market:";
            this.timeInMarketLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // timeInMarketBox
            // 
            this.timeInMarketBox.Location = new System.Drawing.Point(152, 344);
            this.timeInMarketBox.Name = "timeInMarketBox";
            this.timeInMarketBox.Size = new System.Drawing.Size(64, 20);
            this.timeInMarketBox.TabIndex = 12;
            this.timeInMarketBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.timeInMarketBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // OtherHrLbl
            // 
            this.OtherHrLbl.Location = new System.Drawing.Point(16, 320);
            this.OtherHrLbl.Name = "OtherHrLbl";
            this.OtherHrLbl.Size = new System.Drawing.Size(200, 24);
            this.OtherHrLbl.TabIndex = 68;
            this.OtherHrLbl.Text = "Other";
            // 
            // marginHrLbl
            // 
            this.marginHrLbl.Location = new System.Drawing.Point(16, 368);
            this.marginHrLbl.Name = "marginHrLbl";
            this.marginHrLbl.Size = new System.Drawing.Size(200, 24);
            this.marginHrLbl.TabIndex = 71;
            this.marginHrLbl.Text = "Margin";
            // 
            // stopLossPriceLbl
            // 
            this.stopLossPriceLbl.Location = new System.Drawing.Point(32, 200);
            this.stopLossPriceLbl.Name = "stopLossPriceLbl";
            this.stopLossPriceLbl.Size = new System.Drawing.Size(104, 24);
            this.stopLossPriceLbl.TabIndex = 63;
            this.stopLossPriceLbl.Text = "Stop Loss:";
            this.stopLossPriceLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // stopLossPriceBox
            // 
            this.stopLossPriceBox.BackColor = System.Drawing.SystemColors.Window;
            this.stopLossPriceBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.stopLossPriceBox.Location = new System.Drawing.Point(152, 200);
            this.stopLossPriceBox.Name = "stopLossPriceBox";
            this.stopLossPriceBox.Size = new System.Drawing.Size(64, 20);
            this.stopLossPriceBox.TabIndex = 8;
            this.stopLossPriceBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.stopLossPriceBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // commissionBox
            // 
            this.commissionBox.Location = new System.Drawing.Point(152, 296);
            this.commissionBox.Name = "commissionBox";
            this.commissionBox.Size = new System.Drawing.Size(64, 20);
            this.commissionBox.TabIndex = 11;
            this.commissionBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.commissionBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // lastPriceLbl
            // 
            this.lastPriceLbl.Location = new System.Drawing.Point(32, 96);
            this.lastPriceLbl.Name = "lastPriceLbl";
            this.lastPriceLbl.Size = new System.Drawing.Size(120, 24);
            this.lastPriceLbl.TabIndex = 49;
            this.lastPriceLbl.Text = "Last Price:";
            this.lastPriceLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // sharesPerContractBox
            // 
            this.sharesPerContractBox.Location = new System.Drawing.Point(152, 248);
            this.sharesPerContractBox.Name = "sharesPerContractBox";
            this.sharesPerContractBox.Size = new System.Drawing.Size(64, 20);
            this.sharesPerContractBox.TabIndex = 10;
            this.sharesPerContractBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.sharesPerContractBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // marginPercentLbl
            // 
            this.marginPercentLbl.Location = new System.Drawing.Point(32, 392);
            this.marginPercentLbl.Name = "marginPercentLbl";
            this.marginPercentLbl.Size = new System.Drawing.Size(120, 24);
            this.marginPercentLbl.TabIndex = 72;
            this.marginPercentLbl.Text = "Margin %:";
            this.marginPercentLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // quantityBox
            // 
            this.quantityBox.Location = new System.Drawing.Point(152, 224);
            this.quantityBox.Name = "quantityBox";
            this.quantityBox.Size = new System.Drawing.Size(64, 20);
            this.quantityBox.TabIndex = 9;
            this.quantityBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.quantityBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // targetBox
            // 
            this.targetBox.Location = new System.Drawing.Point(152, 144);
            this.targetBox.Name = "targetBox";
            this.targetBox.Size = new System.Drawing.Size(64, 20);
            this.targetBox.TabIndex = 4;
            this.targetBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.targetBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // tradeTypeDropDownList
            // 
            this.tradeTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tradeTypeDropDownList.Items.AddRange(new object[] {
            "Shares - Long",
            "Shares - Short",
            "CFD - Long",
            "CFD - Short",
            "Options - Call",
            "Options - Put"});
            this.tradeTypeDropDownList.Location = new System.Drawing.Point(120, 48);
            this.tradeTypeDropDownList.Name = "tradeTypeDropDownList";
            this.tradeTypeDropDownList.Size = new System.Drawing.Size(96, 21);
            this.tradeTypeDropDownList.TabIndex = 29;
            this.tradeTypeDropDownList.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            this.tradeTypeDropDownList.SelectedIndexChanged += new System.EventHandler(this.tradeTypeDropDownList_SelectedIndexChanged);
            // 
            // returnRadioBt
            // 
            this.returnRadioBt.Location = new System.Drawing.Point(152, 168);
            this.returnRadioBt.Name = "returnRadioBt";
            this.returnRadioBt.Size = new System.Drawing.Size(72, 24);
            this.returnRadioBt.TabIndex = 7;
            this.returnRadioBt.Text = "% Return";
            this.returnRadioBt.CheckedChanged += new System.EventHandler(this.ValidateInputText);
            this.returnRadioBt.MouseHover += new System.EventHandler(this.RadioMouseHover);
            // 
            // entryLbl
            // 
            this.entryLbl.Location = new System.Drawing.Point(32, 120);
            this.entryLbl.Name = "entryLbl";
            this.entryLbl.Size = new System.Drawing.Size(120, 24);
            this.entryLbl.TabIndex = 51;
            this.entryLbl.Text = "Entry:";
            this.entryLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // targetLbl
            // 
            this.targetLbl.Location = new System.Drawing.Point(32, 144);
            this.targetLbl.Name = "targetLbl";
            this.targetLbl.Size = new System.Drawing.Size(136, 24);
            this.targetLbl.TabIndex = 53;
            this.targetLbl.Text = "Target:";
            this.targetLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // symbolLbl
            // 
            this.symbolLbl.Location = new System.Drawing.Point(32, 72);
            this.symbolLbl.Name = "symbolLbl";
            this.symbolLbl.Size = new System.Drawing.Size(120, 24);
            this.symbolLbl.TabIndex = 47;
            this.symbolLbl.Text = "Symbol:";
            this.symbolLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // entryBox
            // 
            this.entryBox.Location = new System.Drawing.Point(152, 120);
            this.entryBox.Name = "entryBox";
            this.entryBox.Size = new System.Drawing.Size(64, 20);
            this.entryBox.TabIndex = 3;
            this.entryBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.entryBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // priceRadioBt
            // 
            this.priceRadioBt.Checked = true;
            this.priceRadioBt.Location = new System.Drawing.Point(40, 168);
            this.priceRadioBt.Name = "priceRadioBt";
            this.priceRadioBt.Size = new System.Drawing.Size(48, 24);
            this.priceRadioBt.TabIndex = 5;
            this.priceRadioBt.TabStop = true;
            this.priceRadioBt.Text = "Price";
            this.priceRadioBt.CheckedChanged += new System.EventHandler(this.ValidateInputText);
            this.priceRadioBt.MouseHover += new System.EventHandler(this.RadioMouseHover);
            // 
            // lastPriceBox
            // 
            this.lastPriceBox.Location = new System.Drawing.Point(152, 96);
            this.lastPriceBox.Name = "lastPriceBox";
            this.lastPriceBox.Size = new System.Drawing.Size(64, 20);
            this.lastPriceBox.TabIndex = 2;
            this.lastPriceBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // sharesPerContractLbl
            // 
            this.sharesPerContractLbl.Location = new System.Drawing.Point(32, 248);
            this.sharesPerContractLbl.Name = "sharesPerContractLbl";
            this.sharesPerContractLbl.Size = new System.Drawing.Size(136, 24);
            this.sharesPerContractLbl.TabIndex = 61;
            this.sharesPerContractLbl.Text = "Shares/Contract:";
            this.sharesPerContractLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // commissionLbl
            // 
            this.commissionLbl.Location = new System.Drawing.Point(32, 296);
            this.commissionLbl.Name = "commissionLbl";
            this.commissionLbl.Size = new System.Drawing.Size(136, 24);
            this.commissionLbl.TabIndex = 66;
            this.commissionLbl.Text = "Commission:";
            this.commissionLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // quantityLbl
            // 
            this.quantityLbl.Location = new System.Drawing.Point(32, 224);
            this.quantityLbl.Name = "quantityLbl";
            this.quantityLbl.Size = new System.Drawing.Size(112, 24);
            this.quantityLbl.TabIndex = 58;
            this.quantityLbl.Text = "Quantity:";
            this.quantityLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // feesHrLbl
            // 
            this.feesHrLbl.Location = new System.Drawing.Point(16, 272);
            this.feesHrLbl.Name = "feesHrLbl";
            this.feesHrLbl.Size = new System.Drawing.Size(200, 24);
            this.feesHrLbl.TabIndex = 65;
            this.feesHrLbl.Text = "Fees";
            // 
            // tradeTypeLbl
            // 
            this.tradeTypeLbl.Location = new System.Drawing.Point(32, 48);
            this.tradeTypeLbl.Name = "tradeTypeLbl";
            this.tradeTypeLbl.Size = new System.Drawing.Size(80, 24);
            this.tradeTypeLbl.TabIndex = 76;
            this.tradeTypeLbl.Text = "Trade Type:";
            this.tradeTypeLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // interestRateBox
            // 
            this.interestRateBox.Location = new System.Drawing.Point(152, 416);
            this.interestRateBox.Name = "interestRateBox";
            this.interestRateBox.Size = new System.Drawing.Size(64, 20);
            this.interestRateBox.TabIndex = 14;
            this.interestRateBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.interestRateBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // interestRateLbl
            // 
            this.interestRateLbl.Location = new System.Drawing.Point(32, 416);
            this.interestRateLbl.Name = "interestRateLbl";
            this.interestRateLbl.Size = new System.Drawing.Size(136, 24);
            this.interestRateLbl.TabIndex = 74;
            this.interestRateLbl.Text = "Annual Interest Rate:";
            this.interestRateLbl.MouseHover += new System.EventHandler(this.LabelMouseHover);
            // 
            // symbolBox
            // 
            this.symbolBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.symbolBox.Location = new System.Drawing.Point(152, 72);
            this.symbolBox.Name = "symbolBox";
            this.symbolBox.Size = new System.Drawing.Size(64, 20);
            this.symbolBox.TabIndex = 1;
            this.symbolBox.TextChanged += new System.EventHandler(this.symbolBox_TextChanged);
            this.symbolBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // marginPercentBox
            // 
            this.marginPercentBox.Location = new System.Drawing.Point(152, 392);
            this.marginPercentBox.Name = "marginPercentBox";
            this.marginPercentBox.Size = new System.Drawing.Size(64, 20);
            this.marginPercentBox.TabIndex = 13;
            this.marginPercentBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            this.marginPercentBox.MouseHover += new System.EventHandler(this.TextBoxMouseHover);
            // 
            // stylePage
            // 
            this.stylePage.Location = new System.Drawing.Point(4, 22);
            this.stylePage.Name = "stylePage";
            this.stylePage.Size = new System.Drawing.Size(488, 534);
            this.stylePage.TabIndex = 2;
            this.stylePage.Text = "Style";
            // 
            // alertPage
            // 
            this.alertPage.Location = new System.Drawing.Point(4, 22);
            this.alertPage.Name = "alertPage";
            this.alertPage.Size = new System.Drawing.Size(488, 534);
            this.alertPage.TabIndex = 3;
            this.alertPage.Text = "Alerts";
            // 
            // notesPage
            // 
            this.notesPage.Location = new System.Drawing.Point(4, 22);
            this.notesPage.Name = "notesPage";
            this.notesPage.Size = new System.Drawing.Size(488, 534);
            this.notesPage.TabIndex = 1;
            this.notesPage.Text = "Notes";
            // 
            // applyBt
            // 
            this.applyBt.Enabled = false;
            this.applyBt.Location = new System.Drawing.Point(416, 576);
            this.applyBt.Name = "applyBt";
            this.applyBt.Size = new System.Drawing.Size(88, 24);
            this.applyBt.TabIndex = 119;
            this.applyBt.Text = "Apply";
            this.applyBt.Click += new System.EventHandler(this.applyBt_Click);
            // 
            // cancelBt
            // 
            this.cancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBt.Location = new System.Drawing.Point(312, 576);
            this.cancelBt.Name = "cancelBt";
            this.cancelBt.Size = new System.Drawing.Size(96, 24);
            this.cancelBt.TabIndex = 118;
            this.cancelBt.Text = "Cancel";
            this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
            // 
            // okBt
            // 
            this.okBt.Enabled = false;
            this.okBt.Location = new System.Drawing.Point(208, 576);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(96, 24);
            this.okBt.TabIndex = 120;
            this.okBt.Text = "OK";
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // defaultBt
            // 
            this.defaultBt.Location = new System.Drawing.Point(16, 576);
            this.defaultBt.Name = "defaultBt";
            this.defaultBt.Size = new System.Drawing.Size(96, 24);
            this.defaultBt.TabIndex = 121;
            this.defaultBt.Text = "Defaults...";
            this.defaultBt.Visible = false;
            // 
            // RiskRewardPictureBox
            // 
            this.RiskRewardPictureBox.Image = global::TradePlanner.Core.Properties.Resources.invert3;
            this.RiskRewardPictureBox.Location = new System.Drawing.Point(134, 72);
            this.RiskRewardPictureBox.Name = "RiskRewardPictureBox";
            this.RiskRewardPictureBox.Size = new System.Drawing.Size(17, 18);
            this.RiskRewardPictureBox.TabIndex = 116;
            this.RiskRewardPictureBox.TabStop = false;
            this.RiskRewardPictureBox.Click += new System.EventHandler(this.RiskRewardPictureBox_Click);
            // 
            // TradeCalculator
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            CancelButton = this.cancelBt;
            ClientSize = new System.Drawing.Size(514, 608);
            Controls.Add(this.defaultBt);
            Controls.Add(this.okBt);
            Controls.Add(this.mainTabCtrl);
            Controls.Add(this.applyBt);
            Controls.Add(this.cancelBt);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TradeCalculator";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Trade Planner";
            Load += new System.EventHandler(this.TradeCalculator_Load);
            this.mainTabCtrl.ResumeLayout(false);
            this.planPage.ResumeLayout(false);
            this.resultsGroupBox.ResumeLayout(false);
            this.resultsGroupBox.PerformLayout();
            this.tradeDetailsGroupBox.ResumeLayout(false);
            this.tradeDetailsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quantityCalculatorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stopLossCalculatorPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(RiskRewardPictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion


        #region Initialize

        /// <summary>
        /// lastPriceBox is left out because the symbol lookup fills it rather than the user. Any
        /// new editable numeric box belongs here so AllInputsReady and the coloring cover it.
        /// </summary>
        void DefineInputBoxes()
        {
            inputBoxes = new TextBox[] { entryBox, targetBox, quantityBox, sharesPerContractBox, 
                                         stopLossPriceBox, commissionBox, timeInMarketBox, 
                                         marginPercentBox, interestRateBox };
        }
        /// <summary>
        /// Every box here is an output written by ShowOutputValues, never read back except
        /// breakEvenBox in Apply.
        /// </summary>
        void DefineReadOnlyBoxes()
        {
            readOnlyBoxes = new TextBox[] { targetPriceBox, riskRewardRatioBox, initialPercentRiskBox,
                                            initialDollarRiskBox, totalEntryCostBox, breakEvenBox,
                                            requiredPercentIncreaseOnEntryBox, requiredDollarIncreaseOnEntryBox,
                                            profitBox, returnBox, annualisedReturnBox,marginRequiredBox,
                                            dailyInterestPerShareBox,totalInterestNDaysBox };
        }

        /// <summary>
        /// Changing SelectedIndex from its initial unselected state raises SelectedIndexChanged.
        /// The full shares-long setup therefore runs inside this assignment, before the two index
        /// trackers below are set.
        /// </summary>
        void TradeCalculator_Load(object sender, EventArgs e)
        {
            tradeTypeDropDownList.SelectedIndex = Constants.C_SHARES_LONG_INDEX;
            currentIndex = Constants.C_SHARES_LONG_INDEX;
            previousIndex = Constants.C_SHARES_LONG_INDEX;
        }

        /// <summary>
        /// Shared first step of every trade type switch. Enabling everything before the
        /// type-specific Init methods lets each one disable only what it does not use, and clearing
        /// before them lets their default texts survive.
        /// </summary>
        void InitCommon()
        {
            GdiHelper.SetReadOnlyTextBoxes(readOnlyBoxes);
            EnableAllControlsInTradePlannerPage();
            ClearTextBoxesInTradePlannerPage();
            
            // Stop loss needs a valid entry, and quantity needs both entry and stop loss, so both
            // groups start disabled until ValidateInputText unlocks them.
            quantityBox.Enabled = false;
            quantityLbl.Enabled = false;
            quantityCalculatorPictureBox.Enabled = false;
            stopLossPriceBox.Enabled = false;
            stopLossPriceLbl.Enabled = false;
            stopLossCalculatorPictureBox.Enabled = false;
            
        }

        /// <summary>
        /// CFD long keeps margin and interest enabled, with defaults of 5 for each; only shares per
        /// contract is switched off. Each Text assignment raises TextChanged and reruns
        /// ValidateInputText.
        /// </summary>
        void InitCfdLong()
        {
            quantityLbl.Text = "Quantity:";
            totalInterestNDaysLbl.Text = "Margin Cost n days:";
            commissionLbl.Text = "Commission:";
            
            // Last price is disabled for every trade type because the symbol lookup fills it, not
            // the user.
            lastPriceBox.Enabled = false;
            sharesPerContractLbl.Enabled = false;
            sharesPerContractBox.Enabled = false;

            commissionBox.Text = "10";
            timeInMarketBox.Text = "1";
            marginPercentBox.Text = "5";
            interestRateBox.Text = "5";
        }
        /// <summary>
        /// Same as CFD long, but also turns off the % Return radio button and the breakeven, return
        /// and annual return results.
        /// </summary>
        void InitCfdShort()
        {
            quantityLbl.Text = "Quantity:";
            totalInterestNDaysLbl.Text = "Margin Cost n days:";
            commissionLbl.Text = "Commission:";
            lastPriceBox.Enabled = false;
            returnRadioBt.Enabled = false;
            breakEvenBox.Enabled = false;
            breakEvenLbl.Enabled = false;
            sharesPerContractLbl.Enabled = false;
            sharesPerContractBox.Enabled = false;
            returnLbl.Enabled = false;
            returnBox.Enabled = false;
            annualisedReturnLbl.Enabled = false;
            annualisedReturnBox.Enabled = false;
            
            commissionBox.Text = "10";
            timeInMarketBox.Text = "1";
            marginPercentBox.Text = "5";
            interestRateBox.Text = "5";
        }

        /// <summary>
        /// Calls and puts share this layout. Contract count replaces quantity, shares per contract
        /// defaults to 1000, and the margin and interest inputs and results are off.
        /// </summary>
        void InitOptions()
        {
            quantityLbl.Text = "Number of Contracts:";
            totalInterestNDaysLbl.Text = "Margin Cost:";
            commissionLbl.Text = "Entry Brokerage:";

            lastPriceBox.Enabled = false;
            marginHrLbl.Enabled = false;
            marginPercentLbl.Enabled = false;
            marginPercentBox.Enabled = false;
            interestRateLbl.Enabled = false;
            interestRateBox.Enabled = false;

            marginRstHrLbl.Enabled = false;
            marginRequiredLbl.Enabled = false;
            marginRequiredBox.Enabled = false;
            interestRstHrLbl.Enabled = false;
            dailyInterestPerShareLbl.Enabled = false;
            dailyInterestPerShareBox.Enabled = false;
            totalInterestNDaysLbl.Enabled = false;
            totalInterestNDaysBox.Enabled = false;

            commissionBox.Text = "10";
            sharesPerContractBox.Text = "1000";
            timeInMarketBox.Text = "1";
        }

        /// <summary>
        /// Shares long has no contracts, margin or interest, so those inputs and their result rows
        /// are disabled. Commission and time in market get defaults.
        /// </summary>
        void InitSharesLong()
        {
            quantityLbl.Text = "Quantity:";
            totalInterestNDaysLbl.Text = "Margin Cost:";
            commissionLbl.Text = "Entry Brokerage:";

            lastPriceBox.Enabled = false;
            sharesPerContractLbl.Enabled = false;
            sharesPerContractBox.Enabled = false;
            marginHrLbl.Enabled = false;
            marginPercentLbl.Enabled = false;
            marginPercentBox.Enabled = false;
            interestRateLbl.Enabled = false;
            interestRateBox.Enabled = false;

            marginRstHrLbl.Enabled = false;
            marginRequiredLbl.Enabled = false;
            marginRequiredBox.Enabled = false;
            interestRstHrLbl.Enabled = false;
            dailyInterestPerShareLbl.Enabled = false;
            dailyInterestPerShareBox.Enabled = false;
            totalInterestNDaysLbl.Enabled = false;
            totalInterestNDaysBox.Enabled = false;

            commissionBox.Text = "10";
            timeInMarketBox.Text = "1";
        }

        /// <summary>
        /// Builds on the shares-long layout by also disabling % Return, the return results and time
        /// in market, so only commission gets a default.
        /// </summary>
        void InitSharesShort()
        {
            quantityLbl.Text = "Quantity:";
            totalInterestNDaysLbl.Text = "Margin Cost:";
            commissionLbl.Text = "Entry Brokerage:";

            lastPriceBox.Enabled = false;
            returnRadioBt.Enabled = false;
            sharesPerContractLbl.Enabled = false;
            sharesPerContractBox.Enabled = false;
            marginHrLbl.Enabled = false;
            marginPercentLbl.Enabled = false;
            marginPercentBox.Enabled = false;
            interestRateLbl.Enabled = false;
            interestRateBox.Enabled = false;

            marginRstHrLbl.Enabled = false;
            marginRequiredLbl.Enabled = false;
            marginRequiredBox.Enabled = false;
            interestRstHrLbl.Enabled = false;
            dailyInterestPerShareLbl.Enabled = false;
            dailyInterestPerShareBox.Enabled = false;
            totalInterestNDaysLbl.Enabled = false;
            totalInterestNDaysBox.Enabled = false;

            returnLbl.Enabled = false;
            returnBox.Enabled = false;
            annualisedReturnLbl.Enabled = false;
            annualisedReturnBox.Enabled = false;

            timeInMarketBox.Enabled = false;
            timeInMarketLbl.Enabled = false;

            commissionBox.Text = "10";
        }

        #endregion Initialize


        #region ControlActions
        /// <summary>
        /// Re-enables the controls on the page and in both group boxes, undoing whatever the
        /// previous trade type disabled.
        /// </summary>
        void EnableAllControlsInTradePlannerPage()
        {
            GdiHelper.EnableControls(planPage.Controls);
            GdiHelper.EnableControls(tradeDetailsGroupBox.Controls);
            GdiHelper.EnableControls(resultsGroupBox.Controls);
        }

        /// <summary>
        /// Resets the calculation mode to Price before clearing, so a cleared form never keeps
        /// Profit or % Return selected.
        /// </summary>
        void ClearTextBoxesInTradePlannerPage()
        {
            priceRadioBt.Checked = true;
            GdiHelper.ClearText(planPage.Controls);
            GdiHelper.ClearText(tradeDetailsGroupBox.Controls);
            GdiHelper.ClearText(resultsGroupBox.Controls);
        }

        #endregion ControlActions


        #region Calculation
        /// <summary>
        /// Order matters here. The old type's inputs are saved before InitCommon clears them, the
        /// new type's defaults are written next, and LoadSavedInputs then overwrites those defaults
        /// with anything saved for the new type. Example: type entry 12.50 under CFD long, switch
        /// to shares long and back; the second switch restores 12.50 from the CFD long slot.
        /// </summary>
        void tradeTypeDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            previousIndex = currentIndex;
            // currentIndex still holds the old selection at this point, so it is copied to
            // previousIndex before being replaced.
            currentIndex = tradeTypeDropDownList.SelectedIndex;

            SaveInputs(previousIndex);

            InitCommon();
            // An index with no matching case keeps only the InitCommon layout.
            switch (tradeTypeDropDownList.SelectedIndex)
            {
                case Constants.C_CFD_LONG_INDEX:
                    InitCfdLong();
                    break;
                case Constants.C_CFD_SHORT_INDEX:
                    InitCfdShort();
                    break;
                case Constants.C_OPTIONS_CALL_INDEX:
                case Constants.C_OPTIONS_PUT_INDEX:
                    InitOptions();
                    break;
                case Constants.C_SHARES_LONG_INDEX:
                    InitSharesLong();
                    break;
                case Constants.C_SHARES_SHORT_INDEX:
                    InitSharesShort();
                    break;
            }

            // Reads the slot for the newly selected index. A type never switched away from before
            // keeps the defaults just written.
            LoadSavedInputs();

            // Recolors every input once the final enabled state and values are in place.
            GdiHelper.ColorTextBoxes(inputBoxes);
        }

        /// <summary>
        /// Builds a fresh plan object on each call, so no plan state carries over between edits;
        /// calls and puts both map to OptionsPlan. An unknown index shows a message and leaves the
        /// result boxes as they were.
        /// </summary>
        private void Calculate()
        {
            BaseTradePlan tradePlan = null;
            switch (tradeTypeDropDownList.SelectedIndex)
            {
                case Constants.C_CFD_LONG_INDEX:
                    tradePlan = new CFDLongPlan();
                    break;
                case Constants.C_CFD_SHORT_INDEX:
                    tradePlan = new CFDShortPlan();
                    break;
                case Constants.C_OPTIONS_CALL_INDEX:
                case Constants.C_OPTIONS_PUT_INDEX:
                    tradePlan = new OptionsPlan();
                    break;
                case Constants.C_SHARES_LONG_INDEX:
                    tradePlan = new SharesLongPlan();
                    break;
                case Constants.C_SHARES_SHORT_INDEX:
                    tradePlan = new SharesShortPlan();
                    break;
                default:
                    MessageBox.Show("Not Implemented");
                    return;
            }
            // Inputs must be copied in before Calculate, and TradePlanOutputs is read only after
            // it.
            CollectInputValues(tradePlan);
            tradePlan.Calculate();
            ShowOutputValues(tradePlan.TradePlanOutputs);
        }

        /// <summary>
        /// Reads every input box whether or not it is enabled, so values left in disabled boxes
        /// still reach the plan. The symbol and last price are not passed.
        /// </summary>
        private void CollectInputValues(BaseTradePlan tradePlan)
        {
            tradePlan.Entry = GdiHelper.GetDecimalObjFromTextBox(entryBox);
            tradePlan.Target = GdiHelper.GetDecimalObjFromTextBox(targetBox);

            // Radio buttons in one group box are mutually exclusive, so at most one of these three
            // branches assigns. If none is checked, the plan keeps its own default.
            if (priceRadioBt.Checked)
                tradePlan.CalculationOption = CAL_TYPE.PRICE;

            if (profitRadioBt.Checked)
                tradePlan.CalculationOption = CAL_TYPE.PROFIT;

            if (returnRadioBt.Checked)
                tradePlan.CalculationOption = CAL_TYPE.PERCENT_RETURN;

            tradePlan.Quantity = GdiHelper.GetDecimalObjFromTextBox(quantityBox);
            tradePlan.SharePerContract = GdiHelper.GetDecimalObjFromTextBox(sharesPerContractBox);
            tradePlan.StopLossPrice = GdiHelper.GetDecimalObjFromTextBox(stopLossPriceBox);

            tradePlan.Commission = GdiHelper.GetDecimalObjFromTextBox(commissionBox);
            tradePlan.TimeInMarket = GdiHelper.GetDecimalObjFromTextBox(timeInMarketBox);
            tradePlan.MarginPercent = GdiHelper.GetDecimalObjFromTextBox(marginPercentBox);
            tradePlan.AnnualInterestRate = GdiHelper.GetDecimalObjFromTextBox(interestRateBox);

        }

        /// <summary>
        /// Every value is written with two decimals except daily interest per share, which gets
        /// four.
        /// </summary>
        void ShowOutputValues(TradePlanOutputs outputs)
        {
            GdiHelper.SetDecimalObjToTextBox(targetPriceBox, outputs.TargetPrice, 2);
            // In reward/risk mode the plan's ratio is inverted for display; a RiskRewardRatio of
            // 0.25 shows as 4.00.
            if (rewardRisk)
            {
                GdiHelper.SetDecimalObjToTextBox(riskRewardRatioBox, (DecimalObj)decimal.One / outputs.RiskRewardRatio, 2);
            }
            else
            {
                GdiHelper.SetDecimalObjToTextBox(riskRewardRatioBox, outputs.RiskRewardRatio, 2);
            }
            GdiHelper.SetDecimalObjToTextBox(initialPercentRiskBox, outputs.InitialPercentRisk, 2);
            GdiHelper.SetDecimalObjToTextBox(initialDollarRiskBox, outputs.InitialDollarRisk, 2);
            GdiHelper.SetDecimalObjToTextBox(totalEntryCostBox, outputs.TotalEntryCost, 2);
            GdiHelper.SetDecimalObjToTextBox(breakEvenBox, outputs.BreakEven, 2);
            GdiHelper.SetDecimalObjToTextBox(requiredPercentIncreaseOnEntryBox, outputs.RequiredIncreaseOnEntryPercent, 2);
            GdiHelper.SetDecimalObjToTextBox(requiredDollarIncreaseOnEntryBox, outputs.RequiredIncreaseOnEntryDollar, 2);
            GdiHelper.SetDecimalObjToTextBox(profitBox, outputs.Profit, 2);
            GdiHelper.SetDecimalObjToTextBox(returnBox, outputs.Return, 2);
            GdiHelper.SetDecimalObjToTextBox(annualisedReturnBox, outputs.AnnualisedReturn, 2);
            GdiHelper.SetDecimalObjToTextBox(marginRequiredBox, outputs.MarginRequired, 2);
            GdiHelper.SetDecimalObjToTextBox(dailyInterestPerShareBox, outputs.DailyInterestPerShare, 4);
            GdiHelper.SetDecimalObjToTextBox(totalInterestNDaysBox, outputs.TotalInterest, 2);

        }
        /// <summary>
        /// Only enabled inputs count, so boxes disabled by the trade type or by the stop-loss and
        /// quantity gating never block OK/Apply. Convert.ToDecimal throws on blank or non-numeric
        /// text, and the first such box returns false. Example: entry 10 and stop loss 9 with a
        /// blank quantity fail, once TryEnableQuantityGroup has enabled the quantity box.
        /// </summary>
        bool AllInputsReady()
        {
            foreach (TextBox t in inputBoxes)
            {
                if (t.Enabled)
                {
                    try
                    {
                        Convert.ToDecimal(t.Text);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Enables the stop-loss box, label and calculator. If the box does not yet hold a ready
        /// decimal, it is tinted PowderBlue to show it still needs a value.
        /// </summary>
        void ActivateStopLossGroup()
        {
            stopLossPriceLbl.Enabled = true;
            stopLossPriceBox.Enabled = true;
            stopLossPriceBox.BackColor = GdiHelper.IsDecimalInputReady(stopLossPriceBox) ? SystemColors.Window : Color.PowderBlue;
            stopLossCalculatorPictureBox.Enabled = true;
        }
        void ActivateQuantityGroup()
        {
            quantityLbl.Enabled = true;
            quantityBox.Enabled = true;
            quantityBox.BackColor = GdiHelper.IsDecimalInputReady(quantityBox) ? SystemColors.Window : Color.PowderBlue;
            quantityCalculatorPictureBox.Enabled = true;
        }
        /// <summary>
        /// Disabling also resets the background to the control color, so a disabled box never keeps
        /// the PowderBlue prompt.
        /// </summary>
        void DeActivateStopLossGroup()
        {
            stopLossPriceLbl.Enabled = false;
            stopLossPriceBox.Enabled = false;
            stopLossPriceBox.BackColor = SystemColors.Control;
            stopLossCalculatorPictureBox.Enabled = false;
        }
        void DeActivateQuantityGroup()
        {
            quantityLbl.Enabled = false;
            quantityBox.Enabled = false;
            quantityBox.BackColor = SystemColors.Control;
            quantityCalculatorPictureBox.Enabled = false;
        }
        /// <summary>
        /// Stop loss unlocks only once entry is ready, and locks again if entry is cleared or
        /// becomes invalid.
        /// </summary>
        void TryEnableStopLossGroup()
        {
            if (GdiHelper.IsDecimalInputReady(entryBox))
            {
                ActivateStopLossGroup();
            }
            else
            {
                DeActivateStopLossGroup();
            }
        }
        /// <summary>
        /// Quantity needs both entry and stop loss, so the groups unlock in the order entry, stop
        /// loss, quantity.
        /// </summary>
        void TryEnableQuantityGroup()
        {
            if (GdiHelper.IsDecimalInputReady(entryBox)
                && GdiHelper.IsDecimalInputReady(stopLossPriceBox))
            {
                ActivateQuantityGroup();
            }
            else
            {
                DeActivateQuantityGroup();
            }
        }
        /// <summary>
        /// Puts the whole-number day count into the CFD margin cost label. Time in market 7 gives
        /// Margin Cost 7 days:, while 1.5, blank or text fails Convert.ToInt32 and leaves the n
        /// placeholder. Every other trade type gets the plain Margin Cost: caption.
        /// </summary>
        void ManipulateTimeInMarket()
        {
            string s = " n ";
            try
            {
                // The spaces on both sides match the spaced n search text, so Replace swaps the
                // whole token and not an n inside a word.
                s = ' ' + Convert.ToInt32(timeInMarketBox.Text).ToString() + ' ';
            }
            catch
            {}
            switch (this.tradeTypeDropDownList.SelectedIndex)
            {
                case Constants.C_CFD_LONG_INDEX:
                case Constants.C_CFD_SHORT_INDEX:
                    totalInterestNDaysLbl.Text = "Margin Cost n days:".Replace(" n ", s);
                    break;
                case Constants.C_SHARES_LONG_INDEX:
                case Constants.C_SHARES_SHORT_INDEX:
                case Constants.C_OPTIONS_CALL_INDEX:
                case Constants.C_OPTIONS_PUT_INDEX:
                    totalInterestNDaysLbl.Text = "Margin Cost:";
                    break;
            }
        }

        /// <summary>
        /// Profit is checked before % Return, and Price is the fallback when neither is checked.
        /// </summary>
        CAL_TYPE GetCalculationOption()
        {
            if(profitRadioBt.Checked)
                return CAL_TYPE.PROFIT;
            if(returnRadioBt.Checked)
                return CAL_TYPE.PERCENT_RETURN;
            return CAL_TYPE.PRICE;
        }

        /// <summary>
        /// Assigns all three buttons so that, for each of the three known values, only its button
        /// ends up checked. Each change raises CheckedChanged and recalculates.
        /// </summary>
        void SetCalculationOption(CAL_TYPE calType)
        {
            priceRadioBt.Checked = calType == CAL_TYPE.PRICE;
            profitRadioBt.Checked = calType == CAL_TYPE.PROFIT;
            returnRadioBt.Checked = calType == CAL_TYPE.PERCENT_RETURN;
        }

        /// <summary>
        /// Snapshots the given trade type's inputs, including last price and symbol, which
        /// Calculate never uses. idx must lie below C_TRADE_PLAN_COUNT. The slot object is reused,
        /// so each save overwrites the previous one for that type.
        /// </summary>
        void SaveInputs(int idx)
        {
            if(savedInputsLookup[idx] == null )
                savedInputsLookup[idx] = new SavedTradePlan();
            
            savedInputsLookup[idx].AnnualInterestRate = GdiHelper.GetDecimalObjFromTextBox(interestRateBox);
            savedInputsLookup[idx].CalculationOption = GetCalculationOption();
            savedInputsLookup[idx].Commission = GdiHelper.GetDecimalObjFromTextBox(commissionBox);
            savedInputsLookup[idx].Entry = GdiHelper.GetDecimalObjFromTextBox(entryBox);
            savedInputsLookup[idx].LastPrice = GdiHelper.GetDecimalObjFromTextBox(lastPriceBox);
            savedInputsLookup[idx].MarginPercent = GdiHelper.GetDecimalObjFromTextBox(marginPercentBox);
            savedInputsLookup[idx].Quantity = GdiHelper.GetDecimalObjFromTextBox(quantityBox);
            savedInputsLookup[idx].SharePerContract = GdiHelper.GetDecimalObjFromTextBox(sharesPerContractBox);
            savedInputsLookup[idx].StopLossPrice = GdiHelper.GetDecimalObjFromTextBox(stopLossPriceBox);
            savedInputsLookup[idx].Symbol = symbolBox.Text;
            savedInputsLookup[idx].Target = GdiHelper.GetDecimalObjFromTextBox(targetBox);
            savedInputsLookup[idx].TimeInMarket = GdiHelper.GetDecimalObjFromTextBox(timeInMarketBox);
        }
        /// <summary>
        /// Restores the slot for the current dropdown index, setting the calculation option before
        /// the numeric boxes. Setting symbolBox.Text here reruns the last-price lookup.
        /// </summary>
        void LoadSavedInputs()
        {
            int idx = tradeTypeDropDownList.SelectedIndex;
            if (savedInputsLookup[idx] != null)
            {
                GdiHelper.SetDecimalObjToTextBox2(interestRateBox, savedInputsLookup[idx].AnnualInterestRate, 2);
                SetCalculationOption(savedInputsLookup[idx].CalculationOption);
                GdiHelper.SetDecimalObjToTextBox2(commissionBox, savedInputsLookup[idx].Commission, 2);
                GdiHelper.SetDecimalObjToTextBox2(entryBox, savedInputsLookup[idx].Entry, 2);
                GdiHelper.SetDecimalObjToTextBox2(lastPriceBox, savedInputsLookup[idx].LastPrice, 2);
                GdiHelper.SetDecimalObjToTextBox2(marginPercentBox, savedInputsLookup[idx].MarginPercent, 2);
                GdiHelper.SetDecimalObjToTextBox2(stopLossPriceBox, savedInputsLookup[idx].StopLossPrice, 2);
                GdiHelper.SetDecimalObjToTextBox2(quantityBox, savedInputsLookup[idx].Quantity, 2);
                GdiHelper.SetDecimalObjToTextBox2(sharesPerContractBox, savedInputsLookup[idx].SharePerContract, 2);
                symbolBox.Text = savedInputsLookup[idx].Symbol;
                GdiHelper.SetDecimalObjToTextBox2(targetBox, savedInputsLookup[idx].Target, 2);
                GdiHelper.SetDecimalObjToTextBox2(timeInMarketBox, savedInputsLookup[idx].TimeInMarket, 2);

            }
        }
        #endregion Calculation


        #region Event_Handling

        /// <summary>
        /// Shared handler for input TextChanged, radio CheckedChanged and the ratio toggle. Only
        /// text-box senders trigger coloring, the label refresh and the stop-loss/quantity gating.
        /// Every caller then recalculates and rechecks whether OK and Apply are enabled.
        /// </summary>
        void ValidateInputText(object sender, EventArgs e)
        {
            if (sender is TextBox)
            {
                GdiHelper.ColorTextBox((TextBox)sender);
                ManipulateTimeInMarket();
                TryEnableStopLossGroup();
                TryEnableQuantityGroup();
            }

            // Runs on every keystroke even while inputs are incomplete; the plan receives whatever
            // GetDecimalObjFromTextBox returns for blank or invalid text.
            Calculate();

            bool allInputsReady = AllInputsReady();
            okBt.Enabled = allInputsReady;
            applyBt.Enabled = allInputsReady;
           
        }

        /// <summary>
        /// Opens the stop-loss helper seeded with the current entry and quantity. Shares long, CFD
        /// long and calls count as long, and every other index, including puts, is treated as
        /// short.
        /// </summary>
        void stopLossCalculatorPictureBox_Click(object sender, EventArgs e)
        {
            DecimalObj entry = GdiHelper.GetDecimalObjFromTextBox(entryBox);
            DecimalObj qty = GdiHelper.GetDecimalObjFromTextBox(quantityBox);
            Model.StopLoss.STOP_LOSS_TYPE slType = Model.StopLoss.STOP_LOSS_TYPE.LONG;
            switch (tradeTypeDropDownList.SelectedIndex)
            {
                case Constants.C_SHARES_LONG_INDEX:
                case Constants.C_CFD_LONG_INDEX:
                case Constants.C_OPTIONS_CALL_INDEX:
                    slType = Model.StopLoss.STOP_LOSS_TYPE.LONG;
                    break;
                default:
                    slType = Model.StopLoss.STOP_LOSS_TYPE.SHORT;
                    break;
            }

            StopLossCalculator stopLossCalculator = new StopLossCalculator(entry, qty, slType);
            stopLossCalculator.ShowDialog();

            // Writes back only on an OK result and only for non-null values. Each write raises
            // TextChanged, which recalculates.
            if (stopLossCalculator.DialogResult == DialogResult.OK)
            {
                if (stopLossCalculator.StopLossTarget != null)
                {
                    GdiHelper.SetDecimalObjToTextBox(stopLossPriceBox, stopLossCalculator.StopLossTarget, 2);
                }
                if (stopLossCalculator.Quantity != null)
                {
                    GdiHelper.SetDecimalObjToTextBox(quantityBox, stopLossCalculator.Quantity, 2);
                }
            }
        }


        /// <summary>
        /// Seeds the quantity helper with entry and stop loss, and writes back a non-null quantity
        /// only on OK.
        /// </summary>
        void quantityCalculatorPictureBox_Click(object sender, EventArgs e)
        {
            DecimalObj entry = GdiHelper.GetDecimalObjFromTextBox(entryBox);
            DecimalObj sl = GdiHelper.GetDecimalObjFromTextBox(stopLossPriceBox);
            QuantityCalculator qtyCalculator = new QuantityCalculator(entry, sl);
            qtyCalculator.ShowDialog();

            if (qtyCalculator.DialogResult == DialogResult.OK
                && qtyCalculator.QuantityToTrade != null)
            {
                GdiHelper.SetDecimalObjToTextBox(quantityBox, qtyCalculator.QuantityToTrade, 2);
            }
        }


        /// <summary>
        /// Clears the text and resets to Price, but does not restore the trade type's defaults or
        /// saved inputs.
        /// </summary>
        void clearBt_Click(object sender, EventArgs e)
        {
            ClearTextBoxesInTradePlannerPage();
        }

        /// <summary>
        /// Apply runs first so subscribers get the values before Close, which OnClosing turns into
        /// a hide.
        /// </summary>
        void okBt_Click(object sender, EventArgs e)
        {
            Apply();
            Close();
        }

        /// <summary>
        /// Also reached by Escape, since this button is the form's CancelButton.
        /// </summary>
        void cancelBt_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion Event_Handling


        #region HelpManipulation
        /// <summary>
        /// Looks up help text by the box name with Box removed, so stopLossPriceBox maps to the
        /// stoplossprice entry in getDescription. Only TextBox senders pass the type check, so
        /// other controls wired to this handler, such as the trade type list, get no tooltip here.
        /// </summary>
        private void TextBoxMouseHover(object sender, EventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox t = (TextBox)sender;
                if (t.Enabled == true)
                {
                    // Set up the delays for the ToolTip.
                    toolTip.AutoPopDelay = 5000;
                    toolTip.InitialDelay = 50;

                    toolTip.SetToolTip(t, getDescription(t.Name.Replace("Box", "")));
                }
            }
        }

        /// <summary>
        /// Radio buttons use their full name as the key, for example priceRadioBt.
        /// </summary>
        private void RadioMouseHover(object sender, EventArgs e)
        {
            if (sender is RadioButton)
            {
                RadioButton t = (RadioButton)sender;
                if (t.Enabled == true)
                {
                    // Set up the delays for the ToolTip.
                    toolTip.AutoPopDelay = 5000;
                    toolTip.InitialDelay = 50;

                    toolTip.SetToolTip(t, getDescription(t.Name));
                }
            }
        }


        /// <summary>
        /// Labels have Lbl removed, so a label and its box share one description;
        /// initialDollarRiskLbl and initialDollarRiskBox both map to initialdollarrisk.
        /// </summary>
        private void LabelMouseHover(object sender, EventArgs e)
        {
            if (sender is Label)
            {
                Label t = (Label)sender;
                if (t.Enabled == true)
                {
                    // Set up the delays for the ToolTip.
                    toolTip.AutoPopDelay = 5000;
                    toolTip.InitialDelay = 50;

                    toolTip.SetToolTip(t, getDescription(t.Name.Replace("Lbl", "")));
                }
            }
        }
        #endregion HelpManipulation


        #region Printing
        /// <summary>
        /// Holds the last capture. printDocument_PrintPage draws it, so CaptureScreen must run
        /// before each Print.
        /// </summary>
        Bitmap memoryImage;
        /// <summary>
        /// Copies the screen rectangle at the form's position and outer size, border included, so
        /// whatever is visible there at that moment is what prints. The form's Graphics sets the
        /// bitmap's resolution.
        /// </summary>
        void CaptureScreen()
        {
            using (Graphics myGraphics = this.CreateGraphics())
            {
                Size s = this.Size;
                memoryImage = new Bitmap(s.Width, s.Height, myGraphics);
                using (Graphics memoryGraphics = Graphics.FromImage(memoryImage))
                {
                    memoryGraphics.CopyFromScreen(this.Location.X, this.Location.Y, 0, 0, s);
                }
            }
        }
        /// <summary>
        /// Draws the capture at the page origin. HasMorePages is never set, so each job prints a
        /// single page.
        /// </summary>
        private void printDocument_PrintPage(System.Object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            e.Graphics.DrawImage(memoryImage, 0, 0);
        }

        /// <summary>
        /// The capture comes first because the PrintPage handler reads memoryImage.
        /// </summary>
        private void printBt_Click(object sender, EventArgs e)
        {
            CaptureScreen();
            printDocument.Print();
        }

        #endregion Printing
        #region BullCharts

        /// <summary>
        /// Matching is case-insensitive through ToLower on the key built by the hover handlers, and
        /// unknown keys return an empty string. The ratio text depends on the current rewardRisk
        /// mode.
        /// </summary>
        string getDescription(string name)
        {
            string desc = "";
            switch (name.ToLower())
            {
                case "entry":
                    desc = "Your intended purchase price.";
                    break;
                case "target":
                    desc = "Your desired target price, or profit amount, or %Return\n(and check the relevant radio button below it).";
                    break;
                case "stoplossprice":
                    desc = "Your intended Stop Loss value, or use the Calculator to assist.";
                    break;
                case "quantity":
                    desc = "Your intended Quantity (or Number of Contracts for Options),\nor use the Calculator to assist.";
                    break;
                case "sharespercontact":
                    desc = "The number of Shares per Contract.";
                    break;
                case "commission":
                    desc = "The total amount of brokerage (or Commission) \napplicable for the Entry.";
                    break;
                case "timeinmarket":
                    desc = "Your estimated number of days in the market \n(used for the Annual Return % amount).";
                    break;
                case "marginpercent":
                    desc = "For CFDs — The Margin percent amount that is \nrequired by the CFD provider (% amount).";
                    break;
                case "interestrate":
                    desc = "For CFDs — The annual interest rate charged \nfor overnight positions (% amount).";
                    break;
                case "riskrewardratio":
                    if (rewardRisk)
                        desc = "This is the ratio of Reward to Risk - For good profitable outcomes \nwe are looking for Reward/Risk greater than about 2 or 3.";
                    else
                        desc = "This is the ratio of Risk to Reward - For good profitable outcomes \nwe are looking for Risk/Reward less than about 0.5 or 0.3.";
                    break;
                case "initialpercentrisk":
                    desc = "The initial risk (%) derived as (Entry-StopLoss) / Entry.";
                    break;
                case "initialdollarrisk":
                    desc = "The initial risk amount ($) derived as \n(Entry-StopLoss) * Qty.";
                    break;
                case "totalentrycost":
                    desc = "The cost of the trade entry, including the Brokerage amount.";
                    break;
                case "breakeven":
                    desc = "The share price that is required in order to break even on this trade.";
                    break;
                case "profit":
                    desc = "The anticipated profit assuming a trade exit at the\nTarget price. and factoring in two times the\nBrokerage.";
                    break;
                case "return":
                    desc = "Profit/Entry cost (including all brokerage).";
                    break;
                case "annualisedreturn":
                    desc = "The Percentage Return annualised.";
                    break;
                case "marginrequired":
                    desc = "For CFDs — The amount of margin that is required\nby the CFD provider.";
                    break;
                case "dailyinterestpershare":
                    desc = "The dollar amount of interest that is charged per\nshare per day for overnight positions.";
                    break;
                case "totalinterestndays":
                    desc = "The Margin Cost for the expected 'Time in Market'.";
                    break;
                case "priceradiobt":
                    desc = "Indicate the Target amount entered is the Price.";
                    break;
                case "profitradiobt":
                    desc = "Indicate the Target amount entered is the desired Profit amount.";
                    break;
                case "returnradiobt":
                    desc = "Indicate the Target amount entered is the desired Percentage Return.";
                    break;
                case "sharespercontract":
                    desc = "For Options - the number of Shares per Contract.";
                    break;
                default:
                    desc = "";
                    break;
            }
            return desc;
        }
        #endregion BullCharts

        /// <summary>
        /// Called directly on each symbol text change. A blank or whitespace-only symbol skips the
        /// lookup and leaves the last price box unchanged; otherwise the trimmed symbol is looked
        /// up, and one that is not found shows NotFound.
        /// </summary>
        private void symbolBox_TextChanged_Timer_Tick(object sender, EventArgs e)
        {
            if (symbolBox.Text != null && string.Empty != symbolBox.Text.Trim())
            {
                decimal? last = GetLastPrice(symbolBox.Text.Trim());
                if (last != null)
                    lastPriceBox.Text = last.ToString();
                else
                    lastPriceBox.Text = "NotFound";
            }
            bDelayed = false;
        }

        /// <summary>
        /// Returns null when the data source has no security for the symbol. Uses _dataSource with
        /// no null check, so SetDataSourceParameters must have run first.
        /// </summary>
        private decimal? GetLastPrice(string symbol)
        {
            Security sec = _dataSource.GetSecurity(symbol);
            if (sec != null)
            {
                // Converting Last to its string form and parsing it back yields the PriceField
                // passed to the info provider.
                string fldName = PriceFieldUtils.ToString(PriceField.Last);
                PriceField fld = PriceFieldUtils.Parse(fldName);
                return (decimal?)_securityInfoProvider.GetPriceFieldInfo(sec, fld);
            }
            return null;
        }

        /// <summary>
        /// Forwards straight to the tick handler, so every keystroke in the symbol box triggers a
        /// lookup.
        /// </summary>
        private void symbolBox_TextChanged(object sender, EventArgs e)
        {
            symbolBox_TextChanged_Timer_Tick(sender, e);
        }


        /// <summary>
        /// Raises ApplyEvent without closing, unlike OK.
        /// </summary>
        private void applyBt_Click(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Each numeric field is assigned only when its box parses, so a blank target, stop loss,
        /// entry or break even leaves that property unassigned. Break even is parsed from the
        /// two-decimal result text. The symbol is always passed as typed.
        /// </summary>
        private void Apply()
        {
            if(ApplyEvent != null)
            {
                TradeCalculatorEventArgs args = new TradeCalculatorEventArgs();
                decimal temp = 0;
                if (decimal.TryParse(targetBox.Text , out temp))
                    args.Target = temp;
                if (decimal.TryParse(stopLossPriceBox.Text, out temp))
                    args.StopLoss = temp;
                if (decimal.TryParse(entryBox.Text, out temp))
                    args.Entry = temp;
                if (decimal.TryParse(breakEvenBox.Text, out temp))
                    args.BreakEven = temp;
                args.Symbol = symbolBox.Text;

                ApplyEvent(this, args);
            }
        }

		/// <summary>
		/// Flips the ratio direction, updates the label, then reruns ValidateInputText with the
		/// picture box as sender. That sender skips the text-box steps and only recalculates, so
		/// the ratio box shows the inverted value.
		/// </summary>
		private void RiskRewardPictureBox_Click(object sender, EventArgs e)
		{
			rewardRisk = !rewardRisk;
			if (rewardRisk)
				this.riskRewardRatioLbl.Text = "Reward/Risk Ratio:";
			else
				this.riskRewardRatioLbl.Text = "Risk/Reward Ratio:";

            this.ValidateInputText(sender, e);
		}
	}
}
