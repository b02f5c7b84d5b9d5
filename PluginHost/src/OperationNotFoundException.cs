using System;
using System.Globalization;

namespace Nordeno.PluginSystem.PluginHost
{
	/// <summary>
	/// An exception thrown when a requested operation is not found.
	/// </summary>
	internal sealed class OperationNotFoundException : Exception
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="operationId">The operation identifier.</param>
		public OperationNotFoundException(Guid operationId)
			: base(string.Format(CultureInfo.CurrentCulture, "Operation {0} not found.", operationId))
		{
		}
	}
}
