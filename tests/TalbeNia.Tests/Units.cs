using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using TalbeNia.Shared;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The unit stand-in (stubs/unit/units.py) on its port, linked into the program's folder.
    /// </summary>
    internal sealed class Units : IDisposable
    {
        /// <summary>
        /// The lowest free port from 9, or the one TALBENIA_UNIT_PORT names, so that test runs side by
        /// side do not meet.
        /// </summary>
        public static readonly int Port = Environment.GetEnvironmentVariable("TALBENIA_UNIT_PORT") is string port ? int.Parse(port) : FreePort(9);
        private Process _process;

        /// <summary>
        /// The lowest number from the one given that no present serial port has.
        /// </summary>
        public static int FreePort(int from)
        {
            int[] present = SerialPort.GetPortNames().Select(name => name.ExtractValidPortNum()).ToArray();
            while (present.Contains(from)) from++;
            return from;
        }

        public Units(string arguments = "")
        {
            string script = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../../stubs/unit/units.py"));
            ProcessStartInfo info = new ProcessStartInfo("python3", script + " --port " + Port + " --dir " + Application.StartupPath + " " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            _process = Process.Start(info);
            string line = _process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("READY")) throw new InvalidOperationException("The unit stand-in did not start: " + line);
        }

        /// <summary>
        /// Sends the stand-in a signal, e.g. USR1 to toggle refrigerant detection.
        /// </summary>
        public void Signal(string name)
        {
            Process.Start("kill", "-" + name + " " + _process.Id).WaitForExit();
        }

        public void Dispose()
        {
            Signal("TERM");
            _process.WaitForExit(5000);
        }
    }
}
