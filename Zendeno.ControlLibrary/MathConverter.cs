/*
 * Combines a bound number with the ConverterParameter by adding, multiplying or dividing, as
 * chosen by currentOperation. The Limits variants also clamp the result between Minimum and
 * Maximum. ConvertBack applies the opposite operation, so two-way bindings work for the plain
 * variants, while the clamped variants convert one way only.
 */
using System;
using System.Windows.Data;

namespace Zendeno.ControlLibrary
{
    [ValueConversion(typeof(double), typeof(double))]
    [System.ComponentModel.Description("ValueConverter: Performs basic math operation (multiply or sum) on a value and the ConverterParameter.")]
    public sealed class MathConverter : IValueConverter
    {
        public enum MathOperation { Sum, SumLimits, Multiply, MultiplyLimits, Divide, DivideLimits };

        /// <summary>
        /// Defaults to Sum, the first enum member. Minimum and Maximum default to 0, so a Limits
        /// operation with neither set always returns 0.
        /// </summary>
        public MathOperation currentOperation { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double param1 = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            // Both operands are parsed with the invariant culture, so a parameter of "0.5" reads
            // the same in every UI language. A null parameter converts to 0.
            double param2 = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);

            double result = 0.0;
            switch (currentOperation)
            {
                case MathOperation.Sum:
                    result = param1 + param2;
                    break;
                case MathOperation.SumLimits:
                    result = param1 + param2;
                    // With Minimum 0 and Maximum 100, a value of 90 and a parameter of 20 give
                    // 110, which is clamped to 100. If Minimum exceeds Maximum, the result is
                    // always Maximum.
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
                    // Double division by zero does not throw but gives infinity or NaN. In
                    // DivideLimits, infinity clamps to Maximum or Minimum, while NaN passes
                    // through the clamp unchanged.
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

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double param1 = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            double param2 = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);

            double result = 0.0;
            switch (currentOperation)
            {
                case MathOperation.Sum:
                    result = param1 - param2;
                    break;
                case MathOperation.SumLimits:
                    // A clamped result has no single inverse, because every input beyond a limit
                    // maps to the same value.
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
        }
        #endregion // Converter
    }
}
