/*
 * Defines the local Data_Chains table, shown to users as Corporate Actions. The
 * BullStoreTableUpdater keeps it in step with the server table of the same name.
 */
using System;

namespace BelbeNix.DataManager
{
	public class DataChains : ITable
	{
		#region ITable Members

		public string SqlTableName
		{
			get
			{
				return "Data_Chains";
			}
		}

		public string ServerTableName
		{
			get
			{
				return "Data_Chains";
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
				return "Corporate Actions";
			}
		}

		public string[] PrimaryKey
		{
			get
			{
				// Rows are keyed by symbol and change date together, so the updater's delete
				// statement must match both columns. One symbol can hold many dated entries.
				string[] keys = {"Symbol", "Change_Date"};
				return keys;
			}
		}

		public bool SyncDataWithServer
		{
			get
			{
				// Because this is true, the updater requires the primary key above to be
				// non-empty.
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
CREATE TABLE `Data_Chains` (
    `Symbol` Varchar(20) NOT NULL,
    `Change_Date` DATETIME NOT NULL,
    `Data_Symbol` Varchar(20),  
    `Dilution_Factor` Decimal(18,9),
    `Description` Varchar(30),
    PRIMARY KEY (`Symbol`, `Change_Date`)
);";
			}
		}
		#endregion
	}
}
