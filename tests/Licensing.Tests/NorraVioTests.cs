using System;
using System.IO;
using AutomationModule.Helper.Licensing;
using Nordeno.PluginSystem.Plugin.Helper;
using NorraVio;
using NorraVio.Exceptions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Licensing.Tests
{
    public class NorraVioTests
    {
        [Fact]
        public void AModuleCheckRefusedByTheServerReachesTheCallerAsNoLicenseAvailable()
        {
            using (new LicenseServer.Server())
            using (var manager = new LicenseManager())
            {
                manager.Initialise();
                var module = manager.AddModule(1559, 1, 0);
                Assert.Equal(module, manager.GetModuleIndex(1559));

                var refusal = Assert.Throws<LicenseManagerNoLicenseAvailableException>(() => manager.CheckModule(module));
                Assert.Equal("License Error = -7: Trying to use local license from remote client", refusal.Message);
            }
        }

        [Fact]
        public void AServerThatCannotBeReachedGivesTheConnectionError()
        {
            using (var manager = new LicenseManager())
            {
                var error = Assert.Throws<LicenseManagerCommunicationException>(() => manager.Initialise());
                Assert.Equal("License Transport Error = 80020002", error.Message);
            }
        }

        [Fact]
        public void TheAutomationModuleLicenceCheckIsRefusedByTheServerAndLogged()
        {
            var logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            var factory = Container.Create(c => c.AddSingleTon<ILicenseCheckerFactory, LicenseCheckerFactory>(), logFile, typeof(NorraVioTests).Assembly).Resolve<ILicenseCheckerFactory>();
            using (new LicenseServer.Server())
            {
                Assert.False(factory.Create(LicenseCheckerType.Register).HasLicense());
            }

            Assert.Throws<NotImplementedException>(() => factory.Create(LicenseCheckerType.Product));
            Assert.Contains("No valid licence is available.", File.ReadAllText(logFile));
        }
    }
}
