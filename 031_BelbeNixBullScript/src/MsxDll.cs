/*
 * Loads an external function DLL through kernel32 and asks its MSXInfo entry for the function
 * count. It then walks MSXNthFunction, MSXNthArg and MSXNthCustomString to build one MsxFunction
 * per reported function, each with its MsxArgument list. LoadDLL keeps one MsxDll per name in a
 * static table, so every caller naming a DLL shares the same module handle and function table.
 * Get<T> turns a named export into a delegate, and MsxFunction also uses it to reach the
 * calculation entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelbeNix.BullScript.MSX
{
	/// <summary>
	/// The values match the integer ArgType the DLL reports, which is cast straight into this enum
	/// when arguments are read.
	/// </summary>
	public enum MsxArgType
	{
		DataArray = 0,
		Numeric = 1,
		String = 2,
		Enum = 3
	}

	/// <summary>
	/// One argument of an external function, with the words it accepts when it is an Enum.
	/// </summary>
	public class MsxArgument
	{
		public MsxArgType ArgType;
		public string Name;
		/// <summary>
		/// Both arrays start empty, not null; the loader replaces them with arrays sized to the
		/// DLL's custom string count.
		/// </summary>
		public string[] EnumNames = new string[0];
		public int[] EnumIDs = new int[0];

		public string EnumList()
		{
			return String.Join(", ", EnumNames);
		}
	}

	/// <summary>
	/// An external function DLL (the MetaStock external function interface). DLLs are looked for
	/// in the "External Function DLLs" folder beside the program and loaded once per process.
	/// </summary>
	public class MsxDll
	{
		/// <summary>
		/// Keyed by DLL name ignoring case under the current culture, so names differing only in
		/// case share one loaded instance.
		/// </summary>
		private static Hashtable _loaded = new Hashtable(StringComparer.CurrentCultureIgnoreCase);

		private IntPtr _module;
		public string Name;
		public Hashtable Functions = new Hashtable(StringComparer.CurrentCultureIgnoreCase);

		public static string DllPath
		{
			get { return Path.Combine(Application.StartupPath, "External Function DLLs"); }
		}

		/// <summary>
		/// The loaded DLL of that name (without ".dll"), or null when no such file is installed.
		/// Throws when the file is there but is not an external function DLL.
		/// </summary>
		public static MsxDll LoadDLL(string name)
		{
			// The lock makes the check, load and insert one step, so two callers cannot load the
			// same DLL twice.
			lock (_loaded)
			{
				if (_loaded.ContainsKey(name))
					return (MsxDll) _loaded[name];

				string file = Path.Combine(DllPath, name + ".dll");
				if (!File.Exists(file))
					return null;

				// If the constructor throws, nothing is cached and a later call tries again.
				MsxDll dll = new MsxDll(name, file);
				_loaded[name] = dll;
				return dll;
			}
		}

		private MsxDll(string name, string file)
		{
			Name = name;
			_module = LoadLibrary(file);
			if (_module == IntPtr.Zero)
				throw new ApplicationException("The external function DLL '" + file + "' could not be loaded.");

			DllDef def = new DllDef();
			// A zero return from MSXInfo means the file does not describe itself as an external
			// function DLL.
			if (Get<InfoProc>("MSXInfo")(ref def) == 0)
				throw new ApplicationException("The DLL '" + file + "' is not an external function DLL.");

			NthFunctionProc nthFunction = Get<NthFunctionProc>("MSXNthFunction");
			NthArgProc nthArg = Get<NthArgProc>("MSXNthArg");
			NthCustomStringProc nthString = Get<NthCustomStringProc>("MSXNthCustomString");

			// Indices run from 0 to NFuncs - 1; each custom string is fetched by function,
			// argument and string index.
			for (int f = 0; f != def.NFuncs; f++)
			{
				FuncDef fd = new FuncDef();
				nthFunction(f, ref fd);
				MsxArgument[] args = new MsxArgument[fd.NArguments];
				for (int a = 0; a != args.Length; a++)
				{
					ArgDef ad = new ArgDef();
					nthArg(f, a, ref ad);
					args[a] = new MsxArgument();
					args[a].ArgType = (MsxArgType) ad.ArgType;
					args[a].Name = ad.Name;
					args[a].EnumNames = new string[ad.NCustomStrings];
					args[a].EnumIDs = new int[ad.NCustomStrings];
					for (int s = 0; s != ad.NCustomStrings; s++)
					{
						CustomString cs = new CustomString();
						nthString(f, a, s, ref cs);
						args[a].EnumNames[s] = cs.Text;
						args[a].EnumIDs[s] = cs.ID;
					}
				}
				// Functions are keyed by the name the DLL reports, ignoring case; a repeated name
				// replaces the earlier entry.
				Functions[fd.Name] = new MsxFunction(this, fd.Name, args);
			}
		}

		internal T Get<T>(string entry) where T : class
		{
			// A missing export throws rather than returning null, so callers can invoke the
			// delegate directly.
			IntPtr proc = GetProcAddress(_module, entry);
			if (proc == IntPtr.Zero)
				throw new ApplicationException("The external function DLL '" + Name + "' has no entry '" + entry + "'.");
			return Marshal.GetDelegateForFunctionPointer(proc, typeof(T)) as T;
		}

		[DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr LoadLibrary(string file);

		[DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr GetProcAddress(IntPtr module, string name);

		/// <summary>
		/// The DLL reads and writes these layouts, so the field order, the int sizes and the fixed
		/// ANSI buffer lengths must stay as declared.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct DllDef
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)] public string Copyright;
			public int NFuncs;
			public int Version;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct FuncDef
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Name;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Description;
			public int NArguments;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct ArgDef
		{
			public int ArgType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Name;
			public int NCustomStrings;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct CustomString
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Text;
			public int ID;
		}

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int InfoProc(ref DllDef def);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int NthFunctionProc(int function, ref FuncDef def);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int NthArgProc(int function, int arg, ref ArgDef def);
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int NthCustomStringProc(int function, int arg, int str, ref CustomString def);
	}
}
