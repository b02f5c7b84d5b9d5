namespace Nordeno.PluginSystem
{
	using System;
	using System.ServiceModel;


	/// <summary>
	/// Owns a duplex channel factory and the one channel it creates.
	/// </summary>
	public sealed class DuplexServiceChannel<TService, TCallback> : IDisposable
	{
		private readonly DuplexChannelFactory<TService> _factory;
		private readonly TService _service;

		public DuplexServiceChannel(DuplexChannelFactory<TService> factory)
		{
			_factory = factory;
			_service = factory.CreateChannel();
		}

		public TService Service
		{
			get { return _service; }
		}

		public CommunicationState State
		{
			get { return ((ICommunicationObject)_service).State; }
		}

		public void Dispose()
		{
			ServiceChannel.Close((ICommunicationObject)_service);
			ServiceChannel.Close(_factory);
		}
	}
}
