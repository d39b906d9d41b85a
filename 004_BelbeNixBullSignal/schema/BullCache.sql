-- Bars kept from the server between runs.
CREATE TABLE IF NOT EXISTS [Cache_Intervals] ([Interval] INTEGER NOT NULL, [Symbol] TEXT NOT NULL, [StartDate] DATETIME NOT NULL, [EndDate] DATETIME, [Open] NUMERIC, [High] NUMERIC, [Low] NUMERIC, [Close] NUMERIC, [Volume] NUMERIC, [Value] NUMERIC, [Trades] NUMERIC, PRIMARY KEY ([Interval], [Symbol], [StartDate]));
