/*
 * Reads the binary scan file format. Deserialize runs a BinaryFormatter whose binder, SafeBinder,
 * resolves each type name found in the stream: it redirects two recorded names and refuses types
 * outside a permitted set. The resulting BinaryScan only carries field values. CreateScan then
 * copies them into a new BasicScan, which is what callers receive. Scan.Deserialize hands a stream
 * here when its first byte is zero.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	[Serializable()]
	public class BinaryScan : ISerializable
	{
		private string _name = "Scan";
		private string _description = "";
		private string _category = "";
		private string _author = "";
		private string _notes = "";
		private string _sortColumn = "Score";
		private SortDir _sortDir = SortDir.Descending;
		private int _limitRows = -1;
		private int _barsToLoad = -1;
		private bool _matchAll = true;
		private CriteriaCollection _criteria;
		private bool _includeCurrentPeriod;
		private BelbeNix.Data.Period _period = Data.Period.Daily;
		private SecurityGroupCollection _symbolGroups;

		/// <summary>
		/// Not serialized, so each instance the formatter produces starts with this false and
		/// allows one CreateScan call.
		/// </summary>
		[NonSerialized()]
		private bool _created = false;

		#region Serialisation
		protected BinaryScan(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(BinaryScan));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(BinaryScan));
		}
		#endregion

		#region CreateScan
		private Scan CreateScan()
		{
			// Ensure this method only ever gets called the once
			if(_created)
				throw new System.ApplicationException("CreateScan has already been called for this scan.");

			// Passing false skips generating a unique name, because Name is overwritten from _name
			// below.
			bool makeName = false;
			BasicScan createdScan = new BasicScan(makeName);

			// Add critera
			if(_criteria != null)
			{
				foreach (ICriteria criterion in _criteria)
					createdScan.Criteria.Add(criterion);
			}

			createdScan.Name = _name;
			createdScan.Description = _description;
			createdScan.Category = _category;
			createdScan.Author = _author;
			createdScan.Notes = _notes;
			createdScan.SortColumn = _sortColumn;
			createdScan.SortDirection = _sortDir;
			createdScan.LimitRows = _limitRows;
			createdScan.BarsToLoad = _barsToLoad;
			createdScan.MatchAll = _matchAll;
			createdScan.Period = _period;
			// A stored true becomes IncludePartial; false becomes LastComplete.
			createdScan.InterdayMode = _includeCurrentPeriod ? InterdayMode.IncludePartial : InterdayMode.LastComplete;

			// When no groups were stored, the created scan keeps the collection it was constructed
			// with.
			if(_symbolGroups != null)
				createdScan.SymbolGroups = _symbolGroups;

			_created = true;

			return createdScan;
		}
		#endregion

		public static Scan Deserialize(Stream stream)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new SafeBinder();
			// The cast throws InvalidCastException if the root object in the stream is not a
			// BinaryScan.
			BinaryScan binaryScan = (BinaryScan) formatter.Deserialize(stream);

			return binaryScan.CreateScan();
		}
	}

	#region SafeBinder
	public class SafeBinder : SerializationBinder
	{
		/// <summary>
		/// Two recorded type names are redirected without consulting the assembly name. Any other
		/// name is loaded from the named assembly, with a case-insensitive lookup that throws if
		/// the type is absent. It is then checked with IsPermittedType, so a refused type raises
		/// SerializationException instead of being returned.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			switch(typeName)
			{
				case "BelbeNix.BullCharts.Common.SymbolGroupCollection":
					return typeof(BelbeNix.BullCharts.Common.SecurityGroupCollection);
				case "BelbeNix.BullScan.Scan":
					return typeof(BelbeNix.BullScan.BinaryScan);
				default:
					Type type = Assembly.Load(assemblyName).GetType(typeName, true, true);

					if(!IsPermittedType(type))
						throw new SerializationException("Type '" + typeName + "' is not permitted in a scan file.");

					return type;
			}
		} 

		/// <summary>
		/// Arrays are judged by their element type, and generic types also need every type argument
		/// to pass. Delegates fail even inside BelbeNix namespaces. A BelbeNix or BelbeNix.* type
		/// passes from any assembly. Other types must come from the assembly of System.Object and
		/// be a primitive, enum, string, decimal, DateTime, TimeSpan, Guid or Nullable&lt;T&gt;, or
		/// sit in System.Collections or System.Collections.Generic. Example: List&lt;int&gt;
		/// passes, since int is primitive and List lives in System.Collections.Generic there.
		/// </summary>
		private static bool IsPermittedType(Type type)
		{
			if(type.IsArray)
				return IsPermittedType(type.GetElementType());

			if(typeof(Delegate).IsAssignableFrom(type))
				return false;

			if(type.IsGenericType)
			{
				foreach(Type argument in type.GetGenericArguments())
				{
					if(!IsPermittedType(argument))
						return false;
				}
			}

			string ns = type.Namespace;

			if(ns != null && (ns == "BelbeNix" || ns.StartsWith("BelbeNix.", StringComparison.Ordinal)))
				return true;

			if(type.Assembly != typeof(object).Assembly)
				return false;

			if(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
				return true;

			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				return true;

			return ns == "System.Collections" || ns == "System.Collections.Generic";
		}
	}
	#endregion
}
