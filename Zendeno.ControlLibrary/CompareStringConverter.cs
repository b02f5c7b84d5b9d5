/*
 * Produces a bool that tells whether the bound value's text matches the ConverterParameter,
 * ignoring case. ConditionToUse chooses whether a match yields true or false.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(string), typeof(bool))]
    [System.ComponentModel.Description("ValueConverter: Compares string against ConverterParameter. You need to set condition (Equal or NotEqual) and provide the ConverterParameter.")]
    public sealed class CompareStringConverter : IValueConverter {
        #region Properties

        public enum Condition { Equal, NotEqual };

        public Condition ConditionToUse { get; set; }

        #endregion // Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null value compares as a null string. An enum value compares by its member name, so
            // Installing matches the parameter "installing".
            var s1 = value?.ToString();
            // A parameter that is not a string becomes null here and so never matches.
            var s2 = parameter as string;

            var result = string.Equals(s1, s2, StringComparison.InvariantCultureIgnoreCase);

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
