using System;
using System.ServiceModel;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Defines a service operation
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IServiceCallback))]
    public interface IService
    {
        /// <summary>
        /// Loads a plugin into the host process
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        LoadPluginResponse LoadPlugin(LoadPluginRequest request);

        /// <summary>
        /// Unloads a plugin from the host process
        /// </summary>
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        [OperationContract]
        UnloadPluginResponse UnloadPlugin(UnloadPluginRequest request);

        /// <summary>
        /// Creates a new operation
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        AddOperationResponse AddOperation(AddOperationRequest request);

        /// <summary>
        /// Executes an operation
        /// </summary>
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        [FaultContract(typeof(OperationNotFoundFault), Action = OperationNotFoundFault.Action)]
        [FaultContract(typeof(OperationCanceledFault), Action = OperationCanceledFault.Action)]
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginExecuteOperation(ExecuteOperationRequest request, AsyncCallback asyncCallback, object asyncState);

        /// <summary>
        /// Executes an operation
        /// </summary>
        ExecuteOperationResponse EndExecuteOperation(IAsyncResult asyncResult);

        /// <summary>
        /// Removes an operation for good
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        [FaultContract(typeof(OperationNotFoundFault), Action = OperationNotFoundFault.Action)]
        RemoveOperationResponse RemoveOperation(RemoveOperationRequest request);

        /// <summary>
        /// Updates an operation with the new properties and/or notifies about the cancelation request
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFault), Action = ServiceFault.Action)]
        [FaultContract(typeof(OperationNotFoundFault), Action = OperationNotFoundFault.Action)]
        UpdateOperationResponse UpdateOperation(UpdateOperationRequest request);
    }
}
