/*
 * Builds a tree branch for alerts that fills itself in only when opened. The branch has a root
 * folder node that starts with a placeholder child. On first expansion the placeholder is swapped
 * for two child groups: one lists securities from active alerts and the other from inactive ones.
 * The folder itself returns no securities and writes nothing when serialized. Each child group
 * asks the application's alert controller for its list every time its securities are requested.
 * Neither type accepts actions or counts as equivalent to another group.
 */
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;

namespace BelbeNix.ChartsFramework
{
    internal class AlertWatchListFolder : SecurityGroup
    {
        public static TreeNode CreateRootNode()
        {
            // The placeholder child makes the tree draw an expand marker before any real children
            // exist; OnExpandNode later replaces it.
            TreeNode nod= SecurityGroup.MakeNode(new AlertWatchListFolder { _name = "Alerts" }); 
            TreeHelper.AddDummyNode(nod);
            return nod;
        }

        private string _name;
        #region SecurityGroup Members

        public override SecurityList GetSecurities()
        {
            return null;
        }

        public override string Name
        {
            get { return _name; }
        }

        public override int ImageIndex
        {
            get { return (int)ApplicationImages.WatchListRoot; }
        }

        public override void Serialize(XmlWriter writer)
        {
            
        }

        public override bool SupportsCurrentSource
        {
            get { return true; }
        }

        public override void OnExpandNode(TreeNode node)
        {
            // Children are built only while the placeholder is present, and clearing the nodes
            // first removes that placeholder so it is not left beside the two groups.
            if (TreeHelper.HasDummyNode(node))
            {
                node.Nodes.Clear();
                TreeNode child = SecurityGroup.MakeNode(new AlertWatchListGroup("Active"));
                node.Nodes.Add(child);
                // Equivalent always returns false for an alert group, so this call resets the
                // child's font rather than bolding it.
                DefaultGroup.SetDefaultScanGroupColor(child);

                child = SecurityGroup.MakeNode(new AlertWatchListGroup("Not Active"));
                node.Nodes.Add(child);
                DefaultGroup.SetDefaultScanGroupColor(child);
            }
        }

        public override bool CanDoAction(string action, object data)
        {
            return false;
        }

        public override void DoAction(TreeNode node, string action, object data)
        {
           
        }
        #endregion

        public override bool Equivalent(SecurityGroup group)
        {
            return false;
        }

    }



    internal class AlertWatchListGroup : SecurityGroup
    {
        private string _name = "";

        public AlertWatchListGroup(string name)
        {
            _name = name;
        }

        #region SecurityGroup Members

        public override SecurityList GetSecurities()
        {

            SecurityList alerts = new SecurityList();
            // The name doubles as the filter: only the exact name "Active" selects active alerts,
            // and any other name, including "Not Active", selects inactive ones.
            bool IsActive=_name=="Active";

            // A new list is built on every call, so the result reflects the controller's alerts at
            // that moment.
            foreach (var al in AppRoot.Root.AlController.GetSecurityList(IsActive))
            {
                alerts.Add(al);
            } 
               
            
            return alerts;
        }

        public override string Name
        {
            get { return _name; }
        }

        public override int ImageIndex
        {
            get { return (int)ApplicationImages.WatchListRoot; }
        }

        public override void Serialize(XmlWriter writer)
        {

        }

        public override bool SupportsCurrentSource
        {
            get { return true; }
        }

        public override void OnExpandNode(TreeNode node)
        {
        }

       

        public override bool CanDoAction(string action, object data)
        {
            return false;
        }

        public override void DoAction(TreeNode node, string action, object data)
        {
           
        }

        #endregion

        public override bool Equivalent(SecurityGroup group)
        {
            return false;
        }
    }
}
