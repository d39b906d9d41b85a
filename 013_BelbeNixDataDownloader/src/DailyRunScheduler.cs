/*
 * Lazily creates one shared scheduler that holds the download engine and settings singletons, a
 * timer field and a public delay flag; its handler takes a Controller as the untyped state and
 * runs it in scheduled mode for "ASX".
 */
using System;
using System.Threading;

namespace BelbeNix.Data.Downloader
{
    public class DailyRunScheduler
    {
        private static DailyRunScheduler instance;
        private DownloadEngine downloadEngine = DownloadEngine.Instance;
        private Settings settings = Settings.Instance;

        private Timer timer;
        public bool delay = false;

        private DailyRunScheduler()
        {
        }

        public static DailyRunScheduler Instance
        {
            get
            {
                // The first read of Instance creates the scheduler; there is no lock around this
                // null check.
                if (instance == null)
                {
                    instance = new DailyRunScheduler();
                }

                return instance;
            }
        }

        public void Schedule(Controller controller)
        {
        }

        private void DailyRunScheduleHandler(Object state)
        {
            ((Controller)state).Run(Controller.RunMode.SCHEDULED, "ASX");
        }
    }
}
