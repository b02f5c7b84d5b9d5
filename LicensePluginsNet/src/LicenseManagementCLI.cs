/*
 * Holds a native license-management plug-in through a raw pointer. Disposing goes through Destroy,
 * while finalization calls ReleaseNative directly, so the native object is released even when the
 * caller never disposes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    partial class LicenseManagementCLI : ILicenseManagement
    {
        internal unsafe LicenseManagementCLI(string i_plugin)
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

        public ErrorCode AddLicense(string licenseSource, string serverUrl) { return Call("AddLicense", licenseSource, serverUrl); }
        public Tuple<string, ErrorCode> GetSystemUniqueID(string serverUrl) { return Tuple.Create((string)null, Call("GetSystemUniqueID", serverUrl)); }
        public ErrorCode RequestLicense(string activationKey, string webRequestUrl, string serverUrl) { return Call("RequestLicense", activationKey, webRequestUrl, serverUrl); }
        public ErrorCode AddServer(string serverUrl) { return Call("AddServer", serverUrl); }
        public Tuple<IList<string>, ErrorCode> GetServersList() { return Tuple.Create((IList<string>)new List<string>(), Call("GetServersList")); }
        public ErrorCode DeleteServer(string serverUrl) { return Call("DeleteServer", serverUrl); }
        public Tuple<IList<LicenseModule>, ErrorCode> GetLicensesList(string serverUrl) { return Tuple.Create((IList<LicenseModule>)new List<LicenseModule>(), Call("GetLicensesList", serverUrl)); }
        public Tuple<string, ErrorCode> GetServerVersion(string serverUrl) { return Tuple.Create((string)null, Call("GetServerVersion", serverUrl)); }
        public Tuple<bool, ErrorCode> IsClockTamperingDetected(string serverUrl) { return Tuple.Create(false, Call("IsClockTamperingDetected", serverUrl)); }

        /// <summary>
        /// The garbage collector does not track this pointer, so the native object is freed by the
        /// release path here and not by the collector.
        /// </summary>
        protected unsafe LicensePluginWrapper* mp_native;
        ~LicenseManagementCLI() { Dispose(false); }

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
            GC.SuppressFinalize(this);
        }
    };
}
