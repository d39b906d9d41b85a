/*
 * Sends everything written to the console into a text file and records user login sessions in a
 * SQL Server table. Log swaps the console output for a LogWriter, which puts the current time
 * before every line it writes. The session methods each build a new SqlConnection from LogDB, bind
 * their values through GetParameter and run one statement. Because of this, LogDB must be set
 * before any of them is called.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;

namespace BelbeNix.Lib.Utils
{
	/// <summary>
	///		Logger 
	///	</summary>
	///	<remarks>
	///		이 Class는 Console 출력을 Text File로 redirection 해서
	///		이전 Console에 대한 보관역할을 하는 Class 이다.
	///		Console에 대한 Log를 남길 수 있다.
	///	</remarks>
	public class Logger
	{
		/// <summary>
		/// Connection string read each time a session method runs, so a change takes effect on the
		/// next call.
		/// </summary>
		public static string LogDB = ""; 

		// Console stdout을 Text 파일로 Redirection 한다.
		public static void Log(string path)
		{
			// Printed before SetOut, so this hint goes to the previous console output and not into
			// the file.
			Console.WriteLine("Hint : Your log file is located on {0}", path);

			// FileMode.Create truncates any file already at path, so each call starts an empty
			// log.
			FileStream Fs = new FileStream(path, FileMode.Create);
			LogWriter Sw = new LogWriter(Fs);
			// Without AutoFlush, buffered lines would stay out of the file until the writer is
			// flushed or closed.
			Sw.AutoFlush  = true;
			// From here on, Console.Write and Console.WriteLine in the whole process go to the
			// file.
			Console.SetOut(Sw);
		}

		/// <summary>
		/// Inserts one UserLog row keyed by sessionId, which the logout and IP updates later find.
		/// </summary>
		public static void LogBullChartLogin(string userId, string sessionId, DateTime loginTime)
		{
			IDbConnection conn;	
			IDbCommand    cmd;	
			conn = GetConnection(LogDB);
			cmd = GetCommand("insert into UserLog(SessionID, UserID, LoginTime) values(@sessionid, @userid, @logintime)", conn);

			cmd.Parameters.Add(GetParameter("@sessionid" , typeof(string)		, sessionId));
			cmd.Parameters.Add(GetParameter("@userid"	, typeof(string)		, userId));
			cmd.Parameters.Add(GetParameter("@logintime" , typeof(DateTime)	, loginTime)); 
			// The empty catch discards any exception from Open or ExecuteNonQuery, so the caller
			// never learns whether the row was written.
			try
			{
				conn.Open();	
				cmd.ExecuteNonQuery();	
			}
			catch
			{
			}
			finally
			{
				// Runs whether or not Open succeeded.
				conn.Close();
			}
		}

		/// <summary>
		/// Updates only rows whose SessionId matches, so with no earlier login row for that session
		/// nothing changes.
		/// </summary>
		public static void LogBullChartLogOut(string sessionId, DateTime logoutTime)
		{
			IDbConnection conn;	
			IDbCommand    cmd;	
			conn = GetConnection(LogDB);
			cmd = GetCommand("update UserLog set LogoutTime=@logouttime where SessionId=@sessionid", conn);

			cmd.Parameters.Add(GetParameter("@sessionid" , typeof(string)		, sessionId));
			cmd.Parameters.Add(GetParameter("@logouttime" , typeof(DateTime)	, logoutTime)); 
			try
			{
				conn.Open();	
				cmd.ExecuteNonQuery();	
			}
			catch
			{
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Like the logout method, this fills a column on the row that the login call created for
		/// the session.
		/// </summary>
		public static void AddIPAddress(string sessionId, string ip)
		{
			IDbConnection conn;	
			IDbCommand    cmd;	
			conn = GetConnection(LogDB);
			cmd = GetCommand("update UserLog set IPAddr=@ipaddr where SessionId=@sessionid", conn);

			cmd.Parameters.Add(GetParameter("@sessionid" , typeof(string)		, sessionId));
			cmd.Parameters.Add(GetParameter("@ipaddr" , typeof(string)	, ip)); 
			try
			{
				conn.Open();	
				cmd.ExecuteNonQuery();	
			}
			catch
			{
			}
			finally
			{
				conn.Close();
			}
		}

		static IDbConnection GetConnection(string connectionString)
		{
			return new SqlConnection(connectionString);
		}

		static IDbCommand GetCommand(string cmdStr, IDbConnection conn)
		{
			// The cast holds because GetConnection always returns a SqlConnection.
			return new SqlCommand(cmdStr, (SqlConnection)conn);
		}

		/// <summary>
		/// Maps string to VarChar(50) and DateTime to SQL DateTime; any other type leaves param
		/// null.
		/// </summary>
		static IDataParameter GetParameter(string name, Type type, object value)
		{
			SqlParameter param = null;

			if (type == typeof(string))
			{
				param = new SqlParameter(name, SqlDbType.VarChar, 50);
				param.Value = value;
			}
			else if (type == typeof(DateTime))
			{
				param = new SqlParameter(name, SqlDbType.DateTime);
				param.Value = value;
			}

			return (IDataParameter)param;
		}


		#region Redirection을 위한 Text Writer Class

		// Text Writer
		internal class LogWriter : StreamWriter
		{
			/// <summary>
			/// The finalizer and Dispose both go through StreamWriter's Dispose(bool), with false
			/// marking the finalizer path.
			/// </summary>
			~LogWriter()
			{
				Dispose(false);
			}

			/// <summary>
			/// Hides rather than overrides the base Dispose, so it runs only when called through a
			/// LogWriter reference.
			/// </summary>
			public new void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			public LogWriter(FileStream fs) : base(fs)
			{}

			public override void WriteLine(bool b)
			{
				// Holding one lock across the prefix and the line keeps another thread's output
				// from landing between them.
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(b);
				}
			}
			public override void WriteLine(char c)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(c);
				}
			}
			public override void WriteLine(char[] cs)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(cs);
				}
			}
			public override void WriteLine(decimal d)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(d);
				}
			}
			public override void WriteLine(double d)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(d);
				}
			}
			public override void WriteLine(int i)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(i);
				}
			}
			public override void WriteLine(long l)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(l);
				}
			}
			public override void WriteLine(object o)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(o);
				}
			}
			public override void WriteLine(float f)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(f);
				}
			}
			public override void WriteLine(string s)
			{
				lock (this)
				{
					WritePrefix();
					base.WriteLine(s);
				}
			}
			public override void WriteLine(uint ui)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(ui);
				}
			}
			public override void WriteLine(ulong ul)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(ul);
				}
			}
			public override void WriteLine(string s, object o)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(s, o);
				}
			}
			public override void WriteLine(string s, params Object[] o)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(s, o);
				}
			}
			public override void WriteLine(char[] cs, int i1, int i2)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(cs, i1, i2);
				}
			}
			public override void WriteLine(string s, object o1, object o2)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(s, o1, o2);
				}
			}
			public override void WriteLine(string s, object o1, object o2, object o3)
			{
				lock (this) 
				{
					WritePrefix();
					base.WriteLine(s, o1, o2, o3);
				}
			}

			private void WritePrefix()
			{
				// Each WriteLine overload calls this, so a line reads as the current local time, a
				// colon, then the text. Write calls get no prefix.
				base.Write(DateTime.Now + ":");
			}
		}

		#endregion
	}
}
