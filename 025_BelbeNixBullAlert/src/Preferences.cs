/*
 * Holds process-wide settings for the alert module in one lazily created shared object: the id
 * provider, security info provider, data source and triggered alert history are set from outside
 * and read back through properties. Static members give fixed limits, a registry path string, and
 * file locations built under a folder beside the application's startup directory.
 */
using System;
using System.IO;
using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;
using System.Windows.Forms;

namespace BelbeNix.BullAlert
{
  public class Preferences
  {
    private static Preferences   _instance;
    private IUniqueIdProvider    _idProvider;
    private ISecurityInfoProvider _priceInfoProvider;
    private IDataSource          _dataSource;
    private AlertHistory         _triggeredHistory;

    public static int    MaxAlertNumber               = 300;
    public static int    MaxAlertHistoryItemNumber    = 100;
    public static string RegistryPath                 = @"Software\CydeTo\BullCharts";

    private Preferences()
    {
    }

    /// <summary>
    /// Creates the instance on first read and returns that same object on every later read; the
    /// private constructor leaves all four references null until callers assign them.
    /// </summary>
    public static Preferences Instance
    {
      get 
      {
        if (_instance == null)
        {
          _instance = new Preferences();
        }
        return _instance;
      }
    }

    public IUniqueIdProvider IdProvider
    {
      get { return _idProvider; }
      set { _idProvider = value; }
    }

    public ISecurityInfoProvider PriceInfoProvider
    {
      get { return _priceInfoProvider; }
      set { _priceInfoProvider = value; }
    }

    public IDataSource DataSource
    {
      get { return _dataSource; }
      set { _dataSource = value; }
    }

    public AlertHistory TriggeredHistory
    {
      get { return _triggeredHistory; }
      set { _triggeredHistory = value; }
    }

    public static String BullAlertPath
    {
      get
      {
        return Path.Combine(Application.StartupPath, @"BullAlerts");
      }
    }

    public static String BullAlertHistoryFile
    {
      get
      {
        return Path.Combine(BullAlertPath, "TriggeredHistory.his");
      }
    }

    public static String BullAlertGridInfoFile
    {
      get
      {
        return Path.Combine(BullAlertPath, "GridColumnInfo.info");
      }
    }
  }
}
