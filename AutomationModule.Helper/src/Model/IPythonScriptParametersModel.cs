/*
 * Model for one script parameter: title, description, key, unit, and a WPF ContentControl that
 * hosts its input.
 */
using System.Windows.Controls;

namespace AutomationModule.Helper.Model
{
    public interface IPythonScriptParametersModel
    {
        string Title { set; get; }
        string Description { set; get; }
        string Key { set; get; }
        string Unit { set; get; }
        ContentControl Content { set; get; }
    }
}
