/*
 * Defines the local Index_Composition table, listing which symbols belong to each index. The
 * BullStoreTableUpdater syncs it from the server table of the same name.
 */
using System;

namespace BelbeNix.DataManager
{
	public class IndexComposition : ITable
	{
		#region ITable Members
		public string SqlTableName
		{
			get
			{
				return "Index_Composition";
			}
		}

		public string ServerTableName
		{
			get
			{
				return "Index_Composition";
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
				return "Index Compositions";
			}
		}

		public string[] PrimaryKey
		{
			get
			{
				// Both columns form the key, so one symbol can sit under many indexes. The updater
				// wraps column names in double quotes, which lets the name Index be used in its
				// statements.
				string[] keys = {"Index", "Symbol"};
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
CREATE TABLE `Index_Composition` (
    `Index` Varchar(20) NOT NULL,
    `Symbol` Varchar(20) NOT NULL,
    PRIMARY KEY (`Index`, `Symbol`)
);
";
			}
		}
		#endregion
	}
}
