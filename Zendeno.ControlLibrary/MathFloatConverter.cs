/*
 * Float counterpart of MathConverter: it combines a bound number with the ConverterParameter by
 * sum, product or quotient, optionally clamped to Minimum and Maximum. Unlike MathConverter, a
 * null value or parameter yields null. ConvertBack turns empty text into null and turns any parse
 * or operation failure into the string "invalid" instead of throwing.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [System.ComponentModel.Description("ValueConverter: Performs basic math operation (multiply or sum) on a value and the ConverterParameter.")]
    [ValueConversion(typeof(float), typeof(float))]
    public sealed class MathFloatConverter : IValueConverter {
        public enum MathOperation { Sum, SumLimits, Multiply, MultiplyLimits, Divide, DivideLimits };

        /// <summary>
        /// Defaults to Sum. Minimum and Maximum default to 0, so an unconfigured Limits operation
        /// returns 0.
        /// </summary>
        public MathOperation currentOperation { get; set; }
        public float Minimum { get; set; }
        public float Maximum { get; set; }

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Returning null lets the binding show nothing while either operand is missing,
            // instead of Convert.ToSingle turning null into 0.
            if (value == null || parameter == null)
                return null;

            float param1 = System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
            float param2 = System.Convert.ToSingle(parameter, System.Globalization.CultureInfo.InvariantCulture);

            float result = 0.0f;
            switch (currentOperation) {
                case MathOperation.Sum:
                    result = param1 + param2;
                    break;
                case MathOperation.SumLimits:
                    result = param1 + param2;
                    // With Minimum 1 and Maximum 10, a value of 8 and a parameter of 5 sum to 13,
                    // which is clamped to 10.
                    result = Math.Min(Maximum, Math.Max(Minimum, result));
                    break;
                case MathOperation.Multiply:
                    result = param1 * param2;
                    break;
                case MathOperation.MultiplyLimits:
                    result = param1 * param2;
                    result = Math.Min(Maximum, Math.Max(Minimum, result));
                    break;
                case MathOperation.Divide:
                    // Float division by zero gives infinity or NaN rather than throwing.
                    result = param1 / param2;
                    break;
                case MathOperation.DivideLimits:
                    result = param1 / param2;
                    result = Math.Min(Maximum, Math.Max(Minimum, result));
                    break;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null || parameter == null)
                return null;

            // Empty text, such as a cleared input box leaves, converts back to null before parsing
            // would fail on it.
            if ((value is string && (string)value == string.Empty) || (parameter is string && (string)parameter == string.Empty))
                return null;

            try {
                float param1 = System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
                // Parsing uses the invariant culture, so a point is the decimal separator in every
                // locale.
                float param2 = System.Convert.ToSingle(parameter, System.Globalization.CultureInfo.InvariantCulture);

                float result = 0.0f;
                switch (currentOperation) {
                    case MathOperation.Sum:
                        result = param1 - param2;
                        break;
                    case MathOperation.SumLimits:
                        // This throw and the enum throw below are both caught by the catch, so
                        // reading back a Limits operation yields "invalid".
                        throw new NotImplementedException();
                    case MathOperation.Multiply:
                        result = param1 / param2;
                        break;
                    case MathOperation.MultiplyLimits:
                        throw new NotImplementedException();
                    case MathOperation.Divide:
                        result = param1 * param2;
                        break;
                    case MathOperation.DivideLimits:
                        throw new NotImplementedException();
                    default:
                        throw new System.ComponentModel.InvalidEnumArgumentException();
                }
                return result;
            } catch {
                // Every failure in the block, whether from parsing or from the operation, becomes
                // the string "invalid" rather than an exception that reaches the binding engine.
                return "invalid";
            }
        }

        #endregion // Converter
    }
}
