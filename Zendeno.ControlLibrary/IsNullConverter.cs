/*
 * Returns whether the bound value is null, or whether it is not null when ConditionToUse is
 * NotEqual. It converts one way only and throws if a binding tries to write back.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [System.ComponentModel.Description("ValueConverter: Compares value against NULL, you need to set ConditionToUse (Equal, NotEqual).")]
    [ValueConversion(typeof(Object), typeof(bool))]
    public class IsNullConverter : IValueConverter {
        #region Properties

        public enum Condition { Equal, NotEqual };

        /// <summary>
        /// Defaults to Equal, the first enum member, so an unset converter reports true for null.
        /// </summary>
        public Condition ConditionToUse { get; set; }

        #endregion // Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            bool IsNull = value == null;

            switch (ConditionToUse) {
                case Condition.Equal:
                    return IsNull;
                case Condition.NotEqual:
                    return !IsNull;
            }

            // Reached only for an enum value outside the two members, which is then treated like
            // Equal.
            return IsNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }

        #endregion // Converter
    }
}
