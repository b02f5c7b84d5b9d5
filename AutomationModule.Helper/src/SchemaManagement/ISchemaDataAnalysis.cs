/*
 * Contract that converts a SchemaDefinition into an observable collection of parameter models.
 */
using AutomationModule.Helper.Model;
using System.Collections.ObjectModel;

namespace AutomationModule.Helper.SchemaManagement
{
    public interface ISchemaDataAnalysis
    {
        /// <summary>
        /// The three type parameters choose the concrete parameter model, numeric control and file
        /// dialog classes; the new() constraints let the converter construct each of them.
        /// </summary>
        ObservableCollection<TPythonScriptParametersModel> ToPythonScriptParameters<TPythonScriptParametersModel, TNumericUpDownControl, TFileFolderDialog>(SchemaDefinition schema) where TPythonScriptParametersModel : Model.IPythonScriptParametersModel, new() where TNumericUpDownControl : Model.INumericUpDownControl, new() where TFileFolderDialog : Model.IFileFolderDialogControl, new();
    }
}
