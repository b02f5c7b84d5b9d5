/*
 * Dialog behaviour that asks before deleting an imported script. On confirmation it removes the
 * script from the repository, removes its folder under the import directory, and removes its
 * section of the definition XML. The constructor wires the B button to deletion and the C button
 * to a logged close.
 */
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper.CommandExecution;
using AutomationModule.Helper.DefinitionXml;
using AutomationModule.Helper.UiSync;
using Nordeno.PluginSystem.Plugin.Helper;
using System;
using System.IO;
using System.Windows.Input;

namespace AutomationModule.Helper.MessageDialogBehaviour
{
    public class DeleteScriptDialogBehaviour : IMessageDialogBehaviour
    {
        private readonly IPluginLogger pluginLog;
        private readonly IImportedScriptRepository scriptRepository;
        private readonly IScriptExecutor scriptExecutor;
        private readonly string importScriptDefaultDirectory;
        private readonly long scriptId;
        private readonly string fileName;

        private readonly string scriptGuid;
        private readonly string title;
        private readonly string message;
        /// <summary>
        /// This field is never assigned, so AbuttonDescription is always null for this dialog.
        /// </summary>
        private readonly (string, Action)? abuttonDescription;
        private readonly (string, Action)? bbuttonDescription;
        private readonly (string, Action)? cbuttonDescription;

        public DeleteScriptDialogBehaviour(IImportedScriptRepository scriptRepository, IScriptExecutor scriptExecutor, IPluginLogger pluginLogger, string importScriptDefaultDirectory, long scriptId, string fileName, string scriptGuid, string message, string title)
        {
            this.importScriptDefaultDirectory = importScriptDefaultDirectory;
            this.scriptRepository = scriptRepository;
            this.scriptExecutor = scriptExecutor;
            this.pluginLog = pluginLogger;
            this.fileName = fileName;
            this.title = title;
            this.message = message;
            this.bbuttonDescription = (Texts.DeleteScriptDialogBehaviour_YesButton, DeleteScript);
            this.cbuttonDescription = (Texts.Cancel, Close);

            this.scriptId = scriptId;
            this.scriptGuid = scriptGuid;
        }

        public string Title => title;

        public string Description => message;

        public (string, Action)? AbuttonDescription => abuttonDescription;

        public (string, Action)? BbuttonDescription => bbuttonDescription;

        public (string, Action)? CbuttonDescription => cbuttonDescription;

        private void DeleteScript()
        {
            pluginLog.Info(Messages.DeleteScriptDialogBehaviour_DescriptionClicked);
            // The wait cursor is set before the slow work and cleared in finally, so it goes back
            // to the default even when a delete step throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                DeleteFileAndDbEntry();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            // This is logged only when DeleteFileAndDbEntry returns; an exception skips it and
            // propagates to whoever invoked the action.
            pluginLog.Info(Messages.DeleteScriptDialogBehaviour_ScriptDeleted);
        }

        private void Close()
        {
            pluginLog.Info(Messages.DeleteScriptDialogBehaviour_LeaveWithoutDeleting);
        }

        private void DeleteFileAndDbEntry()
        {
            // The repository entry is deleted first. SleepUntilResult is applied to the returned
            // task, and the folder and XML steps run after that call returns.
            scriptRepository.DeleteScript(scriptId).SleepUntilResult();

            // The folder is only looked for when a file name was given. Its name is built from
            // scriptId, not from fileName.
            if (fileName != null)
            {
                var path = Path.Combine(importScriptDefaultDirectory, string.Format(Common.DELETE_SCRIPT_DIALOG_BEHAVIOUR_SCRIPTFOLDERNAME, scriptId));
                // The existence check avoids the exception Directory.Delete raises for a missing
                // folder. The true argument removes the folder with all its files and subfolders.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }

            var definitionXmlPath = Path.Combine(ExtendDefinitionXml.GetWfaProgramDataPath(), Constants.WFA_XML_DEFINITION_FILE_NAME);
            // The script's section is removed by its GUID. Then the plugin is deregistered and
            // registered again from the definition file, so registration happens after the XML
            // change.
            ExtendDefinitionXml.DeleteXmlSection(this.scriptGuid);
            ExtendDefinitionXml.DeregisterPlugin(Common.DELETE_SCRIPT_DIALOG_BEHAVIOUR_PLUGINNAME);
            ExtendDefinitionXml.RegisterPlugin(definitionXmlPath);
        }
    }
}
