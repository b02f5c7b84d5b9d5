/*
 * Factory contract for the dialogs, each returned as an ICustomDialog: profile saving prompts, a
 * general message box, and delete confirmations for profiles and scripts.
 */
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.Model;
using System.ComponentModel;
using System.Windows;

namespace AutomationModule.Helper
{
    public interface IMessageDialogFactory
    {
        /// <summary>
        /// The three profile-saving dialogs take a parent window and an IUserProfileAsker, which
        /// supplies the ask, save, discard and close-without-saving steps.
        /// </summary>
        ICustomDialog CreateProfileSavingWindow(Window parentWindow, IUserProfileAsker userProfileAsker);

        ICustomDialog CreateProfileSavingWindowV2(Window parentWindow, IUserProfileAsker userProfileAsker);

        ICustomDialog CreateOnCloseProfileSavingWindow(Window parentWindow, IUserProfileAsker userProfileAsker);

        /// <summary>
        /// The fileOrFolderOpening action and logButtonLabel sit alongside showLog and
        /// pathOfLogFile, and messageBoxImage picks the standard WPF icon.
        /// </summary>
        ICustomDialog CreateMessageDialogWindow(string title, string description, bool showLog, string pathOfLogFile, IFileOrFolderOpening fileOrFolderOpening, string logButtonLabel, MessageBoxImage messageBoxImage);

        /// <summary>
        /// deleteProfileClosing is a CancelEventHandler, so a handler can cancel the window
        /// closing; the script dialog takes a handler of the same name and type.
        /// </summary>
        ICustomDialog CreateDeleteProfileDialogWindow(long profileId, string message, string title, CancelEventHandler deleteProfileClosing);

        ICustomDialog CreateDeleteScriptDialogWindow(string importScriptDefaultDirectory, long scriptId, string fileName, string scriptGuid, string message, string title, CancelEventHandler deleteProfileClosing);
    }
}
