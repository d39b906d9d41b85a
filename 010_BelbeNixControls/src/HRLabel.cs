namespace BelbeNix.Controls
{
    /// <summary>
    /// The trade planner's name for the section heading with a horizontal rule (HorzRule).
    /// </summary>
    public class HRLabel : HorzRule
    {
    }
}
