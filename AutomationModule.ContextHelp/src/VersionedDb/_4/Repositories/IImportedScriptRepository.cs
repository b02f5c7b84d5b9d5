/*
 * Contract for managing imported scripts by their long Id. Importing returns the new Id, which the
 * other methods use to change state, read back or delete a script. The listing and lookup methods
 * return ScriptDescription objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.GeneralModel;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public interface IImportedScriptRepository
    {
        Task<long> ImportNewScript(ImportScript script);
        Task<List<ScriptDescription>> GetScriptDescriptions();
        Task ChangeEnabledState(long id, bool? newState = null);
        Task<List<ScriptDescription>> GetUpToDateScriptDescriptions();
        Task<ScriptDescription> GetFavoriteScript(int priority);
        Task UpdateLastRun(long scriptId, DateTime newTime);
        Task<ImportScript> GetImportScript(long id);
        Task DeleteScript(long scriptId);
        Task<ScriptDescription> GetScriptByGuidId(string guidId);
    }
}
