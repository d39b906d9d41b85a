/*
 * Orders Security objects for ArrayList sorting by symbol, name, comment or display colour, as
 * chosen by SortRule. A descending direction is handled by swapping the two operands, so every
 * rule reverses the same way. A null security sorts before any other in ascending order and after
 * them in descending order. The colour rule ranks colours by their position in an optional list of
 * ARGB values, and ties fall back to the symbol.
 */
namespace BelbeNix.BullCharts.Common;
public class SecurityComparer : System.Collections.IComparer
{
    private SortRule _securitySortRule;
    private System.Collections.IList _colorOrderList;
    private BelbeNix.Controls.Grid.SortDirection _sortDirection;
    public SortRule SecuritySortRule { get => _securitySortRule; set => _securitySortRule = value; }
    public System.Collections.IList ColorOrderList { get => _colorOrderList; set => _colorOrderList = value; }
    public BelbeNix.Controls.Grid.SortDirection Direction => _sortDirection;
    public SecurityComparer(SortRule sortRule, System.Collections.IList colorOrderList, BelbeNix.Controls.Grid.SortDirection sortDirection)
    {
        _securitySortRule = sortRule;
        _colorOrderList = colorOrderList;
        _sortDirection = sortDirection;
    }
    public int Compare(object x, object y)
    {
        BelbeNix.BullCharts.Common.Security sx;
        BelbeNix.BullCharts.Common.Security sy;
        // Only Descending swaps the operands; Ascending and None both keep the natural order.
        if (_sortDirection == BelbeNix.Controls.Grid.SortDirection.Descending)
        {
            sx = (BelbeNix.BullCharts.Common.Security)y;
            sy = (BelbeNix.BullCharts.Common.Security)x;
        }
        else
        {
            sx = (BelbeNix.BullCharts.Common.Security)x;
            sy = (BelbeNix.BullCharts.Common.Security)y;
        }
        if (sx == null && sy == null)
        {
            // Comparer.Default gives 0 for two nulls.
            return System.Collections.Comparer.Default.Compare(sx, sy);
        }
        if (sx == null)
        {
            return -1;
        }
        if (sy == null)
        {
            return 1;
        }
        if (_securitySortRule == SortRule.Colour)
        {
            return CompareByColor(sx, sy);
        }
        if (_securitySortRule == SortRule.Name)
        {
            // string.Compare is culture-sensitive and puts a null string before any non-null one.
            return string.Compare(sx.Name, sy.Name);
        }
        if (_securitySortRule == SortRule.Comment)
        {
            return string.Compare(sx.Comment, sy.Comment);
        }
        // Symbol is also the fallback for any SortRule value not tested above.
        return string.Compare(sx.Symbol, sy.Symbol);
    }
    private int CompareByColor(BelbeNix.BullCharts.Common.Security sx, BelbeNix.BullCharts.Common.Security sy)
    {
        if (sx == null)
        {
            if (sy != null)
                return -1;
            else
                return 0;
        }
        if (sy == null)
        {
            return 1;
        }
        var colorx = sx.DisplayColor.ToArgb();
        var colory = sy.DisplayColor.ToArgb();
        if (colorx == colory)
        {
            // Securities with the same colour are ordered by symbol, which gives colour groups a
            // stable inner order.
            return System.Collections.Comparer.Default.Compare(sx.Symbol, sy.Symbol);
        }
        if (_colorOrderList == null)
        {
            return System.Collections.Comparer.Default.Compare(sx.Symbol, sy.Symbol);
        }
        // The list must hold ARGB ints for any match, since IndexOf compares boxed values with
        // Equals.
        var posx = _colorOrderList.IndexOf(colorx);
        var posy = _colorOrderList.IndexOf(colory);
        if ((posx != -1) || (posy != -1))
        {
            // A colour missing from the list is ranked after every listed one. For example, with
            // the list [red, blue], a blue security has position 1 and a green one takes
            // int.MaxValue, so blue comes first.
            posx = (posx == -1) ? int.MaxValue : posx;
            posy = (posy == -1) ? int.MaxValue : posy;
            return System.Collections.Comparer.Default.Compare(posx, posy);
        }
        // When neither colour is listed, the raw signed ARGB values decide the order.
        return System.Collections.Comparer.Default.Compare(colorx, colory);
    }
}
