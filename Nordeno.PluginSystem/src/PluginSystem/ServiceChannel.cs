namespace Nordeno.PluginSystem
{
	using System;
	using System.ServiceModel;


	public static class ServiceChannel
	{
		/// <summary>
		/// Closes a communication object gracefully, or aborts it when that fails. Under Mono the
		/// graceful close of a client's duplex channel waits a minute for an answer that never comes,
		/// so clients are aborted there.
		/// </summary>
		public static void Close(ICommunicationObject communicationObject)
		{
			try
			{
				if (communicationObject.State == CommunicationState.Faulted || (MonoTransport.IsActive && !(communicationObject is ServiceHostBase)))
				{
					communicationObject.Abort();
				}
				else
				{
					communicationObject.Close();
				}
			}
			catch (CommunicationException)
			{
				communicationObject.Abort();
			}
			catch (TimeoutException)
			{
				communicationObject.Abort();
			}
		}
	}
}
