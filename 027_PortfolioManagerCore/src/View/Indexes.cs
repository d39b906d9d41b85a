/*
 * Names zero-based positions of dialog choices, views and tabs, so view code can use names instead
 * of bare index numbers.
 */
namespace PortfolioManager.Core.View {
    public static class Indexes {
        /// <summary>
        /// Each value is one less than the matching TRANSACTION_TYPE value (Shares 1 becomes 0),
        /// and there is no index for Other (5).
        /// </summary>
        public const int NEW_DLG_TYPE_SHARES = 0;
        public const int NEW_DLG_TYPE_OPTIONS = 1;
        public const int NEW_DLG_TYPE_WARRANTS = 2;
        public const int NEW_DLG_TYPE_CFD = 3;

        /// <summary>
        /// Each value is one less than the matching TRANSACTION_POSITION value (Long 1 becomes 0).
        /// </summary>
        public const int NEW_DLG_POSITION_LONG = 0;
        public const int NEW_DLG_POSITION_SHORT = 1;

        /// <summary>
        /// Each value is one less than the matching TRANSACTION_ACTIVITY value (ENTER 1 becomes 0,
        /// EXIT 5 becomes 4).
        /// </summary>
        public const int NEW_DLG_ACTION_ENTER = 0;
        public const int NEW_DLG_ACTION_DIVIDEND_REINVESTMENT = 1;
        public const int NEW_DLG_ACTION_BONUS_ISSUE = 2;
        public const int NEW_DLG_ACTION_RIGHTS_ISSUE = 3;
        public const int NEW_DLG_ACTION_EXIT = 4;

        /// <summary>
        /// The ten views run from 0 to 9 with no gaps.
        /// </summary>
        public const int STANDARD_VIEW = 0;
        public const int QUOTE_VIEW = 1;
        public const int FUNDAMENTAL_VIEW = 2;
        public const int HOLDING_VIEW = 3;
        public const int OPEN_POSITION_VIEW = 4;
        public const int PORTFOLIO_RETURN_VIEW = 5;
        public const int MARKET_VALUATION_VIEW = 6;
        public const int TAX_REPORT_VIEW = 7;
        public const int CTG_REPORT_VIEW = 8;
        public const int INCOME_REPORT_VIEW = 9;

        /// <summary>
        /// The four tabs run from 0 to 3.
        /// </summary>
        public const int TRANSACTIONS_TAB_IDX = 0;
        public const int INCOME_TAB_IDX = 1;
        public const int SUMMARY_TAB_IDX = 2;
        public const int NOTE_TAB_IDX = 3;
    }
}
