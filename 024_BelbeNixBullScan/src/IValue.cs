using System;
using System.Collections;
using System.Xml;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// IValue is an interface for criteria BullScript values and constraints.
	/// </summary>
	public interface IValue : ICloneable
	{
		/// <summary>
		/// Description of what this value represents
		/// </summary>
		string Description {get;}

		/// <summary>
		/// Return a BullScript that represents the value.
		/// </summary>
		string BullScript {get;}

		/// <summary>
		/// Return a BullScript that represents the Column value.
		/// </summary>
		string ColumnBullScript {get;}

		/// <summary>
		/// Name of column associated with this value
		/// </summary>
		string ColumnName {get;}

		/// <summary>
		/// Serialize the value to XML
		/// </summary>
		/// <param name="writer"></param>
		void Serialize(XmlWriter writer);

		/// <summary>
		/// Return this value's attributes
		/// </summary>
		/// <returns></returns>
		IDictionary GetAttributes();

		/// <summary>
		/// Used to inform this interface that we are creating a "stand-alone" BullScript,
		/// that is we will be using this BullScript in the future and, therefore, may want
		/// to save it.  This will allow an IValue to create supporting functions in advance.
		/// </summary>
		/// <param name="parser"></param>
		void PopulateBullScriptInfo (BullScript.Parser parser);
	}
}
