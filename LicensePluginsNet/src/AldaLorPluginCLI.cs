/*
 * Top-level plug-in object that exposes stored check, management and counter interfaces and holds
 * a native plug-in pointer. Callers fetch the three interfaces from this object. Releasing it
 * through Dispose or the finalizer frees the native plug-in via ReleaseNative and leaves those
 * interface objects alone.
 */
using LicenseArchitectureNet;
using System;
using System.Runtime.InteropServices;

namespace LicensePluginsNet
{
    partial class AldaLorPluginCLI : ILicensePlugin
    {
        ILicenseCheck mp_license_check;
        ILicenseManagement mp_license_management;
        ILicenseCounterCheck mp_license_counter_check;
        unsafe LicensePluginWrapper* mp_native;
        ~AldaLorPluginCLI() { Dispose(false); }

        internal unsafe AldaLorPluginCLI()
        {
            mp_native = LicensePluginWrapper.Create("AldaLor");
            mp_license_check = new LicenseCheckCLI("AldaLor");
            mp_license_management = new LicenseManagementCLI("AldaLor");
            mp_license_counter_check = new LicenseCounterCheckCLI("AldaLor");
        }

        unsafe void ReleaseNative()
        {
            NativeCall.Release(ref mp_native);
        }

        public virtual ILicenseCallbacks GetCallbacksInterface() { return null; }

        private void Destroy()
        {
            this.ReleaseNative();
        }

        public virtual ILicenseCheck GetCheckInterface() { return mp_license_check; }
        public virtual ILicenseManagement GetManagementInterface() { return mp_license_management; }
        /// <summary>
        /// Like the other getters, this returns the stored reference and creates nothing.
        /// </summary>
        public virtual ILicenseCounterCheck GetLicenseCounterInterface() { return mp_license_counter_check; }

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
            // The native plug-in has been freed at this point, so the finalizer must not free it a
            // second time.
            GC.SuppressFinalize(this);
        }
    };
}
