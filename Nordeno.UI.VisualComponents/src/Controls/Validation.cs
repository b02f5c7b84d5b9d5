/*
 * Declares an attached HasError flag for highlighting elements with validation errors, plus an
 * Importance enumeration of status levels.
 */
namespace Nordeno.UI.VisualComponents.Controls
{
    using System.Windows;

    /// <summary>
    /// Inside this namespace the simple name Validation binds to this class, so here the
    /// framework's System.Windows.Controls.Validation must be written out in full.
    /// </summary>
    public class Validation
    {
        /// <summary>
        /// Additional property for validation errors highlighting
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(Validation), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// AffectsRender makes each change of HasError invalidate the element's rendering, so
        /// highlight styles redraw.
        /// </summary>
        public static bool GetHasError(DependencyObject @object)
        {
            return (bool)@object.GetValue(HasErrorProperty);
        }

        public static void SetHasError(DependencyObject @object, bool value)
        {
            @object.SetValue(HasErrorProperty, value);
        }
    }

    /// <summary>
    /// Enumeration of all possible statuses for control
    /// </summary>
    public enum Importance
    {
        Error = 0,
        Normal = 1,
        Success = 2,
        Unknown = 3,
        Warning = 4,
        Good = 5,
        Available = 6,
        OK = 7,
        Info = 8
    }
}
