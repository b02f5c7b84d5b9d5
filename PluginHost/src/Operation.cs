/*
 * Holds one plug-in job: its property collection, the processor that runs it and the
 * ProcessContext handed to that processor. Property access goes through a ReaderWriterLockSlim:
 * readers hold a read lock, and updaters hold the single upgradeable lock and take the write lock
 * only while Commit applies their edits. After a commit, the change is announced to the side that
 * didn't make it. No member may be used after Dispose, which tears down the processor, the context
 * and the lock.
 */
using System;
using System.Threading;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Represents a logical sequence of instructions to be carried out by a plug-in to
	/// process data.
	/// </summary>
	internal sealed class Operation : IDisposable
	{
		/// <summary>
		/// Fixed at construction; the service uses it as the key under which the operation is
		/// registered and addressed.
		/// </summary>
		private readonly Guid _id = Guid.NewGuid();

		// Entities
		private readonly IPropertyCollection _properties;
		private IProcessor _processor;

		// Processing
		private readonly ReaderWriterLockSlim _propertiesLock = new ReaderWriterLockSlim();
		private ProcessContext _processContext;
		private Action<PropertyCollectionUpdater> _propertiesChanged;

		/// <summary>
		/// Initializes a new operation with the specified properties and processor.
		/// </summary>
		public Operation (IPropertyCollection properties, IProcessor processor)
		{
			_properties = properties;
			_processor = processor;
			_processContext = new ProcessContext(this);
		}

		/// <summary>
		/// Releases resources associated with the current instance.
		/// </summary>
		public void Dispose()
		{
			if (_processor is IDisposable)
			{
				((IDisposable)_processor).Dispose();
				_processor = null;
			}

			if (_processContext != null)
			{
				_processContext.Dispose();
				_processContext = null;
			}

			_propertiesLock.Dispose();
		}

		/// <summary>
		/// The operation identifier.
		/// </summary>
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		#region Properties
		/// <summary>
		/// An event which is raised whenever the system calls for the plug-in to modify
		/// one or more properties needed for the operation.
		/// </summary>
		public event Action<PropertyCollectionUpdater> PropertiesChanged
		{
			add
			{
				Action<PropertyCollectionUpdater> original;
				Action<PropertyCollectionUpdater> combined;

				// Retries when another thread replaced the delegate between the read and the
				// exchange, so concurrent subscriptions are never lost.
				do
				{
					original = _propertiesChanged;
					combined = (Action<PropertyCollectionUpdater>)Delegate.Combine(original, value);
				}
				while (Interlocked.CompareExchange(ref _propertiesChanged, combined, original) != original);
			}
			remove
			{
				Action<PropertyCollectionUpdater> original;
				Action<PropertyCollectionUpdater> changed;

				do
				{
					original = _propertiesChanged;
					changed = (Action<PropertyCollectionUpdater>)Delegate.Remove(original, value);
				}
				while (Interlocked.CompareExchange(ref _propertiesChanged, changed, original) != original);
			}
		}

		private void RaisePropertiesChanged (PropertyCollectionUpdater properties)
		{
			// Read once into a local so that a concurrent removal setting the field to null can't
			// cause a null call.
			Action<PropertyCollectionUpdater> propertiesChanged = _propertiesChanged;

			if (propertiesChanged != null)
			{
				propertiesChanged(properties);
			}
		}

		/// <summary>
		/// Reads a shared (reentrant) view of the properties from multiple threads.
		/// </summary>
		public IObjectReader<IPropertyCollection> ReadProperties()
		{
			// The reader's dispose action releases the read lock, so each reader must be disposed
			// exactly once, and on the thread that obtained it, because ReaderWriterLockSlim locks
			// belong to a thread.
			var reader = new PropertiesReader(new ReadOnlyPropertyCollection(_properties), delegate
			{
				_propertiesLock.ExitReadLock();
			});
			_propertiesLock.EnterReadLock();
			return reader;
		}

		/// <summary>
		/// Updates properties from any thread in a copy-on-write manner, optionally raising a
		/// change notification event.
		/// </summary>
		public IObjectUpdater<IPropertyCollection> UpdateProperties (UpdateOrigin updateOrigin)
		{
			// Edits go into this updater and reach _properties only when the commit action calls
			// ApplyTo; disposing without Commit discards them.
			var updatedProperties = new PropertyCollectionUpdater(_properties);
			var updater = new PropertiesUpdater(updatedProperties, delegate
			{
				_propertiesLock.EnterWriteLock();
				try
				{
					updatedProperties.ApplyTo(_properties);
				}
				finally
				{
					_propertiesLock.ExitWriteLock();
				}

				// Plug-in edits go to PropertiesChanged subscribers, and host edits go to the
				// processor through the context's event.
				if (updateOrigin == UpdateOrigin.Plugin)
				{
					RaisePropertiesChanged(updatedProperties);
				}
				else
				{
					_processContext.NotifyPropertiesChanged(new PropertiesChangedEventArgs
					{
						Properties = new ReadOnlyPropertyCollection(_properties),
						PropertiesPaths = updatedProperties.GetUpdatedProperties()
					});
				}
			}, delegate
			{
				_propertiesLock.ExitUpgradeableReadLock();
			});
			// Only one thread may hold the upgradeable lock, so concurrent updaters wait for each
			// other while readers still proceed; a thread still holding a reader can't take it.
			_propertiesLock.EnterUpgradeableReadLock();
			return updater;
		}
		#endregion

		/// <summary>
		/// Asynchronously executes the operation.
		/// </summary>
		public IAsyncResult BeginExecute (AsyncCallback asyncCallback, object asyncState)
		{
			return _processor.BeginProcess(_processContext, asyncCallback, asyncState);
		}

		/// <summary>
		/// Waits for the operation to complete.
		/// </summary>
		public void EndExecute (IAsyncResult asyncResult)
		{
			_processor.EndProcess (asyncResult);
		}

		/// <summary>
		/// Cancels the operation.
		/// </summary>
		public void Cancel ()
		{
			// Only signals the token; the processor stops only if it observes it.
			_processContext.Cancel();
		}

		/// <summary>
		/// Specifies the origin of the update to a property value.
		/// </summary>
		public enum UpdateOrigin
		{
			/// <summary>
			/// The origin of the update is a plug-in.
			/// </summary>
			Plugin,

			/// <summary>
			/// The origin of the update is the host.
			/// </summary>
			Host,
		}
	}
}
