/*
 * Declares P/Invoke entry points into msfl80.dll, each mapped by EntryPoint to an MSFL1_ export.
 * Most return an int status code, whose negative values are listed in the Errors enum;
 * MSFLApis.InitMSFL treats any value of zero or more as success. Directories are identified by an
 * sbyte directory number that OpenDirectory returns and the directory calls take. Securities are
 * identified by an IntPtr handle that GetSecurityHandle returns and the record, lock and info
 * calls take. Structures passed by ref are marshaled to the native side and copied back, which is
 * how most results are returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BelbeNix.MetaStock.MSFL
{
    public class MSFL1
    {
        /// <summary>
        /// This limit is separate from Constants.MSFL_MAX_NUM_OF_SECURITIES (2000); the two are not
        /// tied together.
        /// </summary>
        public const int MAX_SECURITIES = 6000;

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_CloseDirectory")]
        public static extern int
            CloseDirectory(sbyte cDirNumber);

        /// <summary>
        /// iFindMode decides how a date with no exact record is resolved: closest previous, closest
        /// next, exact only, or current position. The matching record number comes back through
        /// pwRecordNum.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_FindDataDate")]
        public static extern int
            FindDataDate(IntPtr hSecurity, ref MSFLDateTime psRecordDate, ref int pwRecordNum, FindModes iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_FindDataRec")]
        public static extern int
            FindDataRec(IntPtr hSecurity, Int16 wRecordNum, ref MSFLDateTime psRecordDate);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetCurrentDataPos")]
        public static extern int
            GetCurrentDataPos(IntPtr hSecurity, ref int pwRecordNum, ref MSFLDateTime psRecordDate);

        /// <summary>
        /// The StringBuilder must already have enough capacity for the path, such as
        /// Constants.MSFL_MAX_PATH (261). bRemoveTrailingSlash is an int so that any nonzero value
        /// counts as true.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDataPath", CharSet = CharSet.Ansi)]
        public static extern int
            GetDataPath(sbyte cDirNumber, StringBuilder szPath, int bRemoveTrailingSlash);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDataRecordCount")]
        public static extern int
            GetDataRecordCount(IntPtr hSecurity, ref Int16 pwNumOfDataRecs);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirectoryNumber", CharSet = CharSet.Ansi)]
        public static extern int
            GetDirectoryNumber(string szPath, ref sbyte pcDirNumber);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirNumberFromHandle")]
        public static extern int
            GetDirNumberFromHandle(IntPtr hSecurity, ref sbyte pcDirNumber);

        /// <summary>
        /// Takes both a directory number and a path string, with the status written into the
        /// struct.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirectoryStatus", CharSet = CharSet.Ansi)]
        public static extern int
            GetDirectoryStatus(sbyte cDirNumber, string szDirectory, ref MSFLDirectoryStatus psDirStatus);

        /// <summary>
        /// The message text comes back in the supplied buffer, limited to wMaxMsgLength
        /// characters.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetErrorMessage", CharSet = CharSet.Ansi)]
        public static extern IntPtr
            GetErrorMessage(int iErr, StringBuilder szErrorMessage, Int16 wMaxMsgLength);

        /// <summary>
        /// Directory-level entry point for walking securities; GetNextSecurityInfo and
        /// GetPrevSecurityInfo then step from a security handle.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetFirstSecurityInfo")]
        public static extern int
            GetFirstSecurityInfo(sbyte cDirNumber, ref MSFLSecurityInfo psSecurityInfo);

        /// <summary>
        /// Both StringBuilders need capacity for at least Constants.MSFL_MAX_APP_NAME_LENGTH and
        /// MSFL_MAX_USER_NAME_LENGTH (30 each).
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastFailedLockInfo", CharSet = CharSet.Ansi)]
        public static extern int
            GetLastFailedLockInfo(StringBuilder szAppName, StringBuilder szUserName, ref UInt32 puiUsersWithLock, ref UInt32 puiLockType);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastFailedOpenDirInfo", CharSet = CharSet.Ansi)]
        public static extern int
            GetLastFailedOpenDirInfo(StringBuilder szAppName, StringBuilder szUserName);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastSecurityInfo")]
        public static extern int
            GetLastSecurityInfo(sbyte cDirNumber, ref MSFLSecurityInfo psSecurityInfo);

        /// <summary>
        /// The returned state uses the Constants.MSFL_STATE_ values -399, -400 and -398. These are
        /// the same numbers as Errors ALREADY_INITIALIZED, NOT_INITIALIZED and MSFL_CORRUPT.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetMSFLState")]
        public static extern int
            GetMSFLState();

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetNextSecurityInfo")]
        public static extern int
            GetNextSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetPrevSecurityInfo")]
        public static extern int
            GetPrevSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetRecordCountForDateRange")]
        public static extern int
            GetRecordCountForDateRange(IntPtr hSecurity, ref MSFLDateTime psFirstDate, ref MSFLDateTime psLastDate, ref Int16 pwNumOfDataRecs);

        /// <summary>
        /// Uses out rather than ref, so the caller need not set the count before the call.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityCount")]
        public static extern int
            GetSecurityCount(sbyte cDirNumber, out int pdwNumOfSecurities);

        /// <summary>
        /// The handle comes back through the ref IntPtr; the identifier struct describes which
        /// security to find.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityHandle")]
        public static extern int
            GetSecurityHandle(ref MSFLSecurityIdentifier psSecurityID, ref IntPtr hSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityID")]
        public static extern int
            GetSecurityID(IntPtr hSecurity, ref MSFLSecurityIdentifier psSecurityID);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityInfo")]
        public static extern int
            GetSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityLockedStatus")]
        public static extern int
            GetSecurityLockedStatus(IntPtr hSecurity, ref int piLockStatus, ref UInt32 puiLockType);

        /// <summary>
        /// MSFLApis.InitMSFL calls this after placing the library key in a shared memory mapping
        /// named by szAppName. It passes Constants.MSFL_DLL_INTERFACE_VERSION (8000) as
        /// iInterfaceVersion.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_Initialize", CharSet = CharSet.Ansi)]
        public static extern int
            Initialize(string szAppName, string szUserName, int iInterfaceVersion);

        /// <summary>
        /// Constants.MSFL_MAX_LOCKED_SECURITIES (24) bounds how many handles may be locked at once.
        /// Going past it matches Errors.MSFL_ERR_TOO_MANY_SEC_LOCKED.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_LockSecurity")]
        public static extern int
            LockSecurity(IntPtr hSecurity, LockTypes uiLockType);

        /// <summary>
        /// The returned directory number is an sbyte; Constants.MSFL_MAX_OPEN_DIRECTORIES (125)
        /// stays within its 127 maximum.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_OpenDirectory", CharSet = CharSet.Ansi)]
        public static extern int
            OpenDirectory(string szDirectory, out sbyte cDirNumber, OpenDirFlags iDirOpenFlags);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_ReadDataRec")]
        public static extern int
            ReadDataRec(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_SeekBeginData")]
        public static extern int
            SeekBeginData(IntPtr hSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_SeekEndData")]
        public static extern int
            SeekEndData(IntPtr hSecurity);

        /// <summary>
        /// Counterpart to Initialize; Errors.MSFL_ERR_NOT_INITIALIZED covers calls made after it.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_Shutdown")]
        public static extern int
            Shutdown();

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_UnlockSecurity")]
        public static extern int
            UnlockSecurity(IntPtr hSecurity);

        /// <summary>
        /// The MSFL2 variant of this call adds an explicit overwrite flag.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_WriteDataRec")]
        public static extern int
            WriteDataRec(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_InsertDataRec")]
        public static extern int
            InsertDataRec(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_AddSecurity")]
        public static extern int
            AddSecurity(sbyte cDirNumber, ref MSFLSecurityInfo psSecurityInfo, IntPtr hWhereSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_BuildMetaStockDirectory")]
        public static extern int
            BuildMetaStockDirectory(sbyte cDirNumber);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_UpdateSecurity")]
        public static extern int
            UpdateSecurity(IntPtr hSecurity, ref MSFLSecurityUpdate psSecurityUpdate);

        /// <summary>
        /// A bool parameter marshals by default as a 4-byte Win32 BOOL (0 or 1).
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_DeleteSecurity")]
        public static extern int
            DeleteSecurity(IntPtr hSecurity, bool bDeleteComposites);
    } //End of class
}
