namespace BelbeNix.Controls
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The check box state of a MultiSelectTreeView node; the value is the node's state image
	/// index. NotCheckable, CheckedNormal and CheckedMixed are the names the chart layers use.
	/// </summary>
	public enum TreeNodeCheckBoxState
	{
		None = 0,
		Unchecked = 1,
		Checked = 2,
		Indeterminate = 3,
		NotCheckable = None,
		CheckedNormal = Checked,
		CheckedMixed = Indeterminate
	}

	/// <summary>
	/// The native tree-view item block sent with TVM_GETITEM and TVM_SETITEM.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct TVITEM
	{
		public int mask;
		public IntPtr hItem;
		public uint state;
		public int stateMask;
		public IntPtr pszText;
		public int cchTextMax;
		public int iImage;
		public int iSelectedImage;
		public int cChildren;
		public IntPtr lParam;
	}

	/// <summary>
	/// The native hit-test block sent with TVM_HITTEST.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TVHITTESTINFO
	{
		public Point pt;
		public uint flags;
		public IntPtr hItem;
	}
}
