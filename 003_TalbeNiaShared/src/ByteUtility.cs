using System;
using System.Text;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Conversions between packet bytes and their hex text, usable as extension methods on byte
    /// arrays.
    /// </summary>
    public static class ByteUtility
    {
        /// <summary>
        /// Two upper-case hex digits per byte, joined by separator, e.g. "32 05 C8".
        /// </summary>
        public static string ToString(this byte[] data, int length, string separator)
        {
            StringBuilder sb = new StringBuilder(length * (2 + separator.Length));
            for (int i = 0; i < length; i++)
            {
                if (i > 0) sb.Append(separator);
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first length bytes as hex digits separated by a space.
        /// </summary>
        public static string ToString(this byte[] data, int length)
        {
            return ToString(data, length, " ");
        }

        /// <summary>
        /// A copy of the first length bytes.
        /// </summary>
        public static byte[] SubBytes(this byte[] data, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, result, length);
            return result;
        }

        /// <summary>
        /// Reads hex pairs separated by tabs or spaces, e.g. "32\t05" gives 0x32, 0x05.
        /// </summary>
        public static byte[] ConvertToByte(string hexText)
        {
            string[] tokens = hexText.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] result = new byte[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                result[i] = Convert.ToByte(tokens[i], 16);
            }
            return result;
        }
    }
}
