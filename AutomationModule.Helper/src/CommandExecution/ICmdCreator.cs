/*
 * Contract that builds command strings: one runs a script with parameters and extra arguments, and
 * one cancels by executable file.
 */
using System.Collections.Generic;

namespace AutomationModule.Helper.CommandExecution
{
    public interface ICmdCreator
    {
        string GetCmdForRunningScript(string pythonScript, Dictionary<string, object> parameters, params string[] arguments);
        string GetCmdForCancelScriptExecution(string executableFile);
    }
}
