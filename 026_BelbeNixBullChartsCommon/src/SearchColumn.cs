namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// OLD
    /// </summary>
    public enum SearchColumn
    {
        /// <summary>
        /// Columns a security search can match against; the numeric values may be stored, so keep
        /// the order.
        /// </summary>
        Symbol,
        Description,
        Comment,
        Note,
        Sector,
        // The names the search window uses: the company name is the description.
        CompanyName = Description,
        Name = Description,
        Notes = Note
    }
}
