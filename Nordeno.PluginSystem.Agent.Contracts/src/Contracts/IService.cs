using System.ServiceModel;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    [ServiceContract (       Namespace = "http://www.nordeno.example/PluginSystem/AgentService",
                             CallbackContract = typeof (IServiceCallback))]
    public interface IService
    {
        //--------------------------------------------------------------------------------------------
        // Implementation Notes:
        //  1. The implementation of these operations must /not/ throw any exception that is not also
        // a faults supported by WCF.
        //  2. If an operation fails an exception must be thrown of kind <seealso cref="ServiceFault"/> 
        // or its derived classes. 
        //  3. For best practices when throwing faults see 
        // http://msdn.microsoft.com/en-us/library/ms751453.aspx
        //--------------------------------------------------------------------------------------------

        #region

        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Adds an operation to the agent.
        /// </summary> 
        ///
        /// <example>
        ///     The code below shows the request to add an operation to the agent.
        /// 
        ///     <code>
        /// 
        /// IPropertyCollection operationProxy = new PropertyCollection ();
        /// IService channel = GetChannel ();
        /// AddOperationRequest request = new AddOperationRequest ();
        /// 
        /// request.Properties = operationProxy;
        /// 
        /// AddOperationResponse response = channel.AddOperation (request);
        ///     </code>
        /// 
        /// </example>
        ///
        /// <param name="request">
        /// A request to add a new operation.
        /// </param> 
        ///
        /// <returns>
        /// Returns the response from the service.
        /// </returns> 
        ///
        /// <exception cref="ServiceFault">
        ///     Thrown when any error occurs in the service while attempting to service the request.
        /// </exception> 
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        [FaultContract (typeof (ServiceFault), Action = ServiceFault.Action)]
        AddOperationResponse AddOperation (AddOperationRequest request);


        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Opens an operation created by an add-in so that a plug-in inside the agent can display
        /// the status of the command to the user.
        /// </summary> 
        ///
        /// <example>
        ///     The code below shows the request to open an operation using the RPC service.
        /// 
        ///     <code>
        /// 
        /// IService channel = GetChannel ();
        /// OpenOperationRequest request = new OpenOperationRequest ();
        /// 
        /// request.OperationId = Guid.NewGuid ();
        /// 
        /// channel.OpenOperation (request);
        ///     </code>
        /// 
        /// </example>
        ///
        /// <param name="request">
        /// A request to open an operation created in the service.
        /// </param> 
        ///
        /// <returns>
        /// Returns the response from the service.
        /// </returns> 
        ///
        /// <exception cref="OperationNotFoundFault">
        ///     Thrown when the request is to open an operation that does not exists. 
        /// </exception> 
        ///
        /// <exception cref="ServiceFault">
        ///     Thrown when any error occurs in the service while attempting to service the request.
        /// </exception> 
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        [FaultContract (typeof (ServiceFault), Action = ServiceFault.Action)]
        [FaultContract (typeof (OperationNotFoundFault), Action = OperationNotFoundFault.Action)]
        OpenOperationResponse OpenOperation (OpenOperationRequest request);

        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Updates an internal state of a property collection to reflect its new values.
        /// </summary> 
        ///
        /// <example>
        ///     The code below shows the request to update an operation in the agent.
        /// 
        ///     <code>
        /// IService channel = GetChannel ();
        /// UpdateOperationRequest request = new UpdateOperationRequest ();
        /// request.OperationId = Guid.NewGuid ();
        /// request.Properties = updater;
        /// 
        /// channel.UpdateOperation (request);
        ///     </code>
        /// 
        /// </example>
        ///
        /// <param name="request">
        /// A request to update an operation.
        /// </param> 
        ///
        /// <returns>
        /// Returns the response from the service.
        /// </returns> 
        ///
        /// <exception cref="OperationNotFoundFault">
        ///     Thrown when the request is to update an operation that does not exists. 
        /// </exception> 
        ///
        /// <exception cref="ServiceFault">
        ///     Thrown when any error occurs in the service while attempting to service the request.
        /// </exception> 
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        [FaultContract (typeof (OperationNotFoundFault),    Action = OperationNotFoundFault.Action)]
        [FaultContract (typeof (ServiceFault),              Action = ServiceFault.Action)]
        UpdateOperationResponse UpdateOperation (UpdateOperationRequest request);


        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets existing operations.
        /// </summary> 
        ///
        /// <example>
        ///     The code below shows the request to obtain information about operations using
        ///     the RPC service.
        /// 
        ///     <code>
        /// IService channel = GetChannel ();
        /// GetOperationsRequest request = new GetOperationsRequest ();
        ///
        /// request.OperationIds = new List&lt;Guid&gt; { Guid.NewGuid () };
        /// 
        /// channel.GetOperations (request);
        ///     </code>
        /// 
        /// </example>
        ///
        /// <param name="request">
        /// A request to obtain the the operations created in the service.
        /// </param> 
        ///
        /// <returns>
        /// Returns the response from the service.
        /// </returns> 
        ///
        /// <exception cref="ServiceFault">
        ///     Thrown when any error occurs in the service while attempting to service the request.
        /// </exception> 
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        [FaultContract (typeof (ServiceFault), Action = ServiceFault.Action)]
        GetOperationsResponse GetOperations (GetOperationsRequest request);


        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Stops the agent.
        /// </summary> 
        ///
        /// <example>
        ///     The code below shows the request to stop the agent.
        /// 
        ///     <code>
        /// IService channel = GetChannel ();
        /// StopRequest request = new StopRequest ();
        /// 
        /// channel.Stop (request);
        ///     </code>
        /// 
        /// </example>
        ///
        /// <param name="request">
        /// A request to stop the service. 
        /// </param> 
        ///
        /// <returns>
        /// Returns the response from the service.
        /// </returns> 
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        StopResponse Stop (StopRequest request);
        #endregion
    }
}
