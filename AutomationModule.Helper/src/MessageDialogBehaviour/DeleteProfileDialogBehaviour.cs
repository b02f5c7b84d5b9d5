/*
 * Builds a confirmation dialog for deleting one stored profile, exposing its title, text and
 * button slots through the IMessageDialogBehaviour properties. Choosing accept logs and deletes
 * the profile with the id given at construction through the profiles repository, while choosing
 * refuse only logs.
 */
using System;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.Helper.UiSync;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.Helper.MessageDialogBehaviour
{
    public class DeleteProfileDialogBehaviour: IMessageDialogBehaviour
    {
        private readonly IPluginLogger _pluginLogger;
        private readonly IProfilesRepository _profilesRepository;
        private readonly long _profileId;
        private readonly string _title;
        private readonly string _message;
        /// <summary>
        /// The constructor never assigns this slot, so AbuttonDescription stays null and only the B
        /// and C slots carry buttons.
        /// </summary>
        private readonly (string, Action)? _abuttonDescription;
        private readonly (string, Action)? _bbuttonDescription;
        private readonly (string, Action)? _cbuttonDescription;

        public DeleteProfileDialogBehaviour(
            IProfilesRepository profilesRepository,
            IPluginLogger pluginLogger, 
            long profileId,
            string message, 
            string title)
        {
            _profilesRepository = profilesRepository;
            _pluginLogger = pluginLogger;
            _title = title;
            _message = message;
            // Accept goes in the B slot but is wired to ActionTriggeredButtonA, the delete path,
            // and refuse goes in the C slot wired to ActionTriggeredButtonB.
            _bbuttonDescription = (Translation.Dialog_General_Accept, ActionTriggeredButtonA);
            _cbuttonDescription = (Translation.Dialog_General_Refuse, ActionTriggeredButtonB);
            _profileId = profileId;
        }

        public string Title => _title;
        public string Description => _message;
        public (string, Action)? AbuttonDescription => _abuttonDescription;
        public (string, Action)? BbuttonDescription => _bbuttonDescription;
        public (string, Action)? CbuttonDescription => _cbuttonDescription;

        private void ActionTriggeredButtonA()
        {
            _pluginLogger.Info(Translation.DialogBehaviour_DeleteProfile_InfoRemoving);
            // The async delete is handed to SleepUntilResult because this handler is a plain
            // synchronous Action.
            DeleteProfileAsync().SleepUntilResult();
        }
        
        private void ActionTriggeredButtonB()
        {
            // Refusing only writes a log entry and leaves the repository untouched.
            _pluginLogger.Info(Translation.DialogBehaviour_DeleteProfile_InfoCancel);
        }

        private async Task DeleteProfileAsync()
        {
            // Uses the id fixed in the constructor, so each instance deletes only that one
            // profile.
            await _profilesRepository.DeleteProfile(_profileId);
        }
    }
}
