/*
 * Contract that runs one command line and routes standard output and error text to two separate
 * callbacks.
 */
using System;

namespace AutomationModule.Helper.CommandExecution
{
    public interface IRealtimeCmdExecutor
    {
        void ExecuteSingleLine(string command, Action<string> sendStdOut, Action<string> sendStdErr);
    }
}
