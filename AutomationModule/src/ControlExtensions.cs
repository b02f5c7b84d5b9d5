/*
 * Reads, defaults and writes the values of parameter input controls by dispatching on the
 * control's simple type name, so only the listed control types are handled and subclasses with
 * other names are not. GetContentValue throws for an unknown type while both setters return it
 * unchanged. Numeric input goes through TryParse, and combo box defaults go through SelectValue.
 */
namespace AutomationModule
{
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using AutomationModule.Helper.CustomControls;
    using AutomationModule.Helper.Model;
    using AutomationModule.UserControls;

    /// <summary>Contains methods to be used with UI controls or their subclasses</summary>
    public static class ControlExtensions
    {
        public static object GetContentValue(this Control c)
        {
            object content;
            // ToString on a type yields its namespace-qualified name, and the last dot-separated
            // segment is the simple name, e.g. X.Y.ParameterTextBox becomes ParameterTextBox.
            var type = c.GetType().ToString().Split('.').Last();
            switch (type)
            {
                case nameof(ParameterCheckbox):
                    // A checkbox yields a bool, defaulting to false when the cast fails or
                    // IsChecked is null.
                    content = (c as ParameterCheckbox)?.IsChecked ?? false;
                    break;
                case nameof(ParameterTextBox):
                    content = (c as ParameterTextBox)?.Text ?? string.Empty;
                    break;
                case nameof(ComboBox):
                    // Yields the selected value as text, or an empty string when nothing is
                    // selected.
                    content = (c as ComboBox)?.SelectedValue != null ? (c as ComboBox)?.SelectedValue.ToString() : string.Empty;
                    break;
                case nameof(NumericUpDownControl):
                    content = (c as NumericUpDownControl)?.Value;
                    break;
                case nameof(FileFolderDialogueControls):
                    content = (c as FileFolderDialogueControls)?.FullPath;
                    break;
                default:
                    // Any control whose simple name is not listed above ends here, including
                    // subclasses of the listed types.
                    throw new ArgumentException("Missing type implementation. Type: " + type);
            }

            return content;
        }

        public static Control SetDefaultContentValue(this Control c, SchemaDefinition schemaDefinition)
        {
            var parameterName = c.Name;
            // The default is looked up by the control's Name among the schema's parameter
            // properties; a missing Contract or ParameterSchema leaves defaultValue null.
            var defaultValue = schemaDefinition.Contract?.ParameterSchema?.Properties[parameterName]?.Default;
            double defaultval = 0;

            var type = c.GetType().Name;
            switch (type)
            {
                // A null default unchecks the box; any other default must be text that bool.Parse
                // accepts, such as True or false, or the parse throws.
                case nameof(ParameterCheckbox):
                    ((ParameterCheckbox)c).IsChecked = defaultValue != null && bool.Parse(defaultValue.ToString());
                    break;
                case nameof(ParameterTextBox):
                    ((ParameterTextBox)c).Text = defaultValue?.ToString() ?? string.Empty;
                    break;
                case nameof(ComboBox):
                    // The interpolation turns a null default into an empty string, which
                    // SelectValue treats as having no default.
                    c = SelectValue(c, $"{defaultValue}");
                    break;
                case nameof(NumericUpDownControl):
                    // A null default gives 0; any other value is parsed by TryParse.
                    double defaultvalue = defaultValue == null ? defaultval : TryParse(defaultValue);
                    ((NumericUpDownControl)c).Value = defaultvalue;
                    break;
                case nameof(FileFolderDialogueControls):
                    ((FileFolderDialogueControls)c).Text.Text = $"{defaultValue}";
                    ((FileFolderDialogueControls)c).FullPath = $"{defaultValue}";
                    break;
            }

            return c;
        }

        public static Control SetContentValue(this Control c, object value)
        {
            var type = c.GetType().Name;
            switch (type)
            {
                // Calls ToString on value, so value must not be null here; empty text unchecks the
                // box, and any other text goes to bool.Parse.
                case nameof(ParameterCheckbox):
                    ((ParameterCheckbox)c).IsChecked = value.ToString() == string.Empty == false && bool.Parse($"{value}");
                    break;
                case nameof(ParameterTextBox):
                    ((ParameterTextBox)c).Text = $"{value}";
                    break;
                case nameof(ComboBox):
                    ((ComboBox)c).SelectedValue = $"{value}";
                    break;
                case nameof(NumericUpDownControl):
                    ((NumericUpDownControl)c).Value = TryParse(value);
                    break;
                case nameof(FileFolderDialogueControls):
                    ((FileFolderDialogueControls)c).Text.Text = $"{value}";
                    ((FileFolderDialogueControls)c).FullPath = $"{value}";
                    break;
            }

            return c;
        }

        private static double TryParse(object value)
        {
            // Null or empty input becomes 0; other input is parsed by double.Parse under the
            // current culture and throws FormatException if it is not numeric, e.g. 2.5 gives 2.5
            // where the decimal separator is a dot.
            value = string.IsNullOrEmpty(value?.ToString()) ? "0" : value;
            var val = double.Parse($"{value}");

            return val;
        }

        private static Control SelectValue(Control c, string value)
        {
            // Only combo boxes have items to match, so any other control is returned unchanged.
            if (!(c is ComboBox comboBox))
            {
                return c;
            }

            if (!string.IsNullOrEmpty(value))
            {
                // FirstOrDefault returns 0 when no item's text matches, so an unknown value
                // selects the first item; with items a and b, the value b gives index 1 and c
                // gives index 0.
                var index = Enumerable.Range(0, comboBox.Items.Count).FirstOrDefault(i => $"{comboBox.Items[i]}" == value);
                comboBox.SelectedIndex = index;
            }
            else
            {
                // With no default, a current selection of false or 0 (compared in lower case)
                // switches to True; otherwise True is chosen when the items contain that string,
                // and the first item when they do not.
                switch (comboBox.SelectedValue?.ToString()?.ToLower())
                {
                    case "false":
                        comboBox.SelectedValue = "True";
                        break;
                    case "0":
                        comboBox.SelectedValue = "True";
                        break;
                    default:
                        if (comboBox.Items.Contains("True"))
                        {
                            comboBox.SelectedValue = "True";
                        }
                        else
                        {
                            comboBox.SelectedIndex = 0;
                        }

                        break;
                }
            }

            return c;
        }
    }
}
