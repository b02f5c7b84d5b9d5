using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using Nordeno.PluginSystem.Plugin;

namespace SimulationPlugin.Processors
{
	/// <summary>
	/// Implementation of the simulation action of the plugin
	/// </summary>
	sealed internal class SimulationOperation : IProcessor
	{
		/// <summary>
		/// Runs the process operation asynchronously on a separate thread.
		/// </summary>
		/// <param name="processContext">The process context and shared parameters of the application.</param>
		/// <param name="asyncCallback">Async callback object to be notified which will call EndProcess when done.</param>
		/// <param name="asyncState">Object that stores data about asynchronous operation.</param>
		/// <returns>
		/// An object that manages the asynchronous operation.
		/// </returns>
		IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
		{
			Action action = () => BeginProcess(processContext);
			return action.BeginInvoke(asyncCallback, asyncState);
		}

		/// <summary>
		/// Ends async process operation.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <exception cref="T:System.InvalidOperationException">EndProcess was previously called for the asynchronous plugin operation.</exception>
		void IProcessor.EndProcess(IAsyncResult asyncResult)
		{
			var operation = (Action)((AsyncResult)asyncResult).AsyncDelegate;
			operation.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Actual process routine. Must be called on a separate thread..
		/// </summary>
		/// <param name="processContext">The process context and shared parameters of the application.</param>
		private void BeginProcess(IProcessContext processContext)
		{
			Exception createAppException = null;
			using(var waitRunHandle = new ManualResetEvent(false))
			{
				var thread = new Thread(() =>
				{
					try
					{
						var application = new PluginApplication(processContext);

						application.RunSimulation();
					}
					catch(Exception ex)
					{
						createAppException = ex;
					}
					waitRunHandle.Set();

					if(createAppException != null)
					{
						MessageBox.Show(createAppException.ToString());
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				waitRunHandle.WaitOne();
			}
		}

		#region Attributes

		/// <summary>
		/// Processor is guid: D57A56E8-20CC-4B3B-A0C0-C5B0E7DF37B4
		/// </summary>
		static readonly public Guid ProcessorId = new Guid("D57A56E8-20CC-4B3B-A0C0-C5B0E7DF37B4");
		#endregion
	}
}
