/*
 * Appends timestamped lines to a single log file beside the executable. Once that file passes
 * 1,000,000 bytes it is renamed to a timestamped copy, and old copies are pruned. Log swallows
 * every exception, and the rename and prune steps swallow theirs.
 */
using System;
using System.IO;
using BelbeNix.Controls;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Summary description for Logger.
	/// </summary>
	public class Logger
	{
    #region static members
   
    public static string LogFile = Preferences.BullChartsExePath + "\\BullCharts" + ".log";
    #endregion static members
    private Logger()
		{}

    public static void MaintainLogSize()
    {
      if (File.Exists(LogFile))
      {
        FileInfo fi = new FileInfo(LogFile);
        // Back up file if bigger than 1 Mb
        if (fi.Length > 1000000)
        {
          try
          {
            // The copy's name carries a yyyyMMddHHmmss stamp. Two rollovers within the same second
            // would collide, and the Move would fail into the catch.
            File.Move(LogFile, Preferences.BullChartsExePath + "\\BullCharts" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log");

            // Delete any older than 7 days if more than 10 files
            String [] files = Directory.GetFiles(Preferences.BullChartsExePath, "BullCharts*.log", SearchOption.TopDirectoryOnly);
            // Pruning runs only when more than 10 files match. It then deletes every match older
            // than 7 whole days, which can leave fewer than 10. Example: 12 files with 5 older
            // than 7 days leaves 7.
            if (files.Length > 10)
            {
              foreach (string filename in files)
              {
                fi = new FileInfo(filename);
                if ((DateTime.Now - fi.LastWriteTime).Days > 7)
                  File.Delete(filename);
              }
            }
          }
          catch {}
        }
      }
    }
    public static void Log(string message)
    {
      try
      {
        StreamWriter sw = null;
        if (!File.Exists (LogFile))
        {
          sw=File.CreateText(LogFile);
        }
        else
        {
          sw = new StreamWriter(LogFile,true);
        }

        // The timestamp uses DateTime's default format for the current culture.
        sw.WriteLine(DateTime.Now + ": " + message);
        sw.Close();
      } catch { }
    }
  }
}
