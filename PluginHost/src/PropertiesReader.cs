/*
 * Hands a property collection to a reader and runs a supplied action on Dispose; Operation uses
 * that action to release the read lock taken for the reader.
 */
using System;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Provides read access to a collection of properties.
	/// </summary>
	internal sealed class PropertiesReader : IObjectReader<IPropertyCollection>, IDisposable
	{
		private readonly IPropertyCollection _properties;
		private readonly Action _disposeAction;

		/// <summary>
		/// Initializes a new <see cref="PropertiesReader" /> instance wrapping the specified properties
		/// and invoking the specified action when disposed.
		/// </summary>
		public PropertiesReader(IPropertyCollection properties, Action disposeAction)
		{
			_properties = properties;
			_disposeAction = disposeAction;
		}

		/// <inherit-doc />
		IPropertyCollection IObjectReader<IPropertyCollection>.Target
		{
			get
			{
				return _properties;
			}
		}

		/// <inherit-doc />
		void IDisposable.Dispose()
		{
			// Runs the release action on every call, so disposing twice would release twice.
			_disposeAction();
			GC.SuppressFinalize(this);
		}
	}
}
