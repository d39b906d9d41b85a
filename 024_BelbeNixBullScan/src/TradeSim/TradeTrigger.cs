using System;
using System.Xml;
using BelbeNix.BullScript;
using BelbeNix.Utils;

namespace BelbeNix.BullScan.TradeSim
{
	/// <summary>
	/// A class encapsulating the trigger criteria for entering or cancelling a trade.
	/// </summary>
	/// <remarks>This class has two modes of operation depending on the requested TriggerType.</remarks>
	public class TradeTrigger : ICloneable
	{
		//================ Variables ================

		private TriggerType _type = TriggerType.BullScript;
		private string _bullScript;
		private CriteriaCollection _criteria = null;

		//================ ICloneable Members ================

		object System.ICloneable.Clone()
		{
			return Clone();
		}
		public TradeTrigger Clone()
		{
			// The copy is shallow: the clone shares the same CriteriaCollection instance, and
			// changing its contents affects both triggers.
			return (TradeTrigger)MemberwiseClone();
		}
		//================ Serialization ================

		/// <summary>
		/// Serializes the TradeTrigger using the specified writer.
		/// </summary>
		/// <param name="writer">XmlWriter to use to serialize trade criteria.</param>
		/// <param name="tagName">Element name.</param>
		public void Serialize(XmlWriter writer, String tagName)
		{
			writer.WriteStartElement(tagName);

			switch(TriggerType)
			{
				case TriggerType.BullScript:
					writer.WriteStartElement("BullScript");
					writer.WriteCData(_bullScript);
					writer.WriteEndElement();
					break;

				case TriggerType.Criteria:
					_criteria.Serialize(writer);
					break;
			}

			writer.WriteEndElement(); // tagName
		}

		/// <summary>
		/// Deserializes a TradeTrigger from the specified reader.
		/// </summary>
		/// <param name="reader">An Xml.XmlReader.</param>
		/// <returns>A new TradeTrigger.</returns>
		public static TradeTrigger Deserialize(XmlReader reader)
		{
			if(reader.IsEmptyElement)
				throw new ApplicationException(reader.Name+" element was empty");

			int importantNode = 0;
			TradeTrigger result = new TradeTrigger();

			XmlHelper xh = new XmlHelper(reader);
			while(xh.ReadThisLevel(true))
			{
				switch(reader.Name)
				{
					case "BullScript":
						result.TriggerType = TriggerType.BullScript;
						result.BullScript = ReadXmlBullScript(reader);
						++importantNode;
						break;

					case "Criteria":
						result.TriggerType = TriggerType.Criteria;
						result.Criteria = CriteriaCollection.Deserialize(reader);
						++importantNode;
						break;
				}
			}

			// Exactly one BullScript or Criteria child is required; none, or both, counts as
			// invalid even though the last one read would otherwise win.
			if(importantNode != 1)
				throw new ApplicationException(reader.Name+" did not contain any recognised information.");
			else
				return result;
		}

		private static string ReadXmlBullScript(XmlReader reader)
		{
			if(reader.IsEmptyElement)
				return "";

			XmlHelper xh = new XmlHelper(reader);
			while(xh.ReadThisLevel(false))
			{
				if(reader.NodeType == XmlNodeType.CDATA)
				{
					// Only the first CDATA section is returned; a script split across several
					// sections would be cut short.
					return reader.Value;
				}
			}

			return "";
		}
		//================ Properties ================

