/*
 * Holds shared model constants as compile-time values, which are copied into each caller when it
 * is compiled.
 */
namespace PortfolioManager.Core.Model {
    public static class Constants {
        public const int TRANSACTION_ACTIVITY_COUNT = 0;
    }
}
