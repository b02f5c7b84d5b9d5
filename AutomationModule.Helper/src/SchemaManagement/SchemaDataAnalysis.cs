/*
 * Turns a schema's parameter definitions into rows for a WPF form, each holding a control chosen
 * from the parameter's definition. Parameters under the input and output file keys are left out.
 * Each row model is built first and then passed to the control factory, which may set the row's
 * unit. The control it returns is wrapped in a ContentControl.
 */
using AutomationModule.Helper.CustomControls;
using AutomationModule.Helper.Extensions;
using AutomationModule.Helper.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
namespace AutomationModule.Helper.SchemaManagement
{
    public class SchemaDataAnalysis : ISchemaDataAnalysis
    {
        public static bool NeedsToBeShown(KeyValuePair<string, PropertyDefinition> keyValuePair)
        {
            var key = keyValuePair.Key;
            return key != HelperFunctionResources.key_outputJson && key != HelperFunctionResources.key_inputCsv;
        }

        /// <summary>
        /// One row for each parameter that the user sets, holding the control that edits it; the control is named after the parameter.
        /// </summary>
        public ObservableCollection<TPythonScriptParametersModel> ToPythonScriptParameters<TPythonScriptParametersModel, TNumericUpDownControl, TFileFolderDialog>(SchemaDefinition schema) where TPythonScriptParametersModel : IPythonScriptParametersModel, new() where TNumericUpDownControl : INumericUpDownControl, new() where TFileFolderDialog : IFileFolderDialogControl, new()
        {
            // The Select is lazy; the ObservableCollection constructor runs it once, so each row
            // and its control are created exactly once.
            var rows = schema.Contract.ParameterSchema.Properties.Where(NeedsToBeShown).Select(property =>
            {
                var row = new TPythonScriptParametersModel { Key = property.Key, Title = property.Value.Title, Description = property.Value.Description };
                // The row is passed in because the value-with-unit branch writes its Unit.
                row.Content = new ContentControl { Content = CreateControl<TNumericUpDownControl, TFileFolderDialog>(property.Key, property.Value, row) };
                return row;
            });
            return new ObservableCollection<TPythonScriptParametersModel>(rows);
        }

        /// <summary>
        /// The first matching rule picks the control, in the order file, enum, boolean,
        /// value-with-unit object, then a text box. A property with both a FileDescription and an
        /// Enum therefore gets a file dialog.
        /// </summary>
        private static object CreateControl<TNumericUpDownControl, TFileFolderDialog>(string key, PropertyDefinition property, IPythonScriptParametersModel row) where TNumericUpDownControl : INumericUpDownControl, new() where TFileFolderDialog : IFileFolderDialogControl, new()
        {
            // Lower-cased so that a type such as "Boolean" still matches.
            var type = property.Type?.ToLowerInvariant();
            if (property.FileDescription != null || type == SchemaKeyWords.FileType)
            {
                // Folder selection applies only when the description's Type is "Folder" in any
                // casing; a missing description or type gives file selection. IntendedAsOutput
                // stays false unless IsAssemblyIn is true.
                return new TFileFolderDialog
                {
                    Name = key,
                    Format = property.FileDescription?.Format,
                    Type = string.Equals(property.FileDescription?.Type, nameof(SelectionType.Folder), StringComparison.OrdinalIgnoreCase) ? SelectionType.Folder : SelectionType.File,
                    IsRequired = property.IsRequired,
                    IntendedAsOutput = property.FileDescription?.IsAssemblyIn == true
                };
            }

            if (property.Enum != null)
            {
                return new ComboBox { Name = key, ItemsSource = property.Enum, SelectedValue = property.Default?.ToString() };
            }

            if (type == "boolean")
            {
                // A default that is not a bool leaves IsChecked null.
                return new ParameterCheckbox { Name = key, IsChecked = property.Default as bool? };
            }

            // Needs both the unit and value sub-properties; an object lacking either one falls
            // through to a text box.
            if (type == SchemaKeyWords.ObjectType && property.Properties != null && property.Properties.ContainsKey("unit") && property.Properties.ContainsKey("value"))
            {
                var limits = property.ToValueWithUnit();
                row.Unit = limits.Unit;
                // Step defaults to 1.0. The start value is the value sub-property's default, else
                // the minimum, else 0.0; for example, no default with Minimum 5 starts at 5.
                return new TNumericUpDownControl
                {
                    Name = key,
                    Seed = limits.MultipleOf ?? 1.0,
                    Minimum = limits.Minimum,
                    Maximum = limits.Maximum,
                    ExclusiveMinimum = limits.ExclusiveMinimum,
                    ExclusiveMaximum = limits.ExclusiveMaximum,
                    Value = Convert.ToDouble(property.Properties["value"].Default ?? limits.Minimum ?? 0.0)
                };
            }

            return new ParameterTextBox { Name = key, IsRequired = property.IsRequired, Text = property.Default?.ToString() ?? string.Empty };
        }
    }
}
