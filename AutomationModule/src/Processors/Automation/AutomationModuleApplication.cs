/*
 * Runs one processor's operation inside a WPF application that lives on its own STA thread. Start
 * builds the application on that thread and blocks the caller until creation fails or the
 * application signals that it runs; the result carries either the application or the creation
 * error. On startup the operation is executed and then asked for its window, and a missing window
 * ends the application at once. Cancellation closes that window through the operation.
 */
namespace AutomationModule.Processors.Automation
{
    using System;
    using System.Threading;
    using System.Windows;
    using AutomationModule.Util.Application;
    using Nordeno.PluginSystem.Plugin;
    using Nordeno.PluginSystem.Plugin.Helper;

    /// <summary>
    /// The plug-in's WPF application: it runs the operation and shows the window that the operation gives.
    /// </summary>
    public sealed class AutomationModuleApplication : AutomationModuleApplicationBase
    {
        private readonly IAutomationModuleOperation _operation;

        public AutomationModuleApplication(IProcessContext processContext, IPluginLogger log, IAutomationModuleOperation operation)
            : base(processContext, log)
        {
            _operation = operation;
        }

        /// <summary>
        /// Creates the application on a new STA thread and runs it there; returns once it runs.
        /// </summary>
        public static IAutomationModuleAsyncResult<AutomationModuleApplication> Start(ApplicationCreator<AutomationModuleApplication> creator)
        {
            // Both are written on the new thread and read only after WaitOne, which the thread
            // releases on both of its paths.
            AutomationModuleApplication application = null;
            Exception creationError = null;
            using (var running = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        application = creator();
                    }
                    catch (Exception e)
                    {
                        creationError = e;
                        // Releases the waiting caller when creation fails; without it Start would
                        // block forever, because SafeRun never runs.
                        running.Set();
                        return;
                    }

                    // The event goes to SafeRun, which has to set it once the application runs, or
                    // Start never returns.
                    application.SafeRun(running);
                });
                // WPF windows need an STA thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                running.WaitOne();
            }

            return application != null
                ? new AutomationModuleAsyncResult<AutomationModuleApplication>(application)
                : new AutomationModuleAsyncResult<AutomationModuleApplication>(creationError);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Execute must come first, because it initializes the window factory that GetWindow
            // uses.
            _operation.Execute();
            var window = _operation.GetWindow();
            if (window == null)
            {
                // With no window there is nothing to show, so the application ends here.
                Shutdown();
                return;
            }

            MainWindow = window;
            window.Show();
        }

        protected override void OnCancellationBegun()
        {
            _operation.Cancel();
            base.OnCancellationBegun();
        }

        protected override void OnUnhandledException(Exception exception)
        {
            // Only logs the exception; the base handling is not called.
            Log.Error("AutomationModule application failed", exception);
        }
    }
}
