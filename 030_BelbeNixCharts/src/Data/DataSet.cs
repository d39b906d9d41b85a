/*
 * Defines the abstract time series behind charts: rows of DataRow held in a SortedArray, described
 * by a DataColumnCollection. Subclasses supply the security and time range, and they call the
 * protected On* methods when data arrives, is removed or is invalidated; each of those bumps
 * ChangeID before notifying subscribers. Serialization goes through BelbeNix.Utils.Serialization,
 * and the rows, event delegates and invoke target are NonSerialized, so a deserialized set starts
 * with no rows or subscribers. CompleteDeserialize receives a DeserializeInfo for later setup. The
 * file also holds CSV export, min/max scans and a collection that refreshes each distinct
 * underlying source once.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;
using BelbeNix.Utils;
using BelbeNix.BullScript;


namespace BelbeNix.Charts.Data
{
	[Serializable]
	public abstract class DataSet : IDisposable , ISerializable
	{
		#region Fields
		protected DataColumnCollection _columns;
		/// <summary>
		/// The indexer and the scans below cast each element to DataRow.
		/// </summary>
		[NonSerialized] public SortedArray Data;
		[NonSerialized] private ISynchronizeInvoke _invokeFrom;
		/// <summary>
		/// Wraps to 0 after Int32.MaxValue, so compare it for inequality rather than for
		/// greater-than.
		/// </summary>
		[NonSerialized] private int _changeID;
		/// <summary>
		/// Public delegate fields back the events below, so they can also be invoked or replaced
		/// directly.
		/// </summary>
		[NonSerialized] public NewDataEventHandler _newData;
		[NonSerialized] public RemovedDataEventHandler _removedData;
		[NonSerialized] public EventHandler _snapshotComplete;
		[NonSerialized] public EventHandler _invalidateData;
		[NonSerialized] public TimeRangeChangedEventHandler _timeRangeChanged;
		#endregion

		#region Events
		public event EventHandler SnapshotComplete
		{
			add{_snapshotComplete += value;}
			remove{_snapshotComplete -= value;}
		}

		public event RemovedDataEventHandler RemovedData
		{
			add{_removedData += value;}
			remove {_removedData -= value;}
		}

		public event NewDataEventHandler NewData
		{
			add{_newData += value;}
			remove{_newData -= value;}
		}

		public event EventHandler InvalidateData
		{
			add{_invalidateData += value;}
			remove{_invalidateData -= value;}
		}

		public event TimeRangeChangedEventHandler TimeRangeChanged
		{
			add{_timeRangeChanged += value;}
			remove{_timeRangeChanged -= value;}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Starts at DateTime.MaxValue, so the first assignment of any earlier date raises
		/// RemovedData.
		/// </summary>
		[NonSerialized] private DateTime _firstChoppedDate = DateTime.MaxValue;
		protected DataSet()
		{
		}

		public virtual void CompleteDeserialize(DeserializeInfo dsi)
		{
		}

		public virtual void Dispose()
		{
			
		}
		#endregion

		#region ISerializable Members

		protected DataSet(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this,info,context,typeof(DataSet));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(DataSet));

		}

		#endregion
		#region Properties
		public virtual DateTime FirstChoppedDate
		{
			get{return _firstChoppedDate;}
			set
			{
				DateTime oldDate = _firstChoppedDate;
				_firstChoppedDate = value;
				// Data must be non-null before this setter runs.
				Data.SetChopDate(value);
				// Moving the chop date earlier reports rows from the new date to DateTime.MaxValue
				// as removed; moving it later or keeping it raises NewData instead.
				if (oldDate > _firstChoppedDate)
					OnRemovedData(new RemovedDataEventArgs(_firstChoppedDate, DateTime.MaxValue));
				else
					OnNewData(new NewDataEventArgs(false));
			}
		}

		#region Symbol prop
		public virtual string Symbol
		{
			get{return Security != null ? Security.Symbol : "";}
		}
		#endregion

		#region Security prop
		public abstract Security Security
		{
			get;
			set;
		}
		#endregion

		#region InvokeFrom Prop
		public ISynchronizeInvoke InvokeFrom
		{
			get {return _invokeFrom;}
			set { _invokeFrom = value; }
		}
		#endregion

		#region ChangeID
		public int ChangeID
		{
			get {return _changeID;}
		}

		/// <summary>
		/// Wrapping avoids overflow: 2147483647 becomes 0 on the next change.
		/// </summary>
		protected void DataChanged()
		{
			if (_changeID == Int32.MaxValue)
				_changeID = 0;
			else
				_changeID++;
		}
		#endregion

		#region Indexer
		public object this[int row,int column] 
		{
			get
			{
				return ((DataRow)Data[row])[column];
			}
		}
		#endregion

		#region Count
		public virtual int Count
		{
			get
			{
				return Data != null ? Data.Count : 0;
			}
		}
		#endregion

		#region StartTime
		public abstract DateTime StartTime
		{
			get;
		}

		public abstract DateTime EndTime
		{
			get;
		}
		#endregion

		#region Columns prop
		public DataColumnCollection Columns
		{
			get
			{
				return _columns;
			}
		}
		#endregion

		#region Name prop
		public virtual string Name
		{
			get{return Symbol;}
		}
		#endregion
		#endregion

		public virtual void Refresh()
		{
		}

		public virtual void PrepareData()
		{
		}

		/// <summary>
		/// endIndex is exclusive, and an empty or reversed range returns boxed 0 for both outputs.
		/// For a column holding 5, 3 and 8 at rows 0 to 2, startIndex 0 and endIndex 3 give min 3
		/// and max 8. Every value in range must be a non-null IComparable of comparable kind.
		/// </summary>
		public void GetMinMax(int column, int startIndex, int endIndex, out IComparable min, out IComparable max)
		{
			if(startIndex >= endIndex)
			{
				min = 0;
				max = 0;
				return;
			}
			IComparable val = (IComparable)((DataRow)Data[startIndex])[column];
			max = val;
			min = val;
			for(int i=startIndex ; i<endIndex ; i++)
			{
				val = (IComparable)((DataRow)Data[i])[column];
				if(val.CompareTo(max) > 0)
					max = val;
				if(val.CompareTo(min)<0)
					min = val;
			}
		}

		public override string ToString()
		{
			return Symbol;
		}

		public int FindTime(System.DateTime time, FindMode findMode)
		{
			return Data.FindTimeNear(time, findMode);
		}

		public int FindLastTime(System.DateTime time, Period period)
		{
			return Data.FindLastTime(time, period);
		}

		/// <summary>
		/// Scans from the last row back and returns null when every value in the column is null.
		/// </summary>
		public object LastNonNullValue(int column)
		{
			for (int i=Data.Count-1 ; i>=0 ; i--)
			{
				if (this[i,column] != null)
					return this[i,column];
			}
			return null;
		}

		/// <summary>
		/// Returns the second-to-last non-null value: for a column holding 1, null, 4, null, the
		/// first hit 4 is skipped and 1 is returned; returns null if fewer than two exist.
		/// </summary>
		public object PrevNonNullValue(int column)
		{
			bool first = false;
			for (int i=Data.Count-1 ; i>=0 ; i--)
			{
				if (this[i,column] != null)
				{
					if (!first)
						first = true;
					else
						return this[i,column];
				}
			}
			return null;
		}

		public int CheckTime(DateTime time, FindMode findMode, int expectedAnswer)
		{
			return FindTime(time, findMode);
		}

		protected void OnSnapshotComplete(EventArgs e)
		{
			if (_snapshotComplete != null)
				_snapshotComplete(this,e);
		}

		protected void OnTimeRangeChanged(TimeRangeChangedEventArgs e)
		{
			if (_timeRangeChanged != null)
				_timeRangeChanged(this,e);
		}

		/// <summary>
		/// Each notifier bumps ChangeID before calling subscribers, so handlers already see the new
		/// value.
		/// </summary>
		protected void OnRemovedData(RemovedDataEventArgs e)
		{
			DataChanged();

			if (_removedData != null)
				_removedData(this,e);
		}

		protected void OnNewData(NewDataEventArgs e)
		{
			DataChanged();
			if (_newData != null)
				_newData(this,e);
		}

		protected void OnInvalidateData(EventArgs e)
		{
			DataChanged();
			if (_invalidateData != null)
				_invalidateData(this,e);
		}

		public virtual bool DependsOn(DataSet dataSet)
		{
			return false;
		}

		/// <summary>
		/// Writes a header of Symbol, Date, optional Time and each chosen column's FormattedName,
		/// then one line per row. Dates are written as yyyyMMdd and times as HHmmss, and columns
		/// holds indexes into Columns.
		/// </summary>
		public void WriteCsvData(TextWriter stream, int[] columns, bool showTime, string delimiter)
		{
			string d = delimiter;	// Shorten
			if (showTime)
				stream.Write("Symbol" + d + "Date" + d + "Time");
			else
				stream.Write("Symbol" + d + "Date");
			foreach (int c in columns)
			{
				stream.Write(d + Columns[c].FormattedName);
			}
			stream.WriteLine();
			string symbol = Symbol;
			DataRow row;
			foreach (object row2 in Data)
			{
				row = (DataRow) row2;
				stream.Write(symbol);
				stream.Write(d + row.Time.ToString("yyyyMMdd"));
				if (showTime)
					stream.Write(d + row.Time.ToString("HHmmss"));
				foreach (int c in columns)
				{
					object val = row[c];
					// Null becomes an empty field, and strings are quoted with embedded quotes
					// doubled, so He said "hi" becomes "He said ""hi""". Bools become Y or N.
					if (val == null)
						stream.Write(d);
					else if (val is string)
					{
						stream.Write(d + "\"" + val.ToString().Replace("\"", "\"\"") + "\"");
					}
					else if (val is bool)
					{
						stream.Write(d + ((bool) val ? "Y" : "N"));
					}
					else
						stream.Write(d + val.ToString());
				}
				stream.WriteLine();
			}
		}

		/// <summary>
		/// Requires the same runtime type and the same column names at each position; formatted
		/// names are not compared.
		/// </summary>
		public bool SameStructure(DataSet ds)
		{
			if (ds.GetType() != GetType())
				return false;
			if (ds.Columns.Count != Columns.Count)
				return false;
			for (int c=0 ; c<ds.Columns.Count ; c++)
			{
				if (ds.Columns[c].Name != Columns[c].Name)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Name is what IndexOf matches; ToString returns FormattedName, falling back to Name when that
	/// is null or empty.
	/// </summary>
	[Serializable]
	public class DataColumn : ISerializable
	{
		public string Name;
		public string FormattedName;

		public DataColumn()
		{

		}

		#region ISerializable Members

		protected DataColumn(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(DataColumn));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(DataColumn));

		}

		#endregion

		public override string ToString()
		{
			return FormattedName != null && FormattedName.Length > 0 ? FormattedName : Name;
		}
	}

	[Serializable]
	public class DataColumnCollection : IEnumerable , ISerializable
	{
		DataColumn[] _columns;

		/// <summary>
		/// Each row of colInfo gives one column: [i,0] is the name and [i,1] the formatted name.
		/// </summary>
		public DataColumnCollection(string[,] colInfo)
		{
			_columns = new DataColumn[colInfo.GetLength(0)];
			for(int i=0 ; i < colInfo.GetLength(0); i++)
			{
				_columns[i] = new DataColumn();
				_columns[i].Name = colInfo[i,0];
				_columns[i].FormattedName = colInfo[i,1];
			}
		}

		/// <summary>
		/// Builds colCount + 1 columns, with column 0 named Time followed by colCount columns with
		/// empty names; for example, 4 gives 5 columns. The time column lines up with DataRow.Time
		/// writing into data[0].
		/// </summary>
		public DataColumnCollection(int colCount)
		{
			_columns = new DataColumn[colCount + 1];
			_columns[0] = new DataColumn();
			_columns[0].Name = "Time";
			_columns[0].FormattedName = "Time";
			for(int i=1 ; i <= colCount ; i++)
			{
				_columns[i] = new DataColumn();
				_columns[i].Name = "";
				_columns[i].FormattedName = "";
			}
		}

		#region ISerializable Members

		protected DataColumnCollection(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(DataColumnCollection));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(DataColumnCollection));

		}

		#endregion

		#region Count prop
		public int Count
		{
			get{return _columns.Length;}
		}
		#endregion

		#region Indexer
		public DataColumn this[int index]
		{
			get{return _columns[index];}
		}

		public DataColumn this[string name]
		{
			get{return _columns[IndexOf(name)];}
		}
		#endregion

		#region IndexOf
		/// <summary>
		/// Uses a case-sensitive exact match and returns the first hit, so with blank names
		/// IndexOf("") finds the first blank column. Unknown names throw, and the string indexer
		/// passes that exception through.
		/// </summary>
		public int IndexOf(string name)
		{
			for(int i=0 ; i<_columns.Length ; i++)
			{
				if(_columns[i].Name == name)
					return i;
			}
			throw new IndexOutOfRangeException("Unknown column name");
		}
		#endregion

		#region GetEnumerator
		public IEnumerator GetEnumerator()
		{
			return _columns.GetEnumerator();
		}
		#endregion
	
	
	}

	public class DataRow : IComparable
	{
		protected DateTime time;
		public object[] data;
		public DataRow()
		{
		}

		/// <summary>
		/// Sizes the row to the column count; without it, data stays null and the Time setter does
		/// not copy into it.
		/// </summary>
		internal DataRow(int cols)
		{
			data = new object[cols];
		}

		#region Properties
		#region Time
		public DateTime Time
		{
			get{return time;}
			// Mirrors the time into slot 0 so that column 0 reads the same value as Time.
			set{time = value; if(data != null) data[0]=value;}
		}
		#endregion

		#region Indexer
		public object this[int index]
		{
			get{return data[index];}
			set{data[index] = value;}
		}
		#endregion
		#endregion

		/// <summary>
		/// Rows order by time only, and any argument that is not a DataRow, null included, throws
		/// ArgumentException.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if(!(obj is DataRow))
				throw new System.ArgumentException();
			if(obj == null)
				return 1;
			return time.CompareTo(((DataRow)obj).Time);
		}
	}

	[Serializable]
	public class DataSetCollection : System.Collections.CollectionBase , ISerializable
	{
		#region Constructors
		public DataSetCollection()
		{
		}
		#endregion

		#region ISerializable Members

		protected DataSetCollection(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(DataSetCollection));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(DataSetCollection));

		}

		#endregion

		#region Methods
		public int Add(DataSet value)
		{
			return List.Add(value);
		}

		public void Insert(int index, DataSet value)
		{
			List.Insert(index,value);
		}

		public void Remove(DataSet value)
		{
			List.Remove(value);
		}

		public void CopyTo(DataSet[] array, int index)
		{
			List.CopyTo(array,index);
		}

		public DataSet this[int index]
		{
			get{return (DataSet) List[index];}
			set{List[index] = value;}
		}

		public int IndexOf(DataSet value)
		{
			return List.IndexOf(value);
		}

		public bool Contains(DataSet value)
		{
			return List.Contains(value);
		}
		#endregion

		/// <summary>
		/// Formula sets refresh their IntervalDataSet, and spread sets refresh both
		/// IntervalDataSetA and IntervalDataSetB rather than themselves. The table skips sources
		/// already refreshed, so two formulas over the same interval set cause one Refresh.
		/// </summary>
		public void RefreshAll()
		{
			IDictionary refreshed = new Hashtable();	// Used to prevent refreshing the same dataset more than once
			DataSet refreshableSet;
			foreach(DataSet ds in List)
			{
				refreshableSet = ds;
				if (ds is BelbeNix.Charts.Data.FormulaDataSet)
					refreshableSet = ((BelbeNix.Charts.Data.FormulaDataSet)ds).IntervalDataSet;
				if (ds is BelbeNix.Charts.Data.SpreadDataSet)
					refreshableSet = ((BelbeNix.Charts.Data.SpreadDataSet)ds).IntervalDataSetA;

				if (!refreshed.Contains(refreshableSet))
				{
					refreshed.Add(refreshableSet,null);
					refreshableSet.Refresh();
				}
				if (ds is BelbeNix.Charts.Data.SpreadDataSet)
				{
					refreshableSet = ((BelbeNix.Charts.Data.SpreadDataSet)ds).IntervalDataSetB;
					if (!refreshed.Contains(refreshableSet))
					{
						refreshed.Add(refreshableSet,null);
						refreshableSet.Refresh();
					}

				}
			}
		}

	}

	#region DeserializeInfo Class
	/// <summary>
	/// Passed to CompleteDeserialize, carrying an invoke target and a Parser for restored objects.
	/// </summary>
	public class DeserializeInfo
	{
		public ISynchronizeInvoke InvokeFrom;
		public Parser Parser;
	}
	#endregion

	/// <summary>
	/// The constructor takes a zero-based index, so passing 0 stores outputIndex 1.
	/// </summary>
	public struct hozShiftByOutput {
		public int hozShiftValue;
		public int outputIndex;
		public hozShiftByOutput(int h, int i){
			hozShiftValue = h;
			// The analysis component defines outputIndex as having base 1
			outputIndex = i + 1;
		}
	}


}
