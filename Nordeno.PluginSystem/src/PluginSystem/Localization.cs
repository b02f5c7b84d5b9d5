/*
 * Returns the input unchanged; the Obsolete attribute flags every call site.
 */
namespace Nordeno.PluginSystem
{
	using System;


	public static class Localization
	{
		[Obsolete("This string has to be localized.")]
		public static string Localize(string value)
		{
			return value;
		}
	}
}
