/*
 * Signature for handlers that receive new market interval data.
 */
namespace BelbeNix.BullSignal.MarketInterval
{
	#region Event Delegates

	public delegate void NewMarketIntervalDataEventHandler(object sender, NewMarketIntervalDataEventArgs e);

	#endregion
}
