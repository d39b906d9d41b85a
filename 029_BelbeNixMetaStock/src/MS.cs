using System;
using System.Runtime.Remoting.Channels;
using BelbeNix.Data;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock
{
    /// <summary>
    /// Callback signature handed to native code; the last two parameters are pointer-sized, as
    /// the window procedure and dialog hook that take it expect.
    /// </summary>
    public delegate int MessageProc(IntPtr hwnd, uint uMsg, IntPtr wParam, IntPtr lParam);

    public struct RECT_STRUCT
    {
        public uint left;
        public uint top;
        public uint right;
        public uint bottom;
    }

    public interface IMSSecurity : ISecurity
    {
        MSSymbolRef SymbolRef { get; }
    }
}
