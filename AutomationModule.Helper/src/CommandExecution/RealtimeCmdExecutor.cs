/*
 * Runs one command in a child process with no window, streaming each non-empty line of its
 * standard output and standard error to caller-supplied callbacks while logging them. It returns
 * only once the process has exited. The configuration supplies the working directory used for
 * every run.
 */
using Nordeno.PluginSystem.Plugin.Helper;
using System;
using System.Diagnostics;

namespace AutomationModule.Helper.CommandExecution
{
    public class RealtimeCmdExecutor : IRealtimeCmdExecutor
    {
        private readonly IPluginLogger _logger;
        private readonly string _workDir;
        private readonly string _script;

        public RealtimeCmdExecutor(IConfiguration configuration, IPluginLogger log)
        {
            _logger = log;
            _workDir = configuration.WorkingDirectory;
            _script = configuration.TempScriptExecution;
        }

        public void ExecuteSingleLine(string command, Action<string> sendStdOut, Action<string> sendStdErr)
        {
            _logger.Info(Constants.ExecutingCommand);
            _logger.Info(command);
            // The command text is wrapped between Constants.CmdEcho and a closing
            // Constants.SingleQuote and passed as the argument string to the
            // Constants.SystemController executable.
            var commandWithParameters = Constants.CmdEcho + command + Constants.SingleQuote;
            using (var process = new Process())
            {
                process.StartInfo.FileName = Constants.SystemController;
                // Redirecting the streams requires UseShellExecute to be false.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Arguments = commandWithParameters;
                process.StartInfo.WorkingDirectory = _workDir;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.OutputDataReceived += (_, args) =>
                {
                    // A null Data marks the end of a stream; it and blank lines are dropped, so
                    // callbacks only see text.
                    if (!string.IsNullOrEmpty(args.Data))
                    {
                        _logger.Info(Constants.ResponseFromCmd + args.Data);
                        sendStdOut(args.Data);
                    }
                };
                process.ErrorDataReceived += (_, args) =>
                {
                    if (!string.IsNullOrEmpty(args.Data))
                    {
                        _logger.Error(Constants.ErrorFromCmd + args.Data);
                        sendStdErr(args.Data);
                    }
                };
                process.Start();
                // Asynchronous reading can only begin after Start; both readers start before the
                // wait, so neither pipe fills and stalls the child.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // With asynchronous readers attached, the parameterless WaitForExit also waits for
                // both streams to reach end of file, so every callback has run before this method
                // returns.
                process.WaitForExit();
                process.Close();
            }
        }
    }
}
