/*
 * Awaits an async sequence to its end and collects its items, in order, into a new list.
 */
namespace Nordeno.PluginSystem.Plugin.Helper.Extensions
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public static class AsyncEnumerableExtensions
	{
		public static async Task<List<T>> ToListAsync<T>(this IAsyncEnumerable<T> source)
		{
			var list = new List<T>();
			await foreach (var item in source)
			{
				list.Add(item);
			}

			return list;
		}
	}
}
