/*
 * Represents one company fundamental field (share counts, dividend figures, ratios, dates or
 * classification codes) as a scan value. The FundField enum drives the whole class. Static switch
 * tables map each member to a display label, a short column header, and whether it is derived, a
 * date or a string. Instance members use those tables to build the script reference
 * "Security.<member>", the XML element, the description, the column header and formatting
 * attributes, and to answer the base class's AllowBarModify and AllowValueModify queries. XML
 * stores the member name while Parse matches display labels, so the two text forms are not
 * interchangeable.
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
	/// Summary description for FundamentalValue.
	/// </summary>
	[Serializable]
	public class FundamentalValue : ModifyableValue, ISerializable
	{
		//----------------------------------------------------------------------
		private FundField _field = FundField.MarketCap;

		//----------------------------------------------------------------------
		public enum FundField
		{
			/// <summary>
			/// Member names are written verbatim into XML and into script text as
			/// Security.&lt;name&gt;, so renaming a member changes both saved scans and generated
			/// scripts.
			/// </summary>
			TotalIssue,
			AssetBacking,
			EarningsPerShare,
			DividendPerShare,
			CurrentDividendAmount,
			FrankedPercent,
			GrossDividendAmount,
			AnnualDividendPerShare,
			/// <summary>
			/// New instances start on MarketCap through the field initializer.
			/// </summary>
			MarketCap,
			EarningsYield,
			PERatio,
			DividendYield,
			DividendCover,
			ExDate,
			DividendPayableDate,
			IndustryCode,
			Sector,
			IndustryGroup,
			Industry,
			SubIndustry,
			Symbol
		}

		//----------------------------------------------------------------------
		public static string ToString(FundField field)
		{
			// Each of the 21 members has a case, so the default branch is reached only by an
			// integer cast to FundField that names no member.
			switch (field)
			{
				case FundField.TotalIssue:				return "Total Issue";
				case FundField.AssetBacking:			return "Net Tangible Assets";
				case FundField.EarningsPerShare:		return "Earnings/Share";
				case FundField.DividendPerShare:		return "Dividend/Share";
				case FundField.CurrentDividendAmount:	return "Current Div Amount";
				case FundField.FrankedPercent:			return "% Franked";
				case FundField.GrossDividendAmount:		return "Gross Div Amount";
				case FundField.AnnualDividendPerShare:	return "Annual Dividend/Share";
				case FundField.MarketCap:				return "Market Cap";
				case FundField.EarningsYield:			return "Earnings Yield";
				case FundField.PERatio:					return "PE Ratio";
				case FundField.DividendYield:			return "Dividend Yield";
				case FundField.DividendCover:			return "Dividend Cover";
				case FundField.ExDate:					return "Ex Date";
				case FundField.DividendPayableDate:		return "Dividend Payable Date";
				case FundField.IndustryCode:			return "GICS Code";
				case FundField.Sector:					return "Sector";
				case FundField.IndustryGroup:			return "Industry Group";
				case FundField.Industry:				return "Industry";
				case FundField.SubIndustry:				return "Sub Industry";
				case FundField.Symbol:					return "Symbol";
				default: throw new ApplicationException("Unknown price field.");
			}
		}

		//----------------------------------------------------------------------
		public static FundField Parse(string value)
		{
			// Matching is on the lowercased display label, so "pe ratio" gives PERatio but the
			// member name "PERatio" throws FormatException; a null value throws
			// NullReferenceException at ToLower.
			string v = value.ToLower();
			// Every member is tried in declaration order; the labels are distinct, so at most one
			// can match.
			FundField[] fields = (FundField[])Enum.GetValues(typeof(FundField));
			foreach (FundField f in fields)
			{
				if (ToString(f).ToLower() == v)
					return f;
			}

			throw new FormatException("Can not recognise price field type.");
		}

		//----------------------------------------------------------------------
		public static bool IsDerived(FundField field)
		{
			// The default label placed first is legal C# and changes nothing. Exactly five members
			// are derived: MarketCap, EarningsYield, PERatio, DividendYield and DividendCover.
			switch (field)
			{
				default: throw new ApplicationException("Unknown price field.");
				case FundField.TotalIssue:				return false;
				case FundField.AssetBacking:			return false;
				case FundField.EarningsPerShare:		return false;
				case FundField.DividendPerShare:		return false;
				case FundField.CurrentDividendAmount:	return false;
				case FundField.FrankedPercent:			return false;
				case FundField.GrossDividendAmount:		return false;
				case FundField.AnnualDividendPerShare:	return false;
				case FundField.MarketCap:				return true;
				case FundField.EarningsYield:			return true;
				case FundField.PERatio:					return true;
				case FundField.DividendYield:			return true;
				case FundField.DividendCover:			return true;
				case FundField.ExDate:					return false;
				case FundField.DividendPayableDate:		return false;
				case FundField.IndustryCode:			return false;
				case FundField.Sector:					return false;
				case FundField.IndustryGroup:			return false;
				case FundField.Industry:				return false;
				case FundField.SubIndustry:				return false;
				case FundField.Symbol:					return false;
			}
		}

		//----------------------------------------------------------------------
		public static bool IsStatic(FundField field)
		{
			// DividendCover is derived yet treated as static, which leaves MarketCap,
			// EarningsYield, PERatio and DividendYield as the only non-static fields.
			if (field == FundField.DividendCover)
				return true;
			return ! IsDerived(field);
		}

		//----------------------------------------------------------------------
		public static bool IsDate(FundField field)
		{
			// Only ExDate and DividendPayableDate are dates; this set does not overlap with the
			// string set below.
			switch (field)
			{
				case FundField.ExDate:
				case FundField.DividendPayableDate:
					return true;
				default:
					return false;
			}
		}

		//----------------------------------------------------------------------
		public static bool IsString(FundField field)
		{
			// The six classification and symbol fields are the only string-valued ones.
			switch (field)
			{
				case FundField.IndustryCode:
				case FundField.Sector:
				case FundField.IndustryGroup:
				case FundField.Industry:
				case FundField.SubIndustry:
				case FundField.Symbol:
					return true;
				default:
					return false;
			}
		}

		//----------------------------------------------------------------------
		public FundamentalValue()
		{

		}

		//----------------------------------------------------------------------
		protected FundamentalValue(SerializationInfo info, StreamingContext context)
		: base(info, context)
		{
			// Restores this type's fields after the base constructor has restored the inherited
			// ones.
			Serialization.DeSerialize(this, info, context, typeof(FundamentalValue));
		}

		//----------------------------------------------------------------------
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			Serialization.Serialize(this, info, context, typeof(FundamentalValue));
		}

		//----------------------------------------------------------------------
		public override void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Fundamental");
			// Writes the member name (for example "PERatio"), not the display label. Deserialize
			// reads it back with a case-insensitive Enum.Parse.
			writer.WriteAttributeString("field", _field.ToString());
			ModifySerialize(writer);
			writer.WriteEndElement();
		}

		//----------------------------------------------------------------------
		public static FundamentalValue Deserialize(XmlReader reader)
		{
			// A "field" attribute is required. Without one, an ApplicationException is thrown
			// before any child element is read.
			FundamentalValue fv = new FundamentalValue();

			// Read attribute.
			if (reader.MoveToAttribute("field"))
				fv.Field = (FundField)Enum.Parse(typeof(FundField), reader.Value, true);
			else
				throw new ApplicationException("Missing field attribute in Fundamental tag.");

			// Read nested elements.
			reader.MoveToElement();

			XmlHelper helper = new XmlHelper(reader);
			while (helper.ReadThisLevel(true))
			{
				// Child elements other than Modifier are skipped without error.
				if (reader.Name == "Modifier")
					fv.ReadXmlModifier(reader);
			}

			return fv;
		}

		//----------------------------------------------------------------------
		public FundField Field
		{
			get	{ return _field; }
			set	{ _field = value; }
		}

		//----------------------------------------------------------------------
		public override string BullScriptRaw
		{
			// For example, AssetBacking yields "Security.AssetBacking"; the display label is never
			// used in script text.
			get { return "Security." + _field.ToString(); }
		}

		//----------------------------------------------------------------------
		public override string Description
		{
			// The long label is used here, so AssetBacking is described as "Net Tangible Assets"
			// before modifiers adjust it.
			get	{ return ModifyDescription(ToString(_field)); }
		}

		//----------------------------------------------------------------------
		public override string ColumnName
		{
			get
			{
				string res;
				// Picks a short header per field (AssetBacking gives "NTA", PERatio gives "PE"),
				// and ModifyColumnName then adjusts it.
				switch (_field)
				{
					// As in ToString, this branch is reached only by an undefined enum value.
					default: throw new ApplicationException("Unknown price field.");
					case FundField.TotalIssue:				res = "Issued"; break;
					case FundField.AssetBacking:			res = "NTA"; break;
					case FundField.EarningsPerShare:		res = "EPS"; break;
					case FundField.DividendPerShare:		res = "DPS"; break;
					case FundField.CurrentDividendAmount:	res = "Cur Div"; break;
					case FundField.FrankedPercent:			res = "%Franked"; break;
					case FundField.GrossDividendAmount:		res = "Gross Div"; break;
					case FundField.AnnualDividendPerShare:	res = "Annual Div/Sh"; break;
					case FundField.MarketCap:				res = "Market Cap"; break;
					case FundField.EarningsYield:			res = "Earning Yield"; break;
					case FundField.PERatio:					res = "PE"; break;
					case FundField.DividendYield:			res = "Div Yield"; break;
					case FundField.DividendCover:			res = "Div Cover"; break;
					case FundField.ExDate:					res = "Ex Date"; break;
					case FundField.DividendPayableDate:		res = "Div Paid Date"; break;
					case FundField.IndustryCode:			res = "GICS Code"; break;
					case FundField.Sector:					res = "Sector"; break;
					case FundField.IndustryGroup:			res = "Ind Group"; break;
					case FundField.Industry:				res = "Industry"; break;
					case FundField.SubIndustry:				res = "Sub Ind"; break;
					case FundField.Symbol:					res = "Symbol"; break;
				}

				return ModifyColumnName(res); 
			}
		}

		//----------------------------------------------------------------------
		public override bool CacheInVariable
		{
	 		get { return false; }
		}
		//----------------------------------------------------------------------
		public override IDictionary GetAttributes()
		{
			// Attributes are built only for fields that need display formatting; the keys are read
			// by code that consumes GetAttributes.
			IDictionary attributes = new Hashtable();
			switch (_field)
			{
				case FundField.IndustryCode:
					// The mask string is passed on unchanged under the "textformat" key.
					attributes.Add("textformat", "00 00 00 00");
					break;
				case FundField.TotalIssue:
				case FundField.MarketCap:
					// TotalIssue and MarketCap get a "dp" value of 0 and FrankedPercent gets 2.
					attributes.Add("dp", 0);
					break;
				case FundField.FrankedPercent:
					attributes.Add("dp", 2);
					break;
				default:
					// All other fields return null here, so ModifyAttributes is never called for
					// them.
					return null;
			}
			return ModifyAttributes(attributes);
		}
		//----------------------------------------------------------------------
		protected override bool AllowBarModify()
		{
			// True only for the four non-static fields, for example true for PERatio and false for
			// DividendCover.
			return ! IsStatic(Field);
		}
		//----------------------------------------------------------------------
		protected override bool AllowValueModify()
		{
			// Refused for the two date fields and the six string fields, so for example Sector
			// gives false and EarningsPerShare gives true.
			return ! IsDate(Field) && ! IsString(Field);
		}
		//----------------------------------------------------------------------
	}
}
