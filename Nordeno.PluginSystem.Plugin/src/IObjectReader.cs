namespace Nordeno.PluginSystem.Plugin
{
	using System;


	/// <summary>
	/// Read access to an object until disposed.
	/// </summary>
	public interface IObjectReader<out T> : IDisposable
	{
		T Target { get; }
	}
}
