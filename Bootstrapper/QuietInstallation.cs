/*
 * Runs the bundle without UI. After detection it plans the action chosen by the director, applies
 * it, and raises Completed when apply ends or the director reports an error. Every engine error is
 * answered with Cancel, since no user can be asked.
 */
namespace Bootstrapper
{
	using System;
	using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

	/// <summary>
	/// Orchestrates an automated bundle installation without displaying the GUI.
	/// </summary>
	internal sealed class QuietInstallation
	{
		private readonly Director _director;

		public QuietInstallation(Director director)
		{
			this._director = director;

			this._director.ErrorOccurred += () => this.Completed();

			this._director.Application.DetectComplete += (sender, e) =>
			{
				if (WinApi.SUCCEEDED(e.Status))
				{
					var action = this._director.GetPlanAction();
					switch (action)
					{
						case LaunchAction.Install:
						case LaunchAction.Modify:
						case LaunchAction.Repair:
						case LaunchAction.Uninstall:
						case LaunchAction.UpdateReplace:
							this._director.Application.Engine.Plan(action);
							break;
					}
				}
			};

			this._director.Application.PlanComplete += (sender, e) =>
			{
				if (WinApi.SUCCEEDED(e.Status))
					this._director.Application.Engine.Apply(IntPtr.Zero);
			};

			this._director.Application.ApplyComplete += (sender, e) => this.Completed();

			this._director.Application.Error += (sender, e) =>
				{
					e.Result = Result.Cancel;
				};

			// The handlers above are attached before Detect starts, so they always receive
			// detection's completion.
			this._director.Application.Engine.CloseSplashScreen();
			this._director.Application.Engine.Detect();
		}

		public event Action Completed;

		public int ExitCode { get { return this._director.Status; } }
	}
}
