/*
 * Holds one listed security's data in public "XX_"-prefixed fields and reaches them by reflection.
 * The string indexer and IsValidField look a field up by its unprefixed name through FindField.
 * GetInsertCommand turns the same fields into one SQL INSERT statement, with a column list from
 * GetFields that is built once and cached in a static field.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace BelbeNix.Data.ASX
{
	/// <summary>
	/// Details of an ASX listed company.
	/// </summary>
	[Serializable]
	public class SecurityDetails
	{
		public string XX_E_Symbol;
		public string XX_Security_Abbreviated_Description;
		public int XX_Security_Type;
		public decimal XX_Total_Class_Issue;
		public decimal XX_Par_Value;
		public decimal XX_Paid_Up_Value;
		public decimal XX_Asset_Backing;
		public decimal XX_Earnings_Rate_Per_Share;
		public decimal XX_Dividend_Rate_Per_Share;
		public string XX_Statex_Footnote;
		public string XX_Dividend_Paid_Months;
		public decimal XX_Current_Dividend_Amount;
		public decimal XX_Scrip_Dividend_Amount;
		public string XX_Dividend_Type;
		public string XX_Dividend_Payable_Date;
		public string XX_Ex_Date;
		public decimal XX_Franked_Percent;
		public decimal XX_Gross_Dividend_Amount;
		public decimal XX_Total_Annual_Dividend_Rate_Per_Share;

		public object this[string field_name]
		{ get
			{
				// Returns null both for an unknown name and for a field whose value is null, so
				// the two cases look the same to a caller.
				FieldInfo field = FindField(field_name);
				if(field != null)
				{
					return field.GetValue(this);
				}
				return null;
			} }

		public static bool IsValidField(string field_name)
		{
			return FindField(field_name) != null;
		}

		public static string GetTableName()
		{
			return "E_SignalE_Securities";
		}

		public string GetInsertCommand()
		{
			string insert = "INSERT INTO {0} ({1}) VALUES({2}); ";
			string values = string.Empty;
			FieldInfo[] fields = typeof(SecurityDetails).GetFields();
			foreach(FieldInfo field in fields)
			{
				string name = field.Name;
				if(field.IsPublic && name.StartsWith("XX_"))
				{
					// Strings are quoted and other types are written bare; each value ends with a
					// "++" marker that later becomes a comma.
					string format = (field.FieldType == typeof(string)) ? "'{0}'++" : "{0}++"; 
					// A null field is written as an empty value.
					values += string.Format(format, Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture).Replace("'", "''"));
				}
			}
			// Trimming strips the final marker and Replace turns the rest into commas, e.g.
			// "'BHP'++5++" becomes "'BHP',5".
			values = values.Trim("++".ToCharArray()).Replace("++", ",");
			insert = string.Format(insert, GetTableName(), GetFields(), values);
			return insert;
		}

		private static FieldInfo FindField(string field_name)
		{
			FieldInfo[] fields = typeof(SecurityDetails).GetFields();
			foreach(FieldInfo field in fields)
			{
				string name = field.Name;
				if(field.IsPublic && name.StartsWith("XX_"))
				{
					name = name.Substring(3);
					// Case-insensitive match on the name after "XX_", so "e_symbol" finds
					// XX_E_Symbol but "symbol" finds nothing; a null name throws
					// NullReferenceException.
					if(name.ToLower().Equals(field_name.ToLower()))
					{
						return field;
					}
				}
			}
			return null;
		}

		private static string Fields = string.Empty;
		private static string GetFields()
		{	
			// The column list is computed on the first call only and reused by every later INSERT.
			if(Fields.Equals(string.Empty))
			{
				string list = string.Empty;
				FieldInfo[] fields = typeof(SecurityDetails).GetFields();
				foreach(FieldInfo field in fields)
				{
					string name = field.Name;
					if(field.IsPublic && name.StartsWith("XX_"))
					{
						name = name.Substring(3);
						list += string.Format("[{0}]++", name);
					}
				}
				Fields = list.Trim("++".ToCharArray()).Replace("++", ",");
			}
			return Fields;
		}

		/// <summary>
		/// Company code.
		/// </summary>
		public string Symbol
		{
			get
			{
				return XX_E_Symbol;
			}
			set
			{
				XX_E_Symbol = value;
			}
		}

        /// <summary>
        /// Security issuer.
        /// </summary>
        public string Issuer
        {
            get
            {
                // Takes the first three characters, e.g. "BHPN" gives "BHP"; a null symbol or one
                // shorter than three characters throws.
                return Symbol.Substring(0, 3);
            }
        }
	}
}
