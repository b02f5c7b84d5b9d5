/*
 * Value converter that also reports the source and target types it converts between.
 */
namespace Nordeno.UI.VisualComponents.Converters
{
    using System;
    using System.Windows.Data;

    public interface ITypedValueConverter : IValueConverter
    {
        Type SourceType { get; }

        Type TargetType { get; }
    }
}
