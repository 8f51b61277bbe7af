/*
 * GadgetEntity holds one displayed device value and turns each raw value written to Value into a
 * stored form and a display text, chosen by its display style: booleans, hex strings, lamp or
 * switch bitmaps, or numbers with a unit suffix. When a DataRow is attached, each write also puts
 * the entity, or its bitmap, into one cell of that row and then raises ValueChanged. Type,
 * DisplayUnit, ReferenceRow and ReferenceColumnIndex should be set before Value, since the setter
 * reads them at the moment of the write. ToString supplies the text that the row's cell shows.
 */
using System;
using System.Data;

using System.Windows.Forms;
using System.Drawing;

using Infragistics.Win.UltraWinToolTip;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
namespace TalbeNia.Shared
{
    public class GadgetEntity
    {
        private DisplayKEY _displayID;
        private Object _value;
        private String _textValue;
        private String _name;
        private Int32 _multiValue;
        private GagetEntityDisplayStyle _type;
        /// <summary>
        /// When non-null, each Value write stores into the column at _referenceColumnIndex of this
        /// row.
        /// </summary>
        private DataRow _referenceRow;
        private Int32 _referenceColumnIndex;
        private Boolean _selected;
        private DateTime _updateTimeStamp;
        public DataRow ReferenceRow
        {
            get { return _referenceRow; }
            set { _referenceRow = value; }
        }
        private Int32 _securityClass;
        private Boolean _isRecording;
        private Int32 _address;

        Measure _displayUnit;
        Measure _protocolUnit;


        public event EventHandler<GagetEntityEventArgs> SelectChanged;
        public event EventHandler<GagetEntityEventArgs> ValueChanged = null;
        public Int32 Address { get { return _address; } set { _address = value; } }
        public Int32 SecurityClass { get { return _securityClass; } set { _securityClass = value; } }
        public Boolean IsRecording { get { return _isRecording; } set { _isRecording = value; } }
        public Int32 ReferenceColumnIndex { get { return _referenceColumnIndex; } set { _referenceColumnIndex = value; } }
        public DateTime UpdateTimeStamp { get { return _updateTimeStamp; } set { _updateTimeStamp = value; } }
        /// <summary>
        /// The setter raises SelectChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public Boolean Selected {
            get { return _selected; }
            set { _selected = value;
            if (SelectChanged!=null)
            SelectChanged(this,new GagetEntityEventArgs(this));
            }
        }
        
