/*
 * Two static helpers. formatTime turns a millisecond count into a short hours, minutes and seconds
 * string. StartSQLSERVER tries to bring the named database service to a running state: on
 * Win32Windows platforms it runs an external process, and elsewhere it uses a ServiceController.
 * It returns whether that appears to have succeeded, after a fixed final pause on every path.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Data.SQLite;

using BelbeNix.BullSignal.Interval;
using BelbeNix.Agent;
using BelbeNix.Server.AgentProtocol;
using BelbeNix.Utils.Database;
using System.Windows.Forms;

namespace BelbeNix.BullSignal
{
    /// <summary>
    /// Summary description for BullStoreHelper.
    /// </summary>
    public class BullStoreHelper
    {

        /// <summary>
        /// Truncates to whole seconds, then takes off hours and then minutes. Example: 3725000 ms
        /// gives 3725 s; 1 hour leaves 125, 2 minutes leave 5, and the result is "1hr 2 mins 5
        /// secs". Zero parts are left out, so less than one second gives an empty string. Singular
        /// units have no space before them, so 61000 gives "1min 1sec".
        /// </summary>
        public static string formatTime(double time)
        {	//time in *ms
            string retstr = "";
            int div = 1000; //ms in sec
            int iTime = (int)(time / div);

            int secsPerMin = 60;
            int secsPerHour = secsPerMin * 60;

            int hrs = iTime / secsPerHour;

            if (hrs > 0)
            {
                iTime -= hrs * secsPerHour;
                retstr = hrs + (hrs > 1 ? "hrs" : "hr") + " ";
            }
            int mins = iTime / secsPerMin;
            if (mins > 0)
            {
                iTime -= mins * secsPerMin;
                retstr += mins + (mins > 1 ? " mins" : "min") + " ";
            }
            if (iTime > 0)
            {
                retstr += iTime + (iTime > 1 ? " secs" : "sec");
            }
            return retstr;
        }

        public static bool StartSQLSERVER()
        {
            bool rval = false;
            if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
            {
                // Ensure the MSDE service is running
                try
                {
                    Process proc = new Process();
                    proc.StartInfo = new ProcessStartInfo();
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.FileName = "scm.exe";
                    proc.StartInfo.Arguments = "-Action 1 -Service MSSQL$SQLEXPRESS -Silent 1";
                    proc.Start();
                    // WaitForExit returns false if the process is still running after five
                    // seconds, and that is reported as failure.
                    rval = proc.WaitForExit(5000);
                }
                catch
                {
                    rval = false;
                }
            }
            else
            {
                ServiceController ctlr = new ServiceController("MSSQL$SQLEXPRESS");
                try
                {
                    if (ctlr.Status != ServiceControllerStatus.Running)
                        ctlr.Start();
                    System.Threading.Thread.Sleep(1000);

                    // wait until the service is running before continuing
                    int max = 0;
                    ctlr = new ServiceController("MSSQL$SQLEXPRESS");
                    // A fresh controller is made on each pass so Status is read again. The loop
                    // gives up after 52 waits of 500 ms, about 26 seconds, with DoEvents keeping
                    // the window responsive.
                    while (ctlr.Status != ServiceControllerStatus.Running)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(500);
                        if (max++ > 50)
                            break;

                        ctlr = new ServiceController("MSSQL$SQLEXPRESS");
                    }

                    if (ctlr.Status == ServiceControllerStatus.Running)
                    {
                        rval = true;
                        // Extra pause once the service reports Running, on top of the one-second
                        // pause at the end.
                        System.Threading.Thread.Sleep(2000);
                    }
                }
                catch
                {
                    rval = false;
                }
            }
            System.Threading.Thread.Sleep(1000);
            return rval;
        }
    }
}
