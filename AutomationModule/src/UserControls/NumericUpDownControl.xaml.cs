/*
 * Edits a number through up and down buttons and a text box. Every change goes through the Value
 * setter, which keeps the new number only if it passes all the limits that are set. The setter
 * then always rewrites the text box with the kept number.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using AutomationModule.Helper.Model;

namespace AutomationModule.UserControls
{
    /// <summary>
    /// A number that the buttons change by <see cref="Seed"/>, kept within its limits.
    /// </summary>
    public partial class NumericUpDownControl : UserControl, INumericUpDownControl
    {
        private double _value;

        public NumericUpDownControl()
        {
            InitializeComponent();
            // The initial zero is shown without any limit check.
            ValueTextBox.Text = _value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The step of the buttons.
        /// </summary>
        public double Seed { get; set; } = 1.0;

        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? ExclusiveMinimum { get; set; }

        public double? ExclusiveMaximum { get; set; }

        public double Value
        {
            get => _value;
            set
            {
                if (IsWithinLimits(value))
                {
                    _value = value;
                }

                ValueTextBox.Text = _value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private bool IsWithinLimits(double value)
        {
            // A comparison with an unset limit is false, so unset limits never reject a value.
            // With ExclusiveMaximum 10, 9.5 passes but 10 fails.
            return !(value < Minimum || value > Maximum || value <= ExclusiveMinimum || value >= ExclusiveMaximum);
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            Value += Seed;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // With Minimum 0, Value 0.5 and Seed 1, the result -0.5 is rejected and 0.5 stays.
            Value -= Seed;
        }

        private void ValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unparsable text sets the current value again, which rewrites the box and drops what
            // was typed.
            Value = double.TryParse(ValueTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var typed) ? typed : _value;
        }
    }
}
