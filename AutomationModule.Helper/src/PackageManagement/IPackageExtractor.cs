/*
 * Package contract: Extract reads a file into string-keyed byte contents, and UnzipFile unpacks a
 * zip file asynchronously into a path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutomationModule.Helper.PackageManagement
{
    public interface IPackageExtractor
    {
        Dictionary<string, byte[]> Extract(string filePath);
        Task UnzipFile(string zipFile, string path);
    }
}
