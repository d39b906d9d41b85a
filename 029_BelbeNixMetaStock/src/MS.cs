using System;
using System.Runtime.Remoting.Channels;
using BelbeNix.Data;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock
{
    /// <summary>
    /// Callback signature handed to native code; parameter widths must stay 32-bit as declared.
    /// </summary>
    public delegate int MessageProc(IntPtr hwnd, uint uMsg, int lParam, int lpData);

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
