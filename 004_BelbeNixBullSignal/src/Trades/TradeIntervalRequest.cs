/*
 * Signature for handlers that receive new trade data blocks.
 */
namespace BelbeNix.BullSignal.Trades
{
	#region Event Delegates

	public delegate void NewTradeDataEventHandler(object sender, NewTradeDataEventArgs e);
	#endregion
}
