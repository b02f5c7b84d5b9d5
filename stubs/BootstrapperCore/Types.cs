/*
 * Stand-in of the WiX v3 Burn engine's managed API: the enums, the command line and the event
 * arguments that the bootstrapper uses, with only the members it uses. The enum values are
 * those of the API, since the bootstrapper casts some of them.
 */
namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    using System;
    using System.Collections.Generic;

    public enum LaunchAction { Unknown, Help, Layout, Uninstall, Cache, Install, Modify, Repair, UpdateReplace, UpdateReplaceEmbedded }

    public enum Display { Unknown, Embedded, None, Passive, Full }

    public enum ResumeType { None, Invalid, Interrupted, RebootPending, Reboot, Suspend, Arp }

    public enum LogLevel { None, Standard, Verbose, Debug, Error }

    public enum Result { Error = -1, None = 0, Ok = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7, Close = 8, Help = 9, TryAgain = 10, Continue = 11, Download = 101, Restart = 102, Suspend = 103, Timeout = 32000 }

    public enum ErrorType { Elevate, WindowsInstaller, ExePackage, HttpServerAuthentication, HttpProxyAuthentication, Apply }

    public enum RequestState { None, ForceAbsent, Absent, Cache, Present, Repair }

    public enum PackageState { Unknown, Obsolete, Absent, Cached, Present, Superseded }

    public enum ActionState { None, Uninstall, Install, AdminInstall, Modify, Repair, MinorUpgrade, MajorUpgrade, Patch }

    public enum ApplyRestart { None, RestartRequired, RestartInitiated }

    /// <summary>
    /// What the bundle was started to do.
    /// </summary>
    public struct Command
    {
        private readonly string[] _arguments;

        /// <summary>
        /// Unlike the WiX struct, which the engine fills in and whose GetCommandLineArgs splits the
        /// engine's command-line string into arguments, this one is built by its caller, and
        /// GetCommandLineArgs hands back the very array passed here. It gives an empty array when
        /// that array is null, which is also the case for a default Command.
        /// </summary>
        public Command(LaunchAction action, Display display, ResumeType resume, string layoutDirectory, params string[] arguments)
        {
            Action = action;
            Display = display;
            Resume = resume;
            LayoutDirectory = layoutDirectory;
            _arguments = arguments;
        }

        public LaunchAction Action { get; }

        public Display Display { get; }

        public ResumeType Resume { get; }

        public string LayoutDirectory { get; }

        /// <summary>
        /// The arguments of the command line that are not the engine's own.
        /// </summary>
        public string[] GetCommandLineArgs() => _arguments ?? new string[0];
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class BootstrapperApplicationAttribute : Attribute
    {
        public BootstrapperApplicationAttribute(Type bootstrapperApplicationType)
        {
            BootstrapperApplicationType = bootstrapperApplicationType;
        }

        public Type BootstrapperApplicationType { get; }
    }

    public class ResultEventArgs : EventArgs
    {
        public Result Result { get; set; }
    }

    public class StatusEventArgs : ResultEventArgs
    {
        internal StatusEventArgs(int status) { Status = status; }

        public int Status { get; }
    }

    public class DetectBeginEventArgs : ResultEventArgs { }

    public class DetectPackageCompleteEventArgs : ResultEventArgs { }

    public class DetectCompleteEventArgs : StatusEventArgs { internal DetectCompleteEventArgs(int status) : base(status) { } }

    public class PlanBeginEventArgs : ResultEventArgs { }

    public class PlanPackageBeginEventArgs : ResultEventArgs
    {
        internal PlanPackageBeginEventArgs(string packageId, RequestState state) { PackageId = packageId; State = state; }

        public string PackageId { get; }

        public RequestState State { get; set; }
    }

    public class PlanPackageCompleteEventArgs : StatusEventArgs
    {
        internal PlanPackageCompleteEventArgs(string packageId, int status, PackageState state, RequestState requested, ActionState execute) : base(status)
        {
            PackageId = packageId;
            State = state;
            Requested = requested;
            Execute = execute;
        }

        public string PackageId { get; }

        public PackageState State { get; }

        public RequestState Requested { get; }

        public ActionState Execute { get; }
    }

    public class PlanCompleteEventArgs : StatusEventArgs { internal PlanCompleteEventArgs(int status) : base(status) { } }

    public class ApplyBeginEventArgs : ResultEventArgs { }

    public class ApplyCompleteEventArgs : StatusEventArgs
    {
        internal ApplyCompleteEventArgs(int status, ApplyRestart restart) : base(status) { Restart = restart; }

        public ApplyRestart Restart { get; }
    }

    public class ExecutePackageBeginEventArgs : ResultEventArgs
    {
        internal ExecutePackageBeginEventArgs(string packageId) { PackageId = packageId; }

        public string PackageId { get; }
    }

    public class ExecutePackageCompleteEventArgs : StatusEventArgs
    {
        internal ExecutePackageCompleteEventArgs(string packageId, int status, ApplyRestart restart) : base(status)
        {
            PackageId = packageId;
            Restart = restart;
        }

        public string PackageId { get; }

        public ApplyRestart Restart { get; }
    }

    public class ExecuteProgressEventArgs : ResultEventArgs
    {
        internal ExecuteProgressEventArgs(int progressPercentage, int overallPercentage)
        {
            ProgressPercentage = progressPercentage;
            OverallPercentage = overallPercentage;
        }

        public int ProgressPercentage { get; }

        public int OverallPercentage { get; }
    }

    public class ExecuteMsiMessageEventArgs : ResultEventArgs
    {
        public string Message { get; internal set; }
    }

    public class ExecuteFilesInUseEventArgs : ResultEventArgs
    {
        public IList<string> Files { get; internal set; }
    }

    public class ErrorEventArgs : ResultEventArgs
    {
        public ErrorType ErrorType { get; internal set; }

        public string PackageId { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public int UIHint { get; internal set; }
    }

    public class ProgressEventArgs : ResultEventArgs { }

    public class CacheAcquireProgressEventArgs : ResultEventArgs
    {
        public int OverallPercentage { get; internal set; }
    }

    public class ResolveSourceEventArgs : ResultEventArgs
    {
        public string DownloadSource { get; internal set; }
    }

    public class ShutdownEventArgs : ResultEventArgs { }

    public class RestartRequiredEventArgs : EventArgs
    {
        public bool Restart { get; set; }
    }
}
