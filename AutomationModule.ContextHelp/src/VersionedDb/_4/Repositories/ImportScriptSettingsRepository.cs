/*
 * Reads and writes the settings row of each imported script, covering window closing and priority,
 * in the version 4 storage. Each call first replaces its context with a fresh one from Recreate,
 * so it reads the current database rather than entities an earlier call loaded.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.EntityModels;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public class ImportScriptSettingsRepository : IImportScriptSettingsRepository
    {
        private AutomationModuleStorageV4 _context;

        public ImportScriptSettingsRepository(AutomationModuleStorageV4 context)
        {
            _context = context;
        }

        public async Task<V2ScriptUserSettings> GetSettings(long scriptId)
        {
            _context = _context.Recreate();
            var settings = await _context.ImportedScriptSettings.Where(i => i.ImportedScriptId == scriptId)
                .FirstOrDefaultAsync();
            // Returns null when the script has no settings row; otherwise it copies only the two
            // user-facing fields.
            return settings == null ? null : new V2ScriptUserSettings
            {
                CloseWindowWhenFinished = settings.CloseWindowWhenFinished,
                ScriptPriority = settings.ScriptPriority
            };
        }

        public async Task SetUserSettings(long scriptId, V2ScriptUserSettings settings)
        {
            _context = _context.Recreate();
            var record = await _context.ImportedScriptSettings.Where(i => i.ImportedScriptId == scriptId)
                .FirstOrDefaultAsync();
            // The record is tracked by the fresh context, so changing its properties is enough for
            // SaveChangesAsync to write them.
            record.ScriptPriority = settings.ScriptPriority;
            record.CloseWindowWhenFinished = settings.CloseWindowWhenFinished;
            // Prints the number of rows SaveChangesAsync wrote.
            Console.WriteLine(await _context.SaveChangesAsync());
        }
    }
}
