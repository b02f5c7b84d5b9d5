/*
 * Exception type that carries a message and an optional inner cause, with no added state.
 */
namespace Nordeno.PluginSystem.Agent {
	using System;

	sealed class OperationNotFoundException : Exception {
		public OperationNotFoundException(string message) : base(message) {}

		public OperationNotFoundException(string message, Exception innerException) : base(message, innerException) {}
	}
}
