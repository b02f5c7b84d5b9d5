/*
 * Defines a WPF control with no drawing logic of its own: all of its state lives in dependency
 * properties, and a style and template decide how the title, image, main content, scroll area,
 * four button slots and button bar are laid out. Callers or bindings fill the content properties
 * and flip the boolean state flags, and template triggers react to those values. The control runs
 * no code when any of them changes. The static constructor ties the type to its default style,
 * which must exist for anything to render.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zendeno.ControlLibrary
{
    /// <summary>
    /// Derives from Control rather than ContentControl, so it has no single Content; each region is
    /// a separate property that the template must bind to by name.
    /// </summary>
    public class quataviaDialogPage : Control
    {
        // Using a DependencyProperty as the backing store for Title. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(quataviaDialogPage), new UIPropertyMetadata(""));
        // Using a DependencyProperty as the backing store for TitleImage. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TitleImageProperty = DependencyProperty.Register("TitleImage", typeof(object), typeof(quataviaDialogPage), new UIPropertyMetadata(null));
        // Using a DependencyProperty as the backing store for ButtonBarVisibility. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ButtonBarVisibilityProperty = DependencyProperty.Register("ButtonBarVisibility", typeof(Visibility), typeof(quataviaDialogPage), new UIPropertyMetadata(Visibility.Visible));
        // Using a DependencyProperty as the backing store for MainContent. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register("MainContent", typeof(object), typeof(quataviaDialogPage), new UIPropertyMetadata(null));
        // Using a DependencyProperty as the backing store for UseScrollViewer. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UseScrollViewerProperty = DependencyProperty.Register("UseScrollViewer", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(true));
        // Using a DependencyProperty as the backing store for IsNormal. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsNormalProperty = DependencyProperty.Register("IsNormal", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(true));
        // Using a DependencyProperty as the backing store for IsError. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register("IsError", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(false));
        // Using a DependencyProperty as the backing store for IsLoading. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(false));
        // Using a DependencyProperty as the backing store for IsClosing. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsClosingProperty = DependencyProperty.Register("IsClosing", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(false));
        // Using a DependencyProperty as the backing store for IsWorking. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsWorkingProperty = DependencyProperty.Register("IsWorking", typeof(bool), typeof(quataviaDialogPage), new UIPropertyMetadata(false));
        // Using a DependencyProperty as the backing store for Button1. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Button1Property = DependencyProperty.Register("Button1", typeof(Button), typeof(quataviaDialogPage), new UIPropertyMetadata(null));
        // Using a DependencyProperty as the backing store for Button2. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Button2Property = DependencyProperty.Register("Button2", typeof(Button), typeof(quataviaDialogPage), new UIPropertyMetadata(null));
        // Using a DependencyProperty as the backing store for Button3. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Button3Property = DependencyProperty.Register("Button3", typeof(Button), typeof(quataviaDialogPage), new UIPropertyMetadata(null));
        // Using a DependencyProperty as the backing store for Button4. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Button4Property = DependencyProperty.Register("Button4", typeof(Button), typeof(quataviaDialogPage), new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to an empty string, not null, so a template that binds text to it shows nothing
        /// until a title is set.
        /// </summary>
        public string Title
        {
            // SetValue rejects a value that does not match the registered string type, so this
            // cast only ever sees a string or null.
            get { return (string)GetValue(TitleProperty); }
            // The wrappers only forward to SetValue and GetValue; bindings, styles and animations
            // write the dependency property directly and skip these setters, so logic added here
            // would not run for them.
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// Typed as object so a template can host an image source, an element or other content; it
        /// starts null.
        /// </summary>
        public object TitleImage
        {
            get { return GetValue(TitleImageProperty); }
            set { SetValue(TitleImageProperty, value); }
        }
        /// <summary>
        /// Starts as Visible; setting Collapsed or Hidden changes the layout only where the
        /// template binds its button bar to this value.
        /// </summary>
        public Visibility ButtonBarVisibility
        {
            get { return (Visibility)GetValue(ButtonBarVisibilityProperty); }
            set { SetValue(ButtonBarVisibilityProperty, value); }
        }
        /// <summary>
        /// Starts null; because it is typed as object it can hold a UI element, and that element
        /// can have only one visual parent at a time.
        /// </summary>
        public object MainContent
        {
            get { return GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }
        /// <summary>
        /// Starts true; the control does not read this flag itself, so the template alone decides
        /// whether MainContent sits inside a scrolling area.
        /// </summary>
        public bool UseScrollViewer
        {
            get { return (bool)GetValue(UseScrollViewerProperty); }
            set { SetValue(UseScrollViewerProperty, value); }
        }
        /// <summary>
        /// IsNormal starts true, while IsError, IsLoading, IsClosing and IsWorking start false;
        /// setting one never changes the others, so a caller switching to the error look must clear
        /// IsNormal itself if the template checks it.
        /// </summary>
        public bool IsNormal
        {
            get { return (bool)GetValue(IsNormalProperty); }
            // A value set through this setter becomes a local value, which outranks style and
            // trigger setters, so afterwards a theme trigger can no longer change the flag.
            set { SetValue(IsNormalProperty, value); }
        }
        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }
        public bool IsClosing
        {
            get { return (bool)GetValue(IsClosingProperty); }
            set { SetValue(IsClosingProperty, value); }
        }
        public bool IsWorking
        {
            get { return (bool)GetValue(IsWorkingProperty); }
            set { SetValue(IsWorkingProperty, value); }
        }
        /// <summary>
        /// The four slots take actual Button instances, each null until set, and a button placed
        /// here must not already sit elsewhere in the visual tree.
        /// </summary>
        public Button Button1
        {
            // The registration type keeps the stored value a Button or null, so this cast cannot
            // fail.
            get { return (Button)GetValue(Button1Property); }
            set { SetValue(Button1Property, value); }
        }
        public Button Button2
        {
            get { return (Button)GetValue(Button2Property); }
            set { SetValue(Button2Property, value); }
        }
        public Button Button3
        {
            get { return (Button)GetValue(Button3Property); }
            set { SetValue(Button3Property, value); }
        }
        public Button Button4
        {
            get { return (Button)GetValue(Button4Property); }
            set { SetValue(Button4Property, value); }
        }

        /// <summary>
        /// Runs once, before the type is first used, so the style key is in place before any
        /// instance is created.
        /// </summary>
        static quataviaDialogPage()
        {
            // Makes WPF look up the default style keyed by this type in the theme resources,
            // instead of inheriting the plain Control style, which has no template for these
            // regions.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(quataviaDialogPage), new FrameworkPropertyMetadata(typeof(quataviaDialogPage)));
        }
    }

}
