/*
 * Converts between DateTime and the library's packed integer dates and times, starts the native
 * library with a key handed over through shared memory, and turns a periodicity code into a
 * display name.
 */
using System;
using BelbeNix.Data;

namespace BelbeNix.MetaStock.MSFL
{
    /// <summary>
    /// Date packs YYYYMMDD and Time packs HHMMSS as decimal digits, and packing drops any fraction
    /// of a second.
    /// </summary>
    public struct MSFLDateTime
    {
        public int Date;
        public int Time;

        public DateTime DateTime
        {
            get { return GetDateTime(Date, Time ); }
            set
            {
                Date = value.Year * 10000 + value.Month * 100 + value.Day;
                Time = value.Hour * 10000 + value.Minute * 100 + value.Second;
            }
        }

        public static DateTime GetDateTime(int date, int time)
        {
            // Unpacks by division and remainder: time 93000 gives hour 93000 / 10000 = 9, minute
            // (93000 / 100) % 100 = 30 and second 0. A zero Date yields year, month and day of 0,
            // which DateTime rejects with ArgumentOutOfRangeException.
            return new DateTime(date / 10000, (date / 100) % 100, date % 100, time / 10000, (time / 100) % 100, time % 100);
        }

        public MSFLDateTime(int date, int time)
        {
            Date = date;
            Time = time;
        }

        public MSFLDateTime(DateTime value)
        {
            Date = value.Year * 10000 + value.Month * 100 + value.Day;
            Time = value.Hour * 10000 + value.Minute * 100 + value.Second;
        }
    }

    public class MSFLApis
    {

        public static Boolean InitMSFL(string appName, string userName, string key)
        {
            // pass the library key through a named shared memory block:
            IntPtr hMapping = Kernel32.CreateFileMappingA((UInt32)0xFFFFFFFF, IntPtr.Zero, 4, 0, 24, appName);
            // The mapping is 24 bytes, equal to StructConsts.MSFL_LIB_KEY_SIZE, and it is named
            // after appName, the same name that Initialize receives afterwards.
            MSFLLibraryKey sLibKey = new MSFLLibraryKey();
            IntPtr ptrLibKey = Kernel32.MapViewOfFile(hMapping, 2, 0, 0, 0);
            sLibKey.dwTotalSize = StructConsts.MSFL_LIB_KEY_SIZE;
            sLibKey.dwReserved1 = 0;
            sLibKey.dwReserved2 = 0;
            sLibKey.szKey = key;
            IntPtr ptrString = System.Runtime.InteropServices.Marshal.ReadIntPtr(sLibKey, 0);
            // The key struct must be in the mapping before Initialize runs; szKey is written as a
            // 12-byte ANSI buffer, so keys longer than 11 characters are cut short.
            System.Runtime.InteropServices.Marshal.StructureToPtr(sLibKey, ptrLibKey, false);
            int err = MSFL1.Initialize(appName, userName, Constants.MSFL_DLL_INTERFACE_VERSION);
            Kernel32.UnmapViewOfFile(ptrString);
            // Any result of zero or more counts as success, including positive Messages codes.
            return (err >= 0);
        }

        public static String GetPeriodicityString(sbyte periodicity)
        {
            // Convert.ToChar throws OverflowException for a negative sbyte; any other code that
            // matches none of the four names returns "Unknown".
            switch (Convert.ToChar(periodicity))
            {
                case Period.PeriodicityNames.Daily:
                    return "Daily";
                case Period.PeriodicityNames.Weekly:
                    return "Weekly";
                case Period.PeriodicityNames.Monthly:
                    return "Monthly";
                case Period.PeriodicityNames.Intraday:
                    return "Intraday";
                default:
                    return "Unknown";
            }
        }
    }
}
