/*
 * Gives the plug-in host an asynchronous run of one processor. BeginProcess runs Process through
 * the delegate's asynchronous call, and EndProcess waits for it, so an exception from Process
 * reaches the host through EndProcess. Process builds a container that holds this processor's
 * context and a lazy process context. It resolves the logger and the operation from that
 * container, then blocks until the application ends.
 */
namespace AutomationModule.Processors.Automation
{
    using System;
    using System.Runtime.ExceptionServices;
    using Nordeno.PluginSystem.Plugin;
    using Nordeno.PluginSystem.Plugin.Helper;

    /// <summary>
    /// Runs one processor of the plug-in: builds the container, then runs the plug-in application
    /// on its own STA thread until its window is closed or the operation is cancelled.
    /// </summary>
    public sealed class AutomationModuleProcessor : IProcessor
    {
        private readonly IProcessorContext _processorContext;

        public AutomationModuleProcessor(IProcessorContext processorContext)
        {
            _processorContext = processorContext;
        }

        IAsyncResult IProcessor.BeginProcess(IProcessContext processContext, AsyncCallback asyncCallback, object asyncState)
        {
            Action process = () => Process(processContext);
            return process.BeginInvoke(asyncCallback, asyncState);
        }

        void IProcessor.EndProcess(IAsyncResult asyncResult)
        {
            // Only an IAsyncResult returned by BeginProcess carries this delegate; any other
            // result throws at this cast.
            var process = (Action)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate;
            process.EndInvoke(asyncResult);
        }

        private void Process(IProcessContext processContext)
        {
            var container = ContainerFactory.Create(true);
            container.AddSingleton(_processorContext);
            // Registered as Lazy, so the services that resolve it read the context only when they
            // use it.
            container.AddSingleton(new Lazy<IProcessContext>(() => processContext));
            var log = container.Resolve<IPluginLogger>();
            var operation = container.Resolve<IAutomationModuleOperation>();

            var result = AutomationModuleApplication.Start(() => new AutomationModuleApplication(processContext, log, operation));
            var exception = result.Wait(out var status);
            log.Info($"AutomationModule processor {_processorContext.ProcessorId} ended: {status}");
            if (exception != null)
            {
                // Rethrows the application's exception with its original stack trace kept, after
                // the end has been logged.
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
    }
}
