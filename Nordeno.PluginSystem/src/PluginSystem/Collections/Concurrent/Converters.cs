/*
 * Extension that builds a ConcurrentDictionary from a sequence, keying each item by the selector;
 * the constructor throws ArgumentException when two items produce the same key.
 */
namespace Nordeno.PluginSystem.Collections.Concurrent
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;


	public static class Converters
	{
		public static ConcurrentDictionary<TKey, TSource> ToConcurrentDictionary<TKey, TSource>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return new ConcurrentDictionary<TKey, TSource>(source.Select(i => new KeyValuePair<TKey, TSource>(keySelector(i), i)));
		}
	}
}
