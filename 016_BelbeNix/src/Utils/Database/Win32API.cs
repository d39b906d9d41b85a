/*
 * Declares the kernel32 CopyFileEx and GetLastError calls, together with the copy-flag,
 * progress-return and callback-reason constants that the restore code exchanges with CopyFileEx.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeNix.Utils.Database
{
	internal class Win32API
	{
		public const uint COPY_FILE_FAIL_IF_EXISTS = 0x00000001;
		public const uint COPY_FILE_RESTARTABLE = 0x00000002;
		public const uint COPY_FILE_OPEN_SOURCE_FOR_WRITE = 0x00000004;
		public const uint PROGRESS_CONTINUE = 0;
		public const uint PROGRESS_CANCEL = 1;
		public const uint PROGRESS_STOP = 2;
		public const uint PROGRESS_QUIET = 3;
		public const uint CALLBACK_CHUNK_FINISHED = 0x00000000;
		public const uint CALLBACK_STREAM_SWITCH = 0x00000001;

		public delegate uint CopyProgressDelegate (long fileSize, long bytesTsf, long streamSize, long streamBytesTsf, uint streamNumber, 
										uint callReason, IntPtr sourceFile, IntPtr destFile, IntPtr data);

		/// <summary>
		/// cancel is passed by value and then by reference to that local copy, so the native call
		/// only sees its value at the time of the call. Stopping a copy mid-way relies on the
		/// callback returning PROGRESS_CANCEL.
		/// </summary>
		public static bool CopyFileEx (string src, string des, CopyProgressDelegate callback, IntPtr param, bool cancel, uint copyFlags)
		{
			return CopyFileExNative(src, des, callback, param, ref cancel, copyFlags);
		}

		[DllImport("Kernel32.dll", EntryPoint = "CopyFileEx")]
		private static extern bool CopyFileExNative (string src, string des, CopyProgressDelegate callback, IntPtr param, ref bool cancel, uint copyFlags);

		[DllImport("Kernel32.dll")]
		public static extern uint GetLastError ();
	}
}
