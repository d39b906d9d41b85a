/*
 * Loads one symbol's data from a preset or looked-up location; intraday periods are refused.
 * Without a preset SymbolRef, RunRequest needs a data path, returns without raising any event if
 * the shared symbol index is not ready, and otherwise takes the location from the index and
 * renames the request to the symbol found. It then reads the data, raises it and completes. A
 * failure whose reason contains "dir" is retried after two seconds, up to five times; any other
 * failure, or the sixth such failure, goes to OnFail.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.Interval;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Summary description for SearchingIntervalRequest.
	/// </summary>
	public class SearchingIntervalRequest : IntervalRequest {
		private MSSymbolRef     _symbolRef = null;

		public SearchingIntervalRequest() {}

		public SearchingIntervalRequest(BelbeNix.BullSignal.Interval.IntervalRequest rq) : base(rq) {
		}

		public MSSymbolRef SymbolRef {
			get {
				// Reading the property hands the reference out once and clears it, so a later read
				// returns null.
				MSSymbolRef r = _symbolRef;
				_symbolRef = null;
				return r;
			}
			set {
				_symbolRef = value;
			}
		}

		protected override void RunRequest() {
			try {
				Helpers.InitMetaStock();

				if (PeriodInfo.IsIntraDay(Period)) {
					throw new InvalidOperationException("Can't convert Metastock data to Intraday.");
				}

				if (_symbolRef == null) {
					if (Preferences.MetaStockPath == "" || Preferences.MetaStockPath == null) {
						throw new MetaStockException("MetaStock database path hasn't been set.");
					}
					if (!SymbolIndex.SharedIndex.CheckReady()) {
						return;
					}

					_symbolRef = SymbolIndex.SharedIndex.GetLocation(Symbol, Period);
					ChangeSymbol(_symbolRef.Symbol);
				}

				if (!Directory.Exists(_symbolRef.Path)) {
					throw new MetaStockException("MetaStock Directory doesn't exist.");
				}

				IntervalCollection out_ = _symbolRef.GetData(MinDate, MaxDate, MaxRecords, Period);
				errorCount = 0;
				OnNewIntervalData(new NewIntervalDataEventArgs(out_));
				OnSnapshotComplete(EventArgs.Empty);
			}
			catch (Exception e) {
				ExceptionFailEventArgs ea = new ExceptionFailEventArgs(e);
				if (ea.Reason.ToLower().IndexOf("dir") > -1 && errorCount < 5) {
					errorCount++;
					Thread.Sleep(2000);
					RunRequest();
				}
				else {
					OnFail(ea);
				}
			}

		}

		public int errorCount = 0;

	}
}
