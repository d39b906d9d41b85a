using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;

using BelbeNix;
using BelbeNix.Agent;
using BelbeNix.Common;
using BelbeNix.Controls;
using BelbeNix.BullSignal;
using BelbeNix.Data;
using RemotingAgent = BelbeNix.BullSignal.RemotingAgent;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// Refreshes one local table from the server: rebuilds it when its schema version differs from
	/// the one stored in Table_Versions, then requests the changes since the stored data version
	/// and applies them.
	/// </summary>
	public class BullStoreTableUpdater: IUpdateTask, IRemotingRequest
	{
		public event EventHandler StatusChanged;
		public event EventHandler UpdateComplete;
		public event BelbeNix.Utils.ExceptionEventHandler ExceptionThrown;

		private IDbConnection _conn;
		private Guid _requestId;
		private ITable _table;
		private string _report;
		private int _percent;
		private bool _rebuildTable;
		private bool _addToRemoteAgent = true;

		public bool AddToRemoteAgent
		{
			get {
				return _addToRemoteAgent;
			}
			set {
				_addToRemoteAgent = value;
			}
		}

		public BullStoreTableUpdater(ITable table) : 
			this(table, false)
		{

		}

		public BullStoreTableUpdater(ITable table, bool rebuildTable)
		{
			if(table == null)
				throw new ArgumentNullException("table");

			// Server changes are applied by key, with deletes matched on every key column, so a
			// table that syncs must name at least one key column.
			if(table.SyncDataWithServer && (table.PrimaryKey == null || table.PrimaryKey.Length == 0))
				throw new ArgumentException("Table must have a primary key defined", "table");

			_table = table;
			_report = "";
			_rebuildTable = rebuildTable;
		}

		#region Public Methods

		/// <summary>
		/// Returns true only for a synced table whose data version is 0, that is, one just created
		/// or rebuilt and still holding no data.
		/// </summary>
		public bool PerformStartupChecks()
		{
			_conn = BullStore.CreateConnection("");
			try
			{
				//open our connection
				_conn.Open();

				//check our version table exists and create as needed
				CheckVersionTableExists();
				// This call can drop and recreate the table, so startup checks change the database
				// and are not read-only.
				long dataVer = CheckTableAndGetDataVersion(_table);

				if(!_table.SyncDataWithServer)
					return false;

				return dataVer == 0;
			}
			finally
			{
				if(_conn != null) _conn.Dispose();
			}
		}

		/*			Public Methods			*/
		public void StartUpdate()
		{
			//reset the percent
			_percent = 0;

			// The connection stays open after this method returns, because ProcessResult runs
			// later on the same connection.
			_conn = BullStore.CreateConnection("");
			_conn.Open();

			//check our version table exists and create as needed
			CheckVersionTableExists();

			//get our data version values
			long dataVer = CheckTableAndGetDataVersion(_table);

			// Tables that are not synced only need their schema checked, so the update ends here
			// without any server request.
			if(!_table.SyncDataWithServer)
			{
				OnUpdateComplete();
				return;
			}
 
			//request our update from the server
			_requestId = Guid.NewGuid();
			// The request is registered before it is sent, so the reply can be matched to this
			// updater by RequestID.
			RemotingAgent.AddRequest(this);
			RemotingAgent.DataAgent.RequestForTable(_table.ServerTableName, dataVer, _requestId);
		}

		public void CancelUpdate()
		{
			try
			{
				RemotingAgent.DataAgent.CancelRequest(_requestId);
			}
			catch{}
		}

		public int PercentComplete
		{
			get{return _percent;}
		}

		public string StatusText
		{
			get{return "Updating " + _table.NiceTableName;}
		}

		public string Report
		{
			get{return _report;}
		}

		public bool CanBeCancelled
		{
			get{return true;}
		}

		public bool CancelButWaitTilFinish
		{
			get{return false;}
		}

		private void OnExceptionThrown(Exception e)
		{
			if(ExceptionThrown != null)
				ExceptionThrown(this, new BelbeNix.Utils.ExceptionEventArgs(e));
			else throw new ApplicationException("Error updating table", e);
		}
	
		private void OnStatusChanged()
		{
			if(StatusChanged != null)
				StatusChanged(this, EventArgs.Empty);
		}

		private void OnUpdateComplete()
		{
			if(UpdateComplete != null)
				UpdateComplete(this, EventArgs.Empty);
		}

		public void ProcessResult(object data)
		{
			try
			{
				TableInfo info = (TableInfo)data;

				// An empty change set still records a report and raises UpdateComplete, but the
				// stored data version stays as it was.
				if(info.Table.Rows.Count == 0) 
				{
					_report = "No updates made to "+_table.NiceTableName;
				}
				else
				{
					UpdateTable(info);
					_report = String.Format("Updated {0} change{1} for {2}.",
						info.Table.Rows.Count, info.Table.Rows.Count != 1 ? "s" : "",
						_table.NiceTableName);
				}
			}
			catch(Exception e)
			{
				// When ExceptionThrown has no handlers this rethrows, and UpdateComplete is then
				// not raised.
				OnExceptionThrown(e);
			}

			OnUpdateComplete();
		}

		public void ProcessError(object data)	{}
		public void OnServerUp(){}
		public void OnServerDown(){}

		public Guid RequestID
		{
			get{
				return _requestId;
			}
		}
		#endregion

		#region Private Stuff
		/// <summary>
		/// Returns 0 for any value that does not parse as an int, such as a count that is too
		/// large.
		/// </summary>
		public int getInt(Object obj)
		{
			int val = 0;
			Int32.TryParse(obj.ToString(), out val);
			return val;
		}

		private void CheckVersionTableExists()
		{
			using(IDbCommand cmd = _conn.CreateCommand())
			{
				//check if the table exists in the database schema
				cmd.CommandText = "Select count(*) from sqlite_master where type = 'table' and name = 'Table_Versions'";

				//if the versions table already exists, nothing more to do
				if(getInt(cmd.ExecuteScalar()) == 1)
					return;

				//if we are here then we need to recreate the versions table.
				cmd.CommandText = "DROP TABLE Table_Versions";
				// The drop can fail when the table does not exist, which is the usual case, so its
				// error is ignored.
				try
				{
					//execute our drop table command
					cmd.ExecuteNonQuery();
				}
				catch{}
				cmd.CommandText = @"
					CREATE TABLE `Table_Versions` (
	                    `Table_Name`	Varchar(50) NOT NULL,
	                    `Schema_Version`	INTEGER NOT NULL,
	                    `Data_Version`	BIGINT NOT NULL,
	                    `Data_Version2`	TEXT,
	                    PRIMARY KEY(Table_Name)
                    );";
				cmd.ExecuteNonQuery();
			}
		}

		private long CheckTableAndGetDataVersion(ITable table)
		{
			//set our return value to -1 originally
			long dataVer = -1;
			int schemaVer = -1;

			// A rebuild skips reading the stored versions, so schemaVer stays -1, never matches,
			// and the table is always dropped and recreated.
			if(!_rebuildTable)
			{
				//if we aren't rebuilding the data, then read the version numbers
				IDbCommand cmd = _conn.CreateCommand();
				cmd.CommandText = "SELECT Schema_Version, Data_Version FROM Table_Versions WHERE Table_Name=@tableName";

				//add our table name parameter
				BullStore.AddParam(cmd, "@tableName", DbType.String, table.SqlTableName);

				//read the results
				IDataReader rdr = cmd.ExecuteReader();
				// With no version row both values stay -1, which forces CreateTable and yields a
				// data version of 0.
				if(rdr.Read())
				{
					dataVer = rdr.GetInt64(rdr.GetOrdinal("Data_Version"));
					schemaVer = rdr.GetInt32(rdr.GetOrdinal("Schema_Version"));
				}

				//close the reader
				rdr.Close();
			}

			//if our tables schema has changed, we need to drop the table and create a new one
			if(schemaVer != table.SchemaVersion) 
			{
				//drop and recreate the table
				CreateTable(table);

				//return a zero data version
				dataVer = 0;
			}

			return dataVer;
		}

		/// <summary>
		/// Order matters here: the version row is deleted first and written back last, so a failure
		/// partway leaves no row and the next run rebuilds the table again.
		/// </summary>
		private void CreateTable(ITable table)
		{
			IDbCommand cmd = null;
			try
			{
				cmd = _conn.CreateCommand();

				//delete our old table record
				cmd.CommandText = "DELETE FROM Table_Versions WHERE Table_Name = @tableName";
				BullStore.AddParam(cmd, "@tableName", DbType.String, table.SqlTableName);
				cmd.ExecuteNonQuery();

				//drop our old table
				cmd.CommandText = table.DropTableSQL;
				// The old table may not exist on first run, so a failed drop is ignored.
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch{}
				cmd.Dispose();

				//create the new table
				cmd = _conn.CreateCommand();
				cmd.CommandText = table.CreateTableSQL;
				cmd.CommandType = CommandType.Text;
				cmd.ExecuteNonQuery();
				cmd.Dispose();			

				//create our new version record
				cmd = _conn.CreateCommand();
				cmd.CommandText = "INSERT INTO Table_Versions(Table_Name,Schema_Version,Data_Version) VALUES (@tableName,@schemaVer,0)";
				BullStore.AddParam(cmd, "@tableName", DbType.String, table.SqlTableName);
				BullStore.AddParam(cmd, "@schemaVer", DbType.Int32, table.SchemaVersion);
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw new BullSignalException(table.NiceTableName + " table could not be created.", e);
			} 
			finally
			{
				if(cmd != null)
					cmd.Dispose();
			}
		}


		private void UpdateTable(TableInfo info)
		{
			try
			{
				//grab our table
				DataTable updates = info.Table;
				if(updates.Rows.Count == 0)
					return;

				//If this is a rebuild table update, then we need to first clear the table and then update it
				if(_rebuildTable)
				{
					using(IDbCommand cmd = _conn.CreateCommand())
					{
						// Data_Version is reset before the rows are deleted, so if the process
						// stops partway the next request starts from version 0.
						cmd.CommandText = "UPDATE Table_Versions SET Data_Version=0 WHERE Table_Name=@tableName; " +
							"DELETE FROM " + _table.SqlTableName + "; ";

						//add our table name parameter
						BullStore.AddParam(cmd, "@tableName", DbType.String, _table.SqlTableName);

						cmd.ExecuteNonQuery();
					}
				}

				//first lets get our key fields
				string[] keyFields = _table.PrimaryKey;

				//see what fields we have to work with
				string[] fields = new string[updates.Columns.Count
					- (updates.Columns.Contains("HistVer") ? 1 : 0)
					- (updates.Columns.Contains("HistAction") ? 1 : 0)];
				int j = 0;
				foreach(DataColumn col in updates.Columns)
				{
					string columnName = col.ColumnName;
					if(columnName != "HistVer" && columnName != "HistAction")
						fields[j++] = columnName;
				}

				using(IDbCommand insertCmd = _conn.CreateCommand())
				using(IDbCommand deleteCmd = _conn.CreateCommand())
				{
					//create our delete statement
					string whereString = " WHERE " + QuoteIdentifier(keyFields[0]) + "=@k0";
					// Example: keys {"Symbol","Change_Date"} give WHERE "Symbol"=@k0 AND
					// "Change_Date"=@k1.
					for(int i=1; i<keyFields.Length; i++)
						whereString += " AND " + QuoteIdentifier(keyFields[i]) + "=@k" + i;

					deleteCmd.CommandText = "DELETE FROM " + _table.SqlTableName + whereString + ";";

					//add our key parameters on there
					IDbDataParameter[] keyParams = new IDbDataParameter[keyFields.Length];
					for(int i=0; i<keyFields.Length; i++)
						keyParams[i] = AddFieldParam(deleteCmd, "@k" + i, updates.Columns[keyFields[i]].DataType);

					//create our insert statement
					string insertKeyFields = "";
					string insertFields = "";
					IDbDataParameter[] fieldParams = new IDbDataParameter[fields.Length];
					for(int i=0; i<fields.Length; i++)
					{
						insertKeyFields += ", " + QuoteIdentifier(fields[i]);
						insertFields += ", @p" + i;
						fieldParams[i] = AddFieldParam(insertCmd, "@p" + i, updates.Columns[fields[i]].DataType);
					}

					if(insertKeyFields.Length > 0)
						insertKeyFields = insertKeyFields.Substring(2);

					if(insertFields.Length > 0)
						insertFields = insertFields.Substring(2);

					// INSERT OR REPLACE turns a change to an existing key into an overwrite, so an
					// update needs no separate statement.
					insertCmd.CommandText = String.Format("INSERT OR REPLACE INTO [{0}] ({1}) VALUES ({2}); ",
						_table.SqlTableName, insertKeyFields, insertFields);

					//Create our command buffer sql command
					SqlCommandBuffer buffer = new SqlCommandBuffer(_conn);

					int histActionNdx = updates.Columns.IndexOf("HistAction");
					int count = 0;
					int transCount = 0;
					IDbCommand command;
					IDbTransaction trans = null;
					Exception rowError = null;
					foreach(DataRow row in updates.Rows)
					{
						// HistAction 0 upserts the row and 1 deletes it by key. Any other value
						// runs no command but still counts toward the batch and progress.
						int action = (int)row[histActionNdx];

						//create an insert or replace into
						command = null;
						switch(action)
						{
							case 0: //use our insert statement
								command = insertCmd;

								//process each of our fields
								for(int i=0; i<fields.Length; i++)
									fieldParams[i].Value = GetFieldValue(row, fields[i], updates.Columns[fields[i]].DataType);

								break;

							case 1: //use our delete statement
								command = deleteCmd;

								//process each of our keys
								for(int i=0; i<keyFields.Length; i++)
									keyParams[i].Value = GetFieldValue(row, keyFields[i], updates.Columns[keyFields[i]].DataType);

								break;
						}

						//run it within our current batch
						if(trans == null)
							trans = _conn.BeginTransaction();

						if(command != null)
						{
							// A failing row is skipped so that one bad change does not abort the
							// whole batch; its error is thrown once the batch is committed, so the
							// data version stays and the server sends the changes again.
							try
							{
								command.Transaction = trans;
								command.ExecuteNonQuery();
							}catch(Exception e){rowError = e;}
						}
						transCount++;

						// A commit runs after every 501 rows, because the counter has to pass 500
						// first.
						if(transCount > 500)
						{
							CommitBatch(trans);
							trans = null;
							transCount = 0;
						}

						count++;
						if(count %10 == 0)
						{
							// Progress covers 50 to 100. Example: 200 of 1000 rows gives 50 +
							// 200*50/1000 = 60.
							_percent = 50 + (count*50/updates.Rows.Count);
							OnStatusChanged();
						}
					}

					if(trans != null)
						CommitBatch(trans);

					buffer.Flush();
					if(rowError != null)
						throw rowError;
				}

				//now update the table version
				using(IDbCommand cmd = _conn.CreateCommand())
				{
					//clear our command parameters
					cmd.Parameters.Clear();

					//update the version number
					cmd.CommandText = "UPDATE Table_Versions SET Data_Version = @dataVer WHERE Table_Name = @tableName";
					BullStore.AddParam(cmd, "@tableName", DbType.String, _table.SqlTableName);
					// The version is written only after every batch is committed, so a failure
					// before this point makes the server resend the same changes next time.
					BullStore.AddParam(cmd, "@dataVer", DbType.Int64, info.DataVersion);
					cmd.ExecuteNonQuery();
				}
			}
			catch(Exception e)
			{
				throw new BullSignalException("Error processing updates for " + _table.NiceTableName + " table", e);
			}
		}

		private static string QuoteIdentifier(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		private IDbDataParameter AddFieldParam(IDbCommand cmd, string name, Type dataType)
		{
			DbType type = BullStore.ConvertType(dataType);
			IDbDataParameter param = cmd.CreateParameter();
			// Dates are bound as text and matched to the "yyyy-MM-dd HH:mm:ss" format that
			// GetFieldValue produces.
			param.DbType = type == DbType.DateTime ? DbType.String : type;
			param.ParameterName = name;
			cmd.Parameters.Add(param);
			return param;
		}

		private object GetFieldValue(DataRow row, string field, Type dataType)
		{
			DbType type = BullStore.ConvertType(dataType);
			object raw = row[field];
			string text = raw.ToString();

			// A date that is not empty is formatted as fixed-width text, so it sorts and compares
			// in order.
			if(text.Length > 0 && type == DbType.DateTime)
				return ((DateTime)raw).ToString("yyyy-MM-dd HH:mm:ss");

			// An empty value in a column that is not text becomes NULL for dates and 0 for every
			// other type.
			if(text.Length == 0 && type != DbType.String)
			{
				//if this is a date we use null, otherwise zero
				if(type == DbType.DateTime)
					return DBNull.Value;
				return 0;
			}

			if(type == DbType.String)
				return text.TrimEnd();

			return raw;
		}

		private void CommitBatch(IDbTransaction trans)
		{
			try
			{
				// A commit error is ignored, and the rows of that batch may be lost while the data
				// version still moves forward.
				trans.Commit();
			}
			catch(Exception e){e.ToString();}
			finally
			{
				trans.Dispose();
			}
		}
		#endregion
	}
}
