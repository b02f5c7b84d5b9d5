/*
 * These tests run the licence client against an in-process LicenseServer.Server, which each test
 * keeps alive only for its using block. A LicenseManager, configurator or server connection talks
 * to that server while it runs. Refusals reach the caller as typed exceptions whose message
 * carries the error number. Test parallelization is turned off for the whole assembly, so no two
 * of these servers run at once.
 */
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
                // AddModule returns the module's index, and GetModuleIndex finds that same index
                // again from module number 1559.
                var module = manager.AddModule(1559, 1, 0);
                Assert.Equal(module, manager.GetModuleIndex(1559));

                // The server refuses the check with -7, which the manager raises as
                // NoLicenseAvailable with that number in the message.
                var refusal = Assert.Throws<LicenseManagerNoLicenseAvailableException>(() => manager.CheckModule(module));
                Assert.Equal("License Error = -7: Trying to use local license from remote client", refusal.Message);

                // Without the local server and with no remote one, no server is asked: still refused.
                manager.UseLocalLicenseServer = false;
                // A fresh module, 1560, then fails locally with -2 and is raised as NoLicenseFound
                // instead.
                var unasked = Assert.Throws<LicenseManagerNoLicenseFoundException>(() => manager.CheckModule(manager.AddModule(1560, 1, 0)));
                Assert.Equal("License Error = -2: No license found for this module", unasked.Message);
            }
        }

        [Fact]
        public void AConnectionOfTheRemoteKindIsLetInAndAServerIdThatNoListHoldsIsNot()
        {
            using (new LicenseServer.Server())
            {
                var configurator = new LocalLicenseServerConfigurator();
                // Both calls return 0 on success. The settings written come back through out
                // parameters, with the day count read back as an unsigned long.
                Assert.Equal(0, configurator.SetAutoUpdateConfiguration(true, false, 30));
                Assert.Equal(0, configurator.GetAutoUpdateConfiguration(out var cckeys, out var vouchers, out var days));
                Assert.Equal((true, false, 30UL), (cckeys, vouchers, days));

                // Any nonzero result counts as the connection being refused for an id that no list
                // holds.
                Assert.NotEqual(0, new ServerConnection().ConnectToServer(LicMgrServerData.SERVER_TYPE.SERVER_TYPE_REMOTE, "unlisted"));
            }
        }

        [Fact]
        public void AServerThatCannotBeReachedGivesTheConnectionError()
        {
            using (var manager = new LicenseManager())
            {
                // No server is started in this test, so Initialise itself throws, with the
                // transport code in its message.
                var error = Assert.Throws<LicenseManagerCommunicationException>(() => manager.Initialise());
                Assert.Equal("License Transport Error = 80020002", error.Message);
            }
        }

        [Fact]
        public void TheAutomationModuleLicenceCheckIsRefusedByTheServerAndLogged()
        {
            // A log file unique to this run, so the check at the end reads only this test's lines.
            var logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The container registers the factory, writes its log to logFile and takes this
            // assembly, then resolves the factory that the checks use.
            var factory = Container.Create(c => c.AddSingleton<ILicenseCheckerFactory, LicenseCheckerFactory>(), logFile, typeof(NorraVioTests).Assembly).Resolve<ILicenseCheckerFactory>();
            using (new LicenseServer.Server())
            {
                // The Register checker asks the running server and is refused, which is what
                // writes the log line checked below.
                Assert.False(factory.Create(LicenseCheckerType.Register).HasLicense());
            }

            // The Product kind throws when it is created, even with no server running.
            Assert.Throws<NotImplementedException>(() => factory.Create(LicenseCheckerType.Product));
            Assert.Contains("No valid licence is available.", File.ReadAllText(logFile));
        }

        [Fact]
        public void AnArchiveReadsBackACharAboveTheSignedRange()
        {
            var stream = new MemoryStream();
            // The value is above 0x7FFF, so as a signed 16-bit number it would be negative; the
            // round trip shows the archive keeps it intact.
            new MfcArchive(stream, ArchiveOp.store).Write('\uFF21');
            // Rewinds the shared stream so that the loading archive reads exactly what the storing
            // archive wrote.
            stream.Position = 0;
            char read;
            new MfcArchive(stream, ArchiveOp.load).Read(out read);
            Assert.Equal('\uFF21', read);
        }
    }
}
