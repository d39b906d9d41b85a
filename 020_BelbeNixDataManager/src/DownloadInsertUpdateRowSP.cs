/*
 * Describes the Download_InsertUpdateRow stored procedure at schema version 1, which writes one
 * day of price data for a symbol into Hist_Daily.
 */
namespace BelbeNix.DataManager
{
	public class DownloadInsertUpdateRowSP : StoredProcedure
	{
		#region Table Definition Overrides
		public override string SqlTableName
		{
			get
			{
				return "Download_InsertUpdateRow";
			}
		}

		public override string NiceTableName
		{
			get
			{
				return "Download_InsertUpdateRow SP";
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
				// The body first tries an UPDATE on the symbol and date. @@ROWCOUNT is 0 only when
				// no row matched, and then the same values are inserted, so each call leaves one
				// row for that pair.
				return @"
CREATE PROCEDURE [Download_InsertUpdateRow] (
	@symbol AS varchar(20),
	@date AS smalldatetime,
	@open AS decimal (9, 3),
	@high AS decimal (9, 3),
	@low AS decimal (9, 3),
	@close AS decimal (9, 3),
	@volume AS decimal (18, 0),
	@value AS decimal (18, 3),
	@trades AS decimal (9, 0)
) AS

UPDATE Hist_Daily SET
	[Open] = @open,
	[High] = @high,
	[Low] = @low,
	[Close] = @close,
	[Volume] = @volume,
	[Value] = @value,
	[Trades] = @trades
	WHERE [Date] = @date
	AND [Symbol] = @symbol

IF @@ROWCOUNT = 0
INSERT INTO Hist_Daily
	([Symbol],[Date],[Open],[High],[Low],[Close],[Volume],[Value],[Trades])
	VALUES
	(@symbol,@date,@open,@high,@low,@close,@volume,@value,@trades)
";
			}
		}
		#endregion
	}
}
