/*
 * Loads interval data for many securities, either from a given security list or from every
 * security found by walking a folder tree; intraday periods are rejected. RunRequest picks
 * ScanSecurities or ScanFolder, and both hand each record to ProcessSecurity, which starts a Task
 * asynchronously and counts it in _outstanding. Each Task reads raw data, converts it to the
 * requested period, keeps the last MaxRecords intervals and raises the new-data event through
 * CallOnNewIntervalData. It then decrements the count and sets _done when the count reaches zero.
 * A folder's id is closed only after WaitForSecuritiesInCurrentFolder sees no outstanding tasks or
 * a cancel.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using BelbeNix.Data;
using BelbeNix.BullSignal;
using BelbeNix.BullSignal.MarketInterval;
using BelbeNix.BullSignal.Interval;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Summary description for MSMarketIntervalRequest.
	/// </summary>
	public class MSMarketIntervalRequest : MarketIntervalRequest {
		private const int UserIdAlreadyInDir = (int)Errors.MSFL_ERR_USER_ID_ALREADY_IN_DIR;
		private const int EndOfList = (int)Messages.MSFL_MSG_LAST_SECURITY_IN_DIR;
		/// <summary>
		/// Symbol index lookups always use the daily period, whatever period the request asks for.
		/// </summary>
		private const int DailyPeriod = (int)Period.Day1;

		private string				m_szRootPath;

		/// <summary>
		/// Counts tasks that have started but not finished, and is changed only under lock(this).
		/// </summary>
		private int					_outstanding;
		/// <summary>
		/// This event is signalled when the count reaches zero or on cancel. It exists only while
		/// RunRequest runs.
		/// </summary>
		private AutoResetEvent		_done;
		/// <summary>
		/// Created on first need in GetSymbolRef. The shared index is reused when RootPath is null
		/// or equals the shared index's root.
		/// </summary>
		private SymbolIndex			_index;

		public string RootPath {
			get { return m_szRootPath; }
			set {
				CheckNotStarted("MetaStockPath");
				m_szRootPath = value; 
			}
		}
		
		public MSMarketIntervalRequest() {
			m_szRootPath = Preferences.MetaStockPath;
		}

		protected override void RunRequest() {
			if (PeriodInfo.IsIntraDay(Period)) {
				throw new BullSignalException("Intraday market requests are not supported by the Metastock loader.");
			}
			// Scanning a folder needs a root path, so with no securities a null or empty path is
			// rejected.
			if (Securities.Count == 0) {
				if (m_szRootPath == "" || m_szRootPath == null) {
					throw new MetaStockException("Either securities or scan folder must be specified.");
				}
			}

			if (Cancelled) return;
			// The event starts signalled, and ProcessSecurity resets it for each new task.
			_done = new AutoResetEvent(true);
			try {
				Helpers.InitMetaStock();
						if (Securities.Count > 0) {
							ScanSecurities();
						}
						else {
							ScanFolder(m_szRootPath);
						}
						OnSnapshotComplete(EventArgs.Empty);
			} 
			finally {
				// Clearing the event makes Cancel skip setting it once the run is over.
				_done = null;
			}
		}

		/// <summary>
		/// Orders securities by the folder path of their symbol reference, so ScanSecurities
		/// handles each folder's securities together. A failed lookup compares as a null path,
		/// which String.Compare sorts before any non-null path.
		/// </summary>
		private class SecurityComparer: IComparer {
			private MSMarketIntervalRequest _rq;
			public SecurityComparer(MSMarketIntervalRequest rq) {
				_rq = rq;
			}
			public int Compare(object x, object y) {
				ISecurity a = x as ISecurity;
				ISecurity b = y as ISecurity;
				MSSymbolRef as_;
				MSSymbolRef bs;
				try {
					as_ = (a == null) ? null : _rq.GetSymbolRef(a);
				}
				catch {
					as_ = null;
				}
				try {
					bs = (b == null) ? null : _rq.GetSymbolRef(b);
				}
				catch {
					bs = null;
				}
				return String.Compare(as_ == null ? null : as_.Path, bs == null ? null : bs.Path);
			}
		}

		private MSSymbolRef GetSymbolRef(ISecurity security) {
			// Securities that carry their own symbol reference skip the index lookup.
			if (security is IMSSecurity) {
				return ((IMSSecurity)security).SymbolRef;
			}
			if (_index == null) {
				if (RootPath == null || RootPath == SymbolIndex.SharedIndex.RootPath) {
					_index = SymbolIndex.SharedIndex;
				}
				else {
					_index = new SymbolIndex(RootPath);
				}
			}
			return _index.GetLocation(security.Symbol, (Period)DailyPeriod);
		}

		private void ScanFolder(string path) {
			sbyte id;
			try {
				foreach (string subdir in Directory.GetDirectories(path)) {
					// Subfolders are scanned depth first, before this folder's own records. A
					// failure while listing them is ignored, and this folder is still scanned.
					ScanFolder(subdir);
					if (Cancelled) return;
				}
			}
			catch {
			}

			_done.Set();
			id = 0;
			try {
				int r;
				r = MSFL1.OpenDirectory(path, out id, OpenDirFlags.MSFL_DIR_NO_FLAGS);
				if (r == UserIdAlreadyInDir) {
					r = MSFL1.OpenDirectory(path, out id, OpenDirFlags.MSFL_DIR_FORCE_USER_IN);
				}
				// Records are read only when the open returns exactly 0; any id obtained is still
				// closed in the finally.
				if (r == 0) {
					MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
					r = MSFL1.GetFirstSecurityInfo(id, ref secInfo);
					while (r >= 0) {
						ProcessSecurity(new SymbolSecurity(secInfo.szSymbol),
							path, ref secInfo);
						// EndOfList is checked after processing, so the last security is loaded
						// too.
						if (r == EndOfList) break;
						r = MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
						if (Cancelled) break;
					}
				}
				// This folder's tasks must finish before the finally block closes its id.
				WaitForSecuritiesInCurrentFolder();
			}
			catch {
			}
			finally {
				if (id != 0) {
					try {
						MSFL1.CloseDirectory(id);
					}
					catch {
					}
				}
			}
		}

		private void ScanSecurities() {
			// Adapter wraps the Securities list, so the sort reorders that list in place.
			ArrayList secs = ArrayList.Adapter(Securities);
			secs.Sort(new SecurityComparer(this));
			string curPath = null;
			sbyte dirId = 0;
			try {
				foreach (ISecurity security in secs) {
					MSSymbolRef symRef;
					try {
						symRef = GetSymbolRef(security);
					}
					catch {
						continue;
					}

					// When the path changes, the previous folder's tasks are awaited and its id is
					// closed before the new folder is opened.
					if (curPath != symRef.Path) {
						if (curPath != null) {
							WaitForSecuritiesInCurrentFolder();
							try {
								MSFL1.CloseDirectory(dirId);
							}
							catch {
							}
						}
						curPath = symRef.Path;
						dirId = 0;
						int r = MSFL1.OpenDirectory(curPath, out dirId, OpenDirFlags.MSFL_DIR_NO_FLAGS);
						if (r == UserIdAlreadyInDir) {
							r = MSFL1.OpenDirectory(curPath, out dirId, OpenDirFlags.MSFL_DIR_FORCE_USER_IN);
						}
					}

					try {
						MSFLSecurityInfo secInfo = symRef.SecInfo;
						// A handle is requested from the stored security info and the open folder
						// id. A negative code or a zero handle skips the security.
						MSFLSecurityIdentifier secId = Helpers.MakeSecID(secInfo, dirId);
						int r = MSFL1.GetSecurityHandle(ref secId, ref secInfo.hSecurity);
						if (r < 0) throw new MetaStockApiException(r);
						if (secInfo.hSecurity != IntPtr.Zero) {
							ProcessSecurity(security, curPath, ref secInfo);
						}
					}
					catch {
					}
				}
				// Waits for the last folder's tasks, after which the finally block closes its id.
				WaitForSecuritiesInCurrentFolder();
			}
			finally {
				if (dirId != 0) {
					try {
						MSFL1.CloseDirectory(dirId);
					}
					catch {
					}
				}
			}
		}

		private void WaitForSecuritiesInCurrentFolder() {
			while (true) {
				lock (this) {
					// The count is read under the lock, but the wait happens outside it, so tasks
					// can take the lock to decrement.
					if (_outstanding == 0 || Cancelled) break;
				}
				_done.WaitOne();
			}
		}

		public class Task {
			public string path;
			public ISecurity security;
			public MSFLSecurityInfo secInfo;
			public MSMarketIntervalRequest rq;
			public void Run() {
				try {
					// The record count passed to GetRawData is derived from the stored period, the
					// requested period and MaxRecords.
					int count = InterdayIntervalRequest.ConvertRecordCount(secInfo.Period, rq.Period, rq.MaxRecords);

					IList list;
					Helpers.GetRawData(secInfo.hSecurity, out list, out secInfo, rq.MinDate, rq.MaxDate, count);
					if (list == null) throw new MetaStockException();
					IntervalCollection l = Helpers.CreateIntervalCollection(secInfo, list);
					l.Security = security;
					l = IntervalCollection.ConvertPeriod(l, rq.Period, rq.RollingPeriod, false);
					// Removes intervals from the front to keep the last MaxRecords. For example,
					// 300 intervals with MaxRecords 250 drops the first 50.
					if (l.Count > rq.MaxRecords) {
						l.RemoveRange(0, l.Count - rq.MaxRecords);
					}

					ArrayList out_ = new ArrayList();
					out_.Add(l);
					if (!rq.Cancelled) {
						rq.CallOnNewIntervalData(new NewMarketIntervalDataEventArgs(out_));
					}
				}
				catch (Exception) {
				}
				finally {
					// Any failure drops this security silently, but this block still decrements
					// the count so waiters are released.
					lock (rq) {
						rq._outstanding--;
						if (rq._outstanding == 0) {
							rq._done.Set();
						}
					}
				}
			}
		}

		public override void Cancel() {
			base.Cancel();
			lock (this) {
				try {
					// _done is null outside RunRequest, so a waiting scan is woken only while a
					// run is active, and it then sees Cancelled.
					if (_done != null) {
						_done.Set();
					}
					return;
				}
				catch (NullReferenceException) {
					return;
				}
			}
		}

		public override int EstimateResultSize() {
			if (Securities.Count > 0) {
				return Securities.Count;
			}
			// Without a security list, a size is known only when the shared index covers the same
			// root path; otherwise this throws.
			if (SymbolIndex.SharedIndex != null && SymbolIndex.SharedIndex.RootPath == RootPath) {
				return SymbolIndex.SharedIndex.Count;
			}
			throw new UnsupportedServiceException();
		}

		public void CallOnNewIntervalData(NewMarketIntervalDataEventArgs ea) {
			OnNewIntervalData(ea);
		}

		private void ProcessSecurity(ISecurity security, string path, ref MSFLSecurityInfo secInfo) {
			Task task = new Task();
			task.path = path;
			task.secInfo = secInfo;
			task.security = security;
			task.rq = this;
			// A cancelled request starts no task. Otherwise the count rises and _done is reset, so
			// a waiter blocks until the event is set again.
			lock (this) {
				if (Cancelled) return;
				_outstanding++;
				_done.Reset();
			}
			// The delegate's BeginInvoke runs the task asynchronously.
			new MethodInvoker(task.Run).BeginInvoke(null, new object());
			// Once 23 or more tasks are outstanding, the caller blocks on _done before queueing
			// more.
			if (_outstanding >= 23) {
				_done.WaitOne();
			}
		}

		private void ThreadRun() {
		}
	}
}