		/// <summary>
		/// Gets or sets a value indicating how this Trigger calculates whether to enter a trade.
		/// </summary>
		/// <remarks>Setting this to TriggerType.BullScript will cause BullScript to be assigned 
		/// (to an empty script if no BullScript was previously assigned].
		/// Setting this to TriggerType.Criteria will cause Criteria to be assigned (to an empty
		/// CriteriaCollection if no CriteriaCollection was previously assigned].</remarks>
		public TriggerType TriggerType
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
				// The two switches keep exactly one of _bullScript or _criteria non-null for the
				// two known types; any other type clears both.
				switch(_type)
				{
					case TriggerType.BullScript:
						if(_bullScript==null)
							_bullScript = "";
						break;
					default:
						_bullScript = null;
						break;
				}
				switch(_type)
				{
					case TriggerType.Criteria:
						if(_criteria==null)
							_criteria = new CriteriaCollection();
						break;
					default:
						_criteria = null;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the BullScript as used when the TriggerType is TriggerType.BullScript.
		/// </summary>
		/// <remarks>Setting this property also sets the TriggerType to TriggerType.BullScript (unless value
		/// is null).</remarks>
		public String BullScript
		{
			get
			{
				return _bullScript;
			}
			set
			{
				// The setter sets the type without calling the TriggerType setter, so the other
				// field keeps its old value and Serialize and GetBullScript read only the one the
				// type selects.
				_bullScript = value;
				if(value != null)
				{
					_type = TriggerType.BullScript;
				}
			}
		}

		/// <summary>
		/// Gets or sets the CriteriCollection used when the TriggerType is TriggerType.Criteria.
		/// </summary>
		/// <remarks>Setting this property also sets the TriggerType to TriggerType.Criteria (unless value
		/// is null).</remarks>
		public CriteriaCollection Criteria
		{
			get
			{
				return _criteria;
			}
			set
			{
				_criteria = value;
				if(value != null)
				{
					_type = TriggerType.Criteria;
				}
			}
		}

		/// <summary>
		/// Validates this Trigger and returns a BullScript compatible error message if the
		/// BullScript encapsulated by this object is not valid (in the context of the system).
		/// </summary>
		/// <param name="parser">The parser to use for validation (i.e. Identifier checks); must not be null.</param>
		/// <returns>Null if valid, BullScript-compatible error message otherwise.</returns>
		public string Validate(Parser parser)
		{
			return Validate(parser, "");
		}

		/// <summary>
		/// Validates this Trigger (and any associated rules or criteria as required) and returns a 
		/// BullScript compatible error message if the BullScript encapsulated by this object is not 
		/// valid (in the context of the system). Any error line numbers will be offset by validationPrefix.CharCount('\n')+1.
		/// </summary>
		/// <param name="parser">The parser to use for validation (i.e. Identifier checks); must not be null.</param>
		/// <param name="validationPrefix">Prefix to BullScript operative (e.g. rules); may be null.</param>
		/// <returns>Null if valid, BullScript-compatible error message otherwise.</returns>
		public string Validate(Parser parser, string validationPrefix)
		{
			// Criteria are validated by their own Add() function so verification is only required
			// for BullScript

			if(TriggerType != TriggerType.BullScript)
				return null;

			// Prepending the prefix shifts error line numbers: a prefix with two newlines moves a
			// script error on its line 1 to line 3.
			string bs = validationPrefix + _bullScript;
			return ScriptBuilder.CheckUserScript(parser, bs, true, false);
		}

		/// <summary>
		/// Generates the BullScript that will be used to calculate enter trade triggers for this Trade.
		/// </summary>
		/// <param name="sb">ScriptBuilder to contribute code to.</param>
		/// <param name="prefix">Unique prefix for this obyect to use in the ScriptBuilder.</param>
		/// <param name="resultVar">Name of the BullScript BooleanArray variable that will hold the result.</param>
		public void GetBullScript(ScriptBuilder sb, string prefix, string resultVar)
		{
			switch(TriggerType)
			{
				case TriggerType.BullScript:
					sb.AddUserScript(_bullScript, resultVar, false);
					break;
				case TriggerType.Criteria:
					try
					{
						_criteria.GetBullScript(sb, prefix, resultVar, false, false);
					}
					finally
					{
						// Variables assigned while building are always unassigned, even if
						// building throws, so the criteria can be built again later.
						_criteria.UnassignVariables();
					}
					break;
				default:
					throw new ApplicationException("Unknown Trigger Type.");
			}
		}

		public static TradeTrigger CreateDefault()
		{
			// A new trigger starts in BullScript mode, so the default is switched to Criteria,
			// which also creates an empty CriteriaCollection.
			return new TradeTrigger() {TriggerType = TriggerType.Criteria};
		}

		public void PopulateBullScriptInfo(Parser parser)
		{
			if(parser == null)
				throw new ArgumentNullException("parser");

			if(Criteria != null)
			{
				foreach(ICriteria criteria in Criteria)
				{
					criteria.PopulateBullScriptInfo(parser);
				}
			}
		}
	}
}
