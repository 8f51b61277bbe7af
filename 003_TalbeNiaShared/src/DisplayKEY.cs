/*
 * Builds a text key from a device address and a protocol ID, and uses only that text for equality
 * and hashing, so keys can index dictionaries; address -1 gives the bare ID, any other address
 * gives "addr_ID" in decimal.
 */
using System;

namespace TalbeNia.Shared
{
    public class DisplayKEY
    {
        string _key, _protocolID;
        int _deviceAddr;

        public DisplayKEY(int deviceAddr, string protocolID)
        {
            if (deviceAddr == -1) _key = protocolID;
            else _key = Convert.ToString(deviceAddr, 10) + "_" + protocolID;
            _protocolID = protocolID;
            _deviceAddr = deviceAddr;

            // An ID containing '#' replaces the key built above with the ID itself, with any
            // "ADDR" swapped for the decimal address, e.g. 16 and "#ADDR_T" give "#16_T".
            if (protocolID.Contains("#"))
            {
                _key = protocolID;
                if (_key.Contains("ADDR"))
                {
                    _key = _key.Replace("ADDR", Convert.ToString(deviceAddr, 10));
                }
            }
        }

        public string ProtocolID
        {
            get { return _protocolID; }
        }

        public int DeviceAddr
        {
            get { return _deviceAddr; }
        }

        public override string ToString()
        {
            return _key;
        }

        public override int GetHashCode()
        {
            return _key.GetHashCode();
        }

        /// <summary>
        /// Equal to another key of the same text only.
        /// </summary>
        public override bool Equals(object obj)
        {
            DisplayKEY other = obj as DisplayKEY;
            // Different address and ID pairs can still be equal when their texts match, e.g. a '#'
            // ID without ADDR ignores the address.
            return other != null && _key == other._key;
        }
    }
}
