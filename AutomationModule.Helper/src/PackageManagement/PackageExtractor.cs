/*
 * Turns a package file into a map from file names to file contents. The package is loaded as a
 * .NET assembly, and its dictionary is read from a type named PackageContent. When there are two
 * or more entries, a leading name segment shared by every key is removed. In .cs names, every dot
 * except the last becomes a backslash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace AutomationModule.Helper.PackageManagement
{
    public class PackageExtractor : IPackageExtractor
    {
        public Dictionary<string, byte[]> Extract(string filePath)
        {
            // First throws if no type is named PackageContent. Files is bound at run time, so it
            // must exist and hold a Dictionary<string, byte[]>.
            dynamic instance =
                Activator.CreateInstance(
                    Assembly.Load(File.ReadAllBytes(filePath))
                        .GetTypes()
                        .First(c => c.Name == "PackageContent"));
            Dictionary<string, byte[]> value = instance.Files;

            // An empty map or a single entry is returned unchanged.
            if (value.Count >= 2)
            {
                return HandlePackage(value);
            }
            
            return value;
        }

        private static Dictionary<string, byte[]> HandlePackage(IDictionary<string, byte[]> rawContent)
        {
            // With "Pkg.Ui.Form.cs" and "Pkg.Main.cs", both first segments are "Pkg", so "Pkg." is
            // cut, giving "Ui\Form.cs" and "Main.cs". If any first segment differs, the keys stay
            // whole.
            var fileNames = rawContent.Select(_ => _.Key.Split('.').First()).ToList();
            return (fileNames.All(_ => _ == fileNames[0])
                    ? rawContent.ToDictionary(_ => _.Key.Remove(0, fileNames[0].Length + 1), _ => _.Value)
                    : rawContent)
                .ToDictionary(_ => ConvertDotToBackslash(_.Key), _ => _.Value);
        }

        private static string ConvertDotToBackslash(string file)
        {
            var endsWithPattern = ".cs";
            if (!file.ToLowerInvariant().EndsWith(endsWithPattern))
                return file;

            char[] test = file.ToCharArray();
            // All dots except the last are swapped, so the extension dot survives:
            // "Ui.Sub.Form.cs" has 3 dots, the first 2 are replaced, and the result is
            // "Ui\Sub\Form.cs".
            int count = file.Count(_ => _ == '.');
            int currentCount = 0;
            for (int j = 0; j < test.Length; j++)
            {
                if (currentCount == count - 1)
                    break;
                if (test[j] == '.')
                {
                    currentCount++;
                    test[j] = '\\';
                }
            }
            return new string(test);
        }

        public async Task UnzipFile(string zipFile, string path)
        {
            if (File.Exists(zipFile))
            {
                await Task.Run(() => ZipFile.ExtractToDirectory(zipFile, path));
                // The archive is deleted only after extraction finishes. If extraction throws, the
                // file remains, and a missing zip file does nothing.
                File.Delete(zipFile);
            }
        }
    }
}
