/*
 * Builds the license checker for a requested kind: either a real check with fixed module details,
 * or one that always grants. Each call returns a new instance.
 */
using Nordeno.PluginSystem.Plugin.Helper;
using System;

namespace AutomationModule.Helper.Licensing
{
    public class LicenseCheckerFactory : ILicenseCheckerFactory
    {
        private readonly IPluginLogger pluginLogger;

        public LicenseCheckerFactory(IPluginLogger pluginLogger)
        {
            this.pluginLogger = pluginLogger;
        }

        public ILicenseChecker Create(LicenseCheckerType licenseCheckerType)
        {
            ILicenseChecker licenseChecker;
            switch (licenseCheckerType)
            {
                case LicenseCheckerType.Register:
                    // The real checker asks the license manager about module 1559 at version 1.0.
                    licenseChecker = new LicenseChecker(this.pluginLogger, new LicenseDetails { Module = 1559, MajorVersion = 1, MinorVersion = 0 });
                    break;
                case LicenseCheckerType.Fake:
                    licenseChecker = new FakeLicenseChecker();
                    break;
                default:
                    // Any enum value without a case ends here, including an out-of-range integer
                    // cast to the enum.
                    throw new NotImplementedException(string.Format(Messages.LicenseCheckerFactory_NotImplemented, licenseCheckerType));
            }
            return licenseChecker;
        }
    }
}
