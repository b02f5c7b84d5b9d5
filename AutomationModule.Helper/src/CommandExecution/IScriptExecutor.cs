/*
 * Asynchronous contract for running a script against input and output files and a part name, and
 * for cancelling one by executable file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutomationModule.Helper.CommandExecution
{
    public interface IScriptExecutor
    {
        /// <summary>
        /// The parameters, stdObserver and magicsVersion arguments default to null, so callers may
        /// pass only the paths and the part name.
        /// </summary>
        Task<List<string>> ExecuteScript(string pythonFilePath, string inputFile, string outputFile, string partName, Dictionary<string, object> parameters = null, IStdObserver stdObserver = null, string magicsVersion = null);
        Task<List<string>> CancelScript(string executableFile);
    }
}
