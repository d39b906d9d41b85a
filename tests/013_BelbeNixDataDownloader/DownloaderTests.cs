using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BelbeNix.Common;
using BelbeNix.Data;
using BelbeNix.Data.Downloader.MetaLibLibrary;
using BelbeNix.MetaStock;
using Microsoft.Win32;
using Xunit;

namespace BelbeNix.Data.Downloader.Tests
{
	/// <summary>
	/// Price files served by the download server stand-in, a store folder, and the downloader's
	/// window on a UI thread of its own.
	/// </summary>
	public class DownloaderFixture : IDisposable
	{
		public static readonly string Bin = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/') + "/";
		public readonly string Root = Path.Combine(Path.GetTempPath(), "dl_" + Guid.NewGuid().ToString("N"));
		public readonly DownloadServer.Server Server;
		public Downloader Form;
		private readonly string oldDbDirectory = DButils.DB_Directory;
		private readonly bool hadConfig = File.Exists(Bin + "config.dat"), hadSettings = File.Exists(Bin + "BCDataDowloader.exe.settings.xml");
		private readonly object oldUser = Settings.getRegistry("UserID"), oldPassword = Settings.getRegistry("PassWD");

		public static readonly string[] Eod0104 = { "BHP,40.10,41.00,39.90,40.50,1000000,40500000,5000", "CBA,100.00,101.50,99.50,101.00,500000,50500000,3000" };
		public static readonly string[] Eod0105 = { "BHP,40.50,42.00,40.20,41.80,1200000,50160000,6000", "CBA,101.00,102.00,100.50,101.20,400000,40480000,2500" };

