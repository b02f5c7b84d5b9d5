using System;
using System.Globalization;
using System.Windows;

namespace Nordeno.UI.MVVM
{
	public static class Extensions
	{
		/// <summary>
		/// The action as a function with no result.
		/// </summary>
		public static Func<object> Void(this Action action)
		{
			return () =>
			{
				action();
				return null;
			};
		}

		public static string FormatWith(this string format, params object[] arguments)
		{
			return string.Format(CultureInfo.CurrentCulture, format, arguments);
		}

		/// <summary>
		/// Puts the text on the clipboard.
		/// </summary>
		public static void SetText(this string text)
		{
			Clipboard.SetText(text);
		}
	}
}
