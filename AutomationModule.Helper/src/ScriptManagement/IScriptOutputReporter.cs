/*
 * Contract that notifies users based on script output content, with an optional file-or-folder
 * action.
 */
using AutomationModule.Helper.ActionManagement;

namespace AutomationModule.Helper.ScriptManagement
{
    public interface IScriptOutputReporter
    {
        void NotifyUsersBasedOnContent(string content, IFileOrFolderOpening fileOrFolderOpening = null);
    }
}
