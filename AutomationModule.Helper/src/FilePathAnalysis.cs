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
            // The base folder is the shortest directory of the paths, or the nearest folder above it
            // that holds them all, so C:\a\x.py and C:\a\b\y.py give C:\a plus x.py and b\y.py, and
            // C:\a\b\x.py and C:\a\c\y.py give C:\a plus b\x.py and c\y.py; every path is then cut by
            // that length plus one for the separator.
            var firstElement = absolutePaths.OrderBy(x => Path.GetDirectoryName(x)?.Length).First();
            var commonFolderPath = Path.GetDirectoryName(firstElement);
            while (absolutePaths.Any(p => !p.StartsWith(commonFolderPath + Path.DirectorySeparatorChar)))
            {
                commonFolderPath = Path.GetDirectoryName(commonFolderPath);
            }
            var relativePaths = absolutePaths.Select(p => p.Remove(0, commonFolderPath!.Length+1)).ToArray();
            return (commonFolderPath, relativePaths);
        }
    }
}
