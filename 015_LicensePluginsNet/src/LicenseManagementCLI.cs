/*
 * Holds a native license-management plug-in through a raw pointer. Disposing goes through Destroy,
 * while finalization calls ReleaseNative directly, so the native object is released even when the
 * caller never disposes.
 */
using System;
using System.Runtime.InteropServices;
using LicenseArchitectureNet;

namespace LicensePluginsNet
{
    partial class LicenseManagementCLI : IDisposable
    {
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
