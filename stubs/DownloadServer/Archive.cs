// Stands in for the MetaStock archive host: <DB>_M.zip holds the folder <DB> with one MetaStock folder
// a first letter, built from the EOD price files with the MetaStock file library, and <DB>_M.dat with
// the versions of the change logs the archive is up to date with. The zip is protected with the
// password the downloader opens it with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BelbeNix.MetaStock.MSFL;
using Ionic.Zip;

namespace DownloadServer
{
	public partial class Server
	{
		private const string cZipPassword = "ZIP_PASSWORD_PLACEHOLDER";

		private byte[] MetastockArchive(string db)
		{
			string work = Path.Combine(Path.GetTempPath(), "msarchive_" + Guid.NewGuid().ToString("N"));
			try
			{
				Dictionary<string, string> names = Rows(db, "tables/Securities.csv").Skip(1).ToDictionary(r => r[0], r => r.Length > 1 ? r[1] : "");
				var bars = Dates(db).SelectMany(date => Rows(db, "eod/" + date + ".csv").Select(r => new { Date = date, Row = r }));
				foreach (var symbol in bars.GroupBy(b => b.Row[0]).OrderBy(g => g.Key))
				{
					string letterFolder = Path.Combine(work, db, symbol.Key.Substring(0, 1));
					Directory.CreateDirectory(letterFolder);
					sbyte dir;
					MSFL1.OpenDirectory(letterFolder, out dir, OpenDirFlags.MSFL_DIR_BUILD_MS_FILES);
					try
					{
						MSFLSecurityInfo info = new MSFLSecurityInfo();
						info.szSymbol = symbol.Key;
						info.szName = names.ContainsKey(symbol.Key) ? names[symbol.Key] : symbol.Key;
						info.cPeriodicity = (sbyte)'D';
						info.dwTotalSize = StructConsts.MSFL_SEC_INFO_SIZE;
						MSFL1.AddSecurity(dir, ref info, IntPtr.Zero);
						MSFL1.LockSecurity(info.hSecurity, LockTypes.MSFL_LOCK_WRITE_LOCK);
						foreach (var bar in symbol)
						{
							MSFLPriceRecord record = new MSFLPriceRecord();
							record.lDate = int.Parse(bar.Date);
							record.fOpen = Float(bar.Row[1]);
							record.fHigh = Float(bar.Row[2]);
							record.fLow = Float(bar.Row[3]);
							record.fClose = Float(bar.Row[4]);
							record.fVolume = Float(bar.Row[5]);
							MSFL2.WriteDataRec(info.hSecurity, ref record, true);
						}
						MSFL1.UnlockSecurity(info.hSecurity);
					}
					finally
					{
						MSFL1.CloseDirectory(dir);
					}
				}
				List<string> versions = new List<string>();
				foreach (string table in new[] { "Securities", "Data_Chains", "Hist_Daily_AddRemove" })
				{
					long version;
					Table(db, table, 0, out version);
					versions.Add((table == "Hist_Daily_AddRemove" ? table : table + "_ChangeLog") + "=" + version);
				}
				File.WriteAllLines(Path.Combine(work, db + "_M.dat"), versions.ToArray());
				using (ZipFile zip = new ZipFile())
				using (MemoryStream memory = new MemoryStream())
				{
					zip.Password = cZipPassword;
					zip.AddDirectory(work);
					zip.Save(memory);
					return memory.ToArray();
				}
			}
			finally
			{
				if (Directory.Exists(work))
					Directory.Delete(work, true);
			}
		}

		private static float Float(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
