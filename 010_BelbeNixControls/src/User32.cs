namespace BelbeNix.Controls
{
	using System;
	using System.Text;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public sealed class User32 
    {
		private User32() {}


		/// <summary>
		/// Passing IntPtr.Zero releases the lock; only one window can hold the lock at a time.
		/// </summary>
		[DllImport("user32.dll",EntryPoint = "LockWindowUpdate")]
		public static extern int LockWindowUpdate(IntPtr hwndLock);
		[DllImport("user32.dll",EntryPoint = "RegisterWindowMessage")]               
		public static extern int RegisterWindowMessage(string lpString);


		/// <summary>
		/// The delegate passed to EnumWindows must stay referenced until the call returns, or the
		/// collector may free it.
		/// </summary>
		public delegate int EnumWindowsProc(IntPtr hwnd, int lParam);


		/// <summary>
		/// Declared as classes, so these are marshalled by reference; the field order must match
		/// the native layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class POINT
		{
			public int x;
			public int y;

			public POINT() {}
			public POINT(int x, int y) {this.x = x; this.y = y;}

			public override string ToString()
			{
				return String.Format("({0},{1})", x, y);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public class ICONINFO
		{
			public int  fIcon;        // Specifies whether this structure defines an icon or a cursor. A value of TRUE specifies
			public int   xHotspot;     // Specifies the x-coordinate of a cursor's hot spot. If this structure defines an icon, the hot
			public int   yHotspot;     // Specifies the y-coordinate of the cursor's hot spot. If this structure defines an icon, the hot
			public IntPtr hbmMask;      // (HBITMAP) Specifies the icon bitmask bitmap. If this structure defines a black and white icon,
			public IntPtr hbmColor;     // (HBITMAP) Handle to the icon color bitmap. This member can be optional if this
		}

		/// <summary>
		/// WM_COPYDATA×Ö·û´®´«µÝ£¬ºÍ½á¹¹Ìå£¬¿ÉÒÔÓÃÔÚ²»Í¬½ø³ÌÖ®¼äµÄÍ¨¿í
		/// </summary>
		public struct COPYDATASTRUCT 
		{
			/// <summary>
			/// Specifies data to be passed.
			/// </summary>
			public int dwData;

			/// <summary>
			/// Specifies the size, in bytes, of the data pointed to by the lpData member. 
			/// </summary>
			public int cbData;

			/// <summary>
			/// Pointer to data to be passed.
			/// </summary>
			public IntPtr lpData;
		}

		public struct WINDOWPOS
		{
			/// <summary>
			/// window handle
			/// </summary>
			public IntPtr hwnd;					// window handle 
			
			/// <summary>
			/// placement-order handle
			/// </summary>
			public IntPtr hwndInsertAfter;		// placement-order handle 
			
			/// <summary>
			/// horizontal position
			/// </summary>
			public int x;						// horizontal position 
			
			/// <summary>
			/// vertical position
			/// </summary>
			public int y;						// vertical position 
			
			/// <summary>
			/// width
			/// </summary>
			public int cx;						// width
			
			/// <summary>
			/// height
			/// </summary>
			public int cy;						// height
			
			/// <summary>
			/// window-positioning flags
			/// </summary>
			public uint flags;
		}



        /// <summary>
        /// Returns the previous mode so that callers can put it back afterwards.
        /// </summary>
        [DllImport("Kernel32.dll",EntryPoint = "SetErrorMode")] 
        public static extern uint SetErrorMode(uint uMode);


		[DllImport("user32")]
		public static extern int EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, POINT wParam, int lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, POINT lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);
		/// <summary>
		/// These overloads refer to TVITEM and TVHITTESTINFO, which must be defined elsewhere with
		/// the matching native layout.
		/// </summary>
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd, uint wMsg, uint wParam, ref TVITEM lParam);
		[DllImport("user32", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd, uint wMsg, uint wParam, ref TVHITTESTINFO lParam);


		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd,IntPtr ProcessId);
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, ref IntPtr ProcessId);
		[DllImport("user32.dll")]
		public static extern int GetWindowText(IntPtr hWnd,StringBuilder text,int count);
		[DllImport("user32.dll", ExactSpelling=true, CharSet=CharSet.Auto)]
		public static extern bool GetIconInfo(HandleRef hIcon, [In, Out] ICONINFO info);
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		public static Point GetHotSpot(Cursor cursor) 
		{
			// The Icon wraps the cursor's handle; disposing it in the using block does not destroy
			// the cursor.
			using (Icon icon = Icon.FromHandle(cursor.Handle)) 
			{
				ICONINFO info = new ICONINFO();
				// The return value is ignored, so a failed call leaves both hotspot fields at 0.
				GetIconInfo(new HandleRef(cursor,icon.Handle), info);
				if (info.hbmMask != IntPtr.Zero) DeleteObject(info.hbmMask);
				if (info.hbmColor != IntPtr.Zero) DeleteObject(info.hbmColor);
				return new Point(info.xHotspot, info.yHotspot);
			}
		}


		/// <summary>
		/// The module handle is an int, so only 0 can be passed where no module is meant.
		/// </summary>
		[DllImport("winmm.dll", CharSet=CharSet.Auto)]
		public static extern int PlaySound(string pszSound, int hmod, int flags);

		[DllImport("kernel32.dll")]
		public static extern bool Beep(int freq,int dur);
	}
}
