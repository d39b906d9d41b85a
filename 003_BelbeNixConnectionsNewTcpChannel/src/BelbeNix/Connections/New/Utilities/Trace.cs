/*
 * Writes timestamped lines to an optional log file, filtered by one process-wide level.
 */
using System;
using System.IO;

namespace BelbeNix.Connections.New.Utilities
{
    public enum TraceLevel
    {
        Off,
        Error,
        Warning,
        Info,
        Verbose
    }

    /// <summary>
    /// Channel log: lines at or below Level are appended to the file named by Log().
    /// </summary>
    public class Trace
    {
        private static string _s_logFile = null;
        public static TraceLevel Level = TraceLevel.Warning;

        public static void Log(string fileName)
        {
            _s_logFile = fileName;
        }

        public static void WriteLine(string message, TraceLevel level)
        {
            // Levels compare by their order in the enum. With the default Warning, Error and
            // Warning lines are written and Info and Verbose are dropped. Without a file name,
            // nothing is written.
            if (_s_logFile == null || level > Level)
                return;
            try
            {
                // Locking on the type serializes appends from all threads, and write failures are
                // ignored.
                lock (typeof(Trace))
                {
                    File.AppendAllText(_s_logFile, String.Format("{0:G} {1}\r\n", DateTime.Now, message));
                }
            }
            catch { }
        }
    }
}
