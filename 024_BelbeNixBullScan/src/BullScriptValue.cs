/*
 * Wraps a user-typed script snippet and an optional alias as a scan value. The script is written
 * to XML as a BullScript element whose text sits in a CDATA section, followed by the modifier
 * data, and Deserialize rebuilds the object from that element. For composing larger expressions
 * the script is wrapped in parentheses. When an alias is set, it serves as both the column name
 * and the description.
 */
using System;
using System.Xml;
using System.Collections;
using BelbeNix.BullScript;
using System.Runtime.Serialization;
using System.Security.Permissions;
using BelbeNix.Utils;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Summary description for BullScriptValue.
	/// </summary>
	[Serializable]
	public class BullScriptValue : ModifyableValue, ISerializable
	{
		//----------------------------------------------------------------------
		private string _bullScript;
		/// <summary>
		/// Alias text; the Name getter and Serialize both treat null and empty as "no alias".
		/// </summary>
		private string _name;

		//----------------------------------------------------------------------
		public BullScriptValue()
		{

		}

		//----------------------------------------------------------------------
		protected BullScriptValue(SerializationInfo info, StreamingContext context)
		: base(info, context)
		{
			// The base constructor has already restored inherited state, so only this type's
			// fields are filled here.
			Serialization.DeSerialize(this, info, context, typeof(BullScriptValue));
		}

		//----------------------------------------------------------------------
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first and this type's data second, matching the order the
			// protected constructor reads them back.
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(BullScriptValue));
		}

		//----------------------------------------------------------------------
		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("BullScript");
			// The alias attribute is skipped when empty, so reading it back leaves _name null and
			// Name returns "".
			if (_name != null && _name.Length > 0)
				writer.WriteAttributeString("alias", _name);
			writer.WriteCData(_bullScript);
			ModifySerialize(writer);
			writer.WriteEndElement();
		}

		//----------------------------------------------------------------------
		public static BullScriptValue Deserialize(XmlReader reader)
		{
			BullScriptValue bsv = new BullScriptValue();

			// The alias is read while the reader is still on the BullScript element, before the
			// helper walks its children.
			if (reader.MoveToAttribute("alias"))
				bsv._name = reader.Value;

			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(false))
			{
				// Children are told apart by node type, so the CDATA section and Modifier elements
				// may appear in either order.
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "Modifier")
							bsv.ReadXmlModifier(reader);
						break;
					case XmlNodeType.CDATA:
						// If several CDATA sections appear, the last one wins.
						bsv._bullScript = reader.Value;
						break;
				}
			}

			// An empty CDATA section yields "" rather than null, so only a wholly missing section
			// is rejected.
			if (bsv._bullScript == null)
				throw new ApplicationException("Script CData missing in BullScript tag.");

			return bsv;
		}

		//----------------------------------------------------------------------
		public string Name
		{
			get {return _name != null ? _name : "";}
			set {_name = value;}
		}

		//----------------------------------------------------------------------
		public string UserBullScript
		{
			get	{ return _bullScript; }
			set	{ _bullScript = value; }
		}

		//----------------------------------------------------------------------
		public override string BullScriptRaw
		{
			// The parentheses keep the user script as one operand: "a or b" becomes "(a or b)".
			get	{ return "(" + _bullScript + ")"; }
		}

		//----------------------------------------------------------------------
		public override string Description
		{
			get
			{
				string desc = Name;
				// An alias equal to the "Script" fallback header counts as unset. For example,
				// with no alias and script "C>10" the text is: the BullScript: "C>10".
				if (desc == null || desc.Length == 0 || desc == "Script")
					desc = "the BullScript: \"" + _bullScript + "\"";
				return ModifyDescription(desc);
			}
		}

		//----------------------------------------------------------------------
		public override string ColumnName
		{
		 	get
			{
				if (Name == null || Name.Length == 0)
					return "Script"; 
				return Name; 
			}
		}

		//----------------------------------------------------------------------
		public override bool CacheInVariable
		{
			get { return true; }
		}
		//----------------------------------------------------------------------
		public override IDictionary GetAttributes()
		{
			// Script values supply no formatting attributes, the same null result FundamentalValue
			// gives for unformatted fields.
			return null;
		}
		//----------------------------------------------------------------------
	}
}
