/*
 * Static SQL Server helpers that detach databases, look up and attach their data and log files,
 * and restore a database by copying the files and attaching the copies. Each call opens its own
 * unpooled connection to the master database, built from a template in which the server name and
 * database name are substituted. The managers above call GetCurrentDBLocation, DetachDB and
 * AttachDB in that order around their file copies. Failures are reported through message boxes and
 * a false return rather than exceptions. AttachDB can prompt the user to pick missing files.
 */
using System;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BelbeNix.Database
{
    public class Tools
    {
	    /// <summary>
	    /// %SERVER% and %DATABASE% are placeholders that each method replaces with the server name
	    /// and "master".
	    /// </summary>
	    private const string CONNSTR = "Data Source=%SERVER%;Initial Catalog=%DATABASE%; Integrated Security=SSPI;Pooling=false";
        private const string CONNSTRSQLAUTH = "server=%SERVER%;user id=sa;pwd=;database=%DATABASE%;Pooling=false";


        #region t-sqls

        /// <summary>
        /// Any database already attached under the name is detached first, so attaching over an
        /// existing name replaces it.
        /// </summary>
        private const string ATTACH_COMMAND = @"
						IF EXISTS (SELECT * FROM sysdatabases WHERE NAME=@name)
						BEGIN
							EXEC sp_detach_db @dbname = @name
						END						
						EXEC sp_attach_db @dbname = @name, 
						@filename1 = @datapath, 
						@filename2 = @logpath										
					   ";

        private const string DETACH_COMMAND = @"EXEC sp_detach_db @dbname = @name";

        /// <summary>
        /// Matches logical file names that start with the database name followed by an
        /// underscore. The underscore is bracketed so LIKE treats it as a literal character.
        /// </summary>
        private const string FIND_DBPATH_COMMAND = @"select name, filename from sysaltfiles where name like @name + '[_]%'";

        #endregion

        #region Database Manipulation

        /// <summary>
        /// The SQL login template is used only on the Win32Windows platform family; all other
        /// platforms use integrated security.
        /// </summary>
        private static string GetCONNSTR()
        {
            string connstr = CONNSTR;
            if(Environment.OSVersion.Platform == PlatformID.Win32Windows)
                connstr = CONNSTRSQLAUTH;
            return connstr;
        }

        //get current database data file location and log file location by database name
        public static bool GetCurrentDBLocation(string server, string dbname, out string dpath, out string lpath)
        {
            // The out values are set first so they stay empty when the query fails or finds no
            // matching file.
            dpath = string.Empty;
            lpath = string.Empty;

            string connstr = GetCONNSTR();
            connstr = connstr.Replace("%SERVER%", server);
            connstr = connstr.Replace("%DATABASE%", "master");
            SqlConnection conn = new SqlConnection(connstr);

            string cmdtxt = FIND_DBPATH_COMMAND;

            try
            {
                SqlCommand cmd = new SqlCommand(cmdtxt, conn);
                // A null name is sent as an empty string because AddWithValue does not convert
                // null to a database null.
                cmd.Parameters.AddWithValue("@name", (object)dbname ?? string.Empty);

                conn.Open();

                SqlDataReader drd = cmd.ExecuteReader();

                while (drd.Read())
                {
                    // Names and paths are upper-cased, so the returned paths are upper case and
                    // matching below ignores case.
                    string name = drd.GetString(drd.GetOrdinal("name")).Trim().ToUpper();
                    string path = drd.GetString(drd.GetOrdinal("filename")).Trim().ToUpper();
                    // If several rows match, the last one read wins for each of the two paths.
                    if (name.IndexOf("_DATA") != -1)
                        dpath = path;
                    if (name.IndexOf("_LOG") != -1)
                        lpath = path;
                }
            }
            catch
            {                
                // Only a thrown error gives false; no matching rows still gives true with empty
                // paths.
                return false;
            }
            finally
            {
                conn.Close();
            }
            return true;
        }

        public static bool AttachDB(string server, string dbname, string dpath, string lpath)
        {
            string connstr = GetCONNSTR();
            connstr = connstr.Replace("%SERVER%", server);
            connstr = connstr.Replace("%DATABASE%", "master");
            SqlConnection conn = new SqlConnection(connstr);

            string cmdtxt = ATTACH_COMMAND;

            // A missing data file lets the user browse for one; cancelling the dialog returns
            // false without touching the server.
            if (!File.Exists(dpath))
            {                
                MessageBox.Show(string.Format("Could not attach {1} database.\r\n{0} does not exist. Press OK to browse for a valid {1} file.", dpath, dbname), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "MDF files (*.mdf)|*.mdf";
                if (DialogResult.OK == dlg.ShowDialog())
                    dpath = dlg.FileName.Trim();
                else
                    return false;
            }

            // A missing log file is first looked for under its own file name in the data file's
            // folder, e.g. "D:\old\X_Log.LDF" becomes "<data folder>\X_Log.LDF".
            if (!File.Exists(lpath))
                lpath = Path.Combine(Path.GetDirectoryName(dpath), Path.GetFileName(lpath));

            if (!File.Exists(lpath))
            {                
                MessageBox.Show(string.Format("Could not attach {1} database.\r\n{0} does not exist. Press OK to browse for a valid {1} file.", lpath, dbname), Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "LDF files (*.ldf)|*.ldf";
                if (DialogResult.OK == dlg.ShowDialog())
                    lpath = dlg.FileName.Trim();
                else
                    return false;
            }            

            try
            {
                SqlCommand cmd = new SqlCommand(cmdtxt, conn);
                cmd.Parameters.AddWithValue("@name", (object)dbname ?? string.Empty);
                // The file paths are passed as parameters, not spliced into the T-SQL.
                cmd.Parameters.AddWithValue("@datapath", dpath);
                cmd.Parameters.AddWithValue("@logpath", lpath);

                conn.Open();

                cmd.ExecuteNonQuery();
            }
            catch(Exception ex)
            {
                // Errors from opening the connection or running the command are shown, not thrown.
                MessageBox.Show("The database file could not be attached.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                conn.Close();
            }
            return true;            
        }

        public static bool AttachDB(string server, string dbname, string datapath)
        {
            int n = datapath.Length;
            if(n > 0 && datapath[n-1] != '\\')
                datapath += '\\';

            // Builds the conventional names, e.g. "C:\db" and "Shop" give "C:\db\Shop_Data.MDF"
            // and "C:\db\Shop_Log.LDF".
            string dpath = datapath + string.Format("{0}_Data.MDF", dbname);
            string lpath = datapath + string.Format("{0}_Log.LDF", dbname);
            return AttachDB(server, dbname, dpath, lpath);
        }

        /// <summary>
        /// When silence is true, a failure returns false without a message box; restore callers use
        /// this to detach a database that may not be attached.
        /// </summary>
        public static bool DetachDB(string server, string dbname, bool silence)
        {
            string connstr = GetCONNSTR();
            connstr = connstr.Replace("%SERVER%", server);
            connstr = connstr.Replace("%DATABASE%", "master");
            SqlConnection conn = new SqlConnection(connstr);

            string cmdtxt = DETACH_COMMAND;
            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(cmdtxt, conn);
                cmd.Parameters.AddWithValue("@name", (object)dbname ?? string.Empty);

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                if (!silence)
                    MessageBox.Show("The database could not be detached.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                conn.Close();
            }
            return true;
        }

        /// <summary>
        /// Synchronous restore without progress reports: it copies both files into datapath with
        /// File.Copy, overwriting existing files, and then attaches the copies.
        /// </summary>
        public static bool Restore(string server, string dbname, string dpath, string lpath, string datapath)
        {
            // The result is ignored so a restore can proceed when the database is not currently
            // attached.
            DetachDB(server, dbname, true);

            string dataFileName = string.Empty;            
            string logFileName = string.Empty;

            int pos = -1;
            try
            {
                pos = dpath.LastIndexOf("\\");
                dataFileName = dpath.Substring(pos + 1);

                pos = lpath.LastIndexOf("\\");
                logFileName = lpath.Substring(pos + 1);

                int len = datapath.Length;
                if (len > 0 && datapath[len - 1] != '\\')
                    datapath += '\\';

                // copy file
                File.Copy(dpath, datapath + dataFileName, true);
                // From here on, dpath and lpath refer to the copies, which are the files that get
                // attached.
                dpath = datapath + dataFileName;

                File.Copy(lpath, datapath + logFileName, true);
                lpath = datapath + logFileName;

            }
            catch (Exception ex)
            {
                MessageBox.Show("The database could not be restored.\r\n\r\nReason:\r\n" + ex.Message, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // AttachDB shows its own message on failure, so only false is passed on here.
            if (!AttachDB(server, dbname, dpath, lpath))
                return false;

            return true;
        }

        #endregion
    }
}
