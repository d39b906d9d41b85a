/*
 * Keeps the downloader's user settings as a lazily loaded singleton stored in an XML file beside
 * the running assembly. The login user ID and password are kept in the current user's registry
 * instead. Instance deserializes the file once, falls back to defaults on any failure, and in both
 * cases fills the credentials from the registry. Save writes the credentials to the registry and
 * the other properties to XML, then has DownloadEngine reset its server name and re-read the
 * snapshot mode. Timing logs how many milliseconds a using block took when it is disposed.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using Microsoft.Win32;

namespace BelbeNix.Data.Downloader
{
	/// <summary>
	/// Settings object for bc data downloader serialized to xml
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Full assembly path with a suffix, e.g. "Downloader.exe" becomes
		/// "Downloader.exe.settings.xml" in the same folder.
		/// </summary>
		private static readonly string filename = Assembly.GetExecutingAssembly().Location + ".settings.xml";
		private static Settings instance = null;

		/// <summary>
		/// Key under HKEY_CURRENT_USER that RegRoot opens; the user ID and password are read from
		/// and written to it.
		/// </summary>
		public static string agentRegistryPath = @"Software\CydeTo\DataAgent.NET";
		/// <summary>
		/// Key read by getBCRegistry.
		/// </summary>
		public static string bcRegistryPath = @"Software\CydeTo\BullCharts";
		public static string RegistryPath = @"Software\CydeTo\BullCharts";
		public SnapshotMode snapshotMode;
		private bool autoUpdateSnapshot;
		private bool clearAndRebuildAdditionalTablesEnabled;
		private bool dailyRunScheduleEnabled;
		private bool startDownloaderWhenWindowsStarted = true;
		private bool updateAdditionalTablesEnabled = true;
		private bool downloadIntradayMinuteData;
		private bool downloadIntradayMinuteDataInSnapshot;
		private bool firstTimeDetectIntradayDB = true;
		private int count;
		private bool overrideExistingDataEnabled;
		/// <summary>
		/// Initializers run on each construction, so the default is 8pm of the day the object was
		/// built; a deserialized file value replaces it.
		/// </summary>
		private DateTime dailyRunScheduledTime = DateTime.Today.Add(new TimeSpan(20,0,0));//default scheduled for 8pm.
		private string interSettings = "";
		private string userID = string.Empty;
		private string password = string.Empty;
		private bool savePasswordBetweenSessionsEnabled = true;
		private string server = "downloads.example";
		private int port = 80;

		/// <summary>
		/// Private so outside code gets settings only through Instance.
		/// </summary>
		private Settings()
		{}

        internal static Microsoft.Win32.RegistryKey RegRoot
        {
            get
            {
                // CreateSubKey opens the key or creates it if missing, so a missing key does not
                // fail the read; each access opens a new key handle.
                return Registry.CurrentUser.CreateSubKey(agentRegistryPath);
			}
        }

		/// <summary>
		/// Get the register value identified by the key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string getRegistry(string key)
		{
			try
			{
				// A missing value yields the empty default; a non-string value fails the cast and
				// is caught, so it also yields empty.
				return (string)RegRoot.GetValue(key, string.Empty);
			}
			catch
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Get the BC registry value identified by the key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string getBCRegistry(string key)
		{
			try
			{
                // ToString turns non-string values, such as numbers, into text instead of failing.
                return Registry.CurrentUser.CreateSubKey(bcRegistryPath).GetValue(key, string.Empty).ToString();
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Reads the private instance field directly, so Instance must have been read before this
		/// call, or the null instance throws.
		/// </summary>
		public static void refreshLoginDetails()
		{
			Settings.instance.UserID = Settings.getRegistry("UserID");
			Settings.instance.Password = Settings.getRegistry("PassWD");
			// Gets the snapshot range set at login.
			string err = "";
            Settings.instance.snapshotMode = (SnapshotMode)DownloadEngine.getSnapshotDetails(out err);
		}

		
		/// <summary>
		/// Load the setting from file.
		/// </summary>
		/// <returns></returns>
		public static Settings Instance
		{
			get
			{
				// Loads only on first access; after that the cached object is returned even if the
				// file changes.
				if (instance == null)
				{

					Settings obj = null;
					//load the settings from file
					try
					{
	
						using (XmlReader reader = new XmlTextReader(filename))
						{
							XmlSerializer ser = new XmlSerializer(typeof(Settings));
							obj = (Settings)ser.Deserialize(reader);
							// Password is XmlIgnore, so the file never supplies it, and the
							// registry user ID replaces any user ID held in the file.
							obj.UserID = Settings.getRegistry("UserID");
							obj.Password = Settings.getRegistry("PassWD");

						}
					}
					catch (Exception ex)
					{
						// A missing or unreadable file lands here and leaves obj null, which
						// selects the defaults below.
						Logger.LogWarning(string.Format("Failed to load settings from {0}. The default settings is loaded.", filename), ex);
					}
					
					if (obj == null)
					{
						obj = new Settings();
						obj.UserID = Settings.getRegistry("UserID");
						obj.Password = Settings.getRegistry("PassWD");
					}
					instance = obj;
				}

				return instance;
			}
			set
			{
				 // Replaces the cached object; assigning null makes the next get reload from the
				 // file.
				 instance = value;
			}
		}

		/// <summary>
		/// Save the setting to file.
		/// </summary>
		public void Save()
		{
			string userId = UserID;
			string sessionPassword = Password;
			// When password saving is off, the password is blanked only so the registry gets no
			// copy (the XML file never holds it); it is put back after writing so the running
			// session keeps its login.
			if (!SavePasswordBetweenSessionsEnabled)
			{
				Password = string.Empty;
			}
			// Credentials go to the registry before the XML is written, so the registry is updated
			// even if the file write then throws.
			RegRoot.SetValue("UserID", UserID);
			RegRoot.SetValue("PassWD", SavePasswordBetweenSessionsEnabled ? Password : string.Empty );

			//save the setting to file
			using (XmlWriter writer = new XmlTextWriter(filename, System.Text.Encoding.Unicode))
			{
				XmlSerializer ser = new XmlSerializer(typeof(Settings));
				ser.Serialize(writer, this);
			}
			// Restores the values captured above, so the blanked password lasts only while the
			// registry and file are written.
			UserID = userId;
			Password = sessionPassword;
			// Gets the snapshot range set at login.
			DownloadEngine.resetServerName();
			string err = "";
			snapshotMode = (SnapshotMode)DownloadEngine.getSnapshotDetails(out err);
		}

		#region Setting property.

		public bool AutoUpdateSnapshot
		{
			get
			{
				return autoUpdateSnapshot;
			}
			set
			{
				autoUpdateSnapshot = value;
			}
		}


		public bool StartDownloaderWhenWindowsStarted
		{
			get
			{
				return startDownloaderWhenWindowsStarted;
			}
			set
			{
				startDownloaderWhenWindowsStarted = value;
			}
		}

		public bool UpdateAdditionalTablesEnabled
		{
			get
			{
				return updateAdditionalTablesEnabled;
			}
			set
			{
				updateAdditionalTablesEnabled = value;
			}
		}

		public bool ClearAndRebuildAdditionalTablesEnabled
		{
			get
			{
				return clearAndRebuildAdditionalTablesEnabled;
			}
			set
			{
				clearAndRebuildAdditionalTablesEnabled = value;
			}
		}

		public bool DailyRunScheduleEnabled
		{
			get
			{
				return dailyRunScheduleEnabled;
			}
			set
			{
				dailyRunScheduleEnabled = value;
			}
		}

		public bool DownloadIntradayMinuteData
		{
			get
			{
				return downloadIntradayMinuteData;
			}
			set
			{
				downloadIntradayMinuteData = value;
			}
		}


		public bool DownloadIntradayMinuteDataInSnapshot
		{
            get
            {
                return downloadIntradayMinuteDataInSnapshot;
            }
			set
			{
				downloadIntradayMinuteDataInSnapshot = value;
			}
		}

		public bool FirstTimeDetectIntradayDB
		{
			get
			{
				return firstTimeDetectIntradayDB;
			}
			set
			{
				firstTimeDetectIntradayDB = value;
			}
		}

		public DateTime DailyRunScheduledTime
		{
			get
			{
				return dailyRunScheduledTime;
			}
			set
			{
				dailyRunScheduledTime = value;
			}
		}

		public string InterSettings
		{
			get
			{
				return "";
			}
			set
			{
				interSettings = "";
			}
		}

		public string UserID
		{
			get
			{
				return userID;
			}
			set
			{
				userID = value;
			}
		}

		[XmlIgnore]
		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}
		/// <summary>
		/// Gets and sets whether this app will save the password between sessions.
		/// </summary>
		public bool SavePasswordBetweenSessionsEnabled
		{
			get
			{
				return savePasswordBetweenSessionsEnabled;
			}
			set
			{
				savePasswordBetweenSessionsEnabled = value;
			}
		}

		public string Server
		{
			get
			{
				return server;
			}
			set
			{
				server = value;
			}
		}

		/// <summary>
		/// Exposed as text for serialization; the setter's TryParse stores 0 on bad input, e.g.
		/// "8080" gives 8080 and "abc" gives 0.
		/// </summary>
		public string Port
		{
			get
			{
				return port.ToString();
			}
			set
			{
				Int32.TryParse(value, out port);
			}
		}

		/// <summary>
		/// whether to override the existing database during an override snapshot download
		/// </summary>
		public bool OverrideExistingDataEnabled
		{
			get
			{
				return overrideExistingDataEnabled;
			}
			set
			{
				overrideExistingDataEnabled = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Start it in a using block; Dispose measures wall-clock time since construction, e.g. a start
	/// at 12:00:00.000 and a dispose at 12:00:01.250 log "Timing^^name^^1250ms".
	/// </summary>
	public class Timing : IDisposable
	{
		private string name;
		private DateTime dateTime;
		private bool _shownOnLog = true;
		/// <summary>
		/// Logging is on by default.
		/// </summary>
		public Timing(string name) : this(name, true)
		{
		}

		public Timing(string name, bool shownOnLog)
		{
			this.name = name;
			dateTime = DateTime.Now;
			_shownOnLog = shownOnLog;
		}

		public void Dispose()
		{
			// Elapsed time comes from DateTime.Now, so a system clock change during the block
			// alters the logged span.
			TimeSpan span = DateTime.Now.Subtract(dateTime);
			if (_shownOnLog)
			{
				Logger.LogInfo(string.Format("Timing^^{0}^^{1}ms", name, span.TotalMilliseconds));
			}
		}
	}
}
