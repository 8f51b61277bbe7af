using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Service;

namespace TalbeNia.Tests
{
    /// <summary>
    /// Frames, recordings and waiting, shared by the tests.
    /// </summary>
    internal static class TestData
    {
        public static readonly string ProtocolPath = Application.StartupPath + "\\Projects\\RuleScript\\VRF.ptc";
        public static readonly string DisplayPath = Application.StartupPath + "\\Projects\\RuleScript\\VRF.dsp";

        /// <summary>
        /// A 14-byte frame: 32 SA DA MODE D0..D7 CS 34, CS = XOR of SA..D7.
        /// </summary>
        public static byte[] Frame(byte sa, byte da, byte mode, params byte[] data)
        {
            byte[] frame = new byte[14];
            frame[0] = 0x32;
            frame[1] = sa;
            frame[2] = da;
            frame[3] = mode;
            Array.Copy(data, 0, frame, 4, data.Length);
            for (int i = 1; i <= 11; i++) frame[12] ^= frame[i];
            frame[13] = 0x34;
            return frame;
        }

        /// <summary>
        /// Indoor unit 05: on, cool, middle fan, set 24, room 24.5, pipes 20 and 15, EEV 500,
        /// thermo on and error.
        /// </summary>
        public static byte[] IndoorFrame(byte address = 0x05)
        {
            return Frame(address, 0xC8, 0x20, 0x94, 24, 49, 60, 55, 0x01, 0xF4, 0x05);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "talbenia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A plain recording: the header, then one RCV line a frame at its time of day.
        /// </summary>
        public static string WritePlainRecording(string folder, string modelKey, DateTime start, IList<KeyValuePair<TimeSpan, byte[]>> frames)
        {
            string path = Path.Combine(folder, "plain.dvr");
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("TalbeNia Version=1.0.0");
                writer.WriteLine("ModelName=" + modelKey);
                writer.WriteLine("Locale=en");
                writer.WriteLine("StartDateStamp=" + start.ToString("yyyy-MM-dd"));
                writer.WriteLine();
                foreach (KeyValuePair<TimeSpan, byte[]> frame in frames)
                {
                    DateTime time = start + frame.Key;
                    writer.WriteLine("RCV/" + (time.Date - start.Date).Days.ToString("D2") + ":" + time.ToString("HH:mm:ss.ff") + "/"
                        + BitConverter.ToString(frame.Value).Replace("-", "\t"));
                }
            }
            return path;
        }

        /// <summary>
        /// Starts the program, which builds the services.
        /// </summary>
        public static void StartServices()
        {
            App.Start();
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
