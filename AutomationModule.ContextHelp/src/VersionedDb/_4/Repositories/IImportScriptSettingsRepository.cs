/*
 * Reads and stores V2ScriptUserSettings for an imported script, keyed by the script's Id.
 */
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public interface IImportScriptSettingsRepository
    {
        Task<V2ScriptUserSettings> GetSettings(long scriptId);
        Task SetUserSettings(long scriptId, V2ScriptUserSettings settings);
    }
}
