/*
 * Reads a price file line by line into a daily IntervalCollection, splitting each line on
 * Separator. It keeps only lines with exactly seven fields whose second field is not the header
 * text Date. Fields are taken in order as symbol, date, open, high, low, close and volume, and any
 * parse error throws out of LoadData.
 */
using System;
using System.Globalization;
using System.IO;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.Interval
{
	using Interval = BelbeNix.Data.Interval;

	/// <summary>
	/// A parser for CSV files.
	/// </summary>
	public class CsvParser
	{
        private string _fileName;
        public bool SkipFirstRow
        {
            get { return _skipFirstRow; }
            set { _skipFirstRow = false; }
        }
        private bool _skipFirstRow;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public char Separator
        {
            get { return _separator; }
            set { _separator = value; }
        }
        private char _separator = ',';

        public IntervalCollection LoadData()
        {
            IntervalCollection ic = new IntervalCollection();
            using (StreamReader reader = File.OpenText(FileName))
            {
            if (_skipFirstRow)
            {
                reader.ReadLine();
            }
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] tokens = line.Split(Separator);
                if (tokens.Length == 7 && tokens[1] != "Date")
                {
                    Interval i = new Interval();
                    string dateString = tokens[1];
                    // An eight-character date is read as yyyyMMdd, a six-character one as yyMMdd,
                    // and anything else by DateTime.Parse in the current culture.
                    if (dateString.Length == 8)
                    {
                        i.StartTime = new DateTime(
                            int.Parse(dateString.Substring(0, 4)),
                            int.Parse(dateString.Substring(4, 2)),
                            int.Parse(dateString.Substring(6, 2)));
                    }
                    else if (dateString.Length == 6)
                    {
                        // Two-digit years above 50 fall in the 1900s and the rest in the 2000s:
                        // 990105 gives 1999-01-05, and 500105 gives 2050-01-05.
                        int twoDigitYear = int.Parse(dateString.Substring(0, 2));
                        i.StartTime = new DateTime(
                            (twoDigitYear > 50) ? 1900 + twoDigitYear : 2000 + twoDigitYear,
                            int.Parse(dateString.Substring(2, 2)),
                            int.Parse(dateString.Substring(4, 2)));
                    }
                    else
                    {
                        i.StartTime = System.DateTime.Parse(tokens[1]);
                    }
                    // Each daily bar is a single instant, with its end time equal to its start
                    // time.
                    i.EndTime = i.StartTime;
                    i.Open = decimal.Parse(tokens[2], CultureInfo.InvariantCulture);
                    i.High = decimal.Parse(tokens[3], CultureInfo.InvariantCulture);
                    i.Low = decimal.Parse(tokens[4], CultureInfo.InvariantCulture);
                    i.Close = decimal.Parse(tokens[5], CultureInfo.InvariantCulture);
                    i.Volume = ulong.Parse(tokens[6]);
                    // Every kept row overwrites the collection's symbol, so the last row's symbol
                    // wins.
                    ic.Symbol = tokens[0];
                    ic.Add(i);
                }
            }
            }
            // The period is set to Day whatever the dates in the file are.
            ic.Period = Period.Day;
            return ic;
        }
    }
}
