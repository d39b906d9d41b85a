using BelbeNix.BullCharts.Common;
using BelbeNix.Charts.Formula.Functions;

namespace BelbeNix.Charts
{
    /// <summary>
    /// Holds no state or members.
    /// </summary>
    public class PeriodList
    {
        public PeriodList()
        {

        }
    }
}
