/*
 * Defines the local Security_Types table, one row per integer type code. The BullStoreTableUpdater
 * syncs it from the server table of the same name.
 */
namespace BelbeNix.DataManager
{
	public class SecurityTypes : ITable
	{
		#region ITable Members
		public string SqlTableName
		{
			get
			{
				return "Security_Types";
			}
		}

		public string ServerTableName
		{
			get
			{
				return "Security_Types";
			}
		}

		public int SchemaVersion
		{
			get
			{
				return 1;
			}
		}

		public string NiceTableName
		{
			get
			{
				return "Security Types";
			}
		}

		public string[] PrimaryKey
		{
			get
			{
				// Delete rows from the server are matched on this column alone. An empty key value
				// would be written as 0.
				string[] keys = {"Security_Type"};
				return keys;
			}
		}

		public bool SyncDataWithServer
		{
			get
			{
				return true;
			}
		}

		public string DropTableSQL
		{
			get
			{
				return "DROP TABLE " + SqlTableName;
			}
		}

		public string CreateTableSQL
		{
			get
			{
				return @"
CREATE TABLE `Security_Types` (
    `Security_Type` INTEGER NOT NULL,
    `Name` Varchar(40) NOT NULL,
    `Plural` Varchar(8) NOT NULL,
    PRIMARY KEY (`Security_Type`)
);
";
			}
		}
		#endregion
	}
}
