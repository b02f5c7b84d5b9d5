/*
 * Chooses between two configured Visibility states by whether the bound value is null, and can
 * optionally treat an empty string the same as null. It converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(Object), typeof(Visibility))]
    [System.ComponentModel.Description("ValueConverter: Converts an object to a Visibility. You need to set *) WhenNull: Visibility mode when value is null. *) WhenNotNull: Visibility mode when value is not null.")]
    public sealed class NullToVisibilityConverter : IValueConverter {
        #region Public Properties

        public Visibility WhenNull { get; set; }

        public Visibility WhenNotNull { get; set; }

        public bool TreatEmptyStringAsNull { get; set; }

        #endregion // Public Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (TreatEmptyStringAsNull) {
                // In this mode every non-string value also maps to WhenNull, because the as-cast
                // yields null for it. A whitespace-only string counts as present and gives
                // WhenNotNull.
                return string.IsNullOrEmpty(value as string) ? WhenNull : WhenNotNull;
            }

            return value == null ? WhenNull : WhenNotNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion // Converter
    }
}
