/*
 * User control that shows a hyperlink whose text binds to Text and whose click hands URI to the
 * operating system shell.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Nordeno.UI.VisualComponents.Controls
{
    /// <summary>
    ///     Shows a link that opens the given URI; the text falls back to the URI when empty.
    /// </summary>
    public partial class BrowseTo : UserControl
    {
        /// <summary>
        /// Reading through this property returns URI when the stored text is null, empty or only
        /// whitespace.
        /// </summary>
        public string Text
        {
            get
            {
                var result = GetValue(TextProperty) as string;
                return string.IsNullOrWhiteSpace(result)
                    ? this.URI
                    : result;
            }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so until a value is set the getter above yields URI.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BrowseTo), new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for URI.
        public static readonly DependencyProperty URIProperty =
            DependencyProperty.Register("URI", typeof(string), typeof(BrowseTo), new PropertyMetadata(null));

        public string URI
        {
            get { return GetValue(URIProperty) as string; }
            set { SetValue(URIProperty, value); }
        }


        public BrowseTo()
        {
            this.InitializeComponent();
        }

        private void OnClickLink(object sender, RoutedEventArgs e)
        {
            // ProcessStartInfo on .NET Framework uses shell execution by default, so the URI opens
            // in the application the system associates with it, such as the default browser for
            // web addresses.
            Process.Start(new ProcessStartInfo(this.URI));
        }
    }
}
