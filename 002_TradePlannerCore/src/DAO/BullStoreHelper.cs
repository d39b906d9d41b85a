/*
 * Reads the latest daily close for a symbol from the BullStore SQLite database, opened through
 * Settings.BullStoreDSN. GetLastPrice opens one connection and checks the symbol against
 * Securities via SymbolExists on that same open connection. It then takes the newest Hist_Daily
 * row dated on or before today.
 */
using System;
using System.Data.SQLite;
using BelbeNix.Common;

namespace TradePlanner.Core.DAO
{
    public static class BullStoreHelper
    {
        /// <summary>
        /// Returns null, with timePoint also null, when the symbol is not in Securities or has no
        /// row dated up to today. For example, rows for yesterday and tomorrow yield yesterday's
        /// close and date.
        /// </summary>
        public static decimal? GetLastPrice(string symbol, out DateTime? timePoint)
        {
            decimal? lastPrice = null;
            timePoint = null;

            using (SQLiteConnection con = new SQLiteConnection(Settings.BullStoreDSN))
            {
                con.Open();
                if (SymbolExists(symbol, con))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT [Close], [Date] FROM Hist_Daily a WHERE Symbol = @Symbol AND Date <= @Date ORDER BY Date DESC Limit 1", con))
                    {
                        cmd.Parameters.AddWithValue("@Symbol", symbol);
                        cmd.Parameters.AddWithValue("@Date", DateTime.Today);
                        using (SQLiteDataReader read = cmd.ExecuteReader())
                        {
                            if (read.Read())
                            {
                                lastPrice = read.GetDecimal(read.GetOrdinal("Close"));
                                timePoint = read.GetDateTime(read.GetOrdinal("Date"));
                            }
                        }
                    }
                }

            }

            return lastPrice;
        }

        /// <summary>
        /// Needs an already open connection; returns true when at least one Securities row matches
        /// the symbol.
        /// </summary>
        static bool SymbolExists(string symbol, SQLiteConnection con)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT Symbol FROM Securities WHERE Symbol = @Symbol", con))
            {
                cmd.Parameters.AddWithValue("@Symbol", symbol);
                using (SQLiteDataReader read = cmd.ExecuteReader())
                {
                    return read.Read();
                }
            }
        }


    }
}
