namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections.Concurrent;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Remoting.Proxies;
	using System.ServiceModel;


	/// <summary>
	/// Owns a duplex channel factory and the one channel it creates; under Mono, the pool of
	/// channels that it creates from the factory, the first of which gives the state.
	/// </summary>
	public sealed class DuplexServiceChannel<TService, TCallback> : IDisposable
	{
		private readonly DuplexChannelFactory<TService> _factory;
		private readonly TService _channel;
		private readonly TService _service;
		private readonly ChannelPool _pool;

		public DuplexServiceChannel(DuplexChannelFactory<TService> factory)
		{
			_factory = factory;
			_channel = factory.CreateChannel();
			_service = _channel;
			if (MonoTransport.IsActive)
			{
				_pool = new ChannelPool(factory, _channel);
				_service = (TService)_pool.GetTransparentProxy();
			}
		}

		public TService Service
		{
			get { return _service; }
		}

		public CommunicationState State
		{
			get { return ((ICommunicationObject)_channel).State; }
		}

		public void Dispose()
		{
			foreach (var channel in _pool == null ? new[] { _channel } : _pool.Channels.ToArray())
			{
				ServiceChannel.Close((ICommunicationObject)channel);
			}

			ServiceChannel.Close(_factory);
		}

		/// <summary>
		/// Under Mono a duplex client matches replies with requests in the order that it sent them,
		/// and the service runs the requests of a session one after another, so concurrent calls on
		/// one channel would wait for each other and take each other's replies. There each call goes
		/// through a channel that no other call is using, made from the factory when none is free; a
		/// Begin call and its End share theirs.
		/// </summary>
		private sealed class ChannelPool : RealProxy
		{
			private readonly DuplexChannelFactory<TService> _factory;
			private readonly ConcurrentBag<TService> _idle = new ConcurrentBag<TService>();
			private readonly ConcurrentDictionary<IAsyncResult, TService> _begun = new ConcurrentDictionary<IAsyncResult, TService>();

			public readonly ConcurrentQueue<TService> Channels = new ConcurrentQueue<TService>();

			public ChannelPool(DuplexChannelFactory<TService> factory, TService channel)
				: base(typeof(TService))
			{
				_factory = factory;
				_idle.Add(channel);
				Channels.Enqueue(channel);
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var asyncResult = call.Args.OfType<IAsyncResult>().FirstOrDefault();
				TService channel;
				if ((asyncResult == null || !_begun.TryRemove(asyncResult, out channel)) && !_idle.TryTake(out channel))
				{
					channel = _factory.CreateChannel();
					Channels.Enqueue(channel);
				}

				try
				{
					var result = call.MethodBase.Invoke(channel, call.Args);
					if (call.MethodName.StartsWith("Begin", StringComparison.Ordinal) && result is IAsyncResult)
					{
						_begun[(IAsyncResult)result] = channel;
					}
					else
					{
						_idle.Add(channel);
					}

					return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
				}
				catch (TargetInvocationException exception)
				{
					if (((ICommunicationObject)channel).State == CommunicationState.Opened)
					{
						_idle.Add(channel);
					}

					return new ReturnMessage(exception.InnerException, call);
				}
			}
		}
	}
}
