/*
 * Stand-in of the WiX v3 Burn engine's managed API: the engine that a bootstrapper application
 * drives. It keeps the bundle's variables, and runs detect, plan and apply over the packages that
 * BootstrapperApplicationData.xml beside the application lists, raising the application's events
 * on its own thread as Burn does. It installs nothing: applying a plan only records that the bundle
 * is installed (WixBundleInstalled), or no longer is after an uninstall.
 */
namespace Microsoft.Tools.WindowsInstallerXml.Bootstrapper
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Threading;

    public sealed class Engine
    {
        private readonly BootstrapperApplication _application;
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        internal Engine(BootstrapperApplication application)
        {
            _application = application;
            NumericVariables["WixBundleInstalled"] = 0;
            new Thread(() =>
            {
                foreach (var work in _work.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true, Name = "Engine" }.Start();
        }

        public Variables<string> StringVariables { get; } = new Variables<string>();

        public Variables<long> NumericVariables { get; } = new Variables<long>();

        public Variables<Version> VersionVariables { get; } = new Variables<Version>();

        /// <summary>
        /// The exit code given to <see cref="Quit"/>, once it is called.
        /// </summary>
        public int? ExitCode { get; private set; }

        public void Log(LogLevel level, string message)
        {
            Console.Error.WriteLine($"[{level}] {message}");
        }

        public void CloseSplashScreen()
        {
        }

        public void Detect() => Detect(IntPtr.Zero);

        public void Detect(IntPtr hwndParent) => _work.Add(_application.RunDetect);

        public void Plan(LaunchAction action) => _work.Add(() => _application.RunPlan(action));

        public void Apply(IntPtr hwndParent) => _work.Add(_application.RunApply);

        /// <summary>
        /// Replaces each [Name] by the value of that string variable, or by nothing.
        /// </summary>
        public string FormatString(string format)
        {
            return Regex.Replace(format, @"\[(\w+)\]", m => StringVariables.Contains(m.Groups[1].Value) ? StringVariables[m.Groups[1].Value] : "");
        }

        public int SendEmbeddedProgress(int progressPercentage, int overallPercentage)
        {
            Log(LogLevel.Verbose, $"Embedded progress {progressPercentage}% of {overallPercentage}%");
            return 0;
        }

        public void Quit(int exitCode)
        {
            ExitCode = exitCode;
            _work.CompleteAdding();
        }
    }

    /// <summary>
    /// The bundle's variables of one type.
    /// </summary>
    public sealed class Variables<T>
    {
        private readonly ConcurrentDictionary<string, T> _values = new ConcurrentDictionary<string, T>();

        public T this[string name]
        {
            get
            {
                if (!_values.TryGetValue(name, out var value))
                    throw new KeyNotFoundException($"No variable {name}.");

                return value;
            }
            set { _values[name] = value; }
        }

        public bool Contains(string name) => _values.ContainsKey(name);
    }
}
