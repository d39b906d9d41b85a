/*
 * Holds the Win32 WA_* activation states carried in a WM_ACTIVATE message's wParam.
 */
namespace BelbeNix.Controls
{
		public enum WindowsMode : uint
		{
			WA_INACTIVE     = 0,
			WA_ACTIVE       = 1,
			WA_CLICKACTIVE  = 2,
		}

}
