namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// A list of commonly fields in orders
    /// </summary>
    public enum PriceField
    {
        /// <summary>
        /// Enum order is part of the contract: callers that store the numeric value depend on it,
        /// so add new fields at the end only.
        /// </summary>
        [DefaultString("Open")]
        Open,
        [DefaultString("High")]
        High,
        [DefaultString("Low")]
        Low,
        [DefaultString("Close")]
        Close,
        [DefaultString("Volume")]
        Volume,
        [DefaultString("Value")]
        Value,
        [DefaultString("Trades")]
        Trades,
        [DefaultString("Open Interest")]
        OpenInterest,
        [DefaultString("Prev Close")]
        PrevClose,
        [DefaultString("Price Change")]
        PriceChange,
        [DefaultString("Percent Change")]
        PercentChange,
        [DefaultString("Highest High")]
        HighestHigh,
        [DefaultString("Lowest Low")]
        LowestLow,
        /// <summary>
        /// The display text has no space, unlike the other multi-word fields; text-based lookups
        /// must match it exactly.
        /// </summary>
        [DefaultString("TypicalPrice")]
        TypicalPrice,
        [DefaultString("Median")]
        Median,
        /// <summary>
        /// Date yields a date rather than a number, so callers of GetPriceFieldInfo must not cast
        /// every result to a numeric type.
        /// </summary>
        [DefaultString("Date")]
        Date,
        [DefaultString("Last")]
        Last
    }
}
