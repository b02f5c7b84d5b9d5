/*
 * Builds a command line for a script from its quoted path, quoted input and output paths, a part
 * name and a parameter dictionary, then runs it through the realtime executor. Output and error
 * lines are gathered into one text, and on each new line the observer receives the whole text
 * gathered so far. Cancellation builds a separate command and runs it through the plain executor.
 */
using Nordeno.PluginSystem.Plugin.Helper;
using Nordeno.PluginSystem.Plugin.Helper.Extensions;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace AutomationModule.Helper.CommandExecution
{
    public class ScriptExecutor : IScriptExecutor
    {
        private readonly ICmdCreator _cmdCreator;
        private readonly ICmdExecutor _cmdExecutor;
        private readonly IRealtimeCmdExecutor _realtimeCmdExecutor;
        private readonly IPluginLogger _logger;

        public ScriptExecutor(ICmdCreator cmdCreator, ICmdExecutor cmdExecutor, IRealtimeCmdExecutor realtimeCmdExecutor, IPluginLogger logger)
        {
            _cmdCreator = cmdCreator;
            _cmdExecutor = cmdExecutor;
            _realtimeCmdExecutor = realtimeCmdExecutor;
            _logger = logger;
        }

        /// <summary>
        /// The work runs synchronously on the caller's thread; the returned task is already
        /// complete and holds one string, the combined output.
        /// </summary>
        public Task<List<string>> ExecuteScript(string pythonFilePath, string inputFile, string outputFile,
            string partName, Dictionary<string, object> parameters = null, IStdObserver stdObserver = null, string magicsVersion = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            // When a dictionary is passed, this writes into the caller's own instance, and Add
            // throws if it already holds the MagicsVersion key; the stored value may be null.
            parameters.Add(Constants.MagicsVersion, magicsVersion);
            // The script path and both file paths are wrapped in Constants.SingleQuote, while
            // partName goes in as given.
            var cmd = _cmdCreator.GetCmdForRunningScript(Constants.SingleQuote + pythonFilePath + Constants.SingleQuote, parameters, new[] {Constants.SingleQuote + inputFile + Constants.SingleQuote,
                                                                                                                                            Constants.SingleQuote + outputFile + Constants.SingleQuote,
                                                                                                                                            partName});
            var cmdRun = ExecuteSingleCommand(cmd, stdObserver);
            return Task.FromResult(new List<string> { cmdRun });
        }

        public async Task<List<string>> CancelScript(string executableFile)
        {
            var cmd = _cmdCreator.GetCmdForCancelScriptExecution(executableFile);
            return await _cmdExecutor.ExecuteAsync(new[] {cmd}).ToListAsync();
        }

        private string ExecuteSingleCommand(string command, IStdObserver stdObserver = null)
        {
            var stringBuilder = new StringBuilder();
            // AppendLine returns the builder, so ToString yields the whole buffer, not just the
            // new line: after lines "a" and "b" the observer gets "a", then "a" and "b" on two
            // lines.
            string AddLine(string l) => stringBuilder.AppendLine(l).ToString();
            _realtimeCmdExecutor.ExecuteSingleLine(command, l =>
            {
                // The ?. skips evaluating AddLine when stdObserver is null, so nothing is buffered
                // and the result is an empty string.
                stdObserver?.Update(AddLine(l));
            }, r => stdObserver?.Update(AddLine(Constants.ErrorFromCmd + r)));
            return stringBuilder.ToString();
        }
    }
}
