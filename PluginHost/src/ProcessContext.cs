/*
 * Gives a processor its view of an operation: property reads and updates delegate to the
 * Operation, with updates marked as plug-in changes. It also supplies a cancellation token backed
 * by its own CancellationTokenSource, and a PropertiesChanged event that the operation raises for
 * host-side edits.
 */
using System;
using System.Threading;
using Nordeno.PluginSystem.Plugin;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// A process context.
	/// </summary>
	internal sealed class ProcessContext : IProcessContext, IDisposable
	{
		private readonly Operation _operation;

		// Cancellation
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

		/// <summary>
		/// Initializes a new <see cref="ProcessContext"/> instance with the provided operation.
		/// </summary>
		public ProcessContext(Operation operation)
		{
			_operation = operation;
		}

		/// <summary>
		/// Releases resources.
		/// </summary>
		public void Dispose()
		{
			_cancel.Dispose();
		}

		#region Properties
		/// <inherit-doc />
		IObjectReader<IPropertyCollection> IProcessContext.ReadProperties()
		{
			return _operation.ReadProperties();
		}

		/// <inherit-doc />
		IObjectUpdater<IPropertyCollection> IProcessContext.UpdateProperties()
		{
			// Plug-in origin makes the commit raise Operation.PropertiesChanged, which the service
			// relays to the client.
			return _operation.UpdateProperties(Operation.UpdateOrigin.Plugin);
		}
		#endregion

		/// <inherit-doc />
		CancellationToken IProcessContext.CancelationToken
		{
			get
			{
				return _cancel.Token;
			}
		}

		/// <inherit-doc />
		public event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;

		/// <summary>
		/// Requests cancellation of the processing.
		/// </summary>
		public void Cancel()
		{
			_cancel.Cancel();
		}


		public void NotifyPropertiesChanged(PropertiesChangedEventArgs e)
		{
			// Copied to a local so that a handler removed concurrently can't leave a null delegate
			// to call.
			EventHandler<PropertiesChangedEventArgs> propertiesChanged = PropertiesChanged;
			if (propertiesChanged != null)
			{
				propertiesChanged(this, e);
			}
		}
	}
}
