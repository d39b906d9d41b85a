/*
 * Holds one trade price setting, which is either a named price type or a user BullScript
 * expression, plus a flag to delay by one bar. Serialize writes an element with an optional
 * delayOneBar attribute and then either a BullScript child holding the script as CDATA or the
 * price type name as text. Deserialize reads that same shape back. Validate and GetBullScript turn
 * the setting into script: the BullScript type checks or inserts the user's script, and every
 * other type becomes a plain assignment of the enum name.
 */
using System;
using System.Diagnostics;
using System.Xml;

using BelbeNix.BullScript;
using BelbeNix.Utils;

namespace BelbeNix.BullScan.TradeSim
{
	public class TradePrice : ICloneable
	{
		/// <summary>
		/// Close is the starting value, so a deserialized price whose text gives no type keeps
		/// Close.
		/// </summary>
		private PriceType _priceType = PriceType.Close;
		private string _bullScript;
		private bool _delayOneBar;

		#region ICloneable Members

		object System.ICloneable.Clone()
		{
			return this.Clone();
		}

		public TradePrice Clone()
		{
			// A shallow copy is enough because the fields are an enum, an immutable string and a
			// bool, so nothing mutable is shared.
			return (TradePrice) this.MemberwiseClone();
		}

		#endregion

		#region Export/Import

		public void Serialize(XmlWriter writer, string tagName)
		{
			writer.WriteStartElement(tagName);

			// The attribute is written only when true, and Deserialize leaves the flag false when
			// it is absent, so the round trip holds.
			if (DelayOneBar)
			{
				writer.WriteAttributeString("delayOneBar", XmlConvert.ToString(DelayOneBar));
			}

			if (PriceType == PriceType.BullScript)
			{
				writer.WriteStartElement("BullScript");
				writer.WriteCData(_bullScript);
				writer.WriteEndElement();
			}
			else
				writer.WriteString(PriceType.ToString());
			writer.WriteEndElement();
		}

		public static TradePrice Deserialize(XmlReader reader)
		{
			// A self-closing element has no content that could supply a price type, so it is
			// rejected before any attributes are read.
			if (reader.IsEmptyElement)
				throw new ApplicationException(reader.Name + " was empty.");

			TradePrice tradePrice= new TradePrice();

			while (reader.MoveToNextAttribute())
			{
				try
				{
					// Unrecognised attributes are skipped silently; only a bad delayOneBar value
					// raises an error that names the attribute.
					switch (reader.Name)
					{
						case "delayOneBar":
							tradePrice.DelayOneBar= XmlConvert.ToBoolean(reader.Value);
							break;
					}
				}
				catch (Exception e)
				{
					throw new ApplicationException("Error reading attribute "+ reader.Name +"='"+ reader.Value +"'.", e);
				}
			}

			bool foundPriceType= false;
			XmlHelper helper= new XmlHelper(reader);
			while (helper.ReadThisLevel(false))
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "BullScript":
								tradePrice.PriceType= PriceType.BullScript;
								tradePrice.BullScript= ReadXmlBullScript(reader);
								foundPriceType = true;
								break;
						}
						break;
					case XmlNodeType.Text:
						string priceTypeText= reader.Value.Trim();
						if (priceTypeText.Length > 0)
						{
							try
							{
								// The parse ignores case, so "close" and "CLOSE" both give
								// PriceType.Close.
								tradePrice.PriceType= (PriceType) Enum.Parse(typeof (PriceType), priceTypeText, true);
							}
							catch (ArgumentException ae)
							{
								throw new ApplicationException("Unknown trade price type: "+ priceTypeText, ae);
							}
						}
						foundPriceType= true;
						break;
				}
			}

			if (foundPriceType)
				return tradePrice;
			throw new ApplicationException("No recognised trigger price details could be found.");
		}

		private static string ReadXmlBullScript(XmlReader reader)
		{
			Debug.Assert(reader.Name=="BullScript");

			// An empty BullScript element gives an empty script rather than an error; otherwise
			// the first CDATA section found is the script.
			if (reader.IsEmptyElement)
				return "";
			XmlHelper helper= new XmlHelper(reader);
			while (helper.ReadThisLevel(false))
			{
				if (reader.NodeType == XmlNodeType.CDATA)
					return reader.Value;
			}
			return "";
		}

		#endregion

		#region Public Properties

		public PriceType PriceType
		{
			get
			{
				return _priceType;
			}
			set
			{
				_priceType = value;
			}
		}

		public string BullScript
		{
			get
			{
				return _bullScript;
			}
			set
			{
				_bullScript = value;
			}
		}

		public bool DelayOneBar
		{
			get
			{
				return _delayOneBar;
			}
			set
			{
				_delayOneBar = value;
			}
		}
		#endregion

		#region Script Generation
		public string Validate(Parser parser)
		{
			return Validate(parser, "");
		}

		public string Validate(Parser parser, string validationPrefix)
		{
			switch (this.PriceType)
			{
				case PriceType.BullScript:
					// The prefix is placed directly before the user script, so any declarations it
					// holds are in scope when the script is checked.
					string script= validationPrefix + _bullScript;
					return ScriptBuilder.CheckUserScript(parser, script, true, false);
				
				default:
					// Fixed price types have no script to check, and null means no error, as
					// ValidateScan expects.
					return null;
			}
		}

		public void GetBullScript(ScriptBuilder sb, string resultVar)
		{
			if (this.PriceType == PriceType.BullScript)
			{
				sb.AddUserScript(this.BullScript, resultVar, false);
			}
			else
			{
				sb.Append(resultVar);
				sb.Append(" := ");
				// With PriceType.Close and resultVar "p", this writes "p := Close;".
				sb.Append(System.Enum.GetName(typeof (PriceType), this.PriceType));
				sb.Append(";\r\n");
			}
		}
		#endregion

		#region Static members

		public static TradePrice CreateDefault()
		{
			return new TradePrice { PriceType=PriceType.Close };
		}
		#endregion
	}
}
