using System;
using System.IO;

namespace NorraVio
{
    /// <summary>
    /// Writes the license manager's log, when LicenseManager.LogToFile asks for it, to
    /// NorraVio.log in the temporary folder.
    /// </summary>
    internal static class AldaLorLogger
    {
        private static readonly object s_lock = new object();

        public static void Log(string i_message)
        {
            if (!LicenseManager.LogToFile)
            {
                return;
            }
            lock (s_lock)
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "NorraVio.log"), DateTime.Now.ToString("s") + " " + i_message + Environment.NewLine);
            }
        }
    }

    internal static class MSystemInfo
    {
        /// <summary>
        /// True in a remote desktop session of a terminal server.
        /// </summary>
        public static bool IsTerminalServer
        {
            get { return Environment.GetEnvironmentVariable("SESSIONNAME")?.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase) == true; }
        }
    }
}
