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
