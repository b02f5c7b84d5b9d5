/*
 * Sets both the thread's culture and its UI culture to one fixed culture around each service
 * operation of an endpoint, then restores the previous pair. ApplyDispatchBehavior registers this
 * single instance as a call context initializer on every dispatch operation. BeforeInvoke hands
 * the previous cultures to the dispatcher as correlation state, and the dispatcher passes that
 * state back to AfterInvoke for the same call, so the shared instance holds no per-call state.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Globalization;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Description;
	using System.ServiceModel.Dispatcher;
	using System.Threading;


	/// <summary>
	/// Runs every operation of an endpoint under the given culture.
	/// </summary>
	public sealed class UICultureAwareServiceOperation : IEndpointBehavior, ICallContextInitializer
	{
		private readonly CultureInfo _culture;

		public UICultureAwareServiceOperation(CultureInfo culture)
		{
			_culture = culture;
		}

		void IEndpointBehavior.ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			foreach (var operation in endpointDispatcher.DispatchRuntime.Operations)
			{
				operation.CallContextInitializers.Add(this);
			}
		}

		/// <summary>
		/// Nothing is needed on the client side or in the binding; the behavior acts only on
		/// dispatch.
		/// </summary>
		void IEndpointBehavior.AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		void IEndpointBehavior.ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
		}

		void IEndpointBehavior.Validate(ServiceEndpoint endpoint)
		{
		}

		object ICallContextInitializer.BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
		{
			var thread = Thread.CurrentThread;
			var previous = Tuple.Create(thread.CurrentCulture, thread.CurrentUICulture);
			thread.CurrentCulture = _culture;
			thread.CurrentUICulture = _culture;
			return previous;
		}

		void ICallContextInitializer.AfterInvoke(object correlationState)
		{
			var previous = (Tuple<CultureInfo, CultureInfo>)correlationState;
			Thread.CurrentThread.CurrentCulture = previous.Item1;
			Thread.CurrentThread.CurrentUICulture = previous.Item2;
		}
	}
}
