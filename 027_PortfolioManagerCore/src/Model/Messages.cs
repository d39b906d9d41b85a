/*
 * Holds fixed rule label strings as constants, so each label's exact text is written in one place.
 */
namespace PortfolioManager.Core.Model {
    public static class Messages {

        public const string RULE_MADE_A_LOSS = "Made a Loss";
        public const string RULE_12_MONTH = "12 Month Rule";
        public const string RULE_50_PERCENT = "50% Rule";
        public const string RULE_OTHER = "Other";
        
    }
}
