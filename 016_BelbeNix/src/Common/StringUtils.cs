namespace BelbeNix.Common
{
    /// <summary>
    /// Text helpers for the grids' CSV copy and export.
    /// </summary>
    public sealed class StringUtils
    {
        private StringUtils() {}

        /// <summary>
        /// Returns the value as one CSV field: text holding a comma, a quote or a line break is
        /// put in quotes with each quote doubled; other text is returned as it is.
        /// </summary>
        public static string CsvEncode(string value)
        {
            if (value == null)
                return string.Empty;
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) == -1)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