		public DownloaderFixture()
		{
			Environment.SetEnvironmentVariable("TZDIR", Bin + "zoneinfo");
			string data = Folder("data");
			Write(data, "users.txt", "tester:secret");
			Write(data, "plan.txt", "2,10");
			Write(data, "ASX/eod/20240104.csv", Eod0104);
			Write(data, "ASX/eod/20240105.csv", Eod0105);
			Write(data, "ASX/tables/Securities.csv", "Symbol,Description,HistAction:int", "BHP,BHP Group,0", "CBA,Commonwealth Bank,0");
			Write(data, "ASX/tables/Industry_Groups.csv", "IndustryID,Name,Short_Name,Description,HistAction:int", "1510,Materials,MAT,Metals and mining,0");
			Write(data, "ASX/minute/20240105.csv", "BHP,1000,40.50,40.70,40.40,40.60,1000,40600,10", "BHP,1001,40.60,40.80,40.60,40.75,2000,81500,12");
			Write(data, "ASX/snapshot.csv", "BHP,20240108103000,41.80,42.10,41.70,42.00,50000,2100000,300");
			Write(data, "US/splits.csv", "AAPL,20200831,0.25,4:1,20200831120000000", "TSLA,20220825,0.333333,3:1,20220825120000000");
			Write(data, "US/tables/Securities.csv", "Symbol,Description,HistAction:int", "AAPL,Apple Inc,0", "OLD,Delisted Co,1");
			Server = new DownloadServer.Server(DownloadServer.Server.FreePort(), data);

			string db = Folder("db");
			foreach (string store in new[] { "BullStore", "US", "BC_intraday" })
				File.WriteAllBytes(Path.Combine(db, store + ".sqlite"), new byte[0]);
			DButils.DB_Directory = db;
			UseServer(Server.Port, "secret");
			Settings.Instance.DownloadIntradayMinuteData = true;

			ManualResetEvent ready = new ManualResetEvent(false);
			Thread ui = new Thread(() =>
			{
				Form = new Downloader(null);
				Form.DoingFirstLoading = false;
				// The form's hourly check of all databases (from 08:00 to 21:59 in Sydney, and at once
				// from 19:40) would start its chain of downloads in the middle of a case.
				((System.Timers.Timer)typeof(Downloader).GetField("hourlyTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form)).Stop();
				Form.Handle.ToString();
				ready.Set();
				Application.Run();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			ready.WaitOne();
		}

		public string Folder(string name)
		{
			string path = Path.Combine(Root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void Write(string folder, string file, params string[] lines)
		{
			string path = Path.Combine(folder, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		public static void UseServer(int port, string password)
		{
			Settings.Instance.Server = "127.0.0.1";
			Settings.Instance.Port = port.ToString();
			Settings.Instance.UserID = "tester";
			Settings.Instance.Password = password;
			DownloadEngine.resetServerName();
		}

		/// <summary>
		/// The rows of a query on a store of the folder.
		/// </summary>
		public static List<string> Rows(string folder, string store, string sql)
		{
			List<string> rows = new List<string>();
			using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(folder, store + ".sqlite")))
			{
				conn.Open();
				using (SQLiteDataReader reader = new SQLiteCommand(sql, conn).ExecuteReader())
					while (reader.Read())
						rows.Add(String.Join(",", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i] is DateTime ? ((DateTime)reader[i]).ToString(DButils.dbDateFormat) : Convert.ToString(reader[i], System.Globalization.CultureInfo.InvariantCulture))));
			}
			return rows;
		}

		/// <summary>
		/// Runs a download of the engine and gives its final notification.
		/// </summary>
		public static string Run(Func<DownloadNotificationEventHandler, bool> start)
		{
			string result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			Assert.True(start((info, percent, last, status, description) => { if (last) { result = status + " " + description; done.Set(); } }));
			Assert.True(done.WaitOne(60000), "the download did not finish");
			return result;
		}

		public void Dispose()
		{
			Form.Invoke(new MethodInvoker(() => { Form.Dispose(); Application.ExitThread(); }));
			Server.Dispose();
			DButils.DB_Directory = oldDbDirectory;
			if (!hadConfig)
				File.Delete(Bin + "config.dat");
			if (!hadSettings)
				File.Delete(Bin + "BCDataDowloader.exe.settings.xml");
			RegistryKey agent = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\DataAgent.NET");
			agent.SetValue("UserID", oldUser);
			agent.SetValue("PassWD", oldPassword);
			agent.Flush();
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}

	public class DownloaderTests : IClassFixture<DownloaderFixture>
	{
		private readonly DownloaderFixture f;

		public DownloaderTests(DownloaderFixture fixture)
		{
			f = fixture;
			DownloaderFixture.UseServer(f.Server.Port, "secret");
		}

		private static readonly string[] Prices0105 = { "BHP,2024-01-05 00:00:00,40.5,42,40.2,41.8,1200000,50160000,6000", "CBA,2024-01-05 00:00:00,101,102,100.5,101.2,400000,40480000,2500" };

		private int EodRequests(string date)
		{
			lock (f.Server.Requests)
				return f.Server.Requests.Count(r => r == "EOD ASX " + date);
		}

		/// <summary>
		/// The program as the README starts it: at start it checks the store, collects the dates the
		/// server has (and the reference tables) into BullStore; later starts keep the saved login and
		/// server, check with them and fetch no date again.
		/// </summary>
		[Fact]
		public void Start_collects_the_latest_end_of_day_once()
		{
			string db = f.Folder("startdb");
			foreach (string store in new[] { "BullStore", "BC_intraday" })
				File.WriteAllBytes(Path.Combine(db, store + ".sqlite"), new byte[0]);
			string settingsFile = DownloaderFixture.Bin + "BCDataDowloader.exe.settings.xml";
			RegistryKey bc = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\BullCharts");
			RegistryKey agent = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CydeTo\DataAgent.NET");
			object oldDir = bc.GetValue("DbDirectory"), oldUser = agent.GetValue("UserID"), oldPassword = agent.GetValue("PassWD");
			try
			{
				bc.SetValue("DbDirectory", db + "/");
				agent.SetValue("UserID", "tester");
				agent.SetValue("PassWD", "secret");
				bc.Flush();
				agent.Flush();
				File.WriteAllText(settingsFile, "<?xml version=\"1.0\" encoding=\"utf-16\"?><Settings><Server>127.0.0.1</Server><Port>" + f.Server.Port + "</Port></Settings>", System.Text.Encoding.Unicode);

				int before = EodRequests("20240105");
				RunProgram(() => Rows(db, "SELECT COUNT(*) FROM Hist_Daily WHERE Date >= '2024-01-05'") == "2");
				Assert.Equal(Prices0105, DownloaderFixture.Rows(db, "BullStore", "SELECT Symbol,Date,Open,High,Low,Close,Volume,Value,Trades FROM Hist_Daily WHERE Date >= '2024-01-05' ORDER BY Symbol"));
				Assert.Equal(new[] { "1510,Materials" }, DownloaderFixture.Rows(db, "BullStore", "SELECT IndustryID,Name FROM Industry_Groups"));
				Assert.Equal(before + 1, EodRequests("20240105"));

				// The second start ends its check of every database, which applies the window's settings;
				// the start after it still logs in to the saved server.
				int finished = Finished();
				RunProgram(() => Finished() > finished);
				int checks = Checks();
				RunProgram(() => Checks() >= checks + 2);
				Thread.Sleep(5000);
				Assert.Equal(before + 1, EodRequests("20240105"));
			}
			finally
			{
				File.Delete(settingsFile);
				Restore(bc, "DbDirectory", oldDir);
				Restore(agent, "UserID", oldUser);
				Restore(agent, "PassWD", oldPassword);
			}
		}

		private int Checks()
		{
			lock (f.Server.Requests)
				return f.Server.Requests.Count(r => r.StartsWith("LatestAvailableDate ASX"));
		}

		private static int Finished()
		{
			string log = DownloaderFixture.Bin + "BCDataDowloader.exe.log";
			return File.Exists(log) ? Regex.Matches(File.ReadAllText(log), "All Dbs Check is finished").Count : 0;
		}

		private static string Rows(string db, string sql)
		{
			try { return DownloaderFixture.Rows(db, "BullStore", sql).FirstOrDefault(); }
			catch (SQLiteException) { return null; }
		}

		private static void Restore(RegistryKey key, string name, object value)
		{
			if (value == null) key.DeleteValue(name, false); else key.SetValue(name, value);
		}

		/// <summary>
		/// Starts BCDataDowloader.exe as the README does and stops it once the condition holds.
		/// </summary>
		private static void RunProgram(Func<bool> until)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "BCDataDowloader.exe") { WorkingDirectory = DownloaderFixture.Bin, UseShellExecute = false };
			start.EnvironmentVariables["TZDIR"] = DownloaderFixture.Bin + "zoneinfo";
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process program = Process.Start(start))
			{
				try
				{
					Stopwatch watch = Stopwatch.StartNew();
					while (!until() && watch.Elapsed.TotalSeconds < 90 && !program.HasExited)
						Thread.Sleep(500);
					Assert.True(until(), "the downloader did not get there");
				}
				finally
				{
					if (!program.HasExited)
						program.Kill();
				}
			}
		}

		/// <summary>
		/// An exchange's collection first brings its splits into Data_Chains and the Securities
		/// change log (a row of HistAction 1 deletes).
		/// </summary>
		[Fact]
		public void Exchange_collection_takes_splits_and_securities()
		{
			string db = DButils.DB_Directory;
			using (SQLiteConnection conn = DataUpdater.CreateConnection("US"))
			{
				conn.Open();
				new SQLiteCommand(DButils.TableSchema("BullStore", "Securities") + "; " + DButils.TableSchema("BullStore", "Table_Versions") + "; INSERT OR REPLACE INTO Securities (Symbol, Description) VALUES ('OLD', 'Delisted Co'); " +
					"INSERT INTO Table_Versions (Table_Name, Schema_Version, Data_Version) VALUES ('Securities', 2, 0)", conn).ExecuteNonQuery();
			}
			DateTime day = new DateTime(2024, 1, 5);
			string result = DownloaderFixture.Run(cb => DownloadEngine.Instance.Download("US", day, day, cb));

			Assert.StartsWith("SUCCESS", result);
			Assert.Equal(new[] { "AAPL,2020-08-31 00:00:00,0.25,4:1,20200831120000000", "TSLA,2022-08-25 00:00:00,0.333333,3:1,20220825120000000" },
				DownloaderFixture.Rows(db, "US", "SELECT Symbol,Change_Date,Dilution_Factor,Ratio,TimeStamp FROM Data_Chains ORDER BY Symbol"));
			Assert.Equal(new[] { "AAPL,Apple Inc" }, DownloaderFixture.Rows(db, "US", "SELECT Symbol,Description FROM Securities"));
			// The main window's table check keeps the schema version it wrote, so it keeps the rows.
			Assert.Equal(new[] { "2" }, DownloaderFixture.Rows(db, "US", "SELECT Schema_Version FROM Table_Versions WHERE Table_Name = 'Securities'"));
		}

		/// <summary>
		/// A snapshot fills Live_Snapshot; with a live plan and the intraday store the day's minute
		/// bars come with its end-of-day prices.
		/// </summary>
		[Fact]
		public void Snapshot_and_minute_bars_reach_their_stores()
		{
			string db = DButils.DB_Directory;
			Assert.StartsWith("SUCCESS", DownloaderFixture.Run(cb => DownloadEngine.Instance.DownloadSnapshot(cb)));
			Assert.Equal(new[] { "BHP,2024-01-08 10:30:00,41.8,42.1,41.7,42,50000,2100000,300" },
				DownloaderFixture.Rows(db, "BullStore", "SELECT Symbol,AsxDate,Open,High,Low,Close,Volume,Value,Trades FROM Live_Snapshot"));

			DateTime day = new DateTime(2024, 1, 5);
			Assert.StartsWith("SUCCESS", DownloaderFixture.Run(cb => DownloadEngine.Instance.Download("ASX", day, day, cb)));
			Assert.Equal(new[] { "BHP,2024-01-05 10:00:00,40.5,40.7,40.4,40.6,1000", "BHP,2024-01-05 10:01:00,40.6,40.8,40.6,40.75,2000" },
				DownloaderFixture.Rows(db, "BC_intraday", "SELECT Symbol,Date,Open,High,Low,Close,Volume FROM Hist_Minute ORDER BY Date"));
		}

		/// <summary>
		/// Collect Now with a MetaStock database ticked: the folder picked in the dialog is kept, the
		/// folder is built from the server's archive and a later Collect Now adds the new day; 029
		/// reads the same bars back.
		/// </summary>
		[Fact]
		public void MetaStock_folder_is_built_and_gets_the_new_day()
		{
			string data = f.Folder("msdata"), ms = f.Folder("metastock");
			DownloaderFixture.Write(data, "users.txt", "tester:secret");
			DownloaderFixture.Write(data, "ASX/eod/20240104.csv", DownloaderFixture.Eod0104);
			DownloaderFixture.Write(data, "ASX/eod/20240105.csv", DownloaderFixture.Eod0105);
			DownloaderFixture.Write(data, "ASX/tables/Securities.csv", "Symbol,Description,HistAction:int", "BHP,BHP Group,0");
			using (DownloadServer.Server server = new DownloadServer.Server(DownloadServer.Server.FreePort(), data))
			{
				DownloaderFixture.UseServer(server.Port, "secret");
				MetastockDownloader.serverUrl = server.Url;
				f.Form.Invoke(new MethodInvoker(() =>
				{
					typeof(Downloader).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.Form, null);    // as the window opens
					((CheckBox)((TabPage)Field(f.Form, "metaStockTab")).Controls["ASX"]).Checked = true;
				}));
				CollectMetaStock(ms);
				Assert.StartsWith(ms, Config.getValueByKey("MetaStockDataPath"));
				Assert.True(File.Exists(ms + "/ASX/B/MASTER"));
				Assert.Equal(3, new MetaData_M("ASX").settings.Count);

				DownloaderFixture.Write(data, "ASX/eod/20240108.csv", "BHP,41.80,43.00,41.50,42.90,900000,38610000,4000", "CBA,101.20,103.00,101.00,102.50,300000,30750000,2000");
				CollectMetaStock(null);
			}

			MSSymbolRef bhp = MSSymbolRef.Deserialize("BHP|D|" + ms + "/ASX/B");
			IntervalCollection bars = bhp.GetData(DateTime.MinValue, DateTime.MaxValue, 100, Period.Day);
			Assert.Equal(new[] { "20240104 40.1 41 39.9 40.5 1000000", "20240105 40.5 42 40.2 41.8 1200000", "20240108 41.8 43 41.5 42.9 900000" },
				bars.Cast<Interval>().Select(b => String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyyMMdd} {1} {2} {3} {4} {5}", b.StartTime, (float)b.Open, (float)b.High, (float)b.Low, (float)b.Close, b.Volume)));
			// A date range without a record limit keeps both its ends; one after the last bar reads none.
			Assert.Equal(new[] { "20240104", "20240105" }, bhp.GetData(new DateTime(2024, 1, 4), new DateTime(2024, 1, 5), int.MaxValue, Period.Day).Cast<Interval>().Select(b => b.StartTime.ToString("yyyyMMdd")));
			Assert.Empty(bhp.GetData(new DateTime(2024, 1, 9), DateTime.MaxValue, int.MaxValue, Period.Day));
		}

		/// <summary>
		/// A later Collect Now writes the new day to each security of a letter folder, and a symbol
		/// first seen that day gets that day's bar.
		/// </summary>
		[Fact]
		public void MetaStock_new_day_reaches_every_security_of_a_folder()
		{
			string data = f.Folder("msdata2"), ms = f.Folder("metastock2");
			DownloaderFixture.Write(data, "users.txt", "tester:secret");
			DownloaderFixture.Write(data, "ASX/eod/20240104.csv", "BHP,40.10,41.00,39.90,40.50,1000000,40500000,5000", "BOQ,6.00,6.10,5.90,6.05,200000,1210000,900");
			DownloaderFixture.Write(data, "ASX/tables/Securities.csv", "Symbol,Description,HistAction:int", "BHP,BHP Group,0", "BOQ,Bank of Queensland,0");
			using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(DButils.DB_Directory, "BullStore.sqlite")))    // the store from the shipped schema
			{
				conn.Open();
				if (Convert.ToInt64(new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master WHERE name='Securities'", conn).ExecuteScalar()) == 0)
					new SQLiteCommand(File.ReadAllText(DownloaderFixture.Bin + "BullStore.sql"), conn).ExecuteNonQuery();
			}
			// The downloader's config (folder and ticked databases) and its tick are put back afterwards.
			Dictionary<string, string> oldConfig = new Dictionary<string, string>(Config.settings);
			string configFile = DownloaderFixture.Bin + "config.dat";
			byte[] oldFile = File.Exists(configFile) ? File.ReadAllBytes(configFile) : null;
			try
			{
				using (DownloadServer.Server server = new DownloadServer.Server(DownloadServer.Server.FreePort(), data))
				{
					DownloaderFixture.UseServer(server.Port, "secret");
					MetastockDownloader.serverUrl = server.Url;
					Config.updateSettings("MetaStockDataPath", ms + @"\");    // the folder picked in the dialog
					f.Form.Invoke(new MethodInvoker(() =>
					{
						typeof(Downloader).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.Form, null);
						((CheckBox)((TabPage)Field(f.Form, "metaStockTab")).Controls["ASX"]).Checked = true;
					}));
					CollectMetaStock(null);
					DownloaderFixture.Write(data, "ASX/eod/20240105.csv", "BHP,40.50,42.00,40.20,41.80,1200000,50160000,6000", "BOQ,6.05,6.20,6.00,6.15,250000,1537500,1000", "BEN,11.00,11.20,10.90,11.10,80000,888000,400");
					CollectMetaStock(null);
				}
			}
			finally
			{
				f.Form.Invoke(new MethodInvoker(() => ((CheckBox)((TabPage)Field(f.Form, "metaStockTab")).Controls["ASX"]).Checked = false));
				Config.settings.Clear();
				foreach (KeyValuePair<string, string> setting in oldConfig)
					Config.settings.Add(setting.Key, setting.Value);
				if (oldFile == null)
					File.Delete(configFile);
				else
					File.WriteAllBytes(configFile, oldFile);
			}

			foreach (string bar in new[] { "BHP 20240105 41.8", "BOQ 20240105 6.15", "BEN 20240105 11.1" })
			{
				string[] part = bar.Split(' ');
				IntervalCollection bars = MSSymbolRef.Deserialize(part[0] + "|D|" + ms + "/ASX/B").GetData(DateTime.MinValue, DateTime.MaxValue, 100, Period.Day);
				Assert.Contains(bar, bars.Cast<Interval>().Select(b => String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:yyyyMMdd} {2}", part[0], b.StartTime, (float)b.Close)));
			}
		}

		/// <summary>
		/// Clicks the MetaStock Collect Now, picks the folder in the folder dialog when one is given,
		/// and waits until the button is enabled again.
		/// </summary>
		private void CollectMetaStock(string folder)
		{
			Button collect = (Button)Field(f.Form, "populateMetastockBtn");
			f.Form.BeginInvoke(new MethodInvoker(() => typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(collect, new object[] { EventArgs.Empty })));
			Stopwatch watch = Stopwatch.StartNew();
			while (folder != null && watch.Elapsed.TotalSeconds < 30)
			{
				Thread.Sleep(200);
				folder = (string)f.Form.Invoke(new Func<string>(() =>
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().Name == "DialogForm");
					if (box == null)
						return folder;
					FolderBrowserDialog dialog = (FolderBrowserDialog)Field(box, "owner");
					dialog.SelectedPath = folder;
					((Button)Field(dialog, "okButton")).PerformClick();
					return null;
				}));
			}
			Thread.Sleep(500);
			while (!(bool)f.Form.Invoke(new Func<bool>(() => collect.Enabled)) && watch.Elapsed.TotalSeconds < 60)
				Thread.Sleep(200);
			Assert.True(collect.Enabled, "the MetaStock collection did not finish");
		}

		private static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>
		/// A port changed on the window and saved with Apply is the one that the user plan read by the
		/// saving and the next collection (splits, end of day) ask.
		/// </summary>
		[Fact]
		public void Apply_points_the_next_requests_at_the_new_server()
		{
			DownloaderFixture.Write(f.Folder("data"), "NZX/splits.csv", "FPH,20240105,0.5,2:1,20240105120000000");
			DownloaderFixture.Write(f.Folder("data"), "NZX/tables/Securities.csv", "Symbol,Description,HistAction:int", "FPH,Fisher Paykel,0");
			using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(DButils.DB_Directory, "NZX.sqlite")))    // the market's store, from the shipped schema
			{
				conn.Open();
				new SQLiteCommand(File.ReadAllText(DownloaderFixture.Bin + "BullStore.sql"), conn).ExecuteNonQuery();
			}
			DateTime day = new DateTime(2024, 1, 5);
			Assert.StartsWith("SUCCESS", DownloaderFixture.Run(cb => DownloadEngine.Instance.Download("NZX", day, day, cb)));
			using (DownloadServer.Server server = new DownloadServer.Server(DownloadServer.Server.FreePort(), f.Folder("data")))
			{
				int old;
				lock (f.Server.Requests)
					old = f.Server.Requests.Count;
				f.Form.Invoke(new MethodInvoker(() =>
				{
					typeof(Downloader).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.Form, null);    // as the window opens
					((TextBox)Field(f.Form, "portTb")).Text = server.Port.ToString();
					typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field(f.Form, "applyBtn"), new object[] { EventArgs.Empty });
				}));
				Assert.StartsWith("SUCCESS", DownloaderFixture.Run(cb => DownloadEngine.Instance.Download("NZX", day, day, cb)));
				Assert.Equal(old, f.Server.Requests.Count);
				Assert.Subset(new HashSet<string>(server.Requests), new HashSet<string> { "UserPlan ASX ", "Splits NZX 20240105120000000", "AvailableDates NZX " });
			}
		}

		/// <summary>
		/// Settings saved with the password kept between sessions (the default) give the next start
		/// its login, and the settings file holds no password; a file that holds one still loads.
		/// </summary>
		[Fact]
		public void Saved_password_reaches_the_next_login_but_not_the_settings_file()
		{
			string file = DownloaderFixture.Bin + "BCDataDowloader.exe.settings.xml";
			Settings running = Settings.Instance;
			try
			{
				running.Save();
				Assert.DoesNotContain("secret", File.ReadAllText(file));
				Settings.Instance = null;    // as at the next start
				Assert.Equal("secret", Settings.Instance.Password);
				Assert.Equal(f.Server.Port.ToString(), Settings.Instance.Port);

				File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-16\"?><Settings><Password>secret</Password><Server>127.0.0.1</Server><Port>8080</Port></Settings>", System.Text.Encoding.Unicode);
				Settings.Instance = null;
				Assert.Equal("8080", Settings.Instance.Port);
				Assert.Equal("secret", Settings.Instance.Password);
			}
			finally
			{
				Settings.Instance = running;
			}
		}

		/// <summary>
		/// A refused login and an unreachable server each show the downloader's own warning.
		/// </summary>
		[Fact]
		public void Refused_login_and_unreachable_server_show_the_warning()
		{
			const string message = "Could not contact the server to get the latest available download date for ASX!!!\r\n";
			DownloaderFixture.UseServer(f.Server.Port, "wrong");
			Assert.Equal(message + "The remote server returned an error: (401) Unauthorized.", WarningOfDateCheck());

			DownloaderFixture.UseServer(DownloadServer.Server.FreePort(), "secret");
			Assert.StartsWith(message, WarningOfDateCheck());
		}

		/// <summary>
		/// Runs the window's date check and gives the text of the message box it shows, closing it.
		/// </summary>
		private string WarningOfDateCheck()
		{
			f.Form.errorDateTime = DateTime.MinValue;
			f.Form.BeginInvoke(new MethodInvoker(() => { DateTime from, to; f.Form.getFrom_ToDates(out from, out to); }));
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.Elapsed.TotalSeconds < 30)
			{
				Form box = (Form)f.Form.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.GetType().Name == "MessageBoxForm")));
				if (box != null)
				{
					string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
					f.Form.Invoke(new MethodInvoker(box.Close));
					return text;
				}
				Thread.Sleep(200);
			}
			return null;
		}
	}
}
