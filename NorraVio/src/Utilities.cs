/*
 * Small system helpers: machine name, current time in seconds, hex parsing and the all-users data
 * path.
 */
using System;
using System.Linq;

namespace NorraVio
{
    static class Utilities
    {
        static string address = "";

        public static string GetLocalIPAddress()
        {
            // The machine name is cached in a static field; an empty value counts as not cached,
            // so a failed lookup is retried on the next call.
            if (address != "")
            {
                return address;
            }

            try
            {
                address = Environment.MachineName;
            }
            catch
            {
                address = "";
            }

            return address;
        }

        public static uint GetCurrentDateInSeconds()
        {
            double correctionOffset = new DateTime(1970, 1, 1).ToOADate();
            // OLE Automation dates count days, so the difference from 1970-01-01 times 86400 gives
            // seconds, based on local time: two days after gives 172800.
            uint today = (uint)(Math.Abs(DateTime.Now.ToOADate() - correctionOffset) * 24.0 * 3600.0);
            return today;
        }

        public static byte[] HexStringToByteArray(String hex)
        {
            // Character pairs are parsed as base 16: "0aff" gives {10, 255}; an odd length throws
            // when the last Substring runs past the end.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        public static string GetAllUsersPath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) +
                "\\" + LicSrvDefines.PathAllUsersProfilesubfolder;
        }

        public static bool IsTerminalServer()
        {
            return MSystemInfo.IsTerminalServer;
        }
    }
}
