/*
 * Owns a native license-check plug-in through a raw pointer and frees it either from an explicit
 * Dispose or, when Dispose is never called, from the finalizer; both paths end in ReleaseNative.
 */
using System;
using System.Runtime.InteropServices;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    partial class LicenseCheckCLI : IDisposable
    {
        protected unsafe LicensePluginWrapper* mp_native;
        ~LicenseCheckCLI() { Dispose(false); }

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
