/*
 * Names three kinds of calculation result: price, profit and percent return.
 */
namespace TradePlanner.Core.Model
{
    public enum CAL_TYPE
    {
        PRICE,
        PROFIT,
        PERCENT_RETURN
    }
}
