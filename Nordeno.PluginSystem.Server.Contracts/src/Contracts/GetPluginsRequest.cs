using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Nordeno.PluginSystem.Server.Contracts 
{
    /// <summary>
    /// Represents the request to get registered plugins.
    /// </summary>
    [DataContract]
    public sealed class GetPluginsRequest
    {
        /// <summary>
        /// Gets or sets the unique IDs of registered plugins to get.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public IList<Guid> PluginIds { get; set; }
    }
}
