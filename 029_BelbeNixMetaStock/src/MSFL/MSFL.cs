/*
 * Declares the P/Invoke entry points into msfl80.dll, split into the MSFL1 and MSFL2 families,
 * with each method bound by EntryPoint to an exported name. Most calls return an int code from the
 * Errors enum, negative on failure, and InitMSFL treats any value of zero or more as success. An
 * sbyte directory number, written by OpenDirectory or GetDirectoryNumber, selects an open
 * directory, and an IntPtr security handle selects one security for the lookup, lock, seek and
 * read calls. Structs passed by ref are marshalled in and back out, so each must be assigned
 * before the call and holds the library's results afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace BelbeNix.MetaStock.MSFL
{
    // API functions for MSFL using "msfl80.dll"
    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    public class MSFL1
    {
        public const int MAX_SECURITIES = 6000;

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_CloseDirectory")]
        public static extern int CloseDirectory(sbyte cDirNumber);
        [DllImport("msfl80.dll", EntryPoint = "MSFL1_FindDataDate")]
        public static extern int FindDataDate(IntPtr hSecurity, ref MSFLDateTime psRecordDate, ref int pwRecordNum, FindModes iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_FindDataRec")]
        public static extern int FindDataRec(IntPtr hSecurity, short wRecordNum, ref MSFLDateTime psRecordDate);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetCurrentDataPos")]
        public static extern int GetCurrentDataPos(IntPtr hSecurity, ref int pwRecordNum, ref MSFLDateTime psRecordDate);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDataPath", CharSet = CharSet.Ansi)]
        public static extern int GetDataPath(sbyte cDirNumber, StringBuilder szPath, int bRemoveTrailingSlash);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDataRecordCount")]
        public static extern int GetDataRecordCount(IntPtr hSecurity, ref short pwNumOfDataRecs);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirectoryNumber", CharSet = CharSet.Ansi)]
        public static extern int GetDirectoryNumber(string szPath, ref sbyte pcDirNumber);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirNumberFromHandle")]
        public static extern int GetDirNumberFromHandle(IntPtr hSecurity, ref sbyte pcDirNumber);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetDirectoryStatus", CharSet = CharSet.Ansi)]
        public static extern int GetDirectoryStatus(sbyte cDirNumber, string szDirectory, ref MSFLDirectoryStatus psDirStatus);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetErrorMessage", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetErrorMessage(int iErr, StringBuilder szErrorMessage, short wMaxMsgLength);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetFirstSecurityInfo")]
        public static extern int GetFirstSecurityInfo(sbyte cDirNumber, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastFailedLockInfo", CharSet = CharSet.Ansi)]
        public static extern int GetLastFailedLockInfo(StringBuilder szAppName, StringBuilder szUserName, ref uint puiUsersWithLock,
                                                    ref uint puiLockType);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastFailedOpenDirInfo", CharSet = CharSet.Ansi)]
        public static extern int GetLastFailedOpenDirInfo(StringBuilder szAppName, StringBuilder szUserName);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetLastSecurityInfo")]
        public static extern int GetLastSecurityInfo(sbyte cDirNumber, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetMSFLState")]
        public static extern int GetMSFLState();

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetNextSecurityInfo")]
        public static extern int GetNextSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetPrevSecurityInfo")]
        public static extern int GetPrevSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetRecordCountForDateRange")]
        public static extern int GetRecordCountForDateRange(IntPtr hSecurity, ref MSFLDateTime psFirstDate,
                                                            ref MSFLDateTime psLastDate, ref short pwNumOfDataRecs);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityCount")]
        public static extern int GetSecurityCount(sbyte cDirNumber, out int pdwNumOfSecurities);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityHandle")]
        public static extern int GetSecurityHandle(ref MSFLSecurityIdentifier psSecurityID, ref IntPtr hSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityID")]
        public static extern int GetSecurityID(IntPtr hSecurity, ref MSFLSecurityIdentifier psSecurityID);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityInfo")]
        public static extern int GetSecurityInfo(IntPtr hSecurity, ref MSFLSecurityInfo psSecurityInfo);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_GetSecurityLockedStatus")]
        public static extern int GetSecurityLockedStatus(IntPtr hSecurity, ref int piLockStatus, ref uint puiLockType);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_Initialize", CharSet = CharSet.Ansi)]
        public static extern int Initialize(string szAppName, string szUserName, int iInterfaceVersion);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_LockSecurity")]
        public static extern int LockSecurity(IntPtr hSecurity, LockTypes uiLockType);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_OpenDirectory", CharSet = CharSet.Ansi)]
        public static extern int OpenDirectory(string szDirectory, out sbyte cDirNumber, OpenDirFlags iDirOpenFlags);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_ReadDataRec")]
        public static extern int ReadDataRec(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_SeekBeginData")]
        public static extern int SeekBeginData(IntPtr hSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_SeekEndData")]
        public static extern int SeekEndData(IntPtr hSecurity);

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_Shutdown")]
        public static extern int Shutdown();

        [DllImport("msfl80.dll", EntryPoint = "MSFL1_UnlockSecurity")]
        public static extern int UnlockSecurity(IntPtr hSecurity);
    }

    /// <summary>
    /// MSFL2 calls work in batches, returning several handles or several price records from a
    /// single call.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesMustNotBeVisible", Justification = "VB6 Compatibility")]
    public class MSFL2
    {
        [DllImport("msfl80.dll", EntryPoint = "MSFL2_GetSecurityHandles")]
        public static extern int GetSecurityHandles(sbyte cDirNumber, UInt32 hStartingSecurity, int dwMaxHandles,
                                                    [In, Out] UInt32[] hSecurities, ref int pdwHandleCount);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadBackMultipleRecs")]
        public static extern int ReadBackMultipleRecs(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec,
                                                    ref MSFLDateTime pasLastRecDate, ref short pwReadCount,
                                                    int iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadDataRec")]
        public static extern int ReadDataRec(IntPtr hSecurity, ref MSFLDateTime psRecordDate,
                                             ref MSFLPriceRecord psPriceRec, int iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadMultipleRecs")]
        public static extern int ReadMultipleRecs(IntPtr hSecurity, ref MSFLPriceRecord pasPriceRec,
                                                    ref MSFLDateTime psFirstRecDate, ref short pwReadCount,
                                                    FindModes iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadMultipleRecsByDates")]
        public static extern int ReadMultipleRecsByDates(IntPtr hSecurity, 
                                                        [Out] MSFLPriceRecord[] pasPriceRec,
                                                        ref MSFLDateTime psFirstRecDate, ref MSFLDateTime psLastRecDate,
                                                        ref short pwMaxReadCount, FindModes iFirstFindMode);
    }


}
