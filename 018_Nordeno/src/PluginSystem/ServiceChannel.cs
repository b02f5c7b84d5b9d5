namespace Nordeno.PluginSystem
{
	using System;
	using System.ServiceModel;


	public static class ServiceChannel
	{
		/// <summary>
		/// Closes a communication object gracefully, or aborts it when that fails.
		/// </summary>
		public static void Close(ICommunicationObject communicationObject)
		{
			try
			{
				if (communicationObject.State == CommunicationState.Faulted)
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
