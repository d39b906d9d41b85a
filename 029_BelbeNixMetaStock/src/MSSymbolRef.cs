/*
 * Locates one MetaStock security by folder Path and its SecInfo record. GetData and LoadInfo each
 * initialise MetaStock, open the folder and get a handle through GetHandle. Both close the folder
 * in finally, even when the read throws. Serialize and Deserialize keep only the path, symbol and
 * periodicity, either as pipe-separated text or as XML elements.
 */
using System;
using System.Xml;
using BelbeNix.Data;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock {
	/// <summary>
	/// Where a MetaStock security is stored: its folder and its security info from the folder's
	/// master file.
	/// </summary>
	[Serializable]
	public class MSSymbolRef {
		public string Path;
		public MSFLSecurityInfo SecInfo;

		public MSSymbolRef() {}

		public string Symbol {
			get { return SecInfo.szSymbol; }
		}

		public string Name {
			get { return SecInfo.szName; }
		}

		/// <summary>
		/// Reads the security's bars between the dates, at most maxRecords of the latest, in the
		/// period asked for when it is longer than the stored one.
		/// </summary>
		public IntervalCollection GetData(DateTime minDate, DateTime maxDate, int maxRecords, Period period) {
			Helpers.InitMetaStock();
			sbyte dirId = Helpers.OpenDirectory(Path, true);
			try {
				IntPtr hSec = GetHandle(dirId);
				IntervalCollection ic = Helpers.GetIntervalCollection(hSec, minDate, maxDate, maxRecords);
				// Period.Empty keeps the stored period; a conversion happens only when another
				// period is asked for, e.g. weekly bars from a daily security.
				if (period != Period.Empty && period != ic.Period) {
					ic = IntervalCollection.ConvertPeriod(ic, period, false, false);
				}
				return ic;
			}
			finally {
				Helpers.CloseDirectory(dirId);
			}
		}

		/// <summary>
		/// Refreshes SecInfo (name, dates) from the folder.
		/// </summary>
		public void LoadInfo() {
			Helpers.InitMetaStock();
			sbyte dirId = Helpers.OpenDirectory(Path, true);
			try {
				IntPtr hSec = GetHandle(dirId);
				MSFLSecurityInfo info = new MSFLSecurityInfo();
				// The size field is set to MSFL_SEC_INFO_SIZE before the call fills the structure.
				info.dwTotalSize = StructConsts.MSFL_SEC_INFO_SIZE;
				int r = MSFL1.GetSecurityInfo(hSec, ref info);
				// Negative results are API errors and are thrown with their code; the folder is
				// still closed by the finally block.
				if (r < 0) {
					throw new MetaStockApiException(r);
				}
				SecInfo = info;
			}
			finally {
				Helpers.CloseDirectory(dirId);
			}
		}

		private IntPtr GetHandle(sbyte dirId) {
			// A zero periodicity, as in a new MSSymbolRef, is treated as daily ('D'), and that
			// default is written back into SecInfo.
			if (SecInfo.cPeriodicity == 0) {
				SecInfo.cPeriodicity = (sbyte)'D';
			}
			MSFLSecurityIdentifier secID = Helpers.MakeSecID(SecInfo, dirId);
			IntPtr hSec = IntPtr.Zero;
			int r = MSFL1.GetSecurityHandle(ref secID, ref hSec);
			if (r < 0) {
				throw new MetaStockApiException(r);
			}
			return hSec;
		}

		public void Serialize(XmlWriter writer, bool writeSymbol) {
			writer.WriteElementString("Path", Path);
			if (writeSymbol) {
				writer.WriteElementString("Symbol", Symbol);
			}
			writer.WriteElementString("Periodicity", ((char)SecInfo.cPeriodicity).ToString());
		}

		public string Serialize() {
			// For example, symbol ABC stored daily in folder X gives "ABC|D|X".
			return String.Format("{0}|{1}|{2}", Symbol, (char)SecInfo.cPeriodicity, Path);
		}

		public static MSSymbolRef Deserialize(string value) {
			// The split stops at three parts, so any '|' inside the path stays in the path. The
			// text must have all three parts and a non-empty periodicity.
			string[] parts = value.Split(new char[] { '|' }, 3);
			MSSymbolRef r = new MSSymbolRef();
			r.SecInfo.szSymbol = parts[0];
			r.SecInfo.cPeriodicity = (sbyte)parts[1][0];
			r.Path = parts[2];
			return r;
		}

		public static MSSymbolRef Deserialize(XmlReader reader, string symbol) {
			MSSymbolRef r = new MSSymbolRef();
			r.SecInfo.szSymbol = symbol;
			r.SecInfo.cPeriodicity = (sbyte)'D';
			// Symbol and Periodicity are optional and must follow Path in that order; when they
			// are absent, the symbol argument and 'D' are kept.
			if (reader.ReadToFollowing("Path")) {
				r.Path = reader.ReadElementContentAsString();
				// After ReadElementContentAsString the reader may sit on whitespace, and
				// MoveToContent skips to the next element so its Name can be checked.
				if (reader.NodeType != XmlNodeType.Element) {
					reader.MoveToContent();
				}
				if (reader.Name == "Symbol") {
					r.SecInfo.szSymbol = reader.ReadElementContentAsString();
					reader.MoveToContent();
				}
				if (reader.Name == "Periodicity") {
					r.SecInfo.cPeriodicity = (sbyte)reader.ReadElementContentAsString()[0];
				}
			}
			return r;
		}

		public bool Equals(MSSymbolRef other) {
			// GetHashCode leaves out periodicity, which stays consistent: refs that are equal
			// always have equal hash codes.
			return other != null && other.Path == Path && other.Symbol == Symbol
				&& other.SecInfo.cPeriodicity == SecInfo.cPeriodicity;
		}

		public override bool Equals(object obj) {
			return Equals(obj as MSSymbolRef);
		}

		public override int GetHashCode() {
			return (Path + "|" + Symbol).GetHashCode();
		}
	}
}
