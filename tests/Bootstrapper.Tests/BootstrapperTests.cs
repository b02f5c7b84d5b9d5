/*
 * Each test builds a BootstrapperApp from a command line and engine variables, wraps it in a
 * Director, starts a flow (QuietInstallation or LayoutBuilder) and waits for that flow's
 * Completed. It then checks the director's status, the engine variables and the packages recorded
 * from PlanPackageComplete. Detection is held on a gate shared by the whole class. This keeps a
 * flow, which starts work in its constructor, from finishing before the test is listening. Each
 * flow must be built inside WaitFor, because WaitFor is what resets and releases that gate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Bootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// The bootstrapper's flows without UI, driven by the engine's stand-in over the two packages of BootstrapperApplicationData.xml.
    /// </summary>
    public class BootstrapperTests
    {
        /// <summary>
        /// Holds each package the plan reports, in the order PlanPackageComplete fires. Tests
        /// compare the list whole, so a test that runs twice must clear it between runs.
        /// </summary>
        private readonly List<(string Package, RequestState Requested)> _plan = new List<(string, RequestState)>();

        // Holds the engine at detection until the test has subscribed to the flow's Completed, which a
        // flow's constructor starts before its caller can subscribe.
        private readonly ManualResetEventSlim _subscribed = new ManualResetEventSlim();

        /// <summary>
        /// Sets WixBundleInstalled to 1 or 0 from installed, then writes each string variable, so a
        /// name given twice keeps its last value. Handlers are attached before the Director exists,
        /// so they see every event it causes.
        /// </summary>
        private (BootstrapperApp App, Director Director) Start(LaunchAction action, bool installed, params (string Name, string Value)[] variables)
        {
            var app = new BootstrapperApp { Command = new Command(action, Display.None, ResumeType.None, null) };
            app.Engine.NumericVariables["WixBundleInstalled"] = installed ? 1 : 0;
            foreach (var (name, value) in variables)
                app.Engine.StringVariables[name] = value;
            app.PlanPackageComplete += (sender, e) => _plan.Add((e.PackageId, e.Requested));
            // Every detection blocks here until WaitFor opens the gate, which it does only after
            // the flow's Completed handler is attached.
            app.DetectBegin += (sender, e) => _subscribed.Wait();
            return (app, new Director(app, BootstrapperAppData.Load()));
        }

        /// <summary>
        /// Takes an action that builds a flow and subscribes the given callback to its Completed.
        /// The order is: close the gate, build and subscribe while detection is parked, open the
        /// gate, then wait. A flow that is not done within 10 seconds fails the test instead of
        /// hanging it.
        /// </summary>
        private void WaitFor(Action<Action> subscribe)
        {
            using (var completed = new ManualResetEventSlim())
            {
                // Needed for a second run within one test, since the first WaitFor left the gate
                // open.
                _subscribed.Reset();
                subscribe(completed.Set);
                _subscribed.Set();
                Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void AQuietRunInstallsTheBundleAndAnotherUninstallsIt()
        {
            var (app, director) = Start(LaunchAction.Install, false);
            WaitFor(done => new QuietInstallation(director).Completed += done);
            // A zero status and WixBundleInstalled going from 0 to 1 show that the install was
            // applied; the variable is numeric, so it is compared as a long.
            Assert.Equal((0, 1L), (director.Status, app.Engine.NumericVariables["WixBundleInstalled"]));
            // Both runs expect Runtime before Product, so planning keeps the same package order
            // for uninstall as for install.
            Assert.Equal(new[] { ("Runtime", RequestState.Present), ("Product", RequestState.Present) }, _plan);

            // The second run shares the plan list and gate with the first, so the list is cleared
            // here; Start gives a fresh app and director.
            _plan.Clear();
            (app, director) = Start(LaunchAction.Uninstall, true);
            WaitFor(done => new QuietInstallation(director).Completed += done);
            Assert.Equal((0, 0L), (director.Status, app.Engine.NumericVariables["WixBundleInstalled"]));
            Assert.Equal(new[] { ("Runtime", RequestState.Absent), ("Product", RequestState.Absent) }, _plan);
        }

        [Fact]
        public void ALayoutGoesToTheDirectoryOfTheCommandLine()
        {
            // A layout needs neither the installed flag nor variables, so the app is built by
            // hand. The last argument of Command is the layout directory, and the gate is wired up
            // the same way Start does it.
            var app = new BootstrapperApp { Command = new Command(LaunchAction.Layout, Display.None, ResumeType.None, "/tmp/layout") };
            app.DetectBegin += (sender, e) => _subscribed.Wait();
            var director = new Director(app, BootstrapperAppData.Load());
            WaitFor(done => new LayoutBuilder(director).Completed += done);
            // The layout directory given on the command line ends up in WixBundleLayoutDirectory.
            Assert.Equal((0, "/tmp/layout"), (director.Status, app.Engine.StringVariables["WixBundleLayoutDirectory"]));
        }

        [Fact]
        public void ARepairLeavesOutThePackagesThatAreNotToBeRepaired()
        {
            // DoNotRepair names Runtime, so Runtime is planned as None while Product still gets
            // Repair.
            var (app, director) = Start(LaunchAction.Repair, true, ("DoNotRepair", "Runtime"));
            WaitFor(done => new QuietInstallation(director).Completed += done);
            Assert.Equal(new[] { ("Runtime", RequestState.None), ("Product", RequestState.Repair) }, _plan);
        }

        [Fact]
        public void RepairingABundleThatIsNotInstalledFailsWithProductUninstalled()
        {
            var (app, director) = Start(LaunchAction.Repair, false);
            WaitFor(done => new QuietInstallation(director).Completed += done);
            // With WixBundleInstalled at 0, a repair ends with this HRESULT before any package is
            // planned, so the plan stays empty.
            Assert.Equal(WinApi.HRESULT_FROM_WIN32(1614), director.Status);
            Assert.Empty(_plan);
        }

        [Fact]
        public void ProceedIsEnabledFromASuccessfulPlanOfAnyActionUntilItIsPressed()
        {
            // The setup window's view model itself needs WPF's dispatcher, which Mono lacks; this is the rule its Proceed button binds to.
            var installation = new ViewModel.Installation { Configuring = false };
            // Counts ProceedExecuted raisings, so the test can see that one press fires it exactly
            // once.
            var applied = 0;
            installation.ProceedExecuted += () => applied++;
            // Before planning, Proceed is disabled. Setting Planned enables it, and executing it
            // raises ProceedExecuted and disables it again.
            Assert.False(installation.CanProceed);
            installation.Planned = true;
            Assert.True(installation.CanProceed);
            installation.Proceed.Execute(null);
            Assert.Equal((false, 1), (installation.CanProceed, applied));
        }

        [Fact]
        public void ShortcutsAreOfferedOnlyWhenTheirPackageIsInstalled()
        {
            // CreateStartMenuEntry is given as StartMenu in brackets while StartMenu is 1, and the
            // assertion that follows shows it reads as on, just like CreateDesktopShortcut. Each
            // one is tied to a single package through its ForPackages variable.
            var (app, director) = Start(LaunchAction.Install, true, ("CreateDesktopShortcut", "1"), ("CreateDesktopShortcutForPackages", "Product"),
                ("CreateStartMenuEntry", "[StartMenu]"), ("StartMenu", "1"), ("CreateStartMenuEntryForPackages", "Runtime"));
            Assert.True(director.CreateDesktopShortcut && director.CreateStartMenuEntry);
            WaitFor(done => new QuietInstallation(director).Completed += done);
            // After the run both flags are off, so the offer depends on the named package and not
            // only on its switch.
            Assert.False(director.CreateDesktopShortcut || director.CreateStartMenuEntry);
        }
    }
}
