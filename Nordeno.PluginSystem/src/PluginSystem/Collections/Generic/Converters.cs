/*
 * Helpers that turn a params list into a sequence or an array copy; CreateEnumeration hands back
 * the argument array itself.
 */
namespace Nordeno.PluginSystem.Collections.Generic
{
	using System.Collections.Generic;
	using System.Linq;


	public static class Converters
	{
		public static IEnumerable<T> CreateEnumeration<T>(params T[] items) where T : class
		{
			return items;
		}

		public static T[] CreateArray<T>(params T[] processors) where T : class
		{
			return processors.ToArray();
		}
	}
}
