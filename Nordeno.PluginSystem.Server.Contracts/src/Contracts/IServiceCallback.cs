using System.ServiceModel;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the contract for one-way (asynchronous) callbacks to the <see cref="IService"/> implementations.
    /// </summary>
    public interface IServiceCallback
    {
        /// <summary>
        /// Notifies that a plugin has added.
        /// </summary>
        /// <param name="dto">The notify request.</param>
        [OperationContract(IsOneWay = true)]
        void PluginAdded(PluginAddedCallbackDto dto);

        /// <summary>
        /// Notifies that plugin properties has changed.
        /// </summary>
        /// <param name="dto">The notify request.</param>
        [OperationContract(IsOneWay = true)]
        void PluginPropertyChanged(PluginPropertiesChangedCallbackDto dto);

        /// <summary>
        /// Notifies that a plugin has removed.
        /// </summary>
        /// <param name="dto">The notify request.</param>
        [OperationContract(IsOneWay = true)]
        void PluginRemoved(PluginRemovedCallbackDto dto);
    }
}
