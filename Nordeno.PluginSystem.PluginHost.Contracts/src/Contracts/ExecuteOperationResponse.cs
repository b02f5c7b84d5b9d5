using System.Runtime.Serialization;

namespace Nordeno.PluginSystem.PluginHost.Contracts
{
    /// <summary>
    /// Represents the result of asynchronous operation execution
    /// </summary>
    [DataContract]
    public sealed class ExecuteOperationResponse
    {
        /// <summary>
        /// Gets or sets a value indicating whether the operation was cancelled
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Canceled { get; set; }

        /// <summary>
        /// Gets or sets operation execution error message
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ErrorMessage { get; set; }
    }
}
