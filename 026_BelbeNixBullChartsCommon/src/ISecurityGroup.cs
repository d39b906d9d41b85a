using System.Xml;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// An interface supported by a valid security group
    /// </summary>
    public interface ISecurityGroup
    {
        /// <summary>
        /// Gets the list of securities that belong to the group
        /// </summary>
        /// <returns></returns>
        SecurityList GetSecurities();

        /// <summary>
        /// Name of the group
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The ImageIndex used to display the group in the security tree
        /// </summary>
        int ImageIndex { get; }

        /// <summary>
        /// Serializes the group into an XML string
        /// </summary>
        /// <param name="writer"></param>
        void Serialize(XmlWriter writer);

        /// <summary>
        /// Indicates whether the group is set to follow the current group or not
        /// </summary>
        bool SupportsCurrentSource { get; }
    }
}
