/*
 * Runs one plug-in operation inside a plug-in host process and keeps its properties in step
 * between host, plug-in and monitors. The constructor builds an initialization task and its
 * continuation. The first resume starts the task, which picks the plug-in for the ProcessorId
 * property, runs the operation in a host of fitting architecture and removes it; the continuation
 * then marks the state Completed. The state is an int changed by Interlocked compare-and-swap, so
 * concurrent state calls settle on one transition. Property changes are applied under a
 * reader-writer lock and reach monitors one batch at a time through a serial executor.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Nordeno.PluginSystem.Agent.Contracts;
using Nordeno.PluginSystem.Client;
using Nordeno.PluginSystem.PluginHost;
using Nordeno.PluginSystem.PluginHost.Contracts;
using Nordeno.PluginSystem.Server;
using Nordeno.PluginSystem.Server.Contracts;
using IServiceCallback = Nordeno.PluginSystem.Agent.Contracts.IServiceCallback;
using AddOperationRequest = Nordeno.PluginSystem.PluginHost.Contracts.AddOperationRequest;
using UpdateOperationRequest = Nordeno.PluginSystem.PluginHost.Contracts.UpdateOperationRequest;

namespace Nordeno.PluginSystem.Agent
{
    /// <summary>
    /// Persistent entity for tracking operation execution.
    /// </summary>
    internal sealed class Operation : IDisposable
    {
        /// <summary>
        /// Encapsulates operation state.
        /// </summary>
        private struct State
        {
            /// <summary>
            /// These are the values stored in _state; they are int constants rather than an enum so
            /// that Interlocked.CompareExchange can swap them.
            /// </summary>
            public const int NotRunning = 0;
            public const int Initializing = 1;
            public const int Running = 2;
            public const int Suspended = 3;
            public const int Canceling = 4;
            public const int Completed = 5;
        }

        /// <summary>
        /// Describes the update origin.
        /// </summary>
        public enum UpdateOrigin
        {
            /// <summary>
            /// Plugin marks changes that came from the plug-in, which are not sent back to it;
            /// other origins are forwarded to the plug-in as well as to the monitors.
            /// </summary>
            Plugin,
            Host
        }

        /// <summary>
        /// Describes an execution environment.
        /// </summary>
        private sealed class ExecutionEnvironment : IDisposable
        {
            public PropertyCollection InitialProperties;
            public PluginDefinition Plugin;
            public ProcessorDefinition Processor;
            /// <summary>
            /// The host connection is the only member this class disposes, and nulling it
            /// afterwards makes a second Dispose do nothing.
            /// </summary>
            public PluginHostConnection PluginHost;
            public Guid OperationId;

            public void Dispose()
            {
                if (PluginHost != null)
                {
                    PluginHost.Dispose();
                    PluginHost = null;
                }
            }
        }

        /// <summary>
        /// Unique operation identifier.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        /// <summary>
        /// Operation state.
        /// </summary>
        private int _state;

        /// <summary>
        /// Properties lock.
        /// </summary>
        private ReaderWriterLockSlim _propertiesLock = new ReaderWriterLockSlim();
        
        /// <summary>
        /// Properties.
        /// </summary>
        private readonly IPropertyCollection _properties;

        /// <summary>
        /// Map of monitors.
        /// </summary>
        private readonly ConcurrentDictionary<IServiceCallback, OperationMonitor> _monitors = new ConcurrentDictionary<IServiceCallback, OperationMonitor>(new ReferenceComparer<IServiceCallback>());

        /// <summary>
        /// A serial task executor that notifies monitors of property changes.
        /// </summary>
        private SerialTaskExecutor _monitorNotifier = new SerialTaskExecutor();

        /// <summary>
        /// Operation execution task.
        /// </summary>
        private Task _initializationTask;

        /// <summary>
        /// Operation deinitialization task.
        /// </summary>
        private Task _deinitializationTask;

        /// <summary>
        /// Notifies the plug-in when the properties change.
        /// </summary>
        private Action<PropertyCollectionUpdater> _notifyPluginOnPropertiesChanged;

        /// <summary>
        /// Cancellation initiator.
        /// </summary>
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="Operation"/> class.
        /// </summary>
        /// <param name="properties">Initial operation properties.</param>
        public Operation(IPropertyCollection properties)
        {
            // The reference is stored as given. CreateTasks only builds the tasks, and nothing
            // runs until StartAsync or ResumeAsync is called.
            _properties = properties;
            CreateTasks();
        }

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        public void Dispose()
        {
            // Cancel waits for the continuation of a started operation, so the tasks have finished
            // before they are disposed below.
            Cancel();

            if (_deinitializationTask != null)
            {
                _deinitializationTask.Dispose();
                _deinitializationTask = null;
            }
            if (_initializationTask != null)
            {
                _initializationTask.Dispose();
                _initializationTask = null;
            }

            if (_cancel != null)
            {
                _cancel.Dispose();
                _cancel = null;
            }
            if (_monitorNotifier != null)
            {
                _monitorNotifier.Dispose();
                _monitorNotifier = null;
            }
            if (_propertiesLock != null)
            {
                _propertiesLock.Dispose();
                _propertiesLock = null;
            }
        }

        /// <summary>
        /// The operation identifier.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets a list of plug-ins supported by the server.
        /// </summary>
        private static IEnumerable<PluginDefinition> GetPlugins()
        {
            IEnumerable<Nordeno.PluginSystem.Server.Contracts.GetPluginsResponse.Plugin> plugins = null;

            // The server connection lives only for this one request; plugins is filled by the
            // callback inside DoRequest and read after the connection is closed.
            using (var client = new ServerConnection())
            {
                client.DoRequest(service => plugins = service.GetPlugins(new GetPluginsRequest()).Plugins);
            }

            // The projection is lazy and runs each time the result is enumerated; it only reads
            // the plugin list already taken from the response.
            return plugins.Select(p => new PluginDefinition(p.Properties));
        }

        /// <summary>
        /// Gets processor identifiers from a property collection.
        /// </summary>
        /// <param name="properties">The property collection.</param>
        private static IEnumerable<Guid> GetProcessorIds(IPropertyCollection properties)
        {
            object processorId;
            // Yields nothing when ProcessorId is absent and one Guid when it is present; a present
            // value that is not a Guid makes the cast throw during enumeration.
            if (((IDictionary<string, object>)properties).TryGetValue("ProcessorId", out processorId))
            {
                yield return (Guid)processorId;
            }
        }

        /// <summary>
        /// Initializes the execution environment.
        /// </summary>
        private void InitializeExecutionEnvironment()
        {
            // The using block disposes the host connection whether the run succeeds or throws.
            using (var ee = new ExecutionEnvironment())
            {
                // Initialize plug-in host.
                _propertiesLock.EnterReadLock();
                try
                {
                    // Takes a snapshot under the read lock, so the collection is not read while a
                    // writer is changing it.
                    ee.InitialProperties = (PropertyCollection) _properties.Clone();
                }
                finally
                {
                    _propertiesLock.ExitReadLock();
                }

                IEnumerable<Guid> processorIds = GetProcessorIds(ee.InitialProperties);
                // A missing ProcessorId yields zero ids and fails here; GetProcessorIds never
                // yields more than one, so Single below cannot throw.
                if (processorIds.Count() != 1)
                {
                    throw new InvalidOperationException("Single processor expected.");
                }

                var processorId = processorIds.Single();

                IEnumerable<PluginDefinition> plugins = GetPlugins();
                // If several plug-ins list a processor with that id, the first one returned by the
                // server wins.
                ee.Plugin = plugins.FirstOrDefault(p => p.Processors.Any(s => s.Id == processorId));
                if (ee.Plugin == null)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "No plug-in supporting processor {0} found.", processorId));
                }
                // First cannot fail here, because the plug-in was chosen on the same condition.
                ee.Processor = ee.Plugin.Processors.First(p => p.Id == processorId);

                ProcessorArchitecture pluginArchitecture = Utilities.GetPEImageProcessorArchitecture(ee.Plugin.EntryModule);
                // A plug-in that asks for a 32-bit host gets an x86 host; otherwise the host
                // architecture is derived from the PE header of the plug-in's entry module.
                ProcessorArchitecture hostArchitecture = ee.Plugin.Use32BitHost
                    ? ProcessorArchitecture.X86
                    : HostConfiguration.GetHostProcessorArchitecture(pluginArchitecture);

                ee.PluginHost = new PluginHostConnection(hostArchitecture);
                // Changes reported by the plug-in are tagged Plugin, so UpdateProperties does not
                // send them back to it.
                ee.PluginHost.OperationPropertiesChanged += updatedProperties => UpdateProperties(updatedProperties, UpdateOrigin.Plugin);
                ee.PluginHost.DoRequest(service => service.LoadPlugin(new LoadPluginRequest
                {
                    PluginId = ee.Plugin.Id,
                    EntryModulePath = ee.Plugin.EntryModule
                }));
                ee.PluginHost.DoRequest(service =>
                {
                    // The host returns its own id for the operation, and the update, execute and
                    // remove requests that follow use it instead of _id.
                    ee.OperationId = service.AddOperation(new AddOperationRequest
                    {
                        PluginId = ee.Plugin.Id,
                        ProcessorId = ee.Processor.Id,
                        Properties = ee.InitialProperties
                    }).OperationId;

                    Action<PropertyCollectionUpdater> notifyPluginOnPropertiesChanged = properties => service.UpdateOperation(new UpdateOperationRequest
                    {
                        OperationId = ee.OperationId,
                        Properties = properties
                    });

                    try
                    {
                        // The callback is published only while execution runs, so UpdateProperties
                        // can forward host-side changes to the plug-in during that time; the
                        // finally block clears it again.
                        _notifyPluginOnPropertiesChanged = notifyPluginOnPropertiesChanged;

                        // Execution starts asynchronously, so this thread can wait on the result
                        // and the cancellation token at the same time.
                        IAsyncResult asyncExecuteResult = service.BeginExecuteOperation(new ExecuteOperationRequest
                        {
                            OperationId = ee.OperationId
                        }, null, null);

                        // If cancellation is requested, cancel the operation and wait for the plug-in to stop.
                        int signaledWaitHandle = WaitHandle.WaitAny(new[] { _cancel.Token.WaitHandle, asyncExecuteResult.AsyncWaitHandle });
                        // Index 0 is the cancellation handle: the cancel request is passed to the
                        // plug-in, and EndExecuteOperation below still waits for the plug-in's own
                        // result.
                        if (signaledWaitHandle == 0)
                        {
                            service.UpdateOperation(new UpdateOperationRequest
                            {
                                OperationId = ee.OperationId,
                                Cancel = true
                            });
                        }

                        // Get plug-in result.
                        ExecuteOperationResponse response = service.EndExecuteOperation(asyncExecuteResult);
                        // A canceled response becomes an OperationCanceledException that keeps the
                        // plug-in's message when there is one; any other message becomes a plain
                        // Exception, and either one faults the initialization task.
                        if (response.Canceled)
                        {
                            // Operation was canceled.
                            if (String.IsNullOrEmpty(response.ErrorMessage))
                                throw new OperationCanceledException();
                            throw new OperationCanceledException(response.ErrorMessage);
                        }
                        if (!String.IsNullOrEmpty(response.ErrorMessage))
                        {
                            throw new Exception(response.ErrorMessage);
                        }
                    }
                    finally
                    {
                        _notifyPluginOnPropertiesChanged = null;
                        // Once the operation has been added, it is removed from the host whether
                        // it ends normally, is canceled or fails.
                        service.RemoveOperation(new RemoveOperationRequest
                        {
                            OperationId = ee.OperationId
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Deinitializes the execution environment once operation has been initialized.
        /// </summary>
        private void DeinitializeExecutionEnvironment(Task priorTask)
        {
            // Runs after initialization whatever its outcome, because the continuation has no
            // condition; NotifyUpdated then takes a faulted task's exception for ErrorMessage.
            _state = State.Completed;
            NotifyUpdated();
        }

        /// <summary>
        /// Creates operation tasks.
        /// </summary>
        private void CreateTasks()
        {
            // CancellationToken.None means the task itself is never canceled by the scheduler;
            // cancellation goes through _cancel inside the running code instead.
            _initializationTask = new Task(InitializeExecutionEnvironment, CancellationToken.None);
            // The continuation exists from the start, so Cancel and Dispose always have a single
            // task to check and wait on.
            _deinitializationTask = _initializationTask.ContinueWith(DeinitializeExecutionEnvironment, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Starts operation execution asynchronously.
        /// </summary>
        public void StartAsync()
        {
            // Starting is the first resume: NotRunning becomes Running and the initialization task
            // starts, and a call made while the operation is already Running does nothing.
            ResumeAsync();
        }

        /// <summary>
        /// Cancels operation execution synchronously.
        /// </summary>
        public void Cancel()
        {
            // Once the continuation has finished, there is nothing left to cancel or wait for.
            if (_deinitializationTask.IsCompleted)
                return;

            CancelAsync();

            try
            {
                // Blocks until the continuation has set Completed; a failure inside the
                // continuation is traced as a warning instead of being thrown.
                _deinitializationTask.Wait();
            }
            catch (AggregateException e)
            {
                var baseException = e.GetBaseException();
                Trace.TraceWarning("{0}: {1}", baseException.GetType(), baseException.Message);
            }
        }

        /// <summary>
        /// Cancels operation execution asynchronously.
        /// </summary>
        public void CancelAsync()
        {
            // Loops because the state can change between reading it and swapping it. For example,
            // a Suspended operation is first resumed to Running, and the next pass swaps Running
            // to Canceling and fires the token.
            while (!_cancel.IsCancellationRequested)
            {
                switch (_state)
                {
                    case State.Canceling:
                    case State.Completed:
                        return;

                    case State.NotRunning:
                    case State.Suspended:
                        ResumeAsync();
                        break;

                    case State.Running:
                        // Only the caller whose swap from Running to Canceling succeeds fires the
                        // token and notifies; a caller that loses the race reads the state again.
                        if (Interlocked.CompareExchange(ref _state, State.Canceling, State.Running) == State.Running)
                        {
                            _cancel.Cancel();

                            NotifyUpdated();
                            return;
                        }
                        break;

                    default:
                        // Initializing, and any value not listed, cannot be canceled.
                        throw new InvalidOperationException("Operation cannot be canceled.");
                }
            }
        }

        /// <summary>
        /// Suspends operation execution asynchronously.
        /// </summary>
        public void SuspendAsync()
        {
            // Only Running is swapped to Suspended; NotRunning and Suspended are accepted without
            // change, so suspending before start or suspending twice is not an error.
            int priorState = Interlocked.CompareExchange(ref _state, State.Suspended, State.Running);

            switch (priorState)
            {
                case State.NotRunning:
                case State.Running:
                case State.Suspended:
                    break;

                default:
                    throw new InvalidOperationException("Operation cannot be suspended.");
            }

            // Monitors are notified unless the operation was already suspended; for NotRunning
            // this publishes Suspended as true.
            if (priorState != State.Suspended)
            {
                NotifyUpdated();
            }
        }

        /// <summary>
        /// Resumes operation execution asynchronously.
        /// </summary>
        public void ResumeAsync()
        {
            // Each pass tries the two allowed starting states in turn; any other state that is not
            // Running, such as Canceling or Completed, throws.
            while (_state != State.Running)
            {
                if (Interlocked.CompareExchange(ref _state, State.Running, State.NotRunning) == State.NotRunning)
                {
                    // Only the caller whose swap from NotRunning succeeds starts the task, so
                    // concurrent callers cannot start it twice.
                    _initializationTask.Start(TaskScheduler.Default);
                    NotifyUpdated();
                    return;
                }

                if (Interlocked.CompareExchange(ref _state, State.Running, State.Suspended) == State.Suspended)
                {
                    NotifyUpdated();
                    return;
                }

                throw new InvalidOperationException("Operation cannot be resumed.");
            }
        }

        /// <summary>
        /// Notifies monitors that the operation has been updated.
        /// </summary>
        private void NotifyUpdated()
        {
            // Read before the lock is taken; a fault in the initialization task is reported first,
            // and otherwise any fault in the continuation.
            AggregateException error = _initializationTask.Exception ?? _deinitializationTask.Exception;

            // The write lock covers building the four flags and applying them, so they cannot
            // interleave with a concurrent UpdateProperties.
            _propertiesLock.EnterWriteLock();

            try
            {
                var request = new OperationUpdatedRequest
                {
                    Properties = new PropertyCollectionUpdater(_properties)
                };

                if (_cancel.IsCancellationRequested)
                {
                    request.Properties["Canceled"] = true;
                }
                else
                {
                    request.Properties.Remove("Canceled");
                }

                // NotRunning counts as suspended, so an operation that was never started shows
                // Suspended as true.
                if (_state == State.NotRunning || _state == State.Suspended)
                {
                    request.Properties["Suspended"] = true;
                }
                else
                {
                    request.Properties.Remove("Suspended");
                }

                if (error != null)
                {
                    // Only the innermost exception's message is published.
                    request.Properties["ErrorMessage"] = error.GetBaseException().Message;
                }
                else
                {
                    request.Properties.Remove("ErrorMessage");
                }

                if (_state == State.Completed)
                {
                    request.Properties["Completed"] = true;
                }
                else
                {
                    request.Properties.Remove("Completed");
                }

                // Monitors are told only when ApplyTo returns true, and the notification runs
                // later on the serial executor, outside this lock, in scheduling order.
                if (request.Properties.ApplyTo(_properties))
                {
                    _monitorNotifier.ScheduleAction(() => NotifyUpdated(request));
                }
            }
            finally
            {
                _propertiesLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Notifies monitors that the operation has been updated.
        /// </summary>
        /// <param name="request">Operation update request.</param>
        private bool NotifyUpdated(OperationUpdatedRequest request)
        {
            // The agent's own id, not the host's operation id, identifies the operation to
            // monitors.
            request.OperationId = _id;
            bool handled = false;
            // Monitors are called in parallel, and the result is true if any of them reports
            // Handled.
            _monitors.AsParallel().ForAll(m =>
            {
                try
                {
                    OperationUpdatedResponse response = m.Key.OperationUpdated(request);

                    if (response.Handled)
                        handled = true;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to notify monitor: {0}: {1}", ex.GetBaseException().GetType().Name, ex.GetBaseException().Message);

                    // Communication, timeout and disposed-object errors are only traced, so one
                    // failing monitor does not stop the others; any other exception is rethrown.
                    if (ex is CommunicationException || ex is TimeoutException || ex is ObjectDisposedException)
                        return;

                    throw;
                }
            });
            return handled;
        }

        /// <summary>
        /// Updates operation properties.
        /// </summary>
        /// <param name="propertiesUpdater">Property collection updater.</param>
        /// <param name="updateOrigin">Plugin or host.</param>
        public void UpdateProperties(PropertyCollectionUpdater propertiesUpdater, UpdateOrigin updateOrigin)
        {
            _propertiesLock.EnterWriteLock();

            try
            {
                // Nothing is scheduled when ApplyTo returns false.
                if (propertiesUpdater.ApplyTo(_properties))
                {
                    var operationUpdatedRequest = new OperationUpdatedRequest
                    {
                        Properties = propertiesUpdater
                    };
                    // Forwarding and monitor notification run on the serial executor; since
                    // scheduling happens under the write lock, they follow the order in which the
                    // updates were applied.
                    _monitorNotifier.ScheduleAction(() =>
                    {
                        if (updateOrigin != UpdateOrigin.Plugin)
                        {
                            // The field is copied to a local because execution can clear it at any
                            // moment; when no operation is executing, the plug-in is not told.
                            var notifyPlugin = _notifyPluginOnPropertiesChanged;
                            if (notifyPlugin != null) notifyPlugin(propertiesUpdater);
                        }

                        NotifyUpdated(operationUpdatedRequest);
                    });
                }
            }
            finally
            {
                _propertiesLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets a copy of operation properties.
        /// </summary>
        public IPropertyCollection GetPropertiesCopy()
        {
            _propertiesLock.EnterReadLock();
            try
            {
                // Callers get a clone taken under the read lock, so they can read it later without
                // holding the lock.
                return (IPropertyCollection) _properties.Clone();
            }
            finally
            {
                _propertiesLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Adds a monitor.
        /// </summary>
        /// <param name="channel">Monitor callback channel.</param>
        public void AddMonitor(IServiceCallback channel)
        {
            // Callbacks are keyed by reference, and adding the same channel twice keeps the first
            // entry.
            _monitors.TryAdd(channel, new OperationMonitor());
        }

        /// <summary>
        /// Removes a monitor.
        /// </summary>
        /// <param name="channel">Monitor callback channel.</param>
        public void RemoveMonitor(IServiceCallback channel)
        {
            OperationMonitor monitor;
            // Removing a channel that was never added does nothing.
            _monitors.TryRemove(channel, out monitor);
        }

        /// <summary>
        /// True if there are monitors.
        /// </summary>
        public bool HasMonitors
        {
            get { return _monitors.Any(); }
        }
    }
}
