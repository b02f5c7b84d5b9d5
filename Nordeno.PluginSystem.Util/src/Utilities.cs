/*
 * Looks up plug-ins and operations in a PluginManager's collections, either leniently by returning
 * null or strictly by throwing a user-facing Exception when nothing matches.
 */
using System;
using System.Globalization;
using System.Linq;
using Nordeno.PluginSystem;
using Nordeno.PluginSystem.Client;
using Nordeno.PluginSystem.Util;

namespace Nordeno.PluginSystem.Util
{
    internal static class Utilities
    {
        /// <summary>
        /// A string that parses as a Guid is matched only against Id, never Name; otherwise Name is
        /// compared with ordinal, case-sensitive equality. The first match wins, and null means
        /// none.
        /// </summary>
        public static Plugin TryGetPluginByName(PluginManager manager, string pluginName)
        {
            Guid pluginId = Guid.Empty;
            if (Guid.TryParse(pluginName, out pluginId))
            {
                return manager.Plugins.FirstOrDefault(p => p.Id == pluginId);
            }
            else
            {
                return manager.Plugins.FirstOrDefault(p => p.Name == pluginName);
            }
        }

        /// <summary>
        /// Wraps TryGetPluginByName so callers get either a non-null Plugin or an Exception quoting
        /// the requested string.
        /// </summary>
        public static Plugin GetPluginByName(PluginManager manager, string pluginName)
        {
            Plugin plugin = TryGetPluginByName(manager, pluginName);
            if (plugin == null)
            {
                throw new Exception(string.Format(CultureInfo.CurrentCulture, "Cannot find the plug-in \"{0}\".",
                  pluginName));
            }

            return plugin;
        }

        /// <summary>
        /// Takes the first operation whose Id equals operationId exactly; no match throws.
        /// </summary>
        public static Operation GetOperationById(PluginManager manager, Guid operationId)
        {
            Operation operation = manager.Operations.FirstOrDefault(o => o.Id == operationId);
            if (operation == null)
            {
                throw new Exception(string.Format(CultureInfo.CurrentCulture, "No operation {0} found.", operationId));
            }

            return operation;
        }
    }
}
