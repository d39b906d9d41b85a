/*
 * Supplies the text labels for portfolio views: activity choices for a dropdown, column header
 * strings grouped by screen, and a tooltip lookup keyed by those header strings. The static
 * constructor fills the lookup once, before first use of the class. Many constants in later
 * regions alias the transaction constants, so screens that share a header string also share one
 * tooltip entry. Callers look up a tooltip by the header text of the column they show, not by a
 * per-screen identifier.
 */
using System;
using System.Collections.Generic;

namespace PortfolioManager.Core.View
{
    /// <summary>
    /// Holds only compile-time constants plus two static fields, so the class is never instantiated
    /// and all state is the shared lookup and array.
    /// </summary>
    public static class Fields
    {
        #region Dropdown Lists

        /// <summary>
        /// The five activity labels in display order; any code that maps a selected index back to
        /// an activity depends on this order.
        /// </summary>
        public static readonly string[] ACTIVITY_DESC =
        {
            "Enter", 
            "Dividend Reinvestment", 
            "Bonus Issue", 
            "Rights Issue", 
            "Exit"
        };

        #endregion

        #region Tooltip descriptions

        /// <summary>
        /// Keys are plain header strings compared with the dictionary's default case-sensitive
        /// comparer, so "GST" and "Gst" are different keys. This initializer runs before the static
        /// constructor body, which is why the constructor can write into it.
        /// </summary>
        public static Dictionary<string, string> ToolTipDescLookup = new Dictionary<string, string>();

        #endregion

        #region Constants
        
        /// <summary>
        /// Transactions List View
        /// </summary>
        public const string TRN_ID = "Id";
        /// <summary>
        /// Column header text for the transactions list; other regions reuse these strings so the
        /// same tooltip matches across screens.
        /// </summary>
        public const string TRN_LAST_MODIFIED = "Last Modified";
        public const string TRN_SYMBOL = "Symbol";
        public const string TRN_TYPE = "Type";
        public const string TRN_POSITION = "Position";
        public const string TRN_QUANTITY = "Quantity";
        public const string TRN_TOTAL_COST = "Total Cost";
        public const string TRN_LAST_TRADE = "Last Trade";
        public const string TRN_LAST_PRICE = "Last Price";
        public const string TRN_MARKET_VALUE = "Market Value";
        public const string TRN_PROFIT = "Profit";
        public const string TRN_NOTE = "Note";

