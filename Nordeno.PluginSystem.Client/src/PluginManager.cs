/*
 * Fetches plug-ins from the server once, through a short-lived ServerConnection, and caches them.
 * The first read of Operations connects to this session's agent with this object as callback, then
 * opens and keeps each listed operation. Agent notifications reach the matching Operation through
 * OperationUpdated. Dispose closes the agent channel.
 */
namespace Nordeno.PluginSystem.Client
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;
	using Nordeno.PluginSystem.Agent;
	using Nordeno.PluginSystem.Agent.Contracts;
	using Nordeno.PluginSystem.Server.Contracts;


	/// <summary>
	/// The plug-ins registered with the server, and the operations of this session's agent.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public sealed class PluginManager : Agent.Contracts.IServiceCallback, IDisposable
	{
		private List<Plugin> _plugins;
		private List<Operation> _operations;
		private ServiceClient _agent;

		public IEnumerable<Plugin> Plugins
		{
			get
			{
				if (_plugins == null)
				{
					using (var server = new ServerConnection())
					{
						// The list is assigned only after GetPlugins succeeds, so a failed request
						// leaves it null and the next read retries; after that the cached list is
						// returned unchanged.
						server.DoRequest(service => _plugins = service.GetPlugins(new GetPluginsRequest()).Plugins.Select(p => new Plugin(p.Properties)).ToList());
					}
				}

				return _plugins;
			}
		}

		/// <summary>
		/// The operations of the agent, opened so that they follow its notifications.
		/// </summary>
		public IEnumerable<Operation> Operations
		{
			get
			{
				if (_operations == null)
				{
					// The endpoint is chosen by this process's session id, so it reaches the agent
					// of the same session; this object receives its notifications.
					_agent = new ServiceClient(new InstanceContext(this), Agent.ServiceConfiguration.CreateBinding(),
						Agent.ServiceConfiguration.CreateEndpointAddress(System.Diagnostics.Process.GetCurrentProcess().SessionId));
					var operations = _agent.Channel.GetOperations(new GetOperationsRequest()).Operations
						.Select(o => new Operation(o.OperationId, o.Properties, _agent.Channel)).ToList();
					// ToList runs Open on each operation in turn, and an operation the agent no
					// longer knows is dropped.
					_operations = operations.Where(Open).ToList();
				}

				return _operations;
			}
		}

		private bool Open(Operation operation)
		{
			try
			{
				_agent.Channel.OpenOperation(new OpenOperationRequest { OperationId = operation.Id });
				return true;
			}
			catch (FaultException<OperationNotFoundFault>)
			{
				return false;
			}
		}

		public void Dispose()
		{
			if (_agent != null)
			{
				ServiceChannel.Close(_agent);
				_agent = null;
			}
		}

		OperationUpdatedResponse Agent.Contracts.IServiceCallback.OperationUpdated(OperationUpdatedRequest request)
		{
			var operation = _operations == null ? null : _operations.FirstOrDefault(o => o.Id == request.OperationId);
			if (operation != null)
			{
				operation.Apply(request.Properties);
			}

			// Handled is false for an unknown id, and for every notification that arrives before
			// Operations is first read.
			return new OperationUpdatedResponse { Handled = operation != null };
		}
	}
}
