/*
 * Holds one option type's data as general and extend byte buffers decoded from hex text, plus a
 * separate 20-byte segment array read and written by index. The two-argument SetSegmentArray fills
 * one buffer with the bytes as written. The one-argument form splits a single hex string in half
 * and swaps the nibbles of every byte.
 */
using System;

namespace TalbeNia.Shared
{
    public class IndoorOptionCode
    {
        private IndoorOptionType _type;

        private byte[] _seg;

        private byte[] _generalData;

        public byte[] GeneralData
        {
            get { return _generalData; }
        }

        private byte[] _extendData;

        public byte[] ExtendData
        {
            get { return _extendData; }
        }

        public IndoorOptionType OptionType
        {
            get { return _type; }
            set { _type = value; }
        }

        public IndoorOptionCode(IndoorOptionType type)
        {
            _type = type;
            _seg = new byte[20];
        }

        public void SetSegment(int index, int value)
        {
            // The value is cut to its low byte, e.g. 300 stores 44; index must be 0 to 19.
            _seg[index] = (byte)value;
        }

        public byte GetSegment(int index)
        {
            return _seg[index];
        }

        /// <summary>
        /// isGeneral = true : General Buffer 영역을 Setting
        /// isGeneral = false : Extend Buffer 영역을 Setting
        /// </summary>
        public void SetSegmentArray(bool isGeneral, String code)
        {
            if (isGeneral)
            {
                _generalData = StringToByteArray(code);
            }
            else
            {
                _extendData = StringToByteArray(code);
            }
        }

        public void SetSegmentArray(String hex)
        {
            byte[] padTmp = StringToByteArray(hex);
            _generalData = new byte[(padTmp.Length / 2)];
            _extendData = new byte[(padTmp.Length / 2)];
            for (int i = 0; i < padTmp.Length; i++)
            {
                // Swaps the nibbles, e.g. 0x3A gives 0x03 + 0xA0 = 0xA3.
                byte lo = (byte)(padTmp[i] >> 4);
                byte hi = (byte)(padTmp[i] << 4);
                byte final = (byte)(lo + hi);
                // The first half of the bytes goes to general and the second half to extend, e.g.
                // four bytes give two each.
                if (i < padTmp.Length / 2)
                {
                    _generalData[i] = final;
                }
                else
                {
                    int index = i - padTmp.Length / 2;
                    _extendData[index] = final;
                }
            }
        }

        private static Byte[] StringToByteArray(String hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            // Each pair of hex digits becomes one byte, e.g. "0A1F" gives 0x0A and 0x1F, so the
            // string needs an even length.
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;

        }
    }

}
