/*
 * Static helpers that run attach, detach and file-lookup commands against the master database of a
 * SQL Server instance, plus a synchronous restore that copies the files and reattaches them. Each
 * method builds its own connection from GetCONNSTR, runs one parameterized command and closes the
 * connection in finally. Restore chains DetachDB, a File.Copy of each file and AttachDB. On
 * failure, Restore, AttachDB and DetachDB (unless silenced) show a message box and return false
 * rather than throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace BelbeNix.Utils.Database
{
	public class Tools
	{
		private const string CONNSTR = "Data Source=%SERVER%;Initial Catalog=%DATABASE%; Integrated Security=SSPI;Pooling=false";
		private const string CONNSTRSQLAUTH = "server=%SERVER%;user id=sa;pwd=;database=%DATABASE%;Pooling=false";

		/// <summary>
		/// Any database that already uses the name is detached first, so the attach does not fail
		/// because the name is taken.
		/// </summary>
		private const string ATTACH_COMMAND = 
					@"
						IF EXISTS (SELECT * FROM sysdatabases WHERE NAME=@dbname)
						BEGIN
							EXEC sp_detach_db @dbname = @dbname
						END						
						EXEC sp_attach_db @dbname = @dbname, 
						@filename1 = @datapath, 
						@filename2 = @logpath								
					   ";

		private const string DETACH_COMMAND = "EXEC sp_detach_db @dbname = @dbname";

		private const string FIND_DBPATH_COMMAND = "select name, filename from sysaltfiles where name like @pattern";

		/// <summary>
		/// On the Win32Windows platform family this picks the SQL-authentication template, and the
		/// integrated-security template otherwise. Callers substitute %SERVER% and %DATABASE%.
		/// </summary>
		private static string GetCONNSTR ()
		{
			string result = CONNSTR;
			if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
				result = CONNSTRSQLAUTH;

			return result;
		}

		/// <summary>
		/// Returns true even when no row matches, which leaves both paths empty. It returns false
		/// only when opening the connection or running the query throws. Found paths are trimmed
		/// and upper-cased.
		/// </summary>
		public static bool GetCurrentDBLocation (string server, string dbname, out string dpath, out string lpath)
		{
			dpath = String.Empty;
			lpath = String.Empty;
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(GetCONNSTR().Replace("%SERVER%", server).Replace("%DATABASE%", "master"));	

			string str = FIND_DBPATH_COMMAND;

			try
			{	
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(str, conn);			
				// In LIKE, [_] matches a literal underscore. For dbname Shop this finds logical
				// names such as Shop_Data and Shop_Log, but not Shopping.
				cmd.Parameters.AddWithValue("@pattern", dbname + "[_]%");
				conn.Open();

				System.Data.SqlClient.SqlDataReader result = cmd.ExecuteReader();

				while (result.Read())
				{
					string name = result.GetString(result.GetOrdinal("name")).Trim().ToUpper();
					string fn = result.GetString(result.GetOrdinal("filename")).Trim().ToUpper();

					// If several rows match, a later row overwrites the path taken from an earlier
					// one.
					if (name.IndexOf("_DATA") != -1)
						dpath = fn;

					if (name.IndexOf("_LOG") != -1)
						lpath = fn;
				}
			}
			catch
			{
				return false;
			}
			finally
			{
				conn.Close();
			}

			return true;
		}

		/// <summary>
		/// Returns false if the user cancels a file dialog or if the attach command throws. A
		/// replacement file picked by the user is attached in place of the given path.
		/// </summary>
		public static bool AttachDB (string server, string dbname, string dbFilePath, string logFilePath)
		{
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(GetCONNSTR().Replace("%SERVER%", server).Replace("%DATABASE%", "master"));	

			string str = ATTACH_COMMAND;

			if (!File.Exists(dbFilePath))
			{
				MessageBox.Show(
					string.Format("Could not attach {1} database.\r\n{0} does not exist. Press OK to browse for a valid {1} file.", dbFilePath, dbname), 
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				OpenFileDialog dlg = new OpenFileDialog ();
				dlg.Filter = "MDF files (*.mdf)|*.mdf";				
				if (DialogResult.OK == dlg.ShowDialog())
					dbFilePath = dlg.FileName.Trim();
				else
					return false;
			}

			if (!File.Exists(logFilePath))
			{
				// First fallback for a missing log: look for the same file name beside the data
				// file. For example, data D:\New\a.mdf with log C:\Old\a_log.ldf gives
				// D:\New\a_log.ldf. The user is asked only if that file is also missing.
				logFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbFilePath), System.IO.Path.GetFileName(logFilePath));
			}

			if (!File.Exists(logFilePath))
			{
				MessageBox.Show(
					string.Format("Could not attach {1} database.\r\n{0} does not exist. Press OK to browse for a valid {1} file.", logFilePath, dbname), 
					Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				OpenFileDialog dlg = new OpenFileDialog ();
				dlg.Filter = "LDF files (*.ldf)|*.ldf";				
				if (DialogResult.OK == dlg.ShowDialog())
					logFilePath = dlg.FileName.Trim();
				else
					return false;
			}

			try
			{
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(str, conn);			
				cmd.Parameters.AddWithValue("@dbname", dbname);
				cmd.Parameters.AddWithValue("@datapath", dbFilePath);
				cmd.Parameters.AddWithValue("@logpath", logFilePath);
				conn.Open();
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				MessageBox.Show("The database file could not be attached.\r\n\r\nReason:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			finally
			{
				conn.Close();
			}

			return true;
		}

		/// <summary>
		/// silence suppresses only the message box; the method returns false on failure either way.
		/// </summary>
		public static bool DetachDB (string server, string dbname, bool silence)
		{
			System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(GetCONNSTR().Replace("%SERVER%", server).Replace("%DATABASE%", "master"));	

			string str = DETACH_COMMAND;

			try
			{
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(str, conn);			
				cmd.Parameters.AddWithValue("@dbname", dbname);
				conn.Open();

				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				if (!silence)
					MessageBox.Show("The database could not be detached.\r\n\r\nReason:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				return false;
			}
			finally
			{
				conn.Close();
			}

			return true;
		}

		public static bool Restore (string server, string dbname, string dpath, string lpath, string datapath)
		{
			// The detach result is ignored, so the copy goes ahead even if the detach fails.
			DetachDB(server, dbname, true);

			string dataFileName = String.Empty;
			string logFileName = String.Empty;
			int pos = -1;

			try
			{				
				pos = dpath.LastIndexOf("\\");
				dataFileName = dpath.Substring(pos + 1);

				pos = lpath.LastIndexOf("\\");
				logFileName = lpath.Substring(pos + 1);

				// Adds a trailing backslash so the file name can be appended. An empty datapath
				// stays empty, so the copies land relative to the current directory.
				if (datapath.Length > 0 &&
					datapath[datapath.Length - 1] != '\\')
					datapath = datapath + "\\";

				// The copies overwrite existing target files. dpath and lpath are then pointed at
				// the copies so that AttachDB uses them.
				File.Copy(dpath, datapath + dataFileName, true);
				dpath = datapath + dataFileName;
				File.Copy(lpath, datapath + logFileName, true);
				lpath = datapath + logFileName;
			}
			catch (Exception e)
			{
				MessageBox.Show("The database could not be restored.\r\n\r\nReason:\r\n" + e.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			if (!AttachDB(server, dbname, dpath, lpath))
				return false;

			return true;
		}
	}
}
