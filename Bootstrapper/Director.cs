/*
 * Director wraps a WiX bootstrapper application and its data, subscribing to engine events so that
 * it keeps one overall HRESULT, changes the state planned for each package and settles whether a
 * reboot is needed. The constructor attaches the handlers and then reads engine variables into
 * repair exclusions, shortcut flags, shortcut package lists and launch settings. The plan handlers
 * prune the shortcut lists filled at the end of the constructor, and PlanComplete turns off any
 * shortcut flag whose list ends up empty. The fields _status, _rebootRequired and
 * _forcedRestartPackage carry state between events.
 */
namespace Bootstrapper
{
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;

    /// <summary>
    /// Performs actions based on user input.
    /// </summary>
    internal sealed class Director
    {
		#region Member variables
		/// <summary>
		/// References to the wrapped classes.
		/// </summary>
		private readonly BootstrapperApplication _application;
		private readonly BootstrapperAppData _applicationData;

		/// <summary>
		/// Keep track of the error status of the overall installation.
		/// </summary>
		private int _status = WinApi.HRESULT_FROM_WIN32(WinApi.ERROR_SUCCESS);
        /// <summary>
        /// Null means RebootRequired has not been asked yet; after the first ask it caches the
        /// answer for later packages, ApplyComplete and Shutdown.
        /// </summary>
        private bool? _rebootRequired;
        /// <summary>
        /// Set only when resuming after a reboot; while it holds a value, every package planned
        /// before the matching one is forced to None, and it is cleared once that package is seen.
        /// </summary>
        private string _forcedRestartPackage;
        #endregion

        /// <summary>
        /// Packages that justify creating each kind of shortcut; PlanPackageComplete drops the ones
        /// that will not be newly installed.
        /// </summary>
        private List<BootstrapperAppData.Package> _createDesktopShortcutForPackages;
        private List<BootstrapperAppData.Package> _createProgramMenuEntryForPackages;
        private List<BootstrapperAppData.Package> _createStartMenuEntryForPackages;

        #region Constructor
        public Director(BootstrapperApplication application, BootstrapperAppData applicationData)
		{
			_application = application;
			_applicationData = applicationData;

            if (_application.Command.Resume == ResumeType.Reboot)
            {
                _forcedRestartPackage = _application.Engine.StringVariables["WixBundleForcedRestartPackage"];
            }

		    _application.DetectPackageComplete += (sender, e) =>
		    {
		    };
		    _application.DetectComplete += (sender, e) => this.SetHResult(e.Status);
		    _application.PlanPackageBegin += (sender, e) =>
            {
                // Packages named in DoNotRepair keep their current state during a repair instead
                // of being repaired.
                if ((e.State == RequestState.Repair) && (this.PackagesExcludedFromRepair != null) && this.PackagesExcludedFromRepair.Contains(e.PackageId))
                {
                    e.State = RequestState.None;
                }

                // Example: forced package B, packages planned A, B, C: A becomes None, B goes from
                // Repair to Present and clears the field, and C is then planned normally.
                if (!string.IsNullOrEmpty(_forcedRestartPackage))
                {
                    if (_forcedRestartPackage == e.PackageId)
                    {
                        if (e.State == RequestState.Repair)
                        {
                            e.State = RequestState.Present;
                        }
                        _forcedRestartPackage = null;
                    }
                    else
                    {
                        e.State = RequestState.None;
                    }
                }
            };
		    _application.PlanPackageComplete += (sender, e) =>
		    {
                this.SetHResult(e.Status);
                // A package already Present, or one not requested as Present, gets no fresh
                // install, so it cannot justify a shortcut. Example: an installed package
                // requested Present is still removed.
                if ((e.State == PackageState.Present) || (e.Requested != RequestState.Present))
                {
                    _createDesktopShortcutForPackages.RemoveAll(p => p.Id == e.PackageId);
                    _createProgramMenuEntryForPackages.RemoveAll(p => p.Id == e.PackageId);
                    _createStartMenuEntryForPackages.RemoveAll(p => p.Id == e.PackageId);
                }
            };
            _application.PlanComplete += (sender, e) =>
            {
                this.SetHResult(e.Status);
                // Shortcut flags set by variables are only kept when at least one of their
                // packages survived planning.
                if (this.CreateDesktopShortcut && !_createDesktopShortcutForPackages.Any())
                {
                    _application.Engine.Log(LogLevel.Standard, "Disabled Desktop shortcuts creation because none of relevant packages is going to be installed.");
                    this.CreateDesktopShortcut = false;
                }
                if (this.CreateProgramMenuEntry && !_createProgramMenuEntryForPackages.Any())
                {
                    _application.Engine.Log(LogLevel.Standard, "Disabled Program Menu entries creation because none of relevant packages is going to be installed.");
                    this.CreateProgramMenuEntry = false;
                }
                if (this.CreateStartMenuEntry && !_createStartMenuEntryForPackages.Any())
                {
                    _application.Engine.Log(LogLevel.Standard, "Disabled Start Menu entries creation because none of relevant packages is going to be installed.");
                    this.CreateStartMenuEntry = false;
                }
            };
            _application.ExecutePackageComplete += (sender, e) =>
            {
                this.SetHResult(e.Status);
                // RaiseRebootRequired asks the subscriber once, so every later restart request
                // reuses the first answer.
                if ((e.Restart != ApplyRestart.None) && this.RaiseRebootRequired())
                {
                    e.Result = Result.Restart;
                }
            };
            _application.ApplyComplete += (sender, e) =>
            {
                this.SetHResult(e.Status);
                if ((e.Restart != ApplyRestart.None) && this.RaiseRebootRequired())
                {
                    e.Result = Result.Restart;
                }
            };
            _application.Shutdown += (sender, e) =>
            {
                // If we have a reboot pending, the user chose to restart later, we should tell
                // the BA to restart at shutdown.
                if (_rebootRequired == true)
                {
                    e.Result = Result.Restart;
                }
            };
            _application.ExecuteProgress += (sender, e) =>
            {
                // In embedded mode, progress is forwarded to the parent process through the
                // engine.
                if (_application.Command.Display == Display.Embedded)
                {
                    _application.Engine.SendEmbeddedProgress(e.ProgressPercentage, e.OverallPercentage);
                }
            };
			
			// PayloadFolder is defined first so values expanded by FormatString in
			// ProcessVariables can refer to it; ProcessVariables must finish before planning,
			// since the plan handlers use the lists it builds.
			this.DefineVariables();
			this.ProcessVariables();
		}
		#endregion

