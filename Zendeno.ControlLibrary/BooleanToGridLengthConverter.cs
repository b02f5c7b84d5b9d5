/*
 * Picks one of two configured grid row or column sizes from a bound true/false value, for example
 * a star-sized panel when true and a zero-pixel one when false. It converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [System.ComponentModel.Description("ValueConverter: Converts a boolean to a GridLength. You need to set  *) WhenTrueType: GridLength's GridUnitType when value is true.  *) WhenTrueInitialValue: Double to use in GridLength's constructor as initial value.  *) idem for False.")]
    [ValueConversion(typeof(bool), typeof(GridLength))]
    public class BooleanToGridLengthConverter : IValueConverter {
        #region GridUnitType
        /// <summary>
        /// GridUnitType defaults to Auto, so an unset WhenTrueType or WhenFalseType sizes the row
        /// or column to its content.
        /// </summary>
        public GridUnitType WhenTrueType { get; set; }

        public double WhenTrueInitialValue { get; set; }

        public GridUnitType WhenFalseType { get; set; }

        public double WhenFalseInitialValue { get; set; }
        #endregion // GridUnitType

        #region BooleanToGridLengthConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var param = System.Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
            // With WhenTrueType=Star and WhenTrueInitialValue=2, a true value gives a 2* length.
            // The GridLength constructor throws for a negative, NaN or infinite initial value.
            return param ? new GridLength(WhenTrueInitialValue, WhenTrueType) : new GridLength(WhenFalseInitialValue, WhenFalseType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion // BooleanToGridLengthConverter
    }
}
