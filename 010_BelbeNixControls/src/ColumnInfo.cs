/*
 * Holds one column's name, display order and width, and round-trips them through XML as a single
 * Column element with three attributes.
 */
using System.Xml;

namespace BelbeNix.Controls
{
    public class ColumnInfo
    {

        public string Name;
        public int Order;
        public int Width = 60;

        /// <summary>
        /// Used only by Deserialize, which fills fields from attributes; Width keeps its default of
        /// 60 when no width attribute is present.
        /// </summary>
        private ColumnInfo()
        {
        }

        public ColumnInfo(string name, int order, int width)
        {
            Name = name;
            Order = order;
            Width = width;
        }

        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("Column");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("order", Order.ToString());
            writer.WriteAttributeString("width", Width.ToString());
            writer.WriteEndElement();
        }

        public static ColumnInfo Deserialize(XmlReader reader)
        {
            ColumnInfo result = new ColumnInfo();

            // Walks the attributes of the element the reader is on and ignores unknown names; the
            // reader is left on an attribute node, and a non-numeric order or width makes
            // XmlConvert throw FormatException.
            while (reader.MoveToNextAttribute())
            {

                switch (reader.Name)
                {
                    case "name":
                        result.Name = reader.Value;
                        break;
                    case "order":
                        result.Order = System.Xml.XmlConvert.ToInt32(reader.Value);
                        break;
                    case "width":
                        result.Width = System.Xml.XmlConvert.ToInt32(reader.Value);
                        break;
                }
            }

            return result;
        }
    }
}
