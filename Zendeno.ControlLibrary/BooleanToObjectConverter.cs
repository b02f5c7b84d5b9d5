/*
 * Returns one of two arbitrary configured objects, such as brushes or strings, for a bound
 * true/false value. Converting back gives true only when the value equals WhenTrue.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [System.ComponentModel.Description("ValueConverter: Converts a boolean to a Object. You need to set *) WhenTrue: Object when value is true. *) WhenFalse: Object when value is false.")]
    [ValueConversion(typeof(bool), typeof(Object))]
    public class BooleanToObjectConverter : IValueConverter {
        #region Properties

        public Object WhenTrue { get; set; }

        public Object WhenFalse { get; set; }

        #endregion // Public Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Null converts to false and so selects WhenFalse. A string other than "True" or
            // "False" makes Convert.ToBoolean throw.
            var param = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);

            return !param ? WhenFalse : WhenTrue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return value.Equals(WhenTrue);
        }
        #endregion // Converter
    }
}
