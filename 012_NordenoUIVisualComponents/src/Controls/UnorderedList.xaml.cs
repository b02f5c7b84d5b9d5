/*
 * User control whose inner ItemsControl binds to Items and lays the elements out left to right in
 * a horizontal StackPanel; XAML content is routed to Items through the ContentProperty attribute.
 */
using System.Collections;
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
        /// The backing property is typed UIElement[], so any value given here must be a UIElement
        /// array.
        /// </summary>
        public IList Items
        {
            get { return GetValue(ItemsProperty) as UIElement[]; }
            set { SetValue(ItemsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Items.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items",
            typeof(UIElement[]),
            typeof(UnorderedList),
            new PropertyMetadata(new UIElement[0]));

        /// <summary>
        /// The default is one empty array created at registration and shared by every instance.
        /// </summary>
        public UnorderedList()
        {
            this.InitializeComponent();
        }
    }
}
