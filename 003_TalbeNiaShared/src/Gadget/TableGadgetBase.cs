using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A gadget shown as a table: one DataTable whose cells hold the gadget entities. The element's
    /// Layout attribute says where it docks, its AddressRange children which devices it takes,
    /// and its TableAppearance child how the table looks.
    /// </summary>
    public abstract class TableGadgetBase : GadgetBase
    {
        protected List<ColumnInfo> _columnInfos;
        protected DataTable _dataSourceTable;
        protected List<int> _validDeviceAddressRange;
        private GadgetDockStyle _layout;
        private TableAppearance _tableAppearance;

        protected TableGadgetBase(DisplayRuleParser parser)
            : base(parser)
        {
            _columnInfos = new List<ColumnInfo>();
            _dataSourceTable = new DataTable();
            _validDeviceAddressRange = new List<int>();

            string layout = parser.CurrentNavigator.GetAttribute("Layout", "");
            _layout = layout != string.Empty ? (GadgetDockStyle)Enum.Parse(typeof(GadgetDockStyle), layout) : GadgetDockStyle.PanelFill;

            foreach (XPathNavigator rangeNavigator in parser.Select("ns:AddressRange"))
            {
                int min = rangeNavigator.SelectSingleNode("*[local-name()='Min']").ValueAsInt;
                int max = rangeNavigator.SelectSingleNode("*[local-name()='Max']").ValueAsInt;
                for (int address = min; address <= max; address++)
                {
                    _validDeviceAddressRange.Add(address);
                }
            }

            XPathNavigator appearanceNavigator = parser.SelectSingleNode("ns:TableAppearance");
            if (appearanceNavigator != null)
            {
                _tableAppearance = DisplayRuleParser.GetTableAppearance(appearanceNavigator);
            }
            else
            {
                _tableAppearance.RowHeight = -1;
            }
        }

        public GadgetDockStyle Layout
        {
            get { return _layout; }
        }

        public TableAppearance MyTableAppearance
        {
            get { return _tableAppearance; }
        }

        /// <summary>
        /// The table the view binds to.
        /// </summary>
        public DataTable DataSource
        {
            get { return _dataSourceTable; }
        }

        public List<ColumnInfo> ColumnInfos
        {
            get { return _columnInfos; }
        }

        protected abstract void ParseTableStructure();

        /// <summary>
        /// Makes the entity of one cell: keyed by the column's own device if it has one, else by
        /// the row's device, and bound to that cell so a new value shows at once.
        /// </summary>
        protected void CreateGadgetValueEntity(int deviceAddress, int row, int col, ColumnInfo column)
        {
            DisplayKEY key = new DisplayKEY(column.DeviceAddr < 0 ? deviceAddress : column.DeviceAddr, column.ProtocolID);
            GadgetEntity entity = new GadgetEntity(key);
            entity.Name = column.Name;
            entity.Address = key.DeviceAddr;
            entity.MultiValue = column.MultiValue;
            entity.Type = MeasureConverter.ConvertToValueType(column.Type);
            entity.DisplayUnit = MeasureConverter.ConvertToValueUnit(column.Unit);
            entity.ReferenceRow = _dataSourceTable.Rows[row];
            entity.ReferenceColumnIndex = col;
            entity.Value = null;
            _valueDictionary[key] = entity;
        }
    }
}
