// Stands in for the download server of the data downloader (013). Every reply is computed from the
// price files of a data folder:
//   users.txt                          "user:password" lines, the logins the server takes
//   plan.txt                           "snapshotMode,snapshotTime" of the user plan (absent: 0, none)
//   <DB>/eod/<yyyyMMdd>.csv            Symbol,Open,High,Low,Close,Volume,Value,Trades (one file a trading date)
//   <DB>/minute/<yyyyMMdd>.csv         Symbol,HHmm,Open,High,Low,Close,Volume,Value,Trades
//   <DB>/snapshot.csv                  Symbol,yyyyMMddHHmmss,Open,High,Low,Close,Volume,Value,Trades
//   <DB>/corrections/<yyyyMMdd>.csv    Symbol,Open,High,Low,Close,Volume,Value,Trades,Action (1 deletes)
//   <DB>/splits.csv                    Symbol,yyyyMMdd,DilutionFactor,Ratio,TimeStamp (yyyyMMddHHmmssfff)
//   <DB>/tables/<Table>.csv            a header of Name[:string|int|long|decimal|datetime] and the rows of
//                                      the table's change log (HistAction, and DataVersion when rows carry one)
// A date's data version is the time its EOD file was last written (yyyyMMddHHmmss).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;

namespace DownloadServer
{
	public partial class Server : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly HashSet<string> sessions = new HashSet<string>();
		public readonly int Port;
		/// <summary>
		/// "type stock date" of each Download.aspx request taken, oldest first.
		/// </summary>
		public readonly List<string> Requests = new List<string>();

		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		public Server(int port, string dataFolder)
		{
			Port = port;
			folder = dataFolder;
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// A port of 127.0.0.1 that nothing listens on.
		/// </summary>
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
			}
		}

		private void Answer(HttpListenerContext context)
		{
			try
			{
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				var form = HttpUtility.ParseQueryString(body);
				string path = context.Request.Url.AbsolutePath;
				if (path.EndsWith("/Account/RemoteLogin.aspx"))
				{
					Login(context, form["username"], form["password"]);
				}
				else if (path.StartsWith("/Download/MetastockData/"))
				{
					Cookie session = context.Request.Cookies["session"];
					if (session == null || !sessions.Contains(session.Value))
						Send(context, 401, Encoding.UTF8.GetBytes("<h1>401 Unauthorized</h1>Please log in."), "text/html");
					else
						Send(context, 200, MetastockArchive(Path.GetFileName(path).Replace("_M.zip", "")), "application/zip");
				}
				else if (!LoginAccepted(form["authUid"], form["authPwd"]))
				{
					Send(context, 401, Encoding.UTF8.GetBytes("<h1>401 Unauthorized</h1>Invalid user ID or password."), "text/html");
				}
				else
				{
					Download(context, context.Request.QueryString);
				}
			}
			catch (Exception ex)
			{
				Send(context, 400, Encoding.UTF8.GetBytes("<h1>400 Bad Request</h1>" + ex.Message), "text/html");
			}
		}

		private bool LoginAccepted(string user, string password)
		{
			string users = Path.Combine(folder, "users.txt");
			return user != null && File.Exists(users) && File.ReadAllLines(users).Contains(user + ":" + password);
		}

		private void Login(HttpListenerContext context, string user, string password)
		{
			if (LoginAccepted(user, password))
			{
				string token = Guid.NewGuid().ToString("N");
				lock (sessions)
					sessions.Add(token);
				context.Response.AppendCookie(new Cookie("session", token, "/"));
			}
			Send(context, 200, Encoding.UTF8.GetBytes("<html><body>Login</body></html>"), "text/html");
		}

		private static void Send(HttpListenerContext context, int status, byte[] data, string contentType)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
			context.Response.Close();
		}

		private static byte[] Gzip(string xml)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(xml);
					gzip.Write(bytes, 0, bytes.Length);
				}
				return memory.ToArray();
			}
		}

		private void Download(HttpListenerContext context, System.Collections.Specialized.NameValueCollection query)
		{
			string db = (query["stock"] ?? "ASX").ToUpper();
			if (db.Length == 0)
				db = "ASX";
			string type = query["type"];
			string date = (query["date"] ?? "").TrimStart('_');
			lock (Requests)
				Requests.Add(type + " " + db + " " + date);
			switch (type)
			{
				case "LatestAvailableDate":
					string latest = Dates(db).Last();
					Send(context, 200, Encoding.UTF8.GetBytes("<latestAvailableDate version=\"" + Version(db, latest) + "\">" + latest + "</latestAvailableDate>"), "text/xml");
					break;
				case "AvailableDates":
					string from = query["fromDate"], to = query["toDate"];
					var dates = Dates(db).Where(d => String.CompareOrdinal(d, from) >= 0 && String.CompareOrdinal(d, to) <= 0);
					Send(context, 200, Encoding.UTF8.GetBytes("<AvailableDates>" + String.Concat(dates.Select(d => "<Date>" + d + "</Date>")) + "</AvailableDates>"), "text/xml");
					break;
				case "EOD":
					Send(context, 200, Gzip(PriceXml(db, "eod", Version(db, date), Rows(db, "eod/" + date + ".csv").Select(r => Row(r[0], date, r, 1)))), "application/x-gzip");
					break;
				case "Minute":
					string time = query["time"] == null ? null : query["time"].Substring(0, 4);
					var minutes = Rows(db, "minute/" + date + ".csv").Where(r => time == null || r[1] == time);
					Send(context, 200, Gzip(PriceXml(db, "minute", null, minutes.Select(r => Row(r[0], date + r[1], r, 2)))), "application/x-gzip");
					break;
				case "INT":
					Send(context, 200, Gzip(PriceXml(db, "int", null, Rows(db, "snapshot.csv").Select(r => Row(r[0], r[1], r, 2)))), "application/x-gzip");
					break;
				case "DataCorrection":
					var corrections = Rows(db, "corrections/" + date + ".csv").Select(r => Row(r[0], date, r, 1).Replace("/>", " a=\"" + r[8] + "\"/>"));
					Send(context, 200, Gzip(PriceXml(db, "correction", null, corrections)), "application/x-gzip");
					break;
				case "Splits":
					long since = long.Parse(date.PadRight(17, '0'));
					var splits = Rows(db, "splits.csv").Where(r => long.Parse(r[4]) > since)
						.Select(r => String.Format("<row s=\"{0}\" d=\"{1}\" df=\"{2}\" r=\"{3}\" t=\"{4}\"/>", SecurityElement.Escape(r[0]), r[1], r[2], SecurityElement.Escape(r[3]), r[4]));
					Send(context, 200, Encoding.UTF8.GetBytes("<data>" + String.Concat(splits) + "</data>"), "text/xml");
					break;
				case "UserPlan":
					string[] plan = File.Exists(Path.Combine(folder, "plan.txt")) ? File.ReadAllText(Path.Combine(folder, "plan.txt")).Trim().Split(new[] { ',' }, 2) : new[] { "0", "" };
					Send(context, 200, Encoding.UTF8.GetBytes("<plan><snapshotMode>" + plan[0] + "</snapshotMode><snapshotTime>" + (plan.Length > 1 ? plan[1] : "") + "</snapshotTime></plan>"), "text/xml");
					break;
				case "MetastockDbs":
					var dbs = Directory.GetDirectories(folder).Select(Path.GetFileName).Where(d => Directory.Exists(Path.Combine(folder, d, "eod")));
					Send(context, 200, Encoding.UTF8.GetBytes("<data><dbs>" + String.Join("|", dbs) + "</dbs></data>"), "text/xml");
					break;
				case "CydeToTable":
					Send(context, 200, Gzip(TableXml(db, query["dataTableName"], long.Parse(query["dataVersion"] ?? "0"))), "application/x-gzip");
					break;
				default:
					throw new ArgumentException("Unknown type " + type);
			}
		}

		private IEnumerable<string> Dates(string db)
		{
			string eod = Path.Combine(folder, db, "eod");
			return Directory.Exists(eod) ? Directory.GetFiles(eod, "*.csv").Select(Path.GetFileNameWithoutExtension).OrderBy(d => d) : Enumerable.Empty<string>();
		}

		private long Version(string db, string date)
		{
			string file = Path.Combine(folder, db, "eod", date + ".csv");
			return File.Exists(file) ? long.Parse(File.GetLastWriteTime(file).ToString("yyyyMMddHHmmss")) : 0;
		}

		private List<string[]> Rows(string db, string file)
		{
			string path = Path.Combine(folder, db, file);
			if (!File.Exists(path))
				return new List<string[]>();
			return File.ReadAllLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
		}

		/// <summary>
		/// A price row from the CSV fields: open, high, low, close, volume, value, trades from the given column on.
		/// </summary>
		private static string Row(string symbol, string date, string[] r, int at)
		{
			return String.Format("<row s=\"{0}\" d=\"{1}\" o=\"{2}\" h=\"{3}\" l=\"{4}\" c=\"{5}\" vol=\"{6}\" val=\"{7}\" tr=\"{8}\"/>",
				SecurityElement.Escape(symbol), date, r[at], r[at + 1], r[at + 2], r[at + 3], r[at + 4], r[at + 5], r[at + 6]);
		}

		private static string PriceXml(string db, string kind, long? version, IEnumerable<string> rows)
		{
			return "<data type=\"" + db.ToLower() + "." + kind + "\"" + (version.HasValue ? " version=\"" + version + "\"" : "") + ">" + String.Concat(rows) + "</data>";
		}

		public class CydeToTable
		{
			public string TableName;
			public long DataVersion;
			public DataTable Table;
		}

		/// <summary>
		/// The table's change-log rows newer than the version asked for, and the table's version.
		/// </summary>
		private DataTable Table(string db, string name, long since, out long version)
		{
			DataTable table = new DataTable(name);
			List<string[]> rows = Rows(db, "tables/" + name + ".csv");
			string file = Path.Combine(folder, db, "tables", name + ".csv");
			version = File.Exists(file) ? long.Parse(File.GetLastWriteTime(file).ToString("yyyyMMddHHmmss")) : 0;
			if (rows.Count == 0)
				return table;
			foreach (string column in rows[0])
			{
				string[] parts = column.Split(':');
				string kind = parts.Length > 1 ? parts[1] : "string";
				table.Columns.Add(parts[0], kind == "int" ? typeof(int) : kind == "long" ? typeof(long) : kind == "decimal" ? typeof(decimal) : kind == "datetime" ? typeof(DateTime) : typeof(string));
			}
			int versionAt = table.Columns.IndexOf("DataVersion");
			if (versionAt >= 0)
				version = rows.Skip(1).Select(r => long.Parse(r[versionAt])).DefaultIfEmpty(0).Max();
			foreach (string[] r in rows.Skip(1))
			{
				if (versionAt >= 0 && long.Parse(r[versionAt]) <= since)
					continue;
				DataRow row = table.NewRow();
				for (int i = 0; i < table.Columns.Count; i++)
				{
					Type t = table.Columns[i].DataType;
					row[i] = t == typeof(DateTime) ? (object)DateTime.ParseExact(r[i], "yyyyMMdd", CultureInfo.InvariantCulture) : Convert.ChangeType(r[i], t, CultureInfo.InvariantCulture);
				}
				table.Rows.Add(row);
			}
			return table;
		}

		private string TableXml(string db, string name, long since)
		{
			long version;
			CydeToTable reply = new CydeToTable { TableName = name, Table = Table(db, name, since, out version) };
			reply.DataVersion = version;
			MemoryStream xml = new MemoryStream();
			new XmlSerializer(typeof(CydeToTable)).Serialize(new StreamWriter(xml, new UTF8Encoding(false)), reply);
			return Encoding.UTF8.GetString(xml.ToArray());
		}
	}
}
