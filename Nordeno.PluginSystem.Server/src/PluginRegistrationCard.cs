using System;
using System.Xml.Serialization;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Registration card for a previously plug-in, which can be used 
    /// for installing a plug-in system with the default configuration.
    /// </summary>
    public sealed class PluginRegistrationCard
    {
        public PluginRegistrationCard()
        {
        }

        /// <summary>
        /// Gets the identifier of the plug-in to which this card applies.
        /// </summary>
        public Guid PluginId { get; set; }

        /// <summary>
        /// Gets the path to the XML file containing the plug-in definition.
        /// </summary>
        public string PluginDefinitionPath { get; set; }
    }
}
