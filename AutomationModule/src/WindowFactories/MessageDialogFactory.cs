/*
 * Creates the module's message dialogs, each as a new MessageDialog that pairs a behaviour object
 * with an icon and an optional closing handler. The four injected services are shared across every
 * dialog. Per-call data such as titles, messages, ids and paths goes straight into the behaviour.
 * Nothing is cached, so each call yields an independent dialog. The three profile-saving variants
 * and the general message dialog pass null as the closing handler, while the two delete dialogs
 * forward the caller's CancelEventHandler.
 */
using System.ComponentModel;
using System.Windows;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper;
using AutomationModule.Helper.ActionManagement;
using AutomationModule.Helper.CommandExecution;
using AutomationModule.Helper.MessageDialogBehaviour;
using AutomationModule.Helper.Model;
using AutomationModule.XamlTools;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.WindowFactories
{
    public class MessageDialogFactory : IMessageDialogFactory
    {
        private readonly IPluginLogger _pluginLogger;
        private readonly IProfilesRepository _profilesRepository;
        private readonly IImportedScriptRepository _scriptRepository;
        /// <summary>
        /// This service and the script repository are used only by the delete-script dialog.
        /// </summary>
        private readonly IScriptExecutor _scriptExecutor;

        public MessageDialogFactory(
            IPluginLogger pluginLogger,
            IProfilesRepository profilesRepository,
            IImportedScriptRepository scriptRepository,
            IScriptExecutor scriptExecutor)
        {
            _profilesRepository = profilesRepository;
            _pluginLogger = pluginLogger;
            _scriptRepository = scriptRepository;
            _scriptExecutor = scriptExecutor;
        }

        /// <summary>
        /// The three profile-saving dialogs differ only in the behaviour class chosen; each uses
        /// the Question icon and no closing handler.
        /// </summary>
        public ICustomDialog CreateProfileSavingWindow(Window parentWindow, IUserProfileAsker userProfileAsker)
        {
            return new MessageDialog(
                new SaveProfileMessageDialogBehaviour(_pluginLogger, userProfileAsker, parentWindow),
                MessageBoxImage.Question,
                null);
        }

        public ICustomDialog CreateProfileSavingWindowV2(Window parentWindow, IUserProfileAsker userProfileAsker)
        {
            return new MessageDialog(
                new SwitchProfileDialogBehaviour(_pluginLogger, userProfileAsker),
                MessageBoxImage.Question,
                null);
        }

        public ICustomDialog CreateOnCloseProfileSavingWindow(Window parentWindow, IUserProfileAsker userProfileAsker)
        {
            return new MessageDialog(
                new OnCloseSaveProfileDialogBehaviour(_pluginLogger, userProfileAsker),
                MessageBoxImage.Question,
                null);
        }

        /// <summary>
        /// Here the icon comes from the caller instead of being fixed to Question. The logging
        /// options, log file path and button label go to the behaviour together with the shared
        /// logger.
        /// </summary>
        public ICustomDialog CreateMessageDialogWindow(
            string title,
            string description,
            bool showLog,
            string pathOfLogFile,
            IFileOrFolderOpening fileOrFolderOpening,
            string logButtonLabel,
            MessageBoxImage messageBoxImage)
        {
            return new MessageDialog(
                new MessageDialogBehaviour(
                    title, 
                    description, 
                    showLog, 
                    _pluginLogger, 
                    pathOfLogFile, 
                    fileOrFolderOpening, 
                    logButtonLabel),
                messageBoxImage,
                null);
        }

        /// <summary>
        /// The caller's closing handler is passed to the MessageDialog. The behaviour receives the
        /// profile repository and the logger, plus profileId, message and title.
        /// </summary>
        public ICustomDialog CreateDeleteProfileDialogWindow(
            long profileId, 
            string message, 
            string title,
            CancelEventHandler deleteProfileClosing)
        {
            return new MessageDialog(
                new DeleteProfileDialogBehaviour(_profilesRepository, _pluginLogger, profileId, message, title),
                MessageBoxImage.Question,
                deleteProfileClosing);
        }

        /// <summary>
        /// The handler parameter named deleteProfileClosing is forwarded as is. The behaviour
        /// receives the default import directory and the script's id, file name and GUID.
        /// </summary>
        public ICustomDialog CreateDeleteScriptDialogWindow(
            string importScriptDefaultDirectory,
            long scriptId,
            string fileName,
            string scriptGuid,
            string message,
            string title,
            CancelEventHandler deleteProfileClosing)
        {
            return new MessageDialog(
                new DeleteScriptDialogBehaviour(
                    _scriptRepository,
                    _scriptExecutor,
                    _pluginLogger,
                    importScriptDefaultDirectory,
                    scriptId, 
                    fileName,
                    scriptGuid,
                    message, 
                    title),
                MessageBoxImage.Question,
                deleteProfileClosing);
        }
    }
}
