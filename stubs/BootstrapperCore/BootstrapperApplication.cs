/*
 * Stand-in of the WiX v3 Burn engine's managed API: the base class of a bootstrapper application,
 * with the events that the engine raises on its own thread, and the host's side that starts it.
 */
namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;

    public abstract class BootstrapperApplication
    {
        private const int ErrorInstallUserExit = unchecked((int)0x80070642);
        private readonly List<(string Id, ActionState Execute)> _plan = new List<(string, ActionState)>();
        private LaunchAction _plannedAction;

        protected BootstrapperApplication()
        {
            Engine = new Engine(this);
        }

        public Engine Engine { get; }

        /// <summary>
        /// What the bundle was started to do; the host sets it before <see cref="Start"/>.
        /// </summary>
        public Command Command { get; set; }

        protected abstract void Run();

        /// <summary>
        /// The host's side: runs the application on an STA thread and gives the exit code it quits with.
        /// </summary>
        public int Start()
        {
            var thread = new Thread(Run);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            return Engine.ExitCode ?? 0;
        }

        public event EventHandler<DetectBeginEventArgs> DetectBegin;
        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;
        public event EventHandler<DetectCompleteEventArgs> DetectComplete;
        public event EventHandler<PlanBeginEventArgs> PlanBegin;
        public event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin;
        public event EventHandler<PlanPackageCompleteEventArgs> PlanPackageComplete;
        public event EventHandler<PlanCompleteEventArgs> PlanComplete;
        public event EventHandler<ApplyBeginEventArgs> ApplyBegin;
        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;
        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete;
        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;
        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;
        public event EventHandler<ExecuteFilesInUseEventArgs> ExecuteFilesInUse;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress;
        public event EventHandler<ResolveSourceEventArgs> ResolveSource;
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        public event EventHandler<ShutdownEventArgs> Shutdown;

        private string[] Packages()
        {
            var data = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "BootstrapperApplicationData.xml");
            return XDocument.Load(data).Descendants().Where(e => e.Name.LocalName == "WixPackageProperties").Select(e => (string)e.Attribute("Package")).ToArray();
        }

        /// <summary>
        /// Unlike Burn, which detects each package on its own, this stub derives every package's
        /// state from the single WixBundleInstalled variable.
        /// </summary>
        private PackageState CurrentState => Engine.NumericVariables["WixBundleInstalled"] != 0 ? PackageState.Present : PackageState.Absent;

        internal void RunDetect()
        {
            DetectBegin?.Invoke(this, new DetectBeginEventArgs());
            foreach (var package in Packages())
                DetectPackageComplete?.Invoke(this, new DetectPackageCompleteEventArgs());
            DetectComplete?.Invoke(this, new DetectCompleteEventArgs(0));
        }

        internal void RunPlan(LaunchAction action)
        {
            _plannedAction = action;
            _plan.Clear();
            PlanBegin?.Invoke(this, new PlanBeginEventArgs());
            foreach (var package in Packages())
            {
                var begin = new PlanPackageBeginEventArgs(package, Requested(action));
                PlanPackageBegin?.Invoke(this, begin);
                var execute = Execute(begin.State);
                _plan.Add((package, execute));
                PlanPackageComplete?.Invoke(this, new PlanPackageCompleteEventArgs(package, 0, CurrentState, begin.State, execute));
            }

            PlanComplete?.Invoke(this, new PlanCompleteEventArgs(0));
        }

        /// <summary>
        /// Unlike the Burn engine, which runs each planned package, this stub installs nothing. It
        /// raises the execute events with evenly split progress and stops on a Cancel result with
        /// the user-exit code. On success it sets WixBundleInstalled to 0 after Uninstall and to 1
        /// otherwise, and leaves it unchanged for Layout.
        /// </summary>
        internal void RunApply()
        {
            ApplyBegin?.Invoke(this, new ApplyBeginEventArgs());
            var executed = _plan.Where(p => p.Execute != ActionState.None).ToList();
            var status = 0;
            for (var i = 0; i < executed.Count && status == 0; i++)
            {
                var begin = new ExecutePackageBeginEventArgs(executed[i].Id);
                ExecutePackageBegin?.Invoke(this, begin);
                var progress = new ExecuteProgressEventArgs(100, (i + 1) * 100 / executed.Count);
                ExecuteProgress?.Invoke(this, progress);
                if (begin.Result == Result.Cancel || progress.Result == Result.Cancel)
                    status = ErrorInstallUserExit;

                ExecutePackageComplete?.Invoke(this, new ExecutePackageCompleteEventArgs(executed[i].Id, status, ApplyRestart.None));
            }

            if (status == 0 && _plannedAction != LaunchAction.Layout)
                Engine.NumericVariables["WixBundleInstalled"] = _plannedAction == LaunchAction.Uninstall ? 0 : 1;

            ApplyComplete?.Invoke(this, new ApplyCompleteEventArgs(status, ApplyRestart.None));
        }

        private static RequestState Requested(LaunchAction action)
        {
            switch (action)
            {
                case LaunchAction.Uninstall: return RequestState.Absent;
                case LaunchAction.Repair: return RequestState.Repair;
                case LaunchAction.Layout:
                case LaunchAction.Cache: return RequestState.Cache;
                default: return RequestState.Present;
            }
        }

        private ActionState Execute(RequestState requested)
        {
            switch (requested)
            {
                case RequestState.Present: return CurrentState == PackageState.Present ? ActionState.None : ActionState.Install;
                case RequestState.Repair: return ActionState.Repair;
                case RequestState.Absent:
                case RequestState.ForceAbsent: return CurrentState == PackageState.Present ? ActionState.Uninstall : ActionState.None;
                default: return ActionState.None;
            }
        }
    }
}
