/*
 * Runs a WPF application as a plugin and tracks its lifecycle as a state machine, so that a final
 * exit status and any failure can be reported after its dispatcher thread ends. SafeRun installs
 * StartupHandler and runs the dispatcher loop. OnStartup moves the state to StartedHandler and
 * registers for process cancellation, OnExit moves it to RunningHandler, and the return from Run
 * moves it to an ExitHandler with Success. A cancellation request diverts any of these running
 * states to AwaitingCancellationHandler, which asks the application to shut down and starts a
 * watchdog that aborts the dispatcher thread if shutdown exceeds CancellationTimeout. Every state
 * change and handler call takes AppLock. AutomationModuleAsyncResult joins the dispatcher thread
 * and turns the final status into an exception result.
 */
using System;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Nordeno.PluginSystem.Plugin;
using Nordeno.PluginSystem.Plugin.Helper;

namespace AutomationModule.Util.Application
{
    public abstract class AutomationModuleApplicationBase : System.Windows.Application
    {
        #region State handlers
        /// <summary>
        /// The base version of every lifecycle event throws InvalidOperationException. Each state
        /// overrides only the events it accepts, so an event arriving in the wrong state fails
        /// loudly instead of being silently ignored.
        /// </summary>
        private abstract class StateHandler
        {
            public virtual void OnStartup(AutomationModuleApplicationBase self)
            {
                NotSupported();
            }

            public virtual void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                NotSupported();
            }

            public virtual void OnExit(AutomationModuleApplicationBase self)
            {
                NotSupported();
            }

            public virtual void OnRunFinished(AutomationModuleApplicationBase self)
            {
                NotSupported();
            }

            public virtual void OnApplicationFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                NotSupported();
            }

            /// <summary>
            /// Only ExitHandler overrides this, so reading ExitStatus or UnhandledException before
            /// the application has finished throws.
            /// </summary>
            public virtual PluginExitStatus GetExitStatus()
            {
                NotSupported();
                return PluginExitStatus.Failed;
            }

            public virtual Exception GetUnhandledException()
            {
                NotSupported();
                return null;
            }

            protected void NotSupported()
            {
                throw new InvalidOperationException(String.Format(Nordeno.PluginSystem.Plugin.Strings.LocalizedStrings.Culture, Nordeno.PluginSystem.Plugin.Strings.LocalizedStrings.LifecycleHandlerIsNotSupported, GetType().Name));
            }

            /// <summary>
            /// The new handler is installed before its watchdog and shutdown request start, so the
            /// watchdog's identity check and any finish event that follows see the awaiting state.
            /// </summary>
            protected void SwitchToAwaitingCancellation(AutomationModuleApplicationBase self)
            {
                var handler = new AwaitingCancellationHandler();
                self.SwitchHandler(handler);
                handler.EnterAwaitingCancellation(self);
            }

