using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BelbeNix.BullSignal;

namespace BelbeNix.Common
{
	/// <summary>
	/// Where the SQLite stores live and how they are opened: one file a store in DB_Directory,
	/// BullStore for ASX symbols and &lt;PREFIX&gt;.sqlite for symbols written PREFIX.CODE.
	/// </summary>
	public class DButils
	{
		private DButils() {}

		/// <summary>
		/// Format of dates written into SQL text; the stores keep dates as this text.
		/// </summary>
		public static string dbDateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Password of the stores; empty for stores that are not encrypted.
		/// </summary>
		public static string DbPassword = "";

		private const string RegistryPath = @"Software\CydeTo\BullCharts";
		private static string _dbDirectory = null;

		/// <summary>
		/// The folder of the stores, with a trailing separator: the registry value DbDirectory, or
		/// else BullCharts\Database under the common application data folder.
		/// </summary>
		public static string DB_Directory
		{
			get
			{
				if (_dbDirectory == null)
				{
					string dir = null;
					try
					{
						dir = (string)Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath).GetValue("DbDirectory", null);
					}
					catch { }
					if (String.IsNullOrEmpty(dir))
						dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
							Path.Combine("BullCharts", "Database"));
					DB_Directory = dir;
				}
				return _dbDirectory;
			}
			set
			{
				_dbDirectory = value;
				if (_dbDirectory != null && !_dbDirectory.EndsWith("\\") && !_dbDirectory.EndsWith("/"))
					_dbDirectory += Path.DirectorySeparatorChar;
			}
		}

		public static string Password(bool quoted)
		{
			if (DbPassword.Length == 0)
				return "";
			return quoted ? "Password=\"" + DbPassword + "\";" : "Password=" + DbPassword + ";";
		}

		public static string DB_CacheSize()
		{
			return "Cache Size=4000;";
		}

		/// <summary>
		/// Connection string of the named store.
		/// </summary>
		public static string DataSource(bool quotedPassword, string dbName)
		{
			return "Data Source=\"" + DB_Directory + dbName + ".sqlite\";" + Password(quotedPassword) + DB_CacheSize();
		}

		public static string getPrefixSymbol(string symbol)
		{
			int dot = symbol.IndexOf('.');
			return dot > 0 ? symbol.Substring(0, dot) : "";
		}

		public static string getOnlySymbol(string symbol)
		{
			int dot = symbol.IndexOf('.');
			return dot > 0 ? symbol.Substring(dot + 1) : symbol;
		}

		/// <summary>
		/// Store of a symbol: its prefix, a store name given as is, or BullStore.
		/// </summary>
		public static string getDbName(string symbol)
		{
			if (String.IsNullOrEmpty(symbol))
				return BullStore.DatabaseName;
			string prefix = getPrefixSymbol(symbol);
			if (prefix.Length > 0)
				return prefix;
			if (File.Exists(DB_Directory + symbol + ".sqlite"))
				return symbol;
			return BullStore.DatabaseName;
		}

		public static DateTime getLatestDate(string prefix)
		{
			return BullStore.getLatestDate(prefix);
		}

		public static DateTime getDateTime(object obj, string dateFormat)
		{
			if (obj is DateTime)
				return (DateTime)obj;
			if (obj == null || obj is DBNull)
				return DateTime.MinValue;
			return BullStore.getDateTime(obj, dateFormat);
		}

		public static decimal getDecimal(object obj)
		{
			if (obj == null || obj is DBNull)
				return 0m;
			return Convert.ToDecimal(obj, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The holidays on and after the date as yyyyMMdd dates separated by commas, from the
		/// Holidays table of BullStore; empty when there is none.
		/// </summary>
		public static string getHolidays(DateTime fromDate)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(DataSource(false, BullStore.DatabaseName)))
				{
					conn.Open();
					using (SQLiteCommand cmd = new SQLiteCommand("SELECT [Date] FROM Holidays WHERE [Date] >= @date ORDER BY [Date]", conn))
					{
						cmd.Parameters.AddWithValue("@date", fromDate.Date);
						using (SQLiteDataReader dr = cmd.ExecuteReader())
						{
							while (dr.Read())
								sb.Append(getDateTime(dr[0], dbDateFormat).ToString("yyyyMMdd")).Append(',');
						}
					}
				}
			}
			catch { }
			return sb.ToString();
		}

		public static bool IntradayDbExists()
		{
			return File.Exists(DB_Directory + "BC_Intraday.sqlite");
		}

		public static bool canAccessBullStore()
		{
			return File.Exists(DB_Directory + BullStore.DatabaseName + ".sqlite");
		}

		public static bool HasOtherDB()
		{
			return getOtherSqlitePathList().Count > 0;
		}

		/// <summary>
		/// Paths of the other markets' stores in DB_Directory.
		/// </summary>
		public static List<string> getOtherSqlitePathList()
		{
			List<string> list = new List<string>();
			if (!Directory.Exists(DB_Directory))
				return list;
			foreach (string file in Directory.GetFiles(DB_Directory, "*.sqlite"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (Array.IndexOf(OwnStores, name) < 0)
					list.Add(file);
			}
			list.Sort();
			return list;
		}

		private static readonly string[] OwnStores = { "BullStore", "BullUser", "BullCache", "BullState", "BC_Intraday" };

		public static bool isValidStock(string symbol)
		{
			return ScalarOf(getDbName(symbol), "SELECT COUNT(*) FROM Securities WHERE Symbol=@symbol", getOnlySymbol(symbol)) is long count && count > 0;
		}

		public static string getSectorBySymbol(string symbol)
		{
			object name = ScalarOf(getDbName(symbol),
				"SELECT [Name] FROM Industry_Groups WHERE IndustryID=(SELECT substr(IndustryID,1,2) FROM Securities WHERE Symbol=@symbol)",
				getOnlySymbol(symbol));
			return name == null || name is DBNull ? "" : name.ToString();
		}

		private static object ScalarOf(string dbName, string sql, string symbol)
		{
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(DataSource(false, dbName)))
				{
					conn.Open();
					using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
					{
						cmd.Parameters.AddWithValue("@symbol", symbol);
						return cmd.ExecuteScalar();
					}
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The stores are plain SQLite files with no checksum to test.
		/// </summary>
		public static bool DbIsTamperred()
		{
			return false;
		}

		/// <summary>
		/// Creates the table when its store lacks it, from the schema that ships with the code
		/// (schema/&lt;store&gt;.sql): the store is the one whose schema declares the table.
		/// </summary>
		public static void CheckIfNewTableExists(string tableName)
		{
			foreach (string store in new string[] { "BullStore", "BullState", "BullCache" })
			{
				string ddl = TableSchema(store, tableName);
				if (ddl == null)
					continue;
				using (SQLiteConnection conn = new SQLiteConnection(DataSource(false, store)))
				{
					conn.Open();
					using (SQLiteCommand cmd = new SQLiteCommand(ddl, conn))
						cmd.ExecuteNonQuery();
				}
				return;
			}
		}

		/// <summary>
		/// The CREATE TABLE statement of a table in a store's schema, or null.
		/// </summary>
		public static string TableSchema(string store, string tableName)
		{
			using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("BelbeNix.Schema." + store + ".sql"))
			{
				if (s == null)
					return null;
				string key = "CREATE TABLE IF NOT EXISTS [" + tableName + "]";
				foreach (string statement in new StreamReader(s).ReadToEnd().Split(';'))
				{
					string st = statement.Trim();
					int at = st.IndexOf(key, StringComparison.OrdinalIgnoreCase);
					if (at >= 0)
						return st.Substring(at);
				}
			}
			return null;
		}

		/// <summary>
		/// Marks BullStore in use (or free) in BullState, so the downloader leaves it alone.
		/// </summary>
		public static void updateBullstoreInUse(bool inUse)
		{
			SetInUse(BullStore.DatabaseName, inUse);
		}

		/// <summary>
		/// Marks a read of the stores in progress (or finished) in BullState.
		/// </summary>
		public static void updateReadProcessData(bool inUse)
		{
			SetInUse("ReadProcess", inUse);
		}

		private static void SetInUse(string dbType, bool inUse)
		{
			try
			{
				if (!File.Exists(DB_Directory + "BullState.sqlite"))
					return;
				using (SQLiteConnection conn = new SQLiteConnection(DataSource(false, "BullState")))
				{
					conn.Open();
					using (SQLiteCommand cmd = new SQLiteCommand(
						"INSERT OR REPLACE INTO BC_DB (DB_Type, inUse, Change_Date) VALUES (@type, @inUse, @date)", conn))
					{
						cmd.Parameters.AddWithValue("@type", dbType);
						cmd.Parameters.AddWithValue("@inUse", inUse ? 1 : 0);
						cmd.Parameters.AddWithValue("@date", DateTime.Now);
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch { }
		}
	}
}
