/*
 * Hands out the save-profile-as window, reusing the last one while it is loaded. Only a fresh
 * window receives the scriptId and profileName passed to Create, so a call with different values
 * while one is loaded gets the existing window unchanged.
 */
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using AutomationModule.XamlTools;

namespace AutomationModule.WindowFactories
{
    public class SaveProfileAsFactory : ISaveProfileAsFactory
    {
        private SaveProfileAs _saveProfileAs;
        private readonly IProfilesRepository _profilesRepository;

        public SaveProfileAsFactory(IProfilesRepository profilesRepository)
        {
            _profilesRepository = profilesRepository;
        }

        public SaveProfileAs Create(long scriptId, string profileName)
        {
            if (_saveProfileAs != null
                && _saveProfileAs.IsLoaded)
            {
                return _saveProfileAs;
            }

            _saveProfileAs = new SaveProfileAs(scriptId, profileName, _profilesRepository);
            return _saveProfileAs;
        }
    }
}
