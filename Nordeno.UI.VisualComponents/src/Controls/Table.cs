/*
 * Attached properties turn elements inside an ItemsControl into a sortable, selectable table.
 * Header elements carry ColumnName: a left click on one writes SortBy and SortDirection on that
 * same element, and IsSortedBy is recomputed whenever ColumnName or SortBy changes. Row elements
 * carry RowOf pointing at the table, and setting it wires the mouse handlers. When the table has
 * MultiSelect set, those handlers write IsSelected and IsOver on every row container found in the
 * table's Items. The anchor row for Shift ranges lives in the TableMetadata read from the table,
 * and each plain or Ctrl click replaces it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Nordeno.UI.VisualComponents.Controls
{
    /// <summary>
    /// <para>
    ///     Attached properties giving tabular functionality to elements inside a
    ///     <see cref="ItemsControl" />.
    /// </para>
    /// <para>
    ///     This implementation keeps atteched properties instead of putting them on the container object.
    /// </para>
    /// </summary>
    public static class Table
    {
        /// <summary>
        /// Marks an element as a sortable column header; every change rewires its click handler and
        /// recomputes IsSortedBy.
        /// </summary>
        public static readonly DependencyProperty ColumnNameProperty =
            DependencyProperty.RegisterAttached(
                "ColumnName",
                typeof(string),
                typeof(Table),
                new FrameworkPropertyMetadata(default(string), OnColumnNamePropertyChanged));

        public static string GetColumnName(DependencyObject @object)
        {
            return (string)@object.GetValue(ColumnNameProperty);
        }

        public static void SetColumnName(DependencyObject @object, string value)
        {
            @object.SetValue(ColumnNameProperty, value);
        }

        /// <summary>
        /// Name of the column currently bound to sorting.
        /// </summary>
        public static readonly DependencyProperty SortByProperty =
            DependencyProperty.RegisterAttached(
                "SortBy",
                typeof(string),
                typeof(Table),
                new FrameworkPropertyMetadata(default(string), OnSortByPropertyChanged));

        /// <summary>
        /// Reads the value on the given element only; the metadata sets no inheritance, so each
        /// header sees the SortBy set or bound on itself.
        /// </summary>
        public static string GetSortBy(DependencyObject @object)
        {
            return (string)@object.GetValue(SortByProperty);
        }

        public static void SetSortBy(DependencyObject @object, string value)
        {
            @object.SetValue(SortByProperty, value);
        }

        /// <summary>
        /// Hover flag that RowMouseMove writes for every row for styles to react to; the mouse
        /// handlers never read it back.
        /// </summary>
        public static readonly DependencyProperty IsOverProperty =
            DependencyProperty.RegisterAttached("IsOver", typeof(bool), typeof(Table), new FrameworkPropertyMetadata(false));

        public static bool GetIsOver(DependencyObject @object)
        {
            return (bool)@object.GetValue(IsOverProperty);
        }

        public static void SetIsOver(DependencyObject @object, bool value)
        {
            @object.SetValue(IsOverProperty, value);
        }

        /// <summary>
        /// Selection flag written by the row mouse handlers; Ctrl clicks read it back to toggle it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached(
                "IsSelected",
                typeof(bool),
                typeof(Table),
                new FrameworkPropertyMetadata(false, OnIsSelectedPropertyChanged));

        public static bool GetIsSelected(DependencyObject @object)
        {
            return (bool)@object.GetValue(IsSelectedProperty);
        }

        public static void SetIsSelected(DependencyObject @object, bool value)
        {
            @object.SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Computed by UpdateIsSortedBy as ColumnName == SortBy on the same element, so it is also
        /// true when both are null.
        /// </summary>
        public static readonly DependencyProperty IsSortedByProperty =
            DependencyProperty.RegisterAttached("IsSortedBy", typeof(bool), typeof(Table), new FrameworkPropertyMetadata(false));

        public static bool GetIsSortedBy(DependencyObject @object)
        {
            return (bool)@object.GetValue(IsSortedByProperty);
        }

        public static void SetIsSortedBy(DependencyObject @object, bool value)
        {
            @object.SetValue(IsSortedByProperty, value);
        }

        /// <summary>
        /// A table without a local value is given a TableMetadata of its own when it is first read,
        /// so each table keeps its own SelectedRow.
        /// </summary>
        public static readonly DependencyProperty MetadataProperty =
            DependencyProperty.RegisterAttached("Metadata", typeof(TableMetadata), typeof(Table), new FrameworkPropertyMetadata(null));

        public static TableMetadata GetMetadata(DependencyObject @object)
        {
            if (@object.GetValue(MetadataProperty) == null)
                SetMetadata(@object, new TableMetadata());
            return @object.GetValue(MetadataProperty) as TableMetadata;
        }

        public static void SetMetadata(DependencyObject @object, TableMetadata value)
        {
        }

        /// <summary>
        /// Read from the table element that rows name in RowOf; while it is false, all three row
        /// mouse handlers return before touching any row.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty =
            DependencyProperty.RegisterAttached("MultiSelect", typeof(bool), typeof(Table), new FrameworkPropertyMetadata(false));

        public static bool GetMultiSelect(DependencyObject @object)
        {
            return (bool)@object.GetValue(MultiSelectProperty);
        }

        public static void SetMultiSelect(DependencyObject @object, bool value)
        {
            @object.SetValue(MultiSelectProperty, value);
        }

        /// <summary>
        /// This is used when element containing these properties is not row itself.
        /// </summary>
        public static readonly DependencyProperty RowOfProperty =
            DependencyProperty.RegisterAttached("RowOf", typeof(UIElement), typeof(Table), new FrameworkPropertyMetadata(default(UIElement), OnRowOfPropertyChanged));

        public static UIElement GetRowOf(DependencyObject @object)
        {
            return @object.GetValue(RowOfProperty) as UIElement;
        }

        public static void SetRowOf(DependencyObject @object, UIElement value)
        {
            @object.SetValue(RowOfProperty, value);
        }

        /// <summary>
        /// Starts as Unknown; OnColumnClick is the only code here that writes it, and it only ever
        /// writes Ascending or Descending.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.RegisterAttached(
                "SortDirection",
                typeof(SortDirection),
                typeof(Table),
                new FrameworkPropertyMetadata(SortDirection.Unknown, OnSortDirectionPropertyChanged));

        public static SortDirection GetSortDirection(DependencyObject @object)
        {
            return (SortDirection)@object.GetValue(SortDirectionProperty);
        }

        public static void SetSortDirection(DependencyObject @object, SortDirection value)
        {
            @object.SetValue(SortDirectionProperty, value);
        }

        private static void OnColumnNamePropertyChanged(DependencyObject @object, DependencyPropertyChangedEventArgs e)
        {
            var element = @object as UIElement;

            if (element == null)
                return;

            // Removing before adding keeps exactly one subscription however many times ColumnName
            // changes; the Preview event reaches the header before any of its child elements.
            element.PreviewMouseLeftButtonDown -= OnColumnClick;
            element.PreviewMouseLeftButtonDown += OnColumnClick;

            UpdateIsSortedBy(element);
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject @object, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Example: on header 'Name' with SortBy 'Name' and direction Ascending, a click sets
        /// Descending; a second click sets Ascending, as does a first click while the direction is
        /// Unknown. On header 'Size' with SortBy 'Name', SortBy becomes 'Size' and the direction
        /// resets to Ascending.
        /// </summary>
        private static void OnColumnClick(object sender, MouseEventArgs args)
        {
            var element = sender as UIElement;

            if (element == null)
                return;

            string value = GetColumnName(element);

            if (value == GetSortBy(element))
            {
                switch (GetSortDirection(element))
                {
                    case SortDirection.Ascending:
                        SetSortDirection(element, SortDirection.Descending);
                        break;
                    default:
                        SetSortDirection(element, SortDirection.Ascending);
                        break;
                }
            }
            else
            {
                SetSortBy(element, value);
                SetSortDirection(element, SortDirection.Ascending);
            }
        }

        /// <summary>
        /// Subscribes the row handlers when RowOf gets an element and removes them when it is
        /// cleared; the handlers later read RowOf again to find the table.
        /// </summary>
        private static void OnRowOfPropertyChanged(DependencyObject @object, DependencyPropertyChangedEventArgs e)
        {
            var element = @object as UIElement;
            if (element == null)
                return;

            if (e.NewValue as UIElement == null)
            {
                element.MouseLeftButtonDown -= RowMouseLeftButtonDown;
                element.MouseMove -= RowMouseMove;
                element.MouseRightButtonDown -= RowMouseRightButtonDown;
            }
            else
            {
                element.MouseLeftButtonDown += RowMouseLeftButtonDown;
                element.MouseMove += RowMouseMove;
                element.MouseRightButtonDown += RowMouseRightButtonDown;
            }
        }

        /// <summary>
        /// Both modifiers are read from live keyboard state when the mouse event is handled, not
        /// from the event arguments.
        /// </summary>
        private static bool IsShiftDown => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        private static bool IsControlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        /// <summary>
        /// Maps each entry of the table's Items to its row element in item order, which the Shift
        /// range loops rely on.
        /// </summary>
        private static UIElement[] GetTableItems(UIElement table)
        {
            var itemsControl = table as ItemsControl;

            if (itemsControl != null)
                return itemsControl.Items.Cast<object>().Select(
                    i =>
                    {
                        // For a plain ItemsControl whose items are already UIElements, the
                        // container returned is the item itself.
                        UIElement element = itemsControl.ItemContainerGenerator.ContainerFromItem(i) as UIElement;

                        // Accepts the element if it names this table in RowOf; otherwise a
                        // ContentPresenter is descended through its first visual child, repeating
                        // until a row or a non-presenter element is reached, which is returned as
                        // is.
                        UIElement itemRow(UIElement e)
                        {
                            if (e == null || GetRowOf(e) == table)
                                return e;

                            if (e is ContentPresenter presenter)
                            {
                                return itemRow(VisualTreeHelper.GetChild(presenter, 0) as UIElement);
                            }

                            return e;
                        }

                        return itemRow(element);
                    }).Where(row => row != null).ToArray();

            // Anything other than an ItemsControl yields no rows, so the loops in the handlers
            // then change nothing.
            return new UIElement[0];
        }

        /// <summary>
        ///     Click with LMB will make single selection, possibly de-selecting others.
        /// </summary>
        private static void RowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element == null)
            {
                return;
            }

            // The table named by RowOf supplies MultiSelect, the item list and the anchor.
            UIElement rowOf = GetRowOf(element);
            if (!GetMultiSelect(rowOf))
            {
                return;
            }

            UIElement[] items = GetTableItems(rowOf);
            TableMetadata metadata = GetMetadata(rowOf);

            // Shift with an anchor selects the rows from anchor to clicked row inclusive and
            // clears the rest. Example with rows A to E, anchor B, click D: A false; B is a hit,
            // so true and inside turns on; C true; D is a hit, so true and inside turns off; E
            // false. The anchor stays B.
            if (IsShiftDown && metadata.SelectedRow != null)
            {
                var inside = false;
                foreach (UIElement i in items)
                {
                    bool hit = i == element || i == metadata.SelectedRow;
                    SetIsSelected(i, inside || hit);
                    if (hit && element != metadata.SelectedRow)
                        inside = !inside;
                }
            }
            else if (IsControlDown)
            {
                // Ctrl toggles only the clicked row and leaves all others as they are.
                SetIsSelected(element, !GetIsSelected(element));
                // The clicked row becomes the anchor only if there was none and it is now
                // selected; any other Ctrl click clears the anchor. Example: with anchor B, a Ctrl
                // click on D clears it, so a following Shift click acts as a plain click.
                metadata.SelectedRow = metadata.SelectedRow == null && GetIsSelected(element) ? element : null;
            }
            else
            {
                // A plain click toggles the clicked row and clears every other row, so clicking
                // the only selected row deselects it.
                foreach (UIElement i in items)
                    if (i == element)
                        SetIsSelected(element, !GetIsSelected(element));
                    else
                        SetIsSelected(i, false);

                // The anchor follows the result: it is the clicked row if that row ended up
                // selected, otherwise none.
                metadata.SelectedRow = GetIsSelected(element) ? element : null;
            }
        }

        /// <summary>
        /// Hover preview that mirrors the left-click logic but writes IsOver instead of IsSelected.
        /// </summary>
        private static void RowMouseMove(object sender, MouseEventArgs e)
        {
            var element = sender as UIElement;
            if (element == null)
                return;

            UIElement rowOf = GetRowOf(element);
            if (!GetMultiSelect(rowOf))
                return;

            UIElement[] items = GetTableItems(rowOf);
            TableMetadata metadata = GetMetadata(rowOf);

            // With Shift and an anchor, the same inside toggling marks the range a Shift click
            // would select; otherwise only the row under the mouse is marked.
            if (IsShiftDown && metadata.SelectedRow != null)
            {
                var inside = false;
                foreach (UIElement i in items)
                {
                    bool hit = i == element || i == metadata.SelectedRow;
                    SetIsOver(i, inside || hit);
                    if (hit && element != metadata.SelectedRow)
                        inside = !inside;
                }
            }
            else
                foreach (UIElement i in items)
                    SetIsOver(i, i == element);
        }

        /// <summary>
        /// A right click clears every row's selection and the anchor, whichever row was clicked.
        /// </summary>
        private static void RowMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element == null)
                return;

            UIElement rowOf = GetRowOf(element);
            if (!GetMultiSelect(rowOf))
                return;

            UIElement[] items = GetTableItems(rowOf);
            TableMetadata metadata = GetMetadata(rowOf);

            foreach (UIElement i in items)
                SetIsSelected(i, false);
            metadata.SelectedRow = null;
        }

        private static void OnSortByPropertyChanged(DependencyObject @object, DependencyPropertyChangedEventArgs e)
        {
            var element = @object as UIElement;

            if (element == null)
                return;

            UpdateIsSortedBy(element);
        }

        private static void OnSortDirectionPropertyChanged(DependencyObject @object, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Uses string equality, so two nulls compare equal and the comparison is case sensitive.
        /// </summary>
        private static void UpdateIsSortedBy(UIElement element)
        {
            bool isSortedBy = GetColumnName(element) == GetSortBy(element);

            SetIsSortedBy(element, isSortedBy);
        }
    }

    /// <summary>
    /// Holds the anchor row that Shift ranges start from, one object per table.
    /// </summary>
    public class TableMetadata
    {
        public UIElement SelectedRow { get; set; }
    }
}
