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
        /// (AppliedOutput). The host takes in the newest file of the folder it is given, so the
        /// result goes alone into a folder of its own, which is removed afterwards.
        /// </summary>
        /// <returns>The path of the file as the host application has it.</returns>
        public static string CommitChangeToMagics(IProcessContext processContext, string path)
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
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
                    File.Copy(path, Path.Combine(directory, Path.GetFileName(path)));
                    using (var updater = processContext.UpdateProperties())
                    {
                        updater.Target["ApplyOutput"] = new PropertyCollection
                        {
                            { "Format", KnownDataFormats.Amx },
                            { "Storage", KnownStorageTypes.FileSystem },
                            { "Directory", directory }
                        };
                        updater.Commit();
                    }

                    if (WaitHandle.WaitAny(new[] { applied, processContext.CancelationToken.WaitHandle }) != 0)
                        throw new OperationCanceledException();
                }
                finally
                {
                    processContext.PropertiesChanged -= onChanged;
                    Directory.Delete(directory, true);
                }

                using (var reader = processContext.ReadProperties())
                    return Path.Combine((string)((IPropertyCollection)reader.Target["AppliedOutput"])["Directory"], Path.GetFileName(path));
            }
        }
    }
}
