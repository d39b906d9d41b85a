namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// The browser host's context-menu kinds it tells apart.
	/// </summary>
	public sealed class BorderControl
	{
		private BorderControl() { }

		/// <summary>
		/// The menu kinds the browser passes to IDocHostUIHandler.ShowContextMenu.
		/// </summary>
		public enum MenuItems
		{
			CONTEXT_MENU_DEFAULT = 0,
			CONTEXT_MENU_IMAGE = 1,
			CONTEXT_MENU_TEXTEDIT = 2,
			CONTEXT_MENU_TABLE = 3,
			CONTEXT_MENU_TEXTSELECT = 4,
			CONTEXT_MENU_ANCHOR = 5
		}
	}
}
