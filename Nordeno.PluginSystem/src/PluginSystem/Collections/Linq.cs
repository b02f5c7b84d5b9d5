/*
 * Array extension that returns the first index whose element equals the given one by
 * Object.Equals, or -1 when there is none.
 */
namespace Nordeno.PluginSystem.Collections
{
	using System;


	public static class Linq
	{
		public static int IndexOf<T>(this T[] array, T element)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			for (var i = 0; i < array.Length; ++i)
			{
				if (Object.Equals(array[i], element))
				{
					return i;
				}
			}

			return -1;
		}
	}
}
