/*
 * Describes the Download_DeleteRow stored procedure at schema version 1.
 */
namespace BelbeNix.DataManager
{
	public class DownloadDeleteRowSP : StoredProcedure
	{
		#region Table Definition Overrides
		public override string SqlTableName
		{
			get
			{
				return "Download_DeleteRow";
			}
		}

		public override string NiceTableName
		{
			get
			{
				return "Download_DeleteRow SP";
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
				// The WHERE clause filters on date and symbol together, so at most the one
				// Hist_Daily row for that pair is removed.
				return @"
CREATE PROCEDURE [Download_DeleteRow] (
	@symbol AS VARCHAR(20),
	@date AS SMALLDATETIME
) AS

DELETE FROM Hist_Daily
	WHERE [Date]=@date
	AND [Symbol]=@symbol
";
			}
		}
		#endregion
	}
}