        /// <summary>
        /// Reads constants declared further down the class; this works because const values are
        /// fixed at compile time and need no initialization order. The indexer assignment replaces
        /// an existing key instead of throwing, so a later line with the same key string wins.
        /// </summary>
        static Fields()
        {
            ToolTipDescLookup[TRN_LAST_MODIFIED] = "Last Modified: When the record was last updated";
            ToolTipDescLookup[TRN_TYPE] = "Type: Shares, Options, Warrants, CFD or Other";
            ToolTipDescLookup[TRN_POSITION] = "Postion: Short or Long";
            ToolTipDescLookup[TRN_QUANTITY] = "Quantity: Quantity of shares held.";
            // The line break splits the tooltip over two lines when shown.
            ToolTipDescLookup[TRN_TOTAL_COST] = "Total Cost: Total of the Holding Costs for all transactions for a particular security.\r\n" + 
                                            " Holding Cost is (Quantity of Shares x Entry Price) + Brokerage + GST + Other Expenses.";
            ToolTipDescLookup[TRN_LAST_PRICE] = "Last Price: Last price the share traded at";
            ToolTipDescLookup[TRN_LAST_TRADE] = "Last Traded: Last time the share traded";
            // The key "Market Value" is shared by TRN_MARKET_VALUE, OPEN_POS_MARKET_VALUE,
            // MV_MARKET_VALUE and TR_MARKET_VALUE, so this entry serves all four screens.
            ToolTipDescLookup[TRN_MARKET_VALUE] = "Market Value: Quantity x Last Price";
            ToolTipDescLookup[TRN_PROFIT] = "Profit (Estimate): Total of all Holding Costs - Market Value\r\n" + 
                                            " if the shares were sold at that time";
            // The key "Transaction Date" comes from the activity form region below.
            ToolTipDescLookup[TRN_AVT_DATE] = "Transaction Date: The Entry or Exit date of the transaction.";
            ToolTipDescLookup[FDT_MARKET_CAP] = "Market Capitalisation: Shares on Issue x Last Price";
            // Keyed by "Return %", which OPEN_POS_RETURN and TR_RETURN also equal, so those
            // columns get this same tooltip.
            ToolTipDescLookup[TAX_RPT_RETURN] = "Return %: Entry Value/Profit";
            ToolTipDescLookup[TAX_RPT_ANNUAL_RETURN] = "Annual Return (%): ((Market Value/Entry Value)^(1/Years Held))-1";
            // "Days Held" equals OPEN_POS_DAYS_HELD as well, so open positions show this text too.
            ToolTipDescLookup[TAX_RPT_DAYS_HELD] = "Days Held: Entry date - Exit Date";
            ToolTipDescLookup[OPEN_POS_HOLDING_COST] = "Holding Cost: (Quantity of Shares x Entry Price)\r\n" +
                                                        "+ Brokerage + GST\r\n" +
                                                        "+Other Expenses";
            // Same key as the TRN_MARKET_VALUE entry above; this write overwrites that one, and
            // both hold identical text.
            ToolTipDescLookup[OPEN_POS_MARKET_VALUE] = "Market Value: Quantity x Last Price";
            ToolTipDescLookup[OPEN_POS_TAXABLE_LIABILITY] = "Taxable Profit (Estimate): The estimated profit that is taxable based on the applicable Tax Rule";
            // "Tax Rule" is also the value of TAX_RPT_TAX_RULE and CGT_TAX_RULE, so the tax report
            // and capital gains columns resolve here.
            ToolTipDescLookup[OPEN_POS_TAX_RULE] = "Tax Rule: Applicable tax rule for any profit or loss.";          
            ToolTipDescLookup[TR_ONE_DAY] = "TR (1d %): (Market Value of 1 day ago - Total Cost)/Total Cost";
            ToolTipDescLookup[TR_ONE_WEEK] = "TR (1w %): (Market Value of 1 week ago - Total Cost)/Total Cost";
            ToolTipDescLookup[TR_FOUR_WEEKS] = "TR (4wks %): (Market Value of 4 weeks ago - Total Cost)/Total Cost";
            ToolTipDescLookup[TR_THREE_MONTHS] = "TR (3mths %): (Market Value of 3 months ago - Total Cost)/Total Cost";
            ToolTipDescLookup[TR_ONE_YEAR] = "TR (1yr %: (Market Value of 1 year ago - Total Cost)/Total Cost";
            ToolTipDescLookup[TR_THREE_YEARS] = "TR (3yrs %): (Market Value of 3 years ago - Total Cost)/Total Cost";
            ToolTipDescLookup[MV_MOVEMENT_ONE_DAY] = "MV +/- (1d): (Price Today - Price 1 Day Ago) x Quantity";
            ToolTipDescLookup[MV_MOVEMENT_ONE_WEEK] = "MV +/- (1wk): (Price Today - Price 1 Week Ago) x Quantity";
            ToolTipDescLookup[MV_MOVEMENT_FOUR_WEEKS] = "MV +/- (4wks): (Price Today - Price 4 Weeks Ago) x Quantity";
            ToolTipDescLookup[MV_MOVEMENT_THREE_MONTHS] = "MV +/- (3mths): (Price Today - Price 3 Months Ago) x Quantity";
            ToolTipDescLookup[MV_MOVEMENT_ONE_YEAR] = "MV +/- (1yr): (Price Today - Price 1 Year Ago) x Quantity";
            ToolTipDescLookup[MV_MOVEMENT_THREE_YEARS] = "MV +/- (3yrs): (Price Today - Price 3 Years Ago) x Quantity";
            // Literal keys match TRN_AVT_GST and TAX_RPT_GST ("GST"), but not CGT_GST, whose value
            // is "Gst" and so finds no entry under the case-sensitive comparer.
            ToolTipDescLookup["GST"] = "GST: Goods and Services Tax";
            // Matches the "Brokerage" column in both the activity form and the tax report.
            ToolTipDescLookup["Brokerage"] = "Brokerage: The portion of the brokerage associated with the sale of the shares.\r\nOnly includes shares sold.";
        }

