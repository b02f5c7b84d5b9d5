/*
 * Maps a bound true/false value to one of two configurable Visibility states and back. Both
 * properties default to Visible, so each must be set for the converter to hide anything.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(bool), typeof(Visibility))]
    [System.ComponentModel.Description("ValueConverter: Converts a boolean to a Visibility. You need to set *) WhenTrue: Visibility mode when value is true. *) WhenFalse: Visibility mode when value is false.")]
    public sealed class BooleanToVisibilityConverter : IValueConverter {
        #region Public Properties

        public Visibility WhenTrue { get; set; }

        public Visibility WhenFalse { get; set; }

        #endregion // Public Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Convert.ToBoolean yields false for null, so a missing value shows WhenFalse. The
            // invariant culture makes parsing of "True" and "False" strings independent of the UI
            // language.
            bool param = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
            return param ? WhenTrue : WhenFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            Visibility param = (Visibility)value;

            if (param == WhenTrue) {
                return true;
            } else {
                return false;
            }
        }
        #endregion // Converter
    }
}
