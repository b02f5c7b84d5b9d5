namespace Nordeno.PluginSystem
{
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Description;
	using System.ServiceModel.Dispatcher;


	/// <summary>
	/// Stands in for WCF's named pipes under Mono, where their client channels fail: a
	/// <see cref="NetTcpBinding"/> with the same quotas and timeouts, on 127.0.0.1 only, with the
	/// pipe's path and each endpoint on its own port. The base port is read from the environment
	/// variable NORDENO_PLUGINSYSTEM_PORT (default 8730). Mono's sockets take timeouts in whole
	/// milliseconds, so an infinite timeout becomes the longest that they accept. Mono's duplex client
	/// takes a reply only under an action of the contract's messages, so a fault would never reach the
	/// caller: service endpoints send it back under the reply action of its request. Mono never raises
	/// <see cref="OperationContext.OperationCompleted"/>: service endpoints raise it as the reply goes
	/// out. The service side of a duplex channel gets the layer <see cref="MonoCallbackReplies"/>,
	/// which also closes the callback channels of a session that has ended.
	/// Elsewhere the named pipes are used.
	/// </summary>
	public static class MonoTransport
	{
		public const int DefaultBasePort = 8730;

		public static bool IsActive
		{
			get { return Type.GetType("Mono.Runtime") != null; }
		}

		public static int BasePort
		{
			get
			{
				int port;
				return Int32.TryParse(Environment.GetEnvironmentVariable("NORDENO_PLUGINSYSTEM_PORT"), out port) ? port : DefaultBasePort;
			}
		}

		public static Binding CreateBinding(NetNamedPipeBinding pipeBinding)
		{
			var binding = new NetTcpBinding(SecurityMode.None)
			{
				MaxBufferSize = pipeBinding.MaxBufferSize,
				MaxReceivedMessageSize = pipeBinding.MaxReceivedMessageSize,
				ReceiveTimeout = Limit(pipeBinding.ReceiveTimeout),
				SendTimeout = Limit(pipeBinding.SendTimeout)
			};
			binding.ReaderQuotas.MaxStringContentLength = pipeBinding.ReaderQuotas.MaxStringContentLength;
			var custom = new CustomBinding(binding);
			custom.Elements.Insert(0, new MonoCallbackReplies());
			return custom;
		}

		private static TimeSpan Limit(TimeSpan timeout)
		{
			var longest = TimeSpan.FromMilliseconds(Int32.MaxValue);
			return timeout > longest ? longest : timeout;
		}

		public static EndpointAddress CreateEndpointAddress(EndpointAddress pipeAddress, int portOffset)
		{
			return new EndpointAddress(String.Format(CultureInfo.InvariantCulture, "net.tcp://127.0.0.1:{0}{1}", BasePort + portOffset, pipeAddress.Uri.AbsolutePath));
		}
	
		public static ServiceEndpoint AdaptEndpoint(ServiceEndpoint endpoint)
		{
			if (IsActive)
			{
				endpoint.Behaviors.Add(new ReplyBehavior());
			}

			return endpoint;
		}

		private sealed class ReplyBehavior : IEndpointBehavior, IDispatchMessageInspector
		{
			void IEndpointBehavior.ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
			{
				endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
			}

			void IEndpointBehavior.AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
			{
			}

			void IEndpointBehavior.ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
			{
			}

			void IEndpointBehavior.Validate(ServiceEndpoint endpoint)
			{
			}

			object IDispatchMessageInspector.AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
			{
				MonoCallbackReplies.EndWithSession(OperationContext.Current.Channel);
				return request.Headers.Action;
			}

			void IDispatchMessageInspector.BeforeSendReply(ref Message reply, object correlationState)
			{
				if (reply != null && reply.IsFault)
				{
					reply.Headers.Action = correlationState + "Response";
				}

				var completed = (EventHandler)typeof(OperationContext).GetField("OperationCompleted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(OperationContext.Current);
				if (completed != null)
				{
					completed(OperationContext.Current, EventArgs.Empty);
				}
			}
		}
	}
}
