using System;
using System.IO;
using System.Linq;
using System.Threading;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Plugin;
using SimulationCLR;

namespace SimulationPlugin.Utilities
{
    /// <summary>
    /// Exchanges the scene database with the host application.
    /// </summary>
    public static class DataBaseUtil
    {
        /// <summary>
        /// Gives the engine's context what the operation knows of the host application: its window.
        /// </summary>
        public static void FillMagicsContent(IProcessContext processContext, ref MagicsContext magicsContext)
        {
            if (magicsContext.Hwnd == IntPtr.Zero)
                magicsContext.Hwnd = OperationContext.GetOwnerWindowHandle(processContext);
        }

        /// <summary>
        /// Has the host application take in a result file (ApplyOutput) and waits for its answer
        /// (AppliedOutput).
        /// </summary>
        /// <returns>The path of the file as the host application has it.</returns>
        public static string CommitChangeToMagics(IProcessContext processContext, string path)
        {
            using (var applied = new ManualResetEvent(false))
            {
                EventHandler<PropertiesChangedEventArgs> onChanged = (sender, e) =>
                {
                    if (e.PropertiesPaths.Contains("AppliedOutput"))
                        applied.Set();
                };
                processContext.PropertiesChanged += onChanged;
                try
                {
                    using (var updater = processContext.UpdateProperties())
                    {
                        updater.Target["ApplyOutput"] = new PropertyCollection
                        {
                            { "Format", KnownDataFormats.Amx },
                            { "Storage", KnownStorageTypes.FileSystem },
                            { "Directory", Path.GetDirectoryName(path) }
                        };
                        updater.Commit();
                    }

                    if (WaitHandle.WaitAny(new[] { applied, processContext.CancelationToken.WaitHandle }) != 0)
                        throw new OperationCanceledException();
                }
                finally
                {
                    processContext.PropertiesChanged -= onChanged;
                }

                using (var reader = processContext.ReadProperties())
                    return Path.Combine((string)((IPropertyCollection)reader.Target["AppliedOutput"])["Directory"], Path.GetFileName(path));
            }
        }
    }
}
