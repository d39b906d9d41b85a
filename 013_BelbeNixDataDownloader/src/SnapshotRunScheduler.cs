/*
 * Times snapshot downloads through one shared instance. Schedule gets the snapshot mode and time
 * list from DownloadEngine, asks getNextRunDateTime for the next run, which is worked out on the
 * AUS Eastern clock and returned as local time, and turns that into a delay from now. A one-second
 * System.Timers.Timer compares the clock with timeToRun, feeds the controller's countdown label
 * and, when the run is due, calls the handler, which runs the controller or, on an Eastern
 * weekend, schedules again. A Windows Forms timer counts a separate seconds value down to zero.
 */
using System;
using System.Timers;
using System.Windows.Forms;

namespace BelbeNix.Data.Downloader
{
    public class SnapshotRunScheduler
    {
        private static SnapshotRunScheduler instance;
        private System.Timers.Timer timer;

        private double counter;

        private System.Windows.Forms.Timer countTimer;
        private Controller _controller;

        private DownloadEngine downloadEngine = DownloadEngine.Instance;
        private Settings settings = Settings.Instance;
        private string snapshotTime = "";
        public bool firstRun = true;

        private DateTime timeToRun = DateTime.MinValue;

        private SnapshotRunScheduler()
        {
        }

        public static SnapshotRunScheduler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SnapshotRunScheduler();
                }

