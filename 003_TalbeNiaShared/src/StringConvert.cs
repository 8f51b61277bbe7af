/*
 * Static helpers that turn strings into bytes or hex text, test for all-digit text and pull a port
 * number out of a serial port name.
 */
using System;
using System.Text;

namespace TalbeNia.Shared
{
    public static class StringConvert
    {
        /// <summary>
        /// 실제 주어진 문자열을 16진수 형식의 Hexa 문자열로 변환함.
        /// ex) '=' => 3D
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public static string str2hex(string strData)
        {
            // Writes two lowercase hex digits per byte of the default encoding, so '=' gives "3d"
            // and a multibyte character gives several pairs.
            string hex = "";
            byte[] byteArray = str2bytes(strData);
            foreach (byte b in byteArray)
            {
                hex += string.Format("{0:x2}", b);
            }

            return hex;
        }

        /// <summary>
        /// 주어진 문자열을 바이너리 배열로 변환
        /// </summary>
        /// <param name="byteData"></param>
        /// <returns></returns>
        public static byte[] str2bytes(string byteData)
        {
            // Encoding.Default follows the machine's ANSI code page, so non-ASCII text can encode
            // differently on different systems.
            return System.Text.Encoding.Default.GetBytes(byteData);
        }

        public static string ConvertToHex(string asciiString)
        {
            string hex = "";
            foreach (char c in asciiString)
            {
                // Uses the character code rather than encoded bytes: 'A' (65) gives "41", while a
                // code above 255 gives more than two digits.
                int tmp = c;
                hex += String.Format("{0:x2}", Convert.ToUInt32(tmp.ToString()));
            }
            return hex;
        }

        public static bool IsNumber(string numberString)
        {
            // An empty string has no non-digit and so returns true; Char.IsDigit also accepts
            // non-ASCII decimal digits.
            bool retVal = true;
            char[] ar = numberString.ToCharArray();
            foreach (char c in ar)
            {
                if (!Char.IsDigit(c))
                {
                    retVal = false;
                    break;
                }
            }
            return retVal;
        }

        public static int ExtractValidPortNum(this string comName)
        {
            // Removes "COM" and joins every remaining digit, e.g. "COM12" gives 12 and so does
            // "COM1-2". A name with no digits leaves an empty string, which Convert.ToInt32
            // rejects with a FormatException.
            string tempPortInfo = comName.Replace("COM", "");

            char[] arr = tempPortInfo.ToCharArray();

            char[] tt = new char[arr.Length];
            int i = 0;
            foreach (char c in arr)
            {
                if (Char.IsDigit(c))
                {
                    tt[i] = c;
                    i++;
                }
            }

            return Convert.ToInt32(new string(tt, 0, i));
        }
    }
}
