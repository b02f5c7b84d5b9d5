namespace Nordeno.PluginSystem
{
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;


	/// <summary>
	/// Compares objects by reference. Channels are kept by it: under Mono a WCF channel proxy does not
	/// equal itself.
	/// </summary>
	public sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
	{
		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
