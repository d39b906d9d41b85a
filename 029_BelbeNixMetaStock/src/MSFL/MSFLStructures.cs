/*
 * Declares the directory-status, price-record, price-adjustment, library-key and security-update
 * structs with their fields in native order. Where StructConsts gives a size, the padding that the
 * default sequential layout inserts reaches exactly that size.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace BelbeNix.MetaStock.MSFL
{
    /// <summary>
    /// Padding brings the total to 40 bytes, matching MSFL_DIR_STATUS_SIZE: 2 bytes after
    /// wDriveType put bOpen at 20, and 3 bytes after cDirNumber put dwNumOfSecurities at 36.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    public struct MSFLDirectoryStatus	// struct must be 4-byte aligned
    {
        public int dwTotalSize;     //   4 bytes - 32-bit align
        public int bExists;        //   4 bytes - 4-byte align
        public int bInUse;         //   4 bytes - 4-byte align
        public int bMetaStockDir;  //   4 bytes - 4-byte align
        public short wDriveType;    //   2 bytes - 2-byte align
        public int bOpen;
        public int bReadOnly;
        public int bUserInvalid;   //   4 bytes - 4-byte align
        public sbyte cDirNumber;
        public int dwNumOfSecurities; //	 8 bytes - pad to 8-byte align
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MSFLPriceRecord
    {
        /// <summary>
        /// Two ints and six floats fill 32 bytes, and the short plus 2 bytes of tail padding make
        /// each record 36 bytes, the stride of the arrays passed to ReadMultipleRecsByDates.
        /// </summary>
        public int lDate;
        public int lTime;
        public float fOpen;
        public float fHigh;
        public float fLow;
        public float fClose;
        public float fVolume;
        public float fOpenInt;
        public short wDataAvailable;
    };

    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MSFLAdjustPrice
    {
        /// <summary>
        /// The six one-byte operators take offsets 4 to 9, then 2 pad bytes make the floats start
        /// at 12, for a total of 36, matching MSFL_ADJ_PRICE_SIZE.
        /// </summary>
        public int dwTotalSize;
        public sbyte cCloseOperator;
        public sbyte cHighOperator;
        public sbyte cLowOperator;
        public sbyte cOpenOperator;
        public sbyte cOpenIntOperator;
        public sbyte cVolumeOperator;
        public float fCloseAdjValue;
        public float fHighAdjValue;
        public float fLowAdjValue;
        public float fOpenAdjValue;
        public float fOpenIntAdjValue;
        public float fVolumeAdjValue;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MSFLLibraryKey
    {
        public int dwTotalSize;
        public int dwReserved1;
        public int dwReserved2;
        /// <summary>
        /// SizeConst 12 holds at most 11 characters plus the terminator, which is
        /// Constants.MSFL_KEY_LENGTH; InitMSFL writes this struct into the shared mapping.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_KEY_LENGTH_VB)]
        public string szKey;
    }

    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MSFLSecurityUpdate
    {
        /// <summary>
        /// Lays out to 148 bytes, matching MSFL_SEC_UPDATE_SIZE: the strings end at 64, 3 pad bytes
        /// put lNewFirstDate at 68, and 3 more after ucNewDisplayUnits put fNewCompFactor1 at 88.
        /// </summary>
        public int dwTotalSize;                   // 4-byte align 

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_NAME_LENGTH_VB)]
        public string szNewName;      // 46 bytes
        
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.MSFL_MAX_SYMBOL_LENGTH_VB)]
        public string szNewSymbol;    // 15 bytes

        // can't leave room for alignment (values are guaranteed multiple of 4)
        public int lNewFirstDate;					
        public int lNewStartTime;					
        public int lNewEndTime;					

        public int bNewFlagged;					
        public byte ucNewDisplayUnits;			
        // can't leave room for alignment (float is 4-byte align)
        public float fNewCompFactor1;				
        public float fNewCompFactor2;				
        public int lNewMostRecentAdjDate;			
        public float fNewMostRecentAdjRatio;		

        /// <summary>
        /// Each bUpdate flag matches by name one New field above and holds an MSFL_Bool value, 0 or
        /// 1.
        /// </summary>
        public int bUpdateName;					
        public int bUpdateSymbol;
        public int bUpdateFirstDate;
        public int bUpdateStartTime;
        public int bUpdateEndTime;
        public int bUpdateFlagged;
        public int bUpdateDisplayUnits;
        public int bUpdateCompFactor1;
        public int bUpdateCompFactor2;
        public int bUpdateAdjDate;
        public int bUpdateAdjRatio;
    }
}
