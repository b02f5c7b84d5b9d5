/*
 * User control whose inner ItemsControl binds to Items and lays the elements out left to right in
 * a horizontal StackPanel; XAML content is routed to Items through the ContentProperty attribute.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Nordeno.UI.VisualComponents.Controls
{
    /// <summary>
    ///     Responsible for presenting list of items positioned in horizontal pattern:
    ///     1, 2, 3, 4.
    /// </summary>
    [ContentProperty("Items")]
    public partial class UnorderedList : UserControl
    {
        /// <summary>
        /// Any list of elements; XAML content is added to the collection that each instance starts
        /// with.
        /// </summary>
        public IList Items
        {
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Items.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items",
            typeof(IList),
            typeof(UnorderedList),
            new PropertyMetadata(null));

        /// <summary>
        /// Each instance starts with an empty collection of its own.
        /// </summary>
        public UnorderedList()
        {
            this.InitializeComponent();
            this.Items = new ObservableCollection<UIElement>();
        }
    }
}
