/*
 * Sort state that header clicks cycle through; Unknown is the initial value.
 */
namespace Nordeno.UI.VisualComponents.Controls
{
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,
        Unknown = 2
    }
}
