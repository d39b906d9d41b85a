/*
 * Starts the MetaStock library and converts periodicity codes to text. InitMSFL must run before
 * the other MSFL calls. It writes the license key into a 24-byte named shared memory block,
 * initializes the library, then unmaps the view.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BelbeNix.MetaStock.MSFL
{
    public class MSFLApis
    {
        public static bool InitMSFL(string appName, string userName, string key)
        {
            // A file handle of uint.MaxValue (INVALID_HANDLE_VALUE) backs the mapping with the
            // paging file. Protection 4 is PAGE_READWRITE, and 24 bytes matches
            // StructConsts.MSFL_LIB_KEY_SIZE.
            IntPtr hMapHandle =
                Kernel32.CreateFileMappingA(
                    uint.MaxValue, // File handle set to -1 for RAM
                    IntPtr.Zero,//&sec_attr
                    4,         // Readwrite access
                    0,          // high 32 bits
                    24,         // low 32 bits
                    appName);	// Mapping name.

            MSFLLibraryKey hKey = new MSFLLibraryKey();
            // Access value 2 is FILE_MAP_WRITE, and the zero size maps the whole 24-byte block.
            IntPtr MapBuffer = Kernel32.MapViewOfFile(hMapHandle, 2, 0, 0, 0);

            hKey.dwTotalSize = 24;
            hKey.dwReserved1 = 0;
            hKey.dwReserved2 = 0;
            hKey.szKey = key;

            // The key has to be in the mapping before MSFL1.Initialize runs. The view is unmapped
            // only after that call returns.
            Marshal.StructureToPtr(hKey, MapBuffer, false);

            //Initialize MetaStock Function Library
            int retVal = MSFL1.Initialize(appName, userName, Constants.MSFL_DLL_INTERFACE_VERSION);

            Kernel32.UnmapViewOfFile(MapBuffer);

            return (retVal >= 0);
        }

        public static string GetPeriodicityString(sbyte periodicity)
        {
            switch (
                Convert.ToChar(periodicity))
            {
                case 'D':
                    return "Daily";
                case 'W':
                    return "Weekly";
                case 'M':
                    return "Monthly";
                case 'I':
                    return "Intraday";
                default:
                    return "Unknown";
            }
        }
    }
}
