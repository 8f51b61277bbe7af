namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// One column of a table gadget, as read from its "Column" element.
    /// </summary>
    public class ColumnInfo
    {
        private string _name;
        private int _deviceAddr = -1;
        private string _protocolID = string.Empty;
        private int _multiValue;
        private string _type = "Text";
        private string _unit;
        private int _originalX;
        private int _width = -1;

        public ColumnInfo(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// A fixed device for this column; negative means the device of the row.
        /// </summary>
        public int DeviceAddr
        {
            get { return _deviceAddr; }
            set { _deviceAddr = value; }
        }

        public string ProtocolID
        {
            get { return _protocolID; }
            set { _protocolID = value; }
        }

        public int MultiValue
        {
            get { return _multiValue; }
            set { _multiValue = value; }
        }

        /// <summary>
        /// The display style: Text, BOOL, HEX, LAMP or SWITCH.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// The column's place among the rule's columns, counted from 0.
        /// </summary>
        public int OriginalX
        {
            get { return _originalX; }
            set { _originalX = value; }
        }

        /// <summary>
        /// The width in pixels; negative means not given.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
    }
}
