/*
 * The table is built once, in the constructor. The Name and Value columns come first. Then each
 * Column element adds a ColumnInfo, a row with its name and an empty value, and a gadget entity
 * for that row. GadgetChanged is raised once, after every row exists.
 */
using System;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A two-column table of names and values: one row per "Column" element of the rule, each
    /// showing one value of the device its Device attribute names.
    /// </summary>
    public class PairTableGadget : TableGadgetBase
    {
        public PairTableGadget(DisplayRuleParser parser)
            : base(parser)
        {
            ParseTableStructure();
        }

        protected override void ParseTableStructure()
        {
            _dataSourceTable.Columns.Add("Name", typeof(object));
            _dataSourceTable.Columns.Add("Value", typeof(object));

            XPathNodeIterator columnIterator = _parser.Select("./ns:Column");
            foreach (XPathNavigator nvg in columnIterator)
            {
                // Moving the parser onto this element makes the relative ./ns: queries below read
                // this column's children. The parser stays on the last column afterwards.
                _parser.CurrentNavigator = nvg;
                ColumnInfo info = new ColumnInfo(DisplayRuleParser.GetLocalizedValueFromNameElement(_parser.SelectSingleNode("./ns:Name")));
                // The Device attribute is read as hex, so "C9" gives 201.
                info.DeviceAddr = Convert.ToInt32(nvg.GetAttribute("Device", ""), 16);
                info.ProtocolID = nvg.GetAttribute("ProtocolID", "");

                XPathNavigator valueNavigator = _parser.SelectSingleNode("./ns:Value/ns:Type");
                if (valueNavigator != null) info.Type = valueNavigator.Value;
                valueNavigator = _parser.SelectSingleNode("./ns:Value/ns:Unit");
                if (valueNavigator != null) info.Unit = valueNavigator.Value;
                // Counts the columns added so far, so the first gets 0 and the second 1.
                info.OriginalX = _columnInfos.Count;
                _columnInfos.Add(info);

                _dataSourceTable.Rows.Add(info.Name, null);
                // Passes the index of the row just added and 1, the Value column's index, with the
                // column's device and info.
                CreateGadgetValueEntity(info.DeviceAddr, _dataSourceTable.Rows.Count - 1, 1, info);
            }
            OnGadgetChangedEvent();
        }
    }
}
