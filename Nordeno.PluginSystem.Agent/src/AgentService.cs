/*
 * Serves every client call from one shared, multithreaded instance and hands job bookkeeping to an
 * OperationScheduler. Each caller that adds or opens an operation has its callback channel
 * recorded as a monitor on that operation. When the last monitoring channel faults or closes, the
 * operation is dropped from the scheduler. Start, cancel, suspend and resume are deferred until
 * after the reply has been sent. The class also installs itself as the error handler, which turns
 * exceptions into typed faults.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Nordeno.PluginSystem.Agent.Contracts;

namespace Nordeno.PluginSystem.Agent
{
	/// <summary>
	/// Exposes a <see cref="WCF"/> service. 
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
	internal sealed class AgentService : IService, IErrorHandler, IServiceBehavior, IDisposable
	{
		/// <summary>
		/// Invoked by the Stop service call; the launcher subscribes here to forward it as its own
		/// event.
		/// </summary>
		public Action Stopped;

		/// <summary>
		/// Shared by all concurrent calls because the service runs as a single instance.
		/// </summary>
		private OperationScheduler _operationScheduler = new OperationScheduler();

		public AgentService()
		{
		}

		public void Dispose()
		{
			// After the first Dispose, later calls do nothing.
			if (_operationScheduler != null)
			{
				_operationScheduler.Dispose();
				_operationScheduler = null;
			}
		}

		/// <summary>
		/// Works only inside a service call, because it reads OperationContext.Current; it returns
		/// the channel back to the calling client.
		/// </summary>
		private static IServiceCallback GetCallerCallbackChannel()
		{
			return OperationContext.Current.GetCallbackChannel<IServiceCallback>();
		}

		/// <summary>
		/// Runs from channel Faulted/Closed handlers, outside any service call; whatever the
		/// scheduler's RemoveOperation returns is disposed at once.
		/// </summary>
		private void RemoveOperation(Guid operationId)
		{
			try
			{
				using (_operationScheduler.RemoveOperation(operationId))
				{
					// Avoid unbounded dictionary by removing operations as soon as there are no monitors left.
					// Prevents memory leaks but introduces restrictions in the use-case behavior (see UpdateOperation).
				}
			}
			catch (OperationNotFoundException)
			{
				// The operation was removed from scheduler by another thread before the callback was invoked.
			}
		}

		/// <summary>
		/// The handlers are hooked before AddMonitor, so a channel that faults right after
		/// registering still gets cleaned up.
		/// </summary>
		private void AddOperationMonitor(Operation operation)
		{
			var callbackChannel = GetCallerCallbackChannel();

			// Caller callback binding lacks session. Register to both faulted and closed. 
			EventHandler faultedClosed = (sender, e) =>
			{
				// A faulted channel may also raise Closed, so this can run twice for one channel;
				// RemoveOperation tolerates the operation already being gone.
				operation.RemoveMonitor(callbackChannel);

				if (!operation.HasMonitors)
				{
					// Avoid unbounded dictionary by removing operations as soon as there are no monitors left.
					// Does not release the operation.

					RemoveOperation(operation.Id);
				}
			};

			((ICommunicationObject)callbackChannel).Faulted += faultedClosed;
			((ICommunicationObject)callbackChannel).Closed += faultedClosed;

			operation.AddMonitor(callbackChannel);
		}

		AddOperationResponse IService.AddOperation(AddOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// The operation is added and monitored before Suspended is read, so a Suspended value
			// that Convert.ToBoolean rejects still leaves a registered operation behind.
			var operation = _operationScheduler.AddOperation(request.Properties);

			AddOperationMonitor(operation);

			object suspendedObject;

			// Starts unless Suspended is present and true: absent or "false" starts it, while
			// "true" leaves it idle until a later update resumes it.
			if (!request.Properties.TryGetValue("Suspended", out suspendedObject) || !Convert.ToBoolean(suspendedObject, CultureInfo.InvariantCulture))
			{
				// OperationCompleted fires after the reply, so the client holds the OperationId
				// before any start activity for it.
				OperationContext.Current.OperationCompleted += delegate
				{
					// Start asynchronously after completing this service call, but before running the operation.
					operation.StartAsync();
				};
			}

			return new AddOperationResponse
			{
				OperationId = operation.Id
			};
		}

		OpenOperationResponse IService.OpenOperation(OpenOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// Adds the caller as an extra monitor of an existing operation, found by id.
			var operation = _operationScheduler.OpenOperation(request.OperationId);

			AddOperationMonitor(operation);

			return new OpenOperationResponse();
		}

		UpdateOperationResponse IService.UpdateOperation(UpdateOperationRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			var operation = _operationScheduler.GetOperation(request.OperationId);

			// When Properties is null, nothing changes and an empty response is returned.
			if (request.Properties != null)
			{
				object cancelObject, suspendedObject;

				operation.UpdateProperties(request.Properties, Operation.UpdateOrigin.Host);

				// Canceled takes priority: {Canceled: true, Suspended: false} only cancels. If
				// Canceled is present but false, Suspended is still checked.
				if (request.Properties.TryGetValue("Canceled", out cancelObject) && Convert.ToBoolean(cancelObject, CultureInfo.InvariantCulture))
				{
					OperationContext.Current.OperationCompleted += delegate
					{
						// Cancel asynchronously after completing this service call.
						operation.CancelAsync();
					};
				}

				else if (request.Properties.TryGetValue("Suspended", out suspendedObject))
				{
					// suspendedObject is converted only when this handler runs, after the reply
					// has been sent.
					OperationContext.Current.OperationCompleted += delegate
					{
						// Suspend/Resume synchronously after completing this service call.
						// Resume blocks if not suspended.

						if (Convert.ToBoolean(suspendedObject, CultureInfo.InvariantCulture))
							operation.SuspendAsync();
						else
							operation.ResumeAsync();
					};
				}
			}

			return new UpdateOperationResponse();
		}

		/// <summary>
		/// The request is not read; every operation in the scheduler is listed, not only the
		/// caller's.
		/// </summary>
		GetOperationsResponse IService.GetOperations(GetOperationsRequest request)
		{
			return new GetOperationsResponse
			{
				Operations = (from o in _operationScheduler.Operations
							  select new GetOperationsResponse.Operation
							  {
								  OperationId = o.Id,
								  Properties = o.GetPropertiesCopy()
							  }
							 ).ToArray()
			};
		}

		StopResponse IService.Stop(StopRequest request)
		{
			// The local copy keeps the null check and the call on the same delegate if another
			// thread changes Stopped in between.
			var copy = Stopped;

			if (copy != null)
				copy();

			return new StopResponse();
		}

		#region IErrorHandler
		bool IErrorHandler.HandleError(Exception error)
		{
			// "Handles an error that occurs in relation to an operation. To prevent the error from terminating the session, set this to true."

			return false;
		}

		/// <summary>
		/// Deliberate FaultExceptions pass through with fault left untouched. Any other exception
		/// becomes a typed fault carrying the innermost exception's message:
		/// OperationNotFoundException maps to OperationNotFoundFault, and everything else maps to
		/// ServiceFault.
		/// </summary>
		void IErrorHandler.ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			if (error == null)
				throw new ArgumentNullException("error");

			Trace.TraceError("{0}: {1}", error.GetBaseException().GetType().Name, error.GetBaseException().Message);

			if (!(error is FaultException))
			{
				if (error is OperationNotFoundException)
				{
					var faultException = new FaultException<OperationNotFoundFault>(new OperationNotFoundFault(), error.GetBaseException().Message);
					fault = Message.CreateMessage(version, faultException.CreateMessageFault(), OperationNotFoundFault.Action);
				}
				else
				{
					var faultException = new FaultException<ServiceFault>(new ServiceFault(), error.GetBaseException().Message);
					fault = Message.CreateMessage(version, faultException.CreateMessageFault(), ServiceFault.Action);
				}
			}
		}

		void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{
		}

		void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			// The host picks this up because the service type itself implements IServiceBehavior;
			// adding it to every dispatcher covers every endpoint.
			foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
				channelDispatcher.ErrorHandlers.Add(this);
		}

		void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
		}
		#endregion
	}
}
