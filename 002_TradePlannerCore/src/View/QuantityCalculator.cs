/*
 * Provides a dialog that works out a quantity to trade from an entry price and stop-loss price
 * handed in by the caller, using one of three methods picked from a list. Choosing a method clears
 * and relabels a shared row of six parameter boxes and shows only the ones that method uses. Every
 * edit to a box recolors it and reruns Calculate, which builds a fresh method object, feeds it the
 * parsed boxes and writes the results back into read-only boxes. The OK button is enabled only
 * while the latest result has a quantity, and the caller reads it through QuantityToTrade after
 * the dialog closes with OK. Static fields carry the chosen method and the six box texts from one
 * accepted dialog to the next instance, and Load restores them before showing the entry price.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TradePlanner.Core.Type;
using TradePlanner.Core.Model;
using TradePlanner.Core.Model.Quantity;

namespace TradePlanner.Core.View
{
    #region Helper classess
    
    /// <summary>
    /// Holds integer shortcuts for list positions and parameter-box positions, so code indexes
    /// methodListBox, lblParams, tbParams and savedParams by name rather than by literal.
    /// </summary>
    internal class Constants
    { 
        /// <summary>
        /// Short cuts on methods in the ListBox
        /// </summary> 
        public const int C_SHARES_LONG_INDEX = 0;
        public const int C_SHARES_SHORT_INDEX = 1;
        public const int C_CFD_LONG_INDEX = 2;
        public const int C_CFD_SHORT_INDEX = 3;
        public const int C_OPTIONS_CALL_INDEX = 4;
        public const int C_OPTIONS_PUT_INDEX = 5;
        public const int C_TRADE_PLAN_COUNT = 6;

        public const int C_STOP_LOSS_FIXED_PT_INDEX = 0;
        public const int C_TWO_STOP_LOSS_RULE_INDEX = 1;

        public const int C_STOP_LOSS_FIXED_PT_PT_2_RISK_POS = 0;
        public const int C_STOP_LOSS_FIXED_PT_SL_DL_POS = 1;
        public const int C_STOP_LOSS_FIXED_PT_END_POS = 2;

        public const int C_TWO_STOP_LOSS_RULE_TD_CAPITAL_POS = 0;
        public const int C_TWO_STOP_LOSS_RULE_PT_POS = 1;
        public const int C_TWO_STOP_LOSS_RULE_AVL_CAPITAL_POS = 2;
        public const int C_TWO_STOP_LOSS_RULE_QT_POS = 3;
        public const int C_TWO_STOP_LOSS_RULE_SL_DL_POS = 4;
        public const int C_TWO_STOP_LOSS_RULE_SL_PT_POS = 5;
        public const int C_TWO_STOP_LOSS_RULE_END_POS = 6;

        /// <summary>
        /// Slots into savedParams, one per parameter box in order param1Box to param6Box; the count
        /// also sizes lblParams and tbParams.
        /// </summary>
        public const int C_QUANTITY_MAX_PARAMS_1 = 0;
        public const int C_QUANTITY_MAX_PARAMS_2 = 1;
        public const int C_QUANTITY_MAX_PARAMS_3 = 2;
        public const int C_QUANTITY_MAX_PARAMS_4 = 3;
        public const int C_QUANTITY_MAX_PARAMS_5 = 4;
        public const int C_QUANTITY_MAX_PARAMS_6 = 5;
        public const int C_QUANTITY_MAX_PARAMS_COUNT = 6;        

        /// <summary>
        /// These must match the order of the items added to methodListBox in InitializeComponent:
        /// 2% Risk Rule is 0, Fixed Percentage 1, Fixed Dollar 2.
        /// </summary>
        public const int C_QUANTITY_TWO_RISK_RULE_INDEX = 0;
        public const int C_QUANTITY_FIXED_PT_INDEX = 1;
        public const int C_QUANTITY_FIXED_DL_INDEX = 2;

        /// <summary>
        /// Positions into lblParams and tbParams for each method; each END_POS is the number of
        /// rows that method shows, so with END_POS 5 the 2% rule shows param1 to param5 and leaves
        /// param6 hidden.
        /// </summary>
        public const int C_QUANTITY_TWO_RISK_RULE_TD_CAPITAL_POS = 0;
        public const int C_QUANTITY_TWO_RISK_RULE_PT_2_RISK_POS = 1;
        public const int C_QUANTITY_TWO_RISK_RULE_AVL_CAPITAL_POS = 2;
        public const int C_QUANTITY_TWO_RISK_RULE_SL_PRICE_POS = 3;
        public const int C_QUANTITY_TWO_RISK_RULE_AMT_OF_RISK_POS = 4;        
        public const int C_QUANTITY_TWO_RISK_RULE_END_POS = 5;

        public const int C_QUANTITY_FIXED_PT_TD_CAPITAL_POS = 0;
        public const int C_QUANTITY_FIXED_PT_PT_2_RISK_POS = 1;
        public const int C_QUANTITY_FIXED_PT_AVL_CAPITAL_POS = 2;
        public const int C_QUANTITY_FIXED_PT_END_POS = 3;

        public const int C_QUANTITY_FIXED_DL_TD_CAPITAL_POS = 0;
        public const int C_QUANTITY_FIXED_DL_END_POS = 1;

        /// <summary>
        /// This private constructor prevents this class from
        /// instantiating, since this is just a class that could 
        /// provides short cuts on the indices.
        /// </summary>
        private Constants() { }
    }

    #endregion

    /// <summary>
    /// Dialog that calculates the quantity to trade.
    /// </summary>
    public class QuantityCalculator : System.Windows.Forms.Form
    {
        #region Window
        private System.Windows.Forms.TextBox entryPriceBox;
        private System.Windows.Forms.Label entryPriceLbl;
        private System.Windows.Forms.Button okBt;
        private System.Windows.Forms.Button cancelBt;
        private System.Windows.Forms.ListBox methodListBox;
        private System.Windows.Forms.Label methodListLbl;
        private System.Windows.Forms.Label param4Lbl;
        private System.Windows.Forms.Label param3Lbl;
        private System.Windows.Forms.Label param2Lbl;
        private System.Windows.Forms.Label param1Lbl;
        private System.Windows.Forms.Label param5Lbl;
        private System.Windows.Forms.Label param6Lbl;
        private System.Windows.Forms.Label quantityToTradeLbl;
        private System.Windows.Forms.TextBox param1Box;
        private System.Windows.Forms.TextBox param2Box;
        private System.Windows.Forms.TextBox param3Box;
        private System.Windows.Forms.TextBox param4Box;        
        private System.Windows.Forms.TextBox param5Box;
        private System.Windows.Forms.TextBox param6Box;
        private System.Windows.Forms.TextBox quantityToTradeBox;
        #endregion
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Controller properties

        /// <summary>
        /// Result of the most recent Calculate, replaced on every recalculation, including with
        /// null when the method produces no quantity.
        /// </summary>
        private DecimalObj quantityToTrade = null;

        /// <summary>
        /// Gets the quantity to trade.
        /// </summary>
        public DecimalObj QuantityToTrade
        {
            get { return quantityToTrade; }
        }

        /// <summary>
        /// Stop-loss price from the caller; it seeds CollectInputValues and the 2% rule's stop-loss
        /// box, and okBt_Click may replace it.
        /// </summary>
        private DecimalObj stopLossPrice = null;

        /// <summary>
        /// Entry price from the caller, shown read-only in entryPriceBox and passed to every method
        /// object.
        /// </summary>
        private DecimalObj entryPrice = null;

        #endregion

        /// <summary>
        /// Short cuts to params array.
        /// </summary>
        /// 
        private Label[] lblParams;

        /// <summary>
        /// Short cut to parame array.
        /// </summary>
        private TextBox[] tbParams;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entryPrice">The entry price of the order.</param>
        /// <param name="stopLossPrice">The stop loss price of the order.</param>
        public QuantityCalculator(DecimalObj entryPrice, DecimalObj stopLossPrice)
        {
            // The controls must exist before the arrays below capture them.
            InitializeComponent();

            // Array order fixes the mapping from position constants to controls: position 0 is
            // param1, position 5 is param6.
            lblParams = new Label[Constants.C_QUANTITY_MAX_PARAMS_COUNT]         
            { param1Lbl, param2Lbl, param3Lbl, param4Lbl, param5Lbl, param6Lbl};
            
            tbParams = new TextBox[Constants.C_QUANTITY_MAX_PARAMS_COUNT] 
            { param1Box, param2Box, param3Box, param4Box, param5Box, param6Box};

            this.entryPrice = entryPrice;
            this.stopLossPrice = stopLossPrice;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows form designer generated initialization code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuantityCalculator));
            this.cancelBt = new System.Windows.Forms.Button();
            this.okBt = new System.Windows.Forms.Button();
            this.param5Lbl = new System.Windows.Forms.Label();
            this.param4Lbl = new System.Windows.Forms.Label();
            this.param3Lbl = new System.Windows.Forms.Label();
            this.param2Lbl = new System.Windows.Forms.Label();
            this.param1Lbl = new System.Windows.Forms.Label();
            this.quantityToTradeLbl = new System.Windows.Forms.Label();
            this.quantityToTradeBox = new System.Windows.Forms.TextBox();
            this.entryPriceLbl = new System.Windows.Forms.Label();
            this.methodListLbl = new System.Windows.Forms.Label();
            this.param5Box = new System.Windows.Forms.TextBox();
            this.param4Box = new System.Windows.Forms.TextBox();
            this.param3Box = new System.Windows.Forms.TextBox();
            this.param2Box = new System.Windows.Forms.TextBox();
            this.param1Box = new System.Windows.Forms.TextBox();
            this.entryPriceBox = new System.Windows.Forms.TextBox();
            this.methodListBox = new System.Windows.Forms.ListBox();
            this.param6Lbl = new System.Windows.Forms.Label();
            this.param6Box = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cancelBt
            // 
            this.cancelBt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBt.Location = new System.Drawing.Point(232, 232);
            this.cancelBt.Name = "cancelBt";
            this.cancelBt.Size = new System.Drawing.Size(75, 23);
            this.cancelBt.TabIndex = 36;
            this.cancelBt.Text = "Cancel";
            this.cancelBt.Click += new System.EventHandler(this.cancelBt_Click);
            // 
            // okBt
            // 
            this.okBt.Enabled = false;
            this.okBt.Location = new System.Drawing.Point(152, 232);
            this.okBt.Name = "okBt";
            this.okBt.Size = new System.Drawing.Size(75, 23);
            this.okBt.TabIndex = 35;
            this.okBt.Text = "OK";
            this.okBt.Click += new System.EventHandler(this.okBt_Click);
            // 
            // param5Lbl
            // 
            this.param5Lbl.Location = new System.Drawing.Point(136, 144);
            this.param5Lbl.Name = "param5Lbl";
            this.param5Lbl.Size = new System.Drawing.Size(104, 23);
            this.param5Lbl.TabIndex = 34;
            this.param5Lbl.Text = "param 5:";
            // 
            // param4Lbl
            // 
            this.param4Lbl.Location = new System.Drawing.Point(136, 120);
            this.param4Lbl.Name = "param4Lbl";
            this.param4Lbl.Size = new System.Drawing.Size(104, 23);
            this.param4Lbl.TabIndex = 33;
            this.param4Lbl.Text = "param 4:";
            // 
            // param3Lbl
            // 
            this.param3Lbl.Location = new System.Drawing.Point(136, 96);
            this.param3Lbl.Name = "param3Lbl";
            this.param3Lbl.Size = new System.Drawing.Size(104, 23);
            this.param3Lbl.TabIndex = 32;
            this.param3Lbl.Text = "param 3:";
            // 
            // param2Lbl
            // 
            this.param2Lbl.Location = new System.Drawing.Point(136, 72);
            this.param2Lbl.Name = "param2Lbl";
            this.param2Lbl.Size = new System.Drawing.Size(104, 23);
            this.param2Lbl.TabIndex = 31;
            this.param2Lbl.Text = "param 2:";
            // 
            // param1Lbl
            // 
            this.param1Lbl.Location = new System.Drawing.Point(136, 48);
            this.param1Lbl.Name = "param1Lbl";
            this.param1Lbl.Size = new System.Drawing.Size(104, 23);
            this.param1Lbl.TabIndex = 30;
            this.param1Lbl.Text = "param 1:";
            // 
            // quantityToTradeLbl
            // 
            this.quantityToTradeLbl.Location = new System.Drawing.Point(136, 192);
            this.quantityToTradeLbl.Name = "quantityToTradeLbl";
            this.quantityToTradeLbl.Size = new System.Drawing.Size(104, 23);
            this.quantityToTradeLbl.TabIndex = 29;
            this.quantityToTradeLbl.Text = "Quantity To Trade:";
            // 
            // quantityToTradeBox
            // 
            this.quantityToTradeBox.Location = new System.Drawing.Point(240, 192);
            this.quantityToTradeBox.Name = "quantityToTradeBox";
            this.quantityToTradeBox.Size = new System.Drawing.Size(64, 20);
            this.quantityToTradeBox.TabIndex = 28;
            this.quantityToTradeBox.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // entryPriceLbl
            // 
            this.entryPriceLbl.Location = new System.Drawing.Point(136, 24);
            this.entryPriceLbl.Name = "entryPriceLbl";
            this.entryPriceLbl.Size = new System.Drawing.Size(104, 23);
            this.entryPriceLbl.TabIndex = 27;
            this.entryPriceLbl.Text = "Entry Price:";
            // 
            // methodListLbl
            // 
            this.methodListLbl.Location = new System.Drawing.Point(8, 8);
            this.methodListLbl.Name = "methodListLbl";
            this.methodListLbl.Size = new System.Drawing.Size(128, 16);
            this.methodListLbl.TabIndex = 26;
            this.methodListLbl.Text = "Calculation Methods:";
            // 
            // param5Box
            // 
            this.param5Box.Location = new System.Drawing.Point(240, 144);
            this.param5Box.Name = "param5Box";
            this.param5Box.Size = new System.Drawing.Size(64, 20);
            this.param5Box.TabIndex = 25;
            this.param5Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // param4Box
            // 
            this.param4Box.Location = new System.Drawing.Point(240, 120);
            this.param4Box.Name = "param4Box";
            this.param4Box.Size = new System.Drawing.Size(64, 20);
            this.param4Box.TabIndex = 24;
            this.param4Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // param3Box
            // 
            this.param3Box.Location = new System.Drawing.Point(240, 96);
            this.param3Box.Name = "param3Box";
            this.param3Box.Size = new System.Drawing.Size(64, 20);
            this.param3Box.TabIndex = 23;
            this.param3Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // param2Box
            // 
            this.param2Box.Location = new System.Drawing.Point(240, 72);
            this.param2Box.Name = "param2Box";
            this.param2Box.Size = new System.Drawing.Size(64, 20);
            this.param2Box.TabIndex = 22;
            this.param2Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // param1Box
            // 
            this.param1Box.Location = new System.Drawing.Point(240, 48);
            this.param1Box.Name = "param1Box";
            this.param1Box.Size = new System.Drawing.Size(64, 20);
            this.param1Box.TabIndex = 21;
            this.param1Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // entryPriceBox
            // 
            this.entryPriceBox.Location = new System.Drawing.Point(240, 24);
            this.entryPriceBox.Name = "entryPriceBox";
            this.entryPriceBox.Size = new System.Drawing.Size(64, 20);
            this.entryPriceBox.TabIndex = 20;
            // 
            // methodListBox
            // 
            this.methodListBox.Items.AddRange(new object[] {
            "2% Risk Rule",
            "Fixed Percentage",
            "Fixed Dollar"});
            this.methodListBox.Location = new System.Drawing.Point(8, 24);
            this.methodListBox.Name = "methodListBox";
            this.methodListBox.Size = new System.Drawing.Size(105, 134);
            this.methodListBox.TabIndex = 19;
            this.methodListBox.SelectedIndexChanged += new System.EventHandler(this.methodListBox_SelectedIndexChanged);
            // 
            // param6Lbl
            // 
            this.param6Lbl.Location = new System.Drawing.Point(136, 168);
            this.param6Lbl.Name = "param6Lbl";
            this.param6Lbl.Size = new System.Drawing.Size(104, 23);
            this.param6Lbl.TabIndex = 39;
            this.param6Lbl.Text = "param 6:";
            // 
            // param6Box
            // 
            this.param6Box.Location = new System.Drawing.Point(240, 168);
            this.param6Box.Name = "param6Box";
            this.param6Box.Size = new System.Drawing.Size(64, 20);
            this.param6Box.TabIndex = 38;
            this.param6Box.TextChanged += new System.EventHandler(this.ValidateInputText);
            // 
            // QuantityCalculator
            // 
            this.AcceptButton = this.okBt;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelBt;
            this.ClientSize = new System.Drawing.Size(314, 263);
            this.Controls.Add(this.param6Lbl);
            this.Controls.Add(this.param6Box);
            this.Controls.Add(this.cancelBt);
            this.Controls.Add(this.okBt);
            this.Controls.Add(this.param5Lbl);
            this.Controls.Add(this.param4Lbl);
            this.Controls.Add(this.param3Lbl);
            this.Controls.Add(this.param2Lbl);
            this.Controls.Add(this.param1Lbl);
            this.Controls.Add(this.quantityToTradeLbl);
            this.Controls.Add(this.quantityToTradeBox);
            this.Controls.Add(this.entryPriceLbl);
            this.Controls.Add(this.methodListLbl);
            this.Controls.Add(this.param5Box);
            this.Controls.Add(this.param4Box);
            this.Controls.Add(this.param3Box);
            this.Controls.Add(this.param2Box);
            this.Controls.Add(this.param1Box);
            this.Controls.Add(this.entryPriceBox);
            this.Controls.Add(this.methodListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuantityCalculator";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Quantity Calculator";
            this.Load += new System.EventHandler(this.QuantityCalculator_Load);
            this.Activated += new System.EventHandler(this.QuantityCalculator_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Either path changes methodListBox.SelectedIndex, which fires
        /// methodListBox_SelectedIndexChanged and lays out the parameter boxes before the entry
        /// price is shown.
        /// </summary>
        private void QuantityCalculator_Load(object sender, System.EventArgs e)
        {
            if (bSavedParams)
            {
                RestoreLastSettings();
            }
            else
            {
                SelectQuality2RiskRule();
            }

            // entryPriceBox has no TextChanged handler, so filling it does not trigger a
            // recalculation.
            entryPriceBox.Text = entryPrice.ToString();
            entryPriceBox.ReadOnly = true;
        }

        /// <summary>
        /// Selecting index 0 fires the list's change handler, which sets up the 2% rule boxes and
        /// prefills the stop-loss box.
        /// </summary>
        private void SelectQuality2RiskRule()
        { 
            methodListBox.SelectedIndex = Constants.C_QUANTITY_TWO_RISK_RULE_INDEX;
            quantityToTradeBox.ReadOnly = true;
        }

        /// <summary>
        /// Hides every parameter row, makes each box editable again and empties it, so a method's
        /// setup starts from a blank state; clearing a box that held text fires TextChanged and so
        /// runs Calculate.
        /// </summary>
        private void ResetAllTextBoxParams()
        {
            foreach (Label lbl in lblParams)
            { 
                lbl.Visible = false;
            }

            foreach (TextBox tb in tbParams)
            {
                 tb.Visible = false;
                 tb.ReadOnly = false;
                 tb.Clear();
            }
        }      

        /// <summary>
        /// These statics are shared by every instance of the dialog in the process, so values saved
        /// on OK survive into the next dialog opened; selectedRuleIndex is only read once
        /// bSavedParams is true.
        /// </summary>
        private static int selectedRuleIndex = -1;
        private static string[] savedParams = new string[Constants.C_QUANTITY_MAX_PARAMS_COUNT];
        private static bool bSavedParams = false;

        /// <summary>
        /// Handles TextChanged for the six parameter boxes and quantityToTradeBox: it recolors the
        /// box by whether its text parses as a decimal, then recomputes everything, so writes to
        /// these boxes from code also pass through here.
        /// </summary>
        private void ValidateInputText(object sender, EventArgs e)
        {
            if (sender is TextBox)
            {
                GdiHelper.ColorTextBox((TextBox)sender);
            }
            Calculate();
        }
        
        /// <summary>
        /// A new method object is built for the selected index on each call, so no calculation
        /// state carries over between edits; collect, calculate, show must run in that order
        /// because the method needs its inputs before computing and results are read only
        /// afterwards.
        /// </summary>
        private void Calculate()
        { 
            BaseMethod method = null;

            switch (methodListBox.SelectedIndex)
            {
                case Constants.C_QUANTITY_FIXED_PT_INDEX:
                    method = new FixedPercentage();
                    break;
                case Constants.C_QUANTITY_FIXED_DL_INDEX:
                    method = new FixedDollar();
                    break;
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    method = new TwoRiskRule();
                    break;
                default: MessageBox.Show("Not Implemented"); break;
            }

            CollectInputValues(method);         
            method.Calculate();
            ShowOutputValues(method);
        }

        /// <summary>
        /// The caller's prices are copied first, then the parsed box values;
        /// GetDecimalObjFromTextBox yields null for text that does not parse, such as an empty box,
        /// so the method receives null for missing inputs.
        /// </summary>
        private void CollectInputValues(BaseMethod method)
        {
            method.EntryPrice = entryPrice;
            method.StopLossPrice = stopLossPrice;

            switch (methodListBox.SelectedIndex)
            {
                case Constants.C_QUANTITY_FIXED_PT_INDEX:
                    FixedPercentage fp = (FixedPercentage)method;
                    fp.TradingCaptial = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_FIXED_PT_TD_CAPITAL_POS]);
                    fp.PercentageToRisk = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_FIXED_PT_PT_2_RISK_POS]);
                    break;
                case Constants.C_QUANTITY_FIXED_DL_INDEX:
                    FixedDollar fd = (FixedDollar)method;
                    fd.TradingCapital = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_FIXED_DL_TD_CAPITAL_POS]);
                    break;
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    // For the 2% rule the stop-loss box value overrides the caller's price set
                    // above, so an edit in that box wins.
                    TwoRiskRule d = (TwoRiskRule)method;
                    d.TradingCaptial = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_TD_CAPITAL_POS]);
                    d.PercentageToRisk = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_PT_2_RISK_POS]);
                    d.StopLossPrice = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_SL_PRICE_POS]);
                    break;
            }                    
        }

        /// <summary>
        /// Results are written back only when the inputs each method needs parse, so half-typed
        /// input does not overwrite the shown outputs; SetDecimalObjToTextBox rounds to two places
        /// with Decimal.Round's default to-even midpoint, so 12.345 shows as 12.34, and writes N/A
        /// for a null result.
        /// </summary>
        private void ShowOutputValues(BaseMethod method)
        { 
            switch (methodListBox.SelectedIndex)
            { 
                case Constants.C_QUANTITY_FIXED_DL_INDEX:
                    FixedDollar fd = (FixedDollar)method;

                    // Fixed dollar needs only the trading capital box to parse before showing the
                    // quantity.
                    if (GdiHelper.IsDecimalInputReady(
                        tbParams[Constants.C_QUANTITY_FIXED_DL_TD_CAPITAL_POS]))
                    {
                        GdiHelper.SetDecimalObjToTextBox(quantityToTradeBox,
                            fd.QuantityToTrade, 2);
                    }
                    break;
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    TwoRiskRule d = (TwoRiskRule)method;

                    // Capital and percentage must both parse before anything is shown.
                    if (GdiHelper.IsDecimalInputReady(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_TD_CAPITAL_POS]) &&
                        GdiHelper.IsDecimalInputReady(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_PT_2_RISK_POS]))
                    {
                        // Available capital is written whether or not the stop-loss box parses.
                        GdiHelper.SetDecimalObjToTextBox(
                            tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_AVL_CAPITAL_POS],
                            d.AvailableCapital, 2);

                        // The stop loss box is editable and passed into the method; it also
                        // decides whether the risk amount and quantity are shown.
                        if (GdiHelper.IsDecimalInputReady(
                            tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_SL_PRICE_POS]))
                        {
                            // Amount of risk and quantity also need the stop-loss box; while it
                            // does not parse, both boxes keep whatever text they held.
                            GdiHelper.SetDecimalObjToTextBox(
                                tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_AMT_OF_RISK_POS],
                                d.AmountOfRisk, 2);
                            
                            GdiHelper.SetDecimalObjToTextBox(quantityToTradeBox,
                                d.QuantityToTrade, 2);
                        }                        
                    }
                    break;
                case Constants.C_QUANTITY_FIXED_PT_INDEX:
                    FixedPercentage fp = (FixedPercentage)method;

                    // Both inputs must parse; available capital and quantity are then shown
                    // together.
                    if (GdiHelper.IsDecimalInputReady(
                        tbParams[Constants.C_QUANTITY_FIXED_PT_TD_CAPITAL_POS]) &&
                        GdiHelper.IsDecimalInputReady(
                        tbParams[Constants.C_QUANTITY_FIXED_PT_PT_2_RISK_POS]))
                    {
                        GdiHelper.SetDecimalObjToTextBox(
                            tbParams[Constants.C_QUANTITY_FIXED_PT_AVL_CAPITAL_POS],
                            fp.AvailableCapital, 2);

                        GdiHelper.SetDecimalObjToTextBox(quantityToTradeBox,
                            fp.QuantityToTrade, 2);
                    }                    
                    break;
            }

            // These two lines run for every method regardless of the checks above, so OK follows
            // the method's result even when nothing was written to quantityToTradeBox.
            quantityToTrade = method.QuantityToTrade;
            okBt.Enabled = (method.QuantityToTrade != null);
        }
              
        /// <summary>
        /// Labels and shows positions 0 to 2; available capital at position 2 is read-only because
        /// ShowOutputValues fills it.
        /// </summary>
        private void SelectQuantityFixedPt()
        {
            lblParams[Constants.C_QUANTITY_FIXED_PT_TD_CAPITAL_POS].Text = 
                "Trading Capital:";
            lblParams[Constants.C_QUANTITY_FIXED_PT_PT_2_RISK_POS].Text = 
                "Percentage to Risk:";
            lblParams[Constants.C_QUANTITY_FIXED_PT_AVL_CAPITAL_POS].Text = 
                "Available Capital:";

            for (int j = 0; j < Constants.C_QUANTITY_FIXED_PT_END_POS; j++)
            { 
                lblParams[j].Visible = true;
                tbParams[j].Visible = true;
            }
            tbParams[Constants.C_QUANTITY_FIXED_PT_AVL_CAPITAL_POS].
                ReadOnly = true;
        }

        /// <summary>
        /// Shows only position 0, the trading capital box.
        /// </summary>
        private void SelectQuantityFixedDlIndex()
        { 
            lblParams[Constants.C_QUANTITY_FIXED_DL_TD_CAPITAL_POS].Text =
                "Trading Capital:";

            for (int j = 0; j < Constants.C_QUANTITY_FIXED_DL_END_POS; j++)
            {
                lblParams[j].Visible = true;
                tbParams[j].Visible = true;
            }
        }

        /// <summary>
        /// Labels and shows positions 0 to 4 and leaves param6 hidden; positions 2 and 4 are
        /// read-only outputs, while position 3 takes the stop-loss price.
        /// </summary>
        private void SelectQuantityTwoRiskRuleIndex()
        { 
            lblParams[Constants.C_QUANTITY_TWO_RISK_RULE_TD_CAPITAL_POS].Text =
                "Trading Capital:";
            lblParams[Constants.C_QUANTITY_TWO_RISK_RULE_PT_2_RISK_POS].Text =
                "Percentage to Risk:";
            lblParams[Constants.C_QUANTITY_TWO_RISK_RULE_AVL_CAPITAL_POS].Text =
                "Available Capital:";
            lblParams[Constants.C_QUANTITY_TWO_RISK_RULE_SL_PRICE_POS].Text =
                "Stop Loss Price:";
            lblParams[Constants.C_QUANTITY_TWO_RISK_RULE_AMT_OF_RISK_POS].Text =
                "Amount of Risk:";

            for (int j = 0; j < Constants.C_QUANTITY_TWO_RISK_RULE_END_POS; j++)
            {
                lblParams[j].Visible = true;
                tbParams[j].Visible = true;
            }

            tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_AVL_CAPITAL_POS].ReadOnly = true;
            tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_AMT_OF_RISK_POS].ReadOnly = true;

            // Prefilling the stop-loss box fires TextChanged, so a calculation runs as soon as the
            // rule is selected; the box stays empty when the caller gave no stop-loss price.
            tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_SL_PRICE_POS].Text =
                stopLossPrice == null ? string.Empty : stopLossPrice.ToString();
        }

        /// <summary>
        /// Resetting first matters: each Select method only turns on its own rows and locks its own
        /// output boxes, relying on ResetAllTextBoxParams having hidden and unlocked the rest.
        /// </summary>
        private void methodListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {           
            ResetAllTextBoxParams();
            switch (methodListBox.SelectedIndex)
            {
                case Constants.C_QUANTITY_FIXED_PT_INDEX:
                    SelectQuantityFixedPt();
                    break;
                case Constants.C_QUANTITY_FIXED_DL_INDEX:
                    SelectQuantityFixedDlIndex();
                    break;
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    SelectQuantityTwoRiskRuleIndex();
                    break;
            }
            SetFocus();
            // Recolors all six boxes, hidden ones included; read-only boxes keep their reset
            // color, and an editable empty box turns powder blue because empty text does not
            // parse.
            GdiHelper.ColorTextBoxes(tbParams);
        }

        /// <summary>
        /// For the 2% rule, stopLossPrice is replaced with the parsed text of the box at the
        /// amount-of-risk position, or null if it does not parse, before the settings are saved and
        /// the dialog closes with OK.
        /// </summary>
        private void okBt_Click(object sender, System.EventArgs e)
        {
            switch (methodListBox.SelectedIndex)
            {
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    stopLossPrice = GdiHelper.GetDecimalObjFromTextBox(
                        tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_AMT_OF_RISK_POS]);
                    break;
            }
            SaveLastSettings();     
            // QuantityToTrade now holds the last computed value for the caller to read after the
            // dialog returns OK.
            this.DialogResult = DialogResult.OK;   
            this.Close();
        }

        /// <summary>
        /// cancelBt is also the form's CancelButton with DialogResult Cancel set in
        /// InitializeComponent, so Escape closes the dialog as cancelled too.
        /// </summary>
        private void cancelBt_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void applyBt_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Moves focus to the selected method's first input each time the form becomes active.
        /// </summary>
        private void QuantityCalculator_Activated(object sender, System.EventArgs e)
        {
            SetFocus();            
        }

        /// <summary>
        /// Each method's first input is trading capital at position 0; nothing is focused when no
        /// method is selected.
        /// </summary>
        private void SetFocus()
        {
            switch (methodListBox.SelectedIndex)
            {
                case Constants.C_QUANTITY_FIXED_PT_INDEX:
                    tbParams[Constants.C_QUANTITY_FIXED_PT_TD_CAPITAL_POS].Focus();
                    break;
                case Constants.C_QUANTITY_FIXED_DL_INDEX:
                    tbParams[Constants.C_QUANTITY_FIXED_DL_TD_CAPITAL_POS].Focus();
                    break;
                case Constants.C_QUANTITY_TWO_RISK_RULE_INDEX:
                    tbParams[Constants.C_QUANTITY_TWO_RISK_RULE_TD_CAPITAL_POS].Focus();
                    break;
            }
        }

        /// <summary>
        /// Saves the list index and all six box texts, read-only computed ones included, into the
        /// statics; on restore the recalculation overwrites the computed boxes.
        /// </summary>
        private void SaveLastSettings()
        {
            bSavedParams = true;

            selectedRuleIndex = methodListBox.SelectedIndex;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_1] = param1Box.Text;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_2] = param2Box.Text;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_3] = param3Box.Text;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_4] = param4Box.Text;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_5] = param5Box.Text;
            savedParams[Constants.C_QUANTITY_MAX_PARAMS_6] = param6Box.Text;
        }

        /// <summary>
        /// The index must be set before the texts, because the selection change runs
        /// ResetAllTextBoxParams, which would erase any text written earlier; each text assignment
        /// then triggers a recalculation.
        /// </summary>
        private void RestoreLastSettings()
        {
            if (bSavedParams)
            {
                methodListBox.SelectedIndex = selectedRuleIndex;
                param1Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_1];
                param2Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_2];
                param3Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_3];
                param4Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_4];
                param5Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_5];
                param6Box.Text = savedParams[Constants.C_QUANTITY_MAX_PARAMS_6];
            }
        }
        #endregion
    }
}
