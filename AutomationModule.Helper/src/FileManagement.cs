/*
 * Tests whether a folder accepts writes by creating and deleting an empty file with a GUID in its
 * name; any exception, such as a missing folder or denied access, yields false.
 */
using System;
using System.IO;
using Strings;

namespace AutomationModule.Helper
{
    public class FileManagement : IFileManagement
    {
        public bool HasFolderWritePermissions(string path)
        {
            try
            {
                var testFile = Path.Combine(path, string.Format(StringTable.GetString49(), Guid.NewGuid()));
                File.WriteAllText(testFile, string.Empty);
                File.Delete(testFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
