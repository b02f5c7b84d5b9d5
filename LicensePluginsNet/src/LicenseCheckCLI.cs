/*
 * Owns a native license-check plug-in through a raw pointer and frees it either from an explicit
 * Dispose or, when Dispose is never called, from the finalizer; both paths end in ReleaseNative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    partial class LicenseCheckCLI : ILicenseCheck, IAldaLorCheck
    {
        protected unsafe LicensePluginWrapper* mp_native;
        ~LicenseCheckCLI() { Dispose(false); }

        internal unsafe LicenseCheckCLI(string i_plugin)
        {
            mp_native = LicensePluginWrapper.Create(i_plugin);
        }

        unsafe void ReleaseNative()
        {
            NativeCall.Release(ref mp_native);
        }

        unsafe ErrorCode Call(string i_function, params object[] i_arguments)
        {
            return NativeCall.Run(mp_native, i_function, i_arguments);
        }

        public ErrorCode CheckLicense(string name, string version, CheckType type) { return Call("CheckLicense", name, version, type); }

        public IReadOnlyDictionary<string, ErrorCode> CheckLicenses(IReadOnlyDictionary<string, string> licenses, CheckType type)
        {
            return licenses.ToDictionary(l => l.Key, l => CheckLicense(l.Key, l.Value, type));
        }

        public ErrorCode ReleaseLicense(string name, string version) { return Call("ReleaseLicense", name, version); }
        public ErrorCode ReleaseLicenses(IReadOnlyDictionary<string, string> licenses) { return Call("ReleaseLicenses", licenses); }
        public ErrorCode ResetLicenses() { return Call("ResetLicenses"); }
        public ErrorCode ResetLicense(string name, string version) { return Call("ResetLicense", name, version); }
        public ErrorCode RefreshState() { return Call("RefreshState"); }
        public Tuple<DateTime, ErrorCode> GetEndDate(string name, string version) { return Tuple.Create(DateTime.MinValue, Call("GetEndDate", name, version)); }
        public Tuple<string, ErrorCode> GetCustomProperty(string name, string version, string propertyName) { return Tuple.Create((string)null, Call("GetCustomProperty", name, version, propertyName)); }

        /// <summary>
        /// The checked modules found local or floating; none while no licence is found.
        /// </summary>
        public IDictionary<ModuleCheckKey, ModuleCheckProperties> GetCheckedModuleProperties()
        {
            return new Dictionary<ModuleCheckKey, ModuleCheckProperties>();
        }

        public bool GetModuleUseRemoteServers(string id, string version) { return Call("GetModuleUseRemoteServers", id, version).IsSuccess(); }
        public void SetModuleUseRemoteServers(string id, string version, bool use) { Call("SetModuleUseRemoteServers", id, version, use); }

        private void Destroy()
        {
            this.ReleaseNative();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
        {
            if ( disposing )
            {
                this.Destroy();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public void Dispose ()
        {
            Dispose(true);
            // Suppression comes after the release, so if releasing throws, the finalizer still
            // gets a chance to free the native plug-in.
            GC.SuppressFinalize(this);
        }
    };
}