		public BootstrapperApplication Application
		{
			get { return _application; }
		}

		public BootstrapperAppData ApplicationData
		{
			get { return _applicationData; }
		}

        public IEnumerable<string> PackagesExcludedFromRepair { get; set; }

        public void SetWindowsError(int errorCode)
		{
			this.SetHResult(WinApi.HRESULT_FROM_WIN32(errorCode));
		}
		/// <summary>
		/// Success codes leave _status untouched, so an earlier failure is never cleared; any
		/// failure overwrites it. A reboot-required code is stored but does not raise
		/// ErrorOccurred.
		/// </summary>
		public void SetHResult(int hResult)
		{
			if (!WinApi.SUCCEEDED(hResult))
			{
				// Always set the error status.
				_status = hResult;

				// Errors are raised to the user immediately.
				if ( WinApi.HRESULT_FROM_WIN32(WinApi.ERROR_SUCCESS_REBOOT_REQUIRED) != hResult)
				{
					this.RaiseErrorOccurred();
				}
			}
		}
		public int Status { get { return _status; } }
		/// <summary>
		/// Win32Exception supplies the system message text for the stored code.
		/// </summary>
		public string StatusMessage { get { return new Win32Exception(_status).Message; } }

		public event Action ErrorOccurred;
		private void RaiseErrorOccurred()
		{
			Action errorOccurred = this.ErrorOccurred;
			if (null != errorOccurred)
			{
				errorOccurred();
			}
		}

        public bool Success { get { return WinApi.SUCCEEDED(_status); } }

        public event Func<bool> RebootRequired;
        /// <summary>
        /// With no subscriber the answer is false; either way the result is cached and later calls
        /// return it without asking again.
        /// </summary>
        private bool RaiseRebootRequired()
        {
            if (!_rebootRequired.HasValue)
            {
                var rebootRequired = this.RebootRequired;
                if (null != rebootRequired)
                {
                    _rebootRequired = rebootRequired();
                }
                else
                {
                    _rebootRequired = false;
                }
            }
            return _rebootRequired.Value;
        }
        /// <summary>
        /// True once the question has been asked, whatever the answer was.
        /// </summary>
        public bool RebootRequested { get { return _rebootRequired.HasValue; } }

