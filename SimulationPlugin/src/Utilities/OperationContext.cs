using System;
using System.Linq;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Plugin;

namespace SimulationPlugin.Utilities
{
    /// <summary>
    /// Reads what the host application gives an operation.
    /// </summary>
    public static class OperationContext
    {
        /// <summary>
        /// Gets the first input file (Input.Files) and the output directory (Output.Directory).
        /// </summary>
        public static Tuple<string, string> GetInOut(IProcessContext processContext)
        {
            using (var reader = processContext.ReadProperties())
            {
                object input, output;
                var files = reader.Target.TryGetValue("Input", out input) ? (IPropertyCollection)((IPropertyCollection)input)["Files"] : new PropertyCollection();
                var file = files.Values.OfType<IPropertyCollection>().SelectMany(d => d.Values).OfType<string>().FirstOrDefault();
                var directory = reader.Target.TryGetValue("Output", out output) ? (string)((IPropertyCollection)output)["Directory"] : null;
                return Tuple.Create(file, directory);
            }
        }

        /// <summary>
        /// Gets the handle of the host application's window (OwnerWindow), if it gave one.
        /// </summary>
        public static IntPtr GetOwnerWindowHandle(IProcessContext processContext)
        {
            using (var reader = processContext.ReadProperties())
            {
                object handle;
                return reader.Target.TryGetValue("OwnerWindow", out handle) ? new IntPtr(Convert.ToInt64(handle)) : IntPtr.Zero;
            }
        }
    }
}
