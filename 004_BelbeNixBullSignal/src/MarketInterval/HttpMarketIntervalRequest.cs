/*
 * Fetches daily market bars over HTTP, sending one request per calendar day from MinDate to
 * MaxDate and raising NewMarketIntervalData once per day with that day's parsed bars. Each
 * response line is comma-separated and becomes one SymbolInterval. Any exception, whether from the
 * request or from parsing, stops the loop and is reported as a single error event that carries its
 * message.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using BelbeNix.Data;

namespace BelbeNix.BullSignal.MarketInterval
{
	/// <summary>
	/// этот класс работает по протоколу http
	/// </summary>
	public class HttpMarketIntervalRequest : MarketIntervalRequest
	{
		public HttpMarketIntervalRequest()
		{
		}

		protected override void RunRequest()
		{
			// These checks sit outside the try, so an unsupported MaxRecords or Period throws
			// instead of being reported through the error event.
			if (MaxRecords != Int32.MaxValue) throw new BullSignalException("MaxRecords not supported by http request.");
			if ((int)Period != DailyPeriod) throw new BullSignalException("Only daily period is supported by http request.");
			try
			{
				// The loop steps by whole days, so a range of 1 to 3 March sends three requests,
				// each using the same day as both bounds.
				for (DateTime dt = MinDate; dt <= MaxDate; dt = dt.AddDays(1))
				{
					HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://test.example/remote/market_interval.asp?mindate=" + dt.ToString("yyyyMMdd") + "&maxdate=" + dt.ToString("yyyyMMdd"));
					req.Timeout = 300000;
					WebResponse resp = req.GetResponse();
					StreamReader strm = new StreamReader(resp.GetResponseStream(), Encoding.ASCII);
					string line = strm.ReadLine();
					IList list = new ArrayList();
					while (line != null)
					{
						SymbolInterval barData;
						string[] parts = line.Split(new char[] { ',' });
						// The second column fills both the date and time arguments, and prices are
						// parsed with the invariant culture.
						barData = new SymbolInterval(
							/*symbol*/parts[0], /*date*/DateTime.Parse(parts[1]), /*time*/DateTime.Parse(parts[1]),
							/*open*/Decimal.Parse(parts[2], CultureInfo.InvariantCulture), /*high*/Decimal.Parse(parts[3], CultureInfo.InvariantCulture), /*low*/Decimal.Parse(parts[4], CultureInfo.InvariantCulture), /*close*/Decimal.Parse(parts[5], CultureInfo.InvariantCulture),
							/*volume*/UInt64.Parse(parts[6]), /*spread*/Decimal.Parse(parts[7], CultureInfo.InvariantCulture), /*oi*/UInt32.Parse(parts[8]), /*mid*/0);
						list.Add(barData);
						line = strm.ReadLine();
					}
					resp.Close();
					// The batch is marked last when the next day would be past MaxDate. For
					// example, with MaxDate 3 March, the 3 March batch is the last one.
					OnNewIntervalData(new NewMarketIntervalDataEventArgs(list, dt, dt.AddDays(1) > this.MaxDate));
				}
			}
			catch (Exception exception)
			{
				OnNewIntervalData(new NewMarketIntervalDataEventArgs(exception.Message));
			}
		}

		public override void Cancel()
		{
			base.Cancel ();
		}

		public override int EstimateResultSize()
		{
			throw new UnsupportedServiceException();
		}
	}
}
