/*
 * Declares kernel32 imports for creating a file mapping, mapping and unmapping its views, closing
 * handles and looking up a module handle, plus two access and protection flag values for those
 * calls.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeNix.MetaStock
{
	public class Kernel32
	{
		public const int FILE_MAP_WRITE = 0x0002;
		public const int PAGE_READWRUTE = 0x04;

		private Kernel32()
		{
		}

		// File mapping functions
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr CreateFileMappingA(uint hFile, IntPtr lpAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string appName);

		[DllImport("kernel32.dll")]
		public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumberOfBytesToMap);

		[DllImport("kernel32.dll")]
		public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

		[DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32", CharSet = CharSet.Auto)]
		public static extern IntPtr GetModuleHandle(string moduleName);
	}
}
