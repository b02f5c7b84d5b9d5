/*
 * Stores and reads imported script records in the version 4 SQLite context and maps them to
 * ImportScript and ScriptDescription objects. Every method starts by swapping in a fresh context
 * from Recreate, so results reflect the database rather than earlier tracked entities. A cached
 * task of script descriptions backs GetUpToDateScriptDescriptions. Each write method clears that
 * cache so the next call queries the database again. Importing a script also adds a default
 * settings row linked to it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.EntityModels;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public class ImportedScriptRepository : IImportedScriptRepository
    {
        private AutomationModuleStorageV4 _context;
        /// <summary>
        /// Holds the task itself rather than its result, so callers share one query; null means the
        /// list must be loaded again.
        /// </summary>
        private Task<List<ScriptDescription>> _scriptDescriptions;

        public ImportedScriptRepository(AutomationModuleStorageV4 context)
        {
            _context = context;
        }

        public async Task<long> ImportNewScript(ImportScript script)
        {
            // Cleared before the write, so a later GetUpToDateScriptDescriptions call reloads the
            // list.
            _scriptDescriptions = null;
            _context = _context.Recreate();
            var newScript = new ImportedScript
            {
                Name = script.Name,
                FileName = script.FileName,
                Version = script.Version,
                CompatibilityVersion = script.CompatibilityVersion,
                CreatedBy = script.CreatedBy,
                Enabled = script.Enabled,
                Description = script.Description,
                LastRun = script.LastRun,
                SourceLink = script.SourceLink,
                ImportDate = DateTime.Now,
                ScriptGuid = script.ScriptGuid
            };
            // Adding only the settings row is enough, because its ImportedScript navigation makes
            // SaveChanges insert the script as well. The new settings start with no priority and
            // leave the window open.
            _context.ImportedScriptSettings.Add(new ImportedScriptSetting
            {
                CloseWindowWhenFinished = false,
                ScriptPriority = null,
                ImportedScript = newScript
            });
            await _context.SaveChangesAsync();

            // Id is read after SaveChangesAsync, so it holds the key assigned on insert.
            return newScript.Id;
        }

        public async Task<List<ScriptDescription>> GetScriptDescriptions()
        {
            // This line runs synchronously before the first await. When
            // GetUpToDateScriptDescriptions calls this method, the reset therefore happens before
            // the returned task is stored in the field. A direct call only clears the cache.
            _scriptDescriptions = null;
            _context = _context.Recreate();
            // Projects to an anonymous type so only these columns are queried; the
            // ScriptDescription objects are then built in memory after ToListAsync.
            var records = await _context.ImportedScripts.Select(i => new
            {
                i.Name,
                i.FileName,
                i.Version,
                i.CompatibilityVersion,
                i.Id,
                i.Enabled,
                i.CreatedBy,
                i.Description,
                i.LastRun,
                i.SourceLink,
                i.ImportDate,
                i.ScriptGuid
            }).ToListAsync();
            return records.Select(c => new ScriptDescription
            {
                Name = c.Name,
                Id = c.Id,
                Version = c.Version,
                CompatibilityVersion = c.CompatibilityVersion,
                FileName = c.FileName,
                CreatedBy = c.CreatedBy,
                Enabled = c.Enabled,
                Description = c.Description,
                LastRun = c.LastRun,
                SourceLink = c.SourceLink,
                ImportDate = c.ImportDate,
                ScriptGuid = c.ScriptGuid
            }).ToList();
        }

        /// <summary>
        /// Clears the description cache because LastRun is one of the cached fields.
        /// </summary>
        public async Task UpdateLastRun(long scriptId, DateTime newTime)
        {
            _scriptDescriptions = null;
            _context = _context.Recreate();
            var script = await _context.ImportedScripts.FirstOrDefaultAsync(i => i.Id == scriptId);
            script.LastRun = newTime;
            await _context.SaveChangesAsync();
        }

        public async Task<ImportScript> GetImportScript(long id)
        {
            _context = _context.Recreate();
            var result = await _context.ImportedScripts.FirstOrDefaultAsync(i => i.Id == id);
            // Neither CompatibilityVersion nor Id is copied in this mapping, unlike the
            // ScriptDescription mappings.
            return result == null
                ? null
                : new ImportScript
                {
                    Name = result.Name,
                    FileName = result.FileName,
                    Version = result.Version,
                    CreatedBy = result.CreatedBy,
                    Enabled = result.Enabled,
                    Description = result.Description,
                    LastRun = result.LastRun,
                    SourceLink = result.SourceLink,
                    ImportDate = result.ImportDate,
                    ScriptGuid = result.ScriptGuid
                };
        }

        public async Task ChangeEnabledState(long id, bool? newState = null)
        {
            _scriptDescriptions = null;
            _context = _context.Recreate();
            var script = await _context.ImportedScripts.FirstOrDefaultAsync(i => i.Id == id);
            if (script == null)
            {
                // Unlike UpdateLastRun, an unknown id is reported with KeyNotFoundException here.
                throw new KeyNotFoundException($"Script with {id} not found");
            }

            // With no newState the flag is toggled. Example: Enabled true with newState null gives
            // false, while newState true gives true.
            script.Enabled = newState ?? !script.Enabled;
            await _context.SaveChangesAsync();
        }

        /// <returns>Task is returned from the time of method call and not from the time of awaiting</returns>
        public Task<List<ScriptDescription>> GetUpToDateScriptDescriptions()
        {
            // The first call starts the query, and later calls reuse that same task until a write
            // or GetScriptDescriptions clears the field. A failed task also stays cached until
            // then.
            if (_scriptDescriptions == null)
            {
                _scriptDescriptions = GetScriptDescriptions();
            }
            return _scriptDescriptions;
        }

        public async Task DeleteScript(long scriptId)
        {
            _scriptDescriptions = null;
            _context = _context.Recreate();
            // Runs a raw DELETE in its own transaction; scriptId is a long, so the interpolated
            // text is always a plain number.
            await _context.RunScriptAsTransaction($"DELETE FROM ImportedScripts WHERE Id = {scriptId}");
        }

        public async Task<ScriptDescription> GetFavoriteScript(int priority)
        {
            _context = _context.Recreate();
            // Include loads the linked script in the same query. If several settings share the
            // priority, whichever row the database returns first is used.
            var setting = await _context.ImportedScriptSettings.Include(s => s.ImportedScript).FirstOrDefaultAsync(s => s.ScriptPriority == priority);
            if (setting == null) return null;
            var script = setting.ImportedScript;
            // CompatibilityVersion is left unset in this mapping.
            return new ScriptDescription
            {
                Description = script.Description,
                CreatedBy = script.CreatedBy,
                Enabled = script.Enabled,
                FileName = script.FileName,
                ImportDate = script.ImportDate,
                LastRun = script.LastRun,
                Name = script.Name,
                SourceLink = script.SourceLink,
                Version = script.Version,
                Id = script.Id,
                ScriptGuid = script.ScriptGuid
            };
        }

        public async Task<ScriptDescription> GetScriptByGuidId(string guidId)
        {
            _context = _context.Recreate();
            // Matches the stored GUID text exactly as given, with no parsing or normalising.
            var result = await _context.ImportedScripts.FirstOrDefaultAsync(i => i.ScriptGuid == guidId);
            return result == null
                ? null
                : new ScriptDescription
                {
                    Description = result.Description,
                    CreatedBy = result.CreatedBy,
                    Enabled = result.Enabled,
                    FileName = result.FileName,
                    ImportDate = result.ImportDate,
                    LastRun = result.LastRun,
                    Name = result.Name,
                    SourceLink = result.SourceLink,
                    Version = result.Version,
                    Id = result.Id,
                    ScriptGuid = result.ScriptGuid
                };
        }
    }

    
}
