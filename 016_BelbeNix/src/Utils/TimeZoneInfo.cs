/*
 * Managed layouts for Win32 time zone data used in interop: the full TIME_ZONE_INFORMATION block,
 * a shorter TZI block with only the three biases and two transition dates, and SYSTEMTIME. Field
 * order and packing must match the native binary layout.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeNix.Utils
{
    /// <summary>
    /// Pack = 2 aligns fields on 2-byte boundaries, so no padding is inserted before the 16-bit
    /// SYSTEMTIME fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TIME_ZONE_INFORMATION
    {
        public Int32 Bias;
        /// <summary>
        /// 64 bytes marshalled inline, room for 32 UTF-16 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] StandardName;
        public SYSTEMTIME StandardDate;
        public Int32 StandardBias;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] DaylightName;
        public SYSTEMTIME DaylightDate;
        public Int32 DaylightBias;
    }

    /// <summary>
    /// The biases come before the dates here, unlike the full block above.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TZI
    {
        public Int32 Bias;
        public Int32 StandardBias;
        public Int32 DaylightBias;
        public SYSTEMTIME StandardDate;
        public SYSTEMTIME DaylightDate;
    }

    /// <summary>
    /// The Win32 SYSTEMTIME block: eight 16-bit fields in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SYSTEMTIME
    {
        public Int16 wYear;
        public Int16 wMonth;
        public Int16 wDayOfWeek;
        public Int16 wDay;
        public Int16 wHour;
        public Int16 wMinute;
        public Int16 wSecond;
        public Int16 wMilliseconds;
    }

}
