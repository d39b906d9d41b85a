/*
 * Gives each PriceField its display label, parses those labels back, and marks which fields are
 * derived values that need tick data.
 */
namespace BelbeNix.BullCharts.Common {
    using System;

    public class PriceFieldUtils {

        /// <summary>
        /// Several labels differ from the enum names, e.g. Value is shown as "Value Traded". Any
        /// field not listed throws ApplicationException.
        /// </summary>
        public static string ToString(PriceField field) {
            switch (field) {
                case PriceField.Open:
                    return "Open";
                case PriceField.High:
                    return "High";
                case PriceField.Low:
                    return "Low";
                case PriceField.Close:
                    return "Close";
                case PriceField.Volume:
                    return "Volume";
                case PriceField.Value:
                    return "Value Traded";
                case PriceField.Trades:
                    return "Trades";
                case PriceField.OpenInterest:
                    return "Open Interest";
                case PriceField.PrevClose:
                    return "Previous Close";
                case PriceField.PriceChange:
                    return "Price Change";
                case PriceField.PercentChange:
                    return "Price % Change";
                case PriceField.HighestHigh:
                    return "Highest High";
                case PriceField.LowestLow:
                    return "Lowest Low";
                case PriceField.TypicalPrice:
                    return "Typical Price";
                case PriceField.Median:
                    return "Median";
                case PriceField.Date:
                    return "Date";
                case PriceField.PercentGain:
                    return "Percent Gain";
                case PriceField.MACD:
                    return "MACD";
                case PriceField.Last:
                    return "Last";
                default:
                    throw new ApplicationException("Unknown price field.");
            }
        }

        /// <summary>
        /// Matches the display labels, not enum names, ignoring case. "value traded" gives Value,
        /// but "Value" matches nothing and throws FormatException. Because every enum value passes
        /// through ToString, a value missing from its switch would throw ApplicationException here
        /// once reached.
        /// </summary>
        public static PriceField Parse(string value) {
            string lowerInput = value.ToLower();

            foreach (PriceField field in Enum.GetValues(typeof(PriceField))) {
                if (ToString(field).ToLower() == lowerInput) {
                    return field;
                }
            }

            throw new FormatException("Can not recognise price field type.");
        }

        /// <summary>
        /// True only for HighestHigh, LowestLow, TypicalPrice and Median.
        /// </summary>
        public static Boolean UsesTicks(PriceField field) {
            switch (field) {
                case PriceField.HighestHigh:
                    return true;
                case PriceField.LowestLow:
                    return true;
                case PriceField.TypicalPrice:
                    return true;
                case PriceField.Median:
                    return true;
                default:
                    return false;
            }
        }
    }
}
