/*
 * Signature for handlers that receive new SignalE data.
 */
namespace BelbeNix.BullSignal.SignalE
{
	#region Event Delegates

	public delegate void NewSignalEDataEventHandler(object sender, NewSignalEDataEventArgs e);

	#endregion
}
