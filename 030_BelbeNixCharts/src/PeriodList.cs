/*
 * Class with no state or behaviour beyond a parameterless constructor.
 */
using BelbeNix.BullCharts.Common;

namespace BelbeNix.Charts
{
    public class PeriodList
    {
        public PeriodList()
        {

        }
    }
}
