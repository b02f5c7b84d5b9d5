/*
 * Contract that asynchronously prepares a script and yields its parameters as a string-keyed
 * dictionary of object values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutomationModule.Helper.FavoriteScriptExecution
{
    public interface IScriptPreparation
    {
        Task<Dictionary<string, object>> PrepareScript();
    }
}
