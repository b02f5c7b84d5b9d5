using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Describes the contents of a plug-in.
    /// </summary>
    public sealed class PluginDefinition
    {
        public PluginDefinition(IPropertyCollection properties)
        {
            Properties = properties;
        }

        /// <summary>
        /// Gets the plug-in identifier.
        /// </summary>
        /// <remarks>
        /// The plug-in identifier uniquely identifies the plug-in.
        /// </remarks>
        public Guid Id
        {
            get { return (Guid)Properties["Id"]; }
        }

        /// <summary>
        /// Gets the plug-in name.
        /// </summary>
        public string Name
        {
            get { return (string)Properties["Name"]; }
        }

        /// <summary>
        /// Gets the plug-in provider.
        /// </summary>
        /// <remarks>
        /// The plug-in provider should be applications unique address, 
        /// and is used to separate different solutions which
        /// use the plug-in system, but also to isolate versions.
        /// </remarks>
        public string Provider
        {
            get { return (string)Properties["Provider"]; }
        }

        /// <summary>
        /// Gets the name of the entry module, which provides
        /// the implementation of the processors in this plug-in (e.g. the file .NET assembly file).
        /// </summary>
        public string EntryModule
        {
            get { return (string) Properties["EntryModule"]; }
        }

        /// <summary>
        /// Gets a value that specified whether processors in the plug-in should be hosted
        /// in 32 bit applications (on 32 or 64 bit systems).
        /// </summary>
        public bool Use32BitHost
        {
            get
            {
                object value;
                return Properties.TryGetValue("Use32BitHost", out value) && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the processors included in this plug-in.
        /// </summary>
        public IEnumerable<ProcessorDefinition> Processors
        {
            get
            {
                IPropertyCollection processors = (IPropertyCollection)Properties["Processors"];
                return processors.Values.Select(v => new ProcessorDefinition((IPropertyCollection)v));
            }
        }

        /// <summary>
        /// Gets the source properties.
        /// </summary>
        public IPropertyCollection Properties
        {
            get; private set;
        }

        /// <summary>
        /// Ensures that the plug-in definition is valid.
        /// </summary>
        public void Validate()
        {
            if (Id == Guid.Empty)
            {
                throw new Exception("Invalid plug-in identifier.");
            }

            if (String.IsNullOrWhiteSpace(Name))
            {
                throw new Exception("Invalid plug-in name.");
            }

            if (String.IsNullOrWhiteSpace(Provider))
            {
                throw new Exception("Invalid plug-in provider.");
            }

            if (String.IsNullOrWhiteSpace(EntryModule))
            {
                throw new Exception("Invalid entry module.");
            }

            if (Processors == null || !Processors.Any())
            {
                throw new Exception("No processors defined.");
            }
        }

        /// <summary>
        /// Creates a <see cref="PluginDefinition"/> by importing it from
        /// the specified file.
        /// </summary>
        /// <param name="path">
        /// The file path.
        /// </param>
        public static PluginDefinition LoadFromFile(string path)
        {
            var properties = XmlSerialization.LoadObjectFromXmlFile<PropertyCollection>(path, "Plugin");
            return new PluginDefinition(properties);
        }
        
        /// <summary>
        /// Saves the <see cref="PluginDefinition"/> to a file.
        /// </summary>
        public void SaveToFile(string path)
        {
            XmlSerialization.SaveObjectToXmlFile(path, Properties, "Plugin");
        }
    }
}
