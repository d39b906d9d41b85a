using System;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework.Data
{
	/// <summary>
	/// Makes the program's securities for the shared code: from a symbol, from what is dropped on
	/// a window, and from the Security element that Misc.SerializeSecurity writes.
	/// </summary>
	public class AppSecurityFactory : SecurityFactory
	{
		protected override Security CreateSecurity(string symbol)
		{
			return new GenericSecurity(symbol);
		}

		protected override bool FactGetDroppedSecurityPresent(IDataObject dropObject)
		{
			return dropObject.GetDataPresent(typeof(Security)) || dropObject.GetDataPresent(typeof(GenericSecurity))
				|| dropObject.GetDataPresent(typeof(string));
		}

		protected override Security FactGetDroppedSecurity(IDataObject dropObject)
		{
			if (dropObject.GetDataPresent(typeof(Security)))
				return (Security)dropObject.GetData(typeof(Security));
			if (dropObject.GetDataPresent(typeof(GenericSecurity)))
				return (Security)dropObject.GetData(typeof(GenericSecurity));
			if (dropObject.GetDataPresent(typeof(string)))
			{
				string text = ((string)dropObject.GetData(typeof(string))).Trim();
				return text.Length == 0 ? null : SecurityParser.Parse(text);
			}
			return null;
		}

		protected override Security FactReadXmlSecurity(XmlReader reader)
		{
			return FactReadXmlSecurity(reader, false);
		}

		/// <summary>
		/// Reads &lt;Security symbol color comment&gt; and its location element (MetaStock or
		/// CsvFile); without one the security is a plain symbol of the data source.
		/// </summary>
		protected override Security FactReadXmlSecurity(XmlReader reader, bool SkipLoadInfoMetastock)
		{
			string symbol = reader.GetAttribute("symbol");
			string color = reader.GetAttribute("color");
			string comment = reader.GetAttribute("comment");
			int colorSeq = color == null ? -1 : XmlConvert.ToInt32(color);

			Security security = null;
			if (!reader.IsEmptyElement)
			{
				int depth = reader.Depth;
				while (reader.Read() && reader.Depth > depth)
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.Name == "MetaStock")
						security = MetaStockSecurity.Deserialize(reader, symbol, colorSeq, comment, SkipLoadInfoMetastock);
					else if (reader.Name == "CsvFile")
					{
						security = CsvSecurity.Deserialize(reader, symbol);
						security.Comment = comment;
					}
				}
			}
			return security ?? new GenericSecurity(symbol, colorSeq, comment);
		}
	}
}
