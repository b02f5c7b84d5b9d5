/*
 * Decides whether a license is present by running a fresh license-manager check for the module and
 * version held in the injected details. HasLicense turns the no-license exception into false and
 * logs it, while CheckLicense does the work and logs its start and end.
 */
using Nordeno.PluginSystem.Plugin.Helper;
using NorraVio;
using NorraVio.Exceptions;

namespace AutomationModule.Helper.Licensing
{
    public class LicenseChecker : ILicenseChecker
    {
        private readonly IPluginLogger logger;
        private readonly ILicenseDetails licenseDetails;
        public LicenseChecker(IPluginLogger logger, ILicenseDetails licenseDetails)
        {
            this.logger = logger;
            this.licenseDetails = licenseDetails;
        }

        private void CheckLicense()
        {
            this.logger.Info(string.Format(Messages.LicenseChecker_CheckingModule, this.licenseDetails.Module, this.licenseDetails.MajorVersion, this.licenseDetails.MinorVersion));
            // A new manager is created and initialised on every check, so no license state carries
            // over between HasLicense calls.
            var manager = new LicenseManager();
            manager.Initialise();
            manager.AddModule(this.licenseDetails.Module, this.licenseDetails.MajorVersion, this.licenseDetails.MinorVersion);
            // The module is added before its index is looked up, because CheckModule is addressed
            // by that index. Success means this call returns without throwing.
            manager.CheckModule(manager.GetModuleIndex(this.licenseDetails.Module));
            this.logger.Info(Messages.LicenseChecker_CheckComplete);
        }

        public bool HasLicense()
        {
            // Only the no-license exception is caught; any other exception from the manager passes
            // out of this method.
            try
            {
                CheckLicense();
                this.logger.Info(Messages.LicenseChecker_LicenseOk);
                return true;
            }
            catch (LicenseManagerNoLicenseAvailableException exception)
            {
                this.logger.Error(Messages.LicenseChecker_NoLicenseValid, exception);
                return false;
            }
        }
    }
}
