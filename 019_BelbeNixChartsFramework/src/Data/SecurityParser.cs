/*
 * Turns a stored security string back into a Security, choosing the type from its second field.
 * The string is split on '|' with '\\' given to StringTools.Split. A single field gives a
 * GenericSecurity, "csv" or "ms" in any case goes to the matching Deserialize, and any other tag
 * keeps only the first field as a generic symbol.
 */
using System;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework.Data
{
	public sealed class SecurityParser
	{
		private SecurityParser () {}

		public static BullCharts.Common.Security Parse(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			string[] bits = StringTools.Split(value, '|', '\\');
			if (bits == null || bits.Length == 0)
				return null;

			// previous versions of bullcharts only supported MetaStock, so
			// we can't assume a string is MetaStock
			if (bits.Length == 1)
				return new GenericSecurity(value);

			string firstToken = bits[1].ToLower();
			switch (firstToken)
			{
				case "csv":
					return CsvSecurity.Deserialize(value);

				case "ms":
					return MetaStockSecurity.Deserialize(value);

				default:
					return new GenericSecurity(bits[0]);
			}
		}
	}
}
