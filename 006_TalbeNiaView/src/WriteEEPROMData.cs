/*
 * Holds one byte value together with an integer address and a name, as a mutable record whose
 * properties read and write their backing fields directly.
 */
namespace TalbeNia.View
{
    public class WriteEEPROMData
    {
        private int _addr;
        private string _name;
        private byte _value;

        public int Addr
        {
            get
            {
                return this._addr;
            }
            set
            {
                this._addr = value;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        /// <summary>
        /// Being a byte, the value always lies between 0 and 255.
        /// </summary>
        public byte Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public WriteEEPROMData()
        {
            // Addr starts at -1 rather than 0, so a default entry does not share address 0's
            // value.
            this._addr = -1;
            this._name = string.Empty;
            this._value = 0x0;
        }

        /// <summary>
        /// Arguments are stored unchecked, so a negative address or a null name is kept as given.
        /// </summary>
        public WriteEEPROMData(int addr, string name, byte value)
        {
            this._addr = addr;
            this._name = name;
            this._value = value;
        }
    }
}
