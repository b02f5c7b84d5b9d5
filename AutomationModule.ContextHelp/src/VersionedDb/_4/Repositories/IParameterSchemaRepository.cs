/*
 * Contract for storing a script's parameter schema and reading it back by script Id;
 * ParameterSchemaRepository returns null when none exists.
 */
using System.Threading.Tasks;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public interface IParameterSchemaRepository
    {
        Task<long> AddParameterSchemaToImport(ParameterSchemaToImport parameterSchemaToImport, long scriptId);
        Task<ParameterSchemaToImport> GetParameterSchemaToImport(long scriptId);
    }
}
