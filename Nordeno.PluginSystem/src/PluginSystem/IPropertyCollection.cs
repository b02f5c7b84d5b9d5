namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections.Generic;


	/// <summary>
	/// A hierarchical property bag: values are primitives, strings, Guids or nested collections.
	/// </summary>
	public interface IPropertyCollection : IDictionary<string, object>, ICloneable
	{
	}
}
