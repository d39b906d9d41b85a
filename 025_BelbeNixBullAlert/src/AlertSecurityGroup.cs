/*
 * Presents a named list of securities as an ISecurityGroup for alerts. The constructor keeps the
 * passed list itself, so later changes to that list show in GetSecurities, which copies it into a
 * new SecurityList on each call. Serialize writes nothing, and ImageIndex is always 0.
 */
using System.Collections.Generic;
using System.Xml;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullAlert
{
    class AlertSecurityGroup : ISecurityGroup
    {
        private string _name = "";
        private List<Security> _securities = new List<Security>();

        public AlertSecurityGroup(string name, List<Security> securities)
        {
            _name = name;
            _securities = securities;
        }

        public SecurityList GetSecurities() 
        {
            SecurityList secList = new SecurityList();

            foreach (Security sec in _securities)
            {
                secList.Add(sec);
            }
            return secList;
        }

        public string Name
        {
            get { return _name; }
        }

        public int ImageIndex	
        {
            get { return 0; }
        }

        public void Serialize(XmlWriter writer)
        {
            return;
        }

        public bool SupportsCurrentSource
        {
            get { return true; }
        }
    }
}
