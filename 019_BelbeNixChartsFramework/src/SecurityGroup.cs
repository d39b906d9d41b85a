/*
 * Defines two security group types for the symbol tree. AllSymbolsGroup returns every security
 * from the current data source. When the source is CydeTo, its root node expands lazily into
 * index, sector, type and other branches. DefaultGroup forwards its securities, icon and source
 * support to the group held in Preferences.DefaultSecurityGroup, and wraps that group's name. Its
 * static helpers bold the tree node of whichever group matches that default, and move the bold
 * when the default changes. Both types write one empty XML element for persistence and pass binary
 * serialization through the shared Serialization helper.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using BelbeNix.BullCharts.Common;
using BelbeNix.ChartsFramework.Data;
using BelbeNix.Controls;
using BelbeNix.DataManager;
using BelbeNix.Utils;

namespace BelbeNix.ChartsFramework
{
    #region AllSymbolsGroup

    [Serializable]
	public class AllSymbolsGroup : SecurityGroup, ISerializable
	{
		public AllSymbolsGroup()
		{
		}

		/// <summary>
		/// The reader is not read: the element name alone identifies this group, so there is no
		/// state to restore.
		/// </summary>
		public AllSymbolsGroup(XmlReader reader)
		{
		}

		public static TreeNode CreateRootNode()
		{
			TreeNode node = new TreeNode();
			node.Tag = new AllSymbolsGroup();
			// Only a CydeTo source gets the placeholder, so only then does the root show an expand
			// marker and build sub-branches.
			if(SourceManager.Source==Source.CydeTo)
			{
				TreeHelper.AddDummyNode(node);
			}
			return node;
		}

		#region Serialization
		/// <summary>
		/// Serialization constructor: base state is restored first, then this type's fields through
		/// the shared helper; GetObjectData below writes them in the same order.
		/// </summary>
		protected AllSymbolsGroup(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(AllSymbolsGroup));
		}

		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(AllSymbolsGroup));
		}

		#endregion Serialization

		#region SecurityGroup Members
		public override bool Equivalent(SecurityGroup group)
		{
			// Equivalence is by type alone, so any two AllSymbolsGroup instances match each other.
			return group is AllSymbolsGroup;
		}

		public override SecurityList GetSecurities()
		{
			// With no data source there is no security list, and callers receive null.
			if (SourceManager.DataSource == null)
				return null;
			return SourceManager.DataSource.AllSecurities;
		}

		public override void Serialize(XmlWriter writer)
		{
			// Writes an empty AllSymbols element, which SecurityGroupReader maps back to this
			// type.
			writer.WriteElementString("AllSymbols", null);
		}

        public override string Name
		{
			get { return "All Securities"; }
		}

		public override int ImageIndex
		{
			get { return (int) ApplicationImages.All; }
		}

		public override bool SupportsCurrentSource
		{
			get { return true; }
		}

		public override void OnExpandNode(TreeNode node)
		{
			// Branches are built only on a root node that still has its placeholder, so later
			// expansions and nested nodes add nothing.
			if(node.Parent == null && TreeHelper.HasDummyNode(node))
			{
				node.Nodes.Clear();
				if (SourceManager.Source == Source.CydeTo)
				{
					// Index
					AddRootNode(node, IndexCompositionGroup.CreateRootNode());

					// Sector
					AddRootNode(node, IndustryGroup.CreateRootNode());
					// Type
					AddRootNode(node, SecurityTypeGroup.CreateRootNode());

					// Others
					AddRootNode(node, OtherSecGroup.CreateRootNode());
				}
			}
		}

		/// <summary>
		/// Skips a null node from CreateRootNode. The node's text and both icon indexes come from
		/// the group stored in its Tag, and the node is bolded if that group is the default scan
		/// group.
		/// </summary>
		private void AddRootNode(TreeNode parent, TreeNode node)
		{
			if (node == null) return;
			// set up the node?
			SecurityGroup group = (SecurityGroup)node.Tag;
			node.Text = group.Name;
			node.ImageIndex = group.ImageIndex;
			node.SelectedImageIndex = group.ImageIndex;
			parent.Nodes.Add(node);
			DefaultGroup.SetDefaultScanGroupColor(node);
		}

        public override bool CanDoAction(string action, object data)
        {
            // Scanning and plain sorting are offered for all securities; sorting by colour is
            // refused along with any unknown action.
            switch (action)
            {
                case "Scan":
                    return true;
                case "Sort":
                    return true;
                case "SortByColor":
                    return false;
                default:
                    return false;
            }
        }

        public override void DoAction(TreeNode node, string action, object data)
        {
            
        }
        

		#endregion
	}

    #endregion



    #region DefaultGroup

    /// <summary>
    /// Returns the default security group
    /// </summary>
    [Serializable]
	public class DefaultGroup : SecurityGroup, ISerializable
	{
		public DefaultGroup()
		{
		}

		public DefaultGroup(XmlReader reader) 
		{
		}

		public static TreeNode CreateRootNode()
		{
            return new TreeNode() {Tag=new DefaultGroup() };
		}

		#region Serialization
		protected DefaultGroup(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			Serialization.DeSerialize(this, info, context, typeof(DefaultGroup));
		}

		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Serialization.Serialize(this, info, context, typeof(DefaultGroup));
		}

		#endregion Serialization

		#region SecurityGroup Members
		public override bool Equivalent(SecurityGroup group)
		{
			return group is DefaultGroup;
		}

		public override SecurityList GetSecurities()
		{
			// The default is looked up on every call, so changing Preferences.DefaultSecurityGroup
			// changes what this group returns.
			return Preferences.DefaultSecurityGroup.GetSecurities();
		}

		public override void Serialize(XmlWriter writer)
		{
			writer.WriteElementString("DefaultGroup",null);
		}

        public override string Name
        {
            // For example, a default group named "All Securities" gives "Default (All
            // Securities)".
            get { return "Default (" + Preferences.DefaultSecurityGroup.Name + ")"; }
        }

        public override int ImageIndex
		{
			get { return Preferences.DefaultSecurityGroup.ImageIndex; }
		}

		public override bool SupportsCurrentSource
		{
			get {  return Preferences.DefaultSecurityGroup.SupportsCurrentSource; }
		}

		public override void OnExpandNode(TreeNode node)
		{
		}

		private void AddRootNode(TreeNode parent, TreeNode node)
		{
			if (node == null) return;
			// set up the node?
			SecurityGroup group = (SecurityGroup)node.Tag;
			node.Text = group.Name;
			node.ImageIndex = group.ImageIndex;
			node.SelectedImageIndex = group.ImageIndex;
			parent.Nodes.Add(node);
			SetDefaultScanGroupColor(node);
		}

		public override bool CanDoAction(string action, object data)
        {
            // Only scanning is allowed on the default group.
            return action == "Scan";
        }

        public override void DoAction(TreeNode node, string action, object data)
        {
            
        }
        #endregion

		public static void SaveDefaultGroup(SecurityGroup group)
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.None;
			group.Serialize(writer);

		}

		public static void SetDefaultScanGroupColor(TreeNode node)
		{
			// A node is bold when its group matches the current default. Otherwise NodeFont is set
			// to null so the node falls back to the tree's font, which also undoes an earlier
			// bold.
			if (node.Tag is SecurityGroup && ((SecurityGroup)node.Tag).Equivalent(Preferences.DefaultSecurityGroup as SecurityGroup))
			{
				TreeHelper.SetTreeNodeBold(node, true);
			}
			else
			{
				node.NodeFont = null;
			}
		}

		/// <summary>
		/// Preferences is updated before the walk, so SetDefaultScanGroupColor compares each node
		/// against the new default. Nodes matching the new group become bold, and nodes matching
		/// the old one are reset. For example, moving the default from group A to group B un-bolds
		/// A's nodes and bolds B's.
		/// </summary>
		public static void UpdateDefaulScanGroup(TreeView tree, SecurityGroup group)
		{
			if (tree == null || group == null)
				return;

			SecurityGroup oldDefault = Preferences.DefaultSecurityGroup as SecurityGroup;
			Preferences.DefaultSecurityGroup = group;
			// update the tree node tags?
			foreach (TreeNode node in TreeHelper.GetAllSubNodes(tree))
			{
				if (node.Tag != null && node.Tag is SecurityGroup)
				{
					SecurityGroup secGroup = (SecurityGroup)node.Tag;
					if (secGroup.Equivalent(group))
					{
						SetDefaultScanGroupColor(node);
					}	
					if (oldDefault!=null && secGroup.Equivalent(oldDefault))
					{
						SetDefaultScanGroupColor(node);
					}
				}
			}
		}
	}
    #endregion

}
