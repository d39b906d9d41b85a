/*
 * Holds fixed label strings for view fields, each one ending in a colon.
 */
namespace PortfolioManager.Core.View {
    public static class Messages {
        public const string SHARES_PER_CONTRACT = "Shares/Contract:";
        public const string WARRANTS_RATIO = "Warrants Ratio:";

        public const string BROKERAGE = "Brokerage:";
        public const string COMMISSION = "Commission:";
    }
}
