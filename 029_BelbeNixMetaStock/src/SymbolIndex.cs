using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.MetaStock.MSFL;
using BelbeNix.Utils;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Index of every security in the MetaStock folders under a root path, by symbol, built by
	/// reading each folder's securities.
	/// </summary>
	public class SymbolIndex {
		private static SymbolIndex _s_shared = null;

		private string _rootPath;
		private Hashtable _bySymbol = new Hashtable();
		private int _count = 0;
		private bool _ready = false;
		private bool _cancel = false;
		private DateTime _minDate = DateTime.MaxValue;
		private DateTime _maxDate = DateTime.MinValue;

		public event ProgressEventHandler ProgressChanged;

		public SymbolIndex(string rootPath) {
			_rootPath = rootPath;
		}

		/// <summary>
		/// The index of the MetaStock path set in Preferences, made again when the path changes.
		/// </summary>
		public static SymbolIndex SharedIndex {
			get {
				if (_s_shared == null || _s_shared.RootPath != Preferences.MetaStockPath) {
					_s_shared = new SymbolIndex(Preferences.MetaStockPath);
				}
				return _s_shared;
			}
		}

		public static void ClearSharedIndex() {
			_s_shared = null;
		}

		public string RootPath {
			get { return _rootPath; }
		}

		public int Count {
			get { return _count; }
		}

		public DateTime MinDate {
			get { return _minDate; }
		}

		public DateTime MaxDate {
			get { return _maxDate; }
		}

		/// <summary>
		/// Builds the index behind the progress dialog when it is not built yet; false when the
		/// build was cancelled.
		/// </summary>
		public bool CheckReady() {
			if (!_ready) {
				using (FrmSearchingProgress frm = new FrmSearchingProgress(this)) {
					frm.ShowDialog();
				}
			}
			return _ready;
		}

		public void CancelBuild() {
			_cancel = true;
		}

		public void RebuildIndexReal() {
			Helpers.InitMetaStock();
			_cancel = false;
			_ready = false;
			_bySymbol.Clear();
			_count = 0;
			ArrayList folders = new ArrayList();
			CollectFolders(_rootPath, folders);
			for (int i = 0; i < folders.Count && !_cancel; i++) {
				if (ProgressChanged != null) {
					ProgressChanged(this, new ProgressEventArgs(i, folders.Count, (string)folders[i]));
				}
				IndexFolder((string)folders[i]);
			}
			_ready = !_cancel;
		}

		private void CollectFolders(string path, ArrayList folders) {
			if (path == null || !Directory.Exists(path)) {
				return;
			}
			folders.Add(path);
			try {
				foreach (string sub in Directory.GetDirectories(path)) {
					CollectFolders(sub, folders);
				}
			}
			catch {
			}
		}

		private void IndexFolder(string path) {
			sbyte dirId = 0;
			try {
				dirId = Helpers.OpenDirectory(path, false);
				MSFLSecurityInfo secInfo = new MSFLSecurityInfo();
				secInfo.dwTotalSize = StructConsts.MSFL_SEC_INFO_SIZE;
				int r = MSFL1.GetFirstSecurityInfo(dirId, ref secInfo);
				while (r >= 0 && !_cancel) {
					Add(path, secInfo);
					if (r == (int)Messages.MSFL_MSG_LAST_SECURITY_IN_DIR) {
						break;
					}
					r = MSFL1.GetNextSecurityInfo(secInfo.hSecurity, ref secInfo);
				}
			}
			catch {
			}
			finally {
				Helpers.CloseDirectory(dirId);
			}
		}

		private void Add(string path, MSFLSecurityInfo secInfo) {
			MSSymbolRef r = new MSSymbolRef();
			r.Path = path;
			r.SecInfo = secInfo;
			string key = secInfo.szSymbol.ToUpper();
			ArrayList refs = (ArrayList)_bySymbol[key];
			if (refs == null) {
				refs = new ArrayList();
				_bySymbol[key] = refs;
			}
			refs.Add(r);
			_count++;
			if (secInfo.lFirstDate > 0) {
				DateTime first = DateTime.ParseExact(secInfo.lFirstDate.ToString(), "yyyyMMdd", null);
				DateTime last = DateTime.ParseExact(secInfo.lLastDate.ToString(), "yyyyMMdd", null);
				if (first < _minDate) _minDate = first;
				if (last > _maxDate) _maxDate = last;
			}
		}

		/// <summary>
		/// The location of the symbol, the one stored in the period asked for when there are
		/// several.
		/// </summary>
		public MSSymbolRef GetLocation(string symbol, Period period) {
			ArrayList refs = (ArrayList)_bySymbol[symbol.ToUpper()];
			if (refs == null || refs.Count == 0) {
				throw new MetaStockException("Symbol " + symbol + " was not found in the MetaStock folders.");
			}
			foreach (MSSymbolRef r in refs) {
				if (r.SecInfo.Period == period) {
					return r;
				}
			}
			return (MSSymbolRef)refs[0];
		}

		/// <summary>
		/// One entry a symbol: its MSSymbolRef, or an ArrayList of them when it is stored in
		/// several places.
		/// </summary>
		public ArrayList GetSecurityLocations() {
			ArrayList list = new ArrayList();
			foreach (ArrayList refs in _bySymbol.Values) {
				list.Add(refs.Count == 1 ? refs[0] : refs);
			}
			return list;
		}
	}
}
