namespace Nordeno.PluginSystem.Plugin
{
	using System;


	/// <summary>
	/// Changes an object; the changes take effect on <see cref="Commit"/>.
	/// </summary>
	public interface IObjectUpdater<out T> : IDisposable
	{
		T Target { get; }

		void Commit();
	}
}
