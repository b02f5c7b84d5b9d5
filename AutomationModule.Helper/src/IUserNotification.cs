/*
 * User notification contract with four levels: plain info, plus reported info, warnings and errors
 * that carry a button label.
 */
using AutomationModule.Helper.ActionManagement;

namespace AutomationModule.Helper
{
    public interface IUserNotification
    {
        void Info(string message);
        /// <summary>
        /// The three report methods share optional trailing parameters: an action for the button,
        /// defaulting to null, and log button visibility, defaulting to false.
        /// </summary>
        void ReportInfo(string message, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false);
        void Warn(string warningMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false);
        void ReportError(string errorMessage, string buttonMessage, IFileOrFolderOpening fileOrFolderOpening = null, bool logButtonVisibility = false);
    }
}
