using System;
using System.Runtime.InteropServices;

namespace BelbeNix.Agent
{
	/// <summary>
	/// class that encapsulates calls to the Win32 OS related functions
	/// </summary>
	public class OS
	{
		/// <summary>
		/// Win32 GetVersionEx fills the struct passed by reference; the caller must set
		/// dwOSVersionInfoSize first.
		/// </summary>
		[DllImport("kernel32.Dll", CharSet=CharSet.Auto)]
		public static extern short GetVersionEx(ref OSVERSIONINFO o); 
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct OSVERSIONINFO
		{ 
			public int dwOSVersionInfoSize; 
			public int dwMajorVersion; 
			public int dwMinorVersion; 
			public int dwBuildNumber; 
			public int dwPlatformId; 
			/// <summary>
			/// Matches the fixed 128-character service pack buffer of the Win32 struct.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=128)] 
			public string szCSDVersion; 
		}

		/// <summary>
		/// gets the operating system Service pack
		/// </summary>
		/// <returns>service pack string</returns>
		public static string GetServicePack() 
		{ 
			OSVERSIONINFO o=new OSVERSIONINFO(); 
			// The size field must hold the marshalled struct size or the call fails and leaves the
			// fields unset.
			o.dwOSVersionInfoSize=Marshal.SizeOf(typeof(OSVERSIONINFO)); 
			OS.GetVersionEx(ref o);  

			// An empty service pack and the returned value are the same; both give an empty
			// string.
			if(o.szCSDVersion==string.Empty) 
				return ""; 
			return o.szCSDVersion; 
		} 

		/// <summary>
		/// gets the .NET Operating System Version
		/// </summary>
		public static string GetOSVersion() 
		{ 
			return Environment.OSVersion.ToString(); 
		} 
	}
}
