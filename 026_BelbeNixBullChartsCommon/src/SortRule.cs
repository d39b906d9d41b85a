namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// A list of known sort orders for security lists
    /// </summary>
    public enum SortRule
    {
        /// <summary>
        /// Sort choices for security lists; the key text is saved with the list, so it must not be
        /// renamed.
        /// </summary>
        [DefaultString("Symbol")]
        Symbol,
        [DefaultString("Name")]
        Name,
        /// <summary>
        /// The key is "Colour", the same as Setting.Colour, so code that reads keys without knowing
        /// their enum type cannot tell the two apart.
        /// </summary>
        [DefaultString("Colour")]
        Colour,
        [DefaultString("Comment")]
        Comment,
        // The names the watch lists and symbol manager use.
        [DefaultString("Symbol")]
        BySymbol = Symbol,
        [DefaultString("Symbol")]
        AtoZ = Symbol,
        [DefaultString("Name")]
        ByName = Name,
        [DefaultString("Colour")]
        ByColor = Colour,
        [DefaultString("Colour")]
        Color = Colour,
        [DefaultString("Comment")]
        ByComment = Comment
    }
}
