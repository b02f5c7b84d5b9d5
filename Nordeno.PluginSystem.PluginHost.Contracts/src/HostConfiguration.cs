using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Nordeno.PluginSystem.PluginHost
{
    /// <summary>
    /// Contains plugin host configuration helper methods
    /// </summary>
    public static class HostConfiguration
    {
        /// <summary>
        /// Gets the host process architecture
        /// </summary>
        public static ProcessorArchitecture GetHostProcessorArchitecture(ProcessorArchitecture pluginProcessorArchitecture)
        {
            if (pluginProcessorArchitecture == ProcessorArchitecture.MSIL ||
                pluginProcessorArchitecture == Utilities.OSProcessorArchitecture)
            {
                return ProcessorArchitecture.MSIL;
            }
            else if (pluginProcessorArchitecture == ProcessorArchitecture.X86)
            {
                return ProcessorArchitecture.X86;
            }
            else
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        "{0} processor architecture is unsupported.",
                        pluginProcessorArchitecture));
            }
        }

        /// <summary>
        /// Gets the host executable path
        /// </summary>
        public static string GetHostPath(ProcessorArchitecture hostProcessorArchitecture)
        {
            switch (hostProcessorArchitecture)
            {
                case ProcessorArchitecture.MSIL:
                    return Path.Combine(Utilities.GetThisAssemblyDirectory(), "PluginHost.exe");
                case ProcessorArchitecture.X86:
                    return Path.Combine(Utilities.GetThisAssemblyDirectory(), "PluginHost32.exe");
                default:
                    throw new NotSupportedException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            "{0} processor architecture is unsupported.",
                            hostProcessorArchitecture));
            }
        }

        /// <summary>
        /// Creates a host ready event name for the specified host identifier
        /// </summary>
        public static string GetReadyEventName(string hostId)
        {
            return "PluginHostReadyEvent" + hostId;
        }

        /// <summary>
        /// Creates a host stop event name for the specified host identifier
        /// </summary>
        public static string GetStopEventName(string hostId)
        {
            return "PluginHostStopEvent" + hostId;
        }
    }
}
