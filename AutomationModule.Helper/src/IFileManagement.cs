/*
 * Contract with a single check that reports whether the folder at the given path allows writing.
 */
namespace AutomationModule.Helper
{
    public interface IFileManagement
    {
        bool HasFolderWritePermissions(string path);
    }
}
