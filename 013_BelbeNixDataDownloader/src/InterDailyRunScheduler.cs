/*
 * Keeps one scheduler per database named in Settings.InterSettings, which is a '|'-separated list
 * of comma-separated entries whose fields are the database name, a six-digit HHmmss time and a
 * true/false enabled flag. The shared list is built from the enabled entries on the first read of
 * ListInstance, and UpdateSchedule later reschedules a known database or appends a new one. Each
 * instance finds its own entry again by db when it reads its time or flag, and its handler runs
 * the static BcController for that db.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BelbeNix.Data.Downloader
{
    class InterDailyRunScheduler
    {
        static List<InterDailyRunScheduler> listInstance;
        private DownloadEngine downloadEngine = DownloadEngine.Instance;
        private Settings settings = Settings.Instance;
        public static Controller BcController;
        private Timer timer;
        public bool delay = false;
        public string db = "";
        private InterDailyRunScheduler() { }

        public static List<InterDailyRunScheduler> ListInstance
        {
            get
            {
                if (listInstance == null)
                {
                    listInstance = new List<InterDailyRunScheduler>();
                    populateListInstance();
                }

                return listInstance;
            }
        }

        private static void populateListInstance()
        {
            string[] items = Settings.Instance.InterSettings.Split('|');
            foreach (string item in items)
            {
                string[] vals = item.Split(',');
                // Entries of three characters or fewer, such as the empty one after a trailing
                // '|', are skipped; an entry with fewer than three fields, or with a flag other
                // than true/false, throws from the indexing or from Convert.ToBoolean.
                if (item.Length > 3 && Convert.ToBoolean(vals[2]))
                {
                    string db = vals[0];
                    var ins = new InterDailyRunScheduler();
                    ins.db = db;
                    ins.Schedule(BcController);
                    listInstance.Add(ins);
                }
            }
        }

        public void Schedule(Controller controller)
        {
        }

        /// <summary>
        /// Reads the field directly, so ListInstance must have been read first or the list is still
        /// null.
        /// </summary>
        public static void UpdateSchedule(string database)
        {
            var obj = listInstance.Find(item => item.db == database);
            if (obj != null)
            {
                obj.Schedule(BcController);
            }
            else
            {
                var ins = new InterDailyRunScheduler();
                ins.db = database;
                ins.Schedule(BcController);
                listInstance.Add(ins);
            }
        }

        /// <summary>
        /// Example: the entry 'X,093000,true' gives today at 09:30:00; a time field of any other
        /// length leaves DateTime.MinValue.
        /// </summary>
        private DateTime GetScheduledTime()
        {
            var dt = DateTime.MinValue;

            var vals = getSettingsString().Split(',');
            if (vals.Length >= 2)
            {
                var spl = vals[1];
                if (spl.Length == 6)
                {
                    dt = DateTime.Today.Add(new TimeSpan(
                        Convert.ToInt32(spl.Substring(0, 2)), Convert.ToInt32(spl.Substring(2, 2)), Convert.ToInt32(spl.Substring(4, 2))));
                }
            }

            return dt;
        }

        private bool GetEnabled()
        {
            var en = false;
            var vals = getSettingsString().Split(',');
            if (vals.Length >= 3)
            {
                en = Convert.ToBoolean(vals[2]);
            }

            return en;
        }

        /// <summary>
        /// Matches db plus a comma anywhere in an entry, not only at its start, so db 'A' also
        /// matches an entry beginning 'BA,'; the first match wins.
        /// </summary>
        private string getSettingsString()
        {            
            if (db.Length == 0)
            {
                return "";
            }

            string[] items = settings.InterSettings.Split('|');
            foreach (string item in items)
            {
                if (item.IndexOf(db + ",") > -1)
                {
                    return item;
                }
            }

            return "";
        }

        private void DailyRunScheduleHandler(Object state)
        {
            ((Controller)state).Run(Controller.RunMode.SCHEDULED, db);
        }
    }
}
