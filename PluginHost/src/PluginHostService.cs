/*
 * Runs the service endpoint that clients call to load plug-ins and manage their operations. One
 * instance serves every call and calls may run concurrently, so plug-ins and operations live in
 * concurrent dictionaries keyed by plug-in id and operation id. An operation is added against a
 * loaded plug-in and runs through the begin/end pair. It takes property edits and cancellation
 * through UpdateOperation, and its plug-in edits flow back over the caller's callback channel. The
 * same instance acts as error handler, turning exceptions into typed faults and raising Faulted
 * for fatal ones so that Program can stop the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.PluginHost.Contracts;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// Represents the plug-in host service which remote plug-in clients
	/// can use to load and execute plug-ins in a remote host.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
	                 ConcurrencyMode = ConcurrencyMode.Multiple,
	                 UseSynchronizationContext = false,
	                 IncludeExceptionDetailInFaults = true)]
	internal sealed class PluginHostService : IService, IErrorHandler, IServiceBehavior, IDisposable
	{
		private readonly HostExecutionContext _context;
		private readonly ConcurrentDictionary<Guid, PluginInstance> _plugins = new ConcurrentDictionary<Guid, PluginInstance>();
		private readonly ConcurrentDictionary<Guid, Operation> _operations = new ConcurrentDictionary<Guid, Operation>();

		/// <summary>
		/// Initializes a new <see cref="PluginHostService" /> instance with the specified host context.
		/// </summary>
		public PluginHostService(HostExecutionContext context)
		{
			_context = context;
		}

		/// <summary>
		/// Releases resources associated with the current instance.
		/// </summary>
		public void Dispose()
		{
			// Disposes operations before plug-ins, so processors are released before the factories
			// that created them.
			foreach (var item in _operations)
			{
				item.Value.Dispose();
			}
			foreach (var plugin in _plugins)
			{
				plugin.Value.Dispose();
			}
		}

		/// <summary>
		/// An event which is raised if an unhandled exception occurred
		/// while servicing a request.
		/// </summary>
		public event Action<Exception> Faulted;

		private static IServiceCallback GetCallerCallbackChannel()
		{
			// Only valid on a thread serving a request, where OperationContext.Current is set.
			return OperationContext.Current.GetCallbackChannel<IServiceCallback>();
		}

		LoadPluginResponse IService.LoadPlugin(LoadPluginRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// Registers the plug-in atomically; a second load of the same id reaches the update
			// factory, which throws, so the existing instance is never replaced.
			var plugin = _plugins.AddOrUpdate(request.PluginId,
			                                  id => new PluginInstance(request.PluginId),
			                                  (id, existing) => { throw new InvalidOperationException("Plug-in is already loaded."); });

			plugin.Load(request.EntryModulePath);
			return new LoadPluginResponse();
		}

		UnloadPluginResponse IService.UnloadPlugin(UnloadPluginRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			PluginInstance plugin;
			if (!_plugins.TryRemove(request.PluginId, out plugin))
				throw new InvalidOperationException("Plug-in is not loaded.");

			plugin.Unload();
			return new UnloadPluginResponse();
		}

		AddOperationResponse IService.AddOperation(AddOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			PluginInstance plugin;
			if (!_plugins.TryGetValue(request.PluginId, out plugin))
				throw new InvalidOperationException("Plug-in is not loaded.");

			// The factories receive the requested processor id; if none can create it,
			// PluginInstance throws and no operation is registered.
			var processorContext = new ProcessorContext(request.ProcessorId);
			var processor = plugin.CreateProcessor(processorContext);
			var operation = new Operation(request.Properties, processor);

			// Captured now because the handler below runs later, outside this request, where no
			// operation context is available.
			var callbackChannel = GetCallerCallbackChannel();
			operation.PropertiesChanged += delegate(PropertyCollectionUpdater properties)
			{
				var propertiesChangedRequest = new OperationPropertiesChangedRequest
				{
					Properties = properties
				};
				callbackChannel.OperationPropertiesChanged(propertiesChangedRequest);
			};

			if (!_operations.TryAdd(operation.Id, operation))
				throw new InvalidOperationException("Duplicate operation identifier.");

			return new AddOperationResponse { OperationId = operation.Id };
		}

		RemoveOperationResponse IService.RemoveOperation(RemoveOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			Operation operation;
			// Takes the operation out of the table, after which its id can no longer be executed
			// or updated, and releases it.
			if (!_operations.TryRemove(request.OperationId, out operation))
				throw new OperationNotFoundException(request.OperationId);

			operation.Dispose();
			return new RemoveOperationResponse();
		}

		IAsyncResult IService.BeginExecuteOperation(ExecuteOperationRequest request, AsyncCallback asyncCallback, object asyncState)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			Operation operation;
			if (!_operations.TryGetValue(request.OperationId, out operation))
				throw new OperationNotFoundException(request.OperationId);

			// The proxy returned to WCF wraps the processor's async result; its InnerAsyncResult
			// is set once BeginExecute returns.
			var asyncResult = new Nordeno.Threading.AsyncResultProxy(asyncCallback, asyncState);
			// The operation is passed as the inner call's state so that EndExecuteOperation can
			// recover it from InnerAsyncResult.AsyncState.
			asyncResult.InnerAsyncResult = operation.BeginExecute((AsyncCallback)asyncResult, operation);
			return asyncResult;
		}

		ExecuteOperationResponse IService.EndExecuteOperation(IAsyncResult asyncResult)
		{
			var response = new ExecuteOperationResponse();
			try
			{
				// Expects the proxy returned by BeginExecuteOperation; a failed cast here also
				// lands in the catch below.
				var proxyAsyncResult = (Nordeno.Threading.AsyncResultProxy)asyncResult;
				var operation = (Operation)proxyAsyncResult.InnerAsyncResult.AsyncState;
				operation.EndExecute(proxyAsyncResult.InnerAsyncResult);
			}
			catch (Exception ex)
			{
				// Failures become response fields instead of faults. GetBaseException follows the
				// inner-exception chain, so an exception wrapping an OperationCanceledException
				// still sets Canceled to true, and the message comes from the innermost exception.
				response.Canceled = ex.GetBaseException() is OperationCanceledException;
				response.ErrorMessage = ex.GetBaseException().Message;
			}

			return response;
		}

		UpdateOperationResponse IService.UpdateOperation(UpdateOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			Operation operation;
			if (!_operations.TryGetValue(request.OperationId, out operation))
				throw new OperationNotFoundException(request.OperationId);

			// Host-origin updates notify the processor through its context after the edits are
			// applied.
			if (request.Properties != null)
			{
				// The using block releases the upgradeable lock even when ApplyTo or Commit
				// throws.
				using (var updater = operation.UpdateProperties(Operation.UpdateOrigin.Host))
				{
					request.Properties.ApplyTo(updater.Target);
					updater.Commit();
				}
			}

			// Runs after the property update, so a request carrying both delivers the new values
			// before cancellation is signalled.
			if (request.Cancel)
			{
				operation.Cancel();
			}

			return new UpdateOperationResponse();
		}

		/// <summary>
		/// Returning false on every path leaves WCF's own error processing unchanged.
		/// </summary>
		bool IErrorHandler.HandleError(Exception error)
		{
			// Uncaught exceptions that bubble all the way up to HandleError indicate some
			// kind of fatal, typically transport-related error.  For such cases, we should
			// tear down the host process.  Do not perform any cleanup/shutdown here, as it is expected
			// that the client has its own time limit for waiting for a graceful shutdown,
			// as well as its own procedure for ensuring that the host has shut down.
			if (error is FatalHostException)
			{
				// Copied to a local so that a concurrent unsubscribe from Program can't leave a
				// null delegate.
				var faulted = Faulted;
				if (faulted != null)
				{
					faulted(error);
				}
			}

			return false;
		}

		void IErrorHandler.ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			// Traced for every error, including those passed on unchanged.
			Trace.TraceError("{0}: {1}", error.GetBaseException().GetType().Name, error.GetBaseException().Message);

			// Faults thrown deliberately already carry their own detail, so the fault message is
			// left as it is.
			if (error is FaultException)
				return;

			// Type tests use the outer exception while the message comes from the innermost one;
			// anything not matched below becomes a ServiceFault.
			if (error is OperationCanceledException)
			{
				var exception = new FaultException<OperationCanceledFault>(new OperationCanceledFault(),
				                                                           error.GetBaseException().Message);
				fault = Message.CreateMessage(version, exception.CreateMessageFault(), OperationCanceledFault.Action);
				return;
			}
			if (error is OperationNotFoundException)
			{
				var exception = new FaultException<OperationNotFoundFault>(new OperationNotFoundFault(),
				                                                           error.GetBaseException().Message);
				fault = Message.CreateMessage(version, exception.CreateMessageFault(), OperationNotFoundFault.Action);
				return;
			}

			var serviceFaultException = new FaultException<ServiceFault>(new ServiceFault(),
			                                                             error.GetBaseException().Message);
			fault = Message.CreateMessage(version, serviceFaultException.CreateMessageFault(), ServiceFault.Action);
		}

		void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{
		}

		void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			// Ensure invocation of IErrorHandler.HandleError whenever an exception
			// propagates out of a service operation
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
			{
				// Covers every channel dispatcher, so ProvideFault also shapes the faults for all
				// endpoints.
				dispatcher.ErrorHandlers.Add(this);
			}
		}

		void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
		}
	}
}
