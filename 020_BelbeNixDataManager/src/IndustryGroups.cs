/*
 * Defines the local Industry_Groups table, one row per IndustryID. It is kept in step with the
 * server table of the same name by the BullStoreTableUpdater.
 */
namespace BelbeNix.DataManager
{
	public class IndustryGroups : ITable
	{
		#region ITable Members
		public string SqlTableName
		{
			get
			{
				return "Industry_Groups";
			}
		}

		public string ServerTableName
		{
			get
			{
				return "Industry_Groups";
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
				return "Industry Groups";
			}
		}

		public string[] PrimaryKey
		{
			get
			{
				// Delete rows sent by the server are matched on this single column. An empty name
				// value is stored as a trimmed empty string.
				string[] keys = {"IndustryID"};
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
CREATE TABLE `Industry_Groups` (
    `IndustryID` Varchar(8) NOT NULL,
    `Name` Varchar(40) NOT NULL,
    `Short_Name` Varchar(8) NOT NULL,
    `Description` Varchar(350),
    PRIMARY KEY (`IndustryID`)
);
";
			}
		}
		#endregion
	}
}
