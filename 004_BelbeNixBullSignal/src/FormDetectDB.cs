/*
 * Borderless splash form that shows one button with a detecting message, plus database connection
 * checks and attach routines. The check methods open and close a connection from BullStore or
 * BullUserDataDB to test it, refreshing the button around each step. CheckBullUserDataDBConnection
 * also runs a schema step that adds a data_source column to P_Portfolios when it is missing. The
 * attach methods look up a database name in sysdatabases and, when it is absent, call
 * Tools.AttachDB with data and log files next to the executing assembly. A failed attach shows an
 * error box and then throws ApplicationException.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BelbeNix.Utils.Database;

namespace BelbeNix.BullSignal
{
	/// <summary>
	/// Summary description for FormDetectDB.
	/// </summary>
	public class FormDetectDB : Form
	{
		#region Windows Designer Stuff

		private Button messageBT;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private readonly string _dbserver = ((Environment.OSVersion.Platform == PlatformID.Win32Windows) ? @"(local)\SQLEXPRESS" : @"(local)\SQLEXPRESS");
		public FormDetectDB()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		private void InitializeComponent()
		{
			this.messageBT = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// messageBT
			// 
			this.messageBT.Name = "messageBT";
			this.messageBT.Size = new System.Drawing.Size(280, 72);
			this.messageBT.TabIndex = 1;
			this.messageBT.Text = "Detecting Database Engine...";
			// 
			// FormDetectDB
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.messageBT});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDetectDB";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BullStore";
			this.ResumeLayout(false);
		}

		private bool CheckBullStoreConnection()
		{
			bool rval = false;
			try
			{
				messageBT.Refresh();
				// BullStore.CreateConnection returns null when the database file is missing. The
				// exception from Open on it is caught here and shown in a message box, and the
				// check returns false.
				IDbConnection conn = BullStore.CreateConnection(String.Empty);
				messageBT.Refresh();
				conn.Open();
				conn.Close();
				rval = true;
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.ToString());
				rval = false;
			}
			return rval;
		}
		private bool CheckBullUserDataDBConnection()
		{
			bool rval = false;
			try
			{
				messageBT.Refresh();
				IDbConnection conn = BelbeNix.BullSignal.BullUserDataDB.CreateConnection(3,false);
				messageBT.Refresh();
				conn.Open();
				conn.Close();
				// Runs only after the connection opened; an error from this schema step also makes
				// the check return false.
				ChangeBullUserDataDBForVersionThreeEight();
				rval = true;
			}
			catch
			{
				rval = false;
			}
			return rval;
		}

		private void ChangeBullUserDataDBForVersionThreeEight()
		{
			// The IF NOT EXISTS test on INFORMATION_SCHEMA.columns makes the ALTER run only when
			// the column is absent, so repeating the step does not add it twice.
			string cmdTxt = @"
If not Exists (select * from INFORMATION_SCHEMA.columns where table_name = 'P_Portfolios' and column_name = 'Data_Source')
                         Begin
	                        ALTER TABLE P_Portfolios
	                        ADD data_source char(1)
                         End; 
";
			// Opens its own connection, separate from the one the caller just tested, and closes
			// it after the single command.
			IDbConnection conn = BelbeNix.BullSignal.BullUserDataDB.CreateConnection(3,false);
			conn.Open();
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandText=cmdTxt;
			cmd.ExecuteNonQuery();
			conn.Close();
			conn.Dispose();
		}

		private bool CheckMasterConnection()
		{
			bool rval = false;
			try
			{
				messageBT.Refresh();
				IDbConnection conn = BullStore.CreateConnection(String.Empty);
				messageBT.Refresh();
				conn.Open();
				conn.Close();
				rval = true;
			}
			catch
			{
				rval = false;
			}
			return rval;
		}

		public bool Run()
		{
		
			return true;
		}

		public void AttachBullStoreDB()
		{
			string AppDBPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			// attach databases
			string dbFile = Path.Combine(AppDBPath, BullStore.DBFileName);
			string logFile = Path.Combine(AppDBPath, BullStore.LogFileName);
			IDbConnection conn = BullStore.CreateConnection(String.Empty);
			try
			{
				conn.Open();
				IDbCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT COUNT(*) FROM sysdatabases WHERE [name]='BullStore'";
				IDataReader dr = cmd.ExecuteReader();
				// Attaching runs only when no database named BullStore is listed; if the count
				// cannot be read, nothing is attached.
				if (dr.Read() && dr.GetInt32(0) == 0)
				{
					if (!Tools.AttachDB(_dbserver, BullStore.DatabaseName, dbFile, logFile))
					{
						MessageBox.Show("Restore BullStore failed. The application is forced to exit.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						// Thrown after the message box is shown, and passed on to the caller.
						throw new ApplicationException();
					}
				}
			}
			catch (ApplicationException)
			{
				// Passes the attach failure on to the caller, while the bare catch below discards
				// every other error, such as a failed Open or query.
				throw;
			}
			catch
			{
				
			}
			finally
			{
				// Closed only if Open succeeded and the connection is still open.
				if(conn.State==ConnectionState.Open) conn.Close();
			}

		}

		public void AttachBullUserDataDB()
		{
            string AppDBPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            string dbFile = Path.Combine(AppDBPath, BelbeNix.BullSignal.BullUserDataDB.DBFileName);
            string logFile = Path.Combine(AppDBPath, BelbeNix.BullSignal.BullUserDataDB.LogFileName);

			IDbConnection conn = BullStore.CreateConnection(String.Empty);
			try
			{
				conn.Open();
				IDbCommand cmd = conn.CreateCommand();
                // The database name from BullUserDataDB.DatabaseName is put into the query text as
                // a quoted literal.
                cmd.CommandText = "SELECT COUNT(*) FROM sysdatabases WHERE [name]='" + BelbeNix.BullSignal.BullUserDataDB.DatabaseName + "'";
				IDataReader dr = cmd.ExecuteReader();
				if (dr.Read() && dr.GetInt32(0) == 0)
				{
                    if (!Tools.AttachDB(_dbserver, BelbeNix.BullSignal.BullUserDataDB.DatabaseName, dbFile, logFile))
					{
						MessageBox.Show("Restore BullUserData database failed.", Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						throw new ApplicationException();
					}
				}
			}
			catch (ApplicationException)
			{
				// As in AttachBullStoreDB, the failed attach is passed on to the caller.
				throw;
			}
			catch
			{
				//realy we dont know how to handle that.
			}
			finally
			{
				if(conn.State==ConnectionState.Open) conn.Close();
			}
		}
	}
}
