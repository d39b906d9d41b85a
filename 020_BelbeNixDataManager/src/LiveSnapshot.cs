using System;

using BelbeNix.BullSignal;

namespace BelbeNix.DataManager
{
	/// <summary>
	/// A local-only table. SyncDataWithServer is false, so ServerTableName is never read, and
	/// reading it throws.
	/// </summary>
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
				throw new System.InvalidOperationException("Live_Snapshot does not have a server table name");
			}
		}

		public int SchemaVersion
		{
			get
			{
				// Changing this number drops and recreates the table on the next run.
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
				// This SQL is SQL Server style, with COLLATE, CLUSTERED and ON [PRIMARY].
				return @"
CREATE TABLE [Live_Snapshot] (
	[Symbol] [varchar] (20) COLLATE Latin1_General_CI_AS NOT NULL ,
	[AsxDate] [smalldatetime] NOT NULL ,
	[LocalDate] [smalldatetime] NOT NULL ,
	[Open] [decimal](9, 3) NOT NULL ,
	[High] [decimal](9, 3) NOT NULL ,
	[Low] [decimal](9, 3) NOT NULL ,
	[Close] [decimal](9, 3) NOT NULL ,
	[Volume] [decimal](18, 0) NOT NULL CONSTRAINT [DF_Live_Snapshot_Volume] DEFAULT (0),
	[Value] [decimal](18, 3) NOT NULL CONSTRAINT [DF_Live_Snapshot_Value] DEFAULT (0),
	[Trades] [decimal](9, 0) NOT NULL CONSTRAINT [DF_Live_Snapshot_Trades] DEFAULT (0),
	[Open_Interest] [decimal](9, 3) NULL ,
	[Dilution_Factor] [decimal](18, 9) NOT NULL CONSTRAINT [DF_Live_Snapshot_Dilution_Factor] DEFAULT (1),
	CONSTRAINT [PK_Symbol] PRIMARY KEY  CLUSTERED 
	(
		[Symbol]
	)  ON [PRIMARY] 
) ON [PRIMARY]
";
			}
		}
		#endregion
	}
}
