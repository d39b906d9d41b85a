using System;
using System.Runtime.InteropServices;

namespace BelbeNix.Database
{
    /// <summary>
    /// P/Invoke declarations for the Kernel32 file copy with a progress callback.
    /// </summary>
    class Win32API
    {
        //COPY_FILE_XXXX message declared in "Winbase.h"

        //Fail if final name exists.
        public const uint COPY_FILE_FAIL_IF_EXISTS = 1;
        //Attempt to restart from a previous call that was cancelled earlier.
        public const uint COPY_FILE_RESTARTABLE = 2;
        //Open the source file for write to indicate that there is a dependency. This dependency is consistently ordered with other operations on the source file.
        public const uint COPY_FILE_OPEN_SOURCE_FOR_WRITE = 4;

        //Progress value returned by copy progress routine declared in "winbase.h"
        //Continue the copy operation. This is the normal return value.
        public const uint PROGRESS_CONTINUE = 0;
        //Cancel the copy operation and delete the destination file.
        public const uint PROGRESS_CANCEL = 1;
        //Stop the copy operation. It can be restrated at a later time by resuming the copy.
        public const uint PROGRESS_STOP = 2;
        //Quiet the copy operation. The copy operation is not stopped, but progress will no longer be measured using the CopyProgressRoutine.
        public const uint PROGRESS_QUIET = 3;

        //Defines in "winbase.h"
        //This run was a normal on a non-streamed file.
        public const uint CALLBACK_CHUNK_FINISHED = 0;
        //This run was switching from streamline n to n+1.
        public const uint CALLBACK_STREAM_SWITCH = 1;

        /// <summary>
        /// The callback must keep the signature and order CopyFileEx expects. A delegate passed to
        /// native code has to stay alive for the whole call.
        /// </summary>
        public delegate uint CopyProgressDelegate(
                  long fileSize,                /* Size of the file in bytes of the file being copied*/
                  long bytesTsf,                /* Total number of bytes transfered */
                  long streamSize,              /* The total size of the current file stream in bytes */
                  long streamBytesTsf,          /* The total number of bytes read so far in the current file stream */
                  uint streamNumber,            /* The current stream. The first time the callback is called stream is 1 */
                  uint callReason,              /* Reason code  */
                  IntPtr sourceFile,            /* Handle to the source file */
                  IntPtr destFile,              /* Handle to the destination file */
                  IntPtr data );                /* The argument that is passed to CopyFileEx via lpData */


        /// <summary>
        /// The native cancel argument points to a BOOL, so the value is passed by reference.
        /// </summary>
        public static bool CopyFileEx(string src, string des, CopyProgressDelegate callback, IntPtr param, bool cancel, uint copyFlags)
        {
            return CopyFileExNative(src, des, callback, param, ref cancel, copyFlags);
        }

        [DllImport("Kernel32.dll", EntryPoint = "CopyFileEx")]
        private static extern bool CopyFileExNative(
            string src, 
            string des, 
            CopyProgressDelegate callback, 
            IntPtr param,
            ref bool cancel,
            uint copyFlags);                                  

        /// <summary>
        /// The marshaller can overwrite the last error between calls, so this value may not come
        /// from the failed CopyFileEx.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetLastError")]
        public static extern uint GetLastError();        
    }
}
