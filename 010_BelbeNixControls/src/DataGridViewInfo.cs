/*
 * Captures a snapshot of a DataGridViewEx: its name, its sort column and direction, and each
 * column's name, display index and width. The snapshot can be written to and read back from XML.
 * Serialize emits a DataGridViewInfo element with Name, SortedColumn, SortOrder and a Columns list
 * whose entries ColumnInfo writes. Deserialize reads the children back by element name through
 * XmlHelper and hands each Column entry to ColumnInfo.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using BelbeNix.Utils;


namespace BelbeNix.Controls
{
    [Serializable()]
    public class DataGridViewInfo
    {
        private string _name = "";
        private string _sortedColumn = "";
        private SortOrder _sortOrder = SortOrder.None;
        private List<ColumnInfo> _columnInfoCollection;
        public string Name { get { return _name; } }
        public string SortedColumn { get { return _sortedColumn; } set { _sortedColumn = value; } }
        public SortOrder SortOrder { get { return _sortOrder; } set { _sortOrder = value; } }
        public List<ColumnInfo> ColumnInfoCollection { get { return _columnInfoCollection; } }

        //empty private constructor for serialization
        private DataGridViewInfo() { }

        public DataGridViewInfo(DataGridViewEx grid)
        {
            // A null grid leaves the empty name, the sort defaults and a null column list.
            if (grid == null)
                return;
            this._name = grid.Name;
            if (grid.SortedColumn != null)
                this._sortedColumn = grid.SortedColumn.Name;
            this._sortOrder = grid.SortOrder;
            _columnInfoCollection = new List<ColumnInfo>();
            // Columns are recorded in the order GetOrderedColumnCollection returns them.
            List<DataGridViewColumn> orderedColumns = grid.GetOrderedColumnCollection();
            foreach (DataGridViewColumn col in orderedColumns)
            {
                _columnInfoCollection.Add(new ColumnInfo(col.Name, col.DisplayIndex, col.Width));
            }
        }

        public void Serialize(XmlWriter writer)
        {

            writer.WriteStartElement("DataGridViewInfo");
            writer.WriteElementString("Name", this._name);
            writer.WriteElementString("SortedColumn", this._sortedColumn);
            // The enum name written here is the text Deserialize parses back.
            writer.WriteElementString("SortOrder", this._sortOrder.ToString());
            writer.WriteStartElement("Columns");
            foreach(ColumnInfo ci in _columnInfoCollection)
            {
                ci.Serialize(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public static DataGridViewInfo Deserialize(XmlReader reader)
        {
            DataGridViewInfo ret = new DataGridViewInfo();

            XmlHelper helper = new XmlHelper(reader);

            while (helper.ReadThisLevel(true))
            {
                // Unknown element names are ignored. If there is no Columns element, the column
                // list stays null.
                switch (reader.Name)
                {
                    case "Name":
                        ret._name = helper.ReadText();
                        break;
                    case "SortedColumn":
                        ret._sortedColumn = helper.ReadText();
                        break;
                    case "SortOrder":
                        // Enum.Parse is case-sensitive here and throws on a name that SortOrder
                        // does not define.
                        ret._sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), helper.ReadText());
                        break;
                    case "Columns":
                        ret._columnInfoCollection = DeserializeColumnInfoList(reader);
                        break;
                    default:
                        break;
                }
            }

            return ret;
        }

        private static List<ColumnInfo> DeserializeColumnInfoList(XmlReader reader)
        {
            List<ColumnInfo> retlist = new List<ColumnInfo>();
            XmlHelper helper = new XmlHelper(reader);

            while (helper.ReadThisLevel(true))
            {
                // An entry that throws while being read is skipped, so the rest of the list still
                // loads. Elements other than Column are ignored.
                try
                {
                    ColumnInfo ci = null;
                    if (reader.Name == "Column")
                    {
                        ci = ColumnInfo.Deserialize(reader);
                    }
                    if (ci != null)
                        retlist.Add(ci);
                }
                catch
                {
                }
            }
            return retlist;
        }
    }
}
