namespace TradePlanner.Core.Util
{
    /// <summary>
    /// The stop-loss methods in the order StopLossCalculator lists them (list index = value).
    /// </summary>
    public enum STOP_LOSS_METHODS
    {
        FIXED_PT = 0,
        TWO_STOP_LOSS_FIXED_PT = 1
    }
}
