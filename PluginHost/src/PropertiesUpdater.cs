/*
 * Pairs a property collection being edited with two actions supplied by
 * Operation.UpdateProperties: a commit action that applies the edits and a dispose action that
 * ends the update.
 */
using System;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Wraps properties with a commit and dispose action pair.
	/// </summary>
	internal sealed class PropertiesUpdater : IObjectUpdater<IPropertyCollection>, IDisposable
	{
		private readonly IPropertyCollection _properties;
		private readonly Action _commitAction;
		private readonly Action _disposeAction;

		/// <summary>
		/// Initializes a new <see cref="PropertiesUpdater" /> instance with the specified
		/// properties and actions.
		/// </summary>
		public PropertiesUpdater(IPropertyCollection properties, Action commitAction, Action disposeAction)
		{
			_properties = properties;
			_commitAction = commitAction;
			_disposeAction = disposeAction;
		}

		/// <inherit-doc />
		IPropertyCollection IObjectUpdater<IPropertyCollection>.Target
		{
			get
			{
				return _properties;
			}
		}

		void IObjectUpdater<IPropertyCollection>.Commit()
		{
			// Can be skipped; the edits then never reach the operation.
			_commitAction();
		}

		void IDisposable.Dispose()
		{
			// Must run even after a failed commit, because it releases the lock the updater holds;
			// UpdateOperation wraps the updater in a using block for this.
			_disposeAction();
			GC.SuppressFinalize(this);
		}
	}
}
