/*
 * Reports whether the bound object equals the ConverterParameter, using the value's own Equals
 * method, and inverts the answer when ConditionToUse is NotEqual. It converts one way only.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [System.ComponentModel.Description("ValueConverter: Compares object against ConverterParameter. You need to set condition (Equal or NotEqual) and provide the ConverterParameter.")]
    [ValueConversion(typeof(Object), typeof(bool))]
    public sealed class CompareObjectConverter : IValueConverter {
        #region Properties

        public enum Condition { Equal, NotEqual };

        public Condition ConditionToUse { get; set; }

        #endregion // Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null value yields false under both conditions, so NotEqual does not report null as
            // differing from the parameter.
            if (value == null)
                return false;

            // Equals does not convert types, so a boxed int 5 and the markup string "5" compare as
            // not equal.
            var result = value.Equals(parameter);

            switch (ConditionToUse) {
                case Condition.Equal:
                    return result;
                case Condition.NotEqual:
                    return !result;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion // Converter
    }
}
