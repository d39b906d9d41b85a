/*
 * Defines the local Live_Snapshot table, holding one price row per symbol. Because
 * SyncDataWithServer is false, the BullStoreTableUpdater only creates or rebuilds it and never
 * requests rows from the server.
 */
using System;

using BelbeNix.BullSignal;

namespace BelbeNix.DataManager
{
	public class LiveSnapshot : ITable
	{
		#region ITable Members

		public string SqlTableName
		{
			get
			{
				return "Live_Snapshot";
			}
		}

		public string ServerTableName
		{
			get
			{
				// This getter is never reached by the updater: StartUpdate returns before reading
				// ServerTableName whenever sync is off.
				throw new System.InvalidOperationException("Live_Snapshot does not have a server table name");
			}
		}

		public int SchemaVersion
		{
			get
			{
				// If the stored Schema_Version differs from 2, the updater drops the table and
				// creates it anew, discarding its rows.
				return 2;
			}
		}

		public string NiceTableName
		{
			get
			{
				return "Live Snapshot";
			}
		}

		public string[] PrimaryKey
		{
			get{
				string[] keys = {"Symbol"};
				return keys;
			}
		}

		public bool SyncDataWithServer
		{
			get
			{
				// With this false, PerformStartupChecks returns false and StartUpdate raises
				// UpdateComplete straight after the table check.
				return false;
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
				// LocalDate may be NULL, as in the shipped schema: the snapshot is written without it.
				return @"
CREATE TABLE `Live_Snapshot` (
    `Symbol` Varchar(20) NOT NULL,
    `AsxDate` DATETIME NOT NULL,
    `LocalDate` DATETIME,
    `Open` Decimal(9,3) NOT NULL,
    `High` Decimal(9,3) NOT NULL,
    `Low` Decimal(9,3) NOT NULL,
    `Close` Decimal(9,3) NOT NULL,
    `Volume` Decimal(18,0) NOT NULL DEFAULT 0,
    `Value` Decimal(18,3) NOT NULL DEFAULT 0,
    `Trades` Decimal(9,0) NOT NULL DEFAULT 0,
    `Open_Interest` Decimal(9,3),
    `Dilution_Factor` Decimal(18,9) NOT NULL DEFAULT 1,
    PRIMARY KEY (`Symbol`)
);
";
			}
		}
		#endregion
	}
}
