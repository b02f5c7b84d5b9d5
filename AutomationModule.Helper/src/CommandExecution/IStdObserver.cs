/*
 * Observer contract that IScriptExecutor.ExecuteScript accepts; each Update call hands it one
 * piece of string content.
 */
namespace AutomationModule.Helper.CommandExecution
{
    public interface IStdObserver
    {
        void Update(string content);
    }
}
