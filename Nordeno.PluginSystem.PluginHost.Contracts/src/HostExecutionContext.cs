using System;
using System.Collections.Generic;

namespace Nordeno.PluginSystem.PluginHost
{
    /// <summary>
    /// Represents a plugin host execution context
    /// </summary>
    public class HostExecutionContext
    {
        /// <summary>
        /// Initializes new instance of the HostExecutionContext class
        /// </summary>
        public HostExecutionContext()
        {
            this.CultureName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the host identifier
        /// </summary>
        public string HostId { get; set; }

        /// <summary>
        /// Gets or sets the host culture name
        /// </summary>
        public string CultureName { get; set; }

        /// <summary>
        /// Creates an execution context from the command line arguments
        /// </summary>
        public static HostExecutionContext FromArguments(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            var context = new HostExecutionContext();
            for (var i = 0; i < args.Length; i++)
            {
                if (CommandLineUtilities.MatchParameter(args[i], "culture"))
                {
                    context.CultureName = args[++i];
                }
                else if (CommandLineUtilities.MatchParameter(args[i], "host"))
                {
                    context.HostId = args[++i];
                }
                else
                {
                    CommandLineUtilities.ThrowBadParameter(args[i]);
                }
            }

            return context;
        }

        /// <summary>
        /// Converts this context to array of the execution arguments
        /// </summary>
        public string[] ToArguments()
        {
            var arguments = new List<string>();

            arguments.Add("-host");
            arguments.Add(this.HostId);

            if (!string.IsNullOrEmpty(this.CultureName))
            {
                arguments.Add("-culture");
                arguments.Add(this.CultureName);
            }

            return arguments.ToArray();
        }

        /// <summary>
        /// Converts this context to the execution arguments string
        /// </summary>
        public override string ToString()
        {
            return CommandLineUtilities.Compose(ToArguments());
        }
    }
}
