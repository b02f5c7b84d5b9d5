/*
 * Defines a WPF user control that shows one registration outcome through dependency properties for
 * title, description, footnote, importance state and an automation id, which its XAML layout can
 * bind to. The ContentProperty attribute sends child content written inside the element in XAML to
 * Description. Each property is backed by a registered DependencyProperty, so its value can come
 * from a binding, a style or a direct set, and each CLR wrapper only forwards to GetValue and
 * SetValue.
 */
using Nordeno.UI.VisualComponents.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	[System.Windows.Markup.ContentProperty("Description")]
	public partial class RegistrationResultControl : System.Windows.Controls.UserControl
	{
		public RegistrationResultControl()
		{
			// Loads the XAML-defined layout; named parts from the markup exist only after this
			// call.
			InitializeComponent();
		}

		/// <summary>
		/// Typed as object so the description can be plain text or any element; it defaults to
		/// null.
		/// </summary>
		public static readonly System.Windows.DependencyProperty DescriptionProperty = System.Windows.DependencyProperty.Register("Description", typeof(object), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(null));
		public object Description
		{
			set { SetValue(DescriptionProperty, value); }
			get { return GetValue(DescriptionProperty); }
		}

		public static readonly System.Windows.DependencyProperty FootnoteProperty = System.Windows.DependencyProperty.Register("Footnote", typeof(object), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(null));
		public object Footnote
		{
			set { SetValue(FootnoteProperty, value); }
			get { return GetValue(FootnoteProperty); }
		}

		/// <summary>
		/// Defaults to false; the getter casts the stored value back to bool.
		/// </summary>
		public static readonly System.Windows.DependencyProperty HideDescriptionProperty = System.Windows.DependencyProperty.Register("HideDescription", typeof(bool), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(false));
		public bool HideDescription
		{
			get { return (bool)GetValue(HideDescriptionProperty); }
			set { SetValue(HideDescriptionProperty, value); }
		}

		/// <summary>
		/// Defaults to Info, so a control with no State set displays at information level.
		/// </summary>
		public static readonly System.Windows.DependencyProperty StateProperty = System.Windows.DependencyProperty.Register("State", typeof(Importance), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(Importance.Info));
		public Importance State
		{
			get { return (Importance)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		public static readonly System.Windows.DependencyProperty TitleProperty = System.Windows.DependencyProperty.Register("Title", typeof(object), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(null));
		public object Title
		{
			set { SetValue(TitleProperty, value); }
			get { return GetValue(TitleProperty); }
		}

		public static readonly System.Windows.DependencyProperty UIAutomationIdProperty = System.Windows.DependencyProperty.Register("UIAutomationId", typeof(string), typeof(RegistrationResultControl), new FrameworkPropertyMetadata(""));
		public string UIAutomationId
		{
			// The as cast yields null instead of throwing when the stored value is not a string;
			// the registered default is an empty string.
			get { return GetValue(UIAutomationIdProperty) as string; }
			set { SetValue(UIAutomationIdProperty, value); }
		}
	}
}
