/*
 * Holds the state of one formula run: the primary symbol data, the currently active range and
 * shared caches. PushActiveSymbol and PopActiveSymbol switch the active range between symbols, and
 * the first push records the primary symbol. Every other symbol is loaded once, aligned bar by bar
 * to the primary range and cached together with any load failure. Dispose releases the primary
 * data and every cached range.
 */
using System;
using System.Collections;

using BelbeNix.Data;

namespace BelbeNix.BullScript {
	public class Context : IDisposable {
		private SymbolData _primaryRange;
		private SymbolData _rangeWithOutZeroValue;
		private SymbolData _activeRange;

		// Dispose when done executing
		public void Dispose() {
			if (_primaryRange != null) {
				_primaryRange.Dispose();
				_primaryRange = null;
			}
			if (_cachedRanges != null) {
				foreach (object obj in _cachedRanges.Values)
					if (obj is IDisposable)
						((IDisposable)obj).Dispose();
				_cachedRanges.Clear();
			}
		}

		public SymbolData RangeWithoutZeroValue {
			get { return _rangeWithOutZeroValue; }
			set { _rangeWithOutZeroValue = value; }
		}

		public SymbolData PrimaryRange {
			get { return _primaryRange; }
			set {
				_primaryRange = value;
				// Setting the primary range also makes it active, resetting any symbol switch.
				_activeRange = value;
			}
		}

		public SymbolData Range {
			get { return _activeRange;}
		}

		/// <summary>
		/// MemberwiseClone copies field references only, so copies share the symbol data, caches
		/// and symbol stack.
		/// </summary>
		public Context ShallowCopy() {
			return (Context) this.MemberwiseClone();
		}

		public IDictionary SecurityData {
			get { return Range.Intervals.SecurityData; }
		}

		private Stack _symbolStack = null;
		private Hashtable _cachedRanges = null;
		public ISymbolProvider SymbolProvider = null;
		public IBullScriptCache Cache = null;
		public Hashtable VariableValueCache = null;
		public Hashtable UserArguments = null;
		public Formula PrimaryFormula = null;

		public void PushActiveSymbol(string newSymbol) {
			if (_symbolStack == null) {
				_symbolStack = new Stack();
				_symbolStack.Push(_primaryRange.Intervals.Symbol);
				_cachedRanges = new Hashtable();
				_cachedRanges.Add(_primaryRange.Intervals.Symbol, _primaryRange);
			}
			// Pushing the symbol already active only records the nesting, so the matching pop
			// finds the same symbol and does not switch.
			string thisSym = (string)_symbolStack.Peek();
			if (thisSym != newSymbol)
				ChangeSymbol(newSymbol);
			_symbolStack.Push(newSymbol);
		}

		public void PopActiveSymbol() {
			// The bottom entry is the primary symbol and is never popped; extra pops are ignored.
			if (_symbolStack == null || _symbolStack.Count <= 1)
				return;
			string oldSym = (string)_symbolStack.Pop();
			string thisSym = (string)_symbolStack.Peek();
			if (oldSym != thisSym)
				ChangeSymbol(thisSym);
		}

		private void ChangeSymbol(string symbol) {
			// An exception cached from an earlier failed load is rethrown wrapped, without
			// retrying the load.
			if (_cachedRanges.Contains(symbol)) {
				object o = _cachedRanges[symbol];

				if (o is Exception) {
					Exception e = (Exception)o;
					throw new ApplicationException(e.Message, e);
				} else {
					SymbolData sd = (SymbolData)o;
					if (sd == null)
						throw new ApplicationException("Could not load symbol " + symbol + ".");
					_activeRange = sd;
				}
			} else {
				IntervalCollection primaryRange = _primaryRange.Intervals;
				IntervalCollection intervals = null;

				try {
					intervals = SymbolProvider.LoadSymbol(symbol);
					if (intervals == null)
						throw new ApplicationException("Could not load symbol " + symbol + ".");
				} catch (Exception e) {
					_cachedRanges.Add(symbol, e);
					throw new ApplicationException(e.Message, e);
				}
				// Each step of the loops below adds exactly one bar per primary bar, so the
				// aligned series matches the primary range in length.
				IntervalCollection ric = new IntervalCollection(intervals, true);
				ric.Capacity = primaryRange.Count;

				// Starts at zero, so unmatched primary bars get a zero close until an earlier bar
				// of the other series has been passed.
				decimal close = 0m;

				// Advance to the start of the desired range
				int rci = 0, ii = 0;
				if (primaryRange.Count > 0  &&  intervals.Count > 0) {
					// Starts one position before the index IndexOrNextOf returns for the primary's
					// first start time, clamped to 0, so that earlier bar can set the fill close.
					ii = intervals.IndexOrNextOf(primaryRange[0].StartTime) - 1;
					if (ii < 0) ii = 0;
				}

				// Stops when the other series runs out; primary bars after its last bar are filled
				// below.
				while (rci < primaryRange.Count  &&  ii < intervals.Count) {
					DateTime time = intervals[ii].StartTime;
					DateTime rTime = primaryRange[rci].StartTime;
					// A matching time copies the other bar; an earlier bar only updates the fill
					// close; an unmatched primary bar gets a flat bar. With primary 10:00 and
					// other bars at 9:00 and 11:00, the 9:00 close fills a flat 10:00 bar.
					if (time == rTime) {
						ric.Add(intervals[ii]);
						++ii;
						++rci;
					} else if (time < rTime) {
						close = intervals[ii].Close;
						++ii;
					} else if (time > rTime) {
						ric.Add(new Interval(primaryRange[rci].StartTime, primaryRange[rci].EndTime, close));
						++rci;
					}
				}

				// Primary bars after the other series' last bar get a flat bar at its last close.
				if (intervals.Count > 0) close = intervals[intervals.Count - 1].Close;
				while (rci < primaryRange.Count) {
					ric.Add(new Interval(primaryRange[rci].StartTime, primaryRange[rci].EndTime, close));
					++rci;
				}

				SymbolData sd = new SymbolData(ric);
				_cachedRanges.Add(symbol, sd);

				_activeRange = sd;
			}
		}
	}
}
