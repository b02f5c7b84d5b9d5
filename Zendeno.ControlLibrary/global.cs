using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Serialization;


namespace Zendeno.ControlLibrary
{
    /// <summary>
    /// Makes strings readable by removing newlines and splitting it at ':'
    /// </summary>
    [ValueConversion(typeof(object), typeof(object))]
    [Description("StringFormatter for perfrom operations on strings: Remove newlines, Split at :")]
    public sealed class StringFormatterConverter : System.Windows.Data.IValueConverter
    {
        private Boolean formatRemoveNewLines;
        private Boolean formatSplitString;
        private int formatSplitStringIndex;

        public Boolean FormatRemoveNewLines
        {
            get
            {
                return formatRemoveNewLines;
            }
            set
            {
                formatRemoveNewLines = value;
            }
        }

        public Boolean FormatSplitString
        {
            get
            {
                return formatSplitString;
            }
            set
            {
                formatSplitString = value;
            }
        }

        public int FormatSplitStringIndex
        {
            get
            {
                return formatSplitStringIndex;
            }
            set
            {
                formatSplitStringIndex = value;
            }
        }

        private char[] formatSplitStringChars = new char[] { ':' };

        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string == false || value == null)
            {
                return value;
            }

            String result = (String)value;

            if (formatRemoveNewLines)
            {
                result = result.Replace(System.Environment.NewLine, " "); // NewLine: "\r\n" by default
                result = result.Replace("\r\n", " ");
                result = result.Replace("\n", " ");
                result = result.Replace("\r", " ");
            }


            if (formatSplitString)
            {
                String[] splitResult = result.Split(formatSplitStringChars);
                result = splitResult[Math.Max(0, Math.Min(formatSplitStringIndex, splitResult.Length - 1))];
            }