        #region Transactions - Form - Activity

        /// <summary>
        /// Aliases keep the activity form's column text equal to the transactions list's, so a
        /// change to TRN_ID or similar moves both.
        /// </summary>
        public const string TRN_ATV_ID = TRN_ID;
        public const string TRN_AVT_DATE = "Transaction Date";
        public const string TRN_AVT_PARCEL = "Parcel";
        /// <summary>
        /// Some values here lack spaces, unlike the other headers, so none of the tooltip keys
        /// above match them.
        /// </summary>
        public const string TRN_AVT_PARCEL_DISPLAY = "ParcelDisplay";
        public const string TRN_AVT_ACTIVITY = "Activity";
        public const string TRN_AVT_QUANTITY = TRN_QUANTITY;
        /// <summary>
        /// The four "2Total" names follow one pattern, pairing with Quantity, Brokerage, GST, Other
        /// Expenses and Total Cost above.
        /// </summary>
        public const string TRN_AVT_QUANTITY_2_TOTAL = "Quantity2Total";
        public const string TRN_AVT_ENTRY_PRICE = "Entry Price";
        public const string TRN_AVT_BROKERAGE = "Brokerage";
        public const string TRN_AVT_BROKERAGE_2_TOTAL = "Brokerage2Total";
        public const string TRN_AVT_GST = "GST";
        public const string TRN_AVT_GST_2_TOTAL = "Gst2Total";
        public const string TRN_AVT_OTHER_EXPENSES = "Other Expenses";
        public const string TRN_AVT_OTHER_EXPENSES_2_TOTAL = "OtherExpenses2Total";
        public const string TRN_AVT_TOTAL_COST = TRN_TOTAL_COST;
        public const string TRN_AVT_TOTAL_COST_2_TOTAL = "TotalCost2Total";
        /// <summary>
        /// Holds the same string as TRN_PROFIT without aliasing it, so editing one leaves the other
        /// unchanged.
        /// </summary>
        public const string TRN_AVT_PROFIT = "Profit";
        public const string TRN_AVT_INTERNAL_TYPE = "InternalType";
        public const string TRN_AVT_TRADE_NOTE = "Trade Note";
        public const string TRN_AVT_SYMBOL = TRN_SYMBOL;

        #endregion

        #region Tax Report

        /// <summary>
        /// Tax report headers reuse transaction text where they can; the rest share literals with
        /// the open positions and capital gains regions.
        /// </summary>
        public const string TAX_RPT_SYMBOL = TRN_SYMBOL;
        public const string TAX_RPT_TYPE = TRN_TYPE;
        public const string TAX_RPT_POSITION = TRN_POSITION;
        public const string TAX_RPT_ENTRY_DATE = "Entry Date";
        public const string TAX_RPT_EXIT_DATE = "Exit Date";
        public const string TAX_RPT_DAYS_HELD = "Days Held";
        public const string TAX_RPT_EXIT_QUANTITY = "Exit Quantity";
        public const string TAX_RPT_ENTRY_VALUE = "Entry Value";
        public const string TAX_RPT_EXIT_VALUE = "Exit Value";
        public const string TAX_RPT_PROFIT = TRN_PROFIT;
        public const string TAX_RPT_RETURN = "Return %";
        public const string TAX_RPT_ANNUAL_RETURN = "Annual Return %";
        public const string TAX_RPT_TAXABLE_AMOUNT = "Taxable Amount";
        public const string TAX_RPT_TAX_RULE = "Tax Rule";
        /// <summary>
        /// Same text as TRN_AVT_BROKERAGE, so it picks up the "Brokerage" tooltip.
        /// </summary>
        public const string TAX_RPT_BROKERAGE = "Brokerage";
        public const string TAX_RPT_GST = "GST";

