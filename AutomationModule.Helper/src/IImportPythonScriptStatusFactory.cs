/*
 * Generic factory that creates an import-status object for a file; the chosen type needs a
 * parameterless constructor.
 */
namespace AutomationModule.Helper
{
    public interface IImportPythonScriptStatusFactory
    {
        TImportPythonScriptStatus Create<TImportPythonScriptStatus>(string file) where TImportPythonScriptStatus : Model.IImportPythonScriptStatus, new();
    }
}
