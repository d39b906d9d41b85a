/*
 * Signature for handlers that receive a new trade record.
 */
namespace BelbeNix.BullSignal
{
	#region Event Delegates
	public delegate void NewTradeHandler(object self, NewTradeEventArgs record);

	#endregion
}
