// Stands in for the Xceed Grid enumerations the portfolio views set: alignment, sorting,
// statistics, look and the licence key holder.
namespace Xceed.Grid
{
    public enum HorizontalAlignment
    {
        Default,
        Left,
        Center,
        Right
    }

    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }

    public enum StatFunction
    {
        None,
        Sum
    }

    /// <summary>
    /// Holds the key the program hands over; this stand-in has no licence check of its own.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}

namespace Xceed.UI
{
    public enum UIStyle
    {
        Default,
        WindowsClassic
    }
}
