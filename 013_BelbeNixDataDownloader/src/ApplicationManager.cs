using System.Threading;

namespace BelbeNix.Data.Downloader
{
    /// <summary>
    /// Keeps the downloader to one running copy.
    /// </summary>
    public static class ApplicationManager
    {
        private static Mutex mutex;

        /// <summary>
        /// Takes the program's named mutex; true when another copy already holds it.
        /// </summary>
        public static bool AllocateMutex()
        {
            bool createdNew;
            mutex = new Mutex(true, "BelbeNix.Data.Downloader.Instance", out createdNew);
            return !createdNew;
        }
    }
}
