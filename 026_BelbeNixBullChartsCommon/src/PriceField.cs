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
        [DefaultString("Percent Gain")]
        PercentGain,
        [DefaultString("MACD")]
        MACD,
        /// <summary>
        /// The bar's own close; a scan's Close is read one bar back.
        /// </summary>
        [DefaultString("Last")]
        Last,
        // The names the scans, alerts and trade planner use for the fields above.
        [DefaultString("Last")]
        LastPrice = Last,
        [DefaultString("Prev Close")]
        PreviousClose = PrevClose,
        [DefaultString("Price Change")]
        Change = PriceChange,
        [DefaultString("Percent Change")]
        ChangePercent = PercentChange,
        [DefaultString("Highest High")]
        Ticks = HighestHigh,
        [DefaultString("Lowest Low")]
        TicksPercent = LowestLow,
        [DefaultString("TypicalPrice")]
        Typical = TypicalPrice,
        [DefaultString("Median")]
        Mid = Median,
        [DefaultString("Date")]
        IntervalEnd = Date
    }
}
