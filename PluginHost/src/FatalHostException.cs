using System;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// An exception thrown when a fatal host exception occurs.
	/// </summary>
	internal sealed class FatalHostException : Exception
	{
		/// <summary>
		/// Initializes a new fatal exception with the specified
		/// message.
		/// </summary>
		/// <param name="message">
		/// A message explaining the exception.
		/// </param>
		public FatalHostException(string message)
			: base(message)
		{
		}
	}
}
