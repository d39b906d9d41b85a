using System;
using System.Runtime.InteropServices;

namespace BelbeNix.MetaStock
{
    /// <summary>
    /// Window rectangle in client or screen coordinates, filled in by GetClientRect.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class POINTAPI
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Search arguments of LVM_FINDITEM.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class LVFINDINFO
    {
        public uint flags;
        public string psz;
        public IntPtr lParam;
        public int ptX;
        public int ptY;
        public uint vkDirection;
    }

    /// <summary>
    /// List view item of LVM_SETITEMSTATE; only state and stateMask are read there.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class LVITEM
    {
        public uint mask;
        public int iItem;
        public int iSubItem;
        public int state;
        public int stateMask;
        public string pszText;
        public int cchTextMax;
        public int iImage;
        public IntPtr lParam;
    }

    /// <summary>
    /// Arguments of GetOpenFileName, passed by reference as a class.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class OPENFILENAME
    {
        public int structSize = 0;
        public IntPtr hwndOwner = IntPtr.Zero;
        public IntPtr hInstance = IntPtr.Zero;
        public string filter = null;
        public string customFilter = null;
        public int maxCustFilter = 0;
        public int filterIndex = 0;
        public string file = null;
        public int maxFile = 0;
        public string fileTitle = null;
        public int maxFileTitle = 0;
        public string initialDir = null;
        public string title = null;
        public int flags = 0;
        public short fileOffset = 0;
        public short fileExtension = 0;
        public string defExt = null;
        public IntPtr custData = IntPtr.Zero;
        public MessageProc hook = null;
        public string templateName = null;
        public IntPtr reservedPtr = IntPtr.Zero;
        public int reservedInt = 0;
        public int flagsEx = 0;
    }

    /// <summary>
    /// Header of a WM_NOTIFY message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public uint code;
    }
}