        #endregion

        #region Open Positions

        /// <summary>
        /// Open position headers; "Entry Date", "Days Held", "Return %" and "Tax Rule" are equal in
        /// value to the tax report ones.
        /// </summary>
        public const string OPEN_POS_SYMBOL = TRN_SYMBOL;
        public const string OPEN_POS_TYPE = TRN_TYPE;
        public const string OPEN_POS_POSITION = TRN_POSITION;
        public const string OPEN_POS_ENTRY_DATE = "Entry Date";
        public const string OPEN_POS_DAYS_HELD = "Days Held";
        public const string OPEN_POS_QUANTITY = TRN_QUANTITY;
        /// <summary>
        /// Has its own tooltip, separate from the "Total Cost" entry even though the formulas
        /// match.
        /// </summary>
        public const string OPEN_POS_HOLDING_COST = "Holding Cost";
        public const string OPEN_POS_LAST_PRICE = TRN_LAST_PRICE;
        public const string OPEN_POS_LAST_TRADE = TRN_LAST_TRADE;
        public const string OPEN_POS_MARKET_VALUE = TRN_MARKET_VALUE;
        public const string OPEN_POS_PROFIT = TRN_PROFIT;
        public const string OPEN_POS_RETURN = "Return %";
        public const string OPEN_POS_ANNUAL_RETURN = "Annual Return %";
        /// <summary>
        /// Tooltip header text reads "Taxable Profit (Estimate)" while the column itself is
        /// "Taxable Liability".
        /// </summary>
        public const string OPEN_POS_TAXABLE_LIABILITY = "Taxable Liability";
        public const string OPEN_POS_TAX_RULE = "Tax Rule";

        #endregion

        #region Market Summary

        /// <summary>
        /// "Date" is also INCOME_PAY_DATE, and "Trades" is also CGT_TRADES, so a tooltip added for
        /// one would show on both screens.
        /// </summary>
        public const string QUOTE_DATE = "Date";
        public const string QUOTE_SYMBOL = TRN_SYMBOL;
        public const string QUOTE_OPEN = "Open";
        public const string QUOTE_HIGH = "High";
        public const string QUOTE_LOW = "Low";
        public const string QUOTE_CLOSE = "Close";
        public const string QUOTE_VOLUME = "Volume";
        public const string QUOTE_VALUE = "Value";
        public const string QUOTE_TRADES = "Trades";
        public const string QUOTE_MOVEMENT = "Change +/-";
        public const string QUOTE_MOVEMENT_PERCENT = "Change %";

        #endregion

        #region Market Watch

        /// <summary>
        /// The MV prefix names the market watch view; its first five columns alias transaction
        /// headers.
        /// </summary>
        public const string MV_SYMBOL = TRN_SYMBOL;
        public const string MV_TYPE = TRN_TYPE;
        public const string MV_POSITION = TRN_POSITION;
        public const string MV_LAST_PRICE = TRN_LAST_PRICE;
        public const string MV_MARKET_VALUE = TRN_MARKET_VALUE;
        /// <summary>
        /// Each movement column has a tooltip above giving its price difference times quantity
        /// formula.
        /// </summary>
        public const string MV_MOVEMENT_ONE_DAY = "MV +/- (1d)";
        public const string MV_MOVEMENT_ONE_WEEK = "MV +/- (1wk)";
        public const string MV_MOVEMENT_FOUR_WEEKS = "MV +/- (4wks)";
        public const string MV_MOVEMENT_THREE_MONTHS = "MV +/- (3mths)";
        public const string MV_MOVEMENT_ONE_YEAR = "MV +/- (1yr)";
        public const string MV_MOVEMENT_THREE_YEARS = "MV +/- (3yrs)";

