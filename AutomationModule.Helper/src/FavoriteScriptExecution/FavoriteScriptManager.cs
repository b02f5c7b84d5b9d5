using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AutomationModule.Helper.FavoriteScriptExecution
{
    public class FavoriteScriptManager : IFavoriteScriptManager
    {
        private readonly IUserNotification userNotification;
        private readonly IImportedScriptRepository scriptRepository;
        private readonly Guid[] favoriteScripts = new[]
        {
            new Guid(Constants.IDCAD_SCRIPT)
        };
        private Guid iconId;

        public FavoriteScriptManager(IUserNotification userNotification, IImportedScriptRepository scriptRepository)
        {
            this.userNotification = userNotification;
            this.scriptRepository = scriptRepository;
        }

        public void Initialize(Guid iconId)
        {
            this.iconId = iconId;
        }

        /// <summary>
        /// Checks if the <see cref="iconId"/> that is set within <see cref="Initialize"/> is a Favorite Script.
        /// </summary>
        /// <returns>True if the given <see cref="iconId"/> is a Favorite Script.</returns>
        public bool IsFavoriteScriptExecutionRequired()
        {
            return favoriteScripts.Any(IsIconGuidFavoriteScript);
        }

        private bool IsScriptEnabled(ScriptDescription script)
        {
            return script != null && script.Enabled;
        }

        /// <summary>
        /// Checks if the favorite script designed for the specific <see cref="iconId"/> is available and enabled.
        /// </summary>
        /// <returns>True if the script is available and enabled. Together with the ScriptDescription of the icon.</returns>
        public async Task<(bool isPossible, ScriptDescription favoriteScriptDescription)> IsFavoriteScriptExecutionPossible()
        {
            if (!IsFavoriteScriptExecutionRequired())
            {
                return (false, null);
            }

            var index = Enumerable.Range(0, favoriteScripts.Length).First(IsIconGuidFavoriteScript);

            var script = await this.scriptRepository.GetFavoriteScript(index + 1);

            return IsScriptEnabled(script) ? (script != null, script) : (false, script);
        }

        public void Execute()
        {
            userNotification.ReportError(Messages.FavoriteScriptManager_Execute_FavoriteScriptNotDefined, string.Empty);
        }

        private bool IsIconGuidFavoriteScript(Guid guid)
        {
            return guid == this.iconId;
        }

        private bool IsIconGuidFavoriteScript(int index)
        {
            return favoriteScripts[index] == iconId;
        }
    }
}
