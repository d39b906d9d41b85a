/*
 * Collects static helpers around the MSFL API. InitMetaStock performs a one-time registration that
 * must come before other API calls, and error codes are turned into readable text for messages and
 * exceptions. GetRawData locks a security, narrows its stored date range by a date window and an
 * optional record count, reads price records and unlocks in a finally block;
 * CreateIntervalCollection then turns those records into daily intervals. OpenDirectory and
 * CloseDirectory share three static fields, so that between StartDirectoryCache and
 * StopDirectoryCache one directory can stay open and be handed out again for the same path.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using BelbeNix.Data;
using BelbeNix.MetaStock.MSFL;

namespace BelbeNix.MetaStock
{
	public class Helpers
	{
		private static bool _initDone;
		private static bool _cacheMode;
		private static sbyte _cachedDirId;
		private static string _cachedDir;

		private Helpers()
		{
		}

		// Must be called before any API calls, and before instantiating a MetaStockOpenDialog
		public static void InitMetaStock()
		{
			if (!_initDone)
			{
				// This is a double-checked lock: the inner test stops a thread that waited on the
				// lock from initialising a second time.
				lock (typeof(Helpers))
				{
					if (!_initDone)
					{
						// The flag is set before the call, so if registration fails the exception
						// is thrown once and later calls return without trying again.
						_initDone = true;
						if (!MSFLApis.InitMSFL("YOUR_COMPANY_NAME", "User", "YOUR_REGISTRATION_KEY"))
						{
							throw new Exception("Invalid Registration Key");
						}
					}
				}
			}
		}

		public static void ShowError(string message, int errorNum)
		{
			// Error number is supplied by metastock
			string errTxt = String.Format("{0}\r\n\r\nReason: {1} ({2})", message, GetErrorText(errorNum), errorNum);
			if (errorNum == -247)
			{
				errTxt += "\r\n(This may be caused if a newer version of MetaStock already has this folder open)";
			}
			MessageBox.Show(errTxt, Preferences.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static string GetErrorText(int errorNum)
		{
			// Error number is supplied by metastock
			Errors e = (Errors)errorNum;

			// For example, MSFL_ERR_USER_ID_ALREADY_IN_DIR loses its prefix, becomes "USER ID
			// ALREADY IN DIR" and is returned as "User id already in dir". A code with no enum
			// member prints as its digits and comes back unchanged.
			string name = e.ToString();
			if (name.StartsWith("MSFL_ERR_"))
			{
				name = name.Substring("MSFL_ERR_".Length);
			}
			name = name.Replace("_", " ");
			name = name.Substring(0, 1).ToUpper() + name.Substring(1).ToLower();
			return name;
		}


		public static IntervalCollection GetIntervalCollection(IntPtr hSecurity)
		{
			return GetIntervalCollection(hSecurity, DateTime.MinValue, DateTime.MaxValue, int.MaxValue);
		}

		public static IntervalCollection GetIntervalCollection(IntPtr hSecurity, DateTime minDate, DateTime maxDate, int maxRecords)
		{
			IList datum;
			MSFLSecurityInfo secInfo;
			GetRawData(hSecurity, out datum, out secInfo, minDate, maxDate, maxRecords);
			if (datum == null)
			{
				throw new MetaStockException();
			}
			return CreateIntervalCollection(secInfo, datum);
		}

		public static IntervalCollection CreateIntervalCollection(MSFLSecurityInfo secInfo, IList datum)
		{
			// The collection is always tagged as daily, whatever periodicity the security info
			// holds.
			IntervalCollection ic = new IntervalCollection(secInfo.szSymbol, Period.Day);
			ic.Description = secInfo.szName;

			foreach (MSFLPriceRecord mspr in datum)
			{
				// lDate holds the date as an integer whose decimal digits read yyyyMMdd; a value
				// not in that shape makes ParseExact throw FormatException.
				DateTime date = DateTime.ParseExact(mspr.lDate.ToString(), "yyyyMMdd", null);
				ic.Add(new Interval(date, date, Convert.ToDecimal(mspr.fOpen), Convert.ToDecimal(mspr.fHigh),
					Convert.ToDecimal(mspr.fLow), Convert.ToDecimal(mspr.fClose), 
					Convert.ToUInt64(Math.Max(0, mspr.fVolume)), 0, 0, 0));
			}
			return ic;
		}

		// Read data in specified range (inclusive)
		public static void GetRawData(IntPtr hSec, out IList data, out MSFLSecurityInfo secInfo)
		{
			GetRawData(hSec, out data, out secInfo, DateTime.MinValue, DateTime.MaxValue, int.MaxValue);
		}

		// Read data in specified range (inclusive)
		public static void GetRawData(IntPtr hSec, out IList data, out MSFLSecurityInfo secInfo, 
			DateTime minDate, DateTime maxDate, int maxRecords)
		{
			data = null;
			secInfo = new MSFLSecurityInfo();

			// Try to lock in write mode, switching to read mode after lock is acquired
			int nRetVal = MSFL1.LockSecurity(hSec, LockTypes.MSFL_LOCK_PREV_WRITE_LOCK);
			if (nRetVal < 0)
			{
				throw new MetaStockApiException(nRetVal);
			}
			// Everything after a successful lock runs inside this try, so UnlockSecurity is called
			// even when a read throws or the method returns early.
			try
			{
				// Get info about first / last dates
				nRetVal = MSFL1.GetSecurityInfo(hSec, ref secInfo);
				if (nRetVal < 0)
				{
					throw new MetaStockApiException(nRetVal);
				}

				// The requested window is clipped to the security's first and last stored dates.
				// For example, a minDate earlier than the first record leaves firstD at the first
				// record.
				MSFLDateTime firstD = new MSFLDateTime(secInfo.lFirstDate, secInfo.lFirstTime);
				MSFLDateTime lastD = new MSFLDateTime(secInfo.lLastDate, secInfo.lLastTime);
				if (minDate > firstD.DateTime)
				{
					firstD.DateTime = minDate;
				}
				if (maxDate < lastD.DateTime)
				{
					lastD.DateTime = maxDate;
				}

				// -1 marks the read count as not yet decided; only the record-limit branch sets it
				// before the date-based sizing below.
				short nRead = -1;
				int pos = 0;

				// With a record limit, the code finds the last wanted position, steps back
				// maxRecords-1 records from it, and keeps the later of that point and the minDate
				// position.
				if (maxRecords != int.MaxValue)
				{
					short nRecords = 0;
					nRetVal = MSFL1.GetDataRecordCount(hSec, ref nRecords);
					nRead = (short)maxRecords;
					if (maxDate < DateTime.MaxValue)
					{
						// With a bounded maxDate the end is the last record on or before lastD;
						// without one it is the final record, and the whole stored count is
						// requested.
						nRetVal = MSFL1.FindDataDate(hSec, ref lastD, ref pos, FindModes.MSFL_FIND_CLOSEST_PREV);
					}
					else
					{
						pos = nRecords;
						nRead = nRecords;
					}

					// For example, pos 100 and maxRecords 30 give firstPos 71; the result is then
					// kept within 1 to nRecords.
					short firstPos = (short)(pos - maxRecords + 1);
					if (firstPos < 1)
					{
						firstPos = 1;
					}
					if (firstPos > nRecords)
					{
						firstPos = nRecords;
					}

					// If minDate lies after the calculated first position, it determines the start
					bool minDateApplies = false;
					if (minDate != DateTime.MinValue)
					{
						nRetVal = MSFL1.FindDataDate(hSec, ref firstD, ref pos, FindModes.MSFL_FIND_CLOSEST_NEXT);
						// minDate wins only when its first record lies after the count-based
						// start, which leaves fewer records than maxRecords.
						if (pos > firstPos)
						{
							minDateApplies = true;
						}
					}
					if (!minDateApplies && firstPos > 1)
					{
						// FindDataRec fills firstD with the date of record firstPos, so the
						// date-based read below starts there; at position 1 the clipped start date
						// is kept.
						nRetVal = MSFL1.FindDataRec(hSec, firstPos, ref firstD);
					}
				}
				if (nRetVal < 0)
				{
					throw new MetaStockApiException(nRetVal);
				}

				if (nRead == -1)
				{
					// Without a record limit the buffer is sized from calendar days: a 30-day span
					// gives 31 slots, one per day, and an inverted window returns an empty list.
					int days = (lastD.DateTime - firstD.DateTime).Days;
					if (days < 0)
					{
						data = new ArrayList();
						return;
					}
					// Spans over 10000 days use the stored record count instead, keeping the size
					// within a short.
					if (days > 10000)
					{
						short nRecords = 0;
						nRetVal = MSFL1.GetDataRecordCount(hSec, ref nRecords);
						if (nRetVal < 0)
						{
							throw new MetaStockApiException(nRetVal);
						}
						nRead = Math.Abs(nRecords);
					}
					else
					{
						nRead = (short)(days + 1);
					}
				}

				// ReadMultipleRecsByDates takes nRead by ref, and only the first nRead entries of
				// recs are copied into the list below.
				MSFLPriceRecord[] recs = new MSFLPriceRecord[nRead];
				// Read values from mscf file
				nRetVal = MSFL2.ReadMultipleRecsByDates(hSec, recs, ref firstD, ref lastD, ref nRead,
					FindModes.MSFL_FIND_CLOSEST_NEXT);
				if (nRetVal < 0)
				{
					throw new MetaStockApiException(nRetVal);
				}

				// Transfer to ArrayList to meet generic sig
				data = new ArrayList(nRead);
				for(int i = 0; i < nRead; i++)
				{
					data.Add(recs[i]);
				}
			}
			finally
			{
				// This unlock pairs with the successful LockSecurity above.
				MSFL1.UnlockSecurity(hSec);
			}
		}
		
		//
		// Uses various parameters to set stream position to first position. Returns the
		// MetaStock error code.
		//
		private static int MoveToFirstRecord(IntPtr hSec, DateTime minDate, DateTime maxDate, int maxRecords)
		{
			int pos = 0;
			int retVal = 0;

			// Seek to earliest record
			if (maxRecords != int.MaxValue)
			{
				if (maxDate < DateTime.MaxValue)
				{
					MSFLDateTime d = new MSFLDateTime(maxDate);
					retVal = MSFL1.FindDataDate(hSec, ref d, ref pos, FindModes.MSFL_FIND_CLOSEST_PREV);
				}
				else
				{
					short nRecords = 0;
					retVal = MSFL1.GetDataRecordCount(hSec, ref nRecords);
					pos = nRecords;
				}

				short firstPos = (short)(pos - maxRecords + 1);

				// If minDate is a concern, the final record position will be the greater of the enforced 
				// minDate and the firstPos position calculated above (ie maximize the record count)
				if (minDate != DateTime.MinValue)
				{
					MSFLDateTime d = new MSFLDateTime(minDate);
					retVal = MSFL1.FindDataDate(hSec, ref d, ref pos, FindModes.MSFL_FIND_CLOSEST_NEXT);
					if (pos > firstPos)
					{
						// Minimum date will kick in and put us to a higher record
						return retVal;
					}
				}

				if (firstPos <= 1)
				{
					retVal = MSFL1.SeekBeginData(hSec);
				}
				else
				{
					MSFLDateTime d = new MSFLDateTime();
					retVal = MSFL1.FindDataRec(hSec, firstPos, ref d);
				}
			}
			else if (minDate != DateTime.MinValue)
			{
				MSFLDateTime d = new MSFLDateTime(minDate);
				retVal = MSFL1.FindDataDate(hSec, ref d, ref pos, FindModes.MSFL_FIND_CLOSEST_NEXT);
			}
			else
			{
				retVal = MSFL1.SeekBeginData(hSec);
			}
			return retVal;
		}

		public static Period ApiToPeriod(sbyte period)
		{
			// Maps the MetaStock periodicity character to Period. PeriodToApi is its inverse for
			// the same three values, and any other value throws in both directions.
			switch ((char)period)
			{
				case 'D' :
					return Period.Day;
				case 'W' :
					return Period.Week;
				case 'M' :
					return Period.Month;
				default :
					throw new MetaStockException("Unknown or unsupported interval");
			}
		}

		public static sbyte PeriodToApi(Period period)
		{
			switch (period)
			{
				case Period.Day :
					return (sbyte)'D';
				case Period.Week :
					return (sbyte)'W';
				case Period.Month :
					return (sbyte)'M';
				default :
					throw new MetaStockException("Unknown or unsupported interval");
			}
		}

		//
		// Creates a minimal MSFLSecurityIdentifier object
		//
		public static MSFLSecurityIdentifier MakeSecID(MSFLSecurityInfo secInfo, sbyte dirID)
		{
			// Only the fields copied here are set; every other member of the identifier keeps its
			// default value.
			MSFLSecurityIdentifier secID = new MSFLSecurityIdentifier();
			secID.dwTotalSize = 44;
			secID.cDirNumber = dirID;
			secID.bComposite = secInfo.bComposite;
			secID.cCompOperator = secInfo.cCompOperator;
			secID.cPeriodicity = secInfo.cPeriodicity;
			secID.szCompSymbol = secInfo.szCompSymbol;
			secID.szSymbol = secInfo.szSymbol;
			secID.wInterval = secInfo.wInterval;
			return secID;
		}

		internal static sbyte OpenDirectory(string path, bool cache)
		{
			// The cache flag overrides the caller: with cache mode off, every call opens a fresh
			// directory id.
			if (!_cacheMode)
			{
				// Caching should only occur if it was enabled via StartDirectoryCache()
				cache = false;
			}

			if (cache) // Want to use cache mode
			{
				// This is plain string equality, so the same folder written differently is closed
				// and reopened.
				if (path == _cachedDir)
				{
					// Already open
					return _cachedDirId;
				}
				else
				{
					// Close old and fall through
					CloseCachedDirectory();
				}
			}

			sbyte dirId;
            int retVal = MSFL1.OpenDirectory(path, out dirId, OpenDirFlags.MSFL_DIR_NO_FLAGS);
            // If the directory reports this user as already present, the open is retried once with
            // the force flag; any other negative result throws.
            if (retVal == (int)Errors.MSFL_ERR_USER_ID_ALREADY_IN_DIR)
			{
				retVal = MSFL1.OpenDirectory(path, out dirId, OpenDirFlags.MSFL_DIR_FORCE_USER_IN);
			}
			if (retVal < 0)
			{
				throw new MetaStockApiException(retVal);
			}
			// Only a successful cached open replaces the remembered path and id.
			if (cache)
			{
				_cachedDir = path;
				_cachedDirId = dirId;
			}
			return dirId;
		}

		internal static void CloseDirectory(sbyte dirID)
		{
			// Zero is treated as "no directory" and ignored.
			if (dirID == 0)
			{
				return;
			}
			// The cached id stays open while cache mode is on, so later OpenDirectory calls for
			// its path can reuse it.
			if (dirID == _cachedDirId && _cacheMode)
			{
				// Don't really close
			}
			else
			{
				// Ignore error on close.
				try
				{
					// Close failures are swallowed, so this cleanup never throws.
					MSFL1.CloseDirectory(dirID);
				}
				catch
				{}
			}
		}

		private static void CloseCachedDirectory()
		{
			if (_cachedDirId != 0)
			{
				try
				{
					MSFL1.CloseDirectory(_cachedDirId);
				}
				catch
				{}
				// Resetting to zero makes CloseDirectory and a second CloseCachedDirectory treat
				// the directory as closed.
				_cachedDirId = 0;
			}
			_cachedDir = null;
		}

		public static void StartDirectoryCache()
		{
			_cacheMode = true;
		}

		public static void StopDirectoryCache()
		{
			// Caching stops first; the remembered directory is then closed and forgotten, so the
			// next OpenDirectory opens afresh.
			_cacheMode = false;
			CloseCachedDirectory();
		}
	}
}
