/*
 * Swaps a bound Visibility between the two configured states, Visibility1 and Visibility2, in both
 * directions, because the swap is its own inverse. Any other state passes through unchanged, and a
 * value that is not a Visibility yields Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zendeno.ControlLibrary {
    [ValueConversion(typeof(bool), typeof(Visibility))]
    [System.ComponentModel.Description("ValueConverter: Inverts Visibility. You need to set Visibility1 and Visibility2")]
    public sealed class InvertVisibilityConverter : IValueConverter {
        #region Properties

        public Visibility Visibility1 { get; set; }

        public Visibility Visibility2 { get; set; }
        #endregion // Public Properties

        #region Converter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Starts as Visible so that the catch below returns Visible when the unboxing cast
            // throws, as it does for null or for any non-Visibility value such as a bool.
            var currentVisibility = Visibility.Visible;

            try {
                currentVisibility = (Visibility)value;

                // Toggles Visibility
                if (currentVisibility == Visibility1)
                    return Visibility2;

                // With Visibility1=Visible and Visibility2=Collapsed, Visible gives Collapsed and
                // Collapsed gives Visible. Hidden matches neither, so it is returned as is.
                if (currentVisibility == Visibility2)
                    return Visibility1;

                return currentVisibility;
            } catch {
                return currentVisibility;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var currentVisibility = Visibility.Visible;

            try {
                currentVisibility = (Visibility)value;

                // Toggles Visibility
                if (currentVisibility == Visibility1)
                    return Visibility2;

                if (currentVisibility == Visibility2)
                    return Visibility1;

                return currentVisibility;
            } catch {
                return currentVisibility;
            }
        }
        #endregion // Converter
    }
}
