/*
 * Static helpers that read and write alert securities as XML. Reading walks the current element
 * level and keeps Security elements that read without error, then returns them sorted. Writing
 * puts every security of every group inside one Securities element and swallows any exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;

namespace BelbeNix.BullAlert
{
	public class AlertUtils
	{
		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private AlertUtils() {}

        public static List<Security> DeSeriazeSecurities(XmlReader reader) 
        {
            List<Security> secList = new List<Security>();
            Hashtable hash = new Hashtable();
            XmlHelper helper = new XmlHelper(reader);
            
            while(helper.ReadThisLevel(true)) 
            {
                try {
                if (reader.Name == "Security") 
                {
                    Security sec = null;
                    try {
                        sec = SecurityFactory.ReadXmlSecurity(reader, true);
                    } catch {
                        // An unreadable Security is skipped and reading continues.
                        continue;
                    }
                    
                    // The Hashtable detects repeats using Security's own hash and equality.
                    if (sec != null && !hash.Contains(sec)) 
                    {
                        secList.Add(sec);
                        hash.Add(sec, null);
                    }
                }
                } catch {
                }

            }
            // Sorted by Security's own ordering.
            secList.Sort();
            return secList;
        }

        public static void SeriazeSecurities(XmlWriter writer, SecurityGroupCollection _securityGroups) 
		{
            try
            {
                writer.WriteStartElement("Securities");
                foreach (ISecurityGroup group in _securityGroups)
                {
                    foreach (Security sec in group.GetSecurities())
                    {
                        // A security that appears in several groups is written once per group.
                        sec.Serialize(writer);
                    }
                }
                writer.WriteEndElement();
            }
            catch { }
        }
	}
}
