using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace BelbeNix.Data.ASX
{
	/// <summary>
	/// This file defines the structure of the Issuer Summary File. The file indicates the characteristics of all current and recently removed issuers of ASX Listed securities. 
	/// </summary>
	/// <remarks>
	/// <P>
	/// An issuer is any company which has a responsibility to ASX in regard to ensuring that a particular security is properly traded on public markets. In almost all cases, this is directly related to that company having lodged a Prospectus or a distribution offer with ASX in order to raise funds from the public.
	/// </P>
	/// <P>
	/// The current Issuer Status Flag indicates the current status of the issuer of the security. Status E is often applied in cases where the issuer has been removed from the list for an extended period of time and has not resumed trading.
	/// Securities which are inactive take this status upon their suspension from the list, or when certain events occur in relation to the issuer. For example, a merger, takeover or delisting. Securities with an Issuer Status Flag of 'E' will continue to receive 'E' status until the issuer is deleted from the list.
	/// </P>
	/// <P>
	/// As of 8th December 2003 the file has been modified to indicate previous as well as current record information. Theis is to add additional value to the file and provides previous and current mapping of:
	/// <LI>ASX Issuer code to head office office address previous and current.</LI>
	/// <LI>ASX Issuer code to home branch previous and current.</LI>
	/// <LI>ASX Issuer code to industry sub group description previous and current.</LI>
	/// </P>
	/// </remarks>
	[Serializable]
	public class IssuerDetails
	{
		/// <summary>
		/// A cache for the column list, built on first use and shared by all instances.
		/// </summary>
		static private string	Fields = String.Empty;

		/// <summary>
		/// The code which identifies the security on the ASX market.
		/// </summary>
		public string XX_E_Symbol;

		/// <summary>
		/// That value which stipulates special attributes of each record: 
		/// <LI>E - Indicates that the record relates to an inactive or suspended company. Often indicates that the issuer was long term suspended.</LI>
		/// <LI>W - Indicates that the record relates to a company which is currently in the official list. This indicator was a special indicator for companies which no longer appeared on the official list. (no longer in use)</LI>
		/// </summary>
		public string XX_File_Content_Indicator;		

		/// <summary>
		/// The name of the issuer that is listed on the ASX.
		/// </summary>
		public string XX_Issuer_Name;		

		/// <summary>
		/// An abbreviated name used by the listed company for official purposes.
		/// </summary>
		/// <remarks>
		/// The "Short Name" or "Shortened name" is the name of the listed company, depending upon the industry in which it operates. The issuer of ASX listed securities operate in a range of industry segments.
		/// </remarks>
		public string XX_Issuer_Abbreviated_Name;		
		
		/// <summary>
		/// A short form of the name of the listed company.
		/// </summary>
		/// <remarks>
		/// The "Short Name" or "Shortened name" is the name of the listed company, depending upon the industry in which it operates. The issuer of ASX listed securities operate in a range of industry segments.
		/// </remarks>
		public string XX_Issuer_Short_Name;		
		
		/// <summary>
		/// Indicates that the issuer is :
		/// <LI>A Listed Company (ie an Australian Company which has listed)</LI>
		/// <LI>A Listed Foreign Company (A foreign company which is incorparated outside of Australia)</LI>
		/// <LI>An Exchange Traded Fund</LI>
		/// </summary>
		public string XX_Issuer_Type;		
		
		/// <summary>
		/// Placeholder
		/// </summary>
		public string XX_Foreign_Currency;		
		
		/// <summary>
		/// Placeholder
		/// </summary>
		public string XX_Industry_Sub_Group;		
		
		/// <summary>
		/// In the case where the issuer of the security is defined as an Australian Company, this attribute shows whether that company was incorporated in Australia or not.
		/// </summary>
		public string XX_Incorporation_Status;		
		
		/// <summary>
		/// The home branch code (or as shown in ASX terms "home exchange") defines the home office, or branch of the ASX where the company is listed. Generally issuers which have been incorporated in Australia will have a home exchange of Australia. This value is not generally used for any reporting purpose.
		/// </summary>
		public string XX_Home_Branch;		
		
		/// <summary>
		/// Indicates the place where the company has chosen to have its registry operated.
		/// </summary>
		public string XX_Share_Register_Locations;		

		/// <summary>
		/// Placeholder
		/// </summary>
		public string XX_Contract_Note_Attention;
		
		/// <summary>
		/// Placeholder
		/// </summary>
		public string XX_Foreign_Listing;		

		/// <summary>
		/// Placeholder
		/// </summary>
		public string XX_IndustryID;	

		/// <summary>
		/// Allows access into fields in this class using field names.
		/// </summary>
		public object this[string field_name] 
		{
			// Names are matched without the XX_ prefix and ignoring case; unknown names return
			// null instead of throwing.
			get 
			{
				FieldInfo field = FindField(field_name);
				if (field != null) 
					return field.GetValue( this );
				else 
					return null;
			}
		}

		/// <summary>
		/// Returns the table name in the ASX database that these issuer details would be inserted into.
		/// </summary>
		/// <returns></returns>
		static public string GetTableName() 
		{
			return "E_SignalE_Issuers";
		}

		/// <summary>
		/// Returns an SQL insert command for inserting instance into the asx database.
		/// </summary>
		public string GetInsertCommand()
		{
			// The statement ends with "; " so several inserts can be joined into one batch.
			string sql = "INSERT INTO {0} ({1}) VALUES({2}); ";

			string values = string.Empty;
		
			// The values follow GetFields order, which matches the column list built in GetFields.
			foreach (FieldInfo field in typeof(IssuerDetails).GetFields()) 
			{
				string name = field.Name;
				// Only public fields with the XX_ prefix become columns.
				if (field.IsPublic && name.StartsWith("XX_"))
				{
					// "++" is a temporary separator, replaced with commas once the trailing one is
					// trimmed.
					string format = (field.FieldType == typeof(string))	? "'{0}'++"	: "{0}++";
					// A null field is written as an empty value.
					values += string.Format(format, 
						Convert.ToString(field.GetValue(this)).Replace("'","''"));
				}
			}
			// Trim removes "+" characters from both ends, including any that belong to the last
			// value.
			values = values.Trim("++".ToCharArray()).Replace("++", ",");

			sql = string.Format(sql, GetTableName(), GetFields(), values);

			return sql;
		}

		/// <summary>
		/// Finds the field in this class.
		/// </summary>
		/// <remarks>
		/// Needed to allow easy access to fields in this class using field names.
		/// </remarks>
		static public bool IsValidField(string field_name) 
		{
			return FindField(field_name) != null;
		}

		/// <summary>
		/// Finds the field in this class.
		/// </summary>
		/// <remarks>
		/// Needed to allow easy access to fields in this class using sql column names.
		/// </remarks>
		static private FieldInfo FindField(string field_name) 
		{
			foreach (FieldInfo field in typeof(IssuerDetails).GetFields()) 
			{
				string name = field.Name;
				if (field.IsPublic && name.StartsWith("XX_")) 
				{
					name = name.Substring(3);
					// Comparison ignores case, e.g. "issuer_name" finds XX_Issuer_Name; a null
					// name throws.
					if (name.ToLower().Equals(field_name.ToLower())) 
						return field;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a list of all fields in this class.
		/// </summary>
		/// <remarks>
		/// Needed to allow easy insertion of fields into tables based on sql column names.
		/// </remarks>
		static private string GetFields() 
		{
			// Built on first use; concurrent first calls may each build the list, but only a
			// complete list is stored.
			if (Fields.Equals(string.Empty))
			{
				string fields = string.Empty;
				foreach (FieldInfo field in typeof(IssuerDetails).GetFields()) 
				{
					string name = field.Name;

					if (field.IsPublic && name.StartsWith("XX_")) 
					{
						name = name.Substring(3);
						// Names are bracketed so that they are read as SQL Server identifiers.
						fields += string.Format("[{0}]++", name);
					}
				}

				Fields = fields.Trim("++".ToCharArray()).Replace("++", ",");
			}

			return Fields;
		}

		/// <summary>
		/// Gets/sets the ASX Symbol.
		/// </summary>
		public string Symbol
		{
			// Symbol wraps XX_E_Symbol, so it does not add a column of its own.
			get { return XX_E_Symbol; }
			set { XX_E_Symbol = value; }
		}
	}
}
