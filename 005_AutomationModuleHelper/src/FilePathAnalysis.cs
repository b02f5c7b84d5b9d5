/*
 * Splits a list of absolute file paths into one base folder and the paths relative to that folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AutomationModule.Helper
{


    public static class FilePathAnalysis
    {
        public static (string CommonFolderPath, string[] RelativePaths) GetRelativePaths(IList<string> absolutePaths)
        {
            // Empty input returns null for both parts rather than an empty array.
            if (!absolutePaths.Any()) return (null, null);
            // The base folder is the directory of the path whose directory text is shortest, so
            // C:\a\x.py and C:\a\b\y.py give C:\a plus x.py and b\y.py; every path is then cut by
            // that length plus one for the separator.
            var firstElement = absolutePaths.OrderBy(x => Path.GetDirectoryName(x)?.Length).First();
            var commonFolderPath = Path.GetDirectoryName(firstElement);
            var relativePaths = absolutePaths.Select(p => p.Remove(0, commonFolderPath!.Length+1)).ToArray();
            return (commonFolderPath, relativePaths);
        }
    }
}
