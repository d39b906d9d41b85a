using System;
using System.Collections;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.Common;
using BelbeNix.Data;
using Xunit;

namespace BelbeNix.Core.Tests
{
    /// <summary>
    /// A fresh BullStore in a temporary DB folder, made from the shipped schema as the README sets
    /// up the folder, two securities with ten weekdays of bars each and a third whose five end
    /// on the first Friday.
    /// </summary>
    public class BullStoreFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bullstore-" + Guid.NewGuid().ToString("N"));
        public static readonly DateTime FirstDay = new DateTime(2024, 3, 4);

        public BullStoreFixture()
        {
            Directory.CreateDirectory(Folder);
            DButils.DB_Directory = Folder;
            FromSchema(Folder, "BullStore");
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullStore")))
            {
                conn.Open();
                Exec(conn, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('BHP', 'BHP Group', '1510')");
                Exec(conn, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('CBA', 'Commonwealth Bank', '4010')");
                Exec(conn, "INSERT INTO Securities (Symbol, Description, IndustryID) VALUES ('NAB', 'National Australia Bank', '4010')");
                int n = 0;
                for (DateTime d = FirstDay; n < 10; d = d.AddDays(1))
                {
                    if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday)
                        continue;
                    n++;
                    Bar(conn, "BHP", d, 40m + n);
                    Bar(conn, "CBA", d, 100m + n);
                    if (n <= 5)
                        Bar(conn, "NAB", d, 30m + n);
                }
            }
        }

        /// <summary>
        /// The folder's database made from its schema shipped beside the programs, as the README's
        /// set-up does (sqlite3 &lt;database&gt;.sqlite &lt; &lt;database&gt;.sql).
        /// </summary>
        public static void FromSchema(string folder, string database)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=\"" + Path.Combine(folder, database + ".sqlite") + "\""))
            {
                conn.Open();
                Exec(conn, File.ReadAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(BullStoreFixture).Assembly.CodeBase).LocalPath), database + ".sql")));
            }
        }

        static void Exec(SQLiteConnection conn, string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                cmd.ExecuteNonQuery();
        }

        static void Bar(SQLiteConnection conn, string symbol, DateTime day, decimal close)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Hist_Daily (Symbol, Date, Open, High, Low, Close, Volume, Value, Trades, Dilution_Factor) " +
                "VALUES (@s, @d, @o, @h, @l, @c, 1000, @v, 10, 1)", conn))
            {
                cmd.Parameters.AddWithValue("@s", symbol);
                cmd.Parameters.AddWithValue("@d", day);
                cmd.Parameters.AddWithValue("@o", close - 1);
                cmd.Parameters.AddWithValue("@h", close + 1);
                cmd.Parameters.AddWithValue("@l", close - 2);
                cmd.Parameters.AddWithValue("@c", close);
                cmd.Parameters.AddWithValue("@v", close * 1000);
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch { }
        }
    }

    [Collection("BelbeNixCore")]
    public class BullStoreTests : IClassFixture<BullStoreFixture>
    {
        public BullStoreTests(BullStoreFixture store)
        {
            DButils.DB_Directory = store.Folder;
            // BullStore keeps the last store's availability until another store name is asked.
            BullStore.DatabaseAvailable("OTHER.X");
        }

        static SmartIntervalRequest Daily(string symbol, Period period, ArrayList bars, ArrayList fails)
        {
            SmartIntervalRequest rq = new SmartIntervalRequest();
            rq.RunAsync = false;
            rq.Symbol = symbol;
            rq.Period = period;
            rq.NewIntervalData += (s, e) => bars.AddRange(e.IntervalCollection);
            rq.Fail += (s, e) => fails.Add(e);
            return rq;
        }

        [Fact]
        public void DailyBarsOfASecurityComeFromTheStore()
        {
            ArrayList bars = new ArrayList(), fails = new ArrayList();
            bool complete = false;
            SmartIntervalRequest rq = Daily("BHP", Period.Day1, bars, fails);
            rq.SnapshotComplete += (s, e) => complete = true;
            rq.Start();

            Assert.Empty(fails);
            Assert.True(complete);
            Assert.Equal(10, bars.Count);
            Interval first = (Interval)bars[0], last = (Interval)bars[9];
            Assert.Equal(BullStoreFixture.FirstDay, first.StartTime);
            Assert.Equal(41m, first.Close);
            Assert.Equal(new DateTime(2024, 3, 15), last.StartTime);
            Assert.Equal(50m, last.Close);
            Assert.Equal(51m, last.High);
        }

        // A corrected bar for the first day takes the place of the stored one.
        [Fact]
        public void ACorrectedBarForTheFirstDayReplacesIt()
        {
            ArrayList bars = new ArrayList(), fails = new ArrayList();
            Daily("BHP", Period.Day1, bars, fails).Start();
            IntervalCollection ic = new IntervalCollection("BHP", Period.Day1);
            ic.AddRange(bars);

            DateTime day = BullStoreFixture.FirstDay;
            ic.Add(new Interval(day, day.AddDays(1), 40m, 43m, 39m, 42m, 1200, 50400m, 12, 0));

            Assert.Equal(10, ic.Count);
            Assert.Equal(42m, ic[0].Close);
            Assert.Equal(day.AddDays(1), ic[1].StartTime);
        }

        [Fact]
        public void WeeklyBarsAreTheDailyBarsConverted()
        {
            ArrayList bars = new ArrayList(), fails = new ArrayList();
            Daily("CBA", Period.Week1, bars, fails).Start();

            Assert.Empty(fails);
            Assert.Equal(2, bars.Count);
            Interval week1 = (Interval)bars[0], week2 = (Interval)bars[1];
            Assert.Equal(100m, week1.Open);
            Assert.Equal(105m, week1.Close);
            Assert.Equal(110m, week2.Close);
            Assert.Equal(104m, week2.Low);
        }

        // Dot-decimal prices in a CSV file read the same on a machine whose culture uses a comma.
        [Fact]
        public void CsvPricesReadTheSameUnderACommaDecimalCulture()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, "BHP,20240304,40.5,41.25,39.75,41.1,1000\n");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                CsvIntervalRequest rq = new CsvIntervalRequest();
                rq.RunAsync = false;
                rq.Path = path;
                rq.Period = Period.Day1;
                ArrayList bars = new ArrayList(), fails = new ArrayList();
                rq.NewIntervalData += (s, e) => bars.AddRange(e.IntervalCollection);
                rq.Fail += (s, e) => fails.Add(e);
                rq.Start();

                Assert.Empty(fails);
                Interval bar = (Interval)Assert.Single(bars);
                Assert.Equal(40.5m, bar.Open);
                Assert.Equal(41.1m, bar.Close);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        /// <summary>
        /// Minute rows (time, price) as the downloader keeps them in BC_Intraday, read back as bars
        /// of the period.
        /// </summary>
        static ArrayList MinuteBars(Period period, params object[] rows)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BC_Intraday")))
            {
                conn.Open();
                new SQLiteCommand("DROP TABLE IF EXISTS [Hist_Minute]; CREATE TABLE [Hist_Minute] ([Symbol] TEXT NOT NULL, [Date] DATETIME NOT NULL, [Open] NUMERIC, [High] NUMERIC, [Low] NUMERIC, [Close] NUMERIC, [Volume] NUMERIC, [Value] NUMERIC, [Trades] NUMERIC, PRIMARY KEY ([Symbol], [Date]))", conn).ExecuteNonQuery();
                for (int i = 0; i < rows.Length; i += 2)
                {
                    SQLiteCommand cmd = new SQLiteCommand("INSERT INTO Hist_Minute VALUES ('BHP', @d, @p, @p, @p, @p, 100, 1000, 1)", conn);
                    cmd.Parameters.AddWithValue("@d", rows[i]);
                    cmd.Parameters.AddWithValue("@p", rows[i + 1]);
                    cmd.ExecuteNonQuery();
                }
            }
            using (SQLiteConnection conn = new SQLiteConnection(DButils.DataSource(false, "BullCache")))
            {
                conn.Open();
                new SQLiteCommand(DButils.TableSchema("BullCache", "Cache_Intervals"), conn).ExecuteNonQuery();
            }
            CacheIntervalRequest rq = new CacheIntervalRequest();
            rq.RunAsync = false;
            rq.Symbol = "BHP";
            rq.Period = period;
            ArrayList bars = new ArrayList(), fails = new ArrayList();
            rq.NewIntervalData += (s, e) => bars.AddRange(e.IntervalCollection);
            rq.Fail += (s, e) => fails.Add(e);
            rq.Start();
            Assert.Empty(fails);
            return bars;
        }

        // Each day's last minute row, at the 16:00 close, ends that day's last bar.
        [Fact]
        public void MinuteRowsAtTheCloseEndTheirDaysLastBar()
        {
            ArrayList bars = MinuteBars(Period.Minute5, new DateTime(2024, 3, 14, 10, 0, 0), 40.1m, new DateTime(2024, 3, 14, 16, 0, 0), 40.2m,
                new DateTime(2024, 3, 15, 10, 0, 0), 41.1m, new DateTime(2024, 3, 15, 16, 0, 0), 41.2m);

            Assert.Equal(144, bars.Count);
            Interval close14 = (Interval)bars[71], open15 = (Interval)bars[72], close15 = (Interval)bars[143];
            Assert.Equal(new DateTime(2024, 3, 14, 16, 0, 0), close14.EndTime);
            Assert.Equal(40.2m, close14.Close);
            Assert.Equal(41.1m, open15.Open);
            Assert.Equal(41.2m, close15.Close);
        }

        // A 5 minutes with no trades, before a row at its end, is a flat bar at the last close.
        [Fact]
        public void AQuietSlotBeforeARowAtItsEndIsFlatAtTheLastClose()
        {
            ArrayList bars = MinuteBars(Period.Minute5, new DateTime(2024, 3, 15, 10, 0, 0), 40.1m, new DateTime(2024, 3, 15, 10, 10, 0), 40.3m);

            Interval quiet = (Interval)bars[1];
            Assert.Equal(new DateTime(2024, 3, 15, 10, 5, 0), quiet.StartTime);
            Assert.Equal(40.1m, quiet.Open);
            Assert.Equal(40.1m, quiet.Low);
            Assert.Equal(40.1m, quiet.Close);
            Assert.Equal(0UL, quiet.Volume);
        }

        [Fact]
        public void AMissingSymbolFailsForThatSymbol()
        {
            ArrayList bars = new ArrayList(), fails = new ArrayList();
            Daily("NOPE", Period.Day1, bars, fails).Start();

            Assert.Empty(bars);
            SymbolFailEventArgs fail = Assert.IsType<SymbolFailEventArgs>(Assert.Single(fails));
            Assert.Equal("NOPE", fail.Symbol);
        }

        static Hashtable MarketBars(IList securities, DateTime maxDate, int maxRecords, Period period)
        {
            BullStoreMarketIntervalRequest rq = new BullStoreMarketIntervalRequest();
            rq.MaxDate = maxDate;
            rq.MaxRecords = maxRecords;
            rq.Period = period;
            rq.Securities = securities;
            ArrayList collections = new ArrayList(), fails = new ArrayList();
            ManualResetEvent done = new ManualResetEvent(false);
            rq.NewMarketIntervalData += (s, e) => { lock (collections) collections.AddRange(e.Intervals); };
            rq.Fail += (s, e) => { fails.Add(e); done.Set(); };
            rq.SnapshotComplete += (s, e) => done.Set();
            rq.Start();

            Assert.True(done.WaitOne(20000));
            Assert.Empty(fails);
            Hashtable bySymbol = new Hashtable();
            foreach (IntervalCollection ic in collections)
                bySymbol[ic.Symbol] = ic;
            return bySymbol;
        }

        [Fact]
        public void AMarketWideDayHasOneBarPerSecurity()
        {
            DateTime day = new DateTime(2024, 3, 12);
            Hashtable bySymbol = MarketBars(new ArrayList { new SymbolSecurity("BHP"), new SymbolSecurity("CBA") }, day, 1, Period.Day1);

            Assert.Equal(2, bySymbol.Count);
            foreach (IntervalCollection ic in bySymbol.Values)
            {
                Interval bar = (Interval)Assert.Single(ic);
                Assert.Equal(day, bar.StartTime);
                Assert.Equal(ic.Symbol == "BHP" ? 47m : 107m, bar.Close);
            }
        }

        // Each security gets its own last bars, though NAB's end a week before the others'.
        [Fact]
        public void ASecurityWhoseBarsEndEarlierStillGetsItsLastBars()
        {
            Hashtable bySymbol = MarketBars(new ArrayList { new SymbolSecurity("BHP"), new SymbolSecurity("CBA"), new SymbolSecurity("NAB") },
                new DateTime(2024, 3, 15), 3, Period.Day1);

            IntervalCollection nab = (IntervalCollection)bySymbol["NAB"], bhp = (IntervalCollection)bySymbol["BHP"];
            Assert.NotNull(nab);
            Assert.Equal(3, nab.Count);
            Assert.Equal(new DateTime(2024, 3, 8), nab[2].StartTime);
            Assert.Equal(35m, nab[2].Close);
            Assert.Equal(3, bhp.Count);
            Assert.Equal(new DateTime(2024, 3, 15), bhp[2].StartTime);
        }

        // With no security list every security in the store is loaded.
        [Fact]
        public void AMarketWideDayWithNoSecurityListHasEverySecurity()
        {
            Hashtable bySymbol = MarketBars(null, new DateTime(2024, 3, 12), 1, Period.Day1);

            Assert.Equal(3, bySymbol.Count);
            Assert.Equal(47m, ((IntervalCollection)bySymbol["BHP"])[0].Close);
            Assert.Equal(new DateTime(2024, 3, 8), ((IntervalCollection)bySymbol["NAB"])[0].StartTime);
        }

        // Minute bars too: with no security list every security in the store is requested.
        [Fact]
        public void AMarketWideMinuteRequestWithNoSecurityListHasTheStoresSecurities()
        {
            ArrayList bars = MinuteBars(Period.Minute5, new DateTime(2024, 3, 15, 10, 0, 0), 40.1m, new DateTime(2024, 3, 15, 10, 10, 0), 40.3m);

            Hashtable bySymbol = MarketBars(null, DateTime.MaxValue, int.MaxValue, Period.Minute5);

            IntervalCollection bhp = (IntervalCollection)bySymbol["BHP"];
            Assert.NotNull(bhp);
            Assert.Equal(bars.Count, bhp.Count);
            Assert.Equal(40.1m, bhp[0].Open);
        }

        [Fact]
        public void AMarketWideEstimateCountsTheSecuritiesWithBars()
        {
            BullStoreMarketIntervalRequest rq = new BullStoreMarketIntervalRequest();
            rq.MaxDate = new DateTime(2024, 3, 12);
            rq.MaxRecords = 1;

            Assert.Equal(2, rq.EstimateResultSize());
        }
    }
}