            /// <summary>
            /// The argument's static type is ExitHandler, so the overload that also unregisters the
            /// cancellation callback is chosen.
            /// </summary>
            protected void SwitchToFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                self.SwitchHandler(new ExitHandler(exception));
            }
        }

        /// <summary>
        /// Initial state before SafeRun, in which every lifecycle event throws.
        /// </summary>
        private class InactiveHandler : StateHandler
        {

        }

        private class StartupHandler : StateHandler
        {
            /// <summary>
            /// If the token is already cancelled, Register runs BeginCancellation at once on this
            /// thread. AppLock is re-entrant, and the state is already StartedHandler by then, so
            /// the request is handled normally.
            /// </summary>
            public override void OnStartup(AutomationModuleApplicationBase self)
            {
                self.SwitchHandler(new StartedHandler());
                self.RegisterCancellation();
            }

            public override void OnApplicationFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                SwitchToFinished(self, exception);
            }

            public override void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                SwitchToAwaitingCancellation(self);
            }
        }

        private class StartedHandler : StateHandler
        {
            /// <summary>
            /// Application.OnExit marks the point where the dispatcher loop is ending; Run returns
            /// shortly after, and OnRunFinished then records Success.
            /// </summary>
            public override void OnExit(AutomationModuleApplicationBase self)
            {
                self.SwitchHandler(new RunningHandler());
            }

            public override void OnApplicationFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                SwitchToFinished(self, exception);
            }

            public override void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                SwitchToAwaitingCancellation(self);
            }
        }

        private class RunningHandler : StateHandler
        {
            public override void OnRunFinished(AutomationModuleApplicationBase self)
            {
                self.SwitchHandler(new ExitHandler(PluginExitStatus.Success));
            }

            public override void OnApplicationFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                SwitchToFinished(self, exception);
            }

            public override void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                SwitchToAwaitingCancellation(self);
            }
        }

        private class AwaitingCancellationHandler : StateHandler
        {
            /// <summary>
            /// Set when the run ends so that the watchdog stops waiting. The watchdog closes it and
            /// clears it under AppLock.
            /// </summary>
            private ManualResetEvent exitSignal;

            /// <summary>
            /// Shutdown(1) from OnCancellationBegun raises OnExit here. The state stays unchanged
            /// until Run returns.
            /// </summary>
            public override void OnExit(AutomationModuleApplicationBase self)
            {
                // Do nothing
            }

            public override void OnRunFinished(AutomationModuleApplicationBase self)
            {
                SwitchToExit(self, PluginExitStatus.Canceled);
            }

            public override void OnApplicationFinished(AutomationModuleApplicationBase self, Exception exception)
            {
                // If the watchdog aborted the thread, the resulting exception reaches this method
                // through SafeRun's catch and, not being an OperationCanceledException, yields
                // Failed.
                bool isCanceled = exception is OperationCanceledException;
                var status = isCanceled ? PluginExitStatus.Canceled : PluginExitStatus.Failed;
                SwitchToExit(self, status);
            }

            private void SwitchToExit(AutomationModuleApplicationBase self, PluginExitStatus status)
            {
                self.SwitchHandler(new ExitHandler(status));

                // The field is null once the watchdog has already timed out and cleaned up.
                if (exitSignal != null)
                {
                    exitSignal.Set();
                }
            }

            public override void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                // Do nothing
            }

            /// <summary>
            /// Called under AppLock from BeginCancellation. The Send priority puts the shutdown
            /// request ahead of other queued dispatcher work.
            /// </summary>
            public void EnterAwaitingCancellation(AutomationModuleApplicationBase self)
            {
                exitSignal = new ManualResetEvent(false);
                Task.Run(() => Watchdog(self));
                self.Dispatcher.InvokeAsync(self.OnCancellationBegun, DispatcherPriority.Send);
            }

            private void Watchdog(AutomationModuleApplicationBase self)
            {
                // With the default 10-second timeout, the thread is aborted only if the run has
                // not finished within 10 seconds of the cancellation request.
                if (!exitSignal.WaitOne(self.CancellationTimeout))
                {
                    lock (self.AppLock)
                    {
                        // The identity check, done under the lock, makes sure the thread is
                        // aborted only while this handler is still current, and not after the run
                        // has reached an exit state.
                        if (ReferenceEquals(self.handler, this))
                        {
                            self.Dispatcher.Thread.Abort();
                        }
                    }
                }

                // Closing and clearing the signal under the same lock that SwitchToExit holds
                // keeps it from calling Set on a closed handle.
                lock (self.AppLock)
                {
                    exitSignal.Close();
                    exitSignal = null;
                }
            }
        }

        /// <summary>
        /// Terminal state that holds the result and ignores further cancellation requests.
        /// </summary>
        private class ExitHandler : StateHandler
        {
            private readonly PluginExitStatus status;
            private readonly Exception exception;

            /// <summary>
            /// Used for a normal or cancelled finish; the exception stays null.
            /// </summary>
            public ExitHandler(PluginExitStatus status) : this(status, null) { }
            /// <summary>
            /// Used when the run threw: the status is Failed and the exception is kept for
            /// UnhandledException.
            /// </summary>
            public ExitHandler(Exception exception) : this(PluginExitStatus.Failed, exception) { }

            private ExitHandler(PluginExitStatus status, Exception exception)
            {
                this.status = status;
                this.exception = exception;
            }

            public override void OnCancellationRequested(AutomationModuleApplicationBase self)
            {
                // Do nothing
            }

            public override PluginExitStatus GetExitStatus()
            {
                return status;
            }

            public override Exception GetUnhandledException()
            {
                return exception;
            }
        }
        #endregion //State handlers

        #region State
        /// <summary>
        /// Guards the handler field and the cancellation registration across the dispatcher thread,
        /// the cancellation callback and the watchdog.
        /// </summary>
        private readonly object AppLock = new object();
        private StateHandler handler = new InactiveHandler();

        /// <summary>
        /// Null when no callback is registered, either because the token cannot be cancelled or
        /// because the registration has already been disposed.
        /// </summary>
        private CancellationTokenRegistration? cancellationRegistration;
        #endregion //State

        protected AutomationModuleApplicationBase(IProcessContext processContext, IPluginLogger log)
        {
            this.ProcessContext = processContext ?? throw new ArgumentNullException(nameof(processContext));
            this.Log = log;
        }

        protected readonly IProcessContext ProcessContext;
        protected readonly IPluginLogger Log;

        #region API
        public PluginExitStatus ExitStatus
        {
            get
            {
                lock (AppLock)
                {
                    return handler.GetExitStatus();
                }
            }
        }

        public Exception UnhandledException
        {
            get
            {
                lock (AppLock)
                {
                    return handler.GetUnhandledException();
                }
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Runs on the thread that will own the dispatcher and blocks until the application ends.
        /// Every path through it, normal return or exception, ends in a lifecycle call that moves
        /// the state to an exit state.
        /// </summary>
        protected void SafeRun(ManualResetEvent waitRunHandle)
        {
            Log.Info($"Starting SafeRun in AutomationApp");
            try
            {
                SwitchHandler(new StartupHandler());

                // Signals the caller that the state machine is ready, just before Run blocks on
                // the dispatcher loop.
                waitRunHandle.Set();
                Run();

                OnRunFinished();
            }
            catch (Exception e)
            {
                // The exception is logged twice, once whole and once as its innermost base
                // exception, so a root cause buried under wrappers still appears in the log.
                Log.Error("AutomationApp: Running exited with exception", e);
                Log.Error("AutomationApp: Running exited with exception", e.GetBaseException());
                OnApplicationFinished(e);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            lock (AppLock)
            {
                handler.OnStartup(this);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            lock (AppLock)
            {
                handler.OnExit(this);
            }

            base.OnExit(e);
        }
    
        private void OnRunFinished()
        {
            lock (AppLock)
            {
                handler.OnRunFinished(this);
            }
        }

        private void OnApplicationFinished(Exception e)
        {
            lock (AppLock)
            {
                handler.OnApplicationFinished(this, e);
                // The override hook runs while AppLock is held, so overrides must not wait on
                // other threads that take the same lock.
                OnUnhandledException(e);
            }
        }

        protected virtual void OnUnhandledException(Exception exception)
        {

        }
        #endregion

        #region Cancellation
        /// <summary>
        /// Override to give shutdown more or less time before the watchdog aborts the dispatcher
        /// thread.
        /// </summary>
        protected virtual TimeSpan CancellationTimeout => TimeSpan.FromSeconds(10);

        /// <summary>
        /// Runs on the dispatcher thread and ends the application with exit code 1, which leads Run
        /// to return.
        /// </summary>
        protected virtual void OnCancellationBegun()
        {
            Shutdown(1);
        }

        protected bool IsCancellationRequested()
        {
            return ProcessContext.CancelationToken.IsCancellationRequested;
        }

        /// <summary>
        /// Unregisters first so the callback cannot fire again. States that are already awaiting or
        /// exited ignore repeated requests.
        /// </summary>
        protected void BeginCancellation()
        {
            lock (AppLock)
            {
                UnregisterCancellation();
                handler.OnCancellationRequested(this);
            }
        }

        /// <summary>
        /// A token that can never be cancelled needs no callback, so the registration stays null.
        /// </summary>
        private void RegisterCancellation()
        {
            if (ProcessContext.CancelationToken.CanBeCanceled)
            {
                lock (AppLock)
                {
                    cancellationRegistration = ProcessContext.CancelationToken.Register(BeginCancellation);
                }
            }
        }

        private void UnregisterCancellation()
        {
            lock (AppLock)
            {
                if (cancellationRegistration.HasValue)
                {
                    cancellationRegistration.Value.Dispose();
                    cancellationRegistration = null;
                }
            }
        }
        #endregion

        private void SwitchHandler(StateHandler newHandler)
        {
            lock (AppLock)
            {
                handler = newHandler;
            }
        }

        /// <summary>
        /// Chosen whenever the argument's static type is ExitHandler, so every exit transition also
        /// drops the cancellation callback.
        /// </summary>
        private void SwitchHandler(ExitHandler handler)
        {
            this.UnregisterCancellation();
            this.SwitchHandler((StateHandler)handler);
        }

        /// <summary>
        /// Factory signature that returns a new application instance of type T.
        /// </summary>
        public delegate T ApplicationCreator<out T>();
    }

    /// <summary>
    /// Lets a caller wait for an application started on another thread, or carries a startup
    /// exception when no application was created.
    /// </summary>
    public class AutomationModuleAsyncResult<T> : IAutomationModuleAsyncResult<T> 
        where T : AutomationModuleApplicationBase
    {
        private T _application;
        private readonly Thread appThread;
        private Exception exception;

        public T Application { get => _application; private set => _application = value; }

        public AutomationModuleAsyncResult(T application)
        {
            Application = application;
            // Captures the dispatcher's thread now, so Wait can join it after the application has
            // shut down.
            appThread = application.Dispatcher.Thread;
            exception = null;
        }

        public AutomationModuleAsyncResult(Exception exception)
        {
            Application = null;
            appThread = null;
            this.exception = exception;
        }

        public Exception Wait()
        {
            PluginExitStatus exitStatus;
            return Wait(out exitStatus);
        }

        public Exception Wait(out PluginExitStatus status)
        {
            if (Application != null)
            {
                appThread.Join();
                status = Application.ExitStatus;
                // Canceled or Aborted produce a new OperationCanceledException. Otherwise the
                // stored exception is returned, which is null after a Success exit and is the
                // thrown exception after a Failed one. Joining first makes sure an exit state is
                // in place before the status is read.
                exception = status == PluginExitStatus.Canceled || status == PluginExitStatus.Aborted ? new OperationCanceledException() : Application.UnhandledException;
            }
            else {
                status = PluginExitStatus.Failed;
            }

            return exception;
        }
    }
}
