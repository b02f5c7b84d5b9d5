/*
 * Drives the setup's pages from Burn engine events: detection, then the licence agreement for a
 * fresh install or maintenance for an installed product, then installation, which shows planning,
 * per-package progress and the result. Engine callbacks pass their view-model changes through
 * DispatcherHelper, while progress callbacks answer the engine directly with Cancel or Ok taken
 * from the Installation's Canceling flag. PlanAction stores the chosen action in _plannedAction,
 * and the plan and apply handlers read it later to pick texts and package states. Proceed writes
 * the shortcut choices to engine variables and starts Apply; after a successful install, the
 * post-installation step can launch up to two configured programs.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;

namespace Bootstrapper.ViewModel
{
	public class MainWindow : MainWindowBase
	{
		private readonly Director _director;
		private readonly IntPtr _windowHandle;
		/// <summary>
		/// Stays at its default until PlanAction sets it, which happens before Engine.Plan so the
		/// plan and apply handlers see the chosen action.
		/// </summary>
		private LaunchAction _plannedAction;

		internal MainWindow(Director director, IntPtr windowHandle)
		{
			_director = director;
			_windowHandle = windowHandle;

			// The message from the Error event is kept when one exists, and the status message is
			// used only as a fallback. Setting Canceling also makes every later progress callback
			// answer Cancel.
			_director.ErrorOccurred += () => DispatcherHelper.CheckInvokeOnUI(() =>
			{
				if (String.IsNullOrEmpty(this.Installation.ErrorMessage))
				{
					this.Installation.ErrorMessage = _director.StatusMessage;
				}

				this.Installation.Canceling = true;
				this.Installation.Completed = true;
				Stage = this.Installation;
			});

			_director.RebootRequired += () =>
			{
				// With no subscriber the reboot is allowed (true); the handler's answer is read
				// right after the call, so it must have run by then.
				bool result = true;

				Func<bool> handler = this.RebootRequired;
				if (handler != null)
				{
					DispatcherHelper.CheckInvokeOnUI(() => result = handler());
				}

				return result;
			};

			_director.Application.DetectBegin += (sender, e) => DispatcherHelper.CheckInvokeOnUI(() => Stage = this.Detection);
			_director.Application.DetectComplete += (sender, e) =>
			{
				// A failed detection leaves the Detection page showing.
				if (!WinApi.SUCCEEDED(e.Status))
				{
					return;
				}

				DispatcherHelper.CheckInvokeOnUI(() =>
				{
					// A run resumed after a reboot plans the command-line action at once and skips
					// the licence and maintenance pages.
					if (_director.Application.Command.Resume == ResumeType.Reboot)
					{
						this.PlanAction(_director.Application.Command.Action);
					}
					else
					{
						switch (_director.GetPlanAction())
						{
							// Unknown also leaves the Detection page showing.
							case LaunchAction.Unknown:
								break;
							case LaunchAction.Uninstall:
							case LaunchAction.Repair:
							case LaunchAction.Modify:
								Stage = this.Maintenance;
								break;
							case LaunchAction.Install:
								Stage = this.LicenseAgreement;
								break;
							default:
								break;
						}
					}
				});
			};

			_director.Application.ApplyBegin += (sender, args) => DispatcherHelper.CheckInvokeOnUI(() =>
			{
				// Only these three actions set a description; any other action keeps the previous
				// text.
				switch (_plannedAction)
				{
					case LaunchAction.Install:
						this.Installation.Description = Resources.MainWindow.Installing;
						break;
					case LaunchAction.Repair:
						this.Installation.Description = Resources.MainWindow.Repairing;
						break;
					case LaunchAction.Uninstall:
						this.Installation.Description = Resources.MainWindow.Uninstalling;
						break;
				}

				// During apply the exit button acts as Cancel.
				this.ExitTitle = Resources.MainWindow.CancelButton;
			});
			_director.Application.ApplyComplete += (sender, e) => DispatcherHelper.CheckInvokeOnUI(() =>
			{
				if (!_director.Success)
				{
					// An error from ErrorOccurred also sets Canceling, so it shows the cancelled
					// text here while ErrorMessage keeps the detail.
					if (this.Installation.Canceling)
					{
						this.Installation.Description = Resources.MainWindow.SetupCanceled;
					}
					else
					{
						switch (_plannedAction)
						{
							case LaunchAction.Install:
								this.Installation.Description = Resources.MainWindow.FailedToInstall;
								break;
							case LaunchAction.Repair:
								this.Installation.Description = Resources.MainWindow.FailedToRepair;
								break;
							case LaunchAction.Uninstall:
								this.Installation.Description = Resources.MainWindow.FailedToUninstall;
								break;
						}
					}
				}
				else
				{
					if (_director.RebootRequested)
					{
						// 3010 is the Windows code for success with a reboot required;
						// Win32Exception supplies the system's message for it.
						this.Installation.Description = new Win32Exception(3010).Message;
					}
					else
					{
						switch (_plannedAction)
						{
							case LaunchAction.Install:
								this.Installation.Description = Resources.MainWindow.Installed;
								// ExecutePostInstallationTasks checks this flag, and only a
								// successful install without a reboot request sets it.
								this.Installation.Installed = true;
								break;
							case LaunchAction.Repair:
								this.Installation.Description = Resources.MainWindow.Repaired;
								break;
							case LaunchAction.Uninstall:
								this.Installation.Description = Resources.MainWindow.Uninstalled;
								break;
						}
					}
				}

				this.Installation.ProgressPercentage = 0;
				this.Installation.ProgressMessage = null;
				this.Installation.Completed = true;

				this.ExitTitle = Resources.MainWindow.FinishButton;
			});

			_director.Application.PlanBegin += (sender, args) => DispatcherHelper.CheckInvokeOnUI(() =>
			{
				this.Installation.Description = Resources.MainWindow.Preparing;
				// Clearing first means each plan lists only the rows that
				// HandlePlanPackageComplete adds for it.
				this.Installation.Packages.Clear();
			});
			_director.Application.PlanPackageComplete += HandlePlanPackageComplete;
			_director.Application.PlanComplete += (sender, e) => DispatcherHelper.CheckInvokeOnUI(() =>
			{
				if (_director.Success)
				{
					this.Installation.Description = Resources.MainWindow.AskToProceed;
					// Each shortcut option is enabled and ticked only when the director allows it,
					// so a disabled box is also unticked.
					this.Installation.CreateDesktopShortcutEnabled = _director.CreateDesktopShortcut;
					this.Installation.CreateDesktopShortcut = this.Installation.CreateDesktopShortcutEnabled;
					this.Installation.CreateProgramMenuEntryEnabled = _director.CreateProgramMenuEntry;
					this.Installation.CreateProgramMenuEntry = this.Installation.CreateProgramMenuEntryEnabled;
					this.Installation.CreateStartMenuEntryEnabled = _director.CreateStartMenuEntry;
					this.Installation.CreateStartMenuEntry = this.Installation.CreateStartMenuEntryEnabled;
					// The configuration options show only when installing.
					this.Installation.Configuring = _plannedAction == LaunchAction.Install;
					this.Installation.Planned = true;
				}
			});

			_director.Application.ExecutePackageBegin += (sender, args) => DispatcherHelper.CheckInvokeOnUI(delegate
			{
				// Rows exist only for packages that were not skipped at planning, so the lookup
				// can find nothing.
				Package package = this.Installation.Packages.FirstOrDefault(p => p.Id == args.PackageId);
				if (package != null)
				{
					package.State = PackageState.InProcess;
				}
			});
			_director.Application.ExecutePackageComplete += (sender, e) => DispatcherHelper.CheckInvokeOnUI(delegate
			{
				Package package = this.Installation.Packages.FirstOrDefault(p => p.Id == e.PackageId);
				if (package != null)
				{
					package.State = (_director.Success ? PackageState.Processed : PackageState.Failed);
				}

				this.Installation.ProgressMessage = null;
			});

			_director.Application.Error += (sender, e) => DispatcherHelper.CheckInvokeOnUI(delegate
			{
				// Errors that arrive outside the installation page do not change its rows or
				// message.
				if (this.Stage == this.Installation)
				{
					Package package = this.Installation.Packages.FirstOrDefault(p => p.Id == e.PackageId);
					if (package != null)
					{
						package.State = PackageState.Failed;
					}

					this.Installation.ErrorMessage = e.ErrorMessage;
				}
			});
			// A package with a download source is downloaded; otherwise the handler answers Ok.
			_director.Application.ResolveSource += (sender, e) => e.Result = !String.IsNullOrEmpty(e.DownloadSource) ? Result.Download : Result.Ok;

			_director.Application.ExecuteMsiMessage += (sender, e) =>
			{
				DispatcherHelper.CheckInvokeOnUI(() => this.Installation.ProgressMessage = e.Message);
				// The cancel answer is set in the callback itself, outside the UI call, because
				// the engine reads e.Result when the handler returns.
				e.Result = this.Installation.Canceling ? Result.Cancel : Result.Ok;
			};
			// Progress callbacks are where the engine can be stopped: once Canceling is set, each
			// of them returns Cancel.
			_director.Application.Progress += (sender, e) => e.Result = this.Installation.Canceling ? Result.Cancel : Result.Ok;
			_director.Application.CacheAcquireProgress += (sender, e) =>
			{
				// Cache and execute progress write the same percentage, so the bar shows caching
				// and then execution.
				DispatcherHelper.CheckInvokeOnUI(() => this.Installation.ProgressPercentage = e.OverallPercentage);
				e.Result = this.Installation.Canceling ? Result.Cancel : Result.Ok;
			};
			_director.Application.ExecuteProgress += (sender, e) =>
			{
				DispatcherHelper.CheckInvokeOnUI(() => this.Installation.ProgressPercentage = e.ProgressPercentage);
				e.Result = this.Installation.Canceling ? Result.Cancel : Result.Ok;
			};

			this.Title = _director.ApplicationData.ProductTitle;

			this.Detection = new Detection();

			this.LicenseAgreement = new LicenseAgreement();
			this.LicenseAgreement.LicenseFile = Localization.LocateFile(_director.Application.Engine.StringVariables["LicenseAgreementFileName"]);
			this.LicenseAgreement.InstallExecuted += () => this.PlanAction(LaunchAction.Install);

			this.Installation = new Installation();
			this.Installation.ProceedExecuted += this.Proceed;
			// A launch option is offered and ticked by default only when its program has a display
			// name.
			this.Installation.LaunchApplicationEnabled = !String.IsNullOrEmpty(_director.LaunchApplicationName);
			this.Installation.LaunchApplicationName = _director.LaunchApplicationName;
			this.Installation.LaunchApplication = this.Installation.LaunchApplicationEnabled;
			this.Installation.LaunchApplicationEnabled2 = !String.IsNullOrEmpty(_director.LaunchApplicationName2);
			this.Installation.LaunchApplicationName2 = _director.LaunchApplicationName2;
			this.Installation.LaunchApplication2 = this.Installation.LaunchApplicationEnabled2;

			this.Maintenance = new Maintenance();
			this.Maintenance.RepairExecuted += () => this.PlanAction(LaunchAction.Repair);
			this.Maintenance.UninstallExecuted += () => this.PlanAction(LaunchAction.Uninstall);

			// Detect comes last because its handlers switch pages, so every handler and page must
			// exist before it starts.
			_director.Application.Engine.CloseSplashScreen();
			_director.Application.Engine.Detect(_windowHandle);
		}

		private void PlanAction(LaunchAction action)
		{
			this.Stage = this.Installation;
			// This must be set before Plan, because the plan handlers read it to decide package
			// states and texts.
			_plannedAction = action;
			_director.Application.Engine.Plan(action);
		}

		private void HandlePlanPackageComplete(object sender, PlanPackageCompleteEventArgs args)
		{
			// The state starts as Skipped when the engine will do nothing, and as AppliedOrIgnored
			// otherwise.
			PackageState state = (args.Execute == ActionState.None) ? PackageState.Skipped : PackageState.AppliedOrIgnored;

			switch (_plannedAction)
			{
				case LaunchAction.Install:
					// On install, a package already Present or Obsolete with no action counts as
					// done. For example, a prerequisite that is already installed is listed as
					// Processed instead of being left out.
					if (args.Execute == ActionState.None && (args.State == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present || args.State == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Obsolete))
					{
						state = PackageState.Processed;
					}
					break;
				case LaunchAction.Repair:
					// On repair, a present package with no action is listed as Processed, unless
					// it is in PackagesExcludedFromRepair, in which case it stays Skipped and is
					// not listed.
					if (args.Execute == ActionState.None && args.State == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present && !_director.PackagesExcludedFromRepair.Contains(args.PackageId))
					{
						state = PackageState.Processed;
					}
					break;
				case LaunchAction.Uninstall:
					// Nothing special to do here.
					break;
				case LaunchAction.Cache:
					// Nothing special to do here.
					break;
			}

			// Only non-skipped packages get a row; on uninstall, a package with no action is left
			// out.
			if (state != PackageState.Skipped)
			{
				BootstrapperAppData.Package package = _director.ApplicationData.GetPackageById(args.PackageId);
				Package packageVM = new Package { Id = package.Id, Name = package.DisplayName, State = state };
				// The row is built in the callback, and only the add to the bound collection goes
				// through the UI dispatcher.
				DispatcherHelper.CheckBeginInvokeOnUI(() => this.Installation.Packages.Add(packageVM));
			}
		}

		/// <summary>
		/// Its answer is returned to the director for the reboot question.
		/// </summary>
		public event Func<bool> RebootRequired;

		internal Director Director
		{
			get
			{
				return _director;
			}
		}

		private void Proceed()
		{
			// Engine variables hold strings, so each choice is written as "1" or "0" before Apply
			// starts.
			_director.Application.Engine.StringVariables["CreateDesktopShortcut"] = this.Installation.CreateDesktopShortcut ? "1" : "0";
			_director.Application.Engine.StringVariables["CreateProgramMenuEntry"] = this.Installation.CreateProgramMenuEntry ? "1" : "0";
			_director.Application.Engine.StringVariables["CreateStartMenuEntry"] = this.Installation.CreateStartMenuEntry ? "1" : "0";
			_director.Application.Engine.Apply(_windowHandle);
		}

		public override void ExecutePostInstallationTasks()
		{
			base.ExecutePostInstallationTasks();

			if (this.Installation.Installed)
			{
				// With no display name but a target path, the program is launched without a
				// checkbox being offered, and the launch is hidden.
				bool minimalUI = String.IsNullOrEmpty(_director.LaunchApplicationName) && !String.IsNullOrEmpty(_director.LaunchApplicationTargetPath);
				if (this.Installation.LaunchApplication || minimalUI)
				{
					_director.Application.Engine.Log(LogLevel.Standard, String.Format(CultureInfo.InvariantCulture, "Launching '{0}' with arguments '{1}'...", _director.LaunchApplicationTargetPath, _director.LaunchApplicationArguments));
					// A launch failure is logged and caught, so finishing setup goes on and the
					// second program is still tried.
					try
					{
						ProcessLaunchOptions options = ProcessLaunchOptions.None;
						if (String.IsNullOrEmpty(_director.LaunchApplicationName))
						{
							options |= ProcessLaunchOptions.Hidden;
						}
						if (_director.LaunchApplicationAndWait)
						{
							options |= ProcessLaunchOptions.Wait;
						}

						int exitCode = ProcessLauncher.LaunchProcess(_director.LaunchApplicationTargetPath, _director.LaunchApplicationArguments, options);
						_director.Application.Engine.Log(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "The process exited with the code {0}.", exitCode));
					}
					catch (Exception e)
					{
						_director.Application.Engine.Log(LogLevel.Error, e.ToString());
					}
				}

				// The second program follows the same rules as the first, whatever happened with
				// the first.
				bool minimalUI2 = String.IsNullOrEmpty(_director.LaunchApplicationName2) && !String.IsNullOrEmpty(_director.LaunchApplicationTargetPath2);
				if (this.Installation.LaunchApplication2 || minimalUI2)
				{
					_director.Application.Engine.Log(LogLevel.Standard, String.Format(CultureInfo.InvariantCulture, "Launching '{0}' with arguments '{1}'...", _director.LaunchApplicationTargetPath2, _director.LaunchApplicationArguments2));
					try
					{
						ProcessLaunchOptions options = ProcessLaunchOptions.None;
						if (String.IsNullOrEmpty(_director.LaunchApplicationName2))
						{
							options |= ProcessLaunchOptions.Hidden;
						}
						if (_director.LaunchApplicationAndWait2)
						{
							options |= ProcessLaunchOptions.Wait;
						}

						int exitCode = ProcessLauncher.LaunchProcess(_director.LaunchApplicationTargetPath2, _director.LaunchApplicationArguments2, options);
						_director.Application.Engine.Log(LogLevel.Verbose, String.Format(CultureInfo.InvariantCulture, "The process exited with the code {0}.", exitCode));
					}
					catch (Exception e)
					{
						_director.Application.Engine.Log(LogLevel.Error, e.ToString());
					}
				}
			}
		}
	}
}
