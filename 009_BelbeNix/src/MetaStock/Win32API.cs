using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BelbeNix.MetaStock
{
    /// <summary>
    /// Static holder for user32 imports; the private constructor keeps it from being instantiated.
    /// </summary>
    public class User32
    {
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr GetDlgItem(
            IntPtr hDlg,
            uint nIDDlgItem);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr GetClientRect(
            IntPtr hwnd,
            RECT lpRect);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr ClientToScreen(
            IntPtr hwnd,
            POINTAPI lpPoint);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr GetParent(
            IntPtr hwnd);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern uint ShowWindow(
            IntPtr hwnd,
            uint nCmdShow);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr SetParent(
            IntPtr hWndChild,
            IntPtr hWndNewParent);

        /// <summary>
        /// Replaces a window attribute with a managed callback; the returned pointer is the
        /// previous value, which CallWindowProc takes to pass messages on.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLong(
            IntPtr hWnd,
            int nIndex,
            [MarshalAs(UnmanagedType.FunctionPtr)]MessageProc dwNewLong);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int CallWindowProc(
            IntPtr lpPrevWndFunc,
            IntPtr hWnd,
            uint msg,
            int wParam,
            int lparam);

        /// <summary>
        /// Several SendMessage overloads differ only in the lParam type so each message can marshal
        /// its own argument shape.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(
            IntPtr hwnd,
            uint msg,
            int wParam,
            int lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,
            uint msg,
            int wParam,
            string lParam);

        /// <summary>
        /// A StringBuilder lParam gives the native side a writable buffer; its capacity must be set
        /// before the call to fit the reply.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,
            uint msg,
            int wParam,
            StringBuilder lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,
            uint msg,
            uint wParam,
            string lParam);

        /// <summary>
        /// LVFINDINFO and LVITEM are passed by value as declared, so their layout must match what
        /// the list-view message expects.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,			// handle of destination hWnd
            uint msg,				// message to send
            int wParam,			// depends on message
            LVFINDINFO lParam);	// LVFINDINFO structure, depends on message

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,
            uint msg,
            uint wParam,
            IntPtr lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(
            IntPtr hwnd,			// handle of destination hWnd
            uint msg,				// message to send
            int wParam,			// 0, depends on message
            LVITEM lParam);		// LVITEM structure, depends on message

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern bool RedrawWindow(
            IntPtr hWnd,               // handle to window
            IntPtr lprcUpdate, // update rectangle
            IntPtr hrgnUpdate, // handle to update region
            uint flags);       // array of redraw flags

        /// <summary>
        /// A StringBuilder is passed here as the output buffer; the count caps how many characters
        /// the native side writes, so it must not exceed the buffer's capacity.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(
            IntPtr hWnd,
            StringBuilder pString,
            int nMaxCount);

        private User32()
        {
        }
    }//endclass
}
