/*
 * Layers changes over a source collection without writing to it. Writes go to _set and removals to
 * _removed, and reads look in _set first, then in the source unless the key is removed. Merged
 * yields the source's remaining entries followed by _set, and Keys, Values, Count, enumeration and
 * Clone all read through it. No key sits in both lists at once, because the setter drops it from
 * _removed and Remove drops it from _set. Only _set and _removed are data members, so a
 * deserialized updater has a null source and shows only its set values.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;


	/// <summary>
	/// Records the properties set and removed over a source collection, which it shows with these
	/// changes in place. Only the changes are serialized; <see cref="ApplyTo"/> carries them to any
	/// collection.
	/// </summary>
	[DataContract(Name = "PropertyCollectionUpdater", Namespace = "")]
	[KnownType(typeof(PropertyCollection))]
	public sealed class PropertyCollectionUpdater : IPropertyCollection
	{
		private readonly IPropertyCollection _source;

		[DataMember(Name = "Set", Order = 0)]
		private PropertyCollection _set = new PropertyCollection();

		[DataMember(Name = "Removed", Order = 1)]
		private List<string> _removed = new List<string>();

		public PropertyCollectionUpdater(IPropertyCollection source)
		{
			_source = source;
		}

		private IEnumerable<KeyValuePair<string, object>> Merged
		{
			get
			{
				// Source entries that are overridden in _set or hidden by _removed are skipped, so
				// each key appears once in the view.
				var kept = _source == null
					? Enumerable.Empty<KeyValuePair<string, object>>()
					: _source.Where(p => !_set.ContainsKey(p.Key) && !_removed.Contains(p.Key));
				return kept.Concat(_set);
			}
		}

		/// <summary>
		/// Gets the names of the properties set or removed.
		/// </summary>
		public IEnumerable<string> GetUpdatedProperties()
		{
			// ToArray takes a snapshot, so later changes don't alter the returned sequence.
			return _set.Keys.Concat(_removed).ToArray();
		}

		/// <summary>
		/// Applies the recorded changes to the target.
		/// </summary>
		/// <returns>True if the target changed.</returns>
		public bool ApplyTo(IPropertyCollection target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}

			var changed = false;
			// changed becomes true only when the target is actually altered. Removing a name the
			// target lacks returns false, and a set value that is already equal by ValueEquals is
			// skipped.
			foreach (var name in _removed)
			{
				changed |= target.Remove(name);
			}

			foreach (var property in _set)
			{
				object value;
				if (!target.TryGetValue(property.Key, out value) || !PropertyCollection.ValueEquals(value, property.Value))
				{
					// The value is cloned so the target never shares a nested collection with this
					// updater.
					target[property.Key] = PropertyCollection.CloneValue(property.Value);
					changed = true;
				}
			}

			return changed;
		}

		public object this[string key]
		{
			get
			{
				object value;
				if (!TryGetValue(key, out value))
				{
					throw new KeyNotFoundException(key);
				}

				return value;
			}
			set
			{
				_removed.Remove(key);
				_set[key] = value;
			}
		}

		public bool TryGetValue(string key, out object value)
		{
			if (_set.TryGetValue(key, out value))
			{
				return true;
			}

			value = null;
			// A removed key hides the source's value, and value is left null whenever the lookup
			// fails.
			return !_removed.Contains(key) && _source != null && _source.TryGetValue(key, out value);
		}

		public bool ContainsKey(string key)
		{
			object value;
			return TryGetValue(key, out value);
		}

		public void Add(string key, object value)
		{
			if (ContainsKey(key))
			{
				throw new ArgumentException("An item with the same key has already been added.");
			}

			this[key] = value;
		}

		public bool Remove(string key)
		{
			// existed is read from the view before the change. The name is recorded as removed
			// even when it was absent, so ApplyTo will still remove it from a target.
			var existed = ContainsKey(key);
			_set.Remove(key);
			if (!_removed.Contains(key))
			{
				_removed.Add(key);
			}

			return existed;
		}

		public void Clear()
		{
			// Keys returns a snapshot list, so removing while iterating is allowed; every key of
			// the view ends up in _removed.
			foreach (var key in Keys.ToList())
			{
				Remove(key);
			}
		}

		public ICollection<string> Keys
		{
			get { return Merged.Select(p => p.Key).ToList(); }
		}

		public ICollection<object> Values
		{
			get { return Merged.Select(p => p.Value).ToList(); }
		}

		public int Count
		{
			get { return Merged.Count(); }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public object Clone()
		{
			return new PropertyCollection(Merged);
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return Merged.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
		{
			Add(item.Key, item.Value);
		}

		bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
		{
			return Merged.Contains(item);
		}

		void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			Merged.ToList().CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
		{
			return ((ICollection<KeyValuePair<string, object>>)this).Contains(item) && Remove(item.Key);
		}
	}
}