        public void ActivateLanguage(CultureInfo culture)
        {
            // Activate the resources in the host and the bound bootstrapper application UI.
            Localization.ActivateLanguage(culture);

            // Set WiX's variable so that it reports the correct language code.
            this._application.Engine.StringVariables["UserLanguage"] = culture.Name;
        }

        #region Launch Action Evaluator
        public bool BundleInstalled
        {
            // Any nonzero value of WixBundleInstalled counts as installed.
            get { return 0 != _application.Engine.NumericVariables["WixBundleInstalled"]; }
        }

        /// <summary>
        /// Example: Install on an installed bundle returns Modify; Uninstall, Modify or Repair on a
        /// bundle that is not installed records error 1614 and falls through to Unknown; any other
        /// action records 1603 and returns Unknown.
        /// </summary>
        public LaunchAction GetPlanAction()
        {
			Command command = this._application.Command;
            switch (command.Action)
            {
                case LaunchAction.Uninstall:
                case LaunchAction.Modify:
                case LaunchAction.Repair:
                    if (!this.BundleInstalled)
                    {
                        // ERROR_PRODUCT_UNINSTALLED
                        this.SetWindowsError(1614);
                    }
                    else
                    {
                        return this._application.Command.Action;
                    }
                break;

                case LaunchAction.Install:
                    if (this.BundleInstalled)
                    {
                        return LaunchAction.Modify;
                    }
                    return LaunchAction.Install;

                default:
                    // ERROR_INSTALL_FAILURE
                    this.SetWindowsError(1603);
                break;
            }

            return LaunchAction.Unknown;
        }
        #endregion

        #region Variable Management

        public bool CreateDesktopShortcut { get; private set; }
        public bool CreateProgramMenuEntry { get; private set; }
        public bool CreateStartMenuEntry { get; private set; }

        public string LaunchApplicationName { get; private set; }
        public string LaunchApplicationTargetPath { get; private set; }
        public string LaunchApplicationArguments { get; private set; }
        public bool LaunchApplicationAndWait { get; private set; }
        public string LaunchApplicationName2 { get; private set; }
        public string LaunchApplicationTargetPath2 { get; private set; }
        public string LaunchApplicationArguments2 { get; private set; }
        public bool LaunchApplicationAndWait2 { get; private set; }

        /// <summary>
        /// Null or empty input is returned unchanged; "C:\app" becomes "C:\app\", and a path
        /// already ending in either separator is returned as is.
        /// </summary>
        private static string AppendDirectorySeparator(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.LastOrDefault() != Path.DirectorySeparatorChar &&
                path.LastOrDefault() != Path.AltDirectorySeparatorChar)
            {
                return path + Path.DirectorySeparatorChar;
            }

            return path;
        }

        /// <summary>
        /// Inlining is disabled so the frame that GetCallingAssembly inspects stays this method's
        /// caller, giving the directory of the assembly that holds Director.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetThisAssemblyDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        }

        private void DefineVariables()
        {
            this._application.Engine.StringVariables["PayloadFolder"] = Director.AppendDirectorySeparator(GetThisAssemblyDirectory());
        }

