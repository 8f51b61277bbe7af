/*
 * Holds the settings of one drawn value as plain settable fields, along with the GadgetEntity that
 * supplies it. None of the setters raises PropertyChanged, not even Value's. Whoever assigns or
 * updates the entity must therefore call OnPropertyChanged afterwards for the view to redraw.
 */
using System.ComponentModel;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// One value of an image gadget, drawn at its location; PropertyChanged tells the view to
    /// redraw it.
    /// </summary>
    public class FactorInfo : INotifyPropertyChanged
    {
        private string _name;
        /// <summary>
        /// Starts at -1, as in ColumnInfo, until an address is assigned.
        /// </summary>
        private int _deviceAddr = -1;
        private string _protocolID = string.Empty;
        private int _multiValue;
        /// <summary>
        /// Stays Text until another type is assigned.
        /// </summary>
        private string _type = "Text";
        private string _unit;
        private int _locationX;
        private int _locationY;
        /// <summary>
        /// Null until assigned, so readers of Value must allow for no entity.
        /// </summary>
        private GadgetEntity _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public FactorInfo(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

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

        public int LocationX
        {
            get { return _locationX; }
            set { _locationX = value; }
        }

        public int LocationY
        {
            get { return _locationY; }
            set { _locationY = value; }
        }

        public GadgetEntity Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public void OnPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                // The name is always "Value", whichever property changed, so a view that filters
                // by property name has to listen for that name.
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
