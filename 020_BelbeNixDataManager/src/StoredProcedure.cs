/*
 * Base for stored procedures handled through the ITable contract: subclasses give the name, schema
 * version, display name and creation SQL, and this class adds the drop script and opts out of
 * server sync.
 */
namespace BelbeNix.DataManager
{
	/// <summary>
	/// A class to easily create an SQL Stored procedure.
	/// </summary>
	public abstract class StoredProcedure : ITable
	{
		#region Abstract Properties

		#region Implementation of ITable

		public abstract string SqlTableName { get; }
		public abstract int SchemaVersion { get; }
		public abstract string NiceTableName { get; }
		public abstract string CreateTableSQL { get; }

		#endregion

		#endregion

		#region Non Abstract properties

		#region Implementation of ITable

		/// <summary>
		/// Reading this or PrimaryKey always throws InvalidOperationException.
		/// </summary>
		public string ServerTableName
		{
			get { throw new System.InvalidOperationException(); }
		}

		public string DropTableSQL
		{
			get 
			{
				// The sysobjects check with IsProcedure makes the drop a no-op when no procedure
				// of that name exists.
				return "\r\nif exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + this.SqlTableName + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)\r\ndrop procedure [dbo].[" + this.SqlTableName + "]";
			}
		}

		public string[] PrimaryKey
		{
			get { throw new System.InvalidOperationException(); }
		}

		public bool SyncDataWithServer
		{
			get { return false; }
		}

		#endregion

		#endregion
	}
}
