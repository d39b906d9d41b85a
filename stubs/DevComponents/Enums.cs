// Stand-in for the DotNetBar enumerations the program sets (styles, sides, shortcuts...). eShortcut
// values are the Windows Forms key data of the same keys, so a KeyEventArgs.KeyData compares directly.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	/// <summary>
	/// DotNetBar's eDotNetBarStyle has further styles, such as Office2007, that this stub lacks.
	/// </summary>
	public enum eDotNetBarStyle { OfficeXP, Office2003, StyleManagerControlled }
	public enum eMenuVisibility { VisibleAlways, VisibleIfRecentlyUsed }
	public enum eDockSide { None, Left, Right, Top, Bottom }
	public enum eLayoutType { Toolbar, DockContainer }
	public enum eOrientation { Horizontal, Vertical }
	public enum eGrabHandleStyle { None, Office2003, Office2003SingleDot, Caption, ResizeHandle }
	public enum eButtonStyle { Default, ImageAndText, TextOnlyAlways }
	public enum eBorderType { None, SingleLine, Sunken }
	public enum eColorSchemePart { None, BarBackground, BarDockedBorder, ItemText }
	public enum eCornerType { Square, Rounded }
	public enum ePopupType { Menu, Toolbar }
	public enum eBallonStyle { Balloon, Alert }
	public enum eBarStyle { Default }
	public enum eStyleBorderType { None, Solid }
	public enum eStyleTextAlignment { Near, Center, Far }
	public enum eTabCloseButtonPosition { Left, Right }
	public enum eTabLayoutType { FitContainer, FixedWithNavigationBox }
	public enum eTabStripAlignment { Top, Bottom, Left, Right }
	public enum eTabStripStyle { Flat, RoundHeader, SimulatedTheme }

	public enum eShortcut
	{
		None = 0,
		Del = Keys.Delete,
		Ins = Keys.Insert,
		F1 = Keys.F1, F3 = Keys.F3, F4 = Keys.F4, F5 = Keys.F5, F6 = Keys.F6, F7 = Keys.F7,
		F8 = Keys.F8, F9 = Keys.F9, F11 = Keys.F11, F12 = Keys.F12,
		CtrlA = Keys.Control | Keys.A, CtrlC = Keys.Control | Keys.C, CtrlE = Keys.Control | Keys.E,
		CtrlG = Keys.Control | Keys.G, CtrlI = Keys.Control | Keys.I, CtrlM = Keys.Control | Keys.M,
		CtrlN = Keys.Control | Keys.N, CtrlO = Keys.Control | Keys.O, CtrlP = Keys.Control | Keys.P,
		CtrlR = Keys.Control | Keys.R, CtrlS = Keys.Control | Keys.S, CtrlT = Keys.Control | Keys.T,
		CtrlV = Keys.Control | Keys.V, CtrlW = Keys.Control | Keys.W, CtrlX = Keys.Control | Keys.X,
		CtrlY = Keys.Control | Keys.Y, CtrlZ = Keys.Control | Keys.Z,
		CtrlDel = Keys.Control | Keys.Delete,
		CtrlShiftO = Keys.Control | Keys.Shift | Keys.O,
		CtrlShiftW = Keys.Control | Keys.Shift | Keys.W,
		CtrlShiftX = Keys.Control | Keys.Shift | Keys.X
	}
}
