/*
 * Declares the MSFL2_ exports of msfl80.dll: multi-record reads by date, writes with an overwrite
 * flag, adjust, merge, sort and range delete. Two managed overloads wrap native calls to simplify
 * their signatures. GetSecurityHandles turns a ref array into an [In, Out] array argument.
 * MergeData supplies a default overwrite mode. Security handles are IntPtr, except in
 * GetSecurityHandles, where they are uint values.
 */
using System;
using System.Runtime.InteropServices;

namespace BelbeNix.MetaStock.MSFL
{
    public class MSFL2
    {
        /// <summary>
        /// The handle array is handed to native code as a plain buffer, which it fills in place.
        /// </summary>
        public static int
            GetSecurityHandles(sbyte cDirNumber, uint hStartingSecurity, int dwMaxHandles, ref uint[] hSecurities, ref int pdwHandleCount)
        {
            // The array reference itself is never replaced, only its elements, so ref has no
            // effect on the caller's variable. The array must hold at least dwMaxHandles elements,
            // and pdwHandleCount reports how many were filled.
            return GetSecurityHandlesNative(cDirNumber, hStartingSecurity, dwMaxHandles, hSecurities, ref pdwHandleCount);
        }

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_GetSecurityHandles")]
        private static extern int
            GetSecurityHandlesNative(sbyte cDirNumber, uint hStartingSecurity, int dwMaxHandles, [In, Out] uint[] hSecurities, ref int pdwHandleCount);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadBackMultipleRecs")]
        public static extern int
            ReadBackMultipleRecs(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec, ref MSFLDateTime pasLastRecDate, ref Int16 pwReadCount, int iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadDataRec")]
        public static extern int
            ReadDataRec(IntPtr hSecurity, ref MSFLDateTime psRecordDate, ref MSFLPriceRecord psPriceRec, int iFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadMultipleRecs")]
        public static extern int
            ReadMultipleRecs(IntPtr hSecurity, ref MSFLPriceRecord pasPriceRec, ref MSFLDateTime psFirstRecDate, ref Int16 pwReadCount, FindModes iFindMode);

        /// <summary>
        /// [Out] copies records only back from native memory. The array must be at least as long as
        /// pwMaxReadCount, which is passed by ref so the native side can report a count.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL2_ReadMultipleRecsByDates")]
        public static extern int
            ReadMultipleRecsByDates(IntPtr hSecurity, [Out] MSFLPriceRecord[] pasPriceRec, ref MSFLDateTime psFirstRecDate, ref MSFLDateTime psLastRecDate, ref Int16 pwMaxReadCount, FindModes iFirstFindMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_WriteDataRec")]
        public static extern int
            WriteDataRec(IntPtr hSecurity, ref MSFLPriceRecord psPriceRec, bool bOverwrite);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_AdjustData")]
        public static extern int
            AdjustData(IntPtr hSecurity, ref MSFLDateTime psStartDate, ref MSFLDateTime psEndDate, ref MSFLAdjustPrice psAdjustments);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_MergeData")]
        public static extern int
            MergeData(IntPtr hSourceSecurity, IntPtr hTargetSecurity, int iOverwriteMode);

        [DllImport("msfl80.dll", EntryPoint = "MSFL2_SortSecurities")]
        public static extern int
            SortSecurities(IntPtr hFirstSecurity, IntPtr hLastSecurity);

        /// <summary>
        /// The three-argument MergeData above with no overwrite mode given: hFirstSecurity is the
        /// source, hLastSecurity the target, and a source record replaces a target record of the
        /// same date.
        /// </summary>
        public static int
            MergeData(IntPtr hFirstSecurity, IntPtr hLastSecurity)
        {
            // The native parameter is a plain int, so the OverwriteModes value is cast.
            return MergeData(hFirstSecurity, hLastSecurity, (int)OverwriteModes.MSFL_OVERWRITE_USE_SOURCE_IF_DUP);
        }

        /// <summary>
        /// Each end of the date range has its own FindModes value, so inclusive or nearest-record
        /// handling can differ between the start and the end.
        /// </summary>
        [DllImport("msfl80.dll", EntryPoint = "MSFL2_DeleteMultipleRecsByDates")]
        public static extern int
            DeleteMultipleRecsByDates(IntPtr hFirstSecurity, ref MSFLDateTime psFirstRecDate, FindModes iFirstFindMode, ref MSFLDateTime psLastRecDate, FindModes iLastFindMode);

    }
}
