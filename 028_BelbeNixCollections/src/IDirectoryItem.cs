/*
 * Declares a readable and writable name and file name for an item.
 */
namespace BelbeNix.Collections
{
	public interface IDirectoryItem
	{
		string Name
		{
			get;
			set;
		}
		
		string FileName
		{
			get;
			set;
		}
	}
}
