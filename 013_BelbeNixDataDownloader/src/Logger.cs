/*
 * Wraps one log4net logger, named BelbeNix.Data.Downloader, behind static methods for each level,
 * and also passes some messages to a registered Downloader form. The static constructor puts the
 * log path beside the running assembly (Downloader.exe gives Downloader.exe.log) and stores it as
 * the LogFile global context property, which log4net patterns can read. Info messages, and error
 * or fatal messages that have no exception attached, go to displayMessageOnDownloader. It forwards
 * only text that contains "REPORT ", and only once downloaderForm has been set.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using log4net;

namespace BelbeNix.Data.Downloader
{
    public static class Logger
    {
        private static readonly ILog log;

        public static readonly string cLogFile;
        static Logger()
        {
            cLogFile = Assembly.GetExecutingAssembly().Location + ".log";
            GlobalContext.Properties["LogFile"] = cLogFile;
            log = LogManager.GetLogger("BelbeNix.Data.Downloader");
        }

        public static void LogInfo(string message)
        {
            // The forwarding below happens whether or not info logging is enabled. The leading
            // CRLF added to the text does not affect the "REPORT " check.
            LogInfo(message, null);
            displayMessageOnDownloader("\r\n" + message);

        }
        /// <summary>
        /// Stays null until it is assigned elsewhere, and while it is null nothing is forwarded.
        /// </summary>
        public static Downloader downloaderForm;
        private static void displayMessageOnDownloader(string message)
        {
            if (message.IndexOf("REPORT ") > -1 && downloaderForm != null)
            {
                {
                    // The method is found by name through reflection and called with the message
                    // as its only argument. If the form type has no public method with this name,
                    // the message is dropped.
                    MethodInfo dynMethod = downloaderForm.GetType().GetMethod("processLogMessage");
                    if (dynMethod != null)
                    {
                        dynMethod.Invoke(downloaderForm, new object[] { message });
                    }
                }
            }
        }
        public static void LogInfo(string message, Exception ex)
        {
            if (log.IsInfoEnabled == true)
            {
                if (ex == null)
                {
                    log.Info(message);
                }
                else
                {
                    log.Info(message, ex);
                }
            }
        }

        /// <summary>
        /// Warnings are written to the log only and are never forwarded to the form.
        /// </summary>
        public static void LogWarning(string message)
        {
            if (log.IsWarnEnabled == true)
            {
                log.Warn(message);
            }
        }

        public static void LogWarning(string message, Exception ex)
        {
            if (log.IsWarnEnabled == true)
            {
                if (ex == null)
                {
                    log.Warn(message);
                }
                else
                {
                    log.Warn(message, ex);
                }
            }
        }

        public static void LogError(string message)
        {
            if (log.IsErrorEnabled == true)
            {
                log.Error(message);
                displayMessageOnDownloader(message);
            }
        }

        public static void LogError(string message, Exception ex)
        {
            if (log.IsErrorEnabled == true)
            {
                if (ex == null)
                {
                    log.Error(message);
                    displayMessageOnDownloader(message);
                }
                else
                {
                    // When an exception is attached, the message is logged but not forwarded.
                    // LogFatal behaves the same way.
                    log.Error(message, ex);
                }
            }
        }

        public static void LogFatal(string message)
        {
            if (log.IsFatalEnabled == true)
            {
                log.Fatal(message);
                displayMessageOnDownloader(message);
            }
        }

        public static void LogFatal(string message, Exception ex)
        {
            if (log.IsFatalEnabled == true)
            {
                if (ex == null)
                {
                    log.Fatal(message);
                    displayMessageOnDownloader(message);
                }
                else
                {
                    log.Fatal(message, ex);
                }
            }

        }
    }
}
