/*
 * Value converters for the startup bindings. Two singletons show or collapse an element depending
 * on whether a module array is non-empty. One shows a placeholder for a missing version, and one
 * turns a days-left value of zero into the expired text. All of them convert one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Nordeno.Licensing.RegistrationWizard.InformationPage;
using Nordeno.Licensing.RegistrationWizard.Resources.Translations;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	/// <summary>
	/// Visible when there are modules, or when there are none.
	/// </summary>
	public abstract class ModulesVisibilityConverter : IValueConverter
	{
		private readonly bool _visibleWithModules;

		protected ModulesVisibilityConverter(bool visibleWithModules)
		{
			_visibleWithModules = visibleWithModules;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a Module array, null included, counts as having no modules,
			// just like an empty array.
			var hasModules = value is Module[] modules && modules.Length > 0;
			// The element is visible when module presence matches the wanted case: with modules,
			// ModulesVisibleConverter shows and NoModulesVisibleConverter collapses, and with no
			// modules the reverse holds.
			return hasModules == _visibleWithModules ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class ModulesVisibleConverter : ModulesVisibilityConverter
	{
		public static ModulesVisibleConverter Instance { get; } = new ModulesVisibleConverter();

		/// <summary>
		/// The private constructor limits each case to its single Instance.
		/// </summary>
		private ModulesVisibleConverter() : base(true)
		{
		}
	}

	public class NoModulesVisibleConverter : ModulesVisibilityConverter
	{
		public static NoModulesVisibleConverter Instance { get; } = new NoModulesVisibleConverter();

		private NoModulesVisibleConverter() : base(false)
		{
		}
	}

	/// <summary>
	/// A module's version, or "---" when it has none.
	/// </summary>
	public class VersionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, an empty string or a non-string value all give the placeholder, and a
			// non-empty string passes through unchanged.
			return string.IsNullOrEmpty(value as string) ? "---" : value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// The days a licence has left, or that it has expired.
	/// </summary>
	public class DaysLeftConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only the string "0" maps to the expired text; any other value passes through,
			// including an int 0, since it is not a string.
			return value as string == "0" ? Texts.Expired : value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
