/*
 * Top-level plug-in object that hands out the check and management interfaces it stores and holds
 * one native plug-in pointer. Callers get both interfaces from this object; Dispose or the
 * finalizer then frees the native plug-in through ReleaseNative.
 */
using System;
using LicenseArchitectureNet;
using System.Runtime.InteropServices;

namespace LicensePluginsNet
{
    partial class FlexNetPublisherPluginCLI : ILicensePlugin
    {
        ILicenseCheck mp_license_check;
        ILicenseManagement mp_license_management;
        unsafe LicensePluginWrapper* mp_plugin;
        ~FlexNetPublisherPluginCLI() { Dispose(false); }

        internal unsafe FlexNetPublisherPluginCLI()
        {
            mp_plugin = LicensePluginWrapper.Create("FlexNetPublisher");
            mp_license_check = new LicenseCheckCLI("FlexNetPublisher");
            mp_license_management = new LicenseManagementCLI("FlexNetPublisher");
        }

        unsafe void ReleaseNative()
        {
            NativeCall.Release(ref mp_plugin);
        }

        /// <summary>
        /// FlexNet Publisher has no floating counters.
        /// </summary>
        public virtual ILicenseCounterCheck GetLicenseCounterInterface() { return null; }
        public virtual ILicenseCallbacks GetCallbacksInterface() { return null; }

        private void Destroy()
        {
            this.ReleaseNative();
        }

        /// <summary>
        /// Returns the stored reference itself, so every caller shares the same instance.
        /// </summary>
        public virtual ILicenseCheck GetCheckInterface() { return mp_license_check; }
        public virtual ILicenseManagement GetManagementInterface() { return mp_license_management; }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
        {
            if ( disposing )
            {
                // Both branches release only the native plug-in; the stored interface objects are
                // not disposed here.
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
