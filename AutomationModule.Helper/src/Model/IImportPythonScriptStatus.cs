/*
 * Settable record for one import step with task, status, path and description strings;
 * IImportPythonScriptStatusFactory creates it.
 */
using System.Threading.Tasks;

namespace AutomationModule.Helper.Model
{
    public interface IImportPythonScriptStatus
    {
        string Task { get; set; }
        string Status { get; set; }
        string Path { get; set; }
        string Description { get; set; }
    }
}
