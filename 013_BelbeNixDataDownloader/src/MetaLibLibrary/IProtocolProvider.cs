using System.IO;
using System.Net.Sockets;

namespace BelbeNix.Data.Downloader.MetaLibLibrary
{
	/// <summary>
	/// An interface to a protocol provider.
	/// </summary>
	public interface IProtocolProvider
	{
		void Initialize(Downloader downloader);
		/// <summary>
		/// Positions are byte offsets into the resource; the stream covers the range from
		/// initialPosition to endPosition.
		/// </summary>
		Stream CreateStream(ResourceLocation rl, long initialPosition, long endPosition);
		/// <summary>
		/// Returns the details and also hands back an opened stream through the out parameter,
		/// which the caller then owns.
		/// </summary>
		RemoteFileInfo GetFileInfo(ResourceLocation rl, out Stream stream);
	}
}
