using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using Nordeno.PluginSystem.PluginHost;
using Nordeno.PluginSystem.PluginHost.Contracts;

namespace Nordeno.PluginSystem.Agent
{
    /// <summary>
    /// Manages a connection to a plug-in host.
    /// </summary>
    internal sealed class PluginHostConnection : IDisposable, IServiceCallback
    {
        /// <summary>
        /// Synchronizes access to state.
        /// </summary>
        private readonly ReaderWriterLockSlim _stateLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Host processor architecture.
        /// </summary>
        private readonly ProcessorArchitecture _processorArchitecture;

        /// <summary>
        /// Plug-in host process.
        /// </summary>
        private PluginHostProcess _hostProcess;

        /// <summary>
        /// Plug-in host communication channel.
        /// </summary>
        private DuplexServiceChannel<IService, IServiceCallback> _hostChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginHostConnection"/> class.
        /// </summary>
        public PluginHostConnection(ProcessorArchitecture processorArchitecture)
        {
            _processorArchitecture = processorArchitecture;
        }

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        public void Dispose()
        {
            StopHost();
        }

        /// <summary>
        /// Closes the communication channel between the plug-in host and the agent, and stops the host process.
        /// </summary>
        private void StopHost()
        {
            // Close the channel.
            if (_hostChannel != null)
            {
                try
                {
                    _hostChannel.Dispose();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("{0}: {1}", ex.GetBaseException().GetType().Name, ex.GetBaseException().Message);
                }
                finally
                {
                    _hostChannel = null;
                }
            }

            // Stop the host.
            if (_hostProcess != null)
            {
                try
                {
                    _hostProcess.Dispose();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("{0}: {1}", ex.GetBaseException().GetType().Name, ex.GetBaseException().Message);
                }
                finally
                {
                    _hostProcess = null;
                }
            }
        }

        /// <summary>
        /// Starts the plug-in host process.
        /// </summary>
        private IService StartHost()
        {
            DuplexServiceChannel<IService, IServiceCallback> hostChannel = _hostChannel;
            if (hostChannel == null || hostChannel.State == CommunicationState.Faulted)
            {
                _stateLock.EnterWriteLock();
                try
                {
                    if (_hostChannel == null || _hostChannel.State == CommunicationState.Faulted)
                    {
                        StopHost();

                        _hostProcess = new PluginHostProcess(_processorArchitecture);
                        _hostProcess.Start();

                        hostChannel = PluginHost.ServiceConfiguration.CreateChannel(_hostProcess.HostId, this);

                        _hostChannel = hostChannel;
                    }

                    hostChannel = _hostChannel;
                }
                finally
                {
                    _stateLock.ExitWriteLock();
                }
            }

            return hostChannel.Service;
        }

        /// <summary>
        /// Performs a request to an operation.
        /// </summary>
        /// <param name="action">The request.</param>
        public void DoRequest(Action<IService> action)
        {
            IService hostService = StartHost();
            _stateLock.EnterReadLock();
            try
            {
                action(hostService);
            }
            catch (FaultException<OperationCanceledFault> hostFault)
            {
                throw new OperationCanceledException(hostFault.Message, hostFault);
            }
            catch (FaultException<OperationNotFoundFault> hostFault)
            {
                throw new OperationNotFoundException(hostFault.Message, hostFault);
            }
            finally
            {
                _stateLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Raised when operation properties change.
        /// </summary>
        public event Action<PropertyCollectionUpdater> OperationPropertiesChanged;

        /// <summary>
        /// Handles operation properties notification.
        /// </summary>
        /// <param name="request">Callback request.</param>
        OperationPropertiesChangedResponse IServiceCallback.OperationPropertiesChanged(OperationPropertiesChangedRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            Action<PropertyCollectionUpdater> handler = OperationPropertiesChanged;
            if (handler != null) handler(request.Properties);
            return new OperationPropertiesChangedResponse();
        }
    }
}
