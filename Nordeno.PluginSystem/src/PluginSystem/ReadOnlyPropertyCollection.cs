namespace Nordeno.PluginSystem
{
	using System.Collections.ObjectModel;


	/// <summary>
	/// A read-only view of a property collection.
	/// </summary>
	public sealed class ReadOnlyPropertyCollection : ReadOnlyDictionary<string, object>, IPropertyCollection
	{
		public ReadOnlyPropertyCollection(IPropertyCollection properties)
			: base(properties)
		{
		}

		public object Clone()
		{
			return new PropertyCollection(this);
		}
	}
}
