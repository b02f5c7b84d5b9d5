namespace Nordeno.PluginSystem.Plugin
{
	using System;
	using System.Threading;


	/// <summary>
	/// What a processor sees of its operation.
	/// </summary>
	public interface IProcessContext
	{
		IObjectReader<IPropertyCollection> ReadProperties();

		IObjectUpdater<IPropertyCollection> UpdateProperties();

		CancellationToken CancelationToken { get; }

		/// <summary>
		/// Raised when the client changes the operation's properties.
		/// </summary>
		event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;
	}
}
