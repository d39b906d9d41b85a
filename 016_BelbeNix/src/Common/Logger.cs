using System;
using System.IO;

namespace BelbeNix.Common
{
    /// <summary>
    /// Appends timestamped lines to the program's log file beside the program.
    /// </summary>
    public sealed class Logger
    {
        private Logger() {}

        public static string LogFile = Path.Combine(System.Windows.Forms.Application.StartupPath,
            System.Windows.Forms.Application.ProductName + ".log");

        /// <summary>
        /// Writes one line; a file that cannot be written loses the line rather than failing
        /// the caller.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                File.AppendAllText(LogFile, DateTime.Now + ": " + message + Environment.NewLine);
            }
            catch { }
        }
    }
}
