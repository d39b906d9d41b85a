/*
 * Declares the managed mirrors of the library's security-info and security-identifier structs,
 * plus the byte sizes that these and the other structs in this namespace lay out to.
 */
using System;
using System.Runtime.InteropServices;
using BelbeNix.Data;
using System.Diagnostics.CodeAnalysis;

namespace BelbeNix.MetaStock.MSFL
{
    // Structures are defined according to the API's "msflinfo.h" header file
    [Serializable]
    public struct MSFLSecurityInfo
    {
        /// <summary>
        /// With a 4-byte IntPtr, as in a 32-bit process, the default sequential layout totals 148
        /// bytes, matching MSFL_SEC_INFO_SIZE: the strings sit inline at offsets 8 and 54, padding
        /// aligns wInterval and the floats, and the final short leaves 2 bytes of tail padding.
        /// </summary>
        public int dwTotalSize;
        public IntPtr hSecurity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_NAME_LENGTH_VB)]
        public string szName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_SYMBOL_LENGTH_VB)]
        public string szSymbol;
        public sbyte cPeriodicity;
        public short wInterval;
        public int bComposite;
        public int bFlagged;
        public byte ucDisplayUnits;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_SYMBOL_LENGTH_VB)]
        public string szCompSymbol;
        public sbyte cCompOperator;
        public float fCompFactor1;
        public float fCompFactor2;
        public int lFirstDate;
        public int lLastDate;
        public int lFirstTime;
        public int lLastTime;
        public int lStartTime;
        public int lEndTime;
        public int lCollectionDate;
        public int lMostRecentAdjDate;
        public float fMostRecentAdjRatio;
        public short wDataAvailable;

        /// <summary>
        /// Converts cPeriodicity through Helpers.ApiToPeriod on every read; nothing is cached.
        /// </summary>
        public Period Period { get { return Helpers.ApiToPeriod(cPeriodicity); } }
    }

    public struct MSFLSecurityIdentifier
    {
        /// <summary>
        /// Lays out to 44 bytes, matching MSFL_SEC_IDENTIFIER_SIZE: one pad byte puts wInterval at
        /// 22, and the composite operator is the last byte at 43.
        /// </summary>
        public int dwTotalSize;
        public sbyte cDirNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_SYMBOL_LENGTH_VB)]
        public string szSymbol;
        public sbyte cPeriodicity;
        public short wInterval;
        public int bComposite;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_SYMBOL_LENGTH_VB)]
        public string szCompSymbol;
        public sbyte cCompOperator;
    }

    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    public class StructConsts
    {
        /// <summary>
        /// Each size equals the sequential layout of its struct; for example MSFLLibraryKey is 3 ×
        /// 4 + 12 = 24.
        /// </summary>
        public const int MSFL_SEC_INFO_SIZE = 148;
        public const int MSFL_DIR_STATUS_SIZE = 40;
        public const int MSFL_SEC_IDENTIFIER_SIZE = 44;
        public const int MSFL_LIB_KEY_SIZE = 24;
        public const int MSFL_SEC_UPDATE_SIZE = 148;   // used to check validity
        public const int MSFL_ADJ_PRICE_SIZE = 36;
    }
}
