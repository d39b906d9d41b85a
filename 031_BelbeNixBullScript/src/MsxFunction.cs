/*
 * Runs one external function over a symbol's bars by marshalling everything into unmanaged memory.
 * Calculate packs the caller's arguments into four typed arrays and pairs them with the
 * SecurityData record of the bars and a zeroed result series. It then calls the DLL export named
 * after the function and reads the series back. Every block allocated during a call goes into one
 * list that the finally step frees, while SecurityData owns its own blocks until it is disposed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace BelbeNix.BullScript.MSX
{
	/// <summary>
	/// One function of an external function DLL, named "Dll.Function" in scripts.
	/// </summary>
	public class MsxFunction
	{
		private const int MaxArgs = 9;

		private MsxDll _dll;
		public string Name;
		public MsxArgument[] Arguments;

		internal MsxFunction(MsxDll dll, string name, MsxArgument[] arguments)
		{
			_dll = dll;
			Name = name;
			Arguments = arguments;
		}

		/// <summary>
		/// Throws when the DLL is not installed or has no function of that name.
		/// </summary>
		public static MsxFunction LoadFunction(string name)
		{
			// The DLL name is the text before the first dot and the function name is the rest; a
			// missing or leading dot is rejected, so "Lib.Avg" loads DLL "Lib" and looks up "Avg".
			int dot = name.IndexOf('.');
			if (dot <= 0)
				throw new ApplicationException("'" + name + "' must name the DLL and the function, as in \"Dll.Function\".");

			string dllName = name.Substring(0, dot);
			MsxDll dll = MsxDll.LoadDLL(dllName);
			if (dll == null)
				throw new ApplicationException("The external function DLL '" + dllName + "' is not installed.");

			return (MsxFunction) dll.Functions[name.Substring(dot + 1)];
		}

		/// <summary>
		/// Runs the function over every bar. Arguments are, in order, a double[] per bar for a
		/// data array, a number, a string, or an enum word. Null where the result is not valid.
		/// </summary>
		public object[] Calculate(SymbolData data, object[] arguments)
		{
			SecurityData sd = data.MsxData;
			int n = data.Count;
			ArrayList blocks = new ArrayList();
			try
			{
				// Each argument array has MaxArgs slots followed by a 4-byte count, which is
				// written once packing is done.
				IntPtr dataArgs = Alloc(blocks, IntPtr.Size * MaxArgs + 4);
				IntPtr numArgs = Alloc(blocks, 4 * MaxArgs + 4);
				IntPtr strArgs = Alloc(blocks, IntPtr.Size * MaxArgs + 4);
				IntPtr customArgs = Alloc(blocks, 4 * MaxArgs + 4);
				int nData = 0, nNum = 0, nStr = 0, nCustom = 0;

				// Arguments are packed per type in declaration order, so types DataArray, Numeric,
				// DataArray fill data slots 0 and 1 and numeric slot 0.
				for (int a = 0; a != Arguments.Length; a++)
				{
					switch (Arguments[a].ArgType)
					{
						case MsxArgType.DataArray:
							Marshal.WriteIntPtr(dataArgs, IntPtr.Size * nData++, SecurityData.MakeInfoRec(blocks, (double[]) arguments[a]));
							break;
						case MsxArgType.Numeric:
							Marshal.Copy(new float[] { (float) Expression.ObjectToDouble(arguments[a]) }, 0, (IntPtr)(numArgs.ToInt64() + 4 * nNum++), 1);
							break;
						case MsxArgType.String:
							IntPtr s = Marshal.StringToHGlobalAnsi((string) arguments[a]);
							blocks.Add(s);
							Marshal.WriteIntPtr(strArgs, IntPtr.Size * nStr++, s);
							break;
						case MsxArgType.Enum:
							// Enum words are matched in upper case against the DLL's names; an
							// unknown word sends ID 0.
							int pos = Array.IndexOf(Arguments[a].EnumNames, ((string) arguments[a]).ToUpper());
							Marshal.WriteInt32(customArgs, 4 * nCustom++, pos < 0 ? 0 : Arguments[a].EnumIDs[pos]);
							break;
					}
				}
				Marshal.WriteInt32(dataArgs, IntPtr.Size * MaxArgs, nData);
				Marshal.WriteInt32(numArgs, 4 * MaxArgs, nNum);
				Marshal.WriteInt32(strArgs, IntPtr.Size * MaxArgs, nStr);
				Marshal.WriteInt32(customArgs, 4 * MaxArgs, nCustom);

				// The result record holds a pointer to the output series, and the bytes after that
				// pointer are read as the error text when the call fails.
				IntPtr resultRec = Alloc(blocks, IntPtr.Size + 500);
				IntPtr resultInfo = SecurityData.MakeInfoRec(blocks, new double[n]);
				Marshal.WriteIntPtr(resultRec, resultInfo);

				CalcProc calc = _dll.Get<CalcProc>(Name);
				// A zero return means failure, and its message is read before the finally step
				// frees the record.
				if (calc(sd.Record, dataArgs, numArgs, strArgs, customArgs, resultRec) == 0)
					throw new RuntimeException(Marshal.PtrToStringAnsi((IntPtr)(resultRec.ToInt64() + IntPtr.Size)));

				return SecurityData.ReadInfoRec(resultInfo, n);
			}
			finally
			{
				// This runs on success and on any exception, freeing argument strings, series and
				// records together.
				foreach (IntPtr p in blocks)
					Marshal.FreeHGlobal(p);
			}
		}

		internal static IntPtr Alloc(ArrayList blocks, int size)
		{
			IntPtr p = Marshal.AllocHGlobal(size);
			blocks.Add(p);
			// Zero-filling leaves unused slots and counts at zero, and the block is registered
			// before the fill, so it is freed even if a later step throws.
			for (int i = 0; i != size; i++)
				Marshal.WriteByte(p, i, 0);
			return p;
		}

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate int CalcProc(IntPtr dataRec, IntPtr dataArgs, IntPtr numericArgs, IntPtr stringArgs, IntPtr customArgs, IntPtr resultRec);
	}

	/// <summary>
	/// A symbol's bars laid out for external functions: dates, then close, high, low, open,
	/// volume, open interest and indicator series, then the symbol's names.
	/// </summary>
	public class SecurityData : IDisposable
	{
		private ArrayList _blocks = new ArrayList();
		internal IntPtr Record;

		public SecurityData(SymbolData data)
		{
			int n = data.Count;
			double[][] fields = new double[7][];
			for (int f = 0; f != fields.Length; f++)
				fields[f] = new double[n];

			// Each bar gets two ints: the date packed as year*10000 + month*100 + day, and the
			// time as hour*10000000 + minute*100000 + second*1000, so 9:30:05 gives 93005000.
			int[] dates = new int[2 * n];
			for (int i = 0; i != n; i++)
			{
				BelbeNix.Data.Interval bar = data[i];
				DateTime t = bar.StartTime;
				dates[2 * i] = t.Year * 10000 + t.Month * 100 + t.Day;
				dates[2 * i + 1] = t.Hour * 10000000 + t.Minute * 100000 + t.Second * 1000;
				// Series slots 0 to 5 are close, high, low, open, volume and open interest; slot 6
				// stays all zeros.
				fields[0][i] = (double) bar.Close;
				fields[1][i] = (double) bar.High;
				fields[2][i] = (double) bar.Low;
				fields[3][i] = (double) bar.Open;
				fields[4][i] = bar.Volume;
				fields[5][i] = bar.OpenInterest;
			}

			// Each series record is a pointer plus two ints; the main record holds the date
			// pointer, then seven series records inline, then four string pointers, then 20 zeroed
			// bytes.
			int infoSize = IntPtr.Size + 8;
			Record = MsxFunction.Alloc(_blocks, IntPtr.Size + 7 * infoSize + 4 * IntPtr.Size + 5 * 4);
			IntPtr datePtr = MsxFunction.Alloc(_blocks, Math.Max(4, 4 * dates.Length));
			Marshal.Copy(dates, 0, datePtr, dates.Length);
			Marshal.WriteIntPtr(Record, datePtr);

			for (int f = 0; f != fields.Length; f++)
			{
				IntPtr info = MakeInfoRec(_blocks, fields[f]);
				byte[] raw = new byte[infoSize];
				Marshal.Copy(info, raw, 0, infoSize);
				// The series record is copied by value into the main record, while its value array
				// stays a separate block in _blocks.
				Marshal.Copy(raw, 0, (IntPtr)(Record.ToInt64() + IntPtr.Size + f * infoSize), infoSize);
			}

			string symbol = data.Intervals.Symbol == null ? "" : data.Intervals.Symbol;
			IntPtr names = (IntPtr)(Record.ToInt64() + IntPtr.Size + 7 * infoSize);
			for (int s = 0; s != 4; s++)
			{
				// The first two name pointers get the symbol, or an empty string when it is null,
				// and the last two get empty strings.
				IntPtr text = Marshal.StringToHGlobalAnsi(s < 2 ? symbol : "");
				_blocks.Add(text);
				Marshal.WriteIntPtr(names, s * IntPtr.Size, text);
			}
		}

		/// <summary>
		/// An unmanaged series record (values, first valid, last valid) for the given values.
		/// </summary>
		internal static IntPtr MakeInfoRec(ArrayList blocks, double[] values)
		{
			float[] floats = new float[values.Length];
			for (int i = 0; i != values.Length; i++)
				floats[i] = (float) values[i];

			IntPtr array = MsxFunction.Alloc(blocks, Math.Max(4, 4 * floats.Length));
			Marshal.Copy(floats, 0, array, floats.Length);

			IntPtr info = MsxFunction.Alloc(blocks, IntPtr.Size + 8);
			Marshal.WriteIntPtr(info, array);
			Marshal.WriteInt32(info, IntPtr.Size, 0);
			// An empty series gets last = -1, an empty range; at least 4 bytes are still allocated
			// for its array.
			Marshal.WriteInt32(info, IntPtr.Size + 4, values.Length - 1);
			return info;
		}

		internal static object[] ReadInfoRec(IntPtr info, int n)
		{
			float[] floats = new float[n];
			Marshal.Copy(Marshal.ReadIntPtr(info), floats, 0, n);
			int first = Marshal.ReadInt32(info, IntPtr.Size);
			int last = Marshal.ReadInt32(info, IntPtr.Size + 4);

			object[] result = new object[n];
			// Only bars from first through last, clipped to 0 and n - 1, get values; with first 3
			// and last 9 of 10 bars, bars 0 to 2 stay null.
			for (int i = Math.Max(first, 0); i <= last && i < n; i++)
				result[i] = (double) floats[i];
			return result;
		}

		public void Dispose()
		{
			foreach (IntPtr p in _blocks)
				Marshal.FreeHGlobal(p);
			_blocks.Clear();
			Record = IntPtr.Zero;
		}
	}
}
