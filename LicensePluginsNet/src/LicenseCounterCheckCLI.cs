/*
 * Wraps a native license-counter plug-in behind the counter-check interface and frees that plug-in
 * from Dispose, or from the finalizer when Dispose was never called.
 */
using System;
using System.Runtime.InteropServices;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    partial class LicenseCounterCheckCLI : ILicenseCounterCheck
    {
        unsafe LicensePluginWrapper* mp_native;

        internal unsafe LicenseCounterCheckCLI(string i_plugin)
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

        public ErrorCode UpdateCounter(string name, string version, long value) { return Call("UpdateCounter", name, version, value); }
        public Tuple<long, ErrorCode> GetCounterValue(string name, string version) { return Tuple.Create(0L, Call("GetCounterValue", name, version)); }
        public Tuple<DateTime, ErrorCode> GetEndDate(string name, string version) { return Tuple.Create(DateTime.MinValue, Call("GetEndDate", name, version)); }

        /// <summary>
        /// Passing false tells Dispose that it is running from the finalizer; here both values end
        /// in ReleaseNative.
        /// </summary>
        ~LicenseCounterCheckCLI() { Dispose(false); }

        private void Destroy()
        {
            this.ReleaseNative();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
        {
            if ( disposing )
            {
                this.ReleaseNative();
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
