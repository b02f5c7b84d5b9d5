/*
 * Asynchronous pattern pair: BeginProcess starts work on an operation's context, and EndProcess
 * finishes it with the returned IAsyncResult.
 */
namespace Nordeno.PluginSystem.Plugin
{
	using System;


	/// <summary>
	/// Processes one operation.
	/// </summary>
	public interface IProcessor
	{
		IAsyncResult BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState);

		void EndProcess(IAsyncResult asyncResult);
	}
}
