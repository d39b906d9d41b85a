/*
 * Abstract base for a named group of securities that appears as a node in a tree view. Subclasses
 * supply the name and image, list the group's securities, fill child nodes on expand, and decide
 * and perform tree actions. They also write the group as XML and test whether two groups are
 * equivalent. Binary serialization is passed to BelbeNix.Utils.Serialization in both directions,
 * with SecurityGroup given as the type.
 */
namespace BelbeNix.BullCharts.Common;
[System.Serializable]
public abstract class SecurityGroup : BelbeNix.BullCharts.Common.ISecurityGroup, System.Runtime.Serialization.ISerializable
{
    public abstract string Name { get; }
    public abstract int ImageIndex { get; }
    public abstract bool SupportsCurrentSource { get; }
    public abstract BelbeNix.BullCharts.Common.SecurityList GetSecurities();
    public abstract void OnExpandNode(System.Windows.Forms.TreeNode node);
    public abstract bool CanDoAction(string action, object data);
    public abstract void DoAction(System.Windows.Forms.TreeNode node, string action, object data);
    public abstract void Serialize(System.Xml.XmlWriter writer);
    public abstract bool Equivalent(BelbeNix.BullCharts.Common.SecurityGroup group);
    protected SecurityGroup()
    {
    }
    protected SecurityGroup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        // Runs when a serialized group is read back, and hands the stored values to the shared
        // helper.
        BelbeNix.Utils.Serialization.DeSerialize(this, info, context, typeof(BelbeNix.BullCharts.Common.SecurityGroup));
    }
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
    public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
        BelbeNix.Utils.Serialization.Serialize(this, info, context, typeof(BelbeNix.BullCharts.Common.SecurityGroup));
    }
    protected static System.Windows.Forms.TreeNode MakeNode(BelbeNix.BullCharts.Common.SecurityGroup group)
    {
        // The same ImageIndex is used for the normal and the selected image, so the icon does not
        // change when the node is selected.
        System.Windows.Forms.TreeNode node = new(group.Name, group.ImageIndex, group.ImageIndex);
        // Tag holds the group, so tree event handlers can get the group back from the node.
        node.Tag = group;
        return node;
    }
}
