/*
 * A dictionary property bag that serializes as a list of Property items with Name and Value. Its
 * copying constructor, Clone and CloneValue rebuild each nested IPropertyCollection as a new
 * PropertyCollection and share every other value as it is. ValueEquals compares values in the same
 * nested way.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;


	[CollectionDataContract(Name = "PropertyCollection", Namespace = "", ItemName = "Property", KeyName = "Name", ValueName = "Value")]
	[KnownType(typeof(PropertyCollection))]
	public class PropertyCollection : Dictionary<string, object>, IPropertyCollection
	{
		public PropertyCollection()
		{
		}

		public PropertyCollection(IEnumerable<KeyValuePair<string, object>> properties)
		{
			foreach (var property in properties)
			{
				Add(property.Key, CloneValue(property.Value));
			}
		}

		/// <summary>
		/// Makes a deep copy: nested collections are copied too.
		/// </summary>
		public object Clone()
		{
			return new PropertyCollection(this);
		}

		internal static object CloneValue(object value)
		{
			return value is IPropertyCollection collection ? new PropertyCollection(collection) : value;
		}

		internal static bool ValueEquals(object left, object right)
		{
			var leftCollection = left as IPropertyCollection;
			var rightCollection = right as IPropertyCollection;
			if (leftCollection == null || rightCollection == null)
			{
				return Equals(left, right);
			}

			object value;
			// Collections match when their counts are equal and each left key has an equal value
			// on the right, checked recursively; for example {a:1} and {a:1,b:2} fail on count.
			return leftCollection.Count == rightCollection.Count
				&& leftCollection.All(p => rightCollection.TryGetValue(p.Key, out value) && ValueEquals(p.Value, value));
		}
	}
}
