/*
 * Formats a TimeSpan as short text showing its largest nonzero unit and the next unit down, from
 * days with hours to seconds alone. It converts one way only.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(TimeSpan), typeof(String))]
    [System.ComponentModel.Description("ValueConverter: Formats TimeSpan to days, h / h m / m s / s")]
    public sealed class TimeSpanConverter : IValueConverter {
        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Unboxing throws for null or for any value that is not a TimeSpan.
            var timespan = (TimeSpan)value;

            if (timespan.Days > 0) {
                return timespan.ToString(@"%d' day(s) '%h' h'");
            } else if (timespan.Hours > 0) {
                // A span of 2 h 5 m 30 s shows as "2 h 05 m", with the lower unit padded to two
                // digits. A negative span falls through to the seconds format.
                return timespan.ToString(@"h' h 'mm' m'");
            } else if (timespan.Minutes > 0) {
                return timespan.ToString(@"m' m 'ss' s'");
            } else {
                return timespan.ToString(@"s' s'");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new InvalidOperationException("TimeSpanConverter can only be used OneWay.");
        }
        #endregion // Converter

    }
}