        private void ProcessVariables()
        {
            if (_application.Engine.StringVariables.Contains("GetInstalledProductVersion"))
            {
                // Entries are separated by ';' and each needs a destination variable name and an
                // upgrade code separated by a comma.
                var variableDefinitions = _application.Engine.StringVariables["GetInstalledProductVersion"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var variableDefinition in variableDefinitions)
                {
                    var definition = variableDefinition.Split(',');

                    var destinationVariable = definition[0];
                    var upgradeCode = definition[1];

                    _application.Engine.Log(LogLevel.Verbose, string.Format(CultureInfo.InvariantCulture, "Collecting information for products having upgrade code {0}...", upgradeCode));

                    var installedProductCode = new StringBuilder(40);
                    // Guid.Parse accepts the upgrade code with or without braces, and "B" formats
                    // it braced; index 0 returns only the first related product, and the
                    // 40-character buffer fits a braced GUID plus terminator.
                    int result = WinApi.MsiEnumRelatedProducts(Guid.Parse(upgradeCode).ToString("B"), 0, 0, installedProductCode);
                    if (result != WinApi.ERROR_SUCCESS)
                    {
                        if (result == WinApi.ERROR_NO_MORE_ITEMS)
                        {
                            _application.Engine.VersionVariables[destinationVariable] = new Version(0, 0, 0, 0);
                        }
                        else
                        {
                            _application.Engine.Log(LogLevel.Error, "MsiEnumRelatedProducts() failed.");
                            throw new Win32Exception(result);
                        }
                    }
                    else
                    {
                        _application.Engine.Log(LogLevel.Verbose, string.Format(CultureInfo.InvariantCulture, "Found product {0}.", installedProductCode));

                        string versionString = WinApi.MsiGetProductInfoWrapper(installedProductCode.ToString(), WinApi.INSTALLPROPERTY_VERSIONSTRING);

                        // Example: Version.Parse("1.2") leaves Build and Revision at -1, which
                        // ToWixFriendlyVersion clamps to give 1.2.0.0.
                        _application.Engine.VersionVariables[destinationVariable] = ToWixFriendlyVersion(Version.Parse(versionString));
                    }
                }
            }

            if (_application.Engine.StringVariables.Contains("DoNotRepair"))
            {
                // Split keeps empty entries; the list is matched against package ids in
                // PlanPackageBegin.
                this.PackagesExcludedFromRepair = _application.Engine.StringVariables["DoNotRepair"].Split(';');
            }

            ProcessShortcutVariables();
            ProcessLaunchVariables();
        }

        private List<BootstrapperAppData.Package> GetPackagesFromIdentifierList(string list)
        {
            var ids = list.Split(';');
            // Empty ids, such as from a trailing ';', are skipped; each remaining id becomes one
            // list entry from GetPackageById.
            return ids.Where(id => !string.IsNullOrEmpty(id)).Select(id => this._applicationData.GetPackageById(id)).ToList();
        }

        private void ProcessShortcutVariables()
        {
            // Only a formatted value of exactly "1" turns a flag on; a missing variable gives null
            // and so false.
            this.CreateDesktopShortcut = TryGetStringVariable("CreateDesktopShortcut") == "1";
            this.CreateProgramMenuEntry = TryGetStringVariable("CreateProgramMenuEntry") == "1";
            this.CreateStartMenuEntry = TryGetStringVariable("CreateStartMenuEntry") == "1";
            // A missing variable becomes an empty list rather than null, so the plan handlers can
            // still call RemoveAll and Any on it.
            _createDesktopShortcutForPackages = GetPackagesFromIdentifierList(TryGetStringVariable("CreateDesktopShortcutForPackages") ?? string.Empty);
            _createProgramMenuEntryForPackages = GetPackagesFromIdentifierList(TryGetStringVariable("CreateProgramMenuEntryForPackages") ?? string.Empty);
            _createStartMenuEntryForPackages = GetPackagesFromIdentifierList(TryGetStringVariable("CreateStartMenuEntryForPackages") ?? string.Empty);
        }

        private void ProcessLaunchVariables()
        {
            this.LaunchApplicationName = TryGetStringVariable("LaunchApplicationName");
            this.LaunchApplicationTargetPath = TryGetStringVariable("LaunchApplicationTargetPath");
            this.LaunchApplicationArguments = TryGetStringVariable("LaunchApplicationArguments");
            this.LaunchApplicationAndWait = TryGetStringVariable("LaunchApplicationAndWait") == "1";
            this.LaunchApplicationName2 = TryGetStringVariable("LaunchApplicationName2");
            this.LaunchApplicationTargetPath2 = TryGetStringVariable("LaunchApplicationTargetPath2");
            this.LaunchApplicationArguments2 = TryGetStringVariable("LaunchApplicationArguments2");
            this.LaunchApplicationAndWait2 = TryGetStringVariable("LaunchApplicationAndWait2") == "1";
        }

        /// <summary>
        /// Returns the value with variable references expanded by FormatString, or null when the
        /// variable is not defined.
        /// </summary>
        private string TryGetStringVariable(string name)
        {
            if (_application.Engine.StringVariables.Contains(name))
            {
                return _application.Engine.FormatString(_application.Engine.StringVariables[name]);
            }
            return null;
        }

        private static Version ToWixFriendlyVersion(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision));
        }

        #endregion
    }
}
