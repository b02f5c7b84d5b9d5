/*
 * Turns a number into display text in one of three modes: a byte count with a B, KB, MB or GB
 * suffix, a fraction from 0 to 1 shown as a percentage, or a plain rounded number. Precision sets
 * the number of decimal places in each mode.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(double), typeof(string))]
    [System.ComponentModel.Description("ValueConverter: Formats double, you need to set Precision and ConvertionType *) Bytes: input should be in Bytes to return 'B, KB, MB, GB'  *) Percentage: input should lie between 0 and 1 to return between 0 and 100 *) Rounding: returns same value, but rounded.")]
    public sealed class DoubleFormatterConverter : IValueConverter {
        #region Properties

        public enum ConvertionType { Bytes, Percentage, Rounding };

        public ConvertionType ConvertionToUse { get; set; }

        public int Precision { get; set; }

        #endregion // Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var param = System.Convert.ToDouble(value);
            double result = 0;

            switch (ConvertionToUse) {
                case ConvertionType.Bytes:
                    if (value == null)
                        return "0";
                    // Units step by 1024, and each test is strictly greater-than. So 1536 with
                    // Precision 1 gives "1.5 KB", while exactly 1024 stays "1024 B". Values at or
                    // below the KB threshold are shown unrounded.
                    if (param > 1024 * 1024 * 1024) {
                        result = Math.Round((param / (1024 * 1024 * 1024)), Precision);
                        return result + " GB";
                    } else if (param > 1024 * 1024) {
                        result = Math.Round((param / (1024 * 1024)), Precision);
                        return result + " MB";
                    } else if (param > 1024) {
                        result = Math.Round((param / 1024), Precision);
                        return result + " KB";
                    } else {
                        return param + " B";
                    }
                case ConvertionType.Percentage:
                    // Precision must lie between 0 and 15, or Math.Round throws. For example,
                    // 0.4567 with Precision 1 gives "45.7 %".
                    result = Math.Round(param * 100, Precision);
                    return result + " %";
                case ConvertionType.Rounding:
                    result = Math.Round(param, Precision);
                    // Unlike the other modes, this returns a double rather than text.
                    return result;
                default:
                    return param;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new InvalidOperationException("BytesFormatterConverter can only be used OneWay.");
        }
        #endregion // Converter

    }
}
