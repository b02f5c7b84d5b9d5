/*
 * Stand-in for the native AldaLor and FlexNet Publisher licence plug-ins, which the C++/CLI wrappers
 * of LicensePluginsNet drive through LicensePluginWrapper objects. It always refuses: no
 * licence is found, checked, locked, released, counted, added or activated, no licence server can be
 * reached, and what it lists is empty. It keeps, per plug-in and module, whether the module may use
 * the remote licence servers, which grants nothing. Its codes are those of LicenseArchitectureNet's
 * KnownPublicErrorCode: 0 (Ok), -2 (LicenseNotFound), -5 (ServerConnectionFailed), -8
 * (LicenseNotAdded).
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace LicensePluginsNet
{
    public unsafe struct LicensePluginWrapper
    {
        private int m_plugin;

        private static readonly ConcurrentDictionary<string, bool> s_moduleUseRemoteServers = new ConcurrentDictionary<string, bool>();

        public static LicensePluginWrapper* Create(string i_plugin)
        {
            var native = (LicensePluginWrapper*)Marshal.AllocHGlobal(sizeof(LicensePluginWrapper));
            native->m_plugin = i_plugin.Length;
            return native;
        }

        public static void Delete(LicensePluginWrapper* i_native)
        {
            Marshal.FreeHGlobal((IntPtr)i_native);
        }

        /// <summary>
        /// Runs a function of the plug-in with its arguments.
        /// </summary>
        /// <returns>The result code; o_message says why a call was refused.</returns>
        public static int Call(LicensePluginWrapper* i_native, string i_function, object[] i_arguments, out string o_message)
        {
            switch (i_function)
            {
                case "SetModuleUseRemoteServers":
                    s_moduleUseRemoteServers[i_native->m_plugin + "/" + i_arguments[0] + "/" + i_arguments[1]] = (bool)i_arguments[2];
                    o_message = String.Empty;
                    return 0;
                case "GetModuleUseRemoteServers":
                    bool use;
                    if (s_moduleUseRemoteServers.TryGetValue(i_native->m_plugin + "/" + i_arguments[0] + "/" + i_arguments[1], out use) && use)
                    {
                        o_message = String.Empty;
                        return 0;
                    }
                    o_message = "The module does not use the remote licence servers.";
                    return -2;
                case "RefreshState":
                case "GetLicensesList":
                case "GetServersList":
                case "IsClockTamperingDetected":
                    o_message = String.Empty;
                    return 0;
                case "AddLicense":
                case "RequestLicense":
                    o_message = "The licence was not added.";
                    return -8;
                case "AddServer":
                case "DeleteServer":
                case "GetServerVersion":
                case "GetSystemUniqueID":
                    o_message = "No licence server can be reached.";
                    return -5;
                default:
                    o_message = "No licence was found.";
                    return -2;
            }
        }
    }
}