        #endregion

        #region Total Return

        /// <summary>
        /// Total return headers; the first five alias transaction headers.
        /// </summary>
        public const string TR_SYMBOL = TRN_SYMBOL;
        public const string TR_TYPE = TRN_TYPE;
        public const string TR_POSITION = TRN_POSITION;
        public const string TR_LAST_PRICE = TRN_LAST_PRICE;
        public const string TR_MARKET_VALUE = TRN_MARKET_VALUE;
        /// <summary>
        /// No tooltip entry uses this key, so hovering it finds nothing in the lookup.
        /// </summary>
        public const string TR_PROFIT_ESTIMATE = "Profit (Estimate)";
        public const string TR_RETURN = "Return %";
        /// <summary>
        /// These window labels are the keys for the TR tooltips in the static constructor.
        /// </summary>
        public const string TR_ONE_DAY = "TR 1d %";
        public const string TR_ONE_WEEK = "TR 1wk %";
        public const string TR_FOUR_WEEKS = "TR 4wks %";
        public const string TR_THREE_MONTHS = "TR 3mths %";
        public const string TR_ONE_YEAR = "TR 1yr %";
        public const string TR_THREE_YEARS = "TR 3yrs %";

        #endregion

        #region Fundamentals

        /// <summary>
        /// Of these, only "Market Cap" has a tooltip entry.
        /// </summary>
        public const string FDT_SYMBOL = TRN_SYMBOL;
        public const string FDT_LAST_PRICE = TRN_LAST_PRICE;
        public const string FDT_EARNINGS_RATE_PER_SHARE = "Earnings/Share";
        public const string FDT_DIV_YIELD = "Dividend Yield %";
        public const string FDT_DIV_PER_SHARE = "Dividend/Share";
        public const string FDT_DIV_PAYABLE_DATE = "Dividend Payable Date";
        public const string FDT_EX_DATE = "Ex Date";
        public const string FDT_MARKET_CAP = "Market Cap";
        public const string FDT_PE_RATIO = "PE Ratio";

        #endregion

        #region Income

        /// <summary>
        /// INCOME_PAY_DATE and INCOME_PAY_AMOUNT are plain words shared with other screens ("Date"
        /// also appears in the market summary).
        /// </summary>
        public const string INCOME_ID = "Income ID";
        public const string INCOME_PAY_DATE = "Date";
        public const string INCOME_PAY_AMOUNT = "Amount";

        #endregion

        #region Income Report

        /// <summary>
        /// The income report reuses income and transaction headers, so its columns match those
        /// screens exactly.
        /// </summary>
        public const string INCOME_RPT_ID = INCOME_ID;
        public const string INCOME_RPT_PAY_DATE = INCOME_PAY_DATE;
        public const string INCOME_RPT_PAY_AMOUNT = INCOME_PAY_AMOUNT;
        public const string INCOME_RPT_SYMBOL = TRN_SYMBOL;
        public const string INCOME_RPT_TYPE = TRN_TYPE;
        public const string INCOME_RPT_POSITION = TRN_POSITION;

        #endregion

        #region Capital Gains

        /// <summary>
        /// Aliasing the tax report rule keeps the capital gains column on the "Tax Rule" tooltip.
        /// </summary>
        public const string CGT_TAX_RULE = TAX_RPT_TAX_RULE;
        public const string CGT_POSITION = TRN_POSITION;
        public const string CGT_TRADES = "Trades";
        public const string CGT_QUANTITY = TRN_QUANTITY;
        public const string CGT_ENTRY_VALUE = "Entry Value";
        public const string CGT_EXIT_VALUE = "Exit Value";
        public const string CGT_PROFIT = TRN_PROFIT;
        public const string CGT_TAXABLE_AMOUNT = "Taxable Amount";
        /// <summary>
        /// Differs in case from the "GST" used elsewhere.
        /// </summary>
        public const string CGT_GST = "Gst";

        #endregion
        #endregion
    }
}
