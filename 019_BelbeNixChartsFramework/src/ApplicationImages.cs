namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Indices of the security manager tree's images for its fixed nodes.
	/// </summary>
	public enum ApplicationImages
	{
		All = 0,
		WatchListRoot = 1
	}

	/// <summary>
	/// The tree's image list and the indices of the images the node types show.
	/// </summary>
	public sealed class PictureList
	{
		private PictureList() { }

		public enum ImageE
		{
			System = 0,
			OpenFolder = 1,
			SecurityType = 2
		}
	}

	/// <summary>
	/// Security type numbers of the store (Security_Type) that the tree groups by.
	/// </summary>
	public enum SecurityType
	{
		Index = 16
	}
}