            return result;
        }

        /// <summary>
        /// This method is not used
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("StringFormatterConverter can only be used OneWay.");
        }
        #endregion
    }

    /// <summary>
    /// Conversion: returns if the string starts with the parameter
    /// </summary>
    [ValueConversion(typeof(String), typeof(Boolean))]
    [Description("StringSearcher: Checks if the string starts with the given parameter")]
    public sealed class StringStartsWithConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members
        
        /// <summary>
        /// Conversion method
        /// </summary>
        /// <param name="value">Input should be a string</param>
        /// <param name="targetType">irrelevant</param>
        /// <param name="parameter">given string to test</param>
        /// <param name="culture">irrelevant</param>
        /// <returns>returns true if input string starts with parameter</returns>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // check for null parameters
            if (null == value || null == parameter)
            {
                return false;
            }

            // types
            if (!(value is string) || !(parameter is string))
            {
                return false;
            }

            // get strings
            String valueString = (String)value;
            String parameterString = (String)parameter;
            
            // check to see
            return valueString.StartsWith(parameterString, true, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This method is not used
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("StringStartsWithConverter can only be used OneWay.");
        }
        #endregion
    }

    /// <summary>
    /// Converts a level to a margin
    /// </summary>
    [Description("LevelToMarginConverter: Converts a level to a margin -> to create a tree view")]
    [ValueConversion(typeof(int), typeof(Thickness))]
    public class LevelToMarginConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        /// <value>The left margin.</value>
        public int LeftMargin { get; set; }

        /// <summary>
        /// Gets or sets the other margin.
        /// </summary>
        /// <value>The other margin.</value>
        public int OtherMargin { get; set; }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int depth = (int)value;
            return new Thickness(LeftMargin * depth, OtherMargin, OtherMargin, OtherMargin);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("LevelToMarginConverter can only be used OneWay.");
        }
        #endregion
    }

    /// <summary>
    /// Default DataGrid
    /// </summary>
    [Description("Default DataGrid with additional properties: ShowHeaderContextMenu, NoItemsTemplate, NoItemsContent, ShowNoItemsContent")]
    public class quataviaDataGrid : System.Windows.Controls.DataGrid
    {
        #region Dependency Properties

        /// <summary>
        /// If true the header has a context menu to show and hide different collumns (with or without collmn headers). Default is true.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderContextMenuProperty =
            DependencyProperty.Register("ShowHeaderContextMenu", typeof(Boolean), typeof(quataviaDataGrid), new UIPropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to show the header context menu.
        /// </summary>
        /// <value>Boolean equal to True(default) for showing and False for not showing</value>
        [Description("If set to false, the header will not show the contextmenu to choose which columns are displayed. Default=true")]
        public bool ShowHeaderContextMenu
        {
            get { return (bool)GetValue(ShowHeaderContextMenuProperty); }
            set { SetValue(ShowHeaderContextMenuProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the content template.
        /// </summary>
        /// <value>Template that should also include the headers</value>
        [Description("(optional) Template for NoItemsContent.")]
        public System.Windows.DataTemplate NoItemsTemplate
        {
            get { return (DataTemplate)GetValue(NoItemsTemplateProperty); }
            set { SetValue(NoItemsTemplateProperty, value); }
        }

        /// <summary>
        /// Uses a data template to store the template
        /// </summary>
        public static readonly DependencyProperty NoItemsTemplateProperty =
            DependencyProperty.Register("NoItemsTemplate", typeof(DataTemplate), typeof(quataviaDataGrid));

        /// <summary>
        /// Gets or sets the content used when there are no items in the ControlList
        /// </summary>
        /// <value>Object to show when listview has no items</value>
        [Description("Object to display when there are no items in the ListView. Default='No Items'")]
        public object NoItemsContent
        {
            get
            {
                return GetValue(NoItemsContentProperty);
            }
            set
            {
                if (value == this.NoItemsContent)
                    return;

                SetValue(NoItemsContentProperty, value);
            }
        }

       
        /// <summary>
        /// Gets or sets a value indicating whether the NoItemsContent is shown
        /// </summary>
        /// <value>True to show the NoItemsContent when there are no items</value>
        public bool ShowNoItemsContent
        {
            get
            {
                return (bool)GetValue(ShowNoItemsContentProperty);
            }
            set
            {
                SetValue(ShowNoItemsContentProperty, value);
            }
        }

        /// <summary>
        /// Registeres dependency property for NoItemsContent
        /// </summary>
        public static readonly DependencyProperty NoItemsContentProperty =
            DependencyProperty.Register("NoItemsContent", typeof(Object), typeof(quataviaDataGrid), new UIPropertyMetadata("No items"));

        /// <summary>
        /// Shows/Hides the NoItemsContent control
        /// </summary>
        [Description("Shows the NoItemsContent if set to true. Default=true")]
        public static readonly DependencyProperty ShowNoItemsContentProperty =
            DependencyProperty.Register("ShowNoItemsContent", typeof(Boolean), typeof(quataviaDataGrid), new UIPropertyMetadata(true));

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="quataviaDataGrid"/> class.
        /// </summary>
        static quataviaDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(quataviaDataGrid), new FrameworkPropertyMetadata(typeof(quataviaDataGrid)));
        }    
    }

    /// <summary>
    /// Default ItemsControl
    /// </summary>
    [Description("Default ItemsControl with additional properties: NoItemsContent, NoItemsTemplate, ShowNoItemsContent")]
    public class quataviaItemsControl : System.Windows.Controls.ItemsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Gets or sets the content template.
        /// </summary>
        /// <value>Template that should also include the headers</value>
        [Description("(optional) Template for NoItemsContent.")]
        public System.Windows.DataTemplate NoItemsTemplate
        {
            get { return (DataTemplate)GetValue(NoItemsTemplateProperty); }
            set { SetValue(NoItemsTemplateProperty, value); }
        }

        /// <summary>
        /// Uses a data template to store the template
        /// </summary>
        public static readonly DependencyProperty NoItemsTemplateProperty =
            DependencyProperty.Register("NoItemsTemplate", typeof(DataTemplate), typeof(quataviaItemsControl));

        /// <summary>
        /// Gets or sets the content used when there are no items in the ItemsControl
        /// </summary>
        /// <value>Object to show when listview has no items</value>
        [Description("Object to display when there are no items in the ListView. Default='No Items'")]
        public object NoItemsContent
        {
            get
            {
                return GetValue(NoItemsContentProperty);
            }
            set
            {
                if (value == this.NoItemsContent)
                    return;

                SetValue(NoItemsContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the NoItemsContent is shown
        /// </summary>
        /// <value>True to show the NoItemsContent when there are no items</value>
        public bool ShowNoItemsContent
        {
            get
            {
                return (bool)GetValue(ShowNoItemsContentProperty);
            }
            set
            {
                SetValue(ShowNoItemsContentProperty, value);
            }
        }

        /// <summary>
        /// Registeres dependency property for NoItemsContent
        /// </summary>
        public static readonly DependencyProperty NoItemsContentProperty =
            DependencyProperty.Register("NoItemsContent", typeof(Object), typeof(quataviaItemsControl), new UIPropertyMetadata("No items"));

        /// <summary>
        /// Shows/Hides the NoItemsContent control
        /// </summary>
        [Description("Shows the NoItemsContent if set to true. Default=true")]
        public static readonly DependencyProperty ShowNoItemsContentProperty =
            DependencyProperty.Register("ShowNoItemsContent", typeof(Boolean), typeof(quataviaItemsControl), new UIPropertyMetadata(true));

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="quataviaItemsControl"/> class.
        /// </summary>
        static quataviaItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(quataviaItemsControl), new FrameworkPropertyMetadata(typeof(quataviaItemsControl)));
        }    
    }

    /// <summary>
    /// Default ListBox
    /// </summary>
    [Description("Default ListBox with additional property: NoItemsText")]
    public class quataviaListBox : System.Windows.Controls.ListBox
    {
        #region Dependency Properties

        /// <summary>
        /// Gets or sets the text used when there are no items in the ListBox
        /// </summary>
        /// <value>Text to show when the listbox has no items</value>
        [Description("Text to display when there are no items in the ListBox (if template is set to trigger upon HasItems=false)")]
        public string NoItemsText
        {
            get
            {
                return (string)GetValue(NoItemsTextProperty);
            }
            set
            {
                if (value == this.NoItemsText)
                    return;

                SetValue(NoItemsTextProperty, value);
            }
        }
        /// <summary>
        /// Registeres dependency property for NoItemsText
        /// </summary>
        public static readonly DependencyProperty NoItemsTextProperty =
            DependencyProperty.Register("NoItemsText", typeof(string), typeof(quataviaListBox), new UIPropertyMetadata("No items"));

        /// <summary>
        /// Gets or sets a value indicating whether the NoItemsText is shown
        /// </summary>
        /// <value>True to show the NoItemsText when there are no items</value>
        public bool ShowNoItemsText
        {
            get
            {
                return (bool)GetValue(ShowNoItemsTextProperty);
            }
            set
            {
                SetValue(ShowNoItemsTextProperty, value);
            }
        }
        /// <summary>
        /// Shows/Hides the NoItemsText
        /// </summary>
        [Description("Shows the NoItemsText if set to true (if correctly set in template). Default=true")]
        public static readonly DependencyProperty ShowNoItemsTextProperty =
            DependencyProperty.Register("ShowNoItemsText", typeof(Boolean), typeof(quataviaListBox), new UIPropertyMetadata(true));


        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="quataviaListBox"/> class.
        /// </summary>
        static quataviaListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(quataviaListBox), new FrameworkPropertyMetadata(typeof(quataviaListBox)));
        }
    }

    /// <summary>
    /// Default ListView
    /// </summary>
    [Description("Default ListView with additional properties: NoItemsContent, NoItemsTemplate, ShowNoItemsContent")]
    public class quataviaListView : System.Windows.Controls.ListView
    {
        #region Dependency Properties

        /// <summary>
        /// Gets or sets the content template.
        /// </summary>
        /// <value>Template that should also include the headers</value>
        [Description("(optional) Template for NoItemsContent.")]
        public System.Windows.DataTemplate NoItemsTemplate
        {
            get { return (DataTemplate)GetValue(NoItemsTemplateProperty); }
            set { SetValue(NoItemsTemplateProperty, value); }
        }

        /// <summary>
        /// Uses a data template to store the template
        /// </summary>
        public static readonly DependencyProperty NoItemsTemplateProperty =
            DependencyProperty.Register("NoItemsTemplate", typeof(DataTemplate), typeof(quataviaListView));

        /// <summary>
        /// Gets or sets the content used when there are no items in the ListView
        /// </summary>
        /// <value>Object to show when listview has no items</value>
        [Description("Object to display when there are no items in the ListView. Default='No Items'")]
        public object NoItemsContent
        {
            get
            {
                return GetValue(NoItemsContentProperty);
            }
            set
            {
                if (value == this.NoItemsContent)
                    return;

                SetValue(NoItemsContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the NoItemsContent is shown
        /// </summary>
        /// <value>True to show the NoItemsContent when there are no items</value>
        public bool ShowNoItemsContent
        {
            get
            {
                return (bool)GetValue(ShowNoItemsContentProperty);
            }
            set
            {
                SetValue(ShowNoItemsContentProperty, value);
            }
        }

        /// <summary>
        /// Registeres dependency property for NoItemsContent
        /// </summary>
        public static readonly DependencyProperty NoItemsContentProperty =
            DependencyProperty.Register("NoItemsContent", typeof(Object), typeof(quataviaListView), new UIPropertyMetadata("No items"));

        /// <summary>
        /// Shows/Hides the NoItemsContent control
        /// </summary>
        [Description("Shows the NoItemsContent if set to true. Default=true")]
        public static readonly DependencyProperty ShowNoItemsContentProperty =
            DependencyProperty.Register("ShowNoItemsContent", typeof(Boolean), typeof(quataviaListView), new UIPropertyMetadata(true));

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="quataviaListView"/> class.
        /// </summary>
        static quataviaListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(quataviaListView), new FrameworkPropertyMetadata(typeof(quataviaListView)));
        }    
    }

    /// <summary>
    /// Extended ToolTip
    /// </summary>
    [Description("Control to be placed inside toolTip. Contains title, shortdescription, longdescription, etc. ")]
    public class quataviaToolTip : System.Windows.Controls.ToolTip
    {
         #region Dependency Properties

        /// <summary>
        /// Title Dependency Property
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(quataviaToolTip), new UIPropertyMetadata(""));

        /// <summary>
        /// ShortDescription Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShortDescriptionProperty =
            DependencyProperty.Register("ShortDescription", typeof(String), typeof(quataviaToolTip), new UIPropertyMetadata(""));

        /// <summary>
        /// LongDescription Dependency Property
        /// </summary>
        public static readonly DependencyProperty LongDescriptionProperty =
            DependencyProperty.Register("LongDescription", typeof(Object), typeof(quataviaToolTip), new UIPropertyMetadata(""));

        /// <summary>
        /// LongDescriptionTemplate Dependency Property
        /// </summary>
        public static readonly DependencyProperty LongDescriptionTemplateProperty =
            DependencyProperty.Register("LongDescriptionTemplate", typeof(DataTemplate), typeof(quataviaToolTip));

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        [Description("Title, always visible if present")]
        public String Title
        {
            get
            {
                return (String)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the short description.
        /// </summary>
        /// <value>The short description.</value>
        [Description("Short Description, always visible (always present)")]
        public String ShortDescription
        {
            get
            {
                return (String)GetValue(ShortDescriptionProperty);
            }
            set
            {
                SetValue(ShortDescriptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the long description.
        /// </summary>
        /// <value>The long description.</value>
        [Description("Long Description, is shown after a delay if present")]
        public Object LongDescription
        {
            get
            {
                return GetValue(LongDescriptionProperty);
            }
            set
            {
                SetValue(LongDescriptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content template.
        /// </summary>
        /// <value>Template that should also include the headers</value>
        [Description("(optional) Template for LongDescription.")]
        public DataTemplate LongDescriptionTemplate
        {
            get { return (DataTemplate)GetValue(LongDescriptionTemplateProperty); }
            set { SetValue(LongDescriptionTemplateProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="quataviaToolTip"/> class.
        /// </summary>
        static quataviaToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
            typeof(quataviaToolTip), new FrameworkPropertyMetadata(typeof(quataviaToolTip)));
        }
    }

    /// <summary>
    /// Stores information about a tooltip that can be read out by a static object, which would be runtime heavy to do in a binding->binding doesnt work
    /// </summary>
    [Description("ToolTip Info")]
    public static class ToolTipInfo
    {
        /// <summary>
        /// Returns true if the ToolTip is set
        /// </summary>
        [Description("Returns true if the ToolTip is set. A ToolTip is considered as set when the shortdescription is set")]
        public static readonly DependencyProperty IsToolTipSetProperty = DependencyProperty.RegisterAttached(
        "IsToolTipSet", typeof(Boolean), typeof(ToolTipInfo));

        /// <summary>
        /// ToolTip title
        /// </summary>
        [Description("")]
        public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached(
        "Title", typeof(string), typeof(ToolTipInfo), new PropertyMetadata(null));

        /// <summary>
        /// ToolTip short description
        /// </summary>
        [Description("")]
        public static readonly DependencyProperty ShortDescriptionProperty = DependencyProperty.RegisterAttached(
        "ShortDescription", typeof(string), typeof(ToolTipInfo), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnShortDescriptionChanged)));

        /// <summary>
        /// ToolTip long description
        /// </summary>
        [Description("")]
        public static readonly DependencyProperty LongDescriptionProperty = DependencyProperty.RegisterAttached(
        "LongDescription", typeof(Object), typeof(ToolTipInfo), new PropertyMetadata(null));


        private static void control_Initialized(Object sender, EventArgs e)
        {
            // get Control and try to cast it
            Control control = sender as Control;
            if (control == null)
                return;

            // get values
            String title = GetTitle(control);
            String shortDescription = GetShortDescription(control);
            Object longDescription = GetLongDescription(control);

            if (GetIsToolTipSet(control) && (control.ToolTip == null))
            {
                // set the tooltip
                quataviaToolTip tooltip = new quataviaToolTip();

                if (title != null && title != "")
                    tooltip.Title = title;

                if (shortDescription != null && shortDescription != "")
                    tooltip.ShortDescription = shortDescription;

                if (longDescription != null)
                    tooltip.LongDescription = longDescription;

                // store
                control.ToolTip = tooltip;

                // settings
                ToolTipService.SetHasDropShadow(control, true);
                ToolTipService.SetInitialShowDelay(control, 750);
                ToolTipService.SetShowDuration(control, 60000);
                ToolTipService.SetShowOnDisabled(control, true);
            }

        }

        /// <summary>
        /// Reports the is tool tip set.
        /// </summary>
        /// <param name="control">The control.</param>
        public static void ReportIsToolTipSet(Control control)
        {
            if (GetIsToolTipSet(control) == false)
            {
                SetIsToolTipSet(control, true);
                control.Initialized += new EventHandler(control_Initialized);
            }
        }

        /// <summary>
        /// Sets the is tool tip set.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="isToolTipSet">if set to <c>true</c> [is tool tip set].</param>
        private static void SetIsToolTipSet(Control control, Boolean isToolTipSet)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.SetValue(IsToolTipSetProperty, isToolTipSet);
        }

        /// <summary>
        /// Gets the is tool tip set.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public static Boolean GetIsToolTipSet(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return Convert.ToBoolean(control.GetValue(IsToolTipSetProperty));
        }

        /// <summary>
        /// Sets the title.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="title">The title.</param>
        public static void SetTitle(Control control, string title)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.SetValue(TitleProperty, title);
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public static string GetTitle(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return control.GetValue(TitleProperty) as string;
        }

        /// <summary>
        /// Sets the short description.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="shortDescription">The short description.</param>
        public static void SetShortDescription(Control control, string shortDescription)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.SetValue(ShortDescriptionProperty, shortDescription);
        }

        /// <summary>
        /// Gets the short description.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public static string GetShortDescription(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return control.GetValue(ShortDescriptionProperty) as string;
        }

        /// <summary>
        /// Called when [short description changed].
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnShortDescriptionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Control control = dependencyObject as Control;
            ReportIsToolTipSet(control);
        }

        /// <summary>
        /// Sets the long description.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="longDescription">The long description.</param>
        public static void SetLongDescription(Control control, object longDescription)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.SetValue(LongDescriptionProperty, longDescription);
        }

        /// <summary>
        /// Gets the long description.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public static object GetLongDescription(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            return control.GetValue(LongDescriptionProperty);
        }
    }
}
