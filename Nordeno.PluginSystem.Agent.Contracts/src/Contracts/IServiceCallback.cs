using System.ServiceModel;

namespace Nordeno.PluginSystem.Agent.Contracts
{
    /// <summary>
    /// The interface that is supposed to be implemented by the client (host application) to receive
    /// service notifications.
    /// </summary>
    public interface IServiceCallback
    {
        #region Public Methods
        ///-------------------------------------------------------------------------------------------
        /// <summary>
        /// Invoked by the service when an operation is updated.
        /// </summary>
        ///
        /// <param name="request">
        /// A request to operation updated notification.
        /// </param>
        /// 
        /// <returns>
        /// Returns the response to the operation updated notification.
        /// </returns>
        ///-------------------------------------------------------------------------------------------

        [OperationContract]
        OperationUpdatedResponse OperationUpdated (OperationUpdatedRequest request);

        #endregion
    }
}
