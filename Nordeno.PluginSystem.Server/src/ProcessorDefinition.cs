using System;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Describes the contents of a processor.
    /// </summary>
    public sealed class ProcessorDefinition
    {
        public ProcessorDefinition(IPropertyCollection properties)
        {
            Properties = properties;
        }

        /// <summary>
        /// Gets the processor identifier.
        /// </summary>
        /// <remarks>
        /// The processor identifier uniquely identifies the processor.
        /// </remarks>
        public Guid Id
        {
            get { return (Guid)Properties["Id"]; }
        }

        /// <summary>
        /// Gets the processor name.
        /// </summary>
        public string Name
        {
            get { return (string)Properties["Name"]; }
        }

        /// <summary>
        /// Gets the processor category.
        /// </summary>
        public Guid Category
        {
            get { return (Guid)Properties["Category"]; }
        }

        /// <summary>
        /// Gets the source properties.
        /// </summary>
        public IPropertyCollection Properties
        {
            get; private set;
        }

        /// <summary>
        /// Ensures that the processor definition is valid.
        /// </summary>
        public void Validate()
        {
            if (Id == Guid.Empty)
            {
                throw new Exception("Invalid processor identifier.");
            }

            if (String.IsNullOrWhiteSpace(Name))
            {
                throw new Exception("Invalid processor name.");
            }

            if (Category == Guid.Empty)
            {
                throw new Exception("Invalid processor category.");
            }
        }
    }
}
