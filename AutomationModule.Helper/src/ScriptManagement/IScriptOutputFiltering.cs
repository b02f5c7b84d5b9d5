/*
 * Contract that turns raw string content into a ScriptOutputForPlugin value.
 */
namespace AutomationModule.Helper.ScriptManagement
{
    public interface IScriptOutputFiltering
    {
        ScriptOutputForPlugin Filter(string content);
    }
}
