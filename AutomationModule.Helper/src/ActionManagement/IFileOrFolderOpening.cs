/*
 * Contract for an action that holds a path, a flag marking it as a file, and an Execute step.
 */
namespace AutomationModule.Helper.ActionManagement
{
    public interface IFileOrFolderOpening
    {
        string Path { get; }
        void Execute();
        bool IsFile { get; }
    }
}
