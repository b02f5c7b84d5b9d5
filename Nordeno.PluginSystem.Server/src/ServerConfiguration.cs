using System.Collections.Generic;
using System.Diagnostics;

namespace Nordeno.PluginSystem.Server
{
    /// <summary>
    /// Provides server configuration.
    /// </summary>
    public abstract class ServerConfiguration
    {
        /// <summary>
        /// Gets the plug-ins which are in need of registration.
        /// </summary>
        /// <returns>
        /// Registration cards describing plug-ins which are in need of registration.
        /// </returns>
        public virtual IEnumerable<PluginRegistrationCard> GetPluginsPendingRegistration()
        {
            yield break;
        }

        /// <summary>
        /// Gets the installation directory.
        /// </summary>
        public abstract string InstallationDirectory { get; }
        
        /// <summary>
        /// Gets the storage backend.
        /// </summary>
        public abstract IStorage Storage { get; }

        /// <summary>
        /// Appends an informational message to the application log.
        /// </summary>
        /// <param name="format">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        /// <param name="args">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        public virtual void LogInformation(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }

        /// <summary>
        /// Appends a warning to the application log.
        /// </summary>
        /// <param name="format">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        /// <param name="args">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        public virtual void LogWarning(string format, params object[] args)
        {
            Trace.TraceWarning(format, args);
        }

        /// <summary>
        /// Records an error in the application log.
        /// </summary>
        /// <param name="format">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        /// <param name="args">
        /// Same as <see cref="string.Format(string,object[])"/>
        /// </param>
        public virtual void LogError(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }
    }
}
