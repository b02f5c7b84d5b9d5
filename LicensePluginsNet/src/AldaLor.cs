using System;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    /// <summary>
    /// Builds the AldaLor licence plug-in.
    /// </summary>
    public class AldaLorPluginBuilder
    {
        public ILicensePlugin build()
        {
            return new AldaLorPluginCLI();
        }
    }

    /// <summary>
    /// What AldaLor's check interface adds: how the checked modules are licensed, and whether a
    /// module may use the remote licence servers.
    /// </summary>
    public interface IAldaLorCheck
    {
        System.Collections.Generic.IDictionary<ModuleCheckKey, ModuleCheckProperties> GetCheckedModuleProperties();
        bool GetModuleUseRemoteServers(string id, string version);
        void SetModuleUseRemoteServers(string id, string version, bool use);
    }

    public struct ModuleCheckKey
    {
        public string moduleName;
        public bool isCounter;
    }

    public struct ModuleCheckProperties
    {
        public bool isLocal;
    }

    /// <summary>
    /// A licensed module as AldaLor lists it.
    /// </summary>
    public class AldaLorModule : LicenseModule
    {
        public DateTime EndDate { get; set; }
        public string Platform { get; set; }
    }

    internal static class NativeCall
    {
        /// <summary>
        /// Runs a function of a native plug-in with its arguments and gives its result as an error code.
        /// </summary>
        public static unsafe ErrorCode Run(LicensePluginWrapper* i_native, string i_function, object[] i_arguments)
        {
            string message;
            int code = LicensePluginWrapper.Call(i_native, i_function, i_arguments, out message);
            return new ErrorCode((KnownPublicErrorCode)code, code, message);
        }

        /// <summary>
        /// Deletes a native plug-in once, and clears the pointer to it.
        /// </summary>
        public static unsafe void Release(ref LicensePluginWrapper* io_native)
        {
            if (io_native != null)
            {
                LicensePluginWrapper.Delete(io_native);
                io_native = null;
            }
        }
    }
}
