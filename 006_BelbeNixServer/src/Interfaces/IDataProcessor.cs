/*
 * Accepts raw byte messages; DataProcessorBase implements it by queueing them.
 */
namespace BelbeNix.Server.Interfaces
{
	public interface IDataProcessor
	{
		void QueueMessage(byte[] message);
	}
}
