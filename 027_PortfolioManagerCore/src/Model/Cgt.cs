/*
 * Summarizes a portfolio's tax report for a date range into eight fixed buckets: four tax rules,
 * each split into short and long positions. GetCGTs builds every bucket first, so a rule with no
 * trades still appears with zero totals. It then adds each row from Tax.GetTaxReport into its
 * bucket. Finally it emits the buckets in rule order, Short before Long for each rule.
 */
namespace PortfolioManager.Core.Model {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data.SQLite;

	public class Cgt {
		public string TaxRule;
		public TRANSACTION_POSITION Position;
		public int Trades;
		public int Quantity;
		public decimal EntryValue;
		public decimal ExitValue;
		public decimal Profit;
		public decimal TaxableAmount;
		public decimal Gst;

		public static Collection<Cgt> GetCGTs(int portfolioid, DateTime startDate, DateTime endDate) {
			var list = new Collection<Cgt>();

			var taxRules = new[] {
				"Made a Loss",
				"12 Month Rule",
				"50% Rule",
				"Other",
			};

			var cgts = new Dictionary<string, Cgt[]>();
			foreach (var taxRule in taxRules) {
				cgts[taxRule] = new[] {
					new Cgt(),
					new Cgt(),
				};

				var cgt = cgts[taxRule];
				for (var i = 0; i <= 1; i++) {
					cgt[i].TaxRule = taxRule;
					cgt[i].Position = (i == 1 ? TRANSACTION_POSITION.Long : TRANSACTION_POSITION.Short);
				}
			}

			var taxes =Tax.GetTaxReport(portfolioid, startDate, endDate);
			foreach(var tax in taxes) {
				// Slot 0 is Short and slot 1 is Long, matching how the buckets were labelled
				// above; any position other than Long falls into slot 0.
				var pos = 0;
				// A row whose TaxRule is not one of the four names throws KeyNotFoundException.
				var cgt = cgts[tax.TaxRule];

				if(tax.Position==TRANSACTION_POSITION.Long) {
					pos = 1;
				}

				cgt[pos].Trades++;
				cgt[pos].Quantity += tax.ExitQuantity;
				cgt[pos].EntryValue += tax.EntryValue;
				cgt[pos].ExitValue += tax.ExitValue;
				cgt[pos].Gst += tax.Gst;
				cgt[pos].Profit += tax.Profit;
				cgt[pos].TaxableAmount += tax.TaxableAmount;
			}

			foreach(var taxRule in taxRules) {
				var cgt = cgts[taxRule];

				list.Add(cgt[0]);
				list.Add(cgt[1]);
			}

			return list;
		}
	}
}