        /// <summary>
        /// A new entity uses the Text style with no units and a null value, so ToString returns "-"
        /// until Value is set.
        /// </summary>
        public GadgetEntity(DisplayKEY displayID)
        {
            _displayID = displayID;
            _value = null;
            _textValue = "";
            _name = "";
            _multiValue = 0;
            _type = GagetEntityDisplayStyle.Text;
            _displayUnit = Measure.None;
            _protocolUnit= Measure.None;
        }
        public DisplayKEY DisplayID { get { return _displayID; } }
        public Int32 MultiValue { get { return _multiValue; } set { _multiValue = value; } }
        public GagetEntityDisplayStyle Type { get { return _type; } set { _type = value; } }
        public Measure DisplayUnit { get { return _displayUnit; } set { _displayUnit = value; } }
        public Measure ProtocolUnit { get { return _protocolUnit; } set { _protocolUnit = value; } }
        public Object Value
        {
            set
            {
                // Convert.ToBoolean accepts values such as a nonzero number or the string "True",
                // so the stored value becomes a bool.
                if (_type == GagetEntityDisplayStyle.BOOL && value != null)
                {
                    _value = Convert.ToBoolean(value);
                    _textValue = Convert.ToBoolean(value) ? "True" : "False";
                }
                else if (_type == GagetEntityDisplayStyle.HEX && value != null)
                {
                    _value = Convert.ToInt32(value);
                    // Convert.ToString with base 16 gives lowercase hex without padding, so 255
                    // becomes "ff" and -1 becomes "ffffffff". The stored value ends as a string,
                    // not a number.
                    _value = Convert.ToString(Convert.ToInt32(value), 16);
                    _textValue = Convert.ToString(Convert.ToInt32(value), 16);
                }
                else if (_type == GagetEntityDisplayStyle.LAMP && value != null)
                {
                    // The bitmap's Tag is set to this entity, so a cell holding only the image can
                    // be traced back to the entity that produced it.
                    if (Convert.ToBoolean(value))
                        _value = (Bitmap)GadgetImages.ResourceManager.GetObject("ledon");
                    else
                        _value = (Bitmap)GadgetImages.ResourceManager.GetObject("ledoff");
                    (_value as Bitmap).Tag = this;
                    _textValue = Convert.ToBoolean(value) ? "On" : "Off";
                }
                else if (_type == GagetEntityDisplayStyle.SWITCH && value != null)
                {
                    if (Convert.ToBoolean(value))
                        _value = (Bitmap)GadgetImages.ResourceManager.GetObject("switchon");
                    else
                        _value = (Bitmap)GadgetImages.ResourceManager.GetObject("switchoff");
                    (_value as Bitmap).Tag = this;
                    _textValue = Convert.ToBoolean(value) ? "On" : "Off";
                }
                else
                {
                    // A null value shows "-". An Int32 becomes a Double so the number formatting
                    // and unit steps below apply to it. Any other non-Double type is kept as its
                    // string.
                    if (value == null)
                    {
                        _value = null;
                        _textValue = "-";
                    }
                    else if (value.GetType() == typeof(System.Int32))
                    {
                        _value = Convert.ToDouble(value);
                        _textValue = value.ToString();
                    }
                    else if (value.GetType() != typeof(System.Double))
                    {
                        _value = value.ToString();
                        _textValue = value.ToString();
                    }
                    else
                    {
                        _value = value;
                        _textValue = value.ToString();
                    }
                }
                // Non-zero doubles are rounded to one decimal place, so 3.14 shows as "3.1" and
                // 2.0 shows as "2". Zero keeps its earlier text, "0".
                if (_value != null &&_value.GetType() == typeof(System.Double) && (Double) _value != 0)
                {
                    _textValue = ((Double)_value).ToString("0.#") ;
                }
                // Both branches append the unit string for _displayUnit, so every Double, zero
                // included, gets whatever suffix MeasureConverter returns for that unit.
                if (_value != null && _value.GetType() == typeof(System.Double))
                {
                    if (_displayUnit != Measure.None)
                    {
                        _textValue += MeasureConverter.ConvertToUnitString(_displayUnit);
                    }
                    else
                    {
                        _textValue += MeasureConverter.ConvertToUnitString(_displayUnit);

                    }
                }
                if (_referenceRow != null)
                {
                    // The cell is cleared first and then set to the bitmap for lamp and switch
                    // styles. Otherwise it is set to the entity itself, whose ToString gives the
                    // display text.
                    _referenceRow[_referenceColumnIndex] = null;
                    if (_value is System.Drawing.Bitmap)
                    {
                      _referenceRow[_referenceColumnIndex] = _value;
                    }
                    else
                    {
                        _referenceRow[_referenceColumnIndex] = this;
                    }
                }
                // Listeners are notified only after the row cell has been updated, on every write,
                // including writes of null.
                if (ValueChanged!=null)
                    ValueChanged(this,new GagetEntityEventArgs(this));
                    
               
            }
            get { return _value; }
        }

        public String Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// The device address is shown as two-digit uppercase hex, so address 10 with name "Pump"
        /// gives "(0A) Pump".
        /// </summary>
        public String FullName { get { return "(" + String.Format("{0:X2}", _displayID.DeviceAddr) + ") " + _name; } }
        public override String ToString()
        {
            // A null value always shows "-", whatever _textValue holds.
            if (_value == null) return "-";
            return _textValue;
        }

    }

}
