namespace Nordeno.PluginSystem.Plugin.Helper
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// The services of a plug-in, each built through its constructor when it is first resolved, from
	/// the services registered by then.
	/// </summary>
	public sealed class Container
	{
		private readonly Dictionary<Type, Func<object>> _services = new Dictionary<Type, Func<object>>();

		private Container()
		{
		}

		/// <summary>
		/// Creates a container holding an <see cref="IPluginLogger"/> that writes to the log file
		/// (environment variables are expanded), then registers the plug-in's services.
		/// </summary>
		public static Container Create(Action<Container> configure, string logFilePath, Assembly assembly)
		{
			var container = new Container();
			container.AddSingleton<IPluginLogger>(new PluginLogger(logFilePath, assembly));
			configure(container);
			return container;
		}

		public void AddSingleton<TService>(TService instance)
		{
			_services[typeof(TService)] = () => instance;
		}

		public void AddSingleton<TService, TImplementation>() where TImplementation : TService
		{
			var instance = new Lazy<object>(() => Construct(typeof(TImplementation)));
			_services[typeof(TService)] = () => instance.Value;
		}

		/// <summary>
		/// Registers a service of which every resolution gets a new instance.
		/// </summary>
		public void AddScoped<TService, TImplementation>() where TImplementation : TService
		{
			_services[typeof(TService)] = () => Construct(typeof(TImplementation));
		}

		public T Resolve<T>()
		{
			return (T)Resolve(typeof(T));
		}

		private object Resolve(Type type)
		{
			if (!_services.TryGetValue(type, out var service))
			{
				throw new InvalidOperationException($"No service {type.FullName} is registered.");
			}

			return service();
		}

		private object Construct(Type type)
		{
			var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
			return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
		}
	}
}
