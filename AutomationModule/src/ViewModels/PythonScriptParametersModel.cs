using System.Windows.Controls;
using AutomationModule.Helper.Model;

namespace AutomationModule.ViewModels
{
    /// <summary>
    /// A parameter of a script, with the control that edits it.
    /// </summary>
    public class PythonScriptParametersModel : IPythonScriptParametersModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Key { get; set; }

        public string Unit { get; set; }

        public ContentControl Content { get; set; }
    }
}
