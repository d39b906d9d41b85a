using System.Xml;

namespace BelbeNix.BullCharts.Common
{
    /// <summary>
    /// An interface that reads a security group back from XML
    /// </summary>
    public interface ISecurityGroupReader
    {
        /// <summary>
        /// Reads a security group from the given reader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        ISecurityGroup ReadXmlSecurityGroup(XmlReader reader);
    }
}
