/*
 * Saves and reads the parameter schema of an imported script through Entity Framework. Each method
 * first replaces the held context with what its Recreate call returns and then uses only that
 * instance, so the context given to the constructor is just the starting point.
 */
using System.Data.Entity;
using System;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.EntityModels;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public class ParameterSchemaRepository : IParameterSchemaRepository
    {
        private AutomationModuleStorageV4 _context;

        public ParameterSchemaRepository(AutomationModuleStorageV4 context)
        {
            _context = context;
        }

        //Add
        public async Task<long> AddParameterSchemaToImport(ParameterSchemaToImport parameterSchemaToImport, long scriptId)
        {
            _context = _context.Recreate();
            // A null Content throws at Trim before anything is added.
            var toAdd = new ParameterSchema
            {
                Name = parameterSchemaToImport.Name,
                Content = parameterSchemaToImport.Content.Trim(),
                ImportedScriptId = scriptId
            };

            _context.ParameterSchemas.Add(toAdd);
            await _context.SaveChangesAsync();
            // Holds the store-generated key that Entity Framework writes back during the save.
            return toAdd.Id;
        }

        public async Task<ParameterSchemaToImport> GetParameterSchemaToImport(long scriptId)
        {
            _context = _context.Recreate();
            // Returns the first row for the script, or null when the script has none.
            var r = await _context.ParameterSchemas.FirstOrDefaultAsync(p => p.ImportedScriptId == scriptId);
            if (r == null)
            {
                return null;
            }
            return new ParameterSchemaToImport
            {
                Content = r.Content,
                Name = r.Name
            };
        }
    }
}
