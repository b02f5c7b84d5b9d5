using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Nordeno.PluginSystem.Agent.Contracts;
using Nordeno.PluginSystem.PluginHost.Contracts;
using Nordeno.PluginSystem.Server.Contracts;
using FaultReason = System.ServiceModel.FaultReason;

namespace Nordeno.PluginSystem.Agent
{
    /// <summary>
    /// Schedules operations and owns existing operation instances.
    /// </summary>
    internal sealed class OperationScheduler : IDisposable
    {
        /// <summary>
        /// Existing operations by identifier.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Operation> _operations = new ConcurrentDictionary<Guid, Operation>();

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        public void Dispose()
        {
            foreach (var operation in _operations)
            {
                operation.Value.Dispose();
            }
        }

        /// <summary>
        /// Gets an existing operation by identifier.
        /// </summary>
        /// <param name="operationId">Operation identifier.</param>
        public Operation GetOperation(Guid operationId)
        {
            Operation operation;
            if (!_operations.TryGetValue(operationId, out operation))
            {
                throw new OperationNotFoundException("No such operation.");
            }

            return operation;
        }

        /// <summary>
        /// Creates a new operation.
        /// </summary>
        /// <param name="properties">Operation properties.</param>
        public Operation AddOperation(IPropertyCollection properties)
        {
            var operation = new Operation(properties);
            if (!_operations.TryAdd(operation.Id, operation))
            {
                throw new InvalidOperationException("Cannot create operation."); // Shouldn't happen.
            }

            return operation;
        }

        /// <summary>
        /// Opens an existing operation.
        /// </summary>
        /// <param name="operationId">Operation identifier.</param>
        public Operation OpenOperation(Guid operationId)
        {
            return GetOperation(operationId);
        }

        /// <summary>
        /// Gets and removes an existing operation.
        /// </summary>
        /// <param name="operationId">Operation identifier.</param>
        public Operation RemoveOperation(Guid operationId)
        {
            Operation operation;
            if (!_operations.TryRemove(operationId, out operation))
            {
                throw new OperationNotFoundException("No such operation.");
            }

            return operation;
        }

        /// <summary>
        /// Gets existing operations.
        /// </summary>
        public IEnumerable<Operation> Operations
        {
            get { return _operations.Values; }
        }
    }
}