                return instance;
            }
        }

        /// <summary>
        /// Starts at tomorrow on the AUS Eastern clock and steps past Saturday and Sunday, so a
        /// Friday or a Saturday yields Monday; it returns that date at midnight and skips weekends
        /// only.
        /// </summary>
        public DateTime getNextTradingDay()
        {            
            DateTime dateCounter = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
            dateCounter = dateCounter.AddDays(1);
            while (dateCounter.DayOfWeek == DayOfWeek.Saturday || 
                   dateCounter.DayOfWeek == DayOfWeek.Sunday)
            {
                dateCounter = dateCounter.AddDays(1);
            }

            return dateCounter.Date;
        }

        public DateTime getNextRunDateTime(int snapshotMode, bool isDialogVisible)
        {
            DateTime expectedDT = DateTime.MinValue;
            DateTime utc = DateTime.Now;
            // diff is local time minus Eastern time and is added back at the end, which turns the
            // Eastern target into local time; for example, with local UTC+8 and Eastern UTC+10,
            // diff is −2 h and an Eastern 10:10 becomes 08:10 local.
            DateTime dateCounter = TimeZoneInfo.ConvertTime(utc, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
            var diff = utc - dateCounter;
            // Eastern time packed as HHmm, so 14:35 becomes 1435 and can be compared with the
            // configured times.
            int nowt = dateCounter.Hour * 100 + dateCounter.Minute;

            switch (snapshotMode)
            {
                case (int)SnapshotMode.SNAPSHOT_CLOCKTIMER:
                case (int)SnapshotMode.SNAPSHOT_INTERVAL:
                    // Both timed modes read snapshotTime as a comma list such as '10:30,14:00',
                    // strip the colons and parse each time as HHmm; the first listed time later
                    // than now is taken, so it is the nearest only when the list is ascending.
                    string[] times = snapshotTime.Trim().Split(',');
                    int ti = 0;
                    string fintime_str = "";
                    foreach (string stime in times)
                    {
                        ti = int.Parse(stime.Replace(":", ""));
                        if (nowt < ti)
                        {
                            fintime_str = ti.ToString("0000");
                            break;
                        }
                    }
                    // When no listed time remains today, the first listed time on the next trading
                    // day is used; that entry is not padded, so it needs a two-digit hour.
                    if (fintime_str.Length == 0)
                    {
                        dateCounter = getNextTradingDay();
                        fintime_str = times[0].Replace(":", "");
                    }
                    expectedDT = DateTime.ParseExact(dateCounter.ToString("yyyyMMdd") + fintime_str, "yyyyMMddHHmm", null);
                    expectedDT = expectedDT.AddHours(diff.TotalHours);
                    break;
                case (int)SnapshotMode.SNAPSHOT_DEFAULT:
                    // The default mode's window is 10:01 to 17:59 Eastern; outside it, the run
                    // moves to 10:10 on the next trading day.
                    if (nowt < 1800 && nowt > 1000)
                    {
                        // The first call inside the window runs 20 seconds from now and clears
                        // firstRun.
                        if (firstRun)
                        {
                            int delayS = 20;
                            if (isDialogVisible)
                            {
                                delayS = 20;
                            }
                            expectedDT = dateCounter.AddSeconds(delayS);
                            firstRun = false;
                        }
                        else
                        {
                            // On later calls, when a snapshot already ran today, the next run is
                            // lastRun plus the minutes in DownloadEngine.snapshotTime, or plus 10
                            // when that is empty or not positive; for example, a last run at 11:42
                            // with the default gives 11:52.
                            DateTime lastRun = DataUpdater.getLastSnapshotTime();
                            bool hasToUpdate = false;
                            if (lastRun.Date == dateCounter.Date)
                            {
                                int diffMin = 10;
                                if (DownloadEngine.snapshotTime.Length > 0)
                                {
                                    int temp = Utils.getInt(DownloadEngine.snapshotTime);
                                    if (temp > 0)
                                    {
                                        diffMin = temp;
                                    }
                                }

                                expectedDT = lastRun.AddMinutes(diffMin);
                                if (expectedDT <= dateCounter)
                                    hasToUpdate = true;
                            }
                            else
                            {
                                hasToUpdate = true;
                            }
                            // If that moment has already passed, or nothing ran today, the run
                            // moves to the next whole ten minutes strictly after now, keeping the
                            // seconds: 11:57 gives 12:00 and 12:00 gives 12:10.
                            if (hasToUpdate)
                            {
                                expectedDT = dateCounter.AddMinutes(1);
                                while (expectedDT.Minute % 10 > 0)
                                {
                                    expectedDT = expectedDT.AddMinutes(1);
                                }
                            }
                        }
                    }
                    else
                    {
                        dateCounter = getNextTradingDay();
                        expectedDT = DateTime.ParseExact(dateCounter.ToString("yyyyMMdd") + "10:10", "yyyyMMddHH:mm", null);
                    }
                    expectedDT = expectedDT.AddHours(diff.TotalHours);
                    break;
            }
            return expectedDT;
        }

        public void Schedule(Controller controller)
        {
            _controller = controller;
            // This call fills snapshotTime, which getNextRunDateTime reads, so it has to come
            // before that call.
            int snapshotMode = DownloadEngine.getSnapshotDetails(out snapshotTime);

            if (settings.AutoUpdateSnapshot)
            {               
                DateTime now = DateTime.Now;
                DateTime expectedDT = getNextRunDateTime(snapshotMode, controller.isDialogVisible());
                // A target later than now is waited for in full, date included. Otherwise only
                // times of day are compared, and one day is added if the target time is earlier.
                TimeSpan tsAtExpected = expectedDT - expectedDT.Date;
                TimeSpan tsAtNow = now - now.Date;
                TimeSpan t = tsAtExpected.Subtract(tsAtNow);
                // Example: a past target at 09:00 with now at 10:00 gives −1 h, plus one day, so
                // the delay is 23 h.
                if (expectedDT > now)
                    t = expectedDT - now;
                else if (tsAtNow > tsAtExpected)
                    t = t.Add(new TimeSpan(1, 0, 0, 0));

                // The polling timer is created once and kept; later calls only move timeToRun,
                // which each one-second tick checks.
                if (timer == null)
                {
                    timer = new System.Timers.Timer(1000);
                    timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    timer.Enabled = true;
                }
                timeToRun = DateTime.Now.AddSeconds(t.TotalSeconds);
                // countTimer restarts from the full delay on every call; because it is a Windows
                // Forms timer, its Tick is raised through the message loop of the thread that
                // created it.
                if (countTimer == null)
                {
                    countTimer = new System.Windows.Forms.Timer();
                    countTimer.Tick += new EventHandler(countTimer_Tick);
                    countTimer.Interval = 1000;
                }
                else
                {
                    countTimer.Stop();
                }
                counter = t.TotalSeconds;
                countTimer.Start();
            }
            else
            {
                // Zeroing counter makes the next countTimer tick take it below zero, which stops
                // that timer.
                if (timer != null)
                {
                    timer.Enabled = false;
                    timer.Dispose();
                    timer = null;
                    counter = 0;
                }
            }
        }

        /// <summary>
        /// Raised every second on a thread-pool thread because no SynchronizingObject is set, so
        /// the calls into the controller come from that thread.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (DateTime.Now >= timeToRun)
            {
                // Set before the handler runs, so later ticks neither fire again nor update the
                // label until Schedule sets a new time.
                timeToRun = DateTime.MaxValue;
                SnapshotRunScheduleHandler(_controller);
            }
            else
            {
                if (timeToRun > DateTime.Now)
                {
                    if (timeToRun != DateTime.MaxValue)
                        _controller.CountDownSnapshotLabel((timeToRun - DateTime.Now).TotalSeconds);
                }
            }
        }
        
        private void SnapshotRunScheduleHandler(Object state)
        {
            // On a Saturday or Sunday by the Eastern clock nothing runs; Schedule works out and
            // arms the next time instead.
            DateTime dateCounter = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time"));
            
            if (dateCounter.DayOfWeek == DayOfWeek.Saturday ||
                   dateCounter.DayOfWeek == DayOfWeek.Sunday)
            {
                Schedule((Controller)state);
                return;
            }
            ((Controller)state).Run(Controller.RunMode.SNAPSHOT_SCHEDULED, "");
        }

        private void countTimer_Tick(object sender, EventArgs e)
        {
            counter--;
            if (counter <= 0)
            {
                countTimer.Stop();
            }
        }

    }
}
