/*
 * Builds a table gadget whose columns come from the display rule's Column elements, with a fixed
 * address column in front, and fills it with one row per device. The constructor reads the card
 * view settings and then parses the column structure, so the DataTable has its columns before
 * AddDeviceRow is called. Each added row puts the two-digit user address in column 0 and hands
 * every other cell to CreateGadgetValueEntity. ResetDataField empties the rows and values but
 * keeps the columns.
 */
using System;
using System.Collections.Generic;
using TalbeNia.Shared;
using System.Xml.XPath;
using System.Data;

namespace TalbeNia.Shared.Gadget
{
    public class ColumnTableGadget : TableGadgetBase
    {
        /// <summary>
        /// Filled by the constructor, either from the CardViewAppearance element or with card view
        /// off and both widths set to -1.
        /// </summary>
        private CardViewAppearance _cardViewAppearance;
        public CardViewAppearance MyCardViewAppearance
        {
            get
            { 
                return _cardViewAppearance; 
            }
        }

        public ColumnTableGadget(DisplayRuleParser parser)
            : base(parser)
        {
            // Looked up relative to the parser's current node before ParseTableStructure moves
            // CurrentNavigator onto the column nodes.
            XPathNavigator cardViewNvg = _parser.SelectSingleNode("ns:CardViewAppearance");
            if (cardViewNvg != null)
            {
                _cardViewAppearance = DisplayRuleParser.GetCardViewAppearance(cardViewNvg);
            }
            else
            {
                _cardViewAppearance.ApplyCardView = false;
                _cardViewAppearance.CellWidth = -1;
                _cardViewAppearance.LabelWidth = -1;
            }

            ParseTableStructure();
        }


        protected override void ParseTableStructure()
        {
            int originalInit = 0;

            XPathNodeIterator columnIterator = _parser.Select("./ns:Column");
            // The address column is added first, so it is always column 0, which AddDeviceRow
            // fills with the user address rather than a gadget value.
            _columnInfos.Add(new ColumnInfo("Addr"));
            foreach (XPathNavigator nvg in columnIterator)
            {
                // Pointing the parser at this Column node makes the relative selects below read
                // this column's own children; after the loop the parser stays on the last column.
                _parser.CurrentNavigator = nvg;
                XPathNodeIterator nameIterator = _parser.Select("./ns:Name");
                nameIterator.MoveNext();
                string name = DisplayRuleParser.GetLocalizedValueFromNameElement(nameIterator.Current);

                ColumnInfo info = new ColumnInfo(name);

                string device = nvg.GetAttribute("Device", "");
                if (device != string.Empty)
                {
                    // Device is read as hexadecimal, so "1A" gives 26; a value that is not hex
                    // makes Convert.ToInt32 throw FormatException.
                    info.DeviceAddr = Convert.ToInt32(device, 16);
                }
                info.ProtocolID = nvg.GetAttribute("ProtocolID", "");

                // The MultiValue, Type and Unit children are optional; when one is absent the
                // ColumnInfo keeps its existing value for that field.
                nameIterator = _parser.Select("./ns:Value/ns:MultiValue");
                if (nameIterator.Count > 0)
                {
                    nameIterator.MoveNext();
                    info.MultiValue = Convert.ToInt16(nameIterator.Current.Value);
                }

                nameIterator = _parser.Select("./ns:Value/ns:Type");
                if (nameIterator.Count > 0)
                {
                    nameIterator.MoveNext();
                    info.Type = nameIterator.Current.Value;
                }

                nameIterator = _parser.Select("./ns:Value/ns:Unit");
                if (nameIterator.Count > 0)
                {
                    nameIterator.MoveNext();
                    info.Unit = nameIterator.Current.Value;
                }
                
                // Counts only parsed Column elements, so the first one gets 0 even though it sits
                // at table index 1, after the address column.
                info.OriginalX = originalInit;

                if (nvg.GetAttribute("Width", "") != string.Empty)
                    info.Width = Convert.ToInt16(nvg.GetAttribute("Width", ""));
                _columnInfos.Add(info);

                originalInit++;
            }

            // Every ColumnInfo, the address column included, becomes an object-typed DataColumn;
            // DataTable throws DuplicateNameException if two column names repeat.
            foreach (ColumnInfo column in _columnInfos)
            {
                DataColumn dbColumn = new DataColumn(column.Name, typeof(object));
                _dataSourceTable.Columns.Add(dbColumn);
            }

        }

        public void AddDeviceRow(DeviceUnit device)
        {
            // Devices whose address lies outside the valid range get no row and raise no change
            // event.
            if (!_validDeviceAddressRange.Contains(device.Address))
                return;

            // Placeholder objects give the new row one value per column, so its cells can be
            // indexed before the real values are written.
            List<object> rowItems = new List<object>(_columnInfos.Count);
            for (int i = 0; i < _columnInfos.Count; i++)
            {
                rowItems.Add(new object());
            }

            _dataSourceTable.Rows.Add(rowItems.ToArray());

            int row = _dataSourceTable.Rows.Count - 1;
            int col = 0;
            foreach (ColumnInfo column in _columnInfos)
            {
                if (col == 0)
                {
                    // D2 pads to at least two digits, so user address 5 shows as "05" and 123
                    // stays "123".
                    _dataSourceTable.Rows[row][col] = string.Format( "{0:D2}", device.UserAddress);      // User Address
                }
                else
                {
                    // The other cells are built from the device's Address rather than its
                    // UserAddress, and are located by row and column index.
                    CreateGadgetValueEntity(device.Address, row, col, column);
                }

                col++;
            }

            OnGadgetChangedEvent();
        }



        public override void ResetDataField()
        {
            base.ResetDataField();
            // Columns are kept; AcceptChanges after the clear leaves the table with no pending
            // changes.
            _valueDictionary.Clear();
            _dataSourceTable.Rows.Clear();
            _dataSourceTable.AcceptChanges();
        }
    }
}
