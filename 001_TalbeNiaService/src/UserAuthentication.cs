using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// What the licence check reads from this machine.
    /// </summary>
    public static class UserAuthentication
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

        /// <summary>
        /// The serial number of the drive's volume. Where there are no drive letters, a number
        /// taken from the machine's identity stands for it.
        /// </summary>
        public static uint GetVolumeSerial(string driveLetter)
        {
            uint serial, maximumComponentLength, fileSystemFlags;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                GetVolumeInformation(driveLetter + ":\\", null, 0, out serial, out maximumComponentLength, out fileSystemFlags, null, 0);
                return serial;
            }

            string identity = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id") : Environment.MachineName;
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToUInt32(md5.ComputeHash(Encoding.UTF8.GetBytes(identity + driveLetter)), 0);
            }
        }

        /// <summary>
        /// REVERSE_VOLUME reverses the value's bits and folds it with two rotations of itself.
        /// </summary>
        public static uint EncryptByTripleXor(uint value, CRYPTO_METHOD method)
        {
            if (method != CRYPTO_METHOD.REVERSE_VOLUME)
            {
                throw new ArgumentException("Not supported: " + method);
            }

            uint reversed = 0;
            for (int bit = 0; bit < 32; bit++)
            {
                reversed = (reversed << 1) | ((value >> bit) & 1);
            }
            return reversed ^ ((reversed << 11) | (reversed >> 21)) ^ ((reversed << 22) | (reversed >> 10));
        }
    }
}
