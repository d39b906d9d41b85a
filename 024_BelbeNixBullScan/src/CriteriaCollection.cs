using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Collections;

using System.Windows.Forms;

using BelbeNix.Utils;
using BelbeNix.Collections;
using BelbeNix.Data;
using BelbeNix.BullScript;

namespace BelbeNix.BullScan
{
	#region CriteriaCollection
	/// <summary>
	/// A collection of ICriteria objects
	/// </summary>
	[Serializable]
	public class CriteriaCollection : System.Collections.CollectionBase, ISerializable
	{
		/// <summary>
		/// Defaults to match all when the XML has no match attribute.
		/// </summary>
		private bool _matchAll = true;

		/// <summary>
		/// When <c>true</c> will only match if matches all criteria, 
		/// when <c>false</c> matches if it matches any of the criteria
		/// </summary>
		public bool MatchAll
		{
			get { return _matchAll; }
			set { _matchAll = value; }
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public CriteriaCollection()
		{}

		#region Serialization

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected CriteriaCollection(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(CriteriaCollection));
		}

		/// <summary>
		/// Serialize this object with the standard .NET serialization
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(CriteriaCollection));
		}

		/// <summary>
		/// Store this object as XML
		/// </summary>
		/// <param name="writer"></param>
		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Criteria");

			writer.WriteAttributeString("match", _matchAll ? "all" : "any");

			foreach (ICriteria criterion in this)
			{
				criterion.Serialize(writer);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserialize an instance of this class from XML
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static CriteriaCollection Deserialize(XmlReader reader)
		{
			CriteriaCollection col = new CriteriaCollection();

			while (reader.MoveToNextAttribute())
			{
				if (reader.Name == "match")
				{
					// Values other than "any" and "all" leave the default unchanged.
					if (reader.Value == "any") col.MatchAll = false;
					if (reader.Value == "all") col.MatchAll = true;
				}
			}

			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				try
				{
					ICriteria criterion = null;
					// Elements other than Criterion are skipped. A criterion that throws while
					// being read is dropped, so the rest of the collection still loads.
					if (reader.Name == "Criterion") criterion = BasicCriteria.Deserialize(reader);
					if (criterion != null) col.Add(criterion);
				} catch { }
			}
			
			return col;
		}
		#endregion

		#region CollectionBase implementation
		/// <summary>
		/// Append the object to the end of the collection
		/// </summary>
		/// <param name="value">The item to add</param>
		/// <returns>The index where the item was added</returns>
		public int Add(ICriteria value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Add a collection of objects to this collection
		/// </summary>
		/// <param name="value">The collection to add</param>
		public void AddRange(CriteriaCollection value)
		{
			foreach (ICriteria criterion in value)
			{
				List.Add(criterion);
			}
		}

		/// <summary>
		/// Accesses an object at a given index.
		/// </summary>
		public ICriteria this[int index]
		{
			get { return (ICriteria) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Copy the elements of the current collection into the array
		/// </summary>
		/// <param name="array">Array to start the copy into</param>
		/// <param name="index">Index of the first element to copy</param>
		/// <remarks>
		/// The array must be one-dimensional with legacy lower bound of zero
		/// </remarks>
		public void CopyTo(ICriteria[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Insert an object in the collection at the given zero-based index
		/// </summary>
		/// <param name="index">The zero-based index</param>
		/// <param name="value">The object to insert</param>
		/// <remarks>
		/// Any elements at and after the given index will be shifted by one position.
		/// </remarks>
		public void Insert(int index, ICriteria value)
		{
			List.Insert(index,value);
		}

		/// <summary>
		/// Remove item from collection
		/// </summary>
		/// <param name="value">Item to remove</param>
		public void Remove(ICriteria value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Checks if this collection contains the given object
		/// </summary>
		/// <param name="value">The object to look for</param>
		/// <returns></returns>
		public bool Contains(ICriteria value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Finds the index of a given item
		/// </summary>
		/// <param name="value">The object to look for</param>
		/// <returns>The zero-based index</returns>
		public int IndexOf(ICriteria value)
		{
			return List.IndexOf(value);
		}
		#endregion

		/// <returns>The enabled criteria in this list (a new list)</returns>
		public CriteriaCollection EnabledCriteria
		{
			get
			{
				// The new list holds the same criterion objects, not copies, so changes made
				// through it reach this collection.
				CriteriaCollection output = new CriteriaCollection();
				foreach (ICriteria criterion in this)
				{
					if (criterion.Enabled) output.Add(criterion);
				}
				return output;
			}
		}

		/// <summary>
		/// Writes the script that stores the scan's true/false result in resultName. prefix begins
		/// the score variable's name, for example prefix "x" gives "xScore". defaultIfEmpty decides
		/// the result when there is no condition at all.
		/// </summary>
		public void GetBullScript(ScriptBuilder sb, string prefix, string resultName, bool addComments, bool defaultIfEmpty)
		{
			if (prefix==null) throw new ArgumentNullException("prefix");
			if (prefix.Length==0) throw new ArgumentException("Prefix can not be empty.", "prefix");
			if (resultName==null) throw new ArgumentNullException("resultName");
			if (resultName.Length==0) throw new ArgumentException("resultName can not be empty.", "resultName");

			CriteriaCollection ecols = EnabledCriteria;
			
			// Assign variables
			AssignVariables(sb, addComments);

			// If "match any" assign scores to each condition
			int totalScore = 0;
			if (!MatchAll)
			{
				if (addComments) sb.Append("{Calc Raw Score}\r\n");
				sb.Append(prefix + "Score := (0\r\n");
				foreach (ICriteria criteria in ecols)
				{
					// In match-any mode each enabled criterion adds its Importance when true. Two
					// criteria with importance 2 and 3 give a score of 0, 2, 3 or 5.
					sb.AppendFormat("+ if ({0},{1},0)\r\n", criteria.MakeBoolBullScript(), criteria.Importance);
					totalScore += criteria.Importance;
				}
				sb.Append(");\r\n\r\n");
			}

			if (addComments) sb.Append("{Condition}\r\n");

			string finalCondition = "";
			// The score test is added only when the importances sum above zero; with all
			// importances at zero, match-any puts no score condition in the result.
			if (totalScore>0) finalCondition += "\r\n\tand " + prefix + "Score>0";
			foreach (ICriteria criteria in ecols)
			{
				// In match-any mode only Required criteria go into the final condition; in
				// match-all mode every enabled criterion does.
				if (criteria.Required || this.MatchAll)
				{
					// A criterion that always evaluates to "true" adds nothing and is left out.
					if (criteria.MakeBoolBullScript()!="true")
						finalCondition += "\r\n\tand (" + criteria.MakeBoolBullScript() + ")";
				}
			}

			// Every part begins with the "and" separator, so only the first one is cut off. An
			// empty condition is replaced by the default.
			if (finalCondition.StartsWith("\r\n\tand "))
				finalCondition = finalCondition.Substring("\r\n\tand ".Length);
			else
				finalCondition = defaultIfEmpty ? "true" : "false";

			sb.AppendFormat("{0} := {1};\r\n", resultName, finalCondition);
		}

		/// <summary>
		/// Assign variables for those value that can be cached
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="addComments"></param>
		public void AssignVariables(ScriptBuilder sb, bool addComments)
		{
			// True until the first variable is written, so the heading is printed only once.
			bool firstVariable = true;

			foreach (ICriteria criteria in this.EnabledCriteria)
			{
				foreach (IValue value in criteria.Values)
				{
					if (value is ModifyableValue)
					{
						ModifyableValue mv = (ModifyableValue) value;
						if (mv.CacheInVariable)
						{
							if (firstVariable && addComments) sb.Append("{Variables}\r\n");
							firstVariable = false;
							
							if (value is BullScriptValue)
							{
								string newVar = sb.NewVar();
								// A user-written script value is added through AddUserScript to a
								// new variable; other values are assigned directly from their raw
								// script.
								sb.AddUserScript(((BullScriptValue)value).UserBullScript, newVar, false);
								mv.VariableName = newVar;
							}
							else
							{
								mv.VariableName = sb.AssignToVar(mv.BullScriptRaw);
							}
						}
					}
				}
			}

			// A blank line closes the variables block only when at least one variable was written
			// and comments are on.
			if (!firstVariable & addComments) sb.Append("\r\n");
		}

		/// <summary>
		/// Remove all variable assignments (call after running the BullScript)
		/// </summary>
		public void UnassignVariables()
		{
			// Call this after running the script, with the same enabled set; a criterion disabled
			// in between keeps its variable name.
			foreach (ICriteria criteria in this.EnabledCriteria)
			{
				foreach (IValue value in criteria.Values)
				{
					if (value is ModifyableValue)
					{
						ModifyableValue mv = (ModifyableValue) value;
						mv.VariableName = null;
					}
				}
			}
		}
	}
	#endregion
}
