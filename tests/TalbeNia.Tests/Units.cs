using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace TalbeNia.Tests
{
    /// <summary>
    /// The unit stand-in (stubs/unit/units.py) on port 9, linked into the program's folder.
    /// </summary>
    internal sealed class Units : IDisposable
    {
        /// <summary>
        /// Port 9, or the one TALBENIA_UNIT_PORT names, so that test runs side by side do not meet.
        /// </summary>
        public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("TALBENIA_UNIT_PORT") ?? "9");
        private Process _process;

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
