/*
 * Describes the Clear_Cache stored procedure at schema version 1. When run, its body deletes every
 * row in Cache_Intervals; all other members come from StoredProcedure.
 */
namespace BelbeNix.DataManager
{
	public class ClearCacheSP : StoredProcedure	
	{
		#region Table Definition Overrides
		public override string SqlTableName
		{
			get
			{
				return "Clear_Cache";
			}
		}

		public override string NiceTableName
		{
			get
			{
				return "Clear_Cache SP";
			}
		}

		public override int SchemaVersion
		{
			get
			{
				return 1;
			}
		}

		public override string CreateTableSQL
		{
			get
			{	
				return @"CREATE PROCEDURE [Clear_Cache] AS
DELETE FROM [Cache_Intervals]
";
			}
		}
		#endregion
	}
}
