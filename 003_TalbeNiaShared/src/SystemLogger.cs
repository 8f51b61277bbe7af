using System;
using System.Diagnostics;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Writes the program's log lines to the trace listeners.
    /// </summary>
    public static class SystemLogger
    {
        /// <summary>
        /// isError marks a line that tells of a failure.
        /// </summary>
        public static void WriteLine(string message, bool isError)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.ff") + " " + message, isError ? "Error" : "Info");
        }
    }
}
